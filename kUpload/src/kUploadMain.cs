/*
 * Connects to a unit, shows its properties in edit fields, lets an authorized user change and save
 * some of them, and reacts to firmware upload results from kUpdateControl1. connect() works as a
 * toggle driven by the Connect/Disconnect caption. It either clears the form and drops the link,
 * or opens the connection and login dialogs and wires the protocol and error handlers. getUnitInfo
 * sends query commands, and their replies come back through p3k_dataReceived, which fills the
 * fields. validateFields checks the editable fields on focus loss and before btn_save_Click sends
 * the changed values back. The connection state lives in currentConnection, noEthernetDevice and
 * the button and menu captions, which many handlers read and which connect() keeps in step.
 */
using System;
using System.Linq;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using KComm;
using KComm.Connections;
using KComm.Protocols;

using KMain;

namespace kUpload
{
    public partial class kUploadMain : KForm
    {
        /// <summary>
        /// These captions also serve as the connection state: connect() tests whether the menu
        /// caption contains TEXT_DISCONNECT, and checkConnection compares the button caption with
        /// TEXT_CONNECT, so both captions must always be changed together.
        /// </summary>
        private const string TEXT_CONNECT = "Connect";
        private const string TEXT_DISCONNECT = "Disconnect";

        /// <summary>
        /// Stays null until the connection dialog returns one. It is handed back to the dialog on
        /// each later connect and replaced by whatever the dialog returns on OK.
        /// </summary>
        Connection currentConnection = null;
        private string workingDirectory = Directory.GetCurrentDirectory();
        /// <summary>
        /// Holds the messages joined by the latest validateFields call and is cleared at its start.
        /// An empty value means the last validation found no error, and btn_save_Click relies on
        /// that before sending MACH_NUM.
        /// </summary>
        private string ErrorMessage="";
        /// <summary>
        /// Set by getUnitInfo when the NET_IP query returns an empty string. connect() reads it
        /// right after enableControls(true) to turn the network fields back off.
        /// </summary>
        private bool noEthernetDevice = false;

        public void showSplash()
        {
            SplashScreen sp = new SplashScreen();
            sp.CloseOnFinish = true;
            sp.FadeOnOpen = true;
            sp.ShowKDialog();
        }

        /// <summary>
        /// The program name and version are stored in the KStyle statics before InitializeComponent
        /// and the splash run, and the window title is then read back from KStyle. The edit fields
        /// start disabled until a connection with edit rights turns them on.
        /// </summary>
        public kUploadMain()
        {
            KStyle.K_PORGRAM_NAME = "K-UPLOAD";
            KStyle.K_PORGRAM_VERSION=Application.ProductVersion;
            KStyle.SetStyle(KStyle.K_STYLES.ORANGE, KStyle.K_CATEGORY.UPLOAD);
            InitializeComponent();
            showSplash();
            this.Text = KStyle.K_PORGRAM_NAME;
            enableControls(false);
        }

