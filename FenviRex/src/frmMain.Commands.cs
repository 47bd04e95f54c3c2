/*
 * Runs the dot-prefixed text commands typed into the main form and handles the form's flight plan
 * combo boxes. ProcessUserCmd drops the first character of the input, splits it into a lowercased
 * command word and one argument string, then dispatches on the command. Some commands act on the
 * simulator bridge at once. Others start cold Tasks for network, ActiveSky or navaid lookups,
 * attaching continuations first so that results or errors go back through ShowMessage or
 * Main.LogTaskError. Bad input or the wrong flight state throws InvalidOperationException with the
 * text to show. The combo handlers share Main.info and use the INTERNAL Tag marker: when code
 * changes a selection with Tag set to INTERNAL, the handler refreshes the display but does not
 * write back into Main.info, and each handler clears the Tag afterwards.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;
using System.Net.NetworkInformation;

namespace FenviRex {
    public partial class frmMain : Form {

        #region User Commands
        /// <summary>
        /// The first character of szInput is skipped without being checked, so an empty string
        /// makes Substring throw. Split with a count of 2 keeps everything after the first space as
        /// one argument, so ".nav1 ABC 090" gives "nav1" and "ABC 090". Only the command word is
        /// lowercased; the argument keeps its case.
        /// </summary>
        private void ProcessUserCmd(String szInput) {
            string[] aryParts = szInput.Substring(1).Split(new char[] { ' ' }, 2);
            string szCmd = aryParts[0].ToLower();
            // The bridge and flight phase are read once here and shared by all cases. The open,
            // close and jetway checks use enumPhase, and only the runways case reassigns it.
            Bridge sim = Main.config.SimBridge;
            FlightPhase enumPhase = Main.info.CurrentPhase;
            switch (szCmd) {
                case "ping":
                    DNSResult dnsRes = new DNSResult(Main.config.HTTPServer);
                    // A failed DNS search prints nothing at all. On success, each resolved address
                    // gets its own probe.
                    if (dnsRes.Search(1250)) {
                        foreach (IPAddress ip in dnsRes.Results) {
                            IPProbe png = new IPProbe(ip);
                            // Each address is probed on its own Task, so with several addresses
                            // the reply lines may appear in any order.
                            Task<IPStatus> pngTask = new Task<IPStatus>(() => { return png.Probe(3000); });
                            pngTask.ContinueWith(t => {
                                // This continuation runs whether or not the probe faulted. The
                                // real error is the InnerException of the task's
                                // AggregateException.
                                if (t.Exception != null) {
                                    ShowMessage(t.Exception.InnerException.Message, MsgColors.ErrorColor, true);
                                } else {
                                    ShowMessage(string.Format("Pinging {0} [{1}]...", Main.config.HTTPServer, ip), MsgColors.TextColor, true);
                                    // The line is laid out like ping output. The byte count is
                                    // fixed at 128, and TTL is 250 minus the latency, so a latency
                                    // of 40 prints "time=40ms TTL=210" and a latency of 0 prints
                                    // "time<1ms TTL=250". The label comes from png.Result, while
                                    // the colour comes from the task result.
                                    ShowMessage(string.Format("{0}: bytes={1} time{2}ms TTL={3}", png.Result == IPStatus.TimedOut ? "TIMEOUT" : "REPLY", 128, png.Latency >= 1 ? "=" + png.Latency : "<1", 250 - png.Latency), t.Result == IPStatus.Success ? MsgColors.OKColor : MsgColors.TextColor, false);
                                }
                            });
                            pngTask.Start();
                        }
                    }
                    break;
                case "update":
                    // Updates are refused during a flight because they replace the aircraft,
                    // airport and airline choices the flight was set up with.
                    if (Main.info.InFlight) {
                        throw new InvalidOperationException("Flight already in progress");
                    }
                    ShowMessage("Requesting Airport / Aircraft / Virtual Airline Update", MsgColors.TextColor, true);
                    // Two requests run in parallel: aircraft plus airports in this task, and
                    // virtual airlines in the second. Each continuation passes null to
                    // SetConfiguration for the parts its request does not carry.
                    Task<Tuple<ICollection<Aircraft>, ICollection<Airport>>> auTask = new Task<Tuple<ICollection<Aircraft>, ICollection<Airport>>>(() => {
                        return RequestSender.RequestDataUpdate();
                    });
                    auTask.ContinueWith(t => {
                        if (t.Exception != null) {
                            Forms.Main.ShowMessage(t.Exception.InnerException.Message, MsgColors.ErrorColor, true);
                        } else {
                            // A missing collection counts as -1, for example "Update Responce -1
                            // aircraft, 12 airports". OKColor is used only when both collections
                            // came back.
                            Forms.Main.ShowMessage(string.Format("Update Responce {0} aircraft, {1} airports", (t.Result.Item1?.Count).GetValueOrDefault(-1), (t.Result.Item2?.Count).GetValueOrDefault(-1)), t.Result.Item1 != null && t.Result.Item2 != null ? MsgColors.OKColor : MsgColors.TextColor, true);
                            if (t.Result.Item1 != null && t.Result.Item2 != null) {
                                // Configuration and the combo choices are replaced only when both
                                // collections are present. A partial reply is reported and then
                                // ignored.
                                Main.SetConfiguration(t.Result.Item1, t.Result.Item2, null);
                                Forms.Main.UpdateAirportFilter(true);
                                Main.SetComboChoices(cboEquipment, Main.config.EquipmentTypes, Main.info.EquipmentType, "-");
                            }
                        }
                    });
                    Task<ICollection<VirtualAirline>> auVATask = new Task<ICollection<VirtualAirline>>(() => {
                        return RequestSender.RequestVAs();
                    });
                    auVATask.ContinueWith(t => {
                        // A faulted airline request writes nothing here. Only a completed one is
                        // reported.
                        if (t.Exception == null) {
                            Forms.Main.ShowMessage(string.Format("Update Responce {0} Virtual Airlines", (t.Result?.Count).GetValueOrDefault(-1)), t.Result != null ? MsgColors.OKColor : MsgColors.TextColor, true);
                            if (t.Result != null) {
                                Main.SetConfiguration(null, null, t.Result);
                                // UpdateFlightInfo is marshalled onto the UI thread with Invoke,
                                // because this continuation runs on a pool thread.
                                Forms.Main.Invoke((MethodInvoker)Forms.Main.UpdateFlightInfo);
                                Forms.Main.UpdateVirtualAirline(true);
                            }
                        }
                    });
                    // Both tasks are created cold and started only after their continuations are
                    // attached.
                    auTask.Start();
                    auVATask.Start();
                    break;
                case "newkey":
                    if (Main.info.InFlight) {
                        throw new InvalidOperationException("Flight already in progress");
                    }
                    Task<string> nkTask = new Task<string>(() => {
                        // The key request is labelled with the first entry returned by
                        // ClientKey.LocalDriveInfo.
                        string dLabel = ClientKey.LocalDriveInfo()[0];
                        return RequestSender.RequestKey(dLabel);
                    });
                    nkTask.ContinueWith(t => {
                        if (t.Exception != null) {
                            Forms.Main.ShowMessage(t.Exception.InnerException.Message, MsgColors.ErrorColor);
                        } else {
                            // A null key is reported as "Fail." in the error colour and is not
                            // saved. Only a non-null key reaches Configuration.SaveUserKey.
                            Forms.Main.ShowMessage(string.Format("New fenviRex Client Key Request {0}", t.Result != null ? "OK!" : "Fail."), t.Result != null ? MsgColors.OKColor : MsgColors.ErrorColor, true);
                            if (t.Result != null) {
                                Configuration.SaveUserKey(t.Result);
                            }
                        }
                    });
                    nkTask.Start();
                    break;
                case "pause":
                    // Forms of the argument: a number over 50 is a distance, "clear" removes the
                    // timer, "@hh:mm" is an absolute sim time, and any other time text is a time
                    // before arrival.
                    if (aryParts.Length < 2) {
                        throw new InvalidOperationException("Must specify time or distance");
                    }
                    string szOption = aryParts[1];
                    uint umDist;
                    // A number of 50 or less, or any non-numeric text, is not a distance, so
                    // ".pause 30" falls through to the time parsing below.
                    bool blnNumber = uint.TryParse(szOption, out umDist) && umDist > 50; // No pausing 50nm from start of flight
                    if (blnNumber) {
                        // Without a position, nmTo is null and becomes ushort.MaxValue, so the
                        // closeness check passes. With the destination 80 nm away, ".pause 100" is
                        // rejected.
                        ushort? nmTo = Main.pos?.DistanceTo(Main.info.AirportA);
                        if (Main.info.AirportA == null) {
                            throw new InvalidOperationException("No destination specified");
                        } else if (umDist >= (nmTo ?? ushort.MaxValue)) { // already within that distance
                            throw new InvalidOperationException("Too close to destination");
                        }
                        // The break inside this branch ends the command here, so a distance never
                        // reaches the time parsing.
                        Main.info.PauseTimer = new PauseTimer(PauseAt.DistanceToDestination, umDist);
                        break;
                    } else if ("clear".Equals(aryParts[1], StringComparison.InvariantCultureIgnoreCase)) {
                        if (Main.info.PauseTimer != null) {
                            // The "cleared" message appears only if a timer existed, but the timer
                            // is set to null either way.
                            ShowMessage("Pause Timer cleared", MsgColors.TextColor, true);
                        }
                        Main.info.PauseTimer = null;
                        break;
                    }
                    DateTime dt;
                    // The TryParse result is not checked. On failure, dt stays DateTime.MinValue,
                    // whose time of day is 00:00. The leading "@" is removed before parsing.
                    DateTime.TryParse(szOption.StartsWith("@") ? szOption.Substring(1) : szOption, CultureInfo.CurrentCulture, DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite | DateTimeStyles.AllowInnerWhite | DateTimeStyles.AssumeUniversal, out dt);
                    if (szOption.StartsWith("@")) {
                        // Only the time of day is kept and placed on the sim's date. With the sim
                        // clock at 22:30, "@01:15" first gives 01:15 on the same day, which is
                        // earlier, so it moves to 01:15 the next day.
                        dt = Main.pos.SimTime.Date.Add(dt.TimeOfDay); // Absolute sim time, specified in UTC, we convert it to simtime
                        if (dt < Main.pos.SimTime) { // the simulator's clock, not this machine's
                            dt = dt.AddDays(1);
                        }
                        ShowMessage(string.Format("Pausing simulator at {0} UTC (sim time)", dt.ToString("MM/dd HH:mm")), MsgColors.TextColor, true);
                        Main.info.PauseTimer = new PauseTimer(PauseAt.Time, dt);
                    } else if (Main.pos != null && Main.info.AirportA != null) {
                        // Without "@", the parsed time of day is read as a time remaining before
                        // arrival, so "1:30" pauses 90 minutes out. This needs both a position and
                        // a destination.
                        TimeSpan ts = dt.TimeOfDay;
                        // Math.Max keeps the divisor at least 1 when groundspeed is zero or
                        // negative. This is integer division, so 300 miles at 450 knots gives 40.
                        int minutes = Main.pos.DistanceTo(Main.info.AirportA) * 60 / Math.Max((short)1, Main.pos.Groundspeed);
                        // The minutes value only feeds the message; the timer itself gets the
                        // TimeSpan.
                        ShowMessage(string.Format("Pausing simulator when {0} from destination (~ {1} minutes)", ts, minutes), MsgColors.TextColor, true);
                        Main.info.PauseTimer = new PauseTimer(PauseAt.TimeToDestination, ts);
                    } else {
                        throw new InvalidOperationException("Cannot set pause timer");
                    }
                    break;
                case "alt":
                case "divert":
                    // Both commands share this code. "alt" searches around the destination, which
                    // must be set, and "divert" searches around the bridge's current position.
                    bool blnDivert = "divert".Equals(szCmd);
                    if (!blnDivert && Main.info.AirportA == null) {
                        throw new InvalidOperationException("No destination Airport selected");
                    }
                    AlternateAirportHelper alt = new AlternateAirportHelper();
                    GeoLocation refLoc = !blnDivert ? (GeoLocation)Main.info.AirportA : sim.CurrentPosition;
                    // The first airport in the list returned by Calculate becomes the alternate.
                    // An empty list changes nothing and prints nothing.
                    IList<Airport> lst = alt.Calculate(refLoc, 5);
                    if (lst.Count > 0) {
                        Airport apt = lst[0];
                        bool blnNew = apt != Main.info.AirportL; // before the combo's handler sets it
                        // The list is loaded into cboAirportL whether or not the chosen airport is
                        // new. The stored alternate, its text box and the message are only updated
                        // when blnNew is true.
                        Main.SetComboChoices(cboAirportL, lst, apt, "-");
                        if (blnNew) {
                            Main.info.AirportL = apt;
                            txtAirportL.Text = Format.Code(apt);
                            ShowMessage(string.Format("Alternate airport is now {0}", Format.Airport(apt)), MsgColors.TextColor, true);
                        }
                    }
                    break;
                case "nav1":
                case "nav2":
                    // With no bridge, nav commands are silently ignored.
                    if (sim == null) {
                        break;
                    }
                    if (aryParts.Length < 2) {
                        throw new InvalidOperationException("No VOR/ILS specified");
                    } else if (!sim.Ready) {
                        throw new InvalidOperationException("Flight not started");
                    }
                    // The argument is split again into the identifier or frequency and an optional
                    // heading.
                    aryParts = aryParts[1].Split(new char[] { ' ' }, 2);
                    bool blnNAV1 = szCmd.Equals("nav1");
                    bool blnFreq = true;
                    // blnFreq ends up true only when every character is a letter (also for an
                    // empty token), which marks the token as a navaid identifier, not a frequency.
                    foreach (char chChar in aryParts[0]) {
                        blnFreq &= char.IsLetter(chChar);
                    }
                    // A single token that is not all letters is treated as a frequency, for
                    // example ".nav1 110.30". It is checked as a double, but the original string
                    // goes to the bridge with -1 as the heading.
                    if (aryParts.Length == 1 && !blnFreq) {
                        double dblFreq;
                        if (!double.TryParse(aryParts[0], out dblFreq)) {
                            throw new InvalidOperationException(string.Format("Invalid frequency - {0}", aryParts[0]));
                        }
                        if (blnNAV1) {
                            sim.SetNAV1(aryParts[0], -1);
                        } else {
                            sim.SetNAV2(aryParts[0], -1);
                        }
                        break;
                    }
                    // A heading is optional. If one is given, it is parsed as a short and
                    // normalized. Without one, a position is required so the lookup has a
                    // reference point.
                    bool blnHeading = aryParts.Length > 1;
                    short hdg = 0;
                    if (blnHeading) {
                        if (!short.TryParse(aryParts[1], out hdg)) {
                            throw new InvalidOperationException(string.Format("Invalid Heading - {0}", aryParts[1]));
                        }
                        hdg = (short)GeoUtils.Normalize(hdg);
                    } else if (!blnHeading && Main.pos == null) {
                        throw new InvalidOperationException("No heading specified");
                    }
                    // The lookup runs on a worker Task, using the current position as its
                    // reference. A navaid that is not found throws, which faults the task.
                    Task<NavigationAid> vorTask = new Task<NavigationAid>(() => {
                        VORLocate vorLocate = new VORLocate(Main.pos);
                        NavigationAid vor = vorLocate.Locate(aryParts[0]);
                        if (vor == null) {
                            throw new InvalidOperationException(string.Format("VOR/ILS {0} Not Found!", aryParts[0]));
                        }
                        return vor;
                    });
                    // A faulted lookup goes to LogTaskError. A successful one goes to the second
                    // continuation. The trailing ContinueWith logs any exception thrown while
                    // tuning.
                    vorTask.ContinueWith(Main.LogTaskError, TaskContinuationOptions.OnlyOnFaulted);
                    vorTask.ContinueWith(t => {
                        Interact.ILSLog.Info(t.Result.ToString());
                        ShowMessage(t.Result.ToString(), MsgColors.TextColor, true);
                        // The radio is tuned only when a heading was given, so ".nav1 ABC" just
                        // displays the navaid. The Frequency string is parsed with the invariant
                        // culture and divided by 1000, so "110300" becomes 110.3.
                        if (blnHeading) {
                            if (blnNAV1) {
                                sim.SetNAV1(double.Parse(t.Result.Frequency, CultureInfo.InvariantCulture) / 1000.0, hdg);
                            } else {
                                sim.SetNAV2(double.Parse(t.Result.Frequency, CultureInfo.InvariantCulture) / 1000.0, hdg);
                            }
                        }
                    }, TaskContinuationOptions.OnlyOnRanToCompletion).ContinueWith(Main.LogTaskError, TaskContinuationOptions.OnlyOnFaulted);
                    vorTask.Start();
                    break;
                case "runway":
                    if (sim == null) {
                        break;
                    }
                    if (aryParts.Length < 2) {
                        throw new InvalidOperationException("No airport specified");
                    }
                    // This split uses every space: the first token is the airport and the second
                    // is the runway, and any further tokens are ignored.
                    aryParts = aryParts[1].Split(new char[] { ' ' });
                    if (aryParts.Length < 2) {
                        throw new InvalidOperationException("No runway specified");
                    }
                    if (!sim.Ready) {
                        throw new InvalidOperationException("Flight not started");
                    }
                    // The airport must be known to the configuration before any lookup starts.
                    Airport apt1 = Main.config.GetAirport(aryParts[0]);
                    if (apt1 == null) {
                        throw new InvalidOperationException("Unknown airport");
                    }
                    // FindILS searches from the airport, not from the aircraft position. A runway
                    // without an ILS faults the task, and LogTaskError logs it.
                    Task<NavigationAid> runTask = new Task<NavigationAid>(() => {
                        VORLocate vorLocate = new VORLocate(apt1);
                        NavigationAid vor = vorLocate.FindILS(aryParts[1]);
                        if (vor == null) {
                            throw new InvalidOperationException(string.Format("No ILS at {0}/{1} Not Found!", apt1.ICAO, aryParts[1]));
                        }
                        return vor;
                    });
                    runTask.ContinueWith(Main.LogTaskError, TaskContinuationOptions.OnlyOnFaulted);
                    runTask.ContinueWith(t => {
                        Interact.ILSLog.Info(t.Result.ToString());
                        ShowMessage(t.Result.ToString(), MsgColors.TextColor, true);
                        // A runway ILS always goes to NAV1, with the navaid's heading cast to
                        // short as the course.
                        sim.SetNAV1(double.Parse(t.Result.Frequency, CultureInfo.InvariantCulture) / 1000.0, (short)t.Result.Heading);
                    }, TaskContinuationOptions.OnlyOnRanToCompletion).ContinueWith(Main.LogTaskError, TaskContinuationOptions.OnlyOnFaulted);
                    runTask.Start();
                    break;
                case "com1":
                case "com2":
                case "adf":
                    // The frequency text is passed to the bridge unchanged; no format check is
                    // made here.
                    if (sim == null) {
                        break;
                    } else if (aryParts.Length < 2) {
                        throw new InvalidOperationException("No frequency specified");
                    }
                    if (szCmd == "com1") {
                        sim.SetCOM1(aryParts[1]);
                    } else if (szCmd == "com2") {
                        sim.SetCOM2(aryParts[1]);
                    } else {
                        sim.SetADF1(aryParts[1]);
                    }
                    break;
                case "ident":
                    // IDENT needs a connected bridge; otherwise the command does nothing.
                    if (sim == null || !sim.Connected) {
                        break;
                    }
                    sim.Ident();
                    break;
                case "xpdr":
                    if (sim == null) {
                        break;
                    } else if (aryParts.Length < 2) {
                        throw new InvalidOperationException("No code specified");
                    } else {
                        uint udCode;
                        // The code only has to parse as an unsigned integer, so "7000" passes and
                        // "12a4" throws. The original string, not the parsed number, goes to the
                        // bridge.
                        if (!uint.TryParse(aryParts[1], out udCode)) {
                            throw new InvalidOperationException(string.Format("Invalid transponder code - {0}", aryParts[1]));
                        }
                        sim.SetXPDR(aryParts[1]);
                    }
                    break;
                case "open":
                case "close":
                    if (sim == null) {
                        break;
                    } else if (aryParts.Length < 2) {
                        throw new InvalidOperationException("No door number provided");
                    } else if (!(enumPhase == FlightPhase.Idle || enumPhase == FlightPhase.Arrived || enumPhase == FlightPhase.Taxiing || enumPhase == FlightPhase.PREFLT || enumPhase == FlightPhase.PREFLT)) {
                        throw new InvalidOperationException(string.Format("You cannot open/close aircraft doors when {0}", Main.info.PhaseName));
                    } else if (!sim.Connected) {
                        throw new InvalidOperationException(string.Format("Not connected to {0}", sim.SimulatorName));
                    }
                    short sdDoor = 0;
                    // A door number that is not numeric is silently ignored.
                    if (short.TryParse(aryParts[1], out sdDoor)) {
                        // Door numbers are checked against the aircraft's exit list only when that
                        // list is non-empty.
                        IList<short> exits = sim.AircraftInformation.GetExits(ExitType.ALL);
                        if (exits.Count > 0 && !exits.Contains(sdDoor)) { // X-Plane lists none: its bridge checks the door
                            throw new InvalidOperationException(string.Format("Invalid exit number - {0}", sdDoor));
                        }
                        bool blnClose = "close".Equals(szCmd);
                        // blnOpen is true when the door's current state matches the request: an
                        // open door for "close" or a closed door for "open". For example, ".close
                        // 2" with door 2 open toggles it, while ".open 2" on an open door does
                        // nothing.
                        bool blnOpen = sim.IsDoorOpen(sdDoor) == blnClose;
                        if (!blnOpen) {
                            break;
                        }
                        sim.ToggleExit(sdDoor);
                    }
                    break;
                case "jetway":
                    if (sim == null) {
                        break;
                    } else if (sim.SimulatorVersion != SimVersion.P3D && sim.SimulatorVersion != SimVersion.P3D && sim.SimulatorVersion != SimVersion.P3Dx64) {
                        throw new InvalidOperationException(string.Format("Jetways not supported on {0}", sim.SimulatorName));
                    } else if (!(enumPhase == FlightPhase.Idle || enumPhase == FlightPhase.Arrived || enumPhase == FlightPhase.Taxiing || enumPhase == FlightPhase.PREFLT || enumPhase == FlightPhase.PREFLT)) {
                        throw new InvalidOperationException(string.Format("You cannot move the jetway when {0}", Main.info.PhaseName));
                    } else if (Main.config.NoJetwayControl) {
                        throw new InvalidOperationException("Jetway controls disabled");
                    } else if (!sim.Connected) {
                        throw new InvalidOperationException(string.Format("Not connected to {0}", sim.SimulatorName));
                    }
                    sim.ToggleExits();
                    break;
                case "progress":
                    // Progress is only calculated while enroute with a known position.
                    if (Main.info.CurrentPhase != FlightPhase.Enroute || Main.pos == null) {
                        throw new InvalidOperationException("Not currently airborne");
                    }
                    CalcProgress();
                    break;
                case "bridgestats":
                    if (sim == null) {
                        break;
                    }
                    BridgeStatistics bs = sim.Statistics;
                    // The average read time is the total time divided by the number of reads, so a
                    // total of 500 over 1000 reads shows 0.500.
                    double dblAvgRead = bs.TotalTime / bs.TotalReads;
                    ShowMessage(string.Format("Bridge data {0} reads, avg {1}ms", bs.TotalReads, dblAvgRead.ToString("#0.000")), MsgColors.DebugTextColor, true);
                    AircraftInfo ai = sim.AircraftInformation;
                    // The SDK line is printed only when the bridge has aircraft information.
                    if (ai == null) {
                        break;
                    }
                    ShowMessage(string.Format("Aircraft SDK = {0}", ai.SDK), MsgColors.DebugTextColor, true);
                    break;
                case "save":
                    if (!Main.info.InFlight) {
                        throw new InvalidOperationException("Flight not Started");
                    }
                    SaveFlight(new FlightSaveOptions { SaveInSim = true });
                    break;
                case "runways":
                    // Active runway data is only available from an ActiveSky 2016 snapshot.
                    if (ActiveSky.SnapshotValid != ActiveSkyVersion.AS2016) {
                        throw new InvalidOperationException("Active runways requires ActiveSky 2016");
                    }
                    // The airport is chosen in this order: the argument; then the destination once
                    // the phase is Enroute or later, or the departure before that; then the
                    // airport closest to the current position, which requires the sim to be ready
                    // and a position to exist.
                    Airport apt2 = aryParts.Length > 1 ? Main.config.GetAirport(aryParts[1]) : null;
                    if (apt2 == null) {
                        enumPhase = Main.info?.CurrentPhase ?? FlightPhase.Idle;
                        apt2 = enumPhase >= FlightPhase.Enroute ? Main.info?.AirportA : Main.info?.AirportD;
                        if (apt2 == null) {
                            if (!sim.Ready || Main.pos == null) {
                                throw new InvalidOperationException("Flight not started");
                            }
                        }
                        if (apt2 == null) {
                            apt2 = Main.config.GetClosestAiport(Main.pos);
                        }
                    }
                    double dblDist = apt2.DistanceTo(Main.pos);
                    // Within 20 nm, or when not moving, the offset is 0. Otherwise it is the seconds
                    // needed at the current groundspeed, or 350 when there is no position, e.g. 175 nm
                    // at 350 kt gives 0.5 h, which is 1800 s.
                    int intTimeOffset = dblDist < 20d || Main.pos?.Groundspeed == 0 ? 0 : (int)((dblDist / (Main.pos?.Groundspeed ?? 350)) * 3600);
                    Task<ICollection<string>> arTask = new Task<ICollection<string>>(() => {
                        return ActiveSky.GetRunways(apt2.ICAO, intTimeOffset);
                    });
                    arTask.ContinueWith(t => {
                        if (t.Exception != null) {
                            StringBuilder sbM = new StringBuilder();
                            FlightPhase enumCurPhase = Main.info?.CurrentPhase ?? FlightPhase.Idle;
                            // The label depends on the phase: up to Enroute it is "Departure",
                            // through Arrived it is empty, and after that it is "Destination". A
                            // failure then reads like "message <ICAO> Departure Runways".
                            sbM.Append(enumCurPhase <= FlightPhase.Enroute ? "Departure" : enumCurPhase <= FlightPhase.Arrived ? string.Empty : "Destination");
                            sbM.Append(" Runways");
                            string szMessage = string.Format("{0} <{1}> {2}", t.Exception.InnerException.Message, apt2.ICAO, sbM.ToString());
                            Forms.Main.ShowMessage(szMessage, MsgColors.ErrorColor, true);
                        } else {
                            if (t.Result != null) {
                                foreach (string eRunway in t.Result) {
                                    // Each returned string is parsed as a TextRecord, and records
                                    // that fail to parse are skipped. The flag fields equal to "1"
                                    // print as Yes, and the ILS part appears only when HasILS is
                                    // "1".
                                    TextRecord rwy = new TextRecord(eRunway);
                                    if (rwy.Success) {
                                        string sz = string.Format("{0}/{1} Runway {2}, Departure {3}, Arrival {4}, Flow {5}, {6}", rwy["ICAO"], rwy["Airport"], rwy["Runway"], rwy["Departure"] == "1" ? "Yes" : "No", rwy["Arrival"] == "1" ? "Yes" : "No", rwy["Flow"], rwy["HasILS"] == "1" ? string.Format("ILS {0} ({1})", rwy["IlsIdent"], rwy["IlsFreq"]) : string.Empty);
                                        Forms.Main.ShowMessage(sz, MsgColors.TextColor, true);
                                    }
                                }
                            }
                        }
                    }, TaskContinuationOptions.None);
                    arTask.Start();
                    break;
                case "weight":
                    if (sim == null || !sim.Ready) {
                        throw new InvalidOperationException("Not ready to fly");
                    }
                    PositionData pd = sim.CurrentPosition;
                    AircraftInfo ci = sim.AircraftInformation;
                    if (pd == null || ci == null) {
                        throw new InvalidOperationException(string.Format("Cannot load Aicraft data from {0}", sim.SimulatorName));
                    }
                    // Passenger and cargo totals are the summed weights of the payload stations of
                    // each type.
                    double pax = sim.PayloadStations.Where(ps => ps.Type == PayloadType.Passenger).Select(ps => ps.Weight).Sum();
                    double cargo = sim.PayloadStations.Where(ps => ps.Type == PayloadType.Cargo).Select(ps => ps.Weight).Sum();
                    ShowMessage(string.Format("Aircraft ZFW = {0}, Total weight = {1}", ci.ZeroFuelWeight, pd.Weight), MsgColors.TextColor, true);
                    ShowMessage(string.Format("Passengers = {0}, Cargo = {1}", pax, cargo), MsgColors.TextColor, true);
                    break;
                case "wx":
                case "weather":
                    string szAirports = aryParts.Length < 2 ? null : aryParts[1];
                    // The weather window is created only when Forms.Weather is null, so the
                    // departure, destination and alternate are copied from Main.info at that
                    // moment.
                    if (Forms.Weather == null) {
                        Forms.Weather = new frmWeather(Main.info.Callsign) {
                            AirportD = Main.info.AirportD,
                            AirportA = Main.info.AirportA,
                            AirportL = Main.info.AirportL
                        };
                    }
                    // An airport code that is not in the configuration is wrapped in a placeholder
                    // Airport, so its weather can still be requested by ICAO.
                    Airport aptWx = Main.config.GetAirport(szAirports);
                    if (!string.IsNullOrEmpty(szAirports) && aptWx == null) {
                        aptWx = new Airport { Name = "Unknown Airport", ICAO = szAirports };
                    }
                    Forms.Weather.AirportU = aptWx;
                    // The ICAO codes of the window's airports are collected into a HashSet, so
                    // each code is requested only once.
                    HashSet<string> codes = new HashSet<string>();
                    foreach (Airport a in Forms.Weather.Airports) {
                        codes.Add(a.ICAO);
                    }
                    // load weather from AS first
                    if (ActiveSky.SnapshotValid != ActiveSkyVersion.None) {
                        ICollection<WeatherInfo> axWX = ActiveSky.Load(codes);
                        // If ActiveSky returns any records, they are shown and the method returns,
                        // so no server request is made. An empty result falls through to the
                        // server request.
                        if (axWX.Count > 0) {
                            ShowMessage(string.Format("Using ActiveSky {0} weather data", ActiveSky.SnapshotValid), MsgColors.TextColor, true);
                            foreach (WeatherInfo axWxRecord in axWX) {
                                Forms.Weather.ShowWX(axWxRecord);
                            }
                            Forms.Weather.Show(this);
                            return;
                        }
                    }
                    // The server request runs on a worker Task. Results are pushed into the window
                    // from the continuation, and the window is then shown through Invoke.
                    Task<ICollection<WeatherInfo>> wxTask = new Task<ICollection<WeatherInfo>>(() => {
                        return RequestSender.RequestWX(codes);
                    });
                    wxTask.ContinueWith(Main.LogTaskError, TaskContinuationOptions.OnlyOnFaulted);
                    wxTask.ContinueWith(t => {
                        if (t.Result != null) {
                            foreach (WeatherInfo wxRecord in t.Result) {
                                Forms.Weather.ShowWX(wxRecord);
                            }
                            Invoke((MethodInvoker)(() => Forms.Weather.Show(this))); // a window is shown on the UI thread
                        }
                    }, TaskContinuationOptions.OnlyOnRanToCompletion).ContinueWith(Main.LogTaskError, TaskContinuationOptions.OnlyOnFaulted);
                    wxTask.Start();
                    break;
                case "help":
                    // Help lists only the commands that the current network, flight, ActiveSky and
                    // bridge state allow.
                    if (Main.config.NetworkValidated != NetworkStatus.NoConnection && !Main.info.InFlight) {
                        ShowMessage(".update - Update Aircraft / Virtual Airline choices", MsgColors.TextColor, true);
                        ShowMessage(".wx [airport] - Requests weather data", MsgColors.TextColor, true);
                        ShowMessage(".newkey - Requests new fenviRex Client Key", MsgColors.TextColor, true);
                    }
                    if (ActiveSky.SnapshotValid == ActiveSkyVersion.AS2016) {
                        ShowMessage(".runways <airport> - Displays runways in use for Airport", MsgColors.TextColor, true);
                    }
                    if (Main.info.InFlight) {
                        ShowMessage(".progress - Show Flight Progress", MsgColors.TextColor, true);
                        ShowMessage(".save - Save Flight", MsgColors.TextColor, true);
                        ShowMessage(".pause <distance / @time / timeToArrival> - Pause simulator", MsgColors.TextColor, true);
                    }
                    if (sim != null && sim.Connected) {
                        ShowMessage(".runway <airport> <runway> - Loads runway data/tunes ILS (if present)", MsgColors.TextColor, true);
                        ShowMessage(".weight - Display aircraft weights", MsgColors.TextColor, true);
                        ShowMessage(".nav1 <vor> <heading> - Tunes NAV1 radio to a VOR", MsgColors.TextColor, true);
                        ShowMessage(".nav2 <vor> <heading> - Tunes NAV2 radio to a VOR", MsgColors.TextColor, true);
                        ShowMessage(".com1 <freq> - Set COM1 radio frequency", MsgColors.TextColor, true);
                        ShowMessage(".com2 <freq> - Set COM2 radio frequency", MsgColors.TextColor, true);
                        ShowMessage(".adf <freq> - Set ADF1 radio frequency", MsgColors.TextColor, true);
                        ShowMessage(".xpdr <code> - Sets transponder code", MsgColors.TextColor, true);
                        ShowMessage(".ident - Sets transponder IDENT mode", MsgColors.TextColor, true);
                        if (!Main.info.InFlight) {
                            ShowMessage(".open <#> - Open aircraft door", MsgColors.TextColor, true);
                            ShowMessage(".close <#> - Close aircraft door", MsgColors.TextColor, true);
                            ShowMessage(".jetway - Moves the jetway (Prepar3D)", MsgColors.TextColor, true);
                        }
                        ShowMessage(".bridgestats - Display simulator bridge statistics", MsgColors.TextColor, true);
                        ShowMessage(".alt - Picks an alternate near the destination", MsgColors.TextColor, true);
                        ShowMessage(".divert - Picks an alternate near the aircraft", MsgColors.TextColor, true);
                    }                                        
                    ShowMessage(".ping - Pings the fenviRex server", MsgColors.TextColor, true);
                    ShowMessage(".help - Display this help screen", MsgColors.TextColor, true);
                    break;
                default:
                    // The error message uses the command word as typed, not the lowercased form.
                    throw new InvalidOperationException(string.Format("Unknown command - {0}", aryParts[0]));
            }
        }
        #endregion

        #region Additional Methods

        #region State Management
        // User didn't backup their data, ask if it's ok to reset everything
        public void ResetFlightInfo(bool delSavedInfo) {
            // Clears every flight plan field, selects the first entry in each combo, hides the
            // passenger and PIREP controls, and unlocks the flight and altitude fields. Saved
            // flight data is deleted only when delSavedInfo is true. Setting SelectedIndex can
            // raise the combo handlers, and those run before Main.info is replaced, so any writes
            // they make go to the old FlightData. The new FlightData is then shown by
            // UpdateFlightInfo.
            this.txtCallsign.Text = String.Empty;
            this.txtCruiseAlt.Text = String.Empty;
            this.txtRoute.Text = String.Empty;
            this.txtRemarks.Text = String.Empty;
            this.txtAirportA.Text = String.Empty;
            this.txtAirportD.Text = String.Empty;
            this.txtAirportL.Text = String.Empty;
            this.rdoIFR.Checked = true;
            this.cboAirportD.SelectedIndex = 0;
            this.cboAirportA.SelectedIndex = 0;
            this.cboAirportL.SelectedIndex = 0;
            this.cboNetwork.SelectedIndex = 0;
            this.cboEquipment.SelectedIndex = 0;
            this.txtEquipment.Text = String.Empty;
            this.txtPaxCount.Text = String.Empty;
            lblPax.Visible = false;
            txtPaxCount.Visible = false;
            this.cmdPIREP.Visible = false;
            this.cmdPIREP.Enabled = false;
            this.cmdStartStopFlight.Enabled = true;
            FlightInfoLocked = false;
            CruiseAltLocked = false;
            if (delSavedInfo) {
                // Since the user specified not to save/restore their data, clear out the previous flight info
                DataPersist.DeleteSavedFlight(DataPersist.SavedFlightID, true);
                Configuration.SaveFlightCode(String.Empty);
            }
            Main.info = new FlightData();
            UpdateFlightInfo();
        }
        #endregion

        #region Event Handlers
        #region Combo Boxes
        /// <summary>
        /// Handles a change of destination. It is ignored during a flight. A change marked INTERNAL
        /// only updates the code text box. The alternate list is then rebuilt around the
        /// destination, and the current alternate is put first if the new list lacks it.
        /// cboAirportL is tagged INTERNAL while it is reloaded, so its handler does not overwrite
        /// Main.info.AirportL, and the finally block clears that tag even if the reload throws.
        /// </summary>
        private void cboAirportA_SelectedIndexChanged(object sender, System.EventArgs e) {
            ShowDebugMessage("cboAirportA_SelectedIndexChanged", true);
            // Airport information cannot be changed once the flight has begun.
            if (Main.info.InFlight) {
                return;
            }
            // The Tag is compared by reference with the INTERNAL marker object.
            bool blnInternal = (INTERNAL == this.cboAirportA.Tag);
            Airport apt = cboAirportA.SelectedItem as Airport;
            txtAirportA.Text = Format.Code(apt);
            if (!blnInternal) {
                // Codes are recalculated/filled when Main.info.AirportA is set.
                Main.info.AirportA = apt;                
            }
            if (Main.info.AirportA != null) {
                // Update alternate list
                try {
                    AlternateAirportHelper alt = new AlternateAirportHelper();
                    IList<Airport> lstAlt = alt.Calculate(Main.info.AirportA, 15);
                    if (Main.info.AirportL != null && !lstAlt.Contains(Main.info.AirportL)) {
                        lstAlt.Insert(0, Main.info.AirportL);
                    }
                    cboAirportL.Tag = INTERNAL;
                    Main.SetComboChoices(cboAirportL, lstAlt, Main.info.AirportL, "-");
                } finally {
                    cboAirportL.Tag = null;
                }
            }                        
            cboAirportA.Tag = null;
            EnableWeatherMenu();
        }

        /// <summary>
        /// Handles a change of departure airport. It follows the same rules as the destination
        /// handler, but no alternate list is rebuilt.
        /// </summary>
        private void cboAirportD_SelectedIndexChanged(object sender, System.EventArgs e) {
            ShowDebugMessage("cboAirportD_SelectedIndexChanged", true);
            // Airport information cannot be changed once the flight has begun.
            if (Main.info.InFlight) {
                return;
            }
            bool blnInternal = (INTERNAL == this.cboAirportD.Tag);
            Airport apt = cboAirportD.SelectedItem as Airport;
            txtAirportD.Text = Format.Code(apt);
            if (!blnInternal) {
                // Codes are recalculated/filled when Main.info.AirportD is set.
                Main.info.AirportD = apt;                
            }
            cboAirportD.Tag = null;
            EnableWeatherMenu();
        }

        /// <summary>
        /// This handler has no in-flight check, so divert and alt can change the alternate during a
        /// flight. Flight progress is updated only when the selection differs from the stored
        /// alternate, and that check runs before the new alternate is stored.
        /// </summary>
        private void cboAirportL_SelectedIndexChanged(object sender, System.EventArgs e) {
            ShowDebugMessage("cboAirportL_SelectedIndexChanged", true);
            bool blnInternal = (INTERNAL == this.cboAirportL.Tag);
            Airport apt = cboAirportL.SelectedItem as Airport;
            txtAirportL.Text = Format.Code(apt);
            if (apt != Main.info.AirportL) {
                UpdateFlightProgress();
            }
            if (!blnInternal) {
                Main.info.AirportL = apt;
            }
            cboAirportL.Tag = null;
        }

        /// <summary>
        /// Typed characters are uppercased. Anything other than a letter, digit or backspace (8) is
        /// rejected. After a valid key, the first aircraft whose ICAO starts with the current text
        /// plus the key is found, for example "B7". The combo is only moved for keys of two or more
        /// characters, and it is tagged INTERNAL so that its handler leaves the text box alone. If
        /// no aircraft matches, the key is rejected. The search appends the key to the end of the
        /// text, wherever the caret is.
        /// </summary>
        private void txtEquipment_KeyPress(object sender, KeyPressEventArgs e) {
            e.KeyChar = char.ToUpper(e.KeyChar);
            e.Handled = (!Char.IsLetterOrDigit(e.KeyChar) && !(e.KeyChar == 8));
            // Keep going if valid letter typed or backspace pressed.
            if (Char.IsControl(e.KeyChar)) {
                return;
            }
            String searchKey = txtEquipment.Text + e.KeyChar.ToString();
            foreach(object item in cboEquipment.Items) {
                Aircraft ac = item as Aircraft;
                if(ac?.ICAO.StartsWith(searchKey) == true) {
                    if(searchKey.Length > 1) { // Avoid Weight Class
                        cboEquipment.Tag = INTERNAL;
                        cboEquipment.SelectedItem = ac;
                    }
                    return;
                }
            }
            e.Handled = true;
        }

        private void cboEquipment_SelectedIndexChanged(object sender, System.EventArgs e) {
            ShowDebugMessage("cboEquipment_SelectedIndexChanged", true);
            // The Tag is read and cleared before the in-flight check, so the marker is cleared
            // even when the change is ignored.
            bool blnInternal = (INTERNAL == this.cboEquipment.Tag);
            cboEquipment.Tag = null;
            // Aircraft info cannot be changed once the flight has begun.
            if (Main.info.InFlight) {
                return;
            }
            // Index 0 is treated as no selection, which clears the equipment type and the text
            // box.
            if (cboEquipment.SelectedIndex > 0) {
                Aircraft ac = cboEquipment.SelectedItem as Aircraft;
                if (!blnInternal && ac != null) {
                    txtEquipment.Text = ac.ICAO;                    
                }
                Main.info.EquipmentType = ac;
            } else { 
                Main.info.EquipmentType = null;
                txtEquipment.Text = string.Empty;
            }
        }

        private void cboNetwork_SelectedIndexChanged(object sender, EventArgs e) {
            ShowDebugMessage("cboNetwork_SelectedIndexChanged", true);
            bool blnInternal = (INTERNAL == this.cboNetwork.Tag);
            cboNetwork.Tag = null;
            // The network is parsed from the selected item's text only for changes the user made.
            if (!blnInternal) {
                Main.info.Network = NetworkParser.Parse(cboNetwork.SelectedItem.ToString());
            }
        }

        /// <summary>
        /// Handles a change of virtual airline. A change the user made stores the airline, and
        /// nothing more happens if none is selected. Otherwise the flight is set to IFR. Equipment
        /// is limited to the airline's codes, with unknown codes reported and skipped, or to all
        /// types when the airline lists none. Both airport combos are limited to the airline's
        /// airports, or rebuilt through UpdateAirportFilter(false) when it has none.
        /// </summary>
        private void cboVA_SelectedIndexChanged(object sender, System.EventArgs e) {
            ShowDebugMessage("cboVA_SelectedIndexChanged", true);
            bool blnInternal = (INTERNAL == this.cboVA.Tag);
            cboVA.Tag = null;
            if (!blnInternal) {
                Main.info.VA = this.cboVA.SelectedItem as VirtualAirline;
            }
            if (Main.info.VA == null) {
                return;
            }
            // Fly IFR by default
            this.rdoIFR.Checked = true;
            if (Main.info.VA.EquipmentCodes.Count > 0) {
                ICollection<Aircraft> acc = new List<Aircraft>();
                foreach (String icao in Main.info.VA.EquipmentCodes) {
                    Aircraft ac = Main.config.GetEquipment(icao, true);
                    if (ac == null) {
                        ShowMessage(String.Format("Unknown ICAO code - {0}", icao), MsgColors.ErrorColor, true);
                    } else {
                        acc.Add(ac);
                    }
                }
                Main.SetComboChoices(this.cboEquipment, acc, Main.info.EquipmentType, "-");
            } else {
                Main.SetComboChoices(this.cboEquipment, Main.config.EquipmentTypes, Main.info.EquipmentType, "-");
            }
            // Set Airport lists
            if (Main.info.VA.Airports.Count > 0) {
                Main.SetComboChoices(this.cboAirportD, Main.info.VA.Airports, Main.info.AirportD, "-");
                Main.SetComboChoices(this.cboAirportA, Main.info.VA.Airports, Main.info.AirportA, "-");
            } else {
                UpdateAirportFilter(false);
            }
        }        
        #endregion
        #endregion
        #endregion
    }
}
