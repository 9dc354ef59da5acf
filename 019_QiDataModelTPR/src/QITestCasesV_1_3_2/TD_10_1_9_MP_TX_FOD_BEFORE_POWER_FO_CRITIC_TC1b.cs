/*
 * Runs a foreign-object heating test on the transmitter under test and then checks the FOD status
 * packets the tester sent. The test runs only when the potential power is at least 5 and the
 * profile is MP1B. ExecuteTestcase prompts the operator, starts a capture and calls
 * findCriticalPosition, which retries recursively while the operator moves the object. It then
 * calls RUN_Load repeatedly, and the load resistance rises after each cooled run until MaxLoad
 * drops to 400. The instance fields hold state across calls: the RUN_Load count names the capture,
 * the message-count baselines mark where each wait starts reading, and MaxLoad and IterateCount
 * are never reset. ValidateTest(helper, itest) later compares the Q and resonance-frequency values
 * in the captured FOD packets with the coil's reference values.
 */
using AppFrameWork;
using TelroTra;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using IO = System.IO;
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    ///     Critical position - Test Case 1
    /// </summary>
    public class TD_10_1_9_MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC1b : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// icount counts RUN_Load calls and forms the capture name suffix. iFWmsgCount and
        /// iQImsgCount are list offsets that mark where later waits start reading assertion and QI
        /// messages.
        /// </summary>
        private int icount = 0; int iFWmsgCount = 0, iQImsgCount = 0;
        List<double> itempvalues = new List<double>();
        /// <summary>
        /// MaxLoad is the divisor for the load resistance in RUN_Load. It starts at 1000 and drops
        /// by 50 after each cooled run, and it is never restored on this instance.
        /// </summary>
        int MaxLoad = 1000;
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public TestCaseDetails testCase { set => testObj = value; get => testObj; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        /// <summary>
        /// IterateCount counts findCriticalPosition calls, recursive calls included, and limits the
        /// retries. It is not reset between test runs on the same instance.
        /// </summary>
        int IterateCount = 0;
        public TD_10_1_9_MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC1b()
        {
            iFWmsgCount = 0;
            // The message lists, tester API and timing parameters used by every method are all
            // reached through this communication object.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            // ExecuteTestcase always returns false; the outcome is recorded only in
            // TestResultObject and qIvalidationhelpers.
            bool returnvalue = false;
            // The test proper runs only when both conditions hold. In every other case the result
            // is set to PASS with an explanatory description.
            if ((int)CommonHelper.potentialPower >= 5 && QIHelper._dutProfile== DutProfile.MP1B)
            {
                iFWmsgCount = 0;
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
                // The result of this first prompt is overwritten below, so only the placement
                // prompt decides whether the test proceeds.
                var result = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                // When the case is not selected, or the placement prompt below is not OK, no
                // result is set. Only the SRQ reconfiguration at the end runs.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    result = FWAppObj.FWHost.ShowMessage("Place the TPR#MP1B simultaneously with the Foreign Object(RFO#4) on the Power Transmitter then click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);

                    if (result == DialogResult.OK)
                    {
                        QIHelper.IsFODTestEnabled = false;
                        List<MeasurementChannels> lstChannels = new List<MeasurementChannels>() { MeasurementChannels.Coil_V, MeasurementChannels.Coil_I, MeasurementChannels.Rectified_Voltage, MeasurementChannels.Rectified_Current,MeasurementChannels.FOD_I,MeasurementChannels.Orig_Ping };
                        // The capture is named TestId + "0_Position"; the Unable_To_Test branch
                        // stops it by the same name.
                        ObjComm.Start_Service(testCase.TestId + "0_Position", lstChannels, true, 495);
                        // A temperature stream and live thermomux data are both required, because
                        // RUN_Load grades the test on the recorded maximum temperature.
                        if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                        {
                            if (findCriticalPosition(testCase.TestResultObject))
                            {
                                QIHelper.CurrentTestID = testCase.TestId;
                                // Records the current QI message count as the baseline. RUN_Load
                                // measures PID packet time only from this point on.
                                iQImsgCount = ObjComm.m_StrmSrv.QiMsgList.Count;
                                CommonHelper.IsSkip_testCase = false;
                                // RUN_Load returns false only after a cooled run while MaxLoad is
                                // still above 400, so this loop repeats the run at a higher
                                // resistance. Every other outcome ends the loop.
                                while (true)
                                {
                                    if (RUN_Load(testCase.TestResultObject, CoilType.User_1, 60))
                                    {
                                        break;
                                    }
                                }
                                // The capture is stopped under TestId plus the final icount, which
                                // is the name ValidateTest() later renames to the plain TestId.
                                ObjComm.Stop_Service(testCase.TestId + icount.ToString());                              
                                // On this path the service is stopped before the messages are
                                // collected. On the two failure paths the messages are collected
                                // first.
                                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.FOD_data_packets__Return_and_Q__and_R_, CoilType.Coil_A1));
                            }
                            else
                            {
                                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.FOD_data_packets__Return_and_Q__and_R_, CoilType.Coil_A1));
                                ObjComm.Stop_Service(testCase.TestId + icount.ToString());
                            }
                        }
                        else
                        {
                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.FOD_data_packets__Return_and_Q__and_R_, CoilType.Coil_A1));
                            ObjComm.Stop_Service(testCase.TestId + "0_Position");
                            testCase.TestResultObject.UpdateTestResult(TestResult.Unable_To_Test);
                            testCase.TestResultObject.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                        }
                    }
                }
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                testObj.TestResultObject.UpdateTestDesc("This testcase is only applicable to EPP Power Transmitter Products having a Potential Load Power of 12W or higher");
            }
            // Both SRQ settings are switched off on every path, including the not-applicable and
            // not-selected ones.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(false, 15);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(false, 15);

            return returnvalue;
        }

        /// <summary>
        /// RUN_Load performs one load run at the current MaxLoad and waits for the FOD phase and
        /// the temperature limit. It returns true when a final verdict has been written to
        /// qITestResult, and false only to request another run at a lower MaxLoad.
        /// </summary>
        public bool RUN_Load(QITestResult qITestResult, CoilType coil, int maxtemp)
        {
            bool returnvalue = false;
            // Each call increments icount, and the next capture name uses the new value.
            icount = icount + 1;
            QIHelper.IsFODTestEnabled = false;
            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
            // The resistance is 12000/MaxLoad*1000, truncated to an int. For example, MaxLoad 1000
            // gives 12000 and 950 gives 12631. The twelfth run uses MaxLoad 450, which gives
            // 26666.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, (int)((12000.0 / MaxLoad) * 1000.0));
            // This wait reads messages from the iFWmsgCount and iQImsgCount baselines and uses
            // AddStatusMsgs_A as the expected status. It also receives maxtemp so it can react to
            // FO overheating.
            bool result1 = ObjComm.waitforvalidMsgsFOD_PrePower(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, iQImsgCount, AddStatusMsgs_A(), 600, maxtemp);
            // The wait is extended only when it failed while the transmitter is still sending PID
            // packets, the FO has not hit its temperature limit, and no timeout assertion was
            // raised.
            if (result1==false && ObjComm.m_StrmSrv.QiMsgList.Last().msgType==MsgType.PID && ModuleHelperTPR.fodReachedMaxTemp == false && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Timeout) == null)
            {
                var lstPIDMesgs = ObjComm.m_StrmSrv.QiMsgList.Skip(iQImsgCount).Where(x => x.msgType == MsgType.PID).ToList();
                // alreadyFODtime is the span from the first PID start to the last PID stop since
                // the baseline, or 0 when there are none. Example: with a delay parameter of 600
                // and a span of 250.4, the (int) cast gives 250, so the remaining delay is 350 and
                // the timeout is 360.
                double alreadyFODtime = lstPIDMesgs.Count > 0 ? lstPIDMesgs.Last().dStopTime- lstPIDMesgs.First().dStartTime : 0;
                int delayrequired = 0;
                if (alreadyFODtime < ObjComm.QITimingParameters._10_MinutesDelay) delayrequired = ObjComm.QITimingParameters._10_MinutesDelay - (int)alreadyFODtime;
                result1 = ObjComm.waitforvalidMsgsFOD_PrePower(10, delayrequired+10, iFWmsgCount, iQImsgCount, AddStatusMsgs_A(), delayrequired, maxtemp);
            }
            // The maximum temperature is read before tracking is disabled. The list holds only
            // this one value, so every Max() below returns it.
            double tempvalue = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
            var m_TemperatureVals = new List<double>();
            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
            m_TemperatureVals.Add(tempvalue);
            QITestResult qiTest = new QITestResult("FOD Temperature check");
            CommonHelper.IsTestcasesavin = false;
            // An over-temperature stop is checked first and overrides a force stop or skip. The
            // flag is cleared here so the next run starts clean.
            if (ModuleHelperTPR.fodReachedMaxTemp)
            {
                ModuleHelperTPR.fodReachedMaxTemp = false;
                qITestResult.UpdateTestResult(TestResult.FAIL);
                qITestResult.UpdateTestDesc($"Tester Force stopped Testcase due to reading high temperature ({m_TemperatureVals.Max()}°C)");
                return true;
            }
            if (CommonHelper.ForceStoptestCase)
            {
                qITestResult.UpdateTestDesc("User Force stopped the testcase.");
                qITestResult.UpdateTestResult(TestResult.SKIPPED);
                return true;
            }
            if (CommonHelper.IsSkip_testCase)
            {
                qITestResult.UpdateTestDesc("User Skipped the testcase.");
                qITestResult.UpdateTestResult(TestResult.SKIPPED);
                return true;
            }
            if (result1)
            {
                DialogResult cooldown = DialogResult.None;
                // The cooldown prompt also resets the message baselines used by the next wait; see
                // CoolDownFOD.
                cooldown = CoolDownFOD(MaxLoad);
                if (cooldown == DialogResult.OK)
                {
                    // The loop stops once MaxLoad is no longer above 400: 1000 minus 50 per run
                    // reaches 400 after the twelfth cooled run. Until then this returns false.
                    MaxLoad = (MaxLoad - 50);
                    if (MaxLoad > 400) return returnvalue; else
                    {
                        var tempvalue_1 = m_TemperatureVals.Max();
                        // A maximum of 0 or less is treated as a failed thermomux reading, not as
                        // a temperature.
                        if (tempvalue_1 > 0)
                        {
                            // The limit includes maxtemp itself, so a reading equal to maxtemp
                            // passes, even though the description prints the limit as "<".
                            if (tempvalue_1 <= maxtemp)
                            {
                                qiTest.UpdateTestResult(TestResult.PASS);
                                qiTest.UpdateTestDesc("FO reached Max temperature of :" + tempvalue_1.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                            }
                            else
                            {
                                qiTest.UpdateTestResult(TestResult.FAIL);
                                qiTest.UpdateTestDesc("FO reached Max temperature of :" + tempvalue_1.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                            }
                        }
                        else
                        {
                            qiTest.UpdateTestResult(TestResult.Unable_To_Test);
                            qiTest.UpdateTestDesc("Error while reading thermomux data, please retry again with changing USB port");
                        }
                        qITestResult.AddTest(qiTest);
                        returnvalue = true;
                        return returnvalue;
                    }
                }
                else
                {
                    // Cancel at the cooldown prompt ends the run as SKIPPED but still returns
                    // true, so the calling loop stops.
                    qiTest.UpdateTestResult(TestResult.SKIPPED);
                    qiTest.UpdateTestDesc("Test aborted !");
                    qITestResult.AddTest(qiTest);
                    returnvalue = true;
                    return returnvalue;
                }
            }
            else
            {
                // This branch handles a failed wait. It searches the whole QI message list, not
                // only the messages after the baseline, for PID packets in the power transfer
                // phase. Finding none means power transfer was never reached.
                var last_26 = ObjComm.m_StrmSrv.QiMsgList.FindAll(x => x.msgType == MsgType.PID && x.phaseType == Phase_Type.Power_transfer_Phase);
                var endd = m_TemperatureVals.Max();
                if (last_26.Count > 0)
                {
                    if (endd > 0)
                    {
                        if (endd <= maxtemp) { qiTest.UpdateTestResult(TestResult.PASS); qiTest.UpdateTestDesc("FO reached Max temperature of :" + endd.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp.ToString() + " °C]"); }
                        else { qiTest.UpdateTestResult(TestResult.FAIL); qiTest.UpdateTestDesc("FO reached Max temperature of :" + endd.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp.ToString() + " °C]"); }
                    }
                    else { qiTest.UpdateTestResult(TestResult.Unable_To_Test); qiTest.UpdateTestDesc("Error while reading thermomux data, please retry again with changing USB port"); }
                }
                else { qiTest.UpdateTestResult(TestResult.Unable_To_Test); qiTest.UpdateTestDesc("Power transmitter failed to enter Power transfer Phase"); }
                qITestResult.AddTest(qiTest);
                returnvalue = true;
                return returnvalue;
            }
        }

        /// <summary>
        /// CoolDownFOD moves both message baselines to the current list ends, so the next RUN_Load
        /// wait ignores messages from the run that just ended. It also switches the thermomux back
        /// on when temperature data is off, and returns the operator's OK or Cancel. cutOffCurrent
        /// is not read.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult returnvalue = DialogResult.Cancel;
            iFWmsgCount = ObjComm.m_StrmSrv.FWAserMsgList.Count;
            iQImsgCount = ObjComm.m_StrmSrv.QiMsgList.Count;
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled) ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            returnvalue = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal \nRemove the Coil from the DUT \nClick Cancel to skip this testcase or Click OK once FO Temperature reaches Ambient Temperature and Place the Coil",FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
            return returnvalue;
        }

        /// <summary>
        /// findCriticalPosition configures the tester for coil User_1 at potential power 12, starts
        /// the FOD section and waits for FOD status and coil identification packets. It returns
        /// true only in the branch whose prompt tells the operator to fix the FO position because
        /// FOD status packets are ACKed.
        /// </summary>
        public bool findCriticalPosition(QITestResult qITestResult)
        {
            bool returnvalue = false;
            // IterateCount is incremented on every call, recursive calls included. Combined with
            // the <= 10 check below, this allows at most eleven positioning attempts before the
            // result is FAIL.
            IterateCount = IterateCount + 1;

            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();

            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.User_1, true);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);
            QIHelper.IsFODTestEnabled = false;
            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.SetPotentialPower(12);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(true, 12);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(true, 12);
            ObjComm.StartTestCase_V_1_3(9, CoilType.User_1, SectionID.Section_10_1_9_FOD, false, false, null, false, -1, false, 0, false, false, -1);
            CommonHelper.IsTestcasesavin = false;
            // This call configures the tester with the listed numbers as the two lists given.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int> { 300, 500, 750 }, new List<double> { 0, -1, -1 });
            // The search uses a fixed resistance of 12000, which matches RUN_Load's first run at
            // MaxLoad 1000.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, 12000);
            ObjComm.HwCoilAction(testCase.TestCaseEnum);
            {
                bool result2;
                // is2270send is returned by the wait and only selects which prompt text the
                // operator sees below.
                result2 = ObjComm.waitforexpectedMsgandResponse_multiple(60, ObjComm.QITimingParameters._10_MinutesDelay,out bool is2270send, MsgType.FOD_Status, MsgType.PT_Coil_Identification_Packet, ObjComm.iFWmsupdateCount);
                if (CommonHelper.ForceStoptestCase)
                {
                    qITestResult.UpdateTestDesc("User Force stopped the testcase.");
                    qITestResult.UpdateTestResult(TestResult.SKIPPED);
                    return returnvalue;
                }
                if (CommonHelper.IsSkip_testCase)
                {
                    qITestResult.UpdateTestDesc("User Skipped the testcase.");
                    qITestResult.UpdateTestResult(TestResult.SKIPPED);
                    return returnvalue;
                }
                // With no QI messages at all, the search ends with Unable_To_Test whatever result2
                // is.
                if (ObjComm.GetupdatedQImsgs().Count <= 0)
                {
                    qITestResult.TestDesc = "";
                    qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping");
                    qITestResult.TestResult = TestResult.Unable_To_Test;
                    return false;
                }
                // This moves the assertion baseline so the first RUN_Load wait skips the
                // positioning messages. The QI baseline is set separately by ExecuteTestcase.
                iFWmsgCount = ObjComm.m_StrmSrv.FWAserMsgList.Count;
                if (result2)
                {
                    // The timeout assertion is found by comparing MsgDesc with the text "Timeout",
                    // whereas RUN_Load compares the testStatus field.
                    AssersionMsg ascgnack = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.MsgDesc == TestStatus.Timeout.ToString());
                    if (ascgnack == null)
                    {
                        if (is2270send)
                            FWAppObj.FWHost.ShowMessage("Move the FO 5mm outward from current position since Power Transmitter Product NAKs one or more FOD data packets and does not enable the TPR to send RP/0 data packets", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                        else FWAppObj.FWHost.ShowMessage("Move the FO 5mm outward from current position since Power Transmitter does not enable the TPR to send RP/0 data packets", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                        // After the prompt, the method recurses and returns the recursive call's
                        // result. When the limit has been passed, the test fails instead.
                        if (IterateCount <= 10)
                            returnvalue = findCriticalPosition(qITestResult);
                        else
                        {
                            qITestResult.UpdateTestDesc("Maximum retries are done.");
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            return returnvalue;
                        }
                    }
                    else
                    {
                        qITestResult.UpdateTestDesc("Power transmitter unable to enter Power transfer phase");
                        qITestResult.UpdateTestResult(TestResult.Unable_To_Test);
                    }
                }
                else
                {
                    FWAppObj.FWHost.ShowMessage("Fix the FO position and make sure not to change the position of the coil \n since ACK response is observed for FOD status packets.", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    // The operator is asked to keep the object where it is, and the caller goes on
                    // to the load runs.
                    returnvalue = true;
                }
            }
            return returnvalue;
        }

        /// <summary>
        /// AddStatusMsgs_A builds the expected-status descriptor passed to every RUN_Load wait. It
        /// holds a single element for the transmitter data packet decoded as PTx_Protocol_Revision,
        /// with the operator texts for the received and not-received cases.
        /// </summary>
        public StatusMessage AddStatusMsgs_A()
        {
            List<StatusMessageElement> msgs = new List<StatusMessageElement>();
            StatusMessageElement msg = new StatusMessageElement(MsgType.Power_Transmitter_Data_Packet, false, 1, MsgDecodedEnum.PTx_Protocol_Revision, default(int?));
            msg.strReceivedExpData = "Tester established Communication with BSUT.";
            msg.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            msgs.Add(msg);

            StatusMessage msgPing = new StatusMessage(msgs, 1);
            return msgPing;
        }
        /// <summary>
        /// ValidateTest() renames the capture named TestId plus the last icount to the plain
        /// TestId. Any exception is only written to the debug log, and the method always returns
        /// false.
        /// </summary>
        public bool ValidateTest()
        {
            bool returnvalue = false;
            try
            {
                ObjComm.ChangeLastSignalCapturename(this.testObj.TestId + icount.ToString(), this.testObj.TestId);
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ApplicationDebug, testCase.TestId + " -> ValidateTest()" + ex); }
            return returnvalue;
        }

        /// <summary>
        /// ValidateTest(helper, itest) grades the last FOD status packets of the negotiation phase
        /// against the coil's reference values and adds one sub-result to itest. It always returns
        /// false.
        /// </summary>
        public bool ValidateTest(QIvalidationhelper qIvalidationhelper, QITestResult itest)
        {
            bool returnvalue = false;
            // The emptiness check uses the first stored helper's messages, but the phase below is
            // taken from the helper passed in.
            List<QIMsg> qIMsgs = qIvalidationhelpers[0].qIMsgs;
            QITestResult qiTest = new QITestResult("TD_10_1_9 : Verify FOD data packets", 1);
            QIProtocolTimeParams itmParam = new QIProtocolTimeParams();
            if (qIMsgs.Count > 0)
            {
                double updated_q_value = ObjComm.objhelper.updateCoilQFactor(CoilType.User_1);
                double updated_r_value = ObjComm.objhelper.updateCoilResonenseFreq(CoilType.User_1);
                QIPhaseControl selectedPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0);
                if (selectedPhase != null)
                {
                    List<QIMsg> allreqmesgs = new List<QIMsg>();
                    // The last FOD status packet whose reason element equals 0 is treated as the Q
                    // packet, and the one whose reason equals 1 as the resonance-frequency packet.
                    // Either may be absent.
                    var lastFODmessage_Q = ObjComm.objhelper.GetExpectedLastQIMessage(selectedPhase.qIMsgs,
                                                                                       MsgType.FOD_Status,
                                                                                       MsgDecodedEnum.FOD_Reason_b20,
                                                                                       0.0);
                    var lastFODmessage_R = ObjComm.objhelper.GetExpectedLastQIMessage(selectedPhase.qIMsgs,
                                                                                       MsgType.FOD_Status,
                                                                                       MsgDecodedEnum.FOD_Reason_b20,
                                                                                       1.0);
                    if (lastFODmessage_Q != null) allreqmesgs.Add(lastFODmessage_Q);
                    if (lastFODmessage_R != null) allreqmesgs.Add(lastFODmessage_R);
                    if (allreqmesgs.Count > 0)
                    {
                        foreach (QIMsg gp in allreqmesgs)
                        {
                            QIMsgElement InvalidCheckCondition = ObjComm.objhelper.GetQIdecodedElement(gp.iMsgElements, MsgDecodedEnum.FOD_Reason_b20);
                            // Each packet found calls UpdateTestResult and UpdateTestDesc in turn,
                            // so with both present the second packet's check is applied after the
                            // first.
                            if (InvalidCheckCondition?.DecodedVal == 0)
                            {
                                // The expected Q is 10% below the coil's Q, passed through
                                // nearestNumberToDouble, and values within ±1 are accepted.
                                // Example: Q 50 gives 45, so decoded values 44 to 46 pass,
                                // assuming the rounding leaves 45 unchanged.
                                var ta3 = ObjComm.objhelper.nearestNumberToDouble((updated_q_value - (updated_q_value * 10 / 100)));
                                var fod3Q = ObjComm.objhelper.GetQIdecodedElement(gp.iMsgElements, MsgDecodedEnum.FOD_Q_value);
                                // A missing element or an out-of-range value gives Unable_To_Test,
                                // not FAIL.
                                if (fod3Q == null || fod3Q.DecodedVal < ta3 - 1 || fod3Q.DecodedVal > ta3 + 1) { qiTest.UpdateTestResult(TestResult.Unable_To_Test); }
                                else { qiTest.UpdateTestResult(TestResult.PASS); }
                                qiTest.UpdateTestDesc($"Tester set FOD/QF value to " + fod3Q?.DecodedVal.ToString("#0.##"));
                            }
                            else if (InvalidCheckCondition?.DecodedVal == 1)
                            {
                                // The expected resonance value is 2% above the coil's value, also
                                // within ±1. Example: 100 gives 102, so 101 to 103 pass.
                                var ta2 = ObjComm.objhelper.nearestNumberToDouble((updated_r_value + (updated_r_value * 2 / 100)));
                                var fod3R = ObjComm.objhelper.GetQIdecodedElement(gp.iMsgElements, MsgDecodedEnum.FOD_Q_value);
                                if (fod3R == null || fod3R.DecodedVal < ta2 - 1 || fod3R.DecodedVal > ta2 + 1) { qiTest.UpdateTestResult(TestResult.Unable_To_Test); }
                                else { qiTest.UpdateTestResult(TestResult.PASS); }
                                qiTest.UpdateTestDesc($"Tester set FOD/RF value to " + fod3R?.DecodedVal.ToString("#0.##"));
                            }
                        }
                    }
                    else
                    {
                        qiTest.UpdateTestResult(TestResult.Unable_To_Test);
                        qiTest.UpdateTestDesc("Tester failed to send FOD packets, verify setup and re-run");
                    }
                }
                else
                {
                    qiTest.UpdateTestResult(TestResult.Unable_To_Test);
                    qiTest.UpdateTestDesc("BSUT couldnot enter into Negotiation Phase, verify setup and re-run");
                }
                itest.AddTest(qiTest);
            }
            else
            {
                qiTest.UpdateTestResult(TestResult.Unable_To_Test);
                qiTest.UpdateTestDesc("Could not capture complete messages, verify setup and re-run"); itest.AddTest(qiTest);
            }
            return returnvalue;
        }
    }
}
