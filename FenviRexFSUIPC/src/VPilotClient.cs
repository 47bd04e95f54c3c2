/*
 * Links this program to a vPilot plugin through three named memory-mapped files: a data block and
 * a message block that are read, and a command block that is written. The read and send methods
 * use the view streams that Open creates, and Open sets Connected, which IsPluginRunning and
 * Dispose check. Reads take the shared _lockMM mutex. Writes take _lockCMD and then signal
 * _triggerCMD so the other side knows a command is waiting. A block that does not begin with
 * HEADER is treated as not yet written, and ReadData caches the latest snapshot in _lastData for
 * CanSendCommands.
 */
using System;
using System.Collections.Generic;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;
using System.Threading;

namespace FenviRex.FSUIPC
{
    /// <summary>
    /// Reads data and messages from the vPilot plugin and sends commands to it
    /// </summary>
    /// <seealso cref="Loggable" />
    internal class VPilotClient : IDisposable, Loggable
    {
        #region Constants

        /// <summary>
        /// Marker expected in the first four bytes of the data and message blocks and written at
        /// the start of every command; a mismatch means the block holds no valid content.
        /// </summary>
        const int HEADER = 16842477;
        /// <summary>
        /// Sizes come from the marshalled layouts, so changing field order or types in VPilotData
        /// or VPilotMessage changes how many bytes each read consumes.
        /// </summary>
        private static readonly int DATA_SIZE = Marshal.SizeOf(typeof(VPilotData));
        private static readonly int MSG_SIZE = Marshal.SizeOf(typeof(VPilotMessage));

        #endregion

        #region MemoryMappedFiles

        /// <summary>
        /// Handles to the three named shared blocks; Open creates or opens them and Close disposes
        /// them.
        /// </summary>
        private MemoryMappedFile dataView;
        private MemoryMappedFile msgView;
        private MemoryMappedFile cmdView;

        /// <summary>
        /// Streams over each whole block; every read or write first resets Position to zero because
        /// the same stream is reused across calls.
        /// </summary>
        private MemoryMappedViewStream dvs;
        private MemoryMappedViewStream mvs;
        private MemoryMappedViewStream cvs;

        #endregion

        /// <summary>
        /// Stays at its default, with every flag false, until the first read that finds a valid
        /// header.
        /// </summary>
        private VPilotData _lastData;

        /// <summary>
        /// If there is an active connection to the memory-mapped file
        /// </summary>
        public bool Connected { get; private set; } = false;

        /// <summary>Invokes a Facility LogEntry event</summary>
        public event LogEntryEventHandler LogEntry;

        #region Mutexes

        /// <summary>
        /// The Global prefix makes these named mutexes visible system-wide, so other processes,
        /// including the plugin, can share them.
        /// </summary>
        private readonly Mutex _lockMM = new Mutex(false, "Global\\gva.acars.vpilot.mm");
        private readonly Mutex _lockCMD = new Mutex(false, "Global\\gva.acars.vpilot.cmd");
        /// <summary>
        /// Auto-reset event set after each command write; each Set releases one waiter and then
        /// resets itself.
        /// </summary>
        private readonly EventWaitHandle _triggerCMD = CreateHandle("Global\\gva.acars.vpilot.trigger");

        #endregion

        /// <summary>The synchronisation context</summary>
        private readonly System.Threading.SynchronizationContext _syncCtxt = System.Threading.SynchronizationContext.Current;
        /// <summary>Callback to be sent for log entries</summary>
        private readonly System.Threading.SendOrPostCallback _onLogEntry;
        /// <summary>Task timer used to ensure that these reads are fast enough</summary>
        private readonly TaskTimer sw = TaskTimer.Register("FSUIPC", "VPilot");

        /// <summary>
        /// Caches the delegate once so SendLogMessage does not build a new one for every log entry.
        /// </summary>
        public VPilotClient() => _onLogEntry = ReportLogEntry;

