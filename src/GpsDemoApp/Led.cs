/*
 * Draws a round lamp with its label and turns the lamp off after a blink. BlinkOnce lights the
 * lamp and sets a deadline, and the 25 ms timer clears it on the first tick past that deadline. A
 * blink therefore only ends while EnableTimer has the timer running. DisableTimer stops the timer
 * and darkens the lamp at once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GpsDemoApp
{
    /// <summary>
    /// A round lamp with its text beside it. BlinkOnce lights it for a while; the blink ends on
    /// the lamp's timer, which runs between EnableTimer and DisableTimer.
    /// </summary>
    public class Led : UserControl
    {
        public string LedText = "";
        public Color LitColor = Color.Green;
        private bool active;
        private DateTime OffAt = DateTime.MinValue;
        private Timer BlinkTimer = new Timer();

        public Led()
        {
            DoubleBuffered = true;
            BackColor = Color.Black;
            ForeColor = Color.White;
            BlinkTimer.Interval = 25;
            BlinkTimer.Tick += new EventHandler(BlinkTimer_Tick);
        }

        public bool Active
        {
            get { return active; }
            set { active = value; Invalidate(); }
        }

        public void BlinkOnce(int ms)
        {
            Active = true;
            // A second BlinkOnce before the first ends moves the deadline later, which lengthens
            // the blink.
            OffAt = DateTime.Now.AddMilliseconds(ms);
        }

        public void EnableTimer()
        {
            BlinkTimer.Enabled = true;
        }

        public void DisableTimer()
        {
            BlinkTimer.Enabled = false;
            Active = false;
        }

        private void BlinkTimer_Tick(object sender, EventArgs e)
        {
            if (active && DateTime.Now >= OffAt)
                Active = false;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The lamp is a circle Height - 8 px across, at least 1 px, inset 4 px. For example, a
            // 30 px high control gives a 22 px lamp, text from x = 34 and an 11 px bold font (d /
            // 2 by integer division, at least 6).
            int d = Math.Max(Height - 8, 1);
            Rectangle lamp = new Rectangle(4, 4, d, d);
            using (Brush b = new SolidBrush(active ? LitColor : Color.FromArgb(40, 40, 40)))
                e.Graphics.FillEllipse(b, lamp);
            e.Graphics.DrawEllipse(Pens.Gray, lamp);
            using (Font f = new Font(FontFamily.GenericSansSerif, Math.Max(d / 2, 6), FontStyle.Bold, GraphicsUnit.Pixel))
            using (Brush t = new SolidBrush(ForeColor))
            {
                StringFormat sf = new StringFormat();
                sf.LineAlignment = StringAlignment.Center;
                e.Graphics.DrawString(LedText, f, t, new RectangleF(d + 12, 0, Math.Max(Width - d - 12, 1), Height), sf);
            }
        }
    }
}
