/*
 * Connects to a simulator add-on through two named shared-memory regions and window messages. Open
 * maps both regions, checks that the aircraft state can be read, and registers the message id that
 * SendCommand uses. ReadData and ReadCDU copy the start of their region into a struct, and they
 * report whether the add-on's state field shows it running. SendCommand posts each command to the
 * simulator window as a WM_COPYDATA message. A failed read calls Close, which resets the handle,
 * the message id and the connected flag, so Open must run again before more reads or sends.
 */
using System;
using System.Runtime.InteropServices;
using System.IO.MemoryMappedFiles;

namespace FenviRex.FSUIPC {
	internal class IFly: IDisposable {
		#region Native FSUIPC Functions
		[DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
		private static extern System.UInt32 RegisterWindowMessage(string msg);
		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern System.IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, IntPtr lParam);
		[DllImport("User32.dll", SetLastError = true)] public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, ref COPYDATASTRUCT lParam);
		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
		#endregion

		#region Local Constants
		private const string SDK1_744_Name = "iFly744_SDK_FileMappingObject";
		private const string SDK2_744_Name = "iFly744_SDK2_FileMappingObject";
		private const string CMDMSG_Name = "iFly744_MSG_GAU";
		/// <summary>
		/// GetError looks these texts up by the numeric value of an IFlyResult, so index order must
		/// follow the enum values.
		/// </summary>
		private static readonly string[] ERRORS = new string[] { "OK", "SDK Not Running", "SDK1 File Map Failed", "SDK2 File Map Failed", "SDK1 View Map Failed", "SDK2 View Map Failed" };
		private const int WM_COPYDATA = 0x004A;
		/// <summary>
		/// Only this value of the shared state field counts as running; any other value is reported
		/// as SDK_STATE_OFF.
		/// </summary>
		private const int iFly744_RUNNING = 1;
		#endregion

		#region Private Members
		/// <summary>
		/// These marshalled struct sizes set how many bytes each read copies and how large the
		/// COPYDATA payload is.
		/// </summary>
		private readonly int DATA_SIZE = Marshal.SizeOf(typeof(IFlyData));
		private readonly int CDU_SIZE = Marshal.SizeOf(typeof(IFlyCDUData));
		private readonly int CMD_SIZE = Marshal.SizeOf(typeof(IFlyMessage));
		private IntPtr _fsWindowID = IntPtr.Zero;
		private MemoryMappedFile _dataView;
		private MemoryMappedFile _cmdView;
		private MemoryMappedViewStream _dvs;
		private MemoryMappedViewStream _cvs;
		private System.UIntPtr _msgID = System.UIntPtr.Zero;
		private bool _isConnected = false;
		#endregion


		#region Public Properties and Methods
		/// <summary>
		/// The entry at index n is the CDU3 key command for digit n. For example, CDU_DIGITS[7] is
		/// the key for 7.
		/// </summary>
		internal static readonly IFly744Command[] CDU_DIGITS = new IFly744Command[] {
			IFly744Command.KEY_COMMAND_IFLY744_FMS_CDU3_0, IFly744Command.KEY_COMMAND_IFLY744_FMS_CDU3_1,
			IFly744Command.KEY_COMMAND_IFLY744_FMS_CDU3_2, IFly744Command.KEY_COMMAND_IFLY744_FMS_CDU3_3,
			IFly744Command.KEY_COMMAND_IFLY744_FMS_CDU3_4, IFly744Command.KEY_COMMAND_IFLY744_FMS_CDU3_5,
			IFly744Command.KEY_COMMAND_IFLY744_FMS_CDU3_6, IFly744Command.KEY_COMMAND_IFLY744_FMS_CDU3_7,
			IFly744Command.KEY_COMMAND_IFLY744_FMS_CDU3_8, IFly744Command.KEY_COMMAND_IFLY744_FMS_CDU3_9
		};

		public bool Connected {
			get { return _isConnected; }
		}

		public uint CommandMessageID {
			get { return _msgID.ToUInt32(); }
		}

		/// <summary>
		/// The simulator's main window (class FS98MAIN), which takes the commands; 0 when none.
		/// </summary>
		internal static int FindSimWindow() {
			return FindWindow("FS98MAIN", null).ToInt32();
		}

