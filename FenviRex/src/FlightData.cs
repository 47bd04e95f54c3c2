namespace FenviRex
{
    using System;

    public class FlightData : FlightRoute
    {
        public AutopilotType AutoPilot { get; set; }

        public FlightType Type { get; set; }

        public FlightPhase CurrentPhase { get; set; }

        public bool HasRestore { get; set; }

        public string TailCode { get; set; } = string.Empty;

        #region Time Stats
        /// <summary>
        /// These totals are in milliseconds of simulated time; the public properties below expose
        /// them in whole seconds.
        /// </summary>
        private uint Time0X { get; set; }
        private uint Time1X { get; set; }
        private uint Time2X { get; set; }
        private uint Time4X { get; set; }
        #endregion

        #region Taxi Out
        /// <summary>
        /// The UTC time when taxi-out started.
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// The Sim UTC time when taxi-out started.
        /// </summary>
        public DateTime StartSimTime { get; set; }

        /// <summary>
        /// The UTC time when the aircraft started moving again.
        /// </summary>
        public DateTime TaxiOutTime { get; set; }

        /// <summary>
        /// The amount of fuel used during taxi-out.
        /// </summary>
        public int TaxiFuel { get; set; }

        /// <summary>
        /// The weight at takeoff.
        /// </summary>
        public int TaxiWeight { get; set; }

        #endregion

        #region Takeoff
        /// <summary>
        /// The UTC time when the aircraft took-off.
        /// </summary>
        public DateTime TakeoffTime { get; set; }

        /// <summary>
        /// The speed when taking off.
        /// </summary>
        public short TakeoffSpeed { get; set; }

        /// <summary>
        /// The amount of fuel used during takeoff. This is combined with the taxi-out fuel.
        /// </summary>
        public int TakeoffFuel { get; set; }

        /// <summary>
        /// The weight at takeoff.
        /// </summary>
        public int TakeoffWeight { get; set; }

        /// <summary>
        /// The n1 at takeoff.
        /// </summary>
        public double TakeoffN1 { get; set; }

        /// <summary>
        /// The geo-physical coordinates of the aircraft at takeoff.
        /// </summary>
        public GeoLocation TakeoffLocation { get; set; }

        /// <summary>
        /// The heading in degrees at takeoff.
        /// </summary>
        public ushort TakeoffHeading { get; set; }
        #endregion

        #region Landing
        /// <summary>
        /// The UTC time when the aircraft landed.
        /// </summary>
        public DateTime LandingTime { get; set; }

        /// <summary>
        /// The speed when the aircraft landed.
        /// </summary>
        public short LandingSpeed { get; set; }

        /// <summary>
        /// The vertical speed when the aircraft landed.
        /// </summary>
        public short LandingVSpeed { get; set; }

        /// <summary>
        /// The g-force when the aircraft landed.
        /// </summary>
        public double LandingG { get; set; }

        /// <summary>
        /// The amount of fuel remaining at touch-down.
        /// </summary>
        public int LandingFuel { get; set; }

        /// <summary>
        /// The total weight at landing.
        /// </summary>
        public int LandingWeight { get; set; }

        /// <summary>
        /// The n1 at landing.
        /// </summary>
        public double LandingN1 { get; set; }

        /// <summary>
        /// Starts as NONE until a landing category is recorded.
        /// </summary>
        public ILSCategory LandingCategory { get; set; } = ILSCategory.NONE;

        /// <summary>
        /// The geo-physical coordinates of the aircraft at landing.
        /// </summary>
        public GeoLocation LandingLocation { get; set; }

        /// <summary>
        /// The heading in degrees at landing.
        /// </summary>
        public ushort LandingHeading { get; set; }
        #endregion

        #region Taxi In
        public DateTime TaxiInTime { get; set; }
        #endregion

        #region At Gate
        public DateTime GateTime { get; set; }

        /// <summary>
        /// The Sim UTC time when gate parking was reached.
        /// </summary>
        public DateTime GateSimTime { get; set; }

        public int GateFuel { get; set; }

        public int GateWeight { get; set; }
        #endregion

        #region Shutdown
        public DateTime ShutdownTime { get; set; }

        public int ShutdownFuel { get; set; }

        public int ShutdownWeight { get; set; }
        #endregion

        public int PaxWeight { get; set; }

        public int CargoWeight { get; set; }

        public ushort Passengers { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the plane is in flight.
        /// </summary>
        public bool InFlight { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the flight is completed.
        /// </summary>
        public bool FlightComplete { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a PIREP has been filed for the flight with the airline.
        /// </summary>
        public bool PIREPFiled { get; set; }

        /// <summary>
        /// Gets or sets the virtual airline.
        /// </summary>
        public VirtualAirline VA { get; set; }

        /// <summary>
        /// Defaults to None, which IsOnline treats as offline.
        /// </summary>
        public OnlineNetwork Network { get; set; } = OnlineNetwork.None;

        public AlternateAirportHelper Alternate { get; set; }

        public PauseTimer PauseTimer { get; set; }

        /// <summary>
        /// Resets the pause and rate totals so times from an earlier flight are not carried over.
        /// </summary>
        public void StartFlight()
        {
            InFlight = true;
            PIREPFiled = false;
            StartTime = DateTime.UtcNow;
            CurrentPhase = FlightPhase.PREFLT;
            Time0X = 0;
            Time1X = 0;
            Time2X = 0;
            Time4X = 0;
        }

        /// <summary>
        /// Indexed by the numeric value of FlightPhase, so its order must match the enum; a value
        /// past the end throws in PhaseName.
        /// </summary>
        static readonly string[] PhaseNames = new []
        {
            "N/A",
            "Pre-Flight",
            "Pushback",
            "Taxi Out",
            "Takeoff",
            "Airborne",
            "Landed",
            "Taxi In",
            "At Gate",
            "Shutdown",
            "Complete",
            "Aborted",
            "Error"
        };

        public string PhaseName
        {
            get { return PhaseNames[(int)CurrentPhase]; }
        }

        /// <summary>
        /// The total time the plane was paused.
        /// </summary>
        public uint TimePaused
        {
            get { return Time0X / 1000; }
            // Seconds are stored as milliseconds; values over about 4,294,967 seconds overflow the
            // uint.
            set { Time0X = value * 1000; }
        }

        /// <summary>
        /// The total time the plane was flying at 1x simulator rate.
        /// </summary>
        public uint TimeAt1X
        {
            get { return Time1X / 1000; }
            set { Time1X = value * 1000; }
        }

        /// <summary>
        /// The total time the plane was flying at 2x simulator rate.
        /// </summary>
        public uint TimeAt2X
        {
            get { return Time2X / 1000; }
            set { Time2X = value * 1000; }
        }

        /// <summary>
        /// The total time the plane was flying at 4x simulator rate.
        /// </summary>
        public uint TimeAt4X
        {
            get { return Time4X / 1000; }
            set { Time4X = value * 1000; }
        }

        /// <summary>
        /// The total time the plane was flying.
        /// </summary>
        public uint FlightTime
        {
            // Paused time is left out; e.g. 600,000 ms at 1x plus 1,200,000 ms at 2x gives 1800
            // seconds.
            get { return (Time1X + Time2X + Time4X) / 1000; }
        }

        public bool IsOnline
        {
            get
            {
                bool offline =
                    Network == OnlineNetwork.None ||
                    Network == OnlineNetwork.Offline;

                return !offline;
            }
        }

        uint _cruiseFeet;

        /// <summary>
        /// Gets or sets the cruise flight level altitude.
        /// </summary>
        public new string CruiseAltitude
        {
            get { return base.CruiseAltitude; }

            set
            {
                // A value that converts to 0 feet is ignored, so both the text and CruiseFeet keep
                // their previous values.
                uint fl = UnitConvert.Altitude(value);

                if (fl != 0)
                {
                    _cruiseFeet = fl;
                    base.CruiseAltitude = value;
                }
            }
        }

        public uint CruiseFeet
        {
            get
            {
                return _cruiseFeet;
            }
        }

        public TimeSpan UpdateFlightTime(short simRate, ushort interval)
        {
            switch (simRate)
            {
                // Rate 0 means paused; rates other than 0, 1, 2 and 4 are not counted at all.
                case 0: Time0X += (uint)interval; break;
                case 1: Time1X += (uint)interval; break;
                // Intervals are scaled by the sim rate, so a 1000 ms interval at 2x adds 2000 ms
                // of simulated time.
                case 2: Time2X += ((uint)interval << 1); break;
                case 4: Time4X += ((uint)interval << 2); break;
            }

            int time = (int)FlightTime;
            int secs = (time % 3600);
            // Splits whole seconds into hours, minutes and seconds, e.g. 3725 gives 1:02:05.
            return new TimeSpan(time / 3600, secs / 60, Math.Max(0, secs % 60));
        }
    }
}
