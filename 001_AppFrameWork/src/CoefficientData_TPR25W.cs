using System.ComponentModel;

namespace AppFrameWork
{

    /// <summary>
    /// Description holds the short coefficient name for each member, such as g0 for Mated_Q_g0. For
    /// the alpha members it equals the member name. Values run 0 to 5 in declaration order.
    /// </summary>
    public enum CoefficientData_TPR25W
    {
        /// <summary>
        /// Slope of Mated Q TPR based on V2.0
        /// </summary>
        [Description("g0")]
        Mated_Q_g0,

        /// <summary>
        /// Intercept of Mated Q TPR based on V2.0
        /// </summary>
        [Description("g1")]
        Mated_Q_g1,

        /// <summary>
        /// Mated Q offset of TPR which based on V2.0
        /// </summary>
        [Description("d0")]
        Mated_Q_d0,

        /// <summary>
        /// Alpha_FM_ITX based on V2.0
        /// </summary>
        [Description("Alpha_FM_ITX")]
        Alpha_FM_ITX,

        /// <summary>
        /// Alpha_FM_IRECT based on V2.0
        /// </summary>
        [Description("Alpha_FM_IRECT")]
        Alpha_FM_IRECT,

        /// <summary>
        /// Alpha_FM_VRECT based on V2.0
        /// </summary>
        [Description("Alpha_FM_VRECT")]
        Alpha_FM_VRECT
        , g0_TX_25W = 6
        , g1_TX_25W = 7
        , d0_TX_25W = 8
    }
}
