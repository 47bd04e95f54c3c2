/*
 * Base for the two LDS back ends. Create chooses the one that fits the process bitness, and each
 * subclass implements Open, Close, ReadData and SendCommand and keeps _isConnected current. Log
 * messages are raised as LogEntry on the synchronization context captured at construction,
 * asynchronously by default or synchronously on request.
 */
using System;
using System.Threading;

namespace FenviRex.FSUIPC {
	internal abstract class LDS:IDisposable,Loggable {
		private static readonly string[] ERRORS = new string[] { "LDS32.EXE not found", "Proxy Timeout", "LVLDSDK.dll not found", "Bad LDS SDK version", "Invalid Request", "FS Not Responding", "OK" };
		private readonly SendOrPostCallback _onLogEntry;
		private readonly string _source;
		/// <summary>
		/// This is captured when the instance is built, so log events are raised on the context of
		/// the constructing thread.
		/// </summary>
		protected readonly SynchronizationContext _syncCtxt = SynchronizationContext.Current;
		protected bool _isConnected = false;

		protected LDS(string src) {
			_source = src;
			_onLogEntry = new SendOrPostCallback(ReportLogEntry);
		}

		// needed by Loggable interface
		public event LogEntryEventHandler LogEntry;

		public virtual void Dispose() {
			if (_isConnected) Close();
		}

		public virtual bool Connected {
			get { return _isConnected; }
		}

		public abstract LDSResult Open();
		public abstract void Close();
		internal abstract LDSData ReadData();
		internal abstract LDSResult SendCommand(LDSControl ctl, int value);

		private void ReportLogEntry(object state) {
			if (LogEntry != null) LogEntry(state as LogEntryEventArgs);
		}

		protected void SendLogMessage(string msg, LogSeverity level, Exception e=null, bool doSync=false) {
			LogEntryEventArgs lea = new LogEntryEventArgs(msg, level) {
				Error = e,
				Source = _source
			};
			// Send waits until the handler has run on the captured context, while Post returns at
			// once.
			if (doSync) _syncCtxt.Send(_onLogEntry, lea);
			else _syncCtxt.Post(_onLogEntry, lea);
		}

		public static string GetError(LDSResult r) {
			// The offset of 5 maps result -5 to index 0 and result 1 to index 6, which holds "OK".
			int i = ((int)r) + 5;
			return (i >= 0 && i < ERRORS.Length) ? ERRORS[i] : String.Format("Unknown code - {0} / {1}", (int)r, r);
		}

		public static LDS Create() {
			// A 64-bit process gets the version that uses the proxy; a 32-bit process calls the
			// SDK DLL directly.
			return Environment.Is64BitProcess ? (LDS)new LDS64() : (LDS)new LDS32();
		}
	}
}
