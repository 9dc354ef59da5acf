/*
 * Runs a pre-power-transfer foreign object test with a foreign object present, then grades it.
 * ExecuteTestcase takes the operator through setup prompts and starts the tester service with four
 * temperature channels. It waits until the ambient and FO readings are in range, has the operator
 * place the RFO, and runs the MPP routine. The captured messages are stored in
 * qIvalidationhelpers, and Is_testInconclusive_exec records an inconclusive run. ValidateTest
 * reads both afterwards, so it must run after ExecuteTestcase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;

namespace QiDataModelTPR.MPPTestCases.FOD_Requirements.Pre_Power_transfer_test
{
    /// <summary>
    /// Results are reported through testCase.TestResultObject; ExecuteTestcase returns false on
    /// every path.
    /// </summary>
    public class TD_1_12_1_1_MPP_PTX_FOD_BEFOREPOWER_FO_PRESENT_TC1 : iTestCase
    {
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Maximum allowed temperature in °C. It is passed to the MPP routine and compared
        /// inclusively in ValidateSubtest: 70.0 passes, 70.1 fails.
        /// </summary>
        private double thresholdTemp = 70;
        /// <summary>
        /// Set whenever execution ends inconclusive; ValidateTest then skips ValidateSubtest so an
        /// incomplete capture is not graded.
        /// </summary>
        private bool Is_testInconclusive_exec = false;
        public TD_1_12_1_1_MPP_PTX_FOD_BEFOREPOWER_FO_PRESENT_TC1()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool returnValue = false;

            //Step 1 & 2
            FWAppObj.FWHost.ShowMessage("Before-Start Preparation Steps: \n\r1. Power off PTx \r\n2. Power on PTx with its surface " +
                "clear from TPR or RFO#MPP ", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);

            // Only an OK reply continues; any other reply skips the whole run, including
            // Start_Service and Stop_Service.
            DialogResult result = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FO to Channel-2 of Thermomux.", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);

            if (result == DialogResult.OK)
            {
                // All four channels are requested before Start_Service so the temperature values
                // read in the loop below are available.
                List<MeasurementChannels> ChannelConfig = new List<MeasurementChannels>();
                ChannelConfig.Add(MeasurementChannels.TX_COIL_TEMP);
                ChannelConfig.Add(MeasurementChannels.RX_COIL_TEMP);
                ChannelConfig.Add(MeasurementChannels.AmbientTemp);
                ChannelConfig.Add(MeasurementChannels.FoTemp);
                ObjComm.Start_Service(testCase.TestId, ChannelConfig,true);
                // An unselected test still starts and then stops the service at the end of this
                // block without recording anything.
                if (testCase.TestResultObject.m_IsSelected)
                {

                    //Step 3
                    FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
                    CoilType rfoname = CoilType.RFO_A1;
                    // ThermoMux is configured only when temperature data is not already enabled,
                    // so an active stream is not reconfigured.
                    if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled) ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
                    // The stream flag was just set true, so this passes only when temperature data
                    // is enabled; otherwise the run is marked inconclusive.
                    if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable == FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                    {
                        // Turns on tracking of the maximum temperature. ValidateSubtest reads
                        // MaxTemperatureValue, and tracking is switched off again once the MPP
                        // routine returns.
                        FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                        float currentTemp = -1, rfoCurrentTemp=-1;
                        bool istempselected = false, istestabortedorcompleted = false;

                        // Polls once a second for at most five seconds and stops early at the
                        // first temperature sample. If none arrives, execution still continues.
                        for (int i = 0; i < 5; i++)
                        {
                            ObjComm.WaitFor(1000);
                            if (FWAppObj.FWHost.RTDataManager.RTDataStore_Temp.Count > 0)
                            {
                                break;
                            }
                        }
                        // Loops until the operator confirms in-range temperatures, cancels or
                        // stops the test. The temperatures are re-read each pass; a non-positive
                        // reading waits one second and polls again without prompting.
                        while (!istempselected && !istestabortedorcompleted && !CommonHelper.ForceStoptestCase)
                        {
                            currentTemp = FWAppObj.FWHost.PacketDataManager._AMbTemp;
                            rfoCurrentTemp = FWAppObj.FWHost.PacketDataManager._Coiltemp;
                            // Both readings must lie in 20–25 °C inclusive, or the ambient check
                            // must be disabled. With the single | both sides are always evaluated.
                            // Example: ambient 19.5 and FO 22 fail the range test and go to the
                            // else branch.
                            if ((currentTemp >= 20 && currentTemp <= 25 && rfoCurrentTemp >=20 && rfoCurrentTemp <= 25) |!QIHelper.qIConfiguration.ambientTempCheck)
                            {
                                WebUIMessageReply tempsetVerificationresult = FWAppObj.FWHost.ShowMessage("Recorded Ambient temperature is " + currentTemp + "°C" + " & FO " +
                                                        "temperature is " + rfoCurrentTemp+"°C Limit :(20-25°C), Click OK to proceed for execution", "", "", System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                                // Any reply other than OK leaves both flags false, so the loop
                                // re-reads the temperatures and prompts again.
                                if (tempsetVerificationresult.ResponseButton == ResponseButton.OK)
                                {
                                    // Both flags are set before the later popups, so the loop ends
                                    // after this pass even if a later prompt is not confirmed.
                                    istempselected = true;
                                    istestabortedorcompleted = true;

                                    //Step 5
                                    TestExecutionStatus execStatus = m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.GetTestStatus();

                                    // A null result skips the run entirely; qIvalidationhelpers
                                    // stays empty and ValidateTest grades nothing.
                                    string[] rfoPosition = EnumHelper.GetRFOPositionsFromENUM(testCase.TestCaseEnum);

                                    if (rfoPosition != null)
                                    {
                                        //showing popup open RFO-D
                                        string[] strmMsg = ObjComm.obj_MPPhelper.positionPOPUPForPrePower(rfoPosition);


                                        if (strmMsg != null)
                                        {
                                            // The first three entries form one message and the
                                            // fourth is shown separately, with null replaced by an
                                            // empty string.
                                            result = FWAppObj.FWHost.ShowMessage(strmMsg[0] + strmMsg[1] + strmMsg[2],
                                            FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                                            if (result == DialogResult.OK)
                                            {
                                                result = FWAppObj.FWHost.ShowMessage(strmMsg[3] ?? "",
                                                FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);


                                                if (result == DialogResult.OK)
                                                {
                                                    // Starts the MPP test at the RFO_A1 position, then
                                                    // asks the operator to place the dongle there and
                                                    // remove it from TX, in that order.
                                                    ObjComm.startTestCase_MPP(1, rfoname, MPP_TestCase_Phase.PreStart, true,true);
                                                    ObjComm.Pol_UserInteractions(TestAction.Place_Dongle, rfoname, true, true);
                                                    ObjComm.Pol_UserInteractions(TestAction.Remove_Dongle, CoilType.TX, false, true);
                                                    // The capture start index is the packet index of the
                                                    // Remove_Dongle message, but only when a
                                                    // StartCapture message and a Remove_Dongle message
                                                    // exist; otherwise it is 0.
                                                    ObjComm.iFWmsupdateCount = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.StartCapture) != null
                                                                                ? (ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testAction == TestAction.Remove_Dongle)?.GlobalPktIndex ?? 0) : 0;

                                                    // Passes the 70 °C limit, the last ambient reading,
                                                    // 10, a duration of 30 minutes plus 30 seconds, and
                                                    // the capture start index computed above.
                                                    ObjComm.MPP_PTX_FOD_BEFOREPOWER_FO_PRESENT(testCase.TestResultObject, thresholdTemp, currentTemp,10, ObjComm.QITimingParameters._30_MinutesDelay+ObjComm.QITimingParameters._30SecondsDelay,
                                                                                ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                                                    // Sets the shared flag so ValidateTest does not
                                                    // grade the subtests of an inconclusive run.
                                                    if (testCase.TestResultObject.TestResult == TestResult.INCONCLUSIVE) Is_testInconclusive_exec = true;
                                                    FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                                                    // ValidateTest reads only the first entry of this
                                                    // list.
                                                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, rfoname));
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                //Step 4
                                if (currentTemp > 0 && rfoCurrentTemp > 0 && QIHelper.qIConfiguration.ambientTempCheck)
                                {
                                    WebUIMessageReply TempVerification = FWAppObj.FWHost.ShowMessage("Recorded Ambient temperature is " + currentTemp + "°C" + " & FO " +
                                        "temperature is " + rfoCurrentTemp + "°C Limit :(20-25°C)\n" +
                                        "Please bring the Ambient/FO temperatures should fall within 20~25 deg and Click OK\n" +
                                        "Click cancel to abort execution", "", "", System.Windows.Forms.MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                                    // Cancel marks the test inconclusive and leaves the loop. OK
                                    // lets the loop re-read the temperatures.
                                    if (TempVerification.ResponseButton == ResponseButton.Cancel)
                                    {
                                        testCase.TestResultObject.TestResult = TestResult.INCONCLUSIVE;
                                        testCase.TestResultObject.UpdateTestDesc("User stopped the testcase,Since Ambient/RFO temperatures are not in the limits (20-25°C).", -1);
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
                        // Reached when temperature data could not be enabled, so no temperature
                        // was ever read.
                        testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                        testCase.TestResultObject.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                        Is_testInconclusive_exec = true;
                    }
                }
                ObjComm.Stop_Service(testCase.TestId);
            }
            return (returnValue);
        }

        public bool ValidateTest()
        {
            bool returnValue = false;

            // The flag is cleared as it is read, so it affects only one validation. The result
            // then depends only on whether a StartCapture message was captured, not on the
            // subtests.
            if (CommonHelper.DigitalPingMaxRetry)
            {
                CommonHelper.DigitalPingMaxRetry = false;
                // With no captured messages, the flag is still cleared and true is returned
                // without recording a result.
                if (qIvalidationhelpers.Count > 0)
                {
                    if (qIvalidationhelpers[0].FWassersionMsgs.Find(x => x.testStatus == TestStatus.StartCapture) == null)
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
                // This branch returns true; the normal branch returns false.
                return true;
            }
            else
            {
                // Subtests are graded only when messages were captured and execution did not end
                // inconclusive.
                if (qIvalidationhelpers.Count > 0) if (!Is_testInconclusive_exec) ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0],
                        EnumHelper.GetRFOPositionsFromENUM(testCase.TestCaseEnum));

                return returnValue;
            }
        
        }

        /// <summary>
        /// Power transfer and offset results are added only when a power transfer phase is found.
        /// The temperature result is always added unless an exception occurs first. The method
        /// returns false on every path.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData, string[] rfo)
        {
            bool result = false;

            try
            {
                // The second constructor argument numbers each result, 1 to 4.
                QITestResult testSubTest_PT = new QITestResult("TD_1_12_1_1 : Verify Power Transfer Phase", 1);
                QITestResult testSubTest_Power = new QITestResult("TD_1_12_1_1 : Verify Load power", 2);
                QITestResult testSubTest_temp = new QITestResult("TD_1_12_1_1 : Verify maximum temperature", 3);
                QITestResult testSubTest_Offset = new QITestResult("TD_1_12_2_1 : Verify Offset ", 4);

                // validation for subcat_1 - Power Transfer 
                QIPhaseControl qIPhase_PT_360 = ObjComm.obj_MPPhelper.GetMaxPhaseMsgs(QIPktData, Phase_Type.Power_transfer_Phase, MsgType.Signal_Strength);
                if (qIPhase_PT_360 != null)
                {
                    // If the phase holds no messages, First throws. The catch below logs the
                    // exception, and no later subtest is added.
                    QIMsg qIMsg = qIPhase_PT_360.qIMsgs.First();
                    ModuleHelperTPR.Map_TestResult_Index_Timing(testSubTest_PT, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStartTime);
                    testSubTest_PT.UpdateTestResult(TestResult.PASS);
                    testSubTest_PT.UpdateTestDesc("BSUT entered Power Transfer phase");
                    testobj.AddTest(testSubTest_PT);

                    //validating offset
                    double expectedOffset = 72;
                    // Only Power_Loss_Accounting messages strictly after the first power transfer
                    // message count.
                    var msgs = QIPktData.FWassersionMsgs.FindAll(x => x.iMsgInd > qIPhase_PT_360.qIMsgs.First().iMsgInd && x.msgType == MsgType.Power_Loss_Accounting);
                    if (msgs.Count > 0)
                    {
                        // Compares with exact equality: an applied offset of 72 passes and 71
                        // fails. Only the first matching message is checked.
                        testSubTest_Offset.UpdateTestResult(msgs.First().offsetApplied == expectedOffset ? TestResult.PASS : TestResult.FAIL);
                        testSubTest_Offset.UpdateTestDesc($"TPR sent PLA Received power {msgs[0].offsetApplied}mw offset, Expected offset {expectedOffset}mw");
                        // The result is mapped to the first packet after the checked PLA message,
                        // if one exists.
                        QIMsg tprppowerMsg = QIPktData.qIMsgs.Find(x => x.iMsgInd > msgs.First().iMsgInd);
                        if (tprppowerMsg != null)
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testSubTest_Offset, tprppowerMsg);
                    }
                    else
                    {
                        // Inconclusive rather than failed, because no PLA message followed the
                        // power transfer phase.
                        testSubTest_Offset.UpdateTestResult(TestResult.INCONCLUSIVE);
                        testSubTest_Offset.UpdateTestDesc("Offset was not applied, verify setup and rerun");
                    }
                    testobj.AddTest(testSubTest_Offset);
                }
                //validation for subcat_2 - Maximum Temperature
                double temp_test2 = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                testSubTest_temp.UpdateTestResult(temp_test2 <= thresholdTemp ? TestResult.PASS : TestResult.FAIL);

                // The tick timestamp of the peak is converted to a time value, used both in the
                // description and as the start and end time of the mapping.
                double timestatmp = (double)FWAppObj.FWHost.RTDataManager.GetTimeForTicks(FWAppObj.FWHost.RTDataManager.MaxTemperatureValueTimeStamp);
                // Only the first RFO position is named in the description.
                testSubTest_temp.UpdateTestDesc($"Measured temperature is {temp_test2}°c at {StaticHelpers.FormatTime(timestatmp, (Units)UnitMultipliers.Base)}, Maximum Limit of RFO_{rfo[0]} is {thresholdTemp}°c");
                ModuleHelperTPR.Map_TestResult_Timing(testSubTest_temp, timestatmp, timestatmp);
                testobj.AddTest(testSubTest_temp);


            }
            catch (Exception ex)
            {
                // Exceptions are only logged. Subtests added before the failure stay in testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Devpt, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return result;
        }
    }
}
