/*
 * Runs the 0x48 variant of the proprietary-packet test and grades the captured log.
 * ExecuteTestcase sends a payload that starts with byte 0x48, walks the operator through the coil
 * moves and waits for a PTx_PowerTransferStatus packet. It stores the capture in
 * qIvalidationhelpers. ValidateTest grades the first capture: subresult 1 checks that such a
 * packet follows a PRx_Cfg_Response_23, and subresult 2 classifies the receiver's reply. Both are
 * appended to TestResultObject, and a missing capture sets NA.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_033 : iTestCase
    {
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_033()
        {
            // The tester object comes from GetTesterCommCfgObject and can be replaced through
            // ObjComm before a run.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // An empty list here is what makes ValidateTest report "could not capture".
            _qivalidation = new List<QIvalidationhelper>();
            
        }

        public bool ExecuteTestcase()
        {
            var _result = false;
            // The start and stop calls run for unselected tests too; only the selected branch
            // talks to the coils and records messages.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The payload list holds 0x48 first, then the bytes UpdatePayload returns for
                // 0x48.
                List<byte> _payload = new List<byte> { 0x48 };
                _payload.AddRange(ObjComm.objhelper.UpdatePayload(0x48));
                ObjComm.StartTestCase_V_1_3(9, CoilType.CoilPri, SectionID.Section_9, false, true, _payload);
                ObjComm.Pol_UserInteractions(TestAction.MoveCoil, CoilType.CoilSec, true);
                ObjComm.Pol_UserInteractions(TestAction.WaitForCoil, CoilType.CoilPri, true);
                // The wait is for the single PTx_PowerTransferStatus element built by
                // AddStatusMsgs, with the one-minute delay value passed through.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Only this first stored capture is graded by ValidateTest.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ALL, CoilType.CoilPri));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return _result;
        }
        public bool ValidateTest()
        {
            var _result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // The overload adds its subresults to TestResultObject before its current
                // TestResult is applied again.
                _result = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // NA plus a rerun hint is used when nothing was captured.
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run",-1);
            }
            return _result;
        }
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            var _result = false;
            try
            {
                QITestResult qITestResult1 = new QITestResult("TD_8_3_9 : Verify Proprietary/4 packet", 1);
                QITestResult qITestResult2 = new QITestResult("TD_8_3_9 : Verify the Response of Proprietary/4 packet", 2);
                QIMsg _msg = null;
                // Keeps the first PTx_PowerTransferStatus message, in capture order, whose
                // backward search finds a PRx_Cfg_Response_23. Example: candidates at 4 and 10,
                // where only 10 has a Cfg response before it, give _msg at 10.
                var _list = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.PTx_PowerTransferStatus);
                foreach (QIMsg qIMsg in _list)
                {
                    QIMsg _msgCfg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.PRx_Cfg_Response_23, MsgCategory.PrUc, 0, qIMsg.iMsgInd);
                    // A null result from the lookup counts as no match.
                    if (_msgCfg != null?_msgCfg.msgType == MsgType.PRx_Cfg_Response_23 :false)
                    {
                        _msg = qIMsg;
                        break;
                    }
                } 
                
                if (_msg != null)
                {
                    // Subresult 1 passes because a qualifying packet was found; the descriptions
                    // only add detail.
                    qITestResult1.UpdateTestResult(TestResult.PASS);
                    qITestResult1.UpdateTestDesc("Tester sent Proprietary/4 data packet at " + StaticHelpers.FormatTime(_msg.dStartTime, Units.MILLI), -1);
                    // The same lookup as in the loop, used only to pick the description wording.
                    var _mss = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.PRx_Cfg_Response_23, MsgCategory.PrUc, 0, _msg.iMsgInd);
                    if (_mss.msgType == MsgType.PRx_Cfg_Response_23)
                        qITestResult1.UpdateTestDesc("Proprietary/4 data packet is sent next immediate to CFG/ep packet", -1);
                    else
                        qITestResult1.UpdateTestDesc("Proprietary/4 data packet is not sent next immediate to CFG/ep packet", -1);
                    // Links subresult 1 to the packet's global index and start and stop times.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult1, _msg.GlobalPktIndex, _msg.dStartTime, _msg.dStopTime);
                    qITest.AddTest(qITestResult1);

                    if (_msg != null)
                    {
                        // The reply is classified as follows: PRx_DataDLSS2o passes, R2o ACK, NAK
                        // or RTR fails, and any other type is NA; the reply type is also written
                        // into the description.
                        var _msgres = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, _msg, MsgDecodedEnum.DataReceived);
                        if (_msgres != null)
                        {
                            if (_msgres.msgType == MsgType.PRx_DataDLSS2o)
                                qITestResult2.UpdateTestResult(TestResult.PASS);
                            else if (_msgres.msgType == MsgType.PRx_R2o_ACK_26 || _msgres.msgType == MsgType.PRx_R2o_NAK_27 || _msgres.msgType == MsgType.PRx_R2o_RTR_28)
                                qITestResult2.UpdateTestResult(TestResult.FAIL);
                            else
                                qITestResult2.UpdateTestResult(TestResult.NA);
                            qITestResult2.UpdateTestDesc("Response for Proprietary/4 packet is " + _msgres.msgType.ToString(), -1);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult2, _msgres.GlobalPktIndex, _msgres.dStartTime, _msgres.dStopTime);
                        }
                        else
                        {
                            // No reply means the exchange cannot be judged, so the result is NA.
                            qITestResult2.UpdateTestResult(TestResult.NA);
                            qITestResult2.UpdateTestDesc("No response was generated for Proprietary/4 packet, verify the setup and rerun", -1);
                        }
                    }
                    else
                    {
                        qITestResult2.UpdateTestDesc("Tester unable to send Proprietary/4 packet ,Verify the setup and rerun", -1);
                        qITestResult2.UpdateTestResult(TestResult.NA);
                    }
                    qITest.AddTest(qITestResult2);
                }
                else
                {
                    // If no packet follows a Cfg response, only subresult 1 is added, as NA.
                    qITestResult1.UpdateTestDesc("Tester unable to send Proprietary/4 data packet next immediate to CFG/ep packet, Verfy the setup and rerun.", -1);
                    qITestResult1.UpdateTestResult(TestResult.NA);
                    qITest.AddTest(qITestResult1);
                    
                }
            }
            catch (Exception ex)
            {
                // Errors are logged under the test id and swallowed, so the caller still receives
                // a return value.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return _result;
        }
        /// <summary>
        /// Gives waitforvalidMsgs one PTx_PowerTransferStatus element with its seen and
        /// not-yet-seen operator messages.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            var _lstStatusMessageElements = new List<StatusMessageElement>();
            var statusmessageobj1 = new StatusMessageElement(MsgType.PTx_PowerTransferStatus, false, 1);
            statusmessageobj1.strReceivedExpData = "Tester sent Proprietary 0x48 data packet.";
            statusmessageobj1.strNotreceivedExpData = "Tester yet to send Proprietary 0x48 data packet, please adjust the coil!";
            _lstStatusMessageElements.Add(statusmessageobj1);
            return (new StatusMessage(_lstStatusMessageElements, 1));
        }
    }
}
