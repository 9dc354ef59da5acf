/*
 * Measures coil voltage and coil current during chosen communication packets, finds a high and a
 * low level for each signal, and grades the differences Umd1, imd1 and imd2 against fixed limits.
 * ExecuteTestcase runs the capture and stores the messages in qIvalidationhelpers; ValidateTest
 * then uses a property-bag flag to pick one of two validators. Each validator picks one
 * signal-strength packet and up to five control-error packets and calls a per-packet extractor.
 * The extractor cuts sample data to the packet's time window, adds graded sub-results to
 * testCase.TestResultObject and returns one CSV row. Rows and sample dumps go to the ReferenceData
 * folder under the temporary report directory, which the constructor creates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;
namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.LoadModulation
{
    /// <summary>
    /// Title: TD_7_1_1 : Load Modulation Phase
    /// </summary>
    public class TD_7_1_1_Load_modulation : iTestCase
    {
        /// <summary>
        /// Comm object for everything the class does: service start and stop, capture start,
        /// message waits and the phase and response lookups in objhelper and obj_MPPhelper. It is
        /// set in the constructor and shared by capture and validation.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Backing field for testCase. ExecuteTestcase reads TestId and TestResultObject from it
        /// with no null check, so the caller must assign testCase before either public entry point
        /// runs.
        /// </summary>
        TestCaseDetails testObj = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        // List of QIValidationHelper for each test
        List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Captured message sets, one helper per selected run. ExecuteTestcase appends to it and
        /// ValidateTest reads only index 0, so a second helper added later would not be validated.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Prepares the instance before any run: it fetches the comm object, creates an empty
        /// helper list, sets shared phase-check state and makes sure the reference-data folder
        /// exists, because later StreamWriter calls expect it.
        /// </summary>
        public TD_7_1_1_Load_modulation()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // A static flag on ModuleHelperTPT, so setting it affects shared state for every later
            // user, not only this instance. It is set before any capture starts.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
            // Turns on the dumps written by GenerateCSVFile for the approach-2 path.
            // ExtractCsvData ignores this field and reads its own flag from the property bag.
            isCsvReq = true;
            runReferencePath = FWAppObj.FWHost.DirTempreport + @"\ReferenceData";
            // StreamWriter throws DirectoryNotFoundException when the folder is absent. The fixed
            // paths in ValidateSubtest, ValidateSubtestApproach2FPGA and GenerateCSVFile rely on
            // this folder being created here.
            if (!Directory.Exists(runReferencePath)) { Directory.CreateDirectory(runReferencePath); }
        }

        /// <summary>
        /// Execute Test case will start session between sink and source
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool retval = false;
            // Start_Service and Stop_Service bracket the run by TestId. Stop_Service runs whether
            // or not the case is selected, so every start has a matching stop.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Starts the capture for the BPP_MPPPowerPropagation section with the
                // MPP_TPT_TX_1_Coil_Parameters coil type. The two integer arguments are both 1.
                ObjComm.startTestCase_V201(SectionID_V201.BPP_MPPPowerPropagation, 1, 1, CoilType.MPP_TPT_TX_1_Coil_Parameters);
                // Waits for messages using the ten-minute timing parameter and the status list
                // from AddStatusMsgs. That list expects a Signal_Strength packet and then a
                // Control_Error packet, and its texts are what the operator sees while waiting.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Takes whatever messages the comm object reports after the wait and stores them
                // as one helper with ComplianceSubtestEnum.NA and the case's coil type. Validation
                // later works only on this snapshot.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, testCase.TestResultObject.TestCoilType));
            }

            // The status text is shown unless the run was force-stopped with no messages captured.
            // An empty helper list counts as no messages captured.
            if (!CommonHelper.ForceStoptestCase || (qIvalidationhelpers.Count > 0 && qIvalidationhelpers[0].qIMsgs.Count > 0))
                ObjComm.UpdateStatus("Processing the measurement data.\\nPlease wait for few minutes ...");
            // Runs after the status update so that the processing notice is shown before the
            // service stops.
            ObjComm.Stop_Service(testCase.TestId);
            return retval;
        }

        /// <summary>
        /// Validate the logged message for Test case and update the results accordingly
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool retval = false;
            try
            {
                // The list is filled only by a selected run of ExecuteTestcase. An unselected
                // case, or one never executed, takes the NA branch below.
                if (qIvalidationhelpers.Count > 0)
                {
                    // When true, packets are measured from the DMA3 channel store with
                    // histogram-based levels and randomly chosen control-error packets. When
                    // false, they are measured from the coil data store with two-stage edge
                    // averaging, using control-error packets chosen by cesToConsider.
                    bool useApproach2 = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.ApproachToValidatePacketData);
                    if (useApproach2)
                    {
                        // Validate Sub test
                        ValidateSubtestApproach2FPGA(testCase.TestResultObject, qIvalidationhelpers[0]);
                    }
                    else
                    {
                        // Validate Sub test
                        ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    }
                    // Runs after the chosen validator has added its per-packet sub-results. It
                    // passes the object's current TestResult back through UpdateTestResult.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                    // Used when nothing was captured. The -1 argument is passed to UpdateTestDesc
                    // as it stands.
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the property lookup, is only logged with the
                // method name. Result fields already written by the validators are kept.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return retval;
        }

        /// <summary>
        /// Folder for every dump written through GenerateCSVFile. The constructor sets it;
        /// ExtractCsvData declares a local with the same name and the same value.
        /// </summary>
        string runReferencePath = "";

        /// <summary>
        /// Gate for GenerateCSVFile. The constructor sets it to true and VoltageValidation passes
        /// it on; the approach-1 path uses its own property-bag value instead.
        /// </summary>
        bool isCsvReq = false;

        /// <summary>
        /// Never reassigned in this class. The three approach-2 level methods therefore always take
        /// their histogram branch: graded levels come from CalculateVHighVLow, and the edge-window
        /// averages feed only the histogram table.
        /// </summary>
        bool useHistBasedValues = true;

        /// <summary>
        /// Approach-1 validator. It measures one signal-strength packet and up to five
        /// control-error packets with ExtractCsvData, collects their rows in text and writes them
        /// to 711_Measurements.csv in the finally block.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retval = false;
            string text = "";
            try
            {
                // Null when no suitable power-transfer phase was found. IdentifyPhaseToValidate
                // may already have set an NA result with a more specific reason before the message
                // below is written.
                QIPhaseControl phaseToValidate = IdentifyPhaseToValidate(testobj, QiPktData);
                if (phaseToValidate != null)
                {
                    // Finds the PowerIdentification phase that comes before the validated phase,
                    // going by the phase index. The signal-strength packet is looked for there
                    // first.
                    QIPhaseControl SSphaseToValidate = ObjComm.objhelper.GetPreviousQIPhase(QiPktData.QIPhaseControl, Phase_Type.PowerIdentification, phaseToValidate.index);
                    if (SSphaseToValidate != null)
                    {
                        var ssalt1 = SSphaseToValidate.qIMsgs.Find(x => x.msgType == MsgType.Signal_Strength);
                        // The first signal-strength packet in that earlier phase is used. If there
                        // is none, the last one anywhere in the capture that starts before the
                        // first message of the validated phase is used. If that also finds
                        // nothing, Last throws, the catch logs it, text stays empty and no CSV is
                        // written.
                        var ssMsg = ssalt1 ?? QiPktData.qIMsgs.FindAll(x => x.msgType == MsgType.Signal_Strength && x.dStartTime < phaseToValidate.qIMsgs.First().dStartTime).Last();
                        // Besides returning the row, ExtractCsvData attaches this packet's
                        // sub-result node to testCase.TestResultObject. The row is therefore
                        // written to the CSV even if grading fails.
                        text += ExtractCsvData(ssMsg, "SS");

                        // allmgs is passed instead of qIMsgs because cesToConsider reads
                        // control-mode values from assertion messages, which it expects to find
                        // among allmgs.
                        var controlErrorPackets = cesToConsider(QiPktData.allmgs);
                        if (controlErrorPackets.Count > 0)
                        {
                            for (int i = 0; i < controlErrorPackets.Count; i++)
                            {
                                // At most five control-error packets are measured, labelled
                                // Control Error 1 to Control Error 5 for i from 0 to 4. Later ones
                                // are ignored.
                                if (i > 4) { break; }
                                text = text + ExtractCsvData(controlErrorPackets[i], $"Control Error {i + 1}");
                            }
                        }
                        else
                        {
                            // The signal-strength row is already in text, so the CSV is still
                            // written in finally even though the result is set to NA here.
                            testobj.UpdateTestResult(TestResult.NA);
                            testobj.UpdateTestDesc("TPT didn't logged data for CE packets");
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.NA);
                        testobj.UpdateTestDesc("TPT didn't logged SS packet");
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.NA);
                    testobj.UpdateTestDesc("TPT didn't logged any Power Transfer Phase packets");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            finally
            {
                // The CSV is written only when at least one row exists. StreamWriter opened with a
                // path truncates an existing file, so each run replaces the previous
                // 711_Measurements.csv.
                if (!string.IsNullOrEmpty(text))
                {
                    using (StreamWriter writer = new StreamWriter(FWAppObj.FWHost.DirTempreport + "\\ReferenceData\\711_Measurements.csv"))
                    {
                        // Ten columns, matching the row that ExtractCsvData builds in its finally
                        // block: packet type, It1, It2 and Imd1 for the first current analysis,
                        // It3, It4 and Imd2 for the second, then Ut1, Ut2 and Umd1.
                        writer.WriteLine("Packet Type,It1 (mA),It2 (mA),Imd1 (mA),It3 (mA),It4 (mA),Imd2 (mA),Ut1 (mV),Ut2 (mV),Umd1 (mV)");
                        // Each row in text already ends in a newline, so this WriteLine leaves one
                        // blank line at the end of the file.
                        writer.WriteLine(text);
                    }
                }
            }
            return retval;
        }

        /// <summary>
        /// Approach-1 measurement for one packet. It gathers channel-0 voltage and channel-1
        /// current samples for the packet's time window and reduces each signal to high and low
        /// levels in two stages. It then grades Umd1, imd1 and imd2, nests the graded nodes under a
        /// per-packet node attached to the test case, and returns the values as a CSV row in mV and
        /// mA.
        /// </summary>
        public string ExtractCsvData(QIMsg packet, string packeName)
        {
            // Four temporary result nodes numbered 1 to 4. Only tempTest_ss is attached to the
            // test case; the other three are nested under it depending on the grading outcome.
            QITestResult tempTest_ss = new QITestResult("TD_7_1_1 : Evaluate Signal Strength", 1);
            QITestResult tempTest_Umd1 = new QITestResult("TD_7_1_1 : Calculate Umd1", 2);
            QITestResult tempTest_imd1 = new QITestResult("TD_7_1_1 : Calculate imd1", 3);
            QITestResult tempTest_imd2 = new QITestResult("TD_7_1_1 : Calculate imd2", 4);
            string csvData = "";
            // -1 means not measured. A difference is computed only when both of its levels have
            // moved off -1, and the finally block writes -1 unscaled so that missing values stay
            // recognisable in the CSV.
            double it1 = -1, it2 = -1, _imd1 = -1, it3 = -1, it4 = -1, _imd2 = -1, Ut1 = -1, Ut2 = -1, _umd1 = -1;
            try
            {
                try
                {
                    StringBuilder stringBuilder = new StringBuilder();
                    // This local hides the isCsvReq field. Dumps in this method follow the
                    // property-bag setting, not the value the constructor assigned.
                    bool isCsvReq = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.IsCsvReq);
                    // A control-error packet gets a node titled with its label, for example
                    // "TD_7_1_1 : Evaluate Control Error 2 Packet". A signal-strength packet keeps
                    // the title set above.
                    if (packet.msgType == MsgType.Control_Error) tempTest_ss = new QITestResult("TD_7_1_1 : Evaluate " + packeName + " Packet", 1);
                    // Applied to the per-packet node before any measurement, so the node carries
                    // the packet-based results even if the sample analysis throws later.
                    ObjComm.objhelper.UpdateTestResultswithMapping(tempTest_ss, packet);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "Calculations for " + packeName + " ");
                    // A local with the same value as the runReferencePath field. The folder is
                    // rebuilt here in case it was removed since construction.
                    string runReferencePath = FWAppObj.FWHost.DirTempreport + @"\ReferenceData";
                    if (!Directory.Exists(runReferencePath))
                    {
                        Directory.CreateDirectory(runReferencePath);
                    }
                    // lsIndex and lsIndex2 keep the raw sample words for the dumps only. mag and
                    // mag2 hold decoded voltage and current in capture order and drive all
                    // calculations below.
                    List<int> lsIndex = new List<int>();
                    List<int> lsIndex2 = new List<int>();
                    List<double> mag = new List<double>();
                    List<double> mag2 = new List<double>();
                    double channelTime = 0;
                    try
                    {
                        try
                        {
                            //Volt Data
                            try
                            {
                                // A chunk is taken whole when its timestamp, converted by
                                // GetTimeForTicks, lies within dStartTime to dStopTime inclusive.
                                // Samples inside a chunk are not filtered one by one, so a chunk
                                // that starts inside the window contributes all of its samples.
                                foreach (RTDataChunk chunk in FWAppObj.FWHost.RTDataManager.RTDataStore_Coil)
                                {
                                    if (chunk.ChannelInfo.ContainsKey(0))
                                    {
                                        channelTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(chunk.TimeStamp);
                                        if (channelTime >= packet.dStartTime && channelTime <= packet.dStopTime)
                                        {
                                            for (int i = 0; i < chunk.ChannelInfo[0].Data.Count; i++)
                                            {
                                                lsIndex.Add((int)chunk.ChannelInfo[0].Data[i]);
                                                // Voltage samples are decoded with
                                                // Decode12BitADCValue and first argument 0. Current
                                                // below uses a separate decoder.
                                                mag.Add(FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(0, (int)chunk.ChannelInfo[0].Data[i]));
                                                // The format string ends in its own \n and
                                                // AppendLine adds another, so rows in the channel-0
                                                // dump are separated by blank lines.
                                                if (isCsvReq) stringBuilder.AppendLine(string.Format("{0},{1}, {2}\n", lsIndex.Last(), mag.Last(), FWAppObj.FWHost.RTDataManager.GetTimeForTicks(chunk.TimeStamp)));
                                            }
                                        }
                                    }
                                }
                                if (isCsvReq)
                                {
                                    // The dump file is named from the packet label, for example
                                    // "Control Error 1_Ch0.csv". Any failure while collecting or
                                    // writing is swallowed so that the current collection still
                                    // runs.
                                    using (StreamWriter writer = new StreamWriter($"{runReferencePath}\\{packeName}_Ch0.csv"))
                                    {
                                        writer.WriteLine(stringBuilder.ToString());
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }
                            //Curr Data
                            try
                            {
                                // The builder is reused, so it is cleared first to keep channel-0
                                // rows out of the channel-1 dump.
                                stringBuilder.Clear();
                                foreach (RTDataChunk chunk in FWAppObj.FWHost.RTDataManager.RTDataStore_Coil)
                                {
                                    if (chunk.ChannelInfo.ContainsKey(1))
                                    {
                                        channelTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(chunk.TimeStamp);
                                        if (channelTime >= packet.dStartTime && channelTime <= packet.dStopTime)
                                        {
                                            for (int i = 0; i < chunk.ChannelInfo[1].Data.Count; i++)
                                            {
                                                lsIndex2.Add((int)chunk.ChannelInfo[1].Data[i]);
                                                // Current samples are decoded with
                                                // Decode_CoilCurrent_BPP_TPT, with true as the
                                                // second argument, instead of the ADC decoder used
                                                // for voltage.
                                                mag2.Add(FWAppObj.FWHost.RTDataManager.Decode_CoilCurrent_BPP_TPT((int)chunk.ChannelInfo[1].Data[i], true));
                                                if (isCsvReq) stringBuilder.AppendLine(string.Format("{0},{1}, {2}", lsIndex2.Last(), mag2.Last(), FWAppObj.FWHost.RTDataManager.GetTimeForTicks(chunk.TimeStamp)));
                                            }
                                        }
                                    }
                                }
                                if (isCsvReq)
                                {
                                    using (StreamWriter writer = new StreamWriter($"{runReferencePath}\\{packeName}_Ch1.csv"))
                                    {
                                        writer.WriteLine(stringBuilder.ToString());
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }

                            // Volt Data
                            if (mag.Count > 0)
                            {
                                // Stage 1 for voltage. Edge crossings are found on the raw samples
                                // using their full max and min as thresholds, and for each rising
                                // edge the samples between it and the next edge are averaged into
                                // one value of voltMag.
                                QISignalLane voltLane = new QISignalLane("");
                                voltLane.m_Signal = FWAppObj.FWHost.SignalClassFactory.GetSignalObject();
                                voltLane.m_Signal.DataChunkBuffer = mag.ToArray();
                                voltLane.m_Signal.MaxValue = mag.Max();
                                voltLane.m_Signal.MinValue = mag.Min();
                                voltLane.m_Signal.RecordLength = mag.Count;
                                voltLane.m_Signal.ChunkStartIndex = 0;
                                voltLane.m_Signal.ChunkEndIndex = mag.Count;
                                // Thresholds here are the extreme values themselves. The
                                // approach-2 methods cross at histogram levels instead.
                                voltLane.UpdateEdgeCrossings(voltLane.m_Signal.MaxValue, voltLane.m_Signal.MinValue, 0, voltLane.m_Signal.RecordLength);
                                List<double> voltMag = new List<double>();
                                try
                                {
                                    for (int i = 0; i < voltLane.m_EdgeArray.Count - 1; i++)
                                    {
                                        var Startedge = voltLane.m_EdgeArray[i];
                                        if (Startedge.Type == EdgeType.RISING)
                                        {
                                            var Stopedge = voltLane.m_EdgeArray[i + 1];
                                            double timePeriod = Stopedge.EdgeValue - Startedge.EdgeValue;
                                            int start_Period = (int)(Startedge.EdgeValue + (timePeriod * 0.3));
                                            // The window runs from 30% to 50% of the way to the
                                            // next edge. With a rising edge at 100 and the next
                                            // edge at 200 it covers samples 130 to 149; with the
                                            // next edge at 101 both bounds truncate to 100,
                                            // nothing is averaged and the Count check skips it.
                                            int stop_Period = (int)(Startedge.EdgeValue + (timePeriod * 0.5));
                                            List<double> modulatedHighs = new List<double>();
                                            for (int i2 = start_Period; i2 < stop_Period; i2++)
                                            {
                                                modulatedHighs.Add(voltLane.m_Signal.GetSafeData(i2));
                                            }
                                            if (modulatedHighs.Count > 0) voltMag.Add(modulatedHighs.Average());
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                }
                                try
                                {
                                    if (isCsvReq)
                                    {
                                        // Named from the packet label with no separator, for
                                        // example "SSVoltMag.csv". The approach-2 dumps use an
                                        // underscore.
                                        using (StreamWriter writer = new StreamWriter(runReferencePath + "\\" + packeName + "VoltMag.csv"))
                                        {
                                            foreach (double item in voltMag)
                                            {
                                                writer.WriteLine(item);
                                            }
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                }
                                // Stage 2 for voltage. The stage-1 values are smoothed with a
                                // 16-point moving average, and Max and Min are taken after
                                // filtering so that the edge thresholds match the smoothed data.
                                QISignalLane voltAvgLane = new QISignalLane("");
                                voltAvgLane.m_Signal = FWAppObj.FWHost.SignalClassFactory.GetSignalObject();
                                voltAvgLane.m_Signal.DataChunkBuffer = voltMag.ToArray();
                                voltAvgLane.m_Signal.RecordLength = voltMag.Count;
                                voltAvgLane.AddMovingAvgFilter(16);
                                voltAvgLane.m_Signal.MaxValue = voltAvgLane.m_Signal.DataChunkBuffer.Max();
                                voltAvgLane.m_Signal.MinValue = voltAvgLane.m_Signal.DataChunkBuffer.Min();
                                voltAvgLane.m_Signal.ChunkStartIndex = 0;
                                voltAvgLane.m_Signal.ChunkEndIndex = voltAvgLane.m_Signal.RecordLength;
                                voltAvgLane.UpdateEdgeCrossings(voltAvgLane.m_Signal.MaxValue, voltAvgLane.m_Signal.MinValue, 0, voltAvgLane.m_Signal.RecordLength);
                                List<double> lsHighmag = new List<double>();
                                List<double> lsLowmag = new List<double>();
                                try
                                {
                                    // Every consecutive pair of edges is used here, not only
                                    // rising ones. The averaged window goes to the high list after
                                    // a rising edge and to the low list after a falling edge.
                                    for (int i = 0; i < voltAvgLane.m_EdgeArray.Count - 1; i++)
                                    {
                                        var Startedge = voltAvgLane.m_EdgeArray[i];
                                        var Stopedge = voltAvgLane.m_EdgeArray[i + 1];
                                        double timePeriod = Stopedge.EdgeValue - Startedge.EdgeValue;
                                        int start_Period = (int)(Startedge.EdgeValue + (timePeriod / 2));
                                        // The window runs from 50% to 80% of the span between
                                        // edges. For edges at 40 and 60 it covers samples 50 to
                                        // 55. A window that truncates to nothing makes Average
                                        // throw, and the catch then ends the loop with the values
                                        // collected so far.
                                        int stop_Period = (int)(Startedge.EdgeValue + (timePeriod * 0.8));
                                        List<double> modulatedLows = new List<double>();
                                        for (int i2 = start_Period; i2 < stop_Period; i2++)
                                        {
                                            modulatedLows.Add(voltAvgLane.m_Signal.GetSafeData(i2));
                                        }
                                        if (Startedge.Type == EdgeType.RISING)
                                        {
                                            lsHighmag.Add(modulatedLows.Average());
                                        }
                                        else
                                        {
                                            lsLowmag.Add(modulatedLows.Average());
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                }
                                if (lsHighmag.Count > 0)
                                {
                                    // Ut1 is the mean of all high windows and stays -1 when no
                                    // rising edge produced a window.
                                    Ut1 = lsHighmag.Average();
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, $"Volt Ut1 = {Ut1}");
                                }
                                if (lsLowmag.Count > 0)
                                {
                                    Ut2 = lsLowmag.Average();
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, $"Volt dLo = {Ut2}");
                                }
                                // Umd1 is the absolute gap between the two level means. For
                                // example, Ut1 1.35 and Ut2 1.10 give 0.25.
                                if ((Ut1 != -1) && (Ut2 != -1)) _umd1 = Math.Abs(Ut1 - Ut2);
                                if (isCsvReq)
                                {
                                    try
                                    {
                                        using (StreamWriter writer = new StreamWriter(runReferencePath + "\\" + packeName + "Volt16AvgMagHi.csv"))
                                        {
                                            foreach (double item in lsHighmag)
                                            {
                                                writer.WriteLine(item);
                                            }
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    try
                                    {
                                        using (StreamWriter writer = new StreamWriter(runReferencePath + "\\" + packeName + "Volt16AvgMagLo.csv"))
                                        {
                                            foreach (double item in lsLowmag)
                                            {
                                                writer.WriteLine(item);
                                            }
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                                if (_umd1 != -1)
                                {
                                    // Values are still unscaled here and are multiplied by 1000
                                    // for the mV text, so 0.2 matches the 200 mV limit. 0.25 shows
                                    // as 250 mV and gives Pass_2; 0.15 gives Pass1.
                                    if (_umd1 > 0.2) tempTest_Umd1.UpdateTestResult(TestResult.Pass_2); else tempTest_Umd1.UpdateTestResult(TestResult.Pass1);
                                    tempTest_Umd1.UpdateTestDesc("Measured Umd1 is " + (_umd1 * 1000).ToString("0.##") + "mV, Limit: > 200mV");
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, string.Format("Umd1 = {0}", (_umd1 * 1000)));
                                }
                                else
                                {
                                    tempTest_Umd1.UpdateTestResult(TestResult.NA);
                                    tempTest_Umd1.UpdateTestDesc("TPT unable to measure Umd1");
                                }
                            }
                            else
                            {
                                // With no voltage samples in the window, no edge analysis is
                                // attempted and Umd1 is marked NA with a logging reason.
                                tempTest_Umd1.UpdateTestDesc("TPT unable to log Coil Voltage");
                                tempTest_Umd1.UpdateTestResult(TestResult.NA);
                            }
                            // Curr Data
                            if (mag2.Count > 0)
                            {
                                // Stage 1 for the first current analysis. It works like the
                                // voltage stage 1 but averages 50% to 80% of each rising-edge span
                                // into currMag.
                                QISignalLane currLane = new QISignalLane("");
                                currLane.m_Signal = FWAppObj.FWHost.SignalClassFactory.GetSignalObject();
                                currLane.m_Signal.DataChunkBuffer = mag2.ToArray();
                                currLane.m_Signal.MaxValue = mag2.Max();
                                currLane.m_Signal.MinValue = mag2.Min();
                                currLane.m_Signal.RecordLength = mag2.Count;
                                currLane.m_Signal.ChunkStartIndex = 0;
                                currLane.m_Signal.ChunkEndIndex = mag2.Count;
                                currLane.UpdateEdgeCrossings(currLane.m_Signal.MaxValue, currLane.m_Signal.MinValue, 0, currLane.m_Signal.RecordLength);
                                List<double> currMag = new List<double>();
                                for (int i = 0; i < currLane.m_EdgeArray.Count - 1; i++)
                                {
                                    var Startedge = currLane.m_EdgeArray[i];
                                    if (Startedge.Type == EdgeType.RISING)
                                    {
                                        var Stopedge = currLane.m_EdgeArray[i + 1];
                                        double timePeriod = Stopedge.EdgeValue - Startedge.EdgeValue;
                                        int start_Period = (int)(Startedge.EdgeValue + (timePeriod / 2));
                                        int stop_Period = (int)(Startedge.EdgeValue + (timePeriod * 0.8));
                                        List<double> modulatedHighs = new List<double>();
                                        for (int i2 = start_Period; i2 < stop_Period; i2++)
                                        {
                                            modulatedHighs.Add(currLane.m_Signal.GetSafeData(i2));
                                        }
                                        if (modulatedHighs.Count > 0) currMag.Add(modulatedHighs.Average());
                                    }
                                }
                                try
                                {
                                    if (isCsvReq)
                                    {
                                        using (StreamWriter writer = new StreamWriter(runReferencePath + "\\" + packeName + "CurrImd1Mag.csv"))
                                        {
                                            foreach (double item in currMag)
                                            {
                                                writer.WriteLine(item);
                                            }
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                }
                                // Stage 2 for imd1 smooths currMag with a 16-point moving average
                                // and splits the 50% to 80% windows into high and low lists by
                                // edge direction, the same way as for voltage.
                                QISignalLane currAvgLane = new QISignalLane("");
                                currAvgLane.m_Signal = FWAppObj.FWHost.SignalClassFactory.GetSignalObject();
                                currAvgLane.m_Signal.DataChunkBuffer = currMag.ToArray();
                                currAvgLane.m_Signal.RecordLength = currMag.Count;
                                currAvgLane.AddMovingAvgFilter(16);
                                currAvgLane.m_Signal.MaxValue = currAvgLane.m_Signal.DataChunkBuffer.Max();
                                currAvgLane.m_Signal.MinValue = currAvgLane.m_Signal.DataChunkBuffer.Min();
                                currAvgLane.m_Signal.ChunkStartIndex = 0;
                                currAvgLane.m_Signal.ChunkEndIndex = currAvgLane.m_Signal.RecordLength;
                                currAvgLane.UpdateEdgeCrossings(currAvgLane.m_Signal.MaxValue, currAvgLane.m_Signal.MinValue, 0, currAvgLane.m_Signal.RecordLength);
                                List<double> magHi = new List<double>();
                                List<double> magLo = new List<double>();
                                try
                                {
                                    for (int i = 0; i < currAvgLane.m_EdgeArray.Count - 1; i++)
                                    {
                                        var Startedge = currAvgLane.m_EdgeArray[i];
                                        var Stopedge = currAvgLane.m_EdgeArray[i + 1];
                                        double timePeriod = Stopedge.EdgeValue - Startedge.EdgeValue;
                                        int start_Period = (int)(Startedge.EdgeValue + (timePeriod / 2));
                                        int stop_Period = (int)(Startedge.EdgeValue + (timePeriod * 0.8));
                                        List<double> modulatedLows = new List<double>();
                                        for (int i2 = start_Period; i2 < stop_Period; i2++)
                                        {
                                            modulatedLows.Add(currAvgLane.m_Signal.GetSafeData(i2));
                                        }
                                        if (Startedge.Type == EdgeType.RISING)
                                        {
                                            magHi.Add(modulatedLows.Average());
                                        }
                                        else
                                        {
                                            magLo.Add(modulatedLows.Average());
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                }
                                if (magHi.Count > 0)
                                {
                                    it1 = magHi.Average();
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, $"Curr1 it1 = {it1}");
                                }
                                if (magLo.Count > 0)
                                {
                                    it2 = magLo.Average();
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, $"Curr1 it2 = {it2}");
                                }
                                // imd1 is the absolute gap between the high and low means. For
                                // example, it1 0.130 and it2 0.110 give 0.020.
                                if ((it1 != -1) && (it2 != -1)) _imd1 = Math.Abs(it1 - it2);
                                if (isCsvReq)
                                {
                                    try
                                    {
                                        using (StreamWriter writer = new StreamWriter(runReferencePath + "\\" + packeName + "CurrImd116AvgMagHi.csv"))
                                        {
                                            foreach (double item in magHi)
                                            {
                                                writer.WriteLine(item);
                                            }
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    try
                                    {
                                        using (StreamWriter writer = new StreamWriter(runReferencePath + "\\" + packeName + "CurrImd116AvgMagLo.csv"))
                                        {
                                            foreach (double item in magLo)
                                            {
                                                writer.WriteLine(item);
                                            }
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                                if (_imd1 != -1)
                                {
                                    // 0.015 matches the 15 mA limit after scaling by 1000. 0.020
                                    // shows as 20 mA and gives Pass_2; 0.010 gives Pass1.
                                    if (_imd1 > 0.015) tempTest_imd1.UpdateTestResult(TestResult.Pass_2); else tempTest_imd1.UpdateTestResult(TestResult.Pass1);
                                    tempTest_imd1.UpdateTestDesc("Measured imd1 is " + (_imd1 * 1000).ToString("0.##") + "mA, Limits: > 15mA");
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, string.Format("imd1 = {0}", (_imd1 * 1000)));
                                }
                                else
                                {
                                    tempTest_imd1.UpdateTestResult(TestResult.NA);
                                    tempTest_imd1.UpdateTestDesc("TPT unable to measure imd1");
                                }

                                // The second current analysis starts again from the same mag2
                                // samples. Its stage 1 uses the same 50% to 80% rising-edge
                                // windows as imd1, so only stage 2 differs.
                                QISignalLane curr2Lane = new QISignalLane("");
                                curr2Lane.m_Signal = FWAppObj.FWHost.SignalClassFactory.GetSignalObject();
                                curr2Lane.m_Signal.DataChunkBuffer = mag2.ToArray();
                                curr2Lane.m_Signal.MaxValue = mag2.Max();
                                curr2Lane.m_Signal.MinValue = mag2.Min();
                                curr2Lane.m_Signal.RecordLength = mag2.Count;
                                curr2Lane.m_Signal.ChunkStartIndex = 0;
                                curr2Lane.m_Signal.ChunkEndIndex = mag2.Count;
                                curr2Lane.UpdateEdgeCrossings(curr2Lane.m_Signal.MaxValue, curr2Lane.m_Signal.MinValue, 0, curr2Lane.m_Signal.RecordLength);
                                List<double> curr2Mag = new List<double>();
                                for (int i = 0; i < curr2Lane.m_EdgeArray.Count - 1; i++)
                                {
                                    var Startedge = curr2Lane.m_EdgeArray[i];
                                    if (Startedge.Type == EdgeType.RISING)
                                    {
                                        var Stopedge = curr2Lane.m_EdgeArray[i + 1];
                                        double timePeriod = Stopedge.EdgeValue - Startedge.EdgeValue;
                                        int start_Period = (int)(Startedge.EdgeValue + (timePeriod * 0.5));
                                        int stop_Period = (int)(Startedge.EdgeValue + (timePeriod * 0.8));
                                        List<double> modulatedHighs = new List<double>();
                                        for (int i2 = start_Period; i2 < stop_Period; i2++)
                                        {
                                            modulatedHighs.Add(curr2Lane.m_Signal.GetSafeData(i2));
                                        }
                                        if (modulatedHighs.Count > 0) curr2Mag.Add(modulatedHighs.Average());
                                    }
                                }
                                try
                                {
                                    if (isCsvReq)
                                    {
                                        using (StreamWriter writer = new StreamWriter(runReferencePath + "\\" + packeName + "CurrImd2Mag.csv"))
                                        {
                                            foreach (double item in curr2Mag)
                                            {
                                                writer.WriteLine(item);
                                            }
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                }
                                QISignalLane curr2AvgLane = new QISignalLane("");
                                curr2AvgLane.m_Signal = FWAppObj.FWHost.SignalClassFactory.GetSignalObject();
                                curr2AvgLane.m_Signal.DataChunkBuffer = curr2Mag.ToArray();
                                curr2AvgLane.m_Signal.RecordLength = curr2Mag.Count;
                                curr2AvgLane.AddMovingAvgFilter(16);
                                curr2AvgLane.m_Signal.MaxValue = curr2AvgLane.m_Signal.DataChunkBuffer.Max();
                                curr2AvgLane.m_Signal.MinValue = curr2AvgLane.m_Signal.DataChunkBuffer.Min();
                                curr2AvgLane.m_Signal.ChunkStartIndex = 0;
                                curr2AvgLane.m_Signal.ChunkEndIndex = curr2AvgLane.m_Signal.RecordLength;
                                curr2AvgLane.UpdateEdgeCrossings(curr2AvgLane.m_Signal.MaxValue, curr2AvgLane.m_Signal.MinValue, 0, curr2AvgLane.m_Signal.RecordLength);
                                List<double> mag2Hi = new List<double>();
                                List<double> mag2Lo = new List<double>();
                                try
                                {
                                    for (int i = 0; i < curr2AvgLane.m_EdgeArray.Count - 1; i++)
                                    {
                                        var Startedge = curr2AvgLane.m_EdgeArray[i];
                                        var Stopedge = curr2AvgLane.m_EdgeArray[i + 1];
                                        double timePeriod = Stopedge.EdgeValue - Startedge.EdgeValue;
                                        int start_Period = (int)(Startedge.EdgeValue + (timePeriod * 0.2));
                                        // Stage 2 for imd2 averages the earlier part of each span,
                                        // 20% to 50%, where imd1 used 50% to 80%. For edges at 40
                                        // and 60 this covers samples 44 to 49.
                                        int stop_Period = (int)(Startedge.EdgeValue + (timePeriod * 0.5));
                                        List<double> modulatedLows = new List<double>();
                                        for (int i2 = start_Period; i2 < stop_Period; i2++)
                                        {
                                            modulatedLows.Add(curr2AvgLane.m_Signal.GetSafeData(i2));
                                        }
                                        if (Startedge.Type == EdgeType.RISING)
                                        {
                                            mag2Hi.Add(modulatedLows.Average());
                                        }
                                        else
                                        {
                                            mag2Lo.Add(modulatedLows.Average());
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                }
                                if (mag2Hi.Count > 0)
                                {
                                    it3 = mag2Hi.Average();
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, $"Curr2 it3 = {it3}");
                                }
                                if (mag2Lo.Count > 0)
                                {
                                    it4 = mag2Lo.Average();
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, $"Curr2 it4 = {it4}");
                                }
                                // imd2 is derived only when both it3 and it4 were measured.
                                // Otherwise it stays -1 and the NA branch below is taken.
                                if ((it3 != -1) && (it4 != -1)) _imd2 = Math.Abs(it3 - it4);
                                if (isCsvReq)
                                {
                                    try
                                    {
                                        using (StreamWriter writer = new StreamWriter(runReferencePath + "\\" + packeName + "CurrImd216AvgMagHi.csv"))
                                        {
                                            foreach (double item in mag2Hi)
                                            {
                                                writer.WriteLine(item);
                                            }
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    try
                                    {
                                        using (StreamWriter writer = new StreamWriter(runReferencePath + "\\" + packeName + "CurrImd216AvgMagLo.csv"))
                                        {
                                            foreach (double item in mag2Lo)
                                            {
                                                writer.WriteLine(item);
                                            }
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                                if (_imd2 != -1)
                                {
                                    if (_imd2 > 0.015) tempTest_imd2.UpdateTestResult(TestResult.Pass_2); else tempTest_imd2.UpdateTestResult(TestResult.Pass1);
                                    tempTest_imd2.UpdateTestDesc("Measured imd2 is " + (_imd2 * 1000).ToString("0.##") + "mA, Limits: > 15mA");
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, string.Format("imd2 = {0}", (_imd2 * 1000)));
                                }
                                else
                                {
                                    tempTest_imd2.UpdateTestResult(TestResult.NA);
                                    tempTest_imd2.UpdateTestDesc("TPT unable to measure imd2");
                                }
                            }
                            else
                            {
                                // With no current samples, both current grades are marked NA with
                                // the same reason. The voltage grade above is not affected.
                                tempTest_imd1.UpdateTestDesc("TPT unable to log Coil Current");
                                tempTest_imd1.UpdateTestResult(TestResult.NA);
                                tempTest_imd2.UpdateTestDesc("TPT unable to log Coil Current");
                                tempTest_imd2.UpdateTestResult(TestResult.NA);
                            }
                            // Only the first metric that reached Pass_2 is attached, checked in
                            // the order Umd1, imd1, imd2. If none did, all three are attached so
                            // that each NA or Pass1 reason can be seen.
                            if (tempTest_Umd1.TestResult == TestResult.Pass_2)
                                tempTest_ss.AddTest(tempTest_Umd1, true);
                            else if (tempTest_imd1.TestResult == TestResult.Pass_2)
                                tempTest_ss.AddTest(tempTest_imd1, true);
                            else if (tempTest_imd2.TestResult == TestResult.Pass_2)
                                tempTest_ss.AddTest(tempTest_imd2, true);
                            else
                            {
                                tempTest_ss.AddTest(tempTest_Umd1, true);
                                tempTest_ss.AddTest(tempTest_imd1, true);
                                tempTest_ss.AddTest(tempTest_imd2, true);
                            }
                            // Each successful call adds one new node. A signal-strength packet
                            // plus five control-error packets therefore add six nodes to the test
                            // case result.
                            testCase.TestResultObject.AddTest(tempTest_ss, true);
                        }
                        catch (Exception ex)
                        {
                            // An exception anywhere in the analysis skips attaching the node, but
                            // the finally block below still builds a CSV row from whatever values
                            // were set.
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
                        }
                    }
                    finally
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "Calculations done for " + packeName + " ");
                    }
                }
                catch (Exception ex)
                {
                    // Catches errors from the steps before the analysis block, such as the mapping
                    // call or creating the folder.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, string.Format("{0} May be Packet {1}", MethodBase.GetCurrentMethod().Name, ex));
                }
            }
            finally
            {
                // Measured values are scaled by 1000 into mA and mV, while -1 is kept unscaled.
                // For example, it1 0.123 becomes 123, and an unmeasured it1 stays -1.
                double cur1 = (it1 == -1) ? -1 : (it1 * 1000);
                double cur2 = (it2 == -1) ? -1 : (it2 * 1000);
                double cur3 = (_imd1 == -1) ? -1 : (_imd1 * 1000);
                double cur4 = (it3 == -1) ? -1 : (it3 * 1000);
                double cur5 = (it4 == -1) ? -1 : (it4 * 1000);
                double cur6 = (_imd2 == -1) ? -1 : (_imd2 * 1000);
                double cur7 = (Ut1 == -1) ? -1 : (Ut1 * 1000);
                double cur8 = (Ut2 == -1) ? -1 : (Ut2 * 1000);
                double cur9 = (_umd1 == -1) ? -1 : (_umd1 * 1000);
                // Column order follows the header written by ValidateSubtest. msgType prints as
                // its enum name, and the trailing \n lets callers join rows by plain
                // concatenation.
                csvData = String.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9}\n", packet.msgType, cur1, cur2, cur3, cur4, cur5, cur6, cur7, cur8, cur9);
            }
            return csvData;
        }

        /// <summary>
        /// Picks control-error packets from the full message stream, at most one per window. A
        /// window opens at an assertion message with control mode 0x0F or 0x1F and closes at one
        /// with 0x03 or 0x13. The first Control_Error inside each window is returned, in stream
        /// order.
        /// </summary>
        public List<QIMsg> cesToConsider(List<iMsg> allMsgList)
        {
            List<QIMsg> retval = new List<QIMsg>();
            List<iMsg> tempList = new List<iMsg>();
            bool ceApproahDetected = false;
            for (int i = 0; i < allMsgList.Count - 1; i++)
            {
                // Only assertion messages of this combined type are checked for a control mode.
                // The cast to AssersionMsg below depends on this type match.
                if (allMsgList[i].msgType == (MsgType)(MsgDecodedEnum.PacketType_AssersionMsg | MsgDecodedEnum.AssertionMsg_CommunMsgs))
                {
                    var assertionMsg = (AssersionMsg)allMsgList[i];
                    var controlMode = assertionMsg.assertionMsgElements.GetMsgElement(MsgDecodedEnum.MsgElement_ControlMode).DecodedVal;
                    // An opening mode seen while a window is already open keeps collecting without
                    // clearing, so the earlier messages stay in the same window.
                    if ((int)controlMode == 0x0F || (int)controlMode == 0x1F)
                    {
                        ceApproahDetected = true;
                    }
                    // A closing mode ends collection, adds the closing message to the window and
                    // flushes it at once, so the next window starts empty.
                    if ((int)controlMode == 0x03 || (int)controlMode == 0x13)
                    {
                        ceApproahDetected = false;
                        tempList.Add(allMsgList[i]);
                        AddControlErrorPacketinList();
                    }

                }
                // The flag is already set when the opening message itself is checked, so that
                // message joins the window. Messages outside any window are never collected.
                if (ceApproahDetected)
                    tempList.Add(allMsgList[i]);
            }
            // Flushes a window still open when the loop ends. For example, [A(0x0F), X, CE1, CE2,
            // A(0x03), A(0x1F), CE3, Y] yields CE1 from the first window and CE3 from the second.
            if (tempList.Count > 0)
                AddControlErrorPacketinList();

            // A local function that shares tempList and retval with the enclosing method. Its
            // finally clears tempList even when the lookup or cast throws, so one window never
            // carries into the next.
            void AddControlErrorPacketinList()
            {
                try
                {
                    var iMsg = tempList.Find(x => x.msgType == MsgType.Control_Error);
                    if (iMsg != null)
                    {
                        // The match comes from a list of iMsg and is cast to QIMsg so that it can
                        // be measured by the extractors.
                        retval.Add((QIMsg)iMsg);
                    }

                }
                catch (Exception ex)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + ex.ToString());
                }
                finally
                {
                    tempList.Clear();
                }
            }

            return retval;
        }

        /// <summary>
        /// Approach-2 validator. It uses the same phase and signal-strength selection as
        /// ValidateSubtest, but picks up to five random control-error packets and measures with
        /// ExtractCsvDataApproach2FPGA. It writes a measurement table and a histogram table to one
        /// CSV named after the test.
        /// </summary>
        public bool ValidateSubtestApproach2FPGA(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retval = false;
            string text = "";
            string histrogramText = "";
            try
            {
                QIPhaseControl phaseToValidate = IdentifyPhaseToValidate(testobj, QiPktData);
                if (phaseToValidate != null)
                {
                    QIPhaseControl SSphaseToValidate = ObjComm.objhelper.GetPreviousQIPhase(QiPktData.QIPhaseControl, Phase_Type.PowerIdentification, phaseToValidate.index);
                    if (SSphaseToValidate != null)
                    {
                        var ssalt1 = SSphaseToValidate.qIMsgs.Find(x => x.msgType == MsgType.Signal_Strength);
                        var ssMsg = ssalt1 ?? QiPktData.qIMsgs.FindAll(x => x.msgType == MsgType.Signal_Strength && x.dStartTime < phaseToValidate.qIMsgs.First().dStartTime).Last();
                        text += ExtractCsvDataApproach2FPGA(ssMsg, "SS", ref histrogramText);

                        // Draws from every Control_Error message in qIMsgs, not from assertion
                        // windows. In offline mode PickRandomPackets may replace the random draw
                        // with packets referenced by a stored result.
                        var controlErrorPackets = PickRandomPackets(QiPktData.qIMsgs.FindAll(x => x.msgType == MsgType.Control_Error), 5);
                        // Fewer than five packets sets the result to NA, but the ones found are
                        // still measured and written below.
                        if (controlErrorPackets.Count < 5)
                        {
                            testobj.UpdateTestResult(TestResult.NA);
                            testobj.UpdateTestDesc("TPT has not logged 5 CE packets");
                        }
                        if (controlErrorPackets.Count > 0)
                        {
                            for (int i = 0; i < controlErrorPackets.Count; i++)
                            {
                                if (i > 4) { break; }
                                text = text + ExtractCsvDataApproach2FPGA(controlErrorPackets[i], $"Control Error {i + 1}", ref histrogramText);
                            }
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.NA);
                            testobj.UpdateTestDesc("TPT didn't logged data for CE packets");
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.NA);
                        testobj.UpdateTestDesc("TPT didn't logged SS packet");
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.NA);
                    testobj.UpdateTestDesc("TPT didn't logged any Power Transfer Phase packets");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            finally
            {
                if (!string.IsNullOrEmpty(text))
                {
                    // The file name comes from testobj.TestName, and an existing file with that
                    // name is overwritten.
                    using (StreamWriter writer = new StreamWriter($"{FWAppObj.FWHost.DirTempreport}\\ReferenceData\\{testobj.TestName}.csv"))
                    {
                        writer.WriteLine("Packet Type,It1 (mA),It2 (mA),Imd1 (mA),It3 (mA),It4 (mA),Imd2 (mA),Ut1 (mV),Ut2 (mV),Umd1 (mV)");
                        writer.WriteLine(text);
                        // histogram data
                        writer.WriteLine();
                        // Together with the line above, four blank lines separate the measurement
                        // table from the histogram table in the same file.
                        writer.WriteLine();
                        writer.WriteLine();
                        writer.WriteLine();
                        // Thirteen columns, matching the fields that GenerateCSVLine writes for
                        // each signal.
                        writer.WriteLine("Packet Type, EdgeLowValue, EdgeHighValue," +
                                    "EdgeHiLoDelta, EdgeMinValue, EdgeMaxValue, EdgeMinMaxDelta," +
                                    " HistLowValue, HistHighValue,HistHiLoDelta, HistMinValue," +
                                    " HistMaxValue, HistMinMaxDelta");

                        // histrogramText holds three lines per measured packet, labelled Current0,
                        // Current1 and Voltage, appended through the ref parameter in
                        // CompileCSVData.
                        writer.WriteLine(histrogramText);
                    }
                }
            }
            return retval;
        }

        /// <summary>
        /// Logged multiple phase sequences in BPP (Load modulation, Identification) and MPP (Power transfer)
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="QiPktData"></param>
        /// <returns></returns>
        private QIPhaseControl IdentifyPhaseToValidate(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // First asks GetMaxPhaseMsgs for a Power phase with Control_Error messages. The
            // identification fallback below runs only when this returns null.
            var retVal = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Power, MsgType.Control_Error);
            try
            {
                if (retVal == null) // Power Transfer Sequence is not logged in main protocol Or DUT is not sending specifed CE values
                {
                    // Lets check for Identificaton Phase
                    QIPhaseControl identificationPhaseSeq = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.NONE, 0);
                    if (identificationPhaseSeq != null)
                    {
                        // Has logged identification sequence, lets verify, whether it sent Identification packet
                        var identificationPkt = identificationPhaseSeq.qIMsgs.Find(x => x.msgType == MsgType.Identification);
                        // Without an Identification packet the result is NA and null is returned,
                        // so the caller's own NA message is written after this one.
                        if (identificationPkt == null)
                        {
                            testobj.UpdateTestResult(TestResult.NA);
                            testobj.UpdateTestDesc(string.Format("{0} is missing in the Identification phase sequence. Verify setup and rerun.", MsgType.Identification));
                        }
                        else
                        {
                            // Looks in the same phase for the response to the Identification
                            // packet, keyed by ExtIdentification_Power_Control_Capability.
                            var respMsg = ObjComm.objhelper.GetQImessageResponse(identificationPhaseSeq.qIMsgs, identificationPkt, MsgDecodedEnum.ExtIdentification_Power_Control_Capability);
                            if (respMsg != null)
                            {
                                // Only an ACK response leads to a second GetMaxPhaseMsgs call, on
                                // the I2C phase with the extra flag set to true. Any other
                                // response, or none, leaves the return value null.
                                if (respMsg.msgType == MsgType.ACK)
                                {
                                    // TX is PPM, getting msgs from Power Transfer phase in i2C sequence
                                    retVal = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.I2C, MsgType.Control_Error, true);
                                }
                                else
                                {
                                    // Logged extended identification with different power control capabilty (00, 10)
                                    // you should be able to see one Control Error
                                    // expecting the results from DUT
                                }
                            }
                            else
                            {
                                // Found extended identification in Power Transfer phase but not in Ping Phase 
                                // expected behavior of TX is it should not send ext identification in Ping phase
                            }
                        }
                    }
                    else
                    {
                        // Identification sequence not found
                        testobj.UpdateTestResult(TestResult.NA);
                        // Without an identification phase the result is NA and null is returned.
                        testobj.UpdateTestDesc("Identification phase sequence was not found. Verify setup and rerun.");
                    }

                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return retVal;
        }

        /// <summary>
        /// Approach-2 measurement for one packet. It takes channels 13 and 16 as the two currents
        /// and channel 15 as voltage from the DMA3 store, already scaled to mA and mV, so the
        /// limits 200 and 15 apply directly. It attaches sub-results the same way ExtractCsvData
        /// does and always returns a row, adding three histogram lines to csvHystogramData.
        /// </summary>
        public string ExtractCsvDataApproach2FPGA(QIMsg packet, string packeName, ref string csvHystogramData)
        {
            QITestResult tempTest_ss = new QITestResult("Evaluate Signal Strength", 1);
            QITestResult tempTest_Umd1 = new QITestResult("Calculate Umd1", 2);
            QITestResult tempTest_imd1 = new QITestResult("Calculate imd1", 3);
            QITestResult tempTest_imd2 = new QITestResult("Calculate imd2", 4);
            string csvData = "";
            double it1 = -1, it2 = -1, _imd1 = -1, it3 = -1, it4 = -1, _imd2 = -1, _umd1 = -1, Ut1 = -1, Ut2 = -1;
            // Each HistogramData starts with the packet label and -1 for every numeric argument,
            // the same "not measured" marker the double values use.
            HistogramData histogramDataForVoltage = new HistogramData(packeName, -1, -1, -1, -1, -1, -1, -1, -1);
            HistogramData histogramDataForCurrent0 = new HistogramData(packeName, -1, -1, -1, -1, -1, -1, -1, -1);
            HistogramData histogramDataForCurrent1 = new HistogramData(packeName, -1, -1, -1, -1, -1, -1, -1, -1);
            try
            {
                try
                {
                    // Same titling rule as in ExtractCsvData, but without the "TD_7_1_1 : "
                    // prefix.
                    if (packet.msgType == MsgType.Control_Error) tempTest_ss = new QITestResult("Evaluate " + packeName + " Packet", 1);
                    ObjComm.objhelper.UpdateTestResultswithMapping(tempTest_ss, packet);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "Calculations for " + packeName + " ");
                    try
                    {
                        try
                        {
                            // The channel-name arguments Ch0, Ch1 and Ch2 only name the dump
                            // files. The decoding of each channel index is done inside
                            // ProcessChannelDataAndGenerateCSV_DMA3.
                            List<double> current0Data = ProcessChannelDataAndGenerateCSV_DMA3(13, packet, "Ch0", packeName);
                            List<double> current1Data = ProcessChannelDataAndGenerateCSV_DMA3(16, packet, "Ch1", packeName);
                            List<double> voltageData = ProcessChannelDataAndGenerateCSV_DMA3(15, packet, "Ch2", packeName);
                            // Voltage is graded first and then both currents. Each call sets its
                            // temporary result nodes and fills its own HistogramData for the
                            // report.
                            VoltageValidation(packeName, tempTest_Umd1, ref _umd1, ref Ut1, ref Ut2, voltageData, ref histogramDataForVoltage);
                            CurrentValidation(packeName, tempTest_imd1, tempTest_imd2, ref it1, ref it2, ref _imd1, ref it3, ref it4, ref _imd2,
                                              current0Data, current1Data, ref histogramDataForCurrent0, ref histogramDataForCurrent1);
                            // The same Pass_2 precedence as in ExtractCsvData: Umd1, then imd1,
                            // then imd2, otherwise all three.
                            if (tempTest_Umd1.TestResult == TestResult.Pass_2)
                                tempTest_ss.AddTest(tempTest_Umd1, true);
                            else if (tempTest_imd1.TestResult == TestResult.Pass_2)
                                tempTest_ss.AddTest(tempTest_imd1, true);
                            else if (tempTest_imd2.TestResult == TestResult.Pass_2)
                                tempTest_ss.AddTest(tempTest_imd2, true);
                            else
                            {
                                tempTest_ss.AddTest(tempTest_Umd1, true);
                                tempTest_ss.AddTest(tempTest_imd1, true);
                                tempTest_ss.AddTest(tempTest_imd2, true);
                            }
                            // Runs only if grading did not throw, so a failed packet still gives a
                            // CSV row but adds no result node.
                            testCase.TestResultObject.AddTest(tempTest_ss, true);
                        }
                        catch (Exception ex)
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
                        }
                    }
                    finally
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "Calculations done for " + packeName + " ");
                    }
                }
                catch (Exception ex)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, string.Format("{0} May be Packet {1}", MethodBase.GetCurrentMethod().Name, ex));
                }
            }
            finally
            {
                // Called in finally so that a measurement row and histogram lines are produced
                // even when the analysis fails. They carry whatever the HistogramData objects hold
                // at that point.
                CompileCSVData(packet, packeName, ref csvHystogramData, ref csvData, histogramDataForVoltage, histogramDataForCurrent0, histogramDataForCurrent1);
            }
            return csvData;
        }

        /// <summary>
        /// Builds the approach-2 measurement row from the edge-window averages (OldEdgeHighValue
        /// and OldEdgeLowValue), not from the histogram levels used for grading. The order is
        /// Current0 high, low and delta, Current1 the same, then voltage, matching the shared
        /// ten-column header.
        /// </summary>
        private void CompileCSVData(QIMsg packet, string packeName, ref string csvHistogram, ref string retVal,
                                    HistogramData histogramDataForVoltage, HistogramData histogramDataForCurrent0,
                                    HistogramData histogramDataForCurrent1)
        {
            try
            {
                retVal += string.Format("{0},", packet.msgType) +

                            string.Format("{0},{1},", histogramDataForCurrent0.OldEdgeHighValue,
                                    histogramDataForCurrent0.OldEdgeLowValue) +
                            string.Format("{0},",
                                    histogramDataForCurrent0.FindDelta(histogramDataForCurrent0.OldEdgeHighValue,
                                            histogramDataForCurrent0.OldEdgeLowValue)) +

                            string.Format("{0},{1},", histogramDataForCurrent1.OldEdgeHighValue,
                                    histogramDataForCurrent1.OldEdgeLowValue) +
                            string.Format("{0},",
                                    histogramDataForCurrent1.FindDelta(histogramDataForCurrent1.OldEdgeHighValue,
                                            histogramDataForCurrent1.OldEdgeLowValue)) +

                            string.Format("{0},{1},", histogramDataForVoltage.OldEdgeHighValue,
                                    histogramDataForVoltage.OldEdgeLowValue) +
                            string.Format("{0}\n",
                                    histogramDataForVoltage.FindDelta(histogramDataForVoltage.OldEdgeHighValue,
                                            histogramDataForVoltage.OldEdgeLowValue));

                // generate csv


                csvHistogram += GenerateCSVLine(packeName, "Current0", histogramDataForCurrent0);
                // Three histogram lines per packet, labelled for example "Control Error 3 -
                // Current1".
                csvHistogram += GenerateCSVLine(packeName, "Current1", histogramDataForCurrent1);
                csvHistogram += GenerateCSVLine(packeName, "Voltage", histogramDataForVoltage);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, $"{MethodBase.GetCurrentMethod().Name} - {ex}");
            }
            return;
        }

        /// <summary>
        /// Returns one thirteen-field histogram line. Low comes before high here, while
        /// CompileCSVData writes high before low. Each delta is FindDelta with the high or max
        /// value first.
        /// </summary>
        private string GenerateCSVLine(string packeName, string label, HistogramData histogramData)
        {
            return packeName + " - " + label + "," +
                            string.Format("{0},{1},", histogramData.OldEdgeLowValue,
                                    histogramData.OldEdgeHighValue) +
                            string.Format("{0},",
                                    histogramData.FindDelta(histogramData.OldEdgeHighValue,
                                            histogramData.OldEdgeLowValue)) +

                            string.Format("{0},{1},", histogramData.OldEdgeMinValue,
                            histogramData.OldEdgeMaxValue) +
                            string.Format("{0},",
                                    histogramData.FindDelta(histogramData.OldEdgeMaxValue,
                            histogramData.OldEdgeMinValue)) +

                            string.Format("{0},{1},", histogramData.NewHistLowValue,
                                    histogramData.NewHistHighValue) +
                            string.Format("{0},",
                                    histogramData.FindDelta(histogramData.NewHistHighValue,
                                            histogramData.NewHistLowValue)) +

                            string.Format("{0},{1},", histogramData.NewHistMinValue,
                                    histogramData.NewHistMaxValue) +
                            string.Format("{0}\n",
                                    histogramData.FindDelta(histogramData.NewHistMaxValue,
                                            histogramData.NewHistMinValue));
        }

        /// <summary>
        /// Runs the imd1 analysis on the first current list and the imd2 analysis on the second,
        /// writing results through the ref parameters. Whether the analyses run depends on the
        /// count of the first list only.
        /// </summary>
        private void CurrentValidation(string packeName, QITestResult tempTest_imd1, QITestResult tempTest_imd2, ref double it1, ref double it2,
                                       ref double _imd1, ref double it3, ref double it4, ref double _imd2, List<double> ConvertedDataCurr,
                                       List<double> ConvertedDataCurr2, ref HistogramData histogramDataCurrent0, ref HistogramData histogramDataCurrent1)
        {
            try
            {
                if (ConvertedDataCurr.Count > 0)
                {
                    List<double> ConvertedDataCurr_1 = new List<double>();
                    // Assigns the same list reference, so no copy of the samples is made.
                    ConvertedDataCurr_1 = ConvertedDataCurr;
                    MethodToGetMagHiLoForImd1(packeName, tempTest_imd1, ref it1, ref it2, ref _imd1, ConvertedDataCurr_1,
                                              ref histogramDataCurrent0, out QISignalLane qISignalLane1, out List<double> magHi, out List<double> magLo);
                    List<double> ConvertedDataCurr_2 = new List<double>();
                    ConvertedDataCurr_2 = ConvertedDataCurr2;
                    qISignalLane1 = new QISignalLane("");
                    // The imd2 step gets a new lane and separate histogram data, so the two
                    // current analyses do not share any filtered signal.
                    MethodToGetMagHiLoForImd2(packeName, tempTest_imd2, ref it3, ref it4, ref _imd2, ConvertedDataCurr_2,
                                              qISignalLane1, ref histogramDataCurrent1, out magHi, out magLo);
                }
                else
                {
                    tempTest_imd1.UpdateTestDesc("TPT unable to log Coil Current");
                    tempTest_imd1.UpdateTestResult(TestResult.NA);
                    tempTest_imd2.UpdateTestDesc("TPT unable to log Coil Current");
                    tempTest_imd2.UpdateTestResult(TestResult.NA);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, $"{MethodBase.GetCurrentMethod().Name}-{ex}");
            }
        }



        /// <summary>
        /// Reduces the first current signal to histogram levels and grades imd1. It filters with an
        /// 8-point moving average, derives high and low levels, crosses edges at those levels and
        /// averages 50% to 80% of every edge span for the histogram table.
        /// </summary>
        private void MethodToGetMagHiLoForImd1(string packeName, QITestResult tempTest_imd1, ref double it1, ref double it2,
                                               ref double _imd1, List<double> Curr, ref HistogramData histogramDataCurrent0,
                                               out QISignalLane qISignalLane1, out List<double> magHi, out List<double> magLo)
        {
            qISignalLane1 = new QISignalLane("");
            magHi = new List<double>();
            magLo = new List<double>();

            try
            {
                qISignalLane1.m_Signal = FWAppObj.FWHost.SignalClassFactory.GetSignalObject();
                qISignalLane1.m_Signal.DataChunkBuffer = Curr.ToArray();
                qISignalLane1.m_Signal.RecordLength = Curr.Count;
                int avgCountCur1 = 8;
                // An 8-point moving average, half the length used in approach 1 and in the imd2
                // analysis.
                qISignalLane1.AddMovingAvgFilter(avgCountCur1);
                qISignalLane1.m_Signal.MaxValue = qISignalLane1.m_Signal.DataChunkBuffer.Max();
                qISignalLane1.m_Signal.MinValue = qISignalLane1.m_Signal.DataChunkBuffer.Min();
                qISignalLane1.m_Signal.ChunkStartIndex = 0;
                qISignalLane1.m_Signal.ChunkEndIndex = qISignalLane1.m_Signal.RecordLength;
                double _volt1LowLevel = 0;
                double _volt1HiLevel = 0;
                // CalculateVHighVLow derives low and high levels from the filtered signal, given
                // its min and max, with the arguments 0 and 500.
                ModuleHelperTPT.CalculateVHighVLow(qISignalLane1.m_Signal, 0, 500,
                            qISignalLane1.m_Signal.MinValue, qISignalLane1.m_Signal.MaxValue,
                            out _volt1LowLevel, out _volt1HiLevel);
                // A level of zero or below falls back to the extreme value. For example, a
                // returned high of 0 with MaxValue 142.5 gives HighValue 142.5.
                qISignalLane1.m_Signal.HighValue = (_volt1HiLevel > 0) ? _volt1HiLevel: qISignalLane1.m_Signal.MaxValue;
                qISignalLane1.m_Signal.LowValue = (_volt1LowLevel > 0) ? _volt1LowLevel: qISignalLane1.m_Signal.MinValue;
                GenerateCSVFile("Current1AfterMovingAvg", packeName, qISignalLane1.m_Signal.DataChunkBuffer.ToList());
                // Edges are crossed at the histogram levels instead of at min and max, so the
                // windows below follow the derived levels.
                qISignalLane1.UpdateEdgeCrossings(qISignalLane1.m_Signal.HighValue, qISignalLane1.m_Signal.LowValue, 0, qISignalLane1.m_Signal.RecordLength);
                // The New* fields record the histogram levels and extremes that are graded. The
                // Old* fields below hold the edge-window statistics that are only reported.
                histogramDataCurrent0.NewHistHighValue = qISignalLane1.m_Signal.HighValue;
                histogramDataCurrent0.NewHistLowValue = qISignalLane1.m_Signal.LowValue;
                histogramDataCurrent0.NewHistMinValue = qISignalLane1.m_Signal.MinValue;
                histogramDataCurrent0.NewHistMaxValue = qISignalLane1.m_Signal.MaxValue;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "HighLowMinMax - PackeName " + packeName + ", " +
                            $"MinValue {qISignalLane1.m_Signal.MinValue}, " +
                            $"MaxValue {qISignalLane1.m_Signal.MaxValue}, " +
                            $"LowValue {qISignalLane1.m_Signal.LowValue}, " +
                            $"HighValue {qISignalLane1.m_Signal.HighValue}");

                for (int i = 0; i < qISignalLane1.m_EdgeArray.Count - 1; i++)
                {
                    var Startedge = qISignalLane1.m_EdgeArray[i];
                    var Stopedge = qISignalLane1.m_EdgeArray[i + 1];
                    double timePeriod = Stopedge.EdgeValue - Startedge.EdgeValue;
                    // For edges at 40 and 60 the window covers samples 50 to 55. A rising start
                    // goes to magHi and a falling start to magLo.
                    int start_Period = (int)(Startedge.EdgeValue + (timePeriod / 2));
                    int stop_Period = (int)(Startedge.EdgeValue + (timePeriod * 0.8));
                    List<double> modulatedLows = new List<double>();
                    for (int i2 = start_Period; i2 < stop_Period; i2++)
                    {
                        modulatedLows.Add(qISignalLane1.m_Signal.GetSafeData(i2));
                    }
                    if (Startedge.Type == EdgeType.RISING)
                    {
                        magHi.Add(modulatedLows.Average());
                    }
                    else
                    {
                        magLo.Add(modulatedLows.Average());
                    }
                }
                // With useHistBasedValues true, the else branch always runs. The edge averages
                // then do not affect grading.
                if (!useHistBasedValues)
                {
                    if (magHi.Count > 0)
                    {
                        it1 = magHi.Average();
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, $"Curr1 it1 = {it1}");
                    }
                    if (magLo.Count > 0)
                    {
                        it2 = magLo.Average();
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, $"Curr1 it2 = {it2}");
                    }
                    if ((it1 != -1) && (it2 != -1)) _imd1 = Math.Abs(it1 - it2);
                }
                else
                {
                    it1 = qISignalLane1.m_Signal.HighValue;
                    it2 = qISignalLane1.m_Signal.LowValue;
                    // For example, HighValue 140 and LowValue 118 give it1 140, it2 118 and imd1
                    // 22.
                    _imd1 = Math.Abs(qISignalLane1.m_Signal.HighValue - qISignalLane1.m_Signal.LowValue);
                }
                // Min and Average on an empty list throw InvalidOperationException. If no rising
                // or no falling edge was found, the matching edge-based histogram fields stay at
                // -1 and grading still runs.
                if (magHi.Count > 0)
                {
                    histogramDataCurrent0.OldEdgeMinValue = magHi.Min();
                    histogramDataCurrent0.OldEdgeMaxValue = magHi.Max();
                }
                if (magLo.Count > 0) histogramDataCurrent0.OldEdgeLowValue = magLo.Average();
                if (magHi.Count > 0) histogramDataCurrent0.OldEdgeHighValue = magHi.Average();

                // Dumps of the high and low window averages, named for example
                // "SS_CurrImd116AvgMagHi.csv". They are written only when the isCsvReq field is
                // true.
                GenerateCSVFile("CurrImd116AvgMagHi", packeName, magHi);
                GenerateCSVFile("CurrImd116AvgMagLo", packeName, magLo);

                if (_imd1 != -1)
                {
                    // Values are already in mA, so the limit is 15 rather than 0.015. 22 gives
                    // Pass_2 and 12 gives Pass1.
                    if (_imd1 > 15) tempTest_imd1.UpdateTestResult(TestResult.Pass_2); else tempTest_imd1.UpdateTestResult(TestResult.Pass1);
                    tempTest_imd1.UpdateTestDesc("Measured imd1 is " + (_imd1).ToString("0.##") + "mA, Limits: > 15mA");
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, string.Format("imd1 = {0}", _imd1));
                }
                else
                {
                    tempTest_imd1.UpdateTestResult(TestResult.NA);
                    tempTest_imd1.UpdateTestDesc("TPT unable to measure imd1");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, $"{MethodBase.GetCurrentMethod().Name}-{ex}");
            }
        }
        /// <summary>
        /// Same procedure as the imd1 analysis applied to the second current signal, with a
        /// 16-point moving average and windows from 20% to 50% of each edge span. It grades imd2
        /// and fills histogramDataCurrent1.
        /// </summary>
        private void MethodToGetMagHiLoForImd2(string packeName, QITestResult tempTest_imd2, ref double it3, ref double it4, ref double _imd2,
                                               List<double> Curr, QISignalLane qISignalLane1, ref HistogramData histogramDataCurrent1,
                                               out List<double> magHi, out List<double> magLo)
        {
            QISignalLane qISignalLane2 = new QISignalLane("");
            magHi = new List<double>();
            magLo = new List<double>();

            try
            {
                qISignalLane2.m_Signal = FWAppObj.FWHost.SignalClassFactory.GetSignalObject();
                qISignalLane2.m_Signal.DataChunkBuffer = Curr.ToArray();
                qISignalLane2.m_Signal.RecordLength = Curr.Count;
                int avgCount = 16;
                // A 16-point moving average, twice the length used for the first current and for
                // voltage in this approach.
                qISignalLane2.AddMovingAvgFilter(avgCount);
                qISignalLane2.m_Signal.MaxValue = qISignalLane2.m_Signal.DataChunkBuffer.Max();
                qISignalLane2.m_Signal.MinValue = qISignalLane2.m_Signal.DataChunkBuffer.Min();
                qISignalLane2.m_Signal.ChunkStartIndex = 0; qISignalLane2.m_Signal.ChunkEndIndex = qISignalLane2.m_Signal.RecordLength;
                double _volt1LowLevel = 0;
                double _volt1HiLevel = 0;
                ModuleHelperTPT.CalculateVHighVLow(qISignalLane2.m_Signal, 0, 500,
                            qISignalLane2.m_Signal.MinValue, qISignalLane2.m_Signal.MaxValue,
                            out _volt1LowLevel, out _volt1HiLevel);
                // The same fallback as for the first current: a level of zero or below is replaced
                // by the filtered max or min.
                qISignalLane2.m_Signal.HighValue = (_volt1HiLevel > 0) ? _volt1HiLevel : qISignalLane2.m_Signal.MaxValue;
                qISignalLane2.m_Signal.LowValue = (_volt1LowLevel > 0) ? _volt1LowLevel: qISignalLane2.m_Signal.MinValue;
                GenerateCSVFile("Current2AfterMovingAvg", packeName, qISignalLane2.m_Signal.DataChunkBuffer.ToList());
                qISignalLane2.UpdateEdgeCrossings(qISignalLane2.m_Signal.HighValue, qISignalLane2.m_Signal.LowValue, 0, qISignalLane2.m_Signal.RecordLength);
                histogramDataCurrent1.NewHistHighValue = qISignalLane2.m_Signal.HighValue;
                histogramDataCurrent1.NewHistLowValue = qISignalLane2.m_Signal.LowValue;
                histogramDataCurrent1.NewHistMinValue = qISignalLane2.m_Signal.MinValue;
                histogramDataCurrent1.NewHistMaxValue = qISignalLane2.m_Signal.MaxValue;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "HighLowMinMax - PackeName " + packeName + ", " +
                            $"MinValue {qISignalLane2.m_Signal.MinValue}, " +
                            $"MaxValue {qISignalLane2.m_Signal.MaxValue}, " +
                            $"LowValue {qISignalLane2.m_Signal.LowValue}, " +
                            $"HighValue {qISignalLane2.m_Signal.HighValue}");

                for (int i = 0; i < qISignalLane2.m_EdgeArray.Count - 1; i++)
                {
                    var Startedge = qISignalLane2.m_EdgeArray[i];
                    var Stopedge = qISignalLane2.m_EdgeArray[i + 1];
                    double timePeriod = Stopedge.EdgeValue - Startedge.EdgeValue;
                    int start_Period = (int)(Startedge.EdgeValue + (timePeriod * 0.2));
                    // For edges at 40 and 60 the window covers samples 44 to 49, the earlier part
                    // of each span.
                    int stop_Period = (int)(Startedge.EdgeValue + (timePeriod * 0.5));
                    List<double> modulatedLows = new List<double>();
                    for (int i2 = start_Period; i2 < stop_Period; i2++)
                    {
                        modulatedLows.Add(qISignalLane2.m_Signal.GetSafeData(i2));
                    }
                    if (Startedge.Type == EdgeType.RISING)
                    {
                        magHi.Add(modulatedLows.Average());
                    }
                    else
                    {
                        magLo.Add(modulatedLows.Average());
                    }
                }
                if (!useHistBasedValues)
                {
                    if (magHi.Count > 0)
                    {
                        it3 = magHi.Average();
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, $"Curr2 it3 = {it3}");
                    }
                    if (magLo.Count > 0)
                    {
                        it4 = magLo.Average();
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, $"Curr2 it4 = {it4}");
                    }
                    if ((it3 != -1) && (it4 != -1)) _imd2 = Math.Abs(it3 - it4);
                }
                else
                {
                    it3 = qISignalLane2.m_Signal.HighValue;
                    it4 = qISignalLane2.m_Signal.LowValue;
                    // The histogram branch always runs here as well. For example, HighValue 150
                    // and LowValue 131 give imd2 19.
                    _imd2 = Math.Abs(qISignalLane2.m_Signal.HighValue - qISignalLane2.m_Signal.LowValue);
                }
                // The Count guards keep Min, Max and Average from throwing on an empty list. A
                // signal with no rising or no falling edge leaves the matching Old* fields at
                // their initial values.
                if (magHi.Count > 0)
                {
                    histogramDataCurrent1.OldEdgeMinValue = magHi.Min();
                    histogramDataCurrent1.OldEdgeMaxValue = magHi.Max();
                }
                if (magLo.Count > 0) histogramDataCurrent1.OldEdgeLowValue = magLo.Average();
                if (magHi.Count > 0) histogramDataCurrent1.OldEdgeHighValue = magHi.Average();

                GenerateCSVFile("CurrImd216AvgMagHi", packeName, magHi);
                GenerateCSVFile("CurrImd216AvgMagLo", packeName, magLo);

                if (_imd2 != -1)
                {
                    // Values are already in mA, so 19 gives Pass_2 and 9 gives Pass1.
                    if (_imd2 > 15) tempTest_imd2.UpdateTestResult(TestResult.Pass_2); else tempTest_imd2.UpdateTestResult(TestResult.Pass1);
                    tempTest_imd2.UpdateTestDesc("Measured imd2 is " + (_imd2).ToString("0.##") + "mA, Limits: > 15mA");
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, string.Format("imd2 = {0}", _imd2));
                }
                else
                {
                    tempTest_imd2.UpdateTestResult(TestResult.NA);
                    tempTest_imd2.UpdateTestDesc("TPT unable to measure imd2");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, $"{MethodBase.GetCurrentMethod().Name}-{ex}");
            }
        }

        /// <summary>
        /// Grades Umd1 for approach 2 once MethodToGetEdgeOfMag has set Ut1, Ut2 and _umd1. An
        /// empty sample list is marked NA without any analysis.
        /// </summary>
        private void VoltageValidation(string packeName, QITestResult tempTest_Umd1,
                                       ref double _umd1, ref double Ut1, ref double Ut2, List<double> ConvertedDataVolt,
                                       ref HistogramData histogramData)
        {
            try
            {
                if (ConvertedDataVolt.Count > 0)
                {
                    List<double> ConvertedDataVolt_1 = new List<double>();
                    ConvertedDataVolt_1 = ConvertedDataVolt;
                    // Passes the class fields isCsvReq and runReferencePath, and the same
                    // HistogramData instance the caller later turns into CSV.
                    MethodToGetEdgeOfMag(packeName, ref _umd1, ref Ut1, ref Ut2, isCsvReq, runReferencePath, ConvertedDataVolt_1,
                                         ref histogramData);
                    if (_umd1 != -1)
                    {
                        // Voltage is already in mV, so the limit is 200. For example, 240 gives
                        // Pass_2 and 180 gives Pass1.
                        if (_umd1 > 200) tempTest_Umd1.UpdateTestResult(TestResult.Pass_2); else tempTest_Umd1.UpdateTestResult(TestResult.Pass1);
                        tempTest_Umd1.UpdateTestDesc("Measured Umd1 is " + (_umd1).ToString("0.##") + "mV, Limit: > 200mV");
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, string.Format("Umd1 = {0}", ((_umd1))));
                    }
                    else
                    {
                        tempTest_Umd1.UpdateTestResult(TestResult.NA);
                        tempTest_Umd1.UpdateTestDesc("TPT unable to measure Umd1");
                    }
                }
                else
                {
                    tempTest_Umd1.UpdateTestDesc("TPT unable to log Coil Voltage");
                    tempTest_Umd1.UpdateTestResult(TestResult.NA);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, $"{MethodBase.GetCurrentMethod().Name}-{ex}");
            }
        }
        /// <summary>
        /// Reduces the voltage samples to histogram levels in the same way as the imd1 analysis: an
        /// 8-point average, a fallback to the extremes, edges crossed at the derived levels, and
        /// windows from 50% to 80% collected for the histogram table.
        /// </summary>
        private void MethodToGetEdgeOfMag(string packeName, ref double _umd1, ref double Ut1, ref double Ut2, bool isCsvReq, string runReferencePath, List<double> mag, ref HistogramData histogramData)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodInfo.GetCurrentMethod().Name + " -Start");
            try
            {
                QISignalLane qISignalLane = new QISignalLane("");
                qISignalLane.m_Signal = FWAppObj.FWHost.SignalClassFactory.GetSignalObject();
                qISignalLane.m_Signal.DataChunkBuffer = mag.ToArray();
                qISignalLane.m_Signal.RecordLength = mag.Count;
                int avgCount = 8;
                qISignalLane.AddMovingAvgFilter(avgCount);
                qISignalLane.m_Signal.MaxValue = qISignalLane.m_Signal.DataChunkBuffer.Max();
                qISignalLane.m_Signal.MinValue = qISignalLane.m_Signal.DataChunkBuffer.Min();
                qISignalLane.m_Signal.ChunkStartIndex = 0;
                qISignalLane.m_Signal.ChunkEndIndex = qISignalLane.m_Signal.RecordLength;
                double _volt1LowLevel = 0;
                double _volt1HiLevel = 0;
                ModuleHelperTPT.CalculateVHighVLow(qISignalLane.m_Signal, 0, 500,
                            qISignalLane.m_Signal.MinValue, qISignalLane.m_Signal.MaxValue,
                            out _volt1LowLevel, out _volt1HiLevel);
                qISignalLane.m_Signal.HighValue = (_volt1HiLevel > 0) ? _volt1HiLevel : qISignalLane.m_Signal.MaxValue;
                // A low level of zero or below falls back to the filtered minimum, so the
                // histogram levels are never zero or below unless MinValue is.
                qISignalLane.m_Signal.LowValue = (_volt1LowLevel > 0) ? _volt1LowLevel: qISignalLane.m_Signal.MinValue;
                GenerateCSVFile("VoltAfterMovingAvg", packeName, qISignalLane.m_Signal.DataChunkBuffer.ToList());
                // Edges are crossed at the histogram levels. The window lists below are built from
                // them and are used only for reporting.
                qISignalLane.UpdateEdgeCrossings(qISignalLane.m_Signal.HighValue, qISignalLane.m_Signal.LowValue, 0, qISignalLane.m_Signal.RecordLength);
                histogramData.NewHistHighValue = qISignalLane.m_Signal.HighValue;
                histogramData.NewHistLowValue = qISignalLane.m_Signal.LowValue;
                histogramData.NewHistMinValue = qISignalLane.m_Signal.MinValue;
                histogramData.NewHistMaxValue = qISignalLane.m_Signal.MaxValue;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "HighLowMinMax - PackeName " + packeName + ", " +
                            $"MinValue {qISignalLane.m_Signal.MinValue}, " +
                            $"MaxValue {qISignalLane.m_Signal.MaxValue}, " +
                            $"LowValue {qISignalLane.m_Signal.LowValue}, " +
                            $"HighValue {qISignalLane.m_Signal.HighValue}");
                List<double> lsHighmag = new List<double>();
                List<double> lsLowmag = new List<double>();

                for (int i = 0; i < qISignalLane.m_EdgeArray.Count - 1; i++)
                {
                    var Startedge = qISignalLane.m_EdgeArray[i];
                    var Stopedge = qISignalLane.m_EdgeArray[i + 1];
                    double timePeriod = Stopedge.EdgeValue - Startedge.EdgeValue;
                    int start_Period = (int)(Startedge.EdgeValue + (timePeriod / 2));
                    // For edges at 40 and 60 the window covers samples 50 to 55, as in the imd1
                    // analysis.
                    int stop_Period = (int)(Startedge.EdgeValue + (timePeriod * 0.8));
                    List<double> modulatedLows = new List<double>();
                    for (int i2 = start_Period; i2 < stop_Period; i2++)
                    {
                        modulatedLows.Add(qISignalLane.m_Signal.GetSafeData(i2));
                    }
                    if (Startedge.Type == EdgeType.RISING)
                    {
                        lsHighmag.Add(modulatedLows.Average());
                    }
                    else
                    {
                        lsLowmag.Add(modulatedLows.Average());
                    }
                }
                if (!useHistBasedValues)
                {
                    if (lsHighmag.Count > 0)
                    {
                        Ut1 = lsHighmag.Average();

                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, $"Volt Ut1 = {Ut1}");
                    }
                    if (lsLowmag.Count > 0)
                    {
                        Ut2 = lsLowmag.Average();
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, $"Volt dLo = {Ut2}");
                    }
                    if ((Ut1 != -1) && (Ut2 != -1)) _umd1 = Math.Abs(Ut1 - Ut2);
                }
                else
                {
                    Ut1 = qISignalLane.m_Signal.HighValue;
                    Ut2 = qISignalLane.m_Signal.LowValue;
                    // The histogram branch always runs. For example, HighValue 1320 and LowValue
                    // 1080 give Ut1 1320, Ut2 1080 and _umd1 240.
                    _umd1 = Math.Abs(qISignalLane.m_Signal.HighValue - qISignalLane.m_Signal.LowValue);
                }
                // Edge-window statistics for the histogram table only: min, max and mean of the
                // high windows, and the mean of the low windows.
                histogramData.OldEdgeMinValue = lsHighmag.Min();
                histogramData.OldEdgeMaxValue = lsHighmag.Max();
                histogramData.OldEdgeLowValue = lsLowmag.Average();
                histogramData.OldEdgeHighValue = lsHighmag.Average();

                GenerateCSVFile("Volt16AvgMagHi", packeName, lsHighmag);
                GenerateCSVFile("Volt16AvgMagLo", packeName, lsLowmag);

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, $"Ut1 {Ut1}, Ut2 {Ut2}, _umd1 {_umd1}");
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, $"{MethodBase.GetCurrentMethod().Name}-{ex}");
            }
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodInfo.GetCurrentMethod().Name + " -Stop");
        }

        /// <summary>
        /// Writes each item on its own line to ReferenceData as "packet_file.csv", replacing any
        /// earlier file. It does this only when the isCsvReq field is true, and any exception is
        /// logged without reaching the caller.
        /// </summary>
        private void GenerateCSVFile<T>(string fileName, string packetName, List<T> dataToWrite)
        {
            try
            {
                if (isCsvReq)
                {
                    using (StreamWriter writer = new StreamWriter(runReferencePath + "\\" + packetName + "_" + fileName + ".csv"))
                    {
                        foreach (T item in dataToWrite)
                        {
                            writer.WriteLine(item);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, $"{MethodBase.GetCurrentMethod().Name}-{ex}");
            }
        }

        /// <summary>
        /// Collects one channel from the DMA3 chunk store for the packet's time window, decodes it
        /// and scales it to the units that approach 2 grades in, and dumps raw and decoded values
        /// to a CSV. Samples gathered before any failure are returned.
        /// </summary>
        private List<double> ProcessChannelDataAndGenerateCSV_DMA3(int channelIndex, QIMsg packet, string channelName, string packeName)
        {
            List<double> lsOrgDecodedData = new List<double>();
            List<int> lsIndex = new List<int>();
            try
            {
                StringBuilder stringBuilder = new StringBuilder();
                var rTDataChunk_MPP_TPT_DMA3 = FWAppObj.FWHost.RTDataManager.RTDataChunk_MPP_TPT_DMA3;
                foreach (var chunk in rTDataChunk_MPP_TPT_DMA3)
                {
                    if (chunk.ChannelInfo.ContainsKey(channelIndex))
                    {
                        var channelTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(chunk.TimeStamp);
                        // As in approach 1, a whole chunk is taken when its converted timestamp
                        // lies within the packet's start and stop times inclusive.
                        if (channelTime >= packet.dStartTime && channelTime <= packet.dStopTime)
                        {
                            for (int i = 0; i < chunk.ChannelInfo[channelIndex].Data.Count; i++)
                            {
                                lsIndex.Add((int)chunk.ChannelInfo[channelIndex].Data[i]);
                                double dTemp = 0;
                                double d = 0;
                                // Channels 13 and 16 are decoded with first argument 56 and
                                // channel 15 with 0. Any other index leaves dTemp at 0 for every
                                // sample.
                                if (channelIndex == 13 || (channelIndex == 16))
                                {
                                    dTemp = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(56, (int)chunk.ChannelInfo[channelIndex].Data[i]);
                                }
                                else if (channelIndex == 15)
                                {
                                    dTemp = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(0, (int)chunk.ChannelInfo[channelIndex].Data[i]);
                                }
                                // Scaling by 1000 puts the values in the mA and mV units that the
                                // limits 15 and 200 compare against.
                                dTemp = dTemp * 1000;
                                if(channelIndex == 13) 
                                {
                                    // Only channel 13 is halved. For example, a decoded 0.030
                                    // becomes 30 and is stored as 15.
                                    d = (dTemp != 0) ? dTemp / 2 : 0;
                                    lsOrgDecodedData.Add(d);
                                }
                                else
                                {
                                    lsOrgDecodedData.Add(dTemp);
                                }
                                // Dump columns are the raw word, the scaled value before halving,
                                // the stored value and the chunk time.
                                if (isCsvReq) stringBuilder.AppendLine(string.Format("{0}, {1}, {2}, {3}", lsIndex.Last(), dTemp, lsOrgDecodedData.Last(), FWAppObj.FWHost.RTDataManager.GetTimeForTicks(chunk.TimeStamp)));
                            }
                        }
                    }
                }
                // The whole dump is passed as a single string item, so it goes out in one
                // WriteLine with its own line breaks.
                GenerateCSVFile(channelName, packeName, new List<string> { stringBuilder.ToString() });
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, $"{MethodBase.GetCurrentMethod()}- {ex}");
            }
            return lsOrgDecodedData;
        }

        /// <summary>
        /// WE will pick 5 CE packets from the list of CE packets received.
        /// </summary>
        /// <param name="lsQiMsg"></param>
        /// <param name="pickNumbers"></param>
        /// <returns></returns>
        private List<QIMsg> PickRandomPackets(List<QIMsg> lsQiMsg, int pickNumbers)
        {
            List<QIMsg> randPackets = new List<QIMsg>();
            try
            {
                Random random = new Random();
                // Shuffles by sorting on one random key per packet and keeps the first
                // pickNumbers. With fewer packets than that, all of them are returned in shuffled
                // order.
                List<QIMsg> randomOrder = lsQiMsg.OrderBy(x => random.Next()).ToList();
                
                randPackets = randomOrder.Take(pickNumbers).ToList();
                // Offline, the random picks can be replaced by packets referenced by a stored
                // waveform result, so an offline run can measure the packets that result
                // referenced.
                if (FWAppObj.FWHost.IsOfflineMode)
                {
                    if (CommonHelper.TestObj_Waveform_Lst != null)
                    {
                        var testCaseDetails = CommonHelper.TestObj_Waveform_Lst;
                        foreach (TestCaseDetails testCaseDetail in testCaseDetails)
                        {
                            if (testCaseDetail.TestResultObject != null)
                            {

                                // Uses entries three to seven of the stored test list, after
                                // skipping the first two. A TestCaseDetails is used only when all
                                // five exist, and a later qualifying one overwrites the picks of
                                // an earlier one.
                                var temp = testCaseDetail.TestResultObject.TestList.Skip(2).Take(5).ToList();
                                if (temp.Count >= 5)
                                {

                                    List<int> lsProtocolIndex = new List<int>();
                                    foreach (var item in temp)
                                    {
                                        lsProtocolIndex.Add(item.ProtCaptureIndex);
                                    }
                                    List<QIMsg> tempPackets = new List<QIMsg>();
                                    for (int i = 0; i < lsProtocolIndex.Count; i++)
                                    {
                                        // An index below -1 stops the replacement and returns the
                                        // current picks at once: the random draw, or the picks of
                                        // an earlier stored entry.
                                        if (lsProtocolIndex[i] < -1)
                                        {
                                            return randPackets;
                                        }
                                        // Matches stored ProtCaptureIndex values against
                                        // GlobalPktIndex of the candidate packets, keeping the
                                        // order of the stored list.
                                        tempPackets.Add(lsQiMsg.Find(x => x.GlobalPktIndex == lsProtocolIndex[i]));
                                    }
                                    randPackets = tempPackets;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, $"{MethodBase.GetCurrentMethod()}- {ex}");
            }

            return randPackets;
        }

        /// <summary>
        /// Status information.
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgElems = new List<StatusMessageElement>();
            // Wait till you receive SS packet in ping phase
            StatusMessageElement statusMessageElem = new StatusMessageElement(
                MsgType.Signal_Strength, false, 1, (MsgDecodedEnum)QIMsg.MsgAssertionBaseVal);
            // Texts shown while waiting in ExecuteTestcase: the received text once the packet is
            // logged, and the other text until then.
            statusMessageElem.strReceivedExpData = @"TPT logged Signal strength packet.";
            statusMessageElem.strNotreceivedExpData = @"TPT yet to log Signal strength packet, please wait until PRx sends Signal strength packet!";
            msgElems.Add(statusMessageElem);

            // Wait till PRx sends CE 
            statusMessageElem = new StatusMessageElement(
                MsgType.Control_Error, false, 2, (MsgDecodedEnum)QIMsg.MsgAssertionBaseVal);
            statusMessageElem.strReceivedExpData = @"TPT logged Control error packet, PRx entered PT phase";
            statusMessageElem.strNotreceivedExpData = @"TPT yet to log Control error packet, please wait until PRx sends Control error packet!";
            msgElems.Add(statusMessageElem);
            // Both elements go into one StatusMessage for waitforvalidMsgs: Signal_Strength with 1
            // and Control_Error with 2 as the third argument.
            return new StatusMessage(msgElems);
        }
    }
}
