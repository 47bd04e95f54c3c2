namespace FenviRex {
    partial class frmError {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose( bool disposing ) {
            if ( disposing && ( components != null ) ) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( frmError ) );
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.lblErrorTitle = new System.Windows.Forms.Label();
            this.lblErrorText = new System.Windows.Forms.Label();
            this.txtException = new System.Windows.Forms.TextBox();
            this.pnlLinks = new System.Windows.Forms.Panel();
            this.lnkUpload = new System.Windows.Forms.LinkLabel();
            this.lnkDetails = new System.Windows.Forms.LinkLabel();
            this.lnkCopy = new System.Windows.Forms.LinkLabel();
            this.lblExceptionLabel = new System.Windows.Forms.Label();
            this.pnlDescription = new System.Windows.Forms.Panel();
            this.lstErrors = new System.Windows.Forms.ListView();
            this.errDate = new System.Windows.Forms.ColumnHeader();
            this.errMsg = new System.Windows.Forms.ColumnHeader();
            ( (System.ComponentModel.ISupportInitialize)( this.pictureBox1 ) ).BeginInit();
            this.pnlLinks.SuspendLayout();
            this.pnlDescription.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point( 12, 12 );
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size( 32, 32 );
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // lblErrorTitle
            // 
            this.lblErrorTitle.AutoSize = true;
            this.lblErrorTitle.Location = new System.Drawing.Point( 58, 12 );
            this.lblErrorTitle.Name = "lblErrorTitle";
            this.lblErrorTitle.Size = new System.Drawing.Size( 221, 13 );
            this.lblErrorTitle.TabIndex = 0;
            this.lblErrorTitle.Text = "fenviRex has encountered the following error:";
            // 
            // lblErrorText
            // 
            this.lblErrorText.AutoSize = true;
            this.lblErrorText.Location = new System.Drawing.Point( 58, 31 );
            this.lblErrorText.MaximumSize = new System.Drawing.Size( 310, 0 );
            this.lblErrorText.Name = "lblErrorText";
            this.lblErrorText.Size = new System.Drawing.Size( 56, 13 );
            this.lblErrorText.TabIndex = 1;
            this.lblErrorText.Text = "Error Text";
            // 
            // txtException
            // 
            this.txtException.AcceptsReturn = true;
            this.txtException.Location = new System.Drawing.Point( 3, 258 );
            this.txtException.Multiline = true;
            this.txtException.Name = "txtException";
            this.txtException.ReadOnly = true;
            this.txtException.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtException.Size = new System.Drawing.Size( 410, 186 );
            this.txtException.TabIndex = 3;
            // 
            // pnlLinks
            // 
            this.pnlLinks.BackColor = System.Drawing.Color.Transparent;
            this.pnlLinks.Controls.Add( this.lnkUpload );
            this.pnlLinks.Controls.Add( this.lnkDetails );
            this.pnlLinks.Controls.Add( this.lnkCopy );
            this.pnlLinks.Location = new System.Drawing.Point( 4, 189 );
            this.pnlLinks.Name = "pnlLinks";
            this.pnlLinks.Size = new System.Drawing.Size( 410, 50 );
            this.pnlLinks.TabIndex = 1;
            // 
            // lnkUpload
            // 
            this.lnkUpload.AutoSize = true;
            this.lnkUpload.Location = new System.Drawing.Point( 6, 26 );
            this.lnkUpload.Name = "lnkUpload";
            this.lnkUpload.Size = new System.Drawing.Size( 143, 13 );
            this.lnkUpload.TabIndex = 4;
            this.lnkUpload.TabStop = true;
            this.lnkUpload.Text = "Send error details to fenviRex";
            this.lnkUpload.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler( this.lnkUpload_LinkClicked );
            // 
            // lnkDetails
            // 
            this.lnkDetails.AutoSize = true;
            this.lnkDetails.Location = new System.Drawing.Point( 307, 8 );
            this.lnkDetails.Name = "lnkDetails";
            this.lnkDetails.Size = new System.Drawing.Size( 94, 13 );
            this.lnkDetails.TabIndex = 5;
            this.lnkDetails.TabStop = true;
            this.lnkDetails.Text = "Show error details";
            this.lnkDetails.Visible = false;
            this.lnkDetails.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler( this.lnkDetails_Click );
            // 
            // lnkCopy
            // 
            this.lnkCopy.AutoSize = true;
            this.lnkCopy.Enabled = false;
            this.lnkCopy.Location = new System.Drawing.Point( 6, 8 );
            this.lnkCopy.Name = "lnkCopy";
            this.lnkCopy.Size = new System.Drawing.Size( 171, 13 );
            this.lnkCopy.TabIndex = 3;
            this.lnkCopy.TabStop = true;
            this.lnkCopy.Text = "Copy error details to the clipboard";
            this.lnkCopy.Visible = false;
            this.lnkCopy.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler( this.linkCopy_LinkClicked );
            // 
            // lblExceptionLabel
            // 
            this.lblExceptionLabel.AutoSize = true;
            this.lblExceptionLabel.Location = new System.Drawing.Point( 1, 242 );
            this.lblExceptionLabel.Name = "lblExceptionLabel";
            this.lblExceptionLabel.Size = new System.Drawing.Size( 70, 13 );
            this.lblExceptionLabel.TabIndex = 2;
            this.lblExceptionLabel.Text = "Error Details:";
            // 
            // pnlDescription
            // 
            this.pnlDescription.BackColor = System.Drawing.SystemColors.Window;
            this.pnlDescription.Controls.Add( this.pictureBox1 );
            this.pnlDescription.Controls.Add( this.lblErrorTitle );
            this.pnlDescription.Controls.Add( this.lblErrorText );
            this.pnlDescription.Location = new System.Drawing.Point( 0, 0 );
            this.pnlDescription.Name = "pnlDescription";
            this.pnlDescription.Size = new System.Drawing.Size( 421, 60 );
            this.pnlDescription.TabIndex = 0;
            // 
            // lstErrors
            // 
            this.lstErrors.Columns.AddRange( new System.Windows.Forms.ColumnHeader[] {
            this.errDate,
            this.errMsg} );
            this.lstErrors.FullRowSelect = true;
            this.lstErrors.GridLines = true;
            this.lstErrors.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lstErrors.Location = new System.Drawing.Point( 4, 69 );
            this.lstErrors.Name = "lstErrors";
            this.lstErrors.OwnerDraw = true;
            this.lstErrors.Size = new System.Drawing.Size( 409, 114 );
            this.lstErrors.TabIndex = 4;
            this.lstErrors.UseCompatibleStateImageBehavior = false;
            this.lstErrors.View = System.Windows.Forms.View.Details;
            this.lstErrors.DrawColumnHeader += new System.Windows.Forms.DrawListViewColumnHeaderEventHandler( this.lstErrors_DrawColumnHeader );
            this.lstErrors.DrawItem += new System.Windows.Forms.DrawListViewItemEventHandler( this.lstErrors_DrawItem );
            this.lstErrors.SelectedIndexChanged += new System.EventHandler( this.lstErrors_SelectedIndexChanged );
            // 
            // errDate
            // 
            this.errDate.Text = "Date/Time";
            this.errDate.Width = 110;
            // 
            // errMsg
            // 
            this.errMsg.Text = "Error Message";
            this.errMsg.Width = 272;
            // 
            // frmError
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 96F, 96F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size( 420, 452 );
            this.Controls.Add( this.lstErrors );
            this.Controls.Add( this.pnlDescription );
            this.Controls.Add( this.lblExceptionLabel );
            this.Controls.Add( this.pnlLinks );
            this.Controls.Add( this.txtException );
            this.Font = new System.Drawing.Font( "Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Icon = ( (System.Drawing.Icon)( resources.GetObject( "$this.Icon" ) ) );
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmError";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "fenviRex Error Console";
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler( this.frmError_FormClosing );
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler( this.frmError_FormClosed );
            this.Load += new System.EventHandler( this.frmError_Load );
            ( (System.ComponentModel.ISupportInitialize)( this.pictureBox1 ) ).EndInit();
            this.pnlLinks.ResumeLayout( false );
            this.pnlLinks.PerformLayout();
            this.pnlDescription.ResumeLayout( false );
            this.pnlDescription.PerformLayout();
            this.ResumeLayout( false );
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label lblErrorTitle;
        private System.Windows.Forms.Label lblErrorText;
        private System.Windows.Forms.TextBox txtException;
        private System.Windows.Forms.Panel pnlLinks;
        private System.Windows.Forms.Label lblExceptionLabel;
        private System.Windows.Forms.LinkLabel lnkCopy;
        private System.Windows.Forms.LinkLabel lnkDetails;
        private System.Windows.Forms.Panel pnlDescription;
        private System.Windows.Forms.LinkLabel lnkUpload;
        private System.Windows.Forms.ListView lstErrors;
        private System.Windows.Forms.ColumnHeader errDate;
        private System.Windows.Forms.ColumnHeader errMsg;
    }
}
