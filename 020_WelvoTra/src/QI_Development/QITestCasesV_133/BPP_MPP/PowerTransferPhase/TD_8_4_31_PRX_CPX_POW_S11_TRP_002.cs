/*
 * Runs one power-transfer test and grades the captured traffic. ExecuteTestcase starts the tester
 * service, launches the test, waits for messages and stores the capture in qIvalidationhelpers;
 * ValidateTest later grades the first stored capture. ValidateSubtest keeps packets inside the
 * paired window and counts packets of type 0xFC31 whose SOURCE_MODE is 2 (RP/2); the first subtest
 * needs at least four. With at least two RP/2 packets, VerifyRPsequence measures the gaps from the
 * last RP/1 to the next RP/2 and between RP/2 packets before the first RP/0 or RP/4.
 * UpdateTestResult passes the second subtest when more than half of the gaps are within 2050.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase
{
    /// <summary>
    /// testCase must be set before ExecuteTestcase or ValidateTest is called, because both methods
    /// read it without a null check.
    /// </summary>
    public class TD_8_4_31_PRX_CPX_POW_S11_TRP_002 : iTestCase
    {
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        /// <summary>
        /// Each selected run appends one capture here, and ValidateTest grades only the entry at
        /// index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_8_4_31_PRX_CPX_POW_S11_TRP_002()
        {
            // The tester link fetched here serves every later service, start, wait and mapping
            // call made through ObjComm.
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

            //Informational message to validation of PTPhase 
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        public bool ExecuteTestcase()
        {
            bool resultVal = false;
            // Start_Service and Stop_Service bracket the run even when the test is not selected.
            // An unselected run stores no capture, so ValidateTest later reports ATS_Failed.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Uses the same call shape as the TRP_003 test in this folder, which passes 33 and
                // CoilType.TPT_TRP_003 instead.
                ObjComm.startTestCase_V201(SectionID_V201.SECTION_COMMUN_INTERFACE,
                        32, 1, CoilType.TPT_TRP_002);

                //Collecting required messages after PTPhase start
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The messages gathered during the wait are wrapped with N_A and the result
                // object's coil type, and become the capture that ValidateSubtest reads.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.N_A, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return resultVal;
        }

        public bool ValidateTest()
        {
            bool resultVal = false;
            try
            {
                // An empty list means ExecuteTestcase stored no capture, either because it did not
                // run or because the test was not selected.
                if (qIvalidationhelpers.Count > 0)
                {
                    // ValidateSubtest adds its subtests to TestResultObject before the overall
                    // result is set from its current value on the next line.
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.ATS_Failed);
                    testCase.TestResultObject.UpdateTestDesc
                ("Could not capture complete messages, Verify the setup and rerun", -1);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged with the method name and then swallowed, so the result
                // object keeps whatever state it had reached.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return resultVal;
        }
        //**************************************************/
        //This method is used to validate the subtestcase.
        //**************************************************/  
        private bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            var status = false;
            // The numbers 0 and 1 order the two subtests in the report. itest2 is added only when
            // at least two RP/2 packets exist.
            var itest1 = new QITestResult("TD_8_4_31 : Verify atleast four RP/2 data packets", 0);
            var itest2 = new QITestResult("TD_8_4_31 : Measure treceived between RP packets", 1);
            try
            {
                //Filtering msgs from inserted pt phase to pt phase stop or at the end of dump
                List<iMsg> Pairedmsgs = ModuleHelperTPT.GetAttachDetachPairMaxMsgs(QiPktData.allmgs);
                // An empty window is reported on itest1 as a failure to enter power transfer, and
                // itest2 is not added.
                if (Pairedmsgs.Count > 0)
                {
                    // Only packet-category messages are kept, then cast to QIMsg so that their
                    // decoded elements and timing can be read.
                    List<QIMsg> _pairList = Pairedmsgs.FindAll(x => x.msgCategory == MsgCategory.Packet).Cast<QIMsg>().ToList();

                    // Selects RP/2 packets, meaning type 0xFC31 with SOURCE_MODE decoded as 2, in
                    // capture order.
                    var askList = _pairList.FindAll(x => (int)x.msgType == 0xFC31 && x.iMsgElements.GetMsgElement(MsgDecodedEnum.SOURCE_MODE).DecodedVal == 2);
                    // Four or more RP/2 packets pass, and the mapping spans from the first to the
                    // last of them. For example, with six such packets the description reports 6.
                    if (askList?.Count >= 4)
                    {
                        itest1.UpdateTestResult(TestResult.PASS);
                        ObjComm.objhelper.UpdateTestResultswithMapping(itest1, askList.First().GlobalPktIndex, askList.First().dStartTime,
                             askList.Last().dStopTime, string.Format("TPT logged {0} RP/2 packets in 100 received data packet", askList.Count));
                        testobj.AddTest(itest1);
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.ATS_Failed);
                        itest1.UpdateTestDesc("PRx failed to send atleast four RP/2 packets");
                        testobj.AddTest(itest1);
                    }
                    // The interval check also runs with two or three RP/2 packets, when itest1 has
                    // already failed. With zero or one RP/2 packet, itest2 never reaches the
                    // result.
                    if (askList?.Count >= 2)
                    {
                        // The whole packet window goes in as the search list, and the RP/2 subset
                        // goes in as RP2Msgs.
                        VerifyRPsequence(itest2, _pairList, askList);
                        testobj.AddTest(itest2);
                    }
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.ATS_Failed);
                    itest1.UpdateTestDesc("TPT failed to enter Power Transfer Phase");
                    testobj.AddTest(itest1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return status;
        }
        /// <summary>
        /// To check the atleast two RP messages from PRx
        /// </summary>
        private void VerifyRPsequence(QITestResult itest1, List<QIMsg> askList, List<QIMsg> RP2Msgs)
        {
            try
            {
                var TreceivedIntervallst = new List<double>();
                // Inside this method askList holds every packet of the window. The last RP/1
                // packet in it anchors the first interval.
                var RP1Msg = askList.FindLast(x => (int)x.msgType == 0xFC31 && x.iMsgElements.GetMsgElement(MsgDecodedEnum.SOURCE_MODE).DecodedVal == 1);
                // The first RP/0 or RP/4 anywhere in the window marks where the RP/2 scan stops.
                // The ?. operator makes a packet with no SOURCE_MODE element simply not match.
                var RP0RP4Pkts = askList.Find(x => ((int)x.msgType == 0xFC31 && x.iMsgElements.GetMsgElement(MsgDecodedEnum.SOURCE_MODE)?.DecodedVal == 0) || ((int)x.msgType == 0xFC31 && x.iMsgElements.GetMsgElement(MsgDecodedEnum.SOURCE_MODE)?.DecodedVal == 4));
                if (RP1Msg != null)
                {

                    // Finds the earliest RP/2 packet that starts after the last RP/1 packet has
                    // stopped.
                    var RP2AfterRP1Msg = askList.Find(x => (x.dStartTime > RP1Msg.dStopTime && (int)x.msgType == 0xFC31 && x.iMsgElements.GetMsgElement(MsgDecodedEnum.SOURCE_MODE).DecodedVal == 2));
                    if (RP2AfterRP1Msg != null)
                    {
                        var Treceived = -1.0;
                        // The first interval runs from stop to start. For example, an RP/1 that
                        // stops at 3.20 and an RP/2 that starts at 3.45 give 0.25.
                        Treceived = RP2AfterRP1Msg.dStartTime - RP1Msg.dStopTime;
                        TreceivedIntervallst.Add(Treceived);

                        // Seeding with MaxValue and MinValue makes the first interval both the
                        // minimum and the maximum. Because the checks use <= and >=, a later pair
                        // with an equal interval replaces the recorded pair.
                        double minDelta = double.MaxValue;
                        double maxDelta = double.MinValue;
                        List<QIMsg> minMSgPair = new List<QIMsg>();
                        List<QIMsg> maxMSgPair = new List<QIMsg>();
                        if (Treceived <= minDelta)
                        {
                            minDelta = Math.Min(minDelta, Treceived);
                            minMSgPair = new List<QIMsg>() { RP1Msg, RP2AfterRP1Msg };
                        }
                        if (Treceived >= maxDelta)
                        {
                            maxDelta = Math.Max(maxDelta, Treceived);
                            maxMSgPair = new List<QIMsg>() { RP1Msg, RP2AfterRP1Msg };
                        }
                        if (RP0RP4Pkts != null)
                        {
                            // Narrows RP2Msgs to the RP/2 packets that stop before the first RP/0
                            // or RP/4 starts. The reassignment changes only this method's local
                            // reference.
                            RP2Msgs = RP2Msgs.FindAll(x => x.dStopTime < RP0RP4Pkts.dStartTime);
                            for (int index = 0; index < RP2Msgs.Count - 1; index++)
                            {
                                // Later intervals run from start to start between consecutive RP/2
                                // packets. For example, starts at 4.0 and 5.9 give 1.9.
                                Treceived = RP2Msgs[index + 1].dStartTime - RP2Msgs[index].dStartTime;
                                if (Treceived <= minDelta)
                                {
                                    minDelta = Math.Min(minDelta, Treceived);
                                    minMSgPair = new List<QIMsg>() { RP2Msgs[index], RP2Msgs[index + 1] };
                                }
                                if (Treceived >= maxDelta)
                                {
                                    maxDelta = Math.Max(maxDelta, Treceived);
                                    maxMSgPair = new List<QIMsg>() { RP2Msgs[index], RP2Msgs[index + 1] };
                                }
                                TreceivedIntervallst.Add(Treceived);
                            }
                            // At this point the interval list holds at least the RP/1-to-RP/2 gap,
                            // so UpdateTestResult divides by a nonzero count.
                            UpdateTestResult(itest1, RP2Msgs, TreceivedIntervallst, minMSgPair, maxMSgPair);
                        }
                        else
                        {
                            itest1.UpdateTestResult(TestResult.ATS_Failed);
                            itest1.UpdateTestDesc("PRx failed to log RP0 or RP4 data packet");
                        }
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.ATS_Failed);
                        itest1.UpdateTestDesc("PRx failed to log RP2 following by last RP1 data packet");
                        // The mapping points the report at the last RP/1 packet, where the search
                        // for a following RP/2 began.
                        ObjComm.objhelper.UpdateTestResultswithMapping(itest1, RP1Msg, "");
                    }
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.ATS_Failed);
                    itest1.UpdateTestDesc("PRx failed to log RP1 data packet");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }

        }
        /// <summary>
        /// To update the result and description for the test case
        /// </summary>
        private void UpdateTestResult(QITestResult itest1, List<QIMsg> RP2Msgs, List<double> TreceivedIntervallst, List<QIMsg> minPair, List<QIMsg> maxPair)
        {
            try
            {
                string teststr = null;
                // Each interval is scaled by 1000 and compared inclusively with 2050. For example,
                // 1.9 counts (1900) and 2.1 does not (2100).
                int totalCount = TreceivedIntervallst.Count(x => x * 1000 <= 2050.0);
                // Three of four intervals within the limit give 75 and pass. Exactly two of four
                // give 50, which is not above 50, so the subtest fails.
                double treceivePassPercentage = ((totalCount / (double)TreceivedIntervallst.Count) * 100);
                // If no RP/2 packet stopped before the first RP/0 or RP/4, RP2Msgs is empty and
                // Last() throws. The catch then logs the error, and the subtest gets no result
                // from this method.
                ObjComm.objhelper.UpdateTestResultswithMapping(itest1, RP2Msgs.Last().GlobalPktIndex, RP2Msgs.First().dStartTime,
                    RP2Msgs.Last().dStopTime, "");
                if (treceivePassPercentage > 50)
                {
                    itest1.UpdateTestResult(TestResult.PASS);
                    teststr = "More than 50% of the measured time intervals satisfy treceived ≤ 2050 ms";
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.FAIL);
                    teststr = "More than 50% of the measured time intervals satisfy treceived > 2050 ms";
                }
                itest1.UpdateTestDesc(teststr);
                // Passes every interval, the pass percentage and the minimum and maximum packet
                // pairs on for the report.
                ObjComm.objhelper.Treceived_MinMax(itest1, TreceivedIntervallst, treceivePassPercentage, minPair, maxPair);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
        }
        /// <summary>
        /// Builds the status criterion that waitforvalidMsgs receives: an empty element list with
        /// the value 1.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> element = new List<StatusMessageElement>();

            StatusMessage state = new StatusMessage(element, 1);
            return state;
        }
    }
}
