namespace FenviRex
{
    using System;

    /// <summary>
    /// Chooses how often, in seconds, a position is logged to the flight record.
    /// </summary>
    public static class PositionUpdate
    {
        /// <summary>
        /// Returns the logged position interval for the aircraft's engine type and position:
        /// short near the ground and while climbing or descending, longer in cruise and while
        /// parked. Jets move faster, so they are logged more often than piston aircraft.
        /// </summary>
        /// <param name="engType">the engine type</param>
        /// <param name="pd">the current position, or null</param>
        /// <returns>the interval in seconds</returns>
        public static uint UpdatePositionInterval(EngineType engType, PositionData pd)
        {
            bool isJet = (engType == EngineType.Jet);
            if (pd == null)
                return 30;

            if (pd.OnGround)
                return (Math.Abs((int)pd.Groundspeed) < 5) ? 30u : 10u;

            // Terminal area, or climbing / descending
            if ((pd.AltitudeAGL < 10000) || (Math.Abs(pd.VerticalSpeed) > 1000))
                return isJet ? 10u : 15u;

            return isJet ? 30u : 45u;
        }
    }
}
