/*
 * Runs a foreign-object heating test for Extended Power Profile transmitters. After operator
 * prompts, ExecuteTestcase calls RUN_Load repeatedly; each run configures the tester, starts a
 * transfer with the FOD in place, waits while thermomux temperatures stream, and judges the peak
 * temperature against a 60 °C limit. When the wait succeeds with a load of 400 or more, the
 * operator lets the FOD cool and the run repeats with the load 50 lower; every other outcome ends
 * the loop. The captured messages are stored as a validation helper, which ValidateTest(helper,
 * itest) later checks for FOD parameter packets carrying Q-factor and resonance values. MaxLoad
 * and icount carry state between runs, and ValidateTest() relies on icount to find the last run's
 * capture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// This designates the header file of TD_10_2_4_MP_TX_PREF_FOD_MP_TC2a
    /// </summary>
    public class TD_10_2_4_MP_TX_PREF_FOD_MP_TC2a : iTestCase
    {
        #region Fields & Protperties

        /// <summary>
        /// Tester communication object used for services, tester API calls, prompts and message
        /// lookups; it is set in the constructor, so every method expects it to be non-null.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Test case details; RUN_Load and the validators read its TestId and TestResultObject, so
        /// it must be assigned before ExecuteTestcase runs.
        /// </summary>
        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        /// <summary>
        /// Holds the message snapshots taken after the load loop; ValidateTest(helper, itest) reads
        /// element 0, so it must hold at least one entry by then.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Load value for the current run; ExecuteTestcase overwrites it from the potential power
        /// before the first run, and RUN_Load lowers it by 50 after each cooled-down retry.
        /// </summary>
        double MaxLoad = 1250;
        /// <summary>
        /// Run counter that is never reset; it names each run's capture
        /// "&lt;TestId&gt;_Run&lt;n&gt;", and ValidateTest() uses its final value to find the last
        /// capture.
        /// </summary>
        int icount = 0;


        #endregion

        public TD_10_2_4_MP_TX_PREF_FOD_MP_TC2a()
        {
            // The list is created here so Add after the load loop never hits null.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// This designates the ExecuteTestcase() of TD_10_2_4_MP_TX_PREF_FOD_MP_TC2a
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool brtn = false;
            // Only Extended Power Profile devices run the test; any other profile is marked NA
            // with an explanation and no hardware is touched.
            if (QIHelper._dutProfile == DutProfile.Extended_Power)
            {
                // RUN_Load proceeds only while this flag is set, so it must be on before the loop;
                // it is switched off again once the loop ends.
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
                
                
                DialogResult dr1 = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux."
                                    , FWAppObj.FWHost.AppDisplayName
                                    , System.Windows.Forms.MessageBoxButtons.OK
                                    , System.Windows.Forms.MessageBoxIcon.Information
                                    , System.Windows.Forms.MessageBoxDefaultButton.Button1
                                    , MessageBoxOptions.DefaultDesktopOnly, true);


                // An unselected test skips the spacer prompt and all runs, but the temperature
                // stream is still turned off afterwards.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    var mbr = FWAppObj.FWHost.ShowMessage("Please place 2.0mm Spacer in between TPR#MP3 coil and RFO#1 and click Ok."
                                    , ""
                                    , ""
                                    , System.Windows.Forms.MessageBoxButtons.OK
                                    , System.Windows.Forms.MessageBoxIcon.Information);
                    if (mbr.ResponseButton == ResponseButton.OK)
                    {
                        // Derives the starting load from the potential power; for a value of 15
                        // evaluated in floating point, 15*1000/12000*1000 gives 1250, which
                        // RUN_Load turns back into a load resistance.
                        MaxLoad = QIHelper.PotentialPowerValue * 1000 / 12000 * 1000;
                        CommonHelper.IsSkip_testCase = false;
                        // Repeats runs until RUN_Load reports a final outcome; it returns false
                        // only after a cooled-down retry, so starting at 1250 the load steps 1250,
                        // 1200 … 400, 350, and the run at 350 (below 400) ends the loop.
                        while (true)
                        {
                            bool load_result = RUN_Load(testCase.TestResultObject, CoilType.TestFixt_FOD_TPRt2_5W, 60);
                            if (load_result)
                                break;
                        }
                        // Snapshots the messages captured across the runs for later validation,
                        // tagged as an FOD subtest.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.FOD, CoilType.TestFixt_Rx2mm));
                       
                        // Turns off the MP and GP SRQ settings that each run switches on.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(false, (int)(byte)QIHelper.PotentialPowerValue);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(false, (int)(byte)QIHelper.PotentialPowerValue);
                    }
                }
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                testObj.TestResultObject.UpdateTestDesc("Test case is not Applicable to Base Power Profile BSUT's.");
            }
           


            // brtn is never assigned, so this method always returns false; results are reported
            // through TestResultObject instead.
            return brtn;
        }

        /// <summary>
        /// Performs one load run and returns true when the outcome is final or false when the
        /// operator has cooled the FOD and a retry with a lower load is wanted. Results go into
        /// qITestResult directly or through the child result "FOD Temperature check".
        /// </summary>
        public bool RUN_Load(QITestResult qITestResult, CoilType coil, int maxtemp)
        {
            bool brtn = false;
            // Incremented before any capture is named, so the first run is "_Run1".
            icount++;
            // Coil current, voltage, power, efficiency and both temperature channels are streamed
            // for this run.
            List<MeasurementChannels> _channels = new List<MeasurementChannels>() { MeasurementChannels.Coil_I, MeasurementChannels.Coil_V, MeasurementChannels.Coil_PWR, MeasurementChannels.Coil_Eff, MeasurementChannels.Coil_Tmp1, MeasurementChannels.Coil_Tmp2 };
            ObjComm.Start_Service(testCase.TestId, _channels, true, 495);
            // Both the stream flag and live thermomux data must be present; otherwise the run
            // stops at once with an inconclusive result and returns true, ending the loop.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled == true)
            {
                brtn = true;
                m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.TestFixt_FOD_TPRt2_5W, true);

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);
                
                QIHelper.IsFODTestEnabled = false;
                // Enables peak-temperature tracking for the wait below; the peak is read and
                // tracking disabled immediately after the wait returns.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.SetPotentialPower((byte)QIHelper.PotentialPowerValue);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(true, (int)(byte)QIHelper.PotentialPowerValue);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(true, (int)(byte)QIHelper.PotentialPowerValue);
                ObjComm.StartTestCase_V_1_3(4, CoilType.TestFixt_FOD_TPRt2_5W,
                                                    SectionID.Extended_Power_Profile_DC_Driver_Test, startQiPwrSrc: true);
                // The two lists pair by index: range 335 gets offset 0, 500 and 750 get -0.3.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int>() { 335, 500, 750 }, new List<double>() { 0, -0.3, -0.3 });
                // Turns the current load into a resistance value; with MaxLoad 1250, (12000 /
                // 1250) * 1000 = 9600, and each 50 reduction raises it (1200 gives 10000).
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, (int)((12000 / MaxLoad) * 1000));
                m_ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.",
                                                            FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);
                ObjComm.HwCoilAction(testCase.TestCaseEnum);
                // Waits up to the ten-minute delay for valid FOD messages, showing the
                // signal-strength status from AddStatusMsgs, with a temperature limit of maxtemp;
                // its result selects the branch below only after the earlier flags are checked.
                bool waitres = ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, ObjComm.QITimingParameters._10_MinutesDelay,
   0, AddStatusMsgs(), 600, maxtemp);
                double sMaxValue = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                List<double> valTemp = new List<double>();
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                valTemp.Add(sMaxValue);
                QITestResult test3 = new QITestResult("FOD Temperature check");
                CommonHelper.IsTestcasesavin = false;
                // Outcomes are checked in priority order: over-temperature, ping retries
                // exhausted, no messages at all, a successful wait, then everything else; every
                // branch stops the service under this run's capture name.
                if (ModuleHelperTPR.fodReachedMaxTemp)
                {
                    // The shared flag is cleared here so a later run or test case does not see it
                    // as already set.
                    ModuleHelperTPR.fodReachedMaxTemp = false;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);
                    qITestResult.UpdateTestResult(TestResult.FAIL);
                    qITestResult.UpdateTestDesc($"Tester Force stopped Testcase due to reading high temperature ({FWAppObj.FWHost.RTDataManager.MaxTemperatureValue}°C)");
                    return true;
                }
                else if (CommonHelper.DigitalPingMaxRetry)
                {
                    // Also a shared flag, cleared before reporting so it affects only this run.
                    CommonHelper.DigitalPingMaxRetry = false;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);
                    qITestResult.TestResult = TestResult.NA;
                    qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded");
                    return true;
                }
                else if (ObjComm.GetupdatedQImsgs().Count <= 0)
                {
                    qITestResult.TestDesc = "";
                    qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping");
                    qITestResult.TestResult = TestResult.INCONCLUSIVE;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);
                    return true;
                }
                else if (waitres)
                {
                    // Below a load of 400 no further reduction is tried and the peak temperature
                    // is judged now.
                    if (MaxLoad < 400)
                    {
                        ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);
                        double MaxValue = valTemp.Max();
                        // valTemp holds only the single peak reading, so its Max equals that
                        // reading; a peak equal to maxtemp still counts as within the limit (60.0
                        // with maxtemp 60 gives NA).
                        if (MaxValue <= maxtemp)
                        {
                            test3.UpdateTestResult(TestResult.NA);
                            test3.UpdateTestDesc("FO reached Max temperature of :" + MaxValue.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp + " °C]");
                        }
                        else
                        {
                            test3.UpdateTestResult(TestResult.FAIL);
                            test3.UpdateTestDesc("FO reached Max temperature of :" + MaxValue.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp + " °C]");
                        }
                        qITestResult.AddTest(test3, true);
                        brtn = true;
                    }
                    else
                    {
                        // At a load of 400 or more the operator is asked to let the FOD cool; OK
                        // lowers the load by 50 and returns false for another run, while Cancel
                        // records the subtest as skipped and ends the loop.
                        ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);
                        DialogResult dr = DialogResult.None;
                        dr = CoolDownFOD(MaxLoad);
                        if (dr == DialogResult.OK)
                        {
                            MaxLoad = MaxLoad - 50;
                            brtn = false;
                        }
                        else
                        {
                            test3.UpdateTestResult(TestResult.APSkipped);
                            test3.UpdateTestDesc("Test aborted !");
                            qITestResult.AddTest(test3, true);
                            brtn = true;
                        }

                    }

                }
                else
                {
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);
                    // Evidence of power transfer: any peak coil power message during negotiation,
                    // or a protocol version message found by the helper for the first RX NAK.
                    var TxPower = ObjComm.m_StrmSrv.QiMsgList.FindAll(x => x.msgType == MsgType.QI_PEAK_COIL_POWER && x.phaseType == Phase_Type.Negotiation_phase);
                    var TxNAK = ObjComm.m_StrmSrv.QiMsgList.Find(x => x.msgType == MsgType.QI_RX_NAK);
                    bool add = false;
                    if (TxNAK != null)
                    {
                        var x = ObjComm.objhelper.GetImmediateQImsg(ObjComm.m_StrmSrv.QiMsgList, TxNAK, false, MsgDecodedEnum.Protocol_Version);
                        if (x != null)
                            if (x.msgType == MsgType.QI_PROTOCOL_VERSION)
                                add = true;
                    }

                    // The non-short-circuit | is harmless here because both sides are already
                    // computed booleans.
                    if (TxPower.Count > 0 | add)
                    {
                        double MaxValue = valTemp.Max();
                        if (MaxValue <= maxtemp)
                        {
                            test3.UpdateTestResult(TestResult.NA);
                            test3.UpdateTestDesc("FO reached Max temperature of :" + MaxValue.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp + " °C]");
                        }
                        else
                        {
                            test3.UpdateTestResult(TestResult.FAIL);
                            test3.UpdateTestDesc("FO reached Max temperature of :" + MaxValue.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp + " °C]");
                        }

                    }
                    else
                    {
                        // Without transfer evidence the result is inconclusive only if the
                        // firmware logged an assertion described as Inconclusive; otherwise it is
                        // NA.
                        var AssertionMessage = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.MsgDesc == TestStatus.Inconclusive.ToString());
                        if (AssertionMessage != null)
                            test3.UpdateTestResult(TestResult.INCONCLUSIVE);
                        else
                            test3.UpdateTestResult(TestResult.NA);

                        test3.UpdateTestDesc("Power transmitter failed to enter Power transfer Phase");
                    }
                    qITestResult.AddTest(test3, true);
                    brtn = true;
                }
            }
            else
            {
                // Reached when thermomux data is unavailable; returning true ends the load loop
                // rather than retrying without temperature readings.
                brtn = true;
                ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);
                qITestResult.UpdateTestResult(TestResult.INCONCLUSIVE);
                qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                
                
            }
            return brtn;
        }
        /// <summary>
        /// This designates the CoolDownFOD() of TD_10_2_4_MP_TX_PREF_FOD_MP_TC2a
        /// </summary>
        /// <param name="cutOffCurrent"></param>
        /// <returns></returns>
        public System.Windows.Forms.DialogResult CoolDownFOD(double cutOffCurrent)
        {
            // Defaults to Cancel, which the caller treats as stopping the retries.
            DialogResult dr = DialogResult.Cancel;
            // Re-enables the thermomux when temperature data has dropped, so the next run's
            // temperature check can pass.
            if (FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled == false)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            dr = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") +
                        " mA " + "\nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine,
                        FWAppObj.FWHost.AppDisplayName,
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
            return dr;
        }
        /// <summary>
        /// Builds the status shown while waiting: a single signal-strength element, with texts for
        /// whether communication with the BSUT has been established.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> stmsgs = new List<StatusMessageElement>();
            StatusMessageElement stmsg2 = new StatusMessageElement(MsgType.QI_SIGNAL_STRENGTH, false, 1);
            stmsg2.strReceivedExpData = "Tester established Communication with BSUT.";
            stmsg2.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            stmsgs.Add(stmsg2);
            StatusMessage stmg = new StatusMessage(stmsgs, 1);
            return stmg;
        }
        /// <summary>
        /// This designates the ValidateTest() of TD_10_2_4_MP_TX_PREF_FOD_MP_TC2a
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool brtn = false;
            try
            {
                // Renames the last run's capture to the plain test id; because icount is never
                // reset, this targets the capture of the most recent run. Any failure is only
                // logged, and the method returns false either way.
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + "_Run" + icount, testObj.TestId);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex.ToString());
            }
            return brtn;
        }
        public bool ValidateTest(QIvalidationhelper qIvalidationhelper, QITestResult itest)
        {
            bool brtn = false;
            // Message count comes from the first stored helper, while the negotiation phase is
            // looked up from the helper passed in; indexing throws if the list is empty.
            var qimsgs = qIvalidationhelpers[0].qIMsgs;

            QITestResult test1 = new QITestResult("TD_10_2_4 : Verify FOD data packets", 1);
            QIProtocolTimeParams qIProtocolTimeParams = new QIProtocolTimeParams();
            if (qimsgs.Count > 0)
            {
                // Reference Q-factor and resonance frequency of the FOD test coil, used as the
                // basis for the expected packet values.
                double QFactor = ObjComm.objhelper.updateCoilQFactor(CoilType.TestFixt_FOD_TPRt2_5W);
                double ResonenseFreq = ObjComm.objhelper.updateCoilResonenseFreq(CoilType.TestFixt_FOD_TPRt2_5W);
                // With no negotiation phase in the helper's phase control, the check is
                // inconclusive because no parameter packets can be inspected.
                var Negotiation_phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl,
                                                            Phase_Type.Negotiation_phase, 0, 0, MsgType.QI_RESERVED);
                if (Negotiation_phase != null)
                {
                    List<QIMsg> phase_msgs = new List<QIMsg>();
                    // Looks for the last parameter-configuration packets with record types 0 and
                    // 1; either may be missing, and only those found are checked.
                    var imm_phase_msg = ObjComm.objhelper.GetExpectedLastQIMessage(Negotiation_phase.qIMsgs, MsgType.QI_PARAMETER_CONFIG, MsgDecodedEnum.PARAMETER_RECORD_TYPE, 0, -1);
                    var im_phase_msg = ObjComm.objhelper.GetExpectedLastQIMessage(Negotiation_phase.qIMsgs, MsgType.QI_PARAMETER_CONFIG, MsgDecodedEnum.PARAMETER_RECORD_TYPE, 1, -1);
                    if (imm_phase_msg != null)
                        phase_msgs.Add(imm_phase_msg);
                    if (im_phase_msg != null)
                        phase_msgs.Add(im_phase_msg);


                    if (phase_msgs.Count > 0)
                    {
                        foreach (QIMsg qIMsg in phase_msgs)
                        {
                            var qimmsg = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.PARAMETER_RECORD_TYPE);
                            if (qimmsg != null)
                            { 
                                if (qimmsg.DecodedVal == 0)
                                {
                                    // Expected Q-factor value is 90% of the reference, taken to an
                                    // int by the helper, with one unit either side accepted: a
                                    // reference of 50 gives 45, so 44 to 46 pass.
                                    int coilqFactor = ObjComm.objhelper.nearestNumberToDouble(QFactor - (QFactor * 10 / 100));
                                    var qFodValue = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.FOD_COEFFICIENT);
                                    // If the FOD coefficient element is missing, the result is
                                    // Inconclusive and the description reports the missing value.
                                    if (qFodValue == null || qFodValue.DecodedVal < coilqFactor - 1 | qFodValue.DecodedVal > coilqFactor + 1)
                                        test1.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    else
                                        test1.UpdateTestResult(TestResult.NA);

                                    test1.UpdateTestDesc(qFodValue == null ? "Tester failed to send FOD/QF value" : "Tester set FOD/QF value to " + qFodValue.DecodedVal.ToString("#0.##"));
                                }
                                else if (qimmsg.DecodedVal == 1)
                                {

                                    // Expected resonance value is the reference raised by 2%, with
                                    // one unit either side accepted: a reference of 100 gives 102,
                                    // so 101 to 103 pass.
                                    int coilFResonanse = ObjComm.objhelper.nearestNumberToDouble(ResonenseFreq + (ResonenseFreq * 2 / 100));
                                    var qFodValue = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.FOD_COEFFICIENT);

                                    if (qFodValue == null || qFodValue.DecodedVal < coilFResonanse - 1 | qFodValue.DecodedVal > coilFResonanse + 1)
                                        test1.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    else
                                        test1.UpdateTestResult(TestResult.NA);

                                    test1.UpdateTestDesc(qFodValue == null ? "Tester failed to send FOD/RF value" : "Tester set FOD/RF value to " + qFodValue.DecodedVal.ToString("#0.##"));
                                }

                            }
                        }
                    }
                    else
                    {
                        // Neither record type was found in negotiation, so the tester is reported
                        // as not having sent FOD packets.
                        test1.UpdateTestResult(TestResult.INCONCLUSIVE);
                        test1.UpdateTestDesc("Tester failed to send FOD packets, verify setup and re-run");
                    }
                }
                else
                {
                    test1.UpdateTestResult(TestResult.INCONCLUSIVE);
                    test1.UpdateTestDesc("BSUT couldnot enter into Negotiation Phase, verify setup and re-run");
                }
                itest.AddTest(test1, true);
            }
            else
            {
                test1.UpdateTestResult(TestResult.INCONCLUSIVE);
                test1.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                itest.AddTest(test1, true);
            }

            return brtn;
        }
    }
}
