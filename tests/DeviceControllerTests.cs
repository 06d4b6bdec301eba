using System.Drawing;
using System.Linq;
using KComm.Connections;
using PIP4;
using WindowsManager;
using Xunit;

namespace Tests
{
    /// <summary>How DeviceController reads the unit's answers and what it sends.</summary>
    public class DeviceControllerTests : UiTest
    {
        private WindowManager view = new WindowManager();

        /// <summary>
        /// A null connection is allowed, which the first test relies on to check parsing alone.
        /// </summary>
        private DeviceController Controller(Connection connection)
        {
            view.Size = new Size(556, 382);
            DeviceController controller = new DeviceController(connection, ref view);
            controller.Init();
            return controller;
        }

        [Fact]
        public void RepliesFillTheModelAndBadOnesAreDropped()
        {
            DeviceController controller = Controller(null);
            DeviceSetup setup = controller.GetSetup();
            // Window 0 describes the whole output, so its last two numbers become
            // OutputResolution: 1920x1080.
            controller.p3k_dataReceived("0,0,0,1920,1080".Split(','), "WIN_COORD", 1);
            // Window 2 is Windows[1]. The numbers are two corners, so 10,20 to 70,60 gives the
            // rectangle 10,20 sized 60x40.
            controller.p3k_dataReceived("2,10,20,70,60".Split(','), "WIN_COORD", 1);
            // A value that is not a number drops the whole answer, so Windows[2] keeps its default
            // 45x120 size.
            controller.p3k_dataReceived("3,x,20,70,60".Split(','), "WIN_COORD", 1);
            // Window 9 does not exist, and "4,1,1" below has too few values. Both are dropped, so
            // Windows[3] stays at 135,0 with size 45x120.
            controller.p3k_dataReceived("9,0,0,10,10".Split(','), "WIN_COORD", 1);
            controller.p3k_dataReceived("4,1,1".Split(','), "WIN_COORD", 1);
            controller.p3k_dataReceived(new[] { "3", "1" }, "FREEZE", 1);
            controller.p3k_dataReceived(new[] { "4", "1" }, "BLANK", 1);
            // Window 4 showing source 2 is stored as Input 1 on Windows[3]: input numbers are kept
            // one lower.
            controller.p3k_dataReceived(new[] { "4", "2" }, "WINDOW_SOURCE", 1);
            controller.p3k_dataReceived(new[] { "3" }, "ACTIVE_WINDOW", 1);
            // An error answer is ignored, so ActiveWindow stays 2, which is window 3 stored one
            // lower.
            controller.p3k_dataReceived(new[] { "ERR 002" }, "ACTIVE_WINDOW", 1);
            controller.p3k_dataReceived(new[] { "1" }, "OVERSCAN", 1);
            controller.p3k_dataReceived(new[] { "1", "5", "6" }, "ZOOM", 1);
            // ZOOM with no place keeps the earlier location 5,6 while the panel stays shown.
            controller.p3k_dataReceived(new[] { "1" }, "ZOOM", 1);

            Assert.Equal(new Size(1920, 1080), setup.OutputResolution);
            Assert.Equal(new Rectangle(10, 20, 60, 40), new Rectangle(setup.Windows[1].Position, setup.Windows[1].Size));
            Assert.Equal(new Rectangle(135, 0, 45, 120), new Rectangle(setup.Windows[3].Position, setup.Windows[3].Size));
            Assert.Equal(new Size(45, 120), setup.Windows[2].Size);
            Assert.True(setup.Windows[2].Freeze);
            Assert.True(setup.Windows[3].Blank);
            Assert.Equal(1, setup.Windows[3].Input);
            Assert.Equal(-1, setup.GetWindowForInput(5));
            Assert.Equal(2, setup.ActiveWindow);
            Assert.Equal(1, setup.OverScanMode);
            Assert.True(setup.ShowZoomPanel);
            Assert.Equal(new Point(5, 6), setup.ZoomLocation);
            controller.p3k_dataReceived(new[] { "0" }, "ZOOM", 1);
            Assert.False(setup.ShowZoomPanel);
        }

