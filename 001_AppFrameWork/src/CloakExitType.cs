/*
 * Values run from 1 to 5, so the default value 0 matches no member.
 */
namespace AppFrameWork
{
    public enum CloakExitType
    {
        Naturalexit = 1,
        IllegalPacketExit = 2,
        PingTimeoutExit = 3,
        DetectTimeoutExit = 4,
        Terminate = 5,
    }
}
