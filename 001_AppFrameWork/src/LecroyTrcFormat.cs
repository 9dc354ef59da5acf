/*
 * Reads waveform trace files whose descriptor block is found by the WAVEDESC marker in the first
 * 50 characters, and turns raw 8- or 16-bit samples into scaled values in DataChunkBuffer. The
 * constructor checks that the file exists and parses the descriptor once through ReadFileHeader,
 * keeping the data start, gain, offset and sample size in m_WaveformHeader. The file is opened and
 * closed again around each read rather than held open. ReadWaveform reads chunk by chunk and
 * updates MinValue/MaxValue. For records longer than the chunk buffer, it also folds each chunk
 * into max/min pairs in DisplayBuffer, using the m_Plot* fields carried between calls, so chunks
 * are meant to be read in ascending order.
 */
using System;
using System.IO;
using System.Linq;

namespace AppFrameWork
{
    public class LecroyTrcFormat : BaseSignal, ISignal
    {
        /// <summary>
        /// The reader and stream exist only between OpenFileForReading and CloseFile; CloseFile
        /// treats a non-null reader as the sign that a file has been opened.
        /// </summary>
        private BinaryReader      m_FileReader;
        private FileStream        m_RawFileStream;
        private string            m_FileName;
        /// <summary>
        /// Filled by ReadFileHeader; ReadWaveform depends on its CommType, BufferSize, YGain,
        /// YOffset and EndOfDataHeaderPosition.
        /// </summary>
        private LecroyWaveformHeader m_WaveformHeader = new LecroyWaveformHeader();

        /// <summary>
        /// When true, the constructor skips the status message and the four-second pause before
        /// throwing on an invalid header.
        /// </summary>
        public bool CalledFromBRIVATRAFormat = false;

        /// <summary>
        /// Number of samples per display group; each group takes two display slots, max then min.
        /// </summary>
        double m_PlotChunkLength = 0;
        /// <summary>
        /// Next free slot in DisplayBuffer; it advances by two for each group written.
        /// </summary>
        long   m_PlotChunkIndex  = 0;
        /// <summary>
        /// Samples left at the end of the previous chunk that did not fill a whole group; a nonzero
        /// value makes the next chunk begin with a short group.
        /// </summary>
        long   m_PlotChunkOffset = 0;
        /// <summary>
        /// Start and end sample indices of the last chunk folded into DisplayBuffer; a new chunk
        /// starting before m_PlotPrevEnd skips the overlap.
        /// </summary>
        long   m_PlotPrevStart   = 0;
        long   m_PlotPrevEnd     = 0;

        /// <summary>
        /// Constructor for Lecroy Format class
        /// </summary>
        public LecroyTrcFormat(string fileName, bool isCalledFromBRIVATRAFmt = false)
        {
            bool retVal = true;
     
            // All three updates start on, so ReadWaveform computes min/max, high/low and the
            // display buffer by default.
            UpdateHighLow = true;
            UpdateMinMax = true;
            CreateDisplayBuffer = true;

            // Is this class called from BRIVATRA class?
            CalledFromBRIVATRAFormat = isCalledFromBRIVATRAFmt;

            if(!File.Exists(fileName))
            {
                // Throw Exception and return
                if (FWAppObj.FWHost != null)
                {
                    FWAppObj.FWHost.StatusMessage = "File Not Found " + fileName;
                   FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG,FWAppObj.FWHost.StatusMessage); 
                }
                // Thrown even when no host is present; a missing host only means no status message
                // is shown.
                throw new FileNotFoundException("File Not Found", fileName);
            }

            m_FileName = fileName;

            // ReadFileHeader returns false on a failed template-name check or on any exception
            // while reading the descriptor.
            if(!ReadFileHeader())
            {
                if(CalledFromBRIVATRAFormat == false)
                {
                    if (FWAppObj.FWHost != null)
                    {
                        FWAppObj.FWHost.StatusMessage = fileName + "is not a valid Lecroy Format";
                    }
                    // Blocks the calling thread for four seconds after the status message, then
                    // the exception below is thrown.
                    System.Threading.Thread.Sleep(4000);
                }
                throw new InvalidDataException(fileName + "is not a valid Lecroy Format");
            }

