/*
 * Builds outgoing messages and decodes incoming ones for the link with the simulator plugin. An
 * XPMessage collects payload values through its Add overloads and frames them on demand. The frame
 * has a header carrying a magic word, a per-process increasing ID, the type and the payload
 * length, and it ends with a footer word. The static Process methods take a PluginMessageReader
 * positioned after the header and read each message kind field by field in wire order, turning raw
 * codes into SimPlatform, AircraftInfo and PositionData objects. ProcessAircraftInfo also labels
 * fuel tanks through XPFuelTank.AssignTanks.
 */
using System;
using System.IO;
using System.Text;

namespace FenviRex.XPlane
{
    /// <summary>Message packager for XPPro Link.</summary>
    internal class XPMessage
    {
        public const UInt16 ZERO = 0x0000;
        public const UInt16 FOOTER = 0xABD1;
        /// <summary>
        /// Opens every framed message, as FOOTER closes it; both go out in host byte order.
        /// </summary>
        public const UInt16 HEADER = 0xBA3E;
        /// <summary>
        /// Totals 12 bytes, which is also where PluginMessageReader starts reading.
        /// </summary>
        public const int HEADER_SIZE = 2 // magic number (word) 
                                     + 4 // request ID (dword)
                                     + 2 // Message type
                                     + 4; // message size (bytes)
        public const int FOOTER_SIZE = 2;

        /// <summary>
        /// Time origin for IDs, fixed when the type is initialized.
        /// </summary>
        private static readonly DateTime _rootDate = DateTime.UtcNow;
        /// <summary>
        /// Last ID handed out; it is shared by all instances and changed only under the lock in the
        /// constructor.
        /// </summary>
        private static uint _reqID = 0;

        public XPMessageType Type { get; private set; }

        /// <summary>Message ID, elapsed milliseconds UTC since startup</summary>
        public UInt32 ID { get; private set; }

        /// <summary>Size of the complete packaged message. HEADER_SIZE + messageSize + FOOTER_SIZE</summary>
        public int Size { get { return PayloadSize + HEADER_SIZE + FOOTER_SIZE; } }

        /// <summary>Size of the message body after HEADER_SIZE+messageSize</summary>
        public Int32 PayloadSize { get { return (int)_payload.Length; } }

        /// <summary>
        /// Indexed by the SDK code in the aircraft info message, so the entry order is part of the
        /// wire format; codes outside the array map to DefaultAircraft.
        /// </summary>
        private static readonly AircraftSDK[] _xpSDK = new AircraftSDK[]
        {
            AircraftSDK.DefaultAircraft,
            AircraftSDK._737_200,
            AircraftSDK._737_300_500,
            AircraftSDK._737,
            AircraftSDK._A318_319_321,
            AircraftSDK._A300,
            AircraftSDK._MD11,
            AircraftSDK._MD80,
            AircraftSDK._EMBRAER_145,
            AircraftSDK._777
        };

        /// <summary>
        /// Accumulates Add calls in call order; its length is PayloadSize.
        /// </summary>
        private readonly MemoryStream _payload = new MemoryStream();

        public XPMessage(XPMessageType type)
        {
            Type = type;
            DateTime now = DateTime.UtcNow;
            lock (typeof(XPMessage))
            {
                // Milliseconds since the time origin, truncated to 32 bits.
                UInt32 t = (UInt32)(now - _rootDate).TotalMilliseconds;
                // Taking the larger of the previous ID plus one and the elapsed time keeps IDs
                // strictly increasing, even for messages created in the same millisecond: elapsed
                // 500 with a last ID of 500 gives 501.
                _reqID = Math.Max(_reqID + 1, t);
                ID = _reqID;
            }
        }

        public void Add(bool b) { _payload.WriteByte((byte)(b ? 1 : 0)); }
        /// <summary>
        /// Numbers are written with BitConverter in host byte order at their natural widths.
        /// </summary>
        public void Add(UInt16 i) { _payload.Write(BitConverter.GetBytes(i), 0, 2); }
        public void Add(UInt32 i) { _payload.Write(BitConverter.GetBytes(i), 0, 4); }
        public void Add(Single f) { _payload.Write(BitConverter.GetBytes(f), 0, 4); }
        public void Add(Double d) { _payload.Write(BitConverter.GetBytes(d), 0, 8); }

