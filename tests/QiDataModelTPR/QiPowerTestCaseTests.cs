using System.Collections.Generic;
using AppFrameWork;
using QiDataModelTPR;
using QiDataModelTPR.QITestCases;
using QiDataResultsModel;
using Xunit;

namespace Tests.QiDataModelTPR
{
    [Collection("FWHost")]
    public class QiPowerTestCaseTests
    {
        public QiPowerTestCaseTests()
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

        private static QIMsg Packet(MsgType type, double startTime, params QIMsgElement[] fields)
        {
            QIMsg packet = new QIMsg { msgType = type, dStartTime = startTime, dStopTime = startTime + 0.01, iMsgElements = new List<QIMsgElement>() };
            packet.iMsgElements.AddRange(fields);
            return packet;
        }

        // The tester ends power with code 0x0B only 18 s after the Certificate: the EPT step
        // must not pass on the code alone when the 60 s timing check has failed.
        [Fact]
        public void EndPowerTc1FailsAnEptSentTooSoonAfterTheCertificate()
        {
            QIvalidationhelper capture = Capture(
                Phase(Phase_Type.QiPowerTransferPhase,
                    Packet(MsgType.Certificate, 12.0),
                    Packet(MsgType.C_RPP, 30.0, new QIMsgElement(MsgDecodedEnum.EPT_bm, 11, 11))));
            QITestResult result = new QITestResult("TD_5_4_3_5", 0);

            new TD_5_4_3_5_Test_MP_TX_FOD_OPERATE_FOD_ENDPOW_TC1().ValidateSubtest(result, capture);

            QITestResult ept = result.TestList.Find(t => t.TestName == "TD_5_4_3_5 : Verify EPT data packet");
            Assert.NotNull(ept);
            Assert.Equal(TestResult.Error, ept.TestResult);
        }
    }
}
