using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace FenviRex {
    /// <summary>
    /// Helper functions for interactions with system registry.
    /// </summary>
    public static class RegTools {
        /// <summary>
        /// Imported with the Unicode character set so section, key and file names pass through as
        /// UTF-16 without an ANSI code page conversion.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern uint GetPrivateProfileString(string szAppName, string szKeyName, string szDefault, StringBuilder szRetString, int nSize, string szFileName);
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern uint WritePrivateProfileString(string szAppName, string szKeyName, string szValue, string szFileName);

        /// <summary>
        /// Quietly does nothing when the key is missing, and passing false to DeleteValue means a
        /// missing value also raises no exception.
        /// </summary>
        public static void DelValue(RegistryHive hKey, string strPath, string strValue, RegistryView rv = RegistryView.Default) {
            using (RegistryKey rw = RegistryKey.OpenBaseKey(hKey, rv))
            using (RegistryKey rKey = rw.OpenSubKey(strPath, true)) {
                if (rKey == null) {
                    return;
                }

                rKey.DeleteValue(strValue, false);
            }
        }

        /// <summary>
        /// Create a main registry key.
        /// </summary>
        /// <param name="hKey">Registry hive to open.</param>
        /// <param name="strPath">Path to key.</param>
        public static void WriteKey(RegistryHive hKey, string strPath, RegistryView rv = RegistryView.Default) {
            // CreateSubKey opens the key if it already exists, so this call is idempotent;
            // existing values are left untouched.
            using (RegistryKey rw = RegistryKey.OpenBaseKey(hKey, rv))
            using (RegistryKey rKey = rw.CreateSubKey(strPath)) {
                rKey.Close();
            }
        }

        /// <summary>
        /// Delete a main registry key and all of its subkeys.
        /// </summary>
        /// <param name="hKey">Registry hive to open.</param>
        /// <param name="strPath">Path to key.</param>
        public static void DelKey(RegistryHive hKey, string strPath, RegistryView rv = RegistryView.Default) {
            // DeleteSubKeyTree throws if the key does not exist, so callers must be prepared for
            // that exception.
            using(RegistryKey rw = RegistryKey.OpenBaseKey(hKey, rv))
                rw.DeleteSubKeyTree(strPath);
        }

        /// <summary>
        /// Read a string registry key.
        /// </summary>
        /// <param name="hKey">Registry hive to open.</param>
        /// <param name="strPath">Path to key.</param>
        /// <param name="strValue">Value to read.</param>
        /// <param name="strDefault">Default value to return if not found.</param>
        /// <returns>Registry value.</returns>
        public static string ReadString(RegistryHive hKey, string strPath, string strValue, string strDefault, RegistryView rv = RegistryView.Default) {
            // The default is returned both when the key is missing and when the value is missing.
            string rVal = strDefault;
            using (RegistryKey rw = RegistryKey.OpenBaseKey(hKey, rv))
            using (RegistryKey rKey = rw.OpenSubKey(strPath, false)) {
                if (rKey != null) {
                    // The cast assumes a REG_SZ value; a DWORD stored under the same name would
                    // throw InvalidCastException here.
                    rVal = (string)rKey.GetValue(strValue, strDefault);
                }
            }
            return rVal;
        }

        /// <summary>
        /// Write a string registry key.
        /// </summary>
        /// <param name="hKey">Registry hive to open.</param>
        /// <param name="strPath">Path to key.</param>
        /// <param name="strValue">Value to read.</param>
        /// <param name="strData">Value content.</param>
        public static void Write(RegistryHive hKey, string strPath, string strValue, string strData, RegistryView rv = RegistryView.Default) {
            _WriteData(hKey, strPath, strValue, strData, RegistryValueKind.String, rv);
        }

        /// <summary>
        /// Read a Boolean registry key.
        /// </summary>
        /// <param name="hKey">Registry hive to open.</param>
        /// <param name="strPath">Path to key.</param>
        /// <param name="strValue">Value to read.</param>
        /// <param name="bDefault">Default value to return if not found.</param>
        /// <returns>Registry value.</returns>
        public static bool ReadBoolean(RegistryHive hKey, string strPath, string strValue, bool bDefault, RegistryView rv = RegistryView.Default) {
            bool bVal = bDefault;
            using (RegistryKey rw = RegistryKey.OpenBaseKey(hKey, rv))
            using (RegistryKey rKey = rw.OpenSubKey(strPath)) {
                if (rKey != null) {
                    // The value must be stored as a DWORD because the cast to int throws on a
                    // string; any nonzero value counts as true.
                    bVal = ((int)rKey.GetValue(strValue, Convert.ToInt32(bDefault))) != 0;
                }
            }
            return bVal;
        }

        /// <summary>
        /// Write a Boolean registry key.
        /// </summary>
        /// <param name="hKey">Registry hive to open.</param>
        /// <param name="strPath">Path to key.</param>
        /// <param name="strValue">Value to write.</param>
        /// <param name="bData">Value content.</param>
        public static void Write(RegistryHive hKey, string strPath, string strValue, bool bData, RegistryView rv = RegistryView.Default) {
            // Booleans are stored as DWORD 1 or 0 so that ReadBoolean's int cast and its nonzero
            // test work on them.
            _WriteData(hKey, strPath, strValue, (bData ? 1U : 0U), RegistryValueKind.DWord, rv);
        }

        /// <summary>
        /// Read a D-Word registry key.
        /// </summary>
        /// <param name="hKey">Registry hive to open.</param>
        /// <param name="strPath">Path to key.</param>
        /// <param name="strValue">Value to read.</param>
        /// <param name="dwDefault">Default value to return if not found.</param>
        /// <returns>Registry value.</returns>
        public static int ReadDWORD(RegistryHive hKey, string strPath, string strValue, int dwDefault, RegistryView rv = RegistryView.Default) {
            int dwVal = dwDefault;
            using (RegistryKey rw = RegistryKey.OpenBaseKey(hKey, rv))
            using (RegistryKey rKey = rw.OpenSubKey(strPath)) {
                if (rKey != null) {
                    // The cast to int throws if the stored value is not a DWORD.
                    dwVal = (int)rKey.GetValue(strValue, dwDefault);
                }
            }
            return dwVal;
        }

        /// <summary>
        /// Write a D-Word registry key.
        /// </summary>
        /// <param name="hKey">Registry hive to open.</param>
        /// <param name="strPath">Path to key.</param>
        /// <param name="strValue">Value to write.</param>
        /// <param name="dwData">Value content.</param>
        public static void Write(RegistryHive hKey, string strPath, string strValue, int dwData, RegistryView rv = RegistryView.Default) {
            _WriteData(hKey, strPath, strValue, dwData, RegistryValueKind.DWord, rv);
        }

        /// <summary>
        /// Get a list of all sub keys within a specified key (not recursive).
        /// </summary>
        /// <param name="hKey">Registry hive to open.</param>
        /// <param name="strPath">Path to key.</param>
        /// <returns>List of key names.</returns>
        public static IEnumerable<string> GetSubKeys(RegistryHive hKey, string strPath, RegistryView rv = RegistryView.Default) {
            using(RegistryKey rw = RegistryKey.OpenBaseKey(hKey, rv))
            using(RegistryKey rKey = rw.OpenSubKey(strPath, false)) {
                // A missing key gives an empty array rather than null, so callers can enumerate
                // the result without checking.
                return rKey?.GetSubKeyNames() ?? new string[0];
            }
        }

        /// <summary>
        /// Read a string from an INI file
        /// </summary>
        /// <param name="szSection">Section to read</param>
        /// <param name="szKey">Key to read</param>
        /// <param name="szDefault">Default value</param>
        /// <param name="szIniFile">INI file to read</param>
        public static string ReadINI(string szSection, string szKey, string szDefault, string szIniFile) {
            // The 640 character buffer is the longest value this can return; longer INI values
            // come back truncated.
            StringBuilder ssValue = new StringBuilder(640);
            // An empty string is passed as the API default so that a return of 0 means "missing or
            // empty". The supplied default is then written back to the file, so later reads find
            // it. A null or empty default writes nothing.
            if (GetPrivateProfileString(szSection, szKey, string.Empty, ssValue, ssValue.Capacity, szIniFile) == 0 && !string.IsNullOrEmpty(szDefault)) {
                WriteINI(szSection, szKey, szDefault, szIniFile);
                ssValue.Append(szDefault);
            }

            string szValue = ssValue.ToString();
            // Trailing comments are stripped. "//" is checked first, so a value containing both
            // markers is cut at "//" even when a ";" comes earlier. Any value that really contains
            // these characters is truncated too.
            if (szValue.IndexOf(@"//") != -1) {
                szValue = szValue.Substring(0, szValue.IndexOf(@"//"));
            }
            else if (szValue.IndexOf(';') != -1) {
                szValue = szValue.Substring(0, szValue.IndexOf(';'));
            }
            // Only trailing whitespace is removed. Example: "42 ; note" becomes "42".
            return szValue.TrimEnd();
        }

        /// <summary>
        /// Write value to an INI file
        /// </summary>
        /// <param name="szSection">Section to write</param>
        /// <param name="szKey">Key to write to</param>
        /// <param name="szValue">Value to write</param>
        /// <param name="szIniFile">INI file to read</param>
        public static bool WriteINI(string szSection, string szKey, string szValue, string szIniFile) {
            // A nonzero return from the API means success.
            return (WritePrivateProfileString(szSection, szKey, szValue, szIniFile) != 0);
        }

        /// <summary>
        /// CreateSubKey creates any missing path, so writes never fail because the key is absent.
        /// </summary>
        private static void _WriteData(RegistryHive hKey, string strPath, string strValue, object objData, RegistryValueKind regType, RegistryView rv) {
            using(RegistryKey rw = RegistryKey.OpenBaseKey(hKey, rv))
            using(RegistryKey rKey = rw.CreateSubKey(strPath)) {
                rKey.SetValue(strValue, objData, regType);
            }
        }

        /// <summary>
        /// Tests read registry access to a specified location.
        /// </summary>
        /// <param name="hKey">Registry hive to open.</param>
        /// <param name="strPath">Path to key.</param>
        /// <returns>True if successfully accessed, false otherwise.</returns>
        public static bool ValidateRead(RegistryHive hKey, string strPath, RegistryView rv = RegistryView.Default) {
            // Opening a key that does not exist returns null rather than throwing, so a missing
            // key still reports true. Only an access error makes this false.
            try {
                using(RegistryKey rw = RegistryKey.OpenBaseKey(hKey, rv))
                using(rw.OpenSubKey(strPath)) {
                    // Opened subkey is closed in using statement
                }
                return true;
            } catch (Exception) {
                return false;
            }
        }

        /// <summary>
        /// Tests write registry access to a specified location.
        /// </summary>
        /// <param name="hKey">Registry hive to open.</param>
        /// <param name="strPath">Path to key.</param>
        /// <returns>True if successfully accessed, false otherwise.</returns>
        public static bool ValidateWrite(RegistryHive hKey, string strPath, RegistryView rv = RegistryView.Default) {
            // A missing key returns null rather than throwing, so this only proves that no access
            // error occurred. It does not prove the key exists.
            try {
                using(RegistryKey rw = RegistryKey.OpenBaseKey(hKey, rv))
                using(rw.OpenSubKey(strPath, true)) {
                    // Opened subkey is closed in using statement
                }
                return true;
            } catch (Exception) {
                return false;
            }
        }
    }
}
