/*
 * LteScreen ties a screen to an ILTE portal: Restore sends the screen's mode and sub-mode,
 * subscribes NewLteData and then shows the screen, while Hibernate unsubscribes before hiding it.
 * Each derived screen filters the incoming records in NewLteData, using BasicInfoLoaded,
 * MultipathLoaded and Settings.SingleID. LTE keeps a list of cells and prunes it on a one-second
 * timer, while the other screens show only the chosen cell. Navigation works only through OnReturn
 * with mode numbers, and the LTE, LTE_ID, Multipath and IndTemporal screens return to one another
 * through 13 to 17.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DorvoNia
{
    /// <summary>
    /// An LTE screen: Restore asks the unit for the screen's mode and takes the LTE data;
    /// Hibernate lets the data go.
    /// </summary>
    public abstract class LteScreen : MenuScreen
    {
        /// <summary>
        /// This is protected so that a derived screen can also queue frequencies through it, as the
        /// LTE screen does.
        /// </summary>
        protected ILTE LtePortal;
        private byte Mode;
        private byte SubMode;

        protected LteScreen(ILTE l, byte mode, byte submode, Color frame, params string[] buttons)
            : base(frame, buttons)
        {
            LtePortal = l;
            Mode = mode;
            SubMode = submode;
        }

        public override void Restore()
        {
            LtePortal.SetMode(Mode, SubMode);
            // With YFLTE_LTE, Attach removes the handler before adding it, so a second Restore
            // without a Hibernate between does not deliver each record twice.
            LtePortal.Attach(NewLteData);
            base.Restore();
        }

        public override void Hibernate()
        {
            // Delegate equality lets this method group remove the subscription that Restore added,
            // so a hidden screen gets no more records.
            LtePortal.Detach(NewLteData);
            base.Hibernate();
        }

        protected abstract void NewLteData(object sender, LteData ld);
    }

    /// <summary>
    /// Mode 1: the scan over the frequency list. Every cell heard is a bar by cell ID and a row,
    /// in its frequency's colour; a cell silent for a few seconds is dropped. The buttons are
    /// FREQ LIST, one per list frequency (that frequency's cells, mode 13) and RETURN.
    /// </summary>
    public class LTE : LteScreen
    {
        /// <summary>
        /// The timer checks ages once a second, so a silent cell stays visible for between 5 and 6
        /// seconds.
        /// </summary>
        private const int FALL_OFF_SECONDS = 5;
        /// <summary>
        /// The menu has MAX_FREQUENCIES + 2 = 18 slots: FREQ LIST, up to 16 frequencies, and
        /// RETURN.
        /// </summary>
        private const int MAX_FREQUENCIES = 16;

        private BarChart bc;
        private ListBox lb;
        private List<LteItem> Cells = new List<LteItem>();
        private List<Color> RowColors = new List<Color>();
        private Timer RefreshTimer = new Timer();
        /// <summary>
        /// The value -1 forces ShowRows to relabel the buttons on its next call. ButtonPress also
        /// reads ShownCount as the number of frequency buttons.
        /// </summary>
        private int ShownCount = -1;

        public LTE(Control c, ILTE l)
            : base(l, DorvoNia.LTE_MODE, DorvoNia.LSM_FREQUENCY_LIST, Color.Lime, new string[MAX_FREQUENCIES + 2])
        {
            lb = AddList();
            // Owner drawing lets each row take its own colour from RowColors.
            lb.DrawMode = DrawMode.OwnerDrawFixed;
            lb.ItemHeight = 20;
            lb.Font = new Font(FontFamily.GenericMonospace, 11, FontStyle.Bold, GraphicsUnit.Point);
            lb.DrawItem += new DrawItemEventHandler(lb_DrawItem);

            bc = new BarChart(this);
            bc.SetDataRangeY(-20, -120);
            // The X range 0 to 503 covers the 504 LTE physical cell IDs that the bars are keyed
            // by.
            bc.SetDataRangeX(0, 503);
            bc.SetGridRangeX(0, 503);
            bc.SetGridRangeY(2, 122);
            bc.VerticalLines = false;

            RefreshTimer.Interval = 1000;
            RefreshTimer.Tick += new EventHandler(RefreshTimer_Tick);
            Parent = c;
        }

        public override void Restore()
        {
            // Each return to this screen starts with no cells or bars. Resetting ShownCount makes
            // the buttons follow any change to the frequency list in Settings.
            Cells.Clear();
            bc.ClearBars();
            ShownCount = -1;
            RefreshTimer.Enabled = true;
            // The header row and buttons are built before base.Restore makes the screen visible.
            ShowRows();
            base.Restore();
        }

        public override void Hibernate()
        {
            // This stops pruning while the screen is hidden, and the base then detaches the
            // handler.
            RefreshTimer.Enabled = false;
            base.Hibernate();
        }

        protected override void NewLteData(object sender, LteData ld)
        {
            if (!ld.BasicInfoLoaded)
                return;
            LteItem item = new LteItem(ld);
            // A cell is keyed by ID and frequency index, but its bar is keyed by ID alone. For
            // example, ID 101 heard on index 0 and index 2 makes two rows but only one bar, whose
            // height and colour come from whichever record arrived last.
            int i = Cells.FindIndex(x => x.ID == item.ID && x.FrequencyIndex == item.FrequencyIndex);
            if (i >= 0)
                Cells[i] = item;
            else
                Cells.Add(item);
            // The cast truncates toward zero, so an RSSI of -87.9 dB becomes a bar at -87.
            bc.AddBar(item.ID, (int)item.rssi, FrequencyColor(item.FrequencyIndex));
            bc.Invalidate();
        }

        private static Color FrequencyColor(int index)
        {
            // The modulo wraps the index: if FrequencyColor had 8 entries, index 9 would take
            // entry 1.
            return Settings.FrequencyColor[index % Settings.FrequencyColor.Length];
        }

        private void RefreshTimer_Tick(object sender, EventArgs e)
        {
            DateTime now = DateTime.Now;
            // FindAll returns a separate list, so removing items from Cells inside this loop does
            // not disturb the enumeration.
            foreach (LteItem old in Cells.FindAll(x => (now - x.last_packet).TotalSeconds > FALL_OFF_SECONDS))
            {
                Cells.Remove(old);
                // A bar is removed only when no other frequency still has a cell with that ID.
                if (!Cells.Exists(x => x.ID == old.ID))
                    bc.RemoveBar(old.ID);
            }
            bc.Invalidate();
            // The rows are rebuilt only here and in Restore, so the list refreshes once a second
            // while the bars follow every record.
            ShowRows();
        }

        /// <summary>
        /// The rows, and the frequency buttons whenever the list's length has changed.
        /// </summary>
        private void ShowRows()
        {
            lb.BeginUpdate();
            lb.Items.Clear();
            RowColors.Clear();
            lb.Items.Add("FREQ(MHz) ID   GROUP SECT  RSSI   RSRP   RSRQ");
            // RowColors stays parallel to lb.Items: entry 0 is the white header and entry n+1
            // belongs to Cells[n], which lb_DrawItem relies on.
            RowColors.Add(Color.White);
            foreach (LteItem l in Cells)
            {
                lb.Items.Add(string.Format("{0,9:F2} {1,-4} {2,-5} {3,-4} {4,6:F1} {5,6:F1} {6,6:F1}",
                    l.frequency, l.ID, l.Group, l.Sector, l.rssi, l.rssp, l.rsrq));
                RowColors.Add(FrequencyColor(l.FrequencyIndex));
            }
            lb.EndUpdate();

            // The count is capped at 16 so that button indices stay within the 18 slots.
            int count = Math.Min((int)Settings.FrequencyCount, MAX_FREQUENCIES);
            // The buttons are relabelled only when the count changes, not on every tick.
            if (count != ShownCount)
            {
                bm.UpdateButton(0, "FREQ LIST");
                for (int i = 0; i < count; i++)
                {
                    bm.UpdateButton(i + 1, Settings.Frequencies[i].ToString("F02"));
                    bm.UpdateButton(i + 1, FrequencyColor(i), Color.Black);
                }
                bm.UpdateButton(count + 1, "RETURN");
                bm.UpdateButton(count + 1, FrameColor, Color.Black);
                // With 3 frequencies, buttons 0 to 4 are FREQ LIST, three frequencies and RETURN,
                // and ActiveButtons becomes 5.
                bm.ActiveButtons = count + 2;
                bm.ArrangeModes();
                ShownCount = count;
            }
        }

        private void lb_DrawItem(object sender, DrawItemEventArgs e)
        {
            // DrawItem can arrive with index -1, for example on an empty list, and it must never
            // read past RowColors.
            if (e.Index < 0 || e.Index >= RowColors.Count)
                return;
            // The background is always filled black, so no selection highlight is drawn.
            e.Graphics.FillRectangle(Brushes.Black, e.Bounds);
            using (Brush b = new SolidBrush(RowColors[e.Index]))
                e.Graphics.DrawString((string)lb.Items[e.Index], lb.Font, b, e.Bounds.X, e.Bounds.Y);
        }

        /// <summary>
        /// With 3 frequencies, index 0 goes to mode 12, and index 2 queues Settings.Frequencies[1]
        /// and goes to mode 13. Index 4 (RETURN) goes to -1.
        /// </summary>
        protected override void ButtonPress(int index)
        {
            if (index == 0)
                OnReturn(12);
            else if (index <= ShownCount)
            {
                LtePortal.QueueFrequency(Settings.Frequencies[index - 1]);
                OnReturn(13);
            }
            else
                OnReturn(-1);
        }

        protected override void LayoutContent(Rectangle area)
        {
            // In a 600-pixel-tall area starting at y 30, the list takes 200 pixels and ends at
            // 230, and the chart starts at 240 with a height of 390.
            lb.SetBounds(area.Left, area.Top, area.Width, area.Height / 3);
            bc.SetBounds(area.Left, lb.Bottom + 10, area.Width, area.Bottom - lb.Bottom - 10);
        }
    }

    /// <summary>
    /// Mode 14: the chosen cell's values (Settings.SingleID) from its LTE data records.
    /// </summary>
    public class LTE_ID : LteScreen
    {
        private ListBox lb;
        /// <summary>
        /// This is the latest record for the chosen cell, or null until one arrives.
        /// </summary>
        private LteData Last;

        public LTE_ID(Control c, ILTE l)
            : base(l, DorvoNia.LTE_SINGLE_MODE, DorvoNia.LSM_ID, Color.Lime, "MULTIPATH", "SPECTRUM", "TEMPORAL", "RETURN")
        {
            lb = AddList();
            lb.Font = new Font(FontFamily.GenericMonospace, 16, FontStyle.Bold, GraphicsUnit.Point);
            Parent = c;
        }

        public override void Restore()
        {
            // Clearing it keeps a record from the previous visit off the screen, so the screen
            // shows the waiting text.
            Last = null;
            ShowCell();
            base.Restore();
        }

        protected override void NewLteData(object sender, LteData ld)
        {
            if (ld.BasicInfoLoaded && ld.ID == Settings.SingleID)
            {
                Last = ld;
                ShowCell();
            }
        }

        private void ShowCell()
        {
            // The header uses the chosen frequency from Settings, not the frequency in the record.
            string header = "Frequency     = " + Settings.SingleFrequency.ToString("F02") + " MHz";
            if (Last == null)
            {
                ShowLines(lb, header, "Cell ID       = " + Settings.SingleID, "", "Waiting for the cell...");
                return;
            }
            // LteItem provides the dB conversions. SS_Total and SS_Corr get only the sixteenths
            // scaling, without the 12-subcarrier gain.
            LteItem l = new LteItem(Last);
            ShowLines(lb, header,
                "Cell ID       = " + l.ID,
                "Group         = " + l.Group,
                "Sector        = " + l.Sector,
                "Cyclic Prefix = " + (l.CyclicPrefix == LteData.CP_EXTENDED ? "Extended" : "Normal"),
                "Duplex        = " + (l.MultiplexType == LteData.MT_FDD ? "FDD" : "TDD"),
                "RSSI          = " + l.rssi.ToString("F1") + " dB",
                "RSRP          = " + l.rssp.ToString("F1") + " dB",
                "RSRQ          = " + l.rsrq.ToString("F1") + " dB",
                "SS Total      = " + LteItem.ToDb(Last.SS_Total).ToString("F1") + " dB",
                "SS Corrected  = " + LteItem.ToDb(Last.SS_Corr).ToString("F1") + " dB");
        }

        protected override void ButtonPress(int index)
        {
            // The buttons map as MULTIPATH to 15, SPECTRUM to 16, TEMPORAL to 17 and RETURN (index
            // 3) to 13.
            OnReturn(index == 3 ? 13 : 15 + index);
        }

        protected override void LayoutContent(Rectangle area)
        {
            lb.Bounds = area;
        }
    }

    /// <summary>
    /// Mode 15: the chosen cell's 64 CIR taps in dB below the strongest. A sideways swipe moves to
    /// the neighbouring analysis screen.
    /// </summary>
    public class Multipath : LteScreen
    {
        /// <summary>
        /// NewLteData reads ld.Mp[0] to ld.Mp[63].
        /// </summary>
        private const int TAPS = 64;
        private MultipathGrid mg;

        public Multipath(Control c, ILTE l)
            : base(l, DorvoNia.LTE_SINGLE_MODE, DorvoNia.LSM_MULTIPATH, Color.Aqua, "RETURN")
        {
            mg = new MultipathGrid(this);
            mg.AllocateArrays(TAPS);
            mg.SetDataRangeX(0, TAPS);
            mg.SetDataRangeY(0, -60);
            mg.TopLegendStr = "Multipath";
            mg.BottomLegendStr = "Delay";
            mg.LeftLegendStr = "dB";
            mg.Slide += new MultipathGrid.SlideEventHandler(mg_Slide);
            Parent = c;
        }

        protected override void NewLteData(object sender, LteData ld)
        {
            // A record with basic info must carry the chosen ID, while a multipath-only record is
            // accepted because it has no ID to compare.
            if (!ld.MultipathLoaded || (ld.BasicInfoLoaded && ld.ID != Settings.SingleID))
                return;
            // Because max starts at 0, a record whose taps are all zero draws every tap at -60.
            double max = 0;
            for (int i = 0; i < TAPS; i++)
                max = Math.Max(max, ld.Mp[i].Magnitude());
            for (uint i = 0; i < TAPS; i++)
            {
                double m = ld.Mp[i].Magnitude();
                // This gives amplitude in dB relative to the strongest tap. The strongest tap is
                // 0, a tap at half of it is 20 log10 0.5 = -6.02, which truncates to -6, and a tap
                // at 1/2000 of it gives -66, which the next line raises to -60.
                int dB = (m > 0 && max > 0) ? (int)(20.0 * Math.Log10(m / max)) : -60;
                mg.SetPoint(i, i, Math.Max(dB, -60));
            }
            // The ID comes from Settings and the frequency comes from the record.
            mg.SetTextLine(1, "ID " + Settings.SingleID + " at " + ld.CurrentFrequency.ToString("F02") + " MHz");
            mg.Display();
        }

        private void mg_Slide(object sender, MultipathGrid.SlideEventArgs e)
        {
            // A positive direction goes back to the cell values (14), and any other direction goes
            // to mode 16.
            OnReturn(e.Direction > 0 ? 14 : 16);
        }

        protected override void ButtonPress(int index)
        {
            OnReturn(14);
        }

        protected override void LayoutContent(Rectangle area)
        {
            mg.Bounds = area;
            mg.InitializePointsX(0);
        }
    }

    /// <summary>
    /// Mode 17: the chosen cell's RSRP, RSSI and RSRQ over its latest records, as three traces.
    /// </summary>
    public class IndTemporal : LteScreen
    {
        /// <summary>
        /// The traces show at most the last 100 records for the cell.
        /// </summary>
        private const int SAMPLES = 100;
        private Grid g;
        private List<LteItem> History = new List<LteItem>();

        public IndTemporal(Control c, ILTE l)
            : base(l, DorvoNia.LTE_SINGLE_MODE, DorvoNia.LSM_ID, Color.Aqua, "RETURN")
        {
            g = new Grid(this);
            g.FollowTraceSettings = false;
            g.SetDataRangeX(0, SAMPLES);
            g.SetDataRangeY(0, -140);
            g.TopLegendStr = "RSRP (yellow), RSSI (cyan), RSRQ (magenta)";
            g.BottomLegendStr = "Records";
            g.LeftLegendStr = "dB";
            g.DrawColor = Color.Yellow;
            Parent = c;
        }

        public override void Restore()
        {
            // The history and traces 0 to 2 are reset on every Restore, so the plot restarts
            // empty.
            History.Clear();
            for (int n = 0; n < 3; n++)
                g.InitializePoints(n);
            base.Restore();
        }

        protected override void NewLteData(object sender, LteData ld)
        {
            if (!ld.BasicInfoLoaded || ld.ID != Settings.SingleID)
                return;
            History.Add(new LteItem(ld));
            // Once the window is full, each new record drops the oldest, so x = 0 is always the
            // oldest record kept.
            if (History.Count > SAMPLES)
                History.RemoveAt(0);
            // Every point is rewritten for each record because each sample moves one place left
            // after RemoveAt(0). Trace 0 is RSRP, trace 1 is RSSI and trace 2 is RSRQ, and each
            // value truncates, so -95.7 becomes -95.
            for (int i = 0; i < History.Count; i++)
            {
                g.SetPoint(0, (uint)i, (uint)i, (int)History[i].rssp);
                g.SetPoint(1, (uint)i, (uint)i, (int)History[i].rssi);
                g.SetPoint(2, (uint)i, (uint)i, (int)History[i].rsrq);
            }
            g.SetTextLine(1, "ID " + ld.ID + "  RSRP " + History[History.Count - 1].rssp.ToString("F1") +
                "  RSSI " + History[History.Count - 1].rssi.ToString("F1") + "  RSRQ " + History[History.Count - 1].rsrq.ToString("F1"));
            g.Display();
        }

        protected override void ButtonPress(int index)
        {
            OnReturn(14);
        }

        protected override void LayoutContent(Rectangle area)
        {
            g.Bounds = area;
        }
    }
}
