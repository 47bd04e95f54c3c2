using System;
using System.Windows.Forms;

namespace FenviRex {
    /// <summary>
    /// The start-up screen. It shows what start-up is doing and the progress of an update
    /// download; a click on it asks start-up to skip the wait (or cancel the download). It stays
    /// open until the owner sets CanClose.
    /// </summary>
    public partial class frmSplash : Form {
        private long _downloadSize = 1;

        public frmSplash() {
            InitializeComponent();

            lblVersion.Text = string.Format( "Version {0}", Application.ProductVersion );

            // A click anywhere on the splash counts
            foreach ( Control c in Controls ) {
                c.MouseClick += splash_MouseClick;
            }
        }

        /// <summary>
        /// True once the user clicked the splash screen.
        /// </summary>
        public bool IsClicked { get; private set; }

        /// <summary>
        /// Allows the splash to be closed. Until it is set, Close() leaves it open.
        /// </summary>
        public bool CanClose { get; set; }

        /// <summary>
        /// Sets the text describing the current start-up step. Start-up runs on the UI thread
        /// without pumping messages, so the label is repainted at once.
        /// </summary>
        public string ProgressLabel {
            set {
                if ( IsDisposed ) return;
                if ( InvokeRequired ) {
                    Invoke( new Action<string>( v => ProgressLabel = v ), value );
                    return;
                }

                lblProgress.Text = value ?? string.Empty;
                lblProgress.Refresh();
            }
        }

        /// <summary>
        /// The form's opacity. Setting it after the splash has closed does nothing.
        /// </summary>
        public new double Opacity {
            get { return IsDisposed ? 0D : base.Opacity; }
            set {
                if ( IsDisposed ) return;
                if ( InvokeRequired ) {
                    Invoke( new Action<double>( v => Opacity = v ), value );
                    return;
                }

                base.Opacity = value;
            }
        }

        /// <summary>
        /// Sets the size in bytes of the download in progress.
        /// </summary>
        public long DownloadSize {
            set { _downloadSize = Math.Max( 1L, value ); }
        }

        /// <summary>
        /// Sets the bytes downloaded so far, shown as a progress bar; -1 hides the bar. It is set
        /// from the download worker, so it moves itself onto the UI thread.
        /// </summary>
        public long DownloadProgress {
            set {
                if ( IsDisposed ) return;
                if ( InvokeRequired ) {
                    Invoke( new Action<long>( v => DownloadProgress = v ), value );
                    return;
                }

                if ( value < 0 ) {
                    pbDownload.Visible = false;
                    lblCancel.Visible = false;
                    return;
                }

                int pct = (int) Math.Min( 100L, value * 100L / _downloadSize );
                pbDownload.Value = Math.Max( pbDownload.Minimum, Math.Min( pbDownload.Maximum, pct ) );
                pbDownload.Visible = true;
                lblCancel.Visible = true;
                pbDownload.Refresh();
            }
        }

        /// <summary>
        /// Shows the splash over its owner and paints it at once, because start-up keeps the UI
        /// thread busy without pumping messages.
        /// </summary>
        public new void Show( IWin32Window owner ) {
            base.Show( owner );
            Refresh();
        }

        private void splash_MouseClick( object sender, MouseEventArgs e ) {
            IsClicked = true;
        }

        private void frmSplash_FormClosing( object sender, FormClosingEventArgs e ) {
            // Only the owner's own close (after CanClose) or the system may close the splash.
            if ( !CanClose && ( e.CloseReason == CloseReason.UserClosing || e.CloseReason == CloseReason.None ) ) {
                e.Cancel = true;
            }
        }
    }
}
