/*
 * Collects fixed protocol timing values as readonly instance fields: time limits, reporting
 * intervals and packet durations per packet kind. Nothing is computed here. Code reads the values
 * from an instance, and since no constructor assigns them they stay at these initial values.
 */
namespace WelvoTra
{
    public class QIProtocolTimeParams
    {
        public readonly double t_Terminate = 0.028;
        public readonly double t_Negotiate = 0.5;
        /// <summary>
        /// With t_Response_max this forms a lower and upper bound, 0.003 to 0.010.
        /// </summary>
        public readonly double t_Response_min = 0.003;
        public readonly double t_Response_max = 0.010;
        public readonly double t_Calibrate = 10.00;
        public readonly int    Quality_factor = 20;
        public readonly int    Resonanse_freq = 20;

        // Reporting interval constants
        public readonly int _30SecondsDelay             = 30;
        /// <summary>
        /// Each value is its named delay counted in seconds, so 2 minutes is 120 and 1 hour 10
        /// minutes is 4200.
        /// </summary>
        public readonly int _1_MinutesDelay             = 60;
        public readonly int _2_MinutesDelay             = 120;
        public readonly int _3_MinutesDelay             = 180;
        public readonly int _5_MinutesDelay             = 300;
        public readonly int _10_MinutesDelay            = 600;
        public readonly int _15_MinutesDelay            = 900;
        public readonly int _20_MinutesDelay            = 1200;
        public readonly int _30_MinutesDelay            = 1800;
        public readonly int _1_HourDelay                = 3600;
        public readonly int _1_Hour_10_Minutes_Delay    = 4200;
        public readonly int _1_Hour_30_Minutes_Delay    = 5400;

        // Packet durations
        public readonly double SS_Pkt_length        = 21.75;
        public readonly double EPT_Pkt_length       = 21.75;
        public readonly double RP8_Pkt_length       = 21.75;
        public readonly double CHS_Pkt_length       = 21.75;
        public readonly double GRQ_Pkt_length       = 21.75;
        public readonly double NEGO_Pkt_length      = 21.75;
        /// <summary>
        /// Durations grow in steps of 5.5 between sizes, as here from 21.75 to 27.25.
        /// </summary>
        public readonly double SRQ_Pkt_length       = 27.25;
        public readonly double FOD_Pkt_length       = 27.25;
        public readonly double RP24_Pkt_length      = 32.75;
        public readonly double WPID_MSB_Pkt_length  = 43.75;
        public readonly double WPID_LSB_Pkt_length  = 43.75;
        /// <summary>
        /// XID is one 5.5 step longer than ID, 60.25 against 54.75.
        /// </summary>
        public readonly double XID_Pkt_length       = 60.25;
        public readonly double ID_Pkt_length        = 54.75;
        public readonly double CFG_Pkt_length       = 43.75;
        public readonly double PCH_Pkt_length       = 21.75;
        public readonly double CE_Pkt_length        = 21.75;
        public readonly double Prop_18_Pkt_length   = 21.75;
        public readonly double Prop_19_Pkt_length   = 21.75;
        public readonly double Prop_28_Pkt_length   = 27.25;
        public readonly double Prop_29_Pkt_length   = 27.25;
        /// <summary>
        /// Prop_38 to Prop_78 each add one 5.5 step to the previous size, ending at 54.75.
        /// </summary>
        public readonly double Prop_38_Pkt_length   = 32.75;
        public readonly double Prop_48_Pkt_length   = 38.25;
        public readonly double Prop_58_Pkt_length   = 43.75;
        public readonly double Prop_68_Pkt_length   = 49.25;
        public readonly double Prop_78_Pkt_length   = 54.75;
        public readonly double Prop_84_Pkt_length   = 60.25;
        /// <summary>
        /// From Prop_84 on, each entry is 22 longer, which is four 5.5 steps: 60.25, 82.25, 104.25,
        /// 126.25.
        /// </summary>
        public readonly double Prop_A4_Pkt_length   = 82.25;
        public readonly double Prop_C4_Pkt_length   = 104.25;
        public readonly double Prop_E2_Pkt_length   = 126.25;
        /// <summary>
        /// ADT_1 to ADT_7 rise one 5.5 step each, so ADT_7 is 21.75 + 6 × 5.5 = 54.75.
        /// </summary>
        public readonly double ADT_1_Pkt_length     = 21.75;
        public readonly double ADT_2_Pkt_length     = 27.25;
        public readonly double ADT_3_Pkt_length     = 32.75;
        public readonly double ADT_4_Pkt_length     = 38.25;
        public readonly double ADT_5_Pkt_length     = 43.75;
        public readonly double ADT_6_Pkt_length     = 49.25;
        public readonly double ADT_7_Pkt_length     = 54.75;
        /// <summary>
        /// ADC and DSR match ADT_2 and ADT_1 at 27.25 and 21.75.
        /// </summary>
        public readonly double ADC_Pkt_length       = 27.25;
        public readonly double DSR_Pkt_length       = 21.75;
    }
}
