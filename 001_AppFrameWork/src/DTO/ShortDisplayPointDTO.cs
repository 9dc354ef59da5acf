using System;
using System.Collections.Generic;

namespace AppFrameWork.DTO
{
    /// <summary>
    /// The display points of one channel as the web UI receives them: the window shown and the
    /// whole data range (ticks), the y-axis limits, and the state of the channel's display buffer
    /// (sample multiplier, whether it changed, and the index the next read resumes from).
    /// </summary>
    [Serializable]
    public class ShortDisplayPointDTO
    {
        public List<double> DisplayDataChunk { get; set; } = new List<double>();
        public long StartDataLongTime { get; set; }
        public long EndDataLongTime { get; set; }
        public long AbsoluteStartTime { get; set; }
        public long AbsoluteEndTime { get; set; }
        public int YaxisMax { get; set; }
        public int YaxisMin { get; set; }
        public double LastSampleofDDChunk { get; set; }
        public long Multiplier { get; set; }
        public bool MultiplierChanged { get; set; }
        public int LastSampleIndex { get; set; }

        public ShortDisplayPointDTO(bool multiplierChanged)
        {
            MultiplierChanged = multiplierChanged;
        }
    }
}
