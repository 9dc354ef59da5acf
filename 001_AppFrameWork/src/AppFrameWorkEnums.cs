using System.ComponentModel;

namespace AppFrameWork
{
    /// <summary>
    /// Values after Cloak_Phase (11) are explicit and out of declaration order: 12 to 16 are
    /// shuffled and 17 and 18 are unused. Any new member needs an explicit value, or it would
    /// follow the value of the member above it.
    /// </summary>
    public enum MPP_TestCase_Phase
    {
        PlugFest_Tests = 0,
        Additional_Tests,
        K_estimation,
        Digital_Ping,
        Power_Delivery_Requirements,
        Legacy,
        Physical_Layer,
        General_Comm,
        Ping_ID_Phase,
        Negotiation_Phase,
        Power_Transfer_Phase,
        Cloak_Phase,
        Other_MPP_Tests = 13,
        FOD_Requirements_PrePower = 15,
        FOD_Requirements_InPower = 16,
        Extended_Data_Stream=12,
        Authentication = 14,
        MovingCoilPTX = 19,
        CR_1206 = 20
    }


    /// <summary>
    /// Implicit values 0 to 14 follow declaration order. The trailing comma after Development has
    /// no effect.
    /// </summary>
    public enum MPP_TestCase_Phase_25W
    {
        V2_2_Prot_25WTests = 0,
        Digital_ping_Compliance,
        MatedQ_Compliance,
        DPLoss_Compliance,
        MPLA_2_Compliance,
        Power_delivery_Compliance,
        PhyLayer_Compliance,
        Gain_linearization_Compliance,
        OVP_Compliance,
        Power_Mode_Compliance,
        Comm_protocol_Compliance,
        Thermal_Compliance,
        Kest_Compliance,
        Cloak_Phase_Test,
        Development,
    }

    /// <summary>
    /// Explicit and implicit values interleave. Physical_Layer is 11, Digital_Ping restarts the
    /// count at 4, and the list still covers 0 to 23 with no duplicates. Power_transfer_phase_25W
    /// is 23. Inserting a line after any explicit value shifts only the implicit members that
    /// follow it.
    /// </summary>
    public enum MPP_TestCase_Phase_TPT
    {
        Additional_Tests = 0,
        Ping_ID_Phase,
        Negotiation_Phase,
        power_transfer_phase,
        Physical_Layer = 11,
        Digital_Ping = 4,
        K_est_requirements,
        Power_Delivery_Requirements,
        Pre_Power_Transfer,
        In_Power_Transfer,
        Cloak_Phase,
        Extended_Data_Stream = 12,
        Other_MPP_Test = 10,
        MPLA_Test_Case = 13,
        Physical_Layer_25W_Debug,
        MCP_Magnetic_requirements,
        MatedQ,
        DPloss,
        Gain_Linearization,
        K_Est_25W,
        Physical_Layer_25W,
        MPLA2_25W,
        Negotiation_phase_25W,
        Power_transfer_phase_25W
    }

    /// <summary>
    /// Implicit values 0 to 14. The labels name the chapter for display, while the member names
    /// carry the chapter numbers.
    /// </summary>
    public enum MPP_TestChapater_TPT
    {
        [Description("Additional Test case")]
        MPP_protocol_version_3 = 0,
        [Description("TTV Requirements")]
        TD_TTV,
        [Description("MCP magnetic requirements")]
        TD_4,
        [Description("Digital Ping")]
        TD_6,
        [Description("K-est requirements")]
        TD_7,
        [Description("Power Delivery Requirements")]
        TD_8,
        [Description("Communication physical layer requirement")]
        TD_9,
        [Description("Ping and Configuration Phase")]
        TD_10_1,
        [Description("Negotiation Phase")]
        TD_10_2,
        [Description("Power Transfer Phase")]
        TD_10_3,
        [Description("Cloak Phase")]
        TD_10_4,
        [Description("Extended Data Stream")]
        TD_10_5,
        [Description("Other MPP Tests")]
        TD_10_6,
        [Description("Pre-Power Transfer Test")]
        TD_12_1,
        [Description("In-Power Transfer Test")]
        TD_12_2
    }

    /// <summary>
    /// Implicit values 0 to 2, in declaration order.
    /// </summary>
    public enum MPP_TimingParam
    {
        tTerminate = 0,
        tNopower,
        tReping
    }