        [Fact]
        public void RefreshAsksForTheLayoutAndUpdateSendsIt()
        {
            using (Rig rig = new Rig("PIP-4"))
            {
                Connection connection = rig.Open();
                DeviceController controller = Controller(connection);
                // ActiveWindow 2 is window 3 on the wire. So RefreshView asks window 3 a second
                // time at the end of the list, and UpdateView later sends ACTIVE-WND 3.
                controller.GetSetup().ActiveWindow = 2;
                controller.RefreshView();
                string[] asked = { "#ACTIVE-WND?", "#OVERSCAN?", "#WND-COORD? 0",
                    "#WND-COORD? 1", "#FREEZE? 1", "#BLANK? 1", "#WND-COORD? 2", "#FREEZE? 2", "#BLANK? 2",
                    "#WND-COORD? 3", "#FREEZE? 3", "#BLANK? 3", "#WND-COORD? 4", "#FREEZE? 4", "#BLANK? 4",
                    "#WND-COORD? 3", "#FREEZE? 3", "#BLANK? 3", "#ZOOM?" };
                Assert.True(Ui.WaitFor(() => rig.Unit.Received().Length == asked.Length));
                Assert.Equal(asked, rig.Unit.Received());

                controller.GetSetup().ShowZoomPanel = true;
                controller.GetSetup().ZoomLocation = new Point(7, 8);
                controller.UpdateView();
                Assert.True(Ui.WaitFor(() => rig.Unit.Received().Length == asked.Length + 6));
                // UpdateView sends each window's corners, then the zoom state with its place, then
                // the active window number one higher than stored.
                Assert.Equal(new[] { "#WND-COORD 1,0,0,45,120", "#WND-COORD 2,45,0,90,120", "#WND-COORD 3,90,0,135,120", "#WND-COORD 4,135,0,180,120", "#ZOOM 1,7,8", "#ACTIVE-WND 3" },
                    rig.Unit.Received().Skip(asked.Length));
                connection.Disconnect();
            }
        }

        [Fact]
        public void TakeModeHoldsEverySendButUpdate()
        {
            using (Rig rig = new Rig("PIP-4"))
            {
                Connection connection = rig.Open();
                DeviceController controller = Controller(connection);
                // Take mode is set before any call, so every send below should be held back until
                // UpdateView.
                controller.isInTakeMode = true;
                controller.RefreshView();
                controller.StoreSetup(1);
                controller.RecallSetup(1);
                controller.EraseSetup(1);
                controller.SetOverscanMode(1);
                controller.quadWindow();
                Ui.Drag(view, new Point(10, 10), new Point(60, 60));
                // This is a fixed 300 ms pause that lets any held-back send show up in the log
                // before the Empty check.
                Ui.WaitFor(() => false, 300);
                Assert.Empty(rig.Unit.Received());
                // Quad laid the view out 2x2 and the drag moved the first window: the model has both.
                Point moved = view.getWindowsLocation(0);
                Assert.NotEqual(Point.Empty, moved);
                Assert.Equal(moved, controller.GetSetup().Windows[0].Position);
                // Quad gives each window half of the 180x120 view, which is 90x60.
                Assert.Equal(new Size(90, 60), controller.GetSetup().Windows[0].Size);

                controller.UpdateView();
                Assert.True(Ui.WaitFor(() => rig.Unit.Received().Length == 6));
                // Window 1 is sent at its dragged place, with the far corner 90 and 60 further on.
                Assert.Equal("#WND-COORD 1," + moved.X + "," + moved.Y + "," + (moved.X + 90) + "," + (moved.Y + 60), rig.Unit.Received()[0]);
                // Window 4 keeps the quad place at the lower right: 90,60 to 180,120.
                Assert.Equal("#WND-COORD 4,90,60,180,120", rig.Unit.Received()[3]);
                connection.Disconnect();
            }
        }
    }
}
