/*
 * Runs and judges an MPP pre-power foreign-object test with the object present. ExecuteTestcase
 * walks the operator through probe setup, starts the temperature channels and waits until the
 * ambient and object temperatures sit at 20–25 °C, unless the ambient check is switched off. It
 * then positions the object from the test enum and drives the tester through a TP360 FOD run that
 * records the peak temperature. Its capture and the Is_testInconclusive_exec and maxTempLimit
 * fields carry state into ValidateTest. ValidateTest handles the digital-ping retry flag first;
 * otherwise ValidateSubtest checks entry into power transfer, the applied received-power offset,
 * and the peak temperature against the limit.
 */
using AppFrameWork;
using PelvoTec;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;


namespace QiDataModelTPR.MPPTestCases.FOD_Requirements.Pre_Power_transfer_test
{
    /// <summary>
    /// testCase must be set before use, since the methods read its TestId, TestResultObject or
    /// TestCaseEnum.
    /// </summary>
    public class TD_1_12_1_2_MPP_PTX_FOD_BEFOREPOWER_FO_PRESENT_TC2 : iTestCase
    {
        #region PTT Module Members
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }
        #endregion

        #region TestCase Module Members

        /// <summary>
        /// ExecuteTestcase adds at most one capture, and ValidateTest reads only the first.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }
        /// <summary>
        /// Peak-temperature limit in °C. It stays 70 unless ExecuteTestcase sees RFO position "3",
        /// which raises it to 80; ValidateSubtest compares against and reports whatever value it
        /// then holds.
        /// </summary>
        private double maxTempLimit = 70.0;
        /// <summary>
        /// Set when execution ends INCONCLUSIVE (operator cancel, missing thermomux data or the FOD
        /// run itself) or when no StartPing is seen; ValidateTest then skips ValidateSubtest.
        /// </summary>
        private bool Is_testInconclusive_exec = false;
        #endregion TestCase Module Members

        public TD_1_12_1_2_MPP_PTX_FOD_BEFOREPOWER_FO_PRESENT_TC2()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool ret = false;
            // The first message is only informational. The answer to the probe-connection message
            // decides whether anything runs, and any answer but OK skips both service start and
            // stop.
            FWAppObj.FWHost.ShowMessage("Before-Start Preparation Steps: \n\r1. Power off PTx \r\n2. Power on PTx with its surface clear from TPR or RFO#MPP.");              
            DialogResult st = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FO to Channel-2 of Thermomux.");

            if (st == DialogResult.OK)
            {
                // The service is started with the ambient and coil-temperature resistance channels
                // plus the MMBV voltage and current channels.
                List<MeasurementChannels> measChnlForTemp_Data = new List<MeasurementChannels>();
                 measChnlForTemp_Data.Add(MeasurementChannels.AmbientResitance);
                 measChnlForTemp_Data.Add(MeasurementChannels.CoilTemperatureResistance);
            
                measChnlForTemp_Data.Add(MeasurementChannels.MMBV_V);
                measChnlForTemp_Data.Add(MeasurementChannels.MMBV_I);

                ObjComm.Start_Service(testCase.TestId, measChnlForTemp_Data, true, 1000);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // Requests the temperature stream and, if data is not yet enabled, configures
                    // the thermomux; the run goes on only if the data-enabled flag then matches
                    // the stream flag.
                    FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
                    CoilType PTx = CoilType.MPP;

                    if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);

