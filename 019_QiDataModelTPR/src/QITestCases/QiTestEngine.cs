/*
 * Runs the selected test cases in the order of CommonHelper.sortedTestcasesWrtCoil. Each case is
 * created by reflection from its enum name and then driven through an execute phase and a validate
 * phase. One QI_TesterCommCfg, fetched in the constructor, is handed to every created case, so all
 * cases talk through the same communication object. Static flags on CommonHelper and QIHelper
 * carry state between the engine and the cases: the force-stop and skip flags, the coil prompt
 * bookkeeping, the coil-mismatch stop flag and the full-load-resistance flag. After each case, the
 * results of its selected subtests are folded into the case result and the end of the case is
 * logged.
 */
using System;
using System.Reflection;
using System.Linq;
using System.Windows.Forms;
using QiDataResultsModel;
using AppFrameWork;
using LordeLix;

namespace QiDataModelTPR.QITestCases
{
    public class QiTestEngine
    {

        //Code for Execute all Qi Test Cases...!
        #region ExecuteQiTestcases
        private QI_TesterCommCfg ObjCommunication = null;

        #region QiTestEngine
        /// <summary>
        /// Fetches the communication object once. ExecuteQiTestcases assigns it to each case,
        /// replacing the one that case's own constructor fetched.
        /// </summary>
        public QiTestEngine()
        {
            ObjCommunication = QI_TesterCommCfg.GetTesterCommCfgObject(false);
        }
        #endregion
        /// <summary>
        /// Entries that are not selected, or whose enum name matches no type in this assembly, are
        /// passed over. A matching type must implement iTestCase and have a parameterless
        /// constructor. Otherwise the cast or the Activator call throws into the outer catch, which
        /// ends the whole run rather than just that case.
        /// </summary>
        public bool ExecuteQiTestcases()
        {
            bool result = false;
            try
            {
                for (int i = 0; i < CommonHelper.sortedTestcasesWrtCoil.Count; i++)
                {
                    TestCaseDetails testObj = CommonHelper.sortedTestcasesWrtCoil[i];
                    if (testObj.IsSelected)
                    {
                        Assembly assem = Assembly.GetExecutingAssembly();
                        // Matches on the simple type name only, and the first type found with that
                        // name is used. For example, an enum value named
                        // TD_5_1_1_Magnetic_presence selects the class of that name.
                        Type testCaseTobeExecuted = assem.GetTypes().FirstOrDefault(t => t.Name == testObj.TestCaseEnum.ToString());
                        if (testCaseTobeExecuted != null)
                        {
                            // Checked only once a runnable case is found, and before it is
                            // created. Breaking here leaves every later case in the list unrun.
                            if (CommonHelper.ForceStoptestCase)
                                break;
                            // Cleared before each case so a skip from the previous case does not
                            // carry over. The cases read this flag after their message waits.
                            CommonHelper.IsSkip_testCase = false;
                            var testcase = (iTestCase)Activator.CreateInstance(testCaseTobeExecuted);
                            ObjCommunication.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                            testcase.ObjComm = ObjCommunication;
                            // Both properties must be set before ExecuteTestcase, because the
                            // cases dereference testCase and ObjComm inside it.
                            testcase.testCase = testObj;
                            #region Test case not applicable for basic power profile
                            // The enum member's default value gives the power profile a case
                            // needs. An Extendedp case on a Baseline DUT is marked Empty with a
                            // description and is never executed or validated. The load reset and
                            // result folding below still run for it.
                            SupportedPowerProfile powerProfile = (SupportedPowerProfile)EnumHelper.GetEnumDefaultValue(testObj.TestCaseEnum);
                            if (powerProfile == SupportedPowerProfile.Extendedp && QIHelper._dutProfile == DutProfile.Baseline)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Empty);
                                testObj.TestResultObject.UpdateTestDesc("Test case is not supported for :" + QIHelper._dutProfile.ToString() + " Power Profile", -1);
                            }
                            else
                            {
                                #region Execute and Validate testcase
                                try
                                {
                                    // When Enable_Popup is false, the engine prompts for the coil
                                    // itself. A coil type different from the previous case calls
                                    // DefaultValuesforPoPUp. A coil type whose table entry is
                                    // false gets one prompt, is then marked true and is recorded
                                    // as the previous coil type. Coil types missing from the table
                                    // are never prompted.
                                    if (!CommonHelper.Enable_Popup)
                                    {
                                        if (CommonHelper.PrevCoilType != testObj.TestResultObject.TestCoilType)
                                            CommonHelper.DefaultValuesforPoPUp();

                                        if (CommonHelper.PopUpRequired.ContainsKey(testObj.TestResultObject.TestCoilType))
                                        {
                                            if (CommonHelper.PopUpRequired[testObj.TestResultObject.TestCoilType])
                                            {
                                                
                                            }
                                            else
                                            {
                                                CommonHelper.PrevCoilType = testObj.TestResultObject.TestCoilType;
                                                CommonHelper.PopUpRequired[testObj.TestResultObject.TestCoilType] = true;
                                                // Underscores in the coil type name are shown as
                                                // '#', so Tx_1 is displayed as Tx#1.
                                                FWAppObj.FWHost.ShowMessage("Please connect " + testObj.TestResultObject.TestCoilType.ToString().Replace('_', '#') + " coil and click Ok.", FWAppObj.FWHost.AppDisplayName);
                                            }
                                        }
                                    }
                                    // Stored in shared state. If ExecuteTestcase throws,
                                    // TestStopTime keeps its earlier value.
                                    CommonHelper.TestStartTime = DateTime.Now;
                                    testcase.ExecuteTestcase();
                                    CommonHelper.TestStopTime = DateTime.Now;
                                }
                                catch (Exception Ex)
                                {
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR_LOGGING, "QiTestEngine -> ExecuteQiTestcases()->ExecuteTestcase" + Ex);
                                }
                                // Validation runs in its own try, so it still happens when
                                // execution threw. A coil mismatch raised during execution
                                // replaces validation with an Empty result. The flag is cleared
                                // here so the next case starts clean.
                                try
                                {
                                    if (QIHelper.stopTestCase_CoilDetectionMismatch)
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Empty);
                                        testObj.TestResultObject.UpdateTestDesc("Test execution is stopped due to coil Mismatch", (int)CommonHelper.TestDescResultIndex.FREE_TEXT);
                                        QIHelper.stopTestCase_CoilDetectionMismatch = false;
                                    }
                                    else
                                        testcase.ValidateTest();//Validate testcase
                                }
                                catch (Exception Ex)
                                {
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR_LOGGING, "QiTestEngine -> ExecuteQiTestcases()->ValidateTest" + Ex);
                                }
                                #endregion
                            }
                            #endregion
                            //Just to make Sure the full load resistance is reset!
                            if (QIHelper.IsFullLoadResistanceApplied)
                            {
                                // Runs after every created case whatever its outcome, so a load
                                // left applied by a case, including one that threw, is removed
                                // before the next case starts.
                                ObjCommunication.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(false, 0);
                                QIHelper.IsFullLoadResistanceApplied = false;
                            }

                            // Each selected entry of TestList has its result passed to
                            // UpdateTestResult on the case result, in list order.
                            for (int j = 0; j < testObj.TestResultObject.TestList.Count; j++)
                            {
                                if (testObj.TestResultObject.TestList[j].m_IsSelected == true)
                                    testObj.TestResultObject.UpdateTestResult(testObj.TestResultObject.TestList[j].TestResult);
                            }
                            // Logs the end of the case, matching the start entry written before
                            // execution.
                            ObjCommunication.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR_LOGGING, "QiTestEngine -> ExecuteQiTestcases()" + Ex);
            }
            return result;
        }
        #endregion
    }
}
