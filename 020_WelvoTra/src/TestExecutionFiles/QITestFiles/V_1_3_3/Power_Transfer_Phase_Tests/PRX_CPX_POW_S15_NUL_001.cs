/*
 * Runs sub-test 39 and checks that the unit sent at least ten packets of one fixed message type
 * after the tester's first response pattern. ExecuteTestcase captures the traffic, ValidateTest
 * hands the first capture to ValidateSubtest, and that method finds the response patterns and the
 * matching packets. UpdateTestResults then grades the counts as PASS, FAIL or Warning. All results
 * land on the single sub-result test1.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class PRX_CPX_POW_S15_NUL_001 : TCExecutionAbstract
    {
        #region CONSTRUCTOR
        public PRX_CPX_POW_S15_NUL_001()
        {
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        #endregion
        #region Execution
        public override bool ExecuteTestcase()
        {
            bool executionSuccess = false;

            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.secPhysicalLayer, 39, 1, CoilType.BPP);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.CMP_NONE, testCase.TestResultObject.TestCoilType));
            }

            ObjComm.Stop_Service(testCase.TestId, null, false);
            return executionSuccess;
        }

        #endregion

        #region Validate Test
        public override bool ValidateTest()
        {
            // flag is never set, so the method returns false, and callers read the verdict from
            // testCase.TestResultObject.
            bool flag = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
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
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return flag;
        }
        #endregion

        #region ValidateSubTest

        public void ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            QITestResult test1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify TPT logged 10 NULL data packet", 1);
            try
            {
                // Ten matching packets are needed to pass. At 50 response patterns the tester is
                // held to have waited long enough, so a shortfall then counts as a failure rather
                // than a warning.
                int RequiredNullCnt = 10;
                int WaitresPatterns = 50;
                List<QIMsg> PTNullDataPkt = new List<QIMsg>();
                // test1 is passed into the filter as well, together with all captured packets.
                List<QIMsg> ATNResPatList = ObjComm.objhelper.FilterRP0ResponsePattern(QiPktData.qIMsgs, test1);
                // With no response pattern found, no grading happens here and test1 is added with
                // whatever the filter left on it.
                if (ATNResPatList.Count > 0)
                {
                    // A packet counts only if it is in the PT category, starts after the first
                    // pattern has stopped, and has the numeric type 65280.
                    PTNullDataPkt = (QiPktData.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.PT && x.dStartTime > ATNResPatList.First().dStopTime && (int)x.msgType == 65280)).ToList() ?? new List<QIMsg>();
                    UpdateTestResults(test1, RequiredNullCnt, WaitresPatterns, PTNullDataPkt, ATNResPatList);
                }
                testobj.AddTest(test1);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex) ?? "");
            }
        }
        private void UpdateTestResults(QITestResult itest1, int RequiredNullCnt,int WaitresPatterns,List<QIMsg> PTNullDataPkt,List<QIMsg> ATNResPatList) 
        {
            try 
            {
                // On a pass, the mapping covers every matching packet found, not just the first
                // ten.
                if (PTNullDataPkt.Count >= RequiredNullCnt)
                {
                    itest1.UpdateTestResult(TestResult.PASS);
                    ObjComm.objhelper.UpdateTestResultswithMapping(itest1, PTNullDataPkt.First().GlobalPktIndex, PTNullDataPkt.First().dStartTime, PTNullDataPkt.Last().dStopTime, string.Format("TPT transmitted {0} NULL data packets", RequiredNullCnt));
                }
                else
                {
                    // Example: 6 matching packets with 55 patterns gives FAIL, while 6 packets
                    // with 30 patterns gives Warning.
                    if (ATNResPatList.Count >= WaitresPatterns)
                    {
                        itest1.UpdateTestResult(TestResult.FAIL);
                        // The mapped span ends at the start time of the last pattern, not its stop
                        // time.
                        ObjComm.objhelper.UpdateTestResultswithMapping(itest1, ATNResPatList.First().GlobalPktIndex, ATNResPatList.First().dStartTime, ATNResPatList.Last().dStartTime, string.Format("TPT has not transmitted {0} NULL data packets after sending {1} ATN response patterns", RequiredNullCnt, WaitresPatterns));
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.Warning);
                        itest1.UpdateTestDesc(string.Format("TPT transmitted only {0} NULL data packets", PTNullDataPkt.Count));
                        ObjComm.objhelper.UpdateTestResultswithMapping(itest1, ATNResPatList.First().GlobalPktIndex, ATNResPatList.First().dStartTime, ATNResPatList.Last().dStartTime, "");
                    }
                }
            }
            catch (Exception ex) 
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex) ?? "");
            }
        }
        #endregion

        /// <summary>
        /// Builds a status message with no elements and the value 1, which is passed to the wait in
        /// ExecuteTestcase.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> status = new List<StatusMessageElement>();
            return new StatusMessage(status, 1);
        }

        #region InlineValidation
        /// <summary>
        /// These overrides perform no checks: the pre-checks and ValidateSubTest accept everything,
        /// and updateValidationHelper changes nothing.
        /// </summary>
        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {

        }
        #endregion
    }
}
