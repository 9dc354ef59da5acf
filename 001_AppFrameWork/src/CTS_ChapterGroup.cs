/*
 * Lists the chapter groups a test can belong to, as an int-based enum. NONE is 0, and every
 * following member up to Technology_Development_Tests takes its position as its value, ending at
 * 60. The last seven members, Authentication to CHAPTER_9s6, are numbered 61 to 67 explicitly.
 * Values therefore run from 0 to 67 with no gaps, and no two names share a number.
 */
namespace AppFrameWork
{
    public enum CTS_ChapterGroup
    {
        NONE,
        //V2.2  
        Magnetic_Requirements,
        Self_Declaration_Form,
        Thermal_requirements,
        Digital_Ping,
        K_est_requirements,
        Power_Delivery_Requirements,
        MPP_Legacy_Receivers,
        Communication_Physical_layer_requirements,
        General_Comms_Test,
        Ping_and_Configuration_Phase,
        Negotiation_Phase,
        Power_Transfer_Phase,
        Cloak_Phase,
        Extended_Data_Stream,
        Other_MPP_Tests,
        Pre_power_transfer_test,
        In_power_transfer_test,
        PTx_ComBook_Connected_Loads,
        Authentication_Requirements,
        //V2.1  
        Valmedex_250624_1,
        Over_Current_Protection,
        Active_Alignment_Requirements,
        Compliance_with_Communications_Protocol_Requirements,
        //V2.0  
        V_2_2_Pre_ValidationTests,
        Compliance_With_Digital_Ping_25W,
        Compliance_With_Mated_Q_25W,
        Compliance_With_DPLoss_25W,
        Compliance_With_MPLA_2_25W,
        Compliance_With_Power_Delivery_25W,
        Compliance_With_Power_Mode_25W,
        Compliance_With_Gain_Linearization_25W,
        Compliance_With_Thermal_25W,
        Compliance_With_CommProtocol_25W,
        Compliance_With_CommPhyLayer_25W,
        Compliance_With_OVP_25W,
        Compliance_With_Kest_25W,
        MPP_protocol_version_3,
        TD_TTV,
        MatedQ,
        DPloss,
        Gain_Linearization,
        Information_Mode,
        Compliance_With_Cloak_25W,

        Development,

        Mechanical_Tests,
        Thermal_Tests,
        Disconnected_Load_Tests,
        Connected_Load_Tests,
        Load_Modulation_Tests,
        Frequency_shift_keying_Tests,
        Ping_Phase_Tests,
        Configuration_Phase_Tests,
        Negotiation_Phase_Tests,
        Power_Transfer_Phase_Tests,
        Authentication_Tests,
        Pre_power_Transfer_Tests,
        In_Power_Transfer_Tests,
        Additional_Tests,
        Valmedex_Tests,
        /// <summary>
        /// Technology_Development_Tests is 60 only because of where it sits. Adding a member
        /// anywhere above it makes it 61, the same number as Authentication, and the compiler
        /// accepts that duplicate without error.
        /// </summary>
        Technology_Development_Tests
        , Authentication = 61
        , Bootloader = 62
        , PRX = 63
        , CHAPTER_1 = 64
        , CHAPTER_9s2 = 65
        , CHAPTER__9s1 = 66
        , CHAPTER_9s6 = 67
    }
}
