/*
 * Runs and judges a power-transfer test in which the tester loops an ADT/2o packet with
 * enableRandomPayload set while the pad under test is in power transfer. ExecuteTestcase queues
 * the packet, starts the run, prompts the operator to move the coil and waits for Control Error
 * and ADT/2o, then stores the captured messages in qIvalidationhelpers. ValidateTest hands the
 * first stored helper to ValidateSubTest, which locates the power transfer phase and checks in
 * turn the Control Error packet, the ADT/2o timing and spacing, and how power was terminated. Each
 * check adds its sub-result to the test result, and validation depends on ExecuteTestcase having
 * stored a helper first.
 */
using AppFrameWork;
using TelroTraTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;   
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S11_ILL_017 : TCExecutionAbstract
    {
        //Testcase Execution
        public override bool ExecuteTestcase()
        {
            bool blstatus = false;
            // Start_Service is paired with Stop_Service below, which runs even when the test case
            // is not selected.
            ObjComm.Start_Service(testCase.TestId);
            // Only a selected test case drives the tester and captures messages; nothing is added
            // to qIvalidationhelpers otherwise.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> objlstpkts = new List<QiPacket>();
                // The looped packet carries the ADT/2o message type, and its payload starts from
                // the helper's payload for that type.
                QiPacket qiPkt_CE = new QiPacket(5, 0, (byte)MsgType.ADTmsg2O, 0, false);
                qiPkt_CE.payload = new List<byte>();
                qiPkt_CE.payload.AddRange(ObjComm.objhelper.UpdatePayload((int)MsgType.ADTmsg2O));
                qiPkt_CE.PreambleCount = 0;
                qiPkt_CE.enableRandomPayload = true;
                objlstpkts.Add(qiPkt_CE);
                // Previous test-case state is cleared before the packet list is queued, and both
                // happen before StartTestCase_V_1_3 starts the run.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.ZERO, objlstpkts);
                ObjComm.StartTestCase_V_1_3(5, CoilType.Reduced_Power, SectionID.Power_Transfer_Phase, false, false, null, false, -1, true, 0, false);
                // The operator takes the coil off its standoff and places it back on the pad
                // centre without one, before the wait begins.
                ObjComm.Pol_UserInteractions(TestAction.REMOVE_COIL_STANDOFF_FROM_SLAB_AND_PLACE_ON_SPIRIT_LEVEL, CoilType.Reduced_Power, true, true);
                ObjComm.Pol_UserInteractions(TestAction.PLACE_COIL_NO_STANDOFF_ON_CENTER_OF_CHARGING_PAD, CoilType.Reduced_Power, true, true); //"Please place the coil back on the charging pad."

                // Waits up to the three-minute delay for the Control Error and ADT/2o status
                // elements built by AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Captured messages are stored with compliance subtest A4_9_4__A4_9_6 and the
                // reduced power coil; validation uses only the first helper.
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
                // ValidateSubTest adds its sub-results into TestResultObject, and its TestResult
                // is then re-applied as the overall result.
                blstatus = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // With no captured helper the test cannot be judged and is marked inconclusive.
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
                // The sub-results start as Pass, NextSubTest and the raw value 3 respectively, and
                // each is added to qITest only in the branches below.
                QITestResult qITestResultCmd11_2d = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Control Error packet", (int)Enums.Result.Pass);
                QITestResult qITestResultCmd23_2e = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/2o packet", (int)Enums.Result.NextSubTest);
                QITestResult qITestResultt_termiante = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 3);
                double endtime = 0;
                // A null phase leads to the final else branch reporting that power transfer was
                // not entered.
                QIPhaseControl? qIPowTrnsfrPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 20);
                if (qIPowTrnsfrPhase != null)
                {
                    // The Control Error packet found in the phase is the time anchor for the
                    // ADT/2o window.
                    QIMsg qiMsg_Control = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPowTrnsfrPhase, MsgType.Control_Error);
                    if (qiMsg_Control != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResultCmd11_2d, qiMsg_Control.GlobalPktIndex, qiMsg_Control.dStartTime, qiMsg_Control.dStartTime);
                        qITestResultCmd11_2d.UpdateTestResult(TestResult.PASS);
                        qITest.AddTest(qITestResultCmd11_2d, true);

                        // Check whether ADT/2o is sent by the NFC Tester
                        QIMsg Illegal_pkt2o = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPowTrnsfrPhase, MsgType.ADTmsg2O);
                        if (Illegal_pkt2o != null)
                        {
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResultCmd23_2e, Illegal_pkt2o.GlobalPktIndex, Illegal_pkt2o.dStartTime, Illegal_pkt2o.dStartTime);
                            // ADT/2o passes only if it starts strictly after Control Error plus 2
                            // and before plus 8; Control Error at 4.0 gives the window (6, 12), so
                            // 11.9 passes and 12.0 is inconclusive.
                            if ((Illegal_pkt2o.dStartTime) < (qiMsg_Control.dStartTime + 8) && (Illegal_pkt2o.dStartTime) > (qiMsg_Control.dStartTime + 2)) qITestResultCmd23_2e.UpdateTestResult(TestResult.PASS);
                            else qITestResultCmd23_2e.UpdateTestResult(TestResult.INCONCLUSIVE);
                            qITestResultCmd23_2e.UpdateTestDesc("Tester sent ADT/2o packet at " + StaticHelpers.FormatTime(Illegal_pkt2o.dStartTime) + " Limits[ " + StaticHelpers.FormatTime(qiMsg_Control.dStartTime + 2) + "~" + StaticHelpers.FormatTime(qiMsg_Control.dStartTime + 8) + " ]");
                            // The reference packet moves to the last ADT/2o in the phase, so the
                            // detach check measures from the final packet sent.
                            List<QIMsg> lstQIMsgs = qIPowTrnsfrPhase.qIMsgs.FindAll(x => x.msgType == MsgType.ADTmsg2O);
                            if (lstQIMsgs.Count > 0) Illegal_pkt2o = lstQIMsgs.Last();
                            else Illegal_pkt2o = null;
                            qITestResultCmd23_2e.UpdateTestDesc("Tester sent " + lstQIMsgs.Count + " consecutive ADT/2o packets.");
                            // The spacing between the collected ADT/2o packets is checked with
                            // 5000 and 3000 passed as its limits.
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(qITestResultCmd23_2e, lstQIMsgs, 5000, 3000);
                            qITest.AddTest(qITestResultCmd23_2e, true);

                            #region Detach Time Check
                            // Find returns the first match in capture order, giving the first FC
                            // packet and first coil-voltage assertion after the last ADT/2o.
                            QIMsg? lastFCpktSent = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.FCPwrtxrepkt && x.dStartTime > Illegal_pkt2o.dStartTime);
                            AssersionMsg AsserCoil_CoilOFF = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.MSG_REQ_VTGCOIL_DEBUG && x.dStartTime > Illegal_pkt2o.dStartTime);
                            
                            if (lastFCpktSent != null)
                            {
                                // T-terminate is taken from the coil-voltage assertion when one
                                // exists, otherwise from the FC packet.
                                if (AsserCoil_CoilOFF != null)
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(qITestResultt_termiante, AsserCoil_CoilOFF, Illegal_pkt2o, testCase.m_MeasurementObj);
                                else ObjComm.objhelper.GetT_terminate(qITestResultt_termiante, lastFCpktSent, Illegal_pkt2o, testCase.m_MeasurementObj);
                                // Looks up a tester ConfigDebugMsg relative to the FC packet's
                                // message index.
                                QIMsg? _CFG_message = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.ConfigDebugMsg, MsgCategory.Tester, 0, lastFCpktSent.iMsgInd);
                                // A missing CFG message yields a null difference, and the
                                // comparison with 60 is then false; FC at 130 and CFG at 50 give
                                // 80, which marks T-terminate inconclusive.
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
                                // No FC packet after the last ADT/2o means no termination was
                                // observed.
                                qITestResultt_termiante.UpdateTestDesc("BSUT didn't removed power signal");
                                qITestResultt_termiante.UpdateTestResult(TestResult.INCONCLUSIVE);
                                qITest.AddTest(qITestResultt_termiante, true);
                            }
                            #endregion

                        }
                        else//Check for Illegal packet got transmitted
                        {
                            // Without an ADT/2o packet the last message of the power transfer
                            // phase is the reference; an empty list makes Last() throw into the
                            // catch below.
                            Illegal_pkt2o = qIPowTrnsfrPhase.qIMsgs.Last();

                            // Searches for a termination phase relative to the power transfer
                            // phase's index.
                            QIPhaseControl? qIPhaseTerminatePower = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.TerminationPhase, qIPowTrnsfrPhase.index, 1);
                            if (qIPhaseTerminatePower != null)
                            {
                                QIMsg qIMsg_PowerTerminate = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseTerminatePower, MsgType.FCPwrtxrepkt);
                                // The termination check gets the reference packet, the termination
                                // phase's FC packet and the ADT/2o message length.
                                ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(qITestResultt_termiante, Illegal_pkt2o, qIMsg_PowerTerminate, EnumHelper.GetMsgLengthfromEnum(MsgType.ADTmsg2O));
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
                        // Without a Control Error packet the later checks are skipped and only
                        // this inconclusive result is added.
                        qITestResultCmd11_2d.UpdateTestDesc("Tester unable to send CE packets,Verify the setup and re run");
                        qITestResultCmd11_2d.UpdateTestResult(TestResult.INCONCLUSIVE);
                        qITest.AddTest(qITestResultCmd11_2d, true);
                    }
                }
                else
                {
                    qITestResultCmd11_2d.UpdateTestDesc("BSUT could not enter into Power Transfer phase with ADT/2o,Verify the setup and re run");
                    qITestResultCmd11_2d.UpdateTestResult(TestResult.INCONCLUSIVE);
                    qITest.AddTest(qITestResultCmd11_2d, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; results added before the throw remain and false is
                // returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + "--> ValidateTest()" + ex);
            }
            return blstatus;
        }
        /// <summary>
        /// Builds the status elements the wait checks for, Control Error then ADT/2o, with the
        /// operator text for received and not yet received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement sme = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum._2298, null);
            sme.strReceivedExpData = "Tester establishes Communication with BSUT.";
            sme.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstStatusMessageElements.Add(sme);

            StatusMessageElement smeADT = new StatusMessageElement(MsgType.ADTmsg2O, false, 2, MsgDecodedEnum._2298, null);
            smeADT.strReceivedExpData = "Tester sent ADT/2o data packet.";
            smeADT.strNotreceivedExpData = "Tester yet to send ADT/2o data packet, please adjust the coil!";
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
