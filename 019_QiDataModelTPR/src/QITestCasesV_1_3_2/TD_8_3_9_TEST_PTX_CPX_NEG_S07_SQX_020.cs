/*
 * Runs one test case that has the tester send an SRQ/prop data packet with request value 251, then
 * checks the capture. ExecuteTestcase extends the enum's decoded bytes with 251 and one random
 * byte, starts the tester, takes the user through power-on and coil selection, and waits up to the
 * one-minute value for the packet. ValidateTest must follow. It uses the first stored capture to
 * find a 251 request preceded by CFG_EP_1, then adds one sub-result for the request and one for
 * its reply.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Both entry methods dereference testCase, so it must be assigned before either is called.
    /// </summary>
    internal class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_020 : iTestCase
    {
        #region VARIABLES/PROPERTIES
        private QI_TesterCommCfg m_ObjComm = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        private TestCaseDetails testObj = null;
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// Filled by ExecuteTestcase with one capture per run. ValidateTest reads only the first.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        #endregion
        #region CONSTRUCTOR
        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_020()
        {
            // Created through the static factory. This object carries every tester call and packet
            // lookup in the class.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion
        #region TESTCASEMETHODS
        public bool ExecuteTestcase()
        {
            bool breturn = false;
            // Paired with Stop_Service below, so the service is stopped even when the case is not
            // selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            //TestPurpose:
            //  Verify that the Q1 passes a specific request to the MD function in the correct Packet Module and 
            // that the tester correctly interprets the response.
            //Required modules:
            //PTx±CPx Operation
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> resultdata = new List<byte>();
                // Shares its enum value with the 018 and 019 cases. The byte appended next is what
                // differs.
                resultdata = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.qi_TD_8_3_9_CPX_SQX_018);
                // 251 is the request value ValidateTest requires in RSLT, so the two literals must
                // stay equal.
                resultdata.Add(251);
                // One random byte from the helper ends the payload. It plays no part in grading.
                resultdata.Add(ObjComm.objhelper.getrandomData(1)[0]);
                ObjComm.StartTestCase_V_1_3(9, CoilType.TX40, SectionID.ID9, false, true, resultdata);
                ObjComm.Pol_UserInteractions(TestAction.TX_POWER_ON, CoilType.TEST_COIL, true, true);
                ObjComm.Pol_UserInteractions(TestAction.COIL_SELECTION_TESTCOIL, CoilType.TX40, true, true);
                // Waits on the SRQ_PROP_DATA status built by AddStatusMsgs, limited by the
                // one-minute timing value.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Kept even without the wanted packet, which leads to NOT_EXECUTED sub-results
                // instead of the empty-list message.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.UNDEFINED,CoilType.TX40));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return breturn;
        }
        public bool ValidateTest()
        {
            bool breturn = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // The overload grades only the first capture and supplies the returned flag.
                breturn= ValidateTest(this.testCase.TestResultObject,qIvalidationhelpers[0]);
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else
            {
                // Taken when no capture exists, for example when the case was not selected.
                this.testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return breturn;
        }
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool breturn = false;
            try
            {
                // Both sub-results are built up front. Number 1 is always added, and number 2 only
                // when a request is found.
                QITestResult qITest_SQX_020 = new QITestResult("TD_8_3_9 : Verify Specific Request/Prop packet", 1);
                QITestResult qITest_Response = new QITestResult("TD_8_3_9 : Verify the Response of Specific Request/Prop packet", 2);
                QIMsg specific_Req = null;
                // Narrows by type only, so packets with any request value reach the loop.
                List<QIMsg> req_msgs = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.SRQ_PROP_DATA);
                foreach (var pkt in req_msgs)
                {
                    QIMsgElement ele = ObjComm.objhelper.GetQIdecodedElement(pkt.iMsgElements, MsgDecodedEnum.RSLT);
                    // Only 251 qualifies, so requests with 249 or 250 are ignored.
                    if (ele.DecodedVal == 251)
                    {
                        // A request needs an earlier CFG_EP_1 packet in the TCCP category. The
                        // first request that has one wins.
                        var prev_pkts_cep = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.CFG_EP_1, MsgCategory.TCCP, 0, pkt.iMsgInd);
                        if (prev_pkts_cep != null && prev_pkts_cep.msgType == MsgType.CFG_EP_1)
                        {
                            specific_Req = pkt;
                            break;
                        }
                    }
                }
                // Null means no 251 request with a preceding CFG_EP_1 packet was captured.
                if (specific_Req != null)
                {
                    QIMsgElement rslt = ObjComm.objhelper.GetQIdecodedElement(specific_Req.iMsgElements, MsgDecodedEnum.RSLT);
                    if (rslt.DecodedVal == 251)
                    {
                        qITest_SQX_020.UpdateTestResult(TestResult.PASS);
                        // Reports ParamValue in uppercase hex with a 0x prefix, together with the
                        // request's formatted start time.
                        qITest_SQX_020.UpdateTestDesc("Tester sent SRQ/prop data packet with request field as " + "0x"+rslt.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(specific_Req.dStartTime));
                    }
                    else
                    {
                        qITest_SQX_020.UpdateTestResult(TestResult.NOT_EXECUTED);
                        qITest_SQX_020.UpdateTestDesc("Tester unable to send SRQ/prop data packet");
                    }
                    // Gives sub-result 1 the request's global index and its start and stop times.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_SQX_020, specific_Req.GlobalPktIndex, specific_Req.dStartTime, specific_Req.dStopTime);
                    // Repeats the lookback to add a note on whether CFG_EP_1 came directly before
                    // the request.
                    var prev_pkts = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.CFG_EP_1, MsgCategory.TCCP, 0, specific_Req.iMsgInd);
                    if (prev_pkts.msgType == MsgType.CFG_EP_1)
                        qITest_SQX_020.UpdateTestDesc("SRQ/prop data packet is sent next immediate to CFG/ep packet");
                    else
                        qITest_SQX_020.UpdateTestDesc("SRQ/prop data packet is not sent next immediate to CFG/ep packet");
                    qITest.AddTest(qITest_SQX_020);
                    if (specific_Req != null)
                    {
                        // Looks up the reply to the request through its RT field.
                        QIMsg resp = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, specific_Req, MsgDecodedEnum.RT);
                        if (resp != null)
                        {
                            // PASS for NO_RSP, Info for PROP_DATA, SRQ_DATA or NAK, and
                            // NOT_EXECUTED for any other reply type.
                            if (resp.msgType == MsgType.NO_RSP)
                                qITest_Response.UpdateTestResult(TestResult.PASS);
                            else
                            if (resp.msgType == MsgType.PROP_DATA || resp.msgType == MsgType.SRQ_DATA || resp.msgType == MsgType.NAK)
                                qITest_Response.UpdateTestResult(TestResult.Info);
                            else
                                qITest_Response.UpdateTestResult(TestResult.NOT_EXECUTED);
                            qITest_Response.UpdateTestDesc("Response for SRQ/prop packet is " + resp.msgType.ToString());
                            // Indexes the reply sub-result by the reply packet, not by the
                            // request.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_Response, resp.GlobalPktIndex, resp.dStartTime, resp.dStopTime);
                        }
                        else
                        {
                            qITest_Response.UpdateTestResult(TestResult.NOT_EXECUTED);
                            qITest_Response.UpdateTestDesc("No response was generated for SRQ/prop packet, verify the setup and rerun");
                        }
                    }
                    else
                    {
                        qITest_Response.UpdateTestDesc("Tester unable to send SRQ/prop packet ,Verify the setup and rerun");
                        qITest_Response.UpdateTestResult(TestResult.NOT_EXECUTED);
                    }

                    qITest.AddTest(qITest_Response);
                }
                else
                {
                    // Only sub-result 1 is added here, as NOT_EXECUTED.
                    qITest_SQX_020.UpdateTestDesc("Tester unable to send SRQ/prop data packet next immediate to CFG/ep packet, Verfy the setup and rerun.");
                    qITest_SQX_020.UpdateTestResult(TestResult.NOT_EXECUTED);
                    qITest.AddTest(qITest_SQX_020);
                }
            }
            catch (Exception e)
            {
                // Logs the exception with the test id and swallows it. Sub-results added before
                // the throw remain on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "  --> ValidateTest()" + e);
            }
            return breturn;
        }
        /// <summary>
        /// Supplies waitforvalidMsgs with one expected SRQ_PROP_DATA element read from the Request
        /// field, plus the user texts for each state.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement ele = new StatusMessageElement(MsgType.SRQ_PROP_DATA, false, 1, MsgDecodedEnum.Request);
            ele.strReceivedExpData = "Tester sent SRQ/Prop data packet.";
            ele.strNotreceivedExpData = "Tester yet to send SRQ/Prop data packet, please adjust the coil!";
            statusMessageElements.Add(ele);
            return new StatusMessage(statusMessageElements, 1);
        }
        #endregion
    }
}
