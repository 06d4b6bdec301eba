using System;
using System.Drawing;
using System.Windows.Forms;
using KMain.KControls;

namespace KMain
{
    /// <summary>
    /// Lays out the message dialogs below: a text under the title bar and a row of buttons at
    /// the bottom right, each closing the dialog with its own result.
    /// </summary>
    internal static class DialogLayout
    {
        internal static Label Build(KDialog dialog, string title, string text, params object[] buttons)
        {
            dialog.Text = title;
            dialog.ClientSize = new Size(380, 170);
            Label label = new Label();
            label.Text = text;
            label.Font = new Font("Arial", 9F);
            label.Location = new Point(20, 45);
            label.Size = new Size(340, 80);
            dialog.Controls.Add(label);
            // buttons holds pairs of caption and DialogResult, laid out right to left.
            for (int i = buttons.Length - 2, x = 285; i >= 0; i -= 2, x -= 90)
            {
                KButton button = new KButton();
                button.ButtonText = (string)buttons[i];
                button.Location = new Point(x, 132);
                button.Size = new Size(80, 26);
                DialogResult result = (DialogResult)buttons[i + 1];
                button.Click += delegate { dialog.DialogResult = result; };
                dialog.Controls.Add(button);
            }
            return label;
        }

        /// <summary>
        /// Closes the dialog with OK once the given time has passed after it was shown.
        /// </summary>
        internal static void CloseAfter(KDialog dialog, int milliseconds)
        {
            Timer timer = new Timer();
            timer.Interval = milliseconds;
            timer.Tick += delegate
            {
                timer.Stop();
                dialog.DialogResult = DialogResult.OK;
            };
            dialog.Shown += delegate { timer.Start(); };
            dialog.FormClosed += delegate { timer.Dispose(); };
        }
    }

    public class ErrorDialog : KDialog
    {
        public ErrorDialog(string message, bool isError)
        {
            Label label = DialogLayout.Build(this, "Error", message, "OK", DialogResult.OK);
            if (isError)
                label.ForeColor = KStyle.K_STYLE_ERROR_COLOR;
        }
    }

    public class MessageDialog : KDialog
    {
        public Color backgroundColor = Color.White;
        private Label label;

        public MessageDialog(string title, string text)
        {
            label = DialogLayout.Build(this, title, text, "OK", DialogResult.OK);
        }

        public void setTextColor(Color color)
        {
            label.ForeColor = color;
        }

        protected override void OnLoad(EventArgs e)
        {
            BackColor = backgroundColor;
            base.OnLoad(e);
        }
    }

    public class RestartUnit : KDialog
    {
        public RestartUnit()
        {
            DialogLayout.Build(this, "Restart Unit", "The unit must be restarted to complete the upgrade.\r\nRestart the unit now?",
                "OK", DialogResult.OK, "Cancel", DialogResult.Cancel);
        }
    }

    public class WaitDialog : KDialog
    {
        public WaitDialog()
        {
            DialogLayout.Build(this, "Please Wait", "The unit is applying the upload.\r\nPlease wait ...");
            DialogLayout.CloseAfter(this, 4000);
        }
    }

    public class About : KDialog
    {
        public About()
        {
            string text = KStyle.K_PORGRAM_NAME + "\r\nVersion " + KStyle.K_PORGRAM_VERSION;
            if (KStyle.K_PORGRAM_RELEASE_DATE != "")
                text += "\r\nRelease date " + KStyle.K_PORGRAM_RELEASE_DATE;
            DialogLayout.Build(this, "About", text, "OK", DialogResult.OK);
        }
    }

    /// <summary>
    /// Shows the program's name and version; with CloseOnFinish it closes itself after about
    /// two seconds.
    /// </summary>
    public class SplashScreen : KDialog
    {
        public bool CloseOnFinish;

        public SplashScreen()
        {
            Label label = DialogLayout.Build(this, KStyle.K_PORGRAM_NAME, KStyle.K_PORGRAM_NAME + "\r\nVersion " + KStyle.K_PORGRAM_VERSION);
            label.Font = new Font("Arial", 16F, FontStyle.Bold);
            label.Size = new Size(340, 110);
            label.TextAlign = ContentAlignment.MiddleCenter;
            StartPosition = FormStartPosition.CenterScreen;
        }

        protected override void OnLoad(EventArgs e)
        {
            if (CloseOnFinish)
                DialogLayout.CloseAfter(this, 2000);
            base.OnLoad(e);
        }
    }
}
