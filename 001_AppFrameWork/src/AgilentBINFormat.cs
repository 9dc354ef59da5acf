/*
 * Loads one waveform from a binary waveform file into the BaseSignal buffers. The constructor
 * opens the file, checks the file header, walks the waveform headers until it finds a NORMAL one,
 * reads that waveform's data header and closes the file, keeping the header objects for later
 * reads. Each ReadWaveform call reopens the file and seeks to the saved end of the data header
 * plus the requested sample offset. It then reads 4-byte floats into DataChunkBuffer and updates
 * the running min/max. When the record is longer than the buffer, it folds the chunk into max/min
 * pairs in DisplayBuffer, and the m_Plot fields carry that folding across successive chunk reads.
 */
using System;
using System.Linq;
using System.IO;

namespace AppFrameWork
{
    public class AgilentBINFormat : BaseSignal, ISignal
    {
        /// <summary>
        /// These are the fixed char counts of the date, time, frame and label strings in each
        /// waveform header, and ReadWaveformHeader needs them exact to stay aligned with the fields
        /// that follow.
        /// </summary>
        private const int DATE_TIME_STRING_LENGTH = 16;
        private const int FRAME_STRING_LENGTH = 24;
        private const int SIGNAL_STRING_LENGTH = 16;
        /// <summary>
        /// This is the data header of the NORMAL waveform chosen by the constructor, and every
        /// ReadWaveform call uses its EndOfDataHeaderPosition, BufferSize and BytesPerPoint.
        /// </summary>
        private AgilentWaveformDataHeader m_ADataHeader;
        private AgilentFileHeader m_AfileHeader;
        private AgilentWaveformHeader m_AWaveformHeader;
        /// <summary>
        /// When true, the constructor posts no status message and skips the four-second pause on a
        /// bad file, but it still throws.
        /// </summary>
        public bool CalledFromBRIVATRAFormat=false;

        private string m_FileName;

        /// <summary>
        /// The reader and its stream are opened per operation by OpenFileForReading and closed by
        /// CloseFile, so nothing holds the file open between reads.
        /// </summary>
        private BinaryReader m_FileReader;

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


        private FileStream m_RawFileStream;
        #region constructors

