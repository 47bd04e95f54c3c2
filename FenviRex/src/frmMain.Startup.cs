/*
 * Brings the main form from splash screen to ready state in one long, strictly ordered pass. It
 * checks folders, probes the system and network, sets the TLS protocol, and loads or fetches the
 * client key. It then offers an update download, loads simulator bridges by reflection, picks a
 * simulator and update profile, loads airport, equipment and virtual airline data, and offers to
 * resume a saved flight. The stages share state through Main.config and report progress through
 * Forms.Splash.ProgressLabel. Conditions that end startup are thrown as StartupException, and a
 * finished installer download is thrown as UpdateDownloadedException carrying the installer path.
 */
using System;
using System.IO;
using System.Net;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Threading;
using System.Diagnostics;
using System.Reflection;
using System.Net.Sockets;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading.Tasks;

using Timer = System.Windows.Forms.Timer;

namespace FenviRex
{
    public partial class frmMain : Form
    {
        /// <summary>
        /// Blocks the UI thread for the whole sequence, pumping messages with Application.DoEvents
        /// only where it waits on dialogs, downloads or the splash fade. By the time the key stages
        /// end, either ClientKey.IsValid has accepted Main.config.Key or a StartupException has
        /// been thrown. Every later stage dereferences the key without a null check.
        /// </summary>
        private void ApplicationStartup ()
        {
            Forms.Splash.ProgressLabel = "Loading application configuration";

            // Alert on Beta Access
            if (Main.config.IsDebug && (MessageBox.Show ("Switch to Development environment?", "Development Environment", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes))
            {
                // Besides choosing the server environment, this also picks the key file name
                // further down, because only the Release environment uses the plain key file name.
                Main.config.ConfigEnvironment = DynamicConfig.Beta;
            }

            // OK, now that we're sure we'll start up, show our UI
            Forms.Position.Load (this, true);
            DPI.Adjust (rtfText, FenviRex.Scale.Double, true);
            // Caps how many lines the chat box keeps, taken from the configured buffer size.
            rtfText.MaximumLines = Main.config.ChatBufferSize;

            // Only directory creation and these write checks are wrapped here. An IOException from
            // creating a folder is rethrown as a StartupException with the same message, so
            // creation failures and unwritable folders both end startup the same way.
            try
            {
                // Most of these are created during the installation process, but
                // in case for some reason they haven't been
                if (!Directory.Exists (Main.config.AppData))
                {
                    Directory.CreateDirectory (Main.config.AppData);
                }
                if (!Directory.Exists (Main.config.CommonData))
                {
                    Directory.CreateDirectory (Main.config.CommonData);
                }

                if (!BaseConfiguration.CanWrite (Main.config.AppData))
                {
                    // Here an unwritable folder aborts startup, while the permission checks
                    // repeated at the file permissions stage only print a warning.
                    throw new StartupException (String.Format ("Cannot write to {0}", Main.config.AppData));
                }
                if (!BaseConfiguration.CanWrite (Main.config.CommonData))
                {
                    throw new StartupException (String.Format ("Cannot write to {0}", Main.config.CommonData));
                }
            }
            catch (IOException ex)
            {
                throw new StartupException (ex.Message);
            }

            // Determine the capabilities of the simulator system
            Forms.Splash.ProgressLabel = "Reading system configuration";
            // The SystemInfo built here is read again later: its .NET version drives the TLS and
            // framework warnings, and TotalCores chooses between turbo and default update
            // profiles.
            Main.config.SysInfo = new SystemInfo ();
            Main.config.SysInfo.OtherInformation.ScreenCount = Screen.AllScreens.Length;

            // Assumes SystemInfo reports at least one CPU entry; only the first is logged.
            CPUInfo cpu = Main.config.SysInfo.CPU [0];
            ShowDebugMessage (String.Format ("Detected {0}", cpu), true);

            if (Stopwatch.IsHighResolution)
            {
                // Stopwatch.Frequency is ticks per second, so dividing by 1000 gives kHz; a
                // 10,000,000 Hz timer is reported as 10000 kHz.
                ShowDebugMessage (String.Format ("Using high-definition performance timers ({0} kHz)", Stopwatch.Frequency / 1000), true);
            }

            Version win = Environment.OSVersion.Version;
            SecurityProtocolType spt = ServicePointManager.SecurityProtocol;
            Version net = Main.config.SysInfo.OtherInformation.DotNET;
            // Tests the Tls12 bit in the flags value rather than comparing the whole protocol set.
            bool tls12 = (spt & SecurityProtocolType.Tls12) != 0;
            // Version compares component by component, and an unset component counts as lower. So
            // a reported Windows 6.0.6002 is already greater than new Version(6, 0), and only an
            // exact 6.0 fails. When the test passes, the assignment replaces the whole protocol
            // set with Tls12 alone rather than adding it.
            if ((win > new Version (6, 0)) && !tls12 && (net > new Version (4, 0)))
            {
                ShowDebugMessage (String.Format ("Enabling TLSv1.2 support on Windows {0}.{1}.{2} (.NET {3})", win.Major, win.Minor, win.Build, net), true);
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            }
            else if (((int)spt) < (int)SecurityProtocolType.Tls)
            {
                // Casting the flags to int makes this a numeric test: with only Ssl3 set (48), 48
                // is below Tls (192), so Tls is forced. A combined Ssl3 | Tls value of 240 is not
                // below 192 and is left alone.
                ShowDebugMessage (String.Format ("Forcing TLSv1.0 support on Windows {0}.{1}.{2} (.NET {3}) - was {4}", win.Major, win.Minor, win.Build, net, (int)spt), true);
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls;
            }

            // Warn about environment incompatibilities
            if ((net.Major == 4) && (net.Minor < 5))
            {
                // Warns only for 4.0 through 4.4; a major version other than 4 produces no warning
                // here.
                ShowMessage (String.Format ("Future fenviRex versions will require .NET Framework 4.5 or above. You have {0}.", net), MsgColors.WarnColor, true);
            }

            // Load our client key if it exists
            bool forceReg = false;
            // The drive serial numbers bind a key to this machine: a decoded key whose LocalInfo
            // is not in this list is discarded. The first entry is later sent when registering or
            // requesting a key, so the list is expected to be non-empty.
            IList<string> serialNumbers = ClientKey.LocalDriveInfo ();
            // The key file name follows the environment chosen above, so Release and development
            // keys are kept in separate files in AppData.
            string keyFile = Main.config.ConfigEnvironment == DynamicConfig.Release ? "fenvirex.key" : "fenvirex.dev.key";
            if (File.Exists (Path.Combine (Main.config.AppData, keyFile)))
            {
                try
                {
                    // The key file holds two lines: a salt, then the encrypted key. This is the
                    // same two-line text the server returns when a key is requested, and that
                    // response is written here unchanged.
                    using (StreamReader sr = new StreamReader (Path.Combine (Main.config.AppData, keyFile)))
                    {
                        string salt = sr.ReadLine ();
                        string enc = sr.ReadLine ();
                        KeyReader reader = new KeyReader (Main.config.AESKey, Main.config.AESSalt, salt);
                        Main.config.Key = reader.Decode (enc);
                        if (!serialNumbers.Contains (Main.config.Key.LocalInfo))
                        {
                            Main.config.Key = null;
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (Main.config.IsDebug)
                    {
                        // Any failure reading or decoding the key is swallowed and only shown in
                        // debug builds; the validity checks below then decide whether a new key
                        // must be fetched.
                        ShowMessage (String.Format ("Error loading key - {0}", ex.Message), MsgColors.ErrorColor, true);
                    }
                }
            }
            else
            {
                // No key? Well, we obviously need to register if we don't have a key
                forceReg = Main.config.IsDebug;
            }

            // Ok, now let's try reaching out to the server: First, DNS lookup
            Forms.Splash.ProgressLabel = "Checking network connection";
            DNSResult host = new DNSResult (Main.config.HTTPServer);
            // This try spans the rest of startup so that its finally disposes the DNS lookup
            // object whether startup completes or throws.
            try
            {
                if (!host.Search (5000))
                {
                    // A failed DNS lookup marks the network as unavailable but does not stop
                    // startup; the key stages still run, and the update check, data refresh and
                    // virtual airline download are then skipped.
                    Main.config.NetworkValidated = NetworkStatus.NoConnection;
                    MessageBox.Show ("Cannot find the fenviRex server. Your DNS may be misconfigured.", "DNS Failure", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    bool v4OK = false;
                    bool v6Fail = false;
                    // Each resolved address is probed. Any successful probe, whatever its address
                    // family, sets v4OK, and a failed IPv6 probe sets v6Fail. The outcome is
                    // NoConnection with no success, V4Only with a success plus an IPv6 failure,
                    // and Success otherwise. For example, one IPv4 address that answers and one
                    // IPv6 address that doesn't give V4Only.
                    foreach (IPAddress addr in host.Results)
                    {
                        IPProbe probe = new IPProbe (addr);
                        probe.Probe (7500);
                        if (probe.Result == System.Net.NetworkInformation.IPStatus.Success)
                        {
                            v4OK = true;
                        }
                        else if (addr.AddressFamily == AddressFamily.InterNetworkV6)
                        {
                            v6Fail = true;
                        }
                        if ((Main.config.Key != null) && Main.config.Key.HasRole ("Developer") && v4OK)
                        {
                            // Latency is logged only for keys carrying the Developer role, and
                            // only once a successful probe has been seen.
                            ShowMessage (String.Format ("Ping to {0} completed in {1}ms", addr, probe.Latency), MsgColors.TextColor, true);
                        }
                    }

                    if (!v4OK)
                    {
                        ShowMessage ("Ping check failed, networking may not work!", MsgColors.WarnColor, true);
                        Main.config.NetworkValidated = NetworkStatus.NoConnection;
                    }
                    else if (v6Fail)
                    {
                        ShowMessage ("Cannot connect via IPv6, disabling", MsgColors.WarnColor, true);
                        Main.config.NetworkValidated = NetworkStatus.V4Only;
                    }
                    else
                    {
                        Main.config.NetworkValidated = NetworkStatus.Success;
                    }
                }

                // Register (or just confirm registration) if we have a key or have not registered
                if (forceReg)
                {
                    // The registration dialog receives the first drive serial number and the key
                    // file name.
                    frmRegister frm = new frmRegister { LocalInfo = serialNumbers [0], KeyFile = keyFile };
                    frm.ShowDialog (this);

                    // Hang and ignore events while the dialog exists - hacky, but OK for this
                    while (frm.IsOpen)
                    {
                        // After ShowDialog returns, this keeps pumping messages every 500 ms until
                        // the form reports it is no longer open, so startup cannot continue while
                        // registration is still in progress.
                        Application.DoEvents ();
                        Thread.Sleep (500);
                    }

                    if ((Main.config.Key == null) && !frm.HasAccount)
                    {
                        // Startup ends only when registration left neither a key nor an account;
                        // with an account but no key, the key-fetch stage below gets one.
                        throw new StartupException ("fenviRex requires a client key to start.");
                    }
                }

                // If we need to get a new key, or our plan has expired
                Forms.Splash.ProgressLabel = "Checking fenviRex subcription";
                // keyInvalid starts true for a key that fails ClientKey.IsValid. For a valid key,
                // the account check is ORed in, so a true result from CheckAccount also forces a
                // new key to be fetched.
                bool keyInvalid = !ClientKey.IsValid (Main.config.Key);
                if (!keyInvalid)
                {
                    keyInvalid |= RequestSender.CheckAccount ();
                }
                // Treats a subscription ending within the next 48 hours as expired; a SubExpiry 36
                // hours away is below UtcNow plus two days and triggers the prompt. Answering Yes
                // opens the purchase page on the configured server and ends startup with an empty
                // message. Answering No marks the key Expired locally and continues.
                DateTime minExpiry = DateTime.UtcNow.AddDays (2);
                if ((Main.config.Key != null) && (Main.config.Key.Status == UserStatus.Activated) && (Main.config.Key.SubExpiry < minExpiry) && !keyInvalid)
                {
                    if (MessageBox.Show ("Your fenviRex subscription has expired. Do you want to renew it?", "Subscription Expired", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                    {
                        Process.Start (String.Format ("https://{0}/buy.do?login=1", Main.config.HTTPServer));
                        throw new StartupException (String.Empty);
                    }

                    Main.config.Key.Status = UserStatus.Expired;
                }

                // For developers (or in a beta), check key expiry
                if (!keyInvalid && (Main.config.Key.HasRole ("Developer") || (Main.Beta != 0)))
                {
                    // Runs only for Developer-role keys or when Main.Beta is non-zero. Less than
                    // 24 hours left, including an expiry already past, which gives a negative
                    // total, shows the expiry date and lets the user choose to fetch a new key.
                    if ((Main.config.Key.KeyExpiry - DateTime.UtcNow).TotalHours < 24)
                    {
                        MessageBox.Show (String.Format ("Your fenviRex key will expire on {0}.", Main.config.Key.KeyExpiry.ToLongDateString ()), "Key Expiring", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        keyInvalid = MessageBox.Show ("Do you want to fetch a new key?", "Update Client Key", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes;
                    }
                }

                // The credentials dialog is shown up front only when the saved user name or
                // password is blank. Cancelling it skips the request entirely, leaving the
                // validity check after the loop to decide.
                if (keyInvalid)
                {
                    frmCredentials fc = new frmCredentials ("In order to get your fenviRex client key, you must enter your fenviRex user ID and password below.");
                    fc.Credentials = Main.config.Credentials;
                    bool connResult = true;
                    if (String.IsNullOrEmpty (fc.Credentials.Password) || String.IsNullOrEmpty (fc.Credentials.UserName))
                    {
                        if (fc.ShowDialog () == DialogResult.OK)
                        {
                            Main.config.Credentials = fc.Credentials;
                        }
                        else
                        {
                            connResult = false;
                        }
                    }

                    // Each pass requests a key for the first drive serial number. A response that
                    // decodes is written unchanged to the key file for the next start and ends the
                    // loop. An empty response or a decode error re-prompts for credentials, and
                    // cancelling that prompt also ends the loop.
                    while (connResult)
                    {
                        Forms.Splash.ProgressLabel = "Updating fenviRex client key";
                        string enc = RequestSender.RequestKey (serialNumbers [0]);
                        if (!String.IsNullOrEmpty (enc))
                        {
                            try
                            {
                                using (StringReader sr = new StringReader (enc))
                                {
                                    string salt = sr.ReadLine ();
                                    string crypt = sr.ReadLine ();
                                    KeyReader reader = new KeyReader (Main.config.AESKey, Main.config.AESSalt, salt);
                                    Main.config.Key = reader.Decode (crypt);

                                    // OK, now write out our secret for next time
                                    using (StreamWriter sw = new StreamWriter (Path.Combine (Main.config.AppData, keyFile)))
                                    {
                                        // Reached only after Decode succeeded, so a response that
                                        // cannot be decoded never overwrites the existing key
                                        // file.
                                        sw.Write (enc);
                                    }
                                    connResult = false;
                                }
                            }
                            catch (Exception ex)
                            {
                                ShowMessage (String.Format ("Error reading key - {0}", ex.Message), MsgColors.WarnColor, true);
                            }
                        }

                        if (connResult)
                        {
                            connResult = fc.ShowDialog () == DialogResult.OK;
                            if (connResult)
                            {
                                Main.config.Credentials = fc.Credentials;
                            }
                        }
                    }

                    if (!ClientKey.IsValid (Main.config.Key))
                    {
                        // Whichever way the loop ended, startup stops here unless a valid key was
                        // obtained.
                        throw new StartupException ("fenviRex requires a client key to start.");
                    }
                }

                // If we've got a key (at this point we should), display the user name
                if (ClientKey.IsValid (Main.config.Key))
                {
                    // The key's user name overrides the saved credentials' user name, which in
                    // turn makes the update check below possible.
                    txtUserID.Text = Main.config.Key.User;
                    Main.config.Credentials.UserName = Main.config.Key.User;
                    lblHasKey.Visible = true;
                    lblAcctStatus.Text = Main.config.Key.Status.ToString ().ToUpper ();
                    // Any status other than Activated, such as the Expired status set above, is
                    // shown in the warning color.
                    lblAcctStatus.ForeColor = (Main.config.Key.Status != UserStatus.Activated) ? MsgColors.WarnColor : MsgColors.TextColor;
                }

                // Trial mode expired - inform the user that they can do more, but not for free
                if ((Main.config.Key.Status == UserStatus.Expired) && Main.config.EvalComplete)
                {
                    // Applies only when the key is Expired and the evaluation is recorded as
                    // complete; the status label then shows EVALUATION COMPLETE in the error color
                    // instead of the plain status.
                    ShowMessage ("Thanks for evaluating fenviRex! We hope you enjoy our service and find it of value.", MsgColors.SysMsgColor, true);
                    ShowMessage (String.Format ("You have completed and logged your {0} free fenviRex evaluation flights.", Main.config.EvalFlights), MsgColors.SysMsgColor, true);
                    ShowMessage ("You cannot log further flights unless you purchase a fenviRex subscription!", MsgColors.ErrorColor, true);
                    lblAcctStatus.Text = "EVALUATION COMPLETE";
                    lblAcctStatus.ForeColor = MsgColors.ErrorColor;
                }

                // Some preflight checks, make sure user has full control over folders
                Forms.Splash.ProgressLabel = "Checking file permissions";
                if (!BaseConfiguration.CanWrite (Main.config.AppData))
                {
                    ShowMessage (String.Format ("Cannot write to {0}", Main.config.AppData), MsgColors.WarnColor, true);
                }
                if (!BaseConfiguration.CanWrite (Main.config.CommonData))
                {
                    ShowMessage (String.Format ("Cannot write to {0}", Main.config.CommonData), MsgColors.WarnColor, true);
                }

                // The failure timer is used for repeating reports if we don't
                // have a connection established for the server.
                tmrFailures.Tag = new Random ();
                // Registers the timers by name and disables them all; tmrStartCheck is re-enabled
                // at the end of startup only when conditions allow. tmrFailures carries a Random
                // in its Tag.
                _timers.Add ("Failures", tmrFailures);
                _timers.Add ("FlightTime", tmrFlightTime);
                _timers.Add ("StartCheck", tmrStartCheck);
                foreach (Timer t in _timers.Values)
                {
                    t.Enabled = false;
                }

                // Check for available updates
                bool hasCreds = !String.IsNullOrEmpty (Main.config.Credentials.UserName);
                // Updates are checked only with a known user name and some network, so V4Only
                // still allows the check. The installer path in the temp folder is shared by the
                // download, the UpdateDownloadedException and the leftover cleanup below.
                IncrementalUpdate iu = new IncrementalUpdate (Main.config.UpdateType);
                var installerEXE = Path.Combine (Path.GetTempPath (), "simFDRinc.exe");
                if (hasCreds && (Main.config.NetworkValidated != NetworkStatus.NoConnection))
                {
                    Forms.Splash.ProgressLabel = "Checking for new versions";

                    ShowDebugMessage (String.Format ("Checking for update at {0}", iu.UpdateCheckURL), true);
                    bool hasUpdates = iu.CheckForUpdate ();
                    bool isDownloaded = false;
                    // The dialog defaults to No, so pressing Enter declines the upgrade.
                    if (hasUpdates && (MessageBox.Show ("A fenviRex update is available. Do you want to upgrade?", "Update Available", MessageBoxButtons.YesNo, MessageBoxIcon.Information, MessageBoxDefaultButton.Button2) == DialogResult.Yes))
                    {
                        Forms.Splash.ProgressLabel = "Downloading fenviRex Update";
                        bool okToGet = true;
                        // Credentials are requested only when the password is blank, and
                        // cancelling skips the download. The request itself authenticates with the
                        // key's User and AuthInfo, not with these credentials.
                        if (String.IsNullOrEmpty (Main.config.Credentials.Password))
                        {
                            frmCredentials fc = new frmCredentials ("In order to download the fenviRex update, you must enter your user ID and password below.");
                            fc.Credentials = Main.config.Credentials;
                            if (fc.ShowDialog () == DialogResult.OK)
                            {
                                Main.config.Credentials = fc.Credentials;
                            }
                            else
                            {
                                okToGet = false;
                            }
                        }

                        ShowMessage (String.Format ("Downloading Installer at {0}", iu.InstallerURL), MsgColors.WarnColor, true);
                        BackgroundWorker bw = new BackgroundWorker { WorkerSupportsCancellation = true };
                        bw.DoWork += (snd, ea) =>
                        {
                            // Timeout (3500 ms) limits waiting for the response, and
                            // ReadWriteTimeout (5000 ms) limits each read of the body.
                            HttpWebRequest wc = (HttpWebRequest)WebRequest.Create (iu.InstallerURL);

                            wc.Method = "GET";
                            wc.Credentials = new NetworkCredential (Main.config.Key.User, Main.config.Key.AuthInfo);
                            wc.UserAgent = String.Format ("fenviRex v{0}", Main.config.Version);
                            wc.PreAuthenticate = true;
                            wc.Timeout = 3500;
                            wc.ReadWriteTimeout = 5000;
                            // The password is logged as asterisks, one per character, so only its
                            // length appears.
                            ShowDebugMessage (String.Format ("Using credentials {0} / {1}", Main.config.Key.User, new string ('*', Main.config.Key.AuthInfo.Length)), true);

                            Forms.Splash.DownloadProgress = 0;
                            TaskTimer tt = new TaskTimer ();
                            long count = 0L;
                            tt.Start ();
                            // Exceptions are stored in ea.Result instead of propagating, so the
                            // completion handler can tell a failure apart from a cancellation or a
                            // success.
                            try
                            {
                                using (var resp = wc.GetResponse () as HttpWebResponse)
                                {
                                    DateTime lastUpdate = DateTime.UtcNow;
                                    long total;
                                    // When Content-Length is missing or not a number, a fixed size
                                    // is passed to the splash as the expected total instead.
                                    Forms.Splash.DownloadSize = Int64.TryParse (resp.GetResponseHeader ("Content-Length"), out total) ? total : 3600000;
                                    using (FileStream file = new FileStream (installerEXE, FileMode.Create, FileAccess.Write))
                                    using (Stream s = resp.GetResponseStream ())
                                    {
                                        // Always a careful man ...
                                        byte[] buffer = new byte[16384];
                                        // Reads one block ahead: the first read happens before the
                                        // loop, and each pass writes the block it has, then reads
                                        // the next. A zero-length read or a cancellation request
                                        // ends the loop, and cancelling can leave a partial
                                        // installer on disk.
                                        int received = s.Read (buffer, 0, buffer.Length);
                                        while ((received > 0) && !bw.CancellationPending)
                                        {
                                            count += received;
                                            file.Write (buffer, 0, received);

                                            // Very, very careful man
                                            received = s.Read (buffer, 0, buffer.Length);

                                            // Progress updates are throttled to one per 150 ms,
                                            // except when the byte count reaches the expected
                                            // total.
                                            DateTime now = DateTime.UtcNow;
                                            if ((now - lastUpdate).TotalMilliseconds > 150 || (count >= total))
                                            {
                                                Forms.Splash.DownloadProgress = count;
                                                lastUpdate = now;
                                            }
                                        }

                                        // Setting ea.Cancel is what makes RunWorkerCompleted see
                                        // Cancelled after the loop stopped on a cancellation
                                        // request.
                                        ea.Cancel = bw.CancellationPending;
                                    }
                                }
                            }
                            catch (Exception wex)
                            {
                                // Nothing to do with an exception, just tell the main form
                                ea.Result = wex;
                            }
                            finally
                            {
                                // The timing message is logged in every case, including failures
                                // and cancellations, using whatever byte count was reached.
                                tt.Stop ();

                                double ms = tt.Last / 10000;
                                // Bytes per millisecond equal thousand-byte units per second, so
                                // 3,000,000 bytes in 1500 ms is reported as 2000.00 KB/sec.
                                double dlrate = (count / ms);
                                ShowMessage (String.Format ("Installer download completed in {0}ms ({1}KB/sec)", ms.ToString ("###0"), dlrate.ToString ("###0.00")), MsgColors.TextColor, true);
                            }
                        };
                        bw.RunWorkerCompleted += (snd, ea) =>
                        {
                            // Resets the splash progress to -1 whatever the outcome.
                            Forms.Splash.DownloadProgress = -1;
                            if (!ea.Cancelled && (ea.Result is Exception))
                            {
                                Exception wex = ea.Result as Exception;
                                ShowMessage (String.Format ("Cannot download incremental installer - {0}", wex.Message), MsgColors.ErrorColor, true);
                                if (Main.config.Key.HasRole ("Developer"))
                                {
                                    ShowMessage (wex.StackTrace, MsgColors.ErrorColor, true);
                                }
                            }
                            else if (ea.Cancelled)
                            {
                                ShowMessage ("Upgrade Download canceled", MsgColors.ErrorColor, true);
                            }
                            else
                            {
                                // isDownloaded is a captured local. The wait below pumps messages
                                // with Application.DoEvents, which lets this handler run before
                                // the flag is tested after the wait.
                                isDownloaded = true;
                            }
                        };
                        if (okToGet)
                        {
                            bw.RunWorkerAsync ();

                            // Allow Splash to request the download be canceled
                            SpinWait.SpinUntil (() =>
                            {
                                Application.DoEvents ();
                                Thread.Sleep (150);
                                if (Forms.Splash.IsClicked)
                                {
                                    bw.CancelAsync ();
                                }
                                return !bw.IsBusy;
                            }, 600000);
                            if (bw.IsBusy)
                            {
                                bw.CancelAsync ();
                            }
                        }
                    }
                    if (isDownloaded)
                    {
                        // A completed download ends startup by throwing its installer path to the
                        // caller.
                        throw new UpdateDownloadedException (installerEXE);
                    }
                }

                // Reached when no update was downloaded, so any installer file still here,
                // including a partial download from a cancelled attempt just now, is removed. A
                // failed delete is only reported.
                if (File.Exists (installerEXE))
                {
                    // Leftover from prior attempt
                    try
                    {
                        ShowMessage ("Removing incremental installer", MsgColors.TextColor, true);
                        File.Delete (installerEXE);
                    }
                    catch (Exception)
                    {
                        ShowMessage (String.Format ("Cannot remove {0}", installerEXE), MsgColors.ErrorColor, true);
                    }
                }

                ShowProgress = false;
                Format.DistanceUnits = Main.config.DistanceUnits;
                Format.WeightUnits = Main.config.WeightUnits;

                // Show our version
                Version v = new Version (Application.ProductVersion);
                StringBuilder sb = new StringBuilder (Application.ProductName);
                sb.Append (String.Format (" version {0}.{1} (Build {2}", v.Major, v.Minor, v.Build));
                if (Environment.Is64BitProcess)
                {
                    sb.Append (" [64-bit]");
                }
                if (Main.config.IsDebug)
                {
                    sb.Append (" [Debug]");
                }
                ShowMessage (sb.Append (") started").ToString (), MsgColors.TextColor, true);

                // Find and load all Bridges implementing the Bridge interface
                Forms.Splash.ProgressLabel = "Searching for Simulator Bridges";
                // Every DLL beside the executable is loaded. Each concrete type implementing
                // Bridge is created with its parameterless constructor and registered with
                // Main.config.
                string[] dllFiles = Directory.GetFiles (Path.GetDirectoryName (Application.ExecutablePath), "*.dll");
                foreach (string dll in dllFiles)
                {
                    try
                    {
                        Assembly a = Assembly.LoadFrom (dll);
                        Type[] types = a.GetTypes ();
                        foreach (Type t in types)
                        {
                            // Matches the interface by its full name through GetInterface on each
                            // type, then skips interfaces and abstract types, which cannot be
                            // instantiated.
                            bool hasInterface = (t.GetInterface (typeof (Bridge).FullName) != null);
                            if (hasInterface && !t.IsInterface && !t.IsAbstract)
                            {
                                Bridge b = a.CreateInstance (t.FullName) as Bridge;
                                if (b != null)
                                {
                                    ShowMessage (String.Format ("Detected {0} Bridge to {1}", b.Name, b.SimulatorName), MsgColors.TextColor, true);
                                    Main.config.AddBridge (b);
                                }
                            }
                        }
                    }
                    catch (BadImageFormatException)
                    {
                        // Ignore - this is a native code image library
                    }
                    catch (FileLoadException)
                    {
                        // Ignore - this may be a signed native code image library (seen in installers only)
                    }
                    catch (Exception ex)
                    {
                        // A constructor that throws surfaces as TargetInvocationException, so it
                        // is unwrapped to report the bridge's own error. Such an error skips the
                        // rest of that DLL, but the other DLLs are still scanned.
                        if (ex is TargetInvocationException)
                        {
                            ex = ex.InnerException;
                        }
                        ShowMessage (String.Format ("{0} - {1}", ex.GetType ().Name, ex.Message), MsgColors.ErrorColor, true);
                        if (Main.config.Key.HasRole ("Developer"))
                        {
                            ShowMessage (ex.StackTrace, MsgColors.ErrorColor, true);
                        }
                    }
                }

                // If we found more than one bridge, see if we need to disambiguate.
                if (Main.config.Bridges.Count > 1)
                {
                    // With several bridges, the first one reporting Running is chosen. If none is
                    // running, SimBridge is left unchanged, so the selection dialog below decides.
                    // A single bridge is chosen whether or not it is running.
                    foreach (Bridge bridge in Main.config.Bridges)
                    {
                        if (bridge.Running)
                        {
                            ShowDebugMessage (String.Format ("{0} has simulator running", bridge.Name), true);
                            Main.config.SimBridge = bridge;
                            break;
                        }
                    }
                }
                else if (Main.config.Bridges.Count == 1)
                {
                    Main.config.SimBridge = Main.config.Bridges [0];
                }

                // If we still didn't find a running sim, or more than one running sim, ask
                Bridge fs = Main.config.SimBridge;
                // Asks when no bridge was chosen, or when the chosen bridge's simulator isn't
                // running and it supports more than one simulator. The version form is created on
                // demand, and its dialog is shown only when its count of simulator versions isn't
                // exactly one; otherwise its single choice is used directly.
                if ((fs == null) || ((fs != null) && !fs.Running && (fs.Simulators.Count > 1)))
                {
                    // Pick and / or verify our simulator and version
                    Forms.Splash.ProgressLabel = "Determining Simulator version";
                    if (Forms.Version == null)
                    {
                        Forms.Version = new frmFSVersion ();
                    }
                    if (Forms.Version.FSVersionCount != 1)
                    {
                        Forms.Version.ShowDialog (this);
                    }

                    // FindBridge may return null for the selected simulator, in which case the
                    // bridge connection and update profile stages are skipped.
                    Main.config.SimBridge = Main.config.FindBridge (Forms.Version.Simulator);
                    fs = Main.config.SimBridge;
                    ShowDebugMessage (String.Format ("User selected simulator {0} of {1}, using {2}", Forms.Version.Simulator, (fs != null) ? String.Join (",", fs.Simulators) : String.Empty, fs?.Name), true);
                    if (fs != null)
                    {
                        fs.SimulatorVersion = Forms.Version.Simulator;
                    }

                    // Release in case it's still alive
                    Forms.Version.Dispose ();
                    Main.rsrcMgr.ReleaseAllResources ();
                }

                if (fs != null)
                {
                    // Test our sim bridge (which means running it, and making sure it is compatible)
                    var v2 = fs.GetType ().Assembly.GetName ().Version;
                    // The detailed four-part version is printed only when several bridges exist;
                    // MinorRevision is the low 16 bits of the revision number.
                    ShowDebugMessage (String.Format ("Using {0} Bridge v{1}", fs.Name, v2), true);
                    if (Main.config.Bridges.Count > 1)
                    {
                        // In other cases, we already alert on choice of bridge, so no duplication is needed
                        ShowMessage (String.Format ("Using {0} Bridge v{1}.{2}.{3}.{4}", fs.Name, v2.Major, v2.Minor, v2.Build, v2.MinorRevision), MsgColors.TextColor, false);
                    }

                    // Show useful log entries from the sim bridge
                    if (fs.Running && !fs.Connected)
                    {
                        ((Loggable)fs).LogEntry += LogEntry;

                        // Connects only a bridge whose simulator is running and isn't connected
                        // yet, after subscribing to its log entries. Aircraft information is
                        // copied only if the connection succeeded.
                        Forms.Splash.ProgressLabel = String.Format ("Connecting to {0}", fs.Name);
                        fs.Connect (null);

                        // Some simulators need to hand off a configuration block
                        if (fs.Connected)
                        {
                            Main.acInfo = fs.AircraftInformation;
                        }
                    }
                }

                // Make sure we can write to the simulator's files folder
                if (!String.IsNullOrEmpty (Main.config.FSFiles) && !BaseConfiguration.CanWrite (Main.config.FSFiles))
                {
                    // An empty simulator files folder skips this check, but an unwritable one ends
                    // startup.
                    throw new StartupException (String.Format ("Cannot write to {0}", Main.config.FSFiles));
                }

                // Set update profile
                if (fs != null)
                {
                    // The first matching branch wins. Turbo needs NoTurboMode off and more than 1
                    // core for FS9, more than 2 for FSX and the XP versions, and more than 3 for
                    // the P3D versions. For example, FSX on 2 cores gets FSXDefault and P3D on 4
                    // cores gets P3DTurbo. FS9 without turbo matches no branch, so the existing
                    // profile stays.
                    SimVersion vcheck = fs.SimulatorVersion;
                    bool isP3D = ((vcheck == SimVersion.P3D) || (vcheck == SimVersion.P3D) || (vcheck == SimVersion.P3Dx64));
                    bool isX = ((vcheck == SimVersion.XP10) || (vcheck == SimVersion.XP11));
                    if ((vcheck == SimVersion.FS9) && !Main.config.NoTurboMode && (Main.config.SysInfo.TotalCores > 1))
                    {
                        Main.config.Updates = UpdateProfile.FS9Turbo;
                    }
                    else if ((vcheck == SimVersion.FSX) && !Main.config.NoTurboMode && (Main.config.SysInfo.TotalCores > 2))
                    {
                        Main.config.Updates = UpdateProfile.FSXTurbo;
                    }
                    else if (vcheck == SimVersion.FSX)
                    {
                        Main.config.Updates = UpdateProfile.FSXDefault;
                    }
                    else if (isP3D && !Main.config.NoTurboMode && (Main.config.SysInfo.TotalCores > 3))
                    {
                        Main.config.Updates = UpdateProfile.P3DTurbo;
                    }
                    else if (isP3D)
                    {
                        Main.config.Updates = UpdateProfile.P3DDefault;
                    }
                    else if (isX && !Main.config.NoTurboMode && (Main.config.SysInfo.TotalCores > 2))
                    {
                        Main.config.Updates = UpdateProfile.XPTurbo;
                    }
                    else if (isX)
                    {
                        Main.config.Updates = UpdateProfile.XPDefault;
                    }
                }

                // Set Update frequency based on core availability
                UpdateProfile up = Main.config.Updates;
                // The chosen profile supplies the position report interval and the flight time
                // timer interval.
                PositionUpdateInterval = up.LoDefPositionUpdate;
                tmrFlightTime.Interval = up.FlightTimeUpdate;
                if (up.Turbo)
                {
                    ShowDebugMessage (String.Format ("{0} Cores, Turbo Mode ON", Main.config.SysInfo.TotalCores), true);
                }

                if (Main.config.IsWindowsAdmin)
                {
                    ShowMessage ("Running as Administrator", MsgColors.WarnColor, true);
                }

                // If ActiveSky integration is available, then start it up
                ActiveSkyVersion actVer = ActiveSky.SnapshotValid;
                bool hasActiveSky = ActiveSky.IsRunning;
                if (hasActiveSky)
                {
                    switch (actVer)
                    {
                    case ActiveSkyVersion.None:
                        break;
                    case ActiveSkyVersion.ASNext:
                        ShowMessage (String.Format ("ActiveSky ({0}) integration enabled", actVer), MsgColors.TextColor, true);
                        break;
                    default:
                        Task<string> t = new Task<string> (() =>
                        {
                            return ActiveSky.GetMode ();
                        });
                        t.ContinueWith (tr =>
                        {
                            string mode = tr.Result;
                            if (!String.IsNullOrEmpty (mode))
                            {
                                ShowMessage (String.Format ("ActiveSky {0} Weather: {1}", actVer, mode), MsgColors.TextColor, true);
                            }
                        });
                        t.Start ();
                        break;
                    }
                }

                // Load the static data from the server - but only as new as our config is
                bool hasData = false;
                // Server data is fetched only when the local configuration is out of date and some
                // network exists. A non-null reply is merged into the configuration and saved, and
                // hasData then skips loading from disk. A null reply falls back to the saved
                // files.
                if (!Main.config.IsConfigUpToDate && (Main.config.NetworkValidated != NetworkStatus.NoConnection))
                {
                    Forms.Splash.ProgressLabel = "Updating airport / equipment options";
                    Tuple<ICollection<Aircraft>, ICollection<Airport>> updates = RequestSender.RequestDataUpdate ();
                    if (updates != null)
                    {
                        foreach (Aircraft ac in updates.Item1)
                        {
                            Main.config.AddEquipment (ac);
                        }
                        foreach (Airport apt in updates.Item2)
                        {
                            Main.config.AddAirport (apt);
                        }
                        Main.config.SaveAirports ();
                        Main.config.SaveEquipment ();
                        hasData = true;
                    }
                }

                // Load any saved airport // equipment data 
                Forms.Splash.ProgressLabel = "Loading airport / equipment options";
                if (!hasData)
                {
                    Main.config.LoadAirports ();
                    Main.config.LoadEquipment ();
                }

                // Get filtered airports
                var filter = new AirportFilter (Main.pos, Main.config.AirportDistanceFilter, Main.config.AirportMinRunwayFilter, Main.config.AirportMaxRunwayFilter, Main.config.AirportOnlyPavedRunways);
                // Filters by distance from Main.pos, the minimum and maximum runway lengths, and
                // optionally paved runways only.
                List<Airport> airports = filter.Filter (Main.config.Airports);

                // If we know our position, sort the airports by distance
                if ((Main.pos != null) && (airports.Count > 0))
                {
                    // With a known position, departures are sorted by distance from the aircraft.
                    // The list is then re-sorted by distance from the nearest airport, the first
                    // entry after the first sort, to order the arrival choices.
                    airports.Sort (new GeoComparer (Main.pos));
                    Main.SetComboChoices (cboAirportD, airports, Main.info.AirportD, "-");
                    airports.Sort (new GeoComparer (airports [0]));
                    Main.SetComboChoices (cboAirportA, airports, Main.info.AirportA, "-");
                }
                else
                {
                    Main.SetComboChoices (cboAirportD, airports, Main.info.AirportD, "-");
                    Main.SetComboChoices (cboAirportA, airports, Main.info.AirportA, "-");
                }
                // The alternates are listed once an arrival airport is chosen; until then the list holds its "-" entry, which ResetFlightInfo and txtAirportL_Leave rely on
                if (cboAirportL.Items.Count == 0) Main.SetComboChoices (cboAirportL, null, null, "-");
                // The networks offered come from the client key.
                Networks = Main.config.Key.Networks;

                // Get the equipment choices - we're caching this data for speed of startup
                Main.SetComboChoices (cboEquipment, Main.config.EquipmentTypes, "-", "-");

                // Is the server available at all?
                if (Main.config.NetworkValidated != NetworkStatus.NoConnection)
                {
                    // Virtual Airlines
                    Forms.Splash.ProgressLabel = "Loading Virtual Airline profiles";
                    // Online, the virtual airline list is replaced with the server's and saved;
                    // offline, the saved list is loaded. The virtual airline controls are shown
                    // only when the combo holds more than its single "-" entry.
                    var vas = RequestSender.RequestVAs ();
                    Main.config.ClearVirtualAirlines ();
                    foreach (VirtualAirline va in vas)
                    {
                        Main.config.Add (va);
                    }
                    Main.config.SaveVirtualAirlines ();
                }
                else
                {
                    Main.config.LoadVirtualAirlines ();
                }
                Main.SetComboChoices (cboVA, Main.config.VirtualAirlines, "-", "-");
                lblVA.Visible = cboVA.Items.Count > 1;
                cboVA.Visible = cboVA.Items.Count > 1;

                SavedFlight sf = null;
                Forms.Splash.ProgressLabel = "Checking for flight in progress";
                // Only runs with a saved flight ID and an evaluation not yet complete. probs
                // collects the reasons shown if the flight cannot be resumed.
                string prior = Main.config.OldFlightID;
                if (!String.IsNullOrEmpty (prior) && !Main.config.EvalComplete)
                {
                    var probs = new List<string> ();
                    Forms.Splash.ProgressLabel = "Restoring saved flight data";
                    try
                    {
                        sf = DataPersist.RestoreFlightData (prior);
                        if (sf == null)
                        {
                            probs.Add (String.Format ("Cannot load saved flight {0} data", prior));
                        }
                    }
                    catch (PersistenceException ex)
                    {
                        // A PersistenceException is shown and recorded as a reason. Any other
                        // exception is only logged, leaving sf null with no reason added.
                        sf = null;
                        ShowMessage (ex.Message, MsgColors.ErrorColor, true);
                        probs.Add (ex.Message);
                    }
                    catch (Exception ex)
                    {
                        Main.LogError (new Error (ex), true, true, false);
                    }

                    // Test to see if prior flight was left behind by XP or by a crash
                    bool hasUserDir = !String.IsNullOrEmpty (Main.config.FSFiles);
                    // P3D versions use the FXML flight file and every other simulator uses FLT.
                    bool newFormat = (fs != null) && ((fs.SimulatorVersion == SimVersion.P3D) || (fs.SimulatorVersion == SimVersion.P3Dx64));
                    string flightFn = String.Format ("fenviRex Flight.{0}", newFormat ? "FXML" : "FLT");
                    // Without a simulator files folder (X-Plane's plug-in keeps the situation) the saved data decides
                    bool haveOldFlight = hasUserDir ? File.Exists (Path.Combine (Main.config.FSFiles, flightFn)) : (sf != null);
                    // With a files folder: file plus data means resume, and data without the file
                    // resumes only for a completed flight or a remote bridge, recording the
                    // missing file either way. For example, a missing file with FlightComplete set
                    // still asks to resume. A file without data does not resume.
                    if (hasUserDir)
                    {
                        if (!haveOldFlight && (sf != null))
                        {
                            // Only the end of a flight will retain a position and no .flt file
                            haveOldFlight = sf.FlightInfo.FlightComplete || ((fs != null) && fs.Remote);
                            probs.Add (String.Format ("Cannot find {0}", Path.Combine (Main.config.FSFiles, flightFn)));
                        }
                        else
                        {
                            // If we have a flight file and data, asssume all is well
                            haveOldFlight &= (sf != null);
                        }
                    }

                    if (haveOldFlight)
                    {
                        // Even a resumable flight needs the user's Yes; No records the refusal as
                        // a reason.
                        haveOldFlight = MessageBox.Show ("You apparently had a flight in progress. Do you want to resume it?\n\n(Make sure your Simulator is already started and an aircraft is loaded.)", "Resume Flight", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
                        if (!haveOldFlight)
                        {
                            probs.Add ("Restore Canceled by User");
                        }
                    }

                    if (haveOldFlight)
                    {
                        // A failed restore clears sf, so the status bar below shows the
                        // not-recording state.
                        if (!RestoreFlight (sf, prior))
                        {
                            sf = null;
                        }
                    }
                    else
                    {
                        // Lists the collected reasons and offers to delete the record; Yes clears
                        // the saved flight code and deletes the saved flight data.
                        string msg = String.Format ("Flight {0} could not be restored:\n\n{1}\nDo you want to delete this partial flight record?", prior, String.Join (Environment.NewLine, probs));
                        sf = null;
                        if (MessageBox.Show (msg, "Delete Partial Flight", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            Configuration.SaveFlightCode (String.Empty);
                            DataPersist.DeleteSavedFlight (prior, true);
                        }
                    }
                }

                // Enable main menu and action buttons where possible.
                UpdateSettingsMenu ();
                // Refreshes menus, flight details and button states from the state settled above.
                UpdateFlightInfo ();
                SetButtonMenuStates ();
                // The status bar shows a recording state with the position count and flight time
                // only when a flight was restored.
                if (sf == null)
                {
                    FlightPhaseName = String.Empty;
                    sbMain.Items [(int)StatusSegments.Status].Text = "Status: Not recording";
                    sbMain.Items [(int)StatusSegments.Position].Text = "Last Position Report: N/A";
                    sbMain.Items [(int)StatusSegments.FlightTime].Text = "Flight Time: N/A";
                }
                else
                {
                    FlightPhaseName = Main.info.PhaseName;
                    sbMain.Items [(int)StatusSegments.Status].Text = String.Format ("Status: Recording ({0} Positions)", Main.positions.Size);
                    sbMain.Items [(int)StatusSegments.Position].Text = String.Format ("Last Position Report: {0}", DateTime.Now.ToString ("HH:mm:ss"));
                    sbMain.Items [(int)StatusSegments.FlightTime].Text = String.Format ("Flight Time: {0}", Main.info.UpdateFlightTime (1, 0));
                }

                Forms.Splash.ProgressLabel = String.Empty;
                if (sf == null)
                {
                    // And hold up the splash screen for more attention
                    for (short i = 0; (i <= 1250) && !Forms.Splash.IsClicked; i += 50)
                    {
                        // Fades the splash screen only when no flight was restored. The loop runs
                        // 26 steps of 50 ms, lowering opacity by 0.04 each with a floor of 0.01;
                        // from full opacity it reaches the floor on step 25. A click on the splash
                        // screen ends the fade early.
                        Forms.Splash.Opacity = Math.Max (0.01, Forms.Splash.Opacity - 0.04);
                        Application.DoEvents ();
                        Thread.Sleep (50);
                    }
                }
                Cursor = Cursors.Default;

                // Status has changed, there may be more to do.
                mnuUpdateDataFiles.Enabled = (Main.config.NetworkValidated != NetworkStatus.NoConnection);
                // Data file updates need some network, and submitting saved flights needs saved
                // flights and an evaluation not yet complete.
                mnuSubmitFlight.Visible = DataPersist.HasSavedFlights && !Main.config.EvalComplete;
                tmrStartCheck.Tag = null;
                // The start-check timer runs only with a connected bridge and no restored flight,
                // starting from a cleared Tag.
                tmrStartCheck.Enabled = (fs != null) && (sf == null) && fs.Connected;
                cmdStartStopFlight.Enabled = !Main.config.EvalComplete;
                txtCmd.Select ();
            }
            finally
            {
                (host as IDisposable)?.Dispose ();
            }
        }
    }
}
