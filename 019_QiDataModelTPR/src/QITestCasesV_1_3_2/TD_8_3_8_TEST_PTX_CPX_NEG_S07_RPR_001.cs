/*
 * Runs and grades a test in which the tester sends a general request decoding to 49 and follows it
 * at once with a specific request decoding to 2 (labelled SRQ/rpr), which is expected to be
 * refused. ExecuteTestcase builds the test bytes, waits for a Specific packet and keeps the
 * capture as one QIvalidationhelper, which ValidateTest reads afterwards. The overload needs, in
 * order, a LOW_POWER_ID phase, the SPEC_REQ_RESPONSE_PHASE found relative to it, and the request
 * pair. It then grades the reply: NAK passes, and acknowledgement-type or other NAK replies fail.
 */
using AppFrameWork;
using QiDataResultsModel;
using QiDataModelTPR.QITestCasesV_1_3_2;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_3_8_TEST_PTX_CPX_NEG_S07_RPR_001 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        public TD_8_3_8_TEST_PTX_CPX_NEG_S07_RPR_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Empty until ExecuteTestcase adds the capture; ValidateTest reports Info while it
            // stays empty.
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool _blnRes = false;
            // Start_Service and Stop_Service bracket the run with the test id; Stop_Service runs
            // even when the case is not selected.
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> lstTCspecificBytes = new List<byte>();
                // The test bytes are what EnumDecodeV_1_3 returns for SRQ_rpr, followed by 0x02
                // and 0x39; the 0x02 matches the value that validation expects in the specific
                // request.
                lstTCspecificBytes = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SRQ_rpr, -1);
                lstTCspecificBytes.Add(0x02);
                lstTCspecificBytes.Add(0x39);
                ObjComm.StartTestCase_V_1_3(8, CoilType.Calibration, SectionID.SEC_CPX_NEG, false, true, lstTCspecificBytes);
                // TestAction.BSS_INCONFIG is cast through int so it can travel in the CoilType
                // parameter of Pol_UserInteractions.
                ObjComm.Pol_UserInteractions(TestAction.TakeAction, (CoilType)(int)TestAction.BSS_INCONFIG, true);
                ObjComm.Pol_UserInteractions(TestAction.SendTestCoil, CoilType.Calibration, true);
                // Waits with the AddStatusMsgs watch list, passing the literal 180 as the second
                // argument.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.Calibration));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return _blnRes;
        }

        public bool ValidateTest()
        {
            bool _blnRes = false;
            if (qIvalidationhelpers.Count > 0)
            {
                _blnRes = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Info);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return _blnRes;
        }

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool _blnRes = false;
            try
            {
                
                QITestResult qITestNeg = new QITestResult("TD_8_3_8 : Verify Negotiation Phase", 1);
                QITestResult qITestSRQ = new QITestResult("TD_8_3_8 : Verify SRQ packet", 2);
                QITestResult qITestType = new QITestResult("TD_8_3_8 : Verify the Response of SRQ packet", 3);

                // Looks for a LOW_POWER_ID phase with arguments 0 and 2; when none is found, the
                // negotiation check is FAIL, unlike the later missing-phase and missing-packet
                // cases, which report Info.
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.LOW_POWER_ID, 0, 2);
                if (qIPhaseControl != null)
                {
                    // The SPEC_REQ_RESPONSE_PHASE is taken relative to the LOW_POWER_ID phase's
                    // index through GetPreviousQIPhase; the negotiation check passes once both
                    // phases are found.
                    QIPhaseControl qIpow = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.SPEC_REQ_RESPONSE_PHASE, qIPhaseControl.index);
                    if (qIpow != null)
                    {
                        qITestNeg.UpdateTestResult(TestResult.PASS);
                        qITest.AddTest(qITestNeg, true);
                        // The anchor is a General_Request in that phase whose REQUESTED_POWER_MW
                        // value is 49; without it, only the negotiation pass and an Info for the
                        // request check are reported.
                        QIMsg qiiGRQ = ObjComm.objhelper.GetExpectedQIMessage(qIpow.qIMsgs, MsgType.General_Request, MsgDecodedEnum.REQUESTED_POWER_MW, 49);
                        QIMsg qiSPR = null;
                        if (qiiGRQ != null)
                        {
                            // The message right after the anchor must be Specific and decode to 2.
                            // Example: General_Request(49) then Specific(2) passes and sets qiSPR;
                            // General_Request(49) followed by Specific(3), or by a non-Specific
                            // packet, leaves qiSPR null and the check at Info.
                            QIMsg sr = ObjComm.objhelper.GetImmediateQImsg(qIpow.qIMsgs, qiiGRQ, true, MsgDecodedEnum.REQUESTED_POWER_MW);
                            if (sr != null && sr.msgType == MsgType.Specific)
                            {
                                QIMsgElement qie = ObjComm.objhelper.GetQIdecodedElement(sr.iMsgElements, MsgDecodedEnum.REQUESTED_POWER_MW);
                                if (qie.DecodedVal == 2)
                                {
                                    qiSPR = sr;

                                    qITestSRQ.UpdateTestResult(TestResult.PASS);
                                    qITestSRQ.UpdateTestDesc("Tester sent SRQ/rpr data packet at " + StaticHelpers.FormatTime(qiSPR.dStartTime, Units.MilliSec));
                                    qITestSRQ.UpdateTestDesc("SRQ/rpr is sent next immediate to GRQ/cap packet");
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestSRQ, qiSPR.GlobalPktIndex, qiSPR.dStartTime, qiSPR.dStopTime);

                                }
                                else
                                {
                                    qITestSRQ.UpdateTestResult(TestResult.Info);
                                    qITestSRQ.UpdateTestDesc("SRQ/rpr is not sent next immediate to GRQ/cap packet");
                                }
                            }
                            else
                            {
                                qITestSRQ.UpdateTestResult(TestResult.Info);
                                qITestSRQ.UpdateTestDesc("SRQ/rpr is not sent next immediate to GRQ/cap packet");
                            }
                            qITest.AddTest(qITestSRQ, true);

                            
                            // qiSPR is set only on the pass path above, so any Info outcome there
                            // also leads to an Info for the response check.
                            if (qiSPR != null)
                            {
                                
                                // The reply is looked up in the whole capture rather than only in
                                // the phase.
                                QIMsg qi = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qiSPR, MsgDecodedEnum.NONE);
                                if (qi != null)
                                {
                                    // NAK passes; AckAttach3_64, NAK3_64 and
                                    // RenegotiationInProcessAckAttach3_64 fail; any other reply
                                    // type keeps the current verdict and is only named in the
                                    // description.
                                    if (qi.msgType == MsgType.NAK)
                                        qITestType.UpdateTestResult(TestResult.PASS);
                                    else if (qi.msgType == MsgType.AckAttach3_64 || qi.msgType == MsgType.NAK3_64 || qi.msgType == MsgType.RenegotiationInProcessAckAttach3_64)
                                        qITestType.UpdateTestResult(TestResult.FAIL);

                                    qITestType.UpdateTestDesc("Response for SRQ/rpr packet is " + qi.msgType);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestType, qi.GlobalPktIndex, qi.dStartTime, qi.dStopTime);
                                }
                                else
                                {
                                    // No reply at all is treated as a setup problem and reported
                                    // as Info.
                                    qITestType.UpdateTestResult(TestResult.Info);
                                    qITestType.UpdateTestDesc("No response was generated for SRQ/rpr packet, verify the setup and rerun");
                                }
                            }
                            else
                            {
                                qITestType.UpdateTestDesc("Tester unable to send Specific request packet,Verify the set up and rerun");
                                qITestType.UpdateTestResult(TestResult.Info);
                            }
                            qITest.AddTest(qITestType, true);
                        }
                        else
                        {
                            // When the General_Request is missing, only the request check is
                            // added, as Info, and the response check is skipped.
                            qITestSRQ.UpdateTestDesc("Tester unable to send General request packet,Verify the set up and rerun");
                            qITestSRQ.UpdateTestResult(TestResult.Info);
                            qITest.AddTest(qITestSRQ, true);
                        }
                    }
                    else
                    {
                        // A LOW_POWER_ID phase without a matching SPEC_REQ_RESPONSE_PHASE is
                        // reported as Info.
                        qITestNeg.UpdateTestDesc("BSUT could not enter into negotiation Phase,Verify the setup and rerun");
                        qITestNeg.UpdateTestResult(TestResult.Info);
                        qITest.AddTest(qITestNeg, true);
                    }
                }
                else
                {
                    qITestNeg.UpdateTestDesc("Tester failed to send atleat 2 CE packets,Verify the setup and rerun");
                    qITestNeg.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(qITestNeg, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with TestCaseEnum and swallowed; checks added before the
                // throw remain in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Advanced, this.testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }
            return _blnRes;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StausMsgElements = new List<StatusMessageElement>();

            // Watch list for waitforvalidMsgs: one Specific element decoded as SPECIFIC_REQUEST,
            // with received and still-missing prompts.
            StatusMessageElement qiStatusmsg1 = new StatusMessageElement(MsgType.Specific, false, 1, MsgDecodedEnum.SPECIFIC_REQUEST);
            qiStatusmsg1.strReceivedExpData = "Tester sent SRQ/RPR data packet.";
            qiStatusmsg1.strNotreceivedExpData = "Tester yet to send SRQ/RPR data packet, please adjust the coil!";
            StausMsgElements.Add(qiStatusmsg1);

            return new StatusMessage(StausMsgElements, 1);
        }
    }
}
