namespace DorvoNia
{
    partial class Gps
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
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.lbData = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // lbData
            // 
            this.lbData.BackColor = System.Drawing.Color.Black;
            this.lbData.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lbData.Font = new System.Drawing.Font("Courier New", 21.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbData.ForeColor = System.Drawing.Color.Yellow;
            this.lbData.FormattingEnabled = true;
            this.lbData.ItemHeight = 33;
            this.lbData.Location = new System.Drawing.Point(76, 165);
            this.lbData.Name = "lbData";
            this.lbData.Size = new System.Drawing.Size(687, 363);
            this.lbData.TabIndex = 0;
            this.lbData.Resize += new System.EventHandler(this.lbData_Resize);
            // 
            // Gps
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.Controls.Add(this.lbData);
            this.Name = "Gps";
            this.Size = new System.Drawing.Size(813, 589);
            this.Load += new System.EventHandler(this.Gps_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.Gps_Paint);
            this.Resize += new System.EventHandler(this.Gps_Resize);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.ListBox lbData;
    }
}