            if(!retVal)
            {
                if (CalledFromBRIVATRAFormat == false)
                {
                    if (FWAppObj.FWHost != null)
                    {
                        FWAppObj.FWHost.StatusMessage = fileName + "is not a valid file Format";
                    }
                    System.Threading.Thread.Sleep(4000);
                }

                throw new InvalidDataException("Invalid Data Found");
                
            }
            return;
        }


        #region File Reading Methods
        /// <summary>
        /// Opens the File for Reading
        /// </summary>
        /// <returns>True if successful</returns>
        private bool OpenFileForReading()
        {
            try
            {
                // FileShare.Read lets other readers open the same file while it is open here.
                m_RawFileStream = new FileStream(m_FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                m_FileReader    = new BinaryReader(m_RawFileStream);
                // Name holds the file name only while the file is open; the status message in
                // ReadWaveform uses it during that time.
                this.Name       = m_FileName;
            }
            catch( Exception ex)
            {
                throw ex;
            }

            return true;
        }

        /// <summary>
        /// Closes the file after reading is done
        /// </summary>
        /// <returns>True if successful</returns>
        private bool CloseFile()
        {
            // Does nothing when no reader has been created yet.
            if (m_FileReader != null)
            {
                m_FileReader.Close();
                m_RawFileStream.Close();
                Name = "";
            }

            return true;
        }
   
        /// <summary>
        /// Read the waveform file header information
        /// </summary>
        /// <returns>true if data read was successfull</returns>
        private bool ReadFileHeader()
        {
            bool retVal =  true;

            if (!OpenFileForReading())
                retVal = false;

            if (retVal)
            {
                try
                {
                    // Only the first 50 characters are searched, case-insensitively, for the
                    // WAVEDESC marker; every descriptor field is then read at a fixed byte offset
                    // from where the marker starts.
                    string str = new string(m_FileReader.ReadChars(50));

                    // IndexOf returns -1 when the marker is absent, and the offsets below are then
                    // computed from -1.
                    int    range1 = str.ToUpper().IndexOf("WAVEDESC");

                    m_WaveformHeader = new LecroyWaveformHeader();

                    // Offsets are relative to range1; for example, with the marker at 11 the
                    // template name is read at 27 and the vertical gain at 167.
                    int pos_template_name   = range1 + 16;  int len_template_name   = 16;
                    int pos_comm_type       = range1 + 32;  int len_comm_type       = 2;
                    int pos_comm_order      = range1 + 34;  int len_comm_order      = 2;
                    int pos_wave_desc_len   = range1 + 36;  int len_wave_desc_len   = 4;
                    int pos_user_text_len   = range1 + 40;  int len_user_text_len   = 4;
                    int pos_buffer_size     = range1 + 60;  int len_buffer_size     = 4;
                    int pos_subs_size       = range1 + 116;  int len_subs_size       = 4;
                    int pos_nbufs           = range1 + 144;  int len_nbufs           = 4;
                    int pos_trig_time_len   = range1 + 48;  int len_trig_time_len   = 4;
                    int pos_v_gain          = range1 + 156;  int len_v_gain          = 4;
                    int pos_v_off           = range1 + 160;  int len_v_off           = 4;
                    int pos_xincr           = range1 + 176;  int len_xincr           = 4;
                    int pos_xorg            = range1 + 180;  int len_xorg            = 4;
                    int pos_units           = range1 + 196;
                    int pos_h_units         = range1 + 244;

                    // Read Template Name
                    m_FileReader.BaseStream.Position = pos_template_name;
                    // A failed template check returns false; the finally block still closes the
                    // file.
                    m_WaveformHeader.TemplateName = new string(m_FileReader.ReadChars(16));
                    if(!m_WaveformHeader.ValidateTemplateName())
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "Waveform header validation of " + m_FileName + " failed");
                        return false;
                    }  

                    //read comm_type
                    m_FileReader.BaseStream.Position = pos_comm_type;
                    // A CommType of 0 means one-byte samples; ReadWaveform treats any other value
                    // as two-byte samples.
                    m_WaveformHeader.CommType = m_FileReader.ReadInt16();

                    //read wave_desc_length
                    m_FileReader.BaseStream.Position = pos_wave_desc_len;
                    int wave_desc_len = m_FileReader.ReadInt32();

                    //read user_text_length
                    m_FileReader.BaseStream.Position = pos_user_text_len;
                    int user_text_length = m_FileReader.ReadInt32();

                    //read trig_time_length
                    m_FileReader.BaseStream.Position = pos_trig_time_len;
                    int trig_time_length = m_FileReader.ReadInt32();

                    //read nbufs
                    m_FileReader.BaseStream.Position = pos_nbufs;
                    m_WaveformHeader.NWaveformBuffers = m_FileReader.ReadInt32();

                    //read buffersize
                    if (m_WaveformHeader.NWaveformBuffers>1)
                    {
                        m_FileReader.BaseStream.Position = pos_subs_size;
                        m_WaveformHeader.BufferSize = m_FileReader.ReadInt32();
                    }
                    else
                    {
                        m_FileReader.BaseStream.Position = pos_buffer_size;
                        m_WaveformHeader.BufferSize = m_FileReader.ReadInt32();
                    }
                    //Waveform Gain
                    m_FileReader.BaseStream.Position = pos_v_gain;
                    m_WaveformHeader.YGain = m_FileReader.ReadSingle();
                    //Wavefromm offset
                    m_FileReader.BaseStream.Position = pos_v_off;
                    m_WaveformHeader.YOffset = m_FileReader.ReadSingle();
                    //Xincrement
                    m_FileReader.BaseStream.Position = pos_xincr;
                    m_WaveformHeader.XIncrement = m_FileReader.ReadSingle();
                    //Xorigin
                    m_FileReader.BaseStream.Position = pos_xorg;
                    // XOrigin is read as an 8-byte double and narrowed to float.
                    m_WaveformHeader.XOrigin = (float)m_FileReader.ReadDouble();
                    //Y Units
                    m_FileReader.BaseStream.Position = pos_units;
                    // Reads pos_h_units - pos_units (48) bytes as ASCII and keeps the text up to
                    // the first NUL.
                    m_WaveformHeader.YUnits = System.Text.Encoding.ASCII.GetString(m_FileReader.ReadBytes(pos_h_units - pos_units)).Split('\0')[0];
            
                    //X Units
                    m_FileReader.BaseStream.Position = pos_h_units;
                    // The X units read reuses the same 48-byte length as the Y units.
                    m_WaveformHeader.XUnits = System.Text.Encoding.ASCII.GetString(m_FileReader.ReadBytes(pos_h_units - pos_units)).Split('\0')[0];
                    SampleRate = m_WaveformHeader.XIncrement;
                    // Sample data begins after the descriptor, user text and trigger-time blocks;
                    // for example, marker 11, descriptor 346, user text 0 and trigger time 16 give
                    // 373.
                    m_WaveformHeader.EndOfDataHeaderPosition = range1 + wave_desc_len + user_text_length + trig_time_length;

                }
                catch (Exception ex)
                {
                    // Any exception while reading becomes a false result, which the constructor
                    // reports as an invalid format.
                    retVal = false;
                }
                finally
                {
                    CloseFile();
                }
            }
            return retVal;
        }

        /// <summary>
        /// Read the Waveform Header
        /// </summary>
        /// <returns></returns>
        private bool ReadWaveformHeader()
        {
            return true;
        }
        /// <summary>
        /// Read DataHeader Information
        /// </summary>
        /// <returns></returns>
        public bool ReadDataHeader()
        {
            bool retVal = true;

            try
            {
                

            }
            catch (Exception ex)
            {
                retVal = false;
            }

            return retVal;
        }

        #endregion
        /// <summary>
        /// Read the complete waveform
        /// </summary>
        /// <returns></returns>
        public override bool ReadWaveform()
        {
            // Resets ChunkStartIndex and reads one buffer-length chunk starting at sample 0.
            ChunkStartIndex = 0;
            return ReadWaveform(ChunkStartIndex, DataChunkBuffer.Length);
        }

        /// <summary>
        /// Read the next chunk of data from the Waveform
        /// </summary>
        /// <returns></returns>
        public override bool ReadNextChunk()
        {
            // ChunkEndIndex is exclusive (ChunkLength = end - start), so this continues right
            // after the previous chunk; once the start reaches RecordLength, the call returns
            // false.
            return ReadWaveform(ChunkEndIndex, DataChunkBuffer.Length);
        }

        /// <summary>
        /// Read the waveform using the start time and readlength
        /// </summary>
        /// <param name="readStartIndex">Index index</param>
        /// <returns></returns>
        public override bool ReadWaveform(long readStartIndex, long readLength)
        {
            try
            {
                if (!OpenFileForReading())
                    return false;

                // RecordLength counts samples: BufferSize for one-byte samples, and half of
                // BufferSize for two-byte samples.
                if (m_WaveformHeader.CommType == 0)
                    RecordLength = m_WaveformHeader.BufferSize;
                else
                    RecordLength = m_WaveformHeader.BufferSize / 2;

                // Update the waveform object

                if (readStartIndex >= RecordLength)
                {
                    // A start at or past the last sample returns false, signalling there is
                    // nothing more to read.
                    CloseFile();
                    return false;
                }

                // position the readstart index accordingly.
                double numBytes = 2.0;
                if (m_WaveformHeader.CommType == 0)
                    numBytes = 1.0;
                    
                // Byte position = data start + bytes per sample × start index; for example, data
                // start 373, two-byte samples and start 1000 give 2373.
                long readPosition = (m_WaveformHeader.EndOfDataHeaderPosition + (long)(numBytes * readStartIndex));

                // Position the reader to to the right place
                m_FileReader.BaseStream.Seek(readPosition, SeekOrigin.Begin);

                // Display Message
                if (FWAppObj.FWHost != null)
                {
                    FWAppObj.FWHost.StatusMessage = " Reading " + this.Name + " waveform for processing..";
                }

                // Logic to evaluate the length of data points to read
                double[] rawWaveForm = this.DataChunkBuffer;

                ChunkStartIndex = readStartIndex;
                // Determine if more data chunk needs to be read
                if (readLength >= rawWaveForm.Length)
                {
                    this.ChunkEndIndex = ChunkStartIndex + (rawWaveForm.Length - 1);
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
                    ChunkEndIndex = ChunkStartIndex + rawWaveForm.Length;
                }

                ChunkLength = (ChunkEndIndex - ChunkStartIndex);
                long   dataBufferReadLength = ChunkLength;
                bool readLocalWave = false;

                if (UpdateMinMax || UpdateHighLow)
                {
                    readLocalWave = true;
                }
             
                double tempMin = 9e+36;
                double tempMax = 9e+36;

                long byteDataBufferSize = dataBufferReadLength * (long)numBytes;

                // Reads all of the chunk's bytes in one call before decoding them.
                byte[] dataBuf = m_FileReader.ReadBytes((int)byteDataBufferSize);

                double result = 0;
                int offset = 0;

                if (numBytes == 2)
                {
                    for (long count = 0; count < dataBufferReadLength; count++)
                    {
                        // Two-byte samples are little-endian signed 16-bit: bytes 0xFE, 0xFF give
                        // 65534, which becomes -2. Each value is then scaled as raw × YGain −
                        // YOffset.
                        result = dataBuf[offset] + (dataBuf[offset + 1] << 8);
                        if (result >= 0x8000)
                            result -= 0x10000;
                        rawWaveForm[count] = (double)(result * m_WaveformHeader.YGain) + (-1.0 * m_WaveformHeader.YOffset);
                        offset += 2;
                    }
                }
                else
                {
                    for (long count = 0; count < dataBufferReadLength; count++)
                    {
                        // One-byte samples are signed 8-bit: 0x90 (144) becomes -112, then it is
                        // scaled the same way.
                        result = dataBuf[count];
                        if (result >= 0x80)
                            result = 0-(0x100-result);
                        rawWaveForm[count] = (double)(result * m_WaveformHeader.YGain) + (-1.0 * m_WaveformHeader.YOffset);
                    }    
                }

                // The file is closed before the min/max and display work, which use only
                // DataChunkBuffer.
                CloseFile();

                // Update Min Max Values
                bool resetMinMax = false;

                // Reading from sample 0 always recomputes min/max, even when UpdateMinMax is off.
                if (readStartIndex == 0)
                {
                    resetMinMax = true;
                }



                if (UpdateMinMax || resetMinMax)
                {
                    double tempMaxLevel = rawWaveForm[0];
                    double tempMinLevel = rawWaveForm[0];
                    // Scans only the samples just decoded (dataBufferReadLength), not the whole
                    // buffer.
                    for (long localCount = 0; localCount < dataBufferReadLength; localCount++)
                    {
                        if (tempMinLevel > rawWaveForm[localCount])
                        {
                            tempMinLevel = rawWaveForm[localCount];
                        }

                        if (tempMaxLevel < rawWaveForm[localCount])
                        {
                            tempMaxLevel = rawWaveForm[localCount];
                        }
                    }

                    // Chunk extremes only widen the stored MinValue/MaxValue; a stored NaN counts
                    // as unset and is replaced.
                    if (this.MinValue > tempMinLevel || double.IsNaN(this.MinValue))
                    {
                        this.MinValue = tempMinLevel;
                    }

                    if (this.MaxValue < tempMaxLevel || double.IsNaN(this.MaxValue))
                    {
                        this.MaxValue = tempMaxLevel;
                    }
                }

                if (UpdateHighLow)
                {
                   CalculateVHighVLow();
                }


                 // Folding into DisplayBuffer happens only when the record does not fit in one
                 // chunk buffer.
                 if (CreateDisplayBuffer && RecordLength > DataChunkBuffer.Length)
                {
                    double chunkLength = 0;
                    // Samples per group = 2 × RecordLength / DisplayBuffer.Length, truncated,
                    // because each group fills two slots; for example, RecordLength 10000 and
                    // DisplayBuffer 1000 give 20, so 500 groups fill all 1000 slots.
                    m_PlotChunkLength = (long)(2 * RecordLength / (double)DisplayBuffer.Length);
                    chunkLength = 0;
                    long offSet = 0;


                    // If this chunk overlaps the previous one, the overlapping samples are skipped
                    // by starting at offSet and shortening chunkLength, which is clamped at 0. For
                    // example, previous end 1000, new start 990 and 1000 samples read give an
                    // offset of 10 and 990 samples.
                    if(ChunkStartIndex < m_PlotPrevEnd)
                    {
                        chunkLength = (dataBufferReadLength - (m_PlotPrevEnd-ChunkStartIndex));
                        offSet = (m_PlotPrevEnd - ChunkStartIndex);
                        if (chunkLength < 0)
                            chunkLength = 0;
                    }
                    else
                    {
                        chunkLength = dataBufferReadLength;
                    }

                    if (chunkLength > 0)
                    {

                        long totalGroups = 0;
                        // With samples carried over, the first m_PlotChunkLength −
                        // m_PlotChunkOffset samples form a short group and the rest split into
                        // whole groups, with the remainder saved for the next call. For example,
                        // group 20, carry 10 and 1000 samples give a first group of 10 samples,
                        // then 990 samples as 49 groups with remainder 10.
                        if (m_PlotChunkOffset != 0)
                        {
                            totalGroups = (long)(chunkLength - (m_PlotChunkLength - m_PlotChunkOffset));
                        }
                        else
                        {
                            totalGroups = (long)chunkLength;
                        }

                        long firstTimeChunkLength = (long)m_PlotChunkLength - m_PlotChunkOffset;
                        long longDivisionResult = (long)(totalGroups / m_PlotChunkLength);
                        long longModuloResult = (long)(totalGroups % m_PlotChunkLength);
                       
                        // The short group's extremes are seeded from DataChunkBuffer[0], not from
                        // the carried-over samples.
                        tempMin = DataChunkBuffer[0];
                        tempMax = DataChunkBuffer[0];
                        long bufIndex = offSet;
                        if (m_PlotChunkOffset!=0)
                        {
                            for (long temp = 0;temp< firstTimeChunkLength; temp++)
                            {
                                if (DataChunkBuffer[bufIndex] > tempMax)
                                {
                                    tempMax = DataChunkBuffer[bufIndex];
                                }
                                if (DataChunkBuffer[bufIndex] < tempMin)
                                {
                                   
                                    tempMin=DataChunkBuffer[bufIndex];
                                }
                                bufIndex++;
                            }
                            if (m_PlotChunkIndex < DisplayBuffer.Length)
                            {
                                // Each group writes its max and then its min.
                                DisplayBuffer[m_PlotChunkIndex++] = tempMax;
                                DisplayBuffer[m_PlotChunkIndex++] = tempMin;                                
                            }
                        }


                        for (long group = 0; group < longDivisionResult; group++)
                        {
                            if(bufIndex<DataChunkBuffer.Length)
                            {
                                tempMin = DataChunkBuffer[bufIndex];
                                tempMax = DataChunkBuffer[bufIndex];
                            }
                            for (int temp = 0; temp < m_PlotChunkLength; temp++)
                            {
                                // Indices past the chunk buffer are skipped, so a group near the
                                // end of the buffer may cover fewer samples.
                                if (bufIndex >= DataChunkBuffer.Length)
                                {
                                    continue;
                                }

                                if (DataChunkBuffer[bufIndex] > tempMax)
                                {
                                    tempMax = DataChunkBuffer[bufIndex];
                                }
                                else if (DataChunkBuffer[bufIndex] < tempMin)
                                {
                                    tempMin = DataChunkBuffer[bufIndex];
                                }
                                
                                bufIndex++;
                            }
                            // Writing stops once DisplayBuffer is full.
                            if (m_PlotChunkIndex < DisplayBuffer.Length)
                            {
                                DisplayBuffer[m_PlotChunkIndex++] = tempMax;
                                DisplayBuffer[m_PlotChunkIndex++] = tempMin;
                            }
                            else
                            {
                                break;
                            }
                        }
                        // The remainder and chunk bounds are kept for the next call's carry-over
                        // and overlap check.
                        m_PlotChunkOffset = longModuloResult;
                        m_PlotPrevStart = ChunkStartIndex;
                        m_PlotPrevEnd = ChunkEndIndex;

                    }
                    
                }
                
            }
            catch (Exception ex)
            {
                // Closes the file before rethrowing, so a failed read does not leave it open.
                CloseFile();
                throw ex;
            }

            return true;
        }


        /// <summary>
        /// Read the waveform starting at the given signal index
        /// </summary>
        /// <param name="signalIndex">Start index</param>
        /// <returns></returns>
        public override bool ReadWaveform(long signalIndex)         
        {
            // Same as a chunked read from signalIndex, with the buffer length as the read length.
            return ReadWaveform(signalIndex, DataChunkBuffer.Length);
        }
    }
}
