namespace FenviRex
{
    using System;
    using System.IO;

    /// <summary>
    /// Logs of the pilot's interactions with the simulator, such as the navigation aids and ILS
    /// data that typed radio commands look up.
    /// </summary>
    public static class Interact
    {
        /// <summary>
        /// The navigation aid / ILS lookup log, in the application data folder.
        /// </summary>
        public static readonly InteractLog ILSLog = new InteractLog("fenviRex.ils.log");
    }

    /// <summary>
    /// A plain text log file; each line is written at once, since it may be called from worker
    /// threads.
    /// </summary>
    public class InteractLog
    {
        private readonly string _fileName;
        private readonly object _lock = new object();

        public InteractLog(string fileName)
        {
            _fileName = fileName;
        }

        public void Info(string msg)
        {
            try
            {
                lock (_lock)
                {
                    File.AppendAllText(Path.Combine(Main.config.AppData, _fileName), string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}{2}", DateTime.UtcNow, msg, Environment.NewLine));
                }
            }
            catch (Exception)
            {
                // A log that cannot be written must not stop the command.
            }
        }
    }
}
