/*
 * Two plain data holders: a count with a raw byte buffer, and a timestamp with a per-channel valid
 * sample count.
 */
namespace AppFrameWork
{
    public class AdcRawData
    {
        public int Count;
        public byte[] RawByteArray;

        public AdcRawData(int count, byte[] values)
        {
            this.Count = count;
            // Keeps the caller's array itself, not a copy.
            RawByteArray = values;
        }
    }

    public class TempAddChunk
    {

        public long timstamp = 0;
        public int ValidSampleCountPerChannel = 0;

        public TempAddChunk(long itimestamp, int ChannelsampleCount)
        {
            timstamp = itimestamp;
            ValidSampleCountPerChannel = ChannelsampleCount;

        }

    }

}
