namespace FenviRex.FSUIPC
{
    /// <summary>
    /// Level-D SDK results. The values from TIMEOUT up cross the lds32.exe proxy and equal the
    /// proxy's own; NO_PROXY is this side's. LDS.GetError indexes its table by value + 5.
    /// </summary>
    internal enum LDSResult
    {
        NO_PROXY = -5,
        TIMEOUT = -4,
        NO_DLL = -3,
        BAD_SDK_VERSION = -2,
        INVALID_REQUEST = -1,
        FS_NOT_RESPONDING = 0,
        OK = 1
    }

    /// <summary>
    /// Level-D SDK controls. The values are sent to lds32.exe and must equal its LDSControl.
    /// </summary>
    internal enum LDSControl
    {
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
}
