using System;
using System.Diagnostics.CodeAnalysis;

namespace FenviRex {
    /// <summary>
    /// Constants use feet as the common base, plus direct ratios between units.
    /// </summary>
    public static class UnitConvert {
        public const double FT_PER_M = 3.2808399;
        public const double FT_PER_SM = 5280;
        public const double FT_PER_NM = 6076.1154948;
        public const double SM_PER_NM = 0.868976242;
        public const double KG_PER_LB = 0.453592;
        public const double LB_PER_KG = 2.20462;

        /// <summary>
        /// Convert a distance to the target unit of measure.
        /// </summary>
        /// <param name="distance">Input (statute miles).</param>
        /// <param name="units">Target UOM.</param>
        /// <returns>Value representing distance using the target UOM.</returns>
        public static double Distance(double distance, DistanceUnit units) {
            switch(units) {
                // The input is in statute miles, so any unit other than NM or KM returns it
                // unchanged. Example: 100 SM is about 86.9 NM or 160.9 km.
                case DistanceUnit.NM: return distance * SM_PER_NM;
                case DistanceUnit.KM: return distance * 1.609344;
            }
            return distance;
        }

        /// <summary>
        /// Convert a weight to the target unit of measure.
        /// </summary>
        /// <param name="weight">Input.</param>
        /// <param name="units">Target UOM.</param>
        /// <returns>Value representing weight using the target UOM.</returns>
        [Obsolete]
        public static double Weight(double weight, WeightUnit units) {
            return Weight(weight, WeightUnit.LB, units);
        }

        /// <summary>
        /// Only the two weight units exist, so any real conversion goes in one direction or the
        /// other. Example: 1000 lb is about 453.6 kg.
        /// </summary>
        public static double Weight(double weight, WeightUnit from, WeightUnit to) {
            if (from == to) return weight;
            return weight * (to == WeightUnit.KG ? KG_PER_LB : LB_PER_KG);
        }

        /// <summary>
        /// Convert an altitude/flight level to the numeric representation.
        /// </summary>
        /// <param name="alt">Input value.</param>
        /// <returns>Numeric representation.</returns>
        /// <remarks>
        /// Returns 0 for in the case of an invalid flight level.
        /// </remarks>
        public static uint Altitude(string alt) {
            // Null, empty or unparsable input yields 0.
            if (string.IsNullOrEmpty(alt)) return 0;
            if (alt.StartsWith("FL", StringComparison.OrdinalIgnoreCase)) {
                uint val;
                // A failed parse leaves val at 0. Example: "FL350" gives 35000 and "FL3X" gives 0.
                uint.TryParse(alt.Substring(2), out val);
                return val * 100;
            }

            uint relativeVal;
            // Plain numbers are taken as feet; negative or signed values fail to parse and give 0.
            uint.TryParse(alt, out relativeVal);
            return relativeVal;
        }
    }
}
