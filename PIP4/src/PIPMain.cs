/*
 * Main window of a controller for a picture-in-picture video device. It builds the menus, toolbar
 * and window view, registers the project file type, and sends each menu or toolbar click to a
 * DeviceController, a dialog, or the open connection. Every handler shares two pieces of state:
 * the current connection and the controller that Load creates over the window view. The captions
 * of the Connect, Take and Overscan items also act as state, because their handlers choose a
 * branch by reading that text. In take mode, edits stay local until Update clears the flag and
 * calls UpdateView, so the flag must change before that call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using KComm;
using KComm.Connections;
using KComm.Dialogs;
using KComm.Protocols;

using KMain;
using KMain.KControls;

using kUpload;

namespace PIP4
{
    /// <summary>
    /// Toolbar and menu clicks run through the same handlers, so a button and its menu item always
    /// do the same thing.
    /// </summary>
    public class PIPMain : KForm
    {
        /// <summary>
        /// Null until the connection dialog first closes. It is then replaced by whatever that
        /// dialog returns, connected or not, and every dialog opened from this form gets the value
        /// as it stands.
        /// </summary>
        Connection currentConnection;
        /// <summary>
        /// Created in Load, so every handler here assumes Load has already run.
        /// </summary>
        DeviceController deviceController;

        //constructor
        public PIPMain()
        {
            // The style is set before InitializeComponent builds any control.
            KMain.KStyle.SetStyle(KStyle.K_STYLES.DARK_BLUE, default(KStyle.K_CATEGORY));

            // The program name, version and release date are stored in static KStyle fields, not
            // on this form.
            KStyle.K_PORGRAM_NAME = "PIP4 Controller";
            KStyle.K_PORGRAM_VERSION = Application.ProductVersion;
            Version ver = Assembly.GetExecutingAssembly().GetName().Version;
            // The build number counts days since 1 Jan 2000 and the revision counts two-second
            // steps since midnight, so Build 4140 with Revision 21600 gives 2011-05-02 at 12:00.
            DateTime dt = new DateTime(2000, 1, 1).AddDays(ver.Build).AddSeconds(ver.Revision * 2);
            // In a custom format the "/" is the culture's date separator, so the example date
            // above shows as 02/05/2011 only where that separator is a slash.
            KStyle.K_PORGRAM_RELEASE_DATE = dt.ToString("dd/MM/yyyy");

            // Registers the .pip4 file type on every start, pointing it at the folder this program
            // is running from.
            FileAssociation fa = new KMain.FileAssociation();
            fa.Extension = "pip4";
            fa.ContentType = "application/PIP4";
            fa.FullName = "Telvilor PIP4 file";
            fa.ProperName = "Telvilor PIP4 file";
            fa.IconIndex = 0;
            fa.IconPath = Application.StartupPath + "\\pip4.ico";
            // The shell puts the path of the opened file in place of %1.
            fa.AddCommand("open", Application.StartupPath + "\\PIP4.exe %1");
            fa.Create();

            // Builds every control. Per the designer settings, the toolbar buttons and the Setup,
            // Details and Firmware items start out disabled.
            InitializeComponent();

            // The splash opens after InitializeComponent and before Load, so it shows while the
            // form is still being built.
            SplashScreen splash = new SplashScreen();

            splash.CloseOnFinish = true;
            splash.FadeOnOpen = true;
            splash.ShowKDialog();
        }

        //init
        private void PIPMain_Load(object sender, EventArgs e)
        {
            // The controller is created while there is no connection yet; SetConnection gives it
            // one later.
            deviceController = new DeviceController(currentConnection, ref windowManager1);

            //init communication with PIP4
            deviceController.Init();

            //enable all buttons
            foreach (ToolStripItem item in kToolStrip1.Items) {
                // Separators are skipped because only KToolStripButton items pass this test. Every
                // toolbar button is disabled in the designer, so the buttons become usable only
                // here.
                if (item is KToolStripButton) {
                    KToolStripButton b = (KToolStripButton)item;
                    // Replaces the grey colour set in the designer with the style's normal button
                    // colour, so the buttons look enabled.
                    b.ActualColor = KStyle.K_STYE_BUTTON_NORMAL;
                    item.Enabled = true;
                }
            }
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            About a = new About();
            a.ShowDialog();
        }

        #region Device Menu functionalities
        /// <summary>
        /// Connect and Disconnect share this handler. Disconnect closes the link and disables the
        /// menus that need the device. Connect shows the dialog and, if the result is connected,
        /// wires replies to the controller and enables those menus again.
        /// </summary>
        private void connectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The menu item's own text holds the connection state; renaming "Disconnect" or
            // "Connect" in either place breaks this toggle.
            if (connectToolStripMenuItem.Text.Contains("Disconnect")) {
                //if connected, disconnect
                if (currentConnection != null && currentConnection.isConnected()) {
                    // If the link has already dropped or was never made, nothing is closed, but
                    // the menus and labels below are still reset.
                    currentConnection.Disconnect();
                }
                // Passes the connection even after it is closed, so the controller sees the same
                // object in its disconnected state.
                deviceController.SetConnection(currentConnection);
                
                //update menus, buttons and texts
                connectToolStripMenuItem.Text = "Connect";
                // Only the menu item's text is tested, so the toolbar button's text is kept in
                // step with it here.
                kToolStripButtonConnect.Text = "Connect";

                // Take and the Display menu stay enabled, so the window layout can still be edited
                // while offline.
                setupToolStripMenuItem.Enabled = false;
                detailsToolStripMenuItem.Enabled = false;
                firmwareUpgradeToolStripMenuItem.Enabled = false;

                // The status line reports take mode alongside the connection state, so it reads
                // the controller's flag.
                if (deviceController.isInTakeMode) {
                    lblStatus.Text = "Status: Offline, in take mode (not updating device).";
                }
                else {
                    lblStatus.Text = "Status: Offline.";
                }
            }
            else {
                // The dialog starts from the current connection, which may be null or closed.
                ConnectionDlg cd = new KComm.Dialogs.ConnectionDlg();
                cd.connect = this.currentConnection;
                cd.ShowDialog();

                // Taken even when the dialog fails or is cancelled. In that case the test below is
                // false and the menus keep their disconnected state.
                currentConnection = cd.connect;

                if (currentConnection != null && currentConnection.isConnected()) {
                    // Waits two seconds on the UI thread after connecting, before the data handler
                    // is attached and the view is refreshed; the window does not respond during
                    // the wait.
                    Thread.Sleep(2000);

                    //set event for receiving data
                    Protocol3000 p3k = (Protocol3000)currentConnection.protocol;                        
                    // The handler is attached on each successful connect. If the dialog hands back
                    // the same connection object again, the handler is attached a second time.
                    p3k.dataReceived += new KComm.Protocols.Protocol3000.dataReceivedHandler(deviceController.p3k_dataReceived);

                    // The data handler is attached before this call and before RefreshView, so
                    // replies to the queries RefreshView sends reach p3k_dataReceived.
                    deviceController.SetConnection(currentConnection);
                    // In take mode, changes stay local until Update, so the device is not read
                    // back here and local edits are not overwritten.
                    if (!deviceController.isInTakeMode) {
                        deviceController.RefreshView();
                    }

                    //update menus, buttons and texts
                    connectToolStripMenuItem.Text = "Disconnect";
                    kToolStripButtonConnect.Text = "Disconnect";

                    // These items stay disabled until a connection succeeds.
                    setupToolStripMenuItem.Enabled = true;
                    detailsToolStripMenuItem.Enabled = true;
                    firmwareUpgradeToolStripMenuItem.Enabled = true;

                    if (deviceController.isInTakeMode) {
                        lblStatus.Text = "Status: Online, in take mode (not updating device).";
                    }
                    else {
                        lblStatus.Text = "Status: Online.";
                    }
                }
            }
        }

        /// <summary>
        /// Take turns on local-only editing. Update connects first if needed, then clears take mode
        /// and sends the accumulated changes.
        /// </summary>
        private void takeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Like the connect toggle, the mode comes from the item's text: "Take" enters take
            // mode and "Update" leaves it.
            if (takeToolStripMenuItem.Text.Contains("Take")) {
                // While this flag is true, the controller holds changes back instead of sending
                // them.
                deviceController.isInTakeMode = true;
                //update menus, buttons and texts
                takeToolStripMenuItem.Text = "Update";                
                kToolStripButtonTake.Text = "Update";

                // Entering take mode needs no connection; only the status text depends on it.
                if (currentConnection != null && currentConnection.isConnected()) {
                    lblStatus.Text = "Status: Online, in take mode (not updating device).";
                }
                else {
                    lblStatus.Text = "Status: Offline, in take mode (not updating device).";
                }
            }
            else {
                //if not connected to device show connect dialog
                if (currentConnection == null || !currentConnection.isConnected()) {
                    // Update has to reach the device, so the user is asked to connect first.
                    KComm.Dialogs.ConnectionDlg cd = new KComm.Dialogs.ConnectionDlg();
                    cd.connect = this.currentConnection;
                    cd.ShowDialog();

                    // As on the Connect path, the dialog's result replaces the field even if it
                    // did not connect.
                    currentConnection = cd.connect;

                    // If this check fails, the method returns early. Take mode stays on and the
                    // caption still reads Update, so the user can try again later.
                    if (currentConnection != null && currentConnection.isConnected()) {
                        Thread.Sleep(2000);

                        // As on the Connect path, the unit's answers go to the controller.
                        Protocol3000 p3k = (Protocol3000)currentConnection.protocol;
                        p3k.dataReceived += new KComm.Protocols.Protocol3000.dataReceivedHandler(deviceController.p3k_dataReceived);
                        // Attaching the handler and calling SetConnection here mirrors the Connect
                        // path, and the Connect item's caption is switched so a later click
                        // disconnects.
                        deviceController.SetConnection(currentConnection);

                        //update menus, buttons and texts
                        connectToolStripMenuItem.Text = "Disconnect";
                        kToolStripButtonConnect.Text = "Disconnect";

                        setupToolStripMenuItem.Enabled = true;
                        detailsToolStripMenuItem.Enabled = true;
                        firmwareUpgradeToolStripMenuItem.Enabled = true;

                        // isInTakeMode is still true at this point, so the status first shows take
                        // mode and is then replaced below.
                        if (deviceController.isInTakeMode) {
                            lblStatus.Text = "Status: Online, in take mode (not updating device).";
                        }
                        else {
                            lblStatus.Text = "Status: Online.";
                        }
                    }
                    else { return; }
                }

                // Cleared before UpdateView so that the controller sends the accumulated changes
                // instead of holding them back.
                deviceController.isInTakeMode = false;

                //commit all changes to device
                deviceController.UpdateView();

                //update menus, buttons and texts
                takeToolStripMenuItem.Text = "Take";
                kToolStripButtonTake.Text = "Take";

                // Every path that reaches this line has a live connection, so the status is always
                // Online.
                lblStatus.Text = "Status: Online.";
            }
        }

        /// <summary>
        /// Shows the device details dialog on the current connection, limited to the two named
        /// groups and with editing turned on.
        /// </summary>
        private void detailsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            KComm.Dialogs.DeviceDetails dd = new KComm.Dialogs.DeviceDetails();

            dd.SetConnection(currentConnection);

            List<String> to_present = new List<string>();
            to_present.Add("Unit Info");
            to_present.Add("Connectivity");

            // The groups are passed by their display names.
            dd.SetGroupIdsToPresent(to_present);
            dd.SetEditable(true);

            dd.ShowDialog();
        }
        #endregion
        #region Setup Save/Recall/Erase
        private void storeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            List<String> mems = new List<string>();
            // The device offers setup memories 1 to 10; the list is built 1-based to match.
            for (int i = 1; i <= 10; i++) {
                mems.Add("Setup memory " + i);
            }

            KMain.KListDlg ld = new KListDlg(mems, "Store Setup", "Select Setup to store in:", true);
            // Any result other than OK, such as Cancel, leaves the device untouched.
            if (ld.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                // Converts the zero-based list position to the one-based memory number, so the
                // first row gives memory 1.
                int memIndex = ld.GetSelectedIndex() + 1;
                // StoreSetup always receives a number from 1 to 10.
                deviceController.StoreSetup(memIndex);
            }
        }

        /// <summary>
        /// Uses the same ten-entry list as Store. For example, the row "Setup memory 3" has index
        /// 2, and 2 + 1 recalls memory 3.
        /// </summary>
        private void recallToolStripMenuItem_Click(object sender, EventArgs e)
        {
            List<String> mems = new List<string>();
            for (int i = 1; i <= 10; i++) {
                mems.Add("Setup memory " + i);
            }

            KMain.KListDlg ld = new KListDlg(mems, "Recall Setup", "Select Setup to recall:", true);
            if (ld.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                int memIndex = ld.GetSelectedIndex() + 1;
                deviceController.RecallSetup(memIndex);
            }
        }

        /// <summary>
        /// Uses the same list and index conversion as Store and Recall, but calls EraseSetup.
        /// </summary>
        private void eraseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            List<String> mems = new List<string>();
            for (int i = 1; i <= 10; i++) {
                mems.Add("Setup memory " + i);
            }
                        
            KMain.KListDlg ld = new KListDlg(mems, "Erase Setup", "Select Setup to erase:", true);
            if (ld.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                int memIndex = ld.GetSelectedIndex() + 1;
                deviceController.EraseSetup(memIndex);
            }
        }
        #endregion

        /// <summary>
        /// The Effects dialog gets only the connection, not the controller.
        /// </summary>
        private void effectsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            EffectsDlg dlg = new EffectsDlg();
            dlg.SetConnection(currentConnection);
            dlg.ShowDialog();
        }
        
        #region Display Menu Functionalities
        /// <summary>
        /// The quad preset toolbar button uses this handler too.
        /// </summary>
        private void quadToolStripMenuItem_Click(object sender, EventArgs e)
        {
            deviceController.quadWindow();
        }

        /// <summary>
        /// The one-window preset toolbar button uses this handler too.
        /// </summary>
        private void fullToolStripMenuItem_Click(object sender, EventArgs e)
        {
            deviceController.fullWindow();
        }

        private void sourceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Like Effects, the Source dialog gets only the connection.
            SourceDlg dlg = new SourceDlg();
            dlg.SetConnection(currentConnection);
            dlg.ShowDialog();
        }

        private void zoomToolStripMenuItem_Click(object sender, EventArgs e)
        {
            deviceController.ShowZoom();
        }

        private void overScanToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The item's label shows the action it will carry out, not the current state: "Turn
            // Overscan On" sends 1. setupToolStripMenuItem_Click sets this label from the current
            // setup.
            if (overScanToolStripMenuItem.Text.Contains("On")) {
                // Contains is case-sensitive, so "Turn Overscan Off" never matches "On". This
                // handler does not change the label, so it stays as it is until the Setup menu is
                // clicked again.
                deviceController.SetOverscanMode(1);                
            }
            else {
                deviceController.SetOverscanMode(0);                
            }
        }
        
        private void refreshToolStripMenuItem_Click(object sender, EventArgs e)
        {
            deviceController.RefreshView();
            // The device is read first and then the setup is applied to the window view.
            deviceController.LoadSetup();
        }
        #endregion

        private void PIPMain_SizeChanged(object sender, EventArgs e)
        {
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        private void upgradeFirmwareToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The upload dialog gets the device name "PIP-4" and the current connection.
            FirmwareUpdate fu = new FirmwareUpdate("PIP-4");
            fu.setConnection(currentConnection);
            DialogResult fur = fu.ShowDialog();

            // OK means the firmware was sent; the unit is reset only after the user confirms.
            if (fur == DialogResult.OK) {
                //show reset unit dialog
                RestartUnit ru = new KMain.RestartUnit();
                // The reset is sent only after the user confirms in the restart dialog.
                if (ru.ShowDialog() == DialogResult.OK) {
                    //send reset command
                    currentConnection.SendWaitResponse("#RESET\r");
                }
            }
            else if (fur == DialogResult.Abort) {
                // Abort means the upload failed and is reported. Any other result, such as Cancel,
                // does nothing.
                ErrorDialog ed = new KMain.ErrorDialog("Error Sending Firmware Upgrade.", true);
                ed.ShowDialog();
            }
        }

        #region Open/Save Project
        private void openProjectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            // The filter has two entries: pip4 files first, then all files.
            fileDialog.Filter = "Telvilor PIP4 file (*.pip4)|*.pip4|All files (*.*)|*.*";
            // FilterIndex counts from 1, so 1 selects the pip4 entry.
            fileDialog.FilterIndex = 1;
            fileDialog.RestoreDirectory = true;

            if (fileDialog.ShowDialog() == DialogResult.OK) {
                string filename = fileDialog.FileName;

                DeviceSetup setup = new DeviceSetup();
                // ReadXml fills setup through the ref parameter and returns a status message.
                string res = DeviceSetup.ReadXml(filename, ref setup);

                // ReadXml reports its result as text; any result without "OK" counts as a failure
                // and is shown to the user.
                if (res.Contains("OK")) {
                    deviceController.SetSetup(setup);
                    // The setup is loaded into the window view and then pushed to the device, so
                    // opening a file changes the unit unless take mode holds the update back.
                    deviceController.LoadSetup();
                    deviceController.UpdateView();
                }
                else {
                    // The message from ReadXml is appended, so the user sees why the file was
                    // rejected.
                    MessageDialog md = new KMain.MessageDialog("Error", "Failed on opening setup from file. " + res);
                    md.ShowDialog();
                }
            }
        }

        private void saveProjectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveFileDialog sD = new SaveFileDialog();
            // With AddExtension on and the filter at *.pip4, the filter's extension is applied;
            // DefaultExt is used only when the selected filter has no extension, for example "All
            // files", so a name typed there also gets .pip4.
            sD.DefaultExt = "pip4";
            sD.AddExtension = true;
            sD.Filter = "Telvilor PIP4 file (*.pip4)|*.pip4|All files (*.*)|*.*";
            sD.RestoreDirectory = true;

            if (sD.ShowDialog() == DialogResult.OK) {
                // Saves the controller's current setup, which may include changes held in take
                // mode.
                DeviceSetup.CreateXml(sD.FileName, deviceController.GetSetup());
            }
        }
        #endregion

        private void setupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Runs when the Setup menu opens, so the overscan label always matches the current
            // setup before the user can pick it.
            if (deviceController.GetSetup().OverScanMode == 0) {
                // The caption must contain "On" for overScanToolStripMenuItem_Click to send 1. An
                // OverScanMode of 0 shows "Turn Overscan On"; any other value shows "Turn Overscan
                // Off".
                overScanToolStripMenuItem.Text = "Turn Overscan On";
            }
            else {
                overScanToolStripMenuItem.Text = "Turn Overscan Off";
            }
        }

        #region Windows Form Generated Code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The window view the controller draws into. Load passes it to DeviceController by ref.
        /// </summary>
        private WindowsManager.WindowManager windowManager1;
        private KMain.KControls.KMenuStrip kMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem setupToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem storeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem recallToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem eraseToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem displayToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem quadToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem fullToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem zoomToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openProjectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveProjectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deviceToolStripMenuItem;
        /// <summary>
        /// Its caption, "Connect" or "Disconnect", decides which branch
        /// connectToolStripMenuItem_Click takes.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem connectToolStripMenuItem;
        /// <summary>
        /// Its caption, "Take" or "Update", decides which branch takeToolStripMenuItem_Click takes.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem takeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem detailsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem firmwareUpgradeToolStripMenuItem;
        private KMain.KControls.KToolStrip kToolStrip1;
        private KMain.KControls.KToolStripButton kToolStripButtonOpen;
        private KMain.KControls.KToolStripButton kToolStripButtonSave;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private KMain.KControls.KToolStripButton kToolStripButtonConnect;
        private KMain.KControls.KToolStripButton kToolStripButtonTake;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private KMain.KControls.KToolStripButton kToolStripButtonQuad;
        private KMain.KControls.KToolStripButton kToolStripButtonFull;
        private System.Windows.Forms.ToolStripMenuItem effectsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sourceToolStripMenuItem;
        /// <summary>
        /// Its caption names the action a click will perform, and setupToolStripMenuItem_Click
        /// rewrites it from the current setup.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem overScanToolStripMenuItem;
        /// <summary>
        /// The connect and take handlers rewrite this status line. It starts as "Status: Offline.".
        /// </summary>
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.ToolStripMenuItem refreshToolStripMenuItem;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Components holds the designer-created components that need disposing. When called
            // from a finalizer (disposing false), only the base class cleans up.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region form init
        /// <summary>
        /// Builds the menus, toolbar, window view and status label. It disables the Setup, Details
        /// and Firmware items and every toolbar button, which Load and a successful connect enable
        /// again.
        /// </summary>
        private void InitializeComponent()
        {
            this.windowManager1 = new WindowsManager.WindowManager();
            this.kMenuStrip1 = new KMain.KControls.KMenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deviceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.connectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.takeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.detailsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.firmwareUpgradeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.displayToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.quadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fullToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.zoomToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.setupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.effectsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sourceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.overScanToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.storeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.recallToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.eraseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.kToolStrip1 = new KMain.KControls.KToolStrip();
            this.kToolStripButtonOpen = new KMain.KControls.KToolStripButton();
            this.kToolStripButtonSave = new KMain.KControls.KToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.kToolStripButtonConnect = new KMain.KControls.KToolStripButton();
            this.kToolStripButtonTake = new KMain.KControls.KToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.kToolStripButtonQuad = new KMain.KControls.KToolStripButton();
            this.kToolStripButtonFull = new KMain.KControls.KToolStripButton();
            this.lblStatus = new System.Windows.Forms.Label();
            this.refreshToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.kMenuStrip1.SuspendLayout();
            this.kToolStrip1.SuspendLayout();
            this.SuspendLayout();            

            // 
            // windowManager1
            // 
            this.windowManager1.BackColor = System.Drawing.Color.Black;
            this.windowManager1.BackgroundColor = System.Drawing.Color.Black;
            this.windowManager1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.windowManager1.FullyOrdered = false;
            this.windowManager1.Location = new System.Drawing.Point(23, 133);
            this.windowManager1.Margin = new System.Windows.Forms.Padding(33);
            this.windowManager1.Maximizable = false;
            this.windowManager1.MaxNumOfPanels = 10;
            this.windowManager1.MinimumSize = new System.Drawing.Size(555, 382);
            this.windowManager1.Name = "windowManager1";
            this.windowManager1.Ordered = false;
            this.windowManager1.Resizable = true;
            this.windowManager1.Size = new System.Drawing.Size(556, 382);
            this.windowManager1.TabIndex = 18;
            this.windowManager1.TimeOutFirstText = "Device is not respondig...";
            this.windowManager1.TimeOutLastText = "Please check the connection";
            this.windowManager1.TimeOutTimes = 0;
            this.windowManager1.ZoomMode = false;
            //
            // kMenuStrip1
            //
            this.kMenuStrip1.AutoSize = false;
            this.kMenuStrip1.Dock = DockStyle.None;
            this.kMenuStrip1.ForeColor = System.Drawing.Color.White;
            this.kMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.deviceToolStripMenuItem,
            this.displayToolStripMenuItem,
            this.setupToolStripMenuItem,
            this.aboutToolStripMenuItem});
            this.kMenuStrip1.Location = new System.Drawing.Point(1, 30);
            this.kMenuStrip1.Name = "kMenuStrip1";
            this.kMenuStrip1.Size = new System.Drawing.Size(738, 24);
            this.kMenuStrip1.TabIndex = 22;
            this.kMenuStrip1.Text = "kMenuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openProjectToolStripMenuItem,
            this.saveProjectToolStripMenuItem,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.ForeColor = System.Drawing.Color.Gray;
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(35, 20);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // openProjectToolStripMenuItem
            // 
            this.openProjectToolStripMenuItem.Name = "openProjectToolStripMenuItem";
            this.openProjectToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.openProjectToolStripMenuItem.Text = "Open";
            this.openProjectToolStripMenuItem.Click += new System.EventHandler(this.openProjectToolStripMenuItem_Click);
            // 
            // saveProjectToolStripMenuItem
            // 
            this.saveProjectToolStripMenuItem.Name = "saveProjectToolStripMenuItem";
            this.saveProjectToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.saveProjectToolStripMenuItem.Text = "Save";
            this.saveProjectToolStripMenuItem.Click += new System.EventHandler(this.saveProjectToolStripMenuItem_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.ForeColor = System.Drawing.SystemColors.ControlText;
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // deviceToolStripMenuItem
            // 
            this.deviceToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.connectToolStripMenuItem,
            this.takeToolStripMenuItem,
            this.detailsToolStripMenuItem,
            this.firmwareUpgradeToolStripMenuItem});
            this.deviceToolStripMenuItem.ForeColor = System.Drawing.Color.Gray;
            this.deviceToolStripMenuItem.Name = "deviceToolStripMenuItem";
            this.deviceToolStripMenuItem.Size = new System.Drawing.Size(51, 20);
            this.deviceToolStripMenuItem.Text = "Device";
            // 
            // connectToolStripMenuItem
            // 
            this.connectToolStripMenuItem.Name = "connectToolStripMenuItem";
            this.connectToolStripMenuItem.Size = new System.Drawing.Size(162, 22);
            this.connectToolStripMenuItem.Text = "Connect";
            this.connectToolStripMenuItem.Click += new System.EventHandler(this.connectToolStripMenuItem_Click);
            // 
            // takeToolStripMenuItem
            //             
            this.takeToolStripMenuItem.Name = "takeToolStripMenuItem";
            this.takeToolStripMenuItem.Size = new System.Drawing.Size(162, 22);
            this.takeToolStripMenuItem.Text = "Take";
            this.takeToolStripMenuItem.Click += new System.EventHandler(this.takeToolStripMenuItem_Click);
            // 
            // detailsToolStripMenuItem
            // 
            this.detailsToolStripMenuItem.Enabled = false;
            this.detailsToolStripMenuItem.Name = "detailsToolStripMenuItem";
            this.detailsToolStripMenuItem.Size = new System.Drawing.Size(162, 22);
            this.detailsToolStripMenuItem.Text = "Device Details";
            this.detailsToolStripMenuItem.Click += new System.EventHandler(this.detailsToolStripMenuItem_Click);
            // 
            // firmwareUpgradeToolStripMenuItem
            // 
            this.firmwareUpgradeToolStripMenuItem.Enabled = false;
            this.firmwareUpgradeToolStripMenuItem.Name = "firmwareUpgradeToolStripMenuItem";
            this.firmwareUpgradeToolStripMenuItem.Size = new System.Drawing.Size(162, 22);
            this.firmwareUpgradeToolStripMenuItem.Text = "Firmware Upgrade";
            this.firmwareUpgradeToolStripMenuItem.Click += new System.EventHandler(this.upgradeFirmwareToolStripMenuItem_Click);
            // 
            // displayToolStripMenuItem
            // 
            this.displayToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.quadToolStripMenuItem,
            this.fullToolStripMenuItem,
            this.zoomToolStripMenuItem,
            this.refreshToolStripMenuItem});
            this.displayToolStripMenuItem.ForeColor = System.Drawing.Color.Gray;
            this.displayToolStripMenuItem.Name = "displayToolStripMenuItem";
            this.displayToolStripMenuItem.Size = new System.Drawing.Size(53, 20);
            this.displayToolStripMenuItem.Text = "Display";
            // 
            // quadToolStripMenuItem
            // 
            this.quadToolStripMenuItem.Name = "quadToolStripMenuItem";
            this.quadToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.quadToolStripMenuItem.Text = "Quad";
            this.quadToolStripMenuItem.Click += new System.EventHandler(this.quadToolStripMenuItem_Click);
            // 
            // fullToolStripMenuItem
            // 
            this.fullToolStripMenuItem.Name = "fullToolStripMenuItem";
            this.fullToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.fullToolStripMenuItem.Text = "Full";
            this.fullToolStripMenuItem.Click += new System.EventHandler(this.fullToolStripMenuItem_Click);
            // 
            // zoomToolStripMenuItem
            // 
            this.zoomToolStripMenuItem.Name = "zoomToolStripMenuItem";
            this.zoomToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.zoomToolStripMenuItem.Text = "Zoom";
            this.zoomToolStripMenuItem.Click += new System.EventHandler(this.zoomToolStripMenuItem_Click);
            // 
            // setupToolStripMenuItem
            // 
            this.setupToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.effectsToolStripMenuItem,
            this.sourceToolStripMenuItem,
            this.overScanToolStripMenuItem,
            this.storeToolStripMenuItem,
            this.recallToolStripMenuItem,
            this.eraseToolStripMenuItem});
            this.setupToolStripMenuItem.Enabled = false;
            this.setupToolStripMenuItem.ForeColor = System.Drawing.Color.Gray;
            this.setupToolStripMenuItem.Name = "setupToolStripMenuItem";
            this.setupToolStripMenuItem.Size = new System.Drawing.Size(47, 20);
            this.setupToolStripMenuItem.Text = "Setup";
            this.setupToolStripMenuItem.Click += new System.EventHandler(this.setupToolStripMenuItem_Click);
            // 
            // effectsToolStripMenuItem
            // 
            this.effectsToolStripMenuItem.Name = "effectsToolStripMenuItem";
            this.effectsToolStripMenuItem.Size = new System.Drawing.Size(162, 22);
            this.effectsToolStripMenuItem.Text = "Effects";
            this.effectsToolStripMenuItem.Click += new System.EventHandler(this.effectsToolStripMenuItem_Click);
            // 
            // sourceToolStripMenuItem
            // 
            this.sourceToolStripMenuItem.Name = "sourceToolStripMenuItem";
            this.sourceToolStripMenuItem.Size = new System.Drawing.Size(162, 22);
            this.sourceToolStripMenuItem.Text = "Source";
            this.sourceToolStripMenuItem.Click += new System.EventHandler(this.sourceToolStripMenuItem_Click);
            // 
            // overScanToolStripMenuItem
            // 
            this.overScanToolStripMenuItem.Name = "overScanToolStripMenuItem";
            this.overScanToolStripMenuItem.Size = new System.Drawing.Size(162, 22);
            this.overScanToolStripMenuItem.Text = "Turn Overscan On";
            this.overScanToolStripMenuItem.Click += new System.EventHandler(this.overScanToolStripMenuItem_Click);
            // 
            // storeToolStripMenuItem
            // 
            this.storeToolStripMenuItem.Name = "storeToolStripMenuItem";
            this.storeToolStripMenuItem.Size = new System.Drawing.Size(162, 22);
            this.storeToolStripMenuItem.Text = "Store";
            this.storeToolStripMenuItem.Click += new System.EventHandler(this.storeToolStripMenuItem_Click);
            // 
            // recallToolStripMenuItem
            // 
            this.recallToolStripMenuItem.Name = "recallToolStripMenuItem";
            this.recallToolStripMenuItem.Size = new System.Drawing.Size(162, 22);
            this.recallToolStripMenuItem.Text = "Recall";
            this.recallToolStripMenuItem.Click += new System.EventHandler(this.recallToolStripMenuItem_Click);
            // 
            // eraseToolStripMenuItem
            // 
            this.eraseToolStripMenuItem.Name = "eraseToolStripMenuItem";
            this.eraseToolStripMenuItem.Size = new System.Drawing.Size(162, 22);
            this.eraseToolStripMenuItem.Text = "Erase";
            this.eraseToolStripMenuItem.Click += new System.EventHandler(this.eraseToolStripMenuItem_Click);
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.ForeColor = System.Drawing.Color.Gray;
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(48, 20);
            this.aboutToolStripMenuItem.Text = "About";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // kToolStrip1
            // 
            this.kToolStrip1.AutoSize = false;
            this.kToolStrip1.Dock = DockStyle.None;
            this.kToolStrip1.ForeColor = System.Drawing.Color.White;
            this.kToolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.kToolStripButtonOpen,
            this.kToolStripButtonSave,
            this.toolStripSeparator1,
            this.kToolStripButtonConnect,
            this.kToolStripButtonTake,
            this.toolStripSeparator2,
            this.kToolStripButtonQuad,
            this.kToolStripButtonFull});
            this.kToolStrip1.Location = new System.Drawing.Point(1, 54);
            this.kToolStrip1.Margin = new System.Windows.Forms.Padding(0, 8, 0, 8);
            this.kToolStrip1.Name = "kToolStrip1";
            this.kToolStrip1.Padding = new System.Windows.Forms.Padding(0, 8, 1, 8);
            this.kToolStrip1.Size = new System.Drawing.Size(738, 43);
            this.kToolStrip1.TabIndex = 23;
            this.kToolStrip1.Text = "kToolStrip1";
            // 
            // kToolStripButtonOpen
            // 
            this.kToolStripButtonOpen.ActualColor = System.Drawing.Color.FromArgb(((int)(((byte)(148)))), ((int)(((byte)(149)))), ((int)(((byte)(153)))));
            this.kToolStripButtonOpen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.kToolStripButtonOpen.Enabled = false;
            this.kToolStripButtonOpen.Image = global::PIP4.Properties.Resources.open16;
            this.kToolStripButtonOpen.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.kToolStripButtonOpen.Margin = new System.Windows.Forms.Padding(5, 1, 3, 2);
            this.kToolStripButtonOpen.Name = "kToolStripButtonOpen";
            this.kToolStripButtonOpen.SelectedImage = null;
            this.kToolStripButtonOpen.Size = new System.Drawing.Size(23, 24);
            this.kToolStripButtonOpen.Text = "kToolStripButton1";
            this.kToolStripButtonOpen.ToolTipText = "Open project";
            this.kToolStripButtonOpen.Click += new System.EventHandler(this.openProjectToolStripMenuItem_Click);
            // 
            // kToolStripButtonSave
            // 
            this.kToolStripButtonSave.ActualColor = System.Drawing.Color.FromArgb(((int)(((byte)(148)))), ((int)(((byte)(149)))), ((int)(((byte)(153)))));
            this.kToolStripButtonSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.kToolStripButtonSave.Enabled = false;
            this.kToolStripButtonSave.Image = global::PIP4.Properties.Resources.save16;
            this.kToolStripButtonSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.kToolStripButtonSave.Margin = new System.Windows.Forms.Padding(5, 1, 3, 2);
            this.kToolStripButtonSave.Name = "kToolStripButtonSave";
            this.kToolStripButtonSave.SelectedImage = null;
            this.kToolStripButtonSave.Size = new System.Drawing.Size(23, 24);
            this.kToolStripButtonSave.Text = "kToolStripButton2";
            this.kToolStripButtonSave.ToolTipText = "Save project";
            this.kToolStripButtonSave.Click += new System.EventHandler(this.saveProjectToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 27);
            // 
            // kToolStripButtonConnect
            // 
            this.kToolStripButtonConnect.ActualColor = System.Drawing.Color.FromArgb(((int)(((byte)(134)))), ((int)(((byte)(134)))), ((int)(((byte)(135))))); 
            this.kToolStripButtonConnect.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(148)))), ((int)(((byte)(149)))), ((int)(((byte)(153)))));
            this.kToolStripButtonConnect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.kToolStripButtonConnect.Enabled = false;
            this.kToolStripButtonConnect.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.kToolStripButtonConnect.Margin = new System.Windows.Forms.Padding(5, 1, 3, 2);
            this.kToolStripButtonConnect.Name = "kToolStripButtonConnect";
            this.kToolStripButtonConnect.Padding = new System.Windows.Forms.Padding(22, 0, 0, 0);
            this.kToolStripButtonConnect.SelectedImage = null;
            this.kToolStripButtonConnect.Size = new System.Drawing.Size(73, 24);
            this.kToolStripButtonConnect.Text = "Connect";
            this.kToolStripButtonConnect.Click += new System.EventHandler(this.connectToolStripMenuItem_Click);
            // 
            // kToolStripButtonTake
            // 
            this.kToolStripButtonTake.ActualColor = System.Drawing.Color.FromArgb(((int)(((byte)(134)))), ((int)(((byte)(134)))), ((int)(((byte)(135))))); 
            this.kToolStripButtonTake.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(148)))), ((int)(((byte)(149)))), ((int)(((byte)(153)))));
            this.kToolStripButtonTake.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.kToolStripButtonTake.Enabled = false;
            this.kToolStripButtonTake.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.kToolStripButtonTake.Margin = new System.Windows.Forms.Padding(5, 1, 3, 2);
            this.kToolStripButtonTake.Name = "kToolStripButtonTake";
            this.kToolStripButtonTake.Padding = new System.Windows.Forms.Padding(22, 0, 0, 0);
            this.kToolStripButtonTake.SelectedImage = null;
            this.kToolStripButtonTake.Size = new System.Drawing.Size(56, 24);
            this.kToolStripButtonTake.Text = "Take";
            this.kToolStripButtonTake.Click += new System.EventHandler(this.takeToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 27);
            // 
            // kToolStripButtonQuad
            // 
            this.kToolStripButtonQuad.ActualColor = System.Drawing.Color.FromArgb(((int)(((byte)(148)))), ((int)(((byte)(149)))), ((int)(((byte)(153)))));
            this.kToolStripButtonQuad.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.kToolStripButtonQuad.Enabled = false;
            this.kToolStripButtonQuad.Image = global::PIP4.Properties.Resources.preset2;
            this.kToolStripButtonQuad.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.kToolStripButtonQuad.Margin = new System.Windows.Forms.Padding(5, 1, 3, 2);
            this.kToolStripButtonQuad.Name = "kToolStripButtonQuad";
            this.kToolStripButtonQuad.SelectedImage = null;
            this.kToolStripButtonQuad.Size = new System.Drawing.Size(23, 24);
            this.kToolStripButtonQuad.Text = "kToolStripButton1";
            this.kToolStripButtonQuad.ToolTipText = "Preset four windows";
            this.kToolStripButtonQuad.Click += new System.EventHandler(this.quadToolStripMenuItem_Click);
            // 
            // kToolStripButtonFull
            // 
            this.kToolStripButtonFull.ActualColor = System.Drawing.Color.FromArgb(((int)(((byte)(148)))), ((int)(((byte)(149)))), ((int)(((byte)(153)))));
            this.kToolStripButtonFull.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.kToolStripButtonFull.Enabled = false;
            this.kToolStripButtonFull.Image = global::PIP4.Properties.Resources.preset3;
            this.kToolStripButtonFull.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.kToolStripButtonFull.Margin = new System.Windows.Forms.Padding(5, 1, 3, 2);
            this.kToolStripButtonFull.Name = "kToolStripButtonFull";
            this.kToolStripButtonFull.SelectedImage = null;
            this.kToolStripButtonFull.Size = new System.Drawing.Size(23, 24);
            this.kToolStripButtonFull.Text = "kToolStripButton1";
            this.kToolStripButtonFull.ToolTipText = "Preset one window";
            this.kToolStripButtonFull.Click += new System.EventHandler(this.fullToolStripMenuItem_Click);
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.BackColor = System.Drawing.Color.Transparent;
            this.lblStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.lblStatus.Location = new System.Drawing.Point(20, 538);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(117, 17);
            this.lblStatus.TabIndex = 24;
            this.lblStatus.Text = "Status: Offline.";
            // 
            // refreshToolStripMenuItem
            // 
            this.refreshToolStripMenuItem.Name = "refreshToolStripMenuItem";
            this.refreshToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.refreshToolStripMenuItem.Text = "Refresh";
            this.refreshToolStripMenuItem.Click += new System.EventHandler(this.refreshToolStripMenuItem_Click);
            // 
            // PIPMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(740, 572);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.kMenuStrip1);
            this.Controls.Add(this.windowManager1);
            this.Controls.Add(this.kToolStrip1);
            this.MinimumSize = new System.Drawing.Size(740, 480);
            this.Name = "PIPMain";
            this.Text = "PIP4 Controller";
            this.Load += new System.EventHandler(this.PIPMain_Load);
            this.SizeChanged += new System.EventHandler(this.PIPMain_SizeChanged);
            this.Controls.SetChildIndex(this.kToolStrip1, 0);
            this.Controls.SetChildIndex(this.windowManager1, 0);
            this.Controls.SetChildIndex(this.kMenuStrip1, 0);
            this.Controls.SetChildIndex(this.lblStatus, 0);
            this.kMenuStrip1.ResumeLayout(false);
            this.kMenuStrip1.PerformLayout();
            this.kToolStrip1.ResumeLayout(false);
            this.kToolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        #endregion
    }
}
