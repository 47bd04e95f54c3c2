using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Xml;

namespace FenviRex
{
    /// <summary>
    /// The program's settings, kept in the registry under SettingsRegKey and written back by
    /// Save, together with the run-time state the forms share: the client key, the bridges, the
    /// network check result and the airport, equipment and virtual airline lists, which are
    /// cached in files in the data folders.
    /// </summary>
    public class Configuration : BaseConfiguration
    {
        /// <summary>
        /// The fenviRex web server used when the registry holds no HTTPServer value.
        /// </summary>
        public const string DEFAULT_SERVER = "www.fenvirex.org";

        const string AIRPORT_FILE = "airports.xml";
        const string EQUIPMENT_FILE = "equipment.xml";
        const string VA_FILE = "virtualAirlines.xml";
        /// <summary>
        /// Cached airport and equipment files younger than this are used without asking the
        /// server again.
        /// </summary>
        const int DATA_MAX_AGE_HOURS = 24;
        const string AUTOSAVE_KEY = "AutoSave";
        const string FAILURE_KEY = "Failures";

        private readonly object _dataLock = new object();
        private readonly Dictionary<string, Airport> _airports = new Dictionary<string, Airport>();
        private readonly Dictionary<string, Aircraft> _equipment = new Dictionary<string, Aircraft>();
        private readonly List<VirtualAirline> _vas = new List<VirtualAirline>();
        private readonly List<Bridge> _bridges = new List<Bridge>();
        private readonly Dictionary<AircraftSDK, int> _autoSaveRatios = new Dictionary<AircraftSDK, int>();
        private NetworkCredential _credentials;
        private int _autoSaveInterval;

        public Configuration()
        {
            // The key and salt are this installation's own, drawn at random on first use and kept
            // in the settings, so saved flights read back after a restart; no key, key file or
            // ciphertext made elsewhere can be read with them.
            byte[] secret = Convert.FromBase64String(ReadString("LocalSecret", string.Empty));
            if (secret.Length != 48)
            {
                secret = new byte[48];
                using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                    rng.GetBytes(secret);
                Write("LocalSecret", Convert.ToBase64String(secret));
            }
            AESKey = new byte[32];
            AESSalt = new byte[16];
            Array.Copy(secret, AESKey, 32);
            Array.Copy(secret, 32, AESSalt, 0, 16);

            System.Version v = typeof(Configuration).Assembly.GetName().Version;
            Version = (ushort)v.Major;
            Build = (ushort)v.Build;

            AppData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "fenviRex");
            CommonData = GetCommonData();
            string hiFi = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "HiFi");
            ASNData = ReadString("ASNData", Path.Combine(hiFi, "ASN", "Weather"));
            AS16Data = ReadString("AS16Data", Path.Combine(hiFi, "AS16", "Weather"));
            ASP3DData = ReadString("ASP3DData", Path.Combine(hiFi, "AS_P3D", "Weather"));

