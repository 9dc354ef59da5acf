/*
 * Names comparison kinds with values 0 to 25, each used once except EQUAL, which is an alias of
 * Equal at 6. Names that read alike keep separate numbers, for example EqualTo is 0, Equal is 6
 * and EQ is 13, so comparing values never treats them as one.
 */
namespace AppFrameWork
{
    public enum ComparisonType
    {
        EqualTo,
        GreaterThan,
        LessThan,
        GreaterThanOrEqualTo,
        LessThanOrEqualTo,
        NotEqualTo
        , Min_Inclusive = 17
        , Min_Exclusive = 18
        , Max_Exclusive = 15
        , LESSERTHAN = 10
        , GreaterAndEqual = 9
        , Max_Inclusive = 16
        , EQ = 13
        , LESSERTHANOREQUAL = 12
        , LessThan_Equal_To = 23
        , NotEqual = 20
        , GreaterThan_Equal_To = 21
        , Equal = 6
        , EQUAL = Equal
        , Lesser = 8
        , GREATERTHANOREQUAL = 11
        , Greater = 7
        , NEQ = 14
        , GreaterthanTo = 25
        , LessthanTo = 24
        , Inequality = 22
        , GTEQ = 19
    }
}
