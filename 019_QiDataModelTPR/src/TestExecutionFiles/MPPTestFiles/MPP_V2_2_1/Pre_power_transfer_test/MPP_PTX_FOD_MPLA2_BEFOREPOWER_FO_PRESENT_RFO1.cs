/*
 * Runs a pre-power session with RFO positions read from the test case, then grades the captured
 * temperature assertions. PreExecutionCheck turns the first configured RFO position into a
 * temperature limit in thresholdTemp, which ExecuteTestcase sends to the tester and validation
 * passes to the shared temperature check. ExecuteTestcase asks the operator to confirm the setup
 * through several dialogs and starts the service with rectified and temperature channels. It then
 * checks that temperature streaming is enabled, runs the pre-cooling phase and stores the captured
 * messages as one validation helper. ValidateTest validates only that first helper and produces a
 * single temperature sub-result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork.DataBaseInfo;
using System.Reflection;
using AppFrameWork;
using QiDataResultsModel;
using System.Windows.Forms;


namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Pre_power_transfer_test
{
    public class MPP_PTX_FOD_MPLA2_BEFOREPOWER_FO_PRESENT_RFO1 : TCExecutionAbstract
    {
        /// <summary>
        /// Temperature limit for the configured RFO position; stays 0 when the test case has no RFO
        /// position.
        /// </summary>
        double thresholdTemp = 0;
        /// <summary>
        /// Set when execution ends INCONCLUSIVE because temperature data is missing or the operator
        /// cancels on temperature.
        /// </summary>
        bool Is_testInconclusive_exec = false;

        public override void PreExecutionCheck()
        {
            string[] strArray = testCase.TestCaseEnum.GetDBInfoFromEnum(TestCaseAttributes.RFO_POSITION);

            // Only the first configured position sets the limit.
            if (strArray != null && strArray.Length != 0)
                thresholdTemp = ObjComm.obj_MPPhelper.GetMaxTemperatureLimitBasedOnRFO(strArray[0]);
        }

        public override Boolean PreValidationCheck() { return true; }
        public override Boolean ExecuteTestcase()
        {
            Boolean retVal = false;

            try
            {

                string[] RFOposition = EnumHelper.GetRFOPositionsFromENUM(testCase.TestCaseEnum);

                // With no RFO positions, or when the operator declines the initial popup, nothing
                // runs, including the service, so no helper is stored and ValidateTest reports
                // INCONCLUSIVE.
                if (RFOposition != null && RFOposition.Length != 0)
                {
                    Boolean UserConfirm = ObjComm.obj_MPPhelper.Show25FOD_RFOIntitialPopUp(RFOposition);

                    if (UserConfirm)
                    {
                        List<MeasurementChannels> measurementChannels = ObjComm.obj_MPPhelper.AddRectifiedAndTempChannelList();
                        // Turned on before the service starts so temperature data is configured to
                        // the firmware; the finally block turns it off on every exit path,
                        // including exceptions.
                        ObjComm.m_StrmSrv.IsConfigTemperatureDatatoFW = true;
                        ObjComm.Start_Service((UInt16)testCase.TestId, measurementChannels, build_Cooling_Message: true, 1000);


                        if (testCase.TestResultObject.m_IsSelected)
                        {
                            ObjComm.ConfigureTemperatureFlag();
                            CoilType coilType = CoilType.WPC_Coil;

                            // Temperature streaming must be enabled; otherwise the run is marked
                            // INCONCLUSIVE here and no session is started.
                            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable == FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                            {

                                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                                float ambTemp = -1;
                                float coilTemp = -1;
                                bool isAmbTempReceived = false;
                                bool isRetryPopUpCalcled = false;
                                // Waits for temperature readings before the ambient and coil
                                // values are sampled and the ambient value is logged.
                                ObjComm.WaitForRTDTempCount();


                                while (!isAmbTempReceived && !isRetryPopUpCalcled)
                                {
                                    ambTemp = FWAppObj.FWHost.PacketDataManager._AMbTemp;
                                    coilTemp = FWAppObj.FWHost.PacketDataManager._Coiltemp;
                                    ObjComm.obj_MPPhelper.updateAmbdientTempToLog(ambTemp);
                                    isAmbTempReceived = true;
                                    isRetryPopUpCalcled = true;
                                    // The returned array supplies the setup text: its first three
                                    // entries form the image dialog and the fourth the follow-up
                                    // dialog, and both dialogs must be confirmed with OK before
                                    // the phase starts.
                                    string[] msg = ObjComm.obj_MPPhelper.RFOPositionPopupFor2_2PrePower(RFOposition);
                                    if (msg != null && msg.Length != 0)
                                    {
                                        string imageName = EnumHelper.GetEnumDescription((PositionToolSetUpImage)PositionToolSetUpImage.FULLRFO, true);

                                        WebUIMessageReply powcharmesgresult = FWAppObj.FWHost.ShowMessage(msg[0] + msg[1] + msg[2], imageName, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                                        if (powcharmesgresult.ResponseButton == ResponseButton.OK)
                                        {
                                            DialogResult diaLogreply = FWAppObj.FWHost.ShowMessage(msg[3] ?? string.Empty, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null);

                                            if (diaLogreply == DialogResult.OK)
                                            {
                                                var statusList = ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.GetTestStatus();
                                                ObjComm.startTestCase_MPP_25W(10, coilType, MPP_TestCase_Phase_25W.Pre_Cooling_5_FO_and_RFO_present_within_0_to_15mm, true, true, null, 0, 0, false, false, 30 * 1000);
                                                // Configured right after the phase is started and
                                                // before pre-power, so the tester uses the
                                                // position-specific limit from PreExecutionCheck.
                                                ObjComm.objTester.ObjTesterAPI.ConfigureFOSafeTemperatureLimit(thresholdTemp);
                                                ObjComm.Pol_UserInteractions(TestAction.PrePower, coilType, true, true, true);
                                                ObjComm.Pol_UserInteractions(TestAction.PowerHandover, coilType, true, true, true);
                                                int actStartingPwrPhase;
                                                // The starting power phase reported by the wait is
                                                // not used further; only the collected messages are
                                                // kept.
                                                ObjComm.waitforvalidMsgs_MatedQ_Test_1(10, 40 * 60, out actStartingPwrPhase, coilType, ObjComm.iFWmsupdateCount, new QiDataModelTPR.StatusMessage(new List<QiDataModelTPR.StatusMessageElement>(), 0));

                                                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NotApplicable, coilType));
                                            }
                                        }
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
                        // Closes the service opened above, whether or not the test case was
                        // selected.
                        ObjComm.Stop_Service((UInt16)testCase.TestId);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, not the stack trace.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.UserDebug, MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
            finally { ObjComm.m_StrmSrv.IsConfigTemperatureDatatoFW = false;  }

            return retVal;
        }
        private Boolean RetryTemperatueNotINRangePopupIsAbort(float ambTemp, float coilTemp)
        {
            Boolean isCancle = false;

            // Prompts only when both readings are positive; Cancel marks the test INCONCLUSIVE and
            // returns true, while OK or non-positive readings return false.
            if (ambTemp > 0 && coilTemp > 0)
            {
                WebUIMessageReply powcharmesgresult = FWAppObj.FWHost.ShowMessage(string.Format("Recorded ambient temperature is {0}°C & FO temperature is {1}°C Limit :(20-25°C)\n", ambTemp, coilTemp) +
                "Please bring the Ambient/FO temperatures should fall within 20~25 deg and Click OK\n" +
                "Click cancel to abort execution", "", "", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);

                if (powcharmesgresult.ResponseButton == ResponseButton.Cancel)
                {
                    testCase.TestResultObject.TestResult = TestResult.INCONCLUSIVE;
                    testCase.TestResultObject.UpdateTestDesc("User stopped the testcase,Since Ambient/RFO temperatures are not in the limits (20-25°C).", -1);
                    Is_testInconclusive_exec = true; isCancle = true;
                }
            }
            return isCancle;
        }


        #region Validate Test Case
        public override bool ValidateTest()
        {
            Boolean retVal = false;

            // An empty list means execution stopped before a session or captured nothing, which is
            // reported as INCONCLUSIVE.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.", -1);
            }

            return retVal;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            Boolean retVal = false;

            // test#1 = Verify T_FO measurement throughout the test case 
            QITestResult tr1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T_FO measurement throughout the test case" + "", 2);


            string[] RFOposition = testCase.TestCaseEnum.GetDBInfoFromEnum(TestCaseAttributes.RFO_POSITION);

            // The latest Temperature_Info assertion is taken, and the shared helper picks the
            // assertion marking the start of execution.
            AssersionMsg tempInfo = QiPktData.FWassersionMsgs.FindLast(x => x.msgType == MsgType.Temperature_Info);
            AssersionMsg ExecutionStart = ObjComm.obj_MPPhelper.GetTempinfoassertion(QiPktData);

            try
            {
                ValidateTR2(tr1, ExecutionStart, tempInfo);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.UserDebug, MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
            finally
            {
                // Added in finally, so the sub-result is reported even when the temperature check
                // throws.
                testobj.AddTest(tr1, true);
            }

            return retVal;
        }

        private bool verifyOffsetApplied(QIvalidationhelper QiPktData, QITestResult itest)
        {
            bool retVal = false;
            // Looks for an Execution_start assertion after the first message of the MARG_PT phase;
            // if there is none, the result is INCONCLUSIVE without being mapped to a packet.
            QIPhaseControl MaregPt = QiPktData.QIPhaseControl.Find(x => x.PhaseType == Phase_Type.MARG_PT);

            if (MaregPt != null)
            {
                AssersionMsg mppexendsel = QiPktData.FWassersionMsgs.Find(x => x.dStartTime > MaregPt?.qIMsgs.FirstOrDefault().dStartTime && x.msgType == MsgType.Execution_start);
                retVal = mppexendsel != null;
            }

            if (!retVal) ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest, TestResult.INCONCLUSIVE, "Offset not applied in PLA_2 packets");
            return retVal;
        }

        private void ValidateTR2(QITestResult itest1, AssersionMsg tempInfo, AssersionMsg ExecutionStart)
        {
            // Grades the temperature sub-test against the position limit from PreExecutionCheck
            // and appends any measurements to the test case's list.
            ObjComm.obj_MPPhelper.CheckTempInfoAssertion(tempInfo, itest1, ExecutionStart, thresholdTemp, testCase.m_MeasurementObj);
        }
        #endregion
    }
}