        private void aboutKUPLOADToolStripMenuItem_Click(object sender, EventArgs e)
        {
            About f = new About();
            f.FadeOnOpen = true;
            f.ShowKDialog();
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void btn_exit_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Lets connect() re-post itself to the form's thread.
        /// </summary>
        private delegate void ConnectDelegate();   
        public void connect()
        {
            // When called from a thread other than the UI thread, connect() queues itself with
            // BeginInvoke and returns at once, so the caller does not wait for the toggle to
            // finish.
            if (this.InvokeRequired)
            {
                BeginInvoke(new ConnectDelegate(connect));
                return;
            }
            lb_adminuser.Visible = false;
            // Disconnect path. It blanks the text fields, resets the three address fields to the
            // zero address, disables editing and kUpdateControl1, and repaints. Only after that
            // does it drop the link, and only if the link still reports as connected.
            if (connectToolStripMenuItem.Text.Contains(TEXT_DISCONNECT))
            {
                connectToolStripMenuItem.Text = TEXT_CONNECT;
                btn_connect.ButtonText = TEXT_CONNECT;
                kUpdateControl1.EnableControl = false;
                kUpdateControl1.unitConnected = false;
                ed_unitname.EditText = "";
                ed_unitmodel.EditText="";
                ed_tcp_local.EditText="";
                ed_udp_local.EditText = "";
                ed_version.EditText = "";
                ed_kid.EditText = "";
                ed_serial_number.EditText = "";
                ed_netmac.EditText = "";
                ed_netmask.EditText = "000.000.000.000";
                ed_ipaddress.EditText = "000.000.000.000";
                ed_gateway.EditText = "000.000.000.000";
                kUpdateControl1.initControl(false);
                enableControls(false);
                lb_connection.Text = "Not connected";
                Refresh();
                if ((currentConnection!=null) && (currentConnection.isConnected()))
                {
                    currentConnection.Disconnect();
                }
                
            }
            else
            {
                KComm.Dialogs.ConnectionDlg connectionDlg = new KComm.Dialogs.ConnectionDlg();
                connectionDlg.enableConnectionType(true, true, true);
                connectionDlg.connect = currentConnection;
                this.WindowState=FormWindowState.Normal;
                this.BringToFront();
                this.Focus();
                // Cancelling leaves everything as it was: the caption stays Connect and
                // currentConnection is not replaced.
                if (connectionDlg.ShowDialog() == DialogResult.Cancel)
                {
                    return;
                }
                currentConnection = connectionDlg.connect;
                if (connectionDlg.securityActivated)
                {
                    KComm.Dialogs.LogInDialog logInDialog = new KComm.Dialogs.LogInDialog(currentConnection);
                    logInDialog.ShowDialog();
                    logInDialog.BringToFront();
                    // Cancelling the login drops the link. The method then returns before
                    // wiring any events or reading the unit.
                    if (logInDialog.DialogResult == DialogResult.Cancel)
                    {
                        currentConnection.Disconnect();
                        ErrorDialog ambox = new ErrorDialog("Security is activated on this device.", true);
                        this.WindowState = FormWindowState.Normal;
                        this.BringToFront();
                        this.Focus();
                        ambox.ShowDialog();
                        return;
                    }
                }


                // If the dialog returned no live link, nothing is wired and the caption stays
                // Connect. Thread.Sleep holds the UI thread for one second before the captions
                // change and the queries go out.
                if ((currentConnection != null) && (currentConnection.isConnected()))
                {
                    Thread.Sleep(1000);
                    connectToolStripMenuItem.Text = TEXT_DISCONNECT;
                    btn_connect.ButtonText = TEXT_DISCONNECT;

                    // The cast assumes the connection uses Protocol3000; any other protocol object
                    // would throw InvalidCastException here.
                    Protocol3000 p3k = (Protocol3000)currentConnection.protocol;
                    p3k.dataReceived += new Protocol3000.dataReceivedHandler(p3k_dataReceived);
                    currentConnection.ConnectionError+=new Connection.ConnectionErrorHandler(currentConnection_ConnectionError);
                    connectionDlg.ShowErrors = false;
                    string connectionInfo = "";
                    // Only serial and USB are tested, so any other choice is reported as UDP with
                    // the dialog's address text.
                    if (connectionDlg.rbnSerial.Checked)
                    {
                        connectionInfo = "RS232 on " + connectionDlg.cmbxSerialPort.Text;
                    }
                    else if (connectionDlg.rbnUSB.Checked)
                    {
                        connectionInfo = "USB on " + connectionDlg.cmbUSBPorts.Text;
                    }
                    else
                    {
                        connectionInfo = "UDP on " + connectionDlg.tb_udpAddress.EditText;
                    }
                    lb_connection.Text = connectionInfo;
                    getUnitInfo();
                    // Editing is enabled when security is off or the login level is ADMIN.
                    // Otherwise the fields stay read-only, kUpdateControl1 gets no connection, and
                    // lb_adminuser explains why.
                    if ((connectionDlg.securityActivated == false) || (currentConnection.protocol.loginType == Protocol.LOGIN.ADMIN))
                    {
                        enableControls(true);

                        // getUnitInfo has just set noEthernetDevice, so a serial or USB-only unit
                        // gets its network fields disabled again after the blanket
                        // enableControls(true).
                        if (noEthernetDevice)
                        {
                            ed_udp_local.setEnable(false);
                            ed_tcp_local.setEnable(false);
                            ed_ipaddress.setEnable(false);
                            ed_gateway.setEnable(false);
                            ed_netmac.setEnable(false);
                            ed_netmask.setEnable(false);
                        }

                        kUpdateControl1.SetConnection(currentConnection);
                        kUpdateControl1.EnableControl = true;
                        kUpdateControl1.unitConnected = true;
                    } 
                    else 
                    {
                        lb_adminuser.Visible = true;
                    } 
                }
            }
        }

        /// <summary>
        /// Decides from the button caption rather than from currentConnection. It shows a modal
        /// error and returns false when the caption still reads Connect.
        /// </summary>
        public bool checkConnection()
        {
            bool result = (btn_connect.ButtonText != TEXT_CONNECT);
            if (result==false)
            {
                ErrorDialog ambox = new ErrorDialog("Device is not connected", true);
                this.WindowState = FormWindowState.Normal;
                this.BringToFront();
                this.Focus();
                ambox.ShowDialog();
            }
            return result;
        }

        private void connectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            connect();
        }

