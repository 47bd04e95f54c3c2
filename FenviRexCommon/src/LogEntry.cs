using System;

namespace FenviRex
{
  /// <summary>
  /// Log severity.
  /// </summary>
  public enum LogSeverity
  {
    /// <summary>Information</summary>
    Info,
    /// <summary>Debugging</summary>
    Debug,
    /// <summary>Warning</summary>
    Warning,
    /// <summary>Fatal errors</summary>
    Fatal,
    /// <summary>Errors</summary>
    Error,
    /// <summary>Detailed information</summary>
    Verbose,
    /// <summary>Tracing</summary>
    Trace
  }

  /// <summary>
  /// A log entry.
  /// </summary>
  public class LogEntryEventArgs : EventArgs
  {
    private readonly string _data;
    private readonly LogSeverity _severity;

    /// <summary>
    /// Creates a log entry event arg.
    /// </summary>
    /// <param name="msg">the message</param>
    /// <param name="sev">the severity level</param>
    public LogEntryEventArgs( string msg, LogSeverity sev )
    {
      _severity = sev;
      _data = msg;
    }

    /// <summary>the log severity level</summary>
    public LogSeverity Level { get { return _severity; } }

    /// <summary>the source of the log entry</summary>
    public string Source { get; set; }

    /// <summary>the error, if this is an exception log</summary>
    public Exception Error { get; set; }

    /// <summary>the log entry data</summary>
    public string Data { get { return _data; } }
  }

  /// <summary>
  /// A log entry including date of posting.
  /// </summary>
  public class LogEntry : LogEntryEventArgs, IComparable<LogEntry>
  {
    private readonly DateTime _dt;

    /// <summary>
    /// Creates a log entry arg.
    /// </summary>
    /// <param name="msg">the message</param>
    /// <param name="sev">the severity level</param>
    /// <remarks>
    /// Time stamp of this entry is set to now.
    /// </remarks>
    public LogEntry( string msg, LogSeverity sev ) : base( msg, sev )
    {
      // The timestamp is in UTC.
      this._dt = DateTime.UtcNow;
    }

    /// <summary>the date stamp of this entry</summary>
    public DateTime Date { get { return _dt; } }

    /// <summary>compares this entry to another</summary>
    public int CompareTo(LogEntry e2)
    {
      // Entries sort by time first, then by level in declaration order: Info, Debug, Warning,
      // Fatal.
      int result = this._dt.CompareTo ( e2.Date );
      return ( result == 0 ) ? this.Level.CompareTo ( e2.Level ) : result;
    }

    /// <summary>the hash code of this entry</summary>
    public override int GetHashCode()
    {
      // The hash follows ToString, so it depends on the millisecond time, the level and the
      // message.
      return ToString().GetHashCode();
    }

    /// <summary>an alphanumeric representation of this entry</summary>
    public override string ToString()
    {
      // '/' in the custom format is the culture's date separator. The time is written in UTC with
      // no zone marker.
      return string.Format ( "{0} {1} {2}",
                      _dt.ToString("MM/dd/yyyy HH:mm:ss.fff"),
                      Level.ToString().ToUpper(),
                      Data );
    }
  }
}
