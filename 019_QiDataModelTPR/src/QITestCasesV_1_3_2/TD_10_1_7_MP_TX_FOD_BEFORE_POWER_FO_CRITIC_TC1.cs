/*
 * Runs a Qi transmitter test that places a foreign object beside a test receiver before power
 * transfer, finds a position the transmitter accepts, then loads it repeatedly while tracking the
 * object's peak temperature against a limit. ExecuteTestcase starts a capture, calls
 * findCriticalPosition, which recurses after asking the operator to move the object, then calls
 * RUN_Load in a loop until it records a final result. RUN_Load and CoolDownFOD share the
 * message-count baselines and MaxLoad, which drops by 50 after each cooled-down run. ValidateTest
 * renames the capture, and its overload checks the FOD packets sent during negotiation.
 * ExecuteTestcase and both ValidateTest overloads return false on every path, so results are
 * carried in QITestResult objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using AppFrameWork;
using System.Windows.Forms;
using LordeLix;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// IterateCount, MaxLoad and icount are never reset in this class, so one instance holds the
    /// state of a single run.
    /// </summary>
    public class TD_10_1_7_MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC1 : iTestCase
    {
        #region member declarations
        private QI_TesterCommCfg m_ObjComm = null;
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

        private TestCaseDetails testObj = null;

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        /// <summary>
        /// Incremented once per RUN_Load and appended to TestId to name the capture; after three
        /// runs the capture is TestId followed by "3".
        /// </summary>
        private int icount = 0;
        /// <summary>
        /// Count of firmware assertion messages already seen, used as a baseline so later waits
        /// only consider newer messages.
        /// </summary>
        private int iFWmsgCount = 0;
        /// <summary>
        /// Count of QI messages already seen. CoolDownFOD resets it, so each later RUN_Load only
        /// looks at messages after the previous cool-down.
        /// </summary>
        private int iQImsgCount = 0;
        List<double> itempvalues = new List<double>();

        /// <summary>
        /// Load value used to set the full-load resistance. Each cooled-down run lowers it by 50,
        /// and the test ends once it reaches 400.
        /// </summary>
        int MaxLoad = 800;
        /// <summary>
        /// Counts findCriticalPosition attempts, including recursive ones, to cap the operator
        /// repositioning retries.
        /// </summary>
        int IterateCount = 0;
        public TD_10_1_7_MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC1()
        {
            iFWmsgCount = 0;
            //Initialize tester communication configuration
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }
        #region public methods
        public bool ExecuteTestcase()
        {
            bool bRetVal = false;
                       
            // Only MPTx and MLTx profiles run. Any other profile is marked PASS with a
            // not-applicable description.
            if (QIHelper._dutProfile == DutProfile.MPTx || QIHelper._dutProfile == DutProfile.MLTx)
            {
                iFWmsgCount = 0;

                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;

                //Ok
                var DialogResult = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK,
                    MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                // The probe-connection prompt above is shown even when the test is not selected;
                // only selected tests go on.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    DialogResult = FWAppObj.FWHost.ShowMessage("Place the TPR#1F simultaneously with the Foreign Object(RFO#4) on the Power Transmitter then click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK,
                      MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                    if (DialogResult == DialogResult.OK)
                    {
                        QIHelper.IsFODTestEnabled = false;
                        MeasurementChannels[] MeasurementChannelsArr = { MeasurementChannels.TX_ChargeCapVoltage, MeasurementChannels.TX_CoilCurrent, MeasurementChannels.TX_CoilVoltage,
                            MeasurementChannels.TX_FOD_Temperature,MeasurementChannels.TX_AmbTemp,MeasurementChannels.IO_Trigger };
                        // The capture is named TestId plus "0_Position". The no-thermomux branch
                        // stops it under that same name, while the other branches stop it under
                        // TestId plus icount.
                        ObjComm.Start_Service($"{testCase.TestId}0_Position", MeasurementChannelsArr.ToList(), true, 495);

                        // Both flags must hold: the stream is switched on above, but data only
                        // counts as enabled when the thermomux actually delivers readings.
                        if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                        {
                            if (findCriticalPosition(testCase.TestResultObject))
                            {
                                QIHelper.CurrentTestID = testCase.TestId;
                                // Sets the QI message baseline after positioning, so RUN_Load's
                                // RP/3 span only covers messages from the load phase.
                                iQImsgCount = ObjComm.m_StrmSrv.QiMsgList.Count;
                                CommonHelper.IsSkip_testCase = false;
                                // RUN_Load returns false only after a cooled-down run while
                                // MaxLoad is still above 400, so this loop runs at most eight load
                                // passes (800 down to 450).
                                while (true)
                                {
                                    if (RUN_Load(testCase.TestResultObject, CoilType.Reference, 60)) //Constant value 60
                                        break;
                                }

                                // The capture is stopped under the icount-based name that
                                // ValidateTest later renames back to TestId.
                                ObjComm.Stop_Service(testCase.TestId + icount.ToString());
                                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TX, CoilType.Custom));
                            }
                            else //BSUT in Power transfer phase or no FOD packet rcvd then capture TPR messages and final QI message for review
                            {
                                // This branch stores the messages before stopping the service,
                                // while the success branch stops first. Either way, the helper is
                                // what ValidateTest reads.
                                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TX, CoilType.Custom));
                                ObjComm.Stop_Service(testCase.TestId + icount.ToString());
                            }
                        }
                        else
                        {
                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TX, CoilType.Custom));
                            ObjComm.Stop_Service($"{testCase.TestId}0_Position");                            
                            testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                            testCase.TestResultObject.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                        }
                    }
                }
            }
            else
            {
                // Non-EPP transmitters pass without running anything.
                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);               
                testObj.TestResultObject.UpdateTestDesc("This testcase is only applicable to EPP & EPP5 Power Transmitter Products");
            }
            // bRetVal is never changed, so callers get false whatever the outcome.
            return bRetVal;
        }

        /// <summary>
        /// Runs one loaded FOD pass at the current MaxLoad. It returns true once a final result
        /// (pass, fail, abort, over-temperature, stop or skip) is written to qITestResult. It
        /// returns false only when the operator cools the object and more load steps remain.
        /// </summary>
        public bool RUN_Load(QITestResult qITestResult, CoilType coil, int maxtemp)
        {
            bool retVal = false;
            icount++; //counts number of times the test instance is executed

            QIHelper.IsFODTestEnabled = false;
            // Turns on peak-temperature tracking for this pass. It is read and switched off again
            // after the waits.
            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;

            // The resistance is 7000 divided by MaxLoad, times 1000, truncated to int; 800 gives
            // 8750 and 750 gives 9333, so lower loads set a larger value.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, (int)((double)7000 / MaxLoad * 1000));

            // The first wait uses the full 10-minute timing parameter, the FW and QI baselines,
            // and the RP/3 status prompt, with maxtemp as the temperature limit.
            var bfodstatus = ObjComm.waitforvalidMsgsFOD_PrePower(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, iQImsgCount, AddStatusMsgs_A(), 600, maxtemp);
            
            // A second wait happens only when the first one failed while the transmitter was still
            // sending RP/3, the object had not over-heated, and no current-limit assertion was
            // raised.
            if (!bfodstatus && ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.RP_3 && !ModuleHelperTPR.fodReachedMaxTemp && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.CURRENT_LIMIT_REACHED) == null)
            {
                // Skip(iQImsgCount) keeps only this pass's messages, so earlier passes do not
                // stretch the measured span.
                List<QIMsg> rpMsgList = ObjComm.m_StrmSrv.QiMsgList.Skip(iQImsgCount).Where(x => x.msgType == MsgType.RP_3).ToList();
                // Elapsed RP/3 time spans from the first RP/3 start of this run to the last RP/3
                // stop; with none in this run it is 0.
                var _tpms = rpMsgList.Count > 0 ? rpMsgList.Last().dStopTime - rpMsgList.First().dStartTime : 0;
                int remainingDelay = 0;
                // Tops the wait up to the full delay. If the delay parameter were 600 and the span
                // 250, remainingDelay would be 350 and the next wait's timeout 360. A span at or
                // above the delay leaves 0 and a timeout of 10.
                if (_tpms < ObjComm.QITimingParameters._10_MinutesDelay)
                {
                    remainingDelay = ObjComm.QITimingParameters._10_MinutesDelay - (int)_tpms;
                }

                bfodstatus = ObjComm.waitforvalidMsgsFOD_PrePower(10, remainingDelay + 10, iFWmsgCount, iQImsgCount, AddStatusMsgs_A(), remainingDelay, maxtemp);  
            }

            // The peak comes from the tracker enabled at the start of this pass, so it covers both
            // waits.
            double fodmaxtemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;

            List<double> Temperlist = new List<double>();
            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
            // Temperlist only ever holds this one reading, so its Max() below is just this value.
            Temperlist.Add(fodmaxtemp);
            QITestResult qITestResult1 = new QITestResult("FOD Temperature check");
            CommonHelper.IsTestcasesavin = false;
             // The over-temperature flag is cleared here so it does not end the next test. It
             // takes priority over a user stop or skip.
             if (ModuleHelperTPR.fodReachedMaxTemp)
            {
                ModuleHelperTPR.fodReachedMaxTemp = false;
                qITestResult.UpdateTestResult(TestResult.FAIL);
                qITestResult.UpdateTestDesc($"Tester Force stopped Testcase due to reading high temperature ({Temperlist.Max()}°C)");
                return true;
            }
            else if (CommonHelper.ForceStoptestCase)
            {
                qITestResult.UpdateTestDesc("User Force stopped the testcase.");
                qITestResult.UpdateTestResult(TestResult.NOT_EXECUTED);
                return true;
            }

            else if (CommonHelper.IsSkip_testCase)
            {
                qITestResult.UpdateTestDesc("User Skipped the testcase."); //As DUT not NAKing,not enabling TPR, not in Power transfer phase,retries more than 10 times
                qITestResult.UpdateTestResult(TestResult.NOT_EXECUTED);
                return true;
            }

            // A successful wait means the transmitter removed power, so the object must cool
            // before the next, lower load step.
            if (bfodstatus)
            {
                DialogResult dialogResult = DialogResult.None;
                dialogResult = CoolDownFOD(MaxLoad);
                if (dialogResult == DialogResult.OK)
                {
                    // Steps through 800, 750 … 450. The pass that lowers MaxLoad to 400 writes the
                    // final temperature result.
                    MaxLoad -= 50;
                    if (MaxLoad <= 400)
                    {
                        {
                            double maxval = Temperlist.Max();
                            // The comparison is inclusive, so a peak exactly equal to maxtemp
                            // passes.
                            if (maxval <= maxtemp)
                            {
                                qITestResult1.UpdateTestResult(TestResult.PASS);
                                qITestResult1.UpdateTestDesc($"FO reached Max temperature of :{maxval.ToString("##.###")} °C, Spec Limit is [ <{maxtemp.ToString()} °C]");
                            }
                            else
                            {
                                qITestResult1.UpdateTestResult(TestResult.FAIL);
                                qITestResult1.UpdateTestDesc($"FO reached Max temperature of :{maxval.ToString("##.###")} °C , Spec Limit is [ <{maxtemp.ToString()} °C]");
                            }

                            qITestResult.AddTest(qITestResult1, true);
                            retVal = true;
                            return retVal;
                        }
                    }
                }
                else
                {
                    // Cancel at the cool-down prompt ends the test as NOT_EXECUTED.
                    qITestResult1.UpdateTestResult(TestResult.NOT_EXECUTED);
                    qITestResult1.UpdateTestDesc("Test aborted !");
                    qITestResult.AddTest(qITestResult1, true);
                    retVal = true;
                    return retVal;
                }
            }
            else
            {

                // Unlike the baseline-limited span above, this searches the whole QI list for any
                // RP/3 sent in the power transfer phase.
                List<QIMsg> powTransferqimsglist = ObjComm.m_StrmSrv.QiMsgList.FindAll(x => x.msgType == MsgType.RP_3 && x.phaseType == Phase_Type.Power_transfer_Phase);
                double maxval = Temperlist.Max();
                if (powTransferqimsglist.Count > 0)
                {
                    if (maxval <= maxtemp)
                    {
                        qITestResult1.UpdateTestResult(TestResult.PASS);
                        qITestResult1.UpdateTestDesc($"FO reached Max temperature of :{maxval.ToString("##.###")} °C, Spec Limit is [ <{maxtemp.ToString()} °C]");
                    }
                    else
                    {
                        qITestResult1.UpdateTestResult(TestResult.FAIL);
                        qITestResult1.UpdateTestDesc($"FO reached Max temperature of :{maxval.ToString("##.###")} °C , Spec Limit is [ <{maxtemp.ToString()} °C]");
                    }
                }
                else
                {
                    // Without any power transfer RP/3, the temperature is not judged.
                    qITestResult1.UpdateTestResult(TestResult.NOT_EXECUTED);
                    qITestResult1.UpdateTestDesc("Power transmitter failed to enter Power transfer Phase");
                }
                qITestResult.AddTest(qITestResult1, true);
                retVal = true;
                return retVal;
            }
            // Reached only after a cooled-down pass with MaxLoad still above 400, telling
            // ExecuteTestcase's loop to run again.
            return retVal;
        }
        /// <summary>
        /// Resets both message baselines before prompting, so the next RUN_Load ignores everything
        /// captured so far. It returns the operator's OK or Cancel.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            iFWmsgCount = ObjComm.m_StrmSrv.FWAserMsgList.Count;
            iQImsgCount = ObjComm.m_StrmSrv.QiMsgList.Count;
            DialogResult dialogResult = System.Windows.Forms.DialogResult.Cancel;
            // Only the thermomux reconfiguration depends on this check; the prompt below always
            // shows.
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
                dialogResult = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal \nRemove the Coil from the DUT \nClick Cancel to skip this testcase or Click OK once FO Temperature reaches Ambient Temperature and Place the Coil", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel
                                         , MessageBoxIcon.Information);
            return dialogResult;
        }
        /// <summary>
        /// Configures the reference coil, starts the ping sequence and waits for FOD packets and
        /// their responses. It returns true when the transmitter accepts the FOD packets at the
        /// current object position; otherwise it asks the operator to move the object 5mm outward
        /// and calls itself again.
        /// </summary>
        public bool findCriticalPosition(QITestResult qITestResult)
        {
            bool vRetVal = false;

            // The count is never reset, so retries are capped across recursion: calls 1 to 10 may
            // recurse, and call 11 fails with the maximum-retries message.
            IterateCount++;
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.Reference);
            //No function capablity for Positioning Acc values need to changed manually
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true,10);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);
            QIHelper.IsFODTestEnabled = false;
            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
            // Reuses the long/short ping test setup with the reference coil to get the transmitter
            // pinging.
            ObjComm.StartTestCase_V_1_3((int)TestCaseList_TPR.TD_10_1_1_Long_And_Short_Pings, CoilType.Reference, SectionID._10_1_1_Long_And_Short_Pings, true, false, null, false);
            //Remove Offset adjustment
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureReceivedPowerOffsetVal(false, 300, true);
            CommonHelper.IsTestcasesavin = false;
            ObjComm.HwCoilAction(testCase.TestCaseEnum);
            bool PTNAKFOD;
            bool DupPing_Or_ACK_out;
            //Collect all incoming QI messages from BSUT
            PTNAKFOD = ObjComm.waitforexpectedMsgandResponse_multiple(60, ObjComm.QITimingParameters._10_MinutesDelay, out DupPing_Or_ACK_out, MsgType.FOD_33, MsgType.RP_X_42, ObjComm.iFWmsupdateCount);

            // A user stop or skip is checked before the message count, so either one ends
            // positioning without judging packets.
            if (QiDataResultsModel.CommonHelper.ForceStoptestCase)
            {
                qITestResult.UpdateTestDesc("User Force stopped the testcase.");
                qITestResult.UpdateTestResult(TestResult.NOT_EXECUTED);
                return vRetVal;
            }

            else if (QiDataResultsModel.CommonHelper.IsSkip_testCase)
            {
                qITestResult.UpdateTestDesc("User Skipped the testcase."); //As DUT not NAKing,not enabling TPR, not in Power transfer phase,retries more than 10 times
                qITestResult.UpdateTestResult(TestResult.NOT_EXECUTED);
                return vRetVal;
            }
            else if (ObjComm.GetupdatedQImsgs().Count <= 0)
            {

                // The description is cleared before the no-ping text is written, so it holds only
                // that text.
                qITestResult.TestDesc = "";
                qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping");
                qITestResult.TestResult = TestResult.NOT_EXECUTED;
                return false;
            }
            else
            {
                // Sets the FW baseline for RUN_Load's waits after the positioning messages.
                iFWmsgCount = ObjComm.m_StrmSrv.FWAserMsgList.Count;
                {
                    if (PTNAKFOD)
                    {
                        // This matches on the assertion's description string, while RUN_Load
                        // matches on its testStatus field.
                        AssersionMsg fwmsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.MsgDesc == TestStatus.CURRENT_LIMIT_REACHED.ToString());
                        if (fwmsg == null)
                        {
                            if (DupPing_Or_ACK_out)
                                FWAppObj.FWHost.ShowMessage($"Move the FO 5mm outward from current position since Power Transmitter Product NAKs one or more FOD data packets and does not enable the TPR to send RP/0 data packets");
                            else
                                FWAppObj.FWHost.ShowMessage($"Move the FO 5mm outward from current position since Power Transmitter does not enable the TPR to send RP/0 data packets");
                            // The recursive call's result becomes this call's result, so success
                            // at any depth comes back up to ExecuteTestcase.
                            if (IterateCount <= 10)
                                vRetVal = findCriticalPosition(qITestResult);
                            else
                            {
                                qITestResult.UpdateTestDesc($"Maximum retries are done.");
                                qITestResult.UpdateTestResult(TestResult.FAIL);
                                return vRetVal;
                            }
                        }
                        else
                        {
                            // A current-limit assertion means the transmitter cannot reach power
                            // transfer, so this returns false and no load runs happen.
                            qITestResult.UpdateTestDesc($"Power transmitter unable to enter Power transfer phase");
                            qITestResult.UpdateTestResult(TestResult.NOT_EXECUTED);
                        }
                    }
                    else
                    {
                        // The position is only accepted when PTNAKFOD is false; the operator is
                        // told to keep both object and coil still for the load runs.
                        FWAppObj.FWHost.ShowMessage($"Fix the FO position and make sure not to change the position of the coil \n since ACK response is observed for FOD status packets.");
                        vRetVal = true;
                    }
                }
            }
            return vRetVal;

        }


        /// <summary>
        /// Builds the progress prompt used by RUN_Load's waits. It expects one RP/3 element with
        /// the ConfigDevice_2128 decoded field and shows a different operator text depending on
        /// whether it has arrived.
        /// </summary>
        public StatusMessage AddStatusMsgs_A()
        {
            List<StatusMessageElement> _StatusMsgObjList = new List<StatusMessageElement>();

            StatusMessageElement _statusMsgElement = new StatusMessageElement(MsgType.RP_3, false, 1, MsgDecodedEnum.ConfigDevice_2128);
            _statusMsgElement.strReceivedExpData = "Tester established Communication with BSUT.";
            _statusMsgElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";

            _StatusMsgObjList.Add(_statusMsgElement);

            StatusMessage objStatusMsg = new StatusMessage(_StatusMsgObjList, 1);
            return objStatusMsg;
        }

        public bool ValidateTest()
        {
            bool vRetVal = false;
            try
            {
                // Renames the capture stopped as TestId plus icount back to plain TestId. A
                // failure is only logged, not reported in the result.
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + icount.ToString(), testObj.TestId);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return vRetVal;
        }
        /// <summary>
        /// Checks the FOD packets the tester sent during negotiation against the reference coil's
        /// configured Q factor and resonance frequency, and adds one child result to itest.
        /// </summary>
        public bool ValidateTest(QIvalidationhelper qIvalidationhelper, QITestResult itest)
        {
            bool vRetVal = false;
            // The emptiness check reads the first stored helper, while the phase data below comes
            // from the qIvalidationhelper argument.
            List<QIMsg> qImsgList = qIvalidationhelpers[0].qIMsgs;
            QITestResult qITestResult = new QITestResult("TD_10_1_7 : Verify FOD data packets");
            QIProtocolTimeParams qIProtocolTimeParams = new QIProtocolTimeParams();
            if (qImsgList.Count > 0)
            {

                double MaxPing = ObjComm.objhelper.updateCoilQFactor(CoilType.Reference);
                double MaxFreq = ObjComm.objhelper.updateCoilResonenseFreq(CoilType.Reference);
                // Without a negotiation phase in the captured messages, no FOD packet can be
                // checked.
                QIPhaseControl qiPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0);
                if (qiPhaseControl != null)
                {
                    List<QIMsg> qIMsgs = new List<QIMsg>();
                    

                    // Looks up the last FOD packet twice, with selector 0 and selector 1. Each
                    // packet found is checked according to its decoded Q_22512 value.
                    QIMsg obj0Qi = ObjComm.objhelper.GetExpectedLastQIMessage(qiPhaseControl.qIMsgs, MsgType.FOD_33, MsgDecodedEnum.Q_22512, 0);
                    QIMsg objNqi = ObjComm.objhelper.GetExpectedLastQIMessage(qiPhaseControl.qIMsgs, MsgType.FOD_33, MsgDecodedEnum.Q_22512, 1);
                    
                    if (obj0Qi != null)
                        qIMsgs.Add(obj0Qi);
                    if (objNqi != null)
                        qIMsgs.Add(objNqi);
                    if (qIMsgs.Count > 0)
                    {
                        // Both packets write to the same qITestResult, so when both exist the
                        // later one's result overwrites the earlier one.
                        foreach (var objqi in qIMsgs)
                        {
                            QIMsgElement _qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(objqi.iMsgElements, MsgDecodedEnum.Q_22512);
                            if (_qIMsgElement != null && _qIMsgElement.DecodedVal == 0)
                            {
                                // The expected value is 90% of the reference Q factor; for
                                // example, 100 gives 90, and values from 89 to 91 are accepted. An
                                // out-of-window value gives NOT_EXECUTED, not FAIL.
                                int QFActor = ObjComm.objhelper.nearestNumberToDouble(MaxPing - ((MaxPing * 10) / 100));
                                //FOD/QF value received should not differ by more than 10% of tester can set.
                                _qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(objqi.iMsgElements, MsgDecodedEnum.Q_F);
                                // If the Q_F element is missing, the check is NOT_EXECUTED.
                                if (_qIMsgElement == null || _qIMsgElement.DecodedVal < (QFActor - 1) || _qIMsgElement.DecodedVal > (QFActor + 1))
                                {
                                    qITestResult.UpdateTestResult(TestResult.NOT_EXECUTED);
                                }
                                else
                                    qITestResult.UpdateTestResult(TestResult.PASS);
                                qITestResult.UpdateTestDesc("Tester set FOD/QF value to " + _qIMsgElement?.DecodedVal.ToString("#0.##"));
                            }
                            else if (_qIMsgElement != null && _qIMsgElement.DecodedVal == 1)
                            {
                                // The expected value is 102% of the reference resonance frequency;
                                // for example, 50 gives 51, accepting 50 to 52.
                                int RFActor = ObjComm.objhelper.nearestNumberToDouble(MaxFreq + ((MaxFreq * 2) / 100));
                                //FOD/RF value received should not differ by more than 2% of tester can set.
                                _qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(objqi.iMsgElements, MsgDecodedEnum.Q_F);
                                if (_qIMsgElement == null || _qIMsgElement.DecodedVal < (RFActor - 1) || _qIMsgElement.DecodedVal > (RFActor + 1))
                                {
                                    qITestResult.UpdateTestResult(TestResult.NOT_EXECUTED);
                                }
                                else
                                    qITestResult.UpdateTestResult(TestResult.PASS);
                                qITestResult.UpdateTestDesc("Tester set FOD/RF value to " + _qIMsgElement?.DecodedVal.ToString("#0.##"));
                                
                            }
                        }
                    }
                    else
                    {
                        qITestResult.UpdateTestResult(TestResult.NOT_EXECUTED);
                        qITestResult.UpdateTestDesc($"Tester failed to send FOD packets, verify setup and re-run");
                    }
                }
                else
                {
                    qITestResult.UpdateTestResult(TestResult.NOT_EXECUTED);
                    qITestResult.UpdateTestDesc($"BSUT couldnot enter into Negotiation Phase, verify setup and re-run");
                }
                // The child result is added whether the phase and packets were found or not.
                itest.AddTest(qITestResult, true);


            }
            else
            {
                qITestResult.UpdateTestResult(TestResult.NOT_EXECUTED);
                qITestResult.UpdateTestDesc($"Could not capture complete messages, verify setup and re-run");
                itest.AddTest(qITestResult, true);

            }
            // Always false; the verdict is in the child result added to itest.
            return vRetVal;


        }


        #endregion

    }
}
