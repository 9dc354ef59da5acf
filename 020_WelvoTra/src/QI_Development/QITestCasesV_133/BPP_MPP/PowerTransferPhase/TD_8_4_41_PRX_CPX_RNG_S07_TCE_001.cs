/*
 * Grades the TD_8_4_41 negotiation interval against a 700 ms limit. ExecuteTestcase runs the
 * section with 41 and stores one captured message set. ValidateTest passes the first set to
 * ValidateSubtest. ValidateSubtest builds the RP0 response-pattern list and hands it to
 * ValidateNEGO_8441_8442 together with the full message list, the limit, a count of 10 patterns,
 * MsgType.Control_Error and the TD_8_4_41NEGOtime measurement type, and that helper makes the
 * judgement. The single sub-test is added in a finally block, so it appears even when validation
 * throws.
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
    /*NTLT-1447
    *  TD_8_4_41_PRx_CPx_RNG_S07_TCE_001.cs
    * Test case ID     : TD_8_4_41
    * Title               : Power Transfer Negotiation interval
    * Test Purpose      : Verify that tinterval is ≤ 700ms
	Pass/fail criteria: 	
        a) For PRx version 1.3: DUT sends SRQ/gp (ReqType.Changedpower = 0)
        or DUT sends EPT since contract violated.	   
		b) For PRx version 2.0 or above: DUT sends SRQ/gp (ReqType.Changedpower = 0), OR DUT sends RNG/gp (RngGP.ReqType == 0) or DUT sends EPT since contract violated.
	*/

    class TD_8_4_41_PRX_CPX_RNG_S07_TCE_001 : iTestCase
    {
        #region public parameter Defined
        /// <summary>
        /// Must be assigned before ExecuteTestcase or ValidateTest, both of which read it directly.
        /// </summary>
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

        /// <summary>
        /// Only index 0 is ever validated.
        /// </summary>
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
        /// Applies no applicability check, so the case is always captured when selected.
        /// </summary>
        public TD_8_4_41_PRX_CPX_RNG_S07_TCE_001()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
            
        }
        /// <summary>
        /// Ptx request to renegotiate with RP in NEG, 
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            // retVal is never changed, so the method returns false on every path.
            bool retVal = false;

            // Stop_Service runs whether or not the case is selected, so every Start_Service is
            // paired with a stop.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.PowerTranferSection, 41, 1, CoilType.PM_Coil);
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
                // An empty list means nothing was captured, and the case is marked NotCaptured
                // instead.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Re-applies the result object's current TestResult after the sub-test has
                    // been added.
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

        /// <summary>
        /// Validating sub testcase: Verify that tinterval is ≤ 700ms
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="QiPktData"></param>
        public void ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // The same object receives the response-pattern filtering and the interval verdict, so
            // both helpers write to this one sub-test.
            QITestResult SRQsent_NEGOprdTider = new QITestResult(string.Format("TD_8_4_41: Verify tinterval <= 700ms"), 1);
            try
            {
                double IntervalTime = 700D;
                int waitresPatternCnt = 10;
                // The pattern list is passed on even when empty; how that case is graded is up to
                // ValidateNEGO_8441_8442.
                List<QIMsg> ATNResPatList = m_ObjComm.objhelper.FilterRP0ResponsePattern(QiPktData.qIMsgs, SRQsent_NEGOprdTider);
                m_ObjComm.objhelper.ValidateNEGO_8441_8442(SRQsent_NEGOprdTider, IntervalTime, waitresPatternCnt, QiPktData.qIMsgs, ATNResPatList, MsgType.Control_Error, MeasurementType_TPT.TD_8_4_41NEGOtime);
            }
            catch (Exception ex)
            {
                // Logged at Info level, and the finally block still adds the sub-test with
                // whatever result it holds.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, StaticHelpers.GetCurrentClassMethodName(ex) ?? "");

            }
            finally
            {
                // Runs on both success and exception, so exactly one sub-test is added per
                // validation.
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
