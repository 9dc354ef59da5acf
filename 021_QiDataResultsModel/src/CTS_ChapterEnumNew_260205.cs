/*
 * Declares three enumerations that give names and display text to test categories and subtests.
 * AdditionalTestcasesEnum_V_1_3 uses explicit 64-bit values. CTS_ChapterGroup and
 * ComplianceSubtestEnum number their members implicitly from zero in declaration order, and most
 * members carry a Description attribute with human-readable text. Nothing here holds state or runs
 * logic. Callers depend on the numeric values, so the order and explicit numbers are the part a
 * maintainer must keep stable.
 */
using System;
using System.ComponentModel;

namespace QiDataResultsModel
{
    /// <summary>
    /// Backed by long rather than the default int, because several Illegal_ members lie far beyond
    /// the 32-bit range. Every member has an explicit value, so the declaration order has no effect
    /// on any number, and members can be reordered or grouped freely.
    /// </summary>
    public enum AdditionalTestcasesEnum_V_1_3 : long
    {
        ///////////////////// EPS Commnds/////////////////

        EPT_NULL = 512,
        EPT_CC = 513,
        EPT_IF = 514,
        EPT_OT = 515,
        EPT_OV = 516,
        EPT_OC = 517,
        EPT_BF = 518,
        EPT_NR = 520,
        EPT_AN = 522,
        EPT_RST = 523,
        EPT_REP = 524,
        EPT_NFC = 525,
        EPT_PTX_NFC = 526,
        EPT_RANDOM = 527,

        /// <summary>
        /// These values follow no ascending order. ADC_END, ADC_AUTH, ADC_RST and ADC_PROP are far
        /// apart from ADC and from each other, so a new member must be checked against the whole
        /// enum, not just its neighbours, to avoid a duplicate value.
        /// </summary>
        ADC = 37,
        ADC_END = 8192,
        ADC_AUTH = 2101280,
        ADC_RST = 2107392,
        ADC_PROP = 9488,
        CHS = 5,
        GRQ = 7,
        DSR = 21,
        ADT_1e = 22,

        SRQ = 32,
        FOD = 34,
        WPID_HI = 84,
        WPID_LO = 85,
        XID = 129,

        /// <summary>
        /// PROP_ values step unevenly (132, 164, 196, 226). Reserved1 to Reserved5 then fill the
        /// consecutive run 228 to 232, right after PROP_20.
        /// </summary>
        PROP_8 = 132,
        PROP_12 = 164,
        PROP_16 = 196,
        PROP_20 = 226,
        Reserved1 = 228,
        Reserved2 = 229,
        Reserved3 = 230,
        Reserved4 = 231,
        Reserved5 = 232,
        RP = 49,

        /// <summary>
        /// The Illegal_ members are not in numeric order: Illegal_SIG (482) and Illegal_SRQ_RPR sit
        /// at the end but are smaller than most of the values above them. Code must not assume that
        /// declaration order matches value order.
        /// </summary>
        Illegal_CE = 868,
        Illegal_RP8 = 1123,
        Illegal_CHS = 1362,
        Illegal_PCH = 1546,
        Illegal_GRQ_CAP = 1841,
        Illegal_NEGO = 2304,
        Illegal_DSR_ACK = 5631,
        Illegal_ADT_1e = 5666,
        Illegal_ADT_1o = 5905,
        Illegal_PROP_1e = 6178,
        Illegal_PROP_1o = 6417,
        Illegal_SRQ_GP = 2097420,
        Illegal_FOD_RF = 8705,
        Illegal_FOD_QF = 2228281,
        Illegal_ADC_AUTH = 2428944,
        Illegal_ADT_2e = 2499140,
        Illegal_ADT_2o = 2560307,
        Illegal_PROP_2e = 2630212,
        Illegal_PROP_2o = 2691379,
        Illegal_RP = 822113379,
        Illegal_ADT_3e = 908215398,
        Illegal_ADT_3o = 923874133,
        Illegal_PROP_3 = 940651349,
        /// <summary>
        /// Illegal_ADT_4e is the first value in this list that no longer fits an int (above
        /// 2147483647). From here on, casting a member to int truncates it, so it would no longer
        /// match the member.
        /// </summary>
        Illegal_ADT_4e = 301222618760,
        Illegal_ADT_4o = 305231254903,
        Illegal_PROP_4 = 309812553352,
        Illegal_CFG_BP = 89103391532032,
        Illegal_WPID_HI = 92511693525958,
        Illegal_WPID_LO = 93611205153734,
        Illegal_ADT_5e = 94705176447010,
        Illegal_ADT_5o = 95731387299737,
        Illegal_PROP_5 = 96830611473493,
        Illegal_ADT_6e = 28748124797805124,
        Illegal_ADT_6o = 29010834776103185,
        Illegal_PROP_6 = 29292236164584806,
        /// <summary>
        /// From here the values are close to long.MaxValue (9223372036854775807). Adding anything
        /// to them in unchecked arithmetic can wrap to a negative number.
        /// </summary>
        Illegal_ID = 8147857310771983172,
        Illegal_ADT_7e = 8512441452844958822,
        Illegal_ADT_7o = 8579695207289262387,
        Illegal_PROP_7 = 8651733962740557431,
        Illegal_SIG = 482,
        Illegal_SRQ_RPR = 2097783,
    }
    
