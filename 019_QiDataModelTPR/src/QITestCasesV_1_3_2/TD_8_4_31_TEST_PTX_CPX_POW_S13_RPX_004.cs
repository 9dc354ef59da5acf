/*
 * Runs the RP/7 variant of the test: the payload carries 0x07, and the checks look for RP/7
 * packets and the BSUT's responses to them. ExecuteTestcase starts the tester service, sends the
 * payload and guides the user through the coil steps. It then waits with progress messages from
 * AddStatusMsgs and stores the captured traffic in qIvalidationhelpers. ValidateTest takes the
 * first stored entry and records three steps: the phase holding an RP/7 packet was reached, RP/0
 * is followed by RP/7 (checked by ReplacementOfRPPacket), and each of the last five RP/7 packets
 * got a ping response. Validation with nothing captured reports FAIL.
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
    internal class TD_8_4_31_TEST_PTX_CPX_POW_S13_RPX_004 : iTestCase
    {    
        /// <summary>
        /// Shared tester communication object, taken from GetTesterCommCfgObject in the constructor
        /// and used by every other method here.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        /// <summary>
        /// Backing field for testCase. TestId and TestResultObject are read from it without null
        /// checks, so it must be assigned before ExecuteTestcase or ValidateTest runs.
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
        /// Filled by ExecuteTestcase, one entry per selected run. ValidateTest uses only index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_8_4_31_TEST_PTX_CPX_POW_S13_RPX_004()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool bExecuted = false;
            // The service is stopped at the end whether or not the test was selected.
            m_ObjComm.Start_Service(testCase.TestId);
            // When the test is not selected nothing is captured, and ValidateTest later fails with
            // the capture message.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> TempData = new List<byte>();
                // Payload is the encoded test case identifier, then 0x07 (the RP value validated
                // below), then two random bytes.
                TempData = m_ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TEST_PTX_CPX_POW_S13_RPX);
                TempData.Add(0x07);
                TempData.AddRange(m_ObjComm.objhelper.getrandomData(2));               
                CoilType expCoil = CoilType.Type_SPP;
                m_ObjComm.StartTestCase_V_1_3(31, expCoil, SectionID.QA_ADDITIONAL_TC_V_1_3, false, true, TempData,false);
                // Start swipping on the tester
                m_ObjComm.Pol_UserInteractions(TestAction.PLACEANDREMOVE, CoilType.Type_Reference, true, true);
                // The reference coil's place-and-remove step comes before the SPP coil is placed.
                // The SPP coil is the one stored with the capture.
                m_ObjComm.Pol_UserInteractions(TestAction.PLACE, expCoil, true, true);
                // Waits using the two-minute timing parameter while reporting progress through the
                // status elements from AddStatusMsgs.
                m_ObjComm.waitforvalidMsgs(10, m_ObjComm.QITimingParameters._2_MinutesDelay, m_ObjComm.iFWmsupdateCount,AddStatusMsgs());                
                // Stores the captured messages with the expected coil for ValidateTest.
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
                // Only the first helper is checked. The result object's TestResult is then passed
                // back through UpdateTestResult.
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
        /// Records up to three sub-results in qITest: phase reached (1), RP/0 followed by RP/7 (2),
        /// and responses to RP/7 (3). Exceptions are only logged, so any steps already added
        /// remain.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bValidated = false;
            try
            {
                var powerTransferTest = new QITestResult("TD_8_4_31 : Verify Power Transfer Phase", 1);
                var testobj = new QITestResult("TD_8_4_31 : Verify RP/7 packet", 2);
                var testobjfinal = new QITestResult("TD_8_4_31 : Verify Response of RP/7 packets", 3);

                // Legacy and legacy-auth modes relabel the three steps as TD_8_4_32.
                if (QIHelper.QIAppmode == QIAppMode.eLegacy || QIHelper.QIAppmode == QIAppMode.eLegacyAuth)
                {
                    powerTransferTest = new QITestResult("TD_8_4_32 : Verify Power Transfer Phase", 1);
                    testobj = new QITestResult("TD_8_4_32 : Verify RP/7 packet", 2);
                    testobjfinal = new QITestResult("TD_8_4_32 : Verify Response of RP/7 packets", 3);
                }
                // Needs a PAYMENT_CAPABILNEG phase containing a Control_Error packet whose
                // MessageValue_ decodes to 7. When it is null, only a failed step 1 is added.
                QIPhaseControl valRPfragPhase = m_ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.PAYMENT_CAPABILNEG, MsgType.Control_Error,7, MsgDecodedEnum.MessageValue_);
                if (valRPfragPhase != null)
                {

                    // From here on, the phase returned by GetMaxPhaseMsgs is used rather than the
                    // one just found.
                    valRPfragPhase = m_ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.PAYMENT_CAPABILNEG, MsgType.Control_Error );
                    powerTransferTest.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(powerTransferTest);                   
                    // Records one sub-result for the RP/0 followed by RP/7 pair; its return value is
                    // ignored.
                    ReplacementOfRPPacket(testobj,valRPfragPhase, 0, 7, qITest);
                   
                    // Keeps only the Control_Error packets that decode to 7. Packets whose value
                    // does not decode are skipped.
                    List<QIMsg> RPidentification = m_ObjComm.objhelper.GetListOfSimilarPacketsinPhase(valRPfragPhase.qIMsgs, MsgType.Control_Error);
                    List<QIMsg> RPidentificationCount = new List<QIMsg>();
                    foreach (QIMsg obj in RPidentification) {
                        var decode_control_RP = m_ObjComm.objhelper.GetQIdecodedElement(obj.iMsgElements, MsgDecodedEnum.MessageValue_);
                        if(decode_control_RP != null && decode_control_RP.DecodedVal ==7)
                        {
                            RPidentificationCount.Add(obj);
                        }
                    }
                    // Five or more RP/7 packets are needed. The loop reads the five newest, last
                    // first; for example, with 5 packets i runs from 5 down to 1 and reads indexes
                    // 4 down to 0.
                    if (RPidentificationCount.Count >= 5)
                    {
                        for (int i = RPidentificationCount.Count; i > RPidentificationCount.Count-5; i--)
                        {
                            // The loop stops at the first packet that does not pass, so its
                            // Warning or FAIL replaces any Pass of a newer packet and is kept.
                            var ref_alert = m_ObjComm.objhelper.GetQImessageResponse(valRPfragPhase.qIMsgs,RPidentificationCount[i - 1], MsgDecodedEnum.Time_Stamp);
                            if (ref_alert != null)
                            {
                                // RefPingRes or RefPingReq_AE gives PASS. Any other response type
                                // sets Warning directly on TestResult. A missing response gives
                                // FAIL.
                                if (ref_alert.msgType == MsgType.RefPingRes || ref_alert.msgType == MsgType.RefPingReq_AE) testobjfinal.UpdateTestResult(TestResult.PASS);
                                else testobjfinal.TestResult = TestResult.Warning;
                                testobjfinal.UpdateTestDesc("Response observed for RP/7 packet at " + StaticHelpers.FormatTime(ref_alert.dStartTime) + " is " + ref_alert.msgType);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(testobjfinal, ref_alert.GlobalPktIndex, ref_alert.dStartTime, ref_alert.dStopTime);
                            }
                            else
                            {
                                testobjfinal.UpdateTestResult(TestResult.FAIL);
                                testobjfinal.UpdateTestDesc("BSUT failed to send response for RP/7 packet at " + StaticHelpers.FormatTime(RPidentificationCount[i - 1].dStartTime));
                            }
                            // Step 3 is PASS only if all five packets were answered with a ping
                            // response, and it then reports the oldest of the five.
                            if (testobjfinal.TestResult != TestResult.PASS) break;
                        }
                    }
                    else
                    {
                        testobjfinal.UpdateTestResult(TestResult.FAIL);
                        testobjfinal.UpdateTestDesc("Tester failed to send atleast 5 RP/7 data packets.");
                    }   
                    // Step 3 is recorded in both branches: after the response checks, or as a
                    // failure for too few RP/7 packets.
                    qITest.AddTest(testobjfinal);
                }
                else
                {
                    // Steps 2 and 3 are skipped when no phase with an RP/7 packet was found.
                    powerTransferTest.UpdateTestResult(TestResult.FAIL);
                    powerTransferTest.UpdateTestDesc("BSUT could not enter into Power Transfer Phase  with atleast one RP/7 packet.");
                    qITest.AddTest(powerTransferTest);
                }
            }
            catch (Exception e)
            {
                // Logs the test ID and the full exception text at ERROR level.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + "--> ValidateTest()" + e.ToString());
            }
            return bValidated;
        }
        /// <summary>
        /// Looks for an RP/First_Mode Control_Error packet that is directly followed by
        /// RP/Second_Mode, and adds one sub-result to mainObj. The returned value stays false.
        /// </summary>
        public bool ReplacementOfRPPacket(QITestResult testobj, QIPhaseControl qIPhase, int First_Mode, int Second_Mode, QITestResult mainObj)
        {
            bool bValidated= false ;
            List<QIMsg> RPidentification = m_ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhase.qIMsgs, MsgType.Control_Error);
            // Each packet is compared with the next one, so the final packet is only checked as a
            // follower.
            for (int i = 0; i < RPidentification.Count-1; i++)
            {
                // A new result object is made on every pass, replacing the testobj argument. Only
                // the last pass's object is kept.
                testobj = new QITestResult("TD_8_4_31 : Verify RP/7 packet", 2);
                if (QIHelper.QIAppmode == QIAppMode.eLegacy || QIHelper.QIAppmode == QIAppMode.eLegacyAuth)
                {
                    testobj = new QITestResult("TD_8_4_32 : Verify RP/7 packet", 2);
                }
                var expected_control_RP = m_ObjComm.objhelper.GetQIdecodedElement(RPidentification[i].iMsgElements, MsgDecodedEnum.MessageValue_);
                // A packet whose MessageValue_ does not decode is treated as a mismatch.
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
                    // Any packet that is not RP/First_Mode, including unmatched RP/Second_Mode
                    // packets, marks the step FAIL.
                    testobj.UpdateTestResult(TestResult.FAIL);
                    testobj.UpdateTestDesc("Tester failed to send RP/" + First_Mode.ToString() + " packet, Verify the set up and rerun.");
                }
            }
            // With fewer than two Control_Error packets nothing is added. For example, values [7,
            // 0, 7] give FAIL at i = 0 and then PASS with a break at i = 1, so PASS is added.
            if (RPidentification.Count > 1)
                mainObj.AddTest(testobj);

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
            // Uses Control_Error with MessageValue_ 7, the same value that ValidateTest filters
            // on.
            var Status2 = new StatusMessageElement(MsgType.Control_Error, false, 2, MsgDecodedEnum.MessageValue_, 7)
            {
                strReceivedExpData ="Tester sent RP/7 data packet.",
                strNotreceivedExpData = "Tester yet to send RP/7 data packet, please adjust the coil!"
            };
            StatusMsg.Add(Status2);
            return new StatusMessage(StatusMsg, 2);
        }
    }
}
