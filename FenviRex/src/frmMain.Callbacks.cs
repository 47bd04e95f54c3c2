/*
 * Holds a menu field, a handler that logs a debug message when a map update task reports success,
 * a message delegate type and a two-value tab enum for the main form.
 */
#region Using directives

using System;
using System.Drawing;
using System.Net.NetworkInformation;
using System.Runtime.Versioning;
using System.Security;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows.Forms;

#endregion Using directives

namespace FenviRex {
    public partial class frmMain : System.Windows.Forms.Form {
        private ToolStripMenuItem mnuSaveFlightPlan;

        /// <summary>
        /// Reading Result waits for the task to finish and rethrows any failure inside an
        /// AggregateException; a false result logs nothing.
        /// </summary>
        private void OnMapUpdateSent(Task<bool> tr) {
            if(tr.Result) { 
                ShowDebugMessage("Sent map update to fenviRex", true);
            }
        }

        private delegate void ShowMessageCallback(string msg, Color c, bool writeToLog);

        /// <summary>
        /// Backed by byte, with explicit values 0 and 1.
        /// </summary>
        internal enum TabPages : byte {
            Status = 0,
            Progress = 1,
        }
    }
}
