/*
 * Runs a heating test with a foreign object on a power transmitter, using a test receiver and
 * thermomux temperature probes, only when potential power is at least 5 and the profile is EPP.
 * ExecuteTestcase prompts the operator, starts a streaming capture, then calls
 * findCriticalPosition, which configures the tester and retries while the FOD/ACK wait succeeds
 * with no ping-termination assertion. It then loops on RUN_Load; each call applies a load, waits
 * for RP events, and either records a temperature verdict or, after a cool-down prompt, lowers
 * MaxLoad by 50 and runs again. The fields iFWmsgCount and iQimsgCount carry message-list
 * baselines between these methods, and the ValidateTest overloads rename the capture and check the
 * FOD parameter values the tester sent.
 */
using AppFrameWork;
using LordeLix;
using TelroTraTPR;

using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    public class TD_10_1_13_MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC2b : iTestCase
    {
        #region Global_Variables
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Counts RUN_Load calls; it is appended to TestId to name the capture that Stop_Service
        /// closes and ValidateTest() renames.
        /// </summary>
        int icount = 0;
        /// <summary>
        /// Baseline index into FWAserMsgList, so that waits only consider assertion messages added
        /// after the baseline; findCriticalPosition and CoolDownFOD reset it.
        /// </summary>
        int iFWmsgCount = 0;
        /// <summary>
        /// Baseline index into QiMsgList, set before the load loop and again in CoolDownFOD;
        /// RUN_Load skips messages before it when timing RP events.
        /// </summary>
        int iQimsgCount = 0;
        List<double> itempvalues = new List<double>();
        #endregion

        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return this.testObj; }
            set { this.testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return this.m_ObjComm;}
            set { this.m_ObjComm = value;}
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            set { _qivalidation = value; }
            get { return _qivalidation; }
        }

        /// <summary>
        /// Takes a shared tester communication object and starts with an empty helper list, which
        /// ExecuteTestcase fills and ValidateTest reads at index 0.
        /// </summary>
        public TD_10_1_13_MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC2b()
        {
            iFWmsgCount = 0;
            this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool bRet = false;
            // Devices outside this gate get PASS with an explanatory description and skip every
            // hardware step, apart from the SRQ disabling at the end.
            if ((int)CommonHelper.potentialPower >= 5 && QIHelper._dutProfile == DutProfile.EPP)
            {
                iFWmsgCount = 0;
                // The temperature stream is enabled before capture starts, so the check after
                // Start_Service can tell whether thermomux data is actually arriving.
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
                DialogResult iResult = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                // If the result object is not selected, no prompts or capture follow, and only the
                // SRQ configuration at the end runs.
                if (testCase.TestResultObject.m_IsSelected == true)
                {
                    iResult = FWAppObj.FWHost.ShowMessage("Place the TPR#MP4 simultaneously with the Foreign Object(RFO#4) on the Power Transmitter then click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    if (iResult == DialogResult.OK)
                    {
                        QIHelper.IsFODTestEnabled = false;

                        // Both temperature channels are captured along with rectified and output
                        // voltage and current, matching the probe placement in the earlier prompt
                        // (ambient on channel 1, FOD on channel 2).
                        List<MeasurementChannels> _channel = new List<MeasurementChannels>() { MeasurementChannels.Rectified_Voltage, MeasurementChannels.Rectified_Current, MeasurementChannels.Vout, MeasurementChannels.Iout, MeasurementChannels.Temperature, MeasurementChannels.TemperatureAmbient };
                        ObjComm.Start_Service(testCase.TestId + "0_Position", _channel, true, 495);

                        // Both flags must be true after the service starts. Otherwise the capture
                        // is stopped under the same "0_Position" name, and the result becomes
                        // Tester_Fail with a request to check the setup.
                        if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable == true && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled == true)
                        {
                            if (findCriticalPosition(testCase.TestResultObject) == true)
                            {
                                QIHelper.CurrentTestID = testCase.TestId;
                                // Sets the Qi message baseline at the point where the load phase
                                // begins, so RUN_Load's RP-event timing ignores messages from the
                                // position search.
                                iQimsgCount = ObjComm.m_StrmSrv.QiMsgList.Count;
                                CommonHelper.IsSkip_testCase = false;
                                bool bLoadDone = false;
                                // RUN_Load returns false only when the operator confirms cool-down
                                // and MaxLoad is still above 400. Example: starting from 1333.333
                                // and subtracting 50 each time, MaxLoad first drops to 400 or
                                // below at 383.333, after the 19th confirmation.
                                while (bLoadDone == false)
                                {
                                    bLoadDone = RUN_Load(testCase.TestResultObject, CoilType.PMP_4, 60);
                                }
                                ObjComm.Stop_Service(testCase.TestId + icount.ToString(), null);
                                // The collected messages are stored as the first helper, which
                                // ValidateTest(QIvalidationhelper, QITestResult) later reads
                                // through index 0.
                                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default, CoilType.TPR_1A));
                            }
                            else
                            {
                                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default, CoilType.TPR_1A));
                                ObjComm.Stop_Service(testCase.TestId + icount.ToString(), null);
                            }
                        }
                        else
                        {
                            this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default, CoilType.TPR_1A));
                            ObjComm.Stop_Service(testCase.TestId + "0_Position", null);
                            testCase.TestResultObject.UpdateTestResult(TestResult.Tester_Fail);
                            testCase.TestResultObject.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.", -1);
                        }

                    }
                }
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                testObj.TestResultObject.UpdateTestDesc("This testcase is only applicable to EPP & EPP5 Power Transmitter Products having a Potential Load Power of 12W or higher", -1);
            }
            // SRQ MP and GP are disabled on both branches, undoing the enabling done in
            // findCriticalPosition.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(bEnable: false, 15);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(bEnable: false, 15);
            return bRet;
        }

        /// <summary>
        /// Load setting kept across RUN_Load calls and never restored within the instance. The
        /// resistance is derived as (int)(9000 / MaxLoad * 1000); for example, 9000 / 1333.333 *
        /// 1000 ≈ 6750.0017 gives 6750, and after one step 1283.333 gives 7012.
        /// </summary>
        double MaxLoad = 1333.333;
        public bool RUN_Load(QITestResult qITestResult, CoilType coil, int maxtemp)
        {
            bool bRet = false;
            icount++;
            LordeLix.QIHelper.IsFODTestEnabled = false;

            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, (int)(9000 / MaxLoad * 1000));

            // First wait for valid RP event messages after the current baselines, bounded by the
            // ten-minute timing parameter and the temperature limit maxtemp.
            bool bValidation = ObjComm.waitforvalidMsgsFOD_PrePower(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, iQimsgCount, AddStatusMsgs_A(), 600, maxtemp);

            // A second wait runs only when the first fails while RP events are still arriving, the
            // FOD limit was not hit, and no ping-termination assertion is logged. In that case the
            // remaining part of the ten-minute window is awaited.
            if (bValidation == false && ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.QiRPevent && ModuleHelperTPR.fodReachedMaxTemp == false
                && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Power_transmitter_terminates_Ping) == null)
            {
                List<QIMsg> listQIMsg = ObjComm.m_StrmSrv.QiMsgList.Skip(iQimsgCount).Where(x => x.msgType == MsgType.QiRPevent).ToList();

                // The time span runs from the first RP event's start to the last one's stop after
                // the baseline, and is 0 when there are none. Example: with a delay of 600 and a
                // span of 450.7, the cast gives 450, timeLeft 150 and a timeout of 160. A span at
                // or above the delay leaves timeLeft at 0.
                double iTimediff = listQIMsg.Count > 0 ? (listQIMsg.Last().dStopTime - listQIMsg.First().dStartTime) : 0;
                int timeLeft = 0;
                if (iTimediff < ObjComm.QITimingParameters._10_MinutesDelay)
                    timeLeft = ObjComm.QITimingParameters._10_MinutesDelay - (int)iTimediff;
                bValidation = ObjComm.waitforvalidMsgsFOD_PrePower(10, timeLeft+10, iFWmsgCount, iQimsgCount, AddStatusMsgs_A(),timeLeft, maxtemp);
            }
            // The list is created fresh on each call, so the verdict uses only the
            // maximum-temperature value read once this call's waits are done.
            double temp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
            List<double> lTempList = new List<double>();
            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
            lTempList.Add(temp);

            QITestResult tempCheckResult = new QITestResult("FOD Temperature check");

            CommonHelper.IsTestcasesavin = false;
            // The early exits are checked in a fixed order: temperature force-stop (FAIL, flag
            // reset), then user force stop, then user skip. Each returns true so that the caller's
            // loop ends.
            if (ModuleHelperTPR.fodReachedMaxTemp == true)
            {
                ModuleHelperTPR.fodReachedMaxTemp = false;
                qITestResult.UpdateTestResult(TestResult.FAIL);
                qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", lTempList.Max()), -1);
                return true;
            }
            else if (CommonHelper.ForceStoptestCase == true)
            {
                qITestResult.UpdateTestDesc("User Force stopped the testcase.", -1);
                qITestResult.UpdateTestResult(TestResult.SKIPPED);
                return true;
            }
            else if (CommonHelper.IsSkip_testCase == true)
            {
                qITestResult.UpdateTestDesc("User Skipped the testcase.", -1);
                qITestResult.UpdateTestResult(TestResult.SKIPPED);
                return true;
            }

            if (bValidation == true)
            {
                DialogResult dRes = DialogResult.None;
                // The cutoff argument passed here is MaxLoad. OK lowers the load for another pass,
                // and any other answer records a SKIPPED sub-result and ends the loop.
                dRes = CoolDownFOD(MaxLoad);
                if (dRes == System.Windows.Forms.DialogResult.OK)
                {
                    MaxLoad -= 50;
                    // Only when the load reaches 400 or below is the temperature verdict recorded.
                    // Above that, control falls through to return false, and ExecuteTestcase calls
                    // RUN_Load again with the reduced load.
                    if (MaxLoad <= 400)
                    {
                        double maxTemp = lTempList.Max();
                        // A maximum of 0 or below is treated as a thermomux read error, not as a
                        // pass. A value exactly equal to maxtemp passes, even though the
                        // description says "<".
                        if (maxTemp > 0)
                        {
                            if (maxTemp <= maxtemp)
                            {
                                tempCheckResult.UpdateTestResult(TestResult.PASS);
                                tempCheckResult.UpdateTestDesc("FO reached Max temperature of :" + maxTemp.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);
                            }
                            else
                            {
                                tempCheckResult.UpdateTestResult(TestResult.FAIL);
                                tempCheckResult.UpdateTestDesc("FO reached Max temperature of :" + maxTemp.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);
                            }
                        }
                        else
                        {
                            tempCheckResult.UpdateTestResult(TestResult.Tester_Fail);
                            tempCheckResult.UpdateTestDesc("Error while reading thermomux data, please retry again with changing USB port", -1);
                        }

                        qITestResult.AddTest(tempCheckResult, true);
                        bRet = true;
                        return bRet;
                    }

                }
                else 
                {
                    tempCheckResult.UpdateTestResult(TestResult.SKIPPED);
                    tempCheckResult.UpdateTestDesc("Test aborted !", -1);
                    qITestResult.AddTest(tempCheckResult, true);
                    bRet = true;
                    return bRet;
                }
            }
            else
            {

                // On a failed wait, a verdict is still given if any RP event occurred in the
                // power-transfer phase. Otherwise the sub-result is Tester_Fail for never reaching
                // power transfer. This search covers the whole list, not just messages after the
                // baseline.
                List<QIMsg> iFodmsgdata = ObjComm.m_StrmSrv.QiMsgList.FindAll(x => x.msgType == MsgType.QiRPevent && x.phaseType == Phase_Type.Power_transfer_Phase);
                double maxTemp = lTempList.Max();
                if (iFodmsgdata.Count > 0)
                {
                    if (maxTemp > 0)
                    {
                        if (maxTemp <= maxtemp)
                        {
                            tempCheckResult.UpdateTestResult(TestResult.PASS);
                            tempCheckResult.UpdateTestDesc("FO reached Max temperature of :" + maxTemp.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);
                        }
                        else
                        {
                            tempCheckResult.UpdateTestResult(TestResult.FAIL);
                            tempCheckResult.UpdateTestDesc("FO reached Max temperature of :" + maxTemp.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);
                        }
                    }
                    else
                    {
                        tempCheckResult.UpdateTestResult(TestResult.Tester_Fail);
                        tempCheckResult.UpdateTestDesc("Error while reading thermomux data, please retry again with changing USB port", -1);
                    }
                }
                else
                {
                    tempCheckResult.UpdateTestResult(TestResult.Tester_Fail);
                    tempCheckResult.UpdateTestDesc("Power transmitter failed to enter Power transfer Phase", -1);
                }
                qITestResult.AddTest(tempCheckResult, true);
                bRet = true;
                return bRet;
            }
            return bRet;
        }

        /// <summary>
        /// Resets both message baselines to the current list sizes, so the next RUN_Load waits
        /// start after the cool-down. It turns the thermomux back on if temperature data stopped,
        /// then returns the operator's OK or Cancel. The cutoff argument is not read.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult dRes = DialogResult.Cancel;
            iFWmsgCount = ObjComm.m_StrmSrv.FWAserMsgList.Count;
            iQimsgCount = ObjComm.m_StrmSrv.QiMsgList.Count;
            if (FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled == false)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            dRes = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal \nRemove the Coil from the DUT \nClick Cancel to skip this testcase or Click OK once FO Temperature reaches Ambient Temperature and Place the Coil", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
            return dRes;
        }

        /// <summary>
        /// Counts findCriticalPosition calls across the instance's life and is never reset; it
        /// limits the recursive retries.
        /// </summary>
        int IterateCount = 0;
        /// <summary>
        /// Configures the tester from scratch on every attempt and waits for FOD packets and their
        /// ACK. A failed wait returns true, because the position is treated as found. A successful
        /// wait with no ping-termination assertion prompts the operator to move the object 5 mm
        /// outward and recurses.
        /// </summary>
        public bool findCriticalPosition(QITestResult qITestResult)
        {
            bool bRet = false;
            IterateCount++;
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.PMP_4, true);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);
            LordeLix.QIHelper.IsFODTestEnabled = false;

            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;

            // The fixed full-load resistance set below, 6750, equals what RUN_Load's first call
            // computes from the starting MaxLoad.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.SetPotentialPower(12);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(bEnable: true, 12);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(bEnable: true, 12);
            ObjComm.StartTestCase_V_1_3(13, CoilType.PMP_4, SectionID.Section2);
            CommonHelper.IsTestcasesavin = false;
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int> { 300, 500, 750 }, new List<double> { 0, -1, -1 });
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, 6750);

            ObjComm.HwCoilAction(this.testCase.TestCaseEnum, false, false);
            bool bValidation = false, bSendAck;
            bValidation = ObjComm.waitforexpectedMsgandResponse_multiple(60, ObjComm.QITimingParameters._10_MinutesDelay, out bSendAck, MsgType.QiFOD, MsgType.QiACK, ObjComm.iFWmsupdateCount, null);

            if (CommonHelper.ForceStoptestCase == true)
            {
                qITestResult.UpdateTestDesc("User Force stopped the testcase.", -1);
                qITestResult.UpdateTestResult(TestResult.SKIPPED);
                return bRet;
            }
            else if (CommonHelper.IsSkip_testCase == true)
            {
                qITestResult.UpdateTestDesc("User Skipped the testcase.", -1);
                qITestResult.UpdateTestResult(TestResult.SKIPPED);
                return bRet;
            }
            // If the transmitter produced no Qi messages at all, the description is cleared first,
            // so the "no Digital Ping" text stands alone with Tester_Fail.
            if (ObjComm.GetupdatedQImsgs().Count <= 0)
            {
                qITestResult.TestDesc = "";
                qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping", -1);
                qITestResult.TestResult = TestResult.Tester_Fail;
                return false;
            }
            // This baseline is used by the RUN_Load waits that follow a successful position
            // search.
            iFWmsgCount = ObjComm.m_StrmSrv.FWAserMsgList.Count;
            if (bValidation == true)
            {
                AssersionMsg assertMsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.MsgDesc == TestStatus.Power_transmitter_terminates_Ping.ToString());
                if (assertMsg == null)
                {
                    // bSendAck only selects which wording the operator sees; both messages ask for
                    // the same 5 mm move.
                    if (bSendAck)
                        FWAppObj.FWHost.ShowMessage("Move the FO 5mm outward from current position since Power Transmitter Product NAKs one or more FOD data packets and does not enable the TPR to send RP/0 data packets");
                    else
                        FWAppObj.FWHost.ShowMessage("Move the FO 5mm outward from current position since Power Transmitter does not enable the TPR to send RP/0 data packets");
                    // Calls with counts 1 to 10 recurse, so the 11th call records FAIL for
                    // "Maximum retries". Because the counter is not reset, earlier runs on the
                    // same instance use up these retries. The result of the recursion is passed
                    // back unchanged.
                    if (IterateCount <= 10)
                        bRet = findCriticalPosition(qITestResult);
                    else
                    {
                        qITestResult.UpdateTestDesc("Maximum retries are done.", -1);
                        qITestResult.UpdateTestResult(TestResult.FAIL);
                        return bRet;
                    }
                }
                else
                {
                    qITestResult.UpdateTestDesc("Power transmitter unable to enter Power transfer phase", -1);
                    qITestResult.UpdateTestResult(TestResult.Tester_Fail);
                }
            }
            else
            {
                FWAppObj.FWHost.ShowMessage("Fix the FO position and make sure not to change the position of the coil \n since ACK response is observed for FOD status packets.");
                bRet = true;
            }
            return bRet;
        }

        /// <summary>
        /// Builds a status definition with one expected QiRPevent element, plus the operator texts
        /// shown when communication with the BSUT is or is not established. RUN_Load passes a new
        /// one to each wait.
        /// </summary>
        public StatusMessage AddStatusMsgs_A()
        {
            List<StatusMessageElement> msgList = new List<StatusMessageElement>();
            StatusMessageElement _statusMsg1 = new StatusMessageElement(MsgType.QiRPevent, false, 1, MsgDecodedEnum.NONE, null);
            _statusMsg1.strReceivedExpData = "Tester established Communication with BSUT.";
            _statusMsg1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            msgList.Add(_statusMsg1);
            return new StatusMessage(msgList, 1);
        }

        /// <summary>
        /// Renames the capture saved as TestId plus the RUN_Load count to the plain TestId.
        /// Exceptions are written to the debug log and not rethrown.
        /// </summary>
        public bool ValidateTest()
        {
            bool bRet = false;
            try
            {
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + icount, testObj.TestId);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Detailed, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return bRet;
        }

        public bool ValidateTest(QIvalidationhelper qIvalidationhelper, QITestResult itest)
        {
            bool bRet = false;
            // The emptiness check uses the first stored helper's messages, while the FOD phase
            // comes from the helper passed in.
            List<QIMsg> qimsg = this.qIvalidationhelpers[0].qIMsgs;
            QITestResult qITestResult = new QITestResult("TD_10_1_13 : Verify FOD data packets", 1);
            QIProtocolTimeParams qITtimingParams = new QIProtocolTimeParams();

            if (qimsg.Count > 0)
            {
                double m_qfactor = ObjComm.objhelper.updateCoilQFactor(CoilType.PMP_4);
                double m_resonanceFreq = ObjComm.objhelper.updateCoilResonenseFreq(CoilType.PMP_4);
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.FOD);
                if (qIPhaseControl != null)
                {
                    List<QIMsg> listQIMsg = new List<QIMsg>();
                    // Up to two FOD messages are collected, requested with the final argument 0
                    // and 1; null results are dropped, so an empty list means no FOD packets were
                    // found.
                    QIMsg qIMsg1Fod = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhaseControl.qIMsgs, MsgType.QiFOD, MsgDecodedEnum.QiFodType, 0);
                    QIMsg qIMsg2Fod = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhaseControl.qIMsgs, MsgType.QiFOD, MsgDecodedEnum.QiFodType, 1);
                    if (qIMsg1Fod != null)
                        listQIMsg.Add(qIMsg1Fod);
                    if (qIMsg2Fod != null)
                        listQIMsg.Add(qIMsg2Fod);
                    if (listQIMsg.Count > 0)
                    {
                        foreach (QIMsg msg in listQIMsg)
                        {
                            QIMsgElement qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.QiFodType);
                            // FOD type 0 carries the quality-factor value. The expected value is
                            // the coil Q reduced by 10% and rounded, and ±1 is accepted. Example:
                            // Q 100 gives 90, so 89 to 91 pass.
                            if (qIMsgElement != null && qIMsgElement.DecodedVal == 0)
                            {
                                int iQfactor;
                                iQfactor = ObjComm.objhelper.nearestNumberToDouble(m_qfactor - (m_qfactor * 10 / 100));
                                QIMsgElement qIMsgElementfactor = ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.QiFODParameter);

                                // A missing parameter element gives Tester_Fail.
                                if (qIMsgElementfactor == null || qIMsgElementfactor.DecodedVal < iQfactor - 1 || qIMsgElementfactor.DecodedVal > iQfactor + 1)
                                    qITestResult.UpdateTestResult(TestResult.Tester_Fail);
                                else
                                    qITestResult.UpdateTestResult(TestResult.PASS);
                                qITestResult.UpdateTestDesc("Tester set FOD/QF value to " + qIMsgElementfactor?.DecodedVal.ToString("#0.##"), -1);
                            }
                            else if (qIMsgElement != null && qIMsgElement.DecodedVal == 1)
                            {
                                int iResonanceFreq;
                                iResonanceFreq = ObjComm.objhelper.nearestNumberToDouble(m_resonanceFreq + (m_resonanceFreq * 2 / 100));
                                QIMsgElement qIMsgElementfactor = ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.QiFODParameter);

                                if (qIMsgElementfactor == null || qIMsgElementfactor.DecodedVal < iResonanceFreq - 1 || qIMsgElementfactor.DecodedVal > iResonanceFreq + 1)
                                    qITestResult.UpdateTestResult(TestResult.Tester_Fail);
                                else
                                    qITestResult.UpdateTestResult(TestResult.PASS);
                                qITestResult.UpdateTestDesc("Tester set FOD/RF value to " + qIMsgElementfactor?.DecodedVal.ToString("#0.##"), -1);
                            }
                        }
                    }
                    else
                    {
                        qITestResult.UpdateTestResult(TestResult.Tester_Fail);
                        qITestResult.UpdateTestDesc("Tester failed to send FOD packets, verify setup and re-run", -1);
                    }

                }
                else
                {
                    qITestResult.UpdateTestResult(TestResult.Tester_Fail);
                    qITestResult.UpdateTestDesc("BSUT couldnot enter into Negotiation Phase, verify setup and re-run", -1);
                }
                // The FOD sub-result is attached to the caller's result on every branch, whether
                // the messages were found, missing, or the phase was not entered.
                itest.AddTest(qITestResult, true);
            }
            else
            {
                qITestResult.UpdateTestResult(TestResult.Tester_Fail);
                qITestResult.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
                itest.AddTest(qITestResult, true);
            }
            return bRet;
        }

    }
}
