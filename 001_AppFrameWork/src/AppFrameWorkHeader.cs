using System.ComponentModel;

namespace AppFrameWork
{
    /// <summary>
    /// Members take implicit values from 0 up, so a new unit goes at the end, or every later stored
    /// or cast value shifts by one.
    /// </summary>
    public enum Measurement_Unit
    {
        None = 0,
        Hz,
        Ohm,
        Volt,
        Amps,
        Second,
        Watt,
        degC,
        MilliSec,
        Decibel,
        UnitInterval,
        KiloHertz,
        MilliVolt,
        Degree,
        Percentage,
        MilliWatt
    }

    /// <summary>
    /// Implicit values run from a = 0 to None = 8, so None is the last member and not the default;
    /// a zero-initialised field reads as the atto prefix.
    /// </summary>
    public enum Measurement_Unit_Prefix
    {
        a = 0,//"10-18"
        f,//"10-15"
        p,// "10-12"
        n,// "10-9"
        m,// "10-3"
        /// <summary>
        /// The trailing notes give the power of ten with the exponent written without a caret, so
        /// 103 means ten to the third.
        /// </summary>
        k,// "103"
        M,//"106"
        G,// "109"
        None
    }



    /// <summary>
    /// Values are not in declaration order and leave gaps (4, 5, 7 to 10, 17, 18 and 20 to 49 are
    /// unused). Any member without an explicit value takes the previous one plus one, so only the
    /// first four are implicit: Coil_Voltage 0 to Rectified_Current 3.
    /// </summary>
    public enum MeasurementChannels
    {
        Coil_Voltage = 0,
        Coil_Current,
        Rectified_Voltage,
        Rectified_Current,
        Temperature_Channel1 = 11,
        Temperature_Channel2 = 12,
        TekScope = 19,
        /// <summary>
        /// Declared after TekScope but valued 6, between the implicit block and the temperature
        /// channels. Reordering the lines does not change any numbers here.
        /// </summary>
        Coil_Voltage_VCTX = 6,
        I_Channel = 13,
        Q_Channel = 14,
        Voltage_Magnitude =15,
        I_Slope_Phase = 16,
        /// <summary>
        /// The 50 to 56 block marks channels taken from an external waveform capture, kept apart
        /// from the 0 to 19 range.
        /// </summary>
        Ext_Coil_Voltage_Plus = 50,//External waveform capture channel
        Ext_Coil_Voltage_Minus = 51,
        Ext_Coil_Current = 52,
        Ext_Rectified_Voltage = 53,
        Ext_Rectified_Current = 54,
        RMS_AVG_2ms_data = 55, //55 for 25W TPT
        AC_Current_DC_Mode_TPT_AskMag = 56,
        /// <summary>
        /// NONE is 100, well clear of every real channel, and not 0; 0 is Coil_Voltage, so a
        /// default-initialised value selects a real channel.
        /// </summary>
        NONE = 100
    }

    /// <summary>
    /// None is 0 and therefore the default. The count-based modes depend on a count held elsewhere.
    /// </summary>
    public enum Mask_Response
    {
        None,//No mask     
        Till_count,//mask till the set count
        Before_count,//mask before the set count
        After_count,//mask after the set count
        Mask_Unmask//Continuous toggling mask unmask to output the power
    }
    /// <summary>
    /// The Description strings are the display labels. The member names are not shown to users.
    /// </summary>
    public enum ManufacturerSourceData
    {
        [Description("PRMC")]
        PrmcData,
        [Description("PTMC")]
        PtmcData,
        [Description("Use Pool Data")]
        Use_pool_data,
        [Description("Load Pool Data")]
        Load_Pool_Data
    }
    /// <summary>
    /// None is 0 and is labelled N/A, so an unset cover type displays as N/A.
    /// </summary>
    public enum MagneticCoverType
    {
        [Description("N/A")]
        None,
        [Description("MCP-E")]
        MCPE,
        [Description("MCP-M")]
        MCPM
    }

