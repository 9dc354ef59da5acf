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
        , GREATERTHAN = GreaterThan
        , LessThanorEqualTo = LessThanOrEqualTo
        , EQUAL_TO = EqualTo
        , GREATER_THAN = GreaterThan
        , Equal = 6
        , EQUAL = Equal
        , Greater = 7
        , Lesser = 8
        , GreaterAndEqual = 9
        , LESSERTHAN = 10
        , GREATERTHANOREQUAL = 11
        , LESSERTHANOREQUAL = 12
        , EQ = 13
        , NEQ = 14
        , Max_Exclusive = 15
        , Max_Inclusive = 16
        , Min_Inclusive = 17
        , Min_Exclusive = 18
        , GTEQ = 19
        , NotEqual = 20
        , GreaterThan_Equal_To = 21
        , Inequality = 22
        , LessThan_Equal_To = 23
        , LessthanTo = 24
        , GreaterthanTo = 25
    }
}
