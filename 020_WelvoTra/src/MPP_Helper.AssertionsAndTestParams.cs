/*
 * Builds the validation window for one test case over a captured Qi message log and stores it as
 * tcParams on the QIvalidationhelper. UpdateTCValidationParams finds the start assertion for a
 * test condition, the first pass/fail assertion after it and related markers.
 * UpdateTestCaseValParams runs this through UpdateTestParamsVal. For some chapters and test cases,
 * cloak-interrupt handlers may then cut a message range out of the log, and when they do, the
 * window is worked out again on the trimmed data and the final packet's members are copied back
 * onto the caller's object. The static GrpExecBreakDesc is shared state: while it is non-empty,
 * each call marks its test inconclusive without evaluating it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AppFrameWork;
using ElteNor;
using WelvoTra;
using QiDataResultsModel;
using Newtonsoft.Json;

namespace WelvoTra
{
    public partial class MPP_Helper
    {
        #region Assersion Controll

        /// <summary>
        /// Returns the start, stop and fail assertions plus the stop index. A stInd of -1 means the
        /// search starts at message 0. On an early return or a caught exception, any assertion not
        /// yet found comes back null and the index is whatever had been reached. TestStopAssertion
        /// and TestFailAssertion are filled in only by the GRL branch below; otherwise they stay
        /// null.
        /// </summary>
        public (AssersionMsg TestStartAssertion
            , AssersionMsg TestStopAssertion
            , AssersionMsg TestFailAssertion
            , int SPointIndex) UpdateTCValidationParams(
             ref QIvalidationhelper QiPktData
            , int testCnd
            , QITestResult testRes
            , int stInd = -1)
        {
            AssersionMsg TestStartAssertion = null;
            AssersionMsg TestStopAssertion = null;
            AssersionMsg TestFailAssertion = null;
            AssersionMsg _360kHzAssertion = null;
            iMsg lastSavedPkt = null;
            // The default stop index is the last position in allmgs, and it is kept when no
            // pass/fail assertion follows the start. An empty list gives -1.
            var spInd = QiPktData.allmgs.Count - 1;
            try
            {
                if (stInd == -1)
                    stInd = 0;
                // A break description left by an earlier call, set further down from an INFO_MIP
                // assertion, skips this test and marks it inconclusive.
                if(GrpExecBreakDesc != "")
                {
                    testRes.UpdateTestResult(TestResult.INCONCLUSIVE);
                    testRes.UpdateTestDesc($"[INC]:This test is not executed as {GrpExecBreakDesc}", -1);
                    return (TestStartAssertion
                    , TestStopAssertion
                    , TestFailAssertion
                    , spInd);
                }

                TestStartAssertion = GetTestAssBasedOnGivenTestCond(QiPktData, testCnd, stInd);
                // Takes the first FAIL assertion at or after the search start. The search runs
                // before stInd is moved to the start assertion, so this assertion can come before
                // the test start.
                _360kHzAssertion = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd >= stInd && x.testStatus == TestStatus.FAIL);
                // ForceStoptestCase is checked after the start lookup, so a forced stop reports
                // NOT_EXECUTED whether or not a start was found.
                if (!CommonHelper.ForceStoptestCase)
                {
                    if (TestStartAssertion is null)
                    {
                        // When testRes is null, the missing start is not recorded, but the method
                        // still returns early.
                        if(testRes is not null)
                        {
                            testRes.UpdateTestResult(TestResult.INCONCLUSIVE);
                            testRes.UpdateTestDesc($"Couldn't capture test start assertion message with test condition {testCnd}", -1);
                        }
                        return (TestStartAssertion
                        , TestStopAssertion
                        , TestFailAssertion
                        , spInd);
                    }
                }
                else
                {
                    testRes.UpdateTestResult(TestResult.NOT_EXECUTED);
                    testRes.UpdateTestDesc($"User forcefully stopped the test execution", -1);
                    return (TestStartAssertion
                        , TestStopAssertion
                        , TestFailAssertion
                        , spInd);
                }

                // Every later search is relative to the start assertion's message index, not the
                // caller's stInd.
                stInd = TestStartAssertion.iMsgInd;

                // The search is strictly after the start, so a start assertion that itself carries
                // PASS or FAIL cannot close its own window.
                var StopAssertion = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > stInd && (x.testStatus == TestStatus.PASS || x.testStatus == TestStatus.FAIL));
                if (StopAssertion is not null)
                {
                    spInd = StopAssertion.iMsgInd;
                }

                // spInd is used directly as a position in allmgs. With an empty list it is -1,
                // this line throws, and the catch logs it, leaving tcParams unchanged.
                lastSavedPkt = QiPktData.allmgs[spInd];

                // An INFO_MIP assertion in (start, stop] with a non-empty decoded description
                // halts the rest of the group. Example: testCnd 2 with description D sets
                // GrpExecBreakDesc to "D in TC3"; the current test still completes, and the next
                // call returns inconclusive.
                var gPwrAssMip = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > stInd && x.iMsgInd <= spInd && x.testStatus == TestStatus.INFO_MIP);
                if (gPwrAssMip is not null)
                {
                    string gPwrMipDes = "";
                    var ad = GetAssertionDecodedElement(gPwrAssMip.assertionMsgElements, MsgDecodedEnum.INFO_MIP_Desc);
                    if (ad is not null)
                        gPwrMipDes = ad.ElementDes;

                    if (gPwrMipDes != "")
                        MPP_Helper.GrpExecBreakDesc = $"{gPwrMipDes} in TC{testCnd+1}"; 
                }

                // Only for a bare DUT in GRL mode does UpdatePingDetectedAssr supply the stop and
                // fail assertions. It can also move spInd, and the stored params and the returned
                // tuple then use the moved value.
                if (StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT, DutProfile.Bare, QIAppMode.GRL, CoilType.Unknown, CoilType.Unknown))
                {
                    (TestStopAssertion, TestFailAssertion) = UpdatePingDetectedAssr (QiPktData, stInd, ref spInd);
                }
                // tcParams is replaced only when every step above succeeded; early returns and
                // exceptions leave the previous value in place.
                QiPktData.tcParams = new TestCaseValidationParams(TestStopAssertion
                        , TestFailAssertion
                        , TestStartAssertion
                        , _360kHzAssertion
                        , lastSavedPkt
                        , gPwrAssMip
                        , spInd);

            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, and the tuple below reflects whatever was
                // set before the failure.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOG, $"{ex.ToString()}");
            }

            return (TestStartAssertion
                    , TestStopAssertion
                    , TestFailAssertion
                    , spInd);
        }

        /// <summary>
        /// Copies a message list by a JSON round trip. TypeNameHandling.Auto writes type names
        /// where the runtime type differs from the declared iMsg type, so derived message classes
        /// survive deserialization. Reference loops are dropped on write instead of throwing. A
        /// null input serializes to null and comes back as an empty list.
        /// </summary>
        public static List<iMsg> DeepCopyMessages(List<iMsg> originalMessages)
        {
            try
            {
                string json = JsonConvert.SerializeObject(originalMessages, new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.Auto,
                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                });

                List<iMsg> copiedMessages = JsonConvert.DeserializeObject<List<iMsg>>(json, new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.Auto
                });

                return copiedMessages ?? new List<iMsg>();
            }
            catch (Exception ex)
            {
                // Fallback to shallow copy if deep copy fails
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOG, $"DeepCopyMessages failed, falling back to shallow copy: {ex.Message}");
                // The new list holds the same element objects as the original, so changes made to
                // an element show up in both lists.
                return new List<iMsg>(originalMessages);
            }
        }
        #endregion

        #region TCParams Update
        /// <summary>
        /// Fills a test case's validation params and returns the retVal of the last
        /// UpdateTestParamsVal pass. It returns false when qiVal is null or an exception is thrown.
        /// A testCond of -1 is passed on unchanged as the test condition.
        /// </summary>
        public bool UpdateTestCaseValParams(TestCaseDetails testObj, QIvalidationhelper qiVal, int testCond = -1)
        {
            bool retVal = false;
            QIvalidationhelper QiDataPkt = null;
            try
            {
                if (qiVal != null)
                {
                    UpdateTestParamsVal(testObj, qiVal, testCond, out retVal, out QiDataPkt);

                    if (testObj.m_ChapterGroup == CTS_ChapterGroup.Authentication && testObj.m_TestCaseEnum != ComplianceTestEnum.Tc_94c)
                    {
                        //this applies only for Authentication chapter excluding tc94c
                        var modRes = cloakinterruptforAuth(retVal, ref QiDataPkt);
                        // When the packet was changed, the window is worked out again on the new
                        // packet so that tcParams matches the trimmed data.
                        if (modRes)
                        {
                            UpdateTestParamsVal(testObj, QiDataPkt, testCond, out retVal, out QIvalidationhelper updatedPkt);
                            QiDataPkt = updatedPkt;
                            modRes = false;
                        }
                    }
                    // This runs after the Authentication step, so it sees the packet and retVal
                    // produced there. Membership is checked by the enum's name string.
                    if (QIHelper.grlTestDev_TPT._CloakInterruptRequiredList.Contains(testObj.m_TestCaseEnum.ToString()))
                    {
                        var modRes = HandleCloakInterrupts(testObj, retVal, ref QiDataPkt);
                        if (modRes)
                        {
                            UpdateTestParamsVal(testObj, QiDataPkt, testCond, out retVal, out QIvalidationhelper updatedPkt);
                            QiDataPkt = updatedPkt;
                        }
                    }
                    
                    // The passes above may replace QiDataPkt with a new object. Copying its
                    // members onto qiVal is what lets the caller's reference see the result, so
                    // this must stay after both cloak steps.
                    CopyQIValidationHelperProperties(QiDataPkt, qiVal);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOG, $"Tc Params: {QiDataPkt.tcParams}");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOG, System.Reflection.MethodBase.GetCurrentMethod().Name + ex?.ToString());
            }
            return retVal;
        }

        /// <summary>
        /// Assigns these eight members from source to target, and does nothing if either is null.
        /// </summary>
        private void CopyQIValidationHelperProperties(QIvalidationhelper source, QIvalidationhelper target)
        {
            if (source != null && target != null)
            {
                target.tcParams = source.tcParams;
                target.qiPhaseListByFreq = source.qiPhaseListByFreq;
                target.QIPhaseControl = source.QIPhaseControl;
                target.allmgs = source.allmgs;
                target.FWassersionMsgs = source.FWassersionMsgs;
                target.CompSubtestEnum = source.CompSubtestEnum;
                target.coilType_TPR = source.coilType_TPR;
                target.qIMsgs = source.qIMsgs;
            }
        }

        /// <summary>
        /// Runs one evaluation pass: QiDataPkt starts as qiVal, the window is worked out, then
        /// ModuleHelperTPT reports whether the params were updated. retVal stays false if anything
        /// throws before that check.
        /// </summary>
        private void UpdateTestParamsVal(TestCaseDetails testObj, QIvalidationhelper qiVal, int testCond, out bool retVal, out QIvalidationhelper QiDataPkt)
        {
            retVal = false;
            QiDataPkt = qiVal;
            try
            {
                // No stInd is given, so the start assertion is searched for from message 0.
                UpdateTCValidationParams(ref QiDataPkt, testCond, testObj.TestResultObject);
                retVal = ModuleHelperTPT.IsTestParamsUpdated(testObj, qiVal);
                //Tx full power certification maintain single start index
                bool IsFullPowerCert = (StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT, DutProfile.Bare, QIAppMode.PwrBudget_LowerLimitCert, testObj.TestResultObject.TestCoilType, CoilType.Wp_11W) ||
                                            StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT, DutProfile.Bare, QIAppMode.PwrBudget_LowerUpperLimitCert, testObj.TestResultObject.TestCoilType, CoilType.Wp_11W))
                                            || StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT, DutProfile.Bare, QIAppMode.PwrBudget_LowerUpperLimitCert, testObj.TestResultObject.TestCoilType, CoilType.Wp_7point5W);
                // Full-power certification means lower-limit cert with an 11 W coil, or
                // lower/upper-limit cert with an 11 W or 7.5 W coil. Only in that case, and only
                // after a successful update, is the helper refreshed and the per-frequency phase
                // list rebuilt from allmgs and the new tcParams.
                if (retVal && IsFullPowerCert)
                {
                    ModuleHelperTPT.UpdateQiValidationHelper(new List<QIvalidationhelper> { QiDataPkt });
                    QiDataPkt.qiPhaseListByFreq = ModuleHelperTPT.UpdateFrequencyWithPhase(QiDataPkt.allmgs, QiDataPkt.tcParams);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOG, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }
        #endregion

        #region Handle MPP CloakInterrupts
        /// <summary>
        /// Cuts one cloak-interrupt episode out of the packet's messages, only for a bare DUT in
        /// lower-limit or lower/upper-limit power-budget certification. It needs a prior successful
        /// pass (retVal) so that tcParams holds a start assertion. Returns true only when a range
        /// was removed; QiDataPkt is then a new QIvalidationhelper that the caller must evaluate
        /// again.
        /// </summary>
        public bool HandleCloakInterrupts(TestCaseDetails testObj, bool retVal, ref QIvalidationhelper QiDataPkt)
        {
            bool retstatus = false;
            List<AssersionMsg> RemovedAsserions;
            try
            {
                bool IsBootloader = StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT, DutProfile.Bare, QIAppMode.PwrBudget_LowerLimitCert, CoilType.Unknown, CoilType.Unknown) ||
                                 StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT, DutProfile.Bare, QIAppMode.PwrBudget_LowerUpperLimitCert, CoilType.Unknown, CoilType.Unknown);
                if (retVal && IsBootloader)
                {
                    int StPoint = QiDataPkt.tcParams.TestStartAssertion.iMsgInd;
                    int SpPoint = QiDataPkt.tcParams.TestStopInd;
                    // Candidates lie strictly between the test start index and the stop index.
                    RemovedAsserions = QiDataPkt.FWassersionMsgs.FindAll(x => x.iMsgInd > StPoint && x.iMsgInd < SpPoint);
                    if (RemovedAsserions?.Count > 0)
                    {
                        var interruptAsservions = RemovedAsserions.Where(x => x.msgType == MsgType.CLOAK_INTERRUPT_OFF && x.phaseType == Phase_Type.CommDataCloak).ToList();
                        if (interruptAsservions?.Count > 0)
                        {
                            int StartIndex = -1;
                            int StopIndex = -1;
                            AssersionMsg cloakLastPkt = null;
                            var IgnoreDataPkt = "Ignored data packets";
                            // The Bootloader chapter uses the second-to-last cloak-off marker and
                            // needs at least two of them; other chapters use the last one.
                            if (testObj.m_ChapterGroup == CTS_ChapterGroup.Bootloader)
                            {
                                if (interruptAsservions.Count >= 2)
                                    cloakLastPkt = interruptAsservions[interruptAsservions.Count - 2];
                            }
                            else
                            {
                                cloakLastPkt = interruptAsservions.LastOrDefault();
                            }

                            if (cloakLastPkt is not null)
                            {
                                // The cut ends at the first ping-phase assertion after that
                                // cloak-off marker. The ping itself is kept, because the filters
                                // below keep indexes at or above StopIndex.
                                var cloakPingAssertion = RemovedAsserions.Find(x => x.phaseType == Phase_Type.Ping_Phase && x.iMsgInd > cloakLastPkt.iMsgInd);
                                if (cloakPingAssertion != null)
                                {
                                    StopIndex = cloakPingAssertion.iMsgInd;
                                    IgnoreDataPkt += $" StopTime {StaticHelpers.FormatTime(cloakLastPkt.dStartTime, Units.Milisec)}";
                                }
                            }

                            // The cut starts at the first ping-phase assertion after the stored
                            // fail assertion and before StopIndex. While StopIndex is still -1, no
                            // candidate can match.
                            if (QiDataPkt.tcParams._360kHzAssertion is not null)
                            {
                                var _360AsserIndex = QiDataPkt.tcParams._360kHzAssertion.iMsgInd;
                                var StartAsserion = RemovedAsserions.Find(x => x.phaseType == Phase_Type.Ping_Phase && x.iMsgInd > _360AsserIndex && x.iMsgInd < StopIndex);
                                if (StartAsserion != null)
                                {
                                    StartIndex = StartAsserion.iMsgInd;
                                    IgnoreDataPkt += $" StartTime {StaticHelpers.FormatTime(StartAsserion.dStartTime, Units.Milisec)}";
                                }
                            }

                            //Do not update the tc params when there is no cloak interrupt 
                            if (StartIndex != -1 && StopIndex != -1 && StopIndex > StartIndex) //cloak interrup is available between Start and Stop indexes
                            {
                                //Remove cloak packetes and their respective assertions
                                QiDataPkt.allmgs = QiDataPkt.allmgs.FindAll(x => x.iMsgInd < StartIndex || x.iMsgInd >= StopIndex);
                                // The same [StartIndex, StopIndex) range is dropped from qIMsgs
                                // and from the assertions. Example: fail assertion at 40, pings at
                                // 60 and 150 and a cloak-off at 120 give StartIndex 60 and
                                // StopIndex 150, so messages 60 through 149 are removed.
                                QiDataPkt.qIMsgs = QiDataPkt.qIMsgs.FindAll(x => x.iMsgInd < StartIndex || x.iMsgInd >= StopIndex);
                                QiDataPkt.FWassersionMsgs = QiDataPkt.FWassersionMsgs.FindAll(x => x.iMsgInd < StartIndex || x.iMsgInd >= StopIndex);

                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOG, $"{IgnoreDataPkt} between {StartIndex} and {StopIndex}");
                                // The new object receives only the trimmed allmgs, the subtest
                                // enum and the coil type. Its tcParams is rebuilt when the caller
                                // runs UpdateTestParamsVal again.
                                QiDataPkt = new QIvalidationhelper(QiDataPkt.allmgs, QiDataPkt.CompSubtestEnum, QiDataPkt.coilType_TPR);
                                retstatus = true;
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged at ERROR level, and retstatus then stays false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return retstatus;
        }
        #endregion
    }
}
