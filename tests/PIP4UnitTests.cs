/*
 * Runs PIP4 Controller connected to a Rig started as a PIP-4, whose windows use a 1920x1080
 * output. Rig.Tell sets the unit's state before the form connects, and rig.Unit shows what the
 * form has sent back. Because the unit answers asynchronously, most checks use Ui.WaitFor. Window
 * indexes in the view start at 0, while the unit's WND-COORD keys, ACTIVE-WND values and memory
 * numbers start at 1. Some tests wait a fixed time first, to show that something did not happen.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using KComm.Dialogs;
using KMain;
using KMain.KControls;
using KMain.KForms;
using kUpload;
using PIP4;
using Xunit;

namespace Tests
{
    /// <summary>PIP4 Controller driving the stand-in started as a PIP-4.</summary>
    public class PIP4UnitTests : PIP4Test
    {
        /// <summary>
        /// The unit's whole output, which a window in Full mode covers.
        /// </summary>
        private static readonly Rectangle FullOutput = new Rectangle(0, 0, 1920, 1080);

        private void Connect(Rig rig, string item = "connectToolStripMenuItem")
        {
            // The ConnectionDlg handler is queued before the menu item. The status label must turn
            // Online at once, and the wait ends only when all four view windows match the unit's.
            Ui.Expect<ConnectionDlg>(rig.TypeAddressAndConnect);
            Menu(item);
            Assert.Equal("Status: Online.", Ui.Field<Label>(main, "lblStatus").Text);
            Assert.True(Ui.WaitFor(() => Enumerable.Range(0, 4).All(i => Window(i) == UnitWindow(rig, i))));
        }

        /// <summary>The unit's window i, its corners turned into place and size.</summary>
        private static Rectangle UnitWindow(Rig rig, int i)
        {
            // A WND-COORD value is the window number followed by left, top, right and bottom. For
            // example, 3,10,20,110,220 gives Rectangle(10, 20, 100, 200).
            int[] c = rig.Unit["WND-COORD:" + (i + 1)].Split(',').Select(int.Parse).ToArray();
            return Rectangle.FromLTRB(c[1], c[2], c[3], c[4]);
        }

        private static void Choose(KListDlg list, int row)
        {
            // Picks a row in the first list box and confirms. Row 2 is the third memory, which is
            // why the commands below carry 3.
            Ui.All<ListBox>(list).First().SelectedIndex = row;
            Ui.Press(list, "OK");
        }

        private bool MenusEnabled()
        {
            return new[] { "setupToolStripMenuItem", "detailsToolStripMenuItem", "firmwareUpgradeToolStripMenuItem" }
                .All(item => Ui.Field<ToolStripMenuItem>(main, item).Enabled);
        }

        [Fact]
        public void ConnectShowsTheUnitsLayoutAndDisconnectGoesOffline()
        {
            using (Rig rig = new Rig("PIP-4"))
            {
                // Active window 3 on the unit becomes view index 2. Zoom 1,480,270 switches zoom
                // on at (480, 270).
                rig.Tell("#ACTIVE-WND 3");
                rig.Tell("#ZOOM 1,480,270");
                Start();
                Connect(rig, "kToolStripButtonConnect");
                Assert.True(Ui.WaitFor(() => view.getPanelIndex() == 2 && view.IsZoomed()));
                Assert.Equal(new Point(480, 270), view.GetZoomLocation());
                Assert.Equal(new Rectangle(960, 0, 960, 540), Window(1));
                Assert.True(MenusEnabled());
                // The same menu item now disconnects. The status returns to Offline and the
                // unit-only menus are disabled.
                Menu("connectToolStripMenuItem");
                Assert.Equal("Status: Offline.", Ui.Field<Label>(main, "lblStatus").Text);
                Assert.False(Ui.Field<ToolStripMenuItem>(main, "setupToolStripMenuItem").Enabled);
                Assert.False(Ui.Field<ToolStripMenuItem>(main, "detailsToolStripMenuItem").Enabled);
                Assert.False(Ui.Field<ToolStripMenuItem>(main, "firmwareUpgradeToolStripMenuItem").Enabled);
            }
        }

        [Fact]
        public void ViewChangesReachTheUnit()
        {
            using (Rig rig = new Rig("PIP-4"))
            {
                Start();
                Connect(rig);
                // Dragging the centre of window 1 onto the centre of window 2 selects window 1,
                // sent as ACTIVE-WND 2. It also moves window 1 from (960, 0) to (0, 540), and the
                // unit must end up holding the same rectangle.
                Ui.Drag(view, Centre(1), Centre(2));
                Assert.True(Ui.WaitFor(() => rig.Unit["ACTIVE-WND"] == "2" && UnitWindow(rig, 1) == Window(1)));
                Assert.Equal(new Point(0, 540), Window(1).Location);

                Menu("zoomToolStripMenuItem");
                // Zoom is switched on at the origin.
                Assert.True(Ui.WaitFor(() => rig.Unit["ZOOM"] == "1,0,0"));
                // The drag runs from output (20, 20) to (500, 290), a move of (480, 270), so the
                // zoom lands near x 480. Rounding allows 470 to 490, and the unit must receive the
                // exact point the view shows.
                Ui.Drag(view, Pixel(new Point(20, 20)), Pixel(new Point(500, 290)));
                Point zoom = view.GetZoomLocation();
                Assert.InRange(zoom.X, 470, 490);
                Assert.True(Ui.WaitFor(() => rig.Unit["ZOOM"] == "1," + zoom.X + "," + zoom.Y));
            }
        }

        [Fact]
        public void TakeHoldsChangesUntilUpdateSendsTheLayout()
        {
            using (Rig rig = new Rig("PIP-4"))
            {
                Start();
                Connect(rig);
                Menu("takeToolStripMenuItem");
                Assert.Equal("Status: Online, in take mode (not updating device).", Ui.Field<Label>(main, "lblStatus").Text);
                Ui.Drag(view, Centre(0), Centre(3));
                Assert.Equal(new Point(960, 540), Window(0).Location);
                // The view moves window 0 at once, but the unit must still hold its old quadrant
                // after 2.5 s, because take mode sends nothing.
                Ui.WaitFor(() => false, 2500);
                Assert.Equal("1,0,0,960,540", rig.Unit["WND-COORD:1"]);
                Assert.Equal(new Point(960, 540), Window(0).Location);

                // Pressing Take again leaves take mode and sends the held layout. The menu text
                // and status go back to normal.
                Menu("kToolStripButtonTake");
                Assert.True(Ui.WaitFor(() => UnitWindow(rig, 0) == Window(0)));
                Assert.Equal("Status: Online.", Ui.Field<Label>(main, "lblStatus").Text);
                Assert.Equal("Take", Ui.Field<ToolStripMenuItem>(main, "takeToolStripMenuItem").Text);
            }
        }

        [Fact]
        public void UpdateWhileOfflineConnectsSendsAndThenFollowsTheUnit()
        {
            using (Rig rig = new Rig("PIP-4"))
            {
                Start();
                Menu("takeToolStripMenuItem");
                Assert.Equal("Status: Offline, in take mode (not updating device).", Ui.Field<Label>(main, "lblStatus").Text);
                Menu("quadToolStripMenuItem");
                // The Take press while offline first asks for a connection, so the dialog handler
                // is queued before it.
                Ui.Expect<ConnectionDlg>(rig.TypeAddressAndConnect);
                Menu("takeToolStripMenuItem");
                // The quad made offline is sent as it stands in the 180x120 output, so window 4
                // arrives as 4,90,60,180,120.
                Assert.True(Ui.WaitFor(() => rig.Unit["WND-COORD:4"] == "4,90,60,180,120"));
                Assert.Equal("Status: Online.", Ui.Field<Label>(main, "lblStatus").Text);
                Assert.True(MenusEnabled());

                // The unit's answers now reach the view.
                Menu("fullToolStripMenuItem");
                // Full is now answered by the unit in its own 1920x1080 output, which shows that
                // the view follows the unit after this connection.
                Assert.True(Ui.WaitFor(() => Window(0) == FullOutput));
            }
        }

        [Fact]
        public void QuadFullAndRefreshFollowTheUnit()
        {
            using (Rig rig = new Rig("PIP-4"))
            {
                Start();
                Connect(rig);
                // A click on window 1 selects it, so Full enlarges window 2 on the unit.
                Ui.Drag(view, Centre(1), Centre(1));
                Menu("fullToolStripMenuItem");
                Assert.True(Ui.WaitFor(() => rig.Unit["WND-COORD:2"] == "2,0,0,1920,1080" && Window(1) == FullOutput));
                Menu("kToolStripButtonQuad");
                Assert.True(Ui.WaitFor(() => Window(1) == new Rectangle(960, 0, 960, 540)));

                // The unit's window 3 is changed without the form being told. Only Refresh brings
                // it into view index 2.
                rig.Tell("#WND-COORD 3,10,20,110,220");
                Menu("refreshToolStripMenuItem");
                Assert.True(Ui.WaitFor(() => Window(2) == new Rectangle(10, 20, 100, 200)));
            }
        }

        [Fact]
        public void SourceAndEffectsReadAndWriteTheUnit()
        {
            using (Rig rig = new Rig("PIP-4"))
            {
                rig.Tell("#MIRROR-H 2,1");
                rig.Tell("#FADE 4,1");
                Start();
                Connect(rig);
                Ui.Expect<SourceDlg>(d =>
                {
                    // The dialog opens on channel 1. Changing the channel reloads its values:
                    // video becomes 2, and the mirror set on window 2 before connecting shows as
                    // checked.
                    NumericUpDown video = Ui.Find<NumericUpDown>(d, "nudVideo");
                    Assert.Equal(1, video.Value);
                    Ui.Find<NumericUpDown>(d, "nudChannel").Value = 2;
                    Assert.Equal(2, video.Value);
                    Assert.True(Ui.Find<CheckBox>(d, "cbMirrorH").Checked);
                    Assert.False(Ui.Find<CheckBox>(d, "cbFreeze").Checked);
                    video.Value = 3;
                    Ui.Find<CheckBox>(d, "cbFreeze").Checked = true;
                    Ui.Find<CheckBox>(d, "cbBlank").Checked = true;
                    Ui.Press(d, "OK");
                });
                Menu("sourceToolStripMenuItem");
                // OK writes channel 2's values: video 3, freeze and blank. Mirror was already on
                // and stays on. The controller's setup picks up freeze and blank a little later.
                Assert.True(Ui.WaitFor(() => rig.Unit["BLANK:2"] == "2,1"));
                Assert.Equal("2,3", rig.Unit["WND-SRC:2"]);
                Assert.Equal("2,1", rig.Unit["FREEZE:2"]);
                Assert.Equal("2,1", rig.Unit["MIRROR-H:2"]);
                Assert.True(Ui.WaitFor(() => controller.GetSetup().Windows[1].Freeze && controller.GetSetup().Windows[1].Blank));
                // Once the view has it, the blanked window is gone: a click there selects nothing.
                Ui.WaitFor(() => false, 2500);
                Ui.Drag(view, Centre(1), Centre(1));
                Assert.NotEqual(1, view.getPanelIndex());

                Ui.Expect<EffectsDlg>(d =>
                {
                    // Channel 4 shows the fade set before connecting. Adding a border sends BORDER
                    // and keeps FADE on.
                    Ui.Find<NumericUpDown>(d, "nudChannel").Value = 4;
                    Assert.True(Ui.Find<CheckBox>(d, "cbFade").Checked);
                    Ui.Find<CheckBox>(d, "cbBorder").Checked = true;
                    Ui.Press(d, "OK");
                });
                Menu("effectsToolStripMenuItem");
                Assert.True(Ui.WaitFor(() => rig.Unit["BORDER:4"] == "4,1"));
                Assert.Equal("4,1", rig.Unit["FADE:4"]);

                // Shown without a connection, the dialog's OK only closes it.
                Ui.Answer<SourceDlg>("OK");
                // A SourceDlg built fresh with no connection still returns OK.
                Assert.Equal(DialogResult.OK, new SourceDlg().ShowDialog());
            }
        }

        [Fact]
        public void OverscanAndSetupMemories()
        {
            using (Rig rig = new Rig("PIP-4"))
            {
                // Overscan starts on, so the setup menu offers to turn it off once it has opened
                // and refreshed.
                rig.Tell("#OVERSCAN 1");
                Start();
                Connect(rig);
                ToolStripMenuItem overscan = Ui.Field<ToolStripMenuItem>(main, "overScanToolStripMenuItem");
                Menu("setupToolStripMenuItem");
                Assert.Equal("Turn Overscan Off", overscan.Text);
                overscan.PerformClick();
                Assert.True(Ui.WaitFor(() => rig.Unit["OVERSCAN"] == "0" && controller.GetSetup().OverScanMode == 0));
                Menu("setupToolStripMenuItem");
                Assert.Equal("Turn Overscan On", overscan.Text);

                // Memory 3 stores the unit's starting layout. Recalling it after Full brings
                // window 0 back to 960x540.
                Ui.Expect<KListDlg>(d => Choose(d, 2));
                Menu("storeToolStripMenuItem");
                Menu("fullToolStripMenuItem");
                Assert.True(Ui.WaitFor(() => Window(0) == FullOutput));
                Ui.Expect<KListDlg>(d => Choose(d, 2));
                Menu("recallToolStripMenuItem");
                Assert.True(Ui.WaitFor(() => Window(0) == new Rectangle(0, 0, 960, 540)));

                Ui.Expect<KListDlg>(d => Choose(d, 2));
                Menu("eraseToolStripMenuItem");
                Menu("fullToolStripMenuItem");
                Assert.True(Ui.WaitFor(() => Window(0) == FullOutput));
                Ui.Expect<KListDlg>(d => Choose(d, 2));
                Menu("recallToolStripMenuItem");
                // Memory 3 was erased, so recalling it leaves window 0 full even after 4.5 s.
                Ui.WaitFor(() => false, 4500);
                Assert.Equal(FullOutput, Window(0));
                // The unit received store, recall, erase and recall for memory 3, in that order.
                Assert.Equal(new[] { "#PRST-STO 3", "#PRST-RCL 3", "#PRST-DEL 3", "#PRST-RCL 3" }, rig.Unit.Received().Where(r => r.StartsWith("#PRST")));
            }
        }

        [Fact]
        public void DeviceDetailsShowsAndSavesTheName()
        {
            using (Rig rig = new Rig("PIP-4"))
            {
                Start();
                Connect(rig);
                Ui.Expect<DeviceDetails>(d =>
                {
                    KEdit[] edits = Ui.All<KEdit>(d).ToArray();
                    // The details dialog lists the unit's name, model, version, serial, IP
                    // address, mask, gateway and MAC, in that order.
                    Assert.Equal(new[] { "Room-1", "PIP-4", "1.12.0034", "11403012345678", "192.168.001.039", "255.255.000.000", "192.168.000.001", "00-1D-56-01-23-45" },
                        edits.Select(e => e.EditText));
                    Ui.Type(edits[0], "Stage-5");
                    Ui.Press(d, "OK");
                });
                Menu("detailsToolStripMenuItem");
                Assert.True(Ui.WaitFor(() => rig.Unit["NAME"] == "Stage-5"));
            }
        }

        private static void UploadIn(FirmwareUpdate update, string file)
        {
            // Works the upload panel inside the FirmwareUpdate dialog: the file is chosen before
            // browsing and the confirm answer is queued before upload.
            kUpdateControl control = Ui.Field<kUpdateControl>(update, "kUpdateControl1");
            Ui.ChooseFile(file);
            Ui.Click(Ui.Field<KButton>(control, "btn_browse"));
            Ui.Answer<ConfirmDialog>("OK");
            Ui.Click(Ui.Field<KButton>(control, "btn_upload"));
        }

        [Fact]
        public void FirmwareUpgradeUploadsThenRestartsAndReportsAFailure()
        {
            using (Rig rig = new Rig("PIP-4"))
            {
                Start();
                Connect(rig);
                string folder = Path.Combine(Path.GetTempPath(), "pip4fw-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(folder);
                string small = Path.Combine(folder, "fw_PIP_4.kfw"), large = Path.Combine(folder, "fw_PIP_4_full.kfw");
                File.WriteAllBytes(small, new byte[600]);
                File.WriteAllBytes(large, new byte[1500000]);

                Ui.Expect<FirmwareUpdate>(f => UploadIn(f, small));
                Ui.Answer<RestartUnit>("OK");
                Menu("firmwareUpgradeToolStripMenuItem");
                Assert.True(Ui.WaitFor(() => rig.Unit.Received().Last() == "#RESET"));
                // 600 bytes in pieces of 150 make 4 PACKET commands, and #RESET comes last.
                Assert.Equal(4, rig.Unit.Received().Count(r => r.StartsWith("PACKET")));

                // The unit stops as soon as the first packet of the next file has come.
                new Thread(delegate ()
                {
                    // Reverse and TakeWhile look only at commands after the last #RESET. The
                    // thread therefore stops the unit at the first packet of the large file, not
                    // at the packets already sent.
                    while (!rig.Unit.Received().Reverse().TakeWhile(r => r != "#RESET").Any(r => r.StartsWith("PACKET")))
                        Thread.Sleep(1);
                    rig.Unit.Stop();
                }).Start();
                Ui.Expect<FirmwareUpdate>(f => UploadIn(f, large));
                Ui.Expect<ErrorDialog>(e =>
                {
                    Assert.Contains(Ui.All<Label>(e), l => l.Text == "Error Sending Firmware Upgrade.");
                    Ui.Press(e, "OK");
                });
                Menu("firmwareUpgradeToolStripMenuItem");
                // The upgrade dialog, the error and every queued answer have been used up.
                Assert.False(Ui.Pending);
            }
        }

        [Fact]
        public void OpeningASetupWhileConnectedSendsItsLayout()
        {
            // Each window starts at x 100, 200, 300 or 400 and y 100, and is 200x150. Active
            // window 2 is the third.
            DeviceSetup setup = new DeviceSetup(4);
            setup.OutputResolution = new Size(1920, 1080);
            setup.ActiveWindow = 2;
            for (int i = 0; i < 4; i++)
            {
                setup.Windows[i].Position = new Point(100 * (i + 1), 100);
                setup.Windows[i].Size = new Size(200, 150);
            }
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pip4");
            DeviceSetup.CreateXml(file, setup);
            using (Rig rig = new Rig("PIP-4"))
            {
                Start();
                Connect(rig);
                Ui.ChooseFile(file);
                Menu("openProjectToolStripMenuItem");
                // Opening the setup while connected sends it. Active window index 2 arrives as 3,
                // window 1 as 1,100,100,300,250 and window 4 as 4,400,100,600,250.
                Assert.True(Ui.WaitFor(() => rig.Unit["ACTIVE-WND"] == "3"));
                Assert.Equal("1,100,100,300,250", rig.Unit["WND-COORD:1"]);
                Assert.Equal("4,400,100,600,250", rig.Unit["WND-COORD:4"]);
            }
        }
    }
}
