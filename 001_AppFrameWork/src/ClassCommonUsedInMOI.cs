/*
 * Reads Tektronix WFM waveform files into scaled sample chunks and a decimated max/min display
 * buffer. It also loads an encrypted JSON application configuration and holds shared status and
 * test-summary state. TekWfmFormat parses the header once in its constructor and closes the file.
 * Each later ReadWaveform call reopens the file, seeks to the requested sample, converts raw
 * integers to voltages, updates min/max and high/low values, and appends max/min pairs to the
 * display buffer, carrying plot state between calls so the buffer is built from chunks read in
 * ascending order. StaticJsonHelper.ReadBinaryFile decrypts appconfiguration.bin and passes the
 * text to JsonDeserializer, which checks the application mode, while StatusWindow is static state
 * whose Status writes two flags can suppress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using System.Runtime.Serialization.Json;

namespace AppFrameWork
{
    /// <summary>
    /// Signal source backed by a WFM file; the file is only held open for the duration of a header
    /// parse or a chunk read, and the parsed header lives in m_FileDescriptor between calls.
    /// </summary>
    public class TekWfmFormat : BaseSignal, ISignal
    {
        /// <summary>
        /// Header values filled by ReadWaveformHeader; its Offset* members give the byte positions
        /// read from the first 823 bytes of the file.
        /// </summary>
        private TekWfmFileDescriptor m_FileDescriptor;
        private BinaryReader m_FileReader;
        private FileStream m_RawFileStream;
        private string m_FileName;
        /// <summary>
        /// Number of samples folded into one max/min pair of DisplayBuffer; computed at the start
        /// of every display-buffer update.
        /// </summary>
        private double m_PlotChunkLength;
        /// <summary>
        /// Next write position in DisplayBuffer; each completed bucket advances it by two (max then
        /// min) and it is never reset here, so the buffer fills across successive chunk reads.
        /// </summary>
        private long m_PlotChunkIndex;
        /// <summary>
        /// Samples left over after the last whole bucket of the previous chunk; the next chunk
        /// first processes the samples needed to complete that bucket.
        /// </summary>
        private long m_PlotChunkOffset;
        private long m_PlotPrevStart = 0;
        /// <summary>
        /// Sample range of the last chunk added to the display buffer, used to skip samples that a
        /// later, overlapping chunk would otherwise plot twice.
        /// </summary>
        private long m_PlotPrevEnd = 0;
        /// <summary>
        /// Byte order for every multi-byte header field and sample, decided from the first two
        /// bytes of the file.
        /// </summary>
        private bool m_LittleEndian = true;
        /// <summary>
        /// When true, header failures throw at once without the status message and five-second
        /// pause.
        /// </summary>
        public bool CalledFromBRIVATRAFormat = false;

        public TekWfmFormat(string fileName, bool isCalledFromBRIVATRAFmt = false)
        {
            CalledFromBRIVATRAFormat = isCalledFromBRIVATRAFmt;
            UpdateHighLow = true;
            UpdateMinMax = true;
            CreateDisplayBuffer = true;

            // A missing file is reported in the status line, held there for five seconds unless
            // called from the BRIVATRA path, and then raised as FileNotFoundException.
            if (File.Exists(fileName) == false)
            {
                if (!CalledFromBRIVATRAFormat)
                {
                    FWAppObj.FWHost.StatusMessage = fileName + "is not a valid WFM Format";
                    Thread.Sleep(5000);
                }
                throw new FileNotFoundException("File Not Found", fileName);
            }
            m_FileName = fileName;
            // ReadFileHeader opens and closes the file itself; a false result means an unknown
            // type string, unreadable file, or out-of-range header values.
            if (ReadFileHeader() == false)
            {
                if (!CalledFromBRIVATRAFormat)
                {
                    FWAppObj.FWHost.StatusMessage = fileName + "is not a valid WFM Format";
                    Thread.Sleep(5000);
                }
                throw new System.IO.InvalidDataException(
                    fileName + "is not a valid Tektronix WFM Format");
            }
            // SampleRate is loaded from the header's sample interval as it stands, so it holds
            // seconds per sample rather than samples per second.
            SampleRate = m_FileDescriptor.SampleInterval;
            TriggerPosition = m_FileDescriptor.TriggerPosition;
            // The file is closed again so nothing stays locked between reads; each ReadWaveform
            // reopens it.
            CloseFile();
        }
        /// <summary>
        /// Opens with FileShare.ReadWrite so another process may keep writing the file; any open
        /// failure is swallowed and reported as false.
        /// </summary>
        private bool OpenFileForReading()
        {
            bool retVal = true;
            try
            {
                m_RawFileStream = new FileStream(m_FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                m_FileReader = new BinaryReader(m_RawFileStream);
            }
            catch (Exception)
            {
                retVal = false;
            }
            return retVal;
        }
        private bool CloseFile()
        {
            if (m_FileReader != null)
            {
                m_FileReader.Close();
                m_RawFileStream.Close();
            }
            return true;
        }
        /// <summary>
        /// Opens the file, parses the header, and closes the file in every case, including a failed
        /// parse.
        /// </summary>
        private bool ReadFileHeader()
        {
            bool retVal = true;
            if (OpenFileForReading() == false)
            {
                retVal = false;
            }
            if (retVal == true)
            {
                retVal = ReadWaveformHeader();
            }
            CloseFile();
            return retVal;
        }

        /// <summary>
        /// Fills m_FileDescriptor from the first 823 bytes, picks the byte order, validates the
        /// type string, and sizes the first chunk; returns false on an unrecognised type or on
        /// inconsistent sizes.
        /// </summary>
        private bool ReadWaveformHeader()
        {
            bool retVal = true;
            byte[] bytArr = new byte[1000];
            // The header is read once into a buffer and every field below is decoded from it at a
            // fixed offset, so all those offsets must lie within the first 823 bytes.
            m_FileReader.Read(bytArr, 0, 823);
            m_FileDescriptor = new TekWfmFileDescriptor();
            // The first two bytes are combined big-endian-style; only when they equal the marker
            // tested here is the file treated as big-endian, otherwise little-endian is assumed.
            ushort testLE = (ushort)((bytArr[0] << 8) + bytArr[1]);
            if(testLE == 0xF0F0 )
            {
                m_LittleEndian = false;
            }
            else
            {
                m_LittleEndian = true;
            }
            // Bytes 2 to 9 hold the type string; WfmType 1, 2 or 3 is recorded, and any other text
            // makes the whole header parse fail.
            string fileType = StaticHelpers.GetStringFromByteArray(bytArr, 2, 8);
            if (fileType.Contains(":WFM#001"))
            {
                m_FileDescriptor.WfmType = 1;
            }
            else if (fileType.Contains(":WFM#002")) 
            {
                m_FileDescriptor.WfmType = 2;
            }
            else if (fileType.Contains(":WFM#003"))
            {
                m_FileDescriptor.WfmType = 3;
            }
            else
            {
                retVal = false;
            }

            if (retVal == true)
            {
                int tmp = StaticHelpers.GetInt32FromByteArray(bytArr, m_FileDescriptor.OffsetToEofLocation, m_LittleEndian);
                m_FileDescriptor.LengthTillEOF = tmp;
                // A non-zero value at this offset marks a FastAcq/FastFrame file, and only then is
                // the frame count read.
                int isfastacq = StaticHelpers.GetInt32FromByteArray(bytArr, m_FileDescriptor.OffsetToFFDetails, m_LittleEndian);
                if (isfastacq == 0)
                {
                    m_FileDescriptor.IsFastAcqWfm = false;
                    m_FileDescriptor.FastAcqNumberOfFrames = 0;
                }
                else
                {
                    m_FileDescriptor.IsFastAcqWfm = true;
                    m_FileDescriptor.FastAcqNumberOfFrames =
                        StaticHelpers.GetInt32FromByteArray
                        (bytArr, m_FileDescriptor.OffsetToNumberOFAcqFastFrames, m_LittleEndian);
                }

                m_FileDescriptor.NumberOfBytesPerSample =
                    bytArr[m_FileDescriptor.OffsetToBytePerPoint];
                m_FileDescriptor.CurveBufferStartLocation = 
                    StaticHelpers.GetInt32FromByteArray
                    (bytArr, m_FileDescriptor.OffsetToCurveBuffer, m_LittleEndian);
                //Sample rate or sample interval
                m_FileDescriptor.SampleInterval = 
                    StaticHelpers.GetDoubleFromByte(bytArr, 
                    m_FileDescriptor.OffsetToSampleInterval, m_LittleEndian);

                m_FileDescriptor.TriggerPosition = StaticHelpers.GetDoubleFromByte(bytArr,
                    m_FileDescriptor.OffsetTriggerPosition, m_LittleEndian);

                m_FileDescriptor.TriggerDelay = StaticHelpers.GetDoubleFromByte(bytArr,
                    m_FileDescriptor.OffsetToTriggerDelay, m_LittleEndian);

                // The stored gain is multiplied by YVerticalDivison, and the same product is used
                // as YMult when samples are scaled to voltages.
                m_FileDescriptor.VerticalGain = StaticHelpers.GetDoubleFromByte(bytArr,
                    m_FileDescriptor.OffsetToVerticalGain, m_LittleEndian) * m_FileDescriptor.YVerticalDivison;

                m_FileDescriptor.YMult =  m_FileDescriptor.VerticalGain;

                m_FileDescriptor.YOffset = StaticHelpers.GetDoubleFromByte(bytArr,
                    m_FileDescriptor.OffsetToVertOffset, m_LittleEndian);
                
                // For files with > 1 Fast Acq frame, the voltage values are already normalized.
                // Because FastAcq frames can have different scaling, the WFM reader can't use the data in .YMult and .YOff.
                // We don't need to do the the extra normalization and give the wrong results!
                if (m_FileDescriptor.WfmType != 3)
                {
                    // For types 1 and 2 the offset is turned from volts into raw units by dividing
                    // by the gain and YVerticalDivison; type 3 keeps the stored value.
                    m_FileDescriptor.YOffset = m_FileDescriptor.YOffset / (m_FileDescriptor.VerticalGain * m_FileDescriptor.YVerticalDivison);
                }

                m_FileDescriptor.RecordLength = StaticHelpers.GetInt32FromByteArray(bytArr,
                    m_FileDescriptor.OffsetToRecordLength, m_LittleEndian);

                //  ====================================================================================
                //  Auto adjust the waveform size if the file size doesn't correspond to the header data
                //  This is necessary for example if the acquisition was started after saving a FastAcq waveform
                long fileLength = m_FileReader.BaseStream.Length;
                // Rejects a header whose sample size is zero or negative, whose curve start lies
                // outside the file, or whose record length is negative, before any of them is used
                // as a divisor or size.
                if (m_FileDescriptor.NumberOfBytesPerSample <= 0
                    || m_FileDescriptor.CurveBufferStartLocation < 0
                    || m_FileDescriptor.CurveBufferStartLocation > fileLength
                    || m_FileDescriptor.RecordLength < 0)
                {
                    return false;
                }
                // When the header claims more data than the file holds, the record length is cut
                // to what fits after the curve start, e.g. a 10000-byte file with data at 800 and
                // 2 bytes per sample gives (10000-800)/2 = 4600 samples.
                if (m_FileDescriptor.RecordLength * m_FileDescriptor.NumberOfBytesPerSample > fileLength)
                {
                    m_FileDescriptor.RecordLength = (((fileLength - m_FileDescriptor.CurveBufferStartLocation) / m_FileDescriptor.NumberOfBytesPerSample));
                }

                // Sets up the first chunk as ChunkLength samples from index 0, shortened to the
                // whole record when the record is smaller.
                ChunkStartIndex = 0;
                ChunkEndIndex = ChunkStartIndex + ChunkLength;
                if (RecordLength < ChunkEndIndex)
                {
                    ChunkEndIndex = RecordLength;
                    ChunkLength = RecordLength;
                }

                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// Reads the first chunk, starting at sample 0, with up to one DataChunkBuffer of samples.
        /// </summary>
        public override bool ReadWaveform()
        {
            ChunkStartIndex = 0;
            return ReadWaveform(ChunkStartIndex, DataChunkBuffer.Length);
        } // ReadWaveform

        public override bool ReadWaveform(long signalIndex)
        {
            return ReadWaveform(signalIndex, DataChunkBuffer.Length);
        } // ReadWaveform

        /// <summary>
        /// Continues from the end of the previous chunk, so repeated calls walk through the record
        /// until ReadWaveform returns false at the end.
        /// </summary>
        public override bool ReadNextChunk()
        {
            return ReadWaveform(ChunkEndIndex, DataChunkBuffer.Length);
        } // ReadWaveform

        /// <summary>
        /// Reads samples starting at readStartIndex into DataChunkBuffer as voltages, then updates
        /// the min/max, high/low and display buffer. Returns false when the file cannot be opened
        /// or the start is past the record end; any exception closes the file and is rethrown.
        /// </summary>
        public override bool ReadWaveform(long readStartIndex, long readLength)
        {
            try
            {
                if (OpenFileForReading() == false)
                {
                    return false;
                }
                RecordLength = m_FileDescriptor.RecordLength;
                FWAppObj.FWHost.StatusMessage = "Reading " + Name + " waveform for processing..";
                // A start at or beyond the record end ends the chunk loop: the file is closed and
                // false is returned without touching the buffers.
                if (readStartIndex >= RecordLength)
                {
                    CloseFile();
                    return false;
                }
                ChunkStartIndex = readStartIndex;
                // Byte position of the first wanted sample: data start plus index times sample
                // size, e.g. start 1000 with 2-byte samples lies 2000 bytes after DataStartOffset.
                long readOffset = m_FileDescriptor.DataStartOffset + 
                    m_FileDescriptor.NumberOfBytesPerSample * ChunkStartIndex;
                double[] yValueArr = DataChunkBuffer;
                m_FileReader.BaseStream.Seek(readOffset, SeekOrigin.Begin);
                if (readLength >= yValueArr.Length)
                {
                    ChunkEndIndex = ChunkStartIndex + yValueArr.Length - 1;
                }
                else
                {
                    ChunkEndIndex = ChunkStartIndex + readLength;
                }
                if (RecordLength < ChunkEndIndex)
                {
                    ChunkEndIndex = RecordLength;
                }
                else
                {
                    ChunkEndIndex = ChunkStartIndex + yValueArr.Length;
                }
                ChunkLength = ChunkEndIndex - ChunkStartIndex;
                long dataLength = ChunkLength;
                long bytesToRead = dataLength * m_FileDescriptor.NumberOfBytesPerSample;
                // ReadBytes may return fewer bytes near the end of the file, so the sample count
                // is recomputed from what actually arrived and dataLength is reduced to it.
                byte[] tmpByteArr = m_FileReader.ReadBytes((int)bytesToRead);
                long samplesRead = m_FileDescriptor.NumberOfBytesPerSample == 2 ? tmpByteArr.Length / 2
                    : m_FileDescriptor.NumberOfBytesPerSample == 4 ? tmpByteArr.Length / 4
                    : tmpByteArr.Length;
                if (dataLength > samplesRead)
                {
                    dataLength = samplesRead;
                }
                double yMult = m_FileDescriptor.YMult;
                double yOffset = m_FileDescriptor.YOffset;
                double tmpVal = 0;
                int tmpIndx = 0;

                if (m_FileDescriptor.NumberOfBytesPerSample == 2)
                {
                    for (long index = 0; index < dataLength; index++)
                    {
                        // Two bytes are combined in the file's byte order, and values of 32768 and
                        // above are moved into the negative range, e.g. bytes FF FE little-endian
                        // give 65279, which becomes 65279-65536 = -257.
                        tmpVal = m_LittleEndian
                            ? (tmpByteArr[tmpIndx] + (tmpByteArr[tmpIndx + 1] << 8))
                            : ((tmpByteArr[tmpIndx] << 8) + tmpByteArr[tmpIndx + 1]);
                        if (tmpVal >= Math.Pow(2, 15)) tmpVal -= Math.Pow(2, 16);
                        // Raw count to voltage: count times YMult plus YOffset, written to the
                        // shared chunk buffer from index 0.
                        yValueArr[index] = tmpVal * yMult + yOffset;
                        tmpIndx += 2;
                    }
                }
                else if (m_FileDescriptor.NumberOfBytesPerSample == 4)
                {
                    for (int index = 0; index < dataLength; index++)
                    {
                        tmpVal = m_LittleEndian
                            ? tmpByteArr[tmpIndx]
                            + (tmpByteArr[tmpIndx + 1] << 8)
                            + (tmpByteArr[tmpIndx + 2] << 16)
                            + (tmpByteArr[tmpIndx + 3] << 24)
                            : (tmpByteArr[tmpIndx] << 24)
                            + (tmpByteArr[tmpIndx + 1] << 16)
                            + (tmpByteArr[tmpIndx + 2] << 8)
                            + tmpByteArr[tmpIndx + 3];
                        if (tmpVal >= Math.Pow(2, 31)) tmpVal -= Math.Pow(2, 32);
                        yValueArr[index] = tmpVal * yMult + yOffset;
                        tmpIndx += 4;
                    }
                }
                else
                {
                    for (long index = 0; index < dataLength; index++)
                    {
                        // Single-byte samples are two's complement: a byte of 200 becomes
                        // -((255-200)+1) = -56, the same as 200-256.
                        tmpVal = (tmpByteArr[index] & 0xff);
                        if (tmpVal >= 128)
                        {
                            tmpVal = -((0xff - tmpVal) + 1);
                        }
                        yValueArr[index] = tmpVal * yMult + yOffset;
                    }
                }


                // The file is closed before the statistics and display work, which use only the
                // in-memory buffer.
                CloseFile();

                bool NeedtoReCalc = false;
                // The first chunk of a record always forces min/max and high/low to be recomputed,
                // even when the update flags are off.
                if (ChunkStartIndex == 0)
                {
                    NeedtoReCalc = true;
                }
                if (UpdateMinMax == true || NeedtoReCalc == true)
                {
                    double max = yValueArr[0];
                    double min = yValueArr[0];
                    for (long index = 0; index < dataLength; index++)
                    {
                        if (min > yValueArr[index])
                        {
                            min = yValueArr[index];
                        }
                        if (max < yValueArr[index])
                        {
                            max = yValueArr[index];
                        }
                    }// for index
                    // MinValue and MaxValue only ever widen across chunks; a NaN value, as before
                    // any data, is replaced by the first result.
                    if (MinValue > min || double.IsNaN(MinValue))
                    {
                        MinValue = min;
                    }
                    if (MaxValue < max || double.IsNaN(MaxValue))
                    {
                        MaxValue = max;
                    }
                } //maxmin

                if (UpdateHighLow == true || NeedtoReCalc == true)
                {
                    CalculateVHighVLow();
                } // HighLows

                if (CreateDisplayBuffer == true)
                {
                    // Samples per max/min pair: twice the record length over the display size,
                    // since each pair takes two slots; e.g. 10000 samples and 1000 slots give 20,
                    // so 500 pairs cover the record.
                    m_PlotChunkLength = (long)(2.0 * RecordLength / DisplayBuffer.Length);
                    double plotStartOffset = 0;
                    long ArrOffset = 0;
                    // When this chunk overlaps the last one plotted, the already plotted samples
                    // are skipped: ArrOffset points past them and plotStartOffset counts what
                    // remains, never less than zero.
                    if (ChunkStartIndex < m_PlotPrevEnd)
                    {
                        plotStartOffset = dataLength - (m_PlotPrevEnd - ChunkStartIndex);
                        ArrOffset = m_PlotPrevEnd - ChunkStartIndex;
                        if (plotStartOffset < 0)
                        {
                            plotStartOffset = 0;
                        }
                    }
                    else
                    {
                        plotStartOffset = dataLength;
                    }
                    if (plotStartOffset > 0)
                    {
                        long processingdataLength2 = 0;
                        // With a leftover partial bucket, the first (m_PlotChunkLength -
                        // m_PlotChunkOffset) samples complete it, and only the rest are split into
                        // whole buckets and a new remainder.
                        if (m_PlotChunkOffset != 0)
                        {
                            processingdataLength2 =
                                (long)(plotStartOffset - (m_PlotChunkLength - m_PlotChunkOffset));
                        }
                        else
                        {
                            processingdataLength2 = (long)plotStartOffset;
                        }
                        long processingdataLength1 = (long)m_PlotChunkLength - m_PlotChunkOffset;
                        // E.g. 95 samples left with 20 per bucket give 4 full buckets and a
                        // remainder of 15, which becomes m_PlotChunkOffset for the next chunk.
                        long processingLoopCount = (long)(processingdataLength2 / m_PlotChunkLength);
                        long processingdataLengthRemain = (long)(processingdataLength2 % m_PlotChunkLength);
                        double tmpYMax = yValueArr[0];
                        double tmpYMin = yValueArr[0];

                        long dataArrIndex = ArrOffset;
                        if (m_PlotChunkOffset != 0)
                        {
                            for (long index = 0; index < processingdataLength1; index++)
                            {
                                if (yValueArr[dataArrIndex] > tmpYMax)
                                {
                                    tmpYMax = yValueArr[dataArrIndex];
                                }
                                if (yValueArr[dataArrIndex] < tmpYMin)
                                {
                                    tmpYMin = yValueArr[dataArrIndex];
                                }
                                dataArrIndex++;
                            }
                            // Pairs are written only while there is room in DisplayBuffer; once it
                            // is full, later samples are dropped from the display.
                            if (m_PlotChunkIndex < DisplayBuffer.Length)
                            {
                                DisplayBuffer[m_PlotChunkIndex++] = tmpYMax;
                                DisplayBuffer[m_PlotChunkIndex++] = tmpYMin;
                            }
                        } // Plot Chunk Offset !=0

                        for (long pLC = 0; pLC < processingLoopCount; pLC++)
                        {
                            // Each bucket starts its max and min from its own first sample;
                            // samples past the end of the chunk buffer are skipped, though the
                            // index still advances.
                            if (dataArrIndex < yValueArr.Length)
                            {
                                tmpYMax = yValueArr[dataArrIndex];
                                tmpYMin = yValueArr[dataArrIndex];
                            }
                            for (int pIndex = 0; pIndex < m_PlotChunkLength; pIndex++)
                            {
                                if (dataArrIndex < yValueArr.Length)
                                {
                                    if (yValueArr[dataArrIndex] > tmpYMax)
                                    {
                                        tmpYMax = yValueArr[dataArrIndex];
                                    }
                                    else
                                    {
                                        if (yValueArr[dataArrIndex] < tmpYMin)
                                        {
                                            tmpYMin = yValueArr[dataArrIndex];
                                        }
                                    }
                                }
                                dataArrIndex++;
                            }// ploodataLength1

                            if (m_PlotChunkIndex >= DisplayBuffer.Length)
                            {
                                break;
                            }
                            DisplayBuffer[m_PlotChunkIndex++] = tmpYMax;
                            DisplayBuffer[m_PlotChunkIndex++] = tmpYMin;
                        }// pLC
                        m_PlotChunkOffset = processingdataLengthRemain;
                        // Records the chunk range just plotted so that the next call can detect
                        // overlap.
                        m_PlotPrevStart = ChunkStartIndex;
                        m_PlotPrevEnd = ChunkEndIndex;
                    }// Create Display Index
                }
            } // try
            catch (Exception ex)
            {
                CloseFile();
                throw ex;
            } // catch ex 
            return true;
        } //  ReadWaveform()
    } // class TekWfmFormat

    /// <summary>
    /// Top-level configuration decoded from the decrypted JSON; the JsonProperty names must match
    /// the keys in the file.
    /// </summary>
    public class AppMetadata
    {
        [Newtonsoft.Json.JsonProperty("ApplicationMode")]
        public AppModule ApplicationMode { get; set; }

        [Newtonsoft.Json.JsonProperty("IsElectron")]
        public bool IsElectron { get; set; }

        // List of applications
        [Newtonsoft.Json.JsonProperty("ApplicationData")]
        public Dictionary<AppModule, AppDetail> ApplicationData { get; set; }
    }

    public class AppDetail
    {
        [Newtonsoft.Json.JsonProperty("FWversion")]
        public string FWVersion { get; set; }
        [Newtonsoft.Json.JsonProperty("BppFWversion")]
        public string BppFWVersion { get; set; }
        [Newtonsoft.Json.JsonProperty("UIVersion")]
        public string UIVersion { get; set; }
        [Newtonsoft.Json.JsonProperty("ELoadandPPSVersion")]
        public double ELoadAndPPSVersion { get; set; }
        [Newtonsoft.Json.JsonProperty("SWVersion")]
        public string SWVersion { get; set; }
        [Newtonsoft.Json.JsonProperty("AppPortNumber")]
        public int AppPortNumber { get; set; }
        [Newtonsoft.Json.JsonProperty("SSBLShortFixtureVersion")]
        public string SSBLShortFixtureVersion { get; set; }
        [Newtonsoft.Json.JsonProperty("Is25WSupported")]
        public bool Is25WSupported { get; set; }
        [Newtonsoft.Json.JsonProperty("ExpectedShortFixtureFWVersion")]
        public double ExpectedShortFixtureFWVersion { get; set; }
        [Newtonsoft.Json.JsonProperty("ApplicationLoc")]
        public string ApplicationLoc { get; set; }
        [Newtonsoft.Json.JsonProperty("AppDataFolder")]
        public string AppDataFolder { get; set; }
        [Newtonsoft.Json.JsonProperty("AppDisplayName")]
        public string AppDisplayName { get; set; }
    }

    // Class to deserialize the JSON format and it contain all configuration settings 
    public class JsonDeserializer
    {
        /// <summary>
        /// Parses the JSON into AppMetadata and accepts only the five AppModule values listed; any
        /// other mode shows an error box and ends the process with exit code 1. Parse failures are
        /// logged and give null.
        /// </summary>
        public AppMetadata DeserializeJson(string json)
        {
            try
            {
                AppMetadata output = Newtonsoft.Json.JsonConvert.DeserializeObject<AppMetadata>(json);

                //For validation of input binary file. User can modify the input binary file, this is task for verify modification by user.
                if (output.ApplicationMode != AppModule.MPP_TPT
                    && output.ApplicationMode != AppModule.MPP_TPR
                    && output.ApplicationMode != AppModule.C3_TPT
                    && output.ApplicationMode != AppModule.C3_TPR
                    && output.ApplicationMode != AppModule.NONE)
                {
                    System.Windows.Forms.MessageBox.Show("Binary Configuration file error.", "Installation Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    Environment.Exit(1);
                    return null;
                }
                return output;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "JsonDeserializer -> DeserializeJson", ex);
                return null;
            }
        }
    }

    public static class StaticJsonHelper
    {
        /// <summary>
        /// Path to the configuration file, fixed to the application base directory when the class
        /// is first used.
        /// </summary>
        private static string exeDirectory = AppDomain.CurrentDomain.BaseDirectory;
        private static string binFilePath = Path.Combine(exeDirectory, "appconfiguration.bin");
        /// <summary>
        /// Will decrypt the binary file
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte[] DecryptData(byte[] data)
        {
            // Decrypts with AES using the key and IV set here and the library's default mode and
            // padding, writing through a CryptoStream into memory; any failure, such as bad
            // padding, is logged and returns null.
            try
            {
                using (var aes = System.Security.Cryptography.Aes.Create())
                {
                    //Decryption key
                    aes.Key = new byte[16]; //16 byte for AES 128
                    aes.IV = new byte[16];
                    using (var outputStream = new MemoryStream())
                    {
                        using (var decryptor = new System.Security.Cryptography.CryptoStream(outputStream, aes.CreateDecryptor(), System.Security.Cryptography.CryptoStreamMode.Write))
                        {
                            // Disposing the CryptoStream at the end of this block flushes the
                            // final padded block, so the output array is only complete after the
                            // inner using closes.
                            decryptor.Write(data, 0, data.Length);
                        }
                        return outputStream.ToArray();
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "StaticJsonHelper -> ReadBinaryFile", ex);
                return null;
            }
        }

        /// <summary>
        /// Read and Odeserialize the binary file for fetching the resource configuration
        /// </summary>
        /// <returns></returns>
        public static AppMetadata ReadBinaryFile()
        {
            // A missing configuration file is fatal: the user is told to reinstall and the process
            // exits with code 1.
            if (File.Exists(binFilePath))
            {
                byte[] packedContent = File.ReadAllBytes(binFilePath);
                byte[] unpackedContent = DecryptData(packedContent);

                // The decrypted bytes are taken as UTF-8 JSON text before deserialisation.
                string jsonContent = System.Text.Encoding.UTF8.GetString(unpackedContent);
                JsonDeserializer jsonDevice = new JsonDeserializer();
                AppMetadata appDetails = jsonDevice.DeserializeJson(jsonContent);

                return appDetails;
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("Binary file not found Installer is having a problem. Please reinstall the application.", "Installation Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                Environment.Exit(1);
                return null;
            }
        }
    }

    /// <summary>
    /// Process-wide status and signal-strength values shared through static members; nothing here
    /// synchronises access.
    /// </summary>
    public static class StatusWindow
    {
        static public double signalStrengthValue
        {
            get
            {
                return _signalStrengthValue;
            }
            set
            {
                _signalStrengthValue = value;
            }
        }

        static public double signalStrengthMeterValue
        {
            get
            {
                return _signalStrengthMeterValue;
            }
            set
            {
                _signalStrengthMeterValue = value;
            }
        }

        public static int RepingTime = 0; // in mS - the delay for resending the RF signal if no signal present

        static public double SignalStrengthVoltage
        {
            get
            {
                return _signalStrengthVoltage;
            }
            set
            {
                _signalStrengthVoltage = value;
            }
        }

        static public string Status
        {
            get
            {
                return _status;
            }
            // Writes are silently dropped while DontOverwritestatus or the timed pause flag is
            // set.
            set
            {
                if (DontOverwritestatus == false)
                {
                    if (pausestatusupdate == false)
                        _status = value;
                }
            }
        }
        static public string TestCurrentstep
        {
            get
            {
                return _testCurrentstep;
            }
            set
            {
                _testCurrentstep = value;
            }
        }
        #region Private Declaration

        private static double _signalStrengthValue = 0;
        private static string _status = "";
        private static string _testCurrentstep = "";
        private static bool pausestatusupdate = false; ///To pause the updation of status message after sending message from BRIVATRA.
        public static double MaxSignalStrengthValue = 0;
        public static double MaxSignalStrengthVoltage = 0;
        public static bool DontOverwritestatus = false; ///To stop updation of the status message without timing condition(strictly needed)
        public static int diffTimeMilliseconds = 0;
        private static double _signalStrengthVoltage = 0;
        private static double _signalStrengthMeterValue = 0;

        #endregion //Private Decelration
        /// <summary>
        /// Resets all values to zero or empty; Status is cleared before the two suppression flags
        /// are reset, so if either flag was set, the old status text stays.
        /// </summary>
        public static void Clearresults()
        {
            signalStrengthValue = 0;
            SignalStrengthVoltage = 0;
            Status = "";
            TestCurrentstep = "";
            MaxSignalStrengthValue = 0;
            MaxSignalStrengthVoltage = 0;
            DontOverwritestatus = false;
            pausestatusupdate = false;
            diffTimeMilliseconds = 0;
            RepingTime = 0;
            signalStrengthMeterValue = 0;
        }

        /// <summary>
        /// Suppresses Status writes for the given time, 5000 ms by default; the one-shot timer
        /// clears the flag on a thread-pool thread. A second call does not stop an earlier timer,
        /// which may lift the pause before the later period ends.
        /// </summary>
        public static void RunTimertoPausestatus(int ipausetime_mS = 5000)
        {
            pausestatusupdate = true;
            System.Timers.Timer timer = new System.Timers.Timer(ipausetime_mS);
            timer.AutoReset = false;
            timer.Elapsed += (s, args) => pausestatusupdate = false;
            timer.Start();
        }

        /// <summary>
        /// Updates the status of teststep measurment.
        /// </summary>
        /// <param name="status"></param>
        public static void UpdateTestStepStatus(string status)
        {
            TestCurrentstep = status;

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, status);
        }
    }

    // This class used to send test summary
    public class TestRunCompletedInfo
    {
        public List<MoiExecutionSummaryInfo> MoisExecuted;

        public string CaptureLocation;

        /// <summary>
        /// The list is created here so that callers can add summaries straight away.
        /// </summary>
        public TestRunCompletedInfo()
        {
            MoisExecuted = new List<MoiExecutionSummaryInfo>();
        }
    }

    // This class used to send test summary
    public class MoiExecutionSummaryInfo
    {
        public QIAppMode Moi;

        /// <summary>
        /// Per-mode result counts: PassCount, FailCount and NECount are separate totals filled in
        /// by the caller.
        /// </summary>
        public int PassCount;

        public int FailCount;

        public int NECount;
    }
}
