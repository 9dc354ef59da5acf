/*
 * Names the subtests a compliance run can select, one per value of an int-based enum. The first
 * 125 members, NONE through TPR4_SUB, take the implicit values 0 to 124 from their position. Apart
 * from NONE, each of them carries a Description with the readable subtest text, such as "Test
 * #3(a)" for Test_3a. After TPR4_SUB, every member has an explicit number starting at 125, and
 * many of those names are aliases that take another member's value, so one number can stand for
 * several names. Code that stores or compares these subtests works on the number, not on the name.
 */
using System;
using System.ComponentModel;

namespace AppFrameWork
{
    /// <summary>
    /// Marks the enum for runtime serialization. Wherever a subtest is stored as its number, the
    /// meaning of saved data depends on each member keeping its value. Moving or inserting a member
    /// above TPR4_SUB renumbers every implicit member after it, while the explicitly numbered tail
    /// keeps its values.
    /// </summary>
    [Serializable]
    public enum ComplianceSubtestEnum
    {
        /// <summary>
        /// NONE is 0, which is also what an unassigned field or default(ComplianceSubtestEnum)
        /// holds. It is a different number from tail members such as NA (127), Default (129),
        /// Undefined (131) and NoSubtest (303), so a comparison against NONE matches none of them.
        /// </summary>
        NONE,

        /// <summary>
        /// TestForBSUT is 1. The Description holds the readable form of the name, because
        /// identifiers cannot contain spaces, '#' or parentheses. Reading it takes reflection on
        /// the member's field, for example typeof(ComplianceSubtestEnum).GetField(name) followed by
        /// GetCustomAttribute&lt;DescriptionAttribute&gt;(). That call returns null for NONE and
        /// for every tail member, since none of them has the attribute.
        /// </summary>
        [Description("Test for BSUT")]
        TestForBSUT,

        /// <summary>
        /// Test_1 is 2, and the two MP.TX.COM.MOD cases after it are 3 and 4. Numbered tests and
        /// dotted test codes share one sequence in declaration order, so Test_2 lands on 5 rather
        /// than 3, and a member's value says nothing about its test number.
        /// </summary>
        [Description("Test #1")]
        Test_1,

        [Description("Test MP.TX.COM.MOD #TC1")]
        Test_MP_TX_COM_MOD_TC1,

        [Description("Test MP.TX.COM.MOD #TC2")]
        Test_MP_TX_COM_MOD_TC2,

        [Description("Test #2")]
        Test_2,

        /// <summary>
        /// Lettered variants are separate members: Test_3a to Test_3d take 6 to 9. The identifier
        /// appends the letter, while the Description puts it in parentheses. Enum.Parse accepts a
        /// name such as "Test_3a" or a number, but the Description text "Test #3(a)" is neither, so
        /// parsing it throws ArgumentException.
        /// </summary>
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

        /// <summary>
        /// Test 7 exists only as its lettered parts 7a to 7c, with values 15 to 17. Test 8 likewise
        /// exists as 8a to 8d, with values 18 to 21, so Test_9 follows at 22.
        /// </summary>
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
        /// Dotted test codes become identifiers by replacing each '.' with '_', and the Description
        /// keeps the dotted form. These two cases take 31 and 32, and Test_15 follows at 33.
        /// </summary>
        [Description("Test MP.TX.SYSCTRL.IDCONFIG.ACK.1.TC0")]
        Test_MP_TX_SYSCTRL_IDCONFIG_ACK_1_TC0,

        [Description("Test MP.TX.SYSCTRL.IDCONFIG.ACK.1.TC1")]
        Test_MP_TX_SYSCTRL_IDCONFIG_ACK_1_TC1,

        [Description("Test #15")]
        Test_15,

        /// <summary>
        /// The eleven MP.TX.SYSCTRL.NEG cases that follow take 34 to 44 in a row. They run from
        /// RESPCOR TC1 at 34 to WPID TC5 at 44.
        /// </summary>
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

        /// <summary>
        /// Test_16 is 45, and its 'a' and 'b' variants follow at 46 and 47. The run continues with
        /// Test_17a at 48, Test_18 at 50, Test_20b at 53 and Test_21 at 54.
        /// </summary>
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

        /// <summary>
        /// TC1, TC1b, TC2 and TC2b take 55 to 58. A 'b' suffix, like the 'a' suffix elsewhere, is
        /// its own member with its own value, placed straight after its base case.
        /// </summary>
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

        /// <summary>
        /// The RENEG case is 60, so it sits between Test_22 at 59 and Test_23a at 61. Test_23a to
        /// Test_23f then take 61 to 66.
        /// </summary>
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

