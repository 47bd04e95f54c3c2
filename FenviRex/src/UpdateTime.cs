using System;
using System.Collections.Generic;

namespace FenviRex
{
    /// <summary>
    /// The events of the update loop whose last time is tracked.
    /// </summary>
    public enum UpdateEvent
    {
        AircraftInfo, FlightTime, PauseStatusChanged, LoggedPosition, Position, FlightSave, FlightProgress, MapUpdate
    }

    /// <summary>
    /// Remembers when each update event last happened, so the update loop can tell how long ago
    /// it was. Used from the update loop and the UI thread, so access is locked.
    /// </summary>
    public class UpdateTime
    {
        private readonly Dictionary<UpdateEvent, DateTime> _times = new Dictionary<UpdateEvent, DateTime>();

        /// <summary>Records that the event happened now.</summary>
        public void Update(UpdateEvent ev)
        {
            lock (_times)
                _times[ev] = DateTime.UtcNow;
        }

        /// <summary>
        /// Seconds since the event last happened; int.MaxValue if it never happened, so a check
        /// against any interval passes the first time.
        /// </summary>
        public int GetInterval(UpdateEvent ev)
        {
            long ms = GetIntervalMillis(ev);
            return (ms == long.MaxValue) ? int.MaxValue : (int)Math.Min(int.MaxValue, ms / 1000);
        }

        /// <summary>Milliseconds since the event last happened; long.MaxValue if it never happened.</summary>
        public long GetIntervalMillis(UpdateEvent ev)
        {
            lock (_times)
            {
                if (!_times.TryGetValue(ev, out DateTime last)) return long.MaxValue;
                return Math.Max(0L, (long)(DateTime.UtcNow - last).TotalMilliseconds);
            }
        }

        /// <summary>Forgets every event, as at the start of a new flight.</summary>
        public void Clear()
        {
            lock (_times)
                _times.Clear();
        }
    }
}