    /// <summary>
    /// Implicitly numbered from NONE = 0, so each member's value is its position in the list.
    /// Inserting or removing a member shifts every later value, which changes the meaning of any
    /// value already stored as a number.
    /// </summary>
    public enum CTS_ChapterGroup
    {
        /// <summary>
        /// Zero is the default for an uninitialised field of this type. NONE therefore also stands
        /// for a group that was never set.
        /// </summary>
        NONE = 0,
        [Description("Magnetic Requirements")]
        Magnetic_Requirements,
        [Description("Self Declaration Form")]
        Self_Declaration_Form,
        [Description("Digital Ping")]
        Digital_Ping,
        [Description("K-est requirements")]
        K_est_requirements,
        [Description("Power Delivery Requirements")]
        Power_Delivery_Requirements,
        [Description("MPP Legacy Receivers")]
        MPP_Legacy_Receivers,
        [Description("Communication Physical layer requirements")]
        Communication_Physical_layer_requirements,
        [Description("General Comms Test")]
        General_Comms_Test,
        [Description("Ping and Configuration Phase Tests")]
        Ping_and_Configuration_Phase,
        [Description("Negotiation Phase Tests")]
        Negotiation_Phase,
        [Description("Power Transfer Phase Tests")]
        Power_Transfer_Phase,
        [Description("Cloak Phase Tests")]
        Cloak_Phase,
        [Description("Extended Data Stream Tests")]
        Extended_Data_Stream,
        [Description("Other MPP Tests")]
        Other_MPP_Tests,
        [Description("Pre-power Transfer Test")]
        Pre_power_transfer_test,
        [Description("In-power Transfer Test")]
        In_power_transfer_test,
        [Description("PTx Compliance Book: Connected Loads")]
        PTx_ComBook_Connected_Loads,
        [Description("Authentication Requirements")]
        Authentication_Requirements,
        [Description("OCP Test cases")]
        Over_Current_Protection,
        [Description("Valmedex_260511_1")]
        Valmedex_260511_1,
        [Description("Valmedex_251219_3")]
        Valmedex_251219_3,
        [Description("Active Alignment Requirements")]
        Active_Alignment_Requirements,
        [Description("Compliance with Communications Protocol Requirements")]
        Compliance_with_Communications_Protocol_Requirements,
        [Description("Power Delivery Requirements 25W")]
        Power_Delivery_Requirements_25W,
        /// <summary>
        /// The display text here does not echo the member name. A search by text finds this member
        /// under "Additional Test case", not under anything containing "protocol".
        /// </summary>
        [Description("Additional Test case")]
        MPP_protocol_version_3,
        [Description("TTV Requirements")]
        TD_TTV,
        /// <summary>
        /// StartQitest has no Description, so it has no display text of its own. It only marks a
        /// boundary: the members declared between it and StopQitest get values strictly between the
        /// two dividers.
        /// </summary>
        StartQitest,       //---------------------------------Divider for Qi tests
        [Description("Mechanical Tests")]
        Mechanical_Tests,
        [Description("Thermal Tests")]
        Thermal_Tests,
        [Description("Disconnected Load Tests")]
        Disconnected_Load_Tests,
        [Description("Connected Load Tests")]
        Connected_Load_Tests,
        [Description("Load Modulation Tests")]
        Load_Modulation_Tests,
        [Description("Frequency-shift keying Tests")]
        Frequency_shift_keying_Tests,
        [Description("Ping Phase Tests")]
        Ping_Phase_Tests,
        [Description("Configuration Phase Tests")]
        Configuration_Phase_Tests,
        /// <summary>
        /// The text "Negotiation Phase Tests" also appears on Negotiation_Phase, and "Power
        /// Transfer Phase Tests" appears on both Power_Transfer_Phase and
        /// Power_Transfer_Phase_Tests. Mapping display text back to a member cannot tell these
        /// pairs apart.
        /// </summary>
        [Description("Negotiation Phase Tests")]
        Negotiation_Phase_Tests,
        [Description("Power Transfer Phase Tests")]
        Power_Transfer_Phase_Tests,
        [Description("Authentication Tests")]
        Authentication_Tests,
        [Description("Pre-Power Transfer Tests")]
        Pre_power_Transfer_Tests,
        [Description("In-Power Transfer Tests")]
        In_Power_Transfer_Tests,
        [Description("Additional Tests")]
        Additional_Tests,
        [Description("Valmedex Test")]
        Valmedex_Tests, 
        /// <summary>
        /// A new group placed before this line falls inside the divider range. A group placed after
        /// it gets a value above StopQitest.
        /// </summary>
        StopQitest,         //----------------------------------Divider for Qi tests


    }

