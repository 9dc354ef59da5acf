/*
 * Defines the numeric codes the program uses for protocol phases, message and state identifiers,
 * test flow, load settings, probe and thermal channels and spec versions, with no methods. Several
 * enums mix explicit and implicit values, so an implicit member takes the next number after the
 * member before it. Some members carry Description or DefaultValue attributes that code can read
 * by reflection in place of the member name or number. Where zero is named, as with
 * TestAction.Null, a default field holds that member; where it is not, a default field holds an
 * unnamed value.
 */
using System;
using System.ComponentModel;

namespace TeldeVio
{
    /// <summary>
    /// Values run 0 to 8 in declaration order with Unknown highest, so default(Phase_Type) is
    /// Selection_Phase rather than Unknown.
    /// </summary>
    public enum Phase_Type
    {
        Selection_Phase = 0,
        Ping_Phase = 1,
        Identification_And_Configuration_Phase = 2,
        Power_transfer_Phase = 3,
        Negotiation_phase=4,
        Calibration_Phase=5,
        Renegotiation_phase=6,
        Detach=7,
        Unknown=8
    }
    
    /// <summary>
    /// Byte-sized codes from 0x01 to 0x3C; 0x00 and 0x03 have no name, so a zero-initialised field
    /// or a cast of either byte prints as a bare number.
    /// </summary>
    [Serializable]
    public enum MsgTypeSec
    {
        ACK = 0x01,
        NAK = 0x02,
        ND = 0x04,
        FSM_State_NA = 0x05,
        FSM_State_Disabled = 0x06,
        FSM_State_ErrorRecovery=0x07,
        FSM_State_Unattached_SNK=0x08,
        FSM_State_AttachWait_SNK=0x09,
        FSM_State_Attached_SNK=0x0A,
        FSM_State_Try_SNK=0x0B,
        FSM_State_Unattached_SRC=0x0C,
        FSM_State_AttachWait_SRC=0x0D,
        FSM_State_Attached_SRC=0x0E,
        FSM_State_Try_SRC=0x0F,
        FSM_State_AudioAccessory=0x10,
        FSM_State_Unattached_Accessory=0x0E,
        FSM_State_DebugAccessory_SNK=0x0F,
        FSM_State_UnorientedDebugAccessory_SRC=0x10,
        FSM_State_OrientedDebugAccessory_SRC=0x11,
        FSM_State_TryWait_SRC=0x12,
        FSM_State_TryWait_SNK=0x13,
        FSM_State_AttachWait_Accessory=0x14,
        FSM_State_PoweredAccessory=0x15,
        FSM_State_Unsupported_Accessory=0x16,
       
        FSM_State_Audio_Adap_Acc_Mode=0x17,
        FSM_State_Debug_Test_Sys_Snk=0x18,
        FSM_State_VConn_Powered_Acc=0x19,
        GRP_CMD_DPDN_ASSER = 0x1A,
        GRP_CMD_ELOAD=0x1B,
        FSM_State_Change=0x1C,
        Rp_36k_900mA_Asserted=0x1D,
        Rp_12k_1_5A_Asserted=0x1E,
        Rp_4_7k_3A_Asserted=0x1F,
        Rp_36k_900mA_Detected=0x20,
        Rp_12k_1_5A_Detected=0x21,
        Rp_4_7k_3A_Detected=0x22,
        Rp_To_36k_900mA=0x23,
        Rp_To_12k_1_5A=0x24,
        Rp_To_4_7k_3A=0x25,
        /// <summary>
        /// Unknown sits mid-range at 0x26 rather than at zero, so it is not the default value of
        /// this enum.
        /// </summary>
        Unknown=0x26,
        FR_Swap_Signal_Received=0x27,
        FRS_Board_Power_Disconnected=0x28,
        Vbus_CC_53k_Resistance_Applied=0x29,
        Vbus_CC_53k_Resistance_Removed=0x2A,
        Start_Iteration_1 = 0x2B,
        Start_Iteration_2 = 0x2C,
        Start_Iteration_3 = 0x2D,
        Start_Iteration_4 = 0x2E,
        Start_Iteration_5 = 0x2F,
        Start_Iteration_6 = 0x30,
        Start_Iteration_7 = 0x31,
        Start_Iteration_8 = 0x32,
        Start_Iteration_9 = 0x33,
        Test_Exe_To_Hlt_State = 0x34,
        Test_Exe_To_Hlt_Val_Cease = 0x35,
        Alternate_Mode_Val_St = 0x36,
        Alternate_Mode_Val_Sp = 0x37,
        SUSPEND_HS_LINK=0x38,
        SAFE_STATE_VAL=0x39,
        HS_CONFIG_VAL=0x3A,
        SET_HS_CONFIG=0x3B,
      NONE = 0x3C,

    }

