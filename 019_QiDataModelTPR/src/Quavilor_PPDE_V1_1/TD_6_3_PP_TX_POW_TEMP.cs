/*
 * Runs a thermal power-transfer test on an R20 coil and then grades the captured traffic in
 * several steps. ExecuteTestcase asks the operator to confirm an hour of standby and enables
 * temperature data. It then polls ambient and coil temperatures until both lie in 22–25 °C, asking
 * the operator to wait or abort otherwise. Once in range it starts the PPDE section, waits for
 * power transfer and records the peak, coil and ambient temperatures in fields. ValidateTest reads
 * those fields and the validation list that only a successful run fills. An over-temperature stop
 * is passed between the two methods through the static ModuleHelperTPR.fodReachedMaxTemp flag,
 * which ValidateTest resets instead of grading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AppFrameWork;
using TelroTraTPR;
using QiDataResultsModel;
using System.Windows.Forms;
using LordeLix;

namespace QiDataModelTPR.Quavilor_PPDE_V1_1
{
    class TD_6_3_PP_TX_POW_TEMP : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Holds the operator's answer to the standby prompt and starts as Cancel until ShowMessage
        /// returns.
        /// </summary>
        DialogResult dialog = DialogResult.Cancel;
        private double TMax = 0;
        /// <summary>
        /// The value -1 marks that no reading has been taken yet; both values are set together
        /// after the power-transfer wait and feed step 3 and the over-temperature report.
        /// </summary>
        private double lastAmbTemp = -1;
        private double lastCoiltemp = -1;
        public TD_6_3_PP_TX_POW_TEMP()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);

            _qivalidation = new List<QIvalidationhelper>();
        }
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// Validation elements for validating TestCases.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        public bool ExecuteTestcase()
        {
            bool bSuccess = false;
            // Temperature streaming is switched on before the prompt, so it stays on even when the
            // operator cancels.
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
            dialog = FWAppObj.FWHost.ShowMessage("Power-up the BSUT to stand-by operation at least one hour before the test run, Click ok after completing of 1 hour or click Cancel to skip this test case.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
            if (dialog == System.Windows.Forms.DialogResult.OK)
            {
                // Selection is read from the result object itself, not from a TestList entry.
                if (testCase.TestResultObject.m_IsSelected == true)
                {
                    // These are the channels the service records, including both temperature
                    // channels the loop below depends on.
                    List<MeasurementChannels> lstThreads = new List<MeasurementChannels>() { MeasurementChannels.Im, MeasurementChannels.Vi, MeasurementChannels.Vr, MeasurementChannels.Iload,MeasurementChannels.Temp , MeasurementChannels.Temp_CoilTemp };

                    CoilType coilType = CoilType.R20;
                    // If temperature data is off, the thermocouple multiplexer is configured and
                    // the flag is read again; if it is still off, the run is skipped and the
                    // validation list stays empty.
                    if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
                    if (FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                    {
                        Thread.Sleep(2000);
                        // Starts recording the channel list before the temperature loop, so the
                        // Iload averages used in validation step 2 come from this capture.
                        ObjComm.Start_Service(testCase.TestId, lstThreads, true, 1000);
                        float aTemp = -1, cTemp = -1;
                        bool threeconsecutiveReadings = false;
                        bool runloop = false;
                        // Both flags are set together, so the loop ends only after an in-range
                        // reading or a break.
                        while (!threeconsecutiveReadings && !runloop)
                        {
                            aTemp = FWAppObj.FWHost.PacketDataManager._AMbTemp;
                            cTemp = FWAppObj.FWHost.PacketDataManager._Coiltemp;
                            // The range is inclusive at both ends: ambient 22.0 with coil 25.0
                            // enters, but coil 25.1 does not.
                            if (aTemp >= 22 && aTemp <= 25 && cTemp >= 22 && cTemp <= 25)
                            {
                                threeconsecutiveReadings = true;
                                runloop = true;
                                // Peak tracking is switched on before power-up and off after the
                                // wait, so TMax covers only that window.
                                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coilType, true, true);
                                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.idMinorVersion(QISpecVersion.V_1_3);
                                // Starts the PPDE MTPR section on R20, then sends the approval
                                // action with R16 and the full-coil action with R20.
                                ObjComm.startTestCaseQuavilorPpdeV110(1, coilType, SectionID_PPDE_1_0.PPDE_10_MTPR, true, false, false);
                                ObjComm.Pol_UserInteractions(TestAction.Party_Approved, CoilType.R16, true, true, false);
                                ObjComm.Pol_UserInteractions(TestAction.Apply_Full_Coil, coilType, true, true, false);
                                //To Wait till Start_Power_Transfer 
                                ObjComm.waitforvalidMsgs(0, ObjComm.QITimingParameters._1_Hour_10_Minutes_Delay, statusmsgdatalst: AddStatusMsgs());

                                // Tracking stops before the peak is read, so no later sample can
                                // change TMax.
                                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                                TMax = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;

                                // These readings are taken after the wait and are reused by the
                                // failure text below and by validation step 3.
                                lastCoiltemp = FWAppObj.FWHost.PacketDataManager._Coiltemp;
                                lastAmbTemp = FWAppObj.FWHost.PacketDataManager._AMbTemp;
                                // When the flag is raised, the result is failed here with the
                                // temperatures and the loop exits without storing messages.
                                // ValidateTest then skips grading and clears the flag.
                                if (ModuleHelperTPR.fodReachedMaxTemp)
                                {
                                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                    testCase.TestResultObject.UpdateTestDesc($"Tester force stopped the testcase, Temperature difference between Coil and Ambient crossed 12°C",-1);
                                    testCase.TestResultObject.UpdateTestDesc("Measured Coil temperature is : " + lastCoiltemp.ToString("##.##") + " deg.",-1);
                                    testCase.TestResultObject.UpdateTestDesc("Measured Ambient temperature is : " + lastAmbTemp.ToString("##.##") + " deg.",-1);
                                    // The difference is absolute and uses format 0.##, for example
                                    // coil 35.4 and ambient 23.1 print 12.3.
                                    testCase.TestResultObject.UpdateTestDesc("Difference in Temperature is : " + Math.Abs(lastCoiltemp - lastAmbTemp).ToString("0.##") + "°C.", -1);
                                    break;
                                }
                                else
                                {
                                    // This is the only place in this class that fills the
                                    // validation list graded by ValidateTest.
                                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TD_6_3_PP_TX_POW_TEMP, coilType));
                                }
                            }
                            else
                            {
                                // Readings of 0 or below skip the prompt, and the loop polls again
                                // at once.
                                if (aTemp > 0 && cTemp > 0)
                                {
                                    WebUIMessageReply reply = FWAppObj.FWHost.ShowMessage(String.Format("Recorded Ambient temperature is {0}  & coil temperature is {1} Limit :(22-25°C)\n ",aTemp,cTemp) +
                                    "Click OK to give some time to cool down Coil temperature\n Click cancel to abort execution", "",
                                    "", MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
                                    // Any reply other than Cancel repeats the poll, while Cancel
                                    // marks the result Fail_NC and leaves the loop.
                                    if (reply.ResponseButton != ResponseButton.Cancel)
                                        continue;
                                    else
                                    {
                                        testCase.TestResultObject.TestResult = TestResult.Fail_NC;
                                        testCase.TestResultObject.UpdateTestDesc("User stopped the testcase,Since Ambient/Coil temperatures are not in the limits (22 -25°C).", -1);
                                        break;
                                    }
                                }
                            }
                        }
                        // Runs on every exit from the loop, but not when temperature data stays
                        // off, because the service was never started in that case.
                        ObjComm.Stop_Service(testCase.TestId);
                    }
                }
            }
            return bSuccess;
        }

        public bool ValidateTest()
        {
            bool bSuccess = false;

            // After an over-temperature stop the result was already failed in ExecuteTestcase, so
            // only the flag is reset for the next run.
            if (ModuleHelperTPR.fodReachedMaxTemp == true)
            {
                ModuleHelperTPR.fodReachedMaxTemp = false;
            }
            else
            {
                // The whole result object is passed here, not a TestList entry.
                ValidateTest(testCase.TestResultObject);
            }
            return bSuccess;
        }
        public bool ValidateTest(QITestResult qITest)
        {
            bool bSuccess = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    #region TD_6_3_1
                    // Only the first helper is read, and it holds the messages of the run that
                    // reached power transfer.
                    List<QIMsg> QIMSGs = qIvalidationhelpers[0].qIMsgs;
                    List<AssersionMsg> FWAssersionMsgs = qIvalidationhelpers[0].FWassersionMsgs;
                    QITestResult qITestStep_1 = new QITestResult("TD_6_3 : Measure V(r) of DC signal", 1);
                    // Step 1 needs at least one General_Status control error message, and its
                    // absence is reported as a communication failure.
                    QIMsg sRectifiedvoltage = ObjComm.objhelper.GetQImessage(QIMSGs, true, MsgType.Control_Error, MsgCategory.General_Status, 0);
                    if (sRectifiedvoltage != null)
                    {
                        // Vr is checked against 12 V at ±5 %, so the limits are 0.95×12 = 11.4 and
                        // 1.05×12 = 12.6, matching the text below; 11.3 fails and 12.6 passes.
                        double vr = ObjComm.objhelper.VerifyRectifiedVoltage(QIMSGs, 12, (0.05));
                        if (vr < (0.95 * 12) || vr > (1.05 * 12))
                        {
                            qITestStep_1.UpdateTestResult(TestResult.Fail_NC);
                            qITestStep_1.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [11.4 ~ 12.6V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(vr, Units.Characteristic_Units));
                        }
                        else
                        {
                            qITestStep_1.UpdateTestResult(TestResult.PASS);
                            qITestStep_1.UpdateTestDesc("TPR regulated Rectified voltage Vr");
                        }
                    }
                    else
                    {
                        qITestStep_1.UpdateTestResult(TestResult.FAIL);
                        qITestStep_1.UpdateTestDesc("TPR Failed to establish communication with BSUT, missing Control error Messages. verify setup and try again.");
                    }
                    //TD_6_3.2
                    qITest.AddTest(qITestStep_1, true);
                    QITestResult qITestStep_2 = new QITestResult("TD_6_3 : Verify SRQ/GP data packet", 2);
                    QIMsg startPT = null, configmsg = null, ExpectedPowerTransmitterDataPacket = null;
                    QIMsgElement Iload_expected = null;
                    startPT = ObjComm.objhelper.GetNextMsg(qITestStep_2, QIMSGs, QIMSGs.First(), MsgType.Charge_Status,
                                       MsgDecodedEnum.Start_Power_Transfer, 1, new List<MsgType> { MsgType.SRQ_GP });
                    // The packet carrying the negotiated load DC power supplies the expected Iload
                    // value, and -1 is passed as the last argument.
                    ExpectedPowerTransmitterDataPacket = ObjComm.objhelper.GetExpectedQIMessage(QIMSGs, MsgType.PowerTransmitterDataPacket_GP,
                        MsgDecodedEnum.CC_IS_NGTTD_LOAD_DC_PWR, -1);
                    if (null != ExpectedPowerTransmitterDataPacket)
                    {
                        Iload_expected = ObjComm.objhelper.GetQIdecodedElement(ExpectedPowerTransmitterDataPacket.iMsgElements, MsgDecodedEnum.CC_IS_Iload);

                        // A missing or non-positive Iload leaves step 2 with no result or
                        // description before it is added.
                        if (Iload_expected != null && Iload_expected.DecodedVal > 0)
                        {
                            // The target is DecodedVal×2/12 with a 5 % margin: for DecodedVal 6
                            // the target is 1.0 and the margin 0.05, so averages from 0.95 to 1.05
                            // pass.
                            double requiredLoadPower = Iload_expected.DecodedVal * 2 / 12;
                            double approximateVal = requiredLoadPower * 5 / 100;
                            QIPhaseControl qIPhase_PowerTransfer =
                            ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Power_transfer_Phase);
                            if (qIPhase_PowerTransfer != null)
                            {
                                var qIPhaseCE_PPs = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhase_PowerTransfer.qIMsgs, MsgType.Control_Error);
                                // Control error packets are walked from newest to oldest,
                                // averaging the Iload channel over 0.1 from each packet's start
                                // time. The first average inside the window passes, so the latest
                                // matching time is the one reported.
                                for (int i = qIPhaseCE_PPs.Count - 1; i >= 0; i--)
                                {
                                    double Avg = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Iload, qIPhaseCE_PPs[i].dStartTime, 0.1, "");
                                    if (Avg >= (requiredLoadPower - approximateVal) && Avg <= (requiredLoadPower + approximateVal))
                                    {
                                        qITestStep_2.UpdateTestResult(TestResult.PASS);
                                        qITestStep_2.UpdateTestDesc("PTx regulated to a Load voltage of (12 ± 5 %)V at a Load within 5% of Negotiable Load Power at " + StaticHelpers.FormatTime(qIPhaseCE_PPs[i].dStartTime, Units.Characteristic_Units));
                                        break;
                                    }
                                    
                                }
                                // A step that no packet passed is marked Fail_NC here.
                                if (!(qITestStep_2.TestResult == TestResult.PASS))
                                {
                                    qITestStep_2.UpdateTestResult(TestResult.Fail_NC);
                                    qITestStep_2.UpdateTestDesc("PTx couldnot regulate to a Load voltage of (12 ± 5 %)V at a Load within 5% of Negotiable Load Power");
                                }
                            }
                            else
                            {
                                qITestStep_2.UpdateTestResult(TestResult.Fail_NC);
                                qITestStep_2.UpdateTestDesc("Tester unable to send CE packets, Verify the setup and rerun");
                            }
                        }
                    }
                    else
                    {
                        qITestStep_2.UpdateTestDesc("Power transmitter capability data packet is not received.");
                        qITestStep_2.UpdateTestResult(TestResult.Fail_NC);
                    }
                    qITest.AddTest(qITestStep_2, true);
                    //TD_6_3.3
                    QITestResult qITestStep_3 = new QITestResult("TD_6_3 : Record Surface temperature", 3);
                    // The limit is strict, so a difference of exactly 12 °C fails, while coil 34
                    // with ambient 23 gives 11 and passes.
                    if (Math.Abs(lastCoiltemp - lastAmbTemp) < 12)
                    {
                        qITestStep_3.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        qITestStep_3.UpdateTestResult(TestResult.FAIL);
                    }
                    // Format ##.## rounds to two decimals, for example 23.456 prints 23.46.
                    qITestStep_3.UpdateTestDesc("Measured Coil temperature is : " + lastCoiltemp.ToString("##.##") + " deg.");
                    qITestStep_3.UpdateTestDesc("Measured Ambient temperature is : " + lastAmbTemp.ToString("##.##") + " deg.");
                    qITestStep_3.UpdateTestDesc("Difference in Temperature is : " + Math.Abs(lastCoiltemp - lastAmbTemp).ToString("0.##") + "°C.");
                    qITest.AddTest(qITestStep_3, true);
                    #endregion
                    #region TD_6_3_Step_4
                    #region Testresults
                    QITestResult qITestStep_4_1 = new QITestResult("TD_6_3 : Regulate to 5V", 1);
                    QITestResult qITestStep_4_2 = new QITestResult("TD_6_3 : Switch load current to 500mA", 2);
                    QITestResult qITestStep_4_3 = new QITestResult("TD_6_3 : Verify 10 consequent control error packets", 3);
                    QITestResult qITestStep_4_4 = new QITestResult("TD_6_3 : Verify Request_PP_TX(0x28 0x0C 0x00)", 4);
                    QITestResult qITestStep_4_5 = new QITestResult("TD_6_3 : Verify 40 consequent control error packets", 5);
                    QITestResult qITestStep_4_6 = new QITestResult("TD_6_3 : Verify PP_SET(0x28 0x06 0x2C)", 6);
                    QITestResult qITestStep_4_7 = new QITestResult("TD_6_3 : Regulate to 10V", 7);
                    #endregion 
                    #region Validation
                    // Selects a power transfer phase that contains a Proprietary_0x28 message,
                    // passing 0 and 50 as further arguments. Every step-4 check below reads its
                    // messages.
                    QIPhaseControl qIPhase_CE = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 50, MsgType.Proprietary_0x28);
                    if (qIPhase_CE != null)
                    {
                        // Step 4.1 checks Vr against 5 with 5 as the tolerance argument. Later
                        // steps run only when it passes; otherwise nothing beyond 4.1 is added.
                        ObjComm.objhelper.validateVR(qITestStep_4_1, qIPhase_CE.qIMsgs, 5, 5);
                        qITest.AddTest(qITestStep_4_1, true);
                        if (qITestStep_4_1.TestResult == TestResult.PASS)
                        {
                            // An exact 500 mA constant-current assertion is tried first, then any
                            // assertion from 490 to 510 mA.
                            AssersionMsg asr500mA = ObjComm.objhelper.Get_ExactloadMessageIn_mA(FWAssersionMsgs, 500, EloadMode.CC_Mode, -1, 0);
                            if (asr500mA == null)
                                asr500mA = ObjComm.objhelper.GetloadMessageIn_mA(FWAssersionMsgs, 490, 510, EloadMode.CC_Mode, -1);
                            if (asr500mA != null)
                            {
                                qITestStep_4_2.UpdateTestResult(TestResult.PASS);
                                qITestStep_4_2.UpdateTestDesc("Tester applied 500mA load current at " + StaticHelpers.FormatTime(asr500mA.dStartTime, Units.Characteristic_Units));
                                qITest.AddTest(qITestStep_4_2, true);

                                // This message is treated as Request_PP_TX, since step 4.4 reports
                                // its time, and the one with 6 below is treated as PP_SET.
                                QIMsg Prop28 = ObjComm.objhelper.GetExpectedQIMessage(qIPhase_CE.qIMsgs, MsgType.Proprietary_0x28, MsgDecodedEnum.CC_ACTIVE_RECTIFIER_V, 12);
                                if (Prop28 != null)
                                {
                                    // Counts control errors between the 500 mA load and the
                                    // request, with both times included; 10 or more pass.
                                    List<QIMsg> controlerrorpackets = qIPhase_CE.qIMsgs.FindAll(x => x.dStartTime >= asr500mA.dStartTime && x.dStartTime <= Prop28.dStartTime && x.msgType == MsgType.Control_Error);
                                    if (controlerrorpackets.Count >= 10)
                                    {
                                        qITestStep_4_3.UpdateTestResult(TestResult.PASS);
                                        qITestStep_4_3.UpdateTestDesc("Tester sent 10 consequent control error packets");
                                        qITest.AddTest(qITestStep_4_3, true);
                                    }
                                    else
                                    {
                                        qITestStep_4_3.UpdateTestResult(TestResult.Fail_NC);
                                        qITestStep_4_3.UpdateTestDesc("Tester failed to send 10 consequent control error packets");
                                        qITest.AddTest(qITestStep_4_3, true);
                                    }
                                    // Step 4.4 passes whenever the request was found, whatever
                                    // step 4.3 counted.
                                    qITestStep_4_4.UpdateTestResult(TestResult.PASS);
                                    qITestStep_4_4.UpdateTestDesc("Tester sent Request_PP_TX at "+StaticHelpers.FormatTime(Prop28.dStartTime,Units.Characteristic_Units));
                                    qITest.AddTest(qITestStep_4_4, true);

                                    QIMsg Prop28062C = ObjComm.objhelper.GetExpectedQIMessage(qIPhase_CE.qIMsgs, MsgType.Proprietary_0x28, MsgDecodedEnum.CC_ACTIVE_RECTIFIER_V, 6);
                                    if (Prop28062C != null)
                                    {
                                        // Uses the same inclusive count between the request and
                                        // PP_SET, this time needing 40.
                                        List<QIMsg> controlerrorpackets1 = qIPhase_CE.qIMsgs.FindAll(x => x.dStartTime >= Prop28.dStartTime && x.dStartTime <= Prop28062C.dStartTime && x.msgType == MsgType.Control_Error);
                                        if (controlerrorpackets1.Count >= 40)
                                        {
                                            qITestStep_4_5.UpdateTestResult(TestResult.PASS);
                                            qITestStep_4_5.UpdateTestDesc("Tester sent 40 consecutive control error packets");
                                            qITest.AddTest(qITestStep_4_5, true);
                                        }
                                        else
                                        {
                                            qITestStep_4_5.UpdateTestResult(TestResult.Fail_NC);
                                            qITestStep_4_5.UpdateTestDesc("Tester failed to send 40 consecutive control error packets");
                                            qITest.AddTest(qITestStep_4_5, true);
                                        }
                                        qITestStep_4_6.UpdateTestResult(TestResult.PASS);
                                        qITestStep_4_6.UpdateTestDesc("Tester sent PP_SET at " + StaticHelpers.FormatTime(Prop28062C.dStartTime, Units.Characteristic_Units));
                                        qITest.AddTest(qITestStep_4_6, true);

                                        // Step 4.7 checks Vr against 10 using the messages from
                                        // PP_SET to the end of the phase.
                                        ObjComm.objhelper.validateVR(qITestStep_4_7, qIPhase_CE.qIMsgs.FindAll(x => x.dStartTime >= Prop28062C.dStartTime && x.dStartTime <= qIPhase_CE.qIMsgs.Last().dStartTime)
                                            , 10, 5);
                                        qITest.AddTest(qITestStep_4_7, true);
                                    }
                                    else
                                    {
                                        qITestStep_4_6.UpdateTestResult(TestResult.Fail_NC);
                                        qITestStep_4_6.UpdateTestDesc("Tester failed to send PP_SET, verify the setup and rerun.");
                                        qITest.AddTest(qITestStep_4_6, true);
                                    }

                                }
                                else
                                {
                                    // A missing request is reported by updating step 4.1 and
                                    // adding it to the report again.
                                    qITestStep_4_1.UpdateTestResult(TestResult.Fail_NC);
                                    qITestStep_4_1.UpdateTestDesc("Tester failed to send Request_PP_TX, verify the setup and rerun.");
                                    qITest.AddTest(qITestStep_4_1, true);
                                }
                            }
                            else
                            {
                                qITestStep_4_2.UpdateTestResult(TestResult.Fail_NC);
                                qITestStep_4_2.UpdateTestDesc("Tester failed to apply 10 ohm load, Verify the setup and rerun.");
                                qITest.AddTest(qITestStep_4_2, true);
                            }

                        }
                    }
                    else
                    {
                        // Without a matching phase only step 4.1 is reported, and steps 4.2 to 4.7
                        // are never added.
                        qITestStep_4_1.UpdateTestDesc("Tester failed to send Request_PP_TX in Power Transfer phase with minimum Control error packets, Verify the setup and rerun.");
                        qITestStep_4_1.UpdateTestResult(TestResult.Fail_NC);
                        qITest.AddTest(qITestStep_4_1, true);
                    }
                    #endregion
                    #endregion
                }
                else
                {
                    // With no captured messages the whole test is marked Fail_NC and no steps are
                    // added.
                    qITest.UpdateTestResult(TestResult.Fail_NC);
                    qITest.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged with the test id, and any steps added before the exception
                // stay in the report.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "-> ValidateTest()" + e);
            }
            return bSuccess;
        }

        /// <summary>
        /// Builds the condition for the power-transfer wait: one element for a General_Status
        /// control error carrying a control error value, with the texts shown when it has or has
        /// not been received. The value 4 is passed to the StatusMessage constructor.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusElements = new List<StatusMessageElement>();
            StatusMessageElement reqMsg = new StatusMessageElement(MsgType.Control_Error,
                false, (int)MsgCategory.General_Status, MsgDecodedEnum.CE_Control_Error_Value);
            reqMsg.strReceivedExpData = ("Tester established Communication with BSUT.");
            reqMsg.strNotreceivedExpData = ("Tester yet to establish Communication with BSUT, please adjust the coil!");
            StatusElements.Add(reqMsg);
            return new StatusMessage(StatusElements, 4);
        }
    }

}
