namespace FenviRex
{
    /// <summary>
    /// How often the update loop samples positions and the flight time timer ticks, chosen at
    /// start-up from the simulator and the number of processor cores. Intervals are in
    /// milliseconds.
    /// </summary>
    public class UpdateProfile
    {
        public static readonly UpdateProfile FS9Turbo = new UpdateProfile(200, 100, 500, true);
        public static readonly UpdateProfile FSXTurbo = new UpdateProfile(150, 75, 500, true);
        public static readonly UpdateProfile FSXDefault = new UpdateProfile(250, 125, 500, false);
        public static readonly UpdateProfile P3DTurbo = new UpdateProfile(150, 75, 500, true);
        public static readonly UpdateProfile P3DDefault = new UpdateProfile(250, 125, 500, false);
        public static readonly UpdateProfile XPTurbo = new UpdateProfile(150, 75, 500, true);
        public static readonly UpdateProfile XPDefault = new UpdateProfile(250, 125, 500, false);

        private UpdateProfile(int loDef, int hiDef, int flightTime, bool turbo)
        {
            LoDefPositionUpdate = loDef;
            HiDefPositionUpdate = hiDef;
            FlightTimeUpdate = flightTime;
            Turbo = turbo;
        }

        /// <summary>The update loop interval in normal flight.</summary>
        public int LoDefPositionUpdate { get; }

        /// <summary>The shorter update loop interval used when positions are needed more often.</summary>
        public int HiDefPositionUpdate { get; }

        /// <summary>The flight time timer interval.</summary>
        public int FlightTimeUpdate { get; }

        /// <summary>True if this profile is a turbo (more cores, faster sampling) profile.</summary>
        public bool Turbo { get; }
    }
}
