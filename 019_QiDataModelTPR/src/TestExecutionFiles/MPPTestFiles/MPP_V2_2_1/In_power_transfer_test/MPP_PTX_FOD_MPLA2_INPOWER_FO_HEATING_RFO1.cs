/*
 * Runs an in-power FO heating check for one RFO and grades the temperatures recorded while power
 * flows. PreExecutionCheck fills thresholdTemp, MaxRFOMovement and CoilPostion from the test case
 * enum. ExecuteTestcase streams the rectified and temperature channels, leads the operator through
 * probe, power and placement prompts, starts power transfer and stores the captured messages in
 * qIvalidationhelpers. ValidateTest then passes the first stored capture to ValidateSubTest, which
 * checks it against thresholdTemp. The methods share state only through these fields and that
 * list, so they rely on being called in that order.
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
    public class MPP_PTX_FOD_MPLA2_INPOWER_FO_HEATING_RFO1 : TCExecutionAbstract
    {
        /// <summary>
        /// Maximum allowed FO temperature, set in PreExecutionCheck from the first database entry
        /// and handed to both the tester and the validation helper; it stays 0 when the lookup
        /// returns null or an empty array.
        /// </summary>
        private double thresholdTemp = 0;
        private int positionMaxFO = -1;
        private double expectedOffsetValue = 101;
        /// <summary>
        /// Expected RFO movement as text, chosen by GetRFOMovement and passed to the message wait
        /// in ExecuteTestcase.
        /// </summary>
        private string MaxRFOMovement = "";
        /// <summary>
        /// Position name shown in the placement prompt before power is applied.
        /// </summary>
        private string CoilPostion = "";

        public override void PreExecutionCheck()
        {
            // The first element of the TestCaseNumber lookup identifies the RFO; ExecuteTestcase
            // repeats the same lookup for its probe prompt.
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

        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            try
            {
                // Without a TestCaseNumber entry nothing runs and qIvalidationhelpers stays empty,
                // so ValidateTest later reports INCONCLUSIVE.
                string[] availableRTX = AppFrameWork.DataBaseInfo.DBHelper.GetDBInfoFromEnum(this.testCase.TestCaseEnum, AppFrameWork.TestCaseAttributes.TestCaseNumber);
                if (availableRTX != null && availableRTX.Length != 0)
                {
                    DialogResult dialog = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and [RFO#MPP" + availableRTX[0] + "] to Channel-2 of Thermomux.", FWAppObj.FWHost.AppDisplayName);

                    // Any answer other than OK skips the stream service entirely.
                    if (dialog == DialogResult.OK)
                    {
                        var channelList = ObjComm.obj_MPPhelper.AddRectifiedAndTempChannelList();

                        // The flag is set before Start_Service starts the stream, and the finally
                        // block clears it on every exit path, including after an exception.
                        ObjComm.m_StrmSrv.IsConfigTemperatureDatatoFW = true;
                        // The stream started here for this test id is stopped by Stop_Service
                        // after the selected-test block, whichever branch ran inside it.
                        ObjComm.Start_Service(testCase.TestId, channelList, true, 1000);

                        // An unselected test only starts and stops the stream, leaving no capture
                        // for validation.
                        if (testCase.TestResultObject.m_IsSelected)
                        {
                            ObjComm.ConfigureTemperatureFlag();
                            CoilType coiltype = AppFrameWork.DataBaseInfo.DBHelper.GetDBInfoFromEnum(this.testCase.TestCaseEnum, AppFrameWork.TestCaseAttributes.COIL_TYPE);

                            // Power transfer runs only when the temperature stream reports itself
                            // enabled; otherwise the result is marked INCONCLUSIVE without
                            // powering anything.
                            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable == FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                            {
                                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                                ObjComm.WaitForRTDTempCount();

                                // Get back status
                                TestExecutionStatus statusSection = ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.GetTestStatus();

                                // The prompts run in sequence: the movement note, a power cycle of
                                // the PTx DUT with a clear surface, then placement at CoilPostion.
                                FWAppObj.FWHost.ShowMessage("This test case requires 1mm RFO movement for each PLA_2 packet, Click Ok to continue execution");
                                FWAppObj.FWHost.ShowMessage("Power off the PTxDUT");
                                FWAppObj.FWHost.ShowMessage("Power on the PTxDUT with its surface clear");
                                FWAppObj.FWHost.ShowMessage("Make sure PTx DUT and TPR are placed in " + CoilPostion + " position");
                                // The reply text is built from elements 0, 1 and 2, so a non-empty
                                // result needs at least three entries.
                                string[] rFOValues = ObjComm.obj_MPPhelper.RFOPositionPopupFor2_2InPower(availableRTX);

                                if (rFOValues != null && rFOValues.Length != 0)
                                {
                                    string img = EnumHelper.GetEnumDescription(PositionToolSetUpImage.MppExtPermne, true);
                                    WebUIMessageReply response = FWAppObj.FWHost.ShowMessage(rFOValues[0] + rFOValues[1] + rFOValues[2], img, FWAppObj.FWHost.AppDisplayName);
                                    // Only a Yes reply starts power transfer; any other reply
                                    // leaves no capture.
                                    if (response.ResponseButton == ResponseButton.Yes)
                                    {
                                        // The test is started with the coil type read from the
                                        // database, and the FO safe limit is set to thresholdTemp
                                        // before Tx and then Rx are powered.
                                        ObjComm.startTestCase_MPP_25W(0xC, coiltype, MPP_TestCase_Phase_25W.Powering_Phase_One, true, true);

                                        ObjComm.objTester.ObjTesterAPI.ConfigureFOSafeTemperatureLimit(thresholdTemp);

                                        ObjComm.Pol_UserInteractions(TestAction.PowerTx, coiltype, true, true, true);

                                        ObjComm.Pol_UserInteractions(TestAction.PowerRx, coiltype, false, true, true);


                                        // Waits for messages using MaxRFOMovement and the RFO
                                        // identifier from the lookup, starting from the current
                                        // iFWmsupdateCount with an empty StatusMessage.
                                        ObjComm.waitforvalidMsgs_INPOWER_FO_HEATING(10, 2400, MaxRFOMovement, availableRTX[0], coiltype, ObjComm.iFWmsupdateCount, new StatusMessage(new System.Collections.Generic.List<StatusMessageElement>(), 0));
                                        // ValidateTest reads only index 0 of this list.
                                        this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coiltype));
                                    }
                                }
                            }
                            else
                            {
                                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                                testCase.TestResultObject.UpdateTestDesc("Unable to get temperature data, verify setup and re-run again.", -1);
                            }
                        }
                        ObjComm.Stop_Service(testCase.TestId);
                    }

                }
            }
            catch (Exception e)
            {
                // Exceptions are only logged with the method name; any capture already stored
                // remains available to ValidateTest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, MethodBase.GetCurrentMethod().Name + " : " + e.Message);
            }
            finally
            {
                ObjComm.m_StrmSrv.IsConfigTemperatureDatatoFW = false;
            }
            return retVal;
        }



        /// <summary>
        /// Grades only the first capture; ValidateSubTest adds the T_FO sub-result to the test
        /// result object, and UpdateTestResult then reapplies its resulting TestResult.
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
                // An empty list, caused by a declined prompt, missing temperature data or an
                // exception before capture, yields INCONCLUSIVE.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.", -1);
            }
            return retVal;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retVal = false;
            // Builds the single T_FO sub-result and a helper carrying ObjComm, the packet data and
            // thresholdTemp.
            QITestResult qITestResultTR1 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify T_FO measurement throughout the test case", 0x2);
            FOD_MPLA2_INPOWER_FO_HEATING_Helper fOD_MPLA2_INPOWER_FO_HEATING_Helper = new FOD_MPLA2_INPOWER_FO_HEATING_Helper()
            {
                ObjComm = this.ObjComm,
                QiPktData = QiPktData,
                thresholdTemp = thresholdTemp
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
                // Added in finally so the sub-result is recorded even when the limit check throws.
                testobj.AddTest(qITestResultTR1, true);
            }
            return retVal;
        }

        /// <summary>
        /// Maps the test case enum to the expected movement text. For example, EXT_RETEST_22mm
        /// gives "22.0", and any enum not listed gives "0.0", the same value the 0mm cases return.
        /// </summary>
        private string GetRFOMovement(ComplianceTestEnum testcaseenum)
        {
            switch (testcaseenum)
            {
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_INPOWER_FO_HEATING_15mm:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_INPOWER_FO_HEATING_EXT_15mm:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_INPOWER_FO_HEATING_EXT_RETEST_15mm:
                    return "15.0";
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_INPOWER_FO_HEATING_22mm:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_INPOWER_FO_HEATING_EXT_22mm:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_INPOWER_FO_HEATING_EXT_RETEST_22mm:
                    return "22.0";
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_INPOWER_FO_HEATING_0mm:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_INPOWER_FO_HEATING_EXT_0mm:
                    return "0.0";
                default:
                    return "0.0";
            }
        }
    }
}
