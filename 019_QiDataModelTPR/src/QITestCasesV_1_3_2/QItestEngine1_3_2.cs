/*
 * Runs the selected test cases one after another against the tester. Each case's class is found by
 * reflection in the QITestCasesV_1_3_2 namespace and taken through a fixed sequence: an optimum
 * coil data check, a power profile support check, a connect-coil prompt, ExecuteTestcase, and a
 * full load resistance reset. Unless validation is skipped, the ping check, ValidateSSCheck and
 * ValidateTest follow, and the selected sub-test results are folded into the case result. State is
 * shared through static flags on CommonHelper, QIHelper and btnClickHelper, and through the one
 * QI_TesterCommCfg object that is handed to every case.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using static QiDataModelTPR.ModuleHelperTPR;
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    internal class QItestEngine1_3_2
    {
        /// <summary>
        /// Communication object assigned into each case's ObjComm, so every case works through the
        /// same object as the engine.
        /// </summary>
        private QI_TesterCommCfg ObjCommunication = null;
        public QItestEngine1_3_2()
        {
            ObjCommunication = QI_TesterCommCfg.GetTesterCommCfgObject();
        }
        public bool ExecuteQiTestcases()
        {
            bool isLogged = false;
            try
            {
                // Tester API handle, used only after a case ends to switch full load resistance
                // off.
                TelroTraTPR.QiApiLib_TPR TesterEntryPoint = ObjCommunication.objTester;
                // Cases run in the order of CommonHelper.sortedTestcasesWrtCoil, and unselected
                // entries are passed over without any logging.
                for (int i = 0; i < CommonHelper.sortedTestcasesWrtCoil.Count; i++)
                {
                    TestCaseDetails testObj = CommonHelper.sortedTestcasesWrtCoil[i];
                    if (testObj.IsSelected)
                    {
                        Assembly assembly = Assembly.GetExecutingAssembly();
                        // The class name must equal the case enum's name, and the namespace filter
                        // picks the 1.3.2 class when another namespace has a class of the same
                        // name. If nothing matches, t is null and the case is skipped with no
                        // change to its result.
                        Type t = assembly.GetTypes().FirstOrDefault(p => p.Name == testObj.TestCaseEnum.ToString() && p.Namespace.Contains("QITestCasesV_1_3_2"));
                        if (t != null)
                        {
                            // A forced stop is checked only between cases, and break ends every
                            // remaining case, not just this one.
                            if (CommonHelper.ForceStoptestCase == true)
                            {
                                break;
                            }
                            // Reset for each case so that a skip flag from the previous case does
                            // not carry over.
                            CommonHelper.IsSkip_testCase = false;
                            iTestCase ObjTestCase = (iTestCase)Activator.CreateInstance(t);
                            // When optimum coil data is missing, OK runs the optimum coil
                            // procedure for this coil type, with GetCoilOptimumPosition raised
                            // only while it runs. Cancel stamps equal start and stop times,
                            // records the reason, and breaks out, so no later case runs either.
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
                            // The case gets its comm object and details before anything in it
                            // runs, because ExecuteTestcase and ValidateTest read them.
                            ObjTestCase.ObjComm = ObjCommunication;
                            ObjTestCase.testCase = testObj;
                            StatusWindow.Clearresults();
                            ObjCommunication.UpdatetestCurrentStep("Test: " + testObj.TestId + ": Started");
                            // The case enum's default value is read as the power profile the case
                            // needs. An unsupported profile marks the case Error instead of
                            // running it.
                            SupportedPowerProfile ProfileSupported = (SupportedPowerProfile)EnumHelper.GetEnumDefaultValue(testObj.TestCaseEnum);
                            ObjCommunication.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                            if (ObjCommunication.GettestCaseSupprotStatus(ProfileSupported))
                            {
                                // Checked again because the OK path above may have updated the
                                // data. If the data is still not valid, the case is neither run
                                // nor validated, yet the end log below is still written.
                                if (ObjCommunication.objhelper.ValidateOptimumCoilCheckForExecution(testObj.TestResultObject))
                                { //Only we need to execute the TestScript
                                    // With Enable_Popup false, the connect-coil prompt is shown
                                    // once per coil type. A change from PrevCoilType calls
                                    // DefaultValuesforPoPUp, and a flag already set to true
                                    // suppresses the prompt. PrevCoilType changes only when the
                                    // prompt is shown. A coil name such as A_B is displayed as
                                    // A#B.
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
                                    // An exception from the case is logged and marks it Error, but
                                    // the steps below still run, so the load is reset and results
                                    // are gathered.
                                    try
                                    {
                                        ObjTestCase.ExecuteTestcase();
                                    }
                                    catch (Exception ex)
                                    {
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Summary, "QiTestEngine13 -> ExecuteTestcase()" + ex);
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                                    }
                                    CommonHelper.TestStopTime = DateTime.Now;
                                    // Full load resistance left applied by a case is switched off
                                    // and the flag cleared, so the next case starts without it.
                                    if(QIHelper.IsFullLoadResistanceApplied )
                                    {
                                        TesterEntryPoint.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(false);
                                        QIHelper.IsFullLoadResistanceApplied = false;
                                    }
                                    // With test_Skipvalidation set, both validation and result
                                    // gathering are left out, and the case result keeps whatever
                                    // the case itself wrote.
                                    if (!QIHelper.test_Skipvalidation)
                                    {
                                        // A coil detection mismatch marks the case Error and
                                        // clears the flag, so it affects only this case, and
                                        // ValidateTest is not called.
                                        if (QIHelper.stopTestCase_CoilDetectionMismatch)
                                        {
                                            testObj.TestResultObject.UpdateTestDesc("Test execution is stopped due to coil Mismatch");
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                                            QIHelper.stopTestCase_CoilDetectionMismatch = false;
                                        }
                                        else if (ObjCommunication.objhelper.CheckPingInTrace(testObj, ObjTestCase.qIvalidationhelpers))
                                        {
                                            // Validation runs only when CheckPingInTrace accepts
                                            // the captured helpers, with ValidateSSCheck first. An
                                            // exception from either call is only logged, leaving
                                            // results as they stand.
                                            try
                                            {
                                                ObjCommunication.objhelper.ValidateSSCheck(testObj.TestResultObject, ObjTestCase.qIvalidationhelpers);
                                                ObjTestCase.ValidateTest();
                                            }
                                            catch (Exception ex)
                                            {
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Summary, "QiTestEngine13 -> ValidateTest()" + ex);
                                            }
                                        }
                                        // Every selected sub-test result is passed to the case's
                                        // UpdateTestResult, even after a mismatch or a failed ping
                                        // check, so sub-tests added by ValidateTest reach the
                                        // overall result.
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
                                // For an unsupported profile the description names the current DUT
                                // profile.
                                testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                                testObj.TestResultObject.UpdateTestDesc("Test case is not supported for :" + QIHelper._dutProfile.ToString() + " Power Profile");
                            }
                            // The end log is written for every case that got past the optimum coil
                            // prompt, whether it ran, was unsupported or still lacked coil data.
                            ObjCommunication.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(),testObj);
                            
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception outside the per-call catches ends the whole run, so cases after
                // the failing one are not attempted.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Summary, "QiTestEngine13 -> ExecuteQiTestcases()" + ex);
            }
            return isLogged;
        }
    }
}
