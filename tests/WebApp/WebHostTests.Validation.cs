using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataModelTPR;
using QiDataResultsModel;
using Xunit;

namespace Tests.WebApp
{
    /// <summary>
    /// Older-framework TPR tests judged on supplied packets, as ValidateOlderTest drives them, and
    /// the MPP helper rule that the MPP illegal-packet tests rest on.
    /// </summary>
    public partial class WebHostTests
    {
        [Fact]
        public void RenegotiationTestRunsForANonBasePowerProfileDut()
        {
            TestCaseDetails test = null;
            int started = 0;
            WithTprBackEnd("C3:TPR", (url, client, server) =>
            {
                DutProfile profile = LordeLix.QIHelper._dutProfile;
                try
                {
                    SelectCertification(url, client, QIAppMode.V_1_2_4);
                    LordeLix.QIHelper._dutProfile = DutProfile.EPP;
                    RunSelected(QIAppMode.V_1_2_4, () => test = CatalogueTest("TD_5_3_5_6_Test_MP_TX_SYSCTRL_POWXFER_RENEG_TC1", "V_1_2_4", QIAppMode.V_1_2_4));
                    started = server.TestCaseNo;
                }
                finally
                {
                    LordeLix.QIHelper._dutProfile = profile;
                }
            });

            // An EPP DUT can renegotiate, so the test starts its tester test (26) instead of being
            // passed as not applicable; the capture holds no renegotiation phase.
            Assert.Equal(26, started);
            Assert.Equal(TestResult.FAIL, test.TestResultObject.TestResult);
            Assert.Equal("BSUT couldnot enter into Renegotiation phase,Verify the setup and re-run it again.", test.TestResultObject.TestList[0].TestDesc);
        }

        /// <summary>
        /// A missing packet is graded on the sub-result that measures it: the sub-result is
        /// reported, not lost with an exception or skipped.
        /// </summary>
        [Fact]
        public void MissingPacketIsGradedOnItsOwnSubResult()
        {
            TestCaseDetails endPower = null, foPresent = null;
            WithTprBackEnd("C3:TPR", (url, client, server) =>
            {
                // Ping, identification and configuration, then a power transfer phase with no End
                // Power Transfer packet and no detection phase after it.
                endPower = ValidateOlderTest("QiDataModelTPR.QITestCases.TD_5_3_5_5_Test_22", new List<iMsg>
                {
                    InPhase(Packet(MsgType.SIG_STRENGTH_1, 1.000, 1.010), Phase_Type.DIG_POW_PHASE_3),
                    InPhase(Packet(MsgType.PROP_ID_113, 1.025, 1.035), Phase_Type.IDNT_CFG_PHASE_4),
                    InPhase(Packet(MsgType.PROP_CFG_81, 1.050, 1.060), Phase_Type.IDNT_CFG_PHASE_4),
                    InPhase(Packet(MsgType.Control_Error, 1.100, 1.110), Phase_Type.PowerTransferPhase_6),
                }, "V_1_2_4");

                // Negotiation (ten packets at least): seven requests, the FOD status packet, its NAK
                // and the SRQ/en; then a Transfer phase without a received-power packet.
                List<iMsg> packets = Enumerable.Range(0, 7).Select(i => (iMsg)InPhase(Packet(MsgType.Specific_Request, 0.1 * i, 0.1 * i + 0.01), Phase_Type.Negotiation_phase)).ToList();
                packets.Add(InPhase(Packet(MsgType.foreignobjectstatuspacket, 1.000, 1.010), Phase_Type.Negotiation_phase));
                packets.Add(InPhase(Packet(MsgType.ctrlerror_nak, 1.015, 1.020), Phase_Type.Negotiation_phase, MsgCategory.Response));
                packets.Add(InPhase(Packet(MsgType.NegotiationEndPacket, 1.100, 1.110, MsgDecodedEnum.Neg), Phase_Type.Negotiation_phase));
                packets.Add(InPhase(Packet(MsgType.Control_Error, 1.200, 1.210), Phase_Type.TRANSFER));
                foPresent = ValidateOlderTest("QiDataModelTPR.QITestCases.TD_5_4_3_3_Test_MP_TX_FOD_BEFOREPOWER_FO_PRESENT_TC2a", packets, "V_1_2_4");
            });

            QITestResult endPowerTransfer = endPower.TestResultObject.TestList.Find(t => t.TestName == "TD 5_3_5_5 : Verify End power transfer packet");
            Assert.Equal(TestResult.FAIL, endPowerTransfer.TestResult);
            Assert.Equal("Tester failed to send End Power Transfer Packet , verify setup and rerun.", endPowerTransfer.TestDesc);
            Assert.Equal(TestResult.FAIL, endPower.TestResultObject.TestList.Find(t => t.TestName == "TD 5_3_5_5 : Measure Tendpower ").TestResult);
            Assert.Equal(TestResult.FAIL, foPresent.TestResultObject.TestList.Find(t => t.TestName == "TD_5_4_3_3 : Verify timing of power signal removal").TestResult);
        }

