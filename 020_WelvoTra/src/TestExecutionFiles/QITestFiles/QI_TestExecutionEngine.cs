/*
 * Runs the selected compliance test cases one after another, in the order of
 * CommonHelper.sortedTestcasesWrtCoil, skipping any already COMPLETED. For each case it resets
 * shared state, resolves the test class for the chosen spec version by reflection, checks the
 * optimum coil position, and prompts the operator for coil and position changes. It then runs
 * ExecuteTestcase on a fresh TCExecutionAbstract instance and validates the captured messages. For
 * multi-condition cases, the first condition is validated in the main flow and the rest in
 * valMultiCondTestCase. positionCheck is shared between the main loop and positionUpdate, so a
 * position prompt is not shown twice in a row with the same text.
 */
using AppFrameWork;
using ElteNor;
using Newtonsoft.Json.Linq;
using WelvoTra.TestExecutionFiles.QITestFiles.CommonTCHelperClasses;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using static AppFrameWork.EnumHelper;

namespace WelvoTra.TestExecutionFiles.QITestFiles
{
    public class QI_TestExecutionEngine
    {
        private QI_TesterCommCfg ObjCommunication = null;
        /// <summary>
        /// Test cases (PT_001, PT_016) for which updateValidationHelper is not called before
        /// validation.
        /// </summary>
        private List<ComplianceTestEnum> mppBppTests = new List<ComplianceTestEnum>()
        {
                  ComplianceTestEnum.PT_001,
                  ComplianceTestEnum.PT_016
        };
        /// <summary>
        /// Text of the last position prompt shown; an empty string means no prompt has been shown
        /// for the current coil. positionUpdate compares against it to avoid repeating a dialog,
        /// and the main loop clears or pre-fills it on coil changes.
        /// </summary>
        private string positionCheck  = "";
        public QI_TestExecutionEngine()
        {
            // Same factory call that TCExecutionAbstract's constructor uses, so the engine and
            // each test instance reach the tester through an object obtained the same way.
            ObjCommunication = QI_TesterCommCfg.GetTesterCommCfgObject();
        }

        #region QI Multi condition test case execution

