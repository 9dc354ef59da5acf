/*
 * Runs one negotiation-phase test case on the tester and grades the packets it captures. The
 * constructor gets the comm object, creates an empty capture list and sets a negotiation-phase
 * flag on ModuleHelperTPT. ExecuteTestcase starts the service and, when the case is selected,
 * starts the test, waits for messages and stores one capture in qIvalidationhelpers. ValidateTest
 * must run after it: it passes the first capture to ValidateSubtest, which grades up to five
 * subtests and adds each one it reaches to the case result. All three bool methods return false on
 * every path.
 */
using System;
using System.Collections.Generic;

using System.Linq;

using AppFrameWork;
using PacketModuleLib;
using QiDataResultsModel;

namespace WelvoTra.QI_Development.QITestCasesV_133.EPP.NegotiationPhase
{
    public class TD_8_3_19_TEST_PRX_CPX_NEG_S10_BPX_001 : iTestCase
    {
        #region Properties

        private QI_TesterCommCfg m_ObjComm = null;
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
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Gets one entry per selected run of ExecuteTestcase; ValidateTest reads only the entry at
        /// index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        #endregion

        public TD_8_3_19_TEST_PRX_CPX_NEG_S10_BPX_001()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            // Set through the type name ModuleHelperTPT, not on this instance, and set before any
            // run starts.
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;

        }

        /// <summary>
        /// This method executes the commands for the test case
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool flag = false;
   
