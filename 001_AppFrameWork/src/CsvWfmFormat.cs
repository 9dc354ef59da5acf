using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace AppFrameWork
{
    /// <summary>
    /// A waveform held in memory: read from a CSV file of "time,value" lines (lines that are not
    /// two numbers, such as headers, are skipped), or handed over as tester samples through
    /// ReadWaveFormHW. Times are in seconds; SampleRate is the sample interval.
    /// </summary>
    public class CsvWfmFormat : BaseSignal, ISignal
    {
        protected List<double> m_Samples = new List<double>();

        /// <summary>
        /// An empty signal.
        /// </summary>
        public CsvWfmFormat()
        {
        }

        /// <summary>
        /// With isHardwareData the file is not read: the samples come later through
        /// ReadWaveFormHW.
        /// </summary>
        public CsvWfmFormat(string fileName, bool isHardwareData = false)
        {
            UpdateHighLow = true;
            UpdateMinMax = true;
            if (isHardwareData)
                return;
            if (!File.Exists(fileName))
                throw new FileNotFoundException("File Not Found", fileName);
            if (!ReadCsvFile(fileName))
                throw new InvalidDataException(fileName + " is not a valid CSV waveform");
        }

        private bool ReadCsvFile(string fileName)
        {
            List<double> times = new List<double>();
            foreach (string line in File.ReadLines(fileName))
            {
                string[] cells = line.Split(',', ';', '\t');
                double time, value;
                if (cells.Length >= 2
                    && double.TryParse(cells[0], NumberStyles.Float, CultureInfo.InvariantCulture, out time)
                    && double.TryParse(cells[1], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                {
                    times.Add(time);
                    m_Samples.Add(value);
                }
            }
            if (m_Samples.Count < 2)
                return false;
            RecordLength = m_Samples.Count;
            SampleRate = (times[times.Count - 1] - times[0]) / (times.Count - 1);
            // Trigger at time zero, as a percentage of the record.
            TriggerPosition = -times[0] / (SampleRate * RecordLength) * 100.0;
            return true;
        }

        /// <summary>
        /// Takes the tester's samples, at the ADC sample interval, as the whole waveform.
        /// </summary>
        public override bool ReadWaveFormHW(List<double> data)
        {
            m_Samples = new List<double>(data);
            RecordLength = m_Samples.Count;
            SampleRate = SampleRate_Sec;
            return ReadWaveform();
        }

        public override bool ReadWaveform()
        {
            return ReadWaveform(0, DataChunkBuffer.Length);
        }

        public override bool ReadWaveform(long signalIndex)
        {
            return ReadWaveform(signalIndex, DataChunkBuffer.Length);
        }

        public override bool ReadNextChunk()
        {
            return ReadWaveform(ChunkEndIndex, DataChunkBuffer.Length);
        }

        /// <summary>
        /// Copies samples from readStartIndex into DataChunkBuffer and updates min/max and the
        /// high and low levels.
        /// </summary>
        public override bool ReadWaveform(long readStartIndex, long readLength)
        {
            if (readStartIndex < 0 || readStartIndex >= RecordLength)
                return false;
            ChunkStartIndex = readStartIndex;
            ChunkLength = Math.Min(Math.Min(readLength, DataChunkBuffer.Length), RecordLength - readStartIndex);
            ChunkEndIndex = ChunkStartIndex + ChunkLength;
            m_Samples.CopyTo((int)ChunkStartIndex, DataChunkBuffer, 0, (int)ChunkLength);

            if (UpdateMinMax)
            {
                for (long i = 0; i < ChunkLength; i++)
                {
                    if (double.IsNaN(MinValue) || DataChunkBuffer[i] < MinValue)
                        MinValue = DataChunkBuffer[i];
                    if (double.IsNaN(MaxValue) || DataChunkBuffer[i] > MaxValue)
                        MaxValue = DataChunkBuffer[i];
                }
            }
            if (UpdateHighLow)
                CalculateVHighVLow();
            return true;
        }
    }
}
