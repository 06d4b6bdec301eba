/*
 * Keeps every panel and the zoom rectangle in output pixels and converts them to control pixels
 * only to paint and hit-test, through ScaleTo, ToControl and ToOutput. The public setters change
 * state and call Invalidate, and OnPaint redraws everything from that state. The mouse handlers
 * share drag, dragStart, dragOrigin and dragged. OnMouseDown sets them, OnMouseMove applies them
 * to the rectangle, and OnMouseUp clears them and picks the event to raise. Until setOutputSize is
 * called, the output is 100 by 100.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace WindowsManager
{
    /// <summary>
    /// Draws a unit's output, scaled to the control, and one coloured panel for each of its
    /// windows, kept in output coordinates. A click selects a panel (ChannelChanged); dragging
    /// a panel moves it and dragging near its right or bottom edge sizes it (SettingsChanged).
    /// The zoom panel marks the part of the output that is zoomed; it is dragged the same way
    /// (ZoomChanged), and showing or hiding it raises ZoomChanged too.
    /// </summary>
    public class WindowManager : UserControl
    {
        public delegate void ChannelChangedHandler();
        public delegate void SettingsChangedHandler();
        public delegate void ZoomChangedHandler();

        public event ChannelChangedHandler ChannelChanged;
        public event SettingsChangedHandler SettingsChanged;
        public event ZoomChangedHandler ZoomChanged;

        public bool FullyOrdered { get; set; }
        public bool Maximizable { get; set; }
        public int MaxNumOfPanels { get; set; }
        public bool Ordered { get; set; }
        public bool Resizable { get; set; }
        public string TimeOutFirstText { get; set; }
        public string TimeOutLastText { get; set; }
        public int TimeOutTimes { get; set; }
        public bool ZoomMode { get; set; }

        /// <summary>
        /// Visible false drops a panel from both painting and hit-testing through TopDown. Frozen
        /// only adds a hatch and a word to the label.
        /// </summary>
        private class Panel
        {
            public Rectangle Bounds;
            public Color Color;
            public bool Visible = true;
            public bool Frozen;
        }

        private enum Drag { None, Move, Resize, Zoom }

        /// <summary>How near its right or bottom edge, in control pixels, a drag sizes a panel.</summary>
        private const int EDGE = 8;
        /// <summary>
        /// Panel n gets colors[n % 4], so the fifth panel repeats the first colour.
        /// </summary>
        private static readonly Color[] colors = { Color.SteelBlue, Color.SeaGreen, Color.Peru, Color.MediumPurple };

        private readonly List<Panel> panels = new List<Panel>();
        /// <summary>
        /// Starting at 100 by 100, and rejecting sizes of zero or less, keeps the divisions in
        /// ScaleTo and ToOutput from ever dividing by zero.
        /// </summary>
        private Size output = new Size(100, 100);
        /// <summary>
        /// The index into panels. It starts at 0, and TopDown checks it against the count before
        /// using it.
        /// </summary>
        private int selected;
        private string title = "";
        private bool hasZoomPanel;
        /// <summary>
        /// It can only become true while hasZoomPanel is true.
        /// </summary>
        private bool zoomShown;
        private Rectangle zoom;
        private Drag drag = Drag.None;
        /// <summary>
        /// The mouse position at the press, in output pixels.
        /// </summary>
        private Point dragStart;
        /// <summary>
        /// The rectangle as it was at the press. Each move recomputes from it, not from the last
        /// move, so rounding does not build up.
        /// </summary>
        private Rectangle dragOrigin;
        /// <summary>
        /// Set once the pointer has moved by at least one output pixel. A plain click leaves it
        /// false, so no SettingsChanged or ZoomChanged is raised.
        /// </summary>
        private bool dragged;

        public WindowManager()
        {
            // Drags repaint the whole control on every move. ResizeRedraw repaints on resize,
            // because the scale changes with the control's size.
            DoubleBuffered = true;
            ResizeRedraw = true;
        }

        public Color BackgroundColor
        {
            get { return BackColor; }
            set { BackColor = value; }
        }

        /// <summary>Sets the output's size; the panels and the zoom keep their share of it.</summary>
        public void setOutputSize(int width, int height)
        {
            if (width <= 0 || height <= 0)
                return;
            Size size = new Size(width, height);
            // ScaleTo divides by the old output, so this must run before output is replaced. Going
            // from 100x100 to 200x50, a panel at (10,10) sized 50x50 becomes (20,5) sized 100x25.
            foreach (Panel panel in panels)
                panel.Bounds = ScaleTo(panel.Bounds, size);
            zoom = ScaleTo(zoom, size);
            output = new Size(width, height);
            Invalidate();
        }

        /// <summary>A rectangle of the output, in a space of the given size.</summary>
        private Rectangle ScaleTo(Rectangle r, Size size)
        {
            // Each edge is scaled on its own with integer division, which drops the fraction. With
            // an output 1920 wide and a control 300 wide, edge 1000 maps to 156, so neighbouring
            // panels stay joined but can differ in width by a pixel.
            return Rectangle.FromLTRB(r.Left * size.Width / output.Width, r.Top * size.Height / output.Height,
                r.Right * size.Width / output.Width, r.Bottom * size.Height / output.Height);
        }

        /// <summary>Adds a panel in its own colour, which turns lighter while it is the selected one.</summary>
        public void addPanelChangingColor()
        {
            Panel panel = new Panel();
            // A new panel has empty Bounds until a layout or setWindowSize gives it a size.
            panel.Color = colors[panels.Count % colors.Length];
            panels.Add(panel);
            Invalidate();
        }

        /// <summary>Lays the first n panels side by side, each the output's full height.</summary>
        public void splitWindows(int n)
        {
            // Panels past n keep their bounds, and n of 0 changes nothing. With a width of 1000
            // and n of 3, the edges fall at 0, 333, 666 and 1000, so the strips are 333, 333 and
            // 334 wide with no gaps.
            for (int i = 0; i < n && i < panels.Count; i++)
                panels[i].Bounds = Rectangle.FromLTRB(i * output.Width / n, 0, (i + 1) * output.Width / n, output.Height);
            Invalidate();
        }

        /// <summary>Lays the first four panels out 2x2.</summary>
        public void quad()
        {
            // Panel 0 goes top left, 1 top right, 2 bottom left and 3 bottom right. With odd sizes
            // the halves round down, so a width of 1921 gives two panels 960 wide.
            int w = output.Width / 2, h = output.Height / 2;
            for (int i = 0; i < 4 && i < panels.Count; i++)
                panels[i].Bounds = new Rectangle(i % 2 * w, i / 2 * h, w, h);
            Invalidate();
        }

        /// <summary>The selected panel fills the output.</summary>
        public void full()
        {
            // Throws when selected is not a valid index, as when there are no panels.
            panels[selected].Bounds = new Rectangle(Point.Empty, output);
            Invalidate();
        }

        /// <summary>Adds the zoom panel, a quarter of the output, hidden.</summary>
        public void addZoomPanel()
        {
            hasZoomPanel = true;
            // Calling this again puts the zoom back in the top-left quarter. ShowZoomPanel is what
            // makes it visible.
            zoom = new Rectangle(0, 0, output.Width / 2, output.Height / 2);
        }

        public void setTitle(string text)
        {
            title = text;
            Invalidate();
        }

        public Size getWindowsSize(int i)
        {
            return panels[i].Bounds.Size;
        }

        public Point getWindowsLocation(int i)
        {
            return panels[i].Bounds.Location;
        }

        public void setWindowSize(int i, int width, int height)
        {
            // Panel is a class, so this changes the stored rectangle in place. The values are in
            // output pixels and are not clamped.
            panels[i].Bounds.Size = new Size(width, height);
            Invalidate();
        }

        public void setWindowLocation(int i, int x, int y)
        {
            panels[i].Bounds.Location = new Point(x, y);
            Invalidate();
        }

        public void setPanelIndex(int i)
        {
            // Not checked against the panel count, and raises no ChannelChanged.
            selected = i;
            Invalidate();
        }

        public int getPanelIndex()
        {
            return selected;
        }

        public void freezeWindow(int i, bool freeze)
        {
            panels[i].Frozen = freeze;
            Invalidate();
        }

        public void setPanelVisible(int i, bool visible)
        {
            panels[i].Visible = visible;
            Invalidate();
        }

        public void ShowZoomPanel(bool show)
        {
            // Raises nothing when there is no zoom panel or the state is unchanged.
            if (!hasZoomPanel || zoomShown == show)
                return;
            zoomShown = show;
            Invalidate();
            if (ZoomChanged != null)
                ZoomChanged();
        }

        /// <summary>Shows the zoom panel where it is, as a loaded setup has it; raises no event.</summary>
        public void ShowEnlargedZoomPanel()
        {
            // Stays hidden if addZoomPanel was never called.
            zoomShown = hasZoomPanel;
            Invalidate();
        }

        public void SetZoomLocation(int x, int y)
        {
            // Not clamped to the output here; the next drag of the zoom clamps it.
            zoom.Location = new Point(x, y);
            Invalidate();
        }

        public Point GetZoomLocation()
        {
            return zoom.Location;
        }

        public bool IsZoomed()
        {
            return zoomShown;
        }

        private Rectangle ToControl(Rectangle r)
        {
            return ScaleTo(r, ClientSize);
        }

        private Point ToOutput(Point p)
        {
            // Max(1, ...) guards against a zero-sized control. Points outside the control map
            // outside the output; the drag code clamps afterwards.
            return new Point(p.X * output.Width / Math.Max(1, ClientSize.Width), p.Y * output.Height / Math.Max(1, ClientSize.Height));
        }

        /// <summary>The panels from the top one down: the selected one lies over the others.</summary>
        private List<int> TopDown()
        {
            // The selected panel comes first, then the others from the last added back to the
            // first, so later panels lie over earlier ones. With three panels and selected 0, the
            // order is 0, 2, 1.
            List<int> order = new List<int>();
            // An out-of-range selected is left out rather than indexed.
            if (selected < panels.Count)
                order.Add(selected);
            for (int i = panels.Count - 1; i >= 0; i--)
            {
                if (i != selected)
                    order.Add(i);
            }
            // Hidden panels are removed only after ordering.
            return order.FindAll(i => panels[i].Visible);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            List<int> order = TopDown();
            // Reversed so the bottom panel is painted first and the selected one last, on top.
            order.Reverse();
            foreach (int i in order)
            {
                Panel panel = panels[i];
                Rectangle r = ToControl(panel.Bounds);
                Color color = i == selected ? ControlPaint.Light(panel.Color) : panel.Color;
                using (SolidBrush brush = new SolidBrush(color))
                    g.FillRectangle(brush, r);
                if (panel.Frozen)
                {
                    // Semi-transparent white stripes over the fill mark a frozen panel.
                    using (HatchBrush hatch = new HatchBrush(HatchStyle.WideDownwardDiagonal, Color.FromArgb(90, Color.White), Color.Transparent))
                        g.FillRectangle(hatch, r);
                }
                using (Pen pen = new Pen(i == selected ? Color.White : Color.Black, i == selected ? 3 : 1))
                    g.DrawRectangle(pen, r.X, r.Y, r.Width - 1, r.Height - 1);
                // Labels count from 1, so index 0 shows "1".
                TextRenderer.DrawText(g, (i + 1) + (panel.Frozen ? " FROZEN" : ""), Font, r, Color.White,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
            if (zoomShown)
            {
                Rectangle r = ToControl(zoom);
                using (Pen pen = new Pen(Color.Yellow, 2))
                {
                    pen.DashStyle = DashStyle.Dash;
                    // Inset by one pixel so the 2-pixel dashed line stays inside the zoom area.
                    g.DrawRectangle(pen, r.X + 1, r.Y + 1, r.Width - 2, r.Height - 2);
                }
                TextRenderer.DrawText(g, "ZOOM", Font, new Point(r.X + 4, r.Y + 4), Color.Yellow);
            }
            if (title != "")
                TextRenderer.DrawText(g, title, Font, new Point(4, 4), Color.White);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Only the left button starts a drag.
            if (e.Button != MouseButtons.Left)
                return;
            dragStart = ToOutput(e.Location);
            dragged = false;
            // The zoom is tested first, so it takes presses over any panel beneath it.
            if (zoomShown && ToControl(zoom).Contains(e.Location))
            {
                drag = Drag.Zoom;
                dragOrigin = zoom;
                return;
            }
            // In top-down order the press goes to the uppermost visible panel. A press on empty
            // space keeps the selection and starts no drag.
            foreach (int i in TopDown())
            {
                Rectangle r = ToControl(panels[i].Bounds);
                if (!r.Contains(e.Location))
                    continue;
                selected = i;
                dragOrigin = panels[i].Bounds;
                // The edge band is measured in control pixels. On a panel drawn from x 0 to 100, a
                // press at x 92 or more resizes it.
                drag = e.X >= r.Right - EDGE || e.Y >= r.Bottom - EDGE ? Drag.Resize : Drag.Move;
                Invalidate();
                // Fires on every press on a panel, even the one already selected.
                if (ChannelChanged != null)
                    ChannelChanged();
                return;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (drag == Drag.None)
                return;
            Point p = ToOutput(e.Location);
            // Offsets in output pixels from the press point.
            int dx = p.X - dragStart.X, dy = p.Y - dragStart.Y;
            Rectangle r = dragOrigin;
            if (drag == Drag.Resize)
                r.Size = new Size(Math.Max(1, Math.Min(r.Width + dx, output.Width - r.X)), Math.Max(1, Math.Min(r.Height + dy, output.Height - r.Y)));
            else
                r.Location = new Point(Math.Max(0, Math.Min(r.X + dx, output.Width - r.Width)), Math.Max(0, Math.Min(r.Y + dy, output.Height - r.Height)));
            // A zoom drag always takes the move branch above, so the zoom can be moved but never
            // resized.
            if (drag == Drag.Zoom)
                zoom = r;
            else
                panels[selected].Bounds = r;
            dragged = dragged || dx != 0 || dy != 0;
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            Drag ended = drag;
            // drag is cleared before any event is raised, so handlers see no drag in progress.
            drag = Drag.None;
            if (!dragged)
                return;
            // A zoom drag raises only ZoomChanged; a panel drag raises only SettingsChanged.
            if (ended == Drag.Zoom && ZoomChanged != null)
                ZoomChanged();
            else if (ended != Drag.Zoom && SettingsChanged != null)
                SettingsChanged();
        }
    }
}
