namespace AppFrameWork
{
    /// <summary>
    /// Header of a Tektronix .wfm file (WFM#001..#003): the byte offsets of the header fields
    /// TekWfmFormat reads, and the values read from them. The offsets are those of the static file
    /// information, the waveform header, explicit dimension 1 (vertical) and implicit dimension 1
    /// (horizontal).
    /// </summary>
    public class TekWfmFileDescriptor
    {
        public int OffsetToEofLocation = 11;
        public int OffsetToBytePerPoint = 15;
        public int OffsetToCurveBuffer = 16;
        public int OffsetToNumberOFAcqFastFrames = 72;
        public int OffsetToFFDetails = 78;
        public int OffsetToVerticalGain = 168;
        public int OffsetToVertOffset = 176;
        public int OffsetToTriggerDelay = 316;
        public int OffsetToSampleInterval = 488;
        public int OffsetTriggerPosition = 496;
        public int OffsetToRecordLength = 504;

        /// <summary>
        /// The vertical scale read is volts per level already.
        /// </summary>
        public double YVerticalDivison = 1;

        public int WfmType;
        public int LengthTillEOF;
        public bool IsFastAcqWfm;
        public int FastAcqNumberOfFrames;
        public int NumberOfBytesPerSample;
        public int CurveBufferStartLocation;
        public double SampleInterval;
        public double TriggerPosition;
        public double TriggerDelay;
        public double VerticalGain;
        public double YMult;
        public double YOffset;
        public long RecordLength;

        /// <summary>
        /// The samples start at the curve buffer.
        /// </summary>
        public long DataStartOffset
        {
            get { return CurveBufferStartLocation; }
        }
    }
}
