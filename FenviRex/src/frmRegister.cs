/*
 * A registration dialog that gathers name, user ID, password and e-mail, checks them as the user
 * types, and asks a server to create the account. Each TextChanged handler updates its own
 * validity flag and then calls user_TextChanged, which enables the register button only when every
 * field passes. The register click encrypts a key:value message with the AES key and IV from
 * Main.config and sends it. It then decodes the two-line reply into Main.config.Key, writes the
 * reply to KeyFile and stores the credentials. Callers read HasAccount and IsOpen to learn how the
 * dialog ended.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace FenviRex {
    /// <summary>
    /// Displays a registration form and requests an account from the FenviRex
    /// cloud server.
    /// </summary>
    public partial class frmRegister : Form {
        /// <summary>
        /// Dictionary to cache ID check lookups.
        /// </summary>
        readonly IDictionary<string,bool> _idCheckCache = new Dictionary<string,bool>();

        /// <summary>
        /// Set by every text handler; while true and no account has been obtained, FormClosing asks
        /// before letting the form close.
        /// </summary>
        private bool _isChanged;
        /// <summary>
        /// Written by txtUserID_TextChanged and txtPwd_TextChanged, read by user_TextChanged; both
        /// start false, so the register button stays disabled until each handler has run.
        /// </summary>
        private bool _isUserIDValid;
        private bool _isPwdValid;

        /// <summary>
        /// Set to true if the user does have an account, i.e. they click
        /// the Has Account link.
        /// </summary>
        public bool HasAccount {get; private set;}
        /// <summary>
        /// Set to true if the form is open.
        /// </summary>
        public bool IsOpen {get; private set;}
        /// <summary>
        /// Sets or gets local driver information to be sent with the request.
        /// </summary>
        public string LocalInfo {get; set;}
        /// <summary>
        /// Filename to store the registration key in.
        /// </summary>
        public string KeyFile {get; set;}

        /// <summary>
        /// Constructor.
        /// </summary>
        public frmRegister() {
            InitializeComponent();
            // Stays true from construction until FormClosed fires.
            IsOpen = true;
        }

        #region UI Event Handlers

        private void lnkHasAccount_LinkClicked(object sender,
                LinkLabelLinkClickedEventArgs e) {
            // Set before Close so FormClosing skips the cancel prompt.
            HasAccount = true;
            Close();
        }

        private void frmRegister_FormClosing(object sender,
                FormClosingEventArgs e) {
            // Only asks when something was typed and no account exists; the default button is No,
            // and answering No cancels the close.
            if (_isChanged && !HasAccount) {
                e.Cancel = MessageBox.Show(
                    "Are you sure you want to cancel? You need an account to use fenviRex.",
                    "Cancel Registration", MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2)
                    == DialogResult.No;
            }
        }

        private void frmRegister_FormClosed(object sender,
                FormClosedEventArgs e) {
            IsOpen = false;
        }

        /// <summary>
        /// Handles first name, last name and e-mail, and is called by the other handlers to
        /// recompute the button state after they update their flags.
        /// </summary>
        private void user_TextChanged(object sender, EventArgs e) {
            _isChanged = true;
            var emailValidator = new EmailValidator();
            var isEmailValid = emailValidator.IsValidEmail(txtEMail.Text);
            // Names need at least 3 characters each to allow registration.
            var canRegister = txtFName.Text.Length > 2
                              && txtLName.Text.Length > 2
                              && _isUserIDValid
                              && isEmailValid
                              && _isPwdValid;
            cmdRegister.Enabled = canRegister;
            // When called from the user ID or password handlers, the sender matches neither
            // branch, so only the button state changes.
            var ctrl = sender as Control;
            if (ctrl == txtFName || ctrl == txtLName) {
                ctrl.BackColor = ctrl.Text.Length > 3
                    ? Color.White : Color.FromArgb(255, 192, 192);
            } else if (ctrl == txtEMail) {
                ctrl.BackColor = isEmailValid
                    ? Color.White : Color.FromArgb(255, 192, 192);
            }
        }

        private void txtPwd_TextChanged(object sender, EventArgs e) {
            _isChanged = true;
            // A mismatch is tinted only when both boxes hold text, so typing into the first box
            // alone leaves both white.
            var isPwd = !(string.IsNullOrEmpty(txtPwd1.Text)
                          || string.IsNullOrEmpty(txtPwd2.Text));
            if (isPwd && txtPwd1.Text != txtPwd2.Text) {
                txtPwd1.BackColor = Color.FromArgb(255, 192, 192);
                txtPwd2.BackColor = Color.FromArgb(255, 192, 192);
            } else {
                txtPwd1.BackColor = Color.White;
                txtPwd2.BackColor = Color.White;
            }
            var ctrl = sender as Control;
            // Checks the length of the box that changed, which must be 7 or more characters, and
            // requires both boxes to match; the recolor overrides the tint set just above.
            _isPwdValid = ctrl.Text.Length > 6 && txtPwd1.Text == txtPwd2.Text;
            ctrl.BackColor = _isPwdValid
                ? Color.White : Color.FromArgb(255, 192, 192);
            user_TextChanged(sender, e);
        }

        private void txtUserID_TextChanged(object sender, EventArgs e) {
            _isChanged = true;
            _isUserIDValid = false;
            // Upper-casing makes the cache lookup case-insensitive; IDs under 3 characters skip
            // the server check and hide the status label.
            var userID = txtUserID.Text.ToUpper();
            if (userID.Length < 3) {
                lblUserIDCheck.Visible = false;
                user_TextChanged(sender, e);
                return;
            }

            // We can reuse the result of a check to save server time
            if (_idCheckCache.ContainsKey(userID)) {
                _isUserIDValid = _idCheckCache[userID];
            } else {
                // The server is queried once per distinct upper-cased ID, and both available and
                // taken results are kept for the life of the form.
                bool result = RequestSender.CheckID(userID);
                _idCheckCache[userID] = result;
                _isUserIDValid = result;
            }

            lblUserIDCheck.Visible = true;
            lblUserIDCheck.ForeColor = _isUserIDValid
                ? Color.DarkGreen : Color.Red;
            lblUserIDCheck.Text = _isUserIDValid
                ? "USER ID AVAILABLE" : "USER ID NOT AVAILABLE";
            user_TextChanged(sender, e);
        }

        private void cmdRegister_Click(object sender, EventArgs e) {
            // Simple syntax: {command-id}!!{key1}:{value1}[,{keyN}:{valueN}]
            var sourceText = string.Format(
                "fenviRex!!fname:{0},lname:{1},id:{2},email:{3},pwd:{4},drv:{5}",
                txtFName.Text, txtLName.Text, txtUserID.Text, txtEMail.Text,
                txtPwd1.Text, LocalInfo);
            // AES encrypt the message body
            string encryptedText = null;
            // PKCS7 pads to the 16-byte block size, so for example a 40-byte UTF-8 message becomes
            // 48 encrypted bytes, which is 64 Base64 characters.
            using (var rijndaelManaged = new RijndaelManaged()) {
                rijndaelManaged.Mode = CipherMode.CBC;
                rijndaelManaged.IV = Main.config.AESSalt;
                rijndaelManaged.Padding = PaddingMode.PKCS7;
                rijndaelManaged.Key = Main.config.AESKey;
                var encryptorTransform = rijndaelManaged.CreateEncryptor();
                var bytesToBeEncrypted = Encoding.UTF8.GetBytes(sourceText);
                byte[] encryptedBytes = encryptorTransform.TransformFinalBlock(
                    bytesToBeEncrypted, 0, bytesToBeEncrypted.Length);
                encryptedText = Convert.ToBase64String(encryptedBytes);
            }

            // The finally block restores the cursor on every path, including the early return
            // after a server error.
            UseWaitCursor = true;
            try {
                var response = RequestSender.Register(encryptedText);
                // A server failure arrives as text with this prefix; the form stays open so the
                // user can edit and retry.
                if (response.StartsWith("Error:")) {
                    // The server returned an error.
                    MessageBox.Show(response, "Registration Error", MessageBoxButtons.OK,
                        MessageBoxIcon.Stop);
                    return;
                }

                // We're good, got a user account and key
                try {
                    using (var s = new StringReader(response)) {
                        // Response should be base64 encoded, first line is salt
                        var salt = s.ReadLine();
                        var key = s.ReadLine();

                        // Built from the configured key and IV plus the salt line; its Decode
                        // result for the second line becomes the active key.
                        var secReader = new KeyReader(
                            Main.config.AESKey, Main.config.AESSalt, salt);

                        // Send security header and encrypted key for decode
                        Main.config.Key = secReader.Decode(key);
                    }

                    // Save the response to the key file
                    using (var tw = new StreamWriter(new FileStream(
                        Path.Combine(Main.config.AppData, KeyFile),
                        FileMode.Create, FileAccess.Write)))
                        tw.Write(response);

                    // Credentials are stored only after the key has been decoded and the whole
                    // two-line response written, overwriting any existing key file.
                    Main.config.Credentials = new System.Net.NetworkCredential(
                        txtUserID.Text, txtPwd1.Text);
                    HasAccount = true;
                    Close();
                } catch (Exception ex) {
                    // A bad reply or a file error leaves the form open and HasAccount false.
                    MessageBox.Show(string.Format(
                        "Error reading key - {0}", ex.Message), "Registration Errror",
                        MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
            }
            catch (Exception ex) {
                // Catches failures from the Register request and from showing the error box; the
                // encryption step runs before this try, so its exceptions are not caught here.
                Main.LogError(new Error(ex), true, false, false);
            }
            finally { UseWaitCursor = false; }
        }

        #endregion
    }
}
