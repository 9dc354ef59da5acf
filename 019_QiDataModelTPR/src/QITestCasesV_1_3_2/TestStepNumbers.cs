namespace QiDataModelTPR
{
    /// <summary>
    /// Step numbers that test cases pass as the second argument of QITestResult. Each value is the
    /// number in its name (TS1 is 1); QITestResult keeps none of them.
    /// </summary>
    public enum ValidateTestCase_TestSteps
    {
        TS1 = 1,
        TS2 = 2,
        TS3 = 3,
        TS4 = 4,
    }

    /// <summary>Sub-test numbers, as ValidateTestCase_TestSteps: TESTCASE1 is 1.</summary>
    public enum SubTestType
    {
        TESTCASE1 = 1,
        TESTCASE2 = 2,
        TESTCASE3 = 3,
    }

    /// <summary>Result collection indices, as ValidateTestCase_TestSteps: C01 is 1.</summary>
    public enum TestCollInd
    {
        C01 = 1,
        C02 = 2,
        C03 = 3,
    }
}
