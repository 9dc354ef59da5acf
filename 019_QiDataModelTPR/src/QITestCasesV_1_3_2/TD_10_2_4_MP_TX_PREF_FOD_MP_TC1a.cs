/*
 * Runs a foreign-object heating test on an MPP base station: a load is applied while a foreign
 * object sits between the MP3 coil and the base, and its peak temperature is graded against a
 * limit. ExecuteTestcase turns on temperature streaming, derives a starting load from the
 * potential power, and calls RUN_Load repeatedly until it reports a final outcome. Between runs
 * CoolDownFOD has the operator let the object cool, and the load drops by 50 each time. The
 * captured messages are then kept for ValidateTest, which checks the FOD quality-factor and
 * resonance values the tester sent. The shared MaxLoad and run counter carry state across these
 * calls.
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
    public class TD_10_2_4_MP_TX_PREF_FOD_MP_TC1a : iTestCase
    {
        #region Variables
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Load used for the run, which the cool-down prompt labels in mA. ExecuteTestcase
        /// overwrites it before the first run, and RUN_Load lowers it by 50 after each cooled
        /// retry.
        /// </summary>
        double MaxLoad = 1250;
        /// <summary>
        /// Run counter, raised once per RUN_Load call. It builds the "_Run&lt;n&gt;" capture name
        /// that Stop_Service and ValidateTest both use, so those names must stay the same.
        /// </summary>
        private Int32 icount = 0;
        #endregion
        #region Private Functions

        #endregion
        #region Constructors
        public TD_10_2_4_MP_TX_PREF_FOD_MP_TC1a()
        {
            // Shared tester communication object; every method in the class reaches the hardware
            // through it.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion
        #region Methods
        /// <summary>
        /// Always returns false; the outcome is written into testCase.TestResultObject instead.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool status = false;
            // Only the MPP power profile runs the test; any other profile is marked PASS with a
            // not-applicable note.
            if (QIHelper._dutProfile == DutProfile.Power_1_0_MPP)
            {
                // RUN_Load only measures when this stream flag is set, so it must be on before the
                // loop and is cleared again on exit.
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
                Int32 SelectedCoilId = 0;
                DialogResult result = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.",
                    FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                // Unselected test cases skip the runs entirely, though streaming is still switched
                // on and then off.
                if (testCase.TestResultObject.m_IsSelected == true)
                {
                    WebUIMessageReply drs = FWAppObj.FWHost.ShowMessage("Please place RFO#1 in between TPR#MP3 and Base Station and click Ok.", "", "", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                    if (drs.ResponseButton == ResponseButton.Button1)
                    {
                        // Starting load from the potential power. For example, a value of 15 gives
                        // 15 * 1000 / 12000 * 1000 = 1250.
                        MaxLoad = QIHelper.PotentialPowerValue;
                        MaxLoad = (((MaxLoad * 1000) / 12000) * 1000);
                        CommonHelper.IsSkip_testCase = false;
                        // RUN_Load returns false only after a cooled retry at a lower load, so
                        // this loop ends once a run reaches a final result, an abort or a setup
                        // skip.
                        while (true)
                        {
                            if (RUN_Load(testCase.TestResultObject, CoilType.TPRWPC3MP3, 60))
                                break;
                        }
                        // Stores the messages from the last run; ValidateTest(QIvalidationhelper,
                        // QITestResult) reads entry 0 of this list, so this add must come before
                        // validation.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.QAFTrialP1, CoilType.TPRWPC2MP2));
                    }
                    // Switches off the two SRQ settings that RUN_Load turned on, passing the
                    // potential power truncated to a byte.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(false, (Int32)(Byte)QIHelper.PotentialPowerValue);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(false, (Int32)(Byte)QIHelper.PotentialPowerValue);
                }
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                testObj.TestResultObject.UpdateTestDesc("Test case is not Applicable to Base Power Profile BSUT's.", -1);
            }
            return status;
        }
        /// <summary>
        /// Performs one measured run at the current MaxLoad. It returns true when the outcome is
        /// final and false when the caller should repeat at a lower load. Failure, pass and skip
        /// outcomes are written to qITestResult or to a "FOD Temperature check" child result.
        /// </summary>
        public bool RUN_Load(QITestResult qITestResult, CoilType coil, Int32 maxtemp)
        {
            bool status = false;
            icount++;
            List<MeasurementChannels> measch = new List<MeasurementChannels>() { MeasurementChannels.Ambient_Temperature, MeasurementChannels.AC_Vrect, MeasurementChannels.AC_Irect, MeasurementChannels.AC_Vout, MeasurementChannels.Board_Surface_Temperature, MeasurementChannels.Board_Surface_Temperature_2 };
            // Starts capture of the listed temperature and rectifier channels for this test id.
            ObjComm.Start_Service(testCase.TestId, measch, true, 495);
            // Both temperature flags must be set; otherwise the run is skipped with a setup
            // message and true is returned, ending the caller's loop.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                status = true;
                // The coil comes off the base before the tester is reconfigured, and is placed
                // back only after the load is set further down.
                m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.TPRWPC3MP3, true);
                // Reference Q factor and resonance settings are configured before the session
                // starts; ValidateTest later checks the values derived from them in the FOD
                // packets.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);
                // Clears the FOD flag and starts peak tracking, so MaxTemperatureValue covers only
                // this run.
                QIHelper.IsFODTestEnabled = false;
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.SetPotentialPower((Byte)QIHelper.PotentialPowerValue);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(true, (Int32)(Byte)QIHelper.PotentialPowerValue);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(true, (Int32)(Byte)QIHelper.PotentialPowerValue);
                // Starts the in-band MP3 session; the offset and load settings that follow are
                // applied after it starts.
                ObjComm.StartTestCase_V_1_3((int)CommunicationTypes.Inband, CoilType.TPRWPC3MP3, SectionID.MP3, true, false, null, false, -1, false, 0, false, false, -1);
                // Offsets pair with the thresholds by index: 335 gets 0, while 500 and 750 get
                // -0.3.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<Int32>() { 335, 500, 750 }, new List<double>() { 0, -0.3, -0.3 });
                // Load value from MaxLoad. For example, 1250 gives 12000 / 1250 * 1000 = 9600 and
                // 400 gives 30000.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, (int)(12000 / (MaxLoad) * 1000));
                m_ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);
                ObjComm.HwCoilAction(testCase.TestCaseEnum);

                // Blocks until valid messages arrive or the timeout expires, with maxtemp passed
                // as the temperature ceiling; the branches below read flags this wait may set.
                bool res = ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, ObjComm.QITimingParameters._10_MinutesDelay, 0, AddStatusMsgs(), 600, maxtemp);
                // Reads the peak before tracking is switched off. temp holds only this reading, so
                // temp.Max() below equals it.
                var maxval = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                List<double> temp = new List<double>();
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                temp.Add(maxval);
                QITestResult qres = new QITestResult("FOD Temperature check");
                CommonHelper.IsTestcasesavin = false;
                // Branches are checked in priority order: over-temperature, digital ping retries
                // exhausted, no QI messages at all, a valid wait result, and everything else.
                if (ModuleHelperTPR.fodReachedMaxTemp == true)
                {
                    // Clears the shared flag so a later run does not see a stale over-temperature.
                    ModuleHelperTPR.fodReachedMaxTemp = false;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                    qITestResult.UpdateTestResult(TestResult.FAIL);
                    qITestResult.UpdateTestDesc($"Tester Force stopped Testcase due to reading high temperature ({FWAppObj.FWHost.RTDataManager.MaxTemperatureValue}°C)", -1);
                    return true;
                }
                else if (CommonHelper.DigitalPingMaxRetry == true)
                {
                    // Clears the shared flag for the same reason; this case is graded PASS.
                    CommonHelper.DigitalPingMaxRetry = false;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                    qITestResult.TestResult = TestResult.PASS;
                    qITestResult.UpdateTestDesc($"Digital Ping Retries Exceeded", -1);
                    return true;
                }
                else if (!(ObjComm.GetupdatedQImsgs().Count > 0))
                {
                    qITestResult.TestDesc = "";
                    qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping", -1);
                    qITestResult.TestResult = TestResult.SKIPPED;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                    return true;
                }
                else if (res)
                {
                    // Below 400 the run is graded on temperature. Otherwise the operator cools the
                    // object and the load steps down by 50; from 1250 it takes 18 steps to reach
                    // 350.
                    if (MaxLoad < 400.0)
                    {
                        ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                        double endvalu = temp.Max();
                        // The limit is inclusive: a peak of exactly maxtemp (60 from
                        // ExecuteTestcase) passes.
                        if (endvalu <= maxtemp)
                        {
                            qres.UpdateTestResult(TestResult.PASS);
                            qres.UpdateTestDesc("FO reached Max temperature of :" + endvalu.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);
                        }
                        else
                        {
                            qres.UpdateTestResult(TestResult.FAIL);
                            qres.UpdateTestDesc("FO reached Max temperature of :" + endvalu.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);
                        }
                        qITestResult.AddTest(qres, true);
                        return true;
                    }
                    else
                    {
                        ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                        DialogResult dialogResult = DialogResult.None;
                        // The capture is stopped before the prompt, so the next RUN_Load starts a
                        // fresh capture under a new run name.
                        dialogResult = CoolDownFOD(MaxLoad);
                        if (dialogResult == DialogResult.OK)
                        {
                            MaxLoad = MaxLoad - 50;
                            // False sends ExecuteTestcase's loop round again at the lowered load.
                            return false; ;
                        }
                        else
                        {
                            // Cancel at the cool-down prompt ends the test as aborted.
                            qres.UpdateTestResult(TestResult.Aborted);
                            qres.UpdateTestDesc("Test aborted !", -1);
                            qITestResult.AddTest(qres, true);
                            return true;
                        }
                    }
                }
                else
                {
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                    
                    // Power-transfer evidence is either a digital ping response seen in the power
                    // transfer phase, or a transfer error following the first FOD status message.
                    var temperat = ObjComm.m_StrmSrv.QiMsgList.FindAll(x => x.msgType == MsgType.Digital_Ping_Response && x.phaseType == Phase_Type.Power_transfer_Phase);
                    var transfererrormessages = ObjComm.m_StrmSrv.QiMsgList.Find(x => x.msgType == MsgType.FOD_Status);
                    bool hastransferError = false;
                    if (transfererrormessages != null)
                    {
                        var impdec = ObjComm.objhelper.GetImmediateQImsg(ObjComm.m_StrmSrv.QiMsgList, transfererrormessages, false, MsgDecodedEnum.GP_PLign_F_OHz);
                        if (impdec != null && impdec.msgType == MsgType.Transfer_Error)
                            hastransferError = true;
                    }
                    if (temperat.Count > 0 || hastransferError == true)
                    {
                        var endval = temp.Max();
                        if (endval <= maxtemp)
                        {
                            qres.UpdateTestResult(TestResult.PASS);
                            qres.UpdateTestDesc("FO reached Max temperature of :" + endval.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);
                        }
                        else
                        {
                            qres.UpdateTestResult(TestResult.FAIL);
                            qres.UpdateTestDesc("FO reached Max temperature of :" + endval.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);
                        }
                    }
                    else
                    {
                        // Without power-transfer evidence, the run is SKIPPED when the firmware
                        // asserted it could not send a correct FOD; otherwise the base station
                        // refusing power is graded PASS.
                        var assertcheck = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.MsgDesc == TestStatus.Unable_to_send_correct_FOD.ToString());
                        if(assertcheck != null)
                            qres.UpdateTestResult(TestResult.SKIPPED);
                        else
                            qres.UpdateTestResult(TestResult.PASS);
                        qres.UpdateTestDesc("Power transmitter failed to enter Power transfer Phase", -1);
                    }
                    qITestResult.AddTest(qres, true);
                    return true;
                }
            }
            else
            {
                status = true;
                ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                qITestResult.UpdateTestResult(TestResult.SKIPPED);
                qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.", -1);
                return status;
            }
        }
        /// <summary>
        /// Turns on the thermomux when temperature data is off, so the object's temperature can be
        /// watched while cooling. It then returns the operator's OK to retry or Cancel to abort.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult dialogResult = DialogResult.Cancel;
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);

            dialogResult = ObjComm.ShowMessageFODTestCases
                ("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA \n" +
                "Click OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine,
                FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information);

            return dialogResult;
        }
        /// <summary>
        /// Builds the status the wait in RUN_Load displays. Its one element expects a digital ping
        /// response and carries the operator texts for the received and not-received cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> ListElements = new List<StatusMessageElement>();
            StatusMessageElement communicationAckg = new StatusMessageElement(MsgType.Digital_Ping_Response, false, 1, MsgDecodedEnum.GP_PLign_F_OHz, null);
            communicationAckg.strReceivedExpData = "Tester established Communication with BSUT.";
            communicationAckg.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            ListElements.Add(communicationAckg);
            return (new StatusMessage(ListElements, 1));
        }
        /// <summary>
        /// Renames the last capture from its "_Run&lt;n&gt;" name to the plain test id, using the
        /// icount from the final run. Any exception is logged, and the method always returns false.
        /// </summary>
        public Boolean ValidateTest()
        {
            Boolean status = false;
            try
            {
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + "_Run" + icount.ToString(), testObj.TestId);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Operations, (testCase.TestId + " -> ValidateTest()" + ex));
            }
            return status;

        }
        /// <summary>
        /// Checks the FOD packets the tester sent in the negotiation phase against the coil's Q
        /// factor and resonance frequency. It needs at least one entry in qIvalidationhelpers,
        /// whose first entry's messages decide whether anything was captured; the phases come from
        /// the argument. The result is added to itest in every branch.
        /// </summary>
        public Boolean ValidateTest(QIvalidationhelper qIvalidationhelper, QITestResult itest)
        {
            Boolean status = false;
            List<QIMsg> qiMsgs = qIvalidationhelpers[0].qIMsgs;
            QITestResult _testres = new QITestResult("TD_10_2_4 : Verify FOD data packets", ((Int32)TestExecutionSrcMethodIDEnum.TestExecutionSrcMethodID_1));
            QIProtocolTimeParams ProtocolTimeParams = new QIProtocolTimeParams();
            if (qiMsgs.Count > 0)
            {
                // Q factor and resonance frequency of the MP3 coil, used as the references below.
                double val = ObjComm.objhelper.updateCoilQFactor(CoilType.TPRWPC3MP3);
                double Rfvalue = ObjComm.objhelper.updateCoilResonenseFreq(CoilType.TPRWPC3MP3);
                QIPhaseControl qIPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.Power_Transmitter_Data_Not_Available);
                if (qIPhase != null)
                {
                    List<QIMsg> temlist = new List<QIMsg>();
                    // Takes the last FOD status messages for selector 0 (Q factor) and selector 1
                    // (resonance); either may be missing, and both are graded against the same
                    // result.
                    QIMsg temQI = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhase.qIMsgs, MsgType.FOD_Status, MsgDecodedEnum.US_Version, 0), RF = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhase.qIMsgs, MsgType.FOD_Status, MsgDecodedEnum.US_Version, 1);
                    if (temQI != null)
                        temlist.Add(temQI);
                    if (RF != null)
                        temlist.Add(RF);
                    if (temlist.Count > 0)
                    {
                        foreach (QIMsg item in temlist)
                        {
                            QIMsgElement selectionFactor = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.US_Version);
                            if (selectionFactor != null && selectionFactor.DecodedVal == 0)
                            {
                                // Expected Q factor is the coil's value less 10 percent, with a
                                // tolerance of plus or minus 1. For example, 50 gives 45, so 44 to
                                // 46 pass and other values mark the result SKIPPED.
                                Int32 refVal = ObjComm.objhelper.nearestNumberToDouble(val - (val * 10 / 100));
                                QIMsgElement FOD_QF = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.GP_SRQ_PENDING);
                                // A missing element is graded like an out-of-range value.
                                if (FOD_QF == null || FOD_QF?.DecodedVal < refVal - 1 || FOD_QF?.DecodedVal > refVal + 1)
                                    _testres.UpdateTestResult(TestResult.SKIPPED);
                                else
                                    _testres.UpdateTestResult(TestResult.PASS);
                                _testres.UpdateTestDesc("Tester set FOD/QF value to " + FOD_QF?.DecodedVal.ToString("#0.##"), -1);
                            }
                            else if (selectionFactor != null && selectionFactor.DecodedVal == 1)
                            {
                                // Expected resonance value is the coil's value plus 2 percent,
                                // with the same tolerance. For example, 100 gives 102, so 101 to
                                // 103 pass.
                                Int32 refVal = ObjComm.objhelper.nearestNumberToDouble(Rfvalue + (Rfvalue * 2 / 100));
                                QIMsgElement FOD_QF = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.GP_SRQ_PENDING);
                                if (FOD_QF == null || FOD_QF?.DecodedVal < refVal - 1 || FOD_QF?.DecodedVal > refVal + 1)
                                    _testres.UpdateTestResult(TestResult.SKIPPED);
                                else
                                    _testres.UpdateTestResult(TestResult.PASS);
                                // When the element is missing, the null-conditional leaves the
                                // value text empty.
                                _testres.UpdateTestDesc("Tester set FOD/RF value to " + FOD_QF?.DecodedVal.ToString("#0.##"), -1);
                            }

                        }
                    }
                    else
                    {
                        // Neither FOD status message was found in the negotiation phase, so the
                        // check is skipped.
                        _testres.UpdateTestResult(TestResult.SKIPPED);
                        _testres.UpdateTestDesc("Tester failed to send FOD packets, verify setup and re-run", -1);
                    }
                }
                else
                {
                    _testres.UpdateTestResult(TestResult.SKIPPED);
                    _testres.UpdateTestDesc("BSUT couldnot enter into Negotiation Phase, verify setup and re-run", -1);
                }

                itest.AddTest(_testres, true);

            }
            else
            {
                _testres.UpdateTestResult(TestResult.SKIPPED);
                _testres.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);

                itest.AddTest(_testres, true);
            }

            return status;

        }
        #endregion
    }

}
