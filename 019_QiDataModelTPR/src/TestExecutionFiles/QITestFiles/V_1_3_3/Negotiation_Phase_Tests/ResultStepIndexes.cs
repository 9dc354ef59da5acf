namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    // QITestResult takes, after its title, the index of the step in the result tree; it keeps
    // no use of it. The neighbouring tests pass the plain numbers 1, 2, 3 for their steps in the
    // order they make them, so each name here takes its number in that order.

    /// <summary>Step indexes of the S10 ACK tests.</summary>
    public enum TestStep
    {
        StepNegoResult = 1,
        StepPacketSequence = 2,
        StepSpecReq = 3,
        StepResponse = 4
    }
}
