namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    // QITestResult takes, after its title, the index of the step in the result tree; it keeps
    // no use of it. The neighbouring tests pass the plain numbers 1, 2, 3 for their steps in the
    // order they make them, so each name here takes its number in that order.

    /// <summary>Step indexes of the S11 OPT tests.</summary>
    public enum SubTestcase
    {
        RP_1 = 1,
        PROP_8 = 2,
        ID_PACKET = 3
    }

    /// <summary>Step indexes of the S11 DTL tests (passed without a cast).</summary>
    public static class TestStepIndex
    {
        public const int VefifyPowerTransfer = 1;
        public const int VerifyAnalogPckt = 2;
        public const int VerifyInsertedPackets = 3;
        public const int VerifyResponseofAnalogPckt = 4;
    }

    /// <summary>Step indexes of the S13 ADT tests (passed without a cast).</summary>
    public static class TestResultdataTss
    {
        public const int Power_Transfer_Manuf_Proprieatry = 1;
        public const int ValidatemsgType = 2;
        public const int ValidatePreamble = 3;
    }

    /// <summary>
    /// Step indexes of the S13 CAL and RP0 tests (passed without a cast): the summary step, then
    /// the sub-steps; the validation step comes where the second sub-step would.
    /// </summary>
    public static class QITestLevel
    {
        public const int TestSummary = 1;
        public const int SubTest1 = 2;
        public const int SubTest2 = 3;
        public const int Validation = 3;
    }

    /// <summary>Step indexes of the S11 EPT and ILL tests.</summary>
    public static class QITestResultTypeEnum
    {
        public const int CreateNewTestCase = 1;
        public const int TestValueInfo = 2;
        public const int TestValueFailinfo = 3;
    }
}
