using System;
using AppFrameWork;
using QiDataModelTPR;
using QiDataModelTPR.TestExecutionFiles;
using QiDataResultsModel;
using Xunit;

namespace Tests.QiDataModelTPR
{
    public partial class QiTestCaseTests
    {
        /// <summary>Validates the capture with the named TD_8_1_6 ping-reset case (not public), as the engine does.</summary>
        private static QITestResult ValidateSxfRst(string testClass, QIvalidationhelper capture)
        {
            object testCase = Activator.CreateInstance(typeof(iTestCase).Assembly.GetType("QiDataModelTPR." + testClass, true));
            TestCaseDetails details = new TestCaseDetails { m_TestDetailsfromSpecVersion = new TestChangeData("TD_8_1_6", "", "", "") };
            if (testCase is TCExecutionAbstract execution)
            {
                execution.testCase = details;
                execution.qIvalidationhelpers.Add(capture);
                execution.ValidateTest();
            }
            else
            {
                iTestCase validation = (iTestCase)testCase;
                validation.testCase = details;
                validation.qIvalidationhelpers.Add(capture);
                validation.ValidateTest();
            }
            return details.TestResultObject;
        }

        // The tester sends a data packet right after the ID packet and the BSUT then detaches:
        // the data-packet step keeps its not-determined verdict instead of passing.
        [Fact]
        public void SxfRst001DataPacketAfterIdIsNotPassed()
        {
            QIMsg data = Packet(MsgType.Unknown, 1.02);
            data.msgCategory = MsgCategory.Data;
            QITestResult result = ValidateSxfRst("TestExecutionFiles.QITestFiles.V_1_3_3.Ping_Phase_Tests.TEST_PTX_CPX_PNG_SXF_RST_001", Capture(
                Phase(Phase_Type.Power_transfer_Phase, Packet(MsgType.Identification, 1.0), data),
                Phase(Phase_Type.Power_Save_Phase, Packet(MsgType.CC, 1.1))));

            QITestResult dataStep = result.TestList.Find(t => t.TestName.EndsWith("Verify not to send data packets after ID packet"));
            Assert.NotNull(dataStep);
            Assert.Equal(TestResult.FAIL_INCONCLUSIVE, dataStep.TestResult);
        }

        // The negotiation phase holds no guaranteed-power negotiate packet: the timing step is
        // reported as not determinable instead of the validation stopping with no step.
        [Fact]
        public void SxfRst002NegotiationWithoutNegotiatePacketIsReported()
        {
            QITestResult result = ValidateSxfRst("QITestCasesV_1_3_2.TD_8_1_6_TEST_PTX_CPX_PNG_SXF_RST_002", Capture(
                Phase(Phase_Type.Identification_And_Configuration_Phase, Packet(MsgType.Configuration, 1.0)),
                Phase(Phase_Type.Negotiation_phase, Packet(MsgType.NONE, 4.0))));

            QITestResult timing = result.TestList.Find(t => t.TestName.StartsWith("TD_8_1_6 : Verify not to send data packets after CFG packet"));
            Assert.NotNull(timing);
            Assert.Equal(TestResult.CouldntDetermine, timing.TestResult);
        }

        // The tester sends a data packet right after the GRQ/cap packet and power transfer
        // follows: the data-packet step keeps its verdict instead of passing.
        [Fact]
        public void SxfRst003DataPacketAfterGrqCapIsNotPassed()
        {
            QITestResult result = ValidateSxfRst("QITestCasesV_1_3_2.TD_8_1_6_TEST_PTX_CPX_PNG_SXF_RST_003", Capture(
                Phase(Phase_Type.Negotiation_phase, Packet(MsgType.Request, 1.0, new QIMsgElement(MsgDecodedEnum.GRQ_CAP, 49, 49)), Packet(MsgType.Data, 1.05)),
                Phase(Phase_Type.Power_transfer_Phase, Packet(MsgType.ErrEvent, 2.0))));

            QITestResult dataStep = result.TestList.Find(t => t.TestName == "TD_8_1_6 : Verify not to send data packets after GRQ/cap packet");
            Assert.NotNull(dataStep);
            Assert.Equal(TestResult.Regression_WOW, dataStep.TestResult);
        }

        // The tester's last data packet starts 3 s after the configuration packet, inside the
        // 2.5-3.5 s window: the step passes.
        [Fact]
        public void SxfRst004DataStopInsideTheWindowPasses()
        {
            QITestResult result = ValidateSxfRst("QITestCasesV_1_3_2.TD_8_1_6_TEST_PTX_CPX_PNG_SXF_RST_004", Capture(
                Phase(Phase_Type.Identification_And_Configuration_Phase, Packet(MsgType.Configuration, 1.0)),
                Phase(Phase_Type.Power_transfer_Phase, Packet(MsgType.Data, 4.01), Packet(MsgType.ErrEvent, 4.2))));

            QITestResult timing = result.TestList.Find(t => t.TestName.StartsWith("TD_8_1_6 : Verify not to send data packets after CFG packet"));
            Assert.NotNull(timing);
            Assert.Equal(TestResult.PASS, timing.TestResult);
        }
    }
}
