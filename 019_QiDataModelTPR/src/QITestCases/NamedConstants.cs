namespace QiDataModelTPR
{
    /// <summary>
    /// Counts and indices the TD_8_4_3 cases pass: each value is the number its name spells.
    /// </summary>
    public static class ConstantsProvider
    {
        public const int INT_ZERO = 0;
        public const int INT_ONE = 1;
        public const int INT_TWO = 2;
        public const int INT_THREE = 3;
        public const int INT_FOUR = 4;
    }

    /// <summary>Loop bounds of the TD_8_4_3 cases; FOUR is 4.</summary>
    public static class NumberConstants
    {
        public const int FOUR = 4;
    }

    /// <summary>
    /// Result and description indices of the 12 W guaranteed-power case: _N is N, and neg1 is -1,
    /// the "no capture index" value UpdateTestDesc takes by default.
    /// </summary>
    public static class CollectionEnum
    {
        public const int neg1 = -1;
        public const int _1 = 1;
        public const int _2 = 2;
        public const int _3 = 3;
        public const int _4 = 4;
        public const int _5 = 5;
        public const int _6 = 6;
        public const int _7 = 7;
        public const int _8 = 8;
        public const int _9 = 9;
        public const int _10 = 10;
        public const int _11 = 11;
        public const int _12 = 12;
        public const int _13 = 13;
        public const int _14 = 14;
        public const int _15 = 15;
        public const int _16 = 16;
        public const int _17 = 17;
        public const int _18 = 18;
        public const int _19 = 19;
        public const int _20 = 20;
        public const int _21 = 21;
    }

    /// <summary>
    /// Numbers of the 12 W guaranteed-power case. _N and Value_N are N (Value_14_4 is 14.4, a load
    /// in ohms); Const_500milei is 500 ms, given in seconds as RTDataManager.GetAverageValue takes
    /// its averaging interval.
    /// </summary>
    public static class QIConstants
    {
        public const int _1 = 1;
        public const int _5 = 5;
        public const int _9 = 9;
        public const int _10 = 10;
        public const double Value_14_4 = 14.4;
        public const double Value_16 = 16;
        public const double Value_27 = 27;
        public const double Value_42 = 42;
        public const double Value_82 = 82;
        public const double Value_120 = 120;
        public const double Value_240 = 240;
        public const double Const_500milei = 0.5;
    }
}
