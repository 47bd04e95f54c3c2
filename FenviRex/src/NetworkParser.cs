using System;

namespace FenviRex
{
    /// <summary>
    /// Reads an online network from its display or saved name.
    /// </summary>
    public static class NetworkParser
    {
        /// <summary>
        /// Parses a network name, ignoring case. "-", an empty text and unknown names give None;
        /// "Offline" and "FlightSim" give Offline.
        /// </summary>
        public static OnlineNetwork Parse(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
                return OnlineNetwork.None;

            name = name.Trim();
            if (name.Equals("FlightSim", StringComparison.OrdinalIgnoreCase))
                return OnlineNetwork.Offline;

            OnlineNetwork net;
            if (Enum.TryParse(name, true, out net) && Enum.IsDefined(typeof(OnlineNetwork), net))
                return net;

            return OnlineNetwork.None;
        }
    }
}
