/*
 * Measures the coil voltage and coil current swings during a Signal Strength packet and up to five
 * Control Error packets, and grades each swing against a fixed limit. ExecuteTestcase starts the
 * capture, waits for both packet types and stores the decoded messages in qIvalidationhelpers.
 * ValidateTest then picks one of two paths from a property-bag flag. The ValidateSubtest path
 * reads one coil data store and grades in volts and amps; the ValidateSubtestApproach2FPGA path
 * reads three DMA channels scaled by 1000 and grades in millivolts and milliamps. Both paths add
 * one result node per packet to testCase.TestResultObject, write CSV tables under the
 * ReferenceData folder and use -1 for any value that could not be measured.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using System.Reflection;
using System.Text;
using QiDataResultsModel;
using System.IO;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Load_Modulation_Tests
{
    /// <summary>
    /// ExecuteTestcase must run before ValidateTest, because ValidateTest reads only the helper
    /// that ExecuteTestcase adds to qIvalidationhelpers. The fields below are shared by both
    /// validation paths and are set once in the constructor.
    /// </summary>
    public class Load_modulation_41 : TCExecutionAbstract
    {
        /// <summary>
        /// Controls whether GenerateCSVFile writes its files; the constructor sets it to true.
        /// ExtractCsvData declares a local of the same name read from the property bag, so on that
        /// path the local decides and this field does not.
        /// </summary>
        bool isCsvReq = false;
        /// <summary>
        /// Folder that holds every per-test CSV on the FPGA path. Both file name builders combine
        /// it with the test's short id and TestCaseEnum.
        /// </summary>
        string runReferencePath = "";
        /// <summary>
        /// Nothing in this class changes this flag, so the three FPGA measurement methods take
        /// their high and low levels from the signal's HighValue/LowValue rather than from the
        /// averages of edge segments.
        /// </summary>
        bool useHistBasedValues = true;
        /// <summary>
        /// Creating the folder here lets every later StreamWriter on the FPGA path open its file
        /// without checking for the folder first.
        /// </summary>
        public Load_modulation_41()
        {
            // Sets the static phase-check flag on ModuleHelperTPT when the test object is built,
            // so it is already set when ExecuteTestcase starts the capture.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
            isCsvReq = true;
            // ExtractCsvData builds this same path again and checks for the folder itself, so the
            // older path does not depend on this field.
            runReferencePath = FWAppObj.FWHost.DirTempreport + @"\ReferenceData";
            if (!Directory.Exists(runReferencePath))
            {
                Directory.CreateDirectory(runReferencePath);
            }
        }

        /// <summary>
        /// Captures the messages only; it does no grading. The verdict is written later by
        /// ValidateTest onto testCase.TestResultObject, and this method returns the false it starts
        /// with.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool retVal = false;

            // Pairs with Stop_Service at the end of the method. Anything added between the two
            // calls runs while the service is active, including the unselected case, where nothing
            // is captured.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // Starts the capture for the section named CE packet qualification following
                // alignment, using coil type 11C. The arguments are passed as the section enum and
                // coil enum name them.
                ObjComm.startTestCase_V201(SectionID_V201._7_0_CE_PACKET_QUALIFICATION_FOLLOWING_ALIGNMENT, 1, 1, CoilType.CoilType11C);
                // Blocks until the status messages from AddStatusMsgs are satisfied or the
                // ten-minute timing parameter runs out. The current update count lets the wait
                // start from messages that arrive after this point.
                this.ObjComm.waitforvalidMsgs(10, QITimingParameters._10_MinutesDelay, this.ObjComm.iFWmsupdateCount, this.AddStatusMsgs());
                // Only one helper is added, tagged PRIMARY_TEST. Both validation paths read it as
                // qIvalidationhelpers[0] and ignore any further entries.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(this.ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.PRIMARY_TEST, testCase.TestResultObject.TestCoilType));
            }

            // Processing is announced unless a forced stop left no messages. An empty helper list,
            // for example when the test was not selected, counts as no messages.
            if (!CommonHelper.ForceStoptestCase || (this.qIvalidationhelpers.Count > 0 && this.qIvalidationhelpers[0].qIMsgs.Count > 0))
                this.ObjComm.UpdateStatus("Processing the measurement data.\nPlease wait for few minutes ...");

            // Runs whether or not the test was selected, so the service started above is always
            // stopped before the method returns.
            ObjComm.Stop_Service(testCase.TestId, null, false);


            return retVal;
        }


        /// <summary>
        /// Chooses the validation path and turns an empty capture into NotCompleted. Every
        /// exception is logged and swallowed, so the caller always gets false back and reads the
        /// verdict from the result object.
        /// </summary>
        public override bool ValidateTest()
        {
            var retVal = false;

            try
            {

                // The helper list is empty when the test was not selected, because ExecuteTestcase
                // adds a helper only inside its selection check.
                if (qIvalidationhelpers.Count > 0)
                {
                    // When the property is set, the FPGA path runs and grades in mV/mA from the
                    // DMA channels. Otherwise the coil-store path runs and grades in V/A.
                    if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.LoadModulationUsingFPGATPT))
                        ValidateSubtestApproach2FPGA(testCase.TestResultObject, qIvalidationhelpers[0]);
                    else
                        ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);

                    // Writes the result already gathered by the subtests back through
                    // UpdateTestResult, so any handling inside that method also runs for the final
                    // value.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    // With no helper there are no messages to measure, so the test is marked
                    // NotCompleted and given a rerun hint rather than FAIL.
                    testCase.TestResultObject.UpdateTestResult(TestResult.NotCompleted);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            catch (Exception ex)
            {
                // The exception text goes to the screen logger only; the result object keeps
                // whatever state it had reached before the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return retVal;
        }
        /// <summary>
        /// Grades the Signal Strength packet and then up to five Control Error packets on the
        /// coil-store path. Each packet's measurements become one CSV row, and each packet adds its
        /// own result node through ExtractCsvData.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retVal = false;
            string csvData = "";


            try
            {
                // Returns the transfer phase with the most Control Error packets, or a PTN-phase
                // fallback. When it returns null it may already have set NotCompleted on testobj,
                // and the else branch below sets it again.
                QIPhaseControl phaseToValidate = IdentifyPhaseToValidate(testobj, QiPktData);

                if (phaseToValidate != null)
                {
                    // The Signal Strength packet is taken from the Notification phase just before
                    // the chosen phase, so the SS row belongs to the same power-up as the CE rows.
                    QIPhaseControl prvPhase = ObjComm.objhelper.GetPreviousQIPhase(QiPktData.QIPhaseControl, Phase_Type.Notifiation, phaseToValidate.index);
                    if (prvPhase != null)
                    {

                        // Takes the first Signal Strength packet in that phase.
                        QIMsg packet = prvPhase.qIMsgs.Find(x => x.msgType == MsgType.Signal_Strength);
                        // If the notification phase holds no Signal Strength packet, the last one
                        // that starts before the first message of the chosen phase is used
                        // instead.
                        if (packet == null)
                            packet = QiPktData.qIMsgs.FindAll(x => x.msgType == MsgType.Signal_Strength && x.dStartTime < phaseToValidate.qIMsgs.First().dStartTime).Last();

                        // The SS row is built first, so it is always the first data row under the
                        // header when the file is written.
                        csvData += ExtractCsvData(packet, "SS");

                        // Control Error packets on this path come from cesToConsider over every
                        // captured message, not from the chosen phase. That gives one packet per
                        // protocol-error window.
                        List<QIMsg> lstCEPackets = cesToConsider(QiPktData.allmgs);
                        if (lstCEPackets.Count > 0)
                        {
                            for (int i = 0; i < lstCEPackets.Count; i++)
                            {
                                // Caps the rows at five CE packets. For example, seven windows
                                // yield seven candidates, and only the first five, in capture
                                // order, are measured.
                                if (i > 4)
                                {
                                    break;
                                }
                                csvData += ExtractCsvData(lstCEPackets[i], $"Control Error {i + 1}");
                            }
                        }
                        else
                        {
                            // An empty CE list leaves only the SS row in csvData, and the test is
                            // marked NotCompleted with this description.
                            testobj.UpdateTestResult((TestResult.NotCompleted));
                            testobj.UpdateTestDesc("TPT didn't logged data for CE packets", -1);
                        }

                    }
                    else
                    {
                        testobj.UpdateTestResult((TestResult.NotCompleted));
                        testobj.UpdateTestDesc("TPT didn't logged SS packet", -1);
                    }
                }
                else
                {
                    testobj.UpdateTestResult((TestResult.NotCompleted));
                    testobj.UpdateTestDesc("TPT didn't logged any Power Transfer Phase packets", -1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            finally
            {
                // Runs even after an exception, so the rows built before the failure are still
                // saved. Nothing is written when not even the SS row was produced.
                if (!string.IsNullOrEmpty(csvData))
                {
                    // The file name is fixed and StreamWriter overwrites an existing file, so each
                    // run of this path replaces the previous table.
                    using (var streamWriter = new StreamWriter(FWAppObj.FWHost.DirTempreport + @"\ReferenceData\711_Measurements.csv"))
                    {
                        // The column order matches the row that ExtractCsvData builds in its
                        // finally block: three current-1 values, three current-2 values, then
                        // three voltage values.
                        streamWriter.WriteLine("Packet Type,It1 (mA),It2 (mA),Imd1 (mA),It3 (mA),It4 (mA),Imd2 (mA),Ut1 (mV),Ut2 (mV),Umd1 (mV)");
                        streamWriter.WriteLine(csvData);
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Reads the raw coil samples that fall inside the packet's time window and derives Umd1,
        /// imd1 and imd2 by a two-stage edge analysis. It grades them and returns one CSV row, in
        /// which unmeasured values stay at -1.
        /// </summary>
        public string ExtractCsvData(QIMsg packet, string packeName)
        {
            // The integers passed to QITestResult are 1 for the packet node and 2, 3 and 4 for its
            // three child checks.
            int lexpectTime = 1, lhdrTime = 2;

            // This node is titled as a Signal Strength evaluation and is replaced below when the
            // packet is a Control Error.
            QITestResult ptr = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Evaluate Signal Strength", lexpectTime);
            QITestResult tempTest_Umd1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Calculate Umd1", lhdrTime);
            QITestResult tempTest_imd1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Calculate imd1", lhdrTime + 1);
            QITestResult tempTest_imd2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Calculate imd2", lhdrTime + 2);

            string retVal = "";
            // -1 marks a value that could not be measured. The finally block keeps -1 as it is
            // instead of scaling it by 1000.
            double it1 = -1, it2 = -1, _imd1 = -1, it3 = -1, it4 = -1, _imd2 = -1, Ut1 = -1, Ut2 = -1, _umd1 = -1;
            try { 
                StringBuilder sb = new StringBuilder();
                // This local hides the field of the same name, so the raw-sample CSV files on this
                // path follow the WantCoilCurrentVoltageSS_SS property, not the constructor
                // setting.
                bool isCsvReq = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.WantCoilCurrentVoltageSS_SS);
                // Gives CE packets a title such as "Evaluate Control Error 3 Packet" so the five
                // CE nodes can be told apart in the result tree.
                if (packet.msgType == MsgType.Control_Error)
                    ptr = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Evaluate " + packeName + " Packet", lexpectTime);
                // Links the packet node to the captured packet before any measurement, so the node
                // carries the mapping even when later steps fail.
                ObjComm.objhelper.UpdateTestResultswithMapping(ptr, packet, "");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, "Calculations for " + packeName + " ");
                // Rechecks the folder here because this method does not rely on the constructor
                // having created it.
                string refPath = FWAppObj.FWHost.DirTempreport + @"\ReferenceData";
                if (!Directory.Exists(refPath))
                {
                    Directory.CreateDirectory(refPath);
                }
                try
                {

                    //Data captured in RT Data Manager is written into Text file for reference
                    //Voltage storage
                    List<int> rawDataMinsVoltageList = new List<int>();
                    List<int> rawDataMinsCurrent0List = new List<int>();
                    List<double> convertedDataVolt = new List<double>();
                    List<double> convertedDataCurr = new List<double>();
                    double timestamp = 0;

                    try
                    {
                        // Collects channel 0 samples from every chunk whose timestamp lies inside
                        // the packet window. Each chunk is added whole, so the samples keep their
                        // capture order across chunks.
                        foreach (var data in FWAppObj.FWHost.RTDataManager.RTDataStore_Coil)
                        {
                            if (data.ChannelInfo.ContainsKey(0))
                            {
                                timestamp = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(data.TimeStamp);
                                // The window is inclusive at both ends. A chunk stamped exactly at
                                // dStopTime is included, and one stamped just before dStartTime is
                                // not, even if its samples run into the packet.
                                if (timestamp >= packet.dStartTime && timestamp <= packet.dStopTime)
                                {
                                    for (var i = 0; i < data.ChannelInfo[0].Data.Count; i++)
                                    {
                                        rawDataMinsVoltageList.Add(data.ChannelInfo[0].Data[i]);
                                        // The limits further down treat these decoded values as
                                        // volts: 0.2 is printed as "200mV".
                                        convertedDataVolt.Add(FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(0, data.ChannelInfo[0].Data[i]));
                                        if (isCsvReq)
                                            sb.AppendLine(string.Format("{0},{1}, {2}\n", rawDataMinsVoltageList.Last(), convertedDataVolt.Last(), FWAppObj.FWHost.RTDataManager.GetTimeForTicks(data.TimeStamp)));
                                    }
                                }
                            }
                        }

                        if (isCsvReq)
                        {
                            using (var streamWriter = new StreamWriter(refPath + @"\" + packeName + @"_Ch0.csv"))
                            {
                                streamWriter.WriteLine(sb.ToString());
                            }
                        }
                    }
                    catch (Exception) { }

                    //Current1 storage
                    try
                    {
                        // The StringBuilder from the voltage pass is cleared and reused, so the
                        // channel 1 file does not carry the voltage lines.
                        sb.Clear();
                        foreach (var data in FWAppObj.FWHost.RTDataManager.RTDataStore_Coil)
                        {
                            if (data.ChannelInfo.ContainsKey(1))
                            {
                                timestamp = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(data.TimeStamp);
                                if (timestamp >= packet.dStartTime && timestamp <= packet.dStopTime)
                                {
                                    for (var i = 0; i < data.ChannelInfo[1].Data.Count; i++)
                                    {
                                        rawDataMinsCurrent0List.Add(data.ChannelInfo[1].Data[i]);
                                        // Channel 1 samples are decoded with the coil-current
                                        // decoder. The limits below treat the results as amps, for
                                        // example 0.015 printed as "15mA".
                                        convertedDataCurr.Add(FWAppObj.FWHost.RTDataManager.Decode_CoilCurrent_BPP_TPT(data.ChannelInfo[1].Data[i], true));
                                        if (isCsvReq)
                                            sb.AppendLine(string.Format("{0},{1}, {2}", rawDataMinsCurrent0List.Last(), convertedDataCurr.Last(), FWAppObj.FWHost.RTDataManager.GetTimeForTicks(data.TimeStamp)));
                                    }
                                }
                            }
                        }

                        if (isCsvReq)
                        {
                            using (var streamWriter = new StreamWriter(refPath + @"\" + packeName + @"_Ch1.csv"))
                            {
                                streamWriter.WriteLine(sb.ToString());
                            }
                        }
                    }
                    catch (Exception) { }

                    //voltage
                    if (convertedDataVolt.Count > 0)
                    {
                        // First stage: finds edges on the raw voltage using its max and min as
                        // thresholds. It then reduces each rising-to-next-edge segment to one
                        // average, which gives one value per modulation cycle.
                        QISignalLane qISignalLane1 = new QISignalLane("");
                        qISignalLane1.m_Signal = FWAppObj.FWHost.SignalClassFactory.GetSignalObject();
                        qISignalLane1.m_Signal.DataChunkBuffer = convertedDataVolt.ToArray();
                        qISignalLane1.m_Signal.MaxValue = convertedDataVolt.Max();
                        qISignalLane1.m_Signal.MinValue = convertedDataVolt.Min();
                        qISignalLane1.m_Signal.RecordLength = convertedDataVolt.Count;
                        qISignalLane1.m_Signal.ChunkStartIndex = 0;
                        qISignalLane1.m_Signal.ChunkEndIndex = convertedDataVolt.Count;

                        // Edge detection needs MaxValue, MinValue and RecordLength to be set on
                        // the signal before this call, which is why they are assigned just above.
                        qISignalLane1.UpdateEdgeCrossings(qISignalLane1.m_Signal.MaxValue, qISignalLane1.m_Signal.MinValue, 0, qISignalLane1.m_Signal.RecordLength);

                        List<double> magVoltAvg = new List<double>();

                        try
                        {
                            // Stops one short of the last edge because each segment needs a
                            // following edge to end it, so zero or one edge yields no values.
                            for (int i = 0; i < qISignalLane1.m_EdgeArray.Count - 1; i++)
                            {
                                EdgeData startIndex = qISignalLane1.m_EdgeArray[i];
                                if (startIndex.Type == EdgeType.RISING)
                                {
                                    EdgeData endIndex = qISignalLane1.m_EdgeArray[i + 1];
                                    var edgeDif = endIndex.EdgeValue - startIndex.EdgeValue;
                                    // Averages 30% to 50% of the segment. For example, a rising
                                    // edge at 100 and a next edge at 200 average the samples 130
                                    // to 149.
                                    var startIndxMag = (int)(startIndex.EdgeValue + (edgeDif * 0.3));
                                    var endIndxMag = (int)(startIndex.EdgeValue + (edgeDif * 0.5));
                                    List<double> lsToIterate = new List<double>();
                                    for (int j = startIndxMag; j < endIndxMag; j++)
                                    {
                                        lsToIterate.Add(qISignalLane1.m_Signal.GetSafeData(j));
                                    }
                                    // Very short segments can produce an empty window. Skipping
                                    // them keeps Average from throwing on an empty list.
                                    if (lsToIterate.Count > 0)
                                        magVoltAvg.Add(lsToIterate.Average());
                                }
                            }
                        }
                        catch (Exception) { }

                        #region Saving voltage mag data
                        try
                        {
                            if (isCsvReq)
                            {
                                // 3. Write each number to the file on a new line
                                using (var writer = new StreamWriter(refPath + @"\" + packeName + @"VoltMag.csv"))
                                {
                                    foreach (var value in magVoltAvg)
                                    {
                                        writer.WriteLine(value);
                                    }
                                }
                            }
                        }
                        catch (Exception) { }
                        #endregion                        

                        // Second stage: runs the per-cycle averages through a 16-point moving
                        // average and finds edges again. High and low stretches of this smoothed
                        // envelope give Ut1 and Ut2.
                        QISignalLane qISignalLane = new QISignalLane("");
                        qISignalLane.m_Signal = FWAppObj.FWHost.SignalClassFactory.GetSignalObject();

                        qISignalLane.m_Signal.DataChunkBuffer = magVoltAvg.ToArray();
                        qISignalLane.m_Signal.RecordLength = magVoltAvg.Count;
                        // Max and Min are read after the filter, so the thresholds for edge
                        // detection describe the smoothed envelope.
                        qISignalLane.AddMovingAvgFilter(16);
                        qISignalLane.m_Signal.MaxValue = qISignalLane.m_Signal.DataChunkBuffer.Max();
                        qISignalLane.m_Signal.MinValue = qISignalLane.m_Signal.DataChunkBuffer.Min();
                        qISignalLane.m_Signal.ChunkStartIndex = 0;
                        qISignalLane.m_Signal.ChunkEndIndex = qISignalLane.m_Signal.RecordLength;
                        qISignalLane.UpdateEdgeCrossings(qISignalLane.m_Signal.MaxValue, qISignalLane.m_Signal.MinValue, 0, qISignalLane.m_Signal.RecordLength);
                        List<double> magHiMag = new List<double>();
                        List<double> magLoMag = new List<double>();

                        try
                        {
                            // Here both rising and falling segments are used. Each segment is
                            // sorted into the high or low list by the type of the edge that starts
                            // it.
                            for (int i = 0; i < qISignalLane.m_EdgeArray.Count - 1; i++)
                            {
                                EdgeData startIndex = qISignalLane.m_EdgeArray[i];
                                EdgeData endIndex = qISignalLane.m_EdgeArray[i + 1];
                                var edgeDif = endIndex.EdgeValue - startIndex.EdgeValue;
                                // Uses the 50% to 80% part of each segment. For example, edges at
                                // 10 and 30 give indices 20 to 25, which avoids the transition at
                                // both ends.
                                var startIndxMag = (int)(startIndex.EdgeValue + (edgeDif / 2));
                                var endIndxMag = (int)(startIndex.EdgeValue + (edgeDif * 0.8));

                                List<double> lsToIterate = new List<double>();
                                for (var j = startIndxMag; j < endIndxMag; j++)
                                {
                                    lsToIterate.Add(qISignalLane.m_Signal.GetSafeData(j));
                                }

                                // A segment that starts on a rising edge sits at the high level.
                                // Any other start counts as low.
                                if (startIndex.Type == EdgeType.RISING)
                                {
                                    magHiMag.Add(lsToIterate.Average());
                                }
                                else
                                {
                                    magLoMag.Add(lsToIterate.Average());
                                }
                            }
                        }
                        catch (Exception) { }
                        if (magHiMag.Count > 0)
                        {
                            // Ut1 and Ut2 stay at -1 when no high or low segment was found. Umd1
                            // is then also left at -1.
                            Ut1 = magHiMag.Average();
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, string.Format("Volt Ut1 = {0}", Ut1));
                        }
                        if (magLoMag.Count > 0)
                        {
                            Ut2 = magLoMag.Average();
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, string.Format("Volt dLo = {0}", Ut2));
                        }

                        // Umd1 is the absolute gap between the two levels. For example, Ut1 = 1.35
                        // and Ut2 = 1.05 give 0.30.
                        if (Ut1 != -1 && Ut2 != -1)
                            _umd1 = Math.Abs(Ut1 - Ut2);

                        #region Saving voltage mag data
                        try
                        {
                            if (isCsvReq)
                            {
                                // 3. Write each number to the file on a new line
                                using (var writer = new StreamWriter(refPath + @"\" + packeName + @"Volt16AvgMagHi.csv"))
                                {
                                    foreach (var value in magHiMag)
                                    {
                                        writer.WriteLine(value);
                                    }
                                }
                            }
                        }
                        catch (Exception) { }

                        try
                        {
                            if (isCsvReq)
                            {
                                // 3. Write each number to the file on a new line
                                using (var writer = new StreamWriter(refPath + @"\" + packeName + @"Volt16AvgMagLo.csv"))
                                {
                                    foreach (var value in magLoMag)
                                    {
                                        writer.WriteLine(value);
                                    }
                                }
                            }
                        }
                        catch (Exception) { }
                        #endregion

                        // The 0.2 limit applies to volts. With the example above, 0.30 passes, and
                        // the description shows "300mV".
                        if (_umd1 != -1)
                        {
                            //umd1 > 200mV
                            if (_umd1 > 0.2)
                                tempTest_Umd1.UpdateTestResult(TestResult.PASS);
                            else
                                tempTest_Umd1.UpdateTestResult(TestResult.FAIL);
                            // The 0.## format drops trailing zeros, so 0.3 V is printed as "300mV"
                            // and 0.2345 V as "234.5mV".
                            tempTest_Umd1.UpdateTestDesc("Measured Umd1 is " + (_umd1 * 1000).ToString("0.##") + "mV, Limit: > 200mV", -1);
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, string.Format("Umd1 = {0}", _umd1 * 1000));
                        }
                        else
                        {
                            tempTest_Umd1.UpdateTestResult(TestResult.NotCompleted);
                            tempTest_Umd1.UpdateTestDesc("TPT unable to measure Umd1", -1);
                        }
                    }
                    else
                    {
                        // Sample count zero means no coil-store chunk fell inside the packet
                        // window, so the check is NotCompleted rather than FAIL.
                        tempTest_Umd1.UpdateTestDesc("TPT unable to log Coil Voltage", -1);
                        tempTest_Umd1.UpdateTestResult((TestResult.NotCompleted));
                    }

                    //current
                    if (convertedDataCurr.Count > 0)
                    {

                        // First stage for current uses the 50% to 80% window on rising segments
                        // instead of the 30% to 50% used for voltage.
                        QISignalLane qISignalLane1 = new QISignalLane("");
                        qISignalLane1.m_Signal = FWAppObj.FWHost.SignalClassFactory.GetSignalObject();

                        qISignalLane1.m_Signal.DataChunkBuffer = convertedDataCurr.ToArray();
                        qISignalLane1.m_Signal.MaxValue = convertedDataCurr.Max();
                        qISignalLane1.m_Signal.MinValue = convertedDataCurr.Min();
                        qISignalLane1.m_Signal.RecordLength = convertedDataCurr.Count;
                        qISignalLane1.m_Signal.ChunkStartIndex = 0;
                        qISignalLane1.m_Signal.ChunkEndIndex = convertedDataCurr.Count;

                        qISignalLane1.UpdateEdgeCrossings(qISignalLane1.m_Signal.MaxValue, qISignalLane1.m_Signal.MinValue, 0, qISignalLane1.m_Signal.RecordLength);

                        List<double> magCurrAvg = new List<double>();

                        // Unlike the voltage loops, this loop has no catch of its own. An
                        // exception here jumps to the enclosing catch and skips imd2 and the
                        // packet's result node.
                        for (int i = 0; i < qISignalLane1.m_EdgeArray.Count - 1; i++)
                        {
                            EdgeData startIndex = qISignalLane1.m_EdgeArray[i];
                            if (startIndex.Type == EdgeType.RISING)
                            {
                                EdgeData endIndex = qISignalLane1.m_EdgeArray[i + 1];
                                var edgeDif = endIndex.EdgeValue - startIndex.EdgeValue;
                                var startIndxMag = (int)(startIndex.EdgeValue + (edgeDif / 2));
                                var endIndxMag = (int)(startIndex.EdgeValue + (edgeDif * 0.8));

                                List<double> lsToIterate = new List<double>();
                                for (int j = startIndxMag; j < endIndxMag; j++)
                                {
                                    lsToIterate.Add(qISignalLane1.m_Signal.GetSafeData(j));
                                }
                                if (lsToIterate.Count > 0)
                                    magCurrAvg.Add(lsToIterate.Average());
                            }
                        }

                        #region Saving Current1 mag data
                        try
                        {
                            if (isCsvReq)
                            {
                                // 3. Write each number to the file on a new line
                                using (var writer = new StreamWriter(refPath + @"\" + packeName + @"CurrImd1Mag.csv"))
                                {
                                    foreach (var value in magCurrAvg)
                                    {
                                        writer.WriteLine(value);
                                    }
                                }
                            }
                        }
                        catch (Exception) { }
                        #endregion

                        QISignalLane qISignalLane = new QISignalLane("");
                        qISignalLane.m_Signal = FWAppObj.FWHost.SignalClassFactory.GetSignalObject();

                        // Second stage for imd1: the per-cycle current averages are smoothed with
                        // 16 points, and their high and low stretches are averaged over 50% to 80%
                        // of each segment.
                        qISignalLane.m_Signal.DataChunkBuffer = magCurrAvg.ToArray();
                        qISignalLane.m_Signal.RecordLength = magCurrAvg.Count;
                        qISignalLane.AddMovingAvgFilter(16);
                        qISignalLane.m_Signal.MaxValue = qISignalLane.m_Signal.DataChunkBuffer.Max();
                        qISignalLane.m_Signal.MinValue = qISignalLane.m_Signal.DataChunkBuffer.Min();
                        qISignalLane.m_Signal.ChunkStartIndex = 0;
                        qISignalLane.m_Signal.ChunkEndIndex = qISignalLane.m_Signal.RecordLength;
                        qISignalLane.UpdateEdgeCrossings(qISignalLane.m_Signal.MaxValue, qISignalLane.m_Signal.MinValue, 0, qISignalLane.m_Signal.RecordLength);
                        List<double> magHiMag = new List<double>();
                        List<double> magLoMag = new List<double>();

                        try
                        {
                            for (int i = 0; i < qISignalLane.m_EdgeArray.Count - 1; i++)
                            {
                                EdgeData startIndex = qISignalLane.m_EdgeArray[i];
                                EdgeData endIndex = qISignalLane.m_EdgeArray[i + 1];
                                var edgeDif = endIndex.EdgeValue - startIndex.EdgeValue;
                                var startIndxMag = (int)(startIndex.EdgeValue + (edgeDif / 2));
                                var endIndxMag = (int)(startIndex.EdgeValue + (edgeDif * 0.8));

                                List<double> lsToIterate = new List<double>();
                                for (var j = startIndxMag; j < endIndxMag; j++)
                                {
                                    lsToIterate.Add(qISignalLane.m_Signal.GetSafeData(j));
                                }

                                if (startIndex.Type == EdgeType.RISING)
                                {
                                    magHiMag.Add(lsToIterate.Average());
                                }
                                else
                                {
                                    magLoMag.Add(lsToIterate.Average());
                                }
                            }
                        }
                        catch (Exception) { }
                        if (magHiMag.Count > 0)
                        {
                            it1 = magHiMag.Average();
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, string.Format("Curr1 it1 = {0}", it1));
                        }
                        if (magLoMag.Count > 0)
                        {
                            it2 = magLoMag.Average();
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, string.Format("Curr1 it2 = {0}", it2));
                        }
                        // imd1 = |it1 - it2|. For example, 0.120 A high and 0.095 A low give 0.025
                        // A.
                        if (it1 != -1 && it2 != -1)
                            _imd1 = Math.Abs(it1 - it2);
                        #region Saving Current1 mag data
                        try
                        {
                            if (isCsvReq)
                            {
                                // 3. Write each number to the file on a new line
                                using (var writer = new StreamWriter(refPath + @"\" + packeName + @"CurrImd116AvgMagHi.csv"))
                                {
                                    foreach (var value in magHiMag)
                                    {
                                        writer.WriteLine(value);
                                    }
                                }
                            }
                        }
                        catch (Exception) { }

                        try
                        {
                            if (isCsvReq)
                            {
                                using (var writer = new StreamWriter(refPath + @"\" + packeName + @"CurrImd116AvgMagLo.csv"))
                                {
                                    foreach (var value in magLoMag)
                                    {
                                        writer.WriteLine(value);
                                    }
                                }
                            }
                        }
                        catch (Exception) { }
                        #endregion
                        // imd1 is graded only when both levels were found. If either is missing,
                        // the check is NotCompleted.
                        if (_imd1 != -1)
                        {
                            //imd1 > 15mA
                            if (_imd1 > 0.015)
                                tempTest_imd1.UpdateTestResult(TestResult.PASS);
                            else
                                tempTest_imd1.UpdateTestResult(TestResult.FAIL);
                            // With the example above, 0.025 A is greater than 0.015 and passes,
                            // and the description reads "25mA".
                            tempTest_imd1.UpdateTestDesc("Measured imd1 is " + (_imd1 * 1000).ToString("0.##") + "mA, Limits: > 15mA", -1);
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, string.Format("imd1 = {0}", _imd1 * 1000));
                        }
                        else
                        {
                            tempTest_imd1.UpdateTestResult(TestResult.NotCompleted);
                            tempTest_imd1.UpdateTestDesc("TPT unable to measure imd1", -1);
                        }

                        //current 0.5
                        qISignalLane = new QISignalLane("");
                        // imd2 restarts from the raw current samples instead of reusing the imd1
                        // lanes, because its second stage samples a different part of each
                        // segment.
                        qISignalLane.m_Signal = FWAppObj.FWHost.SignalClassFactory.GetSignalObject();

                        qISignalLane.m_Signal.DataChunkBuffer = convertedDataCurr.ToArray();
                        qISignalLane.m_Signal.MaxValue = convertedDataCurr.Max();
                        qISignalLane.m_Signal.MinValue = convertedDataCurr.Min();
                        qISignalLane.m_Signal.RecordLength = convertedDataCurr.Count;
                        qISignalLane.m_Signal.ChunkStartIndex = 0;
                        qISignalLane.m_Signal.ChunkEndIndex = convertedDataCurr.Count;

                        qISignalLane.UpdateEdgeCrossings(qISignalLane.m_Signal.MaxValue, qISignalLane.m_Signal.MinValue, 0, qISignalLane.m_Signal.RecordLength);
                        magCurrAvg = new List<double>();
                        for (int i = 0; i < qISignalLane.m_EdgeArray.Count - 1; i++)
                        {
                            EdgeData startIndex = qISignalLane.m_EdgeArray[i];
                            if (startIndex.Type == EdgeType.RISING)
                            {
                                EdgeData endIndex = qISignalLane.m_EdgeArray[i + 1];
                                var edgeDif = endIndex.EdgeValue - startIndex.EdgeValue;
                                // This first-stage window is the same 50% to 80% used for imd1, so
                                // magCurrAvg is rebuilt with the same values. Only the second
                                // stage differs.
                                var startIndxMag = (int)(startIndex.EdgeValue + (edgeDif * 0.5));
                                var endIndxMag = (int)(startIndex.EdgeValue + (edgeDif * 0.8));

                                List<double> lsToIterate = new List<double>();
                                for (int j = startIndxMag; j < endIndxMag; j++)
                                {
                                    lsToIterate.Add(qISignalLane.m_Signal.GetSafeData(j));
                                }
                                if (lsToIterate.Count > 0)
                                    magCurrAvg.Add(lsToIterate.Average());
                            }
                        }

                        #region Saving Current1 mag data
                        try
                        {
                            if (isCsvReq)
                            {
                                // 3. Write each number to the file on a new line
                                using (var writer = new StreamWriter(refPath + @"\" + packeName + @"CurrImd2Mag.csv"))
                                {
                                    foreach (var value in magCurrAvg)
                                    {
                                        writer.WriteLine(value);
                                    }
                                }
                            }
                        }
                        catch (Exception) { }
                        #endregion

                        qISignalLane = new QISignalLane("");
                        qISignalLane.m_Signal = FWAppObj.FWHost.SignalClassFactory.GetSignalObject();

                        qISignalLane.m_Signal.DataChunkBuffer = magCurrAvg.ToArray();
                        qISignalLane.m_Signal.RecordLength = magCurrAvg.Count;
                        qISignalLane.AddMovingAvgFilter(16);
                        qISignalLane.m_Signal.MaxValue = qISignalLane.m_Signal.DataChunkBuffer.Max();
                        qISignalLane.m_Signal.MinValue = qISignalLane.m_Signal.DataChunkBuffer.Min();
                        qISignalLane.m_Signal.ChunkStartIndex = 0;
                        qISignalLane.m_Signal.ChunkEndIndex = qISignalLane.m_Signal.RecordLength;
                        qISignalLane.UpdateEdgeCrossings(qISignalLane.m_Signal.MaxValue, qISignalLane.m_Signal.MinValue, 0, qISignalLane.m_Signal.RecordLength);
                        magHiMag = new List<double>();
                        magLoMag = new List<double>();

                        try
                        {
                            for (int i = 0; i < qISignalLane.m_EdgeArray.Count - 1; i++)
                            {
                                EdgeData startIndex = qISignalLane.m_EdgeArray[i];
                                EdgeData endIndex = qISignalLane.m_EdgeArray[i + 1];
                                var edgeDif = endIndex.EdgeValue - startIndex.EdgeValue;
                                // imd2 averages 20% to 50% of each envelope segment, the earlier
                                // part of each level. For example, edges at 10 and 30 give indices
                                // 14 to 19.
                                var startIndxMag = (int)(startIndex.EdgeValue + (edgeDif * 0.2));
                                var endIndxMag = (int)(startIndex.EdgeValue + (edgeDif * 0.5));

                                List<double> lsToIterate = new List<double>();
                                for (var j = startIndxMag; j < endIndxMag; j++)
                                {
                                    lsToIterate.Add(qISignalLane.m_Signal.GetSafeData(j));
                                }

                                if (startIndex.Type == EdgeType.RISING)
                                {
                                    magHiMag.Add(lsToIterate.Average());
                                }
                                else
                                {
                                    magLoMag.Add(lsToIterate.Average());
                                }
                            }
                        }
                        catch (Exception) { }
                        if (magHiMag.Count > 0)
                        {
                            it3 = magHiMag.Average();
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, string.Format("Curr2 it3 = {0}", it3));
                        }
                        if (magLoMag.Count > 0)
                        {
                            it4 = magLoMag.Average();
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, string.Format("Curr2 it4 = {0}", it4));
                        }
                        // Same rule as imd1: both it3 and it4 must be found, or imd2 stays at -1.
                        if (it3 != -1 && it4 != -1)
                            _imd2 = Math.Abs(it3 - it4);

                        #region Saving Current1 mag data
                        try
                        {
                            if (isCsvReq)
                            {
                                // 3. Write each number to the file on a new line
                                using (var writer = new StreamWriter(refPath + @"\" + packeName + @"CurrImd216AvgMagHi.csv"))
                                {
                                    foreach (var value in magHiMag)
                                    {
                                        writer.WriteLine(value);
                                    }
                                }
                            }
                        }
                        catch (Exception) { }

                        try
                        {
                            if (isCsvReq)
                            {
                                // 3. Write each number to the file on a new line
                                using (var writer = new StreamWriter(refPath + @"\" + packeName + @"CurrImd216AvgMagLo.csv"))
                                {
                                    foreach (var value in magLoMag)
                                    {
                                        writer.WriteLine(value);
                                    }
                                }
                            }
                        }
                        catch (Exception) { }
                        #endregion

                        // imd2 uses the same 0.015 A limit and the same wording as imd1.
                        if (_imd2 != -1)
                        {
                            //imd2 > 15mA
                            if (_imd2 > 0.015)
                                tempTest_imd2.UpdateTestResult(TestResult.PASS);
                            else
                                tempTest_imd2.UpdateTestResult(TestResult.FAIL);
                            tempTest_imd2.UpdateTestDesc("Measured imd2 is " + (_imd2 * 1000).ToString("0.##") + "mA, Limits: > 15mA", -1);
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, string.Format("imd2 = {0}", _imd2 * 1000));
                        }
                        else
                        {
                            tempTest_imd2.UpdateTestResult(TestResult.NotCompleted);
                            tempTest_imd2.UpdateTestDesc("TPT unable to measure imd2", -1);
                        }

                    }
                    else
                    {
                        // One empty current capture makes both current checks NotCompleted, since
                        // both are derived from the same channel.
                        tempTest_imd1.UpdateTestDesc("TPT unable to log Coil Current", -1);
                        tempTest_imd1.UpdateTestResult((TestResult.NotCompleted));
                        tempTest_imd2.UpdateTestDesc("TPT unable to log Coil Current", -1);
                        tempTest_imd2.UpdateTestResult((TestResult.NotCompleted));
                    }

                    // Only the first failing check is attached, in the order imd2, imd1, Umd1. If
                    // none failed, including when some are NotCompleted, all three are attached in
                    // the order Umd1, imd1, imd2.
                    if (tempTest_imd2.TestResult == TestResult.FAIL)
                        ptr.AddTest(tempTest_imd2, true);
                    else if (tempTest_imd1.TestResult == TestResult.FAIL)
                        ptr.AddTest(tempTest_imd1, true);
                    else if (tempTest_Umd1.TestResult == TestResult.FAIL)
                        ptr.AddTest(tempTest_Umd1, true);
                    else
                    {
                        ptr.AddTest(tempTest_Umd1, true);
                        ptr.AddTest(tempTest_imd1, true);
                        ptr.AddTest(tempTest_imd2, true);
                    }
                    // Each call adds its own packet node, so the SS call and five CE calls add six
                    // nodes.
                    testCase.TestResultObject.AddTest(ptr, true);
                }
                catch (Exception ex)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
                }
                finally
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, "Calculations done for " + packeName + " ");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, string.Format("{0} May be Packet {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            finally
            {
                // Converts to mA/mV for the CSV while keeping -1 as it is. For example, 0.025
                // becomes 25, and -1 stays -1 rather than becoming -1000.
                var it1Value = it1 == -1 ? -1 : it1 * 1000;
                var it2Value = it2 == -1 ? -1 : it2 * 1000;
                var _imd1Value = _imd1 == -1 ? -1 : _imd1 * 1000;
                var it3Value = it3 == -1 ? -1 : it3 * 1000;
                var it4Value = it4 == -1 ? -1 : it4 * 1000;
                var _imd2Value = _imd2 == -1 ? -1 : _imd2 * 1000;
                var Ut1Value = Ut1 == -1 ? -1 : Ut1 * 1000;
                var Ut2Value = Ut2 == -1 ? -1 : Ut2 * 1000;
                var _umd1Value = _umd1 == -1 ? -1 : _umd1 * 1000;
                // The row ends with a newline. After the SS row and five CE rows, csvData holds
                // six lines in the header's column order.
                retVal = $"{packet.msgType},{it1Value},{it2Value},{_imd1Value},{it3Value},{it4Value},{_imd2Value},{Ut1Value},{Ut2Value},{_umd1Value}\n";
            }
            return retVal;
        }
        /// <summary>
        /// Groups the messages into windows that each open at a protocol-error assertion with
        /// reason 15 or 31 and close at one with reason 3 or 19. It returns the first Control Error
        /// packet in each window, in capture order.
        /// </summary>
        public List<QIMsg> cesToConsider(List<iMsg> allMsgList)
        {
            List<QIMsg> retval = new List<QIMsg>();
            List<iMsg> tempList = new List<iMsg>();
            bool iLogPktToConsider = false;
            // The loop stops before the last message, so a final message is never examined or
            // added to a window.
            for (int i = 0; i < allMsgList.Count - 1; i++)
            {
                if ((int)allMsgList[i].msgType == (int)MsgType.PCH_Protocol_Error_AssertionMsg)
                {
                    AssersionMsg assertionMsg = (AssersionMsg)allMsgList[i];
                    // The reason is read from the decoded ProtocolErrReasonNotificationPkt element
                    // of the assertion message.
                    var reason = (int)assertionMsg.assertionMsgElements.GetMsgElement(MsgDecodedEnum.ProtocolErrReasonNotificationPkt).DecodedVal;
                    // The opening assertion itself joins the window, because the flag is already
                    // true when the add below runs.
                    if (reason == 15 || reason == 31)
                        iLogPktToConsider = true;
                    // The closing assertion is added here and not again below, because the flag is
                    // cleared first. For example, [A15, CE1, CE2, A3] forms one window, and CE1 is
                    // returned.
                    if (reason == 3 || reason == 19)
                    {
                        iLogPktToConsider = false;
                        tempList.Add(allMsgList[i]);
                        FilterCEPackets(ref tempList, ref retval);

                    }
                }
                // Once a window is open, every message is collected until a closing reason
                // appears. A second opening reason inside an open window just keeps it open.
                if (iLogPktToConsider)
                    tempList.Add(allMsgList[i]);
            }
            // A window that opened but never closed is still processed, so its first Control Error
            // is kept as well.
            if (tempList.Count > 0)
                FilterCEPackets(ref tempList, ref retval);
            return retval;
        }

        /// <summary>
        /// Appends the first Control Error found in tempList to retval and always empties tempList,
        /// so the next window starts fresh even if the cast fails.
        /// </summary>
        private static void FilterCEPackets(ref List<iMsg> tempList, ref List<QIMsg> retval)
        {
            try
            {
                // Only the first Control Error of a window is used, so a window with CE1 and CE2
                // contributes CE1 only.
                iMsg cePacket = tempList.Find(x => x.msgType == MsgType.Control_Error);
                if (cePacket != null)
                {
                    retval.Add((QIMsg)cePacket);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, MethodBase.GetCurrentMethod().Name + ex?.ToString());
            }
            finally
            {
                // Runs in finally, so the window is cleared even after a logged exception.
                tempList.Clear();
            }
        }

        /// <summary>
        /// FPGA counterpart of ValidateSubtest. It measures the SS packet and five randomly picked
        /// CE packets from the DMA channels and writes two tables to one file: measurement rows,
        /// and edge/histogram statistics rows.
        /// </summary>
        public bool ValidateSubtestApproach2FPGA(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retVal = false;
            string csvData = "";
            // Collects the second table, three lines per packet for Current0, Current1 and
            // Voltage, filled through the ref parameter of ExtractCsvDataApproach2FPGA.
            string csvDataFillup = "";

            try
            {
                QIPhaseControl phaseToValidate = IdentifyPhaseToValidate(testobj, QiPktData);

                if (phaseToValidate != null)
                {
                    QIPhaseControl prvPhase = ObjComm.objhelper.GetPreviousQIPhase(QiPktData.QIPhaseControl, Phase_Type.Notifiation, phaseToValidate.index);
                    if (prvPhase != null)
                    {

                        QIMsg packet = prvPhase.qIMsgs.Find(x => x.msgType == MsgType.Signal_Strength);
                        if (packet == null)
                            packet = QiPktData.qIMsgs.FindAll(x => x.msgType == MsgType.Signal_Strength && x.dStartTime < phaseToValidate.qIMsgs.First().dStartTime).Last();

                        csvData += ExtractCsvDataApproach2FPGA(packet, "SS", ref csvDataFillup);

                        List<QIMsg> lstCEPackets = new List<QIMsg>();
                        // CE packets here come from the helper's decoded packets, shuffled and cut
                        // to five. Offline mode can replace the pick with stored packet indexes,
                        // as PickRandomPackets explains.
                        lstCEPackets = PickRandomPackets(QiPktData.qIMsgs.FindAll(x => x.msgType == MsgType.Control_Error), 5);
                        // With fewer than five CE packets, the test is marked NotCompleted but the
                        // packets found are still measured and reported.
                        if (lstCEPackets.Count < 5)
                        {
                            testobj.UpdateTestResult((TestResult.NotCompleted));
                            testobj.UpdateTestDesc("TPT has not logged 5 CE packets", -1);
                        }
                        // The else branch of this check overwrites the fewer-than-five description
                        // when no CE packet exists at all.
                        if (lstCEPackets.Count > 0)
                        {
                            for (int i = 0; i < lstCEPackets.Count; i++)
                            {
                                if (i > 4)
                                {
                                    break;
                                }
                                csvData += ExtractCsvDataApproach2FPGA(lstCEPackets[i], $"Control Error {i + 1}", ref csvDataFillup);
                            }
                        }
                        else
                        {
                            testobj.UpdateTestResult((TestResult.NotCompleted));
                            testobj.UpdateTestDesc("TPT didn't logged data for CE packets", -1);
                        }

                    }
                    else
                    {
                        testobj.UpdateTestResult((TestResult.NotCompleted));
                        testobj.UpdateTestDesc("TPT didn't logged SS packet", -1);
                    }
                }
                else
                {
                    testobj.UpdateTestResult((TestResult.NotCompleted));
                    testobj.UpdateTestDesc("TPT didn't logged any Power Transfer Phase packets", -1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            finally
            {
                if (!string.IsNullOrEmpty(csvData))
                {
                    // The name is built from the test's short id and TestCaseEnum. If testCase or
                    // the spec details are null, the ?. operators give an empty part rather than
                    // throwing.
                    string referenceMeasurementFile = Path.Combine(runReferencePath, this.testCase?.TestDetailsfromSpecVersion?._ShortIDtoSave + "_" + this.testCase?.TestCaseEnum.ToString() + ".csv");
                    using (var streamWriter = new StreamWriter(referenceMeasurementFile))
                    {
                        streamWriter.WriteLine("Packet Type,It1 (mA),It2 (mA),Imd1 (mA),It3 (mA),It4 (mA),Imd2 (mA),Ut1 (mV),Ut2 (mV),Umd1 (mV)");
                        streamWriter.WriteLine(csvData);
                        // The four blank lines separate the measurement table from the statistics
                        // table that follows.
                        streamWriter.WriteLine();
                        streamWriter.WriteLine();
                        streamWriter.WriteLine();
                        streamWriter.WriteLine();
                        // Each statistics column pair is followed by a delta that FindDelta
                        // computes from the high or max value and the low or min value. This
                        // matches the argument order in GenerateCSVLine.
                        streamWriter.WriteLine("Packet Type, EdgeLowValue, EdgeHighValue,EdgeHiLoDelta, EdgeMinValue, EdgeMaxValue, EdgeMinMaxDelta, HistLowValue, HistHighValue,HistHiLoDelta, HistMinValue, HistMaxValue, HistMinMaxDelta");
                        streamWriter.WriteLine(csvDataFillup);
                    }
                }
            }
            return retVal;
        }
        /// <summary>
        /// Selects the phase whose Control Error packets will be measured. It first tries the Power
        /// Transfer phase with the most CE packets and falls back to the PTN phase only when the
        /// identification response is a PTN notification.
        /// </summary>
        private QIPhaseControl IdentifyPhaseToValidate(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // The last argument is false here and true in the PTN fallback. It is passed as the
            // helper's signature defines it.
            QIPhaseControl phaseToValidate = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Power_transfer_Phase, MsgType.Control_Error, false);

            try
            {
                if (phaseToValidate == null)
                {
                    // This lookup runs only when no power transfer phase was found. A missing
                    // Identification phase or packet marks NotCompleted with its own description.
                    var idenPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.RESERVED_0x00, 0);
                    if (idenPhase != null)
                    {
                        var idenPkt = idenPhase.qIMsgs.Find(x => x.msgType == MsgType.Identification);
                        if (idenPkt == null)
                        {
                            testobj.UpdateTestResult(TestResult.NotCompleted);
                            testobj.UpdateTestDesc($"{MsgType.Identification} is missing in the Identification phase sequence. Verify setup and rerun.", -1);
                        }
                        else
                        {
                            var idRespPkt = ObjComm.objhelper.GetQImessageResponse(idenPhase.qIMsgs, idenPkt, MsgDecodedEnum.BasicIdRsp);

                            if (idRespPkt != null)
                            {
                                // The two types are compared as integers. Any other response type
                                // leaves phaseToValidate null, and the caller reports that no
                                // Power Transfer Phase packets were logged.
                                if ((int)idRespPkt.msgType == (int)MsgType.PTN_PowerTransfer_NotificationMsg)
                                {
                                    phaseToValidate = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.PTN, MsgType.Control_Error, true);
                                }
                            }
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.NotCompleted);
                        testobj.UpdateTestDesc("Identification phase sequence was not found. Verify setup and rerun.", -1);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return phaseToValidate;
        }
        /// <summary>
        /// FPGA-path measurement for one packet. It reads three DMA channels, delegates voltage and
        /// current grading to the helpers, attaches the result node, and always appends one
        /// measurement row and three statistics lines through CompileCSVData.
        /// </summary>
        public string ExtractCsvDataApproach2FPGA(QIMsg packet, string packeName, ref string csvHystogramData)
        {
            int lexpectTime = 1, lhdrTime = 2;

            // These titles carry no test-id prefix, unlike the titles on the coil-store path.
            QITestResult ptr = new QITestResult("Evaluate Signal Strength", lexpectTime);
            QITestResult tempTest_Umd1 = new QITestResult("Calculate Umd1", lhdrTime);
            QITestResult tempTest_imd1 = new QITestResult("Calculate imd1", lhdrTime + 1);
            QITestResult tempTest_imd2 = new QITestResult("Calculate imd2", lhdrTime + 2);

            string retVal = "";
            double it1 = -1, it2 = -1, _imd1 = -1, it3 = -1, it4 = -1, _imd2 = -1, Ut1 = -1, Ut2 = -1, _umd1 = -1;

            // Start values for the statistics objects, so CompileCSVData has a complete object to
            // print even if the channel reads throw.
            HistogramData histogramDataForVoltage = new HistogramData(packeName, -1, -1, -1, -1, -1, -1, -1, -1);
            HistogramData histogramDataForCurrent0 = new HistogramData(packeName, -1, -1, -1, -1, -1, -1, -1, -1);
            HistogramData histogramDataForCurrent1 = new HistogramData(packeName, -1, -1, -1, -1, -1, -1, -1, -1);

            try
            {
                if (packet.msgType == MsgType.Control_Error)
                    ptr = new QITestResult("Evaluate " + packeName + " Packet", lexpectTime);
                ObjComm.objhelper.UpdateTestResultswithMapping(ptr, packet, "");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, "Calculations for " + packeName + " ");

                try
                {
                    List<double> convertedDataVolt = new List<double>();
                    List<double> convertedDataCurr = new List<double>();
                    List<double> convertedDataCurr2 = new List<double>();

                    //Current0 storage
                    convertedDataCurr = ProcessChannelDataAndGenerateCSV_DMA3(13, packet, "Ch0", packeName);
                    // Channel 13 goes to Current0 (file tag Ch0), 16 to Current1 (Ch1) and 15 to
                    // voltage (Ch2). ProcessChannelDataAndGenerateCSV_DMA3 returns values scaled
                    // by 1000, and channel 13's values are also halved.
                    convertedDataCurr2 = ProcessChannelDataAndGenerateCSV_DMA3(16, packet, "Ch1", packeName);
                    convertedDataVolt = ProcessChannelDataAndGenerateCSV_DMA3(15, packet, "Ch2", packeName);

                    // Each helper resets its out values to -1 and returns fresh statistics
                    // objects, so a throw inside a helper still leaves defined values for the row.
                    VoltageValidation(packeName, tempTest_Umd1, out _umd1, out Ut1, out Ut2, convertedDataVolt, out histogramDataForVoltage, packet);
                    CurrentValidation(packeName, tempTest_imd1, tempTest_imd2, out it1, out it2, out _imd1, out it3, out it4, out _imd2, convertedDataCurr, convertedDataCurr2, out histogramDataForCurrent0, out histogramDataForCurrent1, packet);
                    
                    // Same attach rule as the coil-store path: only the first failure, in the
                    // order imd2, imd1, Umd1, or all three checks when none failed.
                    if (tempTest_imd2.TestResult == TestResult.FAIL)
                        ptr.AddTest(tempTest_imd2, true);
                    else if (tempTest_imd1.TestResult == TestResult.FAIL)
                        ptr.AddTest(tempTest_imd1, true);
                    else if (tempTest_Umd1.TestResult == TestResult.FAIL)
                        ptr.AddTest(tempTest_Umd1, true);
                    else
                    {
                        ptr.AddTest(tempTest_Umd1, true);
                        ptr.AddTest(tempTest_imd1, true);
                        ptr.AddTest(tempTest_imd2, true);
                    }

                    testCase.TestResultObject.AddTest(ptr, true);
                }
                catch (Exception ex)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
                }
                finally
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, "Calculations done for " + packeName + " ");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, string.Format("{0} May be Packet {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            finally
            {
                // Runs in finally, so even a packet whose analysis threw adds its row and its
                // three statistics lines, with -1 in the missing places.
                CompileCSVData(packet, packeName, ref csvHystogramData, ref retVal, histogramDataForVoltage, histogramDataForCurrent0, histogramDataForCurrent1);
            }
            return retVal;
        }

        /// <summary>
        /// Appends one measurement row to retVal and three statistics lines to csvHistogram.
        /// Exceptions are logged and leave the strings as far as they were built.
        /// </summary>
        private void CompileCSVData(QIMsg packet, string packeName, ref string csvHistogram, ref string retVal, HistogramData histogramDataForVoltage, HistogramData histogramDataForCurrent0, HistogramData histogramDataForCurrent1)
        {
            try
            {
                // The measurement columns are filled from the averages of edge segments
                // (OldEdgeHighValue/OldEdgeLowValue), not from the histogram levels that decide
                // pass or fail while useHistBasedValues is true.
                retVal += $"{packet.msgType}," +
                      $"{histogramDataForCurrent0.OldEdgeHighValue},{histogramDataForCurrent0.OldEdgeLowValue}," +
                      $"{histogramDataForCurrent0.FindDelta(histogramDataForCurrent0.OldEdgeHighValue, histogramDataForCurrent0.OldEdgeLowValue)}," +
                      $"{histogramDataForCurrent1.OldEdgeHighValue},{histogramDataForCurrent1.OldEdgeLowValue}," +
                      $"{histogramDataForCurrent1.FindDelta(histogramDataForCurrent1.OldEdgeHighValue, histogramDataForCurrent1.OldEdgeLowValue)}," +
                      $"{histogramDataForVoltage.OldEdgeHighValue},{histogramDataForVoltage.OldEdgeLowValue}," +
                      $"{histogramDataForVoltage.FindDelta(histogramDataForVoltage.OldEdgeHighValue, histogramDataForVoltage.OldEdgeLowValue)}\n";

                // Three lines per packet in the order Current0, Current1, Voltage. For six packets
                // that makes eighteen statistics lines.
                csvHistogram += GenerateCSVLine(packeName, "Current0", histogramDataForCurrent0);
                csvHistogram += GenerateCSVLine(packeName, "Current1", histogramDataForCurrent1);
                csvHistogram += GenerateCSVLine(packeName, "Voltage", histogramDataForVoltage);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, string.Format("{0} - {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
        }

        /// <summary>
        /// Builds one statistics line: label, then edge low/high/delta, edge min/max/delta,
        /// histogram low/high/delta and histogram min/max/delta. Each delta is computed with
        /// FindDelta from the high or max value and the low or min value.
        /// </summary>
        private string GenerateCSVLine(string packeName, string label, HistogramData histogramData)
        {
            return $"{packeName} - {label}," +
                           $"{histogramData.OldEdgeLowValue},{histogramData.OldEdgeHighValue}," +
                           $"{histogramData.FindDelta(histogramData.OldEdgeHighValue, histogramData.OldEdgeLowValue)}," +
                           $"{histogramData.OldEdgeMinValue},{histogramData.OldEdgeMaxValue}," +
                           $"{histogramData.FindDelta(histogramData.OldEdgeMaxValue, histogramData.OldEdgeMinValue)}," +
                           $"{histogramData.NewHistLowValue},{histogramData.NewHistHighValue}," +
                           $"{histogramData.FindDelta(histogramData.NewHistHighValue, histogramData.NewHistLowValue)}," +
                           $"{histogramData.NewHistMinValue},{histogramData.NewHistMaxValue}," +
                           $"{histogramData.FindDelta(histogramData.NewHistMaxValue, histogramData.NewHistMinValue)}\n";
        }

        /// <summary>
        /// Grades imd1 from the first current list and imd2 from the second. Only the first list's
        /// count is checked, so an empty second list reaches the imd2 method, where Max throws and
        /// its catch leaves it3, it4 and _imd2 at -1.
        /// </summary>
        private void CurrentValidation(string packeName, QITestResult tempTest_imd1, QITestResult tempTest_imd2, out double it1, out double it2, out double _imd1, out double it3, out double it4, out double _imd2, List<double> ConvertedDataCurr, List<double> ConvertedDataCurr2, out HistogramData histogramDataCurrent0, out HistogramData histogramDataCurrent1, QIMsg packet)
        {
            it1 = -1;
            it2 = -1;
            _imd1 = -1;
            it3 = -1;
            it4 = -1;
            _imd2 = -1;
            histogramDataCurrent0 = new HistogramData(packeName, -1, -1, -1, -1, -1, -1, -1, -1);
            histogramDataCurrent1 = new HistogramData(packeName, -1, -1, -1, -1, -1, -1, -1, -1);
            try
            {
                if (ConvertedDataCurr.Count > 0)
                {
                    List<double> Curr = new List<double>();
                    // Curr refers to the caller's list. Nothing here modifies it, and the signal
                    // receives its own array through ToArray.
                    Curr = ConvertedDataCurr;
                    QISignalLane qISignalLane1;
                    List<double> magHi, magLo;

                    // The edge lists returned here are overwritten by the imd2 call and are not
                    // used afterwards.
                    MethodToGetMagHiLoForImd1(packeName, tempTest_imd1, out it1, out it2, out _imd1, Curr, out histogramDataCurrent0, out qISignalLane1, out magHi, out magLo, packet);

                    Curr = new List<double>();
                    Curr = ConvertedDataCurr2;

                    qISignalLane1 = new QISignalLane("");

                    // The statistics object from this call fills the Current1 columns of both CSV
                    // tables.
                    MethodToGetMagHiLoForImd2(packeName, tempTest_imd2, out it3, out it4, out _imd2, Curr, qISignalLane1, out histogramDataCurrent1, out magHi, out magLo, packet);
                }
                else
                {
                    // With no samples in the first list, both current checks are marked
                    // NotCompleted and their values stay -1.
                    tempTest_imd1.UpdateTestDesc("TPT unable to log Coil Current", -1);
                    tempTest_imd1.UpdateTestResult((TestResult.NotCompleted));
                    tempTest_imd2.UpdateTestDesc("TPT unable to log Coil Current", -1);
                    tempTest_imd2.UpdateTestResult((TestResult.NotCompleted));
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, $"{MethodBase.GetCurrentMethod().Name}-{ex}");
            }
        }

        /// <summary>
        /// Smooths the first current channel with an 8-point moving average, derives its high and
        /// low levels and grades imd1 against 15 mA. It also records the histogram levels and the
        /// averages of edge segments for the CSV statistics.
        /// </summary>
        private void MethodToGetMagHiLoForImd1(string packeName, QITestResult tempTest_imd1, out double it1, out double it2, out double _imd1, List<double> Curr, out HistogramData histogramDataCurrent0, out QISignalLane qISignalLane1, out List<double> magHi, out List<double> magLo, QIMsg packet)
        {
            qISignalLane1 = new QISignalLane("");
            magHi = new List<double>();
            magLo = new List<double>();
            it1 = -1;
            it2 = -1;
            _imd1 = -1;
            histogramDataCurrent0 = new HistogramData(packeName, -1, -1, -1, -1, -1, -1, -1, -1);
            try
            {
                qISignalLane1.m_Signal = FWAppObj.FWHost.SignalClassFactory.GetSignalObject();
                qISignalLane1.m_Signal.DataChunkBuffer = Curr.ToArray();
                qISignalLane1.m_Signal.RecordLength = Curr.Count;

                // Filter width 8 here and in the voltage method; the imd2 method uses 16.
                int movingAvgFilter = 8;
                qISignalLane1.AddMovingAvgFilter(movingAvgFilter);

                qISignalLane1.m_Signal.MaxValue = qISignalLane1.m_Signal.DataChunkBuffer.Max();
                qISignalLane1.m_Signal.MinValue = qISignalLane1.m_Signal.DataChunkBuffer.Min();
                qISignalLane1.m_Signal.ChunkStartIndex = 0;
                qISignalLane1.m_Signal.ChunkEndIndex = qISignalLane1.m_Signal.RecordLength;

                double dLow = 0, dHigh = 0;
                // The high and low levels are computed from the smoothed signal over the range
                // passed as 0L to 500L, bounded by its min and max.
                ModuleHelperTPT.CalculateVHighVLow(qISignalLane1.m_Signal, 0L, 500L, qISignalLane1.m_Signal.MinValue, qISignalLane1.m_Signal.MaxValue, out dLow, out dHigh);
                // A result of zero or less is replaced by the signal's max (or min for the low
                // level). For example, dHigh = 0 with MaxValue 130 gives HighValue 130.
                qISignalLane1.m_Signal.HighValue = dHigh > 0 ? dHigh : qISignalLane1.m_Signal.MaxValue;
                qISignalLane1.m_Signal.LowValue = dLow > 0 ? dLow : qISignalLane1.m_Signal.MinValue;

                // Writes the smoothed samples, so the CSV shows the data the edges were found on.
                GenerateCSVFile("Current1AfterMovingAvg", packeName, (qISignalLane1.m_Signal.DataChunkBuffer.ToList()));

                // Edges are found with the computed high and low levels as thresholds, not the raw
                // max and min used on the coil-store path.
                qISignalLane1.UpdateEdgeCrossings(qISignalLane1.m_Signal.HighValue, qISignalLane1.m_Signal.LowValue, 0, qISignalLane1.m_Signal.RecordLength);

                // These four values fill the histogram columns of the statistics line for
                // Current0.
                histogramDataCurrent0.NewHistHighValue = qISignalLane1.m_Signal.HighValue;
                histogramDataCurrent0.NewHistLowValue = qISignalLane1.m_Signal.LowValue;
                histogramDataCurrent0.NewHistMinValue = qISignalLane1.m_Signal.MinValue;
                histogramDataCurrent0.NewHistMaxValue = qISignalLane1.m_Signal.MaxValue;

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, "HighLowMinMax - PackeName " + packeName + ", " + $"MinValue {qISignalLane1.m_Signal.MinValue}, " + $"MaxValue {qISignalLane1.m_Signal.MaxValue}, " + $"LowValue {qISignalLane1.m_Signal.LowValue}, " + $"HighValue {qISignalLane1.m_Signal.HighValue}");

                // Samples 50% to 80% of each segment between edges, from the smoothed signal, and
                // sorts the averages by the type of the starting edge.
                for (int i = 0; i < qISignalLane1.m_EdgeArray.Count - 1; i++)
                {
                    EdgeData startIndex = qISignalLane1.m_EdgeArray[i];
                    EdgeData endIndex = qISignalLane1.m_EdgeArray[i + 1];
                    var edgeDif = endIndex.EdgeValue - startIndex.EdgeValue;
                    var startIndxMag = (int)(startIndex.EdgeValue + (edgeDif / 2));
                    var endIndxMag = (int)(startIndex.EdgeValue + (edgeDif * 0.8));

                    List<double> lsToIterate = new List<double>();
                    for (var j = startIndxMag; j < endIndxMag; j++)
                    {
                        lsToIterate.Add(qISignalLane1.m_Signal.GetSafeData(j));
                    }

                    if (startIndex.Type == EdgeType.RISING)
                    {
                        magHi.Add(lsToIterate.Average());
                    }
                    else
                    {
                        magLo.Add(lsToIterate.Average());
                    }
                }

                // With useHistBasedValues false, the levels would come from the averages of edge
                // segments. Since it stays true, the else branch decides.
                if (!useHistBasedValues)
                {
                    if (magHi.Count > 0)
                    {
                        it1 = magHi.Average();
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, string.Format("Curr1 it1 = {0}", it1));
                    }
                    if (magLo.Count > 0)
                    {
                        it2 = magLo.Average();
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, string.Format("Curr1 it2 = {0}", it2));
                    }
                    if (it1 != -1 && it2 != -1)
                        _imd1 = Math.Abs(it1 - it2);
                }
                else
                {
                    // The levels come straight from the histogram. For example, HighValue 120 and
                    // LowValue 95 give imd1 = 25 mA.
                    it1 = qISignalLane1.m_Signal.HighValue;
                    it2 = qISignalLane1.m_Signal.LowValue;
                    _imd1 = Math.Abs(qISignalLane1.m_Signal.HighValue - qISignalLane1.m_Signal.LowValue);
                }

                // magHi or magLo can be empty when no rising or falling segment was found; the
                // edge columns then keep -1 and the pass/fail update and measurement still run.
                histogramDataCurrent0.OldEdgeMinValue = magHi.Count > 0 ? magHi.Min() : -1;
                histogramDataCurrent0.OldEdgeMaxValue = magHi.Count > 0 ? magHi.Max() : -1;
                histogramDataCurrent0.OldEdgeLowValue = magLo.Count > 0 ? magLo.Average() : -1;
                histogramDataCurrent0.OldEdgeHighValue = magHi.Count > 0 ? magHi.Average() : -1;

                #region Saving Current1 mag data

                GenerateCSVFile("CurrImd116AvgMagHi", packeName, magHi);
                GenerateCSVFile("CurrImd116AvgMagLo", packeName, magLo);
                #endregion

                // Values are already in mA here, so the limit is 15. In the example, 25 passes and
                // the description reads "25mA".
                if (_imd1 != -1)
                {
                    //imd1 > 15mA
                    if (_imd1 > 15)
                        tempTest_imd1.UpdateTestResult(TestResult.PASS);
                    else
                        tempTest_imd1.UpdateTestResult(TestResult.FAIL);
                    tempTest_imd1.UpdateTestDesc("Measured imd1 is " + (_imd1).ToString("0.##") + "mA, Limits: > 15mA", -1);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, string.Format("imd1 = {0}", _imd1));
                    // Records imd1 as an Ilm_mA measurement stamped with the packet's start time.
                    // This happens only when imd1 was measured.
                    testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.Ilm_mA, packet.dStartTime, _imd1, Measurement_Unit.milli, Measurement_Unit_Prefix.milli));
                }
                else
                {
                    tempTest_imd1.UpdateTestResult(TestResult.NotCompleted);
                    tempTest_imd1.UpdateTestDesc("TPT unable to measure imd1", -1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, $"{MethodBase.GetCurrentMethod().Name}-{ex}");
            }
        }
        /// <summary>
        /// Same procedure as the imd1 method for the second current channel, but with a 16-point
        /// filter and a 20% to 50% segment window. The lane passed in is not the one it builds and
        /// analyses.
        /// </summary>
        private void MethodToGetMagHiLoForImd2(string packeName, QITestResult tempTest_imd2, out double it3, out double it4, out double _imd2, List<double> Curr, QISignalLane qISignalLane1, out HistogramData histogramDataCurrent1, out List<double> magHi, out List<double> magLo, QIMsg packet)
        {
            QISignalLane qISignalLane2 = new QISignalLane("");
            magHi = new List<double>();
            magLo = new List<double>();
            it3 = -1;
            it4 = -1;
            _imd2 = -1;
            histogramDataCurrent1 = new HistogramData(packeName, -1, -1, -1, -1, -1, -1, -1, -1);
            try
            {
                qISignalLane2.m_Signal = FWAppObj.FWHost.SignalClassFactory.GetSignalObject();
                qISignalLane2.m_Signal.DataChunkBuffer = Curr.ToArray();
                qISignalLane2.m_Signal.RecordLength = Curr.Count;
                // The wider filter smooths more than the 8-point filter used for imd1.
                qISignalLane2.AddMovingAvgFilter(16);

                qISignalLane2.m_Signal.MaxValue = qISignalLane2.m_Signal.DataChunkBuffer.Max();
                qISignalLane2.m_Signal.MinValue = qISignalLane2.m_Signal.DataChunkBuffer.Min();
                qISignalLane2.m_Signal.ChunkStartIndex = 0;
                qISignalLane2.m_Signal.ChunkEndIndex = qISignalLane2.m_Signal.RecordLength;

                double dLow = 0, dHigh = 0;
                ModuleHelperTPT.CalculateVHighVLow(qISignalLane2.m_Signal, 0L, 500L, qISignalLane2.m_Signal.MinValue, qISignalLane2.m_Signal.MaxValue, out dLow, out dHigh);
                qISignalLane2.m_Signal.HighValue = dHigh > 0 ? dHigh : qISignalLane2.m_Signal.MaxValue;
                qISignalLane2.m_Signal.LowValue = dLow > 0 ? dLow : qISignalLane2.m_Signal.MinValue;

                GenerateCSVFile("Current2AfterMovingAvg", packeName, (qISignalLane2.m_Signal.DataChunkBuffer.ToList()));

                qISignalLane2.UpdateEdgeCrossings(qISignalLane2.m_Signal.HighValue, qISignalLane2.m_Signal.LowValue, 0, qISignalLane2.m_Signal.RecordLength);

                histogramDataCurrent1.NewHistHighValue = qISignalLane2.m_Signal.HighValue;
                histogramDataCurrent1.NewHistLowValue = qISignalLane2.m_Signal.LowValue;
                histogramDataCurrent1.NewHistMinValue = qISignalLane2.m_Signal.MinValue;
                histogramDataCurrent1.NewHistMaxValue = qISignalLane2.m_Signal.MaxValue;

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, "HighLowMinMax - PackeName " + packeName + ", " + $"MinValue {qISignalLane2.m_Signal.MinValue}, " + $"MaxValue {qISignalLane2.m_Signal.MaxValue}, " + $"LowValue {qISignalLane2.m_Signal.LowValue}, " + $"HighValue {qISignalLane2.m_Signal.HighValue}");

                for (int i = 0; i < qISignalLane2.m_EdgeArray.Count - 1; i++)
                {
                    EdgeData startIndex = qISignalLane2.m_EdgeArray[i];
                    EdgeData endIndex = qISignalLane2.m_EdgeArray[i + 1];
                    var edgeDif = endIndex.EdgeValue - startIndex.EdgeValue;
                    // Uses the earlier 20% to 50% of each segment. For example, edges at 100 and
                    // 200 give samples 120 to 149.
                    var startIndxMag = (int)(startIndex.EdgeValue + (edgeDif * 0.2));
                    var endIndxMag = (int)(startIndex.EdgeValue + (edgeDif * 0.5));

                    List<double> lsToIterate = new List<double>();
                    for (var j = startIndxMag; j < endIndxMag; j++)
                    {
                        lsToIterate.Add(qISignalLane2.m_Signal.GetSafeData(j));
                    }

                    if (startIndex.Type == EdgeType.RISING)
                    {
                        magHi.Add(lsToIterate.Average());
                    }
                    else
                    {
                        magLo.Add(lsToIterate.Average());
                    }
                }

                // As for imd1, the histogram branch applies while useHistBasedValues stays true,
                // so it3 and it4 are HighValue and LowValue.
                if (!useHistBasedValues)
                {
                    if (magHi.Count > 0)
                    {
                        it3 = magHi.Average();
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, string.Format("Curr2 it3 = {0}", it3));
                    }
                    if (magLo.Count > 0)
                    {
                        it4 = magLo.Average();
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, string.Format("Curr2 it4 = {0}", it4));
                    }
                    if (it3 != -1 && it4 != -1)
                        _imd2 = Math.Abs(it3 - it4);
                }
                else
                {
                    it3 = qISignalLane2.m_Signal.HighValue;
                    it4 = qISignalLane2.m_Signal.LowValue;
                    _imd2 = Math.Abs(qISignalLane2.m_Signal.HighValue - qISignalLane2.m_Signal.LowValue);
                }

                histogramDataCurrent1.OldEdgeMinValue = magHi.Count > 0 ? magHi.Min() : -1;
                histogramDataCurrent1.OldEdgeMaxValue = magHi.Count > 0 ? magHi.Max() : -1;
                histogramDataCurrent1.OldEdgeLowValue = magLo.Count > 0 ? magLo.Average() : -1;
                histogramDataCurrent1.OldEdgeHighValue = magHi.Count > 0 ? magHi.Average() : -1;

                #region Saving Current1 mag data

                GenerateCSVFile("CurrImd216AvgMagHi", packeName, magHi);
                GenerateCSVFile("CurrImd216AvgMagLo", packeName, magLo);
                #endregion

                // Graded in mA against 15 and recorded as Ilm2_mA when measured.
                if (_imd2 != -1)
                {
                    //imd2 > 15mA
                    if (_imd2 > 15)
                        tempTest_imd2.UpdateTestResult(TestResult.PASS);
                    else
                        tempTest_imd2.UpdateTestResult(TestResult.FAIL);
                    tempTest_imd2.UpdateTestDesc("Measured imd2 is " + (_imd2).ToString("0.##") + "mA, Limits: > 15mA", -1);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, string.Format("imd2 = {0}", _imd2));
                    testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.Ilm2_mA, packet.dStartTime, _imd2, Measurement_Unit.milli, Measurement_Unit_Prefix.milli));
                }
                else
                {
                    tempTest_imd2.UpdateTestResult(TestResult.NotCompleted);
                    tempTest_imd2.UpdateTestDesc("TPT unable to measure imd2", -1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, $"{MethodBase.GetCurrentMethod().Name}-{ex}");
            }
        }
        /// <summary>
        /// Grades Umd1 in mV on the FPGA path. An empty voltage list gives NotCompleted with a
        /// logging message, while the values and statistics keep their -1 start values.
        /// </summary>
        private void VoltageValidation(string packeName, QITestResult tempTest_Umd1, out double _umd1, out double Ut1, out double Ut2, List<double> ConvertedDataVolt, out HistogramData histogramData, QIMsg packet)
        {
            _umd1 = -1;
            Ut1 = -1;
            Ut2 = -1;
            histogramData = new HistogramData(packeName, -1, -1, -1, -1, -1, -1, -1, -1);
            try
            {
                //voltage
                if (ConvertedDataVolt.Count > 0)
                {
                    // mag refers to the caller's list; MethodToGetEdgeOfMag copies it into its
                    // signal with ToArray.
                    List<double> mag = new List<double>();

                    mag = ConvertedDataVolt;

                    // Passes the class fields for the CSV flag and folder. GenerateCSVFile inside
                    // the called method reads the fields directly.
                    MethodToGetEdgeOfMag(packeName, out _umd1, out Ut1, out Ut2, isCsvReq, runReferencePath, mag, out histogramData);

                    // Umd1 stays -1 only if the edge method threw before the histogram branch
                    // assigned it.
                    if (_umd1 != -1)
                    {
                        //umd1 > 200mV
                        if (_umd1 > 200)
                            tempTest_Umd1.UpdateTestResult(TestResult.PASS);
                        else
                            tempTest_Umd1.UpdateTestResult(TestResult.FAIL);
                        tempTest_Umd1.UpdateTestDesc("Measured Umd1 is " + (_umd1).ToString("0.##") + "mV, Limit: > 200mV", -1);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, string.Format("Umd1 = {0}", _umd1));
                        // Stored as Umd_mV with the Volt unit and milli prefix, stamped with the
                        // packet's start time.
                        testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.Umd_mV, packet.dStartTime, _umd1, Measurement_Unit.Volt, Measurement_Unit_Prefix.milli));
                    }
                    else
                    {
                        tempTest_Umd1.UpdateTestResult(TestResult.NotCompleted);
                        tempTest_Umd1.UpdateTestDesc("TPT unable to measure Umd1", -1);
                    }
                }
                else
                {
                    tempTest_Umd1.UpdateTestDesc("TPT unable to log Coil Voltage", -1);
                    tempTest_Umd1.UpdateTestResult((TestResult.NotCompleted));
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, $"{MethodBase.GetCurrentMethod().Name}-{ex}");
            }
        }
        /// <summary>
        /// Voltage counterpart of the imd1 method. It applies an 8-point filter, histogram high/low
        /// with max/min fallback, edges on those thresholds and 50% to 80% segments. It returns
        /// Ut1, Ut2 and Umd1 with their statistics.
        /// </summary>
        private void MethodToGetEdgeOfMag(string packeName, out double _umd1, out double Ut1, out double Ut2, bool isCsvReq, string runReferencePath, List<double> mag, out HistogramData histogramData)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, MethodBase.GetCurrentMethod().Name + " -Start");
            _umd1 = -1;
            Ut1 = -1;
            Ut2 = -1;
            histogramData = new HistogramData(packeName, -1, -1, -1, -1, -1, -1, -1, -1);
            try
            {
                QISignalLane qISignalLane1 = new QISignalLane("");
                qISignalLane1.m_Signal = FWAppObj.FWHost.SignalClassFactory.GetSignalObject();
                qISignalLane1.m_Signal.DataChunkBuffer = mag.ToArray();
                qISignalLane1.m_Signal.RecordLength = mag.Count;

                // Same 8-point width as imd1, so voltage and first-current statistics come from
                // equally smoothed data.
                int movingAvgFilter = 8;
                qISignalLane1.AddMovingAvgFilter(movingAvgFilter);

                qISignalLane1.m_Signal.MaxValue = qISignalLane1.m_Signal.DataChunkBuffer.Max();
                qISignalLane1.m_Signal.MinValue = qISignalLane1.m_Signal.DataChunkBuffer.Min();
                qISignalLane1.m_Signal.ChunkStartIndex = 0;
                qISignalLane1.m_Signal.ChunkEndIndex = qISignalLane1.m_Signal.RecordLength;

                double dLow = 0, dHigh = 0;
                // Same computation as for current. A non-positive result again falls back to the
                // signal's max or min.
                ModuleHelperTPT.CalculateVHighVLow(qISignalLane1.m_Signal, 0L, 500L, qISignalLane1.m_Signal.MinValue, qISignalLane1.m_Signal.MaxValue, out dLow, out dHigh);
                qISignalLane1.m_Signal.HighValue = dHigh > 0 ? dHigh : qISignalLane1.m_Signal.MaxValue;
                qISignalLane1.m_Signal.LowValue = dLow > 0 ? dLow : qISignalLane1.m_Signal.MinValue;

                GenerateCSVFile("VoltAfterMovingAvg", packeName, (qISignalLane1.m_Signal.DataChunkBuffer.ToList()));

                qISignalLane1.UpdateEdgeCrossings(qISignalLane1.m_Signal.HighValue, qISignalLane1.m_Signal.LowValue, 0, qISignalLane1.m_Signal.RecordLength);

                histogramData.NewHistHighValue = qISignalLane1.m_Signal.HighValue;
                histogramData.NewHistLowValue = qISignalLane1.m_Signal.LowValue;
                histogramData.NewHistMinValue = qISignalLane1.m_Signal.MinValue;
                histogramData.NewHistMaxValue = qISignalLane1.m_Signal.MaxValue;

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, "HighLowMinMax - PackeName " + packeName + ", " + $"MinValue {qISignalLane1.m_Signal.MinValue}, " + $"MaxValue {qISignalLane1.m_Signal.MaxValue}, " + $"LowValue {qISignalLane1.m_Signal.LowValue}, " + $"HighValue {qISignalLane1.m_Signal.HighValue}");

                List<double> magHi = new List<double>();
                List<double> magLo = new List<double>();
                for (int i = 0; i < qISignalLane1.m_EdgeArray.Count - 1; i++)
                {
                    EdgeData startIndex = qISignalLane1.m_EdgeArray[i];
                    EdgeData endIndex = qISignalLane1.m_EdgeArray[i + 1];
                    var edgeDif = endIndex.EdgeValue - startIndex.EdgeValue;
                    // Segment window 50% to 80%. For example, edges at 40 and 60 give samples 50
                    // to 55.
                    var startIndxMag = (int)(startIndex.EdgeValue + (edgeDif / 2));
                    var endIndxMag = (int)(startIndex.EdgeValue + (edgeDif * 0.8));

                    List<double> lsToIterate = new List<double>();
                    for (int j = startIndxMag; j < endIndxMag; j++)
                    {
                        lsToIterate.Add(qISignalLane1.m_Signal.GetSafeData(j));
                    }

                    if (startIndex.Type == EdgeType.RISING)
                    {
                        magHi.Add(lsToIterate.Average());
                    }
                    else
                    {
                        magLo.Add(lsToIterate.Average());
                    }
                }

                if (!useHistBasedValues)
                {
                    if (magHi.Count > 0)
                    {
                        Ut1 = magHi.Average();
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, string.Format("Volt Ut1 = {0}", Ut1));
                    }
                    if (magLo.Count > 0)
                    {
                        Ut2 = magLo.Average();
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, string.Format("Volt dLo = {0}", Ut2));
                    }

                    if (Ut1 != -1 && Ut2 != -1)
                        _umd1 = Math.Abs(Ut1 - Ut2);
                }
                else
                {
                    // For example, HighValue 1350 and LowValue 1050 (mV) give Umd1 = 300, which
                    // passes the 200 mV limit.
                    Ut1 = qISignalLane1.m_Signal.HighValue;
                    Ut2 = qISignalLane1.m_Signal.LowValue;
                    _umd1 = Math.Abs(qISignalLane1.m_Signal.HighValue - qISignalLane1.m_Signal.LowValue);
                }

                // These lines have no count check. If no rising segment exists, Min throws after
                // Ut1, Ut2 and Umd1 are already set, and the catch keeps them but skips the
                // remaining statistics and both CSV writes.
                histogramData.OldEdgeMinValue = magHi.Min();
                histogramData.OldEdgeMaxValue = magHi.Max();
                histogramData.OldEdgeLowValue = magLo.Average();
                histogramData.OldEdgeHighValue = magHi.Average();

                #region Saving voltage mag data

                GenerateCSVFile("Volt16AvgMagHi", packeName, magHi);
                GenerateCSVFile("Volt16AvgMagLo", packeName, magLo);
                #endregion

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, string.Format("Ut1 {0}, Ut2 {1}, _umd1 {2}", Ut1, Ut2, _umd1));
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, $"{MethodBase.GetCurrentMethod().Name}-{ex}");
            }
            // Logged after the catch, so the Stop line appears whether or not the analysis threw.
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, MethodBase.GetCurrentMethod().Name + " -Stop");
        }
        /// <summary>
        /// Writes each item of the list on its own line using its ToString. It writes only when the
        /// isCsvReq field is true, and file errors are logged, not thrown.
        /// </summary>
        private void GenerateCSVFile<T>(string fileName, string packetName, List<T> dataToWrite)
        {
            try
            {
                // Checks the field, not any local flag, so every FPGA-path file follows the
                // constructor setting.
                if (isCsvReq)
                {
                    // 3. Write each number to the file on a new line
                    string referenceFile = Path.Combine(runReferencePath, this.testCase?.TestDetailsfromSpecVersion?._ShortIDtoSave + "_" + this.testCase?.TestCaseEnum.ToString() + "_" + packetName + "_" + fileName + ".csv");
                    // The name pattern is shortId_TestCaseEnum_packet_fileName.csv, for example
                    // "..._Control Error 2_Ch1.csv". StreamWriter overwrites a file from an
                    // earlier run of the same packet name.
                    using (var writer = new StreamWriter(referenceFile))
                    {
                        foreach (T value in dataToWrite)
                        {
                            writer.WriteLine(value);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, $"{MethodBase.GetCurrentMethod().Name}-{ex}");
            }
        }

        /// <summary>
        /// Returns the samples of one DMA3 channel within the packet's inclusive time window,
        /// decoded and multiplied by 1000. Channel 13 is also halved.
        /// </summary>
        private List<double> ProcessChannelDataAndGenerateCSV_DMA3(int channelIndex, QIMsg packet, string channelName, string packeName)
        {
            List<double> ConvertedData = new List<double>();
            List<int> rawDataMins = new List<int>();
            try
            {
                StringBuilder sb = new StringBuilder();
                // Reads the shared DMA3 chunk list, in the order the list holds it, so samples
                // keep their capture order.
                List<RTDataChunk> rtDataChunks = FWAppObj.FWHost.RTDataManager.RTDataChunk_MPP_TPT_DMA3;

                foreach (var dataChunk in rtDataChunks)
                {
                    if (dataChunk.ChannelInfo.ContainsKey(channelIndex))
                    {
                        var timestamp = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(dataChunk.TimeStamp);
                        if (timestamp >= packet.dStartTime && timestamp <= packet.dStopTime)
                        {
                            for (var i = 0; i < dataChunk.ChannelInfo[channelIndex].Data.Count; i++)
                            {
                                rawDataMins.Add(dataChunk.ChannelInfo[channelIndex].Data[i]);
                                double decodedVal = 0;
                                double decodedDivVal = 0;
                                // Channels 13 and 16 use decoder setting 56 and channel 15 uses 0.
                                // Any other channel index leaves decodedVal at 0.
                                if (channelIndex == 13 || channelIndex == 16)
                                {
                                    decodedVal = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(56, dataChunk.ChannelInfo[channelIndex].Data[i]);
                                }
                                else if (channelIndex == 15)
                                {
                                    decodedVal = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(0, dataChunk.ChannelInfo[channelIndex].Data[i]);
                                }
                                // The ×1000 scaling is why the FPGA-path limits are 15 and 200,
                                // not 0.015 and 0.2.
                                decodedVal = decodedVal * 1000;
                                // Only channel 13 is halved. For example, a decoded 0.05 becomes
                                // 50 and is stored as 25, while channel 16 would store 50.
                                if (channelIndex == 13)
                                {
                                    decodedDivVal = decodedVal != 0 ? (decodedVal / 2) : 0;
                                    ConvertedData.Add(decodedDivVal);
                                }
                                else
                                {
                                    ConvertedData.Add(decodedVal);
                                }

                                if (isCsvReq)
                                {
                                    // Each line holds the raw value, the scaled value, the stored
                                    // value and the chunk time. For channel 13 the second and
                                    // third differ by the halving.
                                    sb.AppendLine($"{rawDataMins.Last()}, {decodedVal}, {ConvertedData.Last()}, {FWAppObj.FWHost.RTDataManager.GetTimeForTicks(dataChunk.TimeStamp)}");
                                }
                            }
                        }
                    }
                }

                // All lines go in as one string, so the file holds the whole block and
                // GenerateCSVFile adds one trailing newline.
                GenerateCSVFile(channelName, packeName, new List<string> { sb.ToString() });
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, $"{MethodBase.GetCurrentMethod()}- {ex}");
            }
            return ConvertedData;
        }

        /// <summary>
        /// Picks up to pickNumbers packets in random order. In offline mode the pick can be
        /// replaced by the packets whose GlobalPktIndex matches stored protocol capture indexes.
        /// </summary>
        private List<QIMsg> PickRandomPackets(List<QIMsg> lsQiMsg, int pickNumbers)
        {
            List<QIMsg> retVal = new List<QIMsg>();
            try
            {
                // Create a random number generator
                var random = new Random();

                // Shuffle the list and take the requested number of items
                var randomFiveList = lsQiMsg.OrderBy(x => random.Next()).ToList();
                // A list shorter than pickNumbers is returned whole, in shuffled order.
                retVal = randomFiveList.Take(pickNumbers).ToList();
                // Offline replay uses the stored waveform results so that the same CE packets can
                // be measured again instead of a new random pick.
                if (FWAppObj.FWHost.IsOfflineMode)
                {
                    if (QiDataResultsModel.CommonHelper.TestObj_Waveform_Lst != null)
                    {
                        var loadModTxTestResults = QiDataResultsModel.CommonHelper.TestObj_Waveform_Lst;
                        foreach (var sectionObjM in loadModTxTestResults)
                        {
                            var sectionObj = sectionObjM.TestResultObject;
                            if (sectionObj == null)
                            {
                                continue;
                            }
                            // Skips the first two tests of each stored result and needs the next
                            // five. An entry with fewer than five is ignored.
                            var lstTests = sectionObj.TestList.Skip(2).Take(5).ToList();
                            if (lstTests.Count < 5)
                            {
                                continue;
                            }
                            List<int> lsProtocolIndex = new List<int>();
                            foreach (var test in lstTests)
                            {
                                lsProtocolIndex.Add(test.ProtCaptureIndex);
                            }

                            List<QIMsg> lsTempPickedPackets = new List<QIMsg>();
                            for (int i = 0; i < lsProtocolIndex.Count; i++)
                            {
                                // An index below -1 ends the search and returns the list chosen so
                                // far: the random pick, or an earlier entry's packets.
                                if (lsProtocolIndex[i] < -1)
                                {
                                    return retVal;
                                }
                                lsTempPickedPackets.Add(lsQiMsg.Find(x => x.GlobalPktIndex == lsProtocolIndex[i]));
                            }
                            // Later entries overwrite earlier ones, so the last entry that
                            // qualifies decides the packets.
                            retVal = lsTempPickedPackets;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, $"{MethodBase.GetCurrentMethod()}- {ex}");
            }
            return retVal;
        }

        /// <summary>
        /// Updating the Status message before validating test case
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            // The Signal Strength element is given position 1 and Control Error position 2, and
            // the StatusMessage is built with 2, matching the two elements. ExecuteTestcase passes
            // this object to waitforvalidMsgs.
            List<StatusMessageElement> StatusMsgElmt = new List<StatusMessageElement>();
            StatusMessageElement packetDecoded = new StatusMessageElement(MsgType.Signal_Strength, false, 1, MsgDecodedEnum.BasicIdRsp, null);
            packetDecoded.strReceivedExpData = "TPT logged Signal strength packet.";
            packetDecoded.strNotreceivedExpData = "TPT yet to log Signal strength packet, please wait until PRx sends Signal strength packet!";

            StatusMsgElmt.Add(packetDecoded);

            StatusMessageElement reponse = new StatusMessageElement(MsgType.Control_Error, false, 2, MsgDecodedEnum.BasicIdRsp, null);

            reponse.strReceivedExpData = "TPT logged Control error packet, PRx entered PT phase";
            reponse.strNotreceivedExpData = "TPT yet to log Control error packet, please wait until PRx sends Control error packet!";

            StatusMsgElmt.Add(reponse);

            return new StatusMessage(StatusMsgElmt, 2);
        }

        /// <summary>
        /// No checks run before execution for this test.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Always lets validation proceed.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Not the ValidateSubtest used by ValidateTest, which differs in the case of the letter T.
        /// This override always returns true and measures nothing.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }
        /// <summary>
        /// Leaves the helper list unchanged, so ValidateTest sees only what ExecuteTestcase added.
        /// </summary>
        public override void updateValidationHelper(System.Collections.Generic.List<QIvalidationhelper> grpMsgs)
        {
        }
    }
}
