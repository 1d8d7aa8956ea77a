/*
 * A double-buffered control that plots up to three traces of integer values over a ten-by-ten
 * grid. It also draws level and optional X labels, a marker, a delta and up to fifteen text lines.
 * Callers set the ranges, store points with SetPoint or SetPointMax, and call Display, which only
 * invalidates; all drawing happens in OnPaint. Each trace is an array with one slot per X data
 * unit. DataToGridX and DataToGridY map data to pixels inside the grid rectangle, which OnResize
 * recomputes from the control size. Trace and marker visibility are read from Settings at each
 * paint.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DorvoNia
{
    /// <summary>
    /// A plot of up to three traces over a 10 by 10 grid, with a marker, a delta, text lines and
    /// legends. A point's index places it across the data X range; its value is in data Y units.
    /// A trace whose Settings.Trace is BLANK is not drawn.
    /// </summary>
    public class Grid : UserControl
    {
        private const int TRACES = 3;
        /// <summary>
        /// Marks a slot with no value. DrawTrace breaks the line there, and SetPointMax replaces it
        /// with the first value stored, because nothing is smaller.
        /// </summary>
        private const int EMPTY = int.MinValue;

        /// <summary>
        /// Pixel bounds of the grid. The defaults are replaced by OnResize whenever the control is
        /// sized.
        /// </summary>
        public int GridTop;
        public int GridBottom = 125;
        public int GridLeft;
        public int GridRight = 200;

        /// <summary>
        /// Data values at the grid edges. Y is inverted, so DataTop maps to GridTop.
        /// </summary>
        public double DataTop = -30;
        public double DataBottom = -120;
        public double DataLeft = 0;
        public double DataRight = 200;

        public string TopLegendStr = "";
        public string BottomLegendStr = "";
        public string LeftLegendStr = "";
        public bool DrawXLegend = false;
        public Color LegendColor = Color.Lime;
        public Color DrawColor = Color.Yellow;
        // Off where the three traces are not the spectrum's (Settings.Trace) but fixed series.
        public bool FollowTraceSettings = true;

        /// <summary>
        /// X labels come from this range once SetLegendRangeX has been called; otherwise the X data
        /// range is labelled.
        /// </summary>
        private double LegendLeft;
        private double LegendRight;
        private bool LegendRangeSet = false;

        private int[][] Values = new int[TRACES][];
        private Color[] TraceColors = { Color.Yellow, Color.Cyan, Color.Magenta };
        /// <summary>
        /// Text slots drawn at grid row i - 1. Slot 0 sits one row above the top line, slot 1 on
        /// it, and slots past 11 fall below the grid.
        /// </summary>
        private string[] GridString = new string[15];

        private bool MarkerSet = false;
        private uint MarkerX;
        private int MarkerY;
        private bool DeltaSet = false;
        private uint DeltaX;
        private int DeltaY;

        private Font LegendFont = new Font(FontFamily.GenericSansSerif, 10, FontStyle.Bold, GraphicsUnit.Point);

        public Grid(Control c)
        {
            DoubleBuffered = true;
            BackColor = Color.Black;
            Parent = c;
            for (int n = 0; n < TRACES; n++)
                InitializePoints(n);
        }

        public void SetGridRangeX(int left, int right)
        {
            GridLeft = left;
            GridRight = right;
        }

        public void SetGridRangeY(int top, int bottom)
        {
            GridTop = top;
            GridBottom = bottom;
        }

        /// <summary>
        /// A new X range holds one point a data unit, and clears the traces.
        /// </summary>
        public void SetDataRangeX(uint left, uint right)
        {
            // The traces are cleared only when the range actually changes, so repeating the same
            // range keeps the points.
            bool changed = DataLeft != left || DataRight != right;
            DataLeft = left;
            DataRight = right;
            if (changed)
                for (int n = 0; n < TRACES; n++)
                    InitializePoints(n);
        }

        public void SetDataRangeY(int top, int bottom)
        {
            DataTop = top;
            DataBottom = bottom;
        }

        public void SetLegendRangeX(double left, double right)
        {
            LegendLeft = left;
            LegendRight = right;
            LegendRangeSet = true;
        }

        public void InitializePoints(int trace)
        {
            // One slot per data unit. A range of 0 to 200 gives slots 0 to 199, and an empty or
            // inverted range gives a single slot.
            Values[trace] = new int[Math.Max((int)(DataRight - DataLeft), 1)];
            for (int i = 0; i < Values[trace].Length; i++)
                Values[trace][i] = EMPTY;
        }

        public int SetPoint(int trace, uint index, uint x, int y)
        {
            // The x argument is not used; the slot is chosen by index alone. An index past the end
            // is dropped, and the return value is 0 in every case.
            if (index < Values[trace].Length)
                Values[trace][index] = y;
            return 0;
        }

        /// <summary>
        /// Keeps the highest value seen at the index.
        /// </summary>
        public int SetPointMax(int trace, uint index, uint x, int y)
        {
            if (index < Values[trace].Length)
                Values[trace][index] = Math.Max(Values[trace][index], y);
            return 0;
        }

        /// <summary>
        /// Each call also sets a flag that makes the marker or delta eligible for drawing; Y is set
        /// separately.
        /// </summary>
        public void SetMarker(uint x) { MarkerX = x; MarkerSet = true; }
        public void SetMarkerY(int y) { MarkerY = y; }
        public void SetDelta(uint x) { DeltaX = x; DeltaSet = true; }
        public void SetDeltaY(int y) { DeltaY = y; }

        public void SetTextLine(int pos, string s)
        {
            GridString[pos] = s;
        }

        public void Display()
        {
            Invalidate();
        }

        private int DataToGridX(double x)
        {
            double range = DataRight - DataLeft;
            // X maps linearly from data units to pixels, clamped to the grid. With GridLeft 50,
            // GridRight 475 and data 0 to 200, x = 100 gives 425 * 100 / 200 + 50 = 262. A zero
            // range divides by 1 instead.
            int res = (int)((GridRight - GridLeft) * (x - DataLeft) / (range == 0 ? 1 : range) + GridLeft);
            return Math.Min(Math.Max(res, GridLeft), GridRight);
        }

        private int DataToGridY(double y)
        {
            double range = DataTop - DataBottom;
            // Larger values map higher on screen. With data -30 to -120 and grid 20 to 180, y =
            // -75 gives 160 * 45 / 90 + 20 = 100. Out-of-range values stick to the top or bottom
            // edge.
            int res = (int)((GridBottom - GridTop) * (DataTop - y) / (range == 0 ? 1 : range) + GridTop);
            return Math.Min(Math.Max(res, GridTop), GridBottom);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Margins are 10% at the top, bottom and left, and 5% at the right. The left margin
            // holds the level labels.
            GridTop = Height / 10;
            GridBottom = 9 * Height / 10;
            GridLeft = Width / 10;
            GridRight = 95 * Width / 100;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            Brush legend = new SolidBrush(LegendColor);
            StringFormat far = new StringFormat();
            far.Alignment = StringAlignment.Far;
            far.LineAlignment = StringAlignment.Center;
            StringFormat centre = new StringFormat();
            centre.Alignment = StringAlignment.Center;
            centre.LineAlignment = StringAlignment.Center;

            Pen gridPen = new Pen(Color.DarkGreen, 1);
            // Eleven lines run each way, j = 0 to 10. Each horizontal line is labelled with its
            // level, stepping down from DataTop by a tenth of the Y range.
            for (int j = 0; j <= 10; j++)
            {
                int y = GridTop + j * (GridBottom - GridTop) / 10;
                int x = GridLeft + j * (GridRight - GridLeft) / 10;
                g.DrawLine(gridPen, GridLeft, y, GridRight, y);
                g.DrawLine(gridPen, x, GridTop, x, GridBottom);
                double level = DataTop - j * (DataTop - DataBottom) / 10;
                g.DrawString(level.ToString("0.#"), LegendFont, legend, new RectangleF(0, y - 10, GridLeft - 3, 20), far);
                if (DrawXLegend)
                {
                    // X labels step a tenth of the legend range, or of the data range when no
                    // legend range is set.
                    double value = LegendRangeSet ? LegendLeft + j * (LegendRight - LegendLeft) / 10
                                                  : DataLeft + j * (DataRight - DataLeft) / 10;
                    g.DrawString(value.ToString("0.#"), LegendFont, legend, new RectangleF(x - 30, GridBottom, 60, 18), centre);
                }
            }

            g.DrawString(TopLegendStr, LegendFont, legend, new RectangleF(GridLeft, 0, GridRight - GridLeft, GridTop), centre);
            // When X labels are drawn, the bottom legend moves down 16 px so it clears them.
            g.DrawString(BottomLegendStr, LegendFont, legend, new RectangleF(GridLeft, GridBottom + (DrawXLegend ? 16 : 0), GridRight - GridLeft, Height - GridBottom - (DrawXLegend ? 16 : 0)), centre);
            // The cast is valid because legend was created as a SolidBrush.
            Draw.BoxRotatedText(g, LeftLegendStr, 90, LegendFont, (SolidBrush)legend, new RectangleF(0, GridBottom, GridBottom - GridTop, GridLeft / 3));

            for (int n = 0; n < TRACES; n++)
            {
                // Traces are hidden as BLANK only when FollowTraceSettings is on; otherwise all
                // three traces are drawn.
                if (FollowTraceSettings && Settings.Trace[n] == (int)Settings.TraceState.BLANK)
                    continue;
                // Trace 0 uses DrawColor, which callers can change. Traces 1 and 2 use fixed
                // colours.
                using (Pen p = new Pen(n == 0 ? DrawColor : TraceColors[n], 1))
                    DrawTrace(g, p, Values[n]);
            }

            // The marker and delta are drawn only once they have been set and their Settings state
            // is not OFF.
            if (MarkerSet && Settings.MarkerState != (int)Settings.States.OFF)
                DrawMarker(g, Brushes.Red, MarkerX, MarkerY, "M");
            if (DeltaSet && Settings.DeltaState != (int)Settings.States.OFF)
                DrawMarker(g, Brushes.Cyan, DeltaX, DeltaY, "D");

            for (int i = 0; i < GridString.Length; i++)
            {
                if (!string.IsNullOrEmpty(GridString[i]))
                    g.DrawString(GridString[i], LegendFont, legend, GridLeft + 5, GridTop + (i - 1) * (GridBottom - GridTop) / 10);
            }
            legend.Dispose();
            far.Dispose();
            centre.Dispose();
            gridPen.Dispose();
        }

        private void DrawTrace(Graphics g, Pen p, int[] values)
        {
            Point last = Point.Empty;
            bool haveLast = false;
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] == EMPTY)
                {
                    // A missing value ends the current segment. A single point with gaps on both
                    // sides therefore draws nothing.
                    haveLast = false;
                    continue;
                }
                // Slot i is placed at data X value DataLeft + i.
                Point pt = new Point(DataToGridX(DataLeft + i), DataToGridY(values[i]));
                if (haveLast)
                    g.DrawLine(p, last, pt);
                last = pt;
                haveLast = true;
            }
        }

        private void DrawMarker(Graphics g, Brush b, uint x, int y, string label)
        {
            int px = DataToGridX(x);
            int py = DataToGridY(y);
            // A 12 px tall, downward-pointing triangle whose tip sits on the value, with its
            // letter drawn above and to the right.
            g.FillPolygon(b, new Point[] { new Point(px, py), new Point(px - 6, py - 12), new Point(px + 6, py - 12) });
            g.DrawString(label, LegendFont, b, px + 6, py - 24);
        }
    }
}
