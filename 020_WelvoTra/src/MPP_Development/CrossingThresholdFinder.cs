using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;


namespace WelvoTra.MPP_Development
{
    /// <summary>
    /// Searches a grid of candidate thresholds, builds early (C1) and late (C2) transition curves
    /// for each, and keeps the threshold whose curves leave the widest average opening. The curves
    /// of the winning threshold are kept so they can be exported afterwards.
    /// </summary>
    internal class CrossingThresholdFinder
    {
        /// <summary>
        /// These stay null until FindCrossingThreshold has finished a search, and ExportCurvesToCsv
        /// checks for that before it writes.
        /// </summary>
        private Dictionary<double, double> _optimalC1Curve;
        private Dictionary<double, double> _optimalC2Curve;
        private Dictionary<double, double> _optimalCCurve;
        /// <summary>
        /// The curve dictionaries are keyed by these exact bin values, so lookups only match when
        /// they use the same array.
        /// </summary>
        private double[] _yBins;
        
        public double FindCrossingThreshold(double[] eyeData, double[] timeValues, double unitInterval, QISignalLane qISignal)
        {

            // Both rejection paths return 0 and leave the stored curves as they were, so an export
            // after a failed call writes the previous result.
            if (eyeData == null || eyeData.Length == 0 || timeValues == null || timeValues.Length == 0)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMBox, "Error: Eye data and time values cannot be empty");
                return 0;
            }

