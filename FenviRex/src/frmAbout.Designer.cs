namespace FenviRex {
    partial class frmAbout {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose( bool disposing ) {
            if ( disposing && ( components != null ) ) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        private void InitializeComponent() {
            this.lblProduct = new System.Windows.Forms.Label();
            this.lblVersion = new System.Windows.Forms.Label();
            this.lblRuntime = new System.Windows.Forms.Label();
            this.lblDescription = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblProduct
            // 
            this.lblProduct.Font = new System.Drawing.Font( "Tahoma", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
            this.lblProduct.Location = new System.Drawing.Point( 12, 12 );
            this.lblProduct.Name = "lblProduct";
            this.lblProduct.Size = new System.Drawing.Size( 296, 26 );
            this.lblProduct.TabIndex = 0;
            this.lblProduct.Text = "fenviRex";
            // 
            // lblVersion
            // 
            this.lblVersion.Location = new System.Drawing.Point( 14, 42 );
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size( 294, 14 );
            this.lblVersion.TabIndex = 1;
            this.lblVersion.Text = "Version";
            // 
            // lblRuntime
            // 
            this.lblRuntime.Location = new System.Drawing.Point( 14, 60 );
            this.lblRuntime.Name = "lblRuntime";
            this.lblRuntime.Size = new System.Drawing.Size( 294, 14 );
            this.lblRuntime.TabIndex = 2;
            this.lblRuntime.Text = ".NET CLR";
            // 
            // lblDescription
            // 
            this.lblDescription.Location = new System.Drawing.Point( 14, 84 );
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size( 294, 30 );
            this.lblDescription.TabIndex = 3;
            this.lblDescription.Text = "ACARS flight recorder for the fenviRex virtual airline network.";
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point( 233, 120 );
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size( 75, 23 );
            this.btnOK.TabIndex = 4;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler( this.btnOK_Click );
            // 
            // frmAbout
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF( 96F, 96F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.btnOK;
            this.ClientSize = new System.Drawing.Size( 320, 155 );
            this.Controls.Add( this.btnOK );
            this.Controls.Add( this.lblDescription );
            this.Controls.Add( this.lblRuntime );
            this.Controls.Add( this.lblVersion );
            this.Controls.Add( this.lblProduct );
            this.Font = new System.Drawing.Font( "Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmAbout";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "About fenviRex";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler( this.frmAbout_FormClosing );
            this.Load += new System.EventHandler( this.frmAbout_Load );
            this.ResumeLayout( false );
        }

        #endregion

        private System.Windows.Forms.Label lblProduct;
        private System.Windows.Forms.Label lblVersion;
        private System.Windows.Forms.Label lblRuntime;
        private System.Windows.Forms.Label lblDescription;
        private System.Windows.Forms.Button btnOK;
    }
}
