/*
 * Connects to a flight simulator plugin over TCP on port 15560. Commands such as radio, door,
 * pause, fuel and payload changes become XPMessage objects, and position, simulator and aircraft
 * data are read back. Connect starts a receive worker that opens the socket, then polls it and
 * passes the bytes to a PacketReader. Process validates each complete packet and updates the
 * cached position, aircraft info, door flags and version. Send queues outgoing messages for a send
 * worker that starts only when needed, and ProcessACK registers callbacks that Process runs when
 * the matching ACK arrives.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Text;
using System.Net.Sockets;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace FenviRex.XPlane
{
    /// <summary>
    /// Implements Bridge on top of BaseLogger, whose SendLogMessage carries every status, warning
    /// and error this class reports.
    /// </summary>
    public class XPBridge: BaseLogger, Bridge
    {
        /// <summary>
        /// Runs when the plugin acknowledges a message; it takes no arguments, so each anonymous
        /// delegate captures whatever it needs to log or signal.
        /// </summary>
        private delegate void ACKReceipt();
        /// <summary>
        /// Signature shared by the connect and send workers, which are started with BeginInvoke and
        /// get their host or socket from AsyncOperation.UserSuppliedState.
        /// </summary>
        private delegate void WorkerHandler(AsyncOperation asyncOp);

        /// <summary>
        /// Evaluated once when the type is initialized, so SetUTCTime measures every date from
        /// January 1 (UTC) of the year the process started in.
        /// </summary>
        internal static readonly DateTime START_OF_YEAR = new DateTime(DateTime.UtcNow.Year, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        WorkerHandler sendDelegate;
        WorkerHandler openDelegate;
                
        /// <summary>
        /// Process compares this with (Major &lt;&lt; 16) + Minor of the reported simulator
        /// version; 11.20 gives (11 &lt;&lt; 16) + 20, which equals this value.
        /// </summary>
        const int MIN_XP_VERSION = 0xB0014;          // v11.20
        /// <summary>
        /// Plugin versions pack as (Major &lt;&lt; 16) + (Minor &lt;&lt; 8) + Build, so 1.4.4 is
        /// 0x10404; this minimum applies when the plugin reports type GVA.
        /// </summary>
        const int MIN_ACARS_PLUGIN_VERSION = 0x10404;   // v1.4.4        
        /// <summary>
        /// Same packing: 2.2.1 gives 0x20201; this minimum applies to every plugin type other than
        /// GVA.
        /// </summary>
        const int MIN_FENVIREX_PLUGIN_VERFSION = 0x20201; // v2.2.1

        readonly ConnectionStats _stats = new ConnectionStats();
        /// <summary>
        /// Times each pass of the receive loop; its count and total feed Statistics.
        /// </summary>
        readonly TaskTimer _recvSW = TaskTimer.Register(new string[] { "XPBridge", "Receive" });
        readonly TaskTimer _sendSW = TaskTimer.Register(new string[] { "XPBridge", "Send" });

        SimVersion _simVersion;
        /// <summary>
        /// Holds only the bridge assembly version at first; Process replaces the whole object when
        /// SimInfo arrives, so simulator and plugin versions are known only after that.
        /// </summary>
        SimPlatform _platformInfo = new SimPlatform() { BridgeInfo = typeof(XPMessage).Assembly.GetName().Version };
        PluginType _pluginType = PluginType.fenviRex;
        bool _isConnected;
        bool _isRemote;

        /// <summary>
        /// Highest message ID accepted so far; Process rejects lower IDs, and ConnectWorker resets
        /// this to 0 for each new connection.
        /// </summary>
        uint _lastMsgID;

        /// <summary>
        /// A new socket on each Connect, set to null by Disconnect; each send worker gets the
        /// socket current when it was started.
        /// </summary>
        Socket _s;

        public XPBridge() : base("XPBridge")
        {
        }
                
        #region FDR Interface Implementation
        public String Name
        {
            get { return "XPSocket"; }
        }

        public string SimulatorName
        {
            get
            {
                // The generic name covers Invalid and any version not yet reported.
                switch (_simVersion)
                {
                    case SimVersion.XP10: 
                        return "X-Plane 10";
                    case SimVersion.XP11:
                        return "X-Plane 11";
                    default: 
                        return "X-Plane";
                }
            }
        }

        public SimVersion SimulatorVersion
        {
            get { return _simVersion; }
            set { _simVersion = value; }
        }

        public IList<SimVersion> Simulators
        {
            // A new list on each call, so callers cannot change what the bridge reports.
            get { return new List<SimVersion> { SimVersion.XP11 }; }
        }

        public SimPlatform SimPlatformInfo
        {
            get { return _platformInfo; }
        }

        public BridgeStatistics Statistics
        {
            // Count of receive passes and their total time, converted to milliseconds.
            get { return new BridgeStatistics(_recvSW.Count, TaskTimer.ToMillis((long)_recvSW.Total)); }
        }
        


        public bool Connected
        {
            get { return _isConnected; }
        }

        public bool Remote
        {
            get { return _isRemote; }
        }

        /// <summary>
        /// Returns the handle as a uint, where 0 means no matching window.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern uint FindWindow(string szClassName, string szWindowName);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetWindowTextLength", CharSet = System.Runtime.InteropServices.CharSet.Auto, ExactSpelling = false, SetLastError = true)]
        internal static extern int GetWindowTextLength(IntPtr hWnd);

        [System.Runtime.InteropServices.DllImport("User32.dll", EntryPoint = "GetWindowText", CharSet = System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling = false, SetLastError = true)]
        static extern long GetWindowText(IntPtr hwnd, StringBuilder lpString, int cch);


        public bool Running
        {
            get
            {
                // The sim counts as running if a window of the first class exists, or a window of
                // the second class whose title starts with "XP"; an open connection or remote
                // session also counts.
                uint hwndXPlane10 = FindWindow("X-System", null);
                uint hwndXPlane11 = FindWindow("FS98MAIN", null);
                if (hwndXPlane10 == 0 && hwndXPlane11 != 0)
                {
                    // Capacity is the title length plus one for the terminating character
                    // GetWindowText writes.
                    StringBuilder title = new StringBuilder(GetWindowTextLength(new IntPtr(hwndXPlane11)) + 1);
                    GetWindowText(new IntPtr(hwndXPlane11), title, title.Capacity);
                    if (title.ToString().StartsWith("XP"))
                    {
                        hwndXPlane10 = hwndXPlane11;
                    }
                }
                               
                return hwndXPlane10 != 0 || _isConnected || _isRemote;
            }
        }


        AircraftInfo _acInfo;
        PositionData _lastPos;
        
        /// <summary>
        /// One flag per door, indexed 0 to 9; Process passes the array by reference to
        /// ProcessPositionData, which may refresh or replace it.
        /// </summary>
        bool[] _doorStatus = new bool[10];

        public bool Ready
        {
            // Needs both an AircraftInfo and a PositionData message from the plugin; Init and
            // Disconnect clear both again.
            get { return _lastPos != null && _acInfo != null; }
        }

        public bool FailureSupport
        {
            get { return false; }
        }

        public void ToggleExits()
        {
            // Dropped without logging when disconnected.
            if (!_isConnected) return;
            
            // Toggle ALL doors
            XPMessage doorMessage = new XPMessage(XPMessageType.ExitStatus);
            // AircraftExit.All with the flag true addresses every door in one message; the local
            // door flags change only when later position data arrives.
            doorMessage.Add((ushort)AircraftExit.All);
            doorMessage.Add(true);               // Enable doors            

            Send(doorMessage);
            
            // The log line is written only if the plugin acknowledges this message ID.
            ProcessACK(doorMessage.ID, new ACKReceipt(delegate { this.SendLogMessage("Toggled all aircraft doors"); }));
        }

        /// <summary>
        /// Toggles the Specified Door in the current.
        /// </summary>
        /// <param name="exit">Door Index. (0-based, 0-9)</param>
        public void ToggleExit(short exit)
        {
            // Indexes outside 0 to 9, or a closed connection, return without sending.
            if (!_isConnected || exit < 0 || exit > 9) return;
            
            // Requests the inverse of the cached flag; the cache itself is left for incoming
            // position data to update.
            bool isOpen = !_doorStatus[exit];
            XPMessage doorMessage = new XPMessage(XPMessageType.ExitStatus);
            doorMessage.Add((ushort)exit);
            doorMessage.Add(isOpen);                // Enable door            
            Send(doorMessage);

            ProcessACK(doorMessage.ID, new ACKReceipt(delegate { this.SendLogMessage(String.Format("{0} Aircraft Door #{1}",  isOpen? "Opened" : "Closed", exit)); }));
        }

        public bool IsDoorOpen(short exit)
        {
            // Indexes inside the flag array read the cached state; any other value is checked only
            // against AircraftExit.All.
            if ((exit >= 0) && (exit < _doorStatus.Length))
            {
                if (!_isConnected) return false;            // Exit closed if we are not connected
                return _doorStatus[exit];                   // XP exit is open
            }
            else if (exit == (short)AircraftExit.All)       // All Exits
            {
                // For All, any cached open door makes the result true; this branch does not check
                // the connection.
                foreach (bool open in _doorStatus)
                {
                    if (open) return true;
                }
            }

            return false;
        }
        
        public void Failure(string id)
        {
      
        }
        
        /// <summary>
        /// Save the current flight.
        /// </summary>
        public void SaveFlight()
        {
            // Logged as an error and not queued when disconnected.
            if (!_isConnected) { SendLogMessage("Not Connected to X-Plane", LogSeverity.Error); return; }

            XPMessage saveMessage = new XPMessage(XPMessageType.SaveFlight);
            // RestoreFlight sends this same name.
            saveMessage.Add("fenviRex Flight");
            Send(saveMessage);

            ProcessACK(saveMessage.ID, new ACKReceipt(delegate { this.SendLogMessage("Saved flight via Plugin", LogSeverity.Trace); }));
        }

        public bool RestoreFlight()
        {
            if (!_isConnected) { SendLogMessage("Not Connected to X-Plane", LogSeverity.Error); return false; }

            XPMessage restoreMessage = new XPMessage(XPMessageType.RestoreFlight);
            restoreMessage.Add("fenviRex Flight");
            Send(restoreMessage);
            
            // A lock object private to this call; the ACK callback pulses it from the receive
            // thread to wake the wait below.
            object restoreLock = new object();
            ProcessACK(restoreMessage.ID, new ACKReceipt(delegate { lock (restoreLock){ Monitor.PulseAll(restoreLock); } }));
            bool flightLoaded = false;
            lock (restoreLock)
            {
                // HasReceived covers an ACK that arrived, and pulsed, before this thread took the
                // lock; otherwise the call blocks up to 35 seconds and returns false on timeout.
                flightLoaded = _acks.HasReceived(restoreMessage.ID) || Monitor.Wait(restoreLock, 35000, true);
            }

            return flightLoaded;
        }


        /// <summary>
        /// Turns "MHz.fraction" text into hundredths of a MHz. For "118.5" the fraction 5 is scaled
        /// to 50, giving 11850; "118.275" keeps only the first two digits, 27, giving 11827. Text
        /// without a dot or with non-numeric parts fails inside the try and yields 0xFFFF.
        /// </summary>
        static uint ConvertNAVCOM(string freq)
        {
            try
            {
                string[] parts = freq.Split('.');
                ushort fractional = ushort.Parse(parts[1].Length > 2 ? parts[1].Substring(0, 2) : parts[1]);

                // Ensure fractional part is always in hundredths of a MHz
                if(parts[1].Length == 1)
                {
                    fractional *= 10;
                }

                // Whole MHz times 100 plus hundredths.
                return (uint.Parse(parts[0]) * 100) + fractional;
            }
            catch (Exception)
            {
                return 0xFFFF;
            }
        }

        

        public void SetCOM1(string freq)
        {
            XPMessage comMessage = new XPMessage(XPMessageType.RadioFrequency);
            comMessage.Add((ushort)RadioType.COM1);
            comMessage.Add(ConvertNAVCOM(freq));
            // Each RadioFrequency message carries radio type, frequency and course in that order;
            // COM radios send a course of 0.
            comMessage.Add((ushort)0);              // Course (N/A)            
            Send(comMessage);
            ProcessACK(comMessage.ID, new ACKReceipt(delegate { this.SendLogMessage(String.Format("COM1 radio set to {0}", freq)); }));
        }

        public void SetCOM2(string freq)
        {
            XPMessage comMessage = new XPMessage(XPMessageType.RadioFrequency);
            comMessage.Add((ushort)RadioType.COM2);
            comMessage.Add(ConvertNAVCOM(freq));
            comMessage.Add((ushort)0);     // Course (N/A)            
            Send(comMessage);
            ProcessACK(comMessage.ID, new ACKReceipt(delegate { this.SendLogMessage(String.Format("COM2 radio set to {0}", freq)); }));
        }

        public void SetNAV1(string freq, short hdg = -1)
        {
            XPMessage comMessage = new XPMessage(XPMessageType.RadioFrequency);
            comMessage.Add((ushort)RadioType.NAV1);
            comMessage.Add(ConvertNAVCOM(freq));
            // The default hdg of -1 becomes 65535 when cast to ushort.
            comMessage.Add((ushort)hdg);
            Send(comMessage);
            ProcessACK(comMessage.ID, new ACKReceipt(delegate { this.SendLogMessage(String.Format("NAV1 radio set to {0}", freq)); }));
        }

        public void SetNAV2(string freq, short hdg = -1)
        {
            XPMessage comMessage = new XPMessage(XPMessageType.RadioFrequency);
            comMessage.Add((ushort)RadioType.NAV2);
            comMessage.Add(ConvertNAVCOM(freq));
            comMessage.Add((ushort)hdg);
            Send(comMessage);
            ProcessACK(comMessage.ID, new ACKReceipt(delegate { this.SendLogMessage(String.Format("NAV2 radio set to {0}", freq)); }));
        }

        public void SetNAV1(double freq, short hdg)
        {
            // Two decimals in the invariant culture keep the dot that ConvertNAVCOM splits on,
            // whatever the local culture; 110.5 becomes "110.50".
            SetNAV1(freq.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture), hdg);
        }

        public void SetNAV2(double freq, short hdg)
        {
            SetNAV2(freq.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture), hdg);
        }

        public void SetADF1(string freq)
        {
            XPMessage comMessage = new XPMessage(XPMessageType.RadioFrequency);
            comMessage.Add((ushort)RadioType.ADF1);
            // Whole numbers get ".0" appended so they parse; "350" becomes "350.0" and converts to
            // 35000.
            comMessage.Add(ConvertNAVCOM(freq.Contains(".") ? freq : freq + ".0")); // kHz are typed whole, as FSUIPC takes them
            comMessage.Add((ushort)0);     // Course (N/A)            
            Send(comMessage);
            ProcessACK(comMessage.ID, new ACKReceipt(delegate { this.SendLogMessage(String.Format("ADF1 radio set to {0}", freq)); }));
        }

        public void SetXPDR(string code)
        {
            StringBuilder cleanCode = new StringBuilder();

            // Sanity Check Transponder Code
            for (short i = 0; i < code.Length; i++)
            {
                // Keeps only digits 0 to 7: "12-34" becomes "1234", while "1289" becomes "12" and
                // fails the length check below.
                if ("01234567".IndexOf(code[i])>-1) cleanCode.Append(code[i]); 
               
            }
            // Checked on the filtered digits, so input such as "75x00" is refused too.
            if ("7500".Equals(cleanCode.ToString()))
            {
                SendLogMessage("Cannot set transponder to 7500", LogSeverity.Error);
                return;
            }
            if (cleanCode.Length != 4)
            {
                SendLogMessage(String.Format("Invalid transponder code - {0}", cleanCode), LogSeverity.Error);
                return;
            }

            XPMessage comMessage = new XPMessage(XPMessageType.RadioFrequency);
            comMessage.Add((ushort)RadioType.XPDR);
            // The four digits are parsed as a decimal number, so "1234" is sent as 1234; no ACK
            // callback is registered for this message.
            comMessage.Add(UInt16.Parse(cleanCode.ToString())); 
            comMessage.Add((ushort)0);     // Course (N/A)            
            Send(comMessage);
            SendLogMessage(String.Format("Set transponder code to {0}", cleanCode), LogSeverity.Info);

        }

        public void Ident()
        {
            XPMessage comMessage = new XPMessage(XPMessageType.Transponder);
            comMessage.Add((ushort)TransponderState.Ident);
            // Ident sends true with the Ident state, while the TX setter sends false with the
            // chosen state.
            comMessage.Add(true);            
            Send(comMessage);
        }
        
        public TransponderState TX
        {            
            // Reports Standby until the first position message arrives.
            get { return _lastPos == null ? TransponderState.Standby: _lastPos.TXState;  }
            set {
                XPMessage comMessage = new XPMessage(XPMessageType.Transponder);
                comMessage.Add((ushort)value);
                comMessage.Add(false);
                Send(comMessage);           
            }
        }

        public void PlaySound(string name)
        {
            XPMessage soundMessage = new XPMessage(XPMessageType.PlaySound);
            soundMessage.Add(name);
            Send(soundMessage);
        }


        public void SetUTCTime(DateTime dt)
        {
            // Example: February 2 at 06:30:00 UTC gives 32 whole days and 6*3600 + 30*60 = 23400
            // seconds; Hours, Minutes and Seconds are the span's time-of-day parts.
            TimeSpan durationInYear = dt - START_OF_YEAR;
            uint zTime = (uint)(durationInYear.Hours * 3600 + durationInYear.Minutes * 60 + durationInYear.Seconds);
            uint zDays = (uint)durationInYear.TotalDays;

            XPMessage timerMessage = new XPMessage(XPMessageType.SetTime);
            timerMessage.Add(zTime);
            timerMessage.Add(zDays);
            Send(timerMessage);
        }
        
   
        /// <summary>
        /// Enables or disables pausing of the sim
        /// </summary>
        public bool Paused
        {
            get { return _lastPos != null && _lastPos.Paused; }
            set                 
            {
                XPMessage pauseMessage = new XPMessage(XPMessageType.SetSimulatorRate);
                // True sends rate 0 and false sends rate 1, through the message type CheckSimRate
                // also uses.
                pauseMessage.Add(value? (ushort)0 : (ushort)1);
                Send(pauseMessage);
                ProcessACK(pauseMessage.ID, new ACKReceipt(delegate { this.SendLogMessage(String.Format("Toggled Pause {0}",  value? "ON":"OFF"), LogSeverity.Error); }));
            }
        }
        

        public bool CrashDetection
        {
            set
            {
                XPMessage crashMessage = new XPMessage(XPMessageType.SetCrashDetect);
                crashMessage.Add(value);
                Send(crashMessage);
            }
        }

        public bool ParkingBrake
        {
            set
            {
                XPMessage brakeMessage = new XPMessage(XPMessageType.SetParkingBrake);
                brakeMessage.Add(value);
                Send(brakeMessage);
            }
        }
        
        public void CheckSimRate(int minRate, int maxRate)
        {
            // Needs position data, since the current rate comes from it.
            if (_lastPos == null) return;

            // At most one bound is corrected per call; a rate inside [minRate, maxRate] sends
            // nothing.
            if (_lastPos.SimRate < minRate)
            {
                XPMessage msgSet = new XPMessage(XPMessageType.SetSimulatorRate);
                msgSet.Add((ushort)minRate);
                Send(msgSet);
                SendLogMessage(String.Format("Resetting sim rate from {0}x to {1}x", _lastPos.SimRate, minRate), LogSeverity.Error);
                ProcessACK(msgSet.ID, new ACKReceipt(delegate { this.SendLogMessage(String.Format("Reset sim rate from {0}x to {1}x", _lastPos.SimRate, minRate), LogSeverity.Error); }));
            }
            else if (_lastPos.SimRate > maxRate)
            {
                XPMessage msgSet = new XPMessage(XPMessageType.SetSimulatorRate);
                msgSet.Add((ushort)maxRate);
                Send(msgSet);
                SendLogMessage(String.Format("Resetting sim rate from {0}x to {1}x", _lastPos.SimRate, maxRate), LogSeverity.Error);
                ProcessACK(msgSet.ID, new ACKReceipt(delegate { this.SendLogMessage(String.Format("Reset sim rate from {0}x to {1}x", _lastPos.SimRate, maxRate), LogSeverity.Error); }));
            }
        }

        public ushort PassengerCount
        {
            set
            {
                XPMessage load = new XPMessage(XPMessageType.WeightStations);
                // WeightStations messages start with an operation code and a flag, then that
                // operation's data; here the data is the single count.
                load.Add((ushort)PayloadOperation.PassengerCount);
                load.Add(true);
                load.Add(value);
               
                Send(load);
            }
        }

        
        public IDictionary<Tank, uint> FuelTanks         
        {
            get {
                Dictionary<Tank, uint> rt = new Dictionary<Tank, uint>();
                // Reads _acInfo, so aircraft info must already have arrived; the uint cast
                // truncates amounts to whole units.
                foreach(Tank t in _acInfo.Tanks)
                    rt[t] = (uint)_acInfo.GetTank(t).Amount;

                return rt;
            }
            set
            {
                XPMessage load = new XPMessage(XPMessageType.WeightStations);
                load.Add((ushort)PayloadOperation.Fuel);
                load.Add(true);
                // The count written is the dictionary's entry count; index and amount pairs follow
                // only for tanks that resolve to an XPFuelTank.
                load.Add((ushort)value.Count);

                foreach (Tank t in value.Keys)
                {
                    XPFuelTank tank = _acInfo.GetTank(t) as XPFuelTank;
                    if (tank != null)
                    {
                        load.Add(tank.Index);
                        load.Add(value[t]);
                    }
                }
                Send(load);
            }
        }


        public void ShowMessage(string msg, bool doScroll, int delay)
        {
            XPMessage simMsg = new XPMessage(XPMessageType.SimMessage);        // Set Sim Message Window
            // Delay is capped at 20 seconds.
            simMsg.Add(Math.Min((ushort)20, (ushort)delay));                   // 20 Second Message Delay Max
            simMsg.Add(doScroll);                                              // Scrolling Message
            simMsg.Add(msg);
            Send(simMsg);
        }


        public IList<PayloadStation> PayloadStations
        {
            get
            {
                // A read-only copy, so callers cannot change the stations held in _acInfo.
                return new List<PayloadStation>(_acInfo.PayloadStations).AsReadOnly();
            }
            set
            {
                double paxWeight = 0.0, cargoWeight = 0.0;

                // The plugin receives only two totals; stations of any type other than Passenger
                // or Cargo are left out.
                foreach (PayloadStation eaWeight in value)
                {
                    // We need to split out passenger and cargo weight
                    if (eaWeight.Type == PayloadType.Passenger)
                    {
                        paxWeight += eaWeight.Weight;
                    }
                    else if (eaWeight.Type == PayloadType.Cargo)
                    {
                        cargoWeight += eaWeight.Weight;
                    }
                }

                Console.WriteLine("Loading " + paxWeight.ToString("##0.00") + " pax, " + cargoWeight.ToString("##0.00") + " cargo");

                XPMessage load = new XPMessage(XPMessageType.WeightStations);
                load.Add((ushort)PayloadOperation.Payload);
                load.Add(true);
                load.Add(paxWeight);
                load.Add(cargoWeight);

                Send(load);
            }

        }



        public PositionData CurrentPosition
        {
            get { return _lastPos; }
        }

        public AircraftInfo AircraftInformation
        {
            get { return _acInfo; }
        }
        #endregion

        #region Connection Processing
        /// <summary>
        /// Records IDs sent in expectation of an ACK and the ACKs received; Disconnect clears it.
        /// </summary>
        readonly ACKBuffer _acks = new ACKBuffer();
        /// <summary>
        /// Command threads write here and the receive thread reads, so registrations and lookups
        /// lock the dictionary.
        /// </summary>
        readonly Dictionary<uint, ACKReceipt> _ackDelegates = new Dictionary<uint, ACKReceipt>();

        /// <summary>
        /// Synchronized because command threads enqueue while the send worker dequeues.
        /// </summary>
        readonly Queue outData = Queue.Synchronized(new Queue());
        /// <summary>
        /// Set by ConnectCallback once EndConnect succeeds; ConnectWorker waits on it for up to 2.5
        /// seconds and Connect for up to 50 ms.
        /// </summary>
        ManualResetEvent connectDone = new ManualResetEvent(false);
        /// <summary>
        /// Set by Send and Disconnect to wake a send worker idling on an empty queue.
        /// </summary>
        ManualResetEvent dataReady = new ManualResetEvent(false);

        private void ConnectCallback(IAsyncResult result)
        {
            try
            {
                Socket client = result.AsyncState as Socket;
                if (client != null)
                {
                    // EndConnect throws when the connection failed, so connectDone is set only on
                    // success and ConnectWorker times out otherwise.
                    client.EndConnect(result);
                    connectDone.Set();
                }
            }
            catch (Exception ex)
            {
                SocketException seSquared = ex as SocketException;
                // Exceptions that are not SocketException give a null code and are always logged.
                SocketError? seCode = seSquared == null ? null : (SocketError?)seSquared.ErrorCode;
                // Bit of an antipattern here, but given that the underlying Socket API is not strictly typed/enum-based, this is really
                // the only way I could think to do this sanely.
                if (seCode != SocketError.ConnectionRefused && seCode != SocketError.TimedOut)  
                {
                    // Refused and timed-out attempts are not logged, so repeated attempts while
                    // nothing listens on the port stay quiet.
                    SendLogMessage(String.Format("{0} {1}", seCode, ex.Message), LogSeverity.Error, ex);
                }
            }
        }

        /// <summary>
        /// The send worker clears sendAsyncOp as it exits, so this is true only while one is
        /// running.
        /// </summary>
        bool SendWorkerAlive { get { return sendAsyncOp != null; } }

        /// <summary>
        /// Sends queued messages one at a time. It stops when the queue stays empty for 15 seconds,
        /// a non-WouldBlock error occurs or the cancel flag is set, then clears sendAsyncOp so the
        /// next Send starts a new worker.
        /// </summary>
        private void SendWorker(AsyncOperation asyncOp)
        {
            Socket s = asyncOp.UserSuppliedState as Socket;
            uint errCount = 0;

            XPMessage d = outData.Count > 0 ? outData.Dequeue() as XPMessage : null;
            while (d != null && Interlocked.Read(ref iUserCancel) == 0)
            {
                _sendSW.Start();
                try
                {
                    // Try to write the message, up to 3 times if necessary
                    int totalSent = 0, writeCount = 0;
                    int totalSize = d.Size;
                    byte[] buffer = d.Message;
                    // Each pass waits up to POLL_INTERVAL for the socket to be writable and stops
                    // after three Send calls or once totalSent reaches the message size.
                    while (s.Poll(POLL_INTERVAL, SelectMode.SelectWrite) && (writeCount < 3) && totalSent < totalSize)
                    {
                        totalSent += s.Send(buffer);
                        writeCount++;
                    }
                    _stats.BytesOut += totalSent;

                    // A write finished in fewer than three calls resets errCount; reaching ten
                    // raises WouldBlock.
                    if (writeCount < 3)
                    {
                        errCount = 0;
                    }
                    else if (writeCount > 5)
                    {
                        errCount++;
                    }

                    if (errCount == 10)
                    {
                        // Caught below: WouldBlock is logged as a warning and d is kept, so the
                        // same message is tried again.
                        throw new SocketException((int)SocketError.WouldBlock);
                    }
                    SendLogMessage(String.Format("Wrote {0} bytes ({1}) to X-Plane", totalSent, d.Type), LogSeverity.Trace);
                    _stats.MessagesOut++;
                    _sendSW.Stop();

                    if ((outData.Count == 0))
                    {
                        // With the queue empty the worker waits up to 15 seconds for Send to set
                        // dataReady; if nothing arrives, d becomes null and the loop ends.
                        dataReady.Reset(); dataReady.WaitOne(15000);
                    }
                    d = outData.Count > 0 ? outData.Dequeue() as XPMessage : null;
                }
                catch (Exception e)
                {
                    SocketException se = e as SocketException;
                    if (se != null && se.ErrorCode == (int)SocketError.WouldBlock)
                    {
                        SendLogMessage(e.Message, LogSeverity.Warning);                        
                    }
                    else
                    {
                        SendLogMessage(String.Format("{0} {1}", e.GetType().Name, e.Message), LogSeverity.Error, e);
                        // Any other error drops the current message and ends the worker.
                        d = null;
                    }
                    errCount = 0;
                    _sendSW.Stop();
                }
            }

            SendLogMessage("SendWorker shut down", LogSeverity.Trace);
            sendAsyncOp = null;
        }

        /**
         * Thread worker that connects to X-Plane.  This approach here is to keep it simple when the simulator is not online.
         * Once we connect to the simulator, the read loop runs at a regular interval, every POLL_INTERVAL microseconds 
         * with a 8192 byte (8K) buffer.   We try to keep the size of each of our packets down so that we can keep the 
         * TCP overhead down.
         */
        private void ConnectWorker(AsyncOperation asyncOp)
        {
            // The host comes from the operation state that Connect created; null or empty means
            // localhost.
            string server = asyncOp.UserSuppliedState as string;
            if(String.IsNullOrEmpty(server))
            {
                server = "localhost";
            }

            Socket s = _s;
            uint errCount = 0;
            try
            {
                SendLogMessage(String.Format("Connecting to {0}:{1}", server, PORT), LogSeverity.Trace);
                _isRemote = false;

                TaskTimer taskTimer = new TaskTimer();                
                taskTimer.Start();
                s.BeginConnect(server, PORT, new AsyncCallback(ConnectCallback), s);
                // Waits up to 2.5 seconds for ConnectCallback; on timeout the catch below clears
                // receiveAsyncOp and the worker ends without reading.
                _isConnected = connectDone.WaitOne(2500, false);
                if(!_isConnected) throw new TimeoutException("Connection timed out");

                SendLogMessage(String.Format("Connected in {0}ms", TaskTimer.ToMillis(taskTimer.Stop())), LogSeverity.Trace);                
                // Remote is set only after a successful connect, from whether the host is local.
                _isRemote = !NetworkUtils.IsLocal(server);
                s.ReceiveBufferSize = 8192; s.SendBufferSize = 2048;
                s.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontLinger, true);
                s.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
                s.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug, true);
                // Assumed until SimInfo reports the actual major version.
                _simVersion = SimVersion.XP11;
            }                        
            catch (Exception e)
            {
                SendLogMessage(e.Message, LogSeverity.Error);
                receiveAsyncOp = null;
                return;
            }
            finally
            {
                // Runs after success and failure alike, so the connecting counter Connect raised
                // is always reset.
                Interlocked.Exchange(ref iConnecting, 0);
                Thread.Sleep(0);
            }

            // Just create a buffer once
            byte[] buffer = new byte[8192];
            // Reassembles packets across reads, since one Receive may hold part of a packet or
            // several packets.
            PacketReader pr = new PacketReader(12, 2, 8);
            
            // Each connection starts sequence checking from zero, so IDs from a previous session
            // do not cause rejections.
            _lastMsgID = 0;
            
            // Ends on disconnect, cancel, or once errCount exceeds 3, that is at the fourth caught
            // exception.
            while (_isConnected && Interlocked.Read(ref iUserCancel) == 0 && errCount <= 3)
            {
                try
                {
                    // Wait until there is data to read
                    bool found = false;
                    // Polls in POLL_INTERVAL steps, so the cancel flag and connection state are
                    // rechecked about every 0.325 s while idle.
                    while (!found && iUserCancel == 0 && _isConnected)
                    {
                        found = s.Poll(POLL_INTERVAL, SelectMode.SelectRead);
                    }

                    _recvSW.Start();
                    if (Interlocked.Read(ref iUserCancel) == 0 && _isConnected)
                    {
                        int ret = 0;
                        do
                        {
                            // A read that fills all 8192 bytes loops to read again; a shorter read
                            // ends the inner loop.
                            ret = s.Receive(buffer);
                            if (ret > 0)
                            {
                                _stats.BytesIn += (uint)ret;
                                pr.Write(buffer, 0, ret);
                                // Complete packets are handled as soon as they are available;
                                // partial bytes stay in the reader for the next read.
                                while (pr.HasCompletePacket)
                                {
                                    byte[] message = null;
                                    try
                                    {
                                        message = pr.GetPacket();
                                        Process(message);
                                    }
                                    catch (InvalidOperationException ioe)
                                    {
                                        // Process throws InvalidOperationException on validation
                                        // failures; the packet is logged in hex and the loop goes
                                        // on to the next packet.
                                        SendLogMessage(ioe.Message, LogSeverity.Warning, ioe);
                                        if (message != null)
                                        {
                                            SendLogMessage(BitConverter.ToString(message), LogSeverity.Trace);
                                        }
                                        else break;     // GetPacket refused the data; it stays for the next read
                                    }
                                    catch (Exception ex)
                                    {
                                        SendLogMessage(String.Format("Error parsing message from X-Plane - {0}", ex.Message), LogSeverity.Error, ex);
                                        // Any other parsing error discards everything buffered in
                                        // the reader.
                                        pr.Reset();
                                    }
                                }
                            }
                            else
                            {
                                // A zero-byte read means the peer closed the connection.
                                SendLogMessage("Read 0 bytes, disconnecting", LogSeverity.Trace);
                                _isConnected = false;
                            }
                        } while (ret == buffer.Length);     // Loop around to read more if we have them, up to 8K at once
                    }
                    _recvSW.Stop();
                }
                catch (SocketException se)
                {
                    errCount++;
                    // Reset and not-connected errors end the loop at once; other socket errors
                    // count toward the error limit and reading resumes.
                    SocketError er = (SocketError)se.ErrorCode;
                    if (er == SocketError.ConnectionReset || er == SocketError.NotConnected)
                    {
                        _isConnected = false;
                    }

                    SendLogMessage(String.Format("{0} {1}", se.ErrorCode, se.Message), LogSeverity.Error);
                    continue;
                }
                catch (Exception e)
                {
                    errCount++;
                    SendLogMessage(e.Message, LogSeverity.Error, e);
                    continue;
                }
                finally
                {
                    _recvSW.Stop();
                }
            }

            SendLogMessage("Read thread shutdown", LogSeverity.Trace);
            // Cleared before Disconnect, whose wait loop would otherwise count this worker as
            // still alive.
            receiveAsyncOp = null;
            Disconnect();
        }

        /// <summary>
        /// Checks a 2-byte header at offset 0, a 4-byte message ID at 2, a 2-byte type at 6, a
        /// 4-byte payload size at 8 and a 2-byte footer at the end, then dispatches by type. Every
        /// check throws InvalidOperationException on failure, which ConnectWorker logs before it
        /// moves on.
        /// </summary>
        private void Process(byte[] msg)
        {
            ushort header = BitConverter.ToUInt16(msg, 0);
            if (header != 47678)
            {
                throw new InvalidOperationException(String.Format("Bad Header - got {0}, expected {1}", header, (ushort)47678));
            }

            ushort footer = BitConverter.ToUInt16(msg, msg.Length - 2);
            if (footer != 43985)
            {
                throw new InvalidOperationException(String.Format("Bad Footer - got {0}, expected {1}", footer, (ushort)43985));
            }

            uint msgID = BitConverter.ToUInt32(msg, 2);            
            // IDs must not decrease; a repeated ID is accepted.
            if (_lastMsgID > msgID)
            {
                throw new InvalidOperationException(String.Format("Out of sequence message, ID={0}, last={1}", msgID, _lastMsgID));
            }

            uint size = BitConverter.ToUInt32(msg, 8);
            // Size must be at least 4 and no larger than the packet.
            if (size < 4 || size > msg.Length)
            {
                throw new InvalidOperationException(String.Format("Invalid payload size - {0}, length={1}", size, msg.Length));
            }
            // Recorded only after every check passes, so a rejected packet leaves the sequence
            // unchanged.
            _lastMsgID = msgID;

            XPMessageType msgType = (XPMessageType)BitConverter.ToUInt16(msg, 6);
            PluginMessageReader br = new PluginMessageReader(msg);

            switch (msgType)
            {
                case XPMessageType.PositionData:
                    PositionData lastPos = XPMessage.ProcessPositionData(br, _acInfo, ref _doorStatus);

                    // If the sim crashed on December 31 at 11:59:59, we need to add 1 year the last time
                    if (lastPos.SimTime < (_lastPos?.SimTime.AddMonths(-6) ?? DateTime.MinValue))
                    {
                        // Example: a previous time of July 10 and a new time of January 2 of that
                        // year are more than six months apart, so this gives January 2 of the next
                        // year. With no previous position, MinValue makes the check false.
                        lastPos.SimTime = lastPos.SimTime.AddYears(1);
                    }
                    _lastPos = lastPos;

                    break;
                case XPMessageType.SimInfo:                    
                    // Also sets _pluginType, which chooses the plugin minimum below.
                    _platformInfo = XPMessage.ProcessSimInfo(br, out _pluginType);
                    Version xpVer = _platformInfo.VersionInfo;
                    Version plugVer = _platformInfo.PluginInfo;

                    // Any major version other than 10 or 11 is Invalid.
                    _simVersion = (xpVer.Major == 11) ? SimVersion.XP11 : xpVer.Major == 10 ? SimVersion.XP10 : SimVersion.Invalid;

                    // If we are running older software, disconnect
                    int minPlugVer = (_pluginType == PluginType.GVA) ? MIN_ACARS_PLUGIN_VERSION : MIN_FENVIREX_PLUGIN_VERFSION; 
                    // Example: 11.50 gives (11 << 16) + 50, above the minimum, while 11.10 falls
                    // below and disconnects; plugin 2.1.9 packs to 0x20109, below 0x20201.
                    int xpNum = (xpVer.Major << 16) + (xpVer.Minor);
                    int plugNum = (plugVer.Major << 16) + (plugVer.Minor << 8) + (plugVer.Build);
                    if (xpNum < MIN_XP_VERSION)
                    {
                        Version minXPVer = new Version(11, 20);
                        SendLogMessage(String.Format("fenviRex requires v{0} of X-Plane or newer. You are using v{1}.", minXPVer, xpVer), LogSeverity.Error);
                        Disconnect();
                        return;
                    }
                    else if (plugNum < minPlugVer)
                    {
                        // Unpacks the minimum for the message, so 0x20201 prints as 2.2.1.
                        Version minPlugin = new Version(minPlugVer >> 16, (minPlugVer >> 8) & 0xFF, minPlugVer & 0xFF);                       
                        SendLogMessage(String.Format("{0} requires v{1} of the {3} X-Plane plugin or newer. You are using v{2}.", SimulatorName, minPlugin, _platformInfo.PluginInfo, _pluginType), LogSeverity.Error);
                        Disconnect();
                        return;
                    }
                    SendLogMessage(String.Format("{0} X-Plane plugin v{1} detected", _pluginType, _platformInfo.PluginInfo), LogSeverity.Info);
                    SendLogMessage(String.Format("Connected to X-Plane {0}.{1} ({2}-bit)", xpVer.Major, xpVer.Minor.ToString("00"), _platformInfo.Is64Bit?64:32), LogSeverity.Info);
                    break;
                case XPMessageType.AircraftInfo:
                    // Replaces the aircraft info whole, then traces every station and tank.
                    _acInfo = XPMessage.ProcessAircraftInfo(br);
                    foreach (PayloadStation station in _acInfo.PayloadStations)
                    {
                        SendLogMessage(String.Format("Station = {0}", station), LogSeverity.Trace);
                    }
                    foreach(Tank t in _acInfo.Tanks)
                    {
                        SendLogMessage(String.Format("Tank {0} = {1}", t, _acInfo.GetTank(t)), LogSeverity.Trace);
                    }
                    break;
                case XPMessageType.ACK:
                    uint ackID = XPMessage.ProcessACK(br);
                    SendLogMessage(String.Format("Received ACK for {0}", ackID), LogSeverity.Trace);
                    // Recorded before the callback lookup, so a ProcessACK call that registers
                    // late still sees the ACK as received.
                    _acks.Receive(ackID);

                    ACKReceipt rcpt;
                    bool hasReceipt;
                    lock (_ackDelegates)
                        hasReceipt = _ackDelegates.TryGetValue(ackID, out rcpt);
                    if (hasReceipt)
                    {
                        // Runs on the receive thread outside the lock; the entry stays until
                        // Disconnect clears the table.
                        rcpt();
                    }
        
                    break;
                default:
                    // Unknown types are handled like validation failures.
                    throw new InvalidOperationException(String.Format("Unknown messgae type - {0}", msgType));
            }
        }

        bool ReceiveWorkerAlive { get { return receiveAsyncOp != null; } }
        #endregion



        #region Bridge Implementation
        /// <summary>
        /// Clears cached aircraft and position data, so Ready is false until both arrive again.
        /// </summary>
        public void Init()
        {
            // Cleanup old information
            _acInfo = null;
            _lastPos = null;                       

            SendLogMessage(String.Format("Initialized {0}", this.Name), LogSeverity.Trace);
        }
        
        public void Dispose()
        {
            if (this.Connected)
            {
                this.Disconnect();
            }

            ((Component)this).Dispose();
        }


        /// <summary>
        /// Socket.Poll takes its timeout in microseconds.
        /// </summary>
        const int POLL_INTERVAL = 325000;          // .325s in Micro-seconds
        const int MAX_ERRORS = 3;
        const int PORT = 15560;
        public void Connect(string host = null)
        {
            _isConnected = false;
            // A new socket each call, since Disconnect closes the previous one.
            _s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            connectDone.Reset();
            
            Interlocked.Increment(ref iConnecting);
            // Clears the cancel flag a previous Disconnect set; otherwise the new workers would
            // exit at once.
            Interlocked.Exchange(ref iUserCancel, 0);

            // The host reaches ConnectWorker as the operation's user state; a non-null
            // receiveAsyncOp marks the receive worker as alive.
            receiveAsyncOp = AsyncOperationManager.CreateOperation(host);
            openDelegate = new WorkerHandler(ConnectWorker);
            openDelegate.BeginInvoke(receiveAsyncOp, null, null);
            
            // The short wait only logs a warning; the connection carries on in the background and
            // Connected shows the result.
            if (!connectDone.WaitOne(50))
            {
                SendLogMessage("Taking over 50ms to connect", LogSeverity.Warning);
            }
        }

        public void Disconnect()
        {
            try
            {
                SendLogMessage("Disconnecting from X-Plane", LogSeverity.Trace);
                // Both workers check this flag on every loop pass.
                Interlocked.Exchange(ref iUserCancel, 1);
                Interlocked.Exchange(ref iConnecting, 0);

                // Disconnect logic here
                _ackDelegates.Clear();
                _acks.Clear();
                outData.Clear();
                // Wakes an idle send worker so that it finds the queue empty and exits.
                if (!dataReady.SafeWaitHandle.IsClosed) dataReady.Set();

                if (_s != null && _s.Connected)
                {
                    _s.Shutdown(SocketShutdown.Both);
                    _s.Close();
                }

                // Yield 1.25s waiting for everyone to finish
                for (int t = 0; (SendWorkerAlive || ReceiveWorkerAlive) && t < 1250; t += 50) Thread.Sleep(50);

                SendLogMessage(String.Format("Disconnected. SendWorker = {0}, RecvWorker = {1}", SendWorkerAlive, ReceiveWorkerAlive), LogSeverity.Trace);
            }
            catch (Exception e)
            {
                SendLogMessage(String.Format("Error disconnecting - {0}", e.Message), e is SocketException ? LogSeverity.Warning : LogSeverity.Error, e as SocketException);
            }
            finally
            {
                // Runs even if shutdown threw, so the bridge always ends disconnected with cached
                // data cleared.
                _isConnected = false;
                _lastPos = null;
                _acInfo = null;

                _s = null;
            }
        }

        AsyncOperation receiveAsyncOp;
        AsyncOperation sendAsyncOp;
        long iUserCancel;
        long iConnecting;
        
        private void Send(XPMessage msg)
        {
            if(!this.Connected)
            {
                // With a debugger attached, sending while disconnected throws; otherwise the
                // message is logged as a warning and dropped.
                if (Debugger.IsAttached) throw new InvalidAsynchronousStateException("Not Connected");
                else SendLogMessage(String.Format("Connection Closed sending {0}", msg.Type), LogSeverity.Warning);

                return;
            }

            // Queued and signalled before the worker check, so a running worker picks the message
            // up either in its current loop or after its wait.
            outData.Enqueue(msg);
            dataReady.Set();

            // The lock stops concurrent callers from starting two send workers.
            lock (this)
            {
                if (sendAsyncOp == null)
                {
                    sendAsyncOp = AsyncOperationManager.CreateOperation(_s);
                    sendDelegate = new WorkerHandler(SendWorker);
                    sendDelegate.BeginInvoke(sendAsyncOp, null, null);
                    SendLogMessage("SendWorker Started", LogSeverity.Trace);
                }
            }
        }

        /// <summary>
        /// Callers pass a message's ID after sending it. The ID is recorded as awaited and any
        /// callback is stored for Process to run when the ACK arrives.
        /// </summary>
        void ProcessACK(uint id, ACKReceipt rcpt = null)        
        {
            _acks.Queue(id);
            if (rcpt != null)
            {
                lock (_ackDelegates)
                    _ackDelegates[id] = rcpt;
                // The ACK may have come back before the callback was registered.
                if (_acks.HasReceived(id))
                    rcpt();
            }
        }
        #endregion
    }
}