    /// <summary>
    /// Members count up from 0, and each Description holds the version text shown for that member.
    /// </summary>
    public enum QISpecVersion
    {
        [Description("1.0")]
        V_1_0 = 0,
        [Description("1.1")]
        V_1_1,
        /// <summary>
        /// Reading the Description here yields "1.2.4", not "1.2", so labels built from
        /// descriptions and labels built from member names differ for this member.
        /// </summary>
        [Description("1.2.4")]
        V_1_2,
        [Description("1.3")]
        V_1_3
        
    }
    /// <summary>
    /// Implicit values 0 to 7 in order with MessageBox first; inserting a member shifts every later
    /// value.
    /// </summary>
    public enum PolingBucketEnum
    {
        MessageBox=0,
        TestStatus,
        AmbientandCoilTemperatures,
        OptimumCoilValues,
        TestResults,
        CClingPkt,
        AllChannelData,
        AdditionalInfo

    }


   /// <summary>
   /// Values are explicit codes, not ordinals; ASK_RCM_10R, _100R, _47R and _220R hold 0x20, 0x64,
   /// 0x2A and 0x7F, the same numbers (32, 100, 42, 127) as the matching ResistiveswitchLoad
   /// members.
   /// </summary>
   public enum RloadEnum
   {
        Basic_RL2=0xFF,
        Basic_RL3=0x60,
        ASK_RCM_10R=0x20,
        ASK_RCM_100R=0x64,
        ASK_RCM_47R=0x2A,
        ASK_RCM_220R=0x7F,
        ASK_RCM_10R_RL2=0x11F,
        ASK_RCM_100R_RL3=0X60,
        ASK_RCM_220R_RL3=0X78,
         NONE=0x79

    }
    /// <summary>
    /// Trailing comments give each code in decimal; Unknown is 0, so it is also the default value.
    /// </summary>
    [Serializable]
    public enum VDM_CMD_QC
    {
        Charger_Case_Temp=0x10,//16
        Charger_Connector_Temp=0xB,//11
        Voltage_at_Connector=0x06,//6
        Charger_Type = 0x0C,//12
        Charger_Protocol_Version=0x0E,//14
        Charger_Status=0x08,//8
        Charger_Temp=0x09,//9
        Unknown=0//0
    }

    /// <summary>
    /// Member values run 0 to 7 in order, while each DefaultValue holds a separate code:
    /// _Lessthan8W is 2 as an enum but its DefaultValue is 0x07. Code that needs that code must
    /// read the attribute by reflection rather than cast the member.
    /// </summary>
    [Serializable]
    public enum PotentialPower
    {
        [Description("<=5W")]
        [DefaultValue(0x05)]
        _Lessthan5W=0,
      [Description(">5W")]
      [DefaultValue(0x06)]
        _GreaterthanandEqualto5W,
      [Description("<8W")]
      [DefaultValue(0x07)]
        _Lessthan8W,
      [Description(">=8W")]
      [DefaultValue(0x08)]
      _GreaterthanandEqualto8W,
      [Description("<12W")]
      [DefaultValue(0x0b)]
      _Lessthan12W,
      [Description(">=12W")]
      [DefaultValue(0x0c)]
      _GreaterthanandEqualto12W,
      [Description("<15W")]
      [DefaultValue(0x0e)]
      _Lessthan15W,
      [Description(">=15W")]
      [DefaultValue(0x0f)]
      _GreaterthanandEqualto15W

    }
    
    /// <summary>
    /// Numbered 1 to 5 with no zero member, so a default-initialised value is unnamed.
    /// </summary>
    public enum ProbingChannels
    {
        CoilVolatgePlus = 1,
        CoilVolatgeMinus=2,
        CoilCurrent=3,
        RectifiedVoltage=4,
        RectifiedCurrent=5
    }

