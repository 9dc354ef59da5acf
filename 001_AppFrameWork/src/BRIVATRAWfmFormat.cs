/*
 * Reads one channel's samples from a binary waveform file with a fixed-layout header, filling
 * DataChunkBuffer one chunk at a time and optionally summarising the whole record into
 * DisplayBuffer. BRIVATRAWaveformFormat must run first: it records the file name and parses the
 * header, which every later read uses for record length, data offset and sample width.
 * ReadWaveform() starts at sample 0 and ReadNextChunk continues where the last chunk ended. Each
 * read reopens the file, seeks to the requested sample, closes it again, and widens
 * MinValue/MaxValue. Plot fields carry a partly filled display bucket from one chunk to the next.
 */
using System;
using System.IO;

namespace AppFrameWork
{
    /// <summary>
    /// Holds the fields read from the file header; the initial values only stand until
    /// ReadWaveformHeader replaces each of them from the file.
    /// </summary>
    public class BRIVATRAWaveformHeader
    {
        public double SampleRate;
        public Int64 RecordLength;
        public byte ChannelIndex;
        public byte TriggerPosition;
        public double CaptureDuration;
        /// <summary>
        /// Bytes per stored sample; 2 means Int16 samples, any other value makes reads use 4-byte
        /// singles.
        /// </summary>
        public byte SampleMemorySize;
        /// <summary>
        /// Byte offset where sample data begins; each chunk read seeks here, regardless of how many
        /// header bytes were parsed.
        /// </summary>
        public byte HeaderSize = 100;
        public int MaxValue = 32512;
        public int MaxLogicLevel = 32767;

        public BRIVATRAWaveformHeader()
        {
            HeaderSize = 100;
            SampleRate = 0;
            RecordLength = 0;
            ChannelIndex = 0;
            TriggerPosition = 0;
            CaptureDuration = 0;
            MaxValue = 32512;
            MaxLogicLevel = 32767;
            SampleMemorySize = 2;
        }
    }


    /// <summary>
    /// Reads waveforms stored in the BRIVATRA .brivatra format.
    /// </summary>
    public class BRIVATRAWfmFormat : BaseSignal, ISignal
    {
        // Size of different data segment in number of bytes
        private const int DATE_TIME_STRING_LENGTH = 16;
        private const int FRAME_STRING_LENGTH = 24;
        private const int SIGNAL_STRING_LENGTH = 16;

        /// <summary>
        /// Reader and stream are created afresh by OpenFileForReading on each read and closed again
        /// by CloseFile, so no handle stays open between calls.
        /// </summary>
        private BinaryReader m_FileReader;
        private FileStream m_RawFileStream;
        private string m_FileName;

        private BRIVATRAWaveformHeader m_BRIVATRAWaveformHeader;
        public bool CalledFromBRIVATRAFormat = false;

        /// <summary>
        /// Display state carried between chunk reads: bucket width in samples, next write slot in
        /// DisplayBuffer, samples left over in the open bucket, and the sample range of the last
        /// summarised chunk.
        /// </summary>
        private double m_PlotChunkLength = 0;
        private Int64 m_PlotChunkIndex = 0;
        private Int64 m_PlotChunkOffset = 0;
        private Int64 m_PlotPrevStart = 0;
        private Int64 m_PlotPrevEnd = 0;