        /// <summary>
        /// These values follow declaration order, not wattage: 8W TC1 is 67, 15W TC1 is 68, 12W TC1
        /// is 69 and 15W TC2 is 70. Sorting these members by value therefore does not sort them by
        /// power.
        /// </summary>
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

        /// <summary>
        /// PTX.POW.TEMP.EPP is 72, directly after Test_24 at 71. The Description keeps the dotted
        /// code.
        /// </summary>
        [Description("Test PTX.POW.TEMP.EPP")]
        Test_PTX_POW_TEMP_EPP,

        /// <summary>
        /// Each of 25(a) to 25(d) is split into three parts, each with its own member, taking 73 to
        /// 84 in the order a1, a2, a3, b1 and so on. The part number in the identifier matches
        /// "First", "Second" or "Third Part" in the Description. For example, Test_25c_2 is 73 +
        /// 2*3 + 1 = 80.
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
        /// Six cases, each followed by its 'a' variant, take 85 to 96: TCn is 83 + 2n and TCna is
        /// 84 + 2n, so TC4 is 91 and TC4a is 92. The tail member MP_TX_PERF_FOD_MP_TC4, which has
        /// no "Test_" prefix, is a different member with the value 599.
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

        /// <summary>
        /// The BEFOREPOWER cases run from 97 to 104 in pairs of base and 'a' variant: ABSENT TC1 is
        /// 97 and 98, PRESENT TC1 is 99 and 100, PRESENT TC2 is 101 and 102, and CRITIC TC1 is 103
        /// and 104.
        /// </summary>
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

        /// <summary>
        /// The CALIBRATE pair is 105 and 106. The OPERATE cases that follow continue the same
        /// base-then-'a' pattern.
        /// </summary>
        [Description("Test MP.TX.FOD.CALIBRATE.FO.ABSENT.TC1")]
        Test_MP_TX_FOD_CALIBRATE_FO_ABSENT_TC1,

        [Description("Test MP.TX.FOD.CALIBRATE.FO.ABSENT.TC1a")]
        Test_MP_TX_FOD_CALIBRATE_FO_ABSENT_TC1a,

        /// <summary>
        /// The OPERATE cases take 107 to 114: FO.CRIT is 107 and 108, FOD.REACT is 109 and 110,
        /// FOD.RESPSUP is 111 and 112, and FOD.ENDPOW is 113 and 114.
        /// </summary>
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

        /// <summary>
        /// Test_26 to Test_31 take 115 to 120 in order. Each has a plain "Test #N" Description and
        /// no lettered variants.
        /// </summary>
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

        /// <summary>
        /// These three take 121 to 123. Their Descriptions keep the lowercase hyphenated form,
        /// while the identifiers replace '-' with '_', because a hyphen cannot appear in a C# name.
        /// </summary>
        [Description("Test ptx-pow-ovp-epp")]
        Test_ptx_pow_ovp_epp,

        [Description("Test ptx-pow-ovp-epp2")]
        Test_ptx_pow_ovp_epp2,

        [Description("Test ptx-pow-ovp-epp3")]
        Test_ptx_pow_ovp_epp3,

