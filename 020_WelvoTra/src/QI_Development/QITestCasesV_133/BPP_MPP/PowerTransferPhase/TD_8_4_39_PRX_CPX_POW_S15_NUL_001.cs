/*
 * Runs section 4.4 test 39 on the tester and checks that the transmitter sends at least ten
 * Power_Transmitter_Data_Not_Available packets after the tester begins its ATN response patterns.
 * ExecuteTestcase brackets the run with service start and stop, waits for the captured messages
 * and stores one QIvalidationhelper. ValidateTest grades the first capture through
 * ValidateSubtest. ValidateSubtest finds the response patterns with FilterRP0ResponsePattern,
 * collects the qualifying packets sent after the first pattern, and passes both lists to
 * UpdateTestResults, which sets PASS, Error or FAIL.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using System.Linq;
using System.Reflection;
using AppFrameWork;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase
{
    /// <summary>
    /// Test Case Enum: _8_4_39_PRX_CPX_POW_S15_NUL_001
    /// </summary>
    class TD_8_4_39_PRX_CPX_POW_S15_NUL_001 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set { m_ObjComm = value; }
        }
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
        public TD_8_4_39_PRX_CPX_POW_S15_NUL_001()
        {
            ObjComm = (QI_TesterCommCfg.GetTesterCommCfgObject());
            _qivalidation = new List<QIvalidationhelper>();
            // This is a static flag, so the value set here outlives this instance.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }

        public bool ExecuteTestcase()
        {
            bool ret = false;

            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Send Start Test Command
                ObjComm.startTestCase_V201(SectionID_V201.SEC_4_4, 39, 1);

                //Wait Until Required No. of Messages are Captured
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);

            return ret;
        }

        /// <summary>
        /// Only the first capture is graded, and with none the test is Error. The method always
        /// returns false, so the outcome has to be read from testCase.TestResultObject.
        /// </summary>
        public bool ValidateTest()
        {
            bool ret = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);

                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }


            }
            catch (Exception excep)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, excep));
            }

            return ret;
        }

        public void ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            QITestResult itest1 = new QITestResult("TD_8_4_39: Verify TPT logged 10 NULL data packet", 1);
            try
            {
                // Ten NULL packets are required, and 50 response patterns is the count at which a
                // shortfall is reported as Error instead of FAIL.
                int RequiredNullCnt = 10;
                int WaitresPatterns = 50;
                var allNullDataPackets = new List<QIMsg>();
                // If no pattern is found, UpdateTestResults is skipped and itest1 is added below
                // without a result set by this method.
                var allATNResPatternPkts = ObjComm.objhelper.FilterRP0ResponsePattern(QiPktData.qIMsgs, itest1);

                if (allATNResPatternPkts.Count > 0)
                {
                    // The count includes only transmitted data packets of this type that start
                    // after the first pattern stops; earlier packets are ignored.
                    allNullDataPackets = QiPktData.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.DataTx && x.dStartTime > allATNResPatternPkts.First().dStopTime && x.msgType == MsgType.Power_Transmitter_Data_Not_Available)?.ToList() ?? new List<QIMsg>();
                    UpdateTestResults(itest1, RequiredNullCnt, WaitresPatterns, allNullDataPackets, allATNResPatternPkts);
                }
                testobj.AddTest(itest1, true);
            }
            catch (Exception excep)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, excep.GetCurrentClassMethodName() ?? "");
            }
        }
        /// <summary>
        /// The checks run in order, and enough NULL packets means PASS regardless of the pattern
        /// count. Otherwise 50 or more patterns gives Error and fewer gives FAIL: 4 NULL packets
        /// with 50 patterns is Error, and with 20 patterns it is FAIL.
        /// </summary>
        private void UpdateTestResults(QITestResult itest1, int RequiredNullCnt, int WaitresPatterns, List<QIMsg> PTNullDataPkt, List<QIMsg> ATNResPatList)
        {
            try
            {
                if (PTNullDataPkt.Count >= RequiredNullCnt)
                {
                    itest1.UpdateTestResult(TestResult.PASS);
                    // The mapping spans from the first to the last collected NULL packet, which
                    // can be more than ten packets.
                    ObjComm.objhelper.UpdateTestResultswithMapping(itest1, PTNullDataPkt.First().GlobalPktIndex, PTNullDataPkt.First().dStartTime, PTNullDataPkt.Last().dStopTime, string.Format("TPT transmitted {0} NULL data packets", RequiredNullCnt));
                }
                else if (ATNResPatList.Count >= WaitresPatterns)
                {
                    itest1.UpdateTestResult(TestResult.Error);
                    // This mapping spans from the first pattern's start time to the last pattern's
                    // start time, not its stop time.
                    ObjComm.objhelper.UpdateTestResultswithMapping(itest1, ATNResPatList.First().GlobalPktIndex, ATNResPatList.First().dStartTime, ATNResPatList.Last().dStartTime, string.Format("TPT has not transmitted {0} NULL data packets after sending {1} ATN response patterns", RequiredNullCnt, WaitresPatterns));
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.FAIL);
                    itest1.UpdateTestDesc(string.Format("TPT transmitted only {0} NULL data packets", PTNullDataPkt.Count));
                    // ATNResPatList is non-empty here, because ValidateSubtest calls this method
                    // only when patterns were found.
                    ObjComm.objhelper.UpdateTestResultswithMapping(itest1, ATNResPatList.First().GlobalPktIndex, ATNResPatList.First().dStartTime, ATNResPatList.Last().dStartTime);
                }
            }
            catch (Exception excep)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, excep.GetCurrentClassMethodName() ?? "");
            }
        }

        public StatusMessage AddStatusMsgs()
        {
            // waitforvalidMsgs receives a status message with no elements.
            var StatusMsgs = new List<StatusMessageElement>();
            

            var statusMsg = new StatusMessage(StatusMsgs);
            return statusMsg;
        }
    }
}
