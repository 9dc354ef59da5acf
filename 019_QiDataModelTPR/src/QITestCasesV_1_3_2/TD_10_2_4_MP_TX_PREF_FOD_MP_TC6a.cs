/*
 * Runs a Qi foreign-object heating test against an EPP base station. ExecuteTestcase prompts the
 * operator and then calls RUN_Load repeatedly; each run configures the tester, loads the receiver
 * at the current MaxLoad, waits for messages and grades the highest foreign-object temperature. A
 * valid run with MaxLoad at 400 or more asks the operator to cool the object and retries 50 lower,
 * so MaxLoad and the run counter icount are state shared across runs. After the loop, the captured
 * messages go into qIvalidationhelpers, which the two-argument ValidateTest reads to check the FOD
 * quality-factor and resonance values.
 */
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    using AppFrameWork;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Windows.Forms;
    using QiDataResultsModel;
    using LordeLix;
    public class TD_10_2_4_MP_TX_PREF_FOD_MP_TC6a : iTestCase
    {
        #region Variables

        /// <summary>
        /// Shared tester communication object obtained in the constructor; every tester command,
        /// stream service and message lookup below goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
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

        /// <summary>
        /// Message snapshots taken at the end of ExecuteTestcase; the two-argument ValidateTest
        /// reads element 0 of this list, so it depends on ExecuteTestcase having added one.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Load current in mA for the next run. ExecuteTestcase replaces this default from the
        /// potential power, and each cooled-down retry lowers it by 50.
        /// </summary>
        double MaxLoad = 1250;
        /// <summary>
        /// Counts RUN_Load calls on this instance and is never reset, so capture names run _Run1,
        /// _Run2 and so on, and ValidateTest() renames the capture of the latest run.
        /// </summary>
        int icount = 0;
        #endregion

        #region Constructor

        public TD_10_2_4_MP_TX_PREF_FOD_MP_TC6a()
        {
            // Both fields are set here so the properties are usable before ExecuteTestcase runs;
            // the validation list starts empty.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        #endregion

        #region Methods Defined in Structure

        public bool ExecuteTestcase()
        {
            bool blnResult = false;
            // Only the EPP profile runs this test, and every other profile is marked
            // NotApplicable without touching the tester.
            if (QIHelper._dutProfile == DutProfile.EPP)
            {
                // The temperature stream must be on before RUN_Load, which treats a disabled
                // stream as a thermomux failure; it is switched off again after the runs.
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
                DialogResult dr = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Information);
                    // An unselected case skips all runs and leaves qIvalidationhelpers empty,
                    // though the temperature stream is still turned off below.
                    if (testCase.TestResultObject.m_IsSelected)
                    {
                        WebUIMessageReply reply = FWAppObj.FWHost.ShowMessage("Please place RFO#3 in between TPR#MP3 and Base Station and click Ok.", "", "", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                        if (reply.ResponseButton == ResponseButton.OK)
                        {
                            // Starting current scales linearly with the potential power; it
                            // replaces the current value on every execution, so a MaxLoad lowered
                            // by an earlier execution does not carry over.
                            MaxLoad = QIHelper.PotentialPowerValue * 1000 / 12000 * 1000;
                            CommonHelper.IsSkip_testCase = false;
                            // Repeats runs until RUN_Load returns true. It returns false only when
                            // a valid run at a MaxLoad of 400 or more is followed by the operator
                            // confirming cool-down, by which point MaxLoad has dropped by 50.
                            // Starting from 1250, if every run is valid and every cool-down is
                            // confirmed, the loop ends after the 19th run, at 350.
                            while (true)
                            {
                                if (RUN_Load(testCase.TestResultObject, AppFrameWork.CoilType._12V_CY75_WPCH63_FFL55_UNAMA10_5toUnama09_BSUTCoil, 80))
                                {
                                    break;
                                }
                            }
                            // Turns off the SRQ MP and GP settings that RUN_Load enabled, then
                            // stores the messages accumulated in the comm object for the later
                            // validation.
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(false, (byte)QIHelper.PotentialPowerValue);
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(false, (byte)QIHelper.PotentialPowerValue);
                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, CoilType.LPP_AND_MAX_TX_POWER));


                        }
                    }
                    FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
            }
            else
            {
                // Non-EPP profiles get NA with an explanatory description, and no tester command
                // is sent.
                this.testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                this.testObj.TestResultObject.UpdateTestDesc("Test case is not Applicable to Base Power Profile BSUT's.");
            }

            return blnResult;
        }

        /// <summary>
        /// Performs one load run and grades it into qITestResult. True means the outcome is final
        /// and the caller stops; false means retry at the already lowered MaxLoad. maxtemp is the
        /// foreign-object temperature limit in °C, used both by the message wait and by the
        /// grading.
        /// </summary>
        public bool RUN_Load(QiDataResultsModel.QITestResult qITestResult, AppFrameWork.CoilType coil, int maxtemp)
        {
            bool blnResult = false;
            // Incremented before the service starts, so each run's capture name is unique.
            icount++;
            List<MeasurementChannels> channelsList = new List<MeasurementChannels>() { MeasurementChannels.C1_Ambient, MeasurementChannels.C2_FOD, MeasurementChannels.C3_Reserved, MeasurementChannels.C4_UI, MeasurementChannels.C12_FOD, MeasurementChannels.C13_UI };
            ObjComm.Start_Service(testCase.TestId, channelsList, true, 495);
            // Both the stream flag set by ExecuteTestcase and live thermomux data are required.
            // Without them the run ends in the final else with Error and returns true, so the loop
            // does not repeat.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                blnResult = true;
                m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);
                // Tester setup order: clear the previous case, select the coil, set the reference
                // Q factor and resonance frequency, then apply the power and SRQ settings before
                // the test case starts.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coil, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);
                QIHelper.IsFODTestEnabled = false;
                // Max-temperature tracking is switched on here and read once the wait ends, so
                // MaxTemperatureValue covers only this run.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
               
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.SetPotentialPower((byte)QIHelper.PotentialPowerValue);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(true, (byte)QIHelper.PotentialPowerValue);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(true, (byte)QIHelper.PotentialPowerValue);

                if (QIHelper.m_CommunicationProtocol == DevType.PCTx || QIHelper.m_CommunicationProtocol == DevType.MPPAT_UPP)
                {
                    byte[] NegoFODQ, NegoFODR;
                    // The packet strings are hyphen-separated hex bytes, e.g. "0A-1F" gives {0x0A,
                    // 0x1F}; a token that is not valid hex makes byte.Parse throw.
                    NegoFODQ = QIHelper.PktStrQByte.Split('-').Select(tr => byte.Parse(tr, System.Globalization.NumberStyles.AllowHexSpecifier)).ToArray();
                    NegoFODR = QIHelper.PktStrRByte.Split('-').Select(tr => byte.Parse(tr, System.Globalization.NumberStyles.AllowHexSpecifier)).ToArray();
                    ObjComm.objTester.ObjTesterAPI.ObjPCTxAPILib.ConfigPCTXFODNegoPkts(NegoFODQ, NegoFODR);
                }
                ObjComm.StartTestCase_V_1_3(4, coil, SectionID.TD_10_2_4_MP_TX_PREF_FOD_MP_TC6a, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int> { 335, 500, 750 }, new List<double> { 0, -0.3, -0.3 });
                // Sets the load from MaxLoad as 12000 / MaxLoad * 1000, so 1250 gives 9600 and 400
                // gives 30000. MaxLoad is a double, so 350 gives 34285.7 before the int cast
                // truncates it to 34285.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, (int)((12000 / MaxLoad) * 1000));
                m_ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);
                ObjComm.HwCoilAction(testCase.TestCaseEnum);

                // Blocks while messages are collected. AddStatusMsgs supplies the
                // communication-established check and maxtemp is passed through; the returned flag
                // selects the valid-run branch below.
                bool blnIsvalid = ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, ObjComm.QITimingParameters._10_MinutesDelay, 0, AddStatusMsgs(), 600, maxtemp);

                // Read before tracking is disabled so the captured peak belongs to this run.
                double MAXFODTemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;

                // Holds only the one reading, so tooltip.Max() below is just this run's peak.
                List<double> tooltip = new List<double>();
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                tooltip.Add(MAXFODTemp);
                QiDataResultsModel.QITestResult testTemp = new QiDataResultsModel.QITestResult("FOD Temperature check");
                CommonHelper.IsTestcasesavin = false;
                // The checks run in priority order: over-temperature stop, digital ping retries
                // exhausted, no Qi messages at all, then the wait result. Each of the first three
                // resets its flag where one exists, stops the service under the run's capture name
                // and returns true.
                if (ModuleHelperTPR.fodReachedMaxTemp)
                {
                    ModuleHelperTPR.fodReachedMaxTemp = false;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                    qITestResult.UpdateTestResult(TestResult.FAIL);
                    qITestResult.UpdateTestDesc("Tester Force stopped Testcase due to reading high temperature (" + FWAppObj.FWHost.RTDataManager.MaxTemperatureValue + "°C)");
                    return true;
                }
                else if (CommonHelper.DigitalPingMaxRetry)
                {
                    CommonHelper.DigitalPingMaxRetry = false;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                    qITestResult.TestResult = TestResult.NA;
                    qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded");
                    return true;
                }
                else if (!(ObjComm.GetupdatedQImsgs().Count > 0))
                {
                    qITestResult.TestDesc = "";
                    qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping");
                    qITestResult.TestResult = TestResult.Error;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                    return true;
                }
                else if (blnIsvalid)
                {
                    // Below 400 the run is final and the temperature is graded. At 400 or more the
                    // operator cools the object and the run repeats 50 lower, so a valid run at
                    // 1250 leads to a run at 1200.
                    if (MaxLoad < 400)
                    {
                        ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                        double MaxTemp = tooltip.Max();

                        // At or under the limit counts as NA and above it as FAIL, e.g. with
                        // maxtemp 80 a peak of 80.0 gives NA and 80.1 gives FAIL.
                        if (MaxTemp <= maxtemp)
                        {
                            testTemp.UpdateTestResult(TestResult.NA);
                            testTemp.UpdateTestDesc("FO reached Max temperature of :" + MaxTemp.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp + " °C]");
                        }
                        else
                        {
                            testTemp.UpdateTestResult(TestResult.FAIL);
                            testTemp.UpdateTestDesc("FO reached Max temperature of :" + MaxTemp.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp + " °C]");
                        }

                        qITestResult.AddTest(testTemp);
                        blnResult = true;
                        return blnResult;
                    }
                    else
                    {
                        ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                        DialogResult result = DialogResult.None;
                        // OK lowers MaxLoad and returns false, which makes ExecuteTestcase's loop
                        // run again; Cancel records an Aborted subresult and ends the loop.
                        result = CoolDownFOD(MaxLoad);
                        if (result == DialogResult.OK)
                        {
                            MaxLoad = MaxLoad - 50;
                            blnResult = false;
                            return blnResult;
                        }
                        else
                        {
                            testTemp.UpdateTestResult(TestResult.Aborted);
                            testTemp.UpdateTestDesc("Test aborted !");
                            qITestResult.AddTest(testTemp);
                            blnResult = true;
                            return blnResult;
                        }
                    }
                }
                else
                {
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                    // An invalid wait is still graded on temperature when power transfer was
                    // reached. That is shown either by a combined message in the power transfer
                    // phase or by the message just before End_Power_Transfer having type code
                    // 0xAB28.
                    List<AppFrameWork.QIMsg> loQIMsg = ObjComm.m_StrmSrv.QiMsgList.FindAll(x => x.msgType == MsgType.CmblMsgPkt && x.phaseType == Phase_Type.Power_transfer_Phase);
                    AppFrameWork.QIMsg EPT = ObjComm.m_StrmSrv.QiMsgList.Find(x => x.msgType == MsgType.End_Power_Transfer);
                    bool HasExceededCMBri = false;
                    if (EPT != null)
                    {
                        AppFrameWork.QIMsg lastProtTest = ObjComm.objhelper.GetImmediateQImsg(ObjComm.m_StrmSrv.QiMsgList, EPT, false, MsgDecodedEnum.ComMsgPkt);
                        if (lastProtTest != null && (ushort)lastProtTest.msgType == 0xAB28)
                            HasExceededCMBri = true;
                    }
                    if (loQIMsg.Count > 0 | HasExceededCMBri)
                    {
                        double MaxTemp = tooltip.Max();
                        if (MaxTemp <= maxtemp)
                        {
                            testTemp.UpdateTestResult(TestResult.NA);
                            testTemp.UpdateTestDesc("FO reached Max temperature of :" + MaxTemp.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp + " °C]");
                        }
                        else
                        {
                            testTemp.UpdateTestResult(TestResult.FAIL);
                            testTemp.UpdateTestDesc("FO reached Max temperature of :" + MaxTemp.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp + " °C]");
                        }
                    }
                    else
                    {
                        // Without power transfer, a logged Reset_Tester_Q_R_and_Coil status makes
                        // the result Error; otherwise it is NA.
                        var Mode = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.MsgDesc == TestStatus.Reset_Tester_Q_R_and_Coil.ToString());
                        if (Mode != null)
                            testTemp.UpdateTestResult(TestResult.Error);
                        else
                            testTemp.UpdateTestResult(TestResult.NA);
                        testTemp.UpdateTestDesc("Power transmitter failed to enter Power transfer Phase");
                    }
                    qITestResult.AddTest(testTemp);
                    blnResult = true;
                    return blnResult;
                    
                }

            }
            else
            {
                blnResult = true;
                ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                qITestResult.UpdateTestResult(TestResult.Error);
                qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                return blnResult;
            }
        }
        
        /// <summary>
        /// Re-enables the thermomux when no temperature data is flowing, then asks the operator to
        /// wait for ambient temperature. The cut-off value prints with up to three decimals, e.g.
        /// 1187.5 as 1187.5. The returned button decides between retry and abort in RUN_Load.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult dr = DialogResult.Cancel;
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            dr = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA \nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
            return dr;
        }

        /// <summary>
        /// Builds the status tracker passed to the message wait: a single element watching for a
        /// CmblMsgPkt, with the texts shown while communication with the BSUT is or is not
        /// established.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            //Status Tracking Message
            List<StatusMessageElement> statusMessageElements_MsgZero = new List<StatusMessageElement>();
            StatusMessageElement objStatusMessageElementMsgZero = new StatusMessageElement(MsgType.CmblMsgPkt, false, 1, MsgDecodedEnum.ComMsgPkt);
            objStatusMessageElementMsgZero.strReceivedExpData = "Tester established Communication with BSUT.";
            objStatusMessageElementMsgZero.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessageElements_MsgZero.Add(objStatusMessageElementMsgZero);
            return new StatusMessage(statusMessageElements_MsgZero, 1);
        }

        /// <summary>
        /// Renames the last run's capture from TestId_Run{icount} to TestId; with icount 3, the
        /// capture TestId_Run3 is renamed. Exceptions are only logged, and false is returned in
        /// every case.
        /// </summary>
        public bool ValidateTest()
        {
            bool blnResult = false;
            try
            {
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + "_Run" + icount.ToString(), testObj.TestId);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return blnResult;
        }

        /// <summary>
        /// Checks the FOD values sent in the last power transfer phase and adds one subresult to
        /// itest. The capture-present check reads qIvalidationhelpers[0], while the phase search
        /// uses the qIvalidationhelper argument.
        /// </summary>
        public bool ValidateTest(QIvalidationhelper qIvalidationhelper, QiDataResultsModel.QITestResult itest)
        {
            bool Validatetest = false;
            List<AppFrameWork.QIMsg> lstMsgs = qIvalidationhelpers[0].qIMsgs;
            QiDataResultsModel.QITestResult _testcasea = new QiDataResultsModel.QITestResult("TD_10_2_4 : Verify FOD data packets", 1);
            QIProtocolTimeParams CurTimingStruct = new QIProtocolTimeParams();
            if (lstMsgs.Count > 0)
            {
                // Expected values come from the same coil that RUN_Load selects.
                double dQFactor = ObjComm.objhelper.updateCoilQFactor(CoilType._12V_CY75_WPCH63_FFL55_UNAMA10_5toUnama09_BSUTCoil);
                double dResonenseFreq = ObjComm.objhelper.updateCoilResonenseFreq(CoilType._12V_CY75_WPCH63_FFL55_UNAMA10_5toUnama09_BSUTCoil);
                QIPhaseControl maxPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PTTransferPhase, 0, 0);
                if (maxPhase != null)
                {
                    List<AppFrameWork.QIMsg> qIMsgs = new List<AppFrameWork.QIMsg>();
                    // Up to two messages are collected, the last ones of that kind with index 0
                    // and 1; either may be missing.
                    AppFrameWork.QIMsg TQFactor = ObjComm.objhelper.GetExpectedLastQIMessage(maxPhase.qIMsgs, MsgType.End_Power_Transfer, MsgDecodedEnum.DigPingDecodedMsg, 0);
                    AppFrameWork.QIMsg RFrequency = ObjComm.objhelper.GetExpectedLastQIMessage(maxPhase.qIMsgs, MsgType.End_Power_Transfer, MsgDecodedEnum.DigPingDecodedMsg, 1);
                    if (TQFactor != null)
                        qIMsgs.Add(TQFactor);
                    if (RFrequency != null)
                        qIMsgs.Add(RFrequency);

                    if (qIMsgs.Count > 0)
                    {
                        foreach (AppFrameWork.QIMsg Qi in qIMsgs)
                        {
                            // The DigPingDecodedMsg element selects the check: 0 means a Q-factor
                            // packet and 1 a resonance-frequency packet. Any other value, or a
                            // missing element, is skipped.
                            AppFrameWork.QIMsgElement ubd = ObjComm.objhelper.GetQIdecodedElement(Qi.iMsgElements, MsgDecodedEnum.DigPingDecodedMsg);
                            if (ubd != null && ubd.DecodedVal == 0)
                            {
                                // The expected Q value is the coil Q factor less 10%, rounded by
                                // nearestNumberToDouble, and a reading within one count passes.
                                // E.g. Q 50 gives 45, so 44 to 46 is NA and 47 is Error.
                                int hex = ObjComm.objhelper.nearestNumberToDouble((dQFactor - ((dQFactor * 10) / 100)));
                                AppFrameWork.QIMsgElement qFactor = ObjComm.objhelper.GetQIdecodedElement(Qi.iMsgElements, MsgDecodedEnum.Q_Value_Present);

                                // A missing qFactor element is graded like an out-of-range value.
                                if (qFactor == null || qFactor?.DecodedVal < hex - 1 || qFactor?.DecodedVal > hex + 1)
                                    _testcasea.UpdateTestResult(TestResult.Error);
                                else
                                    _testcasea.UpdateTestResult(TestResult.NA);
                                // When the element is missing, the null-conditional yields null,
                                // so the text ends right after "to".
                                _testcasea.UpdateTestDesc("Tester set FOD/QF value to " + qFactor?.DecodedVal.ToString("#0.##"));
                            }
                            else if (ubd != null && ubd.DecodedVal == 1)
                            {
                                // The expected frequency is the coil's resonance value plus 2%,
                                // again with a tolerance of one count: 100 gives 102, accepting
                                // 101 to 103. It reads the same Q_Value_Present element as the Q
                                // check.
                                int hexFreq = ObjComm.objhelper.nearestNumberToDouble((dResonenseFreq + ((dResonenseFreq * 2) / 100)));
                                AppFrameWork.QIMsgElement Frequency = ObjComm.objhelper.GetQIdecodedElement(Qi.iMsgElements, MsgDecodedEnum.Q_Value_Present);
                                if (Frequency == null || Frequency?.DecodedVal < hexFreq - 1 || Frequency?.DecodedVal > hexFreq + 1)
                                    _testcasea.UpdateTestResult(TestResult.Error);
                                else
                                    _testcasea.UpdateTestResult(TestResult.NA);
                                _testcasea.UpdateTestDesc("Tester set FOD/RF value to " + Frequency?.DecodedVal.ToString("#0.##"));
                            }
                        }
                    }
                    else
                    {
                        // Error when neither packet was found in the phase.
                        _testcasea.UpdateTestResult(TestResult.Error);
                        _testcasea.UpdateTestDesc("Tester failed to send FOD packets, verify setup and re-run");
                    }

                }
                else
                {
                    _testcasea.UpdateTestResult(TestResult.Error);
                    _testcasea.UpdateTestDesc("BSUT couldnot enter into Negotiation Phase, verify setup and re-run");
                }
                itest.AddTest(_testcasea);
            }
            else
            {
                _testcasea.UpdateTestResult(TestResult.Error);
                _testcasea.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                itest.AddTest(_testcasea);
            }
            // Returns false regardless of outcome; the grade is carried by the subresult added to
            // itest.
            return Validatetest;
        }

        #endregion


    }
}
