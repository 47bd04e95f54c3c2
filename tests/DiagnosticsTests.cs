/*
 * End-to-end tests of the running main window's diagnostics and housekeeping: ping, a refused key
 * request, error reporting, About, tray minimise and restore, the status log menu, command
 * history, exit during a flight and registration. They reach designer fields and event handlers
 * through reflection and run control work on the UI thread through the shared App fixture.
 * Server-side effects are read from the test server's state document. Each test changes global
 * state such as Main.config, Main.info and the error window, and puts it back in a finally block,
 * because the fixture's one window and configuration outlive each test.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace FenviRex.Tests {
    [Collection("App")]
    public class DiagnosticsTests {
        /// <summary>
        /// Matches private as well as public instance members, so designer fields and private
        /// handlers can be reached.
        /// </summary>
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        readonly App _app;
        public DiagnosticsTests(App app) => _app = app;

        /// <summary>
        /// Reads a named instance field and casts it, for example F&lt;ListView&gt;(Forms.Error,
        /// "lstErrors"); the cast throws if the field's type differs.
        /// </summary>
        static T F<T>(object o, string field) => (T)o.GetType().GetField(field, Any).GetValue(o);
        // A form's event handler, called as its control calls it
        static void On(object form, string handler, EventArgs e = null) {
            // Reflection wraps anything the handler throws in TargetInvocationException.
            // Rethrowing the inner exception through ExceptionDispatchInfo keeps its own stack, so
            // a failure reads as the handler's.
            try { form.GetType().GetMethod(handler, Any).Invoke(form, new object[] { form, e ?? EventArgs.Empty }); }
            catch (TargetInvocationException x) { ExceptionDispatchInfo.Capture(x.InnerException).Throw(); }
        }
        /// <summary>
        /// One click-args value with no link, passed to every link handler here.
        /// </summary>
        static readonly LinkLabelLinkClickedEventArgs Link = new LinkLabelLinkClickedEventArgs(null);
        /// <summary>
        /// The error reports the test server has received so far, in arrival order; tests count it
        /// before an upload and index the new entry after.
        /// </summary>
        static IList Errors => (IList)((IDictionary<string, object>)App.Server("stub/state"))["errors"];
        ListView ErrorList => F<ListView>(Forms.Error, "lstErrors");

        [DllImport("libX11")] static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11")] static extern IntPtr XInternAtom(IntPtr dpy, string name, bool onlyIfExists);
        [DllImport("libX11")] static extern int XChangeProperty(IntPtr dpy, IntPtr w, IntPtr prop, IntPtr type, int format, int mode, IntPtr[] data, int n);
        [DllImport("libX11")] static extern int XCloseDisplay(IntPtr dpy);
        // A window manager's part of a minimize or restore, for an X server without one: it marks
        // the window _NET_WM_STATE_HIDDEN or not, where Mono reads the window state
        static void Iconified(IntPtr handle, bool hidden) {
            // Mono's internal Hwnd type maps a form handle to its native data; its whole_window
            // field is the X window that carries the state property.
            Type hwnd = typeof(Form).Assembly.GetType("System.Windows.Forms.Hwnd");
            var window = (IntPtr)hwnd.GetField("whole_window", Any).GetValue(hwnd.GetMethod("ObjectFromHandle").Invoke(null, new object[] { handle }));
            IntPtr dpy = XOpenDisplay(IntPtr.Zero);
            // Mode 0 replaces the property. When hidden it holds one 32-bit atom,
            // _NET_WM_STATE_HIDDEN; when shown it holds zero elements, which clears the state.
            XChangeProperty(dpy, window, XInternAtom(dpy, "_NET_WM_STATE", false), (IntPtr)4 /* ATOM */, 32, 0, new[] { XInternAtom(dpy, "_NET_WM_STATE_HIDDEN", false) }, hidden ? 1 : 0);
            // Each call opens its own display connection and closes it straight after.
            XCloseDisplay(dpy);
        }

        // Typed in the command box and sent with Enter
        void Type(string cmd) => _app.Ui(() => {
            var box = _app.Get<TextBox>("txtCmd");
            box.Text = cmd;
            // '\r' is the character the key handler treats as Enter.
            _app.Call("txtCmd_KeyPress", box, new KeyPressEventArgs('\r'));
        });
        /// <summary>
        /// Polls the log for the text and fails after ms milliseconds with the whole log in the
        /// message.
        /// </summary>
        void WaitLog(string text, int ms = 15000) => App.WaitFor(() => _app.Log.Contains(text), ms, () => "no \"" + text + "\" in\n" + _app.Log);
        // Leaves the error window empty and hidden
        void ClearErrors() => _app.Ui(() => { ErrorList.Items.Clear(); Forms.Error.Hide(); });

        [Fact]
        public void PingLooksUpAndProbesTheServer() {
            Type(".ping");
            WaitLog("Pinging localhost [127.0.0.1]...");
            // The reply time may be shown as "<1ms" or "=Nms", so the pattern accepts either.
            App.WaitFor(() => Regex.IsMatch(_app.Log, @"REPLY: bytes=128 time(<1|=\d+)ms TTL=\d+"), 15000, () => _app.Log);
        }

        // The key server refuses: the program says so and keeps its key
        [Fact]
        public void NewKeyIsRefused() {
            // The key reference is kept so Assert.Same can show the refusal left it in place.
            ClientKey key = Main.config.Key;
            Type(".newkey");
            WaitLog("Error loading fenviRex key - Forbidden");
            WaitLog("New fenviRex Client Key Request Fail.");
            Assert.Same(key, Main.config.Key);
            Assert.False(File.Exists(Path.Combine(Main.config.AppData, "fenvirex.key")));
        }

        // Help > Error Submission Test: the error is listed with its details, copied and sent to /error.ws
        [Fact]
        public void ErrorWindowListsCopiesAndSendsTheReport() {
            // The window starts empty, so Single() sees only the test error; sent is the server's
            // count, so Errors[sent] is this upload's report.
            ClearErrors();
            int sent = Errors.Count;
            try {
                _app.Click("mnuErrorTest_Click");
                _app.Ui(() => {
                    Assert.True(Forms.Error.Visible);
                    ListViewItem item = ErrorList.Items.Cast<ListViewItem>().Single();
                    Assert.Equal("Exception", item.SubItems[1].Text); // an Error from an exception is titled by its type
                    Assert.NotNull(((Error)item.Tag).SystemInformation);
                    item.Selected = true;
                    Assert.Equal("Exception", F<Label>(Forms.Error, "lblErrorText").Text);
                    Assert.False(F<TextBox>(Forms.Error, "txtException").Visible);
                    // Details shows the exception box, which holds the stack trace naming the menu
                    // handler.
                    On(Forms.Error, "lnkDetails_Click", Link);
                    Assert.True(F<TextBox>(Forms.Error, "txtException").Visible);
                    Assert.Contains("mnuErrorTest_Click", F<TextBox>(Forms.Error, "txtException").Text);
                    On(Forms.Error, "linkCopy_LinkClicked", Link);
                    string copied = Clipboard.GetText();
                    // The copied report uses \n line breaks between its titled sections.
                    Assert.Contains("Error Title: fenviRex Error Console\n\nError Message: Exception\n\nTarget Site:", copied);
                    Assert.Contains("mnuErrorTest_Click", copied);
                    On(Forms.Error, "lnkUpload_LinkClicked", Link);
                });
                // Dialogs are recorded as "Title|Message".
                Assert.Contains("Errors Reported|Error successfully reported to fenviRex.", _app.Dialogs.Seen());
                var report = (IDictionary<string, object>)Errors[sent];
                Assert.Equal("Exception (Exception Message: Error Submission Test)", report["msg"]);
                Assert.Contains("mnuErrorTest_Click", (string)report["stackDump"]);
                Assert.Equal("FSX", report["fsVersion"]);
                Assert.Contains("cpu=", (string)report["stateData"]); // SystemInfo
                // A successful upload empties the list and hides the window.
                Assert.Equal(0, _app.Ui(() => ErrorList.Items.Count));
                Assert.False(_app.Ui(() => Forms.Error.Visible));

                // The window comes back for the next error
                _app.Click("mnuErrorTest_Click");
                Assert.True(_app.Ui(() => Forms.Error.Visible && ErrorList.Items.Count == 1));
            } finally { ClearErrors(); }
        }

        // A report that cannot be sent stays listed for another try
        [Fact]
        public void ErrorReportThatCannotBeSentStaysListed() {
            string server = Main.config.HTTPServer;
            ClearErrors();
            try {
                _app.Click("mnuErrorTest_Click");
                // Nothing listens on port 1 of this machine, so the upload fails to connect; the
                // old server is put back in finally.
                Main.config.HTTPServer = "localhost:1"; // nothing listens there
                _app.Ui(() => On(Forms.Error, "lnkUpload_LinkClicked", Link));
                Assert.Contains("Error|There was a communications problem reporting the error to fenviRex.", _app.Dialogs.Seen());
                // After the failure the report is still listed, the upload link is enabled again
                // and the window stays shown.
                Assert.True(_app.Ui(() => ErrorList.Items.Count == 1 && F<LinkLabel>(Forms.Error, "lnkUpload").Enabled && Forms.Error.Visible));
            } finally {
                Main.config.HTTPServer = server;
                ClearErrors();
            }
        }

        // Help > About, closed with OK, opens again
        [Fact]
        public void AboutOpensAgainAfterItWasClosed() {
            _app.Click("mnuHelpAbout_Click");
            _app.Ui(() => {
                Assert.True(Forms.About.Visible);
                Assert.StartsWith("Version ", F<Label>(Forms.About, "lblVersion").Text);
                // OK hides the About form.
                F<Button>(Forms.About, "btnOK").PerformClick();
                Assert.False(Forms.About.Visible);
            });
            _app.Click("mnuHelpAbout_Click");
            _app.Ui(() => {
                // The second open must show a usable, undisposed form.
                Assert.True(Forms.About.Visible && !Forms.About.IsDisposed);
                Forms.About.Close();
            });
        }

        // Minimize to the tray and back, the status log's menu, and the command history
        [Fact]
        public void WindowTrayLogMenuAndHistory() {
            bool hide = Main.config.HideWhenMinimized;
            string log = _app.Log;
            try {
                // With HideWhenMinimized on, a minimised window goes to the tray and leaves the
                // taskbar.
                Main.config.HideWhenMinimized = true;
                var tray = _app.Get<NotifyIcon>("notifyIcon1");
                int loads = 0;
                // Counts Load runs, so the check after the loop can show the window was not
                // recreated.
                _app.Ui(() => _app.Window.Load += (s, e) => loads++);
                // Each way back from the tray is tried after its own minimise: the tray menu's
                // Restore, then a double click on the icon.
                foreach (string restore in new[] { "mnuSysTrayRestore_Click", "notifyIcon1_DoubleClick" }) {
                    _app.Ui(() => _app.Window.WindowState = FormWindowState.Minimized); // the minimize button
                    IntPtr handle = _app.Ui(() => _app.Window.Handle);
                    // Without a window manager, marking the X window hidden is what lets Mono see
                    // it as minimised.
                    Iconified(handle, true);
                    App.WaitFor(() => _app.Ui(() => tray.Visible && !_app.Window.Visible), 5000, () => "not in the tray"); // hidden: out of the taskbar too
                    _app.Click(restore);
                    // The hidden mark is taken off again, as a window manager would do on restore.
                    Iconified(handle, false);
                    App.WaitFor(() => _app.Ui(() => !tray.Visible && _app.Window.ShowInTaskbar && _app.Window.Visible && _app.Window.WindowState == FormWindowState.Normal), 5000, () => restore);
                }
                Assert.Equal(0, loads); // the window was not remade: under Mono that runs Load, the start-up, again

                // The status log's menu
                _app.Ui(() => {
                    var rtf = _app.Get<RichTextBox>("rtfText");
                    _app.Window.ShowMessage("Diagnostics log line", Color.Black, false);
                    _app.Click("mnuRTFSelectAll_Click");
                    // CRs are stripped from both sides, so line endings do not decide the
                    // comparison.
                    Assert.Equal(rtf.Text.Replace("\r", ""), rtf.SelectedText.Replace("\r", ""));
                    Assert.True(_app.Get<ToolStripMenuItem>("mnuRTFCopy").Available);
                    _app.Click("mnuRTFCopy_Click");
                    // Copy puts the selection on the clipboard as RTF.
                    Assert.Contains("Diagnostics log line", Clipboard.GetText(TextDataFormat.Rtf));
                    // Nothing is selected, so Copy All must copy the whole log by itself.
                    rtf.Select(0, 0);
                    _app.Click("mnuRTFCopyAll_Click");
                    Assert.Contains("Diagnostics log line", Clipboard.GetText(TextDataFormat.Rtf));
                    _app.Click("mnuRTFClearAll_Click");
                    Assert.Equal("", rtf.Text);
                });

                // Shift+Up/Down walk the commands typed
                Type(".help");
                // The unknown command is awaited so both commands are in the history before it is
                // walked.
                Type(".nosuch");
                WaitLog("Unknown command - nosuch");
                // Each Shift+Up steps to an older command and each Shift+Down to a newer one.
                // Stepping past the newest leaves the box empty.
                var walked = _app.Ui(() => new[] { Keys.Up, Keys.Up, Keys.Down, Keys.Down }.Select(k => {
                    _app.Call("txtCmd_KeyDown", _app.Get<TextBox>("txtCmd"), new KeyEventArgs(k | Keys.Shift));
                    return _app.Get<TextBox>("txtCmd").Text;
                }).ToArray());
                Assert.Equal(new[] { ".nosuch", ".help", ".nosuch", "" }, walked);
            } finally {
                Main.config.HideWhenMinimized = hide;
                // The selection is cleared before the saved log text is put back.
                _app.Ui(() => { var rtf = _app.Get<RichTextBox>("rtfText"); rtf.Select(0, 0); rtf.Text = log; });
            }
        }

        // File > Exit in a flight asks; No keeps window and flight. What FormClosed saves: the window
        // position, read back at the next start, and the settings
        [Fact]
        public void ExitDuringAFlightAsksAndSavesPositionAndSettings() {
            FlightData info = Main.info;
            Point at = _app.Ui(() => _app.Window.Location);
            bool hide = Main.config.HideWhenMinimized;
            try {
                // A flight marked in progress makes Exit ask Abort Flight.
                Main.info = new FlightData { InFlight = true };
                _app.Dialogs.Answer("Abort Flight", DialogResult.No);
                _app.Click("mnuFlightExit_Click");
                Assert.Contains(_app.Dialogs.Seen(), d => d.StartsWith("Abort Flight|You have not yet completed this flight!"));
                Assert.True(_app.Ui(() => _app.Window.Visible && !_app.Window.IsDisposed) && Main.info.InFlight);

                // The setting is flipped so the registry check can only pass if this save wrote
                // it.
                Main.config.HideWhenMinimized = !hide;
                _app.Ui(() => {
                    _app.Window.Location = new Point(61, 47);
                    Forms.Position.Save(_app.Window);
                    Main.config.Save();
                    _app.Window.Location = new Point(200, 150);
                    // The true argument loads the position the way start-up does, so the earlier
                    // Save must bring back (61, 47).
                    Forms.Position.Load(_app.Window, true); // as start-up does
                    Assert.Equal(new Point(61, 47), _app.Window.Location);
                });
                using (RegistryKey k = Registry.CurrentUser.OpenSubKey(BaseConfiguration.SettingsRegKey))
                    Assert.Equal(!hide, Convert.ToBoolean(k.GetValue("HideWhenMinimized")));
            } finally {
                Main.info = info;
                // The Abort Flight answer goes back to Yes for later tests.
                _app.Dialogs.Answer("Abort Flight", DialogResult.Yes);
                Main.config.HideWhenMinimized = hide;
                Main.config.Save();
                _app.Ui(() => _app.Window.Location = at);
            }
        }

        // frmRegister: the user ID is checked with the server as typed, the fields are checked,
        // and the registration is refused by the licence side: the form says so
        [Fact]
        public void RegistrationChecksFieldsAndIsRefused() {
            ClientKey key = Main.config.Key;
            // Yes is queued for the Cancel Registration prompt that the Close call in finally may
            // raise.
            _app.Dialogs.Answer("Cancel Registration", DialogResult.Yes);
            _app.Ui(() => {
                var reg = new frmRegister { LocalInfo = key.LocalInfo, KeyFile = "fenvirex.key" };
                // Reads a field of this form.
                T C<T>(string name) => F<T>(reg, name);
                try {
                    reg.Show(_app.Window);
                    C<TextBox>("txtFName").Text = "Amelia";
                    C<TextBox>("txtLName").Text = "Earhart";
                    // Setting each prefix in turn raises TextChanged as typing would; the
                    // availability label reflects the last value.
                    foreach (string id in new[] { "J", "JS", "JSM", "JSMITH" }) C<TextBox>("txtUserID").Text = id; // typed
                    Assert.Equal("USER ID NOT AVAILABLE", C<Label>("lblUserIDCheck").Text);
                    C<TextBox>("txtUserID").Text = "AEARHART";
                    Assert.Equal("USER ID AVAILABLE", C<Label>("lblUserIDCheck").Text);
                    C<TextBox>("txtPwd1").Text = "Electra10E";
                    C<TextBox>("txtPwd2").Text = "Electra10E";
                    C<TextBox>("txtEMail").Text = "amelia@example";
                    // The first e-mail value is rejected: Register stays disabled and the field is
                    // tinted.
                    Assert.False(C<Button>("cmdRegister").Enabled);
                    Assert.Equal(Color.FromArgb(255, 192, 192), C<TextBox>("txtEMail").BackColor);
                    C<TextBox>("txtEMail").Text = "amelia@example.com";
                    Assert.True(C<Button>("cmdRegister").Enabled);
                    C<Button>("cmdRegister").PerformClick();
                    // After the refusal the form stays open and no account exists.
                    Assert.True(reg.IsOpen && !reg.HasAccount);
                } finally { reg.Close(); }
                Assert.False(reg.IsOpen);
            });
            // The refusal dialog carries the server's 403 message, and the key and key file are
            // left as they were.
            Assert.Contains(_app.Dialogs.Seen(), d => d.StartsWith("Registration Error|Error: The remote server returned an error: (403) Forbidden"));
            Assert.Same(key, Main.config.Key);
            Assert.False(File.Exists(Path.Combine(Main.config.AppData, "fenvirex.key")));
        }
    }
}
