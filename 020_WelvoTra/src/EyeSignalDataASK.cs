/*
 * Decodes an ASK signal lane's edge list into a list of 0 and 1 bits, then derives sampling
 * windows and sample sets from those bits for eye measurements. The constructor runs
 * UpdateBitList. That method flags glitch edge pairs on the lane's shared edge array, turns pairs
 * of short edge intervals into one bits and single long intervals into zero bits, and on a
 * microprobes setup stores average bit lengths in CurveMethodYth's static fields. Get_SLeft_SRight
 * reads those static fields, so its result depends on the most recent UpdateBitList call of any
 * instance. When the IsEnableDebugLogger property is set, the bit list, a bit-value dump, per-bit
 * raw samples and a plot image are written beside the lane's BitListFilePath.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using AppFrameWork;
using Newtonsoft.Json;
using WelvoTra.MPP_Development;

namespace WelvoTra
{
    public class EyeSignalDataASK
    {
        public QISignalLane QISignal;
        /// <summary>
        /// Replaced by a new list on every UpdateBitList call, so a reference taken before a
        /// rebuild keeps the old bits.
        /// </summary>
        public List<QIBitList> BitList;
        public EyeVerticalMeasurementsASK VerticalEyeMeas;
        public EyeHorizontalMeasurementsASK HorizontalEyeMeas;
        /// <summary>
        /// UpdateBitList compares edge intervals in microseconds against this plus 110, i.e. 360
        /// µs: a shorter interval is half of a one bit, a longer one is a whole zero bit.
        /// </summary>
        public Double SampleASKFreq = 250; //250us time interval
        public double dAvgBitInt_32Bits = 0;
        public double dSampleInt = 0;
        public YthData YthCurveData_C1;
        public YthData YthCurveData_C2;
        /// <summary>
        /// The bit list is built before the two curve stores are created; UpdateBitList does not
        /// use them.
        /// </summary>
        public EyeSignalDataASK(QISignalLane signal)
        {
            QISignal = signal;   
            BitList = new List<QIBitList>();
            UpdateBitList();
            YthCurveData_C1 = new YthData();
            YthCurveData_C2 = new YthData();
        }

        /// <summary>
        /// For each bit, samples the first quarter of the bit into curve C1; for one bits it also
        /// samples a quarter-length window ending just past the middle edge into curve C2. It then
        /// writes the extreme point of each bucket to a CSV in the signal directory. Example: a
        /// 200-sample bit gives a 50-sample chunk and a 5-sample step, so C1 takes 11 points at
        /// start+0, 5, ..., 50. Any exception, including one from an empty bucket, is logged and
        /// ends the CSV.
        /// </summary>
        private void UpdateYthValueUsingCurveMethod(QISignalLane signal)
        {
            try
            {
                for (int i = 0; i < this.BitList.Count; i++)
                {
                    QIBitList bit = BitList[i];
                    double samplesForBit = (bit.StopBitIndex - bit.StartBitIndex);
                    double samplesForOneChunk = samplesForBit / 4;
                    double sampleStep = (samplesForOneChunk / 10);
                    double startIndex = 0;
                    startIndex = (int)bit.StartBitIndex;
                    startIndex = UpdateCurve(signal, sampleStep, startIndex, YthCurveData_C1, bit, true);
                    if (bit.BitValue == 1)
                    {
                        // UpdateCurve moves this start forward by one step before sampling. With a
                        // 50-sample chunk and a 5-sample step, C2 therefore covers mid-45 through
                        // mid+5.
                        startIndex = (int)(bit.bitInfo.BitMidIndex - samplesForOneChunk);
                        UpdateCurve(signal, sampleStep, startIndex, YthCurveData_C2, bit, false);
                    }
                }
                //**** CSV files
                using (StreamWriter sw = new StreamWriter(FWAppObj.FWHost.DirSignalPath + signal.PktInfo + "CurveData_EYE.csv"))
                {
                    String EdgeType = "C1 Rising";
                    List<YthDataPointAllBits> AllBitsData = YthCurveData_C1.ythDataPoints_Rising;
                    DataPrint(sw, EdgeType, AllBitsData, true);
                    EdgeType = "C1 falling";
                    AllBitsData = YthCurveData_C1.ythDataPoints_Falling;
                    DataPrint(sw, EdgeType, AllBitsData, true);
                    EdgeType = "C2 Rising";
                    AllBitsData = YthCurveData_C2.ythDataPoints_Rising;
                    DataPrint(sw, EdgeType, AllBitsData, false);
                    EdgeType = "C2 falling";
                    AllBitsData = YthCurveData_C2.ythDataPoints_Falling;
                    DataPrint(sw, EdgeType, AllBitsData, false);
                    sw.Close();
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{ex}");
            }
        }

        /// <summary>
        /// Writes a title row, then one row per bucket. For curve 1 that row is the point with the
        /// largest Delta (furthest into the bit); for curve 2 it is the point with the smallest. An
        /// empty bucket makes First or Last throw.
        /// </summary>
        private static void DataPrint(StreamWriter sw, String EdgeType, List<YthDataPointAllBits> AllBitsData, Boolean isCurve1)
        {
            sw.Write(",,," + EdgeType + "\n");
            for (int bitIndex = 0; bitIndex < AllBitsData.Count; bitIndex++)
            {
                YthDataPointAllBits csvBit = AllBitsData[bitIndex];
                StringBuilder sb = new StringBuilder();
                YthDataPoint MaxMinYChunk = null;
                if (isCurve1)
                    MaxMinYChunk = csvBit.Data.OrderByDescending(x => x.Delta).First();
                else
                    MaxMinYChunk = csvBit.Data.OrderByDescending(x => x.Delta).Last();
                sb.Append($"{MaxMinYChunk.SamIndex},{MaxMinYChunk.Delta},{MaxMinYChunk.Voltage},\n");
                sw.Write(sb.ToString());
            }
        }

        /// <summary>
        /// Takes up to 11 readings (chunkIndex 0 to 10), spaced SamplesPerChunk apart; the caller
        /// passes its per-step size here. Delta is the reading's offset from the bit start as a
        /// fraction of bit length, e.g. start+25 in a 200-sample bit gives 0.125. Each reading goes
        /// into bucket chunkIndex of the rising or falling list, chosen by edge type, so those
        /// lists need entries 0 to 10. Returns the index after the last reading.
        /// </summary>
        private double UpdateCurve(QISignalLane signal, double SamplesPerChunk, double StartIndex, YthData currentCurve, QIBitList currBit, Boolean isCurve1)
        {
            double originalChunk = StartIndex;
            int chunkIndex;
            EdgeType edgeType = currBit.edgeType;
            // Curve 2 skips one step first and classifies by the middle edge's type instead of the
            // bit's opening edge type.
            if (!isCurve1)
            {
                StartIndex += (int)SamplesPerChunk;
                edgeType = currBit.bitInfo.edgeType;
            }
            for (chunkIndex = 0; chunkIndex <= 10; chunkIndex++)
            {
                YthDataPoint singleDataPoint = new YthDataPoint();
                // An index of 0 or below records nothing and is not advanced, so every remaining
                // pass records nothing either.
                if (StartIndex > 0)
                {
                    double Val = signal.m_Signal.GetSafeData((long)StartIndex);
                    singleDataPoint.Voltage = Val;
                    singleDataPoint.SamIndex = StartIndex;
                    singleDataPoint.Delta = Math.Abs((StartIndex - currBit.StartBitIndex) / (currBit.StopBitIndex - currBit.StartBitIndex));
                    if (edgeType == EdgeType.RISING)
                        currentCurve.ythDataPoints_Rising[chunkIndex].Data.Add(singleDataPoint);
                    else
                        currentCurve.ythDataPoints_Falling[chunkIndex].Data.Add(singleDataPoint);
                    StartIndex += SamplesPerChunk;
                }
            }
            return StartIndex;
        }

        /// <summary>
        /// Rebuilds BitList from QISignal.m_EdgeArray, whose EdgeValue entries are sample indices.
        /// Multiplying a sample difference by m_Signal.SampleRate gives seconds, so SampleRate acts
        /// as the sample interval. With a null QISignal the list stays empty and only the debug
        /// logging runs.
        /// </summary>
        public void UpdateBitList()
        {
            this.BitList = new List<QIBitList>();
            Boolean bitState = false;
            double currentEdgeValue = 0.0;
            if (this.QISignal != null)
            {
                int fixer = 0;
                // The leading loop walks edges while they form half-bit pairs, collecting each
                // completed pair's span in samples. It stops at the first long interval, or at a
                // pair whose span is more than 5% away from the running average. Example: with an
                // average of 200, spans 190 to 210 are accepted and 189 stops the walk.
                List<double> ListOfBitIntervals = new List<double>();
                // First, get the high signal interval as that one will be reliable
                for (int i = 0; i < this.QISignal.m_EdgeArray.Count - 1; i++)
                {
                    // Example: 100 samples at 2.5e-6 s per sample gives 250 µs, below 360, so it
                    // is a half bit.
                    double BitInterval = (this.QISignal.m_EdgeArray[i + 1].EdgeValue - this.QISignal.m_EdgeArray[i].EdgeValue)
                        * this.QISignal.m_Signal.SampleRate * Math.Pow(10, 6.0); ;
                    // Once the first half of a pair has been seen (bitState true), the next
                    // interval is taken as the second half whatever its length.
                    if (BitInterval < (this.SampleASKFreq + 110) || bitState)
                    {
                        bitState = !bitState;
                        if (bitState == false)
                        {
                            var precedingTimeInterval = this.QISignal.m_EdgeArray[i + 1].EdgeValue - currentEdgeValue;
                            double averageBitInterval = 0.0;
                            if (ListOfBitIntervals.Count > 0)
                            {
                                averageBitInterval = ListOfBitIntervals.Average();
                                if ((precedingTimeInterval < averageBitInterval - averageBitInterval * 0.05) || (precedingTimeInterval > averageBitInterval + averageBitInterval * 0.05))
                                {
                                    fixer = 1;
                                    break;
                                }
                            }
                            // The first completed pair is always accepted, because there is no
                            // average to compare it with yet.
                            ListOfBitIntervals.Add(precedingTimeInterval);
                        }
                        else
                        {
                            currentEdgeValue = this.QISignal.m_EdgeArray[i].EdgeValue;
                        }
                    }
                    else
                    {
                        break;
                    }
                }

                // The glitch detection
                // Add a filter that will remove the small width intervals from the list;
                // To filter out the glitches detected
                bitState = false;
                currentEdgeValue = 0.0;
                double SampleASKFreq = 500 * Math.Pow(10, -6); //500us 
                double IntervalToDetectGlitch = SampleASKFreq / this.QISignal.m_Signal.SampleRate;
                // Here the 500 µs value is in seconds, so filterValue is 25 µs. Two edges at most
                // that far apart, e.g. 10 samples at 2.5e-6 s, are both flagged as a glitch.
                double filterValue = (SampleASKFreq / 2) * 0.1; //  *0.1 means  10% of half of 1Tb

                for (int i = 0; i < this.QISignal.m_EdgeArray.Count - 1; i++)
                {
                    double glitchInterval = (this.QISignal.m_EdgeArray[i + 1].EdgeValue - this.QISignal.m_EdgeArray[i].EdgeValue) * this.QISignal.m_Signal.SampleRate;
                    if (glitchInterval <= filterValue)
                    {
                        // The flags are set on the shared edge array and are never cleared here,
                        // so they carry into later calls. The i++ skips the second edge so it is
                        // not paired again with the edge after it.
                        this.QISignal.m_EdgeArray[i].IsGlitchFound = true;
                        this.QISignal.m_EdgeArray[i + 1].IsGlitchFound = true;
                        i++;
                    }
                }

                // Once all the intervals are obtained and validated, we can start creating the bit intervals
                var bitIntervals = new List<double>();
                var bitIntervals_One = new List<double>();
                fixer = 0;
                // Pairs each unflagged edge i with the next unflagged edge. A short interval
                // toggles bitState: turning it on records edge i as a one bit's start, and turning
                // it off emits a one bit from that start to edge next, with edge i as its middle.
                // A long interval while bitState is off emits a zero bit from i to next. Because
                // next must stay below Count - 1, the last edge never closes a bit.
                for (int i = fixer; i < this.QISignal.m_EdgeArray.Count - 2; i++)
                {
                    QIBitList newBit = null;
                    if (this.QISignal.m_EdgeArray[i].IsGlitchFound) continue;
                    int next = i + 1;
                    while (next < this.QISignal.m_EdgeArray.Count - 1 && this.QISignal.m_EdgeArray[next].IsGlitchFound) next++;
                    if (next >= this.QISignal.m_EdgeArray.Count - 1) break;
                    double CurrentBitInterval = (this.QISignal.m_EdgeArray[next].EdgeValue - this.QISignal.m_EdgeArray[i].EdgeValue) * this.QISignal.m_Signal.SampleRate * Math.Pow(10, 6.0); ;
                    if (CurrentBitInterval < (this.SampleASKFreq + 110) || bitState)
                    {
                        bitState = !bitState;
                        if (bitState == false)
                        {
                            newBit = new QIBitList(1, currentEdgeValue, this.QISignal.m_EdgeArray[next].EdgeValue, this.QISignal.m_Signal.SampleRate, this.QISignal.m_Signal.Signal_St_time);
                            newBit.bitInfo.BitMidIndex = this.QISignal.m_EdgeArray[i].EdgeValue;
                            newBit.bitInfo.edgeType = this.QISignal.m_EdgeArray[i].Type;
                            // Takes the type of the edge at i - 1, which is the bit's opening edge
                            // when no glitch edges lie between them. bitInfo keeps the middle
                            // edge's type instead.
                            newBit.edgeType = this.QISignal.m_EdgeArray[i - 1].Type;
                        }
                        else
                        {
                            currentEdgeValue = this.QISignal.m_EdgeArray[i].EdgeValue;
                        }
                    }
                    else
                    {
                        bitState = false;
                        // First sample in the sequence will be neglected, as we do not know if it is 1 or 0
                        if (i != 0)
                        {
                            // Example: edges 200 samples apart at 2.5e-6 s give 500 µs, not below
                            // 360, so a zero bit spans them.
                            newBit = new QIBitList(0, this.QISignal.m_EdgeArray[i].EdgeValue, this.QISignal.m_EdgeArray[next].EdgeValue, this.QISignal.m_Signal.SampleRate, this.QISignal.m_Signal.Signal_St_time);
                            newBit.edgeType = this.QISignal.m_EdgeArray[i].Type;
                        }
                    }
                    if (newBit != null)
                    {
                        var bitInterval = newBit.StopBitIndex - newBit.StartBitIndex;
                        bitIntervals.Add(bitInterval);
                        // EyeStartBitIndex equals StartBitIndex unless the microprobes block below
                        // recenters it.
                        newBit.EyeStartBitIndex = newBit.StartBitIndex;
                        this.BitList.Add(newBit);
                    }
                }

                // Centers each bit in an average-length eye window. A 190-sample bit with a
                // 200-sample average gets addSample 5, so its EyeStartBitIndex is StartBitIndex -
                // 5; a longer bit moves the other way. The averages go into CurveMethodYth's
                // static fields, which all instances share.
                if (FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.IsMicroprobesSetup, false) && bitIntervals.Count > 0)
                {
                    // Averages are only taken when there are bits (and 1 bits) to average.
                    double AvgBitInterval = bitIntervals.Average();
                    CurveMethodYth.BitIntervalAverage_Samples = AvgBitInterval;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Average bit interval: {AvgBitInterval}");
                    for (int bit = 0; bit < BitList.Count; bit++)
                    {
                        QIBitList cbit = BitList[bit];
                        if (cbit.BitValue == 1)
                        {
                            // Half-bit length of a one bit: samples from its start to its middle
                            // edge.
                            bitIntervals_One.Add(cbit.bitInfo.BitMidIndex - cbit.StartBitIndex);
                        }
                        double diff = cbit.StopBitIndex - cbit.StartBitIndex;
                        double addSample = (AvgBitInterval - diff) / 2;
                        cbit.EyeStartBitIndex = cbit.StartBitIndex - addSample;
                    }
                    if (bitIntervals_One.Count > 0)
                        CurveMethodYth.HalfBitIntervalAverage_Samples = bitIntervals_One.Average();
                }

                // check if bitState is set to 1 and the last bit is not processed; If so, process it
                if (bitState && currentEdgeValue > 0)
                {
                    {
                        // A one bit still open at the end is closed by giving it the length of the
                        // last listed bit; with an empty list it is dropped. It is added after the
                        // averaging, so it keeps EyeStartBitIndex and BitMidIndex at 0 and its
                        // edge type Undefined.
                        if (this.BitList.Count > 0)
                        {
                            QIBitList bitToUpdate = this.BitList.Last();
                            this.BitList.Add(new QIBitList(1, currentEdgeValue, currentEdgeValue + (bitToUpdate.StopBitIndex - bitToUpdate.StartBitIndex), this.QISignal.m_Signal.SampleRate, this.QISignal.m_Signal.Signal_St_time));
                        }
                    }
                }
            }

            LogBitListToCsv();
        }

        /// <summary>
        /// Each step runs only when IsEnableDebugLogger is set. The bit list CSV is created first,
        /// replacing any old file, and WriteDMA3RawData then appends to that same file, so the
        /// order matters. An exception in any step is logged and skips the steps after it.
        /// </summary>
        private void LogBitListToCsv()
        {
            try
            {
                if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.IsEnableDebugLogger))
                {
                    using (StreamWriter writer = new StreamWriter(QISignal.BitListFilePath))
                    {
                        writer.WriteLine("SlNo,BitValue,StartBitIndex,StopBitIndex,Difference,edgeType"); // CSV header

                        for (int i = 0; i < this.BitList.Count; i++)
                        {
                            writer.WriteLine(i.ToString() + ',' + this.BitList[i].BitValue.ToString() + ',' + this.BitList[i].StartBitIndex.ToString() + ',' + this.BitList[i].StopBitIndex.ToString() + ',' + (this.BitList[i].StopBitIndex - this.BitList[i].StartBitIndex).ToString() + ',' + this.BitList[i].edgeType.ToString());
                        }
                    }

                }
                if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.IsEnableDebugLogger))
                    WriteDMA3RawData();

                if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.IsEnableDebugLogger))
                    UpdateDataChunkBufferToCSV();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// Writes one CSV column per bit of raw DataChunkBuffer samples, from the truncated start
        /// index through the stop index inclusive. Adjacent bits therefore share their boundary
        /// sample. Columns are grouped by ReorderColumnsBasedOnEdgeTypeAndBitValue, and shorter
        /// columns leave empty cells.
        /// </summary>
        public void UpdateDataChunkBufferToCSV()
        {
            if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.IsEnableDebugLogger))
            {
                // Extract directory path and base file name from this.QISignal.BitListFilePath
                string directory = System.IO.Path.GetDirectoryName(this.QISignal.BitListFilePath);
                // Only the file-name part is changed; a name without _BitList_EYE makes this path
                // equal to the bit list file, which is then overwritten.
                string filename = System.IO.Path.GetFileName(this.QISignal.BitListFilePath).Replace("_BitList_EYE", "_DataChunk_EYE");
                string dataChunkCsvPath = System.IO.Path.Combine(directory, filename);

                string plotpath;
                // Write data

                using (StreamWriter writer = new StreamWriter(dataChunkCsvPath))
                {
                    // One column of voltages per bit
                    List<List<double>> columns = new List<List<double>>();
                    // Counted over every bit, including bits the reordering leaves out, so the row
                    // count can exceed every written column.
                    int maxRows = 0;

                    // First, extract the voltages from this.DataChunkBuffer
                    for (int i = 0; i < this.BitList.Count; i++)
                    {
                        int start = (int)this.BitList[i].StartBitIndex;
                        int end = (int)this.BitList[i].StopBitIndex;
                        List<double> columnData = new List<double>();

                        for (int j = start; j <= end && j < this.QISignal.m_Signal.DataChunkBuffer.Length; j++)
                        {
                            columnData.Add(this.QISignal.m_Signal.DataChunkBuffer[j]);
                        }
                        if (columnData.Count > maxRows)
                            maxRows = columnData.Count;
                        columns.Add(columnData);
                    }

                    //reordered columsn, write teh header
                    Tuple<List<List<double>>, List<string>> tupleObj = ReorderColumnsBasedOnEdgeTypeAndBitValue(columns);
                    columns = tupleObj.Item1;
                    List<string> headers = tupleObj.Item2;

                    // Second, write the headers
                    for (int j = 0; j < headers.Count; j++)
                    {
                        writer.Write(headers[j]);
                        if (j < headers.Count - 1)
                            writer.Write(",");
                    }
                    writer.WriteLine();

                    // Write the column values
                    for (int row = 0; row < maxRows; row++)
                    {
                        for (int col = 0; col < columns.Count; col++)
                        {
                            if (row < columns[col].Count)
                                writer.Write(columns[col][row]);
                            if (col < columns.Count - 1)
                                writer.Write(",");
                        }
                        writer.WriteLine();
                    }
                }

                // Generate a plot image for the CSV file
                filename = System.IO.Path.GetFileName(this.QISignal.BitListFilePath).Replace("_BitList_EYE", "_chart_EYE");

                // The image is built from the CSV just written and named like it, with _chart_EYE
                // and a .png extension.
                plotpath = System.IO.Path.ChangeExtension(System.IO.Path.Combine(directory, filename), ".png");
                EyeDataCheck.GenerateSmoothLinePlot(dataChunkCsvPath, plotpath);
            }
        }

        #region RearrangingBitList
        /// <summary>
        /// Groups columns as falling one bits, rising one bits, falling zero bits, then rising zero
        /// bits, keeping bit order inside each group; headers read like Bit1_FALLING. A bit with
        /// any other edge type, such as the Undefined closing bit from UpdateBitList, is left out
        /// of both lists. Relies on columns holding one entry per BitList entry, in the same order.
        /// </summary>
        private Tuple<List<List<double>>, List<string>> ReorderColumnsBasedOnEdgeTypeAndBitValue(List<List<double>> columns)
        {
            List<List<double>> risingOne = new List<List<double>>();
            List<List<double>> fallingOne = new List<List<double>>();
            List<List<double>> risingZero = new List<List<double>>();
            List<List<double>> fallingZero = new List<List<double>>();

            List<string> risingOne_hdr = new List<string>();
            List<string> fallingOne_hdr = new List<string>();
            List<string> risingZero_hdr = new List<string>();
            List<string> fallingZero_hdr = new List<string>();

            List<string> headers = new List<string>();
            for (int i = 0; i < this.BitList.Count; i++)
            {
                QIBitList bit = this.BitList[i];
                if (bit.BitValue == 1)
                {
                    if (bit.edgeType == EdgeType.FALLING)
                    {
                        fallingOne.Add(columns[i]);
                        fallingOne_hdr.Add($"Bit{bit.BitValue}_{bit.edgeType}");
                    }
                    else if (bit.edgeType == EdgeType.RISING)
                    {
                        risingOne.Add(columns[i]);
                        risingOne_hdr.Add($"Bit{bit.BitValue}_{bit.edgeType}");
                    }
                }
                else if (bit.BitValue == 0)
                {
                    if (bit.edgeType == EdgeType.FALLING)
                    {
                        fallingZero.Add(columns[i]);
                        fallingZero_hdr.Add($"Bit{bit.BitValue}_{bit.edgeType}");
                    }
                    else if (bit.edgeType == EdgeType.RISING)
                    {
                        risingZero.Add(columns[i]);
                        risingZero_hdr.Add($"Bit{bit.BitValue}_{bit.edgeType}");
                    }
                }

            }

            // add all colums 
            var result = new List<List<double>>();
            result.AddRange(fallingOne);
            result.AddRange(risingOne);
            result.AddRange(fallingZero);
            result.AddRange(risingZero);

            headers.AddRange(fallingOne_hdr);
            headers.AddRange(risingOne_hdr);
            headers.AddRange(fallingZero_hdr);
            headers.AddRange(risingZero_hdr);

            return new Tuple<List<List<double>>, List<string>>(result, headers);
        }
        #endregion

        /// <summary>
        /// Appends a line to the bit list file: "DMA3, &lt;count&gt;," then the bit values in
        /// bracketed groups of eight. The group in progress when the loop ends is written as it
        /// stands. For example, 9 bits 101100101 give [10110010],[1, and a count that is a multiple
        /// of eight ends with [,.
        /// </summary>
        private void WriteDMA3RawData()
        {

            int wordbitsizePerLine = 8;
            string wordstr = "[";
            int bitcntperline = 0;

            try
            {
                using (StreamWriter writer = new StreamWriter(QISignal.BitListFilePath, true))
                {
                    writer.WriteLine("");
                    writer.Write($"DMA3, {this.BitList.Count},");
                    for (int i = 0; i < this.BitList.Count; i++)
                    {
                        wordstr += this.BitList[i].BitValue.ToString();
                        bitcntperline += 1;
                        if (bitcntperline == wordbitsizePerLine)
                        {
                            wordstr += "]";
                            writer.Write(wordstr + ",");

                            bitcntperline = 0;
                            wordstr = "[";
                        }

                    }
                    if (wordstr != "")
                    {
                        writer.Write(wordstr + ",");
                    }
                    writer.Close();

                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// Splits samples into high and low sets keyed by sample index. For each bit, windows
        /// centered a quarter and three quarters of the way into the bit are averaged. A window
        /// whose mean is at least Yth goes wholly into SHi, otherwise into SLo. Samples past the
        /// end of DataChunkBuffer are left out. A duplicate key makes Add throw; the exception is
        /// logged and the dictionaries keep what was added before it.
        /// </summary>
        public Boolean Get_SHi_SLo(double Yth, out Dictionary<int, double> SHi, out Dictionary<int, double> SLo)
        {
            Boolean result = false;
            SHi = new Dictionary<int, double>();
            SLo = new Dictionary<int, double>();
            try
            {
                QISignalLane signal = this.QISignal;
                if (this.BitList.Count > 0)
                {
                    for (int i = 0; i < this.BitList.Count; i++)
                    {
                        Dictionary<int, double> BitValues = new Dictionary<int, double>();
                        Dictionary<int, double> BitValues2 = new Dictionary<int, double>();

                        int bitstart = (int)this.BitList[i].StartBitIndex;
                        int bitstop = (int)this.BitList[i].StopBitIndex;

                        // Half-width in samples of 50 µs. Example: a 200-sample bit lasting 5e-4 s
                        // gives 200 / 5e-4 * 5e-5 = 20, so with s1start at start+50 the window
                        // runs from start+30 to start+69.
                        int Binterval = (int)((bitstop - bitstart) / this.BitList[i].BitInterval_s * 50 * Math.Pow(10, -6));

                        int s1start = bitstart + (bitstop - bitstart) / 4;
                        int s2start = bitstart + 3 * (bitstop - bitstart) / 4;

                        // Only samples inside the bit are tested, so a window wider than the bit
                        // is clipped to it.
                        for (int sample = bitstart; sample < bitstop; sample++)
                        {

                            if (sample >= s1start - Binterval && sample < s1start + Binterval)
                            {
                                if (sample < signal.m_Signal.DataChunkBuffer.Count())
                                {
                                    BitValues.Add(sample, signal.m_Signal.DataChunkBuffer[sample]);
                                }
                            }
                            if (sample >= s2start - Binterval && sample < s2start + Binterval)
                            {
                                if (sample < signal.m_Signal.DataChunkBuffer.Count())
                                {
                                    BitValues2.Add(sample, signal.m_Signal.DataChunkBuffer[sample]);
                                }

                            }

                        }


                        // check the values against Yth for s1
                        if (BitValues.Count > 0)
                        {
                            // The window mean decides the side, not each sample, so a window
                            // straddling a transition goes entirely into one set.
                            if (BitValues.Values.Average() >= Yth)
                            {
                                foreach (KeyValuePair<int, double> kvp in BitValues)
                                {
                                    SHi.Add(kvp.Key, kvp.Value);
                                }
                            }
                            else
                            {
                                foreach (KeyValuePair<int, double> kvp in BitValues)
                                {
                                    SLo.Add(kvp.Key, kvp.Value);
                                }

                            }
                        }
                        // check the values against Yth for s2
                        if (BitValues2.Count > 0)
                        {
                            if (BitValues2.Values.Average() >= Yth)
                            {
                                foreach (KeyValuePair<int, double> kvp in BitValues2)
                                {
                                    SHi.Add(kvp.Key, kvp.Value);
                                }
                            }
                            else
                            {
                                foreach (KeyValuePair<int, double> kvp in BitValues2)
                                {
                                    SLo.Add(kvp.Key, kvp.Value);
                                }

                            }
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
            return result;
        }


        /// <summary>
        /// For each one bit, produces three sample offsets from its StartBitIndex: S1 at its start,
        /// Smid at its middle edge and S2 at its stop, so the three lists stay equal in length. The
        /// loop stops before the last bit, so that bit is never included. On a microprobes setup
        /// every offset is shifted by half the gap between
        /// CurveMethodYth.HalfBitIntervalAverage_Samples and this bit's own half length. That
        /// average must already have been set by UpdateBitList.
        /// </summary>
        public Boolean Get_SLeft_SRight(double Yth, out List<double> S1, out List<double> Smid, out List<double> S2)
        {
            Boolean result = false;
            //At this level only 1s have to be detected. So SLeft and SRight are created in calc on bits use.
            S1 = new List<double>();
            S1 = new List<double>();
            Smid = new List<double>();
            S2 = new List<double>();
            try
            {
                if (FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.IsMicroprobesSetup, false))
                {
                    for (int i = 0; i < this.BitList.Count - 1; i++)
                    {
                        QIBitList bit = this.BitList[i];
                        if (bit.BitValue == 1)
                        {
                            double ExpectedExistingSamples = bit.bitInfo.BitMidIndex - bit.StartBitIndex;
                            // Example: an average half length of 100 and this bit's 96 give 2, so
                            // Smid is 98, and a 190-sample bit gets S2 of 192.
                            double ExpectedSampleForS1 = (CurveMethodYth.HalfBitIntervalAverage_Samples - ExpectedExistingSamples) / 2;
                            S1.Add(ExpectedSampleForS1);
                            double ExpectedExistingSamples_s2 = ((bit.StopBitIndex - bit.StartBitIndex));
                            double ExpectedSampleFroS2 = ExpectedExistingSamples_s2 + ExpectedSampleForS1;
                            S2.Add(ExpectedSampleFroS2);
                            if (bit.BitValue == 1)
                            {
                                double ExpectedExistingSamples_Mid = bit.bitInfo.BitMidIndex - bit.StartBitIndex;
                                double ExpectedSampleFroMid = ExpectedExistingSamples_Mid + ExpectedSampleForS1;
                                Smid.Add(ExpectedSampleFroMid);
                            }
                        }
                    }
                }
                else
                {
                    // Without microprobes the offsets are the bit's own: 0, its middle edge offset
                    // and its length.
                    for (int i = 0; i < this.BitList.Count - 1; i++)
                    {
                        QIBitList bit = this.BitList[i];
                        if (bit.BitValue == 1)
                        {
                            S1.Add(0);
                            double ExpectedExistingSamples_Mid = bit.bitInfo.BitMidIndex - bit.StartBitIndex;
                            double ExpectedSampleFroMid = ExpectedExistingSamples_Mid;
                            Smid.Add(ExpectedSampleFroMid);
                            double ExpectedExistingSamples_s2 = ((bit.StopBitIndex - bit.StartBitIndex));
                            double ExpectedSampleFroS2 = ExpectedExistingSamples_s2;
                            S2.Add(ExpectedSampleFroS2);

                        }

                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} {ex}");
            }
            return result;
        }

        public QISignalLane GetSignalData()
        {
            return this.QISignal;
        }
    }
}
