/*
 * Checks, with an NFC-F reference tag on the coil, that the tester's general request uses GRQ/XCAP
 * instead of GRQ/CAP, and that the base station under test replies with an XCAP protection packet.
 * ExecuteTestcase asks the operator whether the transmitter supports this. It then restarts power
 * transfer, waits for the packets described by AddStatusMsgs, and stores the capture as a
 * QIvalidationhelper. ValidateTest later judges the first stored capture and adds sub-results to
 * the test case's result object. The testCase property must be set before either method runs, and
 * ExecuteTestcase must run first.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_8_3_34_PTX_CPX_NEG_S09_NFC_005 : iTestCase
    {
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }


        /// <summary>
        /// Holds the captured message sets; one is appended per executed run, and only the first is
        /// validated.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        private QiDataResultsModel.TestCaseDetails testObj = null;
        private QI_TesterCommCfg m_ObjComm = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_8_3_34_PTX_CPX_NEG_S09_NFC_005()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Creating the list here lets ValidateTest read Count even if execution captured
            // nothing.
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool blnTestExecuted = false;
            // The service runs for this test id and is stopped at the end whichever answer the
            // operator gives.
            ObjComm.Start_Service(testCase.TestId.ToString());
            // A No answer skips all tester actions and yields Justification_Accepted. A Yes answer
            // for an unselected case captures nothing and later becomes NOT_EXECUTED.
            DialogResult result = FWAppObj.FWHost.ShowMessage("Does PTx supports NFC object protection and GRQ/xcap data packet ?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
            if (result == DialogResult.Yes)
            {
                if (testCase.TestResultObject.m_IsSelected == true)
                {
                    // The tester is started and power transfer is stopped so the operator can
                    // place the coil and tag.
                    ObjComm.StartTestCase_V_1_3(1, CoilType.PRU0, SectionID._0_Common_test_procedures_);
                    ObjComm.Pol_UserInteractions(TestAction.StopPowerTransfer, CoilType.RXN, true, true, false);
                    ObjComm.WaitFor(500);
                    FWAppObj.FWHost.ShowMessage("Place the Coil along with NFC-F Reference Tag centered with coil on BSUT and click ok", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                    // Power transfer restarts only after the operator has clicked OK on the
                    // placement prompt.
                    ObjComm.Pol_UserInteractions(TestAction.StartPowerTransfer, CoilType.PRU0, false, true, false);
                    // Waits for the packets described by AddStatusMsgs, using the two-minute
                    // timing parameter as its delay.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // The capture is stored even if it is incomplete; ValidateTest reports each
                    // missing packet in its own sub-result.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NotUsed, CoilType.PRU0));
                }
            }
            else
            {
                // Setting this result keeps ValidateTest from overwriting it with NOT_EXECUTED
                // when nothing was captured.
                testCase.TestResultObject.UpdateTestResult(TestResult.Justification_Accepted);
                testCase.TestResultObject.UpdateTestDesc("Testcase is only applicable to PTx's supports NFC object protection and GRQ/xcap packet");
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return blnTestExecuted;
        }

        public bool ValidateTest()
        {
            bool blnTestValidated = false;
            // With no captured set, NOT_EXECUTED is recorded unless the operator declared the
            // feature unsupported.
            if (qIvalidationhelpers.Count > 0)
            {
                blnTestValidated = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testObj.TestResultObject.TestResult != TestResult.Justification_Accepted)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return blnTestValidated;
        }

        /// <summary>
        /// A found GRQ/CAP adds only sub-result 0. Without it, sub-results 0 and 1 are added, plus
        /// 2 to 5 when the reply is a PROTECTION_EVENT.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool blnTestResult = false;
            try
            {
                QITestResult qiTestResult = new QITestResult("TD_8_3_34 : Replace GRQ/CAP with GRQ/XCAP", 0);
                QITestResult qiTestResult1 = new QITestResult("TD_8_3_34 : Verify Response for GRQ/XCAP", 1);
                QITestResult qiTestResult2 = new QITestResult("TD_8_3_34 : Verify Reserved bits in XCAP", 2);
                QITestResult qiTestResult3 = new QITestResult("TD_8_3_34 : Verify TPS in XCAP", 3);
                QITestResult qiTestResult4 = new QITestResult("TD_8_3_34 : Verify TDE in XCAP", 4);
                QITestResult qiTestResult5 = new QITestResult("TD_8_3_34 : Verify TDS in XCAP", 5);

                QIMsg capObj, xcapObj;
                // The first GeneralRequestData message whose first element equals 49 is taken as
                // GRQ/CAP. A message of that type with no elements throws here and is caught
                // below.
                capObj = qIvalidationhelper.qIMsgs.Find(delegate (QIMsg x)
                {
                    return (x.msgType == MsgType.GeneralRequestData && x.iMsgElements[0].ParamValue == 49);
                });
                // The absence of GRQ/CAP is recorded as Justification_Rejected, with a description
                // saying it was replaced, and the XCAP checks follow.
                if (capObj == null)
                {
                    qiTestResult.UpdateTestResult(TestResult.Justification_Rejected);
                    qiTestResult.UpdateTestDesc("GRQ/CAP is replaced with GRQ/XCAP");
                    qITest.AddTest(qiTestResult);

                    // A first element of 50 marks GRQ/XCAP, and only the earliest such request is
                    // checked.
                    xcapObj = qIvalidationhelper.qIMsgs.Find(delegate (QIMsg x)
                    {
                        return (x.msgType == MsgType.GeneralRequestData && x.iMsgElements[0].ParamValue == 50);
                    });
                    if (xcapObj != null)
                    {
                        qiTestResult1.UpdateTestDesc("Tester sent GRQ/XCAP packet at " + StaticHelpers.FormatTime(xcapObj.dStartTime));
                        QIMsg qIMsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, xcapObj, MsgDecodedEnum.Protection_request);
                        if (qIMsg != null)
                        {
                            // Any other reply type fails sub-result 1, and the field checks for
                            // sub-results 2 to 5 are not run.
                            if (qIMsg.msgType == MsgType.PROTECTION_EVENT)
                            {
                                qiTestResult1.UpdateTestResult(TestResult.Justification_Rejected);
                                qiTestResult1.UpdateTestDesc("Response received for GRQ/XCAP packet is XCAP at " + StaticHelpers.FormatTime(qIMsg.dStartTime));
                                // Reserved bits are checked on byte B0 of element 0 for the
                                // P_REQ_FCN decoded value.
                                ObjComm.objhelper.VerifyImsgElementValueForSpecificByte(qiTestResult2, qIMsg, 0, MsgDecodedEnum.P_REQ_FCN, ByteInd.B0);
                                qITest.AddTest(qiTestResult2);
                                // TPS, TDE and TDS are each checked with their own VerifyXCAP
                                // call. The expected value moves one argument further along per
                                // field, with -1 filling the earlier positions.
                                ObjComm.objhelper.VerifyXCAP(qiTestResult3, qIMsg, -1, 1);
                                qITest.AddTest(qiTestResult3);
                                QIMsgElement iMsgElement = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.TD_C_TYPE);
                                // A missing TD_C_TYPE element is handled like a value other than
                                // 1. Type 1 makes TDE and TDS expect 1; type 0 or a missing
                                // element makes both expect 0.
                                if (iMsgElement != null ? iMsgElement.ParamValue == 1 : false)
                                {
                                    ObjComm.objhelper.VerifyXCAP(qiTestResult4, qIMsg, -1, -1, 1);
                                    qITest.AddTest(qiTestResult4);
                                    ObjComm.objhelper.VerifyXCAP(qiTestResult5, qIMsg, -1, -1, -1, 1);
                                    qITest.AddTest(qiTestResult5);
                                }
                                else
                                {
                                    ObjComm.objhelper.VerifyXCAP(qiTestResult4, qIMsg, -1, -1, 0);
                                    qITest.AddTest(qiTestResult4);
                                    ObjComm.objhelper.VerifyXCAP(qiTestResult5, qIMsg, -1, -1, -1, 0);
                                    qITest.AddTest(qiTestResult5);
                                }
                            }
                            else
                            {
                                qiTestResult1.UpdateTestResult(TestResult.FAIL);
                                qiTestResult1.UpdateTestDesc("XCAP Response is not received for GRQ/XCAP packet at " + StaticHelpers.FormatTime(xcapObj.dStartTime));
                            }
                            // The reply's index and times are mapped whether the check passed or
                            // failed, and sub-result 1 is added after the field checks.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qiTestResult1, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStopTime);
                            qITest.AddTest(qiTestResult1);
                        }
                        else
                        {
                            qiTestResult1.UpdateTestResult(TestResult.NOT_EXECUTED);
                            qiTestResult1.UpdateTestDesc("No Response received for GRQ/XCAP packet at " + StaticHelpers.FormatTime(xcapObj.dStartTime));
                            // With no reply, the request packet's own index and times are mapped
                            // instead.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qiTestResult1, xcapObj.GlobalPktIndex, xcapObj.dStartTime, xcapObj.dStopTime);
                            qITest.AddTest(qiTestResult1);
                        }
                    }
                    else
                    {
                        qiTestResult1.UpdateTestResult(TestResult.NOT_EXECUTED);
                        qiTestResult1.UpdateTestDesc("Tester failed to send GRQ/XCAP packet");
                        qITest.AddTest(qiTestResult1);
                    }

                }
                else
                {
                    // An observed GRQ/CAP means no replacement happened, so no XCAP checks are
                    // attempted.
                    qiTestResult.UpdateTestResult(TestResult.NOT_EXECUTED);
                    qiTestResult.UpdateTestDesc("GRQ/CAP is observed at " + StaticHelpers.FormatTime(capObj.dStartTime));
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qiTestResult, capObj.GlobalPktIndex, capObj.dStartTime, capObj.dStopTime);
                    qITest.AddTest(qiTestResult);
                }
            }
            catch (Exception ex)
            {
                // Any sub-results added before the exception remain in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return blnTestResult;
        }

        /// <summary>
        /// Lists the tester's GeneralRequestData and the base station's PROTECTION_EVENT as the
        /// packets the wait in ExecuteTestcase tracks. Each has the texts shown when it has, or has
        /// not yet, been received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgEle = new List<StatusMessageElement>();
            StatusMessageElement statusMessage_2 = new StatusMessageElement(MsgType.GeneralRequestData, false, 1, MsgDecodedEnum.Protection_request);
            statusMessage_2.strReceivedExpData = "Tester sent GRQ/xcap packet.";
            statusMessage_2.strNotreceivedExpData = "Tester yet to send GRQ/xcap packet!";
            statusMsgEle.Add(statusMessage_2);

            StatusMessageElement statusMessage_3 = new StatusMessageElement(MsgType.PROTECTION_EVENT, false, 2, MsgDecodedEnum.Protection_request);
            statusMessage_3.strReceivedExpData = "BSUT sent XCAP packet.";
            statusMessage_3.strNotreceivedExpData = "BSUT yet to send XCAP packet!";
            statusMsgEle.Add(statusMessage_3);

            return new StatusMessage(statusMsgEle, 2);
        }
    }
}
