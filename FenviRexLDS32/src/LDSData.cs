/*
 * Mirrors the record that the native SDK fills through ReadLVLDData, so the marshaler can copy it
 * in and Serialize can copy it back out as one block of Marshal.SizeOf bytes. The layout comes
 * only from the order and types of the fields: ints and floats are 4 bytes, doubles and Int64 are
 * 8, ushort and Int16 are 2, a byte is 1, and fixed arrays take their SizeConst. Alignment padding
 * sits between fields. Adding, removing, reordering or retyping a field shifts every later offset
 * and breaks the match with the native record and with the bytes written to the data view.
 */
using System;
using System.Runtime.InteropServices;

namespace FenviRex.LDS32
{
	/// <summary>
	/// The struct has no StructLayout attribute, so it gets sequential layout with default packing.
	/// Each field starts on a boundary equal to its size, up to 8 bytes.
	/// </summary>
	internal struct LDSData
	{
		/// <summary>
		/// Each flag here is a full 4-byte int, not a bool, so any value the DLL writes passes
		/// through unchanged.
		/// </summary>
		public int autopilot; //0 = off, 1 = on
		public int autothrottle;
		public int flightdirector;
		public int FOflightdirector;
		public int left_ap;
		public int center_ap;
		public int right_ap;
		public int pitch_armed; //0 = off, 1 = armed
		public int pitch_engaged;
		public int bank_armed;
		public int bank_engaged;
		public int bank_limit; // 18 or 25 degrees
		public int spd_mode; // 0 = N1, 1 = speed = enabled
		/// <summary>
		/// The 13 ints above take 52 bytes, and a double is aligned to 8. So 4 padding bytes come
		/// first, and altitude sits at offset 56, heading at 64 and vspeed at 72.
		/// </summary>
		public double altitude;
		public double heading;
		/// <summary>
		/// An 8-byte integer. Making it an int would move ias from offset 80 to 76 and shift every
		/// field after it.
		/// </summary>
		public Int64 vspeed;
		/// <summary>
		/// The three ushorts sit at offsets 80, 82 and 84 and end at 86.
		/// </summary>
		public ushort ias;
		public ushort vor1_mode; //0 false 1 nav 2 ILS
		public ushort vor2_mode; //0 false 1 nav 2 ILS
		/// <summary>
		/// An int must start on a 4-byte boundary, so 2 padding bytes follow vor2_mode and vor1_crs
		/// starts at 88.
		/// </summary>
		public int vor1_crs;
		public int vor2_crs;
		/// <summary>
		/// vor2_crs ends at 96, which is already 8-aligned, so vor1_freq sits at 96 and vor2_freq
		/// at 104 with no padding.
		/// </summary>
		public double vor1_freq;
		public double vor2_freq;

		/// <summary>
		/// Sits at offset 112, right after vor2_freq.
		/// </summary>
		public int spd_interv; //0 = Fmc, 1 = interventional speed mode

		// --- Yaw Dampers ---
		public int yd_left;
		public int yd_right;

		// --- ALTITUDE CAPTURE ---
		public int alt_capture;

		// --- AUTO-LAND ---
		public int autoland;

		// --- ELECTRICAL ---
		public int battery_switch;
		public int bat_disch_light;
		public int bat_off_light;
		public int sby_pow_switch;
		public int stby_off_light;
		public int ext_pow_lights;
		public int apu_switch;
		public int apu_fault_light;
		public int apu_run_light;
		public int apu_N1;
		public int left_gen_switch;
		public int right_gen_switch;
		public int apu_gen_switch;
		public int left_gen_off_light;
		public int right_gen_off_light;
		public int apu_gen_off_light;
		public int left_drive;
		public int right_drive;
		public int left_drive_light;
		public int right_drive_light;
		public int left_tie_switch;
		public int right_tie_switch;
		public int left_isln_light;
		public int right_isln_light;
		public int left_util_switch;
		public int right_util_switch;
		public int left_util_off_light;
		public int right_util_off_light;
		public int left_off_light;
		public int right_off_light;
		public int bus_standby_ac;
		public int bus_standby_dc;
		public int bus_battery;
		public int bus_battery_hot;
		public int bus_left;
		public int bus_right;

		// --- BRAKES ---
		public int reserve_brakes;
		/// <summary>
		/// A signed 16-bit field between ints, so the -1 in its comment fits. 2 padding bytes
		/// follow it before autobrake.
		/// </summary>
		public Int16 brake_pressure; //-1 brake systems off
		public int autobrake;

