/*
 * Holds the data header that precedes a waveform's samples: BufferSize over BytesPerPoint gives
 * the sample count, and EndOfDataHeaderPosition marks where the samples start.
 */
namespace AppFrameWork
{
    public class AgilentWaveformDataHeader
    {
        public int BufferSize;
        public short BufferType;
        public short BytesPerPoint;
        public long EndOfDataHeaderPosition;
        public int HeaderSize;
        public AgilentWaveformDataHeader()
        {
            HeaderSize = 0;
            BufferType = 0;
            BytesPerPoint = 0;
            BufferSize = 0;
            EndOfDataHeaderPosition = 0;
        }
    }
}
