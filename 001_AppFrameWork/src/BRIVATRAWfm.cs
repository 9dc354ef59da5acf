using System;
using System.IO;
using System.Collections.Generic;

namespace AppFrameWork
{
    public class BRIVATRAWfm : StreamBaseSignal, ISignal, IStreamSignal
    {

        //Stream related variables
        List<int> ChannelData = null;//For streaming
        bool IsFileBeingRead = false;
        /// <summary>
        /// AddPoints flushes ChannelData to the file as soon as it holds this many samples, so at
        /// most this many ints are buffered between writes.
        /// </summary>
        int m_iChDataLimit = 100000;
        /// <summary>
        /// AddQuantizationData flushes QD_Data once it reaches this many timestamp/value entries.
        /// </summary>
        int m_iQDDataLimit = 500;

        //File Related Variables
        public BRIVATRAWfmHeader m_WfmHeader = null;
        /// <summary>
        /// Running total of samples written across all flushes. TransferSubSampledDataToFile
        /// increments it once per sample and copies it into RecordLength, and CurrentRecordLength
        /// reports it.
        /// </summary>
        long DataCount = 0;
        /// <summary>
        /// Counts doubles, not points: each flushed point adds 2, because a timestamp and a value
        /// are written. TransferQDDataToFile uses it both as the write position (times 8 bytes) and
        /// as the header RecordLength.
        /// </summary>
        long QDDataCount = 0;
        /// <summary>
        /// A negative value means no start time is known yet. AddPoints(int, double) takes the
        /// first timestamp it sees while this is negative, and UpdateAndWriteFileHeader copies it
        /// into the header only while the header's StartTime is still negative.
        /// </summary>
        double m_SignalStartTime = -2;
        double m_SignalStopTime = -2;
        bool logData = false;
        /// <summary>
        /// When true, the constructors skip the host status message and the pause before they
        /// throw.
        /// </summary>
        public bool CalledFromBRIVATRAFormat = false;
        long m_iFilesizelimit = 5000000;
        long StreamLastWriteDataCount = 0;
        /// <summary>
        /// Set through InterpolateSamples. It selects the normalized or the stored record length,
        /// and whether decoded words are copied directly or spread out and interpolated into
        /// DataChunkBuffer.
        /// </summary>
        bool m_InterpolateData = false;
        /// <summary>
        /// Counts every sample handed to either AddPoints overload; the array overload adds its
        /// length argument in one step.
        /// </summary>
        public long m_sampleIndex = 0;

        //Quoratum Related :
        Dictionary<double, QDDetails> m_QDLookup = new Dictionary<double, QDDetails>();
        List<long> QDTimeStampData = new List<long>();
        Tuple<int, long> CurrentQDGroupData = null;
        double m_LastQDTimeStamp = 0;
        double m_QDGroupFirstTimeStamp = 0;
        int m_QDGroupCount = 0;
        /// <summary>
        /// Used by both directions: AddQuantizationData buffers into it, ReadQDData clears and
        /// refills it from the .qd.gwfm file, and GetQDDataFromFile hands out this same instance.
        /// Keys are timestamps, so a duplicate timestamp cannot be stored twice.
        /// </summary>
        Dictionary<double, double> QD_Data = new Dictionary<double, double>();
        /// <summary>
        /// Holds the decoded values of the most recent chunk before they are copied or interpolated
        /// into DataChunkBuffer.
        /// </summary>
        public List<double> ChunkData = null;

        //File Properties
        string m_FileName = "";
        string m_QDFileName = "";
        long dataBufferOffset = 0;

        long m_PlotPrevEnd = 0;
        long m_PlotPrevStart = 0;
        long m_RecordLength = 0;
        long m_SampleRate = 0;

        /// <summary>
        /// Created over m_RawFileStream by OpenFileForReading and set back to null by
        /// CloseReadFile, so the next open builds a new one.
        /// </summary>
        BinaryReader m_FileReader = null;
        /// <summary>
        /// One stream shared by the reader and the writer. The open methods create it only when it
        /// is null, and both close methods close it and set it to null.
        /// </summary>
        FileStream m_RawFileStream = null;

        /// <summary>
        /// Copied from the header in ReadWaveform and written back by UpdateAndWriteFileHeader when
        /// it differs. GetTimeStampForValue uses it as the default lower bound.
        /// </summary>
        public long m_StartTickIndex = 0;
        /// <summary>
        /// The default upper bound in GetTimeStampForValue; it is also written back into the header
        /// on each header update.
        /// </summary>
        public long m_StopTickIndex = 0;
        /// <summary>
        /// UpdateAndWriteFileHeader copies this into the header's ADCsampleRateInTicks, which
        /// getSampleTimestamp and getSampleIndex use for every index/tick conversion.
        /// </summary>
        public double ADCSampleRateTicks = 0; // Number of Ticks after which an ADC sample comes with 10nS clock tick duiration
        double m_ClkTickInterval = 10E-09; //Clock tick time interval in S

        /// <summary>
        /// ReadWaveform sets this to the header's StartTickIndex times 10E-9. On the write side,
        /// AddPoints(int, double) sets it from the first timestamp it receives.
        /// </summary>
        public double SignalStartTime
        {
            get { return m_SignalStartTime; }
        }

        /// <summary>
        /// TransferSubSampledDataToFile sets this to the tick timestamp of the current record
        /// length after each flush. UpdateAndWriteFileHeader stores it in the header only when it
        /// is greater than the stored StopTime.
        /// </summary>
        public double SignalStopTime
        {
            get
            {
                return m_SignalStopTime;
            }
        }
        /// <summary>
        /// Read straight from the parsed or configured header. Every constructor creates the
        /// header, so it is never null here.
        /// </summary>
        public double AdcMultiplyer
        {
            get
            {
                return m_WfmHeader.ADCMultiplyer;
            }
        }
        /// <summary>
        /// Set while a writer is open. OpenFileForReading polls it and waits until it clears, or
        /// gives up and clears it itself.
        /// </summary>
        private bool IsWriteEn = false;
        /// <summary>
        /// The mirror of IsWriteEn: set by OpenFileForReading and cleared by CloseReadFile, even
        /// when closing failed.
        /// </summary>
        private bool IsReadEn = false;


        //plot related variables
        double m_PlotChunkLength;
        long m_PlotChunkIndex = 0;
        long m_PlotChunkOffset = 0;
        /// <summary>
        /// Wraps m_RawFileStream; it exists only between OpenFileForWriting and CloseWriteFile.
        /// </summary>
        System.IO.BinaryWriter m_FileWriter;

        //Decode Related
        bool m_AvgEn = false;
        /// <summary>
        /// Window length of the sliding averages in the Decode12BitSampleData_HsadcAvg variants;
        /// the weighted variant uses its own fixed nine coefficients instead.
        /// </summary>
        int m_AvgPoints = 8;
        /// <summary>
        /// Divided by 1000 before it is compared with the difference of two decoded values in
        /// Decode12BitSampleData_HsadcAvg_WhileIDle, so 50 gives a threshold of 0.05.
        /// </summary>
        int m_AvgThresholdVolt = 50;


        public bool InterpolateSamples
        {
            set
            {
                m_InterpolateData = value;
            }
        }

        /// <summary>
        /// Reports the number of samples written so far by this instance, not the record length
        /// stored in the file header.
        /// </summary>
        public double CurrentRecordLength
        {
            get { return DataCount; }
        }
        /// <summary>
        /// Converts the written-sample count to a tick timestamp, scaling by the sub-sample ratio
        /// first. For example, DataCount 1000, ratio 4, ADCsampleRateInTicks 10 and StartTickIndex
        /// 500 give index 4000 and 4000*10+500 = 40500 ticks.
        /// </summary>
        public double CurrentSampleTimeStamp
        {
            get
            {
                if (m_WfmHeader.subSampleRatio > 1)
                    return getSampleTimestamp(DataCount * m_WfmHeader.subSampleRatio);
                else
                    return getSampleTimestamp(DataCount);
            }
        }

        /// <summary>
        /// Comes from the header, either as set by SetStreamProperties or as parsed from an
        /// existing file.
        /// </summary>
        public double CurrentSampleRate
        {
            get { return m_WfmHeader.ADCsampleRate; }
        }

        public string FileName
        {
            get { return m_FileName; }
        }

        public double Signal_St_time { get; set; }

