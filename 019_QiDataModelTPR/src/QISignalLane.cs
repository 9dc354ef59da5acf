/*
 * Loads a sampled waveform into a signal object, finds a burst of edges in it, and turns those
 * edges into cycle periods and frequency-modulation statistics. ReadSignal fills m_Signal.
 * FindNextBurst_Optimized scans forward for a large voltage swing, refills the shared m_EdgeArray
 * through the two edge-crossing helpers, and averages bit intervals from that array.
 * GetTimePeriods turns m_EdgeArray into periods between same-direction edges; GetoperatingFreq
 * averages them and GetFrequencyModulationDepth splits them into upper and lower groups around
 * that average. FrequencyModulationDepthFromExcel reads ready-made periods from a text file
 * instead, runs the same depth calculation in twelve-bit mode and writes the results beside the
 * input file.
 */
using AppFrameWork;
using TelroTra;
using LordeLix;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR
{
    /// <summary>
    /// Qi signal lane
    /// </summary>
    public class QISignalLane
    {
        #region [ Class Variables ]
        /// <summary>
        /// Waveform that every edge, period and filter method reads; one of the ReadSignal
        /// overloads must set it before those methods are called.
        /// </summary>
        public ISignal m_Signal;
        /// <summary>
        /// When true, GetEdgeReference centres the threshold on the measured high and low levels
        /// and ignores the three selected-reference fields below.
        /// </summary>
        public bool m_ProCalculateRefTypeAuto = true;               // PD Constants

        /// <summary>
        /// Used only when automatic reference is off: eRTCUSTOM builds the edge from the selected
        /// voltage and hysteresis alone, and any other type also hands the measured high and low
        /// levels to the Edge constructor.
        /// </summary>
        public RefType m_PropSlectedReferenceType = RefType.eRTCUSTOM;
        public double m_PropSelectedRefVoltage = 0.5d;
        public double m_PropSelectedRefHysterisys = 0.1d;

        /// <summary>
        /// Threshold built by the most recent edge search; each call to either edge-crossing helper
        /// replaces it.
        /// </summary>
        private Edge m_EdgeRef;
        /// <summary>
        /// Filled by the signal's FindEdgeCrossings and read by FindAverageBitInterval and
        /// GetTimePeriods, so it always holds the result of the last search; EdgeValue is treated
        /// as a sample position.
        /// </summary>
        public List<EdgeData> m_EdgeArray = new List<EdgeData>();      // EdgeArray
        #endregion

        #region [ Construtor ]
        /// <summary>
        /// Repeats the field initialisers, so a new lane starts with automatic reference on, a
        /// custom 0.5/0.1 reference and an empty edge list.
        /// </summary>
        public QISignalLane()
        {
            m_ProCalculateRefTypeAuto = true;
            m_PropSlectedReferenceType = RefType.eRTCUSTOM;
            m_PropSelectedRefVoltage = 0.5d;
            m_PropSelectedRefHysterisys = 0.1d;
            m_EdgeArray = new List<EdgeData>();
        }
        #endregion

        #region [ Public Functions ]

        /// <summary>
        /// Reads the Signal waveform from the specified file and sets it as the signal waveform
        /// for this Lane.
        /// <param name="FilePath"> Directory path for the TIE Data file in CSV format.
        /// <param name="maxTimeInterval_ms">maxTimeInterval_ms in milli seconds and 45ms is the reference as
        /// per Qi TPR dir1 specification</param>
        /// </param>
        public void ReadSignal(string FilePath, int maxTimeInterval_ms = 45)
        {
            // The factory builds the signal object for the file; the waveform must be read before
            // trimming, because the trim below reads DataChunkBuffer and SampleRate.
            m_Signal = FWAppObj.FWHost.SignalClassFactory.GetSignalObject(FilePath);
            m_Signal.Name = "QILine" ;
            m_Signal.ReadWaveform();

            // Zero or a negative value keeps the whole record untrimmed.
            if (maxTimeInterval_ms > 0)
            {
                // Converts the time window to a sample count: milliseconds divided by 1000 gives
                // seconds, and dividing by SampleRate, which this code uses as seconds per sample,
                // gives samples. For example, 45 ms with SampleRate 1e-8 gives 4,500,000 samples;
                // the cast truncates any fraction.
                int iSampletoRetain = (int)((double)maxTimeInterval_ms / 1000 / m_Signal.SampleRate);
                List<double> data = new List<double>();

                // Clamps the count for a shorter record so the copy never reads past the buffer.
                if (m_Signal.DataChunkBuffer.Length < iSampletoRetain)
                    iSampletoRetain = m_Signal.DataChunkBuffer.Length;
                for (int i = 0; i < iSampletoRetain; i++)
                {
                    data.Add(m_Signal.DataChunkBuffer[i]);
                }
                // The buffer is replaced by its leading part only, and every later sample is
                // discarded.
                m_Signal.DataChunkBuffer = data.ToArray();
            }
        }
        /// <summary>
        /// Creates a signal without a file and without reading a waveform, so the caller must fill
        /// the samples before any analysis.
        /// </summary>
        public void ReadSignal()
        {
            m_Signal = FWAppObj.FWHost.SignalClassFactory.GetSignalObject();
            m_Signal.Name = "QISignalLine";
        }
        /// <summary>
        /// Finds the starting index of next burst and the Edge Data, and stores this info into
        /// the EdgeArray. This method must be called after TPRAppObj.FindBurstStart().
        /// </summary>
        /// <returns></returns>
        public bool FindNextBurst_Optimized (double dStIndex,
                                       out double dAvgBitInterval,
                                       ref double dStartOfNextBurst)
        {
            // Stays true unless a failure path below sets it to false.
            bool retVal = true;
            // This value of 5 is what the caller receives when no burst is accepted or an
            // exception occurs.
            dAvgBitInterval = 5d;
            try
            {
                // The start position is truncated to a whole sample index.
                long lIndex = (long)dStIndex ;
                long iTotalRecordLength = m_Signal.RecordLength;
                // A jump from the reference sample larger than this marks the first edge and fixes
                // its direction.
                double dMinSwing = 0.4d;               // Minimum voltage swing to look for
                // After the first edge, a retreat from the running extreme larger than this marks
                // the crossing; it is also the swing that a measurement window must exceed.
                double dNormalSwing = 0.25d;
                bool useOscilloSwing = false;
                // When the flag is missing or does not parse, useOscilloSwing stays false and the
                // fixed 0.25 V swing applies.
                bool.TryParse(FWAppObj.FWHost.PropertyBag.GetValue(PropertyItem.bIsUseOscillationswing.ToString()), out useOscilloSwing);
                if (useOscilloSwing)
                {
                    // The property value is divided by 1000, so it is read as millivolts; for
                    // example, 300 becomes 0.3.
                    double.TryParse(FWAppObj.FWHost.PropertyBag.GetValue(PropertyItem.dOscillationswing.ToString()), out dNormalSwing);
                    dNormalSwing /= 1000;
                }

                double dPrevPreamVal = m_Signal.GetSafeData(lIndex) ;
                double dCurVal = 0d;
                double dDelta = 0d;
                double dSampleInterval = 1.25e-06 / m_Signal.SampleRate;
                // Time constants divided by SampleRate become sample counts; the measurement
                // window later spans 20 of these 5 µs intervals, that is 100 µs.
                double dScanInterval = 5e-06 / m_Signal.SampleRate;       // 5us
                // Preamble length in samples; the search steps back one of these before a crossing
                // and forward one past it.
                double dPreAmbleInterval = 3.333333333333333e-6 / m_Signal.SampleRate;

                double dHalfInterval = dPreAmbleInterval / 2f;
                int iMinRecordSize = 100;

                List<EdgeData> tempArray = new List<EdgeData>() ;

                // find where the next burst starts : steady until the beginning of the preamble

                EdgeType lEdgeType = EdgeType.NO_EDGE;
                double dMaxVal = 0d;
                double dMinVal = 0d;
                double dDeltaVM = 0d;
                long lEdgeXPnt = 0;
                // The loop ends by setting this once a burst with enough edges is accepted; every
                // other exit breaks out with retVal set to false.
                bool foundStartOfPreamble = false;

                {
                    // A start index outside the record fails at once, with no scan.
                    if (dStIndex >= 0 && dStIndex < iTotalRecordLength)
                    {
                        // Each pass finds a swing, measures a window after it, and then either
                        // accepts a burst or moves lIndex forward and tries again.
                        while(!foundStartOfPreamble)
                        {
                            bool foundEdgeCrossing = false;
                            // The reference is reset on each pass, so the first jump is measured
                            // from the point where the scan resumes.
                            dPrevPreamVal = m_Signal.GetSafeData(lIndex);
                            lEdgeType = EdgeType.NO_EDGE;

                            // Acts as a small state machine. With no edge yet, a jump above
                            // dMinSwing sets the direction; after that the extreme is tracked
                            // until the signal retreats from it by more than dNormalSwing.
                            // Example: reference 0.1 and sample 0.6 give a jump of 0.5, which
                            // exceeds 0.4, so the edge is rising; the peak climbs to 1.0, and a
                            // later sample of 0.7 retreats 0.3, which exceeds 0.25, so that
                            // position is taken as the crossing.
                            for (long pos = lIndex; pos < iTotalRecordLength; pos++)
                            {
                                dCurVal = m_Signal.GetSafeData(pos);
                                dDelta = Math.Abs(dCurVal - dPrevPreamVal);

                                if (lEdgeType == EdgeType.eRiseEdge)
                                {
                                    dMaxVal = Math.Max(dMaxVal, dCurVal);
                                    dDelta = dMaxVal - dCurVal;

                                    if (dDelta > dNormalSwing)
                                    {
                                        lEdgeXPnt = pos;
                                        foundEdgeCrossing = true;
                                        break;
                                    }
                                }
                                else if (lEdgeType == EdgeType.eFallEdge)
                                {
                                    dMinVal = Math.Min(dMinVal, dCurVal);
                                    dDelta = dCurVal - dMinVal;

                                    if (dDelta > dNormalSwing)
                                    {
                                        lEdgeXPnt = pos;
                                        foundEdgeCrossing = true;
                                        break;
                                    }
                                }
                                else if (dDelta > dMinSwing)
                                {
                                    // The sign of the jump picks the direction, and both extremes
                                    // are seeded from the current sample so the retreat is
                                    // measured from there.
                                    if (dCurVal > dPrevPreamVal)
                                        lEdgeType = EdgeType.eRiseEdge;
                                    else
                                        lEdgeType = EdgeType.eFallEdge;

                                    dMaxVal = dCurVal;
                                    dMinVal = dCurVal;
                                }

                            }

                            // Reaching the end of the record without a crossing ends the whole
                            // search with a failure.
                            if (!foundEdgeCrossing)
                            {
                                retVal = false;
                                break;
                            }

                            long lCurPos = lIndex;

                            // skip the lPreAmbInterval
                            lIndex = lEdgeXPnt - (long)(dPreAmbleInterval);
                            lEdgeXPnt += (long)dPreAmbleInterval;

                            // Clamped so that neither search starts before the first sample.
                            if (lIndex < 0)
                                lIndex = 0;

                            if (lEdgeXPnt < 0)
                                lEdgeXPnt = 0;


                            // The window ends 20 scan intervals after lEdgeXPnt; its end is also
                            // where scanning resumes if the window is rejected.
                            lCurPos = lEdgeXPnt + 20 * (long)(dScanInterval);
                            dCurVal = m_Signal.GetSafeData(lEdgeXPnt);

                            dMinVal = dCurVal;
                            dMaxVal = dCurVal;

                            for (long i = lEdgeXPnt; i < lCurPos; i++)
                            {
                                dCurVal = m_Signal.GetSafeData(i);
                                dMinVal = Math.Min(dMinVal, dCurVal);
                                dMaxVal = Math.Max(dMaxVal, dCurVal);
                            }

                            // Peak-to-peak voltage of the window; only a window that swings more
                            // than dNormalSwing is examined for edges.
                            dDeltaVM = Math.Abs(dMaxVal - dMinVal);

                            if (dDeltaVM > dNormalSwing)
                            {
                                // new one, this one works better
                                m_EdgeArray.Clear();
                                // The edge list is cleared first, so the count reflects only this
                                // bounded search, whose threshold comes from the window's maximum
                                // and minimum.
                                UpdateEdgeCrossings(dMaxVal, dMinVal, lIndex, lCurPos);

                                // A window with 11 to 499 edges is treated as burst-like; any
                                // other count makes the scan resume after the window.
                                if (m_EdgeArray.Count > 10 && m_EdgeArray.Count < 500)
                                {
                                    // get the high and low values for that specific area
                                    // yonder it's directly set to m_dCurHighValue, m_dCurLowValue
                                    double dPreamHigh = 0d, dPreamLow = 0d;
                                    // Refines the high and low levels over the window using the
                                    // helper; these levels set the threshold for the second,
                                    // open-ended search.
                                    ModuleHelperTPR.CalculateVHighVLow(m_Signal, lEdgeXPnt, lCurPos, dMinVal, dMaxVal, out dPreamHigh, out dPreamLow);

                                    // Three preamble intervals in samples; this value is passed to
                                    // FindEdgeCrossings as its gap argument and is also added to
                                    // the last edge to place the next start.
                                    long dEdgeGapForStopCondition = 3 * (long)dPreAmbleInterval;

                                    // new one, this one works better
                                    m_EdgeArray.Clear();
                                    // The second search gets only a start index and the gap value,
                                    // with no end index.
                                    UpdateEdgeCrossings_EdgeGapAsStopCondition(dPreamLow, dPreamHigh, lIndex, dEdgeGapForStopCondition);

                                    // More than 100 edges accepts the burst;
                                    // FindAverageBitInterval also reads edges up to index 99, so
                                    // it needs at least this many.
                                    if (m_EdgeArray.Count > 100)
                                    {
                                        // The next burst is taken to start one gap after the last
                                        // edge; for example, a last edge at 120000 with a gap of
                                        // 300 gives 120300.
                                        dStartOfNextBurst = (double)m_EdgeArray[m_EdgeArray.Count - 1].EdgeValue + dEdgeGapForStopCondition;
                                        foundStartOfPreamble = true;
                                        dAvgBitInterval = FindAverageBitInterval();
                                        break; // it's ok, no more to check
                                    }
                                    else
                                    {
                                        // Too few edges: the scan resumes one gap after the last
                                        // edge found, and finding no edges at all ends the search
                                        // with a failure.
                                        if (m_EdgeArray.Count > 0)
                                        {
                                            lIndex = ((long)m_EdgeArray[m_EdgeArray.Count - 1].EdgeValue + dEdgeGapForStopCondition);
                                        }
                                        else
                                        {
                                            retVal = false;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    // Window rejected: the scan resumes at the end of the window.
                                    lIndex = lCurPos;
                                }
                            }
                            else
                            {
                                lIndex = lCurPos;
                            }
                        }

                        if (tempArray.Count > iMinRecordSize)
                        {
                       
                            double dHigh = double.NaN, dLow = double.NaN, dVe = 0d, dVs = 0d;
                            long lStart = 0, lSp = 0, lMax = 0;

                            dHigh = m_Signal.GetSafeData(lStart);
                            dLow = dHigh;

                            for (long i = lStart; i < lMax; i++)
                            {
                                dCurVal = m_Signal.GetSafeData(i);
                                dHigh = Math.Max(dHigh, dCurVal);
                                dLow = Math.Min(dLow, dCurVal);
                            }

                            // get the high and low values for that specific area
                            // yonder it's directly set to m_dCurHighValue, m_dCurLowValue
                            ModuleHelperTPR.CalculateVHighVLow(m_Signal,lStart, lMax, dLow, dHigh, out dVe, out dVs);

                            // new one, this one works better
                            UpdateEdgeCrossings(dVs, dVe, lStart, lSp);

                            if (m_EdgeArray.Count > iMinRecordSize)
                            {
                                dAvgBitInterval = FindAverageBitInterval();
                            }
                            else
                            {
                                retVal = false;
                            }
                        }
                        else
                        {

                        }
                    }
                    else
                    {
                        retVal = false;
                    }
                }
            }
            catch (Exception err)
            {
                // Any exception is logged and reported as false; dAvgBitInterval keeps whatever
                // value it had at that moment.
                retVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.eDebugDetail, "USB_PD_Lane : FindNextBurst_New() -> ", err);
            }
            return retVal;
        }


        /// <summary>
        /// Fills in the dEdgeArray array using the GRLSignalLib's FindEdgeCrossings() method
        /// </summary>
        /// <param name="dHigh"></param>
        /// <param name="dLow"></param>
        /// <param name="lStIndex"></param>
        /// <param name="lSpIndex"></param>
        /// <returns></returns>
        public bool UpdateEdgeCrossings(double dHigh, double dLow, long lStIndex, long lSpIndex) 
        {
            bool retVal = true;

            try
            {
                // The threshold is rebuilt from the given levels on every call and kept in
                // m_EdgeRef.
                m_EdgeRef = GetEdgeReference(dHigh, dLow);

                // find the all the edge crossings of interest
                m_Signal.FindEdgeCrossings(lStIndex, lSpIndex, m_EdgeRef, ref m_EdgeArray);

            }
            catch (Exception err)
            {
                // Failures are logged and returned as false rather than thrown.
                retVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.eDebugDetail, "USB_PD_Lane : UpdateEdgeCrossings() -> ", err);
            }

            return retVal;
        }


        /// <summary>
        /// Gets a edge reference based on the current trigger type and the current Vh and V1 levels
        /// </summary>
        /// <returns></returns>
        private Edge GetEdgeReference(double dHigh, double dLow)
        {
            Edge retVale = new Edge(0.6d, 0.2d, EdgeType.eRiseAndFallEdge);

            // Midpoint and a hysteresis of 15% of the span; for example, high 1.0 and low 0.2 give
            // a midpoint of 0.6 and a hysteresis of 0.12.
            double dMidPoint = dLow + ((dHigh - dLow) / 2d);
            double dHyst = (dHigh - dLow) * 0.15;

            if (m_ProCalculateRefTypeAuto)
            {
                retVale = new Edge(dMidPoint, dHyst, EdgeType.eRiseAndFallEdge);
            }
            else
            {
                // A custom reference uses the fixed voltage and hysteresis; other reference types
                // also receive the measured levels.
                if (m_PropSlectedReferenceType == RefType.eRTCUSTOM)
                {
                    retVale = new Edge(m_PropSelectedRefVoltage, m_PropSelectedRefHysterisys, EdgeType.eRiseAndFallEdge);
                }
                else
                {
                    retVale = new Edge(m_PropSelectedRefVoltage, m_PropSelectedRefHysterisys, dHigh, dLow, EdgeType.eRiseAndFallEdge);
                }
            }

            return retVale;
        }

        /// <summary>
        /// Fills in the dEdgeArray array using the GRLSignalLib's FindEdgeCrossings() method
        /// </summary>
        /// <param name="dHigh"></param>
        /// <param name="dLow"></param>
        /// <param name="lStIndex"></param>
        /// <param name="dEdgeGapForStopCondition"></param>
        /// <returns></returns>
        private bool UpdateEdgeCrossings_EdgeGapAsStopCondition(double dHigh, double dLow, long lStIndex, long dEdgeGapForStopCondition)
        {
            bool retVal = true;

            try
            {
                m_EdgeRef = GetEdgeReference(dHigh, dLow);

                // This overload takes no end index, so the gap value bounds the search instead of
                // a stop position.
                m_Signal.FindEdgeCrossings(lStIndex, m_EdgeRef, ref m_EdgeArray, dEdgeGapForStopCondition);
            }
            catch (Exception ex)
            {
                retVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.eDebugDetail, "USB_PD_Lane : UpdateEdgeCrossings() -> ", ex);
            }

            return retVal;
        }
        #endregion

        #region [ Output Results Calculation  ]
        /// <summary>
        /// Estimates the bit interval from edges 50 to 99 of m_EdgeArray. The largest of the ten
        /// gaps after edge 50 becomes the reference, and the gaps that fall within ±15% of it are
        /// then averaged. The result is in the same units as EdgeValue differences.
        /// </summary>
        private double FindAverageBitInterval()
        {
            double dAvgBitInt = 5;                  // default 5 micro second

            // The first 50 edges are skipped, so at least 100 edges are needed; with fewer, the
            // indexing throws, and the value reached so far is returned.
            int skipcount = 50;                      // we want to skip the first 50 edges
            double dMaxInterval = 0;
            double dInterval = 0;

            try
            {
                // find the max interval first
                for (int i = skipcount; i < skipcount + 10; i++)
                {
                    // These are the gaps ending at edges 50 to 59; only their maximum is kept.
                    dInterval = m_EdgeArray[i].EdgeValue - m_EdgeArray[i - 1].EdgeValue;
                    dMaxInterval = Math.Max(dMaxInterval, dInterval);
                }

                // if we don't find any bit interval for average or result printing
                // then still give a meaningful data than leaving this as a zero output
                dAvgBitInt = dMaxInterval;
                double bitSum = 0;
                int acceptedEdgesForAvgBitInterval = 0;
                // For example, a maximum gap of 10 accepts gaps from 8.5 to 11.5, so a short
                // ringing gap of 4 is left out of the average.
                double lowerThreshold = 0.85 * dMaxInterval;
                double upperThreshold = 1.15 * dMaxInterval;

                // Scans the 50 gaps that end at edges 50 to 99.
                for (int i = skipcount; i < 100; i++)
                {
                    dInterval = m_EdgeArray[i].EdgeValue - m_EdgeArray[i - 1].EdgeValue;
                    // filtering out the lower threshold bits (usually it's from the ISI ringing) to 
                    // increase the accuracy of the average bit interval
                    if (dInterval >= lowerThreshold && dInterval <= upperThreshold)
                    {
                        bitSum += dInterval;
                        acceptedEdgesForAvgBitInterval++;
                    }
                }

                // At least two accepted gaps are required; otherwise the maximum gap is returned
                // as the estimate.
                if (acceptedEdgesForAvgBitInterval > 1)
                {
                    dAvgBitInt = bitSum / acceptedEdgesForAvgBitInterval;
                }
            }
            catch (Exception e)
            {
                // The error is only logged, and the default or maximum-gap estimate is still
                // returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.eDebugDetail, "USB_PD_Lane : FindAverageBitInterval() -> ", e);
            }
            return dAvgBitInt;
        }


        /// <summary>
        /// Measures periods between successive edges of the same direction. Each change of
        /// direction is first timed against the previous opposite edge, and an edge that arrives
        /// less than 2439 ns after it is skipped, so it cannot close a period. For example, with
        /// SampleRate 1e-8, a rise at sample 1000, a fall at 1300 and a rise at 1600 give
        /// half-periods of 3000 ns and one period of 600 samples, which is 6000 ns.
        /// </summary>
        public List<PowerCycleTimeperiod> GetTimePeriods()
        {
            List<PowerCycleTimeperiod> PowerCycleList = new List<PowerCycleTimeperiod>();
            // An empty edge list yields an empty list.
            if (m_EdgeArray.Count > 0)
            {
                int iCurIndex = 0;
                EdgeData Edge1 = m_EdgeArray[0];
                EdgeData Edge2 = m_EdgeArray[0];

                PowerCycleTimeperiod iPowerCycle = new PowerCycleTimeperiod();
                double iMilleSecperiod = 0.0;

                for (int i = iCurIndex + 1; i < m_EdgeArray.Count; i++)
                {

                    if (m_EdgeArray[i].Type != Edge2.Type)
                    {
                        // A sample difference times SampleRate gives seconds, and times 1e9 gives
                        // nanoseconds.
                        iMilleSecperiod = (m_EdgeArray[i].EdgeValue - Edge2.EdgeValue) * m_Signal.SampleRate * 1e9;
                        // Edge2 moves to this edge even when it is skipped, so the next
                        // half-period is measured from here.
                        Edge2 = m_EdgeArray[i];
                        if (iMilleSecperiod < 2439) // unit in nano sec // 204khz
                            continue;
                    }

                    // same edge direction check!
                    if (m_EdgeArray[i].Type == Edge1.Type)
                    {

                        // The period runs from Edge1 to this edge; its start and end are sample
                        // positions times SampleRate, that is, seconds.
                        iPowerCycle = new PowerCycleTimeperiod();
                        iPowerCycle.TimePeriod_ns = (m_EdgeArray[i].EdgeValue - Edge1.EdgeValue) * m_Signal.SampleRate * 1e9;
                        iPowerCycle.PeriodStartTime = Edge1.EdgeValue * m_Signal.SampleRate;;
                        iPowerCycle.PeriodEndTime = m_EdgeArray[i].EdgeValue * m_Signal.SampleRate;

                        PowerCycleList.Add(iPowerCycle);
                        // Edge1 moves to this edge, so consecutive periods chain without gaps.
                        Edge1 = m_EdgeArray[i];
                    }
                }
            }
            return PowerCycleList;
        }

        /// <summary>
        /// Averages TimePeriod_ns values, so the result is a period in nanoseconds, not a
        /// frequency.
        /// </summary>
        public double GetoperatingFreq(List<PowerCycleTimeperiod> powerCycles)
        {
            double operFreq = 0;
            List<double> powercyclefreq = new List<double>();
            // With more than 50 cycles, only the first 10 are averaged; otherwise every cycle is
            // used, and fewer than two cycles return 0.
            if (powerCycles.Count > 50)
            {
                for (int i = 0; i < 10; i++)
                    powercyclefreq.Add(powerCycles[i].TimePeriod_ns);
                operFreq = powercyclefreq.Average();
            }
            else
            {
                for (int i = 0; i < powerCycles.Count; i++)
                    powercyclefreq.Add(powerCycles[i].TimePeriod_ns);
                if (powercyclefreq.Count > 1)
                    operFreq = powercyclefreq.Average();
            }
            return operFreq;
        }

        /// <summary>
        /// Splits cycle periods around the operating period and reports how far apart the two
        /// groups sit. The periods come from fSKEyeData in twelve-bit mode and from GetTimePeriods
        /// in the other listed modes. AvgCycleDiff is the mean of the upper group minus the mean of
        /// the lower group, each group also gets a standard deviation, and everything is copied
        /// into fmodDataObj when one is given.
        /// </summary>
        public void GetFrequencyModulationDepth(int operFreqDiffer_ns, out double AvgCycleDiff, 
            out double StndDeviation_upper, out double StndDeviation_lower , ModeOfRunningScope Datamode,
            FSKEyeData fSKEyeData = null , LogFmodData fmodDataObj = null)
        {
            // All three outputs stay 0 unless both groups end up non-empty.
            AvgCycleDiff = 0;
            StndDeviation_upper = 0;
            StndDeviation_lower = 0;

            List<PowerCycleTimeperiod> powerCycles = new List<PowerCycleTimeperiod>();
            double previousPeriod = 0;

            // In this mode fSKEyeData must be supplied, because its periods are read directly.
            if (Datamode == ModeOfRunningScope.eFSKEYE_TWELVEBIT)
            {
                if (fSKEyeData.Timeperiods.Count() > 0)
                {
                    // Medians over sliding windows of three smooth out single outliers before the
                    // periods are filtered.
                    List<double> medians = CalculateMedianOfMedians(fSKEyeData.Timeperiods);

                    //<--------------- data log start ------------------------------>
                    if (fmodDataObj != null)
                        fmodDataObj.mediandata = medians;
                    //<--------------------------------------- data log End------------------------------>

                    previousPeriod = medians.First() ;
                    // Keeps a median only when it lies within 1000 ns of the last kept one, and
                    // stores the previous kept value, not the current one. Example: 5000, 5010,
                    // 7000, 5020 yields 5000, 5000, 5010, because 7000 is rejected.
                    foreach (double period in medians)
                    {
                        // Medians of zero or less, for example from lines read as 0, are skipped.
                        if (period <= 0)
                            continue;

                        PowerCycleTimeperiod iPowerCycle = new PowerCycleTimeperiod();
                        if (period > 0 && Math.Abs(previousPeriod - period) < 1000)
                        {
                            iPowerCycle.TimePeriod_ns = previousPeriod;
                            previousPeriod = period;
                            powerCycles.Add(iPowerCycle);
                        }
                    }
                }
            }
            else if (Datamode == ModeOfRunningScope.eFSKEYE_EIGHTBIT)
                powerCycles = GetTimePeriods();
            else if (Datamode == ModeOfRunningScope.eeFSKEYE || Datamode == ModeOfRunningScope.eCOMM)
                powerCycles = GetTimePeriods();

            // Operating point as a mean period in nanoseconds; any other Datamode leaves the list
            // empty, which gives 0 here.
            double dOperatingPointFreq = GetoperatingFreq(powerCycles);

            double istopfreq;
            double ilowerfreq;
            // For eeFSKEYE and eCOMM, a 4 ns band around the shifted point is excluded. For
            // example, an operating point of 5000 and a difference of −15 put periods above 4987
            // in the upper group and periods below 4983 in the lower group.
            if (Datamode == ModeOfRunningScope.eeFSKEYE || Datamode == ModeOfRunningScope.eCOMM) // 2uA -> 12mV
            {
                istopfreq = dOperatingPointFreq + operFreqDiffer_ns -2; // with timeperiod 2ns,and operating freq +/-6,,+/-12,, +/-25 42mV,84mV,164mV
                ilowerfreq = dOperatingPointFreq + operFreqDiffer_ns + 2; ;

            }
            else
            {
                // In the other modes both thresholds are equal, so only a period exactly on the
                // threshold falls in neither group.
                istopfreq = dOperatingPointFreq + operFreqDiffer_ns;
                ilowerfreq = dOperatingPointFreq + operFreqDiffer_ns;
            }

            List<double> powerCyclesupper = new List<double>();
            List<double> powerCycleslower = new List<double>();

            // The thresholds never overlap, so each period joins at most one group.
            for (int i = 0; i < powerCycles.Count; i++)
            {
                if (powerCycles[i].TimePeriod_ns > ilowerfreq)
                {
                    powerCyclesupper.Add(powerCycles[i].TimePeriod_ns);
                }
                if (powerCycles[i].TimePeriod_ns < istopfreq)
                {
                    powerCycleslower.Add(powerCycles[i].TimePeriod_ns);
                }
            }

            if (powerCycleslower.Count > 0 && powerCyclesupper.Count > 0)
            {
                StndDeviation_upper = GetStandardDeviation(powerCyclesupper);
                StndDeviation_lower = GetStandardDeviation(powerCycleslower);
                AvgCycleDiff = (powerCyclesupper.Average() - powerCycleslower.Average());
            }

            //<--------------------------------------- FSK Eye Data------------------------------>
            if (fmodDataObj != null)
            {
                // The log object is filled even when the groups are empty, so it also records
                // failed runs.
                fmodDataObj.dopfreq = dOperatingPointFreq;
                fmodDataObj.powerCyclesupper = powerCyclesupper;
                fmodDataObj.powerCycleslower = powerCycleslower;
                fmodDataObj.StndDeviation_upper = StndDeviation_upper;
                fmodDataObj.StndDeviation_lower = StndDeviation_lower;
                fmodDataObj.AvgCycleDiff = AvgCycleDiff;
            }
        }

        /// <summary>
        /// Sample standard deviation, dividing by n − 1. Example: 4 and 6 give a mean of 5, squared
        /// differences of 1 and 1, a variance of 2/1 = 2 and a deviation of about 1.414.
        /// </summary>
        public double GetStandardDeviation(List<double> dPowerCyleList)
        {
            double deviation = 0;
            double mean = dPowerCyleList.Sum() / dPowerCyleList.Count;
            List<double> meanDiff = new List<double>();
            for (int i = 0; i < dPowerCyleList.Count; i++)
            {
                meanDiff.Add(Math.Pow(dPowerCyleList[i] - mean, 2));
               
            }
            double variance = meanDiff.Sum() / (meanDiff.Count - 1);
            deviation = Math.Sqrt(variance);
            return deviation;
        }

        /// <summary>
        /// fixed logic to display frequency count for +/-20Khz.
        /// </summary>
        /// <param name="powerCycles"></param>
        /// <param name="dOperatingPointFreq"></param>
        public int GetCyclesPerBitCount(List<PowerCycleTimeperiod> powerCycles,double dOperatingPointFreq,bool IsPositivePolarity,int Depth)
        {
            int bitCount = 0;
            // −15 is used for positive polarity at depth 0 and for any combination not listed
            // below.
            int modFrequency = -15;
            double istartFreq = 0;

            if (IsPositivePolarity == false && Depth == 0)
                modFrequency = 15;
            else if (IsPositivePolarity == false && Depth == 1)
                modFrequency = 30;
            else if (IsPositivePolarity == true && Depth == 1)
                modFrequency = -30;
            else if (IsPositivePolarity == false && Depth == 2)
                modFrequency = 60;
            else if (IsPositivePolarity == true && Depth == 2)
                modFrequency = -60;
            else if (IsPositivePolarity == false && Depth == 3)
                modFrequency = 125;
            else if (IsPositivePolarity == true && Depth == 3)
                modFrequency = -125;

            // The threshold is the operating period shifted by the modulation offset. With
            // negative polarity, modulated periods are longer than the threshold; with positive
            // polarity, they are shorter.
            istartFreq = dOperatingPointFreq + modFrequency;
            List<List<PowerCycleTimeperiod>> BitlocationList = new List<List<PowerCycleTimeperiod>>();
            List<PowerCycleTimeperiod> currentbitperiod = new List<PowerCycleTimeperiod>();
            bool bistartmodulation = false;

            for (int i = 0; i < powerCycles.Count; i++)
            {
                if (IsPositivePolarity == false)
                {
                    // A run starts only when a period crosses the threshold and IsValidFSKmod
                    // confirms that the following 100 periods stay on the same side.
                    if (!bistartmodulation && powerCycles[i].TimePeriod_ns > istartFreq)
                    {
                        if (IsValidFSKmod(powerCycles, i, istartFreq, IsPositivePolarity)) // need to chck the validity incase of 12bit fsk eye:)
                            bistartmodulation = true;
                    }
                }
                else
                {
                    if (!bistartmodulation && powerCycles[i].TimePeriod_ns < istartFreq)
                    {
                        if (IsValidFSKmod(powerCycles, i, istartFreq, IsPositivePolarity))
                            bistartmodulation = true;
                    }
                }

                // While a run is open, periods beyond the threshold are counted; the first period
                // back on the other side closes the run and is not counted, and a run still open
                // at the end of the list is not stored.
                if (bistartmodulation)
                {
                    if (IsPositivePolarity == false)
                    {
                        if (powerCycles[i].TimePeriod_ns > istartFreq)
                        {
                            currentbitperiod.Add(powerCycles[i]);
                        }
                        else
                        {
                            BitlocationList.Add(currentbitperiod);
                            currentbitperiod = new List<PowerCycleTimeperiod>();
                            bistartmodulation = false;
                        }
                    }
                    else
                    {
                        if (powerCycles[i].TimePeriod_ns < istartFreq)
                        {
                            currentbitperiod.Add(powerCycles[i]);
                        }
                        else
                        {
                            BitlocationList.Add(currentbitperiod);
                            currentbitperiod = new List<PowerCycleTimeperiod>();
                            bistartmodulation = false;
                        }
                    }
                }
            }

            int bitcount = 0;
            if (BitlocationList.Count > 0)
            {
                for (int i = 0; i < BitlocationList.Count; i++)
                {
                    // Returns the mean run length using integer division; for example, runs of 30,
                    // 31 and 32 cycles give 93 / 3 = 31.
                    bitcount = bitcount + BitlocationList[i].Count;
                }
                return bitcount / BitlocationList?.Count ?? 0; 
            }
            else
                return -1;
        }

        /// <summary>
        /// Finds valid FSK modulation..
        /// by checking the amplitude variation formed by the power cycle time periods above the operating frequency..
        /// In 12bit fsk mode the next bit may also appear greater than the operating frequency..
        /// </summary>
        /// <param name="powerCycles"></param>
        /// <param name="istartindex"></param>
        /// <param name="imodFreq"></param>
        /// <param name="positivePolarity"></param>
        public bool IsValidFSKmod(List<PowerCycleTimeperiod> powerCycles, int istartindex, double imodFreq , bool positivePolarity)
        {
            // Starts as valid and is cleared by any one of the 100 checked periods, beginning at
            // istartindex, that lies on the wrong side of imodFreq.
            bool fskmod = true;

            // More than 100 periods must remain after the start index; a start in the last 100
            // periods is never valid, so no run can begin there.
            if (istartindex + 100 < powerCycles.Count)
            {
                for (int i = istartindex; i < istartindex + 100; i++)
                {
                    if (!positivePolarity)
                    {
                        if (powerCycles[i].TimePeriod_ns < imodFreq)
                            fskmod = false;
                    }
                    else
                    {
                        if (powerCycles[i].TimePeriod_ns > imodFreq)
                            fskmod = false;
                    }
                }
            }
            else
                fskmod = false;

            return fskmod;
        }

        public void AddMovingAvgFilter(int movingavgFilterbits = 32)
        {
            List<double> data = new List<double>(); 
            // Copies RecordLength samples from the buffer into a list before filtering.
            for(int i =0;i<m_Signal.RecordLength;i++)
            {
                data.Add(m_Signal.DataChunkBuffer[i]);
            }

            // The first movingavgFilterbits outputs are zeros and are removed, so the new buffer
            // is shorter by that count and filtered sample k corresponds to original sample k +
            // movingavgFilterbits.
            List<double> filterdata = GetMovingAverages(data, movingavgFilterbits);
            filterdata.RemoveRange(0, movingavgFilterbits);
            
            m_Signal.DataChunkBuffer = filterdata.ToArray();
            m_Signal.ReadWaveform();
        }
        
        /// <summary>
        /// Trailing moving average kept by a running sum: output i is the mean of inputs i − N + 1
        /// through i for i ≥ N, and outputs 0 through N − 1 stay 0. Example with N = 2 and input 1,
        /// 2, 3, 4: the output is 0, 0, 2.5, 3.5.
        /// </summary>
        public List<double> GetMovingAverages(List<double> datasamples, int movingavgsample)
        {
            double[] data = new double[datasamples.Count];
            double currentSum = 0; int index = 0;
            double avg;
            for (int i = 0; i < datasamples.Count; i++)
            {
                currentSum = currentSum + datasamples[i];
                if (i - movingavgsample < 0)
                {                   
                    continue;
                }
                else
                {
                    int getPoint = i - movingavgsample;
                    // Subtracting the sample that leaves the window keeps each step constant-time,
                    // whatever the window size.
                    currentSum = currentSum - datasamples[getPoint];
                    avg = currentSum / movingavgsample;
                    data[i] = avg;
                }
            }
            return data.ToList();
        }

        public void Removeglitchesfromsignal()
        {
            // Only buffers longer than 100 samples are processed; shorter ones are left unchanged.
            if (m_Signal.DataChunkBuffer.Length > 100)
            {
                // Levels are taken only from samples between 10% and 20% of ChunkLength; for
                // example, ChunkLength 1000 gives indices 100 to 199.
                long i10 = (long)(m_Signal.ChunkLength * 0.1);
                long i20 = (long)(m_Signal.ChunkLength * 0.2);
                double high = m_Signal.DataChunkBuffer[i10];
                double low = m_Signal.DataChunkBuffer[i10];
                for (long i = i10; i < i20; i++)
                {
                    double val = m_Signal.DataChunkBuffer[i];
                    if (high > val || Double.IsNaN(high))
                    {
                        high = val;
                    }
                    if (low < val || Double.IsNaN(low))
                    {
                        low = val;
                    }
                }

                List<double> dataToprocesss = new List<double>();
                double tol = 0.05;
                double max = high - (high * tol);
                double min = low + (low * tol);
                for (int i = 0; i < m_Signal.DataChunkBuffer.Length; i++)
                {
                    if ((m_Signal.DataChunkBuffer[i] > max) && (m_Signal.DataChunkBuffer[i] < min))
                        dataToprocesss.Add(m_Signal.DataChunkBuffer[i]);
                }
                // The buffer is replaced by the samples that pass the band test, so its length can
                // shrink.
                m_Signal.DataChunkBuffer = dataToprocesss.ToArray();
                m_Signal.MaxValue = low;
                m_Signal.MinValue = high;
            }

        }

        /// <summary>
        /// Takes the median of each full window of chunkSize values, with one window starting at
        /// each index, so n inputs give n − chunkSize + 1 medians and fewer than chunkSize inputs
        /// give none. Example: 5, 9, 1, 7 gives windows (5, 9, 1) and (9, 1, 7), so the medians are
        /// 5 and 7.
        /// </summary>
        public List<double> CalculateMedianOfMedians(List<double> numbers , int chunkSize = 3)
        {
            List<double> medians = new List<double>();

            for (int i = 0; i < numbers.Count; i++)
            {
                // Create chunks of numbers
                if (i + (chunkSize - 1) < numbers.Count)
                {
                    List<double> chunk = numbers.Skip(i).Take(chunkSize).ToList();
                    if (chunk.Any())
                    {                       
                        medians.Add(CalculateMedian(chunk));
                    }
                }
            }
            return medians;
        }

        /// <summary>
        /// Sorts a copy, then takes the middle item for an odd count or the mean of the two middle
        /// items for an even count; for example, 1, 3, 8, 10 gives 5.5. With zero items, the even
        /// branch reads index −1 and throws.
        /// </summary>
        public double CalculateMedian(List<double> numbers)
        {
            List<double> sortedlist = numbers.OrderBy(n => n).ToList();
            int numberscount = sortedlist.Count;
            int mid = numberscount / 2;
            if (numberscount % 2 != 0)
            {
                return sortedlist[mid];
            }
            else
            {
                return (sortedlist[mid - 1] + sortedlist[mid]) / 2.0;
            }
        }

        public void FrequencyModulationDepthFromExcel(string dataPath)
        {
            string lTIEAbsFilepathName = dataPath;
            string lfilename = System.IO.Path.GetFileNameWithoutExtension(lTIEAbsFilepathName);
            // The output folder sits beside the input and is named after it; for example,
            // C:\data\run1.csv gives C:\data\run1.
            string outputDirPath = System.IO.Path.GetDirectoryName(dataPath) + "\\" + lfilename;

            if (!System.IO.Directory.Exists(outputDirPath))
            {
                System.IO.Directory.CreateDirectory(outputDirPath);
            }
           int operFrequencyGap = -15; // setting defualt
            FSKEyeData fSKEyeData = new FSKEyeData();

            using (System.IO.StreamReader sr = new System.IO.StreamReader(lTIEAbsFilepathName))
            {
                // The whole file is read at once; carriage returns and every comma are stripped,
                // so each line yields one value.
                String line = sr.ReadToEnd();
                line = line.Replace("\r","");
                line = line.Replace(",", "");
                string[] items = line.Split('\n');
                string operGap =  items[0];
                string operdepth = items[1];
                // The first line sets the gap; only 125 and −15 are accepted, and any other value,
                // including text that does not parse, falls back to −15.
                int.TryParse(operGap,out operFrequencyGap);
                if (operFrequencyGap != 125 && operFrequencyGap != -15)
                    operFrequencyGap = -15;
                double.TryParse(items[2],out double quality);

                // Reads from the third line up to, but not including, the last two lines; a line
                // that does not parse is added as 0.
                for(int i =2;i<items.Length-2; i++)
                {
                    double.TryParse(items[i],out double timeinterval);
                    fSKEyeData.Timeperiods.Add(timeinterval);
                    fSKEyeData.MinTimeperiod = Math.Min(fSKEyeData.MinTimeperiod, timeinterval);
                    fSKEyeData.MaxTimeperiod = Math.Max(fSKEyeData.MaxTimeperiod, timeinterval);
                }
            }

            double AvgCycleDiff;
            double StndDeviation_upper;
            double StndDeviation_lower;
            LogFmodData fmodDataObj = new LogFmodData();
            // Twelve-bit mode makes the depth calculation use these periods and fill fmodDataObj,
            // which the report below reads.
            GetFrequencyModulationDepth(operFrequencyGap, out AvgCycleDiff, out StndDeviation_upper, out StndDeviation_lower, ModeOfRunningScope.eFSKEYE_TWELVEBIT, fSKEyeData , fmodDataObj );

            //<--------------------------------------- FSK Eye Data------------------------------>

            using (System.IO.StreamWriter txt = new System.IO.StreamWriter(outputDirPath + "//" + lfilename + "Results.csv"))
            {
                // Writes each section as a header followed by its values, formatted to at most
                // five decimals, into a Results file inside the output folder.
                txt.WriteLine("Fmod Measurements");
                string temp = "Median Data\n";
                for (int i = 0; i < fmodDataObj.mediandata.Count; i++)
                {
                    temp = temp + fmodDataObj.mediandata[i].ToString("##0.#####") + "\n";
                }
                txt.WriteLine(temp);


                txt.WriteLine("Operating Freq\n" + fmodDataObj.dopfreq.ToString("##0.#####"));

                temp = "Power cycles Upper\n";
                for (int i = 0; i < fmodDataObj.powerCyclesupper.Count; i++)
                {
                    temp = temp + fmodDataObj.powerCyclesupper[i].ToString("##0.#####") + "\n";
                }
                txt.WriteLine(temp);

                temp = "Power cycles Lower\n";
                for (int i = 0; i < fmodDataObj.powerCycleslower.Count; i++)
                {
                    temp = temp + fmodDataObj.powerCycleslower[i].ToString("##0.#####") + "\n";
                }
                txt.WriteLine(temp);


                txt.WriteLine("StndDeviation_upper\n" + fmodDataObj.StndDeviation_upper.ToString("##0.#####"));
                txt.WriteLine("StndDeviation_lower\n" + fmodDataObj.StndDeviation_lower.ToString("##0.#####"));
                txt.WriteLine("AvgCycleDiff\n" + fmodDataObj.AvgCycleDiff.ToString("##0.#####"));
            }

        // Copies the input into the output folder as a RawData file, overwriting any earlier copy.
        System.IO.File.Copy(lTIEAbsFilepathName, outputDirPath + "\\" + lfilename + "_RawData.csv", true);
            //<--------------------------------------- FSK Eye Data------------------------------>

        }
        #endregion
    }

    /// <summary>
    /// One cycle: TimePeriod_ns in nanoseconds, and start and end times in seconds. GetTimePeriods
    /// sets all three values, while the twelve-bit path sets only the period.
    /// </summary>
    public class PowerCycleTimeperiod
    {
        public double TimePeriod_ns = 0d;
        public double PeriodStartTime = 0d;
        public double PeriodEndTime = 0d;

        public PowerCycleTimeperiod()
        {
            TimePeriod_ns = 0;
            PeriodStartTime = 0;
            PeriodEndTime = 0;
        }
    }

    //<--------------------------------------- FSK Eye Data------------------------------>
    public class LogFmodData
    {
        /// <summary>
        /// Filled by GetFrequencyModulationDepth when it is passed in; mediandata is set only in
        /// twelve-bit mode and stays empty otherwise.
        /// </summary>
        public List<double> mediandata = new List<double>();
        public double dopfreq = 0;
        public List<double> powerCyclesupper = new List<double>();
        public List<double> powerCycleslower = new List<double>();
        public double StndDeviation_upper = 0;
        public double StndDeviation_lower = 0;
        public double AvgCycleDiff = 0;
        public LogFmodData()
        { }
    }
    //<--------------------------------------- FSK Eye Data------------------------------>
}
