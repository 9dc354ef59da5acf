/*
 * Runs one check of a BSUT's handling of an ADT/4e packet. ExecuteTestcase makes the tester start
 * a session on the TX1_CPX coil with the ADT/4e packet in its payload, waits for traffic and
 * stores what it captured as a QIvalidationhelper. ValidateTest then grades only the first stored
 * helper. It looks for the packet in the power transfer phase, then checks four repeats of the RP,
 * Control_Error, ADT/4e sequence and the response after each ADT/4e. ExecuteTestcase must run
 * before ValidateTest, or the helper list is empty and the whole case is failed.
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
        /// Each instance keeps its own helper list, but its comm object comes from the static
        /// GetTesterCommCfgObject accessor rather than being created here.
        /// </summary>
        class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_015 : iTestCase
        {
            private QI_TesterCommCfg m_ObjComm = null;
            private QiDataResultsModel.TestCaseDetails testObj = null;
            /// <summary>
            /// ExecuteTestcase appends one entry per run and ValidateTest grades only entry 0, so a
            /// second run appends a capture that is not graded.
            /// </summary>
            private List<QIvalidationhelper> _qivalidation = null;
            /// <summary>
            /// ExecuteTestcase replaces this with the bytes returned by UpdatePayload; the message
            /// type byte is not included here and is prepended in a separate list.
            /// </summary>
            private List<byte> payload = new List<byte>();

            public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_015()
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
                // Stop_Service at the end runs whether or not the case is selected; an unselected
                // case captures nothing, so ValidateTest later reports it as FAIL.
                ObjComm.Start_Service(testCase.TestId);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // The packet handed to the tester is the ADT/4e type byte followed by
                    // UpdatePayload's bytes, e.g. a payload of n bytes gives a list of n+1 bytes
                    // with the type first.
                    payload = ObjComm.objhelper.UpdatePayload(((int)MsgType.Auxiliary_Data_Transport_4_Even));
                    List<byte> arrPayload = new List<byte>() { ((byte)MsgType.Auxiliary_Data_Transport_4_Even) };
                    arrPayload.AddRange(payload);

                    CoilType testcoilType = CoilType.TX1_CPX;
                    // Starts the session on the TX1_CPX test coil and passes it arrPayload; the
                    // load model step below uses RX1_CPX instead.
                    ObjComm.StartTestCase_V_1_3(3, testcoilType, SectionID.QI_7_1_EPP_BPP_Session_Initialization, true, true, arrPayload, false, -1, true);
                    // The user prompts run in this order, first loading the model on RX1_CPX and
                    // then power transfer on the test coil, before the wait for messages starts.
                    ObjComm.Pol_UserInteractions(TestAction.LoadModel, CoilType.RX1_CPX, true, true, false);
                    ObjComm.Pol_UserInteractions(TestAction.PowerTransfer, testcoilType, true, true, false);
                    // Waits for the messages listed by AddStatusMsgs, bounded by the two-minute
                    // timing parameter; the next line reads whatever messages have arrived once
                    // the wait returns.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // The subtest is the enum's zero value, and the coil type is stored with the
                    // captured messages.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), testcoilType));
                }
                ObjComm.Stop_Service(testCase.TestId);
                return bRet;

            }

            public bool ValidateTest()
            {
                bool bRet = false;
                // An empty list means no capture was stored, because the case was not selected or
                // ExecuteTestcase did not run; that is reported as FAIL with a re-run hint.
                if (qIvalidationhelpers.Count > 0)
                {
                    // The detailed grading adds sub-results to TestResultObject, and the object's
                    // current TestResult is then passed back through UpdateTestResult.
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
                    // The four sub-results have ids 1 to 4, and the variable names do not match
                    // their labels, so go by the label text: id 1 is the power transfer phase, id
                    // 2 the ADT/4e packet, and ids 3 and 4 are the sequence and response checks.
                    QITestResult testresult__Vl_ADT_4E_Packet = new QITestResult("TD_8_4_3 : Verify Power Transfer Phase", 1);
                    QITestResult testresult__Vl_Rx_FOD_Status = new QITestResult("TD_8_4_3 : Verify ADT/4e Packet", 2);
                    QITestResult testresult__Vl_FOD_STAT_DECODE_ACTIVE = new QITestResult("TD_8_4_3 : Verify Inserted Packet sequence", 3);
                    QITestResult testresult__Vl_FOD_FAULT_STATUS_Flags = new QITestResult("TD_8_4_3 : Verify Response of ADT/4e Packet", 4);
                    #endregion
                    #region FDmatchTest


                    // First a power transfer phase with a decoded ADT/4e packet must exist; if
                    // none is found, only result 1 is recorded, as FAIL, and nothing further is
                    // checked.
                    QIPhaseControl phaseControl = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_4_Even, -1, MsgDecodedEnum.DEV_ADT, false);
                    if (phaseControl != null)
                    {
                        // After presence is confirmed, the phase is fetched again with
                        // GetMaxPhaseMsgs, and that phase is the one used for every later search.
                        phaseControl = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_4_Even);
                        testresult__Vl_ADT_4E_Packet.UpdateTestResult(TestResult.PASS);
                        qITest.AddTest(testresult__Vl_ADT_4E_Packet, true);

                        // A null here records result 2 as FAIL and skips the whole sequence loop,
                        // so results 3 and 4 are never added.
                        QIMsg msg = ObjComm.objhelper.GetExpectedPacketfromPhase(phaseControl, MsgType.Auxiliary_Data_Transport_4_Even, 1);
                        if (msg != null)
                        {
                            testresult__Vl_Rx_FOD_Status.UpdateTestResult(TestResult.PASS);
                            testresult__Vl_Rx_FOD_Status.UpdateTestDesc("Tester sent ADT/4e packet at " + StaticHelpers.FormatTime(msg.dStartTime));

                            ModuleHelperTPR.Map_TestResult_Index_Timing(testresult__Vl_Rx_FOD_Status, msg.GlobalPktIndex, msg.dStartTime, msg.dStopTime);
                            qITest.AddTest(testresult__Vl_Rx_FOD_Status, true);

                            // Each repeat must match this order, RP then Control_Error then
                            // ADT/4e; a full match is recognised by returning exactly these 3
                            // messages.
                            var arryexpectedmsgseq = new List<MsgType>() { MsgType.RP_CDh, MsgType.Control_Error, MsgType.Auxiliary_Data_Transport_4_Even };
                            List<MsgType> retmsgseq;

                            // Four repeats are checked, and each index i creates a fresh pair of
                            // results labelled with ordinal i+1. For example, index 0 gives the
                            // first sequence and the first response, so a complete loop adds eight
                            // results.
                            for (int index = 0; index < 4; index++)
                            {
                                // index selects which occurrence of the sequence is searched;
                                // retmsgseq is filled as an out value and read further down.
                                List<QIMsg> retsequence = ObjComm.objhelper.GetQImsgSequencefromList(phaseControl.qIMsgs, arryexpectedmsgseq, out retmsgseq, index, true);
                                testresult__Vl_FOD_STAT_DECODE_ACTIVE = new QITestResult("TD_8_4_3 : Verify " + StaticHelpers.nthDescription(index + 1) + " Inserted Packet sequence", 3);
                                testresult__Vl_FOD_FAULT_STATUS_Flags = new QITestResult("TD_8_4_3 : Verify Response of " + StaticHelpers.nthDescription(index + 1) + " ADT/4e Packet", 4);
                                // Because of the null-conditional, a null return compares unequal
                                // to 3 and goes to the else branch, where both results of that
                                // repeat fail.
                                if (retsequence?.Count == arryexpectedmsgseq.Count)
                                {
                                    // Reads RP_SYS_OP_MODE from the RP packet: a ParamValue of 0
                                    // passes as RP/0, and any other value fails with its decoded
                                    // value shown.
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

                                    // This check runs after the RP check and sets result 3 again,
                                    // so its outcome is the one kept: a retmsgseq count above 1
                                    // fails, otherwise result 3 passes with timing mapped to the
                                    // first packet.
                                    if (retmsgseq.Count > 1)
                                    { testresult__Vl_FOD_STAT_DECODE_ACTIVE.UpdateTestResult(TestResult.FAIL); testresult__Vl_FOD_STAT_DECODE_ACTIVE.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/4e"); }
                                    else
                                    {
                                        testresult__Vl_FOD_STAT_DECODE_ACTIVE.UpdateTestResult(TestResult.PASS);
                                        testresult__Vl_FOD_STAT_DECODE_ACTIVE.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE ADT/4e at " + StaticHelpers.FormatTime(retsequence.First().dStartTime));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(testresult__Vl_FOD_STAT_DECODE_ACTIVE, retsequence.First().GlobalPktIndex, retsequence.First().dStartTime, retsequence.First().dStopTime);
                                    }

                                    // The ADT/4e packet is taken from the matched sequence to look
                                    // up the response that followed it; if it is not found, result
                                    // 4 keeps its constructed state.
                                    var verdata = retsequence.Find(x => x.msgType.Equals(MsgType.Auxiliary_Data_Transport_4_Even));

                                    if (verdata != null)
                                    {
                                        var ret = ObjComm.objhelper.GetQImessageResponse(phaseControl.qIMsgs, verdata, MsgDecodedEnum.DEV_ADT);
                                        if (ret != null)
                                        {
                                            // AS or SF passes and NAK or ND gives a conditional
                                            // pass; for any other type this code sets no verdict,
                                            // though the description below still names the type.
                                            if (ret.msgType == MsgType.AS || ret.msgType == MsgType.SF)
                                                testresult__Vl_FOD_FAULT_STATUS_Flags.UpdateTestResult(TestResult.PASS);
                                            else if (ret.msgType == MsgType.NAK || ret.msgType == MsgType.ND)
                                                testresult__Vl_FOD_FAULT_STATUS_Flags.UpdateTestResult(TestResult.Test_Conditionally_Pass);

                                            testresult__Vl_FOD_FAULT_STATUS_Flags.UpdateTestDesc("BSUT generated " + ret.msgType.ToString() + " response for ADT/4e packet at" + StaticHelpers.FormatTime(ret.dStartTime));
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(testresult__Vl_FOD_FAULT_STATUS_Flags, ret.GlobalPktIndex, ret.dStartTime, ret.dStopTime);
                                        }
                                        else
                                        {
                                            // With no response at all, result 4 fails and its text
                                            // carries the ADT/4e packet's own start time.
                                            testresult__Vl_FOD_FAULT_STATUS_Flags.UpdateTestResult(TestResult.FAIL);
                                            testresult__Vl_FOD_FAULT_STATUS_Flags.UpdateTestDesc("No Response is observed for ADT/4e packet at " + StaticHelpers.FormatTime(verdata.dStartTime));
                                        }
                                    }
                                }
                                else
                                {
                                    testresult__Vl_FOD_STAT_DECODE_ACTIVE.UpdateTestResult(TestResult.FAIL); testresult__Vl_FOD_STAT_DECODE_ACTIVE.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/4e for " + StaticHelpers.nthDescription(index + 1) + " time.");
                                    testresult__Vl_FOD_FAULT_STATUS_Flags.UpdateTestResult(TestResult.FAIL);
                                }
                                // Both results are added on every repeat whatever their outcome,
                                // so a finished loop always lists four sequence and response
                                // pairs.
                                qITest.AddTest(testresult__Vl_FOD_STAT_DECODE_ACTIVE, true);
                                qITest.AddTest(testresult__Vl_FOD_FAULT_STATUS_Flags, true);
                            }

                        }
                        else
                        {
                            testresult__Vl_Rx_FOD_Status.UpdateTestResult(TestResult.FAIL);
                            testresult__Vl_Rx_FOD_Status.UpdateTestDesc("Tester unable to send ADT/4e data packet.");
                            qITest.AddTest(testresult__Vl_Rx_FOD_Status, true);
                        }
                    }
                    else
                    {
                        testresult__Vl_ADT_4E_Packet.UpdateTestResult(TestResult.FAIL);
                        testresult__Vl_ADT_4E_Packet.UpdateTestDesc("Tester unable to send ADT/4e data packet.");
                        qITest.AddTest(testresult__Vl_ADT_4E_Packet, true);
                    }
                    #endregion

                }
                catch (Exception ex)
                {
                    // Exceptions are logged with the test id and not rethrown; results already
                    // added to qITest remain, and the method returns false.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MsgLog_All_Errors, this.testCase.TestId + "--> ValidateTest()" + ex);
                }
                return bRet;
            }

            public StatusMessage AddStatusMsgs()
            {
                // Lists the messages that waitforvalidMsgs watches for: Control_Error as item 1
                // and ADT/4e as item 2. Each carries the text to show once it is received and the
                // prompt to show while it is still missing.
                List<StatusMessageElement> lstStatusMsgEleme = new List<StatusMessageElement>();
                StatusMessageElement ctrlError = new StatusMessageElement(MsgType.Control_Error, false, 1)
                {
                    strReceivedExpData = "Tester establishes Communication with BSUT.",
                    strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!"
                };
                lstStatusMsgEleme.Add(ctrlError);
                StatusMessageElement aDT_4E = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_4_Even, false, 2)
                {
                    strReceivedExpData = "Tester sent ADT/4e data packet.",
                    strNotreceivedExpData = "Tester yet to send ADT/4e, please adjust the coil!"
                };
                lstStatusMsgEleme.Add(aDT_4E);
                return new StatusMessage(lstStatusMsgEleme, 2);
            }
        }
    }
}