    /// <summary>
    /// Implicit values 0 to 5. The labels are short coefficient names, not the member names.
    /// </summary>
    public enum MatedQData_TPT25W
    {
        [Description("A0")]
        TPT_MatedQ_A0,
        [Description("A1")]
        TPT_MatedQ_A1,
        [Description("Delta_DTX")]
        TPT_MatedQ_DTX,
        [Description("FFact")]
        TPT_MatedQ_FFact,
        [Description("QFact")]
        TPT_MatedQ_QFact,
        [Description("QOpen_Air")]
        TPT_MatedQ_OpenAir
    }


    /// <summary>
    /// Default is 0. The capacitor entries start at 0x80 and count up, so Ctx0 to Ctx3 are 0x80 to
    /// 0x83 and all have the top bit set. The nF figure appears only in the label.
    /// </summary>
    public enum MaxCtsIndex
    {
        [Description("Set default")]
        Default,
        [Description("Ctx0 68nF")]
        Ctx0_68nF = 0x80,
        [Description("Ctx1 101nF")]
        Ctx1_101nF,
        [Description("Ctx2 134nF")]
        Ctx2_134nF,
        [Description("Ctx3 458nF")]
        Ctx3_458nF,
    }

    /// <summary>
    /// Every member has an explicit value from 0 to 34 with no gaps. A new member should take 35
    /// rather than move the existing numbers.
    /// </summary>
    public enum MeasurementType_C3_TPR
    {
        [Description("temperature_ambient")]
        ambient_temperature = 0,
        [Description("f_op")]
        f_op = 1,
        [Description("U_L")]
        load_voltage = 2,
        [Description("t_stabilize")]
        t_stabilize = 3,
        [Description("cycle_lengths")]
        cycle_length = 4,
        [Description("standard_deviations")]
        standard_deviation = 5,
        [Description("t_terminate")]
        t_terminate = 6,
        [Description("t_terminate_max")]
        t_terminate_max = 7,
        [Description("t_terminate_min")]
        t_terminate_min = 8,
        [Description("t_nopower")]
        t_nopower = 9,
        [Description("t_next_+_t_terminate")]
        t_next_t_terminate = 10,
        [Description("t_negotiate_+_t_terminate")]
        t_negotiate_t_terminate = 11,
        [Description("t_response")]
        t_response = 12,
        [Description("t_nextping")]
        t_nextping = 13,
        [Description("t_reping")]
        t_reping = 14,
        [Description("u_ro")]
        non_rectified_voltage = 15,
        [Description("v_ro")]
        rectified_voltage = 16,
        [Description("t_dts")]
        t_dts = 17,
        [Description("FSK_modulation_depth")]
        FSK_modulation_depth = 18,
        [Description("t_DigestReady")]
        t_DigestReady = 19,
        [Description("t_CertReady")]
        t_CertReady = 20,
        [Description("t_FOD")]
        t_FOD = 21,
        [Description("T_FO")]
        T_FO = 22,
        [Description("t_calibrated")]
        t_calibrated = 23,
        /// <summary>
        /// None sits at 24 in the middle of the range, not at either end, so a range check cannot
        /// use it as a sentinel.
        /// </summary>
        [Description("N/A")]
        None = 24,
        [Description("V_1")]
        load_voltage_V1 = 25,
        [Description("V_2")]
        load_voltage_V2 = 26,
        [Description("V_3")]
        load_voltage_V3 = 27,
        [Description("V_min")]
        load_voltage_Vmin = 28,
        [Description("V_max")]
        load_voltage_Vmax = 29,
        [Description("u_ro-v_ro")]
        diff_nonrect_and_rect_voltage = 30,
        [Description("RL")]
        load_resistance = 31,
        [Description("t_restart_after_illegal")]
        t_restart_after_illegal=32,
        [Description("V_RECT")]
        VRECT=33,
        [Description("P_L_pot")]
        potential_load_power_level = 34
        

    }



    /// <summary>
    /// Every value here is implicit and depends on position. Inserting a member anywhere shifts all
    /// later values. For example, tOffset is 29 and None is 30.
    /// </summary>
    public enum MeasurementType_TPT
    {

