/*
 * Runs a TD_8_3_9 case in which the SRQ packet's first appended byte is fixed at 0xF0 and only the
 * second is random. It then checks that the tester sent a Resolver_Specific packet with that
 * Request value after a MsgControl request, and how the device replied. ExecuteTestcase sends the
 * packet on the POL_4PPR coil, runs the remove and apply interactions, waits with the
 * AddStatusMsgs criterion, and stores the capture. ValidateTest then reads that capture and
 * records a packet subtest and a response subtest. No random bytes are kept, so validation depends
 * only on the stored capture and the fixed 0xF0.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_009 : iTestCase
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
        /// Holds captures added by ExecuteTestcase. ValidateTest uses only the first one, and an
        /// empty list is reported as an incomplete capture.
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
         
        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_009()
        {
            // All packet sending, capture and element decoding in this class go through the object
            // from GetTesterCommCfgObject(false).
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool stat = false;
            // Opened on every call and closed by Stop_Service at the end, even when the case is
            // not selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> Px = new List<byte>();
                // Px is the SRQ encoding followed by 0xF0 and one random byte. For example, a
                // random byte of 5E makes the packet end F0 5E. Only the 0xF0 is checked later.
                Px = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SRQ, -1);
                Px.Add(0xf0);
                Px.Add(ObjComm.objhelper.getrandomData(1)[0]);
                // Sends Px through StartTestCase_V_1_3 with the POL_4PPR coil, and then runs
                // RemoveCoil (RESET) before ApplyCoil.
                ObjComm.StartTestCase_V_1_3(9, CoilType.POL_4PPR, SectionID._2, false, true, Px);
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoil, CoilType.RESET, true);
                ObjComm.Pol_UserInteractions(TestAction.ApplyCoil, CoilType.POL_4PPR, true);

                // Waits with the one-minute timing value and the AddStatusMsgs criterion, then
                // stores whatever Getupdatedmsgs holds, tagged TD_8_3_9 and POL_4PPR.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TD_8_3_9, CoilType.POL_4PPR));

            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);

            // Always returns the untouched local flag. Verdicts are written only by ValidateTest.
            return stat;
        }

        public bool ValidateTest()
        {
            bool stat = false;
            if(qIvalidationhelpers.Count>0)
            {
                // Judges only the first capture, then re-applies the object's TestResult through
                // UpdateTestResult once the subtests are in.
                stat = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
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
        /// Reports only through qITest. An exception is logged with the test id and stops
        /// validation, and earlier subtests stay recorded.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool stat = false;
            try
            {
                QITestResult testResult = new QITestResult("TD_8_3_9 : Verify Specific Request/Prop packet", (int)TestCategoryEnum.TestParam);
                QITestResult testResult1 = new QITestResult("TD_8_3_9 : Verify the Response of Specific Request/Prop packet", (int)TestCategoryEnum.Response);
                QIMsg SrPkt = null;
                // Takes the first Resolver_Specific message, in capture order, whose Request
                // element decodes to 0xF0 and for which GetPrevQImessage, given its iMsgInd,
                // returns a MsgControl request. A null lookup is treated as a miss through ?.
                List<QIMsg> SR = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.Resolver_Specific);
                foreach (QIMsg qi in SR)
                {
                    QIMsgElement ele = ObjComm.objhelper.GetQIdecodedElement(qi.iMsgElements, MsgDecodedEnum.Request);
                    if (ele.DecodedVal == 0xF0)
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
                    if(Reqele.DecodedVal==0xF0)
                    {
                    testResult.UpdateTestResult(TestResult.PASS);
                    // ParamValue is printed in hexadecimal after a 0x prefix. For example, a value
                    // of 171 would show as 0xAB.
                    testResult.UpdateTestDesc("Tester sent SRQ/prop data packet with request field as 0x" + Reqele.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(SrPkt.dStartTime));
                     }
                     else
                     {
                    testResult.UpdateTestResult(TestResult.ValidationFail);
                    testResult.UpdateTestDesc("Tester unable to send SRQ/prop data packet");
                     }
                    // Links the packet subtest to the chosen frame's global index and its start
                    // and stop times.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(testResult, SrPkt.GlobalPktIndex, SrPkt.dStartTime, SrPkt.dStopTime);

                    // Repeats the MsgControl lookup for the chosen packet and adds a description
                    // line stating the outcome.
                    QIMsg cmdPkt = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.MsgControl, MsgCategory.Request, 0, SrPkt.iMsgInd);
                    if (cmdPkt.msgType == MsgType.MsgControl)
                        testResult.UpdateTestDesc("SRQ/prop data packet is sent next immediate to CFG/ep packet");
                    else
                        testResult.UpdateTestDesc("SRQ/prop data packet is not sent next immediate to CFG/ep packet");
                    qITest.AddTest(testResult, true);

                    if (SrPkt != null)
                    {
                        // The reply is looked up with Response_to_SRQ, while the wait criterion in
                        // AddStatusMsgs uses a different decode value.
                        QIMsg resPkt = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, SrPkt, MsgDecodedEnum.Response_to_SRQ);
                        if (resPkt != null)
                        {
                            // Acknowledgement passes. NoResponse, InvalidResponse and
                            // ResponseTimeout fail. Any other reply type is ValidationFail.
                            if (resPkt.msgType == MsgType.Acknowledgement)
                                testResult1.UpdateTestResult(TestResult.PASS);
                            else if (resPkt.msgType == MsgType.NoResponse || resPkt.msgType == MsgType.InvalidResponse || resPkt.msgType == MsgType.ResponseTimeout)
                                testResult1.UpdateTestResult(TestResult.FAIL);
                            else
                                testResult1.UpdateTestResult(TestResult.ValidationFail);

                            testResult1.UpdateTestDesc("Response for SRQ/prop packet is " + resPkt.msgType); ;
                            ModuleHelperTPR.Map_TestResult_Index_Timing(testResult1, resPkt.GlobalPktIndex, resPkt.dStartTime, resPkt.dStopTime);
                        }
                        else
                        {
                            // A missing reply message is ValidationFail, and no index or timing is
                            // mapped.
                            testResult1.UpdateTestResult(TestResult.ValidationFail);
                            testResult1.UpdateTestDesc("No response was generated for SRQ/prop packet, verify the setup and rerun");
                        }
                    }

                    else
                    {
                        testResult1.UpdateTestDesc("Tester unable to send SRQ/prop packet ,Verify the setup and rerun");
                        testResult1.UpdateTestResult(TestResult.ValidationFail);
                    }

                    // Follows the packet subtest, so qITest holds packet then response.
                    qITest.AddTest(testResult1, true);
                }
                else
                {
                    // Without a qualifying packet, only a ValidationFail packet subtest is
                    // recorded.
                    testResult.UpdateTestDesc("Tester unable to send SRQ/prop data packet next immediate to CFG/ep packet, Verfy the setup and rerun.");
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
        /// Supplies the single element that waitforvalidMsgs watches for in ExecuteTestcase: a
        /// Resolver_Specific message decoded with Specific_Request_ProprietaryPolychromatic. It
        /// carries operator texts for seen and not seen, under TestParam.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMessageElementLts = new List<StatusMessageElement>();
            StatusMessageElement StatusMessageElementLt1 = new StatusMessageElement(MsgType.Resolver_Specific, false, 1, MsgDecodedEnum.Specific_Request_ProprietaryPolychromatic);
            StatusMessageElementLt1.strReceivedExpData = "Tester sent SRQ/Prop data packet.";
            StatusMessageElementLt1.strNotreceivedExpData = "Tester yet to send SRQ/Prop data packet, please adjust the coil!";
            StatusMessageElementLts.Add(StatusMessageElementLt1);
            StatusMessage stsmsg = new StatusMessage(StatusMessageElementLts,(int)TestCategoryEnum.TestParam);
            return stsmsg;
        }
    }
}
