/*
 * Finds a crossing threshold for the sample buffer of a QISignalLane and keeps it in shared static
 * state. OptimumCrossingThreshold takes the samples and builds an evenly spaced time axis with
 * GenerateTimeValues. It passes both to a CrossingThresholdFinder, stores the result in YthValue,
 * and then has the same finder write its curves to the lane's CurveFilePathYth file. The static
 * fields are process-wide, so Reset clears them for every caller at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppFrameWork;
using TelroTra;

namespace WelvoTra.MPP_Development
{
    /// <summary>
    /// International Standard
    /// specification Interface Specification for
    /// Wireless Power Transfer Qi ,
    /// Version 2.2.3,
    /// Part 1: Power TransferPhase Feb 2025
    /// -https://www.wirelesspowerconsortium.com/standards/wireless-power -standards.html
    ///  v2.2.3
    ///  Chapter 10.3.2 Bit Stretching
    ///  Chapter 10.3.4 Digital Communication Error Detection   
    /// </summary>
    public class CurveMethodYth
    {
        /// <summary>
        /// Assigned only after the finder returns, so an empty buffer or an exception before that
        /// point leaves the previous value in place.
        /// </summary>
        public static double YthValue = 0.0;
        /// <summary>
        /// Within this class, only Reset assigns these three fields.
        /// </summary>
        public static double InitialYthValue = 0.0;
        public static double BitIntervalAverage_Samples = 0.0;
        public static double HalfBitIntervalAverage_Samples = 0.0;

        /// <summary>
        /// Zeroes all four shared values, so a later read does not pick up a previous run's
        /// results.
        /// </summary>
        public static void Reset()
        {
            YthValue = 0;
            InitialYthValue = 0.0;
            BitIntervalAverage_Samples = 0.0;
            HalfBitIntervalAverage_Samples = 0;
        }

        /// <summary>
        /// Returns 0 when the buffer is empty or the search throws; a null buffer throws at Length
        /// and is caught, giving 0 as well. If only the CSV export fails, optYth and YthValue
        /// already hold the threshold, and it is still returned.
        /// </summary>
        public static double OptimumCrossingThreshold(QISignalLane qISignal)
        {
            DateTime start_time = DateTime.Now;
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Function, "OptimumCrossingThreshold (Yth) Start Time: " + start_time.ToString("HH:mm:ss.fff"));
            double optYth = 0;

            try
            {
                double[] dataSamples = qISignal.m_Signal.DataChunkBuffer;
                if (dataSamples.Length == 0)
                {
                    // This early return skips the end-time and duration log lines at the bottom.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.User_Interaction, "No data loaded. Exiting.");
                    return 0.0;
                }


                double samplePeriod = 1.0;

                // The step is 3.0 divided by N, so the axis always spans just under 3 units: for N
                // = 1000 the step is 0.003 and the last time is 2.997.
                double[] timeSamples = GenerateTimeValues(dataSamples.Length, samplePeriod * (3.0 / dataSamples.Length));

                var finder = new CrossingThresholdFinder();
                optYth = finder.FindCrossingThreshold(dataSamples, timeSamples, samplePeriod, qISignal);
                YthValue = optYth;

                finder.ExportCurvesToCsv(qISignal.CurveFilePathYth);

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.User_Interaction,
                    $"Analysis complete! Optimal threshold: {optYth:F4}");
            }
            catch (Exception ex)
            {
                // Only the method name is logged, not the exception message.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.User_Interaction, ex.GetCurrentClassMethodName());
            }
            DateTime end_time = DateTime.Now;
            TimeSpan elapsedTime = end_time - start_time;
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Function, "OptimumCrossingThreshold (Yth) End Time: " + end_time.ToString("HH:mm:ss.fff"));
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Function, "OptimumCrossingThreshold (Yth) Execution time : " + elapsedTime.TotalMilliseconds.ToString() + " ms");
            return optYth;
        }

        /// <summary>
        /// Takes the first comma-separated field of each non-blank line, parsing it in the current
        /// culture and skipping it if it does not parse; for example, 1.5,2.0 adds 1.5 and abc,1
        /// adds nothing. A missing file gives an empty array, while read errors are rethrown after
        /// printing.
        /// </summary>
        private static double[] LoadEyeTracesFromFile(string filePath)
        {
            if (!File.Exists(filePath))
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.User_Interaction, $"Error: File {filePath} not found.");
                return new double[0];
            }

            List<double> eyeTrace = new List<double>();

            try
            {
                string[] lines = File.ReadAllLines(filePath);
                foreach (string line in lines)
                {
                    if (string.IsNullOrWhiteSpace(line)) continue;

                    string[] items = line.Split(',');
                    if (items.Length > 0)
                    {
                        if (double.TryParse(items[0].Trim(), out double val))
                        {
                            eyeTrace.Add(val);
                        }
                        else
                        {
                            Console.WriteLine($"Skipping non-numeric value: {items[0]}");
                        }
                    }
                }

                Console.WriteLine($"Successfully loaded {eyeTrace.Count} data points from {filePath}");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error reading CSV file: {ex.Message}");
                throw;
            }

            return eyeTrace.ToArray();
        }

        private static double[] GenerateTimeValues(int numSamples, double samplePeriod)
        {
            double[] timeSamples = new double[numSamples];
            for (int i = 0; i < numSamples; i++)
            {
                // For numSamples 0 the loop never runs and an empty array is returned.
                timeSamples[i] = i * samplePeriod;
            }
            return timeSamples;
        }
    }
}
