namespace DorvoNia
{
    partial class PpLteFields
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
        private void InitializeComponent() {
            this.Title = new System.Windows.Forms.Label();
            this.Frequency = new System.Windows.Forms.CheckBox();
            this.Rssi = new System.Windows.Forms.CheckBox();
            this.Group = new System.Windows.Forms.CheckBox();
            this.Sector = new System.Windows.Forms.CheckBox();
            this.BaseId = new System.Windows.Forms.CheckBox();
            this.Multipath = new System.Windows.Forms.RadioButton();
            this.Spectrum = new System.Windows.Forms.RadioButton();
            this.Basic = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // Title
            // 
            this.Title.Font = new System.Drawing.Font("Microsoft Sans Serif", 21.75F, System.Drawing.FontStyle.Italic | System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Title.ForeColor = System.Drawing.Color.Lime;
            this.Title.Location = new System.Drawing.Point(168, 32);
            this.Title.Name = "Title";
            this.Title.Size = new System.Drawing.Size(669, 37);
            this.Title.TabIndex = 1;
            this.Title.Text = "                           LTE Field Selection";
            this.Title.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.Title.Resize += new System.EventHandler(this.Title_Resize);
            // 
            // Frequency
            // 
            this.Frequency.Appearance = System.Windows.Forms.Appearance.Button;
            this.Frequency.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.Frequency.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(64)))), ((int)(((byte)(0)))));
            this.Frequency.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(64)))), ((int)(((byte)(0)))));
            this.Frequency.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.Frequency.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Frequency.ForeColor = System.Drawing.Color.Lime;
            this.Frequency.Location = new System.Drawing.Point(40, 157);
            this.Frequency.Name = "Frequency";
            this.Frequency.Size = new System.Drawing.Size(188, 71);
            this.Frequency.TabIndex = 24;
            this.Frequency.Text = "Frequency";
            this.Frequency.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.Frequency.UseVisualStyleBackColor = true;
            this.Frequency.Resize += new System.EventHandler(this.Control_Resize);
            // 
            // Rssi
            // 
            this.Rssi.Appearance = System.Windows.Forms.Appearance.Button;
            this.Rssi.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.Rssi.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(64)))), ((int)(((byte)(0)))));
            this.Rssi.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(64)))), ((int)(((byte)(0)))));
            this.Rssi.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.Rssi.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Rssi.ForeColor = System.Drawing.Color.Lime;
            this.Rssi.Location = new System.Drawing.Point(40, 405);
            this.Rssi.Name = "Rssi";
            this.Rssi.Size = new System.Drawing.Size(188, 83);
            this.Rssi.TabIndex = 23;
            this.Rssi.Text = "Total RSSI (dBm)";
            this.Rssi.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.Rssi.UseVisualStyleBackColor = true;
            this.Rssi.Resize += new System.EventHandler(this.Control_Resize);
            // 
            // Group
            // 
            this.Group.Appearance = System.Windows.Forms.Appearance.Button;
            this.Group.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.Group.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(64)))), ((int)(((byte)(0)))));
            this.Group.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(64)))), ((int)(((byte)(0)))));
            this.Group.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.Group.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Group.ForeColor = System.Drawing.Color.Lime;
            this.Group.Location = new System.Drawing.Point(243, 262);
            this.Group.Name = "Group";
            this.Group.Size = new System.Drawing.Size(176, 83);
            this.Group.TabIndex = 25;
            this.Group.Text = "Group";
            this.Group.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.Group.UseVisualStyleBackColor = true;
            this.Group.Resize += new System.EventHandler(this.Control_Resize);
            // 
            // Sector
            // 
            this.Sector.Appearance = System.Windows.Forms.Appearance.Button;
            this.Sector.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.Sector.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(64)))), ((int)(((byte)(0)))));
            this.Sector.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(64)))), ((int)(((byte)(0)))));
            this.Sector.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.Sector.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Sector.ForeColor = System.Drawing.Color.Lime;
            this.Sector.Location = new System.Drawing.Point(40, 265);
            this.Sector.Name = "Sector";
            this.Sector.Size = new System.Drawing.Size(176, 76);
            this.Sector.TabIndex = 26;
            this.Sector.Text = "Sector";
            this.Sector.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.Sector.UseVisualStyleBackColor = true;
            this.Sector.Resize += new System.EventHandler(this.Control_Resize);
            // 
            // BaseId
            // 
            this.BaseId.Appearance = System.Windows.Forms.Appearance.Button;
            this.BaseId.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.BaseId.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(64)))), ((int)(((byte)(0)))));
            this.BaseId.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(64)))), ((int)(((byte)(0)))));
            this.BaseId.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.BaseId.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.BaseId.ForeColor = System.Drawing.Color.Lime;
            this.BaseId.Location = new System.Drawing.Point(243, 157);
            this.BaseId.Name = "BaseId";
            this.BaseId.Size = new System.Drawing.Size(176, 71);
            this.BaseId.TabIndex = 27;
            this.BaseId.Text = "Base ID";
            this.BaseId.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.BaseId.UseVisualStyleBackColor = true;
            this.BaseId.Resize += new System.EventHandler(this.Control_Resize);
            // 
            // Multipath
            // 
            this.Multipath.Appearance = System.Windows.Forms.Appearance.Button;
            this.Multipath.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.Multipath.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(64)))), ((int)(((byte)(0)))));
            this.Multipath.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(64)))), ((int)(((byte)(0)))));
            this.Multipath.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.Multipath.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Multipath.ForeColor = System.Drawing.Color.Lime;
            this.Multipath.Location = new System.Drawing.Point(765, 265);
            this.Multipath.Name = "Multipath";
            this.Multipath.Size = new System.Drawing.Size(194, 142);
            this.Multipath.TabIndex = 29;
            this.Multipath.Text = "MULTIPATH";
            this.Multipath.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.Multipath.UseVisualStyleBackColor = true;
            this.Multipath.Resize += new System.EventHandler(this.Control_Resize);
            // 
            // Spectrum
            // 
            this.Spectrum.Appearance = System.Windows.Forms.Appearance.Button;
            this.Spectrum.Checked = true;
            this.Spectrum.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.Spectrum.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(64)))), ((int)(((byte)(0)))));
            this.Spectrum.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(64)))), ((int)(((byte)(0)))));
            this.Spectrum.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.Spectrum.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Spectrum.ForeColor = System.Drawing.Color.Lime;
            this.Spectrum.Location = new System.Drawing.Point(765, 423);
            this.Spectrum.Name = "Spectrum";
            this.Spectrum.Size = new System.Drawing.Size(194, 137);
            this.Spectrum.TabIndex = 28;
            this.Spectrum.TabStop = true;
            this.Spectrum.Text = "SPECTRUM";
            this.Spectrum.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.Spectrum.UseVisualStyleBackColor = true;
            this.Spectrum.Resize += new System.EventHandler(this.Control_Resize);
            // 
            // Basic
            // 
            this.Basic.Appearance = System.Windows.Forms.Appearance.Button;
            this.Basic.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.Basic.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(64)))), ((int)(((byte)(0)))));
            this.Basic.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(64)))), ((int)(((byte)(0)))));
            this.Basic.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.Basic.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Basic.ForeColor = System.Drawing.Color.Lime;
            this.Basic.Location = new System.Drawing.Point(765, 103);
            this.Basic.Name = "Basic";
            this.Basic.Size = new System.Drawing.Size(194, 142);
            this.Basic.TabIndex = 30;
            this.Basic.Text = "BASIC";
            this.Basic.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.Basic.UseVisualStyleBackColor = true;
            this.Basic.Resize += new System.EventHandler(this.Control_Resize);
            // 
            // PpLteFields
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.Controls.Add(this.Basic);
            this.Controls.Add(this.Multipath);
            this.Controls.Add(this.Spectrum);
            this.Controls.Add(this.BaseId);
            this.Controls.Add(this.Sector);
            this.Controls.Add(this.Group);
            this.Controls.Add(this.Frequency);
            this.Controls.Add(this.Rssi);
            this.Controls.Add(this.Title);
            this.Name = "PpLteFields";
            this.Size = new System.Drawing.Size(1002, 600);
            this.Load += new System.EventHandler(this.Fields_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.Fields_Paint);
            this.Resize += new System.EventHandler(this.Fields_Resize);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label Title;
        private System.Windows.Forms.CheckBox Frequency;
        private System.Windows.Forms.CheckBox Rssi;
        private System.Windows.Forms.CheckBox Group;
        private System.Windows.Forms.CheckBox Sector;
        private System.Windows.Forms.CheckBox BaseId;
        private System.Windows.Forms.RadioButton Multipath;
        private System.Windows.Forms.RadioButton Spectrum;
        private System.Windows.Forms.RadioButton Basic;


    }
}
