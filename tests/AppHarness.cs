using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace FenviRex.Tests {
    // Answers the dialogs the program raises, as a user would, and records them as "Title|text":
    // message boxes (by title, else No/Cancel/OK), the credentials dialog (cancelled) and the
    // simulator choice (FSX). Works in the AppDomain it is created in.
    public sealed class DialogWatcher : MarshalByRefObject, IDisposable {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        readonly List<string> _seen = new List<string>();
        readonly Dictionary<string, DialogResult> _answers = new Dictionary<string, DialogResult>();
        readonly HashSet<Form> _done = new HashSet<Form>();
        volatile bool _stop;

        public DialogWatcher() => new Thread(Run) { IsBackground = true, Name = "dialog watcher" }.Start();
        public void Answer(string title, DialogResult r) { lock (_answers) _answers[title] = r; }
        public string[] Seen() { lock (_seen) return _seen.ToArray(); }
        public override object InitializeLifetimeService() => null;
        public void Dispose() => _stop = true;
        static object Get(object o, string field) => o.GetType().GetField(field, Any).GetValue(o);

        void Run() {
            while (!_stop) {
                Thread.Sleep(100);
                Form[] forms;
                try { forms = Application.OpenForms.Cast<Form>().ToArray(); } catch (InvalidOperationException) { continue; }
                foreach (Form f in forms.Where(f => f.IsHandleCreated && f.Visible && !_done.Contains(f)))
                    try { Handle(f); } catch (Exception) { }
            }
        }

        void Handle(Form f) {
            string text; Action act;
            if (f.GetType().Name == "MessageBoxForm") {
                text = (string)Get(f, "msgbox_text");
                var buttons = (MessageBoxButtons)Get(f, "msgbox_buttons");
                DialogResult r;
                lock (_answers) if (!_answers.TryGetValue(f.Text, out r))
                    r = buttons == MessageBoxButtons.OK ? DialogResult.OK : buttons == MessageBoxButtons.YesNo ? DialogResult.No : DialogResult.Cancel;
                act = () => f.DialogResult = r;
            } else if (f is frmCredentials) {
                text = ((Label)Get(f, "lblMessage")).Text;
                act = () => f.DialogResult = DialogResult.Cancel;
            } else if (f is frmFSVersion) {
                text = ((Label)Get(f, "lblFSX")).Text;
                act = () => { ((RadioButton)Get(f, "rbFSX")).Checked = true; ((Button)Get(f, "btnOK")).PerformClick(); };
            } else return;
            _done.Add(f);
            lock (_seen) _seen.Add(f.Text + "|" + text);
            f.BeginInvoke(act);
        }
    }

    // The main window, started once behind the licence check: a ClientKey object in
    // Main.config.Key, the server stand-in set paid, the stand-in FSX simulator running; then the
    // real frmMain start-up on its own UI thread. Tests act on the UI thread through Ui/Call.
    public sealed class App : IDisposable {
        public static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
        public static readonly string Repo = Path.GetFullPath(Path.Combine(Dir, "..", ".."));
        readonly string _tmp = Path.Combine(Path.GetTempPath(), "fenvirex-app-" + Guid.NewGuid().ToString("N"));
        readonly string _oldOffsets = Environment.GetEnvironmentVariable("FSUIPC_OFFSETS");
        Thread _ui;
        Process _sim;
        public readonly DialogWatcher Dialogs = new DialogWatcher();
        public frmMain Window { get; private set; }
        // What start-up put into the flight combos (airport/equipment codes, airline names) and the status log
        public Dictionary<string, string[]> StartChoices { get; private set; }
        public string StartLog { get; private set; }

        public App() {
            try { Start(); } catch { Dispose(); throw; }
            AppDomain.CurrentDomain.DomainUnload += (s, e) => StopSim();
        }

        void Start() {
            Assert.False(string.IsNullOrEmpty(Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH")), "run through tests/run (own registry)");
            Directory.CreateDirectory(_tmp);
            string offsets = Path.Combine(_tmp, "offsets.bin");
            Environment.SetEnvironmentVariable("FSUIPC_OFFSETS", offsets);
            Sim("--gate-wait", "100000");
            using (var k = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Microsoft Games\Flight Simulator\10.0"))
                k.SetValue("SetupPath", Path.Combine(_tmp, "fsxsim", "FSX"));
            Server("stub/paid?value=true", "POST");
            Main.config.Key = new ClientKey {
                ID = 0x42, User = "TESTPILOT", FirstName = "Test", LastName = "Pilot", AuthInfo = "secret", Status = UserStatus.Activated,
                LocalInfo = ClientKey.LocalDriveInfo().FirstOrDefault(), Created = DateTime.UtcNow.AddDays(-30),
                SubExpiry = DateTime.UtcNow.AddDays(60), KeyExpiry = DateTime.UtcNow.AddDays(60)
            };
            Dialogs.Answer("Confirm Exit", DialogResult.Yes);
            var shown = new ManualResetEventSlim();
            var ui = new Thread(() => {
                // Mono's WindowsFormsSynchronizationContext posts (the bridges' log entries) through one
                // control per domain, made on the first thread that used it: as in the program, the UI thread
                FieldInfo post = typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", BindingFlags.NonPublic | BindingFlags.Static);
                if (((Control)post?.GetValue(null))?.InvokeRequired == true) { var c = new Control(); c.CreateControl(); post.SetValue(null, c); }
                Window = new frmMain();
                Window.Shown += (s, e) => shown.Set();
                Application.Run(Window);
            }) { IsBackground = true, Name = "UI" };
            ui.SetApartmentState(ApartmentState.STA);
            (_ui = ui).Start();
            Assert.True(shown.Wait(90000), "start-up did not finish: " + string.Join("; ", Dialogs.Seen()));
            StartChoices = Ui(() => new[] { "cboAirportD", "cboAirportA", "cboEquipment", "cboVA" }.ToDictionary(c => c, c =>
                Get<ComboBox>(c).Items.Cast<object>().Select(o => (o as Airport)?.ICAO ?? (o as Aircraft)?.ICAO ?? o.ToString()).ToArray()));
            StartLog = Log;
        }

        // (Re)starts the stand-in simulator on the offset file; waits until it runs
        public void Sim(params string[] args) {
            StopSim();
            string offsets = Environment.GetEnvironmentVariable("FSUIPC_OFFSETS");
            string cmd = string.Format("exec python3 '{0}/stubs/fsuipc/fsxsim.py' --offsets '{1}' --state '{2}/fsxsim' --status 0 {3} >> '{2}/sim.log' 2>&1",
                Repo, offsets, _tmp, string.Join(" ", args));
            _sim = Process.Start(new ProcessStartInfo("/bin/sh", "-c \"" + cmd + "\"") { UseShellExecute = false });
            string pid = offsets + ".pid";
            for (int i = 0; i < 100 && !(File.Exists(pid) && File.ReadAllText(pid).Trim() == _sim.Id.ToString()); i++) Thread.Sleep(100);
            Assert.True(File.Exists(pid) && File.ReadAllText(pid).Trim() == _sim.Id.ToString(), "the stand-in simulator did not start: " + SimLog);
        }

        // Back to an idle window, as a user leaves it: no flight in progress or pending, fields empty
        public void Idle() {
            if (Main.info.InFlight) { Dialogs.Answer("Abort Flight", DialogResult.Yes); Click("cmdStartStopFlight_Click"); }
            Call("ResetFlightInfo", false);
        }

        public string SimLog => File.Exists(Path.Combine(_tmp, "sim.log")) ? File.ReadAllText(Path.Combine(_tmp, "sim.log")) : "";

        void StopSim() {
            if (_sim == null) return;
            try { if (!_sim.HasExited) { _sim.Kill(); _sim.WaitForExit(5000); } } catch (InvalidOperationException) { }
            _sim.Dispose();
            _sim = null;
        }

        // A call to the server stand-in (https://localhost/...); JSON answers are parsed
        public static object Server(string path, string method = "GET") {
            using (var wc = new WebClient()) {
                string body = method == "GET" ? wc.DownloadString("https://localhost/" + path) : wc.UploadString("https://localhost/" + path, method, "");
                return body.TrimStart().StartsWith("{") ? new JavaScriptSerializer { MaxJsonLength = int.MaxValue }.DeserializeObject(body) : body;
            }
        }

        public void Ui(Action a) => Window.Invoke(a);
        public T Ui<T>(Func<T> f) => (T)Window.Invoke(f);
        // A private member of the main window (control, handler, method), on the UI thread
        public T Get<T>(string field) => Ui(() => (T)typeof(frmMain).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Window));
        public object Call(string method, params object[] args) => Ui(() => {
            try { return typeof(frmMain).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(Window, args); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        });
        public void Click(string handler) => Call(handler, Window, EventArgs.Empty);
        public string Log => Ui(() => Get<RichTextBox>("rtfText").Text);

        public static void WaitFor(Func<bool> cond, int ms, Func<string> why) {
            var sw = Stopwatch.StartNew();
            while (!cond()) {
                Assert.True(sw.ElapsedMilliseconds < ms, why());
                Thread.Sleep(100);
            }
        }

        public void Dispose() {
            try {
                if (Window != null && Window.IsHandleCreated && !Window.IsDisposed) {
                    Dialogs.Answer("Abort Flight", DialogResult.Yes); // a flight left running ends with the window
                    Window.BeginInvoke((Action)Window.Close);
                    if (!_ui.Join(20000)) Window.BeginInvoke((Action)(() => { Window.Dispose(); Application.ExitThread(); }));
                }
                _ui?.Join(10000);
                // Mono's registry writes what the window saved at its close 3 s later, on a timer: the
                // test domain is unloaded only after that, or the unload can abort the timer thread
                Thread.Sleep(3500);
            } finally {
                Dialogs.Dispose();
                StopSim();
                Environment.SetEnvironmentVariable("FSUIPC_OFFSETS", _oldOffsets);
                try { Directory.Delete(_tmp, true); } catch (IOException) { }
            }
        }

        // An AppDomain the program ran in, unloaded after the registry's write timer, as in Dispose
        public static void Unload(AppDomain dom) {
            Thread.Sleep(3500);
            AppDomain.Unload(dom);
            TakeBackX11ErrorHandler();
        }

        // After a WinForms program ran in another AppDomain: Mono's X11 driver set the process-wide X
        // error handler to that domain's; give it back to this one's, or the next X error calls into
        // the unloaded domain and the process dies
        static void TakeBackX11ErrorHandler() {
            _ = SystemInformation.DoubleClickTime; // this domain's driver is up
            Type x11 = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUIX11");
            x11?.GetMethod("XSetErrorHandler", BindingFlags.NonPublic | BindingFlags.Static)?.Invoke(null, new[] { x11.GetField("ErrorHandler", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null) });
        }
    }

    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<App> { }
}