        /// <summary>
        /// TPR4_SUB is 124, the last implicit value and the last member with a Description. The
        /// tail starts at K_Estimation = 125, and because C# accepts duplicate values, inserting
        /// one member above would make TPR4_SUB equal to K_Estimation without any error. A tail
        /// name set to another member, like Not_Applicable = NA, shares its value of 127, and
        /// ToString on that value returns one of the names with no defined choice. Names differing
        /// only in case or underscores stay distinct: SubTest_1 is 149 and Subtest_1 is 159, and
        /// Enum.Parse without ignoreCase keeps them apart.
        /// </summary>
        [Description("Test for TPR4 Coil")]
        TPR4_SUB
        , K_Estimation = 125
        , Alpha = 126
        , NA = 127
        , Not_Applicable = NA
        , N_A = NA
        , NotApplicable = NA
        , NOT_APPLICABLE = NA
        , ComplianceSubtest_NotApplicable = NA
        , _NA_ = NA
        , _NotApplicable = NA
        , _NA = NA
        , DP2 = 128
        , Default = 129
        , DEFAULT = Default
        , DefaultSubtestEnum = Default
        , DefaultComplianceSubtest = Default
        , DefaultSubtest = Default
        , _Default = Default
        , _default = Default
        , Default_Subtest = Default
        , SUBMPP = 130
        , Undefined = 131
        , Subtest_Unknown = Undefined
        , Unknown = Undefined
        , Undefined_Subtest = Undefined
        , UNKNOWN = Undefined
        , UNDEFINED = Undefined
        , undefined = Undefined
        , MPP_ALL_TEST = 132
        , MatePerformanceProtocolScaningSpeed = 133
        , GuaranteedLoadPowerPC = 134
        , DigitalPing = 135
        , _DIGITAL_PING = DigitalPing
        , HQL = 136
        , MPP_Cloak_Exit_Illegal_Packet = 137
        , TestCloak = 138
        , Compliance = 139
        , COMPLIANCE = Compliance
        , compliance = Compliance
        , _Compliance = Compliance
        , TestSubTest1 = 140
        , TD_1_12_6_MPP_4_Detect_Ping = 141
        , QPP = 142
        , PTX_EstablishCommunication = 143
        , Mppsubtestcase = 144
        , ValiDate_Rxsignal = 145
        , Finish = 146
        , MPP1 = 147
        , PRTX_MPP_BASELINE_LOAD = 148
        , SubTest_1 = 149
        , subTest1 = SubTest_1
        , SubTest1 = SubTest_1
        , Subtest0 = 150
        , _0 = Subtest0
        , Subtest_0 = Subtest0
        , SUBTEST_0 = Subtest0
        , A60 = 151
        , MPP_ReportedGeneral_CommunicationProtocol = 152
        , CommandComplete = 153
        , baseline = 154
        , PTx_MPP_FODResponse_ValidDevicewith175mW = 155
        , NoSelection = 156
        , Max_Expected_Limit = 157
        , Subtest_4_1_1 = 158
        , Subtest1 = 159
        , Subtest_1 = Subtest1
        , subtest1 = Subtest1
        , _1 = Subtest1
        , ComplianceSubtestEnum_1 = Subtest1
        , SUBTEST1 = Subtest1
        , SUBTEST_1 = Subtest1
        , TD_1_11_10_1_Subtc_1 = 160
        , Pos = 161
        , ElectricalValidation = 162
        , LowPower = 163
        , TD_1_11_13_1_Subtc_1 = 164
        , TABLE_1_11_15 = 165
        , IDEnm_SubTest_VALIDATE = 166
        , TestStep = 167
        , A = 168
        , SUBTEST_A = A
        , SUBTEST_A_Subtest = A
        , a = A
        , All = 169
        , ALL = All
        , all = All
        , TestCase1 = 170
        , TD_1_8_2 = 171
        , MP_PTX_POW_Vrect_Control = 172
        , KbAc_BPP = 173
        , eWireless_PowerDelivery_Requirments_4 = 174
        , Vrect_regulation_algorithm = 175
        , Executionphase = 176
        , basic_ping = 177
        , Request = 178
        , COMPLETE = 179
        , TEST_RESULTS = 180
        , Mandatory = 181
        , Nil = 182
        , tp360KHzNFValidQ = 183
        , C = 184
        , Subtest_c = C
        , Subtest_C = C
        , QA = 185
        , MPP_PLA = 186
        , OPPPingPhase = 187
        , TD_1_12_2_7_Verify_that_a_BSUT_STOPS_power_transfer_within_the_temperature_limits_Temp_dec_phase = 188
        , Actual = 189
        , QI = 190
        , COMPLAINCE = 191
        , Complaince = COMPLAINCE
        , MPP = 192
        , A1 = 193
        , TD_1_11_7_1_SUBTEST1 = 194
        , Nosubtest = 195
        , NOSUBTEST = Nosubtest
        , MPP_MIN_PTX = 196
        , Base = 197
        , COMPLIANCE_BASE = Base
        , Automated = 198
        , Main = 199
        , MainSubtest = Main
        , Generic = 200
        , GENERIC = Generic
        , A9 = 201
        , PTx_CPX_MISC_MPP_TEST_007 = 202
        , RX_COMP_MP = 203
        , BaseProfile = 204
        , ST_None = 205
        , TestD5_Set4_Test_23e_Load5Ohms = 206
        , subtest3_7_8_9_ForFC = 207
        , TD_5_2_2_MP_TX_COM_MOD_TC1_1_2_3 = 208
        , Configure_BSUT_to_draw_2_5W_Power = 209
        , TestCase = 210
        , Verify_transmit_timing_for_AC_Signal = 211
        , QINone = 212
        , QI_SUBTEST_NONE = QINone
        , Requirement_Subtest = 213
        , REQUIREMENT = Requirement_Subtest
        , Control_Error_MP_TX_SYSCTRL_END = 214
        , TD_5_3_5_2_Test17 = 215
        , SUBTEST_1_selected_PRU_Static_Cal = 216
        , COMMON_ENTER_POWERTRANSFER = 217
        , FullComplianceTest_0 = 218
        , Normal = 219
        , normal = Normal
        , Any = 220
        , TestcaseExecution = 221
        , EPP_TPR7_Table28 = 222
        , COMMUNICATIONS_1 = 223
        , Assert_Yes_1 = 224
        , Subtest5_4_2 = 225
        , _28 = 226
        , FODTest = 227
        , TD_5_4_3_3_1 = 228
        , General = 229
        , anyTestPhase = 230
        , POL = 231
        , NotRequired = 232
        , QiCompSubTest_UNDEFINED = 233
        , Single = 234
        , NegotiatedPhase = 235
        , _TCID_10_1_14 = 236
        , completecompliance = 237
        , QI_v1_3_2 = 238
        , DEFAULTTYPE = 239
        , TX = 240
        , FOD_data_packets__Return_and_Q__and_R_ = 241
        , get_no_rsp = 242
        , Empty = 243
        , InteOpTow = 244
        , TD_10_2_2_Test_25b2 = 245
        , EPP_CapabilitiesReceived = 246
        , FOD_DAMAGED = 247
        , Test_10_3_2_Sequence = 248
        , FOD_VALIDATION = 249
        , TPR = 250
        , MP_TX_PREF_FOD_MP_TEST1_QUALITY_PAN_DETECT = 251
        , TD_MP_EADISC_2 = 252
        , pingphase = 253
        , TD_10_2_3_MP_TX_PREF_FOD_MP_TC3 = 254
        , TEST_DATA = 255
        , FOD_Check = 256
        , QAFTrialP1 = 257
        , FOD = 258
        , CalibrateEnd = 259
        , ALLSubtests = 260
        , MP_TX_PREF_FOD_MP_TC5a = 261
        , Tx_SysOpParamPh2_5 = 262
        , QISubTest = 263
        , Rx_Spoof = 264
        , Compliance_5_2_1 = 265
        , Compliance_5_3_1 = 266
        , Transfer_In_Progress = 267
        , Transfer_Complete = 268
        , Fault = 269
        , Multiple_Devices = 270
        , TD_5_3_7 = 271
        , QiMeasurement = 272
        , GlobalComplianceResult = 273
        , STPR_5s = 274
        , Subtest_D = 275
        , MP1_BASED = 276
        , MRA1 = 277
        , CheckCompliance = 278
        , COMMONGROUP = 279
        , TD_7_1_1_Load_modulationnew1 = 280
        , Default_TestCase = 281
        , TD_NA = 282
        , Full_Power_Transfer = 283
        , Illegal = 284
        , int_16 = 285
        , CheckAllMsgs = 286
        , Target1 = 287
        , EXEC = 288
        , PRIMARY_COIL = 289
        , Subtest_Selection_For_Compliance = 290
        , _a_TX_Coil = 291
        , FullPower = 292
        , FULL_POWER = FullPower
        , unset = 293
        , NoSecondaryCoil = 294
        , ALL_SubText = 295
        , noAssertionSent = 296
        , _Passed = 297
        , Pass = _Passed
        , Subtest_Pass = _Passed
        , TD_8_2_2 = 298
        , PRx_am = 299
        , PTx_CPx_Comp_Main = 300
        , PHASE_2 = 301
        , _1_3_Mandatory_Tests = 302
        , NoSubtest = 303
        , no_subtest = NoSubtest
        , noSubtest = NoSubtest
        , TD_8_2_6 = 304
        , TEST_ILLEGAL_PACKETS_PTX_CPX_LIM = 305
        , PointofInitialInteraction = 306
        , ValidateConfigurations = 307
        , Informative = 308
        , CFG_Ph_002 = 309
        , TD_8_2_4 = 310
        , PWRCYCLE = 311
        , eAllPackets = 312
        , FrequencyEmissionSubtest = 313
        , FirstPassSuccessfulCommunications = 314
        , CPX = 315
        , QI_tester_Protocol_Verification = 316
        , PTX_CPX_GENERAL = 317
        , WSP = 318
        , Default1 = 319
        , Unsupported_Version = 320
        , RECOMMENDED = 321
        , Other = 322
        , other = Other
        , VerifyDetachMandatoryResponse = 323
        , ComplianceAnalysis = 324
        , CheckCode_S06_01 = 325
        , StandAloneHPMode = 326
        , Load_wlcCmndR_10_3_15 = 327
        , sScanTool_CPX_ExisitingVehicleBlockVIN = 328
        , TD_9_3_2 = 329
        , notdefinedvalue = 330
        , TD_8_3_9 = 331
        , TPS = 332
        , Invalid = 333
        , s00_CR01_None = 334
        , PTx = 335
        , ITP_POV = 336
        , FSK_Power_Transfer_Phase = 337
        , FSK_ADTPacket = 338
        , FSK_ADTResponseTiming = 339
        , FSK_ADTResponse = 340
        , ComplianceTesting = 341
        , ISTEN_FULLSET = 342
        , Positive = 343
        , STE_1 = 344
        , TRUE = 345
        , kSubtestA = 346
        , A11 = 347
        , PowerTransfer = 348
        , POWER_TRANSFER_PHASE = PowerTransfer
        , Power_Transfer_Phase = PowerTransfer
        , Power_Transfer = PowerTransfer
        , Power_transfer_phase = PowerTransfer
        , Test_Prerequisites = 349
        , Custom = 350
        , SubTest_Unknown = 351
        , subTest_Undefined = SubTest_Unknown
        , DataRcvWindw = 352
        , COMD1 = 353
        , Seq19_CommunicationEstablished = 354
        , S11 = 355
        , S_11 = S11
        , NoneSelected = 356
        , Qi_V1_3_Extensions = 357
        , QI_Subtest_1 = 358
        , DIDIDIDI = 359
        , Complaince_AndroidTV_TRUE = 360
        , Secondary = 361
        , BaseSub = 362
        , PARENT = 363
        , Power_Control_Upper_Threshold = 364
        , Page = 365
        , UnSpecified = 366
        , PTx_DET_SS = 367
        , QI_1_2_1 = 368
        , QI_1_2_2 = 369
        , QI_1_2_3 = 370
        , NotAvailable = 371
        , Not_Available = NotAvailable
        , DefaultState = 372
        , CompSubTest_NotApplicable = 373
        , Active_Subtest = 374
        , PTX_WPT_0x08_4_1_Pkt = 375
        , Step1_Send_Proprietry_Pac = 376
        , Step2_Verify_Control_Error_Pacs = 377
        , Step3_Verify_Timing_of_Prop_0x54 = 378
        , MAX_ENUM = 379
        , ComplianceSubtest_1_3 = 380
        , _1_3_COMPLIANCE = ComplianceSubtest_1_3
        , ST_1 = 381
        , Yet_to_Decide = 382
        , NOT_DEFINED = 383
        , eNotDefined = NOT_DEFINED
        , Subtest_NotDefined = NOT_DEFINED
        , ExtraCoilCurrent_R17 = 384
        , NFC_EXT_OBJ_PROT = 385
        , NFC_EPT_PTx_NFC_RESERVED_CODE = 386
        , TEST_PTX_CPX_POW_S11_OPT_002 = 787
        , BBTest = 388
        , _5kc = 389
        , NiFsk = 390
        , TD_7_2_1_MP = 391
        , NoSubTest = 392
        , No_SubTest = NoSubTest
        , _9_2_2_MP_TX_COM_MOD_TC1e_Freq_Mod = 393
        , Fsk = 394
        , Rpr = 395
        , TD_7_2_5_qi_freq_debug_seq1_diff_ofavgcyclelen = 396
        , TD_7_2_5_qi_freq_debug_seq2_stddev_f_op = 397
        , TD_7_2_5_qi_freq_debug_seq2_stddev_f_mod = 398
        , TD_7_2_5_qi_freq_debug_seq_fsk_val = 399
        , TD_7255_FrequencyModulation = 400
        , MessageStartTime = 401
        , NoType = 402
        , S08 = 403
        , NoCompCase_NIC = 404
        , NotUsed = 405
        , WPCRESERVED = 406
        , CoilType1000Subtest = 407
        , Main_TestResult = 408
        , NOTAPPLICABLE = 409
        , CheckEdition = 410
        , SubTest_TIM = 411
        , TD_8_4_47_TEST_PTX_CPX_RNG_S07_QUASALIA_003 = 412
        , NonStated = 413
        , ID_First_Packet_Validation = 414
        , MessageValidation = 415
        , Message_Validation = MessageValidation
        , Compliance_TC = 416
        , HPP = 417
        , PRIMARY = 418
        , Subject_A = 419
        , A11_1600G2 = 420
        , ID_1a1_TPR = 421
        , ID_2a_TPR = 422
        , ID_5a1_TPR = 423
        , ID_5a2_TPR = 424
        , ID_5a3_TPR = 425
        , ID_5a4_TPR = 426
        , ID_5b1_TPR = 427
        , ID_6a1_TPR = 428
        , ID_6a2_TPR = 429
        , ID_6b1_TPR = 430
        , ID_6b2_TPR = 431
        , ID_6b3_TPR = 432
        , ID_6b4_TPR = 433
        , ID_6b5_TPR = 434
        , ID_6c1_TPR = 435
        , ID_6c2_TPR = 436
        , ID_6c3_TPR = 437
        , ID_6c4_TPR = 438
        , ID_6d1_TPR = 439
        , ID_7a1_TPR = 440
        , ID_8a1_TPR = 441
        , ID_8a2_TPR = 442
        , ID_8a3_TPR = 443
        , ID_8a4_TPR = 444
        , ID_8a5_TPR = 445
        , ID_8b1_TPR = 446
        , ID_8b2_TPR = 447
        , ID_9a1_TPR = 448
        , ID_15a1_TPR = 449
        , ID_15a2_TPR = 450
        , ID_15a3_TPR = 451
        , ID_15b1_TPR = 452
        , ID_15b2_TPR = 453
        , ID_15b3_TPR = 454
        , ID_16a1_TPR = 455
        , ID_18a1_TPR = 456
        , ID_18a2_TPR = 457
        , ID_18a3_TPR = 458
        , ID_19a1_TPR = 459
        , ID_21a1_TPR = 460
        , ID_21a2_TPR = 461
        , ID_21a3_TPR = 462
        , ID_21a4_TPR = 463
        , ID_21a5_TPR = 464
        , ID_21a5_TPR_LoadTest = 465
        , ID_22a1_TPR = 466
        , ID_25a1_TPR = 467
        , ID_25a2_TPR = 468
        , ID_25a3_TPR = 469
        , ID_25a4_TPR = 470
        , ID_25a5_TPR = 471
        , ID_25a6_TPR = 472
        , ID_25a7_TPR = 473
        , ID_25a8_TPR = 474
        , ID_25a9_TPR = 475
        , ID_25b1_TPR = 476
        , ID_25b2_TPR = 477
        , ID_25b3_TPR = 478
        , ID_1a2_TPR = 479
        , ID_1a3_TPR = 480
        , ID_1a4_TPR = 481
        , ID_4a1_TPR = 482
        , ID_10a1_TPR = 483
        , ID_23a1_TPR = 484
        , GlobalStatus = 485
        , GENERAL_PARAMETERS = 486
        , UsePassedAndFailEnums = 487
        , NoneSubTest = 488
        , PP_TC1b = 489
        , pinnumberTest = 490
        , TD_6_3_PP_TX_POW_TEMP = 491
        , NA_1_0 = 492
        , Subtest133 = 493
        , _133 = Subtest133
        , PowerTransmitter = 494
        , ValidateCertificateMsgForPU = 495
        , No_Subset = 496
        , COMPULSORY = 497
        , NoTest = 498
        , SubTestA = 499
        , Sub_test_A = SubTestA
        , 异Milli_Sec = 500
        , MPP_NEGATIVE = 501
        , APR = 502
        , MPP_WPC = 503
        , comp3_4_2_1 = 504
        , Ping_Interval = 505
        , Subtest_01 = 506
        , TestFail = 507
        , MaximMinimumLightLoad = 508
        , SubTest_NotAPPlicable = 509
        , AT = 510
        , Verify_Load_Power = 511
        , Assertion = 512
        , _6_13 = 513
        , Mpp_TX_Identification_Missing = 514
        , table_736_STEP_1 = 515
        , Single_PTx_Single_PRx = 516
        , MPPTest1 = 517
        , EndPT_Req = 518
        , BaseLine = 519
        , Main_test = 520
        , MainTest = Main_test
        , Main_Test = Main_test
        , Voldege = 521
        , DefaultValue = 522
        , STC1 = 523
        , STC2 = 524
        , STC3 = 525
        , STC5 = 526
        , STC4 = 527
        , normalop = 528
        , MPP_NODEMAIN = 529
        , Low_power_timings = 530
        , Mid = 531
        , Ignore = 532
        , Complience = 533
        , Class0Primary = 534
        , TC_UNDEFINED = 535
        , Required = 536
        , MPP_SubTest_1 = 537
        , ActiveAlignmentSubtest = 538
        , MPP_V2_1_COMM_P3_Sub = 539
        , SubTest01 = 540
        , MPP_Identification = 541
        , MSTR_PKT_PREAMBLE_PTx = 542
        , Subtest1A = 543
        , SUBTEST_1a = Subtest1A
        , _SubTestOne = 544
        , sub1 = 545
        , NoneAssigned = 546
        , LOAD_STEPS = 547
        , NotApplicabe = 548
        , PingPTx = 549
        , MPP_PING_128 = 550
        , Tremin = 551
        , _215B_MPP_TC_PTX_POW_Enter_HPM = 552
        , MPP_PTX_CMP_NUMBERSCALEPROP_GJDINE_REQ1_GENERAL = 553
        , MPP_PTX_POW_KEst = 554
        , MPP_PTX_25W_Kest_TC_10 = 555
        , MPP_PTX_POW_KEst_HPM = 556
        , STEST_1 = 557
        , MPP_PTX_CPX_POW_Calibration_TC1 = 558
        , MPP_PTX_CPX_POW_Calibration_TC3 = 559
        , MPP_PTX_CPX_POW_MAX_NEGOTIABLE_POWER = 560
        , Revision = 561
        , PtxMaxP = 562
        , CommonforallMapping = 563
        , All_messages = 564
        , CPM_POWER_CONSUMPTION_MEASUREMENT = 565
        , TestExecution = 566
        , Negative = 567
        , Sixth = 568
        , Low = 569
        , APP = 570
        , Combined_Testcase = 571
        , QiV1_3_x_NONE = 572
        , MeasurePing = 573
        , CompTesting_Test = 574
        , CFG = 575
        , LN = 576
        , PHASE_VERIFICATION = 577
        , T_OPER_ILL = 578
        , ToCFGCov_IllegalExtFieldintheMsgs = 579
        , CoilTesting = 580
        , Noneselected = 581
        , TEST_COIL1 = 582
        , COMPONENT = 583
        , PwrTxPL_OperationalFreq = 584
        , TEST_STEP_1 = 585
        , QI6 = 586
        , Negotiation_Related_Tests = 587
        , TestValidation = 588
        , MP = 589
        , P_TX_Ping_Phase = 590
        , IEC_92K_5 = 591
        , C_INVALID = 592
        , PHMTest = 593
        , Negotiation = 594
        , SHOW_REPORT = 595
        , Power_Measurement_Module = 596
        , InPowerTransfer_Sys_Test = 597
        , _05_1_1_36 = 598
        , MP_TX_PERF_FOD_MP_TC4 = 599
        , PingPhasemsgsPowerTranferPhasemsgs = 600
        , EXT = 601
        , PMC__MP_TRUE_1 = 602
        , ND = 603
        , mpTC6 = 604
        , FODT = 605
        , EssentialChecks = 606
        , FOD_overheat_Interference = 607
        , Pre = 608
        , In_Power = 609
        , Test25p = 610
        , TEST_DESC_NONE = 611
        , PTx_CPx = 612
        , ComplianceTest = 613
        , TR = 614
        , Test_PTx_CPx_Neg_S07_ILL_008 = 615
        , Test_PTx_CPx_Neg_S07_ILL_009 = 616
        , _DEF = 617
        , ComplainceSubtest_PTx = 618
        , Legacy_Positive_Test = 619
        , ST01A = 620
        , SUBTEST_OTHER1 = 621
        , NI = 622
        , NonComplaince = 623
        , SrQValidation = 624
        , QI_specific_test_cases = 625
        , AB = 626
        , COIL1 = 627
        , Coil1 = COIL1
        , TestForCompliance = 628
        , Start = 629
        , _Level0_SupportTest_5_2_536 = 630
        , _Level0_SupportTest_5_2_537 = 631
        , NA_NA_NA_NA = 632
        , DIGITALPING = 633
        , SubTest_03 = 634
        , COMPL_SUBTEST_1 = 635
        , PTx_Sec_0_7_VOL_ILL_TimingTest = 636
        , TC_1_3_3_S_1_1 = 637
        , NON_Compliance = 638
        , OPTIONAL = 639
        , MainTestCase = 640
        , UABSGntestSpec109 = 641
        , DTL_1_1_S11_PT_TST_Port_60 = 642
        , ValidationAll = 643
        , Complaincetests = 644
        , Compliance_Test_XY = 645
        , QiTest = 646
        , PLA = 647
        , QiAllTestCodes = 648
        , A4_9_4__A4_9_6 = 649
        , MiscellaneousTests = 650
        , A4_8_4 = 651
        , V12_OPT = 652
        , Secondary_Coil_Test = 653
        , SUBTEST_1f = 654
        , _notSet = 655
        , NotSet = _notSet
        , PingPhaseCrankingPCH24_pinging = 656
        , DetectionSubTest = 657
        , Power_Control = 658
        , NotSpecified = 659
        , case0 = 660
        , numsubtest1 = 661
        , CS_Test__for_list_1_under_2268_2896 = 662
        , Colgate = 663
        , Common = 664
        , DASH = 665
        , TC_NORMAL = 666
        , ComplianceEpp = 667
        , EPP = ComplianceEpp
        , Communication = 668
        , PRx_Strenth = 669
        , TC02_5_2_1 = 670
        , UT01_5_2_1 = 671
        , UT02_5_2_1 = 672
        , UT03_5_2_1 = 673
        , UT04_5_2_1 = 674
        , UT05_5_2_1 = 675
        , UT08_5_2_1 = 676
        , NotAssigned = 677
        , Value1 = 678
        , Ext_Power = 679
        , TC_PTX_CRT_OFFSET_TO_A13_CERTIFICATE = 680
        , TC_PTX_CERT = 681
        , CoreMandatory = 682
        , TestMode1 = 683
        , General_TC = 684
        , B = 685
        , eStandAlone = 686
        , Disconnected_Load = 687
        , ConfigurationMessage = 688
        , MP_TX_COM_MOD_TC1_SUBCASE1b = 689
        , PTU_NEG_Phase = 690
        , InitialMessage = 691
        , BSUT_Send_Valid_Configuration_Message = 692
        , PTx1 = 693
        , ERP = 694
        , BimodalTest_SingleTest = 695
        , BASIC_TEST = 696
        , FullMandatory = 697
        , CPX_POW_05 = 698
        , Sec_13p4_RP1_NoAdditionalOption = 699
        , NA_V_1_3 = 700
        , PackagedWPC = 701
        , AE = 702
        , _926 = 703
        , Others = 704
        , NA1131 = 705
        , NobjectedCommand = 706
        , ProtocolValidation = 707
        , RI = 708
        , SGDTCT = 709
        , V1_3_C4_3_1_1_3_5_g = 710
        , COMPLIANCE_SUITE = 711
        , BPP_350 = 712
        , AUTH = 713
        , MustTests = 714
        , NoSupportToCategory = 715
        , MPP_IMPL_360_FULL_MODE = 716
        , SN_ALL = 717
        , DEFAULT_SUBTEST_NAME = 718
        , NegativeTestCase = 719
        , MppPhaseRejectionWithNoAskResponse = 720
        , SubBlock1 = 721
        , DF = 722
        , FullComplianceTest = 723
        , PTSideTest = 724
        , Type_10_5_9_MPP_PRX_CPX_XDATAS_REPEATED_SADT_Subtest1 = 725
        , MPP_CPx = 726
        , Negotiation_Phase_Test = 727
        , Medium_Power = 728
        , SectionPositive = 729
        , Full = 730
        , TotalTest_1 = 731
        , MPP_Normal = 732
        , Wireless = 733
        , Power_control_Reserved_for_future_Tx_PID_subtest = 734
        , TC_CP_RP_Ref = 735
        , Message = 736
        , NoneType = 737
        , TD_8_4_19_PRX_CPX_POW_S11_OXE_001 = 738
        , Compliance_Subtest_DD_Device_Discovery = 739
        , All_Tests_MPP = 740
        , FW = 741
        , defaultComp = 742
        , Default_Presence_of_data_packets_in_Negotiation_phase = 743
        , CoilSelectionPropertySetAdapt_1_1 = 744
        , Subtest_Level_Val = 745
        , defaultDirection_DisplayInMsg = 746
        , QF = 747
        , XIDPktResponse = 748
        , NotGrouping = 749
        , MPPHE_1_12_2_5_FOD_RESPONSE_VALID_EXT_SS = 750
        , SETCOIL_TPR = 751
        , MPP_PRX_FOD_MPLA_PARAM_CHECK = 752
        , MPP_PRX_CPX_CLOAK_EXIT_RETRY = 753
        , RHM_QAPower_Transfer_H_Field = 754
        , PRX_CPX_CLOAK_NO_PING_EXIT = 755
        , _MPP_PRX_PHY_ASK_ME_ = 756
        , MPP128KhzSubTest = 757
        , _MPP_PRX_POW_1xN_ = 758
        , Purpose64 = 759
        , UNSPECIFIED = 760
        , Q0 = 761
        , MPPCompliantSubtest = 762
        , Global = 763
        , NoValidation = 764
        , COMPLIANCE_VERIF_DP_PX = 765
        , CompSubtestNotSpecified = 766
        , Qi_V1_30_MPP_PRx_Misc = 767
        , NotSelected = 768
        , QIPingResponse = 769
        , ILLEGALPACKETS = 770
        , CoilOffset = 771
        , GeneralTest = 772
        , Tnegtransition_MPP = 773
        , MP_NEG = 774
        , SubTest0 = 775
        , Normal_Power = 776
        , RPx = 777
        , MAX_COIL = 778
        , Number1 = 779
        , PRIMARY_TEST = 780
        , PRX = 781
        , PWR_Default = 782
        , Wait = 783
        , CMP_NONE = 784
        , kNone = 785
        , kSubtestNumber_1 = 786
    }
}
