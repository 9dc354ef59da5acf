using System.ComponentModel;

namespace AppFrameWork
{
    /// <summary>
    /// Numbering starts at TPR_1A = 1, so 0 names no coil. Unknown is 29, and the members after it
    /// continue from 30.
    /// </summary>
    public enum CoilType
    {
        [Description("TPR#1A")]
        TPR_1A = 1,

        [Description("TPR#1B")]
        TPR_1B,

        [Description("TPR#1C")]
        TPR_1C,

        [Description("TPR#1D")]
        TPR_1D,

        [Description("TPR#1E")]
        TPR_1E,

        [Description("TPR#1F")]
        TPR_1F,

        [Description("TPR#2")]
        TPR_2,

        [Description("TPR#3")]
        TPR_3,

        [Description("TPR#4")]
        TPR_4,

        [Description("TPR#5")]
        TPR_5,

        [Description("TPR#6")]
        TPR_6,

        [Description("TPR#7")]
        TPR_7,

        [Description("TPR#MP1A")]
        TPR_MP1A,

        [Description("TPR#MP1B")]
        TPR_MP1B,

        [Description("TPR#MP1C")]
        TPR_MP1C,

        [Description("TPR#MP2")]
        TPR_MP2,

        [Description("TPR#MP3")]
        TPR_MP3,

        [Description("TPR-THERMAL-5W")]
        TPR_THERMAL_5W,

        [Description("TPR-THERMAL-15W")]
        TPR_THERMAL_15W,

        [Description("TPR#MP4")]
        TPR_MP4,

        [Description("TPR_PP1A")]
        TPR_PP1A,

        [Description("TPR_THERMAL_PP")]
        TPR_THERMAL_PP,

        [Description("TPR_THERMAL_PP_15W")]
        TPR_THERMAL_PP_15W,

        [Description("TPR#MPP1")]
        TPR_MPP1,

        [Description("TPT#MPP1")]
        TPT_MPP1,

        [Description("TPT#1")]
        TPT_1,

        [Description("TPT#2")]
        TPT_2,

        [Description("TPT#MP1")]
        TPT_MP1,

        [Description("Unknown")]
        Unknown,

        [Description("TPT#MPP4")]
        TPT_MPP4,

        [Description("TPR#MPP4")]
        TPR_MPP4,

        /// <summary>
        /// MPP_TPR1 (32) shares the description TPR#MPP1 with TPR_MPP1 (24), so that text alone
        /// does not pick out one member.
        /// </summary>
        [Description("TPR#MPP1")]
        MPP_TPR1,

        [Description("TPR#MPP4 - Configuration B")]
        TPR_MPP4_Configuration_B,

        [Description("TPT#MPP4 - Configuration B")]
        TPT_MPP4_Configuration_B
    }
}
