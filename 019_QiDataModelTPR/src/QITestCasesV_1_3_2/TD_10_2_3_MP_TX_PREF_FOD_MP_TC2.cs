/*
 * Runs a foreign-object temperature test for an MP-profile base station that uses the thermomux
 * temperature stream. ExecuteTestcase prompts for setup and calls RUN_Load repeatedly until it
 * returns true. Each RUN_Load call starts a capture, sets up the tester coil, reference FOD values
 * and load, waits for messages, and then grades the peak temperature or how far negotiation got.
 * The MaxLoad and icount fields carry over between runs: a confirmed cool-down lowers MaxLoad by
 * 50 for the next run, and icount gives each capture a unique name. ValidateTest later renames the
 * last capture and checks the reported FOD Q-factor and resonance-frequency values against the
 * coil's expected ones.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;
using QiDataResultsModel;
using System.Windows.Forms;
using AppFrameWork;
using LordeLix;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    public class TD_10_2_3_MP_TX_PREF_FOD_MP_TC2 : iTestCase
    {
        QI_TesterCommCfg m_ObjComm = null;        
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        private QiDataResultsModel.TestCaseDetails testObj = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Load setting carried across runs; it starts at 1000 and drops by 50 after each cool-down
        /// that is confirmed with OK. RUN_Load turns it into the full-load resistance argument, and
        /// it is the value shown as the cut-off in CoolDownFOD.
        /// </summary>
        int MaxLoad = 1000;
        /// <summary>
        /// Counts RUN_Load calls. Each run's capture is stopped under the name TestId + "_Run" +
        /// icount, and ValidateTest() renames the capture from the last run.
        /// </summary>
        int icount = 0;
        public TD_10_2_3_MP_TX_PREF_FOD_MP_TC2()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);           
            _qivalidation = new List<QIvalidationhelper>();
        }
       

        public bool ExecuteTestcase()
        {
            bool i = false;
            // Only the BSUT_Profile_MP_Ax4W profile runs the test. Any other profile is recorded
            // as PASS with a not-applicable description, and no hardware is touched.
            if (QIHelper._dutProfile == DutProfile.BSUT_Profile_MP_Ax4W)
            {
                //turn temperature stream on
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
                // RUN_Load sets this flag back to false just before it starts the tester test
                // case.
                QIHelper.IsFODTestEnabled = true;
                int k1 = 0;              
                DialogResult result = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.",
                    FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
                // If the case is not selected, the only effect is that the temperature stream is
                // switched on and then off again.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    WebUIMessageReply response = FWAppObj.FWHost.ShowMessage("Please place 2.0mm Spacer in between TPR#7 coil and RFO#1 and click Ok.",
                        "", "", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                    if (response.ResponseButton == ResponseButton.OK)
                    {
                        //Preparations Done, Lets Start the Test case
                        CommonHelper.IsSkip_testCase = false;
                        // RUN_Load returns false only on one path: a cool-down dialog answered
                        // with OK after MaxLoad was lowered. Every other outcome, including
                        // failures, returns true and ends this loop.
                        while (true)
                        {
                            if (RUN_Load(testCase.TestResultObject, CoilType.MA12, 60))
                                break;
                        }
                        // The messages captured over all runs are stored with subtest
                        // TD_MP_EADISC_2. ValidateTest reads this entry as index 0 of
                        // qIvalidationhelpers.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TD_MP_EADISC_2, CoilType.MA1));
                    }
                }
               

                //turn off temperature stream
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
            }
            else
            {
                // In this branch the temperature stream is never enabled, so it does not need to
                // be turned off.
                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                testObj.TestResultObject.UpdateTestDesc("Test case is not Applicable to Base Power Profile BSUT's.",-1);
            }
            return i;
        }

        /// <summary>
        /// Performs one capture run and records its outcome on qITestResult. maxtemp is the
        /// temperature limit in °C that is passed to the wait routine and used to grade the peak.
        /// The return value tells ExecuteTestcase whether to stop looping; false means run again
        /// with the lowered MaxLoad.
        /// </summary>
        public bool RUN_Load(QITestResult qITestResult, CoilType coil, int maxtemp)
        {
            bool flag = false;
            icount += 1;
            // Channels recorded during the run: input current, voltage and power, digital-ping
            // received power, and rectified voltage and current.
            List<MeasurementChannels> lstMC = new List<MeasurementChannels>() { MeasurementChannels.Iinput, MeasurementChannels.Vinput, MeasurementChannels.PIN, MeasurementChannels.PRX_DPING, MeasurementChannels.Rectified_Voltage, MeasurementChannels.Rectified_Current };
            ObjComm.Start_Service(testCase.TestId, lstMC, true, 495);
            // The stream must be switched on and temperature data must also be arriving. If either
            // is missing, the outer else fails the case with a setup message and returns true.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                flag = true;
                // The coil is taken off before the tester is reconfigured, and it is put back only
                // after the load is set.
                m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);


                // Setup order: clear the previous case, select the MA12 coil, set the reference
                // Q-factor and resonance-frequency options, enable peak-temperature tracking, then
                // start the test case.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.MA12, true);

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);
                QIHelper.IsFODTestEnabled = false;
                // Peak tracking is on only for the duration of this run. It is read and switched
                // off again right after the wait returns.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                ObjComm.StartTestCase_V_1_3(3, CoilType.MA12, SectionID.MA12);

                // Resistance argument = (5000 / MaxLoad) * 1000, truncated to int. MaxLoad 1000
                // gives 5000, and MaxLoad 950 gives 5263 (5.263… × 1000). Lowering MaxLoad
                // therefore raises the value passed.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, (int)((5000d / MaxLoad) * 1000d));
                //Place the coil after setting up tester
                m_ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);
                ObjComm.HwCoilAction(testCase.TestCaseEnum);
                // Waits for valid messages for up to the ten-minute delay. It uses the phase
                // status from AddStatusMsgs and the maxtemp limit. res selects which grading
                // branch runs below.
                bool res = ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, ObjComm.QITimingParameters._10_MinutesDelay, 0, AddStatusMsgs(), 600, maxtemp);
                // The list only ever holds this one peak reading, so the Max() calls below simply
                // return it.
                double maxtempvalue = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                List<double> lstTemperatureValues = new List<double>();
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                lstTemperatureValues.Add(maxtempvalue);
                QITestResult qITestResult1 = new QITestResult("FOD Temperature check");
                CommonHelper.IsTestcasesavin = false;
                // These shared flags are set outside this method. Each one is cleared here so that
                // the next run does not see it. Both branches stop the capture and return true
                // before any temperature grading.
                if (ModuleHelperTPR.fodReachedMaxTemp)
                {
                    ModuleHelperTPR.fodReachedMaxTemp = false;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                    qITestResult.UpdateTestResult(TestResult.TestAbortedByFailure);
                    qITestResult.UpdateTestDesc($"Tester Force stopped Testcase due to reading high temperature ({FWAppObj.FWHost.RTDataManager.MaxTemperatureValue}°C)",-1);
                    return true;
                }
                else if (CommonHelper.DigitalPingMaxRetry)
                {
                    CommonHelper.DigitalPingMaxRetry = false;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                    qITestResult.TestResult = TestResult.NA;
                    qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded",-1);
                    return true;
                }
                // If no QI messages were captured at all, the BSUT is taken to have never started
                // a digital ping, and the case fails.
                if (ObjComm.GetupdatedQImsgs().Count <= 0)
                {
                    qITestResult.TestDesc = "";
                    qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping",-1);
                    qITestResult.TestResult = TestResult.FAIL;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                    return true;
                }
                else if (res)
                {
                    // When res is true, the temperature is graded only once MaxLoad has dropped
                    // below 400. Starting from 1000 in steps of 50, the first such run uses 350,
                    // after 13 OK confirmations. Above 400 the run ends with a cool-down prompt
                    // instead.
                    if (MaxLoad < 400)
                    {
                        ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                        double maxtemp1 = lstTemperatureValues.Max();
                        // The peak passes when it is at or below the limit. With limit 60, a peak
                        // of 58.2 passes and a peak of 61 is recorded as TestAbortedByFailure.
                        if (maxtemp1 <= maxtemp)
                        {
                            qITestResult1.UpdateTestResult(TestResult.PASS);
                            qITestResult1.UpdateTestDesc("FO reached Max temperature of :" + maxtemp1.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp + " °C]",-1);
                        }
                        else
                        {
                            qITestResult1.UpdateTestResult(TestResult.TestAbortedByFailure);
                            qITestResult1.UpdateTestDesc("FO reached Max temperature of :" + maxtemp1.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp + " °C]",-1);
                        }

                        qITestResult.AddTest(qITestResult1, true);
                        flag = true;
                    }
                    else
                    {
                        ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                        DialogResult result = DialogResult.None;
                        // Cancel records the sub-result as SKIPPED and ends the loop. OK lowers
                        // MaxLoad and returns false, so ExecuteTestcase runs another load step.
                        result = CoolDownFOD(MaxLoad);
                        if (result == DialogResult.OK)
                        {
                            MaxLoad = MaxLoad - 50;
                            flag = false;
                        }
                        else
                        {
                            qITestResult1.UpdateTestResult(TestResult.SKIPPED);
                            qITestResult1.UpdateTestDesc("Test aborted !",-1);
                            qITestResult.AddTest(qITestResult1, true);
                            flag = true;
                        }

                    }
                }
                else
                {
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                    // When res is false, the run still counts as having reached negotiation in
                    // either of two cases: any MP_NEGO phase message was captured, or the first
                    // FOD packet in the list is immediately answered by a NAK.
                    List<QIMsg> qIMsgs = ObjComm.m_StrmSrv.QiMsgList.FindAll(x => x.msgType == MsgType.Phase && x.phaseType == Phase_Type.MP_NEGO);
                    QIMsg qIMsg = ObjComm.m_StrmSrv.QiMsgList.Find(x => x.msgType == MsgType.FOD_walkin_1n8);
                    bool found = false;
                    if (qIMsg != null)
                    {
                        QIMsg nakmsg = ObjComm.objhelper.GetImmediateQImsg(ObjComm.m_StrmSrv.QiMsgList, qIMsg, false, MsgDecodedEnum.AirFlux);
                        if (nakmsg != null)
                            if (nakmsg.msgType == MsgType.NAK)
                                found = true;
                    }
                    // If negotiation was reached, the peak temperature is graded against maxtemp
                    // in the same way as the low-load branch.
                    if (qIMsgs.Count > 0 || found)
                    {
                        double maxtemp1 = lstTemperatureValues.Max();
                        if (maxtemp1 <= maxtemp)
                        {
                            qITestResult1.UpdateTestResult(TestResult.PASS);
                            qITestResult1.UpdateTestDesc("FO reached Max temperature of :" + maxtemp1.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp + " °C]",-1);
                        }
                        else
                        {
                            qITestResult1.UpdateTestResult(TestResult.TestAbortedByFailure);
                            qITestResult1.UpdateTestDesc("FO reached Max temperature of :" + maxtemp1.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp + " °C]",-1);
                        }

                    }
                    else
                    {
                        // If negotiation was not reached, the result depends only on whether a
                        // FAIL_Neg_not_completed status message exists: FAIL if it does, PASS if
                        // not. The description is the same either way.
                        var datafound = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.MsgDesc == TestStatus.FAIL_Neg_not_completed.ToString());
                        if (datafound != null)
                            qITestResult1.UpdateTestResult(TestResult.FAIL);
                        else
                            qITestResult1.UpdateTestResult(TestResult.PASS);
                        qITestResult1.UpdateTestDesc("Power transmitter failed to enter Power transfer Phase",-1);


                    }
                    // Every res-false case adds exactly one temperature or negotiation sub-result
                    // and ends the loop.
                    qITestResult.AddTest(qITestResult1, true);
                    flag = true;
                }
            }
            else
            {
                flag = true;
                ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                qITestResult.UpdateTestResult(TestResult.FAIL);
                qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.",-1);
            }
            return flag;
        }

        /// <summary>
        /// Makes sure the thermomux is configured, then asks the user to wait for the FOD to return
        /// to ambient temperature. The displayed cut-off is the current MaxLoad value with a "mA"
        /// suffix. The reply decides whether RUN_Load lowers the load or skips the case.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult TempRespons = DialogResult.Cancel;
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            // The dialog result is returned to RUN_Load unchanged. Only OK leads to another run.
            TempRespons = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA " +
                "\nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
            return TempRespons;
        }
        /// <summary>
        /// Builds the status description for the message wait. It has a single element that tracks
        /// a Phase message, with one text for when communication is established and another for
        /// when the coil needs adjusting.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.Phase, false, 1, MsgDecodedEnum.AirFlux);
            statusMessageElement.strReceivedExpData = "Tester established Communication with BSUT.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessageElements.Add(statusMessageElement);
            return new StatusMessage(statusMessageElements, 1);
        }
        /// <summary>
        /// Renames the capture from the last RUN_Load call (TestId_RunN) to the plain TestId. Any
        /// exception is logged and not rethrown, and the method returns false.
        /// </summary>
        public bool ValidateTest()
        {
            bool i = false;
            try
            {
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + "_Run" + icount.ToString(), testObj.TestId);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex?.ToString());
            }
            return i;

        }

        /// <summary>
        /// The message count comes from the first stored helper entry, while the phase lookup uses
        /// the helper passed in. qIvalidationhelpers must already hold the entry added by
        /// ExecuteTestcase, otherwise indexing it throws.
        /// </summary>
        public bool ValidateTest(QIvalidationhelper qIvalidationhelper, QITestResult itest)
        {
            bool i = false;
            List<QIMsg> qIMsgs = qIvalidationhelpers[0].qIMsgs;
            QITestResult qITestResult = new QITestResult("TD_10_2_3 : Verify FOD data packets");
            QIProtocolTimeParams qIProtocolComplianceTimeParams = new QIProtocolTimeParams();
            if (qIMsgs.Count > 0)
            {

                // Expected Q-factor and resonance frequency of the MA12 coil, used below as the
                // reference for the values the tester reported.
                double QFactor = ObjComm.objhelper.updateCoilQFactor(CoilType.MA12);
                double Resonenefreq = ObjComm.objhelper.updateCoilResonenseFreq(CoilType.MA12);
                // If no MP_NEGO phase is found, both FOD checks are skipped, and the sub-result
                // fails with a message that negotiation was not entered.
                QIPhaseControl qIPhaseControl1 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.MP_NEGO);
                if (qIPhaseControl1 != null)
                {
                    List<QIMsg> qIMsgs1 = new List<QIMsg>();
                    // The last FOD packets with index 0 and 1 are fetched from the MP negotiation
                    // phase. They are matched by their decoded FodQualityFactor field, 0 for the
                    // Q-factor packet and 1 for the resonance-frequency packet.
                    QIMsg FodQF = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhaseControl1.qIMsgs, MsgType.FOD_walkin_1n8, MsgDecodedEnum.FodQualityFactor, 0, -1);
                    QIMsg FODRf = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhaseControl1.qIMsgs, MsgType.FOD_walkin_1n8, MsgDecodedEnum.FodQualityFactor, 1, -1);

                    if (FodQF != null)
                    {
                        qIMsgs1.Add(FodQF);
                    }
                    if (FODRf != null)
                    {
                        qIMsgs1.Add(FODRf);
                    }
                    // If neither FOD packet is found, the sub-result fails as not sent.
                    if (qIMsgs1.Count > 0)
                    {
                        foreach (QIMsg item in qIMsgs1)
                        {
                            QIMsgElement qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.FodQualityFactor);
                            if (qIMsgElement != null)
                            {
                                // Index 0 is the Q-factor packet. Its CurrentProp must lie within
                                // ±1 of the rounded value 90% of QFactor. For example, with
                                // QFactor 50 the argument is 45; if that rounds to 45, values from
                                // 44 to 46 pass.
                                if (qIMsgElement.DecodedVal == 0)
                                {
                                    int min = ObjComm.objhelper.nearestNumberToDouble(((QFactor) - ((QFactor * 10) / 100)));
                                    QIMsgElement currentprop = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.CurrentProp);
                                    // If CurrentProp is missing, the packet is marked failed.
                                    if (currentprop == null || currentprop.DecodedVal < (min - 1) || currentprop.DecodedVal > (min + 1))
                                        qITestResult.UpdateTestResult(TestResult.FAIL);
                                    else
                                        qITestResult.UpdateTestResult(TestResult.PASS);
                                    // Both packets update the same sub-result and each appends its
                                    // own description line. The Q-factor packet is processed first
                                    // because it was added to the list first.
                                    qITestResult.UpdateTestDesc("Tester set FOD/QF value to " + (currentprop == null ? "not found" : currentprop.DecodedVal.ToString("#0.##")),-1);
                                    continue;
                                }
                                else if (qIMsgElement.DecodedVal == 1)
                                {
                                    // Index 1 is the resonance-frequency packet. It must lie
                                    // within ±1 of the rounded value 102% of the expected
                                    // frequency. For example, 100 gives 102, so values from 101 to
                                    // 103 pass.
                                    int Resonenefreqto = ObjComm.objhelper.nearestNumberToDouble(((Resonenefreq) + ((Resonenefreq * 2) / 100)));
                                    QIMsgElement currentprop = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.CurrentProp);

                                    if (currentprop == null || currentprop.DecodedVal < (Resonenefreqto - 1) || currentprop.DecodedVal > (Resonenefreqto + 1))
                                        qITestResult.UpdateTestResult(TestResult.FAIL);
                                    else
                                        qITestResult.UpdateTestResult(TestResult.PASS);
                                    qITestResult.UpdateTestDesc("Tester set FOD/RF value to " + (currentprop == null ? "not found" : currentprop.DecodedVal.ToString("#0.##")),-1);
                                    continue;
                                }

                            }

                        }
                        ;

                    }
                    else
                    {
                        qITestResult.UpdateTestResult(TestResult.FAIL);
                        qITestResult.UpdateTestDesc("Tester failed to send FOD packets, verify setup and re-run",-1);
                    }

                }
                else
                {
                    qITestResult.UpdateTestResult(TestResult.FAIL);
                    qITestResult.UpdateTestDesc("BSUT couldnot enter into Negotiation Phase, verify setup and re-run",-1);
                }
                // The FOD sub-result is attached to the caller's result on every path where
                // messages were captured.
                itest.AddTest(qITestResult, true);
            }
            else
            {
                // If the stored entry holds no messages, the sub-result fails, and none of the
                // coil or phase lookups run.
                qITestResult.UpdateTestResult(TestResult.FAIL);
                qITestResult.UpdateTestDesc("Could not capture complete messages, verify setup and re-run",-1);
                itest.AddTest(qITestResult, true);
            }
            return i;
        }
    }

}
