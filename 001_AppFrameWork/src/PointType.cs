namespace AppFrameWork
{
    /// <summary>
    /// None is 2, after the two extremes, so 0 means Maxima rather than unset.
    /// </summary>
    public enum PointType
    {
        Maxima, // top point
        Minima, // bottom point
        None
    }
}
