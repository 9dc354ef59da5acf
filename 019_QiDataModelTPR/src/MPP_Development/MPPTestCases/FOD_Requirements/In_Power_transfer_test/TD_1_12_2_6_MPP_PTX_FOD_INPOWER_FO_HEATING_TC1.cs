/*
 * Runs one foreign-object heating test during power transfer and then judges its result.
 * ExecuteTestcase walks the operator through setup prompts and starts the measurement service with
 * thermomux temperature streaming. It waits for ambient and FO readings of 20–25°C, then drives
 * the tester from digital ping through phase advance and waits on the heating run. The captured
 * messages go into qIvalidationhelpers, and Is_testInconclusive_exec records an inconclusive
 * outcome; ValidateTest reads both, so it must run after ExecuteTestcase. ValidateSubtest checks
 * that power transfer was entered, that the PLA offset is 101 mW, and that the peak temperature
 * stays at or below 85°C.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.FOD_Requirements.In_Power_transfer_test
{
    public class TD_1_12_2_6_MPP_PTX_FOD_INPOWER_FO_HEATING_TC1 : iTestCase
    {
        #region Prpoerty

        /// <summary>
        /// Tester communication object, fetched in the constructor with
        /// GetTesterCommCfgObject(false); every tester, streaming and MPP helper call in this class
        /// goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        /// <summary>
        /// An entry is added only after a full heating run completes; validation reads only index
        /// 0.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        /// <summary>
        /// Set whenever execution or the retry check ends inconclusive; while true, ValidateTest
        /// skips ValidateSubtest so the inconclusive result isn't overwritten. Nothing in this
        /// class resets it.
        /// </summary>
        private bool Is_testInconclusive_exec = false;

        #endregion Prpoerty
        public TD_1_12_2_6_MPP_PTX_FOD_INPOWER_FO_HEATING_TC1()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        #region Execution

        /// <summary>
        /// Returns res, which stays false on every path; the actual outcome is carried by
        /// testCase.TestResultObject and qIvalidationhelpers.
        /// </summary>
        public bool ExecuteTestcase()
        {
            FWAppObj.FWHost.ShowMessage("Please Remove the Coil from the BSUT and Power off PTx ",
           FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information,
           MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
            var res = false;
            FWAppObj.FWHost.ShowMessage("Power on PTx with its surface clear from TPR or RFO#MPP", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information,
               MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);

            // Only this third prompt's reply gates the run; the replies to the first two prompts
            // are not checked.
            DialogResult usrres = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FO to Channel-2 of Thermomux.",
           FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information,
           MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
            if (usrres == DialogResult.OK)
            {
                // Requests FO and ambient channels on both USB ports so either thermomux port can
                // supply readings.
                List<MeasurementChannels> MeasChnls = new List<MeasurementChannels> {MeasurementChannels.MPP_FO_CHNL_USBPORT1,MeasurementChannels.AMBI_CHNL_USBPORT1,
                    MeasurementChannels.MPP_FO_CHNL_USBPORT2,MeasurementChannels.AMBI_CHNL_USBPORT2};

                // The service stays up for the whole run and is stopped at the end of this OK
                // branch, including when the test is not selected.
                ObjComm.Start_Service(testCase.TestId, MeasChnls, true, 1000);
                // An unselected test does no measurement; only the service start and stop happen.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType objct = CoilType.RFOMPP;
                    // Streaming is requested first, and the thermomux is configured only when data
                    // isn't already enabled; the comparison below checks whether requested and
                    // actual states ended up matching.
                    FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
                    if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
                    if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable == FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                    {
                        // Peak tracking is on only during the run, so MaxTemperatureValue, read
                        // later by ValidateSubtest, reflects this test's heating window.
                        FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                        float CoilTemperature = -1, AmbTemp = -1;

                        bool _PollExit = false;
                        bool _TestExit = false;
                        // Polls for the first temperature sample for about five seconds;
                        // WaitFor(1000) runs in the iterator after each miss. The loop ends
                        // quietly even with no data, and the while loop below then sees invalid
                        // readings.
                        for (int i = 0; i < 5; ObjComm.WaitFor(1000), i++)
                        {
                            if (FWAppObj.FWHost.RTDataManager.RTDataStore_Temp.Count > 0)
                            {
                                break;
                            }
                        }
                        // The loop keeps going until the operator confirms in-range temperatures,
                        // or until Cancel ends it as inconclusive. If either reading is zero or
                        // below, a retry prompt that also allows cancelling is shown.
                        while (_PollExit == false && _TestExit == false)
                        {
                            AmbTemp = FWAppObj.FWHost.PacketDataManager._AMbTemp;
                            CoilTemperature = FWAppObj.FWHost.PacketDataManager._Coiltemp;
                            // Both ranges are inclusive, e.g. 20.0 and 25.0 pass while 19.9 does
                            // not; when ambientTempCheck is off, any readings are accepted.
                            if (((AmbTemp >= 20 && AmbTemp <= 25) && (CoilTemperature >= 20 && CoilTemperature <= 25)) || !QIHelper.qIConfiguration.ambientTempCheck)
                            {
                                WebUIMessageReply dlgres = FWAppObj.FWHost.ShowMessage(string.Format("Recorded Ambient temperature is {0}°C & FO temperature is {1}°C Limit :(20-25°C), Click OK to proceed for execution", AmbTemp, CoilTemperature), "", "", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                                // Any other reply leaves both flags false, so the temperatures are
                                // read again and the prompt repeats.
                                if (dlgres.ResponseButton == ResponseButton.OK)
                                {
                                    // Both flags are set before the position steps, so the loop
                                    // ends after this OK even if positions are missing or a prompt
                                    // isn't confirmed; in those cases no validation entry is
                                    // added.
                                    _PollExit = true;
                                    _TestExit = true;
                                    TestExecutionStatus execstatus = m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.GetTestStatus();
                                    var rfoArr = EnumHelper.GetRFOPositionsFromENUM(testCase.TestCaseEnum);
                                    if (rfoArr != null)
                                    {
                                        // Needs at least three entries: the first two are joined
                                        // for one prompt, the third is shown next with null
                                        // treated as empty, and the whole array also goes to the
                                        // wait call.
                                        var positions = ObjComm.obj_MPPhelper.positionPOPUPForINPower(rfoArr);
                                        if (positions != null)
                                        {
                                            DialogResult posres = FWAppObj.FWHost.ShowMessage(positions[0] + positions[1],
                                    FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                                            if (posres == DialogResult.OK)
                                            {
                                                posres = FWAppObj.FWHost.ShowMessage(positions[2] ?? "", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                                                if (posres == DialogResult.OK)
                                                {
                                                    // Starts the MPP test in the digital ping phase with
                                                    // the RFOMPP coil; the remaining positional
                                                    // arguments are interpreted by ObjComm.
                                                    ObjComm.startTestCase_MPP(6, objct, MPP_TestCase_Phase.DigialPingPhase, true, true, null, 0, 0, false, true);
                                                    // A packet is sent on the primary coil before the
                                                    // phase is advanced; the resulting advance-phase
                                                    // message supplies the start index computed next.
                                                    ObjComm.Pol_UserInteractions(TestAction.TA_SEND_PACKET, CoilType.PRIMARYCOIL, true, true, true);
                                                    ObjComm.Pol_UserInteractions(TestAction.TA_ADVANCE_PHASE, objct, false);
                                                    // The start index for later message updates is the
                                                    // global packet index of the advance-phase message,
                                                    // but only once a RUNNING message exists; otherwise,
                                                    // or without an advance-phase message, counting
                                                    // starts from zero.
                                                    ObjComm.iFWmsupdateCount = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Test_Running) != null ? (ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testAction == TestAction.TA_ADVANCE_PHASE)?.GlobalPktIndex ?? 0) : 0;

                                                    // Blocks for at most 30 minutes plus 30 seconds of
                                                    // tester timing, passing 85 and 10 as limits, and
                                                    // writes its outcome into TestResultObject.
                                                    ObjComm.waitforvalid_TD_MPP_PTX_FOD_INPOWER_FO_HEATING(testCase.TestResultObject, 85, 10, ObjComm.QITimingParameters._30_MinutesDelay + ObjComm.QITimingParameters._30SecondsDelay, positions, ObjComm.iFWmsupdateCount,
                                                        new StatusMessage(new List<StatusMessageElement>(), 0), null);
                                                    // Records an inconclusive wait so ValidateTest does
                                                    // not run subtests over it.
                                                    if(testCase.TestResultObject.TestResult == TestResult.INCONCLUSIVE)
                                                         Is_testInconclusive_exec = true;
                                                    FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                                                    // Stores the messages gathered during the run as the
                                                    // single entry that validation reads, tagged
                                                    // OPPPingPhase with the RFOMPP coil.
                                                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.OPPPingPhase, objct));
                                                }
                                            }
                                        }
                                    }
                                }

                            }
                            else
                            {
                                // Both readings are positive but at least one is out of range,
                                // e.g. ambient 27°C; the operator adjusts the setup and OK reads
                                // again.
                                if (AmbTemp > 0 && CoilTemperature > 0)
                                {
                                    WebUIMessageReply dlgres = FWAppObj.FWHost.ShowMessage(string.Format("Recorded Ambient temperature is {0}°C & FO temperature is {1}°C Limit :(20-25°C)\n", AmbTemp, CoilTemperature) + "Please bring the Ambient/FO temperatures should fall within 20~25 deg and Click OK\nClick cancel to abort execution",
                                    "", "", MessageBoxButtons.OKCancel, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                                    if (dlgres.ResponseButton == ResponseButton.Cancel)
                                    {
                                        // The break leaves the while loop with both flags still
                                        // false, skipping the heating run but still stopping the
                                        // service.
                                        testCase.TestResultObject.TestResult = TestResult.INCONCLUSIVE;
                                        testCase.TestResultObject.UpdateTestDesc("User stopped the testcase,Since Ambient/RFO temperatures are not in the limits (20-25°C).", -1);
                                        Is_testInconclusive_exec = true;
                                        break;
                                    }
                                }
                                else
                                {
                                    WebUIMessageReply dlgres = FWAppObj.FWHost.ShowMessage("Unable to read valid Ambient/FO temperatures, verify setup and Click OK to retry\nClick cancel to abort execution",
                                    "", "", MessageBoxButtons.OKCancel, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                                    if (dlgres.ResponseButton == ResponseButton.Cancel)
                                    {
                                        testCase.TestResultObject.TestResult = TestResult.INCONCLUSIVE;
                                        testCase.TestResultObject.UpdateTestDesc("User stopped the testcase,Since Ambient/RFO temperatures are not available.", -1);
                                        Is_testInconclusive_exec = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Reached when streaming didn't become enabled after the configure
                        // attempt; no temperature polling happens.
                        testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                        testCase.TestResultObject.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.", -1);
                        Is_testInconclusive_exec = true;
                    }

                }
                ObjComm.Stop_Service(testCase.TestId);
            }
            return res;
        }
        #endregion Execution

        #region Validation
        /// <summary>
        /// If CommonHelper.DigitalPingMaxRetry was raised during the run, the flag is consumed and
        /// the result depends on whether any RUNNING message was captured; this path returns true.
        /// Otherwise the subtests run unless the run was inconclusive, and false is returned.
        /// </summary>
        public bool ValidateTest()
        {
            bool result = false;
            if (CommonHelper.DigitalPingMaxRetry)
            {
                // Cleared so the retry state does not carry into the next test case.
                CommonHelper.DigitalPingMaxRetry = false;
                // With no captured run, the retry flag is cleared but the test result is left as
                // it was.
                if (qIvalidationhelpers.Count > 0)
                {
                    //Test Result & Description
                    if (qIvalidationhelpers[0].FWassersionMsgs.Find(x => x.testStatus == TestStatus.Test_Running) == null)
                    {
                        testCase.TestResultObject.TestResult = TestResult.INCONCLUSIVE;
                        testCase.TestResultObject.UpdateTestDesc("TPR unable to start the Test", -1);
                        Is_testInconclusive_exec = true;
                    }
                    else
                    {
                        testCase.TestResultObject.TestResult = TestResult.FAIL;
                        testCase.TestResultObject.UpdateTestDesc("Digital Ping Retries Exceeded", -1);
                    }
                }
                return true;
            }
            else
            {
                // The return value of ValidateSubtest is ignored; its findings reach the report
                // through TestResultObject.
                if(qIvalidationhelpers.Count>0) if(!Is_testInconclusive_exec)
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0],EnumHelper.GetRFOPositionsFromENUM(testCase.TestCaseEnum));
                return result;
            }
        }
        /*****************************************************************************
         *
         * Verify that power transfer phase is entered, the offset and the maximum temperature*
         * ****************************************************************************/
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData,string[] rfo)
        {
            // Never changes, so the method returns false; results are delivered only through
            // testobj.AddTest.
            bool result = false;
            try
            {
                QITestResult qIstate = new QITestResult("TD_1_12_2_6 : Verify Power Transfer Phase",1);
                QITestResult qILoadPower = new QITestResult("TD_1_12_2_6 : Verify Load power", 2);
                QITestResult qImaxTemp = new QITestResult("TD_1_12_2_6 : Verify maximum temperature", 3);
                QITestResult qIoffset = new QITestResult("TD_1_12_2_6 : Verify Offset value", 3);

                // A null result means no power-transfer phase with voltage control error messages
                // was found, which becomes an inconclusive state subtest.
                QIPhaseControl qIPhase_PT_360 = ObjComm.obj_MPPhelper.GetMaxPhaseMsgs(QIPktData, Phase_Type.Power_transfer_Phase, MsgType.MPP_VOLTAGE_CONTROL_ERROR
                    );
                if (qIPhase_PT_360 != null)
                {
                    qIstate.UpdateTestResult(TestResult.PASS);
                    qIstate.UpdateTestDesc("BSUT entered Power Transfer phase",-1);
                    // The first power-transfer message gives the packet index, and its start time
                    // serves as both start and end.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qIstate, qIPhase_PT_360.qIMsgs.First().GlobalPktIndex, qIPhase_PT_360.qIMsgs.First().dStartTime, qIPhase_PT_360.qIMsgs.First().dStartTime);
                    testobj.AddTest(qIstate);

                    double offset = 101; //as we are using pla for rfompp
                    // Only PLA packets whose message index comes after the first power-transfer
                    // message count, and only the first of them is judged.
                    List<AssersionMsg> MppFod = QIPktData.FWassersionMsgs.FindAll(x => x.iMsgInd > qIPhase_PT_360.qIMsgs.First().iMsgInd
                    && (ushort)x.msgType == (ushort)MsgType.MPP_PLA_PACKET);

                    if (MppFod.Count > 0)
                    {
                        // Exact comparison against 101 mW: an applied offset of 100 fails, and
                        // only 101 passes.
                        qIoffset.UpdateTestResult(MppFod.First().offsetApplied == offset ? TestResult.PASS : TestResult.FAIL);
                        qIoffset.UpdateTestDesc("TPR sent PLA Received power " + MppFod[0].offsetApplied + "mw offset, Expected offset " + offset + "mw", -1);
                        // The first packet after the PLA anchors the report mapping; if there is
                        // none, the offset result stays unmapped.
                        var dstmg = QIPktData.qIMsgs.Find(x => x.iMsgInd > MppFod.First().iMsgInd);
                        if (dstmg != null)
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(qIoffset, dstmg);
                    }
                    else
                    {
                        qIoffset.UpdateTestResult(TestResult.INCONCLUSIVE);
                        qIoffset.UpdateTestDesc("Offset was not applied, verify setup and rerun", -1);
                    }
                    testobj.AddTest(qIoffset);
                    // Peak recorded by RTDataManager while tracking was enabled during execution;
                    // 85.0 passes and 85.1 fails.
                    double MaxOTemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                    qImaxTemp.UpdateTestResult(MaxOTemp <=85 ? TestResult.PASS : TestResult.FAIL);
                    // The peak's tick timestamp is converted once and used for both the
                    // description and the timing map.
                    double Maxtemptime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(FWAppObj.FWHost.RTDataManager.MaxTemperatureValueTimeStamp);
                    // A null or empty rfo throws here; the catch below logs it, and the
                    // max-temperature subtest is then not added.
                    qImaxTemp.UpdateTestDesc(string.Format("Measured temperature is {0}°c at {1},Maximum Limit of RFO_{2} is 85°c", MaxOTemp, StaticHelpers.FormatTime(Maxtemptime), rfo[0]), -1);
                    ModuleHelperTPR.Map_TestResult_Timing(qImaxTemp, Maxtemptime, Maxtemptime);

                    testobj.AddTest(qImaxTemp);


                }
                else
                {
                    qIstate.UpdateTestResult(TestResult.INCONCLUSIVE);
                    qIstate.UpdateTestDesc("BSUT failed to enter Power transfer phase in 360khz, verify setup and rerun", -1);
                    testobj.AddTest(qIstate);
                }
            }
            catch (Exception ex)
            {
                // Logs any exception with the test id; subtests already added to testobj remain in
                // place.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return result;
        }

        #endregion Validation

    }
}
