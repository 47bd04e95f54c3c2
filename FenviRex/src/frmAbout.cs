using System;
using System.Drawing;
using System.Windows.Forms;

namespace FenviRex {
    /// <summary>
    /// The Help > About window. One window is kept for the life of the program (Forms.About), so
    /// closing it only hides it.
    /// </summary>
    public partial class frmAbout : Form {
        public frmAbout() {
            InitializeComponent();

            Icon = Main.rsrcMgr.GetObject( "appIcon" ) as Icon;
            lblVersion.Text = string.Format( "Version {0}", Application.ProductVersion );
            lblRuntime.Text = string.Format( ".NET CLR {0}", Environment.Version );
        }

        private void frmAbout_Load( object sender, EventArgs e ) {
            Forms.Position.Load( this, true );
            DPI.SetFormBorder( this, FormBorderStyle.FixedDialog );
        }

        private void frmAbout_FormClosing( object sender, FormClosingEventArgs e ) {
            // Forms.About is reused, so a user close only hides the window
            Forms.Position.Save( this );
            if ( e.CloseReason == CloseReason.UserClosing ) {
                e.Cancel = true;
                Hide();
            }
        }

        private void btnOK_Click( object sender, EventArgs e ) {
            Close();
        }
    }
}
