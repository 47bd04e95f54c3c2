/*
 * Wraps the native SDK DLL through P/Invoke. Open starts a session with SDK_VERSION and records
 * success in isConnected. ReadData and SendCommand call the DLL directly, and Close or Dispose end
 * the session. Native int results are cast to LDSResult, and GetError turns them into the text
 * carried by LDSException.
 */
using System;
using System.Runtime.InteropServices;

namespace FenviRex.LDS32 {
  internal enum LDSResult {
    TIMEOUT = -4,
    NO_DLL = -3,
    BAD_SDK_VERSION = -2,
    INVALID_REQUEST = -1,
    FS_NOT_RESPONDING = 0,
    OK = 1,
  }

  internal enum LDSCommand {
    CLOSE_FROM_FS = 3,
    OPEN_FROM_FS = 2,
    OPEN = 1,
    CLOSE = 0
  }

  internal enum LDSControl {
    LVLD_NAV1_AUTO_MAN = 26, //0 auto, 1-manual
    LVLD_NAV2_AUTO_MAN = 27, //0-auto, 1-manual
    LVLD_NAV1_CRS = 28, //int, 0-360
    LVLD_NAV2_CRS = 29, //int, 0-360
    LVLD_NAV1_FREQ = 30, //int, 108-118
    LVLD_NAV2_FREQ = 31, //int, 108 - 118

    LVLD_XPDR_MODE = 180,
    LVLD_XPDR_KEY_1 = 181,
    LVLD_XPDR_KEY_0 = 188,
    LVLD_XPDR_IDENT = 190,
    LVLD_XPDR_TCAS_MODE = 191,
  }

  [global::System.Serializable()]
  class LDSException : Exception {
    /// <summary>
    /// The message comes from LDS.GetError before Result is set, so a code with no table entry
    /// gives the "Unknown code" text.
    /// </summary>
    public LDSException(LDSResult result)
        : base(LDS.GetError(result)) {
      this.Result = result;
    }

    public LDSResult Result { get; private set; }
  }

  /// <summary>
  /// Interface to the LVLDSDK DLL
  /// </summary>
  internal class LDS : IDisposable {
    private const int SDK_VERSION = 202;
    private bool isConnected = false;

    [DllImport("LVLDSDK.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern int LVLDSession(int flag, int LVLDVersion);

    [DllImport("LVLDSDK.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern int SendLVLDCommand(int flag, int Value);

    [DllImport("LVLDSDK.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern int ReadLVLDData(out LDSData fData);

    public LDSResult Open() {
      try {
        // Any native value other than OK, including FS_NOT_RESPONDING (0), leaves the object
        // unconnected.
        LDSResult result = (LDSResult)LDS.LVLDSession((int)LDSCommand.OPEN, LDS.SDK_VERSION);
        this.isConnected = (result == LDSResult.OK);
        return result;
      }
      catch (System.DllNotFoundException) {
        this.isConnected = false;
        return LDSResult.NO_DLL;
      }
    }

    public void Close() {
      try {
        LDS.LVLDSession((int)LDSCommand.CLOSE, LDS.SDK_VERSION);
      }
      finally {
        this.isConnected = false;
      }
    }

    public void Dispose() {
      // The native close is skipped when Open never succeeded or Close already ran, so a second
      // Dispose does not call the DLL again.
      if (this.isConnected)
        this.Close();
    }

    internal LDSData ReadData() {
      var result = (LDSResult)LDS.ReadLVLDData(out var z);
      if (result != LDSResult.OK) {
        // Any result other than OK throws with that code, so no partly filled record is returned.
        throw new LDSException(result);
      }
      return z;
    }

    internal LDSResult SendCommand(LDSControl ctl, int value) {
      return (LDSResult)LDS.SendLVLDCommand((int)ctl, value);
    }

    public bool Connected { get { return this.isConnected; } }

    private static readonly string[] ERRORS = new string[] {
      "LVLDSDK.dll not found",
      "Bad LDS SDK version",
      "Invalid Request",
      "FS Not Responding",
      "OK"
    };

    public static string GetError(LDSResult r) {
      // The offset maps NO_DLL (-3) to index 0 and OK (1) to index 4. TIMEOUT (-4) gives -1, and
      // any code above 1 gives 5 or more. Both fall to the last branch, which gives for example
      // "Unknown code - -4".
      var i = (int)r - (int)LDSResult.NO_DLL;
      if (i >= 0 && i < ERRORS.Length) {
        return ERRORS[i];
      }
      else {
        return String.Format("Unknown code - {0}", (int)r);
      }
    }
  }
}
