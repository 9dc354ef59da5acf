/*
 * Fixed protocol values read through an instance: timing limits in seconds, delays in whole
 * seconds, a length value for each packet kind, and min and max bounds for four coefficients.
 * Every field is readonly and set in its initializer, so all instances hold the same values.
 */
namespace QiDataModelTPR
{
    public class QIProtocolTimeParams
    {
        /// <summary>
        /// 28 ms; Validate_Tterminate compares against its own literal 28 ms, so changing this
        /// field does not change that check.
        /// </summary>
        public readonly double t_Terminate = 0.028;  
        public readonly double t_Negotiate = 0.5;
        public readonly double t_Response_min = 0.003;     
        public readonly double t_Response_max = 0.010;    
        public readonly double t_Calibrate = 10;     
        public readonly int Quality_factor = 20;   
        public readonly int Resonanse_freq = 20;      
        /// <summary>
        /// Delays are counts of seconds; e.g. _1_Hour_10_Minutes_Delay is 70 × 60 = 4200.
        /// </summary>
        public readonly int _10Sec_Delay = 10;
        public readonly int _30SecondsDelay = 30; 
        public readonly int _1_MinutesDelay = 60*1; 
        public readonly int _2_MinutesDelay = 60 * 2;
        public readonly int _3_MinutesDelay = 60 * 3;
        public readonly int _5_MinutesDelay = 60 * 5;
        public readonly int _6_MinutesDelay = 60 * 6;
        public readonly int _10_MinutesDelay = 60 * 10;
        public readonly int _15_MinutesDelay = 60 * 15;
        public readonly int _30_MinutesDelay = 60 * 30;
        public readonly int _1_HourDelay = 60 * 60;
        public readonly int _1_Hour_10_Minutes_Delay = 70 * 60;
        public readonly int _1_Hour_30_Minutes_Delay = 90 * 60;

        /// <summary>
        /// Lengths rise in steps of 5.5 as packets grow, e.g. 21.75, 27.25, 32.75 and 38.25 for
        /// ADT_1 to ADT_4; the three largest proprietary entries step by 22.
        /// </summary>
        public readonly double SS_Pkt_length = 21.75;
        public readonly double EPT_Pkt_length = 21.75;
        public readonly double RP8_Pkt_length = 21.75;
        public readonly double CHS_Pkt_length = 21.75;
        public readonly double GRQ_Pkt_length = 21.75;
        public readonly double NEGO_Pkt_length = 21.75;
        public readonly double SRQ_Pkt_length = 27.25;
        public readonly double FOD_Pkt_length = 27.25;
        public readonly double RP24_Pkt_length = 32.75;
        public readonly double WPID_MSB_Pkt_length = 43.75;
        public readonly double WPID_LSB_Pkt_length = 43.75;
        public readonly double XID_Pkt_length = 60.25;
        public readonly double ID_Pkt_length = 54.75;
        public readonly double CFG_Pkt_length = 43.75;
        public readonly double PCH_Pkt_length = 21.75;
        public readonly double CE_Pkt_length = 21.75;
        public readonly double Prop_18_Pkt_length = 21.75;
        public readonly double Prop_19_Pkt_length = 21.75;
        public readonly double Prop_28_Pkt_length = 27.25;
        public readonly double Prop_29_Pkt_length = 27.25;
        public readonly double Prop_38_Pkt_length = 32.75;
        public readonly double Prop_48_Pkt_length = 38.25;
        public readonly double Prop_58_Pkt_length = 43.75;
        public readonly double Prop_68_Pkt_length = 49.25;
        public readonly double Prop_78_Pkt_length = 54.75;
        public readonly double Prop_84_Pkt_length = 60.25;
        public readonly double Prop_A4_Pkt_length = 82.25;
        public readonly double Prop_C4_Pkt_length = 104.25;
        public readonly double Prop_E2_Pkt_length = 126.25;
        public readonly double ADT_1_Pkt_length = 21.75;
        public readonly double ADT_2_Pkt_length = 27.25;
        public readonly double ADT_3_Pkt_length = 32.75;
        public readonly double ADT_4_Pkt_length = 38.25;
        public readonly double ADT_5_Pkt_length = 43.75;
        public readonly double ADT_6_Pkt_length = 49.25;
        public readonly double ADT_7_Pkt_length = 54.75;
        public readonly double ADC_Pkt_length = 27.25;
        public readonly double DSR_Pkt_length = 21.75;

        /// <summary>
        /// Each range reaches one step further below zero than above it: the alpha bounds -16.384
        /// and 16.3835 differ in size by 0.0005, and the gCoil bounds below by 0.0001.
        /// </summary>
        public readonly double alphaFM_minVal = -16.384;
        public readonly double alphaFM_maxVal = 16.3835;
        public readonly double alphaFMDC_minVal = -16.384;
        public readonly double alphaFMDC_maxVal = 16.3835;
        public readonly double gCoilTx_minVal = -3.2768;
        public readonly double gCoilTx_maxVal = 3.2767;
        public readonly double gCoilRx_minVal = -3.2768;
        public readonly double gCoilRx_maxVal = 3.2767;

    }

}
