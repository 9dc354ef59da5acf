/*
 * Defines three test cases on TCExecutionAbstract that run a PTx device under test through the TPR
 * tester and then grade the messages it captured. Each ExecuteTestcase follows the same order:
 * start the service for the test ID, start an MPP session through ObjComm, ask the operator to
 * de-mate and then mate, wait for valid messages, and store one QIvalidationhelper in
 * qIvalidationhelpers. ValidateTest later grades only the first stored helper through
 * ValidateSubTest, or marks the case NotTested when nothing was stored. The first class checks
 * power-signal removal and PLA_2 NAK throttling. The second checks FO temperature against a limit
 * read from the database. The third captures messages but adds no sub-results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;
using TelroTraTPR;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Pre_power_transfer_test
{
    /// <summary>
    /// Runs a Pre_Power session with a load level chosen from the test enum, then checks two
    /// things: that an ACK follows the CFG_DOD_PRECT_PT assertion, and that the PTx throttles while
    /// it NAKs PLA_2 packets.
    /// </summary>
    public class MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_THROTTLE : TCExecutionAbstract
    {

        /// <summary>
        /// Empty: this case needs no setup before execution.
        /// </summary>
        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// The result is always false because bStatus is never set. The outcome is carried by the
        /// helper stored in qIvalidationhelpers and graded later in ValidateTest.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bStatus = false;

            ObjComm.Start_Service(testCase.TestId);
            // When the case is not selected, nothing is captured. Only the service is started and
            // stopped, so ValidateTest later finds no helper and reports NotTested.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType bCoilType = CoilType.TPR_PLA2_100_20_04;
                // Both prompts are modal and run in order: the operator first confirms the DUT is
                // off and mated, then powers it on after dismissing the second prompt.
                FWAppObj.FWHost.ShowMessage("Ensure the PTxDUT is powered off. Mate the PTxDUT and the TPR", FWAppObj.FWHost.AppDisplayName,
                                                             MessageBoxButtons.OK, MessageBoxIcon.Information,
                                                             MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                FWAppObj.FWHost.ShowMessage("Click Ok, then power on the PTxDUT.", FWAppObj.FWHost.AppDisplayName,
                                             MessageBoxButtons.OK, MessageBoxIcon.Information,
                                             MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                // Session type 5 in the Pre_Power phase with the PLA2 coil. The sub-test ID is
                // derived from the test enum, so the same class can serve several enum values.
                ObjComm.startTestCase_MPP_25W(5, bCoilType, MPP_TestCase_Phase_25W.Pre_Power, true, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                //Get Power transfer phase via KPI load percentage
                int LoadPercent;
                // The load must be configured after the session starts and before the de-mate/mate
                // cycle, so the PTx sees that load when it is placed again.
                GetLoadPercnt(out LoadPercent);
                ObjComm.objTester.ObjTesterAPI.configureMPP_LoadForPTXPotentialPower(LoadPercent);
                ObjComm.Pol_UserInteractions(TestAction.DeMate);
                ObjComm.Pol_UserInteractions(TestAction.Mate, bCoilType);
                // Waits for two valid messages with a 600 limit passed in. The empty StatusMessage
                // is handed over as a fresh, elementless status.
                ObjComm.waitforvalidMsgs(2, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Snapshots the updated messages into a helper. ValidateTest reads only index 0 of
                // this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.QA, bCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bStatus;
        }
        /// <summary>
        /// Maps the test enum to a load percentage in steps of 0, 25, 50, 75 and 100. For example,
        /// RX_EPP_Align_Cond2_17W_1350mV falls in the third-from-last group and yields 75. The -1
        /// set first is always overwritten, because the default branch also assigns 0, so callers
        /// never receive -1.
        /// </summary>
        private void GetLoadPercnt(out int loadPercent)
        {
            loadPercent = -1;
            switch (testCase.TestCaseEnum)
            {
                case ComplianceTestEnum.RX_BPP_EPP_Align_ATCondition_5W_50mV:
                case ComplianceTestEnum.RX_BPP_EPP_Align_ATCondition_10W_100mV:
                case ComplianceTestEnum.RX_BPP_EPP_Align_ATCondition_15W_200mV:
                case ComplianceTestEnum.RX_BPP_EPP_Align_Cond1_5W_300mV:
                case ComplianceTestEnum.RX_EPP_Align_Cond2_5W_1350mV:
                case ComplianceTestEnum.RX_BPP_EPP_Align_Cond3_5W_MinV:
                    loadPercent = 0;
                    break;
                case ComplianceTestEnum.RX_BPP_EPP_Align_ATCondition_5W_150mV:
                case ComplianceTestEnum.RX_BPP_EPP_Align_ATCondition_10W_200mV:
                case ComplianceTestEnum.RX_BPP_EPP_Align_ATCondition_15W_300mV:
                case ComplianceTestEnum.RX_BPP_EPP_Align_Cond1_5W_400mV:
                case ComplianceTestEnum.RX_EPP_Align_Cond2_10W_1350mV:
                case ComplianceTestEnum.RX_BPP_EPP_Align_Cond3_10W_MinV:
                    loadPercent = 25;
                    break;
                case ComplianceTestEnum.RX_BPP_EPP_Align_ATCondition_5W_250mV:
                case ComplianceTestEnum.RX_BPP_EPP_Align_ATCondition_10W_300mV:
                case ComplianceTestEnum.RX_BPP_EPP_Align_ATCondition_15W_400mV:
                case ComplianceTestEnum.RX_BPP_EPP_Align_Cond1_5W_500mV:
                case ComplianceTestEnum.RX_EPP_Align_Cond2_12W_1350mV:
                case ComplianceTestEnum.RX_BPP_EPP_Align_Cond3_12W_MinV:
                    loadPercent = 50;
                    break;
                case ComplianceTestEnum.RX_BPP_EPP_Align_ATCondition_5W_350mV:
                case ComplianceTestEnum.RX_BPP_EPP_Align_ATCondition_10W_400mV:
                case ComplianceTestEnum.RX_BPP_EPP_Align_ATCondition_15W_500mV:
                case ComplianceTestEnum.RX_BPP_EPP_Align_Cond1_5W_600mV:
                case ComplianceTestEnum.RX_EPP_Align_Cond1_15W_600mV:
                case ComplianceTestEnum.RX_EPP_Align_Cond2_15W_1350mV:
                case ComplianceTestEnum.RX_EPP_Align_Cond2_17W_1350mV:
                case ComplianceTestEnum.RX_BPP_EPP_Align_Cond3_15W_MinV:
                    loadPercent = 75;
                    break;
                case ComplianceTestEnum.RX_BPP_EPP_Align_ATCondition_5W_450mV:
                case ComplianceTestEnum.RX_BPP_EPP_Align_ATCondition_10W_500mV:
                case ComplianceTestEnum.RX_BPP_EPP_Align_ATCondition_15W_600mV:
                case ComplianceTestEnum.RX_BPP_EPP_Align_Cond1_5W_700mV:
                case ComplianceTestEnum.RX_EPP_Align_Cond1_15W_700mV:
                case ComplianceTestEnum.RX_EPP_Align_Cond2_20W_1350mV:
                case ComplianceTestEnum.RX_EPP_Align_Cond2_22W_1350mV:
                case ComplianceTestEnum.RX_BPP_EPP_Align_Cond3_17W_MinV:
                    loadPercent = 100;
                    break;
                // Any enum not listed, including every non-alignment case, runs at 0 percent load,
                // the same as the first group.
                default:
                    loadPercent = 0;
                    break;
            }
        }
        /// <summary>
        /// Always returns false. The pass/fail state lives in TestResultObject, which
        /// ValidateSubTest fills from the sub-results before it is re-applied here.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bStatus = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result already held by the object, so that UpdateTestResult runs
                // with the value set after the sub-tests were added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return bStatus;
        }

        /// <summary>
        /// Builds two sub-results, numbered 1 and 2. Both are added in the finally block even when
        /// a check throws, so a failed check shows up as whatever state its QITestResult was left
        /// in, rather than vanishing.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx removes the Power Signal", 1);
            QITestResult itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PLA_2 response and PTx throttles while sending NAK ", 2);

            try
            {
                // Can return null when no power transfer phase is found. TR_1 turns a null phase
                // into NotTested.
                QIPhaseControl qIPhase_PT_360 = ObjComm.obj_MPPhelper.verify360PTPhase(itest1, QiPktData);

                // The first Extended_Identification assertion serves as the anchor after which
                // TR_1 looks for the PRECT configuration.
                AssersionMsg XCE_Ideal = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.Extended_Identification);
                TR_1VerifyPowerSignalRemoval(QiPktData, qIPhase_PT_360, XCE_Ideal, itest1);
                TR_2VerifyPLA_2Response_NAK_throttle(QiPktData, qIPhase_PT_360, itest2);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
            finally
            {
                testobj.AddTest(new List<QITestResult> { itest1, itest2 }, true);
            }

            return false;
        }


        /// <summary>
        /// Grades sub-test 1 in a fixed order: no phase, then no Extended_Identification anchor,
        /// then no later CFG_DOD_PRECT_PT give NotTested; no ACK after the configuration gives
        /// FAIL; otherwise PASS. The return value is always false.
        /// </summary>
        public bool TR_1VerifyPowerSignalRemoval(QIvalidationhelper QiPktData, QIPhaseControl qIPhase_PT_360, AssersionMsg XCE_Ideal, QITestResult itest1)
        {
            bool bStatus = false;
            try
            {
                AssersionMsg PrectConfigMsg = null;
                QIMsg qIMsg_PT_360 = null;

                // The configuration must have a larger message index than the anchor, so an
                // earlier CFG_DOD_PRECT_PT assertion is ignored.
                if (XCE_Ideal != null)
                    PrectConfigMsg = QiPktData.FWassersionMsgs.Find(x =>
                    x.msgType == MsgType.CFG_DOD_PRECT_PT && x.iMsgInd > XCE_Ideal.iMsgInd);

                if (qIPhase_PT_360 != null)
                {
                    // Searches every captured message, not just the phase's own, for the first ACK
                    // that starts after the configuration. When PrectConfigMsg is null, the lifted
                    // comparison is false for every message, so the result stays null.
                    qIMsg_PT_360 = QiPktData.qIMsgs.Find(x => x.dStartTime > PrectConfigMsg?.dStartTime && x.msgType == MsgType.ACK);
                }
                if (qIPhase_PT_360 == null)
                {
                    itest1.UpdateTestResult(TestResult.NotTested);
                    itest1.UpdateTestDesc("PTx Failed to enter power transfer phase");
                }
                else if (XCE_Ideal == null)
                {
                    itest1.UpdateTestResult(TestResult.NotTested);
                    itest1.UpdateTestDesc("Control Error stabilization did not occurred");
                }
                else if (PrectConfigMsg == null)
                {
                    itest1.UpdateTestResult(TestResult.NotTested);
                    itest1.UpdateTestDesc("PRECT/PPR offset configuration does not happened, Verify setup and rerun");
                }
                else if (qIMsg_PT_360 == null)
                {
                    itest1.UpdateTestResult(TestResult.FAIL);
                    itest1.UpdateTestDesc("PTx does not remove the power signal");
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.PASS);
                    // The mapping links the pass result to the specific ACK message that satisfied
                    // the check.
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, qIMsg_PT_360, "PTx removed the power signal during the PT phase");
                }

                return bStatus;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TR1_VerifyPowerSignalRemoval" + ex?.ToString());
            }
            return bStatus;
        }

        /// <summary>
        /// Grades sub-test 2. Here the anchor is the first CFG_DOD_PRECT_PT assertion, not
        /// Extended_Identification. A missing anchor gives NotTested, no PLA_2-to-SCP_2 pairs after
        /// it gives FAIL, a throttle count of zero or less gives FAIL, and anything else gives
        /// PASS.
        /// </summary>
        public bool TR_2VerifyPLA_2Response_NAK_throttle(QIvalidationhelper QiPktData, QIPhaseControl qIPhase_PT_360, QITestResult itest2)
        {
            bool bStatus = false;
            List<QIMsg> CFG_5_XID_ACKList = new List<QIMsg>();
            List<QIMsg> SCP_ACKList = new List<QIMsg>();

            try
            {
                AssersionMsg XCE_Ideal = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.CFG_DOD_PRECT_PT);

                List<MPP_Helper.ThrottleData> ThrottlePeriod;
                // Only the phase's own messages are searched. If qIPhase_PT_360 is null, this
                // member access throws, the catch below logs it, and itest2 keeps its initial
                // state.
                if (XCE_Ideal != null)
                {
                    //Get PLA_2 packets sent after applying offset
                    CFG_5_XID_ACKList = ObjComm.obj_MPPhelper.TakeAllExpectedPacketsForExpectedResponse(qIPhase_PT_360.qIMsgs, MsgType.Power_Loss_Accounting_2, MsgType.SCP_2_PACKET, XCE_Ideal.iMsgInd);
                }

                // Runs even when the list is empty, in which case the empty-list branch below
                // decides the outcome. ThrottlePeriod is filled by the helper but not read here.
                int ThrottleCount = ObjComm.obj_MPPhelper.PLA_2_Throttling(CFG_5_XID_ACKList, out ThrottlePeriod);

                if (XCE_Ideal == null)
                {
                    itest2.UpdateTestResult(TestResult.NotTested);
                    itest2.UpdateTestDesc("Offset not applied in PLA_2 packets");
                }
                else if (CFG_5_XID_ACKList?.Count == 0)
                {
                    itest2.UpdateTestResult(TestResult.FAIL);
                    itest2.UpdateTestDesc("PLA_2 did not receive a NAK response after applying the offset");
                }
                else if (ThrottleCount <= 0)
                {
                    itest2.UpdateTestResult(TestResult.FAIL);
                    // The mapping spans the first to the last collected packet: the index and
                    // start time come from the first, the stop time from the last.
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, CFG_5_XID_ACKList.FirstOrDefault().iMsgInd, CFG_5_XID_ACKList.FirstOrDefault().dStartTime, CFG_5_XID_ACKList.LastOrDefault().dStopTime, "PTx did not throttle while sending NAK to PLA_2 packets");
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, CFG_5_XID_ACKList.FirstOrDefault().iMsgInd, CFG_5_XID_ACKList.FirstOrDefault().dStartTime, CFG_5_XID_ACKList.LastOrDefault().dStopTime, "PTx throttled while sending NAK to PLA_2 packets");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
            return bStatus;
        }
    }


    /// <summary>
    /// Places a foreign object at an RFO position from the test enum, runs a Pre_Power session with
    /// an FO safe-temperature limit, and then grades the recorded temperature against that limit.
    /// </summary>
    public class MPP_PTX_FOD_MPLA2_BEFOREPOWER_FO_PRESENT_RFO3 : TCExecutionAbstract
    {
        /// <summary>
        /// The maximum FO temperature for this case. It stays 0 unless PreExecutionCheck finds a
        /// database position, and it is used both when configuring the tester and when validating.
        /// </summary>
        double thresholdTemp = 0;
        /// <summary>
        /// Set true when execution ends inconclusively, either because temperature data was missing
        /// or because the operator aborted in the retry popup.
        /// </summary>
        bool Is_testInconclusive_exec = false;

        public override void PreExecutionCheck()
        {
            // Only the first position string is used to look up the limit. A null or empty result
            // leaves thresholdTemp at 0.
            string[] strValue = AppFrameWork.DataBaseInfo.DBHelper.GetDBInfoFromEnum(testCase.TestCaseEnum, TestCaseAttributes.Position);
            if (strValue != null && strValue.Length != 0)
                thresholdTemp = ObjComm.obj_MPPhelper.GetMaxTemperatureLimitBasedOnRFO(strValue[0]);
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool bStatus = false;
            try
            {
                // Without any RFO position, the case does nothing: no service is started or
                // stopped, and ValidateTest later reports NotTested.
                string[] RFOPosition = EnumHelper.GetRFOPositionsFromENUM(testCase.TestCaseEnum);
                if (RFOPosition != null && RFOPosition.Length != 0)
                {
                    // If the operator declines this first popup, the service is never started, and
                    // Stop_Service below is skipped along with it.
                    bool IsProceed = ObjComm.obj_MPPhelper.Show25FOD_RFOIntitialPopUp(RFOPosition);

                    if (IsProceed)
                    {
                        List<MeasurementChannels> lChannels = ObjComm.obj_MPPhelper.AddRectifiedAndTempChannelList();
                        // This flag is raised before the service starts so temperature data is
                        // configured to the firmware. The finally block lowers it on every exit
                        // path, including exceptions.
                        ObjComm.m_StrmSrv.IsConfigTemperatureDatatoFW = true;

                        // Starts the service with the rectified and temperature channels added.
                        // The trailing arguments true and 1000 are passed as they stand.
                        ObjComm.Start_Service(testCase.TestId, lChannels, true, 1000);
                        if (testCase.TestResultObject.m_IsSelected)
                        {
                            ObjComm.ConfigureTemperatureFlag();
                            CoilType bCoilType = CoilType.TPR_PLA2_100_20_04;

                            // Temperature checks only go ahead when the stream setting equals the
                            // enabled value. Otherwise the case is marked NotTested and
                            // inconclusive without starting a session.
                            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable == FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                            {
                                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;

                                float Ambtemp = -1, coiltemp = -1;
                                bool IsTempInRange = false, IsAbort = false;

                                // Blocks until RTD temperature samples have arrived, so the
                                // ambient and coil readings below are not read before any data
                                // exists.
                                ObjComm.WaitForRTDTempCount();

                                while (!IsTempInRange && !IsAbort)
                                {
                                    Ambtemp = FWAppObj.FWHost.PacketDataManager._AMbTemp;
                                    coiltemp = FWAppObj.FWHost.PacketDataManager._Coiltemp;

                                    ObjComm.obj_MPPhelper.updateAmbdientTempToLog(Ambtemp);

                                    // Both flags are set true at the top of the body, so the loop
                                    // runs exactly once whatever the temperatures are. The
                                    // readings are logged but do not gate the session.
                                    IsTempInRange = true;
                                    IsAbort = true;

                                    // The popup array must hold at least four strings: items 0 to
                                    // 2 form the position instructions and item 3 the follow-up
                                    // prompt. A null item 3 is shown as an empty message.
                                    string[] strPopup = ObjComm.obj_MPPhelper.RFOPositionPopupFor2_2PrePower(RFOPosition);
                                    
                                    if (strPopup != null && strPopup.Length != 0)
                                    {
                                        string ssTitle = EnumHelper.GetEnumDescription(PositionToolSetUpImage.Training_Pos_3_RFO, true);

                                        WebUIMessageReply response = FWAppObj.FWHost.ShowMessage(strPopup[0] + strPopup[1] + strPopup[2], ssTitle,
                                                FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information,
                                                MessageBoxDefaultButton.Button1);
                                        if (response.ResponseButton == ResponseButton.OK)
                                        {
                                            DialogResult DROK = FWAppObj.FWHost.ShowMessage(strPopup[3] ?? "",
                                                                            FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK,
                                                                             MessageBoxIcon.Information, MessageBoxDefaultButton.Button1,
                                                                             MessageBoxOptions.DefaultDesktopOnly, true);
                                            if (DROK == DialogResult.OK)
                                            {
                                                // Reads the tester's execution status just before
                                                // the session starts. The value is not used further
                                                // in this method.
                                                TestExecutionStatus TExecStatus = ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.GetTestStatus();

                                                // Session type 11 in the Pre_Power phase with a
                                                // 30000 argument. The FO safe-temperature limit is
                                                // configured right after, using the value from
                                                // PreExecutionCheck.
                                                ObjComm.startTestCase_MPP_25W(11,
                                                    bCoilType, MPP_TestCase_Phase_25W.Pre_Power, true, true, null, 0, 0, false, false, 30000);
                                                ObjComm.objTester.ObjTesterAPI.ConfigureFOSafeTemperatureLimit(thresholdTemp);
                                                ObjComm.Pol_UserInteractions(TestAction.DeMate, bCoilType);
                                                ObjComm.Pol_UserInteractions(TestAction.Mate, bCoilType);

                                                int istarttime;
                                                // Waits for ten valid messages with a limit of 60 *
                                                // 40 = 2400 passed in. The start time output is
                                                // received but not used afterwards.
                                                ObjComm.waitforvalidMsgs_MatedQ_Test_1(10, (60 * 40), out istarttime, bCoilType, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                                                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.QA, bCoilType));
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                                testCase.TestResultObject.UpdateTestDesc("Unable to get temperature data, verify setup and re-run again.");
                                Is_testInconclusive_exec = true;
                            }
                        }
                        // Stops the service only on the path that started it, so each
                        // Start_Service above is paired with exactly one stop.
                        ObjComm.Stop_Service(testCase.TestId);
                    }
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
            finally
            {
                ObjComm.m_StrmSrv.IsConfigTemperatureDatatoFW = false;
            }
            return bStatus;
        }

        /// <summary>
        /// Returns true only when both temperatures are positive and the operator presses Cancel.
        /// In that case the case is marked NotTested and inconclusive. Non-positive readings, such
        /// as the initial -1 values, skip the popup and return false.
        /// </summary>
        private bool RetryTemperatueNotINRangePopupIsAbort(float ambTemp, float coilTemp)
        {
            bool bAbort = false;
            if (ambTemp > 0 && coilTemp > 0)
            {
                string logMsg = string.Format("Recorded ambient temperature is {0}°C & FO temperature is {1}°C Limit :(20-25°C)\n", ambTemp, coilTemp);
                WebUIMessageReply WRep = FWAppObj.FWHost.ShowMessage(logMsg + "Please bring the Ambient/FO temperatures should fall within 20~25 deg and Click OK\nClick cancel to abort execution", "",
                        "", MessageBoxButtons.OKCancel, MessageBoxIcon.Information,
                        MessageBoxDefaultButton.Button1);
                if (WRep.ResponseButton == ResponseButton.Cancel)
                {
                    testCase.TestResultObject.TestResult = TestResult.NotTested;
                    testCase.TestResultObject.UpdateTestDesc("User stopped the testcase,Since Ambient/RFO temperatures are not in the limits (20-25°C).");
                    Is_testInconclusive_exec = true;
                    bAbort = true;
                }
            }
            return bAbort;
        }
        /// <summary>
        /// Same pattern as the other cases: grade the first captured helper, or report NotTested
        /// when nothing was stored. Always returns false.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bStatus = false;

            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return bStatus;
        }

        /// <summary>
        /// Adds a single sub-result numbered 2. The RTD type and temperature lookups run outside
        /// the try block, so an exception there escapes before AddTest runs. An exception inside
        /// ValidateTR2 is logged, and the result is still added.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bStatus = false;

            QITestResult itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T_FO measurement throughout the test case", 2);

            // Takes the last CFG_Temp_RTD_TYPE assertion, which is passed to ValidateTR2 as its
            // ExecutionStart argument.
            AssersionMsg RTDType = QiPktData.FWassersionMsgs.FindLast(x => x.msgType == MsgType.CFG_Temp_RTD_TYPE);

            AssersionMsg tempInfo = ObjComm.obj_MPPhelper.GetTempinfoassertion(QiPktData);
            try
            {
                ValidateTR2(itest2, tempInfo, RTDType);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
            finally
            {
                testobj.AddTest(itest2, true);
            }

            return bStatus;
        }

        /// <summary>
        /// Reports whether a CFG_DOD_PRECT_PT assertion starts after the first message of the power
        /// transfer phase. If not, the sub-result is marked NotTested with an offset message.
        /// </summary>
        private bool verifyOffsetApplied(QIvalidationhelper QiPktData, QITestResult itest)
        {
            bool bStatus = false;
            QIPhaseControl mppPowertransferPhase = null;

            // This guard checks the class's own helper list rather than the QiPktData argument.
            // With an empty list, the phase stays null and the result is false.
            if (qIvalidationhelpers.Count > 0)
                mppPowertransferPhase = QiPktData.QIPhaseControl.Find(x => x.PhaseType == Phase_Type.Power_transfer_Phase);

            if (mppPowertransferPhase != null)
            {
                AssersionMsg xidassertion = QiPktData.FWassersionMsgs.Find(x => x.dStartTime > mppPowertransferPhase?.qIMsgs.FirstOrDefault().dStartTime &&
                                                                                               x.msgType == MsgType.CFG_DOD_PRECT_PT);
                bStatus = (xidassertion != null);
            }
            if (!bStatus)
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest, TestResult.NotTested, "Offset not applied in PLA_2 packets");
            return bStatus;
        }

        /// <summary>
        /// Passes the threshold and the test's measurement object to the shared temperature check,
        /// which sets the pass or fail state on itest1.
        /// </summary>
        private void ValidateTR2(QITestResult itest1, AssersionMsg tempInfo, AssersionMsg ExecutionStart)
        {
            ObjComm.obj_MPPhelper.CheckTempInfoAssertion(tempInfo, itest1, ExecutionStart, thresholdTemp, testCase.m_MeasurementObj);
        }
    }

    /// <summary>
    /// Runs a ThreshDetm session with the TC_24 coil and stores the captured messages. Its
    /// ValidateSubTest grades nothing.
    /// </summary>
    public class MPP_PTX_MatedQ_Test_10 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool bStatus = false;

            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType bCoilType = CoilType.TPR_MPP_TC_24_20_04;
                // Session type 10 in the ThreshDetm phase. The final true differs from the
                // Pre_Power calls in the other classes.
                ObjComm.startTestCase_MPP_25W(10, bCoilType, MPP_TestCase_Phase_25W.ThreshDetm, true, true, null, 0, 0, false, true);
                // De-mate names the TPR_MP1A coil while mate uses the TC_24 coil. The three
                // trailing flags are the same for both calls.
                ObjComm.Pol_UserInteractions(TestAction.DeMate, CoilType.TPR_MP1A, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Mate, bCoilType, true, true, false);
                // Waits for ten valid messages with a limit of 10 * 60 = 600 passed in.
                ObjComm.waitforvalidMsgs(10, 10 * 60, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.QA, bCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);

            return bStatus;
        }

        public override bool ValidateTest()
        {
            bool bStatus = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubTest adds no results here, so this line re-applies whatever
                // TestResult the object already held.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return bStatus;
        }

        /// <summary>
        /// Returns false without adding any sub-result to testobj.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {

            return false;
        }
    }
}
