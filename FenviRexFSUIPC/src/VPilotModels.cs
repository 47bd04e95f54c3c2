using System.Runtime.InteropServices;

namespace FenviRex.FSUIPC
{
    #region Messages

#if VPILOT_MODELS_MESSAGE
    /// <summary>
    /// Structure of plugin message header read from local plugin
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    struct VPilotMessage
    {
        /// <summary>
        /// Message severity which determines the color in vPilot message window
        /// </summary>
        public ushort Severity;

        /// <summary>
        /// Time to live of the message in the message window in seconds
        /// </summary>
        public ushort TimeToLive;

        /// <summary>
        /// Network encoded line feed separated message which may contain ANSI color formatting data
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 500)]
        public string Message;
    }
#endif

    #endregion

    #region Commands

    /// <summary>
    /// Sent as 2 bytes after the header. The numbers are what the plugin receives, so they must
    /// stay fixed.
    /// </summary>
    enum VPilotCommand : ushort
    {
        /// <summary>
        /// Zero is not used as a command.
        /// </summary>
        ToggleCockpitWarnings = 1,
        ToggleCockpitAutobrake = 2,
        ToggleCockpitEngines = 3,
        ToggleNavLights = 4,
        ToggleBeaconLights = 5,
        ToggleLogoLights = 6,
        ToggleWingLights = 7,
        ToggleRunwayTurnoffLights = 8,
        TogglePapiLights = 9,
        ToggleCockpitLights = 10,
        EnableModeC = 11,
        DisableModeC = 12
    }

    #endregion

    #region Data

#pragma warning disable CS0649

    /// <summary>
    /// Structure of the validity header of the data struct
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    struct VPilotData
    {
        /// <summary>
        /// Determines that the vPilot is connected and there has been data written or updated in the data struct
        /// </summary>
        public bool Connected;

        /// <summary>
        /// Determines that the vPilot sim worker thread is running. You can use this to find out if vPilot or plugin worker crashes are preventing commands from being executed
        /// It is recommended that you check this flag before sending commands via the command struct
        /// </summary>
        public bool WorkerRunning;

        /// <summary>
        /// Tells which aircraft block the plugin has filled. Field order must match the plugin's
        /// layout, because marshalling is sequential.
        /// </summary>
        public bool HasPmdg737Data;
        public bool HasPmdg747Data;
        public bool HasPmdg757Data;
        public bool HasPmdg767Data;
        public bool HasPmdg777Data;
        public bool HasPmdgNGXData;

        /// <summary>
        /// True if the struct contains enhanced warning sound user preference data in the validity header
        /// If the data has been populated the plugin will be able to load cockpit warnings and caution sounds from the dedicated location in the PMDG document folder
        /// Does not apply to NGX / 777
        /// This flag can be false despite vPilot and the PMDG plugin running without any errors. This would indicate that the user has not configured their PMDGOptions.ini
        /// file to use the enhanced warning sound option
        /// </summary>
        public bool HasEnhancedWarningSounds;

        /// <summary>
        /// True if the struct contains FMGC data
        /// If the data has been populated the plugin will be able to read FMGC vRef and v2 data
        /// Only applies to the 744
        /// NGX / 777 have this data as part of their general struct and the flag is not used
        /// </summary>
        public bool HasFmgcData;

        /// <summary>
        /// ID of the newest message the plugin has put in the message file
        /// </summary>
        public uint LastMessageID;
    }

#pragma warning restore
    #endregion
}
