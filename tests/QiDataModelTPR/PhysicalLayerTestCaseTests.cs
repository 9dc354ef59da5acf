using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataModelTPR;
using QiDataModelTPR.MPPTestCases.Communication_Physical_Layer_requirements;
using QiDataModelTPR.TestExecutionFiles;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Communication_Physical_layer_requirements;
using QiDataResultsModel;
using Xunit;

namespace Tests.QiDataModelTPR
{
    [Collection("FWHost")]
    public class PhysicalLayerTestCaseTests
    {
        public PhysicalLayerTestCaseTests()
        {
            // The validation helper sorts the capture and the results read the mode through the host.
            if (FWAppObj.FWHost == null)
            {
                FWAppObj.FWHost = new Host("C3:TPR");
                FWAppObj.FWHost.ConfigurationFile.CreateCFGFile();
            }
        }

        // A 128kHz power transfer phase followed by a 360kHz one with a CE packet: communication is
        // established, so the first sub-step passes (the load steps are not in the capture).
        [Theory]
        [InlineData(typeof(TD_1_10_1_MPP_PTX_ASK_DEMOD_CAP))]
        [InlineData(typeof(TD_1_10_1_MPP_PTX_ASK_DEMOD_ILOAD))]
        public void The360kHzPhaseAfterThe128kHzPhaseEstablishesCommunication(Type testClass)
        {
            QIvalidationhelper capture = new QIvalidationhelper(new List<iMsg>());
            capture.QIPhaseControl.Add(Phase(Phase_Type.PT128, 0, MsgType.Configuration, 0.10));
            capture.QIPhaseControl.Add(Phase(Phase_Type.PT360, 1, MsgType.Control_Error, 0.50));
            QITestResult result = new QITestResult("TD_1_10_1", 0);

            testClass.GetMethod("ValidateSubtest").Invoke(Activator.CreateInstance(testClass), new object[] { result, capture });

            Assert.Equal(TestResult.PASS, result.TestList[0].TestResult);
        }

        // The ID phase's ASK packets all carry the expected preamble: the passing preamble check is
        // reported right after the load step, and a missing ID phase is not reported as passed.
        [Theory]
        [InlineData(typeof(MPP_PTX_PHY_ASK_PREAMBLE_SHORT), Phase_Type.ID_Config_INDEX, MsgType.Configuration, Phase_Type.POWER_TRANSFER_INDEX, 10)]
        [InlineData(typeof(MPP_PTX_PHY_ASK_PREAMBLE_LONG), Phase_Type.Identification_And_Configuration_Phase, MsgType.NONE, Phase_Type.Power_transfer_Phase, 26)]
        public void PassingAskPreambleCheckIsReported(Type testClass, Phase_Type idPhase, MsgType idPacket, Phase_Type ptPhase, int preamble)
        {
            QITestResult withId = ValidatePreamble(testClass, Phase(idPhase, 0, idPacket, 0.10, preamble), Phase(ptPhase, 1, MsgType.Extended_Control_Error, 0.50));
            QITestResult withoutId = ValidatePreamble(testClass, Phase(ptPhase, 1, MsgType.Extended_Control_Error, 0.50));

            Assert.Contains("ID Phase", withId.TestList[1].TestName, StringComparison.OrdinalIgnoreCase);
            Assert.Equal(TestResult.PASS, withId.TestList[1].TestResult);
            Assert.NotEqual(TestResult.PASS, withoutId.TestList[1].TestResult);
        }

        private static QITestResult ValidatePreamble(Type testClass, params QIPhaseControl[] phases)
        {
            QIvalidationhelper capture = new QIvalidationhelper(new List<iMsg>());
            capture.QIPhaseControl.AddRange(phases);
            TCExecutionAbstract testcase = (TCExecutionAbstract)Activator.CreateInstance(testClass);
            testcase.testCase = new TestCaseDetails { m_TestDetailsfromSpecVersion = new TestChangeData("TD_1_10_3", "", "", "") };
            QITestResult result = new QITestResult("TD_1_10_3", 0);
            testcase.ValidateSubTest(result, capture);
            return result;
        }

        private static QIPhaseControl Phase(Phase_Type type, int index, MsgType packet, double start, int preamble = 0)
        {
            QIPhaseControl phase = new QIPhaseControl { PhaseType = type, index = index };
            phase.qIMsgs.Add(new QIMsg { msgType = packet, msgCategory = MsgCategory.PRU, PreambleCount = preamble, dStartTime = start, dStopTime = start + 0.01, iMsgInd = index });
            return phase;
        }
    }
}
