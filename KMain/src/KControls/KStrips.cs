using System.Drawing;
using System.Windows.Forms;

namespace KMain.KControls
{
    public class KMenuStrip : MenuStrip
    {
        public KMenuStrip()
        {
            BackColor = Color.White;
        }
    }

    public class KToolStrip : ToolStrip
    {
        public KToolStrip()
        {
            BackColor = Color.White;
            GripStyle = ToolStripGripStyle.Hidden;
        }
    }

    /// <summary>
    /// A tool strip button painted with ActualColor; a checked button shows SelectedImage.
    /// </summary>
    public class KToolStripButton : ToolStripButton
    {
        public Color ActualColor { get; set; }
        public Image SelectedImage { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (DisplayStyle == ToolStripItemDisplayStyle.Text)
            {
                Rectangle r = new Rectangle(Point.Empty, Size);
                using (SolidBrush brush = new SolidBrush(Enabled ? (Selected ? KStyle.TitleColor : ActualColor) : Color.Gainsboro))
                {
                    e.Graphics.FillRectangle(brush, r);
                }
                TextRenderer.DrawText(e.Graphics, Text, Font, r, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                return;
            }
            if (Checked && SelectedImage != null)
                e.Graphics.DrawImage(SelectedImage, new Rectangle(Point.Empty, Size));
            else
                base.OnPaint(e);
        }
    }
}
