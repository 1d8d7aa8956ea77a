/*
 * Holds an integer that is always kept between Minimum and Maximum. The - and + buttons move it by
 * Step through the Value setter, which clamps the value and rewrites the centre label. OnResize
 * places buttons slightly wider than they are tall at each end, puts the label between them and
 * fits the label's font to its size.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DorvoNia
{
    /// <summary>
    /// A value between a minimum and a maximum, moved a step at a time by large - and + buttons:
    /// its label, the value and its units between them.
    /// </summary>
    public class NumericUpDownTouch : UserControl
    {
        private string Caption;
        private string Units;
        private int Minimum;
        private int Maximum;
        private int Step;
        private int value;

        private Button Down;
        private Button Up;
        private Label Text1;

        public NumericUpDownTouch(string label, string units, int minimum, int maximum, int step)
        {
            Caption = label;
            Units = units;
            Minimum = minimum;
            Maximum = maximum;
            Step = step;
            value = minimum;
            BackColor = Color.Black;
            ForeColor = Color.White;

            Down = AddButton("-");
            // Going through Value applies the clamp. With a maximum of 100 and a step of 10,
            // pressing + at 95 gives 100.
            Down.Click += delegate { Value = value - Step; };
            Up = AddButton("+");
            Up.Click += delegate { Value = value + Step; };
            Text1 = new Label();
            Text1.Parent = this;
            Text1.TextAlign = ContentAlignment.MiddleCenter;
            ShowValue();
        }

        private Button AddButton(string s)
        {
            Button b = new Button();
            b.Parent = this;
            b.Text = s;
            b.FlatStyle = FlatStyle.Flat;
            b.FlatAppearance.BorderColor = Color.White;
            b.ForeColor = Color.White;
            b.BackColor = Color.Black;
            return b;
        }

        public int Value
        {
            get { return value; }
            set
            {
                // With a minimum of 0 and a maximum of 100, -5 becomes 0 and 130 becomes 100.
                this.value = Math.Min(Math.Max(value, Minimum), Maximum);
                ShowValue();
            }
        }

        private void ShowValue()
        {
            Text1.Text = Caption + ": " + value + " " + Units;
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            // Text1 gets the control's font here, until the next resize fits it again.
            Down.Font = Up.Font = Text1.Font = Font;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Each button is 10 pixels wider than the control is tall, so a height of 40 gives
            // buttons 50 pixels wide.
            int w = Height + 10;
            Down.SetBounds(0, 0, w, Height);
            Up.SetBounds(Math.Max(Width - w, 0), 0, w, Height);
            // Math.Max keeps the label width at least 1 when the control is narrower than both
            // buttons together.
            Text1.SetBounds(w, 0, Math.Max(Width - 2 * w, 1), Height);
            // The font is fitted between 8 and 36 points for the current text only here, so text
            // set by later value changes keeps this size.
            Text1.Font = Toolbox.MaxFont(8, 36, Text1.Size, Text1.Text, Font);
        }
    }
}