        //- three cases to care about here
        //   - there is no file
        //   - the file is not of the agilent bin format
        //   - the file is ok
        public AgilentBINFormat(string fileName, bool isCalledFromBRIVATRAFmt=false)
        {
            // This is set only when a NORMAL waveform is found, and it stays false if every
            // waveform in the file is of another type.
            bool okB = false;
            // With all three flags on, each read refreshes MinValue and MaxValue, recomputes the
            // high and low levels and builds the display buffer.
            UpdateHighLow = true;
            UpdateMinMax = true;
            CreateDisplayBuffer = true;
            CalledFromBRIVATRAFormat = isCalledFromBRIVATRAFmt;
            // A missing file posts a status message, pauses four seconds and throws
            // FileNotFoundException whatever the BRIVATRA flag is.
            if (!File.Exists(fileName))
            {
                FWAppObj.FWHost.StatusMessage = "File Not Found " + fileName;
                System.Threading.Thread.Sleep(4000);
                throw new FileNotFoundException("File Not Found", fileName);
            }
            else
            {
                m_FileName = fileName;
                // On success ReadFileHeader leaves the file open, so the waveform headers can be
                // read straight after it.
                if (!ReadFileHeader())
                {
                    if (!CalledFromBRIVATRAFormat)
                    {
                        FWAppObj.FWHost.StatusMessage = fileName + "is not a valid Agilent Format";
                        System.Threading.Thread.Sleep(4000);
                    }
                    // This throws even when called from the BRIVATRA path; that path only skips the
                    // status message and the pause.
                    throw new InvalidDataException(fileName + "is not a valid Agilent Format");
                }
                else
                {
                    // Waveform headers and data blocks follow each other, so each pass reads a
                    // waveform header, then its data header, and then either stops or skips that
                    // waveform's samples.
                    for (int i = 0; i < m_AfileHeader.NumberOfWaveforms; i++)
                    {
                        if (!ReadWaveformHeader())
                        {
                            if (!CalledFromBRIVATRAFormat)
                            {
                                FWAppObj.FWHost.StatusMessage = fileName + "is not a valid Agilent Format";
                                System.Threading.Thread.Sleep(4000);
                            }
                            throw new InvalidDataException(fileName + "is not a valid Agilent Format");
                        }
                        else
                        {
                            if (m_AWaveformHeader.WaveformType == AgilentWavefromType.NORMAL)
                            {
                                // okB starts as false and is set here, so the check after
                                // the loop fails when no NORMAL waveform is found.
                                okB = true;
                                // ReadDataHeader must run before the trigger calculation, because
                                // it is what sets RecordLength.
                                ReadDataHeader();
                                SampleRate = m_AWaveformHeader.XIncrement;

                                //- calculate the trigger position
                                double Ts = SampleRate * RecordLength;
                                double XOrigin = m_AWaveformHeader.XOrigin;
                                // Worked example: XIncrement 1e-6 s and 1000 samples give Ts 0.001
                                // s, and an XOrigin of -0.0005 s gives (0.001 - 0.0005) / 0.001 *
                                // 100 = 50 percent.
                                TriggerPosition = (Ts + m_AWaveformHeader.XOrigin) / Ts * 100.0;
                                // Stopping here leaves m_ADataHeader describing this waveform for
                                // later reads.
                                break;
                            }
                            else
                            {
                                if (ReadDataHeader())
                                {
                                    // The skip is relative to the current position and moves past
                                    // one buffer.
                                    long skip = m_ADataHeader.BufferSize;
                                    m_FileReader.BaseStream.Seek(skip, SeekOrigin.Current);
                                }
                            }
                        }
                    }
                    // The file is closed on every path that does not throw, and ReadWaveform
                    // reopens it by name.
                    CloseFile();
                    if (!okB)
                    {
                        if (CalledFromBRIVATRAFormat == false)
                        {
                            FWAppObj.FWHost.StatusMessage = fileName + "is not a valid file Format";
                            System.Threading.Thread.Sleep(4000);
                        }
                        throw new InvalidDataException("Invalid Data Found");
                    }
                }
            }
        }
        #endregion
        #region public functions

        /// <summary>
        /// Reads the 12-byte data header (int, short, short, int) at the current position and
        /// records where the samples begin. It returns false on a read error instead of throwing.
        /// </summary>
        public bool ReadDataHeader()
        {
            bool bOk = true;
            try
            {
                m_ADataHeader = new AgilentWaveformDataHeader();
                m_ADataHeader.HeaderSize = m_FileReader.ReadInt32();
                m_ADataHeader.BufferType = m_FileReader.ReadInt16();
                m_ADataHeader.BytesPerPoint = m_FileReader.ReadInt16();
                m_ADataHeader.BufferSize = m_FileReader.ReadInt32();
                // RecordLength then becomes BufferSize over BytesPerPoint; for example, 4000 bytes
                // at 4 bytes per point gives 1000 samples.
                m_ADataHeader.EndOfDataHeaderPosition = m_FileReader.BaseStream.Position;

                //-force this to be the right value
                RecordLength = m_ADataHeader.BufferSize / m_ADataHeader.BytesPerPoint;
            }
            catch (Exception)
            {
                bOk = false;
            }
            return bOk;
        }

        /// <summary>
        /// Continues where the last read stopped: the next chunk starts at the previous
        /// ChunkEndIndex and is up to one buffer long.
        /// </summary>
        public override bool ReadNextChunk()
        {
            return ReadWaveform(ChunkEndIndex, DataChunkBuffer.Length);
        }
        /// <summary>
        /// Read the entire waveform.
        /// </summary>
        /// <returns></returns>
        public override bool ReadWaveform()
        {
            // Resetting the start to zero reads from the first sample for at most one buffer
            // length.
            ChunkStartIndex = 0;
            return ReadWaveform(ChunkStartIndex, DataChunkBuffer.Length);
        }

