/*
 * Runs one test case that has the tester send an SRQ/prop data packet carrying request value 250,
 * then grades the captured traffic. ExecuteTestcase appends 250 and a random byte to the enum's
 * decoded bytes, starts the tester, prompts power-on and coil selection, waits, and saves the
 * capture. ValidateTest then reads the first saved capture. It picks the first SRQ_PROP_DATA
 * packet whose RSLT is 250 and that has an earlier CFG_EP_1, and records a request sub-result and
 * a response sub-result on the test's result object.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// testCase has to be set before either entry method runs, since both read it without a null
    /// check.
    /// </summary>
    internal class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_019 : iTestCase
    {
        #region VARIABLES/PROPERTIES
        private QI_TesterCommCfg m_ObjComm = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        private TestCaseDetails testObj = null;
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// ValidateTest grades only element 0, and treats an empty list as "no capture".
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        #endregion
        #region CONSTRUCTOR
        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_019()
        {
            // Obtained through the static factory. It serves as both the hardware link and the
            // source of the helper lookups used in validation.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion
        #region TESTCASEMETHODS
        public bool ExecuteTestcase()
        {
            bool breturn = false;
            // Stop_Service at the end of the method pairs with this call on every path, including
            // the unselected one.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            //TestPurpose:
            //  Verify that the Q1 passes a specific request to the MD function in the correct Packet Module and 
            // that the tester correctly interprets the response.
            //Required modules:
            //PTx±CPx Operation
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> resultdata = new List<byte>();
                // Uses the same enum value as the 018 case, so it is the appended request byte
                // that sets this case apart.
                resultdata = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.qi_TD_8_3_9_CPX_SQX_018);
                // 250 must match the literal that ValidateTest compares RSLT against.
                resultdata.Add(250);
                // The trailing random byte is part of the payload but is never checked afterwards.
                resultdata.Add(ObjComm.objhelper.getrandomData(1)[0]);
                ObjComm.StartTestCase_V_1_3(9, CoilType.TX40, SectionID.ID9, false, true, resultdata);
                ObjComm.Pol_UserInteractions(TestAction.TX_POWER_ON, CoilType.TEST_COIL, true, true);
                ObjComm.Pol_UserInteractions(TestAction.COIL_SELECTION_TESTCOIL, CoilType.TX40, true, true);
                // Waits for the SRQ_PROP_DATA status from AddStatusMsgs, bounded by the one-minute
                // timing value.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Stored even if the expected packet never came. Validation then produces
                // NOT_EXECUTED sub-results.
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
                // Only the first captured run is evaluated.
                breturn = ValidateTest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when nothing was captured, such as when the case was not selected.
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
                // Sub-result 1 covers the request and is always added. Sub-result 2 covers the
                // reply and needs a matching request.
                QITestResult qITest_SQX_019 = new QITestResult("TD_8_3_9 : Verify Specific Request/Prop packet", 1);
                QITestResult qITest_Response = new QITestResult("TD_8_3_9 : Verify the Response of Specific Request/Prop packet", 2);
                QIMsg specific_Req = null;
                // Only the type is matched here. The value and position filters follow in the
                // loop.
                List<QIMsg> req_msgs = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.SRQ_PROP_DATA);
                foreach (var pkt in req_msgs)
                {
                    QIMsgElement ele = ObjComm.objhelper.GetQIdecodedElement(pkt.iMsgElements, MsgDecodedEnum.RSLT);
                    // A request carrying 249 or 251 is skipped, so only 250 qualifies.
                    if (ele.DecodedVal == 250)
                    {
                        // Searches backwards from the packet's index for a CFG_EP_1 packet in the
                        // TCCP category. The first packet that passes is kept.
                        var prev_pkts_cep = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.CFG_EP_1, MsgCategory.TCCP, 0, pkt.iMsgInd);
                        if (prev_pkts_cep != null && prev_pkts_cep.msgType == MsgType.CFG_EP_1)
                        {
                            specific_Req = pkt;
                            break;
                        }
                    }
                }
                // Stays null when no request had both the value 250 and a preceding CFG_EP_1.
                if (specific_Req != null)
                {
                    QIMsgElement rslt = ObjComm.objhelper.GetQIdecodedElement(specific_Req.iMsgElements, MsgDecodedEnum.RSLT);
                    if (rslt.DecodedVal == 250)
                    {
                        qITest_SQX_019.UpdateTestResult(TestResult.PASS);
                        // ParamValue is rendered in uppercase hex after the 0x prefix, along with
                        // the formatted start time.
                        qITest_SQX_019.UpdateTestDesc("Tester sent SRQ/prop data packet with 0x" + rslt.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(specific_Req.dStartTime));
                    }
                    else
                    {
                        qITest_SQX_019.UpdateTestResult(TestResult.NOT_EXECUTED);
                        qITest_SQX_019.UpdateTestDesc("Tester unable to send SRQ/prop data packet");
                    }
                    // Attaches the request's global index and timing to sub-result 1.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_SQX_019, specific_Req.GlobalPktIndex, specific_Req.dStartTime, specific_Req.dStopTime);
                    // Runs the same lookback again to add a note on whether the CFG_EP_1 packet
                    // came just before the request.
                    var prev_pkts = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.CFG_EP_1, MsgCategory.TCCP, 0, specific_Req.iMsgInd);
                    if (prev_pkts.msgType == MsgType.CFG_EP_1)
                        qITest_SQX_019.UpdateTestDesc("SRQ/prop data packet is sent next immediate to CFG/ep packet");
                    else
                        qITest_SQX_019.UpdateTestDesc("SRQ/prop data packet is not sent next immediate to CFG/ep packet");
                    qITest.AddTest(qITest_SQX_019);
                    if (specific_Req != null)
                    {
                        // Finds the reply to the chosen request, keyed on its RT field.
                        QIMsg resp = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, specific_Req, MsgDecodedEnum.RT);
                        if (resp != null)
                        {
                            // NO_RSP counts as PASS. PROP_DATA, SRQ_DATA and NAK give Info, and
                            // any other type gives NOT_EXECUTED.
                            if (resp.msgType == MsgType.NO_RSP)
                                qITest_Response.UpdateTestResult(TestResult.PASS);
                            else
                            if (resp.msgType == MsgType.PROP_DATA || resp.msgType == MsgType.SRQ_DATA || resp.msgType == MsgType.NAK)
                                qITest_Response.UpdateTestResult(TestResult.Info);
                            else
                                qITest_Response.UpdateTestResult(TestResult.NOT_EXECUTED);
                            qITest_Response.UpdateTestDesc("Response for SRQ/prop packet is " + resp.msgType.ToString());
                            // Indexes the reply sub-result to the reply packet's own position and
                            // times.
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
                    // Only the failed request sub-result is recorded when no matching request
                    // exists.
                    qITest_SQX_019.UpdateTestDesc("Tester unable to send SRQ/prop data packet next immediate to CFG/ep packet, Verfy the setup and rerun.");
                    qITest_SQX_019.UpdateTestResult(TestResult.NOT_EXECUTED);
                    qITest.AddTest(qITest_SQX_019);
                }
            }
            catch (Exception e)
            {
                // Any exception is logged with the test id and not rethrown. The method still
                // returns its flag.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "  --> ValidateTest()" + e);
            }
            return breturn;
        }
        /// <summary>
        /// Creates one expected SRQ_PROP_DATA element read from the Request field, with a message
        /// to the user while it is still missing.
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
