/*
 * Runs one renegotiation test case against the tester and grades the traffic it captures.
 * ExecuteTestcase starts the service and, only when the case is selected, starts the tester,
 * simulates placing the coils, waits for the checklist built by AddStatusMsgs and stores the
 * captured messages as one QIvalidationhelper. The service is stopped whether or not the case ran.
 * ValidateTest() then passes the first stored capture to the overload, which appends sub-results
 * to the case's result object, so ExecuteTestcase must run first or validation reports the case as
 * not executed.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using TelroTra;
using LordeLix;


namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_4_47_TEST_PTX_CPX_RNG_S08_RPR_001 : iTestCase
    {
        /// <summary>
        /// Filled in the constructor from GetTesterCommCfgObject; the public property can swap it
        /// before execution.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        private QiDataResultsModel.TestCaseDetails testObj = null;
        public QiDataResultsModel.TestCaseDetails testCase { get => testObj; set => testObj = value; }
        /// <summary>
        /// ExecuteTestcase appends to this list and ValidateTest only ever reads index 0, so a
        /// second run without a new list is validated against the first capture.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_8_4_47_TEST_PTX_CPX_RNG_S08_RPR_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Test case execution
        /// </summary>         
        /// <returns></returns>
        public bool ExecuteTestcase()
        {

            bool blnRetStatus = false;
            // Start_Service runs even for an unselected case, matching the unconditional
            // Stop_Service after the if block.
            ObjComm.Start_Service(testCase.TestId.ToString(), null);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The same coil type starts the test, is reported as placed on top and is stored
                // with the capture, while the insert step reports CoilType.Parallel.
                CoilType coilType = CoilType.TPT;
                ObjComm.StartTestCase_V_1_3(49, coilType,
                                  SectionID.S11_RNG_004,
                                    true,
                               true,
                      ParallelComms: false,
                      true);

                // The insert interaction is sent before the on-top interaction for the tester
                // coil.
                ObjComm.Pol_UserInteractions(TestAction.Inserted, CoilType.Parallel);
                ObjComm.Pol_UserInteractions(TestAction.OnTop, coilType);

                // Blocks until the messages listed by AddStatusMsgs are seen, using the current
                // framework message count as its starting point; the numeric arguments are passed
                // through as given.
                ObjComm.waitforvalidMsgs(10, 650, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Snapshots the messages gathered so far, so anything arriving after the wait is
                // not validated.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0, coilType));

            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null);

            return blnRetStatus;
        }
        /// <summary>
        /// Test case validation
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool blnRetStatus = false;
            if (qIvalidationhelpers.Count > 0)
            {

                blnRetStatus = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes back whatever result the object holds after the overload has added its
                // sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when ExecuteTestcase never stored a capture, for example because the
                // case was not selected.
                testCase.TestResultObject.UpdateTestResult(TestResult.TR_NOT_EXECUTED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return blnRetStatus;
        }
        /// <summary>
        /// Test data validation
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        /// <returns></returns>
        public bool ValidateTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool blnRetStatus = false;
            try
            {
                // Sub-results carry ids 1, 3 and 4; in CPT or CPX mode they are rebuilt with
                // TD_8_4_48 titles and the same ids.
                QiDataResultsModel.QITestResult qItestPowTransferPhase = new QiDataResultsModel.QITestResult("TD_8_4_47 : Verify Power Transfer Phase", 1);
                QiDataResultsModel.QITestResult qItestSrqPkts = new QiDataResultsModel.QITestResult("TD_8_4_47 : Verify Sequence of packets", 3);
                QiDataResultsModel.QITestResult qItestSrqRunSeqResp = new QiDataResultsModel.QITestResult("TD_8_4_47 : Response of SRQ/rpr", 4);
                if (QIHelper.QIAppmode == QIAppMode.CPT || QIHelper.QIAppmode == QIAppMode.CPX)
                {
                    qItestPowTransferPhase = new QiDataResultsModel.QITestResult("TD_8_4_48 : Verify Power Transfer Phase", 1);
                    qItestSrqPkts = new QiDataResultsModel.QITestResult("TD_8_4_48 : Verify Sequence of packets", 3);
                    qItestSrqRunSeqResp = new QiDataResultsModel.QITestResult("TD_8_4_48 : Response of SRQ/rpr", 4);
                }

                // A null phase means no combined comms and control phase with control packets was
                // found, which is reported as not executed at the end.
                QIPhaseControl expectedPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Combined_Comms_And_Control, 0, 0, MsgType.ControlPackets);
                if (expectedPhase != null)
                {
                    qItestPowTransferPhase.UpdateTestResult(TestResult.TR_PASS);
                    qITest.AddTest(qItestPowTransferPhase);

                    List<QIMsg> resultMsgs = null;
                    // The out argument fills resultMsgs; it feeds both the sequence grouping and
                    // the control-packet count below.
                    ObjComm.objhelper.GetAttachToShutdownGroups(qIvalidationhelper, out resultMsgs);


                    List<List<QIMsg>> aftersrqrepMsgs = ObjComm.objhelper.GetRenegotiateSequence(resultMsgs);

                    // With three or more groups every group is graded; with fewer, the number of
                    // control packets decides whether the groups present are still graded.
                    if (aftersrqrepMsgs.Count >= 3)
                    {
                        QIMsg immMsg = null;
                        // Each group that yields a response overwrites result and description, so
                        // the last such group decides: a Tnak02 in group 1 followed by an accepted
                        // response in group 2 ends as PASS.
                        foreach (List<QIMsg> listAfterSrqRep in aftersrqrepMsgs)
                        {
                            // Null means that group held no response to SRQ/rpr, and the group
                            // leaves the sub-result untouched.
                            immMsg = ObjComm.objhelper.GetQImessageResponse(listAfterSrqRep, MsgType.DataPackets, MsgDecodedEnum.SRQ_rpr, 2, 0);
                            if (immMsg != null)
                            {
                                // Trcv02, Tnak02 and Tnak03 fail the check; any other response
                                // type passes.
                                if (immMsg != null && (immMsg.msgType == MsgType.Trcv02 || immMsg.msgType == MsgType.Tnak02 || immMsg.msgType == MsgType.Tnak03))
                                {
                                    qItestSrqRunSeqResp.UpdateTestResult(TestResult.TR_FAIL);
                                    qItestSrqRunSeqResp.UpdateTestDesc(string.Format("Response generated for SRQ/rpr packet at {0} is:  {1}", StaticHelpers.FormatTime(immMsg.dStartTime, Units.MicroSeconds), immMsg.msgType.ToString()));
                                }
                                else
                                {
                                    qItestSrqRunSeqResp.UpdateTestResult(TestResult.TR_PASS);
                                    qItestSrqRunSeqResp.UpdateTestDesc(string.Format("Response generated for SRQ/rpr packet at {0}is:  {1}", StaticHelpers.FormatTime(immMsg.dStartTime, Units.MicroSeconds), immMsg.msgType.ToString()));
                                }
                            }
                        }

                        // Still TR_Not_Tested only when no group produced a response, which is
                        // then recorded as a failure.
                        if (qItestSrqRunSeqResp.TestResult == TestResult.TR_Not_Tested)
                        {
                            qItestSrqRunSeqResp.UpdateTestResult(TestResult.TR_FAIL);
                            qItestSrqRunSeqResp.UpdateTestDesc("No Response was generated for SRQ/rpr packet");
                        }

                        qITest.AddTest(qItestSrqRunSeqResp);
                    }
                    else
                    {
                        // Example: two groups and three control packets grades both groups; no
                        // groups with five control packets reports "at least 1 time"; two control
                        // packets or fewer reports "at least 3 times".
                        List<QIMsg> nego_msgs = resultMsgs.FindAll(x => x.msgType == MsgType.ControlPackets);
                        if (nego_msgs.Count > 2)
                        {
                            if (aftersrqrepMsgs.Count > 0)
                            {
                                for (int i = 0; i < aftersrqrepMsgs.Count; i++)
                                {
                                    QIMsg immMsg = ObjComm.objhelper.GetQImessageResponse(aftersrqrepMsgs[i], MsgType.DataPackets, MsgDecodedEnum.SRQ_rpr, 2, 0);
                                    if (immMsg != null)
                                    {
                                        if (immMsg != null && (immMsg.msgType == MsgType.Trcv02 || immMsg.msgType == MsgType.Tnak02 || immMsg.msgType == MsgType.Tnak03))
                                        {
                                            qItestSrqRunSeqResp.UpdateTestResult(TestResult.TR_FAIL);
                                            qItestSrqRunSeqResp.UpdateTestDesc(string.Format("Response generated for SRQ/rpr packet at {0} is:  {1}", StaticHelpers.FormatTime(immMsg.dStartTime, Units.MicroSeconds), immMsg.msgType.ToString()));
                                        }
                                        else
                                        {
                                            qItestSrqRunSeqResp.UpdateTestResult(TestResult.TR_PASS);
                                            qItestSrqRunSeqResp.UpdateTestDesc(string.Format("Response generated for SRQ/rpr packet at {0}is:  {1}", StaticHelpers.FormatTime(immMsg.dStartTime, Units.MicroSeconds), immMsg.msgType.ToString()));
                                        }
                                    }
                                }

                                if (qItestSrqRunSeqResp.TestResult == TestResult.TR_Not_Tested)
                                {
                                    qItestSrqRunSeqResp.UpdateTestResult(TestResult.TR_FAIL);
                                    qItestSrqRunSeqResp.UpdateTestDesc("No Response was generated for SRQ/rpr packet");
                                }
                                qITest.AddTest(qItestSrqRunSeqResp);
                            }
                            else
                            {
                                // Enough control packets were seen but no renegotiation group
                                // could be formed, so the sequence check is not executed.
                                qItestSrqPkts.UpdateTestDesc("Tester unable to send sequence of messages i.e, NEGO SRQ/rpr for atleast 1 time.");
                                qItestSrqPkts.UpdateTestResult(TestResult.TR_NOT_EXECUTED);
                                qITest.AddTest(qItestSrqPkts);
                            }
                        }
                        else
                        {
                            qItestSrqPkts.UpdateTestDesc("Tester unable to send sequence of messages i.e, NEGO SRQ/rpr for atleast 3 times.");
                            qItestSrqPkts.UpdateTestResult(TestResult.TR_NOT_EXECUTED);
                            qITest.AddTest(qItestSrqPkts);
                        }
                    }
                }
                else
                {
                    qItestPowTransferPhase.UpdateTestDesc("Tester unable to send NEGO data packet ,Verify the setup and re run.");
                    qItestPowTransferPhase.UpdateTestResult(TestResult.TR_NOT_EXECUTED);
                    qITest.AddTest(qItestPowTransferPhase);
                }
            }
            catch (Exception ex)
            {
                // The error is logged with the test id; sub-results added before the exception
                // stay in qITest and the method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }
            return blnRetStatus;
        }

        /// <summary>
        /// Builds the four-step checklist waitforvalidMsgs watches: beacon, control packet decoded
        /// successfully, then two data packets, each with text for the seen and not-yet-seen
        /// states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgElements = new List<StatusMessageElement>();

            StatusMessageElement bm = new StatusMessageElement(
                         MsgType.BeaconPackets,
                                 false,
                                     1);
            bm.strReceivedExpData = "Tester establishes Communication with BSUT.";
            bm.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            msgElements.Add(bm);

            StatusMessageElement nego = new StatusMessageElement(
                       MsgType.ControlPackets,
                               false,
                                   2,
                                MsgDecodedEnum.DecodeSuccess);
            nego.strReceivedExpData = "Tester sent NEGO data packet.";
            nego.strNotreceivedExpData = "Tester yet to send NEGO data packet, please adjust the coil!";
            msgElements.Add(nego);

            // The entry described as SRQ/rpr is matched as a data packet with decode state
            // DecodeFailed.
            StatusMessageElement srqrun = new StatusMessageElement(
                                 MsgType.DataPackets,
                                         false,
                                             3,
                                          MsgDecodedEnum.DecodeFailed);
            srqrun.strReceivedExpData = "Tester sent SRQ/rpr data packet.";
            srqrun.strNotreceivedExpData = "Tester yet to send SRQ/rpr data packet, please adjust the coil!";
            msgElements.Add(srqrun);

            StatusMessageElement srqen = new StatusMessageElement(
                      MsgType.DataPackets,
                              false,
                                  4,
                               MsgDecodedEnum.DecodeAccepted);
            srqen.strReceivedExpData = "Tester sent SRQ/en data packet.";
            srqen.strNotreceivedExpData = "Tester yet to send SRQ/en data packet, please adjust the coil!";
            msgElements.Add(srqen);

            // The count passed with the list equals the four elements added above.
            return new StatusMessage(msgElements, 4);
        }

    }
}
