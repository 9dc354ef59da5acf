using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using AppFrameWork;
using LordeLix;
using QiDataModelTPR;
using QiDataModelTPR.QITestCases;
using QiDataModelTPR.QITestCasesV_1_3_2;
using QiDataModelTPR.TestExecutionFiles;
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

        /// <summary>
        /// Validates the capture with the named test case class under QiDataModelTPR (most are not
        /// public), with the given private fields set as its execution leaves them, as the engine does.
        /// </summary>
        private static QITestResult ValidateCase(string className, QIvalidationhelper capture, params (string name, object value)[] fields)
        {
            Type testClass = typeof(QI_TesterCommCfg).Assembly.GetType("QiDataModelTPR." + className, true);
            object testCase = Activator.CreateInstance(testClass);
            foreach ((string name, object value) in fields)
                testClass.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(testCase, value);
            TestCaseDetails details = new TestCaseDetails { m_TestDetailsfromSpecVersion = new TestChangeData("TD", "", "", "") };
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

        private static TestResult? StepResult(QITestResult result, string stepName)
        {
            return result.TestList.Find(t => t.TestName == stepName)?.TestResult;
        }

        // The power transfer phase ends 60 s after the regulation command and no voltage sample
        // exceeds the limit: the load voltage step stays an equipment error, not a pass.
        [Fact]
        public void PdxMaxKeepsTheEarlyDetachVerdict()
        {
            QIMsg[] packets = new QIMsg[70];
            for (int i = 0; i < packets.Length; i++)
                packets[i] = Packet(MsgType.Signal_Strength, 1 + i);
            QIvalidationhelper capture = Capture(Phase(Phase_Type.Power_transfer_Phase, packets));
            capture.FWassersionMsgs.Add(new AssersionMsg { msgCategory = MsgCategory.FW_Assertion, phaseType = Phase_Type.Power_transfer_Phase, eloadMode = EloadMode.Step1TO1ohms, EloadValue = 8.7, dStartTime = 5 });
            capture.FWassersionMsgs.Add(new AssersionMsg { msgType = MsgType.Control_Error, dStartTime = 10 });

            QITestResult result = ValidateCase("TestExecutionFiles.QITestFiles.V_1_3_3.Connected_Load_Tests.TEST_PTX_PDX_EP5_MAX_001", capture);

            Assert.Equal(TestResult.EquipmentError, StepResult(result, "TD : Monitor Load Voltage"));
        }

        // The tester sends the Negotiation packet (request 0) and the next digital ping follows
        // 10 ms after it: T-terminate is within 28 ms, so the case passes.
        [Theory]
        [InlineData("QITestCasesV_1_3_2.TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_006")]
        [InlineData("TestExecutionFiles.QITestFiles.V_1_3_3.Ping_Phase_Tests.TEST_PTX_CPX_PNG_S01_ILL_006")]
        public void NegotiationPacketEndedInTimePasses(string className)
        {
            QITestResult result = ValidateCase(className, Capture(Phase(Phase_Type.Power_transfer_Phase,
                Packet(MsgType.Renegotiate, 1.0, new QIMsgElement(MsgDecodedEnum.Request, 0, 0)),
                Packet(MsgType.DPING, 1.02))));

            Assert.Equal(TestResult.PASS, result.TestResult);
        }

        // The tester sends a data packet right after the ID packet and the BSUT then detaches:
        // the data-packet step keeps its not-determined verdict instead of passing.
        [Fact]
        public void SxfRst001DataPacketAfterIdIsNotPassed()
        {
            QIMsg data = Packet(MsgType.Unknown, 1.02);
            data.msgCategory = MsgCategory.Data;
            QITestResult result = ValidateCase("TestExecutionFiles.QITestFiles.V_1_3_3.Ping_Phase_Tests.TEST_PTX_CPX_PNG_SXF_RST_001", Capture(
                Phase(Phase_Type.Power_transfer_Phase, Packet(MsgType.Identification, 1.0), data),
                Phase(Phase_Type.Power_Save_Phase, Packet(MsgType.CC, 1.1))));

            Assert.Equal(TestResult.FAIL_INCONCLUSIVE, StepResult(result, "TD : Verify not to send data packets after ID packet"));
        }

        // The negotiation phase holds no guaranteed-power negotiate packet: the timing step is
        // reported as not determinable instead of the validation stopping with no step.
        [Fact]
        public void SxfRst002NegotiationWithoutNegotiatePacketIsReported()
        {
            QITestResult result = ValidateCase("QITestCasesV_1_3_2.TD_8_1_6_TEST_PTX_CPX_PNG_SXF_RST_002", Capture(
                Phase(Phase_Type.Identification_And_Configuration_Phase, Packet(MsgType.Configuration, 1.0)),
                Phase(Phase_Type.Negotiation_phase, Packet(MsgType.NONE, 4.0))));

            Assert.Equal(TestResult.CouldntDetermine, StepResult(result, "TD_8_1_6 : Verify not to send data packets after CFG packet (3000 ± 500)ms"));
        }

        // The tester sends a data packet right after the GRQ/cap packet and power transfer
        // follows: the data-packet step keeps its verdict instead of passing.
        [Fact]
        public void SxfRst003DataPacketAfterGrqCapIsNotPassed()
        {
            QITestResult result = ValidateCase("QITestCasesV_1_3_2.TD_8_1_6_TEST_PTX_CPX_PNG_SXF_RST_003", Capture(
                Phase(Phase_Type.Negotiation_phase, Packet(MsgType.Request, 1.0, new QIMsgElement(MsgDecodedEnum.GRQ_CAP, 49, 49)), Packet(MsgType.Data, 1.05)),
                Phase(Phase_Type.Power_transfer_Phase, Packet(MsgType.ErrEvent, 2.0))));

            Assert.Equal(TestResult.Regression_WOW, StepResult(result, "TD_8_1_6 : Verify not to send data packets after GRQ/cap packet"));
        }

        // The tester's last data packet starts 3 s after the configuration packet, inside the
        // 2.5-3.5 s window: the step passes.
        [Fact]
        public void SxfRst004DataStopInsideTheWindowPasses()
        {
            QITestResult result = ValidateCase("QITestCasesV_1_3_2.TD_8_1_6_TEST_PTX_CPX_PNG_SXF_RST_004", Capture(
                Phase(Phase_Type.Identification_And_Configuration_Phase, Packet(MsgType.Configuration, 1.0)),
                Phase(Phase_Type.Power_transfer_Phase, Packet(MsgType.Data, 4.01), Packet(MsgType.ErrEvent, 4.2))));

            QITestResult timing = result.TestList.Find(t => t.TestName.StartsWith("TD_8_1_6 : Verify not to send data packets after CFG packet"));
            Assert.Equal(TestResult.PASS, timing?.TestResult);
        }

        // The power transfer phase holds one CE packet and one received power packet: the second
        // CE check fails, as only CE packets count.
        [Fact]
        public void PowerTransferWithOneCePacketFailsTheSecondCeCheck()
        {
            QITestResult result = ValidateCase("QITestCasesV_1_3_2.TD_8_2_13_TEST_PTX_CPX_CFG_S05_BPX_001",
                Capture(Phase(Phase_Type.Power_transfer_Phase, MsgType.Control_Error, MsgType._8_bit_Received_Power)));

            QITestResult secondCe = result.TestList.Find(t => t.TestName.EndsWith("Verify Second CE "));
            Assert.Equal(TestResult.FAIL, secondCe?.TestResult);
        }

        // The tester's WPID/hi packet comes right after the configuration packet but carries the
        // wrong data: the packet check keeps its MANUAL verdict instead of passing.
        [Fact]
        public void CfgIll006KeepsTheVerdictOfAWrongWpidPacket()
        {
            QIMsg cfg = Packet(MsgType.CFG_IEC, 0.1, new QIMsgElement(MsgDecodedEnum.PTmr, 0, 0));
            QIMsg wpid = Packet(MsgType.WPID_HI_IEC, 0.2, new QIMsgElement(MsgDecodedEnum.PTmr, 1, 1),
                new QIMsgElement(MsgDecodedEnum.Byte_0, 0x111111, 0x111111), new QIMsgElement(MsgDecodedEnum.Byte_1, 21446, 21446));
            cfg.iMsgInd = 0; wpid.iMsgInd = 1;

            QITestResult result = ValidateCase("TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests.TEST_PTX_CPX_CFG_S05_ILL_006",
                Capture(Phase(Phase_Type.Identification_And_Configuration_Phase, cfg), Phase(Phase_Type.Authentication_Phase, wpid)));

            Assert.Equal(TestResult.MANUAL, StepResult(result, "TD : Verify WPID/hi packet"));
        }

        // The WPID/hi packet carries the right data but another packet comes between it and the
        // configuration packet: the packet check is MANUAL, not passed.
        [Fact]
        public void CfgIll006DoesNotPassAWpidPacketNotRightAfterTheConfiguration()
        {
            QIMsg cfg = Packet(MsgType.CFG_IEC, 0.1, new QIMsgElement(MsgDecodedEnum.PTmr, 0, 0));
            QIMsg other = Packet(MsgType.Signal_Strength, 0.15, new QIMsgElement(MsgDecodedEnum.PTmr, 1, 1));
            QIMsg wpid = Packet(MsgType.WPID_HI_IEC, 0.2, new QIMsgElement(MsgDecodedEnum.PTmr, 2, 2),
                new QIMsgElement(MsgDecodedEnum.Byte_0, 2330273, 2330273), new QIMsgElement(MsgDecodedEnum.Byte_1, 21446, 21446));
            cfg.iMsgInd = 0; other.iMsgInd = 1; wpid.iMsgInd = 2;

            QITestResult result = ValidateCase("TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests.TEST_PTX_CPX_CFG_S05_ILL_006",
                Capture(Phase(Phase_Type.Identification_And_Configuration_Phase, cfg), Phase(Phase_Type.Authentication_Phase, other, wpid)));

            Assert.Equal(TestResult.MANUAL, StepResult(result, "TD : Verify WPID/hi packet"));
        }

        // The RP/4 packet has the right mode but another packet comes between it and the
        // configuration packet: the packet check is failed as a setup fault, not passed.
        [Fact]
        public void CfgIll025FailsAnRpPacketNotRightAfterTheConfiguration()
        {
            QIMsg cfg = Packet(MsgType.Configuration, 0.1, new QIMsgElement(MsgDecodedEnum.Reserved, 0, 0));
            QIMsg other = Packet(MsgType.Signal_Strength, 0.15, new QIMsgElement(MsgDecodedEnum.Reserved, 1, 1));
            QIMsg rp = Packet(MsgType.Illegal, 0.2, new QIMsgElement(MsgDecodedEnum.QIdecodedEnum_Mode, 4, 4), new QIMsgElement(MsgDecodedEnum.Mode, 4, 4));
            cfg.iMsgInd = 0; other.iMsgInd = 1; rp.iMsgInd = 2;

            QITestResult result = ValidateCase("QITestCasesV_1_3_2.TD_8_2_18_TEST_PTX_CPX_CFG_S05_ILL_025",
                Capture(Phase(Phase_Type.RelaxPhase, cfg), Phase(Phase_Type.Power_transfer_Phase, other, rp)));

            Assert.Equal(TestResult.FailedPing, StepResult(result, "TD_8_2_18 : Verify RP/4 packet"));
        }

        // The tester's configuration packet in the ID/config phase, then the ADC packet in the RP
        // phase: the ADC packet is graded as sent right after the configuration packet.
        [Fact]
        public void Ill026FindsTheConfigurationPacketBeforeTheAdcPacket()
        {
            QITestResult result = ValidateCase("QITestCasesV_1_3_2.TD_8_2_18_TEST_PTX_CPX_CFG_S05_ILL_026", Capture(
                Phase(Phase_Type.Identification_And_Configuration_Phase,
                    Packet(MsgType.CFG_RP_CFG, 1.0, new QIMsgElement(MsgDecodedEnum.P_PTU_RESPONSE_COMMON_OpCode, 1, 1))),
                Phase(Phase_Type.RPP,
                    Packet(MsgType.ADC_Authentication, 1.1, new QIMsgElement(MsgDecodedEnum.P_PTU_RESPONSE_COMMON_OpCode, 2, 2)))));

            Assert.Equal(TestResult.PASS, StepResult(result, "TD_8_2_18 : Verify ADC/auth packet"));
        }

        // The tester sends the proprietary packet during configuration and the transmitter stops
        // 10 ms after it, before any negotiation: the packet and T_terminate are both graded.
        [Fact]
        public void CfgS02Ill033GradesThePacketSentDuringConfiguration()
        {
            QITestResult result = ValidateCase("QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_033", Capture(
                Phase(Phase_Type.Identification_And_Configuration_Phase,
                    Packet(MsgType.Identification, 0.1), Packet(MsgType.Configuration, 0.2), Packet(MsgType.QI_REQUEST_PROP, 0.3)),
                Phase(Phase_Type.NotSet, Packet(MsgType.QI_INVALID_PACKET, 0.32))));

            Assert.Equal(TestResult.PASS, StepResult(result, "TD_8_2_2 : Verify Proprietary/5 packet"));
            Assert.Equal(TestResult.PASS, StepResult(result, "TD_8_2_2 : Measure T_terminate"));
        }

        // The tester's identification packet carries manufacturer code 0x1111 while 0x2222 was
        // sent in the payload: the manufacturer code step fails.
        [Theory]
        [InlineData("TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests.TEST_PTX_CPX_CFG_S02_VMC_001")]
        [InlineData("TestExecutionFiles.QITestFiles.V_2_0_0.Configuration_Phase_Tests.TEST_PTX_CPX_CFG_S02_VMC_001")]
        public void CfgS02Vmc001FailsAnotherManufacturerCode(string className)
        {
            QITestResult result = ValidateCase(className, Capture(Phase(Phase_Type.Identification_And_Configuration_Phase,
                Packet(MsgType.Digital_Ping, 0.1), Packet(MsgType.Configurationdata, 0.2), Packet(MsgType.Configuration, 0.2),
                Packet(MsgType.Identification, 0.3, new QIMsgElement(MsgDecodedEnum.Manufacturer_Code, 0x1111, 0x1111)))), ("mancode", 0x2222u));

            Assert.Equal(TestResult.FAIL, StepResult(result, "TD : Verify Manufacturer code"));
        }

        // The identification response carries manufacturer code 0x1111 while 0x2222 was sent in
        // the payload: the manufacturer code step fails.
        [Fact]
        public void CfgS02Vmc004FailsAnotherManufacturerCode()
        {
            QITestResult result = ValidateCase("QITestCasesV_1_3_2.TD_8_2_5_TEST_PTX_CPX_CFG_S02_VMC_004", Capture(Phase(Phase_Type.TPRDApproachPhase,
                Packet(MsgType.TPRDiscoveryReq, 0.1), Packet(MsgType.TPRD_Config, 0.2),
                Packet(MsgType.TPRDQueryResponse, 0.3, new QIMsgElement(MsgDecodedEnum.Manufacturer_Code, 0x1111, 0x1111)))),
                ("mancode", 0x2222u), ("MajorMinor", new List<byte> { 0x12 }));

            Assert.Equal(TestResult.FAIL, StepResult(result, "TD_8_2_5 : Verify Manufacturer code"));
        }

        // The tester's Signal Strength packet with payload 226 follows the identification packet
        // in a phase of its own: the packet passes and T_terminate is measured.
        [Fact]
        public void CfgIll002GradesTheInjectedSignalStrengthPacket()
        {
            QITestResult result = ValidateCase("QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_002", Capture(
                Phase(Phase_Type.Identification_And_Configuration_Phase, MsgType.Identification),
                Phase(Phase_Type.Black_Packet, Packet(MsgType.SigStrength, 1.0, new QIMsgElement(MsgDecodedEnum.proprietary_parameters, 226, 226)))));

            Assert.Equal(TestResult.PASS, StepResult(result, "TD_8_2_6 : Verify Signal Strength packet"));
            Assert.Contains(result.TestList, t => t.TestName == "TD_8_2_6 : Measure T_terminate");
        }

        // A PCH packet whose hold-off field is not decoded: the PCH step fails and the Ext bit and
        // T_terminate steps are still graded.
        [Fact]
        public void CfgIll006GradesAPchPacketWithoutItsHoldOffField()
        {
            QITestResult result = ValidateCase("QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_006", Capture(
                Phase(Phase_Type.Identification_And_Configuration_Phase, MsgType.Identification, MsgType.Power_Control_Hold_off)));

            Assert.Equal(TestResult.FAIL, StepResult(result, "TD_8_2_6 : Verify PCH packet"));
            Assert.Contains(result.TestList, t => t.TestName == "TD_8_2_6 : Verify Ext bit field");
            Assert.Contains(result.TestList, t => t.TestName == "TD_8_2_6 : Measure T_terminate");
        }

        // Configuration, negotiation, then control error packets in the power transfer phase: the
        // control error step passes.
        [Fact]
        public void NegTim001FindsControlErrorsInThePowerTransferPhase()
        {
            QITestResult result = ValidateCase("QITestCasesV_1_3_2.TD_8_3_10_TEST_PTX_CPX_NEG_S07_TIM_001", Capture(
                Phase(Phase_Type.Identification_And_Configuration_Phase, MsgType.Identification, MsgType.Configuration),
                Phase(Phase_Type.Negotiation_phase, MsgType.Specific_Request),
                Phase(Phase_Type.Power_transfer_Phase, MsgType.Control_Error, MsgType.Control_Error)));

            Assert.Equal(TestResult.PASS, StepResult(result, "TD_8_3_10 : Verify Control Error packet"));
        }
    }
}
