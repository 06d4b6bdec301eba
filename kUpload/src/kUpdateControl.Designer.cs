namespace kUpload
{
    partial class kUpdateControl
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lb_fileType = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.lb_fileCRC = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.kPanel1 = new KMain.KControls.KPanel();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.lb_sendStatus = new System.Windows.Forms.Label();
            this.cb_force = new System.Windows.Forms.CheckBox();
            this.btn_upload = new KMain.KControls.KButton();
            this.lb_progress = new System.Windows.Forms.Label();
            this.btn_browse = new KMain.KControls.KButton();
            this.ed_fileName = new KMain.KControls.KEdit();
            this.kPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lb_fileType
            // 
            this.lb_fileType.AutoSize = true;
            this.lb_fileType.BackColor = System.Drawing.Color.White;
            this.lb_fileType.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold);
            this.lb_fileType.Location = new System.Drawing.Point(84, 82);
            this.lb_fileType.Name = "lb_fileType";
            this.lb_fileType.Size = new System.Drawing.Size(68, 15);
            this.lb_fileType.TabIndex = 54;
            this.lb_fileType.Text = "UNKNOWN";
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.BackColor = System.Drawing.Color.White;
            this.label17.Font = new System.Drawing.Font("Arial", 9F);
            this.label17.Location = new System.Drawing.Point(14, 82);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(59, 15);
            this.label17.TabIndex = 53;
            this.label17.Text = "File Type:";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.BackColor = System.Drawing.Color.White;
            this.label14.Font = new System.Drawing.Font("Arial", 9F);
            this.label14.Location = new System.Drawing.Point(14, 53);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(67, 15);
            this.label14.TabIndex = 49;
            this.label14.Text = "Select File:";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.BackColor = System.Drawing.Color.White;
            this.label13.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold);
            this.label13.Location = new System.Drawing.Point(14, 14);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(68, 15);
            this.label13.TabIndex = 48;
            this.label13.Text = "Upload File";
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // lb_fileCRC
            // 
            this.lb_fileCRC.AutoSize = true;
            this.lb_fileCRC.BackColor = System.Drawing.Color.White;
            this.lb_fileCRC.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold);
            this.lb_fileCRC.Location = new System.Drawing.Point(84, 111);
            this.lb_fileCRC.Name = "lb_fileCRC";
            this.lb_fileCRC.Size = new System.Drawing.Size(68, 15);
            this.lb_fileCRC.TabIndex = 56;
            this.lb_fileCRC.Text = "UNKNOWN";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.BackColor = System.Drawing.Color.White;
            this.label2.Font = new System.Drawing.Font("Arial", 9F);
            this.label2.Location = new System.Drawing.Point(14, 111);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(60, 15);
            this.label2.TabIndex = 55;
            this.label2.Text = "File CRC:";
            // 
            // kPanel1
            // 
            this.kPanel1.BackgroundColor = System.Drawing.Color.White;
            this.kPanel1.Controls.Add(this.progressBar1);
            this.kPanel1.Controls.Add(this.lb_sendStatus);
            this.kPanel1.Controls.Add(this.cb_force);
            this.kPanel1.Controls.Add(this.btn_upload);
            this.kPanel1.Controls.Add(this.lb_progress);
            this.kPanel1.Location = new System.Drawing.Point(17, 148);
            this.kPanel1.Name = "kPanel1";
            this.kPanel1.Size = new System.Drawing.Size(409, 112);
            this.kPanel1.TabIndex = 52;
            // 
            // progressBar1
            // 
            this.progressBar1.BackColor = System.Drawing.Color.White;
            this.progressBar1.ForeColor = System.Drawing.Color.DimGray;
            this.progressBar1.Location = new System.Drawing.Point(14, 41);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(378, 23);
            this.progressBar1.TabIndex = 0;
            // 
            // lb_sendStatus
            // 
            this.lb_sendStatus.BackColor = System.Drawing.Color.White;
            this.lb_sendStatus.Font = new System.Drawing.Font("Arial", 9F);
            this.lb_sendStatus.Location = new System.Drawing.Point(14, 23);
            this.lb_sendStatus.Name = "lb_sendStatus";
            this.lb_sendStatus.Size = new System.Drawing.Size(378, 15);
            this.lb_sendStatus.TabIndex = 44;
            this.lb_sendStatus.Text = "0%";
            this.lb_sendStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // cb_force
            // 
            this.cb_force.AutoSize = true;
            this.cb_force.Location = new System.Drawing.Point(14, 81);
            this.cb_force.Name = "cb_force";
            this.cb_force.Size = new System.Drawing.Size(116, 17);
            this.cb_force.TabIndex = 44;
            this.cb_force.Text = "Do not check CRC";
            this.cb_force.UseVisualStyleBackColor = true;
            // 
            // btn_upload
            // 
            this.btn_upload.ActualColor = System.Drawing.Color.FromArgb(((int)(((byte)(134)))), ((int)(((byte)(134)))), ((int)(((byte)(135)))));
            this.btn_upload.BackColor = System.Drawing.Color.White;
            this.btn_upload.ButtonBorderColor = System.Drawing.Color.White;
            this.btn_upload.ButtonEnabled = true;
            this.btn_upload.ButtonText = "Upload";
            this.btn_upload.Location = new System.Drawing.Point(317, 75);
            this.btn_upload.Name = "btn_upload";
            this.btn_upload.Size = new System.Drawing.Size(76, 24);
            this.btn_upload.TabIndex = 43;
            this.btn_upload.Click += new System.EventHandler(this.btn_upload_Click);
            // 
            // lb_progress
            // 
            this.lb_progress.AutoSize = true;
            this.lb_progress.BackColor = System.Drawing.Color.White;
            this.lb_progress.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold);
            this.lb_progress.Location = new System.Drawing.Point(14, 8);
            this.lb_progress.Name = "lb_progress";
            this.lb_progress.Size = new System.Drawing.Size(60, 15);
            this.lb_progress.TabIndex = 43;
            this.lb_progress.Text = "Progress";
            // 
            // btn_browse
            // 
            this.btn_browse.ActualColor = System.Drawing.Color.FromArgb(((int)(((byte)(134)))), ((int)(((byte)(134)))), ((int)(((byte)(135)))));
            this.btn_browse.BackColor = System.Drawing.Color.White;
            this.btn_browse.ButtonBorderColor = System.Drawing.Color.White;
            this.btn_browse.ButtonEnabled = true;
            this.btn_browse.ButtonText = "Browse";
            this.btn_browse.Location = new System.Drawing.Point(351, 82);
            this.btn_browse.Name = "btn_browse";
            this.btn_browse.Size = new System.Drawing.Size(76, 24);
            this.btn_browse.TabIndex = 51;
            this.btn_browse.Click += new System.EventHandler(this.btn_browse_Click);
            // 
            // ed_fileName
            // 
            this.ed_fileName.ControlEnable = true;
            this.ed_fileName.EditText = "";
            this.ed_fileName.Location = new System.Drawing.Point(87, 45);
            this.ed_fileName.MarkOnEdit = false;
            this.ed_fileName.MultiLine = false;
            this.ed_fileName.Name = "ed_fileName";
            this.ed_fileName.NumericOnly = false;
            this.ed_fileName.Size = new System.Drawing.Size(339, 23);
            this.ed_fileName.TabIndex = 50;
            this.ed_fileName.TextWasChanged = false;
            // 
            // kUpdateControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.lb_fileCRC);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.lb_fileType);
            this.Controls.Add(this.label17);
            this.Controls.Add(this.kPanel1);
            this.Controls.Add(this.btn_browse);
            this.Controls.Add(this.ed_fileName);
            this.Controls.Add(this.label14);
            this.Controls.Add(this.label13);
            this.Name = "kUpdateControl";
            this.Size = new System.Drawing.Size(426, 276);
            this.kPanel1.ResumeLayout(false);
            this.kPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lb_fileType;
        private System.Windows.Forms.Label label17;
        private KMain.KControls.KPanel kPanel1;
        private KMain.KControls.KButton btn_upload;
        private System.Windows.Forms.Label lb_progress;
        private System.Windows.Forms.Label lb_sendStatus;
        private System.Windows.Forms.ProgressBar progressBar1;
        private KMain.KControls.KButton btn_browse;
        private KMain.KControls.KEdit ed_fileName;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.CheckBox cb_force;
        private System.Windows.Forms.Label lb_fileCRC;
        private System.Windows.Forms.Label label2;
    }
}
