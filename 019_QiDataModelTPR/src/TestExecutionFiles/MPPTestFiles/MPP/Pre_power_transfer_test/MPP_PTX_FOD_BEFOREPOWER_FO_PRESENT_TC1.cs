/*
 * Runs an MPP pre-power foreign-object test at one RFO position. It prompts the operator to reset
 * the PTx and wire the ambient and FO probes to the Thermomux, then streams the two temperature
 * channels plus Mina and Minb. It waits until both readings lie in 20–25 °C, or the configured
 * ambient check is off, then guides tool placement, starts the MPP test and hands the capture to
 * ObjComm.MPP_PTX_FOD_BEFOREPOWER_FO_PRESENT. The captured messages go into qIvalidationhelpers
 * for ValidateTest, and Is_testInconclusive_exec carries an inconclusive outcome from execution
 * into validation so that the subtests are skipped.
 */
using AppFrameWork;
using TelroTraTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using static AppFrameWork.EnumHelper;
using static QiDataResultsModel.CommonHelper;
using static QiDataModelTPR.ModuleHelperTPR;
using static QiDataResultsModel.QITestResult;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Pre_power_transfer_test
{
    public class MPP_PTX_FOD_BEFOREPOWER_FO_PRESENT_TC1 : TCExecutionAbstract
    {
        /// <summary>
        /// Maximum allowed temperature in °C. The same value is passed to the execution helper and
        /// used as the pass limit in ValidateSubTest, so changing it moves both.
        /// </summary>
        private double thresholdTemp = 70.0;
        /// <summary>
        /// Starts false and is only ever set to true. It is set on an operator cancel, on missing
        /// Thermomux data, on an INCONCLUSIVE result from the helper, or in ValidateTest when no
        /// Startup message was captured. ValidateTest skips ValidateSubTest while it is true.
        /// </summary>
        private bool Is_testInconclusive_exec = false;

        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// Returns m_b_test, which stays false on every path. The outcome travels through
        /// testCase.TestResultObject and the entry added to qIvalidationhelpers.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool m_b_test = false;
            // A null or empty position list skips the whole run, so nothing is added to
            // qIvalidationhelpers. RFO_Pos[0] names the FO position in the prompts and in the
            // temperature subtest text.
            string[] RFO_Pos = AppFrameWork.EnumHelper.GetRFOPositionsFromENUM(testCase.TestCaseEnum);
            if (RFO_Pos != null && RFO_Pos.Length > 0)
            {

                
                    // Informational only; the reply is not checked.
                    AppFrameWork.FWAppObj.FWHost.ShowMessage("Before-Start Preparation Steps: \n\r1. Power off PTx \r\n2. Power on PTx with its surface clear from TPR or RFO#MPP ", AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                    // Only an OK reply continues. Any other reply skips starting and stopping the
                    // service altogether.
                    DialogResult dialogResult = AppFrameWork.FWAppObj.FWHost.ShowMessage($"Please connect the Ambient temperature measuring probe to Channel-1 and FO[RFO {RFO_Pos[0]}] to Channel-2 of Thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    if (dialogResult == DialogResult.OK)
                    {
                        // Channels 1 and 2 carry the ambient and FO probes the operator was just
                        // told to connect.
                        List<MeasurementChannels> eFIDchannels = new List<MeasurementChannels>()
                    {
                        MeasurementChannels.Temperature_Channel1, MeasurementChannels.Temperature_Channel2,MeasurementChannels.Mina,MeasurementChannels.Minb,
                    };
                        // Started before the m_IsSelected check. Stop_Service at the end of this
                        // block runs whether or not the case is selected, so the two calls always
                        // come in pairs.
                        ObjComm.Start_Service(testCase.TestId, eFIDchannels, true, 1000);
                        if (testCase.TestResultObject.m_IsSelected)
                        {
                            // The stream is requested first. ConfigureThermoMux runs only when
                            // temperature data is not already enabled. The equality test below
                            // then treats any mismatch between the requested and the enabled state
                            // as a missing Thermomux.
                            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
                            CoilType coiltype = CoilType.MPP;
                            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
                            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable == FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                            {
                                // Stays true through the helper call and is cleared once it
                                // returns. That window is the one whose MaxTemperatureValue
                                // ValidateSubTest reads.
                                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                                // The -1 starting values cannot pass the range check.
                                float _h_FO_Temp = -1, AbmTemp = -1;
                                bool isUserClosed = false, is_Opendialog = false;
                                // Polls at most five times, with WaitFor(1000) between polls, for
                                // a first sample in RTDataStore_Temp. The loop below runs even
                                // when no sample arrives.
                                for (int i = 0; i < 5; i++)
                                {
                                    if (FWAppObj.FWHost.RTDataManager.RTDataStore_Temp.Count > 0)
                                        break;
                                    ObjComm.WaitFor(1000);
                                }
                                // The loop repeats until the operator confirms within limits,
                                // cancels or stops the test. An OK reply on the out-of-range
                                // prompt re-reads the temperatures.
                                while (!isUserClosed && !is_Opendialog && !CommonHelper.ForceStoptestCase)
                                {
                                    // _h_FO_Temp takes the packet manager's _AMbTemp and is shown
                                    // as the Ambient value in both prompts. AbmTemp takes
                                    // _Coiltemp and is shown as the FO value.
                                    _h_FO_Temp = FWAppObj.FWHost.PacketDataManager._AMbTemp;
                                    AbmTemp = FWAppObj.FWHost.PacketDataManager._Coiltemp;
                                    // True when the project's ambientTempCheck setting is off.
                                    // Either way, the loop does not wait for in-range readings.
                                    bool isAmbientStatus = !(AppFrameWork.AppController.projectConfiguration.TesterConfigurationModel.ambientTempCheck);

                                    // && binds tighter than ||, so this reads as "both in range,
                                    // or the check is off". With the check on, 22 °C and 26 °C go
                                    // to the else branch. With the check off, the same readings
                                    // proceed.
                                    if ((AbmTemp >= 20 && AbmTemp <= 25) && (_h_FO_Temp >= 20 && _h_FO_Temp <= 25) || isAmbientStatus)
                                    {
                                        WebUIMessageReply userInput = AppFrameWork.FWAppObj.FWHost.ShowMessage($"Recorded Ambient temperature is {_h_FO_Temp}°C & FO temperature is {AbmTemp}°C Limit :(20-25°C), Click OK to proceed for execution", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                                        // Only User1 (OK) sets both loop flags, so the loop ends
                                        // after this pass whatever happens below. Any other reply
                                        // leaves the flags false, and the loop reads the
                                        // temperatures again and re-prompts.
                                        if (userInput.ResponseButton == ResponseButton.User1)
                                        {
                                            isUserClosed = true;
                                            is_Opendialog = true;

                                            TestExecutionStatus objexestatus = ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.GetTestStatus();



                                            // Elements 0 to 2 are joined into the placement
                                            // prompt. Element 3, or an empty string when it is
                                            // null, becomes the follow-up prompt.
                                            string[] returnimgname = ObjComm.obj_MPPhelper.positionPOPUPForPrePower(RFO_Pos);
                                            if (returnimgname != null && returnimgname.Length > 0)
                                            {
                                                string caption = EnumHelper.GetEnumDescription(PositionToolSetUpImage.mpp_pre_power_powertransfer, true);
                                                WebUIMessageReply ok_button_response = AppFrameWork.FWAppObj.FWHost.ShowMessage(returnimgname[0] + returnimgname[1] + returnimgname[2], caption, AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                                                if (ok_button_response.ResponseButton == ResponseButton.User1)
                                                {
                                                    DialogResult user_prompt = AppFrameWork.FWAppObj.FWHost.ShowMessage(returnimgname[3] ?? "", AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                                                    if (user_prompt == DialogResult.OK)
                                                    {
                                                        // Runs in this order: start the MPP pre-phase test,
                                                        // prompt the operator to apply power to the MPP
                                                        // coil, then prompt for TX removal.
                                                        ObjComm.startTestCase_MPP(1, coiltype, MPP_TestCase_Phase.Pre, true, true);
                                                        ObjComm.Pol_UserInteractions(TestAction.Power, coiltype, true, true, true);
                                                        ObjComm.Pol_UserInteractions(TestAction.Removal, CoilType.TX, false, true, true);
                                                        // Takes the GlobalPktIndex of the first Removal
                                                        // message, but only when a Test_Started message
                                                        // exists. The index is 0 without Test_Started or
                                                        // without a Removal message. Example: Test_Started
                                                        // present and Removal at index 1520 gives 1520.
                                                        ObjComm.iFWmsupdateCount = (ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Test_Started) != null) ?
                                                                 (ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testAction == TestAction.Removal)?.GlobalPktIndex ?? 0) : 0;
                                                        // Passes the 70 °C limit, the reading held in
                                                        // _h_FO_Temp, 10, a timeout of 30 minutes plus 30
                                                        // seconds, the start index and an empty status
                                                        // message.
                                                        ObjComm.MPP_PTX_FOD_BEFOREPOWER_FO_PRESENT(testCase.TestResultObject, thresholdTemp, _h_FO_Temp, 10, ObjComm.QITimingParameters._30_MinutesDelay + ObjComm.QITimingParameters._30SecondsDelay, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>()));
                                                        if (testCase.TestResultObject.TestResult == TestResult.INCONCLUSIVE)
                                                            Is_testInconclusive_exec = true;
                                                        FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                                                        // Snapshots Getupdatedmsgs() after the helper.
                                                        // ValidateTest and ValidateSubTest read only element
                                                        // 0 of qIvalidationhelpers.
                                                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Complience, coiltype));

                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The out-of-range prompt appears only when both readings
                                        // are positive; non-positive readings leave the initial -1
                                        // values, and the loop polls again after a one-second wait.
                                        if (_h_FO_Temp > 0 && AbmTemp > 0)
                                        {
                                            //Update PopUp message to the user on Regarding Abmient and RFO temperatures are not on the limits
                                            WebUIMessageReply user_prompt = AppFrameWork.FWAppObj.FWHost.ShowMessage($"Recorded Ambient temperature is {_h_FO_Temp}°C & FO temperature is {AbmTemp}°C Limit :(20-25°C)\n" +
                                            $"Please bring the Ambient/FO temperatures should fall within 20~25 deg and Click OK\n" +
                                            $"Click cancel to abort execution", "", "", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                                            // User2 is Cancel: the result becomes INCONCLUSIVE and
                                            // the loop exits through break. User1 falls through,
                                            // and the loop re-reads the readings.
                                            if (user_prompt.ResponseButton == ResponseButton.User2)
                                            {
                                                testCase.TestResultObject.TestResult = TestResult.INCONCLUSIVE;
                                                testCase.TestResultObject.UpdateTestDesc("User stopped the testcase,Since Ambient/RFO temperatures are not in the limits (20-25°C).");
                                                Is_testInconclusive_exec = true;
                                                break;

                                            }
                                        }
                                        else
                                            ObjComm.WaitFor(1000);
                                    }

                                }
                            }
                            else
                            {
                                // Reached when the stream and data-enabled flags disagree. No
                                // capture happens, so ValidateTest has nothing to validate.
                                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                                testCase.TestResultObject.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                                Is_testInconclusive_exec = true;
                            }
                        }

                        ObjComm.Stop_Service(testCase.TestId, null);
                    }
                
            }
            return m_b_test;
        }
        /// <summary>
        /// Uses two paths. When DigitalPingMaxRetry is set, it clears the flag so it affects only
        /// this validation, and returns true. In that case a captured Startup message gives PASS,
        /// and its absence gives INCONCLUSIVE. Otherwise it runs ValidateSubTest only when a
        /// capture exists and execution was not inconclusive, and returns false.
        /// </summary>
        public override bool ValidateTest()
        {
            bool validate = false;
            if (CommonHelper.DigitalPingMaxRetry)
            {
                CommonHelper.DigitalPingMaxRetry = false;
                if (qIvalidationhelpers.Count > 0)
                {
                    if (qIvalidationhelpers[0].FWassersionMsgs.Find(x => x.msgType == MsgType.Startup) == null)          //To fix if no logs are captured because Digital ping max retries are exceeded
                    {
                        testCase.TestResultObject.TestResult = TestResult.INCONCLUSIVE;
                        testCase.TestResultObject.UpdateTestDesc("TPR unable to start the Test");
                        Is_testInconclusive_exec = true;
                    }
                    else
                    {
                        testCase.TestResultObject.TestResult = TestResult.PASS;
                        testCase.TestResultObject.UpdateTestDesc("Digital Ping Retries Exceeded");
                    }
                }
                return true;
            }
            else
            {
                if (qIvalidationhelpers.Count > 0)
                    if (!Is_testInconclusive_exec)
                        ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                return validate;
            }

        }

        /// <summary>
        /// Builds its subtests from the captured messages plus the RTDataManager maximum. The
        /// power-transfer and offset subtests depend on a phase-B power-level phase. The
        /// temperature subtest is always evaluated.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool m_b_test = false;
            string[] RFO_Pos = AppFrameWork.EnumHelper.GetRFOPositionsFromENUM(testCase.TestCaseEnum);
            try
            {
                QITestResult subTesttestResult_PowerTransfer = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", (int)Subtest.Complience_1);
                QITestResult subTesttestResult_Load = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Load power", (int)Subtest.Complience_2);

                QITestResult subTesttestResult_MaxTemp = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify maximum temperature", (int)Subtest.Complience_3);
                QITestResult subTesttestResult_Offset = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Offset ", (int)Subtest.Complience_4);

                // When no SetLoadPLAInfo phase is found, neither the power-transfer subtest nor
                // the offset subtest is added, but the temperature check below still runs.
                QIPhaseControl qIPhase_PT_360 = ObjComm.obj_MPPhelper.GetMaxPhaseMsgs(QIPktData, Phase_Type.RxLoadPhysics_PhaseB_PowerLevel, MsgType.SetLoadPLAInfo);
                if (qIPhase_PT_360 != null)
                {
                    // The phase's first message supplies the packet index and start time that the
                    // PASS is mapped to.
                    QIMsg qIMsg = qIPhase_PT_360.qIMsgs.First();
                    Map_TestResult_Index_Timing(subTesttestResult_PowerTransfer, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStartTime);
                    subTesttestResult_PowerTransfer.UpdateTestResult(TestResult.PASS);
                    subTesttestResult_PowerTransfer.UpdateTestDesc("PTx entered Power Transfer phase");
                    testobj.AddTest(subTesttestResult_PowerTransfer);

                    double expectedOffSet = 72.00;
                    // Only MppFODInfo assertions after that first message count, and only the
                    // earliest of them is checked.
                    List<AssersionMsg> MppFod = QIPktData.FWassersionMsgs.FindAll(x => (x.iMsgInd > qIPhase_PT_360.qIMsgs.First().iMsgInd) && (x.msgType == MsgType.MppFODInfo));
                    if (MppFod.Count > 0)
                    {
                        double offSet, timeInterval;
                        ObjComm.obj_MPPhelper.getOffsetValue(MppFod.First(), out offSet, out timeInterval);
                        // Exact floating-point equality: 72.0 passes, while 71.9 or 72.1 fails.
                        subTesttestResult_Offset.UpdateTestResult((offSet == expectedOffSet) ? TestResult.PASS : TestResult.FAIL);
                        subTesttestResult_Offset.UpdateTestDesc($"TPR sent PLA Received power {offSet}mw offset, Expected offset {expectedOffSet}mw");
                        // The first QI message after the FOD assertion gives the mapping point.
                        // The mapping is skipped when no such message exists.
                        QIMsg offsetMsg = QIPktData.qIMsgs.Find(x => x.iMsgInd > MppFod.First().iMsgInd);
                        if (offsetMsg != null)
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subTesttestResult_Offset, offsetMsg);
                    }
                    else
                    {
                        subTesttestResult_Offset.UpdateTestResult(TestResult.INCONCLUSIVE);
                        subTesttestResult_Offset.UpdateTestDesc($"Offset was not applied, verify setup and rerun");
                    }

                    testobj.AddTest(subTesttestResult_Offset, true);
                }

                double maxTemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                // Inclusive limit: 70.0 passes, and 70.1 fails.
                subTesttestResult_MaxTemp.UpdateTestResult(maxTemp <= thresholdTemp ? TestResult.PASS : TestResult.FAIL);
                double maxTempTimeStamp = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(FWAppObj.FWHost.RTDataManager.MaxTemperatureValueTimeStamp);
                subTesttestResult_MaxTemp.UpdateTestDesc($"Measured temperature is {maxTemp}°c at {StaticHelpers.FormatTime(maxTempTimeStamp)}, Maximum Limit of RFO_{RFO_Pos[0]} is {thresholdTemp}°c");
                Map_TestResult_Timing(subTesttestResult_MaxTemp, maxTempTimeStamp, maxTempTimeStamp);
                testobj.AddTest(subTesttestResult_MaxTemp, true);
                // Records the peak with its timestamp as a string under RFOTemperatureValue.
                testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.RFOTemperatureValue, maxTempTimeStamp.ToString(), maxTemp, Measurement_Unit.Angulardeg, Measurement_Unit_Prefix.None));
            }
            catch (Exception ex)
            {
                // Any exception is only logged. Subtests added before the exception stay in
                // testobj, and the method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " --> ValidateSubtest()" + ex?.ToString());
            }
            return m_b_test;

        }
    }
}