        /// <summary>
        /// A packet a run can lack leaves the sub-results after it reported, not lost with an
        /// exception: the shutdown time with no shutdown packet, T_terminate with no fe
        /// response, T-terminate when power was removed once before the general request.
        /// </summary>
        [Fact]
        public void SubResultsAfterAnAbsentPacketAreStillReported()
        {
            TestCaseDetails shutdown = null, adt = null, request = null;
            WithTprBackEnd("C3:TPR", (url, client, server) =>
            {
                // EPT/an (reason 0x0A), then a shutdown phase that holds no shutdown packet.
                shutdown = ValidateOlderTest("QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_44_TEST_PTX_CPX_POW_SXF_EPT_014", new List<iMsg>
                {
                    InPhase(Packet(MsgType.End_Power_Transfer, 1.000, 1.010, MsgDecodedEnum.EPT_Reason, 0x0A), Phase_Type.Power_transfer_Phase),
                    InPhase(Packet(MsgType.DPING, 1.100, 1.170), Phase_Type.Shutdown),
                });

                // Two ADT/6e packets, then the inactive state; no fe response follows.
                adt = ValidateOlderTest("QiDataModelTPR.QITestCasesV_1_3_2.TD_8_3_5_TEST_PTX_CPX_NEG_S07_ILL_018", new List<iMsg>
                {
                    InPhase(Packet(MsgType.Auxiliary_Data_Transport_6e, 1.000, 1.010), Phase_Type.Discussion_Boxx),
                    InPhase(Packet(MsgType.Auxiliary_Data_Transport_6e, 1.070, 1.080), Phase_Type.Discussion_Boxx),
                    InPhase(Packet(MsgType.DPING, 1.200, 1.210), Phase_Type.Inactive_Legacy_State_),
                });

                // Twenty control errors, power removed at 2 s, then the GRQ 0x31 and power removed
                // 10 ms after it.
                List<iMsg> packets = Enumerable.Range(0, 20).Select(i => (iMsg)InPhase(Packet(MsgType.Control_Error, 1.0 + 0.05 * i, 1.01 + 0.05 * i), Phase_Type.Monitoring)).ToList();
                packets.Add(InPhase(Packet(MsgType.PowerTransferMode, 2.000, 2.010), Phase_Type.CommunicationsandControlAnalog));
                packets.Add(InPhase(Packet(MsgType.General_Request, 4.000, 4.010, MsgDecodedEnum.SRQgpPacket, 0x31), Phase_Type.PTx_Phase));
                packets.Add(InPhase(Packet(MsgType.PowerTransferMode, 4.020, 4.030), Phase_Type.CommunicationsandControlAnalog));
                request = ValidateOlderTest("QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_003", packets);
            });

            QITestResult shutdownTime = shutdown.TestResultObject.TestList.Find(t => t.TestName == "TD_8_4_44 : Measure Shutdown time");
            Assert.Equal(TestResult.FAIL, shutdownTime?.TestResult);
            Assert.Equal("BSUT failed to detach within 1min after the start of CFG packet", shutdownTime.TestDesc);
            Assert.Equal(TestResult.NOT_EXECUTED, adt.TestResultObject.TestList.Find(t => t.TestName == "TD_8_3_5 : Measure T_terminate")?.TestResult);
            Assert.Equal(TestResult.PASS, adt.TestResultObject.TestList.Find(t => t.TestName == "TD_8_3_5 : Verify SRQ/GP packet")?.TestResult);
            Assert.Equal(TestResult.PASS, request.TestResultObject.TestList.Find(t => t.TestName == "TD_8_4_5 : Verify T-terminate")?.TestResult);
        }

