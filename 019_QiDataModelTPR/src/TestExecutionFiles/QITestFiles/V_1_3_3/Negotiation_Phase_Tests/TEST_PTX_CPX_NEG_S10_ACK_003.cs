/*
 * Runs one negotiation-phase compliance check and grades the capture it records. ExecuteTestcase
 * wraps a capture session between Start_Service and Stop_Service and, for a selected test, stores
 * the captured messages as the first entry of qIvalidationhelpers. ValidateTest must run after it,
 * because it reads that entry and passes it to ValidateSubTest. ValidateSubTest finds the phase-2
 * block, walks seven SRQ command packets in order with each lookup chained from the one before,
 * and then checks which response follows SRQ/en. Outcomes are recorded as child QITestResult steps
 * on the test case's result object; the returned bool is not set from any check.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using TelroTra;
using LordeLix;
using QiDataResultsModel;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    /// <summary>
    /// Test case run through the TCExecutionAbstract overrides; ObjComm, testCase and
    /// qIvalidationhelpers are not declared in this class.
    /// </summary>
    class TEST_PTX_CPX_NEG_S10_ACK_003 : TCExecutionAbstract
    {
        /// <summary>
        /// Capture stage: opens the service, captures only when the test is selected, and closes
        /// the service on both paths, so an unselected test adds nothing to qIvalidationhelpers.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool final = false;
            // Opened before the selection check so that the Stop_Service call below pairs with it
            // whether or not the capture runs.
            ObjComm.Start_Service(this.testCase.TestId, null);

            if (this.testCase.TestResultObject.m_IsSelected)
            {
                // Starts the capture on the listening coil under the PTx pulse section for spec
                // V_1_3_3; every argument is positional, so an edit must keep each slot in its
                // place.
                ObjComm.StartTestCase_V_1_3(36, CoilType.ListeningCoil, AppFrameWork.SectionID.E_1_3_14_POL_PTx_Pulse, false, true, null, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3_3);

                // The transmitter prompt comes before the tester prompt, and both are issued
                // before the wait below begins.
                ObjComm.Pol_UserInteractions(TestAction.TRANSMITTER_STARTED, CoilType.TransmittingCoil, true, true);
                ObjComm.Pol_UserInteractions(TestAction.TESTER_STARTED, CoilType.ListeningCoil, true, true);
                // Waits for the capture while tracking ObjComm.iFWmsupdateCount against the single
                // expected element from AddStatusMsgs, whose texts tell the operator whether SRQ
                // packets are arriving.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The capture is wrapped as subtest 1 on the listening coil; ValidateTest reads
                // only index 0, so this must stay the first helper added.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.COMPL_SUBTEST_1, CoilType.ListeningCoil));
            }
            ObjComm.Stop_Service(testCase.TestId, null);

            return final;
        }

        /// <summary>
        /// Grading stage: only the first stored helper is graded, and this method returns whatever
        /// ValidateSubTest returns.
        /// </summary>
        public override bool ValidateTest()
        {
            bool final = false;

            if (qIvalidationhelpers.Count > 0)
            {
                final = this.ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.PASS)
            {
                // No capture was stored: a result already at PASS is left as it is, and any other
                // result becomes TEST_INTERRUPT with a rerun hint.
                testCase.TestResultObject.UpdateTestResult(TestResult.TEST_INTERRUPT);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return final;
        }
        /// <summary>
        /// Builds the step results for one capture (phase found, packet sequence, request checks,
        /// SRQ/en response) and adds each to qITest once it is settled.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool final = false;
            try
            {
                // negSubStep1 tracks the packet sequence, negSubStep2 collects every
                // VerifySpecificRequest outcome, and negSubStep3 holds the SRQ/en response
                // verdict.
                QITestResult tExtendedQIPhaseControl = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Negotiation Phase", QITestResultTypeEnum.TEST_TYPE_TEST_STEP);
                QITestResult negSubStep1 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted Packet sequence", QITestResultTypeEnum.TEST_TYPE_TEST_STEP);
                QITestResult negSubStep2 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Validate Inserted Packet sequence", QITestResultTypeEnum.TEST_TYPE_RESULT);
                QITestResult negSubStep3 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of SRQ/en data packet", QITestResultTypeEnum.TEST_TYPE_RESULT);

                if (QIHelper.QIAppmode == QIAppMode.QI_PTx_CPx_API_V_1_3_3)
                {
                    tExtendedQIPhaseControl = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Negotiation Phase", QITestResultTypeEnum.TEST_TYPE_TEST_STEP);
                    negSubStep1 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted Packet sequence", QITestResultTypeEnum.TEST_TYPE_TEST_STEP);
                    negSubStep2 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Validate Inserted Packet sequence", QITestResultTypeEnum.TEST_TYPE_RESULT);
                    negSubStep3 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of SRQ/en data packet", QITestResultTypeEnum.TEST_TYPE_RESULT);
                }
                #region Variables

                //Negotiation Phase Variables
                QIPhaseControl negotiationPhase = null;
                // A phase-3 block anchors the search: when one is found, the negotiation phase is
                // the phase-2 block looked up before its index.
                QIPhaseControl txPingResponse = this.ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.QI_PHASE_3, 0, 0, MsgType.E_MSGTYPE_UNKNOWN);

                if (txPingResponse != null)
                    negotiationPhase = this.ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.QI_PHASE_2, txPingResponse.index);
                else
                {
                    // Without a phase 3, the phase-2 block holding an extended-identification
                    // command is looked up first with the extra true argument and, if that finds
                    // nothing, again without it.
                    if (this.ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.QI_PHASE_2, MsgType.QI_COMMAND, 0, MsgDecodedEnum.RPP_1_0_0_COMMAND_EXTENDED_IDENTIFICATION, true) != null)
                        negotiationPhase = this.ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.QI_PHASE_2, MsgType.QI_COMMAND, 0, MsgDecodedEnum.RPP_1_0_0_COMMAND_EXTENDED_IDENTIFICATION, true);
                    else
                        negotiationPhase = this.ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.QI_PHASE_2, MsgType.QI_COMMAND, 0, MsgDecodedEnum.RPP_1_0_0_COMMAND_EXTENDED_IDENTIFICATION);

                }

                // Everything below needs the phase; if none is found, only the phase step is
                // reported, as TEST_INTERRUPT.
                if (negotiationPhase != null)
                {
                    tExtendedQIPhaseControl.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(tExtendedQIPhaseControl);

                    List<QIMsg> qiSRQPkts = this.ObjComm.objhelper.GetListOfSimilarPacketsinPhase(negotiationPhase.qIMsgs, MsgType.QI_COMMAND);
                    QIMsg tExtendedSRQFSK = null;
                    QIMsg tExtendedSRQGP_1 = null;
                    QIMsg tExtendedSRQREP = null;
                    QIMsg tExtendedSRQRP = null;
                    QIMsg tExtendedSRQRPR = null;
                    QIMsg tExtendedSRQGP_2 = null;
                    QIMsg tExtendedSRQEN = null;
                    List<MsgType> listCodesRecorded = new List<MsgType>() { MsgType.msg_S16_BaseExtendedIdentificationGotoAck,
                                                                MsgType.msg_S16_BaseExtendedIdentificationNAck,
                                                                MsgType.msg_S16_BaseExtendedIdentificationQuitAck,
                                                                MsgType.msg_S16_SecondExtendedIdentificationAck};

                    // SRQ/fsk starts the chain with 3.000; for each later packet that gets a
                    // request check, the search value matches the first number passed to
                    // VerifySpecificRequest (gp 1, rep 5, rp 4, gp 1, en 0), and rpr is searched
                    // with 2.000.
                    tExtendedSRQFSK = this.ObjComm.objhelper.GetExpectedQIMessage(negotiationPhase.qIMsgs, MsgType.QI_COMMAND, MsgDecodedEnum.RPP_1_0_0_COMMAND_EXTENDED_IDENTIFICATION, 3.000);
                    // Only a packet of type QI_COMMAND starts the chain.
                    if (tExtendedSRQFSK != null && tExtendedSRQFSK.msgType == MsgType.QI_COMMAND)
                    {
                        // negSubStep1 becomes PASS as soon as SRQ/fsk is found; any later missing
                        // packet overwrites it with TEST_INTERRUPT, so PASS stands only when all
                        // seven are found.
                        negSubStep1.UpdateTestResult(TestResult.PASS);
                        negSubStep1.UpdateTestDesc("Tester sent SRQ/fsk at " + StaticHelpers.FormatTime(tExtendedSRQFSK.dStartTime, Units.QI_UNITS_SECOND));
                        // Both sequence results are pinned to SRQ/fsk's global packet index and
                        // its start and stop times, marking where the sequence begins.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(negSubStep1, tExtendedSRQFSK.GlobalPktIndex, tExtendedSRQFSK.dStartTime, tExtendedSRQFSK.dStopTime);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(negSubStep2, tExtendedSRQFSK.GlobalPktIndex, tExtendedSRQFSK.dStartTime, tExtendedSRQFSK.dStopTime);
                        // SRQ/fsk is checked with 3, -1, 0, 0; this and every later check write
                        // into negSubStep2.
                        this.ObjComm.objhelper.VerifySpecificRequest(negSubStep2, tExtendedSRQFSK, 3, -1, 0, 0);

                        // Each next packet is looked up relative to the previous packet's iMsgInd,
                        // chaining the lookups in the order fsk, gp, rep, rp, rpr, gp, en.
                        tExtendedSRQGP_1 = this.ObjComm.objhelper.GetExpectedLastQIMessage(negotiationPhase.qIMsgs, MsgType.QI_COMMAND, MsgDecodedEnum.RPP_1_0_0_COMMAND_EXTENDED_IDENTIFICATION, 1.000, tExtendedSRQFSK.iMsgInd);

                        if (tExtendedSRQGP_1 != null)
                        {
                            negSubStep1.UpdateTestDesc("Tester sent SRQ/gp at " + StaticHelpers.FormatTime(tExtendedSRQGP_1.dStartTime, Units.QI_UNITS_SECOND));
                            // The first SRQ/gp is checked with 10 in the third slot, and the
                            // second gp below uses 16 there, so swapping the two calls changes
                            // what each gp is checked against.
                            this.ObjComm.objhelper.VerifySpecificRequest(negSubStep2, tExtendedSRQGP_1, 1, -1, 10, -1);
                            tExtendedSRQREP = this.ObjComm.objhelper.GetExpectedLastQIMessage(negotiationPhase.qIMsgs, MsgType.QI_COMMAND, MsgDecodedEnum.RPP_1_0_0_COMMAND_EXTENDED_IDENTIFICATION, 5.000, tExtendedSRQGP_1.iMsgInd);

                            if (tExtendedSRQREP != null)
                            {
                                negSubStep1.UpdateTestDesc("Tester sent SRQ/rep at " + StaticHelpers.FormatTime(tExtendedSRQREP.dStartTime, Units.QI_UNITS_SECOND));
                                this.ObjComm.objhelper.VerifySpecificRequest(negSubStep2, tExtendedSRQREP, 5, -1, 62, -1);
                                tExtendedSRQRP = this.ObjComm.objhelper.GetExpectedLastQIMessage(negotiationPhase.qIMsgs, MsgType.QI_COMMAND, MsgDecodedEnum.RPP_1_0_0_COMMAND_EXTENDED_IDENTIFICATION, 4.000, tExtendedSRQREP.iMsgInd);

                                if (tExtendedSRQRP != null)
                                {
                                    negSubStep1.UpdateTestDesc("Tester sent SRQ/rp at " + StaticHelpers.FormatTime(tExtendedSRQRP.dStartTime, Units.QI_UNITS_SECOND));
                                    this.ObjComm.objhelper.VerifySpecificRequest(negSubStep2, tExtendedSRQRP, 4, -1, 10, -1);
                                    tExtendedSRQRPR = this.ObjComm.objhelper.GetExpectedLastQIMessage(negotiationPhase.qIMsgs, MsgType.QI_COMMAND, MsgDecodedEnum.RPP_1_0_0_COMMAND_EXTENDED_IDENTIFICATION, 2.000, tExtendedSRQRP.iMsgInd);

                                    if (tExtendedSRQRPR != null)
                                    {
                                        negSubStep1.UpdateTestDesc("Tester sent SRQ/rpr at " + StaticHelpers.FormatTime(tExtendedSRQRPR.dStartTime, Units.QI_UNITS_SECOND));
                                        // The second SRQ/gp uses the same 1.000 as the first, but
                                        // it is looked up from rpr's index rather than from fsk's.
                                        tExtendedSRQGP_2 = this.ObjComm.objhelper.GetExpectedLastQIMessage(negotiationPhase.qIMsgs, MsgType.QI_COMMAND, MsgDecodedEnum.RPP_1_0_0_COMMAND_EXTENDED_IDENTIFICATION, 1.000, tExtendedSRQRPR.iMsgInd);

                                        if (tExtendedSRQGP_2 != null)
                                        {
                                            negSubStep1.UpdateTestDesc("Tester sent SRQ/gp at " + StaticHelpers.FormatTime(tExtendedSRQGP_2.dStartTime, Units.QI_UNITS_SECOND));
                                            this.ObjComm.objhelper.VerifySpecificRequest(negSubStep2, tExtendedSRQGP_2, 1, -1, 16, -1);
                                            tExtendedSRQEN = this.ObjComm.objhelper.GetExpectedLastQIMessage(negotiationPhase.qIMsgs, MsgType.QI_COMMAND, MsgDecodedEnum.RPP_1_0_0_COMMAND_EXTENDED_IDENTIFICATION, 0.000, tExtendedSRQGP_2.iMsgInd);

                                            if (tExtendedSRQEN != null)
                                            {
                                                negSubStep1.UpdateTestDesc("Tester sent SRQ/en at " + StaticHelpers.FormatTime(tExtendedSRQEN.dStartTime, Units.QI_UNITS_SECOND));
                                                // All seven packets were found; negSubStep1 keeps
                                                // the PASS set at SRQ/fsk and gets a summary of the
                                                // full sequence.
                                                negSubStep1.UpdateTestDesc("Tester sent expected packet sequence i.e, SRQ/fsk SRQ/gp SRQ/rep SRQ/rp SRQ/rpr SRQ/gp SRQ/en ");
                                                // SRQ/en uses the shorter VerifySpecificRequest form
                                                // with 0 and 3, unlike the four-value calls above.
                                                this.ObjComm.objhelper.VerifySpecificRequest(negSubStep2, tExtendedSRQEN, 0, 3);
                                            }
                                            else
                                            {
                                                // Each else branch from here outward marks
                                                // negSubStep1 TEST_INTERRUPT and names the first
                                                // packet not found; a miss stops the chain, leaving
                                                // every later packet null.
                                                negSubStep1.UpdateTestResult(TestResult.TEST_INTERRUPT);
                                                negSubStep1.UpdateTestDesc("Tester unable to send SRQ/en, Verify the setup and rerun");
                                            }
                                        }
                                        else
                                        {
                                            negSubStep1.UpdateTestResult(TestResult.TEST_INTERRUPT);
                                            negSubStep1.UpdateTestDesc("Tester unable to send SRQ/gp_2, Verify the setup and rerun");
                                        }
                                    }
                                    else
                                    {
                                        negSubStep1.UpdateTestResult(TestResult.TEST_INTERRUPT);
                                        negSubStep1.UpdateTestDesc("Tester unable to send SRQ/rpr, Verify the setup and rerun");
                                    }
                                }
                                else
                                {
                                    negSubStep1.UpdateTestResult(TestResult.TEST_INTERRUPT);
                                    negSubStep1.UpdateTestDesc("Tester unable to send SRQ/rp, Verify the setup and rerun");
                                }
                            }
                            else
                            {
                                negSubStep1.UpdateTestResult(TestResult.TEST_INTERRUPT);
                                negSubStep1.UpdateTestDesc("Tester unable to send SRQ/rep, Verify the setup and rerun");
                            }
                        }
                        else
                        {
                            negSubStep1.UpdateTestResult(TestResult.TEST_INTERRUPT);
                            negSubStep1.UpdateTestDesc("Tester unable to send SRQ/gp, Verify the setup and rerun");
                        }
                    }
                    else
                    {
                        negSubStep1.UpdateTestResult(TestResult.TEST_INTERRUPT);
                        negSubStep1.UpdateTestDesc("Tester unable to send SRQ/fsk, Verify the setup and rerun");
                    }

                    // Both sequence results are added even when the chain broke, so a partial
                    // sequence is still reported with the checks it reached.
                    qITest.AddTest(negSubStep1);
                    qITest.AddTest(negSubStep2);
                    // The response check runs only when SRQ/en was found; otherwise negSubStep3 is
                    // reported as TEST_INTERRUPT.
                    if (tExtendedSRQEN != null)
                    {
                        // The response is looked up across the whole capture in
                        // qIvalidationhelper.qIMsgs, not just the negotiation phase, with SRQ/en
                        // as the request and LPP_DATA10 as the decode.
                        QIMsg srqEnresponse = this.ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, tExtendedSRQEN, MsgDecodedEnum.LPP_DATA10);

                        if (srqEnresponse != null)
                        {
                            // Only GotoAck passes; any other type, such as NAck or QuitAck, fails
                            // the step, and the description records the type received.
                            if (srqEnresponse.msgType == MsgType.msg_S16_BaseExtendedIdentificationGotoAck)
                                negSubStep3.UpdateTestResult(TestResult.PASS);
                            else
                                negSubStep3.UpdateTestResult(TestResult.FAIL);

                            negSubStep3.UpdateTestDesc("Response obtained for SRQ/en data packet is " + srqEnresponse.msgType.ToString());
                        }
                        else
                        {
                            negSubStep3.UpdateTestResult(TestResult.TEST_INTERRUPT);
                            negSubStep3.UpdateTestDesc("No Response obtained for SRQ/en data packet");
                        }

                        // negSubStep3 is pinned to SRQ/en's index and timing whether or not a
                        // response came back.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(negSubStep3, tExtendedSRQEN.GlobalPktIndex, tExtendedSRQEN.dStartTime, tExtendedSRQEN.dStopTime);
                    }
                    else
                    {
                        negSubStep3.UpdateTestDesc("Tester unable to send SRQ/en packet, Verify the setup and rerun");
                        negSubStep3.UpdateTestResult(TestResult.TEST_INTERRUPT);
                    }

                    qITest.AddTest(negSubStep3);
                }
                else
                {
                    // No negotiation phase was found: the phase step is the only result added, and
                    // no sequence or response steps appear.
                    tExtendedQIPhaseControl.UpdateTestResult(TestResult.TEST_INTERRUPT);
                    tExtendedQIPhaseControl.UpdateTestDesc("BSUT could not enter into Negotiation phase with SRQ/en packet, Verify the setup and rerun.");
                    qITest.AddTest(tExtendedQIPhaseControl);
                }
                #endregion
            }
                catch (Exception ex)
            {
                // Exceptions are logged with the test id and swallowed; steps already added to
                // qITest stay in the report, and the method still returns final.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Both, testCase.TestId + " --> ValidateTest()" + ex);
            }

            return final;
        }
        /// <summary>
        /// Builds the status list watched by waitforvalidMsgs: one element expecting a command from
        /// the BSUT decoded as LPP_DATA10, with the operator texts for arrived and not yet arrived.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> si_statMsgs = new List<StatusMessageElement>();

            StatusMessageElement tExtendedSRQFSK = new StatusMessageElement(MsgType.QI_COMMAND, false, QIMsgDirection.FROM_BSUT, MsgDecodedEnum.LPP_DATA10);
            tExtendedSRQFSK.strReceivedExpData = "Tester sent sequence of SRQ data packets.";
            tExtendedSRQFSK.strNotreceivedExpData = "Tester yet to send sequence of SRQ packets, please adjust the coil!";

            si_statMsgs.Add(tExtendedSRQFSK);
            StatusMessage si_statusmsg = new StatusMessage(si_statMsgs);
            return si_statusmsg;
        }
    }
}