    /// <summary>
    /// NONE (0x02) marks neither choice and is distinct from NO, which is zero and therefore the
    /// default.
    /// </summary>
    public enum SelectStatus
    {
        NO=0x00,
        YES=0x01,
        NONE=0x02
    }
    /// <summary>
    /// Values 0 to 3 in order, so Accept is the default.
    /// </summary>
    public enum ResponderMessageType
    {
        Accept=0,
        Reject=1,
        Not_Supported=2,
        Wait=3
    }
   
    /// <summary>
    /// Starts at Mechanical=1 and counts up, so Negotiation_Phase is 9 and Reserved is 16.
    /// </summary>
    public enum SectionID { Mechanical=1, Thermal, UserInterface,Disconnected_Load,Connected_Load,Load_Modulation,Ping_Phase,Configuration_Phase,
    Negotiation_Phase,Power_Transfer_Phase,Authentication,Pre_Power_Transfer,In_Power_Transfer,NFC,FastFSK,Reserved}
    /// <summary>
    /// Counts from 1 to 5 in order.
    /// </summary>
    public enum SectionID_PPDE_1_0 { quavilorPpdeV110FrequencyModulation = 1,
      quavilorPpdeV110SystemControlRequirement,
      quavilorPpdeV110FodDetection,
      quavilorPpdeV110OverVoltageProtection,
      quavilorPpdeV110ThermalPerformance
    }
    public enum SectionID_PPDE_2_0 {zaldeTec_ProtocolTests=1}
    /// <summary>
    /// Implicit values: Bpp 0, EppLightLoad 1, EppFullLoad 2, Epp 3.
    /// </summary>
    public enum PAdjEnums { Bpp=0,EppLightLoad,EppFullLoad,Epp}
    /// <summary>
    /// Names only 0x00 to 0x05, 0xEF and 0xF0 to 0xFF; a byte from 0x06 to 0xEE casts to an unnamed
    /// value whose ToString is just the number.
    /// </summary>
    public enum SpecificRequestField
    {
        End_Negotiation_00 = 0x00,
        Guaranteed_Power_01 = 0x01,
        Received_Power_Packet_Type_02 = 0x02,
        FSK_parameters_03 = 0x03,
        Maximum_Power_04 = 0x04,
        Reserved_05 = 0x05,
        Reserved_EF = 0xEF,
        Proprietary_F0 = 0xF0,
        Proprietary_F1 = 0xF1,
        Proprietary_F2 = 0xF2,
        Proprietary_F3 = 0xF3,
        Proprietary_F4 = 0xF4,
        Proprietary_F5 = 0xF5,
        Proprietary_F6 = 0xF6,
        Proprietary_F7 = 0xF7,
        Proprietary_F8 = 0xF8,
        Proprietary_F9 = 0xF9,
        Proprietary_FA = 0xFA,
        Proprietary_FB = 0xFB,
        Proprietary_FC = 0xFC,
        Proprietary_FD = 0xFD,
        Proprietary_FE = 0xFE,
        Proprietary_FF = 0xFF
    }

    /// <summary>
    /// Unlike SpecificRequestField, codes 0x05 to 0x07 have their own names here, and 0x08 to 0xEF
    /// are unnamed.
    /// </summary>
    public enum SpecificRequestField_1_3
    {
        End_Negotiation = 0x00,
        Guaranteed_Load_Power = 0x01,
        Received_Power_reporting = 0x02,
        FSK_configuration = 0x03,
        Reference_Power = 0x04,
        Re_ping_delay = 0x05,
        Recalibration_support = 0x06,
        FFSK_configuration = 0x07,
        Proprietary_0xF0 =0xF0,
        Proprietary_0xF1=0xF1,
        Proprietary_0xF2=0xF2,
        Proprietary_0xF3=0xF3,
        Proprietary_0xF4=0xF4,
        Proprietary_0xF5=0xF5,
        Proprietary_0xF6=0xF6,
        Proprietary_0xF7=0xF7,
        Proprietary_0xF8=0xF8,
        Proprietary_0xF9=0xF9,
        Proprietary_0xFA=0xFA,
        Proprietary_0xFB=0xFB,
        Proprietary_0xFC=0xFC,
        Proprietary_0xFD=0xFD,
        Proprietary_0xFE=0xFE,
        Proprietary_0xFF=0xFF
    }
    /// <summary>
    /// ERROR is 2, kept apart from the two symbol kinds at 0 and 1.
    /// </summary>
    public enum PDSymbType
    {
        D_CODE=0,
        K_CODE=1,
        ERROR = 2
    }

