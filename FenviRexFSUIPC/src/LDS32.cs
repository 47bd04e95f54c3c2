/*
 * Calls the SDK DLL directly through P/Invoke with the cdecl convention. A session is opened with
 * flag 1 and closed with flag 0, passing the same SDK version both times. Read failures surface as
 * LDSException, while command results are returned as codes.
 */
using System;
using System.Runtime.InteropServices;

namespace FenviRex.FSUIPC {
	internal class LDS32:LDS {
		private const int SDK_VERSION = 202;
		[DllImport("LVLDSDK.dll", CallingConvention=CallingConvention.Cdecl)]
		private static extern int LVLDSession(int flag, int LVLDVersion);
		[DllImport("LVLDSDK.dll", CallingConvention=CallingConvention.Cdecl)]
		private static extern int SendLVLDCommand(int flag, int Value);
		[DllImport("LVLDSDK.dll", CallingConvention=CallingConvention.Cdecl)]
		private static extern int ReadLVLDData(out LDSData fData);

		public LDS32(): base("LDS32") { }

		public override LDSResult Open() {
			try {
				LDSResult result = (LDSResult)LVLDSession(1, SDK_VERSION);
				_isConnected = result == LDSResult.OK;
				return result;
			} catch (DllNotFoundException) {
				_isConnected = false;
				return LDSResult.NO_DLL;
			}
		}

		public override void Close() {
			try {
				LVLDSession(0, SDK_VERSION);
			} finally {
				// The flag is cleared even if the native close call throws.
				_isConnected = false;
			}
		}

		internal override LDSData ReadData() {
			LDSResult r;
			LDSData d;
			// Any result other than OK becomes an exception, so callers see only valid data.
			if ((r = (LDSResult)ReadLVLDData(out d))!=LDSResult.OK) throw new LDSException(r);
			return d;
		}

		internal override LDSResult SendCommand(LDSControl ctl, int value) {
			return (LDSResult)SendLVLDCommand((int)ctl, value);
		}
	}
}
