/*
 * Restores a saved flight into the simulator and the main window, and keeps the flight-info
 * controls, progress panel, tab pages and chat box in step with the shared Main.info, Main.pos and
 * Main.config state. RestoreFlight first takes the simulator bridge through its running, connected
 * and ready states. It then decides whether the simulator must reload its own saved state, copies
 * the saved flight and positions into Main, and finishes with InitFlightProgress and
 * UpdateFlightProgress. The data-update and weather menus run their requests on a Task and apply
 * the results in a continuation. doSaveFlight holds fdrLock while saving so that overlapping saves
 * are dropped.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;


namespace FenviRex
{
    public partial class frmMain
    {
        #region Restore Flight
        /// <summary>
        /// Returns false when there is no bridge, when the user cancels a Retry/Cancel prompt, or
        /// when the simulator restore fails. Returns true once Main and the form's controls reflect
        /// the saved flight. A completed flight skips every simulator check, because only its saved
        /// data is needed to log it.
        /// </summary>
        private bool RestoreFlight(SavedFlight oldFlight, string oldID)
        {
            Bridge br = Main.config.SimBridge;
            if (br == null)
                return false;

            // Only an unfinished flight needs a live simulator, so only that case runs the three
            // prompt loops below.
            if (!oldFlight.FlightInfo.FlightComplete)
            {
                // Each Retry tests Running again. The loop has no timeout and ends only when the
                // simulator is running or the user picks Cancel.
                while (!br.Running)
                {
                    if (MessageBox.Show(string.Format("{0} has not been started.", br.SimulatorName), "Simulator Not Running", MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
                        return false;
                }

                if (Forms.Splash != null)
                {
                    Forms.Splash.ProgressLabel = string.Format("Connecting to {0}", br.Name);
                    // Fades the splash by 0.1 but never below 0.85. For example, 1.0 becomes 0.9,
                    // and 0.9 would become 0.8 but is clamped to 0.85.
                    Forms.Splash.Opacity = Math.Max(0.85D, Forms.Splash.Opacity - 0.1D);
                }

                // Each pass calls Connect, sleeps 125 ms and pumps messages so connection events
                // can land before Connected is read again. The user is prompted only if the bridge
                // is still not connected.
                while (!br.Connected)
                {
                    br.Connect(null);
                    Thread.Sleep(125);
                    Application.DoEvents();

                    if (!br.Connected)
                    {
                        if (MessageBox.Show(string.Format("{0} has not connected to {1}.", br.Name, br.SimulatorName), br.Name + " Disconnected", MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
                            return false;
                    }
                }

                // Ready is only re-read after the user presses Retry, so the user must load an
                // aircraft in the simulator before retrying.
                while (!br.Ready)
                {
                    if (MessageBox.Show(string.Format("{0} is not \"Ready to Fly\". Please\nensure that an aircraft is loaded and ready to fly!", br.SimulatorName), "Simulator Not Ready", MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
                        return false;
                }
            }

            if (Forms.Splash != null)
                Forms.Splash.Opacity = Math.Max(0.8D, Forms.Splash.Opacity - 0.05D);

            // At this point, the sim is loaded, so continue.
            bool needsTryRestore = !oldFlight.FlightInfo.FlightComplete;
            // The comparison needs a saved last position. Without one, needsTryRestore stays true
            // and the simulator restore is always attempted for an unfinished flight.
            if (needsTryRestore && oldFlight.LastPosition != null)
            {
                AircraftInfo ai = br.AircraftInformation;
                PositionData loadPos = br.CurrentPosition;

                // Check to see if the positions are sufficently close
                if (loadPos == null)
                {
                    ShowMessage("Cannot load simulator position!", MsgColors.ErrorColor, true);
                }
                else
                {
                    // alt is the absolute difference between the simulator's MSL altitude and the
                    // saved altitude, shown below as feet.
                    ushort dist = loadPos.DistanceTo(oldFlight.LastPosition);
                    var alt = Math.Abs(loadPos.AltitudeMSL - oldFlight.LastPosition.Altitude);
                    // A different AIR file leaves needsTryRestore true, so the simulator reloads
                    // its saved state even when the positions are close.
                    if (ai.AIRFile != oldFlight.AircraftData.AIRFile)
                    {
                        ShowMessage(string.Format("Aircraft mismatch - was {0}, is {1}", oldFlight.AircraftData.AIRFile, ai.AIRFile), MsgColors.TextColor, true);
                    }
                    else if (dist < 20 && alt < 1500)
                    {
                        // Both limits are strict. A distance of 12 with 800 feet of altitude
                        // difference skips the simulator restore, but a distance of 20 or 1500
                        // feet does not.
                        needsTryRestore = false;
                        ShowMessage(string.Format("Distance from last position = {0}, {1} feet, resuming flight", Format.Distance(dist), alt), MsgColors.TextColor, true);
                    }
                    else
                    {
                        ShowMessage(string.Format("Distance from last position = {0}, {1} feet", Format.Distance(dist), alt), MsgColors.TextColor, true);
                    }
                }
            }

            if (needsTryRestore)
            {
                if (Forms.Splash != null)
                {
                    Forms.Splash.ProgressLabel = string.Format("Restoring {0}", br.SimulatorName);
                    Forms.Splash.Opacity = Math.Max(0.75D, Forms.Splash.Opacity - 0.05D);
                }

                // When the bridge cannot start the restore, it is disconnected and the error is
                // logged before giving up.
                if (!br.RestoreFlight())
                {
                    br.Disconnect();
                    Main.LogError(new Error("Error restoring Flight", null), true, false, false);
                    return false;
                }

                Application.DoEvents();
                // A fixed pause before polling gives the simulator time to begin loading.
                Thread.Sleep(1500);

                // waitTime counts milliseconds of polling and is compared against RestoreWaitTime.
                uint waitTime = 0;
                bool restored = false;
                // Polls every 250 ms until the aircraft file matches, the weight reaches the saved
                // zero fuel weight and the bridge is ready, or until RestoreWaitTime has passed.
                // Mismatch messages appear only when waitTime is a multiple of 4000, which is
                // every 16th poll, at 4000, 8000 and so on.
                while (waitTime <= RestoreWaitTime && !restored)
                {
                    // The splash fades by 0.05 per poll, down to 0.1.
                    if (Forms.Splash != null) Forms.Splash.Opacity = Math.Max(0.1, Forms.Splash.Opacity - 0.05D);
                    Application.DoEvents();
                    Thread.Sleep(250);
                    waitTime += 250;

                    AircraftInfo ai = br.AircraftInformation;
                    bool acRestored = ai.AIRFile == oldFlight.AircraftData.AIRFile;
                    if (!acRestored && waitTime % 4000 == 0)
                        ShowMessage(string.Format("Aircraft mismatch - was {0}, is {1}", oldFlight.AircraftData.AIRFile, ai.AIRFile), MsgColors.ErrorColor, true);

                    PositionData pos = br.CurrentPosition;
                    // A total weight at least equal to the saved zero fuel weight is taken as the
                    // payload being back. A null position counts as not restored and is not
                    // reported.
                    bool zfwRestored = pos != null && pos.Weight >= oldFlight.AircraftData.ZeroFuelWeight;
                    if (!zfwRestored && pos != null && waitTime % 4000 == 0)
                        ShowMessage(string.Format("Aircraft mismatch - ZFW was {0}, is {1}", oldFlight.AircraftData.ZeroFuelWeight, pos.Weight), MsgColors.ErrorColor, true);

                    restored = (acRestored && zfwRestored && br.Ready);
                    if (restored) Main.acInfo = ai;
                }

                // Only readiness decides failure here. A timeout that still has an aircraft or
                // weight mismatch continues as long as the bridge is Ready.
                if (!br.Ready)
                {
                    br.Disconnect();
                    Main.LogError(new Error("Error restoring Flight", null), true, false, false);
                    return false;
                }

                _updTimes.Update(UpdateEvent.AircraftInfo);
                // HasRestore marks the flight as one that went through a simulator restore.
                oldFlight.FlightInfo.HasRestore = true;
            }
            else
            {
                if (oldFlight.FlightInfo.FlightComplete)
                    MessageBox.Show("fenviRex has loaded your old Flight Data, and has enough information to log your Flight.", "Flight Restored", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            // The saved FlightInfo replaces the current one. acInfo is re-read from the bridge
            // even if the polling loop already set it.
            Main.info = oldFlight.FlightInfo;
            Main.acInfo = br.AircraftInformation;
            ShowMessage(string.Format("Restoring Flight {0}", oldID), MsgColors.TextColor, true);
            // The position cache is cleared before the saved positions are replayed, so restored
            // entries are not mixed with the current ones.
            if (oldFlight.HasData)
            {
                Main.positions.Clear();
                foreach (var model in oldFlight.Positions)
                    Main.positions.AddPosition(model);

                ShowDebugMessage(string.Format("Restored {0} position cache entries", Main.positions.Size), true);
            }
            Main.pos = br.CurrentPosition;
            // The update loop and the flight timer run only for a flight that is in progress and
            // not complete.
            bool inFlight = Main.info.InFlight && !Main.info.FlightComplete;
            FlightInfoLocked = true;
            // Cruise altitude is locked only for a completed flight. The PIREP button is shown but
            // enabled only once the flight is complete.
            CruiseAltLocked = Main.info.FlightComplete;
            ShowProgress = Main.info.CurrentPhase == FlightPhase.Enroute;
            if (inFlight)
                StartUpdateLoop(false);
            tmrFlightTime.Enabled = inFlight;
            tmrStartCheck.Enabled = false;
            tmrStartCheck.Tag = null;
            cmdPIREP.Visible = true;
            cmdPIREP.Enabled = Main.info.FlightComplete;

            // InFlight is false while the equipment and airport selections are set, and is put
            // back right after. Anything those selection changes trigger therefore sees the flight
            // as not in flight.
            bool currentlyInFlight = Main.info.InFlight;
            txtCallsign.Text = Main.info.Callsign;
            cboEquipment.SelectedItem = Main.info.EquipmentType;
            Main.info.InFlight = false;

            // As for the equipment below: Mono deselects, clearing the airport, for an item not in the list
            if (cboAirportD.Items.Contains(Main.info.AirportD)) cboAirportD.SelectedItem = Main.info.AirportD;
            txtAirportD.Text = Format.Code(Main.info.AirportD);
            if (cboAirportA.Items.Contains(Main.info.AirportA)) cboAirportA.SelectedItem = Main.info.AirportA;
            txtAirportA.Text = Format.Code(Main.info.AirportA);
            Main.info.InFlight = currentlyInFlight;

            // The landing alternate is selected only when the saved flight has one. A missing
            // alternate does not clear the current selection.
            if (Main.info.AirportL != null)
            {
                cboAirportL.SelectedItem = Main.info.AirportL;
                txtAirportL.Text = Format.Code(Main.info.AirportL);
            }
            // InitFlightProgress sets the bar's range first. UpdateFlightProgress then fills it,
            // but returns at once if the flight is not in flight or there is no position.
            InitFlightProgress();
            UpdateFlightProgress();
            return true;
        }
        #endregion

        #region Menu and ListView control events
        /// <summary>
        /// Mirrors the failure settings into their menu items and caps the chat box at the
        /// configured buffer size.
        /// </summary>
        public void UpdateSettingsMenu()
        {
            mnuFailuresEnabled.Checked = Main.config.FailuresEnabled;
            mnuFailuresSilent.Checked = Main.config.FailuresSilent;

            mnuFailures.Visible = true;
            rtfText.MaximumLines = Main.config.ChatBufferSize;
        }

        /// <summary>
        /// Pushes every field of Main.info into the flight-info controls, and into the weather form
        /// when it is open.
        /// </summary>
        public void UpdateFlightInfo()
        {
            txtCallsign.Text = Main.info.Callsign;
            txtCruiseAlt.Text = Main.info.CruiseAltitude;
            txtRemarks.Text = Main.info.Remarks;
            txtRoute.Text = Main.info.Route;

            rdoIFR.Checked = (Main.info.Type == FlightType.IFR);
            rdoVFR.Checked = (Main.info.Type == FlightType.VFR);

            // A network of None is shown as "-".
            cboNetwork.Text = (Main.info.Network == OnlineNetwork.None ? "-" : Main.info.Network.ToString());

            // The INTERNAL tag marks the coming selection change as made by code rather than by
            // the user.
            cboEquipment.Tag = INTERNAL;
            if (Main.info.EquipmentType != null)
            {
                // Mono deselects (and raises SelectedIndexChanged, clearing EquipmentType) for an item not in the list; .NET keeps the selection
                if (cboEquipment.Items.Contains(Main.info.EquipmentType)) cboEquipment.SelectedItem = Main.info.EquipmentType;
                txtEquipment.Text = Main.info.EquipmentType.ICAO;
            }
            else
            {
                // Index 0 stands for "no equipment", matching how lblEQ_Click treats an index
                // above 0 as a real choice.
                cboEquipment.SelectedIndex = 0;
                txtEquipment.Text = string.Empty;
            }

            // A combo is reselected only when the item differs and is in the list, which avoids
            // change events that would change nothing.
            if (Main.info.AirportD != null && !Main.info.AirportD.Equals(cboAirportD.SelectedItem) && cboAirportD.Items.Contains(Main.info.AirportD))
                cboAirportD.SelectedItem = Main.info.AirportD;
            if (Main.info.AirportA != null && !Main.info.AirportA.Equals(cboAirportA.SelectedItem) && cboAirportA.Items.Contains(Main.info.AirportA))
                cboAirportA.SelectedItem = Main.info.AirportA;
            var currAL = cboAirportL.SelectedItem as Airport;
            // The comparison is by reference. A changed alternate is selected with the INTERNAL
            // tag, and a missing one resets the combo to index 0.
            if (Main.info.AirportL != null && Main.info.AirportL != currAL)
            {
                cboAirportL.Tag = INTERNAL;
                cboAirportL.SelectedItem = Main.info.AirportL;
            }
            else if (Main.info.AirportL == null && cboAirportL.SelectedIndex > 0)
            {
                cboAirportL.Tag = INTERNAL;
                cboAirportL.SelectedIndex = 0;
            }

            if (Forms.Weather != null)
            {
                Forms.Weather.AirportD = Main.info.AirportD;
                Forms.Weather.AirportA = Main.info.AirportA;
                Forms.Weather.AirportL = Main.info.AirportL;
            }
        }

        /// <summary>
        /// Lets ShowTabPage be passed to Invoke, so the method can marshal itself onto the UI
        /// thread.
        /// </summary>
        internal delegate void ShowTabCallback(TabPages page, bool bShow);
        /// <summary>
        /// Shows or hides a tab. Off the UI thread it calls itself through Invoke, which waits for
        /// the UI thread to finish. The TabPages value is an index into the array below, in the
        /// order chat, then progress.
        /// </summary>
        internal void ShowTabPage(TabPages page, bool bShow)
        {
            if (this.InvokeRequired)
            {
                ShowTabCallback d = new ShowTabCallback(ShowTabPage);
                this.Invoke(d, new object[] { page, bShow });
            }
            else
            {
                int idx = (byte)page;
                TabPage[] pages = new TabPage[] { tabPageChat, tabpageProgress };
                if (!bShow)
                {
                    SSTab1.TabPages.Remove(pages[idx]);
                }
                else if (SSTab1.TabPages.IndexOf(pages[idx]) == -1)
                {
                    // To re-show a page, it walks back to the nearest earlier page that is still
                    // in the tab control and inserts after it, or inserts at position 0 if there
                    // is none. For example, showing progress while chat is present puts it right
                    // after chat, and showing progress while chat is hidden puts it first.
                    idx--;
                    while (idx >= 0 && SSTab1.TabPages.IndexOf(pages[idx]) == -1) idx--;
                    if (idx == -1) SSTab1.TabPages.Insert(0, pages[(byte)page]);
                    else SSTab1.TabPages.Insert(SSTab1.TabPages.IndexOf(pages[idx]) + 1, pages[(byte)page]);
                }
            }
        }

        /// <summary>
        /// Titles the progress group and sizes the progress bar to the distance from departure to
        /// arrival. With no departure airport it reports an error and leaves the bar unchanged.
        /// </summary>
        public void InitFlightProgress()
        {
            grpProgressInfo.Text = string.Format("{0} Flight Progress Information", Main.info.Callsign);

            if (Main.info.AirportD == null)
            {
                ShowMessage("Cannot init Flight Progress - Departure Airport not set!", MsgColors.ErrorColor, true);
                return;
            }

            prgFlightDistance.Maximum = (int)Main.info.AirportD.DistanceTo(Main.info.AirportA);
            prgFlightDistance.Value = 0;
            // The alternate labels are visible only when the flight has a landing alternate.
            lblProgAirportL.Visible = Main.info.AirportL != null;
            lblDistAirportA.Visible = Main.info.AirportL != null;
        }

        /// <summary>
        /// Recomputes the progress panel from Main.pos. Times are whole minutes from distance × 60
        /// ÷ groundspeed with integer division, so a distance of 150 at groundspeed 300 gives 30.
        /// </summary>
        private void UpdateFlightProgress()
        {
            if (!Main.info.InFlight || Main.pos == null) return;

            // Clamping groundspeed to at least 1 keeps every time division below from dividing by
            // zero.
            var gs = Math.Max((short)1, Main.pos.Groundspeed);

            // The alternate helper is created on first use and then kept in Main.info.
            if (Main.info.Alternate == null)
                Main.info.Alternate = new AlternateAirportHelper();

            lblProgWeight.Text = Format.Weight(Main.pos.Weight, true);
            lblProgFuel.Text = Format.Weight(Main.pos.Fuel, true);
            // Calculate is given int.MaxValue as its limit, and ClosestAirport is read only after
            // it.
            var alternates = Main.info.Alternate.Calculate(Main.pos, int.MaxValue);
            var closestN = Main.info.Alternate.ClosestAirport;
            // No airport passes the runway filters, so there is nothing to measure against.
            if (closestN == null) return;
            // closest is the first alternate, or closestN when there are no alternates. Whichever
            // of the two is nearer then becomes closestN.
            var closest = alternates.Count == 0 ? closestN : alternates[0];
            ushort diffD = Main.info.AirportD.DistanceTo(Main.pos), diffA = Main.info.AirportA.DistanceTo(Main.pos);
            ushort diffL = Main.info.AirportL == null ? ushort.MaxValue : Main.info.AirportL.DistanceTo(Main.pos);
            ushort diffClosestN = closestN.DistanceTo(Main.pos), diffClosest = closest.DistanceTo(Main.pos);
            if (diffClosest < diffClosestN)
            {
                closestN = closest;
                diffClosestN = diffClosest;
            }
            var timeA = diffA * 60 / gs;
            var timeClosestN = diffClosestN * 60 / gs;
            var timeClosest = diffClosest * 60 / gs;
            // The divert airport counts as better only when it is a different airport and nearer
            // than both the arrival and the landing alternate. diffL is ushort.MaxValue when there
            // is no alternate, so that comparison always passes.
            var diffClosestBetter = (closest != closestN && diffClosest < diffA && diffClosest < diffL);

            // Formats hours and minutes, so a timeA of 135 shows as "02:15".
            lblProgTimeRemaining.Text = (timeA / 60).ToString("#00") + ":" + ((timeA % 60).ToString("00"));
            lblProgAirportD.Text = string.Format("{0} - {1}", Format.Airport(Main.info.AirportD), Format.Distance(diffD));
            lblProgAirportA.Text = string.Format("{0} - {1}", Format.Airport(Main.info.AirportA), Format.Distance(diffA));
            lblProgDivertAirport.Text = string.Format("{0} - {1}", Format.Airport(closest), Format.Distance(diffClosest));
            // The minutes suffix is added only when the time is above 1 minute.
            if (diffClosestBetter && timeClosest > 1)
                lblProgDivertAirport.Text += string.Format(" ({0} minutes)", timeClosest);

            pnlProgress.ClientSize = new System.Drawing.Size(pnlProgress.Width, pnlProgress.Height);
            lblProgClosestAirport.Text = string.Format("{0} - {1}", Format.Airport(closestN), Format.Distance(diffClosestN));
            if (timeClosestN > 1)
                lblProgClosestAirport.Text += string.Format(" ({0} minutes)", timeClosestN);

            // Divert labels are enabled when the divert airport becomes better and greyed out when
            // it is not. If they are already enabled and it stays better, they are left as they
            // are.
            if (diffClosestBetter && !lblProgDivertAirport.Enabled)
            {
                lblProgDivertAirport.ForeColor = System.Drawing.Color.Black;
                lblProgDivertAirport.Enabled = true;
                lblDivertAprort.Enabled = true;
            }
            else
            {
                if (!diffClosestBetter)
                {
                    lblProgDivertAirport.ForeColor = System.Drawing.Color.LightGray;
                    lblProgDivertAirport.Enabled = false;
                    lblDivertAprort.Enabled = false;
                }
            }
            
            // The alternate line and its companion label are shown or hidden whenever the
            // alternate appears or disappears mid-flight.
            if (Main.info.AirportL != null)
            {
                var timeL = diffL * 60 / gs;
                lblProgAirportL.Text = string.Format("{0} - {1}", Format.Airport(Main.info.AirportL), Format.Distance(diffL));
                if (timeL > 1)
                    lblProgAirportL.Text += string.Format(" ({0} minutes)", timeL);

                if (!lblProgAirportL.Visible)
                {
                    lblProgAirportL.Visible = true;
                    lblDistAirportA.Visible = true;
                }
            }
            else if (lblProgAirportL.Visible)
            {
                lblProgAirportL.Visible = false;
                lblDistAirportA.Visible = false;
            }

            // The arrival time is the simulator time plus timeA minutes, shifted by the arrival
            // airport's UTCOffset in seconds. For example, 14:50 plus 30 minutes plus 3600 seconds
            // shows 16:20.
            DateTime at = Main.pos.SimTime.AddMinutes(timeA);
            at = at.AddSeconds(Main.info.AirportA.UTCOffset);
            lblArrivalTime.Text = string.Format("{0}:{1}", at.Hour.ToString("00"), at.Minute.ToString("00"));

            // tf is endurance in minutes, fuel × 60 ÷ fuel flow, with the flow clamped to at least
            // 1. For example, fuel 6000 at flow 2400 gives 150 minutes, and at groundspeed 400
            // that gives df = 1000. Both labels turn red when df is short of the distance to the
            // arrival.
            int tf = (int)((Main.pos.Fuel * 60) / Math.Max(1u, Main.pos.FuelFlow));
            int df = (gs * tf) / 60;
            lblProgExhaustDistance.Text = Format.Distance(df);
            lblProgExhaustTime.Text = (tf / 60).ToString() + ":" + ((tf % 60).ToString("00"));
            Control[] used = new Control[] { lblProgExhaustDistance, lblProgExhaustTime };
            foreach (Control c in used)
                c.ForeColor = df < (int)diffA ? System.Drawing.Color.Red : System.Drawing.Color.Black;

            // While nearer the departure, the bar shows the distance flown, capped at its maximum.
            // Past the midpoint it shows the maximum minus the distance remaining, floored at 0.
            // With a maximum of 500, diffD 100 and diffA 410 give 100, and diffD 400 and diffA 110
            // give 390.
            int progV = Math.Min(prgFlightDistance.Maximum, diffD);
            int progM = Math.Max(0, (prgFlightDistance.Maximum - diffA));
            prgFlightDistance.Value = diffD > diffA ? progM : progV;
        }

        /// <summary>
        /// Owner-draw handler that keeps the default drawing and only alternates row colours. Odd
        /// item indexes get White and even ones get GhostWhite.
        /// </summary>
        private void listBox_DrawItem(object sender, DrawListViewItemEventArgs e)
        {
            e.DrawDefault = true;
            bool even = ((e.ItemIndex & 1) == 1);
            e.Item.BackColor = (even ? System.Drawing.Color.White : System.Drawing.Color.GhostWhite);
            e.Item.UseItemStyleForSubItems = true;
        }

        private void listBox_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
        }
        #endregion

        #region Misc menu events
        /// <summary>
        /// Fetches fresh aircraft and airport lists off the UI thread and replaces the configured
        /// ones. It then refreshes the equipment and airport choices and the virtual airlines.
        /// </summary>
        private void mnuUpdateDataFiles_Click(object sender, EventArgs e)
        {
            Task<Tuple<ICollection<Aircraft>, ICollection<Airport>>> t = new Task<Tuple<ICollection<Aircraft>,ICollection<Airport>>>(() => {
                return RequestSender.RequestDataUpdate();
            });
            t.ContinueWith((tr) => {
                if(tr.Exception != null)
                    Main.LogError(new Error(tr.Exception.Message, tr.Exception), true, false, false);
                // IsFaulted is tested before Result because reading Result on a faulted task
                // throws an AggregateException.
                if(tr.IsFaulted || tr.Result == null)
                    return;
                // The lists are cleared before being filled, so the fetched data replaces the old
                // data rather than merging with it. Both are saved only after both have been
                // rebuilt.
                Main.config.ClearEquipment();
                foreach(Aircraft ac in tr.Result.Item1)
                    Main.config.AddEquipment(ac);
                Main.config.ClearAirports();
                foreach(Airport ap in tr.Result.Item2)
                    Main.config.AddAirport(ap);
                Main.config.SaveAirports();
                Main.config.SaveEquipment();

                ShowMessage(string.Format("Loaded {0} aircraft, {1} airports", tr.Result.Item1.Count, tr.Result.Item2.Count), MsgColors.TextColor, true);
                // Into the choices too, with the virtual airlines, as .update does
                UpdateAirportFilter(true);
                Main.SetComboChoices(cboEquipment, Main.config.EquipmentTypes, Main.info.EquipmentType, "-");
                // The virtual-airline request runs synchronously inside the continuation, and the
                // configuration is updated only when at least one airline comes back.
                ICollection<VirtualAirline> vas = RequestSender.RequestVAs();
                if (vas.Count > 0) { Main.SetConfiguration(null, null, vas); UpdateVirtualAirline(true); }
            });
            t.Start();
        }

        private void mnuProgress_Click(object sender, EventArgs e)
        {
            CalcProgress();
        }

        /// <summary>
        /// Creates the weather form once and reuses it, then requests weather for the flight's
        /// airports on a Task and shows the form on the main window's thread.
        /// </summary>
        private void mnuWeatherReport_Click(object sender, EventArgs e)
        {
            if (Forms.Weather == null)
            {
                Forms.Weather = new frmWeather(Main.info.Callsign);

                Forms.Weather.AirportD = Main.info.AirportD;
                Forms.Weather.AirportA = Main.info.AirportA;
                Forms.Weather.AirportL = Main.info.AirportL;
            }

            // A set is used so an airport that fills two roles is requested only once.
            ICollection<string> codes = new HashSet<string>();
            if (Main.info.AirportD != null)
                codes.Add(Main.info.AirportD.ICAO);
            if (Main.info.AirportA != null)
                codes.Add(Main.info.AirportA.ICAO);
            if (Main.info.AirportL != null)
                codes.Add(Main.info.AirportL.ICAO);
            Task<ICollection<WeatherInfo>> t = new Task<ICollection<WeatherInfo>>(() => {
                return RequestSender.RequestWX(codes);
            });
            t.ContinueWith((tr) => {
                // An empty or null reply leaves the weather form hidden.
                if(tr.Result == null || tr.Result.Count == 0) return;
                foreach(WeatherInfo inf in tr.Result)
                    Forms.Weather.ShowWX(inf);
                Forms.Main.Invoke((MethodInvoker)delegate {
                    Forms.Weather.Show(Forms.Main);
                });
            });
            t.Start();
        }

        /// <summary>
        /// Weather can be requested only once both the departure and the arrival are set.
        /// </summary>
        private void EnableWeatherMenu()
        {
            mnuWeatherReport.Enabled = (Main.info.AirportD != null && Main.info.AirportA != null);
        }

        /// <summary>
        /// Writes a progress summary to the chat box using the same distance × 60 ÷ groundspeed
        /// minutes as the progress panel. It returns at zero groundspeed, so these divisions never
        /// divide by zero.
        /// </summary>
        private void CalcProgress()
        {
            if (Main.pos.Groundspeed == 0)
                return;
            
            ShowMessage(string.Format("Total Weight: {0} total, {1} fuel", Format.Weight(Main.pos.Weight, true), Format.Weight(Main.pos.Fuel, true)), MsgColors.TextColor, true);
            // The nearest airport here comes from the configuration's full list, with no runway
            // filtering.
            var toClosest = Main.config.GetClosestAiport(Main.pos);
            ushort diffD = Main.info.AirportD.DistanceTo(Main.pos), diffA = Main.info.AirportA.DistanceTo(Main.pos), diffC = toClosest.DistanceTo(Main.pos);
            int timeA = (diffA * 60) / Main.pos.Groundspeed;
            int timeC = (diffC * 60) / Main.pos.Groundspeed;
            ShowMessage(string.Format("Distance from {0}: {1}", Main.info.AirportD.Name, Format.Distance(diffD)), MsgColors.TextColor, true);
            ShowMessage(string.Format("Distance to {0}: {1} ({2} minutes)", Main.info.AirportA.Name, Format.Distance(diffA), timeA), MsgColors.TextColor, true);
            ShowMessage(string.Format("Distance to {0}: {1} ({2} minutes)", toClosest.Name, Format.Distance(diffC), timeC), MsgColors.TextColor, true);
            if (Main.info.AirportL != null)
            {
                ushort diffL = Main.info.AirportL.DistanceTo(Main.pos);
                int timeL = (diffL * 60) / Main.pos.Groundspeed;
                ShowMessage(string.Format("Distance to {0}: {1} ({2} minutes)", Main.info.AirportL.Name, Format.Distance(diffL), timeL), MsgColors.TextColor, true);
            }
            // Fuel endurance in minutes and the distance it covers at the current groundspeed.
            int tf = (int)((Main.pos.Fuel * 60) / Main.pos.FuelFlow);
            int df = (Main.pos.Groundspeed * tf) / 60;
            ShowMessage(string.Format("Distance to fuel exhaustion: {0} ({1} minutes)", Format.Distance(df), tf), MsgColors.TextColor, true);
        }
        #endregion

        #region Config Menu
        /// <summary>
        /// The configuration form is created on first use, then shown and brought to the front each
        /// time.
        /// </summary>
        private void mnuConfig_Click(object sender, EventArgs e)
        {
            if (Forms.Config == null)
                Forms.Config = new frmConfig();

            Forms.Config.Show();
            Forms.Config.BringToFront();
        }
        #endregion

        #region Save Output stream
        /// <summary>
        /// Opens a clicked link with the system's default handler and reports any failure in the
        /// chat box rather than throwing.
        /// </summary>
        private void rtfText_LinkClicked(object sender, LinkClickedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(e.LinkText);
            }
            catch(Exception ex)
            {
                ShowMessage(string.Format("Error opening Web Browser - {0}", ex.Message), MsgColors.ErrorColor, true);
            }
        }
        

        /// <summary>
        /// BackgroundWorker handler whose Argument must be a FlightSaveOptions. It waits up to 125
        /// ms for fdrLock, and if another save still holds the lock it returns without saving.
        /// </summary>
        private void doSaveFlight(object sender, DoWorkEventArgs e)
        {
            if (!System.Threading.Monitor.TryEnter(fdrLock, 125))
                return;

            try
            {
                FlightSaveOptions opts = (FlightSaveOptions)e.Argument;
                _updTimes.Update(UpdateEvent.FlightSave);
                // Flight data is persisted before the simulator is asked to save its own state.
                if (opts.SaveInSim)
                {
                    ShowDebugMessage("Generating XML flight data", true);
                    DataPersist.PersistFlightData(false, null);
                    Main.config.SimBridge.SaveFlight();
                }

                // Automatic saves are announced only when AutoSaveMessage is set, and otherwise
                // only as a debug message. Manual saves are always announced.
                if (opts.IsAuto)
                {
                    if (Main.config.AutoSaveMessage)
                        ShowMessage("Automatically Saved Flight", MsgColors.DebugTextColor, true);
                    else
                        ShowDebugMessage("Saved Flight Data", true);
                }
                else
                {
                    ShowMessage("Saved Flight", MsgColors.TextColor, true);
                }
            }
            finally
            {
                // Releasing the lock has its own try so that a failure there is logged instead of
                // being thrown out of the finally block.
                try
                {
                    System.Threading.Monitor.Exit(fdrLock);
                }
                catch (Exception ex)
                {
                    Main.LogError(new Error("Error releasing fdrUpdate Monitor", ex), true, false, false);
                }
            }
        }
        #endregion

        #region Save RTFBox Popup Menu Bits
        private void mnuRTFSelectAll_Click(object sender, System.EventArgs e)
        {
            rtfText.Focus();
            rtfText.SelectAll();
        }

        private void rtfText_SelectionChanged(object sender, System.EventArgs e)
        {
            mnuRTFCopy.Visible = (!string.IsNullOrEmpty(rtfText.SelectedText));
        }

        /// <summary>
        /// In debug mode the selection goes through a scratch RichTextBox and is copied as plain
        /// text, one line per entry, each followed by a newline. Otherwise the selection's RTF is
        /// copied.
        /// </summary>
        private void mnuRTFCopy_Click(object sender, System.EventArgs e)
        {
            if (Main.config.IsDebug)
            {
                // Remove debug stuff if necessary
                RichTextBox tmpRTF = new RichTextBox();
                tmpRTF.Rtf = rtfText.SelectedRtf;
                StringBuilder sb = new StringBuilder();
                foreach (string ln in tmpRTF.Lines)
                {
                    sb.Append(ln);
                    sb.Append(Environment.NewLine);
                }

                Clipboard.SetText(sb.ToString(), TextDataFormat.Text);
            }
            else
            {
                Clipboard.SetText(rtfText.SelectedRtf, TextDataFormat.Rtf);
            }
        }

        /// <summary>
        /// In debug mode the Messages text is copied as plain text. Otherwise the whole box is
        /// copied as RTF.
        /// </summary>
        private void mnuRTFCopyAll_Click(object sender, System.EventArgs e)
        {
            if (Main.config.IsDebug)
                Clipboard.SetText(Messages, TextDataFormat.Text);
            else
                Clipboard.SetText(rtfText.Rtf, TextDataFormat.Rtf);
        }

        private void mnuRTFClearAll_Click(object sender, System.EventArgs e)
        {
            rtfText.Select(0, 0);   // Mono's Clear fails (NullReferenceException) on a selection, e.g. after Select All
            rtfText.Clear();
        }
        #endregion

        #region Aircraft Detection
        /// <summary>
        /// Maps the simulator's aircraft to configured equipment. Some SDK values map to fixed
        /// equipment codes, and every other SDK is looked up by the aircraft's own code. Returns
        /// null when there is no aircraft info or no match is configured.
        /// </summary>
        private Aircraft DetectAircraft(AircraftInfo aInfo)
        {
            if (aInfo == null)
                return null;

            Aircraft ac;
            switch (aInfo.SDK)
            {
                case AircraftSDK.MD83:
                    ac = Main.config.GetEquipment("B763");
                    break;
                    
                case AircraftSDK.HS748:
                    ac = Main.config.GetEquipment("B744");
                    break;

                case AircraftSDK.Boeing747:
                    ac = Main.config.GetEquipment("B744");
                    if (ac == null)
                        ac = Main.config.GetEquipment("B744");
                    break;

                case AircraftSDK.B707:
                    ac = Main.config.GetEquipment("B712");
                    break;

                case AircraftSDK.Boeing777:
                    ac = Main.config.GetEquipment("B772");
                    break;

                case AircraftSDK.CRJ:
                    ac = Main.config.GetEquipment("MD11");
                    break;

                case AircraftSDK.Boeing757:
                    // The 757 variant is chosen by finding " 753 ", with the spaces, in the AIR
                    // path.
                    bool is753 = (aInfo.AIRPath.Contains(" 753 "));
                    ac = Main.config.GetEquipment(is753 ? "B753" : "B752");
                    break;

                default:
                    ac = Main.config.GetEquipment(aInfo.Code, true);
                    break;
            }

            if (ac != null)
                ShowDebugMessage(string.Format("Detected {0}, IATA code = {1}", ac.Name, aInfo.Code), true);

            return ac;
        }
        #endregion

        #region Miscellaneous screen items
        /// <summary>
        /// Auto-fills the equipment only when the combo is enabled, the flight is not in flight,
        /// nothing is chosen (index 0 or below), and the simulator is connected and ready. An
        /// unknown code is reported only to the Developer role or in debug mode.
        /// </summary>
        private void lblEQ_Click(object sender, EventArgs e)
        {
      	    if ((!cboEquipment.Enabled) || Main.info.InFlight || cboEquipment.SelectedIndex > 0) return;
            var br = Main.config.SimBridge;
            if (br == null || !br.Connected || !br.Ready)
                return;

            Aircraft ac = DetectAircraft(br.AircraftInformation);
            if (ac != null)
            {
                cboEquipment.SelectedItem = ac;
                txtEquipment.Text = ac.ICAO;
            }
            else
            {
                if (Main.config.Key.HasRole("Developer") || Main.config.IsDebug)
                    ShowMessage(string.Format("Unknown equipment code - {0}", br.AircraftInformation.Code), MsgColors.WarnColor, true);
            }
        }

        /// <summary>
        /// Throws and logs a test exception so the error submission path can be exercised from the
        /// menu.
        /// </summary>
        private void mnuErrorTest_Click(object sender, EventArgs e)
        {
            try
            {
                throw new Exception("Error Submission Test");
            }
            catch (Exception ex)
            {
                Main.LogError(new Error(ex), false, false, false);
            }
        }

        /// <summary>
        /// Upper-cases each key and accepts only letters, digits, backspace (8) and '-'. Any other
        /// key is rejected by marking it handled.
        /// </summary>
        private void txtCallsign_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.KeyChar = Char.ToUpper(e.KeyChar);
            e.Handled = !(char.IsLetterOrDigit(e.KeyChar) || e.KeyChar == 8 || e.KeyChar == '-');
        }

        /// <summary>
        /// After handling a change, this sets rdoIFR.Tag to INTERNAL, so the next call only clears
        /// the tag and returns. Calls are therefore handled alternately: one is handled and the one
        /// after it is skipped.
        /// </summary>
        private void IFRVFR_CheckedChanged(object sender, EventArgs e)
        {
            if (rdoIFR.Tag == INTERNAL)
            {
                rdoIFR.Tag = null;
                return;
            }

            ShowDebugMessage("IFRVFR_CheckedChanged", true);
            bool chkIFR = rdoIFR.Checked;
            // The landing alternate controls are visible only for IFR.
            Main.info.Type = (chkIFR ? FlightType.IFR : FlightType.VFR);
            lblAirportL.Visible = chkIFR;
            cboAirportL.Visible = chkIFR;
            txtAirportL.Visible = chkIFR;
            rdoIFR.Tag = INTERNAL;
        }

        /// <summary>
        /// Makes sure there is a position before refreshing the airport lists. It reads the
        /// position from a connected bridge, or connects once if the simulator is running, and
        /// gives up if there is still no position.
        /// </summary>
        private void lblAirportD_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            var br = Main.config.SimBridge;
            if (Main.pos == null) {
                if(br == null)
                    return;
                if(br.Connected) {
                    Main.pos = br.CurrentPosition;
                }
                else if(br.Running) {
                    br.Connect(null);
                    if(br.Connected) {
                        Main.pos = br.CurrentPosition;
                    }
                }
                if (Main.pos == null)
                    return;
            }

            UpdateAirportFilter();
        }

        /// <summary>
        /// Sorts the configured airports by distance from the current position and applies the
        /// runway filters from the configuration. The filled lists go into both the departure and
        /// arrival combos.
        /// </summary>
        public void UpdateAirportFilter(bool selectClosest = true) {
            var apts = Main.config.Airports;

            if(Main.pos != null) {
                apts.Sort(new GeoComparer(Main.pos));
            }
            // Without a position the list is not sorted, so "closest" is just the first configured
            // airport.
            Airport closest = apts[0];
           
            AirportFilter filter = new AirportFilter(null, 0,
                                                        Main.config.AirportMinRunwayFilter,
                                                        Main.config.AirportMaxRunwayFilter,
                                                        Main.config.AirportOnlyPavedRunways);

            var apts2 = filter.Filter(apts);

            // The current departure airport and the closest airport are kept even when the filters
            // drop them, with the closest one inserted first. A closest airport with too short a
            // runway therefore still heads the list.
            if (Main.info.AirportD != null && !apts2.Contains(Main.info.AirportD))
                apts2.Insert(0, Main.info.AirportD);
            if(!apts2.Contains(closest))
                apts2.Insert(0, closest);
            // Falls back to the first entry, which is the closest airport whenever it was
            // re-inserted. With selectClosest false, no departure airport is selected.
            Airport selAirportD = Main.info.AirportD ?? apts2[0];
            if (!selectClosest)
                selAirportD = null;

            Main.SetComboChoices(cboAirportD, apts2, selAirportD, "-");
            Main.SetComboChoices(cboAirportA, apts2, Main.info.AirportA, "-");
        }
        #endregion
    }
}