        public void Add(string s)
        {
            // Written as UTF-8 with a trailing NUL and no length prefix, unlike the
            // length-prefixed strings PluginMessageReader expects in incoming messages.
            byte[] bytes = Encoding.UTF8.GetBytes(s);
            _payload.Write(bytes, 0, bytes.Length);
            _payload.WriteByte(0); // NUL string terminator (C-String)
        }

        public byte[] Message
        {
            get
            {
                // Builds a new framed array on every access; the capacity is only an initial size.
                // An empty payload yields 14 bytes, 12 of header plus 2 of footer.
                using (MemoryStream ms = new MemoryStream(PayloadSize + 32))
                {
                    // the header
                    ms.Write(BitConverter.GetBytes(HEADER), 0, 2);
                    // request ID
                    ms.Write(BitConverter.GetBytes(ID), 0, 4);
                    // the message type
                    ms.Write(BitConverter.GetBytes((UInt16)Type), 0, 2);
                    // the payload length
                    ms.Write(BitConverter.GetBytes(PayloadSize), 0, 4);
                    // the payload
                    _payload.WriteTo(ms);
                    // the footer
                    ms.Write(BitConverter.GetBytes(FOOTER), 0, 2);
                    return ms.ToArray();
                }
            }
        }

        /// <summary>
        /// Reads bitness, a platform code and two version strings. Messages that continue past them
        /// also carry two three-part numeric versions, a 32-bit value that is read and discarded,
        /// and the plugin type.
        /// </summary>
        public static SimPlatform ProcessSimInfo(PluginMessageReader msg, out PluginType pluginType)
        {
            short simBitness = msg.ReadShort();
            short xpPlatform = msg.ReadShort();
            string gvaPluginVersion = msg.ReadString();
            string xpProLinkVersion = msg.ReadString();
            // A bitness of 64 sets Is64Bit and any other value clears it; the platform code keeps
            // only its low byte.
            SimPlatform info = new SimPlatform
            {
                Is64Bit = (simBitness == 64),
                Platform = (PlatformType)(byte)xpPlatform,
                BridgeInfo = typeof(XPMessage).Assembly.GetName().Version
            };
            // Shorter messages end after the strings, so their versions come from parsing those
            // strings, which throws unless they are in Version format, and the plugin is taken to
            // be GVA.
            if (!msg.EndOfMessage)
            {
                info.VersionInfo = new Version(msg.ReadUShort(), msg.ReadUShort(), msg.ReadUShort());
                info.PluginInfo = new Version(msg.ReadUShort(), msg.ReadUShort(), msg.ReadUShort());
                msg.ReadUInt();
                pluginType = (PluginType)msg.ReadUShort();
            }
            else
            {
                info.PluginInfo = new Version(xpProLinkVersion);
                info.VersionInfo = new Version(gvaPluginVersion);
                pluginType = PluginType.GVA;
            }
            return info;
        }

        public static AircraftInfo ProcessAircraftInfo(PluginMessageReader msg)
        {
            // Fields are read in wire order: object initializers and constructor arguments
            // evaluate left to right, so reordering them changes what is parsed.
            AircraftInfo info = new AircraftInfo
            {
                BaseAGL = msg.ReadShort()
            };
            short sdkIndex = msg.ReadShort();
            // A code of 4 gives _A318_319_321, while -1 or 10 give DefaultAircraft.
            info.SDK = (sdkIndex >= _xpSDK.Length || sdkIndex < 0) ? AircraftSDK.DefaultAircraft : _xpSDK[sdkIndex];
            info.EngineType = (EngineType)msg.ReadShort();
            info.EngineCount = msg.ReadShort();
            info.ZeroFuelWeight = (Int32)msg.ReadInt();
            info.MaxGrossWeight = (Int32)msg.ReadInt();
            info.ReloadCount = msg.ReadShort();
            info.Capabilities = (SimCapabilities)msg.ReadLong();
            info.AIRPath = msg.ReadString();
            // ToUpper follows the current culture.
            info.Code = msg.ReadString().ToUpper();
            info.TailCode = msg.ReadString().ToUpper();

            // weight station
            UInt16 stationCount = msg.ReadUShort();
            for (int idx = 0; idx < stationCount; idx++)
            {
                // Each station is a name, a type code and two doubles, read in argument order.
                PayloadStation ws = new PayloadStation(msg.ReadString(), (PayloadType)msg.ReadShort(), msg.ReadDouble(), msg.ReadDouble());
                info.AddPayload(ws);
            }

            // Fuel tanks
            UInt16 tankIndexCount = msg.ReadUShort();
            var rawTanks = new System.Collections.Generic.List<XPFuelTank>();
            // Each tank record is an index, the amount and the maximum as doubles, and X, Y and Z
            // as floats, 30 bytes in all.
            for (UInt16 idx = 0; idx < tankIndexCount; idx++)
            {
                XPFuelTank tank = new XPFuelTank
                {
                    Type = Tank.Unknown,
                    Index = msg.ReadUShort(),
                    Amount = msg.ReadDouble(),
                    Maximum = msg.ReadDouble(),
                    X = msg.ReadFloat(),
                    Y = msg.ReadFloat(),
                    Z = msg.ReadFloat()
                };
                rawTanks.Add(tank);
            }
            // Labels are assigned across the whole set before any tank is added, so AddTank
            // receives tanks that already carry their final Type.
            XPFuelTank.AssignTanks(rawTanks);
            foreach (var t in rawTanks)
                info.AddTank(t);

            return info;
        }

