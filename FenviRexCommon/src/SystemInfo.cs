/*
 * Gathers hardware and system details: the processor model, clock, and package and core counts
 * from /proc/cpuinfo, the primary screen's size and depth, memory from /proc/meminfo, and fixed
 * disks from the framework. ReadFields parses both files into key/value pairs, and a missing file
 * yields no pairs, so the defaults stay. UpdateMemoryStats and UpdateDiskStats refresh OSInfo
 * later. The copying constructor lets a snapshot be refreshed apart from its source.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace FenviRex {
    /// <summary>
    /// A processor.
    /// </summary>
    [Serializable]
    public class CPUInfo {
        public string Name { get; set; }
        public uint MaxClockSpeed { get; set; }
        public ushort AddressWidth { get; set; }

        public override string ToString() {
            return $"{Name} ({MaxClockSpeed} MHz, {AddressWidth}-bit)";
        }
    }

    /// <summary>
    /// A display adapter.
    /// </summary>
    [Serializable]
    public class GPUInfo {
        public string Name { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int BitsPerPixel { get; set; }
        public string DriverVersion { get; set; }
        public long MemorySize { get; set; }
    }

    /// <summary>
    /// Operating system, runtime, memory and disks. Memory sizes are in kilobytes.
    /// </summary>
    [Serializable]
    public class OSInfo {
        public OperatingSystem OS { get; set; } = Environment.OSVersion;
        public Version CLR { get; set; } = Environment.Version;
        /// <summary>
        /// CLR and DotNET both start as Environment.Version; OS and Is64Bit also come from
        /// Environment when an OSInfo is made.
        /// </summary>
        public Version DotNET { get; set; } = Environment.Version;
        public bool Is64Bit { get; set; } = Environment.Is64BitOperatingSystem;
        public int ScreenCount { get; set; }
        public long MemorySize { get; set; }
        public long MemoryUsed { get; set; }
        public long SystemCache { get; set; }

        /// <summary>
        /// Kept out of serialization; UpdateDisks replaces the whole dictionary rather than editing
        /// it.
        /// </summary>
        [NonSerialized]
        private IDictionary<char, DriveInfo> _disks = new SortedDictionary<char, DriveInfo>();

        public IEnumerable<char> Drives => _disks.Keys;

        /// <summary>
        /// A letter not in Drives throws KeyNotFoundException.
        /// </summary>
        public DriveInfo GetDisk(char c) => _disks[c];

        /// <summary>
        /// Fixed disks get drive letters from C, in the order the system lists them.
        /// </summary>
        internal void UpdateDisks() {
            // Letters count up from C in listing order, not from the drives' real letters: ready
            // fixed drives listed as C:, E: and F: are keyed C, D and E. At most 24 drives fit, C
            // to Z.
            var disks = new SortedDictionary<char, DriveInfo>();
            char c = 'C';
            foreach (DriveInfo di in DriveInfo.GetDrives().Where(d => d.DriveType == DriveType.Fixed && d.IsReady)) {
                disks[c++] = di;
                if (c > 'Z') break;
            }
            _disks = disks;
        }
    }

    /// <summary>
    /// What the machine the program runs on has, as the framework and the system report it.
    /// </summary>
    [Serializable]
    public class SystemInfo {
        public IList<CPUInfo> CPU { get; } = new List<CPUInfo>();
        public IList<GPUInfo> GPU { get; } = new List<GPUInfo>();
        public OSInfo OtherInformation { get; private set; } = new OSInfo();
        public int CPUCount { get; private set; } = 1;
        /// <summary>
        /// Both start as Environment.ProcessorCount; only TotalCores is replaced, by the core count
        /// from /proc/cpuinfo.
        /// </summary>
        public int TotalCores { get; private set; } = Environment.ProcessorCount;
        public int TotalProcessors { get; private set; } = Environment.ProcessorCount;
        public int GPUCount => GPU.Count;

        public SystemInfo() {
            var cpu = new CPUInfo { Name = "Unknown", AddressWidth = (ushort)(Environment.Is64BitOperatingSystem ? 64 : 32) };
            var cpuInfo = ReadFields("/proc/cpuinfo", ':');
            var packages = new HashSet<string>();
            var cores = new HashSet<string>();
            // pkg holds the last physical id seen, so core ids that repeat across packages stay
            // distinct, and a repeated core id within one package counts once. Two packages with
            // core ids 0 and 1 give 0/0, 0/1, 1/0 and 1/1, which is four cores. Clock speed keeps
            // the highest cpu MHz seen, truncated.
            string pkg = "0";
            foreach (var kv in cpuInfo) {
                if (kv.Key == "model name") cpu.Name = kv.Value;
                else if (kv.Key == "cpu MHz") cpu.MaxClockSpeed = Math.Max(cpu.MaxClockSpeed, (uint)Parse.ParseDouble(kv.Value, 0));
                else if (kv.Key == "physical id") packages.Add(pkg = kv.Value);
                else if (kv.Key == "core id") cores.Add(pkg + "/" + kv.Value);
            }
            CPU.Add(cpu);
            // With no physical id lines, CPUCount stays 1.
            CPUCount = Math.Max(1, packages.Count);
            if (cores.Count > 0) TotalCores = cores.Count;

            Screen s = Screen.PrimaryScreen;
            // A null primary screen gives zero width, height and depth.
            GPU.Add(new GPUInfo { Name = "Display", Width = s?.Bounds.Width ?? 0, Height = s?.Bounds.Height ?? 0,
                BitsPerPixel = s?.BitsPerPixel ?? 0, DriverVersion = string.Empty });
            UpdateMemoryStats();
            UpdateDiskStats();
        }

        /// <summary>
        /// Copies the information, so that memory and disk statistics can be updated apart.
        /// </summary>
        public SystemInfo(SystemInfo si) {
            // CPU and GPU entries are shared with si, while OSInfo is new; its disks stay empty
            // until UpdateDiskStats runs.
            foreach (var c in si.CPU) CPU.Add(c);
            foreach (var g in si.GPU) GPU.Add(g);
            CPUCount = si.CPUCount;
            TotalCores = si.TotalCores;
            TotalProcessors = si.TotalProcessors;
            var os = si.OtherInformation;
            OtherInformation = new OSInfo { OS = os.OS, CLR = os.CLR, DotNET = os.DotNET, Is64Bit = os.Is64Bit, ScreenCount = os.ScreenCount,
                MemorySize = os.MemorySize, MemoryUsed = os.MemoryUsed, SystemCache = os.SystemCache };
        }

        public void UpdateMemoryStats() {
            // Each value keeps only its first word, e.g. a line reading MemTotal: 16318412 kB
            // gives 16318412, in kilobytes; a repeated key throws ArgumentException.
            var mem = ReadFields("/proc/meminfo", ':').ToDictionary(kv => kv.Key, kv => (long)Parse.ParseDouble(kv.Value.Split(' ')[0], 0));
            // Without MemTotal, such as when the file is missing, the previous figures stay.
            if (!mem.TryGetValue("MemTotal", out long total)) return;
            mem.TryGetValue("MemAvailable", out long avail);
            mem.TryGetValue("Cached", out long cached);
            OtherInformation.MemorySize = total;
            // A missing MemAvailable counts as 0, which makes MemoryUsed the whole total; MemTotal
            // 16000000 with MemAvailable 6000000 gives 10000000 used.
            OtherInformation.MemoryUsed = total - avail;
            OtherInformation.SystemCache = cached;
        }

        public void UpdateDiskStats() {
            OtherInformation.UpdateDisks();
        }

        private static IEnumerable<KeyValuePair<string, string>> ReadFields(string file, char sep) {
            var fields = new List<KeyValuePair<string, string>>();
            if (!File.Exists(file)) return fields;
            foreach (string line in File.ReadAllLines(file)) {
                int pos = line.IndexOf(sep);
                // Splits at the first separator and trims both halves; lines without one, or
                // starting with it, are dropped.
                if (pos > 0)
                    fields.Add(new KeyValuePair<string, string>(line.Substring(0, pos).Trim(), line.Substring(pos + 1).Trim()));
            }
            return fields;
        }
    }
}