        /// <summary>
        /// Routes each reply by its command type into the matching field, and ignores any reply
        /// whose first item contains "ERR 002". Types not listed in the switch are ignored.
        /// </summary>
        private void p3k_dataReceived(string[] data, string type, int kid)
        {
            if (data[0].Contains("ERR 002") == true) return;

            switch(type)
            {
                case "UNIT_NAME":
                    ed_unitname.EditText = data[0];
                    // Only a UNIT_NAME reply refreshes the ID field. The kid argument is padded to
                    // two digits, so 5 shows as "05" and 12 as "12".
                    ed_kid.EditText = string.Format("{0:d02}", kid);
                break;
            case "MODEL_NAME": ed_unitmodel.EditText = data[0]; kUpdateControl1.connectedModelName = data[0]; break;
                case "UNIT_VERSION": ed_version.EditText = data[0]; break;
                case "NET_IP": ed_ipaddress.EditText = data[0]; break;
                case "NET_MAC": ed_netmac.EditText = data[0]; break;
                case "NET_GATEWAY": ed_gateway.EditText = data[0]; break;
                case "NET_MASK": ed_netmask.EditText = data[0]; break;
                case "SERIAL_NUMBER": ed_serial_number.EditText = data[0]; break;
                case "NET_PORT":
                    // A NET_PORT reply carries the protocol in data[0] and the port in data[1],
                    // which is why both ports are queried separately in getUnitInfo.
                    if (data[0] == "UDP")
                    {
                        ed_udp_local.EditText=data[1];
                    }
                    if (data[0] == "TCP")
                    {
                        ed_tcp_local.EditText = data[1];
                    }                        
                    break;
                
            }
        }

        /// <summary>
        /// Shows a modal error and then calls connect(). While connected the caption reads
        /// Disconnect, so that call takes the teardown path and clears the form.
        /// </summary>
        private void currentConnection_ConnectionError()
        {
            ErrorDialog ambox = new ErrorDialog("Device is not responding\r\nTry to reconnect the device", true);
            this.WindowState = FormWindowState.Normal;
            this.BringToFront();
            this.Focus();
            ambox.ShowDialog();
            connect();
        }
        
        /// <summary>
        /// Does nothing while currentConnection is null. The NET_IP query waits for its response,
        /// and an empty response marks the unit as having no Ethernet. The other queries are sent
        /// without waiting, and their replies fill the fields later through p3k_dataReceived.
        /// btn_cancel_Click also uses this method to reload the unit's values.
        /// </summary>
        public void getUnitInfo()
        {
            if (currentConnection != null)
            {
                //Check if the unit isn't a rs232/usb unit;

                string responseNET = currentConnection.SendCommandWaitResponse("NET_IP");
                noEthernetDevice = (responseNET == "");
                
                currentConnection.SendCommand("UNIT_NAME");
                // Pauses the calling thread for half a second between the UNIT_NAME query and the
                // rest of the queries.
                Thread.Sleep(500);
                currentConnection.SendCommand("UNIT_VERSION");
                currentConnection.SendCommand("MODEL_NAME");
                currentConnection.SendCommand("SERIAL_NUMBER");

                currentConnection.SendCommand("NET_MAC");
                currentConnection.SendCommand("NET_GATEWAY");
                currentConnection.SendCommand("NET_MASK");
                currentConnection.SendCommand("NET_PORT", new string[] {"UDP"});
                currentConnection.SendCommand("NET_PORT", new string[] { "TCP" });
            }
            
        }

