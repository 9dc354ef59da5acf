using System;
using System.Collections.Generic;

namespace PelvoTec.DataPoints
{
    /// <summary>
    /// One plot point: time in seconds and the channel value at that time.
    /// </summary>
    [Serializable]
    public class BasePoint
    {
        public double TimeStampInSeconds;
        public double Value;

        public BasePoint(double timeStampInSeconds, double value)
        {
            TimeStampInSeconds = timeStampInSeconds;
            Value = value;
        }
    }

    /// <summary>
    /// Raw samples (ADC counts) of one display window, with the window's start and end in
    /// clock ticks.
    /// </summary>
    [Serializable]
    public class ShortDisplayChunk
    {
        public long StartLongTime;
        public long EndLongTime;
        public List<ulong> DisplayDataChunk = new List<ulong>();

        /// <summary>
        /// Appends the samples of a following chunk; the window then ends where that chunk ends.
        /// </summary>
        public void AddRange(ShortDisplayChunk chunk)
        {
            DisplayDataChunk.AddRange(chunk.DisplayDataChunk);
            EndLongTime = chunk.EndLongTime;
        }
    }

    /// <summary>
    /// The values of one channel for the plot: the window shown (ticks), the whole data range
    /// (ticks) and the y-axis limits.
    /// </summary>
    [Serializable]
    public class ShortDisplayPoint
    {
        public List<double> DisplayDataChunk = new List<double>();
        public long StartDataLongTime;
        public long EndDataLongTime;
        public long AbsoluteStartTime;
        public long AbsoluteEndTime;
        public int YaxisMax;
        public int YaxisMin;
    }
}
