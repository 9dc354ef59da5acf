using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppFrameWork;

namespace WelvoTra.MPP_Development
{
    /// <summary>
    /// Filters applied to captured ASK eye data before the eye is measured (moving average,
    /// median, bit-shift low-pass), the QI signal lane built from the filtered samples, and a CSV
    /// with every filter stage of one capture.
    /// </summary>
    public class SignalProcessingFilters
    {
        /// <summary>The filter stages kept for the CSV, in the order they were applied.</summary>
        public enum BitShiftDesc
        {
            DecodedData,
            MovingAverage,
            MedianFilter,
            BitShiftFilter
        }

        /// <summary>Right shift of the bit-shift low-pass: each output moves 1/2^n of the way to the input.</summary>
        public const int BitShiftCount = 3;

        public Dictionary<BitShiftDesc, double[]> Inforequired = new Dictionary<BitShiftDesc, double[]>();
        private readonly string m_PktInfo = "";

        public SignalProcessingFilters(string pktInfo)
        {
            m_PktInfo = pktInfo ?? "";
        }

        /// <summary>Mean of each sample and up to window-1 samples before it.</summary>
        public static List<double> GetMovingAveragesUpdate(List<double> dataSamples, int window)
        {
            List<double> averages = new List<double>(dataSamples.Count);
            if (window < 1)
                window = 1;
            double total = 0;
            for (int i = 0; i < dataSamples.Count; i++)
            {
                total += dataSamples[i];
                if (i >= window)
                    total -= dataSamples[i - window];
                averages.Add(total / Math.Min(i + 1, window));
            }
            return averages;
        }

        /// <summary>Median of the window centred on each sample (shorter at the ends).</summary>
        public double[] ApplyMedianFilter(double[] data, int window)
        {
            double[] output = new double[data.Length];
            int half = Math.Max(window, 1) / 2;
            for (int i = 0; i < data.Length; i++)
            {
                int start = Math.Max(0, i - half);
                int end = Math.Min(data.Length - 1, i + half);
                double[] part = new double[end - start + 1];
                Array.Copy(data, start, part, 0, part.Length);
                Array.Sort(part);
                output[i] = part.Length % 2 == 1 ? part[part.Length / 2] : (part[part.Length / 2 - 1] + part[part.Length / 2]) / 2;
            }
            Inforequired[BitShiftDesc.MedianFilter] = output;
            return output;
        }

        /// <summary>Bit-shift low-pass: y[n] = y[n-1] + (x[n] - y[n-1]) / 2^BitShiftCount, starting at x[0].</summary>
        public List<double> BitShiftFilter(double[] data, string pktInfo)
        {
            List<double> output = new List<double>(data.Length);
            double y = data.Length > 0 ? data[0] : 0;
            double factor = 1.0 / (1 << BitShiftCount);
            foreach (double x in data)
            {
                y += (x - y) * factor;
                output.Add(y);
            }
            Inforequired[BitShiftDesc.BitShiftFilter] = output.ToArray();
            return output;
        }

        /// <summary>
        /// The QI signal lane of the samples (no time limit); with decodeEdges its edge crossings
        /// are found between the signal's high and low levels.
        /// </summary>
        public QISignalLane InitializeQiSignalData(List<double> data, string pktInfo, bool decodeEdges)
        {
            QISignalLane lane = new QISignalLane(pktInfo);
            lane.ReadSignal(data, -1);
            if (decodeEdges)
                lane.UpdateEdgeCrossings(lane.m_Signal.HighValue, lane.m_Signal.LowValue, 0, lane.m_Signal.RecordLength - 1);
            return lane;
        }

        /// <summary>
        /// As InitializeQiSignalData; useCurveMethodYth finds the edges with the curve-method
        /// threshold, and an index above 0 tags the lane's files with it.
        /// </summary>
        public QISignalLane InitializeQiSignalDataV2(List<double> data, string pktInfo, bool decodeEdges, bool useCurveMethodYth, int index)
        {
            QISignalLane lane = new QISignalLane(index > 0 ? pktInfo + "_" + index : pktInfo);
            lane.ReadSignal(data, -1);
            if (decodeEdges)
                lane.UpdateEdgeCrossings(lane.m_Signal.HighValue, lane.m_Signal.LowValue, 0, lane.m_Signal.RecordLength - 1, useCurveMethodYth);
            return lane;
        }

        /// <summary>Writes every kept stage as one column of &lt;pktInfo&gt;_Filters.csv in the signal folder.</summary>
        public void WriteFiltersInfo()
        {
            try
            {
                List<BitShiftDesc> stages = Inforequired.Keys.ToList();
                int rows = stages.Count > 0 ? stages.Max(s => Inforequired[s].Length) : 0;
                using (StreamWriter writer = new StreamWriter(Path.Combine(FWAppObj.FWHost.DirSignalPath, m_PktInfo + "_Filters.csv")))
                {
                    writer.WriteLine(string.Join(",", stages));
                    for (int i = 0; i < rows; i++)
                        writer.WriteLine(string.Join(",", stages.Select(s => i < Inforequired[s].Length ? Inforequired[s][i].ToString(System.Globalization.CultureInfo.InvariantCulture) : "")));
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SignalProcessingFilters -> WriteFiltersInfo()" + ex);
            }
        }
    }
}
