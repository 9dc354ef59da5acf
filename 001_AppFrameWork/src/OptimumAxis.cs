/*
 * Two axes, x_axis as 0 and the default, y_axis as 1.
 */
namespace AppFrameWork
{
    public enum OptimumAxis
    {
        x_axis,
        y_axis
    }
}
