/*
 * Holds one waveform header, which AgilentBINFormat.ReadWaveformHeader fills field by field in
 * file order. The constructor gives every field zero, empty or UNKNOWN.
 */
namespace AppFrameWork
{
    public class AgilentWaveformHeader
    {
        public int Count;

        public string Date;

        public long EndOfHeaderPosition;

        public string Frame;

        public int HeaderSize;

        public int NWaveformBuffers;

        public int Points;

        public uint SegmentIndex;

        public string Time;

        public double TimeTag;

        public string WaveformLabel;

        /// <summary>
        /// AgilentBINFormat loads only a NORMAL waveform and skips the data of every other type.
        /// </summary>
        public AgilentWavefromType WaveformType;

        public double XDisplayOrigin;

        public double XDisplayRange;

        /// <summary>
        /// The reader copies this into SampleRate and uses it as the time between samples.
        /// </summary>
        public double XIncrement;

        /// <summary>
        /// This is used with XIncrement and the record length to derive TriggerPosition as a
        /// percentage.
        /// </summary>
        public double XOrigin;

        public AgilentWfmUnits XUnits;

        public AgilentWfmUnits YUnits;

        public AgilentWaveformHeader()
        {
            HeaderSize = 0;
            WaveformType = AgilentWavefromType.UNKNOWN;
            NWaveformBuffers = 0;
            Points = 0;
            Count = 0;
            XDisplayRange = 0;
            XDisplayOrigin = 0;
            XIncrement = 0;
            XOrigin = 0;
            XUnits = AgilentWfmUnits.UNKNOWN;
            YUnits = AgilentWfmUnits.UNKNOWN;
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