        /// <summary>
        /// The calibration phase's RP/2 packet: its timing runs from the RP/1 packet before the
        /// first RP/2, and only an ACK answers it.
        /// </summary>
        [Fact]
        public void CalibrationRp2PacketIsTimedFromTheRp1AndAnsweredOnlyByAnAck()
        {
            TestCaseDetails timed = null, nak = null;
            WithTprBackEnd("C3:TPR", (url, client, server) =>
            {
                // RP/1 and RP/2, each acknowledged, the RP/2 response 0.51 s after the RP/1; then
                // the RP/2 sent again and acknowledged 11 s later.
                Phase_Type cal = Phase_Type.FOD_CALIBRATION;
                timed = ValidateOlderTest("QiDataModelTPR.QITestCases.TD_5_4_3_4_Test_MP_TX_FOD_CALIBRATE_FO_ABSENT_TC1a", new List<iMsg>
                {
                    InPhase(Packet(MsgType.Power_Transmitter_Data_Not_Available, 0.000, 0.005), cal),
                    InPhase(Packet(MsgType.RP2_8PP, 0.010, 0.020, MsgDecodedEnum.RP_MODE, 1), cal),
                    InPhase(Packet(MsgType.ACK, 0.025, 0.030), cal, MsgCategory.Response),
                    InPhase(Packet(MsgType.RP2_8PP, 0.500, 0.510, MsgDecodedEnum.RP_MODE, 2), cal),
                    InPhase(Packet(MsgType.ACK, 0.530, 0.535), cal, MsgCategory.Response),
                    InPhase(Packet(MsgType.RP2_8PP, 11.500, 11.510, MsgDecodedEnum.RP_MODE, 2), cal),
                    InPhase(Packet(MsgType.ACK, 11.530, 11.535), cal, MsgCategory.Response),
                }, "V_1_2_4");

                // The RP/2 packet (XID 2), which the transmitter answers with a NAK.
                nak = ValidateOlderTest("QiDataModelTPR.QITestCasesV_1_3_2.TD_10_2_5_MP_TX_FOD_CALIBRATE_FO_ABSENT_TC1", new List<iMsg>
                {
                    InPhase(Packet(MsgType.Received_Power, 1.000, 1.020, MsgDecodedEnum.XID, 2), Phase_Type.Calibrate),
                    InPhase(Packet(MsgType.NAK, 1.030, 1.035), Phase_Type.Calibrate, MsgCategory.Response),
                });
            });

            Assert.Equal(TestResult.PASS, timed.TestResultObject.TestList.Find(t => t.TestName == "TD_5_4_3_4 : Verify timing between RP/1 packet and response of next RP/2 packet").TestResult);
            QITestResult rp2 = nak.TestResultObject.TestList.Find(t => t.TestName == "TD_10_2_5 : Verify RP/2 data packet");
            Assert.Equal(TestResult.FAIL, rp2.TestResult);
            Assert.Equal("No ACK response is generated for RP/2 data packet ", rp2.TestDesc);
        }

        /// <summary>
        /// Negotiation and configuration tests fail a base that misbehaves: one that never
        /// terminates power after an illegal packet, one whose negotiation holds no CPQ; and pass
        /// the ACK to the final SRQ/en of the S10 sequence tests.
        /// </summary>
        [Fact]
        public void NegotiationAndConfigurationTestsJudgeTheBasesAnswers()
        {
            TestCaseDetails illegal = null, timing = null;
            List<QITestResult> sequences = new List<QITestResult>();
            WithTprBackEnd("C3:TPR", (url, client, server) =>
            {
                // The identification packet, then the illegal CHS packet with the payload the test
                // expects; no coil-voltage assertion and no end marker follow it.
                illegal = ValidateOlderTest("QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_005", new List<iMsg>
                {
                    InPhase(Packet(MsgType.Identification, 0.500, 0.520), Phase_Type.Identification_And_Configuration_Phase),
                    InPhase(Packet(MsgType.Charge_Status, 1.000, 1.010, MsgDecodedEnum.Charge_Status, 0x52), Phase_Type.In_Data),
                });

                // The answered CFG, then a negotiation phase that holds no CPQ.
                Phase_Type idcfg = Phase_Type.Identification_And_Configuration_Phase;
                timing = ValidateOlderTest("QiDataModelTPR.QITestCasesV_1_3_2.TD_8_3_11_TEST_PTX_CPX_NEG_S07_TIM_002", new List<iMsg>
                {
                    InPhase(Packet(MsgType.Identification, 1.000, 1.010), idcfg),
                    InPhase(Packet(MsgType.Configuration, 1.015, 1.025), idcfg),
                    InPhase(Packet(MsgType.ACK, 1.030, 1.040), idcfg, MsgCategory.Response),
                    InPhase(Packet(MsgType.Specific_Request, 1.100, 1.110), Phase_Type.Negotiation_phase),
                });

                // The inserted sequence fsk, gp, rep, rp, rpr, gp, en, then the charger's ACK.
                foreach (string name in new[] { "TD_8_3_36_TEST_PTX_CPX_NEG_S10_ACK_003", "TD_8_3_37_TEST_PTX_CPX_NEG_S10_ACK_004" })
                {
                    int[] requests = { 3, 1, 5, 4, 2, 1, 0 };
                    List<iMsg> packets = requests.Select((request, i) => (iMsg)InPhase(Packet(MsgType.Specific_Request, 1.0 + 0.1 * i, 1.02 + 0.1 * i, MsgDecodedEnum.MSG_SRQ_FSK1_ld, request), Phase_Type.Negonn)).ToList();
                    packets.Add(InPhase(Packet(MsgType.ACK, 1.75, 1.76), Phase_Type.Negonn, MsgCategory.Response));
                    sequences.Add(ValidateOlderTest("QiDataModelTPR.QITestCasesV_1_3_2." + name, packets).TestResultObject);
                }
            });

            Assert.Equal(TestResult.FAIL, illegal.TestResultObject.TestResult);
            Assert.Equal(TestResult.FAIL, illegal.TestResultObject.TestList.Last().TestResult);
            Assert.Equal(3, timing.TestResultObject.TestList.Count);
            Assert.Equal(TestResult.FAIL, timing.TestResultObject.TestList[2].TestResult);
            Assert.Equal(TestResult.FAIL, timing.TestResultObject.TestResult);
            foreach (QITestResult result in sequences)
            {
                Assert.Equal("Response obtained for SRQ/en data packet is ACK", result.TestList.Last().TestDesc);
                Assert.Equal(TestResult.PASS, result.TestList.Last().TestResult);
            }
        }

