/*
 * Entry screens for choosing a value: a keypad for a frequency, a list picker over Settings.Range,
 * and a grid of trace states. NumericEntry and RangeEntry leave their result in Settings.NewValue
 * and call OnReturn(-2), so the screen that opened them picks up the value afterwards. Traces
 * writes straight into Settings.Trace. Each screen rebuilds its display from Settings in Restore.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace DorvoNia
{
    /// <summary>
    /// Mode 9: a touch keypad for a frequency in MHz. ENTER hands the value back in Hz through
    /// Settings.NewValue and returns to the screen before.
    /// </summary>
    public class NumericEntry : MenuScreen
    {
        /// <summary>
        /// Keys in reading order, three per row, matching the i % 3 and i / 3 layout: 789, 456,
        /// 123, then "." and "0" on the last row.
        /// </summary>
        private const string KEYS = "789456123.0";
        private TextBox Display;
        private Button[] Keys = new Button[KEYS.Length];

        public NumericEntry(Control c)
            : base(Color.Yellow, "ENTER", "DEL", "CLEAR")
        {
            Display = new TextBox();
            Display.Parent = this;
            Display.ReadOnly = true;
            Display.TextAlign = HorizontalAlignment.Right;
            Display.BackColor = Color.Black;
            Display.ForeColor = Color.Yellow;
            Display.Font = new Font(FontFamily.GenericMonospace, 28, FontStyle.Bold, GraphicsUnit.Point);
            for (int i = 0; i < KEYS.Length; i++)
            {
                Keys[i] = new Button();
                Keys[i].Parent = this;
                Keys[i].Text = KEYS[i].ToString();
                Keys[i].FlatStyle = FlatStyle.Flat;
                Keys[i].ForeColor = Color.Yellow;
                Keys[i].Font = new Font(FontFamily.GenericSansSerif, 24, FontStyle.Bold, GraphicsUnit.Point);
                Keys[i].Click += new EventHandler(Key_Click);
            }
            Parent = c;
        }

        private void Key_Click(object sender, EventArgs e)
        {
            // Each key appends its own text without any checks, so an entry such as "1..5" is
            // possible. ENTER rejects anything that does not parse.
            Display.Text += ((Button)sender).Text;
        }

        public override void Restore()
        {
            // Each visit starts with an empty display.
            Display.Text = "";
            base.Restore();
        }

        protected override void ButtonPress(int index)
        {
            switch (index)
            {
                case 0: // ENTER
                    double MHz;
                    // Parsing uses the invariant culture, so "." is the decimal point in any
                    // locale. Zero, negative values and text that does not parse all fall through
                    // to the message. For example, "915.5" is stored as 915500000 Hz.
                    if (double.TryParse(Display.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out MHz) && MHz > 0)
                    {
                        Settings.NewValue = MHz * 1e6;
                        OnReturn(-2);
                    }
                    else
                        MessageBox.Show("Enter a frequency in MHz.");
                    break;
                case 1: // DEL
                    if (Display.Text.Length > 0)
                        Display.Text = Display.Text.Substring(0, Display.Text.Length - 1);
                    break;
                case 2: // CLEAR
                    Display.Text = "";
                    break;
            }
        }

        protected override void LayoutContent(Rectangle area)
        {
            // Five equal rows: the display, then four rows of keys. Key i goes to column i % 3 and
            // row i / 3 + 1, so "0" (i = 10) lands in column 1 of the fifth row.
            int h = area.Height / 5;
            Display.SetBounds(area.Left, area.Top, area.Width, h);
            int w = area.Width / 3;
            for (int i = 0; i < Keys.Length; i++)
                Keys[i].SetBounds(area.Left + (i % 3) * w, area.Top + (i / 3 + 1) * h, w - 5, h - 5);
        }
    }

    /// <summary>
    /// Mode 10: picks one entry of Settings.Range. Touching an entry, or SELECT, hands its number
    /// back through Settings.NewValue and returns to the screen before.
    /// </summary>
    public class RangeEntry : MenuScreen
    {
        private Label Title;
        private ListBox Entries;

        public RangeEntry(Control c)
            : base(Color.Yellow, "SELECT")
        {
            Title = new Label();
            Title.Parent = this;
            Title.ForeColor = Color.Yellow;
            Title.TextAlign = ContentAlignment.MiddleCenter;
            Title.Font = new Font(FontFamily.GenericSansSerif, 20, FontStyle.Bold, GraphicsUnit.Point);
            Entries = AddList();
            Entries.SelectionMode = SelectionMode.One;
            Entries.Font = new Font(FontFamily.GenericMonospace, 20, FontStyle.Bold, GraphicsUnit.Point);
            Entries.Click += new EventHandler(Entries_Click);
            Parent = c;
        }

        public override void Restore()
        {
            Title.Text = Settings.Range.Title;
            Entries.Items.Clear();
            // Each entry is shown with the range's units added. The bare Entry strings must parse
            // as invariant-culture numbers, because Choose parses them.
            foreach (string s in Settings.Range.Entry)
                Entries.Items.Add(s + " " + Settings.Range.Units);
            base.Restore();
            // The previous choice is preselected only when EntryIndex points at an existing entry;
            // otherwise nothing is selected.
            if (Settings.Range.EntryIndex >= 0 && Settings.Range.EntryIndex < Entries.Items.Count)
                Entries.SelectedIndex = Settings.Range.EntryIndex;
        }

        private void Entries_Click(object sender, EventArgs e)
        {
            // A touch chooses at once. A touch that leaves nothing selected is ignored by Choose.
            Choose();
        }

        protected override void ButtonPress(int index)
        {
            Choose();
        }

        private void Choose()
        {
            int i = Entries.SelectedIndex;
            // SELECT with nothing selected does nothing and stays on the screen.
            if (i < 0)
                return;
            // Storing the index lets the next visit preselect the same entry.
            Settings.Range.EntryIndex = i;
            // The number is handed back as written in Entry, with no unit scaling, unlike the
            // MHz-to-Hz conversion in NumericEntry.
            Settings.NewValue = double.Parse(Settings.Range.Entry[i], CultureInfo.InvariantCulture);
            OnReturn(-2);
        }

        protected override void LayoutContent(Rectangle area)
        {
            Title.SetBounds(area.Left, area.Top, area.Width, area.Height / 8);
            Entries.SetBounds(area.Left, Title.Bottom + 5, area.Width, area.Bottom - Title.Bottom - 5);
        }
    }

    /// <summary>
    /// Mode 11: each of the three traces set to WRITE, MAX, AVG, BLANK or VIEW (Settings.Trace).
    /// </summary>
    public class Traces : MenuScreen
    {
        /// <summary>
        /// The button position s is stored as the trace state and compared with Settings.Trace.
        /// This relies on the TraceState values running 0, 1, 2 and so on.
        /// </summary>
        private static readonly string[] StateNames = Enum.GetNames(typeof(Settings.TraceState));
        private Label[] Names = new Label[3];
        private Button[,] Choices = new Button[3, StateNames.Length];

        public Traces(Control c)
            : base(Color.Yellow, "RETURN")
        {
            for (int n = 0; n < 3; n++)
            {
                Names[n] = new Label();
                Names[n].Parent = this;
                Names[n].Text = "TRACE " + (n + 1);
                Names[n].ForeColor = Color.Yellow;
                Names[n].TextAlign = ContentAlignment.MiddleLeft;
                Names[n].Font = new Font(FontFamily.GenericSansSerif, 14, FontStyle.Bold, GraphicsUnit.Point);
                for (int s = 0; s < StateNames.Length; s++)
                {
                    Button b = new Button();
                    b.Parent = this;
                    b.Text = StateNames[s];
                    // Trace and state are packed into one tag, n * 10 + s. For example, the third
                    // trace's state 2 gives 22, which Choice_Click splits with / 10 and % 10. The
                    // packing holds only while there are fewer than ten states.
                    b.Tag = n * 10 + s;
                    b.FlatStyle = FlatStyle.Flat;
                    b.ForeColor = Color.White;
                    b.Font = Names[n].Font;
                    b.Click += new EventHandler(Choice_Click);
                    Choices[n, s] = b;
                }
            }
            Parent = c;
        }

        private void Choice_Click(object sender, EventArgs e)
        {
            int tag = (int)((Button)sender).Tag;
            Settings.Trace[tag / 10] = tag % 10;
            ShowChoices();
        }

        private void ShowChoices()
        {
            for (int n = 0; n < 3; n++)
                for (int s = 0; s < StateNames.Length; s++)
                    Choices[n, s].BackColor = Settings.Trace[n] == s ? Color.Blue : Color.Black;
        }

        public override void Restore()
        {
            ShowChoices();
            base.Restore();
        }

        protected override void ButtonPress(int index)
        {
            OnReturn(-2);
        }

        protected override void LayoutContent(Rectangle area)
        {
            int h = area.Height / 3;
            // Each row has one column for the trace name plus one per state. Five states give six
            // columns of width / 6.
            int w = area.Width / (StateNames.Length + 1);
            for (int n = 0; n < 3; n++)
            {
                Names[n].SetBounds(area.Left, area.Top + n * h, w, h - 10);
                for (int s = 0; s < StateNames.Length; s++)
                    Choices[n, s].SetBounds(area.Left + (s + 1) * w, area.Top + n * h + h / 4, w - 5, h / 2);
            }
        }
    }
}
