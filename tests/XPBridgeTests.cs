/*
 * The test acts as the simulator plug-in. It listens on loopback port 15560, lets a bridge created
 * from the DLL connect, then writes framed messages to it and reads the bridge's own frames back
 * from the accepted socket. xunit builds a new instance for each test, so every test gets a fresh
 * listener, bridge and id counter, and Dispose closes them. The bridge becomes Ready only after
 * SimInfo, AircraftInfo and Position have all arrived. Every call that starts bridge work goes
 * through Plain.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using FenviRex.XPlane;
using Xunit;

namespace FenviRex.Tests {
    // The test plays the X-Plane plug-in: a listener on 127.0.0.1:15560 speaking its frame protocol
    // (u16 0xBA3E | u32 id | u16 type | u32 len | payload | u16 0xABD1, little-endian).
    public sealed class XPBridgeTests : IDisposable {
        /// <summary>
        /// Frame type numbers written into the header and compared on frames read back.
        /// </summary>
        const ushort ACK = 1, ACINFO = 2, POS = 3, EXIT = 0x0A, RADIO = 0x0B, SIMINFO = 0x11;
        readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 15560);
        readonly ConcurrentQueue<string> _log = new ConcurrentQueue<string>();
        Bridge _bridge;
        Socket _plugin;
        /// <summary>
        /// Each default frame takes the next id, so ids rise; a frame given an earlier id is logged
        /// as out of sequence and dropped.
        /// </summary>
        uint _nextId = 1;

        public XPBridgeTests() {
            // ReuseAddress lets a new test bind the port while the previous test's closed
            // connection still holds it.
            _listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            try { _listener.Start(); } catch (SocketException e) {
                throw new InvalidOperationException("port 15560 is taken (is the X-Plane stand-in running?): " + e.Message, e);
            }
            // as the exe builds it: the Bridge class found in the DLL
            Plain(() => _bridge = typeof(XPBridge).Assembly.CreateInstance(typeof(XPBridge).FullName) as Bridge);
            ((Loggable)_bridge).LogEntry += e => _log.Enqueue(e.Data);
        }

        public void Dispose() {
            // The socket and listener are closed even if Disconnect throws.
            try { _bridge?.Disconnect(); } finally { _plugin?.Close(); _listener.Stop(); }
        }

        /// <summary>
        /// BinaryWriter writes little-endian, as the frame protocol needs.
        /// </summary>
        static byte[] P(Action<BinaryWriter> f) { var ms = new MemoryStream(); f(new BinaryWriter(ms)); return ms.ToArray(); }

        /// <summary>
        /// An int length, the characters, then a zero byte; the length counts characters, which
        /// matches the bytes written only for the ASCII strings used here.
        /// </summary>
        static void Str(BinaryWriter w, string s) { w.Write(s.Length); w.Write(s.ToCharArray()); w.Write((byte)0); }

        /// <summary>
        /// A null id takes the counter and advances it; the magic, footer and id parameters exist
        /// only to build bad frames.
        /// </summary>
        byte[] Frame(ushort type, byte[] payload, ushort magic = 0xBA3E, ushort footer = 0xABD1, uint? id = null) =>
            P(w => { w.Write(magic); w.Write(id ?? _nextId++); w.Write(type); w.Write((uint)payload.Length); w.Write(payload); w.Write(footer); });

        /// <summary>
        /// xpMinor and plugMinor go into both the version strings and the numeric fields, so the
        /// two forms agree.
        /// </summary>
        static byte[] SimInfo(ushort xpMinor = 55, ushort plugMinor = 3) => P(w => {    // 64-bit Linux
            w.Write((short)64); w.Write((short)3); Str(w, "11." + xpMinor + ".0"); Str(w, "2." + plugMinor + ".0");
            foreach (ushort v in new ushort[] { 11, xpMinor, 0, 2, plugMinor, 0 }) w.Write(v);
            w.Write(301u); w.Write((ushort)1);    // XPLM version, PluginType.fenviRex
        });

        /// <summary>
        /// code is a parameter so a later aircraft frame can be told apart; the bridge reports it
        /// upper-cased, so b738 becomes B738.
        /// </summary>
        static byte[] AircraftInfo(string code = "b738") => P(w => {
            foreach (short v in new short[] { 0, 3, 1, 2 }) w.Write(v); // base AGL, SDK 737, jet, 2 engines
            w.Write(121000); w.Write(174200); w.Write((short)1); w.Write(1L | 2 | 512 | 1024 | 2048);
            Str(w, "Aircraft/B738/b738.acf"); Str(w, code); Str(w, "n738fr");
            w.Write((ushort)2);
            Str(w, "Passengers"); w.Write((short)0); w.Write(35910.0); w.Write(26980.0);
            Str(w, "Forward Cargo"); w.Write((short)1); w.Write(8500.0); w.Write(2400.0);
            w.Write((ushort)3);
            // For each tank, the second value is read as its amount and the third as its maximum:
            // Centre has a maximum of 28800, and Left1 an amount of 5500.
            foreach (var t in new[] { (0, 5500.0, 8630.0, -5f), (1, 3000.0, 28800.0, 0f), (2, 5500.0, 8630.0, 5f) }) {
                w.Write((ushort)t.Item1); w.Write(t.Item2); w.Write(t.Item3); w.Write(t.Item4); w.Write(0f); w.Write(1f);
            }
        });

        // 360 bytes, a 737 taxiing at KJFK with COM1 121.90, door 0 open
        static byte[] Position(double lat = 40.6444, int doors = 1) => P(w => {
            w.Write(lat); w.Write(-73.7823);
            for (int i = 0; i < 12; i++) w.Write(i == 1 || i == 5);    // engines running, on ground
            w.Write((byte)2);    // TX mode C
            foreach (ushort v in new ushort[] { 300, 313, 4500, 4 }) w.Write(v);
            foreach (short v in new short[] { 12, 15, -5, 0, 8, 270, 18, 1, 2 }) w.Write(v);
            w.Write(13); w.Write(0); w.Write(true); w.Write(14000); w.Write(135000);
            w.Write(2000u); w.Write(101600); w.Write(0f); w.Write(10f);
            w.Write(40u * 86400 + 13 * 3600);    // 10 Feb 13:00 UTC
            foreach (double d in new[] { 0.02, 0, 1.5, -0.5, 1, 0, 0.25, 13.4 }) w.Write(d);
            for (int e = 0; e < 6; e++) { bool on = e < 2; w.Write(on ? 21.5 : 0); w.Write(on ? 62.0 : 0); w.Write(0.0); w.Write(on ? 600u : 0u); }
            foreach (int f in new[] { 11090, 11590, 12190, 12280, 350 }) w.Write(f);
            for (int i = 0; i < 10; i++) w.Write(i == 0);
            // doors is a bit mask: 1 opens door 0 only, and 1 | 4 also opens door 2.
            w.Write((ushort)30); w.Write(doors);
        });

        // Bridge calls under a plain SynchronizationContext: BaseLogger captures it, and xunit's own
        // would wait forever for the AsyncOperations the bridge starts and never completes
        static void Plain(Action a) {
            // The previous context is put back even if the action throws.
            var old = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            try { a(); } finally { SynchronizationContext.SetSynchronizationContext(old); }
        }

        static void WaitFor(Func<bool> cond, string what) {
            // Polls every 20 ms; the assert fails with what was awaited once 5 seconds have
            // passed.
            for (var end = DateTime.UtcNow.AddSeconds(5); !cond(); Thread.Sleep(20))
                Assert.True(DateTime.UtcNow < end, "timed out waiting for " + what);
        }

        bool Logged(string part) => _log.Any(l => l.Contains(part));

        void Connect() {
            Plain(() => _bridge.Connect());
            // The listener is already started, so the bridge's connection can wait in the backlog
            // until this accept takes it.
            var accept = _listener.AcceptSocketAsync();
            Assert.True(accept.Wait(5000), "the bridge did not connect to 127.0.0.1:15560");
            (_plugin = accept.Result).ReceiveTimeout = 5000;
            WaitFor(() => _bridge.Connected, "Connected");
        }

        /// <summary>
        /// All frames go out in one write, so the bridge must split them itself.
        /// </summary>
        void Send(params byte[][] frames) => _plugin.Send(frames.SelectMany(f => f).ToArray());

        // One frame from the bridge: (id, type, payload)
        (uint Id, ushort Type, BinaryReader Payload) Read() {
            // The header length is read as an int, although Frame writes it as a uint; the footer
            // is read after the payload.
            var r = new BinaryReader(new NetworkStream(_plugin));
            var h = (Magic: r.ReadUInt16(), Id: r.ReadUInt32(), Type: r.ReadUInt16(), Payload: r.ReadBytes(r.ReadInt32()));
            // Checks the magic and the footer of the frame the bridge sent.
            Assert.Equal((0xBA3E, 0xABD1), (h.Magic, r.ReadUInt16()));
            return (h.Id, h.Type, new BinaryReader(new MemoryStream(h.Payload)));
        }

        void ConnectReady() {      // the three frames in one write, as the plug-in sends them
            Connect();
            Send(Frame(SIMINFO, SimInfo()), Frame(ACINFO, AircraftInfo()), Frame(POS, Position()));
            WaitFor(() => _bridge.Ready, "Ready after SimInfo+AircraftInfo+Position in one write");
        }

        [Fact]
        public void Connect_TakesSimInfoAircraftInfoThenPosition() {
            Connect();
            Send(Frame(SIMINFO, SimInfo()));
            WaitFor(() => Logged("Connected to X-Plane 11.55"), "the SimInfo log line");
            var si = _bridge.SimPlatformInfo;
            Assert.Equal(("11.55.0", "2.3.0", true, PlatformType.Linux, SimVersion.XP11, "X-Plane 11"),
                         (si.VersionInfo.ToString(), si.PluginInfo.ToString(), si.Is64Bit, si.Platform, _bridge.SimulatorVersion, _bridge.SimulatorName));

            Send(Frame(ACINFO, AircraftInfo()));
            WaitFor(() => _bridge.AircraftInformation != null, "AircraftInfo");
            // Not Ready yet, because no position has arrived.
            Assert.False(_bridge.Ready);    // no position yet
            var ac = _bridge.AircraftInformation;
            Assert.Equal(("B738", "N738FR", AircraftSDK._737, 121000), (ac.Code, ac.TailCode, ac.SDK, ac.ZeroFuelWeight));
            Assert.Equal(new[] { ("Passengers", PayloadType.Passenger, 26980.0), ("Forward Cargo", PayloadType.Cargo, 2400.0) },
                         _bridge.PayloadStations.Select(s => (s.Name, s.Type, s.Weight)));
            Assert.Equal(new[] { Tank.Centre, Tank.Left1, Tank.Right1 }, ac.Tanks.ToArray());
            Assert.Equal((28800.0, 5500.0), (ac.GetTank(Tank.Centre).Maximum, ac.GetTank(Tank.Left1).Amount));

            Send(Frame(POS, Position()));
            WaitFor(() => _bridge.Ready, "Ready");
            var p = _bridge.CurrentPosition;
            Assert.Equal((40.6444, -73.7823, 13, 300, 313, 12, 15, -5), (p.Latitude, p.Longitude, p.AltitudeMSL, (int)p.Heading,
                         (int)p.MagneticHeading, (int)p.Airspeed, (int)p.Groundspeed, p.VerticalSpeed));
            Assert.Equal((true, true, true, "121.90", "110.90", "350.0", TransponderState.ModeC, 2000u, 21.5),
                         (p.OnGround, p.EnginesStarted, p.GearDown, p.COM1, p.NAV1, p.ADF1, p.TXState, p.TXCode, p.GetN1(1)));
            // The time field counts seconds from the start of the year, so only the year comes
            // from the clock.
            Assert.Equal(new DateTime(DateTime.UtcNow.Year, 2, 10, 13, 0, 0), p.SimTime);
            Assert.Equal((true, false), (_bridge.IsDoorOpen(0), _bridge.IsDoorOpen(1)));
        }

        [Fact]
        public void FramesInOneWrite_AreAllTaken_AndASplitFrameIsJoined() {
            ConnectReady();
            Assert.Equal(("11.55.0", "B738"), (_bridge.SimPlatformInfo.VersionInfo.ToString(), _bridge.AircraftInformation.Code));

            byte[] next = Frame(POS, Position(lat: 40.65));
            // The first 100 bytes are only part of the frame, so the position must not change
            // until the rest arrives.
            Send(next.Take(100).ToArray());
            Assert.Equal(40.6444, _bridge.CurrentPosition.Latitude);
            Send(next.Skip(100).ToArray());
            WaitFor(() => _bridge.CurrentPosition?.Latitude == 40.65, "the position split over two writes");
        }

        [Fact]
        public void Commands_AreSent_AndTheirAckRunsTheReceipt() {
            ConnectReady();
            // "118.7" goes out as 11870, the frequency in hundredths.
            Plain(() => _bridge.SetCOM1("118.7"));
            var com = Read();
            Assert.Equal((RADIO, 2, 11870u, 0), (com.Type, (int)com.Payload.ReadUInt16(), com.Payload.ReadUInt32(), (int)com.Payload.ReadUInt16()));

            // ToggleExit works from the last reported door state; door 2 was closed, so the frame
            // asks to open it.
            Plain(() => _bridge.ToggleExit(2));    // closed in the position: opens
            var exit = Read();
            Assert.Equal((EXIT, 2, true, true), (exit.Type, (int)exit.Payload.ReadUInt16(), exit.Payload.ReadBoolean(), exit.Id > com.Id));
            // No receipt is logged before the plug-in acknowledges the commands.
            Assert.False(Logged("COM1 radio set") || Logged("Aircraft Door"));

            // An ACK's payload is the acknowledged frame's id as four bytes.
            Send(Frame(ACK, BitConverter.GetBytes(com.Id)), Frame(ACK, BitConverter.GetBytes(exit.Id)));
            WaitFor(() => Logged("COM1 radio set to 118.7"), "the COM1 ACK receipt");
            WaitFor(() => Logged("Opened Aircraft Door #2"), "the ExitStatus ACK receipt");

            Send(Frame(POS, Position(doors: 1 | 4)));
            WaitFor(() => _bridge.IsDoorOpen(2), "door 2 reported open");
        }

        [Theory]
        [InlineData(10, 3, "requires v11.20 of X-Plane")]    // X-Plane 11.10, plug-in 2.3.0
        [InlineData(55, 2, "requires v2.2.1 of the fenviRex")] // 11.55, plug-in 2.2.0
        public void TooOldXPlaneOrPlugin_Disconnects(int xpMinor, int plugMinor, string message) {
            Connect();
            // The version check refuses the connection even though all three frames arrive
            // together.
            Send(Frame(SIMINFO, SimInfo((ushort)xpMinor, (ushort)plugMinor)), Frame(ACINFO, AircraftInfo()), Frame(POS, Position()));
            WaitFor(() => Logged(message), "the version refusal");
            WaitFor(() => !_bridge.Connected && Logged("Read thread shutdown") && !_bridge.Ready, "the disconnect");
            // Receive returns 0 once the other side has closed its end.
            Assert.Equal(0, _plugin.Receive(new byte[16]));    // the bridge closed its socket
        }

        [Fact]
        public void BadFrames_AreDropped_AndTheStreamCarriesOn() {
            Connect();
            // A bad magic, a bad footer and a reused id are each dropped; the final aircraft frame
            // shows that reading carries on, and the latitude stays at 40.6.
            Send(Frame(SIMINFO, SimInfo()), Frame(ACINFO, AircraftInfo()), Frame(POS, Position(lat: 40.6)),
                 Frame(POS, Position(lat: 41), magic: 0xBA3F),
                 Frame(POS, Position(lat: 42), footer: 0xABD2),
                 Frame(POS, Position(lat: 43), id: 1),    // ID gone backwards
                 Frame(ACINFO, AircraftInfo("a20n")));
            WaitFor(() => _bridge.AircraftInformation?.Code == "A20N", "the frame after the bad ones");
            Assert.Equal(40.6, _bridge.CurrentPosition.Latitude);
            WaitFor(() => Logged("Bad Header") && Logged("Bad Footer") && Logged("Out of sequence"), "the warnings");
            Assert.True(_bridge.Connected && _bridge.Ready);
        }
    }
}
