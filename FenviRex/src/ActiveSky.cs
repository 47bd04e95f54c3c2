/*
 * Reads weather reports from an Active Sky snapshot file and queries the Active Sky HTTP API on
 * localhost. The Snapshot property picks the most recently written snapshot file among three
 * configured data folders and records which version it belongs to. SnapshotValid turns that choice
 * into None when the file is missing or too old. Load parses METAR and TAF segments for the
 * requested codes from the chosen file. GetRunways and GetMode call the API only when
 * SnapshotValid is not below ActiveSkyVersion.ASNext, and the file and API work is timed by two
 * separate timers.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Collections;
using System.Net;


namespace FenviRex
{
    public static class ActiveSky
    {
        const string SNAPSHOT_FILE = "current_wx_snapshot.txt";
        /// <summary>
        /// Measured in minutes, because SnapshotValid compares it with Age.TotalMinutes.
        /// </summary>
        const int MAX_SNAPSHOT_AGE = 120; // AS can pause

        /// <summary>
        /// The timers are registered once for the class; _apiTimer wraps the HTTP calls and
        /// _fileTimer wraps the snapshot read, and each is stopped in a finally block.
        /// </summary>
        private static readonly TaskTimer _apiTimer = TaskTimer.Register("ActiveSky", "API");
        private static readonly TaskTimer _fileTimer = TaskTimer.Register("ActiveSky", "Data");

        // the snapshot file is on average about 3kb, so no reason to split and read shorter lines
        // http://www.activesky.co.uk/support/forum/viewtopic.php?f=31&t=2108&p=16040&hilit=snapshot#p3479
        public static System.Collections.Generic.ICollection<WeatherInfo> Load(System.Collections.Generic.ICollection<string> codes)
        {
            // Load does not check SnapshotValid itself. When no snapshot is found, FileName is
            // empty and opening it throws; the exception reaches the caller after the timer has
            // stopped.
            try
            {
                var snap = Snapshot;
                _fileTimer.Start();
                // FileShare.ReadWrite lets the file be opened even while another process has it
                // open for writing, and the sequential-scan hint with a 128 KB buffer suits a
                // single full read.
                using(var fs = new FileStream(snap.FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 131072, FileOptions.SequentialScan))
                {
                    using (var sr = new StreamReader(fs))
                    {
                        string data = sr.ReadToEnd();
                        // Splitting on both '\r' and '\n' and dropping empty entries handles CRLF
                        // endings without leaving blank lines behind.
                        var fileLines = data.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                        System.Collections.Generic.IList<WeatherInfo> results = new System.Collections.Generic.List<WeatherInfo>();
                        int line = 0;
                        foreach (string weatherLine in fileLines)
                        {
                            line++;
                            // Each line adds at most one METAR and one TAF. For 3 requested codes
                            // the scan therefore stops once 6 reports have been collected.
                            if (results.Count >= codes.Count * 2) break;
                            // ICAO::....::
                            int x = weatherLine.IndexOf("::");
                            // The line needs at least 10 characters and its first "::" at index 4
                            // or later, so a code has at least four characters (e.g. "EGLL::"
                            // gives x = 4).
                            if (weatherLine.Length < 10 || x < 4)
                            {
                                continue;
                            }

                            // The code is upper-cased before the lookup, so matches succeed only
                            // if the requested codes are upper case too.
                            string code = weatherLine.Substring(0, x).ToUpper();
                            if (codes.Contains(code))
                            {
                                // METAR ::....::
                                var y = weatherLine.IndexOf("::", x + 2);
                                // IndexOf returns -1 when there is no closing "::", and then no
                                // METAR is added.
                                if (y > x)
                                {
                                    var wfMetar = new WeatherInfo(Main.config.GetAirport(code), WeatherDataType.METAR) {Source = "ActiveSky"};
                                    wfMetar.Data = weatherLine.Substring(x + 2, y - (x + 2));
                                    results.Add(wfMetar);
                                }
                                // The TAF search starts after the METAR's closing "::". For
                                // "EGLL::M::T::", x = 4 and y = 7 give METAR "M", then x = 7 and y
                                // = 10 give TAF "T".
                                x = y;
                                // TAF ::....::
                                y = weatherLine.IndexOf("::", x + 2);
                                if (y > x)
                                {
                                    var wfTaf = new WeatherInfo(Main.config.GetAirport(code), WeatherDataType.TAF) {Source = "ActiveSky"};
                                    wfTaf.Data = weatherLine.Substring(x + 2, y - (x + 2));
                                    results.Add(wfTaf);
                                }    
                            }
                        }
                        return results;                        
                    }
                }
            }
            finally {
                // The timer is stopped even when reading or parsing throws.
                _fileTimer.Stop();
            }
        }

        /// <summary>
        /// requires Active Sky NEXT!!
        /// </summary>
        public static System.Collections.Generic.ICollection<string> GetRunways(string icao, int timeOffset = 0)
        {
            // Without a valid snapshot of at least ASNext, an empty set is returned and no request
            // is made.
            if (SnapshotValid < ActiveSkyVersion.ASNext)
                return new System.Collections.Generic.HashSet<string>();
            
            // The ICAO code is upper-cased and a negative offset is clamped to 0.
            string url = string.Format("http://localhost:19285/ActiveSky/API/GetActiveRunwaysAt?ICAO={0}&timeoffset={1}", icao.ToUpper(), Math.Max(0, timeOffset));
            var wr = WebRequest.Create(url) as HttpWebRequest;
            wr.Method = "GET";
            wr.UserAgent = string.Format("{0} v{1}", Main.GetResourceString("str102"), Main.config.Version);
            wr.Timeout = 1750; // 3 timeouts and finished
            // The stream read limit is shorter than the overall request timeout set just above.
            wr.ReadWriteTimeout = 1250; 
            
            // A SortedSet returns the runways ordered and without duplicates.
            System.Collections.Generic.ICollection<string> res = new System.Collections.Generic.SortedSet<string>();
            try
            {
                _apiTimer.Start();
                using (var wResponse = wr.GetResponse() as HttpWebResponse)
                {
                    using (var strm = wResponse.GetResponseStream())
                    {
                        using(var srStrm = new StreamReader(strm))
                        {
                            // Only the first response line is read, as a comma-separated list. A
                            // null line becomes empty, so the set stays empty.
                            var txt = srStrm.ReadLine() ?? string.Empty;
                            var vals = txt.Split(new[]{','}, StringSplitOptions.RemoveEmptyEntries);
                            foreach(var val in vals)
                                res.Add(val.Trim());  
                        }
                    }
                }
            }
            catch (WebException)
            {
            }
            finally
            {
                _apiTimer.Stop();
            }
            // When the request fails with a WebException, nothing was added and an empty set is
            // returned.
            return res;
        }

        /// <summary>
        /// requires Active Sky NEXT!!
        /// </summary>
        public static string GetMode()
        {
            // Returns an empty string without calling the API unless the snapshot is valid and at
            // least ASNext.
            if (SnapshotValid < ActiveSkyVersion.ASNext)
                return string.Empty;

            var wr = (HttpWebRequest)WebRequest.Create("http://localhost:19285/ActiveSky/API/GetMode");
            wr.Method = "GET";
            wr.UserAgent = string.Format("{0} v{1}", Main.GetResourceString("str102"), Main.config.Version);
            wr.Timeout = 1750; // 3 timeouts and finished
            wr.ReadWriteTimeout = 1250; 
            try
            {
                _apiTimer.Start();
                using (var wResponse = wr.GetResponse() as HttpWebResponse)
                {
                    using (var strm = wResponse.GetResponseStream())
                    {
                        using (var srStrm = new StreamReader(strm))
                        {
                            // The first response line is returned as sent, which is null if the
                            // body is empty.
                            var txt = srStrm.ReadLine();
                            return txt;
                        }
                    }
                }
            }
            catch (WebException)
            {                
            }
            finally
            {
                _apiTimer.Stop();
            }
            // Reached only after a WebException, such as a timeout or a refused connection.
            return string.Empty;
        }

        /// <summary>
        /// Returns None when no snapshot was found, when the file no longer exists, or when it is
        /// older than MAX_SNAPSHOT_AGE minutes. With no snapshot, Age is TimeSpan.MaxValue, so the
        /// age test fails as well.
        /// </summary>
        public static ActiveSkyVersion SnapshotValid
        {
            get
            {
                var snap = Snapshot;
                if (snap.Version == ActiveSkyVersion.None || !File.Exists(snap.FileName) || snap.Age.TotalMinutes > MAX_SNAPSHOT_AGE)
                    return ActiveSkyVersion.None;
                else
                    return snap.Version;
            }
        }

        /// <summary>
        /// Holds the snapshot that was picked. Empty FileName, None and TimeSpan.MaxValue together
        /// mean none was found.
        /// </summary>
        [Serializable]
        struct SnapshotInfo
        {
            internal string FileName;
            internal ActiveSkyVersion Version;
            internal TimeSpan Age;
        }


        /// <summary>
        /// Scans the main window titles of every running process with case-sensitive substring
        /// matches.
        /// </summary>
        public static bool IsRunning
        {
            get
            {
                foreach (Process p in Process.GetProcesses())
                {
                    if (p.MainWindowTitle.Contains("Active Sky") || p.MainWindowTitle.Contains("ActiveSky P3D"))
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Checks the ASN, AS16 and ASP3D folders in that order. The ASN file is taken whenever it
        /// exists, and a later file replaces the current pick only if it is strictly newer, so ties
        /// keep the earlier one. Example: ASN written 10 minutes ago and P3D 2 minutes ago gives
        /// the P3D file with version ASP3D.
        /// </summary>
        static SnapshotInfo Snapshot
        {
            get
            {
                var info = new SnapshotInfo{Age = TimeSpan.MaxValue, Version = ActiveSkyVersion.None, FileName = string.Empty};

                string asn = Main.config.ASNData;
                if (!string.IsNullOrEmpty(asn) && System.IO.Directory.Exists(asn))
                {
                    string fileName = Path.Combine(asn, SNAPSHOT_FILE);
                    if (System.IO.File.Exists(fileName))
                    {
                        info.Age = DateTime.UtcNow - System.IO.File.GetLastWriteTimeUtc(fileName);
                        info.FileName = fileName;
                        info.Version = ActiveSkyVersion.ASNext;
                    }
                }
                string as16 = Main.config.AS16Data;
                if (!string.IsNullOrEmpty(as16) && System.IO.Directory.Exists(as16))
                {
                    string fileName = Path.Combine(as16, SNAPSHOT_FILE);
                    if (System.IO.File.Exists(fileName))
                    {
                        var age = DateTime.UtcNow - System.IO.File.GetLastWriteTimeUtc(fileName);
                        if (age < info.Age)
                        {
                            info.Age = age;
                            info.FileName = fileName;
                            info.Version = ActiveSkyVersion.AS2016;
                        }
                    }  
                }
                string asp3d = Main.config.ASP3DData;
                if (!string.IsNullOrEmpty(asp3d) && System.IO.Directory.Exists(asp3d))
                {
                    string fileName = Path.Combine(asp3d, SNAPSHOT_FILE);
                    if (System.IO.File.Exists(fileName))
                    {
                        var age = DateTime.UtcNow - System.IO.File.GetLastWriteTimeUtc(fileName);
                        if (age < info.Age)
                        {
                            info.Age = age;
                            info.FileName = fileName;
                            info.Version = ActiveSkyVersion.ASP3D;
                        }
                    }
                }
                return info;
            }

        }

    }
}
