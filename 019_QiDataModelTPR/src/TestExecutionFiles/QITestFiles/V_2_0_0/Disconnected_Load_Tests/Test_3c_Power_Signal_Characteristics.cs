/*
 * Runs a disconnected-load power-signal check. ExecuteTestcase starts a detection-coil session,
 * starts a PPMD test, requests pings and waits for a demodulation-frequency debug message, then
 * stores the captured messages as a validation helper. ValidateTest passes the first helper to
 * ValidateSubtest. ValidateSubtest finds a digital ping, picks a frequency debug message and the
 * rectified voltage averaged at that message's start time, and adds pass/fail entries for
 * operating frequency (87–205 kHz) and rectified voltage (3–15 V). ReValidateSubtest does the same
 * from operating-frequency messages, and when F(op) fails it rebuilds both entries from streamed
 * coil data in ValidateUsingDMAData.
 */
using AppFrameWork;
using TelroTra;
using TelroTraTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Disconnected_Load_Tests
{
    /// <summary>
    /// ExecuteTestcase must run before ValidateTest: it fills qIvalidationhelpers and sets
    /// isMultiPingPtx, and validation reads both.
    /// </summary>
    public class Test_3c_Power_Signal_Characteristics : TCExecutionAbstract
    {
        /// <summary>
        /// Copied from the tester configuration at the start of ExecuteTestcase. ValidateSubtest
        /// reads it to switch from highest-voltage selection to first-in-window selection. If
        /// validation runs without a prior ExecuteTestcase, it keeps its false default.
        /// </summary>
        bool isMultiPingPtx = false;
        /// <summary>
        /// Any exception in the sequence is logged with the test id and not rethrown. A helper is
        /// added only when the sequence reaches the snapshot step.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool testexecutionstatus = false;
     
            try
            {
                isMultiPingPtx = AppController.projectConfiguration.TesterConfigurationModel.isPtxSupportsMultiPings;

                //Start Message Recieving Service.
                this.ObjComm.Start_Service(this.testCase.TestId.ToString());

                // Capture happens only when the subtest is selected. Otherwise no helper is added
                // and ValidateTest reports TESTER_UNABLE.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    if (testCase.TestResultObject.m_IsSelected)
                    {
                        // Starts the session on the detection coil, section D, under the 1.3 spec
                        // version. The remaining positional arguments must stay in the order the
                        // StartTestCase_V_1_3 signature expects.
                        ObjComm.StartTestCase_V_1_3(1, CoilType.DETECTION_COIL, SectionID.SECTION_D, false, true, null, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3);
                        // The 500 wait keeps the session start and the PPMD start from being
                        // issued back to back.
                        this.ObjComm.WaitFor(500);
                        // The PPMD test runs on the power coil while the ping request below
                        // targets the detection coil, so the test is already running when pings
                        // are requested.
                        this.ObjComm.Pol_UserInteractions(TestAction.START_PPMD_TEST, CoilType.POWER_COIL);

                        //Request Ping loop
                        this.ObjComm.Pol_UserInteractions(TestAction.BEACON_REQUEST, CoilType.DETECTION_COIL);

                        // Waits on the condition built by AddStatusMsgs, a demodulation-frequency
                        // debug message decoded as a valid frequency. The return value is not
                        // checked, so the snapshot below runs whether or not that message arrived.
                        this.ObjComm.waitforvalidMsgs(10, 60, this.ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // Snapshots the received messages together with the subtest enum and the
                        // detection coil. ValidateTest reads only element 0 and its coilType_TPR.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), testCase.TestResultObject.m_SubtestEnum, CoilType.DETECTION_COIL));
                    }
                }

                //Stop Message Recieving Service.
                this.ObjComm.Stop_Service(this.testCase.TestId.ToString()); ;

            }
            catch (Exception e)
            {
                // The log line is the only record of the failure. If the exception came before the
                // snapshot step, qIvalidationhelpers stays empty and validation reports
                // TESTER_UNABLE.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NORMAL, this.testCase.TestId.ToString() + " :  _ " + e?.ToString());
            }
            return testexecutionstatus;
        }


        /// <summary>
        /// Uses only the first collected helper. The verdict lands in TestResultObject through the
        /// child entries that ValidateSubtest adds; the returned flag does not carry it.
        /// </summary>
        public override bool ValidateTest()
        {
            bool verificationstatus = false;
            if (qIvalidationhelpers.Count > 0)
            {
                QITestResult qITestResult = this.testCase.TestResultObject;
                // dRefVolt and doperFreq are passed as -1, and ValidateSubtest does not read
                // either of them.
                this.ValidateSubtest(qITestResult, qIvalidationhelpers[0], qIvalidationhelpers[0].coilType_TPR, -1, -1);
                // qITestResult is the same reference as testCase.TestResultObject, so this pushes
                // the parent's current TestResult, after the child entries were added, back
                // through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(qITestResult.TestResult);
            }

            else
            {
                // An empty helper list means either capture did not complete or the subtest was
                // not selected. It is reported as TESTER_UNABLE rather than FAIL, so it reads as a
                // setup problem instead of a device verdict.
                this.testCase.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.TESTER_UNABLE);
                this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }


            return verificationstatus;

        }

      
        /// <summary>
        /// Variant of ValidateSubtest. It prefers DEBUG_OPERATING_FREQUENCY messages and falls back
        /// to demodulation-frequency messages only when none exist. It always picks the highest
        /// positive rectified voltage. On an F(op) FAIL it rebuilds the results from streamed data
        /// through ValidateUsingDMAData. Exceptions are logged with test id and coil type, and
        /// entries added before the exception remain.
        /// </summary>
        public bool ReValidateSubtest(QITestResult qITestResult, QIvalidationhelper QIpacketcollector, CoilType coilType, double dRefVolt = -1, double doperFreq = -1)
        {
            bool verificationresult = false;

            try
            {

                QITestResult testresultfor_F_op = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Measure F(op) of AC signal ", 1);
                QITestResult testresultfor_V_R = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Measure V(r) of DC signal #" + coilType.ToString(), 2);

                // The protocol message list is searched for the ping; the assertion-message list
                // supplies the frequency messages and their timing.
                List<QIMsg> qIMsgs = QIpacketcollector.qIMsgs;
                List<AssersionMsg> AssersionMsgs = QIpacketcollector.FWassersionMsgs;

                // Without a digital ping, only a TESTER_UNABLE F(op) entry is added, no V(r) entry
                // is added, and the fallback is not triggered.
                QIMsg PDMsg = this.ObjComm.objhelper.GetQImessage(qIMsgs, true, MsgType.PP_TYPE_A_DIGITALPING, MsgCategory.NFC);


                if (PDMsg != null)
                {
                    double dOpeFreq = -1;

                    AssersionMsg prmAssersionMsgs = null;
                    double dSamples = -1;
                    // Initial candidate, located from the ping's message index. It survives only
                    // if no averaged voltage below exceeds 0; otherwise the selection loop
                    // overwrites it.
                    prmAssersionMsgs = this.ObjComm.objhelper.GetFrequencymsg(AssersionMsgs, PDMsg.iMsgInd, out dSamples, MsgType.DEBUG_OPERATING_FREQUENCY);

                    //Get either Debug_OperatingFrequency Or Debug_DemodulationFrequency Messages.
                    List<AssersionMsg> FreqMsgs = AssersionMsgs.FindAll(x => x.msgType == MsgType.DEBUG_OPERATING_FREQUENCY);
                    // Each tuple holds the averaged rectified voltage at a message's start time,
                    // that start time, and the message itself.
                    List<Tuple<double, double, AssersionMsg>> rectified_voltages = new List<Tuple<double, double, AssersionMsg>>();
                    // Operating-frequency messages take priority. Demodulation-frequency messages
                    // are scanned only when no operating-frequency message was captured, never
                    // both.
                    if (FreqMsgs.Count > 0)
                    {
                        for (int index = 0; index < FreqMsgs.Count; index++)
                        {
                            if (FreqMsgs[index].msgType == MsgType.DEBUG_OPERATING_FREQUENCY)
                            {
                                // Every voltage lookup in this class calls GetAverageValue with
                                // the same channel argument and window, anchored at the message's
                                // start time.
                                double prvalue = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, FreqMsgs[index].dStartTime, 0.0001);
                                rectified_voltages.Add(new Tuple<double, double, AssersionMsg>(prvalue, FreqMsgs[index].dStartTime, FreqMsgs[index]));
                            }

                        }
                    }
                    else
                    {
                        FreqMsgs = AssersionMsgs.FindAll(x => x.msgType == MsgType.DEBUG_DEMODULATION_FREQUENCY);
                        for (int index = 0; index < FreqMsgs.Count; index++)
                        {
                            if (FreqMsgs[index].msgType == MsgType.DEBUG_DEMODULATION_FREQUENCY)
                            {
                                double prvalue = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, FreqMsgs[index].dStartTime, 0.0001);
                                rectified_voltages.Add(new Tuple<double, double, AssersionMsg>(prvalue, FreqMsgs[index].dStartTime, FreqMsgs[index]));
                            }

                        }
                    }

                    //Choose maximum Rectified voltage
                    Tuple<double, double, AssersionMsg> rect = null;
                    // Starting at 0 means only positive averages can be chosen. For example,
                    // averages 4.8, 5.2 and 3.9 select 5.2, while all-zero or negative averages
                    // leave rect null.
                    double max_Rect_voltage = 0;
                    for (int index = 0; index < rectified_voltages.Count; index++)
                    {
                        if (rectified_voltages[index].Item1 > max_Rect_voltage)
                        {
                            rect = rectified_voltages[index];
                            max_Rect_voltage = rectified_voltages[index].Item1;
                            prmAssersionMsgs = rectified_voltages[index].Item3;
                        }
                    }

                    // With no positive average, the code falls back to the GetFrequencymsg
                    // candidate and reads its voltage directly. rect may then hold 0 or a negative
                    // value, which fails the 3–15 V check.
                    if (rect == null && prmAssersionMsgs != null)
                    {
                        var prvalue = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, prmAssersionMsgs.dStartTime, 0.0001);
                        rect = new Tuple<double, double, AssersionMsg>(prvalue, prmAssersionMsgs.dStartTime, prmAssersionMsgs);
                    }

                    // With no candidate message at all, the method ends early: only the F(op)
                    // entry is added and the fallback is not tried.
                    if (prmAssersionMsgs == null)
                    {
                        testresultfor_F_op.UpdateTestResult(TestResult.TESTER_UNABLE);
                        testresultfor_F_op.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required", -1);
                        qITestResult.AddTest(testresultfor_F_op, true);
                        return false;
                    }

                    // A value of -1 is treated as not measured, the same as dOpeFreq's initial
                    // value.
                    dOpeFreq = prmAssersionMsgs.F_operatingFreq_kHz;

                    if (dOpeFreq == -1)
                    {
                        testresultfor_F_op.UpdateTestResult(TestResult.TESTER_UNABLE);
                        testresultfor_F_op.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required", -1);
                        qITestResult.AddTest(testresultfor_F_op, true);

                        return false;
                    }


                    // The window is inclusive: 87 and 205 pass, while 86.99 and 205.01 fail.
                    if ((dOpeFreq >= 87) && (dOpeFreq <= 205))
                        testresultfor_F_op.UpdateTestResult(TestResult.PASS);
                    else
                        testresultfor_F_op.UpdateTestResult(TestResult.FAIL);


                    // The ###.## format rounds to two decimals; for example, 125.456 prints as
                    // 125.46.
                    testresultfor_F_op.UpdateTestDesc("Transmitter Operating Frequency is : " + dOpeFreq.ToString("###.##") + "kHz, Limit[ 87 kHz ~ 205 kHz]. Measured at " + StaticHelpers.FormatTime(prmAssersionMsgs.dStartTime));

                    // Measurements accumulate on testCase.m_MeasurementObj. Each validation run
                    // appends to the list rather than replacing earlier entries.
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(AppFrameWork.MeasurementType_C3_TPR.OPERATING_FREQUENCY, prmAssersionMsgs?.dStartTime.ToString(), dOpeFreq, AppFrameWork.Measurement_Unit.FREQUENCY, AppFrameWork.Measurement_Unit_Prefix.KILO));
                    qITestResult.AddTest(testresultfor_F_op, true);

                    if (rect != null)
                    {
                        double fop = -1;
                        fop = rect.Item1;
                        // Inclusive 3–15 V window on the chosen average: 3.0 passes and 2.99
                        // fails.
                        if ((fop < 3) || (fop > 15))
                        {
                            testresultfor_V_R.UpdateTestResult(TestResult.FAIL);
                            testresultfor_V_R.UpdateTestDesc(
                                "TPR Could not regulate Rectified voltage Vr to [3V ~ 15V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(fop, AppFrameWork.Units.VOLTS, 3) + "Measured at " + StaticHelpers.FormatTime(prmAssersionMsgs.dStartTime));
                        }
                        else
                        {
                            testresultfor_V_R.UpdateTestResult(TestResult.PASS);
                            testresultfor_V_R.UpdateTestDesc(
                        "TPR regulated Rectified voltage Vr to [3V ~ 15V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(fop, AppFrameWork.Units.VOLTS, 3) + "Measured at " + StaticHelpers.FormatTime(prmAssersionMsgs.dStartTime));
                        }

                        // Ties the V(r) entry to the packet index and time span of the chosen
                        // frequency message.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testresultfor_V_R, prmAssersionMsgs.GlobalPktIndex, prmAssersionMsgs.dStartTime, prmAssersionMsgs.dStopTime);
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(AppFrameWork.MeasurementType_C3_TPR.rectified_voltage, prmAssersionMsgs?.dStartTime.ToString(), fop, AppFrameWork.Measurement_Unit.Volt, AppFrameWork.Measurement_Unit_Prefix.MILLI));
                    }


                    // This sits outside the rect block, so the V(r) entry is attached even when no
                    // voltage was chosen.
                    qITestResult.AddTest(testresultfor_V_R, true);
                }
                else
                {
                    testresultfor_F_op.UpdateTestResult(TestResult.TESTER_UNABLE);
                    testresultfor_F_op.UpdateTestDesc("BSUT could not initiated Digital Ping, verify capture and re-run if required.", -1);
                    qITestResult.AddTest(testresultfor_F_op, true);
                }


                // Only FAIL, not TESTER_UNABLE, triggers the fallback. ResetTestResults is called
                // on the parent first, then ValidateUsingDMAData adds its own F(op) and V(r)
                // entries. The early returns above never reach this step.
                if (testresultfor_F_op.TestResult == TestResult.FAIL)
                {
                    qITestResult.ResetTestResults();
                    ValidateUsingDMAData(qITestResult, QIpacketcollector, coilType);
                }

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NORMAL, this.testCase.TestId.ToString() + coilType.ToString() + " _ " + e?.ToString());
            }
            return verificationresult;
        }
        /// <summary>
        /// Entry point used by ValidateTest. It considers demodulation-frequency messages only,
        /// chooses a rectified voltage according to isMultiPingPtx, and adds F(op) and V(r) child
        /// entries to qITestResult. Unlike ReValidateSubtest, it never runs the streamed-data
        /// fallback.
        /// </summary>
        public bool ValidateSubtest(QITestResult qITestResult, QIvalidationhelper QIpacketcollector, CoilType coilType, double dRefVolt = -1, double doperFreq = -1)
        {
            bool verificationresult = false;

            try
            {

                QITestResult testresultfor_F_op = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Measure F(op) of AC signal ", 1);
                QITestResult testresultfor_V_R = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Measure V(r) of DC signal #" + coilType.ToString(), 2);

                List<QIMsg> qIMsgs = QIpacketcollector.qIMsgs;
                List<AssersionMsg> AssersionMsgs = QIpacketcollector.FWassersionMsgs;

                // The digital ping gates all validation, and its message index seeds the candidate
                // frequency message.
                QIMsg PDMsg = this.ObjComm.objhelper.GetQImessage(qIMsgs, true, MsgType.PP_TYPE_A_DIGITALPING, MsgCategory.NFC);

                //Do Validation using Debug Messages from UD.
                if (PDMsg != null)
                {
                    double dOpeFreq = -1;

                    AssersionMsg prmAssersionMsgs = null;
                    double dSamples = -1;
                    // Seeded candidate; the selection loop replaces it whenever it picks an entry.
                    prmAssersionMsgs = this.ObjComm.objhelper.GetFrequencymsg(AssersionMsgs, PDMsg.iMsgInd, out dSamples, MsgType.DEBUG_DEMODULATION_FREQUENCY);

                    List<AssersionMsg> FreqMsgs = AssersionMsgs.FindAll(x => x.msgType == MsgType.DEBUG_DEMODULATION_FREQUENCY);

                    List<Tuple<double, double, AssersionMsg>> rectified_voltages = new List<Tuple<double, double, AssersionMsg>>();

                    FreqMsgs = AssersionMsgs.FindAll(x => x.msgType == MsgType.DEBUG_DEMODULATION_FREQUENCY);

                    // Messages are visited in capture order, and the multi-ping selection below
                    // depends on that order.
                    for (int index = 0; index < FreqMsgs.Count; index++)
                    {
                        if (FreqMsgs[index].msgType == MsgType.DEBUG_DEMODULATION_FREQUENCY)
                        {
                            double prvalue = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, FreqMsgs[index].dStartTime, 0.0001);
                            rectified_voltages.Add(new Tuple<double, double, AssersionMsg>(prvalue, FreqMsgs[index].dStartTime, FreqMsgs[index]));
                        }

                    }

                    //Choose maximum Rectified voltage
                    Tuple<double, double, AssersionMsg> rect = null;
                    double max_Rect_voltage = 0;
                    for (int index = 0; index < rectified_voltages.Count; index++)
                    {
                        // For multi-ping transmitters, each entry is taken in turn and the scan
                        // stops at the first average strictly between 3 and 15 V; for example,
                        // 2.1, 16.0, 7.4, 8.0 stops at 7.4. If none qualifies, the last entry is
                        // kept. An average of exactly 3 or 15 does not stop the scan.
                        if (isMultiPingPtx)
                        {
                            //Choose only rectified voltage within Limits 3~15V.
                            rect = rectified_voltages[index];
                            max_Rect_voltage = rectified_voltages[index].Item1;
                            prmAssersionMsgs = rectified_voltages[index].Item3;
                            if ((max_Rect_voltage > 3) && (max_Rect_voltage < 15))
                            {
                                break;
                            }
                        }
                        else
                           if (rectified_voltages[index].Item1 > max_Rect_voltage)
                        {
                            // The single-ping path keeps the highest positive average, the same
                            // rule ReValidateSubtest uses.
                            rect = rectified_voltages[index];
                            max_Rect_voltage = rectified_voltages[index].Item1;
                            prmAssersionMsgs = rectified_voltages[index].Item3;
                        }
                    }

                    // Reached only when rectified_voltages is empty or, on the single-ping path,
                    // every average is at most 0.
                    if (rect == null && prmAssersionMsgs != null)
                    {
                        var prvalue = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, prmAssersionMsgs.dStartTime, 0.0001);
                        rect = new Tuple<double, double, AssersionMsg>(prvalue, prmAssersionMsgs.dStartTime, prmAssersionMsgs);
                    }

                    // With no candidate message, only the F(op) entry is added before returning;
                    // no V(r) entry is added.
                    if (prmAssersionMsgs == null)
                    {
                        testresultfor_F_op.UpdateTestResult(TestResult.TESTER_UNABLE);
                        testresultfor_F_op.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required", -1);
                        qITestResult.AddTest(testresultfor_F_op, true);
                        return false;
                    }

                    // A value of -1 means the frequency was not measured and leads to
                    // TESTER_UNABLE below.
                    dOpeFreq = prmAssersionMsgs.F_operatingFreq_kHz;

                    if (dOpeFreq == -1)
                    {
                        testresultfor_F_op.UpdateTestResult(TestResult.TESTER_UNABLE);
                        testresultfor_F_op.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required", -1);
                        qITestResult.AddTest(testresultfor_F_op, true);

                        return false;
                    }


                    // Inclusive 87–205 kHz window, the same as in ReValidateSubtest.
                    if ((dOpeFreq >= 87) && (dOpeFreq <= 205))
                        testresultfor_F_op.UpdateTestResult(TestResult.PASS);
                    else
                        testresultfor_F_op.UpdateTestResult(TestResult.FAIL);


                    testresultfor_F_op.UpdateTestDesc("Transmitter Operating Frequency is : " + dOpeFreq.ToString("###.##") + "kHz, Limit[ 87 kHz ~ 205 kHz]. Measured at " + StaticHelpers.FormatTime(prmAssersionMsgs.dStartTime));
                    // Unlike ReValidateSubtest, the F(op) entry here also gets the packet index
                    // and timing of the chosen message.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(testresultfor_F_op, prmAssersionMsgs.GlobalPktIndex, prmAssersionMsgs.dStartTime, prmAssersionMsgs.dStopTime);
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(AppFrameWork.MeasurementType_C3_TPR.OPERATING_FREQUENCY, prmAssersionMsgs?.dStartTime.ToString(), dOpeFreq, AppFrameWork.Measurement_Unit.FREQUENCY, AppFrameWork.Measurement_Unit_Prefix.KILO));
                    qITestResult.AddTest(testresultfor_F_op, true);

                    if (rect != null)
                    {
                        double dRecVol = -1;
                        dRecVol = rect.Item1;
                        // Inclusive 3–15 V window. On the multi-ping path it matches the selection
                        // window except at 3 and 15 exactly, which pass here but did not stop the
                        // scan.
                        if ((dRecVol < 3) || (dRecVol > 15))
                        {
                            testresultfor_V_R.UpdateTestResult(TestResult.FAIL);
                            testresultfor_V_R.UpdateTestDesc(
                                "TPR Could not regulate Rectified voltage Vr to [3V ~ 15V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(dRecVol, AppFrameWork.Units.VOLTS, 3) + "Measured at " + StaticHelpers.FormatTime(prmAssersionMsgs.dStartTime));
                        }
                        else
                        {
                            testresultfor_V_R.UpdateTestResult(TestResult.PASS);
                            testresultfor_V_R.UpdateTestDesc(
                        "TPR regulated Rectified voltage Vr to [3V ~ 15V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(dRecVol, AppFrameWork.Units.VOLTS, 3) + "Measured at " + StaticHelpers.FormatTime(prmAssersionMsgs.dStartTime));
                        }

                        ModuleHelperTPR.Map_TestResult_Index_Timing(testresultfor_V_R, prmAssersionMsgs.GlobalPktIndex, prmAssersionMsgs.dStartTime, prmAssersionMsgs.dStopTime);
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(AppFrameWork.MeasurementType_C3_TPR.rectified_voltage, prmAssersionMsgs?.dStartTime.ToString(), dRecVol, AppFrameWork.Measurement_Unit.Volt, AppFrameWork.Measurement_Unit_Prefix.MILLI));
                    }


                    // The V(r) entry is added after the rect block, so it is attached even when no
                    // voltage was chosen.
                    qITestResult.AddTest(testresultfor_V_R, true);
                }
                else
                {
                    testresultfor_F_op.UpdateTestResult(TestResult.TESTER_UNABLE);
                    testresultfor_F_op.UpdateTestDesc("BSUT could not initiated Digital Ping, verify capture and re-run if required.", -1);
                    qITestResult.AddTest(testresultfor_F_op, true);
                }

            }
            catch (Exception e)
            {
                // Entries already added to qITestResult before the exception stay in place.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NORMAL, this.testCase.TestId.ToString() + coilType.ToString() + " _ " + e?.ToString());
            }
            return verificationresult;
        }

        /// <summary>
        /// Fallback that derives frequency from streamed coil voltage between each digital ping and
        /// the following power class selection. An exception is logged and adds the F(op)
        /// entry as not measured, after any partial results already in qITestResult.
        /// </summary>
        private void ValidateUsingDMAData(QITestResult qITestResult, QIvalidationhelper QIpacketcollector, CoilType coilType, double dRefVolt = -1, double doperFreq = -1)
        {
            QITestResult testresultfor_F_op = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Measure F(op) of AC signal ", 1);
            QITestResult testresultfor_V_R = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Measure V(r) of DC signal #" + coilType.ToString(), 2);

            try
            {


                // The streamer instance comes from a static accessor; its buffer supplies the raw
                // FSK eye data for each time window.
                DataStreamService myDataStreamerService = DataStreamService.getDatastreamerServiceObj();
                double frequency = -1;

                double dRectifiedVoltage = -1;

                // A single signal lane is reused for every sequence. Its m_Signal fields are
                // overwritten per window before edges are recomputed.
                QISignalLane signallane = new QISignalLane();
                // Keyed by the second message of each matched sequence. The selection step below
                // reads the voltage at that message's start time.
                Dictionary<iMsg, double> frequencyinfo = new Dictionary<iMsg, double>();

                // Each inner list is a message sequence matched against a digital ping, an
                // operating-frequency debug message, then a power-class selection.
                List<List<iMsg>> keyvaluepairs = ObjComm.objhelper.GetListOfImsgSequencefromList(QIpacketcollector, new List<MsgType>() { MsgType.PP_TYPE_A_DIGITALPING, MsgType.DEBUG_OPERATING_FREQUENCY, MsgType.PP_SELECT_POWER_CLASS });

                //Get X min FSK data from Normal Data Stream Buffer.
                foreach (var list in keyvaluepairs)
                {
                    FSKEyeData myFSKEyeData = new FSKEyeData();

                    // The window runs from the stop time of the first message to the start time of
                    // the last, i.e. the span between the ping and the power-class selection.
                    myDataStreamerService.FormatFSKEyeData(list.First().dStopTime, list.Last().dStartTime, out myFSKEyeData);
                    if (myFSKEyeData != null)
                    {
                        // Coil-voltage samples are cast to ushort and decoded as 12-bit ADC values
                        // before edge analysis.
                        List<double> VrectData =
                            FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(0, myFSKEyeData.CoilVoltage.ConvertAll(x => (ushort)x));


                        signallane.ReadSignal();
                        // An empty decode skips the window without adding any entry; only a null
                        // eye-data object records TESTER_UNABLE.
                        if (VrectData.Count > 0)
                        {
                            signallane.m_Signal.DataChunkBuffer = VrectData.ToArray();
                            signallane.m_Signal.MaxValue = VrectData.Max();
                            signallane.m_Signal.MinValue = VrectData.Min();
                            signallane.m_Signal.RecordLength = VrectData.Count();
                            signallane.m_Signal.SampleRate = 2.4e-07;
                            signallane.m_Signal.ChunkEndIndex = VrectData.Count();

                            signallane.m_Signal.ChunkStartIndex = 0;
                            // Edge crossings are computed over the whole buffer, using the
                            // buffer's own max and min as levels.
                            signallane.UpdateEdgeCrossings(signallane.m_Signal.MaxValue, signallane.m_Signal.MinValue, 0, signallane.m_Signal.DataChunkBuffer.Length);

                            signallane.m_Signal.ChunkStartIndex = 0;
                            signallane.m_Signal.ChunkEndIndex = VrectData.Count;

                            List<PowerCycleTimeperiod> alldata = signallane.GetTimePeriods();
                            // Divides 1,000,000 by the value GetoperatingFreq derives from the
                            // time periods. For example, 8000 gives 125, which then passes the
                            // 87–205 check.
                            frequency = 1000000 / signallane.GetoperatingFreq(alldata);

                            // Dictionary.Add throws on a repeated key, which would end the
                            // fallback through the catch below.
                            frequencyinfo.Add(list[1], frequency);
                        }
                    }
                    else
                    {
                        // A null eye-data window adds a TESTER_UNABLE F(op) entry, and the loop
                        // carries on with the next sequence.
                        testresultfor_F_op.UpdateTestResult(TestResult.TESTER_UNABLE);
                        testresultfor_F_op.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required", -1);
                        qITestResult.AddTest(testresultfor_F_op, true);
                    }


                }

                if (frequencyinfo.Count > 0)
                {
                    iMsg prmiMsgs = null;
                    // Starting at 0 means windows whose averaged voltage is not positive are never
                    // chosen. If no average is positive, prmiMsgs stays null and F(op) becomes
                    // TESTER_UNABLE.
                    double maxRectifiedVoltage = 0;
                    //Choose maximum Rectified voltage
                    foreach (var vrect in frequencyinfo)
                    {
                        dRectifiedVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, vrect.Key.dStartTime, 0.0001);
                        if (dRectifiedVoltage > maxRectifiedVoltage)
                        {
                            maxRectifiedVoltage = dRectifiedVoltage;
                            prmiMsgs = vrect.Key;
                        }
                    }

                    if (prmiMsgs != null)
                    {
                        // The frequency comes from the chosen window's dictionary entry and is
                        // checked against the inclusive 87–205 kHz window.
                        if ((frequencyinfo[prmiMsgs] >= 87) && (frequencyinfo[prmiMsgs] <= 205))
                            testresultfor_F_op.UpdateTestResult(TestResult.PASS);
                        else
                            testresultfor_F_op.UpdateTestResult(TestResult.FAIL);


                        testresultfor_F_op.UpdateTestDesc("Transmitter Operating Frequency is : " + frequencyinfo[prmiMsgs].ToString("###.##") + "kHz, Limit[ 87 kHz ~ 205 kHz]. Measured at " + StaticHelpers.FormatTime(prmiMsgs.dStartTime));
                        qITestResult.AddTest(testresultfor_F_op, true);

                        // On this path only the frequency is added to m_MeasurementObj; the
                        // voltage appears only in the V(r) description.
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(AppFrameWork.MeasurementType_C3_TPR.OPERATING_FREQUENCY, prmiMsgs?.dStartTime.ToString(), frequencyinfo[prmiMsgs], AppFrameWork.Measurement_Unit.FREQUENCY, AppFrameWork.Measurement_Unit_Prefix.KILO));

                        // Reads the voltage again for the chosen message, with the same arguments
                        // as the selection loop.
                        dRectifiedVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, prmiMsgs.dStartTime, 0.0001);
                        // This path checks a 3–9 V window, narrower than the 3–15 V used by the
                        // debug-message paths: 10 V passes there but fails here.
                        if ((dRectifiedVoltage < 3) || (dRectifiedVoltage > 9))
                        {
                            testresultfor_V_R.UpdateTestResult(TestResult.FAIL);
                            testresultfor_V_R.UpdateTestDesc(
                                "TPR Could not regulate Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(dRectifiedVoltage, AppFrameWork.Units.VOLTS, 3) + " Measured at " + StaticHelpers.FormatTime(prmiMsgs.dStartTime));
                        }
                        else
                        {
                            testresultfor_V_R.UpdateTestResult(TestResult.PASS);
                            testresultfor_V_R.UpdateTestDesc(
                        "TPR regulated Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(dRectifiedVoltage, AppFrameWork.Units.VOLTS, 3) + " Measured at " + StaticHelpers.FormatTime(prmiMsgs.dStartTime));
                        }

                        qITestResult.AddTest(testresultfor_V_R, true);
                    }
                    else
                    {
                        testresultfor_F_op.UpdateTestResult(TestResult.TESTER_UNABLE);
                        testresultfor_F_op.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required", -1);
                        qITestResult.AddTest(testresultfor_F_op, true);

                    }
                }
                else
                {
                    // No window produced a frequency, either because no sequence matched or
                    // because every decode was empty or null.
                    testresultfor_F_op.UpdateTestResult(TestResult.TESTER_UNABLE);
                    testresultfor_F_op.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required", -1);
                    qITestResult.AddTest(testresultfor_F_op, true);

                }



            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NORMAL, this.testCase.TestId.ToString() + coilType.ToString() + " _ " + e?.ToString());
                testresultfor_F_op.UpdateTestResult(TestResult.TESTER_UNABLE);
                testresultfor_F_op.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required", -1);
                qITestResult.AddTest(testresultfor_F_op, true);
            }
        }

        /// <summary>
        /// Builds the wait condition for ExecuteTestcase: a single element requiring a
        /// DEBUG_DEMODULATION_FREQUENCY message decoded as ValidFrequencyfromUD, with the texts to
        /// show when it has or has not arrived.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgsToUpdate = new List<StatusMessageElement>();

            StatusMessageElement msgOperatingFreq;

            msgOperatingFreq = new StatusMessageElement(MsgType.DEBUG_DEMODULATION_FREQUENCY, true, 1, MsgDecodedEnum.ValidFrequencyfromUD);
            msgOperatingFreq.strReceivedExpData = "Tester measured Operating Frequency.";
            msgOperatingFreq.strNotreceivedExpData = "Tester yet to measure Operating Frequency, please adjust the coil !";

            msgsToUpdate.Add(msgOperatingFreq);



            return new StatusMessage(msgsToUpdate, 1);
        }
    }
}
