/*
 * Keeps a list of reported errors, shows the selected one's title and exception details, lets the
 * user copy them to the clipboard, and uploads every listed error to the fenviRex server. Add
 * stores each Error in its row's Tag, and selection and upload both read it back from there. The
 * upload link takes a snapshot of the rows and hands it to a background DownloadTask. That task
 * posts one form-encoded request per error, built by BuildInfo, and removes each sent row through
 * RemoveItem on the UI thread. It ends in UploadComplete, which re-enables the link or closes the
 * form. A user close only hides the form, so rows stay for later errors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using System.Windows.Forms;

namespace FenviRex {
    #region Error Dialog
    public partial class frmError : Form {
        /// <summary>
        /// Guards reads and removals of lstErrors.Items in HasErrors and RemoveItem.
        /// </summary>
        private readonly object lockObj = new object();

        /// <summary>
        /// Delegates used with Invoke to re-enter UploadComplete and RemoveItem on the UI thread
        /// when the background upload calls them.
        /// </summary>
        private delegate void CompletionDelegate( bool hasErrors );
        private delegate void RemoveDelegate( ListViewItem lvi );

        public frmError() {
            InitializeComponent();
        }

        /// <summary>
        /// Each row shows the local creation time in the first column and the title in the second.
        /// The Error itself rides in Tag, where selection and upload find it.
        /// </summary>
        public void Add( Error e ) {
            // We need to enable the upload button if we're adding an error
            lnkUpload.Enabled = true;

            // ToolTipText repeats the title, so a title cut off by the narrow column can still be
            // read.
            ListViewItem lvi = new ListViewItem() { Tag = e, ToolTipText = e.Title,
                                                    Text = e.Created.ToLocalTime().ToString() };
            lvi.SubItems.Add( e.Title );

            lock( this ) {
                lstErrors.Items.Add( lvi );
            }
        }

        public bool HasErrors {
            get {
                lock( lockObj ) {
                    return lstErrors.Items.Count > 0;
                }
            }
        }

        /// <summary>
        /// The getter reports the box's visibility. The setter flips the current state rather than
        /// reading the assigned value, so each set toggles it. frmError_Load and lnkDetails_Click
        /// both rely on that toggle.
        /// </summary>
        public bool ShowDetails {
            get { return txtException.Visible; }
            set {
                // The form grows or shrinks by the label, the box and a 10-pixel gap. With the
                // designer sizes that is 13 + 186 + 10 = 209 pixels.
                int diff = lblExceptionLabel.Height + txtException.Height + 10;
                if ( txtException.Visible ) {
                    // Hide it
                    txtException.Visible = lblExceptionLabel.Visible = false;
                    Height -= diff;
                    lnkDetails.Text = "Show Details";
                }
                else {
                    txtException.Visible = lblExceptionLabel.Visible = true;
                    Height += diff;
                    lnkDetails.Text = "Hide Details";
                }
            }
        }

        private void lstErrors_DrawItem( object sender, DrawListViewItemEventArgs e ) {
            // Default drawing stays on; this handler only adjusts row colours before the default
            // paint.
            e.DrawDefault = true;

            // Color even numbered rows differently, make sure text renders properly
            bool even = ( e.ItemIndex & 1 ) == 1;
            // Set only on a change: under Mono each set repaints the list, and painting here again
            // would never end (Application.DoEvents in frmDownload.Wait then never returns)
            Color back = ( even ) ? Color.White : Color.GhostWhite;
            // Index 1, 3, 5 and so on get White, and index 0, 2, 4 get GhostWhite.
            if ( e.Item.BackColor != back ) e.Item.BackColor = back;
            // Forcing the item style onto subitems makes the message column use the same row
            // colour as the date column.
            if ( !e.Item.UseItemStyleForSubItems ) e.Item.UseItemStyleForSubItems = true;
        }

        private void lstErrors_DrawColumnHeader( object sender, DrawListViewColumnHeaderEventArgs e ) {
            e.DrawDefault = true;
        }

        /// <summary>
        /// An empty selection disables copying and hides the details link. The last shown title and
        /// details text stay on screen.
        /// </summary>
        private void lstErrors_SelectedIndexChanged( object sender, EventArgs e ) {
            if ( lstErrors.SelectedItems.Count == 0 ) {
                lnkCopy.Enabled = false;
                lnkDetails.Visible = false;
                return;
            }

            // Rows whose Tag is not an Error are ignored, and the panels keep their previous
            // contents.
            Error err = lstErrors.SelectedItems[ 0 ].Tag as Error;
            if ( err == null ) return;

            lnkCopy.Enabled = true;
            lnkCopy.Visible = true;
            // The details link appears only when there is an exception to show.
            lnkDetails.Visible = err.Exception != null;

            lblErrorText.Text = err.Title;
            // Clearing first means an error without an exception never shows the previous error's
            // stack trace.
            txtException.Text = string.Empty;

            if ( err.Exception != null ) {
                txtException.Text = string.Format( "Target Site: {0}\n\nStack Trace:\n{1}",
                                                   err.Exception.TargetSite,
                                                   err.Exception.StackTrace );

                if ( err.Exception.InnerException != null ) {
                    // The inner exception is added through its ToString, which includes its type,
                    // message and stack trace.
                    txtException.Text += string.Format( "\n\nInner Exception: {0}", err.Exception.InnerException );
                }
            }
        }

        private void frmError_Load( object sender, EventArgs e ) {
            // The designer leaves the details box visible, so this toggle collapses it and shrinks
            // the form by the details height.
            ShowDetails = false;

            // Set the icon for an error
            Icon icon = Main.rsrcMgr.GetObject( "iconError" ) as Icon;
            if ( icon != null ) {
                pictureBox1.Image = icon.ToBitmap();
            }

            // The saved position is restored before the border is switched to a fixed dialog
            // border.
            Forms.Position.Load( this, true );
            DPI.SetFormBorder( this, FormBorderStyle.FixedDialog );
        }

        private void frmError_FormClosing( object sender, FormClosingEventArgs e ) {
            // Only allow the form to be closed by the user, and then only hide it: Forms.Error is
            // made once and shown again for the next error (a closed form is disposed)
            e.Cancel = true;
            // Closes from any other reason are cancelled without hiding the form.
            if ( e.CloseReason == CloseReason.UserClosing ) { Forms.Position.Save( this ); Hide(); }
        }

        private void frmError_FormClosed( object sender, FormClosedEventArgs e ) {
            Forms.Position.Save( this );
        }

        private void lnkDetails_Click( object sender, LinkLabelLinkClickedEventArgs e ) {
            ShowDetails = !ShowDetails;
        }

        private void linkCopy_LinkClicked( object sender, LinkLabelLinkClickedEventArgs e ) {
            // The form caption goes in as the title, and the shown title and details follow.
            // Carriage returns are stripped from the details, so every line break in the copied
            // text is a bare \n.
            Clipboard.SetText( string.Format( "fenviRex Version: {0}\n\nError Title: {1}\n\nError Message: {2}\n\n{3}", 
                                              Application.ProductVersion,
                                              this.Text,
                                              lblErrorText.Text,
                                              txtException.Text.Replace( "\r", string.Empty ) ) );
        }

        /// <summary>
        /// Invoke blocks until the UI thread has run the removal, so the upload loop does not send
        /// the next error until this row is gone.
        /// </summary>
        private void RemoveItem( ListViewItem lvi ) {
            // Marshal back to the UI thread
            if ( InvokeRequired ) {
                Invoke( new RemoveDelegate( RemoveItem ), new object[] { lvi } );
                return;
            }

            lock( lockObj ) {
                // BeginUpdate/EndUpdate keep the list from repainting during the removal.
                lstErrors.BeginUpdate();
                lstErrors.Items.Remove( lvi );
                lstErrors.EndUpdate();
            }
        }

        /// <summary>
        /// When any error failed, its row is still in the list and the upload link comes back so
        /// the user can retry. After a full success the links are turned off and the form is
        /// closed, which passes through frmError_FormClosing.
        /// </summary>
        private void UploadComplete( bool hasErrors ) {
            // Marshal back to the UI Thread
            if ( InvokeRequired ) {
                Invoke( new CompletionDelegate( UploadComplete ), new object[] { hasErrors } );
                return;
            }

            if ( hasErrors ) {
                lnkUpload.Enabled = true;
                // Scrolls the list back to its current top row after failed rows have stayed in
                // it.
                lstErrors.EnsureVisible( lstErrors.TopItem.Index );
                MessageBox.Show( "There was a communications problem reporting the error to fenviRex.",
                                 "Error",
                                 MessageBoxButtons.OK,
                                 MessageBoxIcon.Error );
            }
            else {
                lnkUpload.Enabled = lnkCopy.Enabled = lnkDetails.Visible = false;

                MessageBox.Show( "Error successfully reported to fenviRex.", 
                                 "Errors Reported", 
                                 MessageBoxButtons.OK, 
                                 MessageBoxIcon.Information );

                // Since the errors were properly handled, close the form
                Close();
            }
        }

        /// <summary>
        /// A key that is missing or whose status is Unknown makes the user supply credentials
        /// first. Cancelling that dialog ends the click without uploading or disabling the link.
        /// </summary>
        private void lnkUpload_LinkClicked( object sender, LinkLabelLinkClickedEventArgs e ) {
            // Initialize with stored credentials
            NetworkCredential creds = Main.config.Credentials;

            // If there's no API Key, we need to solicit credentials
            if ( Main.config.Key == null || Main.config.Key.Status == UserStatus.Unknown ) {
                using ( frmCredentials fc = new frmCredentials( null ) { Credentials = creds } ) {
                    if ( fc.ShowDialog() != DialogResult.OK ) {
                        return;
                    }
                    creds = fc.Credentials;
                }
            }

            // Create a simple wait dialog to appear while the errors are uploaded in case there's a timeout
            frmDownload frmWait = new frmDownload() { ShowCancel = false, ShowProgress = false };
            DownloadTask dt = new DownloadTask() { CanCancel = false, Title = "Uploading Error Data" };
            dt.Message = "Sending error data to fenviRex.";

            // Runs off the UI thread and reads its items from the work argument, the snapshot list
            // built below. It never touches lstErrors directly, only through RemoveItem.
            dt.Work = delegate( object s, DoWorkEventArgs ea ) {
                // Unpack the items
                IList<ListViewItem> items = ea.Argument as IList<ListViewItem>;
                bool hadErrors = false;
                int curr = 0;
                // Progress is curr * 100 / max in integer maths, so three errors report 33, 66 and
                // 100. An empty list skips the loop, so max of zero is never divided by.
                int max = items.Count;

                // Create the error report
                foreach( ListViewItem lvi in items ) {
                    Error error = lvi.Tag as Error;
                    if ( null != error ) {
                        // Create the webrequest - set to the possibly updated server
                        HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create( string.Format( "https://{0}/error.ws", Main.config.HTTPServer ) );
                        // A usable key sends its user and auth info with the token header.
                        // Otherwise the credentials from the stored config or the dialog are used.
                        if ( Main.config.Key != null && Main.config.Key.Status != UserStatus.Unknown ) {
                            httpRequest.Credentials = new NetworkCredential( Main.config.Key.User,
                                                                             Main.config.Key.AuthInfo );
                            httpRequest.Headers.Add( "fenviRex-Token-Auth", "true" );
                        }
                        else {
                            httpRequest.Credentials = creds;
                        }

                        httpRequest.Method = "POST";
                        httpRequest.ContentType = "application/x-www-form-urlencoded; charset=utf-8";
                        httpRequest.UserAgent = string.Format( "fenviRex v{0}", Main.config.Version );

                        // Set timeouts unless we're doing debugging
                        if ( !Main.config.IsDebug ) {
                            // Limits are 7500 ms for the response and 5500 ms for stream reads and
                            // writes. Debug runs keep the framework defaults.
                            httpRequest.Timeout = 7500;
                            httpRequest.ReadWriteTimeout = 5500;
                        }

                        try {
                            // Build the form encoded error information
                            string errMsg = BuildInfo( error );
                            byte[] data = Encoding.UTF8.GetBytes( errMsg );
                            // ContentLength is the UTF-8 byte count, not the string length, so
                            // non-ASCII text in the body is counted correctly.
                            httpRequest.ContentLength = data.Length;

                            // Write the data - this is actually what triggers the request to the server
                            using ( Stream writeStream = httpRequest.GetRequestStream() ) {
                                writeStream.Write( data, 0, data.Length );
                            }

                            // Nothing really useful in the response and we don't get detailed error info
                            using( HttpWebResponse response = httpRequest.GetResponse() as HttpWebResponse ) {
                                // GetResponse throws on non-success HTTP statuses, which lands in
                                // the catch. Any response returned here leads to the row being
                                // removed.
                                bool result = ( response.StatusCode == HttpStatusCode.OK );

                                // Remove it from the list
                                RemoveItem( lvi );
                            }
                        }
                        catch ( Exception ) {
                            // A failed request leaves its row in the list and marks the batch as
                            // failed, but the loop goes on with the next error.
                            hadErrors = true;
                        }
                        finally {
                            // Setup the progress
                            curr++;
                            dt.ReportProgress( curr * 100 / max );
                        }
                    }
                }

                ea.Result = hadErrors;
            };

            // Runs when the work finishes: the wait dialog closes and the flag from ea.Result
            // picks the UploadComplete branch.
            dt.Complete = delegate( object s, RunWorkerCompletedEventArgs ea ) {
                // Close the form
                frmWait.Close();

                // Report back
                UploadComplete( (bool)ea.Result );
            };

            // List of items to upload
            List<ListViewItem> itemList = new List<ListViewItem>();
            // The work removes rows from lstErrors while it runs, so it walks this copy instead of
            // the live collection.
            foreach( ListViewItem lvi in lstErrors.Items ) {
                itemList.Add( lvi );
            }

            frmWait.Show();
            // Disabled before starting so a second click cannot start a parallel upload.
            // UploadComplete turns it back on after a failure.
            lnkUpload.Enabled = false;
            frmWait.Do( dt, itemList );
            // The click waits on the wait dialog with a limit of 15000, then closes it whether or
            // not the Complete callback has already done so.
            frmWait.Wait( 15000 );
            frmWait.Close();
        }

        /// <summary>
        /// Builds the form-encoded POST body. The parts are msg, an optional stackDump, the bridge
        /// and simulator versions, build, beta flag, locale and time zone, and system data when
        /// present.
        /// </summary>
        private static string BuildInfo( Error err ) {
            StringBuilder qs = new StringBuilder( "msg=" );

            string error = err.Title;
            // A title of "Crash" with message "x" becomes msg=Crash+(Exception+Message%3a+x) after
            // UrlEncode.
            if ( !string.IsNullOrEmpty( err.Message ) ) error += string.Format( " (Exception Message: {0})", err.Message );
            qs.Append( HttpUtility.UrlEncode( error ) );

            // If we have exception information
            Exception ex = err.Exception;
            if ( null != ex ) {
                // stackDump is written when there is a stack trace, a PayloadException, or both.
                // The two parts are joined by an unencoded Environment.NewLine.
                if ( !string.IsNullOrEmpty( ex.StackTrace ) || ex is PayloadException ) {
                    qs.Append( "&stackDump=" );

                    String payload = ( ex as PayloadException )?.Payload;

                    // Append the stack trace and any payload
                    if ( !string.IsNullOrEmpty( ex.StackTrace ) ) {
                        qs.Append( HttpUtility.UrlEncode( ex.StackTrace ) );
                        if ( !string.IsNullOrWhiteSpace( payload ) ) qs.Append( Environment.NewLine );
                    }
                    if ( !string.IsNullOrWhiteSpace( payload ) ) {
                        qs.Append( HttpUtility.UrlEncode( payload ) );
                    }
                }
            }

            // Get the bridge - if there's any to reference
            Bridge b = Main.config.SimBridge;

            // Get additional data fields
            qs.AppendFormat( "&fsVersion={0}", ( b != null ) ? b.SimulatorVersion.ToString() : "UNKNOWN" );
            // A null bridge gives null through the ?. chain, so it reports N/A just as an empty
            // bridge string does.
            qs.AppendFormat( "&fsuipcVersion={0}", string.IsNullOrWhiteSpace( b?.SimPlatformInfo.BridgeInfo.ToString() ) ? "N/A" : b?.SimPlatformInfo.BridgeInfo.ToString() );
            qs.AppendFormat( "&simVersion={0}", ( b != null ) ? b.SimPlatformInfo.VersionInfo.ToString() : "0.0" );
            qs.AppendFormat( "&clientBuild={0}&beta={1}", Main.config.Build, Main.Beta );
            qs.AppendFormat( "&locale={0}&tz={1}", System.Globalization.CultureInfo.CurrentCulture, HttpUtility.UrlEncode( TimeZoneInfo.Local.DisplayName ) );

            // Internal state information (via the SystemInfo class)
            if ( err.SystemInformation != null ) {
                // Create some convenience references to OS and GPU information
                SystemInfo info = err.SystemInformation;
                // OtherInformation supplies the OS, CLR, memory, screen and drive data used below.
                OSInfo os = info.OtherInformation;

                // Save the system information portion of the request
                qs.Append( string.Format( "&os={0}&clr={1}&is64={2}", os.OS.VersionString, os.CLR, os.Is64Bit ) );

                // Build the state string
                StringBuilder track = new StringBuilder();

                // A quick reference to the first CPU and GPU
                CPUInfo cpu = info.CPU[ 0 ];
                // Only the first CPU and first GPU entries are reported in detail; the counts
                // cover the rest.
                GPUInfo gpu = info.GPU[ 0 ];

                // Get a reference to the current process info
                System.Diagnostics.Process proc = System.Diagnostics.Process.GetCurrentProcess();

                // Fields in the state string are joined with "||", and the whole string is
                // URL-encoded once as stateData.
                track.AppendFormat( "dotNET={0}", os.DotNET );
                // Process sizes are bytes divided by 1024, so 2,097,152 bytes is reported as 2048.
                track.AppendFormat( "||peakWorkingSet={0}K||peakVM={1}K||workingSet={2}",
                                    proc.PeakWorkingSet64 / 1024,
                                    proc.PeakVirtualMemorySize64 / 1024,
                                    proc.WorkingSet64 / 1024 );
                // The hh field holds only the hours part of the TimeSpan, so 1 min 2.5 s prints as
                // 00:01:02.500 and whole days are dropped.
                track.AppendFormat( "||userTime={0}||kernelTime={1}",
                                    proc.UserProcessorTime.ToString( @"hh\:mm\:ss\.fff" ),
                                    proc.PrivilegedProcessorTime.ToString( @"hh\:mm\:ss\.fff" ) );
                track.AppendFormat( "||memCached={0}M||memTotal={1}M||memFree={2}M",
                                    os.SystemCache / 1024,
                                    os.MemorySize / 1024,
                                    ( os.MemorySize - os.MemoryUsed ) / 1024 );
                // Reports the first CPU's name, max clock speed and address width.
                track.AppendFormat( "||cpu={0}||cpuSpeed={1}||cpuAddr={2}",
                                    cpu.Name,
                                    cpu.MaxClockSpeed,
                                    cpu.AddressWidth );
                // The totals for CPUs, cores, processors and GPUs come from the SystemInfo itself,
                // not from the single entries above.
                track.AppendFormat( "||cpuCount={0}||cores={1}||procs={2}||gpuCount={3}||vram={4}M",
                                    info.CPUCount, info.TotalCores, info.TotalProcessors, info.GPUCount, gpu.MemorySize / 1024 );
                track.AppendFormat( "||gpu={0}||x={1}||y={2}||bpp={3}||gpuDriver={4}||screens={5}",
                                    gpu.Name, gpu.Width, gpu.Height, gpu.BitsPerPixel, gpu.DriverVersion, os.ScreenCount );

                // Tell me where the disk stuff is
                foreach ( char c in os.Drives ) {
                    // Each drive letter adds format, total size and free space in MiB. For
                    // example, 2,147,483,648 bytes is written as 2048M.
                    DriveInfo l = os.GetDisk( c );
                    track.AppendFormat( "||drv{0}={1},{2}M,{3}M",
                                        c, l.DriveFormat, l.TotalSize / ( 1024 * 1024 ), l.AvailableFreeSpace / ( 1024 * 1024 ) );
                }

                // Save the state (track) portion of the request
                qs.AppendFormat( "&stateData={0}", HttpUtility.UrlEncode( track.ToString() ) );
            }

            // The body has no leading '?', because it goes straight into the request stream as
            // form data.
            return qs.ToString();
        }
    }
    #endregion
}
