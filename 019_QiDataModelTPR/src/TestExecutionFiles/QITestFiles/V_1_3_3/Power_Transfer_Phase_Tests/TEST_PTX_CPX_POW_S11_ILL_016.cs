/*
 * Runs and judges a power-transfer test in which the tester loops an ADT/2e packet with
 * enableRandomPayload set while the pad under test is in power transfer. ExecuteTestcase queues
 * the packet, starts the run, prompts the operator to reposition the coil and waits until Control
 * Error and ADT/2e have been seen, then stores the captured messages in qIvalidationhelpers.
 * ValidateTest hands the first stored helper to ValidateSubTest. ValidateSubTest finds the power
 * transfer phase, checks the Control Error packet and the ADT/2e timing and spacing, then checks
 * how power was terminated, adding each sub-result to the test result. Validation depends on
 * ExecuteTestcase having stored a helper first.
 */
using AppFrameWork;
using TelroTraTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S11_ILL_016 : TCExecutionAbstract
    {
        //Testcase Execution
        public override bool ExecuteTestcase()
        {
            bool blstatus = false;
            // Start_Service is paired with Stop_Service below, which runs whether or not the test
            // case is selected.
            ObjComm.Start_Service(testCase.TestId);
            // Only a selected test case drives the tester and captures messages; nothing is added
            // to qIvalidationhelpers otherwise.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> objlstpkts = new List<QiPacket>();
                // The looped packet carries the ADT/2e message type, and its payload starts from
                // the helper's payload for that type.
                QiPacket qiPkt_CE = new QiPacket(5, 0, (byte)MsgType.ADTmsg2E, 0, false);
                qiPkt_CE.payload = new List<byte>();
                qiPkt_CE.payload.AddRange(ObjComm.objhelper.UpdatePayload((int)MsgType.ADTmsg2E));
                qiPkt_CE.PreambleCount = 0;
                qiPkt_CE.enableRandomPayload = true;
                objlstpkts.Add(qiPkt_CE);
                // Previous test-case state is cleared before the new packet list is handed to
                // LoopPacketwithTimer, and both happen before StartTestCase_V_1_3 starts the run.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.ZERO, objlstpkts);
                ObjComm.StartTestCase_V_1_3(5, CoilType.Reduced_Power, SectionID.Power_Transfer_Phase, false, false, null, false, -1, true, 0, false);

                // The two operator prompts take the coil off its standoff and place it back on the
                // pad centre without one; they come before the wait so the capture covers the new
                // placement.
                ObjComm.Pol_UserInteractions(TestAction.REMOVE_COIL_STANDOFF_FROM_SLAB_AND_PLACE_ON_SPIRIT_LEVEL, CoilType.Reduced_Power, true, true);
                ObjComm.Pol_UserInteractions(TestAction.PLACE_COIL_NO_STANDOFF_ON_CENTER_OF_CHARGING_PAD, CoilType.Reduced_Power, true, true); //"Please place the coil back on the charging pad."

                // Waits up to the three-minute delay for the status elements built by
                // AddStatusMsgs, Control Error and ADT/2e.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The captured messages are wrapped with compliance subtest A4_9_4__A4_9_6 and the
                // reduced power coil; validation reads only the first helper in the list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),  ComplianceSubtestEnum.A4_9_4__A4_9_6, CoilType.Reduced_Power));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return blstatus;
        }
        public override bool ValidateTest()
        {
            bool blstatus = false;
            // To assert Control Error Pkt
            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubTest adds its sub-results into TestResultObject, and the next line
                // re-applies that object's own TestResult so the stored result reflects the
                // sub-tests.
                blstatus = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // With no captured helper there is nothing to check, so the whole test is marked
                // inconclusive with a rerun hint.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return blstatus;
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool blstatus = false;
            try
            {
                // All three sub-results are created up front, with Control Error and ADT/2e
                // starting as Pass and T-terminate as NextSubTest; each is added to qITest only
                // inside the branches below.
                QITestResult qITestResultCmd11_2d = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Control Error packet", (int)Enums.Result.Pass);
                QITestResult qITestResultCmd23_2e = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/2e packet", (int)Enums.Result.Pass);
                QITestResult qITestResultt_termiante = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", (int)Enums.Result.NextSubTest);
                double endtime = 0;
                // A null phase sends control to the final else branch, which reports that power
                // transfer was never entered.
                QIPhaseControl? qIPowTrnsfrPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 20);
                if (qIPowTrnsfrPhase != null)
                {
                    // The Control Error packet found in the phase is the time anchor for the
                    // ADT/2e window below.
                    QIMsg qiMsg_Control = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPowTrnsfrPhase, MsgType.Control_Error);
                    if (qiMsg_Control != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResultCmd11_2d, qiMsg_Control.GlobalPktIndex, qiMsg_Control.dStartTime, qiMsg_Control.dStartTime);
                        qITestResultCmd11_2d.UpdateTestResult(TestResult.PASS);
                        qITest.AddTest(qITestResultCmd11_2d, true);

                        // Check whether ADT/2e is sent by the NFC Tester
                        QIMsg Illegal_pkt2e = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPowTrnsfrPhase, MsgType.ADTmsg2E);
                        if (Illegal_pkt2e != null)
                        {
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResultCmd23_2e, Illegal_pkt2e.GlobalPktIndex, Illegal_pkt2e.dStartTime, Illegal_pkt2e.dStartTime);
                            // The ADT/2e start must lie strictly between Control Error start plus
                            // 2 and plus 8; with Control Error at 10.0, a start of 12.5 is inside
                            // (12, 18) and passes, while exactly 12.0 is not greater than 12 and
                            // is inconclusive.
                            if ((Illegal_pkt2e.dStartTime) < (qiMsg_Control.dStartTime + 8) && (Illegal_pkt2e.dStartTime) > (qiMsg_Control.dStartTime + 2)) qITestResultCmd23_2e.UpdateTestResult(TestResult.PASS);
                            else qITestResultCmd23_2e.UpdateTestResult(TestResult.INCONCLUSIVE);
                            qITestResultCmd23_2e.UpdateTestDesc("Tester sent ADT/2e packet at " + StaticHelpers.FormatTime(Illegal_pkt2e.dStartTime) + " Limits[ " + StaticHelpers.FormatTime(qiMsg_Control.dStartTime + 2) + "~" + StaticHelpers.FormatTime(qiMsg_Control.dStartTime + 8) + " ]");
                            // All ADT/2e packets in the phase are collected and the reference
                            // packet moves to the last of them, so the detach check below measures
                            // from the final ADT/2e rather than the first.
                            List<QIMsg> lstQIMsgs = qIPowTrnsfrPhase.qIMsgs.FindAll(x => x.msgType == MsgType.ADTmsg2E);
                            if (lstQIMsgs.Count > 0) Illegal_pkt2e = lstQIMsgs.Last();
                            else Illegal_pkt2e = null;
                            qITestResultCmd23_2e.UpdateTestDesc("Tester sent " + lstQIMsgs.Count + " consecutive ADT/2e packets.");
                            // The spacing between the collected ADT/2e packets is checked with
                            // 5000 and 3000 passed as its limits.
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(qITestResultCmd23_2e, lstQIMsgs, 5000, 3000);
                            qITest.AddTest(qITestResultCmd23_2e, true);

                            #region Detach Time Check
                            // Both Find calls return the first match in capture order, so these
                            // are the first FC packet and the first coil-voltage assertion after
                            // the last ADT/2e.
                            QIMsg? lastFCpktSent = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.FCPwrtxrepkt && x.dStartTime > Illegal_pkt2e.dStartTime);
                            AssersionMsg AsserCoil_CoilOFF = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.MSG_REQ_VTGCOIL_DEBUG && x.dStartTime > Illegal_pkt2e.dStartTime);
                            
                            if (lastFCpktSent != null)
                            {
                                // When a coil-voltage assertion exists it is used for T-terminate;
                                // otherwise the FC packet timing is used.
                                if (AsserCoil_CoilOFF != null)
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(qITestResultt_termiante, AsserCoil_CoilOFF, Illegal_pkt2e, testCase.m_MeasurementObj);
                                else ObjComm.objhelper.GetT_terminate(qITestResultt_termiante, lastFCpktSent, Illegal_pkt2e, testCase.m_MeasurementObj);
                                // Looks up a tester ConfigDebugMsg relative to the FC packet's
                                // message index.
                                QIMsg? _CFG_message = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.ConfigDebugMsg, MsgCategory.Tester, 0, lastFCpktSent.iMsgInd);
                                // If no CFG message is found the difference is null, and null > 60
                                // is false, so the override below is skipped; with FC at 95 and
                                // CFG at 20 the difference is 75 and the result becomes
                                // inconclusive.
                                Double? difference = lastFCpktSent.dStartTime - _CFG_message?.dStartTime;
                                if (difference > 60)
                                {
                                    qITestResultt_termiante.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                    qITestResultt_termiante.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    if (_CFG_message != null) ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResultt_termiante, lastFCpktSent.GlobalPktIndex, lastFCpktSent.dStartTime, _CFG_message.dStartTime);
                                }
                                qITest.AddTest(qITestResultt_termiante, true);
                            }
                            else
                            {
                                // No FC packet after the last ADT/2e means no termination was
                                // seen, so T-terminate is inconclusive.
                                qITestResultt_termiante.UpdateTestDesc("BSUT didn't removed power signal");
                                qITestResultt_termiante.UpdateTestResult(TestResult.INCONCLUSIVE);
                                qITest.AddTest(qITestResultt_termiante, true);
                            }
                            #endregion

                        }
                        else//Check for Illegal packet got transmitted
                        {
                            // Without an ADT/2e packet the last message of the power transfer
                            // phase becomes the reference; Last() throws on an empty list, which
                            // the catch below logs.
                            Illegal_pkt2e = qIPowTrnsfrPhase.qIMsgs.Last();

                            // Searches for a termination phase relative to the power transfer
                            // phase's index.
                            QIPhaseControl? qIPhaseTerminatePower = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.TerminationPhase, qIPowTrnsfrPhase.index, 1);
                            if (qIPhaseTerminatePower != null)
                            {
                                QIMsg qIMsg_PowerTerminate = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseTerminatePower, MsgType.FCPwrtxrepkt);
                                // The termination check gets the reference packet, the FC packet
                                // of the termination phase and the ADT/2e message length.
                                ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(qITestResultt_termiante, Illegal_pkt2e, qIMsg_PowerTerminate, EnumHelper.GetMsgLengthfromEnum(MsgType.ADTmsg2E));
                            }
                            else
                            {
                                qITestResultt_termiante.UpdateTestDesc("BSUT didn't removed power signal");
                                qITestResultt_termiante.UpdateTestResult(TestResult.INCONCLUSIVE);
                            }
                            qITest.AddTest(qITestResultt_termiante, true);
                        }
                    }
                    else
                    {
                        // With no Control Error in the phase neither ADT/2e nor termination can be
                        // judged, so only this inconclusive result is added.
                        qITestResultCmd11_2d.UpdateTestDesc("Tester unable to send CE packets,Verify the setup and re run");
                        qITestResultCmd11_2d.UpdateTestResult(TestResult.INCONCLUSIVE);
                        qITest.AddTest(qITestResultCmd11_2d, true);
                    }
                }
                else
                {
                    qITestResultCmd11_2d.UpdateTestDesc("BSUT could not enter into Power Transfer phase with ADT/2e,Verify the setup and re run");
                    qITestResultCmd11_2d.UpdateTestResult(TestResult.INCONCLUSIVE);
                    qITest.AddTest(qITestResultCmd11_2d, true);
                }
            }
            catch (Exception ex)
            {
                // Any exception is only logged; sub-results already added stay in qITest and false
                // is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + "--> ValidateTest()" + ex);
            }
            return blstatus;
        }
        /// <summary>
        /// Builds the two status elements the wait checks for, Control Error and then ADT/2e, each
        /// with the text shown when it has or has not yet been received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement sme = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum._2298, null);
            sme.strReceivedExpData = "Tester establishes Communication with BSUT.";
            sme.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstStatusMessageElements.Add(sme);

            StatusMessageElement smeADT = new StatusMessageElement(MsgType.ADTmsg2E, false, 2, MsgDecodedEnum._2298, null);
            smeADT.strReceivedExpData = "Tester sent ADT/2e data packet.";
            smeADT.strNotreceivedExpData = "Tester yet to send ADT/2e data packet, please adjust the coil!";
            lstStatusMessageElements.Add(smeADT);
            StatusMessage StatusMsgPowerTransfer = new StatusMessage(lstStatusMessageElements, 2);
            return StatusMsgPowerTransfer;
        }

        /// <summary>
        /// No pre-execution step is done for this test.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Returns false unconditionally.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return false;
        }
    }
}
