using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace DorvoNia
{
    /// <summary>
    /// A vertical column of buttons. A click raises Return with the button's position in the list.
    /// </summary>
    public class ButtonMenu : UserControl
    {
        private IContainer components = null;

        //external variables
		public int ActiveButtons = 0;

        //internal variables
        private List<Button> BtnList = new List<Button>();
        private Color fore_color = Color.Yellow;
        private Color back_color = Color.Black;
        private Color border_color = Color.Yellow;

        //local event delegates
        public event ReturnEventHandler Return;

        //local variables
        const int MAX_BUTTONS = 10;
        /// <summary>
        /// The longest text seen so far, used to size every button's font. It starts at one
        /// character and only ever grows; neither Clear nor AddButtons resets it.
        /// </summary>
        string MaxString = "X";
        Font f = new Font(FontFamily.GenericSansSerif, 18, FontStyle.Bold, GraphicsUnit.Point);

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.Black;
            this.Name = "ButtonMenu";
            this.Size = new Size(508, 357);
            this.Paint += new PaintEventHandler(this.ButtonMenu_Paint);
            this.Resize += new EventHandler(this.ButtonMenu_Resize);
            this.ResumeLayout(false);
        }

        public ButtonMenu(Control c)
        {
            InitializeComponent();
            Parent = c;
            Visible = true;
            Enabled = true;
        }

        private void ButtonMenu_Resize(object sender, EventArgs e)
        {
            ArrangeModes();
        }

        //the following function is used to create the given amount of buttons all at once, replacing the previous list
        public void AddButtons(int count)
        {
            foreach (Button b in BtnList)
                b.Dispose();
            BtnList.Clear();
            for (int i = 0; i < count; i++)
                AddButton("");
            ActiveButtons = BtnList.Count;
            ArrangeModes();
        }
        /// <summary>
        /// The setter recolours existing buttons. Buttons added later pick up the stored value in
        /// AddButton.
        /// </summary>
        public Color DrawColor
        {
            set
            {
                fore_color = value;
                //loop through the buttons and set the colors
                foreach (Button thisB in BtnList)
                {
                    thisB.ForeColor = fore_color;
                }
            }
            get { return fore_color; }
        }

        public Color BaseColor
        {
            set
            {
                back_color = value;
                //loop through the buttons and set the colors
                foreach (Button thisB in BtnList)
                {
                    thisB.BackColor = back_color;
                }
            }
            get { return back_color; }
        }

        public Color BorderColor
        {
            set
            {
                border_color = value;
                //loop through the buttons and set the colors
                foreach (Button thisB in BtnList)
                {
                    thisB.FlatAppearance.BorderColor = border_color;
                    // Also reapplies the text colour to each button.
                    thisB.ForeColor = fore_color;
                }
            }
            get { return border_color; }
        }

        public void AddButton(string s)
        {
            Button b = new Button();

            //keep track of the longest string for font adjusting purposes
            if (s.Length > MaxString.Length)
                MaxString = s;

            b.Parent = this;
            b.Visible = false;
            b.Enabled = false;
            b.TextAlign = ContentAlignment.MiddleCenter;
            b.FlatAppearance.BorderSize = 3;
            b.FlatAppearance.BorderColor = border_color;
            b.FlatStyle = FlatStyle.Flat;

            b.Font = f;
            
            b.Text = s;
            b.ForeColor = fore_color;
            b.BackColor = back_color;
            b.Click += new EventHandler(b_Click);
            // Tag holds the position in BtnList. b_Click casts it back to int and reports it.
            b.Tag = BtnList.Count;
            b.AutoEllipsis = true;
            b.Resize += new EventHandler(b_Resize);
            BtnList.Add(b);
        }

        void b_Resize(object sender, EventArgs e)
        {
            Button b = (Button)sender;
            //Funky font scaling based on the length of longest string
            b.Font = Toolbox.MaxFont(8, 16, b.Size, MaxString + "      ", b.Font);
        }
        public void UpdateButton(int index, string s)
        {
            // The index must be below the number of buttons, or the List indexer throws. A longer
            // text updates MaxString, but the font is only refitted on the next button resize.
            BtnList[index].Text = s;
            if (s.Length > MaxString.Length)
                MaxString = s;
        }

        public void UpdateButton(int index, Color fc, Color bc)
        {
            BtnList[index].ForeColor = fc;
            BtnList[index].BackColor = bc;
        }

        public void Clear()
        {
            //loop through the Buttons and append the default empty text
            foreach (Button thisB in BtnList)
            {
                thisB.Text = "";
            }
        }

        private void b_Click(object sender, EventArgs e)
        {
            Button b = (Button)sender;
            OnReturn(new ReturnEventArgs((int)b.Tag));
        }

        public void ArrangeModes()
        {
            // 50 px of margin, 25 at each end, keeps the buttons inside the border drawn 10 px in.
            // At 289 high with 5 buttons, each cell is 47 high and the tops are at 25, 72, 119,
            // 166 and 213. With no active buttons every button is hidden, and Math.Max keeps the
            // division from being by zero.
            int cell_height = (Height - 50) / Math.Max(ActiveButtons, 1);

            for (int i = 0; i < BtnList.Count; i++)
            {
                if (i < ActiveButtons)
                {
                    BtnList[i].Visible = true;
                    BtnList[i].Enabled = true;
                    BtnList[i].Left = 25;
                    BtnList[i].Width = Width - 50;
                    BtnList[i].Top = 25 + (i * (cell_height));
                    BtnList[i].Height = (cell_height);
                }
                else
                {
                    BtnList[i].Visible = false;
                    BtnList[i].Enabled = false;
                }
            }

        }
        protected virtual void OnReturn(ReturnEventArgs e)
        {
            if (Return != null)
                Return(this, e);
        }

        private void ButtonMenu_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            using (Pen p = new Pen(border_color, 5))
                Toolbox.DrawRoundRect(g, p, 10, 10, Width - 20, Height - 20, 20);
        }

    }
}
