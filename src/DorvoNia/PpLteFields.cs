/*
 * A user control where the user turns five LTE fields on or off with check buttons and picks one
 * of three data types with radio buttons. The values are kept in the static PostProcess settings.
 * Restore copies those settings into the buttons. The RETURN button, on the side ButtonMenu that
 * Fields_Load builds, writes the buttons back, saves to the registry and raises Return.
 * Fields_Resize lays the controls out in a grid beside the menu.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

#region metadata
//  +----------------------------------------------------------------------+
//  |--------------------------------- Purpose ----------------------------|		
//  | The field screen where the user selects which LTE fields to watch    |
//  | and which data type (basic, multipath or spectrum) to show.          |
//  +----------------------------------------------------------------------+
#endregion

namespace DorvoNia {
    #region definition
    public partial class PpLteFields : UserControl {
        #region variables
        /// <summary>
        /// CurrentPage starts at PAGE_NONE and only gets a real page once LoadButtons runs from
        /// Fields_Load.
        /// </summary>
        private const int PAGE_NONE = -1;
        private const int PAGE_MAIN = 0;
        private const int PAGE_OPTIONS = 1;
        private const int BUTTONS_PER_PAGE = 4;

        private int CurrentPage = PAGE_NONE;
        /// <summary>
        /// Indexed as [page, button]; only row PAGE_MAIN, columns 0 to 3, is filled, with one label
        /// per menu button.
        /// </summary>
        private String[,] PageText = new String[50, 5];
        private ButtonMenu bm;

        private ReturnEventHandler returnHandler;

      #endregion

        /// <summary>
        /// Parent is set after InitializeComponent so the finished control is added to the
        /// container c.
        /// </summary>
        public PpLteFields(Control c) {
            InitializeComponent();
            Parent = c;
        }

        /// <summary>
        /// Shrinking to zero size and disabling keeps the hidden control from taking space or
        /// input; Restore undoes this with Fill docking.
        /// </summary>
        public void Hibernate() {
            Dock = DockStyle.None;
            Width = 0;
            Height = 0;
            Visible = false;
            Enabled = false;
        }

        /// <summary>
        /// The check states are reloaded from PostProcess each time the control is shown, so
        /// toggles not saved through RETURN are overwritten.
        /// </summary>
        public void Restore() {
            Dock = DockStyle.Fill;
            Visible = true;
            Enabled = true;
            RestoreFieldSettings();
        }

        /// <summary>
        /// Updates the labels on buttons 0 to 3 and records the page, since ProcessButtonPress uses
        /// CurrentPage to work out which action a press means.
        /// </summary>
        private void LoadButtons(int page) {
            for (int i = 0; i < BUTTONS_PER_PAGE; i++) bm.UpdateButton(i, PageText[page, i]);
            CurrentPage = page;
        }

        public event ReturnEventHandler Return {
            // Synchronized accessors lock on this instance, so adding and removing handlers from
            // different threads happen one at a time.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { returnHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { returnHandler -= value; }
        }

        protected virtual void OnReturn(ReturnEventArgs e) {
            // Return needs a subscriber before RETURN is pressed, since returnHandler stays null
            // until one is added.
            returnHandler(this, e);
        }

        private void Fields_Load(object sender, EventArgs e) {
            PageText[PAGE_MAIN, 0] = "";
            PageText[PAGE_MAIN, 1] = "";
            PageText[PAGE_MAIN, 2] = "";
            PageText[PAGE_MAIN, 3] = "RETURN";
            bm = new ButtonMenu(this);
            // This first placement (86% across, 13% wide) lasts only until Fields_Resize runs,
            // which uses 83% and 15%.
            bm.Left = 86 * Width / 100;
            bm.Top = 10;
            bm.Width = 13 * Width / 100;
            bm.Height = Height - 20;
            bm.DrawColor = Color.White;
            bm.BaseColor = Color.Black;
            bm.BorderColor = Color.White;
            bm.AddButtons(BUTTONS_PER_PAGE);
            LoadButtons(PAGE_MAIN);
            bm.Return += new ReturnEventHandler(bm_Return);
        }

        #region responders
        private void bm_Return(object sender, ReturnEventArgs e) {
            ProcessButtonPress(e.Mode);
        }

        private void ProcessButtonPress(int index) {
            // Combines page and button into one key, e.g. page 0, button 3 gives 3, the RETURN
            // case; any other key matches no case and is ignored.
            int n = CurrentPage * 100 + index;
            switch (n) {
                case PAGE_MAIN * 100 + 0:
                case PAGE_MAIN * 100 + 1:
                case PAGE_MAIN * 100 + 2:
                    break;
                case PAGE_MAIN * 100 + 3:
                    SaveFieldSettings();
                    // Settings are saved before Return is raised, so subscribers see the updated
                    // PostProcess values; the mode passed to them is -2.
                    OnReturn(new ReturnEventArgs(-2));
                    break;
            }
        }


        #endregion

        #region screen builder
        private void Fields_Resize(object sender, EventArgs e) {
            // Uses bm, which Fields_Load creates (nothing to place before then), and replaces the
            // placement set there.
            if (bm == null) return;
            bm.Left = 83 * Width / 100;
            bm.Top = 25;
            bm.Width = 15 * Width / 100;
            bm.Height = Height - 50;

            int left = 30;
            // Example at 1002×600: right = 831−30 = 801, w = 771, bottom = 570, Title.Height = 67,
            // c2 = 107, w4 = 187, h4 = 149.
            int right = 83 * Width / 100 - 30;
            int top = 30;
            int bottom = Height - 30;

            int w = right - left;
            int h = bottom - top;

            Title.Left = left;
            Title.Top = top;
            Title.Height = h / 8;
            Title.Width = w;

            int c1 = left;
            int c2 = Title.Bottom + 10;

            // The width allows for four columns, but controls go only in columns 0, 1 and 3, so
            // column 2 stays empty.
            int w4 = (w - 20) / 4;
            int h4 = (bottom - c2 - 15) / 3;

            Frequency.Left = c1;
            Frequency.Top = c2;
            Frequency.Width = w4;
            Frequency.Height = h4;

            BaseId.Left = c1 + w4 + 5;
            BaseId.Top = c2;
            BaseId.Width = w4;
            BaseId.Height = h4;

            Basic.Left = c1 + 3 * (w4 + 5);
            Basic.Top = c2;
            Basic.Width = w4;
            Basic.Height = h4;

            c2 += h4 + 5;

            Sector.Left = c1;
            Sector.Top = c2;
            Sector.Width = w4;
            Sector.Height = h4;

            Group.Left = c1 + w4 + 5;
            Group.Top = c2;
            Group.Width = w4;
            Group.Height = h4;

            Multipath.Left = c1 + 3 * (w4 + 5);
            Multipath.Top = c2;
            Multipath.Width = w4;
            Multipath.Height = h4;

            c2 += h4 + 5;

            Rssi.Left = c1;
            Rssi.Top = c2;
            Rssi.Width = w4;
            Rssi.Height = h4;

            Spectrum.Left = c1 + 3 * (w4 + 5);
            Spectrum.Top = c2;
            Spectrum.Width = w4;
            Spectrum.Height = h4;
        }

        private void Fields_Paint(object sender, PaintEventArgs e) {
            Graphics g = e.Graphics;
            // Draws a white rounded border 20 px in from each edge; the using block disposes the
            // pen after drawing.
            using (Pen p = new Pen(Color.White, 5))
                Toolbox.DrawRoundRect(g, p, 20, 20, Width - 40, Height - 40, 20);
        }

        #endregion

        #region data

        private void SaveFieldSettings() {
            PostProcess.SK_LTEFrequency = Frequency.Checked;
            PostProcess.SK_LTEBaseId = BaseId.Checked;
            PostProcess.SK_LTEGroup = Group.Checked;
            PostProcess.SK_LTESector = Sector.Checked;
            PostProcess.SK_LTERssi = Rssi.Checked;

            // If no radio button is checked, LteDataType keeps its previous value.
            if (Basic.Checked) PostProcess.LteDataType = 0;
            else if (Multipath.Checked) PostProcess.LteDataType = 1;
            else if (Spectrum.Checked) PostProcess.LteDataType = 2;

            PostProcess.SaveToRegistry();
        }



        private void RestoreFieldSettings() {
            Frequency.Checked = PostProcess.SK_LTEFrequency;
            BaseId.Checked = PostProcess.SK_LTEBaseId;
            Group.Checked = PostProcess.SK_LTEGroup;
            Sector.Checked = PostProcess.SK_LTESector;
            Rssi.Checked = PostProcess.SK_LTERssi;

            // Values other than 0, 1 or 2 leave the radio buttons as they are.
            switch (PostProcess.LteDataType) {
                case 0:
                    Basic.Checked = true;
                    break;
                case 1:
                    Multipath.Checked = true;
                    break;
                case 2:
                    Spectrum.Checked = true;
                    break;
            }
        }


        #endregion
        #region utility
        private void Title_Resize(object sender, EventArgs e) {
            Label l = (Label)sender;
            // Passes the label's own size and text, with 8 and 72 as the limits, to
            // Toolbox.MaxFont.
            l.Font = Toolbox.MaxFont(8, 72, l.Size, l.Text, l.Font);
        }

        private void Control_Resize(object sender, EventArgs e) {
            Control l = (Control)sender;
            // Uses a fixed sample string instead of the button's caption, so buttons of the same
            // size get the same font whatever their text.
            l.Font = Toolbox.MaxFont(8, 72, l.Size, "XXXXXXXXXX ", l.Font);
        }

        #endregion
    }
    #endregion
}
