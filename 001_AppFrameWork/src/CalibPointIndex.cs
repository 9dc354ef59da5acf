/*
 * Values run from 1 to 5, so the default value 0 matches no member.
 */
namespace AppFrameWork
{
    public enum CalibPointIndex
    {
        DPLC_ONE = 1,
        DPLC_TWO = 2,
        DPLC_THREE = 3,
        DPLC_FOUR = 4,
        INDEX1 = 5,
    }
}
