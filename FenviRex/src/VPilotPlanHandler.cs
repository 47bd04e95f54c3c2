/*
 * Reads and writes vPilot .vfp plans. Each plan is one XML root element whose attributes hold the
 * departure, destination and alternate ICAO codes, cruise altitude, route and remarks. Open
 * returns null for a wrong extension or unloadable XML, which lets FlightPlanUtils try the next
 * reader. Airports are looked up by code through Main.config.GetAirport. Save builds the same
 * attributes from a route and writes them under a UTF-8 declaration.
 */
namespace FenviRex
{
    using System;
    using System.Xml;

    public class VPilotPlanHandler : FlightPlanReader, FlightPlanWriter
    {
        public string FileName { get; set; }

        public string FileFilter
        {
            get { return "VPilot Flight Plans (*.vfp)|*.vfp"; }
        }

        public string Extension
        {
            get { return "vfp"; }
        }

        /// <summary>
        /// vPilot connects FSX, Prepar3D and MSFS to VATSIM.
        /// </summary>
        public System.Collections.Generic.ICollection<SimVersion> Simulators
        {
            get { return new[] { SimVersion.FSX, SimVersion.P3D, SimVersion.P3Dx64, SimVersion.MSFS_20 }; }
        }

        public FlightPlan Open()
        {
            // The extension test ignores case, so "PLAN.VFP" is accepted. The root element's name
            // is never checked.
            if (System.IO.Path.GetExtension(FileName).ToLower().TrimStart('.') != Extension)
            {
                return null;
            }

            XmlDocument doc = new XmlDocument();
            // A null resolver stops the XML loader from fetching external resources such as DTDs.
            doc.XmlResolver = null;
            try
            {
                doc.Load(FileName);
            }
            catch (Exception)
            {
                return null;
            }

            // GetAttribute returns an empty string for a missing attribute, so absent fields
            // become empty text rather than null.
            XmlElement root = doc.DocumentElement;
            FlightPlan rt = new FlightPlan();

            rt.FileName = FileName;
            rt.AirportD = Main.config.GetAirport(root.GetAttribute("DepartureAirport"));
            rt.AirportA = Main.config.GetAirport(root.GetAttribute("DestinationAirport"));
            rt.AirportL = Main.config.GetAirport(root.GetAttribute("AlternateAirport"));
            rt.CruiseAltitude = root.GetAttribute("CruiseAltitude");
            rt.Route = root.GetAttribute("Route");
            rt.Remarks = root.GetAttribute("Remarks");

            return rt;
        }

        public void Save(FlightRoute rt)
        {
            XmlDocument doc = new XmlDocument();
            XmlProcessingInstruction declaration = doc.CreateProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");
            doc.InsertBefore(declaration, doc.FirstChild);

            XmlElement root = doc.CreateElement("FlightPlan");
            doc.AppendChild(root);

            // Departure and arrival must be set. FlightPlanUtils.Save only calls writers when both
            // airports exist.
            root.SetAttribute("DepartureAirport", rt.AirportD.ICAO);
            root.SetAttribute("DestinationAirport", rt.AirportA.ICAO);
            // A route with no alternate is written with an empty AlternateAirport attribute.
            root.SetAttribute("AlternateAirport", rt.AirportL != null ? rt.AirportL.ICAO : string.Empty);
            root.SetAttribute("CruiseAltitude", rt.CruiseAltitude);
            root.SetAttribute("Route", rt.Route);
            root.SetAttribute("Remarks", rt.Remarks);

            // FileMode.Create truncates any existing file. StreamWriter's default encoding is
            // UTF-8, which matches the declaration.
            using (System.IO.Stream stream = new System.IO.FileStream(FileName, System.IO.FileMode.Create, System.IO.FileAccess.Write))
            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(stream))
            {
                sw.Write(XMLTools.Format(doc));
            }
        }
    }
}
