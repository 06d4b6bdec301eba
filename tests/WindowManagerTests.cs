/*
 * Checks WindowManager as PIP4 uses it: panel positions and sizes kept in output pixels while the
 * view is scaled, click selection among overlapping panels and the zoom panel, and the DeviceSetup
 * XML round trip. View builds the shared fixture and counts ChannelChanged and ZoomChanged events
 * in the two fields, so each test checks the event counts its own clicks produced.
 */
using System;
using System.Drawing;
using System.IO;
using PIP4;
using WindowsManager;
using Xunit;

namespace Tests
{
    /// <summary>The view's rules that PIP4 rests on, and the setup file.</summary>
    public class WindowManagerTests
    {
        /// <summary>
        /// Each xUnit test gets a fresh class instance, so both counters start at zero for every
        /// test.
        /// </summary>
        private int channelChanges, zoomChanges;

        /// <summary>
        /// A 400×300 view with four panels split side by side, plus the zoom panel and the two
        /// event counters.
        /// </summary>
        private WindowManager View()
        {
            WindowManager view = new WindowManager();
            view.Size = new Size(400, 300);
            for (int i = 0; i < 4; i++)
                view.addPanelChangingColor();
            view.splitWindows(4);
            view.addZoomPanel();
            view.ChannelChanged += delegate { channelChanges++; };
            view.ZoomChanged += delegate { zoomChanges++; };
            return view;
        }

        [Fact]
        public void PanelsKeepOutputCoordinatesAtAnyScale()
        {
            WindowManager view = View();
            view.setOutputSize(1920, 1080);
            // Four columns over a 1920-wide output make each one 480 wide, so panel 1 starts at x
            // = 480 and spans the full 1080 height.
            Assert.Equal(new Point(480, 0), view.getWindowsLocation(1));
            Assert.Equal(new Size(480, 1080), view.getWindowsSize(1));
            // 40 of the view's 400 pixels are 192 of the output's 1920.
            Ui.Drag(view, new Point(150, 150), new Point(190, 150));
            // View x = 150 falls in the second 100-pixel column, so the press selects panel 1.
            Assert.Equal(1, view.getPanelIndex());
            // The scale is 1920 / 400 = 4.8, so the 40-pixel drag moves the panel 192 output
            // pixels: 480 + 192 = 672.
            Assert.Equal(new Point(672, 0), view.getWindowsLocation(1));
        }

        [Fact]
        public void ClickSelectsTheTopmostVisiblePanelAndTheZoomLiesOverAll()
        {
            WindowManager view = View();
            view.quad();
            view.setWindowLocation(3, 25, 25);
            Point overlap = new Point(160, 120);
            Ui.Drag(view, overlap, overlap);
            // Panel 3, moved over panel 0, still lies below it, so the press selects panel 0.
            Assert.Equal(0, view.getPanelIndex());
            view.setPanelIndex(3);
            Ui.Drag(view, overlap, overlap);
            // Once panel 3 is selected it takes the press at the same point, and once hidden it no
            // longer does.
            Assert.Equal(3, view.getPanelIndex());
            view.setPanelVisible(3, false);
            Ui.Drag(view, overlap, overlap);
            Assert.Equal(0, view.getPanelIndex());
            // These three selections raise exactly three channel changes.
            Assert.Equal(3, channelChanges);

            view.ShowZoomPanel(true);
            view.ShowZoomPanel(true);
            Ui.Drag(view, new Point(10, 10), new Point(50, 40));
            // The press at (10, 10) lands on the zoom panel rather than on panel 0, so panel 0
            // stays at the origin and no channel change fires.
            Assert.Equal(new Point(10, 10), view.GetZoomLocation());
            Assert.Equal(Point.Empty, view.getWindowsLocation(0));
            // Showing the zoom twice and then dragging it raise exactly two zoom changes.
            Assert.Equal(2, zoomChanges);
            Assert.Equal(3, channelChanges);
        }

        [Fact]
        public void SetupSurvivesTheXmlFileAndABadFileLeavesItAlone()
        {
            DeviceSetup setup = new DeviceSetup(4);
            setup.OutputResolution = new Size(1920, 1080);
            setup.ActiveWindow = 2;
            setup.ShowZoomPanel = true;
            setup.ZoomLocation = new Point(100, 50);
            setup.Windows[3].Position = new Point(960, 540);
            setup.Windows[3].Size = new Size(960, 540);
            setup.Windows[1].Freeze = true;
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pip4");
            Assert.Equal("OK", DeviceSetup.CreateXml(file, setup));

            // The instance is built without an input count; the four inputs come from the file.
            DeviceSetup read = new DeviceSetup();
            Assert.Equal("OK", DeviceSetup.ReadXml(file, ref read));
            Assert.Equal(setup.OutputResolution, read.OutputResolution);
            Assert.Equal(2, read.ActiveWindow);
            Assert.True(read.ShowZoomPanel);
            Assert.Equal(setup.ZoomLocation, read.ZoomLocation);
            Assert.Equal(new Rectangle(960, 540, 960, 540), new Rectangle(read.Windows[3].Position, read.Windows[3].Size));
            Assert.True(read.Windows[1].Freeze);
            Assert.Equal(4, read.Inputs.Count);

            // Truncated XML with a non-numeric ActiveWindow value.
            File.WriteAllText(file, "<DeviceSetup><ActiveWindow>x</ActiveWindow>");
            DeviceSetup kept = read;
            Assert.NotEqual("OK", DeviceSetup.ReadXml(file, ref read));
            // When reading fails, ReadXml returns something other than "OK" and leaves the ref
            // argument pointing to the same object.
            Assert.Same(kept, read);
        }
    }
}
