/*
 * Shows the spectrum of one LTE cell in a Grid, with a five-button ButtonMenu down the right side.
 * Restore puts the portal into the single-cell spectrum mode and attaches NewLteData, which turns
 * each loaded 64-bin spectrum into dB and plots it; Hibernate detaches the handler and collapses
 * the control. The Grid and the menu are built in IndSpec_Load, not the constructor, so anything
 * touching them depends on Load having run. Both the RETURN button and the menu's fifth button
 * raise Return, with different codes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace DorvoNia
{
    public class IndSpec : UserControl
    {
        private const int PAGE_NONE = -1;
        private const int PAGE_MAIN = 0;

        private IContainer components = null;

        /// <summary>
        /// Menu captions by page and button; only page 0 is filled, in IndSpec_Load.
        /// </summary>
        string[,] PageText = new string[50,5];
        /// <summary>
        /// dB values for the spectrum bins; NewLteData uses the first 64.
        /// </summary>
        double[] sp = new double[2048];
        //secondary objects
        ButtonMenu bm;

        //local variables
        ILTE LtePortal;
        /// <summary>
        /// Stays -1 until LoadButtons sets a page; ProcessButtonPress combines it with the button
        /// index.
        /// </summary>
        int CurrentPage = PAGE_NONE;
        Grid spec;
        Button btnReturn;

        //local event delegates
        public event ReturnEventHandler Return;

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
            this.Name = "IndSpec";
            this.Size = new Size(530, 349);
            this.Load += new EventHandler(this.IndSpec_Load);
            this.Paint += new PaintEventHandler(this.IndSpec_Paint);
            this.Resize += new EventHandler(this.IndSpec_Resize);
            this.ResumeLayout(false);
        }

        public IndSpec(Control c,ILTE l)
        {
            InitializeComponent();
            this.Parent = c;
            LtePortal = l;

            btnReturn = new Button();
            btnReturn.Parent = this;
            btnReturn.Enabled = true;
            btnReturn.Visible = true;
            // Placed once from the 530 by 349 size set in InitializeComponent: 279 from the top,
            // 212 from the left, 106 by 34; IndSpec_Resize doesn't move it.
            btnReturn.Top = 8 * Height / 10;
            btnReturn.Left = Width / 2 - Width / 10;
            btnReturn.Height = Height / 10;
            btnReturn.Width = Width / 5;
            btnReturn.Text = "RETURN";
            btnReturn.ForeColor = Color.Yellow;
            btnReturn.BackColor = Color.Black;
            btnReturn.FlatStyle = FlatStyle.Standard;
            btnReturn.FlatAppearance.BorderColor = Color.Yellow;
            btnReturn.Click += new EventHandler(btnReturn_Click);
        }

        void btnReturn_Click(object sender, EventArgs e)
        {
            // Reports -1 (the main menu), while the menu's RETURN button reports 14.
            OnReturn(new ReturnEventArgs(-1));
        }

        /// <summary>
        /// Zero size with Dock None takes the control out of its parent's layout until Restore
        /// docks it to fill again.
        /// </summary>
        public void Hibernate()
        {
            LtePortal.Detach(new LteDataHandler(NewLteData));
            Dock = DockStyle.None;
            Width = 0;
            Height = 0;
            Visible = false;
            Enabled = false;
        }
        public void Restore()
        {
            LtePortal.SetMode(DorvoNia.LTE_SINGLE_MODE, DorvoNia.LSM_INDSPEC); //restore the LTE mode
            // Cleared before attaching so the first loaded frame after Restore writes the title
            // for the current cell.
            HeaderLoaded = false;
            LtePortal.Attach(new LteDataHandler(NewLteData));
            Dock = DockStyle.Fill;
            Visible = true;
            Enabled = true;
        }

        protected virtual void OnReturn(ReturnEventArgs e)
        {
            // No null check, so an owner must subscribe to Return before either button can be
            // pressed.
            Return(this, e);
        }

        void NewLteData(object sender,LteData ld)
        {
            try
            {
                if (ld.SpectrumLoaded == true)
                {
                    // Only 64 bins are read, and this replaces the 0 to 1023 x range set in
                    // IndSpec_Load.
                    int denom = 64;
                    spec.SetDataRangeX(0, (uint)(denom));

                    // Skipped when SpecTotal is zero, which keeps the ratio from dividing by zero;
                    // the Grid then keeps its last spectrum.
                    if (ld.SpecTotal > 0)
                    {
                        for (uint i = 0; i < denom; i++)
                        {
                            // An empty bin is set to -60, the bottom of the Grid's y range, since
                            // Log10 of zero is negative infinity; any other bin is its share of
                            // the total in dB, so 1 of 1000 gives -30.
                            if (ld.Spec[i] == 0)
                                sp[i] = -60.0;
                            else
                                sp[i] = 10.0 * Math.Log10((double)ld.Spec[i] / (double)ld.SpecTotal);

                            // Adding 32 modulo 64 swaps the halves, so bins 0 to 31 plot at 32 to
                            // 63 and bins 32 to 63 at 0 to 31, putting bin 0 in the middle of the
                            // -5.6 to 5.6 legend. The cast to int truncates toward zero, so -30.7
                            // plots as -30.
                            spec.SetPoint(0, (uint)((i + denom / 2) % denom), 0, (int)sp[i]); //get and grid the point
                        }
                        // Called once after all 64 points are set.
                        spec.Display(); //display the spectrum
                    }

                    //title Spec legend
                    if (HeaderLoaded == false)
                    {
                        // Set from the first loaded frame after Restore, which clears HeaderLoaded,
                        // so each cell opened gets its own title.
                        spec.TopLegendStr = "Spectrum for " + ld.CurrentFrequency + "MHz and ID#" + ld.ID;
                        HeaderLoaded = true;
                    }


                }

            }
            catch (Exception e)
            {
                // Any failure while reading or plotting a frame is shown in a message box and that
                // frame is dropped.
                MessageBox.Show(e.Message);
            }



        }

        private bool HeaderLoaded = false;
        private void IndSpec_Load(object sender, EventArgs e)
        {
            PageText[0, 0] = "";
            PageText[0, 1] = "";
            PageText[0, 2] = "";
            PageText[0, 3] = "";
            PageText[0, 4] = "RETURN";
            

            // AddButtons(5) must come before LoadButtons, since UpdateButton indexes the existing
            // buttons 0 to 4; Return is wired only after page 0 is loaded.
            bm = new ButtonMenu(this);
            bm.Left = 86 * this.Width / 100;
            bm.Top = 10;
            bm.Width = 13 * this.Width / 100;
            bm.Height = this.Height - 20;
            bm.AddButtons(5);
            bm.BorderColor = Color.Aqua;
            bm.ForeColor = Color.White;
            bm.DrawColor = Color.White;
            LoadButtons(0);
            bm.Return += new ReturnEventHandler(bm_Return);

            //Initialize the spectrum pedestal
            spec = new Grid(this);
            spec.Left = 5;
            spec.Top = 5;
            spec.Width = this.Width - 10;
            spec.Height = this.Height / 4 - 10;
            spec.Visible = true;
            spec.Enabled = true;
            spec.TopLegendStr = "Spectrum";
            spec.BottomLegendStr = "Frequency (MHz)";
            spec.LeftLegendStr = "dB";
            // These x settings last only until the first loaded spectrum, when NewLteData sets 0
            // to 64; the y range 0 to -60 matches the floor used for empty bins.
            spec.SetDataRangeX(0, 1023);
            spec.SetLegendRangeX(-5.6, 5.6);
            spec.SetDataRangeY(0, -60);
            spec.DrawColor = Color.Aqua;
            spec.LegendColor = Color.White;

            spec.DrawXLegend = true;
        }
        
        void bm_Return(object sender, ReturnEventArgs e)
        {
            ProcessButtonPress(e.Mode);
        }

        private void ProcessButtonPress(int index)
        {
            // On page 0 the code is just the button index, so button 4, captioned RETURN, reaches
            // case 4.
            int button = CurrentPage * 100 + index;
            switch (button)
            {
                case 4: //Return
                    OnReturn(new ReturnEventArgs(14));
                    break;
                case 0:
                    break;
            }
        }
        
        //Load a selected page into the button menu
        private void LoadButtons(int page)
        {
            for (int i = 0; i <= 4; i++)
            {
                // Copies row page of PageText onto buttons 0 to 4, then records the page for
                // ProcessButtonPress.
                bm.UpdateButton(i, PageText[page, i]);
            }
            CurrentPage = page;
        }

        //Draw the border around the control area
        private void IndSpec_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            using (Pen p = new Pen(Color.Aquamarine, 5))
                Toolbox.DrawRoundRect(g, p, 20, 20, Width - 40, Height - 40, 20);
        }

        private void IndSpec_Resize(object sender, EventArgs e)
        {
            // spec is created after bm in IndSpec_Load, so a non-null spec also means bm exists;
            // resizes before Load are ignored.
            if (spec == null) return;
            spec.Left = 30;
            spec.Top = 30;
            // The plot ends at 83 percent of the width, where the menu begins; at 530 by 349 the
            // plot is 409 wide and the menu starts at x 439, 79 wide and 289 high.
            spec.Width = (83 * this.Width / 100) - 30;
            spec.Height = this.Height - 60;

            bm.Left = 83 * this.Width / 100;
            bm.Top = 30;
            bm.Width = 15 * this.Width / 100;
            bm.Height = this.Height - 60;
        }

    }
}
