/*
 * A screen for editing a list of frequencies: a list box on the left and a six-button menu on the
 * right, whose presses arrive through bm_Return and are dispatched by page and button index.
 * Restore either reloads the list from Settings.Frequencies or, after an ADD press, appends the
 * pending Settings.NewValue. ADD raises Return with 9 so the host can collect that value and then
 * call Restore. RETURN copies the list back into Settings and raises Return with 1, while SAVE and
 * RESTORE move the list to and from a text file chosen through Utilities.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace DorvoNia
{
    public class FrequencyList : UserControl
    {
        /// <summary>
        /// Number of buttons created in Load and of labels read per page by LoadButtons; it must
        /// not exceed the six columns of PageText.
        /// </summary>
        private const int BUTTONS_PER_MENU = 6;
        /// <summary>
        /// CurrentPage holds this until Load runs; a press then gives fid -100 to -95, which
        /// matches no case and is ignored.
        /// </summary>
        private const int PAGE_NONE = -1;
        private const int PAGE_MAIN = 0;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ListBox lbFrequencies;
        private ButtonMenu bm;

        public FrequencyList(Control c)
        {
            InitializeComponent();
            this.Parent = c;
        }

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
            this.lbFrequencies = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // lbFrequencies
            // 
            this.lbFrequencies.BackColor = System.Drawing.Color.DarkGreen;
            this.lbFrequencies.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lbFrequencies.Font = new System.Drawing.Font("Microsoft Sans Serif", 29F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.lbFrequencies.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.lbFrequencies.FormattingEnabled = true;
            this.lbFrequencies.ItemHeight = 33;
            this.lbFrequencies.Location = new System.Drawing.Point(37, 48);
            this.lbFrequencies.Name = "lbFrequencies";
            this.lbFrequencies.Size = new System.Drawing.Size(381, 332);
            this.lbFrequencies.TabIndex = 0;
            // 
            // FrequencyList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.Controls.Add(this.lbFrequencies);
            this.Name = "FrequencyList";
            this.Size = new System.Drawing.Size(709, 445);
            this.Load += new System.EventHandler(this.FrequencyList_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.FrequencyList_Paint);
            this.Resize += new System.EventHandler(this.FrequencyList_Resize);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Zero size and no docking take the control out of the parent's layout; Restore docks it
        /// to Fill again.
        /// </summary>
        public void Hibernate()
        {
            this.Dock = DockStyle.None;
            this.Width = 0; this.Height = 0;
            this.Visible = false;
            this.Enabled = false;
        }

        public void Restore()
        {
            this.Dock = DockStyle.Fill;
            this.Visible = true;
            this.Enabled = true;
            // Set by the ADD press. Example: a NewValue of 1575420000 divided by 1000000 appends
            // "1575.42", and the rest of the list is kept as edited.
            if (WaitingOnAdd)
            {
                double freq = Settings.NewValue / 1000000.0;
                lbFrequencies.Items.Add(freq.ToString("F02"));
                WaitingOnAdd = false;
            }
            else
            {
                // Without a pending add, any unsaved edits are dropped and the first
                // FrequencyCount entries of Settings.Frequencies are shown with two decimals.
                lbFrequencies.Items.Clear();
                for (int i = 0; i < Settings.FrequencyCount; i++)
                    lbFrequencies.Items.Add(Settings.Frequencies[i].ToString("F02"));
            }
        }

        public event ReturnEventHandler Return;
        protected virtual void OnReturn(ReturnEventArgs e)
        {
            Return(this, e);
        }

        #region BUTTON_MENU

        /// <summary>
        /// Five pages of six labels, indexed [page, button]; Load fills only PAGE_MAIN.
        /// </summary>
        string[,] PageText = new string[5, 6];
        int CurrentPage = PAGE_NONE;

        /// <summary>
        /// The menu is sized from the control's size at load time; later Resize events move it to
        /// the 62% left, 34% wide layout.
        /// </summary>
        private void FrequencyList_Load(object sender, EventArgs e)
        {
            PageText[PAGE_MAIN, 0] = "ADD";
            PageText[PAGE_MAIN, 1] = "DELETE";
            PageText[PAGE_MAIN, 2] = "CLEAR";
            PageText[PAGE_MAIN, 3] = "SAVE";
            PageText[PAGE_MAIN, 4] = "RESTORE";
            PageText[PAGE_MAIN, 5] = "RETURN";
            bm = new ButtonMenu(this);
            bm.Left = 61 * Width / 100;
            bm.Top = 10;
            bm.Width = 35 * Width / 100;
            bm.Height = Height - 20;
            bm.AddButtons(BUTTONS_PER_MENU);
            bm.BorderColor = Color.FromArgb(0, 255, 0);
            bm.ForeColor = Color.FromArgb(0, 255, 0);

            LoadButtons(PAGE_MAIN);
            // Hooked after LoadButtons, so CurrentPage is already PAGE_MAIN before any press can
            // arrive.
            bm.Return += new ReturnEventHandler(bm_Return);
        }

        private void bm_Return(object sender, ReturnEventArgs e)
        {
            ProcessButtonPress(e.Mode);
        }

        private bool WaitingOnAdd = false;
        /// <summary>
        /// Combines page and button into one case key, fid = CurrentPage * 100 + index; page 0,
        /// button 3 gives 3, the SAVE case.
        /// </summary>
        private void ProcessButtonPress(int index)
        {
            string filename = "";
            int fid = CurrentPage * 100 + index;
            switch (fid)
            {
                case PAGE_MAIN*100 + 0: //ADD
                    // Restore checks this flag to append the new value instead of reloading from
                    // Settings.
                    WaitingOnAdd = true;
                    OnReturn(new ReturnEventArgs(9));
                    break;
                case PAGE_MAIN * 100 + 1: //DELETE Selected
                    // SelectedIndex is -1 when nothing is selected, so the user is prompted
                    // instead.
                    if (lbFrequencies.SelectedIndex >= 0)
                        lbFrequencies.Items.RemoveAt(lbFrequencies.SelectedIndex);
                    else
                        MessageBox.Show("Select a frequency to delete.");
                    break;
                case PAGE_MAIN * 100 + 2: //CLEAR
                    lbFrequencies.Items.Clear();
                    break;
                case PAGE_MAIN * 100 + 3: //SAVE
                    // File layout: a fixed header line, the item count, then one item per line
                    // exactly as shown in the list.
                    if (Utilities.SaveFile("Save Frequency List", "Frequency List Files", "flf", out filename))
                        using (StreamWriter writer = new StreamWriter(filename))
                        {
                            writer.WriteLine("EVRAFEN MidaVex LTE Frequency List");
                            writer.WriteLine(lbFrequencies.Items.Count.ToString());
                            for (int i = 0; i < lbFrequencies.Items.Count; i++)
                                writer.WriteLine(lbFrequencies.Items[i]);
                        }
                    break;
                case PAGE_MAIN * 100 + 4: //RESTORE
                    if (Utilities.RestoreFile("Restore Frequency List", "Frequency List Files", "flf", out filename))
                        using (StreamReader reader = new StreamReader(filename))
                        {
                            // The list is cleared before the count is parsed, so a second line
                            // that is not a number in ushort range makes ushort.Parse throw and
                            // leaves the list empty.
                            lbFrequencies.Items.Clear();
                            // The header line is read and skipped, not checked.
                            reader.ReadLine();
                            ushort flCount = ushort.Parse(reader.ReadLine());
                                for (int i = 0; i < flCount; i++)
                                    lbFrequencies.Items.Add(reader.ReadLine());
                        }
                    break;
                case PAGE_MAIN * 100 + 5: //RETURN
                    // Items are written to Settings.Frequencies by position, so each must parse as
                    // a double and the array must hold at least Items.Count entries.
                    for (int i = 0; i < lbFrequencies.Items.Count; i++)
                        Settings.Frequencies[i] = double.Parse((string)lbFrequencies.Items[i]);
                    Settings.FrequencyCount = (ushort)lbFrequencies.Items.Count;
                    // Tells the host that the stored list was replaced.
                    Settings.FrequencyListChanged = true;
                    OnReturn(new ReturnEventArgs(1));
                    break;
            }
        }

        /// <summary>
        /// Writes the page's six labels onto the menu buttons and records the page for
        /// ProcessButtonPress.
        /// </summary>
        private void LoadButtons(int page)
        {
            for (int i = 0; i < BUTTONS_PER_MENU; i++)
                bm.UpdateButton(i, PageText[page, i]);
            CurrentPage = page;
        }
        #endregion

        private void FrequencyList_Resize(object sender, EventArgs e)
        {
            // Resize can fire before Load creates the menu, so layout waits until bm exists.
            if (bm == null) return;
            bm.Left = 62 * Width / 100;
            bm.Top = Height/10;
            bm.Width = 34 * Width / 100;
            bm.Height = 8 * Height / 10;

            lbFrequencies.Left = Width / 10;
            lbFrequencies.Top = Height/10;
            lbFrequencies.Width = 50 * Width / 100;
            lbFrequencies.Height = 8*Height/10;

            // The font follows the list height: a list 356 pixels high gets a 356/15 = 23 pixel
            // font, and the size never drops below 20.
            if (lbFrequencies.Height > 10)
            {
                Font f = new Font(FontFamily.GenericMonospace, Math.Max(lbFrequencies.Height / 15, 20), FontStyle.Regular, GraphicsUnit.Pixel);
                // The replaced font is disposed only after the list holds the new one.
                Font old = lbFrequencies.Font;
                lbFrequencies.Font = f;
                old.Dispose();
            }
        }

        /// <summary>
        /// A lime rounded border inset 20 pixels from each edge, redrawn on every paint.
        /// </summary>
        private void FrequencyList_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            using (Pen p = new Pen(Color.Lime, 5))
                Toolbox.DrawRoundRect(g, p, 20, 20, this.Width - 40, this.Height - 40, 20);
        }
    }
}
