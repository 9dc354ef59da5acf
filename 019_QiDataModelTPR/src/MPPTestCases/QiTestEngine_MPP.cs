/*
 * Runs every selected MPP test case in position order, prompting the operator to move the coil
 * whenever the required position changes. For each item it finds the test class by reflection,
 * checks that the power profile is supported and the optimum coil data is present, then runs the
 * test. After the run it applies shared validations and folds each selected sub-test result into
 * the item's overall result. Between tests it resets shared static flags on CommonHelper and
 * QIHelper, so those flags carry state from one test to the next. A forced stop ends the loop
 * after the current test.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.MPPTestCases
{
    public class QiTestEngine_MPP
    {
        #region Private members
        /// <summary>
        /// Shared communication and config object fetched once in the constructor and handed to
        /// every test case through its ObjComm property.
        /// </summary>
        private QI_TesterCommCfg ObjCommunication = null;
        /// <summary>
        /// Matched by substring against the enum name, so "TD_1_12_1_1" also matches a name such as
        /// "TD_1_12_1_10". Matching tests keep their first validation helper as the test produced
        /// it instead of having it rebuilt.
        /// </summary>
        private List<string> fod_Recursive = new List<string> { "TD_1_12_1_1", "TD_1_12_1_2" , "TD_1_12_2_6","TD_1_12_2_7" };
        #endregion
        #region Constructor
        public QiTestEngine_MPP()
        {
            ObjCommunication = QI_TesterCommCfg.GetTesterCommCfgObject(false);
        }
        #endregion
        /// <summary>
        /// The try wraps the whole loop, so an exception from any test ends the run, and every
        /// later item stays unexecuted.
        /// </summary>
        public bool ExecuteQiTestcases()
        {
            bool ret = false;
            try
            {
                // An empty previous position makes the first positioned test prompt the operator,
                // even if an earlier run ended at the same position.
                CommonHelper.PrevPosition = "";
                for (int i = 0; i < CommonHelper.sortedTestcasesWrtPosition.Count; i++)
                {
                    var item = CommonHelper.sortedTestcasesWrtPosition[i];
                    if (item.IsSelected)
                    {
                        // The test group name must equal the simple Name of a type in this
                        // assembly. An item with no such type is skipped without any result or log
                        // entry.
                        var mppGrp = AppFrameWork.EnumHelper.GetTestGroupEnum(item.TestCaseEnum);
                        var Class = System.Reflection.Assembly.GetExecutingAssembly().GetTypes().FirstOrDefault(t => t.Name == mppGrp);
                        if (Class != null)
                        {                       
                            // Shared per-test flags are cleared before each run so values left by
                            // the previous test do not leak into this one.
                            CommonHelper.IsSkip_testCase = false;
                            var testCase = Activator.CreateInstance(Class) as iTestCase;
                            QIHelper.update_MPPDecoderto_V2 = false;
                            ObjCommunication.DebugLogging(item.DisplayName, true, DateTime.Now.ToLongTimeString(), item);
                            // The communication object and item details are injected before
                            // ExecuteTestcase, which relies on them.
                            testCase.ObjComm = ObjCommunication;
                            testCase.testCase = item;
                            StatusWindow.Clearresults();
                            ObjCommunication.UpdatetestCurrentStep("Test: " + item.TestId + ": Started");

                            // The enum's default value is read as the power profile the test
                            // needs. If it is unsupported, the item is marked NotExecute with the
                            // DUT profile in the message.
                            var prfile = (SupportedPowerProfile)EnumHelper.GetEnumDefaultValue(item.TestCaseEnum);
                            if (ObjCommunication.GettestCaseSupprotStatus(prfile))
                            {
                                if (ObjCommunication.objhelper.ValidateOptimumCoilCheckForExecution(item.TestResultObject))
                                {
                                    // "(0,0)" means no coil move is needed. Such tests do not
                                    // update PrevPosition, so the positions A, (0,0), A give only
                                    // one prompt.
                                    var TestPosition = EnumHelper.GetCoilPositionFromEnum(item.TestCaseEnum);
                                    if (TestPosition != "(0,0)")
                                    {
                                        if (string.IsNullOrEmpty(CommonHelper.PrevPosition))
                                        {
                                            CommonHelper.PrevPosition = TestPosition;
                                            ObjCommunication.ShowMessage_Place_and_remove("Adjust the position of the coil to " + TestPosition, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);

                                        }
                                        else
                                        {
                                            // No prompt is shown when the position equals the last
                                            // prompted one. Because the list is sorted by
                                            // position, A, A, B prompts only twice.
                                            if (CommonHelper.PrevPosition.Equals(TestPosition))
                                            {

                                            }
                                            else
                                            {
                                                CommonHelper.PrevPosition = TestPosition;
                                                ObjCommunication.ShowMessage_Place_and_remove("Adjust the position of the coil to " + TestPosition, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);
                                            }
                                        }
                                    }
                                    // This flag is cleared before each run. The start and stop
                                    // times then bracket only ExecuteTestcase.
                                    FWAppObj.FWHost.RTDataManager.enable_Vrect_comp_OCP_Test = false;
                                    CommonHelper.TestStartTime = DateTime.Now;
                                    testCase.ExecuteTestcase();
                                    CommonHelper.TestStopTime = DateTime.Now;
                                    // When this flag is set, none of the validation or result
                                    // rollup below runs, and the item keeps whatever
                                    // ExecuteTestcase recorded.
                                    if (!QIHelper.test_Skipvalidation)
                                    {
                                        //ECAP parameters modification
                                        if (!FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.EnableWLCValidation, false))
                                        {
                                            // The ECAP check is skipped for groups listed as not
                                            // supporting it. The 15 W potential power check still
                                            // runs under the same config condition.
                                            if (!(QIHelper.brivatraTestDev_TPR._ValidateEcapParamTestNotSup.Contains(mppGrp)))
                                                ObjCommunication.obj_MPPhelper.ValidateECAP_Parameters(item.TestResultObject, testCase.qIvalidationhelpers);                                        
                                            ObjCommunication.obj_MPPhelper.Validate_PotentialPower_15W(item.TestResultObject,testCase.qIvalidationhelpers);
                                        }
                                        // The FSK reserved-value check runs whenever validation is
                                        // not skipped, whatever the config setting.
                                        ObjCommunication.obj_MPPhelper.Verify_FSK_reservedValue(item.TestResultObject, testCase.qIvalidationhelpers);
                                        // The rebuild and renegotiation merge apply only when the
                                        // test produced exactly one validation helper. With zero
                                        // or several helpers, they are left as they are.
                                        if (testCase.qIvalidationhelpers.Count == 1)
                                        {
                                            if (fod_Recursive.Any(x => testCase.testCase.TestCaseEnum.ToString().Contains(x)))
                                            {
                                            }
                                            else
                                            {
                                                // The first helper is replaced by one built from its
                                                // messages, updated against the total message count.
                                                // Its subtest is set to NONE and its coil to
                                                // CoilInValid.
                                                var srp = new QIvalidationhelper(ObjCommunication.obj_MPPhelper.Getupdatedmsgs_MPP_TPR(testCase.qIvalidationhelpers[0].allmgs , 
                                                                                          ObjCommunication.AllmsgCount ), ComplianceSubtestEnum.NONE, CoilType.CoilInValid);
                                                testCase.qIvalidationhelpers[0] = srp;
                                            }
                                            // If a renegotiation shows up in the phase control, it
                                            // is merged into the power transfer phase before
                                            // ValidateTest reads it.
                                            if(ObjCommunication.obj_MPPhelper.isRenegotiateObserved(testCase.qIvalidationhelpers[0].QIPhaseControl))
                                                ObjCommunication.obj_MPPhelper.mergeRenegoPhaseWithPTphase(testCase.qIvalidationhelpers[0].QIPhaseControl);
                                        }
                                        if (!QIHelper.ssCheckForTestcases)
                                        {
                                            // When the optimum coil position is disabled, tests
                                            // that need the SS check get an NA note instead of the
                                            // check.
                                            if (TestPosition == "(0,0)" && !TestcaseNotReqSSCheck(item))
                                            {
                                                QITestResult res = new QITestResult("", 0);
                                                string resMessage = "Note : The Optimum Coil position is Disabled";
                                                res = new QITestResult(resMessage, 0);
                                                res.UpdateTestResult(TestResult.NA);
                                                item.TestResultObject.AddTest(res, true);
                                            }
                                            testCase.ValidateTest();
                                        }
                                        else
                                        {
                                            // When SS checking is on, only "(0,0)" tests that are
                                            // not exempt run the MPP SS check before the test's
                                            // own validation.
                                            if (TestPosition == "(0,0)" && !TestcaseNotReqSSCheck(item))
                                            ObjCommunication.objhelper.ValidateSSCheck_MPP(item.TestResultObject, testCase.qIvalidationhelpers);
                                            testCase.ValidateTest();
                                        }
                                        // Each selected sub-test result is passed, in list order,
                                        // into the item's overall result.
                                        for (int j = 0; j < item.TestResultObject.TestList.Count; j++)
                                        {
                                            if (item.TestResultObject.TestList[j].m_IsSelected)
                                                item.TestResultObject.UpdateTestResult(item.TestResultObject.TestList[j].TestResult);
                                        }
                                    }
                                }
                                else
                                {
                                    item.TestResultObject.UpdateTestResult(TestResult.NotExecute);
                                    item.TestResultObject.UpdateTestDesc("Optimum coil data was not loaded, Please run optimum position then run the test case.", -1);
                                }
                            }
                            else
                            {
                                item.TestResultObject.UpdateTestResult(TestResult.NotExecute);
                                item.TestResultObject.UpdateTestDesc("Test case is not supported for :" + QIHelper._dutProfile.ToString() + " Power Profile", -1);
                            }
                            // The decoder flag is cleared after each test, so a test that sets it
                            // affects only itself.
                            if (QIHelper.update_MPPDecoderto_V2)
                                QIHelper.update_MPPDecoderto_V2 = false;
                            // This closes the debug log entry opened before the run for the same
                            // item.
                            ObjCommunication.DebugLogging(item.DisplayName, false, DateTime.Now.ToLongTimeString(), item);
                            // The stop request is checked only after an item whose class was
                            // found. The current item is marked Aborted, and later items are not
                            // touched.
                            if (CommonHelper.ForceStoptestCase)
                            {
                                item.TestResultObject.TestResult = TestResult.Aborted;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QiTestEngine -> ExecuteQiTestcases()" + ex);
            }
            return ret;
        }

        /// <summary>
        /// Returns true for tests exempt from the SS check and from the disabled-position note. It
        /// compares integer values, so any enum member whose value equals one of these four counts
        /// as a match.
        /// </summary>
        private bool TestcaseNotReqSSCheck(TestCaseDetails testObj)
        {
            if ((int)testObj.TestCaseEnum == (int)TestCaseEnum_V_1_15.TestId_1_2_9  ||                                                                                               
                 (int)testObj.TestCaseEnum == (int)TestCaseEnum_V_1_15.TestId_1_2_10 || 
                           (int)testObj.TestCaseEnum == (int)TestCaseEnum_V_1_15.TestId_1_2_19 ||
                 (int)testObj.TestCaseEnum == (int)TestCaseEnum_V_1_15.TestId_1_2_20 )
                return true;
            else
                return false;
        }
    }
}