    /// <summary>
    /// Explicit values are not in order, so members cannot be compared or iterated as a range;
    /// UNKNOWN is 0 and is the default.
    /// </summary>
    public enum PD_K_CODES
    {
        SYNC1=24,
        SYNC2=17,
        RST1=7,
        RST2=25,
        EOP=13,
        SYNC3=6,
        UNKNOWN=0

    }

    /// <summary>
    /// None is 0x100, above any byte value, so it can mark no request without colliding with a code
    /// in 0x00 to 0xFF.
    /// </summary>
    public enum SpecificRequest
    {
        End_Negotiation = 0x00,
        Guaranteed_Power = 0x01,
        Received_Power_Packet = 0x02,
        FSK_Parameters = 0x03,
        Maximum_Power = 0x04,
        Reping_delay = 0x05,
        Recalibration_support = 0x06,
        Reserved1 = 0xEF,
        Proprietary0 = 0xF0,
        Proprietary1 = 0xFF,
        None = 0x100
    };

    /// <summary>
    /// OFF is zero and therefore the default.
    /// </summary>
    [Serializable]
    public enum SwitchState
    {
        OFF = 0x00,
        ON = 0x01
    };


    /// <summary>
    /// Values are explicit and unordered, from 10 (BasicRL10) up to 2400 (BasicRL3); they are not
    /// positions, so they cannot be iterated as a range.
    /// </summary>
    public enum ResistiveswitchLoad
    {
        BasicRL2 = 255,
        BasicRL3 = 2400,
        ASK_RCM_10R = 32,
        ASK_RCM_100R = 100,
        ASK_RCM_47R = 42,
        ASK_RCM_220R = 127,
        BasicRL16 = 16,
        BasicRL3R5 = 35,
        BasicRL820 = 820,
        BasicRL8R7 = 87,
        BasicRL10 = 10,
        BasicRL2200UF = 2200,
        Qfactor_180 = 180
    }

    /// <summary>
    /// Null is 0 and the default; the members count up so that NONE is 12 and ND is 13.
    /// </summary>
    public enum TestAction
    {
        Null = 0,
        Coil_Place_On_Base_Station,
        Coil_Remove_From_Base_Station,
        FOD_Place_On_Base_Station,
        FOD_Remove_On_Base_Station,
        Supply_2_5W_On_Base_Station,
        Coil_FOD_Place_Simultaneously_on_BS,
        Coil_FOD_Remove_Simultaneously_on_BS,
        TPR_Position_Adjust_to_Incr_V_rect,
        Is_Rectified_Voltage_At_Maximum,
        Reset_Fault_Condition,
        Authentication_status,
        NONE,
        ND
    }

    /// <summary>
    /// Test_Null is 0 and the default; the members count up so that NONE is 7.
    /// </summary>
    public enum TestStatus
    {
        Test_Null = 0,
        Test_Started,
        Test_Running,
        Test_Halt,
        Test_End,
        Test_Stop,
        DUT_Disconnected,
        NONE
    }

    /// <summary>
    /// Channels 1 to 8 map to their own numbers and Unknown is 0xFF; zero is unnamed, so
    /// default(ThermoMuxChannel) is neither a channel nor Unknown.
    /// </summary>
    public enum ThermoMuxChannel
    {
        Channel_1 = 1,
        Channel_2 = 2,
        Channel_3 = 3,
        Channel_4 = 4,
        Channel_5 = 5,
        Channel_6 = 6,
        Channel_7 = 7,
        Channel_8 = 8,
        Unknown = 0xFF
    }

    /// <summary>
    /// Undefined is 0 and the default; the rest count up to Reserved at 7.
    /// </summary>
    public enum USBPDProductType
    {
        Undefined = 0,
        Hub,
        Peripheral,
        Passive_Cable,
        Active_Cable,
        Alt_Mode_Adaptor,
        Power_Brick,
        Reserved
    }

}
