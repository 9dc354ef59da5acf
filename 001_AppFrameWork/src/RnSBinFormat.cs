/*
 * Reads a one-channel waveform stored as little-endian floats, with settings taken from a
 * companion XML file whose name is the same but with ".Wfm.bin" replaced by ".bin". The
 * constructor checks and parses that description through ReadFileHeader and then closes the binary
 * file. Each ReadWaveform call reopens the file, seeks to the requested sample, fills
 * DataChunkBuffer, widens the running minimum and maximum, and closes the file again. For records
 * longer than one chunk, each read also folds its samples into DisplayBuffer as max/min pairs. The
 * m_Plot fields carry an unfinished bin from one call to the next, so chunks are meant to arrive
 * in increasing order.
 */
using System;
using System.IO;
using System.Xml;

namespace AppFrameWork
{
    /// <summary>
    /// Reader for the .Wfm.bin waveform file format
    /// </summary>
    class RnSBinFormat : BaseSignal, ISignal
    {
        private const int DATE_TIME_STRING_LENGTH = 16;
        private const int FRAME_STRING_LENGTH = 24;
        private const int SIGNAL_STRING_LENGTH = 16;
        //Binary reader for the waveform file.
        private BinaryReader m_FileReader;
        /// <summary>
        /// Underlying stream of m_FileReader. Its length sizes the record in ReadFileHeader, and
        /// both objects are replaced on every open.
        /// </summary>
        private FileStream m_RawFileStream;
        private string m_FileName;
        //The scaling parameters used to convert binary to voltages.
        private AgilentWaveformHeader m_AWaveformHeader;
        //The data block describing the format of the binary data.
        private AgilentWaveformDataHeader m_ADataHeader;
        /// <summary>
        /// When true, the constructor skips the status message and pause for an invalid header, but
        /// it still throws.
        /// </summary>
        public bool CalledFromBRIVATRAFormat = false;
        /// <summary>
        /// Number of samples folded into one display bin. Each bin writes two DisplayBuffer
        /// entries, so the value is 2*RecordLength/DisplayBuffer.Length, truncated.
        /// </summary>
        private double m_PlotChunkLength = 0;
        /// <summary>
        /// Next write position in DisplayBuffer. It advances by two per bin and persists across
        /// chunk reads.
        /// </summary>
        private Int64 m_PlotChunkIndex = 0;
        /// <summary>
        /// Number of samples from the previous chunk already gathered into an unfinished bin; zero
        /// means the next chunk starts a fresh bin.
        /// </summary>
        private Int64 m_PlotChunkOffset = 0;
        /// <summary>
        /// Sample range of the last binned chunk. A new chunk that starts before m_PlotPrevEnd has
        /// its overlap skipped, so no sample is binned twice.
        /// </summary>
        private Int64 m_PlotPrevStart = 0;
        private Int64 m_PlotPrevEnd = 0;
        /// <summary>
        /// Extremes of the unfinished bin, meaningful only while m_PlotChunkOffset is non-zero.
        /// </summary>
        private double m_PlotCarryMax = 0;
        private double m_PlotCarryMin = 0;

        public RnSBinFormat(string fileName, bool isCalledFromBRIVATRAFmt = false)
            : base()
        {
            UpdateHighLow = true;
            UpdateMinMax = true;
            CreateDisplayBuffer = true;
            CalledFromBRIVATRAFormat = isCalledFromBRIVATRAFmt;
            // Both failure paths that show a message set the status text and pause the thread four
            // seconds before throwing.
            if (!File.Exists(fileName))
            {
                FWAppObj.FWHost.StatusMessage = "File Not Found " + fileName;
                System.Threading.Thread.Sleep(4000);
                throw new FileNotFoundException("File Not Found", fileName);
            }
            m_FileName = fileName;
            if (!ReadFileHeader())
            {
                if (!CalledFromBRIVATRAFormat)
                {
                    FWAppObj.FWHost.StatusMessage = fileName + "is not a valid Agilent Format";
                    System.Threading.Thread.Sleep(4000);
                }
                throw new InvalidDataException(fileName + "is not a valid Agilent Format");
            }
            // Header parsing leaves the binary file open, so it is closed here; later reads reopen
            // it themselves.
            CloseFile();
        }

