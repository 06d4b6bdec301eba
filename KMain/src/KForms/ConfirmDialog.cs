/*
 * Builds a two-button dialog through DialogLayout.Build, which is given the OK and Cancel captions
 * and results, then places the returned label beside a 32-pixel icon box. Callers set the title
 * and message with setText, and the icon through Dialog_icon.
 */
using System.Drawing;
using System.Windows.Forms;

namespace KMain.KForms
{
    public class ConfirmDialog : KDialog
    {
        public enum DIALOG_ICON { CONFIRMATION }

        private Label label;
        private PictureBox icon = new PictureBox();
        private DIALOG_ICON dialogIcon;

        public ConfirmDialog()
        {
            // Build gets an empty title and prompt; setText fills both in later.
            label = DialogLayout.Build(this, "", "", "OK", DialogResult.OK, "Cancel", DialogResult.Cancel);
            label.Location = new Point(60, 45);
            label.Size = new Size(300, 80);
            icon.Location = new Point(20, 50);
            icon.Size = new Size(32, 32);
            Controls.Add(icon);
        }

        public DIALOG_ICON Dialog_icon
        {
            get { return dialogIcon; }
            set
            {
                dialogIcon = value;
                // The question icon is shown whatever value is stored; CONFIRMATION is the enum's
                // only member.
                icon.Image = SystemIcons.Question.ToBitmap();
            }
        }

        public void setText(string title, string text)
        {
            Text = title;
            label.Text = text;
        }
    }
}