            ConfigEnvironment = DynamicConfig.Release;
            NetworkValidated = NetworkStatus.Unknown;
            PositionInterval = 30;
            Updates = UpdateProfile.FSXDefault;
            Load();
        }

        #region Settings

        /// <summary>
        /// The web server's host name, optionally with ":port".
        /// </summary>
        public string HTTPServer { get; set; }

        public int AirportDistanceFilter { get; set; }
        public int AirportMaxRunwayFilter { get; set; }
        public int AirportMinRunwayFilter { get; set; }
        public bool AirportOnlyPavedRunways { get; set; }

        /// <summary>
        /// Seconds between automatic flight saves, kept within the settings slider's 30 to 330.
        /// </summary>
        public int AutoSaveInterval
        {
            get { return _autoSaveInterval; }
            set { _autoSaveInterval = Math.Max(30, Math.Min(330, value)); }
        }

        public bool AutoSaveMessage { get; set; }
        public bool DisableAutoSave { get; set; }
        public int ChatBufferSize { get; set; }
        public bool CrashDetect { get; set; }
        public DistanceUnit DistanceUnits { get; set; }
        public WeightUnit WeightUnits { get; set; }
        public bool FreezeWindow { get; set; }
        public bool HideWhenMinimized { get; set; }
        public string LastAirport { get; set; }
        public bool LastAirportWarning { get; set; }
        public int MaxTimeAcceleration { get; set; }
        public int MinTimeAcceleation { get; set; }
        public bool NoAcceleration { get; set; }
        public bool NoJetwayControl { get; set; }
        public bool NoTurboMode { get; set; }
        public bool ShowDebug { get; set; }
        public bool ShowLandingSpeed { get; set; }
        public bool TXControl { get; set; }
        public UpdateChannel UpdateType { get; set; }
        public bool FailuresEnabled { get; set; }
        public bool FailuresSilent { get; set; }
        public Failures FailureConfig { get; set; }
        public string SavedFlightsPath { get; set; }

        /// <summary>
        /// The ActiveSky weather folders that hold its snapshot file.
        /// </summary>
        public string ASNData { get; set; }
        public string AS16Data { get; set; }
        public string ASP3DData { get; set; }

        /// <summary>
        /// The simulator's own flight files folder. A folder set in the registry wins; otherwise
        /// the folder the current simulator uses in the user's documents, if it exists.
        /// </summary>
        public string FSFiles
        {
            get
            {
                if (!string.IsNullOrEmpty(_fsFiles))
                    return _fsFiles;

                string docs = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                string[] candidates;
                switch (SimBridge?.SimulatorVersion ?? SimVersion.Invalid)
                {
                    case SimVersion.FS9:
                        candidates = new[] { "Flight Simulator Files" };
                        break;
                    case SimVersion.FSX:
                        candidates = new[] { "Flight Simulator X Files" };
                        break;
                    case SimVersion.P3D:
                        candidates = new[] { "Prepar3D v3 Files", "Prepar3D v2 Files", "Prepar3D Files" };
                        break;
                    case SimVersion.P3Dx64:
                        candidates = new[] { "Prepar3D v5 Files", "Prepar3D v4 Files" };
                        break;
                    default:
                        return string.Empty;
                }

                foreach (string c in candidates)
                {
                    string path = Path.Combine(docs, c);
                    if (Directory.Exists(path))
                        return path;
                }
                return string.Empty;
            }
            set { _fsFiles = value; }
        }
        private string _fsFiles;

        /// <summary>
        /// The user's fenviRex credentials. Only the user name is kept between runs.
        /// </summary>
        public NetworkCredential Credentials
        {
            get { return _credentials; }
            set { _credentials = value ?? new NetworkCredential(string.Empty, string.Empty); }
        }

        public int GetAutoSaveRatio(AircraftSDK sdk)
        {
            int ratio;
            return _autoSaveRatios.TryGetValue(sdk, out ratio) ? ratio : 1;
        }

        /// <summary>
        /// Sets how many auto-save intervals pass between saves with this add-on aircraft, 1 to 6.
        /// </summary>
        public void SetAutoSaveRatio(AircraftSDK sdk, int ratio)
        {
            _autoSaveRatios[sdk] = Math.Max(1, Math.Min(6, ratio));
        }

        private void Load()
        {
            HTTPServer = ReadString("HTTPServer", DEFAULT_SERVER);
            if (string.IsNullOrWhiteSpace(HTTPServer))
                HTTPServer = DEFAULT_SERVER;
            AirportDistanceFilter = ReadInt("AirportDistanceFilter", 0);
            AirportMaxRunwayFilter = ReadInt("AirportMaxRunwayFilter", 0);
            AirportMinRunwayFilter = ReadInt("AirportMinRunwayFilter", 0);
            AirportOnlyPavedRunways = ReadBool("AirportOnlyPavedRunways", false);
            AutoSaveInterval = ReadInt("AutoSaveInterval", 60);
            AutoSaveMessage = ReadBool("AutoSaveMessage", true);
            DisableAutoSave = ReadBool("DisableAutoSave", false);
            ChatBufferSize = Math.Max(50, ReadInt("ChatBufferSize", 500));
            CrashDetect = ReadBool("CrashDetect", false);
            DistanceUnits = ReadEnum("DistanceUnits", DistanceUnit.SM);
            WeightUnits = ReadEnum("WeightUnits", WeightUnit.LB);
            FreezeWindow = ReadBool("FreezeWindow", false);
            HideWhenMinimized = ReadBool("HideWhenMinimized", false);
            LastAirport = ReadString("LastAirport", string.Empty);
            LastAirportWarning = ReadBool("LastAirportWarning", true);
            MaxTimeAcceleration = Math.Max(1, ReadInt("MaxTimeAcceleration", 4));
            MinTimeAcceleation = Math.Max(0, ReadInt("MinTimeAcceleration", 1));
            NoAcceleration = ReadBool("NoAcceleration", false);
            NoJetwayControl = ReadBool("NoJetwayControl", false);
            NoTurboMode = ReadBool("NoTurboMode", false);
            ShowDebug = ReadBool("ShowDebug", false);
            ShowLandingSpeed = ReadBool("ShowLandingSpeed", true);
            TXControl = ReadBool("TXControl", true);
            UpdateType = ReadEnum("UpdateType", UpdateChannel.Release);
            FailuresEnabled = ReadBool("FailuresEnabled", false);
            FailuresSilent = ReadBool("FailuresSilent", false);
            SavedFlightsPath = ReadString("SavedFlightsPath", string.Empty);
            _fsFiles = ReadString("FSFiles", string.Empty);
            Credentials = new NetworkCredential(ReadString("UserID", string.Empty), string.Empty);

            foreach (AircraftSDK sdk in Enum.GetValues(typeof(AircraftSDK)))
            {
                int ratio = ReadInt(sdk.ToString(), 0, AUTOSAVE_KEY);
                if (ratio > 0)
                    SetAutoSaveRatio(sdk, ratio);
            }

            Failures f = new Failures();
            f.MaxFailures = (ushort)Math.Max(0, ReadInt("MaxFailures", 1, FAILURE_KEY));
            f.InstrumentFailureProbability = (short)ReadInt("InstrumentProbability", 0, FAILURE_KEY);
            f.EquipmentFailureProbability = (short)ReadInt("EquipmentProbability", 0, FAILURE_KEY);
            f.ADF = ReadBool("ADF", false, FAILURE_KEY);
            f.Altimeter = ReadBool("Altimeter", false, FAILURE_KEY);
            f.Attitude = ReadBool("Attitude", false, FAILURE_KEY);
            f.Airspeed = ReadBool("Airspeed", false, FAILURE_KEY);
            f.COM1 = ReadBool("COM1", false, FAILURE_KEY);
            f.COM2 = ReadBool("COM2", false, FAILURE_KEY);
            f.Compass = ReadBool("Compass", false, FAILURE_KEY);
            f.Fuel = ReadBool("Fuel", false, FAILURE_KEY);
            f.NAV1 = ReadBool("NAV1", false, FAILURE_KEY);
            f.NAV2 = ReadBool("NAV2", false, FAILURE_KEY);
            f.Transponder = ReadBool("Transponder", false, FAILURE_KEY);
            f.VerticalSpeed = ReadBool("VerticalSpeed", false, FAILURE_KEY);
            f.Flaps = ReadBool("Flaps", false, FAILURE_KEY);
            f.Spoilers = ReadBool("Spoilers", false, FAILURE_KEY);
            f.Gear = ReadBool("Gear", false, FAILURE_KEY);
            f.PitotHeat = ReadBool("PitotHeat", false, FAILURE_KEY);
            for (int eng = 1; eng <= 4; eng++)
            {
                f.SetEngineFailure(eng, ReadBool("Engine" + eng, false, FAILURE_KEY));
                f.SetReverserFailure(eng, ReadBool("Reverser" + eng, false, FAILURE_KEY));
            }
            FailureConfig = f;
        }

        /// <summary>
        /// Writes every setting back to the registry.
        /// </summary>
        public void Save()
        {
            Write("HTTPServer", HTTPServer);
            Write("AirportDistanceFilter", AirportDistanceFilter);
            Write("AirportMaxRunwayFilter", AirportMaxRunwayFilter);
            Write("AirportMinRunwayFilter", AirportMinRunwayFilter);
            Write("AirportOnlyPavedRunways", AirportOnlyPavedRunways);
            Write("AutoSaveInterval", AutoSaveInterval);
            Write("AutoSaveMessage", AutoSaveMessage);
            Write("DisableAutoSave", DisableAutoSave);
            Write("ChatBufferSize", ChatBufferSize);
            Write("CrashDetect", CrashDetect);
            Write("DistanceUnits", DistanceUnits.ToString());
            Write("WeightUnits", WeightUnits.ToString());
            Write("FreezeWindow", FreezeWindow);
            Write("HideWhenMinimized", HideWhenMinimized);
            Write("LastAirport", LastAirport);
            Write("LastAirportWarning", LastAirportWarning);
            Write("MaxTimeAcceleration", MaxTimeAcceleration);
            Write("MinTimeAcceleration", MinTimeAcceleation);
            Write("NoAcceleration", NoAcceleration);
            Write("NoJetwayControl", NoJetwayControl);
            Write("NoTurboMode", NoTurboMode);
            Write("ShowDebug", ShowDebug);
            Write("ShowLandingSpeed", ShowLandingSpeed);
            Write("TXControl", TXControl);
            Write("UpdateType", UpdateType.ToString());
            Write("FailuresEnabled", FailuresEnabled);
            Write("FailuresSilent", FailuresSilent);
            Write("SavedFlightsPath", SavedFlightsPath);
            Write("FSFiles", _fsFiles);
            Write("ASNData", ASNData);
            Write("AS16Data", AS16Data);
            Write("ASP3DData", ASP3DData);
            Write("UserID", Credentials.UserName);

            foreach (KeyValuePair<AircraftSDK, int> kv in _autoSaveRatios)
                Write(kv.Key.ToString(), kv.Value, AUTOSAVE_KEY);

            Failures f = FailureConfig ?? new Failures();
            Write("MaxFailures", f.MaxFailures, FAILURE_KEY);
            Write("InstrumentProbability", f.InstrumentFailureProbability, FAILURE_KEY);
            Write("EquipmentProbability", f.EquipmentFailureProbability, FAILURE_KEY);
            Write("ADF", f.ADF, FAILURE_KEY);
            Write("Altimeter", f.Altimeter, FAILURE_KEY);
            Write("Attitude", f.Attitude, FAILURE_KEY);
            Write("Airspeed", f.Airspeed, FAILURE_KEY);
            Write("COM1", f.COM1, FAILURE_KEY);
            Write("COM2", f.COM2, FAILURE_KEY);
            Write("Compass", f.Compass, FAILURE_KEY);
            Write("Fuel", f.Fuel, FAILURE_KEY);
            Write("NAV1", f.NAV1, FAILURE_KEY);
            Write("NAV2", f.NAV2, FAILURE_KEY);
            Write("Transponder", f.Transponder, FAILURE_KEY);
            Write("VerticalSpeed", f.VerticalSpeed, FAILURE_KEY);
            Write("Flaps", f.Flaps, FAILURE_KEY);
            Write("Spoilers", f.Spoilers, FAILURE_KEY);
            Write("Gear", f.Gear, FAILURE_KEY);
            Write("PitotHeat", f.PitotHeat, FAILURE_KEY);
            for (int eng = 1; eng <= 4; eng++)
            {
                Write("Engine" + eng, f.EngineFailure(eng), FAILURE_KEY);
                Write("Reverser" + eng, f.ReverserFailure(eng), FAILURE_KEY);
            }
        }

        /// <summary>
        /// Stores the id of the flight in progress, or clears it with an empty string. The next
        /// start reads it back as OldFlightID to offer the saved flight.
        /// </summary>
        public static void SaveFlightCode(string flightCode)
        {
            if (string.IsNullOrEmpty(flightCode))
                Delete("FlightCode");
            else
                Write("FlightCode", flightCode);
        }

        /// <summary>
        /// The id of a flight left in progress by an earlier run, or null.
        /// </summary>
        public string OldFlightID
        {
            get
            {
                string id = ReadString("FlightCode", null);
                return string.IsNullOrEmpty(id) ? null : id;
            }
        }

        /// <summary>
        /// Writes the client key text the server sent into the key file for the current
        /// environment, as start-up reads it.
        /// </summary>
        public static void SaveUserKey(string keyData)
        {
            Configuration cfg = Main.config;
            string keyFile = cfg.ConfigEnvironment == DynamicConfig.Release ? "fenvirex.key" : "fenvirex.dev.key";
            using (StreamWriter sw = new StreamWriter(Path.Combine(cfg.AppData, keyFile)))
            {
                sw.Write(keyData);
            }
        }

        /// <summary>
        /// Finds the X-Plane installation folder of the given major version from the
        /// x-plane_install_NN.txt file X-Plane's installer leaves in the user's profile. Returns
        /// an empty string when none of the listed folders exists.
        /// </summary>
        public static string GetXPlanePath(int version)
        {
            string fileName = string.Format("x-plane_install_{0}.txt", version);
            string[] places = new[]
            {
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".x-plane"),
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Library", "Preferences")
            };

            foreach (string place in places)
            {
                string installFile = Path.Combine(place, fileName);
                if (!File.Exists(installFile))
                    continue;

                try
                {
                    foreach (string line in File.ReadAllLines(installFile))
                    {
                        string path = line.Trim();
                        if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
                            return path;
                    }
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
            return string.Empty;
        }

        #endregion

        #region Run-time state

        /// <summary>
        /// The key and salt for the client key, the saved flight files and the registration data.
        /// </summary>
        public byte[] AESKey { get; private set; }
        public byte[] AESSalt { get; private set; }

        /// <summary>
        /// The user's data folder (key file, log, saved flights, virtual airlines).
        /// </summary>
        public string AppData { get; private set; }

        /// <summary>
        /// The folder for data shared by all users (airports, equipment).
        /// </summary>
        public string CommonData { get; private set; }

        /// <summary>
        /// The program's major version and build number.
        /// </summary>
        public ushort Version { get; private set; }
        public ushort Build { get; private set; }

        public bool IsDebug
        {
            get
            {
#if DEBUG
                return true;
#else
                return false;
#endif
            }
        }

        public bool IsWindowsAdmin
        {
            get
            {
                try
                {
                    using (WindowsIdentity id = WindowsIdentity.GetCurrent())
                    {
                        return new WindowsPrincipal(id).IsInRole(WindowsBuiltInRole.Administrator);
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        public DynamicConfig ConfigEnvironment { get; set; }
        public ClientKey Key { get; set; }
        public SystemInfo SysInfo { get; set; }
        public NetworkStatus NetworkValidated { get; set; }
        public bool EvalComplete { get; set; }
        public uint EvalFlights { get; set; }

        /// <summary>
        /// Seconds between logged positions.
        /// </summary>
        public uint PositionInterval { get; set; }

        /// <summary>
        /// The update timing profile chosen for the simulator.
        /// </summary>
        public UpdateProfile Updates { get; set; }

        /// <summary>
        /// Keeps the aircraft's gate position at the end of a flight.
        /// </summary>
        public GatePosition LastPosition { get; } = new GatePosition();

        /// <summary>
        /// The bridge in use.
        /// </summary>
        public Bridge SimBridge { get; set; }

        /// <summary>
        /// Every bridge found at start-up, in the order found.
        /// </summary>
        public IList<Bridge> Bridges
        {
            get { return _bridges.AsReadOnly(); }
        }

        public void AddBridge(Bridge b)
        {
            if (b != null && !_bridges.Contains(b))
                _bridges.Add(b);
        }

        /// <summary>
        /// Returns the first loaded bridge that serves the simulator, or null.
        /// </summary>
        public Bridge FindBridge(SimVersion sim)
        {
            foreach (Bridge b in _bridges)
            {
                IList<SimVersion> sims = b.Simulators;
                if (sims != null && sims.Contains(sim))
                    return b;
            }
            return null;
        }

        private static string GetCommonData()
        {
            // The shared folder is used when it can be made and written; a user without rights
            // there gets a folder in the local profile instead.
            string common = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "fenviRex");
            try
            {
                if (!Directory.Exists(common))
                    Directory.CreateDirectory(common);
                if (CanWrite(common))
                    return common;
            }
            catch (Exception)
            {
            }
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "fenviRex", "Common");
        }

        #endregion

        #region Airports, equipment and virtual airlines

        /// <summary>
        /// True when the cached airport and equipment files are recent enough to skip asking the
        /// server.
        /// </summary>
        public bool IsConfigUpToDate
        {
            get
            {
                string apFile = Path.Combine(CommonData, AIRPORT_FILE), eqFile = Path.Combine(CommonData, EQUIPMENT_FILE);
                if (!File.Exists(apFile) || !File.Exists(eqFile))
                    return false;

                DateTime oldest = DateTime.UtcNow.AddHours(-DATA_MAX_AGE_HOURS);
                return File.GetLastWriteTimeUtc(apFile) > oldest && File.GetLastWriteTimeUtc(eqFile) > oldest;
            }
        }

        /// <summary>
        /// A new list of all airports, sorted by name.
        /// </summary>
        public List<Airport> Airports
        {
            get
            {
                lock (_dataLock)
                {
                    return _airports.Values.OrderBy(a => a.Name ?? string.Empty, StringComparer.OrdinalIgnoreCase).ToList();
                }
            }
        }

        /// <summary>
        /// A new list of all equipment types, sorted by name.
        /// </summary>
        public List<Aircraft> EquipmentTypes
        {
            get
            {
                lock (_dataLock)
                {
                    return _equipment.Values.OrderBy(a => a.Name ?? string.Empty, StringComparer.OrdinalIgnoreCase).ToList();
                }
            }
        }

        /// <summary>
        /// A new list of the virtual airlines, in the order received.
        /// </summary>
        public List<VirtualAirline> VirtualAirlines
        {
            get
            {
                lock (_dataLock)
                {
                    return new List<VirtualAirline>(_vas);
                }
            }
        }

        /// <summary>
        /// Adds an airport, replacing one with the same ICAO code.
        /// </summary>
        public void AddAirport(Airport a)
        {
            if (a == null || string.IsNullOrEmpty(a.ICAO))
                return;

            lock (_dataLock)
            {
                _airports[a.ICAO] = a;
            }
        }

        /// <summary>
        /// Adds an equipment type, replacing one with the same ICAO code.
        /// </summary>
        public void AddEquipment(Aircraft ac)
        {
            if (ac == null || string.IsNullOrEmpty(ac.ICAO))
                return;

            lock (_dataLock)
            {
                _equipment[ac.ICAO.ToUpperInvariant()] = ac;
            }
        }

        /// <summary>
        /// Adds a virtual airline, replacing one with the same id.
        /// </summary>
        public void Add(VirtualAirline va)
        {
            if (va == null)
                return;

            lock (_dataLock)
            {
                _vas.RemoveAll(v => v.ID == va.ID);
                _vas.Add(va);
            }
        }

        public void ClearAirports()
        {
            lock (_dataLock)
            {
                _airports.Clear();
            }
        }

        public void ClearEquipment()
        {
            lock (_dataLock)
            {
                _equipment.Clear();
            }
        }

        public void ClearVirtualAirlines()
        {
            lock (_dataLock)
            {
                _vas.Clear();
            }
        }

        /// <summary>
        /// Finds an airport by ICAO code, or by IATA code for a three-letter code. Returns null
        /// for an empty or unknown code.
        /// </summary>
        public Airport GetAirport(string code)
        {
            if (string.IsNullOrWhiteSpace(code))
                return null;

            code = code.Trim().ToUpperInvariant();
            lock (_dataLock)
            {
                Airport a;
                if (_airports.TryGetValue(code, out a))
                    return a;

                if (code.Length == 3)
                    return _airports.Values.FirstOrDefault(ap => code.Equals(ap.IATA, StringComparison.OrdinalIgnoreCase));
            }
            return null;
        }

        /// <summary>
        /// The airport nearest to a location, or null with no location or no airports.
        /// </summary>
        public Airport GetClosestAiport(GeoLocation loc)
        {
            if (loc == null)
                return null;

            Airport closest = null;
            uint best = uint.MaxValue;
            lock (_dataLock)
            {
                foreach (Airport a in _airports.Values)
                {
                    uint dist = GeoUtils.DistanceFeet(loc, a);
                    if (closest == null || dist < best)
                    {
                        closest = a;
                        best = dist;
                    }
                }
            }
            return closest;
        }

        /// <summary>
        /// Finds an equipment type by ICAO code. With searchName, a code that matches no ICAO code
        /// is also looked for in the type names.
        /// </summary>
        public Aircraft GetEquipment(string code, bool searchName = false)
        {
            if (string.IsNullOrWhiteSpace(code))
                return null;

            code = code.Trim();
            lock (_dataLock)
            {
                Aircraft ac;
                if (_equipment.TryGetValue(code.ToUpperInvariant(), out ac))
                    return ac;

                if (searchName)
                {
                    return _equipment.Values.FirstOrDefault(a => code.Equals(a.Name, StringComparison.OrdinalIgnoreCase))
                        ?? _equipment.Values.FirstOrDefault(a => a.Name != null && a.Name.IndexOf(code, StringComparison.OrdinalIgnoreCase) >= 0);
                }
            }
            return null;
        }

        /// <summary>
        /// Finds a virtual airline by id, or null.
        /// </summary>
        public VirtualAirline GetVA(int id)
        {
            lock (_dataLock)
            {
                return _vas.FirstOrDefault(va => va.ID == id);
            }
        }

        /// <summary>
        /// Replaces the airports with those in the cache file. A missing file leaves the list
        /// empty.
        /// </summary>
        public void LoadAirports()
        {
            XmlDocument doc = LoadFile(Path.Combine(CommonData, AIRPORT_FILE));
            ClearAirports();
            if (doc == null)
                return;

            foreach (XmlNode node in doc.DocumentElement.SelectNodes("airport"))
            {
                Airport a = new Airport
                {
                    ICAO = XMLTools.GetAttr(node, "icao", string.Empty),
                    IATA = XMLTools.GetAttr(node, "iata"),
                    Region = XMLTools.GetAttr(node, "region"),
                    Name = XMLTools.GetValue(node, string.Empty),
                    Latitude = double.Parse(XMLTools.GetAttr(node, "lat", "0"), CultureInfo.InvariantCulture),
                    Longitude = double.Parse(XMLTools.GetAttr(node, "lon", "0"), CultureInfo.InvariantCulture),
                    MaximumRunwayLength = ushort.Parse(XMLTools.GetAttr(node, "maxRunwayLength", "0"), CultureInfo.InvariantCulture),
                    MinimumRunwayLength = ushort.Parse(XMLTools.GetAttr(node, "minRunwayLength", "0"), CultureInfo.InvariantCulture),
                    HasPavedRunways = bool.Parse(XMLTools.GetAttr(node, "pavedRunway", "false")),
                    UTCOffset = int.Parse(XMLTools.GetAttr(node, "utcOffset", "0"), CultureInfo.InvariantCulture)
                };
                AddAirport(a);
            }
        }

        public void SaveAirports()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("airports");
            doc.AppendChild(root);
            foreach (Airport a in Airports)
            {
                XmlElement e = doc.CreateElement("airport");
                e.SetAttribute("icao", a.ICAO);
                if (!string.IsNullOrEmpty(a.IATA))
                    e.SetAttribute("iata", a.IATA);
                if (!string.IsNullOrEmpty(a.Region))
                    e.SetAttribute("region", a.Region);
                e.SetAttribute("lat", a.Latitude.ToString("R", CultureInfo.InvariantCulture));
                e.SetAttribute("lon", a.Longitude.ToString("R", CultureInfo.InvariantCulture));
                e.SetAttribute("maxRunwayLength", a.MaximumRunwayLength.ToString(CultureInfo.InvariantCulture));
                e.SetAttribute("minRunwayLength", a.MinimumRunwayLength.ToString(CultureInfo.InvariantCulture));
                e.SetAttribute("pavedRunway", a.HasPavedRunways ? "true" : "false");
                e.SetAttribute("utcOffset", a.UTCOffset.ToString(CultureInfo.InvariantCulture));
                e.InnerText = a.Name ?? string.Empty;
                root.AppendChild(e);
            }
            SaveFile(doc, Path.Combine(CommonData, AIRPORT_FILE));
        }

        /// <summary>
        /// Replaces the equipment types with those in the cache file.
        /// </summary>
        public void LoadEquipment()
        {
            XmlDocument doc = LoadFile(Path.Combine(CommonData, EQUIPMENT_FILE));
            ClearEquipment();
            if (doc == null)
                return;

            foreach (XmlNode node in doc.DocumentElement.SelectNodes("eq"))
            {
                string code = XMLTools.GetAttr(node, "icao", string.Empty);
                AddEquipment(new Aircraft
                {
                    ICAO = code,
                    Name = XMLTools.GetAttr(node, "name", code),
                    Manufacturer = XMLTools.GetAttr(node, "maker", string.Empty),
                    HighPerformance = bool.Parse(XMLTools.GetAttr(node, "highPerformance", "false"))
                });
            }
        }

        public void SaveEquipment()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("equipment");
            doc.AppendChild(root);
            foreach (Aircraft ac in EquipmentTypes)
            {
                XmlElement e = doc.CreateElement("eq");
                e.SetAttribute("icao", ac.ICAO);
                e.SetAttribute("name", ac.Name ?? ac.ICAO);
                e.SetAttribute("maker", ac.Manufacturer ?? string.Empty);
                e.SetAttribute("highPerformance", ac.HighPerformance ? "true" : "false");
                root.AppendChild(e);
            }
            SaveFile(doc, Path.Combine(CommonData, EQUIPMENT_FILE));
        }

        /// <summary>
        /// Replaces the virtual airlines with those in the cache file. Airports are looked up in
        /// the airport list, so airports should be loaded first.
        /// </summary>
        public void LoadVirtualAirlines()
        {
            XmlDocument doc = LoadFile(Path.Combine(AppData, VA_FILE));
            ClearVirtualAirlines();
            if (doc == null)
                return;

            foreach (XmlNode node in doc.DocumentElement.SelectNodes("va"))
            {
                VirtualAirline va = new VirtualAirline
                {
                    ID = int.Parse(XMLTools.GetAttr(node, "id", "0"), CultureInfo.InvariantCulture),
                    UserID = XMLTools.GetAttr(node, "userID", string.Empty),
                    Name = XMLTools.GetValue(node, string.Empty)
                };
                foreach (XmlNode eq in node.SelectNodes("eq"))
                    va.AddEquipmentCode(XMLTools.GetAttr(eq, "code", string.Empty));
                foreach (XmlNode ap in node.SelectNodes("airport"))
                    va.Add(GetAirport(XMLTools.GetAttr(ap, "icao")));
                Add(va);
            }
        }

        public void SaveVirtualAirlines()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("vas");
            doc.AppendChild(root);
            foreach (VirtualAirline va in VirtualAirlines)
            {
                XmlElement e = doc.CreateElement("va");
                e.SetAttribute("id", va.ID.ToString(CultureInfo.InvariantCulture));
                e.SetAttribute("userID", va.UserID ?? string.Empty);
                e.AppendChild(doc.CreateTextNode(va.Name ?? string.Empty));
                foreach (string code in va.EquipmentCodes)
                {
                    XmlElement eq = doc.CreateElement("eq");
                    eq.SetAttribute("code", code);
                    e.AppendChild(eq);
                }
                foreach (Airport a in va.Airports)
                {
                    XmlElement ap = doc.CreateElement("airport");
                    ap.SetAttribute("icao", a.ICAO);
                    e.AppendChild(ap);
                }
                root.AppendChild(e);
            }
            SaveFile(doc, Path.Combine(AppData, VA_FILE));
        }

        /// <summary>
        /// Reads a cache file. A missing file gives null; an unreadable one is reported and gives
        /// null.
        /// </summary>
        private static XmlDocument LoadFile(string fileName)
        {
            if (!File.Exists(fileName))
                return null;

            try
            {
                XmlDocument doc = new XmlDocument { XmlResolver = null };
                doc.Load(fileName);
                return doc.DocumentElement == null ? null : doc;
            }
            catch (Exception ex)
            {
                Main.LogError(new Error(string.Format("Cannot read {0}", fileName), ex), true);
                return null;
            }
        }

        /// <summary>
        /// Writes a cache file through a temporary file, so a failed write leaves the old file.
        /// </summary>
        private static void SaveFile(XmlDocument doc, string fileName)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                string tmpFile = fileName + ".tmp";
                doc.Save(tmpFile);
                if (File.Exists(fileName))
                    File.Delete(fileName);
                File.Move(tmpFile, fileName);
            }
            catch (Exception ex)
            {
                Main.LogError(new Error(string.Format("Cannot write {0}", fileName), ex), true);
            }
        }

        #endregion
    }
}
