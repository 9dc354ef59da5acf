/*
 * Runs every selected test case in position order, one at a time. For each one it resets shared
 * static state, finds an executable class by reflection from the spec version, chapter and group
 * or enum name, and then checks three gates: power-profile support, the amber alert and the
 * optimum coil data. Only a test that passes all three is run and validated; any other is marked
 * SKIPPED with a reason. The post-execution checks add sub-results to the test's result object,
 * and UpdateTestResults then folds the selected sub-results into the overall result. The steps
 * share static flags in CommonHelper and QIHelper (PrevPosition, ForceStoptestCase, IsCfgSkipTest,
 * update_MPPDecoderto_V2), so the reset before and after each test must bracket every execution. A
 * stop request takes effect between tests.
 */
using AppFrameWork;
using AppFrameWork.DataBaseInfo;
using WelriNo;
using TelroTra;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace QiDataModelTPR.TestExecutionFiles.MPP
{
    /// <summary>
    /// Drives execution and post-run validation for MPP test cases, using one tester communication
    /// object for every step.
    /// </summary>
    public class MPP_TestExecutionEngine
    {

        /// <summary>
        /// Shared communication and config object; every gate, prompt and validation helper below
        /// goes through it, so it must be set before ExecuteQiTestcases runs.
        /// </summary>
        QI_TesterCommCfg ObjCommunication=null;

        public MPP_TestExecutionEngine()
        {
            ObjCommunication = QI_TesterCommCfg.GetTesterCommCfgObject(false);
        }
        /// <summary>
        /// Always returns false, because sts is never set. An exception in one test is logged, that
        /// test is reset and the run goes on with the next; a thread abort from the stop button
        /// ends the whole run.
        /// </summary>
        public bool ExecuteQiTestcases()
        {

            bool sts = false;
            // Declared outside the loop so the outer catch can still reach the test that was
            // running when a thread abort arrived.
            TestCaseDetails tc = null;
            try
            {
                // Clearing the previous position makes the first test that needs a non-default
                // coil position always show the placement prompt.
                CommonHelper.PrevPosition = "";
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, string.Format(@"At run time TC count {0}", CommonHelper.sortedTestcasesWrtPosition.Count));
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "Starttime" + DateTime.Now.ToString());
                // Going through the position-sorted list keeps tests at the same coil position
                // next to each other, so the placement prompt shows only when the position
                // changes.
                for (int i = 0; i < CommonHelper.sortedTestcasesWrtPosition.Count; i++)
                {
                    tc = CommonHelper.sortedTestcasesWrtPosition[i];
                    try
                    {
                    // An unselected test gets no reset, no logging and no status change.
                    if (tc.IsSelected)
                    {
                     

                        // The coil type is used only in the text of the skip message when optimum
                        // coil data is missing.
                        CoilType selectedCoilTypeintestCase = DBHelper.GetDBInfoFromEnum(tc.TestCaseEnum, TestCaseAttributes.COIL_TYPE);

                        // The start reset runs before the class lookup. A test whose class is not
                        // found gets this reset but not the end reset, and its execution status is
                        // left unchanged.
                        ResetToDefaultsBeforeTC_Starts(tc);
                        
                        // An empty group string makes the class lookup fall back to the test case
                        // enum name.
                        string mppGrp = EnumHelper.GetTestGroupEnum(tc.TestCaseEnum);

                        Type type = GetExpectedCompleteClassNamewithnamespace(tc, mppGrp);
                        if (type != null)
                        {
                            // The resolved class must derive from TCExecutionAbstract and have a
                            // parameterless constructor. Otherwise the cast or CreateInstance
                            // throws, and the inner catch logs the error and resets the test.
                            TCExecutionAbstract tcObj = (TCExecutionAbstract)Activator.CreateInstance(type);
                            tcObj.testCase = tc;
                            // The enum's default value is read as the power profile that decides
                            // whether the tester supports this test.
                            var profile = (SupportedPowerProfile)EnumHelper.GetEnumDefaultValue(tc.TestCaseEnum);
                            string amberLEDMessage = "";
                            if (ObjCommunication.GettestCaseSupprotStatus(profile))
                            {
                                // A true result means the alert condition is present. The method
                                // fills amberLEDMessage by ref, and that text becomes the skip
                                // description below.
                                if (!ObjCommunication.AlertmessageAmb_FOtemp(true, ref amberLEDMessage, tc.TestCaseEnum))
                                {
                                    // ignoreOCPPosition lets the test run even when the optimum
                                    // coil data check fails.
                                    if (ObjCommunication.objhelper.ValidateOptimumCoilCheckForExecution(tc.TestResultObject) || AppController.ignoreOCPPosition)
                                    {
                                        // The coil placement prompt comes before PreExecutionCheck
                                        // so the coil is in place before anything is run.
                                        CheckOptimumCoilPosition(tc);

                                        tcObj.PreExecutionCheck();
                                        tcObj.ExecuteTestcase();


                                        // Validate
                                        PostExecutionChecks(tcObj,mppGrp);

                                        // Only tests that actually ran reach Executed; skipped
                                        // tests keep their previous execution status.
                                        tcObj.testCase.TestExecutionStatus = TestRunningStatus.Executed;
                                    }
                                    else
                                    {
                                        tc.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                                        tc.TestResultObject.UpdateTestDesc("Optimum coil position data for the coil " + EnumHelper.GetEnumDescription(selectedCoilTypeintestCase, true) + " was not loaded,\nPlease run optimum coil position then run the test case.");
                                    }
                                }
                                else
                                {
                                    tc.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                                    tc.TestResultObject.UpdateTestDesc(amberLEDMessage ?? "");
                                }
                            }
                            else
                            {
                                // The switch has only a default branch, so every DUT profile gets
                                // the same unsupported message.
                                switch (QIHelper._dutProfile)
                                {
                                    default:
                                        {
                                            tc.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                                            tc.TestResultObject.UpdateTestDesc("Test case is not supported for :" + QIHelper._dutProfile + " Power Profile");
                                        }
                                        break;
                                }
                            }

                            // The end reset runs for executed and skipped tests alike; it logs the
                            // test's end and applies the force-stop FAIL.
                            ResetToDefaultAfterTC_Ends(tc);
                            // The stop flag is checked only after a test finishes, so a stop
                            // request ends the run between tests.
                            if (CommonHelper.ForceStoptestCase)
                            {
                                // If the test case is asked to force stop in between then return
                                break;
                            }
                        }
                    }
                    }
                    catch (Exception ex)
                    {
                        // A thread abort is rethrown so the outer handler can handle the stop;
                        // every other exception affects only this test.
                        if (ex is System.Threading.ThreadAbortException)
                            throw;
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "MPP_TestExecutionEngine -> ExecuteQiTestcases()" + ex);
                        // Resetting here keeps per-test flags from leaking into the next test.
                        // With the stop flag set, the failed test is also marked FAIL before the
                        // loop ends.
                        ResetToDefaultAfterTC_Ends(tc);
                        if (CommonHelper.ForceStoptestCase)
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                //if execution is aborted by pressing stop button, resetting to default in each testcase
                if (ex is System.Threading.ThreadAbortException)
                {
                    // On an abort with the stop flag set, the interrupted test gets its end reset
                    // and is marked FAIL. Other exceptions that reach this level are only logged.
                    if (CommonHelper.ForceStoptestCase)
                        ResetToDefaultAfterTC_Ends(tc);
                }
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "MPP_TestExecutionEngine -> ExecuteQiTestcases()" + ex);
            }
            return sts;
        }


        /// <summary>
        /// Validation runs only when both gates pass: the connect-direct jumper check and the ping
        /// check in the trace. It also needs test_Skipvalidation to be false. UpdateTestResults
        /// runs in every case, including after an exception, so the overall result always reflects
        /// the sub-results added so far.
        /// </summary>
        public void PostExecutionChecks(TCExecutionAbstract abstractTCObj,string mppgrp)
        {
            try
            {
                // A connect-direct external power halt has already failed the test, so every later
                // validation is skipped.
                if (ValidateConnectIrectJumperAssertion(abstractTCObj.testCase.m_TestResults, abstractTCObj.qIvalidationhelpers))
                {
                    if (ObjCommunication.objhelper.CheckPingInTrace(abstractTCObj.testCase, abstractTCObj.qIvalidationhelpers))
                    {
                        if (!QIHelper.test_Skipvalidation)
                        {
                            // The compatibility mode and power profile are read from the ESDF
                            // configuration on every call, not cached.
                            QIAppMode qiAppMode = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<QIAppMode>(ESDFElement.SelectQICompatibilityMode);
                            DutProfile profile = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<DutProfile>(ESDFElement.PowerProfile);
                            // Here && binds tighter than ||, so this branch takes ICCWPP or MPP
                            // mode with MPP15, or either WPP mode with any profile. For example,
                            // AppMode_WPP_15W with MPP25 lands here, gets the potential power
                            // check and never gets the CAL_OP_RSP check, because the inner
                            // condition requires ICCWPP or MPP with MPP15.
                            if ((qiAppMode == QIAppMode.AppMode_ICCWPP || qiAppMode == QIAppMode.MPP) && profile == DutProfile.MPP15 ||
                            (qiAppMode == QIAppMode.AppMode_WPP_5W || qiAppMode == QIAppMode.AppMode_WPP_15W))
                            {
                                ValidatePotentialLoadPower(abstractTCObj, mppgrp);
                                if (!(QIHelper.grlTestDev_TPR._TestNotreqCAL_Op_RSP_validation.Contains(mppgrp)))
                                    if ((qiAppMode == QIAppMode.AppMode_ICCWPP || qiAppMode == QIAppMode.MPP) && profile == DutProfile.MPP15)
                                        Validate_Cal_Op_Rsp_Status(abstractTCObj.testCase.TestResultObject, abstractTCObj.qIvalidationhelpers);
                            }
                            else if ((qiAppMode == QIAppMode.AppMode_ICCWPP || qiAppMode == QIAppMode.MPP) && profile == DutProfile.MPP25)
                            {
                                // MPP25 in ICCWPP or MPP mode gets the potential power check and,
                                // unless its group is excluded, the CAL_OP_RSP check.
                                ValidatePotentialLoadPower(abstractTCObj, mppgrp);
                                if (!(QIHelper.grlTestDev_TPR._TestNotreqCAL_Op_RSP_validation.Contains(mppgrp)))
                                    Validate_Cal_Op_Rsp_Status(abstractTCObj.testCase.TestResultObject, abstractTCObj.qIvalidationhelpers);
                            }


                            // The FSK error check runs only in plain MPP mode, not in ICCWPP.
                            if (qiAppMode == QIAppMode.MPP)
                            {
                                ValidateFskError(abstractTCObj.testCase.TestResultObject, abstractTCObj.qIvalidationhelpers);
                            }

                            ValidteFSKReserveValue(abstractTCObj);
                            // FODRecursiveCheck may replace validation helper 0 with one rebuilt
                            // from all messages. ValidationWithOptimumPositionCheck runs after it,
                            // so ValidateTest sees the rebuilt helper.
                            FODRecursiveCheck(abstractTCObj);
                            ValidationWithOptimumPositionCheck(abstractTCObj);
                        }
                    }
                }
                UpdateTestResults(abstractTCObj);
            }
            catch(Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + ex);
                UpdateTestResults(abstractTCObj);
            }
        }

        /// <summary>
        /// Builds the type name as namespace, spec version, chapter and then the group or enum
        /// name. For example, version V, chapter C and group G give
        /// QiDataModelTPR.TestExecutionFiles.MPPTestFiles.V.C.G. Returns null when no candidate
        /// exists.
        /// </summary>
        private Type GetExpectedCompleteClassNamewithnamespace(TestCaseDetails testObj, string mppgrp)
        {
            string genericNameSpace = @"QiDataModelTPR.TestExecutionFiles.MPPTestFiles.";
            string cntname;
            if (mppgrp != "")
                cntname = mppgrp;
            else
                cntname = testObj.TestCaseEnum.ToString();
            string cname = testObj.TestDetailsfromSpecVersion.SelectedSpecVersion + "." + testObj.TestDetailsfromSpecVersion._chapter + "." + cntname;
            // Type.GetType with a name that is not assembly-qualified searches only the calling
            // assembly and mscorlib, and returns null when nothing matches.
            Type type = Type.GetType(genericNameSpace + cname);

            if (type == null)
            {
                // Fallback candidates are tried in this listed order, and the first class found
                // wins, so a test defined under an earlier spec folder can serve a later version.
                QIAppMode[] qIAppModes = new QIAppMode[4] { QIAppMode.MPP_V2_3_1, QIAppMode.MPP_V2_2_1, QIAppMode.MPP_V2_1, QIAppMode.MPP };

                foreach (QIAppMode qIAppMode in qIAppModes)
                {
                    // Modes whose numeric value is above the current QIAppmode are skipped, so the
                    // lookup never picks a class from a mode above the one selected.
                    if ((int)qIAppMode > (int)QIHelper.QIAppmode) continue;
                    cname = qIAppMode.ToString() + "."  + testObj.TestDetailsfromSpecVersion._chapter + "." + cntname;
                    type = Type.GetType(genericNameSpace + cname);

                    if (type != null)
                        break;
                }

            }
            
            return type;
        }
       

        /// <summary>
        /// Prompts the user to move the coil only when three things hold: the test's position is
        /// not Default, the test is not on the no-popup list (matched by substring of the enum
        /// name), and the position differs from the one last prompted.
        /// </summary>
        private void CheckOptimumCoilPosition(TestCaseDetails testObj)
        {
            string position = CommonHelper.GetPositionInfo_MPP(testObj.TestCaseEnum);
            if (position != EnumHelper.GetEnumDescription(CoilPositionField.Default, true)
                && !QIHelper.grlTestDev_TPR.positonPopupNotRequiredTestcases.Any(tc => testObj.TestCaseEnum.ToString().Contains(tc)))
            {
                if (string.IsNullOrEmpty(CommonHelper.PrevPosition) || CommonHelper.PrevPosition != position)
                {
                    // The position is recorded before the message is shown, so the next test at
                    // the same position is not prompted again.
                    CommonHelper.PrevPosition = position;
                    ObjCommunication.ShowMessage_Place_and_remove("Adjust the position of the coil to " + position + ""
                        , FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK);
                }
            }

        }

        private void ValidationWithOptimumPositionCheck(TCExecutionAbstract abstractTCObj)
        {
            string position = CommonHelper.GetPositionInfo_MPP(abstractTCObj.testCase.TestCaseEnum);
            // Both SS-check exemption flags and the no-popup flag use substring matching, so a
            // list entry matches any test or group name that contains it.
            var isSSCheckNNreq = QIHelper.grlTestDev_TPR._TestNotreqSSCheck.Any(x => (abstractTCObj.testCase.TestCaseEnum.ToString().Contains(x)));
            var isSSCheckNNreq2 = QIHelper.grlTestDev_TPR._TestNotreqSSCheck.Any(x => (abstractTCObj.testCase.TestGroup.ToString().Contains(x)));
            var positionpopupNotReq = QIHelper.grlTestDev_TPR.positonPopupNotRequiredTestcases.Any(x => (abstractTCObj.testCase.TestCaseEnum.ToString().Contains(x)));
            // With optimum coil disabled, the SS check is replaced by a passing note sub-result.
            // Both branches then run ValidateTest and the halt assertion check.
            if (AppController.projectConfiguration.TesterConfigurationModel.isOptimumCoilEnable==false)
            {
                // The condition holds for Default or Optimum positions that are not SS-check
                // exempt, or for any test on the no-popup list.
                if (((position == EnumHelper.GetEnumDescription(CoilPositionField.Default, true)
                    || position == EnumHelper.GetEnumDescription(CoilPositionField.Optimum, true)) && !isSSCheckNNreq && !isSSCheckNNreq2)
                    || positionpopupNotReq)
                {
                     // Because Optimum is excluded here, the note goes to Default-position tests
                     // and to no-popup tests at any position other than Optimum.
                     if (position != EnumHelper.GetEnumDescription(CoilPositionField.Optimum, true))
                     {
                        QITestResult qITestResult = new QITestResult("", 0);
                        string des = "Note : The optimum coil position is disabled";
                         qITestResult = new QITestResult(des ?? "", 0);
                        // The note is not added to a test that is already SKIPPED, so it cannot
                        // turn a skipped test into a pass.
                        if (abstractTCObj.testCase.TestResultObject.TestResult != TestResult.SKIPPED)
                        {
                            qITestResult.UpdateTestResult(TestResult.PASS);
                            abstractTCObj.testCase.TestResultObject.AddTest(qITestResult, true);
                        }
                    }

                }
                abstractTCObj.ValidateTest();
                ValidateTestHaltAssertion(abstractTCObj);
            }
            else
            {
                // The same condition as the disabled branch decides when the MPP SS check runs
                // against helper 0's data.
                if (((position == EnumHelper.GetEnumDescription(CoilPositionField.Default, true)
                    || position == EnumHelper.GetEnumDescription(CoilPositionField.Optimum, true)) && !isSSCheckNNreq && !isSSCheckNNreq2) || positionpopupNotReq)
                   ObjCommunication.objhelper.ValidateSSCheck_MPP(abstractTCObj.testCase.TestResultObject, abstractTCObj.qIvalidationhelpers, abstractTCObj.ObjComm);
                abstractTCObj.ValidateTest();
                ValidateTestHaltAssertion(abstractTCObj);
            }

        }
        /// <summary>
        /// The halt check runs only for an ICC coil and only when at least one validation helper
        /// exists; otherwise the case is just logged.
        /// </summary>
        private void ValidateTestHaltAssertion(TCExecutionAbstract abstractTCObj)
        {
                if (QIHelper.SelectedcoilTypeinFW == CoilType.ICC)
                {
                    if (abstractTCObj.qIvalidationhelpers.Count > 0)
                        ValidateTestHalt(abstractTCObj.testCase.TestResultObject, abstractTCObj.qIvalidationhelpers[0].FWassersionMsgs);
                    else
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "No messages updated to perform TestHalt validation");
                }
                else { 
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, string.Format(@"{0}, Coil type: {1}", abstractTCObj.testCase.TestCaseEnum, QIHelper.SelectedcoilTypeinFW)); 
                }
        }

        /// <summary>
        /// Adds a single FAIL sub-result for the first FSK_Error_80 message in helper 0, and adds
        /// nothing when there is none. Any exception is logged and leaves the result unchanged.
        /// </summary>
        private void ValidateFskError(QITestResult testObj, List<QIvalidationhelper> qIvalidationhelpers)
        {
            try
            {
                QITestResult qITestResult = null;
                if (qIvalidationhelpers != null && qIvalidationhelpers.Count > 0)
                {
                    qITestResult = new QITestResult("Verify FSK Preamble", 0);
                    QIMsg fskerror = qIvalidationhelpers[0].qIMsgs.Find(x => x.msgType == MsgType.FSK_Error_80);
                    if (fskerror != null)
                    {
                        qITestResult.UpdateTestResult(TestResult.FAIL);
                        ObjCommunication.obj_MPPhelper.UpdateTestResultswithMapping(qITestResult, fskerror, "Observed FSK data packet with " + fskerror.MsgDesc);
                        testObj.AddTest(qITestResult, true);

                    }
                }
                else
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + "-> qIvalidationhelpers is null");
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + ex.Message);
            }
        }
        /// <summary>
        /// Calls UpdateTestResult once for each selected sub-test, in list order. How those calls
        /// combine into the overall result is decided by QITestResult.
        /// </summary>
        private void UpdateTestResults(TCExecutionAbstract abstractTCObj)
        {
            for (int lst = 0; lst < abstractTCObj.testCase.TestResultObject.TestList.Count; lst++)
            {
                if (abstractTCObj.testCase.TestResultObject.TestList[lst].m_IsSelected)
                    abstractTCObj.testCase.TestResultObject.UpdateTestResult(abstractTCObj.testCase.TestResultObject.TestList[lst].TestResult);
            }
        }

        /// <summary>
        /// Acts only when there is exactly one validation helper. Test cases in the fixed list keep
        /// their messages. Every other test has helper 0 replaced by one rebuilt from all messages
        /// and the total message count, with coil type None. Then, if a renegotiation is observed,
        /// its phase is merged into the power transfer phase.
        /// </summary>
        private void FODRecursiveCheck(TCExecutionAbstract abstractTCObj)
        {
            List<string> MFNReqFreq = new List<string> { "TD_12_1_1", "TD_12_1_2", "TD_12_2_6", "TD_12_2_7", "MPP_PTX_FOD_MPLA2_PARAM_CHECK", "PTX_APX_DIG_DRX_002" };
            if (abstractTCObj.qIvalidationhelpers.Count == 1)
            {
                if (MFNReqFreq.Any(x => abstractTCObj.testCase.TestCaseEnum.ToString().Contains(x)))
                {
                    // Do not update the MFN frequency these test cases
                }
                else
                {
                    QIvalidationhelper newPhase = new QIvalidationhelper(ObjCommunication.obj_MPPhelper.Getupdatedmsgs_MPP_TPR(abstractTCObj.qIvalidationhelpers[0].allmgs, ObjCommunication.AllmsgCount),0,CoilType.None);
                    abstractTCObj.qIvalidationhelpers[0] = newPhase;
                }

                if (ObjCommunication.obj_MPPhelper.isRenegotiateObserved(abstractTCObj.qIvalidationhelpers[0].QIPhaseControl))
                    ObjCommunication.obj_MPPhelper.mergeRenegoPhaseWithPTphase(abstractTCObj.qIvalidationhelpers[0].QIPhaseControl);
            }
        }

        private void ValidatePotentialLoadPower(TCExecutionAbstract abstractTCObj,string mppgrp)
        {
            QIAppMode qiAppMode = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<QIAppMode>(ESDFElement.SelectQICompatibilityMode);
            // When the EnableShowPotentialPower setting is true, both the ECAP and the 15 W
            // potential power checks are skipped.
            if (!(bool)FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.EnableShowPotentialPower))
            {
                if (!(QIHelper.grlTestDev_TPR._ValidateEcapParamTestNotSup.Contains(mppgrp)))
                {
                    // The last argument is true only for ICCWPP or MPP mode, and ECAP validation
                    // is skipped for groups on the unsupported list.
                    ObjCommunication.obj_MPPhelper.ValidateECAP_Parameters(abstractTCObj.testCase.TestResultObject, abstractTCObj.qIvalidationhelpers, qiAppMode == QIAppMode.AppMode_ICCWPP || qiAppMode == QIAppMode.MPP? true : false);
                
                }
                ObjCommunication.obj_MPPhelper.Validate_PotentialPower_15W(abstractTCObj.testCase.TestResultObject, abstractTCObj.qIvalidationhelpers);
            }
        }
        /// <summary>
        /// Scans every CAL_Op_Rsp message in helper 0 and fails on the first one whose status
        /// element is 1, 2 or 3. For example, statuses 0, 0, 2, 3 add one FAIL sub-result reading
        /// "status 2" and stop there. If no status matches, no sub-result is added.
        /// </summary>
        private void Validate_Cal_Op_Rsp_Status(QITestResult testObj, List<QIvalidationhelper> qIvalidationhelpers)
        {
            if (qIvalidationhelpers != null && qIvalidationhelpers.Count > 0)
            {
                QITestResult qITestResult = new QITestResult("Verify CAL_OP_RSP status", 0);
                
                List<QIMsg> cal_RSP_OP = qIvalidationhelpers[0].qIMsgs.FindAll(x => x.msgType == MsgType.CAL_Op_Rsp);
                

                for(int cnt=0; cnt<cal_RSP_OP.Count; cnt++)
                {
                    QIMsgElement cal_Element = cal_RSP_OP[cnt].iMsgElements.GetMsgElement(MsgDecodedEnum.CAL_OP_RSP_Status);
                    if (cal_Element != null)
                    {
                        int status = cal_Element.ParamValue;
                        if (status == 1 || status == 2 || status == 3)
                        {
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            ObjCommunication.obj_MPPhelper.UpdateTestResultswithMapping(qITestResult, cal_RSP_OP[cnt], string.Format("Observed CAL_OP_RSP with status {0}", status));
                            testObj.AddTest(qITestResult, true);
                            break;
                        }
                    }
                }
            }
            else
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "Validate_Cal_Op_Rsp_Status -> qIvalidationhelpers is null");
            
        }

        private void ValidteFSKReserveValue(TCExecutionAbstract abstractTCObj)
        {
            // Verifies the FSK reserved values against both the MPP and the C3 transmitter packet
            // definitions.
            ObjCommunication.obj_MPPhelper.Verify_FSK_reservedValue(abstractTCObj.testCase.TestResultObject, abstractTCObj.qIvalidationhelpers, QIHelper.PowerTransmitterDataPackets_MPP, QIHelper.PowerTransmitterDataPackets_C3);
        }

        #region Resetting Functions
        /// <summary>
        /// Clears the skip flags and the decoder flag, clears the status window, logs the test
        /// start, shows the current step and records the start time. It must run before the test
        /// class executes.
        /// </summary>
        private void ResetToDefaultsBeforeTC_Starts(TestCaseDetails testObj)
        {
            CommonHelper.IsSkip_testCase = false;
            CommonHelper.IsCfgSkipTest = false;
            QIHelper.update_MPPDecoderto_V2 = false;
            StatusWindow.Clearresults();
            ObjCommunication.DebugLogging(testObj.DisplayName, true,
                DateTime.Now.ToLongTimeString(), testObj);
            ObjCommunication.UpdatetestCurrentStep(@"Test: " + testObj.TestId + ": Started");
            FWAppObj.FWHost.RTDataManager.enable_Vrect_comp_OCP_Test = false;
            CommonHelper.TestStartTime = DateTime.Now;
        }
        /// <summary>
        /// Returns true only when a test is given. If the stop flag is set, the test's overall
        /// result is forced to FAIL whatever its sub-results were.
        /// </summary>
        private bool ResetToDefaultAfterTC_Ends(TestCaseDetails testObj)
        {
            bool sts = false;
            CommonHelper.IsCfgSkipTest = false;
            CommonHelper.TestStopTime = DateTime.Now;

            if (QIHelper.update_MPPDecoderto_V2)
                QIHelper.update_MPPDecoderto_V2 = false;
            if (testObj != null)
            {
                ObjCommunication.DebugLogging(testObj.DisplayName, false,
                    DateTime.Now.ToLongTimeString(), testObj);
                if (CommonHelper.ForceStoptestCase)
                    testObj.TestResultObject.TestResult = TestResult.FAIL;
                sts = true;
            }
            return sts;
        }
        #endregion

        #region Read Logs
        /// <summary>
        /// Function to validate the test halt assertion
        /// </summary>
        /// <param name="FWassersionMsgs"></param>
        /// <returns></returns>
        private bool ValidateTestHalt(QITestResult testcase,List<AssersionMsg> FWassersionMsgs)
        {
            // Looks for the first failing assertion in the streamer's list, not in the list passed
            // in; that list is used only in the log line. A null communication object, streamer or
            // list, or an empty list, means no halt is found, and the method returns false.
            bool status = false;
            AssersionMsg FWTH_Assersion = null;

            if (ObjCommunication?.m_StrmSrv?.FWAserMsgList?.Count > 0)
                FWTH_Assersion = ObjCommunication.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Fail);
            if (FWTH_Assersion != null)
            {
                status = true;
                AssertionMsgElement TH_Reason = FWTH_Assersion.assertionMsgElements.GetMsgElement(MsgDecodedEnum.test_halt_reason);
                AssertionMsgElement Invalid_Exe = FWTH_Assersion.assertionMsgElements.GetMsgElement(MsgDecodedEnum.Invalid_Exe);
                // When the invalid-execution element is absent, its value stays 0.
                double invalidExe_Value = 0;
                if (Invalid_Exe != null)
                    invalidExe_Value = Invalid_Exe.DecodedVal;

                testcase.UpdateTestResult(TestResult.FAIL);
                string reason = "";
                // When the decoded halt reason is 7, the description comes from the
                // invalid-execution value; any other reason is mapped directly to halt reason
                // text.
                if ((int)TH_Reason.DecodedVal == 7)
                    reason = ObjCommunication.obj_MPPhelper.GetTestHaltReason_InvalidExe((Invalid_Execution)((int)invalidExe_Value));
                else
                    reason = ObjCommunication.obj_MPPhelper.GetTestHaltReason((TestHalt_Reason)(int)TH_Reason.DecodedVal);
                testcase.UpdateTestDesc(reason);
            }
            else
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "Test halt validation: Assertion message count test cases- " + FWassersionMsgs.Count
                     + " Streamer assertion count- " + ObjCommunication.m_StrmSrv.FWAserMsgList.Count);
            return status;
        }

        /// <summary>
        /// Validates TestHalt assertion for connect direct jumper
        /// </summary>
        /// <param name="qITestResult"></param>
        /// <param name="qIvalidationhelper"></param>
        /// <returns></returns>
        private bool ValidateConnectIrectJumperAssertion(QITestResult qITestResult, List<QIvalidationhelper> qIvalidationhelper)
        {
            // Returns false only when the streamer's first failing assertion carries the
            // connect-direct external power invalid-execution value; in that case it also fails
            // the result and sets its description. Any exception is logged, and the method returns
            // true so validation goes on.
            bool testHaltStatus = true;
            try
            {
                AssersionMsg FWTH_Assersion = null;
                if (qIvalidationhelper != null)
                {
                    if (qIvalidationhelper.Count > 0)
                    {
                        var FWassersionMsgs = qIvalidationhelper[0].FWassersionMsgs;
                        // The helper's own assertion list only decides whether to search; the
                        // assertion itself is taken from the streamer's list.
                        if (FWassersionMsgs?.Count > 0)
                            FWTH_Assersion = ObjCommunication.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Fail);
                        if (FWTH_Assersion != null)
                        {
                            AssertionMsgElement Invalid_Exe = FWTH_Assersion.assertionMsgElements.GetMsgElement(MsgDecodedEnum.Invalid_Exe);
                            if (Invalid_Exe != null)
                            {
                                if (Invalid_Exe.DecodedVal == (double)Invalid_Execution.E_CONNECT_DIRECT_EXTERNAL_POWER_ERROR)
                                {
                                    qITestResult.UpdateTestResult(TestResult.FAIL);
                                    string reason = ObjCommunication.obj_MPPhelper.GetTestHaltReason_InvalidExe((Invalid_Execution)((int)Invalid_Exe.DecodedVal));
                                    qITestResult.UpdateTestDesc(reason);
                                    testHaltStatus = false;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info,
                    MethodBase.GetCurrentMethod().Name + " -> Exception: " + ex.Message);
            }
            return testHaltStatus;
        }
        #endregion
    }
}
