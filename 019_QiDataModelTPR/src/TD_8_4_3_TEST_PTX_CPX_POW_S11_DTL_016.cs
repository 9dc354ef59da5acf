/*
 * Runs one check of a BSUT's handling of an ADT/4o packet, the odd counterpart of the ADT/4e
 * check. ExecuteTestcase makes the tester open a session on the TX1_CPX coil carrying the ADT/4o
 * packet, waits for traffic and stores the capture as a QIvalidationhelper. ValidateTest grades
 * only the first stored capture. It requires the packet in the power transfer phase, then checks
 * four repeats of RP, Control_Error, ADT/4o and the BSUT's reply to each ADT/4o. The comm object
 * and helper list are the state the two calls share, and validation without a prior capture fails
 * the case.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR
{
    namespace QITestCasesV_1_3_2
    {
        /// <summary>
        /// The comm object is taken from the static GetTesterCommCfgObject accessor; only the
        /// helper list is created per instance.
        /// </summary>
        class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_016 : iTestCase
        {
            private QI_TesterCommCfg m_ObjComm = null;
            private QiDataResultsModel.TestCaseDetails testObj = null;
            /// <summary>
            /// Each ExecuteTestcase run appends a capture, but only the first entry is ever graded
            /// by ValidateTest.
            /// </summary>
            private List<QIvalidationhelper> _qivalidation = null;
            /// <summary>
            /// ExecuteTestcase overwrites this with UpdatePayload's bytes for the ADT/4o type; the
            /// type byte itself goes only into the separate list sent to the tester.
            /// </summary>
            private List<byte> payload = new List<byte>();

            public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_016()
            {
                m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
                _qivalidation = new List<QIvalidationhelper>();
            }



            public QiDataResultsModel.TestCaseDetails testCase
            {
                get { return testObj; }
                set { testObj = value; }
            }

            public QI_TesterCommCfg ObjComm
            {
                get { return m_ObjComm; }
                set { m_ObjComm = value; }
            }
            public List<QIvalidationhelper> qIvalidationhelpers
            {
                get { return _qivalidation; }
                set { _qivalidation = value; }
            }

            public bool ExecuteTestcase()
            {
                bool bRet = false;
                // Service start and stop enclose the run; when the case is not selected nothing is
                // captured and ValidateTest reports FAIL.
                ObjComm.Start_Service(testCase.TestId);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // The tester payload is the ADT/4o type byte followed by the n bytes from
                    // UpdatePayload, n+1 bytes in all.
                    payload = ObjComm.objhelper.UpdatePayload(((int)MsgType.Auxiliary_Data_Transport_4_Odd));
                    List<byte> arrPayload = new List<byte>() { ((byte)MsgType.Auxiliary_Data_Transport_4_Odd) };
                    arrPayload.AddRange(payload);

                    CoilType testcoilType = CoilType.TX1_CPX;
                    // Opens the session on the TX1_CPX coil with arrPayload, while the model
                    // loaded in the next step is RX1_CPX.
                    ObjComm.StartTestCase_V_1_3(3, testcoilType, SectionID.QI_7_1_EPP_BPP_Session_Initialization, true, true, arrPayload, false, -1, true);
                    ObjComm.Pol_UserInteractions(TestAction.LoadModel, CoilType.RX1_CPX, true, true, false);
                    // Power transfer is requested only after the model load prompt, and both run
                    // before the message wait starts.
                    ObjComm.Pol_UserInteractions(TestAction.PowerTransfer, testcoilType, true, true, false);
                    // The wait is bounded by the two-minute timing parameter and watches for
                    // AddStatusMsgs' items; the capture is stored on the next line once it
                    // returns.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), testcoilType));
                }
                ObjComm.Stop_Service(testCase.TestId);
                return bRet;

            }

            public bool ValidateTest()
            {
                bool bRet = false;
                // No stored capture means the case was not selected or ExecuteTestcase never ran,
                // which is reported as FAIL with a re-run hint.
                if (qIvalidationhelpers.Count > 0)
                {
                    // Only entry 0 is graded; afterwards the object's current TestResult is passed
                    // back through UpdateTestResult.
                    bRet = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }
                return bRet;
            }

            public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
            {
                bool bRet = false;
                try
                {
                    #region Declarations
                    // The labels, not the variable names, tell what each id checks: 1 is the power
                    // transfer phase, 2 the ADT/4o packet, and 3 and 4 the per-repeat sequence and
                    // reply.
                    QITestResult testresult__Vl_ADT_4O_Packet = new QITestResult("TD_8_4_3 : Verify Power Transfer Phase", 1);
                    QITestResult testresult__Vl_Rx_FOD_Status = new QITestResult("TD_8_4_3 : Verify ADT/4o Packet", 2);
                    QITestResult testresult__Vl_FOD_STAT_DECODE_ACTIVE = new QITestResult("TD_8_4_3 : Verify Inserted Packet sequence", 3);
                    QITestResult testresult__Vl_FOD_FAULT_STATUS_Flags = new QITestResult("TD_8_4_3 : Verify Response of ADT/4o Packet", 4);
                    #endregion
                    #region FDmatchTest


                    // Without a power transfer phase holding a decoded ADT/4o packet, only result
                    // 1 is added, as FAIL, and grading stops there.
                    QIPhaseControl phaseControl = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_4_Odd, -1, MsgDecodedEnum.DEV_ADT, false);
                    if (phaseControl != null)
                    {
                        // From here on, every search uses the phase returned by GetMaxPhaseMsgs
                        // rather than the one found just above.
                        phaseControl = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_4_Odd);
                        testresult__Vl_ADT_4O_Packet.UpdateTestResult(TestResult.PASS);
                        qITest.AddTest(testresult__Vl_ADT_4O_Packet, true);

                        // If no ADT/4o packet comes back for argument 1, result 2 fails and the
                        // repeat loop is skipped entirely.
                        QIMsg msg = ObjComm.objhelper.GetExpectedPacketfromPhase(phaseControl, MsgType.Auxiliary_Data_Transport_4_Odd, 1);
                        if (msg != null)
                        {
                            testresult__Vl_Rx_FOD_Status.UpdateTestResult(TestResult.PASS);
                            testresult__Vl_Rx_FOD_Status.UpdateTestDesc("Tester sent ADT/4o packet at " + StaticHelpers.FormatTime(msg.dStartTime));

                            ModuleHelperTPR.Map_TestResult_Index_Timing(testresult__Vl_Rx_FOD_Status, msg.GlobalPktIndex, msg.dStartTime, msg.dStopTime);
                            qITest.AddTest(testresult__Vl_Rx_FOD_Status, true);

                            // A repeat matches only when all 3 of these come back in this order:
                            // RP, Control_Error, ADT/4o.
                            var arryexpectedmsgseq = new List<MsgType>() { MsgType.RP_CDh, MsgType.Control_Error, MsgType.Auxiliary_Data_Transport_4_Odd };
                            List<MsgType> retmsgseq;

                            // Ordinals run from first to fourth (index+1), and each pass creates
                            // two new results, so a complete loop adds eight.
                            for (int index = 0; index < 4; index++)
                            {
                                // index picks the occurrence of the sequence to search; retmsgseq
                                // comes back as an out value that is tested below.
                                List<QIMsg> retsequence = ObjComm.objhelper.GetQImsgSequencefromList(phaseControl.qIMsgs, arryexpectedmsgseq, out retmsgseq, index, true);
                                testresult__Vl_FOD_STAT_DECODE_ACTIVE = new QITestResult("TD_8_4_3 : Verify " + StaticHelpers.nthDescription(index + 1) + " Inserted Packet sequence", 3);
                                testresult__Vl_FOD_FAULT_STATUS_Flags = new QITestResult("TD_8_4_3 : Verify Response of " + StaticHelpers.nthDescription(index + 1) + " ADT/4o Packet", 4);
                                // A null sequence fails this comparison because of the
                                // null-conditional, so it ends in the else branch with both
                                // results of the repeat failed.
                                if (retsequence?.Count == arryexpectedmsgseq.Count)
                                {
                                    // A ParamValue of 0 for RP_SYS_OP_MODE passes as RP/0; any
                                    // other value fails, and its decoded form is shown in the
                                    // text.
                                    if ((int)retsequence[0].msgType == (int)MsgType.RP_CDh)
                                    {
                                        var byte22b = ObjComm.objhelper.GetQIdecodedElement(retsequence[0].iMsgElements, MsgDecodedEnum.RP_SYS_OP_MODE);
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(testresult__Vl_FOD_STAT_DECODE_ACTIVE, retsequence[0].GlobalPktIndex, retsequence[0].dStartTime, retsequence[0].dStopTime);
                                        if (byte22b.ParamValue == 0)
                                        {
                                            testresult__Vl_FOD_STAT_DECODE_ACTIVE.UpdateTestResult(TestResult.PASS);
                                            testresult__Vl_FOD_STAT_DECODE_ACTIVE.UpdateTestDesc("Tester sent RP/0 in the sequence, at " + StaticHelpers.FormatTime(retsequence.First().dStartTime));
                                        }
                                        else
                                        {
                                            testresult__Vl_FOD_STAT_DECODE_ACTIVE.UpdateTestResult(TestResult.FAIL);
                                            testresult__Vl_FOD_STAT_DECODE_ACTIVE.UpdateTestDesc("Tester sent RP/" + byte22b.DecodedVal + " in the sequence, at " + StaticHelpers.FormatTime(retsequence.First().dStartTime));
                                        }
                                    }

                                    // Because this runs after the RP check, it decides the final
                                    // state of result 3: a retmsgseq count above 1 fails, anything
                                    // else passes with timing from the first packet.
                                    if (retmsgseq.Count > 1)
                                    { testresult__Vl_FOD_STAT_DECODE_ACTIVE.UpdateTestResult(TestResult.FAIL); testresult__Vl_FOD_STAT_DECODE_ACTIVE.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/4o"); }
                                    else
                                    {
                                        testresult__Vl_FOD_STAT_DECODE_ACTIVE.UpdateTestResult(TestResult.PASS);
                                        testresult__Vl_FOD_STAT_DECODE_ACTIVE.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE ADT/4o at " + StaticHelpers.FormatTime(retsequence.First().dStartTime));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(testresult__Vl_FOD_STAT_DECODE_ACTIVE, retsequence.First().GlobalPktIndex, retsequence.First().dStartTime, retsequence.First().dStopTime);
                                    }

                                    // The reply search starts from the ADT/4o packet in the
                                    // matched sequence; if it is absent, result 4 is left as
                                    // constructed.
                                    var verdata = retsequence.Find(x => x.msgType.Equals(MsgType.Auxiliary_Data_Transport_4_Odd));

                                    if (verdata != null)
                                    {
                                        var ret = ObjComm.objhelper.GetQImessageResponse(phaseControl.qIMsgs, verdata, MsgDecodedEnum.DEV_ADT);
                                        if (ret != null)
                                        {
                                            // AS or SF passes and NAK or ND is a conditional pass;
                                            // for other reply types no verdict is set here, though
                                            // the text below records the type.
                                            if (ret.msgType == MsgType.AS || ret.msgType == MsgType.SF)
                                                testresult__Vl_FOD_FAULT_STATUS_Flags.UpdateTestResult(TestResult.PASS);
                                            else if (ret.msgType == MsgType.NAK || ret.msgType == MsgType.ND)
                                                testresult__Vl_FOD_FAULT_STATUS_Flags.UpdateTestResult(TestResult.Test_Conditionally_Pass);

                                            testresult__Vl_FOD_FAULT_STATUS_Flags.UpdateTestDesc("BSUT generated " + ret.msgType.ToString() + " response for ADT/4o packet at" + StaticHelpers.FormatTime(ret.dStartTime));
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(testresult__Vl_FOD_FAULT_STATUS_Flags, ret.GlobalPktIndex, ret.dStartTime, ret.dStopTime);
                                        }
                                        else
                                        {
                                            // When no reply is found, the failure text uses the
                                            // ADT/4o packet's start time, because there is no
                                            // reply packet to time.
                                            testresult__Vl_FOD_FAULT_STATUS_Flags.UpdateTestResult(TestResult.FAIL);
                                            testresult__Vl_FOD_FAULT_STATUS_Flags.UpdateTestDesc("No Response is observed for ADT/4o packet at " + StaticHelpers.FormatTime(verdata.dStartTime));
                                        }
                                    }
                                }
                                else
                                {
                                    testresult__Vl_FOD_STAT_DECODE_ACTIVE.UpdateTestResult(TestResult.FAIL); testresult__Vl_FOD_STAT_DECODE_ACTIVE.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/4o for "+StaticHelpers.nthDescription(index+1)+ " time.");
                                    testresult__Vl_FOD_FAULT_STATUS_Flags.UpdateTestResult(TestResult.FAIL);
                                }
                                // Both results are added each pass regardless of outcome, giving
                                // four sequence and reply pairs once the loop completes.
                                qITest.AddTest(testresult__Vl_FOD_STAT_DECODE_ACTIVE, true);
                                qITest.AddTest(testresult__Vl_FOD_FAULT_STATUS_Flags, true);
                            }

                        }
                        else
                        {
                            testresult__Vl_Rx_FOD_Status.UpdateTestResult(TestResult.FAIL);
                            testresult__Vl_Rx_FOD_Status.UpdateTestDesc("Tester unable to send ADT/4o data packet.");
                            qITest.AddTest(testresult__Vl_Rx_FOD_Status, true);
                        }
                    }
                    else
                    {
                        testresult__Vl_ADT_4O_Packet.UpdateTestResult(TestResult.FAIL);
                        testresult__Vl_ADT_4O_Packet.UpdateTestDesc("Tester unable to send ADT/4o data packet.");
                        qITest.AddTest(testresult__Vl_ADT_4O_Packet, true);
                    }
                    #endregion

                }
                catch (Exception ex)
                {
                    // Any exception is logged with the test id and not rethrown; results added
                    // before it stay in qITest, and false is returned.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MsgLog_All_Errors, this.testCase.TestId + "--> ValidateTest()" + ex);
                }
                return bRet;
            }

            public StatusMessage AddStatusMsgs()
            {
                // Builds the watch list for waitforvalidMsgs: Control_Error as item 1 and ADT/4o
                // as item 2, each with a received text and a still-missing prompt.
                List<StatusMessageElement> lstStatusMsgEleme = new List<StatusMessageElement>();
                StatusMessageElement ctrlError = new StatusMessageElement(MsgType.Control_Error, false, 1)
                {
                    strReceivedExpData = "Tester establishes Communication with BSUT.",
                    strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!"
                };
                lstStatusMsgEleme.Add(ctrlError);
                StatusMessageElement aDT_4O = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_4_Odd, false, 2)
                {
                    strReceivedExpData = "Tester sent ADT/4o data packet.",
                    strNotreceivedExpData = "Tester yet to send ADT/4o, please adjust the coil!"
                };
                lstStatusMsgEleme.Add(aDT_4O);
                return new StatusMessage(lstStatusMsgEleme, 2);
            }
        }        
    }
}
