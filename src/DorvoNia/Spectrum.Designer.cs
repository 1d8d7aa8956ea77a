namespace DorvoNia
{
    partial class Spectrum
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lbSpectrumInfo1 = new System.Windows.Forms.ListBox();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.lbSpectrumInfo2 = new System.Windows.Forms.ListBox();
            this.TriggerTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // lbSpectrumInfo1
            // 
            this.lbSpectrumInfo1.BackColor = System.Drawing.Color.Black;
            this.lbSpectrumInfo1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lbSpectrumInfo1.Font = new System.Drawing.Font("Courier New", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbSpectrumInfo1.ForeColor = System.Drawing.Color.Yellow;
            this.lbSpectrumInfo1.FormattingEnabled = true;
            this.lbSpectrumInfo1.ItemHeight = 23;
            this.lbSpectrumInfo1.Items.AddRange(new object[] {
            ""});
            this.lbSpectrumInfo1.Location = new System.Drawing.Point(43, 361);
            this.lbSpectrumInfo1.Name = "lbSpectrumInfo1";
            this.lbSpectrumInfo1.Size = new System.Drawing.Size(218, 69);
            this.lbSpectrumInfo1.TabIndex = 0;
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // lbSpectrumInfo2
            // 
            this.lbSpectrumInfo2.BackColor = System.Drawing.Color.Black;
            this.lbSpectrumInfo2.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lbSpectrumInfo2.Font = new System.Drawing.Font("Courier New", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbSpectrumInfo2.ForeColor = System.Drawing.Color.Yellow;
            this.lbSpectrumInfo2.FormattingEnabled = true;
            this.lbSpectrumInfo2.ItemHeight = 23;
            this.lbSpectrumInfo2.Items.AddRange(new object[] {
            ""});
            this.lbSpectrumInfo2.Location = new System.Drawing.Point(267, 361);
            this.lbSpectrumInfo2.Name = "lbSpectrumInfo2";
            this.lbSpectrumInfo2.Size = new System.Drawing.Size(218, 69);
            this.lbSpectrumInfo2.TabIndex = 1;
            // 
            // TriggerTimer
            // 
            this.TriggerTimer.Interval = 250;
            this.TriggerTimer.Tick += new System.EventHandler(this.TriggerTimer_Tick);
            // 
            // Spectrum
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.Controls.Add(this.lbSpectrumInfo2);
            this.Controls.Add(this.lbSpectrumInfo1);
            this.ForeColor = System.Drawing.Color.Black;
            this.Name = "Spectrum";
            this.Size = new System.Drawing.Size(843, 494);
            this.Load += new System.EventHandler(this.Spectrum_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.Spectrum_Paint);
            this.Resize += new System.EventHandler(this.Spectrum_Resize);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ListBox lbSpectrumInfo1;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.ListBox lbSpectrumInfo2;
        private System.Windows.Forms.Timer TriggerTimer;


    }
}
