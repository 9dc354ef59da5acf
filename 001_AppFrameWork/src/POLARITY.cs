namespace AppFrameWork
{
    /// <summary>
    /// None is 0 so a new or unset field reads as no polarity rather than Positive.
    /// </summary>
    public enum POLARITY
    {
        None, // None, for defualt option
        Positive,
        Negative
    }
}