        [Description("S_18")]
        S18 = 0,
        [Description("S_20")]
        S20,
        [Description("Estimated_Transmitted_Power_Level_Maximum")]
        Estimated_Transmitted_Power_Level_Max,
        [Description("Estimated_Transmitted_Power_Level")]
        Estimated_Transmitted_Power_Level,
        [Description("i_md1")]
        imd1,
        [Description("i_md2")]
        imd2,
        [Description("u_md1")]
        umd1,
        [Description("t_wake")]
        tWake,
        [Description("t_start")]
        tStart,
        [Description("t_silent")]
        tSilent,
        [Description("t_silent_Minimum")]
        tSilent_Min,
        [Description("t_silent_Maximum")]
        tSilent_Max,
        [Description("Major_Version")]
        Major_Version,
        [Description("Minor_Version")]
        Minor_Version,
        [Description("Manufacturer_ID")]
        Manufacturer_ID,
        [Description("XID_Byte_B0")]
        XID_Byte0,
        [Description("Power_Control_Hold_Off_time")]
        PC_HoldOff,
        [Description("t_atn_Percentage")]
        tAtn_Percentage,
        [Description("t_dsr_Percentage")]
        tDsr_Percentage,
        [Description("t_interval")]
        tInterval,
        [Description("t_interval_Percentage")]
        tInterval_Percentage,
        [Description("t_received")]
        tReceived,
        [Description("t_received_Percentage")]
        tReceived_Percentage,
        [Description("t_measured_Minimum")]
        tMeasured_Min,
        [Description("t_measured_Maximum")]
        tMeasured_Max,
        [Description("t_delay_+_t_control_Minimum")]
        tDelay_tControl_Min,
        [Description("t_delay_+_t_control_Maximum")]
        tDelay_tControl_Max,
        [Description("t_delay")]
        tDelay,
        [Description("t_window")]
        tWindow,
        [Description("t_offset")]
        tOffset,
        /// <summary>
        /// None is mid-list at 30, so members after it count up from 31. It is neither the default
        /// value nor an upper bound.
        /// </summary>
        [Description("None")]
        None,
        [Description("Ext_bit")]
        Ext_bit,
        [Description("XID")]
        XID,
        [Description("XID_Selector")]
        XID_Selector,
        [Description("PCH_value")]
        PCH_value,
        [Description("RP8")]
        RP8,
        [Description("PLA")]
        PLA,
        [Description("XID_restricted_bit")]
        XID_restricted_bit,
        [Description("EPT_rst")]
        EPT_rst,
        [Description("Reference_Power")]
        Reference_Power,
        [Description("SRQ_en")]
        SRQ_en,
        [Description("CE")]
        CE,
        [Description("SRQ_Frequency_Selector")]
        SRQ_Frequency_Selector,
        [Description("EPT_rep")]
        EPT_rep,
        [Description("ECAP")]
        ECAP,
        [Description("GET_Parameter")]
        GET_Parameter,
        [Description("GET_PLAP")]
        GET_PLAP,

        [Description("PLAP")]
        PLAP,
        [Description("KEST_COEFF_Selector")]
        KEST_COEFF_Selector,

        [Description("SRQ_verSel")]
        SRQ_verSel,
        [Description("t_delay_+_tcontrol_+_txce_responsetimeout_Min_value")]
        tdelay_tcontrol_txce_responsetimeout_MinValue,
        [Description("txce_interval_percentage")]
        txce_interval_percentage,

        [Description("t_plaresponsetimeout_+_tpla_delay_+_tpla_control_Min_value")]
        tplaresponsetimeout_tpla_delay_tpla_control_MinValue,
        [Description("t_pla_slow")]
        tpla_slow,
        [Description("t_pla_fast_Max")]
        tpla_fast_Max,
        [Description("t_atn")]
        tatn,
        [Description("t_negtransition")]
        tnegtransition,
        [Description("EPT/pmc")]
        EPT_pmc,

        [Description("t_eptc")]
        t_eptc,
        [Description("CAL_OP_RSP_Status")]
        CAL_OP_RSP_Status,

