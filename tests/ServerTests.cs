using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;
using Xunit;

namespace FenviRex.Tests {
    // RequestSender against the server stand-in, with the started window's Main.config (HTTPServer,
    // key) and its messages in the status log
    [Collection("App")]
    public class ServerTests {
        readonly App _app;
        public ServerTests(App app) => _app = app;

        static IDictionary<string, object> State => (IDictionary<string, object>)App.Server("stub/state");
        static readonly IDictionary<string, object> Data = (IDictionary<string, object>)new JavaScriptSerializer { MaxJsonLength = int.MaxValue }
            .DeserializeObject(File.ReadAllText(Path.Combine(App.Repo, "stubs", "server", "data.json")));
        static IEnumerable<IDictionary<string, object>> List(string name) => ((IList)Data[name]).Cast<IDictionary<string, object>>();

        // A flight from KJFK to KBOS, started (SavedFlightTests too)
        internal static FlightData Flight(string callsign, VirtualAirline va = null) {
            var f = new FlightData {
                Callsign = callsign, EquipmentType = Main.config.GetEquipment("B738"), CruiseAltitude = "FL240", Route = "MERIT HFD PUT BOSOX",
                AirportD = Main.config.GetAirport("KJFK"), AirportA = Main.config.GetAirport("KBOS"), VA = va, Network = OnlineNetwork.Offline
            };
            f.StartFlight();
            return f;
        }

        [Fact]
        public void RequestsDataAndSendsFlightsToTheServer() {
            // Airports and equipment, as the data update reads them
            var (equipment, airports) = RequestSender.RequestDataUpdate();
            Assert.Equal(List("equipment").Select(e => (string)e["icao"]), equipment.Select(e => e.ICAO));
            Assert.Equal(List("airports").Count(), airports.Count);
            Airport jfk = airports.Single(a => a.ICAO == "KJFK");
            Assert.Equal(("JFK", 40.64, -73.78, true), (jfk.IATA, Math.Round(jfk.Latitude, 2), Math.Round(jfk.Longitude, 2), jfk.HasPavedRunways));
            Assert.Equal("Boeing 737-800", equipment.Single(e => e.ICAO == "B738").Name);

            // Virtual airlines with their fleets and airports (looked up in the loaded airports)
            var vas = RequestSender.RequestVAs().ToList();
            Assert.Equal(new[] { 11, 12, 13 }, vas.Select(v => v.ID));
            VirtualAirline acv = vas[0];
            Assert.Equal(("Atlantic Crossing Virtual", "ACV1042"), (acv.Name, acv.UserID));
            Assert.Contains("B763", acv.EquipmentCodes);
            Assert.Contains(acv.Airports, a => a?.ICAO == "EGLL");

            // Weather: METAR and TAF per known station; a station the server has no report for is left out
            var wx = RequestSender.RequestWX(new[] { "KJFK", "kbos", "KXYZ" }).ToList();
            Assert.Equal(new[] { "KJFK METAR", "KJFK TAF", "KBOS METAR", "KBOS TAF" }, wx.Select(w => w.Airport.ICAO + " " + w.Type));
            Assert.StartsWith("KJFK 121751Z", wx[0].Data);

            FlightData saved = Main.info;
            try {
                Main.info = Flight("SRV101", Main.config.VirtualAirlines.First(v => v.ID == 11));
                string id = DataPersist.SavedFlightID;
                // A position report as the update loop makes it
                var pos = new PositionData(41.2, -72.9) { AltitudeMSL = 24000, Heading = 60, Groundspeed = 440, Phase = FlightPhase.Enroute, SimTime = DateTime.UtcNow };
                string xml = DataPersist.PersistFlightData(false, pos);
                int Sent() => ((IDictionary<string, object>)State["positions"]).TryGetValue(id, out object n) ? (int)n : 0;
                int sent = Sent();
                Assert.True(RequestSender.SendPositionUpdate(xml, id), _app.Log);
                Assert.Equal(sent + 1, Sent());

                // The flight report: an id, its link, and the airline's own link for an auto-submitting airline
                FlightReport report = RequestSender.SendPIREP(xml);
                Assert.NotNull(report);
                var flight = (IDictionary<string, object>)((IList)State["flights"])[int.Parse(report.ID) - 1];
                Assert.Equal(new object[] { id, "SRV101", "B738", "KJFK", "KBOS", "11", 1 },
                    new[] { "clientID", "callsign", "equipment", "airportD", "airportA", "va", "positionCount" }.Select(k => flight[k]));
                Assert.Equal($"https://localhost/flight.do?id={report.ID}", report.URL);
                Assert.Equal(("Atlantic Crossing Virtual", report.URL + "&va=11"), (report.ExternalName, report.ExternalURL));

                // A report the server refuses (an airport it does not know) gives no report, and says so
                int filed = ((IList)State["flights"]).Count;
                Assert.Null(RequestSender.SendPIREP(xml.Replace("<airportA>KBOS</airportA>", "<airportA>ZZZZ</airportA>")));
                Assert.Equal(filed, ((IList)State["flights"]).Count);
                App.WaitFor(() => _app.Log.Contains("Error sending flight data - BadRequest"), 5000, () => _app.Log);
            } finally {
                Main.info = saved;
            }

            // The licence side: the server never issues a key
            Assert.Null(RequestSender.RequestKey("local-info"));
            App.WaitFor(() => _app.Log.Contains("Error loading fenviRex key - Forbidden"), 5000, () => _app.Log);
        }
    }
}