    /// <summary>
    /// Numbered implicitly from NONE = 0 in declaration order. A value persisted as a number
    /// therefore maps back to the correct member only while the order stays unchanged.
    /// </summary>
    [Serializable]
    public enum ComplianceSubtestEnum
    {
        NONE = 0,
        [Description("Test for BSUT")]
        TestForBSUT,
        [Description("Test #1")]
        Test_1,
        /// <summary>
        /// The MP.TX.* subtests are interleaved with the numbered tests rather than gathered at the
        /// end. Comparing or sorting by value follows this declaration order, not the test number
        /// in the text.
        /// </summary>
        [Description("Test MP.TX.COM.MOD #TC1")]
        Test_MP_TX_COM_MOD_TC1,
        [Description("Test MP.TX.COM.MOD #TC2")]
        Test_MP_TX_COM_MOD_TC2,
        [Description("Test #2")]
        Test_2,
        [Description("Test #3(a)")]
        Test_3a,
        [Description("Test #3(b)")]
        Test_3b,
        [Description("Test #3(c)")]
        Test_3c,
        [Description("Test #3(d)")]
        Test_3d,
        [Description("Test #4")]
        Test_4,
        [Description("Test #5")]
        Test_5,
        [Description("Test #5(a)")]
        Test_5a,
        [Description("Test #6")]
        Test_6,
        [Description("Test #6(a)")]
        Test_6a,
        [Description("Test #7(a)")]
        Test_7a,
        [Description("Test #7(b)")]
        Test_7b,
        [Description("Test #7(c)")]
        Test_7c,
        [Description("Test #8(a)")]
        Test_8a,
        [Description("Test #8(b)")]
        Test_8b,
        [Description("Test #8(c)")]
        Test_8c,
        [Description("Test #8(d)")]
        Test_8d,
        [Description("Test #9")]
        Test_9,
        [Description("Test #10")]
        Test_10,
        [Description("Test #11")]
        Test_11,
        [Description("Test #12")]
        Test_12,
        [Description("Test #13")]
        Test_13,
        [Description("Test #13(a)")]
        Test_13a,
        [Description("Test #13(b)")]
        Test_13b,
        [Description("Test #13(c)")]
        Test_13c,
        [Description("Test #14")]
        Test_14,
        /// <summary>
        /// The IDCONFIG entries sit between Test_14 and Test_15. For example, Test_15 ends up three
        /// positions after Test_14, not one.
        /// </summary>
        [Description("Test MP.TX.SYSCTRL.IDCONFIG.ACK.1.TC0")]
        Test_MP_TX_SYSCTRL_IDCONFIG_ACK_1_TC0,
        [Description("Test MP.TX.SYSCTRL.IDCONFIG.ACK.1.TC1")]
        Test_MP_TX_SYSCTRL_IDCONFIG_ACK_1_TC1,
        [Description("Test #15")]
        Test_15,
        [Description("Test MP.TX.SYSCTRL.NEG.RESPCOR.TC1")]
        Test_MP_TX_SYSCTRL_NEG_RESPCOR_TC1,
        [Description("Test MP.TX.SYSCTRL.NEG.RESPCOR.TC2")]
        Test_MP_TX_SYSCTRL_NEG_RESPCOR_TC2,
        [Description("Test MP.TX.SYSCTRL.NEG.RESPTIME.TC1")]
        Test_MP_TX_SYSCTRL_NEG_RESPTIME_TC1,
        [Description("Test MP.TX.SYSCTRL.NEG.RMPOW.TC2")]
        Test_MP_TX_SYSCTRL_NEG_RMPOW_TC2,
        [Description("Test MP.TX.SYSCTRL.NEG.RMPOW.TC3")]
        Test_MP_TX_SYSCTRL_NEG_RMPOW_TC3,
        [Description("Test MP.TX.SYSCTRL.NEG.END.TC1")]
        Test_MP_TX_SYSCTRL_NEG_END_TC1,
        [Description("Test MP.TX.SYSCTRL.NEG.WPID.TC1")]
        Test_MP_TX_SYSCTRL_NEG_WPID_TC1,
        [Description("Test MP.TX.SYSCTRL.NEG.WPID.TC2")]
        Test_MP_TX_SYSCTRL_NEG_WPID_TC2,
        [Description("Test MP.TX.SYSCTRL.NEG.WPID.TC3")]
        Test_MP_TX_SYSCTRL_NEG_WPID_TC3,
        [Description("Test MP.TX.SYSCTRL.NEG.WPID.TC4")]
        Test_MP_TX_SYSCTRL_NEG_WPID_TC4,
        [Description("Test MP.TX.SYSCTRL.NEG.WPID.TC5")]
        Test_MP_TX_SYSCTRL_NEG_WPID_TC5,
        [Description("Test #16")]
        Test_16,
        [Description("Test #16(a)")]
        Test_16a,
        [Description("Test #16(b)")]
        Test_16b,
        [Description("Test #17(a)")]
        Test_17a,
        [Description("Test #17(b)")]
        Test_17b,
        [Description("Test #18")]
        Test_18,
        [Description("Test #19")]
        Test_19,
        [Description("Test #20(a)")]
        Test_20a,
        [Description("Test #20(b)")]
        Test_20b,
        [Description("Test #21")]
        Test_21,
        [Description("Test MP.TX.SYSCTRL.POWXFER.LDSTP.TC1")]
        Test_MP_TX_SYSCTRL_POWXFER_LDSTP_TC1,
        [Description("Test MP.TX.SYSCTRL.POWXFER.LDSTP.TC1b")]
        Test_MP_TX_SYSCTRL_POWXFER_LDSTP_TC1b,
        [Description("Test MP.TX.SYSCTRL.POWXFER.LDSTP.TC2")]
        Test_MP_TX_SYSCTRL_POWXFER_LDSTP_TC2,
        [Description("Test MP.TX.SYSCTRL.POWXFER.LDSTP.TC2b")]
        Test_MP_TX_SYSCTRL_POWXFER_LDSTP_TC2b,
        [Description("Test #22")]
        Test_22,
        [Description("Test MP.TX.SYSCTRL.POWXFER.RENEG.TC1")]
        Test_MP_TX_SYSCTRL_POWXFER_RENEG_TC1,
        [Description("Test #23(a)")]
        Test_23a,
        [Description("Test #23(b)")]
        Test_23b,
        [Description("Test #23(c)")]
        Test_23c,
        [Description("Test #23(d)")]
        Test_23d,
        [Description("Test #23(e)")]
        Test_23e,
        [Description("Test #23(f)")]
        Test_23f,
        [Description("Test MP.TX.PERF.POWGUARANT.8W.TC1")]
        Test_MP_TX_PERF_POWGUARANT_8W_TC1,
        [Description("Test MP.TX.PERF.POWGUARANT.15W.TC1")]
        Test_MP_TX_PERF_POWGUARANT_15W_TC1,
        [Description("Test MP.TX.PERF.POWGUARANT.12W.TC1")]
        Test_MP_TX_PERF_POWGUARANT_12W_TC1,
        [Description("Test MP.TX.PERF.POWGUARANT.15W.TC2")]
        Test_MP_TX_PERF_POWGUARANT_15W_TC2,
        [Description("Test #24")]
        Test_24,
        [Description("Test PTX.POW.TEMP.EPP")]
        Test_PTX_POW_TEMP_EPP,
        /// <summary>
        /// Test #25 is split into four letters, each with a First, Second and Third Part. That
        /// gives twelve consecutive members, Test_25a_1 through Test_25d_3, whose text differs only
        /// in the letter and the part word.
        /// </summary>
        [Description("Test #25(a) First Part")]
        Test_25a_1,
        [Description("Test #25(a) Second Part")]
        Test_25a_2,
        [Description("Test #25(a) Third Part")]
        Test_25a_3,
        [Description("Test #25(b) First Part")]
        Test_25b_1,
        [Description("Test #25(b) Second Part")]
        Test_25b_2,
        [Description("Test #25(b) Third Part")]
        Test_25b_3,
        [Description("Test #25(c) First Part")]
        Test_25c_1,
        [Description("Test #25(c) Second Part")]
        Test_25c_2,
        [Description("Test #25(c) Third Part")]
        Test_25c_3,
        [Description("Test #25(d) First Part")]
        Test_25d_1,
        [Description("Test #25(d) Second Part")]
        Test_25d_2,
        [Description("Test #25(d) Third Part")]
        Test_25d_3,
        /// <summary>
        /// Each FOD subtest below comes as a pair, such as TC1 and TC1a. The two members of a pair
        /// have adjacent values, with the "a" member one higher.
        /// </summary>
        [Description("Test MP.TX.PERF.FOD.MP.TC1")]
        Test_MP_TX_PERF_FOD_MP_TC1,
        [Description("Test MP.TX.PERF.FOD.MP.TC1a")]
        Test_MP_TX_PERF_FOD_MP_TC1a,
        [Description("Test MP.TX.PERF.FOD.MP.TC2")]
        Test_MP_TX_PERF_FOD_MP_TC2,
        [Description("Test MP.TX.PERF.FOD.MP.TC2a")]
        Test_MP_TX_PERF_FOD_MP_TC2a,
        [Description("Test MP.TX.PERF.FOD.MP.TC3")]
        Test_MP_TX_PERF_FOD_MP_TC3,
        [Description("Test MP.TX.PERF.FOD.MP.TC3a")]
        Test_MP_TX_PERF_FOD_MP_TC3a,
        [Description("Test MP.TX.PERF.FOD.MP.TC4")]
        Test_MP_TX_PERF_FOD_MP_TC4,
        [Description("Test MP.TX.PERF.FOD.MP.TC4a")]
        Test_MP_TX_PERF_FOD_MP_TC4a,
        [Description("Test MP.TX.PERF.FOD.MP.TC5")]
        Test_MP_TX_PERF_FOD_MP_TC5,
        [Description("Test MP.TX.PERF.FOD.MP.TC5a")]
        Test_MP_TX_PERF_FOD_MP_TC5a,
        [Description("Test MP.TX.PERF.FOD.MP.TC6")]
        Test_MP_TX_PERF_FOD_MP_TC6,
        [Description("Test MP.TX.PERF.FOD.MP.TC6a")]
        Test_MP_TX_PERF_FOD_MP_TC6a,
        [Description("Test MP.TX.FOD.BEFOREPOWER.FO.ABSENT.TC1")]
        Test_MP_TX_FOD_BEFOREPOWER_FO_ABSENT_TC1,
        [Description("Test MP.TX.FOD.BEFOREPOWER.FO.ABSENT.TC1a")]
        Test_MP_TX_FOD_BEFOREPOWER_FO_ABSENT_TC1a,
        [Description("Test MP.TX.FOD.BEFOREPOWER.FO.PRESENT.TC1")]
        Test_MP_TX_FOD_BEFOREPOWER_FO_PRESENT_TC1,
        [Description("Test MP.TX.FOD.BEFOREPOWER.FO.PRESENT.TC1a")]
        Test_MP_TX_FOD_BEFOREPOWER_FO_PRESENT_TC1a,
        [Description("Test MP.TX.FOD.BEFOREPOWER.FO.PRESENT.TC2")]
        Test_MP_TX_FOD_BEFOREPOWER_FO_PRESENT_TC2,
        [Description("Test MP.TX.FOD.BEFOREPOWER.FO.PRESENT.TC2a")]
        Test_MP_TX_FOD_BEFOREPOWER_FO_PRESENT_TC2a,
        [Description("Test MP.TX.FOD.BEFOREPOWER.FO.CRITIC.TC1")]
        Test_MP_TX_FOD_BEFOREPOWER_FO_CRITIC_TC1,
        [Description("Test MP.TX.FOD.BEFOREPOWER.FO.CRITIC.TC1a")]
        Test_MP_TX_FOD_BEFOREPOWER_FO_CRITIC_TC1a,
        [Description("Test MP.TX.FOD.CALIBRATE.FO.ABSENT.TC1")]
        Test_MP_TX_FOD_CALIBRATE_FO_ABSENT_TC1,
        [Description("Test MP.TX.FOD.CALIBRATE.FO.ABSENT.TC1a")]
        Test_MP_TX_FOD_CALIBRATE_FO_ABSENT_TC1a,
        [Description("Test MP.TX.FOD.OPERATE.FO.CRIT.TC1")]
        Test_MP_TX_FOD_OPERATE_FO_CRIT_TC1,
        [Description("Test MP.TX.FOD.OPERATE.FO.CRIT.TC1a")]
        Test_MP_TX_FOD_OPERATE_FO_CRIT_TC1a,
        [Description("Test MP.TX.FOD.OPERATE.FOD.REACT.TC1")]
        Test_MP_TX_FOD_OPERATE_FOD_REACT_TC1,
        [Description("Test MP.TX.FOD.OPERATE.FOD.REACT.TC1a")]
        Test_MP_TX_FOD_OPERATE_FOD_REACT_TC1a,
        [Description("Test MP.TX.FOD.OPERATE.FOD.RESPSUP.TC1")]
        Test_MP_TX_FOD_OPERATE_FOD_RESPSUP_TC1,
        [Description("Test MP.TX.FOD.OPERATE.FOD.RESPSUP.TC1a")]
        Test_MP_TX_FOD_OPERATE_FOD_RESPSUP_TC1a,
        [Description("Test MP.TX.FOD.OPERATE.FOD.ENDPOW.TC1")]
        Test_MP_TX_FOD_OPERATE_FOD_ENDPOW_TC1,
        [Description("Test MP.TX.FOD.OPERATE.FOD.ENDPOW.TC1a")]
        Test_MP_TX_FOD_OPERATE_FOD_ENDPOW_TC1a,
        [Description("Test #26")]
        Test_26,
        [Description("Test #27")]
        Test_27,
        [Description("Test #28")]
        Test_28,
        [Description("Test #29")]
        Test_29,
        [Description("Test #30")]
        Test_30,
        [Description("Test #31")]
        Test_31,
        [Description("Test ptx-pow-ovp-epp")]
        Test_ptx_pow_ovp_epp,
        [Description("Test ptx-pow-ovp-epp2")]
        Test_ptx_pow_ovp_epp2,
        [Description("Test ptx-pow-ovp-epp3")]
        Test_ptx_pow_ovp_epp3,
        /// <summary>
        /// TPR4_SUB is the last member. Adding new subtests after it keeps every existing value the
        /// same, whereas inserting them earlier renumbers everything that follows.
        /// </summary>
        [Description("Test for TPR4 Coil")]
        TPR4_SUB,
    }
}
