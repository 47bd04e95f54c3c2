using System;
using System.ComponentModel;
using System.Threading;

namespace FenviRex
{
  /// <summary>
  /// Logging entry event delegate.
  /// </summary>
  /// <param name="entry">the log entry</param>
  public delegate void LogEntryEventHandler(LogEntryEventArgs entry);

  /// <summary>
  /// A loggable component.
  /// </summary>
  public interface Loggable
  {
    /// <summary>Raised when a log entry is available.</summary>
    event LogEntryEventHandler LogEntry;
  }

  /// <summary>
  /// A logger.
  /// </summary>
  /// <remarks>
  /// Source: http://msdn.microsoft.com/en-us/library/system.componentmodel.component.aspx
  /// </remarks>
  public interface Logger
  {
    /// <summary>
    /// Logs a message.
    /// </summary>
    /// <param name="msg">the message</param>
    /// <param name="severity">the severity, see the severity definitions below</param>
    /// <param name="e">the exception or <code>null</code> if not applicable</param>
    /// <param name="doSync">whether to report the logging entry synchronously</param>
    void Log( string msg, LogSeverity severity = LogSeverity.Info, Exception e = null, bool doSync = false );
  }

  /// <summary>
  /// A base logger for message passing via SynchronizationContext.
  /// </summary>
  public class BaseLogger : Component, Loggable, Logger
  {
    /// <summary>
    /// The context is captured once, on the constructing thread. If that thread has none,
    /// a default SynchronizationContext is used instead.
    /// </summary>
    private readonly SynchronizationContext _syncCtxt = SynchronizationContext.Current ?? new SynchronizationContext();
    private readonly SendOrPostCallback _onLogEntry;
    private readonly string _source;

    /// <summary>
    /// Creates a base logger, with the default SynchronizationContext.
    /// </summary>
    protected BaseLogger( string src )
    {
      // A single callback is created here and reused for every entry.
      this._onLogEntry = new SendOrPostCallback( ReportLogEntry );
      this._source = src;
    }

    /// <summary>Raised when a log entry is available.</summary>
    [Description("Raised when a log entry is available.")]
    public event LogEntryEventHandler LogEntry;

    /// <summary>
    /// Logs a message.
    /// </summary>
    /// <param name="msg">the message</param>
    /// <param name="severity">the severity, see the severity definitions below</param>
    /// <param name="e">the exception or <code>null</code> if not applicable</param>
    /// <param name="doSync">whether to report the logging entry synchronously</param>
    public void Log( string msg, LogSeverity severity = LogSeverity.Info, Exception e = null, bool doSync = false )
    {
      SendLogMessage( msg, severity, e, doSync );
    }

    // Send the log entry to event subscribers.
    private void ReportLogEntry( Object state )
    {
      // This runs on the captured context, so subscribers are called on that thread.
      if ( LogEntry != null ) LogEntry( state as LogEntryEventArgs );
    }

    /// <summary>
    /// Sends a log message, either synchronously or asynchronously.
    /// </summary>
    /// <param name="msg">the log message</param>
    /// <param name="level">the severity level</param>
    /// <param name="e">the exception, if any</param>
    /// <param name="doSync">whether to send the message synchronously</param>
    protected void SendLogMessage( string msg, LogSeverity level = LogSeverity.Info, Exception e = null, bool doSync = false )
    {
      // Every entry is stamped with the source given to the constructor.
      var args = new LogEntryEventArgs( msg, level ) { Error = e, Source = _source };
      // Send blocks until the handlers have run, while Post returns immediately.
      if ( doSync )
        _syncCtxt.Send( _onLogEntry, args );
      else
        _syncCtxt.Post( _onLogEntry, args );
    }
  }
}
