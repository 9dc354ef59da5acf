/*
 * Stores coil-related integer parameters: a point count, TPR and TPT serial numbers, two MATED
 * sets suffixed _00 and _22 with six values each, and TPR and TPT groups that each run across four
 * MPLA slots. All properties are public mutable ints with no checks or conversions, so callers
 * fill and read them one field at a time. The constructor sets every property to zero, which gives
 * a known blank starting state.
 */
namespace CalibLibrary.SysData.Data
{
    /// <summary>
    /// Several property names match ones in MPLA2_Coefficients, such as TPR_RRX_CIRCUIT_LOSS_MPLA1
    /// and TPT_GCOIL_RX_MPLA1. The two classes share no base type, so values must be copied across
    /// field by field if both are used.
    /// </summary>
    public class MPLA_Coil_Parameters
    {
        /// <summary>
        /// NO_OF_POINTS is stored like any other field. Nothing in this class ties it to how many
        /// of the other properties hold meaningful values.
        /// </summary>
        public int NO_OF_POINTS { get; set; }
        public int MPP_TPR_SN { get; set; }
        public int MPP_TPT_SN { get; set; }
        /// <summary>
        /// The _00 and _22 sets hold the same six kinds of value (LRX, LTX, RAC_RX, RAC_TX, KI,
        /// KR). To keep them parallel, a field added to one set needs its counterpart in the other
        /// set and a matching line in the constructor.
        /// </summary>
        public int MATED_LRX_00 { get; set; }
        public int MATED_LTX_00 { get; set; }
        public int MATED_RAC_RX_00 { get; set; }
        public int MATED_RAC_TX_00 { get; set; }
        public int MATED_KI_00 { get; set; }
        public int MATED_KR_00 { get; set; }
        
        public int MATED_LRX_22 { get; set; }
        public int MATED_LTX_22 { get; set; }
        public int MATED_RAC_RX_22 { get; set; }
        public int MATED_RAC_TX_22 { get; set; }
        public int MATED_KI_22 { get; set; }
        public int MATED_KR_22 { get; set; }
        /// <summary>
        /// Each TPR group from here on has exactly four slots, MPLA1 to MPLA4. TPR_GCOIl_TX also
        /// runs to four slots here, whereas MPLA2_Coefficients has only two.
        /// </summary>
        public int TPR_MCOIL_MPLA1 { get; set; }
        public int TPR_MCOIL_MPLA2 { get; set; }
        public int TPR_MCOIL_MPLA3 { get; set; }
        public int TPR_MCOIL_MPLA4 { get; set; }
        public int TPR_RCOIL_AIRRX_MPLA1 { get; set; }
        public int TPR_RCOIL_AIRRX_MPLA2 { get; set; }
        public int TPR_RCOIL_AIRRX_MPLA3 { get; set; }
        public int TPR_RCOIL_AIRRX_MPLA4 { get; set; }
        public int TPR_RRX_CIRCUIT_LOSS_MPLA1 { get; set; }
        public int TPR_RRX_CIRCUIT_LOSS_MPLA2 { get; set; }
        public int TPR_RRX_CIRCUIT_LOSS_MPLA3 { get; set; }
        public int TPR_RRX_CIRCUIT_LOSS_MPLA4 { get; set; }
        /// <summary>
        /// The lowercase l in GCOIl is part of the name. References must match it exactly because
        /// C# is case-sensitive.
        /// </summary>
        public int TPR_GCOIl_TX_MPLA1 { get; set; }
        public int TPR_GCOIl_TX_MPLA2 { get; set; }
        public int TPR_GCOIl_TX_MPLA3 { get; set; }
        public int TPR_GCOIl_TX_MPLA4 { get; set; }
        public int TPR_ALPHA_FM_MPLA1 { get; set; }
        public int TPR_ALPHA_FM_MPLA2 { get; set; }
        public int TPR_ALPHA_FM_MPLA3 { get; set; }
        public int TPR_ALPHA_FM_MPLA4 { get; set; }
        /// <summary>
        /// The _DC variants sit beside the plain ALPHA_FM group as separate fields. This class
        /// creates no link between the two groups.
        /// </summary>
        public int TPR_ALPHA_FM_DC_MPLA1 { get; set; }
        public int TPR_ALPHA_FM_DC_MPLA2 { get; set; }
        public int TPR_ALPHA_FM_DC_MPLA3 { get; set; }
        public int TPR_ALPHA_FM_DC_MPLA4 { get; set; }
        /// <summary>
        /// Each TPT group below also has exactly four slots. TPT_RTX_CIRCUIT_LOSS stops at MPLA4
        /// here, whereas MPLA2_Coefficients carries eight.
        /// </summary>
        public int TPT_BCOIL_MPLA1 { get; set; }
        public int TPT_BCOIL_MPLA2 { get; set; }
        public int TPT_BCOIL_MPLA3 { get; set; }
        public int TPT_BCOIL_MPLA4 { get; set; }
        public int TPT_RCOIL_TX_MPLA1 { get; set; }
        public int TPT_RCOIL_TX_MPLA2 { get; set; }
        public int TPT_RCOIL_TX_MPLA3 { get; set; }
        public int TPT_RCOIL_TX_MPLA4 { get; set; }
        public int TPT_GFM_MPLA1 { get; set; }
        public int TPT_GFM_MPLA2 { get; set; }
        public int TPT_GFM_MPLA3 { get; set; }
        public int TPT_GFM_MPLA4 { get; set; }
        public int TPT_GFM_DC_MPLA1 { get; set; }
        public int TPT_GFM_DC_MPLA2 { get; set; }
        public int TPT_GFM_DC_MPLA3 { get; set; }
        public int TPT_GFM_DC_MPLA4 { get; set; }
        public int TPT_RTX_CIRCUIT_LOSS_MPLA1 { get; set; }
        public int TPT_RTX_CIRCUIT_LOSS_MPLA2 { get; set; }
        public int TPT_RTX_CIRCUIT_LOSS_MPLA3 { get; set; }
        public int TPT_RTX_CIRCUIT_LOSS_MPLA4 { get; set; }
        public int TPT_GCOIL_RX_MPLA1 { get; set; }
        public int TPT_GCOIL_RX_MPLA2 { get; set; }
        public int TPT_GCOIL_RX_MPLA3 { get; set; }
        public int TPT_GCOIL_RX_MPLA4 { get; set; }

