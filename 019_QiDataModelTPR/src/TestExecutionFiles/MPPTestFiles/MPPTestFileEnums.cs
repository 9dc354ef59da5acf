namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles
{
    /// <summary>
    /// Row order of the sub-results that the extended data stream cases add; the member names give
    /// the indent level passed to QITestResult.
    /// </summary>
    public enum TESTITERATION
    {
        ONE = 1,
        TWO = 2,
        THREE = 3,
        FOUR = 4,
        FIVE = 5,
        SIX = 6,
        SEVEN = 7,
        EIGHT = 8
    }
}

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles
{
    /// <summary>
    /// Message header IDs of tester assertions and their elements; each value is the ID its name
    /// carries (MSGHDRMSGID_0xFFF is the load-set-done assertion 0x0FFF).
    /// </summary>
    public enum MSGHDRMSGIDS
    {
        MSGHDRMSGID_0217 = 0x0217,
        MSGHDRMSGID_02C7 = 0x02C7,
        MSGHDRMSGID_0xFFF = 0x0FFF
    }
}

namespace QiDataResultsModel
{
    /// <summary>
    /// Row of a sub-result in the result list; the value is the indent level given to
    /// QITestResult, counted from the first row as 1.
    /// </summary>
    public enum ListViewItemOrderEnum
    {
        FirstRow = 1,
        SecondRow = 2,
        ThirdRow = 3,
        FourthRow = 4,
        FifthRow = 5,
        SixthRow = 6,
        SeventhRow = 7,
        EighthRow = 8,
        NinthRow = 9
    }
}

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles
{
    /// <summary>
    /// Sub-result rows of the ASK demodulation power-mode cases; each value is the indent level
    /// the cases hand to QITestResult as it is.
    /// </summary>
    public static class SubTestResultEnum
    {
        public const int Test_1 = 1;
        public const int Test_2 = 2;
    }
}
