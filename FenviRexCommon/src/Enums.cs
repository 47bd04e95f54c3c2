using System;

namespace FenviRex {
    /// <summary>
    /// Fuel tanks, in the order of FuelTanks' names.
    /// </summary>
    public enum Tank : short {
        Centre, Left1, Left2, Left3, Right1, Right2, Right3, Extra1, Extra2, Extra3, Extra4, Unknown = -1
    }

    /// <summary>
    /// Payload station types.
    /// </summary>
    public enum PayloadType : short {
        Passenger, Cargo, Crew, Galley, PaxCount
    }

    /// <summary>
    /// Aircraft exit types; the first three follow the simulator's door type codes.
    /// </summary>
    public enum ExitType : short {
        Normal, Cargo, None, Jetway, Unknown, ALL
    }

    /// <summary>
    /// Engine types, as the simulator codes them.
    /// </summary>
    public enum EngineType : short {
        Piston, Jet
    }

    /// <summary>
    /// Autopilot data source.
    /// </summary>
    public enum AutopilotType {
        None, Sim, Custom
    }

    /// <summary>
    /// Add-on aircraft with their own SDK or data.
    /// </summary>
    public enum AircraftSDK {
        None, DefaultAircraft, PMDG737, PMDG737NGX, PMDG737u, PMDG744, PMDG744F, PMDG744v2, PMDG777, PMDG_MD11,
        LevelD767, IFly744, TFDi717, B757, B757CapSim, B767CapSim, FSFSCONV767, LonnyPayne7X7,
        PMCommunity737NGX, PMCommunity777X, PMCommunityMD11, PMComuinty747QOTSII,
        B707, Boeing747, Boeing757, Boeing777, CRJ, HS748, MD83,
        _737, _737_200, _737_300_500, _777, _A300, _A318_319_321, _EMBRAER_145, _MD11, _MD80
    }

    /// <summary>
    /// What the simulator and aircraft can report or be told.
    /// </summary>
    [Flags]
    public enum SimCapabilities : ulong {
        None = 0, Autopilot = 1, Crash = 2, GSX = 4, GsxReports = 8, NavLVAR = 16, OnGround = 32, Online = 64,
        SDK = 128, SimConnect = 256, Slewing = 512, Throttle = 1024, Transponder = 2048, VPilotControlled = 4096
    }

    /// <summary>
    /// Simulator platforms.
    /// </summary>
    public enum PlatformType : byte {
        Generic, Windows, Mac, Linux
    }

    /// <summary>
    /// Distance units, in the order of Format's names.
    /// </summary>
    public enum DistanceUnit {
        SM, NM, KM
    }

    /// <summary>
    /// Weight units, in the order of Format's names.
    /// </summary>
    public enum WeightUnit {
        LB, KG
    }

    /// <summary>
    /// Simulators; the FSUIPC ones carry FSUIPC's simulator codes.
    /// </summary>
    public enum SimVersion {
        Invalid = -1, Auto = 0, FS9 = 7, FSX = 8, P3D = 10, P3Dx64 = 12, MSFS_20 = 13, XP10 = 20, XP11 = 21
    }

    /// <summary>
    /// Flight phases, in the order of the flight data's phase names.
    /// </summary>
    public enum FlightPhase {
        Idle, PREFLT, Pushback, Taxiing, Takeoff, Enroute, Landed, TaxiIn, Arrived, Shutdown, Complete, Aborted, Recover
    }

    /// <summary>
    /// Position flags, as saved with each position.
    /// </summary>
    [Flags]
    public enum FlightStatus {
        Paused = 1, Touchdown = 2, Parked = 4, OnGround = 8, Spoilers = 16, GearDown = 32, Afterburner = 64, Overspeed = 128,
        Stall = 256, Reverse = 512, AP_ALT = 1024, AP_APR = 2048, AP_GPS = 4096, AP_HDG = 8192, AP_LNAV = 16384, AP_NAV = 32768,
        AP_ManagedVS = 65536, AT_FLCH = 131072, AT_IAS = 262144, AT_MCH = 524288, AT_VNAV = 1048576
    }

    /// <summary>
    /// Aircraft lights, as the simulator's light bits.
    /// </summary>
    [Flags]
    public enum LightStatus : uint {
        None = 0, Smoke = 0x10000
    }

    /// <summary>
    /// Ground services in progress.
    /// </summary>
    [Flags]
    public enum GroundStatus {
        None = 0, Boarding = 1, Baggage = 2, DeBoarding = 4, DeBaggage = 8, Cater = 16, Refuel = 32, Deice = 64
    }

    /// <summary>
    /// Transponder modes.
    /// </summary>
    public enum TransponderState : byte {
        Standby, OnPower, ModeC, TA, TARA, Ident
    }
}
