/*
 * Drives one tester run in which the tester inserts Auxiliary Data Transport 2 Odd (ADT/2o)
 * packets during the power transfer phase, then grades the capture. ExecuteTestcase builds the
 * message from the type byte plus a helper-built payload, starts the run on a Power_Class1 coil,
 * guides the operator through placement, waits using the status list from AddStatusMsgs and stores
 * the captured messages in qIvalidationhelpers. ValidateTest grades the first stored capture:
 * phase present, packet sent, then the Ignored, ACK, ADT/2o sequence and the BSUT response for
 * four occurrences, each as a child result. ExecuteTestcase must run first or the list stays
 * empty.
 */
using System;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using QiDataResultsModel;
using COMMON = AppFrameWork;
using MODULE = QiDataModelTPR;
using AppFrameWork;
using System.ComponentModel.Design;
using System.Security.Policy;
using System.Diagnostics.Eventing.Reader;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// One case of the iTestCase set; its communication object comes from
    /// QI_TesterCommCfg.GetTesterCommCfgObject and its captures are kept in an instance list.
    /// </summary>
    internal class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_012 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Payload bytes returned by UpdatePayload for the ADT/2o type; overwritten on each
        /// selected run and placed after the type byte in the message sent.
        /// </summary>
        List<byte> payload = new List<byte>();
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_012()
        {
            // The communication object is set when the case is built; the ObjComm setter may
            // replace it, and all tester calls here go through that property.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // Starts empty so ValidateTest can use Count to see whether anything was captured.
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Runs the capture. The returned flag is never set to true here, so it reads false; the
        /// verdict is written later by ValidateTest onto the test result object.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool result = false;

            // Start_Service and Stop_Service bracket the run with the case's TestId; the stop call
            // is reached even when the case is not selected.
            ObjComm.Start_Service(testCase.TestId);

            // When the case is not selected no capture is stored, so with no earlier entry
            // ValidateTest reports FAIL with the "could not capture" text.
            if (testCase.TestResultObject.m_IsSelected == true)
            {

                payload = ObjComm.objhelper.UpdatePayload((byte)MsgType.Auxiliary_Data_Transport_2_Odd);

                // The tester's message is the ADT/2o type byte first, then the payload bytes.
                List<byte> msgtoOpen = new List<byte>();
                msgtoOpen.Add((byte)MsgType.Auxiliary_Data_Transport_2_Odd);
                msgtoOpen.AddRange(payload);
                // This one coil starts the run, is named when placing the BSUT and tags the stored
                // capture.
                CoilType testingCoil = AppFrameWork.CoilType.Power_Class1;
                // The numeric and flag arguments go to StartTestCase_V_1_3 as they stand;
                // msgtoOpen is the message given to the tester.
                ObjComm.StartTestCase_V_1_3(3, testingCoil, SectionID.On_Ch_Stats, true, true,
                    msgtoOpen, false, -1, true, 0, false, false);
                // The placement-detection wait with the Mechanically_Open_Circuit coil comes
                // first; only then is the BSUT placed on the PTU with the testing coil.
                ObjComm.Pol_UserInteractions(TestAction.WaitForBSUT_to_Detect_Placement, CoilType.Mechanically_Open_Circuit,
                    true, true);
                ObjComm.Pol_UserInteractions(TestAction.PlaceBSUT_ON_PTU, testingCoil, true, true);
                // Passes the two-minute timing parameter and the status list from AddStatusMsgs,
                // whose texts report whether ACK and ADT/2o have been seen.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay,
                    ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The capture is stored after the wait with subTest_Undefined and the testing
                // coil; since ValidateTest grades only index 0, the first capture stored is the
                // one that counts.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                    ComplianceSubtestEnum.subTest_Undefined, testingCoil));

            }



            ObjComm.Stop_Service(testCase.TestId);
            return result;
        }
        /// <summary>
        /// Grading entry point. If a capture exists, the two-argument overload fills the case
        /// result; otherwise the case is marked FAIL with a setup message.
        /// </summary>
        public bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Once the child checks are added, the case's own current TestResult is passed
                // back into UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return result;
        }
        /// <summary>
        /// Adds child results to qITest in step order: phase (Step1), ADT/2o sent (Step2), then a
        /// sequence (Step3) and response (Step4) pair for each of four occurrences. If the phase or
        /// packet check fails, only that failing child is added and grading stops. The return value
        /// stays false on every path.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {
                QITestResult qITest1_Verify_Phase = new QITestResult("TD_8_4_3 : Verify Power Transfer Phase",
                    (int)QiTestStep.Step1);
                QITestResult qITest2_VerifyRetransmitedQIpktsSent = new QITestResult("TD_8_4_3 : Verify ADT/2o Packet",
                    (int)QiTestStep.Step2);
                QITestResult qITest3_Verify_SequenceOfPkt = new QITestResult("TD_8_4_3 : Verify Inserted Packet sequence",
                    (int)QiTestStep.Step3);
                QITestResult qITest_Verify_RESPONSE_PTX = new QITestResult("TD_8_4_3 : Verify Response of ADT/2o Packet",
                    (int)QiTestStep.Step4);
                AppFrameWork.QIPhaseControl Phase_Control = null;
                AppFrameWork.QIMsg expected_ADT2o_PTX = null;
                List<MsgType> exp_msg_sequence;
                List<MsgType> recv_msg_sequence = null;
                int i;
                List<AppFrameWork.QIMsg> sequence;
                QIMsg pkt_QMD_PTX;
                QIMsgElement pkt_QMD_PTXelement = null;
                QIMsg pkt_QMD_PTXresponse = null;

                // This search only decides the branch; a null result leads to the lone FAIL phase
                // entry at the end.
                Phase_Control = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl,
                   AppFrameWork.Phase_Type.Power_transfer_Phase, AppFrameWork.MsgType.Auxiliary_Data_Transport_2_Odd, -1);

                if (Phase_Control != null)
                {
                    // Later checks use the phase from GetMaxPhaseMsgs, which overwrites the one
                    // found by the search above.
                    Phase_Control = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper,
                    AppFrameWork.Phase_Type.Power_transfer_Phase, AppFrameWork.MsgType.Auxiliary_Data_Transport_2_Odd);
                    qITest1_Verify_Phase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITest1_Verify_Phase);

                    // The ADT/2o packet from that phase backs Step2; its start time is put in the
                    // description and its index and timing are mapped onto the result.
                    expected_ADT2o_PTX = ObjComm.objhelper.GetExpectedPacketfromPhase(Phase_Control,
                        AppFrameWork.MsgType.Auxiliary_Data_Transport_2_Odd, 1);

                    if (expected_ADT2o_PTX != null)
                    {
                        qITest2_VerifyRetransmitedQIpktsSent.UpdateTestResult(TestResult.PASS);
                        qITest2_VerifyRetransmitedQIpktsSent.UpdateTestDesc("Tester sent ADT/2o packet at " +
                            StaticHelpers.FormatTime(expected_ADT2o_PTX.dStartTime, Units.fSEC));
                        MODULE.ModuleHelperTPR.Map_TestResult_Index_Timing(qITest2_VerifyRetransmitedQIpktsSent,
                            expected_ADT2o_PTX.GlobalPktIndex,
                            expected_ADT2o_PTX.dStartTime, expected_ADT2o_PTX.dStopTime);
                        qITest.AddTest(qITest2_VerifyRetransmitedQIpktsSent);

                        // Expected order per occurrence: Ignored, ACK, ADT/2o; each found sequence
                        // must have the same Count, 3.
                        exp_msg_sequence = new List<MsgType> {
                            MsgType.Ignored,
                            MsgType.ACK,MsgType.Auxiliary_Data_Transport_2_Odd};
                        // Four passes with i from 0 to 3; i selects the occurrence in the sequence
                        // search and i + 1 gives the ordinal in the names, for example i = 0
                        // labels its results with nthDescription(1).
                        for (i = 0; i < 4; i++)
                        {
                            sequence = ObjComm.objhelper.GetQImsgSequencefromList(Phase_Control.qIMsgs,
                            exp_msg_sequence, out recv_msg_sequence, i);

                            // New Step3 and Step4 results are made on each pass, so every
                            // occurrence is reported by its own pair.
                            qITest3_Verify_SequenceOfPkt = new QITestResult("TD_8_4_3 : Verify " +
                            StaticHelpers.nthDescription((i + 1)) + " " +
                            "Inserted Packet sequence", (int)QiTestStep.Step3);
                            qITest_Verify_RESPONSE_PTX = new QITestResult("TD_8_4_3 : Verify Response of " + StaticHelpers.nthDescription(i + 1) + " ADT/2o Packet",
                       (int)QiTestStep.Step4);

                            // A null sequence yields null, not 3, and goes to the else branch like
                            // a sequence of the wrong length; both Step3 and Step4 then FAIL for
                            // this occurrence.
                            if (sequence?.Count == exp_msg_sequence.Count)
                            {
                                // The reason check applies only when the sequence opens with an
                                // Ignored packet; that packet's index and timing are mapped onto
                                // Step3 first.
                                if (sequence[0].msgType == MsgType.Ignored)
                                {

                                    pkt_QMD_PTXelement = ObjComm.objhelper.GetQIdecodedElement(sequence[0].iMsgElements,
                                        MsgDecodedEnum.Ignored_Reason_rp_Ignored);
                                    MODULE.ModuleHelperTPR.Map_TestResult_Index_Timing(qITest3_Verify_SequenceOfPkt,
                                        sequence[0].GlobalPktIndex,
                                        sequence[0].dStartTime, sequence[0].dStopTime);
                                    // Reason value 0 passes; any other value fails and its decoded
                                    // form is shown after "RP/".
                                    if (pkt_QMD_PTXelement.ParamValue == 0)
                                    {
                                        qITest3_Verify_SequenceOfPkt.UpdateTestResult(TestResult.PASS);
                                        qITest3_Verify_SequenceOfPkt.UpdateTestDesc("Tester sent RP/0 in the sequence, at " +
                                            StaticHelpers.FormatTime(sequence.First().dStartTime, Units.fSEC));
                                    }
                                    else
                                    {
                                        qITest3_Verify_SequenceOfPkt.UpdateTestResult(TestResult.FAIL);
                                        qITest3_Verify_SequenceOfPkt.UpdateTestDesc("Tester sent RP/" + pkt_QMD_PTXelement.DecodedVal + " in the sequence, at " +
                                            StaticHelpers.FormatTime(sequence.First().dStartTime, Units.fSEC));
                                    }
                                }

                                // This check comes after the RP check: more than one reported
                                // message means fail, otherwise pass; a FAIL from the RP check
                                // stays, as a later PASS does not replace a FAIL.
                                if (recv_msg_sequence.Count > 1)
                                {
                                    qITest3_Verify_SequenceOfPkt.UpdateTestResult(TestResult.FAIL);
                                    qITest3_Verify_SequenceOfPkt.UpdateTestDesc("Tester failed to send the sequence " +
                                        "of packets i.e, RP/0 CE ADT/2o");
                                }
                                else
                                {
                                    qITest3_Verify_SequenceOfPkt.UpdateTestResult(TestResult.PASS);
                                    qITest3_Verify_SequenceOfPkt.UpdateTestDesc("Tester sent the sequence " +
                                        "of packets i.e, RP/0 CE ADT/2o at " +
                                        StaticHelpers.FormatTime(sequence.First().dStartTime, Units.fSEC));
                                    MODULE.ModuleHelperTPR.Map_TestResult_Index_Timing(qITest3_Verify_SequenceOfPkt,
                                        sequence.First().GlobalPktIndex,
                                        sequence.First().dStartTime, sequence.First().dStopTime);
                                }
                                // The ADT/2o packet is searched inside the found sequence; when
                                // absent, Step4 is added later with no result set.
                                pkt_QMD_PTX = sequence.Find(x => x.msgType == AppFrameWork.MsgType.Auxiliary_Data_Transport_2_Odd);
                                if (pkt_QMD_PTX != null)
                                {
                                    // The response is searched in the phase's full message list
                                    // for that ADT/2o packet, not just within the sequence.
                                    pkt_QMD_PTXresponse = ObjComm.objhelper.GetQImessageResponse(Phase_Control.qIMsgs,
                                        pkt_QMD_PTX, MsgDecodedEnum.all_msgs);
                                    if (pkt_QMD_PTXresponse != null)
                                    {
                                        // ATR or NAK_Unrecognized_Msg passes, AMD_2h or
                                        // NAK_Unexpected_Msg gives Wrn_Rerun_Required; other types
                                        // leave the result unset while the description and timing
                                        // are still written.
                                        if (pkt_QMD_PTXresponse.msgType == MsgType.ATR
                                            || pkt_QMD_PTXresponse.msgType == MsgType.NAK_Unrecognized_Msg)
                                            qITest_Verify_RESPONSE_PTX.UpdateTestResult(TestResult.PASS);
                                        else if (pkt_QMD_PTXresponse.msgType == MsgType.AMD_2h || pkt_QMD_PTXresponse.msgType == MsgType.NAK_Unexpected_Msg)
                                            qITest_Verify_RESPONSE_PTX.UpdateTestResult(TestResult.Wrn_Rerun_Required);

                                        qITest_Verify_RESPONSE_PTX.UpdateTestDesc("BSUT generated " +
                                                pkt_QMD_PTXresponse.msgType.ToString() + " response for ADT/2o packet at" +
                                                StaticHelpers.FormatTime(pkt_QMD_PTXresponse.dStartTime, Units.fSEC));
                                        MODULE.ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_Verify_RESPONSE_PTX,
                                            pkt_QMD_PTXresponse.GlobalPktIndex,
                                            pkt_QMD_PTXresponse.dStartTime, pkt_QMD_PTXresponse.dStopTime);
                                    }
                                    else
                                    {
                                        // No response found means Step4 fails, timed from the
                                        // ADT/2o packet's start.
                                        qITest_Verify_RESPONSE_PTX.UpdateTestResult(TestResult.FAIL);
                                        qITest_Verify_RESPONSE_PTX.UpdateTestDesc("No Response is observed for ADT/2o packet at " +
                                            StaticHelpers.FormatTime(pkt_QMD_PTX.dStartTime, Units.fSEC));
                                    }
                                }
                            }
                            else
                            {
                                qITest3_Verify_SequenceOfPkt.UpdateTestResult(TestResult.FAIL);
                                qITest3_Verify_SequenceOfPkt.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/2o for " +
                                    StaticHelpers.nthDescription(i + 1) + " time.");
                                qITest_Verify_RESPONSE_PTX.UpdateTestResult(TestResult.FAIL);
                            }
                            // Both results of this pass are added on every branch, so a complete
                            // loop adds eight entries after Step1 and Step2.
                            qITest.AddTest(qITest3_Verify_SequenceOfPkt);
                            qITest.AddTest(qITest_Verify_RESPONSE_PTX);
                        }
                    }
                    else
                    {
                        // Without the packet in the phase, only this FAIL entry follows the
                        // passing phase entry and the sequence and response checks are skipped.
                        qITest2_VerifyRetransmitedQIpktsSent.UpdateTestResult(TestResult.FAIL);
                        qITest2_VerifyRetransmitedQIpktsSent.UpdateTestDesc("Tester unable to send ADT/2o data packet.");
                        qITest.AddTest(qITest2_VerifyRetransmitedQIpktsSent);
                    }
                }
                else
                {
                    qITest1_Verify_Phase.UpdateTestResult(TestResult.FAIL);
                    qITest1_Verify_Phase.UpdateTestDesc("Tester unable to send ADT/2o data packet.");
                    qITest.AddTest(qITest1_Verify_Phase);
                }
            }
            catch (Exception ex)
            {
                // An exception stops grading where it occurs; entries already on qITest remain and
                // the error is logged with the TestId.
                COMMON.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                testCase.TestId + "--> ValidateTest()" + ex);
            }
            return result;
        }

        /// <summary>
        /// Builds the wait's progress list: an ACK entry, then an ADT/2o entry, each with texts for
        /// seen and not yet seen, under Step2.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> listMsgElements = new List<StatusMessageElement>();
            StatusMessageElement comstatus = new StatusMessageElement(AppFrameWork.MsgType.ACK, false, 1,
                MsgDecodedEnum.all_msgs)
            {
                strReceivedExpData = "Tester establishes Communication with BSUT.",
                strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!",
            };
            listMsgElements.Add(comstatus);

            StatusMessageElement status_Timeout = new StatusMessageElement(AppFrameWork.MsgType.Auxiliary_Data_Transport_2_Odd, false, 2,
                MsgDecodedEnum.all_msgs)
            {
                strReceivedExpData = "Tester sent ADT/2o data packet.",
                strNotreceivedExpData = "Tester yet to send ADT/2o, please adjust the coil!",
            };
            listMsgElements.Add(status_Timeout);
            return new StatusMessage(listMsgElements, (int)QiTestStep.Step2);
        }

        }
}
