/*
 * Runs a Qi transmitter test that checks whether the base station under test answers the tester's
 * GRQ/XCAP request with an XCAP packet while an NFC-V reference tag sits on the coil.
 * ExecuteTestcase asks the operator whether NFC object protection is supported, drives the tester
 * and stores the captured messages in qIvalidationhelpers. ValidateTest later reads the first
 * stored capture and adds pass, fail or incomplete sub-steps to the case result. Both methods
 * share that list and testCase, so testCase must be assigned and ExecuteTestcase must run before
 * ValidateTest. AddStatusMsgs supplies the two packets that the capture wait looks for.
 */
namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    using AppFrameWork;
    using QiDataResultsModel;
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    public class TD_8_3_34_PTX_CPX_NEG_S09_NFC_006 : iTestCase
    {
        #region Global/Local Variable(s)

        /// <summary>
        /// Tester communication object used by both phases; the constructor fills it from
        /// GetTesterCommCfgObject(false), and the ObjComm setter can replace it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;

        private QiDataResultsModel.TestCaseDetails testObj = null;

        /// <summary>
        /// Captures recorded by ExecuteTestcase. At most one is added per run, and ValidateTest
        /// reads only index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        # endregion
        #region Property section

        /// <summary>
        /// Must be assigned before ExecuteTestcase or ValidateTest, because both dereference it and
        /// its TestResultObject without a null check.
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }

        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }

        #endregion

        #region Constructor
        public TD_8_3_34_PTX_CPX_NEG_S09_NFC_006()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);

            // Starts empty rather than null, so ValidateTest can read Count even when nothing was
            // captured.
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        public bool ExecuteTestcase()
        {
            bool bRetVal = false;

            // Stop_Service at the end runs on both branches of the operator prompt, so the service
            // is closed whether or not the test applies.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, (int)(TestCaseNames.enHID));
            #region STEP 1,2: 
            /***********************************************************************************
                *  Execute steps here
            ***********************************************************************************/
            
            if (FWAppObj.FWHost.ShowMessage("Does PTx supports NFC object protection and GRQ/xcap data packet ?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes) 
            {
                // Reached only on a Yes answer. If the case is not selected, nothing is stored,
                // and ValidateTest later sets INCOMPLETE unless the result is already not
                // applicable.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // The order matters: the session is set up with the primary coil and the NFC-V
                    // XCAP reference tag, power is sent, and pinging starts only after the
                    // operator has placed the tag.
                    ObjComm.StartTestCase_V_1_3((int)(CoilType.PRI_Coil_1), (CoilType.Reference_Tag_v1_NFCV_XCAP), SectionID.SECTION_9_3, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.SendPower, CoilType.PRI_Coil_1, true, true);
                    ObjComm.WaitFor(500);
                    #region DESV_PROMPT
                    FWAppObj.FWHost.ShowMessage("Place the Coil along with NFC-V Reference Tag centered with coil on BSUT and click ok", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    #endregion
                    ObjComm.Pol_UserInteractions(TestAction.OnlySendPIng, CoilType.Reference_Tag_v1_NFCV_XCAP);
                    // Waits for the packets described by AddStatusMsgs, bounded by the two-minute
                    // timing parameter. The messages are collected only after this returns.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                    // Snapshot of the messages gathered during the wait, tagged with the same
                    // reference tag; ValidateTest works only on this list.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Generic, CoilType.Reference_Tag_v1_NFCV_XCAP));
                }
            }
            else
            {
                // A No answer marks the case not applicable. Because no capture is stored,
                // ValidateTest leaves this result as it is.
                testCase.TestResultObject.UpdateTestResult(TestResult.TestCaseIsNotApplicable);
                testCase.TestResultObject.UpdateTestDesc("Testcase is only applicable to PTx's supports NFC object protection and GRQ/xcap packet");
            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            #endregion
            return bRetVal;
        }

        public bool ValidateTest()
        {

            bool bRetVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Sub-steps are appended to the case's own TestResultObject, and its resulting
                // TestResult is then passed back through UpdateTestResult.
                bRetVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An empty list means either the operator answered No, which already set not
                // applicable and is kept, or nothing was captured, which becomes INCOMPLETE.
                if (testObj.TestResultObject.TestResult != TestResult.TestCaseIsNotApplicable)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }

            }

            return bRetVal;
        }
        /// <summary>
        /// Sub-steps 0 and 1 cover the request and its response; 2 to 5 check XCAP fields and are
        /// added only when the reply is XCAP. Trace: with no 0x31 request, a 0x32 request and an
        /// XCAP reply whose NFC object protection value is 1, the steps are added in the order
        /// Step4_1, Step5_1, Step5_2, Step5_3 (expects Enable), Step5_4 (expects NFCV), then
        /// Step4_2.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetVal = false;
            try
            {
                QITestResult Step4_1, Step4_2, Step5_1, Step5_2, Step5_3, Step5_4;

                Step4_1 = new QITestResult("TD_8_3_34 : Replace GRQ/CAP with GRQ/XCAP", 0);
                Step4_2 = new QITestResult("TD_8_3_34 : Verify Response for GRQ/XCAP", 1);

                Step5_1 = new QITestResult("TD_8_3_34 : Verify Reserved bits in XCAP", 2);
                Step5_2 = new QITestResult("TD_8_3_34 : Verify TPS in XCAP", 3);
                Step5_3 = new QITestResult("TD_8_3_34 : Verify TDE in XCAP", 4);
                Step5_4 = new QITestResult("TD_8_3_34 : Verify TDS in XCAP", 5);

                // A General_Request whose first element is 0x31 is what the step text reports as
                // GRQ/CAP. Finding one ends validation with Step4_1 INCOMPLETE and runs none of
                // the XCAP checks.
                QIMsg grqmsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.General_Request && x.iMsgElements[0].ParamValue == 0x31);
                if (grqmsg == null)
                {
                    Step4_1.UpdateTestResult(TestResult.TestCasePassed);
                    Step4_1.UpdateTestDesc("GRQ/CAP is replaced with GRQ/XCAP");
                    qITest.AddTest(Step4_1, true);

                    // The 0x32 request is the one reported as GRQ/XCAP. Its time goes into
                    // Step4_2's description before the response is known.
                    QIMsg xcapmsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.General_Request && x.iMsgElements[0].ParamValue == 0x32);

                    if (xcapmsg != null)
                    {
                        Step4_2.UpdateTestDesc("Tester sent GRQ/XCAP packet at " + StaticHelpers.FormatTime(xcapmsg.dStartTime));

                        // Looks up the reply to that request among the same captured messages. A
                        // reply of another type is still returned here and is handled by the type
                        // check below.
                        QIMsg capmsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, xcapmsg, MsgDecodedEnum.QVALIDATOR1_IDENTIFY_APPLICATION_PROFILE_REQUEST_CLASS);
                        if (capmsg != null)
                        {
                            if (capmsg.msgType == MsgType.Power_Transmitter_Extended_Capability)
                            {
                                Step4_2.UpdateTestResult(TestResult.TestCasePassed);
                                Step4_2.UpdateTestDesc("Response received for GRQ/XCAP packet is XCAP at " + StaticHelpers.FormatTime(capmsg.dStartTime));

                                ObjComm.objhelper.VerifyImsgElementValueForSpecificByte(Step5_1, capmsg, 0, MsgDecodedEnum.VALIDATOR_ERROR, ByteInd.RESERVED_BYTE);
                                qITest.AddTest(Step5_1, true);

                                ObjComm.objhelper.VerifyXCAP(Step5_2, capmsg, -1, (int)ApplicationProfileCheck_Response.Tester, -1, -1);
                                qITest.AddTest(Step5_2, true);

                                QIMsgElement objQIMsgElementnfc = ObjComm.objhelper.GetQIdecodedElement(capmsg.iMsgElements, MsgDecodedEnum.XCAP_NFC_OBJECT_PROTECTION_SUPPORT);
                                // A missing NFC object protection element is treated like value 0,
                                // so the expected TDE becomes Disable and the expected TDS becomes
                                // NFCA.
                                if (objQIMsgElementnfc != null && objQIMsgElementnfc.ParamValue == 1)
                                {
                                    ObjComm.objhelper.VerifyXCAP(Step5_3, capmsg, -1, -1, (int)TabularDecodeExtend_Response.Enable, -1);
                                    qITest.AddTest(Step5_3, true);
                                    ObjComm.objhelper.VerifyXCAP(Step5_4, capmsg, -1, -1, -1, (int)TabularDecodeScheme_Response.NFCV);
                                    qITest.AddTest(Step5_4, true);
                                }
                                else {
                                    ObjComm.objhelper.VerifyXCAP(Step5_3, capmsg, -1, -1, (int)TabularDecodeExtend_Response.Disable, -1);
                                    qITest.AddTest(Step5_3, true);
                                    ObjComm.objhelper.VerifyXCAP(Step5_4, capmsg, -1, -1, -1, (int)TabularDecodeScheme_Response.NFCA);
                                    qITest.AddTest(Step5_4, true);
                                }
                               
                            }
                            else
                            {
                                // A reply that is not XCAP fails Step4_2 and skips every field
                                // check, but the timing below still points at that reply packet.
                                Step4_2.UpdateTestResult(TestResult.TestCaseFailed);
                                Step4_2.UpdateTestDesc("XCAP Response is not received for GRQ/XCAP packet at " + StaticHelpers.FormatTime(xcapmsg.dStartTime));
                            }
                            ModuleHelperTPR.Map_TestResult_Index_Timing(Step4_2, capmsg.GlobalPktIndex, capmsg.dStartTime, capmsg.dStopTime);
                            qITest.AddTest(Step4_2, true);
                        }
                        else
                        {
                            // With no reply at all the step is INCOMPLETE, and the timing is
                            // mapped to the request packet instead.
                            Step4_2.UpdateTestResult(TestResult.INCOMPLETE);
                            Step4_2.UpdateTestDesc("No Response received for GRQ/XCAP packet at " + StaticHelpers.FormatTime(xcapmsg.dStartTime));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(Step4_2, xcapmsg.GlobalPktIndex, xcapmsg.dStartTime, xcapmsg.dStopTime);
                            qITest.AddTest(Step4_2, true);

                        }
                    }
                    else
                    {
                        Step4_2.UpdateTestResult(TestResult.INCOMPLETE);
                        Step4_2.UpdateTestDesc("Tester failed to send GRQ/XCAP packet");
                        qITest.AddTest(Step4_2, true);
                    }

                }
                else
                {
                    Step4_1.UpdateTestResult(TestResult.INCOMPLETE);
                    Step4_1.UpdateTestDesc("GRQ/CAP is observed at " + StaticHelpers.FormatTime(grqmsg.dStartTime));
                    ModuleHelperTPR.Map_TestResult_Index_Timing(Step4_1, grqmsg.GlobalPktIndex, grqmsg.dStartTime, grqmsg.dStopTime);
                    qITest.AddTest(Step4_1, true);
                }
            }

            catch (Exception ex)
            {
                // Exceptions are only logged, so any sub-steps added before the failure stay in
                // qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }

            return bRetVal;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgStatus = new List<StatusMessageElement>();

            // The first entry is the tester's request and the second is the transmitter's XCAP
            // reply, the two packets validation needs. Both use the decoded class that
            // ValidateTest uses to look up the response.
            StatusMessageElement testerGRQXCAP = new StatusMessageElement(MsgType.General_Request, false, 1, MsgDecodedEnum.QVALIDATOR1_IDENTIFY_APPLICATION_PROFILE_REQUEST_CLASS);
            testerGRQXCAP.strReceivedExpData = "Tester sent GRQ/xcap packet.";
            testerGRQXCAP.strNotreceivedExpData = "Tester yet to send GRQ/xcap packet!";
            msgStatus.Add(testerGRQXCAP);

            StatusMessageElement ptxXcap = new StatusMessageElement(MsgType.Power_Transmitter_Extended_Capability, false, 2, MsgDecodedEnum.QVALIDATOR1_IDENTIFY_APPLICATION_PROFILE_REQUEST_CLASS);
            ptxXcap.strReceivedExpData = "BSUT sent XCAP packet.";
            ptxXcap.strNotreceivedExpData = "BSUT yet to send XCAP packet!";
            msgStatus.Add(ptxXcap);

            return (new StatusMessage(msgStatus, 2));
        }
    }
}
