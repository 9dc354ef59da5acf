using AppFrameWork;
using QiDataModelTPR;
using QiDataModelTPR.TestExecutionFiles;
using QiDataResultsModel;
using Xunit;

namespace Tests.QiDataModelTPR
{
    public partial class QiTestCaseTests
    {
        /// <summary>Validates the capture with the named (internal) test case class, built as the engine builds it.</summary>
        private static QITestResult PngCfgValidate(string className, QIvalidationhelper capture)
        {
            object instance = System.Activator.CreateInstance(typeof(QI_TesterCommCfg).Assembly.GetType("QiDataModelTPR." + className, true));
            TestCaseDetails details = new TestCaseDetails { m_TestDetailsfromSpecVersion = new TestChangeData("TD_8", "", "", "") };
            if (instance is iTestCase testCase)
            {
                testCase.testCase = details;
                testCase.qIvalidationhelpers.Add(capture);
                testCase.ValidateTest();
            }
            else
            {
                TCExecutionAbstract execution = (TCExecutionAbstract)instance;
                execution.testCase = details;
                execution.qIvalidationhelpers.Add(capture);
                execution.ValidateTest();
            }
            return details.TestResultObject;
        }

        // The tester sends the Negotiation packet (request 0) and the next digital ping follows
        // 10 ms after it: T-terminate is within 28 ms, so the case passes.
        [Theory]
        [InlineData("QITestCasesV_1_3_2.TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_006")]
        [InlineData("TestExecutionFiles.QITestFiles.V_1_3_3.Ping_Phase_Tests.TEST_PTX_CPX_PNG_S01_ILL_006")]
        public void NegotiationPacketEndedInTimePasses(string className)
        {
            QIvalidationhelper capture = Capture(Phase(Phase_Type.Power_transfer_Phase,
                Packet(MsgType.Renegotiate, 1.0, new QIMsgElement(MsgDecodedEnum.Request, 0, 0)),
                Packet(MsgType.DPING, 1.02)));

            QITestResult result = PngCfgValidate(className, capture);

            Assert.Equal(TestResult.PASS, result.TestResult);
        }

        // The power transfer phase holds one CE packet and one received power packet: the second
        // CE check fails, as only CE packets count.
        [Fact]
        public void PowerTransferWithOneCePacketFailsTheSecondCeCheck()
        {
            QITestResult result = PngCfgValidate("QITestCasesV_1_3_2.TD_8_2_13_TEST_PTX_CPX_CFG_S05_BPX_001",
                Capture(Phase(Phase_Type.Power_transfer_Phase, MsgType.Control_Error, MsgType._8_bit_Received_Power)));

            QITestResult secondCe = result.TestList.Find(t => t.TestName.EndsWith("Verify Second CE "));
            Assert.NotNull(secondCe);
            Assert.Equal(TestResult.FAIL, secondCe.TestResult);
        }
    }
}
