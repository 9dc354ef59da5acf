using System.Collections.Generic;
using AppFrameWork;
using QiDataModelTPR;
using QiDataModelTPR.MPPTestCases.Negotiation_Phase;
using QiDataResultsModel;
using Xunit;

namespace Tests.QiDataModelTPR
{
    [Collection("FWHost")]
    public class NegotiationTestCaseTests
    {
        public NegotiationTestCaseTests()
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

        // The SRQ/freqsel check grades the negotiation after the re-ping, not an SRQ in the first
        // negotiation.
        [Fact]
        public void PingReentryTc1GradesTheSrqOfTheReentryNegotiation()
        {
            QIvalidationhelper capture = Capture(
                Phase(Phase_Type.Identification_And_Configuration_Phase),
                Phase(Phase_Type.Negotiation_phase,
                    Packet(MsgType.ControlByte, MsgCategory.RPP, new QIMsgElement(MsgDecodedEnum.Decoded_Get_PTX_XID, 0)),
                    Packet(MsgType.AckBytePTX, MsgCategory.RESPONSE), Packet(MsgType.SetResourceQuery)),
                Phase(Phase_Type.Ping_Phase, Packet(MsgType.AnalogPing)),
                Phase(Phase_Type.Identification_And_Configuration_Phase),
                Phase(Phase_Type.Negotiation_phase,
                    Packet(MsgType.SetResourceQuery, MsgCategory.RPP, new QIMsgElement(MsgDecodedEnum.Decoded_SRQ_SetFrequency, 1)),
                    Packet(MsgType.MPPfskResponse, MsgCategory.RESPONSE)));
            QITestResult result = new QITestResult("TD_1_10_3_6", 0);

            new TD_1_10_3_6_MPP_PTX_CPX_NEG_PING_REENTRY_FSK_TC1().ValidateSubtest(result, capture);

            QITestResult freqsel = result.TestList.Find(t => t.TestName == "TD_1_10_3_6 : Verify SRQ/freq sel and its response");
            Assert.NotNull(freqsel);
            Assert.Equal(TestResult.PASS, freqsel.TestResult);
        }

        // An identification phase with no negotiation phase after it is reported on the GET
        // PTx XID step, not on the identification step a second time.
        [Theory]
        [InlineData(typeof(TD_1_11_11_MPP_PTX_CPX_NEG_PING_REENTRY_FSK), "TD_1_11_11 : Verify GET request PTx XID and its response")]
        [InlineData(typeof(TD_1_10_3_6_MPP_PTX_CPX_NEG_PING_REENTRY_FSK_TC1), "TD_1_10_3_6 : Verify GET request for PTx XID and its response")]
        public void PingReentryReportsAMissingNegotiationOnTheGetStep(System.Type testCase, string getStep)
        {
            QIvalidationhelper capture = Capture(Phase(Phase_Type.Identification_And_Configuration_Phase));
            QITestResult result = new QITestResult("PING_REENTRY", 0);

            testCase.GetMethod("ValidateSubtest").Invoke(System.Activator.CreateInstance(testCase), new object[] { result, capture });

            Assert.Contains(result.TestList, t => t.TestName == getStep);
            Assert.Equal(3, result.TestList.Count);
        }
    }
}
