using System;
using System.Globalization;
using System.IO;
using Microsoft.Win32;

namespace FenviRex
{
    /// <summary>
    /// Reads and writes the program's settings as values of one registry key under
    /// HKEY_CURRENT_USER. Mono keeps this registry in files under the user's profile.
    /// </summary>
    public abstract class BaseConfiguration
    {
        /// <summary>
        /// The settings key, relative to HKEY_CURRENT_USER. Form positions are kept below it too.
        /// </summary>
        public const string SettingsRegKey = @"Software\fenviRex";

        /// <summary>
        /// Tells whether a file can be created and deleted in the folder. A missing folder, or
        /// one that refuses the file, gives false.
        /// </summary>
        public static bool CanWrite(string folder)
        {
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                return false;

            string testFile = Path.Combine(folder, string.Format("fenviRex-{0}.tmp", Guid.NewGuid().ToString("N")));
            try
            {
                using (FileStream fs = new FileStream(testFile, FileMode.CreateNew, FileAccess.Write, FileShare.None))
                {
                    fs.WriteByte(0);
                }
                File.Delete(testFile);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Opens the settings key, or a key below it, for reading. Returns null if it is missing.
        /// </summary>
        protected static RegistryKey OpenRead(string subKey = null)
        {
            try
            {
                return Registry.CurrentUser.OpenSubKey(KeyPath(subKey), false);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Opens the settings key, or a key below it, for writing, creating it if needed.
        /// </summary>
        protected static RegistryKey OpenWrite(string subKey = null)
        {
            return Registry.CurrentUser.CreateSubKey(KeyPath(subKey));
        }

        private static string KeyPath(string subKey)
        {
            return string.IsNullOrEmpty(subKey) ? SettingsRegKey : SettingsRegKey + @"\" + subKey;
        }

        /// <summary>
        /// Reads a value as text. A missing value, or a missing key, gives the default.
        /// </summary>
        protected static string ReadString(string name, string defValue, string subKey = null)
        {
            using (RegistryKey key = OpenRead(subKey))
            {
                object val = key?.GetValue(name);
                return (val == null) ? defValue : Convert.ToString(val, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Reads a number stored either as a DWORD or as text. Anything unreadable gives the
        /// default.
        /// </summary>
        protected static int ReadInt(string name, int defValue, string subKey = null)
        {
            string val = ReadString(name, null, subKey);
            int result;
            return int.TryParse(val, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defValue;
        }

        /// <summary>
        /// Reads a flag stored as a number (nonzero is true) or as the text true/false.
        /// </summary>
        protected static bool ReadBool(string name, bool defValue, string subKey = null)
        {
            string val = ReadString(name, null, subKey);
            if (string.IsNullOrEmpty(val))
                return defValue;

            bool b;
            if (bool.TryParse(val, out b))
                return b;

            int i;
            return int.TryParse(val, NumberStyles.Integer, CultureInfo.InvariantCulture, out i) ? (i != 0) : defValue;
        }

        /// <summary>
        /// Reads an enum stored by name or by number; an unknown entry gives the default.
        /// </summary>
        protected static T ReadEnum<T>(string name, T defValue, string subKey = null) where T : struct
        {
            string val = ReadString(name, null, subKey);
            T result;
            if (!string.IsNullOrEmpty(val) && Enum.TryParse(val, true, out result) && Enum.IsDefined(typeof(T), result))
                return result;

            return defValue;
        }

        protected static void Write(string name, string value, string subKey = null)
        {
            using (RegistryKey key = OpenWrite(subKey))
            {
                key.SetValue(name, value ?? string.Empty, RegistryValueKind.String);
            }
        }

        protected static void Write(string name, int value, string subKey = null)
        {
            using (RegistryKey key = OpenWrite(subKey))
            {
                key.SetValue(name, value, RegistryValueKind.DWord);
            }
        }

        protected static void Write(string name, bool value, string subKey = null)
        {
            Write(name, value ? 1 : 0, subKey);
        }

        /// <summary>
        /// Removes a value; a missing value or key is ignored.
        /// </summary>
        protected static void Delete(string name, string subKey = null)
        {
            using (RegistryKey key = OpenWrite(subKey))
            {
                key.DeleteValue(name, false);
            }
        }
    }
}
