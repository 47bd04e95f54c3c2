using System;
using System.Runtime.InteropServices;

namespace FenviRex.FSUIPC
{
    #region Aircraft Type
    /// <summary>
    /// Stored as a single byte. The numeric values identify the variant, so existing numbers must
    /// not be changed.
    /// </summary>
    enum B757Type : byte
    {
        B752 = 0,
        B752F = 1,
        B753 = 2,
    }
    enum IF747 : byte
    {
        IF744 = 0,
        IF748 = 1,
    }
    #endregion

    /// <summary>
    /// Field order and types follow the Win32 COPYDATASTRUCT passed with WM_COPYDATA. Sequential
    /// layout keeps that order when marshalled.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    struct COPYDATASTRUCT
    {
        /// <summary>
        /// Pointer-sized, so the struct is 12 bytes in a 32-bit process and 24 in a 64-bit one.
        /// </summary>
        public UIntPtr dwData;
        public Int32 cbData;
        public IntPtr lpData;
    }

    /// <summary>
    /// Enumerates the different control surfaces to which the PMDG aircraft have event handlers
    /// </summary>
    /// <remarks>
    /// The <c>PMDG_BASE</c> items are event for all aircraft
    /// FSUIPC  requires the PMDG_BASE added to the event ID to specify to use the PMDG offset into the FS Control Table
    /// </remarks>
    enum ControlID
    {
        // ------------------------
        // PMDG FSUIPC IDs
        // ------------------------
        /// <summary>VOR1 OBI DEC10</summary>
        VOR1_OBI_DEC10 = 1026,
        /// <summary>VOR1 OBI INC10</summary>
        VOR1_OBI_INC10 = 1027,

        // ------------------------
        // PMDG AIRCRAFT CONTROLS
        // ------------------------
        // Std FSUIPC commands
        // These are command to the panel dll
        /// <summary>panel dll command for toggling open close last opened window</summary>
        KEY_PANEL_ID_TOGGLE = 0xFFE2, //0 flags

        /// <summary>panel dll command for opening a window</summary>
        KEY_PANEL_ID_OPEN = 0x103CB, // 0 flags
        /// <summary>panel dll command for closing a window</summary>
        KEY_PANEL_ID_CLOSE = 0x103CC,//0 flags

        /// <summary>command to toggle fuel valve open closed for all engines</summary>
        KEY_TOGGLE_FUEL_VALVE_ALL = 0x103BD,

        /// <summary>command to toggle fuel valve open closed for #1 engine</summary>
        KEY_TOGGLE_FUEL_VALVE_ENG1 = 0x103BE,

        /// <summary>command to toggle fuel valve open closed for #2 engine</summary>
        KEY_TOGGLE_FUEL_VALVE_ENG2 = 0x103BF,

        /// <summary>command to toggle fuel valve open closed for #3 engine</summary>
        KEY_TOGGLE_FUEL_VALVE_ENG3 = 0x103C0,

        /// <summary>command to toggle fuel valve open closed for #4 engine</summary>
        KEY_TOGGLE_FUEL_VALVE_ENG4 = 0x103C1,

        /// <summary>command to operate the jetway door</summary>
        KEY_JETWAY = 0x10487,

        /// <summary>command to operate the aircraft exit door</summary>
        KEY_AIRCRAFT_EXIT = 0x10355,

        /// <summary>key select</summary>
        KEY_SELECT = 0x10001,

        /// <summary>key select</summary>
        KEY_SELECT_1 = 0x10002,

        /// <summary>key select</summary>
        KEY_SELECT_2 = 0x10003,

        /// <summary>key select</summary>
        KEY_SELECT_3 = 0x10004,

        /// <summary>key select</summary>
        KEY_SELECT_4 = 0x10005,

        /// <summary>vor1 set</summary>
        VOR1_SET = 0x100B4,

        //VOR1 (LEFT) Decrement OBI CRS
        /// <summary>vor 1 obi decrement</summary>
        VOR1_OBI_DEC = 0x1007E,

