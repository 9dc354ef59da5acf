namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_1.Authentication_Tests
{
    /// <summary>
    /// Result ids the authentication content tests pass to QITestResult.UpdateTestDesc as its
    /// index argument (passed without a cast; UpdateTestDesc does not read it).
    /// </summary>
    public static class TestResultID
    {
        public const int CUSTOM_1000 = 1000;
    }
}
