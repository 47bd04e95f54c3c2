using System.Collections.Generic;

namespace FenviRex
{
    /// <summary>
    /// A flight read back from a saved flight file: aircraft, flight information, the last
    /// position and the recorded positions.
    /// </summary>
    public class SavedFlight
    {
        private readonly List<PositionData> _positions = new List<PositionData>();

        public AircraftInfo AircraftData { get; set; }

        public FlightData FlightInfo { get; set; }

        /// <summary>
        /// Where the aircraft was when the flight was saved; null if the file holds none.
        /// </summary>
        public GeoLocation LastPosition { get; set; }

        /// <summary>
        /// The decrypted XML text of the file.
        /// </summary>
        public string XML { get; set; }

        public void AddPosition(PositionData pd)
        {
            if (pd != null)
                _positions.Add(pd);
        }

        public IList<PositionData> Positions
        {
            get { return _positions.AsReadOnly(); }
        }

        public bool HasData
        {
            get { return _positions.Count > 0; }
        }
    }
}
