using System;
using System.IO;

namespace FenviRex
{
    /// <summary>
    /// Handles simple flight plan reading and writing.
    /// </summary>
    public class SBPlanHandler : FlightPlanReader, FlightPlanWriter
    {
        /// <summary>
        /// Gets or sets the filename.
        /// </summary>
        /// <value>The name of the file.</value>
        public string FileName { get; set; }

        /// <summary>
        /// Returns a human-readable file filter for this plan type.
        /// </summary>
        public string FileFilter {
            get { return "Squawkbox 3/4 Flight Plans (*.sfp)|*.sfp"; }
        }

        /// <summary>
        /// Retrieves the default extension for this plan type.
        /// </summary>
        public string Extension {
            get { return "sfp"; }
        }

        /// <summary>
        /// Squawkbox 3 runs in FS2004, Squawkbox 4 in FSX and Prepar3D.
        /// </summary>
        public System.Collections.Generic.ICollection<SimVersion> Simulators {
            get { return new[] { SimVersion.FS9, SimVersion.FSX, SimVersion.P3D, SimVersion.P3Dx64 }; }
        }

        /// <summary>
        /// Opens a file, if it is of the proper format.
        /// </summary>
        /// <returns></returns>
        public FlightPlan Open()
        {
            if (Path.GetExtension(FileName).ToLower().TrimStart('.') != Extension) return null;
            FlightPlan fp = new FlightPlan();
            fp.FileName = FileName;
            // Each field is read from the SBFlightPlan section of an INI-style file; missing keys
            // give an empty string.
            fp.AirportD = Main.config.GetAirport(RegTools.ReadINI("SBFlightPlan", "Departure", string.Empty, FileName));
            fp.AirportA = Main.config.GetAirport(RegTools.ReadINI("SBFlightPlan", "Arrival", string.Empty, FileName));
            fp.AirportL = Main.config.GetAirport(RegTools.ReadINI("SBFlightPlan", "Alternate", string.Empty, FileName));
            // Altitude is kept as raw text, for example "FL350", and is not converted.
            fp.CruiseAltitude = RegTools.ReadINI("SBFlightPlan", "Altitude", string.Empty, FileName);
            fp.Route = RegTools.ReadINI("SBFlightPlan", "Route", string.Empty, FileName);
            fp.Remarks = RegTools.ReadINI("SBFlightPlan", "Remarks", string.Empty, FileName);
            return fp;
        }

        /// <summary>
        /// Saves the specified route object to a file.
        /// </summary>
        public void Save(FlightRoute rt)
        {
            // Airports that are null are left out, so an existing file keeps its old value for
            // that key.
            if (rt.AirportD != null) RegTools.WriteINI("SBFlightPlan", "Departure", rt.AirportD.ICAO, FileName);
            if (rt.AirportA != null) RegTools.WriteINI("SBFlightPlan", "Arrival", rt.AirportA.ICAO, FileName);
            if (rt.AirportL != null) RegTools.WriteINI("SBFlightPlan", "Alternate", rt.AirportL.ICAO, FileName);
            // Written into the same file without clearing it first, so keys not written here
            // remain.
            RegTools.WriteINI("SBFlightPlan", "Altitude", rt.CruiseAltitude, FileName);
            RegTools.WriteINI("SBFlightPlan", "Route", rt.Route, FileName);
            RegTools.WriteINI("SBFlightPlan", "Remarks", rt.Remarks, FileName);
        }
    }

    /// <summary>
    /// Handles X-Plane 9/10 flight plan reading and writing.
    /// </summary>
    public class XP9PlanHandler : FlightPlanReader, FlightPlanWriter
    {
        /// <summary>
        /// Gets or sets the filename.
        /// </summary>
        /// <value>The name of the file.</value>
        public string FileName { get; set; }

        /// <summary>
        /// Returns a human-readable file filter for this plan type.
        /// </summary>
        public string FileFilter {
            get { return "X-Plane 9/10 Flight Plans (*.fms)|*.fms"; }
        }

        /// <summary>
        /// Retrieves the default extension for this plan type.
        /// </summary>
        public string Extension {
            get { return "fms"; }
        }

        public System.Collections.Generic.ICollection<SimVersion> Simulators {
            get { return new[] { SimVersion.XP10, SimVersion.XP11 }; }
        }

