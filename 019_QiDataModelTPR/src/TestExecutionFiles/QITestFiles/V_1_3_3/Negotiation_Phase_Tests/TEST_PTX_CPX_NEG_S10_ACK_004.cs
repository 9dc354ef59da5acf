/*
 * Runs one negotiation-phase compliance check and grades its capture, with the same stages as its
 * sibling test but different request-check values. ExecuteTestcase opens the service, captures
 * only for a selected test, stores the messages as the first qIvalidationhelpers entry, and always
 * closes the service. ValidateTest reads that entry and hands it to ValidateSubTest, so it must
 * follow ExecuteTestcase. ValidateSubTest locates the phase-2 block, walks seven chained SRQ
 * command packets, checks each packet's request values, and grades the response to SRQ/en.
 * Verdicts live in the QITestResult steps added to the test's result object; the returned bool is
 * not set from any check.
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
    /// qIvalidationhelpers are used here without being declared in this class.
    /// </summary>
    class TEST_PTX_CPX_NEG_S10_ACK_004 : TCExecutionAbstract
    {
        /// <summary>
        /// Capture stage; when the test is not selected, only the service start and stop run, and
        /// no helper is stored.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool final = false;
            // Started ahead of the selection check, so the Stop_Service call below closes it on
            // both paths.
            ObjComm.Start_Service(this.testCase.TestId, null);

            if (this.testCase.TestResultObject.m_IsSelected)
            {
                // Starts the capture on the listening coil for spec V_1_3_3 under the PTx pulse
                // section; the arguments are positional, so each must stay in its slot.
                ObjComm.StartTestCase_V_1_3(37, CoilType.ListeningCoil, AppFrameWork.SectionID.E_1_3_14_POL_PTx_Pulse, false, true, null, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3_3);

                // The operator is asked to start the transmitter and then the tester, both before
                // the wait below.
                ObjComm.Pol_UserInteractions(TestAction.TRANSMITTER_STARTED, CoilType.TransmittingCoil, true, true);
                ObjComm.Pol_UserInteractions(TestAction.TESTER_STARTED, CoilType.ListeningCoil, true, true);
                // Waits on the capture using ObjComm.iFWmsupdateCount and the one expected element
                // from AddStatusMsgs, whose texts prompt coil adjustment until SRQ packets appear.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Stored as subtest 1 on the listening coil; ValidateTest grades only index 0, so
                // this must remain the first entry.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.COMPL_SUBTEST_1, CoilType.ListeningCoil));
            }
            ObjComm.Stop_Service(testCase.TestId, null);

            return final;
        }

        /// <summary>
        /// Grading stage; it passes the first stored helper to ValidateSubTest and returns its
        /// result.
        /// </summary>
        public override bool ValidateTest()
        {
            bool final = false;
            if (qIvalidationhelpers.Count > 0)
            {
                final = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.PASS)
            {
                // Nothing was captured: a result already at PASS is kept, and anything else
                // becomes TEST_INTERRUPT with a rerun hint.
                testCase.TestResultObject.UpdateTestResult(TestResult.TEST_INTERRUPT);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return final;
        }

        /// <summary>
        /// Produces the phase, sequence, request-check and SRQ/en response steps for one capture,
        /// adding each to qITest as it is decided.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool final = false;
            try
            {
                // The phase step plus three results: negSubStep1 for the packet sequence,
                // negSubStep2 for the shared request checks, and negSubStep3 for the SRQ/en
                // response.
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
                // When a phase-3 block exists, the negotiation phase is the phase-2 block looked
                // up before that block's index.
                QIPhaseControl txPingResponse = this.ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.QI_PHASE_3, 0, 0, MsgType.E_MSGTYPE_UNKNOWN);

                if (txPingResponse != null)
                    negotiationPhase = this.ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.QI_PHASE_2, txPingResponse.index);
                else
                {
                    // With no phase 3, the phase-2 block containing an extended-identification
                    // command is looked up with the true argument first, and without it if that
                    // returns null.
                    if (this.ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.QI_PHASE_2, MsgType.QI_COMMAND, 0, MsgDecodedEnum.RPP_1_0_0_COMMAND_EXTENDED_IDENTIFICATION, true) != null)
                        negotiationPhase = this.ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.QI_PHASE_2, MsgType.QI_COMMAND, 0, MsgDecodedEnum.RPP_1_0_0_COMMAND_EXTENDED_IDENTIFICATION, true);
                    else
                        negotiationPhase = this.ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.QI_PHASE_2, MsgType.QI_COMMAND, 0, MsgDecodedEnum.RPP_1_0_0_COMMAND_EXTENDED_IDENTIFICATION);

                }

                // The sequence and response steps need this phase; if it is missing, only a
                // TEST_INTERRUPT phase step is reported.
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

                    // SRQ/fsk is looked up with 3.000; the other checked packets use the same
                    // number in their search and as the first VerifySpecificRequest value (gp 1,
                    // rep 5, rp 4, gp 1, en 0), while rpr uses 2.000.
                    tExtendedSRQFSK = this.ObjComm.objhelper.GetExpectedQIMessage(negotiationPhase.qIMsgs, MsgType.QI_COMMAND, MsgDecodedEnum.RPP_1_0_0_COMMAND_EXTENDED_IDENTIFICATION, 3.000);

                    // The chain starts only from a packet typed QI_COMMAND.
                    if (tExtendedSRQFSK != null && tExtendedSRQFSK.msgType == MsgType.QI_COMMAND)
                    {
                        // PASS is set on the first packet and stays unless a later lookup fails,
                        // which replaces it with TEST_INTERRUPT.
                        negSubStep1.UpdateTestResult(TestResult.PASS);
                        negSubStep1.UpdateTestDesc("Tester sent SRQ/fsk at " + StaticHelpers.FormatTime(tExtendedSRQFSK.dStartTime, Units.QI_UNITS_SECOND));
                        // SRQ/fsk is checked with 3, -1, 0, 0 into negSubStep2, and every later
                        // check accumulates in that same result.
                        this.ObjComm.objhelper.VerifySpecificRequest(negSubStep2, tExtendedSRQFSK, 3, -1, 0, 0);

                        // Both sequence results point at SRQ/fsk's global index and timing so the
                        // report marks where the sequence starts.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(negSubStep1, tExtendedSRQFSK.GlobalPktIndex, tExtendedSRQFSK.dStartTime, tExtendedSRQFSK.dStopTime);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(negSubStep2, tExtendedSRQFSK.GlobalPktIndex, tExtendedSRQFSK.dStartTime, tExtendedSRQFSK.dStopTime);

                        // Each lookup is made relative to the previous packet's iMsgInd, so the
                        // seven packets are chained in order fsk, gp, rep, rp, rpr, gp, en.
                        tExtendedSRQGP_1 = this.ObjComm.objhelper.GetExpectedLastQIMessage(negotiationPhase.qIMsgs, MsgType.QI_COMMAND, MsgDecodedEnum.RPP_1_0_0_COMMAND_EXTENDED_IDENTIFICATION, 1.000, tExtendedSRQFSK.iMsgInd);

                        if (tExtendedSRQGP_1 != null)
                        {
                            negSubStep1.UpdateTestDesc("Tester sent SRQ/gp at " + StaticHelpers.FormatTime(tExtendedSRQGP_1.dStartTime, Units.QI_UNITS_SECOND));
                            // Here the first SRQ/gp carries 16 in the third slot and the second gp
                            // below carries 10, so the two calls must not be swapped.
                            this.ObjComm.objhelper.VerifySpecificRequest(negSubStep2, tExtendedSRQGP_1, 1, -1, 16, -1);
                            tExtendedSRQREP = this.ObjComm.objhelper.GetExpectedLastQIMessage(negotiationPhase.qIMsgs, MsgType.QI_COMMAND, MsgDecodedEnum.RPP_1_0_0_COMMAND_EXTENDED_IDENTIFICATION, 5.000, tExtendedSRQGP_1.iMsgInd);

                            if (tExtendedSRQREP != null)
                            {
                                negSubStep1.UpdateTestDesc("Tester sent SRQ/rep at " + StaticHelpers.FormatTime(tExtendedSRQREP.dStartTime, Units.QI_UNITS_SECOND));
                                // SRQ/rep, found with 5.000 from the first gp's index, is checked
                                // with 5, -1, 62, -1.
                                this.ObjComm.objhelper.VerifySpecificRequest(negSubStep2, tExtendedSRQREP, 5, -1, 62, -1);
                                tExtendedSRQRP = this.ObjComm.objhelper.GetExpectedLastQIMessage(negotiationPhase.qIMsgs, MsgType.QI_COMMAND, MsgDecodedEnum.RPP_1_0_0_COMMAND_EXTENDED_IDENTIFICATION, 4.000, tExtendedSRQREP.iMsgInd);

                                if (tExtendedSRQRP != null)
                                {
                                    negSubStep1.UpdateTestDesc("Tester sent SRQ/rp at " + StaticHelpers.FormatTime(tExtendedSRQRP.dStartTime, Units.QI_UNITS_SECOND));
                                    // SRQ/rp is checked with 4, -1, 10, -1, and its iMsgInd
                                    // anchors the rpr lookup.
                                    this.ObjComm.objhelper.VerifySpecificRequest(negSubStep2, tExtendedSRQRP, 4, -1, 10, -1);
                                    tExtendedSRQRPR = this.ObjComm.objhelper.GetExpectedLastQIMessage(negotiationPhase.qIMsgs, MsgType.QI_COMMAND, MsgDecodedEnum.RPP_1_0_0_COMMAND_EXTENDED_IDENTIFICATION, 2.000, tExtendedSRQRP.iMsgInd);

                                    if (tExtendedSRQRPR != null)
                                    {
                                        negSubStep1.UpdateTestDesc("Tester sent SRQ/rpr at " + StaticHelpers.FormatTime(tExtendedSRQRPR.dStartTime, Units.QI_UNITS_SECOND));
                                        // The second SRQ/gp reuses 1.000 but is anchored on rpr's
                                        // index rather than fsk's.
                                        tExtendedSRQGP_2 = this.ObjComm.objhelper.GetExpectedLastQIMessage(negotiationPhase.qIMsgs, MsgType.QI_COMMAND, MsgDecodedEnum.RPP_1_0_0_COMMAND_EXTENDED_IDENTIFICATION, 1.000, tExtendedSRQRPR.iMsgInd);

                                        if (tExtendedSRQGP_2 != null)
                                        {
                                            negSubStep1.UpdateTestDesc("Tester sent SRQ/gp at " + StaticHelpers.FormatTime(tExtendedSRQGP_2.dStartTime, Units.QI_UNITS_SECOND));
                                            this.ObjComm.objhelper.VerifySpecificRequest(negSubStep2, tExtendedSRQGP_2, 1, -1, 10, -1);

                                            // SRQ/en ends the chain, looked up with 0.000 from the
                                            // second gp's index.
                                            tExtendedSRQEN = this.ObjComm.objhelper.GetExpectedLastQIMessage(negotiationPhase.qIMsgs, MsgType.QI_COMMAND, MsgDecodedEnum.RPP_1_0_0_COMMAND_EXTENDED_IDENTIFICATION, 0.000, tExtendedSRQGP_2.iMsgInd);

                                            if (tExtendedSRQEN != null)
                                            {
                                                negSubStep1.UpdateTestDesc("Tester sent SRQ/en at " + StaticHelpers.FormatTime(tExtendedSRQEN.dStartTime, Units.QI_UNITS_SECOND));
                                                negSubStep1.UpdateTestDesc("Tester sent expected packet sequence i.e, SRQ/fsk SRQ/gp SRQ/rep SRQ/rp SRQ/rpr SRQ/gp SRQ/en ");
                                                // SRQ/en is checked with the two-value form, 0 and
                                                // 2.
                                                this.ObjComm.objhelper.VerifySpecificRequest(negSubStep2, tExtendedSRQEN, 0, 2);
                                            }
                                            else
                                            {
                                                // Each else branch outward from here sets
                                                // TEST_INTERRUPT and names the first missing packet;
                                                // once one is missing, every later packet variable
                                                // stays null.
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

                    // The sequence results are reported even for a broken chain, showing how far
                    // it got.
                    qITest.AddTest(negSubStep1);
                    qITest.AddTest(negSubStep2);
                    if (tExtendedSRQEN != null)
                    {
                        // The response to SRQ/en is searched across all captured messages, not
                        // only the negotiation phase, with LPP_DATA10 as the decode.
                        QIMsg srqEnresponse = this.ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, tExtendedSRQEN, MsgDecodedEnum.LPP_DATA10);

                        if (srqEnresponse != null)
                        {
                            // A GotoAck response passes; any other type, for example NAck or
                            // QuitAck, fails, and the description names the type that came back.
                            if (srqEnresponse.msgType == MsgType.msg_S16_BaseExtendedIdentificationGotoAck)
                                negSubStep3.UpdateTestResult(TestResult.PASS);
                            else
                                negSubStep3.UpdateTestResult(TestResult.FAIL);

                            negSubStep3.UpdateTestDesc("Response obtained for SRQ/en data packet is " + srqEnresponse.msgType.ToString());
                        }
                        else
                        {
                            // SRQ/en was found but no response followed, so the step is
                            // TEST_INTERRUPT rather than FAIL.
                            negSubStep3.UpdateTestResult(TestResult.TEST_INTERRUPT);
                            negSubStep3.UpdateTestDesc("No Response obtained for SRQ/en data packet");
                        }

                        // The response step is tied to SRQ/en's index and timing in every case
                        // where SRQ/en exists.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(negSubStep3, tExtendedSRQEN.GlobalPktIndex, tExtendedSRQEN.dStartTime, tExtendedSRQEN.dStopTime);
                    }
                    else
                    {
                        // Without SRQ/en there is nothing to grade a response against, so
                        // negSubStep3 is TEST_INTERRUPT.
                        negSubStep3.UpdateTestDesc("Tester unable to send SRQ/en packet, Verify the setup and rerun");
                        negSubStep3.UpdateTestResult(TestResult.TEST_INTERRUPT);
                    }

                    qITest.AddTest(negSubStep3);
                }
                else
                {
                    // No negotiation phase: only this step is added, so the report has no sequence
                    // or response entries.
                    tExtendedQIPhaseControl.UpdateTestResult(TestResult.TEST_INTERRUPT);
                    tExtendedQIPhaseControl.UpdateTestDesc("BSUT could not enter into Negotiation phase with SRQ/en packet, Verify the setup and rerun.");
                    qITest.AddTest(tExtendedQIPhaseControl);
                }

                #endregion
            }
            catch (Exception ex)
            {
                // Any exception is logged with the test id and not rethrown; steps added before it
                // remain in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Both, testCase.TestId + " --> ValidateTest()" + ex);
            }
        
            return final;
        }

        /// <summary>
        /// Builds the single-element status list for waitforvalidMsgs: a command from the BSUT
        /// decoded as LPP_DATA10, with the texts shown before and after SRQ packets arrive.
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