		// --- CONTROLS ---
		public int altn_flaps;
		public int alt_te_select;
		public int alt_le_select;
		public int gear_alternate;
		public int gear_lever; //0 UP, 1 DN
		/// <summary>
		/// One byte for the handle position, read through Flaps. 3 padding bytes follow it so that
		/// ovrd_flp_inhibit starts on a 4-byte boundary.
		/// </summary>
		public byte flaps_handle;
        /// <summary>
        /// Computed from flaps_handle on each read and never stored. Being a property and not a
        /// field, it adds nothing to the marshaled layout.
        /// </summary>
        public short Flaps
        {
            get
            {
                // Positions 2 to 6 map to 5, 15, 20, 25 and 30. Any other byte is returned as its
                // own number, so 0 gives 0, 1 gives 1 and 7 gives 7.
                switch (flaps_handle)
                {
                    case 2: return 5;
                    case 3: return 15;
                    case 4: return 20;
                    case 5: return 25;
                    case 6: return 30;
                    default: return flaps_handle;
                }
            }
		}
		public int ovrd_flp_inhibit;
		public int ovrd_gear_inhibit;
		public int gear_lights;

		// --- CABIN ---
		public int seatbelts;
		public int nosmoking;

		// --- PNEUMATIC ---
		public Int16 left_bleed;
		public Int16 right_bleed;
		public Int16 aft_compt_temp;
		public Int16 mid_compt_temp;
		public Int16 fwd_compt_temp;
		/// <summary>
		/// The five Int16 fields above take 10 bytes, so 2 padding bytes come before this int.
		/// </summary>
		public int left_fan_switch;
		public int right_fan_switch;
		public int trim_air_switch;
		public int left_pack_switch;
		public int right_pack_switch;
		public int left_bleed_switch;
		public int apu_bleed_switch;
		public int right_bleed_switch;
		public int left_isln_switch;
		public int right_isln_switch;
		public int apu_isln_switch;

		// --- HYDRAULIC ---
		public Int16 left_press; // -1 no hyd system available
		/// <summary>
		/// With left_press and right_press, the three Int16 fields take 6 bytes, so 2 padding bytes
		/// come before left_hyd_pump_switch.
		/// </summary>
		public Int16 center_press;  // -1 not available
		public Int16 right_press;  // -1 no hyd system available
		public int left_hyd_pump_switch;
		public int ctr1_hyd_pump_switch;
		public int ctr2_hyd_pump_switch;
		public int right_hyd_pump_switch;
		public int left_hyd_aux_pump_switch;
		public int ctr_hyd_aux_pump_switch;
		public int right_hyd_aux_pump_switch;
		/// <summary>
		/// These two Int16 fields take 4 bytes together, so trim_cut_left needs no padding.
		/// </summary>
		public Int16 hyd_sys_lights; // -1 no hyd system available
		public Int16 hyd_pump_press_lights; // -1 no hyd system available
		public int trim_cut_left;
		public int trim_cut_right;
		/// <summary>
		/// A lone Int16 between ints, followed by 2 padding bytes before rat_lights.
		/// </summary>
		public Int16 man_sb_trim;
		public int rat_lights;

		// --- FUEL ---
		public int left_aft_pump_switch;
		public int left_fwd_pump_switch;
		public int right_aft_pump_switch;
		public int right_fwd_pump_switch;
		public int right_ctr_pump_switch;
		public int left_ctr_pump_switch;
		public int xfeed_upper_switch;
		public int xfeed_lower_switch;
		public int fuel_config;

		// --- ANTI-ICE ---
		public int left_eng_anti_ice_light;
		public int right_eng_anti_ice_light;
		public int left_wing_anti_ice_light;
		public int right_wing_anti_ice_light;
		public int wing_anti_ice_switch;
		public int left_anti_ice_switch;
		public int right_anti_ice_switch;

		// --- NAV - ADIRS ---
		public int left_iru_lights;
		public int center_iru_lights;
		public int right_iru_lights;
		public int irs_status;
		public int irs_left_iru_switch;
		public int irs_center_iru_switch;
		public int irs_right_iru_switch;
		/// <summary>
		/// Laid out as exactly 20 inline bytes. The field is private, so no code outside the struct
		/// reads it, but Serialize still copies its bytes. 20 is a multiple of 4, so no padding
		/// follows.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
		private byte[] irs_display;

