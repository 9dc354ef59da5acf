using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AppFrameWork;
using LordeLix;
using QiDataModelTPR;
using QiDataModelTPR.QITestCases;
using QiDataModelTPR.QITestCasesV_1_3_2;
using QiDataResultsModel;
using Xunit;

namespace Tests.QiDataModelTPR
{
    [Collection("FWHost")]
    public partial class QiTestCaseTests
    {
        public QiTestCaseTests()
        {
            // The test cases and their helpers read the shared host state, made for the running host's mode.
            if (FWAppObj.FWHost == null)
            {
                FWAppObj.FWHost = new Host("C3:TPR");
                FWAppObj.FWHost.ConfigurationFile.CreateCFGFile();
            }
        }

        /// <summary>A capture of the given packets, already split into the given phases, as the validation gets it.</summary>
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

        private static QIPhaseControl Phase(Phase_Type type, params MsgType[] packets)
        {
            return Phase(type, Array.ConvertAll(packets, packet => Packet(packet)));
        }

        private static QIMsg Packet(MsgType type, double startTime = 0, params QIMsgElement[] fields)
        {
            QIMsg packet = new QIMsg { msgType = type, msgCategory = MsgCategory.RPP, dStartTime = startTime, dStopTime = startTime + 0.01, iMsgElements = new List<QIMsgElement>() };
            packet.iMsgElements.AddRange(fields);
            return packet;
        }

        /// <summary>Executes and validates the case for a device of the given profile, as the engine does.</summary>
        private static QITestResult Run(iTestCase testCase, DutProfile profile)
        {
            DutProfile saved = QIHelper._dutProfile;
            try
            {
                QIHelper._dutProfile = profile;
                testCase.testCase = new TestCaseDetails();
                testCase.ExecuteTestcase();
                testCase.ValidateTest();
                return testCase.testCase.TestResultObject;
            }
            finally
            {
                QIHelper._dutProfile = saved;
            }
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

        private static QITestResult Validate5323(Type testClass, QIvalidationhelper capture)
        {
            QITestResult result = new QITestResult("5.3.2.3", 0);
            iTestCase testCase = (iTestCase)Activator.CreateInstance(testClass);
            testCase.testCase = new TestCaseDetails();
            testClass.GetMethod("ValidateTest", new[] { typeof(QITestResult), typeof(QIvalidationhelper), typeof(double), typeof(double) })
                .Invoke(testCase, new object[] { result, capture, -1d, -1d });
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
            TD_5_3_3_4_Test_13 testCase = new TD_5_3_3_4_Test_13();
            testCase.testCase = new TestCaseDetails();
            testCase.ValidateSubtest1(result, Capture(phases));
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

        // A Base-profile device is marked not applicable by the execution, and the validation
        // keeps that verdict instead of turning it into another one.
        [Fact]
        public void ModulationTc2KeepsTheNotApplicableVerdict()
        {
            QITestResult result = Run(new TD_7_2_3_MP_TX_COM_MOD_TC2_Frequency_Modulation(), DutProfile.Base);

            Assert.Equal(TestResult.NA, result.TestResult);
        }

        // A device of a profile the case does not apply to is reported not applicable, not passed.
        [Theory]
        [InlineData(typeof(TD_5_3_4_3_Test_MP_TX_SYSCTRL_NEG_RMPOW_TC3))]
        [InlineData(typeof(TD_10_2_4_MP_TX_PREF_FOD_MP_TC4a))]
        public void DeviceOfAnotherProfileIsReportedNotApplicable(Type testCase)
        {
            QITestResult result = Run((iTestCase)Activator.CreateInstance(testCase), DutProfile.Base);

            Assert.Equal(TestResult.NA, result.TestResult);
            Assert.Equal("Test case is not Applicable to Base Power Profile BSUT's.", result.TestDesc);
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
                    Packet(MsgType.QIdigitalPing, 0, new QIMsgElement(MsgDecodedEnum.PingMode, 0, 0))));
            else if (testCase == typeof(TD_10_2_4_MP_TX_PREF_FOD_MP_TC3a))
                capture = Capture(Phase(Phase_Type.InitialPowerTransfer, Packet(MsgType.Unknown),
                    Packet(MsgType.FOD_Status, 0, new QIMsgElement(MsgDecodedEnum.FDTQFactor, 0, 0))));
            else if (testCase == typeof(TD_10_2_4_MP_TX_PREF_FOD_MP_TC4a))
                capture = Capture(Phase(Phase_Type.Negotiation_phase,
                    Packet(MsgType.General_Request, 0, new QIMsgElement(MsgDecodedEnum.RequestID, 0, 0))));
            else if (testCase == typeof(TD_10_2_4_MP_TX_PREF_FOD_MP_TC5a))
                capture = Capture(Phase(Phase_Type.Negotiation_phase,
                    Packet(MsgType.FOD_Response, 0, new QIMsgElement(MsgDecodedEnum.QI_ExtensionPacketType, 1, 1))));
            else
                capture = Capture(Phase(Phase_Type.PTTransferPhase,
                    Packet(MsgType.End_Power_Transfer, 0, new QIMsgElement(MsgDecodedEnum.DigPingDecodedMsg, 0, 0))));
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
