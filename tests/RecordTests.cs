using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace FenviRex.Tests {
    /// <summary>
    /// xUnit runs the tests of one collection one at a time and gives them the same collection
    /// fixture.
    /// </summary>
    [Collection("App")]
    public class RecordTests {
        readonly App _app;
        public RecordTests(App app) => _app = app;

        /// <summary>
        /// The stub server's state is fetched afresh on each access.
        /// </summary>
        static IDictionary<string, object> State => (IDictionary<string, object>)App.Server("stub/state");

        /// <summary>
        /// Setting Text raises no Leave event, so the leave handler is called directly when one is
        /// named.
        /// </summary>
        void Type(string box, string text, string leave = null) => _app.Ui(() => {
            _app.Get<TextBox>(box).Text = text;
            if (leave != null) _app.Call(leave, _app.Window, EventArgs.Empty);
        });

        /// <summary>
        /// Selects the first item that matches and returns it; First throws if none does.
        /// </summary>
        object Choose(string combo, Func<object, bool> which) => _app.Ui(() => {
            var c = _app.Get<ComboBox>(combo);
            return c.SelectedItem = c.Items.Cast<object>().First(which);
        });

        [Fact]
        public void RecordsAndFilesAFlightFromKJFKToKBOS() {
            _app.Idle();
            // Dialogs already seen are counted, so only this flight's dialogs reach Fly.
            int seen = _app.Dialogs.Seen().Length;
            _app.Dialogs.Answer("Continuous Logbook Warning", DialogResult.Yes);
            _app.Dialogs.Answer("Aircraft Exit Open", DialogResult.Yes);
            _app.Dialogs.Answer("Update Equipment Type", DialogResult.Yes);
            Choose("cboVA", o => o.ToString() == "Atlantic Crossing Virtual");
            Choose("cboEquipment", o => (o as Aircraft)?.ICAO == "B763"); // the airline's; the simulator flies a 737-800
            Choose("cboAirportD", o => (o as Airport)?.ICAO == "KJFK");
            Choose("cboAirportA", o => (o as Airport)?.ICAO == "KBOS");
            // Any airport will do as alternate; it is kept for the filed-flight check.
            var alternate = (Airport)Choose("cboAirportL", o => o is Airport);
            Type("txtCallsign", "ACV738");
            Type("txtCruiseAlt", "FL240");
            Type("txtRoute", "MERIT HFD PUT BOSOX", "txtRoute_Leave");
            // A typed airport outside the airline's list stays, as the flight's arrival (Mono deselects a combo item it does not hold)
            Type("txtAirportA", "KLGA", "txtAirportA_Leave");
            Assert.Equal("KLGA KLGA", _app.Ui(() => _app.Get<TextBox>("txtAirportA").Text) + " " + Main.info.AirportA?.ICAO);
            Type("txtAirportA", "KBOS", "txtAirportA_Leave");

            // A new flight of the stand-in FSX at 60x: ~5 s at the gate, ~45 s to the KBOS gate
            _app.Sim("--speed", "60", "--gate-wait", "300");
            _app.Click("cmdStartStopFlight_Click");
            // The lambda reads the dialog list afresh on each call, leaving out those from before
            // this test.
            try { Fly(alternate.ICAO, () => _app.Dialogs.Seen().Skip(seen).ToArray()); } finally { // a failed flight is not left running for the other tests
                if (Main.info.InFlight) { _app.Dialogs.Answer("Abort Flight", DialogResult.Yes); _app.Click("cmdStartStopFlight_Click"); }
            }
        }

        void Fly(string alternate, Func<string[]> dialogs) {
            // The failure text is built only when needed, from the new dialogs and the app log.
            Func<string> why = () => string.Join("; ", dialogs()) + "\n" + _app.Log;
            Assert.True(Main.info.InFlight, why());
            Assert.Contains(dialogs(), d => d.StartsWith("Update Equipment Type|You appear to be flying a Boeing 737-800 instead of"));
            Assert.Equal("End Flight", _app.Ui(() => _app.Get<Button>("cmdStartStopFlight").Text));
            Assert.True(_app.Ui(() => _app.Get<TabControl>("SSTab1").TabPages.Contains(_app.Get<TabPage>("tabpageProgress"))), "Progress tab");
            FlightData info = Main.info;
            string id = DataPersist.SavedFlightID;

            var phases = new List<FlightPhase> { info.CurrentPhase };
            // Phases are sampled at each poll, so a short phase can be missed; the later checks
            // allow for that.
            App.WaitFor(() => {
                if (phases.Last() != info.CurrentPhase) phases.Add(info.CurrentPhase);
                return info.FlightComplete && info.CurrentPhase == FlightPhase.Complete;
            }, 100000, () => string.Join(",", phases) + "\n" + why() + _app.SimLog);
            // Phases must appear in enum order, never going back.
            Assert.Equal(phases.OrderBy(p => p), phases);
            // Every listed phase must be among those seen; other phases may appear as well.
            Assert.Subset(new HashSet<FlightPhase>(phases), new HashSet<FlightPhase> {
                FlightPhase.PREFLT, FlightPhase.Taxiing, FlightPhase.Takeoff, FlightPhase.Enroute, FlightPhase.Landed, FlightPhase.TaxiIn, FlightPhase.Complete });
            Assert.InRange((int)info.LandingVSpeed, -400, -50);
            Assert.InRange(info.FlightTime, 20u, 150u); // seconds of wall time: the stand-in's 60x is hidden from the client

            // Position reports reached the server during the flight
            var positions = (IDictionary<string, object>)State["positions"];
            // The server must hold at least two position reports under this flight's id.
            Assert.True(positions.ContainsKey(id) && (int)positions[id] >= 2, why());

            _app.Click("cmdStartStopFlight_Click"); // End Flight; "File Flight Report?" No: Submit below
            Assert.False(info.InFlight);
            Assert.Equal(FlightPhase.Complete, info.CurrentPhase);
            Assert.Contains("File Flight Report|Do you wish to file the Flight Log?", dialogs());
            Assert.False(_app.Ui(() => _app.Get<TabControl>("SSTab1").TabPages.Contains(_app.Get<TabPage>("tabpageProgress"))));
            Assert.True(_app.Ui(() => _app.Get<Button>("cmdPIREP").Enabled));

            _app.Click("cmdPIREP_Click"); // Submit
            Match link = null;
            // The regex captures the whole link and the numeric flight id.
            App.WaitFor(() => (link = Regex.Match(_app.Log, @"Flight log entry saved at (https://localhost/flight\.do\?id=(\d+))")).Success, 20000, why);
            Assert.True(info.PIREPFiled);
            // The stub's flights list is indexed by id - 1, so ids count from 1.
            var flight = (IDictionary<string, object>)((IList)State["flights"])[int.Parse(link.Groups[2].Value) - 1];
            Assert.Equal(new object[] { id, "ACV738", "B738", "KJFK", "KBOS", alternate, "11", "MERIT HFD PUT BOSOX" },
                new[] { "clientID", "callsign", "equipment", "airportD", "airportA", "airportL", "va", "route" }.Select(k => flight[k]));
            Assert.InRange((int)flight["positionCount"], 2, 500);
            Assert.Contains($"Flight submitted to Atlantic Crossing Virtual at {link.Groups[1].Value}&va=11", _app.Log);
            App.WaitFor(() => dialogs().Contains("View Log Entry|Do you want to view your flight log entry?"), 5000, why);
            Assert.Contains($"Flight {link.Groups[2].Value} - KJFK to KBOS", (string)App.Server("flight.do?id=" + link.Groups[2].Value));
        }

        // The update loop reports while it holds the recorder lock, and the window, stopping the loop,
        // waits for that lock: a report must not wait for the window
        [Fact]
        public void UpdateLoopMessagesDoNotWaitForTheWindow() {
            _app.Idle();
            // The window's private lock object, which the update loop holds while it reports.
            object l = _app.Get<object>("fdrLock");
            bool shown = false;
            var held = new ManualResetEventSlim();
            var loop = new Thread(() => {
                lock (l) {
                    held.Set();
                    Thread.Sleep(500); // the window is stopping the loop meanwhile
                    // The message is shown while the lock is held. If the window blocks it, shown
                    // stays false.
                    try { _app.Window.ShowMessage("Cannot read position data, trying again", MsgColors.ErrorColor); shown = true; } catch (ThreadInterruptedException) { }
                }
            });
            loop.Start();
            held.Wait();
            // Posted to the window's thread, so StopUpdateLoop runs there and waits for the lock
            // this thread holds.
            _app.Window.BeginInvoke((Action)(() => _app.Call("StopUpdateLoop")));
            // Interrupt wakes a thread blocked in a wait, and the catch above absorbs it, so the
            // lock is released.
            if (!loop.Join(5000)) { loop.Interrupt(); loop.Join(); } // a deadlock, broken so the other tests run
            Assert.True(shown);
        }

        // The phase rules, position by position: taxi, take-off, airborne, landed, taxi in, gate
        [Fact]
        public void PhasesFollowThePositions() {
            _app.Idle(); // no recorded flight moves Main.info meanwhile
            FlightData saved = Main.info;
            try {
                var info = Main.info = new FlightData();
                info.StartFlight();
                PositionData P(bool ground, int gs, int agl = 0, bool parked = false, bool engines = true, int vs = 0) =>
                    new PositionData(40.64, -73.78) { OnGround = ground, Groundspeed = (short)gs, AltitudeAGL = agl, Parked = parked, EnginesStarted = engines, VerticalSpeed = vs, Airspeed = (short)gs };
                // Each step gives a position, whether PhaseChanged should report a change, and the
                // phase expected after it.
                var steps = new (PositionData Pos, bool Changes, FlightPhase Phase)[] {
                    (P(true, 0, parked: true), false, FlightPhase.PREFLT),
                    (P(true, 15), true, FlightPhase.Taxiing),
                    (P(true, 140), false, FlightPhase.Taxiing),
                    (P(false, 160, 200, vs: 1800), true, FlightPhase.Takeoff),
                    (P(false, 250, 1500, vs: 2000), true, FlightPhase.Enroute),
                    (P(false, 140, 20, vs: -240), false, FlightPhase.Enroute),
                    (P(true, 130, vs: 0), true, FlightPhase.Landed),
                    (P(true, 20), true, FlightPhase.TaxiIn),
                    (P(true, 0, parked: true), true, FlightPhase.Arrived),
                    (P(true, 0, parked: true, engines: false), true, FlightPhase.Shutdown),
                    (P(true, 0, parked: true, engines: false), true, FlightPhase.Complete),
                };
                foreach (var s in steps) {
                    Assert.Equal(s.Changes, PhaseChange.PhaseChanged(s.Pos));
                    Assert.Equal(s.Phase, info.CurrentPhase);
                    // FlightComplete is expected from Arrived onward, which relies on the enum
                    // order of the phases.
                    Assert.Equal(s.Phase >= FlightPhase.Arrived, info.FlightComplete);
                }
                Assert.True(info.TaxiOutTime >= info.StartTime && info.TakeoffTime >= info.TaxiOutTime && info.LandingTime >= info.TakeoffTime);
                Assert.True(info.GateTime >= info.LandingTime && info.ShutdownTime >= info.GateTime);
                // From the descending position at 20 ft, the last one before touchdown.
                Assert.Equal(-240, info.LandingVSpeed); // the last sink rate in the air
                // Airspeed equals ground speed in P, so the first airborne step gives 160.
                Assert.Equal(160, info.TakeoffSpeed);
            } finally {
                Main.info = saved;
            }
        }

        // Without a network the PIREP is kept as a flight data file for later, not sent
        [Fact]
        public void OfflineFilingKeepsTheFlightForLater() {
            _app.Idle();
            int seen = _app.Dialogs.Seen().Length;
            NetworkStatus net = Main.config.NetworkValidated;
            string file = null;
            try {
                var info = Main.info = new FlightData {
                    Callsign = "PRV901", EquipmentType = Main.config.GetEquipment("B738"), CruiseAltitude = "FL240", Route = "MERIT HFD PUT BOSOX",
                    AirportD = Main.config.GetAirport("KJFK"), AirportA = Main.config.GetAirport("KBOS"), Network = OnlineNetwork.Offline
                };
                info.StartFlight();
                // Marks the flight as ended and complete by hand, without flying it.
                info.InFlight = false;
                info.FlightComplete = true;
                info.CurrentPhase = FlightPhase.Complete;
                // The expected file name uses the saved flight id before filing.
                file = Path.Combine(Main.config.AppData, $"fenviRex Flight {DataPersist.SavedFlightID}.fdr");
                // Forces the no-connection path; the earlier status is restored in finally.
                Main.config.NetworkValidated = NetworkStatus.NoConnection;

                _app.Call("FilePIREP");
                Assert.True(File.Exists(file), _app.Log);
                Assert.Contains("Networking temporarily disabled, saving flight data", _app.Log);
                Assert.Contains("View Offline Flight Data|Do you want to open a window to the directory containing the flight data?", _app.Dialogs.Seen().Skip(seen));
                Assert.True(_app.Ui(() => _app.Get<ToolStripMenuItem>("mnuSubmitFlight").Available));
                // After filing, Main.info holds a new flight.
                Assert.NotSame(info, Main.info); // the form is reset for the next flight
                // The flight must not have reached the server.
                Assert.DoesNotContain(((IList)State["flights"]).Cast<IDictionary<string, object>>(), f => (string)f["callsign"] == "PRV901");
            } finally {
                Main.config.NetworkValidated = net;
                if (file != null) File.Delete(file);
            }
        }
    }
}
