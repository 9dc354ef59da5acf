/*
 * Lists notice identifiers. none is 0, and the members with values 1 to 16, 12060 and 12061 carry
 * a ValmedexNoticeNumber attribute. The members from 12062 to 12080 carry no such attribute, nor
 * does none, so an attribute lookup on them finds no text. Each value from 12060 to 12080 belongs
 * to one non-alias member.
 */
namespace AppFrameWork
{
    /// <summary>
    /// Each member carries its notice number in a ValmedexNoticeNumber attribute, so that text, not
    /// the member name, is the label to match on; several names do not spell their attribute text
    /// exactly.
    /// </summary>
    public enum ValmedexNumber
    {
        none = 0,
        [ValmedexNoticeNumber("240703-1")] Valmedex_240703_1_MPP_PTX_POW_VRECT_CONTROL = 1,
        [ValmedexNoticeNumber("240718-1")] Valmedex_240718_1_MPP_PTX_PHY_FSK_MOD_TC3 = 2,
        /// <summary>
        /// Members 3 and 13 have different attribute texts, "250624-1" and "250624-1_C3_TPR", so an
        /// exact text match separates them.
        /// </summary>
        [ValmedexNoticeNumber("250624-1")] Valmedex_205624_1MPP_PTX_CPX_PNG_VMC_MPP = 3,
        [ValmedexNoticeNumber("CR#1206-MPP")] Valmedex_MPP_PTX_CPX_PNG_VMC_MPP = 4,
        [ValmedexNoticeNumber("250716-1")] Valmedex_250716_1_MPP_PTX_PHY_FSK_MOD_TC1 = 5,
        [ValmedexNoticeNumber("240420-1")] Valmedex_240420_1_PRX_CPX_CFG_S03_XID_001 = 6,
        [ValmedexNoticeNumber("240606-1")] Valmedex_240606_1_PRX_CPX_CFG_S06_BPX_002 = 7,
        [ValmedexNoticeNumber("241203-1")] Valmedex_241203_1_PRX_PDX_GPX_002 = 8,
        [ValmedexNoticeNumber("241202-1")] Valmedex_241202_1_PRX_CPX_CFG_S03_XID_001 = 9,
        [ValmedexNoticeNumber("250617-1")] Valmedex_250617_1 = 10,
        [ValmedexNoticeNumber("221221-1")] Valmedex_221221_1 = 11,
        [ValmedexNoticeNumber("240627-1")] Valmedex_240627_1 = 12,
        [ValmedexNoticeNumber("250624-1_C3_TPR")] Valmedex_205624_1_PTX_CPX_PNG_VMC = 13,
        [ValmedexNoticeNumber("230516-1")] Valmedex_230516_1 = 14,
        [ValmedexNoticeNumber("251210-1")] Valmedex_251210_1 = 15,
        [ValmedexNoticeNumber("251215-1")] Valmedex_251215_1 = 16,
        /// <summary>
        /// Valmedex_CR1206 has the text "CR#1206" and member 4 has "CR#1206-MPP", so a prefix or
        /// contains match on the shorter text would hit both.
        /// </summary>
        [ValmedexNoticeNumber("CR#1206")] Valmedex_CR1206 = 12060,
        /// <summary>
        /// The explicit members after this one are not in value order:
        /// Valmedex240627_1_cancel_ss_check_min takes 12062, and Valmedex_13 and VALMEDEX_13 are
        /// aliases of Valmedex13 at 12074.
        /// </summary>
        [ValmedexNoticeNumber("241204-1")] Valmedex_241204_1_MPP_PRX_CPX_CFG_PROFILE_ACTIVATION = 12061
        , ValmedexFor850teslaCmputation = 12063
        , PRMC_270 = 12064
        , Valmedex5 = 12065
        , Valmedex240719 = 12066
        , VALMEDEX_1 = 12067
        , Valmedex_251219 = 12068
        , Valmedex_260511 = 12069
        , Valmedex_1206 = 12070
        , Valmedex_3 = 12071
        , QAL_V2 = 12072
        , NTC15 = 12073
        , Valmedex13 = 12074
        , Valmedex_13 = Valmedex13
        , VALMEDEX_13 = Valmedex13
        , VMC_EPP = 12075
        , CR1206_CPx = 12076
        , CFG20_Load_Modulation_Prologue_or_Epilogue = 12077
        , Valmedex240627_1_cancel_ss_check_min = 12062
        , FINETune = 12078
        , Valmedex_11 = 12079
        , Valmedex_241202_1 = 12080
    }
}
