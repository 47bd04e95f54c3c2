// Stand-in for the FSUIPC SDK client class `Fsuipc` and its `FSUIPCError` helper. The real class
// talks to FSUIPC inside FSX/P3D through window messages; this one keeps the 64 KiB FSUIPC offset
// space in a file that a stand-in simulator (stubs/fsuipc/fsxsim.py) fills, and applies the
// queued reads and writes to that file. Only the members FenviRexFSUIPC calls are here.
//
// File layout (path from the FSUIPC_OFFSETS environment variable, default
// <temp>/fsuipc/offsets.bin):
//   0x00000-0x0FFFF  the offset space
//   0x10000          int32 number of journal bytes in use, int32 number of writes dropped
//   0x10008-0x1FFFF  journal: every write as { uint16 offset, uint16 size, size bytes }, in order,
//                    so the simulator sees each write (also repeated controls to 0x3110)
// The simulator writes its process id to <offset file>.pid. Both sides hold an fcntl record lock
// on bytes 0-0x1FFFF while they touch the file (Mono's FileStream.Lock; fcntl.lockf in Python).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace FenviRex.FSUIPC
{
    internal static class FSUIPCError
    {
        public const int OK = 0;
        public const int OPEN = 1;
        public const int NOFS = 2;
        public const int VERSION = 7;
        public const int WRONGFS = 8;
        public const int NOTOPEN = 9;
        public const int TIMEOUT = 11;
        public const int SENDMSG = 12;
        public const int DATA = 13;
        public const int SIZE = 15;

        private static readonly string[] TEXT = new string[] {
            "Okay", "Attempt to Open when already Open", "Cannot link to FSUIPC or WideClient",
            "Failed to Register common message with Windows", "Failed to create Atom for mapping filename",
            "Failed to create a file mapping object", "Failed to open a view to the file map",
            "Incorrect version of FSUIPC, or not FSUIPC", "Sim is not version requested",
            "Call cannot execute, link not Open", "Call cannot execute: no requests accumulated",
            "IPC timed out all retries", "IPC sendmessage failed all retries",
            "IPC request contains bad data", "Maybe running on WideClient, but FS not running on Server",
            "Read or Write request cannot be added, memory for Process is full" };

        public static string Format(int result)
        {
            return (result >= 0 && result < TEXT.Length) ? String.Format("FSUIPC error {0}: {1}", result, TEXT[result]) : String.Format("FSUIPC error {0}", result);
        }
    }

    internal class Fsuipc
    {
        public const int SPACE_SIZE = 0x10000;
        public const int JOURNAL_HEADER = 0x10000;
        public const int JOURNAL_START = 0x10008;
        public const int FILE_SIZE = 0x20000;
        private const int LOCK_TIMEOUT = 2000;

        // POSIX record locks belong to the process, not to the stream, so threads of this process
        // are kept apart here.
        private static readonly object _fileLock = new object();

        private class Request
        {
            public bool IsWrite;
            public int Offset;
            public int Size;
            public byte[] Data;
            public int Token;
        }

        private readonly List<Request> _requests = new List<Request>();
        private int _readSize;
        private byte[] _results = new byte[0];
        private bool _isOpen;

        public int Version { get; private set; }
        public string VersionLabel { get; private set; } = String.Empty;
        public long LastProcessTime { get; private set; }

        /// <summary>
        /// Path of the offset file: the FSUIPC_OFFSETS environment variable, else
        /// fsuipc/offsets.bin under the temporary folder.
        /// </summary>
        public static string OffsetFile
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("FSUIPC_OFFSETS");
                return String.IsNullOrEmpty(path) ? Path.Combine(Path.GetTempPath(), "fsuipc", "offsets.bin") : path;
            }
        }

        /// <summary>
        /// True when the offset file exists and the simulator process that wrote the pid file is
        /// alive.
        /// </summary>
        public static bool IsRunning()
        {
            string path = OffsetFile;
            try
            {
                if (!File.Exists(path) || !File.Exists(path + ".pid"))
                    return false;

                int pid;
                if (!Int32.TryParse(File.ReadAllText(path + ".pid").Trim(), out pid) || pid <= 0)
                    return false;

                using (Process p = Process.GetProcessById(pid))
                    return !p.HasExited;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void FSUIPC_Initialization()
        {
            _requests.Clear();
            _readSize = 0;
            _results = new byte[0];
            _isOpen = false;
            Version = 0;
            VersionLabel = String.Empty;
        }

        public bool FSUIPC_Open(int simReq, ref int result)
        {
            if (_isOpen)
            {
                result = FSUIPCError.OPEN;
                return false;
            }

            if (!File.Exists(OffsetFile))
            {
                result = FSUIPCError.NOFS;
                return false;
            }

            _requests.Clear();
            _readSize = 0;
            _isOpen = true;
            int verToken = 0, simToken = 0;
            FSUIPC_Read(0x3304, 4, ref verToken, ref result);
            FSUIPC_Read(0x3308, 2, ref simToken, ref result);
            if (!FSUIPC_Process(ref result))
            {
                _isOpen = false;
                return false;
            }

            int ver = 0;
            short sim = 0;
            FSUIPC_Get(verToken, ref ver);
            FSUIPC_Get(simToken, ref sim);
            // The high word holds the version digits (0x4974 is 4.974), the low word the build
            // letter (1 is a, 2 is b).
            if ((ver & 0xFFFF0000) == 0)
            {
                _isOpen = false;
                result = FSUIPCError.VERSION;
                return false;
            }

            if (simReq != 0 && simReq != sim)
            {
                _isOpen = false;
                result = FSUIPCError.WRONGFS;
                return false;
            }

            Version = ver;
            string digits = ((ver >> 16) & 0xFFFF).ToString("x4");
            int build = ver & 0xFFFF;
            VersionLabel = String.Format("v{0}.{1}{2}", digits.Substring(0, 1), digits.Substring(1), (build > 0 && build <= 26) ? ((char)('a' + build - 1)).ToString() : String.Empty);
            result = FSUIPCError.OK;
            return true;
        }

        public void FSUIPC_Close()
        {
            _isOpen = false;
            _requests.Clear();
            _readSize = 0;
        }

        public bool FSUIPC_Read(int offset, int size, ref int token, ref int result)
        {
            if (!CheckRequest(offset, size, ref result))
                return false;

            token = _readSize;
            _requests.Add(new Request() { Offset = offset, Size = size, Token = token });
            _readSize += size;
            result = FSUIPCError.OK;
            return true;
        }

        public bool FSUIPC_Write(int offset, byte value, ref int token, ref int result)
        {
            return FSUIPC_Write(offset, 1, new byte[] { value }, ref token, ref result);
        }

        public bool FSUIPC_Write(int offset, short value, ref int token, ref int result)
        {
            return FSUIPC_Write(offset, 2, BitConverter.GetBytes(value), ref token, ref result);
        }

        public bool FSUIPC_Write(int offset, int value, ref int token, ref int result)
        {
            return FSUIPC_Write(offset, 4, BitConverter.GetBytes(value), ref token, ref result);
        }

        public bool FSUIPC_Write(int offset, long value, ref int token, ref int result)
        {
            return FSUIPC_Write(offset, 8, BitConverter.GetBytes(value), ref token, ref result);
        }

        /// <summary>
        /// Sends an FS control: its 8 bytes go to 0x3110.
        /// </summary>
        public bool FSUIPC_Write(FSControl control, ref int token, ref int result)
        {
            return FSUIPC_Write(0x3110, 8, control.ToBytes(), ref token, ref result);
        }

        public bool FSUIPC_Write(int offset, int size, byte[] data, ref int token, ref int result)
        {
            if (!CheckRequest(offset, size, ref result))
                return false;

            if (data == null || data.Length < size)
            {
                result = FSUIPCError.DATA;
                return false;
            }

            byte[] copy = new byte[size];
            Buffer.BlockCopy(data, 0, copy, 0, size);
            token = _readSize;
            _requests.Add(new Request() { IsWrite = true, Offset = offset, Size = size, Data = copy, Token = token });
            result = FSUIPCError.OK;
            return true;
        }

        /// <summary>
        /// Applies the queued requests in order under the file lock, fills the read results and
        /// clears the queue.
        /// </summary>
        public bool FSUIPC_Process(ref int result)
        {
            if (!_isOpen)
            {
                result = FSUIPCError.NOTOPEN;
                return false;
            }

            Stopwatch sw = Stopwatch.StartNew();
            List<Request> batch = new List<Request>(_requests);
            byte[] results = new byte[_readSize];
            _requests.Clear();
            _readSize = 0;

            try
            {
                lock (_fileLock)
                {
                    using (FileStream fs = new FileStream(OffsetFile, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
                    {
                        if (!LockFile(fs))
                        {
                            result = FSUIPCError.TIMEOUT;
                            return false;
                        }

                        try
                        {
                            byte[] space = new byte[SPACE_SIZE + 8];
                            ReadFully(fs, 0, space);
                            int used = BitConverter.ToInt32(space, SPACE_SIZE);
                            int dropped = BitConverter.ToInt32(space, SPACE_SIZE + 4);
                            if (used < 0 || used > FILE_SIZE - JOURNAL_START)
                                used = 0;

                            bool dirty = false;
                            foreach (Request r in batch)
                            {
                                if (r.IsWrite)
                                {
                                    Buffer.BlockCopy(r.Data, 0, space, r.Offset, r.Size);
                                    fs.Position = r.Offset;
                                    fs.Write(r.Data, 0, r.Size);

                                    // Journal the write for the simulator
                                    if (used + 4 + r.Size <= FILE_SIZE - JOURNAL_START)
                                    {
                                        fs.Position = JOURNAL_START + used;
                                        fs.Write(BitConverter.GetBytes((ushort)r.Offset), 0, 2);
                                        fs.Write(BitConverter.GetBytes((ushort)r.Size), 0, 2);
                                        fs.Write(r.Data, 0, r.Size);
                                        used += 4 + r.Size;
                                    }
                                    else
                                        dropped++;

                                    dirty = true;
                                }
                                else
                                    Buffer.BlockCopy(space, r.Offset, results, r.Token, r.Size);
                            }

                            if (dirty)
                            {
                                fs.Position = JOURNAL_HEADER;
                                fs.Write(BitConverter.GetBytes(used), 0, 4);
                                fs.Write(BitConverter.GetBytes(dropped), 0, 4);
                                fs.Flush();
                            }
                        }
                        finally
                        {
                            fs.Unlock(0, FILE_SIZE);
                        }
                    }
                }
            }
            catch (IOException)
            {
                // The simulator has gone away (file removed) or the file cannot be used
                result = FSUIPCError.SENDMSG;
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                result = FSUIPCError.SENDMSG;
                return false;
            }
            finally
            {
                LastProcessTime = sw.ElapsedMilliseconds;
            }

            _results = results;
            result = FSUIPCError.OK;
            return true;
        }

        public void FSUIPC_Get(int token, ref byte value)
        {
            value = CopyResult(token, 1)[0];
        }

        public void FSUIPC_Get(int token, ref short value)
        {
            value = BitConverter.ToInt16(CopyResult(token, 2), 0);
        }

        public void FSUIPC_Get(int token, ref int value)
        {
            value = BitConverter.ToInt32(CopyResult(token, 4), 0);
        }

        public void FSUIPC_Get(int token, ref long value)
        {
            value = BitConverter.ToInt64(CopyResult(token, 8), 0);
        }

        public void FSUIPC_Get(int token, int size, ref byte[] data)
        {
            if (data == null || data.Length < size)
                data = new byte[size];
            Buffer.BlockCopy(CopyResult(token, size), 0, data, 0, size);
        }

        private bool CheckRequest(int offset, int size, ref int result)
        {
            if (!_isOpen)
            {
                result = FSUIPCError.NOTOPEN;
                return false;
            }

            if (offset < 0 || size <= 0 || offset + size > SPACE_SIZE)
            {
                result = FSUIPCError.SIZE;
                return false;
            }

            return true;
        }

        // Bytes past the end of the last result read as zero.
        private byte[] CopyResult(int token, int size)
        {
            byte[] tmp = new byte[size];
            if (token >= 0 && token < _results.Length)
                Buffer.BlockCopy(_results, token, tmp, 0, Math.Min(size, _results.Length - token));
            return tmp;
        }

        // FileStream.Lock does not wait, so it is tried again until the simulator lets go.
        private static bool LockFile(FileStream fs)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (true)
            {
                try
                {
                    fs.Lock(0, FILE_SIZE);
                    return true;
                }
                catch (IOException)
                {
                    if (sw.ElapsedMilliseconds > LOCK_TIMEOUT)
                        return false;
                    Thread.Sleep(2);
                }
            }
        }

        // A short file reads as zeros past its end.
        private static void ReadFully(FileStream fs, long position, byte[] buffer)
        {
            fs.Position = position;
            int done = 0;
            while (done < buffer.Length)
            {
                int n = fs.Read(buffer, done, buffer.Length - done);
                if (n <= 0)
                    break;
                done += n;
            }
        }
    }
}
