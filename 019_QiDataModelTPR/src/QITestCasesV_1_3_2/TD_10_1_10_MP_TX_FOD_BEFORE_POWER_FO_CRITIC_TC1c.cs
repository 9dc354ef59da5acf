/*
 * Runs a pre-power foreign-object temperature test against a transmitter under test, with an
 * operator placing a receiver coil and a foreign object together on it. ExecuteTestcase starts a
 * measurement stream and calls findCriticalPosition, which retries until the transmitter ACKs the
 * FOD packets. It then loops RUN_Load: each pass waits for the power-loss status, asks the
 * operator to cool the object through CoolDownFOD, and lowers MaxLoad by 50 until it reaches 400.
 * The final temperature reading is then compared with the limit. iQimsgCount and iFWmsgCount hold
 * offsets into the shared stream message lists, so each wait sees only messages that arrived after
 * the latest snapshot. The two ValidateTest overloads later rename the signal capture and check
 * the FOD coefficients the tester sent.
 */
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using AppFrameWork;
    using LordeLix;
    using TelroTra;
    using QiDataResultsModel;
    // Ref: Foreign Object Spec v1.3.2 - 10.1.10 Test cases of 2nd Design
    // Theory of operation: To ensure MP-TX will be under the disabled Power to Receiver state if the Receiving object is damaged during initial power up. 
    public class TD_10_1_10_MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC1c : iTestCase
    {
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Counts RUN_Load calls. Its value at the end is the suffix of the capture name passed to
        /// Stop_Service and later renamed in ValidateTest().
        /// </summary>
        int icount = 0;
        private List<double> itempvalues = new List<double>();
        /// <summary>
        /// Value used to derive the load resistance in RUN_Load. It starts at 1250 and drops by 50
        /// after each pass the operator confirms as cooled down, and the loop finishes once it
        /// reaches 400 or less.
        /// </summary>
        private int MaxLoad = 1250;
        /// <summary>
        /// Counts findCriticalPosition calls, recursive ones included, for the retry cap there.
        /// Only that method changes it, and nothing here resets it.
        /// </summary>
        private int IterateCount = 0;
        /// <summary>
        /// Offset into FWAserMsgList. Waits treat only messages after this index as new.
        /// </summary>
        private int iFWmsgCount = 0;
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        /// <summary>
        /// Offset into QiMsgList. It marks where the current load pass starts for the waits and for
        /// the power-loss elapsed-time calculation.
        /// </summary>
        private int iQimsgCount = 0;
        public TD_10_1_10_MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC1c()
        {
            iFWmsgCount = 0;
            // The comm object comes from GetTesterCommCfgObject rather than being built here. The
            // setter on ObjComm can replace it later.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// The outcome is written into testCase.TestResultObject, and every path returns false.
        /// Both SRQ configurations are disabled at the end on every path, the not-applicable one
        /// included.
        /// </summary>
        public bool ExecuteTestcase()
        {
            // Only runs on the HPP profile with potentialPower at least 7. Any other DUT is marked
            // PASS with an explanatory description, and no hardware is driven apart from the final
            // SRQ disable.
            if ((int)CommonHelper.potentialPower >= 7 && QIHelper._dutProfile == DutProfile.L1_PT_HPP)
            {
                iFWmsgCount = 0;
                // The temperature stream is enabled before the operator is prompted, so the check
                // after Start_Service can see whether thermomux data is flowing.
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
                DialogResult results = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                // An unselected test case skips the whole run and goes straight to the SRQ
                // cleanup.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    results = FWAppObj.FWHost.ShowMessage("Place the TPR#MP1B simultaneously with the Foreign Object(RFO#4) on the Power Transmitter then click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    if (results == DialogResult.OK)
                    {
                        QIHelper.IsFODTestEnabled = false;
                        List<MeasurementChannels> lstStreamLogMeasToStart = new List<MeasurementChannels>
                {
                     MeasurementChannels.LoadVoltage,
                     MeasurementChannels.LoadCurrent,
                     MeasurementChannels.LoadPower,
                     MeasurementChannels.LoadResistance,
                     MeasurementChannels.Balreset_Debug,
                     MeasurementChannels.Logger
                };
                        // The capture is named with the "0_Position" suffix. The error branch
                        // below stops it under that same name, while the other branches stop it
                        // with the icount suffix.
                        ObjComm.Start_Service(testCase.TestId + "0_Position", lstStreamLogMeasToStart, true, 495);
                        // Both flags must be set. Otherwise no temperature can be read, so the
                        // capture is stopped and the result is set to Error without touching the
                        // hardware further.
                        if ((FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled))
                        {
                            if (findCriticalPosition(testCase.TestResultObject))
                            {
                                QIHelper.CurrentTestID = testCase.TestId;
                                // Snapshots the Qi message count before the load loop, so the
                                // first RUN_Load wait and its power-loss timing look only at
                                // messages from here on.
                                iQimsgCount = ObjComm.m_StrmSrv.QiMsgList.Count;
                                // Clears any earlier skip request so that a stale flag does not
                                // abort the first RUN_Load pass.
                                CommonHelper.IsSkip_testCase = false;
                                // RUN_Load returns false only after a confirmed cooldown while
                                // MaxLoad is still above 400. Every other outcome, results and
                                // aborts included, returns true and ends the loop. From 1250 in
                                // steps of 50, the 17th confirmed cooldown brings MaxLoad to 400
                                // and triggers the final temperature verdict.
                                while (true)
                                {
                                    if (RUN_Load(testCase.TestResultObject, CoilType.EPPStpdU07InitialCoil, 60))
                                    {
                                        break;
                                    }
                                }
                                ObjComm.Stop_Service(testCase.TestId + icount.ToString());
                                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NegotiatedPhase, CoilType.Stpd3_0_Coil));
                            }
                            else
                            {
                                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NegotiatedPhase, CoilType.Stpd3_0_Coil));
                                ObjComm.Stop_Service(testCase.TestId + icount.ToString());
                            }
                        }
                        else
                        {
                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NegotiatedPhase, CoilType.Stpd3_0_Coil));
                            ObjComm.Stop_Service(testCase.TestId + "0_Position");
                            testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                            testCase.TestResultObject.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                        }
                    }
                }
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                testObj.TestResultObject.UpdateTestDesc("This testcase is only applicable to EPP Power Transmitter Products having a Potential Load Power of 15W or higher");
            }
            // Undoes the SRQ enabling done in findCriticalPosition.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(false, 15);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(false, 15);
            return false;
        }
        /// <summary>
        /// Performs one load pass at the current MaxLoad. It returns true when the test case is
        /// finished, whether by verdict, force stop, skip or cancel. It returns false when the
        /// caller should run another pass at the reduced load.
        /// </summary>
        public bool RUN_Load(QITestResult qITestResult, CoilType coil, int maxtemp)
        {
            icount++;
            bool Isvaliddatapckets = false;
            QIHelper.IsFODTestEnabled = false;
            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
            // Resistance is 12000 / MaxLoad * 1000, truncated to int. With MaxLoad 1250 that is
            // 9.6 * 1000 = 9600, the value findCriticalPosition sets. With 1200 it is 10000, so
            // the resistance rises as MaxLoad falls.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, (int)(12000.00 / MaxLoad * 1000.00));
            // Waits for the expected Power_Loss status built by AddStatusMsgs_A, counting from the
            // stored offsets, with maxtemp passed along for the temperature watch.
            Isvaliddatapckets = ObjComm.waitforvalidMsgsFOD_PrePower(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, iQimsgCount, AddStatusMsgs_A(), 600, maxtemp);
            // A second wait happens only if the first one failed, the latest Qi message is a power
            // loss, the temperature limit was not hit and no communication-failure assertion
            // exists. In that case the transmitter is taken to be still in power loss, and the
            // wait is extended rather than the pass failed.
            if (!Isvaliddatapckets && ObjComm.m_StrmSrv.QiMsgList.Count > 0 && ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.Power_Loss && !ModuleHelperTPR.fodReachedMaxTemp
                && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Tester_Communication_Failed) == null)
            {
                // Only power-loss messages since iQimsgCount count. Elapsed time runs from the
                // first message's start to the last message's stop.
                List<QIMsg> powerMsgs = ObjComm.m_StrmSrv.QiMsgList.Skip(iQimsgCount).Where(x => x.msgType == MsgType.Power_Loss).ToList();
                double elapsedTime = powerMsgs.Count > 0 ? powerMsgs.Last().dStopTime - powerMsgs.First().dStartTime : 0;
                int remainingTime = 0;
                // The remaining time is the 10-minute delay minus the elapsed time, truncated to
                // int. For example, a delay of 600 with 250 elapsed gives 350, and the next wait
                // gets 360. If the elapsed time already meets the delay, remainingTime stays 0 and
                // the wait gets 10.
                if (elapsedTime < ObjComm.QITimingParameters._10_MinutesDelay)
                    remainingTime = ObjComm.QITimingParameters._10_MinutesDelay - (int)elapsedTime;
                Isvaliddatapckets = ObjComm.waitforvalidMsgsFOD_PrePower(10, remainingTime + 10, iFWmsgCount, iQimsgCount, AddStatusMsgs_A(), remainingTime, maxtemp);
            }
            // The maximum tracked while EnableTempMaxValue was on is read before tracking is
            // switched off. The list holds this single value, so tempvalues.Max() is that reading.
            double maxTemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
            List<double> tempvalues = new List<double> { maxTemp };
            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
            QITestResult itest = new QITestResult("FOD Temperature check");
            CommonHelper.IsTestcasesavin = false;
            // The checks run in this order: over-temperature, then force stop, then skip. The
            // first one that matches decides the outcome. The over-temperature flag is cleared
            // here so that it does not carry into a later run.
            if (ModuleHelperTPR.fodReachedMaxTemp)
            {
                ModuleHelperTPR.fodReachedMaxTemp = false;
                qITestResult.UpdateTestResult(TestResult.FAIL);
                qITestResult.UpdateTestDesc("Tester Force stopped Testcase due to reading high temperature (" + String.Format("{0}",tempvalues.Max()) + "°C)");
                return true;
            }
            else if (CommonHelper.ForceStoptestCase)
            {
                qITestResult.UpdateTestDesc("User Force stopped the testcase.");
                qITestResult.UpdateTestResult(TestResult.Aborted);
                return true;
            }
            else if (CommonHelper.IsSkip_testCase)
            {
                qITestResult.UpdateTestDesc("User Skipped the testcase.");
                qITestResult.UpdateTestResult(TestResult.Aborted);
                return true;
            }
            else
            {
                DialogResult results = DialogResult.None;
                // A valid wait means the transmitter removed power as expected. The operator cools
                // the object, and the load steps down for the next pass.
                if (Isvaliddatapckets)
                {
                    results = CoolDownFOD(MaxLoad);
                    if (results == DialogResult.OK)
                    {
                        MaxLoad = MaxLoad - 50;
                        // Only the pass that takes MaxLoad to 400 or below produces a verdict. A
                        // reading of 0 or less is treated as a failed thermomux read, and a
                        // reading equal to maxtemp passes.
                        if (MaxLoad <= 400)
                        {
                            double ib = tempvalues.Max();
                            if (ib > 0)
                            {
                                if (ib <= maxtemp)
                                {
                                    itest.UpdateTestResult(TestResult.PASS);
                                    itest.UpdateTestDesc("FO reached Max temperature of :" + ib.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                                }
                                else
                                {
                                    itest.UpdateTestResult(TestResult.FAIL);
                                    itest.UpdateTestDesc("FO reached Max temperature of :" + ib.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                                }
                            }
                            else
                            {
                                itest.UpdateTestResult(TestResult.Error);
                                itest.UpdateTestDesc("Error while reading thermomux data, please retry again with changing USB port");
                            }
                            qITestResult.AddTest(itest);
                            return (true);
                        }
                    }
                    else
                    {
                        // Any dialog result other than OK from CoolDownFOD aborts the test case.
                        itest.UpdateTestResult(TestResult.Aborted);
                        itest.UpdateTestDesc("Test aborted !");
                        qITestResult.AddTest(itest);
                        return (true);
                    }
                }
                else
                {
                    // Searches the whole QiMsgList, not only messages since iQimsgCount, for a
                    // power loss during the power transfer phase. Without one, the transmitter is
                    // reported as never having reached that phase.
                    List<QIMsg> idfo = ObjComm.m_StrmSrv.QiMsgList.FindAll(x => x.msgType == MsgType.Power_Loss && x.phaseType == Phase_Type.Power_transfer_Phase);
                    var limv = tempvalues.Max();

                    if (idfo.Count > 0)
                    {
                        if (limv > 0)
                        {
                            if (limv <= maxtemp)
                            {
                                itest.UpdateTestResult(TestResult.PASS);
                                itest.UpdateTestDesc("FO reached Max temperature of :" + limv.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                            }
                            else
                            {
                                itest.UpdateTestResult(TestResult.FAIL);
                                itest.UpdateTestDesc("FO reached Max temperature of :" + limv.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                            }
                        }
                        else
                        {
                            itest.UpdateTestResult(TestResult.Error);
                            itest.UpdateTestDesc("Error while reading thermomux data, please retry again with changing USB port");
                        }
                    }
                    else
                    {
                        itest.UpdateTestResult(TestResult.Error);
                        itest.UpdateTestDesc("Power transmitter failed to enter Power transfer Phase");

                    }
                    qITestResult.AddTest(itest);
                    return true;
                }
            }
            // Reached only after a confirmed cooldown while MaxLoad is still above 400, which
            // tells the caller to loop.
            return false;
        }
        /// <summary>
        /// Resets both message offsets so that the next RUN_Load wait ignores everything received
        /// so far. It switches the thermomux on if its data is not enabled, then returns the
        /// operator's OK or Cancel answer.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult dr = DialogResult.Cancel;
            iFWmsgCount = ObjComm.m_StrmSrv.FWAserMsgList.Count;
            iQimsgCount = ObjComm.m_StrmSrv.QiMsgList.Count;
            if(!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            dr = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal " +
                             "\nRemove the Coil from the DUT \nClick Cancel to skip this testcase or Click OK once FO Temperature reaches Ambient Temperature and Place the Coil", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
            return dr;
        }
        /// <summary>
        /// Configures the tester for the initial coil, starts the test case and waits for FOD
        /// packets and the transmitter's response. The wait's result picks the next step. A true
        /// result shows a "move the FO 5mm outward" prompt and recurses, a false result confirms
        /// the position and returns true, and any error or abort returns false.
        /// </summary>
        public bool findCriticalPosition(QITestResult qITestResult)
        {
            IterateCount++;
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.EPPStpdU07InitialCoil, true);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);
            QIHelper.IsFODTestEnabled = false;
            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
            // Potential power and the two SRQ settings are sent before StartTestCase_V_1_3, so
            // they apply from the start of the ping. ExecuteTestcase disables the SRQ settings
            // afterwards.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.SetPotentialPower((byte)15);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(true, 15);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(true, 15);
            ObjComm.StartTestCase_V_1_3(10, CoilType.EPPStpdU07InitialCoil);
            CommonHelper.IsTestcasesavin = false;
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int> { 300, 500, 750 }, new List<double> { 0, -1, -1 });
            // 9600 matches the resistance RUN_Load derives for the starting MaxLoad of 1250.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, 9600);
            ObjComm.HwCoilAction(testCase.TestCaseEnum);
            // The wait runs from ObjComm.iFWmsupdateCount. isNACKorTimeout only changes the
            // wording of the reposition prompt below.
            bool isvalidndacks = ObjComm.waitforexpectedMsgandResponse_multiple(60, ObjComm.QITimingParameters._10_MinutesDelay, out bool isNACKorTimeout, MsgType.QI_FO_Type, MsgType.FOD_Response, ObjComm.iFWmsupdateCount, null);
            // Force stop and skip are checked before the captured messages, so a user abort wins
            // over any protocol outcome.
            if (CommonHelper.ForceStoptestCase)
            {

                qITestResult.UpdateTestDesc("User Force stopped the testcase.");
                qITestResult.UpdateTestResult(TestResult.Aborted);
                return (false);
            }
            else if (CommonHelper.IsSkip_testCase)
            {
                qITestResult.UpdateTestDesc("User Skipped the testcase.");
                qITestResult.UpdateTestResult(TestResult.Aborted);
                return (false);
            }
            else
           if (ObjComm.GetupdatedQImsgs().Count <= 0)
            {
                qITestResult.TestDesc = "";
                qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping");
                qITestResult.TestResult = TestResult.Error;
                return (false);
            }
            else
            {
                // Moves the FW offset past all current assertions before the outcome is looked at.
                iFWmsgCount = ObjComm.m_StrmSrv.FWAserMsgList.Count;
                if (isvalidndacks)
                {
                    // Looks for a communication-failure assertion anywhere in FWAserMsgList. If
                    // one is found, the method reports an Error and falls through to return false
                    // without retrying.
                    AssersionMsg fWAser = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => (x.MsgDesc == TestStatus.Tester_Communication_Failed.ToString()));
                    if (fWAser == null)
                    {
                        if (isNACKorTimeout)
                            FWAppObj.FWHost.ShowMessage("Move the FO 5mm outward from current position since Power Transmitter Product NAKs one or more FOD data packets and does not enable the TPR to send RP/0 data packets", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                        else
                            FWAppObj.FWHost.ShowMessage("Move the FO 5mm outward from current position since Power Transmitter does not enable the TPR to send RP/0 data packets", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);

                        // On the first call IterateCount is 1. Calls 1 to 10 recurse, and the 11th
                        // call that lands in this branch shows the prompt and then fails with
                        // "Maximum retries".
                        if (IterateCount > 10)
                        {
                            qITestResult.UpdateTestDesc("Maximum retries are done.");
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            return (false);
                        }
                        else
                            return findCriticalPosition(qITestResult);
                    }
                    else
                    {
                        qITestResult.UpdateTestDesc("Power transmitter unable to enter Power transfer phase");
                        qITestResult.UpdateTestResult(TestResult.Error);
                    }
                }
                else
                {
                    FWAppObj.FWHost.ShowMessage("Fix the FO position and make sure not to change the position of the coil " +
                                            "\n since ACK response is observed for FOD status packets.", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    // Only this branch returns true, which lets ExecuteTestcase start the load
                    // loop.
                    return (true);
                }
            }
            return (false);
        }
        /// <summary>
        /// Builds the expected status passed to both RUN_Load waits: a single Power_Loss element
        /// decoded as Power_Signal, with the texts shown for received and not-received states.
        /// </summary>
        public StatusMessage AddStatusMsgs_A()
        {
            List<StatusMessageElement> lstmessages = new List<StatusMessageElement>();

            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.Power_Loss, false,
                                                         1, MsgDecodedEnum.Power_Signal, null);
            statusMessageElement.strReceivedExpData = "Tester established Communication with BSUT.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstmessages.Add(statusMessageElement);
            return new StatusMessage(lstmessages, 1);
        }
        /// <summary>
        /// Renames the capture stored as TestId plus icount, the name used by Stop_Service after
        /// the load loop, to plain TestId. Failures are written to the debug log and not thrown,
        /// and the method returns false either way.
        /// </summary>
        public bool ValidateTest()
        {
            try
            {
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + icount.ToString(), testObj.TestId);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return false;
        }
        /// <summary>
        /// Checks the FOD threshold coefficient the tester sent in each FOD specification packet
        /// found in the NP_RP0 phase. The message count comes from qIvalidationhelpers[0], while
        /// the phase data comes from the qIvalidationhelper argument. All findings go into one
        /// rejectTemp result added to itest, and the method returns false.
        /// </summary>
        public bool ValidateTest(QIvalidationhelper qIvalidationhelper, QITestResult itest)
        {
            List<QIMsg> qIMsgs = qIvalidationhelpers[0].qIMsgs;
            QITestResult rejectTemp = new QITestResult("TD_10_1_10 : Verify FOD data packets", 1);
            QIProtocolTimeParams qIProtocolTime = new QIProtocolTimeParams();
            if (qIMsgs.Count > 0)
            {
                // Expected values are derived from the coil's Q factor and resonance frequency for
                // the same initial coil used in findCriticalPosition.
                var minCurrentx = ObjComm.objhelper.updateCoilQFactor(CoilType.EPPStpdU07InitialCoil);
                var minDencity = ObjComm.objhelper.updateCoilResonenseFreq(CoilType.EPPStpdU07InitialCoil);
                QIPhaseControl qifod = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.NP_RP0, 0, 0, MsgType.None_commonQi_msg);
                if (qifod != null)
                {
                    List<QIMsg> qims = new List<QIMsg>();
                    // The two lookups differ only by the 0 or 1 argument. Each non-null result is
                    // checked in turn, so both packets update the same rejectTemp.
                    var qifodlb = ObjComm.objhelper.GetExpectedLastQIMessage(qifod.qIMsgs, MsgType.QI_FO_Type, MsgDecodedEnum.FOD_Specification_Revision, 0, -1);
                    var qifodMb = ObjComm.objhelper.GetExpectedLastQIMessage(qifod.qIMsgs, MsgType.QI_FO_Type, MsgDecodedEnum.FOD_Specification_Revision, 1, -1);
                    if (qifodlb != null) qims.Add(qifodlb);
                    if (qifodMb != null) qims.Add(qifodMb);
                    if (qims.Count > 0)
                    {
                        foreach (QIMsg qif in qims)
                        {
                            QIMsgElement specval = ObjComm.objhelper.GetQIdecodedElement(qif.iMsgElements, MsgDecodedEnum.FOD_Specification_Revision);
                            // Revision 0 expects the Q factor lowered by 10% and passed through
                            // nearestNumberToDouble, with a tolerance of ±1. For example, Q 100
                            // gives 90, accepting 89 to 91. A revision other than 0 or 1, or a
                            // missing element, updates nothing.
                            if (specval?.DecodedVal == 0)
                            {
                                var rang = ObjComm.objhelper.nearestNumberToDouble(minCurrentx - (minCurrentx * 10 / 100));
                                QIMsgElement effiphase = ObjComm.objhelper.GetQIdecodedElement(qif.iMsgElements, MsgDecodedEnum.FOD_Threshold_Coefficient_a);
                                // If the coefficient element is missing, the result is Error.
                                if (effiphase == null || (effiphase.DecodedVal < rang - 1) || (effiphase.DecodedVal > rang + 1))
                                    rejectTemp.UpdateTestResult(TestResult.Error);
                                else
                                    rejectTemp.UpdateTestResult(TestResult.PASS);
                                rejectTemp.UpdateTestDesc("Tester set FOD/QF value to " + effiphase?.DecodedVal.ToString("#0.##"));

                            }
                            else if (specval?.DecodedVal == 1)
                            {
                                // Revision 1 expects the resonance value raised by 2% and passed
                                // through nearestNumberToDouble, with a tolerance of ±1. For
                                // example, 100 gives 102, accepting 101 to 103.
                                var rang = ObjComm.objhelper.nearestNumberToDouble(minDencity + (minDencity * 2 / 100));
                                QIMsgElement lowIOut = ObjComm.objhelper.GetQIdecodedElement(qif.iMsgElements, MsgDecodedEnum.FOD_Threshold_Coefficient_a);
                                if (lowIOut == null || (lowIOut.DecodedVal < rang - 1) || (lowIOut.DecodedVal > rang + 1))
                                    rejectTemp.UpdateTestResult(TestResult.Error);
                                else
                                    rejectTemp.UpdateTestResult(TestResult.PASS);
                                rejectTemp.UpdateTestDesc("Tester set FOD/RF value to " + lowIOut?.DecodedVal.ToString("#0.##"));
                            }
                        }
                    }
                    else
                    {
                        rejectTemp.UpdateTestResult(TestResult.Error);
                        rejectTemp.UpdateTestDesc("Tester failed to send FOD packets, verify setup and re-run");
                    }
                }
                else
                {
                    rejectTemp.UpdateTestResult(TestResult.Error);
                    rejectTemp.UpdateTestDesc("BSUT couldnot enter into Negotiation Phase, verify setup and re-run");
                }
                itest.AddTest(rejectTemp);

            }
            else
            {
                rejectTemp.UpdateTestResult(TestResult.Error);
                rejectTemp.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                itest.AddTest(rejectTemp);
            }
            return false;
        }
    }
}
