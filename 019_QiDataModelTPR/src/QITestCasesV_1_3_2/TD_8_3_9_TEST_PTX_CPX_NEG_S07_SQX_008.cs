/*
 * Runs a TD_8_3_9 case on the POL_4PPR coil: it appends two random bytes to the SRQ encoding, has
 * the tester send the result, and checks both the packet and the device's reply. The payload field
 * links the two phases, because ExecuteTestcase fills it and ValidateTest matches the captured
 * Request field against its first byte. ExecuteTestcase therefore has to come first, and it also
 * stores the capture that ValidateTest reads. Results go into testCase.TestResultObject as two
 * subtests, packet then response. The boolean returns carry no verdict.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_008 : iTestCase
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
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;

        /// <summary>
        /// Filled by ExecuteTestcase only when the case is selected. ValidateTest treats a
        /// non-empty list as proof of capture and uses only the first entry.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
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
        /// <summary>
        /// Shared state between the two phases: the random bytes sent in this run. Until
        /// ExecuteTestcase assigns it, the list is empty and has no element 0.
        /// </summary>
        private List<byte> payload = new List<byte>();

        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_008()
        {
            // Every send, capture and decode below goes through this object, taken from
            // GetTesterCommCfgObject(false).
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool stat = false;
            // Opened for every call, selected or not, and closed by the matching Stop_Service
            // before return.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> Px = new List<byte>();
                // The SRQ encoding comes first, and the two random bytes go after it. If
                // getrandomData(2) gave 07 C4, validation would search for a Request value of
                // 0x07.
                Px = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SRQ, -1);
                payload = ObjComm.objhelper.getrandomData(2);
                Px.AddRange(payload);
                // Px is sent as part of StartTestCase_V_1_3 along with the POL_4PPR coil, and then
                // the removal and apply interactions run in that order.
                ObjComm.StartTestCase_V_1_3(9, CoilType.POL_4PPR, SectionID._2, false, true, Px);
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoil, CoilType.RESET, true);
                ObjComm.Pol_UserInteractions(TestAction.ApplyCoil, CoilType.POL_4PPR, true);

                // Waits with the one-minute timing value until the AddStatusMsgs criterion is met
                // or the wait ends. The messages held at that point are then wrapped as this run's
                // capture.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TD_8_3_9, CoilType.POL_4PPR));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return stat;
        }

        public bool ValidateTest()
        {
            bool stat = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first capture is judged. UpdateTestResult then re-applies the object's
                // own TestResult after the subtests are in place.
                stat = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An empty list, for example from an unselected case, is reported as
                // ValidationFail with a request to re-run.
                testCase.TestResultObject.UpdateTestResult(TestResult.ValidationFail);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return stat;
        }

        /// <summary>
        /// Builds two QITestResult subtests and adds them to qITest. An exception at any point is
        /// caught, logged against the test id, and ends the method, and subtests already added
        /// remain.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool stat = false;
            try
            {
                QITestResult testResult = new QITestResult("TD_8_3_9 : Verify Specific Request packet", (int)TestCategoryEnum.TestParam);
                QITestResult testResult1 = new QITestResult("TD_8_3_9 : Verify the Response of Specific Request packet", (int)TestCategoryEnum.Response);
                QIMsg SrPkt = null;
                // The chosen packet is the earliest Resolver_Specific message whose Request
                // element matches payload[0] and for which GetPrevQImessage, given its iMsgInd,
                // returns a MsgControl request. Matching messages without that are passed over,
                // and a null lookup is treated as a miss through ?.
                List<QIMsg> SR = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.Resolver_Specific);
                foreach (QIMsg qi in SR)
                {
                    QIMsgElement ele = ObjComm.objhelper.GetQIdecodedElement(qi.iMsgElements, MsgDecodedEnum.Request);
                    if (ele.DecodedVal == payload[0])
                    {
                        QIMsg chkpkt = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.MsgControl, MsgCategory.Request, 0, qi.iMsgInd);
                        if (chkpkt?.msgType == MsgType.MsgControl)
                        {
                            SrPkt = qi;
                            break;
                        }
                    }
                }

                if (SrPkt != null)
                {
                    QIMsgElement Reqele = ObjComm.objhelper.GetQIdecodedElement(SrPkt.iMsgElements, MsgDecodedEnum.Request);
                    if (Reqele.DecodedVal == payload[0])
                    {
                        testResult.UpdateTestResult(TestResult.PASS);
                        // On a match, the description gives the decoded ParamValue and the
                        // formatted start time of the chosen packet.
                        testResult.UpdateTestDesc("Tester sent SRQ data packet with request field as " + Reqele.ParamValue + " at " + StaticHelpers.FormatTime(SrPkt.dStartTime));
                    }
                    else
                    {
                        testResult.UpdateTestResult(TestResult.ValidationFail);
                        testResult.UpdateTestDesc("Tester unable to send SRQ data packet");
                    }

                    // Ties the packet subtest to the chosen frame's global index and its start and
                    // stop times.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(testResult, SrPkt.GlobalPktIndex, SrPkt.dStartTime, SrPkt.dStopTime);

                    // The same MsgControl lookup is repeated for the chosen packet, and its result
                    // is written as an extra description line.
                    QIMsg cmdPkt = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.MsgControl, MsgCategory.Request, 0, SrPkt.iMsgInd);
                    if (cmdPkt.msgType == MsgType.MsgControl)
                        testResult.UpdateTestDesc("SRQ data packet is sent next immediate to CFG/ep packet");
                    else
                        testResult.UpdateTestDesc("SRQ data packet is not sent next immediate to CFG/ep packet");
                    qITest.AddTest(testResult, true);

                    if (SrPkt != null)
                    {
                        // Looks up the reply to the chosen packet through GetQImessageResponse,
                        // using the Response_to_SRQ decode.
                        QIMsg resPkt = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, SrPkt, MsgDecodedEnum.Response_to_SRQ);
                        if (resPkt != null)
                        {
                            // A reply type of Acknowledgement passes. NoResponse, InvalidResponse
                            // and ResponseTimeout fail. Other types are ValidationFail.
                            if (resPkt.msgType == MsgType.Acknowledgement)
                                testResult1.UpdateTestResult(TestResult.PASS);
                            else if (resPkt.msgType == MsgType.NoResponse || resPkt.msgType == MsgType.InvalidResponse || resPkt.msgType == MsgType.ResponseTimeout)
                                testResult1.UpdateTestResult(TestResult.FAIL);
                            else
                                testResult1.UpdateTestResult(TestResult.ValidationFail);

                            testResult1.UpdateTestDesc("Response for SRQ packet is " + resPkt.msgType); ;
                            ModuleHelperTPR.Map_TestResult_Index_Timing(testResult1, resPkt.GlobalPktIndex, resPkt.dStartTime, resPkt.dStopTime);
                        }
                        else
                        {
                            // When no reply message is found, the response subtest becomes
                            // ValidationFail without index or timing.
                            testResult1.UpdateTestResult(TestResult.ValidationFail);
                            testResult1.UpdateTestDesc("No response was generated for SRQ packet, verify the setup and rerun");
                        }
                    }

                    else
                    {
                        testResult1.UpdateTestDesc("Tester unable to send SRQ packet ,Verify the setup and rerun");
                        testResult1.UpdateTestResult(TestResult.ValidationFail);
                    }

                    // Added after the packet subtest, so the order in qITest is packet then
                    // response.
                    qITest.AddTest(testResult1, true);
                }
                else
                {
                    // Without a qualifying packet, only the packet subtest is added, marked
                    // ValidationFail, and there is no response subtest.
                    testResult.UpdateTestDesc("Tester unable to send SRQ data packet next immediate to CFG/ep packet, Verfy the setup and rerun.");
                    testResult.UpdateTestResult(TestResult.ValidationFail);
                    qITest.AddTest(testResult, true);
                }
            }
            catch(Exception ex)
            {
                // The log entry joins the test id, the method name and the exception text.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return stat;
        }

        /// <summary>
        /// Provides the one criterion that waitforvalidMsgs uses in ExecuteTestcase: a
        /// Resolver_Specific message decoded with Response_to_SRQ. It also holds the operator texts
        /// for seen and not seen, under TestParam.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMessageElementLts = new List<StatusMessageElement>();
            StatusMessageElement StatusMessageElementLt1 = new StatusMessageElement(MsgType.Resolver_Specific, false, 1, MsgDecodedEnum.Response_to_SRQ);
            StatusMessageElementLt1.strReceivedExpData = "Tester sent SRQ data packet.";
            StatusMessageElementLt1.strNotreceivedExpData = "Tester yet to send SRQ data packet, please adjust the coil!";
            StatusMessageElementLts.Add(StatusMessageElementLt1);
            StatusMessage stsmsg = new StatusMessage(StatusMessageElementLts,(int)TestCategoryEnum.TestParam);
            return stsmsg;
        }
    }
}
