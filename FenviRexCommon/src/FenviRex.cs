/*
 * Holds aircraft and airport records plus a buffered file logger. Aircraft and Airport compare
 * equal and hash by ICAO code but sort by Name, and Airport keeps its coordinates in one
 * GeoPosition and returns fixed map display values. AppLog queues entries under a lock on the
 * queue and writes them to the file in batches. A second lock, _lock, makes file rotation,
 * flushing and disposal take turns. The constructor calls Reset, so the previous log is moved
 * aside or deleted before any entry is queued.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace FenviRex
{
	public class Aircraft : IComparable<Aircraft>
	{
		public string Name { get; set; }

		public string Manufacturer { get; set; }

		public string ICAO { get; set; }

		public bool HighPerformance { get; set; }

		/// <summary>
		/// A null argument sorts before this aircraft, because the method returns 1.
		/// </summary>
		public int CompareTo(Aircraft af2)
		{
			if (af2 != null)
				return Name.CompareTo(af2.Name);
			return 1;
		}

		public override bool Equals(object obj)
		{
			Aircraft other = obj as Aircraft;
			// Only ICAO is compared, so two aircraft with different names but the same ICAO are
			// equal, which matches GetHashCode.
			return other != null && ICAO == other.ICAO;
		}

		public override string ToString()
		{
			return string.Format("{0} {1}", Manufacturer, Name);
		}

		public override int GetHashCode()
		{
			return ICAO.GetHashCode();
		}

		public static bool operator ==(Aircraft a1, Aircraft a2)
		{
			// The object casts compare references without calling this operator again. Two nulls,
			// or the same instance, return true here.
			if ((object)a1 == (object)a2)
				return true;
			if ((object)a1 == null || (object)a2 == null)
				return false;
			return a1.Equals(a2);
		}

		public static bool operator !=(Aircraft a1, Aircraft a2)
		{
			return !(a1 == a2);
		}
	}

	public class Airport : IconMapEntry, MapEntry, GeoLocation, NavigationDatabaseEntry, IComparable<Airport>
	{
		private string _icao;
		private ushort _maxRunwayLength;
		private ushort _minRunwayLength;
		/// <summary>
		/// Latitude, Longitude and Altitude all read and write this one instance, and DistanceTo
		/// and InfoBox use it too.
		/// </summary>
		private readonly GeoPosition loc = new GeoPosition(0d, 0d);

		public string Name { get; set; }

		public int UTCOffset { get; set; }

		public string IATA { get; set; }

		public string Region { get; set; }

		public bool ADSE { get; set; }

		public bool HasPavedRunways { get; set; }

		public double Latitude
		{
			get { return loc.Latitude; }
			set { loc.Latitude = value; }
		}

		public double Longitude
		{
			get { return loc.Longitude; }
			set { loc.Longitude = value; }
		}

		public int Altitude
		{
			get { return loc.Altitude; }
			set { loc.Altitude = value; }
		}

		public string Color
		{
			get { return "green"; }
		}

		public Navaid Type
		{
			get { return Navaid.Airport; }
		}

		public string Code
		{
			get { return _icao; }
		}

		public int IconCode
		{
			get { return 48; }
		}

		public int PaletteCode
		{
			get { return 2; }
		}

		public string UniqueID
		{
			get { return _icao; }
		}

		public string InfoBox
		{
			get
			{
				StringBuilder info = new StringBuilder(Name);
				info.Append(Environment.NewLine);
				info.Append("ICAO Code: ");
				info.Append(_icao);
				info.Append(Environment.NewLine);
				info.Append("Location: ");
				info.Append(loc.ToString());
				return info.ToString();
			}
		}

		public ushort DistanceTo(GeoLocation l2)
		{
			return loc.DistanceTo(l2);
		}

		public string ICAO
		{
			get { return _icao; }
			set
			{
				// The code is upper-cased and cut to four characters, so "egllx" is stored as
				// "EGLL".
				_icao = value.ToUpper();
				if (_icao.Length > 4)
					_icao = _icao.Substring(0, 4);
			}
		}

		public ushort MaximumRunwayLength
		{
			get { return _maxRunwayLength; }
			// The value only grows: setting 3000 and then 2000 leaves 3000.
			set { _maxRunwayLength = Math.Max(_maxRunwayLength, value); }
		}

		public ushort MinimumRunwayLength
		{
			get { return _minRunwayLength; }
			// Zero means no length has been set yet, so the first value is taken as is. After that
			// the value only shrinks: setting 2000 and then 3000 leaves 2000.
			set { _minRunwayLength = (_minRunwayLength == 0) ? value : Math.Min(_minRunwayLength, value); }
		}

		public int CompareTo(Airport a2)
		{
			return Name.CompareTo(a2.Name);
		}

		public override string ToString()
		{
			return string.Format("{0} ({1})", Name, ICAO);
		}

		public override int GetHashCode()
		{
			return _icao.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			Airport other = obj as Airport;
			return other != null && _icao == other._icao;
		}

		public static bool operator ==(Airport a1, Airport a2)
		{
			if ((object)a1 == (object)a2)
				return true;
			if ((object)a1 == null || (object)a2 == null)
				return false;
			return a1.Equals(a2);
		}

		public static bool operator !=(Airport a1, Airport a2)
		{
			return !(a1 == a2);
		}
	}

	public class AppLog : Logger, IDisposable
	{
		private readonly string _fileName;
		private readonly bool _retainOld;
		private bool _isDisposed;
		private readonly Queue<LogEntry> _entries = new Queue<LogEntry>();
		/// <summary>
		/// Holds the time of the oldest entry still queued, which MaxAge and the batch trigger in
		/// Log both use.
		/// </summary>
		private DateTime _firstEntry = DateTime.UtcNow;
		private readonly object _lock = new object();

		public AppLog(string fileName, bool retainOldLog = true)
		{
			_fileName = fileName;
			_retainOld = retainOldLog;
			Reset();
		}

		public int MaxAge
		{
			get
			{
				// Returns the seconds since the oldest unwritten entry, or 0 when the queue is
				// empty.
				lock (_entries)
				{
					if (_entries.Count == 0)
						return 0;
					return (int)(DateTime.UtcNow - _firstEntry).TotalSeconds;
				}
			}
		}

		public void Log(string msg, LogSeverity severity = LogSeverity.Info, Exception e = null, bool doSync = false)
		{
			LogEntry entry = new LogEntry(msg, severity) { Error = e };
			lock (_entries)
			{
				if (_entries.Count == 0)
					_firstEntry = entry.Date;
				_entries.Enqueue(entry);
				// A write is forced once more than five entries are queued, or once the new entry
				// is over 10 seconds newer than the oldest one. For example, the sixth queued
				// entry triggers Flush.
				doSync |= _entries.Count > 5 || (entry.Date - _firstEntry).TotalSeconds > 10d;
			}
			// Flush runs outside the queue lock, so other threads can keep logging while the file
			// is written.
			if (doSync)
				Flush();
		}

		public void Reset()
		{
			try
			{
				// For "app.log" the previous file is "app_prev.log" in the same folder.
				string previousFile = Path.Combine(Path.GetDirectoryName(_fileName),
					Path.GetFileNameWithoutExtension(_fileName) + "_prev" + Path.GetExtension(_fileName));
				Monitor.Enter(_lock);
				// Any failure, such as a missing log file, is swallowed. The finally block still
				// clears the queue and releases _lock.
				if (_retainOld)
				{
					if (File.Exists(previousFile))
						File.Delete(previousFile);
					File.Move(_fileName, previousFile);
				}
				else
				{
					File.Delete(_fileName);
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				lock (_entries)
				{
					_entries.Clear();
				}
				Monitor.Exit(_lock);
			}
		}

		protected virtual void Dispose(bool isDisposing)
		{
			try
			{
				Monitor.Enter(_lock);
				// Returning here still runs the finally block, so a second call only re-marks the
				// log as disposed.
				if (_isDisposed)
					return;
				Write();
			}
			finally
			{
				_isDisposed = true;
				Monitor.Exit(_lock);
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		~AppLog()
		{
			Dispose(false);
		}

		public void Flush()
		{
			// Flush waits at most 25 ms for _lock. If the lock is busy, the entries stay queued
			// and are written by a later Flush or by Dispose.
			if (!Monitor.TryEnter(_lock, 25))
				return;
			try
			{
				Write();
			}
			finally
			{
				Monitor.Exit(_lock);
			}
		}

		private void Write()
		{
			// The queue is copied and cleared under its own lock, so the slow file work runs
			// without blocking Log. If the write fails, that batch is lost and only the error
			// message goes to the console.
			List<LogEntry> pending = new List<LogEntry>();
			lock (_entries)
			{
				pending.AddRange(_entries);
				_entries.Clear();
			}
			if (pending.Count == 0)
				return;
			try
			{
				// Appending with FileShare.Read lets other readers open the file while it is
				// written.
				using (Stream stream = new FileStream(_fileName, FileMode.Append, FileAccess.Write, FileShare.Read, 1024))
				{
					using (StreamWriter writer = new StreamWriter(stream, Encoding.UTF8))
					{
						foreach (LogEntry entry in pending)
						{
							writer.WriteLine(entry.ToString());
							if (entry.Error != null)
							{
								writer.WriteLine(entry.Error.Message);
								writer.WriteLine(entry.Error.StackTrace);
							}
						}
						writer.Flush();
					}
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}
	}
}
