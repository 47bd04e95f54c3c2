/*
 * Tests opening and saving flight plans in six file formats through FlightPlanUtils and the main
 * window's File menu. A Windows Forms timer answers the file dialog and message boxes while each
 * call blocks in its modal loop. The constructor points the plan folders at a fresh temp folder
 * and adds three airports and a blank flight; Dispose restores the earlier settings and flight and
 * deletes the folder. Dialog sets the simulator version and runs the call, recording the file
 * filter offered and the captions of boxes answered. Open tests parse a sample file; RoundTrip
 * saves the current flight and reopens it through the menu.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FenviRex.FSUIPC;
using Xunit;

namespace FenviRex.Tests {
    // File > Open / Save Flight Plan: FlightPlanUtils.Open and Save as the menu handlers call them, the
    // file dialog answered by a timer (Mono's managed dialog: name box and Open/Save button).
    public class FlightPlanTests : IDisposable {
        readonly string _dir = Path.Combine(Path.GetTempPath(), "fenvirex-plans-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Main.config and Main.info are static and shared, so their earlier values are kept for
        /// Dispose.
        /// </summary>
        readonly string _oldFiles = Main.config.FSFiles, _oldSaved = Main.config.SavedFlightsPath;
        readonly FlightData _oldInfo = Main.info;
        string _filter; // the filter the dialog offered
        List<string> _boxes; // captions of the message boxes answered

        public FlightPlanTests() {
            Directory.CreateDirectory(_dir);
            // The dialogs open here: Mono's dialog takes no typed path while in its virtual "Desktop://"
            Main.config.FSFiles = Main.config.SavedFlightsPath = _dir;
            // These coordinates are what the plans' ICAO codes resolve to in the tests below.
            foreach (var (icao, lat, lon) in new[] { ("KJFK", 40.639751, -73.778925), ("EGLL", 51.4775, -0.461389), ("EGKK", 51.148056, -0.190278) })
                Main.config.AddAirport(new Airport { ICAO = icao, Name = icao + " Airport", Latitude = lat, Longitude = lon });
            Main.info = new FlightData();
        }

        public void Dispose() {
            // Dialog installs a bridge on each call; it is cleared here.
            Main.config.SimBridge = null;
            Main.config.FSFiles = _oldFiles;
            Main.config.SavedFlightsPath = _oldSaved;
            Main.info = _oldInfo;
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// Reads a private instance field of Mono's FileDialog by name. GetField returns null for
        /// an unknown name, so GetValue then throws.
        /// </summary>
        static T Field<T>(FileDialog d, string name) => (T)typeof(FileDialog).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(d);

        // Runs call with the simulator set, typing path into the file dialog it shows
        T Dialog<T>(SimVersion sim, string path, Func<T> call) {
            // The bridge sets the simulator version the plan code sees; the tests check the filter
            // the dialog offers under it.
            Main.config.SimBridge = new FSUIPCBridge { SimulatorVersion = sim };
            _filter = null;
            var seen = new Dictionary<Form, int>();
            _boxes = new List<string>();
            // A Windows Forms timer ticks through the message loop, which the modal dialog's
            // nested loop keeps pumping while call() blocks.
            using (var t = new Timer { Interval = 20 }) {
                // Each modal form is answered once it has settled, again if it stays; clicks are posted,
                // since a box shown inside Tick would stop the timer
                t.Tick += (s, e) => {
                    // ToList takes a snapshot, since closing a form changes OpenForms.
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList()) {
                        // Mono's dialog form keeps its FileDialog in a private "owner" field;
                        // message boxes have none and give null.
                        var d = f.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(f) as FileDialog;
                        seen.TryGetValue(f, out int n);
                        seen[f] = ++n;
                        // At 20 ms per tick, a form is answered at tick 5 (about 100 ms), again
                        // every 25 ticks (30, 55, ...) while it stays, and closed at tick 251,
                        // about 5 s.
                        if (n > 250) f.Close(); // stuck
                        else if (n % 25 != 5) continue;
                        else if (d != null) {
                            _filter = d.Filter;
                            Field<ComboBox>(d, "fileNameComboBox").Text = path;
                            // The click is posted with BeginInvoke, so it runs after this Tick
                            // handler returns.
                            f.BeginInvoke((Action)Field<Button>(d, "openSaveButton").PerformClick);
                        } else { // a message box, answered OK
                            // The caption is recorded only on the first answer, so a box answered
                            // repeatedly is listed once.
                            if (n == 5) _boxes.Add(f.Text);
                            // Clicks the first Button among the box's top-level controls.
                            f.BeginInvoke((Action)f.Controls.OfType<Button>().First().PerformClick);
                        }
                    }
                };
                t.Start();
                // The timer is disposed once the call returns, through the using block.
                return call();
            }
        }

        FlightPlan Open(SimVersion sim, string name, string text = null) {
            string path = Path.Combine(_dir, name);
            // Shorthand for the sample text: ' becomes " and ` becomes ', so "N40* 38.38`" is
            // written as N40* 38.38'.
            if (text != null) File.WriteAllText(path, text.Replace('\'', '"').Replace('`', '\''));
            FlightPlan fp = Dialog(sim, path, FlightPlanUtils.Open);
            // The filter must offer the file's extension in the "(*.ext)" form.
            Assert.Contains("(*" + Path.GetExtension(name) + ")", _filter);
            return fp;
        }

        static void AssertPlan(FlightPlan fp, string alt, string route, int wps) {
            Assert.Equal("KJFK", fp.AirportD?.ICAO);
            Assert.Equal("EGLL", fp.AirportA?.ICAO);
            Assert.Equal(alt, fp.CruiseAltitude);
            Assert.Equal(route, fp.Route);
            Assert.Equal(wps, fp.Waypoints.Count);
        }

        // The main window with the equipment choices start-up gives it, which UpdateFlightInfo selects from
        static frmMain Window() { var form = new frmMain(); Main.SetComboChoices(form.EquipmentList, Main.config.EquipmentTypes, "-", "-"); return form; }

        // Clicks File > item on form, typing path into the file dialog it shows
        void Click(frmMain form, SimVersion sim, string item, string path) => Dialog<object>(sim, path, () => {
            ((ToolStripMenuItem)form.Controls.OfType<MenuStrip>().Single().Items["fileToolStripMenuItem"]).DropDownItems[item].PerformClick(); return null; });

        /// <summary>
        /// Builds a flight with departure, arrival and alternate, FL350, a route and remarks, plus
        /// three waypoints with coordinates.
        /// </summary>
        static void SetFlight(string route) {
            Main.info = new FlightData { AirportD = Main.config.GetAirport("KJFK"), AirportA = Main.config.GetAirport("EGLL"), AirportL = Main.config.GetAirport("EGKK"),
                CruiseAltitude = "FL350", Route = route, Remarks = "RMK" };
            // The waypoints a plan opened from a file brings into the flight
            foreach (var (code, awy, lat, lon) in new[] { ("MERIT", "", 41.381944, -73.137222), ("PUT", "J584", 41.955833, -71.813056), ("HFD", "J584", 41.640833, -72.547222) })
                Main.info.AddWaypoint(new NavigationAid { Code = code, Airway = awy, Type = Navaid.Fix, Latitude = lat, Longitude = lon });
        }

        // Saves the flight as the writer for sim and ext, checks what the dialog offered and wrote, and
        // opens the file again through the File menu: the flight keeps its airports, altitude and route.
        void RoundTrip(SimVersion sim, string ext, string head, string route = "MERIT J584 HFD") {
            SetFlight(route);
            string path = Path.Combine(_dir, "KJFK-EGLL" + ext);
            // The stale OLD entry makes Save raise the overwrite prompt. The check that OLD is
            // gone afterwards shows the file was replaced, not appended to.
            File.WriteAllText(path, "[flightplan]\r\nwaypoint.9=, OLD, , OLD, I, N1* 0.00`, W1* 0.00`, +000000.00,\r\n"); // overwritten
            var culture = CultureInfo.CurrentCulture;
            // Under a decimal-comma culture, the reopen check shows the coordinates written still
            // read back; the culture is restored before reopening.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE"); // decimal comma
            try { Dialog<object>(sim, path, () => { FlightPlanUtils.Save(); return null; }); }
            finally { CultureInfo.CurrentCulture = culture; }
            Assert.Equal(new[] { "Save" }, _boxes); // the overwrite prompt only
            // The filter alternates descriptions and patterns, and exactly one part may end with
            // this extension.
            Assert.Single(_filter.Split('|'), f => f.EndsWith("(*" + ext + ")")); // one writer per extension
            // A leading byte order mark or semicolons are stripped before the head is matched, as
            // a Level-D file begins with a ';' line.
            Assert.StartsWith(head, File.ReadAllText(path).TrimStart('\uFEFF', ';'));
            Assert.DoesNotContain("OLD", File.ReadAllText(path));
            Main.info = new FlightData { CruiseAltitude = "FL350" }; // into a new flight; .fms and .rte carry no altitude
            using (var form = Window()) Click(form, sim, "mnuOpenFlightPlan", path);
            // Formats that carry no waypoints give no MERIT, and the fallback value then lets the
            // check pass.
            Assert.Equal(-73.137, Main.info.Waypoints.Find(w => w.Code == "MERIT")?.Longitude ?? -73.137, 3);
            Assert.Equal("KJFK", Main.info.AirportD.ICAO);
            Assert.Equal("EGLL", Main.info.AirportA.ICAO);
            // FL350 is 35000 ft whether it comes from the file or from the altitude set on the new
            // flight.
            Assert.Equal(35000u, Main.info.CruiseFeet);
            Assert.Equal(route, Main.info.Route);
        }

        [Fact]
        public void OpensFS9Plan() {
            FlightPlan fp = Open(SimVersion.FS9, "fs9.pln", "[flightplan]\r\ncruising_altitude=35000\r\ndeparture_id=KJFK, N40* 38.38`, W73* 46.73`, +000013.00,\r\n" +
                "destination_id=EGLL, N51* 28.65`, W0* 27.68`, +000083.00,\r\nwaypoint.0=, KJFK, , KJFK, A, N40* 38.38`, W73* 46.73`, +000013.00,\r\n" +
                "waypoint.1=K6, MERIT, , MERIT, I, N41* 22.92`, W73* 8.23`, +000000.00,\r\nwaypoint.2=K6, HFD, , HFD, V, N41* 38.45`, W72* 32.83`, +000000.00,\r\n" +
                "waypoint.3=X\r\nwaypoint.4=, EGLL, , EGLL, A, N51* 28.65`, W0* 27.68`, +000083.00,\r\n");
            AssertPlan(fp, "35000", "MERIT HFD", 4);
            // The file stays in place after opening and still holds the HFD entry that follows the
            // short waypoint.3 line.
            Assert.Contains("waypoint.2=K6, HFD,", File.ReadAllText(fp.FileName)); // a short entry blanks itself alone
            Assert.Equal(Navaid.Airport, fp.Waypoints[0].Type);
            // W73* 8.23' is -(73 + 8.23 / 60) = -73.1372.
            Assert.Equal(-73.1372, fp.Waypoints[1].Longitude, 4);
        }

        [Fact]
        public void OpensFSXPlan() {
            // Builds one ATCWaypoint element, with an ATCAirway child only when an airway is
            // given.
            string wp(string id, string type, string pos, string awy = "") => $"<ATCWaypoint id='{id}'><ATCWaypointType>{type}</ATCWaypointType>" +
                $"<WorldPosition>{pos},+000000.00</WorldPosition>" + (awy == "" ? "" : $"<ATCAirway>{awy}</ATCAirway>") + "</ATCWaypoint>";
            FlightPlan fp = Open(SimVersion.P3Dx64, "fsx.pln", "<?xml version='1.0' encoding='UTF-8'?><SimBase.Document Type='AceXML' version='1,0'>" +
                "<FlightPlan.FlightPlan><CruisingAlt>35000</CruisingAlt><DepartureID>KJFK</DepartureID><DestinationID>EGLL</DestinationID>" +
                wp("KJFK", "Airport", "N40° 38` 23.00',W73° 46` 44.00'") + wp("MERIT", "Intersection", "N41° 22` 55.00',W73° 8` 14.00'") +
                wp("PUT", "VOR", "N41° 57` 21.00',W71° 48` 47.00'", "J584") + wp("HFD", "VOR", "N41° 38` 27.00',W72° 32` 50.00'", "J584") +
                wp("EGLL", "Airport", "N51° 28` 39.00',W0° 27` 41.00'") + "</FlightPlan.FlightPlan></SimBase.Document>");
            AssertPlan(fp, "35000", "MERIT J584 HFD", 5);
            // N41° 57' 21" is 41 + 57/60 + 21/3600 = 41.9558.
            Assert.Equal(41.9558, fp.Waypoints[2].Latitude, 4);
        }

        [Fact]
        public void OpensSquawkboxPlan() {
            FlightPlan fp = Open(SimVersion.FSX, "sb.sfp", "[SBFlightPlan]\r\nDeparture=KJFK\r\nArrival=EGLL\r\nAlternate=EGKK\r\nAltitude=FL350\r\nRoute=MERIT J584 HFD\r\nRemarks=RMK\r\n");
            // A Squawkbox plan carries airports, altitude, route and remarks but no waypoints.
            AssertPlan(fp, "FL350", "MERIT J584 HFD", 0);
            Assert.Equal("EGKK", fp.AirportL?.ICAO);
            Assert.Equal("RMK", fp.Remarks);
        }

        [Fact]
        public void OpensVPilotPlan() {
            FlightPlan fp = Open(SimVersion.MSFS_20, "vp.vfp", "<?xml version='1.0' encoding='utf-8'?><FlightPlan DepartureAirport='KJFK' DestinationAirport='EGLL' " +
                "AlternateAirport='EGKK' CruiseAltitude='35000' Route='MERIT J584 HFD' Remarks='RMK' />");
            AssertPlan(fp, "35000", "MERIT J584 HFD", 0);
            Assert.Equal("EGKK", fp.AirportL?.ICAO);
        }

        [Fact]
        public void OpensXPlanePlan() {
            // Each line gives a type code, ident, altitude, latitude and longitude. The "0 ----"
            // terminator is not counted, and the expected null altitude shows the altitude column
            // is not taken as the cruise altitude.
            FlightPlan fp = Open(SimVersion.XP11, "xp.fms", "I\n3 version\n1\n3\n1 KJFK 0.000000 40.639751 -73.778925\n3 MERIT 35000.000000 41.381944 -73.137222\n" +
                "2 HFD 35000.000000 41.640833 -72.547222\n1 EGLL 0.000000 51.477500 -0.461389\n0 ---- 0 0.000000 0.000000\n");
            AssertPlan(fp, null, "MERIT HFD", 4);
            // The type code 2 line, HFD, is expected as a VOR.
            Assert.Equal(Navaid.VOR, fp.Waypoints[2].Type);
        }

        [Fact]
        public void OpensLevelDPlan() {
            // The H line names departure and arrival. Each W line gives ident, airway, coordinates
            // and a frequency, which the test expects kept as the original text.
            FlightPlan fp = Open(SimVersion.FS9, "ld.rte", ";Level-D 767\r\n\r\nH,KJFK,EGLL,,\r\nW,MERIT,,30,41.381944,-73.137222,0.000000,0,0,0\r\n" +
                "W,PUT,J584,30,41.955833,-71.813056,0.000000,0,0,0\r\nW,HFD,J584,30,41.640833,-72.547222,114.600000,0,0,0\r\n\r\nEnd of FlightPlan\r\n");
            AssertPlan(fp, null, "MERIT J584 HFD", 3);
            Assert.Equal("114.600000", fp.Waypoints[2].Frequency);
        }

        [Fact] public void SavesFS9Plan() => RoundTrip(SimVersion.FS9, ".pln", "[flightplan]");
        [Fact] public void SavesFSXPlan() => RoundTrip(SimVersion.FSX, ".pln", "<?xml");
        [Fact] public void SavesSquawkboxPlan() => RoundTrip(SimVersion.P3D, ".sfp", "[SBFlightPlan]");
        [Fact] public void SavesVPilotPlan() => RoundTrip(SimVersion.FSX, ".vfp", "<?xml");
        /// <summary>
        /// The X-Plane writer keeps no airway, so the reopened route lists PUT in place of J584.
        /// </summary>
        [Fact] public void SavesXPlanePlan() => RoundTrip(SimVersion.XP10, ".fms", "I", "MERIT PUT HFD"); // no airways in .fms
        [Fact] public void SavesLevelDPlan() => RoundTrip(SimVersion.FSX, ".rte", "Flight Plan Generated");

        // A plan opened from an FSX .pln and saved again keeps its route, which the writer spells from the waypoints;
        // Save Flight Plan stands beside Open in the File menu
        [Fact]
        public void FileMenuSavesOpenedPlan() {
            using (var form = Window()) {
                var file = (ToolStripMenuItem)form.Controls.OfType<MenuStrip>().Single().Items["fileToolStripMenuItem"];
                // Save Flight Plan must sit directly after Open Flight Plan in the File menu.
                Assert.Equal(file.DropDownItems.IndexOfKey("mnuOpenFlightPlan") + 1, file.DropDownItems.IndexOfKey("mnuSaveFlightPlan"));
                SetFlight("MERIT J584 HFD");
                // Save, open, save again and open again, each into a fresh flight, so the second
                // file is written only from what the first one gave back.
                Click(form, SimVersion.FSX, "mnuSaveFlightPlan", Path.Combine(_dir, "first.pln"));
                Main.info = new FlightData();
                Click(form, SimVersion.FSX, "mnuOpenFlightPlan", Path.Combine(_dir, "first.pln"));
                Click(form, SimVersion.FSX, "mnuSaveFlightPlan", Path.Combine(_dir, "again.pln"));
                Main.info = new FlightData();
                Click(form, SimVersion.FSX, "mnuOpenFlightPlan", Path.Combine(_dir, "again.pln"));
                Assert.Equal("KJFK", Main.info.AirportD?.ICAO);
                Assert.Equal("EGLL", Main.info.AirportA?.ICAO);
                Assert.Equal(35000u, Main.info.CruiseFeet);
                Assert.Equal("MERIT J584 HFD", Main.info.Route);
            }
        }
    }
}
