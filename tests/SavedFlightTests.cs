/*
 * Tests flights saved mid-flight and resumed or filed. FlySaveAndLose starts a flight with
 * Start/Stop, waits for a chosen state, saves with .save and then drops the feed, leaving a saved
 * .fdr file in AppData. Resumption is tried by a freshly started window in a separate AppDomain
 * (Restarted) and by Start/Stop's recovery, and also after the simulator has flown on. Saved files
 * are filed from the menu, and stale or other-version saves are refused. Filed finds each flight
 * by the link written to the log and reads it from the test server's list. Abort returns bridge,
 * saved flight and flight info to a clean state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using FenviRex.XPlane;
using Xunit;

namespace FenviRex.Tests {
    // The window started anew in its own AppDomain
    public sealed class Restarted : MarshalByRefObject {
        /// <summary>
        /// Builds a key, starts a new frmMain on its own STA thread with the resume and exit
        /// prompts answered Yes, and waits up to 120 s for Shown. It returns
        /// "InFlight|Callsign|Phase|SavedID|HasRestore", read on the UI thread (empty if the window
        /// never showed), and the dialogs seen.
        /// </summary>
        public string[] Run(string local) {
            DateTime now = DateTime.UtcNow;
            // Statics are per AppDomain, so this domain's Main.config needs its own key; LocalInfo
            // comes from the caller.
            Main.config.Key = new ClientKey { ID = 0x42, User = "TESTPILOT", FirstName = "Test", LastName = "Pilot", AuthInfo = "secret", Status = UserStatus.Activated,
                LocalInfo = local, Created = now.AddDays(-30), SubExpiry = now.AddDays(60), KeyExpiry = now.AddDays(60) };
            using (var dialogs = new DialogWatcher()) {
                foreach (string t in new[] { "Resume Flight", "Confirm Exit", "Abort Flight" }) dialogs.Answer(t, DialogResult.Yes);
                frmMain w = null;
                var shown = new ManualResetEventSlim();
                var ui = new Thread(() => { w = new frmMain(); w.Shown += (s, e) => shown.Set(); Application.Run(w); Application.DoEvents(); }); // flushes X
                ui.SetApartmentState(ApartmentState.STA);
                ui.Start();
                FlightData f = Main.info;
                string r = shown.Wait(120000) ? (string)w.Invoke((Func<string>)(() => $"{(f = Main.info).InFlight}|{f.Callsign}|{f.CurrentPhase}|{DataPersist.SavedFlightID}|{f.HasRestore}")) : "";
                // w is null if the form was never built. Closing it ends Application.Run so the
                // Join can return.
                w?.BeginInvoke((Action)w.Close);
                ui.Join(30000);
                return new[] { r, string.Join("; ", dialogs.Seen()) };
            }
        }
    }

    // Flights saved in flight (.fdr, sim situation), lost, resumed; saved files filed
    [Collection("App")]
    public class SavedFlightTests {
        readonly App _app;
        public SavedFlightTests(App app) => _app = app;

        /// <summary>
        /// Flights filed on the test server; a flight with id n sits at index n − 1.
        /// </summary>
        static IList Flights => (IList)((IDictionary<string, object>)App.Server("stub/state"))["flights"];
        /// <summary>
        /// Failure text: every dialog seen, then the log.
        /// </summary>
        string Why() => string.Join("; ", _app.Dialogs.Seen()) + "\n" + _app.Log;
        static string Fdr(string id) => Path.Combine(Main.config.AppData, $"fenviRex Flight {id}.fdr");
        static int Count(string text, string pattern) => Regex.Matches(text, pattern).Count;

        /// <summary>
        /// Selects airline 11, equipment B763, KJFK to KBOS, and the first airport in the alternate
        /// list. With a null code, code ?? a.ICAO compares an airport's ICAO with itself, so the
        /// first Airport matches. First throws if an item is missing.
        /// </summary>
        void Prepare(string callsign) => _app.Ui(() => {
            foreach (var (c, code) in new[] { ("cboVA", "11"), ("cboEquipment", "B763"), ("cboAirportD", "KJFK"), ("cboAirportA", "KBOS"), ("cboAirportL", null) }) {
                var box = _app.Get<ComboBox>(c);
                box.SelectedItem = box.Items.Cast<object>().First(o => o is Airport a ? a.ICAO == (code ?? a.ICAO) : ((o as Aircraft)?.ICAO ?? (o as VirtualAirline)?.ID.ToString()) == code);
            }
            foreach (var (t, v) in new[] { ("txtCallsign", callsign), ("txtCruiseAlt", "FL240"), ("txtRoute", "MERIT") }) _app.Get<TextBox>(t).Text = v;
            // Setting Text does not raise Leave, so the route handler is called directly.
            _app.Call("txtRoute_Leave", _app.Window, EventArgs.Empty);
        });

        // Start, wait for cond, .save, lose the feed
        (string Id, string Saved, int Max) FlySaveAndLose(Func<PositionData, bool> cond, Func<string> simLog) {
            foreach (string t in new[] { "Continuous Logbook Warning", "Aircraft Exit Open", "Abort Flight", "Update Equipment Type" }) _app.Dialogs.Answer(t, DialogResult.Yes);
            _app.Click(StartStop);
            App.WaitFor(() => Main.pos != null && cond(Main.pos), 90000, () => Why() + simLog());
            // Counts the "saved" lines before .save, so only a new one ends the wait.
            int saves = Count(simLog(), "saved");
            _app.Ui(() => _app.Window.ProcessUserInput(".save"));
            App.WaitFor(() => Count(simLog(), "saved") > saves, 10000, () => Why() + simLog());
            // The id, a summary and the number of positions are taken while the flight is live,
            // for comparison after restoring.
            string id = DataPersist.SavedFlightID, saved = Summary(Main.info);
            int max = Main.positions.Size;
            Assert.True(File.Exists(Fdr(id)) && Main.config.OldFlightID == id, id);
            object l = _app.Get<object>("fdrLock");
            // StopFlight runs on the UI thread only while this test holds fdrLock. A lock that
            // stays busy for 1.5 s, or a false result, makes WaitFor try again for up to 20 s.
            App.WaitFor(() => _app.Ui(() => {
                if (!Monitor.TryEnter(l, 1500)) return false;
                try { return (bool)_app.Call("StopFlight", true); } finally { Monitor.Exit(l); }
            }), 20000, Why);
            App.WaitFor(() => !_app.Window.UpdateLoopRunning, 5000, Why);
            return (id, saved, max);
        }

        /// <summary>
        /// The alternate may be null and joins as empty; times use the "s" format, so they must
        /// match to the second.
        /// </summary>
        static string Summary(FlightData f) => string.Join("|", f.Callsign, f.EquipmentType.ICAO, f.AirportD.ICAO,
            f.AirportA.ICAO, f.AirportL?.ICAO, f.CruiseAltitude, f.Route, f.CurrentPhase, f.StartTime.ToString("s"), f.TakeoffTime.ToString("s"));

        const string StartStop = "cmdStartStopFlight_Click";
        /// <summary>
        /// Queues one answer for both connection prompts.
        /// </summary>
        void Answer(DialogResult r) { foreach (string t in new[] { "Simulator Not Ready", "XPSocket Disconnected" }) _app.Dialogs.Answer(t, r); }

        /// <summary>
        /// Cancels prompts, stops any running flight, deletes the save and its code, then
        /// reconnects the original bridge and resets the flight info.
        /// </summary>
        void Abort(Bridge fs, string id) {
            Answer(DialogResult.Cancel);
            if (Main.info.InFlight) _app.Click(StartStop);
            App.WaitFor(() => !_app.Window.UpdateLoopRunning, 5000, Why);
            if (id != null) DataPersist.DeleteSavedFlight(id, true);
            Configuration.SaveFlightCode(string.Empty);
            _app.Ui(() => { Main.config.SimBridge = fs; if (!fs.Connected) fs.Connect(null); Main.acInfo = fs.AircraftInformation; _app.Window.ResetFlightInfo(false); });
        }

        // Resumed by the program started anew, then here (Recover); filed
        [Fact]
        public void FsxFlightSavedMidwayIsResumedAfterARestartAndFiled() {
            Bridge fs = Main.config.SimBridge;
            var check = _app.Get<System.Windows.Forms.Timer>("tmrStartCheck");
            Prepare("SAV101");
            _app.Sim("--speed", "60", "--gate-wait", "300");
            string id = null;
            AppDomain dom = null;
            try {
                // Saved once above 4000 ft MSL and enroute.
                var (fid, saved, max) = FlySaveAndLose(p => p.AltitudeMSL > 4000 && Main.info.CurrentPhase == FlightPhase.Enroute, () => _app.SimLog);
                id = fid;
                // The start-check timer stays off while the restarted window runs and is turned
                // back on in finally.
                _app.Ui(() => check.Enabled = false);
                _app.Sim("--speed", "60", "--gate-wait", "100000");
                SavedFlight read = DataPersist.RestoreFlightData(id);
                Assert.Equal(saved, Summary(read.FlightInfo));
                // The restored track holds at least one position and no more than were held when
                // saving.
                Assert.InRange(read.Positions.Count, 1, max);

                // Same application base and config file, so the restarted window loads like the
                // real program but with fresh statics.
                dom = AppDomain.CreateDomain("restarted", null, new AppDomainSetup { ApplicationBase = App.Dir, ConfigurationFile = Path.Combine(App.Dir, "FenviRex.exe.config") });
                Type t = typeof(Restarted);
                string[] r = ((Restarted)dom.CreateInstanceAndUnwrap(t.Assembly.FullName, t.FullName)).Run(Main.config.Key.LocalInfo);
                // The new window must have resumed this flight, enroute, under the saved id.
                Assert.True(r[0] == $"True|SAV101|Enroute|{id}|True", string.Join("\n", r));
                Assert.Contains("Resume Flight|You apparently had a flight", r[1]);
                Assert.Contains("flight 'fenviRex Flight' loaded", _app.SimLog);
                // The domain is unloaded before this window recovers the flight.
                Unload(ref dom);

                _app.Click(StartStop); // Recover
                Assert.True(Main.info.InFlight && Main.info.HasRestore && id == DataPersist.SavedFlightID, Why());
                // Recovery continues from the saved altitude and keeps at least the restored
                // positions.
                Assert.True(Main.pos.AltitudeMSL > 3000 && Main.positions.Size >= read.Positions.Count, Why());
                App.WaitFor(() => Main.info.CurrentPhase == FlightPhase.Complete, 120000, () => Why() + _app.SimLog);
                _app.Click(StartStop);
                var flight = Filed(() => _app.Click("cmdPIREP_Click"));
                Assert.Equal((id, "SAV101"), ((string)flight["clientID"], (string)flight["callsign"]));
                // The filed track includes at least the positions restored from the save.
                Assert.InRange((int)flight["positionCount"], read.Positions.Count, 9999);
            } finally {
                Unload(ref dom);
                Abort(fs, id);
                _app.Ui(() => check.Enabled = true);
            }
        }

        /// <summary>
        /// Nulls the reference, so the second call in finally does nothing.
        /// </summary>
        static void Unload(ref AppDomain dom) {
            if (dom == null) return;
            App.Unload(dom);
            dom = null;
        }

        // Saved taxiing; X-Plane flies on; the plug-in restores it
        [Fact]
        public void XPlaneFlightSavedMidwayIsResumed() {
            // Single throws unless exactly one bridge is an XPBridge.
            Bridge fs = Main.config.SimBridge, xp = Main.config.Bridges.Single(b => b is XPBridge);
            string log = Path.GetTempFileName();
            // The plug-in script runs under sh, with its output going to a temporary log that the
            // test polls.
            var plugin = Process.Start(new ProcessStartInfo("/bin/sh", $"-c \"exec python3 '{App.Repo}/stubs/xplane/xplane_plugin.py' --speed 16 --gate 1 > '{log}' 2>&1\"") { UseShellExecute = false });
            Func<string> simLog = () => File.Exists(log) ? File.ReadAllText(log) : "";
            int maxRate = Main.config.MaxTimeAcceleration;
            string id = null;
            try {
                // Connecting waits until the script reports its window file.
                App.WaitFor(() => simLog().Contains("window file"), 10000, simLog);
                // Matches the script's --speed 16.
                Main.config.MaxTimeAcceleration = 16;
                _app.Ui(() => { Main.config.SimBridge = xp; xp.Connect(null); });
                App.WaitFor(() => xp.Connected && xp.Ready, 15000, () => Why() + simLog());
                Prepare("SAV202");
                id = FlySaveAndLose(p => Main.info.CurrentPhase == FlightPhase.Taxiing, simLog).Id;
                PositionData at = Main.pos;
                // The simulator flies on to the climb while the flight is lost, plus 4 s, so a
                // restore has to move it back.
                App.WaitFor(() => simLog().Contains("phase: climb"), 90000, simLog);
                Thread.Sleep(4000);

                // Retry makes the late connection prompts try again instead of giving up.
                Answer(DialogResult.Retry); // connects late
                _app.Click(StartStop);
                Assert.True(Main.info.InFlight && Main.info.HasRestore && id == DataPersist.SavedFlightID && Main.info.CurrentPhase == FlightPhase.Taxiing, Why());
                Assert.Contains("restored situation \"fenviRex Flight\"", simLog());
                // Restored on the ground within 2 of where it was saved while taxiing.
                Assert.True(Main.pos.OnGround && Main.pos.DistanceTo(at) < 2, Why());
            } finally {
                Main.config.MaxTimeAcceleration = maxRate;
                Abort(fs, id);
                xp.Disconnect();
                if (!plugin.HasExited) plugin.Kill();
                plugin.WaitForExit(5000);
                File.Delete(log);
            }
        }

        // Kept offline, filed from the menu; one not decrypting is refused
        [Fact]
        public void SavedFlightFileIsSubmittedFromTheMenu() {
            NetworkStatus net = Main.config.NetworkValidated;
            string file = null, bad = Fdr("x");
            try {
                // A finished flight that is no longer in flight, ready to be filed.
                var info = Main.info = ServerTests.Flight("SAV303");
                (info.InFlight, info.FlightComplete, info.CurrentPhase) = (false, true, FlightPhase.Complete);
                file = Fdr(DataPersist.SavedFlightID);
                // With no connection, FilePIREP keeps the flight as a saved file and the Submit
                // Flight menu appears.
                Main.config.NetworkValidated = NetworkStatus.NoConnection;
                _app.Call("FilePIREP");
                Main.config.NetworkValidated = net;
                Assert.True(File.Exists(file) && DataPersist.HasSavedFlights && _app.Ui(() => _app.Get<ToolStripMenuItem>("mnuSubmitFlight").Available), Why());

                var flight = Filed(() => Submit(file));
                // The filed clientID names the same file, which is deleted once filed.
                Assert.Equal(file, Fdr((string)flight["clientID"]));
                Assert.Equal("SAV303", flight["callsign"]);
                Assert.False(File.Exists(file));

                // Text that does not decrypt as a saved flight.
                File.WriteAllBytes(bad, Encoding.ASCII.GetBytes("not a flight data file"));
                int filed = Count(_app.Log, "entry saved");
                Submit(bad);
                App.WaitFor(() => _app.Log.Contains("Error loading saved flight data"), 10000, Why);
                // The refused file adds no "entry saved" line.
                Assert.Equal(filed, Count(_app.Log, "entry saved"));
            } finally {
                Main.config.NetworkValidated = net;
                if (file != null) File.Delete(file);
                File.Delete(bad);
                _app.Ui(() => _app.Window.ResetFlightInfo(false));
            }
        }

        // Over 96 h old (UTC) or another version: refused
        [Fact]
        public void OldOrOtherVersionSavesAreRefused() {
            FlightData live = Main.info;
            Main.info = ServerTests.Flight("SAV404");
            string id = DataPersist.SavedFlightID, xml = DataPersist.PersistFlightData(false, null);
            try {
                string Read(string text) {
                    // Read encrypts the text with the user-name salt and the configured AES key
                    // into the save file, restores it, and returns the callsign or the
                    // PayloadException's type and message.
                    File.WriteAllBytes(Fdr(id), new AESEncrypt { Salt = Encoding.UTF8.GetBytes(Main.config.Key.User) }.Encrypt(Encoding.UTF8.GetBytes(text), Main.config.AESKey));
                    try { return DataPersist.RestoreFlightData(id).FlightInfo.Callsign; } catch (PayloadException e) { return e.GetType().Name + ": " + e.Message; }
                }
                // Rewrites the created attribute to h hours before now (UTC), in MM/dd/yyyy
                // HH:mm:ss using Parse.CI.
                string Created(double h) => Regex.Replace(xml, "created=\"[^\"]*\"", $"created=\"{DateTime.UtcNow.AddHours(-h).ToString("MM/dd/yyyy HH:mm:ss", Parse.CI)}\"");
                Assert.Equal("SAV404", Read(Created(95.5)));
                // 95.5 h is accepted and 97 h refused, which puts the limit between them.
                Assert.Matches("^PersistenceException: .* is 97 hours old", Read(Created(97)));
                int v = Main.config.Version;
                // A save marked with the next version is refused by name.
                Assert.StartsWith($"PersistenceException: This flight was saved using Version {v + 1} of", Read(xml.Replace($"version=\"{v}\"", $"version=\"{v + 1}\"")));
            } finally {
                Main.info = live;
                File.Delete(Fdr(id));
            }
        }

        // The flight filed, by the link shown
        IDictionary<string, object> Filed(Action file) {
            const string link = @"Flight log entry saved at https://localhost/flight\.do\?id=(\d+)";
            int n = Count(_app.Log, link);
            file();
            App.WaitFor(() => Count(_app.Log, link) > n, 20000, Why);
            // Match n is the first link after file() ran. Its id is 1-based, so id 3 reads
            // Flights[2].
            return (IDictionary<string, object>)Flights[int.Parse(Regex.Matches(_app.Log, link)[n].Groups[1].Value) - 1];
        }

        void Submit(string path) {
            // BeginInvoke keeps the UI thread free while the menu opens its modal file dialog,
            // which the loop below then drives.
            _app.Window.BeginInvoke((Action)_app.Get<ToolStripMenuItem>("mnuSubmitFlight").PerformClick);
            T Field<T>(object d, string name) => (T)typeof(FileDialog).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(d);
            App.WaitFor(() => _app.Ui(() => {
                // The open dialog is found as a visible form whose private owner field holds a
                // FileDialog.
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList())
                    if (f.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(f) is FileDialog d) {
                        Assert.Equal("Open Flight Data", f.Text);
                        Field<ComboBox>(d, "fileNameComboBox").Text = path;
                        // Open is clicked later through BeginInvoke, so this check returns first.
                        f.BeginInvoke((Action)Field<Button>(d, "openSaveButton").PerformClick);
                        return true;
                    }
                return false;
            }), 10000, Why);
        }
    }
}