        //VOR1 (LEFT) Increment OBI CRS
        VOR1_OBI_INC = 0x1007F,
        //VOR2 (RIGHT) set
        VOR2_SET = 0x100B5,

        /// <summary>command to set the parking brake</summary>
        KEY_PARK_BRAKE = 0x100D8,

        /// <summary>command to pause the sim</summary>
        KEY_PAUSE_ON = 0x10102,

        /// <summary>command to unpause the sim</summary>
        KEY_PAUSE_OFF = 0x10103,

        // MAX-TFDI XPDR
        TFDI_XPDR_MODE_INC = 0x12165, // XPDR Mode INC
        /// <summary>
        /// The DEC code is one below INC.
        /// </summary>
        TFDI_XPDR_MODE_DEC = 0x12164, // XPDR Mode DEC

        // ------------------------
        // PMDG AIRCRAFT CONTROLS
        // ------------------------
        // encoded control ID to support the expanded address space
        // these codes and ID map to the PMDG control values
        PMDG_BASE = 0x11000, // PMDG_BASE

        /// <summary>
        /// Above the other PMDG codes in this block, so it is not near the other course values.
        /// </summary>
        PMDG_CRS_L_SET = 0x148A4, //Left OBS/Course Select (push to sync/set)
        PMDG_CRS_R_SET = 0x148A5, //Right OBS/Course Select (push to sync/set)

        // 777 / NGX / 744 Common
        /// <summary>command to set the transponder mode</summary>
        PMDG_NGX_XPDR_MODE = 0x11320,

        /// <summary>
        /// PMDG codes here are PMDG_BASE plus the aircraft's own event offset. For example, 0x11320
        /// = 0x11000 + 0x320 for the NGX transponder mode.
        /// </summary>
        PMDG_NGX_XPDR_IDENT = 0x11326,

        /// <summary>
        /// TCAS Switches ----- Set only, no option for getting the current setting
        /// </summary>
        PMDG_NGX_TCAS_KNOB_1 = 0x11324,

        /// <summary>
        /// TCAS Switches ----- Set only, no option for getting the current setting
        /// </summary>
        PMDG_NGX_TCAS_KNOB_2 = 0x11325,

        /// <summary>
        /// TCAS Switches ----- Set only, no option for getting the current setting
        /// </summary>
        PMDG_NGX_TCAS_KNOB_3 = 0x11328,

        /// <summary>
        /// TCAS Switches ----- Set only, no option for getting the current setting
        /// </summary>
        PMDG_NGX_TCAS_KNOB_4 = 0x11327,

        // 777 XPDR and TCAS
        /// <summary>command to set the transponder mode</summary>
        PMDG_777_XPDR_MODE = 0x112ED,

        /// <summary>
        /// IDENT sits below MODE here (0x112EA vs 0x112ED), unlike the NGX pair, so the order of
        /// the codes cannot be assumed.
        /// </summary>
        PMDG_777_XPDR_IDENT = 0x112EA,

        // TCAS Switches ----- Set only, no option for getting the current setting
        PMDG_777_TCAS_KNOB_L = 0x112E8,
        /// <summary>
        /// The four 777 TCAS knobs are not in L-CL-CR-R numeric order: CR is 0x112EC and R is
        /// 0x112EB.
        /// </summary>
        PMDG_777_TCAS_KNOB_CL = 0x112E9,
        PMDG_777_TCAS_KNOB_CR = 0x112EC,
        PMDG_777_TCAS_KNOB_R = 0x112EB,

        // NGX NON-PMDG Transponder
        /// <summary>command for the default NGX transponder mode</summary>
        PMDG_XPDR_MODE = 0x1041B, //0

        // 747-4 XPDR and TCAS
        /// <summary>command to set the xpdr mode for a B744</summary>
        PMDG_744_XPDR_MODE = 0x11510,

        /// <summary>command to set the xpdr ident for a B744</summary>
        PMDG_744_XPDR_IDENT = 0x1150F,

