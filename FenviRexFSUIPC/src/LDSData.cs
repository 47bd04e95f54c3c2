/*
 * Holds the record produced by the SDK, either filled directly through ReadLVLDData or copied from
 * shared memory and marshalled by the 64-bit back end. The marshaller lays fields out in
 * declaration order, aligned to their own size, so the order, types and fixed-buffer lengths must
 * match the producer byte for byte. Changing any field moves every field after it and changes the
 * DATA_SIZE that both back ends read. Flaps turns the raw handle position into degrees.
 */
using System;

namespace FenviRex.FSUIPC {
	/// <summary>
	/// The struct is unsafe because of its fixed buffers.
	/// </summary>
	internal unsafe struct LDSData {
		public int autopilot,
		autothrottle,
		flightdirector,
		FOflightdirector,
		left_ap,
		center_ap,
		right_ap,
		pitch_armed,
		pitch_engaged,
		bank_armed,
		bank_engaged,
		bank_limit,
		spd_mode;
		/// <summary>
		/// The 13 ints before this field fill 52 bytes, so 4 padding bytes place altitude at offset
		/// 56.
		/// </summary>
		public double altitude;
		public double heading;
		public System.Int64 vspeed;
		/// <summary>
		/// These three UInt16 fields take 6 bytes, so 2 padding bytes come before vor1_crs. For
		/// example, ias at 80 puts vor1_crs at 88, and vor1_freq then starts at 96, already aligned
		/// to 8.
		/// </summary>
		public System.UInt16 ias,
		vor1_mode, //ushort
		vor2_mode; //ushort
		public int vor1_crs,
		vor2_crs;
		public double vor1_freq,
		vor2_freq;
		public int spd_interv,
		yd_left,
		yd_right,
		alt_capture,
		autoland,
		battery_switch,
		bat_disch_light,
		bat_off_light,
		sby_pow_switch,
		stby_off_light,
		ext_pow_lights,
		apu_switch,
		apu_fault_light,
		apu_run_light,
		apu_N1,
		left_gen_switch,
		right_gen_switch,
		apu_gen_switch,
		left_gen_off_light,
		right_gen_off_light,
		apu_gen_off_light,
		left_drive,
		right_drive,
		left_drive_light,
		right_drive_light,
		left_tie_switch,
		right_tie_switch,
		left_isln_light,
		right_isln_light,
		left_util_switch,
		right_util_switch,
		left_util_off_light,
		right_util_off_light,
		left_off_light,
		right_off_light,
		bus_standby_ac,
		bus_standby_dc,
		bus_battery,
		bus_battery_hot,
		bus_left,
		bus_right,
		reserve_brakes;
		/// <summary>
		/// A lone Int16 followed by an int leaves 2 padding bytes.
		/// </summary>
		public System.Int16 brake_pressure; //short
		public int autobrake,
		altn_flaps,
		alt_te_select,
		alt_le_select,
		gear_alternate,
		gear_lever;
		/// <summary>
		/// A single byte followed by an int leaves 3 padding bytes.
		/// </summary>
		public System.Byte flaps_handle; //byte
		public int ovrd_flp_inhibit,
		ovrd_gear_inhibit,
		gear_lights,
		seatbelts,
		nosmoking;
		/// <summary>
		/// These five Int16 fields take 10 bytes, so 2 padding bytes come before left_fan_switch.
		/// </summary>
		public System.Int16 left_bleed; //Short
		public System.Int16 right_bleed;
		public System.Int16 aft_compt_temp;
		public System.Int16 mid_compt_temp;
		public System.Int16 fwd_compt_temp;
		public int left_fan_switch,
		right_fan_switch,
		trim_air_switch,
		left_pack_switch,
		right_pack_switch,
		left_bleed_switch,
		apu_bleed_switch,
		right_bleed_switch,
		left_isln_switch,
		right_isln_switch,
		apu_isln_switch;
		/// <summary>
		/// These three Int16 fields take 6 bytes, so 2 padding bytes come before the next int.
		/// </summary>
		public System.Int16 left_press; //short
		public System.Int16 center_press;
		public System.Int16 right_press;
		public int left_hyd_pump_switch,
		ctr1_hyd_pump_switch,
		ctr2_hyd_pump_switch,
		right_hyd_pump_switch,
		left_hyd_aux_pump_switch,
		ctr_hyd_aux_pump_switch,
		right_hyd_aux_pump_switch;
		public System.Int16 hyd_sys_lights; //short
		public System.Int16 hyd_pump_press_lights; //short
		public int trim_cut_left,
		trim_cut_right;
		public System.Int16 man_sb_trim; //short
		public int rat_lights,
		left_aft_pump_switch,
		left_fwd_pump_switch,
		right_aft_pump_switch,
		right_fwd_pump_switch,
		right_ctr_pump_switch,
		left_ctr_pump_switch,
		xfeed_upper_switch,
		xfeed_lower_switch,
		fuel_config,
		left_eng_anti_ice_light,
		right_eng_anti_ice_light,
		left_wing_anti_ice_light,
		right_wing_anti_ice_light,
		wing_anti_ice_switch,
		left_anti_ice_switch,
		right_anti_ice_switch,
		left_iru_lights,
		center_iru_lights,
		right_iru_lights,
		irs_status,
		irs_left_iru_switch,
		irs_center_iru_switch,
		irs_right_iru_switch;
		/// <summary>
		/// At 20 bytes, a multiple of 4, this buffer leaves the next int aligned with no padding.
		/// </summary>
		internal fixed byte irs_display[20];
		public int capt_ehsi_buttons,
		capt_ehsi_mode,
		capt_ehsi_range,
		fo_ehsi_buttons,
		fo_ehsi_mode,
		fo_ehsi_range,
		capt_dh_value,
		light_switch_0,
		light_switch_1,
		light_switch_2,
		light_switch_3,
		light_switch_4,
		light_switch_5,
		light_switch_6,
		light_switch_7,
		light_switch_8,
		light_switch_9,
		light_switch_10,
		light_switch_11,
		light_switch_12,
		light_switch_13,
		light_switch_14,
		left_fuel_switch,
		right_fuel_switch,
		left_starter_switch,
		right_starter_switch,
		eec_left_switch,
		eec_right_switch,
		ignition_switch,
		starter_lights,
		fuel_valve_lights,
		fuel_pumps_lights,
		eng_overheat_lights,
		wipers,
		jettison_switch,
		left_nozzle_switch,
		right_nozzle_switch,
		jettison_lights,
		RMI_capt_left_switch,
		RMI_capt_right_switch,
		RMI_fo_left_switch,
		RMI_fo_right_switch,
		mag_true_switch,
		master_warning_light,
		master_caution_light,
		fmc_exec_light,
		fmc_msg_light,
		fmc_cruize_alt,
		fmc_arr_rw_elev,
		fmc_dist_to_tod,
		fmc_trans_alt;
		/// <summary>
		/// The three byte buffers total 20 bytes, so fmc_dest_eta stays aligned to 4.
		/// </summary>
		public fixed byte fmc_Flight[10];
		public fixed byte fmc_ICAO_arr_arpt[5];
		public fixed byte fmc_ICAO_dep_arpt[5];
		public float fmc_dest_eta;
		public int thrust_mode,
		clm_mode;
		public float thrust_index;
		public int to_thrust_set,
		zfw,
		cargo_weight,
		pax_count;
		public float cg,
		takeoff_trim;
		public int asi_orange_bug,
		left_alt_orange_bug,
		right_alt_orange_bug,
		lower_eicas_mode;
		/// <summary>
		/// These four Int16 fields take exactly 8 bytes, so the following int needs no padding.
		/// </summary>
		public System.Int16 ldg_alt; //short
		public System.Int16 outflow_valve;
		public System.Int16 outflow_valve_switch;
		public System.Int16 auto_rate_setting;
		public int auto_mode_switch,
		auto_inop_light,
		cabin_diff,
		cabin_altitude,
		cabin_rate,
		comp_temp_inop_lights,
		aft_cab_temp_knob,
		mid_cab_temp_knob,
		fwd_cab_temp_knob,
		pack_lights,
		bleed_valve_lights,
		bleed_isln_lights,
		pass_oxy_on_light,
		l_side_wnd_heat_switch,
		l_fwd_wnd_heat_switch,
		r_side_wnd_heat_switch,
		r_fwd_wnd_heat_switch,
		fwd_cargo_heat_switch,
		aft_cargo_heat_switch,
		wnd_heat_inop_lights,
		cargo_heat_lights,
		equip_cooling_switch,
		equip_cooling_lights,
		mic_selectors,
		hf_vol_left,
		hf_vol_right,
		pa_vol,
		cab_vol,
		int_vol,
		emerg_light_switch,
		emerg_light_unarmed,
		left_hf_freq,
		right_hf_freq,
		cvr_test_pushed,
		cvr_erase_pushed,
		xponder_mode,
		tcas_mode,
		yd_left_inop_light,
		yd_right_inop_light,
		doors_lights,
		pitot_lights,
		aoa_tat_lights,
		flt_surfaces_lights,
		systems_lights,
		V1_speed,
		VR_speed,
		V2_speed,
		Vref30_speed,
		virtual_fo_active,
		current_flt_control_failures,
		current_electronic_failures,
		current_autoflight_failures,
		current_navigation_failures,
		current_engine_failures,
		current_electrical_failures,
		current_hydraulic_failures,
		current_pneumatic_failures,
		current_press_failures,
		clock_chr_time_left,
		clock_chr_time_right,
		clock_et_time_left,
		clock_et_time_right,
		clock_chr_state_left,
		clock_chr_state_right,
		clock_et_state_left,
		clock_et_state_right,
		iss_capt_dial,
		iss_capt_fmc,
		iss_capt_efi,
		iss_capt_irs,
		iss_capt_air,
		iss_fo_dial,
		iss_fo_fmc,
		iss_fo_efi,
		iss_fo_irs,
		iss_fo_air,
		fire_test_switch,
		fire_ww_test_switch,
		fire_lever_left,
		fire_lever_right,
		fire_lever_apu,
		fire_detected,
		fire_lights,
		cabin_call_switch_pushed;
		/// <summary>
		/// These 134 ints add 536 bytes at the end of the record and count toward DATA_SIZE.
		/// </summary>
		internal fixed int reserve[134];
		// only place where it ISN'T required to dance with the pointer
		public Int16 Flaps {
			get {
				// Handle positions 2 to 6 map to 5, 15, 20, 25 and 30 degrees; for example,
				// position 3 gives 15. Positions 0 and 1, and anything above 6, are returned as
				// their raw value.
				switch (flaps_handle) {
				case 2: return 5;
				case 3: return 15;
				case 4: return 20;
				case 5: return 25;
				case 6: return 30;
				default: return flaps_handle;
				}
			}
		}
	}
}
