/*
 * Keeps a four-window layout model in step with an on-screen window manager and a connected
 * device. User edits arrive as window-manager events. Each edit is written into the model first,
 * then sent to the device as a command when a connection is up and take mode is off. Device
 * replies arrive through p3k_dataReceived, which only updates the model and raises two flags. A
 * two-second UI timer later copies the model into the view or re-queries the device. Device window
 * numbers start at 1, while the model and view use 0 to 3, so every exchange adds or subtracts
 * one.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using KComm.Connections;
using WindowsManager;
using System.Threading;


namespace PIP4
{
    public class DeviceController
    {
        /// <summary>
        /// Swapped by SetConnection. Each sending method checks it for null and for a live
        /// connection first, so a null value keeps the controller offline.
        /// </summary>
        private Connection myConnect;
        private WindowManager myWindowManger;
        
        /// <summary>
        /// Layout model shared by the handlers, the senders and the reply parser. It stays null
        /// until Init or SetSetup runs, and the handlers read it without a check.
        /// </summary>
        DeviceSetup mySetup;

        /// <summary>
        /// While true, the handlers still update the model but send nothing. UpdateView ignores
        /// this flag and checks only the connection.
        /// </summary>
        public bool isInTakeMode;

        /// <summary>
        /// Set by replies that change layout data and cleared by the next tick. That tick calls
        /// LoadSetup once, however many replies arrived in between.
        /// </summary>
        bool refreshsetup;
        /// <summary>
        /// Set by replies to FULL_SETUP, QUAD_SETUP and RECALL_SETUP, so the next tick re-queries
        /// the device through RefreshView.
        /// </summary>
        bool refreshview;

        /// <summary>
        /// A Windows Forms timer, so its ticks run on the UI thread, together with the view calls
        /// they make.
        /// </summary>
        System.Windows.Forms.Timer refreshTimer = new System.Windows.Forms.Timer();

        public DeviceController(Connection connect, ref WindowManager windowManger)
        {
            myConnect = connect;
            myWindowManger = windowManger;

            // The handlers read mySetup, so Init or SetSetup must run before the view raises any
            // of these events.
            myWindowManger.ChannelChanged += new WindowManager.ChannelChangedHandler(deviceController_ChannelChanged);
            myWindowManger.SettingsChanged += new WindowManager.SettingsChangedHandler(deviceController_SettingsChanged);
            myWindowManger.ZoomChanged += new WindowManager.ZoomChangedHandler(deviceController_ZoomChanged);

            refreshTimer.Interval = 2000;
            refreshTimer.Tick += new EventHandler(refreshTimer_Tick);
        }

        public void SetConnection(Connection connect)
        {
            myConnect = connect;
        }

        public DeviceSetup GetSetup()
        {
            return mySetup;
        }

        public void SetSetup(DeviceSetup setup)
        {
            mySetup = setup;
        }

        public void Init()
        {
            myWindowManger.Maximizable = true;
            myWindowManger.Ordered = true;

            // Four panels are added before splitWindows(4) lays them out. The sizes read into the
            // model below depend on that split having happened.
            for (int i = 0; i < 4; i++)
            {
                myWindowManger.addPanelChangingColor();
            }

            myWindowManger.splitWindows(4);
            myWindowManger.addZoomPanel();
            myWindowManger.setTitle("");

            mySetup = new DeviceSetup(4);
            mySetup.OutputResolution = new Size(180, 120);
            myWindowManger.setOutputSize(180, 120);

            for (int i = 0; i < 4; i++)
            {
                mySetup.Windows[i].Size = myWindowManger.getWindowsSize(i);
                mySetup.Windows[i].Position = myWindowManger.getWindowsLocation(i);
            }

            // Ticks start only once mySetup exists, because a tick reads it through LoadSetup.
            refreshTimer.Start();
        }

        /// <summary>
        /// Asks the device for its whole state. Each reply comes back through p3k_dataReceived, so
        /// the view catches up on a later tick. With the 100 ms pauses, this blocks the calling
        /// thread about 1.9 s: 200 ms before the loop, 100 ms for i = 0, 300 ms for each of i = 1
        /// to 5, and 100 ms at the end.
        /// </summary>
        public void RefreshView()
        {
            if (myConnect == null || !myConnect.isConnected() || isInTakeMode)
                return;

            myConnect.SendCommand("ACTIVE_WINDOW", true);
            Thread.Sleep(100);
            myConnect.SendCommand("OVERSCAN", true);
            Thread.Sleep(100);

            int aw = mySetup.ActiveWindow + 1;
            String[] param = new String[1];
            // Queries windows 0 to 4, then the active window again at i = 5. Number 0 only gets a
            // coordinate query, whose reply carries the output resolution; numbers 1 and up are
            // also asked for freeze and blank state.
            for (int i = 0; i < 6; i++)
            {
                int index = i;
                if (i == 5)
                {
                    index = aw;
                }
                param[0] = index.ToString();
                Thread.Sleep(100);
                myConnect.SendCommand("WIN_COORD", param, true);
                if (i > 0)
                {
                    Thread.Sleep(100);
                    myConnect.SendCommand("FREEZE", param, true);
                    Thread.Sleep(100);
                    myConnect.SendCommand("BLANK", param, true);
                }
            }

            Thread.Sleep(100);
            myConnect.SendCommand("ZOOM", true);
        }

        /// <summary>
        /// Pushes the model's four windows, then the zoom, then the active window to the device,
        /// with a 100 ms pause before each of the six commands.
        /// </summary>
        public void UpdateView()
        {
            if (myConnect == null || !myConnect.isConnected())
                return;

            String[] param;
            for (int i = 0; i < 4; i++)
            {
                Thread.Sleep(100);
                param = new String[5];
                param[0] = (i + 1).ToString();

                Point loc = mySetup.Windows[i].Position;
                Size size = mySetup.Windows[i].Size;

                param[1] = loc.X.ToString();
                param[2] = loc.Y.ToString();
                // The device takes corners rather than a size. For the first window, position (10,
                // 20) with size (90, 60) is sent as 1, 10, 20, 100, 80.
                param[3] = (loc.X + size.Width).ToString();
                param[4] = (loc.Y + size.Height).ToString();
                myConnect.SendCommand("WIN_COORD", param, false);
            }

            param = new String[3];
            if (mySetup.ShowZoomPanel)
            {
                Point loc = mySetup.ZoomLocation;
                param[0] = "1";
                param[1] = loc.X.ToString();
                param[2] = loc.Y.ToString();
            }
            else
            {
                param[0] = "0";
                param[1] = "0";
                param[2] = "0";
            }
            Thread.Sleep(100);
            myConnect.SendCommand("ZOOM", param, false);

            param = new String[1];
            param[0] = (mySetup.ActiveWindow + 1).ToString();
            Thread.Sleep(100);
            myConnect.SendCommand("ACTIVE_WINDOW", param, false);
        }

        /// <summary>
        /// Copies the model into the view and sends nothing to the device. The timer calls it once
        /// replies have changed the model.
        /// </summary>
        public void LoadSetup()
        {
            myWindowManger.setOutputSize(mySetup.OutputResolution.Width, mySetup.OutputResolution.Height);

            // An active window outside 0 to 3, as a reply of 0 or above 4 would give, leaves the
            // view's selected panel as it was.
            if (mySetup.ActiveWindow >= 0 && mySetup.ActiveWindow < 4)
            {
                myWindowManger.setPanelIndex(mySetup.ActiveWindow);
            }

            for (int i = 0; i < 4; i++)
            {
                myWindowManger.setWindowLocation(i, mySetup.Windows[i].Position.X, mySetup.Windows[i].Position.Y);
                myWindowManger.setWindowSize(i, mySetup.Windows[i].Size.Width, mySetup.Windows[i].Size.Height);

                myWindowManger.freezeWindow(i, mySetup.Windows[i].Freeze);

                // A blanked window is shown by hiding its panel.
                myWindowManger.setPanelVisible(i, !(mySetup.Windows[i].Blank));
            }

            if (mySetup.ShowZoomPanel)
            {
                myWindowManger.SetZoomLocation(mySetup.ZoomLocation.X, mySetup.ZoomLocation.Y);
                myWindowManger.ShowEnlargedZoomPanel();
            }
            else
            {
                myWindowManger.ShowZoomPanel(false);
            }
        }

        private void deviceController_ChannelChanged()
        {
            // The model follows the view's selection even offline, so a later UpdateView sends the
            // right active window.
            mySetup.ActiveWindow = myWindowManger.getPanelIndex();

            if (myConnect == null || !myConnect.isConnected() || isInTakeMode) return;

            String[] p = { (myWindowManger.getPanelIndex() + 1).ToString() };
            myConnect.SendCommand("ACTIVE_WINDOW", p, false);
        }

        private void deviceController_ZoomChanged()
        {
            mySetup.ShowZoomPanel = myWindowManger.IsZoomed();
            mySetup.ZoomLocation = myWindowManger.GetZoomLocation();

            if (myConnect == null || !myConnect.isConnected() || isInTakeMode) return;
            String[] param = new String[3];
            // Same zoom format as UpdateView: 1 with the location, or three zeros when hidden.
            if (myWindowManger.IsZoomed())
            {
                param[0] = "1";
                param[1] = myWindowManger.GetZoomLocation().X.ToString();
                param[2] = myWindowManger.GetZoomLocation().Y.ToString();
            }
            else
            {
                param[0] = "0";
                param[1] = "0";
                param[2] = "0";
            }
            myConnect.SendCommand("ZOOM", param, false);
        }

        private void deviceController_SettingsChanged()
        {
            String[] p = new String[5];
            // Only the window at the view's selected panel is copied into the model and sent.
            int selected = myWindowManger.getPanelIndex();
            p[0] = (selected + 1).ToString();
            Point loc = myWindowManger.getWindowsLocation(selected);
            Size size = myWindowManger.getWindowsSize(selected);
            mySetup.Windows[selected].Position = loc;
            mySetup.Windows[selected].Size = size;

            if (myConnect == null || !myConnect.isConnected() || isInTakeMode) return;

            p[1] = loc.X.ToString();
            p[2] = loc.Y.ToString();
            p[3] = (loc.X + size.Width).ToString();
            p[4] = (loc.Y + size.Height).ToString();
            myConnect.SendCommand("WIN_COORD", p, false);
        }

        /// <summary>
        /// Offline, the view rearranges itself and the model takes its layout. Online, only the
        /// device is asked, and the view follows once the reply sets refreshview and the later
        /// query replies set refreshsetup.
        /// </summary>
        public void quadWindow()
        {
            if (myConnect == null || !myConnect.isConnected() || isInTakeMode)
            {
                myWindowManger.quad();
                TakeLayoutFromView();
                return;
            }
            myConnect.SendCommand("QUAD_SETUP", false);
        }
        public void fullWindow()
        {
            if (myConnect == null || !myConnect.isConnected() || isInTakeMode)
            {
                myWindowManger.full();
                TakeLayoutFromView();
                return;
            }
            // The device is told to fill the output with the active window, numbered from 1.
            String[] p = { (mySetup.ActiveWindow + 1).ToString() };
            myConnect.SendCommand("FULL_SETUP", p, false);
        }

        /// <summary>
        /// Stores the windows as the view lays them out, so that a later Save or Update has them.
        /// </summary>
        private void TakeLayoutFromView()
        {
            for (int i = 0; i < 4; i++)
            {
                mySetup.Windows[i].Size = myWindowManger.getWindowsSize(i);
                mySetup.Windows[i].Position = myWindowManger.getWindowsLocation(i);
            }
        }

        /// <summary>
        /// Changes only the view; this method neither stores nor sends anything.
        /// </summary>
        public void ShowZoom()
        {
            myWindowManger.ShowZoomPanel(true);
        }

        public void StoreSetup(int setupnum)
        {
            // Like EraseSetup and SetOverscanMode, this does nothing when offline or in take mode,
            // and the caller gets no sign of it.
            if (myConnect == null || !myConnect.isConnected() || isInTakeMode) return;
            String[] param = new String[1];
            param[0] = setupnum.ToString();
            myConnect.SendCommand("STORE_SETUP", param, false);
        }

        public void RecallSetup(int setupnum)
        {
            if (myConnect == null || !myConnect.isConnected() || isInTakeMode) return;
            String[] param = new String[1];
            param[0] = setupnum.ToString();
            myConnect.SendCommand("RECALL_SETUP", param, false);
            // Gives the device half a second before querying it. The RECALL_SETUP reply also sets
            // refreshview, so a second refresh can follow on a later tick.
            Thread.Sleep(500);
            RefreshView();
        }

        public void EraseSetup(int setupnum)
        {
            if (myConnect == null || !myConnect.isConnected() || isInTakeMode) return;
            String[] param = new String[1];
            param[0] = setupnum.ToString();
            myConnect.SendCommand("ERASE_SETUP", param, false);
        }

        public void SetOverscanMode(int mode)
        {
            if (myConnect == null || !myConnect.isConnected() || isInTakeMode) return;
            String[] param = new String[1];
            param[0] = mode.ToString();
            myConnect.SendCommand("OVERSCAN", param, false);
        }

        private void refreshTimer_Tick(object sender, EventArgs e)
        {
            // LoadSetup runs before RefreshView, so a tick applies replies already received before
            // it sends new queries; their replies wait for a following tick.
            if (refreshsetup)
            {
                LoadSetup();
                refreshsetup = false;
            }

            if (refreshview)
            {
                RefreshView();
                refreshview = false;
            }

        }

        public void p3k_dataReceived(String[] data, String type, int kid)
        {
            // data must hold at least one field, because this check is outside the try. Replies
            // carrying ERR 002 are ignored.
            if (data[0].Contains("ERR 002")) return;
            try
            {
                // Parses one reply by its command type into the model and only raises flags,
                // leaving view work to the timer.
                switch (type)
                {
                    case "WIN_COORD":

                        if (data.Length == 5)
                        {
                            // Window 0 carries the output resolution in its last two fields.
                            // Others are turned from corners back into position and size: 2, 10,
                            // 20, 100, 80 puts Windows[1] at (10, 20), sized 90 by 60.
                            int i = Convert.ToInt32(data[0]);
                            if (i == 0)
                            {
                                mySetup.OutputResolution = new Size(Convert.ToInt32(data[3]), Convert.ToInt32(data[4]));
                            }
                            else
                            {
                                mySetup.Windows[i - 1].Position = new Point(Convert.ToInt32(data[1]), Convert.ToInt32(data[2]));
                                mySetup.Windows[i - 1].Size = new Size(Convert.ToInt32(data[3]) - Convert.ToInt32(data[1]), Convert.ToInt32(data[4]) - Convert.ToInt32(data[2]));
                            }
                            refreshsetup = true;
                        }
                        break;
                    case "ZOOM":
                        if (data.Length > 0)
                        {
                            // A zoom reply writes the model but never sets refreshsetup, so the
                            // view shows it only after another reply raises that flag. A nonzero
                            // flag with fewer than three fields changes nothing.
                            if (Convert.ToInt32(data[0]) == 0)
                            {
                                mySetup.ShowZoomPanel = false;
                            }
                            else
                            {
                                if (data.Length > 2)
                                {
                                    mySetup.ShowZoomPanel = true;
                                    int x = Convert.ToInt32(data[1]);
                                    int y = Convert.ToInt32(data[2]);
                                    mySetup.ZoomLocation = new Point(x, y);
                                }
                            }
                        }
                        break;
                    case "FREEZE":
                        if (data.Length == 2)
                        {
                            mySetup.Windows[Convert.ToInt32(data[0]) - 1].Freeze = (Convert.ToInt32(data[1]) == 1);
                            refreshsetup = true;
                        }
                        break;
                    case "BLANK":
                        if (data.Length == 2)
                        {
                            mySetup.Windows[Convert.ToInt32(data[0]) - 1].Blank = (Convert.ToInt32(data[1]) == 1);
                            refreshsetup = true;

                        }
                        break;
                    case "WINDOW_SOURCE":
                        if (data.Length == 2)
                        {
                            // Inputs are stored starting at 0, so source 3 becomes 2.
                            mySetup.Windows[Convert.ToInt32(data[0]) - 1].Input = Convert.ToInt32(data[1]) - 1;
                            refreshsetup = true;
                        }
                        break;
                    case "ACTIVE_WINDOW":
                        mySetup.ActiveWindow = Convert.ToInt32(data[0]) - 1;
                        refreshsetup = true;
                        break;
                    case "OVERSCAN":
                        mySetup.OverScanMode = Convert.ToInt32(data[0]);
                        refreshsetup = true;
                        break;
                    // These replies only schedule a full re-query; the new coordinates come from
                    // the WIN_COORD replies that re-query brings.
                    case "FULL_SETUP":
                        refreshview = true;
                        break;
                    case "QUAD_SETUP":
                        refreshview = true;
                        break;
                    case "RECALL_SETUP":
                        refreshview = true;
                        break;
                }
            }
            catch (Exception)
            {

            }
        }

    }
}
