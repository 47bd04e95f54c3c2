using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace FenviRex {
    /// <summary>
    /// Utility for saving/loading Form positions to/from the registry.
    /// </summary>
    public class FormPosition {
        private readonly string _regKey;

        public FormPosition(string registryKey) {
            _regKey = registryKey;
        }

        /// <summary>
        /// Save specified form's position and size to the registry
        /// </summary>
        /// <param name="frm">Form to save.</param>
        public void Save(Form frm) {
            if (frm == null) return;
            // Positions are stored as "Y,X,Width,Height", and Load expects that order.
            Rectangle rc = frm.DesktopBounds;
            // Don't save illegal positions - on Windows XP, given a window position 0,0 (and same size)
            // will save as 0,-22.  When restoring window, passing 0,-22 as RC will result in the window
            // being inset by (+ or -) 30x30 instead.
            if (rc.Y < 0 || rc.X < 0) {
                RegTools.DelValue(RegistryHive.CurrentUser, Path.Combine(_regKey, @"Windows"), frm.Name);
                return;
            }

            RegTools.Write(RegistryHive.CurrentUser, Path.Combine(_regKey, @"Windows"), frm.Name, $"{rc.Y},{rc.X},{rc.Width},{rc.Height}");
        }

        /// <summary>
        /// Load position/size from the registry and move the specified form to the stored coordinates.
        /// </summary>
        /// <param name="frm">Form to load.</param>
        /// <param name="bIgnoreSize">True to ignore size, false to size form to stored size.</param>
        public void Load(Form frm, bool bIgnoreSize) {
            // Values are stored per form under a Windows subkey, keyed by the form's Name, so
            // forms need unique names.
            string szVal = RegTools.ReadString(RegistryHive.CurrentUser, Path.Combine(_regKey, @"Windows"), frm.Name, string.Empty);
            if (string.IsNullOrEmpty(szVal))
                return;

            string[] bounds = szVal.Split(',');
            // A malformed entry is removed so that the next Save starts clean.
            if (bounds.Length != 4) {
                RegTools.DelValue(RegistryHive.CurrentUser, Path.Combine(_regKey, @"Windows"), frm.Name);
                return;
            }

            bool bInvalid = false;
            // Make sure whole window will stay on screen
            Rectangle rcWindow = new Rectangle(new Point(1, 1), new Size(frm.Width, frm.Height));
            if (int.TryParse(bounds[0], out int val)) {
                // Coordinates below 1 are rejected to match the Save rule against negative
                // positions.
                if (val < 1)
                    bInvalid = true;
                else
                    rcWindow.Y = val;
            }
            else {
                bInvalid = true;
            }

            if (int.TryParse(bounds[1], out val)) {
                if (val < 1)
                    bInvalid = true;
                else
                    rcWindow.X = val;
            }
            else {
                bInvalid = true;
            }

            if (!bIgnoreSize) {
                if (int.TryParse(bounds[2], out val))
                    rcWindow.Width = val;
                else
                    bInvalid = true;

                if (int.TryParse(bounds[3], out val))
                    rcWindow.Height = val;
                else
                    bInvalid = true;
            }

            Screen s = Screen.FromRectangle(rcWindow);
            // The window is clamped so its far edge stays inside the screen's working area. Width
            // and height of the working area are added to the screen bounds' origin.
            rcWindow.X = Math.Min(rcWindow.X, s.Bounds.X + s.WorkingArea.Width - rcWindow.Width);
            rcWindow.Y = Math.Min(rcWindow.Y, s.Bounds.Y + s.WorkingArea.Height - rcWindow.Height);
            frm.SetDesktopBounds(rcWindow.X, rcWindow.Y, rcWindow.Width, rcWindow.Height);

            // The form is still placed using the defaults before a bad entry is discarded.
            if (bInvalid) {
                RegTools.DelValue(RegistryHive.CurrentUser, Path.Combine(_regKey, @"Windows"), frm.Name);
            }
        }

        /// <summary>
        /// Ensure the entire window is visible on screen.
        /// </summary>
        /// <param name="f">Form to test.</param>
        /// <returns>True if the window was moved, false otherwise.</returns>
        public static bool EnsureVisible(Form f) {
            Rectangle rcWin = Screen.FromHandle(f.Handle).WorkingArea;

            // Only the right and bottom edges are checked, measured against the working area's
            // right and bottom edges.
            if ((f.Location.X + f.Size.Width > rcWin.Right) || (f.Location.Y + f.Size.Height > rcWin.Bottom)) {
                // The new position is at least (1,1) inside the working area even when the window
                // is larger than the screen.
                int newLeft = Math.Max(rcWin.X + 1, rcWin.Right - f.Size.Width),
                    newTop = Math.Max(rcWin.Y + 1, rcWin.Bottom - f.Size.Height);
                f.SetDesktopLocation(newLeft, newTop);
                return true;
            }

            return false;
        }
    }
}
