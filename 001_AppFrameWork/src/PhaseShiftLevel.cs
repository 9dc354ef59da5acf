/*
 * Values start at 1, so default 0 matches no member.
 */
namespace AppFrameWork
{
    public enum PhaseShiftLevel
    {
        Increment = 1,
        Decrement = 2
    }
}