        // TCAS Switches ----- Set only, no option for getting the current setting
        PMDG_744_TCAS_KNOB_L = 0x1150B,
        /// <summary>
        /// The 744 knobs, unlike the 777 ones, run in order from 0x1150B to 0x1150E.
        /// </summary>
        PMDG_744_TCAS_KNOB_CL = 0x1150C,
        PMDG_744_TCAS_KNOB_CR = 0x1150D,
        PMDG_744_TCAS_KNOB_R = 0x1150E,

        // NGX CDU
        PMDG_NGX_CDU_R_MENU = 0x1126F, // CDU MENU PUSH RIGHT ......... Use EVENT_CDU_ON / FALSE
        /// <summary>
        /// NGX CDU line-select keys step by one per key. L3 (0x11260) is skipped here.
        /// </summary>
        PMDG_NGX_CDU_R_L1 = 0x1125E, //  CDU LEFT 1 PUSH RIGHT ....... Use EVENT_CDU_ON / FALSE
        PMDG_NGX_CDU_R_L2 = 0x1125F, //  CDU LEFT 2 PUSH RIGHT ....... Use EVENT_CDU_ON / FALSE 
        PMDG_NGX_CDU_R_L4 = 0x11261, //  CDU LEFT 4 PUSH RIGHT ....... Use EVENT_CDU_ON / FALSE 
        PMDG_NGX_CDU_R_L5 = 0x11262, //  CDU LEFT 5 PUSH RIGHT ....... Use EVENT_CDU_ON / FALSE 
        PMDG_NGX_CDU_R_R5 = 0x11268, //  CDU RIGHT 5 PUSH RIGHT ....... Use EVENT_CDU_ON / FALSE 
        /// <summary>
        /// Number 9 is 0x11281 but 0 is 0x11283, so the keypad codes are not one contiguous run of
        /// ten.
        /// </summary>
        PMDG_NGX_CDU_R_1 = 0x11279, //  CDU NUMBER 1 PUSH RIGHT ............. Use EVENT_CDU_ON / FALSE
        PMDG_NGX_CDU_R_2 = 0x1127A, //  CDU NUMBER 2 PUSH RIGHT ............. Use EVENT_CDU_ON / FALSE 
        PMDG_NGX_CDU_R_3 = 0x1127B, //  CDU NUMBER 3 PUSH RIGHT ............. Use EVENT_CDU_ON / FALSE 
        PMDG_NGX_CDU_R_4 = 0x1127C, //  CDU NUMBER 4 PUSH RIGHT ............. Use EVENT_CDU_ON / FALSE 
        PMDG_NGX_CDU_R_5 = 0x1127D, //  CDU NUMBER 5 PUSH RIGHT ............. Use EVENT_CDU_ON / FALSE 
        PMDG_NGX_CDU_R_6 = 0x1127E, //  CDU NUMBER 6 PUSH RIGHT ............. Use EVENT_CDU_ON / FALSE 
        PMDG_NGX_CDU_R_7 = 0x1127F, //  CDU NUMBER 7 PUSH RIGHT ............. Use EVENT_CDU_ON / FALSE 
        PMDG_NGX_CDU_R_8 = 0x11280, //  CDU NUMBER 8 PUSH RIGHT ............. Use EVENT_CDU_ON / FALSE 
        PMDG_NGX_CDU_R_9 = 0x11281, //  CDU NUMBER 9 PUSH RIGHT ............. Use EVENT_CDU_ON / FALSE 
        PMDG_NGX_CDU_R_0 = 0x11283, //  CDU NUMBER 0 PUSH RIGHT ............. Use EVENT_CDU_ON / FALSE 