        /// <summary>
        /// Returns false when the companion XML is missing, its byte order is not LSB first, or it
        /// declares other than one waveform; any exception also yields false. Properties that are
        /// absent keep their defaults.
        /// </summary>
        private bool ReadFileHeader()
        {
            bool success = true;
            if (!OpenFileForReading())
            {
                success = false;
            }
            string waveformFullName = m_FileName.Replace(".Wfm.bin", ".bin");
            if (!File.Exists(waveformFullName))
            {
                return false;
            }
            try
            {
                m_ADataHeader = new AgilentWaveformDataHeader();
                m_AWaveformHeader = new AgilentWaveformHeader();
                //Well known points where I expect to find interesting data in the .wfm file.
                m_ADataHeader.EndOfDataHeaderPosition = 16;
                m_ADataHeader.BytesPerPoint = 4;
                //Read the size of the buffer.
                m_ADataHeader.BufferSize = (int)this.m_RawFileStream.Length;
                //Calculate the truncated number of samples in the record
                this.RecordLength = m_ADataHeader.BufferSize / m_ADataHeader.BytesPerPoint;
                // The first two floats in the binary file are not samples (ReadWaveform skips
                // them), so they are removed from the count. For example, 4008 bytes give 1002
                // floats and 1000 samples. A RecordLength property in the XML replaces this value.
                this.RecordLength = this.RecordLength - 2;
                using (XmlReader reader = XmlReader.Create(new StreamReader(waveformFullName)))
                {
                    while (reader.Read())
                    {
                        switch (reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                // The element name is compared case-insensitively, and only its
                                // Name and Value attributes are used.
                                if (reader.Name.ToUpper() == "PROP")
                                {
                                    string attribName = reader.GetAttribute("Name");
                                    string attribValue = reader.GetAttribute("Value");
                                    switch (attribName)
                                    {
                                        case "SourceType":
                                            {
                                                break;
                                            }
                                        case "Resolution":
                                            {
                                                double.TryParse(attribValue, out this.m_AWaveformHeader.XIncrement);
                                                break;
                                            }
                                        case "RecordLength":
                                            {
                                                long Sensitivity = 0;
                                                // A value that fails to parse sets RecordLength to
                                                // 0, after which every ReadWaveform call with a
                                                // non-negative start returns false.
                                                long.TryParse(attribValue, out Sensitivity);
                                                this.RecordLength = Sensitivity;
                                                break;
                                            }
                                        case "ByteOrder":
                                            {
                                                // Any other value rejects the file, since samples
                                                // are read with BinaryReader.ReadSingle, which is
                                                // little-endian.
                                                if (attribValue != "eRS_BYTE_ORDER_LSB_FIRST")
                                                {
                                                    return false;
                                                }
                                                break;
                                            }
                                        case "NumberOfWaveforms":
                                            {
                                                int ChannelCount = 0;
                                                int.TryParse(attribValue, out ChannelCount);
                                                // Only a single waveform is accepted. An unparsable
                                                // count becomes 0 and is rejected as well.
                                                if (ChannelCount > 1 || ChannelCount <= 0)
                                                    return false;
                                                break;
                                            }
                                        case "XStart":
                                            {
                                                double.TryParse(attribValue, out this.m_AWaveformHeader.XOrigin);
                                                break;
                                            }
                                    }
                                }
                                break;
                            case XmlNodeType.Text:
                                break;
                            case XmlNodeType.XmlDeclaration:
                            case XmlNodeType.ProcessingInstruction:
                                break;
                            case XmlNodeType.Comment:
                                break;
                            case XmlNodeType.EndElement:
                                break;
                        }
                    }
                }
                // SampleRate receives XIncrement, the Resolution value, so sr below is XIncrement
                // times RecordLength, the time span of the whole record.
                this.SampleRate = this.m_AWaveformHeader.XIncrement;
                var sr = SampleRate * RecordLength;
                var start = this.m_AWaveformHeader.XOrigin;
                // Trigger position as a percentage of the record. With XIncrement 1e-9 and
                // RecordLength 1000, sr is 1e-6; an XStart of -5e-7 gives (1e-6 - 5e-7) / 1e-6 *
                // 100 = 50, and an XStart of 0 gives 100.
                this.TriggerPosition = (sr + this.m_AWaveformHeader.XOrigin) / sr * 100;
            }
            catch (Exception e)
            {
                success = false;
            }
            return success;
        }
        public override bool ReadWaveform()
        {
            // Restarts at sample zero and reads one buffer's worth.
            ChunkStartIndex = 0;
            return ReadWaveform(ChunkStartIndex, DataChunkBuffer.Length);
        }
        public override bool ReadNextChunk()
        {
            // The previous ChunkEndIndex becomes the next start, so repeated calls walk the record
            // until the start reaches RecordLength and the call returns false.
            return ReadWaveform(ChunkEndIndex, DataChunkBuffer.Length);
        }
        public override bool ReadWaveform(long readStartIndex, long readLength)
        {
            try
            {
                if (!OpenFileForReading())
                {
                    return false;
                }
                // A start at or past the end closes the file that was just opened and returns
                // false, which ends a ReadNextChunk loop.
                if (readStartIndex >= RecordLength)
                {
                    CloseFile();
                    return false;
                }

                FWAppObj.FWHost.StatusMessage = " Reading " + Name + " waveform for processing..";
                double[] readBuffer = this.DataChunkBuffer;
                //calculate stream position                
                var currentpos = m_ADataHeader.BytesPerPoint * readStartIndex;
                if (readStartIndex > 0)
                {
                    currentpos += 2 * m_ADataHeader.BytesPerPoint;
                }
                // The seek is relative to the current position, and the stream has just been
                // reopened at zero. That makes it an absolute seek to sample index times four
                // bytes, past the two leading floats when the index is not zero.
                m_FileReader.BaseStream.Seek(currentpos, SeekOrigin.Current);
                ChunkStartIndex = readStartIndex;
                if (readLength >= readBuffer.Length)
                {
                    ChunkEndIndex = ChunkStartIndex + readBuffer.Length - 1;
                }
                else
                {
                    ChunkEndIndex = ChunkStartIndex + readLength;
                }
                // Clamps the chunk to the record. With a 1000-sample buffer, RecordLength 2500 and
                // start 2000, the end is first 2999, is clamped to 2500, and ChunkLength becomes
                // 500.
                if (RecordLength < ChunkEndIndex)
                {
                    ChunkEndIndex = RecordLength;
                }
                else
                {

                    ChunkEndIndex = ChunkStartIndex + readBuffer.Length;
                }
                ChunkLength = ChunkEndIndex - ChunkStartIndex;
                // loopCnt is both the number of floats read below and the number of samples
                // offered to display binning.
                long loopCnt = ChunkLength;
                bool Calcapk2pk = false;
                if (UpdateMinMax || UpdateHighLow)
                {
                    Calcapk2pk = true;
                }
                {
                    // For index zero the seek did not pass the two leading floats, so they are
                    // read and discarded here. In both paths the next float is sample
                    // readStartIndex.
                    if (readStartIndex <= 0)
                    {
                        m_FileReader.ReadSingle();
                        m_FileReader.ReadSingle();
                    }
                    // val starts as the first sample and becomes the chunk minimum, while maxval
                    // becomes the maximum; both change only when Calcapk2pk is set.
                    var val = (double)m_FileReader.ReadSingle();
                    var maxval = val;
                    readBuffer[0] = val;
                    for (int rIndex = 1; rIndex < loopCnt; rIndex++)
                    {
                        readBuffer[rIndex] = m_FileReader.ReadSingle();
                        if (Calcapk2pk)
                        {
                            if (readBuffer[rIndex] < val)
                            {
                                val = readBuffer[rIndex];
                            }
                            if (readBuffer[rIndex] > maxval)
                            {
                                maxval = readBuffer[rIndex];
                            }
                        }
                    }

                    // The file is closed before statistics and binning, which use only
                    // DataChunkBuffer.
                    CloseFile();
                    if (UpdateMinMax)
                    {
                        // Equals is used because NaN == NaN is false, whereas double.Equals treats
                        // NaN as equal. A NaN therefore marks an unset value that the first chunk
                        // fills; later chunks can only widen the range.
                        if (MinValue.Equals(double.NaN))
                        {
                            MinValue = val;
                        }
                        if (MaxValue.Equals(double.NaN))
                        {
                            MaxValue = maxval;
                        }

                        if (MinValue > val)
                        {
                            MinValue = val;
                        }
                        if (MaxValue < maxval)
                        {
                            MaxValue = maxval;
                        }
                    }
                    if (UpdateHighLow)
                    {
                        CalculateVHighVLow();
                    }
                }
                {
                    // Binning runs only when the record spans more than one chunk buffer.
                    if (CreateDisplayBuffer && (RecordLength > DataChunkBuffer.Length))
                    {
                        // Example: RecordLength 1,000,000 and a 2000-entry DisplayBuffer give 1000
                        // samples per bin, which makes 1000 bins and 2000 entries.
                        m_PlotChunkLength = (long)(2 * RecordLength / (double)DisplayBuffer.Length);
                        double plotBufferOffset = 0, plotStartIndex = 0;
                        // Overlap with the previous chunk is skipped. With a previous end of 1000,
                        // a start of 999 and 1000 samples read, binning starts at index 1 with 999
                        // new samples.
                        if (ChunkStartIndex < m_PlotPrevEnd)
                        {
                            plotBufferOffset = loopCnt - (m_PlotPrevEnd - ChunkStartIndex);
                            plotStartIndex = (m_PlotPrevEnd - ChunkStartIndex);
                            if (plotBufferOffset < 0) plotBufferOffset = 0;
                        }
                        else
                        {
                            plotBufferOffset = loopCnt;
                        }
                        if (plotBufferOffset > 0)
                        {
                            long actualLength = 0;
                            // A carried bin is finished first, so its remaining samples are taken
                            // out of the count left for whole bins.
                            if (m_PlotChunkOffset != 0)
                            {
                                actualLength = (long)(plotBufferOffset - (m_PlotChunkLength - m_PlotChunkOffset));
                            }
                            else
                            {
                                actualLength = (long)plotBufferOffset;
                            }
                            var minRdRemaingLen = m_PlotChunkLength - m_PlotChunkOffset;
                            // Example: with 1000-sample bins and no carry, 2500 new samples give 2
                            // whole bins and a remainder of 500 that is carried. The next 2500
                            // samples first use 500 to finish that bin, then make 2 whole bins
                            // with no remainder.
                            var resetCntLen = (long)(actualLength / m_PlotChunkLength);
                            var resetCntOffset = (long)(actualLength % m_PlotChunkLength);
                            Int64 index = (Int64)plotStartIndex;
                            // A carried bin resumes from its stored extremes; otherwise the first
                            // new sample seeds them.
                            double maxValue = m_PlotChunkOffset != 0 ? m_PlotCarryMax : DataChunkBuffer[index];
                            double minValue = m_PlotChunkOffset != 0 ? m_PlotCarryMin : DataChunkBuffer[index];
                            if (m_PlotChunkOffset != 0)
                            {
                                for (int i = 0; i < minRdRemaingLen; i++)
                                {
                                    if (DataChunkBuffer[index] > maxValue)
                                    {
                                        maxValue = DataChunkBuffer[index];
                                    }
                                    if (DataChunkBuffer[index] < minValue)
                                    {
                                        minValue = DataChunkBuffer[index];
                                    }
                                    index++;
                                }
                                // The finished carried bin is written only while DisplayBuffer has
                                // room.
                                if (m_PlotChunkIndex < DisplayBuffer.Length)
                                {
                                    DisplayBuffer[m_PlotChunkIndex++] = maxValue;
                                    DisplayBuffer[m_PlotChunkIndex++] = minValue;
                                }
                            }

                            // Each whole bin restarts its extremes at its own first sample.
                            for (long j = 0; j < resetCntLen; j++)
                            {
                                if (index < DataChunkBuffer.Length)
                                {
                                    maxValue = DataChunkBuffer[index];
                                    minValue = DataChunkBuffer[index];
                                }
                                for (int i = 0; i < m_PlotChunkLength; i++)
                                {
                                    // Past the end of the chunk buffer, the remaining iterations
                                    // do nothing, so the bin is still written with the samples it
                                    // gathered.
                                    if (index >= DataChunkBuffer.Length)
                                    {
                                        continue;
                                    }
                                    if (DataChunkBuffer[index] > maxValue)
                                    {
                                        maxValue = DataChunkBuffer[index];
                                    }
                                    else if (DataChunkBuffer[index] < minValue)
                                    {
                                        minValue = DataChunkBuffer[index];
                                    }
                                    index++;
                                }
                                // Once DisplayBuffer is full, the remaining bins of this chunk are
                                // dropped.
                                if (m_PlotChunkIndex >= DisplayBuffer.Length)
                                {
                                    break;
                                }
                                DisplayBuffer[m_PlotChunkIndex++] = maxValue;
                                DisplayBuffer[m_PlotChunkIndex++] = minValue;
                            }
                            // Leftover samples start a new unfinished bin whose extremes are kept
                            // for the next call.
                            if (resetCntOffset > 0 && index < DataChunkBuffer.Length)
                            {
                                m_PlotCarryMax = DataChunkBuffer[index];
                                m_PlotCarryMin = DataChunkBuffer[index];
                                for (long i = 0; i < resetCntOffset && index < DataChunkBuffer.Length; i++, index++)
                                {
                                    if (DataChunkBuffer[index] > m_PlotCarryMax)
                                    {
                                        m_PlotCarryMax = DataChunkBuffer[index];
                                    }
                                    if (DataChunkBuffer[index] < m_PlotCarryMin)
                                    {
                                        m_PlotCarryMin = DataChunkBuffer[index];
                                    }
                                }
                            }
                            // Stores the carry count and chunk range that the next call uses to
                            // resume binning and skip overlap.
                            m_PlotChunkOffset = resetCntOffset;
                            m_PlotPrevStart = ChunkStartIndex;
                            m_PlotPrevEnd = ChunkEndIndex;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure while reading closes the file and reports false instead of throwing.
                CloseFile();
                return false;
            }
            return true;
        }

        public override bool ReadWaveform(Int64 signalIndex)
        {
            // signalIndex is used as the starting sample for a one-buffer read.
            return ReadWaveform(signalIndex, DataChunkBuffer.Length);
        }

        //Opens the binary file given by the filename constructor
        private bool OpenFileForReading()
        {
            try
            {
                // The file is opened for reading only, sharing read and write access with others.
                this.m_RawFileStream = new FileStream(m_FileName, System.IO.FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                // Every call makes a new stream positioned at zero, which the relative seek in
                // ReadWaveform depends on.
                this.m_FileReader = new BinaryReader(m_RawFileStream);
            }
            catch (Exception e)
            {
                throw e;
            }
            return true;
        }
        private bool CloseFile()
        {
            // The null check covers a close before any file has been opened.
            if (m_FileReader != null)
            {
                m_FileReader.Close();
                m_RawFileStream.Close();
            }
            return true;
        }
    }
}