    /// <summary>
    /// Each value is the request byte itself. Description is "SRQ" or "SRQ/MppProp" for many
    /// members, so it cannot tell members apart; PacketShortForm is the distinguishing label.
    /// </summary>
    public enum MPP_SRQ
    {
        [PacketShortForm("SRQ/en")]
        [Description("SRQ")]
        en = 0x00,
        [PacketShortForm("SRQ/rp")]
        [Description("SRQ")]
        rp = 4,
        [PacketShortForm("SRQ/rep")]
        [Description("SRQ")]
        rep = 5,
        [PacketShortForm("SRQ/pch")]
        [Description("SRQ")]
        pch = 7,
        [PacketShortForm("SRQ/pla")]
        [Description("SRQ")]
        pla = 0xA0,
        [PacketShortForm("SRQ/xceMethod")]
        [Description("SRQ")]
        xceMethod = 0xA1,
        [PacketShortForm("SRQ/verSel")]
        [Description("SRQ")]
        verSel = 0xA7,
        [PacketShortForm("SRQ/xceGain")]
        [Description("SRQ")]
        xceGain = 0xA9,
        [PacketShortForm("SRQ/freqsel")]
        [Description("SRQ")]
        freqsel = 0xF0,
        [PacketShortForm("SRQ/egpl")]
        [Description("SRQ")]
        egpl = 0xF3,
        [PacketShortForm("SRQ/cloakl")]
        [Description("SRQ")]
        cloak = 0xF5,
        [PacketShortForm("SRQ/pcp")]
        [Description("SRQ")]
        pcp = 0xF6,
        [PacketShortForm("SRQ/cloakh")]
        [Description("SRQ")]
        cloakh = 0xF7,
        [PacketShortForm("SRQ/detect")]
        [Description("SRQ")]
        detect = 0xF8,
        /// <summary>
        /// All sixteen codes 0xE0 to 0xEF share one short form and one label. Mapping that text
        /// back to an enum value cannot recover which byte was meant.
        /// </summary>
        [PacketShortForm("SRQ/MppProp")]
        [Description("SRQ/MppProp")]
        SRQ_E0 = 0xE0,
        [PacketShortForm("SRQ/MppProp")]
        [Description("SRQ/MppProp")]
        SRQ_E1 = 0xE1,
        [PacketShortForm("SRQ/MppProp")]
        [Description("SRQ/MppProp")]
        SRQ_E2 = 0xE2,
        [PacketShortForm("SRQ/MppProp")]
        [Description("SRQ/MppProp")]
        SRQ_E3 = 0xE3,
        [PacketShortForm("SRQ/MppProp")]
        [Description("SRQ/MppProp")]
        SRQ_E4 = 0xE4,
        [PacketShortForm("SRQ/MppProp")]
        [Description("SRQ/MppProp")]
        SRQ_E5 = 0xE5,
        [PacketShortForm("SRQ/MppProp")]
        [Description("SRQ/MppProp")]
        SRQ_E6 = 0xE6,
        [PacketShortForm("SRQ/MppProp")]
        [Description("SRQ/MppProp")]
        SRQ_E7 = 0xE7,
        [PacketShortForm("SRQ/MppProp")]
        [Description("SRQ/MppProp")]
        SRQ_E8 = 0xE8,
        [PacketShortForm("SRQ/MppProp")]
        [Description("SRQ/MppProp")]
        SRQ_E9 = 0xE9,
        [PacketShortForm("SRQ/MppProp")]
        [Description("SRQ/MppProp")]
        SRQ_EA = 0xEA,
        [PacketShortForm("SRQ/MppProp")]
        [Description("SRQ/MppProp")]
        SRQ_EB = 0xEB,
        [PacketShortForm("SRQ/MppProp")]
        [Description("SRQ/MppProp")]
        SRQ_EC = 0xEC,
        [PacketShortForm("SRQ/MppProp")]
        [Description("SRQ/MppProp")]
        SRQ_ED = 0xED,
        [PacketShortForm("SRQ/MppProp")]
        [Description("SRQ/MppProp")]
        SRQ_EE = 0xEE,
        [PacketShortForm("SRQ/MppProp")]
        [Description("SRQ/MppProp")]
        SRQ_EF = 0xEF
    }
    /// <summary>
    /// None is last at 6. Temperature_No_Error at 0 is the default for an unset field.
    /// </summary>
    public enum MPP_Temperature_Info
    {
        [Description("Tempearature no error")]
        Temperature_No_Error,
        [Description("Tempearature read error")]
        Temperature_Read_Error,
        [Description("TFO stabilized to 1degree")]
        TFO_Stabilized_to_1Degree,
        [Description("TFO below 80 percentage of FOs safelimit")]
        TFO_Below_80_Percentage_Of_FOs_SafeLimit,
        [Description("TFO exceeds FOs safelimit")]
        TFO_Exceeds_FOs_SafeLimit,
        [Description("Temperature at Detach")]
        TemperatureAtDetach,
        [Description("Unknown")]
        None
    }

    /// <summary>
    /// Reserved is 0, so a default-initialised mode reads as Reserved rather than NominalPower.
    /// </summary>
    public enum MSRPowerMode
    {
        [Description("Reserved")]
        Reserved,
        [Description("Nominal Power")]
        NominalPower,
        [Description("Light Load")]
        LightLoad,
        [Description("High Power")]
        HighPower
    }
}
