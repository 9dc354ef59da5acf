/*
 * Plain container for the per-channel waveform attributes that the HDF5 reader parses, with every
 * field starting at zero or an empty string.
 */
namespace AppFrameWork

{
    public class H5WaveformHeader
    {

        /// <summary>
        /// The reader fills HeaderSize, NWaveformBuffers, Count and EndOfHeaderPosition from the
        /// same Count attribute.
        /// </summary>
        public int HeaderSize = 0;
        public string WaveformType = "";
        public int NWaveformBuffers = 0;
        public int Points = 0;
        public int Count = 0;
        public double XDisplayRange = 0;
        public double XDisplayOrigin = 0;
        public double XIncrement = 0;
        public double XOrigin = 0;
        public string XUnits = "";
        public string YUnits = "";
        /// <summary>
        /// The reader turns raw 16-bit samples into values as raw * YIncrement + YOrigin.
        /// </summary>
        public double YIncrement = 0;
        public double YOrigin = 0;
        public string Date = "";
        public string Time = "";
        public string Frame = "";
        public string WaveformLabel = "";
        public double TimeTag = 0;
        public uint SegmentIndex = 0;
        public long EndOfHeaderPosition = 0;

        public H5WaveformHeader()
        {
            HeaderSize = 0;
            WaveformType = "";
            NWaveformBuffers = 0;
            Points = 0;
            Count = 0;
            XDisplayRange = 0;
            XDisplayOrigin = 0;
            XIncrement = 0;
            XOrigin = 0;
            XUnits = "";
            YUnits = "";
            YOrigin = 0;
            Date = "";
            Time = "";
            Frame = "";
            WaveformLabel = "";
            TimeTag = 0;
            SegmentIndex = 0;
            EndOfHeaderPosition = 0;
        }
    }
}