        /// <summary>
        /// trestart_after_illegal runs from the end of the detach-level coil assertion to the start
        /// of the attach-level one: an attach-level assertion before the detach cannot end it.
        /// </summary>
        [Fact]
        public void RestartAfterIllegalIsMeasuredOnlyToAnAttachAfterTheDetach()
        {
            QIMsg illegal = Packet(MsgType.End_Power_Transfer, 1.000, 1.010);
            QIMsg ping = Packet(MsgType.DPING, 2.000, 2.070);
            AssersionMsg attachBefore = CoilAssertion(1.050, 1.090, 5000);
            AssersionMsg detach = CoilAssertion(1.100, 1.200, 100);
            AssersionMsg attachAfter = CoilAssertion(1.500, 1.600, 5000);

            QITestResult onlyBefore = null, after = null;
            WithTprBackEnd("C3:TPR", (url, client, server) =>
            {
                onlyBefore = new QITestResult("trestart_after_illegal");
                new MPP_Helper().Validate_tRestartAftIllegal(new List<AssersionMsg> { attachBefore, detach }, illegal, 200, 4000, onlyBefore, ping);
                after = new QITestResult("trestart_after_illegal");
                new MPP_Helper().Validate_tRestartAftIllegal(new List<AssersionMsg> { attachBefore, detach, attachAfter }, illegal, 200, 4000, after, ping);
            });

            Assert.Equal(TestResult.Invalid, onlyBefore.TestResult);
            Assert.Contains("Unable to measure trestart_after_illegal", onlyBefore.TestDesc);
            Assert.Equal(TestResult.PASS, after.TestResult);
            Assert.Equal(1.200, after.dStartCapTime, 3);
            Assert.Equal(1.500, after.dStopCapTime, 3);
        }

        /// <summary>
        /// A tester that sends what the test asks for passes: three RP/4 packets 24 s apart, and
        /// three reserved packets in the calibration phase before the RP/0 packet.
        /// </summary>
        [Fact]
        public void ExpectedRp4AndReservedPacketsPass()
        {
            TestCaseDetails rp4 = null, reserved = null;
            WithTprBackEnd("C3:TPR", (url, client, server) =>
            {
                // RP/4 packets starting 24.006 s apart.
                rp4 = ValidateOlderTest("QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_13_TEST_PTX_CPX_POW_S11_RP4_004", new[] { 5.000, 29.006, 53.012 }
                    .Select(start => (iMsg)InPhase(Packet(MsgType.MSG_RP_4_64561, start, start + 0.010, MsgDecodedEnum.RP_ID_24, 4), Phase_Type.Power)).ToList());

                // The identification packet (minor version 2), the reserved packets, the RP/0.
                Phase_Type cal = Phase_Type.Calibration_Phase;
                reserved = ValidateOlderTest("QiDataModelTPR.QITestCasesV_1_3_3.TD_8_4_7_TEST_PTX_CPX_POW_S11_OPT_016", new List<iMsg>
                {
                    InPhase(Packet(MsgType.Identification, 0.500, 0.520, MsgDecodedEnum.QIdecodedEnum_MINOR, 2), Phase_Type.Identification_And_Configuration_Phase),
                    InPhase(Packet(MsgType.RESERVED_228, 1.000, 1.010), cal),
                    InPhase(Packet(MsgType.RESERVED_228, 1.100, 1.110), cal),
                    InPhase(Packet(MsgType.RESERVED_228, 1.200, 1.210), cal),
                    InPhase(Packet(MsgType.CCD_GP, 2.000, 2.010), Phase_Type.Power_transfer_Phase),
                });
            });

            // The power transfer phase, the two intervals, the RP/4 packets.
            Assert.Equal("PASS PASS PASS PASS", string.Join(" ", rp4.TestResultObject.TestList.Select(t => t.TestResult)));
            Assert.Equal("tester sent 3 RP/4 packets", rp4.TestResultObject.TestList.Last().TestDesc);
            QITestResult reservedPackets = reserved.TestResultObject.TestList.Find(t => t.TestName == "TD_8_4_7 : Verify Reserved Packet");
            Assert.Equal(TestResult.PASS, reservedPackets.TestResult);
            Assert.Equal("Tester sent 3 Reserved packets", reservedPackets.TestDesc);
        }

