/*
 * Bridges a flight simulator to the host through FSUIPC. It connects and checks versions, works
 * out the loaded aircraft and any add-on SDK, reads position and flight state, and writes radios,
 * transponder, payload, fuel, failures and other controls. Members that talk to FSUIPC lock _uipc,
 * queue reads and writes into a batch, run it with FSUIPC_Process, and only then decode the
 * returned tokens with the Get* helpers. Connect must succeed first. GetAircraftInfo then fills
 * _aircraftInfo, whose SDK, tanks, engine count and capabilities decide what GetPositionData
 * queues and how it decodes the result. CurrentPosition joins the two, re-reading aircraft info
 * when the sim's reload counter passes the cached one. State shared across calls includes
 * _lastPos, _rawTCASMode, _nav1Heading, _payload and the latched mode keys in _buttons.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Globalization;
using System.Security.Principal;

namespace FenviRex.FSUIPC
{
   /// <summary>
   /// FSUIPC class for FSXBridge
   /// </summary>
   public class FSUIPCBridge : BaseLogger, Bridge
   {
      #region Private data
      /// <summary>
      /// Offset of the first payload station (0x1400). The PayloadStations getter and setter both
      /// step from here in 48-byte strides, so station n sits at 5120 + 48 × n; for example,
      /// station 2 is at 5216.
      /// </summary>
      private const int PAYLOAD_BASE = 5120;
      /// <summary>
      /// Compared case-insensitively with ai.AIRFile in GetAircraftInfo. LDSAirNames alone selects
      /// AircraftSDK.LevelD767, while TFDiAirNames also needs the directory prefix test made in
      /// that method.
      /// </summary>
      private const string LDSAirNames = "B767-300.air";
      private const string TFDiAirNames = "Aerodynamics.air";

      /// <summary>
      /// Used only on SimVersion.P3Dx64 while the ground pushback override is off: any of these
      /// bits in the PDK word makes GetPositionData report Paused. SimDirector, SimDirectorEditor
      /// and Replay are also in NOTREADY_FLAGS, so those states count as both paused and not ready.
      /// </summary>
      private const PDKFlag PAUSED_FLAGS = PDKFlag.Pause | PDKFlag.FreezePosition | PDKFlag.FreezeAttitude | PDKFlag.FreezeAltitude | PDKFlag.FreezeLatLon | PDKFlag.SimDirector | PDKFlag.SimDirectorEditor | PDKFlag.Replay;
      /// <summary>
      /// Read by Ready on SimVersion.P3Dx64. If the word at 0x3402 has any of these bits, Ready
      /// returns false; Playback appears here but not in PAUSED_FLAGS, so playback is not ready yet
      /// does not pause.
      /// </summary>
      private const PDKFlag NOTREADY_FLAGS = PDKFlag.SimDirector | PDKFlag.SimDirectorEditor | PDKFlag.Playback | PDKFlag.Replay;

      // Position data indices
      private const int curLat = 0;
      private const int curLon = 1;
      private const int fRate = 2;
      private const int terrElevation = 3;
      private const int altMSL = 4;
      private const int magVar = 5;
      private const int hdg = 6;
      private const int Gs = 7;
      private const int AoA = 8;
      private const int Aspeed = 9;
      private const int Gspeed = 10;
      private const int Vspeed = 11;
      private const int Tspeed = 12;
      private const int TGs = 13;
      private const int Mach = 14;
      private const int flapsL = 15;
      private const int flapsR = 16;
      private const int Spoilers = 17;
      private const int gearPos = 18;
      private const int SimRate = 19;
      private const int isPaused = 20;
      private const int isFrozen = 21;
      private const int isSlew = 22;
      private const int isReplay = 23;
      private const int isCockpitView = 24;
      private const int isPushback = 25;
      private const int Pitch = 26;
      private const int Bank = 27;
      private const int isStall = 28;
      private const int isOverspeed = 29;
      private const int isCrash = 30;
      private const int GPSmode = 31;
      private const int NAVmode = 32;
      private const int APRmode = 33;
      private const int IASmode = 34;
      private const int MCHmode = 35;
      private const int apMode = 36;
      private const int HDGmode = 37;
      private const int ALTmode = 38;
      private const int isOnGround = 39;
      private const int isParkBrake = 40;
      private const int WindSpeed = 41;
      private const int WindHeading = 42;
      private const int sWindCeiling = 43;
      private const int Visibility = 44;
      private const int Temp = 45;
      private const int CloudBase = 46;
      private const int CloudCover = 47;
      private const int Lights = 48;
      private const int Smoke = 49;
      private const int ZeroFuelWeight = 50;
      private const int CurrentWeight = 51;
      private const int SB3ModeC = 52;
      private const int TXCode = 53;
      private const int UTCHour = 54;
      private const int UTCMinute = 55;
      private const int UTCSecond = 56;
      private const int UTCYear = 57;
      private const int UTCDayNumber = 58;
      private const int COM1Freq = 59;
      private const int COM2Freq = 60;
      private const int NAV1Freq = 61;
      private const int NAV2Freq = 62;
      private const int Altimeter = 63;
      private const int AltFeetMeter = 64;
      private const int FlapDetent = 65;
      private const int Pressure = 66;
      private const int VASFree = 67;
      private const int ADF1Freq1 = 68;
      private const int ADF1Freq2 = 69;
      /// <summary>
      /// After each batch this row is compared with _aircraftInfo.ReloadCount. A higher value makes
      /// GetPositionData return null with forceReload set, and CurrentPosition answers by reading
      /// the aircraft again.
      /// </summary>
      private const int ReloadCount = 70;
      private const int PDKFlags = 71;
      private const int OnlineNetworkConnected = 72;
      private const int UTCOffset = 73;
      /// <summary>
      /// CG is the last index, so iData_BASE must hold exactly 75 rows. positionData is sized from
      /// the table itself, so a shorter table would put this index outside the array.
      /// </summary>
      private const int CG = 74;

      // PMDG737 Throttle Options
      private const int PMDG_ATOn = 0;
      /// <summary>
      /// These six indices address rows of pmdgdata_BASE after it is copied into
      /// aircraftSpecificData for AircraftSDK.PMDG737. The rows are not in address order:
      /// PMDG_ATSpeed (5) is the row for 0x6220, which in memory lies between PMDG_ATMode and
      /// PMDG_APOn.
      /// </summary>
      private const int PMDG_ATMode = 1;
      private const int PMDG_APOn = 2;
      private const int PMDG_APRollMode = 3;
      private const int PMDG_APPitchMode = 4;
      private const int PMDG_ATSpeed = 5;

      // PMDG_737 NGX Control Options
      private const int NGX_ATOn = 0;
      /// <summary>
      /// The NGX_* indices serve pmdgxdata_BASE and, in the AircraftSDK.PMDG777 and PMDG744v2 case,
      /// also pmdg777data_BASE and pmdg744v2data_BASE. Rows 0 to 13 of all three tables must
      /// therefore keep the same meaning.
      /// </summary>
      private const int NGX_CMDA = 1;
      private const int NGX_CMDB = 2;
      private const int NGX_LNAV = 3;
      private const int NGX_Heading = 4;
      private const int NGX_APP = 5;
      private const int NGX_VOR = 6;
      private const int NGX_ALT = 7;
      private const int NGX_VNAV = 8;
      private const int NGX_VS = 9;
      private const int NGX_LVLCH = 10;
      private const int NGX_IASMach = 11;
      private const int NGX_XPDR_Mode = 12;
      /// <summary>
      /// Row 13 is decoded as a byte in every table that has it. GetPositionData treats any
      /// non-zero value as spoilers out for AircraftSDK.PMDG737NGX and PMDG737u, but needs a value
      /// above 26 for PMDG777 and PMDG744v2.
      /// </summary>
      private const int PMDG_SpeedBrake = 13;
      private const int NGX_FuelC = 14;
      private const int NGX_FuelL = 15;
      private const int NGX_FuelR = 16;

      // PMDG_737 Gauge Options
      private const int PMDG_HDGSEL = 14;
      /// <summary>
      /// These rows exist only in pmdg777data_BASE (rows 14 to 18) and pmdg744v2data_BASE (rows 14
      /// to 24). PMDG_HDGSEL shares the value 14 with NGX_FuelC because NGX_FuelC is only read from
      /// the pmdgxdata_BASE rows.
      /// </summary>
      private const int PMDG_FuelC = 15;
      private const int PMDG_FuelL = 16;
      private const int PMDG_FuelR = 17;
      private const int PMDG_FuelA = 18;
      /// <summary>
      /// An exclusive upper bound: the AircraftSDK.PMDG744v2 fuel loop starts at PMDG_FuelC and
      /// sums rows 15 through 22, eight floats in all.
      /// </summary>
      private const int PMDG_FuelMAX = 23;
      /// <summary>
      /// Row 24 of pmdg744v2data_BASE. It is a third command flag, OR-ed into apMaster only for
      /// AircraftSDK.PMDG744v2.
      /// </summary>
      private const int PMDG_CMDC = 24;

      // PMDG_744 Gauge Options
      private const int PMDG744_ATOn = 0;
      /// <summary>
      /// Array positions in pmdg744data_BASE. The LVAR loop stores entry i's token at
      /// aircraftSpecificData[i, 2], so each constant equals its entry's position. PMDG744_TCAS is
      /// the knob that TX and GetPositionData treat as mode × 10.
      /// </summary>
      private const int PMDG744_CMDC = 1;
      private const int PMDG744_CMDL = 2;
      private const int PMDG744_CMDR = 3;
      private const int PMDG744_VNAV = 4;
      private const int PMDG744_FLCH = 5;
      private const int PMDG744_LNAV = 6;
      private const int PMDG744_APP = 7;
      private const int PMDG744_LOC = 8;
      private const int PMDG744_ALT = 9;
      private const int PMDG744_VS = 10;
      private const int PMDG744_TCAS = 11;

      // PMDG_MD11 Panel Variables
      private const int PMDGMD11_AutoFlight = 0;
      /// <summary>
      /// Array positions in pmdg11data_BASE, read into aircraftSpecificData in the same order.
      /// PMDGMD11_DAF_Angle feeds the flap estimate when the averaged flap reading is between 1 and
      /// 16.
      /// </summary>
      private const int PMDGMD11_ApprLand = 1;
      private const int PMDGMD11_Profile = 2;
      private const int PMDGMD11_HDG = 3;
      private const int PMDGMD11_NAV = 4;
      private const int PMDGMD11_SPD = 5;
      private const int PMDGMD11_IASMach = 6;
      private const int PMDGMD11_FMS_Speed = 7;
      private const int PMDGMD11_Speed = 8;
      private const int PMDGMD11_ALT = 9;
      private const int PMDGMD11_AT_Disc = 10;
      private const int PMDGMD11_AF_Disc = 11;
      private const int PMDGMD11_DAF_Angle = 12;      // Speed Brakes / Flaps Control
      private const int PMDGMD11_AF_Disc_FO = 13;
      private const int PMDGMD11_AT_Disc_FO = 14;
      private const int PMDGMD11_XPDR = 15;

      // TFDI_717 Panel Variables
      private const int TFDi717_AutoFlight = 0;
      /// <summary>
      /// Array positions in tfdi717data_BASE. The numbers run on without gaps even where the LVAR
      /// offsets skip, because the read loop indexes by array position, not by offset.
      /// </summary>
      private const int TFDi717_ApprLand = 1;
      private const int TFDi717_Profile = 2;
      private const int TFDi717_HDG = 3;
      private const int TFDi717_NAV = 4;
      private const int TFDi717_SPD = 5;
      private const int TFDi717_IASMach = 6;
      private const int TFDi717_FMS_Speed = 7;
      private const int TFDi717_Alt = 8;
      private const int TFDi717_AF_Disc = 9;
      private const int TFDi717_AF_Disc_FO = 10;
      private const int TFDi717_AT_Disc = 11;
      private const int TFDi717_AT_Disc_FO = 12;
      private const int TFDi717_XPDR = 13;
      private const int TFDi717_FlapsHandle = 14;

      // QualityWings 757 LVARs
      private const int QW757_NAV1 = 0;
      /// <summary>
      /// QW757_NAV1 is not an LVAR: row 0 is filled by a direct read of 0x0C4E. The qw757data_BASE
      /// entries land from row 1 on, so QW757_LNAV to QW757_XPDR each equal their array position
      /// plus one.
      /// </summary>
      private const int QW757_LNAV = 1;
      private const int QW757_VNAV = 2;
      private const int QW757_VSDisplay = 3;
      private const int QW757_XPDR = 4;

      // CaptainSim 757 LVARs
      private const int CS757_CMD_L = 0;
      /// <summary>
      /// Array positions in cs757data_BASE. CS757_SpeedW is the only 4-byte entry and is decoded
      /// with GetInt. CS757_Flaps is used only for AircraftSDK.B767CapSim.
      /// </summary>
      private const int CS757_CMD_C = 1;
      private const int CS757_CMD_R = 2;
      private const int CS757_ATOn = 3;
      private const int CS757_SpeedW = 4;
      private const int CS757_SPD = 5;
      private const int CS757_VNAV = 6;
      private const int CS757_FLCH = 7;
      private const int CS757_LNAV = 8;
      private const int CS757_HDGSEL = 9;
      private const int CS757_HDGHOLD = 10;
      private const int CS757_VS = 11;
      private const int CS757_ALTHOLD = 12;
      private const int CS757_LOC = 13;
      private const int CS757_APP = 14;
      private const int CS757_XPDR = 15;
      private const int CS757_Flaps = 16;

      // GSX LVARs
      private const int GSX_Pushback = 0;
      /// <summary>
      /// Row indices into the local GSX token array in GetPositionData, which is sized GSX_PaxCount
      /// + 1 (11 rows) and filled in GSXdata_BASE order. GSX_Pushback is the row read from
      /// ":FSDT_VAR_Frozen" and drives the pushback override there.
      /// </summary>
      private const int GSX_Catering = 1;
      private const int GSX_Refueling = 2;
      private const int GSX_Deicing = 3;
      private const int GSX_Boarding = 4;
      private const int GSX_Deboarding = 5;
      private const int GSX_PaxLoaded = 6;
      private const int GSX_PaxUnloaded = 7;
      private const int GSX_CargoLoaded = 8;
      private const int GSX_CargoUnloaded = 9;
      private const int GSX_PaxCount = 10;

      /// <summary>
      /// Values written to the radio reset bytes after tuning. comRadioReset goes to 0x038A after
      /// COM1 or COM2; navRadioReset goes to 0x0388 after NAV1 or NAV2 and to 0x0389 after ADF1.
      /// </summary>
      private const byte comRadioReset = 1;
      private const byte navRadioReset = 2;

      /// <summary>
      /// Indexed by the integer value of Tank, so (Tank)i and TANK_OFFSETS[i] must name the same
      /// tank. Each entry is a 4-byte level where 128 × 65536 means full.
      /// </summary>
      private static readonly int[] TANK_OFFSETS = new int[] {
         2932, 2940, 2948, 2956, 2964, 2972, 2980,    // Tanks 0-6
         4676, 4684, 4692, 4700 };                    // Tanks 7-10
      /// <summary>
      /// Parallel to TANK_OFFSETS. Each size offset is its level offset plus 4, for example 2932
      /// and 2936 for tank 0. GetAircraftInfo treats a size of zero or less as no tank.
      /// </summary>
      private static readonly int[] TANKSIZE_OFFSETS = new int[] {
         2936, 2944, 2952, 2960, 2968, 2976, 2984,    // Tanks 0-6
         4680, 4688, 4696, 4704 };                    // Tanks 7-10
      private static readonly string[] PAYLOAD_CARGO = new string[] {
         "cargo", "baggage", "luggage", "hold" };
      /// <summary>
      /// The crew words are matched as substrings after lowercasing, so "attend" also matches
      /// "attendant". Because cargo words are tested first, a name holding both a cargo and a crew
      /// word is classed as cargo.
      /// </summary>
      private static readonly string[] PAYLOAD_CREW = new string[] {
         "crew", "captain", "officer", "staff", "pilot", "attend" };
      private static readonly string[] PAYLOAD_GALLEY = new string[] {
         "galley" };
      /// <summary>
      /// Indexed by the equipment code byte read at 0x65F5. Index 0 is the unconfigured code. Codes
      /// at or past the array length are logged and replaced by 0 before PMDG737_Codes, which has
      /// the same length, is indexed.
      /// </summary>
      private static readonly string[] PMDG737_EQTypes = new string[] {
         "DISABLED", "B737-600", "B737-700", "B737-700WL", "B737-800", "B737-800WL", "B737-900", "B737-900ER" };
      /// <summary>
      /// Used in place of PMDG737_EQTypes only on SimVersion.P3Dx64 when the aircraft directory
      /// contains "NGXU". Its 13 entries pair one to one with PMDG737u_Codes.
      /// </summary>
      private static readonly string[] PMDG737u_EQTypes = new string[] {
         "DISABLED", "B737-600", "B737-700", "B737-700BW", "B737-700SSW", "B737-800", "B737-800BW", "B737-800SSW",
         "B737-900", "B737-900BW", "B737-900SSW", "B737-900ER BW", "B737-900ER SSW" };
      /// <summary>
      /// Indexed by the code byte at 0x6C1D after the same range check. Entry 0 pairs with the
      /// empty code in PMDG777_Codes.
      /// </summary>
      private static readonly string[] PMDG777_EQTypes = new string[] {
         "DISABLED", "B777-200", "B777-200ER", "B777-300", "B777-200LR", "B777-200F", "B777-300ER" };
      /// <summary>
      /// Indexed by the code byte at 0x6C79 for AircraftSDK.PMDG744v2. The ten entries pair with
      /// PMDG744_Codes, and code 3 also selects the two-class cabin count.
      /// </summary>
      private static readonly string[] PMDG744_EQTypes = new string[] {
         "DISABLED", "B747-400", "B747-400BCF", "B747-400M", "B747-400D", "B747-400ER",
         "B747-400F", "B747-400ERF", "B747-8I", "B747-8F" };
      /// <summary>
      /// Indexed by the byte value of _757EquipmentType, both for this label and for the code in
      /// B757_Codes.
      /// </summary>
      private static readonly string[] B757_EQTypes = new string[] {
         "B757-200", "B757-200F", "B757-300" };
      /// <summary>
      /// Indexed by the byte value of _ifEquipmentType, which detection sets from the aircraft
      /// directory, and paired with IF747_Codes.
      /// </summary>
      private static readonly string[] IF747_EQTypes = new string[] {
         "B747-400", "B747-8I" };
      /// <summary>
      /// Several equipment codes map to the same designator here. Index 0 is empty, so an
      /// unconfigured aircraft gets an empty ai.Code from this array.
      /// </summary>
      private static readonly string[] PMDG737_Codes = new string[] {
         String.Empty, "B736", "B737", "B737", "B738", "B738", "B739", "B739" };
      private static readonly string[] PMDG737u_Codes = new string[] {
         String.Empty, "B736", "B737", "B737", "B737", "B738", "B738", "B738", "B739", "B739", "B739", "B739", "B739" };
      private static readonly string[] PMDG777_Codes = new string[] {
         String.Empty, "B772", "B772", "B773", "B77L", "B77F", "B773" };
      private static readonly string[] PMDG744_Codes = new string[] {
         String.Empty, "B744", "B744", "B744", "B744", "B744", "B744", "B744", "B748", "B748" };
      private static readonly string[] B757_Codes = new string[] {
         "B752", "B75F", "B753" };
      private static readonly string[] IF747_Codes = new string[] {
         "B744", "B748" };
      /// <summary>
      /// Compared with OrdinalIgnoreCase, so case differences between these names and the AIR file
      /// do not matter. A match also needs an aircraft directory starting with "PMDG".
      /// </summary>
      private static readonly string[] PMDGAirNames = new string[] {
         "b737-600.air", "b737-700.air", "b737-700wl.air",
         "B737-700 BW.air", "B737-700 SSW.air",
         "b737-800.air", "b737-800wl.air",
         "B737-800 BW.air", "B737-800 SSW.air",
         "b737-900.air", "b737-900wl.air",
         "B737-900 BW.air", "B737-900 SSW.air",
         "B737-900ER BW.air", "B737-900ER SSW.air"
      };
      /// <summary>
      /// Matched only when the directory starts with "PMDG747-400", a case-sensitive test. A
      /// directory ending in "400F" selects AircraftSDK.PMDG744F, otherwise AircraftSDK.PMDG744.
      /// </summary>
      private static readonly string[] PMDG744AirNames = new string[] {
         "b747-400.air", "b747-400f.air", "b747-8i.air"
      };
      /// <summary>
      /// Searched only on FSX-like simulators, with the directory prefix "PMDG 777" compared
      /// ignoring case.
      /// </summary>
      private static readonly string[] PMDG777AirNames = new string[] {
         "b777-200lr.air", "b777-200f.air", "b777-300er.air"
      };
      /// <summary>
      /// A match needs a directory starting with "PMDG_MD11" and sets the custom autopilot type and
      /// a three-class cabin count.
      /// </summary>
      private static readonly string[] PMDGMD11AirNames = new string[] {
         "md-11.air",  "md-11f.air"
      };
      /// <summary>
      /// Checked after the PMDG744AirNames loop. Any directory starting with "PMDG" qualifies.
      /// </summary>
      private static readonly string[] PMDG744v2Airnames = new string[] {
         "B747-400_GE.air", "B747-400_PW.air", "B747-400_RR.air",
         "B747-400D_GE.air", "B747-400ER_GE.air",
         "B747-400BCF_GE.air", "B747-400BCF_PW.air", "B747-400BCF_RR.air"
      };

      /// <summary>
      /// Matched on the AIR file name alone, with no directory test. The directory prefix "iFly
      /// 748" then picks the equipment type.
      /// </summary>
      private static readonly string[] IFly744Airnames = new string[] {
         "iFly744_GE.air", "iFly744_PW.air", "iFly744_RR.air",
         "iFly748_GE.air"
      };

      /// <summary>
      /// Each row is { FSUIPC offset, byte length, token slot }. The third column is filled with
      /// the read token at run time, so the table is copied before use and never read into
      /// directly.
      /// </summary>
      private static readonly int[,] acData_BASE = new int[,] {
         { 0x3E00, 0x0100, 0 }, // Base directory
         { 0x3C00, 0x0100, 0 }, // AIR file path
         { 0x0AF4, 2, 0 }, // Fuel weight per gallon x256
         { 0x0609, 1, 0 }, // engineType
         { 0x0AEC, 2, 0 }, // numengines
         { 0x3BFC, 4, 0 }, // zeroFuelWeightLBx256
         { 0x0020, 4, 0 }, // Ground altitude x256
         { 0x0574, 4, 0 }, // Altitude (integer part)
         { 0x1334, 4, 0 }, // MaxGrossWeightX256
         { 0x13FC, 1, 0 }, // Payload station count
         { 0x32FC, 2, 0 }, // Reload count
         { 0x65F5, 1, 0 }, // PMDG_737_EQ_Code
         { 0x6C1D, 1, 0 }, // PMDG_777_EQ_Code
         { 0x6C79, 1, 0 }, // PMDG_744_EQ_Code
         { 0x313C, 12, 0 }, // TailCode
         { 0x0560, 8, 0 },  // Latitude
         { 0x0568, 8, 0 },  // Longitude
         { 0x83BC, 8, 0 },  // Eyepoint latitude
         { 0x83C4, 8, 0 },  // Eyepoint longitude
      };
      /// <summary>
      /// Both capability LVARs target the same scratch area that the aircraft LVAR tables use. They
      /// are only read inside GetAircraftInfo, so they do not overlap in one batch with the
      /// per-aircraft reads.
      /// </summary>
      private static readonly LVAR[] acCapData_BASE = new LVAR[] {
         new LVAR(":FSDT_GSX_BOARDING_STATE", 0x66D0, 1, true),
         new LVAR(":RAAS_Enable", 0x66D1, 1, true),
      };
      /// <summary>
      /// Size in bytes for Buffer.BlockCopy of an int[,]: rows × 3 columns × 4 bytes per int. For
      /// example, 19 rows × 3 × 4 = 228 bytes. Every *_BASE_SIZE below follows the same rule.
      /// </summary>
      private static readonly int acData_BASE_SIZE = (acData_BASE.GetLength(0) * acData_BASE.GetLength(1) * 4);

      /// <summary>
      /// Indexed by the top nibble of the FSUIPC version word (see Connect). A zero entry means
      /// there is no minimum for that family.
      /// </summary>
      private static readonly int[] MinFSUIPCVersion = new int[] {
         0, 0, 0, 0x39970000, 0x49710000, 0x51550000, 0x60050000, 0x07000000
      };
      /// <summary>
      /// Indexed by the simulator code read from 0x3308. Connect rejects codes outside this array.
      /// </summary>
      private static readonly String[] FSNames = new string[] {
         "?", "FS98", "FS2000", "CFS2", "CFS1", "?", "FS2002", "FS2004", "FSX", "ESP", "Prepar3D", "FSW/64", "Prepar3D/64", "FS2020"
      };
      /// <summary>
      /// Indexed by the FSX sub-version byte from 0x3124 when it is 0 to 4. Values above 100 are
      /// handled as a build number, and values in between are logged as unknown.
      /// </summary>
      private static readonly String[] FSXNames = new string[] {
         "?", " RTM", " SP1", " SP2", "Acceleration"
      };

      /// <summary>
      /// Row order must match the position index constants above (curLat = 0 … CG = 74). Inserting
      /// or reordering a row shifts every index that GetPositionData reads.
      /// </summary>
      private static readonly int[,] iData_BASE = new int[,] {
         { 0x0560, 8, 0 }, // PLANE LATITUDE
         { 0x0568, 8, 0 }, // PLANE LONGITUDE
         { 0x0274, 2, 0 }, // FRAME RATE
         { 0x0020, 4, 0 }, // TERRAIN ALTITUDE
         { 0x0570, 8, 0 }, // PLANE ALTITUDE
         { 0x02A0, 2, 0 }, // MAGNETIC VAR
         { 0x0580, 4, 0 }, // PLANE HEADING DEGREES TRUE
         { 0x11BA, 2, 0 }, // G FORCE
         { 0x2ED0, 8, 0 }, // INCIDENCE ALPHA (Angle of Attack)
         { 0x02BC, 4, 0 }, // AIRSPEED INDICATED
         { 0x02B4, 4, 0 }, // GROUND VELOCITY
         { 0x02C8, 4, 0 }, // VERTICAL SPEED
         { 0x030C, 4, 0 }, // TOUCHDOWN VERTICAL SPEED
         { 0x11B8, 2, 0 }, // TOUCHDOWN G FORCE
         { 0x11C6, 2, 0 }, // MACH
         { 0x30F0, 2, 0 }, // TRAILING EDGE FLAPS LEFT
         { 0x30F4, 2, 0 }, // TRAILING EDGE FLAPS RIGHT
         { 0x0BD0, 4, 0 }, // SPOILERS HANDLE POSITION
         { 0x0BE8, 4, 0 }, // GEAR HANDLE POSITION
         { 0x0C1A, 2, 0 }, // SIM RATE
         { 0x0264, 2, 0 }, // SIMULATION PAUSED FLAG
         { 0x3365, 1, 0 }, // SIM FROZEN
         { 0x05DC, 2, 0 }, // SLEW ACTIVE
         { 0x0628, 4, 0 }, // REPLAY ACTIVE
         { 0x8320, 1, 0 }, // COCKPIT VIEW
         { 0x31F0, 4, 0 }, // PUSHBACK STATE
         { 0x0578, 4, 0 }, // PLANE PITCH DEGREES
         { 0x057C, 4, 0 }, // PLANE BANK DEGREES
         { 0x036C, 1, 0 }, // STALL WARNING
         { 0x036D, 1, 0 }, // OVERSPEED WARNING
         { 0x0840, 2, 0 }, // CRASH DETECTION
         { 0x132C, 4, 0 }, // GPS DRIVES NAV1
         { 0x07C4, 4, 0 }, // AUTOPILOT NAV1 HOLD
         { 0x0800, 4, 0 }, // AUTOPILOT APPROACH HOLD
         { 0x07DC, 4, 0 }, // AUTOPILOT AIRSPEED HOLD
         { 0x07E4, 4, 0 }, // AUTOPILOT MACH HOLD
         { 0x07BC, 4, 0 }, // AUTOPILOT MASTER
         { 0x07C8, 4, 0 }, // AUTOPILOT HEADING LOCK
         { 0x07D0, 4, 0 }, // AUTOPILOT ALTITUDE LOCK
         { 0x0366, 2, 0 }, // ON GROUND
         { 0x0BC8, 2, 0 }, // PARK BRAKE
         { 0x0E90, 2, 0 }, // AMBIENT WIND VELOCITY
         { 0x0E92, 2, 0 }, // AMBIENT WIND DIRECTION
         { 0x0EEE, 2, 0 }, // SURFACE WIND CEILING
         { 0x0E8A, 2, 0 }, // AMBIENT VISIBILITY
         { 0x0E8C, 2, 0 }, // AMBIENT TEMPERATURE
         { 0x0EA4, 2, 0 }, // CLOUD BASE
         { 0x0EA6, 2, 0 }, // CLOUD COVERAGE
         { 0x0D0C, 2, 0 }, // LIGHTS ON STATES
         { 0x05D8, 2, 0 }, // SMOKE
         { 0x3BFC, 4, 0 }, // Zero Fuel Weight LBX256
         { 0x30C0, 8, 0 }, // Current weight Lbs
         { 0x7B91, 1, 0 }, // TRANSPONDER MODE C
         { 0x0354, 4, 0 }, // TRANSPONDER CODE
         { 0x023B, 1, 0 }, // ZULU HOUR
         { 0x023C, 1, 0 }, // ZULU MINUTE
         { 0x023A, 1, 0 }, // ZULU SECONDS
         { 0x0240, 2, 0 }, // ZULU YEAR
         { 0x023E, 2, 0 }, // ZULU DAY
         { 0x034E, 2, 0 }, // COM ACTIVE FREQUENCY
         { 0x3118, 2, 0 }, // COM2 ACTIVE FREQUENCY
         { 0x0350, 2, 0 }, // NAV ACTIVE FREQUENCY
         { 0x0352, 2, 0 }, // NAV2 ACTIVE FREQUENCY
         { 0x3324, 4, 0 }, // ALTIMETER
         { 0x0C18, 2, 0 }, // ALTITUDE UNITS
         { 0x0BDC, 2, 0 }, // FLAP DETENT
         { 0x28C8, 8, 0 }, // PRESSURE
         { 0x024C, 4, 0 }, // Free Virtual Memory
         { 0x034C, 2, 0 }, // ADF1 Active Frequency
         { 0x0356, 2, 0 }, // ADF1 Extended Frequency
         { 0x32FC, 2, 0 }, // Reload Counter
         { 0x3402, 2, 0 }, // PDK FLAGS
         { 0x7B81, 1, 0 }, // Online network connected
         { 0x0246, 2, 0 }, // UTC OFFSET
         { 0x23F8, 8, 0 }, // CG Percentage
      };
      /// <summary>
      /// 75 rows × 3 × 4 gives 900 bytes.
      /// </summary>
      private static readonly int iData_BASE_SIZE = (iData_BASE.GetLength(0) * iData_BASE.GetLength(1) * 4);

      /// <summary>
      /// Table for AircraftSDK.PMDG737 only. Every row is a 2-byte word decoded with GetShort
      /// through the PMDG_* throttle indices.
      /// </summary>
      private static readonly int[,] pmdgdata_BASE = new int[,] {
         { 0x621C, 2, 0 },
         { 0x621E, 2, 0 },
         { 0x6226, 2, 0 },
         { 0x6228, 2, 0 },
         { 0x622A, 2, 0 },
         { 0x6220, 2, 0 }
      };
      /// <summary>
      /// 6 rows × 3 × 4 gives 72 bytes.
      /// </summary>
      private static readonly int pmdgdata_BASE_SIZE = (pmdgdata_BASE.GetLength(0) * pmdgdata_BASE.GetLength(1) * 4);

      /// <summary>
      /// Seventeen rows copied into aircraftSpecificData for AircraftSDK.PMDG737NGX and PMDG737u.
      /// Most rows are 1-byte flags. NGX_IASMach and the three fuel rows are 4 bytes, decoded as
      /// floats.
      /// </summary>
      private static readonly int[,] pmdgxdata_BASE = new int[,] {
         { 0x6535, 1, 0 }, // NGX_ATOn
         { 0x6545, 1, 0 }, // NGX_CMDA
         { 0x6547, 1, 0 }, // NGX_CMDB
         { 0x6540, 1, 0 }, // NGX_LNAV
         { 0x653F, 1, 0 }, // NGX_Heading
         { 0x6542, 1, 0 }, // NGX_APP
         { 0x6541, 1, 0 }, // NGX_VOR
         { 0x6543, 1, 0 }, // NGX_ALT
         { 0x653D, 1, 0 }, // NGX_VNAV
         { 0x6544, 1, 0 }, // NGX_VS
         { 0x653E, 1, 0 }, // NGX_LVLCH
         { 0x6524, 4, 0 }, // NGX_IASMach
         { 0x65CD, 1, 0 }, // NGX_XPDR_Mode
         { 0x655A, 1, 0 }, // PMDG_SpeedBrake
         { 0x65E8, 4, 0 }, // NGX_FuelC
         { 0x65EC, 4, 0 }, // NGX_FuelL
         { 0x65F0, 4, 0 }  // NGX_FuelR
      };
      /// <summary>
      /// 17 rows × 3 × 4 gives 204 bytes.
      /// </summary>
      private static readonly int pmdgx_BASE_SIZE = (pmdgxdata_BASE.GetLength(0) * pmdgxdata_BASE.GetLength(1) * 4);

      /// <summary>
      /// Follows the pmdgxdata_BASE layout for rows 0 to 13. Row 14 is PMDG_HDGSEL, and rows 15 to
      /// 18 are four 4-byte fuel floats.
      /// </summary>
      private static readonly int[,] pmdg777data_BASE = new int[,] {
         { 0x6572, 1, 0 },
         { 0x6570, 1, 0 },
         { 0x6571, 1, 0 },
         { 0x6573, 1, 0 },
         { 0x6576, 1, 0 },
         { 0x657A, 1, 0 },
         { 0x6579, 1, 0 },
         { 0x6578, 1, 0 },
         { 0x6574, 1, 0 },
         { 0x6577, 1, 0 },
         { 0x6575, 1, 0 },
         { 0x6540, 4, 0 },
         { 0x65CA, 1, 0 },
         { 0x65B0, 1, 0 },
         { 0x656B, 1, 0 },
         { 0x6C0C, 4, 0 },
         { 0x6C10, 4, 0 },
         { 0x6C14, 4, 0 },
         { 0x6C18, 4, 0 }
      };
      /// <summary>
      /// Uses the column count of pmdgxdata_BASE. Both tables have 3 columns, so the byte count is
      /// the same.
      /// </summary>
      private static readonly int pmdg777_BASE_SIZE = (pmdg777data_BASE.GetLength(0) * pmdgxdata_BASE.GetLength(1) * 4);

      /// <summary>
      /// The largest add-on table at 25 rows. Rows 0 to 13 follow the NGX_* layout, row 14 is
      /// PMDG_HDGSEL, rows 15 to 23 are 4-byte fuel words and row 24 is PMDG_CMDC.
      /// </summary>
      private static readonly int[,] pmdg744v2data_BASE = new int[,] {
         { 0x65A7, 1, 0 },
         { 0x65BF, 1, 0 },
         { 0x65C0, 1, 0 },
         { 0x65B3, 1, 0 },
         { 0x65B6, 1, 0 },
         { 0x65BA, 1, 0 },
         { 0x65B9, 1, 0 },
         { 0x65B8, 1, 0 },
         { 0x65B4, 1, 0 },
         { 0x6577, 1, 0 },
         { 0x65B5, 1, 0 },
         { 0x65BE, 1, 0 },
         { 0x6C2A, 1, 0 },
         { 0x6610, 1, 0 },
         { 0x65BC, 1, 0 },
         { 0x6C54, 4, 0 },
         { 0x6C58, 4, 0 },
         { 0x6C5C, 4, 0 },
         { 0x6C60, 4, 0 },
         { 0x6C64, 4, 0 },
         { 0x6C68, 4, 0 },
         { 0x6C6C, 4, 0 },
         { 0x6C70, 4, 0 },
         { 0x6C74, 4, 0 },
         { 0x65C1, 1, 0 }
      };
      /// <summary>
      /// 25 rows × 3 × 4 gives 300 bytes, exactly the size of the 25-row aircraftSpecificData
      /// buffer in GetPositionData.
      /// </summary>
      private static readonly int pmdg744v2_BASE_SIZE = (pmdg744v2data_BASE.GetLength(0) * pmdgxdata_BASE.GetLength(1) * 4);

      /// <summary>
      /// These LVAR tables share the scratch offsets from 0x66D0 onward, and only one table is
      /// queued per GetPositionData call. Row order must match the matching *_ index constants.
      /// </summary>
      private static readonly LVAR[] pmdg744data_BASE = new LVAR[] {
         new LVAR(":MCP_AT_ARM_Switch_var", 0x66D0, 1, true),
         new LVAR(":MCP_CMD_C_Switch_var", 0x66D1, 1, true),
         new LVAR(":MCP_CMD_L_Switch_var", 0x66D2, 1, true),
         new LVAR(":MCP_CMD_R_Switch_var", 0x66D3, 1, true),
         new LVAR(":MCP_VNAV_Switch_var", 0x66D4, 1, true),
         new LVAR(":MCP_FLCH_Switch_var", 0x66D5, 1, true),
         new LVAR(":MCP_LNAV_Switch_var", 0x66D6, 1, true),
         new LVAR(":MCP_APP_Switch_var", 0x66D7, 1, true),
         new LVAR(":MCP_LOC_Switch_var", 0x66D8, 1, true),
         new LVAR(":MCP_ALT_HOLD_Switch_var", 0x66D9, 1, true),
         new LVAR(":MCP_VS_Switch_var", 0x66DA, 1, true),
         new LVAR(":TCASPanel_SelectKnob_var", 0x66DB, 1, true)
      };

      /// <summary>
      /// Sixteen one-byte switch LVARs placed from 0x66D0 to 0x66E0. They are queued only in the
      /// AircraftSDK.PMDG_MD11 case and decoded with GetByte.
      /// </summary>
      private static readonly LVAR[] pmdg11data_BASE = new LVAR[] {
         new LVAR(":FCP_AUTOFLIGHT_Switch_var", 0x66D0, 1, true),
         new LVAR(":FCP_APPRLAND_Switch_var", 0x66D1, 1, true),
         new LVAR(":FCP_PROF_Switch_var", 0x66D2, 1, true),
         new LVAR(":FCP_HDG_Switch_var", 0x66D3, 1, true),
         new LVAR(":FCP_NAV_Switch_var", 0x66D5, 1, true),
         new LVAR(":FCP_SPD_Switch_var", 0x66D6, 1, true),
         new LVAR(":FCP_IAS_MACH_Switch_var", 0x66D7, 1, true),
         new LVAR(":FCP_FMS_SPD_Switch_var", 0x66D8, 1, true),
         new LVAR(":FCP_SPD_Switch_var", 0x66D9, 1, true),
         new LVAR(":FCP_ALT_Switch_var", 0x66DA, 1, true),
         new LVAR(":THROTTLES_ATS_L_Switch_var", 0x66DB, 1, true),
         new LVAR(":YOKE_AP_DISCONNECT_CAPT_Switch_var", 0x66DC, 1, true),
         new LVAR(":FLAPS_DAF_ANGLE_var", 0x66DD, 1, true),
         new LVAR(":YOKE_AP_DISCONNECT_FO_Switch_var", 0x66DE, 1, true),
         new LVAR(":THROTTLES_ATS_R_Switch_var", 0x66DF, 1, true),
         new LVAR(":XPDR_MODE_Knob_var", 0x66E0, 1, true)
      };

      /// <summary>
      /// Fifteen LVARs for AircraftSDK.TFDi717. The last entry is 2 bytes wide and is decoded with
      /// GetShort when the averaged flap reading is below 1.
      /// </summary>
      private static readonly LVAR[] tfdi717data_BASE = new LVAR[] {
         new LVAR(":B717_fcp_cgs_autoflight", 0x66D0, 1, true),
         new LVAR(":B717_fcp_cgs_apprland", 0x66D1, 1, true),
         new LVAR(":B717_fcp_cgs_prof", 0x66D2, 1, true),
         new LVAR(":B717_fcp_cgs_hdg_base", 0x66D3, 1, true),
         new LVAR(":B717_fcp_cgs_nav", 0x66D4, 1, true),
         new LVAR(":B717_fcp_cgs_speed_base", 0x66D5, 1, true),
         new LVAR(":B717_fcp_cgs_iasmach", 0x66D6, 1, true),
         new LVAR(":B717_fcp_cgs_fmsspd", 0x66D7, 1, true),
         new LVAR(":B717_fcp_cgs_alt_base", 0x66D8, 1, true),
         new LVAR(":B717_mip_yoke_captain_apdisco", 0x66D9, 1, true),
         new LVAR(":B717_mip_yoke_fo_apdisco", 0x66DA, 1, true),
         new LVAR(":b717_thr_atsoff_left", 0x66DB, 1, true),
         new LVAR(":b717_thr_atsoff_right", 0x66DC, 1, true),
         new LVAR(":B717_ped_tcasmode", 0x66DE, 1, true),
         new LVAR(":B717_thr_flaps_handle_axis", 0x66DF, 2, true)
      };

      /// <summary>
      /// Read only for AircraftSDK.B757, in the same batch as the NAV1 and NAV2 course words.
      /// ":859mode" supplies the transponder state.
      /// </summary>
      private static readonly LVAR[] qw757data_BASE = new LVAR[] {
         new LVAR(":lnav", 0x66D0, 1, true),
         new LVAR(":vnav", 0x66D1, 1, true),
         new LVAR(":vs_show", 0x66D2, 1, true),
         new LVAR(":859mode", 0x66D3, 1, true)
      };
      /// <summary>
      /// Increment and decrement share one offset because only one of them is written per SetNAV1
      /// call.
      /// </summary>
      private static readonly LVAR qw757_crs1_inc = new LVAR("::crs_dir_incr", 0x66D4, 1, true);
      private static readonly LVAR qw757_crs1_dec = new LVAR("::crs_dir_decr", 0x66D4, 1, true);

      /// <summary>
      /// Seventeen LVARs for AircraftSDK.B757CapSim and B767CapSim. The 4-byte entry at 0x66D4
      /// moves the next one up to 0x66D8, and the rest follow one byte apart.
      /// </summary>
      private static readonly LVAR[] cs757data_BASE = new LVAR[] {
         new LVAR(":G03_024_LT0", 0x66D0, 1, true),
         new LVAR(":G03_025_LT0", 0x66D1, 1, true),
         new LVAR(":G03_026_LT0", 0x66D2, 1, true),
         new LVAR(":G03_006_SW2", 0x66D3, 1, true),
         new LVAR(":G03_001_IND", 0x66D4, 4, true),
         new LVAR(":G03_008_LT0", 0x66D8, 1, true),
         new LVAR(":G03_012_LT0", 0x66D9, 1, true),
         new LVAR(":G03_013_LT0", 0x66DA, 1, true),
         new LVAR(":G03_011_LT0", 0x66DB, 1, true),
         new LVAR(":G03_016_BUT", 0x66DC, 1, true),
         new LVAR(":G03_017_LT0", 0x66DD, 1, true),
         new LVAR(":G03_019_LT0", 0x66DE, 1, true),
         new LVAR(":G03_020_LT0", 0x66DF, 1, true),
         new LVAR(":G03_022_LT0", 0x66E0, 1, true),
         new LVAR(":G03_023_LT0", 0x66E1, 1, true),
         new LVAR(":P15_004_GL4", 0x66E2, 1, true),
         new LVAR(":P05_010_HDL", 0x66E3, 1, true)
      };

      /// <summary>
      /// The GSX rows sit at 0x66F0 and above, so they can be queued in the same batch as the
      /// aircraft LVARs at 0x66D0.
      /// </summary>
      private static readonly LVAR[] GSXdata_BASE = new LVAR[] {
         new LVAR(":FSDT_VAR_Frozen", 0x66F0, 1, true),
         new LVAR(":FSDT_GSX_CATERING_STATE", 0x66F1, 1, true),
         new LVAR(":FSDT_GSX_REFUELING_STATE", 0x66F2, 1, true),
         new LVAR(":FSDT_GSX_DEICING_STATE", 0x66F3, 1, true),
         new LVAR(":FSDT_GSX_BOARDING_STATE", 0x66F4, 1, true),
         new LVAR(":FSDT_GSX_DEBOARDING_STATE", 0x66F5, 1, true),
         new LVAR(":FSDT_GSX_NUMPASSENGERS_BOARDING", 0x66F6, 2, true),
         new LVAR(":FSDT_GSX_NUMPASSENGERS_DEBOARDING", 0x66F8, 2, true),
         new LVAR(":FSDT_GSX_BOARDING_CARGO_PERCENT", 0x66FA, 1, true),
         new LVAR(":FSDT_GSX_DEBOARDING_CARGO_PERCENT", 0x66FB, 1, true),
         new LVAR(":FSDT_GSX_NUMPASSENGERS", 0x66FC, 2, true)
      };

      /// <summary>
      /// Maps the iFly flap status index to degrees. An index of 7 or more would throw
      /// IndexOutOfRangeException.
      /// </summary>
      private static readonly short[] b7x7Flaps = new short[] { 0, 1, 5, 10, 20, 25, 30 };

      // Aircraft Info
      private bool _pmdgWarning;
      /// <summary>
      /// 0 means the cabin class count is not known yet. It is reset on each reload; the 737 and
      /// 744v2 branches fill it only while it is still 0, while the 777 and MD-11 branches set 3
      /// outright.
      /// </summary>
      private byte _pmdgClassCount = 0;
      /// <summary>
      /// Set from the aircraft path during AircraftSDK.B757 and B757CapSim detection and kept
      /// between calls. It indexes B757_Codes and B757_EQTypes.
      /// </summary>
      private B757Type _757EquipmentType;
      private IF747 _ifEquipmentType;
      /// <summary>
      /// AIR file whose stations were last cached in _payload. A different AIR file makes the
      /// PayloadStations getter rebuild the cache and reset _payloadAdjustAmount.
      /// </summary>
      private string _originalAIRFile = String.Empty;
      /// <summary>
      /// Free memory at the last low-memory warning. Starting at Int32.MaxValue lets the first low
      /// reading warn, and Connect resets it for each new session.
      /// </summary>
      private int _memoryFree = Int32.MaxValue;
      /// <summary>
      /// Pounds added to the reported total weight. The payload setter leaves it non-zero only on
      /// SimVersion.FS9; Init and an AIR file change reset it to 0.
      /// </summary>
      private double _payloadAdjustAmount = 0;
      /// <summary>
      /// Last passenger count reported, so the "Detected" log line is written only when the count
      /// changes. PassengerCount also updates it.
      /// </summary>
      private int _lastPax;
      private AircraftInfo _aircraftInfo;
      /// <summary>
      /// Last decoded position, set by GetPositionData and CurrentPosition. Paused, TX,
      /// CheckSimRate and SaveFlight read it, and GetPositionData uses its OnGround flag to decide
      /// whether to queue the ground-service LVARs.
      /// </summary>
      private PositionData _lastPos;
      private bool _isConnected;
      private bool _isRemote;
      /// <summary>
      /// Transponder mode in the add-on's own raw scale, for example mode × 10 for the
      /// AircraftSDK.PMDG744 knob. It is refreshed on each position read so the TX setter can work
      /// out how many knob steps to send.
      /// </summary>
      private byte _rawTCASMode;
      /// <summary>
      /// NAV1 course read for AircraftSDK.B757 on each position read. SetNAV1 turns the difference
      /// from the requested course into increment or decrement steps.
      /// </summary>
      private short _nav1Heading;
      /// <summary>
      /// Last data read from _vPilot. Its LastMessageID is compared with each new read, so queued
      /// messages are fetched and logged only when the ID rises.
      /// </summary>
      private VPilotData _lastVPData;

      /// <summary>
      /// Reads the loaded aircraft in one FSUIPC batch, then works out the add-on SDK,
      /// capabilities, tanks, exits and ICAO code. Returns null only when not connected. If the
      /// batch fails, it returns a partly filled object without storing it in _aircraftInfo.
      /// </summary>
      private AircraftInfo GetAircraftInfo()
      {
         if (!_isConnected)
            return null;

         // acData_BASE has 19 rows, so lvarBase is 19 and the two capability LVAR results use rows
         // 19 and 20.
         int lvarBase = acData_BASE.GetLength(0);
         // The base rows come first and the capability LVAR results follow them. The token for
         // capability LVAR k sits at row lvarBase + k.
         int[,] offsets = new int[lvarBase + acCapData_BASE.Length, 3];

         // Only the 19 base rows are copied (228 bytes). The two extra rows keep zero offsets and
         // sizes and use only their token column.
         Buffer.BlockCopy(acData_BASE, 0, offsets, 0, acData_BASE_SIZE);

         // The first load always logs. Later loads log only when the reload counter or the AIR
         // file changes.
         bool logReload = (_aircraftInfo == null);
         AircraftInfo ai = new AircraftInfo();
         // The three equipment codes are kept outside the lock block so that detection and the
         // closing log switch can index the equipment arrays. Each may be replaced by 0 when out
         // of range.
         byte equipType = 0;
         byte xEquipType = 0;
         byte ifEquipType = 0;
         String basedir = String.Empty;
         int i = 0, k;

         // Every FSUIPC call below adds to _uipc's one batch, so the lock stops other threads from
         // adding to or processing it mid-sequence. A C# lock is reentrant, so CurrentPosition can
         // call this method while it already holds the same lock.
         lock (_uipc)
         {
            int result = 0;

            // swAI times aircraft detection and is stopped just before the result is stored.
            swAI.Start();

            // Read main Aircraft block
            for (short s = 0; s < lvarBase; s++)
               _uipc.FSUIPC_Read(offsets[s, 0], offsets[s, 1], ref offsets[s, 2], ref result);

            // Receive the read tokens for each tank's size and level, indexed like TANK_OFFSETS.
            int[] tankSizeOffsets = new int[TANKSIZE_OFFSETS.Length];
            int[] tankOffsets = new int[TANK_OFFSETS.Length];

            // Read tank sizes
            for (i = 0; i < TANKSIZE_OFFSETS.Length; i++)
            {
               // Every tank is read here, present or not, because the sizes decide which tanks
               // exist.
               _uipc.FSUIPC_Read(TANKSIZE_OFFSETS[i], 4, ref tankSizeOffsets[i], ref result);
               _uipc.FSUIPC_Read(TANK_OFFSETS[i], 4, ref tankOffsets[i], ref result);
            }

            // Add all LVAR queries in batch
            for (k = 0; k < acCapData_BASE.Length; k++)
            {
               LVAR lvar = acCapData_BASE[k];
               // junk takes the token of each write; write tokens are not needed afterwards.
               int junk = 0;
               byte[] encodedName = lvar.EncodedName;

               // The LVAR request sequence is: offset/size word to 0xD7C, then the encoded name to
               // 0xD80, then a read of the target offset. Every LVAR access in this file queues
               // them in this order within one batch.
               _uipc.FSUIPC_Write(0xD7C, lvar.EncodedOffsetSize, ref junk, ref result);
               _uipc.FSUIPC_Write(0xD80, encodedName.Length, encodedName, ref junk, ref result);
               _uipc.FSUIPC_Read(lvar.Offset, lvar.Size, ref offsets[k + lvarBase, 2], ref result);
            }

            // One Process call runs the 19 base reads, the 22 tank reads and both LVAR sequences.
            // No token is valid before it returns true.
            if (!_uipc.FSUIPC_Process(ref result))
            {
               // Abort
               SendLogMessage(String.Format("Error {0} loading AircraftInfo", FSUIPCError.Format(result)), LogSeverity.Error, null, false);
               return ai;
            }

            // The row indices used from here on (0, 1, 2 … 18) refer to the row order of
            // acData_BASE.
            basedir = GetString(offsets[0, 2], 256);
            // GetString cuts each 256-byte path at its first NUL. A path that is not rooted is
            // taken as relative to the base directory read just above.
            String AIRPath = GetString(offsets[1, 2], 256);
            if (!Path.IsPathRooted(AIRPath))
               AIRPath = Path.Combine(basedir, AIRPath);
            ai.AIRPath = AIRPath;
            // The 12-byte tail code later becomes the INI file name used for cabin class
            // detection.
            ai.TailCode = GetString(offsets[14, 2], 12);

            // Check AircraftInfo for changes
            ai.ReloadCount = GetShort(offsets[10, 2]);
            int PreviousReload = (_aircraftInfo == null) ? 0 : _aircraftInfo.ReloadCount;
            // When _aircraftInfo is null, the comparison is against null, but logReload is already
            // true in that case.
            logReload |= (ai.ReloadCount != PreviousReload) || (ai.AIRFile != _aircraftInfo?.AIRFile);
            if (logReload)
            {
               SendLogMessage(String.Format("Reload count is {0}, was {1}", ai.ReloadCount, PreviousReload), LogSeverity.Verbose, null, false);
               SendLogMessage(String.Format("Aircraft Path = {0}, AIR File = {1}", ai.AircraftDirectory, ai.AIRFile), LogSeverity.Verbose, null, false);
            }

            // Engine type and count decide which engine offsets GetPositionData reads and how many
            // columns its engineInfo array has.
            ai.EngineType = (EngineType)GetByte(offsets[3, 2]);
            ai.EngineCount = GetShort(offsets[4, 2]);
            // Removes the ×256 scale. For example, a raw value of 12,800,000 gives 50,000 lb.
            ai.ZeroFuelWeight = GetInt(offsets[5, 2]) >> 8;
            // Also stored × 256. When FSUIPC is local, a result of 0 is replaced from aircraft.cfg
            // later.
            ai.MaxGrossWeight = GetInt(offsets[8, 2]) >> 8;
            // The station count sizes the token arrays in the PayloadStations getter.
            ai.PayloadCount = (ushort)GetByte(offsets[9, 2]);
            // The UTC correction in seconds is carried over from the previous info object, since
            // nothing here reads it from the simulator. GetPositionData adds it to SimTime.
            ai.UTCDelta = _aircraftInfo?.UTCDelta ?? 0;

            // Equipment code bytes for three add-on families. Each is range-checked against its
            // label array before use.
            equipType = GetByte(offsets[11, 2]);
            xEquipType = GetByte(offsets[12, 2]);
            ifEquipType = GetByte(offsets[13, 2]);

            // Check cockpit position for P3D
            if (SimulatorVersion == SimVersion.P3Dx64)
            {
               double pointX, pointZ;
               double pointP, pointA;
               int dist;

               // The eyepoint rows are read as plain doubles, while rows 15 and 16 are
               // fixed-point, which is why only the latter are scaled below.
               pointX = GetDouble(offsets[17, 2]);
               pointZ = GetDouble(offsets[18, 2]);
               // Latitude units are degrees × 10001750 × 2^32 / 90, and longitude units are
               // degrees × 2^64 / 360. The same conversion appears in GetPositionData.
               pointP = GetLong(offsets[15, 2]) * 90.0 / (10001750.0 * 65536.0 * 65536.0);
               pointA = GetLong(offsets[16, 2]) * 360.0 / (65536.0 * 65536.0 * 65536.0 * 65536.0);

               // Convert.ToInt32 rounds to the nearest whole foot, with halves going to the even
               // number.
               dist = Convert.ToInt32(GeoUtils.DistanceFeet(new GeoPosition(pointX, pointZ), new GeoPosition(pointP, pointA)));
               // Only eyepoint offsets between 1 and 349 feet are accepted. Zero or larger values
               // leave EyepointDistance unset.
               if (dist > 0 && dist < 350)
               {
                  ai.EyepointDistance = dist;
                  SendLogMessage(String.Format("Cockpit is {0} feet forward of aircraft center", dist), LogSeverity.Verbose, null, false);
               }
            }

            // Row lvarBase + 1 holds the ":RAAS_Enable" result. Any non-zero value adds
            // SimConnect, which is removed again below unless the SDK is AircraftSDK.IFly744 or
            // PMDG777.
            if (GetByte(offsets[lvarBase + 1, 2]) > 0)
               ai.Capabilities |= SimCapabilities.SimConnect;

            // Determine whether GSX is running
            byte gsxStatus = GetByte(offsets[lvarBase, 2]);
            // Only GSX states 1 to 6 count as GSX running; 0 and 7 or more do not.
            if (gsxStatus > 0 && gsxStatus < 7)
            {
               SendLogMessage(String.Format("GSX status = {0}", gsxStatus), LogSeverity.Verbose, null, false);
               ai.Capabilities |= SimCapabilities.GSX;
            }

            // Online -- connected through WideClient
            if (_isRemote)
               ai.Capabilities |= SimCapabilities.Online;

            // Detect fuel tanks
            double unitMultiplier = GetShort(offsets[2, 2]) / 256.0;

            for (i = 0; i < TANKSIZE_OFFSETS.Length; i++)
            {
               // Tanks with a size of zero or less are treated as absent and get no FuelTank
               // entry.
               int tankSizeLB = GetInt(tankSizeOffsets[i]);
               if (tankSizeLB > 0)
               {
                  // The tank level is a fraction where 128 × 65536 (8,388,608) means full. For
                  // example, 4,194,304 gives 0.5.
                  double tankAmountLB = GetInt(tankOffsets[i]) / 65536.0 / 128.0;
                  // The loop index doubles as the Tank value, so TANK_OFFSETS order must match
                  // Tank. For example, size 1000 and level 4,194,304 with multiplier 6.7 give a
                  // maximum of 6700 and an amount of 3350.
                  FuelTank ft = new FuelTank()
                  {
                     Type = (Tank)i,
                     Maximum = tankSizeLB * unitMultiplier,
                     Amount = tankAmountLB * tankSizeLB * unitMultiplier
                  };
                  ai.AddTank(ft);
                  if (logReload)
                     SendLogMessage(String.Format("Detected {0} tank", ft.Type), LogSeverity.Verbose, null, false);
               }
            }

            // Detect "AGL (feet) sim unload height" setting
            double baseAltitudeFeet = GetInt(offsets[6, 2]) * 3.2808399 / 256d;
            // The integer part of the altitude in metres, less the ground height, gives the height
            // of the idle aircraft. Only offsets under 100 ft are used as BaseAGL, the correction
            // subtracted from every AGL reading.
            double ceilingFeet = GetInt(offsets[7, 2]) * 3.2808399 - baseAltitudeFeet;
            if (Math.Abs(ceilingFeet) < 100)
               ai.BaseAGL = (short)ceilingFeet;
         } // Lock

         // The warning and cabin-class detection reset only on a reload, so each warning is logged
         // once per aircraft.
         if (logReload)
         {
            // Reset PMDG Class Count
            _pmdgWarning = false;
            _pmdgClassCount = 0;
         }

         // Level-D 767 Detection
         if (ai.AIRFile.Equals(LDSAirNames, StringComparison.InvariantCultureIgnoreCase))
         {
            ai.SDK = AircraftSDK.LevelD767;
            ai.AutoPilot = AutopilotType.Sim;
            ai.Capabilities |= SimCapabilities.SDK;
         }

         // TFDi 717 Detection
         if (ai.AIRFile.Equals(TFDiAirNames, StringComparison.InvariantCultureIgnoreCase) &&
             ai.AircraftDirectory.StartsWith("TFDi", StringComparison.OrdinalIgnoreCase))
         {
            ai.SDK = AircraftSDK.TFDi717;
            ai.AutoPilot = AutopilotType.Custom;
            ai.Capabilities |= SimCapabilities.SDK;
         }

         // PMDG 737
         for (i = 0; ai.SDK == AircraftSDK.None && i < PMDGAirNames.Length; i++)
         {
            // Must start with PMDG, panel.cfg cannot have been changed
            if (ai.AIRFile.Equals(PMDGAirNames[i], StringComparison.OrdinalIgnoreCase) && ai.AircraftDirectory.StartsWith("PMDG", StringComparison.OrdinalIgnoreCase))
            {
               // On SimVersion.FS9 a match sets the plain AircraftSDK.PMDG737 only, with no
               // equipment code, class lookup or extra capabilities.
               if (IsLikeFSX)
               {
                  // ToUpperInvariant makes the "NGXU" test case-insensitive, and the test is made
                  // only on SimVersion.P3Dx64.
                  bool ngXu = (SimulatorVersion == SimVersion.P3Dx64) && ai.AircraftDirectory.ToUpperInvariant().Contains("NGXU");
                  String pmdgVer = ngXu ? "NGXu" : "NGX";
                  String[] eqList = ngXu ? PMDG737u_EQTypes : PMDG737_EQTypes;

                  // Out-of-range codes fall back to 0, which maps to an empty ICAO code and the
                  // "DISABLED" label.
                  if (equipType >= eqList.Length)
                  {
                     SendLogMessage(String.Format("Unknown PMDG {1} version code - {0}", equipType, pmdgVer), LogSeverity.Warning, null, false);
                     equipType = 0;
                  }
                  else if (equipType == 0 && !_pmdgWarning)
                  {
                     SendLogMessage(String.Format("PMDG {0} SDK incorrectly configured in 737NGX_Options.ini!", pmdgVer), LogSeverity.Warning, null, false);
                     _pmdgWarning = true;
                  }

                  // Determine number of passenger classes
                  if (_pmdgClassCount == 0 && !String.IsNullOrEmpty(ai.TailCode) && !_pmdgWarning)
                  {
                     // For example, tail "ABC" with version "NGX" gives <basedir>\PMDG\PMDG 737
                     // NGX\Aircraft\ABC.ini.
                     String tailCfg = Path.Combine(basedir, "PMDG", String.Format("PMDG 737 {0}", pmdgVer), "Aircraft", String.Format("{0}.ini", ai.TailCode));
                     if (!File.Exists(tailCfg))
                     {
                        SendLogMessage(String.Format("{0} does not exist!", tailCfg), LogSeverity.Verbose, null, false);
                        SendLogMessage(String.Format("Cannot load PMDG {0} aircraft options!", pmdgVer), LogSeverity.Error, null, false);
                        _pmdgClassCount = 2; // Two-cabin
                     }
                     else
                     {
                        // A missing key gives the default "0", which counts as a two-class cabin.
                        bool oneClass = (RegTools.ReadINI("Airframe", "SingleClassCabin", "0", tailCfg) == "1");
                        _pmdgClassCount = (byte)(oneClass ? 1 : 2);
                        if (logReload)
                           SendLogMessage(String.Format("Detected PMDG {1} {0}-class cabin", _pmdgClassCount, pmdgVer), LogSeverity.Verbose, null, false);
                     }
                  }
                  else if (_pmdgClassCount == 0)
                  {
                     _pmdgClassCount = 2; // Just use two-cabin in case we cannot see tail cfg
                  }

                  ai.SDK = ngXu ? AircraftSDK.PMDG737u : AircraftSDK.PMDG737NGX;
                  // equipType is within range after the check above, so both code arrays can be
                  // indexed directly.
                  ai.Code = ngXu ? PMDG737u_Codes[equipType] : PMDG737_Codes[equipType];
                  ai.AutoPilot = AutopilotType.Sim;
                  ai.Capabilities |= SimCapabilities.Autopilot | SimCapabilities.SDK | SimCapabilities.Transponder | SimCapabilities.Crash | SimCapabilities.Slewing;
               }
               else // != P3D/FSX
               {
                  ai.SDK = AircraftSDK.PMDG737;
                  ai.AutoPilot = AutopilotType.Sim;
                  ai.Capabilities |= SimCapabilities.SDK;
               }
            }
         }

         // PMDG 777
         for (i = 0; IsLikeFSX && ai.SDK == AircraftSDK.None && i < PMDG777AirNames.Length; i++)
         {
            if (ai.AIRFile.Equals(PMDG777AirNames[i], StringComparison.OrdinalIgnoreCase) && ai.AircraftDirectory.StartsWith("PMDG 777", StringComparison.OrdinalIgnoreCase))
            {
               if (xEquipType >= PMDG777_EQTypes.Length)
               {
                  SendLogMessage(String.Format("Unknown PMDG 777 version code - {0}", xEquipType), LogSeverity.Warning, null, false);
                  xEquipType = 0;
               }
               else if (xEquipType == 0 && !_pmdgWarning)
               {
                  SendLogMessage("PMDG 777 is incorrectly configured in 777X_Options.ini!", LogSeverity.Warning, null, false);
                  _pmdgWarning = true;
               }
               // Three cabin classes are assumed for every match; no INI file is read.
               _pmdgClassCount = 3;
               ai.SDK = AircraftSDK.PMDG777;
               ai.AutoPilot = AutopilotType.Sim;
               ai.Code = PMDG777_Codes[xEquipType];
               ai.Capabilities |= SimCapabilities.Autopilot | SimCapabilities.SDK | SimCapabilities.Transponder | SimCapabilities.Crash | SimCapabilities.Slewing;
            }
         }

         // QualityWings 757
         if (ai.SDK == AircraftSDK.None && ai.AIRPath.Contains("QualityWings") && ai.AIRFile.StartsWith("QWSIM", StringComparison.InvariantCultureIgnoreCase))
         {
            ai.SDK = AircraftSDK.B757;
            ai.Code = B757_Codes[(byte)_757EquipmentType];
            ai.AutoPilot = AutopilotType.Sim;
            ai.Capabilities |= (SimCapabilities.SDK | SimCapabilities.NavLVAR | SimCapabilities.Crash | SimCapabilities.Slewing);

            // The spaces around " 753 " and " 752F " make these match only a separate word in the
            // path. A path matching neither is taken as the base B752 type.
            if (ai.AircraftPath.Contains(" 753 "))
               _757EquipmentType = B757Type.B753;
            else
            if (ai.AircraftPath.Contains(" 752F "))
               _757EquipmentType = B757Type.B752F;
            else
               _757EquipmentType = B757Type.B752;
         }

         // CaptainSim 757
         if (SimulatorVersion == SimVersion.P3Dx64 && ai.SDK == AircraftSDK.None && ai.AIRPath.Contains("CS_B757-") && ai.AIRFile.StartsWith("cs757-"))
         {
            ai.SDK = AircraftSDK.B757CapSim;
            ai.AutoPilot = AutopilotType.Sim;
            ai.Capabilities |= (SimCapabilities.Autopilot | SimCapabilities.SDK | SimCapabilities.Crash | SimCapabilities.Slewing);

            // Checked in order; a path matching neither string is taken as B752.
            if (ai.AircraftPath.Contains("CS_B757-300-III"))
               _757EquipmentType = B757Type.B753;
            else
            if (ai.AircraftPath.Contains("F-III"))
               _757EquipmentType = B757Type.B752F;
            else
               _757EquipmentType = B757Type.B752;
         }

         // CaptainSim 767
         if (SimulatorVersion == SimVersion.P3Dx64 && ai.SDK == AircraftSDK.None && ai.AIRPath.Contains("CS_B767-300") && ai.AIRFile.StartsWith("cs767-300"))
         {
            ai.SDK = AircraftSDK.B767CapSim;
            ai.AutoPilot = AutopilotType.Sim;
            ai.Capabilities |= (SimCapabilities.Autopilot | SimCapabilities.SDK | SimCapabilities.Crash | SimCapabilities.Slewing);
         }

         // PMDG 744, MD-11, 747v2, iFly
         if (IsLikeFSX && ai.SDK == AircraftSDK.None)
         {
            // PMDG MD-11
            for (i = 0; ai.SDK == AircraftSDK.None && i < PMDGMD11AirNames.Length; i++)
            {
               if (ai.AIRFile.Equals(PMDGMD11AirNames[i], StringComparison.OrdinalIgnoreCase) && ai.AircraftDirectory.StartsWith("PMDG_MD11", StringComparison.OrdinalIgnoreCase))
               {
                  ai.SDK = AircraftSDK.PMDG_MD11;
                  ai.AutoPilot = AutopilotType.Custom;
                  _pmdgClassCount = 3;
                  ai.Capabilities |= SimCapabilities.SDK;
               }
            }

            // PMDG 747x
            for (i = 0; ai.SDK == AircraftSDK.None && i < PMDG744AirNames.Length; i++)
            {
               // The directory prefix test here is case-sensitive, unlike most others. The "400F"
               // suffix test ignores case.
               if (ai.AIRFile.Equals(PMDG744AirNames[i], StringComparison.OrdinalIgnoreCase) && ai.AircraftDirectory.StartsWith("PMDG747-400"))
               {
                  ai.SDK = ai.AircraftDirectory.EndsWith("400F", StringComparison.OrdinalIgnoreCase) ? AircraftSDK.PMDG744F : AircraftSDK.PMDG744;
                  ai.AutoPilot = AutopilotType.Sim;
                  ai.Capabilities |= SimCapabilities.SDK;
               }
            }

            // PMDG 747v2
            for (i = 0; ai.SDK == AircraftSDK.None && i < PMDG744v2Airnames.Length; i++)
            {
               // Any directory starting with "PMDG" qualifies, compared ignoring case.
               if (ai.AIRFile.Equals(PMDG744v2Airnames[i], StringComparison.OrdinalIgnoreCase) && ai.AircraftDirectory.StartsWith("PMDG", StringComparison.OrdinalIgnoreCase))
               {
                  // The same range check as the other families, using the code read from 0x6C79.
                  if (ifEquipType >= PMDG744_EQTypes.Length)
                  {
                     SendLogMessage(String.Format("Unknown PMDG 747v2 version code - {0}", ifEquipType), LogSeverity.Warning, null, false);
                     ifEquipType = 0;
                  }
                  else if (ifEquipType == 0 && !_pmdgWarning)
                  {
                     SendLogMessage("PMDG 747v2 is incorrectly configured in 747_QOTSII_Options.ini!", LogSeverity.Warning, null, false);
                     _pmdgWarning = true;
                  }

                  // The 747v2 equipment code 3 is the B747-400M entry and gets two classes; every
                  // other type gets three.
                  if (_pmdgClassCount == 0 && !_pmdgWarning)
                     _pmdgClassCount = (byte)(ifEquipType == 3 ? 2 : 3);
                  else if (_pmdgClassCount == 0)
                     _pmdgClassCount = 3;

                  ai.SDK = AircraftSDK.PMDG744v2;
                  ai.Code = PMDG744_Codes[ifEquipType];
                  ai.AutoPilot = AutopilotType.Sim;
                  ai.Capabilities |= SimCapabilities.SDK | SimCapabilities.Transponder | SimCapabilities.Crash | SimCapabilities.Slewing;
               }
            }

            // iFly 747
            for (i = 0; ai.SDK == AircraftSDK.None && i < IFly744Airnames.Length; i++)
            {
               // Matched on the AIR file name alone.
               if (ai.AIRFile.Equals(IFly744Airnames[i], StringComparison.OrdinalIgnoreCase))
               {
                  ai.AutoPilot = AutopilotType.Sim;
                  ai.SDK = AircraftSDK.IFly744;

                  // A case-sensitive prefix test; any other directory counts as the 744 type.
                  if (ai.AircraftDirectory.StartsWith("iFly 748"))
                     _ifEquipmentType = IF747.IF748;
                  else
                     _ifEquipmentType = IF747.IF744;

                  ai.Code = IF747_Codes[(byte)_ifEquipmentType];
                  ai.Capabilities |= SimCapabilities.Autopilot | SimCapabilities.SDK | SimCapabilities.Transponder | SimCapabilities.Crash | SimCapabilities.Slewing;
               }
            }
         }

         // Aircraft without a detected SDK still report slew and crash state from the default
         // offsets.
         if (ai.SDK == AircraftSDK.None)
         {
            ai.Capabilities |= SimCapabilities.Slewing | SimCapabilities.Crash;
         }

         // The aircraft.cfg and panel.cfg files are only readable when FSUIPC is local. Over
         // WideClient these fallbacks are skipped.
         if (!_isRemote)
         {
            // aircraft.cfg in the aircraft folder supplies the gross weight, afterburner and type
            // code fallbacks below.
            String airCfg = Path.Combine(ai.AircraftPath, "aircraft.cfg");

            // Detect weight fields
            double tmp = 0;
            // new CultureInfo(String.Empty) is the invariant culture, so the decimal point is '.'
            // whatever the user's locale.
            if (ai.MaxGrossWeight == 0 && Double.TryParse(RegTools.ReadINI("WEIGHT_AND_BALANCE", "max_gross_weight", "0", airCfg), NumberStyles.Float | NumberStyles.AllowThousands, new CultureInfo(String.Empty), out tmp))
               ai.MaxGrossWeight = (int)tmp;

            // Fallback: panel alias detection
            if (ai.SDK == AircraftSDK.None)
            {
               String panelCfg = Path.Combine(ai.AircraftPath, "panel", "panel.cfg");
               // String.Empty is the default when the key is missing, and the value is uppercased
               // before the two literal comparisons.
               String fltsimAlias = RegTools.ReadINI("fltsim", "alias", String.Empty, panelCfg).ToUpper();
               if (fltsimAlias == @"FSFSCONV\PANEL.JET.767" || fltsimAlias == @"FSFSCONV\PANEL.JET.757")
                  ai.SDK = AircraftSDK.FSFSCONV767;
            }

            // Detect Afterburner Capability
            if (RegTools.ReadINI("TurbineEngineData", "afterburner_available", "0", airCfg) == "1")
            {
               ai.Capabilities |= SimCapabilities.Throttle;
               SendLogMessage("Afterburner detected", LogSeverity.Verbose, null, false);
            }

            // Fallback: If Code not already set by aircraft-specific SDK
            if (String.IsNullOrEmpty(ai.Code))
               ai.Code = RegTools.ReadINI("General", (SimulatorVersion == SimVersion.MSFS_20) ? "icao_type_designator" : "atc_model", String.Empty, airCfg).ToUpper();

            // Level-D 767 LDS
            if (ai.SDK == AircraftSDK.LevelD767 && !_lds.Connected)
            {
               LDSResult status = _lds.Open();
               if (status == LDSResult.OK)
               {
                  try
                  {
                     LDSData ld = _lds.ReadData();
                     ai.ZeroFuelWeight = ld.zfw;
                     SendLogMessage("LDS767 SDK Connection active", LogSeverity.Info, null, false);
                  }
                  catch (LDSException e)
                  {
                     SendLogMessage(String.Format("Cannot read LDS767 SDK - {0}", e.Message), LogSeverity.Error, null, false);
                     // Closing after a failed read leaves _lds disconnected, so the next detection
                     // tries Open again.
                     _lds.Close();
                  }
               }
               else
               {
                  SendLogMessage(String.Format("Cannot connect to LDS767 - {0}", LDS.GetError(status)), LogSeverity.Error, null, false);
               }
            }

            // iFly 747 SDK
            if (ai.SDK == AircraftSDK.IFly744 && !_iF744.Connected)
            {
               IFlyResult status = _iF744.Open(IFly.FindSimWindow());
               if (status == IFlyResult.OK)
                  SendLogMessage("iFly 747 SDK Connection active", LogSeverity.Info, null, false);
               else
                  SendLogMessage(String.Format("Cannot connect to iFly 747 SDK - {0}", IFly.GetError(status)), LogSeverity.Error, null, false);
            }
         } // ifNotRemote

         // Read exits information
         switch (ai.SDK)
         {
            case AircraftSDK.PMDG737NGX:
               ai.SetExit(1, ExitType.Normal);
               ai.SetExit(2, ExitType.None);
               ai.SetExit(3, ExitType.Cargo);
               ai.SetExit(4, ExitType.Cargo);
               break;
            case AircraftSDK.PMDG744:
            case AircraftSDK.PMDG744v2:
               ai.SetExit(1, ExitType.Normal);
               break;
            case AircraftSDK.PMDG777:
               ai.SetExit(1, ExitType.Normal);
               ai.SetExit(2, ExitType.Cargo);
               ai.SetExit(3, ExitType.Cargo);
               ai.SetExit(4, ExitType.Cargo);
               break;
            case AircraftSDK.LevelD767:
            case AircraftSDK.TFDi717:
               ai.SetExit(1, ExitType.Normal);
               ai.SetExit(2, ExitType.Cargo);
               ai.SetExit(3, ExitType.Cargo);
               break;
            case AircraftSDK.PMDG_MD11:
               ai.SetExit(1, ExitType.Normal);
               ai.SetExit(2, ExitType.Normal);
               ai.SetExit(3, ExitType.None);
               ai.SetExit(4, ExitType.None);
               ai.SetExit(5, ExitType.None);
               ai.SetExit(6, ExitType.None);
               ai.SetExit(7, ExitType.Cargo);
               ai.SetExit(8, ExitType.Cargo);
               break;
            case AircraftSDK.B767CapSim:
            case AircraftSDK.B757CapSim:
               ai.SetExit(1, ExitType.Normal);
               ai.SetExit(2, ExitType.Normal);
               ai.SetExit(3, ExitType.Cargo);
               ai.SetExit(4, ExitType.Cargo);
               break;
            default:
               // Other Jets, SimObjects
               String airAircraftCfg = Path.Combine(ai.AircraftPath, "aircraft.cfg");
               short numExits;
               // A non-numeric count fails TryParse, and no exits are recorded.
               if (Int16.TryParse(RegTools.ReadINI("exits", "number_of_exits", "0", airAircraftCfg), out numExits))
               {
                  for (short exit = 0; exit < numExits; exit++)
                  {
                     ExitType xType = ExitType.Unknown;
                     String[] parts = RegTools.ReadINI("exits", String.Format("exit.{0}", exit), String.Empty, airAircraftCfg).Split(',');
                     // The fifth comma-separated field is the door type. Codes 0 to 2 map directly
                     // onto ExitType; any other value is Unknown and is not stored.
                     if (parts.Length > 4)
                     {
                        short doorCode;
                        // A non-numeric door code leaves that exit unset.
                        if (Int16.TryParse(parts[4], out doorCode))
                        {
                           xType = doorCode <= 2 ? (ExitType)doorCode : ExitType.Unknown;
                           ai.SetExit((short)(exit + 1), xType);
                        }
                        // Logged only on first load or reload, and only for exits of a known type.
                        if (logReload && xType != ExitType.Unknown)
                           SendLogMessage(String.Format("Detected {0} exit #{1}", xType, exit), LogSeverity.Verbose, null, false);
                     }
                  }
               }
               break;
         }

         // The SimConnect capability comes from the RAAS LVAR probe, but it is kept only for the iFly
         // 747 and PMDG 777.
         if (ai.HasCapability(SimCapabilities.SimConnect) && ai.SDK != AircraftSDK.IFly744 && ai.SDK != AircraftSDK.PMDG777)
         {
            ai.RemoveCapability(SimCapabilities.SimConnect);
         }

         // The OnGround capability is given only when GSX is absent, on every simulator except
         // FS2004.
         if (IsLikeFSX && !ai.HasCapability(SimCapabilities.GSX))
            ai.Capabilities |= SimCapabilities.OnGround;

         // _vPilot is opened lazily here. VPilotControlled then makes GetPositionData read its
         // data on each position.
         if (!_vPilot.Connected)
            _vPilot.Open();
         if (_vPilot.IsPluginRunning())
            ai.Capabilities |= SimCapabilities.VPilotControlled;

         if (logReload)
         {
            SendLogMessage(String.Format("AGL altitude offset = {0} feet", ai.BaseAGL), LogSeverity.Verbose, null, false);

            // Summary logging on first load or reload only. The PMDG737NGX, PMDG777 and PMDG744v2
            // branches reassign ai.Code from the same arrays and indices used during detection.
            switch (ai.SDK)
            {
               case AircraftSDK.PMDG737:
                  SendLogMessage("Detected PMDG 737 package", LogSeverity.Info, null, false);
                  break;
               case AircraftSDK.PMDG737u:
                  SendLogMessage(String.Format("Detected PMDG 737 NGXu {0} package", PMDG737u_EQTypes[equipType]), LogSeverity.Info, null, false);
                  SendLogMessage(String.Format("Set aircraft code to {0}", ai.Code), LogSeverity.Verbose, null, false);
                  break;
               case AircraftSDK.PMDG737NGX:
                  ai.Code = PMDG737_Codes[equipType];
                  SendLogMessage(String.Format("Detected PMDG 737 NGX {0} package", PMDG737_EQTypes[equipType]), LogSeverity.Info, null, false);
                  SendLogMessage(String.Format("Set aircraft code to {0}", ai.Code), LogSeverity.Verbose, null, false);
                  break;
               case AircraftSDK.PMDG777:
                  ai.Code = PMDG777_Codes[xEquipType];
                  SendLogMessage(String.Format("Detected PMDG {0} package", PMDG777_EQTypes[xEquipType]), LogSeverity.Info, null, false);
                  SendLogMessage(String.Format("Set aircraft code to {0}", ai.Code), LogSeverity.Verbose, null, false);
                  break;
               case AircraftSDK.LevelD767:
                  SendLogMessage("Detected Level-D 767 package", LogSeverity.Info, null, false);
                  break;
               case AircraftSDK.PMDG744:
                  SendLogMessage("Detected PMDG 747X package", LogSeverity.Info, null, false);
                  break;
               case AircraftSDK.TFDi717:
                  SendLogMessage("Detected TFDi 717 package", LogSeverity.Info, null, false);
                  break;
               case AircraftSDK.IFly744:
                  SendLogMessage(String.Format("Detected iFly {0} package", IF747_EQTypes[(byte)_ifEquipmentType]), LogSeverity.Info, null, false);
                  SendLogMessage(String.Format("Set aircraft code to {0}", ai.Code), LogSeverity.Verbose, null, false);
                  break;
               case AircraftSDK.PMDG744v2:
                  ai.Code = PMDG744_Codes[ifEquipType];
                  SendLogMessage("Detected PMDG 747Xv2 package", LogSeverity.Info, null, false);
                  break;
               case AircraftSDK.PMDG744F:
                  SendLogMessage("Detected PMDG 747X-F package", LogSeverity.Info, null, false);
                  break;
               case AircraftSDK.PMDG_MD11:
                  SendLogMessage("Detected PMDG MD-11 package", LogSeverity.Info, null, false);
                  break;
               case AircraftSDK.B757:
                  SendLogMessage(String.Format("Detected QualityWings {0} package", B757_EQTypes[(byte)_757EquipmentType]), LogSeverity.Info, null, false);
                  break;
               case AircraftSDK.B757CapSim:
                  SendLogMessage(String.Format("Detected CaptainSim {0} III package", B757_EQTypes[(byte)_757EquipmentType]), LogSeverity.Info, null, false);
                  break;
               case AircraftSDK.B767CapSim:
                  SendLogMessage("Detected CaptainSim 767-300ER II package", LogSeverity.Info, null, false);
                  break;
               case AircraftSDK.FSFSCONV767:
                  SendLogMessage("Detected Dana Fielding 757/767 panel", LogSeverity.Info, null, false);
                  break;
            }
            SendLogMessage(String.Format("Capabilities = {0}", ai.Capabilities), LogSeverity.Verbose, null, false);
            if (ai.AutoPilot != AutopilotType.None)
               SendLogMessage(String.Format("Autopilot type = {0}", ai.AutoPilot), LogSeverity.Verbose, null, false);
         }

         // Stored as the new cached info. AircraftInformation and CurrentPosition also assign the
         // return value themselves.
         swAI.Stop();
         _aircraftInfo = ai;
         return ai;
      }

      public IDictionary<Tank, uint> FuelTanks
      {
         // Reads only tanks that exist on the current aircraft and returns pounds. The value is
         // the tank fraction times the tank maximum in pounds. Returns null if the batch fails.
         // Needs _aircraftInfo to be set.
         get
         {
            int[] tankOffsets = new int[TANK_OFFSETS.Length];

            lock (_uipc)
            {
               int result = 0;

               for (short inx = 0; inx < TANK_OFFSETS.Length; inx++)
               {
                  // Only present tanks are queued. The others keep token 0 and are skipped below
                  // by the null check on GetTank.
                  if (_aircraftInfo.HasTank((Tank)inx))
                     _uipc.FSUIPC_Read(TANK_OFFSETS[inx], 4, ref tankOffsets[inx], ref result);
               }

               if (!_uipc.FSUIPC_Process(ref result))
               {
                  // Abort
                  SendLogMessage("Error reading Fuel Tank amounts", LogSeverity.Error, null, false);
                  return null;
               }
            } // Lock

            var fuel = new Dictionary<Tank, uint>();
            for (short inx = 0; inx < TANK_OFFSETS.Length; inx++)
            {
               FuelTank ft = _aircraftInfo.GetTank((Tank)inx);
               if (ft != null)
               {
                  // For example, a raw level of 4,194,304 is 0.5, and with a 6,000 lb maximum it
                  // gives 3,000 lb; the cast to uint drops any fraction.
                  double tankAmountLB = GetInt(tankOffsets[inx]) / 128.0 / 65536.0;
                  fuel[ft.Type] = (uint)(tankAmountLB * ft.Maximum);
               }
            }
            return fuel;
         }
         set
         {
            lock (_uipc)
            {
               int result = 0;
               int junk = 0;

               // Each key indexes TANK_OFFSETS directly, so Tank values must stay within 0 to 10.
               // Tank.Unknown is skipped. The pounds are written as the tank level, where 128 × 65536
               // is full, as the getter reads it; tanks the aircraft lacks are skipped.
               foreach (var ftMax in value.Keys)
               {
                  FuelTank ft = _aircraftInfo.GetTank(ftMax);
                  if (ftMax == Tank.Unknown || ft == null || ft.Maximum <= 0)
                     continue;

                  // For example, 3,000 lb in a 6,000 lb tank gives 0.5 × 8,388,608 = 4,194,304.
                  // Math.Min caps anything above the maximum at full.
                  int tmp = (int)(Math.Min(1.0, value[ftMax] / ft.Maximum) * 128.0 * 65536.0);
                  _uipc.FSUIPC_Write(TANK_OFFSETS[(int)ftMax], tmp, ref junk, ref result);
               }

               // All tank writes are processed together in one batch.
               if (!_uipc.FSUIPC_Process(ref result))
               {
                  // Abort
                  SendLogMessage("Error setting Fuel Tank amounts", LogSeverity.Error, null, false);
                  return;
               }
            } // Lock
         }
      }

      /// <summary>
      /// Classifies a station by substring, checking cargo first, then crew, then galley. A name
      /// matching none of these counts as passengers, so "crew baggage" is Cargo.
      /// </summary>
      private static PayloadType GetPayloadType(string name)
      {
         // Lowercasing once makes every substring test case-insensitive; for example, "FWD CARGO"
         // becomes "fwd cargo" and matches "cargo".
         string temp = name.ToLowerInvariant();
         foreach (var nm in PAYLOAD_CARGO)
         {
            if (temp.Contains(nm))
               return PayloadType.Cargo;
         }
         foreach (var nm in PAYLOAD_CREW)
         {
            if (temp.Contains(nm))
               return PayloadType.Crew;
         }
         foreach (var nm in PAYLOAD_GALLEY)
         {
            if (temp.Contains(nm))
               return PayloadType.Galley;
         }
         return PayloadType.Passenger;
      }

      /// <summary>
      /// Cached stations for _originalAIRFile, filled only when the AIR file changes and then
      /// reused by position, so later reads keep the maximums stored in them.
      /// </summary>
      private readonly IList<PayloadStation> _payload = new List<PayloadStation>();

      /// <summary>
      /// Builds a new station list from the sim on each get, then appends one passenger count
      /// station when the SDK or the LVAR provides one.
      /// </summary>
      public IList<PayloadStation> PayloadStations
      {
         get
         {
            // With no aircraft loaded, returns an empty read-only list. After a failed batch,
            // returns null.
            if (_aircraftInfo == null)
               return new List<PayloadStation>().AsReadOnly();

            int paxCount = 0;
            List<PayloadStation> stations = new List<PayloadStation>();

            lock (_uipc)
            {
               // Column 0 takes the weight token and column 1 the name token for each station.
               int[,] stationInfo = new int[_aircraftInfo.PayloadCount, 2];
               int reloadToken = 0;
               int result = 0;

               // The reload counter is read in the same batch to decide whether station names are
               // logged again.
               _uipc.FSUIPC_Read(0x32FC, 2, ref reloadToken, ref result);

               // Station weights and names
               for (int inx = 0; inx < _aircraftInfo.PayloadCount; inx++)
               {
                  // Payload stations are 48 bytes apart from 0x1400 (5120). The weight is a double
                  // at +0 and the name is 16 ASCII bytes at +32.
                  _uipc.FSUIPC_Read((PAYLOAD_BASE + (inx * 48)), 8, ref stationInfo[inx, 0], ref result);
                  _uipc.FSUIPC_Read((PAYLOAD_BASE + (inx * 48) + 32), 16, ref stationInfo[inx, 1], ref result);
               }

               // GSX passenger total
               byte[] name = ConvertString(GSX_Pax.Name.Substring(1), Int32.MaxValue);
               int junk1 = 0;
               _uipc.FSUIPC_Write(0xD7C, GSX_Pax.EncodedOffsetSize, ref junk1, ref result);
               _uipc.FSUIPC_Write(0xD80, name.Length, name, ref junk1, ref result);
               // junk1 first takes the write tokens, then this read's token, which supplies the
               // passenger count below.
               _uipc.FSUIPC_Read(GSX_Pax.Offset, GSX_Pax.Size, ref junk1, ref result);

               if (!_uipc.FSUIPC_Process(ref result))
               {
                  // Abort
                  SendLogMessage(String.Format("Error {0} reading Payload Stations", result), LogSeverity.Error, null, false);
                  return null;
               }

               // Don't use defaults if we've changed aircraft model
               bool reloadNames = !_originalAIRFile.Equals(_aircraftInfo.AIRFile);
               if (reloadNames)
               {
                  _payloadAdjustAmount = 0;
                  _originalAIRFile = _aircraftInfo.AIRFile;
                  _payload.Clear();
                  SendLogMessage("Reading payload station maximums", LogSeverity.Info, null, false);
               }

               // Logging repeats for a new AIR file, or when the counter read here is above the
               // cached reload count.
               bool logReload = (reloadNames || (GetShort(reloadToken) > _aircraftInfo?.ReloadCount));
               paxCount = GetInt(junk1);

               for (int inx = 0; inx < _aircraftInfo.PayloadCount; inx++)
               {
                  string stationName = GetString(stationInfo[inx, 1], 16);
                  PayloadType ltype = GetPayloadType(stationName);
                  if (logReload)
                     SendLogMessage(String.Format("Detected '{0}' station - {1}", stationName, ltype.ToString()), LogSeverity.Verbose, null, false);

                  PayloadStation psnew = null;
                  // This is the station's current weight in the sim; on a fresh entry it also
                  // becomes the stored maximum.
                  double maximumLB = GetDouble(stationInfo[inx, 0]);

                  // There are three cases. A new AIR file builds a fresh station and caches it;
                  // the same file reuses the cached entry at this position; a station beyond the
                  // cache gets a fresh entry that is not cached.
                  if (reloadNames)
                     psnew = new PayloadStation(stationName, ltype, maximumLB, 0);
                  else if (inx < _payload.Count)
                     psnew = new PayloadStation(_payload[inx]); // Preserve updated maximums which persist through reload
                  else
                     psnew = new PayloadStation(stationName, ltype, maximumLB, 0);

                  // Weight is always set to the sim's current station value. The cached copy only
                  // keeps the maximum.
                  psnew.Weight = maximumLB;

                  stations.Add(psnew);
                  if (reloadNames)
                     _payload.Add(psnew);
               }
            } // lock

            // The passenger count from _lds takes precedence. The LVAR count is used only when
            // this branch does not apply.
            if (_aircraftInfo?.SDK == AircraftSDK.LevelD767 && _lds.Connected)
            {
               // Level-D 767 LDS Query
               try
               {
                  lock (_lds)
                  {
                     LDSData ld = _lds.ReadData();

                     // A count of zero adds no station. Otherwise the station has 264.0 as its
                     // maximum and the count as its weight.
                     if (ld.pax_count > 0)
                     {
                        if (ld.pax_count != _lastPax)
                           SendLogMessage(String.Format("Detected {0} passengers from LDS767", ld.pax_count), LogSeverity.Info, null, false);
                        stations.Add(new PayloadStation("LDS Pax", PayloadType.PaxCount, 264.0, ld.pax_count));
                        _lastPax = ld.pax_count;
                     }
                  } // Lock
               }
               catch (LDSException e)
               {
                  SendLogMessage(String.Format("Cannot read LDS767 passenger count - {0}", e.Result), LogSeverity.Error, null, false);
                  _lds.Close();
               }
            }
            else if (paxCount > 0 && paxCount < 1500)
            {
               if (paxCount != _lastPax)
                  SendLogMessage(String.Format("Detected {0} passengers from GSX", paxCount), LogSeverity.Info, null, false);
               stations.Add(new PayloadStation("GSX Pax", PayloadType.PaxCount, paxCount, paxCount));
               _lastPax = paxCount;
            }
            return stations;
         } // Get
         set
         {
            // Sum of (weight − maximum) over all stations. Only on FS2004 does it become the
            // offset added to the reported aircraft weight.
            double payloadDiff = 0.0;
            lock (_uipc)
            {
               int result = 0;
               int junk = 0;

               // Stations are written back by list position, so the list order must match the
               // sim's station order.
               for (int inx = 0; inx < value.Count; inx++)
               {
                  PayloadStation ps = value[inx];
                  // The weight is sent as the raw 8-byte pattern of the double, matching the
                  // GetDouble read in the getter.
                  long tmp = BitConverter.DoubleToInt64Bits(ps.Weight);
                  SendLogMessage(String.Format("Writing {0} to {1} max={2}", ps.Weight, ps.Name, ps.Maximum), LogSeverity.Verbose, null, false);
                  _uipc.FSUIPC_Write((PAYLOAD_BASE + (inx * 48)), tmp, ref junk, ref result);
                  // For example, weight 1,200 against maximum 1,500 adds −300.
                  payloadDiff += ps.Weight - ps.Maximum;
               }

               if (!_uipc.FSUIPC_Process(ref result))
               {
                  // Abort
                  SendLogMessage(String.Format("Error {0} setting Payload stations", result), LogSeverity.Error, null, false);
                  return;
               }
            } // Lock

            // FSX-like sims always get 0 here, so only SimVersion.FS9 applies the difference to
            // reported weight.
            _payloadAdjustAmount = IsLikeFSX ? 0 : payloadDiff;

            if (!IsLikeFSX)
               SendLogMessage(String.Format("Weight adjustment amount = {0} lbs", _payloadAdjustAmount.ToString("#,##0.0")), LogSeverity.Info, null, false);
         }
      }

      /// <summary>
      /// Toggles the jetway and then each cargo and normal exit, polling each exit after its
      /// toggle.
      /// </summary>
      public void ToggleExits()
      {
         // Does nothing on SimVersion.FS9 or before aircraft info has been loaded.
         if (!IsLikeFSX || _aircraftInfo == null)
            return;

         // Door 255 means any exit. The jetway is only toggled with all doors closed.
         if (IsDoorOpen(255))
         {
            SendLogMessage("Door open - Jetway toggle aborted", LogSeverity.Info, null, false);
            return;
         }

         SendLogMessage("Toggling Jetway", LogSeverity.Verbose, null, false);
         // Controls are sent by writing the 8-byte FSControl block to 0x3110, as elsewhere in this
         // file.
         byte[] data = new FSControl(ControlID.KEY_JETWAY, 1).ToBytes();
         lock (_uipc)
         {
            int result = 0;
            int junk = 0;

            _uipc.FSUIPC_Write(0x3110, 8, data, ref junk, ref result);
            if (!_uipc.FSUIPC_Process(ref result))
            {
               // Abort
               SendLogMessage("Error toggling Jetway", LogSeverity.Error, null, false);
               return;
            }
         } // Lock

         // The jetway batch has already been processed; each exit toggle below runs its own batch.
         Thread.Sleep(250); // Wait for transition

         var exitList = new List<short>();

         // Cargo exits are toggled before normal ones; exits of type None or Unknown are not in
         // the list.
         exitList.AddRange(_aircraftInfo.GetExits(ExitType.Cargo));
         exitList.AddRange(_aircraftInfo.GetExits(ExitType.Normal));

         // Each exit is toggled and then polled every 125 ms, for at most 3 s, until it reports
         // open.
         foreach (short exit in exitList)
         {
            short door = exit;
            ToggleExit(door);
            // SpinUntil's result is ignored, so an exit that is still closed after 3 s does not
            // stop the next one.
            SpinWait.SpinUntil(() => {
               Thread.Sleep(125);
               return IsDoorOpen(door);
            }, 3000);
         }
      }

      /// <summary>
      /// Outside FS2004-like simulators only door 1 is checked; other doors report closed.
      /// </summary>
      public bool IsDoorOpen(short door)
      {
         // On SimVersion.FS9 even door 255 reports closed, since 255 is above 1.
         if (!IsLikeFSX && door > 1)
            return false;

         // Door 255 or doors 1 to 3 test the whole byte, so any open exit counts. Higher doors
         // test a single bit, capped at bit 7; for example, door 5 gives mask 0x10.
         int mask = (door == 255 || door < 4) ? 255 : (1 << (Math.Min((short)8, door) - 1));

         lock (_uipc)
         {
            int result = 0;
            int acExitSize = 0;
            // The exit state is one byte. For example, with 0x08 set, door 4 (mask 0x08) reports
            // open, and every door from 8 up uses mask 0x80.
            _uipc.FSUIPC_Read(0x3367, 1, ref acExitSize, ref result);
            if (!_uipc.FSUIPC_Process(ref result))
            {
               SendLogMessage("Error checking aircraft exit status", LogSeverity.Error, null, false);
               // A failed read reports closed, so ToggleExits goes on to toggle the jetway.
               return false;
            }

            return (GetByte(acExitSize) & mask) > 0;
         }
      }

      /// <summary>
      /// Toggles one exit by its 1-based door number in a single batch.
      /// </summary>
      public void ToggleExit(short door)
      {
         SendLogMessage(String.Format("Toggling Exit #{0}", door), LogSeverity.Verbose, null, false);
         // KEY_AIRCRAFT_EXIT is queued first and the door selector second, both to 0x3110; for
         // door 2 the selector is 65539.
         byte[] data = new FSControl(ControlID.KEY_AIRCRAFT_EXIT, 1).ToBytes();
         // The second control number is 65537 plus the door number. It is queued right after the
         // exit key in the same batch.
         byte[] data2 = new FSControl((ControlID)(65537 + door), 1).ToBytes();

         lock (_uipc)
         {
            int result = 0;
            int junk = 0;

            _uipc.FSUIPC_Write(0x3110, 8, data, ref junk, ref result);
            _uipc.FSUIPC_Write(0x3110, 8, data2, ref junk, ref result);
            if (!_uipc.FSUIPC_Process(ref result))
            {
               // Abort
               SendLogMessage(String.Format("Error {0} toggling Exit #{1}", result, door), LogSeverity.Error, null, false);
               return;
            }
         } // Lock
      }
      #endregion

      #region Failures
      /// <summary>
      /// The failure name is a fixed keyword. For Engine and Rev, a one-digit 1-based engine number
      /// follows, as in "Engine2". A non-digit suffix throws FormatException out of this method.
      /// </summary>
      public void Failure(string szFailType)
      {
         int result = 0;
         int junk = 0;

         int engIndex = 0;
         byte engineBits = 0;
         byte controlBits = 0;
         // For example, "Engine2" gives engIndex 1 and the name "Engine", and "Rev4" gives
         // engIndex 3 and "Rev".
         if (szFailType.StartsWith("Engine") || szFailType.StartsWith("Rev"))
         {
            engIndex = int.Parse(szFailType.Substring(szFailType.Length - 1, 1)) - 1;
            szFailType = szFailType.Substring(0, (szFailType.Length - 1));
         }

         // Each instrument failure writes 1 to two failure bytes, or to one for COM2, Fuel and
         // NAV2; nothing in this method writes them back to 0.
         byte yesFailed = 1;
         short zeroFlow = 0;

         lock (_uipc)
         {
            switch (szFailType)
            {
               case "ADF": // (All ADF instances fail).
                  _uipc.FSUIPC_Write(0x0B64, yesFailed, ref junk, ref result);
                  _uipc.FSUIPC_Write(0x3BD6, yesFailed, ref junk, ref result);
                  break;

               case "Altimeter":
                  _uipc.FSUIPC_Write(0x0B66, yesFailed, ref junk, ref result);
                  _uipc.FSUIPC_Write(0x3BD8, yesFailed, ref junk, ref result);
                  break;

               case "Attitude":
                  _uipc.FSUIPC_Write(0x0B67, yesFailed, ref junk, ref result);
                  _uipc.FSUIPC_Write(0x3BD9, yesFailed, ref junk, ref result);
                  break;

               case "Airspeed":
                  _uipc.FSUIPC_Write(0x0B6D, yesFailed, ref junk, ref result);
                  _uipc.FSUIPC_Write(0x3BD7, yesFailed, ref junk, ref result);
                  break;

               case "COM1":
                  _uipc.FSUIPC_Write(0x0B68, yesFailed, ref junk, ref result);
                  _uipc.FSUIPC_Write(0x3BDA, yesFailed, ref junk, ref result);
                  break;

               case "COM2":
                  _uipc.FSUIPC_Write(0x3BDB, yesFailed, ref junk, ref result);
                  break;

               case "Compass":
                  _uipc.FSUIPC_Write(0x0B69, yesFailed, ref junk, ref result);
                  _uipc.FSUIPC_Write(0x3BDC, yesFailed, ref junk, ref result);
                  break;

               case "Fuel":
                  _uipc.FSUIPC_Write(0x3BDF, yesFailed, ref junk, ref result);
                  break;

               case "NAV1":
                  _uipc.FSUIPC_Write(0x0B70, yesFailed, ref junk, ref result);
                  _uipc.FSUIPC_Write(0x3BE1, yesFailed, ref junk, ref result);
                  break;

               case "NAV2":
                  _uipc.FSUIPC_Write(0x3BE2, yesFailed, ref junk, ref result);
                  break;

               case "Transponder":
                  _uipc.FSUIPC_Write(0x0B6F, yesFailed, ref junk, ref result);
                  _uipc.FSUIPC_Write(0x3BE4, yesFailed, ref junk, ref result);
                  break;

               case "VSI":
                  _uipc.FSUIPC_Write(0x0B6E, yesFailed, ref junk, ref result);
                  _uipc.FSUIPC_Write(0x3BE7, yesFailed, ref junk, ref result);
                  break;

               case "PitotHeat":
                  _uipc.FSUIPC_Write(0x0B71, yesFailed, ref junk, ref result);
                  _uipc.FSUIPC_Write(0x3BE3, yesFailed, ref junk, ref result);
                  break;

               // controlBits starts at 0 on every call, so the byte written to 0x32F8 holds only
               // the bit chosen here.
               case "Flaps":
                  controlBits |= 0x01;
                  _uipc.FSUIPC_Write(0x32F8, controlBits, ref junk, ref result);
                  break;

               case "Spoilers":
                  controlBits |= 0x02;
                  _uipc.FSUIPC_Write(0x32F8, controlBits, ref junk, ref result);
                  break;

               case "Gear":
                  controlBits |= 0x04;
                  _uipc.FSUIPC_Write(0x32F8, controlBits, ref junk, ref result);
                  break;

               case "Engine":
                  // Only this engine's bit is set, and the whole byte is written.
                  engineBits |= (byte)(1 << engIndex);
                  FSControl setFF = new FSControl((ControlID)(66494 + engIndex), 1);
                  byte[] cmd = setFF.ToBytes();
                  //				Bit0	1st engine fail
                  //				Bit1	2nd engine fail
                  //				Bit2	3rd engine fail
                  //				Bit3	4th engine fail
                  _uipc.FSUIPC_Write(0x0B6B, engineBits, ref junk, ref result);
                  // Engine blocks are 0x98 bytes apart. The fuel flow slots at 0x3590 are 4 bytes
                  // apart.
                  _uipc.FSUIPC_Write(0x0890 + (engIndex * 0x98), zeroFlow, ref junk, ref result);
                  _uipc.FSUIPC_Write(0x0892 + (engIndex * 0x98), zeroFlow, ref junk, ref result);
                  _uipc.FSUIPC_Write(0x3590 + (engIndex * 4), zeroFlow, ref junk, ref result);
                  _uipc.FSUIPC_Write(0x3110, 8, cmd, ref junk, ref result);
                  break;

               case "Rev":
                  //				16	1st engine reverser
                  //				32	2nd engine reverser
                  //				64	3rd engine reverser
                  //				128	4th engine reverser
                  controlBits |= (byte)(1 << (engIndex + 4));
                  _uipc.FSUIPC_Write(0x32F8, controlBits, ref junk, ref result);
                  break;

               // An unknown name queues nothing, but the batch is still processed and the failure
               // warning below is still logged when that succeeds.
               default:
                  SendLogMessage("Unknown Failure Type - " + szFailType, LogSeverity.Error, null, false);
                  break;
            }

            if (!_uipc.FSUIPC_Process(ref result))
            {
               // Abort
               SendLogMessage("Error setting failure", LogSeverity.Error, null, false);
               return;
            }

            SendLogMessage("SYSTEM FAILURE: " + szFailType, LogSeverity.Warning, null, false);
         } // Lock
      }
      #endregion

      #region Fields
      /// <summary>
      /// Placed at 0x66D1, which the capability and aircraft LVAR tables also use, so it is read
      /// and written only in batches that send its own name first. The value is 4 bytes and is
      /// decoded with GetInt.
      /// </summary>
      private readonly LVAR GSX_Pax = new LVAR("::FSDT_GSX_NUMPASSENGERS", 0x66D1, 4, true);
      /// <summary>
      /// Times GetAircraftInfo only; the position timer is sw.
      /// </summary>
      private readonly TaskTimer swAI = TaskTimer.Register( new [] { "FSUIPC", "AircraftInfo" } );
      /// <summary>
      /// The single FSUIPC client. It is also the lock object for every batch, so code that queues
      /// reads or writes must hold lock(_uipc) until FSUIPC_Process returns.
      /// </summary>
      private readonly Fsuipc _uipc = new Fsuipc();
      /// <summary>
      /// Has its own lock: TX, Ident, SetNAV1, SetNAV2 and the payload getter lock _lds around
      /// their SDK calls.
      /// </summary>
      private readonly LDS _lds = LDS.Create();
      private readonly IFly _iF744 = new IFly();
      private readonly VPilotClient _vPilot = new VPilotClient();
      /// <summary>
      /// BridgeInfo is this assembly's version; Connect fills in PluginInfo, Is64Bit and
      /// VersionInfo.
      /// </summary>
      private readonly SimPlatform _platformInfo = new SimPlatform()
      {
         Platform = PlatformType.Generic,
         BridgeInfo = typeof(FSUIPCBridge).Assembly.GetName().Version
      };
      /// <summary>
      /// Latched mode keys such as "APP", "HDG" and "AF", kept between position reads.
      /// GetPositionData sets and clears them while decoding autopilot state.
      /// </summary>
      private readonly ButtonStates _buttons = new ButtonStates();
      /// <summary>
      /// Times each GetPositionData call. Statistics reports its count and total, and Connect
      /// resets it.
      /// </summary>
      private readonly TaskTimer sw = TaskTimer.Register( new [] { "FSUIPC", "PositionData" } );

      /// <summary>
      /// Log events from _lds and _vPilot are forwarded through this bridge's own log channel.
      /// </summary>
      public FSUIPCBridge()
         : base( "FSUIPC" )
      {
         _lds.LogEntry += new LogEntryEventHandler(ChildLogEntry);
         _vPilot.LogEntry += new LogEntryEventHandler(ChildLogEntry);
      }
      #endregion

      #region Properties
      /// <summary>
      /// The raw FSUIPC label. Connect drops its first character and any trailing letter to build
      /// PluginInfo.
      /// </summary>
      public string Version => _uipc.VersionLabel;

      public string Name => "FSUIPC";

      /// <summary>
      /// Any version not listed, including FSX and FS9, gets the generic name.
      /// </summary>
      public string SimulatorName
      {
         get
         {
            switch (SimulatorVersion)
            {
               case SimVersion.P3D:
                  return "Lockheed-Martin Prepar3D";
               case SimVersion.P3Dx64:
                  return "Lockheed-Martin Prepar3D/64";
               case SimVersion.MSFS_20:
                  return "Microsoft Flight Simulator 2020";
               case SimVersion.Auto:
                  return "MSFS/Prepar3D";
               default:
                  return "Microsoft Flight Simulator";
            }
         }
      }

      /// <summary>
      /// Connect sets this by casting the raw simulator code, and the same code indexes FSNames, so
      /// SimVersion values line up with FSNames positions.
      /// </summary>
      public SimVersion SimulatorVersion { get; set; }

      public IList<SimVersion> Simulators { get; } = new List<SimVersion>() { SimVersion.FSX, SimVersion.P3D, SimVersion.P3Dx64, SimVersion.FS9, SimVersion.MSFS_20 };

      public SimPlatform SimPlatformInfo => _platformInfo;

      /// <summary>
      /// Every simulator except FS2004 is treated as FSX-like.
      /// </summary>
      private bool IsLikeFSX => SimulatorVersion != SimVersion.FS9;

      public BridgeStatistics Statistics
      {
         get
         {
            return new BridgeStatistics(sw.Count, sw.Total / 10000.0);
         }
      }

      public bool Connected => _isConnected;

      public bool Remote => _isRemote;

      public bool GaugeSupport => true;

      public bool FailureSupport => true;

      /// <summary>
      /// The cached aircraft info is reused for up to 90 seconds from its Created time, then read
      /// again.
      /// </summary>
      public AircraftInfo AircraftInformation
      {
         get
         {
            var now = DateTime.UtcNow;
            // When GetAircraftInfo returns null because the bridge is not connected, the span
            // below is zero and null is returned. A partly filled result from a failed batch is
            // stored here as the cache.
            if (_aircraftInfo == null)
               _aircraftInfo = GetAircraftInfo();

            // For example, info created 100 s ago gives a span of 100 s, so it is read again.
            var span = now - (_aircraftInfo?.Created ?? now);
            if (span.TotalSeconds < 90)
               return _aircraftInfo;

            _aircraftInfo = GetAircraftInfo();
            return _aircraftInfo;
         }
      }

      public PositionData CurrentPosition
      {
         get
         {
            if (!_isConnected)
               return null;

            // The lock covers both position reads and the aircraft reload between them, so no
            // other batch can run in between.
            lock (_uipc)
            {
               bool reaquireAircraft;
               var pd = GetPositionData(out reaquireAircraft);

               // When the reload counter has moved, aircraft info is read again and the position
               // is read once more against it.
               if (reaquireAircraft)
               {
                  if (_aircraftInfo != null)
                     SendLogMessage("Aircraft reloaded, updating", LogSeverity.Info, null, false);

                  _aircraftInfo = GetAircraftInfo();
                  if (_aircraftInfo == null)
                  {
                     SendLogMessage("Cannot read AircraftInfo", LogSeverity.Warning, null, false);
                     return null;
                  }

                  TimeSpan age = DateTime.UtcNow - _aircraftInfo.Created;
                  SendLogMessage(String.Format("Successful AicraftInfo update ({0}) (age={1}ms)", _aircraftInfo.ReloadCount, Convert.ToInt32(age.TotalMilliseconds)), LogSeverity.Verbose, null, false);
                  // If the second read also asks for a reload, its null result is returned as it
                  // is.
                  pd = GetPositionData(out reaquireAircraft);
               }

               _lastPos = pd;
               return pd;
            }  // Lock
         }
      }

      /// <summary>
      /// Clears the cached aircraft, position and payload data so the next reads start over; the
      /// FSUIPC link itself is left open.
      /// </summary>
      public void Init()
      {
         _aircraftInfo = null;
         _lastPos = null;

         _payload.Clear();
         _payloadAdjustAmount = 0;

         SendLogMessage(String.Format("Initialized {0}", Name), LogSeverity.Verbose, null, false);
      }
      #endregion

      #region IDispose
      /// <summary>
      /// Disconnects only when called from Dispose() and still connected, then lets the base class
      /// finish.
      /// </summary>
      protected override void Dispose(bool isDisposing)
      {
         if (Connected && isDisposing)
            Disconnect();

         base.Dispose(isDisposing);
      }
      #endregion

      #region Connection
      /// <summary>
      /// Forwards a child's log entry with its own level and exception.
      /// </summary>
      private void ChildLogEntry(LogEntryEventArgs e)
      {
         SendLogMessage(e.Data, e.Level, e.Error, false);
      }

      /// <summary>
      /// Each failure path after Open closes the link before returning, so a failed attempt leaves
      /// no FSUIPC session open.
      /// </summary>
      public void Connect(string host = null)
      {
         // Cleared first so every early return below leaves the bridge disconnected.
         _isConnected = false;
         _isRemote = false;

         // Reset memory reporting after connection
         _memoryFree = Int32.MaxValue;

         // Running also clears _isConnected when the simulator host is gone.
         if (!Running)
         {
            SendLogMessage(String.Format("{0} has not been started!", SimulatorName), LogSeverity.Error, null, false);
            return;
         }

         lock (_uipc)
         {
            // Closing before initialising drops any link left from an earlier session.
            _uipc.FSUIPC_Close();
            _uipc.FSUIPC_Initialization();

            int result = 0;
            int remoteToken = 0;
            int regToken = 0;
            int simToken = 0;
            int subVerToken = 0;
            short simVer = 0;
            short simSubVer = 0;

            if (!_uipc.FSUIPC_Open(0, ref result))
            {
               // Result 12 is the case where this process is not elevated. It gets the
               // Administrator hint; every other error is logged as formatted.
               if ((result == 12) && !new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator))
               {
                  SendLogMessage(String.Format("Cannot connect to {0}. It appears to be running as Administrator.", SimulatorName), LogSeverity.Error, null, false);
                  SendLogMessage(String.Format("Ensure fenviRex is running as Administrator, or lower the level for {0}.", SimulatorName), LogSeverity.Error, null, false);
               }
               else
               {
                  SendLogMessage(FSUIPCError.Format(result), LogSeverity.Error, null, false);
               }
               _uipc.FSUIPC_Close();
               return;
            }

            // Versions, registration and WideClient mode
            _uipc.FSUIPC_Read(0x3308, 2, ref simToken, ref result);
            _uipc.FSUIPC_Read(0x330C, 2, ref regToken, ref result);
            _uipc.FSUIPC_Read(0x3322, 2, ref remoteToken, ref result);
            _uipc.FSUIPC_Read(0x3124, 1, ref subVerToken, ref result);

            if (!_uipc.FSUIPC_Process(ref result))
            {
               // Abort
               SendLogMessage(String.Format("Error {0} reading FSUIPC version data!", result), LogSeverity.Error, null, false);
               _uipc.FSUIPC_Close();
               return;
            }

            // Registration check
            _uipc.FSUIPC_Get(regToken, ref simVer);
            // Bit 1 of the registration word means registered FSUIPC. Unregistered access closes
            // the link.
            if ((simVer & 0x2) != 0)
            {
               SendLogMessage(String.Format("Registered FSUIPC {0} detected", _uipc.VersionLabel), LogSeverity.Info, null, false);
            }
            else
            {
               AssemblyName name = new AssemblyName(Assembly.GetExecutingAssembly().FullName);

               SendLogMessage(String.Format("Unregistered FSUIPC access detected, got {0}", name.Name), LogSeverity.Warning, null, false);
               _uipc.FSUIPC_Close();
               return;
            }

            _uipc.FSUIPC_Get(remoteToken, ref simVer);
            // Any non-zero remote flag marks the session remote. GetAircraftInfo then adds
            // SimCapabilities.Online and skips its aircraft.cfg fallbacks and SDK connections.
            if (simVer > 0)
            {
               _isRemote = true;
               SendLogMessage("WideClient detected", LogSeverity.Info, null, false);
            }

            // Minimum version support check...
            int vIndex = Math.Min((_uipc.Version >> 28) & 0xf, MinFSUIPCVersion.Length - 1);
            int versionFriendly = MinFSUIPCVersion[vIndex];

            // Read simulator check...
            _uipc.FSUIPC_Get(simToken, ref simVer);
            if (simVer < 0 || simVer >= FSNames.Length)
            {
               SendLogMessage(String.Format("Unknown simulator version - {0}", simVer), LogSeverity.Warning, null, false);
               _uipc.FSUIPC_Close();
               return;
            }

            // For example, a label such as "v5.151b" becomes "5.151b" and then "5.151", which
            // parses as Version 5.151.
            String fsuipcVer = _uipc.VersionLabel.Substring(1);

            // Ignore the unit letter
            if (Char.IsLetter(fsuipcVer[fsuipcVer.Length - 1]))
               fsuipcVer = fsuipcVer.Substring(0, fsuipcVer.Length - 1);

            SimulatorVersion = (SimVersion)simVer;
            _platformInfo.PluginInfo = new Version(fsuipcVer);
            // Only SimVersion.P3Dx64 and MSFS_20 count as 64-bit.
            _platformInfo.Is64Bit = (SimulatorVersion == SimVersion.P3Dx64 || SimulatorVersion == SimVersion.MSFS_20);

            _uipc.FSUIPC_Get(subVerToken, ref simSubVer);
            switch (SimulatorVersion)
            {
               case SimVersion.P3D:
               case SimVersion.P3Dx64:
                  // For Prepar3D the sub-version is major × 10 + minor. For example, 45 gives 4.5.
                  _platformInfo.VersionInfo = new Version(simSubVer / 10, simSubVer % 10);
                  SendLogMessage(String.Format("Connected to {0} v{1}.{2}", FSNames[simVer], _platformInfo.VersionInfo.Major, _platformInfo.VersionInfo.Minor), LogSeverity.Info, null, false);

                  // For example, sub-version 40 gives 4.0 and triggers the warning, while 45 does
                  // not.
                  if (SimulatorVersion == SimVersion.P3Dx64 && _platformInfo.VersionInfo.Minor < 1)
                  {
                     SendLogMessage(String.Format("Obsolete {0} version detected, please upgrade!", FSNames[simVer]), LogSeverity.Warning, null, false);
                  }
                  break;
               case SimVersion.MSFS_20:
                  // For FS2020 the sub-version is major × 100 + minor.
                  _platformInfo.VersionInfo = new Version(simSubVer / 100, simSubVer % 100);
                  SendLogMessage(String.Format("Connected to Flight Simulator 2020 v{0}.{1}", _platformInfo.VersionInfo.Major, _platformInfo.VersionInfo.Minor), LogSeverity.Info, null, false);
                  break;
               // FSX version details are logged only when the FSUIPC version meets the minimum;
               // otherwise the check after the switch closes the link.
               case SimVersion.FSX:
                  // FSX sub-versions above 100 are treated as SE and keep the raw value as the
                  // build number.
                  if (_uipc.Version >= versionFriendly)
                  {
                     string ver = String.Empty;
                     if (simSubVer > 100)
                     {
                        ver = ":SE";
                        _platformInfo.VersionInfo = new Version(10, 5, simSubVer);
                     }
                     else if (simSubVer >= 0 && simSubVer < FSXNames.Length)
                     {
                        // For example, sub-version 2 gives " SP2" and Version 10.2, logged as "FSX
                        // SP2".
                        ver = FSXNames[simSubVer];
                        _platformInfo.VersionInfo = new Version(10, simSubVer);
                     }
                     else
                     {
                        SendLogMessage(String.Format("Unknown FSX sub-version - {0}", simSubVer), LogSeverity.Warning, null, false);
                     }
                     SendLogMessage(String.Format("Connected to {0}{1}", FSNames[simVer], ver), LogSeverity.Info, null, false);
                  }
                  break;
               default:
                  // Older simulators get the major version as code + 2. FS2004 also gets minor 1.
                  _platformInfo.VersionInfo = new Version(simVer + 2, ((SimulatorVersion == SimVersion.FS9) ? 1 : 0));
                  SendLogMessage(String.Format("Connected to {0}", FSNames[simVer]), LogSeverity.Info, null, false);
                  SendLogMessage(String.Format("Simulator version {0}.{1}", _platformInfo.VersionInfo.Major, _platformInfo.VersionInfo.Minor), LogSeverity.Verbose, null, false);
                  break;
            }

            // This check runs after the switch has logged the connection, so an older FSUIPC still
            // shows the connected message before the error.
            if (_uipc.Version < versionFriendly)
            {
               _uipc.FSUIPC_Close();
               string minVer = versionFriendly.ToString("x8");
               // Formats the hex minimum as a dotted version. For example, 0x39970000 gives
               // "39970000" and then "3.997".
               minVer = minVer.Substring(0, 1) + "." + minVer.Substring(1, 3);
               SendLogMessage(String.Format("{0} requires FSUIPC v{1} or newer. You are using FSUIPC {2}.", SimulatorName, minVer, _uipc.VersionLabel), LogSeverity.Error, null, false);
               return;
            }
         }

         // Statistics restart with each successful connection.
         sw.Reset();
         // The connection is only marked live after every check has passed; each failure path
         // returns early with _isConnected false.
         _isConnected = true;
      }

      public void Disconnect()
      {
         try
         {
            // The SDK link is closed before FSUIPC, and the finally block clears the flag even if
            // either close throws.
            if (_lds.Connected)
               _lds.Close();

            lock (_uipc)
            {
               _uipc.FSUIPC_Close();
            }
         }
         finally
         {
            // Clear connection state after disconnect regardless
            _isConnected = false;
         }
      }

      public bool Running
      {
         get
         {
            // Checks for a running FSUIPC host without using the connection. A stopped host
            // triggers Disconnect, and _isConnected is cleared even if that throws.
            bool running = Fsuipc.IsRunning();
            try
            {
               // Cleanly handle simulator exit while connected
               if (!running && _isConnected)
                  Disconnect();
            }
            finally
            {
               if (!running)
                  _isConnected = false;
            }
            return running;
         }
      }

      public bool Ready
      {
         get
         {
            byte simIdle = 0;
            byte simMenu = 0;
            PDKFlag pdkStatus = PDKFlag.None;

            if (!_isConnected)
               return false;
            // Calling Running here can itself disconnect, which also clears _isConnected.
            if (!Running && _isConnected)
            {
               SendLogMessage("Simulator no longer running", LogSeverity.Warning, null, false);
               _isConnected = false;
               return false;
            }

            lock (_uipc)
            {
               int idleToken = 0;
               int menuToken = 0;
               int result = 0;
               int pdkToken = 0;

               // Both are read as single bytes; 0x3365 is the same byte GetPositionData reads as
               // isFrozen.
               _uipc.FSUIPC_Read(0x3364, 1, ref idleToken, ref result);
               _uipc.FSUIPC_Read(0x3365, 1, ref menuToken, ref result);

               // Read PDK flags for P3D
               _uipc.FSUIPC_Read(0x3402, 2, ref pdkToken, ref result);

               // A failed batch disconnects, so the next Ready returns false at its first test.
               if (!_uipc.FSUIPC_Process(ref result))
               {
                  // Abort
                  Disconnect();
                  return false;
               }

               _uipc.FSUIPC_Get(idleToken, ref simIdle);
               _uipc.FSUIPC_Get(menuToken, ref simMenu);

               // PDK Flag represents both status and readiness
               if (SimulatorVersion == SimVersion.P3Dx64)
                  pdkStatus = (PDKFlag)(ushort)GetShort(pdkToken);
            }

            // On Prepar3D/64 readiness comes only from the PDK flags, and the idle and menu bytes
            // are ignored. Elsewhere both bytes must be zero.
            bool ready = (SimulatorVersion == SimVersion.P3Dx64) ? ((pdkStatus & NOTREADY_FLAGS) == 0) :
               (simIdle == 0 && simMenu == 0);
            // Logged at verbose level on every poll that finds the sim not ready.
            if (!ready)
               SendLogMessage(String.Format("IsReady={0}, IsMenu={1}, flags={2}", simIdle, simMenu, pdkStatus), LogSeverity.Verbose, null, false);

            return ready;
         }
      }
      #endregion

      #region General Methods
      /// <summary>
      /// Does nothing unless the host is running and the bridge is connected.
      /// </summary>
      public void ShowMessage(string msg, bool bScroll, int wait)
      {
         if (!Running || !Connected)
            return;

         // At most 127 characters plus a NUL, so up to 128 bytes go to 0x3380.
         byte[] str = ConvertString(msg, 127);
         // The display time is at least 2. A negative value marks a scrolling message.
         short waitBits = (short)(Math.Max(2, wait) * ((bScroll == true) ? -1 : 1));

         lock (_uipc)
         {
            int junk = 0;
            int result = 0;

            // For example, wait 10 with scrolling gives −10, and wait 0 without scrolling gives 2;
            // the text is queued before the time word in the same batch.
            _uipc.FSUIPC_Write(0x3380, str.Length, str, ref junk, ref result);
            _uipc.FSUIPC_Write(0x32FA, waitBits, ref junk, ref result);

            if (!_uipc.FSUIPC_Process(ref result))
            {
               SendLogMessage(String.Format("Error {0} writing AdvMessage", result), LogSeverity.Error, null, false);
            }
         } // Lock
      }

      public bool CrashDetection
      {
         set
         {
            if (!Running || !Connected)
               return;

            int junk = 0;
            // Starts at 0, the disable value, and only a true assignment changes it.
            int realValue = 0x00;
            int result = 0;

            if (value)
            {
               // Crash detection is switched by writing 2 to enable and 0 to disable.
               realValue = 2;

               SendLogMessage("Enabling Crash Detection", LogSeverity.Verbose, null, false);
            }
            else
            {
               SendLogMessage("Disabling Crash Detection", LogSeverity.Verbose, null, false);
            }

            lock (_uipc)
            {
               _uipc.FSUIPC_Write(0x830, realValue, ref junk, ref result);

               if (!_uipc.FSUIPC_Process(ref result))
               {
                  SendLogMessage(String.Format("Error {0} setting Crash Detection", result), LogSeverity.Error, null, false);
               }
            } // Lock
         }
      }

      public bool Paused
      {
         get
         {
            // Reports the pause state from the last position read, not a fresh query.
            return Connected && Running && _lastPos != null && _lastPos.Paused;
         }
         set
         {
            if (!Running || !Connected)
               return;

            short bit;
            FSControl ctrl;

            // Both the flag at 0x262 and a pause key are prepared from the same value: 1 with
            // KEY_PAUSE_ON, or 0 with KEY_PAUSE_OFF.
            if (value)
            {
               bit = 1;
               ctrl = new FSControl(ControlID.KEY_PAUSE_ON, 1);
               SendLogMessage(String.Format("Pausing {0}", SimulatorName), LogSeverity.Verbose, null, false);
            }
            else
            {
               bit = 0;
               ctrl = new FSControl(ControlID.KEY_PAUSE_OFF, 1);
               SendLogMessage(String.Format("Unpausing {0}", SimulatorName), LogSeverity.Verbose, null, false);
            }

            lock (_uipc)
            {
               int junk = 0;
               int result = 0;

               // Pause is sent both as the flag at 0x262 and as a pause key control in the same
               // batch.
               _uipc.FSUIPC_Write(0x262, bit, ref junk, ref result);
               _uipc.FSUIPC_Write(0x3110, 8, ctrl.ToBytes(), ref junk, ref result);

               if (!_uipc.FSUIPC_Process(ref result))
                  SendLogMessage(String.Format("Error {0} pausing {1}", result, SimulatorName), LogSeverity.Error, null, false);
            } // Lock
         }
      }

      public bool ParkingBrake
      {
         set
         {
            // Three batches run in order: cancel pushback and write 0x2000 to both words, clear
            // both words, then send the park brake key. The sleeps between them give the sim time
            // to act.
            lock (_uipc)
            {
               int result = 0;
               int junk = 0;

               // Pushback state 3 is the value that GetPositionData treats as not pushing back.
               short pb = 3;
               short pbAmt = 0x2000;
               _uipc.FSUIPC_Write(0x31f0, pb, ref junk, ref result);

               // Kill pushback if running
               _uipc.FSUIPC_Write(0xBC4, pbAmt, ref junk, ref result);
               _uipc.FSUIPC_Write(0xBC6, pbAmt, ref junk, ref result);

               if (!_uipc.FSUIPC_Process(ref result))
               {
                  // Abort
                  SendLogMessage("Error canceling pushback", LogSeverity.Error, null, false);
                  return;
               }

               // Wait for pushback to abort
               Thread.Sleep(200);

               // Engage the brake
               FSControl i_PB = new FSControl(ControlID.KEY_PARK_BRAKE, 1);
               byte[] pbrake = i_PB.ToBytes();
               pbAmt = 0x0000;
               _uipc.FSUIPC_Write(0xBC4, pbAmt, ref junk, ref result);
               _uipc.FSUIPC_Write(0xBC6, pbAmt, ref junk, ref result);
               // This middle batch's result is not checked; only the first and last batches log
               // errors.
               _uipc.FSUIPC_Process(ref result);

               // As a belt-and-suspenders, wait some more then engage'em again
               Thread.Sleep(500);
               _uipc.FSUIPC_Write(0x3110, 8, pbrake, ref junk, ref result);

               if (!_uipc.FSUIPC_Process(ref result))
               {
                  // Abort
                  SendLogMessage(String.Format("Error {0} setting Parking Brake", result), LogSeverity.Error, null, false);
                  return;
               }
            } // Lock
         }
      }

      public TransponderState TX
      {
         get
         {
            // Read from the last position rather than the sim, and Standby before any position has
            // been read.
            return _lastPos?.TXState ?? TransponderState.Standby;
         }
         set
         {
            // The vPilot command is sent in addition to any sim-side setting below.
            if (_vPilot.CanSendCommands)
               _vPilot.SendCommand((value > TransponderState.Standby) ? VPilotCommand.EnableModeC : VPilotCommand.DisableModeC);

            if (_lds.Connected)
            {
               // Any state above Standby sends mode 2. From TA upward a TCAS command follows, 1
               // for TA and 2 for any higher state.
               int tx = (value > TransponderState.Standby) ? 2 : 0;
               lock (_lds)
               {
                  if (_lds.SendCommand(LDSControl.LVLD_XPDR_MODE, tx) == LDSResult.OK)
                  {
                     SendLogMessage(String.Format("LDS767 Transponder set to {0}", value), LogSeverity.Info, null, false);
                     if (value >= TransponderState.TA)
                        _lds.SendCommand(LDSControl.LVLD_XPDR_TCAS_MODE, (value == TransponderState.TA) ? 1 : 2);
                     // The return happens only when the mode command succeeds; a failed command
                     // falls through to the FSUIPC path below.
                     return;
                  }
               } // Lock
            } // Level-D
            else if (_iF744.Connected)
            {
               // The iFly control number is 1202 plus the mode, shifted up by one for any active
               // state.
               int mode = (int)value + ((value > TransponderState.Standby) ? 1 : 0);
               _iF744.SendCommand((IFly744Command)(1202 + mode), 0, 0);
               SendLogMessage(String.Format("iFly 747 Transponder set to {0}", value), LogSeverity.Info, null, false);
               return;
            }

            // tok is 1 for any state above Standby and 0 otherwise; only the B757 and default
            // paths use it.
            byte tok = (byte)((value > TransponderState.Standby) ? 1 : 0);
            lock (_uipc)
            {
               int result = 0;
               int junk = 0;
               bool sendCode = true;
               int val, delta;
               FSControl xp;

               switch (_aircraftInfo.SDK)
               {
                  case AircraftSDK.PMDG737NGX:
                  case AircraftSDK.PMDG737u:
                     _uipc.FSUIPC_Write(new FSControl(ControlID.PMDG_NGX_XPDR_MODE, (int)value), ref junk, ref result);
                     break;

                  case AircraftSDK.PMDG777:
                     _uipc.FSUIPC_Write(new FSControl(ControlID.PMDG_777_XPDR_MODE, (int)value), ref junk, ref result);
                     break;

                  case AircraftSDK.PMDG744v2:
                     _uipc.FSUIPC_Write(new FSControl(ControlID.PMDG_744_XPDR_MODE, (int)value), ref junk, ref result);
                     break;

                  case AircraftSDK.TFDi717:
                     val = (int)value;

                     if (value > TransponderState.Standby)
                        val++;
                     // TFDi stores the mode ×10, so delta counts the knob steps between the
                     // current and wanted mode. The step control is 74084 for negative delta and
                     // 74085 for positive.
                     delta = val - (_rawTCASMode / 10);
                     // For example, _rawTCASMode 20 and a wanted val of 1 give delta −1, which is
                     // one step of control 74084.
                     sendCode = (delta != 0);
                     SendLogMessage(String.Format("OldXP = {0}, NewXP = {1}, Δ = {2}, {3}", _rawTCASMode, val, delta, value), LogSeverity.Verbose, null, false);
                     xp = new FSControl((ControlID)((delta < 0) ? 74084 : 74085), 0);
                     for (int i = 0; i < Math.Abs(delta); i++)
                        _uipc.FSUIPC_Write(xp, ref junk, ref result);
                     break;

                  case AircraftSDK.B757CapSim:
                  case AircraftSDK.B767CapSim:
                     // mode: 0 = STBY, 1 = Mode C, 2 = Mode S
                     int set_mode = Math.Max(0, (int)value - 1);
                     // For example, a value of 2 writes 1 and a value of 0 writes 0. Every LVAR
                     // write in this file puts the value in the scratch offset before the
                     // offset/size word and the name.
                     LVAR cs_XP = new LVAR("::P15_004_GL4", 0x66D0, 1, true);
                     _uipc.FSUIPC_Write(cs_XP.Offset, (byte)set_mode, ref junk, ref result);
                     _uipc.FSUIPC_Write(0xD7C, cs_XP.EncodedOffsetSize, ref junk, ref result);
                     _uipc.FSUIPC_Write(0xD80, cs_XP.EncodedName.Length, cs_XP.EncodedName, ref junk, ref result);
                     break;

                  case AircraftSDK.PMDG744:
                  case AircraftSDK.PMDG744F:
                     val = (int)value * 10;
                     delta = val - _rawTCASMode;
                     sendCode = (delta != 0);
                     SendLogMessage(String.Format("OldXP = {0}, NewXP = {1}, Δ = {2}, {3}", _rawTCASMode, val, delta, value), LogSeverity.Verbose, null, false);
                     // For example, val 20 against raw 0 gives delta 20: two steps with parameter
                     // 73602, then a direct write of 20 to the knob LVAR.
                     xp = new FSControl(ControlID.PMDG_XPDR_MODE, delta < 0 ? 73601 : 73602);
                     // The 747 TCAS knob value is mode ×10, so delta / 10 gives the number of
                     // steps. The LVAR is then also written directly.
                     for (int i = 0; i < Math.Abs(delta / 10); i++)
                        _uipc.FSUIPC_Write(xp, ref junk, ref result);

                     // PMDG 747 TCAS Panel Variable
                     LVAR l744_tx = new LVAR("::TCASPanel_SelectKnob_var", 0x66D0, 1, true);
                     byte[] l744_n = l744_tx.EncodedName;
                     _uipc.FSUIPC_Write(l744_tx.Offset, (byte)val, ref junk, ref result);
                     _uipc.FSUIPC_Write(0xD7C, l744_tx.EncodedOffsetSize, ref junk, ref result);
                     _uipc.FSUIPC_Write(0xD80, l744_n.Length, l744_n, ref junk, ref result);
                     break;

                  case AircraftSDK.PMDG_MD11:
                     val = (int)value;
                     // The raw value here is unscaled, so delta itself is the step count.
                     delta = val - _rawTCASMode;
                     sendCode = (delta != 0);
                     xp = new FSControl(ControlID.PMDG_XPDR_MODE, delta < 0 ? 73601 : 73602);
                     for (int i = 0; i < Math.Abs(delta); i++)
                        _uipc.FSUIPC_Write(xp, ref junk, ref result);
                     break;

                  case AircraftSDK.B757:
                     LVAR xp757 = new LVAR("::859mode", 0x66D0, 1, true);
                     byte[] name = xp757.EncodedName;
                     // Writes tok, so any state above Standby becomes 1.
                     _uipc.FSUIPC_Write(xp757.Offset, tok, ref junk, ref result);
                     _uipc.FSUIPC_Write(0xD7C, xp757.EncodedOffsetSize, ref junk, ref result);
                     _uipc.FSUIPC_Write(0xD80, name.Length, name, ref junk, ref result);
                     break;

                  default:
                     // Default aircraft get the same mode C byte that GetPositionData reads as
                     // SB3ModeC.
                     _uipc.FSUIPC_Write(0x7B91, tok, ref junk, ref result);
                     break;
               }

               // When no knob step is needed, the batch is not processed and nothing is logged.
               if (sendCode)
               {
                  if (!_uipc.FSUIPC_Process(ref result))
                  {
                     SendLogMessage(String.Format("Error {0} setting Transponder code", FSUIPCError.Format(result)), LogSeverity.Error, null, false);
                     return;
                  }

                  SendLogMessage(String.Format("Transponder set to {0}", value), LogSeverity.Info, null, false);
               }
            } // Lock
         }
      }

      /// <summary>
      /// Sends IDENT through _lds when linked and also through FSUIPC.
      /// </summary>
      public void Ident()
      {
         if (!Running || !Connected)
            return;

         // Unlike TX, a successful _lds command does not return, so the FSUIPC write below is
         // still sent.
         if (_lds.Connected)
         {
            lock (_lds)
            {
               if (_lds.SendCommand(LDSControl.LVLD_XPDR_IDENT, 1) == LDSResult.OK)
                  SendLogMessage("Toggled LDS767 IDENT mode", LogSeverity.Info, null, false);
            }
         }

         lock (_uipc)
         {
            int result = 0;
            int junk = 0;

            byte ident = 1;

            // 0x7B93 is written for every aircraft. The switch adds a control only for the three
            // SDKs listed, so AircraftSDK.PMDG737u gets only this byte.
            _uipc.FSUIPC_Write(0x7B93, ident, ref junk, ref result);

            switch (_aircraftInfo.SDK)
            {
               case AircraftSDK.PMDG737NGX:
                  _uipc.FSUIPC_Write(new FSControl(ControlID.PMDG_NGX_XPDR_IDENT, 1), ref junk, ref result);
                  break;

               case AircraftSDK.PMDG777:
                  _uipc.FSUIPC_Write(new FSControl(ControlID.PMDG_777_XPDR_IDENT, 1), ref junk, ref result);
                  break;

               case AircraftSDK.PMDG744v2:
                  _uipc.FSUIPC_Write(new FSControl(ControlID.PMDG_744_XPDR_IDENT, 1), ref junk, ref result);
                  break;
            }

            if (!_uipc.FSUIPC_Process(ref result))
            {
               // Abort
               SendLogMessage(String.Format("Error {0} setting IDENT", result), LogSeverity.Error, null, false);
               return;
            }

            if (!_lds.Connected)
               SendLogMessage("Toggled Transponder IDENT mode", LogSeverity.Info, null, false);

         } // Lock
      }
      #endregion

      #region GSX
      public ushort PassengerCount
      {
         set
         {
            lock (_uipc)
            {
               int result = 0, junk = 0;
               // The ushort is widened to int so the 4-byte LVAR gets the full value.
               int paxCount = value;
               byte[] name = GSX_Pax.EncodedName;

               // The cached count is updated before the write is confirmed.
               _lastPax = paxCount;

               // The value goes to the scratch offset first, then the offset/size word and the
               // name, the same write order as the transponder LVARs.
               _uipc.FSUIPC_Write(GSX_Pax.Offset, paxCount, ref junk, ref result);
               _uipc.FSUIPC_Write(0xD7C, GSX_Pax.EncodedOffsetSize, ref junk, ref result);
               _uipc.FSUIPC_Write(0xD80, name.Length, name, ref junk, ref result);

               // Logged before the batch runs, so the message appears even if processing then
               // fails.
               SendLogMessage(String.Format("Sent passenger count ({0} pax) to GSX", value), LogSeverity.Info, null, false);

               if (!_uipc.FSUIPC_Process(ref result))
               {
                  // Abort
                  SendLogMessage(String.Format("Error {0} setting Payload stations", result), LogSeverity.Error, null, false);
                  return;
               }
            } // Lock
         }
      }
      #endregion

      #region Private internal methods
      /// <summary>
      /// Each Get* helper only decodes a token that a successful FSUIPC_Process has already filled.
      /// </summary>
      private byte GetByte(int token)
      {
         byte tmp = 0;
         _uipc.FSUIPC_Get(token, ref tmp);
         return tmp;
      }

      /// <summary>
      /// Any non-zero byte counts as true.
      /// </summary>
      private bool GetBoolean(int token)
      {
         return (GetByte(token) != 0);
      }

      private short GetShort(int token)
      {
         short tmp = 0;
         _uipc.FSUIPC_Get(token, ref tmp);
         return tmp;
      }

      private int GetInt(int token)
      {
         int tmp = 0;
         _uipc.FSUIPC_Get(token, ref tmp);
         return tmp;
      }

      private long GetLong(int token)
      {
         long tmp = 0;
         _uipc.FSUIPC_Get(token, ref tmp);
         return tmp;
      }

      /// <summary>
      /// Reinterprets four raw bytes as a float; used for the add-on fuel words.
      /// </summary>
      private float GetFloat(int token)
      {
         byte[] tmp = new byte[4];
         _uipc.FSUIPC_Get(token, 4, ref tmp);
         return BitConverter.ToSingle(tmp, 0);
      }

      /// <summary>
      /// Reads eight raw bytes as a long and reinterprets the bits, so the source offset must hold
      /// a double.
      /// </summary>
      private double GetDouble(int token)
      {
         long tmp = 0;
         _uipc.FSUIPC_Get(token, ref tmp);
         return BitConverter.Int64BitsToDouble(tmp);
      }

      /// <summary>
      /// Reads a fixed-size ASCII block and cuts it at the first NUL. With no NUL, the full size is
      /// returned.
      /// </summary>
      private string GetString(int token, int size)
      {
         byte[] tmp = new byte[size];
         _uipc.FSUIPC_Get(token, size, ref tmp);
         string txt = Encoding.ASCII.GetString(tmp);
         int len = txt.IndexOf('\0');
         if (len != -1)
            txt = txt.Substring(0, len);
         return txt;
      }

      /// <summary>
      /// Truncates to maxLength characters and then appends a NUL, so the byte count is at most
      /// maxLength + 1. Non-ASCII characters become '?'.
      /// </summary>
      private static byte[] ConvertString(string s, int maxLength = Int32.MaxValue)
      {
         if (s.Length > maxLength)
            s = s.Substring(0, maxLength);
         s += "\0"; // NULL-terminated
         return Encoding.ASCII.GetBytes(s);
      }

      /// <summary>
      /// Reads every flight and add-on value in one FSUIPC batch. Returns null, and sets
      /// forceReload true, when the reload counter has advanced or no aircraft info exists while
      /// connected. Returns null with forceReload false on batch failure, zero ZFW or any
      /// exception.
      /// </summary>
      private PositionData GetPositionData(out bool forceReload)
      {
         // Engine data rows
         const int kN1 = 0;
         const int kN2 = 1;
         const int kThrottle = 2;
         const int kCombustion = 3;
         const int kAfterburner = 4;
         const int kFuelFlow = 5;
         const int kReverser = 6;

         try
         {
            // sw runs until the finally block, so every exit path, exceptions included, is timed.
            sw.Start();
            var time = DateTime.UtcNow;

            if (_aircraftInfo == null)
            {
               // Asks for a reload only while connected, and CurrentPosition then reads aircraft
               // info.
               forceReload = _isConnected;
               SendLogMessage(String.Format("No AircraftInfo, {0}", _isConnected ? "reading" : "disconnected"), LogSeverity.Verbose, null, false);
               return null;
            }

            forceReload = false;
            int[,] positionData = new int[iData_BASE.GetLength(0), 3];
            int result = 0;

            // Copies the 900 bytes of offsets and sizes so the token column can be filled without
            // touching the static table.
            Buffer.BlockCopy(iData_BASE, 0, positionData, 0, iData_BASE_SIZE);

            // Read Ground Ops
            int[,] GSX = new int[GSX_PaxCount + 1, 3];
            // GSX LVARs are queued only on the ground, or on the first read when no previous
            // position exists.
            if ((_lastPos?.OnGround ?? true) && (_aircraftInfo.HasCapability(SimCapabilities.GSX)))
            {
               // Each LVAR needs its own offset/size write, name write and read, all queued before
               // the flight data reads.
               for (int gsxInx = 0; gsxInx < GSXdata_BASE.Length; gsxInx++)
               {
                  LVAR lVar = GSXdata_BASE[gsxInx];
                  int junk = 0;
                  byte[] nms = lVar.EncodedName;
                  _uipc.FSUIPC_Write(0xD7C, lVar.EncodedOffsetSize, ref junk, ref result);
                  _uipc.FSUIPC_Write(0xD80, nms.Length, nms, ref junk, ref result);
                  _uipc.FSUIPC_Read(lVar.Offset, lVar.Size, ref GSX[gsxInx, 2], ref result);
               }
            }

            // Read Flight Data
            int count = (positionData.GetLength(0));
            // All 75 base rows are queued on every call.
            for (int x = 0; x < count; x++)
               _uipc.FSUIPC_Read(positionData[x, 0], positionData[x, 1], ref positionData[x, 2], ref result);

            // 25 rows fits the largest add-on table (pmdg744v2data_BASE). Index constants from the
            // different add-on groups reuse the same rows.
            int[,] aircraftSpecificData = new int[25, 3];
            // Only one add-on block is queued per call; SDK values without a case read nothing
            // extra.
            switch (_aircraftInfo.SDK)
            {
               case AircraftSDK.PMDG777:
                  Buffer.BlockCopy(pmdg777data_BASE, 0, aircraftSpecificData, 0, pmdg777_BASE_SIZE);
                  count = (pmdg777data_BASE.GetLength(0));
                  for (int x = 0; x < count; x++)
                     _uipc.FSUIPC_Read(aircraftSpecificData[x, 0], aircraftSpecificData[x, 1], ref aircraftSpecificData[x, 2], ref result);
                  break;
               case AircraftSDK.PMDG737NGX:
               case AircraftSDK.PMDG737u:
                  Buffer.BlockCopy(pmdgxdata_BASE, 0, aircraftSpecificData, 0, pmdgx_BASE_SIZE);
                  count = (pmdgxdata_BASE.GetLength(0));
                  for (int x = 0; x < count; x++)
                     _uipc.FSUIPC_Read(aircraftSpecificData[x, 0], aircraftSpecificData[x, 1], ref aircraftSpecificData[x, 2], ref result);
                  break;
               case AircraftSDK.PMDG744v2:
                  Buffer.BlockCopy(pmdg744v2data_BASE, 0, aircraftSpecificData, 0, pmdg744v2_BASE_SIZE);
                  count = (pmdg744v2data_BASE.GetLength(0));
                  for (int x = 0; x < count; x++)
                     _uipc.FSUIPC_Read(aircraftSpecificData[x, 0], aircraftSpecificData[x, 1], ref aircraftSpecificData[x, 2], ref result);
                  break;
               case AircraftSDK.B757CapSim:
               case AircraftSDK.B767CapSim:
                  for (int i = 0; i < cs757data_BASE.Length; i++)
                  {
                     LVAR lvar = cs757data_BASE[i];
                     int junk = 0;
                     byte[] name = lvar.EncodedName;

                     _uipc.FSUIPC_Write(0xD7C, lvar.EncodedOffsetSize, ref junk, ref result);
                     _uipc.FSUIPC_Write(0xD80, name.Length, name, ref junk, ref result);
                     _uipc.FSUIPC_Read(lvar.Offset, lvar.Size, ref aircraftSpecificData[i, 2], ref result);
                  }
                  break;
               case AircraftSDK.PMDG_MD11:
                  for (int i = 0; i < pmdg11data_BASE.Length; i++)
                  {
                     LVAR lvar = pmdg11data_BASE[i];
                     int junk = 0;
                     byte[] name = lvar.EncodedName;

                     _uipc.FSUIPC_Write(0xD7C, lvar.EncodedOffsetSize, ref junk, ref result);
                     _uipc.FSUIPC_Write(0xD80, name.Length, name, ref junk, ref result);
                     _uipc.FSUIPC_Read(lvar.Offset, lvar.Size, ref aircraftSpecificData[i, 2], ref result);
                  }
                  break;
               case AircraftSDK.TFDi717:
                  for (int i = 0; i < tfdi717data_BASE.Length; i++)
                  {
                     LVAR lvar = tfdi717data_BASE[i];
                     int junk = 0;
                     byte[] name = lvar.EncodedName;

                     _uipc.FSUIPC_Write(0xD7C, lvar.EncodedOffsetSize, ref junk, ref result);
                     _uipc.FSUIPC_Write(0xD80, name.Length, name, ref junk, ref result);
                     _uipc.FSUIPC_Read(lvar.Offset, lvar.Size, ref aircraftSpecificData[i, 2], ref result);
                  }
                  break;
               case AircraftSDK.PMDG744:
               case AircraftSDK.PMDG744F:
                  for (int i = 0; i < pmdg744data_BASE.Length; i++)
                  {
                     LVAR lvar = pmdg744data_BASE[i];
                     int junk = 0;
                     byte[] name = lvar.EncodedName;

                     _uipc.FSUIPC_Write(0xD7C, lvar.EncodedOffsetSize, ref junk, ref result);
                     _uipc.FSUIPC_Write(0xD80, name.Length, name, ref junk, ref result);
                     _uipc.FSUIPC_Read(lvar.Offset, lvar.Size, ref aircraftSpecificData[i, 2], ref result);
                  }
                  break;
               case AircraftSDK.B757:
                  // 0x0C4E is also where SetNAV1's default path writes the NAV1 course.
                  _uipc.FSUIPC_Read(0x0C4E, 2, ref aircraftSpecificData[QW757_NAV1, 2], ref result);
                  // 0x0C5E is the NAV2 course word that SetNAV2's default path writes.
                  _uipc.FSUIPC_Read(0x0C5E, 2, ref aircraftSpecificData[1, 2], ref result);
                  for (int i = 0; i < qw757data_BASE.Length; i++)
                  {
                     // Rows start at 1 because row 0 holds the NAV1 course.
                     const int writeBase = QW757_NAV1 + 1;
                     LVAR lvar = qw757data_BASE[i];
                     int junk = 0;
                     byte[] name = lvar.EncodedName;

                     _uipc.FSUIPC_Write(0xD7C, lvar.EncodedOffsetSize, ref junk, ref result);
                     _uipc.FSUIPC_Write(0xD80, name.Length, name, ref junk, ref result);
                     _uipc.FSUIPC_Read(lvar.Offset, lvar.Size, ref aircraftSpecificData[i + writeBase, 2], ref result);
                  }
                  break;
               case AircraftSDK.PMDG737:
                  // Only the 72 bytes of this table are copied; the unused rows of the buffer stay
                  // zero.
                  Buffer.BlockCopy(pmdgdata_BASE, 0, aircraftSpecificData, 0, pmdgdata_BASE_SIZE);
                  count = (pmdgdata_BASE.GetLength(0));
                  for (short x = 0; x < count; x++)
                     _uipc.FSUIPC_Read(aircraftSpecificData[x, 0], aircraftSpecificData[x, 1], ref aircraftSpecificData[x, 2], ref result);
                  break;
            }

            // Tank data
            int[] tankLVARs = new int[TANK_OFFSETS.Length];
            // Only tanks the aircraft has are read; the others keep token 0.
            for (short i = 0; i < TANK_OFFSETS.Length; i++)
            {
               if (_aircraftInfo.HasTank((Tank)i))
                  _uipc.FSUIPC_Read(TANK_OFFSETS[i], 4, ref tankLVARs[i], ref result);
            }

            // Read engine data
            short engineCount = _aircraftInfo.EngineCount;
            // One column per engine. With zero engines the array is empty and no engine data is
            // read.
            int[,] engineInfo = new int[7, engineCount];
            for (short e = 0; e < engineCount; e++)
            {
               // Engine blocks are 0x98 bytes apart. For example, engine 2 (e = 1) reads
               // combustion at 0x092C, throttle at 0x0924 and fuel flow at 0x09B0.
               _uipc.FSUIPC_Read((0x0894 + (0x0098 * e)), 2, ref engineInfo[kCombustion, e], ref result);
               _uipc.FSUIPC_Read((0x088C + (0x0098 * e)), 2, ref engineInfo[kThrottle, e], ref result);
               _uipc.FSUIPC_Read((0x0918 + (0x0098 * e)), 8, ref engineInfo[kFuelFlow, e], ref result);

               if (_aircraftInfo.EngineType != EngineType.Piston)
               {
                  // Turbine data uses a 256-byte block per engine from 0x2000.
                  _uipc.FSUIPC_Read(8192 + (256 * e), 8, ref engineInfo[kN1, e], ref result);
                  _uipc.FSUIPC_Read(8200 + (256 * e), 8, ref engineInfo[kN2, e], ref result);

                  if (_aircraftInfo.EngineType == EngineType.Jet)
                  {
                     // Within each block, N1 is at +0, N2 at +8, the reverser value at +124 and
                     // the afterburner flag at +72.
                     _uipc.FSUIPC_Read((8316 + (256 * e)), 8, ref engineInfo[kReverser, e], ref result);

                     // Afterburner words are read only when aircraft.cfg declared afterburners.
                     if (_aircraftInfo.HasCapability(SimCapabilities.Throttle))
                        _uipc.FSUIPC_Read((8264 + (256 * e)), 4, ref engineInfo[kAfterburner, e], ref result);
                  }
               }
               else // Piston
               {
                  // For pistons the kN1 and kN2 rows take two 2-byte words that are multiplied
                  // later into the N1 value.
                  _uipc.FSUIPC_Read(0x08C8 + (0x0098 * e), 2, ref engineInfo[kN2, e], ref result);
                  _uipc.FSUIPC_Read(0x0898 + (0x0098 * e), 2, ref engineInfo[kN1, e], ref result);
               }
            }

            // One Process call runs the whole read set. On failure no position is built.
            if (!_uipc.FSUIPC_Process(ref result))
            {
               // Abort
               SendLogMessage(String.Format("Error {0} reading PositionData (time={1}ms)", FSUIPCError.Format(result), _uipc.LastProcessTime), LogSeverity.Error, null, false);
               return null;
            }

            // Test for ZFW=0
            if (GetInt(positionData[ZeroFuelWeight, 2]) == 0)
            {
               SendLogMessage("Empty ZFW, aborting", LogSeverity.Warning, null, false);
               return null;
            }

            short rCount = GetShort(positionData[ReloadCount, 2]);
            // A counter that goes down or stays the same is accepted.
            if (rCount > _aircraftInfo.ReloadCount)
            {
               forceReload = true;
               SendLogMessage(String.Format("Aircraft reload count = {0}, was {1}", rCount, _aircraftInfo.ReloadCount), LogSeverity.Verbose, null, false);
               return null;
            }

            // With the latitude scale, a raw value of 10,001,750 × 2^32 is 90°; longitude spreads
            // the full 64-bit range over 360°.
            double _pLat = GetLong(positionData[curLat, 2]) * 90.0 / (10001750.0 * 65536.0 * 65536.0);
            double _pLon = GetLong(positionData[curLon, 2]) * 360.0 / (65536.0 * 65536.0 * 65536.0 * 65536.0);
            PositionData pd = new PositionData(_pLat, _pLon);

            short frameRate = GetShort(positionData[fRate, 2]);
            // The raw frame rate is 32768 / fps. For example, raw 1024 gives 32 fps.
            if (frameRate > 0)
               pd.FrameRate = (ushort)(32768 / frameRate);

            // The offset is in minutes with the opposite sign, so −300 becomes 18000 seconds.
            pd.UTCOffset = GetShort(positionData[UTCOffset, 2]) * -60;

            // Read Time in UTC
            short dYear = Math.Max((short)(time.Year - 1), GetShort(positionData[UTCYear, 2]));
            var ymd = new DateTime((int)dYear, 1, 1, GetByte(positionData[UTCHour, 2]), GetByte(positionData[UTCMinute, 2]), GetByte(positionData[UTCSecond, 2]), DateTimeKind.Utc);

            // The day number is 1-based, so day 1 adds zero days.
            pd.SimTime = ymd.AddDays(GetShort(positionData[UTCDayNumber, 2]) - 1).AddSeconds(_aircraftInfo.UTCDelta);

            pd.CG = GetDouble(positionData[CG, 2]);

            // Altimeter reported in meters
            bool aceMeters = (GetShort(positionData[AltFeetMeter, 2]) == 2);

            double baseAltitudeFeet = GetInt(positionData[3, 2]) * 3.2808399 / 256d;

            // Altitude is in metres × 2^32.
            pd.DoubleAltitude = GetLong(positionData[4, 2]) * 3.2808399 / 4294967296.0;
            pd.AltitudeMSL = (int)pd.DoubleAltitude;
            // For example, 1,000.9 ft MSL with ground at 328 ft and BaseAGL 5 gives 667 ft.
            pd.AltitudeAGL = (int)(pd.DoubleAltitude - baseAltitudeFeet - _aircraftInfo.BaseAGL);

            // Altimeter, convert if meters
            int altim = GetInt(positionData[Altimeter, 2]);
            pd.Altimeter = aceMeters ? (int)(altim * 3.2808399) : altim;

            // Airspeed is in knots × 128. Ground speed is in m/s × 65536, and 1.94384 converts m/s
            // to knots.
            pd.Airspeed = (short)(GetInt(positionData[9, 2]) / 128);
            // For example, an airspeed raw of 32,000 gives 250 kt, and a ground speed raw of
            // 655,360 (10 m/s) gives 19 kt after truncation.
            pd.Groundspeed = (short)(GetInt(positionData[10, 2]) / 65536d * 1.9438444924406046);
            // Vertical speed is in m/s × 256. For example, 256 gives 1 m/s, which is about 197
            // ft/min.
            pd.VerticalSpeed = (int)(GetInt(positionData[11, 2]) * 60 * 3.2808399 / 256d);
            // Mach is stored × 20480. For example, 16384 gives 0.8.
            pd.Mach = ((ushort)GetShort(positionData[14, 2])) / 20480.0;
            // Both the ground flag and an AGL height under 50 ft are required.
            pd.OnGround = ((GetShort(positionData[isOnGround, 2]) == 1) && (pd.AltitudeAGL < 50));

            if (pd.OnGround)
            {
               // Touchdown rates of 32,000 ft/min or more are discarded as invalid.
               int tdSpeed = (int)(GetInt(positionData[12, 2]) * 60 * 3.2808399) >> 8;
               if (Math.Abs(tdSpeed) < 32000)
               {
                  pd.TouchdownSpeed = (short)tdSpeed;
                  // G-force is stored × 625.
                  pd.TouchdownG = (GetShort(positionData[13, 2]) / 625.0);
               }
            }

            // For example, a raw 625 is 1.0 G.
            pd.GForce = (GetShort(positionData[7, 2]) / 625.0);

            // The angle is stored in radians; for example, 0.05 rad gives 2.8648.
            double angleOfAttack = GetDouble(positionData[8, 2]) * (180 / Math.PI);
            pd.AngleOfAttack = Math.Round(angleOfAttack, 4);

            // Heading Calculating Magnetic North adjust
            double magneticVariance = GetShort(positionData[5, 2]) * 360 / 65536.0;
            // The word is signed, so raw values past 2^31 come out negative; for example,
            // 0x80000000 gives −180°, which becomes 180° below.
            double trueHeading = GetInt(positionData[6, 2]) * (360.0 / 4294967296.0);
            double magneticHeading = trueHeading - magneticVariance;

            // Modulo adjust
            if (magneticHeading < 0) magneticHeading += 360;
            // One +360 is enough because neither value can fall below −360, and the ushort casts
            // then drop the fraction, so 359.9 becomes 359.
            if (trueHeading < 0) trueHeading += 360;

            pd.Heading = (ushort)trueHeading;
            pd.MagneticHeading = (ushort)magneticHeading;

            // For example, a raw 3,840 gives 15.
            pd.Temperature = (short)((GetShort(positionData[Temp, 2])) >> 8);
            // For example, a raw 1,000 gives 10.0.
            pd.Visibility = GetShort(positionData[Visibility, 2]) / 100.0;
            // 47.8803 converts pounds per square foot to pascals.
            pd.Pressure = (int)(GetDouble(positionData[Pressure, 2]) * 47.8803);
            pd.WindSpeed = GetShort(positionData[WindSpeed, 2]);

            // Wind heading is decoded only when there is wind; otherwise it keeps its default.
            if (pd.WindSpeed > 0)
            {
               // The cast to ushort comes first so directions past 180° stay positive; for
               // example, a raw 49,152 gives 270.
               pd.WindHeading = (short)((ushort)(GetShort(positionData[WindHeading, 2])) * 360 / 65536.0);
               int windCeiling = (int)(GetShort(positionData[sWindCeiling, 2]) * 3.2808399);
               // Wind at or below the surface wind ceiling is converted from true to magnetic.
               if (pd.AltitudeMSL <= windCeiling)
               {
                  // Correcting wind direction
                  pd.WindHeading -= (short)magneticVariance;
                  if (pd.WindHeading < 0)
                     pd.WindHeading += 360;
               }
            }

            double cTop = (int)(GetShort(positionData[CloudBase, 2]) * 3.2808399) - baseAltitudeFeet;
            // The cloud base in metres becomes feet above the ground and is capped at 35,000.
            pd.Ceiling = (ushort)(Math.Min(35000d, cTop));
            ushort cCoverage = (ushort)(GetShort(positionData[CloudCover, 2]));
            // Coverage of 0 to 65535 maps to 0 to 8 eighths. For example, 65535 gives 8.
            pd.CeilingCoverage = (ushort)((cCoverage + 1) / 8192);

            AircraftSDK sdk = _aircraftInfo.SDK;
            short flapData = 0;

            // The + is applied before >> 9, so this is the average of both flap values divided by
            // 256. For example, 16383 + 16383 gives 63.
            short flap = (short)((GetShort(positionData[15, 2])) + (GetShort(positionData[16, 2])) >> 9);
            switch (sdk)
            {
               case AircraftSDK.PMDG744:
               case AircraftSDK.PMDG744F:
                  flapData = GetShort(positionData[FlapDetent, 2]);
                  // Flap detent mappings below turn the averaged trailing-edge value into the
                  // add-on's handle labels. The threshold tables are specific to each add-on.
                  if (flap < 20)
                     pd.Flaps = (short)((flapData > 50) ? 1 : 0);
                  else if (flap < 26)
                     pd.Flaps = 5;
                  else if (flap < 28)
                     pd.Flaps = 10;
                  else if (flap < 31)
                     pd.Flaps = 20;
                  else if (flap < 32)
                     pd.Flaps = 25;
                  else
                     pd.Flaps = 30;
                  break;
               case AircraftSDK.PMDG737NGX:
                  // For example, a reading of 30 maps to 10 and 37 maps to 30.
                  if (flap < 5)
                     pd.Flaps = 0;
                  else if (flap < 12)
                     pd.Flaps = 1;
                  else if (flap < 20)
                     pd.Flaps = 2;
                  else if (flap < 27)
                     pd.Flaps = 5;
                  else if (flap < 32)
                     pd.Flaps = 10;
                  else if (flap < 34)
                     pd.Flaps = 15;
                  else if (flap < 36)
                     pd.Flaps = 25;
                  else if (flap < 38)
                     pd.Flaps = 30;
                  else
                     pd.Flaps = 40;
                  break;
               case AircraftSDK.PMDG777:
                  // For example, 12 maps to 5 and 25 maps to 25.
                  if (flap < 2)
                     pd.Flaps = 0;
                  else if (flap < 10)
                     pd.Flaps = 1;
                  else if (flap < 14)
                     pd.Flaps = 5;
                  else if (flap < 18)
                     pd.Flaps = 15;
                  else if (flap < 22)
                     pd.Flaps = 20;
                  else if (flap < 28)
                     pd.Flaps = 25;
                  else
                     pd.Flaps = 30;
                  break;
               case AircraftSDK.TFDi717:
                  // A zero reading uses the flap handle LVAR (row 14): above 20 reports 1,
                  // otherwise 0. Other readings pass through unchanged.
                  if (flap < 1)
                  {
                     flapData = GetShort(aircraftSpecificData[TFDi717_FlapsHandle, 2]);
                     pd.Flaps = (short)((flapData > 20) ? 1 : 0);
                  }
                  else
                     pd.Flaps = flap;
                  break;
               case AircraftSDK.PMDG_MD11:
                  // For example, detent 25 at reading 0 gives 1; DAF angle 50 at reading 5 gives
                  // 10 + round(7.5) = 18; reading 21 gives 35 + 3 = 38.
                  if (flap < 1)
                  {
                     flapData = GetShort(positionData[FlapDetent, 2]);
                     pd.Flaps = (short)((flapData < 20) ? 0 : 1);
                  }
                  else if (flap < 17)
                  {
                     flapData = GetByte(aircraftSpecificData[PMDGMD11_DAF_Angle, 2]);
                     pd.Flaps = (short)(10d + Math.Round(flapData * 15 / 100.0));
                  }
                  else if (flap < 18)
                     pd.Flaps = 28;
                  else if (flap < 20)
                     pd.Flaps = 35;
                  else
                     pd.Flaps = (short)Math.Round(35.0 + 1.5 * (flap - 19));
                  break;
               case AircraftSDK.PMDG744v2:
                  // For example, 5 maps to 1 and 21 maps to 10.
                  if (flap < 2)
                     pd.Flaps = 0;
                  else if (flap < 8)
                     pd.Flaps = 1;
                  else if (flap < 20)
                     pd.Flaps = 5;
                  else if (flap < 23)
                     pd.Flaps = 10;
                  else if (flap < 26)
                     pd.Flaps = 20;
                  else if (flap < 29)
                     pd.Flaps = 25;
                  else
                     pd.Flaps = 30;
                  break;
               case AircraftSDK.B767CapSim:
                  // Only AircraftSDK.B767CapSim has this handle check; AircraftSDK.B757CapSim uses
                  // the default branch.
                  if (flap == 0 && GetByte(aircraftSpecificData[CS757_Flaps, 2]) == 1)
                     pd.Flaps = 1;
                  else
                     pd.Flaps = flap;
                  break;
               default: // FSX Native Flaps
                  pd.Flaps = flap;
                  break;
            }

            // Stored as 2^32 per 360° with the sign flipped; for example, raw −47,721,859 gives
            // 4.00.
            pd.Pitch = Math.Round(GetInt(positionData[Pitch, 2]) * 360d / -4294967296.0, 2);
            pd.Bank = Math.Round(GetInt(positionData[Bank, 2]) * 360d / -4294967296.0, 2);

            // Weight Adjustment for payload changes
            pd.Weight = (int)(GetDouble(positionData[CurrentWeight, 2]) + _payloadAdjustAmount);

            double pmdgFuel = 0;
            switch (_aircraftInfo.SDK)
            {
               case AircraftSDK.PMDG737NGX:
               case AircraftSDK.PMDG737u:
                  pmdgFuel += GetFloat(aircraftSpecificData[NGX_FuelC, 2]) +
                              GetFloat(aircraftSpecificData[NGX_FuelL, 2]) +
                              GetFloat(aircraftSpecificData[NGX_FuelR, 2]);
                  break;
               case AircraftSDK.PMDG777:
                  pmdgFuel = GetFloat(aircraftSpecificData[PMDG_FuelC, 2]) +
                             GetFloat(aircraftSpecificData[PMDG_FuelL, 2]) +
                             GetFloat(aircraftSpecificData[PMDG_FuelR, 2]) +
                             GetFloat(aircraftSpecificData[PMDG_FuelA, 2]);
                  break;
               case AircraftSDK.PMDG744v2:
                  // Sums rows 15 to 22 of the 744v2 table.
                  for (int e = PMDG_FuelC; e < PMDG_FuelMAX; e++)
                     pmdgFuel += GetFloat(aircraftSpecificData[e, 2]);
                  break;
            }

            // PMDG SDK fuel is used only when it is positive and no more than the total weight.
            // Otherwise fuel is summed from the tank levels.
            if (pmdgFuel <= 0 || pmdgFuel > pd.Weight)
            {
               pmdgFuel = 0;
               for (ushort inx = 0; inx < TANK_OFFSETS.Length; inx++)
               {
                  var ft = _aircraftInfo.GetTank((Tank)inx);
                  if (ft != null)
                  {
                     // For example, a half-full 6,000 lb tank adds 3,000.
                     float tank = GetInt(tankLVARs[inx]) / 128f / 65536f;
                     pmdgFuel += (tank * ft.Maximum);
                  }
               }
            }

            pd.Fuel = (int)pmdgFuel;

            // Engines
            pd.EngineCount = engineCount;
            for (int e = 0; e < engineCount; e++)
            {
               // Throttle is stored with 16384 as full, so dividing by 163.84 gives a percentage.
               double throttle = GetShort(engineInfo[kThrottle, e]) / 163.84;
               // A zero combustion flag zeroes N1 and N2 but the throttle is still recorded.
               if (GetShort(engineInfo[kCombustion, e]) != 0)
               {
                  // Fuel Flow update
                  pd.SetFuelFlow(e, (uint)GetDouble(engineInfo[kFuelFlow, e]));

                  if (_aircraftInfo.EngineType != EngineType.Piston)
                  {
                     double engineN1 = GetDouble(engineInfo[kN1, e]);
                     double propRev = GetDouble(engineInfo[kReverser, e]);
                     // N1 of 8 or more marks the engines as started; one running engine is enough.
                     pd.EnginesStarted |= (engineN1 >= 8);
                     pd.SetN1(e, engineN1);
                     pd.SetN2(e, GetDouble(engineInfo[kN2, e]));

                     if (_aircraftInfo.HasCapability(SimCapabilities.Throttle))
                     {
                        pd.Afterburner |= (GetInt(engineInfo[kAfterburner, e]) == 1);
                        // The reverser threshold is higher when afterburners are available.
                        pd.Reverse |= (propRev > 0.275);
                     }
                     else
                     {
                        // Without afterburners, a reverser value above 0.125 counts as reverse.
                        pd.Reverse |= (propRev > 0.125);
                     }
                  }
                  else // Piston
                  {
                     short engRPM = GetShort(engineInfo[kN1, e]);
                     short propRPM = GetShort(engineInfo[kN2, e]);
                     // The piston value is engine RPM times the other reading / 65536. Counts of
                     // 100 or more mark the engine as started.
                     double n1 = engRPM * propRPM / 65536.0;

                     // For example, 2,400 × 2,730 / 65,536 is about 99.98, just short of started.
                     pd.EnginesStarted |= (n1 >= 100);
                     pd.SetN1(e, n1);
                     pd.SetN2(e, throttle);
                  } // Piston
               } // Ignition On
               else
               {
                  pd.SetN2(e, 0);
                  pd.SetN1(e, 0);
               }
               pd.SetThrottle(e, throttle);
            }

            byte vChange = GetByte(positionData[isCockpitView, 2]);
            // View codes below 2 count as cockpit view, or below 3 on FS2004.
            pd.CockpitView = (vChange < (SimulatorVersion == SimVersion.FS9 ? 3 : 2));

            // Transponder & Radios
            pd.NetworkConnected = GetBoolean(positionData[OnlineNetworkConnected, 2]);
            // A default from the mode C flag; most add-on cases below replace both TXState and
            // _rawTCASMode.
            pd.TXState = GetBoolean(positionData[SB3ModeC, 2]) ? TransponderState.ModeC : TransponderState.Standby;
            _rawTCASMode = (byte)pd.TXState;

            // Transponder Code (BCD)
            uint rawTXC = (uint)GetInt(positionData[TXCode, 2]);
            // The code is BCD. For example, 0x1200 gives 1200.
            pd.TXCode = ((rawTXC & 0xF000) >> 12) * 1000 + ((rawTXC & 0xF00) >> 8) * 100 + ((rawTXC & 0xF0) >> 4) * 10 + (rawTXC & 0x0F);

            VPilotData vpd;
            // Data is read only when detection set the capability and the read succeeds.
            if (_aircraftInfo.HasCapability(SimCapabilities.VPilotControlled) && _vPilot.ReadData(out vpd))
            {
               pd.NetworkConnected |= vpd.Connected;

               // If new message ID, send messages
               if (vpd.LastMessageID > _lastVPData.LastMessageID)
               {
                  var messages = _vPilot.ReadMessages();
                  SendLogMessage(String.Format("Received {0} messages from vPilot", messages.Count), LogSeverity.Info, null, false);
                  foreach (var msg in messages)
                  {
                     SendLogMessage(String.Format("{0}: {1}", msg.From, msg.Text), (msg.Type == MessageType.System) ? LogSeverity.Info : LogSeverity.Verbose, null, false);
                  }
               }
               _lastVPData = vpd;
            }

            // Frequencies are BCD without the leading 1. For example, 0x2310 gives "2310", which
            // becomes "123.100".
            pd.COM1 = parseRadioFreq(GetShort(positionData[COM1Freq, 2]).ToString("x4"));
            pd.COM2 = parseRadioFreq(GetShort(positionData[COM2Freq, 2]).ToString("x4"));
            pd.NAV1 = parseRadioFreq(GetShort(positionData[NAV1Freq, 2]).ToString("x4"));
            pd.NAV2 = parseRadioFreq(GetShort(positionData[NAV2Freq, 2]).ToString("x4"));

            short adHi = GetShort(positionData[ADF1Freq1, 2]);
            int adLo = GetShort(positionData[ADF1Freq2, 2]);
            // The high byte of the extended word supplies the thousands digit, and the low byte
            // supplies the decimal part.
            int adChk = ((adLo & 0xFF00) << 4) + adHi;

            StringBuilder t = new StringBuilder(adChk.ToString("x4"));
            // For example, adHi 0x0344 and adLo 0x0105 give adChk 0x1344 and the text "1344.5".
            if ((adLo & 0xFF) != 0)
               t.Append('.').Append(adLo & 0xFF);
            pd.ADF1 = t.ToString();

            // Lights - LightStatus Flag
            pd.Lights = (LightStatus)GetShort(positionData[Lights, 2]);

            if (GetShort(positionData[Smoke, 2]) > 0)
               pd.Lights |= LightStatus.Smoke;

            // GSX Control detection
            bool asoboHack = false;
            // A state of 5 marks each service as active. Boarding is checked before deboarding, so
            // only one of the two is decoded per read.
            if (pd.OnGround && _aircraftInfo.HasCapability(SimCapabilities.GSX))
            {
               asoboHack = (GetByte(GSX[GSX_Pushback, 2]) == 1);

               if (GetByte(GSX[GSX_Catering, 2]) == 5)
                  pd.GroundOperations |= GroundStatus.Cater;
               if (GetByte(GSX[GSX_Refueling, 2]) == 5)
                  pd.GroundOperations |= GroundStatus.Refuel;
               if (GetByte(GSX[GSX_Deicing, 2]) == 5)
                  pd.GroundOperations |= GroundStatus.Deice;

               if (GetByte(GSX[GSX_Boarding, 2]) == 5)
               {
                  // Check for PAX/Cargo
                  short BTotalPax = GetShort(GSX[GSX_PaxCount, 2]);
                  short BPaxLoaded = GetShort(GSX[GSX_PaxLoaded, 2]);

                  // Cargo below 100 percent and loaded passengers below the total each add their
                  // own flag.
                  if (GetByte(GSX[GSX_CargoLoaded, 2]) < 100) pd.GroundOperations |= GroundStatus.Baggage;
                  if (BPaxLoaded < BTotalPax) pd.GroundOperations |= GroundStatus.Boarding;
               }
               else if (GetByte(GSX[GSX_Deboarding, 2]) == 5)
               {
                  // Check for PAX/Cargo
                  short DTotalPax = GetShort(GSX[GSX_PaxCount, 2]);
                  short DPaxLoaded = GetShort(GSX[GSX_PaxUnloaded, 2]);

                  if (GetByte(GSX[GSX_CargoUnloaded, 2]) < 100) pd.GroundOperations |= GroundStatus.DeBaggage;
                  if (DPaxLoaded < DTotalPax) pd.GroundOperations |= GroundStatus.DeBoarding;
               }
            }

            // The PDK flags are skipped while GSX pushback is active.
            if (SimulatorVersion == SimVersion.P3Dx64 && !asoboHack)
            {
               PDKFlag pdkStatus = (PDKFlag)(ushort)GetShort(positionData[PDKFlags, 2]);

               // PDK flags (FLAGS2)
               // b0:	SimDirector Active
               // b1:	SimDirectorEditor Active
               // b2:	Playback Active
               // b3:	Replay Active
               pd.Replay = (pdkStatus & PDKFlag.Replay) != 0;
               // Slew, playback or replay bits, or the slew word, all count as slewing.
               pd.Slewing = (pdkStatus & (PDKFlag.Slew | PDKFlag.Playback | PDKFlag.Replay)) != 0 || GetShort(positionData[isSlew, 2]) == 1;
               pd.Crash = (pdkStatus & PDKFlag.Crash) != 0 || GetShort(positionData[isCrash, 2]) != 0;

               pd.Paused = (pdkStatus & PAUSED_FLAGS) != 0 ||
                  GetShort(positionData[isPaused, 2]) == 1;
            }
            else
            {
               // Outside SimVersion.P3Dx64 a replay sets Paused, Slewing and Replay together, and
               // any non-zero frozen byte also pauses.
               bool replayActive = (GetInt(positionData[isReplay, 2]) == 1);
               pd.Paused = (GetShort(positionData[isPaused, 2]) == 1) || replayActive || GetByte(positionData[isFrozen, 2]) > 0;
               pd.Slewing = (GetShort(positionData[isSlew, 2]) == 1) || replayActive;
               pd.Replay = replayActive;
               pd.Crash = GetShort(positionData[isCrash, 2]) != 0;
            }

            // The parking brake reads 32767 when fully set. The spoiler (5620) and gear (8192)
            // thresholds are raw handle positions.
            pd.Parked = (GetShort(positionData[isParkBrake, 2]) == 32767);
            pd.Spoilers = (GetInt(positionData[Spoilers, 2]) > 5620);
            pd.GearDown = (GetInt(positionData[gearPos, 2]) > 8192);
            // Pushback counts only at 2 knots ground speed or below.
            pd.Pushback = (GetInt(positionData[isPushback, 2]) != 3 || asoboHack) && pd.Groundspeed <= 2;
            pd.Stall = GetByte(positionData[isStall, 2]) != 0;
            pd.Overspeed = GetByte(positionData[isOverspeed, 2]) != 0;
            // Reverse thrust is only reported on the ground.
            pd.Reverse &= pd.OnGround;

            if (SimulatorVersion == SimVersion.FSX || SimulatorVersion == SimVersion.P3D)
            {
               // Read Free VAS
               int memFree = GetInt(positionData[VASFree, 2]);
               pd.FreeVAS = (uint)memFree;

               // Warn only if memory goes low
               if (memFree < 524288 && memFree > 0 && (_memoryFree - memFree) > 40960)
               {
                  SendLogMessage(String.Format("Simulator free memory = {0}MB", memFree / 1024), LogSeverity.Warning, null, false);
                  _memoryFree = memFree;
               }
            }

            short simRate = GetShort(positionData[SimRate, 2]);
            // Values of 64 and above are the rate × 256. For example, 512 gives 2x.
            pd.SimRate = (simRate < 64) ? simRate : (short)(simRate >> 8);

            bool apMaster = false;
            bool autoThrottle = false;
            bool autoFlight, afPressed, atOff;

            // The Level-D 767 and iFly 747 fall back to default autopilot reading when their SDK
            // link is down.
            if (sdk == AircraftSDK.LevelD767 && !_lds.Connected)
               sdk = AircraftSDK.None;
            if (sdk == AircraftSDK.IFly744 && !_iF744.Connected)
               sdk = AircraftSDK.None;

            switch (sdk)
            {
               case AircraftSDK.PMDG737NGX:
               case AircraftSDK.PMDG737u:
                  // Any non-zero speed brake byte counts as spoilers, replacing the default handle
                  // test.
                  pd.Spoilers = (GetByte(aircraftSpecificData[PMDG_SpeedBrake, 2]) > 0);

                  bool app = GetBoolean(aircraftSpecificData[NGX_APP, 2]);
                  bool alt = GetBoolean(aircraftSpecificData[NGX_ALT, 2]);
                  bool vsMode = GetBoolean(aircraftSpecificData[NGX_VS, 2]);

                  // _buttons keeps latched mode state across calls. Toggle sets the first key and
                  // clears the keys listed after it.
                  if (app)
                  {
                     if (!_buttons.IsSet("APP")) SendLogMessage("Setting APP state", LogSeverity.Info, null, false);
                     _buttons.Toggle("APP", true, "ALTHOLD");
                  }
                  else if (alt)
                  {
                     if (!_buttons.IsSet("ALTHOLD")) SendLogMessage("Setting ALTHOLD state", LogSeverity.Verbose, null, false);
                     _buttons.Toggle("ALTHOLD", true, "APP");
                  }
                  else if (vsMode)
                  {
                     _buttons.Clear();
                  }

                  // Either command channel engages the autopilot; both together also count as
                  // approach.
                  apMaster = GetBoolean(aircraftSpecificData[NGX_CMDA, 2]) || GetBoolean(aircraftSpecificData[NGX_CMDB, 2]);
                  bool cmdDual = GetBoolean(aircraftSpecificData[NGX_CMDA, 2]) && GetBoolean(aircraftSpecificData[NGX_CMDB, 2]);
                  pd.AP_APR = (apMaster && _buttons.IsSet("APP")) || cmdDual;
                  pd.AP_LNAV = apMaster && GetBoolean(aircraftSpecificData[NGX_LNAV, 2]);
                  pd.AP_HDG = apMaster && GetBoolean(aircraftSpecificData[NGX_Heading, 2]);
                  pd.AP_NAV = apMaster && GetBoolean(aircraftSpecificData[NGX_VOR, 2]);
                  pd.AP_ALT = apMaster && (vsMode || alt);
                  _rawTCASMode = GetByte(aircraftSpecificData[NGX_XPDR_Mode, 2]);
                  pd.TXState = (TransponderState)_rawTCASMode;

                  autoThrottle = GetBoolean(aircraftSpecificData[NGX_ATOn, 2]);
                  pd.AT_VNAV = GetBoolean(aircraftSpecificData[NGX_VNAV, 2]);
                  pd.AT_FLCH = !pd.AT_VNAV && GetBoolean(aircraftSpecificData[NGX_LVLCH, 2]);

                  pd.AP_ManagedVspeed = (!autoThrottle && (pd.AT_VNAV || pd.AT_FLCH));
                  if (autoThrottle && !(pd.AT_VNAV || pd.AT_FLCH))
                  {
                     // Detect IAS/MCH selection
                     float ngxSpeed = BitConverter.ToSingle(BitConverter.GetBytes(GetInt(aircraftSpecificData[NGX_IASMach, 2])), 0);
                     pd.AT_MCH = ngxSpeed < 10;
                     pd.AT_IAS = !pd.AT_MCH;
                  }

                  // Vertical modes clear both latched keys, lateral modes clear only APP, and a
                  // dual-command approach with APP not latched latches it.
                  if ((pd.AT_FLCH || pd.AT_VNAV) || vsMode)
                  {
                     if (_buttons.IsSet("APP")) SendLogMessage("Clearing APP state (V)", LogSeverity.Info, null, false);
                     if (_buttons.IsSet("ALTHOLD")) SendLogMessage("Clearing ALTHOLD state", LogSeverity.Verbose, null, false);
                     _buttons.Clear("ALTHOLD");
                     _buttons.Clear("APP");
                  }
                  else if (pd.AP_HDG || pd.AP_LNAV || pd.AP_NAV)
                  {
                     if (_buttons.IsSet("APP")) SendLogMessage("Clearing APP state (L)", LogSeverity.Info, null, false);
                     _buttons.Clear("APP");
                  }
                  else if (pd.AP_APR && !_buttons.IsSet("APP"))
                  {
                     SendLogMessage("Setting APP toggle to true, dual AP", LogSeverity.Verbose, null, false);
                     if (_buttons.IsSet("ALTHOLD")) SendLogMessage("Clearing ALTHOLD state", LogSeverity.Verbose, null, false);
                     _buttons.Toggle("APP", true, "ALTHOLD");
                  }
                  break;

               case AircraftSDK.PMDG777:
               case AircraftSDK.PMDG744v2:
                  // For these two SDKs the speed brake byte must be above 26.
                  pd.Spoilers = (GetByte(aircraftSpecificData[PMDG_SpeedBrake, 2]) > 26);

                  apMaster = GetBoolean(aircraftSpecificData[NGX_CMDA, 2]) || GetBoolean(aircraftSpecificData[NGX_CMDB, 2]);
                  if (sdk == AircraftSDK.PMDG744v2)
                  {
                     apMaster |= GetBoolean(aircraftSpecificData[PMDG_CMDC, 2]);
                  }
                  // HDGSEL is latched once seen and cleared on an LNAV, VOR or approach
                  // transition, so HDG stays reported between those events.
                  if (GetBoolean(aircraftSpecificData[PMDG_HDGSEL, 2]) && !_buttons.IsSet("HDG"))
                  {
                     SendLogMessage("Toggling HDGSEL state", LogSeverity.Info, null, false);
                     _buttons.Toggle("HDG", true);
                  }

                  pd.AP_APR = apMaster && GetBoolean(aircraftSpecificData[NGX_APP, 2]);
                  pd.AP_LNAV = apMaster && GetBoolean(aircraftSpecificData[NGX_LNAV, 2]);
                  pd.AP_NAV = apMaster && GetBoolean(aircraftSpecificData[NGX_VOR, 2]);
                  pd.AP_ALT = apMaster && (GetBoolean(aircraftSpecificData[NGX_ALT, 2]) || GetBoolean(aircraftSpecificData[NGX_VS, 2]));
                  _rawTCASMode = GetByte(aircraftSpecificData[NGX_XPDR_Mode, 2]);
                  pd.TXState = (TransponderState)_rawTCASMode;

                  if (pd.AP_LNAV || pd.AP_NAV || pd.AP_APR)
                  {
                     // AFDS LNAV Transition
                     if (_buttons.IsSet("HDG")) SendLogMessage("Clearing HDGSEL state", LogSeverity.Info, null, false);
                     _buttons.Clear("HDG");
                  }
                  pd.AP_HDG = apMaster && (GetBoolean(aircraftSpecificData[NGX_Heading, 2]) || _buttons.IsSet("HDG"));

                  autoThrottle = GetBoolean(aircraftSpecificData[NGX_ATOn, 2]);
                  pd.AT_VNAV = GetBoolean(aircraftSpecificData[NGX_VNAV, 2]);
                  pd.AT_FLCH = !pd.AT_VNAV && GetBoolean(aircraftSpecificData[NGX_LVLCH, 2]);

                  pd.AP_ManagedVspeed = (!autoThrottle && (pd.AT_VNAV || pd.AT_FLCH));
                  if (autoThrottle && !(pd.AT_VNAV || pd.AT_FLCH))
                  {
                     // Detect IAS/MCH selection
                     float pmdgSpeed = BitConverter.ToSingle(BitConverter.GetBytes(GetInt(aircraftSpecificData[NGX_IASMach, 2])), 0);
                     pd.AT_MCH = pmdgSpeed < 10;
                     pd.AT_IAS = !pd.AT_MCH;
                  }
                  break;

               case AircraftSDK.LevelD767:
                  try
                  {
                     LDSData ld = _lds.ReadData();
                     // Mode 0 is standby. Mode 1 uses the TCAS setting, with TCAS 0 reported as
                     // standby on the ground and mode C in the air. Mode 2 adds 2 to the TCAS
                     // setting.
                     int xpdrMode = ld.xponder_mode;
                     switch (ld.xponder_mode)
                     {
                        case 0:
                           pd.TXState = TransponderState.Standby;
                           break;
                        case 1:
                           if (ld.tcas_mode == 0)
                              pd.TXState = pd.OnGround ? TransponderState.Standby : TransponderState.ModeC;
                           else
                              pd.TXState = (ld.tcas_mode == 1) ? TransponderState.TA : TransponderState.TARA;
                           break;
                        case 2:
                           pd.TXState = (TransponderState)(byte)(ld.tcas_mode + 2);
                           break;
                     }
                     // For example, mode 1 with TCAS 2 packs to 6.
                     _rawTCASMode = (byte)((xpdrMode << 2) | ld.tcas_mode);
                     // The smaller of the sim and SDK flap values is reported.
                     pd.Flaps = Math.Min(pd.Flaps, ld.Flaps);

                     apMaster = ld.autopilot == 3;
                     // Autothrottle counts as on for values above 1, except 9.
                     autoThrottle = ld.autothrottle > 1 && ld.autothrottle != 9;

                     pd.AP_LNAV = apMaster && ld.bank_engaged == 3;
                     // Bank modes 4 or 5 with pitch modes 5 or 8 count as approach, which then
                     // blocks NAV, HDG and ALT.
                     pd.AP_APR = apMaster && (ld.bank_engaged == 4 || ld.bank_engaged == 5) && (ld.pitch_engaged == 5 || ld.pitch_engaged == 8);
                     pd.AP_NAV = apMaster && !pd.AP_APR && (ld.bank_engaged == 4 || ld.bank_engaged == 5);
                     pd.AP_HDG = apMaster && !pd.AP_APR && (ld.bank_engaged == 1 || ld.bank_engaged == 2);
                     pd.AT_VNAV = ld.pitch_engaged == 4;
                     pd.AT_FLCH = ld.pitch_engaged == 3;
                     pd.AP_ManagedVspeed = (!autoThrottle && (pd.AT_VNAV || pd.AT_FLCH));
                     pd.AP_ALT = apMaster && !pd.AP_APR && !pd.AT_VNAV && !pd.AT_FLCH && ld.pitch_engaged > 0;

                     if (autoThrottle && !(pd.AT_VNAV || pd.AT_FLCH))
                     {
                        pd.AT_IAS = ld.spd_mode == 0;
                        pd.AT_MCH = ld.spd_mode == 1;
                     }
                  }
                  catch (LDSException e)
                  {
                     SendLogMessage(String.Format("Error reading LDS767 SDK - {0}", e.Result), LogSeverity.Error, null, false);
                     // After closing, the next read sees the link down and decodes this aircraft
                     // as AircraftSDK.None.
                     _lds.Close();
                  }
                  break;

               case AircraftSDK.B757CapSim:
               case AircraftSDK.B767CapSim:
                  _rawTCASMode = GetByte(aircraftSpecificData[CS757_XPDR, 2]);
                  // The raw knob is one below the TransponderState value; for example, raw 1 gives
                  // state 2.
                  pd.TXState = (TransponderState)(byte)(_rawTCASMode + 1);

                  autoThrottle = GetBoolean(aircraftSpecificData[CS757_ATOn, 2]);
                  apMaster = GetBoolean(aircraftSpecificData[CS757_CMD_L, 2]) || GetBoolean(aircraftSpecificData[CS757_CMD_C, 2]) || GetBoolean(aircraftSpecificData[CS757_CMD_R, 2]);
                  pd.AT_VNAV = GetBoolean(aircraftSpecificData[CS757_VNAV, 2]);
                  pd.AT_FLCH = !pd.AT_VNAV && GetBoolean(aircraftSpecificData[CS757_FLCH, 2]);
                  pd.AP_ManagedVspeed = !autoThrottle && (pd.AT_FLCH || pd.AT_VNAV);
                  if (autoThrottle && !(pd.AT_VNAV || pd.AT_FLCH) && GetBoolean(aircraftSpecificData[CS757_SPD, 2]))
                  {
                     // Detect IAS/MCH selection
                     int speedWindow = GetInt(aircraftSpecificData[CS757_SpeedW, 2]);
                     // For example, a window value of 1 means Mach and 2 or more means IAS.
                     pd.AT_MCH = speedWindow < 2;
                     pd.AT_IAS = !pd.AT_MCH;
                  }

                  if (GetBoolean(aircraftSpecificData[CS757_HDGSEL, 2]) && !_buttons.IsSet("HDG"))
                  {
                     _buttons.Toggle("HDG", true);
                  }
                  pd.AP_LNAV = apMaster && GetBoolean(aircraftSpecificData[CS757_LNAV, 2]);
                  pd.AP_ALT = apMaster && (GetBoolean(aircraftSpecificData[CS757_VS, 2]) || GetBoolean(aircraftSpecificData[CS757_ALTHOLD, 2]));
                  pd.AP_NAV = apMaster && GetBoolean(aircraftSpecificData[CS757_LOC, 2]);
                  pd.AP_APR = apMaster && GetBoolean(aircraftSpecificData[CS757_APP, 2]);

                  if (pd.AP_LNAV || pd.AP_NAV || pd.AP_APR)
                  {
                     // AFDS LNAV Transition
                     _buttons.Clear("HDG");
                  }

                  pd.AP_HDG = apMaster && (GetBoolean(aircraftSpecificData[CS757_HDGHOLD, 2]) || _buttons.IsSet("HDG"));
                  break;

               case AircraftSDK.PMDG744:
               case AircraftSDK.PMDG744F:
                  _rawTCASMode = GetByte(aircraftSpecificData[PMDG744_TCAS, 2]);
                  // For example, raw 20 gives state 2.
                  pd.TXState = (TransponderState)(byte)(_rawTCASMode / 10);
                  autoThrottle = GetByte(aircraftSpecificData[PMDG744_ATOn, 2]) > 9;
                  // Any command channel above 1 engages the autopilot; autothrottle needs a value
                  // above 9.
                  apMaster = GetByte(aircraftSpecificData[PMDG744_CMDC, 2]) > 1 || GetByte(aircraftSpecificData[PMDG744_CMDL, 2]) > 1 || GetByte(aircraftSpecificData[PMDG744_CMDR, 2]) > 1;
                  pd.AT_VNAV = GetByte(aircraftSpecificData[PMDG744_VNAV, 2]) == 2;
                  pd.AT_FLCH = !pd.AT_VNAV && GetByte(aircraftSpecificData[PMDG744_FLCH, 2]) > 1;
                  pd.AP_ManagedVspeed = apMaster && !autoThrottle && (pd.AT_FLCH || pd.AT_VNAV);
                  pd.AT_IAS = autoThrottle && !pd.AT_FLCH && !pd.AT_VNAV;
                  if (apMaster)
                  {
                     pd.AP_LNAV = GetByte(aircraftSpecificData[PMDG744_LNAV, 2]) > 1;
                     pd.AP_APR = !pd.AP_LNAV && GetByte(aircraftSpecificData[PMDG744_APP, 2]) > 1;
                     pd.AP_NAV = !pd.AP_LNAV && !pd.AP_APR && GetByte(aircraftSpecificData[PMDG744_LOC, 2]) > 1;
                     pd.AP_ALT = !pd.AP_APR && !pd.AT_FLCH && !pd.AT_VNAV && (GetByte(aircraftSpecificData[PMDG744_ALT, 2]) > 1 || GetByte(aircraftSpecificData[PMDG744_VS, 2]) > 1);
                     // HDG is reported whenever the autopilot is engaged and no LNAV, LOC or
                     // approach mode is active.
                     pd.AP_HDG = !pd.AP_NAV && !pd.AP_LNAV && !pd.AP_APR;
                  }
                  break;

               case AircraftSDK.PMDG737:
                  // Values above 256 mean engaged. Pitch mode 2048 or 8 counts as approach and
                  // blocks the roll and altitude modes.
                  apMaster = GetShort(aircraftSpecificData[PMDG_APOn, 2]) > 256;
                  short pitchMode = GetShort(aircraftSpecificData[PMDG_APPitchMode, 2]);
                  short rollMode = GetShort(aircraftSpecificData[PMDG_APRollMode, 2]);
                  pd.AP_APR = apMaster && (pitchMode == 2048 || pitchMode == 8);
                  pd.AP_LNAV = apMaster && !pd.AP_APR && rollMode == 4;
                  pd.AP_HDG = apMaster && !pd.AP_APR && rollMode == 2;
                  pd.AP_NAV = apMaster && !pd.AP_APR && rollMode == 1280;
                  pd.AP_ALT = apMaster && !pd.AP_APR && pitchMode > 1;
                  autoThrottle = GetShort(aircraftSpecificData[PMDG_ATOn, 2]) > 0;
                  short atMode = GetShort(aircraftSpecificData[PMDG_ATMode, 2]);
                  pd.AT_VNAV = atMode == 3;
                  pd.AT_FLCH = atMode == 5;
                  pd.AP_ManagedVspeed = apMaster && !autoThrottle && (pd.AT_FLCH || pd.AT_VNAV);
                  if (autoThrottle && !(pd.AT_VNAV || pd.AT_FLCH))
                  {
                     // Bit 256 of the mode word selects Mach; a zero mode word sets neither IAS
                     // nor Mach.
                     bool isMach = (atMode & 256) > 0;
                     pd.AT_IAS = atMode > 0 && !isMach;
                     pd.AT_MCH = atMode > 0 && isMach;
                  }
                  break;

               case AircraftSDK.TFDi717:
                  _rawTCASMode = GetByte(aircraftSpecificData[TFDi717_XPDR, 2]);
                  // Raw TFDi values above 10 have 10 removed before dividing by 10 to get the
                  // state.
                  int tcasBase = _rawTCASMode - ((_rawTCASMode > 10) ? 10 : 0);
                  // For example, raw 20 gives 1, raw 25 gives 1 and raw 5 gives 0.
                  pd.TXState = (TransponderState)(byte)(tcasBase / 10);

                  // AutoFlight is a "toggle" enable/disable state
                  autoFlight = _buttons.IsSet("AF");
                  apMaster = autoFlight;
                  afPressed = GetByte(aircraftSpecificData[TFDi717_AutoFlight, 2]) > 0;
                  if (afPressed)
                     SendLogMessage("AutoFlight pressed", LogSeverity.Info, null, false);

                  // Either disconnect switch drops autoflight for this read, latches AFDISC and
                  // clears AF.
                  if (GetByte(aircraftSpecificData[TFDi717_AF_Disc, 2]) > 0 || GetByte(aircraftSpecificData[TFDi717_AF_Disc_FO, 2]) > 0)
                  {
                     apMaster = false;
                     afPressed = false;

                     _buttons.Toggle("AFDISC", true, "AF");
                     if (autoFlight)
                     {
                        SendLogMessage("B717 Auto Flight OFF", LogSeverity.Info, null, false);
                        _buttons.Clear("AFWARN");
                     }
                  }

                  // Either autothrottle disconnect switch drives the ATDISC key, with AT as the
                  // key it clears.
                  if (_buttons.Toggle("ATDISC", GetByte(aircraftSpecificData[TFDi717_AT_Disc, 2]) > 0 || GetByte(aircraftSpecificData[TFDi717_AT_Disc_FO, 2]) > 0, "AT"))
                  {
                     if (apMaster || _buttons.IsSet("AT"))
                        SendLogMessage("B717 Auto Throttle OFF", LogSeverity.Info, null, false);
                  }

                  // A press while autoflight is not latched arms the takeoff clamp on the ground
                  // (AT and AFWARN). In the air it engages autoflight and latches FMS_SPEED unless
                  // SPD is already set.
                  if (afPressed && !autoFlight)
                  {
                     // Prevent clobbering AP state if sitting on a runway
                     if (pd.OnGround)
                     {
                        if (_buttons.Toggle("AT", true, "AFDISC", "ATDISC", "AF"))
                        {
                           _buttons.Toggle("AFWARN", true);
                           SendLogMessage("B717 Takeoff Clamp ON", LogSeverity.Info, null, false);
                        }
                     }
                     else
                     {
                        apMaster = true;
                        _buttons.Toggle("AF", true, "AFDISC", "ATDISC", "AFWARN");
                        if (!_buttons.IsSet("SPD"))
                           _buttons.Toggle("FMS_SPEED", true);
                        SendLogMessage("B717 Auto Flight ON", LogSeverity.Info, null, false);
                     }
                  }
                  else if (afPressed && _buttons.IsSet("ATDISC"))
                  {
                     SendLogMessage("B717 Auto Throttle ON", LogSeverity.Info, null, false);
                     _buttons.Clear("ATDISC");
                  }

                  // AFWARN is latched once per disengage without a disconnect switch, so the
                  // warning is not logged on every read.
                  if (!apMaster && !_buttons.IsSet("AFDISC") && !_buttons.IsSet("AFWARN"))
                  {
                     _buttons.Toggle("AFWARN", true);
                     if (!pd.OnGround)
                        SendLogMessage("Auto Flight OFF, no AFDISC", LogSeverity.Warning, null, false);
                  }

                  atOff = _buttons.IsSet("ATDISC");

                  // Knob values above 25 count as active for ALT, SPD and HDG; the others count
                  // any non-zero value. Each key clears the keys listed after it.
                  _buttons.Toggle("ALT", (GetByte(aircraftSpecificData[TFDi717_Alt, 2]) > 25), "PROF");
                  _buttons.Toggle("PROF", (GetByte(aircraftSpecificData[TFDi717_Profile, 2]) > 0), "ALT");
                  _buttons.Toggle("SPD", (GetByte(aircraftSpecificData[TFDi717_SPD, 2]) > 25), "FMS_SPEED");
                  _buttons.Toggle("FMS_SPEED", (GetByte(aircraftSpecificData[TFDi717_FMS_Speed, 2]) > 0), "SPD");
                  _buttons.Toggle("NAV", (GetByte(aircraftSpecificData[TFDi717_NAV, 2]) > 0), "HDG", "APPR");
                  _buttons.Toggle("IAS_MACH", (GetByte(aircraftSpecificData[TFDi717_IASMach, 2]) > 0));
                  // On the ground HDG and APPR are cleared right after being set, so they do not
                  // stay latched there.
                  if (_buttons.Toggle("HDG", (GetByte(aircraftSpecificData[TFDi717_HDG, 2]) > 25), "NAV") && pd.OnGround)
                  {
                     // CANCEL HDG mode on first detent
                     _buttons.Clear("HDG");
                  }
                  if (_buttons.Toggle("APPR", (GetByte(aircraftSpecificData[TFDi717_ApprLand, 2]) > 0), "NAV", "HDG", "PROF") && pd.OnGround)
                  {
                     // CANCEL APPR mode on first detent
                     _buttons.Clear("APPR");
                  }

                  // Takeoff clamp: autothrottle on, over 80% throttle and over 90% N1 counts as
                  // FLCH.
                  pd.AT_FLCH = !atOff && _buttons.IsSet("AT") && pd.AverageThrottle > 80 && pd.AverageN1 > 90;

                  // Mode flags come from the latched keys only when autoflight is engaged and the
                  // aircraft is airborne; otherwise only the takeoff clamp FLCH above is set.
                  if (apMaster && !pd.OnGround)
                  {
                     bool apDesignator = _buttons.IsSet("SPD") || _buttons.IsSet("AT") || _buttons.IsSet("FMS_SPEED");
                     pd.AT_VNAV = !atOff && _buttons.IsSet("PROF") && _buttons.IsSet("FMS_SPEED");
                     pd.AT_FLCH = !atOff && !pd.AT_VNAV && (_buttons.IsSet("PROF") || pd.AltitudeAGL <= 400) && apDesignator; // Always FLCH below 400'
                     pd.AT_IAS = !atOff && !pd.AT_VNAV && !pd.AT_FLCH && !_buttons.IsSet("IAS_MACH") && apDesignator;
                     pd.AT_MCH = !atOff && !pd.AT_VNAV && !pd.AT_FLCH && _buttons.IsSet("IAS_MACH") && apDesignator;
                     pd.AP_ALT = _buttons.IsSet("ALT");
                     pd.AP_LNAV = _buttons.IsSet("NAV") && pd.AltitudeAGL > 400; // Inhibited low altitude LNAV capture
                     pd.AP_APR = _buttons.IsSet("APPR");
                     pd.AP_HDG = _buttons.IsSet("HDG");
                  }
                  break;

               // Same logic as the AircraftSDK.TFDi717 case, except that the disconnect switches
               // also clear AT, engaging autoflight clears AT instead of AFWARN, and every knob
               // threshold is 0.
               case AircraftSDK.PMDG_MD11:
                  _rawTCASMode = GetByte(aircraftSpecificData[PMDGMD11_XPDR, 2]);
                  pd.TXState = (TransponderState)_rawTCASMode;

                  autoFlight = _buttons.IsSet("AF");
                  apMaster = autoFlight;
                  afPressed = GetByte(aircraftSpecificData[PMDGMD11_AutoFlight, 2]) > 0;

                  if (GetByte(aircraftSpecificData[PMDGMD11_AF_Disc, 2]) > 0 || GetByte(aircraftSpecificData[PMDGMD11_AF_Disc_FO, 2]) > 0)
                  {
                     // Manually Disengaged
                     apMaster = false;
                     afPressed = false;

                     _buttons.Toggle("AFDISC", true, "AF", "AT");
                     if (autoFlight)
                     {
                        SendLogMessage("MD-11 Auto Flight OFF", LogSeverity.Info, null, false);
                        _buttons.Clear("AFWARN");
                     }
                  }

                  if (_buttons.Toggle("ATDISC", GetByte(aircraftSpecificData[PMDGMD11_AT_Disc, 2]) > 0 || GetByte(aircraftSpecificData[PMDGMD11_AT_Disc_FO, 2]) > 0, "AT"))
                  {
                     if (apMaster || _buttons.IsSet("AT"))
                        SendLogMessage("MD-11 Auto Throttle OFF", LogSeverity.Info, null, false);
                  }

                  if (afPressed && !autoFlight)
                  {
                     // Prevent clobbering AP state if sitting on a runway
                     if (pd.OnGround)
                     {
                        if (_buttons.Toggle("AT", true, "AFDISC", "ATDISC", "AF"))
                        {
                           _buttons.Toggle("AFWARN", true);
                           SendLogMessage("MD-11 Takeoff Clamp ON", LogSeverity.Info, null, false);
                        }
                     }
                     else
                     {
                        apMaster = true;
                        _buttons.Toggle("AF", true, "AFDISC", "ATDISC", "AT");
                        if (!_buttons.IsSet("SPD"))
                           _buttons.Toggle("FMS_SPEED", true);
                        SendLogMessage("MD-11 Auto Flight ON", LogSeverity.Info, null, false);
                     }
                  }
                  else if (afPressed && _buttons.IsSet("ATDISC"))
                  {
                     SendLogMessage("MD-11 Auto Throttle ON", LogSeverity.Info, null, false);
                     _buttons.Clear("ATDISC");
                  }

                  if (!apMaster && !_buttons.IsSet("AFDISC") && !_buttons.IsSet("AFWARN"))
                  {
                     _buttons.Toggle("AFWARN", true);
                     if (!pd.OnGround)
                        SendLogMessage("Auto Flight OFF, no AFDISC", LogSeverity.Warning, null, false);
                  }

                  atOff = _buttons.IsSet("ATDISC");

                  _buttons.Toggle("ALT", (GetByte(aircraftSpecificData[PMDGMD11_ALT, 2]) > 0), "PROF");
                  _buttons.Toggle("PROF", (GetByte(aircraftSpecificData[PMDGMD11_Profile, 2]) > 0), "ALT");
                  _buttons.Toggle("SPD", (GetByte(aircraftSpecificData[PMDGMD11_Speed, 2]) > 0), "FMS_SPEED");
                  _buttons.Toggle("FMS_SPEED", (GetByte(aircraftSpecificData[PMDGMD11_FMS_Speed, 2]) > 0), "SPD");
                  _buttons.Toggle("NAV", (GetByte(aircraftSpecificData[PMDGMD11_NAV, 2]) > 0), "HDG", "APPR");
                  _buttons.Toggle("IAS_MACH", (GetByte(aircraftSpecificData[PMDGMD11_IASMach, 2]) > 0));
                  if (_buttons.Toggle("HDG", (GetByte(aircraftSpecificData[PMDGMD11_HDG, 2]) > 0), "NAV") && pd.OnGround)
                  {
                     // CANCEL HDG mode on first detent
                     _buttons.Clear("HDG");
                  }
                  if (_buttons.Toggle("APPR", (GetByte(aircraftSpecificData[PMDGMD11_ApprLand, 2]) > 0), "NAV", "HDG", "PROF") && pd.OnGround)
                  {
                     // CANCEL APPR mode on first detent
                     _buttons.Clear("APPR");
                  }

                  pd.AT_FLCH = !atOff && _buttons.IsSet("AT") && pd.AverageThrottle > 80 && pd.AverageN1 > 90;

                  if (apMaster && !pd.OnGround)
                  {
                     bool apDesignator = _buttons.IsSet("SPD") || _buttons.IsSet("AT") || _buttons.IsSet("FMS_SPEED");
                     pd.AT_VNAV = !atOff && _buttons.IsSet("PROF") && _buttons.IsSet("FMS_SPEED");
                     pd.AT_FLCH = !atOff && !pd.AT_VNAV && (_buttons.IsSet("PROF") || pd.AltitudeAGL <= 400) && apDesignator; // Always FLCH below 400'
                     pd.AT_IAS = !atOff && !pd.AT_VNAV && !pd.AT_FLCH && !_buttons.IsSet("IAS_MACH") && apDesignator;
                     pd.AT_MCH = !atOff && !pd.AT_VNAV && !pd.AT_FLCH && _buttons.IsSet("IAS_MACH") && apDesignator;
                     pd.AP_ALT = _buttons.IsSet("ALT");
                     pd.AP_LNAV = _buttons.IsSet("NAV") && pd.AltitudeAGL > 400; // Inhibited low altitude LNAV capture
                     pd.AP_APR = _buttons.IsSet("APPR");
                     pd.AP_HDG = _buttons.IsSet("HDG");
                  }
                  break;

               case AircraftSDK.IFly744:
                  IFlyData ifd;
                  // A failed read closes the link, so the next read falls back to AircraftSDK.None
                  // decoding.
                  IFlyResult ifr = _iF744.ReadData(out ifd);
                  if (ifr != IFlyResult.OK)
                  {
                     SendLogMessage(String.Format("Error reading iFly 747 SDK - {0}", IFly.GetError(ifr)), LogSeverity.Error, null, false);
                     _iF744.Close();
                  }
                  else
                  {
                     _rawTCASMode = (byte)ifd.Transponder_Mode_Selector_Status;
                     pd.Flaps = b7x7Flaps[ifd.FLAP_Status];
                     pd.Spoilers = ifd.Spoiler_Lever_Status > 50;
                     // Autopilot modes 1, 3, 5 and 6 count as engaged.
                     apMaster = ifd.Autopilot_Mode == 1 || ifd.Autopilot_Mode == 3 || ifd.Autopilot_Mode == 5 || ifd.Autopilot_Mode == 6;
                     autoThrottle = ifd.Autothrottle_Mode > 0;
                     pd.AP_LNAV = apMaster && ifd.Autopilot_BankMode == 3;
                     pd.AP_APR = apMaster && (ifd.Autopilot_PitchMode == 7 || ifd.Autopilot_PitchMode == 8);
                     pd.AP_NAV = apMaster && !pd.AP_APR && (ifd.Autopilot_BankMode == 2 || ifd.Autopilot_BankMode == 5);
                     pd.AP_HDG = apMaster && !pd.AP_APR && (ifd.Autopilot_BankMode == 1 || ifd.Autopilot_BankMode == 6 || ifd.HDG_SEL_Switch_Status == 1);
                     // Pitch modes 4, 5 and 9 count as VNAV, and mode 6 as FLCH.
                     pd.AT_VNAV = ifd.Autopilot_PitchMode == 9 || ifd.Autopilot_PitchMode == 4 || ifd.Autopilot_PitchMode == 5;
                     pd.AT_FLCH = ifd.Autopilot_PitchMode == 6;
                     pd.AP_ManagedVspeed = !autoThrottle && (pd.AT_VNAV || pd.AT_FLCH);
                     pd.AP_ALT = apMaster && !pd.AP_APR && !pd.AT_VNAV && !pd.AT_FLCH && (ifd.Autopilot_PitchMode == 3 || ifd.Autopilot_PitchMode == 2);
                     if (autoThrottle && !(pd.AT_VNAV || pd.AT_FLCH))
                     {
                        pd.AT_IAS = ifd.IAS_MACH;
                        pd.AT_MCH = !ifd.IAS_MACH;
                     }

                     // iFly selector values 2 and 3 mean Mode C, and 4 and 5 map down by one.
                     // Everything else is standby.
                     if (_rawTCASMode == 2 || _rawTCASMode == 3)
                        pd.TXState = TransponderState.ModeC;
                     else if (_rawTCASMode == 4 || _rawTCASMode == 5)
                        pd.TXState = (TransponderState)(byte)(_rawTCASMode - 1);
                     else
                        pd.TXState = TransponderState.Standby;
                  }
                  break;

               default:
                  // Default decoding uses the sim's own autopilot words. NAV1 hold with the GPS
                  // flag counts as GPS, and without it as NAV.
                  bool apMD = (GetInt(positionData[apMode, 2]) != 0);
                  int gps = GetInt(positionData[GPSmode, 2]);
                  int nav = GetInt(positionData[NAVmode, 2]);
                  pd.AP_GPS = apMD && nav == 1 && gps == 1;
                  pd.AP_NAV = apMD && nav == 1 && gps == 0;
                  pd.AP_HDG = apMD && GetInt(positionData[HDGmode, 2]) == 1;
                  pd.AP_APR = apMD && GetInt(positionData[APRmode, 2]) == 1;
                  pd.AP_ALT = apMD && GetInt(positionData[ALTmode, 2]) == 1;
                  pd.AT_IAS = GetInt(positionData[IASmode, 2]) == 1;
                  pd.AT_MCH = GetInt(positionData[MCHmode, 2]) == 1;

                  // AircraftSDK.B757 refines the default flags with its LVARs: LNAV replaces HDG,
                  // VNAV replaces the speed modes, and with the VS display hidden a speed mode
                  // becomes FLCH.
                  if (sdk == AircraftSDK.B757)
                  {
                     bool vsShown = GetBoolean(aircraftSpecificData[QW757_VSDisplay, 2]);
                     bool vnavOn = GetBoolean(aircraftSpecificData[QW757_VNAV, 2]);

                     _rawTCASMode = GetByte(aircraftSpecificData[QW757_XPDR, 2]);
                     _nav1Heading = GetShort(aircraftSpecificData[QW757_NAV1, 2]);
                     // Any non-zero mode knob is reported as TARA.
                     pd.TXState = (_rawTCASMode > 0) ? TransponderState.TARA : TransponderState.Standby;

                     pd.AP_LNAV = pd.AP_HDG && (GetByte(aircraftSpecificData[QW757_LNAV, 2]) > 0);
                     if (pd.AP_LNAV)
                        pd.AP_HDG = false;

                     pd.AT_VNAV = vnavOn && (pd.AT_IAS || pd.AT_MCH);
                     if (pd.AT_VNAV)
                     {
                        pd.AP_ALT = false;
                        pd.AT_IAS = false;
                        pd.AT_MCH = false;
                     }
                     else if (!vsShown)
                     {
                        pd.AP_ALT = false;

                        if (pd.AT_IAS || pd.AT_MCH)
                        {
                           pd.AT_FLCH = true;
                           pd.AT_IAS = false;
                           pd.AT_MCH = false;
                        }
                        else if (apMD)
                        {
                           pd.AP_ManagedVspeed = true;
                           pd.AT_VNAV = vnavOn;
                           pd.AT_FLCH = !vnavOn;
                        }
                     }
                  }
                  break;
            }

            // Cached here as well as by CurrentPosition.
            _lastPos = pd;
            return pd;
         }
         catch (Exception e)
         {
            // Any exception, including an out-of-range flap index, is logged and gives a null
            // result.
            SendLogMessage("Error processing data", LogSeverity.Error, e, false);

            // Catch errant reads
            forceReload = false;
         }
         finally
         {
            sw.Stop();
         }

         return null;
      }
      #endregion

      #region Sim Optimization
      public void CheckSimRate(int minRate, int maxRate)
      {
         // Does nothing before the first position has been read.
         if (_lastPos == null)
            return;

         // Nothing is written while the rate is in range, unless the aircraft is slewing in the
         // air (not on the ground and not paused).
         if (_lastPos.SimRate <= maxRate && _lastPos.SimRate >= minRate && (_lastPos.OnGround || _lastPos.Paused || !_lastPos.Slewing))
            return;

         lock (_uipc)
         {
            int result = 0;
            int trash = 0;
            bool dirty = false;
            short desired;

            if (_lastPos.SimRate > maxRate)
            {
               SendLogMessage(String.Format("Reset sim rate from {0}x to {1}x", _lastPos.SimRate, maxRate), LogSeverity.Error, null, false);
               // The rate is written × 256, the same scale that GetPositionData reads.
               desired = (short)(maxRate << 8);
               _uipc.FSUIPC_Write(0x0C1A, desired, ref trash, ref result);
               dirty = true;
            }
            else if (_lastPos.SimRate < minRate)
            {
               SendLogMessage(String.Format("Reset sim rate from {0}x to {1}x", _lastPos.SimRate, minRate), LogSeverity.Error, null, false);
               desired = (short)(minRate << 8);
               _uipc.FSUIPC_Write(0x0C1A, desired, ref trash, ref result);
               dirty = true;
            }

            // Slew is switched off only while airborne, by writing 0 to the same word
            // GetPositionData reads as isSlew.
            if (_lastPos.Slewing && !_lastPos.OnGround)
            {
               desired = 0;
               SendLogMessage("Disabling slew mode while airborne", LogSeverity.Error, null, false);
               _uipc.FSUIPC_Write(0x5DC, desired, ref trash, ref result);
               dirty = true;
            }

            if (dirty)
            {
               if (!_uipc.FSUIPC_Process(ref result))
               {
                  // Abort
                  SendLogMessage("Unable to reset simulator rate", LogSeverity.Error, null, false);
                  return;
               }
            }
         } // Lock
      }
      #endregion

      #region RadioSetValues()
      private static string parseRadioFreq(string raw)
      {
         // Expects at least two characters; for example, "1850" gives "118.50" and then "118.500".
         StringBuilder sb = new StringBuilder("1");
         sb.Append(raw.Substring(0, 2)).Append('.').Append(raw.Substring(2));
         while (sb.Length < 7)
            sb.Append('0');
         return sb.ToString();
      }

      public void SetUTCTime(DateTime dt)
      {
         lock (_uipc)
         {
            int result = 0, junk = 0;

            // Writes the same day-of-year, year and time offsets that GetPositionData reads, in
            // one batch and without the UTCDelta shift.
            _uipc.FSUIPC_Write(0x023E, (short)dt.DayOfYear, ref junk, ref result);
            _uipc.FSUIPC_Write(0x0240, (short)dt.Year, ref junk, ref result);
            _uipc.FSUIPC_Write(0x023B, (byte)dt.Hour, ref junk, ref result);
            _uipc.FSUIPC_Write(0x023C, (byte)dt.Minute, ref junk, ref result);
            _uipc.FSUIPC_Write(0x023A, (byte)dt.Second, ref junk, ref result);

            if (!_uipc.FSUIPC_Process(ref result))
            {
               SendLogMessage(String.Format("Cannot update {0} date/time!", SimulatorName), LogSeverity.Error, null, false);
            }
         } // Lock
      }

      // Lock must be handled at a higher scope
      private short ConvertNAVCOM(string freq, bool showMessage)
      {
         if (String.IsNullOrEmpty(freq))
            return -1;

         try
         {
            string[] ft = freq.Split('.');
            // Text without a '.' fails at ft[1] below and returns −1 through the catch.
            short MHz = (short)(Int16.Parse(ft[0]) - 100);

            // One decimal digit is padded, so "110.5" gives 50, and extra digits are cut, so
            // "118.025" gives 02; two BCD digits always remain.
            if (ft[1].Length == 1)
               ft[1] += "0";
            else if (ft[1].Length > 2)
               ft[1] = ft[1].Substring(0, 2);

            short kHz = (Int16.Parse(ft[1]));

            // For example, "123.45" gives MHz 23 and kHz 45, then 0x45 + 0x300 + 0x2000 = 0x2345.
            return (short)((short)((short)(kHz / 10 * 16 + kHz % 10) + (short)(MHz % 10 * 256)) + (short)(MHz / 10 * 4096));
         }
         catch (Exception ex)
         {
            if (showMessage)
               SendLogMessage(String.Format("Error processing frequency {0}", freq), LogSeverity.Error, ex, false);
            return -1;
         }
      }

      // Lock must be handled at a higher scope
      private int ConvertADF(string freq)
      {
         if (String.IsNullOrEmpty(freq))
            return -1;

         try
         {
            // For example, "344.5" gives hz 344, lo 5 and hi 0x344, and "1234" gives lo 0x100 and
            // hi 0x234, which GetPositionData decodes back to "1234".
            short hz = (short)double.Parse(freq);
            short lo = (short)(((double.Parse(freq) - hz) * 10 + (hz / 1000) * 256));
            short hi = (short)((hz % 1000 / 100) * 256 + (hz % 10));
            // Fractional support
            hi += (short)((hz % 100 / 10) * 16);
            return (lo << 16) + hi;
         }
         catch (Exception ex)
         {
            SendLogMessage(String.Format("Error processing frequency {0}", freq), LogSeverity.Error, ex, false);
            return -1;
         }
      }

      // Lock must be handled at a higher scope
      private short ConvertXPDR(string code)
      {
         // Parses the digits as hex so they become BCD. For example, "1200" gives 0x1200. Returns
         // −1 on empty input or a parse error.
         try
         {
            return String.IsNullOrEmpty(code) ? (short)-1 : Int16.Parse(code, NumberStyles.HexNumber);
         }
         catch (Exception ex)
         {
            SendLogMessage(String.Format("Error processing code {0}", code), LogSeverity.Error, ex, false);
            return -1;
         }
      }

      /// <summary>
      /// Sets the NAV1 frequency and, when hdg is 0 or more, the course, through _lds when linked
      /// or through FSUIPC otherwise.
      /// </summary>
      public void SetNAV1(string szFreq, short hdg = -1)
      {
         // Validated first, so a bad string stops before any SDK or FSUIPC call.
         short value = ConvertNAVCOM(szFreq, true);
         if (value == -1) return;

         if (_lds.Connected)
         {
            // For example, "110.50" gives 11050.
            int freq = (int)(Single.Parse(szFreq) * 100f);
            lock (_lds)
            {
               _lds.SendCommand(LDSControl.LVLD_NAV1_AUTO_MAN, 0);
               _lds.SendCommand(LDSControl.LVLD_NAV1_FREQ, freq);
               if (hdg > -1)
                  _lds.SendCommand(LDSControl.LVLD_NAV1_CRS, hdg);
            }
            SendLogMessage(String.Format("NAV1 radio set to {0}", szFreq), LogSeverity.Info, null, false);
            return;
         }

         lock (_uipc)
         {
            int result = 0, junk = 0;
            if (hdg >= 0)
            {
               // The course is set per SDK. The frequency write below joins the same batch, except
               // for AircraftSDK.B757, whose steps are processed one at a time.
               switch (_aircraftInfo.SDK)
               {
                  case AircraftSDK.PMDG737NGX:
                  case AircraftSDK.PMDG777:
                  case AircraftSDK.PMDG744v2:
                     _uipc.FSUIPC_Write(new FSControl(ControlID.PMDG_CRS_L_SET, hdg), ref junk, ref result);
                     break;
                  case AircraftSDK.B757:
                     // The course change is wrapped to −180…180 and applied as tens steps (value
                     // 2) and then units steps (value 1). Each step is processed on its own, with
                     // a short pause.
                     int delta = hdg - _nav1Heading;
                     // For example, course 350 to 20 gives delta 30, three tens steps up; 17 to 5
                     // gives −12, one tens step and two units steps down.
                     if (delta > 180)
                        delta -= 360;
                     else if (delta < -180)
                        delta += 360;
                     LVAR hdgIncr = (delta < 0) ? qw757_crs1_dec : qw757_crs1_inc;
                     SendLogMessage(String.Format("NAV1 was {0}, requesting {1}, delta {2} degrees", _nav1Heading, hdg, delta), LogSeverity.Verbose, null, false);
                     SendLogMessage(String.Format("Adjusting NAV1 heading by {0} degrees", delta), LogSeverity.Verbose, null, false);
                     // The name is encoded from Name, up to 39 characters plus a NUL, not from
                     // EncodedName.
                     byte[] enc = ConvertString(hdgIncr.Name, 39);
                     for (int i = 0; i < Math.Abs(delta / 10); i++)
                     {
                        _uipc.FSUIPC_Write(hdgIncr.Offset, (byte)2, ref junk, ref result);
                        _uipc.FSUIPC_Write(0xD7C, hdgIncr.EncodedOffsetSize, ref junk, ref result);
                        _uipc.FSUIPC_Write(0xD80, enc.Length, enc, ref junk, ref result);
                        // The pause after each step alternates between 50 and 75 ms and is skipped
                        // when processing fails.
                        if (_uipc.FSUIPC_Process(ref result))
                            Thread.Sleep((i & 1) == 0 ? 50 : 75);
                     }
                     for (int i = 0; i < Math.Abs(delta % 10); i++)
                     {
                        _uipc.FSUIPC_Write(hdgIncr.Offset, (byte)1, ref junk, ref result);
                        _uipc.FSUIPC_Write(0xD7C, hdgIncr.EncodedOffsetSize, ref junk, ref result);
                        _uipc.FSUIPC_Write(0xD80, enc.Length, enc, ref junk, ref result);
                        if (_uipc.FSUIPC_Process(ref result))
                            Thread.Sleep((i & 1) == 0 ? 50 : 75);
                     }
                     break;
                  default:
                     _uipc.FSUIPC_Write(0x0C4E, hdg, ref junk, ref result);
                     break;
               }
            }

            // Common NAV Frequency Tuning
            _uipc.FSUIPC_Write(0x0350, value, ref junk, ref result);
            // The radio reset byte is written after the frequency in the same batch.
            _uipc.FSUIPC_Write(0x0388, navRadioReset, ref junk, ref result);

            if (!_uipc.FSUIPC_Process(ref result))
            {
               SendLogMessage(String.Format("Error {0} setting NAV1", result), LogSeverity.Error, null, false);
               return;
            }

            SendLogMessage(String.Format("NAV1 radio set to {0}", szFreq), LogSeverity.Info, null, false);
         }
      }

      public void SetNAV2(string szFreq, short hdg = -1)
      {
         short value = ConvertNAVCOM(szFreq, true);
         // Unlike SetNAV1, this also returns when the bridge is not connected.
         if (value == -1 || !_isConnected) return;

         if (_lds.Connected)
         {
            int freq = (int)(Single.Parse(szFreq) * 100f);
            lock (_lds)
            {
               _lds.SendCommand(LDSControl.LVLD_NAV2_AUTO_MAN, 1);
               _lds.SendCommand(LDSControl.LVLD_NAV2_FREQ, freq);
               if (hdg > -1)
                  _lds.SendCommand(LDSControl.LVLD_NAV2_CRS, hdg);
            }
            SendLogMessage(String.Format("NAV2 radio set to {0}", szFreq), LogSeverity.Info, null, false);
            return;
         }

         lock (_uipc)
         {
            int result = 0, junk = 0;
            if (hdg >= 0)
            {
               switch (_aircraftInfo.SDK)
               {
                  case AircraftSDK.PMDG737NGX:
                  case AircraftSDK.PMDG777:
                  case AircraftSDK.PMDG744v2:
                     _uipc.FSUIPC_Write(new FSControl(ControlID.PMDG_CRS_R_SET, hdg), ref junk, ref result);
                     break;
                  case AircraftSDK.B757:
                     // AircraftSDK.B757 sets the NAV2 course with a single VOR2_SET control
                     // instead of LVAR steps.
                     _uipc.FSUIPC_Write(new FSControl(ControlID.VOR2_SET, hdg), ref junk, ref result);
                     break;
                  default:
                     _uipc.FSUIPC_Write(0x0C5E, hdg, ref junk, ref result);
                     break;
               }
            }

            // Common NAV Frequency Tuning
            _uipc.FSUIPC_Write(0x0352, value, ref junk, ref result);
            _uipc.FSUIPC_Write(0x0388, navRadioReset, ref junk, ref result);

            if (!_uipc.FSUIPC_Process(ref result))
            {
               SendLogMessage(String.Format("Error {0} setting NAV2", result), LogSeverity.Error, null, false);
               return;
            }

            SendLogMessage(String.Format("NAV2 radio set to {0}", szFreq), LogSeverity.Info, null, false);
         }
      }

      public void SetNAV1(double freq, short hdg)
      {
         // Invariant "0.00" formatting gives, for example, "110.50", which ConvertNAVCOM then
         // splits at the dot.
         SetNAV1(freq.ToString("0.00", CultureInfo.InvariantCulture), hdg);
      }

      public void SetNAV2(double freq, short hdg)
      {
         SetNAV2(freq.ToString("0.00", CultureInfo.InvariantCulture), hdg);
      }

      public void SetCOM1(string szFreq)
      {
         short value = ConvertNAVCOM(szFreq, true);
         if (value == -1 || !_isConnected) return;

         lock (_uipc)
         {
            int result = 0, junk = 0;

            // The COM1 frequency goes to 0x034E and is followed by the COM reset byte in the same
            // batch.
            _uipc.FSUIPC_Write(0x034E, value, ref junk, ref result);
            _uipc.FSUIPC_Write(0x038A, comRadioReset, ref junk, ref result);

            if (!_uipc.FSUIPC_Process(ref result))
            {
               SendLogMessage(String.Format("Error {0} setting COM1", result), LogSeverity.Error, null, false);
               return;
            }

            SendLogMessage(String.Format("COM1 radio set to {0}", szFreq), LogSeverity.Info, null, false);
         }
      }

      public void SetCOM2(string szFreq)
      {
         short value = ConvertNAVCOM(szFreq, true);
         if (value == -1 || !_isConnected) return;

         lock (_uipc)
         {
            int result = 0, junk = 0;

            // COM2 uses 0x3118 and shares the COM reset byte with COM1.
            _uipc.FSUIPC_Write(0x3118, value, ref junk, ref result);
            _uipc.FSUIPC_Write(0x038A, comRadioReset, ref junk, ref result);

            if (!_uipc.FSUIPC_Process(ref result))
            {
               SendLogMessage(String.Format("Error {0} setting COM2", result), LogSeverity.Error, null, false);
               return;
            }
            SendLogMessage(String.Format("COM2 radio set to {0}", szFreq), LogSeverity.Info, null, false);
         }
      }

      public void SetXPDR(string code)
      {
         var realCode = new StringBuilder();
         // For example, "12-00" keeps "1200", while "1289" keeps "12" and fails the length check.
         for (short i = 0; i < code.Length; i++)
         {
            // Only octal digits are kept, so other characters are silently dropped before the
            // length check.
            if ("01234567".IndexOf(code[i]) > -1)
               realCode.Append(code[i]);
         }

         // Code 7500 is always refused.
         if ("7500".Equals(realCode.ToString()))
         {
            SendLogMessage("Cannot set transponder to 7500", LogSeverity.Error, null, false);
            return;
         }

         if (realCode.Length != 4)
         {
            SendLogMessage(String.Format("Invalid transponder code - {0}", realCode), LogSeverity.Error, null, false);
            return;
         }

         // Parsing the octal digits as hex gives BCD, so "1200" becomes 0x1200.
         short value = ConvertXPDR(realCode.ToString());
         if (value == -1 || !_isConnected) return;

         lock (_uipc)
         {
            int result = 0, junk = 0;

            _uipc.FSUIPC_Write(0x0354, value, ref junk, ref result);

            if (!_uipc.FSUIPC_Process(ref result))
            {
               SendLogMessage(String.Format("Error {0} setting Transponder", result), LogSeverity.Error, null, false);
               return;
            }

            SendLogMessage(String.Format("Set transponder code to {0}", realCode), LogSeverity.Info, null, false);
         }
      }

      public void SetADF1(string szFreq)
      {
         int value = ConvertADF(szFreq);
         if (value == -1 || !_isConnected) return;

         lock (_uipc)
         {
            int result = 0, junk = 0;

            // The low 16 bits (main BCD word) go to 0x034C, the high 16 bits (extended word) to
            // 0x0356, and then the ADF reset byte follows.
            _uipc.FSUIPC_Write(0x034C, (short)(value & 0xFFFF), ref junk, ref result);
            _uipc.FSUIPC_Write(0x0356, (short)(value >> 16), ref junk, ref result);
            _uipc.FSUIPC_Write(0x0389, navRadioReset, ref junk, ref result);

            if (!_uipc.FSUIPC_Process(ref result))
            {
               SendLogMessage(String.Format("Error {0} setting ADF1", result), LogSeverity.Error, null, false);
               return;
            }

            SendLogMessage(String.Format("ADF1 radio set to {0}", szFreq), LogSeverity.Info, null, false);
         }
      }
      #endregion

      #region SaveFlight and RestoreFlight
      /// <summary>
      /// Command word for 0x3F00. The name at 0x3F04 must be written first in the same batch.
      /// </summary>
      private const short FLIGHT_LOAD = 0;
      private const short FLIGHT_SAVE = 1;

      public bool RestoreFlight()
      {
         // This NUL-terminated name matches the one SaveFlight writes, and it goes to 0x3F04
         // before the command word.
         byte[] name = ConvertString("fenviRex Flight", Int32.MaxValue);

         lock (_uipc)
         {
            int result = 0, junk = 0;

            _uipc.FSUIPC_Write(0x3F04, name.Length, name, ref junk, ref result);
            _uipc.FSUIPC_Write(0x3F00, FLIGHT_LOAD, ref junk, ref result);

            // Returns false without logging; unlike SaveFlight, there is no connection check
            // first.
            if (!_uipc.FSUIPC_Process(ref result))
               return false;
         }

         SendLogMessage("Restored flight via FSUIPC", LogSeverity.Verbose, null, false);
         return true;
      }

      public void SaveFlight()
      {
         if (!Running || !_isConnected)
            return;

         lock (_uipc)
         {
            int result = 0, junk = 0;

            // Open floating panels first
            if (_aircraftInfo.SDK == AircraftSDK.FSFSCONV767)
            {
               if (!_lastPos.CockpitView)
               {
                  SendLogMessage("Not in cockpit view -- aborting LP panel save", LogSeverity.Verbose, null, false);
                  return;
               }

               int[] panelList = new int[] { 10, 27, 41, 50, 111, 123, 182 };
               FSControl[] visible = new FSControl[panelList.Length];

               for (short i = 0; i < panelList.Length; i++)
               {
                  visible[i] = new FSControl(ControlID.KEY_PANEL_ID_OPEN, panelList[i]);
                  SendLogMessage(String.Format("Opening panel {0}", panelList[i]), LogSeverity.Verbose, null, false);
                  _uipc.FSUIPC_Write(0x3110, 8, visible[i].ToBytes(), ref junk, ref result);
               }

               // A failed panel batch is logged, but the save still runs.
               if (!_uipc.FSUIPC_Process(ref result))
               {
                  SendLogMessage("Error restoring Dana Fielding panel", LogSeverity.Error, null, false);
               }
            }

            // Save Flight
            byte[] name = ConvertString("fenviRex Flight", Int32.MaxValue);
            _uipc.FSUIPC_Write(0x3F04, name.Length, name, ref junk, ref result);
            // The name is queued before the command word, as in RestoreFlight.
            _uipc.FSUIPC_Write(0x3F00, FLIGHT_SAVE, ref junk, ref result);

            if (!_uipc.FSUIPC_Process(ref result))
            {
               SendLogMessage("Error saving flight", LogSeverity.Error, null, false);
            }
            else
            {
               SendLogMessage("Saved flight via FSUIPC", LogSeverity.Verbose, null, false);
            }

            // Close floating panels after save
            if (_aircraftInfo.SDK == AircraftSDK.FSFSCONV767)
            {
               // The close list leaves panel 27 open.
               int[] panelList = new int[] { 10, 41, 50, 111, 123, 182 };
               FSControl[] visible = new FSControl[panelList.Length];
               for (short i = 0; i < panelList.Length; i++)
               {
                  visible[i] = new FSControl(ControlID.KEY_PANEL_ID_CLOSE, panelList[i]);
                  byte[] cmd = visible[i].ToBytes();
                  SendLogMessage("Hiding panel " + panelList[i], LogSeverity.Verbose, null, false);
                  _uipc.FSUIPC_Write(0x3110, 8, cmd, ref junk, ref result);
               }

               if (!_uipc.FSUIPC_Process(ref result))
               {
                  SendLogMessage("Error closing Dana Fielding panel", LogSeverity.Error, null, false);
               }
            }
         } // Lock
      }
      #endregion
   }
}
