/*
 * Runs the analyzer's full-screen shell around one device object, yflte, which three wrappers
 * share and hand to the measurement screens. Main_Load builds every screen on pScreen, routes each
 * screen's Return event to ModeReturn and hibernates it. After that, navigation uses integer mode
 * codes: the screen being left is hibernated and the requested one is restored. Four timers drive
 * the rest. One leaves the startup status screen for the main menu, one repaints the header and
 * status bars, one pushes pending device modes or retries the connection, and one polls the
 * battery.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using BumbleBee_Toughbook;

namespace DorvoNia
{
    public partial class Main : Form
    {
        /// <summary>
        /// The single device instance; the three wrappers below, the painters and the watchdog all
        /// read or drive this same object.
        /// </summary>
        DorvoNia yflte = new DorvoNia();

        YFLTE_Spectrum lte_spec;
        YFLTE_LTE lte_lte;
        YFLTE_GPS lte_gps;

        /// <summary>
        /// Set only by Connect; the watchdog uses it to choose between pushing mode changes and
        /// reconnecting, and the status bar shows it as C or NC.
        /// </summary>
        private bool Connected = false;

        DataLog dl;
        DataProcess dp;
        Options o;
        NumericEntry ne;
        RangeEntry re;
        Gps gps;
        LTE lte;
        LTE_SINGLE ltesf;
        LTE_ID lteid;
        Multipath mp;
        IndSpec isp;
        IndTemporal it;
        FrequencyList fl;
        PpDataType pdt;
        PpGpsFields pgf;
        PpSpectrumFields psf;
        BumbleBee_Toughbook.PpLteFields plf;
        SlideMenu sm;
        Spectrum sp;
        Status st;
        SysInfo si;
        Traces tr;
        Trigger t;

        /// <summary>
        /// Stays false until the first Connect finishes, so the watchdog does not start a reconnect
        /// of its own before then.
        /// </summary>
        bool InitialConnectionAttempted = false;

        /// <summary>
        /// Counts timer1 ticks; the startup status screen is replaced by the main menu when this
        /// reaches exactly 3.
        /// </summary>
        int StartupCount = 0;

        /// <summary>
        /// Point size of the header title.
        /// </summary>
        private int FontSize = 24;

        /// <summary>
        /// FlashMode is true while the battery colour is red; Flash toggles each StatusTimer tick
        /// so the battery text is drawn only on every other repaint.
        /// </summary>
        bool FlashMode = false;
        bool Flash = false;

        /// <summary>
        /// -1 is the main menu's code, so the first HibernateCurrentMode hides the slide menu;
        /// LastMode holds the code of the screen most recently left.
        /// </summary>
        private int CurrentMode = -1;
        private int LastMode = -1;

        public Main()
        {
            InitializeComponent();
            lte_spec = new YFLTE_Spectrum( yflte);
            lte_lte = new YFLTE_LTE(yflte);
            lte_gps = new YFLTE_GPS(yflte);

            // The reference is set before RestoreState is called.
            Log.SetReference(yflte);
            Log.RestoreState();  
        }


        private void panel1_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;

	        // Font and StringFormat are created on every paint and disposed at the end of it.
	        Font font = new Font(FontFamily.GenericSerif, FontSize, FontStyle.Bold, GraphicsUnit.Point);

	        RectangleF clientRect = new RectangleF(0, 0, pHeader.Width, pHeader.Height);

	        StringFormat drawFormat = new StringFormat();
	        drawFormat.LineAlignment = StringAlignment.Center;
	        drawFormat.Alignment = StringAlignment.Center;

	        String strText = "MIDAVEX LTE ANALYZER " + yflte.ToBandString();

            g.DrawString(strText, font, Brushes.White, clientRect, drawFormat);
            font.Dispose();
            drawFormat.Dispose();
        }

        private void Main_Load(object sender, EventArgs e)
        {
            // Fits pScreen to the scaled layout; a window that is never resized (no window
            // manager maximises it) raises no Resize of its own.
            Main_Resize(this, EventArgs.Empty);
            // The status screen is built first so that it can show the start-up messages. It has
            // no mode code, so timer1_Tick hides it directly rather than going through
            // HibernateCurrentMode.
            st = new Status(pScreen);
            st.Return += new ReturnEventHandler(this.ModeReturn);
            st.ClearStatus();
            st.NewStatus("Initializing Engine...", Color.White);
            st.NewStatus("Model D Installed...", Color.White);
            



            Settings.Init();

            // Each screen follows the same pattern: build it on pScreen, subscribe ModeReturn,
            // then hibernate it so only the screen chosen by RestoreMode is active.
            sp = new Spectrum(pScreen, lte_spec);
            sp.Return += new ReturnEventHandler(this.ModeReturn);
            sp.Hibernate();

            si = new SysInfo(pScreen);
            si.Return += new ReturnEventHandler(this.ModeReturn);
            si.Hibernate();

            lte = new LTE(pScreen, lte_lte);
            lte.Return += new ReturnEventHandler(this.ModeReturn);
            lte.Hibernate();

            ltesf = new LTE_SINGLE(pScreen, lte_lte);
            ltesf.Return += new ReturnEventHandler(this.ModeReturn);
            ltesf.Hibernate();

            lteid = new LTE_ID(pScreen, lte_lte);
            lteid.Return += new ReturnEventHandler(this.ModeReturn);
            lteid.Hibernate();

            mp = new Multipath(pScreen, lte_lte);
            mp.Return += new ReturnEventHandler(this.ModeReturn);
            mp.Hibernate();

            isp = new IndSpec(pScreen, lte_lte);
            isp.Return += new ReturnEventHandler(this.ModeReturn);
            isp.Hibernate();

            it = new IndTemporal(pScreen, lte_lte);
            it.Return += new ReturnEventHandler(this.ModeReturn);
            it.Hibernate();

            gps = new Gps( pScreen, lte_gps);
            gps.Return += new ReturnEventHandler(this.ModeReturn);
            gps.Hibernate();


            // The slide menu gets seven entries from images 0 to 6, all with empty labels.
            sm = new SlideMenu(pScreen);
            sm.AddMode(imageList1.Images[0], "");
            sm.AddMode(imageList1.Images[1], "");
            sm.AddMode(imageList1.Images[2], "");
            sm.AddMode(imageList1.Images[3], "");
            sm.AddMode(imageList1.Images[4], "");
            sm.AddMode(imageList1.Images[5], "");
            sm.AddMode(imageList1.Images[6], "");
            sm.Return += new ReturnEventHandler(this.ModeReturn);
            sm.Hibernate();


            ne = new NumericEntry(pScreen);
            ne.Return += new ReturnEventHandler(this.ModeReturn);
            ne.Hibernate();

            re = new RangeEntry(pScreen);
            re.Return += new ReturnEventHandler(this.ModeReturn);
            re.Hibernate();

            fl = new FrequencyList(pScreen);
            fl.Return += new ReturnEventHandler(this.ModeReturn);
            fl.Hibernate();

            tr = new Traces(pScreen);
            tr.Return += new ReturnEventHandler(this.ModeReturn);
            tr.Hibernate();

            dl = new DataLog(pScreen);
            dl.Return += new ReturnEventHandler(this.ModeReturn);
            dl.Hibernate();

            dp = new DataProcess(pScreen);
            dp.Return += new ReturnEventHandler(this.ModeReturn);
            dp.Hibernate();

            o = new Options(pScreen);
            o.Return += new ReturnEventHandler(this.ModeReturn);
            o.Hibernate();

            pdt = new PpDataType(pScreen);
            pdt.Return += new ReturnEventHandler(this.ModeReturn);
            pdt.Hibernate();

            pgf = new PpGpsFields(pScreen);
            pgf.Return += new ReturnEventHandler(this.ModeReturn);
            pgf.Hibernate();

            psf = new PpSpectrumFields(pScreen);
            psf.Return += new ReturnEventHandler(this.ModeReturn);
            psf.Hibernate();

            plf = new BumbleBee_Toughbook.PpLteFields(pScreen);
            plf.Return += new ReturnEventHandler(this.ModeReturn);
            plf.Hibernate();

            t = new Trigger(pScreen);
            t.Return += new ReturnEventHandler(this.ModeReturn);
            t.Hibernate();


            // The default of 1 shows the instructions unless a stored value of 0 says otherwise.
            // ShowDialog blocks, so the timers and the first connection start only after the
            // dialog closes.
            int ssw = Restore.Read("ShowInstructions", 1);
            if (ssw != 0)
            {
                Instructions i = new Instructions();
                i.ShowDialog();

            }

            StatusTimer.Enabled = true;
            WatchDogTimer.Enabled = true;
            Connect();

        }

        /// <summary>
        /// Runs on the UI thread: a successful link blocks the form for the two Thread.Sleep calls,
        /// about three seconds in all.
        /// </summary>
        private void Connect()
        {
            Data.NewStatus("Searching for Device...", Color.White);
            Connected = yflte.Connect();
            if (Connected)
            {
                Data.NewStatus("Connected to MidaVex LTE...", Color.White);
                Thread.Sleep(2000);
                yflte.GetFirmwareVersion();
                Thread.Sleep(1000);
               

                // The battery poll and timer1 are enabled only after a successful link.
                timer1.Enabled = true;
                PowerCheckTimer.Enabled = true;

            }
            else
            {
                Data.NewStatus("Cannot connect to MidaVex LTE...", Color.Red);
            }

            // Set whether or not the link succeeded, which lets the watchdog retry from now on.
            InitialConnectionAttempted = true;
        
        }

        /// <summary>
        /// -2 means go back to the previous screen. Example: in Spectrum (0) the user opens Numeric
        /// (9), so LastMode becomes 0 and CurrentMode 9. When Numeric returns -2, ProcessReturn(0)
        /// hides Numeric, sets LastMode to 9 and restores Spectrum. Only one step is remembered, so
        /// a second -2 from Spectrum goes back to Numeric.
        /// </summary>
        private void ModeReturn(Object sender, ReturnEventArgs e)
        {
            if (e.Mode == -2)
            {
                ProcessReturn(LastMode);

            }
            else
            {
                ProcessReturn(e.Mode);
            }
        }

        /// <summary>
        /// Order matters: hibernating first records the screen being left in LastMode before
        /// RestoreMode overwrites CurrentMode.
        /// </summary>
        private void ProcessReturn(int mode)
        {
            HibernateCurrentMode();
            RestoreMode(mode);
        }

        /// <summary>
        /// Codes 6, 7, 8, 18 and 19 have no screen to hide, and codes with no case fall through
        /// silently; LastMode is updated in every case.
        /// </summary>
        private void HibernateCurrentMode()
        {

            switch (CurrentMode)
            {
                case -1://main menu
                    sm.Hibernate();
                    break;
                case 0://Spectrum
                    sp.Hibernate();
                    break;
                case 1://LTE
                    lte.Hibernate();
                    break;
                case 2://GPS
                    gps.Hibernate();
                    break;
                case 3://Data Logging
                    dl.Hibernate();
                    break;
                case 4://Data Process
                    dp.Hibernate();
                    break;
                // Options uses code 60, not 6; 6 is Exit.
                case 60://Options
                    o.Hibernate();
                    break;
                case 5://Info
                    si.Hibernate();
                    break;
                case 9://Numeric
                    ne.Hibernate();
                    break;
                case 10://Range
                    re.Hibernate();
                    break;
                case 11://Trace
                    tr.Hibernate();
                    break;
                case 12://Freq
                    fl.Hibernate();
                    break;
                case 13://LTE Sigle F
                    ltesf.Hibernate();
                    break;
                case 14://LTE ID
                    lteid.Hibernate();
                    break;
                case 15://Multipath
                    mp.Hibernate();
                    break;
                case 16://Interferece Spectrum
                    isp.Hibernate();
                    break;
                case 17://temporal
                    it.Hibernate();
                    break;
                case 20://spectrum events
                    t.Hibernate();
                    break;
                    
                case 50://postprocess data type
                    pdt.Hibernate();
                    break;                
                case 51://postprocess GPS fields
                    pgf.Hibernate();
                    break;
                case 52://postprocess Spectrum fields
                    psf.Hibernate();
                    break;
                case 53://postprocess lte fields
                    plf.Hibernate();
                    break;
                case 6://Exit
                    break;
                case 7://Help
                    break;
                case 8://Calibrate
                    break;
                case 18:
                    break;
                case 19:
                    break;



            }

            LastMode = CurrentMode;

        }

        private void RestoreMode(int mode)
        {
            // CurrentMode is stored even for codes with no case, so the next HibernateCurrentMode
            // finds nothing to hide for them.
            CurrentMode = mode;
            switch (CurrentMode)
            {
                case -1://main menu
                    sm.Restore();
                    break;
                case 0://Spectrum
                    sp.Restore();
                    break;
                case 1://LTE
                    lte.Restore();
                    break;
                case 2://GPS
                    gps.Restore();
                    break;
                case 3://Data Logging
                    dl.Restore();
                    break;
                case 4://Data Process
                    dp.Restore();
                    break;
                case 60://Options
                    o.Restore();
                    break;
                case 5://Info
                    si.Restore();
                    break;
                // Exit disconnects the device before closing the form.
                case 6://Exit
                    yflte.Disconnect();
                    this.Close();
                    break;
                case 9://Numeric
                    ne.Restore();
                    break;
                case 10://Range
                    re.Restore();
                    break;
                case 11://Trace
                    tr.Restore();
                    break;
                case 12://Freq
                    fl.Restore();
                    break;
                case 13://LTE Sigle F
                    ltesf.Restore();
                    break;
                case 14://LTE ID
                    lteid.Restore();
                    break;
                case 15://Multipath
                    mp.Restore();
                    break;
                case 16://Interferece Spectrum
                    isp.Restore();
                    break;
                case 17://temporal
                    it.Restore();
                    break;
                case 20://spectrum events
                    t.Restore();
                    break;

                
                case 50://postprocess data type
                    pdt.Restore();
                    break;
                case 51://postprocess GPS fields
                    pgf.Restore();
                    break;
                case 52://postprocess Spectrum fields
                    psf.Restore();
                    break;
                case 53://postprocess lte fields
                    plf.Restore();
                    break;


            }
        }


       
       

        /// <summary>
        /// Ticks every 1000 ms. At the third tick the status screen is hidden and the main menu
        /// restored; later ticks only keep counting, because the test is for equality.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            StartupCount++;
            if (StartupCount == 3)
            {
                st.Hibernate();
                RestoreMode(-1);
            }
        }

        /// <summary>
        /// Called once per WatchDogTimer tick, about every 1000 ms.
        /// </summary>
        private void WatchDog()
        {
            if (yflte == null) return;

            if (Connected)
            {
                //Changes are pending, update
                if (yflte.CurrentMode != yflte.PendingMode)
                {
                    // At most one mode change is sent per tick, and none while disconnected.
                    yflte.SetMode(yflte.PendingMode);
                }

            }
            else
            {
                if (InitialConnectionAttempted)
                {
                    // A failed attempt here is repeated on every following tick until a link is
                    // made.
                    Connect();//only when this is True, we know an attempt has already been made
                }
            }


        }

        private void Main_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                // Unlike the Exit mode, this closes the form without calling yflte.Disconnect
                // first.
                this.Close();
            }
        }

        private void pMenu_Resize(object sender, EventArgs e)
        {
          
        }


        private void Disposals()
        {
            
            ne.Dispose();
            re.Dispose();
            lte.Dispose();
            si.Dispose();
            sm.Dispose();
            sp.Dispose();
            st.Dispose();
            tr.Dispose();
            fl.Dispose();
            mp.Dispose();
            isp.Dispose();
            t.Dispose();

        }

        private void pStatus_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            // Text height is half the bar height in pixels, for example 44 / 2 = 22 px.
            Font font = new System.Drawing.Font(FontFamily.GenericSerif, pStatus.Height / 2, FontStyle.Bold, GraphicsUnit.Pixel);
            RectangleF clientRect = new RectangleF(0, 0, pStatus.Width, pStatus.Height);

            String strText;

            StringFormat drawFormat = new StringFormat();
            drawFormat.Alignment = StringAlignment.Center;
            drawFormat.LineAlignment = StringAlignment.Center;

            // Columns are placed at percentages of the form width using integer division. With
            // Width 845 each 10% column is 8450 / 100 = 84 px wide, the serial number starts at
            // 9295 / 100 = 92 and the link state at 17745 / 100 = 177.
            clientRect.X = 5;
            clientRect.Width = (Width * 10) / 100;

            //Firmware
            strText = "FW " + yflte.FirmwareVersion;
            g.DrawString(strText, font, Brushes.White, clientRect, drawFormat);

            //Serial Number
            clientRect.X = (Width * 11) / 100;
            clientRect.Width = (Width * 10) / 100;

            strText = "SN " + yflte.SerialNumber;
            g.DrawString(strText, font, Brushes.White, clientRect, drawFormat);

            //Connected
            clientRect.X = (Width * 21) / 100;
            clientRect.Width = (Width * 10) / 100;

            if (Connected == true)
            {
                g.DrawString("C", font, Brushes.Lime, clientRect, drawFormat);
            }
            else
            {
                g.DrawString("NC", font, Brushes.Red, clientRect, drawFormat);
            }

            Color color;
            // While FlashMode is set, the battery is drawn only when Flash is true, so the red
            // text blinks at the StatusTimer rate. FlashMode is re-evaluated only on frames where
            // the battery is actually drawn.
            if ((FlashMode == false) || (Flash == true))
            {
                //Battery
                clientRect.X = (Width * 31) / 100;
                clientRect.Width = (Width * 10) / 100;

                yflte.ToPowerString(out strText, out color);
                Brush brush = new SolidBrush(color);
                g.DrawString(strText, font, brush, clientRect, drawFormat);
                brush.Dispose();
                // Color equality also compares the known-colour name, so only Color.Red itself
                // switches flashing on, not an unnamed colour with the same ARGB value.
                if (color == Color.Red)
                {
                    FlashMode = true;
                }
                else
                {
                    FlashMode = false;
                }
            }
            //Logging Flag
            clientRect.X = (Width * 51) / 100;
            clientRect.Width = (Width * 10) / 100;
            strText = Log.GetStatusString();
            color = Log.GetColor();
            using (Brush brush = new SolidBrush(color))
                g.DrawString(strText, font, brush, clientRect, drawFormat);

            //Log bytes
            if (Log.LogStatus == Log.LS_OPEN)
            {
                clientRect.X = (Width * 61) / 100;
                clientRect.Width = (Width * 20) / 100;
                strText = Log.Bytes + " bytes";
                using (Brush brush = new SolidBrush(color))
                    g.DrawString(strText, font, brush, clientRect, drawFormat);
            }

            //Time on Right
            clientRect.X = (pStatus.Width * 90) / 100;
            clientRect.Width = (Width * 10) / 100;

            DateTime dt = DateTime.Now;
            // The hour is not padded but minutes and seconds are, for example 9:05:07.
            strText = dt.Hour.ToString() + ":" + dt.Minute.ToString("D02") + ":" + dt.Second.ToString("D02");
            g.DrawString(strText, font, Brushes.White, clientRect, drawFormat);
            font.Dispose();
            drawFormat.Dispose();
        }

        /// <summary>
        /// Fills the gap between the docked header and status bars. With the designer's 564-pixel
        /// client height, the header bottom is 44 and the status top is 520, so pScreen gets 476
        /// pixels.
        /// </summary>
        private void Main_Resize(object sender, EventArgs e)
        {
            pScreen.Left = 0;
            pScreen.Width = Width;

            pScreen.Top = pHeader.Bottom;
            pScreen.Height = pStatus.Top - pHeader.Bottom;

        }

        private void StatusTimer_Tick(object sender, EventArgs e)
        {
            // Toggling only while FlashMode is set produces the on/off blink seen in
            // pStatus_Paint.
            if (FlashMode == true)
            {
                Flash = !Flash;
            }

            // Repainting every second keeps the clock, the link state, the flashing battery and
            // the header's bands current.
            pStatus.Invalidate();
            pHeader.Invalidate();
        }

        private void WatchDogTimer_Tick(object sender, EventArgs e)
        {
            WatchDog();
        }

        private void PowerCheckTimer_Tick(object sender, EventArgs e)
        {
            // Runs every 5000 ms once connected; the status bar draws the battery text from
            // yflte.ToPowerString on each repaint.
            yflte.GetBatteryLevel();

        }
    
    
    }
}
