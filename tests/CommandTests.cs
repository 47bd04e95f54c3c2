using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace FenviRex.Tests {
    // Commands typed into the command box (txtCmd, Enter: ProcessUserInput -> ProcessUserCmd) of the
    // started window, seen in its status log and in what the stand-in simulator prints.
    [Collection("App")]
    public class CommandTests {
        /// <summary>
        /// The fixture of the "App" collection: one started window serves every test here, so state
        /// a test changes outlives it unless restored.
        /// </summary>
        readonly App _app;
        public CommandTests(App app) => _app = app;

        /// <summary>
        /// Commands are sent one at a time, in order, on the UI thread through the key handler with
        /// a carriage return. The box being empty afterwards shows the handler took the line.
        /// </summary>
        void Type(params string[] cmds) {
            foreach (string cmd in cmds) _app.Ui(() => {
                var box = _app.Get<TextBox>("txtCmd");
                box.Text = cmd;
                _app.Call("txtCmd_KeyPress", box, new KeyPressEventArgs('\r'));
                Assert.Equal("", box.Text);
            });
        }

        /// <summary>
        /// Text written after a mark. Math.Min keeps Substring in range when the text is now
        /// shorter than the mark: with a mark of 500 and a 300-character text it returns "".
        /// </summary>
        static string Since(string text, int mark) => text.Substring(Math.Min(mark, text.Length));
        /// <summary>
        /// Polls for up to 15 s until each expected line occurs somewhere in the text; partial
        /// lines match. On timeout the message names the first missing line and the whole text.
        /// </summary>
        static void See(Func<string> text, params string[] lines) =>
            App.WaitFor(() => lines.All(text().Contains), 15000, () => "missing " + lines.FirstOrDefault(l => !text().Contains(l)) + " in:\n" + text());
        void SeeLog(int mark, params string[] lines) => See(() => Since(_app.Log, mark), lines);
        void SeeSim(int mark, params string[] lines) => See(() => Since(_app.SimLog, mark), lines);

        // A flight of the test's own (not started) at the bridge's position; the app's is put back
        void WithFlight(Action<FlightData> body) {
            FlightData info = Main.info;
            PositionData pos = Main.pos;
            // Items[3] of the status strip shows the flight timer; ticks during the test rewrite
            // it, so it is saved and restored.
            string time = _app.Ui(() => _app.Get<StatusStrip>("sbMain").Items[3].Text); // the flight timer's
            // The finally block puts the app's flight, position and timer text back even when an
            // assertion inside fails.
            try {
                Main.info = new FlightData();
                Main.pos = Main.config.SimBridge.CurrentPosition;
                body(Main.info);
            } finally {
                Main.info = info; Main.pos = pos;
                _app.Ui(() => _app.Get<StatusStrip>("sbMain").Items[3].Text = time);
            }
        }

        // The flight timer's tick, as it runs during a flight, on the bridge's latest position
        void Tick() => _app.Ui(() => {
            // Main.pos is refreshed first because the tick handler works from Main.pos, not from
            // the bridge directly.
            Main.pos = Main.config.SimBridge.CurrentPosition;
            _app.Call("tmrFlightTime_Tick", _app.Window, EventArgs.Empty);
        });

        [Fact]
        public void RadiosAreTunedInTheSimulator() => WithFlight(f => {
            int log = _app.Log.Length, sim = _app.SimLog.Length;
            // In the simulator log, ".adf 379.5" shows as main digits 0379 and extended digits
            // 0005. ".nav2 CRI 220" tunes NAV2 to 112.30 with course 220, and ".runway KBOS 22L"
            // tunes NAV1 to 110.30 with course 215.
            Type(".com1 121.90", ".com2 118.30", ".adf 379.5", ".xpdr 4721", ".ident", ".nav1 113.10", ".nav2 CRI 220", ".runway KBOS 22L");
            SeeSim(sim, "client tunes COM1 121.900", "client tunes COM2 118.300", "client tunes ADF1 main digits 0379", "ADF1 extended digits 0005",
                "client sets squawk 4721", "client squawks IDENT", "client tunes NAV1 113.10",
                "client sets NAV2 course 220", "client tunes NAV2 112.30", "client sets NAV1 course 215", "client tunes NAV1 110.30");
            // CRI and the KBOS 22L ILS come from the server stand-in's navaid and runway data
            SeeLog(log, "VOR CRI 112300", "NAV2 radio set to 112.30", "Runway KBOS/22L 110300", "NAV1 radio set to 110.30");
        });

        [Fact]
        public void DoorsOpenAndCloseOnTheGround() => WithFlight(f => {
            Bridge fs = Main.config.SimBridge;
            int log = _app.Log.Length, sim = _app.SimLog.Length;
            try {
                Type(".open 1");
                SeeSim(sim, "exit 1 opens");
                App.WaitFor(() => fs.IsDoorOpen(1), 5000, () => "exit 1 is not open");
                // Exactly one "exit 1 opens" after the mark proves the second ".open 1" sent
                // nothing.
                Type(".open 1", ".close 1"); // opening an open door does nothing
                SeeSim(sim, "exit 1 closes");
                Assert.Single(Regex.Matches(Since(_app.SimLog, sim), "exit 1 opens"));
                Type(".open 9", ".jetway");
                SeeLog(log, "Invalid exit number - 9", "Jetways not supported on Microsoft Flight Simulator"); // FSX has none
                // With the phase set to Enroute the door command refuses, even though the aircraft
                // is still on the ground in the simulator.
                f.CurrentPhase = FlightPhase.Enroute;
                Type(".open 1");
                SeeLog(log, "You cannot open/close aircraft doors when Airborne");
            } finally {
                // The door is closed again so later tests start with every exit shut.
                if (fs.IsDoorOpen(1)) fs.ToggleExit(1);
            }
        });

        /// <summary>
        /// The simulator is restarted in a descent at speed 20 with its clock six hours behind UTC,
        /// so times must be read from the simulator rather than the machine. The finally block
        /// restarts it as the fixture did.
        /// </summary>
        [Fact]
        public void PauseTimerPausesTheSimulator() {
            // a simulator clock hours behind this machine's, as many pilots fly
            _app.Sim("--start", "descent", "--speed", "20", "--utc", DateTime.UtcNow.AddHours(-6).ToString("s"));
            try {
                WithFlight(f => {
                    Bridge fs = Main.config.SimBridge;
                    // Waits for more than 100 kt of ground speed, storing each read position in
                    // Main.pos so the commands see the moving aircraft.
                    App.WaitFor(() => (Main.pos = fs.CurrentPosition)?.Groundspeed > 100, 10000, () => "no descent");
                    f.AirportA = Main.config.GetAirport("KBOS");
                    int d = Main.pos.DistanceTo(f.AirportA), log = _app.Log.Length, sim = _app.SimLog.Length;
                    // The descent must start 70 to 150 nm from KBOS, so both distance commands
                    // below stay positive and meaningful.
                    Assert.InRange(d, 70, 150);
                    // Ticks until the pause timer clears, which happens when it fires. Checks the
                    // reason in the log and the pause in the simulator, then resumes, waits for
                    // the unpause and moves both marks past this round.
                    void Pauses(string why) {
                        App.WaitFor(() => { Tick(); return f.PauseTimer == null; }, 20000, () => "no pause: " + Since(_app.Log, log));
                        SeeLog(log, why);
                        SeeSim(sim, "control PAUSE_ON: paused");
                        fs.Paused = false;
                        SeeSim(sim, "control PAUSE_OFF: running");
                        App.WaitFor(() => !fs.CurrentPosition.Paused, 5000, () => "still paused");
                        log = _app.Log.Length; sim = _app.SimLog.Length;
                    }

                    // at a distance: from here, not nearer than the aircraft already is
                    Type($".pause {d + 10}", $".pause {d - 8}");
                    // With d = 100, ".pause 110" is refused as farther than the aircraft already
                    // is, and ".pause 92" is kept as the timer "0-92".
                    SeeLog(log, "Too close to destination");
                    Assert.Equal($"0-{d - 8}", f.PauseTimer?.ToString());
                    Pauses("Pausing simulator, ");

                    // at a time of the simulator's clock
                    DateTime at = fs.CurrentPosition.SimTime.AddSeconds(60);
                    // The time is taken from the simulator clock, sixty seconds ahead, and typed
                    // as HH:mm:ss. The reply echoes it as MM/dd HH:mm.
                    Type($".pause @{at:HH:mm:ss}");
                    SeeLog(log, $"Pausing simulator at {at:MM/dd HH:mm} UTC (sim time)");
                    Pauses($"Pausing simulator, time is ");

                    // at a time to arrival: less than 30 minutes at this ground speed
                    Main.pos = fs.CurrentPosition;
                    Type(".pause 0:30");
                    // The expected estimate is computed the same way from the current position: 90
                    // nm at 300 kt gives 18 minutes. That is under 30, so the next ticks fire the
                    // pause.
                    SeeLog(log, $"Pausing simulator when 00:30:00 from destination (~ {Main.pos.DistanceTo(f.AirportA) * 60 / Main.pos.Groundspeed} minutes)");
                    Pauses("Pausing simulator, 00:");

                    // A timer set and then cleared leaves PauseTimer null.
                    Type(".pause 0:20", ".pause clear");
                    SeeLog(log, "Pause Timer cleared");
                    Assert.Null(f.PauseTimer);
                });
            } finally {
                // Restores the fixture's simulator state: at the gate, waiting.
                _app.Sim("--gate-wait", "100000");
            }
        }

        [Fact]
        public void AlternatesAreChosenNearTheDestinationOrTheAircraft() => WithFlight(f => {
            // The alternate combo's items and selection are saved. The finally block rebuilds
            // them, skipping the leading "-" entry that SetComboChoices adds back.
            var combo = _app.Get<ComboBox>("cboAirportL");
            object[] items = _app.Ui(() => combo.Items.Cast<object>().ToArray());
            object chosen = _app.Ui(() => combo.SelectedItem);
            int log = _app.Log.Length;
            try {
                Type(".alt");
                SeeLog(log, "No destination Airport selected");
                Airport jfk = f.AirportA = Main.config.GetAirport("KJFK");
                Type(".alt");
                Airport alt = f.AirportL;
                // The chosen alternate must be a different airport within 250 of KJFK.
                Assert.True(alt != null && alt != jfk && alt.DistanceTo(jfk) < 250, alt?.ICAO);
                SeeLog(log, $"Alternate airport is now {Format.Airport(alt)}");
                // The combo then holds the "-" entry and five candidates.
                Assert.Equal(6, _app.Ui(() => combo.Items.Count)); // "-" and five
                Assert.Equal(alt.ICAO, _app.Ui(() => _app.Get<TextBox>("txtAirportL").Text));

                // Diverting picks near the aircraft, which sits at a KJFK gate, so the alternate
                // becomes KJFK itself.
                Type(".divert"); // the aircraft is at a KJFK gate
                Assert.Same(jfk, f.AirportL);
                SeeLog(log, $"Alternate airport is now {Format.Airport(jfk)}");

                // No airport passes the runway filter: a flight's progress update goes on, and the
                // departure link without a bridge does nothing
                int min = Main.config.AirportMinRunwayFilter;
                Bridge br = Main.config.SimBridge;
                // A 99999 runway minimum lets no airport through; the progress update must still
                // complete, and the filter is restored even if it throws.
                Main.config.AirportMinRunwayFilter = 99999;
                f.AirportD = jfk; f.InFlight = true;
                try { _app.Call("UpdateFlightProgress"); } finally { Main.config.AirportMinRunwayFilter = min; }
                // With no position and no bridge, the departure link handler must return without
                // throwing; the bridge is put back afterwards.
                Main.pos = null; Main.config.SimBridge = null;
                try { _app.Call("lblAirportD_LinkClicked", _app.Window, null); } finally { Main.config.SimBridge = br; }
            } finally {
                Main.SetComboChoices(combo, items.Skip(1), chosen, "-");
            }
        });

        [Fact]
        public void WeightAndStatisticsComeFromTheBridge() => WithFlight(f => {
            int log = _app.Log.Length;
            Type(".weight", ".bridgestats");
            // the stand-in's 737-800: empty 91300 lb, crew 340, cabins 6800 + 8500, cargo 2000 + 2500
            SeeLog(log, "Aircraft ZFW = 111440, Total weight = ", "Passengers = 15300, Cargo = 4500", "Bridge data ", "Aircraft SDK = None");
            int total = int.Parse(Regex.Match(Since(_app.Log, log), @"Total weight = (\d+)").Groups[1].Value);
            // Total weight minus ZFW is the fuel on board, expected between 1000 and 40000 lb.
            Assert.InRange(total - 111440, 1000, 40000); // its fuel
        });

        [Fact]
        public void BadOrMissingArgumentsGetTheCommandsOwnMessage() => WithFlight(f => {
            // Each command gets its own mark, so every message must come from that command alone.
            // ".pause 0:30 " keeps its trailing space on purpose.
            foreach (var (cmd, msg) in new[] {
                (".nav1", "No VOR/ILS specified"), (".nav2 11x.3", "Invalid frequency - 11x.3"), (".nav1 CRI 9z", "Invalid Heading - 9z"),
                (".runway KBOS", "No runway specified"), (".runway ZZZZ 22L", "Unknown airport"), (".com2", "No frequency specified"),
                (".xpdr 12a", "Invalid transponder code - 12a"), (".open", "No door number provided"), (".pause", "Must specify time or distance"),
                (".pause 100", "No destination specified"), (".pause 0:30 ", "Cannot set pause timer"), (".progress", "Not currently airborne"),
                (".save", "Flight not Started"), (".Bogus 1", "Unknown command - Bogus") }) {
                int log = _app.Log.Length;
                Type(cmd);
                SeeLog(log, msg);
            }
            // .help lists the commands that apply on the ground with a simulator, each one ProcessUserCmd knows
            int mark = _app.Log.Length;
            Type(".help");
            SeeLog(mark, ".help - Display this help screen");
            // Collects each name that follows "] ." and precedes a space in the help output.
            string[] listed = Regex.Matches(Since(_app.Log, mark), @"\] \.(\w+) ").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
            // Assert.Subset(superset, set): each listed name must be a command ProcessUserCmd
            // knows.
            Assert.Subset(new[] { "ping", "update", "newkey", "pause", "alt", "divert", "nav1", "nav2", "runway", "com1", "com2", "adf", "ident", "xpdr",
                "open", "close", "jetway", "progress", "bridgestats", "save", "runways", "weight", "wx", "weather", "help" }.ToHashSet(), listed.ToHashSet());
            // Each of these ground commands must appear in the list.
            Assert.Subset(listed.ToHashSet(), new[] { "runway", "weight", "nav1", "nav2", "com1", "com2", "adf", "xpdr", "ident",
                "open", "close", "jetway", "bridgestats", "alt", "divert", "ping", "help" }.ToHashSet());
        });

        // The same commands through the X-Plane bridge to the plug-in stand-in, the shared FSUIPC
        // bridge put back after
        [Fact]
        public void XPlanePluginObeysTypedCommands() {
            // fs is the shared bridge, restored in the finally block; xp is the X-Plane bridge
            // under test.
            Bridge fs = Main.config.SimBridge, xp = Main.config.Bridges.First(b => b.GetType().Name == "XPBridge");
            string out_ = Path.Combine(Path.GetTempPath(), "xplane-" + Guid.NewGuid().ToString("N") + ".log");
            Func<string> pl = () => File.Exists(out_) ? File.ReadAllText(out_) : "";
            Process plugin = null;
            // The window's LogEntry handler is attached to the X-Plane bridge so its entries reach
            // the status log; it is detached in the finally block.
            var logEntry = (LogEntryEventHandler)Delegate.CreateDelegate(typeof(LogEntryEventHandler), _app.Window, "LogEntry");
            ((Loggable)xp).LogEntry += logEntry;
            try {
                // port 15560 is the machine's: wait while another run's X-Plane stand-in holds it
                App.WaitFor(() => {
                    // Ready once a running plug-in reports listening on port 15560. If the plug-in
                    // has exited, it is restarted after a one-second wait; the first start has no
                    // wait.
                    if (plugin?.HasExited == false) return pl().Contains("on 127.0.0.1:15560");
                    Thread.Sleep(plugin == null ? 0 : 1000);
                    plugin = Process.Start(new ProcessStartInfo("/bin/sh",
                        $"-c \"exec python3 '{App.Repo}/stubs/xplane/xplane_plugin.py' --gate 100000 > '{out_}' 2>&1\"") { UseShellExecute = false });
                    return false;
                }, 90000, pl);
                // Connect runs on the UI thread, and Ready is then awaited separately.
                _app.Ui(() => xp.Connect(null));
                App.WaitFor(() => xp.Ready, 10000, pl);
                // Commands now go to the X-Plane bridge until the finally block puts fs back.
                Main.config.SimBridge = xp;
                WithFlight(f => {
                    int log = _app.Log.Length;
                    Type(".com1 121.90", ".nav2 CRI 220", ".adf 379", ".xpdr 4721", ".ident", ".open 1");
                    See(pl, "COM1 121.90 [ACK]", "NAV2 112.30 course 220 [ACK]", "ADF1 379 kHz [ACK]", "XPDR code 4721", "IDENT", "exit 1 open");
                    SeeLog(log, "COM1 radio set to 121.90", "NAV2 radio set to 112.30", "ADF1 radio set to 379", "Opened Aircraft Door #1");
                    App.WaitFor(() => xp.IsDoorOpen(1), 5000, () => "exit 1 is not open");
                    Type(".close 1");
                    See(pl, "exit 1 closed");

                    f.AirportA = Main.config.GetAirport("KBOS");
                    // The pause time is eight seconds ahead on the X-Plane simulator's clock, so
                    // the ticks below reach it quickly.
                    DateTime at = xp.CurrentPosition.SimTime.AddSeconds(8);
                    Type($".pause @{at:HH:mm:ss}");
                    App.WaitFor(() => { Tick(); return f.PauseTimer == null; }, 20000, () => _app.Log);
                    See(pl, "SetSimulatorRate: paused [ACK]");
                    SeeLog(log, "Toggled Pause ON");
                    xp.Paused = false;
                    See(pl, "SetSimulatorRate: running at 1x");
                });
            } finally {
                Main.config.SimBridge = fs;
                ((Loggable)xp).LogEntry -= logEntry;
                xp.Disconnect();
                // kill sends TERM to a plug-in that is still running, then waits for it to exit.
                if (plugin?.HasExited == false) Process.Start("kill", plugin.Id.ToString()).WaitForExit(); // TERM: it takes its window back
                plugin?.WaitForExit(5000);
                File.Delete(out_);
            }
        }
    }
}
