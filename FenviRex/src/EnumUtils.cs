using System;

namespace FenviRex
{
    /// <summary>
    /// Enum helpers.
    /// </summary>
    public static class EnumUtils
    {
        /// <summary>
        /// Parses an enum name or number, ignoring case. An empty or unknown entry gives the
        /// enum's default (zero) value instead of throwing.
        /// </summary>
        public static T Parse<T>(string value) where T : struct
        {
            T result;
            if (!string.IsNullOrEmpty(value) && Enum.TryParse(value.Trim(), true, out result) && Enum.IsDefined(typeof(T), result))
                return result;

            return default(T);
        }
    }
}
