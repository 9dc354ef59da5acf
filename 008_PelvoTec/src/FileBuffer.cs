/*
 * Stores one channel's 16-bit samples in a file on disk. Incoming batches are staged in a write
 * array, appended to the file in blocks, and windows of the file are read back into a read array
 * for display. AddData fills the write array and calls WriteToFile. GetDisplaySeries splits a
 * requested time window into a part on disk, loaded in passes through ReadFromFile, and the staged
 * tail, which is copied into the read array; GetSubSampleArray reduces each part to min/max pairs.
 * Sample i sits at byte offset 2 × i and at time StartTime + i × SampleInterval. Writer and
 * readers share the stream through a flag taken with GetFileLock, and each operation gives up when
 * the flag cannot be taken in time.
 */
using AppFrameWork;
using PelvoTec.DataPoints;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace PelvoTec
{
    /// <summary>
    /// The stream field is NonSerialized, so a deserialized copy starts with no stream.
    /// ReadFromFile and GetDataAtTime reopen the file by FileName when they find it null.
    /// </summary>
    [Serializable]
    public class FileBuffer
    {
        /// <summary>
        /// Samples received by AddData but not yet appended to the file. The first
        /// m_WriteBufferLength entries are valid and follow directly after the last sample on disk.
        /// </summary>
        ushort[] m_WriteBuffer;
        /// <summary>
        /// A window of samples copied from the file or from the write buffer. Entry i is sample
        /// m_ReadBufferStartIndex + i, and m_ReadBufferLength entries are valid.
        /// </summary>
        ushort[] m_ReadBuffer;
        string m_FileName;
        [NonSerialized]
        FileStream m_FileStreamStore = null;

        /// <summary>
        /// Byte length of the open file, or -1 when no stream is open or it cannot be read, seeked
        /// and written.
        /// </summary>
        public long GetFilsize
        {
            get
            {
                if (m_FileStreamStore != null)
                {
                    if (m_FileStreamStore.CanRead && m_FileStreamStore.CanSeek && m_FileStreamStore.CanWrite)
                        return m_FileStreamStore.Length;
                    else
                        return -1;
                }
                else
                    return -1;
            }
        }

        /// <summary>
        /// End Time of the data stream stored in file and write buffer
        /// </summary>
        public long EndTime
        {
            get
            {
                // Example: StartTime 1000, 300 samples on disk, 50 staged and SampleInterval 10
                // give 1000 + 350 × 10 = 4500.
                return StartTime + (m_FileDataLength + m_WriteBufferLength) * SampleInterval;
            }
        }

        public int Length
        {
            get { return m_FileDataLength + m_WriteBufferLength; }
        }
        int m_WriteBufferLength = 0;
        int m_ReadBufferLength = 0;
        int m_ReadBufferStartIndex = 0;
        public string FileName
        {
            get { return m_FileName; }
            set { m_FileName = value; }
        }
        /// <summary>
        /// Sets the initial size of both arrays and caps how many samples one ReadFromFile pass
        /// loads; AddData flushes at half of it.
        /// </summary>
        int BUFFER_SIZE = 100000;
        /// <summary>
        /// Length of File Data
        /// </summary>
        int m_FileDataLength = 0;

        /// <summary>
        /// Each sample is one ushort, so sample i sits at byte offset 2 × i in the file and in byte
        /// copies of the arrays.
        /// </summary>
        int m_NumberOfBytePerSample = 2;
        /// <summary>
        /// The time axis puts sample i at StartTime + i × SampleInterval, in whatever unit callers
        /// use; AddData overwrites SampleInterval with every batch.
        /// </summary>
        public long StartTime = 0;
        public long SampleInterval = 1;

        /// <summary>
        /// A plain flag rather than a monitor; GetFileLock checks and sets it in one step under a
        /// short lock, so only one thread can take it at a time.
        /// </summary>
        bool m_IsFileLocked = false;

        /// <summary>
        /// FileMode.Create makes a new file or truncates an existing one, so reusing a name
        /// discards its old samples. FileShare.ReadWrite lets other handles open the file while
        /// this one holds it.
        /// </summary>
        public FileBuffer(string fileName, int chnId, int reqBufferSize = 100000)
        {
            ChannelInd = chnId;
            BUFFER_SIZE = reqBufferSize;
            m_ReadBuffer = new ushort[BUFFER_SIZE];
            m_WriteBuffer = new ushort[BUFFER_SIZE];
            m_ReadBufferLength = 0;
            m_WriteBufferLength = 0;
            m_FileName = fileName;
            m_FileStreamStore = new FileStream(m_FileName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Core, DateTime.Now.ToLongTimeString() + "- FileBuffer()-> Opening File -- " + m_FileName);
        }
        /// <summary>
        /// Closes the stream if Close has not already done so. Errors are logged, and any failure
        /// while logging is swallowed so the finalizer does not throw.
        /// </summary>
        ~FileBuffer()
        {
            try
            {
                if (m_FileStreamStore != null)
                {
                    m_FileStreamStore.Close();
                    m_FileStreamStore.Dispose();
                    m_FileStreamStore = null;
                }
            }
            catch (Exception ex)
            {
                try
                {
                    FWAppObj.FWHost?.WriteToDebugLogger(DebugModeType.Error, $"FileBuffer finalizer cleanup error for {m_FileName}: {ex}");
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Opens an existing trace file and loads its start into the read buffer; it returns false
        /// if opening or reading throws. The method does not set m_FileDataLength from the file
        /// size. ReadFromFile clamps to that count as it stands, so the load covers at most that
        /// many samples and at most half of BUFFER_SIZE.
        /// </summary>
        public bool LoadTrace(string fileName)
        {
            bool retStatus = true;
            m_ReadBuffer = new ushort[BUFFER_SIZE];
            m_WriteBuffer = new ushort[BUFFER_SIZE];
            m_ReadBufferLength = 0;
            m_FileName = fileName;
            try
            {
                m_FileStreamStore = new FileStream(m_FileName, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Core, "LoadTrace()-> Opening File -- " + m_FileName);
                ReadFromFile(0, m_ReadBuffer.Length / 2);
            }
            catch (Exception)
            {
                retStatus = false;
            }
            return retStatus;
        }
        /// <summary>
        /// Same steps as LoadTrace, with a different log message.
        /// </summary>
        public bool LoadPicoScopeTrace(string fileName)
        {
            bool retStatus = true;
            m_ReadBuffer = new ushort[BUFFER_SIZE];
            m_WriteBuffer = new ushort[BUFFER_SIZE];
            m_ReadBufferLength = 0;
            m_FileName = fileName;
            try
            {
                m_FileStreamStore = new FileStream(m_FileName, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Core, "LoadPicoScopeTrace()-> Opening File -- " + m_FileName);
                ReadFromFile(0, m_ReadBuffer.Length / 2);
            }
            catch (Exception)
            {
                retStatus = false;
            }
            return retStatus;
        }
        /// <summary>
        /// Appends the first count staged samples to the end of the file, then shifts the rest to
        /// the front of the write array. Nothing happens if count exceeds the staged length. If the
        /// lock cannot be taken within 200 ms, the staged data is also left in place. The returned
        /// value is 0 on every path, so callers check m_WriteBufferLength to see what was written.
        /// </summary>
        public int WriteToFile(int count)
        {
            int count2 = 0;
            if (m_FileStreamStore.CanSeek)
            {
                m_FileStreamStore.Seek(0, SeekOrigin.End);
                if (count <= m_WriteBufferLength)
                {
                    // The samples are converted to bytes before the lock is taken, so the lock
                    // covers only the seek and the write.
                    byte[] data = new byte[count * m_NumberOfBytePerSample];
                    Buffer.BlockCopy(m_WriteBuffer, 0, data, 0, data.Length);
                    var statusTrying = GetFileLock(200);
                    if(!statusTrying)
                    {
                        return count2;
                    }
                    // Seeks to the end again under the lock, because a reader holding the lock may
                    // move the shared position between the first seek and this one.
                    m_FileStreamStore.Seek(0, SeekOrigin.End);
                    m_FileStreamStore.Write(data, 0, data.Length);
                    ReleaseFileLock();
                    // Example: with 10 staged and count 4, entries 4..9 move to 0..5 and 6 remain
                    // staged.
                    int count3 = m_WriteBufferLength - count;
                    int num = count;
                    for (int i = 0; i < count3; i++)
                    {
                        m_WriteBuffer[i] = m_WriteBuffer[num];
                        num++;
                    }
                    m_WriteBufferLength = count3;
                    // Recomputed from the stream length rather than added to; for example, 20000
                    // bytes give 10000 samples.
                    m_FileDataLength = (int)m_FileStreamStore.Length / m_NumberOfBytePerSample;
                }
            }
            return count2;
        }

        /// <summary>
        /// Read data from file and stires in read buffer
        /// </summary>
        /// <param name="start">Zero based index, start of buffer</param>
        /// <param name="end">End of Buffer</param>
        /// <returns></returns>
        int ReadFromFile(int start, int end)
        {
            // Loads samples [start, end) from the file into the front of the read buffer. Example:
            // start 1000, end 250000 and 200000 on disk clamp end to 200000; the count of 199000
            // is capped to 100000 and read from byte 2000. If start is past the clamped end, or
            // the lock is not taken within 1000 ms, the read buffer is unchanged. The return value
            // stays 0.
            int ret = 0;
            if (end > m_FileDataLength)
            {
                end = m_FileDataLength;
            }
            int count = end - start;
            if (count >= 0)
            {
                int num = start * m_NumberOfBytePerSample;
                if (count > BUFFER_SIZE)
                {
                    count = BUFFER_SIZE;
                }
                byte[] readBufferData = new byte[count * m_NumberOfBytePerSample];
                var statusTrying = GetFileLock(1000);
                if (!statusTrying)
                    return ret;

                try
                {
                // A null stream, as after deserialization or Close, is reopened by name.
                if (m_FileStreamStore == null)
                    m_FileStreamStore = new FileStream(FileName, FileMode.Open);
                if (m_FileStreamStore.CanSeek == false || m_FileStreamStore.CanRead == false)
                {
                    // The reopened stream is also stored in the field and is disposed when the
                    // block ends. A later call therefore finds CanRead false and reopens the file
                    // again.
                    using (FileStream _FileStreamStore = m_FileStreamStore = new FileStream(FileName, FileMode.Open))
                    {
                        m_ReadBuffer = new ushort[BUFFER_SIZE];
                        m_FileStreamStore.Seek(start * m_NumberOfBytePerSample, SeekOrigin.Begin);
                        m_FileStreamStore.Read(readBufferData, 0, readBufferData.Length);
                    }
                }
                else
                {
                    m_FileStreamStore.Seek(start * m_NumberOfBytePerSample, SeekOrigin.Begin);
                    m_FileStreamStore.Read(readBufferData, 0, readBufferData.Length);
                }
                }
                finally
                {
                    ReleaseFileLock();
                }
                // With start recorded below, read-buffer entry i is sample start + i, which
                // GetDisplaySeries relies on to turn file indices into buffer indices.
                Buffer.BlockCopy(readBufferData, 0, m_ReadBuffer, 0, count * m_NumberOfBytePerSample);
                m_ReadBufferStartIndex = start;
                m_ReadBufferLength = count;
            }
            return ret;
        }

        /// <summary>
        /// Tries the flag at once, then again after each 30 ms sleep. Example with 200 ms: tries
        /// follow the sleeps that bring the total to 30 through 180 ms. The seventh sleep brings
        /// the total to 210, past the timeout, so it returns false after at most seven tries.
        /// </summary>
        private bool GetFileLock(int timeOutMilliSecond)
        {
            bool stat = true;
            if (TryTakeFileLock())
            {
                return true;
            }
            else
            {
                const int TimeSlice = 30;
                int totalTime = 0;
                do
                {
                    Thread.Sleep(TimeSlice);
                    totalTime += TimeSlice;
                    if (totalTime > timeOutMilliSecond)
                    {
                        return false;
                    }
                } while (!TryTakeFileLock());

            }
            return stat;
        }

        /// <summary>
        /// Clears the flag without the monitor. WriteToFile, ReadFromFile and GetDataAtTime each
        /// call it after a successful GetFileLock, the latter two from a finally block.
        /// </summary>
        private bool ReleaseFileLock()
        {
            m_IsFileLocked = false;
            return true;
        }

        /// <summary>
        /// lock(this) makes the test and the set one step, so two threads cannot both find the flag
        /// clear and take it.
        /// </summary>
        private bool TryTakeFileLock()
        {
            lock (this)
            {
                if (m_IsFileLocked)
                    return false;
                m_IsFileLocked = true;
                return true;
            }
        }
        /// <summary>
        /// Appends samples to the write buffer and flushes everything staged first whenever the
        /// batch would take the buffer past half of BUFFER_SIZE. The write array grows when a batch
        /// would not fit, so staged samples are kept while flushes cannot take the lock.
        /// </summary>
        public bool AddData(List<ushort> newData, long inSampleInterval)
        {
            bool retStatus = true;
            SampleInterval = inSampleInterval;
            // Example with BUFFER_SIZE 100000: 49000 staged plus a batch of 2000 is 51000, over
            // 50000, so the 49000 are flushed before the batch is added.
            if (m_WriteBufferLength + newData.Count > (BUFFER_SIZE / 2))
            {
                WriteToFile(m_WriteBufferLength);
            }
            if (m_WriteBufferLength + newData.Count > m_WriteBuffer.Length)
            {
                // Resize keeps the staged samples and grows the array to exactly the needed
                // length. Only Close and ResetFileBuffer bring it back to BUFFER_SIZE.
                Array.Resize(ref m_WriteBuffer, m_WriteBufferLength + newData.Count);
            }
            foreach (ushort aDataPoint in newData)
            {
                m_WriteBuffer[m_WriteBufferLength++] = aDataPoint;
            }
            return retStatus;
        }

        /// <summary>
        /// Flushes staged samples, then flushes and closes the stream and resets both buffers. If
        /// staged samples remain after a flush attempt, it waits 100 ms, then 200 ms; after the
        /// third attempt it logs and returns false with the file still open. An IOException whose
        /// message says the file is in use by another process is retried the same way.
        /// </summary>
        public bool Close()
        {
            bool retStatus = true;
            int maxRetries = 3;
            for (int attempt = 1; attempt <= maxRetries; attempt++)
            {
                try
                {
                    if (m_FileStreamStore != null)
                    {
                        if (m_FileStreamStore.CanSeek && m_WriteBufferLength > 0)
                        {
                            WriteToFile(m_WriteBufferLength);
                            // Staged samples that could not be written are kept and the file stays open.
                            if (m_WriteBufferLength > 0)
                            {
                                if (attempt < maxRetries)
                                {
                                    Thread.Sleep(100 * attempt);
                                    continue;
                                }
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, DateTime.Now.ToLongTimeString() + "::FileBuffer->Close() staged data not written -- " + m_FileName);
                                return false;
                            }
                        }

                        // Ensure all data is written to disk
                        if (m_FileStreamStore.CanWrite)
                        {
                            m_FileStreamStore.Flush();
                        }

                        m_FileStreamStore.Close();
                        m_FileStreamStore.Dispose();
                        m_FileStreamStore = null;

                        // Clear buffers
                        m_ReadBuffer = new ushort[BUFFER_SIZE];
                        m_WriteBuffer = new ushort[BUFFER_SIZE];
                        m_ReadBufferLength = 0;
                        m_WriteBufferLength = 0;
                        m_IsFileLocked = false;
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Core, DateTime.Now.ToLongTimeString() + "::FileBuffer->Close() File successfully closed -- " + m_FileName);
                    }

                    // Forces a full collection and waits for pending finalizers, so FileBuffer
                    // objects that are no longer referenced close their streams in the finalizer
                    // before Close returns. This runs even when no stream was open.
                    System.GC.Collect();
                    System.GC.WaitForPendingFinalizers();
                    System.GC.Collect();
                    return retStatus; // Success
                }
                catch (IOException ex) when (ex.Message.Contains("being used by another process"))
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} attempt {attempt}/{maxRetries}: {ex}");
                    if (attempt < maxRetries)
                    {
                        Thread.Sleep(100 * attempt); // Backoff: 100ms, 200ms
                    }
                    else
                    {
                        retStatus = false;
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} failed after {maxRetries} attempts: {ex}");
                    }
                }
                catch (Exception ex)
                {
                    // Other exceptions are not retried.
                    retStatus = false;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{System.Reflection.MethodBase.GetCurrentMethod().Name}{ex}");
                    break;
                }

            }
            return retStatus;
        }

        /// <summary>
        /// Covert Time in seconds to sample index position
        /// </summary>
        /// <param name="time">time in units of clock interval</param>
        /// <returns>index</returns>
        public int GetIndexFromTime(long time)
        {
            // Truncates toward zero and is not clamped, so times before StartTime give zero or
            // negative indices. Example: StartTime 1000, SampleInterval 10 and time 1255 give 25.
            int retVal = -1;
            retVal = (int)((time - StartTime) / (SampleInterval));
            return retVal;
        }
        /// <summary>
        /// Convert index to absolute time stamp (Not relative to time 0)
        /// </summary>
        /// <param name="index">sample index</param>
        /// <returns>Epoch time for specified sample index</returns>
        public double GetTimeFromIndex(int index)
        {
            double retVal = 0;
            // Computed in long and widened to double, so the result has no fractional part.
            retVal = (StartTime + index * SampleInterval);
            return retVal;
        }
        /// <summary>
        /// Reduces read-buffer entries [startIndex, endIndex) to about numberOfPoints values,
        /// emitted as min/max pairs. Each pair comes from one group twice the ratio of entries to
        /// points. Example: 1000 entries for 100 points give groups of 20 and 50 pairs, 100 values.
        /// An empty chunk comes back when the range lies outside the loaded entries or holds fewer
        /// entries than points.
        /// </summary>
        public ShortDisplayChunk GetSubSampleArray(int startIndex, int endIndex, int numberOfPoints)
        {
            ShortDisplayChunk returnVal = new ShortDisplayChunk();
            if (startIndex > m_ReadBuffer.Length)
            {
                startIndex = startIndex;
                return returnVal;
            }
            if (startIndex > m_ReadBufferStartIndex + m_ReadBufferLength)
                return returnVal;
            // endIndex is clamped to the valid entries of the read buffer.
            if (endIndex > m_ReadBufferLength)
                endIndex = m_ReadBufferLength;
            int newDataCount = endIndex - startIndex;
            if (newDataCount >= numberOfPoints)
            {
                if ((startIndex >= 0 && endIndex <= m_ReadBufferLength))
                {
                    double subSampleCount = ((endIndex - startIndex) / (double)numberOfPoints);
                    // The cast in the comparison below truncates the group size. Example: 1000
                    // entries for 300 points give 6.67, so groups of 6. A final group shorter than
                    // that adds nothing.
                    subSampleCount = subSampleCount * 2;
                    ulong minVal = m_ReadBuffer[startIndex];
                    ulong maxVal = m_ReadBuffer[startIndex];

                    int minIndex = startIndex;
                    int maxIndex = startIndex;
                    returnVal.StartLongTime = StartTime + (m_ReadBufferStartIndex + startIndex) * SampleInterval;
                    long milliSecondOffset = StartTime + (m_ReadBufferStartIndex + startIndex) * SampleInterval;
                    int sampleCount = 0;
                    // Time covered by one emitted pair; EndLongTime ends up as the start time plus
                    // this once for each complete group.
                    long dT = (long)(subSampleCount * SampleInterval);
                    for (int index = startIndex; index < endIndex; index++)
                    {
                        ulong aSample = m_ReadBuffer[index];
                        if (FWAppObj.FWHost.AppMode == AppModule.PPG)
                        {
                            // For these channels in PPG mode, two adjacent 16-bit words are
                            // combined into one 32-bit value, low word first. The index then
                            // skips the high word, so each pair forms one value.
                            if ((ChannelInd == 13 || ChannelInd == 14 || ChannelInd == 15) && ((index + 1) < endIndex))
                            {
                                aSample = m_ReadBuffer[index];
                                aSample |= (ulong)m_ReadBuffer[index + 1] << 16;
                                index++;
                            }
                        }
                        if ((aSample < minVal) || sampleCount == 0)
                        {
                            minVal = aSample;
                            minIndex = index;
                        }
                        if ((aSample > maxVal) || sampleCount == 0)
                        {
                            maxVal = aSample;
                            maxIndex = index;
                        }
                        sampleCount++;
                        if (sampleCount == (int)subSampleCount)
                        {
                            // Each pair is stored in the order its extremes occurred, so a plotted
                            // line keeps the rise or fall within the group.
                            if (minIndex > maxIndex)
                            {
                                returnVal.DisplayDataChunk.Add(maxVal);
                                returnVal.DisplayDataChunk.Add(minVal);
                            }
                            else
                            {
                                returnVal.DisplayDataChunk.Add(minVal);
                                returnVal.DisplayDataChunk.Add(maxVal);
                            }
                            sampleCount = 0;
                            milliSecondOffset += dT;
                        }
                    }
                    returnVal.EndLongTime = milliSecondOffset;
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Returns the sample at the given time. It looks in the staged samples when the index is
        /// past the file and otherwise reads two bytes from disk. Times before StartTime read
        /// sample 0. A time past the staged data, a lock timeout or an exception gives 0, which
        /// cannot be told apart from a stored 0.
        /// </summary>
        public ushort GetDataAtTime(long time)
        {
            ushort retVal = 0;
            try
            {
                var index = GetIndexFromTime(time);
                if (index < 0)
                    index = 0;
                // data point is held in write buffer
                if (index >= m_FileDataLength)
                {
                    // Example: with 1000 samples on disk, index 1005 reads staged entry 5.
                    int temp = index - m_FileDataLength;
                    if (temp < m_WriteBufferLength)
                    {
                        retVal = m_WriteBuffer[temp];
                    }
                    return retVal;
                }
                // Data point is held on disk
                var statusTrying = GetFileLock(1000);
                if (!statusTrying)
                    return retVal;
                try
                {
                if (m_FileStreamStore == null)
                    m_FileStreamStore = new FileStream(FileName, FileMode.Open);
                if (m_FileStreamStore.CanSeek == false || m_FileStreamStore.CanRead == false)
                {
                    m_FileStreamStore = new FileStream(FileName, FileMode.Open);
                    m_ReadBuffer = new ushort[BUFFER_SIZE];
                }
                // The stream position is saved and restored, so this single-sample read leaves it
                // where it was found.
                long tempPosition = m_FileStreamStore.Position;
                m_FileStreamStore.Seek(index * m_NumberOfBytePerSample, SeekOrigin.Begin);
                var buffer = new byte[10];
                m_FileStreamStore.Read(buffer, 0, m_NumberOfBytePerSample);
                // BitConverter and Buffer.BlockCopy both use the machine's byte order, so this
                // matches the byte layout WriteToFile produced.
                retVal = BitConverter.ToUInt16(buffer, 0);
                m_FileStreamStore.Position = tempPosition;
                }
                finally
                {
                    ReleaseFileLock();
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Core, "FileBuffer-> GetDataAtTime()"+ex);
            }
            return retVal;
        }
        /// <summary>
        /// For Debugging only
        /// </summary>
        /// <param name="fileName"></param>
        public void DumpBuffer(string fileName)
        {
            // Writes the valid read-buffer entries, then the valid write-buffer entries, to two
            // CSV files, each a header followed by one value per line. StreamWriter throws if the
            // target folder does not exist.
            using (
                System.IO.StreamWriter file =
            new System.IO.StreamWriter("C:\\Temp\\Debug\\" + fileName + "_Read.csv"))
            {
                file.WriteLine("Data , SampleRate = " +
                    SampleInterval.ToString() + ", Buffer Length =" + m_ReadBufferLength.ToString());
                for (int i = 0; i < m_ReadBufferLength; i++)
                    file.WriteLine(m_ReadBuffer[i].ToString());
            }
            using (
                System.IO.StreamWriter file =
            new System.IO.StreamWriter("C:\\Temp\\Debug\\" + fileName + "_Write.csv"))
            {
                file.WriteLine("Data , SampleRate = " +
                    SampleInterval.ToString() + ", Buffer Length =" + m_WriteBufferLength.ToString());
                for (int i = 0; i < m_WriteBufferLength; i++)
                    file.WriteLine(m_WriteBuffer[i].ToString());
            }
        }
        int debugCount = 0;
        /// <summary>
        /// Channel number from the constructor. In PPG mode, GetSubSampleArray reads channels 13,
        /// 14 and 15 as pairs of words.
        /// </summary>
        int ChannelInd = -1;
        /// <summary>
        /// Returns sub sampled data from read and write buffer.
        /// Note:Do not call Thismethods after (DumpBuffer)as thsi methods copy contents of write buffer 
        /// to read buffer
        /// </summary>
        /// <param name="startTime">unit in sample interval from time zero</param>
        /// <param name="endTime">unit in sample interval from time zero</param>
        /// <param name="numberOfPoints">Number of points required</param>
        /// <returns>Double array of downsampled points</returns>
        public ShortDisplayChunk GetDisplaySeries(long startTime, long endTime, int numberOfPoints)
        {
            // Clamps the window to the stored time range and the point count to the samples
            // available, then maps the window to sample indices. The part on disk is read in
            // passes of at most BUFFER_SIZE samples, each reduced on its own, and the staged part
            // is then copied into the read buffer and reduced. The read buffer is overwritten
            // along the way.
            ShortDisplayChunk retVal = new ShortDisplayChunk();
            //Condition if no data is present
            if (startTime > endTime)
            {
                return retVal;
            }
            if (startTime < StartTime)
            {
                startTime = StartTime;
            }
            if (endTime > EndTime)
            {
                endTime = EndTime;
            }
            if (numberOfPoints > m_FileDataLength + m_WriteBufferLength)
            {
                numberOfPoints = m_FileDataLength + m_WriteBufferLength;
            }
            //Calculdate number of points based on
            //present sample rate
            double totalTICKS = endTime - startTime;
            int numberOfSamples = (int)(totalTICKS / SampleInterval);
            if (numberOfSamples < numberOfPoints)
            {
                // Example: 5000 ticks at interval 10 are 500 samples, so a request for 1000 points
                // becomes 500.
                numberOfPoints = numberOfSamples;
            }

            int indexStart = GetIndexFromTime(startTime);
            if (indexStart < 0)
                indexStart = 0;
            int indexEnd = GetIndexFromTime(endTime);
            if (indexEnd > m_FileDataLength + m_WriteBufferLength)
            {
                indexEnd = m_WriteBufferLength + m_FileDataLength;
            }
            if (numberOfPoints == 0)
                return retVal;
            // Both operands are int, so the ratio is a whole number; 250000 samples for 1000
            // points give 250 samples per point.
            double subSampleCount = ((indexEnd - indexStart) / numberOfPoints);
            //This sets last m_WriteBufferLength points in the read buffer
            //Read buffer becomes the last portion of the signal
            CopyWriteBufferToReadBuffer(0, m_WriteBufferLength);

            int fileStartIndex = 0;
            int fileEndIndex = 0;
            int bufferStartIndex = 0;
            int bufferEndIndex = 0;
            if (indexStart < 0) indexStart = 0;
            if (indexEnd > m_FileDataLength + m_WriteBufferLength) indexEnd = m_WriteBufferLength + m_FileDataLength;
            // Chooses which source covers the window: file only, file followed by write buffer, or
            // write buffer only.
            if ((indexStart >= 0) &&
            (indexEnd <= m_FileDataLength))
            {
                fileStartIndex = indexStart;
                fileEndIndex = indexEnd;
                bufferStartIndex = 0;
                bufferEndIndex = 0;
            }
            else
                if ((indexStart >= 0) && indexEnd > m_FileDataLength)
            {
                // Example: with 1000 on disk and 200 staged, window 900..1100 reads file samples
                // 900..1000 and staged entries 0..100.
                fileStartIndex = indexStart;
                fileEndIndex = m_FileDataLength;
                bufferStartIndex = 0;
                bufferEndIndex = indexEnd - m_FileDataLength;
            }
            else
                    if (indexStart >= m_FileDataLength && indexEnd <= (m_FileDataLength + m_WriteBufferLength))
            {
                fileStartIndex = 0;
                fileEndIndex = 0;
                bufferStartIndex = indexStart - m_FileDataLength;
                bufferEndIndex = indexEnd - m_FileDataLength;
            }
            else
            {
                return retVal;
            }
            int ind = 0;
            bool readStatus = false;
            do
            {
                int tempFileStart = fileStartIndex;
                int tempFileEnd = fileEndIndex;
                int tempBuffSize = BUFFER_SIZE;
                // Limits each pass to one buffer; ReadFromFile clamps the read in any case.
                if (tempFileEnd > (tempFileStart + BUFFER_SIZE))
                {
                    tempFileEnd = tempFileStart + BUFFER_SIZE;
                }
                // ReadFromFile sets m_ReadBufferStartIndex to tempFileStart, so the
                // buffer-relative range below starts at 0.
                ReadFromFile(tempFileStart, tempFileEnd);
                int buffStartIndex = tempFileStart - m_ReadBufferStartIndex;
                int buffEndIndex = tempFileEnd - m_ReadBufferStartIndex;
                // Keeps the same samples-per-point ratio in every pass. Example: a 100000-sample
                // pass at 250 per point asks for 400 points; GetSubSampleArray turns that into
                // groups of 500 entries and 400 values.
                int numOfPointsInSubSample = (int)((buffEndIndex - buffStartIndex) / subSampleCount);
                var ps = GetSubSampleArray(buffStartIndex, buffEndIndex, numOfPointsInSubSample);
                retVal.AddRange(ps);
                fileStartIndex = tempFileEnd;
                if (fileStartIndex >= fileEndIndex)
                {
                    readStatus = true;
                }
                ind++;
                // Caps the loop at 51 passes, so at most 51 × BUFFER_SIZE samples from disk feed
                // one call.
                if (ind > 50)
                {
                    break;
                }
            } while (readStatus != true);
            //Sample any active buffer
            if (bufferStartIndex != bufferEndIndex)
            {
                // Puts staged entries 0..bufferEndIndex at the front of the read buffer, so the
                // reduction below works from index 0.
                CopyWriteBufferToReadBuffer(0, bufferEndIndex);
                int numOfPointsInSubSample = (int)((bufferEndIndex) / subSampleCount);
                var ps = GetSubSampleArray(0, bufferEndIndex, numOfPointsInSubSample);
                retVal.AddRange(ps);
            }
            // Set to the clamped window start after all parts have been added.
            retVal.StartLongTime = startTime;
            return retVal;
        }
        /// <summary>
        /// Copies specified number of points from write buffer to read buffer
        /// </summary>
        /// <param name="start">Start index inside write buffer starts from zero</param>
        /// <param name="count">Number of points to copy</param>
        /// <returns>boolean</returns>
        private bool CopyWriteBufferToReadBuffer(int start, int count)
        {
            // Copies staged samples to the front of the read buffer and marks them as starting
            // right after the last sample on disk. The count is clamped to the staged samples and
            // to zero, and the read array grows when it is too small.
            if (count > m_WriteBufferLength)
                count = m_WriteBufferLength - 1;
            if (count < 0)
                count = 0;
            if (count > m_ReadBuffer.Length)
                Array.Resize(ref m_ReadBuffer, count);
            Buffer.BlockCopy(m_WriteBuffer, start, m_ReadBuffer, 0, count * m_NumberOfBytePerSample);
            m_ReadBufferStartIndex = m_FileDataLength;
            m_ReadBufferLength = count;
            return true;
        }
        public void ResetFileBuffer()
        {
            // Replaces both arrays with zeroed ones of BUFFER_SIZE; the length counters, the read
            // offset and the file are left as they are.
            m_ReadBuffer = new ushort[BUFFER_SIZE];
            m_WriteBuffer = new ushort[BUFFER_SIZE];
        }
    }
}
