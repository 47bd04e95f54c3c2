using System;
using System.Globalization;

namespace FenviRex {
    public static class Parse {
        /// <summary>
        /// This fixed UTC date is what ParseUTC returns for input it cannot parse.
        /// </summary>
        private static readonly DateTime DEFAULT_DT = new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        /// <summary>
        /// An explicit US-style culture with "." decimals and "," groups keeps parsing the same
        /// whatever the user's locale.
        /// </summary>
        public static readonly CultureInfo CI = new CultureInfo("en-US", false) {
            DateTimeFormat = new DateTimeFormatInfo() {
                DateSeparator = "/",
                TimeSeparator = ":"
            },
            NumberFormat = new NumberFormatInfo(){
                NumberDecimalSeparator = ".",
                NumberGroupSeparator = ","
            }
        };

        /// <summary>
        /// Computed once at startup from the current culture; a later culture change is not
        /// reflected.
        /// </summary>
        private static readonly bool NON_US_NF = !CI.NumberFormat.NumberDecimalSeparator.Equals(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator) || !CI.NumberFormat.NumberGroupSeparator.Equals(CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator);

        /// <summary>
        /// Parses a string date/time (FDR or CSV format).
        /// </summary>
        /// <param name="szDt">String to parse.</param>
        /// <returns>C# DateTime structure.</returns>
        public static DateTime ParseUTC(string szDt) {
            // AdjustToUniversal converts any offset in the text to UTC.
            if (!DateTime.TryParse(szDt, CI.DateTimeFormat, DateTimeStyles.AdjustToUniversal, out DateTime dt)) {
                return DEFAULT_DT.ToUniversalTime();
            }

            return dt;
        }

        /// <summary>
        /// Helper function to parse a double value
        /// </summary>
        /// <param name="szDouble">String to parse.</param>
        /// <param name="defValue">Value to return on parse error.</param>
        /// <returns>Parsed value.</returns>
        public static double ParseDouble(string szDouble, double defValue = 0) {
            // On machines with a non-US number format, the invariant US form is tried first. This
            // stops "1.5" from being read as 15 under locales that use "." for grouping.
            if (NON_US_NF && double.TryParse(szDouble, NumberStyles.Float | NumberStyles.AllowThousands, CI.NumberFormat, out double dVal))
                return dVal;
            // The current culture is tried first, then the US form. Unparsable input gives
            // defValue.
            if (!double.TryParse(szDouble, out dVal) && !double.TryParse(szDouble, NumberStyles.Float | NumberStyles.AllowThousands, CI.NumberFormat, out dVal))
                return defValue;
            return dVal;
        }

        /// <summary>
        /// Helper function to parse a hex value
        /// </summary>
        /// <param name="value">String to parse.</param>
        /// <returns>Parsed hex value</returns>
        public static uint ParseHex(string value) {
            if (string.IsNullOrEmpty(value)) return 0;
            // Only a lowercase "0x" prefix is stripped. Invalid text gives 0, so 0 also means
            // "failed".
            if (value.StartsWith("0x")) value = value.Substring(2);
            uint.TryParse(value, NumberStyles.HexNumber, CI.NumberFormat, out uint uVal);
            return uVal;
        }

        public static bool HasUSNumberFormat => !NON_US_NF;
    }
}
