/*
 * Shows live GPS readings in a list box. Restore attaches NewGpsData to the IGPS source. That
 * handler stores each record in fields and formatted strings, and a one-second timer rebuilds the
 * list from them. Gps_Load builds a five-button menu whose last button, on the main page, raises
 * Return with -1. Hibernate detaches the handler, stops the LED timer and collapses the control,
 * while Gps_Resize lays out the menu, LED and list box as fractions of the control's size.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using GpsDemoApp;

namespace DorvoNia
{
    public partial class Gps : UserControl
    {
        /// <summary>
        /// Incremented once per record in NewGpsData and shown as the record number on each timer
        /// tick.
        /// </summary>
        private UInt64 RecordCount;
        private const Int32 PAGE_NONE = -1;
        private const Int32 PAGE_MAIN = 0 ;

        private IGPS GpsPortal;
        private ButtonMenu bm;
        private Led ledGPS;
        /// <summary>
        /// Button captions, indexed by page number and then by one of the five button slots that
        /// LoadButtons copies into the menu.
        /// </summary>
        private String[,] PageText = new String[50, 5];
        /// <summary>
        /// Stays PAGE_NONE until Gps_Load calls LoadButtons(PAGE_MAIN). With PAGE_NONE,
        /// ProcessButtonPress computes -100 + index, which matches no case.
        /// </summary>
        private Int32 CurrentPage = PAGE_NONE;
        private String StatusString = "";
        private String DateString = ""; 
        private String TimeString = "";
        private String SatString = "";
        private String AltString = "";
        private String VelocityString = "";
        /// <summary>
        /// Written by NewGpsData and read by timer1_Tick, which formats latitude and longitude at
        /// display time instead of keeping them as strings like the other readings.
        /// </summary>
        double Latitude;
        double Longitude;
        double alt;
        double speed;
        double bearing;


        /// <summary>
        /// InitLeds sizes the LED from this control's Height and Width as they are at construction.
        /// Gps_Resize recomputes that layout once bm exists.
        /// </summary>
        public Gps(Control c, IGPS g)
            : base()
        {
            InitializeComponent();

            this.Parent = c;
            GpsPortal = g;
            InitLeds();
        }

        /// <summary>
        /// Pushes the given page's five captions into the menu buttons and remembers the page,
        /// which ProcessButtonPress folds into its key.
        /// </summary>
        private void LoadButtons(Int32 page)
        {
            Int32 n;


            for (n = 0;n < 5;n++ )
            {
               bm.UpdateButton(n, PageText[page, n]);
            }

            CurrentPage = page;
        }

        /// <summary>
        /// The new delegate names the same instance and method as the one passed to Attach in
        /// Restore, and .NET delegates with the same target and method compare equal.
        /// </summary>
        public void Hibernate()
        {
            GpsPortal.Detach(new GpsDataHandler(NewGpsData));
            ledGPS.DisableTimer();
            this.Dock = DockStyle.None;
            this.Width = 0;
            this.Height = 0;
            this.Visible = false;
            this.Enabled = false;
        }

        public void Restore()
        {
            ledGPS.EnableTimer();
            GpsPortal.Attach(new GpsDataHandler(NewGpsData));
            this.Dock = DockStyle.Fill;
            this.Visible = true;
            this.Enabled = true;
        }

        public event ReturnEventHandler Return;
        protected virtual void OnReturn(ReturnEventArgs e)
        {
            Return(this, e);
        }

        private void InitLeds()
        {
            ledGPS = new Led();
            ledGPS.Parent = this;
            ledGPS.Enabled = true;
            ledGPS.Visible = true;
            ledGPS.Top = this.Height / 20;
            ledGPS.Left = 5 + (this.Width * 2 ) / 10;
            ledGPS.Height = this.Height / 10;
            ledGPS.Width = this.Width / 5;
            ledGPS.LedText = "GPS";
            ledGPS.LitColor = Color.Green;
            ledGPS.BorderStyle = BorderStyle.None;
            ledGPS.Active = false;
        }

        public void ClearStatus()
        {
          
        }

        /// <summary>
        /// Runs once per record from the source. It only updates fields and strings, so the screen
        /// catches up on the next timer tick. Any exception is shown in a message box instead of
        /// reaching the GPS source.
        /// </summary>
        private void NewGpsData(object sender, GPSData gd)
        {
            try
            {
                ledGPS.BlinkOnce(50);
                RecordCount++;
                Latitude = gd.LatDegrees;
                // A LatitudeSign of 1 negates the value, so 12.5 becomes -12.5.
                if (gd.LatitudeSign == 1)
                {
                    Latitude = -(Latitude);
                }

                Longitude = gd.LonDegrees;

                DateString = "Date              = " + gd.Month + "/" + gd.Day + "/" + gd.Year;
                TimeString = "Time              = " + gd.Hour.ToString("D02") + ":" + gd.Minute.ToString("D02") + ":" + gd.Second.ToString("D02");
                SatString = "Satellites        = " + gd.TrkSats + " tracked     " + gd.VisSats + " visible";

                // Altitude, speed and bearing all use the same factor. For example, a raw altitude
                // of 5e10 becomes 1000.000 meters.
                alt = gd.Altitude * 2e-08;
                if (gd.AltitudeDirection == 1)
                {
                    alt = -(alt);
                }

                AltString = "Altitude          = " + alt.ToString("F03") + " meters";

                speed = gd.Speed * 2e-08;
                bearing = gd.Bearing * 2e-08;


                VelocityString = "Velocity          = " + speed.ToString("F03") + " km/h          " + bearing.ToString("F01") + " degrees from North";

                // A 3D lock wins when both lock flags are set.
                if (gd.Lock3D == true)
                {
                    StatusString = "3D Lock";
                }
                else if (gd.Lock2D == true)
                {
                    StatusString = "2D Lock";
                }
                else
                {
                    StatusString = "No Lock";
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

       

        private void Gps_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            using (Pen p = new Pen(Brushes.Yellow, 5))
            {
                Toolbox.EnclosingRoundRect(g, p, ledGPS);

                // Draws a rounded border inset 20 pixels on each side. At the designer size of 813
                // by 589, it is 773 by 549 starting at 20,20.
                Toolbox.DrawRoundRect(g, p, 20, 20, Width - 40, Height - 40, 20);
            }


        }

        /// <summary>
        /// Returns early until Gps_Load has created bm. After that, at width 813 the menu starts at
        /// x 674 (83 * 813 / 100 in integer math) and is 121 wide.
        /// </summary>
        private void Gps_Resize(object sender, EventArgs e)
        {
            if (bm == null) return;
            bm.Left = (83 * Width) / 100;
            bm.Top = 25;
            bm.Width = (15 * Width) / 100;
            bm.Height = Height - 50;

            ledGPS.Top = Height / 10;
            ledGPS.Left = Width / 10;
            ledGPS.Height = Height / 10;
            ledGPS.Width = (7 * Width) / 10;

            lbData.Left = Width / 10;
            lbData.Width = (7 * Width) / 10;

            lbData.Top = (3 * Height) / 10;
            lbData.Height = (6 * Height) / 10;
        }

        /// <summary>
        /// Rebuilds every line from the latest fields, so new data can take up to one timer
        /// interval to appear.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            String s = "";

            lbData.Items.Clear();

            s = "GPS Record Number = " + RecordCount.ToString();
            lbData.Items.Add(s);

            // A positive value gets an extra space in the spot where a negative shows its minus
            // sign, which keeps the numbers aligned. Zero takes the second branch.
            if (Latitude > 0.0)
            {
                s = "Latitude          =  " + Latitude.ToString("F06") + " degrees";
            }
            else
            {
                s = "Latitude          = " + Latitude.ToString("F06") + " degrees";
            }
            lbData.Items.Add(s);

            if (Longitude > 0.0)
            {
                s = "Longitude         =  " + Longitude.ToString("F06") + " degrees";
            }
            else
            {
                s = "Longitude         = " + Longitude.ToString("F06") + " degrees";
            }
            lbData.Items.Add(s);
            lbData.Items.Add(AltString);
            lbData.Items.Add("");
            lbData.Items.Add(VelocityString);
            lbData.Items.Add("");
            lbData.Items.Add(DateString);
            lbData.Items.Add(TimeString);
            lbData.Items.Add(SatString);
            lbData.Items.Add("");
            s = "Status            = " + StatusString; 
            lbData.Items.Add(s);
        }

        private void Gps_Load(object sender, EventArgs e)
        {
            PageText[PAGE_MAIN, 0] = "";
            PageText[PAGE_MAIN, 1] = "";
            PageText[PAGE_MAIN, 2] = "";
            PageText[PAGE_MAIN, 3] = "";
            PageText[PAGE_MAIN, 4] = "RETURN";

            // Gps_Load sets these bounds, and later resizes replace them with Gps_Resize's
            // proportions.
            bm = new ButtonMenu(this);
            bm.Left = (86 * Width) / 100;
            bm.Top = 10;
            bm.Width = (13 * Width) / 100;
            bm.Height = Height - 20;
            bm.DrawColor = Color.Yellow;
            bm.BaseColor = Color.Black;
            bm.BorderColor = Color.Yellow;
            bm.AddButtons(5);
            LoadButtons(PAGE_MAIN);
            bm.Return += new ReturnEventHandler(bm_Return);
        }

        private void bm_Return(Object sender, ReturnEventArgs e)
        {
            ProcessButtonPress(e.Mode);
        }

        private void ProcessButtonPress(Int32 index)
        {
            Int32 i;

            // Packs page and button into one key. On PAGE_MAIN (0), button 4, captioned RETURN,
            // gives 4.
            i = CurrentPage * 100 + index;


            switch (i)
            {

                case 4:
                    OnReturn(new ReturnEventArgs(-1));
                    break;
                default:
                    break;
            }
        }

        private void lbData_Resize(object sender, EventArgs e)
        {
            ListBox lb = (ListBox)sender;
            // On every resize of the list box, replaces its font with the result of
            // Toolbox.MaxFont, given the new size, a 27-character sample string and the current
            // font.
            lb.Font = Toolbox.MaxFont(8, 14, lb.Size, "XXXXXXXXXXXXXXXXXXXXXXXXXXX", lb.Font);

        }

    }
}
