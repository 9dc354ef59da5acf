/*
 * Finds a crossing threshold (Yth) for a signal lane from C1 and C2 curves built around the bits
 * whose value is 1, then writes those curves to a CSV file. OptimumCrossingThreshold reads the
 * lane's DataChunkBuffer and the eye signal's bit list, calls FindCrossingThreshold on one
 * CrossingThresholdFinder1 instance, then calls ExportCurvesToCsv on that same instance. The order
 * matters because the export reads the y-bins and curves that the find step stores on the
 * instance. The curves are dictionaries keyed by the exact doubles in _yBins, so lookups only
 * match keys taken from that same array. Errors in either step are logged and not rethrown.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace WelvoTra.MPP_Development
{
    internal class CurveMethodYth_M2
    {

        /// <summary>
        /// Returns 0 when the buffer is empty or when reading the buffer or copying the bits
        /// throws. Otherwise it returns whatever FindCrossingThreshold returned, which is -1 when
        /// the bit list is empty.
        /// </summary>
        public static double OptimumCrossingThreshold(QISignalLane qISignal, EyeSignalDataASK eyeSignalData)
        {
            var _step = DateTime.Now;
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "OptimumCrossingThreshold (Yth) Start Time: " + _step.ToString("HH:mm:ss.fff"));

            double YthValue = 0;
            try
            {
                // Always load fresh data when running the analysis
                double[] data = qISignal.m_Signal.DataChunkBuffer; 
                // A null buffer throws a NullReferenceException here, and the catch below turns
                // that into a return value of 0.
                if (data.Length == 0)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMBox, "No data loaded. Exiting.");
                    return 0;
                }

                // trasform eyeSignalData into qibitList 
                List<QIBitList> qIBitList = new List<QIBitList>();
                // Copies the bit references into a new list, so the finder filters its own list
                // and not eyeSignalData.BitList.
                qIBitList.AddRange(eyeSignalData.BitList);

                // Initialize the analyzer with the current data and time resolution
                double tr = 1; // 1 Unit Interval

                // Create crossing threshold finder instance
                CrossingThresholdFinder1 finder = new CrossingThresholdFinder1();


                // Find the optimal crossing threshold based on the eye diagram data
                YthValue = finder.FindCrossingThreshold(data, qIBitList, tr, qISignal);
                
                //set the Yth value
                CurveMethodYth.YthValue = CurveMethodYth.InitialYthValue;

                // eportCurvesToCsv export C1, C2, and C curves from the optimal threshold
                finder.ExportCurvesToCsv(qISignal.CurveFilePathYth);
                // ExportCurvesToCsv catches its own errors, so these two lines are logged whether
                // or not the file was written.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMBox, $"Analysis complete! Optimal threshold: {YthValue:F4}");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMBox, "Curves exported to " + qISignal.CurveFilePathYth);
            }
            catch (Exception ex) 
            {
                // YthValue is still 0 here unless FindCrossingThreshold had already returned a
                // value.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMBox, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return YthValue;
        }


        // helper classes 
        internal class CrossingThresholdFinder1
        {
            /// <summary>
            /// These stay null until FindCrossingThreshold gets past its early returns and finishes
            /// building the curves, and ExportCurvesToCsv refuses to run while any of them is null.
            /// </summary>
            private Dictionary<double, double> _optimalC1Curve;
            private Dictionary<double, double> _optimalC2Curve;
            private Dictionary<double, double> _optimalCCurve;
            /// <summary>
            /// Holds 100 evenly spaced amplitudes from LowValue to HighValue and is rebuilt on each
            /// call. The same array supplies the dictionary keys for all three curves.
            /// </summary>
            private double[] _yBins;

            /// <summary>
            /// Returns -1 on empty input. It returns the mean of eyeData when there are no 1-bits
            /// or no in-bounds bin has a positive C value, and the chosen bin amplitude otherwise.
            /// On an exception it returns whatever YthValue held at that point.
            /// </summary>
            public double FindCrossingThreshold(double[] eyeData, List<QIBitList> qiBitList, double unitInterval, QISignalLane qISignal)
            {

                if (eyeData == null || eyeData.Length == 0 || qiBitList == null || qiBitList.Count == 0)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMBox, "Eye data and QIBitList cannot be empty");
                    return -1;
                }

                double YthValue = 0;
                try
                {
                    // Calculate initial threshold from mean of all Y data
                    double initialThreshold = eyeData.Average();
                    // Publishes the mean to a shared static field. The caller copies this field
                    // into CurveMethodYth.YthValue after this method returns.
                    CurveMethodYth.InitialYthValue = initialThreshold;
                    // The mean is the fallback result whenever no bin qualifies below.
                    YthValue = initialThreshold;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMBox, $"Initial threshold (mean of all Y): {initialThreshold:F4}");

                    // Calculate Y range
                    double yMin = qISignal.m_Signal.LowValue;
                    // The range comes from the signal's LowValue and HighValue, not from the
                    // samples, so sample values outside it still compare against the end bins.
                    double yMax = qISignal.m_Signal.HighValue;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMBox, $"Y range: Min = {yMin:F4}, Max = {yMax:F4}");

                    // Define threshold search bounds (15%-85% of range)
                    double lowerBound = 0.15 * (yMax - yMin) + yMin;
                    // For example, LowValue 0 and HighValue 1 give search bounds of 0.15 and 0.85.
                    // Only bins inside these bounds can be chosen as the threshold.
                    double upperBound = 0.85 * (yMax - yMin) + yMin;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMBox, $"Threshold bounds: Lower = {lowerBound:F4}, Upper = {upperBound:F4}");

                    // Define time ratios around crossing time
                    // These would be in fractions of UI, e.g., -0.3 to 0.5 means 30% before and 50% after crossing
                    double startTimeratio = -0.3 * unitInterval;
                    // With unitInterval 1 the ratios are -0.3 and 0.5. The curve builders multiply
                    // them by each bit's length in samples, BitMidIndex minus StartBitIndex.
                    double endTimeratio = 0.5 * unitInterval;

                    // Generate y-bins for curve calculation
                    int yBinCount = 100;
                    _yBins = new double[yBinCount];
                    // Dividing by 99 puts the first bin exactly at yMin and the last at yMax. For
                    // example, a range of 0 to 1 gives a step of about 0.0101.
                    double yBinStep = (yMax - yMin) / (yBinCount - 1);
                    for (int i = 0; i < yBinCount; i++)
                    {
                        _yBins[i] = yMin + i * yBinStep;
                    }

                    // Filter to only include bits with value 1
                    List<QIBitList> onesBits = qiBitList.Where(bit => bit.BitValue == 1).ToList();
                    // Only bits with BitValue 1 contribute to the curves.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMBox, $"Found {onesBits.Count} bits with value 1 out of {qiBitList.Count} total bits");

                    if (onesBits.Count == 0)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMBox, "Warning: No bits with value 1 found. Cannot generate curves.");
                        return YthValue;
                    }

                    // Calculate C1, C2, C curves
                    var c1Curve = GenerateC1Curve(eyeData, onesBits, _yBins, startTimeratio, endTimeratio, unitInterval, YthValue); // uses QIBitList for accurate crossing detection
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMBox, $"Generated C1 curve with {c1Curve.Count} valid y-bins");

                    var c2Curve = GenerateC2Curve(eyeData, onesBits, _yBins, endTimeratio, endTimeratio, unitInterval, YthValue); // uses QIBitList for accurate crossing detection
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMBox, $"Generated C2 curve with {c2Curve.Count} valid y-bins");

                    // Generate C curve by subtracting C1 from C2 (Jitter curve)
                    var cCurve = new Dictionary<double, double>();
                    // A C value exists only for bins present in both curves, and C is C2 minus C1.
                    foreach (double y in _yBins)
                    {
                        if (c1Curve.ContainsKey(y) && c2Curve.ContainsKey(y))
                        {
                            cCurve[y] = c2Curve[y] - c1Curve[y];
                        }
                    }
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMBox, $"Generated C curve with {cCurve.Count} valid y-bins");

                    // Find y-threshold with maximum eye opening
                    double bestEyeOpening = Double.MinValue;

                    // Bins ascend, and the test below is strict, so on equal C values the lowest
                    // amplitude wins. Bins with C at or below zero are never chosen.
                    foreach (double y in _yBins)
                        if (y >= lowerBound && y <= upperBound && cCurve.ContainsKey(y))
                        {
                            double eyeOpening = cCurve[y];
                            // When no bin qualifies, bestEyeOpening stays Double.MinValue and is
                            // logged with that value.
                            if (eyeOpening > 0 && eyeOpening > bestEyeOpening)
                            {
                                bestEyeOpening = eyeOpening;
                                YthValue = y;
                            }
                        }

                    // Store the curves for export
                    _optimalC1Curve = c1Curve;
                    // The curves are stored even when no bin was chosen, so the export still
                    // writes whatever bins the curves hold.
                    _optimalC2Curve = c2Curve;
                    _optimalCCurve = cCurve;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMBox, $"Optimal threshold: {YthValue:F4} with eye opening: {bestEyeOpening:F4}");
                }
                catch (Exception ex)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMBox, StaticHelpers.GetCurrentClassMethodName(ex));
                }
                return YthValue;
            }

            public void ExportCurvesToCsv(string filePath)
            {
                // All three are null if FindCrossingThreshold has not run, returned early, or
                // threw before it stored the curves.
                if (_optimalC1Curve == null || _optimalC2Curve == null || _optimalCCurve == null)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMBox, "Must find optimal threshold before exporting curves");
                    return;
                }

                try
                {
                    using (StreamWriter writer = new StreamWriter(filePath))
                    {
                        // Write header
                        writer.WriteLine("Y-Value,C1(y),C2(y),C(y)");

                        // Write data for each y-bin
                        foreach (double y in _yBins)
                        {
                            // A C value exists only where both C1 and C2 exist, so in practice a
                            // row is written when either C1 or C2 holds the bin. A missing value
                            // is written as NaN.
                            double c1 = _optimalC1Curve.ContainsKey(y) ? _optimalC1Curve[y] : double.NaN;
                            double c2 = _optimalC2Curve.ContainsKey(y) ? _optimalC2Curve[y] : double.NaN;
                            double c = _optimalCCurve.ContainsKey(y) ? _optimalCCurve[y] : double.NaN;

                            // Only write points where we have valid data
                            if (!double.IsNaN(c1) || !double.IsNaN(c2) || !double.IsNaN(c))
                            {
                                writer.WriteLine($"{y:F6},{c1:F6},{c2:F6},{c:F6}");
                            }
                        }
                    }
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMBox, "Successfully exported curves to " + filePath);
                }
                catch (Exception ex)
                {
                    // The error is only logged, so the caller continues as if the export had
                    // finished.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMBox, "Error exporting curves: " + ex.Message);
                }
            }

            /// <summary>
            /// For each 1-bit, the window runs from StartBitIndex plus startTimeratio times the bit
            /// length to StartBitIndex plus endTimeratio times the bit length. For example,
            /// StartBitIndex 100 and BitMidIndex 110 give a length of 10 and a window from 97 to
            /// 105. Each bin keeps the latest scaled time at which any bit crossed it.
            /// </summary>
            private Dictionary<double, double> GenerateC1Curve(double[] eyeData, List<QIBitList> oneBits, double[] yBins, double startTimeratio, double endTimeratio, double unitInterval, double threshold)
            {
                var c1Curve = new Dictionary<double, double>();
                // The bit length is measured in sample indices of eyeData, not in time units.
                double qiBitLen = 0;
                // Initialize with minimum values
                foreach (double y in yBins)
                {
                    c1Curve[y] = double.MinValue;
                }

                // Used QIBitList to identify accurate UI boundaries for each bit with value 1
                foreach (QIBitList bit in oneBits)
                {
                    // The window is measured in sample indices, so StartBitIndex and BitMidIndex
                    // must lie in the same index space as eyeData.
                    double bitMid = bit.bitInfo.BitMidIndex;
                    qiBitLen = bitMid - bit.StartBitIndex;
        
                    // Calculate time window for this specific bit based on its UI width
                    double bitStartTime = bit.StartBitIndex + startTimeratio * qiBitLen;
                    double bitEndTime = bit.StartBitIndex + endTimeratio * qiBitLen;

                    // traverse through the eyeData to finding crossings
                    int yindex = 0;
                    // Rising bits walk the bins upward from the lowest, and falling bits walk them
                    // downward from the highest.
                    if (bit.edgeType == EdgeType.FALLING)
                        yindex = yBins.Length - 1; //edgeType.Falling or EdgeType.Both

                    // The casts truncate, so a start of 97.3 begins at sample 97. That sample lies
                    // slightly before the window, and its scaled position comes out a little below
                    // 0.
                    for (int i = (int)bitStartTime; i <= (int)bitEndTime; i++)
                    {
                        double value = eyeData[i];
                        if (bit.edgeType == EdgeType.RISING)
                        {
                            // Each sample can advance at most one bin. On a steep edge that passes
                            // several bins in one sample, the remaining bins are recorded on later
                            // samples.
                            if (value > yBins[yindex])
                            {
                                // This is the sample's position in the window, from 0 to 1. For
                                // example, i = 101 in a window from 97 to 105 gives 0.5, and the
                                // line below maps it to -0.3 + 0.5 × 0.8 = 0.1.
                                double clampedTime = (i - bitStartTime) / (double)(bitEndTime - bitStartTime);
                                double scaledTimeratio = startTimeratio + clampedTime * (endTimeratio - startTimeratio);

                                // Taking the maximum keeps the latest crossing seen across all
                                // 1-bits for this bin.
                                c1Curve[yBins[yindex]] = Math.Max(scaledTimeratio, c1Curve[yBins[yindex]]);
                                yindex++;
                                // Stops scanning this bit once the top bin has been crossed.
                                if (yindex >= yBins.Length)
                                    break;
                            }
                        }
                        else // edgeType.Falling or EdgeType.Both
                        {
                            if (value < yBins[yindex])
                            {
                                double clampedTime = (i - bitStartTime) / (double)(bitEndTime - bitStartTime);
                                double scaledTimeratio = startTimeratio + clampedTime * (endTimeratio - startTimeratio);

                                c1Curve[yBins[yindex]] = Math.Max(scaledTimeratio, c1Curve[yBins[yindex]]);
                                yindex--;
                                if (yindex <= 0)
                                    break;
                            }
                        }
                    }
                }

                // Remove any y-bins that never had valid values
                var invalidKeys = c1Curve.Keys.Where(key => c1Curve[key] == double.MinValue).ToList();
                // Bins that no bit ever crossed still hold MinValue and are dropped, so callers
                // must check keys before reading.
                foreach (var key in invalidKeys)
                {
                    c1Curve.Remove(key);
                }

                return c1Curve;
            }

            /// <summary>
            /// For each 1-bit, the window runs from BitMidIndex minus startTimeratio times the bit
            /// length to BitMidIndex plus endTimeratio times the bit length. For example, a mid of
            /// 110, a length of 10 and both ratios at 0.5 give samples 105 to 115. Each bin keeps
            /// the earliest scaled time across all bits.
            /// </summary>
            private Dictionary<double, double> GenerateC2Curve(double[] eyeData, List<QIBitList> oneBits, double[] yBins, double startTimeratio, double endTimeratio, double unitInterval, double threshold)
            {
                var c2Curve = new Dictionary<double, double>();
                double qiBitLen = 0;
                // Initialize with maximum values
                foreach (double y in yBins)
                {
                    c2Curve[y] = double.MaxValue;
                }

                // Used QIBitList to identify accurate UI boundaries for each bit with value 1
                foreach (QIBitList bit in oneBits)
                {
                    double bitMid = bit.bitInfo.BitMidIndex;
                    qiBitLen = bitMid - bit.StartBitIndex;

                    // Calculate time window for this specific bit based on its UI width
                    double bitStartTime = bitMid - startTimeratio * qiBitLen;
                    double bitEndTime = bitMid + endTimeratio * qiBitLen;

                    // traverse through the eyeData to finding crossings
                    int yindex = 0;
                    // Same walk direction as in C1: upward from the lowest bin for rising bits,
                    // downward from the highest for falling bits.
                    if (bit.edgeType == EdgeType.FALLING)
                        yindex = yBins.Length - 1; //edgeType.Falling 

                    for (int i = (int)bitStartTime; i <= (int)bitEndTime; i++)
                    {
                        double value = eyeData[i];
                        if (bit.edgeType == EdgeType.RISING)
                        {
                            if (value > yBins[yindex])
                            {
                                double clampedTime = (i - bitStartTime) / (double)(bitEndTime - bitStartTime);
                                // With both ratios at 0.5 this maps the window position 0 to 1
                                // onto 0.5 to 1.5. For example, i = 110 in a window from 105 to
                                // 115 gives 1.0.
                                double scaledTimeratio = startTimeratio + clampedTime * (endTimeratio + startTimeratio);

                                // Taking the minimum keeps the earliest crossing seen across all
                                // 1-bits for this bin.
                                c2Curve[yBins[yindex]] = Math.Min(scaledTimeratio, c2Curve[yBins[yindex]]);
                                yindex++;
                                if (yindex >= yBins.Length)
                                    break;
                            }
                        }
                        else //edgeType.Falling or EdgeType.Both
                        {
                            if (value < yBins[yindex])
                            {
                                double clampedTime = (i - bitStartTime) / (double)(bitEndTime - bitStartTime);
                                double scaledTimeratio = startTimeratio + clampedTime * (endTimeratio + startTimeratio);

                                c2Curve[yBins[yindex]] = Math.Min(scaledTimeratio, c2Curve[yBins[yindex]]);
                                yindex--;
                                if (yindex <= 0)
                                    break;
                            }
                        }
                    }
                }

                // Remove any y-bins that never had valid values
                var invalidKeys = c2Curve.Keys.Where(key => c2Curve[key] == double.MaxValue).ToList();
                // Bins never crossed still hold MaxValue and are removed, which keeps them out of
                // the C curve.
                foreach (var key in invalidKeys)
                {
                    c2Curve.Remove(key);
                }

                return c2Curve;
            }

            private double FindClosestYBin(double y, double[] yBins)
            {
                int closestIndex = 0;
                double minDifference = double.MaxValue;

                for (int i = 0; i < yBins.Length; i++)
                {
                    double difference = Math.Abs(yBins[i] - y);
                    if (difference < minDifference)
                    {
                        minDifference = difference;
                        closestIndex = i;
                    }
                }

                return yBins[closestIndex];
            }

        }

    }
}
