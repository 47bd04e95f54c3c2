/*
 * Saves and restores a flight in progress as XML. PersistFlightData gathers data from several
 * shared objects into one flight document and calls PersistPosition for each position sample:
 * aircraft data from Main.acInfo, flight data from Main.info, the last location from Main.pos and
 * the queued samples from Main.positions. When given a single latest sample it only returns the
 * XML. Otherwise it encrypts the text with the configured AES key and user salt and writes a .fdr
 * file into AppData. RestoreFlightData decrypts that file, checks its version, build and age, and
 * rebuilds AircraftInfo, FlightData and PositionData objects into a SavedFlight. SavedFlightID
 * ties both directions together because the file name is built from it.
 */
using System;
using System.Xml;
using System.Text;
using System.IO;
using System.Threading;
using System.Globalization;
using System.Collections.Generic;
using Forms = FenviRex.Forms;
using FenviRex.Properties;

namespace FenviRex {

    /// <summary>
    /// Serializes and Deserializes flight data to and from the
    /// local disk in XML format.
    /// </summary>
    public static class DataPersist {

        /// <summary>
        /// Oldest build whose saved flights RestoreFlightData accepts. A file with build 14 or
        /// lower, or with no build attribute (read as 0), is rejected.
        /// </summary>
        private const ushort MIN_BUILD = 15;
        /// <summary>
        /// Oldest saved flight, in hours, that RestoreFlightData will load. Age is measured from
        /// the created attribute, so a file created 100 hours ago fails and one created 95 hours
        /// ago passes.
        /// </summary>
        private const ushort MAX_RESTORE_AGE = 96;

        /// <summary>
        /// Guards PersistFlightData, but only for calls that pass a latest position. Such a call
        /// waits up to 75 ms for the lock and gives up with a warning if another such call holds
        /// it.
        /// </summary>
        private static readonly object saveLock = new object();
        /// <summary>
        /// True until a save fails. The first failure after a success is logged in full through
        /// Main.LogError and sets this false; later failures only show a short message. The next
        /// successful disk save sets it true again.
        /// </summary>
        private static bool errorCleared = true;

        /// <summary>
        /// Serializes a PositionData object to XML
        /// </summary>
        /// <param name="pd">The position.</param>
        /// <param name="doc">The parent XML document.</param>
        /// <param name="engineCount">Number of engines.</param>
        /// <param name="id">The id.</param>
        /// <returns>An XML element containing position elements</returns>
        public static XmlElement PersistPosition(PositionData pd, XmlDocument doc, int engineCount, uint id = 0) {
            // Builds one position element from pd without attaching it to doc; the caller appends
            // it where it belongs.
            XmlElement positionElem = doc.CreateElement("position");
            // An id of 0, the default, leaves the attribute off, which is how the single
            // latest-position form is written. Full saves number positions from 1.
            if(id > 0) {
                positionElem.SetAttribute("id", id.ToString());
            }
            // Latitude keeps five decimals with at least one integer digit, so 40.1234567 becomes
            // 40.12346. Longitude below uses the same precision.
            XMLTools.AddXMLField(positionElem, "lat", pd.Latitude.ToString("#0.00000"), false);
            XMLTools.AddXMLField(positionElem, "lon", pd.Longitude.ToString("##0.00000"), false);
            XMLTools.AddXMLField(positionElem, "msl", pd.AltitudeMSL.ToString(), false);
            XMLTools.AddXMLField(positionElem, "agl", pd.AltitudeAGL.ToString(), false);
            XMLTools.AddXMLField(positionElem, "hdg", pd.Heading.ToString(), false);
            XMLTools.AddXMLField(positionElem, "aSpeed", pd.Airspeed.ToString(), false);
            XMLTools.AddXMLField(positionElem, "gSpeed", pd.Groundspeed.ToString(), false);
            XMLTools.AddXMLField(positionElem, "vSpeed", pd.VerticalSpeed.ToString(), false);
            XMLTools.AddXMLField(positionElem, "pitch", pd.Pitch.ToString("#0.000"), false);
            XMLTools.AddXMLField(positionElem, "bank", pd.Bank.ToString("#0.000"), false);
            XMLTools.AddXMLField(positionElem, "mach", pd.Mach.ToString("0.000"), false);
            XMLTools.AddXMLField(positionElem, "n1", pd.AverageN1.ToString("##0.0"), false);
            XMLTools.AddXMLField(positionElem, "n2", pd.AverageN2.ToString("##0.0"), false);
            XMLTools.AddXMLField(positionElem, "aoa", pd.AngleOfAttack.ToString("#0.000"), false);
            XMLTools.AddXMLField(positionElem, "g", pd.GForce.ToString("#0.000"), false);
            XMLTools.AddXMLField(positionElem, "cg", pd.CG.ToString("0.00000"), false);
            XMLTools.AddXMLField(positionElem, "fuelFlow", pd.FuelFlow.ToString(), false);
            // Enums are written as their integer value so RestoreFlightData can cast the parsed
            // number straight back to the enum.
            XMLTools.AddXMLField(positionElem, "phase", ((int)pd.Phase).ToString(), false);
            XMLTools.AddXMLField(positionElem, "simrate", pd.SimRate.ToString(), false);
            XMLTools.AddXMLField(positionElem, "flaps", pd.Flaps.ToString(), false);
            XMLTools.AddXMLField(positionElem, "fuel", pd.Fuel.ToString(), false);
            XMLTools.AddXMLField(positionElem, "weight", pd.Weight.ToString(), false);
            XMLTools.AddXMLField(positionElem, "wHdg", pd.WindHeading.ToString(), false);
            XMLTools.AddXMLField(positionElem, "wSpeed", pd.WindSpeed.ToString(), false);
            XMLTools.AddXMLField(positionElem, "temp", pd.Temperature.ToString(), false);
            XMLTools.AddXMLField(positionElem, "pressure", pd.Pressure.ToString(), false);
            XMLTools.AddXMLField(positionElem, "vasFree", pd.FreeVAS.ToString(), false);
            XMLTools.AddXMLField(positionElem, "viz", pd.Visibility.ToString("###0.000"), false);
            XMLTools.AddXMLField(positionElem, "frameRate", pd.FrameRate.ToString(), false);
            // Both timestamps use a fixed month/day/year 24-hour pattern with Parse.CI. They are
            // passed true as the last AddXMLField argument, as are the free-text and time fields
            // in the flight info.
            XMLTools.AddXMLField(positionElem, "date", pd.TimeStamp.ToString("MM/dd/yyyy HH:mm:ss", Parse.CI), true);
            XMLTools.AddXMLField(positionElem, "simDate", pd.SimTime.ToString("MM/dd/yyyy HH:mm:ss", Parse.CI), true);
            // Flags and lights are bitmasks stored as plain integers. On restore the flags value
            // is split back into separate booleans with HasFlag.
            XMLTools.AddXMLField(positionElem, "flags", ((int)pd.Flags).ToString(), false);
            XMLTools.AddXMLField(positionElem, "lights", ((int)pd.Lights).ToString(), false);
            XMLTools.AddXMLField(positionElem, "nav1", pd.NAV1, false);
            XMLTools.AddXMLField(positionElem, "nav2", pd.NAV2, false);
            XMLTools.AddXMLField(positionElem, "adf1", pd.ADF1, false);

            XmlElement enginesElem = doc.CreateElement("engines");
            // Writes one engine element per engine up to engineCount, each with a 1-based id.
            // RestoreFlightData subtracts 1 to recover the index passed to GetN1 and the other
            // getters, so engine index 0 is saved as id 1.
            for(byte n = 0; n < engineCount; n++) {
                XmlElement engElem = doc.CreateElement("engine");
                engElem.SetAttribute("id", (n + 1).ToString());
                // Per-engine N1 and N2 keep two decimals, while the averaged values above keep
                // one.
                engElem.SetAttribute("n1", pd.GetN1(n).ToString("##0.00"));
                engElem.SetAttribute("n2", pd.GetN2(n).ToString("##0.00"));
                engElem.SetAttribute("fuel", pd.GetFuelFlow(n).ToString());
                engElem.SetAttribute("throttle", pd.GetThrottle(n).ToString("##0.0"));
                enginesElem.AppendChild(engElem);
            }
            positionElem.AppendChild(enginesElem);

            return positionElem;
        }

