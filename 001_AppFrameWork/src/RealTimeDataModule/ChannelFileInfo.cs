/*
 * Pairs a chunk index with a channel name; both fields stay publicly writable.
 */
namespace AppFrameWork.RealTimeDataModule
{
    public class ChannelFileInfo
    {
        public int ChunkInd = 0;
        public string ChannelName = "";
        public ChannelFileInfo(int chunkInd, string channelName)
        {
            ChunkInd = chunkInd;
            ChannelName = channelName;
        }
    }
}