                    if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable == FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                    {
                        // Peak-temperature tracking is turned on here and turned off after the FOD
                        // run, so the MaxTemperatureValue read in ValidateSubtest covers this
                        // window.
                        FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                        float ambientTemp= -1;
                        float FOTemp = -1;

                        bool Is_testexequestion = false;
                        bool IsSeriousErrorOccured = false;
                        //wait till the temperature data got updated
                        for (int i = 0; i < 5; ObjComm.WaitFor(1000, null, true), i++)
                        {
                            // The loop's increment waits 1000 ms after each empty check. It waits
                            // up to about 5 s for the first temperature sample, stops early once
                            // one arrives, and goes on either way.
                            if (FWAppObj.FWHost.RTDataManager.RTDataStore_Temp.Count > 0)
                                break;
                        }



                        // Both flags are set together on OK, so the loop ends after one attempted
                        // run or when the operator cancels. While readings stay at or below 0 the
                        // operator is asked to check the probes, and may cancel.
                        while (!Is_testexequestion && !IsSeriousErrorOccured)
                        {
                            ambientTemp = FWAppObj.FWHost.PacketDataManager._AMbTemp;
                            FOTemp = FWAppObj.FWHost.PacketDataManager._Coiltemp;
                            // ambientcheck is true when the configuration switches the ambient
                            // check off, which accepts any readings. With the check on, 22.0 °C
                            // and 24.9 °C pass, while 25.1 °C on either probe goes to the retry
                            // branch.
                            bool ambientcheck = !QIHelper.qIConfiguration.ambientTempCheck;
                            if ((ambientTemp >= 20 && ambientTemp <= 25 && FOTemp >= 20 && FOTemp <= 25)||ambientcheck)
                            {
                                var alertmsg = FWAppObj.FWHost.ShowMessage(String.Format("Recorded Ambient temperature is {0}°C & FO temperature is {1}°C Limit :(20-25°C), Click OK to proceed for execution", ambientTemp, FOTemp), "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                                if (alertmsg.ResponseButton == ResponseButton.OK)
                                {
                                    Is_testexequestion = true;
                                    IsSeriousErrorOccured = true;
                                    TestExecutionStatus status = m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.GetTestStatus();
                                    // RFO positions come from the test enum. The first entry
                                    // selects the temperature limit and appears in the temperature
                                    // report, and the whole list is turned into the positioning
                                    // popups.
                                    string[] rfo = EnumHelper.GetRFOPositionsFromENUM(testCase.TestCaseEnum);
                                    if (rfo != null)
                                    {
                                        string[] messageString = ObjComm.obj_MPPhelper.positionPOPUPForPrePower(rfo);
                                        if (messageString != null)
                                        {
                                            // Parts 0–2 of the positioning text are shown in one
                                            // dialog, then part 3 (or empty text when it is null)
                                            // in a second; both must be confirmed with OK before
                                            // the run starts.
                                            DialogResult dialogResult = FWAppObj.FWHost.ShowMessage(messageString[0] + messageString[1] + messageString[2]);

                                            if (dialogResult == DialogResult.OK)
                                            {
                                                dialogResult = FWAppObj.FWHost.ShowMessage(messageString[3] ?? "");

                                                if (dialogResult == DialogResult.OK)
                                                {
                                                    if (rfo[0] == "3")
                                                        maxTempLimit = 80;
                                                    // Starts the MPP FOD test case with phase TP360_FOD,
                                                    // moves on from detection for the MPP coil, waits
                                                    // 500 ms, then issues a NONE action before the
                                                    // message index below is taken.
                                                    ObjComm.startTestCase_MPP(2, PTx, MPP_TestCase_Phase.TP360_FOD, true, true, null, 0, 0, false, true);
                                                    ObjComm.Pol_UserInteractions(TestAction.MoveOnFromDetectionPhase, PTx, true, true, true);
                                                    ObjComm.WaitFor(500, null, false);
                                                    ObjComm.Pol_UserInteractions(TestAction.NONE, CoilType.None, false, true, true);
                                                    // Takes the packet index of the first
                                                    // TestAction.NONE message, but only if a StartPing
                                                    // and a None message are present, and 0 otherwise.
                                                    ObjComm.iFWmsupdateCount = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.StartPing) != null ?
                                                                (ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testAction == TestAction.NONE)?.GlobalPktIndex ?? 0) : 0;



                                                    // Runs the FOD measurement with the current limit
                                                    // and the ambient reading, for 30 minutes plus 30
                                                    // seconds taken from QITimingParameters, counting
                                                    // messages from iFWmsupdateCount. An INCONCLUSIVE
                                                    // result here stops ValidateSubtest later.
                                                    ObjComm.MPP_PTX_FOD_BEFOREPOWER_FO_PRESENT( testCase.TestResultObject, maxTempLimit, ambientTemp, 10, ObjComm.QITimingParameters._30_MinutesDelay + ObjComm.QITimingParameters._30SecondsDelay, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                                                    if (testCase.TestResultObject.TestResult == TestResult.INCONCLUSIVE)
                                                        Is_testInconclusive_exec = true;
                                        FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                                    // The capture is stored even when the FOD run was
                                    // INCONCLUSIVE; ValidateTest then ignores it because of
                                    // Is_testInconclusive_exec.
                                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.CommandComplete,PTx));
                                                }
                                            }
                                        }
                                    }
                                }

                            }
                            else
                            {
                                // Readings at or below zero are treated as not ready yet; the
                                // operator is asked to check the probes and may retry or cancel.
                                if (ambientTemp > 0 && FOTemp>0)
                                {
                                    // OK loops back and rereads the temperatures at once; Cancel
                                    // marks the test INCONCLUSIVE and leaves the loop.
                                    var dialogResult = FWAppObj.FWHost.ShowMessage(String.Format("Recorded Ambient temperature is {0}°C & FO temperature is {1}°C Limit :(20-25°C)\n", ambientTemp, FOTemp)
                                                                                   + "Please bring the Ambient/FO temperatures should fall within 20~25 deg and Click OK\n"
                                                                                   + "Click cancel to abort execution", "", "", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                                    if (dialogResult.ResponseButton == ResponseButton.Cancel)
                                    {
                                        testCase.TestResultObject.TestResult = TestResult.INCONCLUSIVE;
                                        testCase.TestResultObject.UpdateTestDesc("User stopped the testcase,Since Ambient/RFO temperatures are not in the limits (20-25°C).");
                                        Is_testInconclusive_exec = true;
                                        break;
                                    }
                                }
                                else
                                {
                                    // OK waits 1000 ms before the next reading; Cancel ends the
                                    // test as INCONCLUSIVE.
                                    var probeResult = FWAppObj.FWHost.ShowMessage("Ambient/FO temperature data is not available, verify the temperature probe connections and Click OK to retry\n"
                                                                                   + "Click cancel to abort execution", "", "", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                                    if (probeResult.ResponseButton == ResponseButton.Cancel)
                                    {
                                        testCase.TestResultObject.TestResult = TestResult.INCONCLUSIVE;
                                        testCase.TestResultObject.UpdateTestDesc("User stopped the testcase,Since Ambient/FO temperature data is not available.");
                                        Is_testInconclusive_exec = true;
                                        break;
                                    }
                                    ObjComm.WaitFor(1000, null, true);
                                }
                            }
                        }
                    }
                    else
                    {
                        // The stream and data flags did not match, so no temperature data is
                        // available and the run is skipped.
                        testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                        testCase.TestResultObject.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                        Is_testInconclusive_exec = true;
                    }
                }
                // Stop_Service runs whether or not the test was selected, as long as the probe
                // dialog was confirmed.
                ObjComm.Stop_Service(testCase.TestId, null);
            }

            return ret;
        }

        public bool ValidateTest()
        {
            bool ret = false;
            // The digital-ping retry flag takes priority and is cleared here, so it affects only
            // this validation; ValidateSubtest is skipped and true is returned.
            if (CommonHelper.DigitalPingMaxRetry)
            {
                CommonHelper.DigitalPingMaxRetry = false;
                if (qIvalidationhelpers.Count > 0)
                {
                    // With a capture, a missing StartPing status means the tester never started
                    // and gives INCONCLUSIVE; otherwise exceeding the retries counts as PASS.
                    // Without a capture the result is left unchanged.
                    if ((qIvalidationhelpers[0].FWassersionMsgs.Find(x => x.testStatus == TestStatus.StartPing)) == null)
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
            // On the normal path, the first capture is validated only when execution did not end
            // INCONCLUSIVE.
            if (qIvalidationhelpers.Count > 0 && !Is_testInconclusive_exec)
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0], EnumHelper.GetRFOPositionsFromENUM(testCase.TestCaseEnum));
            return ret;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData, string[] rfo)
        {
            bool ret = false;
            try
            {
                QITestResult phaseRes = new QITestResult("TD_1_12_1_2 : Verify Power Transfer Phase", 1);
                QITestResult SSPPHandling = new QITestResult("TD_1_12_1_2 : Verify Load power", 2);
                QITestResult maxTemp = new QITestResult("TD_1_12_1_2 : Verify maximum temperature", 3);
                QITestResult offsetapply = new QITestResult("TD_1_12_2_2 : Verify Offset value", 4);


                // Takes the power-transfer phase that GetMaxPhaseMsgs picks for received-power
                // packets; its first packet supplies the index and time for the PASS phase
                // sub-result. When no phase is found, neither the phase nor the offset sub-result
                // is added and only the temperature check follows.
                QIPhaseControl PT_360_Phase = ObjComm.obj_MPPhelper.GetMaxPhaseMsgs(QIPktData, Phase_Type.Power_transfer_Phase, MsgType.ReceivedPowerPacket);
                if (PT_360_Phase != null)
                {

                    var PT_360_Packet = PT_360_Phase.qIMsgs.First();
                    ModuleHelperTPR.Map_TestResult_Index_Timing(phaseRes, PT_360_Packet.GlobalPktIndex, PT_360_Packet.dStartTime, PT_360_Packet.dStartTime);
                    phaseRes.UpdateTestResult(TestResult.PASS);
                    phaseRes.UpdateTestDesc("BSUT entered Power Transfer phase");
                    testobj.AddTest(phaseRes);
                    // The expected offset is 65 + 7 = 72 mW and must exactly match the first
                    // SSPPHeader after the first power-transfer packet; 72.0 passes and 71.9
                    // fails.
                    double offsetToCheck = 65 + 7;
                    var MppFod = QIPktData.FWassersionMsgs.FindAll(x => x.iMsgInd > PT_360_Phase.qIMsgs.First().iMsgInd && x.msgType == MsgType.SSPPHeader);
                    if (MppFod.Count > 0)
                    {
                        offsetapply.UpdateTestResult(MppFod.First().offsetApplied==offsetToCheck? TestResult.PASS:TestResult.FAIL);
                        offsetapply.UpdateTestDesc($"TPR sent PLA Received power {MppFod[0].offsetApplied}mw offset, Expected offset {offsetToCheck}mw");
                        // The offset result is mapped to the first message after that header, if
                        // there is one; otherwise it gets no mapping.
                        var phChange = QIPktData.qIMsgs.Find(x => x.iMsgInd > MppFod.First().iMsgInd);
                        if (phChange != null)
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(offsetapply, phChange);
                    }
                    else
                    {
                        // With no SSPPHeader after the phase start, the offset result is
                        // INCONCLUSIVE.
                        offsetapply.UpdateTestResult(TestResult.INCONCLUSIVE);
                        offsetapply.UpdateTestDesc("Offset was not applied, verify setup and rerun");
                    }
                    testobj.AddTest(offsetapply);
                }

                // The peak recorded while EnableTempMaxValue was on is compared inclusively: at
                // the default limit 70.0 °C passes and 70.1 °C fails, and at position "3" the
                // limit is 80 °C. The time of the peak is converted from ticks and mapped onto the
                // sub-result.
                double temp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                maxTemp.UpdateTestResult(temp <= maxTempLimit ? TestResult.PASS : TestResult.FAIL);
                double timeMax = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(FWAppObj.FWHost.RTDataManager.MaxTemperatureValueTimeStamp);
                maxTemp.UpdateTestDesc(String.Format("Measured temperature is {0}°c at {1}, Maximum Limit of RFO_{2} is {3}°c", temp, StaticHelpers.FormatTime(timeMax, Units.t), rfo[0], maxTempLimit));
                ModuleHelperTPR.Map_TestResult_Timing(maxTemp, timeMax, timeMax);
                testobj.AddTest(maxTemp);
            }
            catch (Exception ex)
            {
                // Any exception is logged with the test id; sub-results added before it stay in
                // testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex?.ToString());
            }

            return ret;
        }
    }
}
