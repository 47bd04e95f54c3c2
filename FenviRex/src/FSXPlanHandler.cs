/*
 * Reads and writes the XML form of .pln flight plans. Open loads the file as XML, walks the
 * ATCWaypoint elements in order, adds each as a waypoint and folds runs of points on one airway
 * into "airway exit-point" pairs to build the route text. Save builds a SimBase.Document tree from
 * a FlightRoute: departure airport, route waypoints, then arrival airport. Coordinates are written
 * by FormatFSXLatLon in the same degree-minute-second layout that ConvertFSXLatLon parses back.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Collections.Generic;

namespace FenviRex
{
	/// <summary>
	/// Handles flightplan reading and writing.
	/// </summary>
	public class FSXPlanHandler : FlightPlanReader, FlightPlanWriter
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
				get { return "FSX/Prepar3D Flight Plans (*.pln)|*.pln"; }
			}

			/// <summary>
			/// Retrieves the default extension for this plan type.
			/// </summary>
			public string Extension {
				get { return "pln"; }
			}

			/// <summary>
			/// The XML form of the .pln format, used from FSX on.
			/// </summary>
			public ICollection<SimVersion> Simulators {
				get { return new[] { SimVersion.FSX, SimVersion.P3D, SimVersion.P3Dx64, SimVersion.MSFS_20 }; }
			}

		/// <summary>
		/// Takes the hemisphere letter from the sign, then writes absolute whole degrees, minutes,
		/// seconds and a fixed ".00". With whole seconds of 23 the latitude part reads N40° 38'
		/// 23.00", and an altitude of 13 is written as +000013.00.
		/// </summary>
		private string FormatFSXLatLon(GeoLocation l)
		{
			// Format geoposition
			GeoPosition p = new GeoPosition(l.Latitude, l.Longitude);
			StringBuilder sb = new StringBuilder();
			sb.Append((p.Latitude >= 0) ? 'N' : 'S');
			sb.Append(System.Math.Abs(p.LatitudeDegrees).ToString("#0"));
			sb.Append("° ");
			sb.Append(p.LatitudeMinutes.ToString());
			sb.Append("' ");
			sb.Append(p.LatitudeSeconds.ToString());
			sb.Append(".00\",");
			sb.Append((p.Longitude >= 0) ? 'E' : 'W');
			sb.Append(System.Math.Abs(p.LongitudeDegrees).ToString("##0"));
			sb.Append("° ");
			sb.Append(p.LongitudeMinutes.ToString());
			sb.Append("' ");
			sb.Append(p.LongitudeSeconds.ToString());
			sb.Append(".00\",+");
			sb.Append(p.Altitude.ToString("000000.00", System.Globalization.CultureInfo.InvariantCulture));
			return sb.ToString();
		}

		/// <summary>
		/// Inverse of FormatFSXLatLon: splits at the degree sign, then at the apostrophe, and drops
		/// the trailing quote before the seconds. N40° 38' 23.00" gives 40 + 38/60 + 23/3600 ≈
		/// 40.6397, and an S or W letter negates the sum, so W73° 46' 44.00" becomes about
		/// -73.7789.
		/// </summary>
		private double ConvertFSXLatLon(string info)
		{
			string[] sa = info.Trim().Split(new char[] { '°' });
			string[] sb;
			string hemi = sa[0].Substring(0, 1).ToUpper();
			double val = Parse.ParseDouble(sa[0].Substring(1), 0);
			
			sb = sa[1].Trim().Split(new char[] { '\'' });
			val += Parse.ParseDouble(sb[0], 0) / 60.0;
			sb[1] = sb[1].Trim();
			val += Parse.ParseDouble(sb[1].Substring(0, sb[1].Length - 1), 0) / 3600.0;
			
			if(hemi == "S" || hemi == "W") val *= -1;
			return val;
		}

        /// <summary>
        /// Opens a file, if it is of the proper format.
        /// </summary>
        /// <returns></returns>
        public FlightPlan Open()
        {
            // FS9PlanHandler also claims .pln, but its Open returns null for any file that loads
            // as XML, while this one returns null for any file that does not. The two handlers
            // split .pln files between them that way.
            if (Path.GetExtension(FileName).ToLower().TrimStart('.') != Extension) return null;
            XmlDocument xd = new XmlDocument();
            // With no resolver, external resources the file refers to are not fetched while
            // loading.
            xd.XmlResolver = null;
			
			try {
            	xd.Load(FileName);
			} catch {
				return null;
			}
			
			FlightPlan plan = new FlightPlan();
			// Stays empty when the waypoint walk below yields two entries or fewer.
			plan.Route = string.Empty;
			plan.FileName = FileName;

			try {
				// Get root node
				XmlNode node;
				node = xd.SelectSingleNode("SimBase.Document");
				// Missing elements are raised as XmlException so the catch at the end turns them
				// into an IOException for the caller.
				if(node == null) throw new XmlException("No SimBase.Document element found");
				
				// Skip into first child
				node = node.SelectSingleNode("FlightPlan.FlightPlan");
				if(node == null) throw new XmlException("No FlightPlan element found");
				
				plan.AirportD = Main.config.GetAirport(XMLTools.GetChild(node, "DepartureID", string.Empty));
				plan.AirportA = Main.config.GetAirport(XMLTools.GetChild(node, "DestinationID", string.Empty));
				plan.CruiseAltitude = XMLTools.GetChild(node, "CruisingAlt", "0");
				
				// Read in waypoints and add them to the collection, checking for airways along the way.
				XmlNodeList waypoints = node.SelectNodes("ATCWaypoint");
				// arwy is the airway being followed, pointNav the newest point reached on it and
				// not yet written, and arwyPts the number of further points on that airway after
				// the first. For B, C(J1), D(J1), E(J1), F the list gains B, then J1 and E once F
				// ends the airway, then F. The entry point C is dropped, since B starts the
				// airway.
				string arwy = string.Empty, pointNav = string.Empty;
				short arwyPts = 0;
				bool terminalRoute = false;
				List<string> routeNavs = new List<string>();
				foreach(XmlNode n in waypoints) {
					NavigationAid awp = new NavigationAid();
					awp.TypeName = XMLTools.GetChild(n, "ATCWaypointType", "I");
					string[] iPb = XMLTools.GetChild(n, "WorldPosition", "0").Split(new char[] { ',' });
					awp.Code = XMLTools.GetAttr(n, "id", "???");
					awp.Latitude = ConvertFSXLatLon(iPb[0]);
					awp.Longitude = ConvertFSXLatLon(iPb[1]);
					plan.AddWaypoint(awp);
					
					string tAr = XMLTools.GetChild(n, "ATCAirway", string.Empty);
					awp.Airway = tAr;
					// A direct point flushes any pending airway leg, then writes itself and clears
					// the state.
					if(string.IsNullOrEmpty(tAr))
					{
						if(!string.IsNullOrEmpty(pointNav))
						{
							// A single point on an airway (arwyPts 0) is written as a plain
							// waypoint without the airway name.
							if(!string.IsNullOrEmpty(arwy) && arwyPts > 0) routeNavs.Add(arwy);
							// The airway's exit point is kept, also when the arrival follows it.
							if(pointNav != plan.AirportA?.Code) routeNavs.Add(pointNav);
						}
						routeNavs.Add(awp.Code);
						pointNav = string.Empty;
						arwy = string.Empty;
						terminalRoute = false;
						arwyPts = 0;

					} else if(tAr == arwy) {
						// While the same airway continues, only the newest point is kept as the
						// possible exit.
						pointNav = awp.Code;
						arwyPts++;

					} else if(!string.IsNullOrEmpty(pointNav)) {
						// An airway change closes the old airway at its last point and follows the
						// new one from here. C(J1) D(J1) G(J2) H(J2) F writes J1 D, then J2 H,
						// then F.
						if(arwyPts > 0 && !string.IsNullOrEmpty(arwy))
							routeNavs.Add(arwy);
						
						routeNavs.Add(pointNav);
						pointNav = awp.Code;
						arwy = tAr;
						terminalRoute = NavigationAid.IsTerminalRoute(tAr);
						arwyPts = 0;
					
					} else {
						pointNav = awp.Code;
						arwy = tAr;
						arwyPts = 0;
					}
				}

				// The first and last entries are taken as the departure and arrival airports and
				// left out. A point still pending in pointNav when the list ends is not written.
				if(routeNavs.Count > 2)
					plan.Route = string.Join(" ", routeNavs.GetRange(1, routeNavs.Count - 2).ToArray());

				return plan;
			}
			catch(XmlException ex) {
				throw new IOException(ex.Message, ex);
			}
        }

		/// <summary>
		/// Saves the specified route object to a file.
		/// </summary>
		/// <param name="rt">The route to save</param>
		public void Save(FlightRoute rt)
		{
			XmlDocument doc = new XmlDocument();
			// Matches the UTF-8 that StreamWriter uses by default when the file is written below.
			XmlProcessingInstruction decl = doc.CreateProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");
			doc.InsertBefore(decl, doc.FirstChild);

			XmlElement docEl = doc.CreateElement("SimBase.Document");
			docEl.SetAttribute("Type", "AceXML");
			docEl.SetAttribute("version", "1,0");
			XMLTools.AddXMLField(docEl, "Descr", "AceXML Document", false);
			doc.AppendChild(docEl);

			XmlElement root = doc.CreateElement("FlightPlan.FlightPlan");
			docEl.AppendChild(root);

			// Cruise altitude fix
			string ca = rt.CruiseAltitude ?? string.Empty;
			// Flight levels become feet, so FL350 gives 35000. The check is case-sensitive, so
			// fl350 is written unchanged. A level that does not parse leaves flCount at 0 and
			// writes 0.
			if(ca.StartsWith("FL"))
			{
				uint flCount;
				uint.TryParse(ca.Substring(2), out flCount);
				ca = (flCount * 100).ToString();
			}

			// Add basic info
			XMLTools.AddXMLField(root, "Title", string.Format("{0} to {1}", rt.AirportD.ICAO, rt.AirportA.ICAO), false);
			XMLTools.AddXMLField(root, "FPType", "IFR", false);
			XMLTools.AddXMLField(root, "RouteType", "HighAlt", false);
			XMLTools.AddXMLField(root, "CruisingAlt", ca, false);
			XMLTools.AddXMLField(root, "DepartureID", rt.AirportD.ICAO, false);
			XMLTools.AddXMLField(root, "DepartureLLA", FormatFSXLatLon(rt.AirportD), false);
			XMLTools.AddXMLField(root, "DestinationID", rt.AirportA.ICAO, false);
			XMLTools.AddXMLField(root, "DestinationLLA", FormatFSXLatLon(rt.AirportA), false);
			XMLTools.AddXMLField(root, "Descr", rt.AirportD.ICAO + ", " + rt.AirportA.ICAO, false);
			XMLTools.AddXMLField(root, "DeparturePosition", "GATE ?", false);
			XMLTools.AddXMLField(root, "DepartureName", rt.AirportD.Name, false);
			XMLTools.AddXMLField(root, "DestinationName", rt.AirportA.Name, false);
			
			XmlElement verEl = doc.CreateElement("AppVersion");
			XMLTools.AddXMLField(verEl, "AppVersionMajor", "10", false);
			XMLTools.AddXMLField(verEl, "AppVersionBuild", "61355", false);
			root.AppendChild(verEl);
			
			XmlElement wp;

			// Departure waypoint
			wp = doc.CreateElement("ATCWaypoint");
			wp.SetAttribute("id", rt.AirportD.ICAO);
			XMLTools.AddXMLField(wp, "ATCWaypointType", "Airport", false);
			XMLTools.AddXMLField(wp, "WorldPosition", FormatFSXLatLon(rt.AirportD), false);
			XMLTools.AddXMLChild(wp, "ICAO", "ICAOIdent", rt.AirportD.ICAO, false);
			root.AppendChild(wp);
			
			foreach(NavigationAid pt in rt.Waypoints) {
				// The airports are written before and after this loop, so route entries carrying
				// either airport's code are skipped rather than written twice.
				if(pt.Code == rt.AirportD.ICAO || pt.Code == rt.AirportA.ICAO) continue;
				wp = doc.CreateElement("ATCWaypoint");
				wp.SetAttribute("id", pt.Code);
				XMLTools.AddXMLField(wp, "ATCWaypointType", pt.TypeName, false);
				XMLTools.AddXMLField(wp, "WorldPosition", FormatFSXLatLon(pt), false);
				if(!string.IsNullOrEmpty(pt.Airway)) XMLTools.AddXMLField(wp, "ATCAirway", pt.Airway, false);
				// The region is added under the element AddXMLChild returns, not directly under
				// the waypoint.
				XmlElement icao = XMLTools.AddXMLChild(wp, "ICAO", "ICAOIdent", pt.Code, false);
				if(!string.IsNullOrEmpty(pt.Region))
					XMLTools.AddXMLField(icao, "ICAORegion", pt.Region, false);
				root.AppendChild(wp);
			}

			// Arrival waypoint
			wp = doc.CreateElement("ATCWaypoint");
			wp.SetAttribute("id", rt.AirportA.ICAO);
			XMLTools.AddXMLField(wp, "ATCWaypointType", "Airport", false);
			XMLTools.AddXMLField(wp, "WorldPosition", FormatFSXLatLon(rt.AirportA), false);
			XMLTools.AddXMLChild(wp, "ICAO", "ICAOIdent", rt.AirportA.ICAO, false);
			root.AppendChild(wp);

			// FileMode.Create replaces any existing file of that name.
			using(FileStream fs = new FileStream(FileName, FileMode.Create))
			using(StreamWriter sw = new StreamWriter(fs))
			{
				sw.Write(XMLTools.Format(doc));
			}
		}
	}
}
