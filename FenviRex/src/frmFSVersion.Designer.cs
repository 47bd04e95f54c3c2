namespace FenviRex
{
    public partial class frmFSVersion
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.PictureBox imgFSX;
        private System.Windows.Forms.PictureBox imgFS9;
        private System.Windows.Forms.Label lblFSX;
        private System.Windows.Forms.Label lblFS9;
        private System.Windows.Forms.Label lblFSXPath;
        private System.Windows.Forms.Label lblFS9Path;
        private System.Windows.Forms.RadioButton rbFSX;
        private System.Windows.Forms.RadioButton rbFS9;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.PictureBox imgXP10;
        private System.Windows.Forms.Label lblXP10;
        private System.Windows.Forms.Label lblXP10Path;
        private System.Windows.Forms.RadioButton rbXP10;
        private System.Windows.Forms.PictureBox imgP3D;
        private System.Windows.Forms.Label lblP3D;
        private System.Windows.Forms.Label lblP3DPath;
        private System.Windows.Forms.RadioButton rbP3D;
        private System.Windows.Forms.CheckBox chkRemoteSim;
        private System.Windows.Forms.RadioButton rbXP11;
        private System.Windows.Forms.Label lblXP11Path;
        private System.Windows.Forms.Label lblXP11;
        private System.Windows.Forms.PictureBox imgXP11;
        private System.Windows.Forms.RadioButton rbP3Dv4;
        private System.Windows.Forms.Label lblP3Dv4Path;
        private System.Windows.Forms.Label lblP3Dv4;
        private System.Windows.Forms.PictureBox imgP3Dv4;
        private System.Windows.Forms.Label lblFS2020;
        private System.Windows.Forms.PictureBox imgFS2020;
        private System.Windows.Forms.Label lblFS2020Path;
        private System.Windows.Forms.RadioButton rbMSFS;

        private void InitializeComponent()
        {
            this.imgFSX = new System.Windows.Forms.PictureBox();
            this.imgFS9 = new System.Windows.Forms.PictureBox();
            this.lblFSX = new System.Windows.Forms.Label();
            this.lblFS9 = new System.Windows.Forms.Label();
            this.lblFSXPath = new System.Windows.Forms.Label();
            this.lblFS9Path = new System.Windows.Forms.Label();
            this.rbFSX = new System.Windows.Forms.RadioButton();
            this.rbFS9 = new System.Windows.Forms.RadioButton();
            this.btnOK = new System.Windows.Forms.Button();
            this.imgXP10 = new System.Windows.Forms.PictureBox();
            this.lblXP10 = new System.Windows.Forms.Label();
            this.lblXP10Path = new System.Windows.Forms.Label();
            this.rbXP10 = new System.Windows.Forms.RadioButton();
            this.imgP3D = new System.Windows.Forms.PictureBox();
            this.lblP3D = new System.Windows.Forms.Label();
            this.lblP3DPath = new System.Windows.Forms.Label();
            this.rbP3D = new System.Windows.Forms.RadioButton();
            this.chkRemoteSim = new System.Windows.Forms.CheckBox();
            this.rbXP11 = new System.Windows.Forms.RadioButton();
            this.lblXP11Path = new System.Windows.Forms.Label();
            this.lblXP11 = new System.Windows.Forms.Label();
            this.imgXP11 = new System.Windows.Forms.PictureBox();
            this.rbP3Dv4 = new System.Windows.Forms.RadioButton();
            this.lblP3Dv4Path = new System.Windows.Forms.Label();
            this.lblP3Dv4 = new System.Windows.Forms.Label();
            this.imgP3Dv4 = new System.Windows.Forms.PictureBox();
            this.lblFS2020 = new System.Windows.Forms.Label();
            this.imgFS2020 = new System.Windows.Forms.PictureBox();
            this.lblFS2020Path = new System.Windows.Forms.Label();
            this.rbMSFS = new System.Windows.Forms.RadioButton();
            var lblCaption = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.imgFSX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgFS9)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgXP10)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgP3D)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgXP11)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgP3Dv4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgFS2020)).BeginInit();
            this.SuspendLayout();
            //
            // lblCaption
            //
            lblCaption.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            lblCaption.AutoEllipsis = true;
            lblCaption.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            lblCaption.Location = new System.Drawing.Point(10, 11);
            lblCaption.Name = "lblCaption";
            lblCaption.Size = new System.Drawing.Size(493, 33);
            lblCaption.TabIndex = 0;
            lblCaption.Text = "You appear to have multiple fight simulators installed on this computer, and none have been started. Which flight simulator do you wish to use?";
            //
            // imgFSX
            //
            this.imgFSX.InitialImage = this.imgFSX.Image;
            this.imgFSX.Location = new System.Drawing.Point(12, 177);
            this.imgFSX.Name = "imgFSX";
            this.imgFSX.Size = new System.Drawing.Size(44, 50);
            this.imgFSX.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.imgFSX.TabIndex = 1;
            this.imgFSX.TabStop = false;
            //
            // imgFS9
            //
            this.imgFS9.InitialImage = this.imgFS9.Image;
            this.imgFS9.Location = new System.Drawing.Point(12, 307);
            this.imgFS9.Name = "imgFS9";
            this.imgFS9.Size = new System.Drawing.Size(44, 50);
            this.imgFS9.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.imgFS9.TabIndex = 2;
            this.imgFS9.TabStop = false;
            //
            // lblFSX
            //
            this.lblFSX.Location = new System.Drawing.Point(61, 179);
            this.lblFSX.Name = "lblFSX";
            this.lblFSX.Size = new System.Drawing.Size(395, 18);
            this.lblFSX.TabIndex = 0;
            this.lblFSX.Text = "Microsoft Flight Simulator X has been detected in the following directory:";
            //
            // lblFS9
            //
            this.lblFS9.Location = new System.Drawing.Point(61, 309);
            this.lblFS9.Name = "lblFS9";
            this.lblFS9.Size = new System.Drawing.Size(395, 14);
            this.lblFS9.TabIndex = 0;
            this.lblFS9.Text = "Microsoft Flight Simulator 2004 has been detected in the following directory:";
            //
            // lblFSXPath
            //
            this.lblFSXPath.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFSXPath.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.lblFSXPath.Location = new System.Drawing.Point(63, 194);
            this.lblFSXPath.Name = "lblFSXPath";
            this.lblFSXPath.Size = new System.Drawing.Size(393, 17);
            this.lblFSXPath.TabIndex = 0;
            this.lblFSXPath.Text = "E:\\Program Files\\Microsoft Flight Simulator X";
            //
            // lblFS9Path
            //
            this.lblFS9Path.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFS9Path.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.lblFS9Path.Location = new System.Drawing.Point(64, 324);
            this.lblFS9Path.Name = "lblFS9Path";
            this.lblFS9Path.Size = new System.Drawing.Size(393, 17);
            this.lblFS9Path.TabIndex = 0;
            this.lblFS9Path.Text = "C:\\Program Files\\Flight Simulator 9";
            //
            // rbFSX
            //
            this.rbFSX.AutoSize = true;
            this.rbFSX.Location = new System.Drawing.Point(66, 210);
            this.rbFSX.Name = "rbFSX";
            this.rbFSX.Size = new System.Drawing.Size(175, 17);
            this.rbFSX.TabIndex = 1;
            this.rbFSX.TabStop = true;
            this.rbFSX.Text = "Use Microsoft Flight Simulator X";
            this.rbFSX.UseVisualStyleBackColor = true;
            this.rbFSX.CheckedChanged += new System.EventHandler(this.rbSim_CheckedChanged);
            //
            // rbFS9
            //
            this.rbFS9.AutoSize = true;
            this.rbFS9.Location = new System.Drawing.Point(66, 340);
            this.rbFS9.Name = "rbFS9";
            this.rbFS9.Size = new System.Drawing.Size(193, 17);
            this.rbFS9.TabIndex = 2;
            this.rbFS9.TabStop = true;
            this.rbFS9.Text = "Use Microsoft Flight Simulator 2004";
            this.rbFS9.UseVisualStyleBackColor = true;
            this.rbFS9.CheckedChanged += new System.EventHandler(this.rbSim_CheckedChanged);
            //
            // btnOK
            //
            this.btnOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnOK.Location = new System.Drawing.Point(422, 497);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(72, 24);
            this.btnOK.TabIndex = 5;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            //
            // imgXP10
            //
            this.imgXP10.InitialImage = this.imgXP10.Image;
            this.imgXP10.Location = new System.Drawing.Point(12, 372);
            this.imgXP10.Name = "imgXP10";
            this.imgXP10.Size = new System.Drawing.Size(44, 50);
            this.imgXP10.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.imgXP10.TabIndex = 6;
            this.imgXP10.TabStop = false;
            //
            // lblXP10
            //
            this.lblXP10.Location = new System.Drawing.Point(61, 374);
            this.lblXP10.Name = "lblXP10";
            this.lblXP10.Size = new System.Drawing.Size(384, 13);
            this.lblXP10.TabIndex = 0;
            this.lblXP10.Text = "Laminar Research X-Plane 10 has been detected in the following directory:";
            //
            // lblXP10Path
            //
            this.lblXP10Path.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblXP10Path.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.lblXP10Path.Location = new System.Drawing.Point(64, 389);
            this.lblXP10Path.Name = "lblXP10Path";
            this.lblXP10Path.Size = new System.Drawing.Size(393, 17);
            this.lblXP10Path.TabIndex = 0;
            this.lblXP10Path.Text = "C:\\Program Files\\X-Plane 10";
            //
            // rbXP10
            //
            this.rbXP10.AutoSize = true;
            this.rbXP10.Location = new System.Drawing.Point(66, 405);
            this.rbXP10.Name = "rbXP10";
            this.rbXP10.Size = new System.Drawing.Size(185, 17);
            this.rbXP10.TabIndex = 4;
            this.rbXP10.TabStop = true;
            this.rbXP10.Text = "Use Laminar Research X-Plane 10";
            this.rbXP10.UseVisualStyleBackColor = true;
            this.rbXP10.CheckedChanged += new System.EventHandler(this.rbSim_CheckedChanged);
            //
            // imgP3D
            //
            this.imgP3D.InitialImage = this.imgP3D.Image;
            this.imgP3D.Location = new System.Drawing.Point(12, 112);
            this.imgP3D.Name = "imgP3D";
            this.imgP3D.Size = new System.Drawing.Size(44, 50);
            this.imgP3D.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.imgP3D.TabIndex = 7;
            this.imgP3D.TabStop = false;
            //
            // lblP3D
            //
            this.lblP3D.Location = new System.Drawing.Point(61, 114);
            this.lblP3D.Name = "lblP3D";
            this.lblP3D.Size = new System.Drawing.Size(395, 14);
            this.lblP3D.TabIndex = 8;
            this.lblP3D.Text = "Lockheed-Martin Prepar3D has been detected in the following directory:";
            //
            // lblP3DPath
            //
            this.lblP3DPath.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblP3DPath.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.lblP3DPath.Location = new System.Drawing.Point(64, 129);
            this.lblP3DPath.Name = "lblP3DPath";
            this.lblP3DPath.Size = new System.Drawing.Size(393, 17);
            this.lblP3DPath.TabIndex = 9;
            this.lblP3DPath.Text = "E:\\Program Files\\Prepar3D";
            //
            // rbP3D
            //
            this.rbP3D.AutoSize = true;
            this.rbP3D.Location = new System.Drawing.Point(66, 145);
            this.rbP3D.Name = "rbP3D";
            this.rbP3D.Size = new System.Drawing.Size(173, 17);
            this.rbP3D.TabIndex = 10;
            this.rbP3D.TabStop = true;
            this.rbP3D.Text = "Use Lockheed-Martin Prepar3D";
            this.rbP3D.UseVisualStyleBackColor = true;
            this.rbP3D.CheckedChanged += new System.EventHandler(this.rbSim_CheckedChanged);
            //
            // chkRemoteSim
            //
            this.chkRemoteSim.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.chkRemoteSim.AutoSize = true;
            this.chkRemoteSim.Location = new System.Drawing.Point(12, 502);
            this.chkRemoteSim.Name = "chkRemoteSim";
            this.chkRemoteSim.Size = new System.Drawing.Size(203, 17);
            this.chkRemoteSim.TabIndex = 12;
            this.chkRemoteSim.Text = "My Simulator is on a Remote machine";
            this.chkRemoteSim.UseVisualStyleBackColor = true;
            this.chkRemoteSim.CheckedChanged += new System.EventHandler(this.chkRemoteSim_CheckedChanged);
            //
            // rbXP11
            //
            this.rbXP11.AutoSize = true;
            this.rbXP11.Location = new System.Drawing.Point(67, 470);
            this.rbXP11.Name = "rbXP11";
            this.rbXP11.Size = new System.Drawing.Size(185, 17);
            this.rbXP11.TabIndex = 15;
            this.rbXP11.TabStop = true;
            this.rbXP11.Text = "Use Laminar Research X-Plane 11";
            this.rbXP11.UseVisualStyleBackColor = true;
            this.rbXP11.CheckedChanged += new System.EventHandler(this.rbSim_CheckedChanged);
            //
            // lblXP11Path
            //
            this.lblXP11Path.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblXP11Path.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.lblXP11Path.Location = new System.Drawing.Point(65, 452);
            this.lblXP11Path.Name = "lblXP11Path";
            this.lblXP11Path.Size = new System.Drawing.Size(393, 17);
            this.lblXP11Path.TabIndex = 13;
            this.lblXP11Path.Text = "D:\\X-Plane 11";
            //
            // lblXP11
            //
            this.lblXP11.Location = new System.Drawing.Point(64, 437);
            this.lblXP11.Name = "lblXP11";
            this.lblXP11.Size = new System.Drawing.Size(384, 13);
            this.lblXP11.TabIndex = 14;
            this.lblXP11.Text = "Laminar Research X-Plane 11 has been detected in the following directory:";
            //
            // imgXP11
            //
            this.imgXP11.InitialImage = this.imgXP11.Image;
            this.imgXP11.Location = new System.Drawing.Point(13, 437);
            this.imgXP11.Name = "imgXP11";
            this.imgXP11.Size = new System.Drawing.Size(44, 50);
            this.imgXP11.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.imgXP11.TabIndex = 16;
            this.imgXP11.TabStop = false;
            //
            // rbP3Dv4
            //
            this.rbP3Dv4.AutoSize = true;
            this.rbP3Dv4.Location = new System.Drawing.Point(66, 275);
            this.rbP3Dv4.Name = "rbP3Dv4";
            this.rbP3Dv4.Size = new System.Drawing.Size(189, 17);
            this.rbP3Dv4.TabIndex = 20;
            this.rbP3Dv4.TabStop = true;
            this.rbP3Dv4.Text = "Use Lockheed-Martin Prepar3D/64";
            this.rbP3Dv4.UseVisualStyleBackColor = true;
            this.rbP3Dv4.CheckedChanged += new System.EventHandler(this.rbSim_CheckedChanged);
            //
            // lblP3Dv4Path
            //
            this.lblP3Dv4Path.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblP3Dv4Path.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.lblP3Dv4Path.Location = new System.Drawing.Point(64, 259);
            this.lblP3Dv4Path.Name = "lblP3Dv4Path";
            this.lblP3Dv4Path.Size = new System.Drawing.Size(393, 17);
            this.lblP3Dv4Path.TabIndex = 19;
            this.lblP3Dv4Path.Text = "E:\\Program Files\\Prepar3Dv4";
            //
            // lblP3Dv4
            //
            this.lblP3Dv4.Location = new System.Drawing.Point(61, 244);
            this.lblP3Dv4.Name = "lblP3Dv4";
            this.lblP3Dv4.Size = new System.Drawing.Size(395, 14);
            this.lblP3Dv4.TabIndex = 18;
            this.lblP3Dv4.Text = "Lockheed-Martin Prepar3D/64 has been detected in the following directory:";
            //
            // imgP3Dv4
            //
            this.imgP3Dv4.InitialImage = this.imgP3Dv4.Image;
            this.imgP3Dv4.Location = new System.Drawing.Point(12, 242);
            this.imgP3Dv4.Name = "imgP3Dv4";
            this.imgP3Dv4.Size = new System.Drawing.Size(44, 50);
            this.imgP3Dv4.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.imgP3Dv4.TabIndex = 17;
            this.imgP3Dv4.TabStop = false;
            //
            // lblFS2020
            //
            this.lblFS2020.Location = new System.Drawing.Point(61, 49);
            this.lblFS2020.Name = "lblFS2020";
            this.lblFS2020.Size = new System.Drawing.Size(395, 14);
            this.lblFS2020.TabIndex = 21;
            this.lblFS2020.Text = "Microsoft Flight Simulator 2020 has been detected in the following directory:";
            //
            // imgFS2020
            //
            this.imgFS2020.InitialImage = this.imgFS2020.Image;
            this.imgFS2020.Location = new System.Drawing.Point(12, 47);
            this.imgFS2020.Name = "imgFS2020";
            this.imgFS2020.Size = new System.Drawing.Size(44, 50);
            this.imgFS2020.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.imgFS2020.TabIndex = 22;
            this.imgFS2020.TabStop = false;
            //
            // lblFS2020Path
            //
            this.lblFS2020Path.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFS2020Path.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.lblFS2020Path.Location = new System.Drawing.Point(64, 64);
            this.lblFS2020Path.Name = "lblFS2020Path";
            this.lblFS2020Path.Size = new System.Drawing.Size(393, 17);
            this.lblFS2020Path.TabIndex = 23;
            this.lblFS2020Path.Text = "E:\\Program Files\\Microsoft Flight Simulator";
            //
            // rbMSFS
            //
            this.rbMSFS.AutoSize = true;
            this.rbMSFS.Location = new System.Drawing.Point(66, 80);
            this.rbMSFS.Name = "rbMSFS";
            this.rbMSFS.Size = new System.Drawing.Size(193, 17);
            this.rbMSFS.TabIndex = 24;
            this.rbMSFS.TabStop = true;
            this.rbMSFS.Text = "Use Microsoft Flight Simulator 2020";
            this.rbMSFS.UseVisualStyleBackColor = true;
            this.rbMSFS.CheckedChanged += new System.EventHandler(this.rbSim_CheckedChanged);
            //
            // frmFSVersion
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(502, 528);
            this.Controls.Add(this.rbMSFS);
            this.Controls.Add(this.lblFS2020Path);
            this.Controls.Add(this.imgFS2020);
            this.Controls.Add(this.lblFS2020);
            this.Controls.Add(this.rbP3Dv4);
            this.Controls.Add(this.lblP3Dv4Path);
            this.Controls.Add(this.lblP3Dv4);
            this.Controls.Add(this.imgP3Dv4);
            this.Controls.Add(this.rbXP11);
            this.Controls.Add(this.lblXP11Path);
            this.Controls.Add(this.lblXP11);
            this.Controls.Add(this.imgXP11);
            this.Controls.Add(this.chkRemoteSim);
            this.Controls.Add(this.rbP3D);
            this.Controls.Add(this.lblP3DPath);
            this.Controls.Add(this.lblP3D);
            this.Controls.Add(this.imgP3D);
            this.Controls.Add(this.rbXP10);
            this.Controls.Add(this.lblXP10Path);
            this.Controls.Add(this.lblXP10);
            this.Controls.Add(this.imgXP10);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.rbFS9);
            this.Controls.Add(this.rbFSX);
            this.Controls.Add(this.lblFS9Path);
            this.Controls.Add(this.lblFSXPath);
            this.Controls.Add(this.lblFS9);
            this.Controls.Add(this.lblFSX);
            this.Controls.Add(this.imgFS9);
            this.Controls.Add(this.imgFSX);
            this.Controls.Add(lblCaption);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmFSVersion";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select Simulator Version";
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmFSVersion_FormClosing);
            this.Load += new System.EventHandler(this.frmFSVersion_Load);
            ((System.ComponentModel.ISupportInitialize)(this.imgFSX)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgFS9)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgXP10)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgP3D)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgXP11)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgP3Dv4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgFS2020)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
