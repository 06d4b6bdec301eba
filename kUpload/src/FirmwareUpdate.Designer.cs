namespace kUpload
{
	partial class FirmwareUpdate : KMain.KForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.kUpdateControl1 = new kUpload.kUpdateControl();
            this.btn_close = new KMain.KControls.KButton();
            this.SuspendLayout();
            // 
            // kUpdateControl1
            // 
            this.kUpdateControl1.BackColor = System.Drawing.Color.White;
            this.kUpdateControl1.Location = new System.Drawing.Point(12, 33);
            this.kUpdateControl1.Name = "kUpdateControl1";
            this.kUpdateControl1.Size = new System.Drawing.Size(451, 302);
            this.kUpdateControl1.TabIndex = 50;
            this.kUpdateControl1.statusChanged += new kUpload.kUpdateControl.statusChangedHandler(this.kUpdateControl1_statusChanged);
            // 
            // btn_close
            // 
            this.btn_close.BackColor = System.Drawing.Color.White;
            this.btn_close.ButtonBorderColor = System.Drawing.Color.White;
            this.btn_close.ButtonText = "CLOSE";
            this.btn_close.Location = new System.Drawing.Point(388, 341);
            this.btn_close.Name = "btn_close";
            this.btn_close.Size = new System.Drawing.Size(75, 27);
            this.btn_close.TabIndex = 51;
            this.btn_close.Click += new System.EventHandler(this.btn_close_Click);
            // 
            // FirmwareUpdate
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(485, 379);
            this.Controls.Add(this.btn_close);
            this.Controls.Add(this.kUpdateControl1);
            this.Name = "FirmwareUpdate";
            this.Resizable = false;
            this.ShowBackImage = false;
            this.ShowMaximize = false;
            this.ShowMinimize = false;
            this.ShowTitleIcon = false;
            this.Text = "FirmwareUpdate";
            this.Controls.SetChildIndex(this.kUpdateControl1, 0);
            this.Controls.SetChildIndex(this.btn_close, 0);
            this.ResumeLayout(false);

		}
		#endregion

		private kUpdateControl kUpdateControl1;
    private KMain.KControls.KButton btn_close;
	}
}
