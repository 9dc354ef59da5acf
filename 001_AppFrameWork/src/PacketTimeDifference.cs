/*
 * Records a packet index and its time difference, both starting at zero.
 */
namespace AppFrameWork
{
    public class PacketTimeDifference
    {
        public int index = 0;
        public long TimeDifference = 0;

        public PacketTimeDifference()
        {
            index = 0;
            TimeDifference = 0;
        }
    }
}
