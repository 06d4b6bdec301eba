/*
 * A connection dialog lets the user pick Ethernet (UDP or TCP), RS232 serial or USB-serial,
 * pre-filling every field from the application settings. The constructor scans ports and restores
 * the saved choices, Load then applies a caller-supplied DefaultPort, and a caller may call
 * enableConnectionType to show only some panels. Clicking Connect builds a parameter object and a
 * matching Connection subclass, attaches the protocol chosen by the protocol field, opens it and
 * sets DialogResult to OK on success. Every way of closing the form, and the Cancel button, writes
 * the current fields back to the settings.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;
using KMain;
using KMain.KControls;
using KComm.Connections;
using KComm.Devices;
using KComm.Parameters;
using KComm.Properties;
using KComm.Protocols;

#endregion

namespace KComm.Dialogs
{
    /// <summary>
    /// Public fields are set by the caller to steer the dialog; connect and securityActivated carry
    /// the outcome once DialogResult is OK.
    /// </summary>
    public class ConnectionDlg : KDialog
    {
        /// <summary>
        /// Field initializers run before the constructor body, so the constructor's scan always
        /// sees true; a value set later only affects btnRefreshPorts_Click.
        /// </summary>
        public bool TelvilorDevicesOnly = true;
        /// <summary>
        /// Picks the protocol object attached in btn_connect_Click; an enum value outside the
        /// switch there leaves connect.protocol unassigned by this dialog.
        /// </summary>
        public ProtocolName protocol = ProtocolName.P3000;

        /// <summary>
        /// Written only on the two success paths of btn_connect_Click, from connect.isSecure();
        /// otherwise it keeps its last value, false at first.
        /// </summary>
        public bool securityActivated;
        public bool ShowErrors = true;

        /// <summary>
        /// Read only on the Ethernet path, to choose ConnectionUDP or ConnectionTCP; it is not
        /// stored in the settings.
        /// </summary>
        public bool IsUDP = true;

        /// <summary>
        /// Empty means no override; it is applied on Load and by the Default button.
        /// </summary>
        public string DefaultPort = "";

        #region Events & Handlers

        /// <summary>
        /// Raised by any connection this dialog creates; setting ShowErrors to false silences the
        /// time-out dialog.
        /// </summary>
        private void connect_ConnectionError()
        {
            if (ShowErrors)
            {
                var generalConnectionErrorMessage = new ErrorDialog("Connection time out", true);
                generalConnectionErrorMessage.ShowDialog();
            }
        }


        /// <summary>
        /// Can be raised off the UI thread, so it re-posts itself with BeginInvoke before touching
        /// the form. A HANDSHAKE message closes the dialog.
        /// </summary>
        private void protocol_dataReceived(string[] data, string type, int kid)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new protocol_dataReceivedDelegate(protocol_dataReceived), data, type, kid);
            }
            else
            {
                Console.WriteLine("DATA " + data[0]);
                if (type == "HANDSHAKE")
                {
                    // Closing raises FormClosed, so the settings are saved on this path too.
                    Close();
                }
            }
        }

        #endregion

        #region Form & Controls

       /// <summary>
       /// Replaced on each Connect click and left in place when the attempt fails, so it always
       /// holds the most recent attempt.
       /// </summary>
       public  KComm.Connections.Connection connect;

        #endregion

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Design

        private IContainer components;
        private KButton btn_connect;
        public ComboBox cmbxSerialPort;
        internal KButton btnRefreshPorts;
        public RadioButton rbnSerial;
        public ComboBox cmbUSBPorts;
        internal Label Label2;
        internal Label Label1;
        internal KButton btnFactoryDefaultAddress;
        public RadioButton rbnUSB;
        public RadioButton rbnEthernet;
        private KButton btn_cancel;
        public KEdit tb_udpPort;
        private Panel pnl_ethernet;
        private Panel pnl_serial;
        private Panel pnl_usb;
        public KEditIp tb_udpAddress;

        /// <summary>
        /// The three radio buttons share selectionChange_Click, and the panel positions set here
        /// are overwritten if enableConnectionType is called.
        /// </summary>
        private void InitializeComponent()
        {
            this.btn_connect = new KMain.KControls.KButton();
            this.cmbxSerialPort = new System.Windows.Forms.ComboBox();
            this.btnRefreshPorts = new KMain.KControls.KButton();
            this.tb_udpPort = new KMain.KControls.KEdit();
            this.cmbUSBPorts = new System.Windows.Forms.ComboBox();
            this.Label2 = new System.Windows.Forms.Label();
            this.rbnSerial = new System.Windows.Forms.RadioButton();
            this.Label1 = new System.Windows.Forms.Label();
            this.btnFactoryDefaultAddress = new KMain.KControls.KButton();
            this.rbnUSB = new System.Windows.Forms.RadioButton();
            this.rbnEthernet = new System.Windows.Forms.RadioButton();
            this.btn_cancel = new KMain.KControls.KButton();
            this.pnl_ethernet = new System.Windows.Forms.Panel();
            this.tb_udpAddress = new KMain.KControls.KEditIp();
            this.pnl_serial = new System.Windows.Forms.Panel();
            this.pnl_usb = new System.Windows.Forms.Panel();
            this.pnl_ethernet.SuspendLayout();
            this.pnl_serial.SuspendLayout();
            this.pnl_usb.SuspendLayout();
            this.SuspendLayout();
            // 
            // btn_connect
            // 
            this.btn_connect.ActualColor = System.Drawing.Color.FromArgb(((int)(((byte)(148)))), ((int)(((byte)(149)))), ((int)(((byte)(153)))));
            this.btn_connect.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_connect.BackColor = System.Drawing.Color.White;
            this.btn_connect.ButtonBorderColor = System.Drawing.Color.White;
            this.btn_connect.ButtonEnabled = true;
            this.btn_connect.ButtonText = "Connect";
            this.btn_connect.DrawImage = false;
            this.btn_connect.Image = null;
            this.btn_connect.ImagePosition = new System.Drawing.Point(0, 0);
            this.btn_connect.Location = new System.Drawing.Point(120, 302);
            this.btn_connect.Name = "btn_connect";
            this.btn_connect.Seleceted = false;
            this.btn_connect.SelecetedImage = null;
            this.btn_connect.SelectOnClick = false;
            this.btn_connect.Size = new System.Drawing.Size(75, 23);
            this.btn_connect.TabIndex = 19;
            this.btn_connect.Click += new System.EventHandler(this.btn_connect_Click);
            // 
            // cmbxSerialPort
            // 
            this.cmbxSerialPort.FormattingEnabled = true;
            this.cmbxSerialPort.Items.AddRange(new object[] {
            "Com3"});
            this.cmbxSerialPort.Location = new System.Drawing.Point(146, 10);
            this.cmbxSerialPort.Name = "cmbxSerialPort";
            this.cmbxSerialPort.Size = new System.Drawing.Size(128, 21);
            this.cmbxSerialPort.TabIndex = 4;
            // 
            // btnRefreshPorts
            // 
            this.btnRefreshPorts.ActualColor = System.Drawing.Color.FromArgb(((int)(((byte)(148)))), ((int)(((byte)(149)))), ((int)(((byte)(153)))));
            this.btnRefreshPorts.BackColor = System.Drawing.Color.White;
            this.btnRefreshPorts.ButtonBorderColor = System.Drawing.Color.White;
            this.btnRefreshPorts.ButtonEnabled = true;
            this.btnRefreshPorts.ButtonText = "Refresh Ports";
            this.btnRefreshPorts.DrawImage = false;
            this.btnRefreshPorts.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.btnRefreshPorts.Image = null;
            this.btnRefreshPorts.ImagePosition = new System.Drawing.Point(0, 0);
            this.btnRefreshPorts.Location = new System.Drawing.Point(146, 40);
            this.btnRefreshPorts.Name = "btnRefreshPorts";
            this.btnRefreshPorts.Seleceted = false;
            this.btnRefreshPorts.SelecetedImage = null;
            this.btnRefreshPorts.SelectOnClick = false;
            this.btnRefreshPorts.Size = new System.Drawing.Size(127, 23);
            this.btnRefreshPorts.TabIndex = 4;
            this.btnRefreshPorts.Click += new System.EventHandler(this.btnRefreshPorts_Click);
            // 
            // tb_udpPort
            // 
            this.tb_udpPort.ControlEnable = true;
            this.tb_udpPort.EditText = "50000";
            this.tb_udpPort.Location = new System.Drawing.Point(146, 34);
            this.tb_udpPort.MarkOnEdit = false;
            this.tb_udpPort.MaxLength = 32767;
            this.tb_udpPort.MultiLine = false;
            this.tb_udpPort.Name = "tb_udpPort";
            this.tb_udpPort.NumericOnly = false;
            this.tb_udpPort.Size = new System.Drawing.Size(128, 25);
            this.tb_udpPort.TabIndex = 9;
            this.tb_udpPort.TextAligemet = System.Windows.Forms.HorizontalAlignment.Left;
            this.tb_udpPort.TextWasChanged = false;
            // 
            // cmbUSBPorts
            // 
            this.cmbUSBPorts.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbUSBPorts.FormattingEnabled = true;
            this.cmbUSBPorts.Items.AddRange(new object[] {
            "Com3"});
            this.cmbUSBPorts.Location = new System.Drawing.Point(146, 13);
            this.cmbUSBPorts.Name = "cmbUSBPorts";
            this.cmbUSBPorts.Size = new System.Drawing.Size(128, 21);
            this.cmbUSBPorts.TabIndex = 4;
            // 
            // Label2
            // 
            this.Label2.AutoSize = true;
            this.Label2.BackColor = System.Drawing.Color.White;
            this.Label2.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.Label2.Location = new System.Drawing.Point(114, 10);
            this.Label2.Name = "Label2";
            this.Label2.Size = new System.Drawing.Size(18, 14);
            this.Label2.TabIndex = 4;
            this.Label2.Text = "IP:";
            // 
            // rbnSerial
            // 
            this.rbnSerial.AutoSize = true;
            this.rbnSerial.BackColor = System.Drawing.Color.White;
            this.rbnSerial.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.rbnSerial.Location = new System.Drawing.Point(13, 10);
            this.rbnSerial.Name = "rbnSerial";
            this.rbnSerial.Size = new System.Drawing.Size(56, 18);
            this.rbnSerial.TabIndex = 0;
            this.rbnSerial.Text = "Serial";
            this.rbnSerial.UseVisualStyleBackColor = false;
            this.rbnSerial.Click += new System.EventHandler(this.selectionChange_Click);
            // 
            // Label1
            // 
            this.Label1.AutoSize = true;
            this.Label1.BackColor = System.Drawing.Color.White;
            this.Label1.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.Label1.Location = new System.Drawing.Point(114, 40);
            this.Label1.Name = "Label1";
            this.Label1.Size = new System.Drawing.Size(29, 14);
            this.Label1.TabIndex = 3;
            this.Label1.Text = "Port:";
            // 
            // btnFactoryDefaultAddress
            // 
            this.btnFactoryDefaultAddress.ActualColor = System.Drawing.Color.FromArgb(((int)(((byte)(148)))), ((int)(((byte)(149)))), ((int)(((byte)(153)))));
            this.btnFactoryDefaultAddress.BackColor = System.Drawing.Color.White;
            this.btnFactoryDefaultAddress.ButtonBorderColor = System.Drawing.Color.White;
            this.btnFactoryDefaultAddress.ButtonEnabled = true;
            this.btnFactoryDefaultAddress.ButtonText = "Default";
            this.btnFactoryDefaultAddress.DrawImage = false;
            this.btnFactoryDefaultAddress.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.btnFactoryDefaultAddress.Image = null;
            this.btnFactoryDefaultAddress.ImagePosition = new System.Drawing.Point(0, 0);
            this.btnFactoryDefaultAddress.Location = new System.Drawing.Point(146, 64);
            this.btnFactoryDefaultAddress.Name = "btnFactoryDefaultAddress";
            this.btnFactoryDefaultAddress.Seleceted = false;
            this.btnFactoryDefaultAddress.SelecetedImage = null;
            this.btnFactoryDefaultAddress.SelectOnClick = false;
            this.btnFactoryDefaultAddress.Size = new System.Drawing.Size(127, 23);
            this.btnFactoryDefaultAddress.TabIndex = 1;
            this.btnFactoryDefaultAddress.Click += new System.EventHandler(this.btnFactoryDefaultAddress_Click);
            // 
            // rbnUSB
            // 
            this.rbnUSB.AutoSize = true;
            this.rbnUSB.BackColor = System.Drawing.Color.White;
            this.rbnUSB.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.rbnUSB.Location = new System.Drawing.Point(15, 13);
            this.rbnUSB.Name = "rbnUSB";
            this.rbnUSB.Size = new System.Drawing.Size(46, 18);
            this.rbnUSB.TabIndex = 0;
            this.rbnUSB.Text = "USB";
            this.rbnUSB.UseVisualStyleBackColor = false;
            this.rbnUSB.Click += new System.EventHandler(this.selectionChange_Click);
            // 
            // rbnEthernet
            // 
            this.rbnEthernet.AutoSize = true;
            this.rbnEthernet.BackColor = System.Drawing.Color.White;
            this.rbnEthernet.Checked = true;
            this.rbnEthernet.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.rbnEthernet.Location = new System.Drawing.Point(15, 5);
            this.rbnEthernet.Name = "rbnEthernet";
            this.rbnEthernet.Size = new System.Drawing.Size(72, 18);
            this.rbnEthernet.TabIndex = 0;
            this.rbnEthernet.TabStop = true;
            this.rbnEthernet.Text = "Ethernet";
            this.rbnEthernet.UseVisualStyleBackColor = false;
            this.rbnEthernet.Click += new System.EventHandler(this.selectionChange_Click);
            // 
            // btn_cancel
            // 
            this.btn_cancel.ActualColor = System.Drawing.Color.FromArgb(((int)(((byte)(148)))), ((int)(((byte)(149)))), ((int)(((byte)(153)))));
            this.btn_cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_cancel.BackColor = System.Drawing.Color.White;
            this.btn_cancel.ButtonBorderColor = System.Drawing.Color.White;
            this.btn_cancel.ButtonEnabled = true;
            this.btn_cancel.ButtonText = "Cancel";
            this.btn_cancel.DrawImage = false;
            this.btn_cancel.Image = null;
            this.btn_cancel.ImagePosition = new System.Drawing.Point(0, 0);
            this.btn_cancel.Location = new System.Drawing.Point(203, 302);
            this.btn_cancel.Name = "btn_cancel";
            this.btn_cancel.Seleceted = false;
            this.btn_cancel.SelecetedImage = null;
            this.btn_cancel.SelectOnClick = false;
            this.btn_cancel.Size = new System.Drawing.Size(75, 23);
            this.btn_cancel.TabIndex = 21;
            this.btn_cancel.Click += new System.EventHandler(this.btn_cancel_Click);
            // 
            // pnl_ethernet
            // 
            this.pnl_ethernet.BackColor = System.Drawing.Color.White;
            this.pnl_ethernet.Controls.Add(this.tb_udpAddress);
            this.pnl_ethernet.Controls.Add(this.rbnEthernet);
            this.pnl_ethernet.Controls.Add(this.btnFactoryDefaultAddress);
            this.pnl_ethernet.Controls.Add(this.Label1);
            this.pnl_ethernet.Controls.Add(this.Label2);
            this.pnl_ethernet.Controls.Add(this.tb_udpPort);
            this.pnl_ethernet.Location = new System.Drawing.Point(3, 33);
            this.pnl_ethernet.Name = "pnl_ethernet";
            this.pnl_ethernet.Size = new System.Drawing.Size(285, 100);
            this.pnl_ethernet.TabIndex = 23;
            // 
            // tb_udpAddress
            // 
            this.tb_udpAddress.ControlEnable = true;
            this.tb_udpAddress.EditText = "000.000.000.000";
            this.tb_udpAddress.Location = new System.Drawing.Point(146, 5);
            this.tb_udpAddress.MarkOnEdit = false;
            this.tb_udpAddress.Name = "tb_udpAddress";
            this.tb_udpAddress.Size = new System.Drawing.Size(128, 25);
            this.tb_udpAddress.TabIndex = 10;
            this.tb_udpAddress.TextWasChanged = false;
            // 
            // pnl_serial
            // 
            this.pnl_serial.BackColor = System.Drawing.Color.White;
            this.pnl_serial.Controls.Add(this.cmbxSerialPort);
            this.pnl_serial.Controls.Add(this.rbnSerial);
            this.pnl_serial.Location = new System.Drawing.Point(3, 141);
            this.pnl_serial.Name = "pnl_serial";
            this.pnl_serial.Size = new System.Drawing.Size(285, 44);
            this.pnl_serial.TabIndex = 24;
            // 
            // pnl_usb
            // 
            this.pnl_usb.BackColor = System.Drawing.Color.White;
            this.pnl_usb.Controls.Add(this.cmbUSBPorts);
            this.pnl_usb.Controls.Add(this.rbnUSB);
            this.pnl_usb.Controls.Add(this.btnRefreshPorts);
            this.pnl_usb.Location = new System.Drawing.Point(3, 193);
            this.pnl_usb.Name = "pnl_usb";
            this.pnl_usb.Size = new System.Drawing.Size(285, 100);
            this.pnl_usb.TabIndex = 25;
            // 
            // ConnectionDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(300, 337);
            this.Controls.Add(this.pnl_ethernet);
            this.Controls.Add(this.pnl_usb);
            this.Controls.Add(this.pnl_serial);
            this.Controls.Add(this.btn_cancel);
            this.Controls.Add(this.btn_connect);
            this.MinimumSize = new System.Drawing.Size(0, 0);
            this.Name = "ConnectionDlg";
            this.ShowIcon = false;
            this.ShowTitleIcon = false;
            this.Text = "Connection Method";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ConnectionDlg_FormClosed);
            this.Load += new System.EventHandler(this.ConnectionDlg_Load);
            this.Controls.SetChildIndex(this.btn_connect, 0);
            this.Controls.SetChildIndex(this.btn_cancel, 0);
            this.Controls.SetChildIndex(this.pnl_serial, 0);
            this.Controls.SetChildIndex(this.pnl_usb, 0);
            this.Controls.SetChildIndex(this.pnl_ethernet, 0);
            this.pnl_ethernet.ResumeLayout(false);
            this.pnl_ethernet.PerformLayout();
            this.pnl_serial.ResumeLayout(false);
            this.pnl_serial.PerformLayout();
            this.pnl_usb.ResumeLayout(false);
            this.pnl_usb.PerformLayout();
            this.ResumeLayout(false);

        }


        #endregion

        #region Constructors

        /// <summary>
        /// Stacks the visible panels top-down from y = 50 with a 10 px gap and puts the buttons
        /// under the last one. With only Ethernet shown: panel at 50, buttons at 50 + 100 + 10 =
        /// 160, form height 200.
        /// </summary>
        public void enableConnectionType(bool eth, bool serial, bool usb)
        {
            int last_item_estimate_heigth = 50;

            // All panels are hidden first so a later call with fewer flags removes panels shown
            // earlier; the order is always Ethernet, serial, USB whatever is passed.
            this.pnl_ethernet.Visible = false;
            this.pnl_serial.Visible = false;
            this.pnl_usb.Visible = false;

            if (eth)
            {
                this.pnl_ethernet.Visible = true;
                this.pnl_ethernet.Location = new System.Drawing.Point(3, last_item_estimate_heigth);
                last_item_estimate_heigth += this.pnl_ethernet.Height + 10;
            }
            if (serial)
            {
                this.pnl_serial.Visible = true;
                this.pnl_serial.Location = new System.Drawing.Point(3, last_item_estimate_heigth);
                last_item_estimate_heigth += this.pnl_serial.Height + 10;
            }
            if (usb)
            {
                this.pnl_usb.Visible = true;
                this.pnl_usb.Location = new System.Drawing.Point(3, last_item_estimate_heigth);
                last_item_estimate_heigth += this.pnl_usb.Height + 10;
            }

            // With all three shown: 50, then 50 + 110 = 160, then 160 + 54 = 214, then 214 + 110 =
            // 324, so the buttons sit at 324 and the height is 364. With none shown the buttons
            // sit at 50 and the height is 90.
            this.Height = last_item_estimate_heigth + 40;
            this.btn_connect.Location = new System.Drawing.Point(120, last_item_estimate_heigth);
            this.btn_cancel.Location = new System.Drawing.Point(203, last_item_estimate_heigth);
        }

        /// <summary>
        /// USB ports are filled before the saved settings are applied, so a saved USB port replaces
        /// the first-found entry.
        /// </summary>
        public ConnectionDlg()
        {
            // Must run first; the designer's "Com3" items are cleared just below.
            InitializeComponent();

            // Only a starting value; the saved connection type overwrites it further down.
            rbnEthernet.Checked = true;
            
            cmbUSBPorts.Items.Clear();
            var ports = new List<string>();
            if (TelvilorDevicesOnly)
            {
                ports = SerialDevice.GetTelvilorSerialDevices();
            }
            else
            {
                ports = SerialDevice.GetGeneralSerialDevices();
            }
            foreach (string telvilorPort in ports)
            {
                cmbUSBPorts.Items.Add(telvilorPort);
            }
            // Keeps the list non-empty so Items[0] below always exists; btn_connect_Click checks
            // for this placeholder.
            if (cmbUSBPorts.Items.Count == 0)
                cmbUSBPorts.Items.Add(_NOUSB);
            cmbUSBPorts.Text = cmbUSBPorts.Items[0].ToString();

            cmbxSerialPort.Items.Clear();
            // This list gets no placeholder and may stay empty; its combo is editable, so the
            // saved serial port text is shown even when that port is absent.
            foreach (string port in SerialPort.GetPortNames())
            {
                cmbxSerialPort.Items.Add(port);
            }
            tb_udpAddress.EditText = Settings.Default.udpAddress;
            tb_udpPort.EditText = Settings.Default.udpPort;
            cmbxSerialPort.Text = Settings.Default.serialPort;
            cmbUSBPorts.Text = Settings.Default.usbPort;
            // The saved strings "UDP", "USB" and "RS232" are the ones saveProperties writes. An
            // unknown value leaves no radio button checked, and btn_connect_Click then takes the
            // network path.
            var connType = Settings.Default.connectionSelected;
            this.rbnEthernet.Checked = connType.Equals("UDP");
            this.rbnUSB.Checked = connType.Equals("USB");
            this.rbnSerial.Checked = connType.Equals("RS232");

            
        }

        /// <summary>
        /// Shown in the USB list when no devices are found, and tested for by text when connecting.
        /// </summary>
        private const string _NOUSB = "NO USB DEVICES";

        #endregion

        #region Buttons

        /// <summary>
        /// Builds the parameters for the checked transport, creates the matching Connection and
        /// subscribes the time-out handler, attaches the protocol, adds the parameters, runs the
        /// PLumens pre-step when needed, connects, and then decides whether to end the dialog with
        /// OK.
        /// </summary>
        private void btn_connect_Click(object sender, EventArgs e)
        {
            // Any earlier attempt is disconnected before connect is replaced, so repeated clicks
            // do not leave a previous connection open.
            if (connect != null)
            {
                connect.Disconnect();
            }

            // Assigned on every branch that continues; only the USB placeholder case returns
            // before it is set.
            ConnectionParams par;
            if (rbnSerial.Checked || rbnUSB.Checked)
            {
                var cps = new ConnectionParamSerial();
                if (rbnUSB.Checked)
                {
                    // The placeholder entry means the scan found nothing; it must not be passed on
                    // as a port name.
                    if (cmbUSBPorts.Text == _NOUSB)
                    {
                        var noPortsMessage = new ErrorDialog("No USB devices were found.", true);
                        noPortsMessage.ShowDialog();
                        return;
                    }
                    else
                    {
                        cps.Port = cmbUSBPorts.Text;
                        cps.connection_type = CONNECTION_TYPE.USB;
                    }
                }
                else
                {
                    cps.Port = cmbxSerialPort.Text;
                    cps.connection_type = CONNECTION_TYPE.SERIAL;
                }

                par = cps;

                // Only the new object gets the error handler; connections from earlier clicks keep
                // their own subscriptions.
                var _connect = new ConnectionSerial();
                _connect.ConnectionError += new Connection.ConnectionErrorHandler(connect_ConnectionError);
                this.connect = _connect;
                // This is called on the serial connection before its parameters are added below.
                _connect.swithToP3k(cps.Port);
            }
            else
            {
                // IsUDP only picks the transport class; the TCP branch still tags its parameters
                // as UDP.
                if (IsUDP)
	            {
                    var cpu = new ConnectionParamsUDP();
                    cpu.ipAddress = tb_udpAddress.getIpValue();
                    // A port that is empty or not a number falls back to 50000 instead of failing
                    // the connect.
                    try
                    {
                        // int.Parse throws on "" or "abc" and on values above the int range, so
                        // "99999999999" becomes 50000; "70000" parses and is passed on unchanged.
                        cpu.port = int.Parse(tb_udpPort.EditText);
                    }
                    catch
                    {
                        cpu.port = 50000;
                    }
                    cpu.connection_type = CONNECTION_TYPE.UDP;

                    par = cpu;

                    this.connect = new ConnectionUDP();
                    connect.ConnectionError += new Connection.ConnectionErrorHandler(connect_ConnectionError);
	            }
                else
                {
                    var cpu = new ConnectionParamsTCP();

                    cpu.ipAddress = tb_udpAddress.getIpValue();
                    try
                    {
                        cpu.port = int.Parse(tb_udpPort.EditText);
                    }
                    catch
                    {
                        cpu.port = 50000;
                    }
                    cpu.connection_type = CONNECTION_TYPE.UDP;

                    par = cpu;

                    this.connect = new ConnectionTCP();
                    connect.ConnectionError += new Connection.ConnectionErrorHandler(connect_ConnectionError);
                }
            }

            // Only P2000 subscribes protocol_dataReceived, so a HANDSHAKE reply can close the
            // dialog only with that protocol.
            switch (protocol)
            {
                case ProtocolName.P3000:
                    connect.protocol = new Protocol3000();
                    break;
                case ProtocolName.PLumens:
                    connect.protocol = new ProtocolLuments();
                    break;
                case ProtocolName.P2000:
                    var _protocol2000 = new Protocol2000();
                    _protocol2000.dataReceived += new Protocol2000.dataReceivedHandler(protocol_dataReceived);
                    connect.protocol = _protocol2000;
                    break;
                case ProtocolName.PLumens747:
                    connect.protocol = new PLumensNative(ProtocolName.PLumens747);
                    // Only the RS232 choice is forced to 9600 baud here; USB keeps the serial
                    // parameters' own baud.
                    if(rbnSerial.Checked)
                        ((ConnectionParamSerial)par).baud = 9600;
                    break;
                case ProtocolName.PLumens728:
                    connect.protocol = new PLumensNative(ProtocolName.PLumens728);
                    if (rbnSerial.Checked)
                        ((ConnectionParamSerial)par).baud = 9600;
                    break;

            }

            // Every connection made here is asked for a receive thread.
            par.hasReceiveThread = true;
            // The protocol is attached before the parameters are added, and both happen before any
            // Connect call.
            connect.addConnectionParams(par);

            try
            {
                // PLumens first opens a separate short-lived connection on the same parameters,
                // sends one command, then closes it before the main connection opens. On serial
                // that pre-step runs at 9600 baud and then sets the shared parameters to 115200,
                // so the main connection built from par afterwards uses 115200.
                if (protocol == ProtocolName.PLumens)
                {
                    // con gets no ConnectionError subscription, so a failure in this pre-step
                    // shows no time-out dialog and reaches the catch below only if it throws.
                    Connection con;
                    // p is the same object as par, not a copy, so the baud changes made here are
                    // what connect.Connect() below sees.
                    ConnectionParams p = par;
                    if (rbnSerial.Checked)
                    {
                        con = new ConnectionSerial();
                        ((ConnectionParamSerial)p).baud = 9600;
                    }
                    else
                    {
                        // The pre-step goes over the main connection's transport.
                        con = rbnUSB.Checked ? new ConnectionSerial() : IsUDP ? (Connection)new ConnectionUDP() : new ConnectionTCP();
                    }
                    con.addConnectionParams(p);
                    con.Connect();

                    // The serial connection's connected flag is set by hand before Send, so Send
                    // goes out right after Connect.
                    if (rbnSerial.Checked)
                        ((ConnectionSerial)con)._isConnected = true;
                    // Gives the device half a second after opening before the command is sent.
                    Thread.Sleep(500);

                    // The command ends in a carriage return; con is closed right after, so no
                    // reply is waited for.
                    con.Send("Y 0 750 0\r");
                    con.Disconnect();
                    if (rbnSerial.Checked)
                        ((ConnectionParamSerial)p).baud = 115200;
                }
                // Runs with par as left by the pre-step, 115200 baud for serial PLumens.
                connect.Connect();

                // The native Lumens protocols skip the ping check and accept the connection as
                // soon as Connect returns, so DialogResult becomes OK even without a reply.
                if (protocol == ProtocolName.PLumens747 || protocol == ProtocolName.PLumens728)
                {
                    if (rbnSerial.Checked)
                        ((ConnectionSerial)connect)._isConnected = true;
                    // The cast above holds because rbnSerial implies a ConnectionSerial was
                    // created.
                    securityActivated = connect.isSecure();
                    DialogResult = DialogResult.OK;
                    return;
                }

                // For every other protocol the dialog only closes with OK when the device answers
                // a ping and reports connected; otherwise it stays open with no message.
                if (connect.ping() && connect.isConnected())
                {
                    securityActivated = connect.isSecure();
                    DialogResult = DialogResult.OK;
                }
            }
            catch (Exception error)
            {
                // Any exception from the pre-step, Connect or ping lands here; the message is
                // shown and the dialog stays open with connect still set to this attempt.
                MessageBox.Show(error.Message);
            }
        }


        /// <summary>
        /// Settings are saved here and again by FormClosed, so both are written the same way.
        /// </summary>
        private void btn_cancel_Click(object sender, EventArgs e)
        {
            saveProperties();
            Close();
        }

        /// <summary>
        /// Same scan as the constructor, but it does not restore the saved USB port.
        /// </summary>
        private void btnRefreshPorts_Click(object sender, EventArgs e)
        {
            // The list is rebuilt from scratch, so the selection becomes the first device found or
            // the placeholder, and any earlier choice is lost.
            cmbUSBPorts.Items.Clear();
            var ports = new List<string>();
            if (TelvilorDevicesOnly)
            {
                ports = SerialDevice.GetTelvilorSerialDevices();
            }
            else
            {
                ports = SerialDevice.GetGeneralSerialDevices();
            }
            foreach (string telvilorPort in ports)
            {
                cmbUSBPorts.Items.Add(telvilorPort);
            }
            if (cmbUSBPorts.Items.Count == 0)
                cmbUSBPorts.Items.Add(_NOUSB);
            cmbUSBPorts.Text = cmbUSBPorts.Items[0].ToString();
        }

        /// <summary>
        /// A DefaultPort set by the caller takes priority over 50000 here, the same as on Load.
        /// </summary>
        private void btnFactoryDefaultAddress_Click(object sender, EventArgs e)
        {
            // Overwrites whatever the user typed; nothing is saved until saveProperties runs.
            tb_udpAddress.EditText = "192.168.1.39";
            if (String.IsNullOrEmpty(DefaultPort))
                tb_udpPort.EditText = "50000";
            else
                tb_udpPort.EditText = DefaultPort;
        }


        #endregion

        /// <summary>
        /// The radio buttons sit in separate panels, so WinForms does not group them; they are
        /// cleared and set here by hand to keep exactly one checked.
        /// </summary>
        private void selectionChange_Click(object sender, EventArgs e)
        {
            // RadioButton.Checked = true only unchecks siblings inside the same panel, so all
            // three are cleared first.
            rbnEthernet.Checked = false;
            rbnSerial.Checked = false;
            rbnUSB.Checked = false;
            ((RadioButton)sender).Checked = true;
        }

        private void saveProperties()
        {
            // Reads getText, while connecting reads getIpValue, so what is saved is the field's
            // text.
            Settings.Default.udpAddress = tb_udpAddress.getText();
            Settings.Default.udpPort = tb_udpPort.EditText;
            Settings.Default.serialPort = cmbxSerialPort.Text;
            Settings.Default.usbPort = cmbUSBPorts.Text;
            // Anything other than Ethernet or USB is stored as "RS232", even when nothing is
            // checked.
            Settings.Default.connectionSelected = rbnEthernet.Checked ? "UDP" : rbnUSB.Checked ? "USB" : "RS232";
            // Persists the user settings that the next constructor reads back.
            Settings.Default.Save();
        }

        /// <summary>
        /// Also fires when setting DialogResult ends a modal dialog after a successful connect, so
        /// settings are saved on success as well as on cancel.
        /// </summary>
        private void ConnectionDlg_FormClosed(object sender, FormClosedEventArgs e)
        {
            saveProperties();
        }

        /// <summary>
        /// Matches protocol_dataReceived so BeginInvoke can re-post the call onto the UI thread.
        /// </summary>
        private delegate void protocol_dataReceivedDelegate(string[] data, string type, int kid);

        /// <summary>
        /// Runs after the constructor has loaded the settings, so a DefaultPort set by the caller
        /// before showing replaces the saved port.
        /// </summary>
        private void ConnectionDlg_Load(object sender, EventArgs e)
        {
            // A null or empty DefaultPort leaves the port restored from the settings.
            if (!String.IsNullOrEmpty(DefaultPort))
            {
                tb_udpPort.EditText = DefaultPort;
            }
        }
    }
}
