using System.Collections.Generic;

namespace WelvoTra
{
    /// <summary>
    /// The samples of one Yth curve, kept per position within the bit (11 positions, 0 to 10) and
    /// per edge type of the bit.
    /// </summary>
    public class YthData
    {
        public const int PositionsPerCurve = 11;

        public List<YthDataPointAllBits> ythDataPoints_Rising = new List<YthDataPointAllBits>();
        public List<YthDataPointAllBits> ythDataPoints_Falling = new List<YthDataPointAllBits>();

        public YthData()
        {
            for (int i = 0; i < PositionsPerCurve; i++)
            {
                ythDataPoints_Rising.Add(new YthDataPointAllBits());
                ythDataPoints_Falling.Add(new YthDataPointAllBits());
            }
        }
    }

    /// <summary>The samples of every bit at one position of a Yth curve.</summary>
    public class YthDataPointAllBits
    {
        public List<YthDataPoint> Data = new List<YthDataPoint>();
    }

    /// <summary>One sample of a Yth curve: its index, its position within the bit (0 to 1) and its voltage.</summary>
    public class YthDataPoint
    {
        public double SamIndex;
        public double Delta;
        public double Voltage;
    }
}
