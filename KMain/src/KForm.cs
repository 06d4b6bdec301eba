using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace KMain
{
    /// <summary>
    /// A borderless window that paints its own 30-pixel title bar in the style colour: the
    /// title, a close box and, when shown, maximize and minimize boxes. The window is dragged by
    /// its title bar; designers place the content from y = 30.
    /// </summary>
    public class KForm : Form
    {
        private const int TITLE_HEIGHT = 30;
        private const int BOX_WIDTH = 30;

        private bool showMaximize = true;
        private bool showMinimize = true;
        private bool dragging;
        private Point dragStart;
        private Timer fadeTimer;

        public bool Resizable { get; set; } = true;
        public bool ShowTitleIcon { get; set; } = true;
        public bool ShowBackImage { get; set; } = true;
        public bool FadeOnOpen { get; set; }

        public bool ShowMaximize
        {
            get { return showMaximize; }
            set { showMaximize = value; Invalidate(); }
        }

        public bool ShowMinimize
        {
            get { return showMinimize; }
            set { showMinimize = value; Invalidate(); }
        }

        public KForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            BackColor = Color.White;
            StartPosition = FormStartPosition.CenterScreen;
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
        }

        public DialogResult ShowKDialog()
        {
            return ShowDialog();
        }

        /// <summary>
        /// The title bar boxes from the right edge: close, then maximize and minimize when shown.
        /// </summary>
        private List<string> TitleBoxes()
        {
            List<string> boxes = new List<string> { "close" };
            if (showMaximize)
                boxes.Add("maximize");
            if (showMinimize)
                boxes.Add("minimize");
            return boxes;
        }

        protected override void OnLoad(EventArgs e)
        {
            if (FadeOnOpen)
            {
                Opacity = 0;
                fadeTimer = new Timer();
                fadeTimer.Interval = 30;
                fadeTimer.Tick += delegate
                {
                    Opacity = Math.Min(1.0, Opacity + 0.1);
                    if (Opacity >= 1.0)
                        fadeTimer.Stop();
                };
                fadeTimer.Start();
            }
            base.OnLoad(e);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate(new Rectangle(0, 0, Width, TITLE_HEIGHT));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            using (SolidBrush title = new SolidBrush(KStyle.TitleColor))
            {
                g.FillRectangle(title, 0, 0, Width, TITLE_HEIGHT);
            }
            List<string> boxes = TitleBoxes();
            using (Font font = new Font("Arial", 10F, FontStyle.Bold))
            {
                TextRenderer.DrawText(g, Text, font, new Rectangle(10, 0, Width - 10 - boxes.Count * BOX_WIDTH, TITLE_HEIGHT),
                    Color.White, TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            }
            using (Pen pen = new Pen(Color.White, 2))
            {
                for (int i = 0; i < boxes.Count; i++)
                {
                    Rectangle r = new Rectangle(Width - (i + 1) * BOX_WIDTH + 10, 10, 10, 10);
                    if (boxes[i] == "close")
                    {
                        g.DrawLine(pen, r.Left, r.Top, r.Right, r.Bottom);
                        g.DrawLine(pen, r.Left, r.Bottom, r.Right, r.Top);
                    }
                    else if (boxes[i] == "maximize")
                        g.DrawRectangle(pen, r);
                    else
                        g.DrawLine(pen, r.Left, r.Bottom, r.Right, r.Bottom);
                }
            }
            using (Pen border = new Pen(KStyle.TitleColor))
            {
                g.DrawRectangle(border, 0, 0, Width - 1, Height - 1);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left || e.Y >= TITLE_HEIGHT)
                return;
            List<string> boxes = TitleBoxes();
            int slot = (Width - 1 - e.X) / BOX_WIDTH;
            if (slot >= boxes.Count)
            {
                dragging = true;
                dragStart = e.Location;
            }
            else if (boxes[slot] == "close")
                Close();
            else if (boxes[slot] == "maximize")
                WindowState = WindowState == FormWindowState.Maximized ? FormWindowState.Normal : FormWindowState.Maximized;
            else
                WindowState = FormWindowState.Minimized;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (dragging)
                Location = new Point(Location.X + e.X - dragStart.X, Location.Y + e.Y - dragStart.Y);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            dragging = false;
        }
    }

    /// <summary>
    /// A fixed-size modal window without minimize and maximize boxes, centred on its owner.
    /// </summary>
    public class KDialog : KForm
    {
        public KDialog()
        {
            ShowMaximize = false;
            ShowMinimize = false;
            Resizable = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        protected override void OnLoad(EventArgs e)
        {
            // After the Load handlers, which may size the dialog.
            base.OnLoad(e);
            Form owner = Owner ?? ActiveForm ?? Application.OpenForms.Cast<Form>().LastOrDefault(f => f != this && f.Visible);
            if (StartPosition == FormStartPosition.CenterParent && owner != null && owner != this)
            {
                StartPosition = FormStartPosition.Manual;
                Location = new Point(owner.Left + (owner.Width - Width) / 2, owner.Top + (owner.Height - Height) / 2);
            }
        }
    }
}
