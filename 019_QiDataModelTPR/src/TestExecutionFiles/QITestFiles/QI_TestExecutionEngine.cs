/*
 * Runs every selected test case in the order held by CommonHelper.sortedTestcasesWrtCoil, one
 * after another on a single shared tester communication object. For each case it resolves the test
 * class by reflection from spec version, chapter and test group, trying older spec namespaces when
 * the exact one is missing. It then makes sure optimum coil data exists, sets the 16-bit option,
 * checks profile support, prompts for the coil, runs and times the test, and rolls sub-test
 * results into the case result. Much of the coordination goes through static flags on CommonHelper
 * and QIHelper, which are read and cleared here between cases.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using QiDataResultsModel;
using AppFrameWork;
using LordeLix;
using TelroTraTPR;
using TelroTra;
using static QiDataModelTPR.ModuleHelperTPR;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles
{
    public class QI_TestExecutionEngine
    {

        /// <summary>
        /// Single communication and helper object handed to every test case instance created by the
        /// engine, so all cases drive the same tester.
        /// </summary>
        private QI_TesterCommCfg ObjCommunication = null;



        public QI_TestExecutionEngine()
        {
            ObjCommunication = QI_TesterCommCfg.GetTesterCommCfgObject(false);
        }

        /// <summary>
        /// Always returns false because Runstatus is never set; results are carried on each
        /// TestCaseDetails instead. An exception in one case is logged and the run goes on with
        /// the next case; a thread abort ends the whole run.
        /// </summary>
        public bool ExecuteQiTestcases()

        {
            bool Runstatus = false;
            try
            {

                QiApiLib_TPR objtester = ObjCommunication.objTester;
                // A break anywhere in this loop ends the whole run, not only the current case; the
                // cases after it are left untouched.
                for (int x = 0; x < CommonHelper.sortedTestcasesWrtCoil.Count; x++)
                {
                    TestCaseDetails testObj = CommonHelper.sortedTestcasesWrtCoil[x];
                    try
                    {
                    if (testObj.IsSelected)
                    {
                        #region Tc_parameters
                        // Returns false only when ForceStoptestCase is set, which stops this and
                        // all remaining cases.
                        if (!ResetToDefaultsBeforeTC_Starts(testObj)) break;
                        // An empty group string makes the class lookup fall back to the test case
                        // enum name.
                        string testGr = EnumHelper.GetTestGroupEnum(testObj.TestCaseEnum);
                        // A null type means no class matched any spec version; the case is then
                        // skipped without a result update or end log.
                        Type objectType = GetExpectedCompleteClassNamewithnamespace(testObj, testGr);
                        #endregion Tc_parameters
                        if (objectType != null)
                        {
                            // Creating instance of the test case class.
                            TCExecutionAbstract TC_abstractObj = (TCExecutionAbstract)Activator.CreateInstance(objectType);
                            TC_abstractObj.testCase = testObj;

                            // A cancel in the optimum coil prompt ends the whole run. An exception
                            // inside that check is logged and counts as success.
                            if (!ValidateAndUpdateOptimumCoilData(testObj)) break;

                            //(Helper object is assigned to 
                            // execute single testcase to get validation) 
                            TC_abstractObj.ObjComm = ObjCommunication;
                            TC_abstractObj.testCase = testObj;

                            //16 bit test - Tester config object
                            if (AppController.projectConfiguration.TesterConfigurationModel.is16bitRPForced)
                            {
                                // Set explicitly in both branches before each case, so a setting
                                // made for one case does not carry into the next.
                                objtester.ObjTesterAPI.Configure16bitRPinsteadof8bit(true, 0);
                            }
                            else objtester.ObjTesterAPI.Configure16bitRPinsteadof8bit(false, 0);


                            // The default value of the test case enum is read as the power profile
                            // the case needs.
                            SupportedPowerProfile selprofile = (SupportedPowerProfile)EnumHelper.GetEnumDefaultValue(testObj.TestCaseEnum);
                            if (ObjCommunication.GettestCaseSupprotStatus(selprofile))
                            {

                                // Checked again after the possible update above; if the data is
                                // still not valid, the case is neither run nor marked, only
                                // logged.
                                if (ObjCommunication.objhelper.ValidateOptimumCoilCheckForExecution(testObj.TestResultObject))
                                {
                                    CoilConnectionCheck(testObj);
                                    TestExection(TC_abstractObj);

                                    //Reset the Flag of Resistive Switch
                                    if (QIHelper.IsFullLoadResistanceApplied)
                                    {
                                        // The full-load resistance is released before validation,
                                        // and the flag is cleared so the next case starts without
                                        // it.
                                        objtester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(false, 0);
                                        QIHelper.IsFullLoadResistanceApplied = false;
                                    }
                                    TestValidation(testObj, TC_abstractObj);
                                }
                            }
                            else
                            {
                                // Unsupported profile or invalid license: the case is Blocked with
                                // an explanation instead of run.
                                testObj.TestResultObject.UpdateTestResult(TestResult.Blocked);
                                string message = QIHelper.License_Invalid ? "License is not active for the Selected " + QIHelper.QIAppmode.ToString() + " Specification" : "Test case is not supported for :" + QIHelper._dutProfile.ToString() + " Power Profile";
                                testObj.TestResultObject.UpdateTestDesc(message, -1);
                                // Cleared here so a license failure reported for this case does
                                // not change the message for later cases.
                                QIHelper.License_Invalid = false;
                            }
                            // Modal for Logs enable in post execution...
                            ObjCommunication.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                        }
                    }
                    }
                    catch (Exception e)
                    {
                        // A thread abort leaves the loop and reaches the outer handler, which logs
                        // it and ends the run; any other exception only ends the current case.
                        if (e is System.Threading.ThreadAbortException)
                            throw;
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, "QI_TestExecutionEngine->ExecuteQiTestcases()->" + e);
                        // The end-of-case log is still written for a case that failed with an
                        // exception.
                        ObjCommunication.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                    }
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, "QI_TestExecutionEngine->ExecuteQiTestcases()->" + e);
            }
            return Runstatus;
        }

        /// <summary>
        /// Does nothing when QIHelper.test_Skipvalidation is set. Otherwise a pending coil mismatch
        /// blocks the case; failing that, validation runs only if a ping is found in the captured
        /// trace. In every non-skipped path the selected sub-test results are then applied to the
        /// case result.
        /// </summary>
        private void TestValidation(TestCaseDetails testObj, TCExecutionAbstract TC_abstractObj)
        {
            try
            {
                // Only the first validation helper's phase control is examined; a renegotiation
                // phase found there is merged into the power transfer phase before any check reads
                // it.
                if (ObjCommunication.objhelper.isRenegotiateObserved(TC_abstractObj.qIvalidationhelpers.FirstOrDefault()?.QIPhaseControl)) ObjCommunication.objhelper.mergeRenegoPhaseWithPTphase(TC_abstractObj.qIvalidationhelpers.FirstOrDefault().QIPhaseControl);
                //To execute validations per test case
                if (!QIHelper.test_Skipvalidation)
                {
                    // The mismatch flag is set outside this method and reset here, so it blocks
                    // exactly one case.
                    if (QIHelper.stopTestCase_CoilDetectionMismatch)
                    {
                        testObj.TestResultObject.UpdateTestDesc("Test execution is stopped due to coil Mismatch", -1);
                        testObj.TestResultObject.UpdateTestResult(TestResult.Blocked);
                        QIHelper.stopTestCase_CoilDetectionMismatch = false;
                    }
                    else if (ObjCommunication.objhelper.CheckPingInTrace(testObj, TC_abstractObj.qIvalidationhelpers))
                    {
                        try
                        {
                            PostExecutionChecks(TC_abstractObj);
                            ObjCommunication.objhelper.ValidateSSCheck(testObj.TestResultObject, TC_abstractObj.qIvalidationhelpers);
                            // COMPLETED is set only if all three checks above return without
                            // throwing; an exception leaves the status unchanged and is only
                            // logged.
                            TC_abstractObj.ValidateTest();
                            TC_abstractObj.testCase.TestExecutionStatus = TestRunningStatus.COMPLETED;
                        }
                        catch (Exception e)
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + e);
                        }
                    }
                    // Runs whether or not validation ran, so each selected sub-test's stored
                    // result is pushed into the overall result.
                    for (int i = 0; i < testObj.TestResultObject.TestList.Count; i++)
                    {
                        if (testObj.TestResultObject.TestList[i].m_IsSelected)
                            testObj.TestResultObject.UpdateTestResult(testObj.TestResultObject.TestList[i].TestResult);
                    }
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + e);
            }
        }

        /// <summary>
        /// Checks the FSK reserved value in the captured data against
        /// QIHelper.PowerTransmitterDataPackets_C3; a failure here is logged and does not stop the
        /// remaining validation.
        /// </summary>
        private void PostExecutionChecks(TCExecutionAbstract TC_abstractObj)
        {
            try
            {
                //Check for MPP
                ObjCommunication.obj_MPPhelper.Verify_FSK_reservedValue(TC_abstractObj.testCase.TestResultObject, TC_abstractObj.qIvalidationhelpers, QIHelper.PowerTransmitterDataPackets_C3);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.GetCurrentClassMethodName());
            }
        }

        /// <summary>
        /// An exception from ExecuteTestcase skips the stop time and propagates to the per-case
        /// handler in ExecuteQiTestcases.
        /// </summary>
        private void TestExection(TCExecutionAbstract TC_abstractObj)
        {
            CommonHelper.TestStartTime = DateTime.Now;
            TC_abstractObj.ExecuteTestcase();
            CommonHelper.TestStopTime = DateTime.Now;
        }

        /// <summary>
        /// Shows the coil prompt at most once per coil type until the prompt table is reset, and
        /// never when Enable_Popup is set or the coil type is not a key of PopUpRequired.
        /// </summary>
        private void CoilConnectionCheck(TestCaseDetails testObj)
        {
            if (!CommonHelper.Enable_Popup)
            {
                // A change of coil since the last prompt resets the table, so returning to an
                // earlier coil type prompts again.
                if(CommonHelper.PrevCoilType != testObj.TestResultObject.TestCoilType)
                    CommonHelper.DefaultValuesforPoPUp();
                if (CommonHelper.PopUpRequired.ContainsKey(testObj.TestResultObject.TestCoilType))
                {
                    if (!CommonHelper.PopUpRequired[testObj.TestResultObject.TestCoilType])
                    {
                        // PrevCoilType is updated only when a prompt is shown.
                        CommonHelper.PrevCoilType = testObj.TestResultObject.TestCoilType;
                        CommonHelper.PopUpRequired[testObj.TestResultObject.TestCoilType] = true;
                        // Underscores in the coil type name are shown as '#'.
                        FWAppObj.FWHost.ShowMessage("Please connect " + testObj.TestResultObject.TestCoilType.ToString().Replace('_', '#') + " coil and click Ok.",
                            FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk,System.Windows.Forms.MessageBoxDefaultButton.Button1,
                            System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly, true, null, false);
                    }
                }
            }
        }

        /// <summary>
        /// Builds "&lt;version&gt;.&lt;chapter&gt;.&lt;group&gt;" under the QITestFiles namespace
        /// and returns the first type found, or null. For example, when SelectedSpecVersion is
        /// Version_2_2_1 the first try uses "Version_2_2_1" and then the V_2_2_1 namespace.
        /// </summary>
        private Type GetExpectedCompleteClassNamewithnamespace(TestCaseDetails testObj, string tstgrp)
        {
            string baseclassnamespace = " QiDataModelTPR.TestExecutionFiles.QITestFiles.";
            string _subtestobj = (tstgrp != "") ? tstgrp : testObj.TestCaseEnum.ToString();
            string _abstractObjname = $"{testObj.TestDetailsfromSpecVersion.SelectedSpecVersion.ToString()}.{testObj.TestDetailsfromSpecVersion._chapter}.{_subtestobj}";
            // Type.GetType without an assembly name looks only in the calling assembly and the
            // core library, so test classes must sit in this assembly.
            Type objectType = Type.GetType(baseclassnamespace + _abstractObjname);


            //Backwards Compatibility
            if (objectType == null)
            {
                // Fallbacks go from newest to oldest: V_2_2_1 (only for Version_2_2_1), then
                // V_2_1, V_2_0_1, V_2_0_0 and V_1_3_3. The first namespace holding the class wins.
                if (testObj.TestDetailsfromSpecVersion.SelectedSpecVersion == QIAppMode.Version_2_2_1)
                {
                    _abstractObjname = $"V_2_2_1.{testObj.TestDetailsfromSpecVersion._chapter}.{_subtestobj}";
                    objectType = Type.GetType(baseclassnamespace + _abstractObjname);
                }
                if (objectType == null)
                {
                    _abstractObjname = $"V_2_1.{testObj.TestDetailsfromSpecVersion._chapter}.{_subtestobj}";
                    objectType = Type.GetType(baseclassnamespace + _abstractObjname);
                }
                if (objectType == null)
                {
                    _abstractObjname = $"V_2_0_1.{testObj.TestDetailsfromSpecVersion._chapter}.{_subtestobj}";
                    objectType = Type.GetType(baseclassnamespace + _abstractObjname);
                }
                if (objectType == null)
                {
                    _abstractObjname = $"V_2_0_0.{testObj.TestDetailsfromSpecVersion._chapter}.{_subtestobj}";
                    objectType = Type.GetType(baseclassnamespace + _abstractObjname);
                }
                if (objectType == null)
                {
                    _abstractObjname = $"V_1_3_3.{testObj.TestDetailsfromSpecVersion._chapter}.{_subtestobj}";
                    objectType = Type.GetType(baseclassnamespace + _abstractObjname);
                }
            }
            return objectType;
        }


        /// <summary>Provision to Stop Testcase</summary>
        private bool ResetToDefaultsBeforeTC_Starts(TestCaseDetails testCase)
        {
            if (CommonHelper.ForceStoptestCase)  //If Reset call is initiated stop the testcase by Breaking (outer For-Loop) testcase
            {
                return false;
            }
            else
            {
                // Per-case reset: clears the skip flag, logs the case start, clears the status
                // window and reports the started step.
                CommonHelper.IsSkip_testCase = false;
                ObjCommunication.DebugLogging(testCase.DisplayName, true, DateTime.Now.ToLongTimeString(), testCase);
                StatusWindow.Clearresults();
                ObjCommunication.UpdatetestCurrentStep($"Test: {testCase.TestId}: Started");
                return true;
            }
        }


        /// <summary>
        /// Returns false only when the user cancels the optimum coil prompt. After OK it returns
        /// true whether or not the update succeeded, so callers must check the coil data again.
        /// </summary>
        public bool ValidateAndUpdateOptimumCoilData(TestCaseDetails testObj)
        {
            try
            {
                if (!ObjCommunication.objhelper.ValidateOptimumCoilCheckForExecution(testObj.TestResultObject))
                {
                    WebUIMessageReply retVal = FWAppObj.FWHost.ShowMessage($"Optimum Coil Data is not updated for {testObj.TestResultObject.TestCoilType}. Click OK to execute Optimum coil check. Cancel to abort execution.", "", "", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    if (retVal.ResponseButton == ResponseButton.OK)
                    {
                        // The optimum-position flag is raised only around the update call.
                        btnClickHelper.GetCoilOptimumPosition = true;
                        ObjCommunication.updateCoilOptimumData(testObj.TestResultObject.TestCoilType);
                        btnClickHelper.GetCoilOptimumPosition = false;
                    }
                    else
                    {
                        // Start and stop are stamped with the same moment, so a cancelled case is
                        // recorded with no run time.
                        CommonHelper.TestStartTime = DateTime.Now;
                        CommonHelper.TestStopTime = DateTime.Now;
                        testObj.TestResultObject.UpdateTestDesc($"Optimum Coil Data is not updated for {testObj.TestResultObject.TestCoilType}", -1);
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, "QI_TestExecutionEngine->ValidateAndUpdateOptimumCoilData()->" + e);
            }
            return true;
        }
    }
}