        /// <summary>
        /// A bad answer to one packet is not masked by good answers to the others: a NAK to the
        /// newest RP/3 packet, no answer to the WPID/hi packet.
        /// </summary>
        [Fact]
        public void ABadAnswerIsNotMaskedByGoodAnswersToOtherPackets()
        {
            TestCaseDetails rp3 = null, wpid = null;
            WithTprBackEnd("C3:TPR", (url, client, server) =>
            {
                // Five RP/0, RP/3 pairs, each RP/3 answered: the newest with a NAK, the others
                // with a RefPingRes.
                Phase_Type neg = Phase_Type.PAYMENT_CAPABILNEG;
                List<iMsg> packets = new List<iMsg>();
                for (int i = 0; i < 5; i++)
                {
                    packets.Add(InPhase(Packet(MsgType.Control_Error, 0.95 + 0.1 * i, 0.96 + 0.1 * i, MsgDecodedEnum.MessageValue_, 0), neg));
                    packets.Add(InPhase(Packet(MsgType.Control_Error, 1.00 + 0.1 * i, 1.01 + 0.1 * i, MsgDecodedEnum.MessageValue_, 3), neg));
                    packets.Add(InPhase(Packet(i == 4 ? MsgType.NAK : MsgType.RefPingRes, 1.02 + 0.1 * i, 1.03 + 0.1 * i), neg, MsgCategory.Response));
                }
                rp3 = ValidateOlderTest("QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_31_TEST_PTX_CPX_POW_S13_RPX_001", packets);

                // The CFG; WPID/hi unanswered, WPID/lo acknowledged; then power transfer.
                Phase_Type np = Phase_Type.NP, power = Phase_Type.Power_transfer_Phase;
                wpid = ValidateOlderTest("QiDataModelTPR.QITestCasesV_1_3_2.TD_8_3_14_TEST_PTX_CPX_NEG_S07_WID_003", new List<iMsg>
                {
                    InPhase(Packet(MsgType.Configuration, 1.000, 1.010), Phase_Type.Identification_And_Configuration_Phase),
                    InPhase(Packet(MsgType.WPID_HI, 1.100, 1.110), np),
                    InPhase(Packet(MsgType.WPID_LO, 1.200, 1.210), np),
                    InPhase(Packet(MsgType.ACK, 1.220, 1.225), np, MsgCategory.Response),
                    InPhase(Packet(MsgType.Control_Error, 1.300, 1.310), power),
                    InPhase(Packet(MsgType.Control_Error, 1.400, 1.410), power),
                });
            });

            QITestResult responses = rp3.TestResultObject.TestList.Last();
            Assert.Equal("TD_8_4_31 : Verify Response of RP/3 packets", responses.TestName);
            Assert.Equal(TestResult.Warning, responses.TestResult);
            QITestResult wpidResponses = wpid.TestResultObject.TestList.Last();
            Assert.Equal(TestResult.Fail_Tester_Action, wpidResponses.TestResult);
            Assert.Equal("No response is generated for WPID/hi packet", wpidResponses.TestDesc);
        }

