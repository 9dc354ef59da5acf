/*
 * Runs one MPP physical-layer test at a coil position and then grades the captured traffic.
 * ExecuteTestcase starts the tester service, turns the test enum into a position code, launches
 * the phase and waits for messages. It then stores one QIvalidationhelper built from the captured
 * messages in the shared list before stopping the service. ValidateTest has to run after that,
 * because it reads the first helper from that list. ValidateSubtest checks the 128kHz and 360kHz
 * firmware assertions, hands the remaining window to the shared step-3 check, and merges the three
 * sub-results into the main result in its finally block, even when it returns early.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Physical_Layer_Requirements
{
    // TestCaseId : TC_1_9_1
    public class TD_1_9_1_MPP_PRX_PHY_FSK_DEMOD : iTestCase
    {
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Sets the static MPP_Helper flags isMultipleCondition and enableFWAssertion. They stay
        /// set for any code that reads MPP_Helper after this object is built, not just for this
        /// instance.
        /// </summary>
        public TD_1_9_1_MPP_PRX_PHY_FSK_DEMOD()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            MPP_Helper.isMultipleCondition = true;
            MPP_Helper.enableFWAssertion = true;
        }
        public bool ExecuteTestcase()
        {
            bool bresult = false;
            ObjComm.Start_Service(testCase.TestId);
            int position = GetPositionId(testCase.TestCaseEnum);
            // The wait budget grows with the number of selected test cases: with three selected,
            // it is three times the per-case constant.
            int maxwaitcount = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
            // Passes the code from GetPositionId as the last argument, which is 0 when the enum is
            // not one of the listed position cases.
            ObjComm.startTestCase_MPP(1, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.ASK_128KHZ_SW_TX_PSK, true, position);
            ObjComm.waitforvalidMsgs(10, maxwaitcount,
                                       ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
            // Each run adds exactly one helper, so ValidateTest reads index 0. The coil type comes
            // from the test's own result object.
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.SN_ALL, testCase.TestResultObject.TestCoilType));
            ObjComm.Stop_Service(testCase.TestId);
            return bresult;
        }

        public bool ValidateTest()
        {
            bool bresult = false;
            // An empty list means ExecuteTestcase never added a helper, so no grading is possible
            // and the result is set to inconclusive.
            if (_qivalidation.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the value that ValidateSubtest merged into the result object through
                // UpdateMainTestRes.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return bresult;
        }

        /// <summary>
        /// Always returns false. The outcome lives only in itest1 to itest3, which the finally
        /// block merges into testobj.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bresult = false;
            QITestResult itest1 = new QITestResult("Verify Receiver Product proceeds to MPP power transfer phase", 1);
            QITestResult itest2 = new QITestResult("Verify power transfer phase", 2);
            QITestResult itest3 = new QITestResult("Verify power control stabilize", 3); ;

            try
            {                              
                AssersionMsg _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                AssersionMsg _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;

                // StInd is passed by reference, so each assertion check can move the search start
                // for the next one. The window ends at the stop index that the helper recorded.
                int StInd = 0;
                int SpInd = QiPktData.tcParams.TestStopInd;
                bool assertionCheckResult = false;

                //Validate FW assertion
                assertionCheckResult = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest2, _128kHzAssertion, ref StInd, "128kHz", true);
                // If an assertion check fails, the method returns here. The finally block still
                // merges all three results, and any steps that never ran go in as they were built.
                if (!assertionCheckResult) return bresult;

                assertionCheckResult = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest2, _360kHzAssertion, ref StInd, "360kHz", true);
                if (!assertionCheckResult) return bresult;

                // The step-3 check receives the window and all three results, and it fills them
                // itself.
                ObjComm.obj_MPPhelper.Phy_TC_ValidateStep3_191_192(StInd, SpInd, QiPktData, itest1, itest2, itest3);
            }
            catch (Exception e)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, $"{testCase.TestId} --> ValidateTest(){e}"); }
            finally
            {
                //update main testObj
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { itest1, itest2, itest3 });
            }
            return bresult;
        }

        /// <summary>
        /// Returns position value for whether it is in pos1 or pos2 or pos3 or pos 4 
        /// </summary>
        int GetPositionId(ComplianceTestEnum testCaseEnum)
        {
            int position = 0;
            switch (testCaseEnum)
            {
                case ComplianceTestEnum.PRX_PHY_FSK_DEMOD_MPP_SUBTEST_PRIMARY_COIL_POS1_MPP_4:
                case ComplianceTestEnum.PRX_PHY_ASK_128_SW_MPP_SUBTEST_PRIMARY_COIL_POS1_MPP_4:
                case ComplianceTestEnum.CALIB_PRX_PHY_FSK_DEMOD_MPP_SUBTEST_PRIMARY_COIL_POS1_MPP_4:
                case ComplianceTestEnum.CALIB_PRX_PHY_ASK_128_SW_MPP_SUBTEST_PRIMARY_COIL_POS1_MPP_4:
                    position = 1;
                    break;
                case ComplianceTestEnum.PRX_PHY_FSK_DEMOD_MPP_SUBTEST_PRIMARY_COIL_POS2_MPP_4:
                case ComplianceTestEnum.PRX_PHY_ASK_128_SW_MPP_SUBTEST_PRIMARY_COIL_POS2_MPP_4:
                case ComplianceTestEnum.CALIB_PRX_PHY_FSK_DEMOD_MPP_SUBTEST_PRIMARY_COIL_POS2_MPP_4:
                case ComplianceTestEnum.CALIB_PRX_PHY_ASK_128_SW_MPP_SUBTEST_PRIMARY_COIL_POS2_MPP_4:
                    position = 2;
                    break;
                case ComplianceTestEnum.PRX_PHY_FSK_DEMOD_MPP_SUBTEST_PRIMARY_COIL_POS3_MPP_4:
                case ComplianceTestEnum.PRX_PHY_ASK_128_SW_MPP_SUBTEST_PRIMARY_COIL_POS3_MPP_4:
                case ComplianceTestEnum.CALIB_PRX_PHY_FSK_DEMOD_MPP_SUBTEST_PRIMARY_COIL_POS3_MPP_4:
                case ComplianceTestEnum.CALIB_PRX_PHY_ASK_128_SW_MPP_SUBTEST_PRIMARY_COIL_POS3_MPP_4:
                    position = 4;
                    break;
                case ComplianceTestEnum.PRX_PHY_FSK_DEMOD_MPP_SUBTEST_PRIMARY_COIL_POS4_MPP_4:
                case ComplianceTestEnum.PRX_PHY_ASK_128_SW_MPP_SUBTEST_PRIMARY_COIL_POS4_MPP_4:
                case ComplianceTestEnum.CALIB_PRX_PHY_FSK_DEMOD_MPP_SUBTEST_PRIMARY_COIL_POS4_MPP_4:
                case ComplianceTestEnum.CALIB_PRX_PHY_ASK_128_SW_MPP_SUBTEST_PRIMARY_COIL_POS4_MPP_4:
                    position = 8;
                    break;
                default:
                    break;
            }

            return position;
        }
    }
}
