/*
 * Runs the PIP4 Controller main form with no unit connected and checks its panel view. PIP4Test
 * starts the form and takes its WindowManager and DeviceController from private fields. The tests
 * then compare the view's panel rectangles with the controller's setup. Mouse drags are given in
 * view pixels, while the setup keeps output coordinates, so the helpers scale between the two
 * through the setup's OutputResolution. Offline that output is 180x120, split into four 45-wide
 * panels.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using KMain;
using KMain.KControls;
using Microsoft.Win32;
using PIP4;
using WindowsManager;
using Xunit;

namespace Tests
{
    /// <summary>PIP4 Controller as Program starts it, and the helpers that work it.</summary>
    public abstract class PIP4Test : UiTest
    {
        protected PIPMain main;
        protected WindowManager view;
        protected DeviceController controller;

        protected void Start()
        {
            main = new PIPMain();
            main.Show();
            // The view and controller are private fields of the form, read by name once Start has
            // shown it.
            view = Ui.Field<WindowManager>(main, "windowManager1");
            controller = Ui.Field<DeviceController>(main, "deviceController");
        }

        public override void Dispose()
        {
            if (main != null)
                main.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Clicks a menu or toolbar item by its field name, exactly as a user would.
        /// </summary>
        protected void Menu(string item)
        {
            Ui.Field<ToolStripItem>(main, item).PerformClick();
        }

        /// <summary>
        /// A panel's rectangle in output coordinates, built from the view's location and size for
        /// that index.
        /// </summary>
        protected Rectangle Window(int i)
        {
            return new Rectangle(view.getWindowsLocation(i), view.getWindowsSize(i));
        }

        /// <summary>The centre of a window, in the view's pixels.</summary>
        protected Point Centre(int i)
        {
            Rectangle r = Window(i);
            return Pixel(new Point(r.X + r.Width / 2, r.Y + r.Height / 2));
        }

        /// <summary>The view's pixel over a point of the output.</summary>
        protected Point Pixel(Point p)
        {
            Size output = controller.GetSetup().OutputResolution;
            // Scales each axis by view size over output size. For example, in a 360x240 view with
            // output 180x120, the output point (90, 60) becomes pixel (180, 120).
            return new Point(p.X * view.ClientSize.Width / output.Width, p.Y * view.ClientSize.Height / output.Height);
        }
    }

    /// <summary>PIP4 Controller with no unit connected.</summary>
    public class PIP4Tests : PIP4Test
    {
        [Fact]
        public void StartsOfflineWithFourPanelsSplittingTheOutput()
        {
            Ui.Expect<SplashScreen>(s => Assert.Contains(Ui.All<Label>(s), l => l.Text.Contains("PIP4 Controller")));
            Start();
            Assert.Equal("PIP4 Controller", main.Text);
            Assert.Equal("Status: Offline.", Ui.Field<Label>(main, "lblStatus").Text);
            Assert.Equal(new[] { new Rectangle(0, 0, 45, 120), new Rectangle(45, 0, 45, 120), new Rectangle(90, 0, 45, 120), new Rectangle(135, 0, 45, 120) },
                Enumerable.Range(0, 4).Select(Window));
            // After Start, the .pip4 extension is mapped to pip4file under the current user's
            // classes, and its open command ends in PIP4.exe %1.
            using (RegistryKey pip4 = Registry.CurrentUser.OpenSubKey(@"Software\Classes\.pip4"))
            using (RegistryKey open = Registry.CurrentUser.OpenSubKey(@"Software\Classes\pip4file\shell\open\command"))
            {
                Assert.Equal("pip4file", pip4.GetValue(""));
                Assert.EndsWith("PIP4.exe %1", (string)open.GetValue(""));
            }
        }

        [Fact]
        public void ClickSelectsAndDragMovesAndSizesAPanel()
        {
            Start();
            Point centre = Centre(2);
            // A drag that starts and ends on the same pixel acts as a click. It selects panel 2 in
            // the view and in the setup's ActiveWindow.
            Ui.Drag(view, centre, centre);
            Assert.Equal(2, view.getPanelIndex());
            Assert.Equal(2, controller.GetSetup().ActiveWindow);

            // Near its bottom right corner a drag sizes the panel, elsewhere it moves it; the
            // view's pixels are turned into the output's 180x120.
            Rectangle w = Window(1);
            // Panel 1 ends at output (90, 120). Stepping 2 pixels in from that corner keeps the
            // press inside the resize zone.
            Point corner = new Point(w.Right * view.ClientSize.Width / 180 - 2, w.Bottom * view.ClientSize.Height / 120 - 2);
            Point to = new Point(corner.X + view.ClientSize.Width / 6, corner.Y - view.ClientSize.Height / 2);
            Ui.Drag(view, corner, to);
            // A sixth of the view's width is 30 output units, so the width grows from 45 to about
            // 75. Integer scaling allows 74 to 76. Half the height is 60 units, so the height
            // drops from 120 to about 60.
            Size size = new Size(45 + Output(to).X - Output(corner).X, 120 + Output(to).Y - Output(corner).Y);
            Assert.InRange(size.Width, 74, 76);
            Assert.Equal(size, view.getWindowsSize(1));
            Assert.Equal(size, controller.GetSetup().Windows[1].Size);
            Assert.Equal(1, controller.GetSetup().ActiveWindow);

            Point from = Centre(1);
            to = new Point(from.X - view.ClientSize.Width / 4, from.Y + view.ClientSize.Height / 5);
            Ui.Drag(view, from, to);
            // A quarter of the width is 45 units left, which takes x from 45 to 0; Math.Max caps
            // it at 0. A fifth of the height is 24 units down, with 23 to 25 allowed for rounding.
            // The size set by the resize must stay the same.
            Point location = new Point(Math.Max(0, 45 + Output(to).X - Output(from).X), Output(to).Y - Output(from).Y);
            Assert.InRange(location.Y, 23, 25);
            Assert.Equal(location, view.getWindowsLocation(1));
            Assert.Equal(location, controller.GetSetup().Windows[1].Position);
            Assert.Equal(size, view.getWindowsSize(1));
        }

        private Point Output(Point p)
        {
            // The inverse of Pixel for this 180x120 output. It truncates, so a round trip can lose
            // up to one unit.
            return new Point(p.X * 180 / view.ClientSize.Width, p.Y * 120 / view.ClientSize.Height);
        }

        [Fact]
        public void QuadFullAndZoom()
        {
            Start();
            Menu("quadToolStripMenuItem");
            // Quad gives four 90x60 quadrants in reading order.
            Assert.Equal(new[] { new Rectangle(0, 0, 90, 60), new Rectangle(90, 0, 90, 60), new Rectangle(0, 60, 90, 60), new Rectangle(90, 60, 90, 60) },
                Enumerable.Range(0, 4).Select(Window));
            Ui.Drag(view, Centre(3), Centre(3));
            // Full gives only the selected panel 3 the whole output; panel 0 keeps its quadrant.
            Menu("kToolStripButtonFull");
            Assert.Equal(new Rectangle(0, 0, 180, 120), Window(3));
            Assert.Equal(new Rectangle(0, 0, 90, 60), Window(0));

            Menu("zoomToolStripMenuItem");
            Assert.True(view.IsZoomed());
            Assert.True(controller.GetSetup().ShowZoomPanel);
            Point inZoom = new Point(10, 10);
            // The drag starts at pixel (10, 10), inside the zoom panel. It moves a quarter of the
            // view, which is (45, 30) in output units, and that becomes the zoom location. The
            // full panel underneath does not move.
            Ui.Drag(view, inZoom, new Point(10 + view.ClientSize.Width / 4, 10 + view.ClientSize.Height / 4));
            Assert.Equal(new Point(45, 30), view.GetZoomLocation());
            Assert.Equal(new Point(45, 30), controller.GetSetup().ZoomLocation);
            Assert.Equal(new Rectangle(0, 0, 180, 120), Window(3));
        }

        [Fact]
        public void SaveThenOpenBringsTheLayoutBack()
        {
            string folder = Path.Combine(Path.GetTempPath(), "pip4-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "layout.pip4");
            Start();
            Menu("kToolStripButtonQuad");
            Ui.Drag(view, Centre(2), Centre(2));
            Ui.ChooseFile(file);
            Menu("kToolStripButtonSave");
            // The saved file is XML with an ActiveWindow element, here holding the selected panel
            // 2.
            Assert.Contains("<ActiveWindow>2</ActiveWindow>", File.ReadAllText(file));

            // The layout and selection are changed before opening, so the open is seen to bring
            // back both the quad and panel 2.
            Menu("fullToolStripMenuItem");
            Ui.Drag(view, Centre(0), Centre(0));
            Ui.ChooseFile(file);
            Menu("openProjectToolStripMenuItem");
            Assert.Equal(new[] { new Rectangle(0, 0, 90, 60), new Rectangle(90, 0, 90, 60), new Rectangle(0, 60, 90, 60), new Rectangle(90, 60, 90, 60) },
                Enumerable.Range(0, 4).Select(Window));
            Assert.Equal(2, view.getPanelIndex());

            File.WriteAllText(file, "not a setup");
            Ui.ChooseFile(file);
            Ui.Expect<MessageDialog>(m =>
            {
                // The fixed text is 35 characters long. Requiring more than 40 proves that some
                // detail follows it.
                Assert.Contains(Ui.All<Label>(m), l => l.Text.StartsWith("Failed on opening setup from file. ") && l.Text.Length > 40);
                Ui.Press(m, "OK");
            });
            Menu("kToolStripButtonOpen");
            // A failed open leaves the current selection as it was.
            Assert.Equal(2, view.getPanelIndex());
        }

        [Fact]
        public void AboutAndExit()
        {
            Start();
            Ui.Expect<About>(a =>
            {
                string text = Ui.All<Label>(a).First().Text;
                Assert.Contains("PIP4 Controller", text);
                Assert.Contains("Version " + Application.ProductVersion, text);
                Assert.Matches(@"Release date \d\d/\d\d/20\d\d", text);
                Ui.Press(a, "OK");
            });
            Menu("aboutToolStripMenuItem");

            // Exit ends the message loop of its thread, so a thread of its own runs the program as
            // Main does; without Application.Run its quit message would end this thread's next dialog.
            bool closed = false;
            Thread other = new Thread(delegate ()
            {
                PIPMain program = new PIPMain();
                program.Shown += delegate { Ui.Field<ToolStripItem>(program, "exitToolStripMenuItem").PerformClick(); };
                // Application.Run returns only once the form has closed, so closed records its
                // state at that point. Join with a 10 s limit guards against a hang.
                Application.Run(program);
                closed = !program.Visible;
            });
            other.Start();
            Assert.True(other.Join(10000));
            Assert.True(closed);
        }
    }
}
