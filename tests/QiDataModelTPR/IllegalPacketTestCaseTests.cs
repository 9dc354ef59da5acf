/*
 * Runs two illegal-packet negotiation test cases on small hand-built captures and checks the
 * sub-results they add. Each test fills the capture's flat packet list and its phase list
 * separately. It then calls ValidateSubtest and looks the sub-result up by its exact name in
 * result.TestList.
 */
using System.Collections.Generic;
using AppFrameWork;
using QiDataModelTPR;
using QiDataModelTPR.MPPTestCases.Negotiation_Phase;
using QiDataResultsModel;
using Xunit;

namespace Tests.QiDataModelTPR
{
    [Collection("FWHost")]
    public class IllegalPacketTestCaseTests
    {
        /// <summary>
        /// The host and its settings file are made only when no earlier test created the static
        /// host; later constructors reuse it.
        /// </summary>
        public IllegalPacketTestCaseTests()
        {
            // The test cases and their helpers read the shared host state, made for the running host's mode.
            if (FWAppObj.FWHost == null)
            {
                FWAppObj.FWHost = new Host("C3:TPR");
                FWAppObj.FWHost.ConfigurationFile.CreateCFGFile();
            }
        }

        /// <summary>
        /// Every packet is an RPP packet with an empty field list, so the validation sees only its
        /// type, index and start and stop times.
        /// </summary>
        private static QIMsg Packet(MsgType type, int index, double start, double stop)
        {
            return new QIMsg { msgType = type, msgCategory = MsgCategory.RPP, iMsgElements = new List<QIMsgElement>(), iMsgInd = index, dStartTime = start, dStopTime = stop };
        }

        // The tester injects the 0x51 illegal packet in negotiation; the PTx shuts down 10 ms
        // after it and pings again, so the shutdown timing is graded from that packet and passes.
        [Fact]
        public void Ill009TimesTheShutdownFromTheInjectedPacket()
        {
            QIMsg id = Packet(MsgType.MSG_ID_UNILATERAL_ID, 0, 0.100, 0.120);
            QIMsg ping = Packet(MsgType.MSG_ID_PING, 1, 0.200, 0.210);
            QIMsg illegal = Packet(MsgType.IllegalPktX51, 2, 0.300, 0.320);
            // The shutdown starts at 0.330, 10 ms after the illegal packet ends at 0.320.
            QIMsg shutdown = Packet(MsgType.MSG_ID_SHUTDOWN, 3, 0.330, 0.340);
            QIMsg reping = Packet(MsgType.MSG_ID_DIGITAL_PING, 4, 0.500, 0.510);
            QIvalidationhelper capture = new QIvalidationhelper(new List<iMsg>());
            // All five packets go into the flat list, but only the ID, ping and illegal packets
            // are placed in phases below; the shutdown and the re-ping exist only in the flat
            // list.
            capture.qIMsgs.AddRange(new[] { id, ping, illegal, shutdown, reping });
            QIPhaseControl idPhase = new QIPhaseControl { PhaseType = Phase_Type.Identification_And_Configuration_Phase, index = 0 };
            idPhase.qIMsgs.Add(id);
            QIPhaseControl negPhase = new QIPhaseControl { PhaseType = Phase_Type.Negotiation_phase, index = 1 };
            negPhase.qIMsgs.AddRange(new[] { ping, illegal });
            capture.QIPhaseControl.AddRange(new[] { idPhase, negPhase });
            QITestResult result = new QITestResult("TD_1_11_15", 0);

            new TD_1_11_15_MPP_PTX_CPX_NEG_ILL_009().ValidateSubtest(result, capture);

            // The name must match character for character; a missing sub-result makes Find return
            // null, which the next assert catches.
            QITestResult timing = result.TestList.Find(t => t.TestName == "TD_1_11_15 : verify timing of voltage drop from Illegal to shutdown packet");
            Assert.NotNull(timing);
            Assert.Equal(TestResult.Compliant, timing.TestResult);
        }

        // The illegal packet is found but no shutdown follows it: the illegal-packet check keeps
        // its pass, once, and the timing check is reported as not measured.
        [Fact]
        public void Ill002ReportsTheTimingWhenNoShutdownFollows()
        {
            QIMsg standard = Packet(MsgType.eMsgStandardCompliant, 0, 0.100, 0.120);
            // No shutdown packet is in this capture, so there is nothing to time the voltage drop
            // against.
            QIMsg illegal = Packet(MsgType.ePropPacketVersion, 1, 0.300, 0.320);
            QIvalidationhelper capture = new QIvalidationhelper(new List<iMsg>());
            capture.qIMsgs.AddRange(new[] { standard, illegal });
            QIPhaseControl negPhase = new QIPhaseControl { PhaseType = Phase_Type.Negotiation_phase, index = 0 };
            negPhase.qIMsgs.Add(standard);
            // The illegal packet sits in an identification and configuration phase that comes
            // after the negotiation phase.
            QIPhaseControl cfgPhase = new QIPhaseControl { PhaseType = Phase_Type.Identification_And_Configuration_Phase, index = 1 };
            cfgPhase.qIMsgs.Add(illegal);
            capture.QIPhaseControl.AddRange(new[] { negPhase, cfgPhase });
            QITestResult result = new QITestResult("TD_1_11_15", 0);

            new TD_1_11_15_MPP_PTX_CPX_NEG_ILL_002().ValidateSubtest(result, capture);

            // Single fails on zero entries and on duplicates, so the illegal-packet check must be
            // added exactly once.
            Assert.Single(result.TestList.FindAll(t => t.TestName == "TD_1_11_15 : Verify illegal packet"));
            QITestResult timing = result.TestList.Find(t => t.TestName == "TD_1_11_15 : verify timing of voltage drop from Illegal to shutdown packet");
            Assert.NotNull(timing);
            Assert.Equal(TestResult.Undefined, timing.TestResult);
        }
    }
}
