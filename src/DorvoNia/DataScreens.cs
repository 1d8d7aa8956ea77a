/*
 * Settings screens for logging and for turning a log into a table, plus a system information page
 * and a start-up option. Each screen derives from MenuScreen, builds its controls in the
 * constructor, sets Parent last, fills its controls from stored state in Restore and writes
 * choices back in ButtonPress before calling OnReturn. The PostProcess toggle pages reach the
 * static PostProcess fields by reflection, by name. DataProcess opens its sub-screens by returning
 * mode numbers 50 to 53. DataLog and SysInfo poll Log and Battery on timers that Restore enables
 * and Hibernate disables.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using BumbleBee_Toughbook;

namespace DorvoNia
{
    /// <summary>
    /// A page of on/off toggles for PostProcess fields, in the manner of PpLteFields: RETURN saves
    /// them and goes back; Restore reloads the saved choices.
    /// </summary>
    public class PpToggles : MenuScreen
    {
        private Label Title;
        /// <summary>
        /// Parallel to Fields: Toggles[i] shows and sets the PostProcess field Fields[i].
        /// </summary>
        private CheckBox[] Toggles;
        private FieldInfo[] Fields;

        /// <summary>
        /// Labels and field names are paired by position, and fields needs at least as many entries
        /// as labels.
        /// </summary>
        public PpToggles(Control c, string title, string[] labels, string[] fields)
            : base(Color.White, "RETURN")
        {
            Title = new Label();
            Title.Parent = this;
            Title.Text = title;
            Title.ForeColor = Color.White;
            Title.TextAlign = ContentAlignment.MiddleCenter;
            Title.Font = new Font(FontFamily.GenericSansSerif, 20, FontStyle.Bold, GraphicsUnit.Point);
            Toggles = new CheckBox[labels.Length];
            Fields = new FieldInfo[labels.Length];
            for (int i = 0; i < labels.Length; i++)
            {
                Toggles[i] = AddToggle<CheckBox>(labels[i], 14);
                // GetField with only a name finds public fields. Restore and ButtonPress pass a
                // null target and cast to bool, so each name must be a public static bool field of
                // PostProcess.
                Fields[i] = typeof(PostProcess).GetField(fields[i]);
            }
            Parent = c;
        }

        public override void Restore()
        {
            // Each visit reloads the stored values, so a tick that was not saved through RETURN
            // does not survive to the next visit.
            for (int i = 0; i < Toggles.Length; i++)
                Toggles[i].Checked = (bool)Fields[i].GetValue(null);
            base.Restore();
        }

        protected override void ButtonPress(int index)
        {
            // RETURN is the only button, so the index is ignored. Every field is written first,
            // then all are saved in one SaveToRegistry call.
            for (int i = 0; i < Toggles.Length; i++)
                Fields[i].SetValue(null, Toggles[i].Checked);
            PostProcess.SaveToRegistry();
            OnReturn(-2);
        }

        protected override void LayoutContent(Rectangle area)
        {
            Title.SetBounds(area.Left, area.Top, area.Width, area.Height / 8);
            // Rows are the toggle count divided by three, rounded up. Nine GPS toggles give (9 +
            // 2) / 3 = 3 rows, and four spectrum toggles give 6 / 3 = 2 rows. Math.Max keeps the
            // division by h safe when there are no toggles.
            int rows = (Toggles.Length + 2) / 3;
            int w = area.Width / 3;
            int h = (area.Bottom - Title.Bottom - 10) / Math.Max(rows, 1);
            for (int i = 0; i < Toggles.Length; i++)
                Toggles[i].SetBounds(area.Left + (i % 3) * w, Title.Bottom + 10 + (i / 3) * h, w - 5, h - 5);
        }
    }

    /// <summary>
    /// Mode 51: the GPS values that become columns.
    /// </summary>
    public class PpGpsFields : PpToggles
    {
        /// <summary>
        /// Nine labels and nine field names, paired by position.
        /// </summary>
        public PpGpsFields(Control c)
            : base(c, "GPS Fields",
                   new[] { "LATITUDE", "LONGITUDE", "ALTITUDE", "VELOCITY", "BEARING", "DATE", "TIME", "SATELLITES", "LOCK" },
                   new[] { "SK_GPSLatitude", "SK_GPSLongitude", "SK_GPSAltitude", "SK_GPSVelocity", "SK_GPSBearing", "SK_GPSDate", "SK_GPSTime", "SK_GPSSatellites", "SK_GPSLock" })
        {
        }
    }

    /// <summary>
    /// Mode 52: the spectrum values that become columns.
    /// </summary>
    public class PpSpectrumFields : PpToggles
    {
        /// <summary>
        /// Four labels and four field names, paired by position.
        /// </summary>
        public PpSpectrumFields(Control c)
            : base(c, "Spectrum Fields",
                   new[] { "FREQUENCY", "RSSI", "REF LEVEL", "RES BW" },
                   new[] { "SK_SpecFrequency", "SK_SpecRssi", "SK_SpecRefLevel", "SK_SpecResBW" })
        {
        }
    }

    /// <summary>
    /// Mode 50: which records become rows: GPS, SPECTRUM or LTE. RETURN saves and goes back.
    /// </summary>
    public class PpDataType : MenuScreen
    {
        /// <summary>
        /// There is one radio button for each DataTypeNames entry, in the same order. The position
        /// of the checked button is therefore the DataType value.
        /// </summary>
        private RadioButton[] Types = new RadioButton[PostProcess.DataTypeNames.Length];

        public PpDataType(Control c)
            : base(Color.White, "RETURN")
        {
            for (int i = 0; i < Types.Length; i++)
            {
                Types[i] = AddToggle<RadioButton>(PostProcess.DataTypeNames[i], 18);
            }
            Parent = c;
        }

        public override void Restore()
        {
            // DataType is used directly as an index, so the stored value must lie within the
            // DataTypeNames range.
            Types[PostProcess.DataType].Checked = true;
            base.Restore();
        }

        protected override void ButtonPress(int index)
        {
            // The checked radio button's position becomes the new DataType before the choice is
            // saved.
            PostProcess.DataType = Array.FindIndex(Types, t => t.Checked);
            PostProcess.SaveToRegistry();
            OnReturn(-2);
        }

        protected override void LayoutContent(Rectangle area)
        {
            // Each type gets an equal band of height h, centred across the middle half of the
            // width. With a 300 px area and three types, h = 100, so the buttons start 16 px into
            // each band and are 66 px tall.
            int h = area.Height / Types.Length;
            for (int i = 0; i < Types.Length; i++)
                Types[i].SetBounds(area.Left + area.Width / 4, area.Top + i * h + h / 6, area.Width / 2, 2 * h / 3);
        }
    }

    /// <summary>
    /// Mode 4: the current choices, the screens that set them, and PROCESS, which turns a log
    /// file into a comma-separated table.
    /// </summary>
    public class DataProcess : MenuScreen
    {
        private ListBox lb;
        /// <summary>
        /// Message from the latest PROCESS run. It stays under the choices until the next run and
        /// is empty before the first one.
        /// </summary>
        private string LastResult = "";

        public DataProcess(Control c)
            : base(Color.White, "DATA TYPE", "GPS FIELDS", "SPECTRUM FIELDS", "LTE FIELDS", "PROCESS", "RETURN")
        {
            lb = AddList();
            Parent = c;
        }

        public override void Restore()
        {
            ShowChoices();
            base.Restore();
        }

        private void ShowChoices()
        {
            // Indexed by PostProcess.LteDataType, so it expects 0 to 2. The LTE sub-type is shown
            // only when DataType equals DT_LTE.
            string[] lte = { "basic", "multipath", "spectrum" };
            ShowLines(lb,
                "Data type: " + PostProcess.DataTypeNames[PostProcess.DataType] +
                    (PostProcess.DataType == PostProcess.DT_LTE ? " (" + lte[PostProcess.LteDataType] + ")" : ""),
                "Columns:",
                "  " + PostProcess.Chosen(PostProcess.DataType),
                "",
                LastResult);
        }

        /// <summary>
        /// Button indices follow the constructor's labels: 0 DATA TYPE, 1 GPS FIELDS, 2 SPECTRUM
        /// FIELDS, 3 LTE FIELDS, 4 PROCESS, 5 RETURN.
        /// </summary>
        protected override void ButtonPress(int index)
        {
            switch (index)
            {
                case 4:
                    string logFile, csvFile;
                    // The && means cancelling the log dialog skips the save dialog. Cancelling
                    // either dialog leaves the table unwritten and LastResult as it was.
                    if (Utilities.RestoreFile("Log File to Process", "Log Files", "log", out logFile) &&
                        Utilities.SaveFile("Save Table", "Comma Separated Files", "csv", out csvFile))
                    {
                        // Any failure during processing becomes a line in the list instead of
                        // escaping the click handler.
                        try
                        {
                            int rows = PostProcess.Process(logFile, csvFile);
                            LastResult = rows + " rows written to " + Path.GetFileName(csvFile);
                        }
                        catch (Exception e)
                        {
                            LastResult = "Processing failed: " + e.Message;
                        }
                        // The list is refreshed only after a run, so the new LastResult appears at
                        // once.
                        ShowChoices();
                    }
                    break;
                case 5:
                    OnReturn(-1);
                    break;
                default:
                    // Indices 0 to 3 become modes 50 to 53: DATA TYPE opens 50, GPS FIELDS 51,
                    // SPECTRUM FIELDS 52 and LTE FIELDS 53.
                    OnReturn(50 + index);
                    break;
            }
        }

        protected override void LayoutContent(Rectangle area)
        {
            lb.Bounds = area;
        }
    }

    /// <summary>
    /// Mode 3: records the unit's records to a log file: FILE, MODE (append or overwrite), START,
    /// STOP and RETURN; the file, mode, state and size are kept current.
    /// </summary>
    public class DataLog : MenuScreen
    {
        private ListBox lb;
        private Timer RefreshTimer = new Timer();

        public DataLog(Control c)
            : base(Color.Lime, "FILE", "MODE", "START", "STOP", "RETURN")
        {
            lb = AddList();
            RefreshTimer.Interval = 500;
            // While enabled, the timer redraws the list every half second, so a growing Size and
            // any state change show while logging.
            RefreshTimer.Tick += delegate { ShowLog(); };
            Parent = c;
        }

        public override void Restore()
        {
            ShowLog();
            // ShowLog runs once before the timer starts, so the list is current at once rather
            // than after the first tick.
            RefreshTimer.Enabled = true;
            base.Restore();
        }

        public override void Hibernate()
        {
            // Stops the polling while the screen is away.
            RefreshTimer.Enabled = false;
            base.Hibernate();
        }

        private void ShowLog()
        {
            ShowLines(lb,
                "File  : " + (Log.FileName == "" ? "(none)" : Log.FileName),
                "Mode  : " + (Log.WriteMode == Log.WM_APPEND ? "APPEND" : "OVERWRITE"),
                "State : " + Log.GetStatusString(),
                "Size  : " + Log.Bytes + " bytes");
        }

        protected override void ButtonPress(int index)
        {
            string filename;
            switch (index)
            {
                case 0:
                    // FILE works only while the log is not open. For a file that already exists,
                    // Log.Bytes is preset to its length, so Size shows the existing file's size
                    // before logging starts.
                    if (Log.LogStatus != Log.LS_OPEN && Utilities.SaveFile("Log File", "Log Files", "log", out filename))
                    {
                        Log.FileName = filename;
                        if (File.Exists(filename))
                            Log.Bytes = new FileInfo(filename).Length;
                    }
                    break;
                case 1:
                    if (Log.LogStatus != Log.LS_OPEN)
                        Log.WriteMode = Log.WriteMode == Log.WM_APPEND ? Log.WM_OVERWRITE : Log.WM_APPEND;
                    break;
                case 2:
                    // START needs a chosen file, and it skips Open when the log is already open.
                    if (Log.FileName == "")
                        MessageBox.Show("Choose a log file first (FILE).");
                    else if (Log.LogStatus != Log.LS_OPEN)
                    {
                        // A file that cannot be opened (its folder or drive gone, no rights)
                        // leaves the log closed and says why.
                        try { Log.Open(); }
                        catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                        {
                            MessageBox.Show(e.Message);
                        }
                    }
                    break;
                case 3:
                    // STOP closes only an open log. Pressing it otherwise does nothing.
                    if (Log.LogStatus == Log.LS_OPEN)
                        Log.Close();
                    break;
                case 4:
                    OnReturn(-1);
                    break;
            }
            // Runs after every press, RETURN included, so the list reflects whatever the press
            // changed.
            ShowLog();
        }

        protected override void LayoutContent(Rectangle area)
        {
            lb.Bounds = area;
        }
    }

    /// <summary>
    /// Mode 5: the program's version, the battery as the unit reports it, and the log.
    /// </summary>
    public class SysInfo : MenuScreen
    {
        private ListBox lb;
        private Timer RefreshTimer = new Timer();

        public SysInfo(Control c)
            : base(Color.White, "OPTIONS", "RETURN")
        {
            lb = AddList();
            // The battery and log lines are re-read once a second while the screen is shown.
            RefreshTimer.Interval = 1000;
            RefreshTimer.Tick += delegate { ShowInfo(); };
            Parent = c;
        }

        public override void Restore()
        {
            ShowInfo();
            RefreshTimer.Enabled = true;
            base.Restore();
        }

        public override void Hibernate()
        {
            RefreshTimer.Enabled = false;
            base.Hibernate();
        }

        private void ShowInfo()
        {
            // The first line is the program name followed by the executing assembly's version. The
            // battery and log values are read fresh each time.
            ShowLines(lb,
                "MidaVex LTE Analyzer " + Assembly.GetExecutingAssembly().GetName().Version,
                "",
                "Battery          : " + Battery.Percent + " %",
                "Battery voltage  : " + Battery.BatteryVoltage + " mV",
                "Supply voltage   : " + Battery.SupplyVoltage + " mV",
                "External power   : " + (Battery.ExtPower ? "Yes" : "No"),
                "Reading accurate : " + (Battery.Accurate ? "Yes" : "No"),
                "",
                "Log file         : " + (Log.FileName == "" ? "(none)" : Log.FileName),
                "Log state        : " + Log.GetStatusString() + ", " + Log.Bytes + " bytes");
        }

        protected override void ButtonPress(int index)
        {
            // OPTIONS (index 0) opens mode 60. RETURN returns -1.
            OnReturn(index == 0 ? 60 : -1);
        }

        protected override void LayoutContent(Rectangle area)
        {
            lb.Bounds = area;
        }
    }

    /// <summary>
    /// Mode 60: whether the instructions dialog shows at start (the stored ShowInstructions).
    /// </summary>
    public class Options : MenuScreen
    {
        private CheckBox ShowInstructions;

        public Options(Control c)
            : base(Color.White, "RETURN")
        {
            // Starts with an empty label; ShowText fills it in with the current state.
            ShowInstructions = AddToggle<CheckBox>("", 18);
            // Every change is stored straight away, so leaving the screen needs no separate save.
            ShowInstructions.CheckedChanged += new EventHandler(ShowInstructions_CheckedChanged);
            Parent = c;
        }

        public override void Restore()
        {
            // Within this class, the name Restore means the method, so global:: is needed to reach
            // the Restore type. A missing value reads as 1, so the option starts ON. If the read
            // value differs from the box, CheckedChanged fires and writes the same value back.
            ShowInstructions.Checked = global::DorvoNia.Restore.Read("ShowInstructions", 1) != 0;
            ShowText();
            base.Restore();
        }

        private void ShowInstructions_CheckedChanged(object sender, EventArgs e)
        {
            // Stored as 1 for on and 0 for off, matching the != 0 test in Restore.
            Save.Write("ShowInstructions", ShowInstructions.Checked ? 1 : 0);
            ShowText();
        }

        private void ShowText()
        {
            ShowInstructions.Text = "INSTRUCTIONS AT START: " + (ShowInstructions.Checked ? "ON" : "OFF");
        }

        protected override void ButtonPress(int index)
        {
            // RETURN is the only button.
            OnReturn(-2);
        }

        protected override void LayoutContent(Rectangle area)
        {
            ShowInstructions.SetBounds(area.Left + area.Width / 8, area.Top + area.Height / 3, 3 * area.Width / 4, area.Height / 4);
        }
    }
}