        // 777 CDU
        PMDG_777_CDU_C_MENU = 0x112A3, //  CDU MENU PUSH CENTER ......... Use EVENT_CDU_ON / FALSE
        /// <summary>
        /// The 777 centre CDU keys use the same pattern, with left keys from 0x1128D up.
        /// </summary>
        PMDG_777_CDU_C_L1 = 0x1128D, //  CDU LEFT 1 PUSH CENTER ....... Use EVENT_CDU_ON / FALSE
        PMDG_777_CDU_C_L2 = 0x1128E, //  CDU LEFT 2 PUSH CENTER ....... Use EVENT_CDU_ON / FALSE 
        PMDG_777_CDU_C_L3 = 0x1128F, //  CDU LEFT 3 PUSH CENTER ....... Use EVENT_CDU_ON / FALSE 
        PMDG_777_CDU_C_L4 = 0x11290, //  CDU LEFT 4 PUSH CENTER ....... Use EVENT_CDU_ON / FALSE 
        PMDG_777_CDU_C_L5 = 0x11291, //  CDU LEFT 5 PUSH CENTER ....... Use EVENT_CDU_ON / FALSE 
        PMDG_777_CDU_C_R6 = 0x11298, //  CDU RIGHT 6 PUSH CENTER ....... Use EVENT_CDU_ON / FALSE 
        /// <summary>
        /// As on the NGX, 0 (0x112B1) is two above 9 (0x112AF) rather than one.
        /// </summary>
        PMDG_777_CDU_C_1 = 0x112A7, //  CDU NUMBER 1 PUSH CENTER ............. Use EVENT_CDU_ON / FALSE
        PMDG_777_CDU_C_2 = 0x112A8, //  CDU NUMBER 2 PUSH CENTER ............. Use EVENT_CDU_ON / FALSE 
        PMDG_777_CDU_C_3 = 0x112A9, //  CDU NUMBER 3 PUSH CENTER ............. Use EVENT_CDU_ON / FALSE 
        PMDG_777_CDU_C_4 = 0x112AA, //  CDU NUMBER 4 PUSH CENTER ............. Use EVENT_CDU_ON / FALSE 
        PMDG_777_CDU_C_5 = 0x112AB, //  CDU NUMBER 5 PUSH CENTER ............. Use EVENT_CDU_ON / FALSE 
        PMDG_777_CDU_C_6 = 0x112AC, //  CDU NUMBER 6 PUSH CENTER ............. Use EVENT_CDU_ON / FALSE 
        PMDG_777_CDU_C_7 = 0x112AD, //  CDU NUMBER 7 PUSH CENTER ............. Use EVENT_CDU_ON / FALSE 
        PMDG_777_CDU_C_8 = 0x112AE, //  CDU NUMBER 8 PUSH CENTER ............. Use EVENT_CDU_ON / FALSE 
        PMDG_777_CDU_C_9 = 0x112AF, //  CDU NUMBER 9 PUSH CENTER ............. Use EVENT_CDU_ON / FALSE 
        PMDG_777_CDU_C_0 = 0x112B1, //  CDU NUMBER 0 PUSH CENTER ............. Use EVENT_CDU_ON / FALSE 
        PMDG_777_CDU_C_SLASH = 0x112CF, //  CDU NUMBER SLASH PUSH CENTER ............. Use EVENT_CDU_ON / FALSE 

