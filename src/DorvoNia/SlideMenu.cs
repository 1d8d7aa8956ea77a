/*
 * Shows a black panel of touch buttons, one per mode, laid out in a grid, and raises Return with
 * the index of the clicked button. AddMode builds a flat button with the image stretched behind
 * bottom-aligned text, tags it with its position in the list and lays out every button again.
 * Resize and Restore run the same layout. Hibernate shrinks the control to nothing and hides it,
 * and Restore docks it to fill its parent again.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace DorvoNia
{
    public partial class SlideMenu : UserControl
    {
        private object container;
        /// <summary>
        /// Buttons in the order they were added; a button's position here equals its Tag, which is
        /// the value sent through Return.
        /// </summary>
        private List<Button> Btn = new List<Button>();
        /// <summary>
        /// Number of columns in the grid, used both to split the width and to wrap rows.
        /// </summary>
        private int ButtonCount = 5;
        private Font f = new Font(FontFamily.GenericSansSerif, 18, FontStyle.Bold, GraphicsUnit.Point);
        private ImageList ModeImages;

        public event ReturnEventHandler Return;

        public SlideMenu(Control c) : this(c, null, null)
        {
        }

        public SlideMenu(Control c, object o, ImageList il)
        {
            InitializeComponent();
            container = o;
            this.Parent = c;
            this.BackColor = Color.Black;
            ModeImages = il;
        }
        private void SlideMenu_Load(object sender, EventArgs e)
        {
        }

        public void AddMode(Image im, string s)
        {
            Button b = new Button();
            b.Parent = this;
            b.Visible = true;
            b.Enabled = true;
            b.TextAlign = ContentAlignment.BottomCenter;
            b.FlatAppearance.BorderSize = 0;
            b.FlatStyle = FlatStyle.Flat;
            b.Font = f;
            b.Text = s;
            b.ForeColor = Color.White;
            b.BackColor = Color.Black;
            b.BackgroundImageLayout = ImageLayout.Stretch;
            b.BackgroundImage = im;
            b.ImageAlign = ContentAlignment.TopCenter;
            b.TextImageRelation = TextImageRelation.ImageAboveText;
            // Tag is read before the add, so the first mode gets 0, the second 1, and so on.
            b.Tag = Btn.Count;
            b.Click += new EventHandler(b_Click);

            Btn.Add(b);
            ArrangeModes();
        }

        private void SlideMenu_Resize(object sender, EventArgs e)
        {
            ArrangeModes();
        }

        /// <summary>
        /// The width is split into ButtonCount slots with 20 px gaps. For width 729 each button is
        /// 125 px wide, at lefts 10, 155, 300, 445 and 590. A sixth mode starts a second row.
        /// </summary>
        private void ArrangeModes()
        {
            int j = 0;
            int Xsize = (this.Width - (20 * ButtonCount)) / ButtonCount;
            foreach (Button b in Btn)
            {
                // Column is j modulo ButtonCount and row is j divided by it; for j = 7 that is
                // column 2, row 1.
                b.Left = 10 + (j % ButtonCount) * (Xsize + 20);
                b.Width = Xsize;
                // Each row is half the control's height tall, so two rows fill it.
                b.Top = 10 + (j / ButtonCount) * (this.Height / 2);
                b.Height = this.Height/2 - 20;
                j++;
            }
        }

        private void SlideMenu_Click(object sender, EventArgs e)
        {
        }

        private void b_Click(object sender, EventArgs e)
        {
            // The Tag is cast back to the int index assigned in AddMode.
            Return(this, new ReturnEventArgs((int)((Button)sender).Tag));
        }

        public void Hibernate()
        {
            // Dock must be cleared first, or a docked control would keep taking its size from the
            // parent and ignore the zero width and height.
            Dock = DockStyle.None;
            Width = 0;
            Height = 0;
            Visible = false;
            Enabled = false;
        }

        public void Restore()
        {
            Dock = DockStyle.Fill;
            Visible = true;
            Enabled = true;
            // Layout runs again because Hibernate left the buttons sized for a control of zero
            // size.
            ArrangeModes();
        }
    }
}
