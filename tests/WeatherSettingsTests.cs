/*
 * Drives the running main window through private handlers, private form fields read by reflection,
 * and typed commands, checking the results against the same data file the server reads. Ui runs a
 * lambda on the window's thread. Wait polls for up to 20 seconds and adds the log to any failure
 * message. The tests cover the weather window, the data update and build check, the settings
 * dialog, the failure menu and timer, METAR categories, failure naming, and a full save and fresh
 * read of the configuration. The window and Main.config are shared by the whole collection, so
 * each test puts back what it changed in a finally block.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Win32;
using Xunit;

namespace FenviRex.Tests {
    [Collection("App")]
    public class WeatherSettingsTests {
        /// <summary>
        /// Instance and non-public, for the forms' private control fields and private handlers.
        /// </summary>
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic;
        readonly App _app;
        public WeatherSettingsTests(App app) => _app = app;

        static readonly IDictionary<string, object> Data = (IDictionary<string, object>)new JavaScriptSerializer().DeserializeObject(File.ReadAllText(Path.Combine(App.Repo, "stubs", "server", "data.json")));
        /// <summary>
        /// Index 0 of a station's list is compared with the METAR boxes and index 1 with the TAF
        /// box.
        /// </summary>
        static string Wx(string icao, int i) => (string)((IList)((IDictionary<string, object>)Data["wx"])[icao])[i];
        /// <summary>
        /// Placeholder "-" plus each entry's value, sorted, so it lines up with Items, which sorts
        /// too.
        /// </summary>
        static string[] Codes(string list, string key) => new[] { "-" }.Concat(((IList)Data[list]).Cast<IDictionary<string, object>>().Select(d => d[key].ToString())).OrderBy(c => c).ToArray();
        /// <summary>
        /// GetField returns null for an unknown name, so a renamed control shows up as a
        /// NullReferenceException here.
        /// </summary>
        static T Ctl<T>(object form, string name) => (T)form.GetType().GetField(name, Any).GetValue(form);
        T W<T>(string name) => Ctl<T>(Forms.Weather, name);
        string Text(string name) => _app.Ui(() => Ctl<Control>(Forms.Weather, name).Text);
        /// <summary>
        /// Each item becomes an Airport's or Aircraft's ICAO, or else its text, then the whole list
        /// is sorted; this lets it be compared with Codes.
        /// </summary>
        string[] Items(string combo) => _app.Ui(() => _app.Get<ComboBox>(combo).Items.Cast<object>().Select(o => (o as Airport)?.ICAO ?? (o as Aircraft)?.ICAO ?? o.ToString()).OrderBy(c => c).ToArray());
        /// <summary>
        /// First throws if the combo holds no airport with that ICAO.
        /// </summary>
        void Choose(string combo, string icao) => _app.Ui(() => { var c = _app.Get<ComboBox>(combo); c.SelectedItem = c.Items.Cast<object>().First(o => (o as Airport)?.ICAO == icao); });
        void Cmd(string cmd) => _app.Call("ProcessUserInput", cmd);
        void Wait(Func<bool> cond, string what) => App.WaitFor(cond, 20000, () => what + ": " + _app.Log);

        [Fact]
        public void WeatherReportFromMenuLinkCommandAndActiveSky() {
            // A Guid makes the snapshot folder unique per run; the configured folder is kept so
            // the finally block can restore it.
            string dir = Path.Combine(Path.GetTempPath(), "as16-" + Guid.NewGuid()), oldAS = Main.config.AS16Data;
            Process sky = null;
            try {
                // The report is checked against these two selections: KJFK for departure and KBOS
                // for arrival.
                Choose("cboAirportD", "KJFK"); Choose("cboAirportA", "KBOS");
                _app.Click("mnuWeatherReport_Click"); // Flight > Weather Report
                // Forms.Weather is tested for null first, so Text is never called before the form
                // exists.
                Wait(() => Forms.Weather != null && Text("txtDepMETAR") == Wx("KJFK", 0) && _app.Ui(() => Forms.Weather.Visible), "weather window");
                Assert.Equal((Wx("KJFK", 1), Wx("KBOS", 0)), (Text("txtDepTAF"), Text("txtArrMETAR")));
                Assert.Equal(("Departure Aiport - (fenviRex)", "ILS Conditions: NONE"), (Text("grpDeparture"), Text("lblILSD")));

                // An airport's link refreshes that airport only
                _app.Ui(() => {
                    // Both METAR boxes are emptied, so the refresh of only the arrival can be
                    // seen: departure stays empty afterwards.
                    W<TextBox>("txtArrMETAR").Text = W<TextBox>("txtDepMETAR").Text = "";
                    // Calls the private link handler directly, with the arrival LinkLabel as
                    // sender and no event args.
                    typeof(frmWeather).GetMethod("lbl_LinkClicked", Any).Invoke(Forms.Weather, new object[] { W<LinkLabel>("lblArrival"), null });
                });
                Wait(() => Text("txtArrMETAR") == Wx("KBOS", 0), "link refresh");
                Assert.Equal("", Text("txtDepMETAR"));

                // Typed: the report arrives on a worker thread; shown on the UI thread
                _app.Ui(() => Forms.Weather.Hide());
                Cmd(".wx KSEA");
                Wait(() => Text("txtAddlMETAR") == Wx("KSEA", 0) && _app.Ui(() => Forms.Weather.Visible), ".wx KSEA");
                Assert.Equal("ILS Conditions: CATI", Text("lblILSU")); // BKN020

                // ActiveSky's snapshot and API, when there, are used
                sky = Process.Start(new ProcessStartInfo("python3", $"\"{Path.Combine(App.Repo, "stubs", "activesky", "activesky.py")}\" --folder \"{dir}\"") { UseShellExecute = false, RedirectStandardOutput = true });
                // The config is pointed at the folder only once the script has written its
                // snapshot, at most 10 seconds later.
                App.WaitFor(() => File.Exists(Path.Combine(dir, "current_wx_snapshot.txt")), 10000, () => "ActiveSky stand-in");
                Main.config.AS16Data = dir;
                // With the snapshot present, the report comes from it: the log says so and the
                // group title changes.
                Cmd(".wx");
                Assert.Contains("Using ActiveSky AS2016 weather data", _app.Log);
                Assert.Equal("Departure Aiport - (ActiveSky)", Text("grpDeparture"));
                Cmd(".runways KBOS");
                Wait(() => _app.Log.Contains("KBOS/Boston Logan Intl Runway 33L, Departure Yes, Arrival Yes, Flow 290/16, ILS I33L (110.70)"), ".runways");
            } finally {
                Main.config.AS16Data = oldAS;
                // HasExited == false also skips a null process, because null is not equal to
                // false; the wait lets it exit before its folder is deleted.
                if (sky?.HasExited == false) { sky.Kill(); sky.WaitForExit(5000); }
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
                // Disposes the weather form and clears the flight info, so later tests start
                // without them.
                _app.Ui(() => { Forms.Weather?.Dispose(); _app.Window.ResetFlightInfo(false); });
            }
        }

        [Fact]
        public void DataUpdateFromMenuAndCommandAndVersionCheck() {
            string[] combos = { "cboAirportA", "cboEquipment", "cboVA" };
            var expected = new[] { Codes("airports", "icao"), Codes("equipment", "icao"), Codes("vas", "name") };
            string[] files = { Path.Combine(Main.config.CommonData, "airports.xml"), Path.Combine(Main.config.CommonData, "equipment.xml"), Path.Combine(Main.config.AppData, "virtualAirlines.xml") };
            // One pass through the menu handler and one through the .update command, each with the
            // log line it must produce.
            foreach (var (how, said) in new[] { ("mnuUpdateDataFiles_Click", "Loaded 26 aircraft, 39 airports"), (".update", "Update Responce 3 Virtual Airlines") }) {
                // Each combo is cut back to just "-" and the cached files are deleted, so the wait
                // below succeeds only once the update has reloaded both from the server.
                _app.Ui(() => { foreach (string c in combos) Main.SetComboChoices(_app.Get<ComboBox>(c), null, null, "-"); });
                foreach (string f in files) File.Delete(f);
                // Only log text written after this point is searched for the expected line.
                int from = _app.Log.Length;
                if (how.StartsWith(".")) Cmd(how); else _app.Click(how);
                // Zip pairs each combo's sorted items with its expected codes; all three must
                // match.
                Wait(() => _app.Log.Substring(from).Contains(said) && combos.Select(Items).Zip(expected, Enumerable.SequenceEqual).All(b => b), how);
                Assert.All(files, f => Assert.True(File.Exists(f), f));
            }
            // Searched in the whole log, so either pass may have written it.
            Assert.Contains("Update Responce 26 aircraft, 39 airports", _app.Log);

            // The start-up check: does the server hold a newer build? (2.0 held, this is 2.0.15)
            Type iu = typeof(frmMain).Assembly.GetType("FenviRex.IncrementalUpdate");
            // A fresh updater is created for the Release channel on each call; CheckForUpdate is
            // reached by reflection because the type is not referenced directly.
            bool Check() => (bool)iu.GetMethod("CheckForUpdate").Invoke(Activator.CreateInstance(iu, UpdateChannel.Release), null);
            Assert.False(Check());
            try {
                // POSTing a higher build makes the server's build newer than this one; the finally
                // block sets it back to 0.
                App.Server("stub/update?version=2&build=99", "POST");
                Assert.True(Check());
            } finally { App.Server("stub/update?version=2&build=0", "POST"); }
        }

        [Fact]
        public void SettingsDialogShowsChangesAndKeepsTheSettings() {
            Configuration c = Main.config;
            // Kept as a tuple and assigned back in one statement in the finally block.
            var old = (c.AirportMinRunwayFilter, c.ShowDebug, c.AutoSaveInterval, c.FailureConfig);
            // The watcher answers Yes to the save prompt that closing the dialog raises.
            _app.Dialogs.Answer("Save Configuration", DialogResult.Yes);
            try {
                _app.Click("mnuConfig_Click"); // File > Settings
                frmConfig f = Forms.Config;
                CheckBox Chk(string n) => Ctl<CheckBox>(f, n);
                TrackBar Trk(string n) => Ctl<TrackBar>(f, n);
                _app.Ui(() => {
                    // The controls must first show the current configuration.
                    Assert.Equal((c.ShowDebug, c.AutoSaveInterval, (int)c.FailureConfig.MaxFailures),
                        (Chk("chkShowDebug").Checked, Trk("trkAutoSaveInterval").Value, Trk("sldFailureCount").Value));
                    Assert.IsType<Fusionbird.FusionToolkit.FusionTrackBar.FusionTrackBar>(Trk("sldFailureCount"));
                    // Chained assignment sets all four boxes to true.
                    Chk("chkMinRunwayFilter").Checked = Chk("chkShowDebug").Checked = Chk("chkFlaps").Checked = Chk("chkEngine4").Checked = true;
                    (Trk("trkMinRunwayFilter").Value, Trk("trkAutoSaveInterval").Value, Trk("sldFailureCount").Value) = (8000, 125, 2);
                    // Closing raises the save prompt, which is answered Yes, so the changes reach
                    // Main.config and Forms.Config is cleared.
                    f.Close();
                });
                Assert.Contains("Save Configuration|Do you want to save your changes?", _app.Dialogs.Seen());
                Assert.Null(Forms.Config);

                // The program now filters runways and shows debug lines
                Assert.Equal((true, false), (Items("cboAirportA").Contains("KJFK"), Items("cboAirportA").Contains("KLGA"))); // KLGA: 7003
                _app.Call("ShowDebugMessage", "a debug line", false);
                Assert.Contains("a debug line", _app.Log);

                // After a restart: what the exit saves, in the registry, read afresh
                c.Save();
                var d = new Configuration();
                Assert.Equal((8000, true, 125, true), (d.AirportMinRunwayFilter, d.ShowDebug, d.AutoSaveInterval, d.FailureConfig.EngineFailure(4)));
                // Here the registry is a tree of values.xml files under HOME; Reg reads one named
                // value, and Single throws if it is missing.
                string reg = Path.Combine(Environment.GetEnvironmentVariable("HOME"), ".mono", "registry", "CurrentUser", "software", "fenvirex");
                string Reg(string sub, string name) => XDocument.Load(Path.Combine(reg, sub, "values.xml")).Root.Elements("value").Single(v => (string)v.Attribute("name") == name).Value;
                // The failure flag is stored as "1".
                Assert.Equal(("8000", "1"), (Reg("", "AirportMinRunwayFilter"), Reg("failures", "Engine4")));
            } finally {
                (c.AirportMinRunwayFilter, c.ShowDebug, c.AutoSaveInterval, c.FailureConfig) = old;
                c.Save();
                // Reapplies the restored runway filter to the airport combos.
                _app.Ui(() => _app.Window.UpdateAirportFilter(true));
                // Later closes of the dialog get Cancel instead of Yes.
                _app.Dialogs.Answer("Save Configuration", DialogResult.Cancel);
            }
        }

        [Fact]
        public void FailuresMenuAndTimerFailTheSimulator() {
            Configuration c = Main.config;
            var old = (c.FailuresEnabled, c.FailuresSilent, c.FailureConfig, Main.info, Main.pos);
            FieldInfo fCfg = typeof(frmMain).GetField("fCfg", Any);
            int log = _app.Log.Length, sim = _app.SimLog.Length;
            try {
                // The window's failure settings stay null until a flight's first tick copies them.
                Assert.Null(fCfg.GetValue(_app.Window)); // taken from the settings at a flight's first tick
                foreach (string item in new[] { "mnuFailuresEnabled", "mnuFailuresSilent" }) _app.Click(item + "_Click");
                bool On(string m) => _app.Ui(() => _app.Get<ToolStripMenuItem>(m).Checked);
                // Each click flips its setting, and the menu check marks follow the configuration.
                Assert.Equal((!old.FailuresEnabled, !old.FailuresSilent, On("mnuFailuresEnabled"), On("mnuFailuresSilent")), (c.FailuresEnabled, c.FailuresSilent, c.FailuresEnabled, c.FailuresSilent));
                // Announced failures are turned on for the first round; flaps and engine 2 are
                // enabled on a twin.
                c.FailuresSilent = false;
                var set = c.FailureConfig = new Failures { Flaps = true, EngineCount = 2 };
                set.SetEngineFailure(2, true);
                // An en-route flight and a current position give the timer something to act on.
                Main.info = new FlightData { CurrentPhase = FlightPhase.Enroute };
                Main.pos = c.SimBridge.CurrentPosition;
                // Round 1 runs announced; round 2 first switches silent back on, so only one
                // SYSTEM FAILURE line is expected.
                for (int n = 1; n <= 2; n++) {
                    if (n == 2) _app.Click("mnuFailuresSilent_Click");
                    // Ticks at most 100 times, setting Force before each tick and stopping once a
                    // tick has cleared it.
                    for (int i = 0; i < 100 && (i == 0 || set.Force); i++) {
                        set.Force = true; // the timer picks one now
                        _app.Click("tmrFailures_Tick");
                    }
                    Assert.False(set.Force);
                }
                // Both failures must reach the simulator, searched only in output written during
                // this test.
                App.WaitFor(() => _app.SimLog.Substring(sim).Contains("FAILURE: Flaps") && _app.SimLog.Substring(sim).Contains("FAILURE: engine 2"), 10000, () => _app.SimLog);
                Assert.Single(_app.Log.Substring(log).Split('\n'), l => l.Contains("SYSTEM FAILURE:")); // the second was silent
                // The window's own copy has no failures left after both were used.
                Assert.Empty(((Failures)fCfg.GetValue(_app.Window)).EquipmentFailureNames);
                Assert.Equal(new[] { "Flaps", "Engine2" }, set.EquipmentFailureNames); // the settings keep them
            } finally {
                (c.FailuresEnabled, c.FailuresSilent, c.FailureConfig, Main.info, Main.pos) = old;
                // Clears the window's copied settings and its count, so the next flight starts as
                // new.
                fCfg.SetValue(_app.Window, null);
                typeof(frmMain).GetField("failureCount", Any).SetValue(_app.Window, 0);
                _app.Ui(() => _app.Window.UpdateSettingsMenu());
                _app.Sim("--gate-wait", "100000"); // a simulator without failures
            }
        }

        [Fact]
        public void MetarGivesTheIlsCategory() {
            // Each METAR is paired with its expected category; the last report has no visibility
            // or cloud, so ILS is null, and ?. turns that into null instead of calling ToString on
            // it.
            foreach (var (data, cat) in new[] {
                ("KJFK 121751Z 31014G22KT 10SM FEW045 SCT250 08/M06 A3012 RMK AO2", "NONE"),
                ("KSEA 121753Z 18009KT 8SM -RA BKN020 OVC040 09/07 A2989", "CATI"),
                ("KSFO 121756Z 28005KT 1 1/4SM BR OVC004 12/11 A3001", "CATI"),
                ("EGLL 121750Z 24012KT 0500 FG VV002 11/10 Q1018", "CATII"),
                ("EDDF 121750Z 23008KT 0150 FG VV001 12/11 Q1019", "CATIIIb"),
                ("EHAM 121755Z 22014KT 9999 BKN028 10/06 Q1015 TEMPO 0300 FG VV001", "NONE"),
                ("KBOS 121754Z 29016G25KT", null) })
                Assert.Equal((data, cat), (data, new WeatherInfo(null, WeatherDataType.METAR) { Data = data }.ILS?.ToString()));
        }

        [Fact]
        public void FailureChoiceCountsEnginesFromOne() {
            // With EngineCount 2, the engine 4 failure is set but not listed; once the count
            // becomes 4 it is. The reverser set with index 1 is listed as Rev1.
            var f = new Failures { Flaps = true, VerticalSpeed = true, EngineCount = 2 };
            f.SetReverserFailure(1, true);
            f.SetEngineFailure(4, true);
            Assert.Equal(new[] { "Flaps", "Rev1", "VSI" }, f.EquipmentFailureNames.Concat(f.InstrumentFailureNames)); // a twin: no engine 4
            f.EngineCount = 4;
            // DisableFailure takes the listed names.
            foreach (string name in new[] { "Rev1", "VSI" }) f.DisableFailure(name);
            Assert.Equal(new[] { "Flaps", "Engine4" }, f.EquipmentFailureNames.Concat(f.InstrumentFailureNames));
        }

        [Fact]
        public void EverySettingSurvivesSaveAndAFreshRead() {
            var c = new Configuration();
            // Only properties with a public setter declared on Configuration itself, minus the
            // named ones.
            PropertyInfo[] ps = typeof(Configuration).GetProperties().Where(p => p.GetSetMethod() != null && p.DeclaringType == typeof(Configuration)
                && !"FailureConfig Key SysInfo SimBridge Updates Credentials ConfigEnvironment NetworkValidated EvalComplete EvalFlights PositionInterval".Split().Contains(p.Name)).ToArray();
            foreach (PropertyInfo p in ps) {
                object v = p.GetValue(c);
                // Each value is changed by type: bool negated, int plus 40, string set to "/" plus
                // the name, and anything else treated as an enum moved to the last value that
                // differs. Enum.GetValues throws for a type that is not an enum, so a property of
                // another type needs its own branch or must join the exclusion list.
                p.SetValue(c, v is bool b ? !b : v is int i ? i + 40 : v is string ? "/" + p.Name : Enum.GetValues(p.PropertyType).Cast<object>().Last(e => !e.Equals(v)));
            }
            // Stored under the AutoSave key, which the finally block deletes.
            c.SetAutoSaveRatio(AircraftSDK.LevelD767, 3);
            Failures a = c.FailureConfig = new Failures { MaxFailures = 3, InstrumentFailureProbability = 20, EquipmentFailureProbability = 30, COM2 = true, Gear = true };
            a.SetEngineFailure(1, true);
            a.SetEngineFailure(4, true);
            a.SetReverserFailure(3, true);
            try {
                c.Save();
                var d = new Configuration();
                // The name is inside both tuples, so a mismatch names the property.
                foreach (PropertyInfo p in ps) Assert.Equal((p.Name, p.GetValue(c)), (p.Name, p.GetValue(d)));
                Assert.Equal(3, d.GetAutoSaveRatio(AircraftSDK.LevelD767));
                Failures b = d.FailureConfig;
                // The count is set to 4 before the names are read, because engine 4 is listed only
                // on an aircraft with at least four engines.
                b.EngineCount = 4;
                Assert.Equal(((ushort)3, (short)20, (short)30), (b.MaxFailures, b.InstrumentFailureProbability, b.EquipmentFailureProbability));
                Assert.Equal(new[] { "Gear", "Engine1", "Rev3", "Engine4", "COM2" }, b.EquipmentFailureNames.Concat(b.InstrumentFailureNames));
            } finally {
                // Writes the shared configuration back over the values saved from c, then removes
                // the AutoSave key; false means no error if the key is already gone.
                Main.config.Save();
                Registry.CurrentUser.DeleteSubKeyTree(BaseConfiguration.SettingsRegKey + @"\AutoSave", false);
            }
        }
    }
}
