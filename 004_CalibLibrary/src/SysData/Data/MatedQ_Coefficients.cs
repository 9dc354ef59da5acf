/*
 * Holds integer MatedQ coefficients, ten for the TPT side and eight for the TPR side, as public
 * mutable properties with no logic.
 */
namespace CalibLibrary.SysData.Data
{
    public class MatedQ_Coefficients
    {
        /// <summary>
        /// A0, A1, N, QFACT and the other named entries are int, like the numbered COEFF entries.
        /// Any fractional quantity must already be encoded as an integer by whoever fills these
        /// properties.
        /// </summary>
        public int TPT_MATEDQ_A0 { get; set; }
        public int TPT_MATEDQ_A1 { get; set; }
        public int TPT_MATEDQ_DTX { get; set; }
        public int TPT_MATEDQ_COEFF1 { get; set; }
        public int TPT_MATEDQ_COEFF2 { get; set; }
        public int TPT_MATEDQ_COEFF3 { get; set; }
        public int TPT_MATEDQ_N { get; set; }
        public int TPT_MATEDQ_OPEN_AIR { get; set; }
        public int TPT_MATEDQ_QFACT { get; set; }
        public int TPT_MATEDQ_FFACT { get; set; }
        /// <summary>
        /// The TPR run has five numbered coefficients, while the TPT run has three.
        /// </summary>
        public int TPR_MATEDQ_G0 { get; set; }
        public int TPR_MATEDQ_G1 { get; set; }
        public int TPR_MATEDQ_D0 { get; set; }
        public int TPR_MATEDQ_COEFF1 { get; set; }
        public int TPR_MATEDQ_COEFF2 { get; set; }
        public int TPR_MATEDQ_COEFF3 { get; set; }
        public int TPR_MATEDQ_COEFF4 { get; set; }
        public int TPR_MATEDQ_COEFF5 { get; set; }

        /// <summary>
        /// All 18 properties are set to 0, which matches the int default, so a new instance reads
        /// as all zero.
        /// </summary>
        public MatedQ_Coefficients()
        {
            TPT_MATEDQ_A0 = 0;
            TPT_MATEDQ_A1 = 0;
            TPT_MATEDQ_DTX = 0;
            TPT_MATEDQ_COEFF1 = 0;
            TPT_MATEDQ_COEFF2 = 0;
            TPT_MATEDQ_COEFF3 = 0;
            TPT_MATEDQ_N = 0;
            TPT_MATEDQ_OPEN_AIR = 0;
            TPT_MATEDQ_QFACT = 0;
            TPT_MATEDQ_FFACT = 0;
            TPR_MATEDQ_G0 = 0;
            TPR_MATEDQ_G1 = 0;
            TPR_MATEDQ_D0 = 0;
            TPR_MATEDQ_COEFF1 = 0;
            TPR_MATEDQ_COEFF2 = 0;
            TPR_MATEDQ_COEFF3 = 0;
            TPR_MATEDQ_COEFF4 = 0;
            TPR_MATEDQ_COEFF5 = 0;
        }
    }
}
