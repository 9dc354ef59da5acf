/*
 * Runs a foreign-object temperature check against an EPP base station, repeating tester runs at a
 * falling load until one yields a result. ExecuteTestcase keeps calling RUN_Load while it returns
 * false. RUN_Load either records an outcome, or asks for a cool-down and lowers MaxLoad for the
 * next attempt. MaxLoad and the run counter icount are fields shared across these retries, and
 * icount also names each signal capture, which ValidateTest() renames. After the loop, the
 * captured messages go into qIvalidationhelpers, and ValidateTest(helper, result) grades the FOD
 * status packets from its first entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using TelroTra;
using TelroTraTPR;
using System.Windows.Forms;
using LordeLix;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Nothing resets MaxLoad or icount, so a second ExecuteTestcase on the same instance starts
    /// from the reduced load and continues the run numbering.
    /// </summary>
    public class TD_10_2_3_MP_TX_PREF_FOD_MP_TC6 : iTestCase
    {
        #region Variables
        /// <summary>
        /// Taken from QI_TesterCommCfg.GetTesterCommCfgObject in the constructor, so every call
        /// below goes through that object.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase after the retry loop; ValidateTest(helper, result) reads index
        /// 0, so it needs at least one entry before it is called.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set
            { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        /// <summary>
        /// Load value shown in mA by CoolDownFOD and used to derive the full-load resistance. It
        /// drops by 50 after each accepted cool-down and is checked against 400 to stop retrying.
        /// </summary>
        int MaxLoad = 1000;
        /// <summary>
        /// Counts RUN_Load calls; it starts at 0, so the first capture is named with the suffix
        /// _Run1.
        /// </summary>
        int icount = 0;


        #endregion

        public TD_10_2_3_MP_TX_PREF_FOD_MP_TC6()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new();
        }
        #region Functions
        /// <summary>
        /// EXecute Test case 
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            //Pre-Conditions Start
            bool bStatus = false;
            // The temperature stream and the FOD flag are switched on only for the EPP profile.
            // The stream is turned off again at the end of this branch.
            if (QIHelper._dutProfile == DutProfile.EPP)
            {
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
                // RUN_Load clears this flag again before each run starts.
                QIHelper.IsFODTestEnabled = true;
                DialogResult tempProbe = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                // When the case is not selected, no run happens and the stream is still switched
                // off below.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    var result = FWAppObj.FWHost.ShowMessage("Please place RFO#3 in between TPR#7 and Base Station and click Ok.", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    // Any other response skips the runs, leaving qIvalidationhelpers without a new
                    // entry for this execution.
                    if (result.ResponseButton == ResponseButton.OK)
                    {
                        CommonHelper.IsSkip_testCase = false;
                        // RUN_Load returns false only when the user accepts a cool-down, so each
                        // pass is one retry at a load 50 lower. Every other outcome ends the loop.
                        while (!RUN_Load(testCase.TestResultObject, CoilType.RFO_80mmMain, 80))
                        {

                        }

                        // Added even when the last run ended in a failure or abort, so validation
                        // always sees the messages of the final run.
                        qIvalidationhelpers.Add(new(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.FOD_Check, CoilType.Rx_Half_Filled_WithPrtctv));

                    }
                }
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
            }
            else
            {
                // Non-EPP profiles are reported as not tested without touching the tester.
                testObj.TestResultObject.UpdateTestResult(TestResult.NotTested);
                testObj.TestResultObject.UpdateTestDesc("Test case is not Applicable to Base Power Profile BSUT's.");
            }
            // bStatus is never changed, so this method always returns false; the outcome lives in
            // the TestResultObject.
            return bStatus;
        }
        public bool RUN_Load(QITestResult qITestResult, CoilType coil, int maxtemp)
        {
            bool bStatus = false;
            // Incremented before any check, so aborted or early-returning runs still consume a run
            // number.
            icount++;
            // configure the tester according to test case id use Tx comm config 
            List<MeasurementChannels> mchannels = new() { MeasurementChannels.Out_Current, MeasurementChannels.Out_Voltage, MeasurementChannels.FOD1, MeasurementChannels.FOD_2, MeasurementChannels.Thermo_Mux_Ch3, MeasurementChannels.Thermo_Mux_Ch4 };
            ObjComm.Start_Service(testCase.TestId, mchannels, true, 495);
            // Both the stream flag and live thermomux data are required; without them no
            // temperature peak could be read.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                bStatus = true;
                m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);
                // Clearing the previous test case first keeps data from an earlier run out of this
                // one.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
               
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.RFO_80mmMain, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);
                //Reset FOD status for every test
                QIHelper.IsFODTestEnabled = false;
                // Turned on just before the test starts so the recorded maximum covers only this
                // run.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                ObjComm.StartTestCase_V_1_3(3, CoilType.RFO_80mmMain, SectionID.BaseBackegroundTPR, true, Templevel: 0);
                // Worked values: MaxLoad 1000 gives 5000, MaxLoad 950 gives 5263 after the int
                // cast drops 5263.16, and MaxLoad 350 gives 14285.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true,(int)((5000d/MaxLoad)*1000d));//max load configuration before connecting receiver
                m_ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK);
                //Send Message to Aceesories coil
                ObjComm.HwCoilAction(testCase.TestCaseEnum);

                // Wdone is the wait result; maxtemp is passed along so the wait can be bounded by
                // temperature as well as time.
                bool Wdone = ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, ObjComm.QITimingParameters._10_MinutesDelay, 0, AddStatusMsgs(), 600, maxtemp);

                //Record max temperature value
                double maxTempValue = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                List<double> maxValueList = new();
                // Tracking is switched off only after the maximum is read, so the value belongs to
                // this run.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                maxValueList.Add(maxTempValue);
                QITestResult QITestResultFODTemp = new QITestResult("FOD Temperature check");
                CommonHelper.IsTestcasesavin = false;
                // Checked first, so a forced temperature stop is graded FAIL even if the digital
                // ping flag is also set. The flag is cleared so the next run starts clean.
                if(ModuleHelperTPR.fodReachedMaxTemp is true)
                {
                    ModuleHelperTPR.fodReachedMaxTemp = false;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                    qITestResult.UpdateTestResult(TestResult.FAIL);
                    qITestResult.UpdateTestDesc($"Tester Force stopped Testcase due to reading high temperature ({FWAppObj.FWHost.RTDataManager.MaxTemperatureValue}°C)");
                    return true;

                }
                // The retry flag is cleared before returning, so it does not carry into later test
                // cases.
                if (QiDataResultsModel.CommonHelper.DigitalPingMaxRetry)
                {
                    CommonHelper.DigitalPingMaxRetry = false;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                    qITestResult.TestResult = TestResult.NotTested;
                    qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded");
                    return true;

                }

                // No QI messages at all means the base station never answered the digital ping.
                // The run is marked Observed and the retry loop ends.
                if (ObjComm.GetupdatedQImsgs().Count <= 0)
                {
                    qITestResult.TestDesc = "";
                    qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping");
                    qITestResult.TestResult = TestResult.Observed;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                    return true;
                }


                if (Wdone)
                {
                    // From 1000 in steps of 50, every run from 1000 down to 400 (13 values) leads
                    // to a cool-down prompt when Wdone is true. The run at 350 is the first to
                    // grade the temperature here.
                    if (MaxLoad < 400)
                    {
                        ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                        // The list holds only the single reading taken above, so Max returns that
                        // reading.
                        double pkTemp = maxValueList.Max();
                        // A peak equal to the limit counts as within it. With maxtemp 80, a peak
                        // of 80.0 gives NotTested and 80.2 gives FAIL.
                        if (pkTemp <= maxtemp)
                        {
                            QITestResultFODTemp.UpdateTestResult(TestResult.NotTested);
                            QITestResultFODTemp.UpdateTestDesc("FO reached Max temperature of :" + pkTemp.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp.ToString() + " °C]");

                        }
                        else
                        {
                            QITestResultFODTemp.UpdateTestResult(TestResult.FAIL);
                            QITestResultFODTemp.UpdateTestDesc("FO reached Max temperature of :" + pkTemp.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                        }
                         
                        qITestResult.AddTest(QITestResultFODTemp,true);
                        bStatus = true;
                        return bStatus;
                    }
                    else
                    {
                        // The service is stopped before the cool-down dialog, so the tester is
                        // idle while the object cools.
                        ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                        DialogResult dRes = DialogResult.None;
                        dRes = CoolDownFOD(MaxLoad);
                        if (dRes == DialogResult.OK)
                        {
                            // Returning false makes ExecuteTestcase call RUN_Load again at the
                            // lower load.
                            MaxLoad -= 50;
                            bStatus = false;
                            return bStatus;
                        }
                        else
                        {
                            // Cancel in the cool-down dialog ends the retry loop with an aborted
                            // sub-result.
                            QITestResultFODTemp.UpdateTestResult(TestResult.Aborted);
                            QITestResultFODTemp.UpdateTestDesc("Test aborted !");
                            qITestResult.AddTest(QITestResultFODTemp, true);
                            bStatus = true;
                            return bStatus;
                        }
                    }

                }
                else
                {
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                    // Identification packets in the identification phase show that the base
                    // station reached a point where the temperature reading is meaningful.
                    List<QIMsg> fodpktlist = ObjComm.m_StrmSrv.QiMsgList.FindAll(x => x.msgType.Equals(MsgType.Identification) && x.phaseType.Equals(Phase_Type.Identification_And_Configuration_Phase));
                    QIMsg frompktlist = ObjComm.m_StrmSrv.QiMsgList.Find(x => x.msgType.Equals(MsgType.FOD_Status));
                    bool skipTest = false;
                    if (frompktlist != null)
                    {
                        // The message taken relative to the first FOD_Status packet is checked. If
                        // it is FoEnabled, the temperature is graded even without identification
                        // packets.
                        var pkt = ObjComm.objhelper.GetImmediateQImsg(ObjComm.m_StrmSrv.QiMsgList, frompktlist, false, MsgDecodedEnum.ID_Major_Version);                        
                        if (pkt is not null and {msgType: MsgType.FoEnabled})
                            skipTest = true;
                    }
                    if (fodpktlist.Count > 0 || skipTest)
                    {
                        double pkTemp = maxValueList.Max();
                        if (pkTemp <= maxtemp)
                        {
                            QITestResultFODTemp.UpdateTestResult(TestResult.NotTested);
                            QITestResultFODTemp.UpdateTestDesc("FO reached Max temperature of :" + pkTemp.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp.ToString() + " °C]");

                        }
                        else
                        {
                            QITestResultFODTemp.UpdateTestResult(TestResult.FAIL);
                            QITestResultFODTemp.UpdateTestDesc("FO reached Max temperature of :" + pkTemp.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                        }
                    }
                    else
                    {
                        // Without identification packets, a short-circuit failure assertion from
                        // the tester firmware marks the run Observed; otherwise it is NotTested.
                        // Both get the same description.
                        AssersionMsg assertionpkt = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.MsgDesc == TestStatus.Power_Transmitter_Failed_SC.ToString());
                        if (assertionpkt is not null)
                            QITestResultFODTemp.UpdateTestResult(TestResult.Observed);
                        else
                            QITestResultFODTemp.UpdateTestResult(TestResult.NotTested);
                        QITestResultFODTemp.UpdateTestDesc("Power transmitter failed to enter Power transfer Phase");


                    }
                    // Every branch of the not-completed path adds one sub-result and ends the
                    // retry loop.
                    qITestResult.AddTest(QITestResultFODTemp, true);
                    bStatus = true;
                    return bStatus;
                }
            }
            else
            {
                // The run is still counted as finished, so the loop stops instead of retrying
                // without temperature data.
                bStatus = true;
                ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                qITestResult.UpdateTestResult(TestResult.Observed);
                qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                return bStatus;
            }
        }
        /// <summary>
        /// Cool Down FOD Measurement 
        /// </summary>
        /// <param name="cutOffCurrent"></param>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            // Cancel is the default, but the dialog result always replaces it.
            DialogResult result = DialogResult.Cancel;

            // Thermomux is enabled here only if live temperature data is off, so the user can
            // watch the object cool.
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            // cutOffCurrent is the current MaxLoad; for 950 the text reads "950 mA".
            result = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA " +
                                                    "\nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine,
                                                    FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);

            return result;
        }
        /// <summary>
        /// Add status messages 
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatusMsgs = new List<StatusMessageElement>();
            // Expects one Identification packet decoded on ID_Major_Version. The two strings are
            // the status texts shown while communication is or is not established.
            StatusMessageElement objStatus = new StatusMessageElement(MsgType.Identification, false, 1, MsgDecodedEnum.ID_Major_Version) { strReceivedExpData = "Tester established Communication with BSUT.", strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!" };
            lstStatusMsgs.Add(objStatus);
            return new StatusMessage(lstStatusMsgs, 1);
        }

        /// <summary>
        /// Validation for Run Test 
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            // Never set to true, so this overload always returns false.
            bool bStatus = false;
            try
            {
                // Renames the capture of the latest run, e.g. TestId_Run3, back to the plain test
                // id. Any failure is only logged.
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + "_Run" + icount.ToString(), testObj.TestId);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ComplianceSubtest, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return bStatus;
        }
        public bool ValidateTest(QIvalidationhelper qIvalidationhelper, QITestResult itest)
        {
            bool bStatus = false;
            // Reads the first stored helper rather than the qIvalidationhelper argument, while the
            // phase lookup below uses the argument.
            List<QIMsg> mainpktlist = qIvalidationhelpers[0].qIMsgs;
            QITestResult QITestResultInitial = new QITestResult("TD_10_2_3 : Verify FOD data packets", 1);
            QIProtocolTimeParams qiTimingParam = new QIProtocolTimeParams();

            if (mainpktlist.Count > 0)
            {
                double reference_FOD_Q_Factor = ObjComm.objhelper.updateCoilQFactor(CoilType.RFO_80mmMain);
                double reference_FOD_Resonsnce_Freq = ObjComm.objhelper.updateCoilResonenseFreq(CoilType.RFO_80mmMain);
                // The FOD packets are searched only within the negotiation phase of the argument's
                // phase data.
                QIPhaseControl phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.NONE);
                if (phase != null)
                {
                    List<QIMsg> pkts = new List<QIMsg>();
                    // FOD_System value 0 selects the Q-factor packet and value 1 the
                    // resonance-frequency packet; only the last of each is checked.
                    var signal = ObjComm.objhelper.GetExpectedLastQIMessage(phase.qIMsgs, MsgType.FOD_Status, MsgDecodedEnum.FOD_System, 0);
                    var model = ObjComm.objhelper.GetExpectedLastQIMessage(phase.qIMsgs, MsgType.FOD_Status, MsgDecodedEnum.FOD_System, 1);
                    if (signal != null)
                        pkts.Add(signal);
                    if (model != null)
                        pkts.Add(model);
                    if (pkts.Count > 0)
                    {
                        foreach (var pkt in pkts)
                        {
                            // Packets whose FOD_System element is missing or has another value are
                            // skipped without changing the result.
                            var pktenum = ObjComm.objhelper.GetQIdecodedElement(pkt.iMsgElements, MsgDecodedEnum.FOD_System);
                            if (pktenum is not null && pktenum.DecodedVal == 0)
                            {
                                // Expects the reference Q factor reduced by 10%. For a reference
                                // of 50 the argument is 45.0, and if the helper returns 45, only
                                // values 44 to 46 are accepted.
                                int min = ObjComm.objhelper.nearestNumberToDouble(reference_FOD_Q_Factor - (reference_FOD_Q_Factor * 10d / 100));
                                var mainele = ObjComm.objhelper.GetQIdecodedElement(pkt.iMsgElements, MsgDecodedEnum.FOD_Param_1);
                                
                                // A missing FOD_Param_1 is graded like an out-of-range value.
                                if (mainele == null || mainele?.DecodedVal < min - 1 || mainele?.DecodedVal > min + 1)
                                    QITestResultInitial.UpdateTestResult(TestResult.Observed);
                                else
                                    QITestResultInitial.UpdateTestResult(TestResult.NotTested);
                                QITestResultInitial.UpdateTestDesc($"Tester set FOD/QF value to {mainele?.DecodedVal:#0.##}");
                            }
                            else if (pktenum is not null && pktenum.DecodedVal == 1)
                            {
                                // Expects the reference resonance frequency raised by 2%. For a
                                // reference of 100 the argument is 102.0, and if the helper
                                // returns 102, values 101 to 103 are accepted.
                                int max = ObjComm.objhelper.nearestNumberToDouble(reference_FOD_Resonsnce_Freq + (reference_FOD_Resonsnce_Freq * 2d / 100));
                                var mainele = ObjComm.objhelper.GetQIdecodedElement(pkt.iMsgElements, MsgDecodedEnum.FOD_Param_1);
                                
                                // As with the Q factor, a missing FOD_Param_1 is treated as out of
                                // range.
                                if (mainele == null || mainele?.DecodedVal < max - 1 || mainele?.DecodedVal > max + 1)
                                    QITestResultInitial.UpdateTestResult(TestResult.Observed);
                                else
                                    QITestResultInitial.UpdateTestResult(TestResult.NotTested);
                                QITestResultInitial.UpdateTestDesc($"Tester set FOD/RF value to {mainele?.DecodedVal:#0.##}");
                            }
                        }
                    }
                    else
                    {
                        // Neither FOD packet was found in the negotiation phase.
                        QITestResultInitial.UpdateTestResult(TestResult.Observed);
                        QITestResultInitial.UpdateTestDesc("Tester failed to send FOD packets, verify setup and re-run");
                    }
                }
                else
                {
                    QITestResultInitial.UpdateTestResult(TestResult.Observed);
                    QITestResultInitial.UpdateTestDesc("BSUT couldnot enter into Negotiation Phase, verify setup and re-run");
                }
                itest.AddTest(QITestResultInitial, true);
            }
            else
            {
                // An empty capture from the stored helper gives Observed without looking at
                // phases.
                QITestResultInitial.UpdateTestResult(TestResult.Observed);
                QITestResultInitial.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                itest.AddTest(QITestResultInitial, true);
            }
            return bStatus;
        }
        #endregion
    }
}