		//EHSI
		public int capt_ehsi_buttons;
		public int capt_ehsi_mode;
		public int capt_ehsi_range;
		public int fo_ehsi_buttons;
		public int fo_ehsi_mode;
		public int fo_ehsi_range;

		// ILS, MLS DH
		public int capt_dh_value;

		// Info Panel Lights
		public int light_switch_0;
		public int light_switch_1;
		public int light_switch_2;
		public int light_switch_3;
		public int light_switch_4;
		public int light_switch_5;
		public int light_switch_6;
		public int light_switch_7;
		public int light_switch_8;
		public int light_switch_9;
		public int light_switch_10;
		public int light_switch_11;
		public int light_switch_12;
		public int light_switch_13;
		public int light_switch_14;


		// -- CARD LIGHTS CONTROL --

		//ENGINE - ELEC
		public int left_fuel_switch;
		public int right_fuel_switch;
		public int left_starter_switch;
		public int right_starter_switch;
		public int eec_left_switch;
		public int eec_right_switch;
		public int ignition_switch;

		//ENGINE - CONFIG - FIRE
		public int starter_lights;
		public int fuel_valve_lights;
		public int fuel_pumps_lights;
		public int eng_overheat_lights;
		public int wipers;	// 0 OFF, 1INT, 2LOW, 3HI
		public int jettison_switch;
		public int left_nozzle_switch;
		public int right_nozzle_switch;
		public int jettison_lights;

		//RMI
		public int RMI_capt_left_switch;
		public int RMI_capt_right_switch;
		public int RMI_fo_left_switch;
		public int RMI_fo_right_switch;
		public int mag_true_switch;

		//WARNINGS
		public int master_warning_light;
		public int master_caution_light;
    public int fmc_exec_light;		// fmc EXEC light
    public int fmc_msg_light;			// fmc MSG light


		//FMC - NAV
		public int fmc_cruize_alt; //In STD_A
		public int fmc_arr_rw_elev;
		public int fmc_dist_to_tod; //Dist TO TOD
		public int fmc_trans_alt; //0 = tropo, 1 = trans. alt
		/// <summary>
		/// The three fixed arrays take 10 + 5 + 5 = 20 bytes inline, so fmc_dest_eta lands on a
		/// 4-byte boundary with no padding. They hold raw bytes, not strings. In default(LDSData)
		/// they are null until a native read fills them.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
		public byte[] fmc_Flight;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
		public byte[] fmc_ICAO_arr_arpt;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
		public byte[] fmc_ICAO_dep_arpt;
		/// <summary>
		/// A 4-byte float, while altitude, heading and the frequencies are 8-byte doubles.
		/// </summary>
		public float fmc_dest_eta;

		// --- FMC - THRUST ---
		public int thrust_mode; //bit 0-2 CLB, bit 7-3 CRZ
		public int clm_mode; //0 = REDUCT, 1 = ALT
		public float thrust_index; //This value is the FMC calculated N1 Index
		public int to_thrust_set;

		// --- FMC - PERF ---
		public int zfw;
		public int cargo_weight;
		public int pax_count; //pax number
		public float cg;
		public float takeoff_trim; //Aircraft TO Trim

		// --- FAIL / INDICATORS ---
		public int asi_orange_bug;
		public int left_alt_orange_bug;
		public int right_alt_orange_bug;
		public int lower_eicas_mode;

		// --- CABIN PRESSURE ---
		public Int16 ldg_alt; //From FMC
		public Int16 outflow_valve;
		public Int16 outflow_valve_switch;
		public Int16 auto_rate_setting;
		/// <summary>
		/// The four Int16 fields from ldg_alt to auto_rate_setting total 8 bytes, so this int needs
		/// no padding.
		/// </summary>
		public int auto_mode_switch;
		public int auto_inop_light;
		public int cabin_diff;
		public int cabin_altitude;
		public int cabin_rate;

		//-- COMPARTMENT TEMPERATURES --
		public int comp_temp_inop_lights;
		public int aft_cab_temp_knob;
		public int mid_cab_temp_knob;
		public int fwd_cab_temp_knob;

		//-- PNEUMATIC LIGHTS
		public int pack_lights; //bin	bit13 = AFT	bit12 = UPR	bit11 = INST
		public int bleed_valve_lights;
		public int bleed_isln_lights;


