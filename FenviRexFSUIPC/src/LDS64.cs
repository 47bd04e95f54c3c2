/*
 * Reaches the SDK through the lds32.exe helper process, using two named shared-memory regions and
 * two auto-reset events. Each request writes an opcode into the first int of the command region: 0
 * for a control (followed by control and value), 1 for a data read, or 2 for shutdown. The request
 * is signalled on _lockS, and the reply is awaited on _lockR for up to 75 ms. The helper writes
 * its status back into that first int, and it writes data into the data region. _lockMM lets only
 * one exchange run at a time.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;
using System.Threading;

namespace FenviRex.FSUIPC {
	internal class LDS64:LDS {
		private const string PROXY_EXE = "lds32.exe";
		private static readonly int DATA_SIZE = Marshal.SizeOf(typeof(LDSData));
		/// <summary>
		/// _lockS is set to hand a request to the helper, and _lockR is awaited for its reply. The
		/// helper must open events with these exact names.
		/// </summary>
		private EventWaitHandle _lockS = new EventWaitHandle(false, EventResetMode.AutoReset, @"Global\fenvirex.lds32.recv");
		private EventWaitHandle _lockR = new EventWaitHandle(false, EventResetMode.AutoReset, @"Global\fenvirex.lds32.send");
		private MemoryMappedFile dataView, cmdView;
		private MemoryMappedViewStream dvs, cvs;
		private Process _proxyProcess;
		private Object _lockMM = new Object();
		private Job _proxyJob = new Job();
		private TaskTimer sw = TaskTimer.Register(new string[] { "FSUIPC", "LDS64" });

		public LDS64():base("LDS64") { }

		public override LDSResult Open() {
			// The relative path is resolved against the current working directory, as the log text
			// shows.
			if (!File.Exists(PROXY_EXE)) {
				SendLogMessage(string.Format("Cannot find {0}", Path.Combine(Environment.CurrentDirectory, PROXY_EXE)), LogSeverity.Error);
				return LDSResult.NO_PROXY;
			}
			try {
				// The data region holds 1024 bytes and the command region 64. ReadData copies
				// DATA_SIZE bytes from the start of the data region.
				dataView = MemoryMappedFile.CreateOrOpen("fenvirex.lds32.data", 1024);
				dvs = dataView.CreateViewStream();
				cmdView = MemoryMappedFile.CreateOrOpen("fenvirex.lds32.cmd", 64);
				cvs = cmdView.CreateViewStream();
				Console.WriteLine("Opened memory mapped files");
				ProcessStartInfo psi = new ProcessStartInfo(PROXY_EXE) {
					CreateNoWindow = true,
					RedirectStandardOutput = false,
					UseShellExecute = false,
					RedirectStandardError = true
				};
				_proxyProcess = Process.Start(psi);
				// The helper's handle is added to _proxyJob as soon as it starts.
				_proxyJob.AddProcess(_proxyProcess.Handle);
				Console.WriteLine("Spawned 32-bit LDS767 proxy task");
				_isConnected = true;
				return LDSResult.OK;
			} catch (Exception x) {
				Console.WriteLine(x.Message);
				return LDSResult.INVALID_REQUEST;
			}
		}

		internal override LDSData ReadData() {
			// Lock contention raises a TIMEOUT exception here, whereas SendCommand returns TIMEOUT
			// as a code.
			if (!Monitor.TryEnter(_lockMM, 25)) throw new LDSException(LDSResult.TIMEOUT);
			try {
				sw.Start();
				cvs.Position = 0;
				cvs.Write(BitConverter.GetBytes(1), 0, 4);
				// Resetting before signalling keeps a stale reply signal from being taken as the
				// answer to this request.
				_lockR.Reset();
				_lockS.Set();
				if (!_lockR.WaitOne(75)) throw new LDSException(LDSResult.TIMEOUT);
				byte[] r = new byte[4];
				cvs.Position = 0;
				cvs.Read(r, 0, 4);
				LDSResult res = (LDSResult)BitConverter.ToInt32(r, 0);
				// A non-OK status from the helper is thrown before the data region is read.
				if (res != LDSResult.OK) throw new LDSException(res);
				dvs.Position = 0;
				byte[] b = new byte[DATA_SIZE];
				dvs.Read(b, 0, DATA_SIZE);
				IntPtr p = Marshal.AllocHGlobal(DATA_SIZE);
				Marshal.Copy(b, 0, p, DATA_SIZE);
				LDSData d = (LDSData)Marshal.PtrToStructure(p, typeof(LDSData));
				Marshal.FreeHGlobal(p);
				return d;
			} finally {
				sw.Stop();
				Monitor.Exit(_lockMM);
			}
		}

		internal override LDSResult SendCommand(LDSControl ctl, int value) {
			// Callers get TIMEOUT either when the lock is not free within 50 ms or when no reply
			// arrives within 75 ms.
			if (!Monitor.TryEnter(_lockMM, 50)) return LDSResult.TIMEOUT;
			try {
				sw.Start();
				cvs.Position = 0;
				cvs.Write(BitConverter.GetBytes(0), 0, 4);
				cvs.Write(BitConverter.GetBytes((int)ctl), 0, 4);
				cvs.Write(BitConverter.GetBytes(value), 0, 4);
				_lockR.Reset();
				_lockS.Set();
				Console.WriteLine(string.Format("Sent control {0}, value {1} to LDS", ctl, value));
				if (!_lockR.WaitOne(75)) return LDSResult.TIMEOUT;
				byte[] r = new byte[4];
				cvs.Position = 0;
				cvs.Read(r, 0, 4);
				return (LDSResult)BitConverter.ToInt32(r, 0);
			} finally {
				sw.Stop();
				Monitor.Exit(_lockMM);
			}
		}

		public override bool Connected {
			// Once the helper process has exited, the connection reads as false even though
			// _isConnected is still set.
			get { return base.Connected && !_proxyProcess.HasExited; }
		}

		public override void Close() {
			// Shutdown goes ahead even if the lock is not taken within 125 ms, and the lock is
			// released only if it was acquired.
			bool locked = Monitor.TryEnter(_lockMM, 125);
			try {
				cvs.Position = 0;
				cvs.Write(BitConverter.GetBytes(2), 0, 4);
				_lockS.Set();
				// After opcode 2, the helper gets 225 ms to exit on its own before it is killed.
				_proxyProcess.WaitForExit(225);
				if (!_proxyProcess.HasExited) _proxyProcess.Kill();
				Console.WriteLine("Killed 32-bit LDS767 proxy task");
				cvs.Close();
				dvs.Close();
				cmdView.Dispose();
				dataView.Dispose();
				Console.WriteLine("Closed memory-mapped files");
				_isConnected = false;
			} finally {
				if (locked) Monitor.Exit(_lockMM);
			}
		}
	}
}