        /// <summary>
        /// Parses the header fields in file order using BinaryReader's little-endian reads, 36
        /// bytes in all (1+8+8+1+1+8+4+4+1), so it must run right after the file is opened, while
        /// the position is still 0.
        /// </summary>
        private bool ReadWaveformHeader()
        {
            bool bSuccess = true;
            if (bSuccess)
            {
                m_BRIVATRAWaveformHeader = new BRIVATRAWaveformHeader();
                m_BRIVATRAWaveformHeader.HeaderSize = m_FileReader.ReadByte();
                m_BRIVATRAWaveformHeader.SampleRate = m_FileReader.ReadDouble();
                m_BRIVATRAWaveformHeader.RecordLength = m_FileReader.ReadInt64();
                m_BRIVATRAWaveformHeader.ChannelIndex = m_FileReader.ReadByte();
                m_BRIVATRAWaveformHeader.TriggerPosition = m_FileReader.ReadByte();
                m_BRIVATRAWaveformHeader.CaptureDuration = m_FileReader.ReadDouble();
                m_BRIVATRAWaveformHeader.MaxValue = m_FileReader.ReadInt32();
                m_BRIVATRAWaveformHeader.MaxLogicLevel = m_FileReader.ReadInt32();
                m_BRIVATRAWaveformHeader.SampleMemorySize = m_FileReader.ReadByte();
            }
            return true;
        }

        public override bool ReadWaveform()
        {
            // Restarting at sample 0 also lets ReadNextChunk continue from this first chunk's end.
            ChunkStartIndex = 0;
            return ReadWaveform(ChunkStartIndex, DataChunkBuffer.Length);
        }

        public override bool ReadNextChunk()
        {
            // ChunkEndIndex is exclusive (start plus length), so the next chunk begins at the
            // first sample not yet read.
            return ReadWaveform(ChunkEndIndex, DataChunkBuffer.Length);
        }

