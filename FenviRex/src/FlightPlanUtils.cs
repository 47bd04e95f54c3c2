/*
 * Opens and saves flight plans through Windows file dialogs. Only the format handlers whose
 * Simulators list holds the configured simulator version take part. Open offers their file
 * filters, then hands the chosen file to each reader until one returns a plan. Save needs
 * departure and arrival airports in Main.info, picks a writer by the typed extension, deletes any
 * existing file and writes. Both remember the folder in SavedFlightsPath, and failures are logged
 * through Main.LogError instead of being thrown.
 */
namespace FenviRex
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows.Forms;

    public static class FlightPlanUtils
    {
        /// <summary>
        /// The array order decides which reader Open tries first. A later reader is used only when
        /// every earlier one returns null.
        /// </summary>
        private static readonly IEnumerable<FlightPlanReader> _readers = new FlightPlanReader[]
                                                                         {
                                                                             new FS9PlanHandler(),
                                                                             new FSXPlanHandler(),
                                                                             new SBPlanHandler(),
                                                                             new VPilotPlanHandler(),
                                                                             new XP9PlanHandler(),
                                                                             new LDS767PlanHandler()
                                                                         };

        /// <summary>
        /// Separate instances of the same handler types serve as writers. Their order matters only
        /// when two writers share an extension, because the first match wins in Save.
        /// </summary>
        private static readonly IEnumerable<FlightPlanWriter> _writers = new FlightPlanWriter[]
                                                                         {
                                                                             new FS9PlanHandler(),
                                                                             new FSXPlanHandler(),
                                                                             new SBPlanHandler(),
                                                                             new VPilotPlanHandler(),
                                                                             new XP9PlanHandler(),
                                                                             new LDS767PlanHandler()
                                                                         };

        public static FlightPlan Open()
        {
            IList<FlightPlanReader> readers = new List<FlightPlanReader>();
            SimVersion simVersion = Main.config.SimBridge.SimulatorVersion;
            // If no reader lists the current simulator, the dialog gets an empty filter and Open
            // returns null after the user picks a file.
            foreach (FlightPlanReader r in _readers)
            {
                if (r.Simulators.Contains(simVersion))
                {
                    readers.Add(r);
                }
            }

            OpenFileDialog fd = new OpenFileDialog();
            fd.AutoUpgradeEnabled = true;
            fd.ShowReadOnly = false;
            fd.CheckPathExists = true;
            fd.CheckFileExists = true;
            fd.Title = "Open Flight Plan";
            IDictionary<string, string> filterOpt = new Dictionary<string, string>();
            foreach (FlightPlanReader r in readers)
            {
                // Filters are keyed by extension, so handlers sharing an extension give one dialog
                // entry: the later handler's filter.
                filterOpt[r.Extension] = r.FileFilter;
            }

            fd.Filter = string.Join("|", filterOpt.Values);
            // Starts in the simulator files folder when it exists, otherwise in the last folder a
            // plan was opened from or saved to.
            if (Directory.Exists(Main.config.FSFiles))
            {
                fd.InitialDirectory = Main.config.FSFiles;
            }
            else if (!string.IsNullOrEmpty(Main.config.SavedFlightsPath) && Directory.Exists(Main.config.SavedFlightsPath))
            {
                fd.InitialDirectory = Main.config.SavedFlightsPath;
            }

            if (fd.ShowDialog() != DialogResult.OK)
            {
                // Cancelling leaves SavedFlightsPath unchanged.
                return null;
            }

            try
            {
                FlightPlan fp = null;
                // Readers that do not recognise the file return null; the vPilot reader, for
                // example, rejects names not ending in .vfp. If none accepts it, fp stays null,
                // yet the folder below is still remembered.
                foreach (FlightPlanReader r in readers)
                {
                    r.FileName = fd.FileName;
                    fp = r.Open();
                    if (fp != null)
                    {
                        break;
                    }
                }

                Main.config.SavedFlightsPath = Path.GetDirectoryName(fd.FileName);
                return fp;
            }
            catch (Exception ex)
            {
                Main.LogError(new Error("Cannot load Flight Plan", ex), true);
                // Exceptions thrown by any reader are logged here and the caller gets null, as
                // with a cancelled dialog.
                return null;
            }
        }

        public static void Save()
        {
            // Both airports are needed because the default file name below and the writers use
            // their ICAO codes. Without them the method does nothing.
            if (Main.info.AirportD == null || Main.info.AirportA == null)
            {
                return;
            }

            IList<FlightPlanWriter> writers = new List<FlightPlanWriter>();
            SimVersion simVersion = Main.config.SimBridge.SimulatorVersion;
            foreach (FlightPlanWriter r in _writers)
            {
                if (r.Simulators.Contains(simVersion))
                {
                    writers.Add(r);
                }
            }

            SaveFileDialog fd = new SaveFileDialog();
            fd.OverwritePrompt = true;
            fd.AutoUpgradeEnabled = true;
            fd.Title = "Save Flight Plan";
            IDictionary<string, string> filterOpt = new Dictionary<string, string>();
            foreach (FlightPlanWriter r in writers)
            {
                filterOpt[r.Extension] = r.FileFilter;
            }

            fd.Filter = string.Join("|", filterOpt.Values);
            // With departure KJFK and arrival EGLL, for example, the suggested name is
            // "KJFK-EGLL".
            fd.FileName = Main.info.AirportD.ICAO + "-" + Main.info.AirportA.ICAO;
            if (!string.IsNullOrEmpty(Main.config.SavedFlightsPath))
            {
                fd.InitialDirectory = Main.config.SavedFlightsPath;
            }

            if (fd.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            FlightPlanWriter writer = null;
            // TrimStart drops the leading dot; a name with no extension gives an empty string.
            string ext = Path.GetExtension(fd.FileName).TrimStart('.');
            // An exact extension match, ignoring case, wins at once. The filter test only holds
            // when a single writer was offered, because fd.Filter is then exactly its FileFilter.
            // That lone writer is then used for a name with any other extension or none.
            foreach (FlightPlanWriter r in writers)
            {
                if (r.Extension.Equals(ext, StringComparison.InvariantCultureIgnoreCase))
                {
                    writer = r;
                    break;
                }
                else if (r.FileFilter == fd.Filter)
                {
                    writer = r;
                }
            }

            if (writer == null)
            {
                // The extension shown may be empty when the typed name had none.
                MessageBox.Show(string.Format("Unknown file extension - {0}", ext), "Unknown Flight Plan Type", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            try
            {
                writer.FileName = fd.FileName;
                // The dialog has confirmed any overwrite: the INI writers would merge into the old
                // file and the X-Plane writer refuses an existing one.
                File.Delete(fd.FileName);
                writer.Save(Main.info);
                // The folder is remembered only after the write succeeds.
                Main.config.SavedFlightsPath = Path.GetDirectoryName(fd.FileName);
            }
            catch (Exception ex)
            {
                // A failed delete or write is logged, and SavedFlightsPath keeps its earlier
                // value.
                Main.LogError(new Error("Cannot save Flight Plan", ex), true);
            }
        }
    }
}