        /// <summary>
        /// Saves the flight data to disk.
        /// </summary>
        /// <param name="writeMsg">if set to <c>true</c> [write MSG].</param>
        /// <param name="latest">The latest.</param>
        public static string PersistFlightData(bool writeMsg, PositionData latest = null) {
            // Returns the generated XML text, or null if the lock could not be taken or any step
            // failed. With latest null it saves all queued positions to an encrypted file. With
            // latest set it builds a document holding only that one position and returns it
            // without touching disk.
            bool locked = false;
            try {
                // The assignment inside the condition records whether the lock was taken, so the
                // finally block releases it only when held. When latest is null the lock is never
                // requested and locked stays false.
                if ((latest != null) && (!(locked = Monitor.TryEnter(saveLock, 75)))) {
                    Forms.Main.ShowMessage("Cannot save flight - already saving", MsgColors.WarnColor, true);
                    return null;
                }

                // Set before any work and cleared in finally, so the cursor resets on every exit
                // from this point on, including exceptions.
                Forms.Main.UseWaitCursor = true;

                // Info
                AircraftInfo info = Main.acInfo;
                XmlDocument doc = new XmlDocument();
                XmlElement flight = doc.CreateElement("flight");
                // The creation time is UTC in month/day/year form. RestoreFlightData parses it
                // with the same culture format, assumes UTC and uses it to compute the file's age.
                flight.SetAttribute("created", DateTime.UtcNow.ToString("MM/dd/yyyy HH:mm:ss", Parse.CI.DateTimeFormat));
                // Version and build are checked on restore: the version must match exactly and the
                // build must be at least MIN_BUILD.
                flight.SetAttribute("version", Main.config.Version.ToString());
                flight.SetAttribute("build", Main.config.Build.ToString());
                flight.SetAttribute("beta", Main.Beta.ToString());
                flight.SetAttribute("culture", CultureInfo.CurrentCulture.Name);
                // The id comes from SavedFlightID, the same value used below for the file name, so
                // a document and its file share one key.
                flight.SetAttribute("id", SavedFlightID);
                doc.AppendChild(flight);

                XmlElement acInfo = doc.CreateElement("aircraft");
                acInfo.SetAttribute("baseAGL", info.BaseAGL.ToString());
                acInfo.SetAttribute("mgw", info.MaxGrossWeight.ToString());
                acInfo.SetAttribute("zfw", info.ZeroFuelWeight.ToString());
                // Capabilities is stored as its numeric ulong value and cast back to
                // SimCapabilities on restore.
                acInfo.SetAttribute("capabilities", ((ulong)info.Capabilities).ToString());
                XMLTools.AddXMLField(acInfo, "airFile", info.AIRFile, false);
                XMLTools.AddXMLField(acInfo, "sdk", info.SDK.ToString(), false);
                // tanks
                XmlElement tanksElem = doc.CreateElement("tanks");
                // Each tank the aircraft lists becomes one element holding its code and its
                // maximum capacity, formatted with digit grouping and one decimal.
                foreach(Tank tank in info.Tanks) {
                    XmlElement tankElem = doc.CreateElement("tank");
                    tankElem.SetAttribute("code", FuelTanks.GetTankName(tank));
                    tankElem.SetAttribute("size", info.GetTank(tank).Maximum.ToString("#,##0.0", Parse.CI));
                    tanksElem.AppendChild(tankElem);
                }
                acInfo.AppendChild(tanksElem);
                flight.AppendChild(acInfo);

                // The simulator bridge and the flight data are read from shared globals at the
                // moment of saving.
                Bridge b = Main.config.SimBridge;
                FlightData fd = Main.info;
                XmlElement fInfo = doc.CreateElement("info");
                fInfo.SetAttribute("major", b.SimPlatformInfo.VersionInfo.Major.ToString());
                fInfo.SetAttribute("minor", b.SimPlatformInfo.VersionInfo.Minor.ToString());
                XMLTools.AddXMLField(fInfo, "is64Bit", Environment.Is64BitProcess.ToString(), false);
                XMLTools.AddXMLField(fInfo, "callsign", fd.Callsign, false);
                XMLTools.AddXMLField(fInfo, "type", fd.Type.ToString(), false);
                XMLTools.AddXMLField(fInfo, "phase", ((short)fd.CurrentPhase).ToString(), false);
                XMLTools.AddXMLField(fInfo, "equipment", fd.EquipmentType.ICAO, false);
                XMLTools.AddXMLField(fInfo, "altitude", fd.CruiseAltitude, false);
                XMLTools.AddXMLField(fInfo, "airportD", fd.AirportD.ICAO, false);
                XMLTools.AddXMLField(fInfo, "airportDName", fd.AirportD.Name, false);
                XMLTools.AddXMLField(fInfo, "airportA", fd.AirportA.ICAO, false);
                XMLTools.AddXMLField(fInfo, "airportAName", fd.AirportA.Name, false);
                // The alternate airport is optional, so its elements are written only when one is
                // set.
                if(fd.AirportL != null) {
                    XMLTools.AddXMLField(fInfo, "airportL", fd.AirportL.ICAO, false);
                    XMLTools.AddXMLField(fInfo, "aiportLName", fd.AirportL.Name, false);
                }
                XMLTools.AddXMLField(fInfo, "route", fd.Route, true);
                XMLTools.AddXMLField(fInfo, "remarks", fd.Remarks, true);
                XMLTools.AddXMLField(fInfo, "network", fd.Network.ToString(), false);
                XMLTools.AddXMLField(fInfo, "startTime", fd.StartTime.ToString("MM/dd/yyyy HH:mm:ss", Parse.CI), true);
                XMLTools.AddXMLField(fInfo, "startSimTime", fd.StartSimTime.ToString("MM/dd/yyyy HH:mm:ss", Parse.CI), true);
                XMLTools.AddXMLField(fInfo, "fs_ver", b.SimulatorVersion.ToString(), false);
                // Restore does not read this field; it always sets HasRestore true itself.
                XMLTools.AddXMLField(fInfo, "hasRestore", fd.HasRestore.ToString(), false);
                // Records whether the flight had reached the Complete phase. Restore instead
                // derives completion from the saved phase number.
                XMLTools.AddXMLField(fInfo, "complete", (fd.CurrentPhase == FlightPhase.Complete).ToString(), false);
                // VA, aircraft code and pause timer are optional and are omitted when absent or
                // empty.
                if(fd.VA != null) {
                    XMLTools.AddXMLField(fInfo, "va", fd.VA.ID.ToString().ToString(), false);
                }
                if(!string.IsNullOrEmpty(info.Code)) {
                    XMLTools.AddXMLField(fInfo, "code", info.Code, false);
                }
                if(fd.PauseTimer != null) {
                    XMLTools.AddXMLField(fInfo, "pauseTimer", Main.info.PauseTimer.ToString(), true);
                }
                XMLTools.AddXMLField(fInfo, "paxWeight", fd.PaxWeight.ToString(), false);
                XMLTools.AddXMLField(fInfo, "cargoWeight", fd.CargoWeight.ToString(), false);
                XMLTools.AddXMLField(fInfo, "pax", fd.Passengers.ToString(), false);
                XMLTools.AddXMLField(fInfo, "taxiOutTime", fd.TaxiOutTime.ToString("MM/dd/yyyy HH:mm:ss", Parse.CI), true);
                XMLTools.AddXMLField(fInfo, "taxiFuel", fd.TaxiFuel.ToString(), false);
                XMLTools.AddXMLField(fInfo, "taxiWeight", fd.TaxiWeight.ToString(), false);
                XMLTools.AddXMLField(fInfo, "takeoffTime", fd.TakeoffTime.ToString("MM/dd/yyyy HH:mm:ss", Parse.CI), true);
                XMLTools.AddXMLField(fInfo, "takeoffFuel", fd.TakeoffFuel.ToString(), false);
                XMLTools.AddXMLField(fInfo, "takeoffWeight", fd.TakeoffWeight.ToString(), false);
                XMLTools.AddXMLField(fInfo, "takeoffN1", fd.TakeoffN1.ToString("##0.0"), false);
                XMLTools.AddXMLField(fInfo, "takeoffSpeed", fd.TakeoffSpeed.ToString(), false);
                // Takeoff heading and location are written only when a takeoff location exists.
                // Restore uses the presence of takeoffHeading to decide whether to rebuild that
                // location.
                if(fd.TakeoffLocation != null) {
                    XMLTools.AddXMLField(fInfo, "takeoffHeading", fd.TakeoffHeading.ToString(), false);
                    XMLTools.AddXMLField(fInfo, "takeoffLatitude", fd.TakeoffLocation.Latitude.ToString("#0.00000"), false);
                    XMLTools.AddXMLField(fInfo, "takeoffLongitude", fd.TakeoffLocation.Longitude.ToString("##0.00000"), false);
                    XMLTools.AddXMLField(fInfo, "takeoffAltitude", fd.TakeoffLocation.Altitude.ToString(), false);
                }
                XMLTools.AddXMLField(fInfo, "landingTime", fd.LandingTime.ToString("MM/dd/yyyy HH:mm:ss", Parse.CI), true);
                XMLTools.AddXMLField(fInfo, "landingFuel", fd.LandingFuel.ToString(), false);
                XMLTools.AddXMLField(fInfo, "landingWeight", fd.LandingWeight.ToString(), false);
                XMLTools.AddXMLField(fInfo, "landingN1", fd.LandingN1.ToString("##0.0"), false);
                XMLTools.AddXMLField(fInfo, "landingSpeed", fd.LandingSpeed.ToString(), false);
                XMLTools.AddXMLField(fInfo, "landingVSpeed", fd.LandingVSpeed.ToString(), false);
                XMLTools.AddXMLField(fInfo, "landingG", fd.LandingG.ToString("#0.000"), false);
                if(fd.LandingCategory != null) {
                    XMLTools.AddXMLField(fInfo, "landingCat", fd.LandingCategory.ToString(), false);
                }
                // Landing heading and location follow the same rule: written only with a landing
                // location, and restored only when landingHeading is present.
                if(fd.LandingLocation != null) {
                    XMLTools.AddXMLField(fInfo, "landingHeading", fd.LandingHeading.ToString(), false);
                    XMLTools.AddXMLField(fInfo, "landingLatitude", fd.LandingLocation.Latitude.ToString("#0.00000"), false);
                    XMLTools.AddXMLField(fInfo, "landingLongitude", fd.LandingLocation.Longitude.ToString("##0.00000"), false);
                    XMLTools.AddXMLField(fInfo, "landingAltitude", fd.LandingLocation.Altitude.ToString(), false);
                }
                XMLTools.AddXMLField(fInfo, "gateTime", fd.GateTime.ToString("MM/dd/yyyy HH:mm:ss", Parse.CI), true);
                XMLTools.AddXMLField(fInfo, "gateSimTime", fd.GateSimTime.ToString("MM/dd/yyyy HH:mm:ss", Parse.CI), true);
                XMLTools.AddXMLField(fInfo, "gateFuel", fd.GateFuel.ToString(), false);
                XMLTools.AddXMLField(fInfo, "gateWeight", fd.GateWeight.ToString(), false);
                XMLTools.AddXMLField(fInfo, "shutdownTime", fd.ShutdownTime.ToString("MM/dd/yyyy HH:mm:ss", Parse.CI), true);
                XMLTools.AddXMLField(fInfo, "shutdownFuel", fd.ShutdownFuel.ToString(), false);
                XMLTools.AddXMLField(fInfo, "shutdownWeight", fd.ShutdownWeight.ToString(), false);

                // Time spent paused and at 1x, 2x and 4x simulation rate, restored as unsigned
                // counts.
                XMLTools.AddXMLField(fInfo, "time0X", fd.TimePaused.ToString(), false);
                XMLTools.AddXMLField(fInfo, "time1X", fd.TimeAt1X.ToString(), false);
                XMLTools.AddXMLField(fInfo, "time2X", fd.TimeAt2X.ToString(), false);
                XMLTools.AddXMLField(fInfo, "time4X", fd.TimeAt4X.ToString(), false);

                flight.AppendChild(fInfo);

                // Last Position
                if(Main.pos != null) {
                    GeoLocation pos = Main.pos;
                    XmlElement lastPosElem = doc.CreateElement("lastPosition");
                    XMLTools.AddXMLField(lastPosElem, "lat", pos.Latitude.ToString("#0.00000"), false);
                    XMLTools.AddXMLField(lastPosElem, "lon", pos.Longitude.ToString("##0.00000"), false);
                    XMLTools.AddXMLField(lastPosElem, "alt", pos.Altitude.ToString(), false);
                    fInfo.AppendChild(lastPosElem);
                }

                // Positions
                if(Main.positions.HasData || (latest != null)) {
                    XmlElement positionsElem = doc.CreateElement("positions");
                    // The size attribute is 1 for the single-sample form, otherwise the queue size
                    // at this moment.
                    positionsElem.SetAttribute("size", ((latest != null) ? "1": Main.positions.Size.ToString()));
                    flight.AppendChild(positionsElem);

                    if(latest == null) {
                        // Copies the queue into a list and sorts it by simulator time. Positions
                        // are then written oldest first and numbered 1, 2, 3 in that order,
                        // whatever order the queue held.
                        var posList = new List<PositionData>(Main.positions.Queue);
                        posList.Sort(new SimTimeComparer());
                        uint pId = 0;
                        foreach(PositionData pos in posList) {
                            XmlElement positionElem = PersistPosition(pos, doc, Main.acInfo.EngineCount, ++pId);
                            positionsElem.AppendChild(positionElem);
                        }
                    } else {
                        // The single sample is written without an id attribute.
                        XmlElement positionElem = PersistPosition(latest, doc, Main.acInfo.EngineCount);
                        positionsElem.AppendChild(positionElem);
                    }
                }

                // Saves through an XmlWriter with the shared xs settings, so newlines inside text
                // are written as character entities.
                string xmlStr = string.Empty;
                using(TextWriter sw = new StringWriter()) {
                    using(XmlWriter xw = XmlWriter.Create(sw, xs)) {
                        doc.Save(xw);
                    }
                    xmlStr = sw.ToString();
                }

                // The latest-position form stops here: nothing is encrypted or written, and
                // errorCleared keeps its value.
                if(latest != null) {
                    return xmlStr;
                }

                // Encrypts the XML with the configured AES key, using the UTF-8 bytes of the user
                // key as salt. RestoreFlightData must use the same key and salt to read it back.
                var aes = new AESEncrypt();
                aes.Salt = Encoding.UTF8.GetBytes(Main.config.Key.User);
                byte[] output = aes.Encrypt(Encoding.UTF8.GetBytes(xmlStr), Main.config.AESKey);

                // The file name embeds SavedFlightID. For example, a key id of 255 gives a name
                // starting "fenviRex Flight ff-" followed by the 12-digit start time.
                string flFile = string.Format("fenviRex Flight {0}.fdr", SavedFlightID);
                string localFile = Path.Combine(Path.GetTempPath(), flFile);
                // Writes to the temp folder first, then copies over any existing file in AppData
                // and deletes the temp copy. The AppData file is therefore replaced only after the
                // full encrypted output has been written.
                using(FileStream fs = new FileStream(localFile, FileMode.Create, FileAccess.Write, FileShare.Write)) {
                    fs.Write(output, 0, output.Length);
                }
                File.Copy(localFile, Path.Combine(Main.config.AppData, flFile), true);
                DeleteFile(localFile);

                // A completed disk save re-enables full error logging for the next failure.
                errorCleared = true;

                // writeMsg chooses a visible confirmation; otherwise only a debug message with the
                // queue size is shown.
                if(writeMsg) {
                    Forms.Main.ShowMessage("Saved flight data", MsgColors.TextColor, true);
                } else {
                    Forms.Main.ShowDebugMessage(string.Format("Saved flight data ({0} position records)", Main.positions.Size), true);
                }

                return xmlStr;

            } catch(Exception e) {
                // Only the first failure after a success goes to the error log; repeated failures
                // show a brief message instead.
                if(errorCleared) {
                    Main.LogError(new Error("Error saving Flight Data", e), true, true, false);
                    errorCleared = false;
                } else {
                    Forms.Main.ShowMessage(string.Format("Error saving flight data - {0}", e.Message), MsgColors.ErrorColor, true);
                }
                return null;
            } finally {
                Forms.Main.UseWaitCursor = false;
                // Releases the lock only if this call acquired it.
                if(locked) {
                    Monitor.Exit(saveLock);
                }
            }
        }

