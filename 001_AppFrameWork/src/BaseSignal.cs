/*
 * Holds one sampled waveform as a window (chunk) of a longer record and measures it: a smoothed
 * histogram of the chunk yields low and high signal levels, and hysteresis state machines locate
 * reference-level crossings as interpolated absolute sample positions. Positions are record
 * indices; ChunkStartIndex, ChunkEndIndex and ChunkLength map them into DataChunkBuffer. Scans
 * that run off the chunk call the virtual ReadNextChunk or ReadWaveform, which return false here,
 * so only a derived class can bring in more data. Initialize must run first, as the constructor
 * does. MinValue and MaxValue must be set before a level calculation, and SetEdgeReference before
 * the FindNextEdge overload that takes a double.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AppFrameWork
{
    /// <summary>
    /// Implements ISignal. All state is per instance except SampleRate_Sec, which is static and is
    /// reset by every Initialize call on any instance.
    /// </summary>
    public class BaseSignal : ISignal
    {
        /// <summary>
        /// Smoothed histogram with one entry per bin. Both level calculations rebuild it, and
        /// UpdateHistData writes it to the debug file. The levels are chosen from its peaks, not
        /// from the raw counts.
        /// </summary>
        private long[] m_AvgHistogramData;
        /// <summary>
        /// Absolute record index that bounds the loaded chunk. GetSafeData treats it as exclusive,
        /// so the buffer serves ChunkStartIndex up to ChunkEndIndex - 1.
        /// </summary>
        private long m_ChunkEndIndex;
        /// <summary>
        /// Number of valid samples in DataChunkBuffer. The chunked scans treat ChunkLength - 1 as
        /// the last usable slot and ask for the next chunk there. Initialize sets it to the full
        /// buffer size.
        /// </summary>
        private long m_ChunkLength;
        /// <summary>
        /// Absolute record index of DataChunkBuffer[0]. Adding it to a buffer offset gives the
        /// record position reported for a crossing.
        /// </summary>
        private long m_ChunkStartIndex;
        private bool m_CreateDisplayBuffer;
        /// <summary>
        /// Working window of samples, allocated by Initialize as CHUNK_LENGTH doubles (400 MB).
        /// Every histogram and chunked edge method reads from it.
        /// </summary>
        private double[] m_DataChunkBuffer;
        private double[] m_DisplayBuffer;
        /// <summary>
        /// Upper signal level from the histogram. It is NaN after Initialize until a level
        /// calculation assigns it.
        /// </summary>
        private double m_HighValue;
        /// <summary>
        /// Raw per-bin sample counts. Both level calculations clear and refill them before
        /// smoothing into m_AvgHistogramData.
        /// </summary>
        private long[] m_HistogramData;
        private List<Legends> m_Legents;
        private double m_LowValue;
        /// <summary>
        /// Lower bound of the histogram range. Together with MaxValue it fixes the bin width as
        /// (MaxValue - MinValue) / bin count. Both start as NaN, so they must be set, with MaxValue
        /// above MinValue, before binning gives usable results.
        /// </summary>
        private double m_MaxValue;
        private double m_MinValue;
        private string m_Name;
        private long m_RecordLength;
        private double m_SampleRate;
        private long m_SignalIndex;
        private double m_TriggerPosition;
        private Units m_UnitAxisX;
        private Units m_UnitAxisY;
        private bool m_UpdateHighLow;
        private bool m_UpdateMinMax;

        private double m_Signal_St_time;

        #region Algo variables

        /// <summary>
        /// Bin count for both histogram arrays. It is not a constant: Initialize resets it to 256
        /// and then to 100 in MPP_TPT mode. The peak-separation rule in
        /// CalculateVHighVLow_Optimized scales with it.
        /// </summary>
        private int NUMBER_OF_HISTOGRAM_BINS = 256;
        /// <summary>
        /// Samples per chunk. It is used as the buffer size and as the initial ChunkLength.
        /// </summary>
        private int CHUNK_LENGTH = 50000000;
        private int DISPLAY_BUFFER_LENGTH = 200000;
        /// <summary>
        /// Edge used only by FindNextEdge(double, ...) and stored through SetEdgeReference. The
        /// FindEdgeCrossings overloads and the other FindNextEdge take their Edge as a parameter
        /// instead.
        /// </summary>
        private Edge m_Edge;

        /// <summary>
        /// Static, so every BaseSignal shares one value. Any instance's Initialize puts it back to
        /// 2.5E-6.
        /// </summary>
        public static double SampleRate_Sec = 2.5E-6;

        #endregion Algo variables

        /// <summary>
        /// Runs the full reset with a display buffer and statistics enabled. Unlike the
        /// parameterless Initialize, it leaves Name unset.
        /// </summary>
        public BaseSignal()
        {
            Initialize(true, true);
        }

        public long ChunkEndIndex { get => m_ChunkEndIndex; set => m_ChunkEndIndex = value; }
        public long ChunkLength { get => m_ChunkLength; set => m_ChunkLength = value; }
        public long ChunkStartIndex { get => m_ChunkStartIndex; set => m_ChunkStartIndex = value; }
        public bool CreateDisplayBuffer { get => m_CreateDisplayBuffer; set => m_CreateDisplayBuffer = value; }
        /// <summary>
        /// Setting this replaces only the buffer reference. ChunkLength and the chunk indices are
        /// not adjusted with it, so the caller must keep them consistent with the new array.
        /// </summary>
        public double[] DataChunkBuffer { get => m_DataChunkBuffer; set => m_DataChunkBuffer = value; }
        public double[] DisplayBuffer { get => m_DisplayBuffer; set => m_DisplayBuffer = value; }
        public double HighValue { get => m_HighValue; set => m_HighValue = value; }

        public double Signal_St_time { get => m_Signal_St_time; set => m_Signal_St_time = value; }

        public List<Legends> LegendList
        {
            get => m_Legents;
            set => m_Legents = value;
        }

        public double LowValue { get => m_LowValue; set => m_LowValue = value; }
        public double MaxValue { get => m_MaxValue; set => m_MaxValue = value; }
        public double MinValue { get => m_MinValue; set => m_MinValue = value; }
        public string Name { get => m_Name; set => m_Name = value; }
        public long RecordLength { get => m_RecordLength; set => m_RecordLength = value; }
        public double SampleRate { get => m_SampleRate; set => m_SampleRate = value; }
        public long SignalIndex { get => m_SignalIndex; set => m_SignalIndex = value; }
        public double TriggerPosition { get => m_TriggerPosition; set => m_TriggerPosition = value; }
        public Units Unit_AxisX { get => m_UnitAxisX; set => m_UnitAxisX = value; }
        public Units Unit_AxisY { get => m_UnitAxisY; set => m_UnitAxisY = value; }
        public bool UpdateHighLow { get => m_UpdateHighLow; set => m_UpdateHighLow = value; }
        public bool UpdateMinMax { get => m_UpdateMinMax; set => m_UpdateMinMax = value; }

        /// <summary>
        /// Bins the first ChunkLength samples over MinValue..MaxValue and smooths the counts. It
        /// then finds the local peaks and takes the tallest peak, plus the tallest peak lying at
        /// least a tenth of the bin count away from it, as the two levels. The lower becomes
        /// LowValue and the higher HighValue. Any exception is swallowed and true is still
        /// returned, so the result does not show whether the levels changed.
        /// </summary>
        public bool CalculateVHighVLow_Optimized()
        {
            try
            {
                // A fresh smoothed array is allocated on each call. The raw count array is reused
                // and cleared in place instead.
                m_AvgHistogramData = new long[NUMBER_OF_HISTOGRAM_BINS];
                for (int i = 0; i < NUMBER_OF_HISTOGRAM_BINS; i++)
                {
                    // Clearing in place requires m_HistogramData to hold at least
                    // NUMBER_OF_HISTOGRAM_BINS entries, which Initialize provides.
                    m_HistogramData[i] = 0;
                }

                // Example: MinValue 0 and MaxValue 2.56 over 256 bins give a width of 0.01, so a
                // sample of 1.234 lands in bin 123. A sample equal to MaxValue maps to bin 256 and
                // is dropped by the range test below.
                double diffBwt2ConsHistLvls = (m_MaxValue - m_MinValue) / NUMBER_OF_HISTOGRAM_BINS;
                double[] dt = m_DataChunkBuffer;
                for (Int64 i = 0; i < m_ChunkLength; i++)
                {
                    // The cast truncates toward zero, so a value less than one bin width below
                    // MinValue still lands in bin 0. Values further below give a negative index
                    // and are skipped.
                    int ind = (int)((dt[i] - m_MinValue) / diffBwt2ConsHistLvls);
                    if (ind >= 0 && ind < NUMBER_OF_HISTOGRAM_BINS)
                    {
                        m_HistogramData[ind]++;
                        m_AvgHistogramData[ind] = 0;
                    }
                }
                // Each bin becomes itself plus the next nine bins weighted 0.50, 0.45 and so on
                // down to 0.10 (weights summing to 2.7), all divided by 2.75. Example: h[i]=100
                // and h[i+1]=40 with the rest zero give (100 + 20) / 2.75 = 43 after truncation.
                // The window only looks upward, and it is cut off before bin count - 1, so the top
                // bins add fewer neighbours.
                int ql = 10;
                for (int i = 0; i < NUMBER_OF_HISTOGRAM_BINS; i++)
                {
                    int lev = i + ql;
                    if (!(lev < NUMBER_OF_HISTOGRAM_BINS))
                        lev = NUMBER_OF_HISTOGRAM_BINS - 1;
                    double w = 0.50;
                    double val = m_HistogramData[i]; // This is the center value contributing 100%
                    for (int j = i + 1; j < lev; j++, w -= 0.05)
                    {
                        val += m_HistogramData[j] * w;
                    }
                    m_AvgHistogramData[i] = (long)(val / 2.75);
                }
                HistogramInfo histData = new HistogramInfo();

                // n covers every bin, in the 100-bin MPP_TPT mode and in the 256-bin mode.
                findLocalMaximaMinima(NUMBER_OF_HISTOGRAM_BINS, m_AvgHistogramData, histData);

                int Ind11 = 0;
                int Ind12 = 0;
                int Ind21 = 0;
                // Maxima are ordered by smoothed height, tallest first. With fewer than two maxima
                // the block below is skipped, and LowValue and HighValue keep their previous
                // values, which are NaN right after Initialize.
                List<MinMaxPoint> maximaPts = histData.Points.FindAll(x => x.Type == PointType.Maxima).OrderByDescending(x => x.Value).ToList();
                if (maximaPts.Count > 1)
                {
                    Ind11 = maximaPts[0].Index;
                    Ind12 = maximaPts[1].Index;
                    bool bFreqDistOkay = false;
                    int repleaceId = 1;
                    // Required bin separation: 25.6 bins when there are 256 bins, 10 when there
                    // are 100. Walking the maxima from the second tallest downward, the first one
                    // that far from the tallest becomes the second level. If none qualifies, Ind12
                    // keeps the second tallest. Example: maxima at bins 200, 195 and 60 in height
                    // order; bin 195 is only 5 bins away, so bin 60 is chosen.
                    double minFreqDist = m_AvgHistogramData.Length * 0.1;
                    while (!bFreqDistOkay)
                    {
                        if (maximaPts.Count > repleaceId)
                        {
                            double freqDist = maximaPts[repleaceId].Index - Ind11;
                            freqDist = Math.Abs(freqDist);
                            if (freqDist >= minFreqDist)
                            {
                                Ind12 = maximaPts[repleaceId].Index;
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }

                        repleaceId += 1;
                    }

                    double hVL1 = 0.0;
                    double hVL2 = 0.0;
                    // Bin indices map back to the lower edge of their bin. With width 0.01 and
                    // MinValue 0, bin 60 gives 0.60 and bin 200 gives 2.00, so LowValue becomes
                    // 0.60 and HighValue 2.00.
                    hVL1 = Ind12 * diffBwt2ConsHistLvls + m_MinValue;
                    hVL2 = Ind11 * diffBwt2ConsHistLvls + m_MinValue;

                    m_LowValue = Math.Min(hVL1, hVL2);
                    m_HighValue = Math.Max(hVL1, hVL2);
                }

                // Called whether or not the levels were updated. It writes only when the debug
                // property is enabled.
                UpdateHistData(histData);
            }
            catch (Exception)
            {
            }
            return true;
        }

        /// <summary>
        /// Builds the same smoothed histogram as the optimized method, then works outward from the
        /// single tallest bin. On each side it walks until the height drops below a tenth of that
        /// peak, then takes the tallest bin beyond the dip that still exceeds that tenth as a
        /// candidate level. The tallest bin is paired with whichever candidate lies farther from
        /// it. It collects no extrema and writes no debug file. Exceptions are swallowed and true
        /// is always returned.
        /// </summary>
        public bool CalculateVHighVLow()
        {
            try
            {
                m_AvgHistogramData = new long[NUMBER_OF_HISTOGRAM_BINS];
                for (int i = 0; i < NUMBER_OF_HISTOGRAM_BINS; i++)
                {
                    m_HistogramData[i] = 0;
                }

                double diffBwt2ConsHistLvls = (m_MaxValue - m_MinValue) / NUMBER_OF_HISTOGRAM_BINS;
                double[] dt = m_DataChunkBuffer;
                for (Int64 i = 0; i < m_ChunkLength; i++)
                {
                    int ind = (int)((dt[i] - m_MinValue) / diffBwt2ConsHistLvls);
                    if (ind >= 0 && ind < NUMBER_OF_HISTOGRAM_BINS)
                    {
                        m_HistogramData[ind]++;
                        m_AvgHistogramData[ind] = 0;
                    }
                }
                int ql = 10;
                for (int i = 0; i < NUMBER_OF_HISTOGRAM_BINS; i++)
                {
                    int lev = i + ql;
                    if (!(lev < NUMBER_OF_HISTOGRAM_BINS))
                        lev = NUMBER_OF_HISTOGRAM_BINS - 1;
                    double w = 0.50;
                    double val = m_HistogramData[i]; // This is the center value contributing 100%
                    for (int j = i + 1; j < lev; j++, w -= 0.05)
                    {
                        val += m_HistogramData[j] * w;
                    }
                    m_AvgHistogramData[i] = (long)(val / 2.75);
                }

                // The strict comparison keeps the lowest index among equal peaks. An all-zero
                // histogram leaves Ind2 at 0.
                int max = 0;
                int Ind2 = 0;
                for (int i = 0; i < NUMBER_OF_HISTOGRAM_BINS; i++)
                {
                    if (m_AvgHistogramData[i] > max)
                    {
                        max = (int)(m_AvgHistogramData[i]);
                        Ind2 = i;
                    }
                }

                // Ind1 is the first bin at or above Ind2 whose height drops below max / 10, using
                // integer division, so a peak of 1005 gives a threshold of 100. If no bin drops
                // below it, Ind1 stays 0 and the upper search starts at bin 1.
                int Ind1 = 0;
                int Ind3 = 0;
                for (int i = Ind2; i < NUMBER_OF_HISTOGRAM_BINS; i++)
                {
                    if (m_AvgHistogramData[i] < max / 10)
                    {
                        Ind1 = i;
                        break;
                    }
                }

                double max1 = 0.0;
                int Ind11 = 0;
                double max2 = 0.0;
                int Ind21 = 0;
                // Only bins taller than the threshold count, so Ind11 stays 0 when nothing beyond
                // the dip reaches it.
                max1 = max / 10;
                for (int i = Ind1 + 1; i < NUMBER_OF_HISTOGRAM_BINS; i++)
                {
                    if (m_AvgHistogramData[i] > max1)
                    {
                        max1 = m_AvgHistogramData[i];
                        Ind11 = i;
                    }
                }

                // Mirror of the upper search: Ind3 is the first bin at or below Ind2 under the
                // threshold. Ind21 is then the tallest bin from Ind3 down to 0 that exceeds the
                // threshold.
                for (int i = Ind2; i >= 0; i--)
                {
                    if (m_AvgHistogramData[i] < max / 10)
                    {
                        Ind3 = i;
                        break;
                    }
                }

                max2 = max / 10;
                for (int i = Ind3; i >= 0; i--)
                {
                    if (m_AvgHistogramData[i] > max2)
                    {
                        max2 = m_AvgHistogramData[i];
                        Ind21 = i;
                    }
                }

                // When neither candidate was found, the histogram is split at the middle bin. The
                // tallest bin of the lower half gives LowValue and the tallest of the upper half
                // gives HighValue.
                if (Ind21 == 0 && Ind11 == 0)
                {
                    int max3 = int.MinValue;
                    int max4 = int.MinValue;
                    int Ind31 = 0;
                    int Ind41 = 0;
                    for (int i = 0; i < NUMBER_OF_HISTOGRAM_BINS / 2; i++)
                    {
                        if (max3 < m_AvgHistogramData[i])
                        {
                            max3 = (int)(m_AvgHistogramData[i]);
                            Ind31 = i;
                        }
                    }
                    for (int i = NUMBER_OF_HISTOGRAM_BINS / 2; i < NUMBER_OF_HISTOGRAM_BINS; i++)
                    {
                        if (max4 < m_AvgHistogramData[i])
                        {
                            max4 = (int)(m_AvgHistogramData[i]);
                            Ind41 = i;
                        }
                    }
                    m_LowValue = Ind31 * diffBwt2ConsHistLvls + m_MinValue;
                    m_HighValue = Ind41 * diffBwt2ConsHistLvls + m_MinValue;
                }
                else
                {
                    // A candidate that was not found keeps index 0 and is compared as if it sat at
                    // bin 0. Example: peak 1000 at bin 50, threshold 100, heights fall under 100
                    // at bin 70, the tallest later bin is 180 with height 600, and nothing below
                    // passes 100, so Ind21 is 0. Since 50 - 0 = 50 is less than 180 - 50 = 130,
                    // HighValue comes from bin 180 and LowValue from bin 50.
                    if ((Ind2 - Ind21) < (Ind11 - Ind2))
                    {
                        m_HighValue = Ind11 * diffBwt2ConsHistLvls + m_MinValue;
                        m_LowValue = Ind2 * diffBwt2ConsHistLvls + m_MinValue;
                    }
                    else
                    {
                        m_HighValue = Ind2 * diffBwt2ConsHistLvls + m_MinValue;
                        m_LowValue = Ind21 * diffBwt2ConsHistLvls + m_MinValue;
                    }
                }
            }
            catch (Exception)
            {
            }

            return true;
        }

        /// <summary>
        /// Appends every local minimum and maximum of arr[0..n-1] to data.Points, each with its
        /// index and value. An end bin counts only when it differs strictly from its single
        /// neighbour. An interior bin is a minimum when neither neighbour is lower, and otherwise a
        /// maximum when neither is higher, so a bin equal to both neighbours is reported as a
        /// minimum. n must be at least 2 and within arr. An out-of-range access is caught and
        /// logged, keeping the points already added.
        /// </summary>
        public void findLocalMaximaMinima(int n, long[] arr, HistogramInfo data)
        {
            try
            {
                // Checking whether the first point is local
                // maxima or minima or neither

                if (arr[0] > arr[1])
                    data.Points.Add(new MinMaxPoint(0, arr[0], PointType.Maxima));
                else if (arr[0] < arr[1])
                    data.Points.Add(new MinMaxPoint(0, arr[0], PointType.Minima));

                // Iterating over all points to check
                // local maxima and local minima
                for (int i = 1; i < n - 1; i++)
                {
                    // Condition for local minima
                    if ((arr[i - 1] >= arr[i])
                        && (arr[i] <= arr[i + 1]))
                        data.Points.Add(new MinMaxPoint(i, arr[i], PointType.Minima));

                    // Condition for local maxima
                    else if ((arr[i - 1] <= arr[i])
                             && (arr[i] >= arr[i + 1]))
                        data.Points.Add(new MinMaxPoint(i, arr[i], PointType.Maxima));
                }

                // Checking whether the last point is local
                // maxima or minima or neither
                if (arr[n - 1] > arr[n - 2])
                    data.Points.Add(new MinMaxPoint(n - 1, arr[n - 1], PointType.Maxima));
                else if (arr[n - 1] < arr[n - 2])
                    data.Points.Add(new MinMaxPoint(n - 1, arr[n - 1], PointType.Minima));
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, string.Format("Local max and min {0}", ex.ToString()));
            }
        }

        /// <summary>
        /// When the EnableEyeDataDebugLog property is set, replaces the file at
        /// Constants.SignalHistPath with comma-separated lines: one smoothed value per bin, then
        /// the extrema from data.Points, then the current Low, High, Min and Max. A write failure
        /// is logged at DEBUG1 rather than raised, so the level calculation does not fail because
        /// of the file.
        /// </summary>
        private void UpdateHistData(HistogramInfo data)
        {
            try
            {
                bool _EnableEyeDataDebugLog = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.EnableEyeDataDebugLog);
                if (_EnableEyeDataDebugLog)
                {
                    using (var fs = new System.IO.StreamWriter(Constants.SignalHistPath))
                    {
                        fs.WriteLine("HistoGram_Data");
                        for (int i = 0; i < NUMBER_OF_HISTOGRAM_BINS; i++)
                        {
                            fs.WriteLine(m_AvgHistogramData[i]);
                        }
                        fs.WriteLine();
                        fs.WriteLine("Index,Value,Type");
                        for (int i = 0; i < data.Points.Count; i++)
                        {
                            fs.WriteLine(data.Points[i].ToString());
                        }
                        fs.WriteLine();
                        fs.WriteLine(string.Format("Low:,{0}", m_LowValue));
                        fs.WriteLine(string.Format("High:,{0}", m_HighValue));
                        fs.WriteLine(string.Format("Min:,{0}", m_MinValue));
                        fs.WriteLine(string.Format("Max:,{0}", m_MaxValue));
                        fs.Close();
                    }
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG1, StaticHelpers.GetCurrentClassMethodName(null) + e);
            }
        }

        /// <summary>
        /// Scans the loaded chunk from sample 1 for up to reqNumberOfEdges hysteresis-confirmed
        /// crossings of edgeRef.Reference, appending each as an absolute interpolated position.
        /// Threshold tests use the average of the current and previous samples; the Reference test
        /// and the interpolation use raw samples. firstEdge receives the direction of the first
        /// confirmed crossing, even one excluded by edgeRef.Type. edgeLength receives the count
        /// added in this call, and the result is false when none was added.
        /// </summary>
        public bool FindEdgeCrossings(int reqNumberOfEdges, long startIndex, EdgeType prevEdge, Edge edgeRef, ref EdgeType firstEdge, List<EdgeData> edgeCrossing, ref int edgeLength)
        {
            bool bret = true;
            bool bAtEdge = false;
            int numberEdgesFound = 0;
            // Returns before firstEdge and edgeLength are written, so they keep the caller's
            // values.
            if (edgeRef.Type == EdgeType.NO_EDGE)
            {
                return false;
            }
            double hof;
            double lof;
            double eVal;
            EdgeType checkNextEdge;
            double frac = 0;

            double[] chunk = DataChunkBuffer;
            try
            {
                // Fewer than two samples leave no pair to interpolate between. The exception
                // reaches the caller through the rethrow below.
                if (!(ChunkLength > 1)) { throw new System.IO.InvalidDataException(); }

                // Set to hof, lof limits, and eVal to the measurement reference
                eVal = edgeRef.Reference;
                // The band runs from Reference - Hysterisis to Reference + Hysterisis. A crossing
                // counts only after the signal has been beyond one side of the band and then
                // reaches the far side, so wiggles around Reference inside the band add no edges.
                hof = edgeRef.Reference + edgeRef.Hysterisis;
                lof = edgeRef.Reference - edgeRef.Hysterisis;

                // Nothing is armed until the averaged signal first leaves the band, so a signal
                // already past Reference at the start gives no edge at that point.
                firstEdge = EdgeType.NO_EDGE;
                checkNextEdge = EdgeType.NO_EDGE;

                double frac1 = 0.0;
                double eData = 0;
                for (Int64 index = 1; index < ChunkLength && reqNumberOfEdges > numberEdgesFound; index++)
                {
                    // Example: consecutive samples 0.8 and 1.6 average to 1.2, and this value is
                    // compared with hof and lof.
                    eData = (chunk[index] + chunk[index - 1]) / 2;
                    if (checkNextEdge == EdgeType.RISING && chunk[index] >= eVal)
                    {
                        // Start looking once it crosses the reference
                        if (!bAtEdge)
                        {
                            // take the intersection for better accuracy
                            if (edgeRef.Type == EdgeType.BOTH || edgeRef.Type == EdgeType.RISING)
                            {
                                // Linear interpolation between the previous and current sample.
                                // Example: 0.8 then 1.6 with Reference 1.0 gives frac 0.25; with
                                // ChunkStartIndex 1000 and index 10 the edge lies at 1009.25, a
                                // quarter of the way from sample 1009 to 1010.
                                frac = ((Double)eVal - chunk[index - 1]) / (chunk[index] - chunk[index - 1]);
                                frac1 = ChunkStartIndex + index + frac - 1;
                            }
                            // bAtEdge freezes this position until the edge is confirmed at hof, or
                            // until the averaged signal drops below lof and the else branch clears
                            // it. Only then is the next crossing interpolated afresh.
                            bAtEdge = true;
                        }

                        // Continue looking until it crosses the high limit (hof)
                        if (eData >= hof)
                        {
                            // When found cross, look for a falling edge;
                            checkNextEdge = EdgeType.FALLING;
                            // Only directions allowed by edgeRef.Type are stored, but the state
                            // flips either way. So with Type FALLING, rising half-cycles are still
                            // tracked to arm the next falling search.
                            if ((edgeRef.Type == EdgeType.BOTH || edgeRef.Type == EdgeType.RISING) && bAtEdge)
                            {
                                edgeCrossing.Add(new EdgeData(frac1, EdgeType.RISING));
                                numberEdgesFound++;
                            }
                            bAtEdge = false;

                            // return the first crossing
                            if (firstEdge == EdgeType.NO_EDGE)
                            {
                                firstEdge = EdgeType.RISING;
                            }
                        }
                    }
                    else if (checkNextEdge == EdgeType.FALLING && chunk[index] <= eVal)
                    {
                        // Start looking once it crosses the reference
                        if (!bAtEdge)
                        {
                            // take the intersection for better accuracy
                            if (edgeRef.Type == EdgeType.BOTH || edgeRef.Type == EdgeType.FALLING)
                            {
                                frac = ((Double)eVal - chunk[index - 1]) / (chunk[index] - chunk[index - 1]);
                                frac1 = ChunkStartIndex + index + frac - 1;
                            }
                            bAtEdge = true;
                        }

                        // Continue looking until it crosses the low limit (lof)
                        if (eData <= lof)
                        {
                            // When found cross, look for a rising edge;
                            checkNextEdge = EdgeType.RISING;
                            if ((edgeRef.Type == EdgeType.BOTH || edgeRef.Type == EdgeType.FALLING) && bAtEdge)
                            {
                                edgeCrossing.Add(new EdgeData(frac1, EdgeType.FALLING));
                                numberEdgesFound++;
                            }
                            bAtEdge = false;

                            // return the first crossing
                            if (firstEdge == EdgeType.NO_EDGE)
                            {
                                firstEdge = EdgeType.FALLING;
                            }
                        }
                    }
                    else
                    {
                        // Reached while nothing is armed, or while the armed direction's raw
                        // sample has not yet passed Reference. Leaving the band on either side
                        // arms the opposite direction and drops any half-finished crossing.
                        if (eData < lof)
                        {
                            // when it crosses the lof threshold then look 
                            // for a rising edge
                            checkNextEdge = EdgeType.RISING;
                            bAtEdge = false;
                        }
                        else if (eData > hof)
                        {
                            // when it crosses the hof threshold then look 
                            // for a falling edge
                            checkNextEdge = EdgeType.FALLING;
                            bAtEdge = false;
                        }
                    }

                    // At the last valid sample the next chunk is requested. index is set to 0 and
                    // the loop increment moves it to 1, so the new chunk's sample 0 serves only as
                    // a previous sample. When no chunk follows, as with this base class's
                    // ReadNextChunk, the scan ends with what was found.
                    if (index == ChunkLength - 1)
                    {
                        // Abort if read next chunk fails.
                        if (!ReadNextChunk())
                        {
                            break;
                        }
                        index = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            edgeLength = numberEdgesFound;
            if (numberEdgesFound == 0)
            {
                bret = false;
            }

            return bret;
        }

        /// <summary>
        /// Continues an existing edge list. With an empty list it starts at sample 1 of the loaded
        /// chunk with nothing armed. Otherwise it resumes at the first whole sample after the last
        /// stored edge, in that edge's direction. Raw samples drive every test, with no averaging.
        /// numberOfEdgesFound receives only the edges added in this call, up to reqNumberOfEdges.
        /// </summary>
        public bool FindEdgeCrossings(int reqNumberOfEdges, Edge edgeRef, ref List<EdgeData> edgeCrossing, ref int numberOfEdgesFound)
        {
            bool bret = true;
            bool bAtEdge = false;
            int numberEdgesFound = 0;
            if (edgeRef.Type == EdgeType.NO_EDGE)
            {
                return false;
            }
            double hof;
            double lof;
            double eVal;
            EdgeType checkNextEdge;
            double frac = 0;
            double[] chunk = DataChunkBuffer;
            int i = 0;
            try
            {
                if (!(ChunkLength > 1)) { throw new System.IO.InvalidDataException(); }

                // Set to hof, lof limits, and eVal to the measurement reference
                eVal = edgeRef.Reference;
                hof = edgeRef.Reference + edgeRef.Hysterisis;
                lof = edgeRef.Reference - edgeRef.Hysterisis;

                checkNextEdge = EdgeType.NO_EDGE;

                double eData = 0;
                double sData = 0.0;
                Int64 tmp = 0;

                // When cnt is false, the first confirmation after resuming is not added. That
                // confirmation belongs to the edge already at the end of the list, so it only
                // flips the state toward the opposite direction.
                bool cnt = true;
                if (edgeCrossing.Count == 0)
                {
                    tmp = 1;
                }
                else
                {
                    // Example: a last edge at 1009.25, rising, gives tmp 1010 and the RISING state
                    // with bAtEdge set. No new position is interpolated until the signal passes
                    // hof and the search turns to falling.
                    tmp = (Int64)Math.Ceiling(edgeCrossing[edgeCrossing.Count - 1].EdgeValue);
                    checkNextEdge = edgeCrossing[edgeCrossing.Count - 1].Type;
                    bAtEdge = true;
                    // A last edge at or before position 0 cannot be resumed from, so the scan
                    // restarts at sample 1 as for an empty list.
                    if (tmp <= 0)
                    {
                        tmp = 1;
                        checkNextEdge = EdgeType.NO_EDGE;
                    }
                    else
                    {
                        // A resume point outside the loaded range is passed to ReadWaveform, and
                        // the scan restarts at offset 0 of whatever is then loaded. Inside the
                        // range, it becomes a buffer offset.
                        if (tmp < m_ChunkStartIndex || tmp >= m_ChunkEndIndex)
                        {
                            ReadWaveform(tmp);
                            tmp = 0;
                        }
                        else
                        {
                            tmp = tmp - m_ChunkStartIndex;
                        }
                        if (tmp < 0) tmp = 0;
                        cnt = false;
                    }
                }
                // prevOldData holds the previous raw sample for interpolation. It survives a chunk
                // change, so a crossing between the last sample of one chunk and the first of the
                // next still interpolates.
                double prevOldData = chunk[tmp];
                double maxValue = double.MinValue;
                for (Int64 index = tmp; index < ChunkLength && reqNumberOfEdges > numberEdgesFound; index++)
                {
                    eData = chunk[index];

                    if (eData > maxValue)
                        maxValue = eData;

                    if (checkNextEdge == EdgeType.RISING && chunk[index] >= eVal)
                    {
                        // Start looking once it crosses the reference
                        if (!bAtEdge)
                        {
                            // take the intersection for better accuracy
                            if (edgeRef.Type == EdgeType.BOTH || edgeRef.Type == EdgeType.RISING)
                            {
                                // Same interpolation as the averaged overload, but against the
                                // carried previous sample. Example: 0.8 then 1.6 with Reference
                                // 1.0 gives frac 0.25.
                                frac = ((Double)eVal - prevOldData) / (chunk[index] - prevOldData);
                                sData = ChunkStartIndex + index + frac - 1;
                            }
                            bAtEdge = true;
                        }

                        // Continue looking until it crosses the high limit (hof)
                        if (eData >= hof)
                        {
                            // When found cross, look for a falling edge;
                            checkNextEdge = EdgeType.FALLING;
                            if ((edgeRef.Type == EdgeType.BOTH || edgeRef.Type == EdgeType.RISING) && bAtEdge)
                            {
                                if (cnt)
                                {
                                    edgeCrossing.Add(new EdgeData(sData, EdgeType.RISING));
                                    numberEdgesFound++;
                                }
                                cnt = true; // to add edge from begining for cross channel
                            }
                            bAtEdge = false;
                        }
                        if (eData <= lof)
                        {
                            bAtEdge = false;
                        }
                    }
                    else if (checkNextEdge == EdgeType.FALLING && chunk[index] <= eVal)
                    {
                        // Start looking once it crosses the reference
                        if (!bAtEdge)
                        {
                            // take the intersection for better accuracy
                            if (edgeRef.Type == EdgeType.BOTH || edgeRef.Type == EdgeType.FALLING)
                            {
                                frac = ((Double)eVal - prevOldData) / (chunk[index] - prevOldData);
                                sData = ChunkStartIndex + index + frac - 1;
                            }
                            bAtEdge = true;
                        }
                        // Continue looking until it crosses the low limit (lof)
                        if (eData <= lof)
                        {
                            // When found cross, look for a rising edge;
                            checkNextEdge = EdgeType.RISING;
                            if ((edgeRef.Type == EdgeType.BOTH || edgeRef.Type == EdgeType.FALLING) && bAtEdge)
                            {
                                if (cnt)
                                {
                                    edgeCrossing.Add(new EdgeData(sData, EdgeType.FALLING));
                                    numberEdgesFound++;
                                }
                                cnt = true; // to add edge from begining for cross channel
                            }
                            bAtEdge = false;
                        }
                        if (eData >= hof)
                        {
                            bAtEdge = false;
                        }
                    }
                    else
                    {
                        if (eData < lof)
                        {
                            // when it crosses the lof threshold then look 
                            // for a rising edge
                            checkNextEdge = EdgeType.RISING;
                            bAtEdge = false;
                        }
                        else if (eData > hof)
                        {
                            // when it crosses the hof threshold then look 
                            // for a falling edge
                            checkNextEdge = EdgeType.FALLING;
                            bAtEdge = false;
                        }
                    }
                    prevOldData = chunk[index];
                    i++;

                    // index is set to -1 so the increment resumes at sample 0 of the new chunk.
                    // With prevOldData carried over, a crossing there lies at ChunkStartIndex - 1
                    // + frac.
                    if (index == ChunkLength - 1)
                    {
                        // Abort if read next chunk fails.
                        if (!ReadNextChunk())
                        {
                            break;
                        }
                        index = -1;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            numberOfEdgesFound = numberEdgesFound;
            if (numberEdgesFound == 0)
            {
                bret = false;
            }

            return bret;
        }

        /// <summary>
        /// Find edge crossings - split acquisition instance version.
        /// </summary>
        public bool FindEdgeCrossings(long lStIndex, long lSpIndex, Edge edgeRef, ref List<EdgeData> edgeCrossing)
        {
            // Scans absolute positions from lStIndex up to, but not including, lSpIndex through
            // GetSafeData, so samples are loaded as needed and positions need no ChunkStartIndex
            // offset. There is no edge limit: every confirmed crossing in the span is appended.
            // Exceptions are swallowed, leaving the edges found so far in the list. The result is
            // true only when this call added at least one edge.
            bool bret = true;
            bool bAtEdge = false;
            int numberEdgesFound = 0;
            if (edgeRef.Type == EdgeType.NO_EDGE)
            {
                return false;
            }
            double hof;
            double lof;
            double eVal;
            Int64 begIndex;
            EdgeType checkNextEdge;
            double frac = 0;

            try
            {
                if (!(ChunkLength > 1)) { throw new System.IO.InvalidDataException(); }

                // Set to hof, lof limits, and eVal to the measurement reference
                eVal = edgeRef.Reference;
                hof = edgeRef.Reference + edgeRef.Hysterisis;
                lof = edgeRef.Reference - edgeRef.Hysterisis;

                checkNextEdge = EdgeType.NO_EDGE;

                double eData = 0;
                double sData = 0;

                begIndex = lStIndex;
                // The first sample doubles as its own predecessor. Nothing is armed yet, so it
                // cannot produce a crossing.
                double prevOldData = GetSafeData(begIndex);
                // With no chunk end recorded, the end is taken from the buffer length. GetSafeData
                // then reads directly from the buffer for absolute indices from ChunkStartIndex up
                // to Length - 2.
                if (m_ChunkEndIndex <= 0)
                {
                    m_ChunkEndIndex = m_DataChunkBuffer.Length - 1;
                }

                for (Int64 index = begIndex; index < lSpIndex; index++)
                {
                    eData = GetSafeData(index);
                    if (checkNextEdge == EdgeType.RISING && eData >= eVal)
                    {
                        // Start looking once it crosses the reference
                        if (!bAtEdge)
                        {
                            // take the intersection for better accuracy
                            if (edgeRef.Type == EdgeType.BOTH || edgeRef.Type == EdgeType.RISING)
                            {
                                // Positions here are absolute indices, so index 1010, frac 0.25
                                // gives 1009.25 directly.
                                frac = ((Double)eVal - prevOldData) / (eData - prevOldData);
                                sData = index + frac - 1;
                            }
                            bAtEdge = true;
                        }

                        // Continue looking until it crosses the high limit (hof)
                        if (eData >= hof)
                        {
                            // When found cross, look for a falling edge;
                            checkNextEdge = EdgeType.FALLING;
                            if ((edgeRef.Type == EdgeType.BOTH || edgeRef.Type == EdgeType.RISING) && bAtEdge)
                            {
                                edgeCrossing.Add(new EdgeData(sData, EdgeType.RISING));
                                numberEdgesFound++;
                            }

                            bAtEdge = false;
                        }
                        // Bugzilla Bug 494
                        if (eData <= lof)
                        {
                            bAtEdge = false;
                        }
                    }
                    else if (checkNextEdge == EdgeType.FALLING && eData <= eVal)
                    {
                        // Start looking once it crosses the reference
                        if (!bAtEdge)
                        {
                            // take the intersection for better accuracy
                            if (edgeRef.Type == EdgeType.BOTH || edgeRef.Type == EdgeType.FALLING)
                            {
                                frac = ((Double)eVal - prevOldData) / (eData - prevOldData);
                                sData = index + frac - 1;
                            }
                            bAtEdge = true;
                        }

                        // Continue looking until it crosses the low limit (lof)
                        if (eData <= lof)
                        {
                            // When found cross, look for a rising edge;
                            checkNextEdge = EdgeType.RISING;
                            if ((edgeRef.Type == EdgeType.BOTH || edgeRef.Type == EdgeType.FALLING) && bAtEdge)
                            {
                                edgeCrossing.Add(new EdgeData(sData, EdgeType.FALLING));
                                numberEdgesFound++;
                            }

                            bAtEdge = false;
                        }
                        // Bugzilla Bug 494
                        if (eData >= hof)
                        {
                            bAtEdge = false;
                        }
                    }
                    else
                    {
                        if (eData < lof)
                        {
                            // when it crosses the lof threshold then look 
                            // for a rising edge
                            checkNextEdge = EdgeType.RISING;
                            bAtEdge = false;
                        }
                        else if (eData > hof)
                        {
                            // when it crosses the hof threshold then look 
                            // for a falling edge
                            checkNextEdge = EdgeType.FALLING;
                            bAtEdge = false;
                        }
                    }
                    prevOldData = eData;
                }
            }
            catch (Exception)
            {
            }

            if (numberEdgesFound == 0)
            {
                bret = false;
            }

            return bret;
        }

        /// <summary>
        /// JIRA-ID: 38 (Function will not search further data if configured number of Xings are not found within Idle time)
        /// Find Edge Crossing will add max idle time attribute in last or new function by creating new 
        /// function overload considering max idle time will check for edge insertion time with less
        /// than max idle time.
        /// Difference is Acq start to end edges will search for configured edges and max idle time
        /// between edges sets below the configured value. i.e max idle time occurance after config'd
        /// number of Xings found.
        /// </summary>
        public bool FindEdgeCrossings(long lStIndex, Edge edgeRef, ref List<EdgeData> edgeCrossing, long dMaxIdleTime)
        {
            // Runs from lStIndex toward RecordLength and stops early by idle time.
            // lastEdgeTriggerTime starts at lStIndex and moves to the truncated position of each
            // edge added. Once the current index is more than dMaxIdleTime past it, the scan ends,
            // provided edgeCrossing holds any entry, including entries present before the call.
            // With an empty list it never stops early. Exceptions reach the caller.
            bool bret = true;
            bool bAtEdge = false;
            int numberEdgesFound = 0;
            if (edgeRef.Type == EdgeType.NO_EDGE)
            {
                return false;
            }
            double hof;
            double lof;
            double eVal;
            EdgeType checkNextEdge;
            double frac = 0;

            try
            {
                if (!(ChunkLength > 1)) { throw new System.IO.InvalidDataException(); }

                // Set to hof, lof limits, and eVal to the measurement reference
                eVal = edgeRef.Reference;
                hof = edgeRef.Reference + edgeRef.Hysterisis;
                lof = edgeRef.Reference - edgeRef.Hysterisis;

                checkNextEdge = EdgeType.NO_EDGE;

                double eData = 0;
                double sData = 0;
                Int64 tmp = 0;
                tmp = lStIndex;
                Int64 lastEdgeTriggerTime = tmp;
                Int64 idleTime = 0;

                // Reading through GetSafeData lets the scan cross chunk boundaries by absolute
                // index. A failed load yields 0.0 samples rather than an exception.
                double prevOldData = GetSafeData(tmp);
                for (Int64 index = tmp; index < m_RecordLength; index++)
                {
                    eData = GetSafeData(index);

                    if (checkNextEdge == EdgeType.RISING && eData >= eVal)
                    {
                        #region Measurement overview for Rising Edge.

                        //                                         hof-----x........
                        //                                                 .
                        //                                                 .
                        //   Process this when both true---->--------.      .
                        //                                           .   ->.
                        //                                            . .   .
                        //                                  eData----x..... .
                        //                                             .  . .
                        //                                             x  . .
                        //                                             .  . .
                        //                  eVal-----------------------x--x.
                        //                                             .  . .
                        //                                             .  . .
                        //                                             .  . .
                        //                                             .  x.
                        //                                             .  . .
                        //                         lof.................x.....eData
                        //                                                . .
                        //                                                . .
                        //                                              <-. .
                        //         Process this when both true---->-------- .
                        #endregion Measurement overview for Rising Edge.
                        // Start checking once it crosses the reference
                        if (!bAtEdge)
                        {
                            // take the intersection for better accuracy
                            if (edgeRef.Type == EdgeType.BOTH || edgeRef.Type == EdgeType.RISING)
                            {
                                frac = ((Double)eVal - prevOldData) / (eData - prevOldData);
                                sData = index + frac - 1;
                            }
                            bAtEdge = true;
                        }

                        // Continue looking until it crosses the high limit (hof)
                        if (eData >= hof)
                        {
                            // When found cross, look for a falling edge;
                            checkNextEdge = EdgeType.FALLING;
                            if ((edgeRef.Type == EdgeType.BOTH || edgeRef.Type == EdgeType.RISING) && bAtEdge)
                            {
                                edgeCrossing.Add(new EdgeData(sData, EdgeType.RISING));
                                numberEdgesFound++;
                                // Truncation keeps the idle measure in whole samples: an edge at
                                // 530.7 counts as 530.
                                lastEdgeTriggerTime = (long)sData;
                            }

                            bAtEdge = false;
                        }
                        #region Measurement overview for Bugzilla Bug 494

                        // for high edges..
                        //hof------------------------x................
                        // lof------------------------------x..........
                        // adding lof condition for high edges for measurement quality.

                        #endregion Measurement overview for Bugzilla Bug 494
                        // Bugzilla Bug 494
                        if (eData <= lof)
                        {
                            bAtEdge = false;
                        }
                    }
                    else if (checkNextEdge == EdgeType.FALLING && eData <= eVal)
                    {
                        #region Measurement overview for Falling edge

                        //                                          ..............x
                        //                                                        .
                        //                                                        .
                        //                 eData---..    Process this when both is true
                        //                           .                          >--- 
                        //  hof--------------------...x.........................x
                        //   .                        .                         .  .
                        //   .                        .                         .  .
                        //   .                        .                         .  .
                        //   . eVal-------------------x-------------------------x  .
                        //   .                        .                         .  .
                        //   .                        .                         .  .
                        //   .                        .                         .  .
                        //   . lof---------------------x........ . .             .  .
                        //   .                        .         . .             .  .
                        //   .                        x . .     . .             .  .
                        //   .                        . . .     . .             .  .
                        //   ...........................x.........x...............x
                        //    Process this when both is true   .                 .
                        //     -------------------->           .                 .
                        //                                    .                 .
                        //                                  eData               eData
                        #endregion Measurement overview for Falling edge

                        if (!bAtEdge)
                        {
                            // take the intersection for better accuracy
                            if (edgeRef.Type == EdgeType.BOTH || edgeRef.Type == EdgeType.FALLING)
                            {
                                frac = ((Double)eVal - prevOldData) / (eData - prevOldData);
                                sData = index + frac - 1;
                            }
                            bAtEdge = true;
                        }

                        // Continue looking until it crosses the low limit (lof)
                        if (eData <= lof)
                        {
                            // When found cross, look for a rising edge;
                            checkNextEdge = EdgeType.RISING;
                            if ((edgeRef.Type == EdgeType.BOTH || edgeRef.Type == EdgeType.FALLING) && bAtEdge)
                            {
                                edgeCrossing.Add(new EdgeData(sData, EdgeType.FALLING));
                                numberEdgesFound++;
                                lastEdgeTriggerTime = (long)sData;
                            }

                            bAtEdge = false;
                        }
                        #region Measurement overview for Bugzilla Bug 494

                        // for low edges..
                        //                           lof-----------x..............
                        //                      hof-----------------x........
                        // adding hof condition for high edges for measurement quality.

                        #endregion Measurement overview for Bugzilla Bug 494
                        // Bugzilla Bug 494
                        if (eData >= hof)
                        {
                            bAtEdge = false;
                        }
                    }
                    else
                    {
                        #region measurement overview for else condition

                        //..................hof---x
                        //                        .
                        //                         .
                        //                          .    (2)
                        //                          .
                        //                          .
                        //         eData(1)----->--- .
                        //                      .      ----->
                        //                       eData(3)
                        //                         .
                        //..................lof---x
                        //
                        #endregion measurement overview for else condition
                        if (eData < lof)
                        {
                            // when it crosses the lof threshold then look
                            // for a rising edge
                            checkNextEdge = EdgeType.RISING;
                            bAtEdge = false;
                        }
                        else if (eData > hof)
                        {
                            // when it crosses the hof threshold then look
                            // for a falling edge
                            checkNextEdge = EdgeType.FALLING;
                            bAtEdge = false;
                        }
                    }
                    prevOldData = eData;
                    // Example: lStIndex 0, dMaxIdleTime 1000, edges added at 120.4 and 530.7.
                    // lastEdgeTriggerTime becomes 530, and the scan stops at index 1531, where the
                    // idle time is 1001.
                    idleTime = index - lastEdgeTriggerTime;
                    if (idleTime > dMaxIdleTime)
                    {
                        if (edgeCrossing.Count > 0)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            if (numberEdgesFound == 0)
            {
                bret = false;
            }

            return bret;
        }

        public bool FindNextEdge(long startIndex, Edge edgeRef, ref double edgeCrossing, ref EdgeType edgeType)
        {
            bool bret = true;

            double lof;
            double hof;
            double eVal;
            eVal = edgeRef.Reference;
            lof = edgeRef.Reference - edgeRef.Hysterisis;
            hof = edgeRef.Hysterisis + edgeRef.Reference;
            Int64 dind = startIndex - ChunkStartIndex;

            if (dind < 0)
            {
            }

            return bret;
        }

        /// <summary>
        /// Finds the single next crossing of edgeRef.Reference at or after absolute startIndex and
        /// before endIndex; -1, or anything past RecordLength, means the record end. It first picks
        /// the direction from where the signal sits relative to the band. It then stops at the
        /// first raw sample that passes Reference that way, with the interpolated absolute position
        /// in edgeCrossing and the direction in edgeType. No hysteresis confirmation is applied
        /// once the direction is chosen.
        /// </summary>
        public bool FindNextEdge(long startIndex, long endIndex, Edge edgeRef, ref double edgeCrossing, ref EdgeType edgeType)
        {
            bool bret = false;

            if (edgeRef.Type == EdgeType.NO_EDGE)
            {
                return false;
            }
            double hof;
            double lof;
            double eVal;
            Int64 begIndex;
            Int64 endInd;
            EdgeType checkNextEdge;
            double frac = 0;
            double[] chunk = DataChunkBuffer;
            try
            {
                // Set to hof, lof limits, and eVal to the measurement reference
                eVal = edgeRef.Reference;
                hof = edgeRef.Reference + edgeRef.Hysterisis;
                lof = edgeRef.Reference - edgeRef.Hysterisis;

                checkNextEdge = EdgeType.NO_EDGE;

                // A start past RecordLength returns false at once. A start beyond the loaded chunk
                // asks ReadWaveform for data from 10% of the buffer length before it. With the
                // 50,000,000-sample buffer and startIndex 60,000,000, the read is requested from
                // 55,000,000.
                if (startIndex > ChunkEndIndex)
                {
                    if (startIndex > RecordLength)
                        return false;

                    Int64 n = startIndex - (Int64)(chunk.Length * 0.1);
                    if (n < 0)
                        n = 0;
                    if (!ReadWaveform(n, chunk.Length))
                        return false;
                }

                if ((endIndex > m_RecordLength) || (endIndex == -1))
                    endIndex = m_RecordLength;

                begIndex = startIndex - ChunkStartIndex;
                endInd = endIndex - ChunkStartIndex;

                // Here checkNextEdge records which side the signal was last seen on. FALLING means
                // below lof, so a rising edge is sought; RISING means above hof, so a falling edge
                // is sought (see the mapping after this block).
                if (chunk[begIndex] < lof)
                    checkNextEdge = EdgeType.FALLING;
                else if (chunk[begIndex] > hof)
                    checkNextEdge = EdgeType.RISING;
                else
                {
                    // Inside the band, the nearest earlier sample outside it decides. The backward
                    // probe scans toward offset 1, and only when more than 20 samples of history
                    // exist.
                    if (begIndex > 20)
                    {
                        for (Int64 index = begIndex; index > 0; index--)
                        {
                            if (chunk[index] < lof)
                            {
                                checkNextEdge = EdgeType.FALLING;
                                break;
                            }
                            else if (chunk[index] > hof)
                            {
                                checkNextEdge = EdgeType.RISING;
                                break;
                            }
                        }
                    }
                    // Failing that, the first later sample outside the band decides, with the
                    // opposite mapping. Leaving below lof means the signal is heading down, so the
                    // falling edge is sought; leaving above hof selects the rising edge. If no
                    // sample leaves the band, a falling edge is sought.
                    if (checkNextEdge == EdgeType.NO_EDGE)
                    {
                        for (Int64 index = begIndex; index < endInd; index++)
                        {
                            if (chunk[index] < lof)
                            {
                                checkNextEdge = EdgeType.RISING;
                                break;
                            }
                            else if (chunk[index] > hof)
                            {
                                checkNextEdge = EdgeType.FALLING;
                                break;
                            }
                        }
                    }
                }
                if (checkNextEdge == EdgeType.FALLING)
                    edgeType = EdgeType.RISING;
                else
                    edgeType = EdgeType.FALLING;

                // bret starts false, so the first sample that passes Reference in the chosen
                // direction ends the search with true. If edgeRef.Type excludes that direction,
                // true and edgeType are still returned, but edgeCrossing keeps its previous value.
                for (Int64 index = begIndex; index < endInd; index++)
                {
                    // Running past the loaded samples pulls in the next chunk and recomputes the
                    // end bound relative to the new ChunkStartIndex. If no chunk follows, the
                    // method returns false.
                    if (!(index < ChunkLength))
                    {
                        // Abort if read next chunk fails.
                        if (!ReadNextChunk())
                        {
                            return false;
                        }
                        endInd = 0;
                        endInd = endIndex - ChunkStartIndex;
                        index = 0;
                    }
                    if (edgeType == EdgeType.RISING && chunk[index] >= eVal)
                    {
                        if (!bret)
                        {
                            if (edgeRef.Type == EdgeType.BOTH || edgeRef.Type == EdgeType.RISING)
                            {
                                // Example: previous 0.8, current 1.6, Reference 1.0,
                                // ChunkStartIndex 1000, index 10 gives 1009.25.
                                frac = ((Double)eVal - chunk[index - 1]) / (chunk[index] - chunk[index - 1]);
                                edgeCrossing = ChunkStartIndex + index + frac - 1;
                            }
                            edgeType = EdgeType.RISING;
                            bret = true;
                            break;
                        }
                        if (chunk[index] >= hof)
                        {
                            checkNextEdge = EdgeType.FALLING;
                            bret = false;
                        }
                    }
                    else if (edgeType == EdgeType.FALLING && chunk[index] <= eVal)
                    {
                        if (!bret)
                        {
                            if (edgeRef.Type == EdgeType.BOTH || edgeRef.Type == EdgeType.FALLING)
                            {
                                frac = ((Double)eVal - chunk[index - 1]) / (chunk[index] - chunk[index - 1]);
                                edgeCrossing = ChunkStartIndex + index + frac - 1;
                            }
                            edgeType = EdgeType.FALLING;
                            bret = true;
                            break;
                        }
                        if (chunk[index] <= lof)
                        {
                            checkNextEdge = EdgeType.RISING;
                            bret = false;
                        }
                    }
                    if (chunk[index] < lof)
                    {
                        checkNextEdge = EdgeType.RISING;
                    }
                    else if (chunk[index] > hof)
                    {
                        checkNextEdge = EdgeType.FALLING;
                    }
                    if (index == ChunkLength)
                    {
                        // Abort if read next chunk fails.
                        if (!ReadNextChunk())
                        {
                            break;
                        }
                        index = -1;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return bret;
        }

        public bool FindPreviousEdge(long startIndex, Edge edgeRef, ref double edgeCrossing, ref EdgeType edgeType)
        {
            return false;
        }

        public bool FindPreviousEdge(long startIndex, long endIndex, Edge edgeRef, ref double edgeCrossing, ref EdgeType edgeType)
        {
            return false;
        }

        /// <summary>
        /// Reads one sample by absolute record index. Inside ChunkStartIndex up to ChunkEndIndex -
        /// 1 it comes from the buffer; otherwise ReadWaveform(index) is asked to load it and the
        /// lookup repeats. Returns 0.0 when the load fails or throws, so a missing sample looks
        /// like a real zero. Example: with ChunkStartIndex 1000 and ChunkEndIndex 2000, index 1500
        /// reads slot 500, and index 2000 triggers a load.
        /// </summary>
        public double GetSafeData(Int64 index)
        {
            try
            {
                if (index >= m_ChunkStartIndex && index < m_ChunkEndIndex)
                {
                    return m_DataChunkBuffer[index - m_ChunkStartIndex];
                }
                else
                {
                    if (ReadWaveform(index))
                    {
                        return GetSafeData(index);
                    }
                }
            }
            catch (Exception)
            {
            }
            return 0.0;
        }

        public double GetUnsafeData(Int64 index)
        {
            return 0.0;
        }

        /// <summary>
        /// Sets Name to "No Name" before the full reset, which the constructor does not do.
        /// </summary>
        public bool Initialize()
        {
            m_Name = "No Name";
            Initialize(true, true);
            return true;
        }

        /// <summary>
        /// Returns every field to its starting state and allocates fresh buffers, discarding loaded
        /// samples, legends and computed levels. It always returns true.
        /// </summary>
        public bool Initialize(bool displayBufferReq, bool calculateStatistics)
        {
            LegendList = new List<Legends>();

            m_UnitAxisX = Units.SECONDS;
            m_UnitAxisY = Units.VOLTS;
            m_DataChunkBuffer = new double[CHUNK_LENGTH];
            m_DisplayBuffer = new double[DISPLAY_BUFFER_LENGTH];
            // The histogram arrays are sized by the bin count in effect before this call, because
            // NUMBER_OF_HISTOGRAM_BINS is set only further down. In MPP_TPT mode the first call
            // allocates 256 entries of which 100 are used, and later calls allocate 100.
            m_HistogramData = new Int64[NUMBER_OF_HISTOGRAM_BINS];
            m_AvgHistogramData = new Int64[NUMBER_OF_HISTOGRAM_BINS];

            for (int i = 0; i < NUMBER_OF_HISTOGRAM_BINS; i++)
            {
                m_HistogramData[i] = 0;
            }

            m_RecordLength = 0;
            m_CreateDisplayBuffer = displayBufferReq;
            m_UpdateHighLow = calculateStatistics;
            m_UpdateMinMax = calculateStatistics;
            m_SignalIndex = 0;

            // ChunkLength starts at the full buffer size, so scans treat the whole zero-filled
            // buffer as data until ChunkLength is set.
            m_ChunkLength = CHUNK_LENGTH;
            // NaN marks the range and levels as unknown. MinValue and MaxValue must be assigned
            // before a level calculation.
            m_MinValue = Double.NaN;
            m_MaxValue = Double.NaN;
            m_HighValue = Double.NaN;
            m_LowValue = Double.NaN;

            // With Type NO_EDGE, FindNextEdge(double, ...) never records a crossing, so a usable
            // edge has to be supplied through SetEdgeReference.
            m_Edge = new Edge(2.0, 1.0, EdgeType.NO_EDGE);

            m_Signal_St_time = 0;

            // Static field: this resets the value for every instance, not only this one.
            SampleRate_Sec = 2.5E-6;
            int bins = 256;
            NUMBER_OF_HISTOGRAM_BINS = bins;

            // In MPP_TPT mode there are 100 bins, so the optimized level search needs peaks at
            // least 10 bins apart.
            if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPT) { NUMBER_OF_HISTOGRAM_BINS = 100; }
            return true;
        }

        /// <summary>
        /// The base versions report that nothing can be loaded, and a derived class overrides them
        /// to bring in samples. While they return false, each scan that reaches the end of the
        /// chunk stops there, and GetSafeData returns 0.0 outside the loaded range.
        /// </summary>
        public virtual bool ReadNextChunk()
        {
            return false;
        }

        public virtual bool ReadWaveform(long signalIndex)
        {
            return false;
        }

        public virtual bool ReadWaveform(long chunkIndex, long chunkLength)
        {
            return false;
        }

        public virtual bool ReadWaveform()
        {
            return false;
        }

        /// <summary>
        /// Starting just after the given absolute position, waits for the signal to complete the
        /// present edge, then finds the next crossing of m_Edge.Reference in the opposite
        /// direction. Returns that direction, with the interpolated absolute position in
        /// nextEdgeIndex. Returns NO_EDGE when the record or the loaded data runs out first,
        /// leaving nextEdgeIndex unchanged.
        /// </summary>
        public EdgeType FindNextEdge(double signalIndex, EdgeType presentEdgeType, ref double nextEdgeIndex)
        {
            EdgeType retVal = EdgeType.NO_EDGE;
            // Example: signalIndex 1009.25 and ChunkStartIndex 1000 give offset 10, the first
            // whole sample after the position. An offset outside 0..ChunkLength makes ReadWaveform
            // load around the position, and the offset is recomputed.
            Int64 tmp = (Int64)signalIndex - m_ChunkStartIndex + 1;
            if (tmp < 0 || tmp > m_ChunkLength)
            {
                if (!ReadWaveform((Int64)(signalIndex)))
                {
                    return EdgeType.NO_EDGE;
                }
                tmp = (Int64)signalIndex - m_ChunkStartIndex + 1;
            }
            // The end of the record is expressed as a buffer offset here. It is recomputed after
            // every chunk change because ChunkStartIndex moves.
            Int64 lengthInChunk = m_RecordLength - m_ChunkStartIndex;
            bool foundBeyondLimit = false;
            Int64 index = tmp;
            double prevOldData = 0.0;
            // First phase: after a rising edge, wait for a sample above HighRef; after any other
            // type, wait for one below LowRef. This confirms the present edge, so samples near
            // Reference just after it are not taken as the next edge.
            for (index = tmp; index < lengthInChunk; index++)
            {
                if (!(index < m_ChunkLength))
                {
                    // Abort if read next chunk fails.
                    if (!ReadNextChunk())
                    {
                        return EdgeType.NO_EDGE;
                    }
                    lengthInChunk = m_RecordLength - m_ChunkStartIndex;
                    index = 0;
                }
                if (presentEdgeType == EdgeType.RISING)
                {
                    if (m_DataChunkBuffer[index] > m_Edge.HighRef)
                    {
                        foundBeyondLimit = true;
                        break;
                    }
                }
                else
                {
                    if (m_DataChunkBuffer[index] < m_Edge.LowRef)
                    {
                        foundBeyondLimit = true;
                        break;
                    }
                }
                prevOldData = m_DataChunkBuffer[index];
            }

            // Second phase looks for the opposite edge. If m_Edge.Type excludes the direction
            // being sought, passing Reference is ignored, and the search flips once the signal
            // goes past the far limit. So with Type RISING after a rising edge, the falling
            // half-cycle is skipped and the following rising crossing is returned.
            if (foundBeyondLimit)
            {
                EdgeType lookingForEdge = EdgeType.FALLING;
                if (presentEdgeType == EdgeType.FALLING)
                {
                    lookingForEdge = EdgeType.RISING;
                }
                // Continues from the sample where the first phase stopped, with prevOldData
                // holding the sample before it. It loads further chunks the same way.
                for (; index < lengthInChunk; index++)
                {
                    if (!(index < m_ChunkLength))
                    {
                        // Abort if read next chunk fails.
                        if (!ReadNextChunk())
                        {
                            return EdgeType.NO_EDGE;
                        }
                        lengthInChunk = m_RecordLength - m_ChunkStartIndex;
                        index = 0;
                    }
                    if (lookingForEdge == EdgeType.RISING && m_DataChunkBuffer[index] >= m_Edge.Reference)
                    {
                        if (m_Edge.Type == EdgeType.BOTH || m_Edge.Type == EdgeType.RISING)
                        {
                            // Interpolates between the previous and current sample. Example: 0.8
                            // then 1.6 with Reference 1.0, ChunkStartIndex 1000 and index 10 gives
                            // 1009.25.
                            double frac = ((Double)m_Edge.Reference - prevOldData) / (m_DataChunkBuffer[index] - prevOldData);
                            nextEdgeIndex = ChunkStartIndex + index + frac - 1;
                            retVal = EdgeType.RISING;
                            break;
                        }
                        else
                        {
                            if (m_DataChunkBuffer[index] > m_Edge.HighRef)
                                lookingForEdge = EdgeType.FALLING;
                        }
                    }
                    else if (lookingForEdge == EdgeType.FALLING && m_DataChunkBuffer[index] <= m_Edge.Reference)
                    {
                        if (m_Edge.Type == EdgeType.BOTH || m_Edge.Type == EdgeType.FALLING)
                        {
                            double frac = ((Double)m_Edge.Reference - prevOldData) / (m_DataChunkBuffer[index] - prevOldData);
                            nextEdgeIndex = ChunkStartIndex + index + frac - 1;
                            retVal = EdgeType.FALLING;
                            break;
                        }
                        else if (m_DataChunkBuffer[index] < m_Edge.LowRef)
                            lookingForEdge = EdgeType.RISING;
                    }
                    prevOldData = m_DataChunkBuffer[index];
                }
            }

            return retVal;
        }

        /// <summary>
        /// The stored edge affects only FindNextEdge(double, ...). The chunked and span crossing
        /// searches take their edge per call.
        /// </summary>
        public bool SetEdgeReference(Edge objEdge)
        {
            m_Edge = objEdge;
            return true;
        }

        /// <summary>
        /// The base version adds nothing to data and reports failure. A derived class overrides it
        /// to supply samples.
        /// </summary>
        public virtual bool ReadWaveFormHW(List<double> data)
        {
            return false;
        }
    }
}
