/*
 * Edits the trigger settings: an ON/OFF pair, level and delay inputs, and a RETURN button. The
 * child controls are built in Trigger_Load, not in the constructor, and the Loaded flag keeps
 * Trigger_Resize from touching them before then. ON and OFF write Settings.TriggerOn at once and
 * mark the active choice in blue. Level and delay are copied into Settings only when RETURN is
 * pressed, which then raises Return with -2. Hibernate and Restore hide the screen and bring it
 * back the same way as the mode menu.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace DorvoNia
{
    public partial class Trigger : UserControl
    {
        /// <summary>
        /// Backing delegate for the public Return event, invoked by OnReturn.
        /// </summary>
        private event ReturnEventHandler ReturnEvent;  //Return when exit
        private Color[] TraceColor = new Color[3];

        private Button TriggerOn;
        private Button TriggerOff;
        private NumericUpDownTouch TriggerLevel;
        private NumericUpDownTouch TriggerDelay;
        private Button Exit;

        /// <summary>
        /// Stays false until Trigger_Load has created the child controls, which are still null
        /// before that.
        /// </summary>
        private bool Loaded = false;
        
        /// <summary>
        /// Only sets the parent here; the buttons and inputs are created when Load fires.
        /// </summary>
        public Trigger(Control c)
        {
            InitializeComponent();
            this.Parent = c;
        }

        public void Hibernate()
        {
            this.Dock = DockStyle.None;
            this.Width = 0;
            this.Height = 0;
            this.Visible = false;
            this.Enabled = false;
        }

        /// <summary>
        /// Restore does not lay out the controls itself; docking to Fill gives the control its
        /// parent's size, and the Resize event that follows runs Trigger_Resize.
        /// </summary>
        public void Restore()
        {
            this.Dock = DockStyle.Fill;
            this.Visible = true;
            this.Enabled = true;
        }

        /// <summary>
        /// Forwards subscriptions to the private ReturnEvent field.
        /// </summary>
        public event ReturnEventHandler Return
        {
            add { ReturnEvent += value; }
            remove { ReturnEvent -= value; }
        }

        protected virtual void OnReturn(ReturnEventArgs e)
        {
            ReturnEvent(this, e);
        }

        private void Trigger_Load(object sender, EventArgs e)
        {

            // 36 pt font for the two numeric inputs; the buttons get their own font in AddButton.
            Font f = new Font(FontFamily.GenericSansSerif, 36, FontStyle.Bold, GraphicsUnit.Point);

            TriggerOn = AddButton("ON");
            TriggerOn.Click += TriggerOn_Click;

            TriggerOff = AddButton("OFF");
            TriggerOff.Click += TriggerOff_Click;

            // The starting highlight follows the stored setting, with blue marking the active
            // choice.
            if (Settings.TriggerOn)
            {
                TriggerOn.BackColor = Color.Blue;
                TriggerOff.BackColor = Color.Black;
            }
            else
            {
                TriggerOn.BackColor = Color.Black;
                TriggerOff.BackColor = Color.Blue;
            }

            Exit = AddButton("RETURN");
            Exit.Click += Exit_Click;

            TriggerLevel = new NumericUpDownTouch("Level", "dBm", -80, -40, 5);
            TriggerLevel.Parent = this;
            TriggerLevel.Visible = true;
            TriggerLevel.Enabled = true;
            TriggerLevel.Font = f;
            // Starts from the stored level, which Exit_Click writes back as a short.
            TriggerLevel.Value = Settings.TriggerLevel;

            TriggerDelay = new NumericUpDownTouch("Delay", "x.1 us", 0, 10, 1);
            TriggerDelay.Parent = this;
            TriggerDelay.Visible = true;
            TriggerDelay.Enabled = true;
            TriggerDelay.Font = f;
            // Starts from the stored delay, which Exit_Click writes back as a ushort.
            TriggerDelay.Value = Settings.TriggerDelay;

            // From here on, Trigger_Resize may position the controls created above, and it places
            // them now for the size the screen already has.
            Loaded = true;
            Trigger_Resize(this, EventArgs.Empty);

            
        }

        /// <summary>
        /// Takes effect in Settings at once, unlike level and delay, which wait for RETURN.
        /// </summary>
        private void TriggerOff_Click(object sender, EventArgs e)
        {
            Settings.TriggerOn = false;
            TriggerOn.BackColor = Color.Black;
            TriggerOff.BackColor = Color.Blue;
        }

        private void TriggerOn_Click(object sender, EventArgs e)
        {
            Settings.TriggerOn = true;
            TriggerOn.BackColor = Color.Blue;
            TriggerOff.BackColor = Color.Black;
        }

        /// <summary>
        /// Each button gets its own 36 pt font and a Resize handler that replaces that font once
        /// the button is sized.
        /// </summary>
        private Button AddButton(string text)
        {
            Button ret = null;

            Font f = new Font(FontFamily.GenericSansSerif, 36, FontStyle.Bold, GraphicsUnit.Point);
            ret = new Button();
            ret.Parent = this;
            ret.Visible = true;
            ret.Enabled = true;
            ret.TextAlign = ContentAlignment.MiddleCenter;
            ret.FlatAppearance.BorderSize = 2;
            ret.FlatAppearance.BorderColor = Color.White;
            ret.FlatStyle = FlatStyle.Flat;
            ret.Font = f;
            ret.Text = text;
            ret.ForeColor = Color.White;
            ret.BackColor = Color.Black;
            ret.Resize += b_Resize;

            return ret;
        }

        private Label AddLabel(string text)
        {
            Label ret = null;

            Font f = new Font(FontFamily.GenericSansSerif, 36, FontStyle.Bold, GraphicsUnit.Point);
            ret = new Label();
            ret.Parent = this;
            ret.Visible = true;
            ret.Enabled = true;
            ret.TextAlign = ContentAlignment.MiddleCenter;
            ret.FlatStyle = FlatStyle.Flat;
            ret.Font = f;
            ret.Text = text;
            ret.ForeColor = Color.White;
            ret.BackColor = Color.Black;
            ret.Resize += b_Resize;

            return ret;
        }

        private void b_Resize(object sender, EventArgs e)
        {
            Control b = (Control)sender;
            // Every control is fitted against the same seven-character sample, passed with 8 and
            // 72 to Toolbox.MaxFont, not against its own text, so buttons of equal size end up
            // with equal fonts.
            b.Font = Toolbox.MaxFont(8, 72, b.Size, "XXXXXXX", b.Font);
        }

        private void Exit_Click(object sender, EventArgs e)
        {
            // Only this handler copies the two input values into Settings.
            Settings.TriggerLevel = (short)TriggerLevel.Value;
            Settings.TriggerDelay = (ushort)TriggerDelay.Value;
            // -2 is outside the range of SlideMenu's mode indices, which start at 0.
            OnReturn(new ReturnEventArgs(-2));
        }

        private void Trigger_Resize(object sender, EventArgs e)
        {

            if (!Loaded) return;

            
            // Example for the designer size 347 x 338: Xsize = 109, Ysize = 63, Yheight = 53. Only
            // four of the five rows are used.
            int Xsize = (this.Width - 20)/3;
            int Ysize = (this.Height - 20)/5;
            int Yheight = Ysize - 10;

            int Y = 10;

            // ON ends at the horizontal midpoint and OFF starts there; for width 347 the midpoint
            // is 173, so ON spans 64 to 173 and OFF spans 173 to 282.
            TriggerOn.Left = this.Width / 2 - Xsize;
            TriggerOn.Top = Y;
            TriggerOn.Width = Xsize;
            TriggerOn.Height = Yheight;

            TriggerOff.Left = this.Width / 2;
            TriggerOff.Top = Y;
            TriggerOff.Width = Xsize;
            TriggerOff.Height = Yheight;

            Y += Ysize;

            // Both inputs span the full width, less a 10 px margin on each side.
            TriggerLevel.Left = 10;
            TriggerLevel.Top = Y;
            TriggerLevel.Width = this.Width - 20;
            TriggerLevel.Height = Yheight;

            Y += Ysize;

            TriggerDelay.Left = 10;
            TriggerDelay.Top = Y;
            TriggerDelay.Width = this.Width - 20;
            TriggerDelay.Height = Yheight;

            Y += Ysize;

            // RETURN is centred on the midpoint; for width 347 it starts at 173 - 54 = 119.
            Exit.Left = this.Width / 2 - Xsize / 2;
            Exit.Top = Y;
            Exit.Width = Xsize;
            Exit.Height = Yheight;

           
        }
    }
}
