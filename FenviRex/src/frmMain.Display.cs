using System;
using System.Windows.Forms;

namespace FenviRex
{
    public partial class frmMain : Form
    {
        /// <summary>
        /// The position the last UpdateDisplay handled, so a position is handled once.
        /// </summary>
        private PositionData _displayedPos;

        /// <summary>
        /// Set once a lost-connection message has been shown, so the update loop does not repeat
        /// it on every pass; the loop clears it when positions arrive again.
        /// </summary>
        private bool suppressErrors = false;

        /// <summary>
        /// Runs on the UI thread for each position the update loop reads: passes it to
        /// UpdateHandler with the position handled before it, and refreshes the status bar. The
        /// loop posts this with BeginInvoke, so it does not wait here while holding fdrLock.
        /// </summary>
        private void UpdateDisplay()
        {
            PositionData pos = Main.pos, lastPos = _displayedPos;
            if ((pos == null) || (pos == lastPos) || !Main.info.InFlight)
                return;

            _displayedPos = pos;
            UpdateHandler(lastPos, pos);
            if (Main.info.InFlight && !pauseStatus)
                sbMain.Items[(int)StatusSegments.Status].Text = String.Format("Status: Recording ({0} Positions)", Main.positions.Size);
        }

        /// <summary>
        /// Shows a connection error once, then only as a debug message until suppressErrors is cleared.
        /// </summary>
        private void suppressConnectionErrorMessages(string msg)
        {
            if (suppressErrors)
            {
                ShowDebugMessage(msg, true);
                return;
            }

            suppressErrors = true;
            ShowMessage(msg, MsgColors.ErrorColor, true);
        }

        /// <summary>
        /// Refills the Virtual Airline choices from the configuration; shown only when there is one.
        /// </summary>
        /// <param name="keepSelection">TRUE to keep the flight's Virtual Airline selected</param>
        public void UpdateVirtualAirline(bool keepSelection)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<bool>(UpdateVirtualAirline), keepSelection);
                return;
            }

            Main.SetComboChoices(cboVA, Main.config.VirtualAirlines, keepSelection ? (object)Main.info.VA : "-", "-");
            lblVA.Visible = cboVA.Items.Count > 1;
            cboVA.Visible = cboVA.Items.Count > 1;
        }
    }
}
