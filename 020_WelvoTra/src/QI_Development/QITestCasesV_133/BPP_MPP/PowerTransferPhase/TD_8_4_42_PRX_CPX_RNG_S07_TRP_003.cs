/*
 * Grades the TD_8_4_42 response time against a 2050 ms limit, but only when CheckGLPApplicability
 * accepts a guaranteed load level of 5. ValidateSubtest then builds the RP0 response-pattern list
 * and calls the same ValidateNEGO_8441_8442 helper as TD_8_4_41, passing MsgType.SRQ_GP and
 * reusing the TD_8_4_41NEGOtime measurement type. ExecuteTestcase and ValidateTest follow the
 * capture-then-validate-first-set order of the sibling cases. The single sub-test is reported only
 * if the case was applicable and its result is not NA.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using AppFrameWork;
using TelroTra;
using QiDataResultsModel;
using static QiDataResultsModel.CommonHelper;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase
{
    /*
    * NTLT-1452
    * TD_8_4_42_PRX_CPX_RNG_S07_TRP_003
    * 
    * The purpose of this test is to verify PRx responds to a change in ping frequency by sending SRQ/gp within 2050 ms.
    * PASS/FAIL CRITERIA
    * V2.1 or above PASS t_received ≤ 2050ms 
    * Any V2.0 or below 
    * The DUT sends all SRQ/gp (ReqType.ChangedPower) for 1.3 or H-RNG/gp (BrghGP.ReqType.ChangedPower) for 1.2
    * and
    * END Pwr Xfr/ext or Pwr Transfer Timeout error.
 
    * If another scenario occurs the tester logs a fail and disconnects power to the DUT. 
    */

    class TD_8_4_42_PRX_CPX_RNG_S07_TRP_003 : iTestCase
    {
        #region public parameter Defined
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Reads no ESDF flag; applicability is decided later, from the captured messages.
        /// </summary>
        public TD_8_4_42_PRX_CPX_RNG_S07_TRP_003()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
            
        }
     
        public bool ExecuteTestcase()
        {
            // retVal is never changed, so the method returns false on every path.
            bool retVal = false;

            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // 42 is the second argument to the section run; the capture, wait and store steps
                // are the same as in the sibling cases.
                ObjComm.startTestCase_V201(SectionID_V201.PowerTranferSection, 42, 1, CoilType.PM_Coil);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.All_Tests_MPP, testCase.TestResultObject.TestCoilType));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return retVal;
        }

        /// <summary>
        /// Validates Test Result
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool retVal = false;
            try
            {
                // Only the first stored helper is validated; an empty list marks the case
                // NotCaptured.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NotCaptured);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return retVal;
        }
        public void ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // The threshold, pattern count and message type sent to the shared helper all differ
            // from TD_8_4_41, but the measurement type is the same.
            QITestResult SRQsent_NEGOprdTider = new QITestResult(string.Format("TD_8_4_42: Verify treceived <= 2050ms"),1);
            // Stays false if CheckGLPApplicability throws or declines, and in that case the
            // finally block adds nothing.
            bool applicable = false;
            try
            {
                int guarantedLoadValue = 5;
                applicable = m_ObjComm.objhelper.CheckGLPApplicability(QiPktData, testobj, guarantedLoadValue);
                if (applicable)
                {
                    // The limit is passed as a plain number; the 2050 ms meaning comes from the
                    // sub-test title.
                    double max = 2050;
                    int waitresPatternCnt = 10;
                    List<QIMsg> ATNResPatList = m_ObjComm.objhelper.FilterRP0ResponsePattern(QiPktData.qIMsgs, SRQsent_NEGOprdTider);
                    m_ObjComm.objhelper.ValidateNEGO_8441_8442(SRQsent_NEGOprdTider, max, waitresPatternCnt, QiPktData.qIMsgs, ATNResPatList, MsgType.SRQ_GP, MeasurementType_TPT.TD_8_4_41NEGOtime);

                }
         
            }
            catch (Exception ex)
            {
                // An exception after applicability was confirmed still lets the finally block add
                // the sub-test with its current result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, StaticHelpers.GetCurrentClassMethodName(ex) ?? "");

            }
            finally
            {
                // An NA result, presumably set by a helper, is withheld from the report even when
                // the case applied.
                if (applicable && SRQsent_NEGOprdTider.TestResult != TestResult.NA)
                    testobj.AddTest(SRQsent_NEGOprdTider, true);
            }
        }
       
        /// <summary>
        /// Builds a StatusMessage with no elements, which is passed to waitforvalidMsgs.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            var SMsgelements = new List<StatusMessageElement>();
            return new StatusMessage(SMsgelements);
        }
    }
}
