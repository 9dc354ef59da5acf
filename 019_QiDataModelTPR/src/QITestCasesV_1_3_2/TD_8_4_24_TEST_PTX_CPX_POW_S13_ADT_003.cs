/*
 * Runs one Qi compliance case in which the tester loops an ADT/2e data packet during power
 * transfer, then grades the base station's replies. ExecuteTestcase starts the service and arms
 * the packet loop. It runs the two operator prompts, waits for the Ping and ADT/2e status messages
 * and appends the capture to qIvalidationhelpers. ValidateTest takes the first stored helper and
 * fills testCase.TestResultObject with sub-results for the power transfer phase, the first ADT/2e
 * timing, the responses to five ADT/2e packets and their spread. Without a prior ExecuteTestcase
 * run there is no helper, and the case is set to Error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// testCase has to be assigned before either ExecuteTestcase or ValidateTest runs, since both
    /// dereference it directly.
    /// </summary>
    class TD_8_4_24_TEST_PTX_CPX_POW_S13_ADT_003 : iTestCase
    {
        /// <summary>
        /// Communication object used for every tester call in this case. It is set in the
        /// constructor and exposed through ObjComm.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Complete TestCase deatils
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        /// <summary>
        ///  Easy way to access instance of Communication functions 
        /// </summary>
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        /// <summary>
        /// Backing field for testCase; it is null until assigned.
        /// </summary>
        TestCaseDetails testObj = null;
        /// <summary>
        /// Messaging variables required for validation
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        /// <summary>
        /// Backing field for qIvalidationhelpers. One helper is appended per selected run, and only
        /// index 0 is validated.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Starting with an empty list lets ValidateTest rely on Count to detect a missing capture.
        /// </summary>
        public TD_8_4_24_TEST_PTX_CPX_POW_S13_ADT_003()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// ret is not changed, so the outcome is recorded only by ValidateTest.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool ret = false;
            // The service is stopped with the same TestId even when the case is skipped as
            // unselected.
            ObjComm.Start_Service(testCase.TestId);
            // Skipping an unselected case leaves the list empty, so a later ValidateTest reports
            // Error.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> pkts = new List<QiPacket>();
                // Header argument 38 matches the value passed to UpdatePayload for the payload.
                QiPacket pkt1 = new QiPacket(3, 0, 38
                   , 0, false, false);
                pkt1.payload.AddRange(ObjComm.objhelper.UpdatePayload(38));
                pkt1.PreambleCount = 0;
                pkt1.enableRandomPayload = true;
                pkts.Add(pkt1);
                CoilType rptState = CoilType.CPx_0;

                // Clearing comes before arming the timed loop, and the loop is running before the
                // case starts and the prompts appear.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(true, ModeFieldValues.NoModeswitching, pkts);
                // Case number 24 starts on the CPx_0 coil, and that coil state is reused for the
                // validated prompt and the stored helper.
                ObjComm.StartTestCase_V_1_3(24, rptState);
                // The first prompt skips validation and uses CoilType.NA; the second validates
                // against rptState.
                ObjComm.Pol_UserInteractions(TestAction.CallWithOUTValidation, CoilType.NA);
                ObjComm.Pol_UserInteractions(TestAction.CallWithValidation, rptState);
                // Waits with 10, the two-minute delay and the current update count, watching the
                // entries built by AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Wraps the captured messages with the default ComplianceSubtestEnum value and the
                // coil state.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), rptState));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return ret;
        }
        /// <summary>
        /// Validates only the first helper. An empty list yields Error and a re-run hint, not FAIL.
        /// </summary>
        public bool ValidateTest()
        {
            bool ret = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ret = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the TestResult compiled by the overload back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return ret;
        }
        /// <summary>
        /// Compile the result of the current test case.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ret = false;
            try
            {
                QITestResult qITestinput1 = new QITestResult("TD_8_4_24 : Verify Power Transfer Phase", 1);
                QITestResult qITestinput2 = new QITestResult("TD_8_4_24 : Verify ADT/2e packet", 2);
                QITestResult qITestinput3 = null;
                QITestResult qITestinput4 = new QITestResult("TD_8_4_24 : Verify ADT/2e response packets timing", 4);

                // In the EPP 30W modes only the TD_8_4_25 labels differ; limits and checks are
                // unchanged. Sub-result 3 is created later, per packet.
                if (QIHelper.QIAppmode == QIAppMode.EPP_30W_Internal || QIHelper.QIAppmode == QIAppMode.EPP_30W_BPP_15W_COMBO_CPX_0)
                {
                    qITestinput2 = new QITestResult("TD_8_4_25 : Verify ADT/2e packet", 2);
                    qITestinput1 = new QITestResult("TD_8_4_25 : Verify Power Transfer Phase", 1);
                    qITestinput3 = null;
                    qITestinput4 = new QITestResult("TD_8_4_25 : Verify ADT/2e response packets timing", 4);
                }



                // Acts only as a gate for a power transfer phase containing ADT/2e.
                // GetMaxPhaseMsgs then supplies the phase whose messages are checked.
                QIPhaseControl QITP = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Auxiliary_Data_Transport_2_Even);

                if (QITP != null)
                {

                    QITP = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_2_Even);

                    qITestinput1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITestinput1);
                    //power transfer phase
                    // Verify RP/0 during power transfer if present in start of power transfer phase.


                    QIMsg ConfReceived = ObjComm.objhelper.GetExpectedQIMessage(QITP.qIMsgs, MsgType.CheckRPTifDataSTF, MsgDecodedEnum.Received, 0);
                    // The confirmation message is the time base for the first ADT/2e. If it is
                    // missing, sub-result 2 fails with the RP/0 text and the deeper checks are
                    // skipped.
                    if (ConfReceived != null)
                    {
                        // Looks in the whole capture rather than the phase for a successful
                        // ADT/2e, passing the confirmation's iMsgInd.
                        QIMsg jusuccess = ObjComm.objhelper.GetQImessage(qIvalidationhelper.qIMsgs, true, MsgType.Auxiliary_Data_Transport_2_Even, MsgCategory.SuccessMessage, 0, ConfReceived.iMsgInd);
                        if (jusuccess != null)
                        {
                            // Both limits are exclusive. For a confirmation at 20.0, starts above
                            // 21.0 and below 25.0 pass, and 25.0 itself fails.
                            if (jusuccess.dStartTime < (ConfReceived.dStartTime + 5) && jusuccess.dStartTime > (ConfReceived.dStartTime + 1))
                                qITestinput2.UpdateTestResult(TestResult.PASS);
                            else
                                qITestinput2.UpdateTestResult(TestResult.FAIL);
                            qITestinput2.UpdateTestDesc("ADT/2e packet is sent at " + StaticHelpers.FormatTime(jusuccess.dStartTime)+" Limits[ "+ StaticHelpers.FormatTime(ConfReceived.dStartTime + 1) +"~"+ StaticHelpers.FormatTime(ConfReceived.dStartTime + 5) +" ]");
                            // Attaches the packet's global index and timing to sub-result 2.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITestinput2, jusuccess.GlobalPktIndex, jusuccess.dStartTime,jusuccess.dStopTime);
                            qITest.AddTest(qITestinput2);
                        }
                        else
                        {
                            qITestinput2.UpdateTestResult(TestResult.FAIL);
                            qITestinput2.UpdateTestDesc("Tester failed to send ADT/2e data packet.");
                            qITest.AddTest(qITestinput2);
                        }

                        // Five or more ADT/2e packets in the phase are needed. Otherwise a single
                        // FAIL sub-result 3 is added and the spread check does not run.
                        List<QIMsg> ADT2es = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(QITP.qIMsgs, MsgType.Auxiliary_Data_Transport_2_Even);

                        //Award recieved for the ADT/2e shall be less than 2 seconds from BSUT
                        if (ADT2es.Count >= 5)
                        {
                            // Only the first five packets are checked. Gaps 0-1 through 3-4 are
                            // checked with limit 3 against sub-result 2, and a fresh sub-result 3
                            // is added per packet, five in total.
                            for (int i = 0; i < 5; i++)
                            {
                                if (i != 4)
                                    ObjComm.objhelper.validateTimingbetweenMsgs(qITestinput2, ADT2es[i], ADT2es[i + 1], 3);
                                qITestinput3 = new QITestResult("TD_8_4_24 : Verify Response of ADT/2e packet", 3);
                                if (QIHelper.QIAppmode == QIAppMode.EPP_30W_Internal || QIHelper.QIAppmode == QIAppMode.EPP_30W_BPP_15W_COMBO_CPX_0)
                                {
                                    qITestinput3 = new QITestResult("TD_8_4_25 : Verify Response of ADT/2e packet ", 3);
                                }
                                // The response is searched within the chosen phase only.
                                QIMsg responses = ObjComm.objhelper.GetQImessageResponse(QITP.qIMsgs, ADT2es[i], MsgDecodedEnum.OneParameterValidationTillResendTimeOut);

                                if (responses != null)
                                {
                                    // A response of type ADT2e_2e or ADT1o_2e passes; any other
                                    // type fails but is still described with its time.
                                    if (responses != null && responses.msgType == MsgType.ADT2e_2e || (responses.msgType == MsgType.ADT1o_2e))
                                        qITestinput3.UpdateTestResult(TestResult.PASS);
                                    else
                                        qITestinput3.UpdateTestResult(TestResult.FAIL);
                                    qITestinput3.UpdateTestDesc("Response generated for ADT/2e data packet is " + responses.msgType.ToString() + " at " + StaticHelpers.FormatTime(responses.dStartTime));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestinput3, responses.GlobalPktIndex, responses.dStartTime, responses.dStopTime);
                                }
                                else
                                {
                                    qITestinput3.UpdateTestResult(TestResult.FAIL);
                                    qITestinput3.UpdateTestDesc("No response is generated for ADT/2e data packet at " + StaticHelpers.FormatTime(ADT2es[i].dStartTime));
                                }
                                qITest.AddTest(qITestinput3);

                            }


                            // Responses for every ADT/2e are gathered from the whole capture, and
                            // packets with no response are left out.
                            List<QIMsg> Esended = new List<QIMsg>();

                            foreach (QIMsg similarCMDPkt in ADT2es)
                            {
                                QIMsg getend = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, similarCMDPkt, MsgDecodedEnum.OneParameterValidationTillResendTimeOut);
                                if (getend != null)
                                    Esended.Add(getend);
                            }

                            if (Esended.Count >= 5)
                            {
                                // Uses the first and fifth gathered responses. 5.0 and 40.0 give
                                // 35, under 60, and add nothing; 5.0 and 66.0 give 61 and add
                                // sub-result 4 as FAIL.
                                if ((Esended[4].dStartTime - Esended[0].dStartTime) < 60)
                                {
                                }
                                else
                                {
                                    qITestinput4.UpdateTestDesc("5 responses not received within 60 sec");
                                    qITestinput4.UpdateTestResult(TestResult.FAIL);
                                    qITest.AddTest(qITestinput4);
                                }
                            }
                            else
                            {
                                // With fewer than five gathered responses, sub-result 4 fails with
                                // the same message.
                                qITestinput4.UpdateTestDesc("5 responses not received within 60 sec");
                                qITestinput4.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(qITestinput4);
                            }
                        }
                        else
                        {
                            // The label is chosen by the same mode rule as the other sub-results.
                            qITestinput3 = new QITestResult("TD_8_4_24 : Verify Response of ADT/2e packet", 3);
                            if (QIHelper.QIAppmode == QIAppMode.EPP_30W_Internal || QIHelper.QIAppmode == QIAppMode.EPP_30W_BPP_15W_COMBO_CPX_0)
                            {
                                qITestinput3 = new QITestResult("TD_8_4_25 : Verify Response of ADT/2e packet", 3);
                            }
                            qITestinput3.UpdateTestResult(TestResult.FAIL);
                            qITestinput3.UpdateTestDesc("Tester unable to send atleast 5 ADT/2e packets");
                            qITest.AddTest(qITestinput3);
                        }
                    }
                    else
                    {
                        qITestinput2.UpdateTestResult(TestResult.FAIL);
                        qITestinput2.UpdateTestDesc("Tester failed to send RP/0 data packet.");
                        qITest.AddTest(qITestinput2);
                    }
                }
                else
                {
                    qITestinput1.UpdateTestResult(TestResult.FAIL);
                    qITestinput1.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with ADT/2e packets.");
                    qITest.AddTest(qITestinput1);
                }
            }
            catch (Exception ex)
            {
                // Only logs the exception. Sub-results already added stay in qITest, and its
                // TestResult is left as it was.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + "--> ValidateTest()" + ex);
            }
            return ret;
        }
        /// <summary>
        /// Builds the watch list for waitforvalidMsgs: Ping, then the ADT/2e data packet, each with
        /// seen and not-yet-seen texts. The entries get 1 and 2 in order, and the StatusMessage is
        /// built with 2.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lst = new List<StatusMessageElement>();
            StatusMessageElement msg = new StatusMessageElement(MsgType.Ping, false, 1);
            msg.strReceivedExpData = "Tester establishes Communication with BSUT.";
            msg.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";

            lst.Add(msg);

            msg = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_2_Even, false, 2);
            msg.strReceivedExpData = "Tester sent ADT/2e data packet.";
            msg.strNotreceivedExpData = "Tester yet to send ADT/2e data packet, please adjust the coil!";

            lst.Add(msg);

            StatusMessage statusMessage = new StatusMessage(lst, 2);
            return statusMessage;
        }
    }
}