        public override bool ReadWaveform(Int64 readStartIndex, Int64 readLength)
        {
            try
            {
                // try to open the file if there is an exciption throw it back
                if (!OpenFileForReading()) return false;

                // Data start index must be less than the record length
                RecordLength = m_BRIVATRAWaveformHeader.RecordLength;
                // A start at or past the record end leaves nothing to read; the file is closed and
                // false signals that the record is exhausted.
                if (readStartIndex >= RecordLength)
                {
                    CloseFile();
                    return false;
                }
                m_FileReader.BaseStream.Seek(m_BRIVATRAWaveformHeader.HeaderSize, SeekOrigin.Begin);
                RecordLength = m_BRIVATRAWaveformHeader.RecordLength;

                // Progress is the start position as a percentage of the record, e.g. start 500000
                // of 2000000 gives 25.
                FWAppObj.FWHost.ProgressValue = (int)((readStartIndex / (double)RecordLength) * 100);
                FWAppObj.FWHost.StatusMessage = " Reading " + Name + " waveform for processing..";
                double[] dataBuffer = DataChunkBuffer;

                // Skips readStartIndex samples past the data start, e.g. HeaderSize 100,
                // SampleMemorySize 2 and start 1000 put the reader at byte 2100.
                Int64 dataBufferOffset = m_BRIVATRAWaveformHeader.SampleMemorySize * readStartIndex;
                m_FileReader.BaseStream.Seek(dataBufferOffset, System.IO.SeekOrigin.Current);
                ChunkStartIndex = readStartIndex;


                // This first estimate is replaced below unless it passes RecordLength; e.g. buffer
                // 1000, start 0, readLength 1000 and RecordLength 5000 give 999 here but 1000
                // after the check, while RecordLength 600 clips the end to 600.
                if (readLength >= dataBuffer.Length)
                {
                    ChunkEndIndex = ChunkStartIndex + dataBuffer.Length - 1;
                }
                else
                {
                    ChunkEndIndex = ChunkStartIndex + readLength;
                }

                // If the requested end runs past the record, the chunk is clipped to RecordLength.
                // Otherwise the end is set readLength past the start, capped at a full buffer.
                if (RecordLength < ChunkEndIndex)
                {
                    ChunkEndIndex = RecordLength;

                }
                else
                {
                    ChunkEndIndex = ChunkStartIndex + Math.Min(readLength, dataBuffer.Length);
                }
                // ChunkLength is the number of samples this call places in DataChunkBuffer,
                // starting at index 0.
                ChunkLength = ChunkEndIndex - ChunkStartIndex;

                Int64 chunkLength = ChunkLength;
                // Min and max are tracked only if one of the statistics will be updated
                // afterwards.
                bool updateMinMaxAndChecksum = false;
                if (UpdateMinMax || UpdateHighLow)
                {
                    updateMinMaxAndChecksum = true;
                }

                // The first sample seeds both min and max and fills slot 0, so the loop below
                // starts at index 1.
                double min = m_BRIVATRAWaveformHeader.SampleMemorySize == 2 ? m_FileReader.ReadInt16() : m_FileReader.ReadSingle();
                double max = min;

                dataBuffer[0] = min;


                for (int index = 1; index < chunkLength; index++)
                {
                    // Samples are read with the width SampleMemorySize gives, as the seek above:
                    // 2-byte samples as Int16 counts, others as 4-byte singles.
                    dataBuffer[index] = m_BRIVATRAWaveformHeader.SampleMemorySize == 2 ? m_FileReader.ReadInt16() : m_FileReader.ReadSingle();
                    if (updateMinMaxAndChecksum)
                    {
                        if (dataBuffer[index] < min) min = dataBuffer[index];
                        if (dataBuffer[index] > max) max = dataBuffer[index];

                    }
                }





                CloseFile();
                // Double.Equals, unlike ==, reports NaN equal to NaN, so NaN marks an unset value
                // that this chunk replaces; otherwise the stored range only widens, accumulating
                // across chunks.
                if (UpdateMinMax)
                {
                    if (MinValue.Equals(double.NaN)) MinValue = min;
                    if (MaxValue.Equals(double.NaN)) MaxValue = max;
                    if (MinValue > min) MinValue = min;
                    if (MaxValue < max) MaxValue = max;
                }

                if (UpdateHighLow)
                {
                    CalculateVHighVLow();
                }


                // A display summary is built only when the record needs more than one buffer; each
                // bucket of samples adds a max entry then a min entry.
                if (CreateDisplayBuffer && RecordLength > DataChunkBuffer.Length)
                {
                    // Bucket width in samples, two entries per bucket: RecordLength 1000000 and a
                    // 2000-entry DisplayBuffer give 1000; the cast truncates.
                    m_PlotChunkLength = (Int64)((double)(2 * RecordLength) / DisplayBuffer.Length);

                    double newChunkLength = 0;
                    Int64 newChunkStart = 0;
                    // When this chunk overlaps the last summarised one, the samples already
                    // summarised are skipped; e.g. previous end 1500 and start 1000 skip the first
                    // 500 buffer entries.
                    if (ChunkStartIndex < m_PlotPrevEnd)
                    {
                        newChunkLength = chunkLength - (m_PlotPrevEnd - ChunkStartIndex);
                        newChunkStart = m_PlotPrevEnd - ChunkStartIndex;
                        if (newChunkLength < 0) newChunkLength = 0;
                    }
                    else
                    {
                        newChunkLength = chunkLength;
                    }

                    if (newChunkLength > 0)
                    {
                        Int64 updateLength = 0;
                        // A nonzero offset means the previous chunk left a bucket open; its
                        // remaining firstRun samples come from this chunk before full buckets are
                        // counted.
                        if (m_PlotChunkOffset != 0)
                        {
                            updateLength = (Int64)(newChunkLength - (m_PlotChunkLength - m_PlotChunkOffset));
                        }
                        else
                        {
                            updateLength = (Int64)(newChunkLength);
                        }


                        Int64 firstRun = ((Int64)m_PlotChunkLength - m_PlotChunkOffset);
                        // E.g. bucket 300, 1000 new samples, offset 0: three full buckets,
                        // remainder 100; the next chunk finishes that bucket with 200 samples,
                        // leaving 800 for two more buckets and a new offset of 200.
                        Int64 runCount = (Int64)(updateLength / m_PlotChunkLength);
                        Int64 offsetUpdate = (Int64)(updateLength % m_PlotChunkLength);


                        // The open bucket's max and min start from this chunk's first buffer
                        // sample, not from values kept from the previous chunk.
                        double max1 = dataBuffer[0];
                        double min1 = dataBuffer[0];
                        Int64 dataPos = newChunkStart;
                        if (m_PlotChunkOffset != 0)
                        {
                            for (int index = 0; index < firstRun; index++)
                            {
                                if (dataBuffer[dataPos] > max1) max1 = dataBuffer[dataPos];
                                if (dataBuffer[dataPos] < min1) min1 = dataBuffer[dataPos];
                                ++dataPos;
                            }
                            if (m_PlotChunkIndex < DisplayBuffer.Length)
                            {
                                DisplayBuffer[m_PlotChunkIndex++] = max1;
                                DisplayBuffer[m_PlotChunkIndex++] = min1;
                            }

                        }
                        for (Int64 i = 0; i < runCount; i++)
                        {
                            // The dataBuffer bounds checks stop reads past the end of the array.
                            if (dataPos < dataBuffer.Length)
                            {
                                max1 = dataBuffer[dataPos];
                                min1 = dataBuffer[dataPos];

                            }
                            for (int index = 0; index < m_PlotChunkLength; index++)
                            {
                                if (dataPos < dataBuffer.Length)
                                {
                                    if (dataBuffer[dataPos] > max1) max1 = dataBuffer[dataPos];
                                    else if (dataBuffer[dataPos] < min1) min1 = dataBuffer[dataPos];
                                }
                                ++dataPos;

                            }
                            // Writing stops once DisplayBuffer is full, so truncated bucket widths
                            // cannot overrun it.
                            if (m_PlotChunkIndex >= DisplayBuffer.Length) break;
                            DisplayBuffer[m_PlotChunkIndex++] = max1;
                            DisplayBuffer[m_PlotChunkIndex++] = min1;
                        }

                        // Saved so the next chunk can finish the open bucket and detect overlap.
                        m_PlotChunkOffset = offsetUpdate;
                        m_PlotPrevStart = ChunkStartIndex;
                        m_PlotPrevEnd = ChunkEndIndex;

                    }




                }

            }
            catch (Exception ex)
            {
                // The file is closed before the exception passes to the caller.
                CloseFile();
                throw ex;
            }
            return true;
        }
        /// <summary>
        /// The argument is used as the starting sample index of a full-buffer read.
        /// </summary>
        public override bool ReadWaveform(Int64 signalIndex)
        {
            return ReadWaveform(signalIndex, DataChunkBuffer.Length);
        }

