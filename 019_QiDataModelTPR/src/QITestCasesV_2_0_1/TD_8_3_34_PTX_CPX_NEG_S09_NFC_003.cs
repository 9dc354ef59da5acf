/*
 * Checks a transmitter's XCAP answer to GRQ/XCAP while an NFC-A reference tag is present. After
 * the operator confirms support for NFC object protection and for the GRQ/xcap packet,
 * ExecuteTestcase runs a standalone phase, prompts for the coil and tag to be placed, and
 * negotiates, storing the captured messages. ValidateTest then works from the first stored
 * capture. It fails if a GRQ/CAP appears, requires an XCAP reply to the earliest GRQ/XCAP, and
 * checks reserved bits and TPS. It then checks TDE and TDS against a value chosen from the TDE
 * actually reported. Verdicts are recorded in testCase.TestResultObject; the boolean returns stay
 * false.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;
using System.Net.NetworkInformation;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_8_3_34_PTX_CPX_NEG_S09_NFC_003 : iTestCase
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
        /// Tester configuration obtained in the constructor; every capture and decode helper call
        /// in this class goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Must be assigned through testCase before ExecuteTestcase or ValidateTest, since both
        /// dereference it without a null check.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Holds at most one capture per ExecuteTestcase run; validation uses only the first entry.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_8_3_34_PTX_CPX_NEG_S09_NFC_003()
        {
            this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool stat = false;
            // Paired with the Stop_Service at the end of the method, which runs whether or not the
            // operator confirms support.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            // Answering No skips the capture and marks the result NotSpecified. ValidateTest uses
            // that mark to avoid reporting a timeout for the empty capture.
            DialogResult ObjdialogResult = FWAppObj.FWHost.ShowMessage("Does PTx supports NFC object protection and GRQ/xcap data packet ?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
            if (ObjdialogResult == DialogResult.Yes)
            {
                // An unselected case captures nothing, which ValidateTest reports as
                // FailedByTimeOut.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    ObjComm.StartTestCase_V_1_3(1, CoilType.X_2_87, SectionID.Sec_8_3_3, true, true, null, false, -1, true, 0, false, false, -1);
                    ObjComm.Pol_UserInteractions(TestAction.StandAlone, CoilType.EPP_5_W, true, true);
                    ObjComm.WaitFor(500, null, false, 0, null, false);
                    // This modal prompt blocks until the operator clicks OK, so the tag and coil
                    // are in place before negotiation starts. Moving it after the negotiate call
                    // would let the capture run without the tag.
                    FWAppObj.FWHost.ShowMessage("Place the Coil along with NFC-A Reference Tag centered with coil on BSUT and click ok", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
                    ObjComm.Pol_UserInteractions(TestAction.Negotiate, CoilType.X_2_87, false, true);
                    // Waits for the GRQ/XCAP request and the XCAP answer listed by AddStatusMsgs,
                    // bounded by the two-minute timing parameter. Its result is not checked.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // A snapshot is stored even if the wait timed out, so absent packets are
                    // reported by the individual sub-tests rather than here.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Unknown, CoilType.X_2_87));
                }
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotSpecified);
                testCase.TestResultObject.UpdateTestDesc("Testcase is only applicable to PTx's supports NFC object protection and GRQ/xcap packet", -1);
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return stat;
        }
        public bool ValidateTest()
        {
            bool stat = false;
            // A stored capture is validated and the overall result re-applied. With no capture,
            // the case fails by timeout unless it was marked NotSpecified.
            if (qIvalidationhelpers.Count >0)
            {
                stat = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testObj.TestResultObject.TestResult != TestResult.NotSpecified)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FailedByTimeOut);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return stat;
        }

        /// <summary>
        /// Each sub-result is built with a display index from 0 to 5 and added only when its branch
        /// is reached. A GRQ/CAP sighting, for example, adds step 1 alone.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool stat = false;
            try
            {
                QITestResult ObjTR001 = new QITestResult("TD_8_3_34 : Replace GRQ/CAP with GRQ/XCAP", 0);
                QITestResult ObjTR002 = new QITestResult("TD_8_3_34 : Verify Response for GRQ/XCAP", 1);
                QITestResult ObjTR003 = new QITestResult("TD_8_3_34 : Verify Reserved bits in XCAP", 2);
                QITestResult ObjTR005 = new QITestResult("TD_8_3_34 : Verify TPS in XCAP", 3);
                QITestResult ObjTR006 = new QITestResult("TD_8_3_34 : Verify TDE in XCAP", 4);
                QITestResult ObjTR007 = new QITestResult("TD_8_3_34 : Verify TDS in XCAP", 5);

                // Any General_Request whose first element is 0x31 counts as GRQ/CAP. Its presence
                // fails step 1 with FailedByTimeOut and ends validation.
                QIMsg qIMsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.General_Request && x.iMsgElements[0].ParamValue == 0x31);
                if (qIMsg == null)
                {
                    ObjTR001.UpdateTestResult(TestResult.PASS);
                    ObjTR001.UpdateTestDesc("GRQ/CAP is replaced with GRQ/XCAP");
                    qITest.AddTest(ObjTR001, true);

                    // List.Find picks the earliest General_Request whose first element is 0x32, so
                    // only that request's response is examined.
                    QIMsg ObjQiMsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.General_Request && x.iMsgElements[0].ParamValue == 0x32);

                    if (ObjQiMsg != null)
                    {

                        ObjTR002.UpdateTestDesc("Tester sent GRQ/XCAP packet at " + StaticHelpers.FormatTime(ObjQiMsg.dStartTime, Units.SECONDS));
                        // The response is located by the helper from the full message list. A null
                        // response means nothing answered the request and is treated as a timeout.
                        QIMsg ObjQIMsgResponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, ObjQiMsg, MsgDecodedEnum.Misc_Notification_Response);
                        if (ObjQIMsgResponse != null)
                        {
                            // A non-XCAP reply fails step 2, but the field checks are skipped and
                            // the timing below is still taken from that reply.
                            if (ObjQIMsgResponse.msgType == MsgType.Power_Transmitter_Extended_Capability)
                            {
                                ObjTR002.UpdateTestResult(TestResult.PASS);
                                ObjTR002.UpdateTestDesc("Response received for GRQ/XCAP packet is XCAP at " + StaticHelpers.FormatTime(ObjQIMsgResponse.dStartTime, Units.SECONDS));

                                // Reserved bits are read from byte 0 of the XCAP message-type
                                // element.
                                ObjComm.objhelper.VerifyImsgElementValueForSpecificByte(ObjTR003, ObjQIMsgResponse, 0, MsgDecodedEnum.XCAP_MessageType, ByteInd.B0);
                                qITest.AddTest(ObjTR003, true);

                                // TPS is always expected to be 1, independent of TDE.
                                ObjComm.objhelper.VerifyXCAP(ObjTR005, ObjQIMsgResponse, (byte)1);
                                qITest.AddTest(ObjTR005, true);
                                // TDE picks the expected value for both TDE and TDS. For example,
                                // a decoded TDE of 1 means both are checked against 1, while TDE 0
                                // or a missing TDE element means both are checked against 0. TDS
                                // therefore follows whatever TDE the transmitter reported.
                                QIMsgElement tdeElement = ObjComm.objhelper.GetQIdecodedElement(ObjQIMsgResponse.iMsgElements, MsgDecodedEnum.XCAP_TDE);
                                if (tdeElement != null && tdeElement.ParamValue == 1)
                                {
                                    ObjComm.objhelper.VerifyXCAP(ObjTR006, ObjQIMsgResponse, 1);
                                    qITest.AddTest(ObjTR006, true);

                                    ObjComm.objhelper.VerifyXCAP(ObjTR007, ObjQIMsgResponse, 1);
                                    qITest.AddTest(ObjTR007, true);
                                }
                                else
                                {
                                    ObjComm.objhelper.VerifyXCAP(ObjTR006, ObjQIMsgResponse, 0);
                                    qITest.AddTest(ObjTR006, true);

                                    ObjComm.objhelper.VerifyXCAP(ObjTR007, ObjQIMsgResponse, 0);
                                    qITest.AddTest(ObjTR007, true);
                                }

                            }
                            else
                            {
                                ObjTR002.UpdateTestResult(TestResult.FAIL);
                                ObjTR002.UpdateTestDesc("XCAP Response is not received for GRQ/XCAP packet at " + StaticHelpers.FormatTime(ObjQiMsg.dStartTime, Units.SECONDS));
                            }
                            // Step 2 is mapped to the response packet in both the pass and the
                            // wrong-type cases.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(ObjTR002, ObjQIMsgResponse.GlobalPktIndex, ObjQIMsgResponse.dStartTime, ObjQIMsgResponse.dStopTime);
                            qITest.AddTest(ObjTR002, true);
                        }
                        else
                        {
                            ObjTR002.UpdateTestResult(TestResult.FailedByTimeOut);
                            ObjTR002.UpdateTestDesc("No Response received for GRQ/XCAP packet at " + StaticHelpers.FormatTime(ObjQiMsg.dStartTime, Units.SECONDS));
                            // With no response, step 2 points at the request packet instead, so
                            // the timing still locates the unanswered GRQ/XCAP.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(ObjTR002, ObjQiMsg.GlobalPktIndex, ObjQiMsg.dStartTime, ObjQiMsg.dStopTime);
                            qITest.AddTest(ObjTR002, true);
                        }
                    }
                    else
                    {
                        // There is no packet to map here, so this failure carries no index or
                        // timing.
                        ObjTR002.UpdateTestResult(TestResult.FailedByTimeOut);
                        ObjTR002.UpdateTestDesc("Tester failed to send GRQ/XCAP packet");
                        qITest.AddTest(ObjTR002, true);
                    }

                }
                else
                {
                    ObjTR001.UpdateTestResult(TestResult.FailedByTimeOut);
                    ObjTR001.UpdateTestDesc("GRQ/CAP is observed at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.SECONDS));
                    // The unwanted GRQ/CAP is reported with its own packet index and timing, so
                    // the operator can locate it in the capture.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(ObjTR001, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStopTime);
                    qITest.AddTest(ObjTR001, true);
                }
            }
            catch (Exception exp)
            {
                // Exceptions, such as a General_Request with an empty element list reaching
                // iMsgElements[0], are logged only. Sub-results added before the throw remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Informationw, testCase.TestId + " --> ValidateTest()" + exp);
            }
            return stat;
        }
        /// <summary>
        /// Builds the wait condition for waitforvalidMsgs: a General_Request with sequence 1, then
        /// an XCAP with sequence 2, both tied to Misc_Notification_Response. The count of 2 passed
        /// to StatusMessage equals the number of elements added.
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
