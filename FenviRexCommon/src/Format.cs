using System.Text;
using System.Windows.Forms;

namespace FenviRex {
    /// <summary>
    /// Contains UI formatting routines as well as the current UOM.
    /// </summary>
    public static class Format {
        /// <summary>
        /// These arrays are indexed by the enum's integer value, so their order must match the
        /// DistanceUnit and WeightUnit declarations.
        /// </summary>
        static readonly string[] DST_UNITS = { "mile", "nautical mile", "kilometer" };
        static readonly string[] WT_L_UNITS = { "pound", "kilogram" };
        static readonly string[] WT_S_UNITS = { "lb", "kg" };
        const long MB = 1048576;
        /// <summary>
        /// 1610612736 bytes is 1.5 × 1024³, and 65520 sits just under 64 K.
        /// </summary>
        const long MB_THRESHOLD = 1610612736;
        const long KB_THRESHOLD = 65520;

        /// <summary>
        /// Current measurement system for distance.
        /// </summary>
        public static DistanceUnit DistanceUnits { get; set; } = DistanceUnit.SM;

        /// <summary>
        /// Current measurement system for weight.
        /// </summary>
        public static WeightUnit WeightUnits { get; set; } = WeightUnit.LB;

        /// <summary>
        /// Formats the distance for UI according to the user's preference.
        /// </summary>
        /// <param name="distance">Distance in statute miles.</param>
        /// <returns>Distance formatted as a string with commas and text unit.</returns>
        public static string Distance(double distance) {
            // The value is truncated toward zero, not rounded. Example: 1.9 miles shows as "1
            // mile".
            int val = (int)UnitConvert.Distance(distance, DistanceUnits);
            StringBuilder sb = new StringBuilder(val.ToString("#,##0"));
            sb.Append(' ');
            sb.Append(DST_UNITS[(int)DistanceUnits]);
            // Pluralization uses the truncated value, so 0 gives "0 miles".
            if (val != 1) sb.Append('s');
            return sb.ToString();
        }

        /// <summary>
        /// Formats the weight for UI according to the user's preference.
        /// </summary>
        /// <param name="weight">Weight in pounds</param>
        /// <param name="useAbbr">True to use the unit's abbreviation, false for the full unit.</param>
        /// <returns>Weight formatted as a string with commas and text unit</returns>
        public static string Weight(double weight, bool useAbbr = false) {
            string[] u = useAbbr ? WT_S_UNITS : WT_L_UNITS;
            double wgt = UnitConvert.Weight(weight, WeightUnit.LB, WeightUnits);
            var sb = new StringBuilder(wgt.ToString("#,##0"));
            sb.Append(' ');
            sb.Append(u[(int)WeightUnits]);
            // The plural test uses the unrounded weight, so 0.6 lb shows as "1 pounds".
            if (wgt != 1) sb.Append('s');
            return sb.ToString();
        }

        /// <summary>
        /// Formats an airport for UI.
        /// </summary>
        /// <param name="a">Airport to format.</param>
        /// <returns>Airport formatted with a 'Name (code)' scheme.</returns>
        public static string Airport(Airport a) {
            // a must not be null here, even though Code accepts null.
            StringBuilder sb = new StringBuilder(a.Name);
            sb.Append(" (");
            sb.Append(Code(a));
            sb.Append(')');

            return sb.ToString();
        }

        /// <summary>
        /// Formats an airport code for string display
        /// </summary>
        public static string Code(Airport a) {
            return a == null ? string.Empty : a.ICAO;
        }

        /// <summary>
        /// Converts the input to a displayable string, includes conversion to K and M for large numbers.
        /// </summary>
        public static string Data(long data) {
            // Values above the threshold are shown in MB and those above 65520 in KB. Example:
            // 100000 gives "97.66K". The float math loses precision on very large values.
            if( data > MB_THRESHOLD) 
                return ((data * 1.0f)/MB).ToString("#,##0.00") + "M";
            if(data > KB_THRESHOLD)
                return ((data * 1.0f)/1024).ToString("#,##0.00") + "K";
            return data.ToString("#,##0");
        }
    }
}
