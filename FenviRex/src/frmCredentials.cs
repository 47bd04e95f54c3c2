using System;
using System.Net;
using System.Windows.Forms;

namespace FenviRex {
    /// <summary>
    /// Asks for the user's fenviRex user ID and password. OK is offered once both are filled in.
    /// </summary>
    public partial class frmCredentials : Form {
        /// <summary>
        /// The message shown when the caller gives none.
        /// </summary>
        private const string DefaultMessage = "Please enter your fenviRex user ID and password below.";

        /// <param name="message">Why the credentials are needed; null for a general message.</param>
        public frmCredentials( string message ) {
            InitializeComponent();
            lblMessage.Text = string.IsNullOrEmpty( message ) ? DefaultMessage : message;
            UpdateOK();
        }

        /// <summary>
        /// The user ID and password in the dialog. Setting it fills the fields (null clears them);
        /// getting it always returns a credential, with empty strings for empty fields.
        /// </summary>
        public NetworkCredential Credentials {
            get { return new NetworkCredential( txtUserID.Text.Trim(), txtPassword.Text ); }
            set {
                txtUserID.Text = value?.UserName ?? string.Empty;
                txtPassword.Text = value?.Password ?? string.Empty;
                UpdateOK();
            }
        }

        private void UpdateOK() {
            btnOK.Enabled = ( txtUserID.Text.Trim().Length > 0 ) && ( txtPassword.Text.Length > 0 );
        }

        private void txt_TextChanged( object sender, EventArgs e ) {
            UpdateOK();
        }

        private void frmCredentials_Shown( object sender, EventArgs e ) {
            // Start in the first empty field
            if ( txtUserID.Text.Trim().Length == 0 ) txtUserID.Select();
            else txtPassword.Select();
        }
    }
}