        /// <summary>
        /// Handles upload results. A finished upload without reset shows a wait dialog and
        /// reinitializes the control. A finished upload asks whether to restart the unit, and if so
        /// sends #RESET and calls connect(), which takes the teardown path because the caption
        /// reads Disconnect. An upload error or a lost connection shows a message and also tears
        /// down the connection through connect().
        /// </summary>
        private void kUpdateControl1_statusChanged(object sender, kUpdateControl.EVENT_STATUS status)
        {
            if (status == kUpdateControl.EVENT_STATUS.UPLOAD_OK_NO_RESET)
            {
                WaitDialog waitDlg = new WaitDialog();
                this.WindowState = FormWindowState.Normal;
                this.BringToFront();
                this.Focus();
                waitDlg.BringToFront();
                waitDlg.ShowDialog();
                kUpdateControl1.initControl(true);
            }
            else if (status == kUpdateControl.EVENT_STATUS.UPLOAD_OK)
            {
                RestartUnit askRestart = new RestartUnit();
                this.WindowState = FormWindowState.Normal;
                this.BringToFront();
                this.Focus();
                askRestart.BringToFront();
                if (askRestart.ShowDialog() == DialogResult.OK)
                {
                    currentConnection.SendWaitResponse("#RESET\r");
                    connect();
                }
                else
                {
                    kUpdateControl1.initControl(true);
                }
            }
            else if (status == kUpdateControl.EVENT_STATUS.UPLOAD_ERROR)
            {
                ErrorDialog ambox = new ErrorDialog("Can't complete this operation\r\nCOD:" +kUpdateControl1.errorMessage, true);
                this.WindowState = FormWindowState.Normal;
                this.BringToFront();
                this.Focus();
                ambox.ShowDialog();
                // The control is re-enabled before connect() clears the form, so the upload panel
                // is not left locked after an error.
                kUpdateControl1.setEnable(true);
                connect();
            }
            else if (status == kUpdateControl.EVENT_STATUS.CONNECTION_LOST)
            {
                ErrorDialog ambox = new ErrorDialog("Connection was lost\r\nPlease reconnect the unit.", true);
                this.WindowState = FormWindowState.Normal;
                this.BringToFront();
                this.Focus();
                ambox.ShowDialog();
                connect();
            }
        }

        /// <summary>
        /// Only fields whose TextWasChanged flag is set are sent, one command per field in the
        /// order shown. Nothing is sent when validateFields(true) reports an error.
        /// </summary>
        private void btn_save_Click(object sender, EventArgs e)
        {
            if (validateFields(true))
            {
                if (ed_unitname.TextWasChanged)
                {
                    currentConnection.SendCommand("UNIT_NAME", new string[] { ed_unitname.EditText }, false);
                }
                if (ed_ipaddress.TextWasChanged)
                {
                    currentConnection.SendCommand("NET_IP", new string[] { ed_ipaddress.EditText }, false);
                }
                if (ed_gateway.TextWasChanged)
                {
                    currentConnection.SendCommand("NET_GATEWAY", new string[] { ed_gateway.EditText }, false);
                }
                if (ed_netmask.TextWasChanged)
                {
                    currentConnection.SendCommand("NET_MASK", new string[] { ed_netmask.EditText }, false);
                }
                if (ed_udp_local.TextWasChanged)
                {
                    currentConnection.SendCommand("NET_PORT", new string[] { "UDP", ed_udp_local.EditText }, false);
                }
                if (ed_tcp_local.TextWasChanged)
                {
                    currentConnection.SendCommand("NET_PORT", new string[] { "TCP", ed_tcp_local.EditText }, false);
                }
            }
            // A changed ID is sent only when validateFields passed (ErrorMessage stays empty).
            // UNIT_NAME is queried again afterward because its reply refreshes the ID field.
            if (ed_kid.TextWasChanged && ErrorMessage == "")
            {
                currentConnection.SendCommand("MACH_NUM", new string[] { ed_kid.EditText }, false);
                currentConnection.SendCommand("UNIT_NAME");
            }
        }

        
        /// <summary>
        /// Only enabled fields are checked. Each failure appends its message to ErrorMessage, sets
        /// the tooltip on the matching icon and shows that icon. The method returns false only when
        /// showDialog is true and an error was found; with showDialog false it returns true even
        /// when errors were marked.
        /// </summary>
        public bool validateFields(bool showDialog)
        {
            // Any of these characters, the space included, rejects the unit name; for example
            // "Room 1" fails on its space.
            char[] fnameInvalidChars = new char[]{' ', '@','$','+','!','&','#','%','*', '?', '>', '<', '~', '\\' };
            ErrorMessage = "";

            // All icons are hidden first, so after the call only the errors found in this pass are
            // shown.
            pb_unitName_error.Visible = false;
            pb_udp_error.Visible = false;
            pb_tcp_error.Visible = false;
            pb_knet_error.Visible = false;

            if (ed_unitname.ControlEnable)
            { 
                if (ed_unitname.EditText.IndexOfAny(fnameInvalidChars) >= 0)
                {
                    string msg = "Unit Name have some invalid characters\n\r";
                    toolTip1.SetToolTip(pb_unitName_error, msg);
                    ErrorMessage += msg;
                    pb_unitName_error.Visible = true;
                }
                // An empty name contains none of the listed characters, so at most one of the two
                // name messages can apply at a time.
                if (ed_unitname.EditText == "")
                {
                    string msg = "Unit Name can not be empty";
                    toolTip1.SetToolTip(pb_unitName_error, msg);
                    ErrorMessage += msg;
                    pb_unitName_error.Visible = true;
                }            
            }
            
            // Both port checks run only when the IP field is enabled, so they are skipped on units
            // without Ethernet.
            if (ed_ipaddress.ControlEnable)
            {
                //UDP
                int port;
                    
                // A failed parse covers empty or non-numeric text. A parsed value such as 70000 or
                // -1 falls to the range check and gets the same message.
                if (int.TryParse(ed_udp_local.EditText,out port)==false)
                {
                    string msg = "Invald UDP local port (0-65535)\n\r";
                    toolTip1.SetToolTip(pb_udp_error, msg);
                    ErrorMessage += msg;
                    pb_udp_error.Visible = true;
                }
                else if ((port<0) || (port>65535))
                {
                    string msg = "Invald UDP local port (0-65535)\n\r";
                    toolTip1.SetToolTip(pb_udp_error, msg);
                    ErrorMessage += msg;
                    pb_udp_error.Visible = true;
                }
                
                
                //TCP
                if (int.TryParse(ed_tcp_local.EditText, out port) == false)
                {
                    string msg = "Invald TCP local port (0-65535)\n\r";
                    toolTip1.SetToolTip(pb_tcp_error, msg);
                    ErrorMessage += msg;
                    pb_tcp_error.Visible = true;
                }
                else if ((port < 0) || (port > 65535))
                {
                    string msg = "Invald TCP local port (0-65535)\n\r";
                    toolTip1.SetToolTip(pb_tcp_error, msg);
                    ErrorMessage += msg;
                    pb_tcp_error.Visible = true;
                }
            }
            
            //kID
            if (ed_kid.ControlEnable)
            {
                // A failed parse sets kid to 0, so non-numeric text shows only the empty-ID
                // message. The range check fails -1 and 100 and passes 0 and 99.
                int kid;
                bool isAnUINT = int.TryParse(ed_kid.EditText, out kid);
            
                if (isAnUINT==false)
                {
                    string msg = "K-NET ID can not be empty\n\r";
                    toolTip1.SetToolTip(pb_knet_error, msg);
                    ErrorMessage += msg;
                    pb_knet_error.Visible = true;
                }
                
                if ((kid < 0) || (kid > 99))
                {
                    string msg = "Invald K-NET ID (0-99)\n\r";
                    toolTip1.SetToolTip(pb_knet_error, msg);
                    ErrorMessage += msg;
                    pb_knet_error.Visible = true;
                }
            }
            
            // The dialog lists every accumulated message at once, joined in the order the checks
            // ran.
            if ((showDialog) && (ErrorMessage != ""))
            {
                ErrorDialog ambox = new ErrorDialog(ErrorMessage, true);
                this.WindowState = FormWindowState.Normal;
                this.BringToFront();
                this.Focus();
                ambox.ShowDialog();
                return false;
            }
            
            // The balloon style is applied when the method returns true. That includes the
            // focus-loss path, where marked icons then show their tooltips as error balloons.
            toolTip1.ToolTipIcon = ToolTipIcon.Error;
            toolTip1.ToolTipTitle = "Error";
            toolTip1.IsBalloon = true;
            toolTip1.Active = true;
            return true;
        }

