/*
 * Runs a pre-power-transfer foreign object heating test on coil 16 and records the object's peak
 * temperature against a limit. The operator connects the probes and places the receiver with the
 * foreign object, then a capture service starts. findCriticalPosition then asks the operator to
 * move the object until the transmitter acknowledges FOD status packets. After that, RUN_Load runs
 * a timed power transfer at a load set by MaxLoad and records the peak thermomux reading. After
 * each pass the operator confirms cool-down and MaxLoad drops by 50. The capture is stopped and a
 * communication validation helper is queued. The fields hold what these steps share: the capture
 * suffix icount, message-list offsets, MaxLoad and the position retry count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelroTraTPR;
using AppFrameWork;
using System.Windows.Forms;
using ModuleHelperTPR = QiDataModelTPR.ModuleHelperTPR;
using QIHelper = LordeLix.QIHelper;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Pre_power_Transfer_Tests
{
    public class MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC2b : TCExecutionAbstract
    {
        #region Fields

        /// <summary>
        /// Incremented on every RUN_Load call and appended to TestId to name the capture that is
        /// stopped at the end of ExecuteTestcase and renamed in ValidateTest.
        /// </summary>
        int icount = 0;
        /// <summary>
        /// Offset into FWAserMsgList; reset at test start and moved forward by findCriticalPosition
        /// and CoolDownFOD so later waits only see newer assertion messages.
        /// </summary>
        int iFWmsgCount = 0;
        /// <summary>
        /// Offset into QiMsgList, taken before the load loop and again at each cool-down, so
        /// RUN_Load's waits and elapsed-time calculation ignore earlier messages.
        /// </summary>
        int iQimsgCount = 0;
        List<double> itempvalues = new List<double>();
        /// <summary>
        /// Drives the load resistance in RUN_Load as (int)(9000 / MaxLoad * 1000). The starting
        /// 1333.333 gives 6750, the same value findCriticalPosition sets. Each confirmed cool-down
        /// lowers it by 50, so the next run uses a higher resistance (1283.333 gives 7012).
        /// </summary>
        double MaxLoad = 1333.333;
        /// <summary>
        /// Counts findCriticalPosition attempts, including recursive ones, for the retry limit
        /// checked there.
        /// </summary>
        int IterateCount = 0;
        #endregion

        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Results are reported through testCase.TestResultObject and the queued validation
        /// helpers; the returned status stays false on every path.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool validationStatus = false;
            iFWmsgCount = 0;

            // Temperature streaming is switched on before the prompts so that the stream and data
            // flags can both be checked once the capture service has started.
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
            DialogResult mssgDlgresult = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
            // Everything up to the SRQ shutdown is skipped when this test case is not selected.
            if (testCase.TestResultObject.m_IsSelected)
            {
                string sFOName = ObjComm.objhelper.GetFONameFor230Popup();
                mssgDlgresult = FWAppObj.FWHost.ShowMessage("Place the TPR#MP4 simultaneously with the Foreign Object(" + sFOName + ") on the Power Transmitter then click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                if (mssgDlgresult == DialogResult.OK)
                {
                    QIHelper.IsFODTestEnabled = false;
                    List<MeasurementChannels> measurementCh = new List<MeasurementChannels>() { MeasurementChannels.CH1,MeasurementChannels.CH2, MeasurementChannels.CH3, MeasurementChannels.CH4, MeasurementChannels.CH12, MeasurementChannels.CH13 };
                    // The capture is started under the name TestId + "0_Position" and records the
                    // six listed channels.
                    ObjComm.Start_Service(testCase.TestId + "0_Position", measurementCh, true, 495);

                    // Both the stream flag and the data flag must be set; otherwise the test ends
                    // with an Error result and no load runs.
                    if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                    {
                        if (findCriticalPosition(testCase.TestResultObject))
                        {
                            QIHelper.CurrentTestID = testCase.TestId;
                            // Snapshot of the Qi message count so RUN_Load measures power-transfer
                            // time only from messages that arrive after the critical position was
                            // found.
                            iQimsgCount = ObjComm.m_StrmSrv.QiMsgList.Count;
                            // Cleared so that a skip flag left over from earlier does not end the
                            // first RUN_Load as skipped.
                            CommonHelper.IsSkip_testCase = false;
                            //this loop repeats the test with the max load lowered by 50 each time
                            while (true)
                            {
                                // RUN_Load returns false only after a confirmed cool-down while
                                // MaxLoad is still above 400. From 1333.333 that can happen 18
                                // times; the 19th confirmation takes MaxLoad to 383.333 and the
                                // loop ends.
                                if (RUN_Load(testCase.TestResultObject, CoilType.Cl16CoilCol, 60))
                                {
                                    break;
                                }
                            }
                            ObjComm.Stop_Service(testCase.TestId + icount.ToString());
                            // The Communication helper is queued on both outcomes of the position
                            // search, here after the capture stops and in the else branch before
                            // it.
                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.Communication, CoilType.Cl11));
                        }
                        else
                        {
                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.Communication, CoilType.Cl11));
                            ObjComm.Stop_Service(testCase.TestId + icount.ToString());
                        }
                    }
                    else
                    {
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.Communication, CoilType.Cl11));
                        ObjComm.Stop_Service(testCase.TestId + "0_Position");
                        testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                        testCase.TestResultObject.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                    }
                }
            }
            // Switches off the SRQ MP/GP settings that findCriticalPosition enabled at level 12;
            // this runs on every path, including an unselected test case.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(false, 15);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(false, 15);
            return validationStatus;
        }

        /// <summary>
        /// Performs one loaded power-transfer run and turns the outcome into a sub-result. It
        /// returns true when a final result has been written to qITestResult and false when
        /// ExecuteTestcase should repeat with the lowered MaxLoad.
        /// </summary>
        public bool RUN_Load(QITestResult qITestResult, CoilType coil, int maxtemp)
        {
            bool validationStatus = false;
            icount++;
            QIHelper.IsFODTestEnabled = false;
            // Peak tracking is on only for the duration of the waits, so MaxTemperatureValue read
            // afterwards reflects this run.
            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, (int)((9000.0 / MaxLoad) * 1000));

            bool tempTestpass = ObjComm.waitforvalidMsgsFOD_PrePower(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, iQimsgCount, AddStatusMsgs_A(), 600, maxtemp);
            // When the first wait fails while power transfer is still ongoing, without overheating
            // and with no Passed assertion, the code waits again for whatever remains of the
            // 10-minute period.
            if (!tempTestpass && ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.PowerTransfer && !ModuleHelperTPR.fodReachedMaxTemp
                && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Passed) == null)
            {
                List<QIMsg> phaseList = ObjComm.m_StrmSrv.QiMsgList.Skip(iQimsgCount).Where(x => x.msgType == MsgType.PowerTransfer).ToList();
                // Elapsed transfer time is the last PowerTransfer message's stop time minus the
                // first one's start time, counting only messages after iQimsgCount. It is zero
                // when there are none.
                double startTime = phaseList.Count > 0 ? phaseList.Last().dStopTime - phaseList.First().dStartTime : 0;
                int delay = 0;
                // If the delay constant were 600 and 420.7 had elapsed, delay would be 600 - 420 =
                // 180. Once the period has already passed, delay stays 0 and the second wait gets
                // a timeout of 10.
                if (startTime < ObjComm.QITimingParameters._10_MinutesDelay)
                    delay = ObjComm.QITimingParameters._10_MinutesDelay - (int)startTime;
                tempTestpass = ObjComm.waitforvalidMsgsFOD_PrePower(10, delay + 10, iFWmsgCount, iQimsgCount, AddStatusMsgs_A(), delay, maxtemp);
            }
            double maxtemp1 = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
            List<double> tempValues = new List<double>();
            // Tracking is turned off after the peak is read; tempValues then holds only that
            // single peak, so its Max() equals maxtemp1.
            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
            tempValues.Add(maxtemp1);
            QITestResult objQITest = new QITestResult("FOD Temperature check");
            CommonHelper.IsTestcasesavin = false;

            // Checked in order: the tester's over-temperature stop (FAIL), a user force stop, then
            // a user skip. Each of these writes directly to qITestResult without adding the
            // sub-result.
            if (ModuleHelperTPR.fodReachedMaxTemp)
            {
                // The shared over-temperature flag is cleared so that the next test does not see
                // it.
                ModuleHelperTPR.fodReachedMaxTemp = false;
                qITestResult.UpdateTestResult(TestResult.FAIL);
                qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", tempValues.Max()));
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
                // A passing wait leads to a cool-down prompt. A failing wait is judged at once
                // from the peak temperature.
                if (tempTestpass)
                {
                    DialogResult coolDownDrals = DialogResult.None;
                    coolDownDrals = CoolDownFOD(MaxLoad);

                    if (coolDownDrals == DialogResult.OK)
                    {
                        MaxLoad -= 50;
                        // Only when MaxLoad has fallen to 400 or below is the peak evaluated;
                        // above that the method falls through and returns false.
                        if (MaxLoad <= 400.0)
                        {
                            double compliancetemp = tempValues.Max();

                            // A peak of zero or below is treated as a failed thermomux read rather
                            // than a temperature.
                            if (compliancetemp > 0)
                            {
                                // The run passes when the peak is at or below maxtemp, which
                                // ExecuteTestcase passes as 60.
                                if (compliancetemp <= maxtemp)
                                {
                                    objQITest.UpdateTestResult(TestResult.PASS);
                                    objQITest.UpdateTestDesc("FO reached Max temperature of :" + compliancetemp.ToString("##.###")
                                        + " °C, Spec Limit is [ <" + maxtemp + " °C]");
                                }
                                else
                                {
                                    objQITest.UpdateTestResult(TestResult.FAIL);
                                    objQITest.UpdateTestDesc("FO reached Max temperature of :" + compliancetemp.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp + " °C]");
                                }

                                // The measurement's timestamp is the first Qi message's start
                                // time; the null-conditional chain gives a null string if the
                                // service or list is missing.
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.FOD_Temp_Coil16, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), compliancetemp, Measurement_Unit.C, Measurement_Unit_Prefix.Empty));
                            }
                            else
                            {
                                objQITest.UpdateTestResult(TestResult.Error);
                                objQITest.UpdateTestDesc("Error while reading thermomux data, please retry again with changing USB port");
                            }
                            qITestResult.AddTest(objQITest);
                            validationStatus = true;
                            return validationStatus;
                        }
                    }
                    else
                    {
                        // Cancel in the cool-down prompt ends the loop with an Aborted sub-result.
                        objQITest.UpdateTestResult(TestResult.Aborted);
                        objQITest.UpdateTestDesc("Test aborted !");
                        qITestResult.AddTest(objQITest);
                        validationStatus = true;
                        return validationStatus;
                    }
                }
                else
                {
                    // Unlike the elapsed-time query, this searches the whole QiMsgList for
                    // power-transfer-phase messages. If it finds none, the result is an Error
                    // saying power transfer never started.
                    List<QIMsg> Phase4Msgs = ObjComm.m_StrmSrv.QiMsgList.FindAll(x => x.msgType == MsgType.PowerTransfer && x.phaseType == Phase_Type.Power_transfer_Phase);
                    double compliancetemp = tempValues.Max();
                    if (Phase4Msgs.Count > 0)
                    {
                        if (compliancetemp > 0)
                        {
                            if (compliancetemp <= maxtemp)
                            {
                                objQITest.UpdateTestResult(TestResult.PASS);
                                objQITest.UpdateTestDesc("FO reached Max temperature of :" + compliancetemp.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp + " °C]");
                            }
                            else
                            {
                                objQITest.UpdateTestResult(TestResult.FAIL);
                                objQITest.UpdateTestDesc("FO reached Max temperature of :" + compliancetemp.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp + " °C]");
                            }
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.FOD_Temp_Coil16, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), compliancetemp, Measurement_Unit.C, Measurement_Unit_Prefix.Empty));
                        }
                        else
                        {
                            objQITest.UpdateTestResult(TestResult.Error);
                            objQITest.UpdateTestDesc("Error while reading thermomux data, please retry again with changing USB port");
                        }
                    }
                    else
                    {
                        objQITest.UpdateTestResult(TestResult.Error);
                        objQITest.UpdateTestDesc("Power transmitter failed to enter Power transfer Phase");
                    }
                    qITestResult.AddTest(objQITest);
                    validationStatus = true;
                    return validationStatus;
                }
            }
            // Reached only after a confirmed cool-down with MaxLoad still above 400, so
            // ExecuteTestcase runs again.
            return validationStatus;
        }

        /// <summary>
        /// Moves both message offsets to the current list ends so that the next run's waits start
        /// fresh. It restarts the thermomux if its data has stopped, then returns the operator's OK
        /// or Cancel. cutOffCurrent is not read.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult drRes = DialogResult.Cancel;
            iFWmsgCount = ObjComm.m_StrmSrv.FWAserMsgList.Count;
            iQimsgCount = ObjComm.m_StrmSrv.QiMsgList.Count;
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            drRes = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal \n" +
                "Remove the Coil from the DUT \n" +
                "Click Cancel to skip this testcase or Click OK once FO Temperature reaches Ambient Temperature and Place the Coil",
                FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
            return drRes;
        }

        /// <summary>
        /// Sets up the tester for coil 16 at power level 12, starts the test and waits for an
        /// analog ping followed by a FOD status NAK response. It returns true when that wait fails,
        /// which the prompt treats as ACKed FOD packets and so a fixed position. If the wait
        /// succeeds without a Passed assertion, it asks the operator to move the object and calls
        /// itself again.
        /// </summary>
        public bool findCriticalPosition(QITestResult qITestResult)
        {
            bool ret = false;
            IterateCount++;

            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.Cl16CoilCol, true, true);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);
            QIHelper.IsFODTestEnabled = false;
            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
            //Power Level 12
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.SetPotentialPower(12);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(true, 12);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(true, 12);

            // The test is started before the offset and load-resistance settings and the coil
            // action, so those are applied to the running test case.
            ObjComm.StartTestCase_V_1_3(13, CoilType.Cl16CoilCol, SectionID.Pre_Power_Transfer, false, false, null, false, -1, false, 0, false, false, -1, QISpecVersion.V_1_3_3);
            CommonHelper.IsTestcasesavin = false;
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int> { 300, 500, 750 }, new List<double> { 0, -1, -1 });
            // 6750 matches the value RUN_Load derives from the initial MaxLoad of 1333.333.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, 6750);
            ObjComm.HwCoilAction(testCase.TestCaseEnum);

            // qvalueFalse only chooses which move instruction the operator sees below.
            bool msgPresentInFW = ObjComm.waitforexpectedMsgandResponse_multiple(60, ObjComm.QITimingParameters._10_MinutesDelay, out bool qvalueFalse, MsgType.AnalogPing, MsgType.FODStatus_EPOffNACK, ObjComm.iFWmsupdateCount);

            // User stop and skip are checked before any message evaluation and leave ret false.
            if (CommonHelper.ForceStoptestCase)
            {
                qITestResult.UpdateTestDesc("User Force stopped the testcase.");
                qITestResult.UpdateTestResult(TestResult.Aborted);
                return ret;
            }
            else if (CommonHelper.IsSkip_testCase)
            {
                qITestResult.UpdateTestDesc("User Skipped the testcase.");
                qITestResult.UpdateTestResult(TestResult.Aborted);
                return ret;
            }
            // With no Qi messages at all, the transmitter never pinged the tester, so the result
            // is an Error.
            if (ObjComm.GetupdatedQImsgs().Count <= 0)
            {
                qITestResult.TestDesc = "";
                qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping");
                qITestResult.TestResult = TestResult.Error;
                return false;
            }
            iFWmsgCount = ObjComm.m_StrmSrv.FWAserMsgList.Count;
            if (msgPresentInFW)
            {
                // The Passed assertion is matched by its description text, not by its testStatus
                // field.
                AssersionMsg aserMsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.MsgDesc == TestStatus.Passed.ToString());
                if (aserMsg == null)
                {
                    if (qvalueFalse)
                        FWAppObj.FWHost.ShowMessage("Move the FO 5mm outward from current position since Power Transmitter Product NAKs one or more FOD data packets and does not enable the TPR to send RP/0 data packets", "", "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    else
                        FWAppObj.FWHost.ShowMessage("Move the FO 5mm outward from current position since Power Transmitter does not enable the TPR to send RP/0 data packets", "", "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    // IterateCount rises on entry, so calls 1 to 10 retry and the 11th call fails
                    // with "Maximum retries". The recursive result is passed back up to
                    // ExecuteTestcase.
                    if (IterateCount > 10)
                    {
                        qITestResult.UpdateTestDesc("Maximum retries are done.");
                        qITestResult.UpdateTestResult(TestResult.FAIL);
                        return ret;
                    }
                    ret = findCriticalPosition(qITestResult);
                }
                else
                {
                    // A Passed assertion here is reported as an Error, and ret stays false, so no
                    // load runs.
                    qITestResult.UpdateTestDesc("Power transmitter unable to enter Power transfer phase");
                    qITestResult.UpdateTestResult(TestResult.Error);
                }
            }
            else
            {
                FWAppObj.FWHost.ShowMessage("Fix the FO position and make sure not to change the position of the coil \n since ACK response is observed for FOD status packets.", "", "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Builds the expected-status set for RUN_Load's waits: a single PowerTransfer element with
        /// the texts shown when communication is or is not established.
        /// </summary>
        public StatusMessage AddStatusMsgs_A()
        {
            List<StatusMessageElement> Phase4List = new List<StatusMessageElement>();

            Phase4List.Add(new StatusMessageElement(MsgType.PowerTransfer, false, 1, MsgDecodedEnum.TXPartner)
            {
                strReceivedExpData = "Tester established Communication with BSUT.",
                strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!"
            });

            return new StatusMessage(Phase4List, 1);
        }

        public override bool ValidateTest()
        {
            bool bVctValidationStatus = false;
            try
            {
                // Renames the capture stopped as TestId plus the final icount back to plain
                // TestId; any exception is logged and the method still returns false.
                ObjComm.ChangeLastSignalCapturename(testCase.TestId + icount.ToString(), testCase.TestId);
            }
            catch (Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex.ToString()); }
            return bVctValidationStatus;
        }

        /// <summary>
        /// Sub-test validation is not used by this test; every helper is accepted as valid.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }

    }
}
