/*
 * Runs the selected test cases for version 1.3.3, resolving each case to a class in the
 * QITestCasesV_1_3_3 namespace. Some of those classes only wrap the 1.3.2 class of the same name.
 * The flow matches the 1.3.2 engine: optimum coil check, profile support, coil prompt, execution,
 * load reset, then the ping check, ValidateSSCheck, ValidateTest and gathering of sub-test
 * results. Shared state lives in static flags on CommonHelper, QIHelper and btnClickHelper and in
 * the single QI_TesterCommCfg object passed to every case.
 */
using AppFrameWork;
using LordeLix;
using QiDataModelTPR.QITestCasesV_1_3_2;
using QiDataResultsModel;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using static QiDataModelTPR.ModuleHelperTPR;
namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    internal class QItestEngine1_3_3
    {
        /// <summary>
        /// Communication object given to every case as ObjComm. Its stream service also supplies
        /// the tester handle below.
        /// </summary>
        private QI_TesterCommCfg ObjCommunication = null;
        public QItestEngine1_3_3()
        {
            ObjCommunication = QI_TesterCommCfg.GetTesterCommCfgObject();
        }
        public bool ExecuteQiTestcases()
        {
            bool isLogged = false;
            // The handle is read before the try, so a failure here reaches the caller rather than
            // the debug log. It is used only to switch full load resistance off after a case.
            TelroTra.QIAPIEngine TesterEntryPoint = ObjCommunication.m_StrmSrv.m_objTester;
            try
            {
                // Cases run in the order of CommonHelper.sortedTestcasesWrtCoil, and unselected
                // entries are passed over silently.
                for (int i = 0; i < CommonHelper.sortedTestcasesWrtCoil.Count; i++)
                {
                    TestCaseDetails testObj = CommonHelper.sortedTestcasesWrtCoil[i];
                    if (testObj.IsSelected)
                    {
                        Assembly assembly = Assembly.GetExecutingAssembly();
                        // The enum name TD_5_2_1_Thermal_Performance_of_5W names a class in both
                        // namespaces, and this filter picks the 1.3.3 wrapper. With no match the
                        // case is skipped and its result is untouched.
                        Type t = assembly.GetTypes().FirstOrDefault(p => p.Name == testObj.TestCaseEnum.ToString() && p.Namespace.Contains("QITestCasesV_1_3_3"));
                        if (t != null)
                        {
                            // A forced stop is seen only between cases and ends all remaining
                            // cases.
                            if (CommonHelper.ForceStoptestCase == true)
                            {
                                break;
                            }
                            // Cleared for each case so that a skip from an earlier case does not
                            // leak into this one.
                            CommonHelper.IsSkip_testCase = false;
                            iTestCase ObjTestCase = (iTestCase)Activator.CreateInstance(t);
                            // Missing coil data: OK runs the optimum coil procedure with
                            // GetCoilOptimumPosition raised only around it. Cancel records equal
                            // start and stop times and the reason, then aborts every remaining
                            // case.
                            if (!ObjCommunication.objhelper.ValidateOptimumCoilCheckForExecution(testObj.TestResultObject))
                            {
                                WebUIMessageReply replyString = FWAppObj.FWHost.ShowMessage(string.Format("Optimum Coil Data is not updated for {0}. Click OK to execute Optimum coil check. Cancel to abort execution.", testObj.TestResultObject.TestCoilType), "", "", System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                                if (replyString.ResponseButton == ResponseButton.Button1)
                                {
                                    btnClickHelper.GetCoilOptimumPosition = true;
                                    ObjCommunication.updateCoilOptimumData(testObj.TestResultObject.TestCoilType);
                                    btnClickHelper.GetCoilOptimumPosition = false;
                                }
                                else
                                {
                                    CommonHelper.TestStartTime = DateTime.Now;
                                    CommonHelper.TestStopTime = DateTime.Now;
                                    testObj.TestResultObject.UpdateTestDesc(string.Format("Optimum Coil Data is not updated for {0}", testObj.TestResultObject.TestCoilType));
                                    break;
                                }
                            }
                            // The start log is written before the case receives ObjComm and
                            // testCase, and only after the optimum coil prompt has been passed.
                            ObjCommunication.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                            ObjTestCase.ObjComm = ObjCommunication;
                            ObjTestCase.testCase = testObj;
                            StatusWindow.Clearresults();
                            ObjCommunication.UpdatetestCurrentStep("Test: " + testObj.TestId + ": Started");
                            // The default value of the case enum is the power profile the case
                            // needs, and GettestCaseSupprotStatus decides whether it may run.
                            SupportedPowerProfile ProfileSupported = (SupportedPowerProfile)EnumHelper.GetEnumDefaultValue(testObj.TestCaseEnum);
                            if (ObjCommunication.GettestCaseSupprotStatus(ProfileSupported))
                            {
                                // Rechecked because the OK path may have updated the data. If the
                                // data is still invalid, the case is not run, but the end log
                                // below is still written.
                                if (ObjCommunication.objhelper.ValidateOptimumCoilCheckForExecution(testObj.TestResultObject))
                                { //Only we need to execute the TestScript
                                    // The connect-coil prompt appears once per coil type while
                                    // Enable_Popup is false. A coil type different from
                                    // PrevCoilType first calls DefaultValuesforPoPUp. A coil type
                                    // that is not a key in PopUpRequired never prompts and never
                                    // updates PrevCoilType.
                                    if (CommonHelper.Enable_Popup == false)
                                    {
                                        if (CommonHelper.PrevCoilType != testObj.TestResultObject.TestCoilType) 
                                            CommonHelper.DefaultValuesforPoPUp();

                                        if (CommonHelper.PopUpRequired.ContainsKey(testObj.TestResultObject.TestCoilType))
                                        {
                                            if (!CommonHelper.PopUpRequired[testObj.TestResultObject.TestCoilType])
                                            {
                                                CommonHelper.PrevCoilType = testObj.TestResultObject.TestCoilType;
                                                CommonHelper.PopUpRequired[testObj.TestResultObject.TestCoilType] = true;

                                                FWAppObj.FWHost.ShowMessage(@"Please connect " + testObj.TestResultObject.TestCoilType.ToString().Replace('_', '#') + " coil and click Ok.", FWAppObj.FWHost.AppDisplayName);
                                            }
                                        }
                                    }
                                    CommonHelper.TestStartTime = DateTime.Now;
                                    // An exception from the case marks it Error, and the steps
                                    // below still run.
                                    try
                                    {
                                        ObjTestCase.ExecuteTestcase();
                                    }
                                    catch (Exception ex)
                                    {
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Summary, "QiTestEngine133 -> ExecuteTestcase()" + ex);
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                                    }
                                    CommonHelper.TestStopTime = DateTime.Now;
                                    // Full load resistance applied by the case is switched off
                                    // through the 1.3.3 tester handle and the flag cleared before
                                    // the next case.
                                    if (QIHelper.IsFullLoadResistanceApplied)
                                    {
                                        TesterEntryPoint.qiApiLib_TPR.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(false);
                                        QIHelper.IsFullLoadResistanceApplied = false;
                                    }
                                    // Skipping validation also skips result gathering, so the case
                                    // keeps the result it wrote itself.
                                    if (!QIHelper.test_Skipvalidation)
                                    {
                                        // A coil mismatch gives Error, and clearing the flag keeps
                                        // it from stopping later cases.
                                        if(QIHelper.stopTestCase_CoilDetectionMismatch)
                                        {
                                            testObj.TestResultObject.UpdateTestDesc("Test execution is stopped due to coil Mismatch");
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                                            QIHelper.stopTestCase_CoilDetectionMismatch = false;
                                        }
                                       else if (ObjCommunication.objhelper.CheckPingInTrace(testObj, ObjTestCase.qIvalidationhelpers))
                                        {
                                              // ValidateSSCheck runs before ValidateTest, and both
                                              // run only after the ping check accepts the helpers.
                                              // Exceptions are logged only.
                                              try
                                            {
                                                ObjCommunication.objhelper.ValidateSSCheck(testObj.TestResultObject, ObjTestCase.qIvalidationhelpers);
                                                ObjTestCase.ValidateTest();
                                            }
                                            catch (Exception ex)
                                            {
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Summary, "QiTestEngine133 -> ValidateTest()" + ex);
                                            }
                                        }
                                        // Selected sub-test results are folded into the case
                                        // result in list order, whichever validation branch ran
                                        // above.
                                        for (int j = 0; j < testObj.TestResultObject.TestList.Count; j++)
                                        {
                                            if (testObj.TestResultObject.TestList[j].m_IsSelected)
                                                testObj.TestResultObject.UpdateTestResult(testObj.TestResultObject.TestList[j].TestResult);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // An unsupported profile gives Error, with the DUT profile named
                                // in the description.
                                testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                                testObj.TestResultObject.UpdateTestDesc("Test case is not supported for :" + QIHelper._dutProfile.ToString() + " Power Profile");
                            }
                            // The end log is written whether the case ran, was unsupported or
                            // still lacked coil data.
                            ObjCommunication.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception escaping the per-call catches stops the run at the failing case.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Summary, "QiTestEngine133 -> ExecuteQiTestcases()" + ex);
            }
            return isLogged;
        }
    }
}
