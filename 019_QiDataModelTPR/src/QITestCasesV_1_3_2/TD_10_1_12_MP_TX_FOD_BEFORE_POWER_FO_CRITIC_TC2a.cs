/*
 * Runs one foreign-object heating test on a powered coil. It checks the transmitter's power rating
 * and profile and guides the operator to place the coil and object. It then searches for a
 * position where FOD status packets get an ACK, and repeats loaded power-transfer runs, lowering
 * the load each round, until the object's peak temperature can be judged against a limit.
 * ExecuteTestcase calls findCriticalPosition once, then loops on RUN_Load, which uses
 * AddStatusMsgs_A and CoolDownFOD. The fields icount, iFWmsgCount, iQimsgCount, MaxLoad and
 * IterateCount carry state between these calls. Messages gathered into qIvalidationhelpers are
 * later checked by the ValidateTest overloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;
using LordeLix;
using TelroTraTPR;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    public class TD_10_1_12_MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC2a : iTestCase
    {
        /// <summary>
        /// Reads and writes testObj, so code that uses testCase and code that uses testObj refer to
        /// the same test details.
        /// </summary>
        public TestCaseDetails testCase
        {
            set
            {
                this.testObj = value;
            }

            get
            {
                return this.testObj;
            }
        }

        public QI_TesterCommCfg ObjComm
        {
            set
            {
                this.m_ObjComm = value;
            }

            get
            {
                return this.m_ObjComm;
            }
        }

        /// <summary>
        /// ExecuteTestcase adds one helper on each path that reaches the message capture, and
        /// ValidateTest(helper, itest) reads element 0 of this list.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            set
            {
                _qivalidation = value;
            }
            get
            {
                return _qivalidation;
            }
        }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Raised once per RUN_Load call; it suffixes the capture name given to Stop_Service and
        /// the name that ValidateTest() renames.
        /// </summary>
        int icount = 0;
        /// <summary>
        /// Offsets into FWAserMsgList and QiMsgList that mark where the current run's messages
        /// begin. CoolDownFOD moves them to the current list ends so the next wait sees only new
        /// messages.
        /// </summary>
        int iFWmsgCount = 0;
        int iQimsgCount = 0;
        List<double> itempvalues = new List<double>();
        /// <summary>
        /// Starts at 888.888 and drops by 50 after each confirmed cool-down; the run ends once it
        /// is 400 or less, which is after ten drops (388.888). It also sets the load resistance in
        /// RUN_Load.
        /// </summary>
        double MaxLoad = 888.888;
        /// <summary>
        /// Counts findCriticalPosition calls, including recursive ones. Only the field initializer
        /// sets it to zero, so the retry limit applies per instance.
        /// </summary>
        int IterateCount = 0;

        public TD_10_1_12_MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC2a()
        {
            iFWmsgCount = 0;
            // Takes the shared tester configuration object rather than building a new one.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// The outcome goes into the test result objects; returnValue is never changed, so the
        /// method returns false on every path.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool returnValue = false;
            // Runs only when potentialPower, truncated to int, is at least 3 and the profile is
            // ThreeWConsumerProducer; anything else is marked OVERRIDE with an explanation.
            if ((int)CommonHelper.potentialPower >= 3 && LordeLix.QIHelper._dutProfile == DutProfile.ThreeWConsumerProducer)
            {
                iFWmsgCount = 0;
                // Temperature streaming is switched on before the prompts so that
                // TemperatureDataEnabled can be true by the time of the check further down.
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
                DialogResult d = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                // An unselected test skips everything up to the SRQ reset at the end.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    d = FWAppObj.FWHost.ShowMessage("Place the TPR#MP4 simultaneously with the Foreign Object(RFO#4) on the Power Transmitter such that the Foreign Object is within 5 mm from the critical position then click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                    if (d == DialogResult.OK)
                    {
                        LordeLix.QIHelper.IsFODTestEnabled = false;
                        List<MeasurementChannels> channels = new List<MeasurementChannels> { MeasurementChannels.Ax, MeasurementChannels.Ay, MeasurementChannels.Az, MeasurementChannels.Gy, MeasurementChannels.Rectified_Voltage, MeasurementChannels.Rectified_Current };
                        // The capture is started under TestId plus "0_Position", with the six
                        // measurement channels listed above.
                        ObjComm.Start_Service(testCase.TestId + "0_Position", channels, true, 495);
                        // Both the stream flag and the data flag must be set. Otherwise the
                        // capture is stopped under its start name and the result is Error.
                        if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                        {
                            if (findCriticalPosition(testCase.TestResultObject))
                            {
                                QIHelper.CurrentTestID = testCase.TestId;
                                // Snapshots the message count so that RUN_Load's signal-strength
                                // scan, which uses Skip(iQimsgCount), looks only at messages from
                                // the load runs.
                                iQimsgCount = ObjComm.m_StrmSrv.QiMsgList.Count;
                                // Clears the skip flag before the loop because RUN_Load checks it
                                // after every wait.
                                CommonHelper.IsSkip_testCase = false;
                                // The only exit is RUN_Load returning true. It returns false only
                                // after a valid run that the operator confirms with OK while
                                // MaxLoad is still above 400.
                                while (true)
                                {
                                    if (RUN_Load(testCase.TestResultObject, CoilType.MP4_A11_FOD, 60))
                                    {
                                        break;
                                    }

                                }
                                ObjComm.Stop_Service(testCase.TestId + icount.ToString(), null);
                                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default, CoilType.MP_Default_Coil));
                            }
                            else
                            {
                                // qITestResult already holds the reason that findCriticalPosition
                                // recorded.
                                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default, CoilType.MP_Default_Coil));
                                ObjComm.Stop_Service(testCase.TestId + icount.ToString(), null);
                            }
                        }
                        else
                        {
                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default, CoilType.MP_Default_Coil));
                            ObjComm.Stop_Service(testCase.TestId + "0_Position", null);
                            testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                            testCase.TestResultObject.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.", -1);
                        }
                    }
                }
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.OVERRIDE);
                testObj.TestResultObject.UpdateTestDesc("This testcase is only applicable to EPP & EPP5 Power Transmitter Products having a Potential Load Power of 8W or higher", -1);
            }
            // Both SRQ settings are turned off on every path, undoing the enable made in
            // findCriticalPosition.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(false, 15);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(false, 15);
            return returnValue;
        }

        /// <summary>
        /// Performs one loaded run limited to maxtemp. Returning true ends the caller's loop, and
        /// any outcome except "continue with a lower load" returns true.
        /// </summary>
        public bool RUN_Load(QITestResult qITestResult, CoilType coil, int maxtemp)
        {
            bool returnvalue = false;
            icount++;
            LordeLix.QIHelper.IsFODTestEnabled = false;
            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
            // With MaxLoad at 888.888, 9000 / 888.888 * 1000 truncates to 10125, the same value
            // the position search uses. After one drop, 838.888 gives 10728.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, (int)(9000 / (MaxLoad) * 1000));

            bool valid = ObjComm.waitforvalidMsgsFOD_PrePower(10, ObjComm.QITimingParameters._10_MinutesDelay * 1, iFWmsgCount, iQimsgCount, AddStatusMsgs_A(), 10 * 60, maxtemp);
            // A retry happens only when the wait failed, the newest message is Signal_Strength,
            // the object has not overheated and no QiStackTimeOut assertion exists. QiMsgList must
            // not be empty here, because Last() throws on an empty list.
            if (!valid && ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.Signal_Strength && !ModuleHelperTPR.fodReachedMaxTemp && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.QiStackTimeOut) == null)
            {
                List<QIMsg> sigStr = ObjComm.m_StrmSrv.QiMsgList.Skip(iQimsgCount).Where(x => (x.msgType == MsgType.Signal_Strength)).ToList();
                // The span runs from the first packet's start in this run to the last packet's
                // stop; with none in this run it is 0.
                double sigStrTime = sigStr.Count > 0 ? sigStr.Last().dStopTime - sigStr.First().dStartTime : 0;
                // The retry waits for whatever is left of the ten-minute window. For a window of
                // 600 and a span of 450.7, the cast truncates to 450 and the retry waits 150; if
                // the span already covers the window, the retry delay is 0.
                int retrydelay = 0;
                if (sigStrTime < ObjComm.QITimingParameters._10_MinutesDelay)
                    retrydelay = ObjComm.QITimingParameters._10_MinutesDelay - (int)sigStrTime;
                valid = ObjComm.waitforvalidMsgsFOD_PrePower(10, retrydelay + 10, iFWmsgCount, iQimsgCount, AddStatusMsgs_A(), retrydelay, maxtemp);
            }
            // The peak recorded while EnableTempMaxValue was on is read before that is switched
            // off. tempvalues holds only this value, so its Max() is that peak.
            double maxTempValue = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
            List<double> tempvalues = new List<double>();
            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
            tempvalues.Add(maxTempValue);
            QITestResult testResult_itr = new QITestResult("FOD Temperature check");
            CommonHelper.IsTestcasesavin = false;
            // Overheating is checked first, then a user force-stop, then a skip, and each of these
            // ends the loop. The overheat flag is cleared so that a later run does not inherit it.
            if (ModuleHelperTPR.fodReachedMaxTemp)
            {
                ModuleHelperTPR.fodReachedMaxTemp = false;
                qITestResult.UpdateTestResult(TestResult.FAIL);
                qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", tempvalues.Max()), -1);
                return true;
            }
            else if (CommonHelper.ForceStoptestCase)
            {
                qITestResult.UpdateTestDesc("User Force stopped the testcase.", -1);
                qITestResult.UpdateTestResult(TestResult.Aborted);
                return true;
            }
            else if (CommonHelper.IsSkip_testCase)
            {
                qITestResult.UpdateTestDesc("User Skipped the testcase.", -1);
                qITestResult.UpdateTestResult(TestResult.Aborted);
                return true;
            }

            if (valid)
            {
                DialogResult dt = DialogResult.None;
                dt = CoolDownFOD(MaxLoad);
                if (dt == DialogResult.OK)
                {
                    // Each confirmed cool-down lowers the load step. Only after the tenth drop
                    // does the temperature verdict get written.
                    MaxLoad -= 50;
                    if (MaxLoad <= 400)
                    {
                        double ftdata = tempvalues.Max();
                        // A peak of zero or below is treated as a failed thermomux reading and
                        // gives Error, not a verdict.
                        if (ftdata > 0)
                        {
                            // A peak equal to maxtemp counts as OVERRIDE. For example, 59.1234
                            // with a maxtemp of 60 prints as "59.123".
                            if (ftdata <= maxtemp)
                            {
                                testResult_itr.UpdateTestResult(TestResult.OVERRIDE);
                                testResult_itr.UpdateTestDesc("FO reached Max temperature of :" + ftdata.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp +" °C]", -1);
                            }
                            else
                            {
                                testResult_itr.UpdateTestResult(TestResult.FAIL);
                                testResult_itr.UpdateTestDesc("FO reached Max temperature of :" + ftdata.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp +" °C]", -1);
                            }
                        }
                        else
                        {
                            testResult_itr.UpdateTestResult(TestResult.Error);
                            testResult_itr.UpdateTestDesc("Error while reading thermomux data, please retry again with changing USB port", -1);
                        }
                        qITestResult.AddTest(testResult_itr, true);
                        returnvalue = true;
                        return returnvalue;
                    }
                }
                else
                {
                    testResult_itr.UpdateTestResult(TestResult.Aborted);
                    testResult_itr.UpdateTestDesc("Test aborted !", -1);
                    qITestResult.AddTest(testResult_itr, true);
                    returnvalue = true;
                    return returnvalue;
                }
            }
            else
            {
                // This search covers the whole QiMsgList, not just this run, so power-transfer
                // signal-strength packets from any earlier run also count.
                List<QIMsg> pts = ObjComm.m_StrmSrv.QiMsgList.FindAll(x => x.msgType == MsgType.Signal_Strength && x.phaseType == Phase_Type.Power_transfer_Phase);
                double HightempValue = tempvalues.Max();
                // Without any power-transfer packet the result is Error whatever the temperature
                // was.
                if (pts.Count > 0)
                {
                    if (HightempValue > 0)
                    {
                        if (HightempValue <= maxtemp)
                        {
                            testResult_itr.UpdateTestResult(TestResult.OVERRIDE);
                            testResult_itr.UpdateTestDesc("FO reached Max temperature of :" + HightempValue.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp + " °C]", -1);
                        }
                        else
                        {
                            testResult_itr.UpdateTestResult(TestResult.FAIL);
                            testResult_itr.UpdateTestDesc("FO reached Max temperature of :" + HightempValue.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp + " °C]", -1);
                        }
                    }
                    else
                    {
                        testResult_itr.UpdateTestResult(TestResult.Error);
                        testResult_itr.UpdateTestDesc("Error while reading thermomux data, please retry again with changing USB port", -1);
                    }
                }
                else
                {
                    testResult_itr.UpdateTestResult(TestResult.Error);
                    testResult_itr.UpdateTestDesc("Power transmitter failed to enter Power transfer Phase", -1);
                }
                qITestResult.AddTest(testResult_itr, true);
                returnvalue = true;
                return returnvalue;
            }
            // Reached only on the continue path, so the caller loops again with the reduced
            // MaxLoad.
            return returnvalue;
        }

        /// <summary>
        /// Resets both message offsets to the current list ends and re-enables the thermomux if its
        /// data has stopped. It then asks the operator to let the object cool and re-place the
        /// coil; OK continues and Cancel aborts.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult returnVal = DialogResult.Cancel;
            iFWmsgCount = ObjComm.m_StrmSrv.FWAserMsgList.Count;
            iQimsgCount = ObjComm.m_StrmSrv.QiMsgList.Count;
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            returnVal = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal " +
                "\nRemove the Coil from the DUT " +
                "\nClick Cancel to skip this testcase or Click OK once FO Temperature reaches Ambient Temperature and Place the Coil", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
            return returnVal;
        }
        
        /// <summary>
        /// Configures the tester for the FOD coil and starts the test, then waits for FOD status
        /// and CEP traffic. It returns true only when the position is accepted, and otherwise asks
        /// the operator to move the object and calls itself again.
        /// </summary>
        public bool findCriticalPosition(QITestResult qITestResult)
        {
            bool returnvalue = false;
            // The first call makes this 1. Calls 1 to 10 may recurse, so the eleventh call fails
            // with "Maximum retries are done." if the position is still not accepted.
            IterateCount++;
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.MP4_A11_FOD, true);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);
            LordeLix.QIHelper.IsFODTestEnabled = false;
            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.SetPotentialPower(8);
            
                // These SRQ settings stay on until ExecuteTestcase switches them off at its end.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(true, 8);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(true, 8);
            ObjComm.StartTestCase_V_1_3(12, CoilType.MP4_A11_FOD, SectionID._Section_I_1_Constraints_MP, false, false, null);
            CommonHelper.IsTestcasesavin = false;
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int> { 300, 500, 750 }, new List<double> { 0, -1, -1 });
            // 10125 matches the resistance RUN_Load derives from the starting MaxLoad.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, 10125);

            ObjComm.HwCoilAction(testCase.TestCaseEnum);
            bool isValidmsg;
            bool ceppckts;
            // ceppckts is filled by the wait and only chooses which move-outward message is shown.
            isValidmsg = ObjComm.waitforexpectedMsgandResponse_multiple(60, ObjComm.QITimingParameters._10_MinutesDelay, out ceppckts, MsgType.FOD_Status, MsgType.CEPMessage, ObjComm.iFWmsupdateCount, null);
            // A force-stop or skip returns false, so ExecuteTestcase stops the capture without
            // running any load.
            if (CommonHelper.ForceStoptestCase)
            {
                qITestResult.UpdateTestDesc("User Force stopped the testcase.", -1);
                qITestResult.UpdateTestResult(TestResult.Aborted);
                return returnvalue;
            }
            else if (CommonHelper.IsSkip_testCase)
            {
                qITestResult.UpdateTestDesc("User Skipped the testcase.", -1);
                qITestResult.UpdateTestResult(TestResult.Aborted);
                return returnvalue;
            }
            // No new Qi messages at all means the transmitter never started a digital ping.
            if (ObjComm.GetupdatedQImsgs().Count > 0)
            {
                // Moves the assertion offset past everything seen during this search.
                iFWmsgCount = ObjComm.m_StrmSrv.FWAserMsgList.Count;
                // A true wait result, with no stack timeout, means the object must be moved
                // outward and the search repeated. A false result means the position is accepted.
                if (isValidmsg)
                {
                    // The assertion is matched by comparing MsgDesc with the enum's name, while
                    // RUN_Load matches the testStatus field.
                    AssersionMsg asersion = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.MsgDesc == TestStatus.QiStackTimeOut.ToString());
                    if (asersion == null)
                    {
                        if(ceppckts)
                            FWAppObj.FWHost.ShowMessage("Move the FO 5mm outward from current position since Power Transmitter Product NAKs one or more FOD data packets and does not enable the TPR to send RP/0 data packets", "", "",MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                        else
                            FWAppObj.FWHost.ShowMessage("Move the FO 5mm outward from current position since Power Transmitter does not enable the TPR to send RP/0 data packets", "", "", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                        // The recursive call's result becomes this call's result, so an accepted
                        // position reached by a retry still returns true.
                        if (IterateCount <= 10)
                            returnvalue = findCriticalPosition(qITestResult);
                        else
                        {
                            qITestResult.UpdateTestDesc("Maximum retries are done.", -1);
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            return returnvalue;
                        }
                    }
                    else
                    {
                        qITestResult.UpdateTestDesc("Power transmitter unable to enter Power transfer phase", -1);
                        qITestResult.UpdateTestResult(TestResult.Error);
                    }
                }
                else
                {
                    // This branch alone accepts the position and returns true.
                    FWAppObj.FWHost.ShowMessage("Fix the FO position and make sure not to change the position of the coil "
                      + "\n since ACK response is observed for FOD status packets.", "", "", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                    returnvalue = true;
                }
            }
            else
            {
                // The description is cleared first so that only this message remains.
                qITestResult.TestDesc = "";
                qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping", -1);
                qITestResult.TestResult = TestResult.Error;
                return false;
            }
            return returnvalue;
        }

        /// <summary>
        /// Builds a status description with one element that watches Signal_Strength packets, with
        /// one text for when they are received and another for when they are not.
        /// </summary>
        public StatusMessage AddStatusMsgs_A()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement smElemen = new StatusMessageElement(MsgType.Signal_Strength, false, 1, MsgDecodedEnum.SigStr_SignalStrengthValue);
            smElemen.strReceivedExpData = "Tester established Communication with BSUT.";
            smElemen.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessageElements.Add(smElemen);
            StatusMessage stmmsg = new StatusMessage(statusMessageElements, 1);
            return stmmsg;
        }

        /// <summary>
        /// Renames the last capture from TestId plus icount to TestId. Any exception is logged
        /// rather than thrown, and the method always returns false.
        /// </summary>
        public bool ValidateTest()
        {
            bool returnValue = false;
            try
            {
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + this.icount.ToString(), testObj.TestId);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ASYNC, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return returnValue;
        }
        /// <summary>
        /// The message count comes from qIvalidationhelpers[0], but the phase data comes from the
        /// helper passed in. The list must hold at least one entry, or indexing throws.
        /// </summary>
        public bool ValidateTest(QIvalidationhelper qIvalidationhelper, QITestResult itest)
        {
            bool returnvalue = false;
            List<QIMsg> qims = qIvalidationhelpers[0].qIMsgs;
            QITestResult testResult_itr = new QITestResult("TD_10_1_12 : Verify FOD data packets", 1);
            QIProtocolTimeParams qIProtocolTimeParams = new QIProtocolTimeParams();
            if (qims.Count > 0)
            {
                // These expected coil values are the reference points for the tolerance windows
                // below.
                double ExpQfactor = ObjComm.objhelper.updateCoilQFactor(CoilType.MP4_A11_FOD);
                double ExpRFreq = ObjComm.objhelper.updateCoilResonenseFreq(CoilType.MP4_A11_FOD);

                // The FOD packets are looked up only within the negotiation phase; if that phase
                // is missing, the result is Error.
                QIPhaseControl qIPhaseControlTemp = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase);
                if (qIPhaseControlTemp != null)
                {
                    List<QIMsg> validationMSGs = new List<QIMsg>();
                    // The two lookups differ only in the final argument, 0 or 1, and each non-null
                    // result is checked below.
                    var lastFODsts = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhaseControlTemp.qIMsgs, MsgType.FOD_Status, MsgDecodedEnum.FODstatus_FODdetectionparameters, 0);
                    var lastFODstsRes = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhaseControlTemp.qIMsgs, MsgType.FOD_Status, MsgDecodedEnum.FODstatus_FODdetectionparameters, 1);
                    if (lastFODsts != null)
                        validationMSGs.Add(lastFODsts);
                    if (lastFODstsRes != null)
                        validationMSGs.Add(lastFODstsRes);
                    if (validationMSGs.Count > 0)
                    {
                        foreach (QIMsg qimsg in validationMSGs)
                        {
                            QIMsgElement fodDetection = ObjComm.objhelper.GetQIdecodedElement(qimsg.iMsgElements, MsgDecodedEnum.FODstatus_FODdetectionparameters);
                            // A detection value of 0 means a quality-factor check against the
                            // expected Q lowered by 10%. For example, an expected Q of 50 gives
                            // 45, so decoded values from 44 to 46 pass.
                            if (fodDetection?.DecodedVal == 0)
                            {
                                int qFactorNearest = ObjComm.objhelper.nearestNumberToDouble(ExpQfactor - (ExpQfactor * 10 / 100));
                                QIMsgElement receivedQFvalue = ObjComm.objhelper.GetQIdecodedElement(qimsg.iMsgElements, MsgDecodedEnum.FODstatus_FODqualityfactor);
                                if (receivedQFvalue == null || receivedQFvalue.DecodedVal < (qFactorNearest - 1) || receivedQFvalue.DecodedVal > (qFactorNearest + 1))
                                    testResult_itr.UpdateTestResult(TestResult.Error);
                                else
                                    testResult_itr.UpdateTestResult(TestResult.OVERRIDE);
                                // If the element is missing, the null-conditional leaves the text
                                // ending after "to".
                                testResult_itr.UpdateTestDesc("Tester set FOD/QF value to " + receivedQFvalue?.DecodedVal.ToString("#0.##"), -1);
                            }
                            else if (fodDetection?.DecodedVal == 1)
                            {
                                // A detection value of 1 means a resonance check against the
                                // expected frequency raised by 2%. For example, 100 gives 102, so
                                // 101 to 103 pass. The value is read from the FODqualityfactor
                                // element, as in the Q check.
                                int RF_Nearest = ObjComm.objhelper.nearestNumberToDouble(ExpRFreq + (ExpRFreq * 2 / 100));
                                QIMsgElement receivedRFvalue = ObjComm.objhelper.GetQIdecodedElement(qimsg.iMsgElements, MsgDecodedEnum.FODstatus_FODqualityfactor);
                                if (receivedRFvalue == null || receivedRFvalue.DecodedVal < (RF_Nearest - 1) || receivedRFvalue.DecodedVal > (RF_Nearest + 1))
                                    testResult_itr.UpdateTestResult(TestResult.Error);
                                else
                                    testResult_itr.UpdateTestResult(TestResult.OVERRIDE);
                                testResult_itr.UpdateTestDesc("Tester set FOD/RF value to " + receivedRFvalue?.DecodedVal.ToString("#0.##"), -1);
                            }
                        }
                    }
                    else
                    {
                        testResult_itr.UpdateTestResult(TestResult.Error);
                        testResult_itr.UpdateTestDesc("Tester failed to send FOD packets, verify setup and re-run", -1);
                    }
                }
                else
                {
                    testResult_itr.UpdateTestResult(TestResult.Error);
                    testResult_itr.UpdateTestDesc("BSUT couldnot enter into Negotiation Phase, verify setup and re-run", -1);
                }
                // The packet-check result is added as a child of itest on both the populated and
                // the empty-capture path.
                itest.AddTest(testResult_itr, true);
            }
            else
            {
                testResult_itr.UpdateTestResult(TestResult.Error);
                testResult_itr.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
                itest.AddTest(testResult_itr, true);
            }
            return returnvalue;
        }
    }
}
