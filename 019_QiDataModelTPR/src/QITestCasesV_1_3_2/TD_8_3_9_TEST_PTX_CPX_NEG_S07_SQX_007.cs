/*
 * Drives one TD_8_3_9 run in which the tester is given a Resolver_Specific (SRQ) packet ending in
 * two random bytes, and then judges the captured traffic. ExecuteTestcase opens the service,
 * builds the packet bytes, starts the case on the POL_4PPR coil, runs the remove and apply
 * interactions, waits using the criteria from AddStatusMsgs, and stores the capture. ValidateTest
 * has to run afterwards on the same instance, because it reads both the stored capture and the
 * payload field that the execution step filled. It records a packet subtest and a response subtest
 * in the test result object.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_007 : iTestCase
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
        /// Captures appended by ExecuteTestcase. ValidateTest reads only element 0, so a second
        /// execution on the same instance adds a capture that is never validated.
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
        /// The random bytes appended to the SRQ packet. ValidateTest compares the decoded Request
        /// field against payload[0], so this must still hold the bytes from the same run. It starts
        /// empty until ExecuteTestcase replaces it.
        /// </summary>
        private List<byte> payload = new List<byte>();
         
        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_007()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool stat = false;
            // Start_Service runs whether or not the case is selected, and it is paired with the
            // Stop_Service call at the end of the method.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            // An unselected case sends and captures nothing, which leaves qIvalidationhelpers
            // empty, so ValidateTest reports ValidationFail with the capture message.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> Px = new List<byte>();
                // Px is replaced by the SRQ encoding, and the random bytes follow it. For example,
                // if getrandomData(2) returns 3A 91, the packet ends 3A 91 and validation looks
                // for a Request value of 0x3A.
                Px = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SRQ, -1);
                 

                 payload = ObjComm.objhelper.getrandomData(2);
               
                Px.AddRange(payload);
                ObjComm.StartTestCase_V_1_3(9, CoilType.POL_4PPR, SectionID._2, false, true, Px);
                // The RemoveCoil interaction (with RESET) runs before ApplyCoil, and the wait
                // below starts only after both have returned.
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoil, CoilType.RESET, true);
                ObjComm.Pol_UserInteractions(TestAction.ApplyCoil, CoilType.POL_4PPR, true);

                // Waits using the one-minute timing value and the AddStatusMsgs criteria. Whatever
                // Getupdatedmsgs returns afterwards is stored and tagged with TD_8_3_9 and
                // POL_4PPR.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
               
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TD_8_3_9, CoilType.POL_4PPR));

            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);

            // The local flag is returned unchanged. The run's outcome is reported later through
            // ValidateTest and testCase.TestResultObject.
            return stat;
        }

        public bool ValidateTest()
        {
            bool stat = false;
            // Only the first stored capture is judged. An empty list means ExecuteTestcase never
            // captured anything.
            if(qIvalidationhelpers.Count>0)
            {
                stat = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Once the overload has added its subtests, the object's own TestResult is passed
                // back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.ValidationFail);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return stat;
        }

        /// <summary>
        /// Writes its findings only into qITest. Any exception thrown inside is logged with the
        /// test id and ends validation, and subtests added before the throw stay in qITest.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool stat = false;
            try
            {
                QITestResult testResult = new QITestResult("TD_8_3_9 : Verify Specific Request packet", (int)TestCategoryEnum.TestParam);
                QITestResult testResult1 = new QITestResult("TD_8_3_9 : Verify the Response of Specific Request packet", (int)TestCategoryEnum.Response);

                QIMsg SrPkt = null;
                // Scans every Resolver_Specific message in capture order. It picks the first one
                // whose Request element equals payload[0] and for which GetPrevQImessage, given
                // that message's iMsgInd, returns a MsgControl request. A match with no such
                // MsgControl message is skipped, and the ?. makes a null lookup count as no match.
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
                        // The description shows the decoded ParamValue and the packet's start
                        // time, formatted by StaticHelpers.FormatTime.
                        testResult.UpdateTestDesc("Tester sent SRQ data packet with request field as " + Reqele.ParamValue + " at " + StaticHelpers.FormatTime(SrPkt.dStartTime));
                    }
                    else
                    {
                        testResult.UpdateTestResult(TestResult.ValidationFail);
                        testResult.UpdateTestDesc("Tester unable to send SRQ data packet ");
                    }

                    // Links the packet subtest to the packet's global index and its start and stop
                    // times, so the result points at the captured frame.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(testResult, SrPkt.GlobalPktIndex, SrPkt.dStartTime, SrPkt.dStopTime);

                    // Repeats the MsgControl lookup for the chosen packet and appends a second
                    // description line that states its outcome.
                    QIMsg cmdPkt = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.MsgControl, MsgCategory.Request, 0, SrPkt.iMsgInd);
                    if (cmdPkt.msgType == MsgType.MsgControl)
                        testResult.UpdateTestDesc("SRQ data packet is sent next immediate to CFG/ep packet");
                    else
                        testResult.UpdateTestDesc("SRQ data packet is not sent next immediate to CFG/ep packet");
                    // The packet subtest is added before the response subtest, so qITest lists
                    // them in that order.
                    qITest.AddTest(testResult, true);

                    if (SrPkt != null)
                    {
                        // Asks GetQImessageResponse for the reply to SrPkt, using the
                        // Response_to_SRQ decode.
                        QIMsg resPkt = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, SrPkt, MsgDecodedEnum.Response_to_SRQ);
                        if (resPkt != null)
                        {
                            // Acknowledgement gives PASS. NoResponse, InvalidResponse and
                            // ResponseTimeout give FAIL. Any other message type gives
                            // ValidationFail.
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
                            // No reply message at all counts as ValidationFail rather than FAIL,
                            // and no timing is mapped.
                            testResult1.UpdateTestResult(TestResult.ValidationFail);
                            testResult1.UpdateTestDesc("No response was generated for SRQ packet, verify the setup and rerun");
                        }
                    }

                    else
                    {
                        testResult1.UpdateTestDesc("Tester unable to send SRQ packet ,Verify the setup and rerun");
                        testResult1.UpdateTestResult(TestResult.ValidationFail);
                    }
                
                qITest.AddTest(testResult1, true);
            }
            else
            {
                // No candidate qualified, so only the packet subtest is recorded, as
                // ValidationFail, and the response subtest is left out.
                testResult.UpdateTestDesc("Tester unable to send SRQ data packet next immediate to CFG/ep packet, Verfy the setup and rerun.");
                testResult.UpdateTestResult(TestResult.ValidationFail);
                qITest.AddTest(testResult, true);
            }


            }
        catch(Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "  --> ValidateTest()" + ex);
            }
            return stat;
        }

        /// <summary>
        /// Builds the single wait criterion used by ExecuteTestcase: a Resolver_Specific message
        /// decoded with Response_to_SRQ. It carries the texts shown when that message has or has
        /// not been seen, under the TestParam category.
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
