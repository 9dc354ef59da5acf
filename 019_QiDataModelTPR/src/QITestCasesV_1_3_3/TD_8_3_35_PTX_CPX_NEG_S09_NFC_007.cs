/*
 * Runs a Qi transmitter test in which the base station under test must answer the tester's
 * GRQ/XCAP request with an XCAP packet while two NFC-A reference tags sit on the coil. After the
 * operator confirms NFC object protection support, ExecuteTestcase configures the tester, powers
 * the coil, waits for the request and reply, and saves the captured messages in
 * qIvalidationhelpers. ValidateTest then checks the first saved capture and appends sub-step
 * results to the case result, so it depends on testCase being assigned and ExecuteTestcase having
 * run. When protection is reported, the expected tag decoding scheme is the two-NFC-A-tag value
 * rather than plain NFCA.
 */
namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    using AppFrameWork;
    using QiDataResultsModel;
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    public class TD_8_3_35_PTX_CPX_NEG_S09_NFC_007 : iTestCase
    {
        #region Global/Local Variable(s)

        /// <summary>
        /// Communication handle for the tester, taken from GetTesterCommCfg in the constructor and
        /// replaceable through the ObjComm property.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        /// <summary>
        /// Holds at most one capture per ExecuteTestcase run; only the element at index 0 is
        /// validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        # endregion
        #region Property section

        /// <summary>
        /// Read without null checks by both phases, so the caller has to set it first.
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
        public TD_8_3_35_PTX_CPX_NEG_S09_NFC_007()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);

            // An empty list, not null, lets ValidateTest rely on Count when the operator answered
            // No or the case was not selected.
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        public bool ExecuteTestcase()
        {
            bool bRetVal = false;
            // Paired with Stop_Service at the end of the method, which runs whichever way the
            // operator answers the prompt.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, (int)(TestCaseNames.enHID));

            #region STEP 1:
            /***********************************************************************************
                *  Execute steps here
            ***********************************************************************************/

            if (FWAppObj.FWHost.ShowMessage("Does PTx supports NFC object protection and GRQ/xcap data packet ?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
            {
                // An unselected case captures nothing, which ValidateTest reports as INCOMPLETE
                // unless the result was already set to not applicable.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // The session is configured with the primary coil and the NFC-V XCAP reference
                    // tag type, even though the prompt below asks for two NFC-A tags.
                    ObjComm.StartTestCase_V_1_3((int)(CoilType.PRI_Coil_1), (CoilType.Reference_Tag_v1_NFCV_XCAP), SectionID.SECTION_9_3, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.SendPower, CoilType.PRI_Coil_1, true, true);
                    ObjComm.WaitFor(500);
                    #region DESV_PROMPT
                    // Power is already on when this prompt appears; pinging starts only after the
                    // operator confirms the tag placement.
                    FWAppObj.FWHost.ShowMessage("Place the Coil along with Two NFC-A Reference Tags centered with coil on BSUT and click ok", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    #endregion
                    ObjComm.Pol_UserInteractions(TestAction.OnlySendPIng, CoilType.Reference_Tag_v1_NFCV_XCAP);
                    // Blocks until the two packets from AddStatusMsgs have been seen or the
                    // two-minute delay has run out; the captured list is read only afterwards.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // Only this snapshot of updated messages reaches validation, under the same
                    // reference tag type.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Generic, CoilType.Reference_Tag_v1_NFCV_XCAP));
                }
            }
            else
            {
                // Sets not applicable on a No answer; ValidateTest sees an empty list and keeps
                // this result.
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
                // The overload appends its sub-steps directly to the case's TestResultObject,
                // whose TestResult is then applied again through UpdateTestResult.
                bRetVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Not applicable from a No answer is kept. Any other state with no capture is
                // turned into INCOMPLETE with a rerun hint.
                if (testObj.TestResultObject.TestResult != TestResult.TestCaseIsNotApplicable)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }

            }

            return bRetVal;
        }
        /// <summary>
        /// Step indexes 0 and 1 report the request and its response, and 2 to 5 report XCAP fields.
        /// The field steps are added only when the reply type is
        /// Power_Transmitter_Extended_Capability, and Step4_2 is added after them.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetVal = false;
            try
            {
                QITestResult Step4_1, Step4_2, Step5_1, Step5_2, Step5_3, Step5_4;

                Step4_1 = new QITestResult("TD_8_3_35 : Replace GRQ/CAP with GRQ/XCAP", 0);
                Step4_2 = new QITestResult("TD_8_3_35 : Verify Response for GRQ/XCAP", 1);

                Step5_1 = new QITestResult("TD_8_3_35 : Verify Reserved bits in XCAP", 2);
                Step5_2 = new QITestResult("TD_8_3_35 : Verify TPS in XCAP", 3);
                Step5_3 = new QITestResult("TD_8_3_35 : Verify TDE in XCAP", 4);
                Step5_4 = new QITestResult("TD_8_3_35 : Verify TDS in XCAP", 5);

                // A General_Request with first element 0x31 is reported as GRQ/CAP. If one exists,
                // only Step4_1 is added, as INCOMPLETE, with that packet's timing.
                QIMsg grqmsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.General_Request && x.iMsgElements[0].ParamValue == 0x31);
                if (grqmsg == null)
                {
                    Step4_1.UpdateTestResult(TestResult.TestCasePassed);
                    Step4_1.UpdateTestDesc("GRQ/CAP is replaced with GRQ/XCAP");
                    qITest.AddTest(Step4_1, true);

                    // The request whose first element is 0x32 is treated as GRQ/XCAP. If it is
                    // missing, Step4_2 becomes INCOMPLETE with no timing mapped.
                    QIMsg xcapmsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.General_Request && x.iMsgElements[0].ParamValue == 0x32);

                    if (xcapmsg != null)
                    {
                        Step4_2.UpdateTestDesc("Tester sent GRQ/XCAP packet at " + StaticHelpers.FormatTime(xcapmsg.dStartTime));

                        // Finds the reply to that request among the same captured messages; the
                        // type check below decides pass or fail.
                        QIMsg capmsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, xcapmsg, MsgDecodedEnum.QVALIDATOR1_IDENTIFY_APPLICATION_PROFILE_REQUEST_CLASS);
                        if (capmsg != null)
                        {
                            if (capmsg.msgType == MsgType.Power_Transmitter_Extended_Capability)
                            {
                                Step4_2.UpdateTestResult(TestResult.TestCasePassed);
                                Step4_2.UpdateTestDesc("Response received for GRQ/XCAP packet is XCAP at " + StaticHelpers.FormatTime(capmsg.dStartTime));

                                // Step5_1 checks the reserved byte of the XCAP reply and is added
                                // before the TPS check, so the steps appear in index order.
                                ObjComm.objhelper.VerifyImsgElementValueForSpecificByte(Step5_1, capmsg, 0, MsgDecodedEnum.VALIDATOR_ERROR, ByteInd.RESERVED_BYTE);
                                qITest.AddTest(Step5_1, true);

                                ObjComm.objhelper.VerifyXCAP(Step5_2, capmsg, -1, (int)ApplicationProfileCheck_Response.Tester, -1, -1);
                                qITest.AddTest(Step5_2, true);

                                QIMsgElement objQIMsgElementnfc = ObjComm.objhelper.GetQIdecodedElement(capmsg.iMsgElements, MsgDecodedEnum.XCAP_NFC_OBJECT_PROTECTION_SUPPORT);
                                // Example: a protection element of value 1 expects TDE Enable and
                                // the two-NFC-A-tag decoding scheme. A value of 0 or a missing
                                // element expects TDE Disable and plain NFCA.
                                if (objQIMsgElementnfc != null && objQIMsgElementnfc.ParamValue == 1)
                                {
                                    ObjComm.objhelper.VerifyXCAP(Step5_3, capmsg, -1, 
                                                                            -1, (int)TabularDecodeExtend_Response.Enable, -1);
                                    qITest.AddTest(Step5_3, true);
                                    ObjComm.objhelper.VerifyXCAP(Step5_4, capmsg, 
                                                                            -1, 
                                                                            -1, 
                                                                            -1, (int)TabularDecodeScheme_Response.NFCA_DECODE_OF_TAG_TYPES_FOR_TWO_NFCA_TAGS);
                                    qITest.AddTest(Step5_4, true);
                                }
                                else
                                {
                                    ObjComm.objhelper.VerifyXCAP(Step5_3, capmsg, 
                                                                            -1, 
                                                                            -1, 
                                                                            (int)TabularDecodeExtend_Response.Disable, -1);
                                    qITest.AddTest(Step5_3, true);
                                    ObjComm.objhelper.VerifyXCAP(Step5_4, capmsg, 
                                                                            -1,  
                                                                            -1, 
                                                                            -1, (int)TabularDecodeScheme_Response.NFCA);
                                    qITest.AddTest(Step5_4, true);
                                }
                            }
                            else
                            {
                                // A reply of another type fails Step4_2 without running any field
                                // check. The timing below still uses the reply packet.
                                Step4_2.UpdateTestResult(TestResult.TestCaseFailed);
                                Step4_2.UpdateTestDesc("XCAP Response is not received for GRQ/XCAP packet at " + StaticHelpers.FormatTime(xcapmsg.dStartTime));
                            }
                            ModuleHelperTPR.Map_TestResult_Index_Timing(Step4_2, capmsg.GlobalPktIndex, capmsg.dStartTime, capmsg.dStopTime);
                            qITest.AddTest(Step4_2, true);
                        }
                        else
                        {
                            // With no reply, the step is INCOMPLETE and its timing is taken from
                            // the request packet.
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
                // Only logs the exception; sub-steps already added to qITest are kept.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return bRetVal;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgStatus = new List<StatusMessageElement>();

            // The tester's GRQ/XCAP request comes first and the transmitter's XCAP reply second,
            // matching the request-then-response order that ValidateTest checks.
            StatusMessageElement testerGRQXCAP = new StatusMessageElement(MsgType.General_Request, false, 1, MsgDecodedEnum.QVALIDATOR1_IDENTIFY_APPLICATION_PROFILE_REQUEST_CLASS);
            testerGRQXCAP.strReceivedExpData = "Tester sent GRQ/xcap packet.";
            testerGRQXCAP.strNotreceivedExpData = "Tester yet to send GRQ/xcap packet!";
            msgStatus.Add(testerGRQXCAP);

            StatusMessageElement ptxXcap = new StatusMessageElement(MsgType.Power_Transmitter_Extended_Capability, false, 2, MsgDecodedEnum.QVALIDATOR1_IDENTIFY_APPLICATION_PROFILE_REQUEST_CLASS);
            ptxXcap.strReceivedExpData = "BSUT sent XCAP packet.";
            ptxXcap.strNotreceivedExpData = "BSUT yet to send XCAP packet!";
            msgStatus.Add(ptxXcap);

            // Wraps both expected entries in the status message that waitforvalidMsgs receives,
            // together with the count 2.
            return (new StatusMessage(msgStatus, 2));
        }
    }
}
