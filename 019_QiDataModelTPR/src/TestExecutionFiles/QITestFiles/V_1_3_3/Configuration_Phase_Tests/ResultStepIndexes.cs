namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    // QITestResult takes, after its title, the index of the step in the result tree; it keeps
    // no use of it. The neighbouring tests pass the plain numbers 1, 2, 3 for their steps in the
    // order they make them, so each name here takes its number in that order.

    /// <summary>Step indexes of the S03 ILL PCH tests.</summary>
    public enum subtestnumbers
    {
        test1 = 1,
        test2 = 2,
        test3 = 3
    }

    /// <summary>Step indexes of the S03 ILL Prop/1e tests (passed without a cast).</summary>
    public static class SubtestEnum
    {
        public const int Illegal_Pkt_Status = 1;
        public const int IDENTIFICATION_PKT = 2;
        public const int T_TERMINATE = 3;
    }

    /// <summary>Step indexes of the S03 ILL WPID tests.</summary>
    public enum ValidationTestcases
    {
        VERIFY_EXPECTED_PKTS = 1,
        VERIFY_EXT_PKT = 2,
        VERIFY_T_TERMINATE = 3
    }

    /// <summary>Step indexes of the S03 ILL Prop/6 tests (passed without a cast).</summary>
    public static class TestPointResultTypeEnum
    {
        public const int TEST_RESULT = 1;
        public const int TEST_EXT_BIT_POINT = 2;
        public const int TEST_TTERMINATE_POINT = 3;
    }

    /// <summary>
    /// First step of the S04 ILL data stream tests: the step that must pass, given where the
    /// second step is passed as 2; the tests also give it as the status element's step.
    /// </summary>
    public enum COMPLIANCE
    {
        MANDATORY = 1
    }
}
