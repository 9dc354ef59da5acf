/*
 * Holds a flat set of integer calibration values for the TPR and TPT sides: numbered MPLA slots,
 * two runs of five MPLA2 coefficients and two coil serial numbers. Every property is a public
 * mutable int. Whatever fills the object writes each value directly, and readers take them back
 * out the same way. There is no validation, scaling or derived value, and a new instance has every
 * property at zero.
 */
namespace CalibLibrary.SysData.Data
{
    /// <summary>
    /// The class has no dependencies and does nothing beyond storage. An instance is only as
    /// complete as the code that sets its 45 properties.
    /// </summary>
    public class MPLA2_Coefficients
    {
        /// <summary>
        /// Serial numbers are held as int, so a value outside the int range cannot be stored here.
        /// </summary>
        public int MPP_TPR_COIL_SN { get; set; }
        public int MPP_TPT_COIL_SN { get; set; }
        public int TPR_PARALLEL_CKTLOSS_MPLA1 { get; set; }
        public int TPR_PARALLEL_CKTLOSS_MPLA2 { get; set; }
        public int TPR_PARALLEL_CKTLOSS_MPLA3 { get; set; }
        public int TPR_PARALLEL_CKTLOSS_MPLA4 { get; set; }
        public int TPR_SYNC_ICLOSS_MPLA1 { get; set; }
        public int TPR_SYNC_ICLOSS_MPLA2 { get; set; }
        public int TPR_SYNC_ICLOSS_MPLA3 { get; set; }
        public int TPR_SYNC_ICLOSS_MPLA4 { get; set; }
        public int TPR_RRX_CIRCUIT_LOSS_MPLA1 { get; set; }
        public int TPR_RRX_CIRCUIT_LOSS_MPLA2 { get; set; }
        public int TPR_RRX_CIRCUIT_LOSS_MPLA3 { get; set; }
        public int TPR_RRX_CIRCUIT_LOSS_MPLA4 { get; set; }
        /// <summary>
        /// This name and the one after it use a lowercase l in GCOIl, unlike TPT_GCOIL_RX_MPLA1. C#
        /// is case-sensitive, so any code that refers to them must match that exact spelling.
        /// </summary>
        public int TPR_GCOIl_TX_MPLA1 { get; set; }
        public int TPR_GCOIl_TX_MPLA2 { get; set; }
        public int TPR_IALPHA_FM_MPLA1 { get; set; }
        public int TPR_IALPHA_FM_MPLA2 { get; set; }
        public int TPR_IALPHA_FM_MPLA3 { get; set; }
        public int TPR_IALPHA_FM_MPLA4 { get; set; }
        public int TPT_GBCOILRX_MPLA1 { get; set; }
        public int TPT_GBCOILRX_MPLA2 { get; set; }
        public int TPT_GALPHAFM_MPLA1 { get; set; }
        public int TPT_GALPHAFM_MPLA2 { get; set; }
        public int TPT_GALPHAFM_MPLA3 { get; set; }
        public int TPT_GALPHAFM_MPLA4 { get; set; }
        /// <summary>
        /// The TPT circuit-loss group runs to eight slots, while the TPR circuit-loss group above
        /// stops at four. Code that walks these groups by index must use each group's own count.
        /// </summary>
        public int TPT_RTX_CIRCUIT_LOSS_MPLA1 { get; set; }
        public int TPT_RTX_CIRCUIT_LOSS_MPLA2 { get; set; }
        public int TPT_RTX_CIRCUIT_LOSS_MPLA3 { get; set; }
        public int TPT_RTX_CIRCUIT_LOSS_MPLA4 { get; set; }
        public int TPT_RTX_CIRCUIT_LOSS_MPLA5 { get; set; }
        public int TPT_RTX_CIRCUIT_LOSS_MPLA6 { get; set; }
        public int TPT_RTX_CIRCUIT_LOSS_MPLA7 { get; set; }
        public int TPT_RTX_CIRCUIT_LOSS_MPLA8 { get; set; }
        /// <summary>
        /// Only slot 1 exists for this group in this class.
        /// </summary>
        public int TPT_GCOIL_RX_MPLA1 { get; set; }
        /// <summary>
        /// The TPT and TPR MPLA2 coefficient runs each have five entries, numbered 1 to 5.
        /// </summary>
        public int TPT_MPLA2_COEFF1 { get; set; }
        public int TPT_MPLA2_COEFF2 { get; set; }
        public int TPT_MPLA2_COEFF3 { get; set; }
        public int TPT_MPLA2_COEFF4 { get; set; }
        public int TPT_MPLA2_COEFF5 { get; set; }
        public int TPR_MPLA2_COEFF1 { get; set; }
        public int TPR_MPLA2_COEFF2 { get; set; }
        public int TPR_MPLA2_COEFF3 { get; set; }
        public int TPR_MPLA2_COEFF4 { get; set; }
        public int TPR_MPLA2_COEFF5 { get; set; }

