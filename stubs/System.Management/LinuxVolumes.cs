// Stand-in for WMI's Win32_Volume provider: lists this machine's mounted volumes from Linux.
// Volumes are the mounts in /proc/self/mountinfo (the kernel's mount table, with device numbers)
// whose device is a block device known to /sys/dev/block, plus network file systems; bind mounts
// of one device count once. DriveType (uint, Win32_Volume's meaning): 4 network file system,
// 5 CD/DVD (iso9660/udf or an sr* device), 6 RAM disk (ram*/zram*), 2 removable (sysfs
// "removable" of the disk is 1), else 3 local fixed disk.
// DeviceID is \\?\Volume{GUID}\ with GUID from the file system's UUID, looked up in
// /dev/disk/by-uuid, else udev's database (/run/udev/data), else an ext2/3/4 superblock if the
// device can be read; a UUID not in GUID form (FAT, NTFS serials) is hashed into one. Without any
// of those (e.g. in a container), the GUID is an MD5 name hash of /etc/machine-id, the device
// number, file system type and source, so it is stable on this machine for that device.
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace System.Management
{
    internal static class LinuxVolumes
    {
        private static readonly string[] NetworkFs = {
            "nfs", "nfs4", "cifs", "smb3", "smbfs", "ceph", "glusterfs", "afs", "9p", "fuse.sshfs", "fuse.davfs2", "davfs"
        };

        [DllImport("libc", SetLastError = true)]
        private static extern int readlink(string path, byte[] buf, IntPtr size);

        internal static List<Dictionary<string, object>> Read()
        {
            var result = new List<Dictionary<string, object>>();
            var seen = new HashSet<string>();
            Dictionary<string, string> byUuid = UuidsByDevice();
            string machineId = ReadText("/etc/machine-id") ?? string.Empty;
            foreach (string line in File.ReadAllLines("/proc/self/mountinfo")) {
                // id parent major:minor root mountpoint options [optional...] - fstype source superoptions
                string[] f = line.Split(' ');
                int sep = Array.IndexOf(f, "-", 6);
                if (f.Length < 7 || sep < 0 || sep + 2 >= f.Length) continue;
                string devNo = f[2], mountPoint = Unescape(f[4]), fsType = f[sep + 1], source = Unescape(f[sep + 2]);
                bool network = Array.IndexOf(NetworkFs, fsType) >= 0;
                string uevent = ReadText("/sys/dev/block/" + devNo + "/uevent");
                if (!network && uevent == null) continue; // not a block device: proc, tmpfs, overlay...
                if (!seen.Add(network ? fsType + "|" + source : devNo)) continue;

                string devName = Field(uevent, "DEVNAME") ?? string.Empty;
                uint driveType = 3;
                if (network) driveType = 4;
                else if (fsType == "iso9660" || fsType == "udf" || devName.StartsWith("sr")) driveType = 5;
                else if (devName.StartsWith("ram") || devName.StartsWith("zram")) driveType = 6;
                else if (Removable(devName, Field(uevent, "DEVTYPE") == "partition")) driveType = 2;

                string uuid;
                if (network || !byUuid.TryGetValue(devNo, out uuid))
                    uuid = network ? null : (UdevUuid(devNo) ?? ExtSuperblockUuid(source));
                string guid = uuid != null && IsGuid(uuid)
                    ? uuid.ToLowerInvariant()
                    : HashGuid(uuid != null ? "uuid|" + uuid : "volume|" + machineId.Trim() + "|" + devNo + "|" + fsType + "|" + source);

                var props = new Dictionary<string, object>();
                props["DeviceID"] = @"\\?\Volume{" + guid + @"}\";
                props["DriveType"] = driveType;
                props["Name"] = mountPoint.EndsWith("/") ? mountPoint : mountPoint + "/";
                props["FileSystem"] = fsType;
                props["DriveLetter"] = null;
                props["Capacity"] = null;
                props["FreeSpace"] = null;
                try {
                    var di = new DriveInfo(mountPoint);
                    props["Capacity"] = (ulong)di.TotalSize;
                    props["FreeSpace"] = (ulong)di.AvailableFreeSpace;
                } catch (Exception) {
                    // sizes are left null when Mono cannot tell them
                }
                result.Add(props);
            }
            return result;
        }

        private static string ReadText(string path)
        {
            try { return File.ReadAllText(path); } catch (Exception) { return null; }
        }

        /// <summary>A KEY=value line of a sysfs uevent or udev file.</summary>
        private static string Field(string text, string key)
        {
            if (text == null) return null;
            foreach (string l in text.Split('\n'))
                if (l.StartsWith(key + "=")) return l.Substring(key.Length + 1).Trim();
            return null;
        }

        /// <summary>mountinfo escapes space, tab, newline and backslash as \ooo octal.</summary>
        private static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++) {
                if (s[i] == '\\' && i + 3 < s.Length && IsOctal(s[i + 1]) && IsOctal(s[i + 2]) && IsOctal(s[i + 3])) {
                    sb.Append((char)((s[i + 1] - '0') * 64 + (s[i + 2] - '0') * 8 + (s[i + 3] - '0')));
                    i += 3;
                } else {
                    sb.Append(s[i]);
                }
            }
            return sb.ToString();
        }

        private static bool IsOctal(char c) { return c >= '0' && c <= '7'; }

        /// <summary>The disk's "removable" flag; a partition takes its disk's (/sys/block/disk/part).</summary>
        private static bool Removable(string devName, bool partition)
        {
            if (devName.Length == 0) return false;
            string disk = devName;
            if (partition) {
                disk = null;
                try {
                    foreach (string d in Directory.GetDirectories("/sys/block"))
                        if (Directory.Exists(Path.Combine(d, devName))) { disk = Path.GetFileName(d); break; }
                } catch (Exception) { }
                if (disk == null) return false;
            }
            return (ReadText("/sys/block/" + disk + "/removable") ?? "0").Trim() == "1";
        }

        /// <summary>major:minor -> UUID, from the /dev/disk/by-uuid links.</summary>
        private static Dictionary<string, string> UuidsByDevice()
        {
            var map = new Dictionary<string, string>();
            try {
                foreach (string link in Directory.GetFiles("/dev/disk/by-uuid")) {
                    var buf = new byte[4096];
                    int n = readlink(link, buf, new IntPtr(buf.Length));
                    if (n <= 0) continue;
                    string target = Path.GetFileName(Encoding.UTF8.GetString(buf, 0, n));
                    string devNo = (ReadText("/sys/class/block/" + target + "/dev") ?? string.Empty).Trim();
                    if (devNo.Length > 0 && !map.ContainsKey(devNo)) map[devNo] = Path.GetFileName(link);
                }
            } catch (Exception) {
                // no /dev/disk/by-uuid (containers, no udev)
            }
            return map;
        }

        private static string UdevUuid(string devNo)
        {
            string v = Field(ReadText("/run/udev/data/b" + devNo), "E:ID_FS_UUID");
            return string.IsNullOrEmpty(v) ? null : v;
        }

        /// <summary>The UUID in an ext2/3/4 superblock (magic 0xEF53 at 1024+56, UUID at 1024+104).</summary>
        private static string ExtSuperblockUuid(string device)
        {
            try {
                var sb = new byte[1024];
                using (var fs = new FileStream(device, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
                    fs.Seek(1024, SeekOrigin.Begin);
                    if (fs.Read(sb, 0, sb.Length) < 120) return null;
                }
                if (sb[56] != 0x53 || sb[57] != 0xEF) return null;
                var uuid = new byte[16];
                Array.Copy(sb, 104, uuid, 0, 16);
                return Format(uuid);
            } catch (Exception) {
                return null; // device not readable
            }
        }

        private static bool IsGuid(string s)
        {
            Guid g;
            return s.Length == 36 && Guid.TryParse(s, out g);
        }

        /// <summary>A name-based (MD5, version 3) UUID of the text.</summary>
        private static string HashGuid(string text)
        {
            byte[] h;
            using (var md5 = MD5.Create())
                h = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
            h[6] = (byte)((h[6] & 0x0F) | 0x30);
            h[8] = (byte)((h[8] & 0x3F) | 0x80);
            return Format(h);
        }

        private static string Format(byte[] b)
        {
            var sb = new StringBuilder(36);
            for (int i = 0; i < 16; i++) {
                if (i == 4 || i == 6 || i == 8 || i == 10) sb.Append('-');
                sb.Append(b[i].ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
