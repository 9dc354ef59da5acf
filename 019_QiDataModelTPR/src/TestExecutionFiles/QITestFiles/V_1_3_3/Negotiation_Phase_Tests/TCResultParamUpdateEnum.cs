namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    /// <summary>
    /// What a description passed to QITestResult.UpdateTestDesc refers to (passed without a cast
    /// as its index argument, which UpdateTestDesc does not read).
    /// </summary>
    public static class TCResultParamUpdateEnum
    {
        /// <summary>A plain result description, tied to no packet: the -1 the neighbouring tests pass.</summary>
        public const int TT_TEST_RESULT_DESC = -1;
    }
}
