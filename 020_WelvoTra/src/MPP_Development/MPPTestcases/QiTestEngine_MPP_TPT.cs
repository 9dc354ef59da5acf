/*
 * Runs the selected test cases in the shared position-ordered list. For each one it finds the
 * script class whose type name matches the case's group name, creates it by reflection, runs it
 * and validates the captured data. Coil position, previous position, timing and skip/stop flags
 * live in static helper state, so runs share these values across tests. In the multi-condition
 * path, one script run covers every selected case of the same group at the same coil position. The
 * other cases are then validated from the same captured messages, and are marked completed so the
 * outer loop does not run them again.
 */
using AppFrameWork;
using CalibLibrary;
using DorvoNor;
using ElteNor;
using JSONMapperEngine;
using WelvoTra.MPP_Development.MPPTestcases;
using WelvoTra.MPP_Development.MPPTestcases.Digital_Ping;
using WelvoTra.MPP_Development.MPPTestcases.TTV;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using static DorvoNor.MPPApiLib_TPT;

namespace WelvoTra.MPP_Development.MPPTestcases
{
    public class QiTestEngine_MPP_TPT
    {
        /// <summary>
        /// Shared tester communication object, handed to every script instance this engine creates.
        /// </summary>
        private QI_TesterCommCfg ObjCommunication = null;
        public QiTestEngine_MPP_TPT()
        {
            ObjCommunication = QI_TesterCommCfg.GetTesterCommCfgObject();
        }
        /// <summary>
        /// Single-run path: each selected case is executed and validated on its own. This path has
        /// no completed-status skip, no optimum-coil check and no V2.1 script substitution. Results
        /// are written into each TestCaseDetails, and retValue stays false on every path.
        /// </summary>
        public bool ExecuteQiTestcases()
        {
            bool retValue = false;
            try
            {

                for (int idx = 0; idx < CommonHelper.sortedTestcasesWrtPosition.Count; idx++)
                {
                    TestCaseDetails testObj = CommonHelper.sortedTestcasesWrtPosition[idx];
                    if (testObj.IsSelected)
                    {
                        // Cleared before every test so eye-plot reading starts off unless the
                        // script turns it on.
                        EnableEyePlotDataRead = false;
                        string mppGrp = AppFrameWork.EnumHelper.GetTestGroupEnum(testObj.TestCaseEnum);
                        Assembly AssemObj = Assembly.GetExecutingAssembly();
                        // Looks up a type in the executing assembly whose simple name equals the
                        // group string and takes the first match. If nothing matches, the case
                        // gets no result and no status change.
                        Type testScriptobj = AssemObj.GetTypes().FirstOrDefault(t => t.Name == mppGrp);

                        if (testScriptobj != null)
                        {
                            CommonHelper.IsSkip_testCase = false;
                            // The cast throws if the matched type does not implement iTestCase.
                            // The catch below then ends the whole loop.
                            iTestCase testCase = (iTestCase)Activator.CreateInstance(testScriptobj);
                            ObjCommunication.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                            testCase.ObjComm = ObjCommunication;
                            testCase.testCase = testObj;
                            QIHelper.CurrentShortTestCaseName = EnumHelper.GetTestCaseShortNameFromEnum(testObj.TestCaseEnum);
                            StatusWindow.Clearresults();
                            ObjCommunication.UpdatetestCurrentStep("Test: " + testObj.TestId + ": Started");
                            // The profile comes from the default value attached to the test enum
                            // member. Only MPP cases are executed; any other profile is recorded
                            // as an Error result.
                            SupportedPowerProfile profileInUse = (SupportedPowerProfile)EnumHelper.GetEnumDefaultValue(testObj.TestCaseEnum);
                            if (profileInUse == SupportedPowerProfile.MPP)
                            {
                                string PositionInfo_MPP = CommonHelper.GetPositionInfo_MPP(testObj.TestCaseEnum);
                                // The operator is prompted only on the first test, or when the
                                // coil position differs from the previous test's. PrevPosition is
                                // static, so the comparison carries over between calls.
                                if (string.IsNullOrEmpty(CommonHelper.PrevPosition))
                                {
                                    CommonHelper.PrevPosition = PositionInfo_MPP;
                                    ObjCommunication.ShowMessage_Place_and_remove("Adjust the position of the coil to " + PositionInfo_MPP, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK);
                                }
                                else
                                {
                                    if (CommonHelper.PrevPosition != PositionInfo_MPP)
                                    {
                                        CommonHelper.PrevPosition = PositionInfo_MPP;
                                        ObjCommunication.ShowMessage_Place_and_remove("Adjust the position of the coil to " + PositionInfo_MPP, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK);
                                    }
                                }

                                CommonHelper.TestStartTime = DateTime.Now;
                                // Resets the firmware API state before each script run.
                                ObjCommunication.fWApiResets(false);
                                testCase.ExecuteTestcase();
                                CommonHelper.TestStopTime = DateTime.Now;
                                // When validation is skipped, the status is still set to COMPLETED
                                // below, but no result is derived.
                                if (!QIHelper.test_Skipvalidation)
                                {
                                    bool valStatus = false;
                                    // Only the first validation helper is used. A null or empty
                                    // list leaves valStatus false, so no validation runs.
                                    if (testCase.qIvalidationhelpers?.Count > 0)
                                        valStatus = testCase.ObjComm.obj_MPPhelper.UpdateTestCaseValParams(testObj, testCase.qIvalidationhelpers[0]);
                                    if (valStatus)
                                    {
                                        testCase.ObjComm.obj_MPPhelper.ValidateCommonCheck(testObj, testCase);
                                        testCase.ValidateTest();
                                        // Each selected entry in the result's TestList is folded
                                        // into the overall result through UpdateTestResult.
                                        for (int m = 0; m < testObj.TestResultObject.TestList.Count; m++)
                                        {
                                            if (testObj.TestResultObject.TestList[m].m_IsSelected)
                                                testObj.TestResultObject.UpdateTestResult(testObj.TestResultObject.TestList[m].TestResult);
                                        }
                                    }
                                }
                                testObj.TestExecutionStatus = TestRunningStatus.COMPLETED;

                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                                testObj.TestResultObject.UpdateTestDesc("Test case is not supported for :" + profileInUse.ToString() + " Power Profile");
                            }
                            // The decoder-version flag applies to a single test and is cleared
                            // after each one.
                            if (QIHelper.update_MPPDecoderto_V2)
                                QIHelper.update_MPPDecoderto_V2 = false;

                            ObjCommunication.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);

                            // A stop request marks the current case Cancelled and leaves the loop.
                            // The remaining cases are left untouched.
                            if (CommonHelper.ForceStoptestCase)
                            {
                                testObj.TestResultObject.TestResult = TestResult.Cancelled;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception here ends the run for all remaining cases, not just the current
                // one.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QiTestEngine -> ExecuteQiTestcases()" + ex);
            }

            return retValue;
        }

        /// <summary>
        /// function for executing multi condition based test cases
        /// </summary>
        /// <returns></returns>
        public bool ExecuteQiMultiConditionTestCase()
        {
            bool retValue = false;
            try
            {
                for (int idx = 0; idx < CommonHelper.sortedTestcasesWrtPosition.Count; idx++)
                {
                    try
                    {
                        // Helper state is reset before each case, so flags from the previous case
                        // do not leak into it.
                        CommonHelper.Reset();
                        MPP_Helper.Reset();
                        TestCaseDetails testObj = CommonHelper.sortedTestcasesWrtPosition[idx];

                        if (!testObj.IsSelected)
                        {
                            continue;
                        }

                        // Cases already validated as sub-conditions of an earlier group run were
                        // set to COMPLETED there. Skipping them here avoids running the hardware
                        // sequence again.
                        if (testObj.TestExecutionStatus == TestRunningStatus.COMPLETED)
                        {
                            continue;
                        }

                        EnableEyePlotDataRead = false;
                        // Clears UI-facing QIHelper fields so the status display does not show the
                        // previous test's values.
                        ResetUIParams();

                        string mppGrp = EnumHelper.GetTestGroupEnum(testObj.TestCaseEnum);

                        string coilPosition = CommonHelper.GetPositionInfo_MPP(testObj.TestCaseEnum);
                        Assembly AssemObj = Assembly.GetExecutingAssembly();
                        Type testScriptobj = AssemObj.GetTypes().FirstOrDefault(t => t.Name == mppGrp);

                        // Updating MPP V2.1 test script
                        testScriptobj = UpdateTestScriptObjV21(mppGrp, AssemObj, testScriptobj);

                        if (testScriptobj != null)
                        {
                            iTestCase testCase = (iTestCase)Activator.CreateInstance(testScriptobj);
                            ObjCommunication.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                            testCase.ObjComm = ObjCommunication;
                            testCase.testCase = testObj;
                            if (MPP_Helper.isMultipleCondition)
                                testCase.testCase.TestGroup = TestGroup.MultipleCondition;
                            QIHelper.CurrentShortTestCaseName = EnumHelper.GetTestCaseShortNameFromEnum(testObj.TestCaseEnum);
                            StatusWindow.Clearresults();
                            ObjCommunication.UpdatetestCurrentStep("Test: " + testObj.TestId + ": Started");

                            SupportedPowerProfile profileInUse = (SupportedPowerProfile)EnumHelper.GetEnumDefaultValue(testObj.TestCaseEnum);
                            Dictionary<int, TestCaseDetails> multiCondTest = null;

                            #region Execute and Validate the test Case

                            if (profileInUse == SupportedPowerProfile.MPP)
                            {
                                // Without loaded optimum-coil data for this position, the case is
                                // not run and gets an Error result.
                                if (ObjCommunication.objhelper.ValidateOptimumCoilCheckForExecution(testObj.TestResultObject, coilPosition))
                                {

                                    if (string.IsNullOrEmpty(CommonHelper.PrevPosition))
                                    {
                                        CommonHelper.PrevPosition = coilPosition;
                                        ObjCommunication.ShowMessage_Place_and_remove("Adjust the position of the coil to " + coilPosition, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK);
                                    }
                                    else
                                    {
                                        if (CommonHelper.PrevPosition == coilPosition)
                                        {
                                        }
                                        else
                                        {
                                            CommonHelper.PrevPosition = coilPosition;
                                            ObjCommunication.ShowMessage_Place_and_remove("Adjust the position of the coil to " + coilPosition, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK);
                                        }
                                    }



                                    CommonHelper.TestStartTime = DateTime.Now;
                                    ObjCommunication.fWApiResets(false);
                                    // Folder name starts as the case's short name. For grouped
                                    // runs it is rewritten below.
                                    testCase.testCase.groupingFolderName = EnumHelper.GetTestCaseShortNameFromEnum(testCase.testCase.TestCaseEnum);
                                    // For grouped runs, this collects every selected case of the
                                    // same group at this position. It also publishes their
                                    // sub-condition bitmask and count through MPP_Helper for the
                                    // script to use.
                                    if (testCase.testCase.TestGroup == TestGroup.MultipleCondition)
                                    {
                                        multiCondTest = updateSubTestIdIfMultiCondition(testObj, mppGrp, coilPosition);
                                    }

                                    // Reads a host property into the per-subtest wait time.
                                    // Scripts multiply this value by the number of selected
                                    // subtests.
                                    Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC = (int)FWAppObj.FWHost.PropertyBag.GetPropertyValue((PropertyItem)99);
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Function, string.Format("{0} Test Execution Started", DateTime.Now));
                                    testCase.ExecuteTestcase();
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Function, string.Format("{0}  Test Execution Completed", DateTime.Now));
                                    CommonHelper.TestStopTime = DateTime.Now;
                                    if (!QIHelper.test_Skipvalidation)
                                    {
                                        int keyVal = 0;
                                        // The first entry the dictionary enumerates is treated as
                                        // the key for this case and removed. Whatever remains is
                                        // validated afterwards by valMultiCondTestCase from the
                                        // same capture.
                                        if (multiCondTest != null && multiCondTest.Count > 0)
                                        {
                                            keyVal = multiCondTest.FirstOrDefault().Key;
                                            multiCondTest.Remove(keyVal);

                                            // Group suffix counts this case plus the remaining
                                            // ones. With 3 collected entries, 2 remain after
                                            // removal, so counter = 1 + 2 = 3 and the suffix is
                                            // "Group_3_Tests". With 1 entry, nothing remains and
                                            // the suffix is "Group_1_Test".
                                            int counter = 1;
                                            string mppGroupName = $"Group_{counter}_Test";
                                            if (multiCondTest != null && multiCondTest.Count > 0)
                                            {
                                                counter += multiCondTest.Count;
                                                mppGroupName = $"Group_{counter}_Tests";
                                            }
                                            // The first "TC" plus digits token is found, and every
                                            // occurrence of it is removed. For example, "XTC7Y"
                                            // becomes "XY" and then "XYGroup_3_Tests".
                                            string subteststring = Regex.Match(testCase.testCase.groupingFolderName, "TC" + @"\d+").Value;
                                            if (!string.IsNullOrEmpty(subteststring))
                                                testCase.testCase.groupingFolderName = testCase.testCase.groupingFolderName.Replace(subteststring, "");
                                            testCase.testCase.groupingFolderName += mppGroupName;
                                        }
                                        else
                                            keyVal = -1;
                                        bool valStatus = false;
                                        if (testCase.qIvalidationhelpers?.Count > 0)
                                            valStatus = testCase.ObjComm.obj_MPPhelper.UpdateTestCaseValParams(testObj, testCase.qIvalidationhelpers[0], keyVal);
                                        if (valStatus)
                                        {
                                            testCase.ObjComm.obj_MPPhelper.ValidateCommonCheck(testObj, testCase);
                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Function, string.Format("{0} Test Validation Started", DateTime.Now));
                                            ValidateTestCase(testObj, testCase);
                                            testObj.TestExecutionStatus = TestRunningStatus.COMPLETED;
                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Function, string.Format("{0} Test Validation Completed", DateTime.Now));
                                            // The remaining sub-condition cases are validated only
                                            // after this case's validation has succeeded.
                                            if (testCase.testCase.TestGroup == TestGroup.MultipleCondition && multiCondTest.Count > 0)
                                            {
                                                valMultiCondTestCase(testObj, testCase, multiCondTest);
                                            }
                                        }
                                        else
                                        {
                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} => NOT Implemented", testObj.TestCaseEnum));
                                        }

                                        // An NA additional result overrides this case's result and
                                        // description. It is also copied to every remaining
                                        // sub-condition case, which marks them completed.
                                        if (MPP_Helper.AddTionalQITestResult.TestResult == TestResult.NA)
                                        {
                                            testObj.TestResultObject.TestResult = MPP_Helper.AddTionalQITestResult.TestResult;
                                            testObj.TestResultObject.TestDesc = MPP_Helper.AddTionalQITestResult.TestDesc;
                                            if (testCase.testCase.TestGroup == TestGroup.MultipleCondition && multiCondTest.Count > 0)
                                            {
                                                valMultiCondTestCaseNA(testObj, multiCondTest);
                                            }
                                        }
                                        // The group break description is cleared after each case
                                        // so the next case starts empty.
                                        MPP_Helper.GrpExecBreakDesc = "";
                                    }
                                }
                                else
                                {
                                    // coil is not optimum to execute the test case
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                                    testObj.TestResultObject.UpdateTestDesc("Optimum coil data was not loaded, Please run optimum position then run the test case.");
                                }
                                // Set whether or not the optimum check passed, so the case is not
                                // picked up again in this loop.
                                testObj.TestExecutionStatus = TestRunningStatus.COMPLETED;
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                                testObj.TestResultObject.UpdateTestDesc("Test case is not supported for :" + profileInUse.ToString() + " Power Profile");
                            }
                            #endregion
                            if (QIHelper.update_MPPDecoderto_V2)
                                QIHelper.update_MPPDecoderto_V2 = false;
                            // Remaining sub-condition cases are passed to the end-of-test log
                            // together with the main case.
                            List<TestCaseDetails> testCases = null;
                            if (multiCondTest != null)
                            {
                                testCases = multiCondTest.Values.ToList();
                            }

                            ObjCommunication.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj, testCases);
                            // A stop request marks the current case Error and leaves the loop.
                            // Note that the single-run path uses Cancelled here instead.
                            if (CommonHelper.ForceStoptestCase)
                            {
                                testObj.TestResultObject.TestResult = TestResult.Error;
                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Only this case is abandoned. The loop continues with the next index.
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Issue on Mutli test Execution -> " + System.Reflection.MethodBase.GetCurrentMethod().Name + ex);

                    }
                }
                ModuleHelperTPT.KestTestExecuted = true;
            }
            catch (Exception ex)
            {
                ModuleHelperTPT.KestTestExecuted = true;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QiTestEngine -> ExecuteQiTestcases()" + ex);
            }

