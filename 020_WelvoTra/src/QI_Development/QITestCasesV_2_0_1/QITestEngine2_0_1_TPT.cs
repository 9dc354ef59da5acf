/*
 * Runs every selected, unfinished test in CommonHelper.sortedTestcasesWrtCoil in order. For each
 * test it finds a test class by reflection and checks the optimum coil data and the power profile.
 * It prompts for coil connection and placement, executes the test, prepares validation helpers and
 * then validates it. When a test belongs to the multi-condition group, ModuleHelperTPT returns
 * extra condition entries. The first entry is validated with the parent, and valMultiCondTestCase
 * validates each remaining one from the messages already captured, without running the test again.
 * positionCheck carries the last placement prompt across tests, so a prompt is repeated only when
 * the required position changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;
using ElteNor;
using WelvoTra.QI_Development.QITestCasesV_2_1.BPP_MPP.ConfigurationPhase;

namespace WelvoTra.QI_Development.QITestCasesV_2_0_1
{
    public class QITestEngine2_0_1_TPT
    {
        QI_TesterCommCfg ObjCommunication = null;
        /// <summary>
        /// Tests listed here skip the updateValidationHelper merge during validation.
        /// </summary>
        List<ComplianceTestEnum> mppBppTests = new List<ComplianceTestEnum> () { ComplianceTestEnum._1_6_6_COM_PRX_RXR_MPP_BV_17, ComplianceTestEnum._1_6_6_COM_PRX_RXR_MPP_BV_18 } ;
        /// <summary>
        /// Text of the last placement prompt; cleared at the start of a run and whenever the coil
        /// type changes.
        /// </summary>
        string positionCheck = "";
        public QITestEngine2_0_1_TPT()
        {
            ObjCommunication = QI_TesterCommCfg.GetTesterCommCfgObject();
        }
        
        /// <summary>
        /// For TPT Execution Tests
        /// </summary>
        /// <returns name="bool"> Test case Execution Result </returns>
        public bool ExecuteQiMultiConditionTestCaseV201()
        {
            // Outcomes are written to each test's TestResultObject; nothing in this method assigns
            // this flag.
            bool _testResult = false;
            try
            {
                positionCheck = "";
                // The inner try wraps each iteration, so an exception in one test is logged and
                // the loop moves on to the next index.
                for (int testCaseIndex = 0; testCaseIndex < CommonHelper.sortedTestcasesWrtCoil.Count; testCaseIndex++)
                {
                    try
                    {
                        ModuleHelperTPT.ResetForCommonChecks();
                        MPP_Helper.Reset();
                        // ForceStoptestCase is checked before each test and again after it, so a
                        // stop request ends the run at a test boundary.
                        if (CommonHelper.ForceStoptestCase) { break; }
                        TestCaseDetails testObjFirstSelTC = CommonHelper.sortedTestcasesWrtCoil[testCaseIndex];
                        // Tests already marked COMPLETED are passed over, so calling this again
                        // only runs selected tests that have not finished.
                        if (testObjFirstSelTC.IsSelected && testObjFirstSelTC.TestExecutionStatus != TestRunningStatus.COMPLETED)
                        {
                            ModuleHelperTPT.ResetForCommonChecks();
                            ObjCommunication.objTester.ObjTesterAPI.PrxParametersConfig(1,0,0);     //Set controler to control mode on Tester side

                            Assembly assembly = Assembly.GetExecutingAssembly();
                            string testGrp = EnumHelper.GetTestGroupEnum(testObjFirstSelTC.TestCaseEnum);
                            // Looks for a class named exactly like the enum inside the 2_0_1
                            // namespace; a class named after the test group takes precedence in
                            // the next step, in any namespace of the assembly.
                            Type t = assembly.GetTypes().FirstOrDefault(x => x.Name == testObjFirstSelTC.TestCaseEnum.ToString() && x.Namespace.Contains("QITestCasesV_2_0_1"));
                            Type t1 = assembly.GetTypes().FirstOrDefault(x => x.Name == testGrp);
                            if (t1 != null)
                                t = t1;
                            if (t != null)
                            {
                                CommonHelper.IsSkip_testCase = false;
                                // Two separate instances of the same type are created, one used
                                // through iTestCase and the other only for the
                                // updateValidationHelper call.
                                iTestCase testCase = (iTestCase)Activator.CreateInstance(t);
                                iUpdateTestcaseReflection updateValidaitonhelper = (iUpdateTestcaseReflection)Activator.CreateInstance(t);
                                //Perform Optimum Coil Check For given test case
                                if (!ObjCommunication.objhelper.ValidateOptimumCoilCheckForExecution(testObjFirstSelTC.TestResultObject, ""))
                                {
                                    // If the user acknowledges with OK, the test is marked Error
                                    // and break ends the whole run, not just this test. With any
                                    // other reply, execution continues and the second coil check
                                    // below records the error instead.
                                    WebUIMessageReply yesOrNo = FWAppObj.FWHost.ShowMessage(string.Format("Optimum Coil Data for {0} coil was not captured, perform coil optimum and execute the test case", testObjFirstSelTC.TestResultObject.TestCoilType), "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                                    if (yesOrNo.ResponseButton == ResponseButton.OK)
                                    {
                                        //update Result obj
                                        CommonHelper.TestStartTime = DateTime.Now;
                                        // Start and stop are set to the same instant because the
                                        // test never ran.
                                        CommonHelper.TestStopTime = DateTime.Now;
                                        testObjFirstSelTC.TestResultObject.TestResult = TestResult.Error;
                                        testObjFirstSelTC.TestResultObject.UpdateTestDesc(string.Format("Optimum Coil Data was not updated for {0} coil", testObjFirstSelTC.TestResultObject.TestCoilType), -1);
                                        ObjCommunication.DebugLogging(testObjFirstSelTC.DisplayName, false, DateTime.Now.ToLongTimeString(), testObjFirstSelTC, null);
                                        break;
                                    }
                                }
                                // true marks the start entry; the matching end entry is written
                                // with false once the test finishes.
                                ObjCommunication.DebugLogging(testObjFirstSelTC.DisplayName, true, DateTime.Now.ToLongTimeString(), testObjFirstSelTC, null);

                                testCase.ObjComm = ObjCommunication;
                                testCase.testCase = testObjFirstSelTC;
                                // Forcing BPP_P3 here routes the test into the multi-condition
                                // path further down.
                                if (MPP_Helper.isMultipleCondition) testCase.testCase.TestGroup = TestGroup.BPP_P3;

                                ElteNor.QIHelper.CurrentShortTestCaseName = EnumHelper.GetTestCaseShortNameFromEnum(testObjFirstSelTC.TestCaseEnum);
                                StatusWindow.Clearresults();

                                ObjCommunication.UpdatetestCurrentStep("Test: " + testObjFirstSelTC.TestId + ": Started");

                                
                                // The enum's default value is read as the power profile the test
                                // needs; an unsupported profile skips execution and records an
                                // Error.
                                SupportedPowerProfile TestCaseSupportedPlatform = (SupportedPowerProfile)EnumHelper.GetEnumDefaultValue(testObjFirstSelTC.TestCaseEnum);
                                
                                Dictionary <int , TestCaseDetails> multiCondTestListwithCondKey = null;

                                if (ObjCommunication.GettestCaseSupprotStatus(TestCaseSupportedPlatform))
                                {
                                    if(ObjCommunication.objhelper.ValidateOptimumCoilCheckForExecution(testObjFirstSelTC.TestResultObject, ""))
                                    {
                                        CommonHelper.TestStartTime = DateTime.Now;
                                        // A coil change resets the popup defaults and the stored
                                        // prompt, so both the connect prompt and the placement
                                        // prompt appear again for the new coil.
                                        if (CommonHelper.PrevCoilType != testObjFirstSelTC.TestResultObject.TestCoilType)
                                        {
                                            CommonHelper.DefaultValuesforPoPUp();
                                            positionCheck = "";
                                        }
                                        // Coil types missing from PopUpRequired get neither the
                                        // connect prompt nor the preset placement text.
                                        if (CommonHelper.PopUpRequired.ContainsKey(testObjFirstSelTC.TestResultObject.TestCoilType))
                                        {
                                            if (CommonHelper.PopUpRequired[testObjFirstSelTC.TestResultObject.TestCoilType])
                                            {
                                                // When no prompt has been shown yet, presetting
                                                // positionCheck to the centre message stops
                                                // positionUpdate from repeating that prompt when
                                                // the coil is already in place.
                                                if (positionCheck == "")
                                                    positionCheck = "Place PRx sample at Centre or Optimum coil position \nIf already placed click OK";
                                            }
                                            else
                                            {
                                                // Records the coil and sets its flag to true, so
                                                // later tests on the same coil skip this connect
                                                // prompt.
                                                CommonHelper.PrevCoilType = testObjFirstSelTC.TestResultObject.TestCoilType;
                                                CommonHelper.PopUpRequired[testObjFirstSelTC.TestResultObject.TestCoilType] = true;
                                                // Underscores in the enum name are shown as '#' in
                                                // the prompt text.
                                                FWAppObj.FWHost.ShowMessage("Please connect " + testObjFirstSelTC.TestResultObject.TestCoilType.ToString().Replace('_','#') + " coil and click Ok.", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly, true);
                                            }
                                        }
                                        CommonHelper.TestStartTime = DateTime.Now;
                                        ObjCommunication.fWApiResets(false);
                                        // Must follow the coil prompts; it compares against
                                        // positionCheck, which may have just been reset or preset.
                                        positionUpdate(testObjFirstSelTC.TestCaseEnum);
                                        testCase.testCase.groupingFolderName = EnumHelper.GetTestCaseShortNameFromEnum(testCase.testCase.TestCaseEnum);

                                        if (testCase.testCase.TestGroup == TestGroup.BPP_P3)
                                        {
                                            // Returns condition entries keyed by condition number;
                                            // it stays null for every other group.
                                            multiCondTestListwithCondKey = ModuleHelperTPT.UpdateSubTestIdIfMultiCondition(testObjFirstSelTC, testGrp, "");
                                        }
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Verbose, string.Format("{0} Test Execution Started", DateTime.Now));
                                        testCase.ExecuteTestcase();             //it is time consuming activity
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Verbose, string.Format("{0}  Test Execution Completed", DateTime.Now));
                                        CommonHelper.TestStopTime = DateTime.Now;
                                        // When validation is skipped, the test still falls through
                                        // and is marked COMPLETED below.
                                        if (!QIHelper.test_Skipvalidation)
                                        {
                                            try
                                            {
                                                // Runs the sequence check on the first helper only
                                                // when the flag is set and execution produced at
                                                // least one helper.
                                                if (ModuleHelperTPT.skipProtocolCheck && testCase.qIvalidationhelpers?.Count > 0) ModuleHelperTPT.CheckSpecifiedSequences(testObjFirstSelTC, testCase.qIvalidationhelpers[0]);
                                                // Becomes -1 for a single-condition run or the first
                                                // condition key otherwise, and is passed to
                                                // UpdateTestCaseValParams.
                                                int multiCondTestList = 0;
                                                if (multiCondTestListwithCondKey != null && multiCondTestListwithCondKey.Count > 0)
                                                {
                                                    // The first key enumerated is taken for the parent
                                                    // test and removed, so only the remaining conditions
                                                    // reach valMultiCondTestCase.
                                                    multiCondTestList = multiCondTestListwithCondKey.FirstOrDefault().Key;
                                                    multiCondTestListwithCondKey.Remove(multiCondTestList);
                                                    int _lblNum = 1;
                                                    string testGrpLbl = string.Format("Group_{0}_Test", _lblNum);
                                                    if (multiCondTestListwithCondKey != null && multiCondTestListwithCondKey.Count > 0)
                                                    {
                                                        // Example: keys {3,4,5} leave two after the removal,
                                                        // so _lblNum = 1 + 2 = 3 and the label becomes
                                                        // "Group_3_Tests". A single key gives
                                                        // "Group_1_Test".
                                                        _lblNum = _lblNum + multiCondTestListwithCondKey.Count;
                                                        testGrpLbl = string.Format("Group_{0}_Tests", _lblNum);
                                                    }
                                                    // The first "TC" plus digits match is cut from the
                                                    // folder name, and Replace removes every occurrence
                                                    // of that text. For example, a name containing "TC2"
                                                    // loses "TC2" before the group label is appended.
                                                    string toBeDeltetedstr = Regex.Match(testCase.testCase.groupingFolderName, @"TC\d+").Value;
                                                    if (!string.IsNullOrEmpty(toBeDeltetedstr))
                                                        testCase.testCase.groupingFolderName = testCase.testCase.groupingFolderName.Replace(toBeDeltetedstr, "");
                                                    testCase.testCase.groupingFolderName += testGrpLbl;
                                                }
                                                else
                                                {
                                                    multiCondTestList = -1;
                                                }
                                                // Appends a second helper that reuses the first's
                                                // messages, subtest and coil type, the same
                                                // two-entry shape valMultiCondTestCase builds for
                                                // each sub-test.
                                                if(testCase.qIvalidationhelpers.Count > 0) { var temp = testCase.qIvalidationhelpers[0]; testCase.qIvalidationhelpers.Add(new QIvalidationhelper(temp.allmgs, temp.CompSubtestEnum, temp.coilType_TPR)); }
                                                var _mppBppUpdateValParams = false;
                                                // The flag can only become true when the list has
                                                // entries, which is what makes the later
                                                // qIvalidationhelpers[0] reads safe.
                                                if (testCase.qIvalidationhelpers?.Count > 0)
                                                    _mppBppUpdateValParams = testCase.ObjComm.obj_MPPhelper.UpdateTestCaseValParams(testObjFirstSelTC, testCase.qIvalidationhelpers[0], multiCondTestList);
                                                if (_mppBppUpdateValParams)                  
                                                {
                                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Verbose, string.Format("{0} Test Validation Started", DateTime.Now));
                                                    if (updateValidaitonhelper != null && !mppBppTests.Contains(testObjFirstSelTC.TestCaseEnum))
                                                        updateValidaitonhelper.updateValidationHelper(testCase.qIvalidationhelpers);
                                                    if (ModuleHelperTPT.skipProtocolCheck && testCase.qIvalidationhelpers?.Count > 0) ModuleHelperTPT.CheckSpecifiedSequences(testObjFirstSelTC, testCase.qIvalidationhelpers[0]);
                                                    // The order matters: the merge and sequence check
                                                    // feed the helper list before the SS check and the
                                                    // test class's own validation read it.
                                                    ModuleHelperTPT.UpdateQiValidationHelper(testCase.qIvalidationhelpers);
                                                    ObjCommunication.objhelper.ValidateSSCheck(testObjFirstSelTC, testCase.qIvalidationhelpers);
                                                    ModuleHelperTPT.ValidateTestCase(testObjFirstSelTC, testCase);                  // will call validateTest in the specified class
                                                    ModuleHelperTPT.WriteTransmitterDataToCsv(testCase.qIvalidationhelpers[0], testCase.testCase.TestCaseEnum);
                                                    // Marks the parent complete before the sub-tests are
                                                    // validated, so a failure among the sub-tests does
                                                    // not leave the parent unfinished.
                                                    testObjFirstSelTC.TestExecutionStatus = TestRunningStatus.COMPLETED;
                                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Verbose, string.Format("{0} Test Validation Completed", DateTime.Now));  
                                                    //Evalute Next Condition
                                                    if (testCase.testCase.TestGroup == TestGroup.BPP_P3 && multiCondTestListwithCondKey.Count > 0)                               //check next condtion only if parent case is completed
                                                    {
                                                        // Validates the remaining conditions from messages
                                                        // already captured; the test is not executed again
                                                        // for them.
                                                        valMultiCondTestCase(testObjFirstSelTC, testCase, multiCondTestListwithCondKey);
                                                        
                                                    }

                                                }
                                                else
                                                {
                                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} => NOT Implemented", testObjFirstSelTC.TestCaseEnum));
                                                }
                                                // Cleared after every validation attempt so the text
                                                // does not carry over into the next test.
                                                MPP_Helper.GrpExecBreakDesc = "";
                                            }
                                            catch (Exception ex)
                                            {
                                                // Catches only validation errors; the status is
                                                // still set to COMPLETED after this block.
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QiTestEngine133_BPP_133 -> ValidateTest()" + ex);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        testObjFirstSelTC.TestResultObject.UpdateTestResult(TestResult.Error);
                                        testObjFirstSelTC.TestResultObject.UpdateTestDesc("Encountered an error while executing optimum coil positioning" +
                                               "\nPlease stop the test execution and re-run after completing optimum coil position.");
                                    }
                                    // Every supported test reaching this point is marked
                                    // COMPLETED, whether it passed, errored or skipped validation.
                                    testObjFirstSelTC.TestExecutionStatus = TestRunningStatus.COMPLETED;
                                }
                                else
                                {
                                    testObjFirstSelTC.TestResultObject.UpdateTestResult(TestResult.Error);
                                    testObjFirstSelTC.TestResultObject.UpdateTestDesc("Test case is not supported for :" + TestCaseSupportedPlatform.ToString() + " Power Profile");
                                }

                                List<TestCaseDetails> testCases = null;
                                if (multiCondTestListwithCondKey != null)
                                {
                                    // Only the conditions left after the first key was removed are
                                    // logged as sub-tests here; the value is null for
                                    // non-multi-condition tests.
                                    testCases = multiCondTestListwithCondKey.Values.ToList();
                                }
                                ObjCommunication.DebugLogging(testObjFirstSelTC.DisplayName, false, DateTime.Now.ToLongTimeString(), testObjFirstSelTC, testCases);       //Logging Test Resposne into Debug log
                                if (CommonHelper.ForceStoptestCase)
                                {
                                    // The current test is recorded as an Error when a stop was
                                    // requested during it.
                                    testObjFirstSelTC.TestResultObject.TestResult = TestResult.Error;
                                    break;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Issue on Mutli test Execution -> " + MethodBase.GetCurrentMethod().Name+ex);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QiTestEngine -> ExecuteQiTestcases()" + ex);
            }

            return _testResult;
        }

        /// <summary>
        /// Validates each remaining condition as its own sub-test. It instantiates the parent's
        /// group class afresh, binds the sub-test details and the parent's folder name, and builds
        /// two helpers from the communication object's current messages. It then runs the same
        /// update, SS-check and validation chain used for the parent. An exception ends the loop,
        /// because the try surrounds the whole foreach.
        /// </summary>
        private void valMultiCondTestCase(TestCaseDetails testObj, iTestCase testCase, Dictionary<int, TestCaseDetails> multiCondTestListwithCondKey)
        {
            try
            {
                foreach (var multiCondTest in multiCondTestListwithCondKey)     //validating each sub tests
                {
                    TestCaseDetails mulCondTestObj = multiCondTest.Value;
                    CommonHelper.PresentExecuTestEnum = mulCondTestObj.TestCaseEnum;
                    // A sub-test stays at Executing if its group class is missing or its parameter
                    // update returns false.
                    mulCondTestObj.TestExecutionStatus = TestRunningStatus.Executing;
                    string multiMppGrp = EnumHelper.GetTestGroupEnum(testObj.TestCaseEnum);

                    Assembly assemblyMultiGrp = Assembly.GetExecutingAssembly();
                    // The type is looked up from the parent's enum, so every sub-test is validated
                    // by the same group class.
                    Type t1 = assemblyMultiGrp.GetTypes().FirstOrDefault(t => t.Name == multiMppGrp);
                    if (t1 != null)
                    {
                        var coilType = multiCondTest.Value.TestResultObject.TestCoilType;
                        iTestCase testCaseforMulCond = (iTestCase)Activator.CreateInstance(t1);
                        testCaseforMulCond.testCase = mulCondTestObj;
                        testCaseforMulCond.testCase.groupingFolderName = testObj.groupingFolderName;
                        // Messages come from Getupdatedmsgs at validation time. The coil type
                        // comes from the sub-test, and the subtest enum is NONE.
                        var mppValhelper = new QIvalidationhelper(testCase.ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilType);
                        // Relies on the new instance's constructor having created its helper list,
                        // as the test classes shown here do.
                        testCaseforMulCond.qIvalidationhelpers.Add(mppValhelper);
                        testCaseforMulCond.qIvalidationhelpers.Add(new QIvalidationhelper(mppValhelper.allmgs, mppValhelper.CompSubtestEnum, mppValhelper.coilType_TPR));
                        var _mppBppUpdateVallParams = false;
                        if (testCaseforMulCond.qIvalidationhelpers?.Count > 0)
                            _mppBppUpdateVallParams = testCase.ObjComm.obj_MPPhelper.UpdateTestCaseValParams(mulCondTestObj, testCaseforMulCond.qIvalidationhelpers[0], multiCondTest.Key);
                        
                        if (_mppBppUpdateVallParams)
                        {
                            ModuleHelperTPT.UpdateQiValidationHelper(testCaseforMulCond.qIvalidationhelpers);
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Verbose, string.Format("{0} SubTest {1} Validation Started", DateTime.Now, multiCondTest.Key));
                            ObjCommunication.objhelper.ValidateSSCheck(mulCondTestObj, testCaseforMulCond.qIvalidationhelpers);
                            ModuleHelperTPT.ValidateTestCase(mulCondTestObj, testCaseforMulCond);                  // will call validateTest in the specified class
                            // Writes the parent's first helper under the parent's enum for each
                            // validated sub-test.
                            ModuleHelperTPT.WriteTransmitterDataToCsv(testCase.qIvalidationhelpers[0], testCase.testCase.TestCaseEnum);
                            mulCondTestObj.TestExecutionStatus = TestRunningStatus.COMPLETED;
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Verbose, string.Format("{0} SubTest {1} Validation Completed", DateTime.Now, multiCondTest.Key));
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
        /// Chooses the placement prompt for a test. INT8 BV_1/6 map to north, BV_2/7 to east,
        /// BV_3/8 to south and BV_4/9 to west. Every other test uses the centre-or-optimum text, so
        /// the initial centre text is always replaced.
        /// </summary>
        private void positionUpdate(ComplianceTestEnum _testEnum)  //Messages to be shown in popup
        {
            try
            {
                string posCheckMessage = "Place the coil at the Center and Click OK";
                if (_testEnum == ComplianceTestEnum._1_7_6_5_INTERFACE_POSITIONING_MPLPFW_INT8_BV_1 ||
                    _testEnum == ComplianceTestEnum._1_7_6_5_INTERFACE_POSITIONING_MPLPFW_INT8_BV_6)
                    posCheckMessage = "Place the coil at the (5 ± 0.5)mm North from the Center and Click OK";
                else if (_testEnum == ComplianceTestEnum._1_7_6_5_INTERFACE_POSITIONING_MPLPFW_INT8_BV_2 ||
                    _testEnum == ComplianceTestEnum._1_7_6_5_INTERFACE_POSITIONING_MPLPFW_INT8_BV_7)
                    posCheckMessage = "Place the coil at the (5 ± 0.5)mm East from the Center and Click OK";
                else if (_testEnum == ComplianceTestEnum._1_7_6_5_INTERFACE_POSITIONING_MPLPFW_INT8_BV_3 ||
                    _testEnum == ComplianceTestEnum._1_7_6_5_INTERFACE_POSITIONING_MPLPFW_INT8_BV_8)
                    posCheckMessage = "Place the coil at the (5 ± 0.5)mm South from the Center and Click OK";
                else if (_testEnum == ComplianceTestEnum._1_7_6_5_INTERFACE_POSITIONING_MPLPFW_INT8_BV_4 ||
                    _testEnum == ComplianceTestEnum._1_7_6_5_INTERFACE_POSITIONING_MPLPFW_INT8_BV_9)
                    posCheckMessage = "Place the coil at the (5 ± 0.5)mm West from the Center and Click OK";
                else
                {
                    posCheckMessage = "Place PRx sample at Centre or Optimum coil position \nIf already placed click OK";
                }

                // The prompt is shown only when the position changes. For example, BV_1 then BV_6
                // prompts once for north, and BV_2 next prompts for east.
                if (positionCheck != posCheckMessage)
                {
                    positionCheck = posCheckMessage;
                    DialogResult result = FWAppObj.FWHost.ShowMessage(posCheckMessage, FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly, true);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }

        }
    }

}
