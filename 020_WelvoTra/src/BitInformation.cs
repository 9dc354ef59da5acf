/*
 * Holds extra timing data for one decoded bit: its start and stop times in seconds, and for a one
 * bit the sample index and type of its middle edge.
 */
using AppFrameWork;

namespace WelvoTra
{
    public class BitInformation
    {
        public static double SampleRate_sec = 2.5e-06;

        public double bitStartTime = 0;

        public double bitStopTime = 0;

        public double BitMidIndex = 0;

        public EdgeType edgeType = EdgeType.Undefined;

        public BitInformation()
        {

        }
        public BitInformation(double bitStartTime, double bitStopTime)
        {
            this.bitStartTime = bitStartTime;
            this.bitStopTime = bitStopTime;
        }
    }
}
