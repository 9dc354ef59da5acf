using System.Collections.Generic;
using AppFrameWork;
using QiDataModelTPR;
using QiDataModelTPR.MPP_Development.MPPTestCases.PowerTransferPhase;
using QiDataModelTPR.MPPTestCases.PowerTransferPhase;
using QiDataResultsModel;
using Xunit;

namespace Tests.QiDataModelTPR
{
    [Collection("FWHost")]
    public class PowerTransferTestCaseTests
    {
        public PowerTransferTestCaseTests()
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

        private static QIMsg Packet(MsgType type, params QIMsgElement[] fields)
        {
            QIMsg packet = new QIMsg { msgType = type, msgCategory = MsgCategory.RPP, iMsgElements = new List<QIMsgElement>() };
            packet.iMsgElements.AddRange(fields);
            return packet;
        }

        // One CEV after the load ramp, then the LPT 3000 later: the power signal was removed, but
        // too late, so the Ttimeout subtest fails while the removal subtest stays passed.
        [Fact]
        public void XceTimeoutReportsTheTimeoutApartFromThePowerRemoval()
        {
            QIMsg cev = Packet(MsgType.CEV);
            cev.iMsgInd = 2;
            QIMsg lpt = Packet(MsgType.LPT);
            lpt.dStopTime = 3000000;
            QIvalidationhelper capture = Capture(Phase(Phase_Type.Power_transfer_Phase, cev), Phase(Phase_Type.BSUT_Power_Signal, lpt));
            capture.FWassersionMsgs.Add(new AssersionMsg { msgType = MsgType.Load_Ramp_End, iMsgInd = 1 });
            QITestResult result = new QITestResult("TD_1_11_18_1", 0);

            new TD_1_11_18_1_MPP_PTX_CPX_POW_XCE_TIMEOUT().ValidateSubtest(result, capture);

            QITestResult removal = result.TestList.Find(t => t.TestName == "TD_1_11_18_1 : Verify BSUT removed Power Signal");
            QITestResult timeout = result.TestList.Find(t => t.TestName == "TD_1_11_18_1 : Verify Ttimeout for Last XCE packet");
            Assert.Equal(TestResult.PASS, removal.TestResult);
            Assert.NotNull(timeout);
            Assert.Equal(TestResult.FAIL, timeout.TestResult);
        }

        // A signal strength of 0 in the negotiation means power settled, so the renegotiation is
        // looked at next.
        [Fact]
        public void TnegTransitionTimeoutGoesOnToRenegotiationOnceSettled()
        {
            QIvalidationhelper capture = Capture(
                Phase(Phase_Type.S1_Phase, Packet(MsgType.Extended_Identification)),
                Phase(Phase_Type.S1_Phase, Packet(MsgType.Extended_Identification)),
                Phase(Phase_Type.Negotiation_phase, Packet(MsgType.Signal_Strength, new QIMsgElement(MsgDecodedEnum.SSSigStrength, 0, 0))),
                Phase(Phase_Type.Re_negotiation, Packet(MsgType.ConfigExtended)));
            QITestResult result = new QITestResult("TD_1_11_23", 0);

            new TD_1_11_23_MPP_PTX_CPX_POW_TNEGTRANSITION_TIMEOUT().ValidateSubtest(result, capture);

            Assert.Null(result.TestList.Find(t => t.TestName == "TD_1_11_23 : Verify PT Phase"));
            Assert.NotNull(result.TestList.Find(t => t.TestName == "TD_1_11_23 : Verify Renegotiation Phase"));
        }
    }
}
