/*
 * Runs one transmitter test and then judges the captured traffic. ExecuteTestcase asks the
 * operator whether the transmitter supports NFC object protection. On Yes it drives the tester
 * through a standalone phase and then a negotiation phase, and stores the captured Qi messages in
 * qIvalidationhelpers. ValidateTest runs afterwards and reads only the first stored capture. It
 * requires that no GRQ/CAP request appears, that a GRQ/XCAP request was sent, and that the answer
 * to it is an XCAP packet, and then checks fields of that XCAP. Every verdict is written into
 * testCase.TestResultObject, not returned.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;
using System.Net.NetworkInformation;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_8_3_33_PTX_CPX_NEG_S09_NFC_002 : iTestCase
    {
        public TestCaseDetails testCase
        {
            get
            {
                return this.testObj;
            }
            set
            {
                this.testObj = value;
            }
        }

        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return this.m_ObjComm;
            }
            set
            {
                this.m_ObjComm = value;
            }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return this._qivalidation;
            }
            set
            {
                this._qivalidation = value;
            }
        }
        /// <summary>
        /// Taken from GetTesterCommCfgObject(false) in the constructor; every tester action and
        /// every helper check in this class goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Set from outside through testCase; ExecuteTestcase and ValidateTest both dereference it,
        /// so it must be assigned before either runs.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase with at most one helper per run. Validation reads only index
        /// 0, so a second run on the same instance is never validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_8_3_33_PTX_CPX_NEG_S09_NFC_002()
        {
            this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            // stat is never reassigned, so the method returns false on every path; the outcome is
            // carried by the test result object.
            bool stat = false;
            // Start_Service is opened before the operator prompt, and the Stop_Service below runs
            // on both branches, so the service stays paired whatever the answer.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            // The operator's answer gates the whole capture. A No answer marks the result
            // NotSpecified, which later stops ValidateTest from turning the empty capture into a
            // timeout failure.
            DialogResult ObjdialogResult = FWAppObj.FWHost.ShowMessage("Does PTx supports NFC object protection ?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
            if (ObjdialogResult == DialogResult.Yes)
            {
                // If the case is not selected, nothing is captured and the list stays empty, so
                // ValidateTest records FailedByTimeOut.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    ObjComm.StartTestCase_V_1_3(1, CoilType.X_2_87, SectionID.Sec_8_3_3, true, true, null, false, -1, true, 0,false,false,-1);
                    // The standalone interaction with the EPP_5_W coil comes first, then a short
                    // wait, and only then the negotiation with the X_2_87 coil that produces the
                    // traffic under test.
                    ObjComm.Pol_UserInteractions(TestAction.StandAlone, CoilType.EPP_5_W, true, true);
                    ObjComm.WaitFor(500, null, false, 0, null, false);
                    ObjComm.Pol_UserInteractions(TestAction.Negotiate, CoilType.X_2_87, true, true);
                    // Blocks until the two packets described by AddStatusMsgs are seen or the
                    // two-minute timing parameter runs out.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
               
                    // The return of waitforvalidMsgs is not checked, so a snapshot is stored even
                    // after a timeout; missing packets then show up as sub-test failures.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Unknown, CoilType.X_2_87));
                }
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotSpecified);
                testCase.TestResultObject.UpdateTestDesc("Testcase is only applicable to PTx's supports NFC object protection", -1); 
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return stat;
        }
        public bool ValidateTest()
        {
            bool stat = false;
            // With one stored capture it is validated and the overall result is re-applied; with
            // none, a NotSpecified result (operator answered No) is left as is.
            if (qIvalidationhelpers.Count > 0)
            {
                stat = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if(testObj.TestResultObject.TestResult!= TestResult.NotSpecified)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FailedByTimeOut);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return stat;
        }

        /// <summary>
        /// Sub-results are added in a fixed order: step 1, then the field checks, then the response
        /// check. A branch that stops early simply leaves the later sub-results unadded.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool stat = false;
            try
            {
                QITestResult ObjTR001 = new QITestResult("TD_8_3_33 : Replace GRQ/CAP with GRQ/XCAP", 0);
                QITestResult ObjTR002 = new QITestResult("TD_8_3_33 : Verify Response for GRQ/XCAP", 1);
                QITestResult ObjTR003 = new QITestResult("TD_8_3_33 : Verify Reserved bits in XCAP", 2);
                QITestResult ObjTR005 = new QITestResult("TD_8_3_33 : Verify TPS in XCAP", 3);
                QITestResult ObjTR006 = new QITestResult("TD_8_3_33 : Verify TDE in XCAP", 4);
                QITestResult ObjTR007 = new QITestResult("TD_8_3_33 : Verify TDS in XCAP", 5);

                // A General_Request whose first element equals 0x31 is reported as GRQ/CAP;
                // finding any such message fails step 1 and skips every later check.
                QIMsg qIMsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.General_Request && x.iMsgElements[0].ParamValue == 0x31);
                if (qIMsg == null)
                {
                    ObjTR001.UpdateTestResult(TestResult.PASS);
                    ObjTR001.UpdateTestDesc("GRQ/CAP is replaced with GRQ/XCAP");
                    qITest.AddTest(ObjTR001, true);

                    // List.Find returns the earliest matching message, so only the first GRQ/XCAP
                    // request is checked even if the tester sent several.
                    QIMsg ObjQiMsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.General_Request && x.iMsgElements[0].ParamValue == 0x32);
            
                    if (ObjQiMsg != null)
                    {

                        ObjTR002.UpdateTestDesc("Tester sent GRQ/XCAP packet at " + StaticHelpers.FormatTime(ObjQiMsg.dStartTime, Units.SECONDS));
                        QIMsg ObjQIMsgResponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, ObjQiMsg,MsgDecodedEnum.Misc_Notification_Response); 
                        if(ObjQIMsgResponse!=null)
                        {
                            // Any response type other than XCAP makes step 2 FAIL, but its timing
                            // is still mapped from the response packet below.
                            if(ObjQIMsgResponse.msgType==MsgType.Power_Transmitter_Extended_Capability)
                            {
                                ObjTR002.UpdateTestResult(TestResult.PASS);
                                ObjTR002.UpdateTestDesc("Response received for GRQ/XCAP packet is XCAP at " + StaticHelpers.FormatTime(ObjQIMsgResponse.dStartTime, Units.SECONDS));

                                // Checks byte 0 of the XCAP message-type element, which step 3
                                // treats as the reserved bits.
                                ObjComm.objhelper.VerifyImsgElementValueForSpecificByte(ObjTR003, ObjQIMsgResponse, 0, MsgDecodedEnum.XCAP_MessageType, ByteInd.B0); 
                                qITest.AddTest(ObjTR003, true);

                                ObjComm.objhelper.VerifyXCAP(ObjTR005, ObjQIMsgResponse, (byte)1);
                                qITest.AddTest(ObjTR005, true);

                                ObjTR006.UpdateTestResult(TestResult.PASS);
                                // TDE is not verified: it always passes and only reports the
                                // decoded value. If the element is missing, the ?. yields null and
                                // string.Format prints an empty value.
                                ObjTR006.UpdateTestDesc(string.Format("TDE field set to {0}", ObjComm.objhelper.GetQIdecodedElement(ObjQIMsgResponse.iMsgElements, MsgDecodedEnum.XCAP_TDE)?.ParamValue));
                                qITest.AddTest(ObjTR006, true);

                                // In this case TDS is expected to be 0, whatever TDE holds.
                                ObjComm.objhelper.VerifyXCAP(ObjTR007, ObjQIMsgResponse, 0);
                                qITest.AddTest(ObjTR007, true);
                            }
                            else
                            {
                                ObjTR002.UpdateTestResult(TestResult.FAIL);
                                ObjTR002.UpdateTestDesc("XCAP Response is not received for GRQ/XCAP packet at " + StaticHelpers.FormatTime(ObjQiMsg.dStartTime, Units.SECONDS));
                            }
                            ModuleHelperTPR.Map_TestResult_Index_Timing(ObjTR002, ObjQIMsgResponse.GlobalPktIndex, ObjQIMsgResponse.dStartTime, ObjQIMsgResponse.dStopTime);
                            qITest.AddTest(ObjTR002, true);
                        }
                        else
                        {
                            ObjTR002.UpdateTestResult(TestResult.FailedByTimeOut);
                            ObjTR002.UpdateTestDesc("No Response received for GRQ/XCAP packet at " + StaticHelpers.FormatTime(ObjQiMsg.dStartTime, Units.SECONDS));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(ObjTR002, ObjQiMsg.GlobalPktIndex, ObjQiMsg.dStartTime, ObjQiMsg.dStopTime);
                            qITest.AddTest(ObjTR002, true);
                        }
                    } 
                    else
                    {
                        // No packet exists to point at, so no index or timing is mapped for this
                        // failure.
                        ObjTR002.UpdateTestResult(TestResult.FailedByTimeOut);
                        ObjTR002.UpdateTestDesc("Tester failed to send GRQ/XCAP packet");
                        qITest.AddTest(ObjTR002, true);
                    }
                   
                } else
                {
                    // The unwanted GRQ/CAP is reported with its own packet index and timing, so
                    // the operator can locate it in the capture.
                    ObjTR001.UpdateTestResult(TestResult.FailedByTimeOut);
                    ObjTR001.UpdateTestDesc("GRQ/CAP is observed at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.SECONDS));
                    ModuleHelperTPR.Map_TestResult_Index_Timing(ObjTR001, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStopTime);
                    qITest.AddTest(ObjTR001, true);
                }
            }
            catch (Exception exp)
            {
                // Any exception, for example a General_Request with no elements hitting
                // iMsgElements[0], is only logged. Sub-results added before the throw stay in
                // place, and stat remains false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Informationw, testCase.TestId + " --> ValidateTest()" + exp);
            }
            return stat;
        }
        /// <summary>
        /// Describes what waitforvalidMsgs waits for: a General_Request with sequence 1, followed
        /// by an XCAP with sequence 2. Both take their response from Misc_Notification_Response,
        /// and the count of 2 must match the number of elements added.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
           
            List<StatusMessageElement> ltsMessagesElements = new List<StatusMessageElement>();
            StatusMessageElement ObjStatusMsg1 = new StatusMessageElement(MsgType.General_Request, false, 1, MsgDecodedEnum.Misc_Notification_Response);
            ObjStatusMsg1.strReceivedExpData = "Tester sent GRQ/xcap packet.";
            ObjStatusMsg1.strNotreceivedExpData = "Tester yet to send GRQ/xcap packet!";
            ltsMessagesElements.Add(ObjStatusMsg1);

            StatusMessageElement ObjStatusMsg2 = new StatusMessageElement(MsgType.Power_Transmitter_Extended_Capability, false, 2, MsgDecodedEnum.Misc_Notification_Response);
            ObjStatusMsg2.strReceivedExpData = "BSUT sent XCAP packet.";
            ObjStatusMsg2.strNotreceivedExpData = "BSUT yet to send XCAP packet!";
            ltsMessagesElements.Add(ObjStatusMsg2);

            StatusMessage ltsMessages = new StatusMessage(ltsMessagesElements, 2);
           return ltsMessages;
        }

    }
}
