using System.Collections.Generic;
using AppFrameWork;
using QiDataModelTPR;
using QiDataModelTPR.MPPTestCases.Cloak_Phase_Test;
using QiDataModelTPR.MPPTestCases.Communication_Protocol_requirements.Ping_and_Identification_Phase;
using QiDataResultsModel;
using Xunit;

namespace Tests.QiDataModelTPR
{
    [Collection("FWHost")]
    public class MppTestCaseTests
    {
        public MppTestCaseTests()
        {
            // The test cases and their helpers read the shared host state, made for the running host's mode.
            if (FWAppObj.FWHost == null)
            {
                FWAppObj.FWHost = new Host("C3:TPR");
                FWAppObj.FWHost.ConfigurationFile.CreateCFGFile();
            }
        }

        /// <summary>A capture already split into phases, as the validation gets it.</summary>
        private static QIvalidationhelper Capture(params QIPhaseControl[] phases)
        {
            QIvalidationhelper capture = new QIvalidationhelper(new List<iMsg>());
            for (int i = 0; i < phases.Length; i++)
                phases[i].index = i;
            capture.QIPhaseControl.AddRange(phases);
            return capture;
        }

        private static QIPhaseControl Phase(Phase_Type type, params QIMsg[] packets)
        {
            QIPhaseControl phase = new QIPhaseControl { PhaseType = type };
            phase.qIMsgs.AddRange(packets);
            return phase;
        }

        private static QIMsg Packet(MsgType type, MsgCategory category = MsgCategory.RPP, params QIMsgElement[] fields)
        {
            QIMsg packet = new QIMsg { msgType = type, msgCategory = category, iMsgElements = new List<QIMsgElement>() };
            packet.iMsgElements.AddRange(fields);
            return packet;
        }

        // An SRQ/cloak request that carries the 500 ms cloak delay passes its check, and that
        // passing check is part of the result.
        [Fact]
        public void EnterCloakReportsThePassingCloakDelayCheck()
        {
            QIMsg srq = Packet(MsgType.MSGTYPE_RXSIGNAL_SRQSENT, MsgCategory.RPP,
                new QIMsgElement(MsgDecodedEnum.MSG_RX_SRQ_SSP, 245, 245),
                new QIMsgElement(MsgDecodedEnum.MSG_SSP_LOW_CLOAK_DELAY_CONTROL, 5, 0.5));
            QIvalidationhelper capture = Capture(
                Phase(Phase_Type.Negotiations, Packet(MsgType.MSGTYPE_QIANY_FROM_RX)),
                Phase(Phase_Type.Negotiations, Packet(MsgType.MSGTYPE_QIANY_FROM_RX), srq));
            QITestResult result = new QITestResult("TD_1_12_1", 0);

            new TD_1_12_1_MPP_PTX_CPX_CLOAK_ENTER_CLOAK().ValidateSubtest(result, capture);

            QITestResult delay = result.TestList.Find(t => t.TestName == "TD_1_12_1: Verify SRQ/cloakl delay");
            Assert.NotNull(delay);
            Assert.Equal(TestResult.PASS, delay.TestResult);
        }

        // The identification test grades the packets of the ID and configuration phase: here the
        // configuration packet is ACKed there.
        [Fact]
        public void IdentificationTc3GradesTheIdentificationPhase()
        {
            QIvalidationhelper capture = Capture(
                Phase(Phase_Type.Ping_Phase, Packet(MsgType.Signal_Strength)),
                Phase(Phase_Type.Identification_And_Configuration_Phase, Packet(MsgType.Configuration), Packet(MsgType.ACK, MsgCategory.RESPONSE)));
            QITestResult result = new QITestResult("TD_1_10_2_3", 0);

            new TD_1_10_2_3_MPP_PTX_CPX_PNG_RX_IDENTIFICATION_TC3().ValidateSubtest(result, capture);

            QITestResult ack = result.TestList.Find(t => t.TestName == "TD_1_10_2_3 : Verify MPP ACK FSK pattern");
            Assert.NotNull(ack);
            Assert.Equal(TestResult.Compliant, ack.TestResult);
        }
    }
}