        /// <summary>
        /// Hooked to the Leave event of the unit name, UDP, TCP and ID edits, so the icons update
        /// as the user moves between fields without a dialog popping up.
        /// </summary>
        private void validateOnLeave(object sender, EventArgs e)
        {
            validateFields(false);
        }

        /// <summary>
        /// Switches only the editable fields and the Save/Cancel buttons. Model, serial number, MAC
        /// and firmware keep their read-only state.
        /// </summary>
        public void enableControls(bool enable)
        {
            ed_unitname.ControlEnable = enable;
            
            ed_udp_local.ControlEnable = enable;
            ed_tcp_local.ControlEnable = enable;

            ed_ipaddress.ControlEnable = enable;
            ed_gateway.ControlEnable = enable;
            ed_netmask.ControlEnable = enable;
            ed_kid.ControlEnable = enable;

            btn_save.ButtonEnabled = enable;
            btn_cancel.ButtonEnabled = enable;
        }

        /// <summary>
        /// Cancel re-queries the unit instead of restoring a local copy, so the fields are
        /// overwritten as the replies arrive. Only the name and port icons are hidden here.
        /// </summary>
        private void btn_cancel_Click(object sender, EventArgs e)
        {
            getUnitInfo();
            pb_unitName_error.Visible = false;
            pb_udp_error.Visible = false;
            pb_tcp_error.Visible = false;
        }    
    }
}
