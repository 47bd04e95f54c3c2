using System;
using System.IO;

namespace FenviRex
{
	/// <summary>
	/// Handles FS2004/FSX flight plan reading and writing.
	/// </summary>
	public class FS9PlanHandler : FlightPlanReader, FlightPlanWriter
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
				get { return "FS2004 Flight Plans (*.pln)|*.pln"; }
			}

			/// <summary>
			/// Retrieves the default extension for this plan type.
			/// </summary>
			public string Extension {
				get { return "pln"; }
			}

			/// <summary>
			/// The INI form of the .pln format is FS2004's; FSX and later read the XML form.
			/// </summary>
			public System.Collections.Generic.ICollection<SimVersion> Simulators {
				get { return new[] { SimVersion.FS9 }; }
			}


		/// <summary>
		/// Builds FS9 degree and decimal-minute text, for example N40* 38.38', W73* 46.73',
		/// +000013.00,.
		/// </summary>
		private string FormatFS9LatLon(GeoLocation l)
		{
			// Format geoposition
			GeoPosition p = new GeoPosition(l.Latitude, l.Longitude);
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append((p.Latitude >= 0) ? 'N' : 'S');
			sb.Append(Math.Abs(p.LatitudeDegrees).ToString("#0"));
			sb.Append("* ");
			// Minutes come from the fraction left after whole degrees, kept positive.
			sb.Append(Math.Abs((p.Latitude - p.LatitudeDegrees) * 60.0).ToString("#0.00", System.Globalization.CultureInfo.InvariantCulture));
			sb.Append("', ");
			sb.Append((p.Longitude >= 0) ? 'E' : 'W');
			sb.Append(Math.Abs(p.LongitudeDegrees).ToString("##0"));
			sb.Append("* ");
			sb.Append(Math.Abs((p.Longitude - p.LongitudeDegrees) * 60.0).ToString("#0.00", System.Globalization.CultureInfo.InvariantCulture));
			sb.Append("', +");
			sb.Append(p.Altitude.ToString("000000.00", System.Globalization.CultureInfo.InvariantCulture));
			sb.Append(',');
			return sb.ToString();
		}

		private double ConvertFS9LatLon(string info)
		{
			string[] sa = info.Trim().Split(new string[] { "* " }, StringSplitOptions.None);
			string hemi = sa[0].Substring(0, 1).ToUpper();
			// Whole degrees only; a fraction in the degree part makes int.Parse throw.
			double val = int.Parse(sa[0].Substring(1));
			// The last character, the minute quote, is dropped before parsing.
			if (sa[1].Length >= 1) val += Parse.ParseDouble(sa[1].Substring(0, sa[1].Length - 1), 0) / 60;
			if (hemi == "S" || hemi == "W") val *= -1;
			return val;
		}

        /// <summary>
        /// Opens a file, if it is of the proper format.
        /// </summary>
        /// <returns></returns>
        public FlightPlan Open()
        {
            if (Path.GetExtension(FileName).ToLower().TrimStart('.') != Extension) return null;
			// Files that load as XML are FSX plans with the same extension, so they return null
			// here and are left to FSXPlanHandler.
			try {
				System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
				doc.XmlResolver = null;
				doc.Load(FileName);
				return null;
			} catch(Exception) {}

			FlightPlan fp = new FlightPlan();
			fp.FileName = FileName;
            fp.CruiseAltitude = RegTools.ReadINI("flightplan", "cruising_altitude", Main.info.CruiseAltitude, FileName);

			string depId = RegTools.ReadINI("flightplan", "departure_id", string.Empty, FileName);
			string destId = RegTools.ReadINI("flightplan", "destination_id", string.Empty, FileName);
			// The ID is the text before the first comma, because Save appends the coordinates
			// after it.
			fp.AirportD = Main.config.GetAirport(depId.Split(new char[] { ',' })[0].Trim());
			fp.AirportA = Main.config.GetAirport(destId.Split(new char[] { ',' })[0].Trim());
			fp.Route = RegTools.ReadINI("flightplan", "route", string.Empty, FileName);
			bool hasRoute = !string.IsNullOrEmpty(fp.Route);

			// Read in waypoints and add them to the collection, checking for airways along the way.
			System.Collections.Generic.List<string> routeNavs = new System.Collections.Generic.List<string>();

			// FS9 placed SIDs at the start of the list of waypoints; check for it.
			string sid = RegTools.ReadINI("flightplan", "sid", null, FileName);
			// A missing sid key reads as an empty string, since ReadINI never returns null.
			if (sid.IndexOf('.') > -1) sid = sid.Substring(0, sid.IndexOf('.'));
			if (!string.IsNullOrEmpty(sid) && NavigationAid.IsTerminalRoute(sid))
				fp.Route = string.Format("{0} {1}", sid, fp.Route);

			// Read in waypoints
			ushort i = 0;
			// depId is reused as the loop value; reading stops at the first missing waypoint key.
			while(!string.IsNullOrEmpty(depId)) {
				depId = RegTools.ReadINI("flightplan", "waypoint." + i.ToString(), string.Empty, FileName);
				i++;
				if(!string.IsNullOrEmpty(depId)) {
					if(depId.Length > 6) {
						string[] awp = depId.ToUpper().Split(new char[] { ',' });
						NavigationAid n = new NavigationAid();
						// Fields are counted from the end, so a leading region field can be
						// present or not.
						n.Code = awp[awp.Length - 6].Trim();
						n.TypeName = awp[awp.Length - 5].Trim();
						n.Latitude = ConvertFS9LatLon(awp[awp.Length - 4]);
						n.Longitude = ConvertFS9LatLon(awp[awp.Length - 3]);
						fp.AddWaypoint(n);
						if (n.Type != Navaid.Airport) routeNavs.Add(n.Code);

					} else {
						// Short entries are overwritten with an empty value.
						RegTools.WriteINI("flightplan", "waypoint." + (i - 1).ToString(),
						                  string.Empty, FileName);
					}
				}
			}
			// Waypoints build the route only when the file had no route text.
			if (!hasRoute && routeNavs.Count > 1)
				fp.Route = string.Format("{0} {1}", fp.Route, string.Join(" ", routeNavs.ToArray())).Trim();
			
			// FS9 placed STARs at the end of the list of waypoints; check for it.
			string star = RegTools.ReadINI("flightplan", "star", null, FileName);
			// A missing star key reads as an empty string, as sid does.
			if (star.IndexOf('.') > -1) star = star.Substring(0, star.IndexOf('.'));
			if (!string.IsNullOrEmpty(star) && NavigationAid.IsTerminalRoute(star))
				fp.Route = string.Format("{0} {1}", fp.Route, star);
			
			return fp;
        }

		/// <summary>
		/// Saves the specified route object to a file.
		/// </summary>
		public void Save(FlightRoute rt)
		{
			// Cruise altitude fix
			string ca = rt.CruiseAltitude;
			// A blank altitude becomes 35000; FL values become feet, for example FL350 becomes
			// 35000.
			if(string.IsNullOrWhiteSpace(ca))
				ca = "35000";
			else if(ca.StartsWith("FL", StringComparison.InvariantCultureIgnoreCase))
			{
				uint flCount;
				uint.TryParse(ca.Substring(2), out flCount);
				ca = (flCount * 100).ToString();
			}

			// Add basic info
			RegTools.WriteINI("flightplan", "AppVersion", "9.0.30612", FileName);
            RegTools.WriteINI("flightplan", "title", rt.AirportD.ICAO + " to " + rt.AirportA.ICAO, FileName);
            RegTools.WriteINI("flightplan", "description", rt.AirportD.ICAO + ", " + rt.AirportA.ICAO, FileName);
            RegTools.WriteINI("flightplan", "type", "IFR", FileName);
            RegTools.WriteINI("flightplan", "routetype", "0", FileName);
            RegTools.WriteINI("flightplan", "fenviRex", "1", FileName);
            RegTools.WriteINI("flightplan", "cruising_altitude", ca, FileName);
            RegTools.WriteINI("flightplan", "route", rt.Route, FileName);
            RegTools.WriteINI("flightplan", "departure_id", rt.AirportD.ICAO + ", " + FormatFS9LatLon(rt.AirportD), FileName);
            RegTools.WriteINI("flightplan", "departure_position", "GATE ?", FileName);
            RegTools.WriteINI("flightplan", "destination_id", rt.AirportA.ICAO + ", " + FormatFS9LatLon(rt.AirportA), FileName);
            RegTools.WriteINI("flightplan", "departure_name", rt.AirportD.Name, FileName);
            RegTools.WriteINI("flightplan", "destination_name", rt.AirportA.Name, FileName);

			// Each code is written once; the departure is added first so it is not repeated.
			System.Collections.Generic.IList<string> dupCheck = new System.Collections.Generic.List<string>();
            
            // Departure waypoint
			dupCheck.Add(rt.AirportD.ICAO);
			RegTools.WriteINI("flightplan", "waypoint.0", ", " + rt.AirportD.ICAO + ", , " + rt.AirportD.ICAO +
                              ", A, " + FormatFS9LatLon(rt.AirportD), FileName);
            
            // Intermediate waypoints
            ushort i = 1;
            foreach(NavigationAid n in rt.Waypoints) {
				if (!dupCheck.Contains(n.Code)) {
					dupCheck.Add(n.Code);
	                System.Text.StringBuilder sb = new System.Text.StringBuilder();
	                if (!string.IsNullOrEmpty(n.Region)) sb.Append(n.Region);
	                sb.Append(", ");
	                sb.Append(n.Code);
	                sb.Append(", , ");
	                sb.Append(n.Code);
	                sb.Append(", ");
	                // Only the first letter of the type name is written; an empty type name
	                // throws.
	                sb.Append(n.TypeName.Substring(0, 1));
	                sb.Append(", ");
	                sb.Append(FormatFS9LatLon(n));
	                RegTools.WriteINI("flightplan", "waypoint." + i.ToString(), sb.ToString(), FileName);
	                i++;
				}
			}

			// Destination waypoint
			if(!dupCheck.Contains(rt.AirportA.ICAO))
				RegTools.WriteINI("flightplan", "waypoint." + i.ToString(), ", " + rt.AirportA.ICAO + ", , " + rt.AirportA.ICAO +
		                          						", A, " + FormatFS9LatLon(rt.AirportA), FileName);
		}
	}
}
