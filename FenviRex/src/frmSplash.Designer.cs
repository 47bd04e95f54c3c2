namespace FenviRex {
    partial class frmSplash {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose( bool disposing ) {
            if ( disposing && ( components != null ) ) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        private void InitializeComponent() {
            this.lblTitle = new System.Windows.Forms.Label();
            this.lblVersion = new System.Windows.Forms.Label();
            this.lblProgress = new System.Windows.Forms.Label();
            this.pbDownload = new System.Windows.Forms.ProgressBar();
            this.lblCancel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.Font = new System.Drawing.Font( "Tahoma", 24F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
            this.lblTitle.ForeColor = System.Drawing.Color.Navy;
            this.lblTitle.Location = new System.Drawing.Point( 12, 24 );
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size( 376, 48 );
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "fenviRex";
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblVersion
            // 
            this.lblVersion.Location = new System.Drawing.Point( 12, 76 );
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size( 376, 16 );
            this.lblVersion.TabIndex = 1;
            this.lblVersion.Text = "Version";
            this.lblVersion.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblProgress
            // 
            this.lblProgress.Location = new System.Drawing.Point( 12, 120 );
            this.lblProgress.Name = "lblProgress";
            this.lblProgress.Size = new System.Drawing.Size( 376, 16 );
            this.lblProgress.TabIndex = 2;
            this.lblProgress.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pbDownload
            // 
            this.pbDownload.Location = new System.Drawing.Point( 40, 144 );
            this.pbDownload.Name = "pbDownload";
            this.pbDownload.Size = new System.Drawing.Size( 320, 14 );
            this.pbDownload.TabIndex = 3;
            this.pbDownload.Visible = false;
            // 
            // lblCancel
            // 
            this.lblCancel.ForeColor = System.Drawing.Color.DimGray;
            this.lblCancel.Location = new System.Drawing.Point( 12, 162 );
            this.lblCancel.Name = "lblCancel";
            this.lblCancel.Size = new System.Drawing.Size( 376, 14 );
            this.lblCancel.TabIndex = 4;
            this.lblCancel.Text = "Click to cancel the download";
            this.lblCancel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblCancel.Visible = false;
            // 
            // frmSplash
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 96F, 96F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size( 400, 190 );
            this.ControlBox = false;
            this.Controls.Add( this.lblCancel );
            this.Controls.Add( this.pbDownload );
            this.Controls.Add( this.lblProgress );
            this.Controls.Add( this.lblVersion );
            this.Controls.Add( this.lblTitle );
            this.Cursor = System.Windows.Forms.Cursors.AppStarting;
            this.Font = new System.Drawing.Font( "Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSplash";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "fenviRex";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler( this.frmSplash_FormClosing );
            this.MouseClick += new System.Windows.Forms.MouseEventHandler( this.splash_MouseClick );
            this.ResumeLayout( false );
        }

        #endregion

        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.Label lblVersion;
        private System.Windows.Forms.Label lblProgress;
        private System.Windows.Forms.ProgressBar pbDownload;
        private System.Windows.Forms.Label lblCancel;
    }
}
