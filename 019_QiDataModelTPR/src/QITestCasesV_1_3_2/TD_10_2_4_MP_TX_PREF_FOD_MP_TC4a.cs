/*
 * Runs a foreign-object heating test for an EPP base station. The operator places a reference
 * foreign object with the receiver coil, the tester drives a load while the thermomux tracks the
 * peak temperature, and the run is graded against a temperature limit. ExecuteTestcase calls
 * RUN_Load repeatedly. When a FOD report arrives at a load of 400 or more, RUN_Load asks for a
 * cool-down, lowers MaxLoad by 50 and returns false, so the loop runs again with a larger
 * load-resistance value. icount gives each run's capture its own name, and ValidateTest() renames
 * the last one. The two-argument ValidateTest later checks the messages stored in
 * qIvalidationhelpers for the reference Q and resonance values the tester sent during negotiation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;
using LordeLix;


namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// MaxLoad and icount persist between RUN_Load calls, so the retry state lives in this instance
    /// for the whole execution.
    /// </summary>
    public class TD_10_2_4_MP_TX_PREF_FOD_MP_TC4a : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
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
        /// Load level, which CoolDownFOD shows to the operator in mA. ExecuteTestcase overwrites
        /// this default before the first run, and RUN_Load lowers it by 50 after each accepted
        /// cool-down. Once it drops below 400, a FOD report is graded instead of retried.
        /// </summary>
        double MaxLoad = 1250;
        /// <summary>
        /// Run counter, incremented at the start of every RUN_Load call. Run n is stopped as
        /// TestId_Run plus n, and ValidateTest() renames the capture of the last run.
        /// </summary>
        int icount = 0;

        /// <summary>
        /// Takes the shared tester communication object and starts with an empty validation list,
        /// which ExecuteTestcase fills after the runs.
        /// </summary>
        public TD_10_2_4_MP_TX_PREF_FOD_MP_TC4a()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Returns false on every path; the outcome is written into testCase.TestResultObject
        /// instead.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool exectestcase = false;
            if (QIHelper._dutProfile == DutProfile.EPP)
            {
                // RUN_Load needs this flag together with TemperatureDataEnabled; without it every
                // run falls into the thermomux failure branch. It is switched off again when the
                // EPP path ends.
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
                int stepcount = 0;
                var msgRes = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
                // An unselected test case only sees the probe prompt and does not run.
                if (testCase.TestResultObject.m_IsSelected == true)
                {
                    var s1 = FWAppObj.FWHost.ShowMessage("Please place RFO#1 off center in between TPR#MP3 and Base Station and click Ok.", "", "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                    if (s1.ResponseButton == AppFrameWork.ResponseButton.OK)
                    {
                        // Worked example: taking PotentialPowerValue as 15.0, this gives 15000,
                        // then 1.25, then 1250, the same as the field's default.
                        MaxLoad = QIHelper.PotentialPowerValue * 1000 / 12000 * 1000;
                        CommonHelper.IsSkip_testCase = false;
                        // RUN_Load returns false only after a FOD report at a load of 400 or more
                        // and an OK on the cool-down prompt; every other outcome returns true and
                        // ends the loop. Starting at 1250, the load steps through 1250, 1200 and
                        // so on down to 400 and then 350. The run at 350 grades the temperature
                        // instead of prompting again, so at most 19 runs occur from that start.
                        while (true)
                        {
                            if (RUN_Load(testCase.TestResultObject, CoilType.RFO_1, 60))
                            {
                                break;
                            }
                        }
                        // Added after the loop, so it holds the messages ObjComm has after the
                        // last run. The two-argument ValidateTest reads the first entry of this
                        // list.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ALLSubtests, CoilType.BSUT_Coil));
                        // Turns off the MP and GP SRQ settings that each RUN_Load enabled before
                        // starting its test case.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(false, (byte)QIHelper.PotentialPowerValue);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(false, (byte)QIHelper.PotentialPowerValue);

                    }
                }
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
            }
            else
            {
                // Any profile other than EPP is recorded as not applicable without running.
                testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                testObj.TestResultObject.UpdateTestDesc("Test case is not Applicable to Base Power Profile BSUT's.");
            } return exectestcase;
        }

        /// <summary>
        /// Performs one run and returns true once a final result has been written into
        /// qITestResult, or false when the caller should repeat with the lowered MaxLoad. maxtemp
        /// is handed to the message wait and is also the pass limit for the peak temperature.
        /// </summary>
        public bool RUN_Load(QITestResult qITestResult, CoilType coil, int maxtemp)
        {
            bool qucikstop = false;
            icount++;
            List<MeasurementChannels> listmeascs = new List<MeasurementChannels>() { MeasurementChannels.Coil_Temperature, MeasurementChannels.Surface1_Temperature, MeasurementChannels.Surface2_Temperature, MeasurementChannels.Surface3_Temperature, MeasurementChannels.Channel11, MeasurementChannels.Channel12 };
            ObjComm.Start_Service(testCase.TestId, listmeascs, true, 495);

            // Hardware setup runs only while the temperature stream is enabled and data is
            // arriving. Otherwise the run fails at once with the thermomux message and returns
            // true, so the loop ends instead of retrying.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                qucikstop = true;
                // The coil stays off the base station while the tester is configured. The prompt
                // to place it, together with the FOD, comes only after configuration and just
                // before the coil-presence action.
                m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.RFO_1, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);

                QIHelper.IsFODTestEnabled = false;
                // Peak tracking is switched on here and switched off right after
                // MaxTemperatureValue is read, so the peak spans this run's configuration and the
                // FOD wait.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.SetPotentialPower((byte)QIHelper.PotentialPowerValue);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(true, (byte)QIHelper.PotentialPowerValue);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(true, (byte)QIHelper.PotentialPowerValue);

                ObjComm.StartTestCase_V_1_3(4, CoilType.RFO_1, SectionID.TD_8_X, true);
                // Three thresholds, paired by position with three offsets.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int>() { 335, 500, 750 }, new List<double>() { 0.0, -0.3, -0.3 });
                // Worked example: a MaxLoad of 1250 gives 12000 / 1250 = 9.6, which becomes 9600.
                // After one cool-down, 1200 gives 10, which becomes 10000.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, (int)((12000 / MaxLoad) * 1000));
                m_ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);
                //add coil presence actions for BSUT coil//
                ObjComm.HwCoilAction(testCase.TestCaseEnum);
                //add coil presence actions for BSUT coil//
                bool isFODMsgRecerived = false;

                // Its result counts only after the temperature-cutoff, digital-ping and no-message
                // checks below have not decided the outcome.
                isFODMsgRecerived = ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, ObjComm.QITimingParameters._10_MinutesDelay, 0, AddStatusMsgs(),600, maxtemp);
                // tempmsgs only ever holds this one value, so the Max calls below return it
                // unchanged.
                double maxvalue = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                List<double> tempmsgs = new List<double>();
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                tempmsgs.Add(maxvalue);
                QITestResult tresult = new QITestResult("FOD Temperature check");
                CommonHelper.IsTestcasesavin = false;
                // Outcomes are checked in a fixed order: temperature cutoff, digital ping retries,
                // no QI messages, FOD report, then the rest. Each of the two flags is reset before
                // returning so the next run does not inherit it.
                if (ModuleHelperTPR.fodReachedMaxTemp)
                {
                    ModuleHelperTPR.fodReachedMaxTemp = false;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);
                    qITestResult.UpdateTestResult(TestResult.CONDITIONAL_PASS);
                    qITestResult.UpdateTestDesc("Tester Force stopped Testcase due to reading high temperature (" + FWAppObj.FWHost.RTDataManager.MaxTemperatureValue + "°C)");
                    return true;
                }
                else if (CommonHelper.DigitalPingMaxRetry)
                {
                    CommonHelper.DigitalPingMaxRetry = false;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);
                    qITestResult.TestResult = TestResult.NA;
                    qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded");
                    return true;
                }

                else if (ObjComm.GetupdatedQImsgs().Count == 0)
                {
                    // An empty message list means the BSUT never started digital ping. The
                    // description is set to empty first so this text stands on its own.
                    qITestResult.TestDesc = "";
                    qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping");
                    qITestResult.TestResult = TestResult.FAIL;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);
                    return true;
                }
                else if (isFODMsgRecerived)
                {
                    // Below 400 the load is not lowered any further, so this run is graded on the
                    // peak temperature. For example, with maxtemp 60 a peak of 58.2 gives PASS and
                    // a peak of 61 gives CONDITIONAL_PASS.
                    if (MaxLoad < 400)
                    {
                        ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);
                        var fodmaxTemp = tempmsgs.Max();
                        if (fodmaxTemp <= maxtemp)
                        {
                            tresult.UpdateTestResult(TestResult.PASS);
                            tresult.UpdateTestDesc("FO reached Max temperature of :" + fodmaxTemp.ToString("##.###") + " °C," + " Spec Limit is [ <" + maxtemp + " °C]");
                        }
                        else
                        {
                            tresult.UpdateTestResult(TestResult.CONDITIONAL_PASS);
                            tresult.UpdateTestDesc("FO reached Max temperature of :" + fodmaxTemp.ToString("##.###") + " °C ," + " Spec Limit is [ <" + maxtemp + " °C]");
                        }
                        qITestResult.AddTest(tresult, true);
                        qucikstop = true;
                        return qucikstop;
                    }
                    else
                    {
                        ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);
                        DialogResult cdfod = DialogResult.None;
                        // OK means the object has cooled. The load drops by 50, for example from
                        // 1250 to 1200, and returning false makes ExecuteTestcase call RUN_Load
                        // again. Cancel records an Aborted sub-result and ends the loop.
                        cdfod = CoolDownFOD(MaxLoad);
                        if (cdfod == DialogResult.OK)
                        {
                            MaxLoad = MaxLoad - 50;
                            qucikstop = false;
                            return qucikstop;
                        }
                        else
                        {
                            tresult.UpdateTestResult(TestResult.Aborted);
                            tresult.UpdateTestDesc("Test aborted !");
                            qITestResult.AddTest(tresult, true);
                            qucikstop = true;
                            return qucikstop;
                        }

                    }
                }
                else
                {
                    // No FOD report arrived. The run still counts as reaching power transfer if
                    // the transmitter sent a SessionParametersNegotiation message, or if
                    // GetImmediateQImsg finds a ReceiverStatusPkt as the message for the first
                    // General_Request.
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);
                    var session_param_negotiation_msg_id = ObjComm.m_StrmSrv.QiMsgList.FindAll(x => x.msgType == MsgType.SessionParametersNegotiation && x.phaseType == Phase_Type.Power_Transmitter);
                    var isFODTestEnabled = ObjComm.m_StrmSrv.QiMsgList.Find(x => x.msgType == MsgType.General_Request);
                    bool am_i_ready_for_ntc4 = false;
                    if (isFODTestEnabled != null)
                    {
                        QIMsg arv = ObjComm.objhelper.GetImmediateQImsg(ObjComm.m_StrmSrv.QiMsgList, isFODTestEnabled, false, MsgDecodedEnum.FODEnabledMethod);

                        if (arv != null && arv.msgType == MsgType.ReceiverStatusPkt)
                            am_i_ready_for_ntc4 = true;
                    }
                    // Either sign of power transfer grades the peak temperature against maxtemp,
                    // the same way as in the low-load branch.
                    if (session_param_negotiation_msg_id.Count > 0 || am_i_ready_for_ntc4)
                    {
                        var maxTemp = tempmsgs.Max();
                        if (maxTemp <= maxtemp)
                        {
                            tresult.UpdateTestResult(TestResult.PASS);
                            tresult.UpdateTestDesc("FO reached Max temperature of :" + maxTemp.ToString("##.###") + " °C," + " Spec Limit is [ <" + maxtemp + " °C]");
                        }
                        else
                        {
                            tresult.UpdateTestResult(TestResult.CONDITIONAL_PASS);
                            tresult.UpdateTestDesc("FO reached Max temperature of :" + maxTemp.ToString("##.###") + " °C ," + " Spec Limit is [ <" + maxtemp + " °C]");
                        }
                    }
                    else
                    {
                        // Without those signs, the result depends on a firmware assertion
                        // described as Digital_Ping_FOD_detected: present gives FAIL, absent gives
                        // PASS. The description is the same either way.
                        var fodAssertion = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.MsgDesc == TestStatus.Digital_Ping_FOD_detected.ToString());
                        if (fodAssertion != null)
                            tresult.UpdateTestResult(TestResult.FAIL);
                        else
                            tresult.UpdateTestResult(TestResult.PASS);
                        tresult.UpdateTestDesc("Power transmitter failed to enter Power transfer Phase");
                    }
                    // The sub-result is attached to the run result and true ends the loop.
                    qITestResult.AddTest(tresult, true);
                    qucikstop = true;
                    return qucikstop;
                }
            }
            else
            {
                qucikstop = true;
                ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);
                qITestResult.UpdateTestResult(TestResult.FAIL);
                qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                return qucikstop;
            }
        }

        /// <summary>
        /// Receives MaxLoad as cutOffCurrent and shows it with up to three decimals, so 1200 prints
        /// as 1200. It waits for the operator and returns OK or Cancel from the dialog. The
        /// thermomux is configured first if no temperature data is flowing.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult Result1 = DialogResult.Cancel;
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            Result1 = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA \n"
                + "Click OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
            return Result1;
        }

        /// <summary>
        /// Builds the status watch passed to the FOD wait. It holds one expected
        /// SessionParametersNegotiation element keyed on FODEnabledMethod, with the texts shown
        /// when that message has or has not been received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> qistustatus = new List<StatusMessageElement>();
            StatusMessageElement isconfigured = new StatusMessageElement(MsgType.SessionParametersNegotiation, false, 1, MsgDecodedEnum.FODEnabledMethod);
            isconfigured.strReceivedExpData = ("Tester established Communication with BSUT.");
            isconfigured.strNotreceivedExpData = ("Tester yet to establish Communication with BSUT, please adjust the coil!");
            qistustatus.Add(isconfigured);
            return new StatusMessage(qistustatus, 1);
        }

        /// <summary>
        /// Renames the capture of the last run, TestId_Run plus icount, to the plain TestId. A
        /// failure is only logged, and the method returns false.
        /// </summary>
        public bool ValidateTest()
        {
            bool Isvalidationrequired = false;
            try
            {
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + "_Run" + icount, testObj.TestId);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return Isvalidationrequired;
        }
        /// <summary>
        /// Grades the FOD packets the tester sent during negotiation. The emptiness check uses the
        /// first stored helper's messages, while the negotiation phase comes from the
        /// qIvalidationhelper argument. Returns false on every path.
        /// </summary>
        public bool ValidateTest(QIvalidationhelper qIvalidationhelper, QITestResult itest)
        {
            bool ValidationisReqd = false;
            List<QIMsg> Messagestobevalidated = qIvalidationhelpers[0].qIMsgs;
            QITestResult mTresult = new QITestResult("TD_10_2_4 : Verify FOD data packets", 1);
            QIProtocolTimeParams timings = new QIProtocolTimeParams();

            if (Messagestobevalidated.Count > 0)
            {

                // Reference Q factor and resonance frequency of the RFO_1 coil, from which the
                // expected packet values are derived.
                double moduleQF = ObjComm.objhelper.updateCoilQFactor(CoilType.RFO_1);
                double moduleRF = ObjComm.objhelper.updateCoilResonenseFreq(CoilType.RFO_1);
                QIPhaseControl negotiationPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase);
                if (negotiationPhase != null)
                {
                    List<QIMsg> ntcx_packets = new List<QIMsg>();
                    // The last General_Request with RequestID 0 and the last with RequestID 1 are
                    // looked up separately. Either may be missing, and only the ones found are
                    // checked.
                    QIMsg QIMessage_ntc4 = ObjComm.objhelper.GetExpectedLastQIMessage(negotiationPhase.qIMsgs, MsgType.General_Request, MsgDecodedEnum.RequestID, 0);
                    QIMsg QIMessage_ntc5 = ObjComm.objhelper.GetExpectedLastQIMessage(negotiationPhase.qIMsgs, MsgType.General_Request, MsgDecodedEnum.RequestID, 1);
                    if (QIMessage_ntc4 != null)
                        ntcx_packets.Add(QIMessage_ntc4);
                    if (QIMessage_ntc5 != null)
                        ntcx_packets.Add(QIMessage_ntc5);
                    if (ntcx_packets.Count > 0)
                    {
                        foreach (QIMsg mstp_ntcx in ntcx_packets)
                        {
                            QIMsgElement Ntc_reqid = ObjComm.objhelper.GetQIdecodedElement(mstp_ntcx.iMsgElements, MsgDecodedEnum.RequestID);
                            if (Ntc_reqid != null && Ntc_reqid.DecodedVal == 0)
                            {
                                // The expected value is the Q factor minus 10 percent, turned into
                                // an integer by nearestNumberToDouble, with a tolerance of one on
                                // either side. For example, a Q factor of 50 gives 45, so values
                                // from 44 to 46 pass.
                                int nearestinteger = ObjComm.objhelper.nearestNumberToDouble(moduleQF - (moduleQF * 10) / 100);
                                QIMsgElement MStp_fod_resfreqval = ObjComm.objhelper.GetQIdecodedElement(mstp_ntcx.iMsgElements, MsgDecodedEnum.ReferenceQ);
                                // A missing element is graded like an out-of-range value.
                                if ((MStp_fod_resfreqval == null || MStp_fod_resfreqval?.DecodedVal < ((nearestinteger - 1)) || (MStp_fod_resfreqval?.DecodedVal) > ((nearestinteger + 1))))
                                    mTresult.UpdateTestResult(TestResult.FAIL);
                                else
                                    mTresult.UpdateTestResult(TestResult.PASS);
                                // When the element is missing, the null-conditional value joins
                                // the text as an empty string.
                                mTresult.UpdateTestDesc("Tester set FOD/QF value to " + MStp_fod_resfreqval?.DecodedVal.ToString("#0.##"));
                            }
                            else if (Ntc_reqid != null && Ntc_reqid.DecodedVal == 1)
                            {
                                // The expected value is the resonance frequency plus 2 percent,
                                // with the same tolerance of one: 100 gives 102, so values from
                                // 101 to 103 pass. This branch also reads the ReferenceQ element,
                                // and both packets write into the same mTresult.
                                int nearestinteger = ObjComm.objhelper.nearestNumberToDouble(moduleRF + (moduleRF * 2) / 100);
                                QIMsgElement MStp_fod_resfreqval = ObjComm.objhelper.GetQIdecodedElement(mstp_ntcx.iMsgElements, MsgDecodedEnum.ReferenceQ);
                                if ((MStp_fod_resfreqval == null || MStp_fod_resfreqval?.DecodedVal < ((nearestinteger - 1)) || (MStp_fod_resfreqval?.DecodedVal) > ((nearestinteger + 1))))
                                    mTresult.UpdateTestResult(TestResult.FAIL);
                                else
                                    mTresult.UpdateTestResult(TestResult.PASS);
                                mTresult.UpdateTestDesc("Tester set FOD/RF value to " + MStp_fod_resfreqval?.DecodedVal.ToString("#0.##"));
                            }
                        }
                    }
                    else
                    {
                        // Neither packet was found in the negotiation phase.
                        mTresult.UpdateTestResult(TestResult.FAIL);
                        mTresult.UpdateTestDesc("Tester failed to send FOD packets, verify setup and re-run");
                    }

                }
                else
                {
                    mTresult.UpdateTestResult(TestResult.FAIL);
                    mTresult.UpdateTestDesc("BSUT couldnot enter into Negotiation Phase, verify setup and re-run");
                }

                // Attached once, after every packet found has been checked.
                itest.AddTest(mTresult, true);
            }
            else
            {
                // No messages were stored for the run, so nothing can be graded.
                mTresult.UpdateTestResult(TestResult.FAIL);
                mTresult.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                itest.AddTest(mTresult, true);
            }
            return ValidationisReqd;
        }
    }

}
