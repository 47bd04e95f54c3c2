/*
 * Two start-up checks. The first runs the whole executable in an AppDomain of its own, with a
 * dialog watcher created inside that domain, and expects the program to end after exactly two
 * dialogs: the sign-in prompt and a fatal error. The second runs against the window already
 * started for the "App" collection. It checks the detected simulator bridge, the network check,
 * the signed-in user ID, and the combo choices, comparing them with the same data file the server
 * reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using FenviRex.FSUIPC;
using Xunit;

namespace FenviRex.Tests {
    public class StartWithoutKeyTests {
        // The program started as users start it (Program.Main of FenviRex.exe), in an AppDomain of
        // its own so its statics are fresh; no key file, the credentials dialog is cancelled.
        [Fact]
        public void StopsAtTheLicenceCheck() {
            // ApplicationBase and ConfigurationFile point at the program's own folder, so the
            // executable resolves its assemblies there and reads its own .config instead of the
            // test host's.
            var setup = new AppDomainSetup { ApplicationBase = App.Dir, ConfigurationFile = Path.Combine(App.Dir, "FenviRex.exe.config") };
            AppDomain dom = AppDomain.CreateDomain("fenviRex without a key", null, setup);
            try {
                // The watcher is created inside the new domain and unwrapped to a proxy, so it
                // sees that domain's dialogs; Seen and Dispose below are calls across the domain
                // boundary.
                var dialogs = (DialogWatcher)dom.CreateInstanceAndUnwrap(typeof(DialogWatcher).Assembly.FullName, typeof(DialogWatcher).FullName);
                Exception err = null;
                // ExecuteAssembly returns only when the program's Main does; an exception is
                // stored in err so the test thread can assert on it after Join instead of losing
                // it on the worker thread.
                var run = new Thread(() => { try { dom.ExecuteAssembly(Path.Combine(App.Dir, "FenviRex.exe")); } catch (Exception e) { err = e; } });
                run.SetApartmentState(ApartmentState.STA);
                run.Start();
                // Join gives up after 60 seconds; the dialogs are read before the assertion so a
                // hang reports what was on screen.
                bool ended = run.Join(60000);
                string[] seen = dialogs.Seen();
                dialogs.Dispose();
                Assert.True(ended, "the program did not end: " + string.Join("; ", seen));
                Assert.Null(err);
                Assert.Equal(new[] {
                    "fenviRex Sign In|In order to get your fenviRex client key, you must enter your fenviRex user ID and password below.",
                    "Fatal Error|FenviRex has encountered a fatal error and cannot start:\n\nfenviRex requires a client key to start."
                }, seen);
            } finally {
                App.Unload(dom);
            }
        }
    }

    [Collection("App")]
    public class StartTests {
        readonly App _app;
        public StartTests(App app) => _app = app;

        [Fact]
        public void StartsBehindTheKeyWithBridgeSimulatorAndData() {
            Bridge fs = Main.config.SimBridge;
            Assert.IsType<FSUIPCBridge>(fs);
            Assert.Same(fs, Main.config.Bridges.Single(b => b is FSUIPCBridge));
            Assert.True(fs.Connected && fs.Running, _app.Log);
            Assert.Equal(SimVersion.FSX, fs.SimulatorVersion);
            Assert.Equal(NetworkStatus.Success, Main.config.NetworkValidated); // DNS and ping of the server
            string log = _app.StartLog;
            Assert.True(log.Contains("Detected FSUIPC Bridge to") && log.Contains("Connected to FSX SP2"), string.Join("; ", _app.Dialogs.Seen()) + "\n" + log + _app.SimLog);
            Assert.DoesNotContain(_app.Dialogs.Seen(), d => d.StartsWith("Fatal Error"));
            Assert.Equal("TESTPILOT", _app.Get<TextBox>("txtUserID").Text);

            // The server stand-in's data, in the combos
            var data = (IDictionary<string, object>)new JavaScriptSerializer().DeserializeObject(File.ReadAllText(Path.Combine(App.Repo, "stubs", "server", "data.json")));
            // Local helper that puts "-" first and then each entry's value, matching the combos'
            // leading "-" choice.
            string[] Data(string list, string key) => new[] { "-" }.Concat(((IList)data[list]).Cast<IDictionary<string, object>>().Select(d => d[key].ToString())).ToArray();
            // Both sides are sorted, so only the set of airports and equipment matters; the
            // airline combo is compared in file order.
            foreach (var (combo, list, key) in new[] { ("cboAirportD", "airports", "icao"), ("cboAirportA", "airports", "icao"), ("cboEquipment", "equipment", "icao") })
                Assert.Equal(Data(list, key).OrderBy(c => c), _app.StartChoices[combo].OrderBy(c => c));
            Assert.Equal(Data("vas", "name"), _app.StartChoices["cboVA"]);
            Assert.True(_app.Ui(() => _app.Get<ComboBox>("cboVA").Visible));
        }
    }
}
