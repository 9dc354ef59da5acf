using System;
using System.ComponentModel;

namespace AppFrameWork
{
    /// <summary>
    /// Values are implicit positions from NONE = 0, and the numbered tests are interleaved with
    /// MP.TX test cases. A member's value therefore does not match its test number: Test_1 is 2 and
    /// Test_2 is 5. Inserting a member renumbers every later one, which changes stored integers
    /// such as Newtonsoft.Json output written without a string converter.
    /// </summary>
    [Serializable]
    public enum ComplianceSubtestEnum
    {
        /// <summary>
        /// NONE has no Description attribute, unlike every other member.
        /// </summary>
        NONE,

        /// <summary>
        /// Description holds the test name as displayed. Member names turn its dots and spaces into
        /// underscores and drop '#' and brackets. So "Test MP.TX.COM.MOD #TC1" becomes
        /// Test_MP_TX_COM_MOD_TC1 and "Test #3(a)" becomes Test_3a.
        /// </summary>
        [Description("Test for BSUT")]
        TestForBSUT,

        [Description("Test #1")]
        Test_1,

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

        /// <summary>
        /// Each b variant of a load-step case follows its base case directly.
        /// </summary>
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

        /// <summary>
        /// Power guarantee cases are declared as 8W, 15W, 12W, then 15W TC2, so their values do not
        /// sort by wattage.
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

        [Description("Test PTX.POW.TEMP.EPP")]
        Test_PTX_POW_TEMP_EPP,

        /// <summary>
        /// Tests #25(a) to (d) are each split into three parts, one member per part, marked by a
        /// _1, _2 or _3 suffix.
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
        /// From here through ENDPOW, each FOD test case is paired with an "a" variant declared
        /// right after it as a separate member.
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

        /// <summary>
        /// Hyphens in these descriptions become underscores, and the member names keep the
        /// lowercase.
        /// </summary>
        [Description("Test ptx-pow-ovp-epp")]
        Test_ptx_pow_ovp_epp,

        [Description("Test ptx-pow-ovp-epp2")]
        Test_ptx_pow_ovp_epp2,

        [Description("Test ptx-pow-ovp-epp3")]
        Test_ptx_pow_ovp_epp3,

        /// <summary>
        /// Last member; subtests appended after it leave every existing value unchanged.
        /// </summary>
        [Description("Test for TPR4 Coil")]
        TPR4_SUB
    }
}
