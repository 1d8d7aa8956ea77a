using System;
using System.Drawing;
using System.Windows.Forms;

namespace DorvoNia
{
    /// <summary>
    /// What the newer screens share: a rounded frame, a ButtonMenu down the right side, Return,
    /// and Hibernate/Restore as Main calls them. A derived screen builds its own controls, then
    /// sets Parent; LayoutContent places them in the area left of the menu.
    /// </summary>
    public class MenuScreen : UserControl
    {
        protected ButtonMenu bm;
        protected Color FrameColor;

        public event ReturnEventHandler Return;

        public MenuScreen(Color frame, params string[] buttons)
        {
            BackColor = Color.Black;
            FrameColor = frame;
            if (buttons.Length > 0)
            {
                bm = new ButtonMenu(this);
                bm.DrawColor = frame;
                bm.AddButtons(buttons.Length);
                bm.BorderColor = frame;
                for (int i = 0; i < buttons.Length; i++)
                    bm.UpdateButton(i, buttons[i] ?? "");
                bm.Return += new ReturnEventHandler(bm_Return);
            }
        }

        private void bm_Return(object sender, ReturnEventArgs e)
        {
            ButtonPress(e.Mode);
        }

        protected virtual void ButtonPress(int index)
        {
        }

        protected void OnReturn(int mode)
        {
            Return(this, new ReturnEventArgs(mode));
        }

        public virtual void Hibernate()
        {
            Dock = DockStyle.None;
            Width = 0;
            Height = 0;
            Visible = false;
            Enabled = false;
        }

        public virtual void Restore()
        {
            Dock = DockStyle.Fill;
            Visible = true;
            Enabled = true;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (Pen p = new Pen(FrameColor, 5))
                Toolbox.DrawRoundRect(e.Graphics, p, 20, 20, Width - 40, Height - 40, 20);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            int right = Width - 30;
            if (bm != null)
            {
                bm.Left = 83 * Width / 100;
                bm.Top = 30;
                bm.Width = 15 * Width / 100;
                bm.Height = Height - 60;
                right = bm.Left - 10;
            }
            if (Width > 0 && Height > 0)
                LayoutContent(new Rectangle(30, 30, Math.Max(right - 30, 1), Math.Max(Height - 60, 1)));
        }

        protected virtual void LayoutContent(Rectangle area)
        {
        }

        /// <summary>
        /// A read-only list of text lines in the screen's colour.
        /// </summary>
        protected ListBox AddList()
        {
            ListBox lb = new ListBox();
            lb.Parent = this;
            lb.BackColor = Color.Black;
            lb.ForeColor = FrameColor;
            lb.BorderStyle = BorderStyle.None;
            lb.SelectionMode = SelectionMode.None;
            lb.Font = new Font(FontFamily.GenericMonospace, 14, FontStyle.Bold, GraphicsUnit.Point);
            return lb;
        }

        /// <summary>
        /// A check box or radio button drawn as a touch button, blue while it is on.
        /// </summary>
        protected T AddToggle<T>(string text, float points) where T : ButtonBase, new()
        {
            T t = new T();
            t.Parent = this;
            t.FlatStyle = FlatStyle.Flat;
            t.TextAlign = ContentAlignment.MiddleCenter;
            t.Text = text;
            t.ForeColor = FrameColor;
            t.FlatAppearance.CheckedBackColor = Color.Blue;
            t.Font = new Font(FontFamily.GenericSansSerif, points, FontStyle.Bold, GraphicsUnit.Point);
            CheckBox c = t as CheckBox;
            if (c != null)
                c.Appearance = Appearance.Button;
            RadioButton r = t as RadioButton;
            if (r != null)
                r.Appearance = Appearance.Button;
            return t;
        }

        /// <summary>
        /// Replaces the list's lines only where they changed, so a refresh does not flicker.
        /// </summary>
        protected static void ShowLines(ListBox lb, params string[] lines)
        {
            for (int i = 0; i < lines.Length; i++)
            {
                if (i >= lb.Items.Count)
                    lb.Items.Add(lines[i]);
                else if ((string)lb.Items[i] != lines[i])
                    lb.Items[i] = lines[i];
            }
            while (lb.Items.Count > lines.Length)
                lb.Items.RemoveAt(lb.Items.Count - 1);
        }
    }
}
