namespace DorvoNia
{
    partial class Main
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Main));
            this.pHeader = new System.Windows.Forms.Panel();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.pScreen = new System.Windows.Forms.Panel();
            this.pStatus = new System.Windows.Forms.Panel();
            this.PowerCheckTimer = new System.Windows.Forms.Timer(this.components);
            this.StatusTimer = new System.Windows.Forms.Timer(this.components);
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.WatchDogTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // pHeader
            // 
            this.pHeader.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(64)))), ((int)(((byte)(0)))));
            this.pHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.pHeader.Location = new System.Drawing.Point(0, 0);
            this.pHeader.Name = "pHeader";
            this.pHeader.Size = new System.Drawing.Size(845, 44);
            this.pHeader.TabIndex = 0;
            this.pHeader.Paint += new System.Windows.Forms.PaintEventHandler(this.panel1_Paint);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "SpectrumCompact.bmp");
            this.imageList1.Images.SetKeyName(1, "LteCompact.bmp");
            this.imageList1.Images.SetKeyName(2, "GpsCompact.bmp");
            this.imageList1.Images.SetKeyName(3, "DataLogsCompact.bmp");
            this.imageList1.Images.SetKeyName(4, "DataProcessCompact.bmp");
            this.imageList1.Images.SetKeyName(5, "InfoCompact.bmp");
            this.imageList1.Images.SetKeyName(6, "ExitCompact.bmp");
            this.imageList1.Images.SetKeyName(7, "QuestionCompact.bmp");
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // pScreen
            // 
            this.pScreen.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(64)))), ((int)(((byte)(0)))));
            this.pScreen.Location = new System.Drawing.Point(0, 50);
            this.pScreen.Name = "pScreen";
            this.pScreen.Size = new System.Drawing.Size(845, 464);
            this.pScreen.TabIndex = 5;
            // 
            // pStatus
            // 
            this.pStatus.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(64)))), ((int)(((byte)(0)))));
            this.pStatus.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pStatus.ForeColor = System.Drawing.Color.White;
            this.pStatus.Location = new System.Drawing.Point(0, 520);
            this.pStatus.Name = "pStatus";
            this.pStatus.Size = new System.Drawing.Size(845, 44);
            this.pStatus.TabIndex = 1;
            this.pStatus.Paint += new System.Windows.Forms.PaintEventHandler(this.pStatus_Paint);
            // 
            // PowerCheckTimer
            // 
            this.PowerCheckTimer.Interval = 5000;
            this.PowerCheckTimer.Tick += new System.EventHandler(this.PowerCheckTimer_Tick);
            // 
            // StatusTimer
            // 
            this.StatusTimer.Interval = 1000;
            this.StatusTimer.Tick += new System.EventHandler(this.StatusTimer_Tick);
            // 
            // WatchDogTimer
            // 
            this.WatchDogTimer.Interval = 1000;
            this.WatchDogTimer.Tick += new System.EventHandler(this.WatchDogTimer_Tick);
            // 
            // Main
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(224)))), ((int)(((byte)(192)))));
            this.ClientSize = new System.Drawing.Size(845, 564);
            this.Controls.Add(this.pStatus);
            this.Controls.Add(this.pScreen);
            this.Controls.Add(this.pHeader);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Main";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "MidaVex LTE Analyzer";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.Main_Load);
            this.Resize += new System.EventHandler(this.Main_Resize);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Main_KeyDown);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel pHeader;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Panel pScreen;
        private System.Windows.Forms.Timer PowerCheckTimer;
        private System.Windows.Forms.Panel pStatus;
        private System.Windows.Forms.Timer StatusTimer;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.Timer WatchDogTimer;
    }
}