        /// <summary>
        /// The payload is a single 32-bit unsigned value.
        /// </summary>
        public static UInt32 ProcessACK(PluginMessageReader msg) { return msg.ReadUInt(); }

        /// <summary>
        /// Splits an integer frequency into whole and fractional parts at radix and pads the
        /// fraction to the digit count of radix-1, so 11005 with radix 100 gives "110.05". Zero or
        /// negative input gives an empty string.
        /// </summary>
        private static string ConvertFREQ(int bcdFreq, int radix = 100)
        {
            if (bcdFreq <= 0)
                return string.Empty;
            StringBuilder sb = new StringBuilder(16);
            sb.Append(bcdFreq / radix).Append('.');
            sb.Append((bcdFreq % radix).ToString().PadLeft((radix - 1).ToString().Length, '0'));
            return (sb.ToString());
        }

        /// <summary>
        /// Reads the position record in wire order; doorStatus must hold at least 10 entries and is
        /// filled in place.
        /// </summary>
        public static PositionData ProcessPositionData(PluginMessageReader msg, AircraftInfo info, ref bool[] doorStatus)
        {
            // The two constructor doubles are read before any initializer field.
            PositionData pos = new PositionData(msg.ReadDouble(), msg.ReadDouble())
            {
                Spoilers = msg.ReadBoolean(),
                EnginesStarted = msg.ReadBoolean(),
                Paused = msg.ReadBoolean(),
                Slewing = msg.ReadBoolean(),
                Touchdown = msg.ReadBoolean(),
                OnGround = msg.ReadBoolean(),
                Afterburner = msg.ReadBoolean(),
                Parked = msg.ReadBoolean(),
                Stall = msg.ReadBoolean(),
                Overspeed = msg.ReadBoolean(),
                Crash = msg.ReadBoolean(),
                Reverse = msg.ReadBoolean(),
                TXState = (TransponderState)msg.ReadByte(),

                Heading = msg.ReadUShort(),
                MagneticHeading = msg.ReadUShort(),

                Ceiling = msg.ReadUShort(),
                CeilingCoverage = msg.ReadUShort(),
                Airspeed = msg.ReadShort(),
                Groundspeed = msg.ReadShort(),
                VerticalSpeed = msg.ReadShort(),
                TouchdownSpeed = msg.ReadShort(),
                WindSpeed = msg.ReadShort(),
                WindHeading = msg.ReadShort(),
                Temperature = msg.ReadShort(),
                SimRate = msg.ReadShort(),
                EngineCount = msg.ReadShort(),

                AltitudeMSL = msg.ReadInt(),
                AltitudeAGL = msg.ReadInt(),
                GearDown = msg.ReadBoolean(),
                Fuel = msg.ReadInt(),
                Weight = msg.ReadInt(),
                TXCode = msg.ReadUInt(),
                Pressure = msg.ReadInt(),
                Flaps = ProcessFlaps(msg.ReadFloat(), (info == null) ? AircraftSDK.DefaultAircraft : info.SDK),
                Visibility = msg.ReadFloat()
            };
            // Replay is derived rather than read: it is set only when the message reports the
            // aircraft both paused and slewing.
            pos.Replay = pos.Paused && pos.Slewing;
            // Simulator time arrives as seconds after XPBridge.START_OF_YEAR.
            pos.SimTime = XPBridge.START_OF_YEAR.AddSeconds(msg.ReadUInt());

            pos.Mach = msg.ReadDouble();
            pos.TouchdownG = msg.ReadDouble();
            pos.Pitch = msg.ReadDouble();
            pos.Bank = msg.ReadDouble();
            pos.GForce = msg.ReadDouble();
            pos.AngleOfAttack = msg.ReadDouble();
            pos.CG = msg.ReadDouble();
            pos.DoubleAltitude = msg.ReadDouble();

            // Six engine slots always follow, whatever the engine count. Each slot holds N1, N2
            // and throttle as doubles plus a fuel flow integer, 28 bytes per slot.
            for (int idx = 0; idx < 6; idx++)
            {
                pos.SetN1(idx, msg.ReadDouble());
                pos.SetN2(idx, msg.ReadDouble());
                pos.SetThrottle(idx, msg.ReadDouble());
                pos.SetFuelFlow(idx, msg.ReadUInt());
            }

            pos.NAV1 = XPMessage.ConvertFREQ(msg.ReadInt());
            pos.NAV2 = XPMessage.ConvertFREQ(msg.ReadInt());
            pos.COM1 = XPMessage.ConvertFREQ(msg.ReadInt());
            pos.COM2 = XPMessage.ConvertFREQ(msg.ReadInt());
            // ADF arrives in whole units; multiplying by 10 with radix 10 adds one decimal, so 350
            // becomes "350.0".
            pos.ADF1 = XPMessage.ConvertFREQ(msg.ReadInt() * 10, 10);

            pos.AP_HDG = msg.ReadBoolean();
            pos.AP_NAV = msg.ReadBoolean();
            pos.AP_GPS = msg.ReadBoolean();
            pos.AP_APR = msg.ReadBoolean();
            pos.AP_ALT = msg.ReadBoolean();
            pos.AP_LNAV = msg.ReadBoolean();

            pos.AT_IAS = msg.ReadBoolean();
            pos.AT_MCH = msg.ReadBoolean();
            pos.AT_VNAV = msg.ReadBoolean();
            pos.AT_FLCH = msg.ReadBoolean();

            pos.FrameRate = msg.ReadUShort();

            // Bit i reports door i for the first 10 doors; 5 (binary 101) marks doors 0 and 2
            // open, and higher bits are ignored.
            int bitDoors = msg.ReadInt();
            for (int i = 0; i < 10; i++)
                doorStatus[i] = ((bitDoors & (1 << i)) != 0);

            return pos;
        }

