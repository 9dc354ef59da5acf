using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using CalibLibrary;
namespace AppFrameWork
{
    /// <summary>
    /// Reads a raw ADC dump: a one-byte channel index, a 4-byte little-endian sample period value,
    /// a 4-byte little-endian record length, then packed samples starting at dataBufferOffset.
    /// </summary>
    public class ADCWfmReader : BaseSignal, ISignal
    {
        public byte m_ChannelInd = 0;

        //- used to keep track of where in the signal we are plotting
        private long m_PlotChunkIndex = 0;


        //- used to keep track of where in the signal we are plotting
        private double m_PlotChunkLength = 0;


        //- used to keep track of where in the signal we are plotting
        private long m_PlotChunkOffset = 0;


        //- used to keep track of where in the signal we are plotting
        private long m_PlotPrevEnd = 0;


        //- used to keep track of where in the signal we are plotting
        private long m_PlotPrevStart = 0;


        //- buffer to store the data for the chunk, unmodified for higher resolution applications
        public List<double> ChunkData = null;
        public List<int> RawChunkData = null;

        //- buffer offset the first sample point is at (this is a guess to make life easy, i recall signals starting at 100 in the past, thus the name)
        private long dataBufferOffset = 100;

        private string m_Filename = "";

        //- binary reader used to read in the csv file data
        private BinaryReader m_FileReader = null;
        private FileStream m_RawFileStream = null;
        //- the total number of elements in the data set, this is subtracted from the total number of possible samples
        private long m_RecordLength = 0;

