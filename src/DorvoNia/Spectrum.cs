/*
 * A WinForms user control that shows a live spectrum trace on a Grid, with a five-button soft-key
 * menu (ButtonMenu) on the right and two status list boxes below. Spectrum chunks reach
 * NewSpectrumData through the ISpectrum portal once Restore attaches it. That handler syncs the
 * shared Settings, fills the Rssi buffer, plots up to three traces, tracks the sweep peak and
 * updates marker readouts. Button presses go through bm_Return to ProcessButtonPress, which
 * switches pages, changes span directly, or sets DataPending/DataType and raises Return so another
 * screen collects a value; Restore applies that value when the control comes back. Status text is
 * rebuilt only on timer1 ticks, driven by the Update1Needed and Update2Needed flags.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DorvoNia
{
    public partial class Spectrum : UserControl
    {
        /// <summary>
        /// Page numbers index rows of PageText and are combined with the button index as
        /// CurrentPage*100+index in ProcessButtonPress; for example, PAGE_MARKER button 3 decodes
        /// as 1003. Any new page must stay below 50, the row count of PageText, and below 100
        /// buttons per page.
        /// </summary>
        const int PAGE_NONE = -1;
        const int PAGE_MAIN = 0;
        const int PAGE_FREQ_1 = 1;
        const int PAGE_SPAN_1 = 2;
        const int PAGE_AMPL_1 = 3;
        const int PAGE_MAIN_2 = 4;
        const int PAGE_MAIN_3 = 5;
        const int PAGE_MAIN_4 = 6;
        const int PAGE_MARKER = 10;

        /// <summary>
        /// Restore switches on DataType using Settings.MenuStates values, not these names, so a DT
        /// value only takes effect where it equals the matching MenuStates member. DT_NONE and
        /// DT_CENTER share the value 1.
        /// </summary>
        const int DT_NONE = 1;
        const int DT_CENTER = 1;
        const int DT_SPAN = 2;
        const int DT_START = 3;
        const int DT_STOP = 4;
        const int DT_TRACES = 5;
        const int DT_RESBW = 6;
        const int DT_REFLVL = 7;
        const int DT_SMOOTH = 8;
        const int DT_SCRAVG = 9;
        const int DT_TRIGGER = 10;

        ButtonMenu bm;
        /// <summary>
        /// One row per page and one column per button; an empty string gives that button a blank
        /// label, and its press matches no case in ProcessButtonPress.
        /// </summary>
        string[,] PageText = new string[50, 5];
        /// <summary>
        /// Stays PAGE_NONE until Spectrum_Load calls LoadButtons(PAGE_MAIN); a press decoded
        /// against -1 gives -100+index, which matches no case.
        /// </summary>
        int CurrentPage = PAGE_NONE;

        ISpectrum SpecPortal;

        int x, y;
        Grid g;
        
        /// <summary>
        /// Bin range covered by Rssi and the averaging buffers; these starting values stand only
        /// until InitializeSpectrumMemory replaces them from the first chunk.
        /// </summary>
        uint RangeStepMin = 48000;
        uint RangeStepMax = 50000;
        uint Range = 2000;
        /// <summary>
        /// Running peak of the sweep in progress; it is published to Settings at the start of the
        /// next sweep, then reset to -130 and the lowest bin.
        /// </summary>
        Int16 TempMaxRssi = -130;
        public uint TempMaxRssiBin = 0;
        Int16[] Rssi;
        Int16[] ScrAvgTotal;
        LinkedList<Int16>[] ScrAvgVals;

        /// <summary>
        /// DataPending and DataType remember which value the entry screen raised by Return is
        /// collecting, so Restore knows what to apply; FirstData forces buffer allocation on the
        /// first chunk.
        /// </summary>
        bool DataPending = false;
        bool FirstData = true;
        int DataType = DT_NONE;

        /// <summary>
        /// Raised through OnReturn with the mode number ProcessButtonPress chooses, such as -1 from
        /// the main page RETURN button; OnReturn calls it without a null check, so a handler must
        /// be attached before such a button is pressed.
        /// </summary>
        public event ReturnEventHandler Return;

        /// <summary>
        /// Only stores the parent and portal; the data handler is attached later by Restore, not
        /// here.
        /// </summary>
        public Spectrum(Control c, ISpectrum s)
        {
            InitializeComponent();
            
            this.Parent = c;
            SpecPortal = s;
        }

        /// <summary>
        /// Draws a yellow rounded frame with a 5 px pen, inset 20 px from each edge.
        /// </summary>
        private void Spectrum_Paint(object sender, PaintEventArgs e)
        {
            Graphics gr = e.Graphics;           
            
            using (Pen rectpen = new Pen(Color.Yellow, 5))
                Toolbox.DrawRoundRect(gr, rectpen, 20, 20, Width-40, Height-40, 20);
        }

        /// <summary>
        /// Builds the grid and menu sized from the control's current size. Resize later lays them
        /// out with different proportions, for example an 843 px wide control gives a grid 696 px
        /// wide here.
        /// </summary>
        private void Spectrum_Load(object sender, EventArgs e)
        {
            g = new Grid(this);

            g.Left = 10;
            g.Width = 85 * this.Width / 100-20;
            g.Top = 10;
            g.Height = 8 * this.Height / 10;

            // The Y axis spans 50 dB below the reference level; the X range is a placeholder until
            // the first chunk sets it.
            g.SetDataRangeY(Settings.ReferenceLevel, Settings.ReferenceLevel-50);
            g.SetDataRangeX(48000, 50000);

            g.SetGridRangeX(2, 202);
            g.SetGridRangeY(2, 122);
            g.InitializePoints(0);

            PageText[PAGE_MAIN, 0] = "FREQUENCY";PageText[PAGE_MAIN, 1] = "SPAN";PageText[PAGE_MAIN, 2] = "AMPLITUDE";PageText[PAGE_MAIN, 3] = "MORE";PageText[PAGE_MAIN, 4] = "RETURN";
            PageText[PAGE_FREQ_1, 0] = "CENTER";PageText[PAGE_FREQ_1, 1] = "START";PageText[PAGE_FREQ_1, 2] = "STOP";PageText[PAGE_FREQ_1, 3] = "";PageText[PAGE_FREQ_1, 4] = "BACK";
            PageText[PAGE_SPAN_1, 0] = "SPAN";PageText[PAGE_SPAN_1, 1] = "SPAN ZOOM";PageText[PAGE_SPAN_1, 2] = "FULL SPAN";PageText[PAGE_SPAN_1, 3] = "LAST SPAN";PageText[PAGE_SPAN_1, 4] = "BACK";
            PageText[PAGE_AMPL_1, 0] = "REF LVL";PageText[PAGE_AMPL_1, 1] = "";PageText[PAGE_AMPL_1, 2] = "";PageText[PAGE_AMPL_1, 3] = "";PageText[PAGE_AMPL_1, 4] = "BACK";
            PageText[PAGE_MAIN_2, 0] = "RES BW"; PageText[PAGE_MAIN_2, 1] = "VID SM";PageText[PAGE_MAIN_2, 2] = "SCR AVG"; PageText[PAGE_MAIN_2, 3] = "MORE";PageText[PAGE_MAIN_2, 4] = "BACK";
            PageText[PAGE_MAIN_3, 0] = "TRACES"; PageText[PAGE_MAIN_3, 1] = "MARKER";PageText[PAGE_MAIN_3, 2] = "DELTA";PageText[PAGE_MAIN_3, 3] = "MORE";PageText[PAGE_MAIN_3, 4] = "BACK";
            PageText[PAGE_MAIN_4, 0] = "TRIGGER"; PageText[PAGE_MAIN_4, 1] = "";PageText[PAGE_MAIN_4, 2] = "";PageText[PAGE_MAIN_4, 3] = "";PageText[PAGE_MAIN_4, 4] = "BACK";
            PageText[PAGE_MARKER, 0] = "ON/OFF"; PageText[PAGE_MARKER, 1] = "CENTER";PageText[PAGE_MARKER, 2] = "PEAK";PageText[PAGE_MARKER, 3] = "TRACK";PageText[PAGE_MARKER, 4] = "BACK";

            // AddButtons(5) must run before LoadButtons, which relabels indices 0 to 4.
            bm = new ButtonMenu(this);
            bm.Left = 86 * this.Width / 100;
            bm.Top = 10;
            bm.Width = 13 * this.Width / 100;
            bm.Height = this.Height - 20;
            bm.AddButtons(5);
            
            LoadButtons(PAGE_MAIN);
            // Menu presses are routed into ProcessButtonPress from here on.
            bm.Return += new ReturnEventHandler(bm_Return);

            // Fills both status boxes at once rather than waiting up to a second for timer1.
            UpdateStatus();
            UpdateStatus2();
        }

        void bm_Return(object sender, ReturnEventArgs e)
        {
            ProcessButtonPress(e.Mode);
        }
        /// <summary>
        /// Shows centre and span converted from Hz to MHz with four decimals, so 2400000000 Hz
        /// reads "2400.0000 MHz"; ResBW is shown as it is stored, labelled kHz.
        /// </summary>
        void UpdateStatus()
        {
            lbSpectrumInfo1.Items.Clear();
            double temp = Settings.CenterHz/1e6;
            lbSpectrumInfo1.Items.Add("CENTER: " + temp.ToString("F04") + " MHz");

            temp = Settings.SpanHz / 1e6;
            lbSpectrumInfo1.Items.Add("SPAN  : " + temp.ToString("F04") + " MHz");

            lbSpectrumInfo1.Items.Add("RES BW  : " + Settings.ResBW + " kHz");
        }
        void UpdateStatus2()
        {
            lbSpectrumInfo2.Items.Clear();
            double temp = Settings.StartHz / 1e6;
            lbSpectrumInfo2.Items.Add("START : " + temp.ToString("F04") + " MHz");

            temp = Settings.StopHz / 1e6;
            lbSpectrumInfo2.Items.Add("STOP  : " + temp.ToString("F04") + " MHz");

            lbSpectrumInfo2.Items.Add("REF LVL : " + Settings.ReferenceLevel + " dBm");
            
        }
        /// <summary>
        /// Decodes a press from the current page and button index: PAGE_MAIN_2 button 2 gives 402,
        /// which opens the screen-average list. Keys with no case do nothing. The locals x and y
        /// hide the fields of the same names.
        /// </summary>
        void ProcessButtonPress(int index)
        {
            int temp = CurrentPage * 100 + index;

            UInt16 x;
            int y;

            switch (temp)
            {
                case PAGE_MAIN * 100 + 0:   LoadButtons(PAGE_FREQ_1);                   break;
                case PAGE_MAIN * 100 + 1:   LoadButtons(PAGE_SPAN_1);                   break;
                case PAGE_MAIN * 100 + 2:   LoadButtons(PAGE_AMPL_1);                   break;
                case PAGE_MAIN * 100 + 3:   LoadButtons(PAGE_MAIN_2);                   break;
                case PAGE_MAIN * 100 + 4:   OnReturn(new ReturnEventArgs(-1)); break;

                // Frequency entries only record what is wanted and hand over with mode 9; the new
                // value is applied in Restore.
                case PAGE_FREQ_1 * 100 + 0: DataPending = true; DataType = DT_CENTER; OnReturn(new ReturnEventArgs(9));  break;
                case PAGE_FREQ_1 * 100 + 1: DataPending = true; DataType = DT_START; OnReturn(new ReturnEventArgs(9));  break;
                case PAGE_FREQ_1 * 100 + 2: DataPending = true; DataType = DT_STOP; OnReturn(new ReturnEventArgs(9));  break;
                case PAGE_FREQ_1 * 100 + 4: LoadButtons(PAGE_MAIN);                     break;

                case PAGE_SPAN_1 * 100 + 0: DataPending = true; DataType = DT_SPAN; OnReturn(new ReturnEventArgs(9)); break;
                // SPAN ZOOM keeps the current span in LastSpanHz, then halves it; a 20 MHz span
                // becomes 10 MHz and the portal is sent 10.0 in MHz.
                case PAGE_SPAN_1 * 100 + 1:
                    Settings.LastSpanHz = Settings.SpanHz;
                    if (Settings.SpanHz / 2 > 0)
                    {
                            
                        Settings.SpanHz /= 2;
                        SpecPortal.SetSpan(Settings.SpanHz / 1e6);
                    }
                    else MessageBox.Show("Minimum Zoom Span Reached");

                    // Set on every path so timer1 redraws the centre/span box on its next tick.
                    Update1Needed = true;
                    break;
                // FULL SPAN remembers the current span as last span before jumping to FullSpanHz.
                case PAGE_SPAN_1 * 100 + 2:  
                    Settings.LastSpanHz = Settings.SpanHz;
                    Settings.SpanHz = Settings.FullSpanHz;
                    
                    SpecPortal.SetSpan(Settings.SpanHz / 1e6);
                    Update1Needed = true;
                    break;
                // LAST SPAN restores the remembered span and also makes it the new full span.
                case PAGE_SPAN_1 * 100 + 3:
                    Settings.SpanHz = Settings.LastSpanHz;
                    Settings.FullSpanHz = Settings.SpanHz;

                    SpecPortal.SetSpan(Settings.SpanHz / 1e6);
                    Update1Needed = true;
                    break;


                // Fills the shared Settings.Range list with six reference levels from -20 to -70
                // dBm for the selection screen opened by mode 10. The preset index is overwritten
                // by IndexOf, which yields -1 when the current level is not one of these strings.
                case PAGE_AMPL_1 * 100 + 0: Settings.Range.EntryIndex = 0;
                    Settings.Range.Units = "dBm"; Settings.Range.Title = "Reference Level"; Settings.Range.Entry.Clear();
                    Settings.Range.Entry.Add("-20"); Settings.Range.Entry.Add("-30"); Settings.Range.Entry.Add("-40"); Settings.Range.Entry.Add("-50");
                    Settings.Range.Entry.Add("-60"); Settings.Range.Entry.Add("-70"); Settings.Range.EntryIndex = Settings.Range.Entry.IndexOf(Settings.ReferenceLevel.ToString()); 
                    DataPending = true; DataType = DT_REFLVL; OnReturn(new ReturnEventArgs(10));   break;
                case PAGE_AMPL_1 * 100 + 4: LoadButtons(PAGE_MAIN);                     break;

                // Same pattern for resolution bandwidth; the preset 4 is replaced by the position
                // of the current ResBW, or -1 if it is not listed.
                case PAGE_MAIN_2 * 100 + 0: Settings.Range.EntryIndex = 4;
                    Settings.Range.Units = "kHz"; Settings.Range.Title = "Resolution Bandwidth"; Settings.Range.Entry.Clear();
                    Settings.Range.Entry.Add("1000"); Settings.Range.Entry.Add("500"); Settings.Range.Entry.Add("300"); Settings.Range.Entry.Add("100");
                    Settings.Range.Entry.Add("50"); Settings.Range.EntryIndex = Settings.Range.Entry.IndexOf(Settings.ResBW.ToString()); 
                    DataPending = true; DataType = DT_RESBW; OnReturn(new ReturnEventArgs(10));   break;
                // Offers eleven smoothing widths of ResBW*n for n = 21, 19, …, 1; with ResBW 100
                // that is 2100 down to 100. The current choice is found as VideoSmoothing*ResBW:
                // VideoSmoothing 5 gives 500, matched at n=5, index 8. If nothing matches,
                // EntryIndex keeps whatever it held before.
                case PAGE_MAIN_2 * 100 + 1:
                    Settings.Range.Units = "kHz"; Settings.Range.Title = "Video Smoothing"; Settings.Range.Entry.Clear();
                    UInt16 temp1 = 0;
                    for (int n = 21; n >= 1; n -= 2)
                    {
                        x = (ushort)(Settings.ResBW * n);
                        Settings.Range.Entry.Add(x.ToString());
                        if(x == Settings.VideoSmoothing*Settings.ResBW)
                        {
                            Settings.Range.EntryIndex = temp1;
                        }
                        temp1++;
                    }
                    DataPending = true; DataType = DT_SMOOTH; OnReturn(new ReturnEventArgs(10)); break;
                // Entries run from 20 down to 1, so index 20 - ScreenAverage points at the current
                // value; ScreenAverage 5 gives index 15, which holds "5".
                case PAGE_MAIN_2 * 100 + 2:
                    Settings.Range.EntryIndex = 20 - Settings.ScreenAverage;
                    Settings.Range.Units = ""; Settings.Range.Title = "Screen Average"; Settings.Range.Entry.Clear();
                    Settings.Range.Entry.Add("20"); Settings.Range.Entry.Add("19"); Settings.Range.Entry.Add("18"); Settings.Range.Entry.Add("17");
                    Settings.Range.Entry.Add("16"); Settings.Range.Entry.Add("15"); Settings.Range.Entry.Add("14"); Settings.Range.Entry.Add("13");
                    Settings.Range.Entry.Add("12"); Settings.Range.Entry.Add("11"); Settings.Range.Entry.Add("10"); Settings.Range.Entry.Add("9");
                    Settings.Range.Entry.Add("8"); Settings.Range.Entry.Add("7"); Settings.Range.Entry.Add("6"); Settings.Range.Entry.Add("5");
                    Settings.Range.Entry.Add("4"); Settings.Range.Entry.Add("3"); Settings.Range.Entry.Add("2"); Settings.Range.Entry.Add("1"); 
                    DataPending = true; DataType = DT_SCRAVG; OnReturn(new ReturnEventArgs(10));   break;
                case PAGE_MAIN_2 * 100 + 3: LoadButtons(PAGE_MAIN_3);                   break;
                case PAGE_MAIN_2 * 100 + 4: LoadButtons(PAGE_MAIN);                     break;

                case PAGE_MAIN_3 * 100 + 0: DataPending = true; DataType = DT_TRACES; OnReturn(new ReturnEventArgs(11)); break;
                // MarkerControl chooses whether the marker page and UpdateMarker act on the main
                // marker (1) or the delta marker (2).
                case PAGE_MAIN_3 * 100 + 1: Settings.MarkerControl = 1; LoadButtons(PAGE_MARKER);   break;
                case PAGE_MAIN_3 * 100 + 2: Settings.MarkerControl = 2; LoadButtons(PAGE_MARKER);   break;
                case PAGE_MAIN_3 * 100 + 3: LoadButtons(PAGE_MAIN_4);                   break;

                case PAGE_MAIN_4 * 100 + 0: DataPending = true; DataType = DT_TRIGGER; OnReturn(new ReturnEventArgs(20)); break;

                // Each Settings call changes marker state first, then UpdateMarker pushes the
                // result to the grid.
                case PAGE_MARKER * 100 + 0: Settings.ToggleMarker(); UpdateMarker();    break;
                case PAGE_MARKER * 100 + 1: Settings.CenterMarker(); UpdateMarker();      break;
                case PAGE_MARKER * 100 + 2: Settings.PeakMarker(); UpdateMarker();      break;
                case PAGE_MARKER * 100 + 3: Settings.ToggleTrack(); UpdateMarker();     break;
                case PAGE_MARKER * 100 + 4: LoadButtons(PAGE_MAIN_3);                          break;

                // BACK on these pages returns straight to the main page.
                case PAGE_SPAN_1 * 100 + 4:
                case PAGE_MAIN_3 * 100 + 4:
                case PAGE_MAIN_4 * 100 + 4:                                                             //Return to first page
                    LoadButtons(PAGE_MAIN); break;
            }
        }
        /// <summary>
        /// MarkerControl 1 updates the main marker; any other value updates the delta marker.
        /// </summary>
        void UpdateMarker()
        {
            if (Settings.MarkerControl == 1)
            {
                g.SetMarker(Settings.MarkerBin);
                g.SetMarkerY(Settings.MarkerRSSI);
            }
            else
            {
                g.SetDelta(Settings.DeltaBin);
                g.SetDeltaY(Settings.DeltaRSSI);
            }
        }
        /// <summary>
        /// Relabels all five buttons and records the page, so the next press is decoded against it.
        /// </summary>
        void LoadButtons(int page)
        {
            for (int n = 0; n <= 4; n++)
            {
                bm.UpdateButton(n, PageText[page, n]);
            }
            CurrentPage = page;
        }

        /// <summary>
        /// Detaches the data handler so no chunks are processed while hidden, then collapses and
        /// disables the control; Restore reverses each step, with Dock Fill giving back the size.
        /// </summary>
        public void Hibernate()
        {
            SpecPortal.Detach(NewSpectrumData);
            Dock = DockStyle.None;
            Width = 0;
            Height = 0;
            Visible = false;
            Enabled = false;
        }

        /// <summary>
        /// Data arrives in chunks. A chunk whose FirstBin equals StartBin begins a new sweep, so
        /// the peak gathered over the previous sweep is published first and any marker in Peak
        /// state jumps to it.
        /// </summary>
        void NewSpectrumData(object sender, SpectrumData sd)      //Handles registering new data and preps for display
        {
            try
            {
                if (sd.FirstBin == sd.StartBin)
                {
                    Settings.MaxRssi = TempMaxRssi;
                    Settings.MaxRssiBin = TempMaxRssiBin;
                    if (Settings.MarkerState == (int)Settings.States.Peak)
                    {
                        Settings.MarkerBin = Settings.MaxRssiBin;
                        Settings.MarkerRSSI = Settings.MaxRssi;
                        g.SetMarker(Settings.MarkerBin);
                        g.SetMarkerY(Settings.MarkerRSSI);
                    }
                    if (Settings.DeltaState == (int)Settings.States.Peak)
                    {
                        Settings.DeltaBin = Settings.MaxRssiBin;
                        Settings.DeltaRSSI = Settings.MaxRssi;
                        g.SetDelta(Settings.DeltaBin);
                        g.SetDeltaY(Settings.DeltaRSSI);
                    }
                    TempMaxRssi = -130;
                    TempMaxRssiBin = RangeStepMin;
                    
                }
                // Centre and span are compared in MHz against the stored Hz values; any change
                // flags the first status box for timer1.
                if (sd.Center() != Settings.CenterHz/1e6)
                {
                    Settings.CenterHz = sd.Center() * 1e6;
                    Update1Needed = true;
                }
                if(sd.Span() != Settings.SpanHz/1e6)
                {
                    Settings.SpanHz = sd.Span()*1e6;
                    // A negative full or last span is seeded with the first span reported by the
                    // data.
                    if(Settings.FullSpanHz < 0)
                        Settings.FullSpanHz = Settings.SpanHz;

                    if(Settings.LastSpanHz < 0)
                        Settings.LastSpanHz = Settings.SpanHz;
                    Update1Needed = true;
                }
                // For example, centre 2400 MHz and span 20 MHz give start 2390 MHz and stop
                // 2410 MHz. Besides every chunk until timer1's next tick, these are stored on any
                // chunk whose centre and span no longer match START and STOP.
                double startHz = Settings.CenterHz - Settings.SpanHz/2.0;
                double stopHz = Settings.CenterHz + Settings.SpanHz/2.0;
                if (Update1Needed || Settings.StartHz != startHz || Settings.StopHz != stopHz)
                {
                    Settings.StartHz = startHz;
                    Settings.StopHz = stopHz;
                    Update2Needed = true;
                }


                if (sd.GetResBW() != Settings.ResBW)
                {
                    Update1Needed = true;
                    Settings.ResBW = sd.GetResBW();
                }
                // A new reference level moves the grid's Y window with it, so -30 dBm shows -30
                // down to -80.
                if (sd.RefLevel != Settings.ReferenceLevel)
                {
                    Update2Needed = true;
                    Settings.ReferenceLevel = sd.RefLevel;
                    g.SetDataRangeY(Settings.ReferenceLevel, Settings.ReferenceLevel - 50);
                }

                // Reallocation clears Rssi and all screen-average history, so averaging restarts
                // after any range change.
                if (sd.RangeChanged || FirstData)
                {
                    InitializeSpectrumMemory(sd);
                }

                UInt32 x;
                UInt32 y;
                Int16 z;
                UInt16 n;
                // Bin x = FirstBin + Stride*i and buffer slot y = (x - RangeStepMin)/Stride; with
                // RangeStepMin 48000, FirstBin 48100, Stride 2 and i 3, x is 48106 and y is 53.
                // The subtraction is unsigned, so x must not fall below RangeStepMin.
                for (UInt32 i = 0; i < sd.Length; i++)
                {
                    x = sd.FirstBin + sd.Stride*i;
                    y = (x - RangeStepMin)/sd.Stride;
                    Rssi[y] = sd.rssi[i];
                    // Strictly greater, so on equal levels the earliest bin of the sweep stays the
                    // peak.
                    if (Rssi[y] > TempMaxRssi)
                    {
                        TempMaxRssi = Rssi[y];
                        TempMaxRssiBin = x;
                    }
                    
                    // Each of the three traces plots the sample according to its own state: WRITE
                    // plots raw, MAX keeps the highest via SetPointMax, AVG screen-averages and/or
                    // smooths, while BLANK and VIEW plot nothing.
                    for (n = 0; n < 3; n++)
                    {
                        z = Rssi[y];
                        switch (Settings.Trace[n])
                        {
                            case (int)Settings.TraceState.WRITE:
                                g.SetPoint(n, y, x, z);
                                break;
                            case (int)Settings.TraceState.MAX:
                                g.SetPointMax(n, y, x, z);
                                break;
                            case (int)Settings.TraceState.AVG:
                                {
                                    if (Settings.ScreenAverage > 1)
                                    {
                                        z = UpdateScreenAverage(y);
                                    }

                                    // UpdateVideoSmoothing averages raw Rssi neighbours, so when
                                    // both modes are on its result replaces the screen-averaged
                                    // value rather than smoothing it.
                                    if (Settings.VideoSmoothing > 1)
                                    {
                                        z = UpdateVideoSmoothing(y, z, sd.TotalBins);
                                    }
                                }
                                g.SetPoint(n, y, x, z);
                                break;
                            case (int)Settings.TraceState.BLANK:    break;
                            case (int)Settings.TraceState.VIEW:     break;
                        }
                        // Marker and delta readouts follow trace 0 only, taking the value that
                        // trace computed for the matching bin; for BLANK or VIEW that is the raw
                        // sample.
                        if (n == 0)
                        {
                            if (x == Settings.MarkerBin)
                            {
                                Settings.MarkerRSSI = z;
                                g.SetMarkerY(Settings.MarkerRSSI);
                            }
                            if (x == Settings.DeltaBin)
                            {
                                Settings.DeltaRSSI = z;
                                g.SetDeltaY(Settings.DeltaRSSI);
                            }
                        }
                    }
                    
                    string temps;
                    if(Settings.ScreenAverage > 1)
                    {
                        temps = "Scr Avg = " + Settings.ScreenAverage;
                    }
                    else
                    {
                        temps = "";
                    }
                    g.SetTextLine(2, temps);
                    
                    
                    if (Settings.VideoSmoothing > 1)
                    {
                        int kHz = Settings.VideoSmoothing * Settings.ResBW;
                        temps = "Vid Sm = " + kHz + " kHz";
                    }
                    else
                    {
                        temps = "";
                    }
                    g.SetTextLine(3, temps);

                    if (Settings.MarkerState != (int)Settings.States.OFF)        //Marker State
                    {
                        // Bins are shown as bin*0.05 MHz, so bin 48000 reads 2400 MHz.
                        double markernum = Settings.MarkerBin * 0.05;
                        string markerstr = "Marker: " + markernum + " MHz, " + Settings.MarkerRSSI + " dBm";
                        g.SetTextLine(9, markerstr);
                    }
                    else
                    {
                        g.SetTextLine(9, "");
                    }
                    if (Settings.DeltaState != (int)Settings.States.OFF)        //Delta State
                    {
                        // With delta bin 48010 and marker bin 48000 the offset reads 0.50 MHz; the
                        // power difference is delta minus marker in dBm.
                        double deltanum = Settings.DeltaBin * 0.05 - Settings.MarkerBin * 0.05;
                        double deltapower = Settings.DeltaRSSI - Settings.MarkerRSSI;
                        string deltastr = "Delta: " + deltanum.ToString("F2") + " MHz, " + deltapower + " dBm";
                        g.SetTextLine(10, deltastr);
                    }
                    else
                    {
                        g.SetTextLine(10, "");
                    }
                }

            }
            catch (Exception ex)
            {
                // Any failure in the chunk is shown in a message box and the rest of that chunk is
                // skipped.
                MessageBox.Show(ex.ToString());
            }
            // Repaints after both the normal and the failed path.
            g.Invalidate();
        }

        /// <summary>
        /// One history list and one running total per bin, so each bin's average costs no rescan.
        /// </summary>
        private void ResetScrAvgMemory(UInt32 range)     //Memory Resizing Functions
        {
            ScrAvgVals = new LinkedList<Int16>[range];
            for (int n = 0; n < range; n++)
            {
                ScrAvgVals[n] = new LinkedList<short>();
            }
            ScrAvgTotal = new Int16[range];
            Array.Clear(ScrAvgTotal, 0, ScrAvgTotal.Length);
        }
        /// <summary>
        /// Pushes the newest sample to the front, adds it to the running total, and drops oldest
        /// samples from the back until at most ScreenAverage remain. With history -72, -70,
        /// ScreenAverage 3 and new -74 the total is -216 and the result -72; a further -80 drops
        /// -70, leaving -226/3, truncated to -75.
        /// </summary>
        private Int16 UpdateScreenAverage(UInt32 index)
        {
            try
            {
                ScrAvgVals[index].AddFirst(Rssi[index]);
                ScrAvgTotal[index] += Rssi[index];

                while (ScrAvgVals[index].Count > Settings.ScreenAverage)
                {
                    LinkedListNode<Int16> node = ScrAvgVals[index].Last;
                    ScrAvgTotal[index] -= node.Value;
                    ScrAvgVals[index].RemoveLast();
                }
            }
            catch
            {

            }
            // Integer division truncates toward zero; any exception in the update is swallowed and
            // the division still runs.
            return (Int16)(ScrAvgTotal[index] / ScrAvgVals[index].Count);
        }

        /// <summary>
        /// Converts the kHz width picked from the list into a bin count by integer division: 500
        /// kHz at ResBW 100 gives 5. A zero ResBW sets 1 rather than dividing by zero.
        /// </summary>
        public void SetVideoSmoothing(UInt16 newval)
        {
            UInt16 res = Settings.ResBW;
            if (res != 0)
            {
                Settings.VideoSmoothing = (UInt16)(newval / res);
            }
            else
                Settings.VideoSmoothing = 1;
        }
        /// <summary>
        /// A value of 1 disables smoothing, since NewSpectrumData only smooths when it is above 1.
        /// </summary>
        public void ResetVideoSmoothing()
        {
            Settings.VideoSmoothing = 1;
        }
        /// <summary>
        /// Averages Rssi over the half-open window index-VideoSmoothing/2 to
        /// index+VideoSmoothing/2, clamped to 0 and totalbins. With VideoSmoothing 5 and index 10
        /// it averages slots 8 to 11, four bins, truncating the result.
        /// </summary>
        private Int16 UpdateVideoSmoothing(UInt32 index, Int16 rssi, UInt32 totalbins)
        {
            Int16 total = 0;
            Int16 begin = (Int16)Math.Max(0, index - Settings.VideoSmoothing / 2);
            Int16 end = (Int16)Math.Min(totalbins, index + Settings.VideoSmoothing / 2);
            Int16 bincount = (Int16)(end - begin);
            for (Int16 i = begin; i < end; i++)
            {
                total += Rssi[i];
            }
            return (Int16)(total / bincount);
        }

        /// <summary>
        /// Reattaches the data handler and fills the parent, then applies the value the entry
        /// screen left in Settings.NewValue according to DataType. Frequencies are held in Hz and
        /// sent to the portal in MHz.
        /// </summary>
        public void Restore()
        {
            SpecPortal.Attach(NewSpectrumData);
            Dock = DockStyle.Fill;
            Visible = true;
            Enabled = true;
            if(DataPending)
            {
                switch(DataType)
                {
                    case (int)Settings.MenuStates.FreqCenter:
                        Settings.CenterHz = Settings.NewValue;
                        SpecPortal.SetCenter(Settings.CenterHz/1e6);
                        break;
                    case (int)Settings.MenuStates.FreqSpan:
                        // A newly entered span becomes both the current and full span, and the old
                        // one the last span.
                        Settings.LastSpanHz = Settings.SpanHz;
                        Settings.SpanHz = Settings.NewValue;
                        Settings.FullSpanHz = Settings.SpanHz;

                        SpecPortal.SetSpan(Settings.SpanHz / 1e6);
                        break;
                    case (int)Settings.MenuStates.FreqStart:
                        Settings.StartHz = Settings.NewValue;
                        SpecPortal.SetStart(Settings.StartHz / 1e6);
                        break;
                    case (int)Settings.MenuStates.FreqStop:
                        Settings.StopHz = Settings.NewValue;
                        SpecPortal.SetStop(Settings.StopHz / 1e6);
                        break;
                    case (int)Settings.MenuStates.ResBW:
                        SpecPortal.SetResBW((UInt16)(Settings.NewValue));
                        break;
                    case (int)Settings.MenuStates.RefLevel:
                        SpecPortal.SetRefLvl((Int16)Settings.NewValue);
                        break;
                    case (int)Settings.MenuStates.VidSmooth:
                        SetVideoSmoothing((UInt16)(Settings.NewValue));
                        break;
                    case (int)Settings.MenuStates.ScrAvg:
                        Settings.ScreenAverage = (UInt16)(Settings.NewValue);
                        break;
                    case (int)Settings.MenuStates.Triggered:
                        // Turning the trigger on forces a 20 MHz span and starts TriggerTimer;
                        // turning it off stops the timer and clears the grid's waiting message at
                        // once.
                        if (Settings.TriggerOn)
                        {
                            SpecPortal.SetSpan(20.0);
                            SpecPortal.SetTriggerOn(Settings.TriggerLevel, Settings.TriggerDelay);
                            TriggerTimer.Enabled = true;
                        }
                        else
                        {
                            SpecPortal.SetTriggerOff();
                            TriggerTimer.Enabled = false;
                            g.SetTextLine(1, "");
                            g.Invalidate();
                        }
                        break;
                }
                // Clears the request so a later Restore does not reapply it, and flags the status
                // box for refresh.
                DataPending = false;
                Update1Needed = true;
            }
        }

        protected virtual void OnReturn(ReturnEventArgs e)
        {
            Return(this, e);
        }

        /// <summary>
        /// Does nothing until Spectrum_Load has built g and bm.
        /// </summary>
        private void Spectrum_Resize(object sender, EventArgs e)
        {
            if (g == null) return;
            // The grid keeps a 30 px margin and 83% of the width minus 30; the menu takes 15% from
            // the 83% mark, and each list box is half the grid width minus 15, the second 5 px
            // right of the first. An 843 px width gives a grid 669 px wide and the menu at 699.
            g.Left = 30;
            g.Width = 83*this.Width/100 - 30;
            g.Top = 30;
            g.Height = 8 * this.Height / 10 - 30;

            bm.Left = 83*this.Width/100;
            bm.Top = 30;
            bm.Width = 15*this.Width/100;
            bm.Height = this.Height - 60;

            lbSpectrumInfo1.Left = 30;
            lbSpectrumInfo1.Top = 82 * this.Height / 100;
            lbSpectrumInfo1.Width = g.Width/2 - 15;
            lbSpectrumInfo1.Height = 16 * this.Height / 100;

            lbSpectrumInfo2.Left = lbSpectrumInfo1.Right + 5;
            lbSpectrumInfo2.Top = 82 * this.Height / 100;
            lbSpectrumInfo2.Width = g.Width/2 - 15;
            lbSpectrumInfo2.Height = 16 * this.Height / 100;
        }

        /// <summary>
        /// Sizes the buffers to TotalBins starting at StartBin and points the grid's X axis at that
        /// range; clearing FirstData means later chunks reuse them until RangeChanged is set.
        /// </summary>
        private void InitializeSpectrumMemory(SpectrumData data)
        {
            FirstData = false;
            RangeStepMin = data.StartBin;
            RangeStepMax = RangeStepMin + data.TotalBins;
            Range = RangeStepMax - RangeStepMin;
            g.SetDataRangeX(RangeStepMin, RangeStepMax);
            Rssi = new Int16[Range];
            Array.Clear(Rssi, 0, Rssi.Length);
            ResetScrAvgMemory(Range);
        }

        /// <summary>
        /// Set by the data handler and menu actions and consumed by timer1 (1000 ms, enabled from
        /// the start), so each list box is rebuilt at most once a second. Flag 1 covers
        /// centre/span/ResBW, flag 2 start/stop/reference level.
        /// </summary>
        bool Update1Needed = false;
        bool Update2Needed = false;
        private void timer1_Tick(object sender, EventArgs e)
        {
            if (Update1Needed)
            {
                UpdateStatus();
                Update1Needed = false;
            }
            if (Update2Needed)
            {
                UpdateStatus2();
                Update2Needed = false;
            }
        }

        /// <summary>
        /// Runs every 250 ms while enabled. When TriggerWaiting is false it clears the message,
        /// sets TriggerWaiting and restarts the count. While waiting it counts ten ticks, about 2.5
        /// s, and from then on shows the waiting message each tick, because the counter stops at
        /// 10.
        /// </summary>
        int TriggerCounter = 0;
        private void TriggerTimer_Tick(object sender, EventArgs e)
        {
            if (Settings.TriggerOn)
            {
                if (Settings.TriggerWaiting)                                      //already been triggered, waiting for delay to finish
                {
                    if (TriggerCounter == 10)
                    {
                        g.SetTextLine(1, "     ..... WAITING FOR TRIGGER .....     ");    //Alert User of waiting for trigger
                        g.Invalidate();
                    }
                    else
                        TriggerCounter++;
                }
                else                                                                    //hasn't been triggered yet
                {
                    g.SetTextLine(1, "");                                           //Reset Line showing text
                    g.Invalidate();
                    Settings.TriggerWaiting = true;                                 //Start trigger
                    TriggerCounter = 0;
                }
            }
        }
    }
}
