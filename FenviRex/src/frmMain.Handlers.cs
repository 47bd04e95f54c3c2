/*
 * Handles the main window's events (buttons, menus, text boxes, timers and the tray icon) and runs
 * UpdateHandler, which compares each new PositionData sample with the previous one. Flight state
 * lives in the shared Main.info, Main.pos, Main.acInfo and Main.config objects. _updTimes records
 * when each periodic task last ran, so handlers can throttle themselves by elapsed time. fdrLock
 * serializes stopping a flight with the update loop, and ShowMessage moves text from any thread
 * onto the UI thread. Start-up runs from Load behind a splash form; a failed start sets
 * closeOnOpen, and Shown then closes the window once it exists.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace FenviRex
{
    public partial class frmMain : Form
    {
        #region UI EVENT HANDLERS
        /// <summary>
        /// Files the flight report. Any exception is logged rather than propagated, so a failed
        /// submission leaves the form running.
        /// </summary>
        private void cmdPIREP_Click(object sender, EventArgs e)
        {
            try
            {
                FilePIREP();
            }
            catch (Exception ex)
            {
                Main.LogError(new Error(ex));
            }
        }

        /// <summary>
        /// One button has three meanings, chosen by flight state: stop when in flight, restore a
        /// saved flight when the phase is Recover, otherwise start a new flight.
        /// SetButtonMenuStates sets the caption to match these same three cases.
        /// </summary>
        private void cmdStartStopFlight_Click(object sender, EventArgs e)
        {
            if (Main.info.InFlight)
            {
                // Waits at most 1.5 seconds for fdrLock. If the lock cannot be taken in that time,
                // the click is dropped without a message and the user must click again.
                if (!Monitor.TryEnter(fdrLock, 1500)) return;
                try
                {
                    // The argument passed is true when the simulator bridge is no longer
                    // connected.
                    StopFlight(!Main.config.SimBridge.Connected);
                }
                catch (Exception ex)
                {
                    Main.LogError(new Error(string.Format("Error stopping flight - {0}", ex.Message), ex), true, true);
                }
                finally
                {
                    // Released in finally, so a throwing StopFlight does not leave the lock held
                    // and block later clicks or the update loop.
                    Monitor.Exit(fdrLock);
                }
            }
            else if (Main.info.CurrentPhase == FlightPhase.Recover)
            {
                // The ID is read once, so the same value is used for the restore and for the error
                // message.
                string recoveryId = DataPersist.SavedFlightID;
                try
                {
                    SavedFlight dat = DataPersist.RestoreFlightData(recoveryId);
                    // Buttons and the phase label are refreshed only when RestoreFlight reports
                    // success; on false the UI keeps its Recover state.
                    if (RestoreFlight(dat, recoveryId))
                    {
                        SetButtonMenuStates();
                        FlightPhaseName = Main.info.PhaseName;
                    }
                }
                catch (Exception ex)
                {
                    Main.LogError(new Error(string.Format("Cannot restore Flight {0}", recoveryId), ex));
                }
            }
            else
            {
                StartFlight();
            }
        }

        private void frmMain_Load(object sender, EventArgs e)
        {
            Forms.Main = this;                                      // lets us access controls

            // The splash is shown owned by this form while start-up runs; the finally block below
            // closes it however start-up ends.
            Forms.Splash = new frmSplash();
            Forms.Splash.Show(this);

            try
            {
                // Each failure type gets its own response. A downloaded update launches its
                // installer; a missing client key or a StartupException closes the app. Any other
                // error is logged, and the form stays open.
                ApplicationStartup();
            }
            catch (UpdateDownloadedException ex)
            {
                // Runs the installer named in the exception, passing whether the current user is a
                // Windows administrator.
                Process p = Process.Start(ex.Installer, string.Format("/admin={0}", Main.config.IsWindowsAdmin));

                // HasExited is checked right after the start, so only an installer that quits at
                // once is reported as an error; one still running is left alone while the app
                // closes.
                if (p.HasExited) MessageBox.Show("The incremental installer encountered an error.",
                        "Installer Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                // The close itself happens in frmMain_Shown, once the window has been shown.
                closeOnOpen = true;
            }
            catch (InvalidDataException)
            {
                MessageBox.Show("fenviRex cannot operate without a valid client key.",
                    "No Client Key", MessageBoxButtons.OK, MessageBoxIcon.Error);
                closeOnOpen = true;
            }
            catch (StartupException ex)
            {
                // An empty message suppresses the dialog, so a StartupException with no text
                // closes the app without a message.
                if (!string.IsNullOrEmpty(ex.Message)) MessageBox.Show(String.Format(
                    "FenviRex has encountered a fatal error and cannot start:\n\n{0}", ex.Message),
                    "Fatal Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                closeOnOpen = true;
            }
            catch (Exception ex)
            {
                // Stack traces are shown only when a client key is loaded and carries the
                // Developer role; with a null key they are hidden.
                bool showStack = Main.config.Key != null && Main.config.Key.HasRole("Developer");
                Main.LogError(new Error(ex), true, showStack);
            }
            finally
            {
                // CanClose is set before Close so the splash is allowed to close now.
                Forms.Splash.CanClose = true;
                Forms.Splash.Close();
            }

            // Only a successful start brings the main window in front of other windows.
            if (!closeOnOpen) BringToFront();
        }

        private void frmMain_Shown(object sender, EventArgs e)
        {
            // Shown runs after Load; the close requested by a failed start is carried out here.
            if (closeOnOpen) {
                Close();
                return;
            }
        }

        /// <summary>
        /// Asks before exiting when a finished flight has no filed PIREP. Otherwise an active
        /// flight must stop first, and the close is cancelled when StopFlight(false) returns false.
        /// </summary>
        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (Main.info.FlightComplete && !Main.info.PIREPFiled)
            {
                e.Cancel = MessageBox.Show("You have not recorded your Flight. Are you sure you want to exit?", "Confirm Exit",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No;
            }
            else
            {
                // Short-circuit evaluation means StopFlight is called only while in flight;
                // closing with no flight never touches it.
                e.Cancel = Main.info.InFlight && !Forms.Main.StopFlight(false);
            }
        }

        private void frmMain_Resize(object sender, EventArgs e)
        {
            bool notMinimized = WindowState != FormWindowState.Minimized;
            // The window stays in the taskbar unless HideWhenMinimized is set and the window is
            // minimized; in that case it is hidden and only the tray icon shows. Not through
            // ShowInTaskbar: its change remakes the window, under Mono restored and with Load (the
            // whole start-up) run again. Mono also repeats Resize: act on the change of state only.
            if (Main.config.HideWhenMinimized && !notMinimized && !notifyIcon1.Visible)
            {
                notifyIcon1.Visible = true;
                // The balloon is given a 2250 ms timeout and points the user to the tray icon,
                // since the window is about to be hidden.
                notifyIcon1.ShowBalloonTip(2250);
                Hide();
            }
            else if (notMinimized) notifyIcon1.Visible = false;
        }

        /// <summary>
        /// Brings the window back from the tray or from the minimized state; the tray menu's
        /// Restore item routes here as well.
        /// </summary>
        private void notifyIcon1_DoubleClick(object sender, EventArgs e)
        {
            WindowState = FormWindowState.Normal;   // restore to normal state
            Activate();                             // steals focus
            Show();                                 // necessary if hidden by 'x'
            BringToFront();                         // necessary if user clicked taskbar or menu item
        }

        /// <summary>
        /// Saves the window position and settings first, then disconnects the bridge and writes
        /// usage statistics to the log. The log is disposed last because every step before it
        /// writes to it.
        /// </summary>
        private void frmMain_FormClosed(object sender, FormClosedEventArgs e)
        {
            Forms.Position.Save(this);
            Main.config.Save();
            var bridge = Main.config.SimBridge;

            if (bridge != null)
            {
                bridge.Disconnect();
                var stats = bridge.Statistics;
                // TotalReads > 0 keeps the average from dividing by zero. Example: a TotalTime of
                // 50000 over 2000 reads logs an average of 25ms.
                if (stats.TotalReads > 0) _log.Log(
                    $"{bridge.Name} staticstics: {stats.TotalReads} reads, average time {(int)(stats.TotalTime / stats.TotalReads)}ms");
            }

            // _logSources holds the per-source message counts tallied by LogEntry.
            foreach (string s in _logSources.Keys) _log.Log($"{s} : {_logSources[s]} messages");
            foreach (var name in TaskTimer.TimerIDs)
            {
                var tt = TaskTimer.Register(name);
                // Timers that never recorded a run are skipped, so the log lists only timers that
                // were used.
                if (tt.Count > 0)
                {
                    double avg = tt.Average / 10000.0;      // 10,000 Ticks in a Millisecond
                    // Example: a Maximum of 25000 ticks prints as 2.500ms with the ##0.000 format.
                    double max = tt.Maximum * 1.0 / 10000.0;
                    double min = tt.Minimum * 1.0 / 10000.0;
                    _log.Log($"{name} Count={tt.Count}, Avg={avg.ToString("##0.000")}ms, Min/Max={min.ToString("##0.000")}/{max.ToString("##0.000")}");
                }
            }

            // Logging and disposal are wrapped so an error while closing the log cannot escape
            // from FormClosed.
            try {
                _log.Log("frmMain Closed");
                _log.Dispose();
            } catch (Exception) { }
        }

        private void mnuFailuresEnabled_Click(object sender, EventArgs e)
        {
            // UpdateSettingsMenu runs after each toggle so the menu reflects the new value.
            Main.config.FailuresEnabled = !Main.config.FailuresEnabled;
            UpdateSettingsMenu();
        }

        private void mnuFailuresSilent_Click(object sender, EventArgs e)
        {
            Main.config.FailuresSilent = !Main.config.FailuresSilent;
            UpdateSettingsMenu();
        }

        private void mnuFlightExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void mnuOpenFlightPlan_Click(object sender, EventArgs e)
        {
            // A null result ends the handler with the flight info untouched.
            FlightPlan fp = FlightPlanUtils.Open();
            if (fp == null) return;

            // A change is flagged only against airports already set. If either current airport is
            // null, no warning is shown and the plan simply replaces them.
            bool changed = Main.info.AirportD != null && !Main.info.AirportD.Equals(fp.AirportD);
            changed |= Main.info.AirportA != null && !Main.info.AirportA.Equals(fp.AirportA);
            if (changed && Main.info.AirportD != null && Main.info.AirportA != null)
            {
                // The default button is No, so pressing Enter keeps the current airports.
                DialogResult r = MessageBox.Show(
                    "You have selected a flight from " + Main.info.AirportD.Name + " to " + Main.info.AirportA.Name +
                    ", but your selected flight plan is from " + fp.AirportD.Name + " to " + fp.AirportA.Name + ".\n\n" +
                    "Do you still want to load this Flight Plan?", "Airports Changed",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
                if (r == DialogResult.No) return;
            }

            Main.info.AirportD = fp.AirportD;
            Main.info.AirportA = fp.AirportA;
            // The alternate and the remarks are kept when the plan has none. Departure, arrival,
            // altitude, route and waypoints are always replaced.
            if (fp.AirportL != null)
            {
                Main.info.AirportL = fp.AirportL;
            }
            Main.info.CruiseAltitude = fp.CruiseAltitude;
            Main.info.Route = fp.Route;
            // Waypoints are cleared before the plan's are added, so loading a second plan does not
            // append to the first.
            Main.info.ClearWaypoints();
            foreach (NavigationAid n in fp.Waypoints) Main.info.AddWaypoint(n);
            if (!string.IsNullOrEmpty(fp.Remarks)) Main.info.Remarks = fp.Remarks;

            UpdateFlightInfo();
        }

        private void mnuSaveFlightPlan_Click(object sender, EventArgs e)
        {
            FlightPlanUtils.Save();
        }

        private void mnuSysTrayRestore_Click(object sender, EventArgs e)
        {
            notifyIcon1_DoubleClick(sender, e);     // the window is hidden in the tray
        }

        private void tmrFailures_Tick(object sender, EventArgs e)
        {
            // Failures fire only with live position data, only when not paused or slewing, and
            // only in the Enroute phase.
            if (Main.pos == null) return;
            if (Main.pos.Paused || Main.pos.Slewing) return;

            // Generate a random failure under defined conditions
            if (Main.info.CurrentPhase != FlightPhase.Enroute) return;

            if (fCfg == null) fCfg = Main.config.FailureConfig.Copy(); // fired failures are disabled in this flight's copy, not in the settings
            // Once MaxFailures failures have fired, the timer turns itself off, unless a forced
            // failure is pending.
            if (failureCount == fCfg.MaxFailures && !Main.config.FailureConfig.Force)
            {
                tmrFailures.Enabled = false;
                return;
            }   // Disable timer, not needed

            IList<string> failures;
            // The Random lives in the timer's Tag, so it must be placed there before the timer is
            // enabled.
            Random rnd = tmrFailures.Tag as Random;

            // A forced failure picks equipment or instrument at even odds and does not count
            // toward MaxFailures. Otherwise IsEquipmentFailure and IsInstrumentFailure decide, and
            // failureCount rises before the list is checked for names.
            if (Main.config.FailureConfig.Force)
            {
                int choice = rnd.Next(2);
                if (choice == 0) failures = fCfg.EquipmentFailureNames;
                else failures = fCfg.InstrumentFailureNames;
            }
            else if (fCfg.IsEquipmentFailure)
            {
                failureCount++;
                failures = fCfg.EquipmentFailureNames;
            }
            else if (fCfg.IsInstrumentFailure)
            {
                failureCount++;
                failures = fCfg.InstrumentFailureNames;
            }
            else
            {
                return;
            }
            // An empty name list ends the tick without a failure.
            if (failures.Count == 0) return;

            // Next(n) returns 0 to n-1; with 3 names the index is 0, 1 or 2.
            int selectedFail = rnd.Next(failures.Count);

            ShowDebugMessage(string.Format("Generating {0} failure", failures[selectedFail]));
            Main.config.SimBridge.Failure(failures[selectedFail]);
            // Force is cleared in the live settings, so each request produces a single forced
            // failure. The chosen name is disabled only in this flight's copy.
            Main.config.FailureConfig.Force = false;
            fCfg.DisableFailure(failures[selectedFail]);
        }

        private void tmrFlightTime_Tick(object sender, EventArgs e)
        {
            if (Main.pos == null) return;

            // Measures the real time since the previous tick. With no earlier record the value is
            // long.MaxValue, and the timer's own interval is used instead.
            long interval = _updTimes.GetIntervalMillis(UpdateEvent.FlightTime);
            if (interval == long.MaxValue) interval = tmrFlightTime.Interval;
            // Records this tick before the work, so the next tick measures from here.
            _updTimes.Update(UpdateEvent.FlightTime);

            // Update Flight Time, but only if not paused
            if (!Main.pos.Paused && !Main.pos.Slewing)
            {
                // Flight time advances by the elapsed interval scaled by the sim rate. While
                // paused or slewing, the else branch passes a rate of 0.
                TimeSpan dt = Main.info.UpdateFlightTime(Main.pos.SimRate, (ushort)interval);
                sbMain.Items[(int)StatusSegments.FlightTime].Text = string.Format("Flight Time: {0}", dt);

                // NoAcceleration caps the allowed rate at 1. CheckSimRate gets the configured
                // minimum and this maximum on every running tick.
                int maxRate = Main.config.NoAcceleration ? 1 : Main.config.MaxTimeAcceleration;
                Main.config.SimBridge.CheckSimRate(Main.config.MinTimeAcceleation, maxRate);

                // When a pause timer is set, the simulator is paused once its condition is met.
                // With no timer, the switch on null matches no case and pause stays false.
                PauseTimer timer = Main.info.PauseTimer;
                bool pause = false;

                switch (timer?.Type)
                {
                    case PauseAt.DistanceToDestination:
                        uint distance = Main.pos.DistanceTo(Main.info.AirportA);
                        // Here Data holds a distance, compared with the value DistanceTo returns.
                        pause = distance < (uint)timer.Data;
                        if (pause)
                            ShowMessage(string.Format("Pausing simulator, {0} from Airport",
                                Format.Distance(distance)), MsgColors.WarnColor);
                        break;

                    case PauseAt.TimeToDestination:
                        // Skipped when groundspeed is zero or negative, which would divide by zero
                        // or give a negative time.
                        if (Main.pos.Groundspeed <= 0) break;
                        // Distance divided by speed gives hours, and multiplying by 3600 gives
                        // seconds. Example: 120 away at a groundspeed of 240 gives 1800 s, shown
                        // as 00:30.
                        int timeToDest = Main.pos.DistanceTo(Main.info.AirportA) * 3600 / Main.pos.Groundspeed;
                        TimeSpan remaining = new TimeSpan(0, 0, timeToDest);
                        // Here Data is a TimeSpan; the pause triggers once the remaining time is
                        // at or below it.
                        pause = remaining <= (TimeSpan)timer.Data;
                        if (pause)
                            ShowMessage(string.Format("Pausing simulator, {0} from Airport",
                                remaining.ToString(@"hh\:mm")), MsgColors.WarnColor);
                        break;

                    case PauseAt.Time:
                        DateTime simTime = Main.pos.SimTime;
                        // Here Data is a DateTime, compared with simulator time rather than the PC
                        // clock.
                        pause = simTime >= (DateTime)timer.Data;
                        if (pause)
                            ShowMessage(string.Format("Pausing simulator, time is {0}", simTime),
                                MsgColors.WarnColor);
                        break;
                }

                if (pause)
                {
                    // The timer is cleared after pausing, so it fires once and does not pause the
                    // simulator again after the user resumes.
                    Main.config.SimBridge.Paused = true;
                    Main.info.PauseTimer = null;
                }
            }
            else Main.info.UpdateFlightTime(0, (ushort)interval);
        }

        /// <summary>
        /// Looks up the typed text when focus leaves the field. Unknown text is wiped. A different
        /// airport is stored and the box is rewritten in its directory form; re-entering the
        /// current airport changes nothing.
        /// </summary>
        private void txtAirportA_Leave(object sender, EventArgs e)
        {
            Airport apt = Main.config.GetAirport(txtAirportA.Text);
            if (apt == null) {
                txtAirportA.Text = string.Empty;
                return;
            }

            if (apt != Main.info.AirportA)
            {
                txtAirportA.Text = Format.Code(apt);          // Airport Directory proper name
                Main.info.AirportA = apt;
                UpdateFlightInfo();
            }
        }

        /// <summary>
        /// Same steps as the arrival field, applied to the departure airport.
        /// </summary>
        private void txtAirportD_Leave(object sender, EventArgs e)
        {
            Airport apt = Main.config.GetAirport(txtAirportD.Text);
            if (apt == null) {
                txtAirportD.Text = string.Empty;
                return;
            }

            if (apt != Main.info.AirportD)
            {
                txtAirportD.Text = Format.Code(apt);          // Airport Directory proper name
                Main.info.AirportD = apt;
                UpdateFlightInfo();
            }
        }

        /// <summary>
        /// Unlike the other airport fields, a new alternate is also inserted into cboAirportL when
        /// missing, and unknown text is cleared without touching the stored alternate.
        /// </summary>
        private void txtAirportL_Leave(object sender, EventArgs e)
        {
            Airport apt = Main.config.GetAirport(txtAirportL.Text);

            if (apt != null && apt != Main.info.AirportL) {
                if (!cboAirportL.Items.Contains(apt)) {         // add the Airport to the Combo
                    cboAirportL.BeginUpdate();                  // suspends repaints
                    // Inserts at index 1, keeping the first entry first; this needs at least one
                    // item already in the combo.
                    cboAirportL.Items.Insert(1, apt);
                    cboAirportL.EndUpdate();                    // restore repaints
                }

                Main.info.AirportL = apt;
                txtAirportL.Text = Format.Code(apt);            // Airport Directory proper name
                UpdateFlightInfo();
            }
            else if (apt == null) {
                txtAirportL.Text = string.Empty;
            }
        }

        private void txtCmd_KeyDown(object sender, KeyEventArgs e)
        {
            // Shift+Up steps back through command history and stops at the oldest entry, with the
            // caret left at the end of the recalled text.
            if (e.Shift && e.KeyCode == Keys.Up)
            {
                e.Handled = true;
                if (_history.AtStart) return;
                _history.Index--;
                txtCmd.Text = _history.Current;
                txtCmd.SelectionStart = txtCmd.Text.Length;
                txtCmd.SelectionLength = 0;
            }
            else if (e.Shift && e.KeyCode == Keys.Down)
            {
                e.Handled = true;
                // Past the newest entry the box is cleared instead of moving the index, leaving an
                // empty line to type in.
                if (_history.AtEnd)
                {
                    txtCmd.Text = string.Empty;
                    return;
                }
                _history.Index++;
                txtCmd.Text = _history.Current;
                txtCmd.SelectionStart = txtCmd.Text.Length;
                txtCmd.SelectionLength = 0;
            }
        }

        private void txtCmd_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only Enter is acted on; other keys reach the box unchanged.
            if (e.KeyChar != '\r') return;

            e.Handled = true;                       // Trap the carriage return
            // Empty input is neither stored nor run. Non-empty text goes into history before
            // ProcessUserInput, and the box is cleared afterwards.
            if (!string.IsNullOrEmpty(txtCmd.Text))
            {
                _history.Add(txtCmd.Text);
                ProcessUserInput(txtCmd.Text);
                txtCmd.Text = string.Empty;
            }
        }

        private void txtCruiseAlt_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Uppercases first, so typed 'fl' is accepted as 'FL'. Digits, F, L and Backspace (8)
            // pass; every other key is dropped.
            e.KeyChar = Char.ToUpper(e.KeyChar);
            e.Handled = ("0123456789FL".IndexOf(e.KeyChar) == -1) && (e.KeyChar != 8);
        }

        private void txtCruiseAlt_TextChanged(object sender, EventArgs e)
        {
            // Text that converts to a nonzero altitude is stored. If the result is zero and the
            // text is longer than 3 characters, the box reverts to the last stored altitude;
            // shorter text is left for the user to finish.
            uint val = UnitConvert.Altitude(txtCruiseAlt.Text);
            if (val != 0u)
                Main.info.CruiseAltitude = txtCruiseAlt.Text;
            else if (txtCruiseAlt.Text.Length > 3)
                txtCruiseAlt.Text = Main.info.CruiseAltitude;
        }

        private void txtRemarks_TextChanged(object sender, EventArgs e)
        {
            // ']]>' is the sequence that closes an XML CDATA section; each one is replaced here,
            // as it also is in the route.
            Main.info.Remarks = txtRemarks.Text.Replace("]]>", "?");
        }

        private void txtCallsign_TextChanged(object sender, EventArgs e)
        {
            Main.info.Callsign = txtCallsign.Text;
        }

        private void txtRoute_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Detect invalid chars
            char key = e.KeyChar;
            // Allows letters, digits, space, '$' and control characters below 27, such as
            // Backspace (8) and Enter (13); any other key is swallowed.
            e.Handled = !(Char.IsLetter(key) || Char.IsDigit(key) || key == ' ' || key < 27 || key == '$');
        }

        private void txtRoute_Leave(object sender, EventArgs e)
        {
            // Route text is stored when focus leaves, with ']]>' turned into a space.
            // Main.info.Route is assigned only when the text differs.
            string route = txtRoute.Text.Replace("]]>", " ");
            if (Main.info.Route != route) Main.info.Route = route;
        }
        #endregion

        #region MENU EVENT HANDLERS
        private void mnuHelpAbout_Click(object sender, EventArgs e)
        {
            // One About form is created and then reused; later clicks bring it to the front.
            if (Forms.About == null) Forms.About = new frmAbout();
            Forms.About.Show();
            Forms.About.BringToFront();
        }
        #endregion

        #region UpdateHandler --- the heart of fdr!!!
        /// <summary>
        /// Compares the GSX ground-operation flags of two samples. Each flag that flipped posts a
        /// started or complete message and sets the phase label. When an operation ends, the label
        /// falls back to the current phase name.
        /// </summary>
        private void UpdateGroundOps(PositionData pd, PositionData lastPos)
        {
            const string gsxLoad = "GSX {1} loading {0}", gsxUnload = "GSX {1} unloading {0}";
            const GroundStatus c = GroundStatus.Cater, f = GroundStatus.Refuel,
                d = GroundStatus.Deice, baggage = GroundStatus.Baggage;
            // The combined masks bb and db are what HasGroundOperation tests when choosing the
            // label. Boarding and baggage changes are therefore judged against both flags
            // together, as are deboarding and unloading.
            const GroundStatus bb = GroundStatus.Boarding | GroundStatus.Baggage;
            const GroundStatus db = GroundStatus.DeBoarding | GroundStatus.DeBaggage;

            if (pd.HasGroundOperation(c) != lastPos.HasGroundOperation(c))
            {
                ShowMessage(string.Format("GSX Catering {0}", pd.HasGroundOperation(c) ? "started" : "complete"), MsgColors.TextColor);
                FlightPhaseName = pd.HasGroundOperation(c) ? "Catering" : Main.info.PhaseName;
            }
            if (pd.HasGroundOperation(f) != lastPos.HasGroundOperation(f))
            {
                ShowMessage(string.Format("GSX Refueling {0}", pd.HasGroundOperation(f) ? "started" : "complete"), MsgColors.TextColor);
                FlightPhaseName = pd.HasGroundOperation(f) ? "Fueling" : Main.info.PhaseName;
            }
            if (pd.HasGroundOperation(d) != lastPos.HasGroundOperation(d))
            {
                ShowMessage(string.Format("GSX Deicing {0}", pd.HasGroundOperation(d) ? "started" : "complete"), MsgColors.TextColor);
                FlightPhaseName = pd.HasGroundOperation(d) ? "Deicing" : Main.info.PhaseName;
            }
            if (pd.HasGroundOperation(GroundStatus.Boarding) != lastPos.HasGroundOperation(GroundStatus.Boarding))
            {
                ShowMessage(string.Format("GSX Passenger boarding {0}", pd.HasGroundOperation(GroundStatus.Boarding) ?
                    "started" : "complete"), MsgColors.TextColor);
                FlightPhaseName = pd.HasGroundOperation(bb) ? "Boarding" : Main.info.PhaseName;
            }
            if (pd.HasGroundOperation(GroundStatus.DeBoarding) != lastPos.HasGroundOperation(GroundStatus.DeBoarding))
            {
                ShowMessage(string.Format("GSX Passenger deboarding {0}", pd.HasGroundOperation(GroundStatus.DeBoarding) ?
                    "started" : "complete"), MsgColors.TextColor);
                FlightPhaseName = pd.HasGroundOperation(db)
                    ? "Deboarding" : Main.info.PhaseName;
            }
            // Baggage uses the gsxLoad format: {0} receives started or complete and {1} receives
            // 'Baggage', giving 'GSX Baggage loading started'.
            if (pd.HasGroundOperation(baggage) != lastPos.HasGroundOperation(GroundStatus.Baggage))
            {
                ShowMessage(string.Format(gsxLoad, pd.HasGroundOperation(baggage) ?
                    "started" : "complete", "Baggage"), MsgColors.TextColor);
                FlightPhaseName = pd.HasGroundOperation(bb) ? "Boarding" : Main.info.PhaseName;
            }
            if (pd.HasGroundOperation(GroundStatus.DeBaggage) != lastPos.HasGroundOperation(GroundStatus.DeBaggage))
            {
                ShowMessage(string.Format(gsxUnload, pd.HasGroundOperation(GroundStatus.DeBaggage) ?
                    "started" : "complete", "Baggage"), MsgColors.TextColor);
                FlightPhaseName = pd.HasGroundOperation(db) ? "Deboarding" : Main.info.PhaseName;
            }
        }

        /// <summary>
        /// Takes the previous and new position samples and runs every per-sample task in order.
        /// Each task is throttled by its own _updTimes entry, and any error is logged rather than
        /// thrown.
        /// </summary>
        private void UpdateHandler(in PositionData lastPos, in PositionData currentPos)
        {
            try
            {
                // A null sample ends the flight at once.
                if (currentPos == null)
                {
                    StopFlight(true);
                    return;
                }

                // Equal timestamps mean nothing new arrived, so the sample is reported and
                // ignored. With no previous sample the comparison is false, so the first sample is
                // processed.
                if (currentPos.TimeStamp == lastPos?.TimeStamp)
                {
                    ShowMessage("Update Handler received stale PositionData", MsgColors.WarnColor);
                    return;
                }

                var bridge = Main.config.SimBridge;
                bool phaseChange = false;

                // Re-load AircraftInfo if the simulator's copy is newer
                int sinceAcUpdate = _updTimes.GetInterval(UpdateEvent.AircraftInfo);

                // Swaps in the bridge's aircraft info when its Created stamp is newer. If either
                // side is null, the lifted comparison is false and no reload happens.
                var bridgeAI = bridge.AircraftInformation;
                if (bridgeAI?.Created > Main.acInfo?.Created)
                {
                    ShowDebugMessage("Reloading Aircraft Information");
                    Main.acInfo = bridgeAI;
                    _updTimes.Update(UpdateEvent.AircraftInfo);
                }

                // Stamps the sample with the phase as it stood before PhaseChange examines it.
                currentPos.Phase = Main.info.CurrentPhase;

                // pauseStatus remembers the previous state, so the label and PauseStatusChanged
                // change only on transitions. For the label, Replay takes priority over Pause, and
                // Pause over Slew.
                bool pauseStat = currentPos.Paused || currentPos.Slewing;
                if (pauseStat && !pauseStatus)
                {
                    // change to paused
                    pauseStatus = true;
                    _updTimes.Update(UpdateEvent.PauseStatusChanged);

                    if (currentPos.Replay) FlightPhaseName = "Replay";
                    else if (currentPos.Paused) FlightPhaseName = "Pause";
                    else if (currentPos.Slewing) FlightPhaseName = "Slew";
                }
                else if (!pauseStat && pauseStatus)
                {
                    // change to not paused
                    FlightPhaseName = Main.info.PhaseName;
                    pauseStatus = false;
                    _updTimes.Update(UpdateEvent.PauseStatusChanged);
                }

                // Phase transitions are evaluated only while running, so a pause or slew cannot
                // advance the flight.
                if (!pauseStat)
                {
                    phaseChange = PhaseChange.PhaseChanged(currentPos);
                    if (phaseChange)
                    {
                        FlightPhaseName = Main.info.PhaseName;
                        ShowDebugMessage(string.Format("Phase changed to {0}", Main.info.PhaseName));
                    }
                }

                // GSX reports are handled only on the ground, only when the aircraft advertises
                // GsxReports, and only when the flags differ from the last sample.
                bool groundOps = currentPos.OnGround && Main.acInfo?.HasCapability(SimCapabilities.GsxReports) == true;
                if (groundOps && lastPos != null && currentPos.GroundOperations != lastPos.GroundOperations) {
                    UpdateGroundOps(currentPos, lastPos);
                }

                // Crash detection
                if (currentPos.Crash)
                {
                    // pauseStatus is set by this branch, so a crash seen on later samples returns
                    // here and the stop runs once.
                    if (pauseStatus) return;
                    // Distance from the departure airport decides the outcome: under 15 the phase
                    // is set to Complete before stopping. Example: a crash 8 away completes the
                    // flight; one 40 away does not.
                    ushort dist = Main.info.AirportD.DistanceTo(currentPos);
                    ShowMessage(string.Format("Aircraft Crash detected - {0} away", Format.Distance(dist)), MsgColors.ErrorColor);
                    bridge.Paused = true;
                    pauseStatus = true;
                    if (dist < 15) Main.info.CurrentPhase = FlightPhase.Complete;
                    StopFlight(false);
                    return;
                }

                bool isRecovering = Main.info.CurrentPhase == FlightPhase.Recover;

                // Positions are recorded every PositionInterval seconds and none are recorded
                // while recovering. The report time updates even while paused, but only running
                // samples enter the position cache.
                int sinceLastPosition = _updTimes.GetInterval(UpdateEvent.LoggedPosition);
                long sinceLastLogged = _updTimes.GetIntervalMillis(UpdateEvent.Position);
                if (sinceLastPosition >= Main.config.PositionInterval && !isRecovering)
                {
                    _updTimes.Update(UpdateEvent.Position);
                    _updTimes.Update(UpdateEvent.LoggedPosition);
                    ShowDebugMessage($"{Main.config.PositionInterval}, updateTime={sinceLastPosition}");
                    sbMain.Items[(int)StatusSegments.Position].Text = string.Format("Last position report: {0}", DateTime.Now.ToString("HH:mm:ss"));
                    if (!pauseStat)
                    {
                        Main.positions.AddPosition(currentPos);
                        sbMain.Items[(int)StatusSegments.Status].Text = string.Format("Status: Recording ({0} Positions)", Main.positions.Size);
                        ShowDebugMessage($"Position cache = {Main.positions.Size}");
                    }
                }

                int sinceFileSave = _updTimes.GetInterval(UpdateEvent.FlightSave);
                if (!pauseStat && !Main.config.DisableAutoSave)
                {
                    // With no aircraft info the SDK value 0 is used. The save interval is the base
                    // interval times the SDK ratio; for example, 300 with a ratio of 2 saves every
                    // 600.
                    AircraftSDK aiSdk = Main.acInfo?.SDK ?? 0;
                    int interval = Main.config.AutoSaveInterval *
                        Main.config.GetAutoSaveRatio(aiSdk);

                    // A save still running in saveWorker is never overlapped.
                    if (sinceFileSave >= interval && !saveWorker.IsBusy)
                    {
                        FlightPhase phase = Main.info.CurrentPhase;
                        bool turbo = Main.config.Updates.HiDefPositionUpdate == PositionUpdateInterval;

                        // The save is skipped when turbo is on, after landing, or in taxi or
                        // takeoff below 15 frames per second. turbo is true when
                        // HiDefPositionUpdate equals PositionUpdateInterval. The save time is
                        // still reset, so the next attempt waits a full interval.
                        bool notNeeded = phase == FlightPhase.Landed || phase == FlightPhase.Landed;
                        notNeeded |= currentPos.FrameRate < 15 && (phase == FlightPhase.Taxiing || phase == FlightPhase.Takeoff);

                        if (turbo || notNeeded)
                        {
                            _updTimes.Update(UpdateEvent.FlightSave);
                            ShowDebugMessage("Skipping Flight Save, Turbo Mode/Rollout Detected");
                        }
                        else if (isRecovering)
                        {
                            _updTimes.Update(UpdateEvent.FlightSave);
                            ShowDebugMessage("Skipping Flight Save, Simulator error Detected");
                        }
                        else
                        {
                            //  Order is important, leave Save last; it could be slow
                            SaveFlight(new FlightSaveOptions { IsAuto = true, SaveInSim = true });
                        }
                    }
                }
                else if (Main.config.DisableAutoSave && currentPos.FreeVAS < 163840 && currentPos.FreeVAS > 0
                         && !Main.info.FlightComplete && sinceFileSave > 600 && !saveWorker.IsBusy)
                {
                    // Emergency Auto Save when DisableAutoSave is enabled
                    ShowMessage($"Simulator free memory = {currentPos.FreeVAS / 1024}K, saving fight", MsgColors.WarnColor);
                    // This branch runs only with auto-save disabled. It forces a save when free
                    // VAS is positive but under 163840, the flight is unfinished, and more than
                    // 600 have passed since the last save.
                    _updTimes.Update(UpdateEvent.FlightSave);
                    SaveFlight(new FlightSaveOptions { IsAuto = true, SaveInSim = true });
                }

                int sinceFlightUpdate = _updTimes.GetInterval(UpdateEvent.FlightProgress);
                // Flight progress is refreshed while running, once more than 5 seconds have passed
                // since the last refresh.
                if (!pauseStat && sinceFlightUpdate > 5)
                {
                    _updTimes.Update(UpdateEvent.FlightProgress);
                    UpdateFlightProgress();
                    ShowDebugMessage("Updated Flight Progress");
                }

                int sinceMapUpdate = _updTimes.GetInterval(UpdateEvent.MapUpdate);
                // Map updates go out more than 15 seconds apart, and only while the network status
                // is not NoConnection.
                if (!pauseStat && sinceMapUpdate > 15 && Main.config.NetworkValidated != NetworkStatus.NoConnection) {
                    _updTimes.Update(UpdateEvent.MapUpdate);

                    // The XML is built here before the task starts, so the background send carries
                    // an already finished string.
                    string xml = DataPersist.PersistFlightData(false, Main.pos);
                    var t = new Task<bool>(new Func<bool>(delegate {
                        return RequestSender.SendPositionUpdate(xml, DataPersist.SavedFlightID);
                    }));
                    // The continuation reports only successful sends; nothing is shown when the
                    // send returns false.
                    t.ContinueWith(delegate(Task<bool> tr) {
                        if (tr.Result) ShowDebugMessage("Sent map update to fenviRex");
                    });
                    // The task is started after its continuation is attached, so the send runs off
                    // this thread.
                    t.Start();
                }

                // Recalculated on every sample from engine type and position, and written to
                // config only when it changes. Main.acInfo is used directly, so aircraft info must
                // already be loaded.
                uint positionUpdateInterval = PositionUpdate.UpdatePositionInterval(Main.acInfo.EngineType, Main.pos);
                if (Main.config.PositionInterval != positionUpdateInterval) {
                    Main.config.PositionInterval = positionUpdateInterval;
                    ShowDebugMessage($"Position interval set to {positionUpdateInterval}s");
                }
            }
            catch (Exception ex)
            {
                Main.LogError(new Error(ex), true, true);
            }
        }
        #endregion

        #region FlightStartCheck
        /// <summary>
        /// Runs before a flight starts. It backs off while the simulator is down and connects once
        /// it is up. It then watches for taxi or pushback with no started flight, setting the
        /// parking brake on at most three ticks.
        /// </summary>
        private void tmrStartCheck_Tick(object sender, EventArgs e)
        {
            Bridge bridge = Main.config.SimBridge;
            if (bridge == null) return;

            if (!bridge.Running)
            {
                ShowDebugMessage(string.Format("{0} not running", bridge.SimulatorName));
                // The interval doubles on each miss, up to 5000 ms. Example: 500 becomes 1000,
                // then 2000, 4000, and then stays at 5000.
                tmrStartCheck.Interval = Math.Min(5000, tmrStartCheck.Interval * 2);
                return;
            }

            if (bridge.Running && !bridge.Connected) bridge.Connect(); // Try to connect

            if (!bridge.Ready) return;
            // A non-null Tag means a warning was already shown, so later interventions set the
            // brake without repeating the message and sound.
            bool taxiRecall = tmrStartCheck.Tag != null;

            // Aircraft info is fetched once; until the bridge provides it, each tick ends here.
            if (Main.acInfo == null)
            {
                Main.acInfo = bridge.AircraftInformation;
                if (Main.acInfo == null) return;
                _updTimes.Update(UpdateEvent.AircraftInfo);
            }

            PositionData lastPos = Main.pos;
            PositionData pos = bridge.CurrentPosition;
            // Without position data the check gives up entirely: the timer is disabled and its Tag
            // cleared.
            if (pos == null) {
                ShowMessage("No position data, abandoning start check", MsgColors.WarnColor);
                tmrStartCheck.Enabled = false;
                tmrStartCheck.Tag = null;
                return;
            }

            bool groundOps = pos.OnGround && Main.acInfo.HasCapability(SimCapabilities.GsxReports) && lastPos != null;
            if (groundOps && pos.GroundOperations != lastPos.GroundOperations) {
                UpdateGroundOps(pos, lastPos);
            }

            // gs is the absolute speed, so backward movement counts too.
            int gs = Math.Abs(pos.Groundspeed);
            // Negative groundspeed without the parking brake is taken as pushback. pbCheckCount is
            // shared by both brake branches, capping the interventions at three in total.
            if (!pos.Parked && pos.Groundspeed < 0 && pbCheckCount < 3)
            {
                pbCheckCount++;
                bridge.ParkingBrake = true;

                if (!taxiRecall)
                {
                    bridge.ShowMessage("Pushback canceled -- No flight started", true, 15);
                    Main.PlayWav("notify_start");
                    tmrStartCheck.Tag = true;
                }
            }
            else if (!Main.info.InFlight && gs > 3 && pbCheckCount < 3)
            {
                pbCheckCount++;
                bridge.ParkingBrake = true;

                if (!taxiRecall)
                {
                    bridge.ShowMessage("Taxi canceled -- No flight started", true, 15);
                    Main.PlayWav("notify_start");
                    tmrStartCheck.Tag = true;
                }
            }
            else if (Main.info.InFlight || gs > 10)
            {
                // Reached when a flight is running, or when gs exceeds 10 after the brake branches
                // no longer match; the timer then stops itself.
                tmrStartCheck.Enabled = false;
                tmrStartCheck.Tag = null;
                ShowMessage("Disabling flight start timer", MsgColors.WarnColor);
            }
        }
        #endregion

        #region UI Notifiers
        // Fired by the Logger, forwards to ShowMessage()
        private void LogEntry(LogEntryEventArgs e)
        {
            // The lock on _log guards the per-source tally that frmMain_FormClosed writes out.
            lock (_log)
            {
                if (_logSources.TryGetValue(e.Source, out var current)) _logSources[e.Source] = current + 1;
                else _logSources[e.Source] = 1;
            }
            // Silent failures are logged but not announced
            if (Main.config.FailuresSilent && e.Data.StartsWith("SYSTEM FAILURE")) { _log.Log(e.Data); return; }
            // Debug, Verbose and Trace go to the debug output, and Info and Warning get their own
            // colours. Every other level shows in the error colour, followed by the stack trace
            // when an error is attached.
            switch (e.Level)
            {
                case LogSeverity.Debug:
                case LogSeverity.Verbose:
                case LogSeverity.Trace:
                    ShowDebugMessage(e.Data); break;
                case LogSeverity.Info:
                    ShowMessage(e.Data, MsgColors.TextColor); break;
                case LogSeverity.Warning:
                    ShowMessage(e.Data, MsgColors.WarnColor); break;
                default:
                    ShowMessage(e.Data, MsgColors.ErrorColor);
                    if (e.Error != null) ShowMessage(e.Error.StackTrace, MsgColors.ErrorColor);
                    break;
            }
        }

        // Can be called from other threads; automatically uses the main thread to insert messages
        public void ShowMessage(string Msg, Color textColor, bool writeToLog = true)
        {
            if (InvokeRequired)
            {
                // EndInvoke blocks the calling thread until the UI thread has added the message; a
                // caller holding fdrLock (the update loop) does not wait, since the UI thread may be
                // waiting for that lock.
                IAsyncResult added = BeginInvoke(new ShowMessageCallback(ShowMessage), new object[] { Msg, textColor, writeToLog });
                if (!Monitor.IsEntered(fdrLock)) EndInvoke(added);
                return;
            }

            // Add the line to the log file
            if (writeToLog) _log.Log(Msg);
            rtfText.AddText(Msg, textColor, true, Main.config.FreezeWindow);
            // Trim reporting true is followed by a notice that the window was pruned, shown only
            // with ShowDebug on.
            if (rtfText.Trim() && Main.config.ShowDebug)
                rtfText.AddText("Pruned status window", MsgColors.DebugTextColor, false, Main.config.FreezeWindow);
        }

        public void ShowDebugMessage(string msg, bool writeToLog = true)
        {
            // Debug text goes to the log when asked, but reaches the window only with ShowDebug
            // on. writeToLog false is passed on so the text is not logged twice.
            if (writeToLog) _log.Log(msg, LogSeverity.Debug);
            if (Main.config.ShowDebug) ShowMessage(msg, MsgColors.DebugTextColor, writeToLog: false);
        }

        /// <summary>
        /// The caption mirrors the three branches of cmdStartStopFlight_Click: in flight, Recover,
        /// or neither.
        /// </summary>
        private void SetButtonMenuStates()
        {
            //   Enable menus that are useful to flight monitoring
            mnuErrorTest.Visible = Main.config.IsDebug || Main.config.Key.HasRole("Developer");
            // Opening a flight plan is disabled during a flight, because loading one replaces the
            // airports, route and waypoints.
            mnuOpenFlightPlan.Enabled = !Main.info.InFlight;

            if (Main.info.InFlight) cmdStartStopFlight.Text = "End Flight";
            else if (Main.info.CurrentPhase == FlightPhase.Recover) cmdStartStopFlight.Text = "Recover";
            else cmdStartStopFlight.Text = "Start Flight";
        }
        #endregion
    }
}
