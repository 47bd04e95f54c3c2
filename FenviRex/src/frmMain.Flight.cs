/*
 * Runs the main window's flight lifecycle. It checks that the simulator and the entered flight
 * details allow a start, then starts recording and timers. It stops the flight as complete,
 * aborted or after an error, and sends or stores the flight report. Most state lives in the shared
 * Main.info, Main.pos, Main.positions and Main.config objects, and these methods keep that state
 * and the window's controls in step. StopFlight returns false unless a flight is in progress, and
 * FilePIREP refuses to send until the flight is complete. The report goes out on a background task
 * whose continuations reach the controls through Invoke, while SaveFlight hands its work to a
 * BackgroundWorker.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Web;
using System.Threading;
using System.Threading.Tasks;



namespace FenviRex
{
	public partial class frmMain : Form
	{
		#region DLLImports

		/// <summary>
		/// The base handler runs first so normal message processing is untouched; only
		/// Program.WM_SHOWFIRSTINSTANCE gets the extra handling, which shows, raises and activates
		/// this window.
		/// </summary>
		protected override void WndProc(ref Message msg)
		{
			base.WndProc(ref msg);

			if (msg.Msg == Program.WM_SHOWFIRSTINSTANCE)
			{
				ShowWindow(Handle, 9);        // Correct behaviour for both maximised and restored window
				SetForegroundWindow(Handle);
				BringToFront();
				Activate();
			}
		}
		#endregion

		/// <summary>
		/// Command history kept by the form, capped at 512 entries through MaxSize.
		/// </summary>
		private readonly CommandHistory	_history = new CommandHistory { MaxSize = 512 };
		private readonly UpdateTime		_updTimes = new UpdateTime();
		private readonly Dictionary<string, System.Windows.Forms.Timer> _timers = new Dictionary<string, System.Windows.Forms.Timer>();
		private readonly object fdrLock = new object();
		/// <summary>
		/// Sentinel object placed in cboNetwork.Tag while the Networks setter rebuilds the list, so
		/// the change can be told apart from one made by the user.
		/// </summary>
		private readonly object INTERNAL = new object();
		/// <summary>
		/// Runs doSaveFlight off the UI thread; the handler is attached in the constructor, so
		/// SaveFlight works only after construction.
		/// </summary>
		private readonly BackgroundWorker saveWorker = new BackgroundWorker();
		/// <summary>
		/// Position update interval in milliseconds; PositionUpdateInterval keeps it at 25 or more
		/// and writes it with Interlocked.
		/// </summary>
		private int				_updateInterval = 250;
		/// <summary>
		/// Application log written to fenviRex.log inside the configured AppData folder.
		/// </summary>
		private readonly AppLog	_log = new AppLog(Path.Combine(Main.config.AppData, "fenviRex.log"), true);
		private readonly IDictionary<string, int>
								_logSources = new Dictionary<string, int>();
		private readonly TaskTimer fdrLoopSW = TaskTimer.Register("fenviRex", "PositionUpdate");

		public frmMain()
		{
			InitializeComponent();

			saveWorker.DoWork += doSaveFlight;
			Icon = Main.rsrcMgr.GetObject("appIcon") as Icon;
			notifyIcon1.Text = Text;
			notifyIcon1.Icon = Icon;
		}

		#region Window Controls

		/// <summary>
		/// The getter skips the "-" placeholder (it is a string, not an OnlineNetwork) and skips
		/// Offline, so it returns only real networks and may return an empty list.
		/// </summary>
		public IEnumerable<OnlineNetwork> Networks
		{
			get
			{
				IList<OnlineNetwork> networks = new List<OnlineNetwork>();
				foreach (object item in cboNetwork.Items)
				{
					if (item is OnlineNetwork && (OnlineNetwork)item != OnlineNetwork.Offline)
					{
						networks.Add((OnlineNetwork)item);
					}
				}
				return networks;
			}

			set
			{
				// The list is rebuilt as "-" at index 0, then Offline, then the given networks,
				// then the current Main.info.Network if it is missing and not None, so a
				// previously chosen network stays selectable.
				cboNetwork.Tag = INTERNAL;
				cboNetwork.BeginUpdate();
				cboNetwork.Items.Clear();
				cboNetwork.Items.Add("-");
				cboNetwork.Items.Add(OnlineNetwork.Offline);
				foreach (OnlineNetwork network in value)
				{
					cboNetwork.Items.Add(network);
				}
				if (!cboNetwork.Items.Contains(Main.info.Network) && Main.info.Network != OnlineNetwork.None)
				{
					cboNetwork.Items.Add(Main.info.Network);
				}

				// With no networks given and Main.info.Network already Offline, the list holds
				// only "-" and Offline, so Count is 2 and the selector is hidden with the network
				// forced to Offline; a current network outside the given list is appended, which
				// keeps Count at 3 and the selector visible.
				bool bHide = cboNetwork.Items.Count < 3;			// Hide only if we have no IVAO/VATSIM plugin
				if (bHide)
				{
					Main.info.Network = OnlineNetwork.Offline;
				}
				// Set the selected item, but avoid firing the event by setting TAG = INTERNAL first
				if (Main.info.Network == OnlineNetwork.None)
				{
					// Index 0 is the "-" placeholder, shown while no network has been chosen.
					cboNetwork.SelectedIndex = 0;
				}
				else
				{
					cboNetwork.SelectedItem = Main.info.Network;
				}
				cboNetwork.Visible = !bHide;
				lblNetwork.Visible = !bHide;
				cboNetwork.EndUpdate();
			}
		}

		public ComboBox DepartureAirports
		{
			get { return cboAirportD; }
		}

		public ComboBox ArrivalAirports
		{
			get { return cboAirportA; }
		}

		public ComboBox AlternateAirports
		{
			get { return cboAirportL; }
		}

		public ComboBox EquipmentList
		{
			get { return cboEquipment; }
		}

		internal int PositionUpdateInterval
		{
			get { return _updateInterval; }
			set
			{
				// Values below 25 are raised to 25, so setting 10 stores 25.
				int newInterval = Math.Max(value, 25);		// minimum is 25ms
				// The debug message appears only when the stored value changes; setting the
				// current value again does nothing.
				if (_updateInterval != newInterval)
				{
					// update the timer
					Interlocked.Exchange(ref _updateInterval, newInterval);
					ShowDebugMessage(String.Format("UpdateLoop Interval set to {0}ms", newInterval), true);
				}
			}
		}

		/// <summary>
		/// Rebuilds the message log text line by line with Environment.NewLine, so the result ends
		/// with a newline after the last line.
		/// </summary>
		internal string Messages
		{
			get
			{
				StringBuilder b = new StringBuilder();
				foreach (string line in rtfText.Lines)
				{
					b.Append(line);
					b.Append(Environment.NewLine);
				}
				return b.ToString();
			}
		}

		public bool	FlightInfoLocked
		{
			get { return txtCallsign.Enabled; }
			set
			{
				// Locking disables the callsign, network, departure, arrival, IFR/VFR, equipment
				// and VA controls; the alternate airport fields and route box are not touched
				// here.
				bool bEnabled = !value;
				txtCallsign.Enabled			= bEnabled;
				cboNetwork.Enabled			= bEnabled;
				cboAirportD.Enabled			= bEnabled;
				txtAirportD.Enabled			= bEnabled;
				cboAirportA.Enabled			= bEnabled;
				txtAirportA.Enabled			= bEnabled;
				rdoIFR.Enabled				= bEnabled;
				rdoVFR.Enabled				= bEnabled;
				cboEquipment.Enabled		= bEnabled;
				txtEquipment.Enabled		= bEnabled;
				cboVA.Enabled				= bEnabled;
			}
		}

		public string FlightPhaseName
		{
			set
			{
				// Write-only; a null or empty phase clears the status bar segment instead of
				// showing an empty label.
				sbMain.Items[(int)StatusSegments.Phase].Text = String.IsNullOrEmpty(value) ? String.Empty : String.Format("Flight Phase: {0}", value);
			}
		}
		
		public bool	CruiseAltLocked
		{
			get { return !txtCruiseAlt.Enabled; }
			set { txtCruiseAlt.Enabled = !value; }
		}

		public bool ShowProgress
		{
			get { return mnuProgress.Enabled; }
			// Enabling or disabling the progress menu also shows or hides the progress tab, so the
			// two stay in step.
			set	{ mnuProgress.Enabled = value; ShowTabPage(TabPages.Progress, value); }
      }
		#endregion

		#region File Flight Report Functions

		private void FilePIREP()
		{
			try
			{
				// Reports are accepted only for a completed flight; an already filed report
				// returns without a message.
				if (!Main.info.FlightComplete)
				{
					MessageBox.Show("The flight must be complete before you can submit a flight log.", "Incomplete Flight", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}

				if (Main.info.PIREPFiled)
					return;

				// The button is disabled so a second click cannot start another send while this
				// one runs; the catch below turns it back on if setup throws.
				cmdPIREP.Enabled = false;

				// Persist the data prior to moving into a different thread
				string dataXml = DataPersist.PersistFlightData(true, null);

				// if the network is not available, keep the flight data for later submission
				if (Main.config.NetworkValidated == NetworkStatus.NoConnection)
				{
					// With no network the flight data persisted above stays on disk, the form is
					// reset and the saved flight code is cleared, so this flight is no longer
					// treated as active.
					ShowMessage("Networking temporarily disabled, saving flight data", MsgColors.WarnColor, true);
					ResetFlightInfo(false);
					Configuration.SaveFlightCode(String.Empty);
					// Only when EvalComplete is false is the user offered the data folder and
					// shown the menu item for submitting a saved flight later.
					if (!Main.config.EvalComplete)
					{
						if (MessageBox.Show("Do you want to open a window to the directory containing the flight data?", "View Offline Flight Data", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
												MessageBoxDefaultButton.Button1) == DialogResult.Yes)
						{
							Process.Start(Main.config.AppData);
						}
						mnuSubmitFlight.Visible = true;
					}
					return;
				}

				// The XML is built on the UI thread before this point, so the task only sends the
				// prepared string and touches no form state.
				var task = new Task<FlightReport>(() => {
					return RequestSender.SendPIREP(dataXml);
				});
				// This continuation runs only when the send throws and passes the failed task to
				// Main.LogTaskError.
				task.ContinueWith(Main.LogTaskError, TaskContinuationOptions.OnlyOnFaulted);
				// This continuation runs only after a successful send; control updates go through
				// Invoke because it runs on a pool thread, not the UI thread.
				task.ContinueWith((tr) => {
					// After processing ... In this case call back from our worker thread. ONLY process successful returns.
					this.Invoke((MethodInvoker)(() => {
						cmdPIREP.Enabled = true;
					}));

					// A null report from SendPIREP means nothing was filed, so saved data and
					// flight state are left as they are after the button is re-enabled.
					if (tr.Result == null) 
                        return;
					// On success the saved flight file is deleted and PIREPFiled is set before the
					// reset, so ValidateFlightInfo no longer warns about an unfiled previous
					// flight.
					FlightReport fr = tr.Result;

					// remove the any saved flight data
					DataPersist.DeleteSavedFlight(DataPersist.SavedFlightID, true);

					// reset the flight info
					Main.info.PIREPFiled = true;
					this.Invoke((MethodInvoker)(() => {
						ResetFlightInfo(false);
					}));

					// notify user
					Main.config.SimBridge.ShowMessage("Flight data successfully sent", true, 15);
					ShowMessage(String.Format("Flight log entry saved at {0}", fr.URL), MsgColors.TextColor, true);
					// A report with an external URL was already passed on to the named external
					// system; a name without a URL means that hand-off is still pending.
					if (!String.IsNullOrEmpty(fr.ExternalURL))
					{
						ShowMessage(String.Format("Flight submitted to {0} at {1}", fr.ExternalName, fr.ExternalURL), MsgColors.SysMsgColor, true);
					}
					else if (!string.IsNullOrEmpty(fr.ExternalName))
					{
						ShowMessage(String.Format("Flight pending submission to {0}", fr.ExternalName), MsgColors.SysMsgColor, true);
          } 

					// prompt user to view entry
					if (MessageBox.Show("Do you want to view your flight log entry?", "View Log Entry", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
											MessageBoxDefaultButton.Button1) == DialogResult.Yes)
					{
						try
						{
							// show results in browser
							Process.Start(fr.URL);
						}
						catch (Exception ex)
						{
							ShowMessage(String.Format("Cannot view Flight Log entry - {0}", ex.Message), MsgColors.ErrorColor, true);
						}
					}
				}, TaskContinuationOptions.OnlyOnRanToCompletion)
							.ContinueWith(Main.LogTaskError, TaskContinuationOptions.OnlyOnFaulted);		// Log the error if fault

				// Issue the task and process the result
				ShowMessage("Sending flight data", MsgColors.TextColor, true);
				// The task is created unstarted so that all continuations are attached before it
				// can finish; Start launches it and the method returns at once.
				task.Start();
				return;
			}
			catch (Exception ex)
			{
				cmdPIREP.Enabled = true;
				Main.LogError(new Error("Error filing Flight Report - " + ex.Message, ex), true);
			}
		}

    #endregion

		public void SaveFlight(FlightSaveOptions opts)
		{
			// A BackgroundWorker runs one job at a time and RunWorkerAsync throws when it is busy,
			// so an overlapping save request only shows a message.
			if (saveWorker.IsBusy)
			{
				ShowMessage("Already saving Flight", MsgColors.ErrorColor, true);
				return;
			}
			saveWorker.RunWorkerAsync(opts);
		}

		/// <summary>
		/// Returns false without changing anything when no flight is in progress or the user
		/// declines to end an incomplete flight; bError skips the prompt and leads to the Recover
		/// phase and a bridge disconnect.
		/// </summary>
		public bool StopFlight(bool bError)
		{
			if (!Main.info.InFlight)
				return false;
			// The early-end prompt appears only for a flight that is not complete, not already
			// aborted and not being stopped because of an error.
			if (!Main.info.FlightComplete && !bError && 
				Main.info.CurrentPhase != FlightPhase.Aborted && 
				MessageBox.Show("You have not yet completed this flight!\n\nThe flight is considered complete when you have taken off,\nlanded, taxied to the gate and set the Parking Brake. You will\nnot be able to file a Flight Report until the flight has been\ncompleted and you are parked at the Gate.\n\nAre you sure you want to end the flight early?", "Abort Flight",
								MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
				return false;

			// stop the threads
			pbCheckCount = 0;
			// Position recording and the flight and failure timers stop before the final position
			// is processed, so no further updates change Main.pos.
			StopUpdateLoop();

			// shut down the timers
			tmrFlightTime.Enabled = false;
			tmrFailures.Enabled = false;
			mnuFailures.Visible = true;
			mnuProgress.Enabled = false;
			Main.info.InFlight = false;

			// clear out the aircraft info and save the final position
			Bridge bridge = Main.config.SimBridge;
			// A finished, non-aborted flight becomes Complete; every other case goes to the else
			// branch below.
			if (Main.info.FlightComplete && Main.info.CurrentPhase != FlightPhase.Aborted)
			{
				Main.info.CurrentPhase = FlightPhase.Complete;
				sbMain.Items[(int)StatusSegments.Status].Text = String.Format("Status: Complete ({0} Positions)", Main.positions.Size);
				Airport nearestAirport = Main.config.GetClosestAiport(Main.pos);
				// A position more than 15 units from 0,0 counts as a real location, which keeps a
				// zeroed position from triggering the destination prompt.
				bool bGateLocation = new GeoPosition(0, 0).DistanceTo(Main.pos) > 15;
				ushort distance = Main.info.AirportA.DistanceTo(Main.pos);
				// If another airport is closest to where the aircraft stopped, the user may make
				// it the destination; this also sets LastAirport to its ICAO code.
				if (bGateLocation && nearestAirport != Main.info.AirportA && Main.pos != null)
				{
					ushort distanceNew = nearestAirport.DistanceTo(Main.pos);
					// check if there is a better match for our actual landing
					if (MessageBox.Show(String.Format("You are {0} away from your destination.\nThe closest airport ({1} away) is {2}.\n\nUpdate your destination?",
							Format.Distance(distance), Format.Distance(distanceNew), nearestAirport.Name), "Update Destination",
							MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
					{
						Main.info.AirportA = nearestAirport;
						Main.config.LastAirport = nearestAirport.ICAO;
						UpdateFlightInfo();
					}
				}
				// A gate time earlier than the start time means none was recorded for this flight,
				// so the current time, fuel and weight are taken as gate values; otherwise, unless
				// stopping after an error, the position is saved as the last gate position.
				if (Main.info.GateTime < Main.info.StartTime)
				{
					Main.info.GateTime = DateTime.UtcNow;
					Main.info.GateFuel = Main.pos.Fuel;
					Main.info.GateWeight = Main.pos.Weight;
				}
				else if (!bError)
				{
					// A failure to save the gate position is reported in the message log and does
					// not stop the shutdown.
					try
					{
						// save our final position
						Main.config.LastPosition.Save(Main.pos, bridge.SimulatorVersion);
						ShowMessage("Saved Gate position", MsgColors.TextColor, true);
						bridge.ShowMessage("Saved Gate position", false, 3);
					}
					catch (Exception ex)
					{
						ShowMessage(String.Format("Cannot save Gate position - {0}", ex.Message), MsgColors.ErrorColor, true);
					}
				}
				// do we need to disable the jetway?
				bool bJetway = bridge.SimulatorVersion == SimVersion.FSX ||
					bridge.SimulatorVersion == SimVersion.P3Dx64 ||
					bridge.SimulatorVersion == SimVersion.P3D;
				// Jetway handling applies only to the FSX and Prepar3D simulator versions and can
				// be turned off with NoJetwayControl.
				if (bJetway && !Main.config.NoJetwayControl)
				{
					IList<short> jetways = Main.acInfo.GetExits(ExitType.Jetway); 
					// Only the first jetway exit is checked; when it reads as closed, every jetway
					// exit that is closed is toggled.
					bool bOpen = jetways.Count > 0 && !bridge.IsDoorOpen(jetways[0]);
					if (bOpen)
					{
						foreach (short nGate in jetways)
						{
							if (!bridge.IsDoorOpen(nGate))
								bridge.ToggleExit(nGate);
						}
					}
				}
			}
			else
			{
				// something (like a crash) happened, re-enable our selector
				FlightInfoLocked = false;
				CruiseAltLocked = false;
				// An error stop keeps the recorded positions and sets Recover; a user abort
				// discards them and sets Aborted.
				if (bError)
				{
					Main.info.CurrentPhase = FlightPhase.Recover;
				}
				else
				{
					Main.info.CurrentPhase = FlightPhase.Aborted;
					
					if (Main.positions.HasData)
					{
						Main.positions.Clear();
						sbMain.Items[(int)StatusSegments.Status].Text = "Status: Not Recording";
					}
				}
			}
			// Main.pos is cleared here, so everything after this point must not read the position.
			Main.pos = null;
			FlightPhaseName = Main.info.PhaseName;
			Main.info.InFlight = false;

			// Saved data is removed only on a normal stop; after an error it is kept. A Complete
			// flight is then written again as XML so the report can be sent.
			if (!bError)
			{
				// remove any saved flight data
				DataPersist.DeleteSavedFlight(DataPersist.SavedFlightID, false);
				if (Main.info.CurrentPhase == FlightPhase.Complete)
				{
					ShowDebugMessage("Generating XML flight data", true);
					DataPersist.PersistFlightData(true, null);
				}
				Configuration.SaveFlightCode(String.Empty);
			}
			ShowProgress = false;
			// Only an error stop disconnects the simulator bridge.
			if (bError)
			{ 
				bridge.Disconnect();
			}
			SetButtonMenuStates();

			// For a completed flight the start button is disabled and the report button enabled,
			// and the user is offered to file now through the same click handler the button uses.
			if (Main.info.CurrentPhase == FlightPhase.Complete)
			{
				cmdPIREP.Visible = true;
				cmdStartStopFlight.Enabled = false;
				cmdPIREP.Enabled = true;
				cmdPIREP.Text = "Submit Data";

				// prompt to see if we want to submit the flight
				if (Main.config.NetworkValidated == NetworkStatus.NoConnection)
				{
					// Without a network the click handler saves the report for later rather than
					// sending it.
					if (MessageBox.Show("Do you wish to save the Flight Log for later submission?", "Save Flight Report", 
												MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
					{
						cmdPIREP_Click(cmdPIREP, new EventArgs());
					}
				}
				else if (MessageBox.Show("Do you wish to file the Flight Log?",	"File Flight Report", MessageBoxButtons.YesNo, 
																MessageBoxIcon.Information) == DialogResult.Yes)
				{
					cmdPIREP_Click(cmdPIREP, new EventArgs());
				}
			}
			return true;
		}

		/// <summary>
		/// The first block only logs a mismatch between Main.info and the equipment selector as
		/// warnings and changes nothing.
		/// </summary>
		private void ValidateEQ()
		{
			if (Main.info.EquipmentType != cboEquipment.SelectedItem as Aircraft)
			{
				ShowMessage(String.Format("info = {0}", Main.info.EquipmentType), MsgColors.WarnColor, true);
				ShowMessage(String.Format("combo = {0}", cboEquipment.SelectedItem), MsgColors.WarnColor, true);
			}

			// lets see what the plugin thinks we're flying and compare
			Aircraft acCheck = DetectAircraft(Main.acInfo);
			// When the detected aircraft cannot be matched, the current choice is kept.
			if (acCheck == null)
				return;

			// check what we see with what we have
			if (Main.info.EquipmentType == null)
			{
				// With no equipment chosen yet, the detected type is taken without asking.
				Main.info.EquipmentType = acCheck;
				UpdateFlightInfo();
				return;
			}
			else if (acCheck.CompareTo(Main.info.EquipmentType) != 0)
			{
				// if our current EQ does not match creq'd, check anyway
				Bridge bridge = Main.config.SimBridge;
				// On a mismatch detection is retried with fresh aircraft data from the bridge,
				// since Main.acInfo may be stale.
				acCheck = DetectAircraft(bridge.AircraftInformation);
			}

			// if still out of sync, prompt to auto-fix
			if (acCheck != null && acCheck.CompareTo(Main.info.EquipmentType) != 0 && 
						MessageBox.Show(String.Format("You appear to be flying a {0} instead of a {1}.\nDo you want to select this Aircraft?", 
									acCheck.Name, Main.info.EquipmentType.Name), "Update Equipment Type", 
									MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)	
			{
				// The user's choice is applied only if the second detection still disagrees and
				// the user agrees.
				Main.info.EquipmentType = acCheck;
				UpdateFlightInfo();
			}
		}

		/// <summary>
		/// Validate our data to see if we can start a flight
		/// </summary>
		/// <param name="errMessage">The error message that would be returned</param>
		/// <returns>TRUE if we can start the flight</returns>
		private bool ValidateFlightInfo(out string errMessage)
		{
			// Checks run in a fixed order and the first failure sets the message, focuses its
			// field and returns false.
			errMessage = String.Empty;

			if (Main.info.InFlight)
			{
				errMessage = "You already have a flight in progress!";
				return false;
			}

			// If the user answers Yes to discarding the unfiled flight, validation continues with
			// this message still in errMessage, so callers must go by the return value.
			if (Main.info.FlightComplete && !Main.info.PIREPFiled)
			{
				errMessage = "You have not submitted a log entry for your previous flight.";
				if (MessageBox.Show(errMessage + " If you start a new flight now, the previous flight data will be discarded. Are you sure?",
											"Error", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
					return false;
			}

			if (String.IsNullOrWhiteSpace(Main.info.Callsign))
			{
				errMessage = "Please enter your callsign.";
				txtCallsign.Focus();
				return false;
			}

			if (Main.info.EquipmentType == null)
			{
				errMessage = "Please select your aircraft type.";
				cboEquipment.Focus();
				return false;
			}

			if (String.IsNullOrEmpty(Main.info.CruiseAltitude))
			{
				errMessage = "Please select your cruise altitude.";
				txtCruiseAlt.Focus();
				return false;
			}

			if (Main.info.AirportD == null)
			{
				errMessage = "Please select your departure airport.";
				cboAirportD.Focus();
				return false;
			}

			if (Main.info.AirportA == null)
			{
				errMessage = "Please select your destination airport.";
				cboAirportA.Focus();
				return false;
			}

			if (Main.info.Network == OnlineNetwork.None)
			{
				errMessage = "Please select an online network, or fly your flight offline.";
				cboNetwork.Focus();
				return false;
			}

			// A route is required only for IFR flights; a VFR flight may start without one.
			if (string.IsNullOrEmpty(Main.info.Route) && Main.info.Type == FlightType.IFR)
			{
				errMessage = "Please enter your route of flight.";
				txtRoute.Focus();
				return false;
			}
			return true;
		}

		private void StartFlight()
		{
			// Bridge checks come first because every later step reads the position, payload and
			// doors from the simulator.
			Bridge bridge = Main.config.SimBridge;
			if (bridge == null)
			{
				ShowMessage("No Simulator Bridge loaded", MsgColors.ErrorColor, true);
				return;
			}
			// make sure thing are connected and ready
			if (!bridge.Connected)
				bridge.Connect(null);
			if (!bridge.Running || !bridge.Ready)
			{
				MessageBox.Show(String.Format("{0} is not ready to fly. Please start {1} and load your aircraft.", 
										bridge.SimulatorName, bridge.SimulatorName), "Simulator Not Ready", 
										MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			// The start-check timer is stopped and its Tag cleared, so it does not act again while
			// the flight starts.
			tmrStartCheck.Enabled = false;
			tmrStartCheck.Tag = null;

			// Validate Flight Info
			if (Main.info.InFlight)
			{
				MessageBox.Show("You already have a flight in progress!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			if (Main.info.FlightComplete && !Main.info.PIREPFiled && 
				MessageBox.Show("You have not submitted a Flight Log for your previous flight.\n\nIf you start a new flight now, the previous flight data will be discarded. Are you sure?", "Pending Flight Log Entry", 
								MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
				return;

			// check what we think we're flying with what we actually fly
			ValidateEQ();

			// With no network entries in the configured key, an unset network defaults to Offline
			// so that ValidateFlightInfo's network check passes.
			if (Main.config.Key.Networks.Count == 0 && Main.info.Network == OnlineNetwork.None)
				Main.info.Network = OnlineNetwork.Offline;

			string sErrMessage;
			if (!ValidateFlightInfo(out sErrMessage))
			{
				MessageBox.Show(sErrMessage, "Cannot Start Flight", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			// Validate network to see if we last landed somewhere else
			if (Main.config.NetworkValidated != NetworkStatus.NoConnection && Main.config.LastAirportWarning)
			{
				// The last-airport lookup needs the network and can be turned off with
				// LastAirportWarning; the prompt defaults to No.
				bool bCancel = false;
				Airport apLast = RequestSender.RequestLastAirport();
				if (apLast != null && Main.info.AirportD != apLast && 
					MessageBox.Show(String.Format("You last flew into {0} and are\ndeparting from {1}.\nYour logbook will not be continuous.\n\nAre you sure you want to start this flight?", 
									Format.Airport(apLast), Format.Airport(Main.info.AirportD)), "Continuous Logbook Warning", MessageBoxButtons.YesNo,
											  MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
					bCancel = true;
				if (bCancel)
					return;
			}

			// Set up our current position
			Main.acInfo = bridge.AircraftInformation;
			// The aircraft information is refreshed from the bridge and its update time recorded
			// before the position is read.
			_updTimes.Update(UpdateEvent.AircraftInfo);
			Aircraft ac = (Main.info.EquipmentType);

			// Calculate fuel, zero payload and Operating weights
			Main.pos = bridge.CurrentPosition;
			// A null position or one within 2 units of 0,0 is taken as the simulator giving no
			// real location, and the start is refused.
			if (Main.pos == null)
			{
				ShowMessage("Cannot retrieve current Aircraft position", MsgColors.ErrorColor, true);
				return;
			}
			if (Main.pos.DistanceTo(new GeoPosition(0, 0)) < 2)
			{
				ShowMessage(String.Format("Cannot retrieve current Aircraft position from {0}", bridge.Name), MsgColors.ErrorColor, true);
				return;
			}

			// Prompt if doors open
			if (bridge.IsDoorOpen(255) && 
				MessageBox.Show("At least one aircraft door may be open. Are you sure you want to start the Flight?", "Aircraft Exit Open", 
										  MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
				return;

			// turn this on since we're in radio silence
			if (Main.config.TXControl)
				bridge.TX = TransponderState.OnPower;

			// Set the starting flight phase
			Main.pos.Phase = Main.info.CurrentPhase;

			// compute actual weights
			if (Main.info.VA != null)
			{
				// Payload is read from the bridge only when a VA is selected; otherwise passenger
				// and cargo values are left as they are.
				double paxWeight = 0.0;
				double cargoWeight = 0.0;
				ushort nPax = 0;

				// try it with the payload stations
				foreach (PayloadStation ps in bridge.PayloadStations)
				{
					// Passenger and cargo station weights are summed, and a PaxCount station holds
					// the passenger count itself in its Weight value.
					switch (ps.Type)
					{
					case PayloadType.Passenger:
						paxWeight += ps.Weight;
						break;
					case PayloadType.Cargo:
						cargoWeight += ps.Weight;
						break;
					case PayloadType.PaxCount:
						nPax = (ushort)ps.Weight;
						break;
					}
				}
				// Without a count station, passengers are estimated at 185 per head; for example
				// 5550 / 185 gives 30.
				if (nPax == 0)
				{
					// or by breaking out the guessing game
					nPax = (ushort)(paxWeight / 185);
				}
				// The stored count and the bridge are updated only when they differ by more than
				// one, so 29 stored and 30 detected stays at 29.
				if (Math.Abs(nPax - Main.info.Passengers) > 1)
				{
					Main.info.Passengers = nPax;
					ShowMessage(String.Format("Detected {0} passengers, {1} cargo", Main.info.Passengers, Format.Weight(cargoWeight, true)), 
														MsgColors.TextColor, true);
					// set the detected value
					bridge.PassengerCount = nPax;
				}
				Main.info.PaxWeight = (int)paxWeight;
				Main.info.CargoWeight = (int)cargoWeight;
				// show the PAX count
				txtPaxCount.Text = nPax.ToString();
				lblPax.Visible = nPax > 0;
				txtPaxCount.Visible = nPax > 0;
			}

			// Either the parking brake or zero groundspeed counts as parked.
			bool bParked = Main.pos.Parked || Main.pos.Groundspeed == 0;
			// check our parking brake and movement
			if (!bParked)
			{
				ShowMessage(String.Format("Not Parked GS={0}", Main.pos.Groundspeed), MsgColors.ErrorColor, true);
				MessageBox.Show("You must be on the ground with the parking brake set in order to start a flight.", "Cannot Start Flight", 
												MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			// is the closest airport from our position the chosen departure airport (w/in 10 miles)
			ushort dist = Main.info.AirportD.DistanceTo(Main.pos);
			// The departure airport must be within 10 units of the aircraft as measured by
			// DistanceTo; at 12 the start is refused and both positions are logged.
			if (dist > 10)
			{
				ShowMessage(String.Format("MyLat={0}, MyLng={1}", Main.pos.Latitude, Main.pos.Longitude), MsgColors.ErrorColor, true);
				ShowMessage(String.Format("APLat={0}, APLng={1}", Main.info.AirportD.Latitude, Main.info.AirportD.Longitude), MsgColors.ErrorColor, true);
				sErrMessage = String.Format("You are {0} away from {1}. You must be within {2} to start a flight.", Format.Distance(dist), 
							Main.info.AirportD.Name, Format.Distance(10));
				MessageBox.Show(sErrMessage, "Incorrect Departure Airport", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			// check that we have an alternate
			if (Main.info.AirportL == null && Main.info.Type == FlightType.IFR && 
				MessageBox.Show("You do not have an alternate declared. Do you want to calculate one?", "No Alternate Airport", 
										  MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
			{
				// The first airport found near the destination, searched with a value of 15,
				// becomes the alternate, and the selector and code box are updated to match.
				AlternateAirportHelper helper = new AlternateAirportHelper();
				IList<Airport> airports = helper.Calculate(Main.info.AirportA, 15);
				if (airports.Count > 0)
				{
					// update the alternate selection
					Main.info.AirportL = airports[0];
					cboAirportL.SelectedItem = Main.info.AirportL;
					txtAirportL.Text = Format.Code(Main.info.AirportL);
				}
			}

			// make sure the crash-detection is off, we will handle it
			if (Main.config.CrashDetect)
				bridge.CrashDetection = false;

			// OK, we've qualified to start the flight!
			Main.info.StartFlight();

			// Positions from any earlier flight are cleared and the sim start time recorded only
			// after every check has passed, so a refused start leaves old data untouched.
			Main.positions.Clear();
			Main.info.StartSimTime = Main.pos.SimTime;
			_updTimes.Clear();

			// clear our last-airport
			Main.config.LastAirport = String.Empty;

			// start the timer and the simulator
			tmrFlightTime.Enabled = true;
			// Recording starts only after Main.info.StartFlight and the cleared buffers, so the
			// first recorded position belongs to this flight.
			StartUpdateLoop(false);

			// do we want to enable the failures checker?
			if (Main.config.FailuresEnabled)
			{
				mnuFailures.Visible = false;
				// The failure configuration and count are reset, and the engine count is taken
				// from the current position.
				fCfg = null; failureCount = 0; // each flight starts from the current failure settings
				tmrFailures.Enabled = true;
				Main.config.FailureConfig.EngineCount = Main.pos.EngineCount;
				ShowDebugMessage("Initializing Failure data", true);
			}

			// update the status bar
			sbMain.Items[(int)StatusSegments.Status].Text = String.Format("Status: Complete ({0} Positions)", Main.positions.Size);
			FlightPhaseName = Main.info.PhaseName;
			InitFlightProgress();
			UpdateFlightProgress();

			// create and save the last_fcode as a marker
			Configuration.SaveFlightCode(DataPersist.SavedFlightID);

			// The saved flight code marks a flight in progress; StopFlight and the offline path of
			// FilePIREP clear it with an empty string.
			pbCheckCount = 0;

			SetButtonMenuStates();

			// lock changes to Flight Info fields
			FlightInfoLocked = true;
			cmdPIREP.Visible = true;
			cmdPIREP.Enabled = false;
			ShowProgress = true;
		}

		/// <summary>
		/// Runs a typed command; an InvalidOperationException is shown to the user as a plain error
		/// line, while any other exception goes to the error log.
		/// </summary>
		public void ProcessUserInput(string msg)
		{
			try
			{
				ProcessUserCmd(msg);
			}
			catch (InvalidOperationException ex)
			{
				ShowMessage(ex.Message, MsgColors.ErrorColor, true);
			}
			catch (Exception ex)
			{
				Main.LogError(new Error(ex), true);
			}
		}
	}
}