        /// <summary>
        /// Opens the memory-mapped files
        /// </summary>
        public void Open()
        {
            try
            {
                // CreateOrOpen lets either side start first: if the plugin has not made the block
                // yet, this process creates it with the given size.
                dataView = MemoryMappedFile.CreateOrOpen(
                    "gva.acars.vpilot.data",
                    128,
                    MemoryMappedFileAccess.ReadWrite);

                msgView = MemoryMappedFile.CreateOrOpen(
                    "gva.acars.vpilot.msg",
                    4096,
                    MemoryMappedFileAccess.ReadWrite);

                cmdView = MemoryMappedFile.CreateOrOpen(
                    "gva.acars.vpilot.cmd",
                    32,
                    MemoryMappedFileAccess.ReadWrite);

                dvs = dataView.CreateViewStream();
                mvs = msgView.CreateViewStream();
                cvs = cmdView.CreateViewStream();

                // Success
                SendLogMessage("Opened VPilot memory-mapped files", LogSeverity.Debug);
                // Connected turns true only after all three views exist; any failure above leaves
                // it false and only prints the message to the console.
                Connected = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Creates the handle.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>an EventWaitHandle</returns>
        static EventWaitHandle CreateHandle(string name)
        {
            try
            {
                // Opens the event if another process already created it, asking only for the
                // rights to set it and wait on it.
                return EventWaitHandle.OpenExisting(
                    name,
                    System.Security.AccessControl.EventWaitHandleRights.Modify |
                    System.Security.AccessControl.EventWaitHandleRights.Synchronize);
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                // When no event exists yet, creates it with a rule granting the world SID the same
                // set and wait rights, so a process under another account can open it too.
                var sec = new System.Security.AccessControl.EventWaitHandleSecurity();

                sec.AddAccessRule(
                    new System.Security.AccessControl.EventWaitHandleAccessRule(
                        new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null),
                        System.Security.AccessControl.EventWaitHandleRights.Modify |
                        System.Security.AccessControl.EventWaitHandleRights.Synchronize,
                        System.Security.AccessControl.AccessControlType.Allow));

                bool flag;
                // The out flag would say whether a new event was made; it is ignored because both
                // paths return a usable handle.
                return new EventWaitHandle(false, EventResetMode.AutoReset, name, out flag, sec);
            }
        }

        #region Log Messaging

        private void ReportLogEntry(object state) => LogEntry?.Invoke(state as LogEntryEventArgs);

        /// <summary>
        /// Sends the log message.
        /// </summary>
        /// <param name="msg">The MSG.</param>
        /// <param name="level">The level.</param>
        /// <param name="e">The Exception.</param>
        protected void SendLogMessage(string msg, LogSeverity level, Exception e = null, bool doSync = false)
        {
            LogEntryEventArgs arg = new LogEntryEventArgs(msg, level) { Error = e, Source = "VPilot" };
            // Send blocks until the handler has run on the captured context; Post queues it and
            // returns at once.
            if (doSync)
            {
                _syncCtxt.Send(_onLogEntry, arg);
            }
            else
            {
                _syncCtxt.Post(_onLogEntry, arg);
            }
        }

        #endregion

        #region Window/Process Handling

        /// <summary>
        /// Determines whether plugin is running.
        /// </summary>
        /// <remarks>
        /// We don't necessarily know for sure and so this
        /// may give a false positive
        /// </remarks>
        /// <returns>true if there is a chance that VPilot is running, false if not</returns>
        public bool IsPluginRunning()
        {
            // No connection established
            if (!Connected) { return false; }

            // Unable to tell
            if (!_lockMM.WaitOne(250)) { return true; }

            // A lock timeout above counts as running, since another holder is likely using the
            // block; otherwise the answer is whether the data block begins with HEADER.
            try
            {
                sw.Start();

                // Read the header
                byte[] h = new byte[4];
                dvs.Position = 0;
                dvs.Read(h, 0, 4);
                return BitConverter.ToInt32(h, 0) == HEADER;
            }
            finally
            {
                sw.Stop();
                _lockMM.ReleaseMutex();
            }
        }

        /// <summary>
        /// Gets whether this instance can send commands.
        /// </summary>
        /// <value><c>true</c> if this instance can send commands; otherwise, <c>false</c>.</value>
        public bool CanSendCommands => Connected && _lastData.Connected && _lastData.WorkerRunning;

        #endregion

        /// <summary>
        /// Reads the data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>a value indicating whether the data was valid and filled</returns>
        public bool ReadData(out VPilotData data)
        {
            // Preloading the out value means a timeout or a missing header still hands back the
            // previous snapshot, while the false return tells the caller it is stale.
            data = _lastData;

            if (!_lockMM.WaitOne(250)) { return false; }

            try
            {
                sw.Start();

                byte[] bytes = new byte[DATA_SIZE];
                dvs.Position = 0;
                // After this 4-byte header read the position is 4, so the next read takes
                // DATA_SIZE bytes starting just after the header.
                dvs.Read(bytes, 0, 4);
                if (BitConverter.ToInt32(bytes, 0) != HEADER) { return false; }

                dvs.Read(bytes, 0, DATA_SIZE);
                // Copies the bytes to unmanaged memory so Marshal.PtrToStructure can decode them
                // with the sequential layout of VPilotData.
                IntPtr intPtr = Marshal.AllocHGlobal(DATA_SIZE);
                Marshal.Copy(bytes, 0, intPtr, DATA_SIZE);
                // Only here does _lastData change, so CanSendCommands reflects the most recent
                // successful read.
                _lastData = (VPilotData)Marshal.PtrToStructure(intPtr, typeof(VPilotData));
                Marshal.FreeHGlobal(intPtr);

                data = _lastData;
                return true;
            }
            finally
            {
                sw.Stop();
                _lockMM.ReleaseMutex();
            }
        }

        /// <summary>
        /// Reads the messages.
        /// </summary>
        /// <returns>a list of vPilot messages</returns>
        public ICollection<VPilotMessage> ReadMessages()
        {
            var messages = new List<VPilotMessage>();

            // An empty list comes back on a lock timeout, a missing header or a count below one.
            if (!_lockMM.WaitOne(250)) { return messages; }

            try
            {
                sw.Start();

                byte[] bytes = new byte[MSG_SIZE];
                mvs.Position = 0;
                mvs.Read(bytes, 0, 4);
                if (BitConverter.ToInt32(bytes, 0) != HEADER) { return messages; }

                // The block is laid out as a 4-byte header, a 4-byte message count, then that many
                // records of MSG_SIZE bytes each.
                mvs.Read(bytes, 0, 4);
                int count = BitConverter.ToInt32(bytes, 0);
                if (count < 1) { return messages; }

                // One unmanaged buffer is reused for every record in the loop.
                IntPtr intPtr = Marshal.AllocHGlobal(MSG_SIZE);

                for (int i = 0; i < count; i++)
                {
                    mvs.Read(bytes, 0, MSG_SIZE);
                    Marshal.Copy(bytes, 0, intPtr, MSG_SIZE);
                    VPilotMessage msg = (VPilotMessage)Marshal.PtrToStructure(intPtr, typeof(VPilotMessage));
                    messages.Add(msg);
                }

                Marshal.FreeHGlobal(intPtr);
                return messages;
            }
            finally
            {
                sw.Stop();
                _lockMM.ReleaseMutex();
            }
        }

        /// <summary>
        /// Sends a command to VPilot via the memory-mapped file
        /// </summary>
        /// <param name="cmd">The cmd.</param>
        public void SendCommand(VPilotCommand cmd)
        {
            // The command is dropped without notice if the lock is not free within 125 ms.
            if (!_lockCMD.WaitOne(125))
            {
                return;
            }

            try
            {
                sw.Start();
                cvs.Position = 0;
                // Writes the 4-byte marker, then the command as 2 bytes at offset 4; for
                // ToggleNavLights (4) on a little-endian host those bytes are 04 00.
                cvs.Write(BitConverter.GetBytes(HEADER), 0, 4);
                cvs.Write(BitConverter.GetBytes((ushort)cmd), 0, 2);
                // Signalled only after both writes, so a waiter woken by the event finds a
                // complete command.
                _triggerCMD.Set();
            }
            finally
            {
                sw.Stop();
                _lockCMD.ReleaseMutex();
            }
        }

        #region IDisposable / Close Implementation

        /// <summary>
        /// <inheritdoc cref="IDisposable"/>
        /// </summary>
        public void Dispose()
        {
            // Close runs only after a successful Open, because before that the streams and files
            // are null.
            if (Connected) { Close(); }
            _lockMM.Close();
            _lockCMD.Close();
            _triggerCMD.Dispose();
            _lockMM.Dispose();
            _lockCMD.Dispose();
            SendLogMessage("Disposed", LogSeverity.Debug);
        }

        /// <summary>
        /// Closes the memory-mapped files
        /// </summary>
        public void Close()
        {
            // Waits at most 125 ms for the lock, but closes the streams whether or not it was
            // obtained.
            bool haveMutex = _lockMM.WaitOne(125);

            try
            {
                dvs.Close();
                mvs.Close();
                cvs.Close();

                dataView.Dispose();
                msgView.Dispose();
                cmdView.Dispose();

                SendLogMessage("Closed VPilot memory-mapped files", LogSeverity.Debug);
            }
            finally
            {
                // Cleared in finally so the instance reports itself disconnected even if disposing
                // a stream throws.
                Connected = false;

                // Releases only a mutex that was actually acquired, since releasing one this
                // thread does not own throws.
                if (haveMutex)
                {
                    _lockMM.ReleaseMutex();
                    SendLogMessage("Released VPilot MM mutex", LogSeverity.Debug);
                }
            }
        }

        #endregion
    }
}
