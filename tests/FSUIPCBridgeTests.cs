/*
 * Tests the FSUIPC bridge against a fake simulator: a temp file of offsets that the bridge finds
 * through the FSUIPC_OFFSETS environment variable. FakeFsx writes values at offsets with Put and
 * reads the bridge's writes back with Peek, I32 and Journal. Its constructor loads a parked
 * aircraft through AtGate and Fly. Each test opens a FakeFsx in a using block, calls Connect on
 * its Bridge, and checks the bridge's properties or the offsets its commands changed. Some tests
 * then change offsets and read the same bridge again without reconnecting. Dispose restores the
 * environment variable and synchronization context and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using FenviRex.FSUIPC;
using Xunit;

namespace FenviRex.Tests {
    // A fake FSX: a temp folder with the offset file (FSUIPC_OFFSETS is read on every use), a pid
    // file naming this process, an aircraft folder. Offsets are written only between bridge calls.
    sealed class FakeFsx : IDisposable {
        /// <summary>
        /// Conversion factors: feet per metre and knots per metre per second.
        /// </summary>
        const double FT = 3.2808399, KT = 1.9438444924406046;
        /// <summary>
        /// The variable is process-wide, so its earlier value is kept here and put back in Dispose.
        /// </summary>
        readonly string _oldEnv = Environment.GetEnvironmentVariable("FSUIPC_OFFSETS");
        readonly SynchronizationContext _oldCtx = SynchronizationContext.Current;
        /// <summary>
        /// A GUID in "N" format (32 hex digits, no hyphens) gives each instance its own folder, so
        /// instances never share files.
        /// </summary>
        readonly string _dir = Path.Combine(Path.GetTempPath(), "fenvirex-fsuipc-" + Guid.NewGuid().ToString("N"));
        readonly string _file;
        public readonly Bridge Bridge;

        public FakeFsx(bool withSim = true) {
            _file = Path.Combine(_dir, "offsets.bin");
            // The variable is set before the bridge is created, so every read from construction on
            // finds this file.
            Environment.SetEnvironmentVariable("FSUIPC_OFFSETS", _file);
            // Replaced for the instance's lifetime; Dispose puts back the context saved in
            // _oldCtx.
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            // A failure partway through still runs Dispose, which restores the variable and
            // context, before rethrowing.
            try {
                // As the exe builds it: an instance of the Bridge class found in the DLL
                Bridge = typeof(FSUIPCBridge).Assembly.CreateInstance(typeof(FSUIPCBridge).FullName) as Bridge;
                // Only the folder is made here; the offset file first appears on the first Put, so
                // withSim false leaves no offset file at all.
                Directory.CreateDirectory(_dir);
                if (withSim) AtGate();
            } catch { Dispose(); throw; }
        }

        public void Put(int off, object v) {
            // The value's runtime type picks its width: byte 1, short 2, int 4, long or double 8,
            // in the machine's byte order. Any other type, uint and float included, is written as
            // ASCII text with a trailing NUL, e.g. "N738FR" takes 7 bytes.
            byte[] b = v is byte x ? new[] { x } : v is short s ? BitConverter.GetBytes(s) : v is int i ? BitConverter.GetBytes(i)
                : v is long l ? BitConverter.GetBytes(l) : v is double d ? BitConverter.GetBytes(d) : Encoding.ASCII.GetBytes(v + "\0");
            // OpenOrCreate lets the first Put create the file, and writing past the end extends
            // it. FileShare.ReadWrite lets other handles read and write the file while this one is
            // open.
            using (var fs = new FileStream(_file, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite)) {
                fs.Position = off;
                fs.Write(b, 0, b.Length);
            }
        }

        /// <summary>
        /// The whole file is read on each call. Skip/Take return fewer bytes rather than throwing
        /// when the range runs past the end, and I32 then fails inside BitConverter.
        /// </summary>
        public byte[] Peek(int off, int size) => File.ReadAllBytes(_file).Skip(off).Take(size).ToArray();
        public int I32(int off) => BitConverter.ToInt32(Peek(off, 4), 0);

        // The bridge's writes, in order
        public List<(int Off, byte[] Data)> Journal() {
            byte[] f = File.ReadAllBytes(_file);
            var list = new List<(int, byte[])>();
            // The journal's byte length is the int at 0x10000, and its records start at 0x10008.
            // Each record is a UInt16 offset, a UInt16 data length, then that many data bytes, so
            // p advances by 4 + length. An 8-byte write to 0x3110 takes 12 bytes.
            for (int p = 0x10008, end = p + BitConverter.ToInt32(f, 0x10000); p < end; p += 4 + BitConverter.ToUInt16(f, p + 2))
                list.Add((BitConverter.ToUInt16(f, p), f.Skip(p + 4).Take(BitConverter.ToUInt16(f, p + 2)).ToArray()));
            return list;
        }

        // FSX SP2, registered FSUIPC 4.974b, a 737-800 parked and paused at a KJFK gate
        void AtGate() {
            // The single byte at 0x1FFFF stretches the file to 0x20000 bytes, so the journal
            // region from 0x10000 lies inside it.
            Put(0x1FFFF, (byte)0); // with the journal
            // The pid file is named after the offset file plus ".pid" and holds this test
            // process's id.
            File.WriteAllText(_file + ".pid", Process.GetCurrentProcess().Id.ToString());
            Put(0x3304, 0x49740002); Put(0x3308, (short)8); Put(0x330C, (short)3); Put(0x3124, (byte)3);
            string acDir = Path.Combine(_dir, "FSX", "SimObjects", "Airplanes", "Test 738");
            Directory.CreateDirectory(acDir);
            // The test expects "b738" upper-cased. It expects exit.0 as normal exit 1 and exit.1
            // and exit.2 as cargo exits 2 and 3, the middle one carrying a trailing "; fwd hold"
            // comment.
            File.WriteAllText(Path.Combine(acDir, "aircraft.cfg"), "[General]\r\natc_model=b738\r\n[exits]\r\nnumber_of_exits=3\r\n" +
                "exit.0=0.4, 0, 1, -1, 0\r\nexit.1=0.4, 0, 1, -1, 1 ; fwd hold\r\nexit.2=0.4, 0, 1, -1, 1\r\n");
            // The sim root is written with a trailing slash. The .air path names a file that is
            // never created; only its folder and aircraft.cfg exist.
            Put(0x3E00, Path.Combine(_dir, "FSX") + "/");
            Put(0x3C00, Path.Combine(acDir, "fenvirex_738.air"));
            Put(0x313C, "N738FR");
            // Fuel density in 1/256 lb per gallon: 6.5 * 256 = 1664. The test derives tank
            // capacities from it, 4000 gal * 6.5 = 26000 lb. The engine count is 2.
            Put(0x0AF4, (short)(6.5 * 256)); Put(0x0609, (byte)1); Put(0x0AEC, (short)2);
            // Weights are pounds scaled by 256: 140000 * 256 = 35,840,000 reads back as a 140000
            // lb zero fuel weight.
            Put(0x3BFC, 140000 * 256); Put(0x1334, 174200 * 256); Put(0x32FC, (short)1);
            // Centre 4000 gal a quarter full, mains 1000 gal half full (128 * 65536 is full)
            Put(0x0B74, 0x200000); Put(0x0B78, 4000); Put(0x0B7C, 0x400000); Put(0x0B80, 1000); Put(0x0B94, 0x400000); Put(0x0B98, 1000);
            var stations = new[] { ("Captain", 170.0), ("Economy Class", 12000.0), ("Forward Cargo", 3000.0) };
            // The station count goes at 0x13FC. Each station has a 48-byte slot from 0x1400, with
            // the weight as a double at +0 and the NUL-ended name at +32.
            Put(0x13FC, (byte)stations.Length);
            for (int i = 0; i < stations.Length; i++) {
                Put(0x1400 + 48 * i, stations[i].Item2);
                Put(0x1400 + 48 * i + 32, stations[i].Item1);
            }
            Put(0x30C0, 153000.0); Put(0x0C1A, (short)256); Put(0x0BC8, (short)32767);
            // 6.5 m MSL over 4 m ground leaves 2.5 m AGL, about 8 ft. 6 m/s is 11 kt after
            // truncation.
            Fly(40.64455, -73.783, altM: 6.5, groundM: 4, hdg: 45, ias: 0, gsMs: 6, vsFpm: 0, onGround: true, paused: true);
        }

        public void Fly(double lat, double lon, double altM, double groundM, double hdg, int ias, double gsMs, double vsFpm, bool onGround, bool paused) {
            // Latitude is scaled by 10001750 * 2^32 / 90 into a 64-bit integer; the tests read it
            // back to within 1e-6 degrees.
            Put(0x0560, (long)(lat * 10001750.0 * 65536.0 * 65536.0 / 90.0));
            // Longitude is scaled by 2^64 / 360, so only longitudes strictly between -180 and 180
            // fit in a long.
            Put(0x0568, (long)(lon * 65536.0 * 65536.0 * 65536.0 * 65536.0 / 360.0));
            // Metres times 2^32: whole metres fill the high 32 bits and the fraction fills the low
            // 32.
            Put(0x0570, (long)(altM * 4294967296.0));
            Put(0x0020, (int)(groundM * 256));
            // Heading maps 0..360 onto the full uint range and is then reinterpreted as int. 270
            // degrees gives 3221225472, stored as -1073741824.
            Put(0x0580, unchecked((int)(uint)(hdg * 4294967296.0 / 360.0)));
            // -11.25 * 65536 / 360 = -2048. The tests expect magnetic heading true + 11.25,
            // truncated: 45 gives 56 and 270 gives 281.
            Put(0x02A0, (short)(-11.25 * 65536.0 / 360.0)); // magnetic variation 11.25 W
            // Indicated airspeed in 1/128 kt: 280 kt is stored as 35840.
            Put(0x02BC, ias * 128);
            // Ground speed in m/s * 65536: 221 m/s is stored as 14,483,456, which the test expects
            // as 429 kt.
            Put(0x02B4, (int)(gsMs * 65536));
            // Feet per minute become m/s * 256, rounded: -1500 fpm gives -7.62 m/s, stored as
            // -1951, which reads back as about -1500.2 fpm.
            Put(0x02C8, (int)Math.Round(vsFpm / FT / 60.0 * 256));
            Put(0x0366, (short)(onGround ? 1 : 0));
            Put(0x0264, (short)(paused ? 1 : 0));
        }

        /// <summary>
        /// Both helpers truncate toward zero: Feet(6.5) = 21, Knots(6) = 11.
        /// </summary>
        public static int Feet(double m) => (int)(m * FT);
        public static int Knots(double ms) => (int)(ms * KT);

        public void Dispose() {
            // The bridge is disposed first. The finally block still restores the variable and
            // context and deletes the folder if that throws. The ?. covers a bridge that is null
            // or not IDisposable.
            try { (Bridge as IDisposable)?.Dispose(); } finally {
                Environment.SetEnvironmentVariable("FSUIPC_OFFSETS", _oldEnv);
                SynchronizationContext.SetSynchronizationContext(_oldCtx);
                if (Directory.Exists(_dir)) Directory.Delete(_dir, true);
            }
        }
    }

    public class FSUIPCBridgeTests {
        /// <summary>
        /// Tolerance of 1e-6 degrees either way.
        /// </summary>
        static void Near(double expected, double actual) => Assert.InRange(actual, expected - 1e-6, expected + 1e-6);

        [Fact]
        public void ConnectsToFsxAndReadsTheLoadedAircraft() {
            using var sim = new FakeFsx();
            sim.Put(0x66D0, (byte)5); // the GSX boarding state L:var, as read: boarding in progress
            var b = sim.Bridge;
            // Running is checked before any Connect; the no-offset-file test expects false from
            // the same property.
            Assert.True(b.Running);
            b.Connect();
            Assert.True(b.Connected && b.Ready && !b.Remote);
            var ai = b.AircraftInformation;
            Assert.Equal("B738", ai.Code); // aircraft.cfg atc_model
            Assert.Equal("N738FR", ai.TailCode);
            Assert.Equal(140000, ai.ZeroFuelWeight);
            Assert.Equal(174200, ai.MaxGrossWeight);
            Assert.Equal(2, ai.EngineCount);
            Assert.True(ai.HasCapability(SimCapabilities.GSX) && !ai.HasCapability(SimCapabilities.OnGround));
            // The three tanks are the ones AtGate filled, at 0x0B74, 0x0B7C and 0x0B94, in that
            // order.
            Assert.Equal(new[] { Tank.Centre, Tank.Left1, Tank.Right1 }, ai.Tanks.ToArray());
            Assert.Equal(26000, ai.GetTank(Tank.Centre).Maximum); // 4000 gal * 6.5 lb/gal
            // A quarter of the 26000 lb centre capacity.
            Assert.Equal(6500, ai.GetTank(Tank.Centre).Amount);
            Assert.Equal(new short[] { 1 }, ai.GetExits(ExitType.Normal));
            Assert.Equal(new short[] { 2, 3 }, ai.GetExits(ExitType.Cargo));
            var st = b.PayloadStations;
            Assert.Equal(new[] { "Captain", "Economy Class", "Forward Cargo" }, st.Select(s => s.Name));
            Assert.Equal(new[] { PayloadType.Crew, PayloadType.Passenger, PayloadType.Cargo }, st.Select(s => s.Type).ToArray());
            Assert.Equal(new[] { 170.0, 12000, 3000 }, st.Select(s => s.Weight));
        }

        [Fact]
        public void ReportsPositionsOnTheGroundAndInTheAir() {
            using var sim = new FakeFsx();
            var b = sim.Bridge;
            b.Connect();
            var pd = b.CurrentPosition;
            Near(40.64455, pd.Latitude);
            Near(-73.783, pd.Longitude);
            Assert.Equal(FakeFsx.Feet(6.5), pd.AltitudeMSL);
            Assert.InRange(pd.AltitudeAGL, 0, 10);
            Assert.Equal(45, pd.Heading); // true
            Assert.Equal(56, pd.MagneticHeading);
            Assert.Equal(FakeFsx.Knots(6), pd.Groundspeed);
            Assert.True(pd.OnGround && pd.Paused && pd.Parked && b.Paused);
            // 6500 lb in the centre plus 3250 lb in each main.
            Assert.Equal(13000, pd.Fuel);
            Assert.Equal(153000, pd.Weight);

            // Cleared before the aircraft leaves, after which Parked is expected false.
            sim.Put(0x0BC8, (short)0);
            sim.Fly(41.5, -72.25, altM: 7400, groundM: 100, hdg: 270, ias: 280, gsMs: 221, vsFpm: -1500, onGround: false, paused: false);
            pd = b.CurrentPosition;
            Near(41.5, pd.Latitude);
            Near(-72.25, pd.Longitude);
            Assert.Equal(FakeFsx.Feet(7400), pd.AltitudeMSL);
            // 7300 m AGL is 23950 ft; the range allows 10 ft below that for rounding.
            Assert.InRange(pd.AltitudeAGL, FakeFsx.Feet(7300) - 10, FakeFsx.Feet(7300));
            Assert.Equal(270, pd.Heading);
            Assert.Equal(281, pd.MagneticHeading);
            Assert.Equal(280, pd.Airspeed);
            Assert.Equal(FakeFsx.Knots(221), pd.Groundspeed);
            Assert.InRange(pd.VerticalSpeed, -1502, -1498);
            Assert.False(pd.OnGround || pd.Paused || pd.Parked || b.Paused);
        }

        [Fact]
        public void CommandsReachTheOffsets() {
            using var sim = new FakeFsx();
            var b = sim.Bridge;
            b.Connect();
            Assert.NotNull(b.AircraftInformation);
            var fsuipc = (FSUIPCBridge)b; // the fuel and payload setters are the class's

            // The centre's 13000 of 26000 lb gives half, 0x400000. Left1's 99999 lb exceeds its
            // 6500 lb capacity and is expected as full, 0x800000 = 128 * 65536. Right1 is absent
            // and keeps its half.
            fsuipc.FuelTanks = new Dictionary<Tank, uint> { { Tank.Centre, 13000 }, { Tank.Left1, 99999 } };
            Assert.Equal(new[] { 0x400000, 0x800000, 0x400000 }, new[] { 0x0B74, 0x0B7C, 0x0B94 }.Select(sim.I32));
            Assert.Equal(13000u, fsuipc.FuelTanks[Tank.Centre]);

            var stations = b.PayloadStations;
            stations[1].Weight = 9500;
            stations[2].Weight = 1250.5;
            fsuipc.PayloadStations = stations;
            // Each weight is read from +0 of its 48-byte slot; station 0 was not changed and keeps
            // 170.
            Assert.Equal(new[] { 170.0, 9500, 1250.5 }, Enumerable.Range(0, 3).Select(i => BitConverter.ToDouble(sim.Peek(0x1400 + 48 * i, 8), 0)));

            Assert.False(b.IsDoorOpen(2));
            b.ToggleExit(2);
            // The last two journal records are read in the order written, each record's 8 data
            // bytes taken as two ints.
            var ctls = sim.Journal().Skip(sim.Journal().Count - 2)
                .Select(r => (r.Off, BitConverter.ToInt32(r.Data, 0), BitConverter.ToInt32(r.Data, 4)));
            Assert.Equal(new[] { (0x3110, 0x10355, 1), (0x3110, 0x10003, 1) }, ctls); // TOGGLE_AIRCRAFT_EXIT, SELECT_2
            // Exit 2 is read from bit 0x02 of this byte.
            sim.Put(0x3367, (byte)0x02); // the simulator opens exit 2
            Assert.True(b.IsDoorOpen(2));

            b.Failure("COM1");
            // One byte each at 0x0B68 and 0x3BDA, both set to 1.
            Assert.Equal(new byte[] { 1, 1 }, sim.Peek(0x0B68, 1).Concat(sim.Peek(0x3BDA, 1)));

            b.SetCOM1("121.5");
            b.SetXPDR("4721");
            // Frequencies are BCD without the leading 1: 121.5 is stored as 0x2150, and the squawk
            // 4721 as 0x4721. The cast keeps the low two bytes of the int read.
            Assert.Equal(0x2150, (short)sim.I32(0x034E));
            Assert.Equal(0x4721, (short)sim.I32(0x0354));
            var pd = b.CurrentPosition;
            Assert.Equal("121.500", pd.COM1);
            Assert.Equal(4721u, pd.TXCode);
        }

        [Fact]
        public void ConnectWithoutAnOffsetFileFailsCleanly() {
            using var sim = new FakeFsx(withSim: false);
            var b = sim.Bridge;
            // With no offset file, the bridge reports not running, stays unconnected, and gives
            // null data.
            Assert.False(b.Running);
            b.Connect();
            Assert.False(b.Connected);
            Assert.Null(b.CurrentPosition);
            Assert.Null(b.AircraftInformation);
        }

        [Fact]
        public void MissingZeroFuelWeightGivesNoPosition() {
            using var sim = new FakeFsx();
            // A zero fuel weight of 0 still connects but yields no position. Restoring it yields a
            // position again without reconnecting.
            sim.Put(0x3BFC, 0);
            var b = sim.Bridge;
            b.Connect();
            Assert.True(b.Connected);
            Assert.Null(b.CurrentPosition);
            sim.Put(0x3BFC, 140000 * 256);
            Assert.NotNull(b.CurrentPosition);
        }
    }
}
