/*
 * Lets the user pick a saved flight-data file and submits it, and runs the background loop that
 * polls the simulator bridge. The file is decrypted with the installation's AES key and the user
 * key as salt, checked as XML, then sent on a worker task whose continuation reports the result.
 * Start and stop of the update loop share fdrLock with the loop body, and stopping works only
 * through the cancellation token that StartUpdateLoop creates. A faulted loop is logged and
 * restarted by its own continuation.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Threading.Tasks;


namespace FenviRex
{
	public partial class frmMain : Form
	{
		#region Submit Flight Plan
		void mnuSubmitFlight_Click(object sender, EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog()
			{
				AutoUpgradeEnabled = true,
				ShowReadOnly = false,
				CheckPathExists = true,
				CheckFileExists = true
			};

			dlg.Title = "Open Flight Data";
			dlg.Filter = "fenviRex Files|*.fdr";
			dlg.InitialDirectory = Main.config.AppData;
			DialogResult result = dlg.ShowDialog();
			if (result != DialogResult.OK)
				return;

			string xmlDoc = null;
			// The whole file is copied into memory because decryption needs a byte array.
			using (System.IO.MemoryStream ms = new System.IO.MemoryStream(16384)) {
				AESEncrypt aes = new AESEncrypt {
					Salt = System.Text.Encoding.UTF8.GetBytes(Main.config.Key.User)
				};
				using (System.IO.Stream fp = new System.IO.FileStream(dlg.FileName, 
				                                                       System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read)) {
					fp.CopyTo(ms);
				}
				byte[] bytes;
				// A file made by another installation or user, or a damaged one, fails here with
				// CryptographicException and ends the submission.
				try { bytes = aes.Decrypt(ms.ToArray(), Main.config.AESKey); }		// using key
				catch (System.Security.Cryptography.CryptographicException) { ShowMessage("Error loading saved flight data", MsgColors.ErrorColor, true); return; } // not this installation's, or damaged
				xmlDoc = System.Text.Encoding.UTF8.GetString(bytes);
			}

			// The parsed document is thrown away; it only proves the text is XML before the raw
			// string is sent.
			try {
				System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
				doc.LoadXml(xmlDoc);
			}
			catch (System.Xml.XmlException) {
				ShowMessage("Error loading saved flight data", MsgColors.ErrorColor, true);
				return;
			}

			// Created without starting so the continuation can be attached first; Start at the end
			// runs the send off the UI thread.
			Task<FlightReport> task = new Task<FlightReport>(() => { 
				return RequestSender.SendPIREP(xmlDoc);
			});

			task.ContinueWith((tr) => {
				// A null result means nothing was recorded, so the file is kept and no message is
				// shown.
				if (tr.Result == null)
					return;

				FlightReport report = tr.Result;

				// Users without the Developer role have the file deleted once it is accepted; a
				// failed delete is only reported and does not stop the messages below.
				if (!Main.config.Key.HasRole("Developer")) {
					try {
						System.IO.File.Delete(dlg.FileName);
					} catch (Exception err) {
						ShowMessage(String.Format("Error deleting saved data - {0}", err.Message), MsgColors.ErrorColor, true);
					}
				}
				ShowMessage(String.Format("Flight log entry saved at {0}", report.URL), MsgColors.TextColor, true);
				// An external URL means the external submission is done; a name without a URL
				// means it is still pending.
				if (!String.IsNullOrEmpty(report.ExternalURL))
					ShowMessage(String.Format("Flight submitted to {0} at {1}", report.ExternalName, report.ExternalURL), MsgColors.SysMsgColor, true);
				else if (!String.IsNullOrEmpty(report.ExternalName))
					ShowMessage(String.Format("Flight pending submission to {0}", report.ExternalName), MsgColors.SysMsgColor, true);


				if (MessageBox.Show("Do you want to view the submitted Flight Log entry?", "View Log Entry", 
				                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes) {
					System.Diagnostics.Process.Start(tr.Result.URL);
				}

			});
            task.Start();
		}
		#endregion

		#region Update Loop functions

		/// <summary>
		/// Only the Running status counts, so a task that is created but not started, canceled or
		/// faulted reads as stopped.
		/// </summary>
		public bool UpdateLoopRunning {
			get { 
				return (_updTask != null) && (_updTask.Status == TaskStatus.Running); 
			}
		}
        
		void StartUpdateLoop(bool isRestart = false) {
			// Holding fdrLock keeps a start from racing a stop or another start, and makes the
			// loop body wait while this runs.
			lock (fdrLock) {
				if (!UpdateLoopRunning) {
					_updTokenSource = new CancellationTokenSource();
					CancellationToken tkn = _updTokenSource.Token;

					_updTask = new Task(() => {
                        UpdateLoop(tkn);
                    }, tkn, TaskCreationOptions.LongRunning | TaskCreationOptions.PreferFairness);
						  
					// Cancellation through ThrowIfCancellationRequested with the same token leaves
					// the task Canceled rather than Faulted, so a requested stop ends here.
					_updTask.ContinueWith((tr) => {
						ShowDebugMessage("Updaate Loop shut down", true);
					}, TaskContinuationOptions.NotOnFaulted);

					// Any other exception is logged and the loop is started again; by now the old
					// task is Faulted, so the running check lets the restart through.
					_updTask.ContinueWith((tr) => {
                        
						Main.LogTaskError(tr);
						StartUpdateLoop(true);
                    }, TaskContinuationOptions.OnlyOnFaulted);
                    
                    _updTask.Start();
					if (isRestart)
						ShowMessage("Update Loop restarted", MsgColors.WarnColor, true);
					else 
						ShowDebugMessage("Update Loop started", true);

				}
				else
					ShowMessage("Update Loop already started!", MsgColors.WarnColor, true);
			}
		}

		void StopUpdateLoop() {
			lock (fdrLock) {
				if (UpdateLoopRunning) {

					ShowDebugMessage("Requesting Update Loop shutdown", true);
                    // The loop stops only at its next ThrowIfCancellationRequested check, not at
                    // once.
                    _updTokenSource.Cancel();
				}
				else
					ShowMessage("Update Loop already shut down!", MsgColors.WarnColor, true);
			}
		}

		public void UpdateLoop(CancellationToken ct) {
			Bridge bridge = Main.config.SimBridge;
			PositionData lastPos = Main.pos;
			TaskTimer lockedSW = TaskTimer.Register("fenviRex", "UpdateBlocked");

			while (true) {
				AircraftInfo info = bridge.AircraftInformation;
				// A changed object or a changed ReloadCount replaces the cached info; the
				// null-conditional lets either side be null.
				if ((info != Main.acInfo) || ((info?.ReloadCount) != (Main.acInfo?.ReloadCount))) {
					this.ShowDebugMessage("Updating Aircraft Information", true);
					Main.acInfo = info;
				}

				ct.ThrowIfCancellationRequested();

				PositionData pos;
				// Waits at most 25ms for the lock; if it is busy, this pass skips the read and
				// only times the block.
				if (Monitor.TryEnter(fdrLock, 25)) {
					fdrLoopSW.Start();
					try {
						// A block timer still running means earlier passes could not get the lock;
						// blocks over a second are reported once the lock is got.
						if (lockedSW.IsRunning) {
							double timeBlocked = TaskTimer.ToMillis(lockedSW.Stop());
							if (timeBlocked > 1000)
								ShowMessage(String.Format("UpdateLoop was blocked for ~{0}ms", timeBlocked.ToString("#0.0")), MsgColors.WarnColor, true);
						}

						pos = bridge.CurrentPosition;
						if (pos == null) {
                            bool running = bridge.Running;
							
							// because we can't allow lock to get stuck!
							if (bridge.Connected && running) {
								ShowMessage("Cannot read position data, trying again", MsgColors.ErrorColor, true);
								Thread.Sleep(250);
								pos = bridge.CurrentPosition;
							} else {
								if (!running)
									this.suppressConnectionErrorMessages($"Cannot read position data, {bridge.SimulatorName} no longer running");
								else 
									this.suppressConnectionErrorMessages($"Cannot read position data, lost {bridge.Name} connection");
							}


							// Still no position while the simulator runs means the link is treated
							// as dead: disconnect, then retry every 500ms, at most 10 times, while
							// not connected and the simulator keeps running.
							if ((pos == null) && (bridge.Running)) {
								// connection is as good as dead, revive.
								ShowMessage($"Disconnecting from {bridge.Name}", MsgColors.ErrorColor, true);
								bridge.Disconnect();
								ushort retryCount = 0;
								do {
									retryCount++;
									ShowDebugMessage($"Attempting reconnection, retry #{retryCount}", true);
									Thread.Sleep(500);
                                    running = bridge.Running;
									bridge.Connect();
									if (bridge.Connected) {
										Thread.Sleep(200);							// give it some time to settle
										Main.acInfo = bridge.AircraftInformation;
										pos = bridge.CurrentPosition;
										if (Main.acInfo != null && pos != null)
											ShowDebugMessage($"Restored {bridge.Name} Connection", true);
									} else if (running) {
										ShowMessage($"Cannot restore {bridge.Name} Connection -- Attempt #{retryCount}", MsgColors.ErrorColor, true);
									}
								} while (!bridge.Connected && running && retryCount < 10);
							}
						} else {
							// Re-enable error messages:
							suppressErrors = false;
						}

						lastPos = Main.pos;
                        Main.pos = pos;

						// BeginInvoke queues the display update on the UI thread without waiting,
						// so the loop does not hold the lock on UI work.
						if (pos != null)
							this.BeginInvoke(new System.Windows.Forms.MethodInvoker(this.UpdateDisplay));
						
					} finally {
						Monitor.Exit(fdrLock);
						// Passes that hold the lock for more than 950ms are reported as warnings.
						double timeInLock = TaskTimer.ToMillis(fdrLoopSW.Stop());
						if (timeInLock > 950)
							ShowMessage(String.Format("UpdateLoop ran for {0}ms", timeInLock.ToString("#0.0")), MsgColors.WarnColor, true);
					}
				} else {
					if (!lockedSW.IsRunning)
						lockedSW.Start();
					double dt = TaskTimer.ToMillis(lockedSW.Elapsed);
					if (dt > 1250)
						ShowMessage(String.Format("UpdateLoop blocked for {0}ms", dt.ToString("#0.0")), MsgColors.WarnColor, true);
					else
						ShowDebugMessage(String.Format("Cannot enter UpdateLoop ({0}ms), already locked", dt.ToString("#0.0")), true);
				}

				ct.ThrowIfCancellationRequested();

				// Sleep time keeps the pass rate near _updateInterval, never below 20ms: if it
				// were 500 and the last locked pass took 120ms, it sleeps 380ms; if the pass took
				// 490ms, it sleeps 20ms.
				int timeTakenMs = (int)TaskTimer.ToMillis(fdrLoopSW.Last);
				Thread.Sleep(Math.Max(20, _updateInterval - timeTakenMs));
			}
		}
		#endregion

		/// <summary>
		/// Disposes the form's component container, if any, before the base form's cleanup.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
