/*
 * Draws a bar chart of indexed values with a labelled box above each bar, painting off-screen into
 * MemBmp and then copying that bitmap onto the control. AddBar, RemoveBar and ClearBars change
 * DataPoints under DataLock, and DrawData takes the same lock while it walks the list, so other
 * threads can update bars between paints. Each bar's index and value pass through DataToGridX and
 * DataToGridY, which scale the data ranges set by SetDataRangeX and SetDataRangeY into the pixel
 * grid that BarChart_Resize recomputes from the control size.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Threading;

namespace DorvoNia
{
    public class BarChart : UserControl
    {
        const int GRID_XPOINTS = 10;
        const int GRID_YPOINTS = 10;

        private IContainer components = null;

        //grid coordinates
        public int GridRangeY;
        public uint GridRangeX = 200;

        public int GridTop;
        public int GridBottom = 125;
        public uint GridLeft;
        public uint GridRight = 200;

        string[] GridString = new string[15];

        //Data range
        public int DataRangeY;
        public int DataTop = -30;
        public int DataBottom = -120;

        public uint DataRangeX;
        public uint DataLeft;
        public uint DataRight = 200;

        short[][] Data = new short[3][];
        private bool[] DataVisible = new bool[3];
        private Point[][] pts = new Point[3][];

        private Pen[] TraceColor = new Pen[3];

        /// <summary>
        /// Off-screen drawing surface for BarChart_Paint; BarChart_Resize replaces it with one the
        /// size of the control, so it is 100 by 100 only until the first resize.
        /// </summary>
        Bitmap MemBmp = new Bitmap(100, 100);
        /// <summary>
        /// A named mutex, so every BarChart shares this one lock; it guards DataPoints and also the
        /// static IndexToMatch used while searching it.
        /// </summary>
        Mutex DataLock = new Mutex(false, "DataPointsLock");

        Pen BrightWhite = new Pen(Color.White);
        Pen BrightGreen = new Pen(Color.FromArgb(128, 255, 128));
        Pen BrightRed = new Pen(Color.FromArgb(255, 96, 96));
        Pen White = new Pen(Color.White, 2);
        Pen GridPen = new Pen(Brushes.Yellow, 1);
        
        /// <summary>
        /// Holds one entry per bar index as long as bars come only through AddBar, which replaces
        /// rather than appends on a repeated index.
        /// </summary>
        List<DataPoint> DataPoints = new List<DataPoint>();
        Font ThisFont = new Font(FontFamily.GenericSerif, 18, FontStyle.Bold);
        Pen ThisPen;
        StringFormat sf = new StringFormat();

        /// <summary>
        /// Static input to the IndexMatch predicate, since List.FindIndex takes a predicate with no
        /// extra argument; it is written and read only while DataLock is held.
        /// </summary>
        static int IndexToMatch;
        private Color fore_color = Color.Yellow;
        private Color back_color = Color.Black;
        private bool vlines = true;
        private bool hlines = true;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Size is set before the Resize handler is attached, so building the control doesn't run
        /// BarChart_Resize, and MemBmp and the grid bounds keep their field defaults until the size
        /// next changes. ForeColor here goes through this class's ForeColor property, so GridPen
        /// becomes lime rather than the yellow it was created with.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.Black;
            BorderStyle = BorderStyle.FixedSingle;
            ForeColor = Color.Lime;
            this.Name = "BarChart";
            this.Size = new Size(726, 520);
            this.Paint += new PaintEventHandler(this.BarChart_Paint);
            this.Resize += new EventHandler(this.BarChart_Resize);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Setting Parent adds the control to c; the centred StringFormat is what DrawData uses to
        /// place each label in the middle of its box.
        /// </summary>
        public BarChart(Control c)
        {
            InitializeComponent();
            Parent = c;

            Visible = true;
            Enabled = true;

            sf.LineAlignment = StringAlignment.Center;
            sf.Alignment = StringAlignment.Center;
        }

        public void ClearBars()
        {
            DataLock.WaitOne();
            DataPoints.Clear();
            DataLock.ReleaseMutex();
        }

        /// <summary>
        /// Replaces the bar whose index matches, keeping its place in the list, or appends a new
        /// one; adding index 3 twice leaves one bar for 3 with the second value and color.
        /// </summary>
        public void AddBar(int index, int value, Color color)
        {
            DataLock.WaitOne();
            IndexToMatch = index;

            int datum = DataPoints.FindIndex(IndexMatch);
            if (datum >= 0)
                DataPoints[datum] = new DataPoint(index, value, color);
            else
            {
                DataPoint d = new DataPoint(index, value, color);
                DataPoints.Add(d);
            }
            DataLock.ReleaseMutex();
        }

        /// <summary>
        /// A missing index is ignored, and only the first match is removed.
        /// </summary>
        public void RemoveBar(int index)
        {
            DataLock.WaitOne();
            IndexToMatch = index;

            int datum = DataPoints.FindIndex(IndexMatch);
            if (datum >= 0)
                DataPoints.RemoveAt(datum); 
            DataLock.ReleaseMutex();
        }

        /// <summary>
        /// Compares against p.X, the same coordinate DrawData uses as the bar's x position and its
        /// "ID" label.
        /// </summary>
        static bool IndexMatch(DataPoint dp)
        {
            if (IndexToMatch == dp.p.X)
                return true;
            else
                return false;
        }
        /// <summary>
        /// GridRangeX is right minus left in unsigned arithmetic; BarChart_Resize overwrites all
        /// three fields from the control size.
        /// </summary>
        public void SetGridRangeX(uint left, uint right)
        {
            GridLeft = left;
            GridRight = right;
            GridRangeX = GridRight - GridLeft;
        }

        /// <summary>
        /// GridRangeY is top minus bottom, so pixel top 20 and bottom 500 give -480, and that
        /// negative sign is what turns larger values into smaller screen y in DataToGridY.
        /// </summary>
        public void SetGridRangeY(int top, int bottom)
        {
            GridTop = top;
            GridBottom = bottom;
            GridRangeY = GridTop - GridBottom;
        }

        public void SetDataRangeX(uint left, uint right)
        {
            DataLeft = left;
            DataRight = right;
            DataRangeX = DataRight - DataLeft;
        }

        /// <summary>
        /// With top -30 and bottom -120, DataRangeY is 90. It starts at 0, so this must be called
        /// with top different from bottom before a bar is drawn, because DataToGridY divides by it
        /// in integer arithmetic.
        /// </summary>
        public void SetDataRangeY(int top, int bottom)
        {
            DataTop = top;
            DataBottom = bottom;
            DataRangeY = DataTop - DataBottom;
        }

        /// <summary>
        /// Left empty so the background isn't erased before BarChart_Paint covers the client area
        /// with MemBmp.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

        private short Normalize(double y)
        {
            short yy = (short)(GridTop + (short)((GridRangeY * (y - DataTop)) / (double)DataRangeY));
            return (short)(Math.Min(Math.Max(yy, GridTop), GridBottom));
        }

        /// <summary>
        /// The grid goes down before the bars so bars and labels sit on top of it; the whole frame
        /// is built in MemBmp and copied with one DrawImage.
        /// </summary>
        private void BarChart_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = Graphics.FromImage(MemBmp);
            ThisPen = BrightWhite;
            g.FillRectangle(Brushes.Black, ClientRectangle);
            g.DrawRectangle(White, ClientRectangle);
            DrawGrid(g);
            DrawData(g);

            e.Graphics.DrawImage(MemBmp, 0, 0);
            g.Dispose();
        }

        private void DrawGrid(Graphics g)
        {
            // At 726 by 520 the plot runs from x 72 to 716 and y 20 to 500, the same bounds
            // BarChart_Resize stores in the Grid fields.
            int left_margin = Width / 10;
            int top_margin = 20;
            int right_margin = Width - 10;
            int bottom_margin = Height - 20;
            int width = right_margin - left_margin;
            int height = bottom_margin - top_margin;

            int x, y;
            // Integer steps: 644 / 10 gives 64, so the last vertical line lands at 712, a few
            // pixels short of right_margin.
            int width_step = width/ 10;
            int height_step = height/ 10;
            //Check if the vlines are turned on, otherwise just draw a border box
            if (vlines)
            {
                for (int i = 0; i <= 10; i++)
                {
                    x = left_margin + i * width_step;
                    g.DrawLine(GridPen, new Point(x, top_margin), new Point(x, bottom_margin));
                }
            }
            else
            {
                x = left_margin;
                g.DrawLine(GridPen, new Point(x, top_margin), new Point(x, bottom_margin));
                x = right_margin;
                g.DrawLine(GridPen, new Point(x, top_margin), new Point(x, bottom_margin));
            }
            

            //Check if the hlines are turned on, otherwise just draw a border box
            if (hlines)
            {
                // The pixel size is a 25th of the plot height, which is 19 at 520 high, and at
                // least 1, since Font rejects zero.
                Font tf = new Font(FontFamily.GenericMonospace, Math.Max(height / 25, 1), FontStyle.Regular, GraphicsUnit.Pixel);
                int d = 0;
                for (int i = 0; i <= 10; i++)
                {
                    // At 520 high the rows fall every 48 px, from 20 to 500.
                    y = top_margin + i * (bottom_margin - top_margin) / 10;
                    g.DrawLine(GridPen, new Point(left_margin, y), new Point(right_margin, y));
                    // Labels step evenly from DataTop on the top row to DataBottom on the bottom;
                    // with -30 and -120 they read -30, -39 and on to -120, each the value
                    // DataToGridY maps onto that row.
                    d = DataTop + (i * (DataBottom - DataTop) / 10);
                    // Drawn at x 10 in the left margin and raised by about half the font height so
                    // the text centres on its line.
                    g.DrawString(d.ToString("D02"), tf, Brushes.Lime, 10, y - height / 50);
                }
            }
            else
            {
                y = 10;
                g.DrawLine(GridPen, new Point(left_margin, y), new Point(right_margin, y));
                y = 10 + (bottom_margin - top_margin);
                g.DrawLine(GridPen, new Point(left_margin, y), new Point(right_margin, y));
            }
        }
        
        private void DrawData(Graphics g)
        {
            int x, y;
            string s="";
            
            // The lock is held for the whole loop and released in finally, so an exception while
            // drawing can't leave AddBar and RemoveBar waiting.
            DataLock.WaitOne();
            try
            {
                SolidBrush brush = null;
                Pen pen = null;
                Rectangle r;
                foreach (DataPoint d in DataPoints)
                {
                    brush = new SolidBrush(d.color);
                    x = (int)(DataToGridX((uint)d.p.X));
                    y = (int)(DataToGridY(d.p.Y));
                    // Each bar is 5 px wide and runs from its value's y down to GridBottom; a
                    // value at or below DataBottom clamps to GridBottom and gives a zero-height
                    // bar.
                    g.FillRectangle(brush, x, y, 5, GridBottom-y);

                    // The box is Width/7 wide, centred on the bar's x, and Height/10 high, ending
                    // at the bar's top; at 726 by 520 it is 103 by 52 with its left edge 51 px
                    // left of the bar.
                    r = new Rectangle((int)x - Width/14, (int)y - Height/10, Width/7, Height/10);

                    g.FillRectangle(Brushes.Black, r);
                    pen = new Pen(Brushes.Lime, 2);
                    g.DrawRectangle(pen, r);

                    // The starting font is 40 percent of the box height, 20 px for a 52 px box,
                    // and is then passed to Toolbox.MaxFont with the box size and the label text.
                    ThisFont = new Font(FontFamily.GenericMonospace, 4*r.Height / 10, FontStyle.Regular, GraphicsUnit.Pixel);

                    s = "ID " + d.p.X;
                    ThisFont = Toolbox.MaxFont(4, 14, r.Size, s, ThisFont);

                    g.DrawString(s, ThisFont, Brushes.Lime, r, sf);
                    brush.Dispose();
                    pen.Dispose();
                }
            }
            finally
            {
                DataLock.ReleaseMutex();
            }
        }
        
        /// <summary>
        /// Scales x from DataLeft..DataRight onto GridLeft..GridRight and clamps to GridRight; data
        /// 0 to 20 on grid 72 to 716 puts x 5 at 644 * 5 / 20 + 72 = 233. Until SetDataRangeX is
        /// called DataRangeX is 0, the scaling is skipped and every bar lands at x 0.
        /// </summary>
        private long DataToGridX(uint x)
        {
            int xx = 0;
            if (DataRangeX != 0)
                xx = (int)((GridRangeX * (x - DataLeft)) / DataRangeX + GridLeft);
            return Math.Min(Math.Max(xx, 0), GridRight);
        }

        /// <summary>
        /// Because GridRangeY is negative, larger values map higher: with data -30 to -120 and grid
        /// 20 to 500, y -75 gives -480 * -45 / 90 + 20 = 260, and anything above -30 clamps to row
        /// 20.
        /// </summary>
        private short DataToGridY(int y)
        {
            short yy = (short)((GridRangeY * (y - DataTop)) / DataRangeY + GridTop);
            return (short)(Math.Min(Math.Max(yy, GridTop), GridBottom));
        }

        private long GridToDataX(uint x)
        {
            int xx = (int)((DataRangeX * (x - GridLeft)) / GridRangeX + DataLeft);
            return Math.Min(Math.Max(xx, DataLeft), DataRight);
        }

        private long GridToDataY(uint y)
        {
            short yy = (short)((DataRangeY * (y - (long)GridTop)) / GridRangeY + DataTop);
            return (short)(Math.Max(Math.Min(yy, DataTop), DataBottom));
        }

        /// <summary>
        /// Hides the base ForeColor; setting it rebuilds GridPen, so the grid takes the new color
        /// on the next paint.
        /// </summary>
        public Color ForeColor
        {
            get { return fore_color; }
            set
            {
                fore_color = value;
                GridPen = new Pen(new SolidBrush(fore_color), 1);
            }
        }

        /// <summary>
        /// Only stores the value; the base control's BackColor is not changed.
        /// </summary>
        public Color BackColor
        {
            get { return back_color; }
            set { back_color = value; }
        }

        /// <summary>
        /// Read by DrawGrid; no repaint is requested here, so a change shows on the next paint.
        /// </summary>
        public bool VerticalLines
        {
            get { return vlines; }
            set { vlines = value; }
        }

        public bool HorizontalLines
        {
            get { return hlines; }
            set { hlines = value; }
        }

        private void BarChart_Resize(object sender, EventArgs e)
        {
            // Guarded because a Bitmap can't be created with zero width or height.
            if (Width > 0 && Height > 0)
            {
                // The old bitmap is disposed before being replaced, since BarChart_Paint only ever
                // draws into the current one.
                MemBmp.Dispose();
                MemBmp = new Bitmap(Width, Height);

                // The same margins as DrawGrid, so each bar's top meets its value's label line.
                GridTop = 20;
                GridBottom = Height - 20;
                GridLeft = (uint)Width / 10;
                GridRight = (uint)(Width - 10);
                GridRangeY = GridTop - GridBottom;
                GridRangeX = GridRight - GridLeft;
            }
        }
    }
}
