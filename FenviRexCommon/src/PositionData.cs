/*
 * Carries one position report read from the simulator: location, attitude, speeds, weights,
 * weather, radios, status booleans and per-engine values. Latitude and longitude sit in a
 * GeoPosition that also measures distances. Per-engine N1, N2, throttle and fuel flow sit in fixed
 * arrays of MAX_ENGINES, and EngineCount decides how many of them count in the averages and in
 * FuelFlow. Flags packs most status booleans into one FlightStatus bit set.
 */
using System;
using System.Linq;

namespace FenviRex {
    /// <summary>
    /// One position report read from the simulator.
    /// </summary>
    public class PositionData : GeoLocation {
        /// <summary>
        /// Sizes the per-engine arrays, so engine indexes run from 0 to 7.
        /// </summary>
        public const int MAX_ENGINES = 8;

        /// <summary>
        /// Set once in the constructor; Latitude, Longitude, DistanceTo and ToString read it.
        /// </summary>
        private readonly GeoPosition loc;
        private readonly double[] _n1 = new double[MAX_ENGINES];
        private readonly double[] _n2 = new double[MAX_ENGINES];
        private readonly double[] _throttle = new double[MAX_ENGINES];
        private readonly uint[] _fuelFlow = new uint[MAX_ENGINES];

        public PositionData(double lat, double lon) {
            loc = new GeoPosition(lat, lon);
        }

        public double Latitude => loc.Latitude;
        public double Longitude => loc.Longitude;
        /// <summary>
        /// Altitude reports AltitudeMSL; the constructor gives loc only latitude and longitude.
        /// </summary>
        public int Altitude => AltitudeMSL;

        /// <summary>
        /// Defaults to the UTC time the report object was made.
        /// </summary>
        public DateTime TimeStamp { get; set; } = DateTime.UtcNow;
        public DateTime SimTime { get; set; }
        public int UTCOffset { get; set; }
        public FlightPhase Phase { get; set; }

        public int AltitudeMSL { get; set; }
        public int AltitudeAGL { get; set; }
        public double DoubleAltitude { get; set; }
        public int Altimeter { get; set; }
        public ushort Heading { get; set; }
        public ushort MagneticHeading { get; set; }
        public short Airspeed { get; set; }
        public short Groundspeed { get; set; }
        public int VerticalSpeed { get; set; }
        public double Mach { get; set; }
        public double Pitch { get; set; }
        public double Bank { get; set; }
        public double GForce { get; set; }
        public double AngleOfAttack { get; set; }
        public double CG { get; set; }
        public short TouchdownSpeed { get; set; }
        public double TouchdownG { get; set; }

        public short Flaps { get; set; }
        public int Fuel { get; set; }
        public int Weight { get; set; }
        public short EngineCount { get; set; }
        /// <summary>
        /// SimRate starts at 1 until a reading sets it.
        /// </summary>
        public short SimRate { get; set; } = 1;
        public ushort FrameRate { get; set; }
        public uint FreeVAS { get; set; }

        public short WindSpeed { get; set; }
        public short WindHeading { get; set; }
        public short Temperature { get; set; }
        public int Pressure { get; set; }
        public double Visibility { get; set; }
        public ushort Ceiling { get; set; }
        public ushort CeilingCoverage { get; set; }

        public string COM1 { get; set; }
        public string COM2 { get; set; }
        public string NAV1 { get; set; }
        public string NAV2 { get; set; }
        public string ADF1 { get; set; }
        public uint TXCode { get; set; }
        public TransponderState TXState { get; set; }

        public LightStatus Lights { get; set; }
        public GroundStatus GroundOperations { get; set; }

        public bool Paused { get; set; }
        public bool Slewing { get; set; }
        public bool Replay { get; set; }
        public bool Crash { get; set; }
        public bool OnGround { get; set; }
        public bool Touchdown { get; set; }
        public bool Parked { get; set; }
        public bool Pushback { get; set; }
        public bool Spoilers { get; set; }
        public bool GearDown { get; set; }
        public bool Afterburner { get; set; }
        public bool Overspeed { get; set; }
        public bool Stall { get; set; }
        public bool Reverse { get; set; }
        public bool EnginesStarted { get; set; }
        public bool CockpitView { get; set; }
        public bool NetworkConnected { get; set; }

