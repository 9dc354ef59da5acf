/*
 * Runs an FO heating test for an MPP transmitter. ExecuteTestcase walks the operator through setup
 * prompts, checks the ambient and FO temperatures from the thermomux, starts the test and waits
 * for it while peak temperature is tracked. It saves a temperature limit in limit and the captured
 * messages as a QIvalidationhelper. ValidateTest must then run on the same instance. It either
 * reports the digital ping retry outcome or passes the first helper to ValidateSubtest, which
 * grades entry into 360 kHz power transfer, the applied offset and the peak temperature against
 * limit.
 */
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.FOD_Requirements.In_Power_transfer_test
{
    public class TD_1_12_2_7_MPP_PTX_FOD_INPOWER_FO_HEATING_TC2 : iTestCase
    {
        #region PROPERTIES
        /// <summary>
        /// Must be set before ExecuteTestcase, which reads TestCaseEnum, TestId and
        /// TestResultObject from it without a null check.
        /// </summary>
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// Filled by ExecuteTestcase only when the test actually ran; ValidateTest and
        /// ValidateSubtest read only element 0.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        #endregion
        #region PRIVATEVARIABLES

        private QI_TesterCommCfg m_ObjComm = null;

        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Temperature ceiling chosen in ExecuteTestcase from the first RFO position and read later
        /// by ValidateSubtest; it keeps its previous value (0 on a new instance) when the position
        /// is not "2", "3" or "4".
        /// </summary>
        private int limit = 0;
        /// <summary>
        /// Set whenever execution ends inconclusive; ValidateTest then skips ValidateSubtest so an
        /// aborted run is not graded.
        /// </summary>
        bool Is_testInconclusive_exec = false;
        #endregion
        /// <summary>
        /// Takes the comm object from the static GetTesterCommCfgObject and starts with an empty
        /// helper list, so ValidateTest sees Count 0 if execution never adds one.
        /// </summary>
        public TD_1_12_2_7_MPP_PTX_FOD_INPOWER_FO_HEATING_TC2()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Nothing runs unless the third setup prompt returns OK; the service is started there and
        /// stopped at the end of that branch.
        /// </summary>
        public bool ExecuteTestcase()
        {
            FWAppObj.FWHost.ShowMessage("Please Remove the Coil from the BSUT and Power off PTx ", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK,
            System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
            bool res = false;
            FWAppObj.FWHost.ShowMessage("Power on PTx with its surface clear from TPR or RFO#MPP", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK,
                 System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
            System.Windows.Forms.DialogResult res1 = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FO to Channel-2 of Thermomux.", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
            // Only this prompt's result is checked; the first two prompts are informational.
            if (res1 == System.Windows.Forms.DialogResult.OK)
            {
                List<MeasurementChannels> channels = new List<MeasurementChannels>();
                channels.Add(MeasurementChannels.Operating_Freq);
                channels.Add(MeasurementChannels.Power_Tx);
                channels.Add(MeasurementChannels.Power_Rx_SW);
                channels.Add(MeasurementChannels.Power_Rx_In);
                // Example: positions starting with "3" give limit 155, so a peak of 150 later
                // passes and 160 fails.
                string[] rfoposition = EnumHelper.GetRFOPositionsFromENUM(testCase.TestCaseEnum);
                if (rfoposition[0].Equals("2"))
                    limit = 120;
                if (rfoposition[0].Equals("3"))
                    limit = 155;
                if (rfoposition[0].Equals("4"))
                    limit = 90;
                // Streams operating frequency, Tx power and the two Rx power channels for the
                // whole run; Stop_Service below closes it.
                ObjComm.Start_Service(testCase.TestId, channels, true, 1000);
                // An unselected test still starts and stops the service but records no result and
                // adds no helper.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType coilType = CoilType.MPP;
                    FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
                    // The thermomux is configured only when its data is not already enabled, so a
                    // running stream is not reconfigured.
                    if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
                    // The stream flag was just set to true, so this compares it with
                    // TemperatureDataEnabled; if they differ the test is marked inconclusive
                    // below.
                    if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable == FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                    {
                        // Turns on peak tracking; ValidateSubtest reads MaxTemperatureValue and
                        // its timestamp after the run.
                        FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                        float Ambient_temp = -1;
                        float FO_temp = -1;
                        bool IsUSerAccepted = false;
                        bool repeat = false;
                        // Polls up to five times with waits of 1000 and stops early once
                        // temperature samples exist; with none after five tries it still goes on
                        // to read the values.
                        for (int i = 0; i < 5; i++)
                        {
                            if (FWAppObj.FWHost.RTDataManager.RTDataStore_Temp.Count > 0)
                            {
                                break;
                            }
                            ObjComm.WaitFor(1000, null, true);
                        }
                        // Repeats until the operator accepts an in-range reading or cancels; a
                        // non-OK reply to the in-range prompt re-reads both temperatures.
                        while (!IsUSerAccepted && !repeat)
                        {
                            Ambient_temp = FWAppObj.FWHost.PacketDataManager._AMbTemp;
                            FO_temp = FWAppObj.FWHost.PacketDataManager._Coiltemp;
                            // When the configuration disables the ambient check, the range test
                            // below is bypassed and any readings are accepted.
                            bool ambientcheck = !QIHelper.qIConfiguration.ambientTempCheck;
                            // Both bounds are inclusive: ambient 22.5 and FO 25 pass, while FO
                            // 25.1 goes to the retry prompts unless the check is disabled.
                            if ((Ambient_temp >= 20 && Ambient_temp <= 25 && FO_temp >= 20 && FO_temp <= 25) || ambientcheck)
                            {
                                WebUIMessageReply ambientTempcheckResult = FWAppObj.FWHost.ShowMessage(string.Format("Recorded Ambient temperature is {0}°C & FO temperature is {1}°C Limit :(20-25°C), Click OK to proceed for execution", Ambient_temp, FO_temp),
                                "", "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                                if (ambientTempcheckResult.ResponseButton == ResponseButton.OK)
                                {
                                    // Both flags are set before the later prompts, so a null
                                    // position list, a null popup response or a non-OK reply ends
                                    // the loop without running the test or adding a helper.
                                    IsUSerAccepted = true;
                                    repeat = true;
                                    TestExecutionStatus txstart = ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.GetTestStatus();
                                    string[] rfoPositions = EnumHelper.GetRFOPositionsFromENUM(testCase.TestCaseEnum);
                                    if (rfoPositions != null)
                                    {
                                        // The response is indexed 0, 1 and 2 below, so it must
                                        // hold at least three strings; a null third string is
                                        // shown as empty.
                                        string[] resp = ObjComm.obj_MPPhelper.positionPOPUPForINPower(rfoPositions);

                                        if (resp != null)
                                        {
                                            System.Windows.Forms.DialogResult res3 = FWAppObj.FWHost.ShowMessage(resp[0] + resp[1], FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK,
                                            System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
                                            if (res3 == System.Windows.Forms.DialogResult.OK)
                                            {
                                                res3 = FWAppObj.FWHost.ShowMessage(resp[2] ?? "", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK,
                                            System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
                                                if (res3 == System.Windows.Forms.DialogResult.OK)
                                                {
                                                    // Starts the MPP test and drives the coil detection
                                                    // interactions before capturing the start index used
                                                    // by the wait below.
                                                    ObjComm.startTestCase_MPP(7, coilType, MPP_TestCase_Phase.NotSpecified, true, true);
                                                    ObjComm.Pol_UserInteractions(TestAction.coilDetection_CommuncationsEstd, CoilType.BPP, true, true, true);

                                                    ObjComm.Pol_UserInteractions(TestAction.CoilDetection, coilType, false, true, true);

                                                    // Uses the CoilDetection message's GlobalPktIndex as
                                                    // the starting point only when a Testcaseenter
                                                    // message exists. Example: CoilDetection at index
                                                    // 350 gives 350; no Testcaseenter, or no
                                                    // CoilDetection, gives 0.
                                                    ObjComm.iFWmsupdateCount = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Testcaseenter) != null ? (ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testAction == TestAction.CoilDetection)?.GlobalPktIndex ?? 0) : 0;
                                                    // Blocks for at most the sum of the 30-minute and
                                                    // 30-second delays, checking against limit with the
                                                    // popup responses and the start index computed
                                                    // above.
                                                    ObjComm.waitforvalid_TD_MPP_PTX_FOD_INPOWER_FO_HEATING(testCase.TestResultObject, limit, 10, ObjComm.QITimingParameters._30_MinutesDelay 
                                                        + ObjComm.QITimingParameters._30SecondsDelay, (string[])resp, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                                                    // An inconclusive wait stops ValidateTest from
                                                    // running ValidateSubtest.
                                                    if (testCase.TestResultObject.TestResult == TestResult.INCONCLUSIVE)
                                                        Is_testInconclusive_exec = true; 
                                                    // Peak tracking ends with the wait, before
                                                    // ValidateSubtest reads the stored peak value.
                                                    FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                                                    // Added even when the result is inconclusive, so the
                                                    // digital ping branch of ValidateTest still has
                                                    // messages to inspect.
                                                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TD_1_12_2_7_Verify_that_a_BSUT_STOPS_power_transfer_within_the_temperature_limits_Temp_dec_phase, coilType));
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // The out-of-range prompt appears when both readings are positive;
                                // otherwise a retry prompt that also allows cancelling is shown.
                                if (Ambient_temp > 0 && FO_temp > 0)
                                {

                                    WebUIMessageReply ambientTempcheckResult = FWAppObj.FWHost.ShowMessage(string.Format("Recorded Ambient temperature is {0}°C & FO temperature is {1}°C Limit :(20-25°C)\n",
                                        Ambient_temp, FO_temp) + "Please bring the Ambient/FO temperatures should fall within 20~25 deg and Click OK\nClick cancel to abort execution",
                                    "", "", System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                                    if (ambientTempcheckResult.ResponseButton == ResponseButton.Cancel)
                                    {
                                        testCase.TestResultObject.TestResult = TestResult.INCONCLUSIVE;
                                        testCase.TestResultObject.UpdateTestDesc("User stopped the testcase,Since Ambient/RFO temperatures are not in the limits (20-25°C).");
                                        Is_testInconclusive_exec = true;
                                        break;
                                    }
                                }
                                else
                                {
                                    WebUIMessageReply ambientTempcheckResult = FWAppObj.FWHost.ShowMessage("Unable to read valid Ambient/FO temperatures, verify setup and Click OK to retry\nClick cancel to abort execution",
                                    "", "", System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                                    if (ambientTempcheckResult.ResponseButton == ResponseButton.Cancel)
                                    {
                                        testCase.TestResultObject.TestResult = TestResult.INCONCLUSIVE;
                                        testCase.TestResultObject.UpdateTestDesc("User stopped the testcase,Since Ambient/RFO temperatures are not available.");
                                        Is_testInconclusive_exec = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Reached when the thermomux data flag does not match the stream flag; no
                        // helper is added in this case.
                        testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                        testCase.TestResultObject.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                        Is_testInconclusive_exec = true;
                    }
                }
                // Runs for selected and unselected tests alike, once the setup prompt was
                // accepted.
                ObjComm.Stop_Service(testCase.TestId, null);
            }
            // res is never reassigned, so the method reports false; outcomes are carried in
            // TestResultObject instead.
            return res;
        }
        /// <summary>
        /// Must follow ExecuteTestcase on the same instance, since it relies on the helper list,
        /// limit and the inconclusive flag set there.
        /// </summary>
        public bool ValidateTest()
        {
            bool res = false;
            #region GetStatistics
            // A static flag shared across test cases; it is cleared here so a later test does not
            // see it.
            if (CommonHelper.DigitalPingMaxRetry==true)
            {
                CommonHelper.DigitalPingMaxRetry = false;
                if (qIvalidationhelpers.Count > 0)
                {
                    // No Testcaseenter message means the test never started, giving INCONCLUSIVE;
                    // otherwise the retries count as a FAIL.
                    if (qIvalidationhelpers[0].FWassersionMsgs.Find(x => x.testStatus == TestStatus.Testcaseenter) == null)
                    {
                        testCase.TestResultObject.TestResult = TestResult.INCONCLUSIVE;
                        testCase.TestResultObject.UpdateTestDesc("TPR unable to start the Test");
                        Is_testInconclusive_exec = true;
                    }
                    else
                    {
                        testCase.TestResultObject.TestResult = TestResult.FAIL;
                        testCase.TestResultObject.UpdateTestDesc("Digital Ping Retries Exceeded");
                    }
                    
                }
                // Returns true only on this branch; with no helper the result is left unchanged.
                return true;
            }
            else
            {
                // Skips grading when no helper was added or execution was marked inconclusive.
                if (qIvalidationhelpers.Count > 0)
                    if (!Is_testInconclusive_exec)
                        ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0], EnumHelper.GetRFOPositionsFromENUM(testCase.TestCaseEnum));
            }
            #endregion


            return res;
        }
        /// <summary>
        /// Adds results to testobj in order: the phase result, then the offset and peak temperature
        /// results only when the 360 kHz phase is found. Any exception is caught and discarded, so
        /// results added before it stay in testobj.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData, string[] rfo)
        {
            bool _bRes = false;

            try
            {
                QITestResult qiTestResult_Testcase = new QITestResult("TD_1_12_2_7 : Verify Power Transfer Phase", 1);
                QITestResult qiSubResult_LoadPower = new QITestResult("TD_1_12_2_7 : Verify Load power", 2);
                QITestResult qisubmaxtemp = new QITestResult("TD_1_12_2_7 : Verify maximum temperature", 3);
                QITestResult Qioffsetvalue = new QITestResult("TD_1_12_2_7 : Verify Offset value", 3);

                // Looks up power transfer messages at 360 kHz ending with a control command end;
                // null means the phase was never reached.
                QIPhaseControl qIPhase_PT_360 = ObjComm.obj_MPPhelper.GetMaxPhaseMsgs(QIPktData, Phase_Type.PHASE_TYPE_POWER_TRANSFER_360_KHZ, MsgType.eMsgControlCommandEnd);
                if (qIPhase_PT_360 != null)
                {
                    qiTestResult_Testcase.UpdateTestResult(TestResult.PASS);
                    qiTestResult_Testcase.UpdateTestDesc("BSUT entered Power Transfer phase");
                    // Start and end are both the first phase message's start time, pinning the
                    // result to that point.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qiTestResult_Testcase, qIPhase_PT_360.qIMsgs.First().GlobalPktIndex, qIPhase_PT_360.qIMsgs.First().dStartTime, qIPhase_PT_360.qIMsgs.First().dStartTime);
                    testobj.AddTest(qiTestResult_Testcase);
                    double offset = 101;
                    // Only type 4097 assertion messages after the first phase message count; the
                    // first match is the one graded.
                    List<AssersionMsg> MppFod1 = QIPktData.FWassersionMsgs.FindAll(x => (((x.iMsgInd) > qIPhase_PT_360.qIMsgs.First().iMsgInd)) && (((int)x.msgType == 4097)));
                    if (MppFod1.Count > 0)
                    {
                        // Requires exact equality with 101: an applied offset of 101 passes and
                        // 100 or 102 fails.
                        Qioffsetvalue.UpdateTestResult(MppFod1.First().offsetApplied == offset ? TestResult.PASS : TestResult.FAIL);
                        Qioffsetvalue.UpdateTestDesc(string.Format("TPR sent PLA Received power {0}mw offset, Expected offset {1}mw",
                            MppFod1[0].offsetApplied, offset));
                        // Maps the offset result to the first packet after that assertion; if none
                        // exists the result stays unmapped.
                        QIMsg qIRx_Msg = QIPktData.qIMsgs.Find(x => (((x.iMsgInd) > MppFod1.First().iMsgInd)));
                        if (qIRx_Msg != null)
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Qioffsetvalue, qIRx_Msg);
                    }
                    else
                    {
                        Qioffsetvalue.UpdateTestResult(TestResult.INCONCLUSIVE);
                        Qioffsetvalue.UpdateTestDesc("Offset was not applied, verify setup and rerun");
                    }
                    testobj.AddTest(Qioffsetvalue);
                    // The peak recorded while tracking was enabled in ExecuteTestcase, compared
                    // with the limit chosen from the RFO position.
                    double val = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                    // Inclusive limit: with limit 90, a peak of 90 passes and 90.5 fails.
                    qisubmaxtemp.UpdateTestResult(val <= limit ? TestResult.PASS : TestResult.FAIL);
                    // Converts the peak's tick timestamp into run time, used for both the
                    // description and the result timing.
                    double time = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(FWAppObj.FWHost.RTDataManager.MaxTemperatureValueTimeStamp);
                    qisubmaxtemp.UpdateTestDesc(string.Format("Measured temperature is {0}°c at {1}, Maximum Limit of RFO_{2} is {3}°c", val, StaticHelpers.FormatTime(time, Units.SECONDS), rfo[0], limit));
                    ModuleHelperTPR.Map_TestResult_Timing(qisubmaxtemp, time, time);
                    testobj.AddTest(qisubmaxtemp);
                }
                else
                {
                    // Without the phase, only this result is added; offset and temperature are not
                    // graded.
                    qiTestResult_Testcase.UpdateTestResult(TestResult.INCONCLUSIVE);
                    qiTestResult_Testcase.UpdateTestDesc("BSUT failed to enter Power transfer phase in 360khz, verify setup and rerun");
                    testobj.AddTest(qiTestResult_Testcase);
                }
            }
            catch (Exception ex)
            { }
            // _bRes is never set, so the method returns false even when everything passes.
            return _bRes;
        }
    }
}
