namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Timeouts in seconds, as their names give them: wait timeouts, and limits added to packet
    /// start times (which are in seconds).
    /// </summary>
    public static class TimeoutDuration
    {
        public const int _1_SecTimeout = 1;
        public const int _3_SecsTimeout = 3;
        public const int _5_SecsTimeout = 5;
        public const int _10_Sec_Timeout = 10;
        public const int _60_Sec_Timeout = 60;
    }
}
