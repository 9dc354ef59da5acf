/*
 * Packet origins: Received 0, Sent 1, then PRU 2, QiDevice 3.
 */
namespace AppFrameWork
{
    public enum OriginOfPacketEnum
    {
        Received,
        Sent
        , PRU = 2
        , QiDevice = 3
    }
}
