using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace FenviRex
{
    public partial class frmFSVersion : Form
    {
        public SimVersion Simulator { get; private set; } = SimVersion.Invalid;
        public ushort FSVersionCount { get; private set; }

        // List of Simulator Profiles my Bridges can support
        private readonly List<SimVersion> _availableSims = new List<SimVersion>();

        public frmFSVersion()
        {
            this.InitializeComponent();

            // Holds the most recently detected simulator; it stays Invalid if nothing is found.
            var sim = SimVersion.Invalid;

            // Get List of all expected Simulators that Bridges can support
            foreach (var b in Main.config.Bridges)
            {
                // Duplicates are harmless: the list is only ever queried with Contains.
                _availableSims.AddRange(b.Simulators);
            }

            // Establish Microsoft Flight Simulator X status
            if (!string.IsNullOrEmpty(this.FSXPath) && _availableSims.Contains(SimVersion.FSX))
            {
                // Counts only simulators that are both installed and supported by some Bridge.
                this.FSVersionCount++;
                sim = SimVersion.FSX;
                // The path property is read again here, so the registry and disk are checked a
                // second time.
                this.lblFSXPath.Text = this.FSXPath;
                // Every branch must set the Tag, because the radio handlers and
                // chkRemoteSim_CheckedChanged unbox it as SimStatus.
                this.rbFSX.Tag = new SimStatus(SimVersion.FSX, true, true);
            }
            else
            {
                // Microsoft Flight Simulator X has not been installed
                if (_availableSims.Contains(SimVersion.FSX))
                {
                    this.lblFSX.Text = "Microsoft Flight Simulator X is not installed on your system.";
                }
                else
                {
                    this.lblFSX.Text = "No Bridge supporting Microsoft Flight Simulator X was found.";
                }
                this.lblFSX.Enabled = false;
                this.lblFSXPath.Visible = false;
                this.rbFSX.Enabled = false;
                this.rbFSX.Visible = false;
                this.rbFSX.TabStop = false;
                // The third argument records Bridge support separately from installation. The
                // remote option can then show an uninstalled simulator, but enables it only when a
                // Bridge supports it.
                this.rbFSX.Tag = new SimStatus(SimVersion.FSX, false, _availableSims.Contains(SimVersion.FSX));
            }

            // Establish Lockheed-Martin Prepar3Dv4 status
            if (!string.IsNullOrEmpty(this.P3Dv4Path) && _availableSims.Contains(SimVersion.P3Dx64))
            {
                this.FSVersionCount++;
                sim = SimVersion.P3Dx64;
                this.lblP3Dv4Path.Text = this.P3Dv4Path;
                this.rbP3Dv4.Tag = new SimStatus(SimVersion.P3Dx64, true, true);
            }
            else
            {
                // Lockheed-Martin Prepar3D has not been installed
                if (_availableSims.Contains(SimVersion.P3Dx64))
                {
                    this.lblP3Dv4.Text = "Lockheed-Martin Prepar3D/64 is not installed on your system.";
                }
                else
                {
                    this.lblP3Dv4.Text = "No Bridge supporting Lockheed-Martin Prepar3D/64 was found.";
                }
                this.lblP3Dv4.Enabled = false;
                this.lblP3Dv4Path.Visible = false;
                this.rbP3Dv4.Enabled = false;
                this.rbP3Dv4.Visible = false;
                this.rbP3Dv4.TabStop = false;
                this.rbP3Dv4.Tag = new SimStatus(SimVersion.P3Dx64, false, _availableSims.Contains(SimVersion.P3Dx64));
            }

            // Establish Lockheed-Martin Prepar3D status
            if (!string.IsNullOrEmpty(this.P3DPath) && _availableSims.Contains(SimVersion.P3D))
            {
                this.FSVersionCount++;
                sim = SimVersion.P3D;
                this.lblP3DPath.Text = this.P3DPath;

                this.rbP3D.Tag = new SimStatus(SimVersion.P3D, true, true);
            }
            else
            {
                // Lockheed-Martin Prepar3D has not been installed
                if (_availableSims.Contains(SimVersion.P3D))
                {
                    this.lblP3D.Text = "Lockheed-Martin Prepar3D is not installed on your system.";
                }
                else
                {
                    this.lblP3D.Text = "No Bridge supporting Lockheed-Martin Prepar3D was found.";
                }
                this.lblP3D.Enabled = false;
                this.lblP3DPath.Visible = false;
                this.rbP3D.Enabled = false;
                this.rbP3D.Visible = false;
                this.rbP3D.TabStop = false;
                this.rbP3D.Tag = new SimStatus(SimVersion.P3D, false, _availableSims.Contains(SimVersion.P3D));
            }

            // Establish Microsoft Flight Simulator 2004/9 status
            if (!string.IsNullOrEmpty(this.FS9Path) && _availableSims.Contains(SimVersion.FS9))
            {
                this.FSVersionCount++;
                sim = SimVersion.FS9;
                this.lblFS9Path.Text = this.FS9Path;

                this.rbFS9.Tag = new SimStatus(SimVersion.FS9, true, true);
            }
            else
            {
                // Microsoft Flight Simulator 2004 has not been installed
                if (_availableSims.Contains(SimVersion.FS9))
                {
                    this.lblFS9.Text = "Microsoft Flight Simulator 2004 is not installed on your system.";
                }
                else
                {
                    this.lblFS9.Text = "No Bridge supporting Microsoft Flight Simulator 2004 was found.";
                }
                this.lblFS9.Enabled = false;
                this.lblFS9Path.Visible = false;
                this.rbFS9.Enabled = false;
                this.rbFS9.Visible = false;
                this.rbFS9.TabStop = false;
                this.rbFS9.Tag = new SimStatus(SimVersion.FS9, false, _availableSims.Contains(SimVersion.FS9));
            }

            // Establish Laminar X-Plane 10 status
            if (!string.IsNullOrEmpty(this.XP10Path) && _availableSims.Contains(SimVersion.XP10))
            {
                this.FSVersionCount++;
                sim = SimVersion.XP10;
                this.lblXP10Path.Text = this.XP10Path;

                this.rbXP10.Tag = new SimStatus(sim, true, true);
            }
            else
            {
                // Laminar Research X-Plane 10 has not been installed
                if (_availableSims.Contains(SimVersion.XP10))
                {
                    this.lblXP10.Text = "X-Plane 10 is not installed on your system.";
                }
                else
                {
                    this.lblXP10.Text = "No Bridge supporting X-Plane 10 was found.";
                }
                this.lblXP10.Enabled = false;
                this.lblXP10Path.Visible = false;
                this.rbXP10.Enabled = false;
                this.rbXP10.Visible = false;
                this.rbXP10.TabStop = false;
                this.rbXP10.Tag = new SimStatus(SimVersion.XP10, false, _availableSims.Contains(SimVersion.XP10));
            }

            // Establish Laminar X-Plane 11 status
            if (!string.IsNullOrEmpty(this.XP11Path) && _availableSims.Contains(SimVersion.XP11))
            {
                this.FSVersionCount++;
                sim = SimVersion.XP11;
                this.lblXP11Path.Text = this.XP11Path;

                this.rbXP11.Tag = new SimStatus(sim, true, true);
            }
            else
            {
                // Laminar Research X-Plane 11 has not been installed
                if (_availableSims.Contains(SimVersion.XP11))
                {
                    this.lblXP11.Text = "X-Plane 11 is not installed on your system.";
                }
                else
                {
                    this.lblXP11.Text = "No Bridge supporting X-Plane 11 was found.";
                }
                this.lblXP11.Enabled = false;
                this.lblXP11Path.Visible = false;
                this.rbXP11.Enabled = false;
                this.rbXP11.Visible = false;
                this.rbXP11.TabStop = false;
                this.rbXP11.Tag = new SimStatus(SimVersion.XP11, false, _availableSims.Contains(SimVersion.XP11));
            }

            // Establish Microsoft Flight Simulator 2020 status
            if (!string.IsNullOrEmpty(this.MSFSPath) && _availableSims.Contains(SimVersion.MSFS_20))
            {
                this.FSVersionCount++;
                sim = SimVersion.MSFS_20;
                this.lblFS2020Path.Text = this.MSFSPath;
                // This branch is entered only when the Contains check is true, so the last
                // argument is always true here.
                this.rbMSFS.Tag = new SimStatus(SimVersion.MSFS_20, true, _availableSims.Contains(SimVersion.MSFS_20));
            }
            else
            {
                // Microsoft Flight Simulator 2020 has not been installed
                if (_availableSims.Contains(SimVersion.MSFS_20))
                {
                    this.lblFS2020.Text = "Microsoft Flight Simulator 2020 is not installed on your system.";
                }
                else
                {
                    this.lblFS2020.Text = "No Bridge supporting Microsoft Flight Simulator 2020 was found.";
                }
                this.lblFS2020.Enabled = false;
                this.lblFS2020Path.Visible = false;
                this.rbMSFS.Enabled = false;
                this.rbMSFS.Visible = false;
                this.rbMSFS.TabStop = false;
                this.rbMSFS.Tag = new SimStatus(SimVersion.MSFS_20, false, _availableSims.Contains(SimVersion.MSFS_20));
            }

            // Simulator is set only when at least one simulator was found. It then holds the last
            // match in check order (FSX, P3Dv4, P3D, FS9, XP10, XP11, MSFS), so with FSX and XP11
            // both found, XP11 is preselected. No radio button is checked here, so the user must
            // still click one.
            if (this.FSVersionCount > 0)
            {
                this.Simulator = sim;
            }
            // Nothing installed here: offer every simulator a loaded Bridge supports, as for a remote simulator
            else this.chkRemoteSim.Checked = true;
        }

        /// <summary>Retrieves the path where X-Plane 10 is installed.</summary>
        /// <returns>A <see cref="string"/> containing the path where X-Plane 10 is installed; otherwise, <see cref="String.Empty"/>.</returns>
        public string XP10Path
        {
            get
            {
                // Each read queries the installation again; nothing is cached.
                return Configuration.GetXPlanePath(10);
            }
        }

        /// <summary>Retrieves the path where X-Plane 11 is installed.</summary>
        /// <returns>A <see cref="string"/> containing the path where X-Plane 11 is installed; otherwise, <see cref="String.Empty"/>.</returns>
        public string XP11Path
        {
            get
            {
                return Configuration.GetXPlanePath(11);
            }
        }

        /// <summary>Retrieves the path where Microsoft Flight Simulator 2004 is installed.</summary>
        /// <returns>A <see cref="string"/> containing the path where Microsoft Flight Simulator 2004 is installed; otherwise, <see cref="String.Empty"/>.</returns>
        /// <restimpl><para>
        /// Under Windows, game installation paths are stored under the following registry key&#58;
        /// HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Microsoft Games\Flight Simulator\9.0\EXE Path</para>
        /// </restimpl>
        public string FS9Path
        {
            get
            {
                // Try Flight Simulator 2004
                var s = RegTools.ReadString(RegistryHive.LocalMachine, Path.Combine("SOFTWARE", "Microsoft", "Microsoft Games", "Flight Simulator", "9.0"), "EXE Path",
                    string.Empty, RegistryView.Registry32);
                // An empty result means not installed. A registry value that points to a missing
                // folder, or to a folder without the executable, is also treated as absent.
                if (string.IsNullOrEmpty(s)) return string.Empty;
                if (!Directory.Exists(s)) return string.Empty;
                if (!File.Exists((Path.Combine(s, "FS9.exe")))) return string.Empty;
                return s;
            }
        }

        /// <summary>Retrieves the path where Microsoft Flight Simulator X is installed.</summary>
        /// <returns>A <see cref="string"/> containing the path where Microsoft Flight Simulator X is installed; otherwise, <see cref="String.Empty"/>.</returns>
        /// <restimpl><para>
        /// Under Windows, game installation paths are stored under the following registry key&#58;
        /// HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Microsoft Games\Flight Simulator\10.0\SetupPath</para>
        /// </restimpl>
        public string FSXPath
        {
            get
            {
                // Try Flight Simulator X
                var s = RegTools.ReadString(RegistryHive.LocalMachine, Path.Combine("SOFTWARE", "Microsoft", "Microsoft Games", "Flight Simulator", "10.0"), "SetupPath",
                    string.Empty, RegistryView.Registry32);
                if (string.IsNullOrEmpty(s)) return string.Empty;
                if (!Directory.Exists(s)) return string.Empty;
                if (!File.Exists((Path.Combine(s, "fsx.exe")))) return string.Empty;
                return s;
            }
        }

        /// <summary>Retrieves the path where Lockheed-Martin Prepar3D is installed.</summary>
        /// <returns>A <see cref="string"/> containing the path where Lockheed-Martin Prepar3D is installed; otherwise, <see cref="String.Empty"/>.</returns>
        /// <restimpl><para>
        /// Under Windows, game installation paths are stored under the following registry key&#58;
        /// HKEY_LOCAL_MACHINE\SOFTWARE\Lockheed Martin\Prepar3D v3\SetupPath</para>
        /// </restimpl>
        public string P3DPath
        {
            get
            {
                // Try Prepar3D v3
                var s = RegTools.ReadString(RegistryHive.LocalMachine, Path.Combine("SOFTWARE", "Lockheed Martin", "Prepar3D v3"), "SetupPath",
                    string.Empty, RegistryView.Registry32);
                // The lookup falls back from v3 to v2 and then to the v1 key when a value is
                // missing or its folder does not exist. The first existing folder wins, even if a
                // later check fails.
                if (string.IsNullOrEmpty(s) || !Directory.Exists(s))
                {
                    s = RegTools.ReadString(RegistryHive.LocalMachine, Path.Combine("SOFTWARE", "Lockheed Martin", "Prepar3D v2"),
                        "SetupPath", string.Empty, RegistryView.Registry32);
                }

                if (string.IsNullOrEmpty(s) || !Directory.Exists(s))
                {
                    // Try Prepar3D v1
                    s = RegTools.ReadString(RegistryHive.LocalMachine, Path.Combine("SOFTWARE", "LockheedMartin", "Prepar3D"), "SetupPath",
                        string.Empty, RegistryView.Registry32);
                }

                if (string.IsNullOrEmpty(s)) return string.Empty;
                if (!Directory.Exists(s)) return string.Empty;
                if (!File.Exists((Path.Combine(s, "Prepar3D.exe")))) return string.Empty;
                return s;
            }
        }

        /// <summary>Retrieves the path where Lockheed-Martin Prepar3D 64-bit is installed.</summary>
        /// <returns>A <see cref="string"/> containing the path where Lockheed-Martin Prepar3D 64-bit version is installed; otherwise, <see cref="String.Empty"/>.</returns>
        /// <restimpl><para>
        /// Under Windows, game installation paths are stored under the following registry key&#58;
        /// HKEY_LOCAL_MACHINE\SOFTWARE\Lockheed Martin\Prepar3D v4\SetupPath</para>
        /// </restimpl>
        public string P3Dv4Path
        {
            get
            {
                // Try Prepar3D v4
                var s = RegTools.ReadString(RegistryHive.LocalMachine, Path.Combine("SOFTWARE", "Lockheed Martin", "Prepar3D v4"), "SetupPath",
                    string.Empty, RegistryView.Registry64);
                if (string.IsNullOrEmpty(s) || !Directory.Exists(s))
                {
                    s = RegTools.ReadString(RegistryHive.LocalMachine, Path.Combine("SOFTWARE", "Lockheed Martin", "Prepar3D v5"), "SetupPath",
                        string.Empty, RegistryView.Registry64);
                }
                // Only the last key read is validated. If v4 exists as a folder but lacks
                // Prepar3D.exe, v5 is not tried.
                if (string.IsNullOrEmpty(s)) return string.Empty;
                if (!Directory.Exists(s)) return string.Empty;
                if (!File.Exists((Path.Combine(s, "Prepar3D.exe")))) return string.Empty;
                return s;
            }
        }

        /// <summary>Retrieves the path where Microsoft Flight Simulator 2020 is installed.</summary>
        /// <returns>A <see cref="string"/> containing the path where Microsoft Flight Simulator is installed; otherwise, <see cref="String.Empty"/>.</returns>
        /// <restimpl>
        /// <para>Under Windows, Microsoft Flight Simulator 2020 runs in a user account sandbox from a location like...
        /// <c>%LOCALAPPDATA%/Packages/Microsoft.FlightSimulator_8wekyb3d8bbwe/LocalCache</c>.  Because a third-party
        /// cannot know the value of the Microsoft.FlightSimulator_8wekyb3d8bbwe component, this property will search the
        /// registry for the correct name.  If it can be found, the search continues.  If not, the value of this property
        /// will be <see cref="string.Empty"/>.</para>
        /// </restimpl>
        public string MSFSPath
        {
            get
            {
                // A Flight Simulator folder under roaming AppData is accepted as soon as the
                // folder exists, with no executable check.
                var s = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Microsoft Flight Simulator");

                if (Directory.Exists(s)) return s;

                var isMSFS = false;

                // Inspect the registry for a Publisher="Microsoft Studios" and Description="Microsoft Flight Simulator"
                var Classes = RegTools.GetSubKeys(RegistryHive.CurrentUser, Path.Combine("SOFTWARE", "Classes"), RegistryView.Default);
                string appModelID = null;
                // The scan enumerates every key under the current user's SOFTWARE\Classes. It
                // stops at the first "App"-prefixed key whose company and description both match,
                // ignoring case.
                foreach (var s1 in Classes)
                {
                    if (s1.StartsWith("App"))
                    {
                        // This is a possibility, Look inside for a value of Publisher="Microsoft Studios" and Description="Microsoft Flight Simulator"
                        var path = Path.Combine("SOFTWARE", "Classes", s1, "Application");
                        // isMSFS is overwritten for each candidate key, so it reflects only the
                        // key currently being inspected.
                        isMSFS = string.Equals("Microsoft Studios", RegTools.ReadString(RegistryHive.CurrentUser, path, "ApplicationCompany",
                            string.Empty, RegistryView.Default), StringComparison.InvariantCultureIgnoreCase);
                        var b1 = isMSFS && string.Equals("Microsoft Flight Simulator", RegTools.ReadString(RegistryHive.CurrentUser, path, "ApplicationDescription",
                            string.Empty, RegistryView.Default), StringComparison.InvariantCultureIgnoreCase);
                        if (isMSFS && b1)
                        {
                            // We're there - we need to read the AppUserModelID
                            appModelID =
                                RegTools.ReadString(RegistryHive.CurrentUser, path, "AppUserModelID", string.Empty, RegistryView.Default);
                            // Strip the "!App" suffix
                            if (!appModelID.EndsWith("!App")) break;
                            // Removes the 4-character "!App" suffix. For example, "Pkg_id!App" (10
                            // characters) becomes "Pkg_id".
                            appModelID = appModelID.Substring(0, appModelID.Length - 4);
                            break;
                        }
                    }
                }

                // Empty means no matching key was found, or the matched key had no AppUserModelID.
                if (string.IsNullOrEmpty(appModelID)) return string.Empty; // We failed
                s = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Packages", appModelID, "LocalCache");
                // The package LocalCache folder must exist; otherwise the simulator is reported as
                // not installed.
                return Directory.Exists(s) ? s : string.Empty;
            }
        }

        /// <summary>
        /// Releases designer components, then clears the shared static reference so that a new
        /// instance can be created later.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }

            // Drop the static instance on our way out
            FenviRex.Forms.Version = null;

            // Call base if necessary...
            base.Dispose( disposing );
        }

        private void frmFSVersion_Load(object sender, EventArgs e)
        {
            // Images come from the shared resource manager. If a resource is missing or is not an
            // Image, "as" yields null and the box stays empty.
            this.imgFSX.Image = Main.rsrcMgr.GetObject("box_fsx") as System.Drawing.Image;
            this.imgP3D.Image = Main.rsrcMgr.GetObject("box_p3d") as System.Drawing.Image;
            this.imgP3Dv4.Image = Main.rsrcMgr.GetObject("box_p3dv4") as System.Drawing.Image;
            this.imgFS9.Image = Main.rsrcMgr.GetObject("box_fs2004") as System.Drawing.Image;
            this.imgXP10.Image = Main.rsrcMgr.GetObject("box_xp10") as System.Drawing.Image;
            this.imgXP11.Image = Main.rsrcMgr.GetObject("box_xp11") as System.Drawing.Image;
            this.imgFS2020.Image = Main.rsrcMgr.GetObject("box_fs2020") as System.Drawing.Image;
            // Focus goes to OK, so Enter closes the dialog. The close is still refused until a
            // simulator is chosen.
            this.btnOK.Focus();
        }
        /// <summary>
        /// This veto applies to every way of closing the form, including the title bar. The dialog
        /// cannot be dismissed without a selection.
        /// </summary>
        private void frmFSVersion_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.Simulator == SimVersion.Invalid && _availableSims.Count > 0)
            {
                MessageBox.Show("Please select a Simulator.", "No Simulator Selected",
                    MessageBoxButtons.OK, MessageBoxIcon.Stop);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Remote mode shows every row, since a simulator on another machine cannot be detected
        /// here. Enabled still follows Bridge support, so unsupported simulators stay greyed out
        /// either way.
        /// </summary>
        private void chkRemoteSim_CheckedChanged(object sender, EventArgs e)
        {
            var remote = this.chkRemoteSim.Checked;
            var status = (SimStatus) this.rbFS9.Tag;
            // When remote is cleared, rows for simulators not installed here are hidden again.
            this.rbFS9.Visible = remote || status.Installed;
            this.rbFS9.Enabled = status.Supported;

            status = (SimStatus) this.rbFSX.Tag;
            this.rbFSX.Visible = remote || status.Installed;
            this.rbFSX.Enabled = status.Supported;

            status = (SimStatus) this.rbP3D.Tag;
            this.rbP3D.Visible = remote || status.Installed;
            this.rbP3D.Enabled = status.Supported;

            status = (SimStatus) this.rbP3Dv4.Tag;
            this.rbP3Dv4.Visible = remote || status.Installed;
            this.rbP3Dv4.Enabled = status.Supported;

            status = (SimStatus) this.rbXP10.Tag;
            this.rbXP10.Visible = remote || status.Installed;
            this.rbXP10.Enabled = status.Supported;

            status = (SimStatus) this.rbXP11.Tag;
            this.rbXP11.Visible = remote || status.Installed;
            this.rbXP11.Enabled = status.Supported;

            status = (SimStatus) this.rbMSFS.Tag;
            this.rbMSFS.Visible = remote || status.Installed;
            this.rbMSFS.Enabled = status.Supported;
        }

        /// <summary>
        /// Shared by all simulator radio buttons. Each button's Tag must be a SimStatus.
        /// </summary>
        private void rbSim_CheckedChanged(object sender, EventArgs e)
        {
            var rb = sender as RadioButton;
            var status = (SimStatus) rb.Tag;
            // CheckedChanged also fires on the button being unchecked. Only the newly checked one
            // updates the selection.
            if (rb.Checked) this.Simulator = status.Version;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Closing runs FormClosing, which cancels the close if no simulator was picked.
            this.Close();
        }
    }
}
