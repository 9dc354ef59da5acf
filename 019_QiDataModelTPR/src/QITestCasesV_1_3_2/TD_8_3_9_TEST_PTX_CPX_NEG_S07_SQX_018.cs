/*
 * Runs one test case that has the tester send an SRQ/prop data packet carrying request value 249,
 * then grades the traffic it captured. ExecuteTestcase builds the start payload from the enum
 * bytes, 249 and one random byte. It then walks the user through power-on and coil selection,
 * waits for the packet, and stores the captured messages as one QIvalidationhelper. ValidateTest
 * must run after that. It takes the first stored helper, finds an SRQ_PROP_DATA packet whose RSLT
 * field is 249 and that has a CFG_EP_1 packet before it, and records one sub-result for the
 * request and one for the reply.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// testCase must be assigned before ExecuteTestcase or ValidateTest is called, because both
    /// methods dereference it without a check.
    /// </summary>
    internal class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_018 : iTestCase
    {
        #region VARIABLES/PROPERTIES
        private QI_TesterCommCfg m_ObjComm = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        private TestCaseDetails testObj = null;
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// Gets one entry per capture run. ValidateTest reads only index 0, and an empty list means
        /// nothing was captured.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        #endregion
        #region CONSTRUCTOR
        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_018()
        {
            // Comes from a static factory, not from a constructor call. The same object handles
            // service start and stop, the user prompts, the message capture and the helper
            // lookups.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion
        #region TESTCASEMETHODS
        public bool ExecuteTestcase()
        {
            bool breturn = false;
            // Started before the selection check and stopped at the end, so start and stop pair up
            // whether or not the case is selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            //TestPurpose:
            //  Verify that the Q1 passes a specific request to the MD function in the correct Packet Module and 
            // that the tester correctly interprets the response.
            //Required modules:
            //PTx±CPx Operation
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> resultdata = new List<byte>();
                // The payload begins with the bytes decoded from this enum value. The request
                // value and a random byte are appended after them.
                resultdata = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.qi_TD_8_3_9_CPX_SQX_018);
                // 249 is the value ValidateTest later requires in the RSLT field, so the two
                // literals must change together.
                resultdata.Add(249);
                // One random byte finishes the payload. Validation never checks it.
                resultdata.Add(ObjComm.objhelper.getrandomData(1)[0]);
                // The tester is configured before the user is asked to power on and select the
                // test coil, so it is ready when traffic starts.
                ObjComm.StartTestCase_V_1_3(9, CoilType.TX40, SectionID.ID9, false, true, resultdata);
                ObjComm.Pol_UserInteractions(TestAction.TX_POWER_ON, CoilType.TEST_COIL, true, true);
                ObjComm.Pol_UserInteractions(TestAction.COIL_SELECTION_TESTCOIL, CoilType.TX40, true, true);
                // Passes the status built by AddStatusMsgs and the one-minute timing value.
                // Whatever was captured by then is read on the next line.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Added even when the wait ended without the packet. ValidateTest then reports
                // NOT_EXECUTED sub-results instead of taking the empty-list path.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.UNDEFINED, CoilType.TX40));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return breturn;
        }
        public bool ValidateTest()
        {
            bool breturn = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is graded, and the returned flag comes straight from the
                // overload.
                breturn = ValidateTest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else
            {
                // The list is empty only when ExecuteTestcase skipped capture, for example because
                // the case was not selected.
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
                // Sub-results are numbered 1 and 2. The request result is always added, but the
                // response result only when a matching request was found.
                QITestResult qITest_SQX_018 = new QITestResult("TD_8_3_9 : Verify Specific Request/Prop packet", 1);
                QITestResult qITest_Response = new QITestResult("TD_8_3_9 : Verify the Response of Specific Request/Prop packet", 2);
                QIMsg specific_Req = null;
                // Filters by packet type only. The request value and the packet's position are
                // checked in the loop.
                List<QIMsg> req_msgs = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.SRQ_PROP_DATA);
                foreach (var pkt in req_msgs)
                {
                    QIMsgElement ele = ObjComm.objhelper.GetQIdecodedElement(pkt.iMsgElements, MsgDecodedEnum.RSLT);
                    // Packets with another request value are skipped, so a packet whose RSLT
                    // decodes to 250 is passed over.
                    if (ele.DecodedVal == 249)
                    {
                        // Looks back from this packet's index for a CFG_EP_1 packet in the TCCP
                        // category. The first request that has one ends the search.
                        var prev_pkts_cep = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.CFG_EP_1, MsgCategory.TCCP, 0, pkt.iMsgInd);
                        if (prev_pkts_cep != null && prev_pkts_cep.msgType == MsgType.CFG_EP_1)
                        {
                            specific_Req = pkt;
                            break;
                        }
                    }
                }
                // Null here means no SRQ_PROP_DATA packet had both value 249 and a CFG_EP_1 packet
                // before it.
                if (specific_Req != null)
                {
                    QIMsgElement rslt = ObjComm.objhelper.GetQIdecodedElement(specific_Req.iMsgElements, MsgDecodedEnum.RSLT);
                    if (rslt.DecodedVal == 249)
                    {
                        qITest_SQX_018.UpdateTestResult(TestResult.PASS);
                        // The X format prints ParamValue as uppercase hex without padding, after
                        // the literal 0x prefix.
                        qITest_SQX_018.UpdateTestDesc("Tester sent SRQ/prop data packet with request field as " + "0x" + rslt.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(specific_Req.dStartTime));
                    }
                    else
                    {
                        qITest_SQX_018.UpdateTestResult(TestResult.NOT_EXECUTED);
                        qITest_SQX_018.UpdateTestDesc("Tester unable to send SRQ/prop data packet");
                    }
                    // Links the request sub-result to the packet's global index and its start and
                    // stop times.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_SQX_018, specific_Req.GlobalPktIndex, specific_Req.dStartTime, specific_Req.dStopTime);
                    // Repeats the lookback from the same index to append a note on whether
                    // CFG_EP_1 came right before the request.
                    var prev_pkts = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.CFG_EP_1, MsgCategory.TCCP, 0, specific_Req.iMsgInd);
                    if (prev_pkts.msgType == MsgType.CFG_EP_1)
                        qITest_SQX_018.UpdateTestDesc("SRQ/prop data packet is sent next immediate to CFG/ep packet");
                    else
                        qITest_SQX_018.UpdateTestDesc("SRQ/prop data packet is not sent next immediate to CFG/ep packet");
                    qITest.AddTest(qITest_SQX_018);
                    if (specific_Req != null)
                    {
                        // Looks up the reply to the chosen request, keyed on its RT field.
                        QIMsg resp = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, specific_Req, MsgDecodedEnum.RT);
                        if (resp != null)
                        {
                            // NO_RSP passes. PROP_DATA, SRQ_DATA or NAK are recorded as Info, and
                            // any other reply type is NOT_EXECUTED.
                            if (resp.msgType == MsgType.NO_RSP)
                                qITest_Response.UpdateTestResult(TestResult.PASS);
                            else
                            if (resp.msgType == MsgType.PROP_DATA || resp.msgType == MsgType.SRQ_DATA || resp.msgType == MsgType.NAK)
                                qITest_Response.UpdateTestResult(TestResult.Info);
                            else
                                qITest_Response.UpdateTestResult(TestResult.NOT_EXECUTED);
                            qITest_Response.UpdateTestDesc("Response for SRQ/prop packet is " + resp.msgType.ToString());
                            // The response sub-result gets the reply's own index and timing, not
                            // the request's.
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
                    // On this path only the request sub-result is added, and it is marked
                    // NOT_EXECUTED.
                    qITest_SQX_018.UpdateTestDesc("Tester unable to send SRQ/prop data packet next immediate to CFG/ep packet, Verfy the setup and rerun.");
                    qITest_SQX_018.UpdateTestResult(TestResult.NOT_EXECUTED);
                    qITest.AddTest(qITest_SQX_018);
                }
            }
            catch (Exception e)
            {
                // Exceptions from the lookups are logged with the test id and swallowed. Any
                // sub-results already added stay on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "  --> ValidateTest()" + e);
            }
            return breturn;
        }
        /// <summary>
        /// Builds the status that waitforvalidMsgs watches. It holds one expected SRQ_PROP_DATA
        /// element keyed on the Request field, with texts for received and not-yet-received.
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
