/*
 * Runs a foreign-object heating test for a transmitter under test. The run only goes ahead with
 * the PT_MP profile, when the test is selected and the operator confirms. ExecuteTestcase sets a
 * starting load from the potential power and calls RUN_Load repeatedly. RUN_Load configures the
 * tester, waits for the message sequence and reads the peak thermomux temperature. It then either
 * records a verdict or, after a cool-down prompt, lowers the load by 50 and asks for another run.
 * Messages captured afterwards are stored in qIvalidationhelpers for ValidateTest, which checks
 * the Q-factor and resonance values the tester reported in FOD packets. The shared icount names
 * each run's signal capture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataModelTPR;
using QiDataResultsModel;
using AppFrameWork;
using System.Windows.Forms;
using LordeLix;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    public class TD_10_2_4_MP_TX_PREF_FOD_MP_TC3a : iTestCase
    {
        #region Veriables
        /// <summary>
        /// The constructor fills this from the tester configuration factory, and every tester API
        /// call and message capture in this class goes through it.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;                         // object for QI_TesterCommCfg class
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        private TestCaseDetails testObj = null;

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
        /// The 1250 default is replaced in ExecuteTestcase before any run, lowered by 50 after each
        /// cooled-down retry, and ends the retry loop once it drops below 400.
        /// </summary>
        double MaxLoad = 1250.0;
        /// <summary>
        /// Counts RUN_Load calls; each run's signal capture is stopped under TestId + "_Run" +
        /// icount, and ValidateTest renames the last one.
        /// </summary>
        int icount = 0;

        #endregion
        /// <summary>
        /// The comm object is requested with false and the validation list starts empty, so
        /// ValidateTest(helper, test) relies on ExecuteTestcase having added an entry first.
        /// </summary>
        public TD_10_2_4_MP_TX_PREF_FOD_MP_TC3a()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Every path leaves result at false, so callers get the outcome from
        /// testCase.TestResultObject rather than from the return value.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool result = false;

            // Other profiles get no hardware activity at all; they are only marked NA with an
            // explanatory description.
            if (QIHelper._dutProfile == DutProfile.PT_MP)
            {
                // The temperature stream is turned on here before any run because RUN_Load refuses
                // to start unless both this flag and TemperatureDataEnabled are true; it is
                // switched off again after the selected branch completes.
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
                DialogResult dr;
                int maxtemp = 0;

                dr = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.",
                                                 FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk,
                                                 MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);

                // If the test is not selected, or the spacer prompt is not answered with OK, no
                // load run happens and only the temperature stream is toggled on and off.
                if (testCase.TestResultObject.m_IsSelected)
                {

                    string messageFOD = "Please place 5.0mm Spacer in between TPR#MP3 coil and RFO#1 and click Ok.";

                    MessageBoxButtons optionsFOD_BtnCollections = MessageBoxButtons.OK;

                    WebUIMessageReply r = FWAppObj.FWHost.ShowMessage(messageFOD, "", "", optionsFOD_BtnCollections, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);

                    if (r.ResponseButton == ResponseButton.OK)
                    {
                        // Starting load is PotentialPowerValue * 1000 / 12000 * 1000; for example
                        // a value of 15 gives 15 * 1000 / 12000 * 1000 = 1250, matching the field
                        // default.
                        MaxLoad = QIHelper.PotentialPowerValue * 1000.0 / 12000.0 * 1000.0;
                        CommonHelper.IsSkip_testCase = false;

                        // RUN_Load returns false only after the operator confirms cool-down with
                        // OK, so this loop repeats one run per 50-unit load step and ends on any
                        // verdict, abort or setup failure.
                        while (true)
                        {
                            if (RUN_Load(testCase.TestResultObject, CoilType.TPR_MP3, 60))
                            {
                                break;
                            }

                        }

                        // Passing false here mirrors the true calls made inside RUN_Load, leaving
                        // these two settings switched off once all runs are over.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(false, (byte)QIHelper.PotentialPowerValue);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(false, (byte)QIHelper.PotentialPowerValue);

                        // Captured messages are stored under CalibrateEnd; ValidateTest later
                        // reads the messages of the first entry in this list.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.CalibrateEnd, CoilType.Digital_Ping));
                    }
                }
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
            }
            else
            {
                // NA plus a description is all that is recorded for non-PT_MP profiles.
                testObj.TestResultObject.UpdateTestResult(TestResult.NA);

                var message = "Test case is not Applicable to Base Power Profile BSUT's.";
                testObj.TestResultObject.UpdateTestDesc(message, -1);
            }
            return result;
        }

        /// <summary>
        /// Returns true when the test has finished with a recorded outcome and false when another
        /// run at a lower MaxLoad is wanted. maxtemp is the temperature limit in °C that the
        /// verdict compares against.
        /// </summary>
        public bool RUN_Load(QITestResult qITestResult, CoilType coil, int maxtemp)
        {
            bool Istestdone = false;
            // Incremented before anything else so every exit path below stops the service under
            // the same run-specific name.
            icount = icount + 1;


            List<MeasurementChannels> AMChannels = new List<MeasurementChannels>() { MeasurementChannels.Channel_0, MeasurementChannels.Channel_1, MeasurementChannels.Channel_2,
                MeasurementChannels.Channel_3, MeasurementChannels.Channel_11, MeasurementChannels.Channel_12 };
            // Capture starts before the thermomux check, which is why the else branch at the end
            // still has to stop the service.
            ObjComm.Start_Service(testCase.TestId, AMChannels, true, 495);

            // Without live thermomux data the run cannot judge heating, so the else branch ends
            // the test as SKIPPED instead of powering the coil.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable == true && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled == true)
            {
                Istestdone = true;

                // The coil is removed before the tester is reconfigured and only placed back,
                // together with the FOD, after all settings below are applied.
                m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.TPR_MP3, true);

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);

                QIHelper.IsFODTestEnabled = false;

                // Enables peak tracking so MaxTemperatureValue reflects the highest reading during
                // this run; it is read and disabled right after the wait below.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.SetPotentialPower((byte)LordeLix.QIHelper.PotentialPowerValue);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(true, (byte)LordeLix.QIHelper.PotentialPowerValue);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(true, (byte)LordeLix.QIHelper.PotentialPowerValue);

                ObjComm.StartTestCase_V_1_3(4, CoilType.TPR_MP3, SectionID.RFO_1_SECTION, true, false, null, false, -1, false, 0, false, false, -1);

                // The three keys are paired by position with the three offsets passed in values,
                // so both lists must keep the same length and order.
                List<int> rpkeys = new List<int>() { 335, 500, 750 };
                List<double> values = new List<double>() { 0.0, -0.3, -0.3 };
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, rpkeys, values);

                // Load resistance is the inverse of MaxLoad: 12000 / 1250 * 1000 = 9600, and after
                // one step down 12000 / 1200 * 1000 = 10000, so each retry raises the resistance.
                int LoadMin = (int)(12000.0 / MaxLoad * 1000.0);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, LoadMin);

                m_ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);

                ObjComm.HwCoilAction(testCase.TestCaseEnum);

                // Blocks while the tester waits for the status message built by AddStatusMsgs; the
                // limit maxtemp is also handed over, and the flags checked below are read after
                // this call returns.
                Boolean Pass = ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, ObjComm.QITimingParameters._10_MinutesDelay, 0, AddStatusMsgs(), 600, maxtemp);

                // The peak is read before peak tracking is switched off; the list only ever holds
                // this one value, so its Max() is that value.
                double currentmaxTemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                List<double> listmaxtemp = new List<double>();
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                listmaxtemp.Add(currentmaxTemp);
                QITestResult itest = new QITestResult("FOD Temperature check");

                CommonHelper.IsTestcasesavin = false;


                // The checks run in priority order: over-temperature stop, digital ping retries,
                // no captured messages, then the Pass result; each flag is cleared after being
                // read so the next run does not see a stale value.
                if (ModuleHelperTPR.fodReachedMaxTemp)
                {
                    ModuleHelperTPR.fodReachedMaxTemp = false;

                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString(), null, false);
                    qITestResult.UpdateTestResult(TestResult.FAIL);
                    qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)",
                        FWAppObj.FWHost.RTDataManager.MaxTemperatureValue), -1);
                    Istestdone = true;
                    return Istestdone;

                }

                else if (CommonHelper.DigitalPingMaxRetry)
                {
                    // The shared retry flag is reset before the run is stopped, and the test ends
                    // as NA.
                    CommonHelper.DigitalPingMaxRetry = false;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString(), null, false);
                    qITestResult.TestResult = TestResult.NA;
                    qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded", -1);
                    Istestdone = true;
                    return Istestdone;
                }
                else if (ObjComm.GetupdatedQImsgs().Count <= 0)
                {
                    // The old description is cleared before the new one is added, and an empty
                    // capture ends the test as SKIPPED.
                    qITestResult.TestDesc = "";
                    qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping", -1);
                    qITestResult.TestResult = TestResult.SKIPPED;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString(), null, false);
                    Istestdone = true;
                    return Istestdone;
                }
                else if (Pass)
                {

                    // Below 400 the load cannot be stepped down further, so the peak temperature
                    // decides: at or under maxtemp gives NA, above gives FAIL.
                    if (MaxLoad < 400)
                    {
                        ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString(), null, false);

                        // With maxtemp 60, a peak of 58.2 records NA and 61.0 records FAIL; note
                        // the description says "<" although equality also gives NA.
                        double maxtemperatureRFO = listmaxtemp.Max();
                        if (maxtemperatureRFO <= maxtemp)
                        {
                            itest.UpdateTestResult(TestResult.NA);
                            itest.UpdateTestDesc(string.Concat("FO reached Max temperature of :", maxtemperatureRFO.ToString("##.###")
                                + " °C, Spec Limit is [ <", maxtemp.ToString(), " °C]"), -1);
                        }
                        else
                        {
                            itest.UpdateTestResult(TestResult.FAIL);
                            itest.UpdateTestDesc(string.Concat("FO reached Max temperature of :", maxtemperatureRFO.ToString("##.###") + " °C , Spec Limit is [ <", maxtemp.ToString(), " °C]"), -1);
                        }
                        qITestResult.AddTest(itest, true);
                        Istestdone = true;
                        return Istestdone;
                    }
                    else
                    {

                        ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString(), null, false);

                        DialogResult OutputResult = DialogResult.None;
                        // The service is stopped before the prompt so the operator can wait for
                        // cool-down without capture running.
                        OutputResult = CoolDownFOD(MaxLoad);
                        if (OutputResult == DialogResult.OK)
                        {
                            // Returning false with the reduced load makes ExecuteTestcase call
                            // RUN_Load again, for example 1250 then 1200 then 1150.
                            MaxLoad = MaxLoad - 50;
                            Istestdone = false;
                            return Istestdone;
                        }
                        else
                        {
                            // Cancel on the cool-down prompt ends the loop with an Aborted
                            // sub-result.
                            itest.UpdateTestResult(TestResult.Aborted);
                            itest.UpdateTestDesc("Test aborted !", -1);
                            qITestResult.AddTest(itest, true);
                            Istestdone = true;
                            return Istestdone;
                        }
                    }
                }
                else
                {
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString(), null, false);

                    // When Pass is false, either ping-phase instance_283 messages or an ACK
                    // straight after a FOD_Status message count as the link having worked, and the
                    // temperature verdict is applied.
                    List<QIMsg> QImsg = ObjComm.m_StrmSrv.QiMsgList.FindAll(x => x.msgType == MsgType.instance_283 && x.phaseType == Phase_Type.Ping_Phase);

                    QIMsg fodStatusMsg = ObjComm.m_StrmSrv.QiMsgList.Find(x => x.msgType == MsgType.FOD_Status);
                    bool isAcknowledged = false;
                    if (fodStatusMsg != null)
                    {
                        // Only the message right after the first FOD_Status is checked; any other
                        // reply type leaves isAcknowledged false.
                        QIMsg replyMsg = ObjComm.objhelper.GetImmediateQImsg(ObjComm.m_StrmSrv.QiMsgList, fodStatusMsg, false, MsgDecodedEnum.Presence);
                        if (replyMsg != null && replyMsg.msgType == MsgType.ACK)
                            isAcknowledged = true;
                    }

                    if (QImsg.Count > 0 || isAcknowledged)
                    {
                        double maxtemperatureRFO = listmaxtemp.Max();
                        if (maxtemperatureRFO <= maxtemp)
                        {
                            itest.UpdateTestResult(TestResult.NA);
                            itest.UpdateTestDesc(string.Concat("FO reached Max temperature of :", maxtemperatureRFO.ToString("##.###") + " °C, Spec Limit is [ <", maxtemp.ToString(), " °C]"), -1);
                        }
                        else
                        {
                            itest.UpdateTestResult(TestResult.FAIL);
                            itest.UpdateTestDesc(string.Concat("FO reached Max temperature of :", maxtemperatureRFO.ToString("##.###") + " °C , Spec Limit is [ <", maxtemp.ToString(), " °C]"), -1);
                        }
                    }
                    else
                    {
                        // With no link evidence, a recorded FAIL_NAK assertion turns the
                        // sub-result into SKIPPED, otherwise it is NA; the description is the same
                        // either way.
                        AssersionMsg Assmsg1 = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.MsgDesc == TestStatus.FAIL_NAK.ToString());


                        if (Assmsg1 != null)
                            itest.UpdateTestResult(TestResult.SKIPPED);
                        else
                            itest.UpdateTestResult(TestResult.NA);

                        itest.UpdateTestDesc("Power transmitter failed to enter Power transfer Phase", -1);
                    }
                    qITestResult.AddTest(itest, true);
                    Istestdone = true;
                    return Istestdone;
                }
            }
            else
            {
                // This run is finished even though nothing was measured, so ExecuteTestcase's loop
                // stops as well.
                Istestdone = true;
                ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString(), null, false);
                qITestResult.UpdateTestResult(TestResult.SKIPPED);
                qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.", -1);
                return Istestdone;
            }

        }
        /// <summary>
        /// cutOffCurrent is only used in the message text, formatted with up to three decimals, for
        /// example 1250 shows as "1250" and 1200.5 as "1200.5".
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult result = DialogResult.Cancel;

            // Thermomux is switched on if its data has stopped, so temperature can be watched
            // while cooling.
            if (FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled == false) ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);

            // The dialog's own choice is returned, so OK triggers a retry in RUN_Load and Cancel
            // records an abort.
            result = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") +
                        " mA \nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case"
                        + Environment.NewLine,
                FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
            return result;
        }
        /// <summary>
        /// Builds the status message that waitforvalidMsgsFOD_FOD_NAK_Skip waits for: one element
        /// expecting the presence of instance_283, with texts shown for received and
        /// not-yet-received states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statuselement = new List<StatusMessageElement>();

            StatusMessageElement stat1 = new StatusMessageElement(MsgType.instance_283, false, 1,
                                                             MsgDecodedEnum.Presence, null);

            stat1.strReceivedExpData = "Tester established Communication with BSUT.";
            stat1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";

            statuselement.Add(stat1);
            return new StatusMessage(statuselement, 1);
        }
        public bool ValidateTest()
        {
            bool result = false;
            try
            {
                // Renames the last run's capture from TestId_RunN back to TestId; failures are
                // only logged and the method still returns false.
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + "_Run" + icount.ToString(), testObj.TestId);

            }
            catch (Exception err)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + err.ToString());
            }
            return result;
        }
        /// <summary>
        /// The message check reads the first stored helper, while the phase lookup uses the helper
        /// passed in.
        /// </summary>
        public bool ValidateTest(QIvalidationhelper qIvalidationhelper, QITestResult itest)
        {
            bool result = false;
            // Indexing element 0 requires ExecuteTestcase to have added at least one helper.
            List<QIMsg> RxedMessage = qIvalidationhelpers[0].qIMsgs;
            QITestResult test1 = new QITestResult("TD_10_2_4 : Verify FOD data packets", 1);
            QIProtocolTimeParams timeOutObj = new QIProtocolTimeParams();

            if (RxedMessage.Count > 0)
            {
                // Expected values come from the tester's coil settings for TPR_MP3, the same coil
                // RUN_Load selects.
                double QFactorVal = ObjComm.objhelper.updateCoilQFactor(CoilType.TPR_MP3);
                double ResonenanceFreqVal = ObjComm.objhelper.updateCoilResonenseFreq(CoilType.TPR_MP3);
                // FOD packets are only looked for inside the InitialPowerTransfer phase; a null
                // result means that phase was not found and the check is SKIPPED.
                QIPhaseControl NIphasectrl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl,
                                                                                  Phase_Type.InitialPowerTransfer, 0, 0, MsgType.Unknown);

                if (NIphasectrl != null)
                {
                    List<QIMsg> QImsg = new List<QIMsg>();

                    // The two lookups differ only in the fourth argument; each result is added
                    // only when found.
                    QIMsg msg1 = ObjComm.objhelper.GetExpectedLastQIMessage(NIphasectrl.qIMsgs,
                                                                            MsgType.FOD_Status,
                                                                            MsgDecodedEnum.FDTQFactor,
                                                                            0, -1);

                    QIMsg msg2 = ObjComm.objhelper.GetExpectedLastQIMessage(NIphasectrl.qIMsgs,
                                                                            MsgType.FOD_Status,
                                                                            MsgDecodedEnum.FDTQFactor,
                                                                            1, -1);

                    if (msg1 != null) QImsg.Add(msg1);
                    if (msg2 != null) QImsg.Add(msg2);

                    // Each packet's FDTQFactor element selects the check: 0 compares against the
                    // Q-factor value, 1 against the resonance frequency value, and other values
                    // leave test1 unchanged.
                    if (QImsg.Count > 0)
                    {
                        foreach (QIMsg instance in QImsg)
                        {
                            QIMsgElement element = ObjComm.objhelper.GetQIdecodedElement(instance.iMsgElements, MsgDecodedEnum.FDTQFactor);
                            if (element != null && element.DecodedVal == 0)
                            {

                                // Expected value is the coil Q-factor reduced by 10% and rounded
                                // by nearestNumberToDouble; for a Q-factor of 50 that is 45, so
                                // reported values from 44 to 46 give NA and anything else SKIPPED.
                                int converted_value = ObjComm.objhelper.nearestNumberToDouble(QFactorVal - QFactorVal * 10.0 / 100.0);

                                QIMsgElement element1 = ObjComm.objhelper.GetQIdecodedElement(instance.iMsgElements, MsgDecodedEnum.QFactor);
                                // A missing QFactor element also gives SKIPPED; the description
                                // then ends without a value.
                                if (element1 == null || element1?.DecodedVal < converted_value - 1)
                                    test1.UpdateTestResult(TestResult.SKIPPED);
                                else if (element1?.DecodedVal > converted_value + 1)
                                    test1.UpdateTestResult(TestResult.SKIPPED);
                                else
                                    test1.UpdateTestResult(TestResult.NA);

                                test1.UpdateTestDesc("Tester set FOD/QF value to " + element1?.DecodedVal.ToString("#0.##"));

                            }
                            else if (element != null && element.DecodedVal == 1)
                            {
                                // Expected value is the resonance frequency raised by 2%; for 100
                                // that is 102, accepting 101 to 103. The reported value is still
                                // taken from the QFactor element.
                                int converted_value = ObjComm.objhelper.nearestNumberToDouble(ResonenanceFreqVal + ResonenanceFreqVal * 2.0 / 100.0);

                                QIMsgElement element1 = ObjComm.objhelper.GetQIdecodedElement(instance.iMsgElements, MsgDecodedEnum.QFactor);
                                if (element1 == null || element1?.DecodedVal < converted_value - 1)
                                    test1.UpdateTestResult(TestResult.SKIPPED);
                                else if (element1?.DecodedVal > converted_value + 1)
                                    test1.UpdateTestResult(TestResult.SKIPPED);
                                else
                                    test1.UpdateTestResult(TestResult.NA);

                                test1.UpdateTestDesc("Tester set FOD/RF value to " + element1?.DecodedVal.ToString("#0.##"));

                            }
                        }
                    }
                    else
                    {
                        // The phase was found but neither lookup returned an FOD_Status packet.
                        test1.UpdateTestResult(TestResult.SKIPPED);
                        test1.UpdateTestDesc("Tester failed to send FOD packets, verify setup and re-run");
                    }
                }
                else
                {
                    test1.UpdateTestResult(TestResult.SKIPPED);
                    test1.UpdateTestDesc("BSUT couldnot enter into Negotiation Phase, verify setup and re-run");
                }

                itest.AddTest(test1, true);
            }
            else
            {
                // An empty first capture skips every other check, and the sub-result is still
                // attached to itest.
                test1.UpdateTestResult(TestResult.SKIPPED);
                test1.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                itest.AddTest(test1, true);
            }
            return result;
        }
    }
}
