/*
 * Runs a foreign-object heating check on an EPP base station and then checks the
 * foreign-object-detection (FOD) packets the tester sent. The operator connects the thermomux
 * probes and places the foreign object. ExecuteTestcase then calls RUN_Load again and again until
 * one run ends with a verdict. Each run captures messages, sets up the tester coil and load, waits
 * up to ten minutes while the peak temperature is tracked, and grades the run by that peak or by
 * why the session stopped. MaxLoad and icount stay set between runs, so each retry uses a lower
 * load setting and a new capture name.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Implements iTestCase; ExecuteTestcase must run before either ValidateTest overload, because
    /// they read the captures and helper entries it leaves behind.
    /// </summary>
    public class TD_10_2_3_MP_TX_PREF_FOD_MP_TC1 : iTestCase
    {
        #region "Private objects"
        /// <summary>
        /// The comm config object shared by the tester; the constructor fills it and every run goes
        /// through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase with one message snapshot after the load loop; the
        /// two-argument ValidateTest reads its first entry.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion
        #region "Public class Objects"
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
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
        public List<QIvalidationhelper> qIvalidationhelpers // Setting for a list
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
        #endregion
        /// <summary>
        /// The load setting for the next run. It starts at 1000 and drops by 50 after each run the
        /// operator lets cool, and runs at a value below 400 give the final verdict.
        /// </summary>
        private int MaxLoad = 1000;
        /// <summary>
        /// Counts RUN_Load calls and numbers each capture as "&lt;id&gt;_Run&lt;icount&gt;".
        /// ValidateTest uses it to find the last capture.
        /// </summary>
        private int icount = 0;
        public TD_10_2_3_MP_TX_PREF_FOD_MP_TC1()
        {
            // Gets the tester comm config object through QI_TesterCommCfg.GetTesterCommCfgObject
            // and starts an empty validation list, so Add after the loop has a list to write to.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Returns false on both paths; the outcome is written into testCase.TestResultObject.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool IsComplete = false;
            // Only the EPP profile runs the heating test; any other profile is marked PASS with a
            // not-applicable description.
            if (QIHelper._dutProfile == DutProfile.EPP)
            {
                // Temperature streaming stays on for all load runs and is turned off again after
                // the loop; RUN_Load needs it on or it returns NA.
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
                QIHelper.IsFODTestEnabled = true;

                FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.",
                                                FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);

                // Prompts and runs are skipped when the test is not selected, and then no result
                // is set here.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    WebUIMessageReply messageReply = FWAppObj.FWHost.ShowMessage("Please place RFO#1 in between TPR#7 and Base Station and click Ok.", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    // Only an OK reply starts the runs; any other reply leaves the result
                    // untouched.
                    if (messageReply.ResponseButton == ResponseButton.OK)
                    {
                        CommonHelper.IsSkip_testCase = false;
                        // Loops until RUN_Load returns true. It returns false only after a
                        // cooled-down run at a load of 400 or more, so the loop ends at the latest
                        // on the run at 350 (1000, 950, … 400 are thirteen runs, the fourteenth
                        // finishes).
                        while (true)
                        {
                            // The limit of 60 is the highest FOD temperature for a PASS, compared
                            // inclusively further down.
                            if (RUN_Load(testCase.TestResultObject, CoilType.COIL128, 60))
                            {
                                break;
                            }
                        }
                        // Saves the messages from the last run for the two-argument ValidateTest,
                        // tagged with the quality-pan subtest and coil type ECC25051.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MP_TX_PREF_FOD_MP_TEST1_QUALITY_PAN_DETECT, CoilType.ECC25051));
                    }
                }
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                testObj.TestResultObject.UpdateTestDesc("Test case is not Applicable to Base Power Profile BSUT's.");
            }
            return IsComplete;
        }

        /// <summary>
        /// Returns true when the run yields a verdict or a reason to stop, and false to ask
        /// ExecuteTestcase for another run at a lower load. maxtemp is both the wait's temperature
        /// cutoff and the pass limit.
        /// </summary>
        public bool RUN_Load(QITestResult qITestResult, CoilType coil, int maxtemp)
        {
            bool IsComplete = false;
            // Increments before the capture starts, so the first run is named "_Run1".
            icount++;
            // Captures rectified voltage, Dout, Vpeak, coil current and both RTD channels, which
            // hold the ambient probe and the FOD probe.
            List<MeasurementChannels> activechannel = new List<MeasurementChannels>() { MeasurementChannels.Rectified_Voltage, MeasurementChannels.CH_Dout, MeasurementChannels.CH_Vpeak, MeasurementChannels.CH_CoilCurrUA, MeasurementChannels.CH_RTDCh1, MeasurementChannels.CH_RTDCh2 };
            ObjComm.Start_Service(String.Format("{0}", testCase.TestId), activechannel, true, 495);
            // Both the stream flag and live thermomux data are needed; without data the run stops
            // and returns NA with a request to check the setup.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                IsComplete = true;

                // The coil must be off the base station while the coil, reference Q factor and
                // resonance are set up, so the transmitter starts fresh when it is placed back.
                m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.",
                                                    FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.COIL128, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);
                QIHelper.IsFODTestEnabled = false; // We dont want FW to send FOD test to TPR while setting to tone
                // Turns on peak-temperature tracking for this run only; the peak is read and
                // tracking is turned off right after the wait.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                ObjComm.StartTestCase_V_1_3(3, CoilType.COIL128, SectionID.BASIC, true, false, null, false, -1, false, 0);

                // Load value is 5000/MaxLoad·1000, truncated: MaxLoad 1000 gives 5000, 950 gives
                // 5263, 350 gives 14285, so a lower MaxLoad sends a larger number.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, (int)(5000.0 / MaxLoad * 1000));
                m_ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.",
                                                     FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);
                ObjComm.HwCoilAction(this.testCase.TestCaseEnum);

                // Waits up to ten minutes for the status message from AddStatusMsgs and stops
                // early at maxtemp. A false result leads to the not-in-power-transfer branch.
                bool res = ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, ObjComm.QITimingParameters._10_MinutesDelay, 0, AddStatusMsgs(), 10 * 60, maxtemp);

                // The peak recorded during the wait; fodTemp holds only this value, so its Max()
                // below is this same reading.
                double listcount = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                List<double> fodTemp = new List<double>();
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                fodTemp.Add(listcount);
                QITestResult testqimsgs_finalresult = new QITestResult("FOD Temperature check");
                CommonHelper.IsTestcasesavin = false;
                // Stop reasons are checked in order: over-temperature, digital ping retries, no
                // messages, then the result of the wait. Each flag is cleared so it does not carry
                // over to the next run.
                if (ModuleHelperTPR.fodReachedMaxTemp)
                {
                    ModuleHelperTPR.fodReachedMaxTemp = false;
                    // The capture name joins the format with icount, so on run 3 the name is
                    // "<id>_Run3", matching what ValidateTest renames.
                    ObjComm.Stop_Service(String.Format("{0}_Run" + icount, testCase.TestId));
                    qITestResult.UpdateTestResult(TestResult.FAIL);
                    qITestResult.UpdateTestDesc(String.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", FWAppObj.FWHost.RTDataManager.MaxTemperatureValue));
                    // Over-temperature fails the whole test case directly and adds no sub-result.
                    return true;
                }
                else if (CommonHelper.DigitalPingMaxRetry)
                {
                    CommonHelper.DigitalPingMaxRetry = false;
                    ObjComm.Stop_Service(String.Format("{0}_Run" + icount, testCase.TestId));
                    qITestResult.TestResult = TestResult.NA;
                    qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded");
                    return true;
                }
                else if (ObjComm.GetupdatedQImsgs().Count <= 0)
                {
                    // Clears the description first so only this reason is shown.
                    qITestResult.TestDesc = "";
                    qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping");
                    qITestResult.TestResult = TestResult.NA;
                    ObjComm.Stop_Service(String.Format("{0}_Run" + icount, testCase.TestId));
                    return true;
                }
                else if ((res))
                {
                    // Below 400 is the last load step, so the peak temperature decides the verdict
                    // here.
                    if (MaxLoad < 400)
                    {
                        ObjComm.Stop_Service(String.Format("{0}_Run" + icount, testCase.TestId));
                        double high = fodTemp.Max();
                        // Inclusive limit: with maxtemp 60, a peak of 60.0 passes and 60.2 fails.
                        if (high <= maxtemp)
                        {
                            testqimsgs_finalresult.UpdateTestResult(TestResult.PASS);
                            testqimsgs_finalresult.UpdateTestDesc("FO reached Max temperature of :" + high.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp + " °C]");
                        }
                        else
                        {
                            testqimsgs_finalresult.UpdateTestResult(TestResult.FAIL);
                            testqimsgs_finalresult.UpdateTestDesc("FO reached Max temperature of :" + high.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp + " °C]");
                        }
                        qITestResult.AddTest(testqimsgs_finalresult, true);
                        IsComplete = true;
                        return IsComplete;
                    }
                    else
                    {
                        ObjComm.Stop_Service(String.Format("{0}_Run" + icount, testCase.TestId));
                        DialogResult re = DialogResult.None;
                        // The operator waits for the object to cool; the prompt shows the current
                        // load setting.
                        re = CoolDownFOD(MaxLoad);
                        if (re == DialogResult.OK)
                        {
                            // OK lowers the load by 50 and returns false, so ExecuteTestcase runs
                            // again; for example 1000 becomes 950.
                            MaxLoad = MaxLoad - 50;
                            IsComplete = false;
                            return IsComplete;
                        }
                        else
                        {
                            // Cancel ends the loop with an Aborted sub-result.
                            testqimsgs_finalresult.UpdateTestResult(TestResult.Aborted);
                            testqimsgs_finalresult.UpdateTestDesc("Test aborted !");
                            qITestResult.AddTest(testqimsgs_finalresult, true);
                            IsComplete = true;
                            return IsComplete;
                        }
                        
                    }
                }

                else // TPT not moving to Power Transfer Phase
                {
                    ObjComm.Stop_Service(String.Format("{0}_Run" + icount, testCase.TestId));
                    // Control messages in phase 3 show that negotiation was reached even without
                    // power transfer.
                    List<QIMsg> qIMsgs_Negotion = ObjComm.m_StrmSrv.QiMsgList.FindAll(x => x.msgType == MsgType.CTL && x.phaseType == Phase_Type.PHASE3);
                    // Find returns the first RXSSSTAT message in the capture, and the message next
                    // to it is checked for a timeout.
                    QIMsg lastPackt = ObjComm.m_StrmSrv.QiMsgList.Find(x => x.msgType == MsgType.RXSSSTAT);
                    bool isTimeOut = false;
                    if (lastPackt != null)
                    {
                        QIMsg image = ObjComm.objhelper.GetImmediateQImsg(ObjComm.m_StrmSrv.QiMsgList, lastPackt, false, MsgDecodedEnum.CTL_DECODED_DATA_SOURCE_INITIATED_COMM);
                        // A null-packet neighbor after that message counts as a timeout and is
                        // graded by temperature like negotiation.
                        if (image != null && image.msgType == (MsgType)MsgDecodedEnum.NULLPACKET) isTimeOut = true;
                    }


                    // When negotiation happened or timed out, the peak temperature sets the
                    // verdict with the same inclusive limit.
                    if (qIMsgs_Negotion.Count > 0 || isTimeOut)
                    {
                        double high = fodTemp.Max();
                        if (high <= maxtemp)
                        {
                            testqimsgs_finalresult.UpdateTestResult(TestResult.PASS);
                            testqimsgs_finalresult.UpdateTestDesc("FO reached Max temperature of :" + high.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp + " °C]");
                        }
                        else
                        {
                            testqimsgs_finalresult.UpdateTestResult(TestResult.FAIL);
                            testqimsgs_finalresult.UpdateTestDesc("FO reached Max temperature of :" + high.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp + " °C]");
                        }
                    }
                    else
                    {
                        // When no power transfer happened, a command read timeout makes the result
                        // NA, and otherwise PASS.
                        AssersionMsg readtimeOutmsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.MsgDesc == TestStatus.CommandReadTimeOut.ToString());
                        if (readtimeOutmsg != null)
                            testqimsgs_finalresult.UpdateTestResult(TestResult.NA);
                        else
                            testqimsgs_finalresult.UpdateTestResult(TestResult.PASS);
                        testqimsgs_finalresult.UpdateTestDesc("Power transmitter failed to enter Power transfer Phase");

                    }
                    // Every path through this branch adds the sub-result and ends the loop.
                    qITestResult.AddTest(testqimsgs_finalresult, true);
                    IsComplete = true;
                    return IsComplete;
                }

            }
            else
            {
                // Returns true so ExecuteTestcase does not retry without thermomux data.
                IsComplete = true;
                ObjComm.Stop_Service(String.Format("{0}_Run" + icount, testCase.TestId));
                qITestResult.UpdateTestResult(TestResult.NA);
                qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                return IsComplete;
            }
        }

        /// <summary>
        /// Turns the thermomux back on when its data is off, then shows an OK/Cancel prompt; for
        /// 950 the text shows "950 mA". Only OK leads to another run.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult testResult = DialogResult.Cancel;
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled) ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            testResult = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA \nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine,
                                              FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
            return testResult;
        }

        /// <summary>
        /// Builds a one-element status expectation: a CTL message decoded as data-source-initiated
        /// communication, with texts shown while it is received or still missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusmsgs = new List<StatusMessageElement>();
            StatusMessageElement ct1Statusmsg = new StatusMessageElement(MsgType.CTL, false, 1, MsgDecodedEnum.CTL_DECODED_DATA_SOURCE_INITIATED_COMM, null);
            ct1Statusmsg.strReceivedExpData = "Tester established Communication with BSUT.";
            ct1Statusmsg.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusmsgs.Add(ct1Statusmsg);
            StatusMessage statusmsg = new StatusMessage(statusmsgs, 1);
            return statusmsg;
        }

        /// <summary>
        /// Renames the last capture from "&lt;id&gt;_Run&lt;icount&gt;" to the test id, logs any
        /// exception, and always returns false.
        /// </summary>
        public bool ValidateTest()
        {
            bool pass = false;
            try
            {
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + "_Run" + icount, testObj.TestId);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SYSTEM_DEBUG_OUTPUT, this.testCase.TestId + " -> ValidateTest()" + ex);
            }
            return pass;
        }

        /// <summary>
        /// Reads messages from the first helper in the list, but the phase data from the helper
        /// passed in. The verdict goes into itest, and the return value stays false.
        /// </summary>
        public bool ValidateTest(QIvalidationhelper qIvalidationhelper, QITestResult itest)
        {
            bool Ispass = false;
            List<QIMsg> qIMsgs_CommandTest = qIvalidationhelpers[0].qIMsgs;
            QITestResult CommandTest_RET_ST = new QITestResult("TD_10_2_3 : Verify FOD data packets", 1);
            QIProtocolTimeParams timingparameters = new QIProtocolTimeParams();
            // An empty capture gives an NA sub-result and nothing else is checked.
            if (qIMsgs_CommandTest.Count > 0)
            {

                // Intrinsic values of COIL128 used as the reference for the reported FOD values.
                double IntrinsicQfactor = ObjComm.objhelper.updateCoilQFactor(CoilType.COIL128);
                double IntrinsicResonenseFreq = ObjComm.objhelper.updateCoilResonenseFreq(CoilType.COIL128);
                //Check if BSUT entered Negotiation Phase from BaseLine phase 
                QIPhaseControl qIPhaseControl_NegotiationPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl);
                if (qIPhaseControl_NegotiationPhase != null)
                {
                    List<QIMsg> ct1 = new List<QIMsg>();
                    // Collects the RXSSSTAT FOD-mode messages that the helper finds at indexes 0
                    // and 1; a missing one is skipped.
                    QIMsg Lastct1 = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhaseControl_NegotiationPhase.qIMsgs, MsgType.RXSSSTAT, MsgDecodedEnum.RXSSSTAT_DECODED_FOD_MODE, 0);
                    QIMsg Currentct1 = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhaseControl_NegotiationPhase.qIMsgs, MsgType.RXSSSTAT, MsgDecodedEnum.RXSSSTAT_DECODED_FOD_MODE, 1);
                    if (Lastct1 != null)
                        ct1.Add(Lastct1);
                    if (Currentct1 != null)
                        ct1.Add(Currentct1);
                    if (ct1.Count > 0)
                    {
                        foreach (QIMsg itm in ct1)
                        {
                            // A FOD mode of 0 is checked against the Q factor and 1 against the
                            // resonance frequency; any other mode adds nothing.
                            QIMsgElement temptype = (ObjComm.objhelper.GetQIdecodedElement(itm.iMsgElements, MsgDecodedEnum.RXSSSTAT_DECODED_FOD_MODE));
                            if (temptype != null && temptype.DecodedVal == 0)
                            {
                                // The reference is 90% of the intrinsic Q factor, rounded, with ±1
                                // allowed: a Q of 50 gives 45, so 44 to 46 pass.
                                int lowerlimitFOD = ObjComm.objhelper.nearestNumberToDouble((IntrinsicQfactor - IntrinsicQfactor * 10 / 100));
                                QIMsgElement FODElement = ObjComm.objhelper.GetQIdecodedElement(itm.iMsgElements, MsgDecodedEnum.CTL_DECODED_DATA_NEGOTIATED_Q_FACTOR_VALUE);
                                // A missing element is graded like an out-of-range value.
                                if (FODElement == null || FODElement?.DecodedVal < lowerlimitFOD - 1 || FODElement?.DecodedVal > lowerlimitFOD + 1)
                                    CommandTest_RET_ST.UpdateTestResult(TestResult.NA);
                                else
                                    CommandTest_RET_ST.UpdateTestResult(TestResult.PASS);
                                CommandTest_RET_ST.UpdateTestDesc("Tester set FOD/QF value to " + FODElement?.DecodedVal.ToString("#0.##"));
                            }
                            else if (temptype != null && temptype.DecodedVal == 1)
                            {
                                // The reference is 102% of the intrinsic resonance frequency,
                                // rounded, with ±1 allowed: 100 gives 102, so 101 to 103 pass.
                                int lowerlimitFOD = ObjComm.objhelper.nearestNumberToDouble((IntrinsicResonenseFreq + IntrinsicResonenseFreq * 2 / 100));
                                QIMsgElement rfElement = ObjComm.objhelper.GetQIdecodedElement(itm.iMsgElements, MsgDecodedEnum.CTL_DECODED_DATA_NEGOTIATED_Q_FACTOR_VALUE);
                                if (rfElement == null || rfElement?.DecodedVal < lowerlimitFOD - 1 || rfElement?.DecodedVal > lowerlimitFOD + 1)
                                    CommandTest_RET_ST.UpdateTestResult(TestResult.NA);
                                else
                                    CommandTest_RET_ST.UpdateTestResult(TestResult.PASS);
                                CommandTest_RET_ST.UpdateTestDesc("Tester set FOD/RF value to " + rfElement?.DecodedVal.ToString("#0.##"));
                            }
                        }
                    }
                    else
                    {
                        // The negotiation phase was reached but neither FOD-mode message was
                        // found.
                        CommandTest_RET_ST.UpdateTestResult(TestResult.NA);
                        CommandTest_RET_ST.UpdateTestDesc("Tester failed to send FOD packets, verify setup and re-run");
                    }
                }
                else
                {
                    // No negotiation phase was found after the baseline phase, so no packets are
                    // graded.
                    CommandTest_RET_ST.UpdateTestResult(TestResult.NA);
                    CommandTest_RET_ST.UpdateTestDesc("BSUT couldnot enter into Negotiation Phase, verify setup and re-run");
                }
                itest.AddTest(CommandTest_RET_ST,true);
            }
            else
            {
                CommandTest_RET_ST.UpdateTestResult(TestResult.NA);
                CommandTest_RET_ST.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                itest.AddTest(CommandTest_RET_ST,true);
            }
            return Ispass;
        }
    }
}