        public bool AP_HDG { get; set; }
        public bool AP_NAV { get; set; }
        public bool AP_GPS { get; set; }
        public bool AP_APR { get; set; }
        public bool AP_ALT { get; set; }
        public bool AP_LNAV { get; set; }
        public bool AP_ManagedVspeed { get; set; }
        public bool AT_IAS { get; set; }
        public bool AT_MCH { get; set; }
        public bool AT_VNAV { get; set; }
        public bool AT_FLCH { get; set; }

        /// <summary>
        /// These getters and setters index the arrays directly, so an engine outside 0 to
        /// MAX_ENGINES-1 throws IndexOutOfRangeException; values at or past EngineCount are kept
        /// but left out of the averages and FuelFlow.
        /// </summary>
        public double GetN1(int engine) => _n1[engine];
        public double GetN2(int engine) => _n2[engine];
        public double GetThrottle(int engine) => _throttle[engine];
        public uint GetFuelFlow(int engine) => _fuelFlow[engine];
        public void SetN1(int engine, double n1) => _n1[engine] = n1;
        public void SetN2(int engine, double n2) => _n2[engine] = n2;
        public void SetThrottle(int engine, double throttle) => _throttle[engine] = throttle;
        public void SetFuelFlow(int engine, uint flow) => _fuelFlow[engine] = flow;

        /// <summary>
        /// Engine averages are taken over the reported engine count.
        /// </summary>
        public double AverageN1 => Average(_n1);
        public double AverageN2 => Average(_n2);
        public double AverageThrottle => Average(_throttle);

        /// <summary>
        /// Total fuel flow of all engines.
        /// </summary>
        public uint FuelFlow => (uint)_fuelFlow.Take(Math.Max((short)0, Math.Min(EngineCount, (short)MAX_ENGINES))).Sum(f => (long)f);

        /// <summary>
        /// Averages the first EngineCount entries, capped at MAX_ENGINES; a zero or negative count
        /// gives 0. For example, EngineCount 2 with N1 values 90 and 92 gives 91, whatever later
        /// slots hold. FuelFlow above clamps the count the same way and sums as long before casting
        /// to uint.
        /// </summary>
        private double Average(double[] values) {
            int count = Math.Min(EngineCount, (short)MAX_ENGINES);
            return count > 0 ? values.Take(count).Average() : 0;
        }

        /// <summary>
        /// True when any bit of op is set in GroundOperations, so an op that combines several
        /// services matches on any one of them; None never matches.
        /// </summary>
        public bool HasGroundOperation(GroundStatus op) {
            return (GroundOperations & op) != 0;
        }

        /// <summary>
        /// Distance is measured from loc, as GeoPosition computes it.
        /// </summary>
        public ushort DistanceTo(GeoLocation l2) {
            return loc.DistanceTo(l2);
        }

        /// <summary>
        /// The status bits saved with the position.
        /// </summary>
        public FlightStatus Flags {
            get {
                FlightStatus f = 0;
                // Entry i sets bit 1 << i, so this array order must match the FlightStatus values:
                // Paused gives 1, OnGround 8, AP_ALT 1024 and AT_VNAV 1048576. OnGround with
                // GearDown gives 40. Slewing, Crash, Pushback and the other booleans not listed
                // are not saved.
                bool[] bits = { Paused, Touchdown, Parked, OnGround, Spoilers, GearDown, Afterburner, Overspeed, Stall, Reverse,
                    AP_ALT, AP_APR, AP_GPS, AP_HDG, AP_LNAV, AP_NAV, AP_ManagedVspeed, AT_FLCH, AT_IAS, AT_MCH, AT_VNAV };
                for (int i = 0; i < bits.Length; i++)
                    if (bits[i]) f |= (FlightStatus)(1 << i);
                return f;
            }
        }

        public override string ToString() {
            // Prints loc's own text followed by altitude, airspeed and heading.
            return string.Format("{0} {1} ft, {2} kts, hdg {3}", loc, AltitudeMSL, Airspeed, Heading);
        }
    }
}