        //- period of one sample (in seconds)
        private long m_SampleRate = 0;
        #region constructors:
        /// <summary>
        /// Opens the file right away; any failure is only logged, so the object can exist with no
        /// open stream.
        /// </summary>
        public ADCWfmReader(string FileName)
        {
            try
            {
                m_Filename = FileName;
                ChunkData = new List<double>();
                RawChunkData = new List<int>();
                SampleRate = 1;
                OpenFileForReading(m_Filename);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "ADCWfmReader-> ADCWfmReader()" + e.ToString());
            }
        }
        #endregion
        #region public functions
        /// <summary>
        /// Parses the header and decodes every sample from the fixed data offset to the end of the
        /// file in one pass.
        /// </summary>
        public bool ReadADCData_gpd()
        {
            bool bResult = false;
            // The return value is set to true only when the whole read and decode completes.
            try
            {
                // The stream is opened only if it is null, and it is closed and reset at the end of
                // this method, so a second call opens the file again.
                if (!OpenFileForReading(m_Filename))
                {
                    return false;
                }
                FWAppObj.FWHost.StatusMessage = "Reading " + m_Filename + " waveform for processing..";
                m_ChannelInd = m_FileReader.ReadByte();
                // Bytes are assembled from the last to the first, so the first byte in the file is
                // the least significant. For example, bytes 10 27 00 00 give 0x2710 = 10000.
                byte[] bytes = m_FileReader.ReadBytes(4);
                m_SampleRate = bytes[bytes.Length - 1];
                m_SampleRate = (m_SampleRate << 8) | bytes[bytes.Length - 2];
                m_SampleRate = (m_SampleRate << 8) | bytes[bytes.Length - 3];
                m_SampleRate = (m_SampleRate << 8) | bytes[bytes.Length - 4];
                bytes = m_FileReader.ReadBytes(4);
                m_RecordLength = bytes[bytes.Length - 1];
                m_RecordLength = (m_RecordLength << 8) | bytes[bytes.Length - 2];
                m_RecordLength = (m_RecordLength << 8) | bytes[bytes.Length - 3];
                m_RecordLength = (m_RecordLength << 8) | bytes[bytes.Length - 4];
                RecordLength = m_RecordLength;
                // The header value is inverted to get the period. A header value of 10000 gives a
                // SampleRate of 0.0001. If the value is zero, the integer is promoted to double
                // and the result is infinity, not an exception.
                SampleRate = 1d / m_SampleRate;

                // Any header bytes between byte 9 and dataBufferOffset are skipped.
                m_FileReader.BaseStream.Seek(dataBufferOffset, SeekOrigin.Begin);
                // The cast to int limits one read to about 2 GB of sample data.
                byte[] dt = m_FileReader.ReadBytes((int)(m_FileReader.BaseStream.Length - dataBufferOffset));
                DecodeBinaryData(dt);
                m_RawFileStream.Close();
                m_RawFileStream = null;
                m_FileReader = null;
                bResult = true;
            }
            catch (Exception except)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG,
                    "ADCWfmReader-> ReadADCData_gpd()" + except.ToString());
            }


            return bResult;
        }
        /// <summary>
        /// Resets the chunk start before the full read, because the display-buffer logic compares
        /// ChunkStartIndex with the previous end.
        /// </summary>
        public override bool ReadWaveform()
        {
            ChunkStartIndex = 0;
            return ReadADCData_gpd();
        }

        #endregion
        #region private functions

        /// <summary>
        /// Unpacks two 12-bit samples from every three bytes, scales them to volts, tracks min and
        /// max, and builds the min/max display buffer.
        /// </summary>
        private void DecodeBinaryData(byte[] data)
        {
            try
            {
                double multiplicationfactor = 0;
                ChunkData.Clear();
                RawChunkData.Clear();
                bool iscurrentMF = IsCurrentmultiplicationFactor(out multiplicationfactor);
                // The "- 3" bound skips the last whole triple. For 9 bytes, only i = 0 and i = 3
                // run, which gives 4 samples, not 6.
                for (int i = 0; i < data.Length - 3; i += 3)
                {
                    // The low nibble of the third byte becomes bits 8 to 11 of the first sample.
                    // For example, bytes 0x34, 0x78, 0xA2 give ADC1 = 0x234 and ADC2 = 0xA78.
                    int ADC1 = ((data[i + 2] & 0x0F) << 8) | (data[i]);

                    int ADC2 = ((data[i + 2] & 0xF0) << 4) | (data[i + 1]);
                    RawChunkData.Add(ADC1);
                    RawChunkData.Add(ADC2);

                    // 0.0006103515625 is 2.5 / 4096, so full scale 4095 maps to just under 2.5 V.
                    double Voltage1 = 0.0006103515625 * ADC1;
                    double Voltage2 = 0.0006103515625 * ADC2;


                    if (iscurrentMF)
                    {
                        // Doubling the voltage and subtracting 2.5 centres a mid-scale reading of
                        // 2048 (1.25 V) at zero before dividing by the factor.
                        double curr = (Voltage1 * 2 - 2.5) / multiplicationfactor;
                        ChunkData.Add(curr);
                        curr = (Voltage2 * 2 - 2.5) / multiplicationfactor;
                        ChunkData.Add(curr);

                        // Seeding min and max from the first triple lets the comparisons start
                        // from real data instead of stale values. Only the second sample seeds
                        // them; the first sample is then caught by the Min/Max below.
                        if (i == 0)
                        {
                            MinValue = curr;
                            MaxValue = curr;
                        }

                        // Both samples of each pair reach min and max here, the same as in the
                        // other branch.
                        MinValue = Math.Min(MinValue, Math.Min(curr, ChunkData[ChunkData.Count - 2]));
                        MaxValue = Math.Max(MaxValue, Math.Max(curr, ChunkData[ChunkData.Count - 2]));
                    }
                    else
                    {
                        double value = Voltage1 * multiplicationfactor;
                        ChunkData.Add(value);
                        value = Voltage2 * multiplicationfactor;
                        ChunkData.Add(value);

                        if (i == 0)
                        {
                            MinValue = value;
                            MaxValue = value;
                        }

                        MinValue = Math.Min(MinValue, Math.Min(value, ChunkData[ChunkData.Count - 2]));
                        MaxValue = Math.Max(MaxValue, Math.Max(value, ChunkData[ChunkData.Count - 2]));
                    }
                }

                LowValue = MinValue;
                HighValue = MaxValue;
                for(int i = 0;i< ChunkData.Count;i++)
                {
                    // DataChunkBuffer must hold at least ChunkData.Count entries, otherwise this
                    // throws into the catch and the display buffer is not built.
                    DataChunkBuffer[i] = ChunkData[i];
                }

                ChunkEndIndex = RecordLength;

                if (CreateDisplayBuffer)
                {
                    // Samples per display point. DisplayBuffer takes a max and a min per bucket,
                    // so 2 * RecordLength / length gives bucket size. For RecordLength 10000 and a
                    // 1000-entry buffer, that is 20 samples per bucket.
                    m_PlotChunkLength = (long)(2 * RecordLength / (double)DisplayBuffer.Length);
                    double numSamplesInChunk = 0;
                    long chunkOffset = 0;
                    // When this chunk overlaps data already plotted, the overlapping samples are
                    // skipped so no bucket is counted twice.
                    if (ChunkStartIndex < m_PlotPrevEnd)
                    {
                        numSamplesInChunk = ChunkData.Count - (m_PlotPrevEnd - ChunkStartIndex);
                        chunkOffset = m_PlotPrevEnd - ChunkStartIndex;
                        if (numSamplesInChunk < 0) numSamplesInChunk = 0;
                    }
                    else
                    {
                        numSamplesInChunk = ChunkData.Count;
                    }
                    if (numSamplesInChunk > 0)
                    {
                        long num = 0;
                        // A nonzero offset means the last bucket of the previous chunk was left
                        // partly filled. Those samples are taken off the count first, then
                        // finished in the loop below.
                        if (m_PlotChunkOffset != 0)
                        {
                            num = (long)(numSamplesInChunk - (m_PlotChunkLength - m_PlotChunkOffset));
                        }
                        else
                        {
                            num = (long)(numSamplesInChunk);
                        }
                        long initChunkSize = (long)m_PlotChunkLength - m_PlotChunkOffset;
                        long numFullMinMaxLoops = (long)(num / m_PlotChunkLength);
                        long remainderChunk = (long)(num % m_PlotChunkLength);
                        double max = DataChunkBuffer[0];
                        double min = DataChunkBuffer[0];

                        long k = chunkOffset;
                        if (m_PlotChunkOffset != 0)
                        {
                            for (long j = 0; j < initChunkSize; j++)
                            {
                                if (DataChunkBuffer[k] > max)
                                {
                                    max = DataChunkBuffer[k];
                                }

                                if (DataChunkBuffer[k] < min)
                                {
                                    min = DataChunkBuffer[k];
                                }

                                k++;
                            }
                            if (m_PlotChunkIndex < DisplayBuffer.Length)
                            {
                                DisplayBuffer[m_PlotChunkIndex++] = max;
                                DisplayBuffer[m_PlotChunkIndex++] = min;
                            }
                        }

                        for (long p = 0; p < numFullMinMaxLoops; p++)
                        {
                            if (k < DataChunkBuffer.Length)
                            {
                                max = DataChunkBuffer[k];
                                min = DataChunkBuffer[k];
                            }
                            // Indices past the end of the buffer are skipped but still use up loop
                            // iterations, so a short last bucket keeps whatever max and min it had
                            // reached.
                            for (int j = 0; j < m_PlotChunkLength; j++)
                            {
                                if (k >= DataChunkBuffer.Length)
                                {
                                    continue;
                                }

                                if (DataChunkBuffer[k] > max)
                                {
                                    max = DataChunkBuffer[k];
                                }
                                else if (DataChunkBuffer[k] < min)
                                {
                                    min = DataChunkBuffer[k];
                                }

                                k++;
                            }
                            // Each full bucket writes two entries, so the check stops a write past
                            // the end. Buckets left once the buffer is full are dropped.
                            if (m_PlotChunkIndex >= DisplayBuffer.Length)
                            {
                                break;
                            }
                            DisplayBuffer[m_PlotChunkIndex++] = max;
                            DisplayBuffer[m_PlotChunkIndex++] = min;
                        }
                        // Carried into the next call so that call can finish the partial bucket.
                        m_PlotChunkOffset = remainderChunk;
                        m_PlotPrevStart = ChunkStartIndex;
                        m_PlotPrevEnd = ChunkEndIndex;
                    }
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG,
                    "ADCWfmReader-> DecodeBinaryData()" + e.ToString());
            }
        }        
        /// <summary>
        /// Always reports a voltage channel with factor -1, so every decoded value is the voltage
        /// with its sign flipped.
        /// </summary>
        private bool IsCurrentmultiplicationFactor(out double Multiplicationfactor)
        {
            Multiplicationfactor = -1;
            return false;
        }

        /// <summary>
        /// Creates the stream and reader only once. Later calls return true even if the stream was
        /// already closed.
        /// </summary>
        private bool OpenFileForReading(string FileName)
        {
            bool bResult = true;
            try
            {
                if(m_RawFileStream == null)
                {
                    m_RawFileStream = new FileStream(m_Filename, FileMode.Open);
                    if(m_FileReader == null)m_FileReader = new BinaryReader(m_RawFileStream);
                }

            }
            catch (Exception e)
            {
                bResult = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG,
                    "ADCWfmReader-> OpenFileForReading()" + e.ToString());
            }
            return bResult;
        }
        #endregion

    }
}
