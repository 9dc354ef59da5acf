namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Ping_Phase_Tests
{
    /// <summary>
    /// Where a description passed to QITestResult.UpdateTestDesc goes (its index argument, which
    /// UpdateTestDesc does not read).
    /// </summary>
    public enum LOGS
    {
        /// <summary>The selected test's log, tied to no packet: the -1 the neighbouring tests pass.</summary>
        LogSelected = -1
    }
}