        /// <summary>
        /// Maps the flap deployment ratio to a detent number for each SDK family. Ratios between
        /// bands, and SDKs without a case such as DefaultAircraft and _737, give 0. For example, a
        /// 737-200 at 0.45 gives 10, but at 0.15 it gives 0.
        /// </summary>
        private static short ProcessFlaps(float flapsRatio, AircraftSDK sdk)
        {
            short flapValue = 0;
            switch (sdk)
            {
                //737-200, 737-300/500 (!! Max Is 40)
                case AircraftSDK._737_200:
                case AircraftSDK._737_300_500:
                    if (flapsRatio > 0.0625 && flapsRatio <= 0.125)
                        flapValue = 1;
                    else if (flapsRatio > 0.1875 && flapsRatio <= 0.25)
                        flapValue = 2;
                    else if (flapsRatio > 0.3125 && flapsRatio <= 0.375)
                        flapValue = 5;
                    else if (flapsRatio > 0.4375 && flapsRatio <= 0.5)
                        flapValue = 10;
                    else if (flapsRatio > 0.5625 && flapsRatio <= 0.625)
                        flapValue = 15;
                    else if (flapsRatio > 0.6875 && flapsRatio <= 0.75)
                        flapValue = 25;
                    else if (flapsRatio > 0.8125 && flapsRatio <= 0.875)
                        flapValue = 30;
                    else if (flapsRatio > 0.9375 && flapsRatio <= 1)
                        flapValue = 40;
                    break;
                //X-Plane Based Airliner (A320/330 etc)
                case AircraftSDK._A318_319_321:
                case AircraftSDK._A300:
                    // These bands are contiguous above 0.2, so 0.6 gives 2, while ratios at or
                    // below 0.2 give 0.
                    if (flapsRatio > 0.2 && flapsRatio <= 0.5)
                        flapValue = 1;
                    else if (flapsRatio > 0.5 && flapsRatio <= 0.7)
                        flapValue = 2;
                    else if (flapsRatio > 0.7 && flapsRatio <= 0.9)
                        flapValue = 3;
                    else if (flapsRatio > 0.9 && flapsRatio <= 1)
                        flapValue = 4;
                    break;
                //MD11, MD80 (!! Max Is 30)
                case AircraftSDK._MD11:
                case AircraftSDK._MD80:
                    if (flapsRatio > 0.083 && flapsRatio <= 0.167)
                        flapValue = 1;
                    else if (flapsRatio > 0.25 && flapsRatio <= 0.334)
                        flapValue = 5;
                    else if (flapsRatio > 0.416 && flapsRatio <= 0.501)
                        flapValue = 15;
                    else if (flapsRatio > 0.583 && flapsRatio <= 0.667)
                        flapValue = 20;
                    else if (flapsRatio > 0.75 && flapsRatio <= 0.834)
                        flapValue = 25;
                    else if (flapsRatio > 0.916 && flapsRatio <= 1)
                        flapValue = 30;
                    break;
                //ERJ145 (!! Max Is 40)
                case AircraftSDK._EMBRAER_145:
                    // The first band starts above 0.3, so 0.25 gives 0.
                    if (flapsRatio > 0.3 && flapsRatio <= 0.5)
                        flapValue = 11;
                    else if (flapsRatio > 0.5 && flapsRatio <= 0.7)
                        flapValue = 15;
                    else if (flapsRatio > 0.7 && flapsRatio <= 0.9)
                        flapValue = 28;
                    else if (flapsRatio > 0.9 && flapsRatio <= 1)
                        flapValue = 40;
                    break;
                //777 (!! Max Is 30)
                case AircraftSDK._777:
                    if (flapsRatio > 0.083 && flapsRatio <= 0.249)
                        flapValue = 1;
                    else if (flapsRatio > 0.25 && flapsRatio <= 0.415)
                        flapValue = 5;
                    else if (flapsRatio > 0.416 && flapsRatio <= 0.582)
                        flapValue = 10;
                    else if (flapsRatio > 0.583 && flapsRatio <= 0.749)
                        flapValue = 20;
                    else if (flapsRatio > 0.75 && flapsRatio <= 0.915)
                        flapValue = 25;
                    else if (flapsRatio > 0.916 && flapsRatio <= 1)
                        flapValue = 30;
                    break;
                default:
                    break;
            }
            return flapValue;
        }
    }