        /// <summary>
        /// Restores the flight data from the local disk.
        /// </summary>
        /// <param name="id">The saved flight id.</param>
        public static SavedFlight RestoreFlightData(string id) {
            // Returns null when no file exists for the id or when an XmlException reaches the
            // outer handler. Version, build, age and missing-section problems throw
            // PersistenceException, and format errors from the many numeric Parse calls are not
            // caught here. The file path is built the same way as in PersistFlightData.
            try {
                string localFile = Path.Combine(Main.config.AppData, string.Format("fenviRex Flight {0}.fdr", id));
                if(!File.Exists(localFile)) {
                    return null;
                }

                // Set only after the existence check, so the early null return leaves the cursor
                // alone; finally resets it for every later exit.
                Forms.Main.UseWaitCursor = true;

                // read file
                string flightText = null;
                // Copies the whole file into memory and decrypts it in one call, with the same
                // salt and key used when saving.
                using(var MS = new MemoryStream(16384)) {
                    AESEncrypt aes = new AESEncrypt();
                    aes.Salt = Encoding.UTF8.GetBytes(Main.config.Key.User);
                    using(var FS = new FileStream(localFile, FileMode.Open, FileAccess.Read, FileShare.Read)){
                        FS.CopyTo(MS);
                    }
                    byte[] flFileData = aes.Decrypt(MS.ToArray(), Main.config.AESKey);
                    // parse
                    flightText = Encoding.UTF8.GetString(flFileData);
                }

                var doc = new XmlDocument();
                // With no resolver, LoadXml does not fetch external DTDs or entities referenced by
                // the text.
                doc.XmlResolver = null;
                try {
                    doc.LoadXml(flightText);
                } catch(XmlException xe) {
                    throw new PersistenceException(
                        string.Format("Error parsing flight data - {0}", xe.Message));
                }

                XmlNode flightElem = doc.SelectSingleNode("flight");
                if(flightElem == null) {
                    throw new PersistenceException("Invalid saved flight - No flight element", flightText);
                }
                // A missing version attribute reads as 2. Any value other than the running
                // config's version is refused.
                ushort flbld = ushort.Parse(XMLTools.GetAttr(flightElem, "version", "2"));
                if(flbld != Main.config.Version) {
                    throw new PersistenceException(
                        string.Format("This flight was saved using Version {0} of fenviRex. " +
                        "This version of the fenviRex client can only read flights saved using Version {1}",
                        flbld, Main.config.Version))
                        ;
                }
                flbld = ushort.Parse(XMLTools.GetAttr(flightElem, "build", "0"));
                if(flbld < MIN_BUILD) {
                    throw new PersistenceException(
                        string.Format("This flight was saved using Build {0}. " +
                        "This version of the fenviRex client can only read flights saved using Build {1} or newer.",
                        flbld, MIN_BUILD));
                }
                // A build newer than the running one is allowed, but the user is first warned with
                // a modal box before loading continues.
                if(flbld > Main.config.Build) {
                    System.Windows.Forms.MessageBox.Show(
                        string.Format("This flight was saved using a newer revision (Build {0}) of fenviRex.\n" +
                        "Some saved flight data may not be loaded.", flbld), "Newer fenviRex Version",
                        System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                }

                // If the created attribute is missing or unparsable, TryParse sets created to
                // DateTime.MinValue. The age then becomes huge and the check below rejects the
                // file.
                var created = DateTime.UtcNow;
                DateTime.TryParse(XMLTools.GetAttr(flightElem, "created", ""), Parse.CI.DateTimeFormat,
                    DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out created);
                var days = DateTime.UtcNow - created;
                // Compares fractional elapsed hours with MAX_RESTORE_AGE. For example, 96.5 hours
                // fails, and the message shows the truncated value 96.
                if(days.TotalHours > MAX_RESTORE_AGE) {
                    throw new PersistenceException(string.Format(
                        "This saved flight is {0} hours old. You cannot restore " + 
                        "a flight more than {1} hours old.", (int)days.TotalHours, MAX_RESTORE_AGE));
                }

                // Restore aircraft information
                XmlNode acInfoElem = flightElem.SelectSingleNode("aircraft");
                if(acInfoElem == null) {
                    throw new PersistenceException("Invalid saved flight - No aircraft information", flightText);
                }
                Forms.Main.ShowDebugMessage("Restoring aircraft information", true);
                var saved = new SavedFlight();
                // Rebuilds the aircraft data from attributes and child elements, with defaults for
                // anything missing, such as 75 for eyepointDistance and Generic for the SDK.
                saved.AircraftData = new AircraftInfo();
                saved.AircraftData.BaseAGL = short.Parse(XMLTools.GetAttr(acInfoElem, "baseAGL", "0"));
                saved.AircraftData.MaxGrossWeight = int.Parse(XMLTools.GetAttr(acInfoElem, "mgw", "0"));
                saved.AircraftData.ZeroFuelWeight = int.Parse(XMLTools.GetAttr(acInfoElem, "zfw", "0"));
                saved.AircraftData.Capabilities = (SimCapabilities)ulong.Parse(XMLTools.GetAttr(acInfoElem, "capabilities", "0"));
                saved.AircraftData.AIRPath = XMLTools.GetChild(acInfoElem, "airFile", string.Empty);
                saved.AircraftData.TailCode = XMLTools.GetChild(acInfoElem, "tailCode", string.Empty);
                saved.AircraftData.SDK = EnumUtils.Parse<AircraftSDK>(XMLTools.GetChild(acInfoElem, "sdk", "Generic"));
                saved.AircraftData.UTCDelta = int.Parse(XMLTools.GetChild(acInfoElem, "utcDelta", "0"));
                saved.AircraftData.EyepointDistance = int.Parse(XMLTools.GetChild(acInfoElem, "eyepointDistance", "75"));

                // end ac info

                // get flight info
                XmlNode fInfoElem = flightElem.SelectSingleNode("info");
                if(fInfoElem == null) {
                    throw new PersistenceException("Invalid saved flight - No flight information", flightText);
                }
                Forms.Main.ShowDebugMessage("Restoring flight information", true);

                FlightData fInfo = new FlightData();
                // Marks the flight as restored whatever the file says.
                fInfo.HasRestore = true;
                fInfo.Type = (FlightType)Enum.Parse(typeof(FlightType), XMLTools.GetChild(fInfoElem, "type", FlightType.IFR.ToString()));
                fInfo.Callsign = XMLTools.GetChild(fInfoElem, "callsign", string.Empty);
                // The phase defaults to Enroute when absent. The stored number is cast back to
                // FlightPhase as written by the save side.
                fInfo.CurrentPhase = (FlightPhase)short.Parse(XMLTools.GetChild(fInfoElem, "phase", ((short)FlightPhase.Enroute).ToString()));
                fInfo.EquipmentType = Main.config.GetEquipment(XMLTools.GetChild(fInfoElem, "equipment", string.Empty), false);
                fInfo.CruiseAltitude = XMLTools.GetChild(fInfoElem, "altitude", "3000");
                // A missing va element reads as 0 and is looked up like any other id.
                fInfo.VA = Main.config.GetVA(int.Parse(XMLTools.GetChild(fInfoElem, "va", "0")));
                fInfo.PauseTimer = PauseTimer.Parse(XMLTools.GetChild(fInfoElem, "pauseTimer", string.Empty));
                fInfo.Network = NetworkParser.Parse(XMLTools.GetChild(fInfoElem, "network", OnlineNetwork.Offline.ToString()));
                // Airports are resolved by ICAO code through the config. Departure and arrival are
                // checked for null further down, after the rest of the info is read.
                fInfo.AirportD = Main.config.GetAirport(XMLTools.GetChild(fInfoElem, "airportD", string.Empty));
                fInfo.AirportA = Main.config.GetAirport(XMLTools.GetChild(fInfoElem, "airportA", string.Empty));
                fInfo.AirportL = Main.config.GetAirport(XMLTools.GetChild(fInfoElem, "airportL", string.Empty));
                fInfo.Route = XMLTools.GetChild(fInfoElem, "route", string.Empty);
                fInfo.Remarks = XMLTools.GetChild(fInfoElem, "remarks", string.Empty);
                fInfo.PaxWeight = int.Parse(XMLTools.GetChild(fInfoElem, "paxWeight", "0"));
                fInfo.CargoWeight = int.Parse(XMLTools.GetChild(fInfoElem, "cargoWeight", "0"));
                fInfo.Passengers = ushort.Parse(XMLTools.GetChild(fInfoElem, "pax", "0"));
                fInfo.StartTime = Parse.ParseUTC(XMLTools.GetChild(fInfoElem, "startTime", string.Empty));
                fInfo.StartSimTime = Parse.ParseUTC(XMLTools.GetChild(fInfoElem, "startSimTime", string.Empty));

                fInfo.TaxiOutTime = Parse.ParseUTC(XMLTools.GetChild(fInfoElem, "taxiOutTime", string.Empty));
                fInfo.TaxiFuel = int.Parse(XMLTools.GetChild(fInfoElem, "taxiFuel", "0"));
                fInfo.TaxiWeight = int.Parse(XMLTools.GetChild(fInfoElem, "taxiWeight", "0"));

                fInfo.TakeoffTime = Parse.ParseUTC(XMLTools.GetChild(fInfoElem, "takeoffTime", string.Empty));
                fInfo.TakeoffFuel = int.Parse(XMLTools.GetChild(fInfoElem, "takeoffFuel", "0"));
                fInfo.TakeoffWeight = int.Parse(XMLTools.GetChild(fInfoElem, "takeoffWeight", "0"));
                fInfo.TakeoffN1 = double.Parse(XMLTools.GetChild(fInfoElem, "takeoffN1", "00.0"));
                fInfo.TakeoffSpeed = short.Parse(XMLTools.GetChild(fInfoElem, "takeoffSpeed", "0"));
                // The takeoff location is rebuilt only if takeoffHeading is present and non-empty,
                // matching the save side, which writes these fields together.
                string headStr = XMLTools.GetChild(fInfoElem, "takeoffHeading", null);
                if(!string.IsNullOrEmpty(headStr)) {
                    fInfo.TakeoffHeading = ushort.Parse(headStr);
                    double lat = double.Parse(XMLTools.GetChild(fInfoElem, "takeoffLatitude", "0.0"));
                    double lon = double.Parse(XMLTools.GetChild(fInfoElem, "takeoffLongitude", "0.0"));
                    int alt = int.Parse(XMLTools.GetChild(fInfoElem, "takeoffAltitude", "0"));
                    fInfo.TakeoffLocation = new GeoPosition(lat, lon, alt);
                }

                fInfo.LandingTime = Parse.ParseUTC(XMLTools.GetChild(fInfoElem, "landingTime", string.Empty));
                fInfo.LandingFuel = int.Parse(XMLTools.GetChild(fInfoElem, "landingFuel", "0"));
                fInfo.LandingWeight = int.Parse(XMLTools.GetChild(fInfoElem, "landingWeight", "0"));
                fInfo.LandingN1 = double.Parse(XMLTools.GetChild(fInfoElem, "landingN1", "00.0"));
                fInfo.LandingSpeed = short.Parse(XMLTools.GetChild(fInfoElem, "landingSpeed", "0"));
                fInfo.LandingVSpeed = short.Parse(XMLTools.GetChild(fInfoElem, "landingVSpeed", "0"));
                fInfo.LandingG = double.Parse(XMLTools.GetChild(fInfoElem, "landingG", "0.0"));
                fInfo.LandingCategory = ILSCategory.Get(XMLTools.GetChild(fInfoElem, "landingCat", string.Empty));
                fInfo.GateTime = Parse.ParseUTC(XMLTools.GetChild(fInfoElem, "gateTime", string.Empty));
                fInfo.GateSimTime = Parse.ParseUTC(XMLTools.GetChild(fInfoElem, "gateSimTime", string.Empty));
                // A gate time before the year 2000 is treated as unset and replaced by the landing
                // time. Shutdown time gets the same rule below.
                if(fInfo.GateTime.ToUniversalTime().Year < 2000) {
                    fInfo.GateTime = fInfo.LandingTime;
                }
                headStr = XMLTools.GetChild(fInfoElem, "landingHeading", null);
                if(!string.IsNullOrEmpty(headStr)) {
                    fInfo.LandingHeading = ushort.Parse(headStr);
                    double lat = double.Parse(XMLTools.GetChild(fInfoElem, "landingLatitude", "0.0"));
                    double lon = double.Parse(XMLTools.GetChild(fInfoElem, "landingLongitude", "0.0"));
                    int alt = int.Parse(XMLTools.GetChild(fInfoElem, "landingAltitude", "0"));
                    fInfo.LandingLocation = new GeoPosition(lat, lon, alt);
                }
                fInfo.GateFuel = int.Parse(XMLTools.GetChild(fInfoElem, "gateFuel", "0"));
                fInfo.GateWeight = int.Parse(XMLTools.GetChild(fInfoElem, "gateWeight", "0"));
                fInfo.ShutdownTime = Parse.ParseUTC(XMLTools.GetChild(fInfoElem, "shutdownTime", string.Empty));
                if(fInfo.ShutdownTime.ToUniversalTime().Year < 2000) {
                    fInfo.ShutdownTime = fInfo.LandingTime;
                }
                fInfo.ShutdownFuel = int.Parse(XMLTools.GetChild(fInfoElem, "shutdownFuel", "0"));
                fInfo.ShutdownWeight = int.Parse(XMLTools.GetChild(fInfoElem, "shutdownWeight", "0"));
                fInfo.TimePaused = uint.Parse(XMLTools.GetChild(fInfoElem, "time0X", "0"));
                fInfo.TimeAt1X = uint.Parse(XMLTools.GetChild(fInfoElem, "time1X", "0"));
                fInfo.TimeAt2X = uint.Parse(XMLTools.GetChild(fInfoElem, "time2X", "0"));
                fInfo.TimeAt4X = uint.Parse(XMLTools.GetChild(fInfoElem, "time4X", "0"));

                // Complete
                if(fInfo.CurrentPhase >= FlightPhase.Landed && fInfo.CurrentPhase <= FlightPhase.Complete) {
                    fInfo.FlightComplete = true;
                    fInfo.CurrentPhase = FlightPhase.Complete;
                    fInfo.InFlight = false;
                } else // assume flight is in flight and resume
                {
                    fInfo.InFlight = true;
                }

                // make sure aps are loaded
                if(fInfo.AirportD == null) {
                    throw new PersistenceException("Unknown Departure Airport", XMLTools.Format(fInfoElem));
                }
                if(fInfo.AirportA == null) {
                    throw new PersistenceException("Unknown Arrival Airport", XMLTools.Format(fInfoElem));
                }

                saved.FlightInfo = fInfo;

                // get position summary - this is the positiondata of the 'last position'
                XmlNode lastPosElem = fInfoElem.SelectSingleNode("lastPosition");
                // The last position is optional; when present, only latitude, longitude and
                // altitude are restored.
                if(lastPosElem != null) {
                    saved.LastPosition = new GeoPosition(double.Parse(XMLTools.GetChild(lastPosElem, "lat", "0")),
                        double.Parse(XMLTools.GetChild(lastPosElem, "lon", "0"))) {
                        Altitude = int.Parse(XMLTools.GetChild(lastPosElem, "alt", "0"))
                    };
                }

                // get position data
                XmlNode posDataElem = flightElem.SelectSingleNode("positions");
                if(posDataElem != null) {
                    Forms.Main.ShowDebugMessage("Restoring offline positions", true);
                    var posList = posDataElem.SelectNodes("position");
                    // Rebuilds each position in file order. Missing fields take defaults,
                    // including 256 for simrate and the current UTC time for both timestamps.
                    foreach(XmlNode posElem in posList) {
                        var lat = double.Parse(XMLTools.GetChild(posElem, "lat", "0.00"));
                        var lon = double.Parse(XMLTools.GetChild(posElem, "lon", "0.00"));
                        var posData = new PositionData(lat, lon) {
                            AltitudeMSL = int.Parse(XMLTools.GetChild(posElem, "msl", "0")) };
                        posData.AltitudeAGL = int.Parse(XMLTools.GetChild(posElem, "agl", "0"));
                        posData.Heading = ushort.Parse(XMLTools.GetChild(posElem, "hdg", "0"));
                        posData.Airspeed = short.Parse(XMLTools.GetChild(posElem, "aSpeed", "0"));
                        posData.Groundspeed = short.Parse(XMLTools.GetChild(posElem, "gSpeed", "0"));
                        posData.VerticalSpeed = int.Parse(XMLTools.GetChild(posElem, "vSpeed", "0"));
                        posData.Pitch = double.Parse(XMLTools.GetChild(posElem, "pitch", "0.00"));
                        posData.Bank = double.Parse(XMLTools.GetChild(posElem, "bank", "0.00"));
                        posData.Mach = double.Parse(XMLTools.GetChild(posElem, "mach", "0.00"));
                        posData.AngleOfAttack = double.Parse(XMLTools.GetChild(posElem, "aoa", "0.00"));
                        posData.GForce = double.Parse(XMLTools.GetChild(posElem, "g", "0.00"));
                        posData.CG = double.Parse(XMLTools.GetChild(posElem, "cg", "0.00"));
                        posData.Phase = (FlightPhase)int.Parse(XMLTools.GetChild(posElem, "phase", ((int)FlightPhase.Enroute).ToString()));
                        posData.SimRate = short.Parse(XMLTools.GetChild(posElem, "simrate", "256"));
                        posData.Flaps = short.Parse(XMLTools.GetChild(posElem, "flaps", "0"));
                        posData.Fuel = int.Parse(XMLTools.GetChild(posElem, "fuel", "0"));
                        posData.Lights = (LightStatus)uint.Parse(XMLTools.GetChild(posElem, "lights", "0"));
                        posData.Weight = int.Parse(XMLTools.GetChild(posElem, "weight", "0"));
                        posData.WindHeading = short.Parse(XMLTools.GetChild(posElem, "wHdg", "0"));
                        posData.WindSpeed = short.Parse(XMLTools.GetChild(posElem, "wSpeed", "0"));
                        posData.Temperature = short.Parse(XMLTools.GetChild(posElem, "temp", "0"));
                        posData.Pressure = int.Parse(XMLTools.GetChild(posElem, "pressure", "0"));
                        posData.FreeVAS = uint.Parse(XMLTools.GetChild(posElem, "vasFree", "0"));
                        posData.Visibility = double.Parse(XMLTools.GetChild(posElem, "viz", "0.0"));
                        posData.FrameRate = ushort.Parse(XMLTools.GetChild(posElem, "frameRate", "0"));
                        posData.TimeStamp = Parse.ParseUTC(XMLTools.GetChild(posElem, "date", DateTime.UtcNow.ToString()));
                        posData.SimTime = Parse.ParseUTC(XMLTools.GetChild(posElem, "simDate", DateTime.UtcNow.ToString()));
                        posData.NAV1 = XMLTools.GetChild(posElem, "nav1", string.Empty);
                        posData.NAV2 = XMLTools.GetChild(posElem, "nav2", string.Empty);
                        posData.ADF1 = XMLTools.GetChild(posElem, "adf1", string.Empty);

                        // Splits the integer flag mask into individual booleans. Reverse is set
                        // only when the same mask also marks OnGround.
                        var flags = int.Parse(XMLTools.GetChild(posElem, "flags", "0"));
                        posData.Paused = HasFlag(flags, FlightStatus.Paused);
                        posData.Touchdown = HasFlag(flags, FlightStatus.Touchdown);
                        posData.Parked = HasFlag(flags, FlightStatus.Parked);
                        posData.OnGround = HasFlag(flags, FlightStatus.OnGround);
                        posData.Spoilers = HasFlag(flags, FlightStatus.Spoilers);
                        posData.GearDown = HasFlag(flags, FlightStatus.GearDown);
                        posData.Afterburner = HasFlag(flags, FlightStatus.Afterburner);
                        posData.Overspeed = HasFlag(flags, FlightStatus.Overspeed);
                        posData.Stall = HasFlag(flags, FlightStatus.Stall);
                        posData.Reverse = posData.OnGround && HasFlag(flags, FlightStatus.Reverse);
                        posData.AP_NAV = HasFlag(flags, FlightStatus.AP_NAV);
                        posData.AP_GPS = HasFlag(flags, FlightStatus.AP_GPS);
                        posData.AP_HDG = HasFlag(flags, FlightStatus.AP_HDG);
                        posData.AP_APR = HasFlag(flags, FlightStatus.AP_APR);
                        posData.AP_ALT = HasFlag(flags, FlightStatus.AP_ALT);
                        posData.AP_LNAV = HasFlag(flags, FlightStatus.AP_LNAV);
                        posData.AT_IAS = HasFlag(flags, FlightStatus.AT_IAS);
                        posData.AT_MCH = HasFlag(flags, FlightStatus.AT_MCH);
                        posData.AT_VNAV = HasFlag(flags, FlightStatus.AT_VNAV);
                        posData.AT_FLCH = HasFlag(flags, FlightStatus.AT_FLCH);
                        posData.AP_ManagedVspeed = HasFlag(flags, FlightStatus.AP_ManagedVS);

                        // EngineCount is the number of engine elements found. Each 1-based id is
                        // turned back into a 0-based index, so id 1 becomes engine 0.
                        var enginesElem = posElem.SelectNodes("engines/engine");
                        posData.EngineCount = (short)enginesElem.Count;
                        foreach(XmlNode engElem in enginesElem) {
                            var engId = (byte)(uint.Parse(XMLTools.GetAttr(engElem, "id", "0")) - 1);
                            posData.SetN1(engId, double.Parse(XMLTools.GetAttr(engElem, "n1", "0.00")));
                            posData.SetN2(engId, double.Parse(XMLTools.GetAttr(engElem, "n2", "0.00")));
                            posData.SetFuelFlow(engId, uint.Parse(XMLTools.GetAttr(engElem, "fuel", "0")));
                            posData.SetThrottle(engId, double.Parse(XMLTools.GetAttr(engElem, "throttle", "0")));
                        }

                        // Each rebuilt position goes to the SavedFlight in the order read, which
                        // for full saves is simulator-time order.
                        saved.AddPosition(posData);
                    }
                }

                // Keeps the decrypted XML text alongside the parsed objects.
                saved.XML = flightText;

                return saved;

            } catch(XmlException xe) {
                // Logs XML errors that get past the inner LoadXml handler with their line and
                // column, and returns null.
                Main.LogError(new Error(string.Format("Error parsing Flight Data at line {0}, pos {1}",
                    xe.LineNumber, xe.LinePosition), xe), true, false, false);
                return null;
            } finally {
                Forms.Main.UseWaitCursor = false;
            }
        }

        /// <summary>
        /// Orders positions by simulator time, ascending; PersistFlightData uses it to sort its
        /// copy of the queue before saving.
        /// </summary>
        private class SimTimeComparer : IComparer<PositionData> {

            public int Compare(PositionData pd1, PositionData pd2) {
                return pd1.SimTime.CompareTo(pd2.SimTime);
            }
        }

        /// <summary>
        /// Deletes the file if it exists. A failure shows an error message instead of throwing, so
        /// callers carry on with their other deletions.
        /// </summary>
        private static void DeleteFile(string fName) {
            if(File.Exists(fName)) {
                try {
                    File.Delete(fName);
                } catch(Exception e) {
                    Forms.Main.ShowMessage(string.Format("Cannot delete {0} - {1}", fName, e.Message), MsgColors.ErrorColor, true);
                }
            }
        }

        /// <summary>
        /// KillAll also removes this flight's encrypted .fdr file from AppData; without it, only
        /// the simulator situation files go. Those files share one fixed base name in FSFiles, so
        /// they are deleted whatever flightCode is passed, and skipped entirely when FSFiles is
        /// unset.
        /// </summary>
        public static void DeleteSavedFlight(string flightCode, bool KillAll = false) {
            string fID = string.Format("fenviRex Flight {0}", flightCode);
            if(KillAll) {
                DeleteFile(string.Format("{0}.fdr", Path.Combine(Main.config.AppData, fID)));
            }
            if(!string.IsNullOrEmpty(Main.config.FSFiles)) {
                string fPath = Path.Combine(Main.config.FSFiles, "fenviRex Flight"); // the name the bridges save the situation as
                DeleteFile(string.Format("{0}.FLT", fPath));
                DeleteFile(string.Format("{0}.WX", fPath));
                DeleteFile(string.Format("{0}.FXML", fPath));
                DeleteFile(string.Format("{0}.PNL", fPath));
                DeleteFile(string.Format("{0}.FFMC", fPath));
                DeleteFile(string.Format("{0}.FSSAVE", fPath));
                DeleteFile(string.Format("{0}.ipcbin", fPath));
            }
            // The debug message is shown even when none of the files existed.
            Forms.Main.ShowDebugMessage(string.Format("Deleted persisted flight data for flight {0}", flightCode), true);
        }

        #region Helper Methods

        /// <summary>
        /// True when any bit of attr is set in f. For example, f = 5 with an attr value of 4 gives
        /// 5 &amp; 4 = 4, so the result is true.
        /// </summary>
        private static bool HasFlag(int f, FlightStatus attr) {
            return (f & (int)attr) != 0;
        }

        #endregion

        /// <summary>
        /// Combines the config key id in lowercase hex, at least two digits (10 becomes 0a), with
        /// the flight start time to the minute. The save document and the file name both use it, so
        /// a different start time gives a different id.
        /// </summary>
        public static string SavedFlightID {
            get {
                return string.Format("{0}-{1}", Main.config.Key.ID.ToString("x2"), Main.info.StartTime.ToString("yyyyMMddHHmm"));
            }
        }

        /// <summary>
        /// True when AppData holds any .fdr file at its top level, for any flight.
        /// </summary>
        public static bool HasSavedFlights {
            get {
                string[] flList = Directory.GetFiles(Main.config.AppData, "*.fdr", SearchOption.TopDirectoryOnly);
                return ((flList != null) && (flList.Length > 0));
            }
        }

        /// <summary>
        /// Shared writer settings for PersistFlightData: UTF-8 output, with newlines in text
        /// entitized so multi-line route or remarks text keeps its line breaks when read back.
        /// </summary>
        private static readonly XmlWriterSettings xs = new XmlWriterSettings() {
            Encoding = Encoding.UTF8,
            NewLineHandling = NewLineHandling.Entitize
        };

        /// <summary>
        /// Unlike DeleteSavedFlight, this ignores flight codes and the FSFiles folder and reports
        /// nothing to the user.
        /// </summary>
        public static void Cleanup() {
            // Deletes every file in AppData whose name starts with "fenviRex Flight ", whatever its
            // extension. Files that cannot be deleted are skipped silently.
            string[] flList = Directory.GetFiles(Main.config.AppData, "fenviRex Flight *.*", SearchOption.TopDirectoryOnly);
            foreach(string flFile in flList) {
                try {
                    File.Delete(flFile);
                } catch(Exception) { }
            }
        }
    }
}
