/*
 * Runs a test in which the tester sends RP/3 control packets and the BSUT has to answer them.
 * ExecuteTestcase starts the tester service and sends a payload that carries 0x03. It then walks
 * the user through the coil steps, waits for messages and stores the captured traffic in
 * qIvalidationhelpers. ValidateTest reads the first stored entry and checks three things: that a
 * phase holding an RP/3 packet was reached, that an RP/0 packet is followed by RP/3 (through
 * ReplacementOfRPPacket), and that the last five RP/3 packets got ping responses. ExecuteTestcase
 * must run before ValidateTest; if it does not, the list is empty and the test fails.
 */
using System;
using System.Collections.Generic;

using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using TelroTraTPR;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    internal class TD_8_4_31_TEST_PTX_CPX_POW_S13_RPX_001 : iTestCase
    {    
        /// <summary>
        /// Tester communication object shared by every method here. The constructor fills it from
        /// GetTesterCommCfgObject, and all service, capture, helper and decoding calls go through
        /// it.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        /// <summary>
        /// Backing field for testCase. ExecuteTestcase and ValidateTest read TestId and
        /// TestResultObject from it outside any try block, so it must be set before either method
        /// is called.
        /// </summary>
        private TestCaseDetails testObj = null;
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

        /// <summary>
        /// Captured traffic. ExecuteTestcase appends one entry each time it runs with the test
        /// selected, and ValidateTest reads only the entry at index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_8_4_31_TEST_PTX_CPX_POW_S13_RPX_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool bExecuted = false;
            // Start_Service and Stop_Service bracket the run for this TestId. The service is
            // stopped even when the test is not selected.
            m_ObjComm.Start_Service(testCase.TestId);
            // An unselected test captures nothing, so qIvalidationhelpers stays empty and
            // ValidateTest later reports FAIL.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> TempData = new List<byte>();
                // Payload layout is the encoded test case identifier, then 0x03 (the RP value the
                // validation checks), then two random bytes, for example [id bytes..., 0x03, r1,
                // r2].
                TempData = m_ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TEST_PTX_CPX_POW_S13_RPX);
                TempData.Add(0x03);
                TempData.AddRange(m_ObjComm.objhelper.getrandomData(2));               
                CoilType expCoil = CoilType.Type_SPP;
                m_ObjComm.StartTestCase_V_1_3(31, expCoil, SectionID.QA_ADDITIONAL_TC_V_1_3, false, true, TempData,false);
                // Start swipping on the tester
                m_ObjComm.Pol_UserInteractions(TestAction.PLACEANDREMOVE, CoilType.Type_Reference, true, true);
                // The SPP coil is placed only after the reference coil has been placed and
                // removed. expCoil is also stored with the captured messages below.
                m_ObjComm.Pol_UserInteractions(TestAction.PLACE, expCoil, true, true);
                // Waits using the two-minute timing parameter. The status messages from
                // AddStatusMsgs are handed in so that the wait can report identification and RP/3
                // progress.
                m_ObjComm.waitforvalidMsgs(10, m_ObjComm.QITimingParameters._2_MinutesDelay, m_ObjComm.iFWmsupdateCount,AddStatusMsgs());                
                // Wraps everything captured so far together with the expected coil, for
                // ValidateTest to read later.
                qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ISTEN_FULLSET, expCoil));

            }
            m_ObjComm.Stop_Service(testCase.TestId);
            return bExecuted;
        }
        public bool ValidateTest()
        {
            bool bValidated = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first captured helper is validated. Afterwards the result object's
                // current TestResult is passed back through UpdateTestResult.
                bValidated = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bValidated;
        }
        /// <summary>
        /// Adds up to three numbered sub-results to qITest: phase reached (1), RP/0 followed by
        /// RP/3 (2), and responses to RP/3 (3). Exceptions are logged and not rethrown, so any
        /// sub-results added before the exception stay in qITest.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bValidated = false;
            try
            {
                var powerTransferTest = new QITestResult("TD_8_4_31 : Verify Power Transfer Phase", 1);
                var testobj = new QITestResult("TD_8_4_31 : Verify RP/3 packet", 2);
                var testobjfinal = new QITestResult("TD_8_4_31 : Verify Response of RP/3 packets", 3);

                // In the two legacy app modes the same checks are labelled TD_8_4_32 instead of
                // TD_8_4_31.
                if (QIHelper.QIAppmode == QIAppMode.eLegacy || QIHelper.QIAppmode == QIAppMode.eLegacyAuth)
                {
                    powerTransferTest = new QITestResult("TD_8_4_32 : Verify Power Transfer Phase", 1);
                    testobj = new QITestResult("TD_8_4_32 : Verify RP/3 packet", 2);
                    testobjfinal = new QITestResult("TD_8_4_32 : Verify Response of RP/3 packets", 3);
                }
                // Looks for a PAYMENT_CAPABILNEG phase that holds a Control_Error packet whose
                // MessageValue_ decodes to 3. A null result means no such phase exists, and only a
                // failed step 1 is recorded.
                QIPhaseControl valRPfragPhase = m_ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.PAYMENT_CAPABILNEG, MsgType.Control_Error,3, MsgDecodedEnum.MessageValue_);
                if (valRPfragPhase != null)
                {

                    // Once such a phase exists, every later check uses the phase returned by
                    // GetMaxPhaseMsgs, not the one found above.
                    valRPfragPhase = m_ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.PAYMENT_CAPABILNEG, MsgType.Control_Error);
                    powerTransferTest.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(powerTransferTest);                   
                    // Adds one sub-result for the RP/0 to RP/3 pair; the return value is ignored.
                    ReplacementOfRPPacket(testobj,valRPfragPhase, 0, 3, qITest);
                   
                    // Keeps only the Control_Error packets whose MessageValue_ decodes to 3.
                    // Packets with no decoded value are skipped.
                    List<QIMsg> RPidentification = m_ObjComm.objhelper.GetListOfSimilarPacketsinPhase(valRPfragPhase.qIMsgs, MsgType.Control_Error);
                    List<QIMsg> RPidentificationCount = new List<QIMsg>();
                    foreach (QIMsg obj in RPidentification) {
                        var decode_control_RP = m_ObjComm.objhelper.GetQIdecodedElement(obj.iMsgElements, MsgDecodedEnum.MessageValue_);
                        if(decode_control_RP != null && decode_control_RP.DecodedVal == 3)
                        {
                            RPidentificationCount.Add(obj);
                        }
                    }
                    // At least five RP/3 packets are required. The loop visits the last five,
                    // newest first; for example, with 7 packets i runs from 7 down to 3 and reads
                    // indexes 6, 5, 4, 3 and 2.
                    if (RPidentificationCount.Count >= 5)
                    {
                        for (int i = RPidentificationCount.Count; i > RPidentificationCount.Count-5; i--)
                        {
                            // The loop stops at the first packet that does not pass, so its
                            // Warning or FAIL replaces any Pass of a newer packet and is kept.
                            var ref_alert = m_ObjComm.objhelper.GetQImessageResponse(valRPfragPhase.qIMsgs,RPidentificationCount[i - 1], MsgDecodedEnum.Time_Stamp);
                            // A RefPingRes or RefPingReq_AE response gives PASS. Any other
                            // response type gives Warning, which is set directly on TestResult
                            // rather than through UpdateTestResult. No response at all gives FAIL.
                            if (ref_alert != null)
                            {
                                if (ref_alert.msgType == MsgType.RefPingRes || ref_alert.msgType == MsgType.RefPingReq_AE) testobjfinal.UpdateTestResult(TestResult.PASS);
                                else testobjfinal.TestResult = TestResult.Warning;
                                testobjfinal.UpdateTestDesc("Response observed for RP/3 packet at " + StaticHelpers.FormatTime(ref_alert.dStartTime) + " is " + ref_alert.msgType);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(testobjfinal, ref_alert.GlobalPktIndex, ref_alert.dStartTime, ref_alert.dStopTime);
                            }
                            else
                            {
                                testobjfinal.UpdateTestResult(TestResult.FAIL);
                                testobjfinal.UpdateTestDesc("BSUT failed to send response for RP/3 packet at " + StaticHelpers.FormatTime(RPidentificationCount[i - 1].dStartTime));
                            }
                            // Step 3 ends as PASS only if all five packets received a ping
                            // response. The description and timing then belong to the oldest of
                            // the five.
                            if (testobjfinal.TestResult != TestResult.PASS) break;
                        }
                    }
                    else
                    {
                        testobjfinal.UpdateTestResult(TestResult.FAIL);
                        testobjfinal.UpdateTestDesc("Tester failed to send atleast 5 RP/3 data packets.");
                    }   
                    // Step 3 is added whether it passed the response checks or failed for having
                    // too few packets.
                    qITest.AddTest(testobjfinal);
                }
                else
                {
                    // Steps 2 and 3 are not recorded when the phase is missing.
                    powerTransferTest.UpdateTestResult(TestResult.FAIL);
                    powerTransferTest.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with atleast one RP/3 packet.");
                    qITest.AddTest(powerTransferTest);
                }
            }
            catch (Exception e)
            {
                // Logs the test ID and the exception text at ERROR level.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + "--> ValidateTest()" + e.ToString());
            }
            return bValidated;
        }
        /// <summary>
        /// Checks the phase's Control_Error packets for an RP/First_Mode packet directly followed
        /// by an RP/Second_Mode packet, and adds one sub-result to mainTestRes. The returned value
        /// stays false.
        /// </summary>
        public bool ReplacementOfRPPacket(QITestResult testobj, QIPhaseControl qIPhase, int First_Mode, int Second_Mode, QITestResult mainTestRes)
        {
            bool bValidated= false ;
            List<QIMsg> RPidentification = m_ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhase.qIMsgs, MsgType.Control_Error);

            // Compares each packet with the next one, so the last packet is only ever read as a
            // follower.
            for (int i = 0; i < RPidentification.Count - 1; i++)
            {
                // A fresh result object is made on every iteration. This replaces the testobj
                // argument, and only the object from the final iteration survives.
                testobj = new QITestResult("TD_8_4_31 : Verify RP/3 packet", 2);
                if (QIHelper.QIAppmode == QIAppMode.eLegacy || QIHelper.QIAppmode == QIAppMode.eLegacyAuth)
                {
                    testobj = new QITestResult("TD_8_4_32 : Verify RP/3 packet", 2);
                }
                var expected_control_RP = m_ObjComm.objhelper.GetQIdecodedElement(RPidentification[i].iMsgElements, MsgDecodedEnum.MessageValue_);
                // A packet with no decoded MessageValue_ counts as a non-match.
                if (expected_control_RP != null? expected_control_RP.DecodedVal == First_Mode : false)
                {
                    var next_control_RP = m_ObjComm.objhelper.GetQIdecodedElement(RPidentification[i+1].iMsgElements, MsgDecodedEnum.MessageValue_);
                    if (next_control_RP != null ? next_control_RP.DecodedVal == Second_Mode : false)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("Tester sent RP/" + Second_Mode.ToString() + " at " + StaticHelpers.FormatTime(RPidentification[i+1].dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testobj, RPidentification[i + 1].GlobalPktIndex, RPidentification[i + 1].dStartTime, RPidentification[i + 1].dStopTime);
                        // Stops at the first matched pair.
                        break;
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Tester failed to send RP/" + Second_Mode.ToString() + " packet, Verify the set up and rerun.");
                    }
                                        
                }
                else
                {
                    // Any packet that is not RP/First_Mode and does not follow a matched pair marks
                    // the step FAIL.
                    testobj.UpdateTestResult(TestResult.FAIL);
                    testobj.UpdateTestDesc("Tester failed to send RP/" + First_Mode.ToString() + " packet, Verify the set up and rerun.");
                }
            }
            // With zero or one Control_Error packet the loop never runs and no sub-result is
            // added. Otherwise the last iteration's object is added; for example, values [0, 0, 3]
            // give FAIL at i = 0 and then PASS with a break at i = 1.
            if (RPidentification.Count > 1)
                mainTestRes.AddTest(testobj);

            return bValidated;
        }

        /// <summary>
        /// This function is to add the status message which is can be updated while execution
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMsg = new List<StatusMessageElement>();
            var Status1 = new StatusMessageElement(MsgType.Identification, false, 1, MsgDecodedEnum.Time_Stamp, null)
            {
                strReceivedExpData = "Tester establishes Communication with BSUT.",
                strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!"
            };
            StatusMsg.Add(Status1);
            // Pairs Control_Error and MessageValue_ with 3, the same value that ValidateTest
            // filters on.
            var Status2 = new StatusMessageElement(MsgType.Control_Error, false, 2, MsgDecodedEnum.MessageValue_, 3)
            {
                strReceivedExpData ="Tester sent RP/3 data packet.",
                strNotreceivedExpData = "Tester yet to send RP/3 data packet, please adjust the coil!"
            };
            StatusMsg.Add(Status2);
            return new StatusMessage(StatusMsg, 2);
        }
    }
}
