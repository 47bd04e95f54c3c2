/*
 * Starts the client as a single instance across all sessions. A Global named mutex detects a
 * running copy, which is then asked to show itself through a broadcast registered window message.
 * Otherwise the main form runs while this process holds the mutex. Assembly resolution falls back
 * to assemblies that are already loaded.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace FenviRex {
  internal static class Program {
    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern uint RegisterWindowMessage(string msg);
    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    public static extern IntPtr SendMessage(IntPtr hwnd, uint msg, IntPtr wparam, IntPtr lparam);

    [STAThread]
    private static void Main() {
      bool createdNew;
      // createdNew is false when a mutex with this Global name already exists, in this session or
      // any other.
      using (var mutex = new Mutex(true, @"Global\fenviRex.Client", out createdNew)) {
        if (!createdNew) {
          // If the instance created by us is a duplicate, activate the first instance and terminate ourself.
          var ourProcess = Process.GetCurrentProcess();
          Process[] allProcesses = Process.GetProcessesByName(ourProcess.ProcessName);
          // Any process with the same name other than this one counts as a running copy. The
          // message is broadcast once to all top-level windows, and then this copy exits.
          foreach (Process p in allProcesses) {
            if (p.Id == ourProcess.Id)
              continue;
            SendMessage(HWND_BROADCAST, WM_SHOWFIRSTINSTANCE, IntPtr.Zero, IntPtr.Zero);
            return;
          }

          // If no other instance found (yet we mutex failed), warn user and terminate.
          MessageBox.Show("fenviRex is already running.", "fenviRex", MessageBoxButtons.OK, MessageBoxIcon.Error);
          return;
        }

        AppDomain.CurrentDomain.AssemblyResolve += AssemblyResolve;
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        DPI.SetDPIAware();
        Application.Run(new frmMain());
        // Keeps the mutex reachable until the form closes, so it is not collected and released
        // early.
        GC.KeepAlive(mutex);
      }
    }

    /// <summary>
    /// Returns an already loaded assembly whose full name matches exactly. Returning null lets
    /// normal resolution failure proceed.
    /// </summary>
    private static Assembly AssemblyResolve(object sender, ResolveEventArgs args) {
      Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
      foreach (Assembly asm in assemblies) {
        if (asm.FullName == args.Name) {
          return asm;
        }
      }
      return null;
    }

    /// <summary>
    /// RegisterWindowMessage returns the same id for the same string in every process, so all
    /// copies agree on the message number.
    /// </summary>
    internal static readonly uint WM_SHOWFIRSTINSTANCE = RegisterWindowMessage("WM_SHOWFIRSTINSTANCE|fenviRex.Client");
    private static readonly IntPtr HWND_BROADCAST = new IntPtr(0xffff);
  }
}