        /// <summary>
        /// Must run before any read: it stores the file name and the header every ReadWaveform call
        /// relies on, and switches on min/max, high/low and display-buffer updates for later reads.
        /// </summary>
        public void BRIVATRAWaveformFormat(string fileName)
        {

            UpdateHighLow = true;
            UpdateMinMax = true;
            CreateDisplayBuffer = true;

            // The status message stays up for four seconds, blocking the calling thread, before
            // the exception is thrown.
            if (!File.Exists(fileName))
            {
                FWAppObj.FWHost.StatusMessage = "File Not Found " + fileName;
                System.Threading.Thread.Sleep(4000);
                throw new FileNotFoundException("File Not Found", fileName);
            }

            m_FileName = fileName;
            OpenFileForReading();
            if (!ReadWaveformHeader())
            {
                FWAppObj.FWHost.StatusMessage = fileName + "is not a valid BRIVATRA Waveform Format";
                System.Threading.Thread.Sleep(4000);
                throw new InvalidDataException(fileName + "is not a valid BRIVATRA Waveform Format");
            }
            CloseFile();
        }

        /// <summary>
        /// Opens with FileMode.Open and read access; a missing or inaccessible file raises an
        /// exception that is passed on.
        /// </summary>
        private bool OpenFileForReading()
        {
            try
            {
                m_RawFileStream = new FileStream(m_FileName, FileMode.Open, FileAccess.Read);
                m_FileReader = new BinaryReader(m_RawFileStream);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return true;
        }

        /// <summary>
        /// Closes the reader and then the stream; nothing happens if no reader was ever created.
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

    }
}
