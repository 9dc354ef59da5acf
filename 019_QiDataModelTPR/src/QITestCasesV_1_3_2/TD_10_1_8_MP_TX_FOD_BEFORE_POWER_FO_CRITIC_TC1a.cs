/*
 * Runs an FOD-before-power compliance case on an MP test receiver. After the operator has placed
 * the coil and foreign object, it starts a capture service. findCriticalPosition then restarts the
 * test and asks the operator to shift the object until the transmitter acknowledges FOD status
 * packets. ExecuteTestcase then loops RUN_Load, which applies a load, waits out the transfer and
 * judges the peak object temperature; between rounds CoolDownFOD prompts a cool-down and MaxLoad
 * shrinks by 50. Fields icount, iFWmsgCount, iQImsgCount and IterateCount carry state between
 * these calls, and the capture name built from icount must match the name ValidateTest() later
 * renames.
 */
using TelroTra;
using LordeLix;
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    public class TD_10_1_8_MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC1a : iTestCase
    {
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        /// <summary>
        /// Tester communication object obtained in the constructor; the hardware commands and
        /// message lists used here are reached through it.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;

        /// <summary>
        /// ExecuteTestcase adds one helper per run, and the two-argument ValidateTest reads only
        /// element 0, so the list must hold an entry before validation.
        /// </summary>
        List<QIvalidationhelper> _qivalidation;

        int icount = 0;                 // to copy Signalcapture files each iterations
        int iFWmsgCount = 0;            // of iteration
        /// <summary>
        /// Snapshot of the QiMsgList length. RUN_Load skips messages before this index so earlier
        /// rounds are not counted, and CoolDownFOD moves it forward.
        /// </summary>
        int iQImsgCount = 0;            // of iteration

        List<double> itempvalues = new List<double>();
        /// <summary>
        /// Starting load figure for RUN_Load: 12000 / 666.666 * 1000 truncates to 18000, the same
        /// resistance findCriticalPosition sets. Each OK cool-down lowers it by 50, and a round
        /// that leaves it at 400 or less is the last.
        /// </summary>
        double MaxLoad = 666.666;
        /// <summary>
        /// Counts findCriticalPosition calls on this instance; nothing in this class resets it, so
        /// the retry cap applies over the object's lifetime.
        /// </summary>
        int IterateCount = 0;
        public TD_10_1_8_MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC1a()
        {
            iFWmsgCount = 0;

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool ExecuteTestcaseSuccess = false;           // to track executing steps completion

            // Only MP-profile runs whose potential power, cast to int, is 3 or above execute; any
            // other setup is marked PASS with a not-applicable note in the else branch.
            if (((int)CommonHelper.potentialPower >= 3) && QIHelper._dutProfile == DutProfile.MP)
            {
                iFWmsgCount = 0;//fw assert count is reseted for each testcases(Form OnLoad)
                // Temperature streaming must be on for the thermomux check made after the service
                // starts.
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
                DialogResult action = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.",
                    FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                // When the case is not selected, only the SRQ reset at the end runs.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    action = FWAppObj.FWHost.ShowMessage("Place the TPR#MP1B simultaneously with the Foreign Object(RFO#4) on the Power Transmitter then click Ok.",
                    FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    if (action == DialogResult.OK)
                    {
                        QIHelper.IsFODTestEnabled = false;//Thermomix percentage value-Object temp, set false
                        List<MeasurementChannels> enChannels;
                        // The channel list includes the ambient probe on Temp_CH1 and the FOD
                        // probe on FOD_TEMP_CH2, so both temperatures are streamed during capture.
                        enChannels = new List<MeasurementChannels>() { MeasurementChannels.Rectified_Voltage, MeasurementChannels.Rectified_Current, MeasurementChannels.Channel_T_Die, MeasurementChannels.Channel_V_Coil, MeasurementChannels.Temp_CH1, MeasurementChannels.FOD_TEMP_CH2 };
                        // The capture is named TestId plus "0_Position"; the thermomux error path
                        // stops the service under that same name.
                        ObjComm.Start_Service(testCase.TestId + "0_Position", enChannels, true, 495);

                        // Both flags must be true; otherwise the run is stopped and reported as
                        // Error without any positioning.
                        if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                        {
                            // Returns true only after the operator has fixed the object at a
                            // position where FOD status packets are acknowledged.
                            if (findCriticalPosition(testCase.TestResultObject))
                            {
                                QIHelper.CurrentTestID = testCase.TestId;
                                // Snapshot taken so RUN_Load only looks at messages from this
                                // point on.
                                iQImsgCount = ObjComm.m_StrmSrv.QiMsgList.Count;
                                CommonHelper.IsSkip_testCase = false;
                                // RUN_Load returns true for every final outcome and false only
                                // after an OK cool-down that left MaxLoad above 400, so the loop
                                // has no other exit. Here 60 is the temperature limit in degrees
                                // Celsius.
                                while (true)
                                {
                                    if (RUN_Load(testCase.TestResultObject, CoilType.TPR_MP1C_3, 60))
                                        break;
                                }
                                // The service is stopped under TestId plus the number of RUN_Load
                                // rounds, which is the name ValidateTest() renames. The messages
                                // are then stored in a Compliance helper for the packet check.
                                ObjComm.Stop_Service(testCase.TestId + icount.ToString(), null, false);
                                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Compliance));
                            }
                            else
                            {
                                // When no critical position is found, icount is still 0, so the
                                // capture ends as TestId plus "0".
                                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Compliance));
                                ObjComm.Stop_Service(testCase.TestId + icount.ToString(), null, false);
                            }
                        }
                        else
                        {
                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Compliance));
                            ObjComm.Stop_Service(testCase.TestId + "0_Position", null, false);
                            testCase.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Error);
                            testCase.TestResultObject.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                        }
                    }
                }
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.PASS);
                testObj.TestResultObject.UpdateTestDesc("This testcase is only applicable to EPP Power Transmitter Products having a Potential Load Power of 8W or higher");
            }//else
            // Runs on every path and restores the SRQ settings that findCriticalPosition switched
            // to 8.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(false, 15);//,change srq timeout to default .
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(false, 15);//,change srq timeout to default .
            return ExecuteTestcaseSuccess;
        }//ExecuteTestcase()

        /// <summary>
        /// One load round: it sets the load from MaxLoad and waits for the pre-power FOD transfer
        /// while tracking peak temperature. It then chooses between a stop reason, another round or
        /// a final verdict added to qITestResult. A true return ends the caller's loop.
        /// </summary>
        public bool RUN_Load(QITestResult qITestResult, CoilType coil, int maxtemp)
        {
            bool ExecuteTestcaseSuccess = false;           // to track executing steps completion
            // Counts rounds; the final capture name uses this count.
            icount++;
            QIHelper.IsFODTestEnabled = false;//Thermomix percentage value-Object temp, set false

            // Peak tracking is on only during the wait, so MaxTemperatureValue reflects this
            // round.
            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
            // Example: with MaxLoad at 616.666 after one cool-down, 12000 / 616.666 * 1000 is
            // about 19459.5 and truncates to 19459. A lower MaxLoad gives a higher resistance.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, (int)(12000d / MaxLoad * 1000d));
            bool wait = ObjComm.waitforvalidMsgsFOD_PrePower(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, iQImsgCount, AddStatusMsgs_A(), 600, maxtemp);
            // Covers a wait that ended while received-power packets were still arriving, with no
            // high-temperature flag and no ten-minute threshold assertion, so the transfer is
            // topped up to the full ten-minute span.
            if (!wait && ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.Rx_ReceivedPower && !ModuleHelperTPR.fodReachedMaxTemp && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.FOD_status_reached_10_minutes_threshold) == null)
            {
                List<QIMsg> rpMsgs = ObjComm.m_StrmSrv.QiMsgList.Skip(iQImsgCount).Where(x => x.msgType == MsgType.Rx_ReceivedPower).ToList();
                // The span runs from the start of the first received-power message since the
                // snapshot to the stop of the last one, or is 0 when there are none.
                double diffTime = rpMsgs.Count > 0 ? rpMsgs.Last().dStopTime - rpMsgs.First().dStartTime : 0;
                int tempDelay = 0;
                // Example: if the delay were 600 and the span 450, tempDelay is 150 and the second
                // wait gets a timeout of 160. A span at or over the delay leaves tempDelay at 0.
                if (diffTime < ObjComm.QITimingParameters._10_MinutesDelay)
                    tempDelay = ObjComm.QITimingParameters._10_MinutesDelay - (int)diffTime;
                wait = ObjComm.waitforvalidMsgsFOD_PrePower(10, tempDelay + 10, iFWmsgCount, iQImsgCount, AddStatusMsgs_A(), tempDelay, maxtemp);
            }
            // The peak is read before tracking is switched off.
            double tempContTemperature = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
            List<double> allFODTemp = new List<double>();
            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
            // The list holds only this one reading, so Max() below returns it.
            allFODTemp.Add(tempContTemperature);
            QITestResult Test = new QITestResult("FOD Temperature check");
            CommonHelper.IsTestcasesavin = false;
            // Checked in this order: high-temperature stop, user stop, user skip, then the wait
            // outcome. Each of the first three returns true.
            if (ModuleHelperTPR.fodReachedMaxTemp)
            {
                // The flag is cleared so a later run does not see a stale high-temperature stop.
                ModuleHelperTPR.fodReachedMaxTemp = false;
                qITestResult.UpdateTestResult(TestResult.FAIL);
                qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", allFODTemp.Max()));
                return true;
            }
            else if(CommonHelper.ForceStoptestCase)
            {
                qITestResult.UpdateTestDesc("User Force stopped the testcase.");
                qITestResult.UpdateTestResult(TestResult.TERMINATED);
                return true;
            }
            else if(CommonHelper.IsSkip_testCase)
            {
                qITestResult.UpdateTestDesc("User Skipped the testcase.");
                qITestResult.UpdateTestResult(TestResult.TERMINATED);
                return true;
            }

            else if (wait)
            {
                DialogResult answer = DialogResult.None;
                answer = CoolDownFOD(MaxLoad); // ask operator to take out the coils

                // OK continues with a lighter load. Cancel or any other answer records TERMINATED
                // and ends the loop.
                if (answer == DialogResult.OK)
                {
                    MaxLoad = MaxLoad - 50;
                    // Starting at 666.666, the values run 616.666, 566.666, 516.666, 466.666,
                    // 416.666 and 366.666, so only the sixth OK round reaches this verdict;
                    // earlier ones fall through and return false.
                    if (MaxLoad <= 400)
                    {
                        double maxTemperatureValue = allFODTemp.Max();
                        // A non-positive peak is treated as a failed thermomux read rather than
                        // judged against the limit.
                        if (maxTemperatureValue > 0)
                        {
                            // The comparison is inclusive, so a peak of exactly 60.0 against
                            // maxtemp 60 is a PASS.
                            if (maxTemperatureValue <= maxtemp)
                            {
                                Test.UpdateTestResult(TestResult.PASS);
                                Test.UpdateTestDesc("FO reached Max temperature of :" + maxTemperatureValue.ToString("##.###") + " \u00B0C, Spec Limit is [ <" + maxtemp.ToString() + " \u00B0C]");
                            }
                            else
                            {
                                Test.UpdateTestResult(TestResult.FAIL);
                                Test.UpdateTestDesc("FO reached Max temperature of :" + maxTemperatureValue.ToString("##.###") + " \u00B0C , Spec Limit is [ <" + maxtemp.ToString() + " \u00B0C]");
                            }
                        }
                        else
                        {
                            Test.UpdateTestResult(TestResult.Error);
                            Test.UpdateTestDesc("Error while reading thermomux data, please retry again with changing USB port");
                        }

                        qITestResult.AddTest(Test, true);

                        ExecuteTestcaseSuccess = true;
                        return ExecuteTestcaseSuccess;

                    }//if (MaxLoad <= 400)
                }
                else
                {
                    Test.UpdateTestResult(TestResult.TERMINATED);
                    Test.UpdateTestDesc("Test aborted !");
                    qITestResult.AddTest(Test, true);

                    ExecuteTestcaseSuccess = true;
                    return ExecuteTestcaseSuccess;
                }
            }
            else
            {
                // When the wait failed, the verdict needs at least one phase-3 received-power
                // packet anywhere in the whole list, not only since the snapshot. Without one, the
                // transmitter is reported as never reaching power transfer.
                List<QIMsg> qIMsgs = ObjComm.m_StrmSrv.QiMsgList.FindAll(x => x.msgType == MsgType.Rx_ReceivedPower && x.phaseType == Phase_Type.Phase_3);
                double maxTemperatureValue = allFODTemp.Max();
                if (qIMsgs.Count > 0)
                {
                    if (maxTemperatureValue > 0)
                    {
                        if (maxTemperatureValue <= maxtemp)
                        {
                            Test.UpdateTestResult(TestResult.PASS);
                            Test.UpdateTestDesc("FO reached Max temperature of :" + maxTemperatureValue.ToString("##.###") + " \u00B0C, Spec Limit is [ <" + maxtemp.ToString() + " \u00B0C]");
                        }
                        else
                        {
                            Test.UpdateTestResult(TestResult.FAIL);
                            Test.UpdateTestDesc("FO reached Max temperature of :" + maxTemperatureValue.ToString("##.###") + " \u00B0C , Spec Limit is [ <" + maxtemp.ToString() + " \u00B0C]");

                        }
                    }
                    else
                    {
                        Test.UpdateTestResult(TestResult.Error);
                        Test.UpdateTestDesc("Error while reading thermomux data, please retry again with changing USB port");
                    }
                }
                else
                {
                    Test.UpdateTestResult(TestResult.Error);
                    Test.UpdateTestDesc("Power transmitter failed to enter Power transfer Phase");
                }

                qITestResult.AddTest(Test, true);

                ExecuteTestcaseSuccess = true;
                return ExecuteTestcaseSuccess;
            }
            // Reached only after an OK cool-down that left MaxLoad above 400, which tells
            // ExecuteTestcase to run another round.
            return ExecuteTestcaseSuccess;
        }

        /// <summary>
        /// Moves both message snapshots to the current list ends so the next round's waits ignore
        /// earlier messages. It re-enables the thermomux when its data stream is off, then asks the
        /// operator to cool the object; OK resumes and Cancel aborts.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult ret = DialogResult.Cancel;
            iFWmsgCount = ObjComm.m_StrmSrv.FWAserMsgList.Count;
            iQImsgCount = ObjComm.m_StrmSrv.QiMsgList.Count;

            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            ret = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal \nRemove the Coil from the DUT \nClick Cancel to skip this testcase or " +
                "Click OK once FO Temperature reaches Ambient Temperature and Place the Coil", FWAppObj.FWHost.AppDisplayName,
                MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);

            return ret;
        }
        /// <summary>
        /// Recursive position search. Each call restarts the test with fresh coil, Q-factor, power,
        /// SRQ and load settings, then waits for an FOD status packet or a negative control error
        /// assertion. It then either asks the operator to move the object 5 mm outward and calls
        /// itself again, or accepts the position. It returns true only when the position is
        /// accepted, including through a deeper call.
        /// </summary>
        public bool findCriticalPosition(QITestResult qITestResult)
        {
            bool ExecuteTestcaseSuccess = false;
            IterateCount++;
            // Earlier test state is cleared on every attempt, so each retry starts from the same
            // configuration.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.TPR_MP1C_3, true);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);
            QIHelper.IsFODTestEnabled = false;//Thermomix percentage value-Object temp, set false

            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
            // Potential power 8 and SRQ values of 8 apply during the search; ExecuteTestcase sets
            // the SRQ values back afterwards.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.SetPotentialPower((byte)8);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(true, 8);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(true, 8);
            ObjComm.StartTestCase_V_1_3(8, CoilType.TPR_MP1C_3, SectionID.X_X__450W_LUT_2_X__MPP, false, false, null, false, -1, false);
            CommonHelper.IsTestcasesavin = false;

            // 18000 matches the first RUN_Load resistance derived from MaxLoad 666.666.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, 18000);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int> { 300 ,500, 750 }, new List<double> { 0, -1, -1 });

            ObjComm.HwCoilAction(testCase.TestCaseEnum);
            // channel2 picks which of the two move prompts below is shown.
            bool success = ObjComm.waitforexpectedMsgandResponse_multiple(60, ObjComm.QITimingParameters._10_MinutesDelay, out bool channel2, MsgType.CP_FOD_Status_Packet, MsgType.Neg_Control_Error_Assertion, ObjComm.iFWmsupdateCount);
            if (CommonHelper.ForceStoptestCase)
            {
                qITestResult.UpdateTestDesc("User Force stopped the testcase.");
                qITestResult.UpdateTestResult(TestResult.TERMINATED);
                return ExecuteTestcaseSuccess;
            }
            else if (CommonHelper.IsSkip_testCase)
            {
                qITestResult.UpdateTestDesc("User Skipped the testcase.");
                qITestResult.UpdateTestResult(TestResult.TERMINATED);
                return ExecuteTestcaseSuccess;
            }
            else if (ObjComm.GetupdatedQImsgs().Count <= 0)
            {
                qITestResult.TestDesc = "";//reset the Testcase Description
                qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping");
                qITestResult.TestResult = TestResult.Error;
                return false;
            }
            else
            {
                // Snapshot of assertion messages so later waits count only new ones.
                iFWmsgCount = ObjComm.m_StrmSrv.FWAserMsgList.Count;
                if (success)
                {
                    // The assertion is matched by its description text against the enum's name.
                    AssersionMsg ass = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.MsgDesc == TestStatus.FOD_status_reached_10_minutes_threshold.ToString());
                    if (ass == null)
                    {
                        if (channel2)
                            FWAppObj.FWHost.ShowMessage("Move the FO 5mm outward from current position since Power Transmitter Product NAKs one or more FOD data packets and does not enable the TPR to send RP/0 data packets", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                        else
                            FWAppObj.FWHost.ShowMessage("Move the FO 5mm outward from current position since Power Transmitter does not enable the TPR to send RP/0 data packets", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        // On a fresh instance, calls 1 to 10 may recurse, so at most 11 attempts
                        // run before the case fails with "Maximum retries".
                        if(IterateCount<=10)
                        ExecuteTestcaseSuccess = findCriticalPosition(qITestResult);
                        else
                        {
                            qITestResult.UpdateTestDesc("Maximum retries are done.");
                            qITestResult.UpdateTestResult(TestResult.FAIL);                            
                            return ExecuteTestcaseSuccess;
                        }
                    }
                    else
                    {
                        // A ten-minute threshold assertion already present here is reported as
                        // failing to enter power transfer.
                        qITestResult.UpdateTestDesc("Power transmitter unable to enter Power transfer phase");
                        qITestResult.UpdateTestResult(TestResult.Error);
                    }
                }
                else
                {
                    // A failed wait is the accepting case. The operator is told to keep the object
                    // and coil in place, and true lets ExecuteTestcase start loading.
                    FWAppObj.FWHost.ShowMessage("Fix the FO position and make sure not to change the position of the coil " +
                    "\n since ACK response is observed for FOD status packets.", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    ExecuteTestcaseSuccess = true;
                }
                return ExecuteTestcaseSuccess;
            }
        }

        /// <summary>
        /// Single expectation for the wait: one received-power message shows that communication is
        /// up. The two strings are the texts shown when it has or has not been received.
        /// </summary>
        public StatusMessage AddStatusMsgs_A()
        {
            List<StatusMessageElement> StatusList = new List<StatusMessageElement>();
            StatusMessageElement s = new StatusMessageElement(MsgType.Rx_ReceivedPower, false, 1, MsgDecodedEnum.TesterEstablishedComWithBSUTBSUT, null);
            s.strReceivedExpData = "Tester established Communication with BSUT.";
            s.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StatusList.Add(s);
            return new StatusMessage(StatusList, 1);
        }

        /// <summary>
        /// Renames the last signal capture from TestId plus icount, the name used when the service
        /// stopped, to plain TestId. Failures are only written to the debug log.
        /// </summary>
        public bool ValidateTest()
        {
            bool ExecuteTestcaseSuccess = false;
            try
            {
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + icount.ToString(), testObj.TestId);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + e);
            }
            return ExecuteTestcaseSuccess;
        }

        /// <summary>
        /// Checks FOD status packets found through the Phase_4 lookup. Emptiness is judged on
        /// qIvalidationhelpers[0], while the phase comes from the passed helper; every outcome adds
        /// one result to itest.
        /// </summary>
        public bool ValidateTest(QIvalidationhelper qIvalidationhelper, QITestResult itest)
        {
            bool ExecuteTestcaseSuccess = false;
            List<QIMsg> qIMsgs = qIvalidationhelpers[0].qIMsgs;
            QITestResult Test = new QITestResult("TD_10_1_8 : Verify FOD data packets", 1);
            QIProtocolTimeParams qIProtocolTimeParams = new QIProtocolTimeParams();
            if (qIMsgs.Count > 0)
            {
                // The coil's reference Q-factor and resonance frequency give the expected packet
                // values.
                double fodQual = ObjComm.objhelper.updateCoilQFactor(CoilType.TPR_MP1C_3);
                double fodPingfreq = ObjComm.objhelper.updateCoilResonenseFreq(CoilType.TPR_MP1C_3);
                QIPhaseControl phaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Phase_4);
                if (phaseControl != null)
                {
                    List<QIMsg> digMsgs = new List<QIMsg>();
                    // Up to two matching FOD status packets are fetched, the second with an extra
                    // argument of 1; null results are dropped.
                    QIMsg digmsg1 = ObjComm.objhelper.GetExpectedLastQIMessage(phaseControl.qIMsgs, MsgType.CP_FOD_Status_Packet, MsgDecodedEnum.Frequency_Control_Bit);
                    QIMsg digmsg2 = ObjComm.objhelper.GetExpectedLastQIMessage(phaseControl.qIMsgs, MsgType.CP_FOD_Status_Packet, MsgDecodedEnum.Frequency_Control_Bit, 1);
                    if (digmsg1 != null)
                        digMsgs.Add(digmsg1);
                    if (digmsg2 != null)
                        digMsgs.Add(digmsg2);
                    if (digMsgs.Count > 0)
                    {
                        foreach (QIMsg item in digMsgs)
                        {
                            QIMsgElement qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.Frequency_Control_Bit);
                            // A Frequency_Control_Bit of 0 means the packet carries a Q-factor and
                            // 1 means a resonance frequency. Both values are read from the
                            // FO_Q_Factor element.
                            if (qIMsgElement != null && qIMsgElement.DecodedVal == 0)
                            {
                                // Expected Q-factor is 10% below the reference with a tolerance of
                                // ±1: a reference of 50 gives 45, and if nearestNumberToDouble
                                // returns 45, values from 44 to 46 pass. A missing element is an
                                // Error.
                                int expectedValue = ObjComm.objhelper.nearestNumberToDouble(fodQual - (fodQual * 10d / 100d));
                                QIMsgElement qIMsgElement1 = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.FO_Q_Factor);
                                if (qIMsgElement1 == null || qIMsgElement1.DecodedVal < expectedValue - 1 || qIMsgElement1.DecodedVal > expectedValue + 1)
                                    Test.UpdateTestResult(TestResult.Error);
                                else
                                    Test.UpdateTestResult(TestResult.PASS);
                                // The ?. keeps the text from throwing when the element is missing;
                                // the value part is then empty.
                                Test.UpdateTestDesc("Tester set FOD/QF value to " + qIMsgElement1?.DecodedVal.ToString("#0.##"));
                            }
                            else if (qIMsgElement != null && qIMsgElement.DecodedVal == 1)
                            {
                                // Expected frequency is 2% above the reference: 100 gives 102, and
                                // if that is returned unchanged, values from 101 to 103 pass.
                                int expectedValue = ObjComm.objhelper.nearestNumberToDouble(fodPingfreq + (fodPingfreq * 2d / 100d));//Ping Freq consider 2% offset
                                QIMsgElement qIMsgElement1 = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.FO_Q_Factor);
                                if (qIMsgElement1 == null || qIMsgElement1.DecodedVal < expectedValue - 1 || qIMsgElement1.DecodedVal > expectedValue + 1)
                                    Test.UpdateTestResult(TestResult.Error);
                                else
                                    Test.UpdateTestResult(TestResult.PASS);
                                Test.UpdateTestDesc("Tester set FOD/RF value to " + qIMsgElement1?.DecodedVal.ToString("#0.##"));
                            }
                        }
                    }
                    else
                    {
                        Test.UpdateTestResult(TestResult.Error);
                        Test.UpdateTestDesc("Tester failed to send FOD packets, verify setup and re-run");
                    }
                }
                else
                {
                    // No Phase_4 control record means negotiation was never reached.
                    Test.UpdateTestResult(TestResult.Error);
                    Test.UpdateTestDesc("BSUT couldnot enter into Negotiation Phase, verify setup and re-run");
                }
                itest.AddTest(Test, true);
            }
            else
            {
                // An empty message list gives an Error without looking up any phase.
                Test.UpdateTestResult(TestResult.Error);
                Test.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                itest.AddTest(Test, true);
            }
            return ExecuteTestcaseSuccess;

        }
    }
}
