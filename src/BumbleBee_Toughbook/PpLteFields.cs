/*
 * A full-screen panel where the user turns LTE fields on or off and picks one of three data modes,
 * all held in static PostProcess settings. Restore copies the stored values onto the toggle
 * buttons, and the RETURN button on the side ButtonMenu copies them back, calls
 * PostProcess.SaveToRegistry and raises Return with -2. Fields_Load builds that menu and hooks its
 * Return event. Fields_Resize places the title and a four-by-three grid of toggles to the left of
 * the menu.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DorvoNia;

namespace BumbleBee_Toughbook
{
    public partial class PpLteFields : UserControl
    {
        /// <summary>
        /// Indexed as [page, button]. Only row PAGE_MAIN is filled, and LoadButtons reads its first
        /// BUTTONS_PER_PAGE columns.
        /// </summary>
        private string[,] PageText = new string[50, 5];

        private const int PAGE_NONE = -1;
        private const int PAGE_MAIN = 0;
        private const int PAGE_OPTIONS = 1;

        private const int BUTTONS_PER_PAGE = 4;
        /// <summary>
        /// Stays PAGE_NONE until Fields_Load calls LoadButtons(PAGE_MAIN).
        /// </summary>
        private int CurrentPage = PAGE_NONE;

        private ButtonMenu bm;

        public event ReturnEventHandler Return;

        public PpLteFields(Control c)
        {
            InitializeComponent();
            this.Parent = c;
        }

        public void Hibernate()
        {
            Dock = DockStyle.None;
            Width = 0;
            Height = 0;
            Visible = false;
            // A zero size and DockStyle.None make the panel take no space; Restore brings it back
            // with DockStyle.Fill.
            Enabled = false;
        }

        public void Restore()
        {
            Dock = DockStyle.Fill;
            Visible = true;
            Enabled = true;
            // Every Restore reloads the toggles from PostProcess, so changes made before a
            // Hibernate without RETURN are replaced.
            RestoreFieldSettings();
        }

        private void LoadButtons(int page)
        {
            for (int i = 0; i < BUTTONS_PER_PAGE; i++)
            {
                bm.UpdateButton(i, PageText[page, i]);
            }

            CurrentPage = page;
        }

        protected virtual void OnReturn(ReturnEventArgs e)
        {
            Return(this, e);
        }

        private void Fields_Load(object sender, EventArgs e)
        {
            PageText[PAGE_MAIN, 0] = "";
            PageText[PAGE_MAIN, 1] = "";
            PageText[PAGE_MAIN, 2] = "";
            PageText[PAGE_MAIN, 3] = "RETURN";

            bm = new ButtonMenu(this);
            // These are the first placements, at 86% and 13% of the width; Fields_Resize later
            // uses 83% and 15%. At Width 1002: Left = 86172 / 100 = 861 and Width = 13026 / 100 =
            // 130.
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

        private void bm_Return(object sender, ReturnEventArgs e)
        {
            ProcessButtonPress(e.Mode);
        }

        private void ProcessButtonPress(int index)
        {
            // Packs page and button into one number. On PAGE_MAIN (0) the RETURN button at index 3
            // gives 3, which matches the case below. Any other button matches no case and does
            // nothing.
            int button = CurrentPage * 100 + index;

            switch (button)
            {
                case PAGE_MAIN + 3:
                    // Return
                    SaveFieldSettings();
                    OnReturn(new ReturnEventArgs(-2));
                    break;
            }
        }

        private void Fields_Resize(object sender, EventArgs e)
        {
            // Resize can fire before Fields_Load creates bm, and layout is skipped until it
            // exists.
            if (bm == null) return;
            bm.Left = 83 * Width / 100;
            bm.Top = 25;
            bm.Width = 15 * Width / 100;
            bm.Height = Height - 50;

            int pad_x = 30;
            int pad_y = 30;
            int left = pad_x;
            // The content area stops at the menu's left edge (83% of the width) minus padding. At
            // 1002x600: right = 831 - 30 = 801, width = 771, height = 540, obj_height = 67.
            int right = (83 * Width / 100) - pad_x;
            int top = pad_y;
            int bottom = Height - pad_y;
            int width = right - left;
            int height = bottom - top;
            int obj_height = height / 8;

            // Title
            Title.Left = left;
            Title.Top = top;
            Title.Height = obj_height;
            Title.Width = width;

            int x;
            int y;
            int w;
            int h;
            int gap;

            // Checkboxes
            gap = 5;
            // Four columns share the width after a 20-pixel reserve, which covers the three
            // 5-pixel gaps. At 771: w = 751 / 4 = 187. With Title.Bottom = 97: h = (570 - 97 - 25)
            // / 3 = 149. The third row ends at 107 + 447 + 10 = 564, inside bottom 570.
            w = (width - 20) / 4;
            h = (bottom - Title.Bottom - 25) / 3;
            x = left;
            y = Title.Bottom + 10;
            Frequency.Left = x;
            Frequency.Top = y;
            Frequency.Width = w;
            Frequency.Height = h;

            BaseId.Left = x + (w + gap);
            BaseId.Top = y;
            BaseId.Width = w;
            BaseId.Height = h;

            Type.Left = x + (2 * (w + gap));
            Type.Top = y;
            Type.Width = w;
            Type.Height = h;

            // The fourth column holds the radio buttons Basic, Multipath and Spectrum. They share
            // this container, so checking one clears the others.
            Basic.Left = x + (3 * (w + gap));
            Basic.Top = y;
            Basic.Width = w;
            Basic.Height = h;

            y += h + gap;

            Sector.Left = x;
            Sector.Top = y;
            Sector.Width = w;
            Sector.Height = h;

            Group.Left = x + (w + gap);
            Group.Top = y;
            Group.Width = w;
            Group.Height = h;

            Rsrp.Left = x + (2 * (w + gap));
            Rsrp.Top = y;
            Rsrp.Width = w;
            Rsrp.Height = h;

            Multipath.Left = x + (3 * (w + gap));
            Multipath.Top = y;
            Multipath.Width = w;
            Multipath.Height = h;

            y += h + gap;

            Rssi.Left = x;
            Rssi.Top = y;
            Rssi.Width = w;
            Rssi.Height = h;

            Rsrq.Left = x + (w + gap);
            Rsrq.Top = y;
            Rsrq.Width = w;
            Rsrq.Height = h;

            Pcinr.Left = x + (2 * (w + gap));
            Pcinr.Top = y;
            Pcinr.Width = w;
            Pcinr.Height = h;

            Spectrum.Left = x + (3 * (w + gap));
            Spectrum.Top = y;
            Spectrum.Width = w;
            Spectrum.Height = h;

        }

        private void Fields_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;

            using (Pen p = new Pen(Color.White, 5))
                Toolbox.DrawRoundRect(g, p, 20, 20, Width - 40, Height - 40, 20);
        }

        private void SaveFieldSettings()
        {
            PostProcess.SK_LTEFrequency = Frequency.Checked;
            PostProcess.SK_LTEBaseId = BaseId.Checked;
            PostProcess.SK_LTEGroup = Group.Checked;
            PostProcess.SK_LTESector = Sector.Checked;
            PostProcess.SK_LTERssi = Rssi.Checked;
            PostProcess.SK_LTEType = Type.Checked;
            PostProcess.SK_LTERsrp = Rsrp.Checked;
            PostProcess.SK_LTERsrq = Rsrq.Checked;
            PostProcess.SK_LTEPcinr = Pcinr.Checked;

            // Basic, Multipath and Spectrum map to 0, 1 and 2, the same numbers
            // RestoreFieldSettings reads back. If none is checked, LteDataType keeps its old
            // value.
            if (Basic.Checked)
                PostProcess.LteDataType = 0;
            else if (Multipath.Checked)
                PostProcess.LteDataType = 1;
            else if (Spectrum.Checked)
                PostProcess.LteDataType = 2;

            PostProcess.SaveToRegistry();
        }

        private void RestoreFieldSettings()
        {
            Frequency.Checked = PostProcess.SK_LTEFrequency;
            BaseId.Checked = PostProcess.SK_LTEBaseId;
            Group.Checked = PostProcess.SK_LTEGroup;
            Sector.Checked = PostProcess.SK_LTESector;
            Rssi.Checked = PostProcess.SK_LTERssi;
            Type.Checked = PostProcess.SK_LTEType;
            Rsrp.Checked = PostProcess.SK_LTERsrp;
            Rsrq.Checked = PostProcess.SK_LTERsrq;
            Pcinr.Checked = PostProcess.SK_LTEPcinr;

            // Any value other than 0 to 2 leaves the radio buttons as they are; the designer
            // starts with Spectrum checked.
            switch (PostProcess.LteDataType)
            {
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

        private void Title_Resize(object sender, EventArgs e)
        {
            Label l = (Label)sender;
            // The font is fitted between 8 and 72 points to the label's own text.
            l.Font = Toolbox.MaxFont(8, 72, l.Size, l.Text, l.Font);
        }

        private void Control_Resize(object sender, EventArgs e)
        {
            Control l = (Control)sender;
            // The font is fitted to a fixed eleven-character sample rather than each caption, so
            // toggles of equal size get equal fonts.
            l.Font = Toolbox.MaxFont(8, 72, l.Size, "XXXXXXXXXX ", l.Font);
        }
    }
}
