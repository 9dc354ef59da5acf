/*
 * Runs the shared packet checks that follow each MPP compliance test case and appends their
 * outcomes as child results. ValidateCommonCheck handles a normal test case using its first
 * validation helper, and ValComCheckForRepeatTC does the same for one sequence of a repeated case.
 * Both first decide from the coil position and the optimum-coil setting whether the signal
 * strength (SS) check applies. They then call the reserved-value, phase-sequence,
 * device-identification and power-level checks in a fixed order. ValidateSSCheck_MPPTPT finds the
 * first receiver SIG request inside an assertion-bounded index window and compares its signal
 * value with the configured optimum-position value.
 */
using AppFrameWork;
using QiDataResultsModel;
using WelvoTra.MPP_Development;
using System;
using System.Collections.Generic;
using System.Linq;
using static WelvoTra.MPP_Development.Constants_MPP_TPT;

namespace WelvoTra
{
    public partial class MPP_Helper
    {
        /// <summary>
        /// Reads the shared property bag and project configuration, so both must be set before a
        /// test case is validated. When the helper list is empty or isMainCheckReq is false, no
        /// result is added at all.
        /// </summary>
        public void ValidateCommonCheck(TestCaseDetails testObj, dynamic testCase)
        {
            try
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.IDP, $"Entered {System.Reflection.MethodBase.GetCurrentMethod().Name}");

                // If the property bag returns null or a non-bool value, this unboxing cast throws,
                // and the catch below ends the method before any check is added.
                bool isCommonChkReq = (bool)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.isCommonChkReq);


