/*
 * Runs the 0x38 variant of the proprietary-packet test and grades the result. ExecuteTestcase
 * builds a payload led by byte 0x38 and starts the tester with it. It prompts the coil moves,
 * waits for a PTx_ResponseRequest packet and keeps the captured messages in qIvalidationhelpers.
 * ValidateTest then takes the first capture and adds two subresults to TestResultObject: whether
 * such a packet follows a PRx_Cfg_Response_23, and how the receiver answered it. With no capture
 * stored, the overall result is NA.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_032 : iTestCase
    {
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_032()
        {
            // Fetched once at construction; ExecuteTestcase and both ValidateTest overloads share
            // this tester object.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // Empty until a selected run adds a capture.
            _qivalidation = new List<QIvalidationhelper>();
            
        }

        public bool ExecuteTestcase()
        {
            var _result = false;
            // The service is started and stopped around the run whether or not the test is
            // selected.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The leading byte 0x38 comes first, then the bytes UpdatePayload produces for it.
                List<byte> _payload = new List<byte> { 0x38 };
                _payload.AddRange(ObjComm.objhelper.UpdatePayload(0x38));
                ObjComm.StartTestCase_V_1_3(9, CoilType.CoilPri, SectionID.Section_9, false, true, _payload);
                ObjComm.Pol_UserInteractions(TestAction.MoveCoil, CoilType.CoilSec, true);
                ObjComm.Pol_UserInteractions(TestAction.WaitForCoil, CoilType.CoilPri, true);
                // The wait is satisfied by the single PTx_ResponseRequest element that
                // AddStatusMsgs describes.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Captured messages are frozen into a helper; only the first helper in the list is
                // graded later.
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
                // Subresults land on the same TestResultObject, and its current TestResult is
                // applied again after they are added.
                _result = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when ExecuteTestcase stored nothing, for example because the test was
                // not selected.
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
                QITestResult qITestResult1 = new QITestResult("TD_8_3_9 : Verify Proprietary/3 packet", 1);
                QITestResult qITestResult2 = new QITestResult("TD_8_3_9 : Verify the Response of Proprietary/3 packet", 2);
                QIMsg _msg = null;
                // Scans the PTx_ResponseRequest messages in order and keeps the first one whose
                // backward search from its iMsgInd finds a PRx_Cfg_Response_23. Example:
                // candidates at 3 and 9, where only 9 has a Cfg response before it, give _msg at
                // 9.
                var _list = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.PTx_ResponseRequest);
                foreach (QIMsg qIMsg in _list)
                {
                    QIMsg _msgCfg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.PRx_Cfg_Response_23, MsgCategory.PrUc, 0, qIMsg.iMsgInd);
                    // A null lookup is treated as "not preceded by Cfg", so the scan continues.
                    if (_msgCfg != null?_msgCfg.msgType == MsgType.PRx_Cfg_Response_23 :false)
                    {
                        _msg = qIMsg;
                        break;
                    }
                } 
                
                if (_msg != null)
                {
                    // Finding a qualifying packet is enough for subresult 1 to pass.
                    qITestResult1.UpdateTestResult(TestResult.PASS);
                    qITestResult1.UpdateTestDesc("Tester sent Proprietary/3 data packet at " + StaticHelpers.FormatTime(_msg.dStartTime, Units.MILLI), -1);
                    var _mss = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.PRx_Cfg_Response_23, MsgCategory.PrUc, 0, _msg.iMsgInd);
                    // The null check here means a missing earlier message selects the "not sent
                    // next immediate" text instead of throwing.
                    if (_mss != null?_mss.msgType == MsgType.PRx_Cfg_Response_23:false)
                        qITestResult1.UpdateTestDesc("Proprietary/3 data packet is sent next immediate to CFG/ep packet", -1);
                    else
                        qITestResult1.UpdateTestDesc("Proprietary/3 data packet is not sent next immediate to CFG/ep packet", -1);
                    // Maps the packet's global index and timing onto subresult 1.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult1, _msg.GlobalPktIndex, _msg.dStartTime, _msg.dStopTime);
                    qITest.AddTest(qITestResult1);

                    if (_msg != null)
                    {
                        // Looks up the reply to the chosen packet; PRx_DataDLSS2o passes, R2o ACK,
                        // NAK and RTR fail, and any other type is NA.
                        var _msgres = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, _msg, MsgDecodedEnum.DataReceived);
                        if (_msgres != null)
                        {
                            if (_msgres.msgType == MsgType.PRx_DataDLSS2o)
                                qITestResult2.UpdateTestResult(TestResult.PASS);
                            else if (_msgres.msgType == MsgType.PRx_R2o_ACK_26 || _msgres.msgType == MsgType.PRx_R2o_NAK_27 || _msgres.msgType == MsgType.PRx_R2o_RTR_28)
                                qITestResult2.UpdateTestResult(TestResult.FAIL);
                            else
                                qITestResult2.UpdateTestResult(TestResult.NA);
                            qITestResult2.UpdateTestDesc("Response for Proprietary/3 packet is " + _msgres.msgType.ToString(), -1);
                            // Timing for subresult 2 comes from the reply, not from the sent
                            // packet.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult2, _msgres.GlobalPktIndex, _msgres.dStartTime, _msgres.dStopTime);
                        }
                        else
                        {
                            // No reply found yields NA with a setup hint.
                            qITestResult2.UpdateTestResult(TestResult.NA);
                            qITestResult2.UpdateTestDesc("No response was generated for Proprietary/3 packet, verify the setup and rerun", -1);
                        }
                    }
                    else
                    {
                        qITestResult2.UpdateTestDesc("Tester unable to send Proprietary/3 packet ,Verify the setup and rerun", -1);
                        qITestResult2.UpdateTestResult(TestResult.NA);
                    }
                    qITest.AddTest(qITestResult2);
                }
                else
                {
                    // With no qualifying packet, only subresult 1 is added, and it is marked NA.
                    qITestResult1.UpdateTestDesc("Tester unable to send Proprietary/3 data packet next immediate to CFG/ep packet, Verfy the setup and rerun.", -1);
                    qITestResult1.UpdateTestResult(TestResult.NA);
                    qITest.AddTest(qITestResult1);
                    
                }
            }
            catch (Exception ex)
            {
                // Exceptions are written to the debug log and not rethrown; partial subresults
                // stay on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return _result;
        }
        /// <summary>
        /// Supplies waitforvalidMsgs with one PTx_ResponseRequest element and the operator texts
        /// for the seen and not-yet-seen cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            var _lstStatusMessageElements = new List<StatusMessageElement>();
            var statusmessageobj1 = new StatusMessageElement(MsgType.PTx_ResponseRequest, false, 1);
            statusmessageobj1.strReceivedExpData = "Tester sent Proprietary 0x38 data packet.";
            statusmessageobj1.strNotreceivedExpData = "Tester yet to send Proprietary 0x38 data packet, please adjust the coil!";
            _lstStatusMessageElements.Add(statusmessageobj1);
            return (new StatusMessage(_lstStatusMessageElements, 1));
        }
    }
}