        public bool ExecuteQiMultiConditionTestCaseV201()
        {
            bool result = false;
            try
            {
                for (int i = 0; i < CommonHelper.sortedTestcasesWrtCoil.Count; i++)
                {
                    var testObjFirstSelTC = CommonHelper.sortedTestcasesWrtCoil[i];
                    // A test whose status is COMPLETED is skipped. Status is set to COMPLETED
                    // further down even when the test errors, so a rerun picks a case again only
                    // after its status is reset elsewhere.
                    if ((testObjFirstSelTC.IsSelected && testObjFirstSelTC.TestExecutionStatus != TestRunningStatus.COMPLETED))
                    {
                        // A false return means a force stop was requested, which ends the whole
                        // run rather than just this case.
                        if (!ResetToDefaultsBeforeTC_Starts())
                            break;

                        string MPPGrpName = EnumHelper.GetTestGroupEnum(testObjFirstSelTC.TestCaseEnum);

                        // If no class is found for any applicable version, nothing else happens
                        // for this case: no result, no status change and no log entry.
                        Type expectedClassWithNamespace = GetExpectedCompleteClassNamewithnamespace(testObjFirstSelTC, MPPGrpName);

                        if (expectedClassWithNamespace != null)
                        {
                            TCExecutionAbstract testObj =
                                (TCExecutionAbstract)Activator.CreateInstance(expectedClassWithNamespace);

                            testObj.testCase = testObjFirstSelTC;

                            // Breaks out of the whole loop only when the operator acknowledges the
                            // missing-optimum-data dialog; that method has already marked the case
                            // as Error.
                            if (!ValidationWithOptimumPositionCheck(testObjFirstSelTC))
                                break;

                            ObjCommunication.DebugLogging(testObjFirstSelTC.DisplayName, true, DateTime.Now.ToLongTimeString(), testObjFirstSelTC);                            

                            // In a multi-condition run every case is switched to the
                            // CommonMultiCondition group. That group is what later triggers
                            // sub-test ID expansion and valMultiCondTestCase.
                            if (MPP_Helper.isMultipleCondition)
                                testObj.testCase.TestGroup = TestGroup.CommonMultiCondition;

                            QIHelper.CurrentShortTestCaseName = EnumHelper.GetTestCaseShortNameFromEnum(testObjFirstSelTC.TestCaseEnum);
                            StatusWindow.Clearresults();
                            ObjCommunication.UpdatetestCurrentStep("Test: " + testObjFirstSelTC.TestId + ": Started");


                            SupportedPowerProfile supprotrAsPowerProfile = (SupportedPowerProfile)EnumHelper.GetEnumDefaultValue(testObjFirstSelTC.TestCaseEnum);

                            Dictionary<int, TestCaseDetails> multiCondTestListwithCondKey = null;

                            // The case must be supported for its power profile, and must either
                            // have optimum-coil data or run with ignoreOCPPosition set. Otherwise
                            // it skips execution and is marked Error with instructions to redo
                            // positioning.
                            if (ObjCommunication.GettestCaseSupprotStatus(supprotrAsPowerProfile) &&
                                (ObjCommunication.objhelper.ValidateOptimumCoilCheckForExecution(testObjFirstSelTC.TestResultObject)
                                || AppController.ignoreOCPPosition))
                            {
                                CommonHelper.TestStartTime = DateTime.Now;

                                // A change of coil type since the last prompted case resets the
                                // pop-up flags and forgets the last position prompt, so the next
                                // positionUpdate shows its dialog again.
                                if (!(CommonHelper.PrevCoilType == testObjFirstSelTC.TestResultObject.TestCoilType))
                                {
                                    CommonHelper.DefaultValuesforPoPUp();
                                    positionCheck = "";
                                }

                                if (CommonHelper.PopUpRequired.ContainsKey(testObjFirstSelTC.TestResultObject.TestCoilType))
                                {
                                    // Once the coil has been connected (flag true), positionCheck
                                    // is pre-filled with the centre/optimum text. Tests that fall
                                    // into positionUpdate's default branch then see matching text
                                    // and get no second dialog.
                                    if (CommonHelper.PopUpRequired[testObjFirstSelTC.TestResultObject.TestCoilType])
                                    {
                                        if (positionCheck == "")
                                            positionCheck = "Place PRx sample at Centre or Optimum coil position " +
                                       "\nIf already placed click OK";
                                    }
                                    else
                                    {
                                        // First case on this coil type: it records the coil, flags
                                        // it as prompted so later cases on the same coil skip this
                                        // dialog, and asks the operator to connect it. Underscores
                                        // in the coil enum name are shown as '#'.
                                        CommonHelper.PrevCoilType = testObjFirstSelTC.TestResultObject.TestCoilType;
                                        CommonHelper.PopUpRequired[testObjFirstSelTC.TestResultObject.TestCoilType] = true;
                                        FWAppObj.FWHost.ShowMessage($"Please connect {testObjFirstSelTC.TestResultObject.TestCoilType.ToString().Replace('_','#')} coil and click Ok."
                                                , FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
                                    }
                                }


                                // Restamped after any blocking coil dialog, so time spent waiting
                                // on the operator is not counted in the test's start time.
                                CommonHelper.TestStartTime = DateTime.Now;
                                
                                // Afer RP timer started in few scenarios to restore backup of MPP configured parameters sending AppReset
                                ObjCommunication.fWApiResets();

                                // May block on an operator dialog; it runs before ExecuteTestcase
                                // so the PRx is positioned before the tester starts.
                                positionUpdate(testObjFirstSelTC.TestCaseEnum);

                                testObj.testCase.groupingFolderName = EnumHelper.GetTestCaseShortNameFromEnum(testObjFirstSelTC.TestCaseEnum);

                                if (testObj.testCase.TestGroup == TestGroup.CommonMultiCondition)
                                {
                                    // Returns condition key to sub-test details. The first entry
                                    // is validated below with the main instance; the remaining
                                    // entries go to valMultiCondTestCase.
                                    multiCondTestListwithCondKey = ModuleHelperTPT.UpdateSubTestIdIfMultiCondition(testObjFirstSelTC, MPPGrpName);
                                }

                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ModuleDebugMode, string.Format("{0} Test Execution Started", DateTime.Now));

                                testObj.ExecuteTestcase();

                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ModuleDebugMode, string.Format("{0}  Test Execution Completed", DateTime.Now));

                                CommonHelper.TestStopTime = DateTime.Now;

                                // With test_Skipvalidation set, no validation runs at all, but the
                                // case is still marked COMPLETED below.
                                if (!QIHelper.test_Skipvalidation)
                                {
                                    try
                                    {

                                        if (ModuleHelperTPT.skipProtocolCheck && testObj.qIvalidationhelpers?.Count > 0)
                                            ModuleHelperTPT.CheckSpecifiedSequences(testObjFirstSelTC, testObj.qIvalidationhelpers[0]);

                                        int firstKey = 0;
                                        if (multiCondTestListwithCondKey != null && multiCondTestListwithCondKey.Count > 0)
                                        {
                                            // Relies on the dictionary giving back entries in
                                            // insertion order, so this is the first condition
                                            // produced by UpdateSubTestIdIfMultiCondition.
                                            firstKey = multiCondTestListwithCondKey.FirstOrDefault().Key;

                                            // Remove subtest id for which validation is already done to run for other multiple test
                                            multiCondTestListwithCondKey.Remove(firstKey);
                                            // The suffix counts all conditions, including the one
                                            // just removed. For example, keys {1,2,3}: key 1 is
                                            // removed, two remain, so firstMCTestId = 1 + 2 = 3
                                            // and the suffix is "Group_3_Tests". A single
                                            // condition gives "Group_1_Test".
                                            int firstMCTestId = 1;
                                            string suffixGrpFolderName = $"Group_{firstMCTestId}_Test";

                                            if (multiCondTestListwithCondKey != null && multiCondTestListwithCondKey.Count > 0)
                                            {
                                                firstMCTestId = firstMCTestId + multiCondTestListwithCondKey.Count;
                                                suffixGrpFolderName = $"Group_{firstMCTestId}_Tests";
                                            }

                                            // Strips the first "TC<digits>" token from the folder
                                            // name. If there is none, Match.Value is empty and the
                                            // name is left unchanged before the suffix.
                                            string tcIDreplaceStr = System.Text.RegularExpressions.Regex.Match(testObj.testCase.groupingFolderName, "TC\\d+").Value;
                                            if (!string.IsNullOrEmpty(tcIDreplaceStr))
                                                testObj.testCase.groupingFolderName = testObj.testCase.groupingFolderName.Replace(tcIDreplaceStr, "");
                                            testObj.testCase.groupingFolderName += suffixGrpFolderName;
                                        }
                                        else
                                        {
                                            // -1 is the condition key passed to
                                            // UpdateTestCaseValParams when the case has no
                                            // sub-conditions.
                                            firstKey = -1;
                                        }

                                        if(testObj.qIvalidationhelpers.Count > 0)
                                        {
                                            // Appends a second helper built from the same
                                            // messages, subtest and coil type as the first.
                                            // valMultiCondTestCase builds its instance's list the
                                            // same way, so every validated instance holds this
                                            // pair.
                                            var qialHlpr = testObj.qIvalidationhelpers[0];
                                            testObj.qIvalidationhelpers.Add(new QIvalidationhelper(qialHlpr.allmgs, qialHlpr.CompSubtestEnum, qialHlpr.coilType_TPR));
                                        }

                                        bool isValidateTestCase = false;
                                        // If the case captured no messages, or
                                        // UpdateTestCaseValParams returns false, the case is only
                                        // logged as "NOT Implemented". No validation result is
                                        // written here.
                                        if (testObj.qIvalidationhelpers?.Count > 0)
                                        // To consider Message counts and other validation params for MC scenario
                                        isValidateTestCase = testObj.ObjComm.obj_MPPhelper.UpdateTestCaseValParams(testObjFirstSelTC, testObj.qIvalidationhelpers[0], firstKey);                                        

                                        if (isValidateTestCase)
                                        {
                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ModuleDebugMode, string.Format("{0} Test Validation Started", DateTime.Now));
                                            CommonHelper.IsTestcaseEnteredValidation = true;
                                            if (testObj != null && !mppBppTests.Contains(testObjFirstSelTC.TestCaseEnum))
                                                testObj.updateValidationHelper(testObj.qIvalidationhelpers);

                                            if (ModuleHelperTPT.skipProtocolCheck && testObj.qIvalidationhelpers?.Count > 0)
                                                ModuleHelperTPT.CheckSpecifiedSequences(testObjFirstSelTC, testObj.qIvalidationhelpers[0]);

                                            // Order matters: the helpers are updated first, then
                                            // the SS check and ValidateTestCase run on the updated
                                            // list, and the CSV export reads the first helper
                                            // afterwards.
                                            ModuleHelperTPT.UpdateQiValidationHelper(testObj.qIvalidationhelpers);

                                            ObjCommunication.objhelper.ValidateSSCheck(testObjFirstSelTC, testObj.qIvalidationhelpers);

                                            ModuleHelperTPT.ValidateTestCase(testObjFirstSelTC, testObj);  //For Threshold specific and other validation params

                                            // Provided feature to export Tx data along with DbG2b and LRB loaded vals for PRx-IPx-BNS-S04-IDX-088
                                            ModuleHelperTPT.WriteTransmitterDataToCsv(testObj.qIvalidationhelpers[0], testObj.testCase.TestCaseEnum);

                                            // The parent case is marked COMPLETED before its
                                            // remaining conditions are validated. A failure in
                                            // valMultiCondTestCase therefore does not leave it
                                            // pending.
                                            testObjFirstSelTC.TestExecutionStatus = TestRunningStatus.COMPLETED;

                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ModuleDebugMode, string.Format("{0} Test Validation Completed", DateTime.Now));
                                            //Multiple condtion testcase validation
                                            if (testObj.testCase.TestGroup == TestGroup.CommonMultiCondition && multiCondTestListwithCondKey.Count > 0)
                                            {
                                                // The sub-conditions are reached only when the first
                                                // condition passed UpdateTestCaseValParams. They
                                                // reuse the messages captured by this run and do not
                                                // execute again.
                                                valMultiCondTestCase(testObjFirstSelTC, testObj, multiCondTestListwithCondKey);
                                            }
                                        }
                                        else
                                        {
                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                                                                            string.Format("{0} => NOT Implemented",
                                                                            testObjFirstSelTC.TestCaseEnum));
                                        }
                                        // Cleared on every validation path that does not throw; if
                                        // an exception is caught below, it keeps its value.
                                        MPP_Helper.GrpExecBreakDesc = string.Empty;
                                    }
                                    catch (Exception ex)
                                    {
                                        // A validation exception is logged and swallowed, so the
                                        // case still gets COMPLETED and the loop carries on with
                                        // the next case.
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QiTestEngine133_BPP_133 -> ValidateTest()" + ex?.ToString());
                                    }
                                }
                            }
                            else
                            {
                                testObjFirstSelTC.TestResultObject.UpdateTestResult(TestResult.Error);
                                testObjFirstSelTC.TestResultObject.UpdateTestDesc("Encountered an error while executing optimum coil positioning"
                                    + "\nPlease stop the test execution and re-run after completing optimum coil position.");
                            }
                            // Set on every path that reaches here, including the Error branch
                            // above, so the case is not re-run in this pass.
                            testObjFirstSelTC.TestExecutionStatus = TestRunningStatus.COMPLETED;

                            List<TestCaseDetails> remainSubtests = null;
                            if (multiCondTestListwithCondKey != null)
                            {
                                // Holds the conditions left after the first was removed, i.e.
                                // those handled by valMultiCondTestCase, and is passed to the
                                // end-of-test log.
                                remainSubtests = multiCondTestListwithCondKey.Values.ToList();
                            }

                            ObjCommunication.DebugLogging(testObjFirstSelTC.DisplayName, false,
                                DateTime.Now.ToLongTimeString(), testObjFirstSelTC, remainSubtests);

                            if (QiDataResultsModel.CommonHelper.ForceStoptestCase)
                            {
                                if (testObjFirstSelTC.TestExecutionStatus != TestRunningStatus.COMPLETED)
                                    testObjFirstSelTC.TestResultObject.TestResult = TestResult.Error;
                                // Checked after the current case has finished and been logged, so
                                // a force stop takes effect between cases.
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception outside the validation block ends the whole run at the current
                // case.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return result;
        }

        /// <summary>
        /// Clears the per-test flags and helpers before each case. It returns false when a force
        /// stop is pending; that check comes after the resets but before the tester PRx parameters
        /// are configured, so nothing is sent to the tester on stop.
        /// </summary>
        public bool ResetToDefaultsBeforeTC_Starts()
        {
            QiDataResultsModel.CommonHelper.IsTestcaseEnteredValidation = false;
            ModuleHelperTPT.ResetForCommonChecks();
            MPP_Helper.Reset();

            if (QiDataResultsModel.CommonHelper.ForceStoptestCase)
                return false;

            ModuleHelperTPT.ResetForCommonChecks();
            ObjCommunication.objTester.ObjTesterAPI.PrxParametersConfig(1, 0, 0);

            QiDataResultsModel.CommonHelper.IsSkip_testCase = false;
            return true;
        }

        /// <summary>
        /// Get expected class and assembly details for testcases.
        /// </summary>
        /// <param name="testObj"></param>
        /// <param name="tstgrp"></param>
        /// <returns></returns>
        public Type GetExpectedCompleteClassNamewithnamespace(TestCaseDetails testObj, string tstgrp)
        {
            var testnamespace = "WelvoTra.TestExecutionFiles.QITestFiles";
            var selectedVersion = testObj.TestDetailsfromSpecVersion.SelectedSpecVersion;
            var chapter = testObj.TestDetailsfromSpecVersion._chapter;
            // An empty group name falls back to the test case enum name.
            var groupName = tstgrp != "" ? tstgrp : testObj.TestCaseEnum.ToString();

            List<QIAppMode> versionWisePriority = new List<QIAppMode>
            { QIAppMode.V_2_3_1, QIAppMode.V_2_2_1, QIAppMode.V_2_1, QIAppMode.V_2_0_1, QIAppMode.V_1_3_3 };
            // Builds from Current version to backward version
            List<QIAppMode> newList = versionWisePriority.SkipWhile(v => v != selectedVersion).ToList();
            foreach (var item in newList)
            {
                // For example, version V_2_3_1 with chapter Configuration_Phase_Tests and group
                // PRX_CPX_CFG_S02_IDX_002 names the class that configuration-phase test defines.
                var pathClass = $"{testnamespace}.{item}.{chapter}.{groupName}";

                // Type.GetType with a name that carries no assembly qualifier searches only the
                // calling assembly and the core library, so the test classes must live in this
                // assembly.
                var typeDef = Type.GetType(pathClass);

                if (typeDef != null)
                    return typeDef;
            }
            return null;
        }

        /// <summary>
        /// Validation with optimum position check
        /// </summary>
        /// <param name="testObjFirstSelTC"></param>
        private bool ValidationWithOptimumPositionCheck(TestCaseDetails testObjFirstSelTC)
        {
            // Returns false only when optimum-coil data is missing and the operator answers OK. In
            // that case the result is Error with a zero-length start/stop time, and the
            // end-of-test log is written here, because the main loop then breaks before its own
            // logging.
            if (!ObjCommunication.objhelper.ValidateOptimumCoilCheckForExecution(testObjFirstSelTC.TestResultObject))
            {
                var result = FWAppObj.FWHost.ShowMessage($"Optimum Coil Data for {testObjFirstSelTC.TestResultObject.TestCoilType} coil was not captured, perform optimum position from Test Configuration panel and execute the test case",
                    "", "", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);

                if (result.ResponseButton == ResponseButton.OK)
                {
                    CommonHelper.TestStartTime = DateTime.Now;
                    CommonHelper.TestStopTime = DateTime.Now;
                    testObjFirstSelTC.TestResultObject.TestResult = TestResult.Error;
                    testObjFirstSelTC.TestResultObject.UpdateTestDesc($"Optimum Coil Data was not updated for {testObjFirstSelTC.TestResultObject.TestCoilType} coil");
                    ObjCommunication.DebugLogging(testObjFirstSelTC.DisplayName, false,
                        DateTime.Now.ToLongTimeString(), testObjFirstSelTC);
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region Validate MultiConditon TestCase
        /// <summary>
        /// Added new method to support multi condition, if the test case has multi conditions
        /// </summary>
        /// <param name="multiCondTestListwithCondKey">in string, Test ID must be in TC9938 format,
        /// and TestCaseEnum should be available in enum list </param>
        private void valMultiCondTestCase(TestCaseDetails testObj, TCExecutionAbstract testCase,
                                            Dictionary<int, TestCaseDetails> multiCondTestListwithCondKey)
        {
            try
            {
                // The sub-conditions run in dictionary order; each gets RUNNING status and, if it
                // validates, COMPLETED status.
                foreach (var mc in multiCondTestListwithCondKey)
                {
                    var tstObj = mc.Value;
                    CommonHelper.PresentExecuTestEnum = tstObj.TestCaseEnum;
                    tstObj.TestExecutionStatus = TestRunningStatus.RUNNING;

                    string multiMppGrp = EnumHelper.GetTestGroupEnum(testObj.TestCaseEnum);
                    Assembly currAssembly = Assembly.GetExecutingAssembly();
                    // The class is found by simple name across every type in the executing
                    // assembly, using the parent's group rather than the version-prioritised
                    // lookup. FirstOrDefault takes the first match if several versions define the
                    // same name.
                    Type multiMppGrpType = currAssembly.GetTypes().FirstOrDefault(t => t.Name == multiMppGrp);

                    if (multiMppGrpType != null)
                    {
                        CoilType testType = mc.Value.TestResultObject.TestCoilType;
                        TCExecutionAbstract instance = (TCExecutionAbstract)Activator.CreateInstance(multiMppGrpType);
                        instance.testCase = tstObj;
                        instance.testCase.groupingFolderName = testObj.groupingFolderName;
                        // A fresh instance is given the messages the parent run captured. The
                        // sub-condition is never executed on the tester; only its validation
                        // parameters differ, through mc.Key.
                        QIvalidationhelper QiPktData1 = new QIvalidationhelper(testCase.ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.SubTest0, testType);
                        instance.qIvalidationhelpers.Add(QiPktData1);
                        instance.qIvalidationhelpers.Add(new QIvalidationhelper(QiPktData1.allmgs, QiPktData1.CompSubtestEnum, QiPktData1.coilType_TPR));

                        bool isValidMsgsCount = false;
                        if (instance.qIvalidationhelpers?.Count > 0)
                            // To consider Message counts and other validation params for MC scenario
                            isValidMsgsCount = testCase.ObjComm.obj_MPPhelper.UpdateTestCaseValParams(tstObj, instance.qIvalidationhelpers[0], mc.Key);

                        // A sub-condition whose UpdateTestCaseValParams returns false is left in
                        // RUNNING status and not validated.
                        if (isValidMsgsCount)
                        {
                            ModuleHelperTPT.UpdateQiValidationHelper(instance.qIvalidationhelpers);

                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ModuleDebugMode,
                                string.Format("{0} SubTest {1} Validation Started", DateTime.Now, mc.Key));

                            ObjCommunication.objhelper.ValidateSSCheck(tstObj, instance.qIvalidationhelpers);

                            ModuleHelperTPT.ValidateTestCase(tstObj, instance);  

                            // Provided feature to export Tx data along with DbG2b and LRB loaded vals for PRx-IPx-BNS-S04-IDX-088
                            ModuleHelperTPT.WriteTransmitterDataToCsv(testCase.qIvalidationhelpers[0], testCase.testCase.TestCaseEnum);

                            tstObj.TestExecutionStatus = TestRunningStatus.COMPLETED;
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ModuleDebugMode,
                              string.Format("{0} SubTest {1} Validation Completed", DateTime.Now, mc.Key));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // One failing sub-condition aborts the remaining ones; the error is logged and not
                // rethrown.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QiTestEngine -> valMultiCondTestCase()" + ex?.ToString());
            }
        }
        #endregion

        private void positionUpdate(ComplianceTestEnum _testEnum)
        {
            try 
            { 
            // Default prompt. The four pairs below move the coil 5 mm north, east, south or west;
            // every other test falls through to the centre/optimum text.
            string result = "Place the coil at the Centre and Click OK";

            if (_testEnum == ComplianceTestEnum.TC12118 || _testEnum == ComplianceTestEnum.TC12170)
            {
                result = "Place the coil at the (5 ± 0.5)mm North from the Centre and Click OK";
            }

            else if (_testEnum == ComplianceTestEnum.TC12119 || _testEnum == ComplianceTestEnum.TC12171)
            {
                result = "Place the coil at the (5 ± 0.5)mm East from the Centre and Click OK";
            }

            else if (_testEnum == ComplianceTestEnum.TC12120 || _testEnum == ComplianceTestEnum.TC12172)
            {
                result = "Place the coil at the (5 ± 0.5)mm South from the Centre and Click OK";
            }

            else if (_testEnum==ComplianceTestEnum.TC12121 || _testEnum == ComplianceTestEnum.TC12173)
            {
                result = "Place the coil at the (5 ± 0.5)mm West from the Centre and Click OK";
            }
            else
                
            {
                        result = "Place PRx sample at Centre or Optimum coil position " +
                                          "\nIf already placed click OK";

                    }

                    // The dialog is shown only when the text differs from the last prompt. For
                    // example, TC12118 followed by TC12170 both ask for North, so only the first
                    // blocks on a dialog.
                    if (positionCheck != result)
            {
                positionCheck = result;
               var res =  FWAppObj.FWHost.ShowMessage(result,
                        FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
                     }

        }
            catch (System.Exception ex)
            {
                // A failure while prompting is logged and swallowed, so test execution continues.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + ex?.ToString());
            }
}

    }
}
