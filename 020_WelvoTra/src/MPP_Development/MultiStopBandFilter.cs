/*
 * Runs a sample series through a chain of first-order recursive smoothing stages, one stage per
 * entry in one of two frequency tables chosen by a flag. Starter_Final copies the list to an array
 * and hands it to MultiBandStopFilter, which feeds each stage's output into the next. If anything
 * throws, the error is logged and an empty list is returned. WriteDataToFile appends input and
 * output pairs to a CSV file for inspection.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelvoTra.MPP_Development
{
    public class MultiStopBandFilter
    {
        public const int SampleRate_NotchFilter = 400000;
        /// <summary>
        /// Table values are in kHz; MultiBandStopFilter multiplies each by 1000 before use.
        /// </summary>
        public static double[] _128Freq = { 8, 16, 24, 32, 40, 48 };
        public static double[] _360Freq = { 22.5, 45 };

        public static float _128BW = 40.0f;
        public static float _360BW = 22.5f;

        private static double[] MultiBandStopFilter(double[] signal, bool is128, double sampleRate, int order = 1)
        {
            double[] selectedFreqs = is128 ? _128Freq : _360Freq;
            // Stages run in table order, each one filtering the previous stage's output.
            foreach (double selectedFreqInKHz in selectedFreqs)
            {
                double selectedFreqInHz = selectedFreqInKHz * 1000;
                signal = BandStopFilter(signal, selectedFreqInHz, sampleRate, order);
            }

            return signal;
        }

        private static double[] BandStopFilter(double[] signal, double cutoff, double sampleRate, int order)
        {
            // Example: cutoff 8000 Hz at 400000 Hz gives RC ≈ 1.989e-5 and dt = 2.5e-6, so alpha ≈
            // 0.112.
            double RC = 1.0 / (cutoff * 2 * Math.PI);
            double dt = 1.0 / sampleRate;
            double alpha = dt / (RC + dt);
            double[] filteredSignal = new double[signal.Length];
            // An empty signal throws here, and Starter_Final catches the exception.
            double prev = signal[0];

            // Index 0 is never written, so the first output sample stays 0.
            for (var i = 1; i < signal.Length; i++)
            {
                filteredSignal[i] = prev + alpha * (signal[i] - prev);
                prev = filteredSignal[i];
            }
            return filteredSignal;
        }

        public static List<double> Starter_Final(List<double> data, bool is128, double sampleRate)
        {
            List<double> filteredSignal = new List<double>();
            try
            {
                // With an empty input list, this call throws and the method returns the empty list
                // created above.
                double[] filteredSignalArray = MultiBandStopFilter(data.ToArray(), is128, sampleRate);
                filteredSignal = new List<double>(filteredSignalArray);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.CONSOLE, string.Format("{0}", ex));
            }

            return filteredSignal;
        }

        private static double[] GenerateSignal(int sampleRate, int numSamples)
        {
            double[] signal = new double[numSamples];
            double dt = 1.0 / sampleRate;

            for (int i = 0; i < numSamples; i++)
            {
                double t = i * dt;
                // Sum of three unit sines at 50, 150 and 250 Hz.
                signal[i] = Math.Sin(2 * Math.PI * 50 * t) +
                            Math.Sin(2 * Math.PI * 150 * t) +
                            Math.Sin(2 * Math.PI * 250 * t);
            }

            return signal;
        }

        public static void WriteDataToFile(List<double> input, List<double> filtered, string filterType)
        {
            try
            {
                string outputFilePath = FWAppObj.FWHost.DirSignalPath + "NotchFilterData_" + filterType + "_EYE.csv";

                // Opens the file in append mode, so repeated calls add rows to the same file.
                using (System.IO.StreamWriter sw = new System.IO.StreamWriter(outputFilePath ?? "", true))
                {
                    // Rows beyond the shorter list are dropped.
                    int minCount = Math.Min(input.Count, filtered.Count);

                    for (int i = 0; i < minCount; i++)
                    {
                        sw.WriteLine(string.Format("{0},{1}", input[i], filtered[i]));
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.CONSOLE, string.Format("{0}", ex));
            }
        }
    }
}