        /// <summary>
        /// Reads up to one buffer of samples starting at readStartIndex. It returns false when the
        /// start is at or past RecordLength, and any read error closes the file and is rethrown.
        /// </summary>
        public override bool ReadWaveform(long readStartIndex, long readLength)
        {
            try
            {
                if (!OpenFileForReading())
                {
                    return false;
                }

                if (!(readStartIndex < RecordLength))
                {
                    CloseFile();
                    return false;
                }
                // The absolute seek to the saved data position, followed by a relative seek of
                // BytesPerPoint * readStartIndex, lands on the first requested sample; for
                // example, start 250 at 4 bytes per point skips 1000 bytes.
                m_FileReader.BaseStream.Seek(m_ADataHeader.EndOfDataHeaderPosition, SeekOrigin.Begin);
                RecordLength = m_ADataHeader.BufferSize / m_ADataHeader.BytesPerPoint;
                FWAppObj.FWHost.StatusMessage = " Reading " + Name + " waveform for processing..";
                double[] data = DataChunkBuffer;
                long byteOffset = m_ADataHeader.BytesPerPoint * readStartIndex;
                m_FileReader.BaseStream.Seek(byteOffset, SeekOrigin.Current);
                ChunkStartIndex = readStartIndex;
                // Trace with RecordLength 1000, a 400-slot buffer and start 800: the end is first
                // 800 + 399 = 1199, which exceeds 1000 and is clamped to 1000, giving ChunkLength
                // 200. When the first estimate is within RecordLength, the else branch below sets
                // the end to the start plus the full buffer length.
                if (!(readLength < data.Length))
                {
                    ChunkEndIndex = ChunkStartIndex + data.Length - 1L;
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
                    ChunkEndIndex = ChunkStartIndex + data.Length;
                }

                ChunkLength = ChunkEndIndex - ChunkStartIndex;

                // read the waveform data after we have found it
                long numDataPoints = ChunkLength;
                // Min and max are tracked during the read only when at least one of the two update
                // flags is set.
                bool minMaxAlreadySet = false;
                if (UpdateMinMax || UpdateHighLow)
                {
                    minMaxAlreadySet = true;
                }
                // Samples are read as 4-byte floats, and the first one seeds both running
                // extremes.
                double minValue = m_FileReader.ReadSingle();
                double maxValue = minValue;
                data[0] = minValue;
                for (int i = 1; i < numDataPoints; i++)
                {
                    data[i] = m_FileReader.ReadSingle();
                    if (minMaxAlreadySet)
                    {
                        if (data[i] < minValue)
                        {
                            minValue = data[i];
                        }

                        if (data[i] > maxValue)
                        {
                            maxValue = data[i];
                        }
                    }
                }

                // The file is closed before post-processing, so nothing below touches the stream.
                CloseFile();

                //-update the min/max values for convenience
                if (UpdateMinMax)
                {
                    // double.Equals treats NaN as equal to NaN, so this seeds MinValue and
                    // MaxValue while they are still NaN. After that they only widen, which gives
                    // the extremes over all chunks read.
                    if (MinValue.Equals(double.NaN))
                    {
                        MinValue = minValue;
                    }

                    if (MaxValue.Equals(double.NaN))
                    {
                        MaxValue = maxValue;
                    }

                    if (MinValue > minValue)
                    {
                        MinValue = minValue;
                    }

                    if (MaxValue < maxValue)
                    {
                        MaxValue = maxValue;
                    }
                }

                //-its possible that we want to make sure we have the lohi boundaries correct for pir signals
                if (UpdateHighLow)
                {
                    CalculateVHighVLow();
                }

                // loop through data
                // create min max signal for display
                if (CreateDisplayBuffer)
                {
                    // Folding only happens when the record does not fit in one buffer.
                    // m_PlotChunkLength is the number of samples per max/min pair; for example,
                    // RecordLength 100000 and a DisplayBuffer of 2000 give 2 * 100000 / 2000 =
                    // 100.
                    if (RecordLength > DataChunkBuffer.Length)
                    {
                        // Get the number of samples per pixel
                        m_PlotChunkLength = (long)(2 * RecordLength / (double)DisplayBuffer.Length);

                        double numSamplesInChunk = 0;
                        long chunkOffset = 0;
                        // If this chunk overlaps the range already folded, the overlapping samples
                        // are skipped; for example, a previous end of 1000, a start of 900 and 500
                        // points give chunkOffset 100 and 400 new samples.
                        if (ChunkStartIndex < m_PlotPrevEnd)
                        {
                            numSamplesInChunk = numDataPoints - (m_PlotPrevEnd - ChunkStartIndex);
                            chunkOffset = m_PlotPrevEnd - ChunkStartIndex;
                            if (numSamplesInChunk < 0)
                            {
                                numSamplesInChunk = 0;
                            }
                        }
                        else
                        {
                            numSamplesInChunk = numDataPoints;
                        }
                        
                        if (numSamplesInChunk > 0)
                        {
                            // Local Integer to _ store the length of the partial data segment
                            long length = 0;
                            //-already read data rom previous read
                            if (m_PlotChunkOffset != 0)
                            {
                                // When a leftover remains from the previous chunk, the samples
                                // needed to finish that partial pair are taken off before counting
                                // full pairs.
                                length = (long)(numSamplesInChunk - (m_PlotChunkLength - m_PlotChunkOffset));
                            }
                            else
                            {
                                length = (long)(numSamplesInChunk);
                            }

                            long initialDataChunkLength = (long)(m_PlotChunkLength - m_PlotChunkOffset);
                            // Example with 100 samples per pair, no leftover and 250 new samples:
                            // two full pairs are written, and 50 is kept as m_PlotChunkOffset for
                            // the next chunk.
                            long numFullMinMaxLoops = (long)(length / m_PlotChunkLength);
                            long remainderChunk = (long)(length % m_PlotChunkLength);

                            double maxData = data[0];
                            double minData = data[0];

                            //- read in data starting from where we stopped last read
                            long k = chunkOffset;
                            // This first pass reads initialDataChunkLength samples from
                            // chunkOffset and writes one pair, with its extremes seeded from
                            // data[0].
                            if (m_PlotChunkOffset != 0)
                            {
                                for (long j = 0; j < initialDataChunkLength; j++)
                                {
                                    if (data[k] > maxData)
                                    {
                                        maxData = data[k];
                                    }

                                    if (data[k] < minData)
                                    {
                                        minData = data[k];
                                    }

                                    k++;
                                }

                                // Each pair takes two slots, the max first and then the min.
                                if (m_PlotChunkIndex < DisplayBuffer.Length)
                                {
                                    DisplayBuffer[m_PlotChunkIndex++] = maxData;
                                    DisplayBuffer[m_PlotChunkIndex++] = minData;
                                }
                            }

                            //- the loop to save me from having to write a huge number of these.
                            for (long p = 0; p < numFullMinMaxLoops; p++)
                            {
                                // Each full pair restarts its extremes from its own first sample.
                                // Past the end of the data, the inner loop only counts its
                                // iterations without reading.
                                if (k < data.Length)
                                {
                                    maxData = data[k];
                                    minData = data[k];
                                }

                                for (int j = 0; j < m_PlotChunkLength; j++)
                                {
                                    if (k >= data.Length)
                                    {
                                        continue;
                                    }

                                    if (data[k] > maxData)
                                    {
                                        maxData = data[k];
                                    }
                                    else if (data[k] < minData)
                                    {
                                        minData = data[k];
                                    }

                                    k++;
                                }

                                // The pair loop ends as soon as the display buffer is full.
                                if (m_PlotChunkIndex >= DisplayBuffer.Length)
                                {
                                    break;
                                }
                                DisplayBuffer[m_PlotChunkIndex++] = maxData;
                                DisplayBuffer[m_PlotChunkIndex++] = minData;
                            }

                            // The leftover count and the range just folded are kept for the next
                            // call's overlap and partial-pair handling.
                            m_PlotChunkOffset = remainderChunk;
                            m_PlotPrevStart = ChunkStartIndex;
                            m_PlotPrevEnd = ChunkEndIndex;

                            //- I still have the block of read data that is less than the length of what i need to read
                            //-               assessment pt 1:
                            //                 update display analysis to accome for
                            //              (2 samples per pixel*Total Amount of Pixels) < record length
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure closes the file before the exception propagates to the caller.
                CloseFile();
                throw ex;
            }
            return true;
        }

        /// <summary>
        /// Reads one buffer starting at the given sample index.
        /// </summary>
        public override bool ReadWaveform(long signalIndex)
        {
            return ReadWaveform(signalIndex, DataChunkBuffer.Length);
        }

        #endregion
        #region private functions

        /// <summary>
        /// Closes the reader and the stream when a reader exists, and returns true in every case.
        /// </summary>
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
        /// Opens a new read-only stream with ReadWrite sharing, so other handles to the file may
        /// stay open. It returns true or throws; on failure, a created stream is disposed first.
        /// </summary>
        private bool OpenFileForReading()
        {
            try
            {
                m_RawFileStream = new FileStream(m_FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                m_FileReader = new BinaryReader(m_RawFileStream);
            }
            catch (Exception ex)
            {
                m_RawFileStream?.Dispose();
                throw ex;
            }
            return true;
        }

        /// <summary>
        /// Reads the fixed file header: two cookie chars, two version chars, then the 32-bit file
        /// size and waveform count. It returns false, with the file closed, if opening fails, a
        /// read throws or ValidateHeader rejects the values. On success the file stays open.
        /// </summary>
        private bool ReadFileHeader()
        {
            bool okB = true;
            try {
                if (!OpenFileForReading())
                {
                    okB = false;
                }

                if (okB)
                {
                    m_AfileHeader = new AgilentFileHeader();
                    // ReadChar decodes with the reader's default UTF-8 encoding, which takes one
                    // byte for each ASCII character.
                    m_AfileHeader.Cookie[0] = m_FileReader.ReadChar();
                    m_AfileHeader.Cookie[1] = m_FileReader.ReadChar();

                    m_AfileHeader.Version[0] = m_FileReader.ReadChar();
                    m_AfileHeader.Version[1] = m_FileReader.ReadChar();

                    m_AfileHeader.FileSize = m_FileReader.ReadInt32();
                    m_AfileHeader.NumberOfWaveforms = m_FileReader.ReadInt32();

                    if (!m_AfileHeader.ValidateHeader())
                    {
                        CloseFile();
                        okB = false;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG,
                    "ReadFileHeader "+ex.ToString());
                okB = false;
                CloseFile();
            }
            return okB;
        }

        /// <summary>
        /// Reads one waveform header in its fixed field order from the current position and records
        /// where it ends. It returns true whenever it completes, and a short read throws to the
        /// caller.
        /// </summary>
        private bool ReadWaveformHeader()
        {
            bool okB = true;

            if (okB)
            {
                m_AWaveformHeader = new AgilentWaveformHeader();
                m_AWaveformHeader.HeaderSize = m_FileReader.ReadInt32();
                m_AWaveformHeader.WaveformType = (AgilentWavefromType)m_FileReader.ReadInt32();
                m_AWaveformHeader.NWaveformBuffers = m_FileReader.ReadInt32();
                m_AWaveformHeader.Points = m_FileReader.ReadInt32();
                m_AWaveformHeader.Count = m_FileReader.ReadInt32();
                m_AWaveformHeader.XDisplayRange = m_FileReader.ReadSingle();
                m_AWaveformHeader.XDisplayOrigin = m_FileReader.ReadDouble();
                m_AWaveformHeader.XIncrement = m_FileReader.ReadDouble();
                m_AWaveformHeader.XOrigin = m_FileReader.ReadDouble();
                m_AWaveformHeader.XUnits = (AgilentWfmUnits)m_FileReader.ReadInt32();
                m_AWaveformHeader.YUnits = (AgilentWfmUnits)m_FileReader.ReadInt32();
                // Each string is read as a fixed number of chars, including any padding, so the
                // following fields stay aligned.
                m_AWaveformHeader.Date = new string(m_FileReader.ReadChars(DATE_TIME_STRING_LENGTH));
                m_AWaveformHeader.Time = new string(m_FileReader.ReadChars(DATE_TIME_STRING_LENGTH));
                m_AWaveformHeader.Frame = new string(m_FileReader.ReadChars(FRAME_STRING_LENGTH));
                m_AWaveformHeader.WaveformLabel = new string(m_FileReader.ReadChars(SIGNAL_STRING_LENGTH));
                m_AWaveformHeader.TimeTag = m_FileReader.ReadDouble();
                m_AWaveformHeader.SegmentIndex = m_FileReader.ReadUInt32();
                m_AWaveformHeader.EndOfHeaderPosition = m_FileReader.BaseStream.Position;
            }
            return true;
        }
        #endregion
    }
}
