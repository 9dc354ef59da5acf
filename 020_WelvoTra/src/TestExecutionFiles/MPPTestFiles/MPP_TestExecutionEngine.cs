using AppFrameWork;
using ElteNor;
using WelvoTra.MPP_Development;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles
{
    /// <summary>
    /// Runs the selected MPP test cases of the TPT modes in their position-sorted order: it finds
    /// the test class by its namespace, asks the operator to move the coil when the position
    /// changes, executes the test and validates it, sub-conditions included.
    /// </summary>
    public class MPP_TestExecutionEngine
    {
        private QI_TesterCommCfg ObjCommunication = null;

        /// <summary>
        /// Spec-version folders of the MPP test classes, newest first; a test class is taken from
        /// the selected version or the nearest older one that has it.
        /// </summary>
        private static readonly List<QIAppMode> versionWisePriority = new List<QIAppMode>
            { QIAppMode.MPP_V2_3_1, QIAppMode.MPP_V2_2_1, QIAppMode.MPP_V2_2, QIAppMode.MPP_V2_1, QIAppMode.MPP };

        public MPP_TestExecutionEngine()
        {
            ObjCommunication = QI_TesterCommCfg.GetTesterCommCfgObject();
        }

        /// <summary>
        /// Always returns false; the outcome goes into each test's result object. One failing test
        /// is logged and the run goes on with the next; a forced stop ends the run after the
        /// current test.
        /// </summary>
        public bool ExecuteQiMultiConditionTestCase()
        {
            bool retValue = false;
            try
            {
                for (int idx = 0; idx < CommonHelper.sortedTestcasesWrtPosition.Count; idx++)
                {
                    try
                    {
                        TestCaseDetails testObj = CommonHelper.sortedTestcasesWrtPosition[idx];
                        // Sub-conditions validated with an earlier test are already Completed.
                        if (!testObj.IsSelected || testObj.TestExecutionStatus == TestRunningStatus.COMPLETED)
                            continue;

                        ResetToDefaultsBeforeTC_Starts();

                        string mppGrp = EnumHelper.GetTestGroupEnum(testObj.TestCaseEnum);
                        string coilPosition = CommonHelper.GetPositionInfo_MPP(testObj.TestCaseEnum);
                        Type type = GetExpectedCompleteClassNamewithnamespace(testObj, mppGrp);
                        // A test without a class for its spec version is passed over.
                        if (type == null)
                            continue;

                        TCExecutionAbstract testCase = (TCExecutionAbstract)Activator.CreateInstance(type);
                        testCase.testCase = testObj;
                        ObjCommunication.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                        // Set by the test class's own constructor, so read after CreateInstance.
                        if (MPP_Helper.isMultipleCondition)
                            testCase.testCase.TestGroup = TestGroup.CommonMultiCondition;
                        QIHelper.CurrentShortTestCaseName = EnumHelper.GetTestCaseShortNameFromEnum(testObj.TestCaseEnum);
                        StatusWindow.Clearresults();
                        ObjCommunication.UpdatetestCurrentStep("Test: " + testObj.TestId + ": Started");

                        SupportedPowerProfile profileInUse = (SupportedPowerProfile)EnumHelper.GetEnumDefaultValue(testObj.TestCaseEnum);
                        Dictionary<int, TestCaseDetails> multiCondTest = null;

                        if (ObjCommunication.GettestCaseSupprotStatus(profileInUse))
                        {
                            if (ObjCommunication.objhelper.ValidateOptimumCoilCheckForExecution(testObj.TestResultObject, coilPosition) || AppController.ignoreOCPPosition)
                            {
                                // The prompt appears for the first test and then only when the
                                // position changes.
                                if (string.IsNullOrEmpty(CommonHelper.PrevPosition) || CommonHelper.PrevPosition != coilPosition)
                                {
                                    CommonHelper.PrevPosition = coilPosition;
                                    ObjCommunication.ShowMessage_Place_and_remove("Adjust the position of the coil to " + coilPosition, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK);
                                }

                                CommonHelper.TestStartTime = DateTime.Now;
                                ObjCommunication.fWApiResets(false);
                                testCase.testCase.groupingFolderName = EnumHelper.GetTestCaseShortNameFromEnum(testObj.TestCaseEnum);
                                // Must run before ExecuteTestcase: it sets the sub-test bitmask the
                                // test sends to the tester.
                                if (testCase.testCase.TestGroup == TestGroup.CommonMultiCondition)
                                    multiCondTest = ModuleHelperTPT.UpdateSubTestIdIfMultiCondition(testObj, mppGrp, coilPosition);

                                Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC = (int)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.ExpectedTimeForPowerStablization);
                                testCase.PreExecutionCheck();
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ModuleDebugMode, string.Format("{0} Test Execution Started", DateTime.Now));
                                testCase.ExecuteTestcase();
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ModuleDebugMode, string.Format("{0}  Test Execution Completed", DateTime.Now));
                                CommonHelper.TestStopTime = DateTime.Now;

                                if (!QIHelper.test_Skipvalidation)
                                {
                                    int firstKey = -1;
                                    if (multiCondTest != null && multiCondTest.Count > 0)
                                    {
                                        // The first sub-condition is this run; the others are
                                        // validated afterwards on the same messages.
                                        firstKey = multiCondTest.FirstOrDefault().Key;
                                        multiCondTest.Remove(firstKey);
                                    }
                                    CommonHelper.IsTestcaseEnteredValidation = true;
                                    ValidateTestCase(testObj, testCase, firstKey);

                                    if (testCase.testCase.TestGroup == TestGroup.CommonMultiCondition && multiCondTest?.Count > 0)
                                        ValMultiCondTestCase(testObj, testCase, multiCondTest);

                                    // A NotApplicable result from the helper overrides the
                                    // validation and applies to the remaining sub-conditions.
                                    if (MPP_Helper.AddTionalQITestResult.TestResult == TestResult.NA)
                                    {
                                        testObj.TestResultObject.TestResult = MPP_Helper.AddTionalQITestResult.TestResult;
                                        testObj.TestResultObject.TestDesc = MPP_Helper.AddTionalQITestResult.TestDesc;
                                        if (multiCondTest != null)
                                        {
                                            foreach (TestCaseDetails subTest in multiCondTest.Values)
                                            {
                                                subTest.TestResultObject.TestResult = MPP_Helper.AddTionalQITestResult.TestResult;
                                                subTest.TestResultObject.TestDesc = MPP_Helper.AddTionalQITestResult.TestDesc;
                                                subTest.TestExecutionStatus = TestRunningStatus.COMPLETED;
                                            }
                                        }
                                    }
                                    MPP_Helper.GrpExecBreakDesc = "";
                                }
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                                testObj.TestResultObject.UpdateTestDesc("Optimum coil data was not loaded, Please run optimum position then run the test case.");
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                            testObj.TestResultObject.UpdateTestDesc("Test case is not supported for :" + profileInUse.ToString() + " Power Profile");
                        }
                        // Completed on every path, so the test is not run again in this run.
                        testObj.TestExecutionStatus = TestRunningStatus.COMPLETED;
                        if (QIHelper.update_MPPDecoderto_V2)
                            QIHelper.update_MPPDecoderto_V2 = false;

                        ObjCommunication.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj, multiCondTest?.Values.ToList());
                        if (CommonHelper.ForceStoptestCase)
                        {
                            testObj.TestResultObject.TestResult = TestResult.Error;
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "MPP_TestExecutionEngine -> ExecuteQiMultiConditionTestCase()" + ex);
                    }
                }
                ModuleHelperTPT.KestTestExecuted = true;
            }
            catch (Exception ex)
            {
                ModuleHelperTPT.KestTestExecuted = true;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "MPP_TestExecutionEngine -> ExecuteQiMultiConditionTestCase()" + ex);
            }
            return retValue;
        }

        /// <summary>
        /// The class is "&lt;spec version&gt;.&lt;chapter&gt;.&lt;group or enum name&gt;" under
        /// WelvoTra.TestExecutionFiles.MPPTestFiles; when the selected version has none, the older
        /// versions are tried in turn. Null when no version has it.
        /// </summary>
        public Type GetExpectedCompleteClassNamewithnamespace(TestCaseDetails testObj, string mppgrp)
        {
            string genericNameSpace = "WelvoTra.TestExecutionFiles.MPPTestFiles.";
            string cntname = mppgrp != "" ? mppgrp : testObj.TestCaseEnum.ToString();
            QIAppMode selectedVersion = testObj.TestDetailsfromSpecVersion.SelectedSpecVersion;
            var chapter = testObj.TestDetailsfromSpecVersion._chapter;

            Type type = Type.GetType(genericNameSpace + selectedVersion + "." + chapter + "." + cntname);
            if (type == null)
            {
                foreach (QIAppMode qIAppMode in versionWisePriority.SkipWhile(v => v != selectedVersion))
                {
                    type = Type.GetType(genericNameSpace + qIAppMode + "." + chapter + "." + cntname);
                    if (type != null)
                        break;
                }
            }
            return type;
        }

        /// <summary>
        /// Clears the shared test state, so flags and results of the previous test do not carry
        /// over. Returns false when a forced stop is pending.
        /// </summary>
        public bool ResetToDefaultsBeforeTC_Starts()
        {
            bool stopRequested = CommonHelper.ForceStoptestCase;
            CommonHelper.Reset();
            MPP_Helper.Reset();
            CommonHelper.IsTestcaseEnteredValidation = false;
            QIHelper.PLAPowParams = "";
            QIHelper.additionalInfoRpp = "";
            QIHelper.IsDutdetected = false;
            QIHelper.IsTimerReq = false;
            return !stopRequested;
        }

        /// <summary>
        /// Returns false when the tester halted the test (a Halt assertion inside the test's
        /// window): the test then gets an incomplete result with the halt reason and is not
        /// validated further.
        /// </summary>
        public static bool TestHaltCheck(TestCaseDetails testObj, TCExecutionAbstract testCase)
        {
            bool noHalt = true;
            try
            {
                QIvalidationhelper qiPktData = testCase.qIvalidationhelpers?.FirstOrDefault();
                if (qiPktData?.tcParams?.TestStartAssertion != null)
                {
                    int startInd = qiPktData.tcParams.TestStartAssertion.iMsgInd;
                    int stopInd = qiPktData.tcParams.TestStopInd;
                    AssersionMsg haltAssertion = qiPktData.FWassersionMsgs.Find(x => x.iMsgInd > startInd && x.iMsgInd <= stopInd && x.testStatus == TestStatus.Test_Halt);
                    if (haltAssertion != null)
                    {
                        QITestResult haltResult = new QITestResult("Verify test execution", 0);
                        testCase.ObjComm.obj_MPPhelper.UpdateTestHaltReason(haltResult, qiPktData, "Test case halted in PTx");
                        testObj.TestResultObject.AddTest(haltResult, true);
                        testObj.TestResultObject.UpdateTestResult(haltResult.TestResult);
                        noHalt = false;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "MPP_TestExecutionEngine -> TestHaltCheck()" + ex);
            }
            return noHalt;
        }

        /// <summary>
        /// Takes the test window for the sub-condition, runs the common MPP checks and the test's
        /// own validation, then folds every selected sub-result into the overall result.
        /// </summary>
        private void ValidateTestCase(TestCaseDetails testObj, TCExecutionAbstract testCase, int testCnd)
        {
            bool valStatus = false;
            if (testCase.qIvalidationhelpers?.Count > 0)
                valStatus = testCase.ObjComm.obj_MPPhelper.UpdateTestCaseValParams(testObj, testCase.qIvalidationhelpers[0], testCnd);
            if (valStatus && TestHaltCheck(testObj, testCase))
            {
                testCase.PreValidationCheck();
                CoilType testCoilType = AppFrameWork.DataBaseInfo.DBHelper.GetDBInfoFromEnum(testObj.m_TestCaseEnum, TestCaseAttributes.StresscheckType);
                // Short-PA and RCV post-cert tests on these coil types use the 2.2 helper.
                if (StaticHelpers.VerifyMPPCertification(DutProfile.NONE, QIHelper.QIAppmodeTPT, DutProfile.NONE, QIAppMode.MPP_Post_Cert_Short_PA, testCoilType, CoilType.ShortNonRecharging) ||
                    StaticHelpers.VerifyMPPCertification(DutProfile.NONE, QIHelper.QIAppmodeTPT, DutProfile.NONE, QIAppMode.MPP_Post_Cert_Test_RCV, testCoilType, CoilType.ShortNonRecharging) ||
                    StaticHelpers.VerifyMPPCertification(DutProfile.NONE, QIHelper.QIAppmodeTPT, DutProfile.NONE, QIAppMode.MPP_Post_Cert_Test_RCV, testCoilType, CoilType.ResonanceLockingLoss))
                    testCase.ObjComm.obj_MPPhelper_2_2.ValidateCommonCheck(testObj, testCase);
                else
                    testCase.ObjComm.obj_MPPhelper.ValidateCommonCheck(testObj, testCase);
                testCase.ValidateTest();
            }
            for (int i = 0; i < testObj.TestResultObject.TestList.Count; i++)
            {
                if (testObj.TestResultObject.TestList[i].m_IsSelected)
                    testObj.TestResultObject.UpdateTestResult(testObj.TestResultObject.TestList[i].TestResult);
            }
            testObj.TestExecutionStatus = TestRunningStatus.COMPLETED;
        }

        /// <summary>
        /// Validates each remaining sub-condition on the messages the main run captured, each with
        /// a fresh instance of the test class; no new capture is made.
        /// </summary>
        private void ValMultiCondTestCase(TestCaseDetails testObj, TCExecutionAbstract testCase, Dictionary<int, TestCaseDetails> multiCondTestListwithCondKey)
        {
            try
            {
                foreach (KeyValuePair<int, TestCaseDetails> item in multiCondTestListwithCondKey)
                {
                    TestCaseDetails subTest = item.Value;
                    CommonHelper.PresentExecuTestEnum = subTest.TestCaseEnum;
                    subTest.TestExecutionStatus = TestRunningStatus.InProgress;
                    TCExecutionAbstract subTestCase = (TCExecutionAbstract)Activator.CreateInstance(testCase.GetType());
                    subTestCase.testCase = subTest;
                    subTestCase.testCase.groupingFolderName = testObj.groupingFolderName;
                    subTestCase.qIvalidationhelpers.Add(new QIvalidationhelper(testCase.ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.SubTest0, subTest.TestResultObject.TestCoilType));
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ModuleDebugMode, string.Format("{0} SubTest {1} Validation Started", DateTime.Now, item.Key));
                    ValidateTestCase(subTest, subTestCase, item.Key);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ModuleDebugMode, string.Format("{0} SubTest {1} Validation Completed", DateTime.Now, item.Key));
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "MPP_TestExecutionEngine -> ValMultiCondTestCase()" + ex);
            }
        }
    }
}