            return retValue;
        }

        /// <summary>
        /// Update test script object if MPPV21 over V1.3.4
        /// </summary>
        /// <param name="mppGrp"></param>
        /// <param name="AssemObj"></param>
        /// <param name="testScriptobj"></param>
        /// <returns></returns>
        static Type UpdateTestScriptObjV21(string mppGrp, Assembly AssemObj, Type testScriptobj)
        {
            if (StaticHelpers.VerifyMPPCertification(DutProfile.CertificationReference, QIHelper.QIAppmodeTPT, DutProfile.CertificationReference, QIAppMode.ReservedMPP3__CertModePC1_FD_MPP3__PC1, CoilType.NotUsed, CoilType.NotUsed))
            {
                if (Constants_MPP_TPT.MPPV21EnabledCases.Contains(mppGrp))
                {
                    if (mppGrp == "TD_12_2_5_MPP_PRX_FOD_RESPONSE_VALID_DEVICE_EXT_SS" && StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT, QIAppMode.PRx_CertModePRx_FOD, DutProfile.PRx, QIAppMode.PRx_CertModePRx_FOD, CoilType.NotUsed, CoilType.NotUsed))
                    {
                    }
                    else
                    {
                        testScriptobj = AssemObj.GetTypes().FirstOrDefault(t => t.Name == mppGrp && t.Namespace.Contains("MPPTestcasesV2_1"));
                    }
                }
            }
            return testScriptobj;
        }

        /// <summary>
        /// Clears QIHelper fields shown in the UI, so one test's values do not carry into the next.
        /// </summary>
        private void ResetUIParams()
        {
            QIHelper.PLAPowParams = "";
            QIHelper.additionalInfoRpp = "";
            QIHelper.IsDutdetected = false;
            QIHelper.IsTimerReq = false;
        }




        #region MULTI CONDITION REGION

        /// <summary>
        /// Validates each remaining sub-condition case without running the hardware again. For each
        /// one, it creates a new instance of the parent's group script and gives it a validation
        /// helper built from the messages captured during the parent's run. It then validates using
        /// that sub-condition's key.
        /// </summary>
        private void valMultiCondTestCase(TestCaseDetails testObj, iTestCase testCase, Dictionary<int, TestCaseDetails> multiCondTestListwithCondKey)
        {
            try
            {
                foreach (KeyValuePair<int, TestCaseDetails> item in multiCondTestListwithCondKey)
                {
                    TestCaseDetails randTestCase = item.Value;
                    CommonHelper.PresentExecuTestEnum = randTestCase.TestCaseEnum;
                    randTestCase.TestExecutionStatus = TestRunningStatus.InProgress;
                    // The group comes from the parent case's enum, so every subtest is validated
                    // by the parent's script class.
                    string multiMppGrp = EnumHelper.GetTestGroupEnum(testObj.TestCaseEnum);
                    Assembly AssemObj = Assembly.GetExecutingAssembly();
                    Type testScriptobj = AssemObj.GetTypes().FirstOrDefault(t => t.Name == multiMppGrp);
                    testScriptobj = UpdateTestScriptObjV21(multiMppGrp, AssemObj, testScriptobj);
                    if (testScriptobj != null)
                    {
                        CoilType currentRefCoil = CoilType.NoNotificationRPP;
                        // The new instance's ObjComm and helper list come from its own
                        // constructor. This code adds to the list, so the constructor must
                        // initialise it.
                        iTestCase testCaseNew = (iTestCase)Activator.CreateInstance(testScriptobj);
                        testCaseNew.testCase = randTestCase;
                        // All subtests share the parent's grouped folder name.
                        testCaseNew.testCase.groupingFolderName = testObj.groupingFolderName;
                        testCaseNew.qIvalidationhelpers.Add(new QIvalidationhelper(testCase.ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TC_CP_RP_Ref, currentRefCoil));
                        bool valStatus = false;
                        if (testCaseNew.qIvalidationhelpers?.Count > 0)
                            valStatus = testCase.ObjComm.obj_MPPhelper.UpdateTestCaseValParams(randTestCase, testCaseNew.qIvalidationhelpers[0], item.Key);
                        if (valStatus)
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Function, string.Format("{0} SubTest {1} Validation Started", DateTime.Now, item.Key));
                            testCase.ObjComm.obj_MPPhelper.ValidateCommonCheck(randTestCase, testCaseNew);
                            ValidateTestCase(randTestCase, testCaseNew);
                            randTestCase.TestExecutionStatus = TestRunningStatus.COMPLETED;
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Function, string.Format("{0} SubTest {1} Validation Completed", DateTime.Now, item.Key));
                        }

                        // An NA additional result is appended to the subtest's results as an extra
                        // test entry; it does not replace them.
                        if (MPP_Helper.AddTionalQITestResult.TestResult == TestResult.NA)
                        {
                            randTestCase.TestResultObject.AddTest(MPP_Helper.AddTionalQITestResult);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QiTestEngine -> valMultiCondTestCase()" + ex);
            }
        }

        /// <summary>
        /// Used when the parent run ended as NA. Copies the NA result and description onto each
        /// remaining subtest and marks it completed. No V2.1 substitution is done here, and nothing
        /// is set if the group type is not found.
        /// </summary>
        private void valMultiCondTestCaseNA(TestCaseDetails testObj, Dictionary<int, TestCaseDetails> multiCondTestListwithCondKey)
        {
            try
            {
                foreach (KeyValuePair<int, TestCaseDetails> item in multiCondTestListwithCondKey)
                {
                    TestCaseDetails randTestCase = item.Value;
                    CommonHelper.PresentExecuTestEnum = randTestCase.TestCaseEnum;
                    randTestCase.TestExecutionStatus = TestRunningStatus.InProgress;
                    string multiMppGrp = EnumHelper.GetTestGroupEnum(testObj.TestCaseEnum);
                    Assembly AssemObj = Assembly.GetExecutingAssembly();
                    Type testScriptobj = AssemObj.GetTypes().FirstOrDefault(t => t.Name == multiMppGrp);
                    if (testScriptobj != null)
                    {
                        iTestCase testCaseNew = (iTestCase)Activator.CreateInstance(testScriptobj);
                        testCaseNew.testCase = randTestCase;
                        // testCaseNew.testCase is randTestCase itself, so this assignment gives
                        // the subtest the parent's folder name.
                        testCaseNew.testCase.groupingFolderName = testObj.groupingFolderName;

                        if (MPP_Helper.AddTionalQITestResult.TestResult == TestResult.NA)
                        {
                            randTestCase.TestResultObject.TestResult = MPP_Helper.AddTionalQITestResult.TestResult;
                            randTestCase.TestResultObject.TestDesc = MPP_Helper.AddTionalQITestResult.TestDesc;
                            randTestCase.TestExecutionStatus = TestRunningStatus.COMPLETED;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QiTestEngine -> valMultiCondTestCase()" + ex);
            }
        }

        /// <summary>
        /// function return dictionary of subtest which selected for current mutliple condition based test case execution
        /// </summary>
        /// <param name="mppGrp"></param>
        /// <param name="coilPosition"></param>
        /// <returns></returns>
        private Dictionary<int, TestCaseDetails> updateSubTestIdIfMultiCondition(TestCaseDetails testObj, string mppGrp, string coilPosition)
        {
            Dictionary<int, TestCaseDetails> multiCondTestListKeyValue = new Dictionary<int, TestCaseDetails>();
            try
            {
                int subId = 0;
                int noOfTestCaseSelectedForConditionExec = 0;
                // Also tags each collected case as MultipleCondition, which changes how it is
                // handled when the outer loop reaches it.
                List<TestCaseDetails> multiCondTestCore = CommonHelper.sortedTestcasesWrtPosition.FindAll(x => x.TestCaseEnum.ToString().Contains(mppGrp));
                foreach (TestCaseDetails tc in multiCondTestCore)
                {
                    if (!tc.IsSelected)
                        continue;
                    string multiCondPos = CommonHelper.GetPositionInfo_MPP(tc.TestCaseEnum);
                    if (coilPosition != multiCondPos)
                        continue;

                    int subTestId = MPP_Helper.GetSubCondForTestEnum(tc.TestCaseEnum);
                    subId |= 1 << subTestId;
                    tc.TestGroup = TestGroup.MultipleCondition;

                    // Multi condition based test case add existing dictionary for validation once completed
                    multiCondTestListKeyValue.Add(subTestId, tc);
                    noOfTestCaseSelectedForConditionExec++;
                }
                multiCondTestCore.Remove(testObj);
                MPP_Helper.noOfTestCaseSel = noOfTestCaseSelectedForConditionExec;
                MPP_Helper.subTestId = subId;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QiTestEngine -> updateSubTestIdIfMultiCondition()" + ex);
            }
            return multiCondTestListKeyValue;
        }


        /// <summary>
        /// Runs the script's own validation first. It then folds each selected TestList entry's
        /// result into the overall result of the given case.
        /// </summary>
        private void ValidateTestCase(TestCaseDetails testObj, iTestCase testCase)
        {
            testCase.ValidateTest();
            for (int i = 0; i < testObj.TestResultObject.TestList.Count; i++)
            {
                if (testObj.TestResultObject.TestList[i].m_IsSelected)
                    testObj.TestResultObject.UpdateTestResult(testObj.TestResultObject.TestList[i].TestResult);
            }
        }

        #endregion
    }


}
