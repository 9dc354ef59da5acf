using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using AppFrameWork;
using QiDataModelTPR;
using QiDataModelTPR.QITestCases;
using QiDataResultsModel;
using Xunit;

namespace Tests.QiDataModelTPR
{
    [Collection("FWHost")]
    public class QiCommunicationTestCaseTests
    {
        public QiCommunicationTestCaseTests()
        {
            // The test cases and their helpers read the shared host state, made for the running host's mode.
            if (FWAppObj.FWHost == null)
            {
                FWAppObj.FWHost = new Host("C3:TPR");
                FWAppObj.FWHost.ConfigurationFile.CreateCFGFile();
            }
        }

        /// <summary>
        /// The test case with a tester link that holds only the phase helper: the constructors
        /// would fetch the shared tester link, which the validation does not use.
        /// </summary>
        private static iTestCase TestCase(Type testClass)
        {
            iTestCase testCase = (iTestCase)FormatterServices.GetUninitializedObject(testClass);
            QI_TesterCommCfg comm = (QI_TesterCommCfg)FormatterServices.GetUninitializedObject(typeof(QI_TesterCommCfg));
            comm.objhelper = new QI_Helper();
            testCase.ObjComm = comm;
            testCase.testCase = new TestCaseDetails();
            return testCase;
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

        private static QIPhaseControl Phase(Phase_Type type, params MsgType[] packets)
        {
            QIPhaseControl phase = new QIPhaseControl { PhaseType = type };
            foreach (MsgType packet in packets)
                phase.qIMsgs.Add(new QIMsg { msgType = packet, iMsgElements = new List<QIMsgElement>() });
            return phase;
        }

        private static QITestResult Validate5323(Type testClass, QIvalidationhelper capture)
        {
            QITestResult result = new QITestResult("5.3.2.3", 0);
            testClass.GetMethod("ValidateTest", new[] { typeof(QITestResult), typeof(QIvalidationhelper), typeof(double), typeof(double) })
                .Invoke(TestCase(testClass), new object[] { result, capture, -1d, -1d });
            return result;
        }

        // A tester phase holding the command, after the BSUT's ping phase, is found, so the ping
        // and preamble steps are graded instead of the case saying the BSUT never entered the
        // identification and configuration phase.
        [Theory]
        [InlineData(typeof(TD_5_3_2_3_Test_5))]
        [InlineData(typeof(TD_5_3_2_3_Test_5a))]
        public void Test5FindsTheTesterPhaseHoldingTheCommand(Type testClass)
        {
            QITestResult result = Validate5323(testClass, Capture(
                Phase(Phase_Type.BSUT_WPC, MsgType.DigitalPing),
                Phase(Phase_Type.TESTER_WPC, MsgType.CommandSSE, MsgType.Identification, MsgType.Configuration)));

            Assert.Contains(result.TestList, t => t.TestName == "5.3.2.3 : 11 bit Preamble checking");
        }

        // A command phase with no BSUT ping phase before it is reported on the identification
        // and configuration step, not left out of the result.
        [Theory]
        [InlineData(typeof(TD_5_3_2_3_Test_5))]
        [InlineData(typeof(TD_5_3_2_3_Test_5a))]
        public void Test5ReportsAMissingPingPhase(Type testClass)
        {
            QITestResult result = Validate5323(testClass, Capture(Phase(Phase_Type.TESTER_WPC, MsgType.CommandSSE)));

            QITestResult identification = result.TestList.Find(t => t.TestName == "5.3.2.3 : Verify Identification and Configuration packet");
            Assert.NotNull(identification);
            Assert.Equal(TestResult.Error, identification.TestResult);
        }

        private static QITestResult Validate13(params QIPhaseControl[] phases)
        {
            QITestResult result = new QITestResult("5.3.3.4_#13", 0);
            ((TD_5_3_3_4_Test_13)TestCase(typeof(TD_5_3_3_4_Test_13))).ValidateSubtest1(result, Capture(phases));
            return result;
        }

        // A plain capture: the ping phase, then an ID/config phase with no undecoded packet, and
        // the BSUT keeps the power on. All eight steps are graded.
        [Fact]
        public void Test13GradesAnIdConfigPhaseWithoutUndecodedPackets()
        {
            QITestResult result = Validate13(
                Phase(Phase_Type.DIGITAL_PING_PHASE, MsgType.CROSSED_THE_LINE_PING, MsgType.SIGNAL_STRENGH),
                Phase(Phase_Type.Identification_And_Configuration_Phase, MsgType.Identification, MsgType.Power_Control_Hold_off, MsgType.Configuration));

            Assert.Equal(8, result.TestList.Count);
        }

        // The BSUT ends the power, but the ping or the charge-hold packet is not in the capture:
        // T_Packettiming cannot be measured, so that step fails.
        [Theory]
        [InlineData(false, true)]
        [InlineData(true, false)]
        public void Test13FailsPacketTimingWhenItsPacketIsMissing(bool ping, bool chargeHold)
        {
            QITestResult result = Validate13(
                ping ? Phase(Phase_Type.DIGITAL_PING_PHASE, MsgType.CROSSED_THE_LINE_PING, MsgType.SIGNAL_STRENGH)
                     : Phase(Phase_Type.DIGITAL_PING_PHASE, MsgType.SIGNAL_STRENGH),
                Phase(Phase_Type.Identification_And_Configuration_Phase, MsgType.Identification, MsgType.Power_Control_Hold_off, MsgType.Configuration),
                Phase(Phase_Type.INITIATION_PHASE, chargeHold ? MsgType.CHARGE_HOLD : MsgType.SIGNAL_STRENGH));

            QITestResult packetTiming = result.TestList.Find(t => t.TestName == "5.3.3.4_#13(3) : Verify time T_Packettiming");
            Assert.NotNull(packetTiming);
            Assert.Equal(TestResult.FAIL, packetTiming.TestResult);
        }
    }
}
