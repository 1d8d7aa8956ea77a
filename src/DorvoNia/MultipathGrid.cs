/*
 * A plot control that maps data values to pixels, draws a polyline of points over a labelled grid
 * and reports horizontal swipes. Callers set the data and grid ranges, write point heights with
 * SetPoint or SetPointMax, then call Display; Grid_Paint renders everything into MemBmp and copies
 * that bitmap to the screen. Grid_Resize places the grid at 10% to 90% of the control's width and
 * height, rebuilds the bitmap and repositions each point's X. DataToGridX and DataToGridY are
 * linear maps clamped to the grid, and MouseDown and MouseUp together turn a drag of more than 50
 * pixels into a Slide event.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Windows.Forms;

namespace DorvoNia
{
    public class MultipathGrid : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Event data carrying an X and Y pair for the Return event.
        /// </summary>
        public class ReturnEventArgs : EventArgs
        {
            private int x;
            private int y;

            public ReturnEventArgs(int x, int y)
            {
                this.x = x; this.y = y;
            }
            public int X
            {
                get { return x; }
            }
            public int Y
            {
                get { return y; }
            }
        }
        public delegate void ReturnEventHandler(Object sender, ReturnEventArgs e);
        public event ReturnEventHandler Return;
        protected virtual void OnReturn(ReturnEventArgs e)
        {
            Return(this, e);
        }

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Field initializers run before this body, so the ranges come from their defaults:
        /// GridRangeY = 0 - 125 = -125, DataRangeX = 200 - 0 = 200, DataRangeY = -30 - (-120) = 90,
        /// and GridRangeX keeps its initializer of 200.
        /// </summary>
        public MultipathGrid()
        {
            InitializeComponent();
            this.GridRangeY = (this.GridTop - this.GridBottom);
            this.DataRangeX = (this.DataRight - this.DataLeft);
            this.DataRangeY = (this.DataTop - this.DataBottom);
            sfv = new StringFormat(StringFormatFlags.DirectionVertical);
            sfv.LineAlignment = StringAlignment.Center;
            sfv.Alignment = StringAlignment.Center;
            // Allocates 2000 points and places them along X, with Y at GridBottom.
            AllocateArrays(2000);
        }

        public MultipathGrid(Control c)
        {
            InitializeComponent();
            this.Parent = c;
            this.GridRangeY = (this.GridTop - this.GridBottom);
            this.GridRangeX = (this.GridRight - this.GridLeft);
            this.DataRangeX = (this.DataRight - this.DataLeft);
            this.DataRangeY = (this.DataTop - this.DataBottom);
            AllocateArrays(2000);
            sfv = new StringFormat(StringFormatFlags.DirectionVertical);
            sfv.LineAlignment = StringAlignment.Center;
            sfv.Alignment = StringAlignment.Center;
        }

        public MultipathGrid(Control c, ushort GridType)
        {
            InitializeComponent();
            this.Parent = c;
            this.GridRangeY = (this.GridTop - this.GridBottom);
            this.GridRangeX = (this.GridRight - this.GridLeft);
            this.DataRangeX = (this.DataRight - this.DataLeft);
            this.DataRangeY = (this.DataTop - this.DataBottom);
            AllocateArrays(2000);
        }

        /// <summary>
        /// The range setters store the bounds and their difference but do not move existing points;
        /// InitializePoints or a resize is needed for new X positions to show.
        /// </summary>
        public void SetGridRangeX(int left, int right)
        {
            this.GridLeft = left;
            this.GridRight = right;
            this.GridRangeX = (this.GridRight - this.GridLeft);
        }

        /// <summary>
        /// GridRangeY is top minus bottom; with the pixel top above the bottom it is negative,
        /// which DataToGridY relies on to turn higher values into smaller Y.
        /// </summary>
        public void SetGridRangeY(int top, int bottom)
        {
            this.GridTop = top;
            this.GridBottom = bottom;
            this.GridRangeY = (this.GridTop - this.GridBottom);
        }

        public void SetDataRangeX(uint left, uint right)
        {
            this.DataLeft = left;
            this.DataRight = right;
            this.DataRangeX = (this.DataRight - this.DataLeft);
        }

        /// <summary>
        /// Replaces both arrays, so all previous point heights are lost and every Y returns to
        /// GridBottom.
        /// </summary>
        public void AllocateArrays(uint size)
        {
            this.pts = new Point[size];
            Data = new short[size];
            InitializePoints();
        }

        public void SetDataRangeY(int top, int bottom)
        {
            this.DataTop = top;
            this.DataBottom = bottom;
            this.DataRangeY = (this.DataTop - this.DataBottom);
        }

        public int GridRangeY;

        public int GridTop;
        public int GridLeft;
        public bool DrawYLegend = true;
        public bool DrawTracker = true;
        public int GridRangeX = 200;


        public double DataRangeY;
        public double DataRangeX;


        public double DataLeft;

        private short[] Data;

        private Point[] pts;

        private StringFormat sfv;
        /// <summary>
        /// Left empty so the background is not erased before Grid_Paint copies the full-size bitmap
        /// over the control.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }
        #region FORM_RESIZE

        /// <summary>
        /// Off-screen buffer that each paint draws into; replaced by a control-sized bitmap on
        /// every resize with nonzero size.
        /// </summary>
        private Bitmap MemBmp = new Bitmap(100, 100);

        private Pen GridPen = new Pen(System.Drawing.Color.DarkGreen, 1);
        private Pen CrossPen = new Pen(System.Drawing.Color.Yellow, 2);
        /// <summary>
        /// Point i sits at data x = DataLeft + i. With the default ranges, index 50 maps to pixel
        /// 50, and any index past DataRight clamps to GridRight.
        /// </summary>
        public void InitializePoints()
        {
            for (uint i = 0; i < pts.Length; i++)
            {
                pts[i].X = DataToGridX((uint)(i + DataLeft));
                this.pts[i].Y = this.GridBottom;
            }
        }


        /// <summary>
        /// Recomputes only X and keeps the current heights; returns early if the arrays are not yet
        /// allocated.
        /// </summary>
        public void InitializePointsX(int trace)
        {
            if (pts == null) return;
            for (int i = 0; i < pts.Length; i++)
            {
                pts[i].X = DataToGridX((uint)(i + DataLeft));
            }
        }

        #endregion

        /// <summary>
        /// pos selects one of the 15 text slots drawn in Grid_Paint, so it must be 0 to 14.
        /// </summary>
        public void SetTextLine(int pos, string s)
        {
            GridString[pos] = s;
        }
        public int GridBottom = 125;
        public int GridRight = 200;
        private string[] GridString = new string[15];

        private int HighlightBegin = 20;
        private int HighlightEnd = 200;

        public double DataTop = -30;
        public double DataBottom = -120;
        public double DataRight = 200;

        public void MarkHighlightBegin(uint x)
        {
            HighlightBegin = DataToGridX(x);
        }

        public void MarkHighlightEnd(uint x)
        {
            HighlightEnd = DataToGridX(x);
        }

        /// <summary>
        /// Sets only the height; X stays where InitializePoints or a resize placed it, and index
        /// must be below the array length.
        /// </summary>
        public int SetPoint(uint index, uint x, int y)
        {
            pts[index].Y = DataToGridY(y);
            return 0;
        }
        /// <summary>
        /// A smaller pixel Y means a higher value, so Math.Min keeps the largest value seen.
        /// Example with GridTop 0, GridBottom 125 and data -30 to -120: a stored -75 sits at 62, a
        /// new -100 maps to 97, and 62 is kept.
        /// </summary>
        public int SetPointMax(uint index, uint x, int y)
        {
            pts[index].Y = Math.Min(DataToGridY(y), pts[index].Y);
            pts[index].X = DataToGridX(x);
            return 0;
        }


        /// <summary>
        /// Only requests a repaint; the drawing itself happens later in Grid_Paint.
        /// </summary>
        public void Display()
        {
            this.Invalidate();
        }

        #region MAP_FUNCTIONS
        /// <summary>
        /// With the defaults (GridRangeX 200, DataLeft 0, DataRangeX 200, GridLeft 0), x = 50 gives
        /// 50; results are clamped to 0..GridRight.
        /// </summary>
        private int DataToGridX(double x)
        {
            int res = (int)((GridRangeX * (x - DataLeft)) / DataRangeX + GridLeft);
            return Math.Min(Math.Max(res, 0), GridRight);
        }

        /// <summary>
        /// GridRangeY is negative and DataRangeY positive, so DataTop maps to GridTop and
        /// DataBottom to GridBottom. Example with GridTop 0 and GridBottom 125: y = -75 gives (-125
        /// * -45) / 90 = 62.5, truncated to 62.
        /// </summary>
        private int DataToGridY(double y)
        {
            int res = (int)((GridRangeY * (y - DataTop)) / DataRangeY + GridTop);
            res = Math.Min(Math.Max(res, GridTop), GridBottom);
            return res;
        }

        /// <summary>
        /// Inverse of DataToGridX, clamped to DataLeft..DataRight.
        /// </summary>
        private double GridToDataX(int x)
        {
            double res = (DataRangeX * (x - GridLeft)) / GridRangeX + DataLeft;
            res = Math.Min(Math.Max(res, DataLeft), DataRight);
            return res;
        }

        /// <summary>
        /// Inverse of DataToGridY; the clamp takes DataBottom as the lower bound and DataTop as the
        /// upper, as in the default range.
        /// </summary>
        private double GridToDataY(int y)
        {
            double res = (DataRangeY * (y - GridTop)) / GridRangeY + DataTop;
            return Math.Max(Math.Min(res, DataTop), DataBottom);
        }

        #endregion

        private RectangleF TopLegendRect = new RectangleF(0, 0, 100, 100);
        private RectangleF BottomLegendRect = new RectangleF(0, 0, 100, 100);
        private RectangleF LeftLegendRect = new RectangleF(0, 0, 100, 100);
        public string LeftLegendStr = "";
        public string TopLegendStr = "";
        public string BottomLegendStr = "";

        private Pen p = new Pen(Color.White, 3);
        /// <summary>
        /// Builds the whole frame in MemBmp: border, legends, markers, grid, polyline and text
        /// slots, then copies it to the screen in one DrawImage.
        /// </summary>
        private void Grid_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            int x, y;
            StringFormat sfv = new StringFormat();
            RectangleF rect = new RectangleF();
            rect.X = 0;
            rect.Width = Width / 10;
            rect.Height = Height / 20;

            Graphics g = Graphics.FromImage(MemBmp);
            g.FillRectangle(new SolidBrush(Color.Black), ClientRectangle);
            Toolbox.DrawRoundRect(g, FatAquaPen, 10, 10, this.Width - 20, this.Height - 20, 20);
            sfv.Alignment = StringAlignment.Center;
            sfv.LineAlignment = StringAlignment.Center;

            g.DrawString(TopLegendStr, LegendFont, LimeBrush, TopLegendRect, sfv);
            g.DrawString(BottomLegendStr, LegendFont, LimeBrush, BottomLegendRect, sfv);
            Draw.BoxRotatedText(g, LeftLegendStr, 90, LegendFont, LimeBrush, LeftLegendRect);


            sfv.Alignment = StringAlignment.Far;

            // The lime box spans 46.01% to 90% of the width, since 4601 + 4399 = 9000 of 10000.
            int boxLeft = (4601 * this.Width) / 10000;
            int boxWidth = (4399 * this.Width) / 10000;

            g.DrawRectangle(LimePen, boxLeft, this.Height / 10, boxWidth, 8 * this.Height / 10);
            rect.Y = GridTop - rect.Height;
            sfv.Alignment = StringAlignment.Center;
            // Three vertical markers at 26%, 31.63% and 46.01% of the width, labelled just above
            // GridTop; their x values are kept to colour the grid columns below.
            int dcpl = (26 * this.Width)/100;
            rect.X = (26*this.Width)/100 - rect.Width / 2;
            g.DrawString("0", LegendFont, LimeBrush, rect, sfv);
            g.DrawLine(new Pen(System.Drawing.Color.Green, 2), dcpl, this.Height / 10, dcpl, 9 * this.Height / 10);
            int greenLineX = dcpl;
            dcpl = (3163 * this.Width) / 10000;
            rect.X = (3163 * this.Width) / 10000 - rect.Width / 2;
            g.DrawString("Normal CP", LegendFont, LimeBrush, rect, sfv);
            g.DrawLine(new Pen(System.Drawing.Color.Yellow, 2), dcpl, this.Height / 10, dcpl, 9 * this.Height / 10);
            int yellowLineX = dcpl;
            // Same x as boxLeft, so this line is the left edge of the lime box. It lies about 17.5
            // label units right of 0.
            dcpl = (4601 * this.Width) / 10000;
            rect.X = (4601 * this.Width) / 10000 - rect.Width / 2;
            g.DrawString("Extended CP", LegendFont, LimeBrush, rect, sfv);
            g.DrawLine(new Pen(System.Drawing.Color.Red, 2), dcpl, this.Height / 10, dcpl, 9 * this.Height / 10);
            int redLineX = dcpl;

            sfv.Alignment = StringAlignment.Far;
            double z = DataTop;
            // Pass i = -1 draws the eleven horizontal lines and the Y labels; i = 0 to 10 draws
            // the vertical columns and X labels, stepping 8% of the width from 10%.
            for (int i = -1; i < 11; i++)
            {
                x = this.Width/10 + (i*8*this.Width/100);
                for (int j = 0; j <= 10; j++)
                {
                    y = this.Height/10 + j*8*this.Height/100;
                    if (i == -1 && DrawYLegend)
                    {
                        // Y labels step down from DataTop to DataBottom in ten equal parts; with
                        // -30 and -120, the line at j = 1 reads -39.
                        z = DataTop - j * (DataTop - DataBottom) / 10;
                        rect.X = 0;
                        rect.Y = y - rect.Height / 2;
                        g.DrawString(z.ToString(), LegendFont, LimeBrush, rect, sfv);
                    }
                    if (i==-1)
                        g.DrawLine((new Pen(Color.Gray, 2)), this.Width/10, y, 9*this.Width/10, y);
                }

                if (i > -1)
                {
                    // A column takes the colour of the nearest marker to its left, or blue if
                    // none. With Width 1000, column i = 2 at 260 equals the green marker, is not
                    // past it and stays blue; i = 3 at 340 is yellow; i = 5 at 500 is red.
                    if (x > redLineX)
                        g.DrawLine(new Pen(Color.Red), x, this.Height / 10, x, 9 * this.Height / 10);
                    else
                    {
                        if (x > yellowLineX)
                            g.DrawLine(new Pen(Color.Yellow), x, this.Height / 10, x, 9 * this.Height / 10);
                        else
                        {
                            if (x > greenLineX)
                                g.DrawLine(new Pen(Color.Green), x, this.Height / 10, x, 9 * this.Height / 10);
                            else
                                g.DrawLine(new Pen(Color.Blue), x, this.Height / 10, x, 9 * this.Height / 10);
                        }
                    }
                    // X labels run from -14 to 56 in steps of 7, so column 2 reads 0 and lines up
                    // with the marker labelled "0".
                    z = i*7 -14;
                    rect.X = x - rect.Width / 2;
                    rect.Y = this.GridBottom;
                    sfv.Alignment = StringAlignment.Center;
                    g.DrawString(z.ToString(), LegendFont, LimeBrush, rect, sfv);
                    sfv.Alignment = StringAlignment.Far;
                }
            }

            g.DrawLines(new Pen(Color.White), pts);
            // Text slots are one tenth of the grid height apart, starting one tenth above GridTop:
            // with GridTop 50 and GridBottom 450, slot 0 is at y 10 and slot 1 at 50.
            for (int i = 0; i < 15; i++)
            {
                if (GridString[i] != "")
                    g.DrawString(GridString[i], LegendFont, LimeBrush, (float)(GridLeft + 5), (float)(GridTop + (i - 1) * (GridBottom - GridTop) / 10));
            }
            // The finished frame is copied in one call, so a partly drawn frame never reaches the
            // screen.
            e.Graphics.DrawImage(MemBmp, 0, 0);
            g.Dispose();
        }

        private void Grid_MouseDown(Object sender, System.Windows.Forms.MouseEventArgs e)
        {
        }

        private Pen BrightWhite = new Pen(System.Drawing.Color.White);
        private Pen BrightGreen = new Pen(System.Drawing.Color.FromArgb(128, 255, 128));
        private Pen BrightRed = new Pen(System.Drawing.Color.FromArgb(255, 96, 96));
        private Pen Gray = new Pen(System.Drawing.Color.Gray);
        private Pen LimePen = new Pen(System.Drawing.Color.Lime);
        private Pen DarkRed = new Pen(System.Drawing.Color.DarkRed, 2);
        private Pen DarkGreen = new Pen(System.Drawing.Color.DarkGreen, 2);
        private Pen DarkBlue = new Pen(System.Drawing.Color.DarkBlue, 2);
        private Pen Black = new Pen(System.Drawing.Color.Black, 2);
        private Pen FatAquaPen = new Pen(System.Drawing.Color.Aqua, 5);
        private Font LegendFont = new Font(FontFamily.GenericSansSerif, 12, FontStyle.Bold, GraphicsUnit.Point);
        private SolidBrush BlackBrush = new SolidBrush(Color.Black);
        private SolidBrush LimeBrush = new SolidBrush(Color.Lime);

        private int DrawTop = 25;
        private int DrawBottom = 250;

        private void Grid_Resize(object sender, System.EventArgs e)
        {
            // Bitmap needs positive dimensions, so a zero-sized control keeps its old buffer and
            // layout.
            if (this.Width > 0 && this.Height > 0)
            {
                MemBmp.Dispose();
                MemBmp = new Bitmap(this.Width, this.Height);

                GridTop = this.Height / 10;
                GridBottom = 9 * this.Height / 10;
                GridLeft = this.Width / 10;
                GridRight = 9 * this.Width / 10;
                // GridRangeY comes out negative here, which DataToGridY needs for higher values to
                // plot higher.
                GridRangeY = (GridTop - GridBottom);
                GridRangeX = (GridRight - GridLeft);

                DrawTop = 25;
                // Bottom is measured in the parent's coordinates, that is Top plus Height.
                DrawBottom = this.Bottom - 30;

                // Moves existing points to the new grid's X positions; their pixel heights are
                // left as they are until set again.
                for (int i = 0; i < 3; i++)
                {
                    InitializePointsX(i);

                }
                // The top legend fills the upper half of the band between DrawTop and GridTop, and
                // the bottom legend sits in the lower half of the band between GridBottom and
                // DrawBottom.
                TopLegendRect.X = GridLeft;
                TopLegendRect.Y = DrawTop;
                TopLegendRect.Width = GridRangeX;
                TopLegendRect.Height = (GridTop - DrawTop) / 2;

                BottomLegendRect.X = GridLeft;
                BottomLegendRect.Y = (DrawBottom + GridBottom) / 2;
                BottomLegendRect.Height = (DrawBottom - GridBottom) / 2;
                BottomLegendRect.Width = GridRangeX;

                // The left legend box is as long as the grid is tall and half as wide as the left
                // margin, anchored at GridBottom, for the 90-degree text drawn in Grid_Paint.
                LeftLegendRect.Width = Math.Abs(GridRangeY);
                LeftLegendRect.Height = GridLeft / 2;
                LeftLegendRect.X = 0;
                LeftLegendRect.Y = GridBottom;
            }
        }
        /// <summary>
        /// Event data for Slide: 1 for a drag to the right, -1 for a drag to the left.
        /// </summary>
        public class SlideEventArgs : EventArgs
        {
            private int direction;

            public SlideEventArgs(int direction)
            {
                this.direction = direction;
            }
            public int Direction
            {
                get { return direction; }
            }
        }
        public delegate void SlideEventHandler(Object sender, SlideEventArgs e);
        public event SlideEventHandler Slide;
        protected virtual void OnSlide(SlideEventArgs e)
        {
            // Slide is raised only when a handler is attached.
            if (Slide != null)
                Slide(this, e);
        }

        private void MultipathGrid_MouseDown(object sender, MouseEventArgs e)
        {
            // Records the press point that MouseUp measures the drag from.
            Down = true;
            x1 = e.X;
            y1 = e.Y;
        }

        bool Down = false;
        int x1 = 0;
        int y1 = 0;
        int x2 = 0;
        int y2 = 0;
        int LastX = 200;
        int LastY = 200;
        int CurrentX = 200;
        int CurrentY = 200;

        private void MultipathGrid_MouseUp(object sender, MouseEventArgs e)
        {
            Down = false;
            x2 = e.X;
            y2 = e.Y;
            // Only horizontal travel is tested: pressing at x 100 and releasing at 170 travels 70
            // pixels and raises Slide with 1, while a travel of exactly 50 raises nothing.
            if ((x2 - x1 > 50))
                OnSlide(new SlideEventArgs(1));
            if ((x2 - x1 < -50))
                OnSlide(new SlideEventArgs(-1));
        }

        private void MultipathGrid_MouseMove(object sender, MouseEventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.DarkSeaGreen;
            this.Name = "MultipathGrid";
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.Grid_Paint);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MultipathGrid_MouseMove);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MultipathGrid_MouseDown);
            this.Resize += new System.EventHandler(this.Grid_Resize);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MultipathGrid_MouseUp);
            this.ResumeLayout(false);
        }
    }
}