        [Description("ASK_CLOAK")]
        ASK_CLOAK,
        [Description("XCE")]
        XCE,
        [Description("t_responsetimeout")]
        tresponsetimeout,
        [Description("t_ptxcloak")]
        tptxcloak,
        [Description("SIG")]
        SIG,
        /// <summary>
        /// Its label t_dts is also used by MeasurementType_C3_TPR.t_dts. Code that looks a member
        /// up by label has to know which enum it is reading.
        /// </summary>
        [Description("t_dts")]
        tdts,
        [Description("DSR_Type")]
        DSR_Type,
        [Description("SDSR_Type")]
        SDSR_Type,
        [Description("SDSR_ACK")]
        SDSR_ACK,
        [Description("t_getresponsetimeout")]
        tgetresponsetimeout,
        [Description("t_getresponse")]
        tgetresponse,
        [Description("DSR_nd")]
        DSR_nd,
        [Description("Q_deflection_(ΔQ)")]
        Q_deflection,
        [Description("SSV")]
        SSV,
        [Description("ID_EXT")]
        ID_EXT,
        [Description("Kest_Err")]
        Kest_Err,
        [Description("PLA_PRECT_P1")]
        PLAPRECT_P1,

        [Description("PLA_PRECT_P2")]
        PLAPRECT_P2,

        [Description("InvertVolt_1")]
        InvertVolt_1,
        [Description("InvertVolt_2")]
        InvertVolt_2,
        [Description("P_Delta")]
        PDelta,
        [Description("I_TPT_Max")]
        ITPT_Max,
        [Description("XCEV_stable")]
        XCEVstable,//XCE Voltage (XCEV) delta value (Vstable) from Table 4-11 
        [Description("N_pass")]
        Npass,
        [Description("Window_Size")]
        WindowSize,
        [Description("Window_offset")]
        WindowOffset,
        [Description("PRECT_delta")]
        PRECT_delta,
        [Description("PLA_Interval")]
        PLA_Interval,
        [Description("Avg_PFO_Loss")]
        AvgPFO_Loss,
        [Description("PFO_Fail_Count")]
        PFOFail_Count,

        [Description("P_rect")]
        PRECT,//  rectified power
        [Description("MATEDQ_COEFF")]
        MATEDQ_COEFF,//26.1.2.2.1 The MatedQ Cal Phase, Overview
        [Description("RFO_Detected")]
        RFO_Detected, // response for bit 7 in @EAh
        [Description("dPloss_Range_Min")]
        dPlossRange_Min, // TD-036866 r08 for TPT dPloss New test case
        [Description("dPloss_Range_Max")]
        dPlossRange_Max,
        [Description("t_CAL")]
        tCAL,
        [Description("P_RECT_LEVEL1")]
        PRECT_LEVEL1,
        [Description("P_RECT_LEVEL2")]
        PRECT_LEVEL2,
        [Description("P_RECT_LEVEL3")]
        PRECT_LEVEL3,
        [Description("P_RECT_Diff")]
        PRECT_Diff,
        [Description("Total_Calpoints")]
        Total_Calpoints,
        [Description("P_loss_ave_RX_P1")]
        Ploss_ave_RX_P1,
        [Description("P_loss_ave_RX_P2")]
        Ploss_ave_RX_P2,
        [Description("P_loss_ave_RX_P3")]
        Ploss_ave_RX_P3,
        [Description("g_coil_TX")]
        gcoil_TX,
        [Description("SADC_Request")]
        SADC_Request,
        [Description("SADC_Parameter")]
        SADC_Parameter,
        [Description("Average_PFO")]
        Average_PFO,
        [Description("Reserved1")]
        Reserved1,
        [Description("Reserved2")]
        Reserved2,
        [Description("Zero1")]
        Zero1,
        [Description("Zero2")]
        Zero2,
        /// <summary>
        /// Count is an ordinary measured quantity with its own label, not the number of members;
        /// Dup follows it.
        /// </summary>
        [Description("Count")]
        Count,
        [Description("AI")]
        AI,
        [Description("OB")]
        OB,
        [Description("Neg")]
        Neg,
        [Description("Pol")]
        Pol,
        [Description("Depth")]
        Depth,
        [Description("Buffer_Size")]
        Buffer_Size,
        [Description("Dup")]
        Dup
    }


}
