using System;
using System.Runtime.InteropServices;

namespace FenviRex.FSUIPC
{
    /// <summary>
    /// Sequential layout with Pack = 1 makes this struct a byte-for-byte image of the shared block.
    /// Every field's offset is the sum of the sizes declared before it, with no alignment padding.
    /// Adding, removing, reordering or retyping any field, private ones included, shifts every
    /// later field and makes the reader take values from the wrong bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    internal struct IFlyData
    {
        // iFly Aircraft Status
        public int iFly744_STATE;			//iFly744_STATE Status, 0 - Off, 1 - Running, 2 - Closing.
        public int Aircraft_Model;			//Aircraft Model, 0 - iFly 737-800, 1 - iFly 737-900ER, 2 - iFly 737-800WL, 3 - iFly 737-900ERWL
        /// <summary>
        /// Kept private but must stay, and as a long, because its 8 bytes hold the place of
        /// everything that follows.
        /// </summary>
        private long Tick18;
        public int ISFD;				// IS ISFD Online
        public int RMI;					// Is RMI Online

        public int ScreenType;				// 0-Side Window 1-Captain PFD Main 2-ND Main 3-EICAS Main 4-EFIS CAP 5-EFIS FO 6-FO PFD Main 7-FO ND Main

        //  External Light Switch Status
        private int Oxygen_Switch_Status;		//Oxygen Mask Control Switch Status, 0 - Normal , 1 - Oxygen On, 2 - Manual, 3 - Test.
        /// <summary>
        /// The private switch fields in this group are not read from outside, but they still give
        /// the layout its size; dropping one moves every public field after it by 4 bytes.
        /// </summary>
        private int Storm_Light_Switch_Status;		//Storm Light Switch Status, 0 - Disarmed , 1 - Bright , 2 - Dim , 3 - Auto.
        private int Overhead_Light_Switch_Status;	//Overhead Light Switch Status, 0 - Dim , 1 - Bright, 2 - Auto
        private int Glareshield_Panel_Light_Switch_Status;//Glareshield Panel Light Switch Status, 0 - Dim , 1 - Bright, 2 - Auto
        private int Dome_Light_Switch_Status;		//Dome Light Switch Status, 0 - Dim , 1 - Bright, 2 - White
        private int Aisle_Stand_Panel_Light_Switch_Status;//Aisle Stand Panel Light Switch Status, 0 - Dim , 1 - Bright, 2 - Auto
        public int Landing_Light_OUTBD_L_Switch_Status;	//Landing Light OUTBD L Switch Status, 0 - Off , 1 - Retract, 2 - Extend, 
        public int Landing_Light_OUTBD_R_Switch_Status;	//Landing Light OUTBD R Switch Status, 0 - Off , 1 - Retract, 2 - Extend, 
        public int Landing_Light_INBD_L_Switch_Status;	//Landing Light INBD L Switch Status, 0 - Off , 1 - Retract, 2 - Extend, 
        public int Landing_Light_INBD_R_Switch_Status;	//Landing Light INBD R Switch Status, 0 - Off , 1 - Retract, 2 - Extend, 
        public int Runway_1_Light_Switch_Status;	//Runway 1 Light Switch Status, 0 - Off , 1 - Retract, 2 - Extend, 
        public int Runway_2_Light_Switch_Status;	//Runway 2 Light Switch Status, 0 - Off , 1 - Retract, 2 - Extend, 
        public int Taxi_Light_Switch_Status;		//Taxi Light Switch Status, 0 - Off , 1 - Retract, 2 - Extend,
        public int Beacon_Light_Switch_Status;		//Beacon Light Switch Status, 0 - Off , 1 - On
        public int Nav_Light_Switch_Status;		//Nav Light Switch Status, 0 - Off , 1 - On
        public int Strobe_Light_Switch_Status;		//Strobe Light Switch Status, 0 - Off , 1 - Auto, 2 - On
        public int Wing_Light_Switch_Status;		//Wing Light Switch Status, 0 - Off , 1 - On
        public int Logo_Light_Switch_Status;		//Logo Light Switch Status, 0 - Off , 1 - On
        public int Indlts_Light_Switch_Status;		//Indlts Light Switch Status, 0 - Off , 1 - On
        public int Emergency_Light_Switch_Status;	//Emergency Light Switch Status, 0 - Off , 1 - on, 2 - armed
        public int No_Smoking_Switch_Status;		//No Smoking Switch Status, 0 - Off , 1 - On, 2 - Auto
        /// <summary>
        /// Reserve slots carry no meaning here; they exist only to keep later fields at their fixed
        /// offsets, so their count and type must not change.
        /// </summary>
        private int reserve1;
        /// <summary>
        /// The value order here starts with On at 0, unlike the neighbouring switches where 0 is
        /// Off, so a reader must not treat a non-zero value as on.
        /// </summary>
        public int Seat_Belt_Switch_Status;		//Seat Belt Switch Status, 0 - On , 1 - Off, 2 - Auto
        public int Door_Lock_Switch_Status;		//Door Lock Switch Status, 0 - Unlock , 1 - Auto , 2 - Lock
        private int reserve2;
        private int reserve3;
        /// <summary>
        /// This field sits between two reserve slots; keeping it as a single int keeps the
        /// following light fields in place.
        /// </summary>
        public int PanelLight;				//P3D Switch
        public int Flight_Deck_Access_Light_Switch_Status;//Flight Deck Access Light Switch Status, 0 - Off , 1 - On, 2 - Auto
        public int Ground_Test_Switch_Status;		//Ground Test Switch Status, 0 - Off , 1 - On
        public int CAPT_Panel_Light_Switch_Status;	//CAPT Panel Light Switch Status, 0 - Dim , 1 - Bright
        public int CAPT_MAP_BRT_Switch_Status;		//CAPT MAP BRT Switch Status, 0 - Dim , 1 - Bright
        public int CAPT_OUTBD_BRT_Switch_Status;	//CAPT OUTBD BRT Switch Status, 0 - Off , 1 - Dim , 2 - Bright
        public int CAPT_INBD_BRT_Switch_Status;		//CAPT INBD BRT Switch Status, 0 - Dim , 1 - Bright
        public int CAPT_INBD_WXR_BRT_Switch_Status;	//CAPT INBD/WXR BRT Switch Status, 0 - Dim , 1 - Bright
        public int FO_Panel_Light_Switch_Status;	//FO Panel Light Switch Status, 0 - Dim , 1 - Bright
        public int FO_MAP_BRT_Switch_Status;		//FO MAP BRT Switch Status, 0 - Dim , 1 - Bright
        public int FO_OUTBD_BRT_Switch_Status;		//FO OUTBD BRT Switch Status, 0 - Off , 1 - Dim , 2 - Bright
        public int FO_INBD_BRT_Switch_Status;		//FO INBD BRT Switch Status, 0 - Dim , 1 - Bright
        public int FO_INBD_WXR_BRT_Switch_Status;	//FO INBD/WXR BRT Switch Status, 0 - Dim , 1 - Bright
        public int UPR_BRT_Switch_Status;		//UPR BRT Switch Status, 0 - Dim , 1 - Bright
        public int LWR_BRT_Switch_Status;		//LWR BRT Switch Status, 0 - Dim , 1 - Bright
        public int LWR_WXR_BRT_Switch_Status;		//LWR/WXR BRT Switch Status, 0 - Dim , 1 - Bright
        private int reserve4;

        // Pneumatics Switch Status
        public double Outflow_Valves_1_needle_Status;	// Outflow Valves1 Needle Value, -1.0(Decrease) ~ 1.0(Increase)
        public double Outflow_Valves_2_needle_Status;	// Outflow Valves2 Needle Value, -1.0(Decrease) ~ 1.0(Increase)
        public int Landing_Altitude_Switch_Status;	// Landing Altitude Switch Status, 0 - Normal , 1 - Dn , 2 - Up
        public int Landing_Altitude_Selector_Status;	// Landing Altitude Selector Status, 0 - Arm, 1 - Off.
        public int Outflow_Valve_Manual_1_Switch_Status;// Outflow Valve Manual 1 Switch Status, 0 - Close, 1 - Open.
        public int Outflow_Valve_Manual_2_Switch_Status;// Outflow Valve Manual 2 Switch Status, 0 - Close, 1 - Open.
        public int Cabin_Altitude_Auto_Selector_Status;	// Cabin Altitude Auto Selector Status, 0 - Auto , 1 - Man
        /// <summary>
        /// Unlike most switches in the block, this one uses -1 for Close, so it must be read as a
        /// signed value.
        /// </summary>
        public int Outflow_Valves_Manual_Control_Status;// Outflow Valves Manual Control Status, -1 - Close , 0 - Normal, 1 - Open
        /// <summary>
        /// The range is 1 to 20 rather than starting at 0, so 0 is outside the stated values.
        /// </summary>
        public int Flightdeck_Temperature_Selector_Status;// Flightdeck Temperature Selector Status, 1~20(Cool ~ Warm)
        public int Passenger_Temperature_Selector_Status;// Passenger Temperature Selector Status, 1~20(Cool ~ Warm)
        public int Recirculation_Fans_1_Switch_Status;	// Recirculation Fans 1 Switch Status, 0 - Off , 1 - Auto
        public int Recirculation_Fans_2_Switch_Status;	// Recirculation Fans 2 Switch Status, 0 - Off , 1 - Auto, 2 - Low
        public int Equipment_Cooling_Selector_Status;	// Equipment Cooling Selector Status, 0 - Off , 1 - Auto, 2 - On
        public int Pack_High_Flow_Switch_Status;	// Pack High Flow Switch Status, 0 - Normal , 1 - High Flow
        public int Pack_Reset_Switch_Status;		// Pack Reset Switch Status, 0 - Normal , 1 - Reset
        public int Bleed_Air_Isolation_Valve_1_Switch_Status;// Bleed Air Isolation Valve 1 Switch Status, 0 - Close , 1 - Open
        public int Bleed_Air_Isolation_Valve_2_Switch_Status;// Bleed Air Isolation Valve 2 Switch Status, 0 - Close , 1 - Open
        public int APU_Bleed_Air_Switch_Status;		// APU Bleed Air Switch Status, 0 - Off , 1 - On
        public int Engine_Bleed_Air_1_Switch_Status;	// Engine Bleed Air 1 Switch Status, 0 - Off , 1 - On
        public int Engine_Bleed_Air_2_Switch_Status;	// Engine Bleed Air 2 Switch Status, 0 - Off , 1 - On
        public int Engine_Bleed_Air_3_Switch_Status;	// Engine Bleed Air 3 Switch Status, 0 - Off , 1 - On
        public int Engine_Bleed_Air_4_Switch_Status;	// Engine Bleed Air 4 Switch Status, 0 - Off , 1 - On
        public int Zone_Reset_Switch_Status;		// Zone Reset Switch Status, 0 - Normal , 1 - Reset
        public int Trim_Air_Switch_Status;		// Trim Air Switch Status, 0 - Normal , 1 - Off
        public int Aft_Cargo_Heat_Switch_Status;	// Aft Cargo Heat Switch Status, 0 - Off , 1 - On
        public int Gasper_Switch_Status;		// Gasper Switch Status, 0 - Normal , 1 - On
        public int Humidifier_Switch_Status;		// Humidifier Switch Status, 0 - Normal , 1 - Off
        public int Pack_Control_1_Selector_Status;	// Pack Control 1 Selector Status, 0 - Auto , 1 - Norm
        public int Pack_Control_2_Selector_Status;	// Pack Control 2 Selector Status, 0 - Auto , 1 - Norm
        public int Pack_Control_3_Selector_Status;	// Pack Control 3 Selector Status, 0 - Auto , 1 - Norm
        public int Engine_Bleed_Air_System_Fault_Light_1_Status;// Engine Bleed Air System Fault Light 1 Status, 0 - Disable , 1 - Enable
        public int Engine_Bleed_Air_System_Fault_Light_2_Status;// Engine Bleed Air System Fault Light 2 Status, 0 - Disable , 1 - Enable
        public int Engine_Bleed_Air_System_Fault_Light_3_Status;// Engine Bleed Air System Fault Light 3 Status, 0 - Disable , 1 - Enable
        public int Engine_Bleed_Air_System_Fault_Light_4_Status;// Engine Bleed Air System Fault Light 4 Status, 0 - Disable , 1 - Enable
        /// <summary>
        /// Eight consecutive reserve ints take 32 bytes, which keeps
        /// Lower_Lobe_Cargo_Air_Flow_Switch_Status at its fixed place.
        /// </summary>
        private int reserve5;
        private int reserve6;
        private int reserve7;
        private int reserve8;
        private int reserve9;
        private int reserve10;
        private int reserve11;
        private int reserve12;
        public int Lower_Lobe_Cargo_Air_Flow_Switch_Status;// Lower Lobe Cargo Air Flow Switch Status, 0 - Normal , 1 - Low
        /// <summary>
        /// Stated range is -2000 to 14000, so a negative value is within range.
        /// </summary>
        public int Landing_Altitude;		 // Landing Altitude(-2000 ~ 14000)
        /// <summary>
        /// The three cabin values are doubles stated as 0.0 to 1.0, a normalised scale rather than
        /// feet or PSI.
        /// </summary>
        public double CabinAltitude;		 // Cabin Altitude, 0.0 ~ 1.0
        public double CabinDeltaPres;		 // Cabin Delta Press, 0.0 ~ 1.0
        public double CabinAltitudeRate;	 // Cabin Altitude Diff, 0.0 ~ 1.0

        //  AC and DC Electrical Switch
        public int Standby_Power_Switch_Status;		// Standby Power Switch Status, 0 - Battery , 1 - Off, 2 - Auto
        /// <summary>
        /// The following generator fields are declared in a different order from the numbers in
        /// their trailing comments; the declaration order is what fixes the bytes each name reads.
        /// </summary>
        public int APU_Switch_Status;			// APU Switch Status, 0 - Off , 1 - Start, 2 - On
        public int Utility_L_Switch_Status;		// Utility 1 Switch Status, 0 - Normal , 1 - OFF
        public int Utility_R_Switch_Status;		// Utility 2 Switch ON/OFF, 0 - Normal , 1 - OFF
        public int EXT_Gen_1_Switch_Status;		// Generator 1 Switch ON/OFF, 0 - Normal , 1 - OFF
        public int APU_Gen_1_Switch_Status;		// Generator 2 Switch ON/OFF, 0 - Normal , 1 - OFF
        public int APU_Gen_2_Switch_Status;		// Generator 3 Switch ON/OFF, 0 - Normal , 1 - OFF
        public int EXT_Gen_2_Switch_Status;		// Generator 4 Switch ON/OFF, 0 - Normal , 1 - OFF
        public int Battery_Switch_Status;		// Battery Switch Status, 0 - Off , 1 - On
        public int BUS_TIE_1_Switch_Status;		// Bus TIE 1 Switch Status, 0 - Isolation , 1 - Auto
        public int BUS_TIE_2_Switch_Status;		// Bus TIE 2 Switch Status, 0 - Isolation , 1 - Auto
        public int BUS_TIE_3_Switch_Status;		// Bus TIE 3 Switch Status, 0 - Isolation , 1 - Auto
        public int BUS_TIE_4_Switch_Status;		// Bus TIE 4 Switch Status, 0 - Isolation , 1 - Auto
        public int Generator_Control_1_Switch_Status;	// Generator 1 Control Switch, 0 - Normal , 1 - Off, 
        public int Generator_Control_2_Switch_Status;	// Generator 2 Control Switch, 0 - Normal , 1 - Off, 
        /// <summary>
        /// From here on the electrical fields are private; they are not exposed but still occupy 4
        /// bytes each in the layout.
        /// </summary>
        private int Generator_Control_3_Switch_Status;	// Generator 3 Control Switch, 0 - Normal , 1 - Off, 
        private int Generator_Control_4_Switch_Status;	// Generator 4 Control Switch, 0 - Normal , 1 - Off, 
        private int Generator_Drive_Disconnect_1_Status;// Generator 1 Drive Disconnect Status, 0 - Normal , 1 - Disconnect
        private int Generator_Drive_Disconnect_2_Status;// Generator 2 Drive Disconnect Status, 0 - Normal , 1 - Disconnect
        private int Generator_Drive_Disconnect_3_Status;// Generator 3 Drive Disconnect Status, 0 - Normal , 1 - Disconnect
        private int Generator_Drive_Disconnect_4_Status;// Generator 4 Drive Disconnect Status, 0 - Normal , 1 - Disconnect
        private int ENG_Gen_Field_Reset_1_Switch_Status;// Generator 1 Field Reset Switch Status, 0 - Normal , 1 - Reset
        private int ENG_Gen_Field_Reset_2_Switch_Status;// Generator 2 Field Reset Switch Status, 0 - Normal , 1 - Reset
        private int ENG_Gen_Field_Reset_3_Switch_Status;// Generator 3 Field Reset Switch Status, 0 - Normal , 1 - Reset
        private int ENG_Gen_Field_Reset_4_Switch_Status;// Generator 4 Field Reset Switch Status, 0 - Normal , 1 - Reset
        private int ENG_Gen_Field_Reset_1_Light_Status;	// Generator 1 Field Reset Light Status, 0 - Dim , 1 - Bright
        private int ENG_Gen_Field_Reset_2_Light_Status;	// Generator 2 Field Reset Light Status, 0 - Dim , 1 - Bright
        private int ENG_Gen_Field_Reset_3_Light_Status;	// Generator 3 Field Reset Light Status, 0 - Dim , 1 - Bright
        private int ENG_Gen_Field_Reset_4_Light_Status;	// Generator 4 Field Reset Light Status, 0 - Dim , 1 - Bright
        private int APU_Gen_Field_Reset_1_Switch_Status;// APU Generator1 Field Reset Switch Status, 0 - Normal , 1 - Reset
        private int APU_Gen_Field_Reset_2_Switch_Status;// APU Generator2 Field Reset Switch Status, 0 - Normal , 1 - Reset
        private int APU_Gen_Field_Reset_1_Light_Status;	// APU Generator 1 Field Reset Light Status, 0 - Dim , 1 - Bright
        private int APU_Gen_Field_Reset_2_Light_Status;	// APU Generator 2 Field Reset Light Status, 0 - Dim , 1 - Bright
        private int Split_System_Breaker_Switch_Status;	// Split System Breaker Switch Status, 0 - Guard , 1 - Push
        private int Split_System_Breaker_Light_Status;	// Split System Breaker Light Status, 0 - Dim , 1 - Bright
        private int IRS_On_Battery_Light_Status;	// IRS On Battery Light Status, 0 - Dim , 1 - Bright
        /// <summary>
        /// Three reserve ints close the electrical group and keep the radio group at its fixed
        /// start.
        /// </summary>
        private int reserve13;
        private int reserve14;
        private int reserve15;

        // Radio Management Switch Status , Communication
        public int Comm_1_VHF_L_Switch_Status;		// Communication 1 VHF L Switch Status, 0 - Off , 1 - Auto, 2 - Manual
        public int Comm_1_VHF_C_Switch_Status;		// Communication 1 VHF C Switch Status, 0 - Off , 1 - Auto, 2 - Manual
        public int Comm_1_VHF_R_Switch_Status;		// Communication 1 VHF R Switch Status, 0 - Off , 1 - Auto, 2 - Manual
        public int Comm_1_HF_L_Switch_Status;		// Communication 1 HF L Switch Status, 0 - Off , 1 - Auto, 2 - Manual
        public int Comm_1_AM_Switch_Status;		// Communication 1 AM Switch Status, 0 - Off , 1 - Auto, 2 - Manual
        public int Comm_1_HF_R_Switch_Status;		// Communication 1 HF R Switch Status, 0 - Off , 1 - Auto, 2 - Manual
        public int Comm_1_Freq_Transfer_Switch_Status;	// Communication 1 Frequency Transfer Switch Status, 0 - Normal , 1 - Transfer
        public int Comm_1_RadioOFF_Switch_Status;	// Communication 1 Radio Off Switch Status, 0 - Normal , 1 - Radio Off
        public int Comm_1_HF_Sensitivity_Control_Status;// Communication 1 HF Sensitivity Control Status, 0 - Normal , 1 - Pull Squelch Off
        /// <summary>
        /// These volume fields are declared as int while their trailing comments give a 0.0 to 1.0
        /// range; the int declaration is what decides the 4 bytes read.
        /// </summary>
        public int Comm_1_VHF_L_Receiver_Volume_Controls_Status;// Communication 1 VHF L Volume Status, 0.0 ~ 1.0
        public int Comm_1_VHF_C_Receiver_Volume_Controls_Status;// Communication 1 VHF C Volume Status, 0.0 ~ 1.0
        public int Comm_1_VHF_R_Receiver_Volume_Controls_Status;// Communication 1 VHF R Volume Status, 0.0 ~ 1.0
        public int Comm_1_FLT_Receiver_Volume_Controls_Status;	// Communication 1 FLT Volume Status, 0.0 ~ 1.0
        public int Comm_1_CAB_Receiver_Volume_Controls_Status;	// Communication 1 CAB Volume Status, 0.0 ~ 1.0
        public int Comm_1_PA_Receiver_Volume_Controls_Status;	// Communication 1 PA Volume Status, 0.0 ~ 1.0
        public int Comm_1_HF_L_Receiver_Volume_Controls_Status;	// Communication 1 HF L Volume Status, 0.0 ~ 1.0
        public int Comm_1_HF_R_Receiver_Volume_Controls_Status;	// Communication 1 HF R Volume Status, 0.0 ~ 1.0
        public int Comm_1_SAT_L_Receiver_Volume_Controls_Status;// Communication 1 SAT L Volume Status, 0.0 ~ 1.0
        public int Comm_1_SAT_R_Receiver_Volume_Controls_Status;// Communication 1 SAT R Volume Status, 0.0 ~ 1.0
        public int Comm_1_SPKR_Receiver_Volume_Controls_Status;	// Communication 1 SPKR Volume Status, 0.0 ~ 1.0
        public int Comm_1_VOR_Receiver_Volume_Controls_Status;	// Communication 1 VOR Volume Status, 0.0 ~ 1.0
        public int Comm_1_APP_Receiver_Volume_Controls_Status;	// Communication 1 APP Volume Status, 0.0 ~ 1.0
        public int Comm_1_VORADF_Selector_Status;	// Communication 1 VOR/ADF Selector Status, 0 - Off , 1 - ADF, 2 - VOR 
        public int Comm_1_Navigation_Filter_Selector_Status;// Communication 1 Nav Filter Selector Status, 0 - ILS/AUTO , 1 - ADF , 2 - VOR
        public int Comm_1_APP_Selector_Status;		// Communication 1 APP Filter Selector Status, 0 - ILS , 1 - VOR, 2 - AUTO
        public int Comm_1_VHF_L_MIC_Status;		// Communication 1 VHF L MIC Status, 0 - Hot , 1 - Normal
        public int Comm_1_VHF_C_MIC_Status;		// Communication 1 VHF C MIC Status, 0 - Hot , 1 - Normal
        public int Comm_1_VHF_R_MIC_Status;		// Communication 1 VHF R MIC Status, 0 - Hot , 1 - Normal
        /// <summary>
        /// From here the Comm_1 fields are private; they still count towards the layout.
        /// </summary>
        private int Comm_1_FLT_MIC_Status;		// Communication 1 FLT MIC Status, 0 - Hot , 1 - Normal
        private int Comm_1_CAB_MIC_Status;		// Communication 1 CAB MIC Status, 0 - Hot , 1 - Normal
        private int Comm_1_PA_MIC_Status;		// Communication 1 PA MIC Status, 0 - Hot , 1 - Normal
        private int Comm_1_HF_L_MIC_Status;		// Communication 1 HF L MIC Status, 0 - Hot , 1 - Normal
        private int Comm_1_HF_R_MIC_Status;		// Communication 1 HF R MIC Status, 0 - Hot , 1 - Normal
        private int Comm_1_SAT_L_MIC_Status;		// Communication 1 SAT L MIC Status, 0 - Hot , 1 - Normal
        private int Comm_1_SAT_R_MIC_Status;		// Communication 1 SAT R MIC Status, 0 - Hot , 1 - Normal
        private int Comm_1_Talk_Switch_Status;		// Communication 1 Talk Switch Status, 0 - Normal , 1 - Talk
        private int Comm_1_Offside_Tuning_Light_Status;	// Communication 1 Offside Tuning Light Status, 0 - Dim , 1 - Bright
        private int Comm_1_Left_Windows_Digital_01_Status;// Communication 1 Left Windows Digital 01 Status, 0 - Dim , 1 - Bright
        private int Comm_1_Left_Windows_Digital_02_Status;// Communication 1 Left Windows Digital 02 Status, 0 - Dim , 1 - Bright
        private int Comm_1_Left_Windows_Digital_03_Status;// Communication 1 Left Windows Digital 03 Status, 0 - Dim , 1 - Bright
        private int Comm_1_Left_Windows_Digital_04_Status;// Communication 1 Left Windows Digital 04 Status, 0 - Dim , 1 - Bright
        private int Comm_1_Left_Windows_Digital_05_Status;// Communication 1 Left Windows Digital 05 Status, 0 - Dim , 1 - Bright
        private int Comm_1_Left_Windows_Digital_06_Status;// Communication 1 Left Windows Digital 06 Status, 0 - Dim , 1 - Bright
        private int Comm_1_Left_Windows_Digital_Point_Status;// Communication 1 Left Windows Digital Point Status, 0 - Off , 1 - On
        private int Comm_1_Right_Windows_Digital_01_Status;// Communication 1 Right Windows Digital 01 Status, 0 - Dim , 1 - Bright
        private int Comm_1_Right_Windows_Digital_02_Status;// Communication 1 Right Windows Digital 02 Status, 0 - Dim , 1 - Bright
        private int Comm_1_Right_Windows_Digital_03_Status;// Communication 1 Right Windows Digital 03 Status, 0 - Dim , 1 - Bright
        private int Comm_1_Right_Windows_Digital_04_Status;// Communication 1 Right Windows Digital 04 Status, 0 - Dim , 1 - Bright
        private int Comm_1_Right_Windows_Digital_05_Status;// Communication 1 Right Windows Digital 05 Status, 0 - Dim , 1 - Bright
        private int Comm_1_Right_Windows_Digital_06_Status;// Communication 1 Right Windows Digital 06 Status, 0 - Dim , 1 - Bright
        private int Comm_1_Right_Windows_Digital_Point_Status;// Communication 1 Right Windows Digital Point Status, 0 - Off , 1 - On
        /// <summary>
        /// Twenty-two reserve ints (88 bytes) separate the Comm_1 block from Comm_2.
        /// </summary>
        private int reserve16;
        private int reserve17;
        private int reserve18;
        private int reserve19;
        private int reserve20;
        private int reserve21;
        private int reserve22;
        private int reserve23;
        private int reserve24;
        private int reserve25;
        private int reserve26;
        private int reserve27;
        private int reserve28;
        private int reserve29;
        private int reserve30;
        private int reserve31;
        private int reserve32;
        private int reserve33;
        private int reserve34;
        private int reserve35;
        private int reserve36;
        private int reserve37;
        /// <summary>
        /// The Comm_2 block mirrors Comm_1 field for field and is kept private; only its size
        /// matters here.
        /// </summary>
        private int Comm_2_VHF_L_Switch_Status;		// Communication 2 VHF L Switch Status, 0 - Off , 1 - Auto, 2 - Manual
        private int Comm_2_VHF_C_Switch_Status;		// Communication 2 VHF C Switch Status, 0 - Off , 1 - Auto, 2 - Manual
        private int Comm_2_VHF_R_Switch_Status;		// Communication 2 VHF R Switch Status, 0 - Off , 1 - Auto, 2 - Manual
        private int Comm_2_HF_L_Switch_Status;		// Communication 2 HF L Switch Status, 0 - Off , 1 - Auto, 2 - Manual
        private int Comm_2_AM_Switch_Status;		// Communication 2 AM Switch Status, 0 - Off , 1 - Auto, 2 - Manual
        private int Comm_2_HF_R_Switch_Status;		// Communication 2 HF R Switch Status, 0 - Off , 1 - Auto, 2 - Manual
        private int Comm_2_Freq_Transfer_Switch_Status;	// Communication 2 Frequency Transfer Switch Status, 0 - Normal , 1 - Transfer
        private int Comm_2_RadioOFF_Switch_Status;	// Communication 2 Radio Off Switch Status, 0 - Normal , 1 - Radio Off
        private int Comm_2_HF_Sensitivity_Control_Status;// Communication 2 HF Sensitivity Control Status, 0 - Normal , 1 - Pull Squelch Off
        private int Comm_2_VHF_L_Receiver_Volume_Controls_Status;// Communication 2 VHF L Volume Status, 0.0 ~ 1.0
        private int Comm_2_VHF_C_Receiver_Volume_Controls_Status;// Communication 2 VHF C Volume Status, 0.0 ~ 1.0
        private int Comm_2_VHF_R_Receiver_Volume_Controls_Status;// Communication 2 VHF R Volume Status, 0.0 ~ 1.0
        private int Comm_2_FLT_Receiver_Volume_Controls_Status;	// Communication 2 FLT Volume Status, 0.0 ~ 1.0
        private int Comm_2_CAB_Receiver_Volume_Controls_Status;	// Communication 2 CAB Volume Status, 0.0 ~ 1.0
        private int Comm_2_PA_Receiver_Volume_Controls_Status;	// Communication 2 PA Volume Status, 0.0 ~ 1.0
        private int Comm_2_HF_L_Receiver_Volume_Controls_Status;// Communication 2 HF L Volume Status, 0.0 ~ 1.0
        private int Comm_2_HF_R_Receiver_Volume_Controls_Status;// Communication 2 HF R Volume Status, 0.0 ~ 1.0
        private int Comm_2_SAT_L_Receiver_Volume_Controls_Status;// Communication 2 SAT L Volume Status, 0.0 ~ 1.0
        private int Comm_2_SAT_R_Receiver_Volume_Controls_Status;// Communication 2 SAT R Volume Status, 0.0 ~ 1.0
        private int Comm_2_SPKR_Receiver_Volume_Controls_Status;// Communication 2 SPKR Volume Status, 0.0 ~ 1.0
        private int Comm_2_VOR_Receiver_Volume_Controls_Status;	// Communication 2 VOR Volume Status, 0.0 ~ 1.0
        private int Comm_2_APP_Receiver_Volume_Controls_Status;	// Communication 2 APP Volume Status, 0.0 ~ 1.0
        private int Comm_2_VORADF_Selector_Status;	// Communication 2 VOR/ADF Selector Status, 0 - Off , 1 - ADF, 2 - VOR 
        private int Comm_2_Navigation_Filter_Selector_Status;// Communication 2 Nav Filter Selector Status, 0 - ILS/AUTO , 1 - ADF , 2 - VOR
        private int Comm_2_APP_Selector_Status;		// Communication 2 APP Filter Selector Status, 0 - ILS , 1 - VOR, 2 - AUTO
        private int Comm_2_VHF_L_MIC_Status;		// Communication 2 VHF L MIC Status, 0 - Hot , 1 - Normal
        private int Comm_2_VHF_C_MIC_Status;		// Communication 2 VHF C MIC Status, 0 - Hot , 1 - Normal
        private int Comm_2_VHF_R_MIC_Status;		// Communication 2 VHF R MIC Status, 0 - Hot , 1 - Normal
        private int Comm_2_FLT_MIC_Status;		// Communication 2 FLT MIC Status, 0 - Hot , 1 - Normal
        private int Comm_2_CAB_MIC_Status;		// Communication 2 CAB MIC Status, 0 - Hot , 1 - Normal
        private int Comm_2_PA_MIC_Status;		// Communication 2 PA MIC Status, 0 - Hot , 1 - Normal
        private int Comm_2_HF_L_MIC_Status;		// Communication 2 HF L MIC Status, 0 - Hot , 1 - Normal
        private int Comm_2_HF_R_MIC_Status;		// Communication 2 HF R MIC Status, 0 - Hot , 1 - Normal
        private int Comm_2_SAT_L_MIC_Status;		// Communication 2 SAT L MIC Status, 0 - Hot , 1 - Normal
        private int Comm_2_SAT_R_MIC_Status;		// Communication 2 SAT R MIC Status, 0 - Hot , 1 - Normal
        private int Comm_2_Talk_Switch_Status;		// Communication 2 Talk Switch Status, 0 - Normal , 1 - Talk
        private int Comm_2_Offside_Tuning_Light_Status;	// Communication 2 Offside Tuning Light Status, 0 - Dim , 1 - Bright
        private int Comm_2_Left_Windows_Digital_01_Status;// Communication 2 Left Windows Digital 01 Status, 0 - Dim , 1 - Bright
        private int Comm_2_Left_Windows_Digital_02_Status;// Communication 2 Left Windows Digital 02 Status, 0 - Dim , 1 - Bright
        private int Comm_2_Left_Windows_Digital_03_Status;// Communication 2 Left Windows Digital 03 Status, 0 - Dim , 1 - Bright
        private int Comm_2_Left_Windows_Digital_04_Status;// Communication 2 Left Windows Digital 04 Status, 0 - Dim , 1 - Bright
        private int Comm_2_Left_Windows_Digital_05_Status;// Communication 2 Left Windows Digital 05 Status, 0 - Dim , 1 - Bright
        private int Comm_2_Left_Windows_Digital_06_Status;// Communication 2 Left Windows Digital 06 Status, 0 - Dim , 1 - Bright
        private int Comm_2_Left_Windows_Digital_Point_Status;// Communication 2 Left Windows Digital Point Status, 0 - Off , 1 - On
        private int Comm_2_Right_Windows_Digital_01_Status;// Communication 2 Right Windows Digital 01 Status, 0 - Dim , 1 - Bright
        private int Comm_2_Right_Windows_Digital_02_Status;// Communication 2 Right Windows Digital 02 Status, 0 - Dim , 1 - Bright
        private int Comm_2_Right_Windows_Digital_03_Status;// Communication 2 Right Windows Digital 03 Status, 0 - Dim , 1 - Bright
        private int Comm_2_Right_Windows_Digital_04_Status;// Communication 2 Right Windows Digital 04 Status, 0 - Dim , 1 - Bright
        private int Comm_2_Right_Windows_Digital_05_Status;// Communication 2 Right Windows Digital 05 Status, 0 - Dim , 1 - Bright
        private int Comm_2_Right_Windows_Digital_06_Status;// Communication 2 Right Windows Digital 06 Status, 0 - Dim , 1 - Bright
        private int Comm_2_Right_Windows_Digital_Point_Status;// Communication 2 Right Windows Digital Point Status, 0 - Off , 1 - On
        /// <summary>
        /// Twenty-two reserve ints (88 bytes) separate Comm_2 from Comm_3.
        /// </summary>
        private int reserve38;
        private int reserve39;
        private int reserve40;
        private int reserve41;
        private int reserve42;
        private int reserve43;
        private int reserve44;
        private int reserve45;
        private int reserve46;
        private int reserve47;
        private int reserve48;
        private int reserve49;
        private int reserve50;
        private int reserve51;
        private int reserve52;
        private int reserve53;
        private int reserve54;
        private int reserve55;
        private int reserve56;
        private int reserve57;
        private int reserve58;
        private int reserve59;
        /// <summary>
        /// The Comm_3 block repeats the Comm_1 shape and is kept private.
        /// </summary>
        private int Comm_3_VHF_L_Switch_Status;		// Communication 3 VHF L Switch Status, 0 - Off , 1 - Auto, 2 - Manual
        private int Comm_3_VHF_C_Switch_Status;		// Communication 3 VHF C Switch Status, 0 - Off , 1 - Auto, 2 - Manual
        private int Comm_3_VHF_R_Switch_Status;		// Communication 3 VHF R Switch Status, 0 - Off , 1 - Auto, 2 - Manual
        private int Comm_3_HF_L_Switch_Status;		// Communication 3 HF L Switch Status, 0 - Off , 1 - Auto, 2 - Manual
        private int Comm_3_AM_Switch_Status;		// Communication 3 AM Switch Status, 0 - Off , 1 - Auto, 2 - Manual
        private int Comm_3_HF_R_Switch_Status;		// Communication 3 HF R Switch Status, 0 - Off , 1 - Auto, 2 - Manual
        private int Comm_3_Freq_Transfer_Switch_Status;	// Communication 3 Frequency Transfer Switch Status, 0 - Normal , 1 - Transfer
        private int Comm_3_RadioOFF_Switch_Status;	// Communication 3 Radio Off Switch Status, 0 - Normal , 1 - Radio Off
        private int Comm_3_HF_Sensitivity_Control_Status;// Communication 3 HF Sensitivity Control Status, 0 - Normal , 1 - Pull Squelch Off
        private int Comm_3_VHF_L_Receiver_Volume_Controls_Status;// Communication 3 VHF L Volume Status, 0.0 ~ 1.0
        private int Comm_3_VHF_C_Receiver_Volume_Controls_Status;// Communication 3 VHF C Volume Status, 0.0 ~ 1.0
        private int Comm_3_VHF_R_Receiver_Volume_Controls_Status;// Communication 3 VHF R Volume Status, 0.0 ~ 1.0
        private int Comm_3_FLT_Receiver_Volume_Controls_Status;	// Communication 3 FLT Volume Status, 0.0 ~ 1.0
        private int Comm_3_CAB_Receiver_Volume_Controls_Status;	// Communication 3 CAB Volume Status, 0.0 ~ 1.0
        private int Comm_3_PA_Receiver_Volume_Controls_Status;	// Communication 3 PA Volume Status, 0.0 ~ 1.0
        private int Comm_3_HF_L_Receiver_Volume_Controls_Status;// Communication 3 HF L Volume Status, 0.0 ~ 1.0
        private int Comm_3_HF_R_Receiver_Volume_Controls_Status;// Communication 3 HF R Volume Status, 0.0 ~ 1.0
        private int Comm_3_SAT_L_Receiver_Volume_Controls_Status;// Communication 3 SAT L Volume Status, 0.0 ~ 1.0
        private int Comm_3_SAT_R_Receiver_Volume_Controls_Status;// Communication 3 SAT R Volume Status, 0.0 ~ 1.0
        private int Comm_3_SPKR_Receiver_Volume_Controls_Status;// Communication 3 SPKR Volume Status, 0.0 ~ 1.0
        private int Comm_3_VOR_Receiver_Volume_Controls_Status;	// Communication 3 VOR Volume Status, 0.0 ~ 1.0
        private int Comm_3_APP_Receiver_Volume_Controls_Status;	// Communication 3 APP Volume Status, 0.0 ~ 1.0
        private int Comm_3_VORADF_Selector_Status;	// Communication 3 VOR/ADF Selector Status, 0 - Off , 1 - ADF, 2 - VOR 
        private int Comm_3_Navigation_Filter_Selector_Status;// Communication 3 Nav Filter Selector Status, 0 - ILS/AUTO , 1 - ADF , 2 - VOR
        private int Comm_3_APP_Selector_Status;		// Communication 3 APP Filter Selector Status, 0 - ILS , 1 - VOR, 2 - AUTO
        private int Comm_3_VHF_L_MIC_Status;		// Communication 3 VHF L MIC Status, 0 - Hot , 1 - Normal
        private int Comm_3_VHF_C_MIC_Status;		// Communication 3 VHF C MIC Status, 0 - Hot , 1 - Normal
        private int Comm_3_VHF_R_MIC_Status;		// Communication 3 VHF R MIC Status, 0 - Hot , 1 - Normal
        private int Comm_3_FLT_MIC_Status;		// Communication 3 FLT MIC Status, 0 - Hot , 1 - Normal
        private int Comm_3_CAB_MIC_Status;		// Communication 3 CAB MIC Status, 0 - Hot , 1 - Normal
        private int Comm_3_PA_MIC_Status;		// Communication 3 PA MIC Status, 0 - Hot , 1 - Normal
        private int Comm_3_HF_L_MIC_Status;		// Communication 3 HF L MIC Status, 0 - Hot , 1 - Normal
        private int Comm_3_HF_R_MIC_Status;		// Communication 3 HF R MIC Status, 0 - Hot , 1 - Normal
        private int Comm_3_SAT_L_MIC_Status;		// Communication 3 SAT L MIC Status, 0 - Hot , 1 - Normal
        private int Comm_3_SAT_R_MIC_Status;		// Communication 3 SAT R MIC Status, 0 - Hot , 1 - Normal
        private int Comm_3_Talk_Switch_Status;		// Communication 3 Talk Switch Status, 0 - Normal , 1 - Talk
        private int Comm_3_Offside_Tuning_Light_Status;	// Communication 3 Offside Tuning Light Status, 0 - Dim , 1 - Bright
        private int Comm_3_Left_Windows_Digital_01_Status;// Communication 3 Left Windows Digital 01 Status, 0 - Dim , 1 - Bright
        private int Comm_3_Left_Windows_Digital_02_Status;// Communication 3 Left Windows Digital 02 Status, 0 - Dim , 1 - Bright
        private int Comm_3_Left_Windows_Digital_03_Status;// Communication 3 Left Windows Digital 03 Status, 0 - Dim , 1 - Bright
        private int Comm_3_Left_Windows_Digital_04_Status;// Communication 3 Left Windows Digital 04 Status, 0 - Dim , 1 - Bright
        private int Comm_3_Left_Windows_Digital_05_Status;// Communication 3 Left Windows Digital 05 Status, 0 - Dim , 1 - Bright
        private int Comm_3_Left_Windows_Digital_06_Status;// Communication 3 Left Windows Digital 06 Status, 0 - Dim , 1 - Bright
        private int Comm_3_Left_Windows_Digital_Point_Status;// Communication 3 Left Windows Digital Point Status, 0 - Off , 1 - On
        private int Comm_3_Right_Windows_Digital_01_Status;// Communication 3 Right Windows Digital 01 Status, 0 - Dim , 1 - Bright
        private int Comm_3_Right_Windows_Digital_02_Status;// Communication 3 Right Windows Digital 02 Status, 0 - Dim , 1 - Bright
        private int Comm_3_Right_Windows_Digital_03_Status;// Communication 3 Right Windows Digital 03 Status, 0 - Dim , 1 - Bright
        private int Comm_3_Right_Windows_Digital_04_Status;// Communication 3 Right Windows Digital 04 Status, 0 - Dim , 1 - Bright
        private int Comm_3_Right_Windows_Digital_05_Status;// Communication 3 Right Windows Digital 05 Status, 0 - Dim , 1 - Bright
        private int Comm_3_Right_Windows_Digital_06_Status;// Communication 3 Right Windows Digital 06 Status, 0 - Dim , 1 - Bright
        private int Comm_3_Right_Windows_Digital_Point_Status;// Communication 3 Right Windows Digital Point Status, 0 - Off , 1 - On
        /// <summary>
        /// Twenty-two reserve ints (88 bytes) separate Comm_3 from the Comm_4 fields.
        /// </summary>
        private int reserve60;
        private int reserve61;
        private int reserve62;
        private int reserve63;
        private int reserve64;
        private int reserve65;
        private int reserve66;
        private int reserve67;
        private int reserve68;
        private int reserve69;
        private int reserve70;
        private int reserve71;
        private int reserve72;
        private int reserve73;
        private int reserve74;
        private int reserve75;
        private int reserve76;
        private int reserve77;
        private int reserve78;
        private int reserve79;
        private int reserve80;
        private int reserve81;
        /// <summary>
        /// The Comm_4 block starts at the receiver volumes, with no switch, transfer or sensitivity
        /// fields before them, so it is shorter than the other Comm blocks.
        /// </summary>
        private int Comm_4_VHF_L_Receiver_Volume_Controls_Status;// Communication 4 VHF L Volume Status, 0.0 ~ 1.0
        private int Comm_4_VHF_C_Receiver_Volume_Controls_Status;// Communication 4 VHF C Volume Status, 0.0 ~ 1.0
        private int Comm_4_VHF_R_Receiver_Volume_Controls_Status;// Communication 4 VHF R Volume Status, 0.0 ~ 1.0
        private int Comm_4_FLT_Receiver_Volume_Controls_Status;	// Communication 4 FLT Volume Status, 0.0 ~ 1.0
        private int Comm_4_CAB_Receiver_Volume_Controls_Status;	// Communication 4 CAB Volume Status, 0.0 ~ 1.0
        private int Comm_4_PA_Receiver_Volume_Controls_Status;	// Communication 4 PA Volume Status, 0.0 ~ 1.0
        private int Comm_4_HF_L_Receiver_Volume_Controls_Status;// Communication 4 HF L Volume Status, 0.0 ~ 1.0
        private int Comm_4_HF_R_Receiver_Volume_Controls_Status;// Communication 4 HF R Volume Status, 0.0 ~ 1.0
        private int Comm_4_SAT_L_Receiver_Volume_Controls_Status;// Communication 4 SAT L Volume Status, 0.0 ~ 1.0
        private int Comm_4_SAT_R_Receiver_Volume_Controls_Status;// Communication 4 SAT R Volume Status, 0.0 ~ 1.0
        private int Comm_4_SPKR_Receiver_Volume_Controls_Status;// Communication 4 SPKR Volume Status, 0.0 ~ 1.0
        private int Comm_4_VOR_Receiver_Volume_Controls_Status;	// Communication 4 VOR Volume Status, 0.0 ~ 1.0
        private int Comm_4_APP_Receiver_Volume_Controls_Status;	// Communication 4 APP Volume Status, 0.0 ~ 1.0
        private int Comm_4_VORADF_Selector_Status;	// Communication 4 VOR/ADF Selector Status, 0 - Off , 1 - ADF, 2 - VOR 
        private int Comm_4_Navigation_Filter_Selector_Status;// Communication 4 Nav Filter Selector Status, 0 - ILS/AUTO , 1 - ADF , 2 - VOR
        private int Comm_4_APP_Selector_Status;		// Communication 4 APP Filter Selector Status, 0 - ILS , 1 - VOR, 2 - AUTO
        private int Comm_4_VHF_L_MIC_Status;		// Communication 4 VHF L MIC Status, 0 - Hot , 1 - Normal
        private int Comm_4_VHF_C_MIC_Status;		// Communication 4 VHF C MIC Status, 0 - Hot , 1 - Normal
        private int Comm_4_VHF_R_MIC_Status;		// Communication 4 VHF R MIC Status, 0 - Hot , 1 - Normal
        private int Comm_4_FLT_MIC_Status;		// Communication 4 FLT MIC Status, 0 - Hot , 1 - Normal
        private int Comm_4_CAB_MIC_Status;		// Communication 4 CAB MIC Status, 0 - Hot , 1 - Normal
        private int Comm_4_PA_MIC_Status;		// Communication 4 PA MIC Status, 0 - Hot , 1 - Normal
        private int Comm_4_HF_L_MIC_Status;		// Communication 4 HF L MIC Status, 0 - Hot , 1 - Normal
        private int Comm_4_HF_R_MIC_Status;		// Communication 4 HF R MIC Status, 0 - Hot , 1 - Normal
        private int Comm_4_SAT_L_MIC_Status;		// Communication 4 SAT L MIC Status, 0 - Hot , 1 - Normal
        private int Comm_4_SAT_R_MIC_Status;		// Communication 4 SAT R MIC Status, 0 - Hot , 1 - Normal
        private int Comm_4_Talk_Switch_Status;		// Communication 4 Talk Switch Status, 0 - Normal , 1 - Talk
        private int CVR_Eease_Switch_Status;		// CVR Eease Switch Status, 0 - Normal , 1 - Erase
        private int CVR_Test_Switch_Status;		// CVR Test Switch Status, 0 - Normal , 1 - Test
        /// <summary>
        /// This reserve int sits right before the CVR needle double; with Pack = 1 it is a plain
        /// 4-byte slot, not padding that aligns the double.
        /// </summary>
        private int reserve82;
        /// <summary>
        /// A double placed between ints; under Pack = 1 it is unaligned and takes exactly 8 bytes.
        /// </summary>
        private double CVR_Needle_Status;		// CVR Needle Status, 0.0 ~ 1.0
        private int Engine_AntiIce_1_Switch_Status;	// Engine Anti Ice 1 Switch Status, 0 - Off , 1 - On
        private int Engine_AntiIce_2_Switch_Status;	// Engine Anti Ice 2 Switch Status, 0 - Off , 1 - On
        private int Engine_AntiIce_3_Switch_Status;	// Engine Anti Ice 3 Switch Status, 0 - Off , 1 - On
        private int Engine_AntiIce_4_Switch_Status;	// Engine Anti Ice 4 Switch Status, 0 - Off , 1 - On
        private int Wing_AntiIce_Switch_Status;		// Wing Anti Ice Switch Status, 0 - Off , 1 - On
        private int Window_Heat_1_Switch_Status;	// Window Heat 1 Switch Status, 0 - Off , 1 - On, 2 - High
        private int Window_Heat_2_Switch_Status;	// Window Heat 2 Switch Status, 0 - Off , 1 - On, 2 - High
        private int Windshield_Wiper_Selector_1_Status;	// Windshield Wiper Selector 1 Status, 0 - Off , 1 - INT1, 2 - INT2, 3 - Low, 4 - High
        private int Windshield_Wiper_Selector_2_Status;	// Windshield Wiper Selector 2 Status, 0 - Off , 1 - INT1, 2 - INT2, 3 - Low, 4 - High
        private int Windshield_1_Washier_Switch_Status;	// Windshield 1 Washier Switch Status, 0 - Normal , 1 - WASH
        private int Windshield_2_Washier_Switch_Status;	// Windshield 2 Washier Switch Status, 0 - Normal , 1 - WASH
        private int Rain_Repellent_1_Switch_Status;	// Rain Repellent 1 Switch Status, 0 - Normal , 1 - Repel
        private int Rain_Repellent_2_Switch_Status;	// Rain Repellent 2 Switch Status, 0 - Normal , 1 - Repel
        /// <summary>
        /// The trailing comment gives 0 as no and 1 as having INT; whether wiper selector values 1
        /// and 2 occur likely depends on it.
        /// </summary>
        private int WiperWithINT;			// Whether the wiper has INT, 0 is no, 1 is one
        private int reserve83;
        private int reserve84;
        private int reserve85;
        private int reserve86;

        // Mcp Switch Status
        private int FD_Left_Switch_Status;		// FD Left Switch Status, 0 - Normal , 1 - Off
        private int FD_Right_Switch_Status;		// FD Right Switch Status, 0 - Normal , 1 - Off
        private int AT_Arm_Switch_Status;		// AT Arm Switch Status, 0 - Normal , 1 - Arm
        private int THR_Switch_Status;			// THR Switch Status, 0 - Normal , 1 - Off
        private int SPD_Switch_Status;			// SPD Switch Status, 0 - Normal , 1 - Off
        private int Changeover_Switch_Status;		// Changeover Switch Status, 0 - Normal, 1 - Changeover
        private int IASMACH_Switch_Status;		// IAS/MACH Switch Status, 0 - Normal , 1 - IAS/MACH
        private int LNAV_Switch_Status;			// LNAV Switch Status, 0 - Normal , 1 - Off
        private int VNAV_Switch_Status;			// VNAV Switch Status, 0 - Normal , 1 - Off
        private int FLCH_Switch_Status;			// FLCH Switch Status, 0 - Normal , 1 - Off
        /// <summary>
        /// This range starts at 1 for AUTO, not 0.
        /// </summary>
        private int BANK_LIMIT_Selector_Status;		// BANK LIMIT Selector Status, 1 - AUTO , 2 - 10, 3 - 15, 4 - 20, 5 - 25, 6 - 30
        private int HDG_HOLD_Switch_Status;		// HDG HOLD Switch Status, 0 - Normal , 1 - Off
        private int VERTSPEED_Switch_Status;	// VERTSPEED Switch Status, 0 - Normal , 1 - VERTSPEED Mode
        private int VS_Switch_Status;			// VS Switch Status, 0 - Normal , 1 - Down, 2 - Up
        private int ALTIDUTE_Switch_Status;		// ALTIDUTE Switch Status, 0 - Normal , 1 - Select
        private int ALT_HOLD_Switch_Status;		// ALT HOLD Switch Status, 0 - Normal , 1 - Off
        private int LOC_Switch_Status;			// LOC Switch Status, 0 - Normal , 1 - LOC onto
        private int APP_Switch_Status;			// APP Switch Status, 0 - Normal , 1 - APP onto
        private int CMD_A_Switch_Status;		// CMD A Switch Status, 0 - Normal , 1 - Off
        private int CMD_B_Switch_Status;		// CMD B Switch Status, 0 - Normal , 1 - Off
        private int CMD_C_Switch_Status;		// CMD C Switch Status, 0 - Normal , 1 - Off
        private int DISENGAGE_Bar_Switch_Status;	// DISENGAGE Bar Switch Status, 0 - Up , 1 - Down
        private int SPD_flag_Status;			// AutoPilot Speed Flag Status, True is Display
        /// <summary>
        /// The speed, heading, vertical speed and altitude readouts are split into one int per
        /// decimal digit, each 0 to 9. For example, speed 250 reads as SPD_100 = 2, SPD_10 = 5,
        /// SPD_1 = 0.
        /// </summary>
        private int SPD_100_Status;	// AutoPilot Speed 100s Status, 0 ~ 9
        private int SPD_10_Status;	// AutoPilot Speed 10s Status, 0 ~ 9
        private int SPD_1_Status;	// AutoPilot Speed 1s Status, 0 ~ 9
        private int HDG_100_Status;	// AutoPilot Heading 100s Status, 0 ~ 9
        private int HDG_10_Status;	// AutoPilot Heading 10s Status, 0 ~ 9
        private int HDG_1_Status;	// AutoPilot  Heading 1s Status, 0 ~ 9
        /// <summary>
        /// Per the trailing comment, a true value means the vertical speed shows with a minus sign;
        /// the digit fields carry only the magnitude.
        /// </summary>
        private int VS_flag_Status;	// AutoPilot Vertical Speed Flag Status, True is - Number Display
        private int VS_1000_Status;	// AutoPilot Vertical Speed 1000s Status, 0 ~ 9
        private int VS_100_Status;	// AutoPilot Vertical Speed 100s Status, 0 ~ 9
        private int VS_10_Status;	// AutoPilot Vertical Speed 10s Status, 0 ~ 9
        private int VS_1_Status;	// AutoPilot Vertical Speed 1s Status, 0 ~ 9
        /// <summary>
        /// Altitude uses five digit fields. For example, 35000 reads as 3, 5, 0, 0, 0 from the
        /// 10000s down to the 1s.
        /// </summary>
        private int ALT_10000_Status;	// AutoPilot Altitude 10000s Status, 0 ~ 9
        private int ALT_1000_Status;	// AutoPilot Altitude 1000s Status, 0 ~ 9
        private int ALT_100_Status;	// AutoPilot Altitude 100s Status, 0 ~ 9
        private int ALT_10_Status;	// AutoPilot Altitude 10s Status, 0 ~ 9
        private int ALT_1_Status;	// AutoPilot Altitude 1s Status, 0 ~ 9
        /// <summary>
        /// The public window values below give the same settings as whole numbers, so readers need
        /// not rebuild them from the digit fields.
        /// </summary>
        public int Altitude_Window;		// Autopilot Altitude Window Setting
        public double Vertical_Speed_window;	// Autopilot Vertical Speed Window Setting
        /// <summary>
        /// This is a C# bool in a marshalled struct. Without a MarshalAs attribute it maps to a
        /// 4-byte Win32 BOOL, not 1 byte, and layout sums must count it as 4.
        /// </summary>
        public bool Vertical_Speed_window_display;// Autopilot Vertical Speed Window Display Flag
        public int Heading_Window;		// Autopilot Heading Window Setting
        public int IASMACH_Window;		// Autopilot IASMACH Window Setting
        /// <summary>
        /// Another 4-byte marshalled bool; its meaning of true versus false is not stated beyond
        /// IAS or MACH.
        /// </summary>
        public bool IAS_MACH;			// Autopilot is IAS or MACH Mode
        public bool IASMACH_display;		// Autopilot IASMACH Display Flag
        /// <summary>
        /// For these mode fields 0 means no mode is engaged, not the first mode.
        /// </summary>
        public int Autothrottle_Mode;		// Autothrottle Mode, 0 - NULL , 1 - IAS/MACH , 2 - THR
        public int Autopilot_Mode;  		// Autopilot Mode,    0 - NULL , 1 - CMD_A , 2 - CMD_B , 3 - CMD_C
        public int Autopilot_PitchMode;		// Autopilot Pitch Mode, 0 - NULL , 1 - VNAV , 2 - ALT HOLD , 3 - V/S , 4 - FLCH , 5 - VNAV SPD , 6 - TO/GA
        public int Autopilot_PitchModeArmed;	// Autopilot Pitch Mode Armed
        public int Autopilot_BankMode;    	// Autopilot Bank Mode, 0 - NULL , 1 - LNAV , 2 - VOR LOC , 3 - APP , 4 - HDG HOLD , 5 - TO/GA
        public int Autopilot_BankModeArmed;	// Autopilot Bank Mode Armed, 0 - NULL , 1 - LNAV , 2 - VOR LOC , 3 - APP

        public int EngineStyle;			// Engine Type, 0 - CFMI , 1 - PW
        /// <summary>
        /// The throttle range runs below zero to -0.333, so negative positions are valid rather
        /// than errors.
        /// </summary>
        public double Throttle1Pos;		// Throttle 1 Position, -0.333 ~ 1.0
        public double Throttle2Pos;		// Throttle 2 Position, -0.333 ~ 1.0
        public double Throttle3Pos;		// Throttle 3 Position, -0.333 ~ 1.0
        public double Throttle4Pos;		// Throttle 4 Position, -0.333 ~ 1.0
        private int Fuel_Control_1_Switch_Status;	// Fuel Control 1 Switch Status, 0 - Cutoff ,  1 - Run
        private int Fuel_Control_2_Switch_Status;	// Fuel Control 2 Switch Status, 0 - Cutoff ,  1 - Run
        private int Fuel_Control_3_Switch_Status;	// Fuel Control 3 Switch Status, 0 - Cutoff ,  1 - Run
        private int Fuel_Control_4_Switch_Status;	// Fuel Control 4 Switch Status, 0 - Cutoff ,  1 - Run
        private int EEC_1_Switch_Status;	// EEC 1 Switch Status, 0 - Normal , 1 - Alternate
        private int EEC_2_Switch_Status;	// EEC 2 Switch Status, 0 - Normal , 1 - Alternate
        private int EEC_3_Switch_Status;	// EEC 3 Switch Status, 0 - Normal , 1 - Alternate
        private int EEC_4_Switch_Status;	// EEC 4 Switch Status, 0 - Normal , 1 - Alternate
        private int Auto_Ignition_Selector_Status;	// Auto Ignition Selector Status, 0 - Ignition : Flight , 1 - Ignition : Off
        private int Engine_Start_1_Switch_Status;	// Engine Start 1 Switch Status, 0 - Off , 1 - GRD , 2 - CONT
        private int Engine_Start_2_Switch_Status;	// Engine Start 2 Switch Status, 0 - Off , 1 - GRD , 2 - CONT
        private int Engine_Start_3_Switch_Status;	// Engine Start 3 Switch Status, 0 - Off , 1 - GRD , 2 - CONT
        private int Engine_Start_4_Switch_Status;	// Engine Start 4 Switch Status, 0 - Off , 1 - GRD , 2 - CONT
        private int Continuous_Ignition_Switch_Status;	// Continuous Ignition Switch Status, 0 - Normal , 1 - On
        private int Standby_Ignition_Selector_Status;	// Standby Ignition Selector Status, 0 - Ignition : Off , 1 - Ignition : Ground
        private int Autostart_Switch_Status;	// Autostart Switch Status, 0 - Off , 1 - Armed
        private int EEC_Maint_Power_1_Switch_Status;	// EEC Maint Power 1 Switch Status, 0 - Normal, 1 - Maintenance
        private int EEC_Maint_Power_2_Switch_Status;	// EEC Maint Power 2 Switch Status, 0 - Normal, 1 - Maintenance
        private int EEC_Maint_Power_3_Switch_Status;	// EEC Maint Power 3 Switch Status, 0 - Normal, 1 - Maintenance
        private int EEC_Maint_Power_4_Switch_Status;	// EEC Maint Power 4 Switch Status, 0 - Normal, 1 - Maintenance
        private int APU_Start_Source_Switch_Status;	// APU Start Source Switch Status, 0 - Pneumatic, 1 - Electric
        /// <summary>
        /// Each of these bools marshals as 4 bytes, so the eight start-related bools take 32 bytes,
        /// not 8.
        /// </summary>
        private bool Engine_1_CanNotStart;	// Engine 1 CanNotStart or CanStart
        private bool Engine_2_CanNotStart;	// Engine 2 CanNotStart or CanStart
        private bool Engine_3_CanNotStart;	// Engine 3 CanNotStart or CanStart
        private bool Engine_4_CanNotStart;	// Engine 4 CanNotStart or CanStart
        /// <summary>
        /// The comment gives 0 and 1, but the field is a bool, so the reader sees false and true.
        /// </summary>
        private bool Engine_1_Start_Valve_Pos;	// Engine 1 Start Valve Status, 0 - Close, 1 - Open
        private bool Engine_2_Start_Valve_Pos;	// Engine 2 Start Valve Status, 0 - Close, 1 - Open
        private bool Engine_3_Start_Valve_Pos;	// Engine 3 Start Valve Status, 0 - Close, 1 - Open
        private bool Engine_4_Start_Valve_Pos;	// Engine 4 Start Valve Status, 0 - Close, 1 - Open
        private int APU_Fire_Switch_Status;	// APU Fire Switch Status, 0 - Normal , 1 - Override
        private int Engine_1_Fire_Switch_Status;	// Engine 1 Fire Switch Status, 0 - Normal, 1 - Discharged
        private int Engine_2_Fire_Switch_Status;	// Engine 2 Fire Switch Status, 0 - Normal, 1 - Discharged
        private int Engine_3_Fire_Switch_Status;	// Engine 3 Fire Switch Status, 0 - Normal, 1 - Discharged
        private int Engine_4_Fire_Switch_Status;	// Engine 4 Fire Switch Status, 0 - Normal, 1 - Discharged
        private int Bottle_A_Right_Discharged_Light;	// Right Bottle A Discharged Light, 0 - Dim , 1 - Bright
        private int Bottle_B_Right_Discharged_Light;	// Right Bottle B Discharged Light, 0 - Dim , 1 - Bright
        private int Bottle_A_Left_Discharged_Light;	// Left Bottle A Discharged Light, 0 - Dim , 1 - Bright
        private int Bottle_B_Left_Discharged_Light;	// Left Bottle B Discharged Light, 0 - Dim , 1 - Bright
        private int Bottle_APU_Discharged_Light;	// APU Extinguisher Discharged Light, 0 - Dim , 1 - Bright
        private int FWD_Cargo_Fire_Switch_Status;	// FWD Cargo Fire Switch Status, 0 - Normal , 1 - Discharged
        private int AFT_Cargo_Fire_Switch_Status;	// AFT Cargo Fire Switch Status, 0 - Normal , 1 - Discharged
        private int Cargo_Fire_Switch_Status;	// Cargo Fire Switch Status, 0 - Normal , 1 - On
        private int Fire_Test_Switch_Status;	// Fire Test Switch Status, 0 - Normal , 1 - On
        private int ENG_1_SQUIB_Light_Status;	// Engine 1 Squib Light Status, 0 - Dim , 1 - Bright
        private int ENG_2_SQUIB_Light_Status;	// Engine 2 Squib Light Status, 0 - Dim , 1 - Bright
        private int ENG_3_SQUIB_Light_Status;	// Engine 3 Squib Light Status, 0 - Dim , 1 - Bright
        private int ENG_4_SQUIB_Light_Status;	// Engine 4 Squib Light Status, 0 - Dim , 1 - Bright
        private int SQUIB_1_Test_Switch_Status;	// Squib 1 Test Switch Status, 0 - Normal , 1 - Test
        private int SQUIB_2_Test_Switch_Status;	// Squib 2 Test Switch Status, 0 - Normal , 1 - Test
        private int APU_SQUIB_Light_Status;	// APU Squib Light Status, 0 - Dim , 1 - Bright
        private int CARGO_A_SQUIB_Light_Status;	// Cargo A Squib Light Status, 0 - Dim , 1 - Bright
        private int CARGO_B_SQUIB_Light_Status;	// Cargo B Squib Light Status, 0 - Dim , 1 - Bright
        private int CARGO_C_SQUIB_Light_Status;	// Cargo C Squib Light Status, 0 - Dim , 1 - Bright
        private int CARGO_D_SQUIB_Light_Status;	// Cargo D Squib Light Status, 0 - Dim , 1 - Bright
        private int Stabilizer_Trim_Status;	// Stabilizer Trim Status, 0 - Normal , 1 - Inop
        private int Alternate_Flaps_Selector_Status;	// Alternate Flaps Selector Status, 0 - Off , 1 - Operate
        private int Alternate_Flaps_Arm_Switch_Status;	// Alternate Flaps Arm Switch Status, 0 - Off , 1 - Arm
        private int Yaw_Damper_1_Switch_Status;	// Yaw Damper 1 Switch Status, 0 - Off , 1 - On
        private int Yaw_Damper_2_Switch_Status;	// Yaw Damper 2 Switch Status, 0 - Off , 1 - On
        /// <summary>
        /// Flap position is given as a 0 to 8 index, not degrees.
        /// </summary>
        public int FLAP_Status;	// Flap Status, 0 ~ 8
        private int ALTN_Stabilizer_Trim_Switch_Status;	// ALTN Stabilizer Trim Switch Status, 0 - Normal , 1 - Off
        public int Parking_Brake_Lever_Status;	// Parking Brake Lever Status, 0 - Normal , 1 - On
        private int STAB_Trim_Cutout_Switch_Status;	// STAB Trim Cutout Switch Status, 0 - Normal , 1 - Cutout
        /// <summary>
        /// Declared as int while its trailing comment gives a fractional range; the int type is
        /// what sets the 4 bytes read.
        /// </summary>
        public int Spoiler_Lever_Status;	// Spoiler Lever Position, -0.1(down) ~ 1.0(pull)
        private int Stabilizer_Trim_flag_Status;	// Stabilizer Trim Flag Status, 0 - back , 1 - display
        private int Stabilizer_Trim_Indicator_Pos_Status;	// Stabilizer Trim Indicator Position Status, 0 ~ 9
        private int STAB_Trim_TO_FWD_Status;	// STAB Trim TO FWD Range Status, 0 - Decrease , 1 - Normal
        private int STAB_Trim_TO_MID_Status;	// STAB Trim TO MID Range Status, 0 - Normal , 1 - Decrease
        private int STAB_Trim_TO_AFT_Status;	// STAB Trim TO AFT Range Status, 0 - Decrease , 1 - Normal
        private int Aileron_Trim_Switch_Status;	// Aileron Trim Switch Status, 0 - Normal , 1 - Left, 2 - Right
        private int Rudder_Trim_Center_Switch_Status;	// Rudder Trim Center Switch Status, 0 - Normal , 1 - Center
        private int Rudder_Trim_Switch_Status;	// Rudder Trim Switch Status, 0 - Normal , 1 - Left, 2 - Right
        /// <summary>
        /// Declared as int while its trailing comment gives -1.0 to 1.0; the declaration decides
        /// the bytes.
        /// </summary>
        private int Rudder_Trim_Indicator_Pos;	// Rudder Trim Indicator Pos, -1.0(Left) ~ 1.0(Right)
        private int Tail_Hydraulic_Power_Shutoff_1_Switch_Status;	// Tail Hydraulic Power Shutoff 1 Switch Status, 0 - Normal , 1 - Off
        private int Tail_Hydraulic_Power_Shutoff_2_Switch_Status;	// Tail Hydraulic Power Shutoff 2 Switch Status, 0 - Normal , 1 - Off
        private int Tail_Hydraulic_Power_Shutoff_3_Switch_Status;	// Tail Hydraulic Power Shutoff 3 Switch Status, 0 - Normal , 1 - Off
        private int Tail_Hydraulic_Power_Shutoff_4_Switch_Status;	// Tail Hydraulic Power Shutoff 4 Switch Status, 0 - Normal , 1 - Off
        private int Tail_Hydraulic_Power_Shutoff_1_Light_Status;	// Tail Hydraulic Power Shutoff 1 Light Status, 0 - Dim , 1 - Bright
        private int Tail_Hydraulic_Power_Shutoff_2_Light_Status;	// Tail Hydraulic Power Shutoff 2 Light Status, 0 - Dim , 1 - Bright
        private int Tail_Hydraulic_Power_Shutoff_3_Light_Status;	// Tail Hydraulic Power Shutoff 3 Light Status, 0 - Dim , 1 - Bright
        private int Tail_Hydraulic_Power_Shutoff_4_Light_Status;	// Tail Hydraulic Power Shutoff 4 Light Status, 0 - Dim , 1 - Bright
        private int Wing_Hydraulic_Power_Shutoff_1_Switch_Status;	// Wing Hydraulic Power Shutoff 1 Switch Status, 0 - Normal , 1 - Off
        private int Wing_Hydraulic_Power_Shutoff_2_Switch_Status;	// Wing Hydraulic Power Shutoff 2 Switch Status, 0 - Normal , 1 - Off
        private int Wing_Hydraulic_Power_Shutoff_3_Switch_Status;	// Wing Hydraulic Power Shutoff 3 Switch Status, 0 - Normal , 1 - Off
        private int Wing_Hydraulic_Power_Shutoff_4_Switch_Status;	// Wing Hydraulic Power Shutoff 4 Switch Status, 0 - Normal , 1 - Off
        private int Wing_Hydraulic_Power_Shutoff_1_Light_Status; // Wing Hydraulic Power Shutoff 1 Light Status, 0 - Dim , 1 - Bright
        private int Wing_Hydraulic_Power_Shutoff_2_Light_Status; // Wing Hydraulic Power Shutoff 2 Light Status, 0 - Dim , 1 - Bright
        private int Wing_Hydraulic_Power_Shutoff_3_Light_Status; // Wing Hydraulic Power Shutoff 3 Light Status, 0 - Dim , 1 - Bright
        private int Wing_Hydraulic_Power_Shutoff_4_Light_Status; // Wing Hydraulic Power Shutoff 4 Light Status, 0 - Dim , 1 - Bright
        private int DSP_ENG_Switch_Status;	// DSP ENG Switch Status, 0 - Normal , 1 - Push
        private int DSP_STAT_Switch_Status;	// DSP STAT Switch Status, 0 - Normal , 1 - Push
        private int DSP_ELEC_Switch_Status;	// DSP ELEC Switch Status, 0 - Normal , 1 - Push
        private int DSP_FUEL_Switch_Status;	// DSP FUEL Switch Status, 0 - Normal , 1 - Push
        private int DSP_ECS_Switch_Status;	// DSP ECS Switch Status, 0 - Normal , 1 - Push
        private int DSP_HYD_Switch_Status;	// DSP HYD Switch Status, 0 - Normal , 1 - Push
        private int DSP_DRS_Switch_Status;	// DSP DRS Switch Status, 0 - Normal , 1 - Push
        private int DSP_GEAR_Switch_Status;	// DSP GEAR Switch Status, 0 - Normal , 1 - Push
        private int DSP_CANC_Switch_Status;	// DSP CANC Switch Status, 0 - Normal , 1 - Push
        private int DSP_RCL_Switch_Status;	// DSP RCL Switch Status, 0 - Normal , 1 - Push
        /// <summary>
        /// Eleven reserve ints (44 bytes) come before DSP_IFR and keep it at its fixed offset.
        /// </summary>
        private int reserve87;
        private int reserve88;
        private int reserve89;
        private int reserve90;
        private int reserve91;
        private int reserve92;
        private int reserve93;
        private int reserve94;
        private int reserve95;
        private int reserve96;
        private int reserve97;
        private int DSP_IFR;	// DSP IFR , 0 - Off , 1 - On

        // View Switch Status
        private int CAPT_EFIS_Baro_Select_Status;	// Captain EFIS Baro Select Status, 0 - In , 1 - Hpa
        private int CAPT_EFIS_Barometric_Selector_Status;	// Captain EFIS Barometric Selector Status, 0 - Std, 1 - Inches, 2 - Hpa
        private int CAPT_EFIS_BARO_RADIO_Status;	// Captain EFIS BARO RADIO Status, 0 - Off , 1 - Display
        /// <summary>
        /// The minimums and range selectors are indices, 0 to 11 and 0 to 3, not altitudes or
        /// distances.
        /// </summary>
        private int CAPT_EFIS_Minimiums_Selector_Status;	// Captain EFIS Minimiums Selector Status, 0 ~ 11
        private int CAPT_EFIS_ND_Mode_Status;	// Captain EFIS ND Mode Status, 0 - Mcp , 1 - Rose , 2 - Map , 3 - Plan
        private int CAPT_EFIS_VORADF_L_Status;	// Captain EFIS VOR/ADF Left Status, 0 , 1 - On
        private int CAPT_EFIS_VORADF_R_Status;	// Captain EFIS VOR/ADF RIght Status, 0 , 1 - On
        private int CAPT_EFIS_ND_Range_Status;	// Captain EFIS ND Range Status, 0 ~ 3
        private int CAPT_EFIS_FPV_Switch_Status;	// Captain EFIS FPV Switch Status, 0 - Off , 1 - On
        private int CAPT_EFIS_MTRS_Switch_Status;	// Captain EFIS MTRS Switch Status, 0 - Feet , 1 - Meter
        private int CAPT_EFIS_WXR_Switch_Status;	// Captain EFIS WXR Switch Status, 0 - Off , 1 - On
        private int CAPT_EFIS_STA_Switch_Status;	// Captain EFIS STA Switch Status, 0 - Off , 1 - On
        private int CAPT_EFIS_WPT_Switch_Status;	// Captain EFIS WPT Switch Status, 0 - Off , 1 - On
        private int CAPT_EFIS_ARPT_Switch_Status;	// Captain EFIS ARPT Switch Status, 0 - Off , 1 - On
        private int CAPT_EFIS_DATA_Switch_Status;	// Captain EFIS DATA Switch Status, 0 - Off , 1 - On
        private int CAPT_EFIS_POS_Switch_Status;	// Captain EFIS POS Switch Status, 0 - Off , 1 - On
        private int CAPT_EFIS_TERR_Switch_Status;	// Captain EFIS TERR Switch Status, 0 - Off , 1 - On
        private int FO_EFIS_Baro_Select_Status;	// First Officer EFIS Baro Select Status, 0 - In , 1 - Hpa
        private int FO_EFIS_Barometric_Selector_Status;	// First Officer EFIS Barometric Selector Status, 0 - Std, 1 - Inches, 2 - Hpa
        private int FO_EFIS_BARO_RADIO_Status;	// First Officer EFIS BARO RADIO Status, 0 - Off , 1 - Display
        private int FO_EFIS_Minimiums_Selector_Status;	// First Officer EFIS Minimiums Selector Status, 0 ~ 11
        private int FO_EFIS_ND_Mode_Status;	// First Officer EFIS ND Mode Status, 0 - Mcp , 1 - Rose , 2 - Map , 3 - Plan
        private int FO_EFIS_VORADF_L_Status;	// First Officer EFIS VOR/ADF Left Status, 0 , 1 - On
        private int FO_EFIS_VORADF_R_Status;	// First Officer EFIS VOR/ADF RIght Status, 0 , 1 - On
        private int FO_EFIS_ND_Range_Status;	// First Officer EFIS ND Range Status, 0 ~ 3
        private int FO_EFIS_FPV_Switch_Status;	// First Officer EFIS FPV Switch Status, 0 - Off , 1 - On
        private int FO_EFIS_MTRS_Switch_Status;	// First Officer EFIS MTRS Switch Status, 0 - Feet , 1 - Meter
        private int FO_EFIS_WXR_Switch_Status;	// First Officer EFIS WXR Switch Status, 0 - Off , 1 - On
        private int FO_EFIS_STA_Switch_Status;	// First Officer EFIS STA Switch Status, 0 - Off , 1 - On
        private int FO_EFIS_WPT_Switch_Status;	// First Officer EFIS WPT Switch Status, 0 - Off , 1 - On
        private int FO_EFIS_ARPT_Switch_Status;	// First Officer EFIS ARPT Switch Status, 0 - Off , 1 - On
        private int FO_EFIS_DATA_Switch_Status;	// First Officer EFIS DATA Switch Status, 0 - Off , 1 - On
        private int FO_EFIS_POS_Switch_Status;	// First Officer EFIS POS Switch Status, 0 - Off , 1 - On
        private int FO_EFIS_TERR_Switch_Status;	// First Officer EFIS TERR Switch Status, 0 - Off , 1 - On
        private int EnableEGPWS;	// Enable Enhance Ground Proximity Warning System

        //  Captain Display Select
        private int CAPT_FLT_DIR_Source_Selector_Status;	// CAPT FLT DIR Source Selector Status, 0 - Normal , 1 - FO
        private int CAPT_NAV_Source_Selector_Status;	// CAPT NAV Source Selector Status, 0 - Normal , 1 - Center , 2 - FO
        private int CAPT_EIU_Source_Selector_Status;	// CAPT EIU Source Selector Status, 0 - Normal , 1 - Right
        private int CAPT_IRS_Source_Selector_Status;	// CAPT IRS Source Selector Status, 0 - Normal , 1 - Center , 2 - Right
        private int CAPT_AIR_DATA_Source_Selector_Status;	// CAPT AIR DATA Source Selector Status, 0 - Normal , 1 - Center
        private int FO_FLT_DIR_Source_Selector_Status;	// FO FLT DIR Source Selector Status, 0 - Normal , 1 - Captain
        private int FO_NAV_Source_Selector_Status;	// FO NAV Source Selector Status, 0 - Normal , 1 - Center , 2 - Captain
        private int FO_EIU_Source_Selector_Status;	// FO EIU Source Selector Status, 0 - Normal , 1 - Left
        private int FO_IRS_Source_Selector_Status;	// FO IRS Source Selector Status, 0 - Normal , 1 - Center , 2 - Left
        private int FO_AIR_DATA_Source_Selector_Status;		// FO AIR DATA Source Selector Status, 0 - Normal , 1 - Center
        private int CAPT_Chronograph_Switch1_Status;	// CAPT Chronograph Reset and HACK Switch Status, 0 - HACK , 1 - Reset
        private int CAPT_Glareshield_Microphone_Switch_Status;	// CAPT Glareshield Microphone Switch Status, 0 - OFF , 1 - ON
        private int FO_Chronograph_Switch1_Status;		// FO Chronograph Reset and HACK Switch Status, 0 - HACK , 1 - Reset
        private int FO_Glareshield_Microphone_Switch_Status;	// FO Glareshield Microphone Switch Status, 0 - OFF , 1 - ON
        private int CAPT_Chronograph_Switch_Status;		// CAPT Chronograph Transition Switch Status, 0 - Normal , 1 - Transition
        private int CAPT_GMT_Colon_Status;		// CAPT GMT Colon Status, 0 - Off , 1 - On
        /// <summary>
        /// Clock digit fields are stated as 0 to 65 rather than 0 to 9, so they are not plain
        /// decimal digits.
        /// </summary>
        private int CAPT_GMT_1000_Status;		// CAPT GMT 1000 Status, 0 ~ 65
        private int CAPT_GMT_100_Status;		// CAPT GMT 100 Status, 0 ~ 65
        private int CAPT_GMT_10_Status;		// CAPT GMT 10 Status, 0 ~ 65
        private int CAPT_GMT_1_Status;			// CAPT GMT 1 Status, 0 ~ 65
        private int CAPT_Date_Switch_Status;		// CAPT Date Switch Status, 0 - Normal , 1 - Date/1000
        private int CAPT_ET_CHR_Display_Colon_Status;	// CAPT ET CHR Display Colon Status, 0 - Off , 1 - On
        private int CAPT_ET_CHR_1000_Status;		// CAPT ET CHR 1000 Status, 0 ~ 65
        private int CAPT_ET_CHR_100_Status;		// CAPT ET CHR 100 Status, 0 ~ 65
        private int CAPT_ET_CHR_10_Status;		// CAPT ET CHR 10 Status, 0 ~ 65
        private int CAPT_ET_CHR_1_Status;		// CAPT ET CHR 1 Status, 0 ~ 65
        private int CAPT_ET_Status;			// CAPT ET Status, 0 - Off , 1 - On
        private int CAPT_SET_Status;			// CAPT SET Status, 0 - Off , 1 - On
        /// <summary>
        /// Each chronograph needle is a double placed between ints, unaligned under Pack = 1.
        /// </summary>
        private double CAPT_Chronograph_needle_Status;	// CAPT Chronograph Needle Status, 0.0 ~ 1.0
        private int FO_Chronograph_Switch_Status;		// FO Chronograph Transition Switch Status, 0 - Normal , 1 - Transition
        private int FO_GMT_Colon_Status;		// FO GMT Colon Status, 0 - Off , 1 - On
        private int FO_GMT_1000_Status;		// FO GMT 1000 Status, 0 ~ 65
        private int FO_GMT_100_Status;		// FO GMT 100 Status, 0 ~ 65
        private int FO_GMT_10_Status;		// FO GMT 10 Status, 0 ~ 65
        private int FO_GMT_1_Status;			// FO GMT 1 Status, 0 ~ 65
        private int FO_Date_Switch_Status;		// FO Date Switch Status, 0 - Normal , 1 - Date/1000
        private int FO_ET_CHR_Display_Colon_Status;	// FO ET CHR Display Colon Status, 0 - Off , 1 - On
        private int FO_ET_CHR_1000_Status;		// FO ET CHR 1000 Status, 0 ~ 65
        private int FO_ET_CHR_100_Status;		// FO ET CHR 100 Status, 0 ~ 65
        private int FO_ET_CHR_10_Status;		// FO ET CHR 10 Status, 0 ~ 65
        private int FO_ET_CHR_1_Status;		// FO ET CHR 1 Status, 0 ~ 65
        private int FO_ET_Status;			// FO ET Status, 0 - Off , 1 - On
        private int FO_SET_Status;			// FO SET Status, 0 - Off , 1 - On
        private double FO_Chronograph_needle_Status;	// FO Chronograph Needle Status, 0.0 ~ 1.0
        private int CAPT_Lower_Display_Selector_Status;	// CAPT Lower Display Selector Status
        private int CAPT_Inboard_Display_Selector_Status;	// CAPT Inboard ECAM Selector Status
        private int FO_Lower_Display_Selector_Status;		// FO Lower Display Selector Status
        private int FO_Inboard_Display_Selector_Status;		// FO Inboard ECAM Selector Status
        private int Heading_Reference_Switch_Status;	// Heading Reference Switch Status, 0 - True , 1 - Magnetic
        /// <summary>
        /// The standby attitude doubles are in the stated degree and needle ranges, with pitch -90
        /// to 90 and bank -180 to 180.
        /// </summary>
        private double Stby_Att_Pitch_Status;	// Standby Attitude Pitch Status, -90.0 ~ 90.0
        private double Stby_Att_Bank_Status;	// Standby Attitude Bank Status, -180.0 ~ 180.0
        private double Stby_Att_GS_Needle_Status;	// Standby Attitude GS Needle Status, -10.0 ~ 10.0
        private double Stby_Att_LOC_Needle_Status;	// Standby Attitude LOC Needle Status, -10.0 ~ 10.0
        /// <summary>
        /// The five standby flag bools take 4 bytes each when marshalled, 20 bytes in total.
        /// </summary>
        private bool Stby_Att_GS_Needle_Display_Status;	// Standby Attitude GS Needle Display
        private bool Stby_Att_LOC_Needle_Display_Status;	// Standby Attitude LOC Needle Display
        private bool Stby_Att_GS_Flag_Status;	// Standby Attitude GS Flag Staus
        private bool Stby_Att_LOC_Flag_Status;	// Standby Attitude LOC Flag Staus
        private bool Stby_Att_GYRO_Flag_Status;	// Standby Attitude GYRO Flag Staus
        private int Approach_Selector_Status;	// Standby Attitude Approach Mode Selector Status, 0 - ILS , 1 - VOR , 2 - ILS/NDB , 3 - GPS/LNAV , 4 - GPS/RNAV
        private int Caging_Control_Status;	// Standby Attitude Caging Control Switch Status, 0 - Normal , 1 - Pull
        /// <summary>
        /// The comment maps 0.0 to 60 IAS and 290.0 to 500 kts, so this is a needle scale, not the
        /// airspeed itself.
        /// </summary>
        private double Airspeed_Needle_Status;	// Standby Airspeed Needle Status, 0.0(60 IAS) ~ 290.0(500 kts)
        private double Altimeter_Status;	// Standby Altimeter Status, 0.0(Feet) ~ 10000.0(Feet)
        /// <summary>
        /// The standby baro readouts are split into one int per decimal digit, 0 to 9, with
        /// separate sets for inches and hectopascals.
        /// </summary>
        private int Baro_INHG_1_Status;	// Standby Baro INHG 1 Status, 0 ~ 9
        private int Baro_INHG_10_Status;	// Standby Baro INHG 10 Status, 0 ~ 9
        private int Baro_INHG_100_Status;	// Standby Baro INHG 100 Status, 0 ~ 9
        private int Baro_INHG_1000_Status;	// Standby Baro INHG 1000 Status, 0 ~ 9
        private int Baro_MB_1_Status;	// Standby Baro MB 1 Status, 0 ~ 9
        private int Baro_MB_10_Status;	// Standby Baro MB 10 Status, 0 ~ 9
        private int Baro_MB_100_Status;	// Standby Baro MB 100 Status, 0 ~ 9
        private int Baro_MB_1000_Status;	// Standby Baro MB 1000 Status, 0 ~ 9
        private int Altimeter_Baro_Switch_Status;	// Standby Baro Switch Status, 0 - Normal , 1 - Inches, 2 - Hpa
        private int ISFD_RST_Switch_Status;	// ISFD RST Switch Status, 0 - In , 1 - Press
        private int ISFD_HPIN_Switch_Status;	// ISFD HPIN Switch Status, 0 - Normal , 1 - Inches
        private int ISFD_Increase_Switch_Status;	// ISFD Increase Switch Status, 0 - Normal , 1 - Increase
        private int ISFD_Decrease_Switch_Status;	// ISFD Decrease Switch Status, 0 - Normal , 1 - Decrease
        private int ISFD_BARO_Switch_Status;	// ISFD Barometric Reference Switch Status, 0 - Normal , 1 - Std
        private int ISFD_APP_Switch_Status;	// ISFD Approach Mode Selector Status, 0 - ILS, 1 - VOR, 2 - ILS/NDB, 3 - GPS/LNAV, 4 - GPS/RNAV

        //   Engine Alert
        private int Lower_EICAS_Screen_Status;		// Lower EICAS Screen Status, 0 - Normal , 1 - Push
        private int Upper_EICAS_Screen_Status;		// Upper EICAS Screen Status, 0 - Normal , 1 - Push
        private int Captain_PFD_Screen_Status;		// Captain PFD Screen Status, 0 - Normal , 1 - Push
        private int Captain_ND_Screen_Status;		// Captain ND Screen Status, 0 - Normal , 1 - Push
        private int FO_PFD_Screen_Status;		// FO PFD Screen Status, 0 - Normal , 1 - Push
        private int FO_ND_Screen_Status;		// FO ND Screen Status, 0 - Normal , 1 - Push
        private int Lower_EICAS_Status;			// Lower EICAS Status, 0 - Inop , 1 - Normal
        private int reserve98;
        /// <summary>
        /// Each transponder digit runs 0 to 7, not 0 to 9, matching a four-digit octal squawk code.
        /// </summary>
        private int Transponder_Windows_Digital_01_Status;	// Transponder Windows Digital 01 Status, 0 ~ 7
        private int Transponder_Windows_Digital_02_Status;	// Transponder Windows Digital 02 Status, 0 ~ 7
        private int Transponder_Windows_Digital_03_Status;	// Transponder Windows Digital 03 Status, 0 ~ 7
        private int Transponder_Windows_Digital_04_Status;	// Transponder Windows Digital 04 Status, 0 ~ 7
        private int Transponder_Index_Status;			// Transponder Index Status, 0 - Off , 1 - On
        public int Transponder_Ident_Switch_Status;	// Transponder Ident Switch Status, 0 - Normal , 1 - Ident
        public int Transponder_Selector_Status;		// Transponder Selector Status, 0 ~ 3
        public int Transponder_Mode_Selector_Status;	// Transponder Mode Selector Status, 0 - Off , 1 - Stby , 2 - Alt/Rptg Off , 3 - Alt , 4 - Tanls
        private int Transponder_Fail_Light_Status;	// Transponder Fail Light Status, 0 - Normal , 1 - Fail

        //  Communications / Radio Navigation / IRU
        private int reserve99;
        private int reserve100;
        private int reserve101;
        private int reserve102;
        private int reserve103;
        private int reserve104;
        private int reserve105;
        private int reserve106;
        private int reserve107;
        private int reserve108;
        private int FMC_Master_Selector_Status;		// FMC Master Selector Status, 0 - CAPT , 1 - F/O
        private int IRS_1_Switch_Status;			// Automatic Flight IRS 1 Switch Status, 0 - Off , 1 - Dir , 2 - Nav
        private int IRS_2_Switch_Status;			// Automatic Flight IRS 2 Switch Status, 0 - Off , 1 - Dir , 2 - Nav
        private int IRS_3_Switch_Status;			// Automatic Flight IRS 3 Switch Status, 0 - Off , 1 - Dir , 2 - Nav
        private int Weather_Radar_SYS_Switch_Status;	// Weather Radar SYS Switch Status, 0 - Normal , 1 - Off
        private int Weather_Radar_Gain_Control_Switch_Status;	// Weather Radar Gain Control Switch Status, 0 - Normal , 1 - Auto
        private int Weather_Radar_Mode_Selector_Status;	// Weather Radar Mode Selector Status, 0 - Map , 1 - WX , 2 - WX+T , 3 - Turb
        /// <summary>
        /// The selector takes coded steps as an index rather than holding the tilt angle itself.
        /// </summary>
        private int Weather_Radar_Tilt_Selector_Status;	// Weather Radar Tilt Selector Status, 0 - Tilt 0.0 , 1 - Tilt 1.0 ...... 2 - Tilt 14.5 , 3 - Auto Tilt
        /// <summary>
        /// Sixteen reserve ints (64 bytes) come before the IRU status fields.
        /// </summary>
        private int reserve109;
        private int reserve110;
        private int reserve111;
        private int reserve112;
        private int reserve113;
        private int reserve114;
        private int reserve115;
        private int reserve116;
        private int reserve117;
        private int reserve118;
        private int reserve119;
        private int reserve120;
        private int reserve121;
        private int reserve122;
        private int reserve123;
        private int reserve124;
        private int IRU_1_STATUE;			// IRU 1 Status, 0 - Off , 1 - Align
        private int IRU_2_STATUE;			// IRU 2 Status, 0 - Off , 1 - Align
        private int IRU_3_STATUE;			// IRU 3 Status, 0 - Off , 1 - Align

        // Performance Setting
        private int TO_FLAP;

        private int Verf_flap;
        public int Verf_speed;

        /// <summary>
        /// The V speeds are doubles placed straight after ints, unaligned under Pack = 1.
        /// </summary>
        public double V1;
        public double Vr;
        public double V2;
        /// <summary>
        /// Each waypoint group is a 4-byte marshalled bool followed by five 8-byte doubles, 44
        /// bytes per group. The five groups here take 220 bytes.
        /// </summary>
        private bool TopOfClimb_Avail;
        private double TopOfClimb_Coord_Lat;
        private double TopOfClimb_Coord_Lon;
        private double TopOfClimb_DTG;
        private double TopOfClimb_ETA;
        private double TopOfClimb_Fuel;
        private bool TopOfDescent_Avail;
        private double TopOfDescent_Coord_Lat;
        private double TopOfDescent_Coord_Lon;
        private double TopOfDescent_DTG;
        private double TopOfDescent_ETA;
        private double TopOfDescent_Fuel;
        private bool EndOfDescent_Avail;
        private double EndOfDescent_Coord_Lat;
        private double EndOfDescent_Coord_Lon;
        private double EndOfDescent_DTG;
        private double EndOfDescent_ETA;
        private double EndOfDescent_Fuel;
        private bool StepClimb_Avail;
        private double StepClimb_Coord_Lat;
        private double StepClimb_Coord_Lon;
        private double StepClimb_DTG;
        private double StepClimb_ETA;
        private double StepClimb_Fuel;
        private bool DestinationAirport_Avail;
        private double DestinationAirport_Coord_Lat;
        private double DestinationAirport_Coord_Lon;
        private double DestinationAirport_DTG;
        private double DestinationAirport_ETA;
        private double DestinationAirport_Fuel;
        /// <summary>
        /// Another 4-byte marshalled bool, which ends the flight-plan data before
        /// transition_altitude.
        /// </summary>
        private bool IS_FMC_PREFLIGHT_COMPLETED;

        /// <summary>
        /// 过渡层 Transition Altitude
        /// </summary>
        public int transition_altitude;
        private int CDU1_Screen_Status;
        private int CDU2_Screen_Status;
        private int CDU3_Screen_Status;

        /// <summary>
        /// ByValTStr with SizeConst = 15 and CharSet.Ansi reserves exactly 15 single-byte
        /// characters inline, not a pointer. The marshaller keeps one byte for the terminator, so
        /// at most 14 characters come through, and a longer value is cut.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
        public string FlightNum1;
        /// <summary>
        /// Same fixed 15-byte inline ANSI field as FlightNum1; the two together take 30 bytes,
        /// which is what places the fuel group.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
        public string FlightNum2;

        // Fuel Status
        private int Crossfeed_Valve_1_Switch_Status;		// Crossfeed Valve 1 Switch Status, 0 - Close , 1 - Open
        private int Crossfeed_Valve_2_Switch_Status;		// Crossfeed Valve 2 Switch Status, 0 - Close , 1 - Open
        private int Crossfeed_Valve_3_Switch_Status;		// Crossfeed Valve 3 Switch Status, 0 - Close , 1 - Open
        private int Crossfeed_Valve_4_Switch_Status;		// Crossfeed Valve 4 Switch Status, 0 - Close , 1 - Open
        private int Fuel_Pump_1_AFT_Switch_Status;		// Fuel Pump 1 AFT Switch Status, 0 - Off , 1 - On
        private int Fuel_Pump_1_FWD_Switch_Status;		// Fuel Pump 1 FWD Switch Status, 0 - Off , 1 - On
        private int Fuel_Pump_2_AFT_Switch_Status;		// Fuel Pump 2 AFT Switch Status, 0 - Off , 1 - On
        private int Fuel_Pump_2_FWD_Switch_Status;		// Fuel Pump 2 FWD Switch Status, 0 - Off , 1 - On
        /// <summary>
        /// The override switch fields state only 1 for Push; other values are not described.
        /// </summary>
        private int Fuel_Pump_2_OVRD_AFT_Switch_Status;		// Fuel Pump 2 OverRide AFT Switch Status, 1 - Push
        private int Fuel_Pump_2_OVRD_FWD_Switch_Status;		// Fuel Pump 2 OverRide FWD Switch Status, 1 - Push
        private int Fuel_Pump_3_AFT_Switch_Status;		// Fuel Pump 3 AFT Switch Status, 0 - Off , 1 - On
        private int Fuel_Pump_3_FWD_Switch_Status;		// Fuel Pump 3 FWD Switch Status, 0 - Off , 1 - On
        private int Fuel_Pump_3_OVRD_AFT_Switch_Status;		// Fuel Pump 3 OverRide AFT Switch Status, 1 - Push
        private int Fuel_Pump_3_OVRD_FWD_Switch_Status;		// Fuel Pump 3 OverRide FWD Switch Status, 1 - Push
        private int Fuel_Pump_4_AFT_Switch_Status;		// Fuel Pump 4 AFT Switch Status, 0 - Off , 1 - On
        private int Fuel_Pump_4_FWD_Switch_Status;		// Fuel Pump 4 FWD Switch Status, 0 - Off , 1 - On
        private int Fuel_Pump_CTR_1_Switch_Status;		// Fuel Pump CTR 1 OverRide Switch Status, 1 - Push
        private int Fuel_Pump_CTR_2_Switch_Status;		// Fuel Pump CTR 2 OverRide Switch Status, 1 - Push
        private int Fuel_Pump_STAB_1_Switch_Status;		// Fuel Pump STAB 1 OverRide Switch Status, 1 - Push
        private int Fuel_Pump_STAB_2_Switch_Status;		// Fuel Pump STAB 2 OverRide Switch Status, 1 - Push
        private int Fuel_Transfer_Main14_Switch_Status;		// Fuel Transfer Main 14 Switch Status, 0 - Normal , 1 - Transfer to Main Tank 2,3
        private int Fuel_Jettison_Selector_Status;		// Fuel Jettison Selector Status, 0 - Off , 1 - Armed
        private int Fuel_Jettison_Nozzle_1_Valve_Switch_Status;	// Fuel Jettison Nozzle 1 Valve Switch Status, 0 - Normal , 1 - Valve Open
        private int Fuel_Jettison_Nozzle_2_Valve_Switch_Status;	// Fuel Jettison Nozzle 2 Valve Switch Status, 0 - Normal , 1 - Valve Open
        /// <summary>
        /// The stated range is 3 to 9, so 0 is outside it.
        /// </summary>
        private int Fuel_To_Remain_Selector_Status;		// Fuel To Remain Selector Status, 3 - 9
        /// <summary>
        /// Tank quantities are doubles with no unit stated; Fuel_Quantity is given as the total,
        /// but nothing here checks it against the sum of the tanks.
        /// </summary>
        public double FuelTank_1_Quantity;    // Fuel Tank 1 Quantity
        public double FuelTank_2_Quantity;    // Fuel Tank 2 Quantity
        public double FuelTank_3_Quantity;    // Fuel Tank 3 Quantity
        public double FuelTank_4_Quantity;    // Fuel Tank 4 Quantity
        public double FuelTank_CTR_Quantity;  // Fuel Tank CTR Quantity
        public double FuelTank_STAB_Quantity; // Fuel Tank STAB Quantity
        public double FuelTank_RES_2_Quantity;// Fuel Tank RES 2 Quantity
        public double FuelTank_RES_3_Quantity;// Fuel Tank RES 3 Quantity
        public double Fuel_Quantity;       // Total Fuel Quantity
        private int CWT_Scavenge_Pump_Switch_Status;		// CWT Scavenge Pump Switch Status, 0 - Normal , 1 - Push
        private int RSV_XFER_Switch_Status;			// RSV XFER Switch Status, 0 - Normal , 1 - Push
        /// <summary>
        /// Seven reserve ints (28 bytes) close the fuel group.
        /// </summary>
        private int reserve125;
        private int reserve126;
        private int reserve127;
        private int reserve128;
        private int reserve129;
        private int reserve130;
        private int reserve131;

        // Hydraulic System Status
        private int Engine_Hydraulic_Pump_1_Switch_Status;	// Engine Hydraulic 1 Switch Status, 0 - Normal , 1 - Pump Off
        private int Engine_Hydraulic_Pump_2_Switch_Status;	// Engine Hydraulic 2 Switch Status, 0 - Normal , 1 - Pump Off
        private int Engine_Hydraulic_Pump_3_Switch_Status;	// Engine Hydraulic 3 Switch Status, 0 - Normal , 1 - Pump Off
        private int Engine_Hydraulic_Pump_4_Switch_Status;	// Engine Hydraulic 4 Switch Status, 0 - Normal , 1 - Pump Off
        private int Hydraulic_Demand_Pump_Selector_1_Status;	// Hydraulic Demand Pump Selector 1 Status, 0 - Off , 1 - Auto
        private int Hydraulic_Demand_Pump_Selector_2_Status;	// Hydraulic Demand Pump Selector 2 Status, 0 - Off , 1 - Auto
        private int Hydraulic_Demand_Pump_Selector_3_Status;	// Hydraulic Demand Pump Selector 3 Status, 0 - Off , 1 - Auto
        private int Hydraulic_Demand_Pump_Selector_4_Status;	// Hydraulic Demand Pump Selector 4 Status, 0 - Off , 1 - Auto
        private int Demand_Pump_1_Low_Press_Light_Status;	// Demand Pump 1 Low Press Light Status, 0 - Dim , 1 - Bright
        private int Demand_Pump_2_Low_Press_Light_Status;	// Demand Pump 2 Low Press Light Status, 0 - Dim , 1 - Bright
        private int Demand_Pump_3_Low_Press_Light_Status;	// Demand Pump 3 Low Press Light Status, 0 - Dim , 1 - Bright
        private int Demand_Pump_4_Low_Press_Light_Status;	// Demand Pump 4 Low Press Light Status, 0 - Dim , 1 - Bright
        private int Hydraulic_System_1_Light_Status;		// Hydraulic System 1 Light Status, 0 - Dim , 1 - Bright
        private int Hydraulic_System_2_Light_Status;		// Hydraulic System 2 Light Status, 0 - Dim , 1 - Bright
        private int Hydraulic_System_3_Light_Status;		// Hydraulic System 3 Light Status, 0 - Dim , 1 - Bright
        private int Hydraulic_System_4_Light_Status;		// Hydraulic System 4 Light Status, 0 - Dim , 1 - Bright
        private int RAT_Switch_Status;				// RAT Switch Status, 0 - Normal , 1 - Push
        private int Alternate_Nose_Gear_Switch_Status;		// Alternate Nose Gear Switch Status, 0 - Normal , 1 - Push
        private int Alternate_Wing_Gear_Switch_Status;		// Alternate Wing Gear Switch Status, 0 - Normal , 1 - Push
        /// <summary>
        /// Per the trailing comment, 0 is Transit and 1 is Up, with no value listed for Down.
        /// </summary>
        private int Landing_Gear_Lever_Status;	// Landing Gear Lever Status, 0 - Transit , 1 - Up (On Ground Lever Batting False)

        //  Brake Control
        public int Autobrake_Selector_Status;		// Autobrake Selector Status, 1 - RTO , 2 - OFF , 3 - 1 , 4 - 2 .., State 6 - MAX
        /// <summary>
        /// Pressure in PSI, stated as 0 to 3000.
        /// </summary>
        public double Brake_Accumulator_Pressure_Status;	// Brake Accumulator Status, 0-3000, PSI
        public int Brake_Source_Light_Status;	// Brake Source Light, 0 - Normal , 1 - Alternate
        //  EICAS Event Record
        public int EICAS_Event_Record_Switch_Status;	// EICAS Event Record Switch Status, 0 - Normal , 1 - Event Record
        public int EIU_Selector_Status;	// EIU Selector Status, 0 - Display Unit , 1 - Data Storage
        //  Lamps
        public int CAPT_Warning_Light_Status;	// Captain Warning Light Status, 0 - Off , 1 - Flashing , 2 - Steady
        public int FO_Warning_Light_Status;	// First Office Warning Light Status, 0 - Off , 1 - Flashing , 2 - Steady
        public int Flap_Override_Switch_Status;	// Flap Override Switch Status, 0 - Off , 1 - Override
        public int Gear_Override_Switch_Status;	// Gear Override Switch Status, 0 - Off , 1 - Override
        public int Terr_Override_Switch_Status;	// Terrain Override Switch Status, 0 - Off , 1 - Override
        /// <summary>
        /// Both listed values are given as Off, so the comment alone does not separate the two
        /// states.
        /// </summary>
        public int GS_Inhibit_Switch_Status;	// G/S Inhibit Switch Status, 0 - Off , 1 - Off
        /// <summary>
        /// The callout enable flags are ints, not bools, so each takes 4 bytes whether or not it is
        /// marshalled as a flag.
        /// </summary>
        private int GPWS_Callout_ApproachMins_Enable;	// GPWS Callout ApproachMins Enable
        private int GPWS_Callout_Mins_Enable;	// GPWS Callout Mins Enable
        private int GPWS_Callout_2500_Enable;	// GPWS Callout 2500ft Enable
        private int GPWS_Callout_1000_Enable;	// GPWS Callout 1000ft Enable
        private int GPWS_Callout_500_Enable;	// GPWS Callout 500ft Enable
        private int GPWS_Callout_400_Enable;	// GPWS Callout 400ft Enable
        private int GPWS_Callout_300_Enable;	// GPWS Callout 300ft Enable
        private int GPWS_Callout_200_Enable;	// GPWS Callout 200ft Enable
        private int GPWS_Callout_100_Enable;	// GPWS Callout 100ft Enable
        private int GPWS_Callout_50_Enable;		// GPWS Callout 50ft Enable
        private int GPWS_Callout_40_Enable;		// GPWS Callout 40ft Enable
        private int GPWS_Callout_30_Enable;		// GPWS Callout 30ft Enable
        private int GPWS_Callout_20_Enable;		// GPWS Callout 20ft Enable
        private int GPWS_Callout_10_Enable;		// GPWS Callout 10ft Enable
        private int GPWS_Callout_V1_Enable;		// GPWS Callout V1 Enable
        private int GPWS_Callout_VR_Enable;		// GPWS Callout VR Enable
        //  Type:
        public int UNITstyle;

        //  Other:
        private int View_Mode;
        private int Glareshield_Flood_Light_Switch_Status;	// Glareshield Flood Light Switch Status
        private int CAPT_Flood_Light_Switch_Status;	// Captain Flood Light Switch Status
        private int FO_Flood_Light_Switch_Status;	// First Office Flood Light Switch Status
        private int Aisle_Stand_Flood_Light_Switch_Status;	// Aisle Stand Flood Light Switch Status
        private int CAPT_CHART_BRT_Switch_Status;	// Captain Chart Bright Switch Status
        private int FO_CHART_BRT_Switch_Status;	// First Office Chart Bright Switch Status

        //  Message Record
        private bool EICAS_Message_FUEL_TANKENG;
        private bool EICAS_Message_FUEL_LOW_CTR_L;
        private bool EICAS_Message_FUEL_LOW_CTR_R;
        private bool EICAS_Message_FUEL_OVD_CTR_L;
        private bool EICAS_Message_FUEL_OVD_CTR_R;

        public int PlaneNoPower;

        //  Lights
        private int DayNight;
        private int CAPT_EFIS_DH_RST;
        private int CAPT_EFIS_BARO_STD;
        private int CAPT_EFIS_CTR;
        private int CAPT_EFIS_TFC;
        private int FO_EFIS_DH_RST;
        private int FO_EFIS_BARO_STD;
        private int FO_EFIS_CTR;
        private int FO_EFIS_TFC;
        public int HDG_SEL_Switch_Status;
        /// <summary>
        /// The availability bools below marshal as 4 bytes each.
        /// </summary>
        private bool Comm_1_Avail;
        private bool Comm_2_Avail;
        private bool Comm_3_Avail;
        private bool Transponder_avail;
        /// <summary>
        /// The two byte fields are the only 1-byte members of the block; with Pack = 1 they add
        /// exactly 2 bytes, and the AC and DC bus bools after them start at an odd total offset
        /// without padding.
        /// </summary>
        private byte CAPT_Seat_Armrest_Pos;
        private byte FO_Seat_Armrest_Pos;
        /// <summary>
        /// The last fields of the block. With Pack = 1 the struct size is the plain sum of all
        /// field sizes, so changing the count of bools here changes the size expected from the
        /// shared block.
        /// </summary>
        private bool AC_Bus_1_avail;
        private bool AC_Bus_2_avail;
        private bool AC_Bus_3_avail;
        private bool AC_Bus_4_avail;
        private bool DC_Bus_1_avail;
        private bool DC_Bus_2_avail;
        private bool DC_Bus_3_avail;
        private bool DC_Bus_4_avail;
    }
}
