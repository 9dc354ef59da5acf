/*
 * Drives MPP compliance test-case classes directly on hand-built captures and checks the named
 * sub-results they add to a QITestResult. Packet, Phase and Capture build a QIvalidationhelper
 * that is already split into phases, with phase indices set from list order. Some tests also fill
 * the flat packet list or the framework assertion list to mark load ramps, eload settings and
 * executions. Each test calls ValidateSubtest or ValidateSubTest, directly or by reflection when a
 * theory passes the class as a Type, then looks the sub-result up by exact name. Validate also
 * swaps in a catalogue row and the MPP certification mode for the call and restores both
 * afterwards.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataModelTPR;
using QiDataModelTPR.MPP_Development.MPPTestCases.Other_MPP_Test;
using QiDataModelTPR.MPP_Development.MPPTestCases.PowerTransferPhase;
using QiDataModelTPR.MPP_Development.MPPTestCases.Power_Delivery_Requirements;
using QiDataModelTPR.MPPTestCases.Cloak_Phase_Test;
using QiDataModelTPR.MPPTestCases.Communication_Protocol_requirements.Ping_and_Identification_Phase;
using QiDataModelTPR.MPPTestCases.Negotiation_Phase;
using QiDataModelTPR.MPPTestCases.PowerTransferPhase;
using QiDataModelTPR.TestExecutionFiles;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Other_MPP_Tests;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Ping_and_Configuration_Phase;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Digital_Ping;
using QiDataResultsModel;
using SQLiteORM;
using SQLiteORM.C3Models;
using Xunit;

namespace Tests.QiDataModelTPR
{
    [Collection("FWHost")]
    public class MppTestCaseTests
    {
        /// <summary>
        /// Created only when no earlier test made it: the host is static and shared by every class
        /// in the "FWHost" collection, which xUnit runs one test at a time.
        /// </summary>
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
            // The capture starts from an empty message list, so the validation sees only what the
            // test adds.
            QIvalidationhelper capture = new QIvalidationhelper(new List<iMsg>());
            // Each phase's index is overwritten with its position, so callers need not set it and
            // phases are numbered 0, 1, 2 in the order given.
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

        /// <summary>
        /// Category defaults to RPP; the field list is always created, so a packet with no fields
        /// has an empty list rather than null.
        /// </summary>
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
            // The SRQ is in the second of two negotiation phases, after a packet from the
            // receiver.
            QIvalidationhelper capture = Capture(
                Phase(Phase_Type.Negotiations, Packet(MsgType.MSGTYPE_QIANY_FROM_RX)),
                Phase(Phase_Type.Negotiations, Packet(MsgType.MSGTYPE_QIANY_FROM_RX), srq));
            QITestResult result = new QITestResult("TD_1_12_1", 0);

            new TD_1_12_1_MPP_PTX_CPX_CLOAK_ENTER_CLOAK().ValidateSubtest(result, capture);

            // Find compares the whole name, so this string must match the validation's sub-test
            // name exactly as written.
            QITestResult delay = result.TestList.Find(t => t.TestName == "TD_1_12_1: Verify SRQ/cloakl delay");
            Assert.NotNull(delay);
            Assert.Equal(TestResult.PASS, delay.TestResult);
        }

        // The identification test grades the packets of the ID and configuration phase: here the
        // configuration packet is ACKed there.
        [Fact]
        public void IdentificationTc3GradesTheIdentificationPhase()
        {
            // A ping phase comes first, then the identification and configuration phase with a
            // Configuration packet followed by an ACK of the RESPONSE category.
            QIvalidationhelper capture = Capture(
                Phase(Phase_Type.Ping_Phase, Packet(MsgType.Signal_Strength)),
                Phase(Phase_Type.Identification_And_Configuration_Phase, Packet(MsgType.Configuration), Packet(MsgType.ACK, MsgCategory.RESPONSE)));
            QITestResult result = new QITestResult("TD_1_10_2_3", 0);

            new TD_1_10_2_3_MPP_PTX_CPX_PNG_RX_IDENTIFICATION_TC3().ValidateSubtest(result, capture);

            QITestResult ack = result.TestList.Find(t => t.TestName == "TD_1_10_2_3 : Verify MPP ACK FSK pattern");
            Assert.NotNull(ack);
            Assert.Equal(TestResult.Compliant, ack.TestResult);
        }

        // The SRQ/freqsel check grades the negotiation after the re-ping, not an SRQ in the first
        // negotiation.
        [Fact]
        public void PingReentryTc1GradesTheSrqOfTheReentryNegotiation()
        {
            // There are five phases, numbered 0 to 4. First comes identification. Then a first
            // negotiation with a GET PTx XID control byte, its ACK and an SRQ with no fields. Then
            // an analog ping and identification again. Last comes a re-entry negotiation whose SRQ
            // has set-frequency field 1 and is answered by an MPP FSK response.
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

            // A PASS here means the re-entry SRQ was graded, because only the SRQ in the last
            // phase carries a set-frequency field.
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
            // The capture holds one empty identification phase and nothing after it.
            QIvalidationhelper capture = Capture(Phase(Phase_Type.Identification_And_Configuration_Phase));
            QITestResult result = new QITestResult("PING_REENTRY", 0);

            // Both classes are reached through reflection, so each must expose a public
            // ValidateSubtest that takes the result and the capture.
            testCase.GetMethod("ValidateSubtest").Invoke(System.Activator.CreateInstance(testCase), new object[] { result, capture });

            Assert.Contains(result.TestList, t => t.TestName == getStep);
            // There must be exactly three sub-results, so the missing negotiation is reported
            // once, on the GET step.
            Assert.Equal(3, result.TestList.Count);
        }

        // One CEV after the load ramp, then the LPT 3000 later: the power signal was removed, but
        // too late, so the Ttimeout subtest fails while the removal subtest stays passed.
        [Fact]
        public void XceTimeoutReportsTheTimeoutApartFromThePowerRemoval()
        {
            // The CEV is at packet index 2, after the load ramp end marked at index 1 below.
            QIMsg cev = Packet(MsgType.CEV);
            cev.iMsgInd = 2;
            QIMsg lpt = Packet(MsgType.LPT);
            // Only the LPT's stop time is set; the CEV's times are left as a new packet has them.
            lpt.dStopTime = 3000000;
            // The LPT sits in a BSUT power signal phase after the power transfer phase that holds
            // the CEV.
            QIvalidationhelper capture = Capture(Phase(Phase_Type.Power_transfer_Phase, cev), Phase(Phase_Type.BSUT_Power_Signal, lpt));
            capture.FWassersionMsgs.Add(new AssersionMsg { msgType = MsgType.Load_Ramp_End, iMsgInd = 1 });
            QITestResult result = new QITestResult("TD_1_11_18_1", 0);

            new TD_1_11_18_1_MPP_PTX_CPX_POW_XCE_TIMEOUT().ValidateSubtest(result, capture);

            // Only the timeout result is null-checked; a missing removal result would instead end
            // the test with a NullReferenceException when its TestResult is read.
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
            // There are two S1 phases with Extended_Identification, a negotiation whose signal
            // strength field is 0, then a renegotiation phase with ConfigExtended.
            QIvalidationhelper capture = Capture(
                Phase(Phase_Type.S1_Phase, Packet(MsgType.Extended_Identification)),
                Phase(Phase_Type.S1_Phase, Packet(MsgType.Extended_Identification)),
                Phase(Phase_Type.Negotiation_phase, Packet(MsgType.Signal_Strength, MsgCategory.RPP, new QIMsgElement(MsgDecodedEnum.SSSigStrength, 0, 0))),
                Phase(Phase_Type.Re_negotiation, Packet(MsgType.ConfigExtended)));
            QITestResult result = new QITestResult("TD_1_11_23", 0);

            new TD_1_11_23_MPP_PTX_CPX_POW_TNEGTRANSITION_TIMEOUT().ValidateSubtest(result, capture);

            // The PT phase sub-result must be absent while the renegotiation one is present, which
            // shows the branch the zero signal strength chose.
            Assert.Null(result.TestList.Find(t => t.TestName == "TD_1_11_23 : Verify PT Phase"));
            Assert.NotNull(result.TestList.Find(t => t.TestName == "TD_1_11_23 : Verify Renegotiation Phase"));
        }

        // Negotiation, then power transfer with the CE packets around the load ramp: the stable
        // CE packet is looked for in the power transfer phase, so power transfer is found stable.
        [Theory]
        [InlineData(typeof(TD_1_7_9_MPP_PTX_POW_RESTRICTED_MODE), MsgType.Control_Error, MsgType.RamU, MsgType.XCE_I, EloadMode.CC_Mode)]
        [InlineData(typeof(global::QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_1.Power_Delivery_Requirements.MPP_PTX_POW_RESTRICTED_MODE), MsgType.ePTx_XCE, MsgType.eCurrentBlockMsgs, MsgType.IdealVoltageMsg, EloadMode.eRegulateILIM)]
        public void RestrictedModeFindsPowerTransferStableInThePowerTransferPhase(System.Type testCase, MsgType ce, MsgType ramp, MsgType ideal, EloadMode mode)
        {
            QIMsg config = Packet(MsgType.Configuration);
            QIMsg nego = Packet(MsgType.Signal_Strength);
            QIMsg ce1 = Packet(ce);
            QIMsg ce2 = Packet(ce);
            // Packet and assertion indices interleave: config 0, nego 1, eload setting 2, first CE
            // 3, ramp 4, second CE 5, ideal message 6. Only the second CE falls between the ramp
            // and the ideal message.
            config.iMsgInd = 0; nego.iMsgInd = 1; ce1.iMsgInd = 3; ce2.iMsgInd = 5;
            QIvalidationhelper capture = Capture(
                Phase(Phase_Type.Identification_And_Configuration_Phase, config),
                Phase(Phase_Type.Negotiation_phase, nego),
                Phase(Phase_Type.Power_transfer_Phase, ce1, ce2));
            // An ETest assertion sets the eload to the theory's mode with value 400 before the
            // first CE packet.
            capture.FWassersionMsgs.Add(new AssersionMsg { msgCategory = MsgCategory.ETest, eloadMode = mode, EloadValue = 400, iMsgInd = 2 });
            capture.FWassersionMsgs.Add(new AssersionMsg { msgType = ramp, iMsgInd = 4 });
            capture.FWassersionMsgs.Add(new AssersionMsg { msgType = ideal, iMsgInd = 6 });
            QITestResult result = new QITestResult("TD_1_7_9", 0);

            // The two theory classes are called differently. A TCExecutionAbstract subclass gets
            // its testCase details and is called through ValidateSubTest; any other class is
            // called through its public ValidateSubtest, found by reflection.
            object validation = System.Activator.CreateInstance(testCase);
            if (validation is TCExecutionAbstract execution)
            {
                // The spec-version id TD_1_7_9 matches the prefix of the sub-test name looked up
                // below.
                execution.testCase = new TestCaseDetails { m_TestDetailsfromSpecVersion = new TestChangeData("TD_1_7_9", "", "", "") };
                execution.ValidateSubTest(result, capture);
            }
            else
                testCase.GetMethod("ValidateSubtest").Invoke(validation, new object[] { result, capture });

            QITestResult stable = result.TestList.Find(t => t.TestName == "TD_1_7_9 : Verify Power transfer stabilize");
            Assert.NotNull(stable);
            Assert.Equal(TestResult.PASS, stable.TestResult);
        }

        // Two executions, each ending with a test stop: the assertions of the last execution are
        // used, so the configuration packet after the 128kHz ping is graded.
        [Fact]
        public void Ping128HpmGradesTheLastExecution()
        {
            QIMsg ping = Packet(MsgType.Signal_Strength);
            ping.dStartTime = 0.5;
            // A power transfer phase comes first, then a ping phase whose signal strength packet
            // starts at 0.5.
            QIvalidationhelper capture = Capture(Phase(Phase_Type.Power_transfer_Phase), Phase(Phase_Type.Ping_Phase, ping));
            QIMsg cfg = Packet(MsgType.Configuration);
            cfg.iMsgInd = 10; cfg.dStartTime = 0.6;
            QIMsg nak = Packet(MsgType.NAK, MsgCategory.RESPONSE);
            nak.iMsgInd = 11; nak.dStartTime = 0.7;
            // The configuration packet and its NAK go only into the flat packet list, at 0.6 and
            // 0.7, and into no phase.
            capture.qIMsgs.AddRange(new[] { cfg, nak });
            // There are two executions: the first runs from 0.1 to its stop at 0.2, the second
            // from 0.3 to its stop at 0.9. The packets at 0.5 to 0.7 fall only in the second
            // window.
            capture.FWassersionMsgs.Add(new AssersionMsg { msgType = MsgType.Execution_Count, dStartTime = 0.1 });
            capture.FWassersionMsgs.Add(new AssersionMsg { testStatus = TestStatus.Test_Stop, dStartTime = 0.2 });
            capture.FWassersionMsgs.Add(new AssersionMsg { msgType = MsgType.Execution_Count, dStartTime = 0.3 });
            capture.FWassersionMsgs.Add(new AssersionMsg { testStatus = TestStatus.Test_Stop, dStartTime = 0.9 });
            MPP_PTX_POW_Digital_Ping_128_HPM testCase = new MPP_PTX_POW_Digital_Ping_128_HPM();
            // The sub-test names are looked up with this TD_HPM id as their prefix.
            testCase.testCase = new TestCaseDetails { m_TestDetailsfromSpecVersion = new TestChangeData("TD_HPM", "", "", "") };
            QITestResult result = new QITestResult("TD_HPM", 0);

            testCase.ValidateSubTest(result, capture);

            // The name has no space before the colon and Find needs it exactly; a missing result
            // throws when its TestResult is read.
            QITestResult configuration = result.TestList.Find(t => t.TestName == "TD_HPM :Verify configuration response");
            Assert.Equal(TestResult.PASS, configuration.TestResult);
        }

        // The transmitter shuts down and pings again 2.4 s later: Treping is measured from the
        // shutdown to the ping, and is within its 1.92 s to 2.88 s window.
        [Fact]
        public void IdentificationTc4MeasuresTrepingFromTheShutdownToThePing()
        {
            QIMsg shutdown = Packet(MsgType.Shutdown);
            // Treping here is 12.4 - 10.0 = 2.4 s, from the shutdown's stop time to the ping's
            // start time.
            shutdown.dStopTime = 10.0;
            QIMsg ping = Packet(MsgType.Ping);
            ping.dStartTime = 12.4;
            // The phase order is PTnego, PT128kHz with End_Power_Transfer, PTshutdown holding the
            // shutdown, then the ping phase.
            QIvalidationhelper capture = Capture(
                Phase(Phase_Type.PTnego, Packet(MsgType.Signal_Strength)),
                Phase(Phase_Type.PT128kHz, Packet(MsgType.End_Power_Transfer)),
                Phase(Phase_Type.PTshutdown, shutdown),
                Phase(Phase_Type.Ping_Phase, ping));
            MPP_PTX_CPX_PNG_RX_IDENTIFICATION_TC4 testCase = new MPP_PTX_CPX_PNG_RX_IDENTIFICATION_TC4();
            testCase.testCase = new TestCaseDetails { m_TestDetailsfromSpecVersion = new TestChangeData("TD_TC4", "", "", "") };
            QITestResult result = new QITestResult("TD_TC4", 0);

            testCase.ValidateSubTest(result, capture);

            QITestResult treping = result.TestList.Find(t => t.TestName == "TD_TC4 : Verify Treping");
            Assert.NotNull(treping);
            Assert.Equal(TestResult.PASS, treping.TestResult);
        }

        // An identification packet whose PRMC is not the expected one fails its check, in both
        // copies of the identification check.
        [Fact]
        public void IdentificationCheckFailsAWrongPrmc()
        {
            // The packet has major version 2 and PRMC 0x5B, one above the 0x5A that both checks
            // below are given.
            QIMsg id = Packet(MsgType.Identification, MsgCategory.RPP,
                new QIMsgElement(MsgDecodedEnum.MajorVer, 2, 2), new QIMsgElement(MsgDecodedEnum.PRMC, 0x5B, 0x5B));
            id.iMsgInd = 1;
            QITestResult result = new QITestResult("ID", 0);
            // global:: resolves WelvoTra from the root namespace; its validation helper is a
            // different type, built here with ComplianceSubtestEnum.Undefined.
            global::WelvoTra.QIvalidationhelper welvoCapture = new global::WelvoTra.QIvalidationhelper(new List<iMsg>(), ComplianceSubtestEnum.Undefined);
            welvoCapture.qIMsgs.Add(id);
            QITestResult welvoResult = new QITestResult("ID", 0);

            // This version is given the packet itself; the WelvoTra version below is given the
            // capture that holds it, with its own argument order.
            new MPP_Helper().Verify_MPP_IdentificationPacket(result, id, 2, -1, 0x5A);
            new global::WelvoTra.MPP_Helper().Verify_MPP_IdentificationPacket(welvoResult, welvoCapture, 0, 2, -1, -1, 0x5A);

            // Both checks must set the overall result, not only a sub-result, to FAIL.
            Assert.Equal(TestResult.FAIL, result.TestResult);
            Assert.Equal(TestResult.FAIL, welvoResult.TestResult);
        }

        // The negotiation phase after the 128kHz power transfer is found whatever packets it holds,
        // so the packet injected there is checked.
        [Fact]
        public void DsrPropFindsTheNegotiationPhaseAfterPowerTransfer()
        {
            // The negotiation phase holds the proprietary packet and an ND response but no
            // Configuration packet, unlike the theory below.
            QIvalidationhelper capture = Capture(
                Phase(Phase_Type.START_TP, Packet(MsgType.End_Power_Transfer)),
                Phase(Phase_Type.Negotiation_phase, Packet(MsgType._128KPT_PROP_SEL), Packet(MsgType.ND, MsgCategory.RESPONSE)));

            // Validate numbers the three packets 0 to 2 across both phases before the call.
            QITestResult result = Validate(typeof(MPP_PTX_CPX_MISC_DSR_PROP), ComplianceTestEnum.MPP_PTX_CPX_MISC_DSR_PROP, "MPP_PTX_CPX_MISC_DSR_PROP", capture);

            Assert.Contains(result.TestList, t => t.TestName == "MPP_PTX_CPX_MISC_DSR_PROP: Verify Prop packet - _128KPT_PROP_SEL in Negotiation phase");
        }

        // The transmitter answers the proprietary packet injected in negotiation with ND, the
        // expected answer, so the negotiation check passes.
        [Theory]
        [InlineData(typeof(MPP_PTX_CPX_MISC_DSR_PROP), ComplianceTestEnum.MPP_PTX_CPX_MISC_DSR_PROP, Phase_Type.START_TP, MsgType.End_Power_Transfer, MsgType._128KPT_PROP_SEL)]
        [InlineData(typeof(TD_1_10_7_3_MPP_PTX_CPX_MISC_DSR_PROP), ComplianceTestEnum.TD_1_10_7_3_MPP_PTX_CPX_MISC_DSR_PROP, Phase_Type.Power_transfer_Phase, MsgType.Power_Transfer, MsgType.Extended_Configuration_ID_Packet)]
        public void DsrPropPassesAnNdAnswerInNegotiation(Type testClass, ComplianceTestEnum test, Phase_Type powerPhase, MsgType powerPacket, MsgType prop)
        {
            // The proprietary packet is preceded by a Configuration packet and followed by ND of
            // the RESPONSE category.
            QIvalidationhelper capture = Capture(
                Phase(powerPhase, Packet(powerPacket)),
                Phase(Phase_Type.Negotiation_phase, Packet(MsgType.Configuration), Packet(prop), Packet(MsgType.ND, MsgCategory.RESPONSE)));

            QITestResult result = Validate(testClass, test, "TD_1_10_7_3", capture);

            // The expected name is built from the test id passed to Validate and the enum name of
            // the proprietary packet, for example "TD_1_10_7_3: Verify Prop packet -
            // _128KPT_PROP_SEL in Negotiation phase".
            QITestResult negotiation = result.TestList.Find(t => t.TestName == "TD_1_10_7_3: Verify Prop packet - " + prop + " in Negotiation phase");
            Assert.NotNull(negotiation);
            Assert.Equal(TestResult.PASS, negotiation.TestResult);
        }

        /// <summary>
        /// Runs the sub-test validation on the capture as the MPP mode runs it: its catalogue row of
        /// the test (sub-test 0, which picks the injected packet type) stands in for this host's
        /// catalogue, which holds no MPP tests. The packets are numbered in capture order, as the
        /// response search reads them.
        /// </summary>
        private static QITestResult Validate(Type testClass, ComplianceTestEnum test, string testId, QIvalidationhelper capture)
        {
            // The row is written into the dictionary this call returns, and the finally block
            // below removes or replaces it.
            Dictionary<string, Dictionary<CTS_Version, QiTestCaseModel>> catalogue = AppController.DatabaseQueriedData.GetCustomCompleteTestCasesDetails();
            // previousRows stays null when the test has no row, which decides between restoring
            // and removing below.
            catalogue.TryGetValue(test.ToString(), out Dictionary<CTS_Version, QiTestCaseModel> previousRows);
            object previousMode = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.TC_MOI_Certification);
            // A single row keyed by CTS_Version.MPP, with sub-test id "0", replaces any rows the
            // test had.
            catalogue[test.ToString()] = new Dictionary<CTS_Version, QiTestCaseModel> { { CTS_Version.MPP, new QiTestCaseModel { TEST_NAME = test.ToString(), CTS_VERSION = CTS_Version.MPP, SUBTESTCASE_ID = "0" } } };
            // The old mode value was read first so the finally block can put it back whatever
            // happens.
            FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.TC_MOI_Certification, QIAppMode.MPP);
            int packetIndex = 0;
            // Numbers every phase packet in phase order, then packet order. For the DSR prop
            // theory's first row, End_Power_Transfer gets 0, Configuration 1, the proprietary
            // packet 2 and ND 3. Packets only in the flat list keep their indices.
            capture.QIPhaseControl.ForEach(phase => phase.qIMsgs.ForEach(x => x.iMsgInd = packetIndex++));
            try
            {
                object testcase = Activator.CreateInstance(testClass);
                // testCase is set through reflection because the class is known only as a Type; it
                // carries the compliance enum and the test id.
                testClass.GetProperty("testCase").SetValue(testcase, new TestCaseDetails
                {
                    m_TestCaseEnum = test,
                    m_TestDetailsfromSpecVersion = new TestChangeData(testId, "", "", ""),
                });
                QITestResult result = new QITestResult(testId, 0);
                (testClass.GetMethod("ValidateSubtest") ?? testClass.GetMethod("ValidateSubTest")).Invoke(testcase, new object[] { result, capture });
                return result;
            }
            finally
            {
                // Runs even when the invoked method throws, so the mode and catalogue are restored
                // before the exception leaves.
                FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.TC_MOI_Certification, previousMode);
                // A test that had no row before is removed again rather than left with the MPP row
                // written above.
                if (previousRows != null)
                    catalogue[test.ToString()] = previousRows;
                else
                    catalogue.Remove(test.ToString());
            }
        }
    }
}
