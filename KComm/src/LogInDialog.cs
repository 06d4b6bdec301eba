/*
 * Sends the entered user name and password as the two parameters of LOGIN. The reply's first
 * parameter decides the login level stored on the connection's protocol.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using KMain;
using KMain.KControls;
using KComm.Connections;
using KComm.Protocols;

namespace KComm.Dialogs
{
    /// <summary>
    /// Logs in to a unit whose security is on. OK sends LOGIN with the user name and password;
    /// the unit's answer sets the protocol's loginType ("Admin" logs in as ADMIN, any other user
    /// as USER) and closes the dialog with OK. A refused login shows an error and the dialog
    /// stays open.
    /// </summary>
    public class LogInDialog : KDialog
    {
        private Connection connection;

        private KEdit ed_user;
        private TextBox tb_password;
        private Label lb_user;
        private Label lb_password;
        private KButton btn_ok;
        private KButton btn_cancel;

        public LogInDialog(Connection connection)
        {
            this.connection = connection;
            InitializeComponent();
        }

        private void btn_ok_Click(object sender, EventArgs e)
        {
            // Waits up to two seconds. A time-out also raises the connection's ConnectionError;
            // both a time-out and an error reply give "".
            string answer = connection.SendCommandWaitResponse("LOGIN", new string[] { ed_user.EditText, tb_password.Text }, false, true);
            if (answer == "")
            {
                ErrorDialog refused = new ErrorDialog("Login failed.\r\nCheck the user name and password.", true);
                refused.ShowDialog();
                return;
            }
            // The first comma-separated parameter of the reply names the user. For example, a
            // reply naming "admin" gives ADMIN, because the comparison ignores case.
            string user = answer.Split(',')[0];
            connection.protocol.loginType = user.Equals("Admin", StringComparison.OrdinalIgnoreCase) ? Protocol.LOGIN.ADMIN : Protocol.LOGIN.USER;
            DialogResult = DialogResult.OK;
        }

        private void btn_cancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void InitializeComponent()
        {
            this.lb_user = new Label();
            this.lb_password = new Label();
            this.ed_user = new KEdit();
            this.tb_password = new TextBox();
            this.btn_ok = new KButton();
            this.btn_cancel = new KButton();
            this.SuspendLayout();
            // 
            // lb_user
            // 
            this.lb_user.AutoSize = true;
            this.lb_user.Font = new Font("Arial", 9F);
            this.lb_user.Location = new Point(20, 52);
            this.lb_user.Name = "lb_user";
            this.lb_user.Text = "User name:";
            // 
            // lb_password
            // 
            this.lb_password.AutoSize = true;
            this.lb_password.Font = new Font("Arial", 9F);
            this.lb_password.Location = new Point(20, 86);
            this.lb_password.Name = "lb_password";
            this.lb_password.Text = "Password:";
            // 
            // ed_user
            // 
            this.ed_user.Location = new Point(110, 48);
            this.ed_user.Name = "ed_user";
            this.ed_user.Size = new Size(160, 23);
            this.ed_user.TabIndex = 0;
            // 
            // tb_password
            // 
            this.tb_password.BorderStyle = BorderStyle.FixedSingle;
            this.tb_password.Font = new Font("Arial", 9F);
            this.tb_password.Location = new Point(110, 82);
            this.tb_password.Name = "tb_password";
            this.tb_password.PasswordChar = '*';
            this.tb_password.Size = new Size(160, 23);
            this.tb_password.TabIndex = 1;
            // 
            // btn_ok
            // 
            this.btn_ok.ButtonText = "OK";
            this.btn_ok.Location = new Point(110, 124);
            this.btn_ok.Name = "btn_ok";
            this.btn_ok.Size = new Size(75, 23);
            this.btn_ok.TabIndex = 2;
            this.btn_ok.Click += new EventHandler(this.btn_ok_Click);
            // 
            // btn_cancel
            // 
            this.btn_cancel.ButtonText = "Cancel";
            this.btn_cancel.Location = new Point(195, 124);
            this.btn_cancel.Name = "btn_cancel";
            this.btn_cancel.Size = new Size(75, 23);
            this.btn_cancel.TabIndex = 3;
            this.btn_cancel.Click += new EventHandler(this.btn_cancel_Click);
            // 
            // LogInDialog
            // 
            this.ClientSize = new Size(290, 165);
            this.Controls.Add(this.lb_user);
            this.Controls.Add(this.lb_password);
            this.Controls.Add(this.ed_user);
            this.Controls.Add(this.tb_password);
            this.Controls.Add(this.btn_ok);
            this.Controls.Add(this.btn_cancel);
            this.Name = "LogInDialog";
            this.ShowTitleIcon = false;
            this.Text = "Log In";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
