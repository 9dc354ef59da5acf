/*
 * Runs and grades a test in which the tester sends a specific request decoding to 2 (SRQ/rpr),
 * follows it at once with one decoding to 6 (labelled SRQ/rcs in the results), and checks the
 * reply. ExecuteTestcase builds the test bytes, waits for a Specific packet and stores the capture
 * as one QIvalidationhelper. ValidateTest must follow it on the same instance and reads the first
 * helper. The overload locates the specific-request phase and confirms that the 6 request directly
 * follows the last 2 request. It then grades the reply: AckAttach3_64 passes and the NAK-type
 * replies fail.
 */
using AppFrameWork;
using QiDataResultsModel;
using QiDataModelTPR.QITestCasesV_1_3_2;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_3_7_TEST_PTX_CPX_NEG_S07_RES_009 : iTestCase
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
        public TD_8_3_7_TEST_PTX_CPX_NEG_S07_RES_009()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Empty until ExecuteTestcase adds the capture; ValidateTest reports Info while it
            // stays empty.
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool _blnRes = false;
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> lstTCspecificBytes = new List<byte>();
                // The test bytes are whatever EnumDecodeV_1_3 returns for SRQ_rpr, followed by
                // 0x06 and 0x11; 0x06 is the value the validation later expects in the phase and
                // in the follow-up request.
                lstTCspecificBytes = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SRQ_rpr, -1);
                lstTCspecificBytes.Add(0x06);
                lstTCspecificBytes.Add(0x11);

                ObjComm.StartTestCase_V_1_3(7, CoilType.Calibration, SectionID.SEC_CPX_NEG, false, true, lstTCspecificBytes);
                // The int cast carries TestAction.BSS_INCONFIG through the CoilType parameter of
                // Pol_UserInteractions with its numeric value unchanged.
                ObjComm.Pol_UserInteractions(TestAction.TakeAction, (CoilType)(int)TestAction.BSS_INCONFIG, true);
                ObjComm.Pol_UserInteractions(TestAction.SendTestCoil, CoilType.Calibration, true);
                // Waits with the watch list from AddStatusMsgs, which expects one Specific packet;
                // the second argument is the literal 180.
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
                QITestResult qITestNeg = new QITestResult("TD_8_3_7 : Verify Negotiation Phase", 1);
                QITestResult qITestSRQ = new QITestResult("TD_8_3_7 : Verify SRQ packet", 2);
                QITestResult qITestType = new QITestResult("TD_8_3_7 : Verify the Response of SRQ packet", 3);

                // Looks for a SPEC_REQ_RESPONSE_PHASE that holds a Specific message with 0x06
                // decoded as REQUESTED_POWER_MW; if none is found, only the negotiation result is
                // reported, as Info.
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl,
                  Phase_Type.SPEC_REQ_RESPONSE_PHASE, MsgType.Specific, 0x06, MsgDecodedEnum.REQUESTED_POWER_MW, false);
                if (qIPhaseControl != null)
                {
                    // The negotiation check passes as soon as such a phase exists, and it carries
                    // no description.
                    qITestNeg.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITestNeg, true);

                    QIMsg sr = null;
                    QIMsg srCap = null;
                    // The anchor is the last Specific message in the phase whose
                    // REQUESTED_POWER_MW decodes to 0x02; without it, only the negotiation pass
                    // and an Info for the SRQ check are reported.
                    sr = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhaseControl.qIMsgs, MsgType.Specific, MsgDecodedEnum.REQUESTED_POWER_MW, 0x02);
                    if (sr != null)
                    {
                        // The message right after the anchor must itself be Specific and decode to
                        // 6. Example: a phase with Specific(2) then Specific(6) passes and sets
                        // srCap; Specific(2) followed by any other packet, or by Specific(4),
                        // leaves srCap null and the SRQ check at Info.
                        QIMsg sr1 = ObjComm.objhelper.GetImmediateQImsg(qIPhaseControl.qIMsgs, sr, true, MsgDecodedEnum.REQUESTED_POWER_MW);
                        if (sr1 != null && sr1.msgType == MsgType.Specific)
                        {
                            QIMsgElement qie = ObjComm.objhelper.GetQIdecodedElement(sr1.iMsgElements, MsgDecodedEnum.REQUESTED_POWER_MW);
                            if (qie.DecodedVal == 6)
                            {
                                srCap = sr1;

                                qITestSRQ.UpdateTestResult(TestResult.PASS);
                                qITestSRQ.UpdateTestDesc("Tester sent SRQ/rcs data packet at " + StaticHelpers.FormatTime(srCap.dStartTime, Units.MilliSec));
                                qITestSRQ.UpdateTestDesc("SRQ/rcs is sent next immediate to SRQ/rpr packet");
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestSRQ, srCap.GlobalPktIndex, srCap.dStartTime, srCap.dStartTime);

                            }
                            else
                            {
                                qITestSRQ.UpdateTestResult(TestResult.Info);
                                qITestSRQ.UpdateTestDesc("SRQ/rcs is not sent next immediate to SRQ/rpr packet");
                            }
                        }
                        else
                        {
                            qITestSRQ.UpdateTestResult(TestResult.Info);
                            qITestSRQ.UpdateTestDesc("SRQ/rcs is not sent next immediate to SRQ/rpr packet");
                        }
                        qITest.AddTest(qITestSRQ, true);

                        // srCap is set only on the pass path, so a failed SRQ check always leads
                        // to an Info for the response check.
                        if (srCap != null)
                        {
                            
                            // The reply to srCap is looked up in the whole capture rather than
                            // only in the phase.
                            QIMsg resp = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, srCap, MsgDecodedEnum.NONE);
                            if (resp != null)
                            {
                                // AckAttach3_64 passes; NAK, NAK3_64 and
                                // RenegotiationInProcessAckAttach3_64 fail; any other reply type
                                // leaves the verdict untouched and is only named in the
                                // description.
                                if (resp.msgType == MsgType.AckAttach3_64)
                                    qITestType.UpdateTestResult(TestResult.PASS);
                                else if (resp.msgType == MsgType.NAK || resp.msgType == MsgType.NAK3_64 || resp.msgType == MsgType.RenegotiationInProcessAckAttach3_64)
                                    qITestType.UpdateTestResult(TestResult.FAIL);

                                qITestType.UpdateTestDesc("Response for SRQ/rcs packet is " + resp.msgType);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestType, resp.GlobalPktIndex, resp.dStartTime, resp.dStartTime);
                            }
                            else
                            {
                                // No reply at all is treated as a setup problem and reported as
                                // Info.
                                qITestType.UpdateTestResult(TestResult.Info);
                                qITestType.UpdateTestDesc("No response was generated for SRQ/rcs packet, verify the setup and rerun");
                            }
                        }
                        else
                        {
                            qITestType.UpdateTestDesc("Tester unable to send SRQ/rcs packet ,Verify the setup and rerun");
                            qITestType.UpdateTestResult(TestResult.Info);
                        }
                        qITest.AddTest(qITestType, true);
                    }
                    else
                    {
                        qITestSRQ.UpdateTestDesc("Tester unable to send Specific request packet,Verify the set up and rerun");
                        qITestSRQ.UpdateTestResult(TestResult.Info);
                        qITest.AddTest(qITestSRQ, true);
                    }
                }
                else
                {
                    qITestNeg.UpdateTestDesc("BSUT could not enter into negotiation Phase with expected packet,Verify the setup and rerun");
                    qITestNeg.UpdateTestResult(TestResult.Info);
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

        /// <summary>
        /// Watch list for waitforvalidMsgs: a single Specific element with its received and
        /// still-missing prompts.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StausMsgElements = new List<StatusMessageElement>();

            StatusMessageElement qiStatusmsg1 = new StatusMessageElement(MsgType.Specific, false, 1, MsgDecodedEnum.NONE);
            qiStatusmsg1.strReceivedExpData = "Tester sent SRQ/RCS data packet.";
            qiStatusmsg1.strNotreceivedExpData = "Tester yet to send SRQ/RCS data packet, please adjust the coil!";
            StausMsgElements.Add(qiStatusmsg1);

            return new StatusMessage(StausMsgElements, 1);
        }
    }
}
