/*
 * Reads a single-channel waveform from an HDF5 file and serves it in chunks through BaseSignal and
 * ISignal. The constructor opens the file and checks its type marker. It then parses the first
 * channel's header attributes and record length, derives the sample interval and trigger position,
 * and closes the file. Each ReadWaveform call reopens the file, reads one window of raw samples
 * and scales them into DataChunkBuffer. It then widens the running minimum and maximum,
 * recalculates levels and appends min/max pairs to DisplayBuffer for a reduced plot. Channel and
 * dataset names and the group handle live in static H5FileHeader fields, which every instance
 * shares.
 */
using System;

using System.IO;
using System.Collections.Generic;

using HDF5DotNet;
using System.Linq;
using System.Threading;

namespace AppFrameWork
{
    internal class KeySightHD5Format : BaseSignal, ISignal
    {
        #region private Attributes

        /// <summary>
        /// Reassigned by each OpenFileForReading and closed by CloseFile.
        /// </summary>
        H5FileId m_FileReader;
        string m_FileName;

        H5FileHeader m_AfileHeader;
        H5WaveformHeader m_AWaveformHeader;
        AgilentWaveformDataHeader m_ADataHeader;
        /// <summary>
        /// Reduction state kept between chunks: the number of samples per min/max pair, the next
        /// free DisplayBuffer slot, and how many samples of an unfinished pair were already passed.
        /// </summary>
        private double m_PlotChunkLength;
        private long m_PlotChunkIndex;
        private long m_PlotChunkOffset;

        #endregion private Attributes

        #region Private Methods

        /// <summary>
        /// Opens the file, swaps in a handle to the /Waveforms/ group, parses its NumWaveforms
        /// attribute and then checks the type marker. A missing or non-numeric attribute throws
        /// instead of returning false.
        /// </summary>
        private bool ReadFileHeader()
        {
            bool retval = true;

            if (!OpenFileForReading()) retval = false;

            if (retval)
            {
                m_AfileHeader = new H5FileHeader();

                if (H5FileHeader.waveformGroupId != null)
                    H5G.close(H5FileHeader.waveformGroupId);
                H5FileHeader.waveformGroupId = H5G.open(m_FileReader, H5FileHeader.DefaultGroupName);
                H5MetaData metaData = new H5MetaData(H5FileHeader.waveformGroupId);
                Dictionary<string, string> metaList = metaData.getMetaData();
                m_AfileHeader.NumberOfWaveforms = Int32.Parse(metaList["NumWaveforms"]);
                
                if (!m_AfileHeader.ValidateHeader(m_FileReader)) retval = false;
            }

            return retval;
        }

