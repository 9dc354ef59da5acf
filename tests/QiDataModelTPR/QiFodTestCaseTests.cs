using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AppFrameWork;
using LordeLix;
using QiDataModelTPR;
using QiDataModelTPR.QITestCasesV_1_3_2;
using QiDataResultsModel;
using Xunit;

namespace Tests.QiDataModelTPR
{
    [Collection("FWHost")]
    public class QiFodTestCaseTests
    {
        public QiFodTestCaseTests()
        {
            // The test cases and their helpers read the shared host state, made for the running host's mode.
            if (FWAppObj.FWHost == null)
            {
                FWAppObj.FWHost = new Host("C3:TPR");
                FWAppObj.FWHost.ConfigurationFile.CreateCFGFile();
            }
        }

        /// <summary>A capture of the given packets, split into the given phases.</summary>
        private static QIvalidationhelper Capture(params QIPhaseControl[] phases)
        {
            QIvalidationhelper capture = new QIvalidationhelper(new List<iMsg>());
            for (int i = 0; i < phases.Length; i++)
            {
                phases[i].index = i;
                capture.qIMsgs.AddRange(phases[i].qIMsgs);
            }
            capture.QIPhaseControl.AddRange(phases);
            return capture;
        }

        private static QIPhaseControl Phase(Phase_Type type, params QIMsg[] packets)
        {
            QIPhaseControl phase = new QIPhaseControl { PhaseType = type };
            phase.qIMsgs.AddRange(packets);
            return phase;
        }

        private static QIMsg Packet(MsgType type, params QIMsgElement[] fields)
        {
            QIMsg packet = new QIMsg { msgType = type, msgCategory = MsgCategory.RPP, iMsgElements = new List<QIMsgElement>() };
            packet.iMsgElements.AddRange(fields);
            return packet;
        }

        /// <summary>Runs the call and answers each prompt it shows with OK, as the operator would.</summary>
        private static void AnswerPrompts(Action call)
        {
            Task run = Task.Run(call);
            DateTime giveUp = DateTime.Now.AddSeconds(30);
            while (!run.Wait(50))
            {
                Assert.True(DateTime.Now < giveUp, "the test case still waits for an answer");
                WebUIMessage shown = FWAppObj.FWHost.UIMessage;
                WebUIMessageReply reply = FWAppObj.FWHost.UIMessageResponse;
                if (shown != null && shown.IsValid && reply != null && !reply.HasResponse)
                {
                    reply.ResponseButton = ResponseButton.OK;
                    reply.HasResponse = true;
                }
            }
        }

        // The FOD-mode packet is sent without its value field: the check grades it like a value
        // out of range (the copy's own verdict for that), instead of passing it or failing on the
        // description line.
        [Theory]
        [InlineData(typeof(TD_10_2_3_MP_TX_PREF_FOD_MP_TC4), TestResult.SKIPPED)]
        [InlineData(typeof(TD_10_2_4_MP_TX_PREF_FOD_MP_TC3a), TestResult.SKIPPED)]
        [InlineData(typeof(TD_10_2_4_MP_TX_PREF_FOD_MP_TC4a), TestResult.FAIL)]
        [InlineData(typeof(TD_10_2_4_MP_TX_PREF_FOD_MP_TC5a), TestResult.Blocked)]
        [InlineData(typeof(TD_10_2_4_MP_TX_PREF_FOD_MP_TC6a), TestResult.Error)]
        public void FodPacketWithoutItsValueIsGradedAsOutOfRange(Type testCase, TestResult outOfRange)
        {
            QIvalidationhelper capture;
            if (testCase == typeof(TD_10_2_3_MP_TX_PREF_FOD_MP_TC4))
                capture = Capture(Phase(Phase_Type.Negotiation_phase, Packet(MsgType.QIchargeStatus),
                    Packet(MsgType.QIdigitalPing, new QIMsgElement(MsgDecodedEnum.PingMode, 0, 0))));
            else if (testCase == typeof(TD_10_2_4_MP_TX_PREF_FOD_MP_TC3a))
                capture = Capture(Phase(Phase_Type.InitialPowerTransfer, Packet(MsgType.Unknown),
                    Packet(MsgType.FOD_Status, new QIMsgElement(MsgDecodedEnum.FDTQFactor, 0, 0))));
            else if (testCase == typeof(TD_10_2_4_MP_TX_PREF_FOD_MP_TC4a))
                capture = Capture(Phase(Phase_Type.Negotiation_phase,
                    Packet(MsgType.General_Request, new QIMsgElement(MsgDecodedEnum.RequestID, 0, 0))));
            else if (testCase == typeof(TD_10_2_4_MP_TX_PREF_FOD_MP_TC5a))
                capture = Capture(Phase(Phase_Type.Negotiation_phase,
                    Packet(MsgType.FOD_Response, new QIMsgElement(MsgDecodedEnum.QI_ExtensionPacketType, 1, 1))));
            else
                capture = Capture(Phase(Phase_Type.PTTransferPhase,
                    Packet(MsgType.End_Power_Transfer, new QIMsgElement(MsgDecodedEnum.DigPingDecodedMsg, 0, 0))));
            iTestCase fodTest = (iTestCase)Activator.CreateInstance(testCase);
            fodTest.qIvalidationhelpers.Add(capture);
            QITestResult result = new QITestResult("FOD_MP", 0);

            testCase.GetMethod("ValidateTest", new[] { typeof(QIvalidationhelper), typeof(QITestResult) }).Invoke(fodTest, new object[] { capture, result });

            QITestResult packets = result.TestList.Find(t => t.TestName.EndsWith("Verify FOD data packets"));
            Assert.NotNull(packets);
            Assert.Equal(outOfRange, packets.TestResult);
        }

        // A medium power (EPP) unit runs the test; it is not marked not applicable as if it were
        // a base power unit.
        [Theory]
        [InlineData(typeof(TD_10_2_4_MP_TX_PREF_FOD_MP_TC4a))]
        [InlineData(typeof(TD_10_2_4_MP_TX_PREF_FOD_MP_TC5a))]
        [InlineData(typeof(TD_10_2_4_MP_TX_PREF_FOD_MP_TC6a))]
        public void MediumPowerUnitRunsTheTest(Type testCase)
        {
            DutProfile profile = QIHelper._dutProfile;
            try
            {
                QIHelper._dutProfile = DutProfile.EPP;
                iTestCase fodTest = (iTestCase)Activator.CreateInstance(testCase);
                // Not selected: the run stops after the probe prompt, before the tester is driven.
                fodTest.testCase = new TestCaseDetails();

                AnswerPrompts(() => fodTest.ExecuteTestcase());

                Assert.DoesNotContain("not Applicable", fodTest.testCase.TestResultObject.TestDesc);
            }
            finally
            {
                QIHelper._dutProfile = profile;
            }
        }
    }
}
