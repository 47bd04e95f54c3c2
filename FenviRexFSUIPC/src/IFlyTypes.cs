using System.Runtime.InteropServices;

namespace FenviRex.FSUIPC
{
    /// <summary>
    /// Results of the iFly 747 SDK link. IFly.GetError indexes its table by the value.
    /// </summary>
    internal enum IFlyResult
    {
        OK = 0,
        SDK_STATE_OFF = 1,
        SDK1_FMAP_FAIL = 2,
        SDK2_FMAP_FAIL = 3,
        SDK1_VMAP_FAIL = 4,
        SDK2_VMAP_FAIL = 5
    }

    /// <summary>
    /// iFly 747 key commands sent with WM_COPYDATA. The transponder mode selector positions 0-5
    /// are sent as 1202 plus the position. The CDU3 key numbers are this project's own: the SDK's
    /// table was not at hand, and nothing sends them yet.
    /// </summary>
    internal enum IFly744Command
    {
        KEY_COMMAND_IFLY744_FMS_CDU3_1 = 1801,
        KEY_COMMAND_IFLY744_FMS_CDU3_2 = 1802,
        KEY_COMMAND_IFLY744_FMS_CDU3_3 = 1803,
        KEY_COMMAND_IFLY744_FMS_CDU3_4 = 1804,
        KEY_COMMAND_IFLY744_FMS_CDU3_5 = 1805,
        KEY_COMMAND_IFLY744_FMS_CDU3_6 = 1806,
        KEY_COMMAND_IFLY744_FMS_CDU3_7 = 1807,
        KEY_COMMAND_IFLY744_FMS_CDU3_8 = 1808,
        KEY_COMMAND_IFLY744_FMS_CDU3_9 = 1809,
        KEY_COMMAND_IFLY744_FMS_CDU3_0 = 1810
    }

    /// <summary>
    /// The command block passed as WM_COPYDATA data.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct IFlyMessage
    {
        public int Command;
        public int Value1;
        public int Value2;
    }
}