        /// <summary>
        /// All 63 properties are set to 0 here, the same value an int takes by default. Zero
        /// therefore cannot show whether a value was ever loaded.
        /// </summary>
        public MPLA_Coil_Parameters()
        {

            NO_OF_POINTS = 0;
            MPP_TPR_SN = 0;
            MPP_TPT_SN = 0; 
            MATED_LRX_00 = 0;
            MATED_LTX_00 = 0;
            MATED_RAC_RX_00 = 0;
            MATED_RAC_TX_00 = 0;
            MATED_KI_00 = 0;
            MATED_KR_00 = 0;
            MATED_LRX_22 = 0;
            MATED_LTX_22 = 0;
            MATED_RAC_RX_22 = 0;
            MATED_RAC_TX_22 = 0;
            MATED_KI_22 = 0;
            MATED_KR_22 = 0;
            TPR_MCOIL_MPLA1 = 0;
            TPR_MCOIL_MPLA2 = 0;
            TPR_MCOIL_MPLA3 = 0;
            TPR_MCOIL_MPLA4 = 0;
            TPR_RCOIL_AIRRX_MPLA1 = 0; 
            TPR_RCOIL_AIRRX_MPLA2 = 0;
            TPR_RCOIL_AIRRX_MPLA3 = 0;
            TPR_RCOIL_AIRRX_MPLA4 = 0;
            TPR_RRX_CIRCUIT_LOSS_MPLA1 = 0;
            TPR_RRX_CIRCUIT_LOSS_MPLA2 = 0;
            TPR_RRX_CIRCUIT_LOSS_MPLA3 = 0;
            TPR_RRX_CIRCUIT_LOSS_MPLA4 = 0;
            TPR_GCOIl_TX_MPLA1 = 0;
            TPR_GCOIl_TX_MPLA2 = 0;
            TPR_GCOIl_TX_MPLA3 = 0;
            TPR_GCOIl_TX_MPLA4 = 0;
            TPR_ALPHA_FM_MPLA1 = 0;
            TPR_ALPHA_FM_MPLA2 = 0;
            TPR_ALPHA_FM_MPLA3 = 0;
            TPR_ALPHA_FM_MPLA4 = 0;
            TPR_ALPHA_FM_DC_MPLA1 = 0;
            TPR_ALPHA_FM_DC_MPLA2 = 0;
            TPR_ALPHA_FM_DC_MPLA3 = 0;
            TPR_ALPHA_FM_DC_MPLA4 = 0;
            TPT_BCOIL_MPLA1 = 0;
            TPT_BCOIL_MPLA2 = 0;
            TPT_BCOIL_MPLA3 = 0;
            TPT_BCOIL_MPLA4 = 0;
            TPT_RCOIL_TX_MPLA1 = 0;
            TPT_RCOIL_TX_MPLA2 = 0;
            TPT_RCOIL_TX_MPLA3 = 0;
            TPT_RCOIL_TX_MPLA4 = 0;
            TPT_GFM_MPLA1 = 0;
            TPT_GFM_MPLA2 = 0;
            TPT_GFM_MPLA3 = 0;
            TPT_GFM_MPLA4 = 0;
            TPT_GFM_DC_MPLA1 = 0;
            TPT_GFM_DC_MPLA2 = 0;
            TPT_GFM_DC_MPLA3 = 0;
            TPT_GFM_DC_MPLA4 = 0;
            TPT_RTX_CIRCUIT_LOSS_MPLA1 = 0;
            TPT_RTX_CIRCUIT_LOSS_MPLA2 = 0;
            TPT_RTX_CIRCUIT_LOSS_MPLA3 = 0;
            TPT_RTX_CIRCUIT_LOSS_MPLA4 = 0;
            TPT_GCOIL_RX_MPLA1 = 0;
            TPT_GCOIL_RX_MPLA2 = 0;
            TPT_GCOIL_RX_MPLA3 = 0;
            TPT_GCOIL_RX_MPLA4 = 0;


        }
    }
}
