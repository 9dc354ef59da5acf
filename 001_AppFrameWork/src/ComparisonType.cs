namespace AppFrameWork
{
    public enum ComparisonType
    {
        /// <summary>
        /// EqualTo is 0, so an unset field of this type means EqualTo.
        /// </summary>
        EqualTo,
        GreaterThan,
        LessThan,
        GreaterThanOrEqualTo,
        LessThanOrEqualTo,
        NotEqualTo
    }
}