        /// <summary>
        /// Next write slot in DisplayBuffer. FillDisplayBuffer advances it by two for each min/max
        /// pair, and its value carries over between calls.
        /// </summary>
        int m_DisplayBuffInd = 0;
        /// <summary>
        /// In write mode it opens or creates the file and writes a fresh header with record length
        /// 0. In read mode it opens the file only to check that the header parses. Exceptions
        /// raised inside, including the deliberate FileNotFoundException, are caught and logged, so
        /// the object is still constructed. Afterwards the handle for the chosen direction is
        /// closed.
        /// </summary>
        public BRIVATRAWfm(string fileName, bool isCalledFromBRIVATRAFmt = false, bool openForWriting = false, double sampleIntervel = 1E-06, double triggerPos = 10.0, BRIVATRAWfmType wfmType = BRIVATRAWfmType.ScopeWaveForm)
        {
            try
            {
                m_FileName = fileName;
                ChannelData = new List<int>();
                ChunkData = new List<double>();
                // A starting value only; ReadWaveform replaces it with the header's tick rate
                // times 10E-9.
                SampleRate = 1;
                bool isValidFormat = true;

                UpdateHighLow = true;
                UpdateMinMax = true;
                // The first successful Read12BitADCDataFile builds the min/max display buffer
                // while this is true and then clears it.
                CreateDisplayBuffer = true;
                CalledFromBRIVATRAFormat = isCalledFromBRIVATRAFmt;
                m_WfmHeader = new BRIVATRAWfmHeader();
                // A missing file is accepted only in write mode, because OpenFileForWriting opens
                // with FileMode.OpenOrCreate.
                if (!File.Exists(fileName) && !openForWriting)
                {
                    if (!CalledFromBRIVATRAFormat)
                    {
                        FWAppObj.FWHost.StatusMessage = fileName + "is not a valid WFM Format";
                        // The calling thread blocks for 5000 ms after the status message is posted
                        // and before the exception is thrown.
                        System.Threading.Thread.Sleep(5000);
                    }
                    throw new FileNotFoundException("File Not Found", fileName);
                }
                if (openForWriting)
                {
                    // FileMode.OpenOrCreate does not truncate, so an existing file is reused: its
                    // header is overwritten at offset 0, but bytes past the header stay in place.
                    OpenFileForWriting();
                    m_WfmHeader.FmtVersion = "##BRIVATRA:001##";
                    m_WfmHeader.RecordLength = 0;
                    m_WfmHeader.SampleIntervel = sampleIntervel;
                    m_WfmHeader.TriggerPosition = TriggerPosition;
                    m_WfmHeader.WfmType = wfmType;
                    // The header is serialized once here. UpdateAndWriteFileHeader then merges the
                    // runtime fields, serializes again and writes the result at offset 0.
                    m_WfmHeader.WriteHeaderInBuffer();
                    UpdateAndWriteFileHeader();
                }
                else
                {
                    OpenFileForReading();
                    if (!ReadFileHeader())
                    {
                        if (!CalledFromBRIVATRAFormat)
                        {
                            FWAppObj.FWHost.StatusMessage = fileName + "is not a valid BRIVATRA Format";
                            System.Threading.Thread.Sleep(4000);
                        }
                        throw new InvalidDataException(fileName + "is not a valid BRIVATRA File Format");
                    }
                    // Closing here keeps no handle open between calls; every later read reopens
                    // the file and parses the header again.
                    CloseReadFile();
                }
                if (!isValidFormat)
                {
                    if (!CalledFromBRIVATRAFormat)
                    {
                        FWAppObj.FWHost.StatusMessage = fileName + "is not a valid file Format";
                        System.Threading.Thread.Sleep(4000);
                    }
                    throw new InvalidDataException("Invalid Data Found");
                }


                if (FWAppObj.FWHost.PropertyBag != null)
                {
                }

            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "BRIVATRAWfm->BRIVATRAWfm()" + ex); }
            // Runs after a caught exception too. In write mode CloseWriteFile also checks the
            // empty ChannelData and QD_Data buffers before it closes.
            if (openForWriting)
                CloseWriteFile();
            else
                CloseReadFile();
        }
        /// <summary>
        /// Unlike the other constructor, exceptions are not caught here and reach the caller. The
        /// file is opened only while the header is read.
        /// </summary>
        public BRIVATRAWfm(string fileName, bool openForWriting, BRIVATRAWfmType wfmType)
        {
            // Unlike the other constructor, this one never sets CalledFromBRIVATRAFormat, so the
            // field keeps its default of false.
            m_FileName = fileName;
            ChannelData = new List<int>();
            ChunkData = new List<double>();
            SampleRate = 1;
            bool isValidFormat = true;

            UpdateHighLow = true;
            UpdateMinMax = true;
            CreateDisplayBuffer = true;

            m_WfmHeader = new BRIVATRAWfmHeader();
            if (!File.Exists(fileName) && !openForWriting)
            {
                // The field is still false at this point, so a missing file always posts the
                // message and pauses for 5000 ms before the throw.
                if (!CalledFromBRIVATRAFormat)
                {
                    FWAppObj.FWHost.StatusMessage = fileName + "is not a valid WFM Format";
                    System.Threading.Thread.Sleep(5000);
                }
                throw new FileNotFoundException("File Not Found", fileName);
            }
            if (openForWriting)
            {
                // In write mode only the in-memory header is prepared; nothing is opened or
                // written. The first WriteData opens the file, puts the samples at the header
                // Offset when the file is empty, and then writes this header at offset 0.
                m_WfmHeader.FmtVersion = "##BRIVATRA:001##";
                m_WfmHeader.RecordLength = 0;
                m_WfmHeader.TriggerPosition = TriggerPosition;
                m_WfmHeader.WfmType = wfmType;
                m_WfmHeader.WriteHeaderInBuffer();
            }
            else
            {
                OpenFileForReading();
                // The result is kept before CloseReadFile so that the reader is released even when
                // the header turns out to be invalid.
                bool headerRead = ReadFileHeader();
                CloseReadFile();
                if (!headerRead)
                {
                    if (!CalledFromBRIVATRAFormat)
                    {
                        FWAppObj.FWHost.StatusMessage = fileName + "is not a valid BRIVATRA Format";
                        System.Threading.Thread.Sleep(4000);
                    }
                    throw new InvalidDataException(fileName + "is not a valid BRIVATRA File Format");
                }
            }
            if (!isValidFormat)
            {
                if (!CalledFromBRIVATRAFormat)
                {
                    FWAppObj.FWHost.StatusMessage = fileName + "is not a valid file Format";
                    System.Threading.Thread.Sleep(4000);
                }
                throw new InvalidDataException("Invalid Data Found");
            }
        }
        /// <summary>
        /// Creates an instance with no file name and no ChunkData list; only the streaming buffer,
        /// the display flags and an empty header are prepared, and the display write index starts
        /// at zero.
        /// </summary>
        public BRIVATRAWfm()
        {
            ChannelData = new List<int>();
            UpdateHighLow = true;
            UpdateMinMax = true;
            CreateDisplayBuffer = true;
            CalledFromBRIVATRAFormat = false;
            m_WfmHeader = new BRIVATRAWfmHeader();
            m_DisplayBuffInd = 0;
        }

        #region Read

        /// <summary>
        /// Reads the first chunk, starting at sample 0, with the inherited ChunkLength as the
        /// length.
        /// </summary>
        public override bool ReadWaveform()
        {
            bool retVal = ReadWaveform(0, ChunkLength);
            return retVal;
        }
        /// <summary>
        /// Each call opens the file, parses the header again so that samples appended since the
        /// last call are seen, sets the timing fields from it, seeks to the sample area and decodes
        /// one chunk. Only scope and ADC waveform types are decoded; every other type returns
        /// false. The reader is closed before returning.
        /// </summary>
        public override bool ReadWaveform(long readStartIndex, long readLength)
        {
            bool retVal = false;
            try
            {
                if(!OpenFileForReading())
                {
                    return false;
                }
                ReadFileHeader();

                // Only records longer than DisplayBuffer are trimmed, and only in the parsed
                // m_WfmHeader; the file's own header is not changed.
                if (m_WfmHeader.RecordLength > DisplayBuffer.Length)
                    RoundOffRecordLength();
                
                m_SignalStartTime = m_WfmHeader.StartTickIndex * 10E-9;
                m_StartTickIndex = m_WfmHeader.StartTickIndex;
                m_StopTickIndex = m_WfmHeader.StopTickIndex;
                if (m_InterpolateData)
                {

                    // Both branches set the same SampleRate; they differ only in which record
                    // length becomes RecordLength and in the early range check.
                    SampleRate = m_WfmHeader.ADCsampleRateInTicks * 10E-9;
                    this.RecordLength = m_WfmHeader.RecordLengthNormalized;
                }
                else
                {
                    SampleRate = m_WfmHeader.ADCsampleRateInTicks * 10E-9;
                    this.RecordLength = m_WfmHeader.RecordLength;
                    // Here the start is checked against the normalized length;
                    // Read12BitADCDataFile repeats the check against the length it actually uses.
                    if (readStartIndex >= m_WfmHeader.RecordLengthNormalized)
                    {
                        CloseReadFile();
                        return false;
                    }
                }
                // Positions the reader at the first sample word. Read12BitADCDataFile then seeks
                // again to the exact word it needs.
                m_FileReader.BaseStream.Seek(m_WfmHeader.Offset, SeekOrigin.Begin);
                BRIVATRAWfmType wfmType = m_WfmHeader.WfmType;
                switch (wfmType)
                {
                    case BRIVATRAWfmType.ScopeWaveForm:
                    case BRIVATRAWfmType.AdcWaveForm:
                        retVal = Read12BitADCDataFile(readStartIndex, readLength);
                        break;
                    case BRIVATRAWfmType.SpectrumWaveForm:
                    case BRIVATRAWfmType.CoreWaveForm:
                    default:
                        retVal = false;
                        break;
                }
            }
            catch (Exception ex) { throw ex; }
            CloseReadFile();
            return retVal;
        }
        /// <summary>
        /// Loads a chunk that begins at signalIndex and is as long as the current DataChunkBuffer;
        /// GetSafeData uses this to bring a missed index into memory.
        /// </summary>
        public override bool ReadWaveform(long signalIndex)
        {
            return ReadWaveform(signalIndex, DataChunkBuffer.Length);
        }


