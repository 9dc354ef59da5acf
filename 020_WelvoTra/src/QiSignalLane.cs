/*
 * Loads a sampled waveform for one signal line, trims it to a leading time window, and finds
 * bursts of activity by scanning sample values for a swing above a threshold, then gathers edge
 * crossings into m_EdgeArray. That list is the state the methods share: the edge-search methods
 * fill it, while DumpEdges, FindAverageBitInterval and GetTimePeriods read it. One of the
 * ReadSignal overloads must therefore run before anything touches m_Signal, and edges must be
 * found before periods are derived from them. Periods measured between edges of the same type then
 * feed the operating-point, modulation-depth and cycles-per-bit calculations. Further helpers
 * smooth the buffer with a moving average or drop samples that fall outside a band taken from an
 * early slice of the record.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace WelvoTra
{
    /// <summary>
    /// Holds one waveform, the settings used to build an edge reference, and the edge list that its
    /// methods overwrite, so results from an earlier edge search do not survive a later one that
    /// clears or refills m_EdgeArray.
    /// </summary>
    public class QISignalLane
    {
        /// <summary>
        /// Assigned only by the ReadSignal overloads; every other method dereferences it, so it
        /// must be set first.
        /// </summary>
        public ISignal m_Signal;
        /// <summary>
        /// When true, GetEdgeReference and GetEdgeReferenceCurveMethod derive the threshold from
        /// the high and low levels, and the three m_Prop fields below are ignored.
        /// </summary>
        public bool m_ProCalculateRefTypeAuto;
        /// <summary>
        /// Consulted only when auto mode is off: ABSOLUTE passes just the voltage and hysteresis to
        /// Edge, and any other value also passes the high and low levels.
        /// </summary>
        public RefType m_PropSlectedReferenceType;
        /// <summary>
        /// Defaults of 0.5 and 0.1 (for the next field) come from the constructor and apply only
        /// when auto mode is off.
        /// </summary>
        public double m_PropSelectedRefVoltage;
        public double m_PropSelectedRefHysterisys;

        /// <summary>
        /// Rebuilt by every edge-search call and passed straight to the signal's FindEdgeCrossings.
        /// </summary>
        Edge m_EdgeRef;
        /// <summary>
        /// Filled through a ref argument by the signal's FindEdgeCrossings; FindNextBurst_Optimized
        /// clears it before each search, but the UpdateEdgeCrossings overloads do not clear it
        /// themselves.
        /// </summary>
        public List<EdgeData> m_EdgeArray = new List<EdgeData>();

        /// <summary>
        /// DumpEdges writes here only when this is non-empty and the report-open property is true;
        /// each dump overwrites the file.
        /// </summary>
        public string EdgeFilePath = "";
        public string BitListFilePath = "";
        public string PktInfo = "";
        public string CurveFilePathYth = "";

        /// <summary>
        /// Starts in auto-reference mode, so the explicit reference voltage and hysteresis take
        /// effect only after the caller turns auto mode off.
        /// </summary>
        public QISignalLane(string pktInfo = "")
        {
            m_ProCalculateRefTypeAuto = true;
            m_PropSlectedReferenceType = RefType.ABSOLUTE;
            m_PropSelectedRefVoltage = 0.5;
            m_PropSelectedRefHysterisys = 0.1;

            m_EdgeArray = new List<EdgeData>();

            PktInfo = pktInfo;
        }

        /// <summary>
        /// The host's factory picks the signal object from the path; the waveform is then read and
        /// trimmed to its first maxTimeInterval_ms milliseconds. A value of zero or less keeps the
        /// whole record.
        /// </summary>
        public void ReadSignal(string FilePath, int maxTimeInterval_ms = 45)
        {
            m_Signal = FWAppObj.FWHost.SignalClassFactory.GetSignalObject(FilePath);
            m_Signal.Name = "QI Line";
            m_Signal.ReadWaveform();

            // SampleRate is used throughout as seconds per sample (sample count = time /
            // SampleRate), and a value of exactly 1 is replaced with 2.5E-6.
            if (m_Signal.SampleRate == 1)
                m_Signal.SampleRate = 2.5E-6;

            //Get only 45ms data from the whole data sample.
            if (maxTimeInterval_ms > 0)
            {
                // Window length in samples, truncated: 45 ms at 2.5E-6 s per sample gives 0.045 /
                // 2.5E-6 = 18000 samples.
                int ArraySize = (int)(maxTimeInterval_ms / 1000.0 / m_Signal.SampleRate);
                List<double> DataSamples = new List<double>();
                // A record shorter than the window is kept whole instead of being read past its
                // end.
                if (m_Signal.DataChunkBuffer.Length < ArraySize) { ArraySize = m_Signal.DataChunkBuffer.Length; }
                for (int i = 0; i < ArraySize; i++)
                {
                    DataSamples.Add(m_Signal.DataChunkBuffer[i]);
                }
                // The trimmed copy replaces the buffer, so later index-based reads only see the
                // first window.
                m_Signal.DataChunkBuffer = DataSamples.ToArray();
            }
        }

        /// <summary>
        /// Same trimming as the file overload, but the samples come from an in-memory channel list;
        /// there is no fallback for a SampleRate of 1 here.
        /// </summary>
        public void ReadSignal(List<double> chData, int maxTimeInterval_ms = 45)
        {
            try
            {
                // The file name is passed to the constructor, but the samples are taken from
                // chData by ReadWaveFormHW on the next lines.
                m_Signal = new CsvWfmFormat("sample.csv", true);
                m_Signal.Name = "QI Line";
                m_Signal.ReadWaveFormHW(chData);

                //Get only 45ms data from the whole data sample.
                if (maxTimeInterval_ms > 0)
                {
                    int ArraySize = (int)(maxTimeInterval_ms / 1000.0 / m_Signal.SampleRate);
                    List<double> DataSamples = new List<double>();
                    if (m_Signal.DataChunkBuffer.Length < ArraySize) { ArraySize = m_Signal.DataChunkBuffer.Length; }
                    for (int i = 0; i < ArraySize; i++)
                    {
                        DataSamples.Add(m_Signal.DataChunkBuffer[i]);
                    }
                    m_Signal.DataChunkBuffer = DataSamples.ToArray();
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged at developer level; the caller gets no signal, and
                // m_Signal may already have been replaced.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Developer, string.Format("{0}{1}",MethodInfo.GetCurrentMethod().Name,ex));
            }
            
        }

        /// <summary>
        /// Searches forward from dStIndex for a burst and, on success, leaves its edges in
        /// m_EdgeArray, returns the average bit interval through dAvgBitInterval (in sample units,
        /// 5.0 when not computed) and sets dStartOfNextBurst to the sample index just past the
        /// burst. It returns false if the start is out of range, if no turning point is found
        /// before the end of the record, if a candidate burst yields no edges, or if an exception
        /// is caught.
        /// </summary>
        public bool FindNextBurst_Optimized(double dStIndex, out double dAvgBitInterval, ref double dStartOfNextBurst)
        {
            bool bResult = true;
            dAvgBitInterval = 5.0;
            long I;
            long Size;
            double edgeVoltage;
            double tempdData;
            double deltaDiff;
            double ef;
            double LowerExceeding;
            bool isrampDown;
            try
            {
                I = (long)dStIndex;
                Size = m_Signal.RecordLength;
                // ef is the swing from the reference sample that marks the onset of a rise or
                // fall; LowerExceeding is how far the signal must then retreat from its extreme.
                // Both are in sample-value units.
                ef = 0.4;
                LowerExceeding = 0.25;
                isrampDown = false;
                // When the property parses as true, the retreat threshold is read from another
                // property and divided by 1000, so "150" becomes 0.15. A failed double.TryParse
                // leaves it at 0, and then any retreat at all ends the scan.
                bool.TryParse(FWAppObj.FWHost.PropertyBag.GetValue(PropertyItem.UpMethodConvertWaveform.ToString()), out isrampDown);
                if (isrampDown)
                {
                    double.TryParse(FWAppObj.FWHost.PropertyBag.GetValue(PropertyItem.CDUpDwnConvertionlowerLimit.ToString()), out LowerExceeding);
                    LowerExceeding /= 1000.0;
                }
                edgeVoltage = m_Signal.GetSafeData(I);
                tempdData = 0.0;
                deltaDiff = 0.0;
                // These are sample counts despite the names: time divided by seconds per sample.
                // At 2.5E-6, minTime_Period_us is 2 and minTime_Delta_us is about 1.33, which the
                // long casts below truncate to 1.
                double maxTime_Burst_us = 1.25E-6 / m_Signal.SampleRate;
                double minTime_Period_us = 5E-6 / m_Signal.SampleRate;
                double minTime_Delta_us = (10E-6 / 3) / m_Signal.SampleRate;
                double halfStepSize_us = minTime_Delta_us / 2;
                int noOf1sMargin = 100;

                List<EdgeData> sampleEdges = new List<EdgeData>();
                bool isSkipRandomLogicueDeviationMargin = false;
                if (isSkipRandomLogicueDeviationMargin)
                {
                    List<EdgeData> highLowLocalMax_MinSample = new List<EdgeData>();
                    Edge dEdgeRef = GetEdgeReference(m_Signal.HighValue, m_Signal.LowValue);
                    int ErrorStatus = 0;
                    if (!m_Signal.FindEdgeCrossings(10000, dEdgeRef, ref highLowLocalMax_MinSample, ref ErrorStatus))
					{
					}

					double samplesecond = m_Signal.SampleRate;
                    for (int i = 2; i < highLowLocalMax_MinSample.Count; i++)
                    {
                        double EdgeGap = highLowLocalMax_MinSample[i].EdgeValue - highLowLocalMax_MinSample[i - 2].EdgeValue;
                        double Uiinterval = 1 / (EdgeGap * samplesecond);
                        string TimeInterval = StaticHelpers.FormatNumber(Uiinterval, Units.NANO);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, TimeInterval);
                    }
                }
                
                EdgeType edgeType;
                double lastEdgeHigh = 0;
                double lastEdgeLow = 0;
                long burstIndex = 0;
                bool isBurstEndPosCorrect = false;

                if(dStIndex >= 0 && dStIndex < Size)
                {
                    // Each pass rescans from I; the loop ends only on success (break) or on one of
                    // the failure breaks.
                    while (!isBurstEndPosCorrect)
                    {
                        edgeType = EdgeType.unknown;
                        bool isBurstEndCaculated = false;
                        // The reference level for onset detection is the sample at the current
                        // start index.
                        edgeVoltage = m_Signal.GetSafeData(I);
                        edgeType = EdgeType.unknown;

                        //Find Bit Pattern
                        for (long Index = I; Index < Size; Index++)
                        {
                            // Until a direction is known, deltaDiff is the distance from the
                            // reference. For example, a reference of 0.1 and a sample of 0.6 give
                            // 0.5 > 0.4, which sets a rise.
                            tempdData = m_Signal.GetSafeData(Index);
                            deltaDiff = Math.Abs(tempdData - edgeVoltage);
                            if (edgeType == EdgeType.rise)
                            {
                                // After a rise, the running peak is tracked and the scan stops at
                                // the first sample more than LowerExceeding below it. For example,
                                // with a peak of 3.0 and 0.25, it stops at the first sample under
                                // 2.75.
                                lastEdgeHigh = Math.Max(lastEdgeHigh, tempdData);
                                deltaDiff = lastEdgeHigh - tempdData;
                                if (deltaDiff > LowerExceeding)
                                {
                                    burstIndex = Index;
                                    isBurstEndCaculated = true;
                                    break;
                                }
                            }
                            else if (edgeType == EdgeType.fall)
                            {
                                // The mirror case for a fall: the scan stops at the first sample
                                // more than LowerExceeding above the running trough.
                                lastEdgeLow = Math.Min(lastEdgeLow, tempdData);
                                deltaDiff = tempdData - lastEdgeLow;
                                if (deltaDiff > LowerExceeding)
                                {
                                    burstIndex = Index;
                                    isBurstEndCaculated = true;
                                    break;
                                }
                            }
                            else if (deltaDiff > ef)
                            {
                                if (tempdData > edgeVoltage)
                                    edgeType = EdgeType.rise;
                                else
                                    edgeType = EdgeType.fall;

                                // Both extremes are seeded with the first sample past the onset
                                // threshold, so only later samples can move them.
                                lastEdgeHigh = tempdData;
                                lastEdgeLow = tempdData;
                            }
                        }
                        // No turning point before the end of the record ends the search with
                        // false; m_EdgeArray keeps whatever an earlier pass left in it.
                        if (!isBurstEndCaculated) { bResult = false; break; }

                        // Builds a window around the turning point. For example, at index 1000
                        // with truncated delta 1 and period 2, stBurstIndex is 999, burstIndex
                        // becomes 1001 and endBurstIndex is 1001 + 40 = 1041.
                        long stBurstIndex = burstIndex - (long)minTime_Delta_us;
                        burstIndex = burstIndex + (long)minTime_Delta_us;
                        if (stBurstIndex < 0) { stBurstIndex = 0; }
                        if (burstIndex < 0) { burstIndex = 0; }
                        long endBurstIndex = burstIndex + 20 * (long)minTime_Period_us; // 20 = 10 bits sending in oxtsx and response

                        //Validate actual burst -> get local high low levels
                        tempdData = m_Signal.GetSafeData(burstIndex);
                        // The window's own extremes are measured from burstIndex up to, but not
                        // including, endBurstIndex.
                        lastEdgeLow = tempdData;
                        lastEdgeHigh = tempdData;
                        for (long i = burstIndex; i < endBurstIndex; i++)
                        {
                            tempdData = m_Signal.GetSafeData(i);
                            lastEdgeLow = Math.Min(lastEdgeLow, tempdData);
                            lastEdgeHigh = Math.Max(lastEdgeHigh, tempdData);
                        }
                        deltaDiff = Math.Abs(lastEdgeHigh - lastEdgeLow);
                        //Burst found but not correct burst...so skip this section of data 
                        if (deltaDiff > LowerExceeding)
                        {
                            // A first edge search uses the window extremes as levels; only a count
                            // between 11 and 499 edges leads on to the refined search.
                            m_EdgeArray.Clear();
                            UpdateEdgeCrossings(lastEdgeHigh, lastEdgeLow, stBurstIndex, endBurstIndex);
                            if (m_EdgeArray.Count > 10 && m_EdgeArray.Count < 500)
                            {
                                double dHigh = 0;
                                double dLow = 0;
                                // The shared helper refines the high and low levels from the
                                // window before the second search.
                                ModuleHelperTPT.CalculateVHighVLow(m_Signal, burstIndex, endBurstIndex, lastEdgeLow, lastEdgeHigh, out dHigh, out dLow);
                                // The stop gap is three truncated delta steps, which is 3 samples
                                // at 2.5E-6 s per sample.
                                long edgeGapForStopCondition = 3 * (long)minTime_Delta_us;

                                m_EdgeArray.Clear();
                                // The second search starts at stBurstIndex with no end index and
                                // passes the gap to the FindEdgeCrossings overload that takes a
                                // stop-gap argument.
                                UpdateEdgeCrossings_EdgeGapAsStopCondition(dLow, dHigh, stBurstIndex, edgeGapForStopCondition);
                                // More than 100 edges are needed here, which also keeps
                                // FindAverageBitInterval's reads of indices 49 to 99 within the
                                // list.
                                if (m_EdgeArray.Count > 100)
                                {   
                                    // The next burst is taken to start one stop gap after the last
                                    // edge, as a sample index.
                                    dStartOfNextBurst = m_EdgeArray[m_EdgeArray.Count - 1].EdgeValue + edgeGapForStopCondition;
                                    isBurstEndPosCorrect = true;
                                    dAvgBitInterval = FindAverageBitInterval();

                                    break;
                                }
                                else if (m_EdgeArray.Count > 0)
                                {
                                    // A short run of edges restarts the outer loop just past its
                                    // last edge instead of failing.
                                    I = (long)m_EdgeArray[m_EdgeArray.Count - 1].EdgeValue + edgeGapForStopCondition;
                                    continue;
                                }
                                else
                                {
                                    bResult = false;
                                    break;
                                }
                            }
                            // An edge count outside 11 to 499 skips past the whole window and
                            // keeps searching.
                            I = endBurstIndex;
                        }
                        else
                        {
                            // A window whose swing stays within LowerExceeding is also skipped.
                            I = endBurstIndex;
                        }
                    }
                    if (sampleEdges.Count > noOf1sMargin)
                    {
                        double dHigh = double.NaN;
                        double dLow = double.NaN;

                        double globalVlow = 0;
                        double globalVHigh = 0;
                        long burstStart = 0;
                        long burstStop = 0;
                        long burstEnd = 0;

                        tempdData = m_Signal.GetSafeData(burstStart);
                        dHigh = tempdData;
                        dLow = tempdData;
                        for (long i = burstStart; i < burstEnd; i++)
                        {
                            tempdData = m_Signal.GetSafeData(i);
                            dHigh = Math.Max(dHigh, tempdData);
                            dLow = Math.Min(dLow, tempdData);
                        }

                        //Try to find edges in enitre samples
                        ModuleHelperTPT.CalculateVHighVLow(m_Signal, burstStart, burstEnd, dLow, dHigh, out globalVHigh, out globalVlow);
                        UpdateEdgeCrossings(globalVlow, globalVHigh, burstStart, burstEnd);
                        if (m_EdgeArray.Count > noOf1sMargin)
                            dAvgBitInterval = FindAverageBitInterval();
                        else
                            bResult = false;


                    }
                    else
                    {

                    }
                }
                else
                {
                    // An out-of-range start returns false without touching m_EdgeArray.
                    bResult = false;
                }

            }
            catch (Exception ex)
            {
                // Any exception makes the search return false; dAvgBitInterval keeps its last
                // value and dStartOfNextBurst may be unchanged.
                bResult = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USB_PD_Lane : FindNextBurst_New() -> ", ex);
            }
            return bResult;
        }

        /// <summary>
        /// Builds a midpoint reference from dHigh and dLow, searches for edges between lStIndex and
        /// lSpIndex into m_EdgeArray, dumps them, and logs the start time, end time and elapsed
        /// milliseconds. It returns false only when an exception is caught; the timing is logged
        /// either way.
        /// </summary>
        public bool UpdateEdgeCrossings(double dHigh, double dLow, long lStIndex, long lSpIndex)
        {
            DateTime updateEdgeStratExecTime = DateTime.Now;

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Developer, "UpdateEdgeCorssing StartTime : " + updateEdgeStratExecTime.ToString("HH:mm:ss.fff"));
            bool bResult = true;
            try
            {
                
                if (FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.CurveMethodYthPermanentlyEnable, false))
                {
                    m_EdgeRef = GetEdgeReference(dHigh, dLow);
                }
                else
                {
                    m_EdgeRef = GetEdgeReference(dHigh, dLow);
                }
                
                m_Signal.FindEdgeCrossings(lStIndex, lSpIndex, m_EdgeRef, ref m_EdgeArray);
                DumpEdges();
            }
            catch (Exception ex)
            {
                bResult = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USB_PD_Lane : UpdateEdgeCrossings() -> ", ex);
            }
            DateTime updateEdgeEndExecTime = DateTime.Now;
            TimeSpan timeSpan_UpdateEdgeCrossingExecTime = updateEdgeEndExecTime - updateEdgeStratExecTime;

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Developer, "UpdateEdgeCorssing End Time: " + updateEdgeEndExecTime.ToString("HH:mm:ss.fff"));

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Developer, "UpdateEdgeCorssing Execution time : " + timeSpan_UpdateEdgeCrossingExecTime.TotalMilliseconds.ToString() + " ms");

            return bResult;
        }

        /// <summary>
        /// The curve-method reference is used only when both the configuration flag and
        /// isCurveMethodYthApplicableM2 are true; otherwise this behaves like the four-argument
        /// overload.
        /// </summary>
        public bool UpdateEdgeCrossings(double dHigh, double dLow, long lStIndex, long lSpIndex, bool isCurveMethodYthApplicableM2)
        {
            DateTime updateEdgeStratExecTime = DateTime.Now;

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Developer, "UpdateEdgeCorssing StartTime : " + updateEdgeStratExecTime.ToString("HH:mm:ss.fff"));
            bool bResult = true;
            try
            {
                if (FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.CurveMethodYthPermanentlyEnable, false) && isCurveMethodYthApplicableM2)
                {
                    m_EdgeRef = GetEdgeReferenceCurveMethod(dHigh, dLow, this);
                }
                else
                {
                    m_EdgeRef = GetEdgeReference(dHigh, dLow);
                }

                m_Signal.FindEdgeCrossings(lStIndex, lSpIndex, m_EdgeRef, ref m_EdgeArray);
                DumpEdges();
            }
            catch (Exception ex)
            {
                bResult = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USB_PD_Lane : UpdateEdgeCrossings() -> ", ex);
            }
            DateTime updateEdgeEndExecTime = DateTime.Now;
            TimeSpan timeSpan_UpdateEdgeCrossingExecTime = updateEdgeEndExecTime - updateEdgeStratExecTime;

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Developer, "UpdateEdgeCorssing End Time: " + updateEdgeEndExecTime.ToString("HH:mm:ss.fff"));

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Developer, "UpdateEdgeCorssing Execution time : " + timeSpan_UpdateEdgeCrossingExecTime.TotalMilliseconds.ToString() + " ms");

            return bResult;
        }

        /// <summary>
        /// Writes one "index,type,position" line per edge. An exception, including a failed bool
        /// cast of the property, is logged and no further lines are written.
        /// </summary>
        private void DumpEdges()
        {
            try
            {
                if ((bool)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.TPTReportOpenStatus) && !String.IsNullOrEmpty(EdgeFilePath))
                {
                    using (StreamWriter Wr = new StreamWriter(EdgeFilePath))
                    {
                        for (int i = 0; i < m_EdgeArray.Count; i++)
                        {
                            Wr.WriteLine(i.ToString() + "," + m_EdgeArray[i].Type.ToString() + "," + m_EdgeArray[i].EdgeValue.ToString());
                        }
                        Wr.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(null) + ex);
            }
        }

        /// <summary>
        /// In auto mode the reference sits midway between the levels, with hysteresis of 15% of the
        /// span. For example, high 5 and low 1 give a reference of 3 and hysteresis of 0.6. The
        /// initial Edge(0.6, 0.2) is replaced on every path.
        /// </summary>
        private Edge GetEdgeReference(double dHigh, double dLow)
        {
            Edge edgeReference = new Edge(0.6, 0.2, EdgeType.any);
            double dVref = dLow + (dHigh - dLow) / 2;
            double dVhys = (dHigh - dLow) * 0.15;
            if (m_ProCalculateRefTypeAuto)
            {
                edgeReference = new Edge(dVref, dVhys, EdgeType.any);
            }
            else
            {
                if (m_PropSlectedReferenceType == RefType.ABSOLUTE)
                {

                    edgeReference = new Edge(m_PropSelectedRefVoltage, m_PropSelectedRefHysterisys, EdgeType.any);
                }
                else
                {
                    edgeReference = new Edge(m_PropSelectedRefVoltage, m_PropSelectedRefHysterisys, dHigh, dLow, EdgeType.any);
                }
            }

            if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.TPTReportOpenStatus))
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Developer, edgeReference.ToString());

            return edgeReference;
        }

        /// <summary>
        /// Same as GetEdgeReference, except that in auto mode the reference voltage comes from
        /// MPP_Development.CurveMethodYth.YthValue instead of the midpoint; the hysteresis is still
        /// 15% of the span.
        /// </summary>
        private Edge GetEdgeReferenceCurveMethod(double dHigh, double dLow, QISignalLane qISignal)
        {
            Edge edgeReference = new Edge(0.6, 0.2, EdgeType.any);
            double dVref = MPP_Development.CurveMethodYth.YthValue;
            double dVhys = (dHigh - dLow) * 0.15;
            if (m_ProCalculateRefTypeAuto)
            {
                edgeReference = new Edge(dVref, dVhys, EdgeType.any);
            }
            else
            {
                if (m_PropSlectedReferenceType == RefType.ABSOLUTE)
                {

                    edgeReference = new Edge(m_PropSelectedRefVoltage, m_PropSelectedRefHysterisys, EdgeType.any);
                }
                else
                {
                    edgeReference = new Edge(m_PropSelectedRefVoltage, m_PropSelectedRefHysterisys, dHigh, dLow, EdgeType.any);
                }
            }

            if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.TPTReportOpenStatus))
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Developer, edgeReference.ToString());

            return edgeReference;
        }

        /// <summary>
        /// Always uses the midpoint reference and the FindEdgeCrossings overload that takes a start
        /// index and a gap instead of an end index; exceptions are logged and return false.
        /// </summary>
        private bool UpdateEdgeCrossings_EdgeGapAsStopCondition(double dHigh, double dLow, long lStIndex, long dEdgeGapForStopCondition)
        {
            bool bResult = true;
            try
            {
                m_EdgeRef = GetEdgeReference(dHigh, dLow);
                m_Signal.FindEdgeCrossings(lStIndex, m_EdgeRef, ref m_EdgeArray, dEdgeGapForStopCondition);

                DumpEdges();
            }
            catch (Exception ex)
            {
                bResult = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USB_PD_Lane : UpdateEdgeCrossings() -> ", ex);
            }
            return bResult;
        }

        /// <summary>
        /// Averages edge spacing in sample units. It takes the largest gap among edges 50 to 59,
        /// then averages every gap from edge 50 to 99 that lies within 15% of that maximum. For
        /// example, a maximum of 40 gives a band of 34 to 46, so gaps 40, 20 and 39 average to
        /// 39.5.
        /// </summary>
        private double FindAverageBitInterval()
        {
            double dResult = 5.0;

            int ignoreEdgesFirst = 50;
            double tempVar1 = 0;
            double tempVar2 = 0;
            try
            {
                // Each gap runs from edge i-1 to edge i, so this reads edges 49 to 59.
                for (int i = ignoreEdgesFirst; i < ignoreEdgesFirst + 10; i++)
                {
                    tempVar2 = m_EdgeArray[i].EdgeValue - m_EdgeArray[i - 1].EdgeValue;
                    tempVar1 = Math.Max(tempVar1, tempVar2);
                }
                dResult = tempVar1;

                double total = 0;
                int okCount = 0;

                double lowLimit = 0.85 * tempVar1;
                double highLimit = 1.15 * tempVar1;

                // Reads up to edge 99, so fewer than 100 edges throws; the catch then returns 5.0
                // or, if the first loop finished, its maximum.
                for (int i = ignoreEdgesFirst; i < 100; i++)
                {
                    tempVar2 = m_EdgeArray[i].EdgeValue - m_EdgeArray[i - 1].EdgeValue;
                    if (tempVar2 >= lowLimit && tempVar2 <= highLimit)
                    {
                        total += tempVar2;
                        okCount++;
                    }
                }
                // With only one gap in the band, the maximum from the first loop is returned
                // instead of an average.
                if (okCount > 1)
                {
                    dResult = total / okCount;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USB_PD_Lane : FindAverageBitInterval() -> ", ex);
            }


            return dResult;
        }

        /// <summary>
        /// Turns m_EdgeArray into periods between successive edges of the same type, in
        /// nanoseconds, with start and end times in seconds. EdgeValue is a sample position, so for
        /// example 1000 samples at 2.5E-6 s per sample give 2.5E-3 s, or 2,500,000 ns. An empty
        /// edge list returns an empty list.
        /// </summary>
        public List<PowerCycleTimeperiod> GetTimePeriods()
        {
            List<PowerCycleTimeperiod> divisions = new List<PowerCycleTimeperiod>();

            if (m_EdgeArray.Count > 0)
            {
                int startindex = 0;
                EdgeData tempEdge = m_EdgeArray[0];
                EdgeData tempEdgepre = m_EdgeArray[0];

                PowerCycleTimeperiod duration = new PowerCycleTimeperiod();
                double tempDurationNSec = 0;
                for (int i = startindex + 1; i < m_EdgeArray.Count; i++)
                {
                    // tempEdgepre tracks the last type change, so this measures how long the level
                    // lasted before the current edge.
                    if (m_EdgeArray[i].Type != tempEdgepre.Type)
                    {
                        tempDurationNSec = (m_EdgeArray[i].EdgeValue - tempEdgepre.EdgeValue) * m_Signal.SampleRate * 1e9;
                        tempEdgepre = m_EdgeArray[i];

                        // An edge that ends a level shorter than 2439 ns is skipped and cannot
                        // close a period, although it still becomes the new tempEdgepre.
                        if (tempDurationNSec < 2439)
                        {
                            continue;
                        }
                    }
                    // A period is closed at each edge matching the type of the last accepted
                    // start, and that edge then starts the next period.
                    if (m_EdgeArray[i].Type == tempEdge.Type)
                    {
                        duration = new PowerCycleTimeperiod();
                        duration.TimePeriod_ns = (m_EdgeArray[i].EdgeValue - tempEdge.EdgeValue) * m_Signal.SampleRate * 1e9;
                        duration.PeriodStartTime = (tempEdge.EdgeValue) * m_Signal.SampleRate;
                        duration.PeriodEndTime = (m_EdgeArray[i].EdgeValue) * m_Signal.SampleRate;

                        divisions.Add(duration);
                        tempEdge = m_EdgeArray[i];
                    }
                }

            }

            return divisions;
        }

        /// <summary>
        /// Returns the mean of the first 10 periods in nanoseconds, but only when there are more
        /// than 50 periods; otherwise it returns 0.0.
        /// </summary>
        public double GetoperatingFreq(List<PowerCycleTimeperiod> powerCycles)
        {
            double operatingPoint_ns = 0.0;
            List<double> powerCyleList = new List<double>();

            if (powerCycles.Count > 50)
            {
                for (int i = 0; i < 10; i++) powerCyleList.Add(powerCycles[i].TimePeriod_ns);

                operatingPoint_ns = powerCyleList.Average();
            }
            return operatingPoint_ns;
        }

        /// <summary>
        /// Builds a ±2 ns band around the operating point plus operFreqDiffer_ns, then splits out
        /// periods above and below it. For example, an operating point of 7000 and an offset of -15
        /// give a band from 6983 to 6987. All three outputs stay 0 unless both sides have at least
        /// one period.
        /// </summary>
        public void GetFrequencyModulationDepth(int operFreqDiffer_ns, out double AvgCycleDiff, out double StndDeviation_upper, out double StndDeviation_lower)
        {
            AvgCycleDiff = 0;
            StndDeviation_upper = 0;
            StndDeviation_lower = 0;

            List<PowerCycleTimeperiod> powerCycles = GetTimePeriods();
            double operatingPoint_ns = GetoperatingFreq(powerCycles);

            // If GetoperatingFreq returned 0 (50 or fewer periods), the band sits around the
            // offset alone.
            double lowerLimit = operatingPoint_ns + operFreqDiffer_ns - 2;
            double upperLimit = operatingPoint_ns + operFreqDiffer_ns + 2;

            List<double> upperFlyPoint = new List<double>();
            List<double> lowerFlyPoint = new List<double>();

            for (int i = 0; i < powerCycles.Count; i++)
            {
                if (powerCycles[i].TimePeriod_ns > upperLimit) upperFlyPoint.Add(powerCycles[i].TimePeriod_ns);
                if (powerCycles[i].TimePeriod_ns < lowerLimit) lowerFlyPoint.Add(powerCycles[i].TimePeriod_ns);
            }

            if (lowerFlyPoint.Count > 0 && upperFlyPoint.Count > 0)
            {
                StndDeviation_upper = GetStandardDeviation(upperFlyPoint);
                StndDeviation_lower = GetStandardDeviation(lowerFlyPoint);

                // The depth is the mean of the long periods minus the mean of the short ones.
                AvgCycleDiff = upperFlyPoint.Average() - lowerFlyPoint.Average();
            }

        }

        /// <summary>
        /// Sample standard deviation using n - 1. For example, [1, 3] has mean 2 and squared
        /// deviations summing to 2, giving sqrt(2 / 1), about 1.414. One element gives 0/0 and
        /// therefore NaN.
        /// </summary>
        public double GetStandardDeviation(List<double> dPowerCyleList)
        {
            double result = 0.0;

            double dSum = dPowerCyleList.Sum();
            double dAvg = dSum / dPowerCyleList.Count;
            List<double> lDiffSq = new List<double>();

            for (int i = 0; i < dPowerCyleList.Count; i++)
            {
                lDiffSq.Add(Math.Pow(dPowerCyleList[i] - dAvg, 2));
            }

            double dSumDiffSq = lDiffSq.Sum();

            double dVariance = dSumDiffSq / (lDiffSq.Count - 1);

            result = Math.Sqrt(dVariance);
            return result;
        }

        /// <summary>
        /// Picks a nanosecond offset from the polarity and depth, finds runs of periods beyond
        /// operating point plus offset, and returns the integer mean run length. For example, runs
        /// of 120 and 131 give 251 / 2 = 125. It returns 0 when no run is closed.
        /// </summary>
        public int GetCyclesPerBitCount(List<PowerCycleTimeperiod> powerCycles, double dOperatingPointFreq, bool IsPositivePolarity, int Depth)
        {

            // The default of -15 applies to positive polarity at depth 0 and to any depth outside
            // 0 to 3 for either polarity.
            int CurrentFSKModFrequencycyc_ns = -15;
            double currentFSKModFreq_ns = 0;

            if (!IsPositivePolarity && Depth == 0) CurrentFSKModFrequencycyc_ns = 15;
            else if (!IsPositivePolarity && Depth == 1) CurrentFSKModFrequencycyc_ns = 30;
            else if (IsPositivePolarity && Depth == 1) CurrentFSKModFrequencycyc_ns = -30;
            else if (!IsPositivePolarity && Depth == 2) CurrentFSKModFrequencycyc_ns = 60;
            else if (IsPositivePolarity && Depth == 2) CurrentFSKModFrequencycyc_ns = -60;
            else if (!IsPositivePolarity && Depth == 3) CurrentFSKModFrequencycyc_ns = 125;
            else if (IsPositivePolarity && Depth == 3) CurrentFSKModFrequencycyc_ns = -125;

            currentFSKModFreq_ns = dOperatingPointFreq + CurrentFSKModFrequencycyc_ns;
            List<List<PowerCycleTimeperiod>> fskSets = new List<List<PowerCycleTimeperiod>>();
            List<PowerCycleTimeperiod> currentSet = new List<PowerCycleTimeperiod>();

            bool startFSKmod = false;

            for (int i = 0; i < powerCycles.Count; i++)
            {

                if (!IsPositivePolarity)
                {
                    // A run can only start where IsValidFSKmod confirms the next 100 periods all
                    // stay beyond the threshold, which keeps brief excursions from starting a run.
                    if (!startFSKmod && powerCycles[i].TimePeriod_ns > currentFSKModFreq_ns)
                    {
                        //did write code to sync from random points to the fsk mod in  case we are not starting mod from right index
                        if (IsValidFSKmod(powerCycles, i, currentFSKModFreq_ns, IsPositivePolarity))
                            startFSKmod = true;
                    }
                }
                else
                {
                    if (!startFSKmod && powerCycles[i].TimePeriod_ns < currentFSKModFreq_ns)
                    {
                        //did write code to sync from random points to the fsk mod in  case we are not starting mod from right index
                        if (IsValidFSKmod(powerCycles, i, currentFSKModFreq_ns, IsPositivePolarity))
                            startFSKmod = true;
                    }
                }

                // This is checked after the start test, so the period that opens a run is counted
                // in it.
                if (startFSKmod)
                {
                    if (!IsPositivePolarity)
                    {
                        if (powerCycles[i].TimePeriod_ns > currentFSKModFreq_ns) currentSet.Add(powerCycles[i]);
                        else
                        {
                            // The period that ends a run is not added to it, and a run still open
                            // at the end of the list is never added to fskSets.
                            fskSets.Add(currentSet);
                            currentSet = new List<PowerCycleTimeperiod>();
                            startFSKmod = false;
                        }
                    }
                    else
                    {
                        if (powerCycles[i].TimePeriod_ns < currentFSKModFreq_ns) currentSet.Add(powerCycles[i]);
                        else
                        {
                            fskSets.Add(currentSet);
                            currentSet = new List<PowerCycleTimeperiod>();
                            startFSKmod = false;
                        }
                    }
                }
            }


            int totalCount = 0;
            for (int i = 0; i < fskSets.Count; i++)
            {
                totalCount = totalCount + fskSets[i].Count;
            }

            if (fskSets.Count == 0)
                return 0;

            // Integer division truncates the mean run length.
            return totalCount / fskSets.Count;


        }


        /// <summary>
        /// Requires strictly more than 100 periods from istartindex (istartindex + 100 &lt; Count)
        /// and checks exactly those 100. Negative polarity fails on any period below imodFreq,
        /// positive polarity on any period above it; values equal to imodFreq pass.
        /// </summary>
        public bool IsValidFSKmod(List<PowerCycleTimeperiod> powerCycles, int istartindex, double imodFreq, bool positivePolarity)
        {
            bool isValid = true;

            if (istartindex + 100 < powerCycles.Count)
            {
                for (int i = istartindex; i < istartindex + 100; i++)
                {
                    if (!positivePolarity)
                    {
                        if (powerCycles[i].TimePeriod_ns < imodFreq)
                            isValid = false;
                    }
                    else
                    {
                        if (powerCycles[i].TimePeriod_ns > imodFreq)
                            isValid = false;
                    }
                }
            }
            else
                isValid = false;


            return isValid;
        }

        /// <summary>
        /// Copies RecordLength samples, filters them with the shared moving-average helper using
        /// the given window, and replaces the buffer; exceptions are logged at developer level.
        /// </summary>
        public void AddMovingAvgFilter(int movingavgFilterbits = 32)
        {
            try
            {
                List<double> dataSamples = new List<double>();
                for (int i = 0; i < m_Signal.RecordLength; i++)
                {

                    dataSamples.Add(m_Signal.DataChunkBuffer[i]);
                }

                List<double> WaveForm = MPP_Development.SignalProcessingFilters.GetMovingAveragesUpdate(dataSamples, movingavgFilterbits);
                m_Signal.DataChunkBuffer = WaveForm.ToArray();
                m_Signal.ReadWaveform();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Developer, string.Format("{0}-{1}", MethodInfo.GetCurrentMethod().Name, ex));
            }
        }

        /// <summary>
        /// Trailing moving average: once i reaches the window size, the sample that left the window
        /// is subtracted, so the entry at i covers samples i-n+1 to i. For example, with n=3 and
        /// data 1,2,3,4, entry 3 is (10 - 1) / 3 = 3. Entries 0 to n-1 stay 0, and any exception
        /// returns the entries filled so far.
        /// </summary>
        public List<double> GetMovingAverages(List<double> datasamples, int movingavgsample)
        {
            double[] movingAverages = new double[datasamples.Count];

            try
            {
                double total = 0;
                for (int i = 0; i < datasamples.Count; i++)
                {
                    total += datasamples[i];

                    if (i - movingavgsample >= 0)
                    {
                        double elementat = datasamples[i - movingavgsample];
                        total -= elementat;
                        movingAverages[i] = total / movingavgsample;
                    }
                }
            }
            catch (Exception)
            {
            }

            return movingAverages.ToList();
        }

        /// <summary>
        /// For records over 100 samples, takes the minimum and maximum of the slice from 10% to 20%
        /// of ChunkLength, widens each by 5% of its own value, and keeps only samples strictly
        /// inside that band. Dropped samples shorten the buffer, so later indices shift.
        /// </summary>
        public void Removeglitchesfromsignal()
        {
            if (m_Signal.DataChunkBuffer.Length > 100)
            {
                long margin1 = (long)(m_Signal.ChunkLength * 0.1);
                long margin2 = (long)(m_Signal.ChunkLength * 0.2);
                double minValue = m_Signal.DataChunkBuffer[margin1];
                double maxValue = m_Signal.DataChunkBuffer[margin1];


                for (long i = margin1; i < margin2; i++)
                {
                    double temp = m_Signal.DataChunkBuffer[i];
                    // The NaN tests let a NaN seed value be replaced by the first comparable
                    // sample.
                    if (minValue > temp || double.IsNaN(minValue))
                    {
                        minValue = temp;
                    }
                    if (maxValue < temp || double.IsNaN(maxValue))
                    {
                        maxValue = temp;
                    }
                }
                List<double> Totalarray = new List<double>();
                // Widening scales with the value itself: min 2 and max 5 give 1.9 and 5.25, while
                // a negative minimum such as -2 moves toward zero, to -1.9.
                double min1 = minValue - minValue * .05;
                double max1 = maxValue + maxValue * .05;

                for (int i = 0; i < m_Signal.DataChunkBuffer.Length; i++)
                {
                    if (m_Signal.DataChunkBuffer[i] > min1 && m_Signal.DataChunkBuffer[i] < max1)
                        Totalarray.Add(m_Signal.DataChunkBuffer[i]);
                }
                m_Signal.DataChunkBuffer = Totalarray.ToArray();
                // The stored extremes are the unwidened slice values, not the band edges.
                m_Signal.MaxValue = maxValue;
                m_Signal.MinValue = minValue;
            }

        }


    }
}
