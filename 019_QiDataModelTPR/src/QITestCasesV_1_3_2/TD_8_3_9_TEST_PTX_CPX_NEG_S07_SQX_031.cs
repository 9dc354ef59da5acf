/*
 * Drives one tester run that sends a proprietary data packet led by byte 0x29, then grades the
 * captured message log. ExecuteTestcase starts the tester service, passes the built payload to
 * StartTestCase_V_1_3 and asks the operator to move and then wait for the coils. It then waits for
 * the expected PTx_Data packet and stores the captured messages in qIvalidationhelpers.
 * ValidateTest reads the first stored capture and adds up to two subresults to the test's result
 * object: whether a PTx_Data packet follows a PRx_Cfg_Response_23, and how the receiver replied to
 * it. ExecuteTestcase must run first; otherwise ValidateTest takes its no-capture NA path.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_031 : iTestCase
    {
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_031()
        {
            // The shared tester object is fetched here so ObjComm is usable before ExecuteTestcase
            // runs; the public setter can still replace it.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // The list starts empty, and ValidateTest reads an empty list as "nothing captured".
            _qivalidation = new List<QIvalidationhelper>();
            
        }

        public bool ExecuteTestcase()
        {
            var _result = false;
            // Start_Service and Stop_Service bracket the run even when the test is not selected;
            // only the selected branch captures messages.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The payload is the leading byte 0x29 followed by whatever UpdatePayload returns
                // for that same byte.
                List<byte> _payload = new List<byte> { 0x29 };
                _payload.AddRange(ObjComm.objhelper.UpdatePayload(0x29));
                ObjComm.StartTestCase_V_1_3(9, CoilType.CoilPri, SectionID.Section_9, false, true, _payload);
                ObjComm.Pol_UserInteractions(TestAction.MoveCoil, CoilType.CoilSec, true);
                ObjComm.Pol_UserInteractions(TestAction.WaitForCoil, CoilType.CoilPri, true);
                // Blocks on the single PTx_Data element from AddStatusMsgs, passing the one-minute
                // delay value from QITimingParameters.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Stores the messages from Getupdatedmsgs as the capture; ValidateTest grades only
                // index 0, so a second run on this instance adds a capture that is never read.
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
                // The overload appends its subresults to TestResultObject, whose current
                // TestResult is then applied again once they are in place.
                _result = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // No capture gives NA with a hint to rerun, not FAIL.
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
                QITestResult qITestResult1 = new QITestResult("TD_8_3_9 : Verify Proprietary/2o packet", 1);
                QITestResult qITestResult2 = new QITestResult("TD_8_3_9 : Verify the Response of Proprietary/2o packet", 2);
                QIMsg _msg = null;
                // Every PTx_Data message is a candidate, in capture order; the first one whose
                // backward search finds a PRx_Cfg_Response_23 is kept. Example: PTx_Data at
                // indexes 5 and 12, where only the search from 12 finds a Cfg response, so _msg is
                // the packet at 12.
                var _list = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.PTx_Data);
                foreach (QIMsg qIMsg in _list)
                {
                    QIMsg _msgCfg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.PRx_Cfg_Response_23, MsgCategory.PrUc, 0, qIMsg.iMsgInd);
                    // A null lookup counts as no match and the loop moves on.
                    if (_msgCfg != null?_msgCfg.msgType == MsgType.PRx_Cfg_Response_23 :false)
                    {
                        _msg = qIMsg;
                        break;
                    }
                } 
                
                // Subresult 1 passes as soon as a qualifying packet exists; the description lines
                // that follow only annotate it.
                if (_msg != null)
                {
                    qITestResult1.UpdateTestResult(TestResult.PASS);
                    qITestResult1.UpdateTestDesc("Tester sent Proprietary/2o data packet at " + StaticHelpers.FormatTime(_msg.dStartTime, Units.MILLI), -1);
                    // Repeats the loop's lookup for _msg only to choose which description text to
                    // add.
                    var _mss = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.PRx_Cfg_Response_23, MsgCategory.PrUc, 0, _msg.iMsgInd);
                    if (_mss.msgType == MsgType.PRx_Cfg_Response_23)
                        qITestResult1.UpdateTestDesc("Proprietary/2o data packet is sent next immediate to CFG/ep packet", -1);
                    else
                        qITestResult1.UpdateTestDesc("Proprietary/2o data packet is not sent next immediate to CFG/ep packet", -1);
                    // Records the packet's global index and start and stop times so the subresult
                    // can be found in the capture.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult1, _msg.GlobalPktIndex, _msg.dStartTime, _msg.dStopTime);
                    qITest.AddTest(qITestResult1);

                    if (_msg != null)
                    {
                        // The receiver's reply is classified as follows: PRx_DataDLSS2o passes, an
                        // R2o ACK, NAK or RTR fails, and any other type is NA.
                        var _msgres = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, _msg, MsgDecodedEnum.DataReceived);
                        if (_msgres != null)
                        {
                            if (_msgres.msgType == MsgType.PRx_DataDLSS2o)
                                qITestResult2.UpdateTestResult(TestResult.PASS);
                            else if (_msgres.msgType == MsgType.PRx_R2o_ACK_26 || _msgres.msgType == MsgType.PRx_R2o_NAK_27 || _msgres.msgType == MsgType.PRx_R2o_RTR_28)
                                qITestResult2.UpdateTestResult(TestResult.FAIL);
                            else
                                qITestResult2.UpdateTestResult(TestResult.NA);
                            qITestResult2.UpdateTestDesc("Response for Proprietary/2o packet is " + _msgres.msgType.ToString(), -1);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult2, _msgres.GlobalPktIndex, _msgres.dStartTime, _msgres.dStopTime);
                        }
                        else
                        {
                            // A missing reply is reported as NA rather than FAIL, because the
                            // exchange could not be judged.
                            qITestResult2.UpdateTestResult(TestResult.NA);
                            qITestResult2.UpdateTestDesc("No response was generated for Proprietary/2o packet, verify the setup and rerun", -1);
                        }
                    }
                    else
                    {
                        qITestResult2.UpdateTestDesc("Tester unable to send Proprietary/2o packet ,Verify the setup and rerun", -1);
                        qITestResult2.UpdateTestResult(TestResult.NA);
                    }
                    qITest.AddTest(qITestResult2);
                }
                else
                {
                    // No qualifying packet: only subresult 1 is added, as NA, and the reply check
                    // is skipped.
                    qITestResult1.UpdateTestDesc("Tester unable to send Proprietary/2o data packet next immediate to CFG/ep packet, Verfy the setup and rerun.", -1);
                    qITestResult1.UpdateTestResult(TestResult.NA);
                    qITest.AddTest(qITestResult1);
                    
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id and swallowed; any subresults already
                // added to qITest remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return _result;
        }
        /// <summary>
        /// Builds the one-element wait list for waitforvalidMsgs, with the texts shown once the
        /// PTx_Data packet is seen and while it is still missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            var _lstStatusMessageElements = new List<StatusMessageElement>();
            var statusmessageobj1 = new StatusMessageElement(MsgType.PTx_Data, false, 1);
            statusmessageobj1.strReceivedExpData = "Tester sent Proprietary 0x29 data packet.";
            statusmessageobj1.strNotreceivedExpData = "Tester yet to send Proprietary 0x29 data packet, please adjust the coil!";
            _lstStatusMessageElements.Add(statusmessageobj1);
            return (new StatusMessage(_lstStatusMessageElements, 1));
        }
    }
}