        // 744 CDU
        PMDG_744_CDU_C_MENU = 0x1148B, //  CDU MENU PUSH CENTER ......... Use EVENT_CDU_ON / FALSE
        /// <summary>
        /// 744 centre CDU left keys start at 0x11474. Right keys follow after a gap from 0x1147B.
        /// </summary>
        PMDG_744_CDU_C_L1 = 0x11474, //  CDU LEFT 1 PUSH CENTER ....... Use EVENT_CDU_ON / FALSE
        PMDG_744_CDU_C_L2 = 0x11475, //  CDU LEFT 2 PUSH CENTER ....... Use EVENT_CDU_ON / FALSE 
        PMDG_744_CDU_C_L3 = 0x11476, //  CDU LEFT 3 PUSH CENTER ....... Use EVENT_CDU_ON / FALSE 
        PMDG_744_CDU_C_L4 = 0x11477, //  CDU LEFT 4 PUSH CENTER ....... Use EVENT_CDU_ON / FALSE 
        PMDG_744_CDU_C_L5 = 0x11478, //  CDU LEFT 5 PUSH CENTER ....... Use EVENT_CDU_ON / FALSE 
        PMDG_744_CDU_C_R2 = 0x1147B, //  CDU RIGHT 2 PUSH CENTER ....... Use EVENT_CDU_ON / FALSE 
        PMDG_744_CDU_C_R3 = 0x1147C, //  CDU RIGHT 3 PUSH CENTER ....... Use EVENT_CDU_ON / FALSE 
        PMDG_744_CDU_C_R4 = 0x1147D, //  CDU RIGHT 4 PUSH CENTER ....... Use EVENT_CDU_ON / FALSE 
        PMDG_744_CDU_C_R5 = 0x1147E, //  CDU RIGHT 5 PUSH CENTER ....... Use EVENT_CDU_ON / FALSE 
        PMDG_744_CDU_C_R6 = 0x1147F, //  CDU RIGHT 6 PUSH CENTER ....... Use EVENT_CDU_ON / FALSE 
        /// <summary>
        /// 0 (0x11499) is again two above 9 (0x11497).
        /// </summary>
        PMDG_744_CDU_C_1 = 0x1148F, //  CDU NUMBER 1 PUSH CENTER ............. Use EVENT_CDU_ON / FALSE
        PMDG_744_CDU_C_2 = 0x11490, //  CDU NUMBER 2 PUSH CENTER ............. Use EVENT_CDU_ON / FALSE 
        PMDG_744_CDU_C_3 = 0x11491, //  CDU NUMBER 3 PUSH CENTER ............. Use EVENT_CDU_ON / FALSE 
        PMDG_744_CDU_C_4 = 0x11492, //  CDU NUMBER 4 PUSH CENTER ............. Use EVENT_CDU_ON / FALSE 
        PMDG_744_CDU_C_5 = 0x11493, //  CDU NUMBER 5 PUSH CENTER ............. Use EVENT_CDU_ON / FALSE 
        PMDG_744_CDU_C_6 = 0x11494, //  CDU NUMBER 6 PUSH CENTER ............. Use EVENT_CDU_ON / FALSE 
        PMDG_744_CDU_C_7 = 0x11495, //  CDU NUMBER 7 PUSH CENTER ............. Use EVENT_CDU_ON / FALSE 
        PMDG_744_CDU_C_8 = 0x11496, //  CDU NUMBER 8 PUSH CENTER ............. Use EVENT_CDU_ON / FALSE 
        PMDG_744_CDU_C_9 = 0x11497, //  CDU NUMBER 9 PUSH CENTER ............. Use EVENT_CDU_ON / FALSE 
        PMDG_744_CDU_C_0 = 0x11499, //  CDU NUMBER 0 PUSH CENTER ............. Use EVENT_CDU_ON / FALSE 
        PMDG_744_CDU_C_SLASH = 0x114B7, //  CDU NUMBER SLASH PUSH CENTER ............. Use EVENT_CDU_ON / FALSE 

        // Doors Menu -----
        // 777
        PMDG_777_DOOR_1L = 0x146BB,
        /// <summary>
        /// Door codes run contiguously from 0x146B5 (NGX front left) through the 777 and 744 doors
        /// to 0x146C4.
        /// </summary>
        PMDG_777_DOOR_1R = 0x146BC,
        PMDG_777_DOOR_2L = 0x146BD,
        PMDG_777_DOOR_2R = 0x146BE,
        PMDG_777_DOOR_3L = 0x146BF,
        PMDG_777_DOOR_3R = 0x146C0,
        PMDG_777_DOOR_4L = 0x146C1,
        PMDG_777_DOOR_4R = 0x146C2,

        // 744
        PMDG_744_DOOR_5L = 0x146C3,
        PMDG_744_DOOR_5R = 0x146C4,

        // NGX
        PMDG_NGX_DOOR_FL = 0x146B5,
        /// <summary>
        /// The NGX doors come first in numeric order, before the 777 block.
        /// </summary>
        PMDG_NGX_DOOR_FR = 0x146B6,
        PMDG_NGX_DOOR_AL = 0x146B7,
        PMDG_NGX_DOOR_AR = 0x146B8
    }
}