		public IFlyResult Open(int hWnd) {
			try {
				// CreateOrOpen creates the region when it does not exist yet. A new Windows
				// mapping is zero-filled, so the state field reads 0 and Open still returns OK,
				// with ReadData reporting SDK_STATE_OFF.
				_dataView = MemoryMappedFile.CreateOrOpen(SDK1_744_Name, DATA_SIZE + 64);
				_dvs = _dataView.CreateViewStream();
				_cmdView = MemoryMappedFile.CreateOrOpen(SDK2_744_Name, CDU_SIZE + 64);
				_cvs = _cmdView.CreateViewStream();
				IFlyData d;
				// Only a read failure counts here; a returned SDK_STATE_OFF still leaves the
				// connection marked open.
				IFlyResult r = ReadData(out d);
				// SDK_STATE_OFF is let through here, so the object connects even before the add-on
				// is running.
				if (r != IFlyResult.OK && r != IFlyResult.SDK_STATE_OFF) return r;
				// Initialize message functions
				_fsWindowID = new IntPtr(hWnd);
				// RegisterWindowMessage returns the same id for the same string in every process,
				// which lets the receiver recognise the dwData tag. With hWnd 0, the id stays
				// zero.
				if (hWnd != 0) _msgID = new UIntPtr(RegisterWindowMessage(CMDMSG_Name));
				_isConnected = true;
				return IFlyResult.OK;
			} catch (Exception) {
				// Close resets the connection state before the failure is reported.
				Close();
				return IFlyResult.SDK_STATE_OFF;
			}
		}

		public IFlyResult ReadData(out IFlyData d) {
			d = default(IFlyData);
			// A closed view stream cannot be read, so this check sees a connection that Close has
			// already torn down.
			if (!_dvs.CanRead) {
				Close();
				return IFlyResult.SDK1_FMAP_FAIL;
			}
			try {
				// The lock keeps the Position reset and the Read together, so two threads cannot
				// interleave on the shared stream.
				lock (_dvs) {
					byte[] b = new Byte[DATA_SIZE];
					_dvs.Position = 0;
					_dvs.Read(b, 0, DATA_SIZE);
					// PtrToStructure needs unmanaged memory, so the bytes are first copied into a
					// temporary native buffer.
					IntPtr p = Marshal.AllocHGlobal(DATA_SIZE);
					Marshal.Copy(b, 0, p, DATA_SIZE);
					d = (IFlyData)Marshal.PtrToStructure(p, typeof(IFlyData));
					Marshal.FreeHGlobal(p);
					return d.iFly744_STATE == iFly744_RUNNING ? IFlyResult.OK : IFlyResult.SDK_STATE_OFF;
				}
			} catch (Exception) {
				Close();
				return IFlyResult.SDK1_VMAP_FAIL;
			}
		}

		public IFlyResult ReadCDU(out IFlyCDUData d) {
			d = default(IFlyCDUData);
			if (!_cvs.CanRead) {
				Close();
				return IFlyResult.SDK2_FMAP_FAIL;
			}
			try {
				lock (_cvs) {
					byte[] b = new byte[CDU_SIZE];
					_cvs.Position = 0;
					_cvs.Read(b, 0, CDU_SIZE);
					IntPtr p = Marshal.AllocHGlobal(CDU_SIZE);
					Marshal.Copy(b, 0, p, CDU_SIZE);
					d = (IFlyCDUData)Marshal.PtrToStructure(p, typeof(IFlyCDUData));
					Marshal.FreeHGlobal(p);
					return d.iFly744_STATE == iFly744_RUNNING ? IFlyResult.OK : IFlyResult.SDK_STATE_OFF;
				}
			} catch (Exception) {
				Close();
				return IFlyResult.SDK2_VMAP_FAIL;
			}
		}

		/// <summary>
		/// SendMessage blocks until the simulator window has handled WM_COPYDATA. For that reason
		/// the native buffer is freed only after the call returns.
		/// </summary>
		public void SendCommand(IFly744Command cmd, int v1 = 0, int v2 = 0) {
			IFlyMessage m = new IFlyMessage { Command = (int)cmd, Value1 = v1, Value2 = v2 };
			IntPtr l = Marshal.AllocHGlobal(CMD_SIZE);
			Marshal.StructureToPtr(m, l, true);
			COPYDATASTRUCT cds = new COPYDATASTRUCT {
				dwData = _msgID,
				cbData = CMD_SIZE,
				lpData = l
			};
			IFly.SendMessage(_fsWindowID, WM_COPYDATA, 0, ref cds);
			Marshal.FreeHGlobal(l);
		}

		/// <summary>
		/// Streams are closed before their mappings are disposed. The finally block clears the
		/// handle, the message id and the flag even if disposal throws.
		/// </summary>
		public void Close() {
			try {
				_cvs.Close();
				_dvs.Close();
				_cmdView.Dispose();
				_dataView.Dispose();
			} finally {
				_fsWindowID = IntPtr.Zero;
				_msgID = System.UIntPtr.Zero;
				_isConnected = false;
			}
		}

		public static string GetError(IFlyResult r) {
			int i = (int)r;
			// Values from 0 to 5 index ERRORS. Any other value gives text with both the number and
			// the enum name, such as "Unknown code - 9 / 9".
			return (i >= 0 && i < ERRORS.Length) ? ERRORS[i] : String.Format("Unknown code - {0} / {1}", (int)r, r);
		}

		public void Dispose() {
			if (_isConnected) Close();
		}
		#endregion
	}
}
