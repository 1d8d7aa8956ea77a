/*
 * Shows the LTE cells heard on one frequency: readings pushed by an ILTE source become bars on a
 * chart and rows in a list, and picking a cell's button hands that cell's parameters back to the
 * host. Restore sets the source's mode and subscribes NewLteData, while Hibernate unsubscribes and
 * hides the control. NewLteData charts each reading on Settings.SingleFrequency and stores it in
 * lte_item, keyed by cell ID. A one-second timer redraws the list, drops cells silent for over
 * five seconds and relabels the ID buttons. The lte_item list is shared by these paths under
 * ItemLock, and menu choices leave through the Return event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Threading;

namespace DorvoNia
{
    public class LTE_SINGLE : UserControl
    {
        /// <summary>
        /// PAGE_NONE marks that no button page is loaded yet; ID_BUTTONS caps how many cell buttons
        /// cm can show.
        /// </summary>
        private const int PAGE_NONE = -1;
        private const int PAGE_MAIN = 0;
        private const int ID_BUTTONS = 16;
        
        /// <summary>
        /// Rows are pages and columns are the five bm buttons; only row 0 is filled, in LTE_Load.
        /// </summary>
        private string[,] PageText = new string[50,5];
        private int CurrentPage = PAGE_NONE;
        
        private ButtonMenu bm;
        private ButtonMenu cm;
        
        private ILTE LtePortal;

        private BarChart bc;
        private ListBox lb;
        private List<LteItem> lte_item = new List<LteItem>();
        /// <summary>
        /// Guards lte_item across the data callback, the timer tick and the ID button handler.
        /// </summary>
        private Mutex ItemLock = new Mutex(false,"ItemLock");
        /// <summary>
        /// Carries the wanted ID into IdMatch, because FindIndex takes a one-argument predicate; it
        /// is set while ItemLock is held.
        /// </summary>
        private static int IdToMatch;

        private IContainer components;
        private System.Windows.Forms.Timer timer1;

        private ReturnEventHandler returnHandler;
        /// <summary>
        /// The accessors are synchronized so concurrent subscribe and unsubscribe calls cannot lose
        /// a delegate; the control raises mode 1 for RETURN and 14 for a picked cell.
        /// </summary>
        public event ReturnEventHandler Return
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                returnHandler = (ReturnEventHandler)Delegate.Combine(returnHandler, value);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                returnHandler = (ReturnEventHandler)Delegate.Remove(returnHandler, value);
            }
        }
        /// <summary>
        /// Invokes returnHandler without a null check, so Return needs a subscriber before any menu
        /// press.
        /// </summary>
        protected virtual void OnReturn(ReturnEventArgs e)
        {
            returnHandler(this, e);
        }

        /// <summary>
        /// Does not attach to the data source; Restore must run before readings arrive.
        /// </summary>
        public LTE_SINGLE(Control c,ILTE l)
        {
            InitializeComponent();
            Parent = c;
            LtePortal = l;
        }

        public void Hibernate()
        {
            LtePortal.Detach(NewLteData);
            Dock = DockStyle.None;
            Width = 0;
            Height = 0;
            Visible = false;
            Enabled = false;
        }

        /// <summary>
        /// bc is created in LTE_Load, so the control must have loaded before this runs; items and
        /// bars are cleared so cells from an earlier session do not reappear.
        /// </summary>
        public void Restore()
        {
            LtePortal.SetMode((byte)LTE_LIB.LteMODES.LTE_SINGLE, DorvoNia.LSM_SINGLE);
            LtePortal.Attach(NewLteData);
            Dock = DockStyle.Fill;
            Visible = true;
            Enabled = true;
            ClearLteItems();
            bc.ClearBars();
        }

        /// <summary>
        /// Only readings with basic info on the selected frequency are used. Each one is charted at
        /// its cell ID with a height of RSSI/16 plus 10·log10(12), about 10.79. For example, RSSI
        /// -1280 gives -80 + 10.79 = -69.21, which truncates to -69. Exceptions are shown in a
        /// message box, and the chart is repainted after every reading, even an ignored one.
        /// </summary>
        private void NewLteData(object sender, LteData ld)
        {
            try
            {
                if (ld.BasicInfoLoaded)
                {
                    double y = (ld.RSSI / 16.0) + 10.0 * Math.Log10(12.0);
                    if (ld.CurrentFrequency == Settings.SingleFrequency)
                    {
                        bc.AddBar(ld.ID, (int)y, Settings.FrequencyColor[ld.CurrentIndex]);
                        AddLteItem(ld);                        
                    }                  
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            bc.Invalidate();
        }

        /// <summary>
        /// Builds the list, chart and both button menus; the sizes set here are recomputed by
        /// LTE_Resize on later resizes.
        /// </summary>
        private void LTE_Load(object sender, EventArgs e)
        {
            lb = new ListBox();
            lb.Parent = this;
            lb.Visible = true;
            lb.Enabled = true;
            lb.ForeColor = Color.Lime;
            lb.BackColor = Color.Black;
            lb.Items.Clear();
            lb.SelectionMode = SelectionMode.None;
            lb.MeasureItem += new MeasureItemEventHandler(lb_MeasureItem);
            lb.DrawItem += new DrawItemEventHandler(lb_DrawItem);
            lb.UseTabStops = true;
            lb.Resize += new EventHandler(lb_Resize);
            this.Controls.Add(lb);

            bc = new BarChart(this);
            bc.Left = 10;
            bc.Width = (85 * Width / 100) - 20;
            bc.Top = 10;
            bc.Height = (8 * Height / 10) ;
            bc.SetDataRangeY(-20, -120);
            // X spans 0 to 503 because bars are placed by cell ID, which in LTE runs over that
            // range.
            bc.SetDataRangeX(0, 503);
            bc.SetGridRangeX(0, 503);
            bc.SetGridRangeY(2, 122);
            bc.ForeColor = Color.FromArgb(0, 0xff, 0);
            bc.VerticalLines = false;
            bc.ClearBars();
            
            PageText[0, 0] = "20 MHz";
            PageText[0, 1] = "10 MHz";
            PageText[0, 2] = "5 MHz";
            PageText[0, 3] = "3 MHz";
            PageText[0, 4] = "RETURN";
            bm = new ButtonMenu(this);
            bm.Left = 86 * Width / 100;
            bm.Top = 10;
            bm.Width = 13 * Width / 100;
            bm.Height = Height - 20;
            bm.AddButtons(5);
            bm.BorderColor = Color.FromArgb(0, 0xff, 0);
            bm.ForeColor = Color.FromArgb(0, 0xff, 0);
            // Sets CurrentPage to PAGE_MAIN, so ProcessButtonPress maps the five buttons to
            // choices 0 to 4.
            LoadButtons(0);
            bm.Return += new ReturnEventHandler(bm_Return);

            cm = new ButtonMenu(this);
            cm.Left = 86 * Width / 100;
            cm.Top = 10;
            cm.Width = 13 * Width / 100;
            cm.Height = Height - 20;
            cm.AddButtons(ID_BUTTONS);
            // Starts with no visible cell buttons; LoadIDS activates them once cells have been
            // heard.
            cm.ActiveButtons = 0;
            cm.ArrangeModes();
            cm.BorderColor = Color.FromArgb(0, 0xff, 0);
            cm.ForeColor = Color.FromArgb(0, 0xff, 0);
            cm.Return += new ReturnEventHandler(cm_Return);


        }

        private void lb_Resize(object sender, EventArgs e)
        {
            ListBox l = (ListBox)sender;
            // Picks a font sized between 8.0 and 16.0 for the list's new size, measured against a
            // fixed sample string.
            l.Font = Toolbox.MaxFont(8.0, 16.0, l.Size, "XXXXXXXXXXXXXXXXXXXXXXXXXXX", l.Font);
        }

        private void lb_MeasureItem(object sender, MeasureItemEventArgs e)
        {
            e.ItemHeight = 100;
        }

        private void lb_DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();

            Brush myBrush = Brushes.Black;

            // Matches the rows written by timer1_Tick: 0 is the frequency line, 1 the column
            // header and 2 the first cell; later rows keep the black brush.
            switch (e.Index)
            {
                case 0:
                    myBrush = Brushes.Red;
                    break;

                case 1:
                    myBrush = Brushes.Orange;
                    break;

                case 2:
                    myBrush = Brushes.Purple;
                    break;
            }
            // Print text
            e.Graphics.DrawString(((ListBox)sender).Items[e.Index].ToString(),
                e.Font, myBrush, e.Bounds, StringFormat.GenericDefault);

            // Draw the focus rectangle if appropriate
            e.DrawFocusRectangle();
        }

        private void bm_Return(object sender, ReturnEventArgs e)
        {
            ProcessButtonPress(e.Mode);
        }

        private void cm_Return(object sender, ReturnEventArgs e)
        {
            ProcessIDPress(e.Mode);
        }

        private void ProcessButtonPress(int index)
        {
            // Folds page and button into one key. On page 0, button 2 gives choice 2 and sets
            // 5000, which matches the "5 MHz" label. With PAGE_NONE the key is negative and
            // matches no case.
            int choice = CurrentPage * 100 + index;
            switch (choice)
            {
                case 0:
                    LtePortal.SetBandwidth(20000);
                    break;
                case 1:
                    LtePortal.SetBandwidth(10000);
                    break;
                case 2:
                    LtePortal.SetBandwidth(5000);
                    break;
                case 3:
                    LtePortal.SetBandwidth(3000);
                    break;

                case 4:
                    OnReturn(new ReturnEventArgs(1));
                    break;

            }
        }

        /// <summary>
        /// The button index equals the list index, because LoadIDS labels buttons in lte_item
        /// order. Frequency is scaled by 20, so 751.0 becomes 15020. Return(14) is raised while
        /// ItemLock is still held, so handlers run under the lock.
        /// </summary>
        private void ProcessIDPress(int index)
        {
            ItemLock.WaitOne();
            try
            {
                Settings.SingleID = lte_item[index].ID;
                SingleParms.Frequency = (uint)(lte_item[index].frequency * 20.0);
                SingleParms.Group = lte_item[index].Group;
                SingleParms.Sector = lte_item[index].Sector;
                SingleParms.CyclicPrefix = lte_item[index].CyclicPrefix;
                SingleParms.MultiplexType = lte_item[index].MultiplexType;
                OnReturn(new ReturnEventArgs(14));
            }
            finally
            {
                ItemLock.ReleaseMutex();
            }
        }

        /// <summary>
        /// Writes one PageText row onto the five bm buttons, then records that row as the current
        /// page.
        /// </summary>
        private void LoadButtons(int page)
        {
            for (int i = 0; i <= 4; i++)
            {
                bm.UpdateButton(i, PageText[page, i]);
            }
            CurrentPage = page;
        }

        /// <summary>
        /// Reads lte_item without locking, so callers must hold ItemLock; timer1_Tick does.
        /// </summary>
        private void LoadIDS()
        {
            int i = 0;
            foreach (LteItem l in lte_item)
            {
                // Cells past the last ID button are listed and charted but get no button.
                if (i == ID_BUTTONS)
                    break;
                cm.UpdateButton(i++, l.ID.ToString());
            }
            cm.ActiveButtons = i;
            cm.ArrangeModes();
        }

        private void LTE_Resize(object sender, EventArgs e)
        {
            // Resize can fire before LTE_Load has created the child controls.
            if (cm == null) return;
            // Places the ID buttons on the left and the main menu on the right. The list and chart
            // fill the gap between them, with the list taking about a quarter of the height and
            // the chart sitting below it.
            cm.Left = 30;
            cm.Top = 30;
            cm.Width = 13 * Width / 100;
            cm.Height = Height - 60;

            bm.Left = 83 * Width / 100;
            bm.Top = 30;
            bm.Width = 15 * Width / 100;
            bm.Height = Height - 60;

            lb.Left = cm.Right + 10;
            lb.Width = bm.Left - cm.Right - 20;
            lb.Top = 30;
            lb.Height = (Height/4) -15;

            bc.Left = cm.Right + 10;
            bc.Width = bm.Left - cm.Right - 20;
            bc.Top = lb.Bottom + 10;
            bc.Height = (Bottom - 30) - bc.Top;
        }

        /// <summary>
        /// Runs every 1000 ms and rebuilds the list from scratch under ItemLock.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            ItemLock.WaitOne();
            try
            {
                lb.Items.Clear();
                lb.Items.Add(("Frequency = " + Settings.SingleFrequency.ToString("F02") + " MHz"));
                lb.Items.Add("Cell ID\tGroup\tSector\tBW\tRSSP\tRSSI\tRSRQ");
                // Expires stale cells before listing, so dropped cells vanish from the list, chart
                // and buttons in the same tick.
                WatchDog(5);
                ushort bw;
                foreach (LteItem l in lte_item)
                {
                    // Every row shows the same bandwidth, Settings.LteBandwidth / 1000; for
                    // example, 20000 displays as 20.
                    bw = (ushort)(Settings.LteBandwidth / 1000);
                    string line = l.ID + "\t" +
                                  l.Group + "\t" +
                                  l.Sector + "\t" +
                                  bw + "\t" +
                                  l.rssp.ToString("F01") + "\t" +
                                  l.rssi.ToString("F01") + "\t" +
                                  l.rsrq.ToString("F01");
                    lb.Items.Add(line);
                }
                LoadIDS();
            }
            finally
            {
                ItemLock.ReleaseMutex();
            }
        }

        public void ClearLteItems()
        {
            ItemLock.WaitOne();
            lte_item.Clear();
            ItemLock.ReleaseMutex();
        }

        /// <summary>
        /// An existing ID is replaced in place and a new ID is appended, so each cell keeps its
        /// list position and its button slot.
        /// </summary>
        public void AddLteItem(LteData ld)
        {
            ItemLock.WaitOne();
            IdToMatch = ld.ID;
            int li = lte_item.FindIndex(IdMatch);
            if (li >= 0)
            {
                lte_item[li] = new LteItem(ld);
            }
            else
            {
                LteItem i = new LteItem(ld);
                lte_item.Add(i);
            }
            ItemLock.ReleaseMutex();
        }

        private static bool IdMatch(LteItem li)
        {
            if (IdToMatch == li.ID)
                return true;
            return false;
        }

        /// <summary>
        /// Each pass scans the whole list and notes the last item older than fall_off_time. Removal
        /// happens after the foreach, because changing a list while it is enumerated throws. For
        /// example, with cells last heard 3, 6 and 8 seconds ago and a limit of 5, two passes
        /// remove the 8 and 6 second cells and the third pass ends the loop. Callers must hold
        /// ItemLock.
        /// </summary>
        public void WatchDog(int fall_off_time)
        {
            DateTime dt = DateTime.Now;
            TimeSpan ts;
            LteItem li = null;
            bool removed = false;
            while (true)
            {              
                foreach (LteItem l in lte_item)
                {
                    ts = dt - l.last_packet;
                    if (ts.TotalSeconds > fall_off_time)
                    {
                        li = l;
                        removed = true;
                    }
                }
                if (!removed)
                {
                    break;
                }
                lte_item.Remove(li);
                bc.RemoveBar(li.ID);
                bc.Invalidate();
                removed = false;
            }
        }

        /// <summary>
        /// Draws a rounded green frame inset 20 pixels from each edge.
        /// </summary>
        private void LTE_SINGLE_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            using (Pen p = new Pen(Color.Lime, 5))
                Toolbox.DrawRoundRect(g,p, 20, 20, Width - 40, Height-40, 20);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                // components owns timer1, so disposing it also stops the ticks.
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The timer is enabled here, so ticks run independently of Restore and Hibernate.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            this.timer1.Enabled = true;
            this.timer1.Interval = 1000;
            this.timer1.Tick += new EventHandler(this.timer1_Tick);
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.Black;
            this.Name = "LTE_SINGLE";
            this.Size = new Size(649, 462);
            this.Load += new EventHandler(this.LTE_Load);
            this.Paint += new PaintEventHandler(this.LTE_SINGLE_Paint);
            this.Resize += new EventHandler(this.LTE_Resize);
            this.ResumeLayout(false);
        }
    }
}
