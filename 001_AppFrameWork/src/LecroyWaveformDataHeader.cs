/*
 * Plain container for the size, buffer type and bytes per point of a waveform data block, with
 * every field starting at zero.
 */
namespace AppFrameWork
{
    public class LecroyWaveformDataHeader
    {
        public int HeaderSize = 0;
        public short BufferType = 0;
        public short BytesPerPoint = 0;
        public int BufferSize;

        public LecroyWaveformDataHeader()
        {
            HeaderSize = 0;
            BufferType = 0;
            BytesPerPoint = 0;
            BufferSize = 0;
        }
    }
}
