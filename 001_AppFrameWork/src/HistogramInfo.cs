using System.Collections.Generic;

namespace AppFrameWork
{
    /// <summary>
    /// The local maxima and minima found in a signal's level histogram.
    /// </summary>
    public class HistogramInfo
    {
        public List<MinMaxPoint> Points = new List<MinMaxPoint>();
    }

    /// <summary>
    /// One histogram extreme: the bin, its count and whether it is a maximum or a minimum.
    /// </summary>
    public class MinMaxPoint
    {
        public int Index;
        public long Value;
        public PointType Type;

        public MinMaxPoint(int index, long value, PointType type)
        {
            Index = index;
            Value = value;
            Type = type;
        }

        /// <summary>
        /// One line of the histogram debug file: bin, count, kind.
        /// </summary>
        public override string ToString()
        {
            return Index + "," + Value + "," + Type;
        }
    }
}