		// -- CABIN PRESS
		public int pass_oxy_on_light;


		//-- WINDOW HEAT
		public int l_side_wnd_heat_switch;
		public int l_fwd_wnd_heat_switch;
		public int r_side_wnd_heat_switch;
		public int r_fwd_wnd_heat_switch;
		public int fwd_cargo_heat_switch;
		public int aft_cargo_heat_switch;
		public int wnd_heat_inop_lights;
		public int cargo_heat_lights;

		// -- EQUIPMENT COOLING --
		public int equip_cooling_switch;
		public int equip_cooling_lights;


		// --- COMM - PANEL UPPER ---
		public int mic_selectors; //0 Center, 1 Capt, 2 F/O
		public int hf_vol_left; //MIC VOLUME 0-65535
		public int hf_vol_right;
		public int pa_vol;
		public int cab_vol;
		public int int_vol;


		//-- COMM - EMERG LIGHT --
		public int emerg_light_switch;
		public int emerg_light_unarmed;

		//-- COMM - HF --
		public int left_hf_freq;
		public int right_hf_freq;


		// -- CVR EVENT MARKER --
		public int cvr_test_pushed;
		public int cvr_erase_pushed;


		// --- TCAS - XPR ---
		public int xponder_mode; //bit 0-1-2-3
		public int tcas_mode;	//0 STBY, 1 AUTO, 2 XPNDR, 3 TAKE OFF


		// -- YAW DAMPER --
		public int yd_left_inop_light;
		public int yd_right_inop_light;

		// -- INFO PANEL LIGHTS

		public int doors_lights;
		public int pitot_lights;
		public int aoa_tat_lights;
		public int flt_surfaces_lights;
		public int systems_lights;


		// -- MCDU V SPEEDS --
		public int V1_speed;
		public int VR_speed;
		public int V2_speed;
		public int Vref30_speed;

		// -- H225 - NEW
		public int virtual_fo_active;

		// --- FAILURES ---
		public int current_flt_control_failures;
		/// <summary>
		/// Each failure group is held as one int. The struct does not split or decode it.
		/// </summary>
		public int current_electronic_failures;
		public int current_autoflight_failures;
		public int current_navigation_failures;
		public int current_engine_failures;
		public int current_electrical_failures;
		public int current_hydraulic_failures;
		public int current_pneumatic_failures;
		public int current_press_failures;

		// --- CLOCKS H225 SPECIFIC ---
		public int clock_chr_time_left;
		public int clock_chr_time_right;
		public int clock_et_time_left;
		public int clock_et_time_right;
		public int clock_chr_state_left;
		public int clock_chr_state_right;
		public int clock_et_state_left;
		public int clock_et_state_right;


		// --- ISSUE 11 --- 

		/* H225 SPECIFIC */

		// --- BOOTON CAPT ---
		public int iss_capt_dial;
		public int iss_capt_fmc;
		public int iss_capt_efi;
		public int iss_capt_irs;
		public int iss_capt_air;

		// --- BOOTON F/O ---
		public int iss_fo_dial;
		public int iss_fo_fmc;
		public int iss_fo_efi;
		public int iss_fo_irs;
		public int iss_fo_air;

		/* --- FAILURE FIRE & OVHT  -- */
		public int fire_test_switch; //0 TST OFF 1 TEST FIRE DISCH L 2 TEST FIRE DISCH R 3 TEST FIRE DISCH APU
		public int fire_ww_test_switch; //0 1 2 3
		public int fire_lever_left;
		public int fire_lever_right;
		public int fire_lever_apu;
		public int fire_detected; //0 FIRE NOT DETECTED - 1-4 Engine - 5 APU
		public int fire_lights; //Binary.

		// --- VGIE / AECS ---
        public int cabin_call_switch_pushed;
        
        /// <summary>
        /// Nested type used only by the last field. Its one array is laid out inline, not as a
        /// pointer.
        /// </summary>
        private struct Reserve
        {
            /// <summary>
            /// 134 ints make 536 bytes. They count toward Marshal.SizeOf, so Serialize writes them
            /// along with the visible fields.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst=134)]
            public int[] reserved;
        }
        /// <summary>
        /// The last field, so its 536 bytes end the record after cabin_call_switch_pushed. A field
        /// added above it shifts it, and changing SizeConst changes the total size.
        /// </summary>
        private Reserve reserve;
	}
}