        /// <summary>
        /// A base that removes power in time after an illegal packet passes: T_terminate runs from
        /// the packet to the detach, not to an attach after it.
        /// </summary>
        [Fact]
        public void PowerRemovedInTimeAfterAnIllegalPacketPasses()
        {
            TestCaseDetails adt = null;
            WithTprBackEnd("C3:TPR", (url, client, server) =>
            {
                // ADT/2o in the negotiation phase, the detach 20 ms after its end; no coil-voltage
                // assertion.
                adt = ValidateNewerTest("QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests.TEST_PTX_CPX_CFG_S04_ILL_015", new List<iMsg>
                {
                    InPhase(Packet(MsgType.Auxiliary_Data_Transport_2_Odd, 1.000, 1.010), Phase_Type.Negotiation_phase),
                    InPhase(Packet(MsgType.DETACH, 1.030, 1.040), Phase_Type.Inactive_Legacy_State_),
                });
            });

            QITestResult tTerminate = adt.TestResultObject.TestList.Last();
            Assert.EndsWith(" : Measure T_terminate", tTerminate.TestName);
            Assert.Equal(TestResult.PASS, tTerminate.TestResult);
            Assert.StartsWith("Measured t_terminate is 20 ", tTerminate.TestDesc);
            Assert.Equal(TestResult.PASS, adt.TestResultObject.TestResult);
        }

        /// <summary>
        /// With no hold packet after the last illegal packet, the sub-results after it are still
        /// reported, not lost with an exception: T_terminate (not measurable) and the SRQ/GP check.
        /// </summary>
        [Fact]
        public void SubResultsAfterTheLastIllegalPacketAreReported()
        {
            TestCaseDetails adc = null;
            WithTprBackEnd("C3:TPR", (url, client, server) =>
            {
                // Two ADC packets in the negotiation phase, then a power transfer phase that holds
                // a control error and no hold packet.
                adc = ValidateNewerTest("QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests.TEST_PTX_CPX_NEG_S07_ILL_008", new List<iMsg>
                {
                    InPhase(Packet(MsgType.MsgAuxiliaryControl, 1.000, 1.010), Phase_Type.PTx_to_PRx_Negotiation),
                    InPhase(Packet(MsgType.MsgAuxiliaryControl, 1.050, 1.060), Phase_Type.PTx_to_PRx_Negotiation),
                    InPhase(Packet(MsgType.Control_Error, 1.200, 1.210), Phase_Type.PTx_Power_Transfer),
                });
            });

            QITestResult tTerminate = adc.TestResultObject.TestList.Find(t => t.TestName.EndsWith(" : Measure T_terminate"));
            Assert.Equal(TestResult.FailedManual, tTerminate?.TestResult);
            Assert.Equal("Could not find hold packet after ADC packet, unable to measure T_terminate", tTerminate.TestDesc);
            Assert.Equal(TestResult.PASS, adc.TestResultObject.TestList.Find(t => t.TestName.EndsWith(" : Verify SRQ/GP packet"))?.TestResult);
        }

        /// <summary>
        /// A bad answer is not passed: a NAK to the GRQ/id packet, an invalid signature in the
        /// second Challenge Auth response.
        /// </summary>
        [Fact]
        public void ABadAnswerIsNotMaskedAsAPass()
        {
            TestCaseDetails id = null, signature = null;
            WithTprBackEnd("C3:TPR", (url, client, server) =>
            {
                // GRQ/id in the identification phase, answered by a NAK.
                Phase_Type idn = Phase_Type.QPP_Identification;
                id = ValidateOlderTest("QiDataModelTPR.QITestCasesV_1_3_2.TD_8_3_31_TEST_PTX_CPX_NEG_S09_IDX_001", new List<iMsg>
                {
                    InPhase(Packet(MsgType.MSG_DATA, 1.000, 1.010, MsgDecodedEnum._GRQ_cap, 48), idn),
                    InPhase(Packet(MsgType.NAK, 1.020, 1.025), idn, MsgCategory.Response),
                });

                // The power transfer phase, then two Challenge Auth responses, the second signature
                // invalid.
                List<iMsg> packets = new List<iMsg> { InPhase(Packet(MsgType.Control_Error, 1.000, 1.010), Phase_Type.Power_transfer_Phase) };
                packets.AddRange(new[] { Auth_Status.OKPASS, Auth_Status.Fail }.Select((status, i) => (iMsg)new AssersionMsg
                    { msgCategory = MsgCategory.FW_Assertion, AuthPktType = Auth_Pkt_Type.ChallengeRes, AuthStat = status, dStartTime = 2.0 + i, dStopTime = 2.1 + i }));
                signature = ValidateOlderTest("QiDataModelTPR.QITestCasesV_1_3_2.TD_9_2_7_TEST_PTX_APX_CHA_NDS_001", packets);
            });

            QITestResult response = id.TestResultObject.TestList.Last();
            Assert.Equal("TD_8_3_31 : Verify Response of GRQ/id packet", response.TestName);
            Assert.Equal(TestResult.FAIL, response.TestResult);
            Assert.Equal(TestResult.FAIL, id.TestResultObject.TestResult);
            QITestResult signatures = signature.TestResultObject.TestList.Find(t => t.TestName == "TD 9_2_7 : Validate Signature in Challenge Auth Responses");
            Assert.Equal(TestResult.FAIL, signatures?.TestResult);
            Assert.Contains("Challenge Auth response 2 is not valid", signatures.TestDesc);
        }

