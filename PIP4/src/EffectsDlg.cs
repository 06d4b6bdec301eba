/*
 * Edits two on/off effects for one of channels 1 to 4 over a Connection passed in through
 * SetConnection. On load and on every channel change, the dialog queries BORDER and FADE and ticks
 * the boxes from the replies. OK sends both values for the channel shown, and Cancel sends
 * nothing. SetConnection has to be called before the dialog is shown, or the load skips reading.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using KComm.Connections;
using KMain;
using KMain.KControls;

namespace PIP4
{
    /// <summary>
    /// Edits one window's effects: its border and its fade. Values are read from the device on
    /// load and whenever the channel changes, and are written only on OK.
    /// </summary>
    public class EffectsDlg : KDialog
    {
        /// <summary>
        /// Null until SetConnection is called; while it is null, OK sends nothing.
        /// </summary>
        Connection connect = null;

        private KButton cancelButton;
        private KButton okButton;
        private CheckBox cbBorder;
        private CheckBox cbFade;
        private NumericUpDown nudChannel;
        private Label label6;

        public void SetConnection(Connection conn) {
            connect = conn;
        }

        public EffectsDlg()
            : base()
        {
            InitializeComponent();
        }

        private void EffectsDlg_Load(object sender, EventArgs e)
        {
            if (connect == null) return;
            LoadValuesFromDevice();
        }

        private void nudChannel_ValueChanged(object sender, EventArgs e)
        {
            LoadValuesFromDevice();
        }

        /// <summary>
        /// Replies are read as "window,value"; only 1 counts as on. A failed read leaves the
        /// boxes as they are.
        /// </summary>
        private void LoadValuesFromDevice()
        {
            // The channel is the only query parameter, so the decimal 3 is sent as "3".
            String[] p = { nudChannel.Value.ToString() };
            try
            {
                // For a reply "2,1", resArr[1] is "1" and Border is ticked. A reply without a
                // comma leaves the box unchanged.
                String[] resArr = connect.SendCommandWaitResponse("BORDER", p, true, true).Split(',');
                if (resArr.Length > 1)
                {
                    cbBorder.Checked = Convert.ToInt32(resArr[1]) == 1;
                }

                // Both queries share one try, so a non-numeric BORDER value throws in Convert and
                // FADE is never asked.
                resArr = connect.SendCommandWaitResponse("FADE", p, true, true).Split(',');
                if (resArr.Length > 1)
                {
                    cbFade.Checked = Convert.ToInt32(resArr[1]) == 1;
                }
            }
            catch (Exception)
            {

            }
        }

        private void SetValuesToDevice()
        {
            if (connect == null) return;
            // Sends the channel and then 0 or 1; Convert.ToInt32 turns true into 1.
            String[] p = { nudChannel.Value.ToString(), Convert.ToInt32(cbBorder.Checked).ToString() };
            connect.SendCommand("BORDER", p, false);

            // The array is reused with only the flag replaced, so FADE goes to the same channel as
            // BORDER.
            p[1] = Convert.ToInt32(cbFade.Checked).ToString();
            connect.SendCommand("FADE", p, false);
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // This is the only place values are written; Cancel and closing the window leave the
            // device as it was.
            SetValuesToDevice();
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// The channel is limited to 1 through 4 and starts at 1. ValueChanged is attached after
        /// Value is set, so this setup triggers no read.
        /// </summary>
        private void InitializeComponent()
        {
            this.cancelButton = new KButton();
            this.okButton = new KButton();
            this.cbBorder = new CheckBox();
            this.cbFade = new CheckBox();
            this.nudChannel = new NumericUpDown();
            this.label6 = new Label();
            ((System.ComponentModel.ISupportInitialize)(this.nudChannel)).BeginInit();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            this.cancelButton.ButtonText = "Cancel";
            this.cancelButton.Location = new Point(199, 150);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(85, 26);
            this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
            // 
            // okButton
            // 
            this.okButton.ButtonText = "OK";
            this.okButton.Location = new Point(105, 150);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(85, 26);
            this.okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // cbBorder
            // 
            this.cbBorder.AutoSize = true;
            this.cbBorder.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold);
            this.cbBorder.Location = new Point(15, 100);
            this.cbBorder.Name = "cbBorder";
            this.cbBorder.Text = "Border";
            // 
            // cbFade
            // 
            this.cbFade.AutoSize = true;
            this.cbFade.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold);
            this.cbFade.Location = new Point(164, 100);
            this.cbFade.Name = "cbFade";
            this.cbFade.Text = "Fade";
            // 
            // nudChannel
            // 
            this.nudChannel.Location = new Point(187, 57);
            this.nudChannel.Maximum = new decimal(new int[] { 4, 0, 0, 0 });
            this.nudChannel.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.nudChannel.Name = "nudChannel";
            this.nudChannel.Size = new Size(55, 20);
            this.nudChannel.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.nudChannel.ValueChanged += new EventHandler(this.nudChannel_ValueChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold);
            this.label6.Location = new Point(12, 59);
            this.label6.Name = "label6";
            this.label6.Text = "Select Channel:";
            // 
            // EffectsDlg
            // 
            this.ClientSize = new Size(300, 187);
            this.Controls.Add(this.nudChannel);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.cbBorder);
            this.Controls.Add(this.cbFade);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Name = "EffectsDlg";
            this.Text = "Effects Setup";
            this.Load += new EventHandler(this.EffectsDlg_Load);
            ((System.ComponentModel.ISupportInitialize)(this.nudChannel)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
