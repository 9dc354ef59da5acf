/*
 * Runs a disconnected-load test that has the tester start a test case and apply power on a STAR_4
 * coil, captures the resulting messages, and then judges the transmitter's operating frequency
 * against 87–205 kHz and the rectified voltage against 3–9 V. ExecuteTestcase must run first: it
 * records the multi-ping setting and stores one QIvalidationhelper of captured messages in
 * qIvalidationhelpers. ValidateTest then passes the first stored helper to ValidateSubtest, which
 * picks one frequency/voltage message and adds an F(op) and a V(r) sub-result. ReValidateSubtest
 * takes a similar path starting from a Digital Ping, and when F(op) does not pass it clears those
 * sub-results and recomputes them from streamed coil samples in ValidateUsingDMAData. Each
 * successful measurement is also appended to testCase.m_MeasurementObj.
 */
using AppFrameWork;

using TelroTra;

using QiDataResultsModel;

using System;
using System.Collections.Generic;

using System.Linq;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Disconnected_Load_Tests
{
    public class Test_3d_Power_Signal_Characteristics : TCExecutionAbstract
    {
        /// <summary>
        /// Set by ExecuteTestcase and read only by ValidateSubtest, so validation on an instance
        /// where ExecuteTestcase has not run sees the default false and uses the highest-voltage
        /// selection instead of the first-in-range one.
        /// </summary>
        bool isMultiPingPtx = false;

        #region ITestExecution Implemenation
        /// <summary>
        /// Drives the capture and returns no verdict: rstatus is never changed, so the method
        /// returns false, and its real output is the QIvalidationhelper that it appends for
        /// ValidateTest to read.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool rstatus = false;

            try
            {
                // Read status of isMultiPingptx
                isMultiPingPtx = AppController.projectConfiguration.TesterConfigurationModel.isPtxSupportsMultiPings;
                // Opened with the test id and closed with the same id by Stop_Service below, so
                // both calls must stay paired around the capture.
                ObjComm.Start_Service(testCase.TestId.ToString());
                if (testCase.TestResultObject.m_IsSelected)
                {
                    if (testCase.TestResultObject.m_IsSelected)
                    {
                        // Sets up a STAR_4 coil in section E; the StartTest interaction that
                        // follows names STAR_1, while power is later applied on STAR_4, which is
                        // also the coil recorded in the helper.
                        ObjComm.StartTestCase_V_1_3(1, CoilType.STAR_4, SectionID.SECTION_E, false, true);
                        ObjComm.Pol_UserInteractions(TestAction.StartTest, CoilType.STAR_1);
                        // Waits with AddStatusMsgs attached, so the operator sees whether the
                        // frequency/voltage message has arrived yet.
                        ObjComm.WaitFor(500, null, false, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                        //capture msgs: Cpacket will be initiated after valid power transfer determination
                        ObjComm.Pol_UserInteractions(TestAction.ApplyPower, CoilType.STAR_4);

                        // Blocks until the capture holds valid messages; the helper built next
                        // snapshots whatever Getupdatedmsgs returns and tags it with the subtest
                        // and STAR_4 so that validation knows which coil the data describes.
                        ObjComm.waitforvalidMsgs(10, 60, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), testCase.TestResultObject.m_SubtestEnum, CoilType.STAR_4));
                    }
                }
                // Inside the try, so an exception thrown by any earlier call skips Stop_Service
                // and leaves only the log entry below.
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id and swallowed; nothing is added to
                // qIvalidationhelpers, so ValidateTest then takes its error branch.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId.ToString() + " :  _ " + ex);
            }
            return rstatus;
        }
        #region validation mechanism
        /// <summary>
        /// Only the first captured helper is judged, using its recorded coil. ValidateSubtest adds
        /// the F(op) and V(r) sub-results, and the overall result read back from qITestResult is
        /// then written to the report object. The return value stays false on both branches.
        /// </summary>
        public override bool ValidateTest()
        {
            bool tstatus = false;
            // if stidata found then validate
            if (qIvalidationhelpers.Count > 0)
            {
                QITestResult qITestResult = testCase.TestResultObject;
                // Initiate testresult object with the testdefinition value
                ValidateSubtest(qITestResult, qIvalidationhelpers[0], qIvalidationhelpers[0].coilType_TPR);

                // update the test result to the actual report data
                testCase.TestResultObject.UpdateTestResult(qITestResult.TestResult);
            }
            else
            {
                // An empty helper list means ExecuteTestcase failed or was skipped, so the report
                // gets an error and a re-run hint instead of a pass or fail.
                testCase.TestResultObject.UpdateTestResult(TestResult.TestErrorOccured);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return tstatus;
        }




        /// <summary>
        /// method should measure Operating frequency and peak of signal during DIGITAL PING
        /// </summary>
        public bool ReValidateSubtest(QITestResult qITestResult, QIvalidationhelper QIpacketcollector, CoilType coilType, double dRefVolt = -1, double doperFreq = -1)
        {
            // Returns false on every path; the outcome is carried by the F(op) and V(r)
            // sub-results added to qITestResult and by the measurements appended to
            // testCase.m_MeasurementObj.
            bool tstatus = false;
            try
            {
                // Retrieve  the below action type packet
                QITestResult F_op = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Measure F(op) of AC signal ", 1);
                QITestResult V_r = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Measure V(r) of DC signal #{coilType.ToString()}", 2);

                List<QIMsg> qImsg = QIpacketcollector.qIMsgs;
                List<AssersionMsg> testmsgs = QIpacketcollector.FWassersionMsgs;

                // The search starts from a Digital Ping packet; without one, neither value is
                // measured and F(op) is marked FAIL in the else branch.
                QIMsg coilpkt1 = ObjComm.objhelper.GetQImessage(qImsg, true, MsgType.DigitalPing);
                if (coilpkt1 != null)
                {
                    double f_op = -1;
                    AssersionMsg FreqMsg = null;
                    double dFreqMeasuredTime = -1;

                    // Gives a default frequency message tied to the ping's index; it is used only
                    // when no positive voltage reading is found below.
                    FreqMsg = ObjComm.objhelper.GetFrequencymsg(testmsgs, coilpkt1.iMsgInd, out dFreqMeasuredTime);

                    var Frequencies = testmsgs.FindAll(x => x.msgType == MsgType.VoltageAndOperatingFrequency_QI13);

                    List<Tuple<double, double, AssersionMsg>> tMVs = new List<Tuple<double, double, AssersionMsg>>();
                    if (Frequencies.Count > 0)
                    {
                        for (int i = 0; i < Frequencies.Count; i++)
                        {
                            if (Frequencies[i].msgType == MsgType.VoltageAndOperatingFrequency_QI13)
                            {
                                // Pairs each frequency message with a voltage average read at that
                                // message's start time, storing (voltage, start time, message).
                                double rv = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, Frequencies[i].dStartTime, 0.0001);
                                tMVs.Add(new Tuple<double, double, AssersionMsg>(rv, Frequencies[i].dStartTime, Frequencies[i]));

                            }
                        }
                    }
                    else
                    {
                        Frequencies = testmsgs.FindAll(x => x.msgType == MsgType.VoltageAndOperatingFrequency_QI13);
                        for (int i = 0; i < Frequencies.Count; i++)
                        {
                            if (Frequencies[i].msgType == MsgType.VoltageAndOperatingFrequency_QI13)
                            {
                                double rv = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, Frequencies[i].dStartTime, 0.0001);
                                tMVs.Add(new Tuple<double, double, AssersionMsg>(rv, Frequencies[i].dStartTime, Frequencies[i]));

                            }
                        }
                    }
                    Tuple<double, double, AssersionMsg> selected = null;
                    double selectedsum = 0;
                    // Keeps the message with the highest voltage strictly above zero, and the
                    // first one wins ties. For example, readings 2.5, 6.1, 6.1 and -1 select the
                    // first 6.1 entry. FreqMsg is switched to that message so that frequency and
                    // voltage come from the same moment.
                    for (int i = 0; i < tMVs.Count; i++)
                    {
                        if (tMVs[i].Item1 > selectedsum)
                        {
                            selected = tMVs[i];
                            selectedsum = tMVs[i].Item1;
                            FreqMsg = tMVs[i].Item3;
                        }
                    }
                    // No positive reading was found, so the voltage is read at the default
                    // frequency message's start time instead, provided one exists.
                    if (selected == null)
                    {
                        // Get the peak voltage
                        if (FreqMsg != null)
                        {
                            double val = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, FreqMsg.dStartTime, 0.0001);
                            selected = new Tuple<double, double, AssersionMsg>(val, FreqMsg.dStartTime, FreqMsg);
                        }
                    }

                    // Both error exits return before the check at the end, so a missing frequency
                    // never reaches the DMA fallback.
                    if (FreqMsg == null)
                    {
                        F_op.UpdateTestResult(TestResult.TestErrorOccured);
                        F_op.UpdateTestDesc("TPR Failed to regulate Operating frequency to [87 kHz ~ 205 kHz], Verify Connectiity and signal, re-run as required", -1);
                        qITestResult.AddTest(F_op);

                        return false;
                    }
                    f_op = FreqMsg.F_operatingFreq_kHz;
                    if (f_op == -1)
                    {

                        F_op.UpdateTestResult(TestResult.TestErrorOccured);
                        F_op.UpdateTestDesc("TPR Failed to regulate Operating frequency to [87 kHz ~ 205 kHz], Verify Connectiity and signal, re-run as required", -1);
                        qITestResult.AddTest(F_op);
                        return false;
                    }
                    // Both limits are inclusive: 87.00 and 205.00 pass, while 86.99 or 205.01 fail
                    // and later trigger the DMA fallback.
                    if (f_op >= 87 && f_op <= 205)
                        F_op.UpdateTestResult(TestResult.PASS);
                    else
                        F_op.UpdateTestResult(TestResult.FAIL);

                    F_op.UpdateTestDesc("Transmitter Operating Frequency is : " + f_op.ToString("###.##") + "kHz, Limit[ 87 kHz ~ 205 kHz]. Measured at " + StaticHelpers.FormatTime(FreqMsg.dStartTime), -1);
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Operatingfrequency, FreqMsg != null ? FreqMsg.dStartTime.ToString() : null, f_op, Measurement_Unit.hertz, Measurement_Unit_Prefix.kilo));
                    qITestResult.AddTest(F_op);
                    // selected is still null only when FreqMsg was null, and that case has already
                    // returned above.
                    if (selected != null)
                    {
                        double fop = -1;
                        // Calculate the highest TPR voltage measurement
                        fop = selected.Item1;
                        // Inclusive 3–9 window: 3.00 and 9.00 pass, 2.99 fails.
                        if (fop < 3 || fop > 9)
                        {
                            V_r.UpdateTestResult(TestResult.FAIL);
                            V_r.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(fop) + "Measured at " + StaticHelpers.FormatTime(FreqMsg.dStartTime), -1);
                        }
                        else
                        {
                            V_r.UpdateTestResult(TestResult.PASS);
                            V_r.UpdateTestDesc("TPR regulated Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(fop) + "Measured at " + StaticHelpers.FormatTime(FreqMsg.dStartTime), -1);
                        }
                        ModuleHelperTPR.Map_TestResult_Index_Timing(V_r, FreqMsg.GlobalPktIndex, FreqMsg.dStartTime, FreqMsg.dStopTime);
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.RegVoltage, FreqMsg != null ? FreqMsg.dStartTime.ToString() : null, fop, Measurement_Unit.Volt, Measurement_Unit_Prefix.milli));
                    }
                    
                    // Added even when no voltage was chosen, in which case V_r carries whatever
                    // result its constructor set.
                    qITestResult.AddTest(V_r);
                }
                else
                {
                    // A missing Digital Ping counts as FAIL rather than an error, so the check
                    // below also sends this case to the DMA fallback.
                    F_op.UpdateTestResult(TestResult.FAIL);
                    F_op.UpdateTestDesc("BSUT could not initiated Digital Ping, verify capture and re-run if required.", -1);
                    qITestResult.AddTest(F_op);
                }

                // Any non-PASS F(op) discards all sub-results gathered so far, including a passing
                // V(r), and lets the streamed-sample path rebuild both values.
                if (F_op.TestResult != TestResult.PASS )
                {
                    qITestResult.ResetTestResults();
                    ValidateUsingDMAData(qITestResult, QIpacketcollector, coilType, dRefVolt, doperFreq);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId.ToString() + coilType.ToString() + " _ " + ex);
            }
            return tstatus;
        }

        /// <summary>
        /// Same flow as ReValidateSubtest, but it starts from a frequency/voltage QI message, has a
        /// multi-ping selection rule, maps timing for F(op) too, and has no DMA fallback. It
        /// returns false on every path.
        /// </summary>
        public bool ValidateSubtest(QITestResult qITestResult, QIvalidationhelper QIpacketcollector, CoilType coilType, double dRefVolt = -1, double doperFreq = -1)
        {
            bool tstatus = false;
            try
            {
                // Retrieve  the below action type packet
                QITestResult F_op = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Measure F(op) of AC signal ", 1);
                QITestResult V_r = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Measure V(r) of DC signal #{coilType.ToString()}", 2);

                List<QIMsg> qImsg = QIpacketcollector.qIMsgs;
                List<AssersionMsg> testmsgs = QIpacketcollector.FWassersionMsgs;

                // If no such message exists, F(op) is recorded as FAIL and V(r) is not added at
                // all.
                QIMsg coilpkt1 = ObjComm.objhelper.GetQImessage(qImsg, true, MsgType.VoltageAndOperatingFrequency_QI13);
                if (coilpkt1 != null)
                {
                    double f_op = -1;
                    AssersionMsg FreqMsg = null;
                    double dFreqMeasuredTime = -1;

                    FreqMsg = ObjComm.objhelper.GetFrequencymsg(testmsgs, coilpkt1.iMsgInd, out dFreqMeasuredTime);

                    var Frequencies = testmsgs.FindAll(x => x.msgType == MsgType.VoltageAndOperatingFrequency_QI13);

                    List<Tuple<double, double, AssersionMsg>> tMVs = new List<Tuple<double, double, AssersionMsg>>();
                    Frequencies = testmsgs.FindAll(x => x.msgType == MsgType.VoltageAndOperatingFrequency_QI13);
                    for (int i = 0; i < Frequencies.Count; i++)
                    {
                        if (Frequencies[i].msgType == MsgType.VoltageAndOperatingFrequency_QI13)
                        {
                            double rv = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, Frequencies[i].dStartTime, 0.0001);
                            tMVs.Add(new Tuple<double, double, AssersionMsg>(rv, Frequencies[i].dStartTime, Frequencies[i]));

                        }
                    }

                    Tuple<double, double, AssersionMsg> selected = null;
                    double selectedsum = 0;
                    for (int i = 0; i < tMVs.Count; i++)
                    {

                        // For multi-ping transmitters, messages are taken in capture order and the
                        // first one whose voltage is strictly between 3 and 9 is kept; otherwise
                        // the last message is kept. For readings 1.2, 5.0, 7.0 it stops at 5.0,
                        // and for 1.2, 10 it ends on 10, so V(r) fails. An exact 3.0 does not stop
                        // the loop even though it would pass the inclusive check below.
                        if (isMultiPingPtx)
                        {
                            selected = tMVs[i];
                            selectedsum = tMVs[i].Item1;
                            FreqMsg = tMVs[i].Item3;
                            if (selectedsum > 3 && selectedsum < 9)
                            {
                                break;
                            }

                        }
                        else
                        {
                            // Without multi-ping, the highest voltage above zero is kept, as in
                            // ReValidateSubtest.
                            if (tMVs[i].Item1 > selectedsum)
                            {
                                selected = tMVs[i];
                                selectedsum = tMVs[i].Item1;
                                FreqMsg = tMVs[i].Item3;
                            }
                        }
                            
                    }
                    if (selected == null)
                    {
                        // Get the peak voltage
                        if (FreqMsg != null)
                        {
                            double val = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, FreqMsg.dStartTime, 0.0001);
                            selected = new Tuple<double, double, AssersionMsg>(val, FreqMsg.dStartTime, FreqMsg);
                        }
                    }

                    // Here a missing frequency produces an error result and an early return; V(r)
                    // is not added.
                    if (FreqMsg == null)
                    {
                        F_op.UpdateTestResult(TestResult.TestErrorOccured);
                        F_op.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required", -1);
                        qITestResult.AddTest(F_op);

                        return false;
                    }
                    f_op = FreqMsg.F_operatingFreq_kHz;
                    if (f_op == -1)
                    {

                        F_op.UpdateTestResult(TestResult.TestErrorOccured);
                        F_op.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required", -1);
                        qITestResult.AddTest(F_op);
                        return false;
                    }
                    if (f_op >= 87 && f_op <= 205)
                        F_op.UpdateTestResult(TestResult.PASS);
                    else
                        F_op.UpdateTestResult(TestResult.FAIL);

                    F_op.UpdateTestDesc("Transmitter Operating Frequency is : " + f_op.ToString("###.##") + "kHz, Limit[ 87 kHz ~ 205 kHz]. Measured at " + StaticHelpers.FormatTime(FreqMsg.dStartTime), -1);
                    // Links the F(op) result to the packet index and the time span of the chosen
                    // message.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(F_op, FreqMsg.GlobalPktIndex, FreqMsg.dStartTime, FreqMsg.dStopTime);
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Operatingfrequency, FreqMsg != null ? FreqMsg.dStartTime.ToString() : null, f_op, Measurement_Unit.hertz, Measurement_Unit_Prefix.kilo));

                    qITestResult.AddTest(F_op);
                    if (selected != null)
                    {
                        double fop = -1;
                        // Calculate the highest TPR voltage measurement
                        fop = selected.Item1;
                        // The verdict uses inclusive limits, unlike the exclusive limits that stop
                        // the multi-ping loop above.
                        if (fop < 3 || fop > 9)
                        {
                            V_r.UpdateTestResult(TestResult.FAIL);
                            V_r.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(fop) + "Measured at " + StaticHelpers.FormatTime(FreqMsg.dStartTime), -1);
                        }
                        else
                        {
                            V_r.UpdateTestResult(TestResult.PASS);
                            V_r.UpdateTestDesc("TPR regulated Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(fop) + "Measured at " + StaticHelpers.FormatTime(FreqMsg.dStartTime), -1);
                        }
                        ModuleHelperTPR.Map_TestResult_Index_Timing(V_r, FreqMsg.GlobalPktIndex, FreqMsg.dStartTime, FreqMsg.dStopTime);
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.RegVoltage, FreqMsg != null ? FreqMsg.dStartTime.ToString() : null, fop, Measurement_Unit.Volt, Measurement_Unit_Prefix.milli));
                    }
                    qITestResult.AddTest(V_r);
                }
                else
                {
                    // The same as the Digital Ping failure text in ReValidateSubtest, even though
                    // the packet searched for here is the frequency/voltage message.
                    F_op.UpdateTestResult(TestResult.FAIL);
                    F_op.UpdateTestDesc("BSUT could not initiated Digital Ping, verify capture and re-run if required.", -1);
                    qITestResult.AddTest(F_op);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId.ToString() + coilType.ToString() + " _ " + ex);
            }
            return tstatus;
        }

        /// <summary>
        /// In case of failure we have to take the help of DMA data
        /// </summary>
        private void ValidateUsingDMAData(QITestResult qITestResult, QIvalidationhelper QIpacketcollector, CoilType coilType, double dRefVolt = -1, double doperFreq = -1)
        {
            // Adding two categories of messages, which has to be evaluated and written together
            QITestResult F_op = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Measure F(op) of AC signal ", 1);
            QITestResult V_r = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Measure V(r) of DC signal #{coilType.ToString()}", 2);

            // Rebuilds F(op) and V(r) from raw coil samples: it computes a frequency for each ping
            // message sequence, picks the sequence with the highest voltage, and judges both
            // values against the same limits. It adds results to qITestResult but records only the
            // frequency in m_MeasurementObj, and it maps no packet timing.
            try
            {
                Host qihost = FWAppObj.FWHost;
                DataStreamService dataStreamerDataservice = DataStreamService.getDatastreamerServiceObj();

                double dFrequency = -1;
                double dPTXVoltage = -1;

                QISignalLane signalLane = new QISignalLane();
                Dictionary<iMsg, double> TimeFrequencies = new Dictionary<iMsg, double>();

                //create shottable lists and execute.
                List<List<iMsg>> msgs = ObjComm.objhelper.GetListOfImsgSequencefromList(QIpacketcollector, new List<MsgType>() { MsgType.DigitalPing, MsgType.DigitalPingFSKParms, MsgType.DigitalPingDataHandling });
                // Each entry is a run of Digital Ping, FSK-parameter and data-handling messages
                // taken from the helper; the Add below indexes the second message, so every run
                // needs at least two.
                foreach (var msgpair in msgs)
                {
                    FSKEyeData mdata = new FSKEyeData();
                    // The sample window runs from the first message's stop time to the last
                    // message's start time, which is the gap between them.
                    dataStreamerDataservice.FormatFSKEyeData(msgpair.First().dStopTime, msgpair.Last().dStartTime, out mdata);
                    if (mdata != null)
                    {
                        // The coil voltage samples are cast to ushort and decoded into values; an
                        // empty result skips this sequence without recording anything for it.
                        List<double> NormalizedTimes = qihost.RTDataManager.Decode12BitADCValue(0, mdata.CoilVoltage.ConvertAll(x => (ushort)x));
                        // ReadSignal runs before the buffer, limits, length and sample rate are
                        // assigned, so the assigned values replace whatever it loaded.
                        signalLane.ReadSignal();
                        if (NormalizedTimes.Count > 0)
                        {
                            signalLane.m_Signal.DataChunkBuffer = NormalizedTimes.ToArray();
                            signalLane.m_Signal.MaxValue = NormalizedTimes.Max();
                            signalLane.m_Signal.MinValue = NormalizedTimes.Min();
                            signalLane.m_Signal.RecordLength = NormalizedTimes.Count();
                            signalLane.m_Signal.SampleRate = 0.00000024;
                            signalLane.m_Signal.ChunkEndIndex = NormalizedTimes.Count();
                            signalLane.m_Signal.ChunkStartIndex = 0;
                            // Edge crossings are computed over the whole buffer, using its max and
                            // min as levels, before GetTimePeriods reads the periods.
                            signalLane.UpdateEdgeCrossings(signalLane.m_Signal.MaxValue, signalLane.m_Signal.MinValue, 0, signalLane.m_Signal.DataChunkBuffer.Length);
                            signalLane.m_Signal.ChunkStartIndex = 0;
                            signalLane.m_Signal.ChunkEndIndex = NormalizedTimes.Count;
                            List<PowerCycleTimeperiod> periods = signalLane.GetTimePeriods();
                            // The period value returned by GetoperatingFreq is divided into
                            // 1000000; for example, a value of 8000 gives 125, which falls inside
                            // the 87–205 limit.
                            dFrequency = 1000000 / signalLane.GetoperatingFreq(periods);

                            // Keyed by the second message of each sequence, so a repeated message
                            // in two sequences throws on Add and the catch below ends the whole
                            // fallback, logging it and recording F(op) as not measured.
                            TimeFrequencies.Add(msgpair[1], dFrequency);
                        }
                    }
                    else
                    {
                        // A missing eye capture adds an error F(op) but the loop goes on; if a
                        // later sequence succeeds, the same F_op object is updated and added
                        // again.
                        F_op.UpdateTestResult(TestResult.TestErrorOccured);
                        F_op.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required", -1);
                        qITestResult.AddTest(F_op);
                    }

                }
                if (TimeFrequencies.Count > 0)
                {
                    iMsg selected = null;
                    double selectedsum = 0;
                    foreach (var Timefreqpair in TimeFrequencies)
                    {
                        // Chooses the sequence whose voltage reading at the key's start time is
                        // highest and above zero; if every reading is zero or negative, selected
                        // stays null and the error branch below is used.
                        dPTXVoltage = qihost.RTDataManager.GetAverageValue(2, Timefreqpair.Key.dStartTime, 0.0001);

                        if (dPTXVoltage > selectedsum)
                        {
                            selectedsum = dPTXVoltage;
                            selected = Timefreqpair.Key;
                        }
                    }
                    if (selected != null)
                    {
                        if (TimeFrequencies[selected] >= 87 && TimeFrequencies[selected] <= 205)
                            F_op.UpdateTestResult(TestResult.PASS);
                        else
                            F_op.UpdateTestResult(TestResult.FAIL);

                        F_op.UpdateTestDesc("Transmitter Operating Frequency is : " + TimeFrequencies[selected].ToString("###.##") + "kHz, Limit[ 87 kHz ~ 205 kHz]. Measured at " + StaticHelpers.FormatTime(selected.dStartTime), -1);
                        qITestResult.AddTest(F_op);
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Operatingfrequency, selected != null ? selected.dStartTime.ToString() : null, TimeFrequencies[selected], Measurement_Unit.hertz, Measurement_Unit_Prefix.kilo));


                        // Repeats the same read used for the selection, so the judged voltage
                        // equals the winning reading.
                        double tRefVoltageMeasurementtime = qihost.RTDataManager.GetAverageValue(2, selected.dStartTime, 0.0001);

                        if (tRefVoltageMeasurementtime < 3 || tRefVoltageMeasurementtime > 9)
                        {
                            V_r.UpdateTestResult(TestResult.FAIL);
                            V_r.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(tRefVoltageMeasurementtime) + " Measured at " + StaticHelpers.FormatTime(selected.dStartTime), -1);
                        }
                        else
                        {
                            V_r.UpdateTestResult(TestResult.PASS);
                            V_r.UpdateTestDesc("TPR regulated Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(tRefVoltageMeasurementtime) + " Measured at " + StaticHelpers.FormatTime(selected.dStartTime), -1);
                        }
                        qITestResult.AddTest(V_r);

                    }
                    else
                    {
                        // Reached when frequencies were measured but no voltage reading was
                        // positive; V(r) is not added.
                        F_op.UpdateTestResult(TestResult.TestErrorOccured);
                        F_op.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required", -1);
                        qITestResult.AddTest(F_op);
                    }
                }
                else
                {
                    F_op.UpdateTestResult(TestResult.TestErrorOccured);
                    F_op.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required", -1);
                    qITestResult.AddTest(F_op);
                }
            }
            catch (Exception ex)
            {
                // Any failure here, including a repeated dictionary key or a sequence too short to
                // index, ends the fallback with an error F(op).
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId.ToString() + coilType.ToString() + " _ " + ex);
                F_op.UpdateTestResult(TestResult.TestErrorOccured);
                F_op.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required", -1);
                qITestResult.AddTest(F_op);
            }
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Scans for a Digital Ping followed immediately by data handling. The loop stops one short
        /// of the end, so the index + 1 bound always holds. It returns -1, with dmeasuredTime set
        /// to 0, when no pair qualifies.
        /// </summary>
        private double dValidateRectifiedVoltage(List<QIMsg> qIMsgs, out double dmeasuredTime)
        {
            double dRef = -1;
            dmeasuredTime = 0;

            for (int index = 0; index < qIMsgs.Count - 1; index++)
            {
                if (qIMsgs[index].msgType == MsgType.DigitalPing)
                {
                    if (index + 1 < qIMsgs.Count)
                    {
                        if (qIMsgs[index + 1].msgType == MsgType.DigitalPingDataHandling)
                        {
                            double dTimegap = qIMsgs[index + 1].dStopTime - qIMsgs[index].dStartTime;
                            // Gap runs from the ping's start to the handling's stop. For a ping
                            // starting at 1.000 and handling stopping at 1.050, the gap of 0.050
                            // meets the 0.042 minimum, and the voltage is averaged at the ping's
                            // stop time plus 0.040.
                            if (dTimegap >= 0.042)

                            {
                                dRef = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, qIMsgs[index].dStopTime + 0.040, 0.001);
                                dmeasuredTime = qIMsgs[index].dStopTime + 0.040;
                                break;
                            }
                        }
                    }

                }
            }
            return dRef;
        }

        /// <summary>
        /// Builds the progress prompt passed to both waits in ExecuteTestcase, with one element
        /// that watches for the frequency/voltage message and holds the texts shown when it has and
        /// has not arrived.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> smsgelements = new List<StatusMessageElement>();
            
            StatusMessageElement sele1 = new StatusMessageElement(MsgType.VoltageAndOperatingFrequency_QI13, true, 1);
            sele1.strReceivedExpData = "Tester measured Operating Frequency.";
            sele1.strNotreceivedExpData = "Tester yet to measure Operating Frequency, please adjust the coil !";
            smsgelements.Add(sele1);

            StatusMessage sm1 = new StatusMessage(smsgelements, 1);
            return sm1;
        }

        #endregion

        #endregion


        #region ITestExecution Methods not in use

        /// <summary>
        /// The pre-execution and pre-validation hooks do nothing; PreValidationCheck returns false.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return false;
        }

        /// <summary>
        /// The base override, spelled with a capital T, is distinct from ValidateSubtest above; it
        /// ignores its arguments and returns false.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testCase, QIvalidationhelper QiPktData)
        {
            return false;
        }

        #endregion
    }
}
