using System.Globalization;

namespace FenviRex
{
    /// <summary>
    /// Keeps the aircraft's position at the gate at the end of a flight, one per simulator, in
    /// the settings key's LastPosition sub-key.
    /// </summary>
    public class GatePosition : BaseConfiguration
    {
        const string SUBKEY = "LastPosition";

        /// <summary>
        /// Stores the position as "latitude,longitude,altitude" under the simulator's name.
        /// </summary>
        public void Save(GeoLocation pos, SimVersion sim)
        {
            if (pos == null)
                return;

            string data = string.Format(CultureInfo.InvariantCulture, "{0:0.000000},{1:0.000000},{2}", pos.Latitude, pos.Longitude, pos.Altitude);
            Write(sim.ToString(), data, SUBKEY);
        }
    }
}