            // The samples are paired index by index, so a length mismatch would read past the end
            // of the shorter array.
            if (eyeData.Length != timeValues.Length)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMBox, "Error: Eye data must have the same number of points as the time values array");
                return 0;
            }

            // Calculate initial threshold from mean of all Y data
            double initialThreshold = eyeData.Average();
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMBox, $"Initial threshold (mean of all Y): {initialThreshold:F4}");

            // Calculate Y range
            double yMin = qISignal.m_Signal.LowValue;
            // The bins and search bounds come from the lane's low and high levels, not from the
            // sampled data. Samples outside that range still land in the nearest edge bin.
            double yMax = qISignal.m_Signal.HighValue;
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMBox, $"Y range: Min = {yMin:F4}, Max = {yMax:F4}");

            // Define threshold search bounds (15%-85% of range)
            double lowerBound = 0.15 * (yMax - yMin) + yMin;
            // As an example, with yMin = 0 and yMax = 10 the candidates run from 1.5 to 8.5.
            double upperBound = 0.85 * (yMax - yMin) + yMin;
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMBox, $"Threshold bounds: Lower = {lowerBound:F4}, Upper = {upperBound:F4}");

            // Define time ratios around crossing time
            // These would be in fractions of UI, e.g., -0.3 to 0.5 means 30% before and 50% after crossing
            double c1StartTime = -0.3 * unitInterval;
            // C1 looks at points from 0.3 UI before the crossing to 0.5 UI after it. C2 looks at
            // points from 0.5 UI to 1.5 UI after it.
            double c1EndTime = 0.5 * unitInterval;
            double c2StartTime = 0.5 * unitInterval;
            // IdentifyUISegments keeps points only out to +1 UI after a crossing, so C2 receives
            // data only from the 0.5 to 1.0 UI part of its window.
            double c2EndTime = 1.5 * unitInterval;

            // Generate y-bins for curve calculation
            int yBinCount = 100;
            _yBins = new double[yBinCount];
            // The step is chosen so the first bin equals yMin and the last bin equals yMax. For
            // example, a range of 0 to 9.9 gives 100 bins with a step of 0.1.
            double yBinStep = (yMax - yMin) / (yBinCount - 1);
            for (int i = 0; i < yBinCount; i++)
            {
                _yBins[i] = yMin + i * yBinStep;
            }

            // Try different thresholds within the search bounds to find crossings
            // and identify the UI segments for curve calculation
            int thresholdStepCount = 50;
            double[] thresholdsToTry = new double[thresholdStepCount];
            // The divisor is steps minus 1, so both bounds are tried. With bounds of 1.5 and 8.5,
            // the step is about 0.1429.
            double thresholdStep = (upperBound - lowerBound) / (thresholdStepCount - 1);

            for (int i = 0; i < thresholdStepCount; i++)
            {
                thresholdsToTry[i] = lowerBound + i * thresholdStep;
            }

            // Track best threshold results
            double bestEyeOpening = double.MinValue;
            // initialThreshold is returned only if the loop never runs, which happens when the
            // thresholds array is empty. It is never empty with 50 steps.
            double optimalThreshold = initialThreshold;

            // For each potential threshold, identify UI segments and calculate the eye opening
            foreach (double threshold in thresholdsToTry)
            {
                // Identify UI segments (portions of the data centered around threshold crossings)
                var segments = IdentifyUISegments(eyeData, timeValues, threshold, unitInterval);

                // Generate C1 and C2 curves
                var c1Curve = GenerateC1Curve(segments, _yBins, c1StartTime, c1EndTime);
                var c2Curve = GenerateC2Curve(segments, _yBins, c2StartTime, c2EndTime);

                // Calculate eye opening for this threshold
                double eyeOpening = CalculateEyeOpening(c1Curve, c2Curve, _yBins);

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMBox, $"Threshold {threshold:F4} - Eye opening: {eyeOpening:F4}");

                // Check if this is the best result so far
                if (eyeOpening > bestEyeOpening)
                {
                    bestEyeOpening = eyeOpening;
                    optimalThreshold = threshold;

                    // Store the curves for this threshold (these will be exported)
                    _optimalC1Curve = new Dictionary<double, double>(c1Curve);
                    _optimalC2Curve = new Dictionary<double, double>(c2Curve);
                    _optimalCCurve = new Dictionary<double, double>();

                    // Calculate C(y) = C2(y) - C1(y)
                    foreach (double y in _yBins)
                    {
                        // C is defined only at bins where both curves have a value, so it can have
                        // fewer entries than either curve.
                        if (c1Curve.ContainsKey(y) && c2Curve.ContainsKey(y))
                        {
                            _optimalCCurve[y] = c2Curve[y] - c1Curve[y];
                        }
                    }
                }
            }

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMBox, $"Optimal threshold: {optimalThreshold:F4} with eye opening: {bestEyeOpening:F4}");
            return optimalThreshold;
        }

        // Export C1, C2, and C curves from the optimal threshold
        public void ExportCurvesToCsv(string filePath)
        {
            // This check guards against an export being called before any successful search.
            if (_optimalC1Curve == null || _optimalC2Curve == null || _optimalCCurve == null)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMBox, "Error: Must find optimal threshold before exporting curves");
                return;
            }

            try
            {
                // The StreamWriter overwrites any existing file at this path.
                using (System.IO.StreamWriter writer = new System.IO.StreamWriter(filePath))
                {
                    // Write header
                    writer.WriteLine("Y-Value,C1(y),C2(y),C(y)");

                    // Write data for each y-bin
                    foreach (double y in _yBins)
                    {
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
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMBox, StaticHelpers.GetCurrentClassMethodName(ex));
                // The error is logged and then rethrown, so the caller still has to handle it.
                throw;
            }
        }

        // Identify UI segments - portions of the eye diagram centered around threshold crossings
        private List<UISegment> IdentifyUISegments(double[] eyeData, double[] timeValues, double threshold, double unitInterval)
        {
            List<UISegment> segments = new List<UISegment>();

            // Find all crossings at the specified threshold
            List<int> crossingIndices = new List<int>();

            for (int i = 1; i < eyeData.Length; i++)
            {
                // A sample that sits exactly on the threshold belongs to the side before it. This
                // stops a flat run at the threshold from counting as several crossings.
                bool rising = eyeData[i - 1] <= threshold && eyeData[i] > threshold;
                bool falling = eyeData[i - 1] >= threshold && eyeData[i] < threshold;

                if (rising || falling)
                {
                    crossingIndices.Add(i);
                }
            }

            // For each crossing, identify data points in the time window around it
            foreach (int crossSample in crossingIndices)
            {
                // Estimate the exact crossing time using linear interpolation
                double crossFraction = (threshold - eyeData[crossSample - 1]) /
                                      (eyeData[crossSample] - eyeData[crossSample - 1]);
                // This estimates the crossing time by linear interpolation between the two
                // samples. For example, values 0 and 4 at times 10 and 11 with a threshold of 1
                // give 10.25.
                double crossTime = timeValues[crossSample - 1] +
                                  crossFraction * (timeValues[crossSample] - timeValues[crossSample - 1]);

                // Find points within +/- 1 UI of the crossing time
                List<int> segmentIndices = new List<int>();
                List<double> segmentTimes = new List<double>();
                List<double> segmentValues = new List<double>();

                // Every crossing scans all the samples, so the cost grows with crossings times
                // samples. Windows of nearby crossings overlap and share points.
                for (int i = 0; i < timeValues.Length; i++)
                {
                    double timeDiff = timeValues[i] - crossTime;
                    if (timeDiff >= -unitInterval && timeDiff <= unitInterval)
                    {
                        segmentIndices.Add(i);
                        // Times are stored relative to the crossing, so the C1 and C2 windows are
                        // offsets from each crossing.
                        segmentTimes.Add(timeDiff); // Relative time to crossing
                        segmentValues.Add(eyeData[i]);
                    }
                }

                if (segmentTimes.Count > 0)
                {
                    segments.Add(new UISegment(
                        segmentTimes.ToArray(),
                        segmentValues.ToArray(),
                        crossTime));
                }
            }

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMBox, $"Identified {segments.Count} UI segments with crossings at threshold {threshold:F4}");
            return segments;
        }

        // Generate C1 curve (early transition curve)
        private Dictionary<double, double> GenerateC1Curve(List<UISegment> segments, double[] yBins, double startTime, double endTime)
        {
            var c1Curve = new Dictionary<double, double>();

            // Initialize with minimum values
            foreach (double y in yBins)
            {
                // MinValue marks a bin that has not been touched. Bins still holding it are
                // removed at the end.
                c1Curve[y] = double.MinValue;
            }

            // For each segment, find the latest crossing time for each y-bin
            foreach (var segment in segments)
            {
                // Find index of data points within our time window
                for (int i = 0; i < segment.TimeValues.Length; i++)
                {
                    double time = segment.TimeValues[i];
                    double value = segment.AmplitudeValues[i];

                    // Check if this point is within our time window
                    if (time >= startTime && time < endTime)
                    {
                        // Find the closest y-bin
                        double closestY = FindClosestYBin(value, yBins);

                        // Update if this is a later crossing time for this y-bin
                        if (time > c1Curve[closestY])
                        {
                            c1Curve[closestY] = time;
                        }
                    }
                }
            }

            // Remove any y-bins that never had valid values
            var invalidKeys = c1Curve.Keys.Where(key => c1Curve[key] == double.MinValue).ToList();
            foreach (var key in invalidKeys)
            {
                c1Curve.Remove(key);
            }

            return c1Curve;
        }

        // Generate C2 curve (late transition curve)
        private Dictionary<double, double> GenerateC2Curve(List<UISegment> segments, double[] yBins, double startTime, double endTime)
        {
            var c2Curve = new Dictionary<double, double>();

            // Initialize with maximum values
            foreach (double y in yBins)
            {
                c2Curve[y] = double.MaxValue;
            }

            // For each segment, find the earliest crossing time for each y-bin
            foreach (var segment in segments)
            {
                // Find index of data points within our time window
                for (int i = 0; i < segment.TimeValues.Length; i++)
                {
                    double time = segment.TimeValues[i];
                    double value = segment.AmplitudeValues[i];

                    // Check if this point is within our time window
                    if (time >= startTime && time < endTime)
                    {
                        // Find the closest y-bin
                        double closestY = FindClosestYBin(value, yBins);

                        // Update if this is an earlier crossing time for this y-bin
                        if (time < c2Curve[closestY])
                        {
                            c2Curve[closestY] = time;
                        }
                    }
                }
            }

            // Remove any y-bins that never had valid values
            var invalidKeys = c2Curve.Keys.Where(key => c2Curve[key] == double.MaxValue).ToList();
            foreach (var key in invalidKeys)
            {
                c2Curve.Remove(key);
            }

            return c2Curve;
        }

        // Find the closest y-bin to a value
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

        // Calculate eye opening for given C1 and C2 curves
        // The eye opening is the average of the positive widths (C2-C1) across all y levels
        private double CalculateEyeOpening(Dictionary<double, double> c1, Dictionary<double, double> c2, double[] yBins)
        {
            double totalWidth = 0;
            int widthCount = 0;

            foreach (double y in yBins)
            {
                if (c1.ContainsKey(y) && c2.ContainsKey(y))
                {
                    double width = c2[y] - c1[y];

                    // Width must be positive (valid horizontal opening)
                    if (width > 0)
                    {
                        totalWidth += width;
                        widthCount++;
                    }
                }
            }

            return widthCount > 0 ? totalWidth / widthCount : 0;
        }

        // Portion of the eye data around a single threshold crossing
        private class UISegment
        {
            public double[] TimeValues { get; }
            public double[] AmplitudeValues { get; }
            public double CrossingTime { get; }

            public UISegment(double[] timeValues, double[] amplitudeValues, double crossingTime)
            {
                TimeValues = timeValues;
                AmplitudeValues = amplitudeValues;
                CrossingTime = crossingTime;
            }
        }
    }
}
