/*
 * Holds application-wide state and helpers: configuration, flight and position data, resource
 * lookups, combo box filling, sound playback and error logging. Sounds play one at a time on a
 * single BackgroundWorker. Requests that arrive while it runs wait in a locked queue, which the
 * worker drains. Errors get system and log details, are echoed to the main form's console, and are
 * collected in the error form, which is then shown over the main form.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Media;
using System.Resources;
using System.Windows.Forms;
using System.Threading.Tasks;

namespace FenviRex {
  /// <summary>
  /// Colors passed to the main form's ShowMessage for each kind of message.
  /// </summary>
  public static class MsgColors {
    public static readonly Color TextColor = Color.FromArgb(16, 153, 0);
    public static readonly Color DebugTextColor = Color.FromArgb(0xaa, 0xaa, 0xaa);
    public static readonly Color ErrorColor = Color.Red;
    public static readonly Color WarnColor = Color.OrangeRed;
    public static readonly Color SysMsgColor = Color.Blue;
    public static readonly Color OKColor = Color.DarkGreen;
  }

  public static class Main {
    public static readonly ResourceManager rsrcMgr = new ResourceManager(typeof(FenviRex.Properties.Resources));

    /// <summary>
    /// The handler is attached once, before any PlayWav call can start the worker.
    /// </summary>
    static Main() {
      sndWorker.DoWork += sndWorker_DoWork;
    }

    public static readonly Configuration config = new Configuration();
    public static FlightData info = new FlightData();
    public static readonly OfflinePositionData positions = new OfflinePositionData();
    public static PositionData pos;
    public static AircraftInfo acInfo;

    /// <summary>
    /// The selection is matched by ToString text. newValue wins when it has text; otherwise the
    /// current selection is kept. When nothing matches, index 0 is chosen, which is firstEntry if
    /// one was given. For example, choices A, B, C with B selected and a null newValue are refilled
    /// and B is reselected.
    /// </summary>
    public static void SetComboChoices(ComboBox combo, IEnumerable<object> choices, object newValue, string firstEntry = null) {
      if (combo == null)
        return;

      // Calls from other threads are resent to the control's UI thread, since a WinForms control
      // may only be changed there.
      if (combo.InvokeRequired) {
        combo.Invoke(new SetComboDelegate(SetComboChoices), new object[] { combo, choices, newValue, firstEntry });
        return;
      }

      string initVal = newValue == null ? string.Empty : newValue.ToString(),
        currVal = combo.SelectedIndex == -1 ? string.Empty : combo.SelectedItem.ToString();
      if (!string.IsNullOrEmpty(initVal))
        currVal = initVal;

      // BeginUpdate and EndUpdate hold off redrawing while the list is rebuilt.
      combo.BeginUpdate();
      combo.Items.Clear();
      if (!string.IsNullOrEmpty(firstEntry))
        combo.Items.Add(firstEntry);

      if (choices != null) { 
        foreach (object opt in choices) {
          combo.Items.Add(opt);
          if (opt.ToString().Equals(currVal))
            combo.SelectedItem = opt;
        }
      }

      if (combo.Items.Count > 0)
        combo.SelectedIndex = Math.Max(0, combo.SelectedIndex);

      combo.EndUpdate();
    }

    /// <summary>
    /// While the worker is busy, the name is queued and played after the current sound; otherwise
    /// the worker starts with it at once.
    /// </summary>
    public static void PlayWav(string fileName) {
      if (sndWorker.IsBusy) {
        lock (sndQueue) {
          sndQueue.Enqueue(fileName);
        }
      }
      else {
        sndWorker.RunWorkerAsync(fileName);
      }
    }

    /// <summary>
    /// Plays the argument, then keeps taking queued names until the queue is empty, so one run can
    /// play many sounds. A name that is not an existing file is looked up as a resource. Any
    /// failure sounds the system asterisk, and a missing resource is also shown and logged.
    /// </summary>
    private static void sndWorker_DoWork(object sender, DoWorkEventArgs e) {
      string argument = e.Argument.ToString();
      SoundPlayer player = new SoundPlayer();

      while (!string.IsNullOrEmpty(argument) && !e.Cancel) {
        try {
          if (File.Exists(argument)) {
            using (Stream snd = new FileStream(argument, FileMode.Open, FileAccess.Read, FileShare.Read)) {
              player.Stream = snd;
              player.PlaySync();
            }
          } else {
            player.Stream = rsrcMgr.GetStream(argument) ?? throw new FileNotFoundException(argument);
            player.PlaySync();
          }
        }
        catch (MissingManifestResourceException mmre) {
          Forms.Main.ShowMessage(string.Format("Cannot find '{0}' Resource", argument), MsgColors.ErrorColor, true);
          SystemSounds.Asterisk.Play();
          LogError(new Error(string.Format("Cannot find resource '{0}'", argument), mmre), false);
        }
        catch (Exception) {
          SystemSounds.Asterisk.Play();
        }
        // Taking the next name under the same lock as PlayWav's enqueue stops the two threads from
        // using the Queue at once.
        lock (sndQueue) {
          argument = sndQueue.Count == 0 ? null : sndQueue.Dequeue();
        }
      }
    }

    public static string GetResourceString(string name) {
      // The empty culture name gives the invariant culture, so neutral resource strings are
      // returned whatever the UI language is.
      return rsrcMgr.GetString(name, new CultureInfo(string.Empty));
    }

    public static ushort Beta {
      get {
        var appVer = new Version(Application.ProductVersion);
        return (ushort)appVer.Revision;
      }
    }

    public static void LogTaskError(Task t) {
      // The inner exception is preferred because a Task wraps its failures in an
      // AggregateException.
      LogError(new Error(t.Exception.InnerException ?? t.Exception), true, true);
    }

    public static void LogError(Error e) {
      LogError(e, true);
    }

    /// <summary>
    /// Replaces the aircraft, airport and virtual airline lists that are not null, and saves them.
    /// </summary>
    public static void SetConfiguration(ICollection<Aircraft> aircraft, ICollection<Airport> airports, ICollection<VirtualAirline> vas) {
      if (aircraft != null) {
        config.ClearEquipment();
        foreach (Aircraft ac in aircraft)
          config.AddEquipment(ac);
        config.SaveEquipment();
      }
      if (airports != null) {
        config.ClearAirports();
        foreach (Airport apt in airports)
          config.AddAirport(apt);
        config.SaveAirports();
      }
      if (vas != null) {
        config.ClearVirtualAirlines();
        foreach (VirtualAirline va in vas)
          config.Add(va);
        config.SaveVirtualAirlines();
      }
    }

    /// <summary>
    /// When system info exists, a SystemInfo built from it is refreshed with memory and disk stats
    /// and attached. With attachLog, the log file is opened with ReadWrite sharing so that a writer
    /// holding it open does not block the read. If reading fails, the exception message is stored
    /// in its place.
    /// </summary>
    public static void LogError(Error e, bool showInConsole, bool showStackTrace = false, bool attachLog = false) {
      if (config.SysInfo != null) {
        var sysInfo = new SystemInfo(Main.config.SysInfo);
        sysInfo.UpdateMemoryStats();
        sysInfo.UpdateDiskStats();
        e.SystemInformation = sysInfo;
      }

      if (attachLog) {
        try {
          const int bufSize = 64 * 1024;
          const FileShare shareFlags = FileShare.ReadWrite;
          var logpath = Path.Combine(config.AppData, "fenviRex.log");
          using (var fs = new FileStream(logpath, FileMode.Open, FileAccess.Read, shareFlags, bufSize, FileOptions.SequentialScan))
          using (var reader = new StreamReader(fs))
          {
            e.Add("log", reader.ReadToEnd(), false);
          }
        }
        catch (Exception ex) {
          e.Add("log", ex.Message, false);
        }
      }

      // A stack trace is shown only when there is an error object.
      showStackTrace &= e != null;
      if (showInConsole || showStackTrace) {
        Forms.Main.ShowMessage(e.Message, MsgColors.ErrorColor, true);
      }
      if (showStackTrace)
        Forms.Main.ShowMessage(e.Exception.StackTrace, MsgColors.ErrorColor, true);

      Forms.Error.Add(e);
      // The error form is opened through Invoke so this works from worker threads. It opens only
      // while the main form is still undisposed and visible.
      if (!Forms.Error.Visible && !Forms.Main.IsDisposed && Forms.Main.Visible)
        Forms.Main.Invoke(new MethodInvoker(() => Forms.Error.Show(Forms.Main)));
    }

    private delegate void SetComboDelegate(ComboBox c, IEnumerable<object> opts, object newValue, string fE);

    private static readonly BackgroundWorker sndWorker = new BackgroundWorker();
    private static readonly Queue<string> sndQueue = new Queue<string>();
  }
}
