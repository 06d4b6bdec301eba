/*
 * A dialog for one window's settings. When it loads, and again whenever the channel spinner
 * changes, it sends five queries over the connection and copies each reply into its controls. OK
 * sends the five values back as separate commands and then closes; Cancel only closes. The
 * connection comes in through SetConnection and has to be set before the dialog loads, or the
 * load-time read is skipped. The controls themselves are the only state, so whatever they show is
 * what OK sends.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using KComm.Connections;
using KMain;
using KMain.KControls;

namespace PIP4
{
    /// <summary>
    /// Edits one window's source, mirroring, freeze and blank. Values are read from the device on
    /// load and whenever the channel changes, and are written only on OK.
    /// </summary>
    public class SourceDlg : KDialog
    {
        /// <summary>
        /// Shared with the caller. Dispose only releases the designer components and never closes
        /// this connection.
        /// </summary>
        Connection connect = null;

        private System.ComponentModel.IContainer components = null;
        private KButton cancelButton;
        private KButton okButton;
        private Label label1;
        private NumericUpDown nudVideo;
        private CheckBox cbMirrorV;
        private CheckBox cbMirrorH;
        private CheckBox cbBlank;
        private CheckBox cbFreeze;
        private NumericUpDown nudChannel;
        private Label label6;

        /// <summary>
        /// Setting a connection after the dialog has loaded does not re-read anything. The next
        /// read happens on the next channel change.
        /// </summary>
        public void SetConnection(Connection conn) {
            connect = conn;
        }

        public SourceDlg()
            : base()
        {
            InitializeComponent();
        }

        private void SourceDlg_Load(object sender, EventArgs e)
        {
            // Without a connection the dialog shows its designer defaults: window 1, source 1, all
            // boxes clear.
            if (connect == null) return;
            // The first read is for window 1, the channel spinner's starting value.
            LoadValuesFromDevice();
        }

        private void nudChannel_ValueChanged(object sender, EventArgs e)
        {
            // With no connection the read fails inside the try, so the controls keep their current
            // values.
            LoadValuesFromDevice();
        }

        private void LoadValuesFromDevice()
        {
            // Each query takes the window number (1 to 4). Replies are read as "window,value", so
            // the value is field 1.
            String[] p = { nudChannel.Value.ToString() };
            String resUp;
            String[] resArr;
            // The first failed parse or out-of-range value stops the remaining reads. Settings
            // read before it stay applied.
            try
            {
                resUp = connect.SendCommandWaitResponse("WINDOW_SOURCE", p, true, true);
                resArr = resUp.Split(',');
                // A reply without a comma, such as "2", splits into one field. That field is
                // skipped without stopping the later reads.
                if (resArr.Length > 1)
                {
                    // nudVideo accepts only 1 to 4. Any other value throws, which ends the reads
                    // here.
                    nudVideo.Value = Convert.ToInt32(resArr[1]);
                }

                resUp = connect.SendCommandWaitResponse("MIRROR_V", p, true, true);
                resArr = resUp.Split(',');
                if (resArr.Length > 1)
                {
                    // Only 1 counts as on; any other number clears the box.
                    cbMirrorV.Checked = Convert.ToInt32(resArr[1]) == 1;
                }

                resUp = connect.SendCommandWaitResponse("MIRROR_H", p, true, true);
                resArr = resUp.Split(',');
                if (resArr.Length > 1)
                {
                    cbMirrorH.Checked = Convert.ToInt32(resArr[1]) == 1;
                }

                resUp = connect.SendCommandWaitResponse("FREEZE", p, true, true);
                resArr = resUp.Split(',');
                if (resArr.Length > 1)
                {
                    cbFreeze.Checked = Convert.ToInt32(resArr[1]) == 1;
                }

                resUp = connect.SendCommandWaitResponse("BLANK", p, true, true);
                resArr = resUp.Split(',');
                if (resArr.Length > 1)
                {
                    cbBlank.Checked = Convert.ToInt32(resArr[1]) == 1;
                }
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// p[0] stays the window and p[1] is reused for each command. Booleans go as 1 or 0, so
        /// freeze on window 2 sends FREEZE 2,1.
        /// </summary>
        private void SetValuesToDevice()
        {
            // Without a connection there is nothing to write; OK only closes the dialog.
            if (connect == null) return;
            // p[0] is the window currently selected, not necessarily the one last read. If a read
            // stopped early, the controls may still hold the earlier window's values, and OK
            // writes those to this window.
            String[] p = { nudChannel.Value.ToString(), nudVideo.Value.ToString() };

            connect.SendCommand("WINDOW_SOURCE", p, false);

            p[1] = Convert.ToInt32(cbMirrorV.Checked).ToString();
            connect.SendCommand("MIRROR_V", p, false);

            p[1] = Convert.ToInt32(cbMirrorH.Checked).ToString();
            connect.SendCommand("MIRROR_H", p, false);

            p[1] = Convert.ToInt32(cbFreeze.Checked).ToString();
            connect.SendCommand("FREEZE", p, false);

            p[1] = Convert.ToInt32(cbBlank.Checked).ToString();
            connect.SendCommand("BLANK", p, false);
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // Values are sent before closing, and no reply is awaited. As long as sending doesn't
            // throw, OK ends with DialogResult.OK.
            SetValuesToDevice();
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Nothing is sent, so any edits in the controls are dropped.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both spinners are limited to 1 to 4 and start at 1. nudChannel.Value is set before its
        /// ValueChanged handler is attached, so building the form triggers no device read.
        /// </summary>
        private void InitializeComponent()
        {
            this.cancelButton = new KButton();
            this.okButton = new KButton();
            this.label1 = new Label();
            this.nudVideo = new NumericUpDown();
            this.cbMirrorV = new CheckBox();
            this.cbMirrorH = new CheckBox();
            this.cbBlank = new CheckBox();
            this.cbFreeze = new CheckBox();
            this.nudChannel = new NumericUpDown();
            this.label6 = new Label();
            ((System.ComponentModel.ISupportInitialize)(this.nudVideo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudChannel)).BeginInit();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.cancelButton.BackColor = Color.Transparent;
            this.cancelButton.ButtonBorderColor = Color.White;
            this.cancelButton.ButtonText = "Cancel";
            this.cancelButton.Location = new Point(199, 225);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(85, 26);
            this.cancelButton.TabIndex = 16;
            this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
            // 
            // okButton
            // 
            this.okButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.okButton.BackColor = Color.Transparent;
            this.okButton.ButtonBorderColor = Color.White;
            this.okButton.ButtonText = "OK";
            this.okButton.Location = new Point(105, 225);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(85, 26);
            this.okButton.TabIndex = 15;
            this.okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = Color.White;
            this.label1.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(177)));
            this.label1.Location = new Point(12, 102);
            this.label1.Name = "label1";
            this.label1.Size = new Size(153, 13);
            this.label1.TabIndex = 17;
            this.label1.Text = "Connect to Source Video:";
            // 
            // nudVideo
            // 
            this.nudVideo.Location = new Point(187, 100);
            this.nudVideo.Maximum = new decimal(new int[] { 4, 0, 0, 0 });
            this.nudVideo.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.nudVideo.Name = "nudVideo";
            this.nudVideo.Size = new Size(55, 20);
            this.nudVideo.TabIndex = 18;
            this.nudVideo.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // cbMirrorV
            // 
            this.cbMirrorV.AutoSize = true;
            this.cbMirrorV.BackColor = Color.White;
            this.cbMirrorV.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(177)));
            this.cbMirrorV.Location = new Point(15, 144);
            this.cbMirrorV.Name = "cbMirrorV";
            this.cbMirrorV.Size = new Size(70, 17);
            this.cbMirrorV.TabIndex = 26;
            this.cbMirrorV.Text = "Mirror V";
            this.cbMirrorV.UseVisualStyleBackColor = false;
            // 
            // cbMirrorH
            // 
            this.cbMirrorH.AutoSize = true;
            this.cbMirrorH.BackColor = Color.White;
            this.cbMirrorH.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(177)));
            this.cbMirrorH.Location = new Point(15, 176);
            this.cbMirrorH.Name = "cbMirrorH";
            this.cbMirrorH.Size = new Size(71, 17);
            this.cbMirrorH.TabIndex = 27;
            this.cbMirrorH.Text = "Mirror H";
            this.cbMirrorH.UseVisualStyleBackColor = false;
            // 
            // cbBlank
            // 
            this.cbBlank.AutoSize = true;
            this.cbBlank.BackColor = Color.White;
            this.cbBlank.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(177)));
            this.cbBlank.Location = new Point(164, 176);
            this.cbBlank.Name = "cbBlank";
            this.cbBlank.Size = new Size(58, 17);
            this.cbBlank.TabIndex = 29;
            this.cbBlank.Text = "Blank";
            this.cbBlank.UseVisualStyleBackColor = false;
            // 
            // cbFreeze
            // 
            this.cbFreeze.AutoSize = true;
            this.cbFreeze.BackColor = Color.White;
            this.cbFreeze.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(177)));
            this.cbFreeze.Location = new Point(164, 144);
            this.cbFreeze.Name = "cbFreeze";
            this.cbFreeze.Size = new Size(64, 17);
            this.cbFreeze.TabIndex = 28;
            this.cbFreeze.Text = "Freeze";
            this.cbFreeze.UseVisualStyleBackColor = false;
            // 
            // nudChannel
            // 
            this.nudChannel.Location = new Point(187, 57);
            this.nudChannel.Maximum = new decimal(new int[] { 4, 0, 0, 0 });
            this.nudChannel.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.nudChannel.Name = "nudChannel";
            this.nudChannel.Size = new Size(55, 20);
            this.nudChannel.TabIndex = 31;
            this.nudChannel.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.nudChannel.ValueChanged += new EventHandler(this.nudChannel_ValueChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.BackColor = Color.White;
            this.label6.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(177)));
            this.label6.Location = new Point(12, 59);
            this.label6.Name = "label6";
            this.label6.Size = new Size(97, 13);
            this.label6.TabIndex = 30;
            this.label6.Text = "Select Channel:";
            // 
            // SourceDlg
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(300, 262);
            this.Controls.Add(this.nudChannel);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.cbBlank);
            this.Controls.Add(this.cbFreeze);
            this.Controls.Add(this.cbMirrorH);
            this.Controls.Add(this.cbMirrorV);
            this.Controls.Add(this.nudVideo);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Name = "SourceDlg";
            this.Text = "Source Setup";
            this.Load += new EventHandler(this.SourceDlg_Load);
            this.Controls.SetChildIndex(this.okButton, 0);
            this.Controls.SetChildIndex(this.cancelButton, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.nudVideo, 0);
            this.Controls.SetChildIndex(this.cbMirrorV, 0);
            this.Controls.SetChildIndex(this.cbMirrorH, 0);
            this.Controls.SetChildIndex(this.cbFreeze, 0);
            this.Controls.SetChildIndex(this.cbBlank, 0);
            this.Controls.SetChildIndex(this.label6, 0);
            this.Controls.SetChildIndex(this.nudChannel, 0);
            ((System.ComponentModel.ISupportInitialize)(this.nudVideo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudChannel)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