        /// <summary>
        /// An RP/1 packet that the base answers with an ACK, not a reject, fails the response
        /// check and the test, in both RP/1 tests.
        /// </summary>
        [Fact]
        public void AnRp1PacketAnsweredWithAnAckFails()
        {
            List<QITestResult> results = new List<QITestResult>();
            WithTprBackEnd("C3:TPR", (url, client, server) =>
            {
                foreach (string name in new[] { "TEST_PTX_CPX_POW_S13_RP1_002", "TEST_PTX_CPX_POW_S13_RP1_003" })
                {
                    // SRQ/2 and the inserted SRQ/3 in the negotiation phase, each acknowledged;
                    // then two RP/1 packets in power transfer, each answered with an ACK.
                    Phase_Type neg = Phase_Type.Negotiation_phase, power = Phase_Type.Power_Carrier;
                    QIMsg inserted = Packet(MsgType.QIMsg32B2_V1_0_SRQ, 1.100, 1.110, MsgDecodedEnum.PIN, 3);
                    inserted.iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Vendor_Specific_Request, 3, 3));
                    results.Add(ValidateNewerTest("QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Power_Transfer_Phase_Tests." + name, new List<iMsg>
                    {
                        InPhase(Packet(MsgType.QIMsg32B2_V1_0_SRQ, 1.000, 1.010, MsgDecodedEnum.PIN, 2), neg),
                        InPhase(Packet(MsgType.QIMsg20B6_V1_0_ACK, 1.020, 1.025), neg, MsgCategory.Response),
                        InPhase(inserted, neg),
                        InPhase(Packet(MsgType.QIMsg20B6_V1_0_ACK, 1.120, 1.125), neg, MsgCategory.Response),
                        InPhase(Packet(MsgType.QIMsg32F1_V1_3_RP_1, 2.000, 2.010, MsgDecodedEnum.rp_kind, 1), power),
                        InPhase(Packet(MsgType.QIMsg20B6_V1_0_ACK, 2.020, 2.025), power, MsgCategory.Response),
                        InPhase(Packet(MsgType.QIMsg32F1_V1_3_RP_1, 3.000, 3.010, MsgDecodedEnum.rp_kind, 1), power),
                        InPhase(Packet(MsgType.QIMsg20B6_V1_0_ACK, 3.020, 3.025), power, MsgCategory.Response),
                    }, "V_2_0_0").TestResultObject);
                }
            });

