namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Power_Transfer_Phase_Tests
{
    // QITestResult takes, after its title, the index of the step in the result tree; it keeps
    // no use of it. The neighbouring tests pass the plain numbers 1, 2, 3 for their steps in the
    // order they make them, so each name here takes its number in that order.

    /// <summary>Step indexes of the S11 RNG tests.</summary>
    public enum ControlResult
    {
        Power_Transfer_Phase = 1,
        Verify1stSRQenResponse = 2,
        VerifySequences = 3,
        VerifySRQenResponse = 4,
        VerifySRQfskResponse = 5
    }
}