    /// <summary>
    /// Written as the 16-bit type field of every framed message.
    /// </summary>
    internal enum XPMessageType : ushort
    {
        Connection = 0x00,
        ACK = 0x01,
        AircraftInfo = 0x02,
        PositionData = 0x03,
        SaveFlight = 0x04,
        RestoreFlight = 0x05,
        SetSimulatorRate = 0x06,
        SetParkingBrake = 0x07,
        SetCrashDetect = 0x08,
        WeightStations = 0x09,
        ExitStatus = 0x0A,
        RadioFrequency = 0x0B,
        FlightPhase = 0x0C,
        Transponder = 0x0D,
        SetTime = 0x0E,
        PlaySound = 0x0F,
        SimMessage = 0x10,
        SimInfo = 0x11
    }

    /// <summary>
    /// Implicit values run from 0 for NAV1 to 5 for XPDR.
    /// </summary>
    internal enum RadioType : ushort
    {
        NAV1, NAV2,
        COM1, COM2,
        ADF1, 
        XPDR
    }

    /// <summary>
    /// Exit number meaning every exit; the program asks IsDoorOpen(255) for "any door open".
    /// </summary>
    internal enum AircraftExit : short
    {
        All = 255
    }

    internal enum PayloadOperation : ushort
    {
        Fuel = 0,
        Payload = 1,
        PassengerCount = 2
    }

    /// <summary>
    /// Read from extended SimInfo messages; GVA is assumed when that field is absent.
    /// </summary>
    internal enum PluginType : ushort
    {
        GVA = 0,
        fenviRex = 1
    }
}