            // The service is started whether or not the case is selected, so the Stop_Service call
            // below runs on both paths.
            ObjComm.Start_Service(testCase.TestId, null);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.EPPNEG, 19, 1, CoilType.Type4);
                // Waits for messages using the empty Negotiation-phase status message built by
                // AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Stores the updated message list with a default compliance subtest and the case's
                // coil type, for ValidateTest to grade later.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), testCase.TestResultObject.TestCoilType));
            }

            ObjComm.Stop_Service(testCase.TestId, null, false);

            return flag;
        }

        /// <summary>
        /// This Method validates the test case
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool flag = false;
            try
            {
                // The list is empty when the case was not selected or ExecuteTestcase never ran,
                // and that is graded as a failed capture.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Writes back the overall result as it stands once ValidateSubtest has added
                    // its subtests.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                // An exception is only logged, so the result keeps whatever was set before the
                // throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            return flag;
        }

        public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool flag = false;

            // Subtests are numbered 1 to 5; only those reached on the path taken are added to
            // testobj.
            QiDataResultsModel.QITestResult tr1_result = new QiDataResultsModel.QITestResult("TD_8_3_19 : Verify PRx sent 64 CE data packets", 1);

            QiDataResultsModel.QITestResult tr2_result = new QiDataResultsModel.QITestResult("TD_8_3_19 : Respond with NAK for all SRQ/en data packets", 2);

            QiDataResultsModel.QITestResult tr3_result = new QiDataResultsModel.QITestResult("TD_8_3_19 : Verify CFG data packet", 3);
            QiDataResultsModel.QITestResult tr4_result = new QiDataResultsModel.QITestResult("TD_8_3_19 : Verify CE data packet within 60 seconds", 4);

            QiDataResultsModel.QITestResult tr5_result = new QiDataResultsModel.QITestResult("TD_8_3_19 : Verify RP8 data packet", 5);
            try
            {
                // Every later search runs on this list, not on allmgs directly; if it is empty,
                // the Digital Ping failure at the end is recorded.
                List<iMsg> Attachdetach = ModuleHelperTPT.GetAttachDetachPairMaxMsgs(QiPktData.allmgs);

                if (Attachdetach.Count > 0)
                {
                    List<iMsg> SelectRange = null;

                    // The first Configuration message anchors both the checked range and the
                    // 60-second window below.
                    iMsg cfg = Attachdetach.Find(x => x.msgType == MsgType.Configuration);
                    if (cfg != null)
                    {
                        ObjComm.objhelper.UpdateTestResultswithMapping(tr3_result, cfg, "TPT transmitted CFG data packet");
                        tr3_result.UpdateTestResult(TestResult.PASS);

                        testobj.AddTest(tr3_result);

                        int startindex = (int)Attachdetach.FindIndex(x => x == cfg);
                        // This is the last index, Count - 1, which stays the end of the range when
                        // fewer than 64 CE packets are found.
                        int stopindex = Attachdetach.FindIndex(x => x == Attachdetach.Last());
                        // CE packets are searched in the whole list, including any logged before
                        // the CFG packet.
                        List<iMsg> askList = Attachdetach.FindAll(v => v.msgCategory == MsgCategory.Alert && v.msgType == MsgType.Control_Error).ToList();
                        if (askList.Count > 0)
                        {
                            ModuleHelperTPT.Map_TestResult_Index_Timing(tr4_result, askList.First().GlobalPktIndex, askList.First().dStartTime, askList.Last().dStopTime);
                            if (askList.Count >= 64)
                            {
                                // With 64 or more CE packets the range ends at the 64th. Example:
                                // CFG at index 3 and 64th CE at index 140 give indexes 3 to 140.
                                stopindex = (int)Attachdetach.FindIndex(x => x == askList[63]);

                                tr1_result.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                tr1_result.UpdateTestResult(TestResult.FAIL);
                            }
                            tr1_result.UpdateTestDesc(string.Format("TPT logged {0} CE data packets", askList.Count));


                            testobj.AddTest(tr1_result);

                            // Math.Max keeps the count from going negative when the end index is
                            // before CFG. Example: start 50, stop 40 gives 40 - 50 + 1 = -9, so
                            // the count becomes 0 and the empty-range branch runs.
                            SelectRange = Attachdetach.GetRange(startindex, Math.Max(0, stopindex - startindex + 1));

                            if (SelectRange.Count > 0)
                            {
                                var srqList = SelectRange.FindAll(x => x.msgType == MsgType.Specific_Request).Cast<QIMsg>().ToList();
                                if (srqList?.Count > 0)
                                {
                                    // Only SRQ packets whose IntendedUse decodes as Reply are
                                    // checked for a response.
                                    var repPkts = srqList.FindAll(x => x.GetMsgElement(MsgDecodedEnum.IntendedUse).DecodedVal == (int)MsgIntendedUse.Reply);

                                    foreach (var srq in repPkts)
                                    {
                                        // Looks up, in the decoded message list, the message
                                        // paired with this reply.
                                        var response = ObjComm.objhelper.GetQImessageResponse(QiPktData.qIMsgs, srq, MsgDecodedEnum.Response);
                                        // A reply counts as correct only when the message paired
                                        // with it decodes as SRQ. The first reply with any other
                                        // response or none records it, fails subtest 2 and stops
                                        // the loop, so later replies are not checked.
                                        if (response?.msgType == MsgType.Specific_Request)
                                        {
                                            tr2_result.UpdateTestResult(TestResult.PASS);
                                        }
                                        else
                                        {
                                            ObjComm.objhelper.UpdateTestResultswithMapping(tr2_result, response ?? srq, string.Format("TPT logged {0} response to SRQ/en data packet", response != null ? EnumHelper.GetEnumDescription(response.msgType) : "no"));
                                            tr2_result.UpdateTestResult(TestResult.FAIL);
                                            testobj.AddTest(tr2_result);
                                            break;
                                        }
                                    }
                                    // A failure sets FAIL before the break, so this block adds
                                    // subtest 2 only when no reply failed, and it is never added
                                    // twice.
                                    if (tr2_result.TestResult == TestResult.PASS)
                                    {
                                        // On a pass, subtest 2 is mapped across the span from the
                                        // first to the last reply packet.
                                        ObjComm.objhelper.UpdateTestResultswithMapping(tr2_result, repPkts.First().GlobalPktIndex, repPkts.First().dStartTime, repPkts.Last().dStopTime, "TPT responded with NAK for all SRQ/en packets");
                                        testobj.AddTest(tr2_result);
                                    }
                                }
                                // The window covers the whole list, not only SelectRange, and is
                                // half-open. Example: CFG starting at 12.5 takes starts from 12.5
                                // up to but not including 72.5.
                                var ceiList = Attachdetach.FindAll(x => x.dStartTime >= cfg.dStartTime && x.dStartTime < (cfg.dStartTime + 60));
                                if (ceiList?.Count > 0)
                                {
                                    // This replaces the CE span mapped into subtest 4 earlier with
                                    // the span of the window.
                                    ModuleHelperTPT.Map_TestResult_Index_Timing(tr4_result, ceiList.First().GlobalPktIndex, ceiList.First().dStartTime, ceiList.Last().dStopTime);
                                    var ce = ceiList.Find(x => x.msgType == MsgType.Control_Error);
                                    // When a CE packet is in the window, subtest 4 keeps this
                                    // mapping and no result is set for it here.
                                    if (ce == null)
                                    {
                                        tr4_result.UpdateTestDesc("TPT failed to log CE data packet within 60 sec of transmitting CFG data packet");
                                        tr4_result.UpdateTestResult(TestResult.FAIL);
                                        testobj.AddTest(tr4_result);
                                    }
                                }
                                else
                                {
                                    tr4_result.UpdateTestDesc("TPT failed to log data packets");
                                    tr4_result.UpdateTestResult(TestResult.FAIL);  testobj.AddTest(tr4_result);
                                }

                                // rp8 takes the first _24_bit_Received_Power message; rp takes the
                                // first _8_bit_Received_Power or RP32. A found rp passes, even
                                // when rp8 is also present.
                                var rp8 = SelectRange.Find(x => x.msgType == MsgType._24_bit_Received_Power);
                                var rp = SelectRange.Find(x => x.msgType == MsgType._8_bit_Received_Power || x.msgType == MsgType.RP32);
                                if (rp != null)
                                {
                                    ObjComm.objhelper.UpdateTestResultswithMapping(tr5_result, rp, "TPT logged RP data packet");
                                    tr5_result.UpdateTestResult(TestResult.PASS);
                                }
                                else if (rp8 != null)
                                {
                                    // Finding only the rp8 type still fails subtest 5, but the
                                    // packet is mapped so the log points to it.
                                    ObjComm.objhelper.UpdateTestResultswithMapping(tr5_result, rp8, "TPT logged RP8 data packet");
                                    tr5_result.UpdateTestResult(TestResult.FAIL);
                                }
                                else
                                {
                                    // With neither type found, subtest 5 is mapped over the whole
                                    // selected range.
                                    ObjComm.objhelper.UpdateTestResultswithMapping(tr5_result, SelectRange.First().GlobalPktIndex, SelectRange.First().dStopTime, SelectRange.Last().dStartTime, "TPT unable to log RP and RP8 data packets");
                                    tr5_result.UpdateTestResult(TestResult.FAIL);

                                }

                                testobj.AddTest(tr5_result);
                            }
                            else
                            {
                                // Reached when the clamped count was zero; subtests 2 and 4 are
                                // skipped and only subtest 5 is recorded.
                                tr5_result.UpdateTestDesc("TPT failed to log data packets");
                                tr5_result.UpdateTestResult(TestResult.FAIL);  testobj.AddTest(tr5_result);
                            }
                       
                           
                        }
                        else
                        {
                            // No CE packet was found anywhere, so the range, reply, window and RP
                            // checks are all skipped.
                            tr1_result.UpdateTestDesc("TPT failed to log CE data packet");
                            tr1_result.UpdateTestResult(TestResult.FAIL);   testobj.AddTest(tr1_result);
                        }
                       
                    }
                    else
                    {
                        // Without a CFG packet there is no range start or window, so only subtest
                        // 3 is recorded.
                        tr3_result.UpdateTestDesc("TPT failed to log CFG packet");
                        tr3_result.UpdateTestResult(TestResult.FAIL); testobj.AddTest(tr3_result);
                    }
                }
                else
                {
                    // No subtest is added here; the failure is written straight onto the case
                    // result.
                    testobj.UpdateTestResult(TestResult.FAIL);
                    testobj.UpdateTestDesc("TPT failed to transmit the Digital Ping");
                    flag = false;
                }
               
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            return flag;
        }

        /// <summary>
        /// The status message has no elements and only names the Negotiation phase for
        /// waitforvalidMsgs.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statuselements = new List<StatusMessageElement>();
            var statusMsg = new StatusMessage(statuselements, TestPhases.Negotiation);
            return statusMsg;
        }
    }
}
