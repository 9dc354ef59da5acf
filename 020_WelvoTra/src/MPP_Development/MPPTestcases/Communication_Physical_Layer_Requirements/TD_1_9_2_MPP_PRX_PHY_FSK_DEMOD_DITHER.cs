/*
 * Runs one capture of an MPP receiver test at a position picked from the test case enum, then
 * grades the captured traffic. ExecuteTestcase and ValidateTest are two separate calls, and
 * ExecuteTestcase must run first. It starts the service, launches the tester sequence with a
 * position id from GetPositionId, waits for messages, and stores them as one QIvalidationhelper.
 * It then stops the service. ValidateTest grades that first stored capture through
 * ValidateSubtest. ValidateSubtest checks the 128kHz and 360kHz assertions, then hands the
 * remaining message window to the shared physical-layer step-3 validation.
 */
using AppFrameWork;
using ElteNor;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Physical_Layer_Requirements
{
    public class TD_1_9_2_MPP_PRX_PHY_FSK_DEMOD_DITHER : iTestCase
    {
        /// <summary>
        /// Shared tester communication object taken from GetTesterCommCfgObject in the constructor;
        /// every service, start and wait call in this class goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Each ExecuteTestcase run appends one captured message set here. ValidateTest reads only
        /// element 0, and treats an empty list as an incomplete run.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }

            set
            {
                testObj = value;
            }
        }
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }

            set
            {
                m_ObjComm = value;
            }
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
        public TD_1_9_2_MPP_PRX_PHY_FSK_DEMOD_DITHER()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            // These are static flags on MPP_Helper, so the values set here remain in place for any
            // test case built after this one.
            MPP_Helper.isMultipleCondition = true;
            MPP_Helper.enableFWAssertion = true;
        }


        public bool ExecuteTestcase()
        {
            bool Retval = false;
            int waitTime = 0;

            // Start_Service and Stop_Service bracket the whole capture, so both are keyed by the
            // same TestId.
            ObjComm.Start_Service(testCase.TestId);
            //Check the test case enum and set the position ID accrdingly
            int posId = GetPositionId(testCase.TestCaseEnum);
            // The wait scales with the number of selected test cases. For example, with three
            // selected cases the wait is three times the per-case constant.
            waitTime = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
            ObjComm.startTestCase_MPP(2, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.NONE, true, posId);
            ObjComm.waitforvalidMsgs(10, waitTime, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
            // The messages gathered during the wait are wrapped with the coil type from the result
            // object, so validation sees exactly this run's traffic.
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));

            ObjComm.Stop_Service(testCase.TestId);
            return Retval;
        }

        public bool ValidateTest()
        {
            bool Retval = false;
            // If ExecuteTestcase never added a capture, no sub-results are built. The test is
            // marked INCOMPLETE with a rerun hint instead.
            if (_qivalidation.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies whatever result the subtest validation left on the result object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return Retval;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool Retval = false;
            // Three sub-results are numbered 1 to 3. All three are handed to UpdateMainTestRes in
            // the finally block, whether validation completes, returns early or throws.
            QITestResult subtestResults = new QITestResult("Verify Receiver Product proceeds to " + " MPP power transfer phase", 1);
            QITestResult tstNego = new QITestResult("Verify power transfer phase", 2);
            QITestResult tstIDconfig = new QITestResult("Verify power control stabilize", 3);
            try
            {
                AssersionMsg _128kHzasertion = QiPktData.tcParams._128kHzAssertion;
                AssersionMsg _360kHzasertion = QiPktData.tcParams._360kHzAssertion;
                // PositionInd starts at 0 and is passed by ref. Each assertion check can move the
                // search start, and the step-3 validation begins where the checks left it. StopInd
                // bounds the window.
                int PositionInd = 0, StopInd = QiPktData.tcParams.TestStopInd;
                bool IsAssertionValid = false;
                // A failed 128kHz assertion returns before the 360kHz check. The finally block
                // still records the sub-results, with the assertion outcome written into tstNego.
                IsAssertionValid = ObjComm.obj_MPPhelper.CheckForAssertionStatus(tstNego, _128kHzasertion, ref PositionInd, "128kHz", true);
                if (IsAssertionValid == false)
                {
                    return Retval;
                }
                IsAssertionValid = ObjComm.obj_MPPhelper.CheckForAssertionStatus(tstNego, _360kHzasertion, ref PositionInd, "360kHz", true);
                if (IsAssertionValid == false)
                {
                    return Retval;
                }
                // Only reached when both assertions pass. It fills all three sub-results from the
                // window between PositionInd and StopInd.
                ObjComm.obj_MPPhelper.Phy_TC_ValidateStep3_191_192(PositionInd, StopInd, QiPktData, subtestResults, tstNego, tstIDconfig);
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, so the sub-results keep whatever state they had
                // reached before the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            finally
            {
                // Runs on every exit path, so the main result always receives the three
                // sub-results.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { subtestResults, tstNego, tstIDconfig });
            }
            return Retval;
        }

        #region
        private int GetPositionId(ComplianceTestEnum testCaseEnum)
        {
            int posId = 0;
            // The WPC50/WPC51 variants and their TYPE6 forms share a position per site: TAIPEI 1,
            // HSINCHU 2, ASHE 4, OWITZ 8. Any other enum leaves posId at 0.
            switch (testCaseEnum)
            {
                case ComplianceTestEnum.TC_1_9_2_MPP_PRX_PHY_FSK_DEMOD_DITHER_WPC50_TAIPEI:
                case ComplianceTestEnum.TC_1_9_2_MPP_PRX_PHY_FSK_DEMOD_DITHER_WPC51_TAIPEI:
                case ComplianceTestEnum.TC_1_9_2_MPP_PRX_PHY_FSK_DEMOD_DITHER_WPC50_TAIPEI_TYPE6:
                case ComplianceTestEnum.TC_1_9_2_MPP_PRX_PHY_FSK_DEMOD_DITHER_WPC51_TAIPEI_TYPE6:
                    posId = 1;
                    break;
                case ComplianceTestEnum.TC_1_9_2_MPP_PRX_PHY_FSK_DEMOD_DITHER_WPC50_HSINCHU:
                case ComplianceTestEnum.TC_1_9_2_MPP_PRX_PHY_FSK_DEMOD_DITHER_WPC51_HSINCHU:
                case ComplianceTestEnum.TC_1_9_2_MPP_PRX_PHY_FSK_DEMOD_DITHER_WPC50_HSINCHU_TYPE6:
                case ComplianceTestEnum.TC_1_9_2_MPP_PRX_PHY_FSK_DEMOD_DITHER_WPC51_HSINCHU_TYPE6:
                    posId = 2;
                    break;
                case ComplianceTestEnum.TC_1_9_2_MPP_PRX_PHY_FSK_DEMOD_DITHER_WPC50_ASHE:
                case ComplianceTestEnum.TC_1_9_2_MPP_PRX_PHY_FSK_DEMOD_DITHER_WPC51_ASHE:
                case ComplianceTestEnum.TC_1_9_2_MPP_PRX_PHY_FSK_DEMOD_DITHER_WPC50_ASHE_TYPE6:
                case ComplianceTestEnum.TC_1_9_2_MPP_PRX_PHY_FSK_DEMOD_DITHER_WPC51_ASHE_TYPE6:
                    posId = 4;
                    break;
                case ComplianceTestEnum.TC_1_9_2_MPP_PRX_PHY_FSK_DEMOD_DITHER_WPC50_OWITZ:
                case ComplianceTestEnum.TC_1_9_2_MPP_PRX_PHY_FSK_DEMOD_DITHER_WPC51_OWITZ:
                case ComplianceTestEnum.TC_1_9_2_MPP_PRX_PHY_FSK_DEMOD_DITHER_WPC50_OWITZ_TYPE6:
                case ComplianceTestEnum.TC_1_9_2_MPP_PRX_PHY_FSK_DEMOD_DITHER_WPC51_OWITZ_TYPE6:
                    posId = 8;
                    break;
            }

            return posId;
        }
        #endregion
    }
}
