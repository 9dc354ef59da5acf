/*
 * Channels numbered 1 to 6, so the default 0 names none.
 */
namespace AppFrameWork
{
    public enum ProbingChannels
    {
        CoilVolatgePlus = 1,
        CoilVolatgeMinus = 2,
        CoilCurrent = 3,
        RectifiedVoltage = 4,
        RectifiedCurrent = 5
        , CRRT_I = 6
    }
}
