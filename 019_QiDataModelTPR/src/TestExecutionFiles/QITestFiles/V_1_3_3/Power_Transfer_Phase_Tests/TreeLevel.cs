namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Level of a sub-result in a test's result tree, passed as the QITestResult index. The
    /// neighbouring tests pass the same steps as the plain numbers 1, 2 and 3.
    /// </summary>
    public enum TreeLevel
    {
        Level_1 = 1,
        Level_2 = 2,
        Level_3 = 3
    }
}