        /// <summary>
        /// Takes the first member of the waveform group as the channel and copies that channel's
        /// attributes into a new m_AWaveformHeader. Any failure returns false, including a missing
        /// attribute or the InvalidDataException thrown for a member that is not a group, which
        /// comes after the status message and a four-second pause.
        /// </summary>
        private bool ReadWaveformHeader()
        {
            try
            {
                ulong SourceIndex = 0;
                H5FileHeader.FirstChannelName = H5G.getObjectNameByIndex(H5FileHeader.waveformGroupId, SourceIndex);
                if (!H5Waveform.isGroup(H5FileHeader.waveformGroupId, H5FileHeader.FirstChannelName))
                {
                    FWAppObj.FWHost.StatusMessage = H5FileHeader.FirstChannelName + "is not a valid Group";
                    Thread.Sleep(4000);
                    throw new InvalidDataException(H5FileHeader.FirstChannelName + "is not a valid Group");
                }

                // The root group name plus the channel name form an absolute path, so it resolves
                // even though it is opened relative to the waveform group.
                H5GroupId SourceGroup = H5G.open(H5FileHeader.waveformGroupId, H5FileHeader.DefaultGroupName + H5FileHeader.FirstChannelName);
                H5MetaData metaData = new H5MetaData(SourceGroup);
                Dictionary<string, string> metaList = metaData.getMetaData();
                m_AWaveformHeader = new H5WaveformHeader();
                m_AWaveformHeader.HeaderSize = int.Parse(metaList["Count"]);
                m_AWaveformHeader.WaveformType = metaList["WaveformType"];
                m_AWaveformHeader.NWaveformBuffers = int.Parse(metaList["Count"]);
                m_AWaveformHeader.Points = int.Parse(metaList["NumPoints"]);
                m_AWaveformHeader.Count = int.Parse(metaList["Count"]);
                m_AWaveformHeader.XDisplayRange = Double.Parse(metaList["XDispRange"]);
                m_AWaveformHeader.XDisplayOrigin = Double.Parse(metaList["XDispOrigin"]);
                m_AWaveformHeader.XIncrement = Double.Parse(metaList["XInc"]);
                m_AWaveformHeader.XOrigin = Double.Parse(metaList["XOrg"]);
                m_AWaveformHeader.YIncrement = Double.Parse(metaList["YInc"]);
                m_AWaveformHeader.XUnits = metaList["XUnits"];
                m_AWaveformHeader.YUnits = metaList["YUnits"];
                m_AWaveformHeader.YOrigin = Double.Parse(metaList["YOrg"]);
                m_AWaveformHeader.WaveformLabel = "Channel 1"; ;
                m_AWaveformHeader.SegmentIndex = uint.Parse(metaList["NumSegments"]);
                m_AWaveformHeader.EndOfHeaderPosition = Int32.Parse(metaList["Count"]);

                H5G.close(SourceGroup);

                return true;
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Needs FirstChannelName from ReadWaveformHeader. Opens that channel group from the file
        /// handle, sets RecordLength from NumPoints, and returns false on any exception.
        /// </summary>
        public bool ReadDataHeader()
        {
            bool retval = true;
            try
            {
                H5GroupId SourceGroup = H5G.open(m_FileReader, H5FileHeader.DefaultGroupName + H5FileHeader.FirstChannelName);
                H5MetaData metaData = new H5MetaData(SourceGroup);
                Dictionary<string, string> metaList = metaData.getMetaData();
                m_ADataHeader = new AgilentWaveformDataHeader();
                RecordLength = long.Parse(metaList["NumPoints"]);

                H5G.close(SourceGroup);
            }
            catch (Exception)
            {
                retval = false;
            }

            return retval;
        }

        /// <summary>
        /// Restarts at sample 0 with a window the size of DataChunkBuffer.
        /// </summary>
        public override bool ReadWaveform()
        {
            ChunkStartIndex = 0;
            return ReadWaveform(ChunkStartIndex, DataChunkBuffer.Length);
        }

        /// <summary>
        /// ChunkEndIndex is the exclusive end of the previous window, so while the buffer size
        /// stays the same, consecutive chunks neither overlap nor skip samples.
        /// </summary>
        public override bool ReadNextChunk()
        {
            return ReadWaveform(ChunkEndIndex, DataChunkBuffer.Length);
        }

        /// <summary>
        /// Fills DataChunkBuffer with scaled samples from readStartIndex up to ChunkEndIndex, then
        /// refreshes the statistics and the display buffer. A start at or past RecordLength returns
        /// false without reading. Other failures close the file and rethrow.
        /// </summary>
        public override bool ReadWaveform(long readStartIndex, long readLength)
        {

            try
            {
                // This open only serves the range check; the file is closed once the window is
                // computed and reopened through ReadFileHeader.
                if (!OpenFileForReading()) return false;
                if (!(readStartIndex < RecordLength))
                {
                     
                            
                    CloseFile();
                    return false;
                }
                

                double[] tmpDataArray = DataChunkBuffer;
                long lStartIndex = readStartIndex;
                ChunkStartIndex = readStartIndex;
                if (!(readLength < tmpDataArray.Length))
                    ChunkEndIndex = (ChunkStartIndex + tmpDataArray.Length) - 1;
                else
                {
                    ChunkEndIndex = ChunkStartIndex + readLength;
                }

                // When the provisional end passes RecordLength, the end becomes RecordLength.
                // Otherwise it is the start plus the smaller of readLength and the buffer size.
                // For example, RecordLength 10000, buffer 4096 and start 8192 give an end of 10000
                // and a ChunkLength of 1808.
                if (RecordLength < ChunkEndIndex)
                {
                    ChunkEndIndex = RecordLength - ChunkStartIndex;
                    ChunkEndIndex = RecordLength;
                }
                else 
                    ChunkEndIndex = ChunkStartIndex + Math.Min(readLength, tmpDataArray.Length);
                

                ChunkLength = ChunkEndIndex - ChunkStartIndex;
                // The index of the last sample in the window, so 1807 for a ChunkLength of 1808.
                long nLenRead = ChunkLength - 1;
             
                // The headers are read again on every chunk, which refreshes the shared group
                // handle and FirstChannelName before the dataset is found.
                CloseFile();
                ReadFileHeader();
                ReadWaveformHeader();
                H5GroupId SourceGroup = H5G.open(m_FileReader, H5FileHeader.DefaultGroupName + H5FileHeader.FirstChannelName);
                ulong SourceDatasetIndex = 0;
                // The first member of the channel group is taken as the sample dataset.
                H5FileHeader.FirstDatasetName = H5G.getObjectNameByIndex(SourceGroup, SourceDatasetIndex);
                if (!H5Waveform.isDataset(SourceGroup, H5FileHeader.FirstDatasetName))
                    {
                        throw new InvalidDataException(H5FileHeader.FirstDatasetName + "is not a valid Dataset");
                    }
               
   
                H5DataSetId DataSetId = H5D.open(SourceGroup, H5FileHeader.FirstDatasetName);
                H5WaveformDataset oneWaveform = H5Waveform.getWaveformByDatasetChunk(DataSetId, ChunkStartIndex, ChunkLength)[0];
                

                // The window start as a percentage of the record; for example, start 5000 of 10000
                // reports 50.
                FWAppObj.FWHost.ProgressValue = (int)((readStartIndex / (double)RecordLength) * 100);
                FWAppObj.FWHost.StatusMessage = " Reading " + H5FileHeader.FirstChannelName + " waveform for processing..";

                for (int i = 0; i <= nLenRead; i++)
                {
                    // For example, raw 100 with YIncrement 0.001 and YOrigin -0.05 gives 0.05.
                    tmpDataArray[i] = (oneWaveform.WaveformArray[i] * m_AWaveformHeader.YIncrement) + m_AWaveformHeader.YOrigin;
                }
                H5D.close(DataSetId);
                CloseFile();
                H5G.close(SourceGroup);
                
                double currentMax = tmpDataArray.Max();
                double currentMin = tmpDataArray.Min();
               
                // Equals is used because NaN.Equals(NaN) is true while NaN == NaN is false. A NaN
                // bound takes this chunk's extreme, and after that the bounds only widen.
                if (UpdateMinMax)
                {
                    if (MinValue.Equals(double.NaN))
                        MinValue = currentMin;
                    if (MaxValue.Equals(double.NaN))
                        MaxValue = currentMax;

                    if (MinValue > currentMin)
                        MinValue = currentMin;
                    if (MaxValue < currentMax)
                        MaxValue = currentMax;
                }

                if (UpdateHighLow)
                    CalculateVHighVLow();
                
                // Built only when the record spans more than one chunk. Each bucket of
                // m_PlotChunkLength samples yields one max and one min, so the whole record maps
                // onto DisplayBuffer. The division is on integers: RecordLength 10001 with 2000
                // slots gives 10.
                if (CreateDisplayBuffer && RecordLength > DataChunkBuffer.Length)
                {
                    m_PlotChunkLength = (2 * RecordLength) / DisplayBuffer.Length;

                    double aLength = 0;
                    long aCurrentStart = 0;
                    // Samples already covered by the previous window are skipped, so processing
                    // starts at m_PlotPrevEnd - ChunkStartIndex within the buffer.
                    if (ChunkStartIndex < m_PlotPrevEnd)
                    {
                        aLength = (nLenRead) - (m_PlotPrevEnd - ChunkStartIndex);
                        aCurrentStart = m_PlotPrevEnd - ChunkStartIndex;
                        if (aLength < 0)
                            aLength = 0;
                    }
                    else
                        aLength = nLenRead;
                    

                    if (aLength > 0)
                    {
                        long lTotalDataToProcess = 0;
                        // lStartLength samples first finish the pair left open by the previous
                        // chunk, the rest split into full buckets, and lResidue carries over. For
                        // example, bucket 1000, offset 300 and aLength 4095 give 700 to finish the
                        // pair, then 3 buckets and a residue of 395.
                        if (m_PlotChunkOffset != 0)
                        {
                            lTotalDataToProcess =
                (long)(aLength - (m_PlotChunkLength - m_PlotChunkOffset));
                        }
                        else
                            lTotalDataToProcess = (long)aLength;

                        long lStartLength = (long)m_PlotChunkLength - m_PlotChunkOffset;
                        long lNumberValues = (long)(lTotalDataToProcess / m_PlotChunkLength);
                        long lResidue = (long)(lTotalDataToProcess % m_PlotChunkLength);

                        double max = DataChunkBuffer[0];
                        double min = DataChunkBuffer[0];

                        long indexOfDataArray = aCurrentStart;

                        

                        if (m_PlotChunkOffset != 0)
                        {
                            for (long count = 0; count < lStartLength; count++)
                            {
                                if (DataChunkBuffer[indexOfDataArray] > max)
                                {
                                    max = DataChunkBuffer[indexOfDataArray];
                                }
                                if (DataChunkBuffer[indexOfDataArray] < min)
                                {
                                    min = DataChunkBuffer[indexOfDataArray];
                                }
                                indexOfDataArray++;
                            }
                            // Each pair takes two consecutive slots, max first and then min.
                            if (m_PlotChunkIndex < DisplayBuffer.Length) {
                                DisplayBuffer[m_PlotChunkIndex++] = max;
                                DisplayBuffer[m_PlotChunkIndex++] = min;
                            }

                        }


                        for (long idx = 0; idx < lNumberValues; idx++)
                        {

                            // Each full bucket restarts max and min at its first sample. Once the
                            // index passes the end of DataChunkBuffer, reads are skipped, but the
                            // index still advances.
                            if (indexOfDataArray < DataChunkBuffer.Length )
                            {
                                max = DataChunkBuffer[indexOfDataArray];
                                min = DataChunkBuffer[indexOfDataArray];
                            }

                            for (int j = 0; j < m_PlotChunkLength; j++)
                            {
                                if (indexOfDataArray < DataChunkBuffer.Length)
                                {
                                    if (DataChunkBuffer[indexOfDataArray] > max)
                                    {
                                        max = DataChunkBuffer[indexOfDataArray];
                                    }
                                    else if (DataChunkBuffer[indexOfDataArray] < min)
                                    {
                                        min = DataChunkBuffer[indexOfDataArray];
                                    }
                                }
                                indexOfDataArray++;
                            }

                            if (!(m_PlotChunkIndex < DisplayBuffer.Length))
                                break;
                            DisplayBuffer[m_PlotChunkIndex++] = max;
                            DisplayBuffer[m_PlotChunkIndex++] = min;

                        }
                        // These are stored only when samples were processed, so a window lying
                        // wholly inside the previous one leaves them unchanged.
                        m_PlotChunkOffset = lResidue;

                        m_PlotPrevStart = ChunkStartIndex;
                        m_PlotPrevEnd = ChunkEndIndex;
                    }

                }
               
            }
            catch (Exception e)
            {
                CloseFile();
                throw e;
            }
            return true;
        }

        /// <summary>
        /// The argument is used as a start index for a buffer-sized window.
        /// </summary>
        public override bool ReadWaveform(long signalIndex)
        {
            return ReadWaveform(signalIndex, DataChunkBuffer.Length);
        }

        private long m_PlotPrevStart = 0;

        private long m_PlotPrevEnd = 0;

        #endregion Private Methods

        #region Public Methods

        public bool CalledFromBRIVATRAFormat = false;

        /// <summary>
        /// Turns on min/max, level and display buffer updates, then checks the file step by step.
        /// On a missing file or a failed header read, isCalledFrmBRIVATRAFmt suppresses the status
        /// message and the four-second pause before the throw. The final check, which accepts only
        /// a WaveformType of NORMAL in any case, always shows them.
        /// </summary>
        public KeySightHD5Format(string fileName, bool isCalledFrmBRIVATRAFmt=false)
        {
            CalledFromBRIVATRAFormat = isCalledFrmBRIVATRAFmt;
            bool bIsValidFormat = false;
            UpdateHighLow = true;
            UpdateMinMax = true;
            CreateDisplayBuffer = true;
            bool isFileFound = File.Exists(fileName);
            if (!isFileFound)
            {
                if (!CalledFromBRIVATRAFormat)
                {
                    FWAppObj.FWHost.StatusMessage = "File Not Found " + fileName;
                    Thread.Sleep(4000);
                }
                throw new FileNotFoundException("File Not Found", fileName);
            }
            else
                m_FileName = fileName;

            if (!ReadFileHeader())
            {
                if (!CalledFromBRIVATRAFormat)
                {
                    FWAppObj.FWHost.StatusMessage = fileName + "is not a valid KeySight H5 Format";
                    Thread.Sleep(4000);
                }
                throw new InvalidDataException(fileName + "is not a valid KeySight H5 Format");
            }

            if (!ReadWaveformHeader())
            {
                if (!CalledFromBRIVATRAFormat)
                {
                    FWAppObj.FWHost.StatusMessage = fileName + "is not a valid KeySight H5 Format";
                    Thread.Sleep(4000);
                }
                throw new InvalidDataException(fileName + "is not a valid KeySight H5 Format");
            }
            if (m_AWaveformHeader.WaveformType.ToUpper() == "NORMAL")
            {
                bIsValidFormat = true;
                ReadDataHeader();
                // time is SampleRate times RecordLength, and the trigger position is (time +
                // XOrigin) / time as a percentage. For example, 10000 samples at 1e-9 give 1e-5,
                // and an XOrigin of -5e-6 puts the trigger at 50. A zero time gives a non-finite
                // result.
                SampleRate = m_AWaveformHeader.XIncrement;
                double time = SampleRate * RecordLength;
                double displayOrigin = m_AWaveformHeader.XOrigin;
                TriggerPosition = ((time + m_AWaveformHeader.XOrigin) / time) * 100;
            }
            CloseFile();
            if (!bIsValidFormat)
            {
                FWAppObj.FWHost.StatusMessage = fileName + "is not a valid KeySight H5 Format";
                Thread.Sleep(4000);
                throw new InvalidDataException("Invalid Data Found");
            }
        }

        /// <summary>
        /// Initializes the library on every call, then opens the file read-only. HDF5 errors are
        /// written to the console and return false.
        /// </summary>
        private bool OpenFileForReading()
        {
            try
            {
                H5.Open();
                m_FileReader = H5F.open(m_FileName, H5F.OpenMode.ACC_RDONLY);
                return true;
            }
            catch (HDF5DotNet.HDFException e)
            {
                Console.WriteLine(e);
                return false;
            }
        }

        /// <summary>
        /// Closes the handle if one was ever opened, and always returns true.
        /// </summary>
        private bool CloseFile()
        {
            if (m_FileReader != null)
            {
                H5F.close(m_FileReader);
            }                
            return true;
        }
        #endregion Public Methods
    }
}