            foreach (QITestResult result in results)
            {
                List<QITestResult> responses = result.TestList.FindAll(t => t.TestName.EndsWith("Verify Responses of RP/1 packets"));
                Assert.Equal(2, responses.Count);
                Assert.All(responses, response => Assert.Equal(TestResult.FAIL, response.TestResult));
                Assert.EndsWith(" is QIMsg20B6_V1_0_ACK", responses[0].TestDesc);
                Assert.Equal(TestResult.FAIL, result.TestResult);
            }
        }

        /// <summary>
        /// A shutdown phase after the EPT/cc packet that holds no detach message fails the
        /// shutdown time, which is reported, not lost with an exception.
        /// </summary>
        [Fact]
        public void AShutdownWithoutADetachFailsTheShutdownTime()
        {
            TestCaseDetails ept = null;
            WithTprBackEnd("C3:TPR", (url, client, server) =>
            {
                // A control error and the EPT/cc packet, then a shutdown phase holding an
                // undecoded packet and no detach.
                Phase_Type power = Phase_Type.Power_transfer_Phase;
                ept = ValidateNewerTest("QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests.TEST_PTX_CPX_POW_SXF_EPT_001", new List<iMsg>
                {
                    InPhase(Packet(MsgType.Control_Error, 0.900, 0.910), power),
                    InPhase(Packet(MsgType.End_power, 1.000, 1.010, MsgDecodedEnum.EPT_Configuration_0, 1), power),
                    InPhase(Packet(MsgType.Unknown, 1.100, 1.110), Phase_Type.Shutdown),
                });
            });

            Assert.Equal(TestResult.PASS, ept.TestResultObject.TestList.Find(t => t.TestName.EndsWith(" : Verify EPT/cc packet"))?.TestResult);
            QITestResult shutdownTime = ept.TestResultObject.TestList.Find(t => t.TestName.EndsWith(" : Measure Shutdown time"));
            Assert.Equal(TestResult.FAIL, shutdownTime?.TestResult);
            Assert.Equal("BSUT failed to detach", shutdownTime.TestDesc);
            Assert.Equal(TestResult.FAIL, ept.TestResultObject.TestResult);
        }

        /// <summary>
        /// An illegal packet sent outside its window fails, and the pass of its repeats' timing
        /// and value does not overwrite that: a PCH packet 9 s after the first control error, an
        /// SRQ packet 9 s after the EOP packet.
        /// </summary>
        [Fact]
        public void AnIllegalPacketOutsideItsWindowFailsThoughItsRepeatsPass()
        {
            TestCaseDetails hold = null, request = null;
            WithTprBackEnd("C3:TPR", (url, client, server) =>
            {
                // Twenty control errors from 1 s; PCH packets (0x0A) from 10 s, 5 s apart; the
                // EOC 20 ms after the last.
                List<iMsg> packets = Enumerable.Range(0, 20).Select(i => (iMsg)InPhase(Packet(MsgType.Control_Error, 1.0 + 0.25 * i, 1.01 + 0.25 * i), Phase_Type.Power_transfer_Phase)).ToList();
                packets.AddRange(Enumerable.Range(0, 5).Select(i => (iMsg)InPhase(Packet(MsgType.Power_Control_Hold_off, 10.0 + 5 * i, 10.01 + 5 * i, MsgDecodedEnum.Power_Control_Hold_Off_DataPacket, 0x0A), Phase_Type.Negotiation_phase)));
                packets.Add(InPhase(Packet(MsgType.End_Of_Charge, 30.030, 30.040), Phase_Type.power_removed));
                hold = ValidateNewerTest("QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests.TEST_PTX_CPX_POW_S11_ILL_002", packets);

                // Twenty control errors and the EOP at 6 s; in interrogation a control error,
                // then SRQ packets (0x01) from 15 s, 5 s apart; the CFG 20 ms after the last.
                packets = Enumerable.Range(0, 20).Select(i => (iMsg)InPhase(Packet(MsgType.Control_Error, 1.0 + 0.25 * i, 1.01 + 0.25 * i), Phase_Type.Power_transfer_Phase)).ToList();
                packets.Add(InPhase(Packet(MsgType.End_of_packet, 6.000, 6.010), Phase_Type.Power_transfer_Phase));
                packets.Add(InPhase(Packet(MsgType.Control_Error, 6.500, 6.510), Phase_Type.Power_Signal_Interrogation));
                packets.AddRange(Enumerable.Range(0, 5).Select(i => (iMsg)InPhase(Packet(MsgType.Specific_Request_packet_first_data_byte, 15.0 + 5 * i, 15.01 + 5 * i, MsgDecodedEnum.Specific_Request_Packet_Data, 0x01), Phase_Type.Power_Signal_Interrogation)));
                packets.Add(InPhase(Packet(MsgType.Configuration_packet1, 35.030, 35.040), Phase_Type.Identification_And_Configuration_Phase));
                request = ValidateNewerTest("QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests.TEST_PTX_CPX_POW_S11_ILL_004", packets);
            });

            QITestResult pch = hold.TestResultObject.TestList.Find(t => t.TestName.EndsWith(" : Verify Power Control Hold off packet"));
            Assert.Equal(TestResult.FAIL, pch?.TestResult);
            Assert.StartsWith("Power Control Hold off packet is observed at ", pch.TestDesc);
            QITestResult srq = request.TestResultObject.TestList.Find(t => t.TestName.EndsWith(" : Verify Specific Request packet"));
            Assert.Equal(TestResult.FAIL, srq?.TestResult);
            Assert.StartsWith("Tester sent Specific Request packet at ", srq.TestDesc);
        }

        /// <summary>The packet in the given phase, of the given category.</summary>
        private static QIMsg InPhase(QIMsg packet, Phase_Type phase, MsgCategory category = MsgCategory.RPP)
        {
            packet.phaseType = phase;
            packet.msgCategory = category;
            return packet;
        }

        private static AssersionMsg CoilAssertion(double start, double stop, double mV)
        {
            return new AssersionMsg { msgType = MsgType.COIL_CONDITION, dStartTime = start, dStopTime = stop, voltRegulationVal_mV = mV };
        }
    }
}
