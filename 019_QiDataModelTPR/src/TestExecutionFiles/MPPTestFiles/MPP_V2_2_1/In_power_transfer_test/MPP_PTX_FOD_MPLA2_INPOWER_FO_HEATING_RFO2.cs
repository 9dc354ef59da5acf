/*
 * Runs an in-power FO heating check for an RFO and grades the temperatures recorded during power
 * transfer. PreExecutionCheck derives thresholdTemp, MaxRFOMovement and CoilPostion from the test
 * case enum. ExecuteTestcase streams the rectified and temperature channels, prompts the operator
 * through probe wiring, a power cycle and placement, powers Tx and then Rx with a fixed
 * CoilType.Zero, and stores the captured messages in qIvalidationhelpers. ValidateTest hands the
 * first capture to ValidateSubTest, which checks the T_FO readings against thresholdTemp. State
 * passes between these steps only through the fields and that list, so they depend on running in
 * that order.
 */
using AppFrameWork;
using TelroTraTPR;
using QiDataModelTPR.TestExecutionFiles;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.CommonTCHelper.InPowerHelper;
using QiDataResultsModel;
using System;
using System.CodeDom;
using System.Reflection;
using System.Windows.Forms;
using AppFrameWork.DataBaseInfo;
using TestResult = AppFrameWork.TestResult;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.In_power_transfer_test
{
    public class MPP_PTX_FOD_MPLA2_INPOWER_FO_HEATING_RFO2 : TCExecutionAbstract
    {
        /// <summary>
        /// Temperature limit looked up from the first database entry; it stays 0 when that lookup
        /// yields null or an empty array, and that value still goes to the tester and the helper.
        /// </summary>
        private double thresholdTemp = 0;
        private int positionMaxFO = -1;
        /// <summary>
        /// Movement text from GetRFOMovement, given to the message wait.
        /// </summary>
        private string MaxRFOMovement = "";
        /// <summary>
        /// Position name inserted into the placement prompt.
        /// </summary>
        private string CoilPostion = "";

        public override void PreExecutionCheck()
        {
            // Only element 0 of the TestCaseNumber lookup is used, both here and for the probe
            // prompt in ExecuteTestcase.
            string[] maxRFOValue = AppFrameWork.DataBaseInfo.DBHelper.GetDBInfoFromEnum(this.testCase.TestCaseEnum, AppFrameWork.TestCaseAttributes.TestCaseNumber);
            if (maxRFOValue != null && maxRFOValue.Length != 0)
                this.thresholdTemp = ObjComm.obj_MPPhelper.GetMaxTemperatureLimitBasedOnRFO(maxRFOValue[0]);
            MaxRFOMovement = GetRFOMovement(this.testCase.TestCaseEnum);
            CoilPostion = CommonHelper.GetPositionInfo_MPP(testCase.TestCaseEnum);
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Starts false and is set to true only when the temperature stream check fails in
        /// ExecuteTestcase.
        /// </summary>
        private bool Is_testInconclusive_exec = false;
        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            try
            {
                // A null or empty lookup skips every prompt and the stream, leaving
                // qIvalidationhelpers empty for ValidateTest.
                string[] availableRTX = AppFrameWork.DataBaseInfo.DBHelper.GetDBInfoFromEnum(this.testCase.TestCaseEnum, AppFrameWork.TestCaseAttributes.TestCaseNumber);
                if (availableRTX != null && availableRTX.Length != 0)
                {
                    DialogResult dialog = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and [RFO#MPP" + availableRTX[0] + "] to Channel-2 of Thermomux.", FWAppObj.FWHost.AppDisplayName);

                    // Only OK continues; any other answer starts no stream.
                    if (dialog == DialogResult.OK)
                    {
                        var channelList = ObjComm.obj_MPPhelper.AddRectifiedAndTempChannelList();

                        // Set before the stream starts and cleared in the finally block on every
                        // exit path, including after an exception.
                        ObjComm.m_StrmSrv.IsConfigTemperatureDatatoFW = true;
                        ObjComm.Start_Service(testCase.TestId, channelList, true, 1000);

                        // An unselected test starts and stops the stream without capturing
                        // anything.
                        if (testCase.TestResultObject.m_IsSelected)
                        {
                            ObjComm.ConfigureTemperatureFlag();
                            // The coil type is fixed at CoilType.Zero, and that value goes to test
                            // start, both power interactions, the wait and the stored capture.
                            CoilType coiltype = CoilType.Zero;

                            // Without an enabled temperature stream the run ends here as
                            // INCONCLUSIVE and no power is applied.
                            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable == FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                            {
                                ObjComm.WaitForRTDTempCount();

                                // Get back status
                                TestExecutionStatus statusSection = ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.GetTestStatus();

                                // The operator prompts run in sequence: the movement note, a PTx
                                // DUT power cycle with a clear surface, then placement at
                                // CoilPostion.
                                FWAppObj.FWHost.ShowMessage("This test case requires 1mm RFO movement for each PLA_2 packet, Click Ok to continue execution");
                                FWAppObj.FWHost.ShowMessage("Power off the PTxDUT");
                                FWAppObj.FWHost.ShowMessage("Power on the PTxDUT with its surface clear");
                                FWAppObj.FWHost.ShowMessage("Make sure PTx DUT and TPR are placed in " + CoilPostion + " position");

                                // The following message joins elements 0, 1 and 2, so a non-empty
                                // result needs at least three entries.
                                string[] rFOValues = ObjComm.obj_MPPhelper.RFOPositionPopupFor2_2InPower(availableRTX);

                                if (rFOValues != null && rFOValues.Length != 0)
                                {
                                    string img = EnumHelper.GetEnumDescription(PositionToolSetUpImage.MppExtPermne, true);
                                    WebUIMessageReply response = FWAppObj.FWHost.ShowMessage(rFOValues[0] + rFOValues[1] + rFOValues[2], img, FWAppObj.FWHost.AppDisplayName);
                                    // Any reply but Yes leaves qIvalidationhelpers empty.
                                    if (response.ResponseButton == ResponseButton.Yes)
                                    {
                                        // The FO safe limit is configured right after the test
                                        // start and before either side is powered, so it is in
                                        // place when Tx and then Rx come up.
                                        ObjComm.startTestCase_MPP_25W(0xD, coiltype, MPP_TestCase_Phase_25W.Powering_Phase_One, true, true);
                                        ObjComm.objTester.ObjTesterAPI.ConfigureFOSafeTemperatureLimit(thresholdTemp);

                                        ObjComm.Pol_UserInteractions(TestAction.PowerTx, coiltype, true, true, true);

                                        ObjComm.Pol_UserInteractions(TestAction.PowerRx, coiltype, false, true, true);
                                        // Waits for messages against MaxRFOMovement and the RFO
                                        // identifier, starting from the current iFWmsupdateCount
                                        // with an empty StatusMessage.
                                        ObjComm.waitforvalidMsgs_INPOWER_FO_HEATING(10, 2400, MaxRFOMovement, availableRTX[0], coiltype, ObjComm.iFWmsupdateCount, new StatusMessage(new System.Collections.Generic.List<StatusMessageElement>(), 0));
                                        // ValidateTest uses only the first entry of this list.
                                        this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coiltype));
                                    }
                                }
                            }
                            else
                            {
                                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                                testCase.TestResultObject.UpdateTestDesc("Unable to get temperature data, verify setup and re-run again.", -1);
                                Is_testInconclusive_exec = true;
                            }
                        }
                        // Reached after either branch of the selected-test block, so the stream is
                        // stopped whether or not power transfer ran.
                        ObjComm.Stop_Service(testCase.TestId);
                    }

                }
            }
            catch (Exception e)
            {
                // Errors are only logged with the method name; retVal stays false and any capture
                // already added is kept.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, MethodBase.GetCurrentMethod().Name + " : " + e.Message);
            }
            finally
            {
                ObjComm.m_StrmSrv.IsConfigTemperatureDatatoFW = false;
            }
            return retVal;
        }

        /// <summary>
        /// Validates only qIvalidationhelpers[0]; after ValidateSubTest adds its sub-result, the
        /// test result object's own TestResult is reapplied.
        /// </summary>
        public override bool ValidateTest()
        {
            bool retVal = false;

            if (this.qIvalidationhelpers.Count > 0)
            {

                this.ValidateSubTest(testCase.TestResultObject, this.qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An empty list, from a missing lookup, a declined prompt, missing temperature
                // data or an exception before capture, yields INCONCLUSIVE.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.", -1);
            }
            return retVal;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retVal = false;
            // A single T_FO sub-result is created and checked by a helper given ObjComm, the
            // packet data and thresholdTemp.
            QITestResult qITestResultTR1 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify T_FO measurement throughout the test case", 0x2);
            FOD_MPLA2_INPOWER_FO_HEATING_Helper fOD_MPLA2_INPOWER_FO_HEATING_Helper = new FOD_MPLA2_INPOWER_FO_HEATING_Helper()
            {
                ObjComm = this.ObjComm,
                QiPktData = QiPktData,
                thresholdTemp = thresholdTemp,
            };
            try
            {
                fOD_MPLA2_INPOWER_FO_HEATING_Helper.TR1ValidateTemperatureLimit(QiPktData, qITestResultTR1, testCase.m_MeasurementObj);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
            finally
            {
                // Added in finally so the sub-result is kept even when the limit check throws.
                testobj.AddTest(qITestResultTR1, true);
            }
            return retVal;
        }

        /// <summary>
        /// Maps the test enum to movement text. For example, T2_12mm gives "12.0", and
        /// EXT_RETEST_T2_5mm gives "5.0". The listed 0mm cases fall through to default, so they and
        /// any enum not listed give "0.0".
        /// </summary>
        private string GetRFOMovement(ComplianceTestEnum testcaseenum)
        {
            switch (testcaseenum)
            {
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_INPOWER_FO_HEATING_5mm:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_INPOWER_FO_HEATING_EXT_5mm:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_INPOWER_FO_HEATING_EXT_RETEST_5mm:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_INPOWER_FO_HEATING_T2_5mm:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_INPOWER_FO_HEATING_EXT_T2_5mm:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_INPOWER_FO_HEATING_EXT_RETEST_T2_5mm:
                    return "5.0";
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_INPOWER_FO_HEATING_12mm:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_INPOWER_FO_HEATING_EXT_12mm:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_INPOWER_FO_HEATING_T2_12mm:
                    return "12.0";
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_INPOWER_FO_HEATING_0mm:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_INPOWER_FO_HEATING_EXT_0mm:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_INPOWER_FO_HEATING_EXT_RETEST_0mm:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_INPOWER_FO_HEATING_T2_0mm:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_INPOWER_FO_HEATING_EXT_T2_0mm:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_INPOWER_FO_HEATING_EXT_RETEST_T2_0mm:
                default:return "0.0";
            }
        }
    }
}
