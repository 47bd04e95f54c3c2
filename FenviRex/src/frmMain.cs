/*
 * Declares the fields of the main Windows Forms window: two user32 imports that act on a window
 * handle, counters and flags kept between calls, a background task paired with its cancellation
 * source, and the menus, tabs, timers, status panels and input controls of the form. Being a
 * partial class, these fields are shared with every other part of the class.
 */
using System;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.Threading;
using Microsoft.Win32;
using System.Management;
namespace FenviRex
{
	public partial class frmMain : System.Windows.Forms.Form
	{

        /// <summary>
        /// Imported from user32; it asks Windows to bring the window with this handle to the
        /// foreground, and returns false when that request is refused.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// The int is a Win32 show-window command passed straight through; the returned bool
        /// reports whether the window was visible before the call, not whether the call succeeded.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "ShowWindow")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// Holds the one Failures object that the form's methods share; it stays null until
        /// something assigns it.
        /// </summary>
        private Failures fCfg;
        private int failureCount = 0;
        private bool pauseStatus = false;
        /// <summary>
        /// As a ushort this counter ranges over 0 to 65535, and an unchecked increment past the top
        /// wraps back to 0 rather than throwing.
        /// </summary>
        private ushort pbCheckCount = 0;
        private bool closeOnOpen = false;
        /// <summary>
        /// Being a uint const, the value is fixed at compile time, copied into each place that
        /// reads it, and can never be negative.
        /// </summary>
        private const uint RestoreWaitTime = 55000;

        /// <summary>
        /// Null until a task is assigned, so code that reads it must allow for that.
        /// </summary>
        private System.Threading.Tasks.Task _updTask;
        /// <summary>
        /// Cancelling this source only signals its token; any task holding the token stops only if
        /// it checks that token itself. The source is IDisposable, so replacing it without
        /// disposing it leaves the old one undisposed.
        /// </summary>
        private System.Threading.CancellationTokenSource _updTokenSource;

        /// <summary>
        /// Components added to this container are disposed when the container is disposed.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MenuStrip mainMenu1;
        private System.Windows.Forms.GroupBox authFrame;
        private System.Windows.Forms.Button cmdStartStopFlight;
        private System.Windows.Forms.Button cmdPIREP;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox txtUserID;
        private System.Windows.Forms.GroupBox flightInfoFrame;
        private System.Windows.Forms.ComboBox cboEquipment;
        private System.Windows.Forms.LinkLabel lblAirportD;
        private System.Windows.Forms.ComboBox cboAirportD;
        private System.Windows.Forms.TextBox txtCallsign;
        private System.Windows.Forms.LinkLabel lblEQ;
        private System.Windows.Forms.Label lblCallsign;
        private System.Windows.Forms.TextBox txtAirportD;
        private System.Windows.Forms.Label lblAirportA;
        private System.Windows.Forms.Label lblAirportL;
        private System.Windows.Forms.ComboBox cboAirportL;
        private System.Windows.Forms.ComboBox cboAirportA;
        private System.Windows.Forms.TextBox txtAirportA;
        private System.Windows.Forms.TextBox txtAirportL;
        private System.Windows.Forms.ComboBox cboNetwork;
        private System.Windows.Forms.Label lblNetwork;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox txtCruiseAlt;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txtRoute;
        private System.Windows.Forms.TextBox txtRemarks;
        private System.Windows.Forms.TabControl SSTab1;
        private System.Windows.Forms.TabPage tabPageChat;
        private ToolTip toolTip1;
        private StatusStrip sbMain;
        private ToolStripStatusLabel _sbMain_Panel1;
        private ToolStripStatusLabel _sbMain_Panel2;
        private ToolStripStatusLabel _sbMain_Panel3;
        private ToolStripStatusLabel _sbMain_Panel4;
        private ToolStripMenuItem mnuFlight;
        private ToolStripMenuItem mnuFailures;
        private ToolStripMenuItem mnuHelp;
        private ToolStripMenuItem mnuFailuresEnabled;
        private ToolStripMenuItem mnuFailuresSilent;
        private ToolStripMenuItem mnuHelpAbout;
        private ContextMenuStrip mnuTray;
        private ToolStripMenuItem mnuSysTrayRestore;
        private BoundedRichTextBox rtfText;
        private TextBox txtCmd;
        /// <summary>
        /// Fully qualified because System.Threading is also imported and declares its own Timer, so
        /// the bare name would be ambiguous. A Forms timer raises Tick on the UI thread, so its
        /// handlers can touch controls without marshalling.
        /// </summary>
        private System.Windows.Forms.Timer tmrFailures;
        private System.Windows.Forms.Timer tmrStartCheck;
        private System.Windows.Forms.Timer tmrFlightTime;
        private SaveFileDialog saveFileDialog1;
        /// <summary>
        /// A NotifyIcon stays in the notification area until it is hidden or disposed, even after
        /// the form itself is hidden.
        /// </summary>
        private NotifyIcon notifyIcon1;
        private ToolStripMenuItem mnuWeatherReport;
        private Panel pnlFlightInfo;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem mnuOpenFlightPlan;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripMenuItem mnuExit;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem mnuConfig;
        private ToolStripMenuItem mnuUpdateDataFiles;
        private TabPage tabpageProgress;
        private GroupBox grpProgressInfo;
        private Panel pnlProgress;
        private Label lblProgAirportA;
        private Label lblProgAirportD;
        private ProgressBar prgFlightDistance;
        private Label label24;
        private Label lblProgTimeRemaining;
        private Label label25;
        private Label lblArrivalTime;
        private Label label26;
        private Label lblProgClosestAirport;
        private Label label30;
        private Label label29;
        private Label label28;
        private Label label27;
        private Label lblProgFuel;
        private Label lblProgWeight;
        private Label lblProgExhaustDistance;
        private Label lblProgExhaustTime;
        private Label lblDistAirportA;
        private Label lblProgAirportL;
        private ToolStripMenuItem mnuProgress;
        private ContextMenuStrip mnuRTF;
        private ToolStripMenuItem mnuRTFSelectAll;
        private ToolStripMenuItem mnuRTFCopy;
        private ToolStripMenuItem mnuRTFCopyAll;
        private ToolStripMenuItem mnuRTFClearAll;
        private Label lblDivertAprort;
        private Label lblProgDivertAirport;
        private ToolStripMenuItem mnuErrorTest;
        private Label lblType;
        private RadioButton rdoVFR;
        private Panel pnlType;
        private RadioButton rdoIFR;
        private GroupBox grpAccountInfo;
        private Label lblVA;
        private Label lblHasKey;
        private Label lblAcctStatus;
        private ComboBox cboVA;
        private ToolStripMenuItem mnuSubmitFlight;
        private TextBox txtEquipment;
        private Label lblPax;
        private NumberBox txtPaxCount;
    }
}
