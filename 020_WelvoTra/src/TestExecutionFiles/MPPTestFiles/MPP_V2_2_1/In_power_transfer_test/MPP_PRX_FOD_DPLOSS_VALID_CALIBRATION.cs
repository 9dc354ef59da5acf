/*
 * Checks a power-transfer calibration capture from the tester against fixed limits and records a
 * result for each check. ExecuteTestcase runs the tester and wraps the logged messages in a
 * validation helper. ValidateSubTest first requires a passing ping phase and a logged
 * power-transfer phase, then runs the checks in a fixed order. TestResult2 must run before the
 * capture checks, because it stores the CAL start and end message indices that TestResult3_4_5_6_8
 * uses to select capture reports. Each check writes its result, its description and its
 * packet/time mapping, and may add a measurement to testCase.m_MeasurementObj.
 */
using AppFrameWork;
using CalibLibrary;
using WelvoTra.TestExecutionFiles;
using System;
using System.Collections.Generic;
using System.Linq;
using static AppFrameWork.ExtensionMethods;
using QiDataResultsModel;
namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.In_power_transfer_test
{
    /// <summary>
    /// This test case verifies that preliminary validation calibration parameters are reset when 
    /// one of the parameters used in validation calibration procedure exits pre-defined limits
    /// </summary>
    public class MPP_PRX_FOD_DPLOSS_VALID_CALIBRATION : TCExecutionAbstract
    {
        private readonly string PLA2ShortName = string.Empty;
        private readonly string CALEnterShortName = string.Empty;
        private readonly string CALExitShortName = string.Empty;
        private readonly string CALCaptureShortName = string.Empty;
        private readonly int requiredPLA2Count = 0;
        private readonly int tCalExpectedDuration = 0;
        private readonly int expectedMinMaxPrectDiff = 0;
        /// <summary>
        /// Each Prect band holds its lower and upper limits, both inclusive when filtering, plus
        /// the point count it is compared with and the measurement type under which that count is
        /// recorded.
        /// </summary>
        private (double startLimit, double endLimit, int expectedminPoints, MeasurementType_TPT measurementType) prectLevel1 = (startLimit: 0, endLimit: 0, expectedminPoints: 0, MeasurementType_TPT.Reserved);
        private (double startLimit, double endLimit, int expectedminPoints, MeasurementType_TPT measurementType)  prectLevel2 = (startLimit: 0, endLimit: 0, expectedminPoints: 0, MeasurementType_TPT.Reserved);
        private (double startLimit, double endLimit, int expectedminPoints, MeasurementType_TPT measurementType) prectLevel3 = (startLimit: 0, endLimit: 0, expectedminPoints: 0, MeasurementType_TPT.Reserved);
        /// <summary>
        /// Set by TestResult6 to the highest and lowest Prect found across all capture reports; -1
        /// means TestResult6 has not run.
        /// </summary>
        private (double min, double max) prectDiffTR6 = (min: -1d, max: -1d);
        /// <summary>
        /// Message indices of the CAL start and CAL end requests, set by TestResult2; they keep -1
        /// until found, and they bound the capture-report filter in TestResult3_4_5_6_8.
        /// </summary>
        private int CalEnterIndex = -1;
        private int CalExitIndex = -1;
        private int expectedTotalPoints = 0;

        /// <summary>
        /// Resolves the packet short names used in failure texts and fetches the tester
        /// communication object. It also sets the shared MPP_Helper.isMultipleCondition flag and
        /// configures the phase sequence for minimum frequency in power transfer. It then fixes the
        /// limits: tCAL of 5 minutes, a Prect spread of 5 W, three bands of 8–11, 11–13 and 13–15.5
        /// W needing 18 points each, and 60 total points.
        /// </summary>
        public MPP_PRX_FOD_DPLOSS_VALID_CALIBRATION()
        {
            PLA2ShortName = AppFrameWork.EnumHelper.GetPacketShortForm(MsgType.PropPowerLevelAdvertisement);
            CALEnterShortName = AppFrameWork.EnumHelper.GetPacketShortForm(MsgType.CALStartRequest);
            CALExitShortName = AppFrameWork.EnumHelper.GetPacketShortForm(MsgType.CALEndRequest);
            CALCaptureShortName = AppFrameWork.EnumHelper.GetPacketShortForm(MsgType.CALCaptureReport);
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();
            MPP_Helper.isMultipleCondition = true;
            ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.Min_Freq, Phase_Type.In_PowerTransfer, null, true);
            requiredPLA2Count = 40;
            tCalExpectedDuration = 5;
            expectedMinMaxPrectDiff = 5;
            // The bands share their edges, so a capture reporting exactly 11 W counts in both
            // level 1 and level 2, and 13 W counts in both level 2 and level 3.
            prectLevel1 = (8, 11, 18, MeasurementType_TPT.tCAL_preload_Prect_Level1);
            prectLevel2 = (11, 13, 18, MeasurementType_TPT.tCAL_preload_Prect_Level2);
            prectLevel3 = (13, 15.5, 18, MeasurementType_TPT.tCAL_preload_Prect_Level3);
            expectedTotalPoints = 60;
        }
        public override void PreExecutionCheck()
        {

        }
        /// <summary>
        /// Starts the tester service and launches the MPP test in the IPT phase. It waits for valid
        /// messages for up to 15 minutes per selected test case, then stores the captured messages
        /// in qIvalidationhelpers and stops the service.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool retValue = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // Scales the wait with MPP_Helper.noOfTestCaseSel; for example, three selected cases
            // allow three times the 15-minute delay.
            int timeout = ObjComm.QITimingParameters._15_MinutesDelay * MPP_Helper.noOfTestCaseSel;
            ObjComm.startTestCase_MPP(1, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.IPT, false);
            ObjComm.waitforvalidMsgs(10, timeout, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
            // Wraps the captured messages in a validation helper; ValidateTest only proceeds when
            // this list is non-empty.
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MPP, testCase.TestResultObject.TestCoilType));
            ObjComm.Stop_Service(testCase.TestId);
            return retValue;
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// Validates the first captured helper and copies the combined result back into the test
        /// result object. If nothing was captured, the whole test is marked FAIL with a setup hint.
        /// </summary>
        public override bool ValidateTest()
        {
            bool retValue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return retValue;
        }

        /// <summary>
        /// Creates seven sub-results, numbered 1 to 7; the one held in iTestTR8 is number 7. The
        /// expected-limit text is written onto all seven before any check runs.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            var retValue = false;
            QITestResult iTestTR1 = new QITestResult("Verify ΔPloss value range", 1);
            QITestResult iTestTR2 = new QITestResult("Verify tCAL duration", 2);
            QITestResult iTestTR3 = new QITestResult("Verify PRECT_LEVEL1 points", 3);
            QITestResult iTestTR4 = new QITestResult("Verify PRECT_LEVEL2 points", 4);
            QITestResult iTestTR5 = new QITestResult("Verify PRECT_LEVEL3 points", 5);
            QITestResult iTestTR6 = new QITestResult("Verify difference between PRECT_MAX and PRECT_MIN", 6);
            QITestResult iTestTR8 = new QITestResult("Verify total calibration points", 7);
            UpdateExpectedLimit(iTestTR1, iTestTR2, iTestTR3, iTestTR4, iTestTR5, iTestTR6, iTestTR8);
            var TestResults = new List<QITestResult> { iTestTR1, iTestTR2, iTestTR3, iTestTR4, iTestTR5, iTestTR6, iTestTR8 };
            try
            {
                // When the ping phase does not validate, the method returns before any
                // power-transfer check runs; the finally block still merges the sub-results into
                // testobj.
                retValue = ObjComm.obj_MPPhelper_2_2.ValidatePingPhase(TestResults, QiPktData, OperatingFrequency.Min_Freq);
                if (!retValue) return retValue;
                var ptPhase = ObjComm.obj_MPPhelper_2_2.GetPhaseMsgsUptoDetachPhase(QiPktData, Phase_Type.Power_transfer_Phase, OperatingFrequency.Min_Freq);
                // Without a power-transfer phase none of the checks can run, so all seven
                // sub-results get the same FAIL description.
                if (ptPhase == null)
                {
                    string desc = "TPT failed to log power transfer phase";
                    foreach (QITestResult item in TestResults)
                    {
                        item.UpdateTestResult(TestResult.FAIL);
                        item.UpdateTestDesc(desc);
                    }
                    return retValue;
                }
                // The order matters: TestResult2 sets CalEnterIndex and CalExitIndex, which the
                // capture-report checks below read. If TestResult2 stops early, the indices keep
                // their earlier values, for example -1.
                TestResult1(iTestTR1, ptPhase);
                TestResult2(iTestTR2, ptPhase);
                TestResult3_4_5_6_8(retValue, iTestTR3, iTestTR4, iTestTR5, iTestTR6, iTestTR8, ptPhase);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MESSAGE, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            finally
            {
                // Runs on every path, including the early returns and a caught exception, so
                // testobj always receives whatever state the sub-results reached.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, TestResults);
            }
            return retValue;
        }
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {

        }
        /// <summary>
        /// Pairs each sub-result with its "Expected" text from the configured limits and writes it
        /// first, so the expectation is recorded even when a check later fails early. The ΔPloss
        /// range comes from Constant.dpLossRange in mW.
        /// </summary>
        private void UpdateExpectedLimit(QITestResult iTestTR1, QITestResult iTestTR2, QITestResult iTestTR3,
            QITestResult iTestTR4, QITestResult iTestTR5, QITestResult iTestTR6, QITestResult iTestTR8)
        {
            try
            {
                var expectedResults = new[]
                {
                    (string.Format("Expected Range [{0} mW, {1} mW]", Constant.dpLossRange.Item1, Constant.dpLossRange.Item2), iTestTR1),
                    ($"Expected: tCAL ≤ {tCalExpectedDuration} minutes", iTestTR2),
                    ($"Expected: Number of Points in PRECT_LEVEL1 ≥ {prectLevel1.expectedminPoints}", iTestTR3),
                    ($"Expected: Number of Points in PRECT_LEVEL2 ≥ {prectLevel2.expectedminPoints}", iTestTR4),
                    ($"Expected: Number of Points in PRECT_LEVEL3 ≥ {prectLevel3.expectedminPoints}", iTestTR5),
                    ($"Expected: PRECT_MAX - PRECT_MIN ≥ {expectedMinMaxPrectDiff} W", iTestTR6),
                    ($"Expected: Total calibration points ≥ {expectedTotalPoints}", iTestTR8)
                    };
                foreach (var (desc, test) in expectedResults)
                {
                    test.UpdateTestDesc(desc);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MESSAGE, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }
        /// <summary>
        /// Selects every CAL capture report whose message index lies between CalEnterIndex and
        /// CalExitIndex, inclusive. With both indices still at -1, only messages indexed -1 would
        /// match. If TestResult2 found the end request but not the start, the range runs from -1 up
        /// to the end index.
        /// </summary>
        private void TestResult3_4_5_6_8(bool retValue, QITestResult iTestTR3, QITestResult iTestTR4, QITestResult iTestTR5, QITestResult iTestTR6, QITestResult iTestTR8, QIPhaseControl ptPhase)
        {
            var allCalData = ptPhase.qIMsgs
                .Where(x => x.msgType == MsgType.CALCaptureReport && x.iMsgInd >= CalEnterIndex && x.iMsgInd <= CalExitIndex)
                .ToList();
            // ToList never returns null, so this is in effect an empty-list check; with no capture
            // reports, all five dependent sub-results fail with the same text.
            if (allCalData?.Count <= 0)
            {
                string desc = "TPT failed to log " + CALCaptureShortName;
                var testcases = new List<QITestResult>()
                {
                    iTestTR3, iTestTR4, iTestTR5, iTestTR6, iTestTR8
                };
                foreach (QITestResult item in testcases)
                {
                    item.UpdateTestResult(TestResult.FAIL);
                    ObjComm.obj_MPPhelper_2_2.UpdateTestResultswithMapping(item, ptPhase, desc);
                }
                return;
            }
            // The same capture list is scored once per band, then for the Prect spread and for the
            // total point count.
            TestResult3_5(iTestTR3, ptPhase, allCalData, prectLevel1.startLimit, prectLevel1.endLimit,
                prectLevel1.expectedminPoints, prectLevel1.measurementType);
            TestResult3_5(iTestTR4, ptPhase, allCalData, prectLevel2.startLimit, prectLevel2.endLimit,
                prectLevel2.expectedminPoints, prectLevel2.measurementType);
            TestResult3_5(iTestTR5, ptPhase, allCalData, prectLevel3.startLimit, prectLevel3.endLimit,
                prectLevel3.expectedminPoints, prectLevel3.measurementType);
            TestResult6(iTestTR6, allCalData);
            TestResult8(iTestTR8, allCalData);
        }
        /// <summary>
        /// Checks ΔPloss after control has stabilized. It needs the CalControlState assertion, at
        /// least one message starting more than 300 s after that assertion stops, and PLA2 packets
        /// that start after the assertion starts. The packets then go to the helper's range check
        /// together with the measurement list.
        /// </summary>
        private void TestResult1(QITestResult iTestT1, QIPhaseControl ptPhase)
        {
            try
            {
                List<QIMsg> PLA2msg = new List<QIMsg>();
                AssersionMsg controlStabilize = ObjComm.obj_MPPhelper_2_2.GetExpectedAssertionMessage(ptPhase.assertMsgs, MsgType.CalControlState, -1, -1);
                if (controlStabilize == null)
                {
                    iTestT1.UpdateTestResult(TestResult.FAIL);
                    ObjComm.obj_MPPhelper_2_2.UpdateTestResultswithMapping(iTestT1, ptPhase, "Control did not stabilize");
                    return;
                }
                // For example, an assertion stopping at 120 s gives a limit of 420 s, so some
                // message in the phase must start after 420 s.
                double expectedCaptureLimit = controlStabilize.dStopTime + 300;  //5 min
                if (!ptPhase.qIMsgs.Any(x => x.dStartTime > expectedCaptureLimit))
                {
                    iTestT1.UpdateTestResult(TestResult.FAIL);
                    // The failure mapping spans from the assertion start to the stop time of the
                    // phase's last message.
                    ObjComm.obj_MPPhelper_2_2.objMPPHelper.UpdateTestResultswithMapping(iTestT1, controlStabilize.GlobalPktIndex, controlStabilize.dStartTime, ptPhase.IMsgs.LastOrDefault().dStopTime, "Test failed to continue for 5 mins");
                    return;
                }
                // The filter uses the assertion's start time, not the stop time used for the 300 s
                // limit, so packets sent during the assertion are included.
                PLA2msg = ptPhase.qIMsgs.FindAll(x => x.msgType == MsgType.PropPowerLevelAdvertisement && x.dStartTime > controlStabilize.dStartTime);
                if (PLA2msg.Count == 0)
                {
                    iTestT1.UpdateTestResult(TestResult.FAIL);
                    ObjComm.obj_MPPhelper_2_2.objMPPHelper.UpdateTestResultswithMapping(iTestT1, controlStabilize.GlobalPktIndex, controlStabilize.dStartTime, ptPhase.IMsgs.LastOrDefault().dStopTime, "TPT failed to log " + PLA2ShortName + " packets");
                    return;
                }
                else
                {
                    // Maps the result to the span from the first to the last selected PLA2 packet
                    // before the range check runs.
                    ObjComm.obj_MPPhelper_2_2.objMPPHelper.UpdateTestResultswithMapping(iTestT1, PLA2msg.FirstOrDefault().GlobalPktIndex, PLA2msg.FirstOrDefault().dStartTime, PLA2msg.LastOrDefault().dStopTime);
                }
                ObjComm.obj_MPPhelper_2_2.DPLossRangeCheck(iTestT1, ptPhase, PLA2msg, testCase.m_MeasurementObj);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MESSAGE, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }
        /// <summary>
        /// Measures tCAL, the time from the ACCEPT of the CAL start request to the CAL end request.
        /// It finds the end request first and records its index. It then looks for a start request,
        /// passing the end's message index to the helper, and finally for an ACCEPT answering that
        /// start request.
        /// </summary>
        private void TestResult2(QITestResult iTestTR2, QIPhaseControl ptPhase)
        {
            try
            {
                QIMsg calExit = ObjComm.obj_MPPhelper_2_2.GetExpectedQIMessage(ptPhase.qIMsgs, MsgType.CALEndRequest, MsgDecodedEnum.CalEnd, MsgCategory.Request);
                if (calExit == null)
                {
                    iTestTR2.UpdateTestResult(TestResult.FAIL);
                    ObjComm.obj_MPPhelper_2_2.UpdateTestResultswithMapping(iTestTR2, ptPhase, "TPT failed to log " + CALExitShortName + " packet");
                    return;
                }
                // Stored before the start request is searched, so CalExitIndex is updated even if
                // the start request or its ACCEPT is missing.
                CalExitIndex = calExit.iMsgInd;
                QIMsg calEnter = ObjComm.obj_MPPhelper_2_2.GetExpectedQIMessage(ptPhase.qIMsgs, MsgType.CALStartRequest, MsgDecodedEnum.CalStart, MsgCategory.Request, -1, -1, calExit.iMsgInd, true);
                if (calEnter == null)
                {
                    iTestTR2.UpdateTestResult(TestResult.FAIL);
                    ObjComm.obj_MPPhelper_2_2.UpdateTestResultswithMapping(iTestTR2, ptPhase, "TPT failed to log " + CALEnterShortName + " packet");
                    return;
                }
                CalEnterIndex = calEnter.iMsgInd;
                QIMsg calEnterAccepted = ObjComm.obj_MPPhelper_2_2.GetQImessageResponse(ptPhase.qIMsgs, calEnter, MsgDecodedEnum.Accept, 1);
                if (calEnterAccepted == null)
                {
                    iTestTR2.UpdateTestResult(TestResult.FAIL);
                    ObjComm.obj_MPPhelper_2_2.UpdateTestResultswithMapping(iTestTR2, ptPhase, "TPT failed to respond with ACCEPT for " + CALEnterShortName + " packet");
                    return;
                }

                //Actual tCAL Duration
                double tCalValue = (calExit.dStartTime - calEnterAccepted.dStopTime) / 60;
                // Times are in seconds, so the division gives minutes and the measurement
                // multiplies back to seconds. For example, an ACCEPT stopping at 100 s and an end
                // request starting at 460 s give 6 minutes, stored as 360 s.
                testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.tCAL_DCDC_TotalDuration, calEnterAccepted.dStopTime, tCalValue * 60, Measurement_Unit.TimeInSeconds));
                // A duration above tCalExpectedDuration is marked PASS and anything at or below it
                // NA. With the 6-minute example against a 5-minute limit, the result is PASS.
                if (tCalValue > tCalExpectedDuration)
                {
                    iTestTR2.UpdateTestResult(TestResult.PASS);
                }
                else
                {
                    iTestTR2.UpdateTestResult(TestResult.NA);
                }
                iTestTR2.UpdateTestDesc(string.Format("tCAL duration is {0} minutes", tCalValue));
                ModuleHelperTPT.Map_TestResult_Index_Timing(iTestTR2, calEnterAccepted.GlobalPktIndex, calEnterAccepted.dStopTime, calExit.dStartTime);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MESSAGE, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        /// <summary>
        /// Keeps the capture reports whose Minimum_Power_Characterization_Point value falls within
        /// [prectMin, prectMax], inclusive. The point count is the Capture_Index of the last kept
        /// report minus that of the first, plus one. The count is recorded as a measurement under
        /// prectLevelType.
        /// </summary>
        private void TestResult3_5(QITestResult iTest, QIPhaseControl ptPhase, List<QIMsg> allCalCapture, double prectMin, double prectMax, int expectedPoints, MeasurementType_TPT prectLevelType)
        {
            try
            {
                var capturePoints = allCalCapture
                     .Where(msg =>
                     {
                         double receivedValue = msg.iMsgElements.GetMsgElement(MsgDecodedEnum.Minimum_Power_Characterization_Point).DecodedVal;
                         return receivedValue >= prectMin && receivedValue <= prectMax;
                     }).ToList();

                // Where filters return an empty list, never null; an empty band fails with the
                // band limits in the text.
                if (capturePoints == null || capturePoints.Count <= 0)
                {
                    iTest.UpdateTestResult(TestResult.FAIL);
                    ObjComm.obj_MPPhelper_2_2.UpdateTestResultswithMapping(iTest, ptPhase, string.Format("TPT failed to log Prect in {0} between [{1} W, {2} W]", CALCaptureShortName, prectMin, prectMax));
                    return;
                }
                QIMsg lastItem = capturePoints.Last();
                QIMsg firstItem = capturePoints.First();
                // firstValue is read from the last kept report and lastValue from the first, so
                // the subtraction gives last minus first.
                double firstValue = lastItem.iMsgElements.GetMsgElement(MsgDecodedEnum.Capture_Index).DecodedVal;
                double lastValue = firstItem.iMsgElements.GetMsgElement(MsgDecodedEnum.Capture_Index).DecodedVal;
                // For example, kept reports with capture indices 4 through 20 give 20 - 4 + 1 = 17
                // points. The count comes from the indices, not from how many reports were kept,
                // so a gap in the indices still adds to it.
                double individualPointsCount = firstValue - lastValue + 1;
                testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(prectLevelType, firstItem.dStartTime, individualPointsCount, Measurement_Unit.numeric_val));
                // A count below expectedPoints is marked PASS and anything else NA; against the
                // 18-point limit, 17 points gives PASS.
                if (individualPointsCount < expectedPoints)
                {
                    iTest.UpdateTestResult(TestResult.PASS);
                    iTest.UpdateTestDesc(string.Format("Number of points obtained is {0} which is less than {1} points", individualPointsCount, expectedPoints));
                }
                else
                {
                    iTest.UpdateTestResult(TestResult.NA);
                    iTest.UpdateTestDesc(string.Format("Number of points obtained is {0} which is greater or equal than to {1} points", individualPointsCount, expectedPoints));
                }
                ModuleHelperTPT.Map_TestResult_Index_Timing(iTest, lastItem.GlobalPktIndex, firstItem.dStartTime, lastItem.dStopTime);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MESSAGE, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }
        /// <summary>
        /// Finds the capture reports with the highest and lowest Prect, stores both values in
        /// prectDiffTR6 and records their difference as a measurement. A difference below
        /// expectedMinMaxPrectDiff is marked PASS and anything else NA. For example, 15 and 8.5
        /// give 6.5, which against 5 is NA.
        /// </summary>
        private void TestResult6(QITestResult iTestTR6, List<QIMsg> allCalCapture)
        {
            try
            {
                // The caller guarantees a non-empty list, so FirstOrDefault returns a report here;
                // if several reports share the extreme value, the stable sort picks the earliest
                // in the list.
                QIMsg prectMax = allCalCapture
                    .OrderByDescending(x => x.iMsgElements.GetMsgElement(MsgDecodedEnum.Minimum_Power_Characterization_Point).DecodedVal)
                    .FirstOrDefault();
                QIMsg prectMin = allCalCapture
                    .OrderBy(x => x.iMsgElements.GetMsgElement(MsgDecodedEnum.Minimum_Power_Characterization_Point).DecodedVal)
                    .FirstOrDefault();
                prectDiffTR6.max = prectMax.iMsgElements.GetMsgElement(MsgDecodedEnum.Minimum_Power_Characterization_Point).DecodedVal;
                prectDiffTR6.min = prectMin.iMsgElements.GetMsgElement(MsgDecodedEnum.Minimum_Power_Characterization_Point).DecodedVal;
                double difference = prectDiffTR6.max - prectDiffTR6.min;
                testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.tCAL_preload_Prect_Consistency, prectMax.dStopTime, difference, Measurement_Unit.MilliWatt));
                if (difference < expectedMinMaxPrectDiff)
                {
                    iTestTR6.UpdateTestResult(TestResult.PASS);
                }
                else
                {
                    iTestTR6.UpdateTestResult(TestResult.NA);
                }
                iTestTR6.UpdateTestDesc(string.Format("PRECT_MAX: {0} W at {1} s", prectDiffTR6.max, prectMax.dStartTime));
                iTestTR6.UpdateTestDesc(string.Format("PRECT_MIN: {0} W at {1} s", prectDiffTR6.min, prectMin.dStartTime));
                iTestTR6.UpdateTestDesc(string.Format("PRECT_MAX - PRECT_MIN: {0} W", difference));
                // The mapping runs from the minimum report's start to the maximum report's stop,
                // whichever of the two came first.
                ModuleHelperTPT.Map_TestResult_Index_Timing(iTestTR6, prectMin.GlobalPktIndex, prectMin.dStartTime, prectMax.dStopTime);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MESSAGE, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }
        /// <summary>
        /// For every PLA2 packet in the power-transfer phase, compares Received_Power_Value with
        /// Minimum_Power_Characterization_Point. Each packet with received power at or below that
        /// point is set PASS, mapped and has its start time listed; each other packet sets NA. The
        /// final text either lists those times or, when the current result is NA, states that all
        /// packets were above.
        /// </summary>
        private void TestResult7(QITestResult iTestTR7, QIPhaseControl ptPhase)
        {
            try
            {
                var allPLA2Packets = ptPhase.qIMsgs.FindAll(x => x.msgType == MsgType.PropPowerLevelAdvertisement);
                if (!(allPLA2Packets.Count > 0))
                {
                    string desc = "TPT failed to log " + PLA2ShortName + " packets";
                    iTestTR7.UpdateTestResult(TestResult.FAIL);
                    ObjComm.obj_MPPhelper_2_2.UpdateTestResultswithMapping(iTestTR7, ptPhase, desc);
                    return;
                }
                ObjComm.obj_MPPhelper_2_2.objMPPHelper.UpdateTestResultswithMapping(iTestTR7, allPLA2Packets.First().GlobalPktIndex, allPLA2Packets.First().dStartTime, allPLA2Packets.Last().dStopTime);
                var lstResultList = new List<string>();
                foreach (var pla2 in allPLA2Packets)
                {
                    double ploss = pla2.iMsgElements.GetMsgElement(MsgDecodedEnum.Received_Power_Value).DecodedVal;
                    double pprctMax = pla2.iMsgElements.GetMsgElement(MsgDecodedEnum.Minimum_Power_Characterization_Point).DecodedVal;
                    if (ploss <= pprctMax)
                    {
                        iTestTR7.UpdateTestResult(TestResult.PASS);
                        lstResultList.Add(string.Format("{0}s", pla2.dStartTime));
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(iTestTR7, pla2);
                    }
                    else
                    {
                        iTestTR7.UpdateTestResult(TestResult.NA);
                    }
                }
                if (lstResultList.Any())
                {
                    iTestTR7.UpdateTestDesc("PPR <= PRECT at " + string.Join(",", lstResultList));
                }
                else if (iTestTR7.TestResult == TestResult.NA)
                {
                    iTestTR7.UpdateTestDesc("All logged " + PLA2ShortName + " satisfies PPR > PRECT");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MESSAGE, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }
        /// <summary>
        /// Takes the total point count from the Capture_Index of the last capture report plus one,
        /// assuming indices start at 0. The count is recorded as a measurement; a total at or above
        /// expectedTotalPoints is marked NA and anything below it PASS.
        /// </summary>
        private void TestResult8(QITestResult iTestTR8, List<QIMsg> allCalCapture)
        {
            try
            {
                var totalCalCapturedPoints = allCalCapture.Last().iMsgElements.GetMsgElement(MsgDecodedEnum.Capture_Index).DecodedVal;
                // For example, a last capture index of 59 gives 60 points, which against the limit
                // of 60 is NA; a last index of 58 gives 59, which is PASS.
                double totalPoints = totalCalCapturedPoints + 1;
                testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.tCAL_DC_To_DC_Valid_Points, allCalCapture.Last().dStartTime, totalPoints, Measurement_Unit.numeric_val));
                if (totalPoints >= expectedTotalPoints)
                {
                    iTestTR8.UpdateTestResult(TestResult.NA);
                }
                else
                {
                    iTestTR8.UpdateTestResult(TestResult.PASS);
                }
                // The mapping covers the span from the first to the last capture report in the CAL
                // window and includes the total in its text.
                ObjComm.obj_MPPhelper_2_2.objMPPHelper.UpdateTestResultswithMapping(iTestTR8, allCalCapture.FirstOrDefault().GlobalPktIndex, allCalCapture.FirstOrDefault().dStartTime, allCalCapture.LastOrDefault().dStopTime, string.Format("Total calibration points captured: {0}", totalPoints));
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MESSAGE, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }
    }
}