                if ((testCase.qIvalidationhelpers.Count > 0) && (isMainCheckReq))
                {

                    MPP_Validations mPP_Validations = new MPP_Validations();

                    // Only the first validation helper is examined here; any further helpers in
                    // the list are ignored.
                    QIvalidationhelper qiPktData = testCase.qIvalidationhelpers[0];
                    ComplianceTestEnum CurrTestEnum = testObj.m_TestCaseEnum;
                    var currentCoilPos = QiDataResultsModel.CommonHelper.GetPositionInfo_MPP(testObj.TestCaseEnum);
                    EnableDebuglogging(CurrTestEnum,currentCoilPos);

                    if(AppController.projectConfiguration.TesterConfigurationModel.isOptimumCoilEnable)
                    {
                        // The SS check runs only when the position matches the optimum position,
                        // or AppController.ignoreOCPPosition is set, and the test case is not in
                        // CasesNotApplicableforOptimumCoilPos. Otherwise a SKIPEDME entry naming
                        // the position is recorded, so the report shows why the check did not run.
                        if (TPT_SSV_Valdiation_Applicable(currentCoilPos) && !Constants_MPP_TPT.CasesNotApplicableforOptimumCoilPos.Contains(CurrTestEnum))
                            ValidateSSCheck_MPPTPT(testObj.TestResultObject, qiPktData);
                        else
                        {
                            // test that shoudd to be skipped case
                            string testdesc = "Skipped SS Check because of " + currentCoilPos + " position";
                            QITestResult testqq = new QITestResult(testdesc ?? "");
                            testqq.UpdateTestResult(TestResult.SKIPEDME);
                            testObj.TestResultObject.AddTest(testqq);

                        }
                           
                    }
                    else
                    {
                        // flag is false , so remainin cases will be skipeed and appened
                        if (currentCoilPos.Trim() == EnumHelper.GetEnumDescription(AppFrameWork.CoilPositionField.OptimumPosition))   // added check became UI was also enabling these test for OCP type . 
                        {
                            // With the optimum coil option off, only tests run at the optimum
                            // position get a skipped note; tests at other positions record nothing
                            // for the SS check.
                            QITestResult waringTestSS = new QITestResult("");
                            var testdesc = $"Note : The optimum coil position is disabled";
                            waringTestSS = new QITestResult(testdesc ?? "");
                            waringTestSS.UpdateTestResult(TestResult.SKIPEDME);
                            testObj.TestResultObject.AddTest(waringTestSS);
                        }

                    }

                    // These checks run whatever the SS outcome, and their results appear in the
                    // report in this order; the negative power level check additionally requires
                    // isCommonChkReq.
                    Verify_ASK_reservedValue(testObj.TestResultObject, qiPktData);
                    

                    ValidatePhaseSequence(qiPktData, testObj.TestResultObject, CurrTestEnum);
                    ValDeviceIdentInIDPkt(qiPktData, testObj.TestResultObject, CurrTestEnum);
                    ValPowerLevelInSRQ_EGPL(qiPktData, testObj.TestResultObject, CurrTestEnum);
                    if (isCommonChkReq)
                    {
                        ValNegPowerLevel_Prect(qiPktData, testObj.TestResultObject, CurrTestEnum);
                    }
                 }

            }
            catch (Exception ex)
            {
                // An exception at any step stops the remaining checks, but results already added
                // to the test result object are kept.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.QiException, $"{StaticHelpers.GetCurrentClassMethodName(ex)}");
            }

        }


        /// <summary>
        /// Only writes three IDP debug lines: the test case, the current versus expected coil
        /// position, and the user's optimum coil selection.
        /// </summary>
        static void EnableDebuglogging(ComplianceTestEnum CurrTestEnum, string currentCoilPos)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.IDP, $"===== OCP Check logs ({CurrTestEnum})=====");
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.IDP, $"current coil position : {currentCoilPos}, expected = {EnumHelper.GetEnumDescription(CoilPositionField.OptimumPosition)} ");
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.IDP, $"isOptimumCoilEnable : {AppController.projectConfiguration.TesterConfigurationModel.isOptimumCoilEnable} (user selection)");
        }

        /// <summary>
        /// Returns false for a null or empty position. Otherwise it returns true on an exact match
        /// with the optimum position description, or whenever AppController.ignoreOCPPosition is
        /// set, whatever the position.
        /// </summary>
        static bool TPT_SSV_Valdiation_Applicable(string currentCoilPos)
        {
            if (string.IsNullOrEmpty(currentCoilPos)) return false;
            return currentCoilPos == EnumHelper.GetEnumDescription(CoilPositionField.OptimumPosition) || AppController.ignoreOCPPosition ;
        }

        /// <summary>
        /// Per-sequence variant that writes its results to eachSeqTest, and runs the SS block only
        /// when isSSchkreq is true. It has no helper-count or isMainCheckReq gate, so the
        /// reserved-value, phase, identification and power-level checks run on every call.
        /// </summary>
        public void ValComCheckForRepeatTC(QIvalidationhelper QiPktData, QITestResult eachSeqTest, TestCaseDetails testDetails, bool isSSchkreq = false)
        {
            try
            {
                var currTestEnum = testDetails.m_TestCaseEnum;
                // This local reads the isCommonChkReq property and gates only the negative power
                // level check below.
                var isMainCheckReq = (bool)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.isCommonChkReq);

                if (isSSchkreq)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.IDP, $"Entered {System.Reflection.MethodBase.GetCurrentMethod().Name}");
                    string currentCoilPos = QiDataResultsModel.CommonHelper.GetPositionInfo_MPP(testDetails.TestCaseEnum);
                    EnableDebuglogging(testDetails.m_TestCaseEnum, currentCoilPos);
                    if (AppController.projectConfiguration.TesterConfigurationModel.isOptimumCoilEnable)
                    {
                        // The coil type is set to SFOD whenever the optimum coil option is on,
                        // even when the SS check is then skipped.
                        eachSeqTest.TestCoilType = CoilType.SFOD;

                        // The position is trimmed before the comparison, and unlike
                        // TPT_SSV_Valdiation_Applicable, AppController.ignoreOCPPosition is not
                        // consulted here.
                        if (currentCoilPos.Trim() == (EnumHelper.GetEnumDescription(CoilPositionField.OptimumPosition)) && !Constants_MPP_TPT.CasesNotApplicableforOptimumCoilPos.Contains(currTestEnum))
                            ValidateSSCheck_MPPTPT(eachSeqTest, QiPktData, true);

                        else
                        {
                            // test that shoudd to be skipped case
                            string testdesc = "Skipped SS Check because of " + currentCoilPos + " position";
                            QITestResult testqq = new QITestResult(testdesc ?? "");
                            testqq.UpdateTestResult(TestResult.SKIPEDME);
                            eachSeqTest.AddTest(testqq);
                        }
                    }
                    else
                    {
                        // flag is false , so remainin cases will be skipeed and appened
                        if (currentCoilPos.Trim() == EnumHelper.GetEnumDescription(CoilPositionField.OptimumPosition))   // added check became UI was also enabling these test for OCP type . 
                        {
                            QITestResult waringTestSS = new QITestResult("");
                            var testdesc = $"Note : The optimum coil position is disabled";
                            waringTestSS = new QITestResult(testdesc ?? "");
                            waringTestSS.UpdateTestResult(TestResult.SKIPEDME);
                            eachSeqTest.AddTest(waringTestSS);
                        }

                    }
                }
                // The true flag marks these as repeat-case calls, matching the third argument
                // passed to ValidateSSCheck_MPPTPT above.
                Verify_ASK_reservedValue(eachSeqTest, QiPktData, true);
               
                // The phase-sequence check always receives Epp1WTPtx_TC3_2_11 here, not
                // currTestEnum.
                ValidatePhaseSequence(QiPktData, eachSeqTest, ComplianceTestEnum.Epp1WTPtx_TC3_2_11);
               
                ValDeviceIdentInIDPkt(QiPktData, eachSeqTest, currTestEnum);
                ValPowerLevelInSRQ_EGPL(QiPktData, eachSeqTest, currTestEnum);
                if (isMainCheckReq)
                {
                    ValNegPowerLevel_Prect(QiPktData, eachSeqTest, currTestEnum);
                }
             }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.QiException, $"{StaticHelpers.GetCurrentClassMethodName(ex)}");
            }
        }

        /// <summary>
        /// Adds at most one result to testcase, and only when validateSSCheckVal is set and
        /// AppController.currentTestcaseOCP is non-null; in any other case it records nothing.
        /// </summary>
        public bool ValidateSSCheck_MPPTPT(QITestResult testcase, QIvalidationhelper qiPkData, bool isRepeatTCCheck = false)
        {
            bool retval = false;
            try
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.IDP, $"Entered {System.Reflection.MethodBase.GetCurrentMethod().Name}");
                double ssValMeasured = -1, ssValReported = -1;
                if (validateSSCheckVal)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.IDP, $"FW SS value {AppController.CoilOptimumPosition.Count}");
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.IDP, $"VcurrentTestcaseOCP!=null check : {AppController.currentTestcaseOCP }");
                    if (AppController.currentTestcaseOCP != null)
                    {

                        List<QIMsg> allMsgSSVfilter = qiPkData.qIMsgs;
                        // The search window defaults to the whole capture. StInd starts at 0, and
                        // SpInd falls back from the 360 kHz assertion index to TestStopInd, then
                        // to the last index of allmgs.
                        int StInd = 0; int SpInd = 0;
                        if (qiPkData.tcParams._128kHzAssertion != null)
                            StInd = qiPkData.tcParams._128kHzAssertion.iMsgInd;  // holds assertion msg 41 , e5 in 95w case if not 41 , e5 is considered until stop ind
                        if (qiPkData.tcParams._360kHzAssertion != null)
                            SpInd = qiPkData.tcParams._360kHzAssertion.iMsgInd; // holds assertion msg 41 , e5 in 95w case 
                        else if (qiPkData.tcParams.TestStopInd != -1)
                            SpInd = qiPkData.tcParams.TestStopInd;
                        else
                            SpInd = qiPkData.allmgs.Count - 1;

                        // List.Find returns the first match, so the earliest receiver-sent SIG
                        // request inside the inclusive window is used; null means no such packet
                        // exists.
                        QIMsg ssvMsg = allMsgSSVfilter.Find(x => x.iMsgInd >= StInd && x.iMsgInd <= SpInd && x.IsTesterMsg == false && x.msgCategory == MsgCategory.REQ && x.msgType == MsgType.REQ_SIG);

                        QITestResult testRes = new QITestResult("");
                        if (ssvMsg != null)
                        {
                            ssValMeasured = ssvMsg.iMsgElements.GetMsgElement(MsgDecodedEnum.Signal_Type_E14).ParamValue;
                            string testdesc = "";

                            // The tolerance is ±1% of the configured value, so for a value of 200
                            // the measured signal must lie between 198 and 202 inclusive. An
                            // out-of-range reading fails when the optimum coil option is on and is
                            // marked skipped otherwise.
                            if (ssValMeasured >= (AppController.currentTestcaseOCP.value - (AppController.currentTestcaseOCP.value * 0.01)) && ssValMeasured <= (AppController.currentTestcaseOCP.value + (AppController.currentTestcaseOCP.value * 0.01)))
                            {
                                testdesc = $"SS Value is within SSVMAX({AppController.currentTestcaseOCP.value})";
                                testRes = new QITestResult(testdesc ?? "");
                                testRes.UpdateTestResult(TestResult.PASS);
                            }
                            else if (AppController.projectConfiguration.TesterConfigurationModel.isOptimumCoilEnable)
                            {
                                testdesc = $"SS Value is not within 1% of SSVMAX({AppController.currentTestcaseOCP.value})";
                                testRes = new QITestResult(testdesc ?? "");
                                testRes.UpdateTestResult(TestResult.FAIL);
                            }
                            else
                            {
                                testdesc = $"SS Value is not within 1% of SSVMAX({AppController.currentTestcaseOCP.value})";
                                testRes = new QITestResult(testdesc ?? "");
                                testRes.UpdateTestResult(TestResult.SKIPEDME);
                            }

                            // Records the packet start time and measured SS value in the mapped
                            // note alongside the verdict.
                            UpdateTestResultswithMapping(testRes, ssvMsg, $"SIG packet found at {ssvMsg.dStartTime}s, SS Value({ssValMeasured})");
                        }
                        else
                        {
                            // A missing SIG packet counts as a failure whatever the optimum coil
                            // setting.
                            testRes.UpdateTestResult(TestResult.FAIL);
                            testRes.UpdateTestDesc("SIG packet was not found");
                        }
                        testcase.AddTest(testRes);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.IDP, $"{System.Reflection.MethodBase.GetCurrentMethod().Name}" + ex);
            }
            return retval;
        }


        /// <summary>
        /// Keeps only SIG requests captured at 128 kHz, in their original order; an empty input
        /// gives an empty list.
        /// </summary>
        private List<QIMsg> Filter128SSpackets(List<QIMsg> allmsgs)
        {
            List<QIMsg> fil128packets = new List<QIMsg>();
            foreach (QIMsg itm in allmsgs)
            {
                if (itm.msgType == MsgType.REQ_SIG)
                {
                    if (itm.operatingFreq == OperatingFrequency._128kHz)
                        fil128packets.Add(itm);
                }
            }
            return fil128packets;
        }
        /// <summary>
        /// Get the assertion packet based on the test condition and Start index
        /// </summary>
        /// <param name="QiPktData"></param>
        /// <param name="testCnd"></param>
        /// <param name="stInd"></param>
        /// <returns></returns>
        private AssersionMsg GetTestAssBasedOnGivenTestCond(QIvalidationhelper QiPktData, int testCnd, int stInd)
        {
            AssersionMsg testAssMg = null;
            try
            {
                // Only passing assertions at or after stInd are candidates, and they stay in list
                // order.
                List<AssersionMsg> filtTestAssr = QiPktData.FWassersionMsgs.FindAll(x => x.iMsgInd >= stInd && x.testStatus == TestStatus.PASS);
                // A test condition of -1 accepts any condition, so the first candidate is
                // returned.
                if (testCnd == -1)
                {
                    if (filtTestAssr?.Count > 0)
                    {
                        testAssMg = filtTestAssr[0];
                    }
                }
                else
                {
                    for (int i = 0; i < filtTestAssr?.Count; i++)
                    {
                        // Item2 reports whether the Test_Condition element was decoded, and only
                        // decoded values equal to testCnd match. For example, with candidates
                        // carrying conditions 1, 3, 3 and testCnd 3, the second candidate is
                        // returned.
                        var asstCnd = GetAssrtEleDecodedVal(filtTestAssr[i].assertionMsgElements, MsgDecodedEnum.Test_Condition_E_2097);
                        double asstDeco = asstCnd.Item1;
                        if (asstCnd.Item2 && asstDeco == testCnd)
                        {
                            testAssMg = filtTestAssr[i];
                            break;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.IDP, $"{ex.ToString()}");
            }
            // Null when no candidate matches or when an exception was logged.
            return testAssMg;
        }
    }
}
