/*
 * Runs the selected compliance test cases one after another: for each, it finds and creates the
 * test class by reflection, prompts the operator to connect the coil and place the sample,
 * executes the test, and then validates and logs the results. ExecuteQiMultiConditionTestCaseV133
 * drives the loop. positionUpdate shows a placement prompt only when its text differs from the one
 * remembered in positionCheck. valMultiCondTestCase validates the remaining sub-tests of a
 * multi-condition group after the parent test has run. positionCheck is the only instance state
 * these methods share, while most run state lives in static helpers such as CommonHelper and
 * MPP_Helper. Exceptions are caught and written to the host debug logger rather than thrown to the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Policy;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using AppFrameWork;
using ElteNor;

using QiDataResultsModel;

namespace WelvoTra.QI_Development.QITestCasesV_133
{
    /// <summary>
    /// Holds one tester communication object and the last placement prompt text across every test
    /// case of a run, so one instance should drive a whole run rather than be created per test.
    /// </summary>
    public class QiTestEngine_133_TPT
    {
        /// <summary>
        /// Set once in the constructor and handed to every created test case through
        /// objTestCase.ObjComm, so all tests in the run share the same tester API, logging and
        /// validation helpers.
        /// </summary>
        private QI_TesterCommCfg ObjCommunication = null;
        /// <summary>
        /// Text of the last placement prompt shown; empty means none is remembered, so the next
        /// positionUpdate call always prompts. Cleared at the start of a run and whenever the coil
        /// type changes.
        /// </summary>
        private string positionCheck = "";
        public QiTestEngine_133_TPT()
        {
            ObjCommunication = QI_TesterCommCfg.GetTesterCommCfgObject(false);
        }

        /// <summary>
        /// Walks CommonHelper.sortedTestcasesWrtCoil by index and, for each selected entry that is
        /// not Stopped, resolves, runs, validates and logs it; per-entry failures are logged and
        /// the loop moves on to the next entry.
        /// </summary>
        public bool ExecuteQiMultiConditionTestCaseV133()
        {
            bool status = false;

            try
            {
                // reset position check 
                positionCheck = "";

                // List order decides when coil prompts appear, because a connect prompt follows
                // each change of TestCoilType from CommonHelper.PrevCoilType.
                for (int i = 0; i < CommonHelper.sortedTestcasesWrtCoil.Count; i++)
                {
                    // This try is per entry, so an exception in one test case is logged at 287 and
                    // the loop continues with the next index.
                    try
                    {
                        ModuleHelperTPT.ResetForCommonChecks();
                        MPP_Helper.Reset();
                        // The forced-stop flag is checked before each entry here and again after
                        // logging at 277; either check ends the whole loop.
                        if (CommonHelper.ForceStoptestCase) break;
                        QiDataResultsModel.TestCaseDetails testObjFirstSelTC = CommonHelper.sortedTestcasesWrtCoil[i];

                        // Entries that are not selected, or whose status is already Stopped, are
                        // passed over without any prompt, result or log.
                        if (testObjFirstSelTC.IsSelected == true && (testObjFirstSelTC.TestExecutionStatus != TestRunningStatus.Stopped))
                        {
                            ModuleHelperTPT.ResetForCommonChecks();
                            ObjCommunication.objTester.ObjTesterAPI.PrxParametersConfig(1, 0, 0);

                            var test = Assembly.GetExecutingAssembly();

                            string testGrp = EnumHelper.GetTestGroupEnum(testObjFirstSelTC.TestCaseEnum);

                            // Looks for a class whose name equals the test enum's name and whose
                            // namespace contains QITestCasesV_133.
                            var testcase = test.GetTypes()
                                .FirstOrDefault(t => t.Name == testObjFirstSelTC.TestCaseEnum.ToString() && t.Namespace.Contains("QITestCasesV_133"));

                            // The group class is matched by name only, in any namespace, and when
                            // found it replaces the per-test class, so every test of a group runs
                            // through one shared class.
                            var testGrpClass = test.GetTypes().FirstOrDefault(t => t.Name == testGrp);

                            if (testGrpClass != null) testcase = testGrpClass;

                            // When neither lookup finds a type, the entry gets no result, status
                            // change or log entry from this method.
                            if (testcase != null)
                            {
                                CommonHelper.IsSkip_testCase = false;
                                // The resolved type needs a parameterless constructor and must
                                // implement iTestCase; otherwise the exception is caught per entry
                                // at 285.
                                var objTestCase = (iTestCase)Activator.CreateInstance(testcase);

                                // When the optimum coil data is missing, the operator is told. On
                                // OK the entry is marked Error with equal start and stop times and
                                // logged, and the break ends the whole run, not just this entry.
                                // Any other reply falls through, and the second check at 104
                                // records the error instead.
                                if (!ObjCommunication.objhelper.ValidateOptimumCoilCheckForExecution(testObjFirstSelTC.TestResultObject))
                                {
                                    WebUIMessageReply result = FWAppObj.FWHost.ShowMessage(string.Format("Optimum Coil Data for {0} coil was not captured, perform coil optimum and execute the test case", testObjFirstSelTC.TestResultObject.TestCoilType), "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);

                                    if (result.ResponseButton == ResponseButton.OK)
                                    {
                                        CommonHelper.TestStartTime = DateTime.Now;
                                        CommonHelper.TestStopTime = DateTime.Now;
                                        testObjFirstSelTC.TestResultObject.TestResult = TestResult.Error;
                                        testObjFirstSelTC.TestResultObject.UpdateTestDesc(string.Format("Optimum Coil Data was not updated for {0} coil", testObjFirstSelTC.TestResultObject.TestCoilType), -1);
                                        ObjCommunication.DebugLogging(testObjFirstSelTC.DisplayName, false, DateTime.Now.ToLongTimeString(), testObjFirstSelTC);
                                        break;
                                    }
                                }

                                // Opens the log record for this entry; the matching closing call
                                // with false is at 273, after all result handling.
                                ObjCommunication.DebugLogging(testObjFirstSelTC.DisplayName, true, DateTime.Now.ToLongTimeString(), testObjFirstSelTC);

                                objTestCase.ObjComm = ObjCommunication;
                                objTestCase.testCase = testObjFirstSelTC;
                                // The multiple-condition flag forces the Multi_Condition group,
                                // which later enables building the sub-test list at 140 and
                                // validating the sub-tests at 231.
                                if (MPP_Helper.isMultipleCondition) objTestCase.testCase.TestGroup = TestGroup.Multi_Condition;

                                // below code is to not display the short name in trace messages
                                QIHelper.CurrentShortTestCaseName = EnumHelper.GetTestCaseShortNameFromEnum(testObjFirstSelTC.TestCaseEnum);
                                StatusWindow.Clearresults();
                                ObjCommunication.UpdatetestCurrentStep("Test: " + testObjFirstSelTC.TestId + ": Started");

                                ComplianceTestEnum testEnum = testObjFirstSelTC.TestCaseEnum;

                                // The power profile comes from the enum's default value; an
                                // unsupported profile skips execution and is recorded as Error
                                // with the profile name at 260.
                                SupportedPowerProfile objSupportedPowerProfile = (SupportedPowerProfile)EnumHelper.GetEnumDefaultValue(testEnum);

                                // Stays null unless the Multi_Condition branch fills it; later
                                // code checks for null before using it.
                                Dictionary<int, TestCaseDetails> multiTestList = null;


                                #region validate optimum coil check and then run the test

                                if (ObjCommunication.GettestCaseSupprotStatus(objSupportedPowerProfile) == true)
                                {
                                    if (ObjCommunication.objhelper.ValidateOptimumCoilCheckForExecution(testObjFirstSelTC.TestResultObject))
                                    {
                                        CommonHelper.TestStartTime = DateTime.Now;

                                        // A coil change resets the pop-up defaults and clears
                                        // positionCheck, so the placement prompt in positionUpdate
                                        // is shown again for the new coil.
                                        if (CommonHelper.PrevCoilType != testObjFirstSelTC.TestResultObject.TestCoilType)
                                        {
                                            CommonHelper.DefaultValuesforPoPUp();
                                            positionCheck = "";
                                        }
                                        // PopUpRequired is per coil type. A missing key runs
                                        // neither branch, so no connect prompt is shown. A false
                                        // value shows the connect prompt once and sets the flag to
                                        // true, so later tests on the same coil skip it.
                                        // PrevCoilType is updated only in that branch.
                                        if (CommonHelper.PopUpRequired.ContainsKey(testObjFirstSelTC.TestResultObject.TestCoilType))
                                        {
                                            if (CommonHelper.PopUpRequired[testObjFirstSelTC.TestResultObject.TestCoilType])
                                            {
                                                // When no position is remembered yet, this is set to
                                                // the same text that positionUpdate uses for the
                                                // default position, so the centre-placement prompt is
                                                // not shown again right after the coil is connected.
                                                if (positionCheck == "") positionCheck = "Place PRx sample at Centre or Optimum coil position \nIf already placed click OK";
                                            }
                                            else
                                            {
                                                CommonHelper.PrevCoilType = testObjFirstSelTC.TestResultObject.TestCoilType;
                                                CommonHelper.PopUpRequired[testObjFirstSelTC.TestResultObject.TestCoilType] = true;
                                                // Underscores in the coil type name are shown as
                                                // '#', so a coil type named A_1 is displayed as A#1.
                                                FWAppObj.FWHost.ShowMessage("Please connect " + testObjFirstSelTC.TestResultObject.TestCoilType.ToString().Replace('_', '#') + " coil and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                                            }
                                        }

                                        // Overwrites the start time set at 106, so the recorded
                                        // start follows the operator prompts rather than preceding
                                        // them.
                                        CommonHelper.TestStartTime = System.DateTime.Now;
                                        ObjCommunication.fWApiResets(false);
                                        // Must run after the coil handling above, because that
                                        // handling may have set or cleared positionCheck, and that
                                        // decides whether a prompt appears.
                                        positionUpdate(testObjFirstSelTC.TestCaseEnum);

                                        // update the position of groupingName.
                                        objTestCase.testCase.groupingFolderName = EnumHelper.GetTestCaseShortNameFromEnum(objTestCase.testCase.TestCaseEnum);

                                        #region update multitestcases to list and show its TC id as sub tc id

                                        if (objTestCase.testCase.TestGroup == TestGroup.Multi_Condition)
                                        {
                                            // Returns sub-tests keyed by their condition key; the
                                            // first entry stands for the parent test itself and is
                                            // removed at 168.
                                            multiTestList = ModuleHelperTPT.UpdateSubTestIdIfMultiCondition(testObjFirstSelTC, testGrp);
                                        }

                                        #endregion

                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, string.Format("{0} Test Execution Started", DateTime.Now));
                                        ObjCommunication.UpdatetestCurrentStep("Execution started");
                                        // If ExecuteTestcase throws, the per-entry catch takes
                                        // over, so validation, the Stopped status and the closing
                                        // DebugLogging for this entry are all skipped.
                                        objTestCase.ExecuteTestcase();

                                        ObjCommunication.UpdatetestCurrentStep("Execution completed");
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, string.Format("{0}  Test Execution Completed", DateTime.Now));
                                        CommonHelper.TestStopTime = DateTime.Now;

                                        // When the global skip flag is set, the whole validation
                                        // block is bypassed, but the entry is still marked Stopped
                                        // and logged.
                                        if (!ElteNor.QIHelper.test_Skipvalidation)
                                        {
                                            // Validation errors are caught here so that the
                                            // Stopped status at 256 and the closing log at 273
                                            // still happen.
                                            try
                                            {
                                                if (ModuleHelperTPT.skipProtocolCheck) ModuleHelperTPT.CheckSpecifiedSequences(testObjFirstSelTC, objTestCase.qIvalidationhelpers[0]);

                                                int subTestKey = 0;
                                                #region get key value - If MultiCondition then multiTestList have the subTestDetails. 
                                                if (multiTestList != null && multiTestList.Count > 0)
                                                {
                                                    // subtracting the tests from same grp. 1 is already executed
                                                    // we are removing first key bcz firstkey will be same as orginal Test
                                                    subTestKey = multiTestList.FirstOrDefault().Key;
                                                    // Example: keys {0, 1, 2} give subTestKey 0 for the
                                                    // parent, leave 2 entries, and produce grpTestCnt 3
                                                    // and "Group_3_Tests". A single key leaves an empty
                                                    // list and "Group_1_Test". The key taken is the
                                                    // first one the dictionary enumerates.
                                                    multiTestList.Remove(subTestKey);
                                                    int grpTestCnt = 1;
                                                    string grpName = string.Format("Group_{0}_Test", grpTestCnt);
                                                    if (multiTestList != null && multiTestList.Count > 0)
                                                    {
                                                        grpTestCnt = grpTestCnt + multiTestList.Count;
                                                        grpName = string.Format("Group_{0}_Tests", grpTestCnt);
                                                    }
                                                    // Only the first "TCnnn" match is stripped from the
                                                    // folder name before the group suffix is added. If
                                                    // there is no match, Value is an empty string and
                                                    // the name is left unchanged before the suffix.
                                                    var TCid = Regex.Match(objTestCase.testCase.groupingFolderName, @"TC\d+").Value;
                                                    if (TCid != "") objTestCase.testCase.groupingFolderName = objTestCase.testCase.groupingFolderName.Replace(TCid, "");
                                                    // Example: a folder name "AB_TC12_X" with two
                                                    // remaining sub-tests becomes "AB__XGroup_3_Tests".
                                                    objTestCase.testCase.groupingFolderName += grpName;
                                                }
                                                else
                                                {
                                                    // -1 is the key passed to UpdateTestCaseValParams
                                                    // for tests that are not part of a group.
                                                    subTestKey = -1;
                                                }
                                                #endregion


                                                // This cpm is only for blank results tabels.
                                                if (objTestCase.qIvalidationhelpers.Count > 0)
                                                {
                                                    QIvalidationhelper cpm = objTestCase.qIvalidationhelpers[0];
                                                    // The copy takes the first helper's messages,
                                                    // sub-test enum and coilType_TPR and is appended at
                                                    // the end, so index 0 stays the helper that the
                                                    // steps below use.
                                                    objTestCase.qIvalidationhelpers.Add(new QIvalidationhelper(cpm.allmgs, cpm.CompSubtestEnum, cpm.coilType_TPR));
                                                }

                                                bool isValid = false;
                                                // isValid stays false when there are no helpers or
                                                // when UpdateTestCaseValParams returns false; in
                                                // both cases only the "NOT Implemented" error at 238
                                                // is logged.
                                                if (objTestCase.qIvalidationhelpers?.Count > 0)
                                                    isValid = objTestCase.ObjComm.obj_MPPhelper.UpdateTestCaseValParams(testObjFirstSelTC, objTestCase.qIvalidationhelpers[0], subTestKey);

                                                if (isValid)
                                                {
                                                    // MPord-101 - reason for update of QIValidation helper & it is only usefull in writing success/failure flags & Warnings.
                                                    #region MPOrd101 & 171 -  writing success/failure flags , PRx Drops in logfile
                                                    ModuleHelperTPT.UpdateQiValidationHelper(objTestCase.qIvalidationhelpers);

                                                    #endregion

                                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, string.Format("{0} Test Validation Started", DateTime.Now));
                                                    ObjCommunication.objhelper.ValidateSSCheck(testObjFirstSelTC, objTestCase.qIvalidationhelpers);
                                                    ObjCommunication.UpdatetestCurrentStep("Validation started");



                                                    //this api will validate TC, evaluate Paaaed/falied/error status based on user preferences
                                                    ModuleHelperTPT.ValidateTestCase(testObjFirstSelTC, objTestCase);

                                                    ObjCommunication.UpdatetestCurrentStep("Validation completed");

                                                    #region write firstsetof transdata

                                                    var cpm = objTestCase.qIvalidationhelpers[0];
                                                    // Transmitter data is written from helper 0 under
                                                    // the parent test's enum.
                                                    ModuleHelperTPT.WriteTransmitterDataToCsv(cpm, objTestCase.testCase.TestCaseEnum);
                                                    #endregion

                                                    // Marked Stopped here after a validation that went
                                                    // through, and again at 256 for every path that
                                                    // reaches it.
                                                    testObjFirstSelTC.TestExecutionStatus = TestRunningStatus.Stopped;
                                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, string.Format("{0} Test Validation Completed", DateTime.Now));


                                                    if (objTestCase.testCase.TestGroup == TestGroup.Multi_Condition)
                                                    {
                                                        // multiTestList no longer holds the parent key here,
                                                        // so only the other sub-tests of the group are
                                                        // validated.
                                                        if (multiTestList.Count > 0) valMultiCondTestCase(testObjFirstSelTC, objTestCase, multiTestList);
                                                    }
                                                }
                                                else
                                                {
                                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} => NOT Implemented", testObjFirstSelTC.TestCaseEnum));
                                                }

                                                // to clear values by user connect exception evaluation.
                                                MPP_Helper.GrpExecBreakDesc = "";
                                            }
                                            catch (Exception exe)
                                            {
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QiTestEngine133_BPP_133 -> ValidateTest()" + exe);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Reached when the optimum coil check fails at this second
                                        // point; the test is not executed and is recorded as
                                        // Error.
                                        testObjFirstSelTC.TestResultObject.UpdateTestResult(TestResult.Error);
                                        testObjFirstSelTC.TestResultObject.UpdateTestDesc("Encountered an error while executing optimum coil positioning\nPlease stop the test execution and re-run after completing optimum coil position.", -1);
                                    }

                                    testObjFirstSelTC.TestExecutionStatus = TestRunningStatus.Stopped;
                                }
                                else
                                {
                                    testObjFirstSelTC.TestResultObject.UpdateTestResult(TestResult.Error);
                                    testObjFirstSelTC.TestResultObject.UpdateTestDesc("Test case is not supported for :" + objSupportedPowerProfile.ToString() + " Power Profile", -1);
                                }

                                #endregion

                                // Writing the data to db despite of above errors
                                List<TestCaseDetails> lstSubTestDetails = null;
                                if (multiTestList != null)
                                {
                                    // After the parent key was removed at 168, this holds only the
                                    // remaining sub-tests, and it stays null for tests outside a
                                    // group.
                                    lstSubTestDetails = multiTestList.Values.ToList();
                                }

                                ObjCommunication.DebugLogging(testObjFirstSelTC.DisplayName, false, DateTime.Now.ToLongTimeString(), testObjFirstSelTC, lstSubTestDetails);



                                if (CommonHelper.ForceStoptestCase)
                                {
                                    // A stop requested during this entry marks it Aborted after
                                    // its log is written, then ends the loop.
                                    testObjFirstSelTC.TestResultObject.TestResult = TestResult.Aborted;
                                    break;
                                }
                            }
                        }
                    }
                    catch (Exception exe)
                    {
                        // GetCurrentMethod here names the enclosing method, which is placed in
                        // front of the exception text.
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Issue on Mutli test Execution -> " + MethodBase.GetCurrentMethod().Name + exe);
                    }
                }
            }
            catch (Exception exe)
            {
                // The outer catch handles failures outside the per-entry try, such as reading the
                // list itself.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QiTestEngine -> ExecuteQiTestcases()" + exe);
            }

            return status;
        }
        /// <summary>
        /// Picks the placement text from the test enum and shows it only when it differs from
        /// positionCheck, which it then updates. Example: two tests in a row that both map to the
        /// North text prompt once; a following test at the default position prompts again.
        /// Exceptions are logged, not thrown.
        /// </summary>
        private void positionUpdate(ComplianceTestEnum _testEnum)
        {

            try
            {
                string Display = "Place the coil at the Center and Click OK";

                // Each pair of enum values, compared as integers, shares one offset prompt; every
                // other value gets the default centre text below.
                if ((int)_testEnum == 1724 || (int)_testEnum == 1729) Display = "Place the coil at the (5 ± 0.5)mm North from the Center and Click OK";
                else if ((int)_testEnum == 1725 || (int)_testEnum == 1730) Display = "Place the coil at the (5 ± 0.5)mm East from the Center and Click OK";
                else if ((int)_testEnum == 1726 || (int)_testEnum == 1731) Display = "Place the coil at the (5 ± 0.5)mm South from the Center and Click OK";
                else if ((int)_testEnum == 1727 || (int)_testEnum == 1732) Display = "Place the coil at the (5 ± 0.5)mm West from the Center and Click OK";

                else { Display = "Place PRx sample at Centre or Optimum coil position \nIf already placed click OK"; }

                // The comparison uses the exact string, so the default text set earlier by the
                // caller suppresses this prompt.
                if (positionCheck != Display)
                {
                    positionCheck = Display;
                    DialogResult result = FWAppObj.FWHost.ShowMessage(Display, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                }
            }
            catch (Exception exc)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + exc);
            }

        }

        /// <summary>
        /// This code is extracted into a validation parameter for multi condition test cases, 
        /// which will reduce unnecessary repetition. from QiTestEngine133_BPP_133
        /// </summary>
        private void valMultiCondTestCase(TestCaseDetails testObj, iTestCase testCase, Dictionary<int, TestCaseDetails> multiCondTestListwithCondKey)
        {
            try
            {
                foreach (var subTest in multiCondTestListwithCondKey)
                {
                    // update the execution status.
                    TestCaseDetails subTestObj = subTest.Value;
                    // Records which sub-test is being handled, before its status is set to
                    // InProgress.
                    CommonHelper.PresentExecuTestEnum = subTestObj.TestCaseEnum;
                    subTestObj.TestExecutionStatus = TestRunningStatus.InProgress;
                    // The group name comes from the parent's enum, so every sub-test is created
                    // from the same class; the lookup is repeated on each pass.
                    string multiMppGrp = EnumHelper.GetTestGroupEnum(testObj.TestCaseEnum);

                    var test = Assembly.GetExecutingAssembly();
                    var testcase = test.GetTypes().FirstOrDefault(t => t.Name == multiMppGrp);
                    if (testcase != null)
                    {
                        CoilType sucTestCoilType = subTest.Value.TestResultObject.TestCoilType;
                        var objTestCase = (iTestCase)Activator.CreateInstance(testcase);
                        objTestCase.testCase = subTestObj;
                        // Copies the parent folder name, which already carries the group suffix,
                        // so the sub-test results share the parent's folder.
                        objTestCase.testCase.groupingFolderName = testObj.groupingFolderName;
                        // Built with ComplianceSubtestEnum.NONE and this sub-test's own coil type,
                        // from the messages that the parent's communication object returns.
                        QIvalidationhelper cpm = new QIvalidationhelper(testCase.ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, sucTestCoilType);
                        objTestCase.qIvalidationhelpers.Add(cpm);

                        // below code is added for getting the blank TPT & TPR & PU results for None coil type
                        objTestCase.qIvalidationhelpers.Add(new QIvalidationhelper(cpm.allmgs, cpm.CompSubtestEnum, cpm.coilType_TPR));

                        bool isValid = false;
                        if (objTestCase.qIvalidationhelpers?.Count > 0)
                            isValid = testCase.ObjComm.obj_MPPhelper.UpdateTestCaseValParams(subTestObj, objTestCase.qIvalidationhelpers[0], subTest.Key);
                        // When isValid is false, the sub-test keeps the InProgress status set
                        // above and no start or end lines are logged for it.
                        if (isValid)
                        {
                            // Follows the same order as the parent path: update the helpers, run
                            // ValidateSSCheck, then ValidateTestCase.
                            ModuleHelperTPT.UpdateQiValidationHelper(objTestCase.qIvalidationhelpers);
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info,
                                string.Format("{0} SubTest {1} Validation Started", DateTime.Now, subTest.Key));
                            ObjCommunication.objhelper.ValidateSSCheck(subTestObj, objTestCase.qIvalidationhelpers);
                            ObjCommunication.UpdatetestCurrentStep("Validation started");


                            //this api will validate TC, evaluate Paaaed/falied/error status based on user preferences
                            ModuleHelperTPT.ValidateTestCase(subTestObj, objTestCase);

                            ObjCommunication.UpdatetestCurrentStep("Validation completed");

                            #region write firstsetof transdata

                            // While calling initial parent tc which needed to b writted
                            // testcase => parentkey has Subtestobj[1] & Testobjlist has all subtests, to get first set of tr data
                            // this api called for each test case which leads to write parent firstset of trdata
                            ModuleHelperTPT.WriteTransmitterDataToCsv(testCase.qIvalidationhelpers[0], testCase.testCase.TestCaseEnum);

                            #endregion

                            // Only a sub-test that reaches this point is marked Stopped.
                            subTestObj.TestExecutionStatus = TestRunningStatus.Stopped;
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info,
                                string.Format("{0} SubTest {1} Validation Completed", DateTime.Now, subTest.Key));
                        }
                    }
                }
            }
            catch (Exception exe)
            {
                // The catch wraps the whole loop, so an exception in one sub-test leaves the
                // remaining sub-tests unvalidated.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QiTestEngine -> valMultiCondTestCase()" + exe);
            }
        }
    }
}
