/*
 * Keeps open-air integer measurements for TX and RX, in a base set and a _128K set of four values
 * each. It also holds four OPEN_AIR_Q values, a point count and TPR and TPT serial numbers. The
 * class only stores these values and does no conversion between the sets.
 */
namespace CalibLibrary.SysData.Data
{
    public class OpenAirParameters
    {
        /// <summary>
        /// No_Of_Points is not assigned in the constructor, but as an int property it still starts
        /// at 0 like the rest.
        /// </summary>
        public int No_Of_Points { get; set; }
        public int MPP_TPR_SN { get; set; }
        public int MPP_TPT_SN { get; set; }
        public int TX_OPEN_AIR_LTX { get; set; }
        public int TX_OPEN_AIR_RDC { get; set; }
        public int TX_OPEN_AIR_RAC { get; set; }
        public int TX_OPEN_AIR_Q { get; set; }
        /// <summary>
        /// The RX fields mirror the TX fields name for name, with only the prefix changed.
        /// </summary>
        public int RX_OPEN_AIR_LTX { get; set; }
        public int RX_OPEN_AIR_RDC { get; set; }
        public int RX_OPEN_AIR_RAC { get; set; }
        public int RX_OPEN_AIR_Q { get; set; }
        /// <summary>
        /// The _128K set repeats the four TX and four RX values as separate properties, so each one
        /// must be filled on its own.
        /// </summary>
        public int TX_OPEN_AIR_LTX_128K { get; set; }
        public int TX_OPEN_AIR_RDC_128K { get; set; }
        public int TX_OPEN_AIR_RAC_128K { get; set; }
        public int TX_OPEN_AIR_Q_128K { get; set; }
        public int RX_OPEN_AIR_LTX_128K { get; set; }
        public int RX_OPEN_AIR_RDC_128K { get; set; }
        public int RX_OPEN_AIR_RAC_128K { get; set; }
        public int RX_OPEN_AIR_Q_128K { get; set; }
        /// <summary>
        /// OPEN_AIR_Q1 to Q4 are independent of the TX and RX Q values above. Nothing here derives
        /// one from the other.
        /// </summary>
        public int OPEN_AIR_Q1 { get; set; }
        public int OPEN_AIR_Q2 { get; set; }
        public int OPEN_AIR_Q3 { get; set; }
        public int OPEN_AIR_Q4 { get; set; }
      

        /// <summary>
        /// Every property except No_Of_Points is set to zero explicitly.
        /// </summary>
        public OpenAirParameters()
        {
            MPP_TPR_SN = 0;
            MPP_TPT_SN = 0; 
            TX_OPEN_AIR_LTX = 0;
            TX_OPEN_AIR_RDC = 0;
            TX_OPEN_AIR_RAC = 0;
            TX_OPEN_AIR_Q = 0;
            RX_OPEN_AIR_LTX = 0;
            RX_OPEN_AIR_RDC = 0;
            RX_OPEN_AIR_RAC = 0;
            RX_OPEN_AIR_Q = 0;
            TX_OPEN_AIR_LTX_128K = 0;
            TX_OPEN_AIR_RDC_128K = 0;
            TX_OPEN_AIR_RAC_128K = 0;
            TX_OPEN_AIR_Q_128K = 0;
            RX_OPEN_AIR_LTX_128K = 0;
            RX_OPEN_AIR_RDC_128K = 0;
            RX_OPEN_AIR_RAC_128K = 0;
            RX_OPEN_AIR_Q_128K = 0;
            OPEN_AIR_Q1 = 0;
            OPEN_AIR_Q2 = 0;
            OPEN_AIR_Q3 = 0;
            OPEN_AIR_Q4 = 0;
        }
    }
}
