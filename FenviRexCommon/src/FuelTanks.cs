/*
 * Maps between Tank codes and display names: a code's short value indexes TANK_NAMES, and name
 * lookup scans the table in order, so the table order must match the Tank values.
 */
using System;

namespace FenviRex {
    /// <summary>
    /// Fuel tank names and codes.
    /// </summary>
    public static class FuelTanks {
        /// <summary>
        /// Maximum number of fuel tanks supported.
        /// </summary>
        public const short MAX_TANK = 10;
        static readonly string[] TANK_NAMES = { "Center", "Left Main", "Left Aux", "Left Tip", "Right Main", "Right Aux", "Right Tip", "Center 2", "Center 3", "External", "External 2" };

        public static string GetTankName(Tank t) {
            return t == Tank.Unknown ? "?" : TANK_NAMES[(short)t];
        }

        public static Tank GetTankCode(string tankName) {
            short i = 0;
            foreach (string tn in TANK_NAMES) {
                // Comparison ignores case; a name with no match, including null, falls through to
                // Tank.Unknown.
                if (tn.Equals(tankName, StringComparison.OrdinalIgnoreCase)) return (Tank)i;
                i++;
            }
            return Tank.Unknown;
        }
    }
}
