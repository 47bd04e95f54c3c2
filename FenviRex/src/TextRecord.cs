using System;
using System.Collections.Generic;

namespace FenviRex
{
    /// <summary>
    /// A text record of name=value pairs, such as "ICAO=KJFK;Runway=04L;Departure=1". Pairs may
    /// be separated by ';', '|' or '&amp;'. Names are matched ignoring case; a name that is not in
    /// the record gives an empty string.
    /// </summary>
    public class TextRecord
    {
        private static readonly char[] SEPARATORS = new[] { ';', '|', '&' };
        private readonly IDictionary<string, string> _fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public TextRecord(string data)
        {
            if (string.IsNullOrWhiteSpace(data))
                return;

            bool ok = true;
            foreach (string pair in data.Split(SEPARATORS, StringSplitOptions.RemoveEmptyEntries))
            {
                int pos = pair.IndexOf('=');
                if (pos < 1)
                {
                    if (!string.IsNullOrWhiteSpace(pair))
                        ok = false;
                    continue;
                }
                _fields[pair.Substring(0, pos).Trim()] = pair.Substring(pos + 1).Trim();
            }
            Success = ok && _fields.Count > 0;
        }

        /// <summary>
        /// True when the whole text parsed into at least one name=value pair.
        /// </summary>
        public bool Success { get; private set; }

        public string this[string name]
        {
            get
            {
                string val;
                return _fields.TryGetValue(name, out val) ? val : string.Empty;
            }
        }
    }
}
