/*
 * Receiver modes 0 to 4, with NONE set apart at 65535.
 */
namespace AppFrameWork
{
    public enum PRxMode
    {
        MPP = 0,
        BPP = 1,
        MPP_BPP = 2,
        EPP = 3,
        ForceEPP = 4,
        NONE = 65535
    }
}
