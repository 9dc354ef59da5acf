/*
 * Runs a realignment check: the TPR is slid out of position and the check measures how quickly the
 * PTx answers a cloak. ExecuteTestcase captures traffic much as the cloaked alignment check does,
 * with different start arguments and no stopwatch prompt. ValidateSubTest needs power to settle at
 * 1090 mA and 14 V, then a manual slide, then an idle phase and a Cloak_Response assertion. From
 * the rectified-voltage trace it takes t0 as the moment the voltage falls to 13.4 V, searched in
 * gaps between slide and cloak. t1 is the start of the PTx ATN test response after the cloak, and
 * the check passes when t1 - t0 is under 5.
 */
namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_1.Active_Alignment_Requirements
{
    using System;
using System.Collections.Generic;
    using System.Linq;
    using AppFrameWork;
    using TelbeTix;
    using LordeLix;
    using TelroTraTPR;
    using JSONMapperEngine;
    using System.Windows.Forms;
    using QiDataResultsModel;
    using static LordeLix.QIHelper;
    using static ElteNor.QIHelper;

    public class Realignment_Check : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        int loadVal = 0;

        public override bool ExecuteTestcase()
        {
            bool retVal = false;

            string positionDetails = QiDataResultsModel.CommonHelper.GetPositionInfo_MPP(testCase.TestCaseEnum);
            // Cancel skips the run and leaves qIvalidationhelpers empty, so ValidateTest then
            // reports Error.
            DialogResult res = FWAppObj.FWHost.ShowMessage("Please perform Active Referencing at the specified " + positionDetails + " position.\n\n Note: Please note that even though active alignment is previously carried out, it is still necessary to perform active alignment for this test case if Active Alignment feature is enabled in UUT ", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            if (res == DialogResult.OK)
            {
                FWAppObj.FWHost.ShowMessage("Disable the active alignment function in the PTxDUT", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                loadVal = (int)FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.UPTx_InternalLoadSetting);
                ObjComm.Start_Service(testCase.TestId, null, false, 223);
                // When the test case is not selected, the service is started and stopped without
                // capturing anything.
                if (this.testCase.TestResultObject.m_IsSelected)
                {
                    CoilType currentCoil = CoilType.BeaconCoil;
                    // Compared with the cloaked check, this start uses 3 instead of 4 and sets the
                    // last flag to true.
                    ObjComm.startTestCase_MPP(3, currentCoil, MPP_TestCase_Phase.Active_Alignment, true, true, null, 0, 0, false, true);
                    ObjComm.Pol_UserInteractions(TestAction.Monitor, CoilType.MovingCoil, true, true, false);
                    DialogResult dal = FWAppObj.FWHost.ShowMessage("Place the PTxDUT and the TPR with a 2 mm spacer in between. ", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    if (dal == DialogResult.OK)
                        ObjComm.Pol_UserInteractions(TestAction.IncrementIPower, currentCoil, false, true, true);
                    ObjComm.waitforvalidMsgsMovingCoilalignmentCheck_1(10, 3600, testCase.TestCaseEnum, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ActiveAlignmentSubtest, currentCoil));
                }
                ObjComm.Stop_Service(testCase.TestId, null, false);
            }
            return retVal;
        }
       

        public override bool ValidateTest()
        {
            bool retValue = false;

            // Only the first captured helper is validated.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                this.testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message, verify setup and rerun.");
            }
            return retValue;
        }

        /// <summary>
        /// Steps run in order, and each one searches only after the message found by the step
        /// before. tc4 timing is evaluated only when the slide, an idle phase, a cloak assertion
        /// and at least one message between slide and cloak are all present. A missing negotiation
        /// phase is recorded on tc1, while a missing power-transfer phase is recorded on testobj.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retValue = false;
            // vRectTarget (14 V) grades the settled load in tc1; RectVtarget (13.4 V) is the drop
            // level that defines t0.
            QIPhaseControl targetLoadPhase = null; double targetLoad = 1090; double vRectTarget = 14.0; double RectVtarget = 13.4; string prec = "##.##0";
            QITestResult tc1, tc2, tc3, tc4;

            try
            {
                tc1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify initial target load currrent and voltage, Vrect_target = 14V and load to 1090mA ", 3);
                tc2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :Verify manually slide the TPR along the positive x-axis such that the displacement is within the range of 3 mm to 3.5 mm", 4);
                tc3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :Verify Cloak ping after sliding ", 4);
                tc4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :Verify t1 - t0 < 5seconds", 4);


                QIPhaseControl qIPhase_Neg = ObjComm.obj_MPPhelper.GetExpectedQIphase(((QIvalidationhelper)QiPktData).QIPhaseControl,
                    Phase_Type.Communication_Established_Negotiation,
                    0, 0, MsgType.TXValidReceivedPowerMsg, 0);
                if (qIPhase_Neg != null)
                {
                    var af = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > qIPhase_Neg.qIMsgs.First().iMsgInd && x.msgType == MsgType.FOD_Status);
                    var af1 = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > qIPhase_Neg.qIMsgs.First().iMsgInd && x.msgType == MsgType.Control_Error);

                    if (af != null)
                        targetLoadPhase = ObjComm.obj_MPPhelper.GetPhasewithExpectedAssertions(((QIvalidationhelper)QiPktData).QIPhaseControl, af, Phase_Type.Power_transfer_Phase, 0);
                    if (targetLoadPhase == null && af1 != null)
                        targetLoadPhase = ObjComm.obj_MPPhelper.GetPhasewithExpectedAssertions(((QIvalidationhelper)QiPktData).QIPhaseControl, af1, Phase_Type.Power_transfer_Phase, 0);



                    if (targetLoadPhase != null)
                    {
                        // A null return means power never settled; tc1 is still added, but nothing
                        // after it is checked.
                        var PowerStabilises = ObjComm.obj_MPPhelper.VerifyTargetLoadCurrrentAndVoltage(QiPktData, tc1, targetLoad, vRectTarget, targetLoadPhase, prec, null, null, null, false);
                        testobj.AddTest(tc1, true);
                        if (PowerStabilises != null)
                        {
                            // Unlike the cloaked check, tc2 passes on the slide assertion alone,
                            // with no PTx confirmation needed.
                            var slide = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > PowerStabilises.iMsgInd && x.testAction == TestAction.Manual);
                            if (slide != null)
                            {
                                tc2.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tc2, slide, "");
                                testobj.AddTest(tc2, true);

                                // Picks out idle phases that hold any message after the slide; at
                                // least one is required, together with the cloak assertion.
                                var ideleIphs = QiPktData.QIPhaseControl.FindAll(x => x.PhaseType == Phase_Type.Idle_Phase && x.qIMsgs.Any(y => y.iMsgInd > slide.iMsgInd));

                                // The first Cloak_Response assertion after the slide bounds the t0
                                // search window and is the start point for the ATN search.
                                var CloakAssersions = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > slide.iMsgInd && x.msgType == MsgType.Cloak_Response);

                                if (ideleIphs.Count > 0 && CloakAssersions != null)
                                {
                                    tc3.UpdateTestResult(TestResult.PASS);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tc3, CloakAssersions, "");
                                    testobj.AddTest(tc3, true);
                                    // Messages strictly between the slide and the cloak assertion;
                                    // the t0 search runs only in gaps inside this range.
                                    var msgs = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > slide.iMsgInd && x.iMsgInd < CloakAssersions.iMsgInd);

                                    // An empty range means tc4 is never added.
                                    if (msgs?.Count > 0)
                                    {
                                        bool found = false; double t0 = 0, minVolt, maxVolt;
                                        double rectVolt, rectVoltMin, rectVoltMax, rectVoltAvg, rectRipple;
                                        for (int i = 0; i < msgs.Count; i++)
                                        {
                                            // Only gaps that end at a tester message are examined,
                                            // running from msgs[i]'s stop time to msgs[i + 1]'s
                                            // start time.
                                            if ((i + 1) < msgs.Count && msgs[i + 1].IsTesterMsg)
                                            {

                                                // The voltage must already be at or below 13.4 at
                                                // the tester message's start before the gap is
                                                // searched for the exact crossing.
                                                ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(msgs[i + 1].dStartTime, out rectVolt, out rectVoltMin, out rectVoltMax, out rectVoltAvg, out rectRipple, "");
                                                if (rectVolt <= 13.4)
                                                {
                                                    // Searches the gap in steps of 0.005 in the message
                                                    // time units; the first gap with a hit supplies t0.
                                                    found = detectTimingAtExpectedVoltage(RectVtarget, out t0, out minVolt, out maxVolt, msgs[i].dStopTime, msgs[i + 1].dStartTime, 0.005);
                                                    if (found)
                                                        break;
                                                }
                                            }
                                        }
                                        if (found)
                                        {
                                            QIMsg atnResponse = null;
                                            // The ATN response is searched only among messages
                                            // after the cloak assertion.
                                            var msgsAfterCloak = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > CloakAssersions.iMsgInd);
                                            if (msgsAfterCloak?.Count > 0)
                                            {
                                                atnResponse = getAtnResponseForCloak(msgsAfterCloak);
                                                if (atnResponse != null)
                                                {
                                                    double t1 = atnResponse.dStartTime;
                                                    // For example, t0 = 100.2 and t1 = 104.9 gives 4.7,
                                                    // a PASS; t1 = 105.2 gives 5.0, which is not below
                                                    // 5, so FAIL.
                                                    tc4.UpdateTestResult(t1 - t0 < 5 ? TestResult.PASS : TestResult.FAIL);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tc4, atnResponse.GlobalPktIndex, t0, t1, "Measured (t1 - t0) is " + StaticHelpers.FormatTime(t1 - t0, Units.SECONDS) + ", Limit < 5seconds ");
                                                }
                                            }
                                            // This covers both an empty list after the cloak and a
                                            // search that returned null.
                                            if (atnResponse == null)
                                            {
                                                tc4.UpdateTestResult(TestResult.Error);
                                                tc4.UpdateTestDesc("ATN response was not observed for Cloak");
                                            }
                                        }
                                        else
                                        {
                                            tc4.TestResult = TestResult.Error;
                                            tc4.UpdateTestDesc(string.Format("The voltage was not dropped below {0}V", RectVtarget));
                                        }

                                        testobj.AddTest(tc4, true);
                                    }
                                }
                                else
                                {
                                    tc3.UpdateTestResult(TestResult.Error);
                                    tc3.UpdateTestDesc("Cloak Ping was not found after sliding");
                                    testobj.AddTest(tc3, true);
                                }
                            }
                            else
                            {
                                tc2.UpdateTestResult(TestResult.Error);
                                tc2.UpdateTestDesc("Slide the TPR along the positive x-axis was not observed.");
                                testobj.AddTest(tc2, true);
                            }
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Error);
                        testobj.UpdateTestDesc("Expected power transfer flow was not found. Verify setup and rerun");
                    }
                }
                else
                {
                    // A missing negotiation phase is reported through tc1, which is added only in
                    // this branch.
                    tc1.UpdateTestResult(TestResult.Error);
                    tc1.UpdateTestDesc("Expected negotiation flow was not found. Verify setup and rerun");
                    testobj.AddTest(tc1, true);
                }
            }
            catch (Exception ex)
            {
                // Logs the exception and then marks the whole test object so a partial run cannot
                // be read as complete.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex?.ToString());
                // A PASS from the steps before the exception must not stand.
                if (testobj.TestResult != TestResult.FAIL)
                    testobj.TestResult = TestResult.Error;
                testobj.UpdateTestDesc("Validation could not be completed. Verify setup and rerun");
            }
            return retValue;
        }

        /// <summary>
        /// Walks the tester's Test_Response messages in list order and asks getPTXResponsePattern
        /// for a matching response to each one. It stops at the first result whose type is
        /// Test_Response_AtnId. If none matches, the value from the last call is returned, which is
        /// null when there are no tester responses. The caller checks only for null.
        /// </summary>
        public QIMsg getAtnResponseForCloak(List<QIMsg> msgs)
        {

            QIMsg atnRes = null;
            var txresponses = msgs.FindAll(x => x.msgType == MsgType.Test_Response && x.IsTesterMsg);
            foreach (var item in txresponses)
            {
                atnRes = ObjComm.obj_MPPhelper.getPTXResponsePattern(msgs, item, MsgType.Test_Response_AtnId);
                if (atnRes != null && atnRes.msgType == MsgType.Test_Response_AtnId)
                    break;
            }

            return atnRes;
        }

        /// <summary>
        /// Scans [fromTiming, toTiming) in windows of measuringduration and returns true on the
        /// first window whose RTDataManager average is above 0 and no more than expectedRectVolt.
        /// returnTiming is set to that window's midpoint. The forward pass needs the window to end
        /// before toTiming, so a window ending exactly at toTiming is only checked by the reverse
        /// pass. For example, from 10.000 to 10.020 with step 0.005 tests windows starting at
        /// 10.000 to 10.010. A hit at 10.010 returns 10.0125.
        /// </summary>
        private static bool detectTimingAtExpectedVoltage(double expectedRectVolt, out double returnTiming, out double min, out double max, double fromTiming, double toTiming, double measuringduration)
        {
            // These defaults are what the caller gets on a false return; min and max otherwise
            // hold the values from the last window read.
            returnTiming = 0; min = 0; max = 0;
            double value = 0; bool found = false;
            //forward increment
            for (double i = fromTiming; i < toTiming; i = i + measuringduration)
            {
                value = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, i, measuringduration, out min, out max);
                // A zero or negative average is never accepted, so a window with no positive
                // reading cannot produce a timing.
                if (value > 0 && value <= expectedRectVolt)
                {
                    if (i + (measuringduration) < toTiming)
                    {
                        i = i + (measuringduration / 2);
                        returnTiming = i;
                        found = true;
                        break;
                    }
                }
            }

            //reverse decrement
            if (!found)
            {
                // This pass runs only if the forward pass found nothing. Its windows are aligned
                // to toTiming, run as [i - d, i], and need i - d to be after fromTiming; a hit
                // returns the midpoint i - d/2.
                for (double i = toTiming; i > fromTiming; i = i - measuringduration)
                {
                    value = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, i - measuringduration, measuringduration, out min, out max);
                    if (value > 0 && value <= expectedRectVolt)
                    {
                        if ((i - (measuringduration)) > fromTiming)
                        {
                            i = i - (measuringduration / 2);
                            returnTiming = i;
                            found = true;
                            break;
                        }
                    }
                }
            }
            return found;
        }
    }
}