        /// <summary>
        /// Setting each property to 0 gives the same result as the int default, so a freshly built
        /// instance reads as all zero. A stored zero therefore cannot be told apart from a value
        /// that was never set.
        /// </summary>
        public MPLA2_Coefficients()
        {
            MPP_TPR_COIL_SN = 0;
            MPP_TPT_COIL_SN = 0;
            TPR_PARALLEL_CKTLOSS_MPLA1 = 0;
            TPR_PARALLEL_CKTLOSS_MPLA2 = 0;
            TPR_PARALLEL_CKTLOSS_MPLA3 = 0;
            TPR_PARALLEL_CKTLOSS_MPLA4 = 0;
            TPR_SYNC_ICLOSS_MPLA1 = 0;
            TPR_SYNC_ICLOSS_MPLA2 = 0;
            TPR_SYNC_ICLOSS_MPLA3 = 0;
            TPR_SYNC_ICLOSS_MPLA4 = 0;
            TPR_RRX_CIRCUIT_LOSS_MPLA1 = 0;
            TPR_RRX_CIRCUIT_LOSS_MPLA2 = 0;
            TPR_RRX_CIRCUIT_LOSS_MPLA3 = 0;
            TPR_RRX_CIRCUIT_LOSS_MPLA4 = 0;
            TPR_GCOIl_TX_MPLA1 = 0;
            TPR_GCOIl_TX_MPLA2 = 0;
            TPR_IALPHA_FM_MPLA1 = 0;
            TPR_IALPHA_FM_MPLA2 = 0;
            TPR_IALPHA_FM_MPLA3 = 0;
            TPR_IALPHA_FM_MPLA4 = 0;
            TPT_GBCOILRX_MPLA1 = 0;
            TPT_GBCOILRX_MPLA2 = 0;
            TPT_GALPHAFM_MPLA1 = 0;
            TPT_GALPHAFM_MPLA2 = 0;
            TPT_GALPHAFM_MPLA3 = 0;
            TPT_GALPHAFM_MPLA4 = 0;
            TPT_RTX_CIRCUIT_LOSS_MPLA1 = 0;
            TPT_RTX_CIRCUIT_LOSS_MPLA2 = 0;
            TPT_RTX_CIRCUIT_LOSS_MPLA3 = 0;
            TPT_RTX_CIRCUIT_LOSS_MPLA4 = 0;
            TPT_RTX_CIRCUIT_LOSS_MPLA5 = 0;
            TPT_RTX_CIRCUIT_LOSS_MPLA6 = 0;
            TPT_RTX_CIRCUIT_LOSS_MPLA7 = 0;
            TPT_RTX_CIRCUIT_LOSS_MPLA8 = 0;
            TPT_GCOIL_RX_MPLA1 = 0;
            TPT_MPLA2_COEFF1 = 0;
            TPT_MPLA2_COEFF2 = 0;
            TPT_MPLA2_COEFF3 = 0;
            TPT_MPLA2_COEFF4 = 0;
            TPT_MPLA2_COEFF5 = 0;
            TPR_MPLA2_COEFF1 = 0;
            TPR_MPLA2_COEFF2 = 0;
            TPR_MPLA2_COEFF3 = 0;
            TPR_MPLA2_COEFF4 = 0;
            TPR_MPLA2_COEFF5 = 0;
        }
    }
}
