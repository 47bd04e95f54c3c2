/*
 * Declares the members every simulator bridge provides: which simulator it talks to, connecting
 * and disconnecting, reading aircraft, position and payload data, and commands for pause, brakes,
 * doors, messages, saved flights, transponder and radios.
 */
using System.Collections.Generic;

namespace FenviRex {
    /// <summary>
    /// A bridge to a simulator. The program loads every class implementing it from the DLLs
    /// beside it.
    /// </summary>
    public interface Bridge {
        string Name { get; }
        string SimulatorName { get; }
        SimVersion SimulatorVersion { get; set; }
        IList<SimVersion> Simulators { get; }
        SimPlatform SimPlatformInfo { get; }
        BridgeStatistics Statistics { get; }

        bool Running { get; }
        bool Connected { get; }
        bool Remote { get; }
        bool Ready { get; }
        void Connect(string host = null);
        void Disconnect();

        AircraftInfo AircraftInformation { get; }
        PositionData CurrentPosition { get; }
        IList<PayloadStation> PayloadStations { get; }
        /// <summary>
        /// PassengerCount, ParkingBrake and CrashDetection can only be set, so callers cannot read
        /// them back through this interface.
        /// </summary>
        ushort PassengerCount { set; }

        bool Paused { get; set; }
        bool ParkingBrake { set; }
        bool CrashDetection { set; }
        void CheckSimRate(int minRate, int maxRate);
        void Failure(string id);
        void ShowMessage(string msg, bool doScroll, int delay);
        void SaveFlight();
        bool RestoreFlight();

        bool IsDoorOpen(short door);
        void ToggleExit(short door);
        void ToggleExits();

        TransponderState TX { get; set; }
        void Ident();
        void SetXPDR(string code);
        void SetCOM1(string freq);
        void SetCOM2(string freq);
        void SetADF1(string freq);
        /// <summary>
        /// A call with a string frequency alone binds to these overloads with hdg -1; the double
        /// overloads below take no default and need a heading.
        /// </summary>
        void SetNAV1(string freq, short hdg = -1);
        void SetNAV2(string freq, short hdg = -1);
        void SetNAV1(double freq, short hdg);
        void SetNAV2(double freq, short hdg);
    }
}
