using AppFrameWork;
using QiDataModelTPR;
using QiDataResultsModel;
using Xunit;

namespace Tests.QiDataModelTPR
{
    public partial class QiTestCaseTests
    {
        /// <summary>Validates the capture through the named 1.3.2 configuration/negotiation case, set up as the engine sets it up.</summary>
        private static QITestResult ValidateCfgNegCase(string className, QIvalidationhelper capture)
        {
            iTestCase testCase = (iTestCase)System.Activator.CreateInstance(typeof(QI_TesterCommCfg).Assembly.GetType("QiDataModelTPR.QITestCasesV_1_3_2." + className));
            testCase.testCase = new TestCaseDetails();
            testCase.qIvalidationhelpers.Add(capture);
            testCase.ValidateTest();
            return testCase.testCase.TestResultObject;
        }

        // The tester's Signal Strength packet with payload 226 follows the identification packet
        // in a phase of its own: the packet passes and T_terminate is measured.
        [Fact]
        public void CfgIll002GradesTheInjectedSignalStrengthPacket()
        {
            QITestResult result = ValidateCfgNegCase("TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_002", Capture(
                Phase(Phase_Type.Identification_And_Configuration_Phase, MsgType.Identification),
                Phase(Phase_Type.Black_Packet, Packet(MsgType.SigStrength, 1.0, new QIMsgElement(MsgDecodedEnum.proprietary_parameters, 226, 226)))));

            Assert.Equal(TestResult.PASS, result.TestList.Find(t => t.TestName == "TD_8_2_6 : Verify Signal Strength packet")?.TestResult);
            Assert.Contains(result.TestList, t => t.TestName == "TD_8_2_6 : Measure T_terminate");
        }

        // A PCH packet whose hold-off field is not decoded: the PCH step fails and the Ext bit and
        // T_terminate steps are still graded.
        [Fact]
        public void CfgIll006GradesAPchPacketWithoutItsHoldOffField()
        {
            QITestResult result = ValidateCfgNegCase("TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_006", Capture(
                Phase(Phase_Type.Identification_And_Configuration_Phase, MsgType.Identification, MsgType.Power_Control_Hold_off)));

            Assert.Equal(TestResult.FAIL, result.TestList.Find(t => t.TestName == "TD_8_2_6 : Verify PCH packet")?.TestResult);
            Assert.Contains(result.TestList, t => t.TestName == "TD_8_2_6 : Verify Ext bit field");
            Assert.Contains(result.TestList, t => t.TestName == "TD_8_2_6 : Measure T_terminate");
        }

        // Configuration, negotiation, then control error packets in the power transfer phase: the
        // control error step passes.
        [Fact]
        public void NegTim001FindsControlErrorsInThePowerTransferPhase()
        {
            QITestResult result = ValidateCfgNegCase("TD_8_3_10_TEST_PTX_CPX_NEG_S07_TIM_001", Capture(
                Phase(Phase_Type.Identification_And_Configuration_Phase, MsgType.Identification, MsgType.Configuration),
                Phase(Phase_Type.Negotiation_phase, MsgType.Specific_Request),
                Phase(Phase_Type.Power_transfer_Phase, MsgType.Control_Error, MsgType.Control_Error)));

            Assert.Equal(TestResult.PASS, result.TestList.Find(t => t.TestName == "TD_8_3_10 : Verify Control Error packet")?.TestResult);
        }
    }
}