        /// <summary>
        /// Builds m_QDLookup by splitting the points of the .qd.gwfm file into groups, starting a
        /// new group whenever a timestamp is 10000 or more past the previous one. For example,
        /// timestamps 20000, 20100 and 40200 give a group of two points starting at 20000 and a
        /// group of one point starting at 40200. Every point is also stored in QD_Data and logged.
        /// </summary>
        private bool ReadQDData()
        {
            bool retVal = false;
            int currGroupSize = 0;
            int currGroupStartOffset = 0;
            double currGroupStartTime = 0, currGroupStopTime = 0, currGrpVal = 0;
            double prevVal = 0,currGrpFirstPointVal =0;
            // OpenFileForReading reuses an open stream, so the main file has to be closed first or
            // the .qd.gwfm name would be ignored.
            CloseReadFile();

            try
            {
                // Everything from the first '.' on is replaced; for example, "run.gwfm" becomes
                // "run.qd.gwfm", and "data/run.1.gwfm" becomes "data/run.qd.gwfm".
                string[] qdFileName = m_FileName.Split('.');
                string newQDFileName = qdFileName[0] + ".qd.gwfm";
                // This is the dictionary AddQuantizationData buffers into, so any points not yet
                // flushed are discarded here.
                QD_Data.Clear();
                if (File.Exists(newQDFileName))
                {
                    OpenFileForReading(newQDFileName);
                    // Parsing the .qd.gwfm header overwrites the shared m_WfmHeader; the reopen
                    // and reparse of the main file at the end restores it.
                    ReadFileHeader();
                    int futureOffset = m_WfmHeader.Offset;
                    m_FileReader.BaseStream.Seek(futureOffset, SeekOrigin.Begin);
                    // RecordLength counts doubles, so the step of 2 reads one timestamp/value pair
                    // per pass, which is RecordLength/2 points in all.
                    for (int ind = 0; ind < m_WfmHeader.RecordLength; ind += 2)
                    {
                        double t = m_FileReader.ReadDouble();
                        // Each stored value is scaled by 2.5/4096 before either the current
                        // formula or the multiplier is applied.
                        double v = (2.5 / 4096) * m_FileReader.ReadDouble();
                        double curr_PntData = 0;
                        if (m_WfmHeader.IscurrentFactor)
                        {
                            curr_PntData = ((v * 2) - 2.5) / m_WfmHeader.ADCMultiplyer;
                        }
                        else
                        {
                            curr_PntData = v* m_WfmHeader.ADCMultiplyer;
                        }
                        // A gap of 10000 or more ends the current group. While prevVal is still 0,
                        // nothing is added and the first group only starts here.
                        if ((t - prevVal) >= 10000)
                        {
                            if (prevVal != 0)
                            {
                                m_QDLookup.Add(currGroupStartTime, new QDDetails(currGroupStartTime, prevVal, currGrpVal, currGrpFirstPointVal, currGroupStartOffset, currGroupSize));
                                currGroupSize = 1;
                            }
                            else
                            {
                                currGroupSize++;
                            }
                            currGroupStartTime = t;
                            currGrpVal = curr_PntData;
                            // The pair just read took 16 bytes (two doubles), so subtracting 16
                            // gives the byte offset of this group's first pair, which GetQDSamples
                            // seeks back to.
                            currGroupStartOffset = (int)(m_FileReader.BaseStream.Position - 16);
                        }
                        else
                        {

                            currGroupSize++;
                        }
                        // Reassigned for every point, so when a group is closed it holds the value
                        // of that group's last point.
                        currGrpFirstPointVal = curr_PntData;
                        prevVal = t;
                        // A repeated timestamp makes Add throw; the catch below then ends the
                        // whole read, leaving the groups built so far.
                        QD_Data.Add(t, curr_PntData);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "QD Decode :" + t.ToString() + "," + curr_PntData.ToString());

                    }
                }
                else
                {
                }

                // Adds the group still open after the last point. When the file is missing, the
                // size stays 0 and m_QDLookup stays empty, so GetValueAtTime calls this method
                // again on its next call.
                if(currGroupSize > 0)
                {
                    m_QDLookup.Add(currGroupStartTime, new QDDetails(currGroupStartTime, prevVal, currGrpVal,currGrpFirstPointVal, currGroupStartOffset, currGroupSize));
                }
            }
            catch (Exception ex)
            {
                retVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "BRIVATRAWfm->ReadQDData()" + ex);
            }

            // Restores the main file's header into m_WfmHeader and leaves the main file open for
            // reading.
            CloseReadFile();
            OpenFileForReading();
            ReadFileHeader();

            return retVal;
        }
        /// <summary>
        /// Reads the words that cover requiredSamplesCount samples from sampleIndex on and decodes
        /// them. The zero-filled array is returned when opening or the range check fails. On
        /// success the decoder's output replaces it, so the returned length follows the decoder
        /// rather than requiredSamplesCount.
        /// </summary>
        private double[] GetSamples(long sampleIndex, long requiredSamplesCount)
        {
            double[] readData = new double[requiredSamplesCount];
            try
            {
                if (!OpenFileForReading())
                {
                    return readData;
                }
                ReadFileHeader();
                long readStartPosition = 0;
                int readLength = 0;
                // Compares against the inherited RecordLength that ReadWaveform last set, not
                // against the header just parsed.
                if (sampleIndex > RecordLength)
                {
                    return readData;
                }
                if (m_InterpolateData)
                {
                    // When interpolating, only every subSampleRatio-th sample is stored: index
                    // 1000 with ratio 4 and a header offset of 512 gives word 250, so byte
                    // 250*2+512 = 1012, and a count of 8 reads 2 words.
                    readLength = (int)(requiredSamplesCount / m_WfmHeader.subSampleRatio);
                    readStartPosition = (sampleIndex / m_WfmHeader.subSampleRatio) * 2 + m_WfmHeader.Offset;
                }
                else
                {
                    readLength = (int)requiredSamplesCount;
                    // Without interpolation each sample is one 2-byte word, so the byte position
                    // is twice the index plus the header Offset.
                    readStartPosition = sampleIndex * 2 + m_WfmHeader.Offset;
                }
                m_FileReader.BaseStream.Seek(readStartPosition, SeekOrigin.Begin);

                List<ushort> dataBuffer = new List<ushort>();
                for (int ind = 0; ind < readLength; ind++)
                {
                    dataBuffer.Add(m_FileReader.ReadUInt16());
                }
                
                readData = Decode12BitSampleData_HsadcAvgWeightedAvg(dataBuffer.ToArray()).ToArray();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "BRIVATRAWfm->GetSamples()" + ex);
            }
            CloseReadFile();
            return readData;
        }
        /// <summary>
        /// Reads exactly the points of one group, seeking to the byte offset ReadQDData recorded
        /// for it and applying the same scaling. It then reopens the main file and parses its
        /// header again, because reading the .qd.gwfm header replaced m_WfmHeader.
        /// </summary>
        private Dictionary<double, double> GetQDSamples(QDDetails qdDetails)
        {
            Dictionary<double, double> quantanizationData = new Dictionary<double, double>();

            // Releases the shared stream so that the .qd.gwfm name passed below is actually
            // opened.
            CloseReadFile();
            try
            {

                string[] fileName = m_FileName.Split('.');
                string newFileName = fileName[0] + ".qd.gwfm";
                if (File.Exists(newFileName))
                {
                    OpenFileForReading(newFileName);
                    ReadFileHeader();
                    int readStartPosition = qdDetails.QDGroupFileOffset;
                    m_FileReader.BaseStream.Seek(readStartPosition, SeekOrigin.Begin);
                    for (int ind = 0; ind < qdDetails.QDGroupSize; ind++)
                    {
                        double t = m_FileReader.ReadDouble();
                        double v = (2.5 / 4096) * m_FileReader.ReadDouble();
                        double curr_PntData = 0;
                        if (m_WfmHeader.IscurrentFactor)
                        {
                            curr_PntData = ((v * 2) - 2.5) / m_WfmHeader.ADCMultiplyer;
                        }
                        else
                        {
                            curr_PntData = v* m_WfmHeader.ADCMultiplyer;
                        }
                        quantanizationData.Add(t, curr_PntData);
                    }

                }
                else
                {
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "BRIVATRAWfm->GetSamples()" + ex);
            }
            CloseReadFile();
            OpenFileForReading();
            ReadFileHeader();
            return quantanizationData;
        }
        /// <summary>
        /// Expects the reader to be open and the header parsed, as ReadWaveform arranges. The
        /// requested range is clamped to the record: with a limit of 10000, a start of 9500 and a
        /// length of 1000, only 500 samples are read.
        /// </summary>
        private bool Read12BitADCDataFile(long readStartIndex, long readLength)
        {
            try
            {
                ChunkData.Clear();
                // A fresh zero-filled buffer on every read; InterpolateChunkDataBuffer treats a
                // slot holding 0 as not yet filled.
                DataChunkBuffer = new double[ChunkLength];
                long readStartPosition = 0;
                int length = 0;
                // Both the start and the clamp below use the normalized length when
                // interpolating, and the stored RecordLength otherwise.
                long recordLimit = m_InterpolateData ? m_WfmHeader.RecordLengthNormalized : m_WfmHeader.RecordLength;
                if (readStartIndex >= recordLimit)
                {
                    return false;
                }
                if (recordLimit < (readStartIndex + readLength))
                {
                    readLength = recordLimit - readStartIndex;
                }
                // Catches a negative length passed in by the caller.
                if (readLength < 0)
                    return false;

                if (m_InterpolateData)
                {
                    // Converts sample counts to stored-word counts, as in GetSamples: 1000 samples
                    // at ratio 4 are 250 words.
                    length = (int)(readLength / m_WfmHeader.subSampleRatio);
                    readStartPosition = (readStartIndex / m_WfmHeader.subSampleRatio) * 2 + m_WfmHeader.Offset;

                }
                else
                {
                    length = (int)readLength;
                    readStartPosition = readStartIndex * 2 + m_WfmHeader.Offset;

                }
                m_FileReader.BaseStream.Seek(readStartPosition, SeekOrigin.Begin);

                List<ushort> dataBuffer = new List<ushort>();
                // The loop reads exactly length words.
                for (int index = 0; index < length; index++)
                {
                    dataBuffer.Add(m_FileReader.ReadUInt16());
                }
                ChunkData = Decode12BitSampleData_HsadcAvgWeightedAvg(dataBuffer.ToArray());
                // Decoded values go to DataChunkBuffer from slot 0, so slot = sample index -
                // ChunkStartIndex, which GetSafeData relies on.
                if (!m_InterpolateData)
                {
                    for (int index = 0; index < ChunkData.Count; index++)
                    {
                        DataChunkBuffer[index] = ChunkData[index];
                    }
                }
                else
                {
                    InterpolateData(ChunkData);
                }
                // Start and end are in sample indices (normalized ones when interpolating), and
                // the end uses the clamped length; GetSafeData uses them to decide whether an
                // index is already in memory.
                ChunkStartIndex = readStartIndex;
                ChunkEndIndex = readStartIndex + readLength;
                // UpdateDisplayBuffer rereads the whole record from the start and moves the
                // reader. It runs after this chunk has been decoded, so the chunk is not affected.
                if (CreateDisplayBuffer)
                {
                    UpdateDisplayBuffer();
                    CreateDisplayBuffer = false;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "BRIVATRAWfm->Read12BitADCDataFile()" + ex);
                return false;
            }

            return true;
        }
        /// <summary>
        /// Only channel 40 is smoothed; every other channel goes to the plain decoder. Each output
        /// is the weighted average of the nine values before the current one, with weights summing
        /// to 6.4. The output therefore holds rawData.Length - 9 values. Fewer than nine words make
        /// the first loop throw, and the empty list is returned.
        /// </summary>
        private List<double> Decode12BitSampleData_HsadcAvgWeightedAvg(ushort[] rawData)
        {
            List<double> adcData = new List<double>();
            try
            {

                if (m_WfmHeader.ChannelNumber != 40)
                {
                    return Decode12BitSampleData(rawData);
                }
                // The window is symmetric. For example, a single 1.0 in the middle slot and zeros
                // elsewhere average to 1/6.4 = 0.15625.
                List<double> coeffs = new List<double>() { 0.4, 0.6, 0.8, 0.9, 1, 0.9, 0.8, 0.6, 0.4 };
                double totalWt = 0;
                for (int index = 0; index < coeffs.Count; index++)
                {
                    totalWt += coeffs[index];
                }


                double currVal = 0;
                List<double> prevBuff = new List<double>();
                for (int index = 0; index < coeffs.Count; index++)
                {
                    if (m_WfmHeader.IscurrentFactor)
                    {
                        currVal = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(m_WfmHeader.ChannelNumber, rawData[index]);
                    }
                    else
                    {
                        // Unless the current factor is set, the cable compensation is added to the
                        // raw word before decoding, and the (int) cast drops any fraction of the
                        // sum.
                        currVal = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(m_WfmHeader.ChannelNumber, (int)(rawData[index] + m_WfmHeader.CableComponsation));
                    }
                    prevBuff.Add(currVal);
                }
                // The average is taken before the current value enters the window, so output k
                // covers decoded values k to k+8 and the value at k+9 is only queued.
                for (int index = coeffs.Count; index < rawData.Length; index++)
                {
                    if (m_WfmHeader.IscurrentFactor)
                    {
                        currVal = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(m_WfmHeader.ChannelNumber, rawData[index]);
                    }
                    else
                    {
                        currVal = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(m_WfmHeader.ChannelNumber, (int)(rawData[index] + m_WfmHeader.CableComponsation));
                    }
                    double avg = 0;
                    for (int x = 0; x < coeffs.Count; x++)
                    {
                        avg += prevBuff[x] * coeffs[x];

                    }
                    // Dropping the oldest value and appending the newest keeps the window at
                    // exactly nine entries.
                    prevBuff.RemoveAt(0);
                    prevBuff.Add(currVal);
                    adcData.Add(avg / totalWt);
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "BRIVATRAWfm -> Decode12BitSampleData_HsadcAvg()" + ex); }
            return adcData;
        }
        /// <summary>
        /// A plain moving average of m_AvgPoints values, with one output per input word. The window
        /// is first filled with the first m_AvgPoints decoded values. In the loop the value leaving
        /// the window is the one just appended, so for 8 points the first 8 outputs all equal the
        /// mean of values 0 to 7; from index 8 on the window is values i-7 to i.
        /// </summary>
        private List<double> Decode12BitSampleData_HsadcAvg(ushort[] rawData)
        {
            List<double> adcData = new List<double>();
            try
            {
                int avgPoints = m_AvgPoints;

                double currVal = 0;
                double avg = 0;
                List<double> currAvgQueue = new List<double>();
                for (int index = 0; index < avgPoints; index++)
                {
                    if (m_WfmHeader.IscurrentFactor)
                    {
                        currVal = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(m_WfmHeader.ChannelNumber, rawData[index]);
                    }
                    else
                    {
                        currVal = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(m_WfmHeader.ChannelNumber, (int)(rawData[index] + m_WfmHeader.CableComponsation));
                    }
                    currAvgQueue.Add(currVal);
                    avg += currVal;
                }
                for (int index = 0; index < rawData.Length; index++)
                {
                    int currRawData = rawData[index];
                    double currADCVal = 0;
                    if (m_WfmHeader.IscurrentFactor)
                    {
                        currADCVal = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(m_WfmHeader.ChannelNumber, currRawData);
                    }
                    else
                    {
                        currADCVal = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(m_WfmHeader.ChannelNumber, (int)(currRawData + m_WfmHeader.CableComponsation));
                    }
                    // Keeps a running sum instead of re-adding the window: the oldest value is
                    // subtracted and the current one added.
                    avg = avg - currAvgQueue[0] + currADCVal;
                    double finalAvg = avg / avgPoints;
                    adcData.Add(finalAvg);
                    currAvgQueue.RemoveAt(0);
                    currAvgQueue.Add(currADCVal);
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "BRIVATRAWfm -> Decode12BitSampleData_HsadcAvg()" + ex); }
            return adcData;
        }
        /// <summary>
        /// Decodes without cable compensation and compares each value with the value m_AvgPoints
        /// words later. A difference larger than the threshold emits the unaveraged value and
        /// empties the window. Otherwise the window is refilled when empty or slid forward by one.
        /// The loop stops m_AvgPoints + 2 words before the end, so 100 words with 8 points give 90
        /// outputs.
        /// </summary>
        private List<double> Decode12BitSampleData_HsadcAvg_WhileIDle(ushort[] rawData)
        {
            List<double> adcData = new List<double>();
            try
            {
                int avgPoints = m_AvgPoints;
                double currVal = 0;
                double avg = 0;
                double avgTrhshold = m_AvgThresholdVolt / 1000.0;
                List<double> currAvgQueue = new List<double>();
                for (int index = 0; index < rawData.Length - avgPoints - 2; index++)
                {
                    int currRawData = rawData[index];
                    int nxtRawData = rawData[index + avgPoints];
                    double currADCVal = 0;
                    double nxtADCVal = 0;
                    currADCVal = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(m_WfmHeader.ChannelNumber, currRawData);
                    nxtADCVal = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(m_WfmHeader.ChannelNumber, nxtRawData);

                    if (Math.Abs(nxtADCVal - currADCVal) > avgTrhshold)
                    {
                        adcData.Add(currADCVal);
                        currAvgQueue.Clear();
                        continue;
                    }
                    // An empty window (at the start, or after a jump) is rebuilt from the
                    // m_AvgPoints values beginning at the current index.
                    if (currAvgQueue.Count <= 0)
                    {
                        avg = 0;
                        for (int x = 0; x < avgPoints; x++)
                        {
                            currVal = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(m_WfmHeader.ChannelNumber, rawData[index + x]);
                            currAvgQueue.Add(currVal);
                            avg += currVal;
                        }
                        double finalAvg = avg / avgPoints;
                        adcData.Add(finalAvg);
                    }
                    else
                    {
                        avg = avg - currAvgQueue[0] + nxtADCVal;
                        double finalAvg = avg / avgPoints;

                        adcData.Add(finalAvg);

                        currAvgQueue.RemoveAt(0);
                        currAvgQueue.Add(nxtADCVal);

                    }
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "BRIVATRAWfm -> Decode12BitSampleData_HsadcAvg_WhileIDle()" + ex); }
            return adcData;
        }


        /// <summary>
        /// Values strictly between 0.1 and 1.0 are emitted unaveraged and empty the window; values
        /// outside that band go through an m_AvgPoints sliding average that is rebuilt whenever it
        /// is empty. Like the idle variant, it stops m_AvgPoints + 2 words before the end and
        /// applies no cable compensation.
        /// </summary>
        private List<double> Decode12BitSampleData_HsadcAvg_Btw80p20p(ushort[] rawData)
        {
            List<double> adcData = new List<double>();
            try
            {
                int avgPoints = m_AvgPoints;
                double currVal = 0;
                double avg = 0;
                List<double> currAvgQueue = new List<double>();
                double minThreshold = 0.1;
                double maxThreshold = 1.0;
                for (int index = 0; index < rawData.Length - avgPoints - 2; index++)
                {
                    int currRawData = rawData[index];
                    double currADCVal = 0;
                    currADCVal = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(m_WfmHeader.ChannelNumber, currRawData);


                    // Both bounds are exclusive, so exactly 0.1 or 1.0 is averaged rather than
                    // passed through.
                    if (currADCVal > minThreshold && currADCVal < maxThreshold)
                    {
                        adcData.Add(currADCVal);
                        currAvgQueue.Clear();
                        continue;
                    }
                    if (currAvgQueue.Count <= 0)
                    {
                        avg = 0;
                        for (int x = 0; x < avgPoints; x++)
                        {
                            currVal = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(m_WfmHeader.ChannelNumber, rawData[index + x]);
                            currAvgQueue.Add(currVal);
                            avg += currVal;
                        }
                        double finalAvg = avg / avgPoints;
                        adcData.Add(finalAvg);
                    }
                    else
                    {
                        avg = avg - currAvgQueue[0] + currADCVal;
                        double finalAvg = avg / avgPoints;

                        adcData.Add(finalAvg);
                        currAvgQueue.RemoveAt(0);
                        currAvgQueue.Add(currADCVal);

                    }

                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "BRIVATRAWfm -> Decode12BitSampleData_HsadcAvg_Btw80p20p()" + ex); }
            return adcData;
        }


        /// <summary>
        /// One decoded value per raw word, in the same order. Without the current factor the
        /// compensation is added first and truncated, so raw 2000 plus 3.7 decodes as 2003.
        /// </summary>
        private List<double> Decode12BitSampleData(ushort[] rawData)
        {
            List<double> adcData = new List<double>();
            try
            {
                for (int ind = 0; ind < rawData.Length; ind++)
                {
                    int currRawData = rawData[ind];
                    if (m_WfmHeader.IscurrentFactor)
                    {
                        double currVal = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(m_WfmHeader.ChannelNumber, currRawData);
                        adcData.Add(currVal);
                    }
                    else
                    {
                        double currVal = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(m_WfmHeader.ChannelNumber, (int)(currRawData + m_WfmHeader.CableComponsation));
                        adcData.Add(currVal);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "BRIVATRAWfm->get12BitSampleData()" + ex);
            }
            return adcData;
        }
        #endregion

        #region write
        /// <summary>
        /// Appends the words at the current end of the file, or at the header Offset when the file
        /// is still empty, then rewrites the header at offset 0 and closes the writer. The
        /// sampleIntervel, triggerPosition and dataStartIndex arguments are not read.
        /// </summary>
        public bool WriteData(ushort[] data, double sampleIntervel, double triggerPosition, long dataStartIndex = -1)
        {
            try
            {
                if(!OpenFileForWriting())
                {

                }
                // A length of 0 means nothing has been written yet, not even a header. For
                // example, with an Offset of 512 the first word then goes to byte 512 and the
                // header fills bytes before it.
                long dataStartOffset = m_FileWriter.BaseStream.Length;
                if (dataStartOffset == 0)
                    dataStartOffset = m_WfmHeader.Offset;
                m_FileWriter.BaseStream.Seek(dataStartOffset, SeekOrigin.Begin);
                for (int index = 0; index < data.Length; index++)
                {
                    m_FileWriter.Write(data[index]);
                }
                m_FileWriter.BaseStream.Seek(0, SeekOrigin.Begin);
                // The header is rewritten after every append so that the RecordLength on disk
                // covers the words just written.
                UpdateAndWriteFileHeader();
                if (logData)
                {
                    // The expected size is two bytes per sample plus the header Offset; a mismatch
                    // is marked "False:" in the log line.
                    long expecteSize = (m_WfmHeader.RecordLength * 2) + m_WfmHeader.Offset;
                    long actualFileSize = m_FileWriter.BaseStream.Length;
                    string stream = "BRIVATRAWfm: write steamer : ";
                    if (expecteSize != actualFileSize)
                        stream += "False: ";
                    stream += "RecLen = " + m_WfmHeader.RecordLength.ToString() + " FileSize = " + actualFileSize.ToString() + " ExpFileSize = " + expecteSize.ToString();
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, stream);

                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "BRIVATRAWfm : WriteData() - ", ex);
            }
            CloseWriteFile();
            return false;
        }

        /// <summary>
        /// Merges the runtime fields into the header and writes it at offset 0; the writer must
        /// already be open. Start time is taken only while the header's is negative, stop time and
        /// record length only when larger, and the tick fields whenever they differ. Returns true
        /// even when writing threw.
        /// </summary>
        private bool UpdateAndWriteFileHeader()
        {
            try
            {
                // A format string that already carries the marker is left as it is; any other
                // string is replaced.
                if (m_WfmHeader.FmtVersion.Contains("##BRIVATRA"))
                {
                }
                else
                {
                    m_WfmHeader.FmtVersion = "##BRIVATRA:001##";
                }
                if (m_WfmHeader.StartTime < 0)
                {
                    m_WfmHeader.StartTime = m_SignalStartTime;
                }
                if (m_WfmHeader.StopTime < m_SignalStopTime)
                {
                    m_WfmHeader.StopTime = m_SignalStopTime;
                }
                // Compares with the inherited RecordLength, so a header RecordLength set higher
                // beforehand, as TransferQDDataToFile does, is kept. The normalized length is the
                // stored length times the ratio, for example 3000 * 4 = 12000.
                if (m_WfmHeader.RecordLength < RecordLength)
                {
                    m_WfmHeader.RecordLength = RecordLength;
                    m_WfmHeader.RecordLengthNormalized = RecordLength*m_WfmHeader.subSampleRatio;
                }
                if (m_WfmHeader.ADCsampleRateInTicks != ADCSampleRateTicks)
                {
                    m_WfmHeader.ADCsampleRateInTicks = ADCSampleRateTicks;
                }
                if(m_WfmHeader.StopTickIndex != m_StopTickIndex)
                {
                    m_WfmHeader.StopTickIndex = m_StopTickIndex;
                }
                if(m_WfmHeader.StartTickIndex != m_StartTickIndex)
                {
                    m_WfmHeader.StartTickIndex = m_StartTickIndex;
                }
                // The header is serialized to m_HeaderBuffer before writing, so the bytes on disk
                // include the values merged above.
                m_WfmHeader.WriteHeaderInBuffer();
                m_FileWriter.Seek(0, SeekOrigin.Begin);
                m_FileWriter.Write(m_WfmHeader.m_HeaderBuffer);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "BRIVATRAWfm : UpdateAndWriteFileHeader() - ", ex);
            }

            return true;
        }
        #endregion

        #region Common
        /// <summary>
        /// Reads the header length as a 2-byte integer at byte 27 (BitConverter.ToInt16 uses the
        /// machine's byte order), then reads that many bytes from offset 0 and parses them into the
        /// shared m_WfmHeader. The reader must be open. Returns true unless a read throws, and the
        /// exception reaches the caller.
        /// </summary>
        private bool ReadFileHeader()
        {
            bool retVal = true;
            m_FileReader.BaseStream.Seek(27, SeekOrigin.Begin);
            byte[] lenBytes = m_FileReader.ReadBytes(2);
            int hdrLen = BitConverter.ToInt16(lenBytes, 0);
            m_FileReader.BaseStream.Seek(0, SeekOrigin.Begin);
            byte[] header = m_FileReader.ReadBytes(hdrLen);
            m_WfmHeader.ParseHeader(header);
            return retVal;
        }
        /// <summary>
        /// Moves the buffered samples into the file: each int becomes a ushort, DataCount and
        /// RecordLength grow, and the stop time moves to the new end. The (ushort) cast keeps only
        /// the low 16 bits in an unchecked context, so 70000 is written as 4464.
        /// </summary>
        private bool TransferSubSampledDataToFile()
        {
            bool retVal = true;
            List<ushort> subSampledData = new List<ushort>();
            try
            {
                for (int index = 0; index < ChannelData.Count; index++)
                {
                    ushort data = (ushort)ChannelData[index];
                    subSampledData.Add(data);
                    DataCount++;

                }
                RecordLength = DataCount;
                m_SignalStopTime = getSampleTimestamp(RecordLength);
                // ChannelData is cleared before WriteData. WriteData ends with CloseWriteFile,
                // which calls this method again while ChannelData is not empty, so clearing first
                // stops the two from calling each other again.
                ChannelData.Clear();
                WriteData(subSampledData.ToArray(), 0, 0, -1);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "BRIVATRA WFM File :" + m_FileName + " Current Record Length :" + m_WfmHeader.RecordLength.ToString() + " Current Stop Time:" + m_WfmHeader.StopTime.ToString());
            }
            catch (Exception ex)
            {
                retVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "BRIVATRAWfm->TransferSubSampledDataToFile()" + ex);
            }
            return retVal;
        }
        /// <summary>
        /// Appends the buffered pairs at byte QDDataCount*8 + Offset, two doubles per point, then
        /// stores the double count as RecordLength and rewrites the header. For example, 1000
        /// doubles already written with an Offset of 512 put the next pair at byte 8512.
        /// </summary>
        private void TransferQDDataToFile()
        {
            try
            {
                if (!OpenFileForWriting())
                {

                }


                int readStartPosition = (int)(QDDataCount * 8 + this.m_WfmHeader.Offset);
                m_FileWriter.BaseStream.Seek(readStartPosition, SeekOrigin.Begin);
                // Pairs are written in the dictionary's enumeration order, timestamp first, then
                // value.
                foreach (double timeStamp in QD_Data.Keys)
                {
                    m_FileWriter.Write((double)timeStamp);
                    m_FileWriter.Write((double)QD_Data[timeStamp]);
                    QDDataCount += 2;
                }
                m_WfmHeader.RecordLength = QDDataCount;
                UpdateAndWriteFileHeader();
                // Clearing before CloseWriteFile keeps that method from calling this one again.
                QD_Data.Clear();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "BRIVATRAWfm->TransferQDDataToFile()" + ex);
            }
            CloseWriteFile();
        }
        /// <summary>
        /// Hands out the QD_Data instance itself, not a copy and not a fresh read, so changes a
        /// caller makes show up in the buffer.
        /// </summary>
        private Dictionary<double, double> GetQDDataFromFile()
        {
            Dictionary<double, double> retVal = new Dictionary<double, double>();
            try
            {
                retVal = QD_Data;

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "BRIVATRAWfm->GetQDDataFromFile()" + ex);
            }
            return retVal;
        }
        /// <summary>
        /// Closes the reader, then the stream, and sets both to null so that the next
        /// OpenFileForReading creates new ones, possibly for a different file. Closing an
        /// already-closed FileStream has no effect.
        /// </summary>
        public bool CloseReadFile()
        {
            bool retVal = true;
            try
            {
                if (m_FileReader != null)
                {
                    m_FileReader.Close();
                    m_FileReader = null;
                }

                if (m_RawFileStream != null)
                {
                    m_RawFileStream.Close();
                    m_RawFileStream = null;
                }

            }
            catch (Exception ex)
            {
                retVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "BRIVATRAWfm->CloseFile()" + ex);
            }
            IsReadEn = false;
            return retVal;
        }
        /// <summary>
        /// Pending buffers are flushed first, because the Transfer methods need the writer. Each of
        /// them reopens the writer and calls this method, and they clear their buffer before doing
        /// so. The writer is then flushed and closed, and the stream closed, both fields are set to
        /// null, and IsWriteEn is cleared.
        /// </summary>
        public bool CloseWriteFile()
        {
            bool retVal = true;
            try
            {

                // Pending samples must reach the file before the stream closes, or they would stay
                // only in memory.
                if (ChannelData.Count > 0)
                    TransferSubSampledDataToFile();
                if (QD_Data.Count > 0)
                    TransferQDDataToFile();


                if (m_FileWriter != null)
                {
                    m_FileWriter.Flush();
                    m_FileWriter.Close();
                    m_FileWriter = null;
                }

                if (m_RawFileStream != null)
                {
                    m_RawFileStream.Close();
                    m_RawFileStream = null;
                }

            }
            catch (Exception ex)
            {
                retVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "BRIVATRAWfm->CloseWriteFile()" + ex);
            }
            IsWriteEn = false;
            return retVal;
        }
        /// <summary>
        /// Waits for an open writer by polling every 10 ms. After 50000 polls (about 500 s) it
        /// clears IsWriteEn and carries on. An empty name means the main file. FileShare.ReadWrite
        /// lets other handles keep writing while this one reads. Exceptions are rethrown.
        /// </summary>
        bool OpenFileForReading(string fileName = "")
        {
            try
            {
                int cnt = 0;
                while (IsWriteEn)
                {
                    System.Threading.Thread.Sleep(10);
                    cnt++;
                    if(cnt > 50000)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "OpenFileForReading :: Write Lock Enabled !!");
                        IsWriteEn = false;
                        break;
                    }
                }
                IsFileBeingRead = true;
                string fName = fileName;
                if (fileName == "")
                    fName = this.m_FileName;
                IsReadEn = true;
                // An existing stream is reused, so the fileName argument matters only after the
                // stream has been closed.
                if (m_RawFileStream == null)
                {
                    m_RawFileStream = new System.IO.FileStream(fName, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
                }
                if (m_FileReader == null)
                {
                    m_FileReader = new System.IO.BinaryReader(m_RawFileStream);
                }
            }
            catch (Exception ex) { throw ex; }
            IsFileBeingRead = false;
            return true;
        }
        /// <summary>
        /// Opens the main file with read/write access, first waiting up to 50000 polls of 10 ms for
        /// IsReadEn to clear. FileShare.Read allows other handles to read but not to write. An
        /// existing stream is reused.
        /// </summary>
        bool OpenFileForWriting()
        {
            try
            {
                int cnt = 0;
                while (IsReadEn)
                {
                    System.Threading.Thread.Sleep(10);
                    cnt++;
                    if (cnt > 50000)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "OpenFileForReading :: Read Lock Enabled !!");
                        IsReadEn = false;
                        break;
                    }
                }

                IsWriteEn = true;
                if (m_RawFileStream == null)
                {
                    m_RawFileStream = new System.IO.FileStream(m_FileName, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite,System.IO.FileShare.Read);
                }
                if (m_FileWriter == null)
                {
                    m_FileWriter = new System.IO.BinaryWriter(m_RawFileStream);
                }
            }
            catch (Exception ex) { throw ex; }
            return true;
        }
        /// <summary>
        /// Walks the whole record from the header Offset in ChunkLength-sized pieces, feeding each
        /// to FillDisplayBuffer, which keeps reading from the reader's current position. For 25000
        /// samples in chunks of 10000 it reads 10000, 10000 and 5000. An exact multiple ends with a
        /// zero-length piece, which decodes to nothing and is only logged.
        /// </summary>
        private void UpdateDisplayBuffer()
        {
            try
            {
                m_FileReader.BaseStream.Seek(m_WfmHeader.Offset, SeekOrigin.Begin);
                long recLength = m_WfmHeader.RecordLength;
                int currentChunkSize = (int)ChunkLength;
                int noOfChunks = (int)(recLength / currentChunkSize);
                if (recLength > currentChunkSize)
                {
                    for (int chunkIndex = 0; chunkIndex <= noOfChunks; chunkIndex++)
                    {
                        // Only the last pass shortens the piece to the remainder of the record.
                        if (chunkIndex == noOfChunks)
                            currentChunkSize = (int)(recLength - (currentChunkSize * chunkIndex));
                        FillDisplayBuffer(currentChunkSize, chunkIndex);
                    }
                }
                else
                {
                    FillDisplayBuffer((int)recLength, 0);
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "BRIVATRAWfm->ReadDoubleDataFile()" + ex); }
            // Cleared even when filling failed part-way, so a later read does not rebuild the
            // buffer.
            CreateDisplayBuffer = false;
        }

        void RoundOffRecordLength()
        {
            try
            {
                // Shortens the record by the remainder. An exact multiple
                // is left unchanged; for example 10500 with a display length of 1000 becomes
                // 10000.
                long rem = m_WfmHeader.RecordLength % DisplayBuffer.Length;
                if (rem == 0)
                    return;
                m_WfmHeader.RecordLength -= rem;
                
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "BRIVATRAWfm->RoundOffRecordLength()" + ex); }
        }
        /// <summary>
        /// Decodes one piece of words and reduces it to min/max pairs, one pair per plotRatio
        /// samples, written to DisplayBuffer at m_DisplayBuffInd. The overall MinValue and MaxValue
        /// are reset on the first piece and widened afterwards.
        /// </summary>
        private void FillDisplayBuffer(int chunkSize, int chunkIndex)
        {
            try
            {
                int recLength = chunkSize;

                // The piece is read only when the reader's position plus the piece size is below
                // the stream length; otherwise it is logged and skipped.
                if ((m_FileReader.BaseStream.Position + recLength) < m_FileReader.BaseStream.Length)
                {
                    List<ushort> dataBuffer = new List<ushort>();
                    for (int index = 0; index < recLength; index++)
                    {
                        dataBuffer.Add(m_FileReader.ReadUInt16());
                    }
                    List<double> decodedSamples = Decode12BitSampleData_HsadcAvgWeightedAvg(dataBuffer.ToArray());
                    if (decodedSamples.Count <= 0)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "BRIVATRAWfm->FillDisplayBuffer() : Insuf valid samples");
                        return;
                    }

                    // Each bucket takes two slots, so the ratio is twice the record length over
                    // the buffer length, and never less than 1. For example, 100000 samples and a
                    // 2000-slot buffer give buckets of 100; 500 samples give 1000/2000 = 0, raised
                    // to 1.
                    int plotRatio = Math.Max(1, (2 * (int)m_WfmHeader.RecordLength) / DisplayBuffer.Length);
                    
                    double cPoint = 0;
                    double min = 0, max = 0, currVal = 0;
                    
                    // Seeding from the first decoded value of the first piece keeps the 0
                    // placeholders from leaking into MinValue and MaxValue.
                    if (chunkIndex == 0)
                    {
                        MinValue = decodedSamples[0];
                        MaxValue = decodedSamples[0];
                    }
                    {
                        for (int index=0; index<decodedSamples.Count; index+= plotRatio)
                        {
                            cPoint = decodedSamples[index];
                            min = cPoint;
                            max = cPoint;
                            int cPoint2 = index + plotRatio;
                            // The last bucket of a piece is cut short at the end of the decoded
                            // list; bucket boundaries restart with every piece.
                            if (cPoint2 >= decodedSamples.Count)
                                cPoint2 = decodedSamples.Count;
                            for (int x = index; x < cPoint2; x++)
                            {
                                currVal = decodedSamples[x];
                                min = Math.Min(min, currVal);
                                max = Math.Max(max, currVal);
                            }
                            MinValue = Math.Min(MinValue, min);
                            MaxValue = Math.Max(MaxValue, max);
                            DisplayBuffer[m_DisplayBuffInd++] = min;
                            DisplayBuffer[m_DisplayBuffInd++] = max;
                            // Stops once the buffer is full; later buckets are not plotted.
                            if (m_DisplayBuffInd == DisplayBuffer.Length)
                            {
                                break;
                            }
                        }
                    }
                        
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "BRIVATRAWfm->FillDisplayBuffer() : Insuf file content");
                }

            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "BRIVATRAWfm->FillDisplayBuffer()" + ex); }
        }

        /// <summary>
        /// Places the decoded words at every subSampleRatio-th slot, then fills each gap between
        /// neighbouring placed slots by bisection. With ChunkLength 16 and ratio 4 it fills the
        /// gaps 0–4, 4–8 and 8–12.
        /// </summary>
        private void InterpolateData(List<double> chunkData)
        {
            try
            {
                FillDataBufferWithSubSampleData(chunkData);
                for (int chunkIndex = 0; chunkIndex < ChunkLength - m_WfmHeader.subSampleRatio; chunkIndex += m_WfmHeader.subSampleRatio)
                {
                    InterpolateChunkDataBuffer(chunkIndex, chunkIndex + m_WfmHeader.subSampleRatio);
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "BRIVATRAWfm->InterpolateData()" + ex); }
        }
        /// <summary>
        /// Index to tick: index times ticks per sample, truncated to long, plus the start tick. For
        /// example, index 250 with 4 ticks per sample and a start of 1000 gives 2000.
        /// </summary>
        public long getSampleTimestamp(long index)
        {
            long retVal = (long)(index * m_WfmHeader.ADCsampleRateInTicks) + m_WfmHeader.StartTickIndex;
            return retVal;
        }
        /// <summary>
        /// The inverse of getSampleTimestamp, reduced modulo ChunkLength to a slot in a chunk-sized
        /// buffer. For example, ticks 2000, start 1000 and 4 ticks per sample give sample 250,
        /// which is slot 50 when ChunkLength is 100. Ticks before the start give a negative result,
        /// because C# % keeps the sign.
        /// </summary>
        public long getSampleIndex(long timeStampTicks)
        {
            double drWrt = timeStampTicks - m_WfmHeader.StartTickIndex;
            long nmr = (long)(drWrt / m_WfmHeader.ADCsampleRateInTicks);
            long retVal = nmr % ChunkLength;
            return retVal;
        }

        /// <summary>
        /// Same conversion without the modulo, giving an absolute sample index that may be negative
        /// or past the record; the division result is truncated toward zero.
        /// </summary>
        public long getUnsafeSampleIndex(long timeStampTicks)
        {
            double drWrt = timeStampTicks - m_WfmHeader.StartTickIndex;
            long nmr = (long)(drWrt / m_WfmHeader.ADCsampleRateInTicks);
            return nmr;
        }
        /// <summary>
        /// Straight-line interpolation between two points; when both times are equal it returns
        /// their mean. For example, time 15 between (10, 1.0) and (20, 3.0) gives 1 + 5*2/10 = 2.0.
        /// </summary>
        public static double getInterpolatedValue(double newSampleTime, double previousSampleTime, double nextSampleTime, double previousSampleValue, double nextSampleValue)
        {
            if (nextSampleTime - previousSampleTime == 0)
            {
                return (previousSampleValue + nextSampleValue) / 2;
            }
            else
                return previousSampleValue + ((newSampleTime - previousSampleTime) * (nextSampleValue - previousSampleValue) / (nextSampleTime - previousSampleTime));
        }
        /// <summary>
        /// Fills the slots strictly between startIndex and stopIndex by repeated halving: for 0 and
        /// 4 it fills 2 from 0 and 4, then 3 from 2 and 4, then 1 from 0 and 2. A slot holding
        /// exactly 0 is treated as empty and filled, and any other value is kept. The right half is
        /// done before the left.
        /// </summary>
        private void InterpolateChunkDataBuffer(int startIndex, int stopIndex)
        {
            try
            {
                if ((stopIndex - startIndex) > 1)
                {
                    int midIndex = (startIndex + stopIndex) / 2;

                    if (DataChunkBuffer[midIndex] == 0)
                    {
                        // Ticks grow linearly with the index, so interpolating over tick
                        // timestamps gives the same result as interpolating over slot positions.
                        DataChunkBuffer[midIndex] = getInterpolatedValue(getSampleTimestamp(midIndex), getSampleTimestamp(startIndex), getSampleTimestamp(stopIndex), DataChunkBuffer[startIndex], DataChunkBuffer[stopIndex]);
                    }
                    InterpolateChunkDataBuffer(midIndex, stopIndex);
                    InterpolateChunkDataBuffer(startIndex, midIndex);
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "BRIVATRAWfm->InterpolateDataBuffer()" + ex); }
        }
        /// <summary>
        /// Puts decoded word n at sample n*subSampleRatio, going through ticks and back so the slot
        /// is taken modulo ChunkLength. With ratio 4 and ChunkLength 100, word 30 lands in slot 20.
        /// </summary>
        private void FillDataBufferWithSubSampleData(List<double> subSampleData)
        {
            try
            {
                for (int index = 0; index < subSampleData.Count; index++)
                {
                    DataChunkBuffer[getSampleIndex(getSampleTimestamp(index * m_WfmHeader.subSampleRatio))] = subSampleData[index];
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "BRIVATRAWfm->FillDataBufferWithSubSampleData()" + ex); }
        }
        /// <summary>
        /// The display-buffer version of the placement above, with the caller's ratio and the same
        /// tick round trip modulo ChunkLength.
        /// </summary>
        private void FillDisplayBufferWithSubSampleData(List<double> subSampleData, int displayBufferRatio)
        {
            try
            {
                for (int index = 0; index < subSampleData.Count; index++)
                {
                    DisplayBuffer[getSampleIndex(getSampleTimestamp(index * displayBufferRatio))] = subSampleData[index];
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "BRIVATRAWfm->FillDataBufferWithSubSampleData()" + ex); }
        }

        private void InterpolateDisplayBuffer(int startIndex, int stopIndex)
        {
            try
            {
                if ((stopIndex - startIndex) > 1)
                {
                    int midIndex = (startIndex + stopIndex) / 2;

                    if (DataChunkBuffer[midIndex] == 0)
                    {
                        DisplayBuffer[midIndex] = getInterpolatedValue(getSampleTimestamp(midIndex), getSampleTimestamp(startIndex), getSampleTimestamp(stopIndex), DataChunkBuffer[startIndex], DataChunkBuffer[stopIndex]);
                    }
                    InterpolateChunkDataBuffer(midIndex, stopIndex);
                    InterpolateChunkDataBuffer(startIndex, midIndex);
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "BRIVATRAWfm->InterpolateDataBuffer()" + ex); }
        }

        /// <summary>
        /// Copies each buffered point whose timestamp, truncated to a whole tick, lies in the
        /// half-open range [start, stop) into DataChunkBuffer at that tick's chunk slot.
        /// </summary>
        private void FillDataBufferWithQD(double startTimeStamp, double stopTimeStamp)
        {
            try
            {
                Dictionary<double, double> quantanizationData = GetQDDataFromFile();
                foreach (double timeStamp in quantanizationData.Keys)
                {
                    long currTimestamp = (long)timeStamp;
                    if (currTimestamp >= startTimeStamp && currTimestamp < stopTimeStamp)
                    {
                        DataChunkBuffer[getSampleIndex(currTimestamp)] = quantanizationData[currTimestamp];
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "BRIVATRAWfm->FillDataBufferWithQD()" + ex);
            }
        }
        #endregion

        #region Virtual Fns
        /// <summary>
        /// Stores the stream parameters in the in-memory header and forces the ADC waveform type.
        /// These values reach the file only on the next header write, so this has to run before
        /// samples are flushed.
        /// </summary>
        public bool SetStreamProperties(long streamStartTimeStamp, double ADCsampleRate, int subSampleRatio,
                                        int TimeStampIncrementPerSample, short bitsPerSample, double offset,
                                        double multiplyer, bool IscurrentFactor,
                                        bool InterpolateSamples, int channelNumber)
        {
            bool retVal = false;
            try
            {
                m_WfmHeader.ADCsampleRate = ADCsampleRate;
                m_WfmHeader.subSampleRatio = subSampleRatio;
                m_WfmHeader.TimeStampIncrementPerSample = TimeStampIncrementPerSample;
                m_WfmHeader.BitesPerPoint = bitsPerSample;
                m_WfmHeader.ADCMultiplyer = multiplyer;
                m_WfmHeader.ADCoffetValue = offset;
                m_WfmHeader.WfmType = BRIVATRAWfmType.AdcWaveForm;
                m_WfmHeader.IscurrentFactor = IscurrentFactor;
                m_WfmHeader.ChannelNumber = (short)channelNumber;
            }
             catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "BRIVATRAWfm->SetStreamProperties()" + ex);
            }
            return retVal;

        }

        public bool InitializeStreamer()
        {
            return false;
        }
        /// <summary>
        /// Appends up to length samples, and never more than the array holds. The buffer is flushed
        /// as soon as it reaches m_iChDataLimit, even part-way through the array. Unlike the
        /// single-value overload, it does not record a start time.
        /// </summary>
        public bool AddPoints(int[] data, int length, double startTimeStamp)
        {
            bool retVal = false;
            try
            {
                if (ChannelData != null)
                {
                    m_sampleIndex += length;
                    for (int index = 0; index < length && index < data.Length; index++)
                    {
                        ChannelData.Add(data[index]);
                        if (ChannelData.Count >= m_iChDataLimit)
                        {
                            TransferSubSampledDataToFile();
                        }
                    }
                    retVal = true;
                }
                else
                    retVal = false;
            }
            catch (Exception ex)
            {
                retVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "BRIVATRAWfm->AddPoints()" + ex);
            }
            return retVal;

        }

        /// <summary>
        /// The first call that passes a start time records it. The default of -1 leaves
        /// m_SignalStartTime negative, so a later call can still set it.
        /// </summary>
        public bool AddPoints(int data, double startTimeStamp = -1)
        {
            bool retVal = false;

            try
            {
                if (ChannelData != null)
                {
                    if (m_SignalStartTime < 0)
                    {
                        m_SignalStartTime = startTimeStamp;
                    }
                    ChannelData.Add(data);
                    m_sampleIndex++;

                    if (ChannelData.Count >= m_iChDataLimit)
                    {
                        TransferSubSampledDataToFile();
                    }
                    retVal = true;
                }
                else
                    retVal = false;
            }
            catch (Exception ex)
            {
                retVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "BRIVATRAWfm->AddPoints()" + ex);
            }
            return retVal;

        }
        public bool ResetStream()
        {
            return false;
        }
        /// <summary>
        /// Buffers one point keyed by its timestamp and stores the int as a double. A timestamp
        /// that is already buffered is rejected with false. Reaching m_iQDDataLimit entries flushes
        /// the buffer to the file.
        /// </summary>
        public bool AddQuantizationData(double timeStamp, int data)
        {
            bool retVal = false;
            try
            {
                if (QD_Data != null)
                {
                    if (!QD_Data.ContainsKey(timeStamp))
                    {
                        QD_Data.Add(timeStamp, data);
                        if (QD_Data.Count >= m_iQDDataLimit)
                        {
                            TransferQDDataToFile();
                        }
                        retVal = true;
                    }
                    else
                        retVal = false;
                }
                else
                {
                }
            }
            catch (Exception ex)
            {
                retVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "BRIVATRAWfm->AddQuantizationData()" + ex);
            }
            return retVal;
        }
        /// <summary>
        /// Looks the timestamp up in the quantization groups first, loading them on first use, and
        /// interpolates between the two stored points around it. If no group gives a value, the
        /// result is still -1, and the main file is used instead: the two stored samples around the
        /// timestamp are read and interpolated. Because -1 marks "not found", a stored value of
        /// exactly -1 also falls through to the main file.
        /// </summary>
        public double GetValueAtTime(long timestamp)
        {
            double retVal = -1;
            try
            {
                if (m_QDLookup.Count == 0)
                    ReadQDData();

                foreach (double pointIndex in m_QDLookup.Keys)
                {
                    // Groups were added in file order, so the scan ends at the first group whose
                    // start lies after the timestamp.
                    if (timestamp >= pointIndex)
                    {
                        if (timestamp <= m_QDLookup[pointIndex].QDGroupStopTime)
                        {
                            // Only the matching group's points are read from disk, not the whole
                            // file.
                            Dictionary<double, double> dataPts = GetQDSamples(m_QDLookup[pointIndex]);

                            double prevPointTime = -1;
                            // get value at time point here
                            foreach (double existingDataPtTS in dataPts.Keys)
                            {
                                if (timestamp > prevPointTime && timestamp <= existingDataPtTS)
                                {
                                    // point lies between and we too a point at time
                                    if (timestamp == existingDataPtTS)
                                        retVal = dataPts[existingDataPtTS];
                                    else
                                    {
                                        retVal = getInterpolatedValue(timestamp, prevPointTime, existingDataPtTS, dataPts[prevPointTime], dataPts[existingDataPtTS]);
                                    }
                                    return retVal;
                                }
                                else if (timestamp < prevPointTime)
                                {
                                    break;// this is outer for loop of pointIndex so we need to continue searching for the required point
                                }
                                prevPointTime = existingDataPtTS;
                            }
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                if (retVal == -1)
                {
                    // Fallback example: timestamp 2030, start 1000 and 4 ticks per sample give
                    // sample 257; with ratio 4 it is aligned down to 256, so the value is
                    // interpolated between the samples at ticks 2024 and 2040.
                    long tSampleIndex = getUnsafeSampleIndex(timestamp);
                    long tIndex = tSampleIndex - (tSampleIndex % m_WfmHeader.subSampleRatio);
                    // GetSamples divides the count by the ratio when interpolating, so the count
                    // is scaled up there to read two stored words.
                    double[] interpDataPts = GetSamples(tIndex, m_InterpolateData ? 2 * m_WfmHeader.subSampleRatio : 2);
                    retVal = getInterpolatedValue(timestamp, getSampleTimestamp(tIndex), getSampleTimestamp(tIndex + m_WfmHeader.subSampleRatio), interpDataPts[0], interpDataPts[1]);
                }
            }
            catch (Exception ex)
            {
                retVal = -1;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "BRIVATRAWfm->GetValueAtTime()" + ex);
            }
            return retVal;
        }
        /// <summary>
        /// Base-class hook; it just forwards to GetValueAtTime.
        /// </summary>
        protected override double GetValueAtTick(long timestamp)
        {
            return GetValueAtTime(timestamp);
        }

        /// <summary>
        /// Base-class hook; it just forwards to GetTimeStampForValue.
        /// </summary>
        protected override double GetTimeStampForValueInTicks(long startTime, long stopTime, double sampleValue, bool isPositiveMovement)
        {
            return GetTimeStampForValue(startTime, stopTime, sampleValue, isPositiveMovement);
        }

        /// <summary>
        /// Scans absolute sample indices from startTime up to, but not including, stopTime and
        /// returns the tick of the first sample at or above sampleValue when moving up, or at or
        /// below it when moving down. Negative bounds default to the header's tick range. Samples
        /// equal to -1 are skipped, and -1 is returned when nothing matches.
        /// </summary>
        public double GetTimeStampForValue(long startTime, long stopTime, double sampleValue, bool isPositiveMovement)
        {
            double retVal = -1;
            try
            {
                if (stopTime < 0)
                    stopTime = this.m_StopTickIndex;
                if (startTime < 0)
                    startTime = this.m_StartTickIndex;
                long chunkIndex = getUnsafeSampleIndex(startTime);
                long chunkStopIndex = getUnsafeSampleIndex(stopTime);
                for (long index = chunkIndex; index < chunkStopIndex; index ++)
                {
                    // Each sample goes through GetSafeData, which may reload a chunk from disk as
                    // the scan moves past the one in memory.
                    double val = GetSafeData(index);
                    if (val != -1)
                    {
                        if (isPositiveMovement && sampleValue <= val)
                        {
                            return getSampleTimestamp(index); ;
                        }
                        else if (!isPositiveMovement && sampleValue >= val)
                        {
                            return getSampleTimestamp(index);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                retVal = -1;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "BRIVATRAWfm->GetTimeStampForValue()" + ex);
            }
            return retVal;
        }
        /// <summary>
        /// Returns the sample at an absolute index. An index inside the loaded chunk is read from
        /// DataChunkBuffer, and an index between stored words is interpolated from the nearest
        /// multiples of subSampleRatio. An index outside the chunk loads a new chunk starting at it
        /// and retries. If that load fails, the exception is logged and 0 is returned.
        /// </summary>
        public double GetSafeData(long index)
        {
            try
            {
                if (index >= ChunkStartIndex && index < ChunkEndIndex)
                {
                    if (index % m_WfmHeader.subSampleRatio != 0)
                    {
                        // For example, index 10 with ratio 4 interpolates between indices 8 and
                        // 12, read at slots 8 and 12 when the chunk starts at 0.
                        long prevIndex = index - (index % m_WfmHeader.subSampleRatio);
                        long nextIndex = index + (m_WfmHeader.subSampleRatio - (index % m_WfmHeader.subSampleRatio));
                        long prevChunkIndex = 0;
                        long nextChunkIndex = 0;

                        prevChunkIndex = prevIndex - ChunkStartIndex;
                        nextChunkIndex = nextIndex - ChunkStartIndex;

                        // Keeps the lower neighbour inside the buffer when it falls before the
                        // chunk start.
                        if (prevChunkIndex < 0)
                            prevChunkIndex = 0;
                        double retVal = getInterpolatedValue(index, prevIndex, nextIndex, DataChunkBuffer[prevChunkIndex], DataChunkBuffer[nextChunkIndex]);
                        return retVal;
                    }
                    // Aligned indices read DataChunkBuffer with the same index scale as the
                    // unaligned branch above.
                    return DataChunkBuffer[index - ChunkStartIndex];
                }
                else
                {
                    if (ReadWaveform(index))
                    {
                        // The retry ends after one step, because a successful load starts the
                        // chunk at this index, so the index is then inside it.
                        return GetSafeData(index);
                    }
                    throw new IndexOutOfRangeException("Record Length = " + m_RecordLength.ToString() + " , index =" + index.ToString());
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "BRIVATRAWfm->GetSafeData()" + ex);
            }
            return 0;
        }
        /// <summary>
        /// Scans the samples between the two timestamps (stop excluded) and keeps the smallest and
        /// largest value. When start and stop map to the same index, it still returns true, with
        /// minValue at double.MaxValue and maxValue at double.MinValue. A sample that could not be
        /// loaded counts as 0.
        /// </summary>
        public bool GetMinMaxValues(long startTime, long stopTime, out double minValue, out double maxValue)
        {
            bool retVal = false;
            try
            {
                minValue = double.MaxValue;
                maxValue = double.MinValue;
                // Uses absolute sample indices, like the other range queries.
                long readStartPoint = getUnsafeSampleIndex(startTime);
                long readStopPoint = getUnsafeSampleIndex(stopTime);
                for (long index = readStartPoint; index < readStopPoint; index ++)
                {
                    double value = GetSafeData(index);
                    minValue = Math.Min(minValue, value);
                    maxValue = Math.Max(maxValue, value);
                }
                retVal = true;
            }
            catch (Exception ex)
            {
                minValue = 0;
                maxValue = 0;
                retVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "BRIVATRAWfm->GetMinMaxValues()" + ex);
            }
            return retVal;
        }
        /// <summary>
        /// Sums the samples from start up to, but not including, stop and divides by their count.
        /// For example, four samples summing to 10 give 2.5. Equal indices give 0/0, which for
        /// doubles is NaN rather than an exception, and true is still returned.
        /// </summary>
        public bool GetAverageValue(long startTime, long stopTime, out double avgValue)
        {

            bool retVal = false;
            try
            {
                avgValue = 0;
                long readStartPoint = getUnsafeSampleIndex(startTime);
                long readStopPoint = getUnsafeSampleIndex(stopTime);
                for (long index = readStartPoint; index < readStopPoint; index ++)
                {
                    avgValue += GetSafeData(index);
                }
                avgValue /= (readStopPoint - readStartPoint);
                retVal = true;
            }
            catch (Exception ex)
            {
                avgValue = 0;
                retVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "BRIVATRAWfm->GetAverageValues()" + ex);
            }
            return retVal;
        }
        /// <summary>
        /// Collects each sample strictly between minVlt and maxVlt, keyed by its tick timestamp, in
        /// a SortedDictionary so the points come out in time order. Returns null when the scan
        /// throws.
        /// </summary>
        public SortedDictionary<double, double> GetQDDataBetween(long startTime, long stopTime, double minVlt, double maxVlt)
        {
            SortedDictionary<double, double> points = new SortedDictionary<double, double>();
            try
            {
                long readStartPoint = getUnsafeSampleIndex(startTime);
                long readStopPoint = getUnsafeSampleIndex(stopTime);
                for (long index = readStartPoint; index < readStopPoint; index ++)
                {
                    double val = GetSafeData(index);
                    if (val > minVlt && val < maxVlt)
                    {
                        points.Add(getSampleTimestamp(index), val);
                    }

                }
            }
            catch (Exception ex)
            {
                points = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "BRIVATRAWfm->GetQDDataBetween()" + ex);
            }
            return points;
        }

        #endregion

        public bool ReadWaveFormHW(List<double> data)
        {

            return false;
        }
    }
}
