using System.Collections.Generic;

namespace FenviRex
{
    /// <summary>
    /// A virtual airline the user flies for, with the equipment codes and airports it limits
    /// flights to. Empty lists mean no limit.
    /// </summary>
    public class VirtualAirline
    {
        private readonly List<string> _eqCodes = new List<string>();
        private readonly List<Airport> _airports = new List<Airport>();

        public int ID { get; set; }

        /// <summary>
        /// The user's id at this airline.
        /// </summary>
        public string UserID { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Adds an equipment ICAO code once; an empty code is ignored.
        /// </summary>
        public void AddEquipmentCode(string code)
        {
            if (!string.IsNullOrWhiteSpace(code) && !_eqCodes.Contains(code.Trim().ToUpperInvariant()))
                _eqCodes.Add(code.Trim().ToUpperInvariant());
        }

        /// <summary>
        /// Adds an airport once; null, for an airport not known here, is ignored.
        /// </summary>
        public void Add(Airport a)
        {
            if (a != null && !_airports.Contains(a))
                _airports.Add(a);
        }

        public ICollection<string> EquipmentCodes
        {
            get { return _eqCodes.AsReadOnly(); }
        }

        public ICollection<Airport> Airports
        {
            get { return _airports.AsReadOnly(); }
        }

        public override string ToString()
        {
            return Name ?? string.Empty;
        }
    }
}