        /// <summary>
        /// Opens a file, if it is of the proper format.
        /// </summary>
        /// <returns></returns>
        public FlightPlan Open()
        {
            // Only .fms files are parsed; other extensions return null.
            if (Path.GetExtension(FileName).ToLower().TrimStart('.') != Extension) return null;
            FlightPlan fp = new FlightPlan();
            fp.FileName = FileName;
            using (FileStream fs = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                using (StreamReader sr = new StreamReader(fs))
                {
                    // The first line plus the next three are skipped as header, matching the four
                    // header lines Save writes.
                    string line = sr.ReadLine();
                    for (int i = 0; i < 3 && line != null; i++) line = sr.ReadLine();
                    // A line read after the header is only taken when the stream has more data, so
                    // the fifth line is the first waypoint.
                    while (!sr.EndOfStream)
                    {
                        line = sr.ReadLine();
                        string[] details = line.Split(new char[] { ' ' });
                        // Lines with five or more space-separated fields become waypoints; shorter
                        // lines are ignored.
                        // Type 0 is the closing "0 ---- 0 0.000000 0.000000" line, not a waypoint.
                        if (details.Length > 4 && details[0] != "0")
                        {
                            // Build navigation aid
                            NavigationAid n = new NavigationAid();
                            n.Code = details[1];
                            // Coordinates have a decimal point, whatever the current culture.
                            n.Latitude = double.Parse(details[3], System.Globalization.CultureInfo.InvariantCulture);
                            n.Longitude = double.Parse(details[4], System.Globalization.CultureInfo.InvariantCulture);
                            switch (details[0])
                            {
                                case "1":
                                    n.Type = Navaid.Airport;
                                    break;
                                case "2":
                                    n.Type = Navaid.VOR;
                                    break;
                                case "3":
                                    n.Type = Navaid.Fix;
                                    break;
                                // Types other than 1, 2 and 3 are kept as waypoints with no navaid
                                // type.
                                default:
                                    n.Type = Navaid.None;
                                    break;
                            }
                            fp.AddWaypoint(n);
                        }
                    }
                }
            }

            // The plan runs from its first airport to its last; the fixes between are its route.
            System.Collections.Generic.List<NavigationAid> wps = fp.Waypoints;
            int d = wps.FindIndex(n => n.Type == Navaid.Airport), a = wps.FindLastIndex(n => n.Type == Navaid.Airport);
            if (d < a)
            {
                fp.AirportD = Main.config.GetAirport(wps[d].Code);
                fp.AirportA = Main.config.GetAirport(wps[a].Code);
            }
            fp.Route = fp.RouteFromWaypoints();
            return fp;
        }

        /// <summary>
        /// Saves the specified route object to a file.
        /// </summary>
        public void Save(FlightRoute rt)
        {
            // CreateNew throws if the file exists, so saving never overwrites an existing plan.
            using (FileStream fs = new FileStream(FileName, FileMode.CreateNew, FileAccess.Write, FileShare.None))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.WriteLine("I");
                    sw.WriteLine("3 version");
                    sw.WriteLine("4");
                    sw.WriteLine("1");
                    // The airports open and close the plan, as Open reads them.
                    Func<Airport, NavigationAid> apt = ap => new NavigationAid { Code = ap.ICAO, Type = Navaid.Airport, Latitude = ap.Latitude, Longitude = ap.Longitude, Altitude = ap.Altitude };
                    System.Collections.Generic.List<NavigationAid> wps = rt.Waypoints.FindAll(n => n.Code != rt.AirportD.ICAO && n.Code != rt.AirportA.ICAO);
                    wps.Insert(0, apt(rt.AirportD));
                    wps.Add(apt(rt.AirportA));
                    foreach (NavigationAid wp in wps)
                    {
                        System.Collections.Generic.IList<string> sl = new System.Collections.Generic.List<string>();
                        switch (wp.Type)
                        {
                            case Navaid.Airport:
                                sl.Add("1");
                                break;
                            case Navaid.VOR:
                                sl.Add("2");
                                break;
                            case Navaid.Fix:
                                sl.Add("3");
                                break;
                            default:
                                // Unknown types are written as 11, which Open reads back as
                                // Navaid.None.
                                sl.Add("11");
                                break;
                        }
                        sl.Add(wp.Code);
                        // Fields follow Open's layout: type, code, altitude, latitude, longitude.
                        sl.Add(wp.Altitude.ToString());
                        sl.Add(wp.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        sl.Add(wp.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        sw.WriteLine(string.Join(" ", sl));
                    }
                }
            }
        }
    }
}
