/*
 * Keeps one channel's display trace in a fixed-size in-memory array, reducing incoming samples to
 * min/max pairs so memory stays bounded however long recording runs. AddData folds each group of
 * m_SampleMultiplier inputs into one ordered pair. When the array fills, OptimizeBuffer halves it
 * in place and doubles the multiplier; each stored word then covers m_SampleMultiplier / 2 input
 * intervals, which EndTime and the time helpers scale by. GetDisplaySeries reduces a time window
 * further for plotting. GetDisplayPoints, with PreDataFetch and PostDataFetch, hands out stored
 * words, incrementally through UIDPData.LastSampleIndex at the display-buffer size.
 */
using System;
using System.IO;
using System.Collections.Generic;
using AppFrameWork;
using PelvoTec.DataPoints;
using AppFrameWork.DTO;

namespace PelvoTec
{
    [Serializable]
    public class MemoryBuffer
    {
        /// <summary>
        /// Stored words after reduction; the first m_BufferLength entries are valid.
        /// </summary>
        ushort[] m_Buffer;
        /// <summary>
        /// Incoming samples not yet folded into m_Buffer. AddData leaves them here until at least
        /// m_SampleMultiplier are pending.
        /// </summary>
        List<ushort> m_InputBuffer;

        /// <summary>
        /// Static, so one lock is shared by every MemoryBuffer; AddData on one channel blocks
        /// GetDisplayPoints on all the others.
        /// </summary>
        private static readonly object bufferLock = new object();

        /// <summary>
        /// Data length
        /// </summary>
        int m_BufferLength = 0;

        public int Length
        {
            get { return m_BufferLength; }
        }
        public long StartTime;
        public long SampleMultiplier
        {
            get { return m_SampleMultiplier; }
        }
        public long EndTime
        {
            get
            {
                // Example: 1000 words, SampleIntervel 10 and multiplier 4 give StartTime + 1000 ×
                // 10 × 2 = StartTime + 20000. At the starting multiplier of 2 the factor is 1.
                long endTime = StartTime + m_BufferLength * SampleIntervel * (m_SampleMultiplier / 2);
                return endTime;
            }
        }
        int ChannelInd = -1;
        int BUFFER_SIZE = 100000;
        public long SampleIntervel = 1;
        /// <summary>
        /// Starts at 2, so each pair of inputs is stored as one ordered pair, one word per input;
        /// every OptimizeBuffer call doubles it.
        /// </summary>
        long m_SampleMultiplier = 2;
        /// <summary>
        /// Fetch state shared with the display code: LastSampleIndex marks where the next
        /// incremental fetch starts, and Multiplier mirrors m_SampleMultiplier.
        /// </summary>
        ShortDisplayPointDTO UIDPData = null;
        public MemoryBuffer(int chnId, int bufferSize = 1000000)
        {
            ChannelInd = chnId;
            BUFFER_SIZE = bufferSize;
            m_Buffer = new ushort[BUFFER_SIZE];
            m_InputBuffer = new List<ushort>();
            // The Y range starts inverted, so the first stored group sets both ends. PPG channel 3
            // instead starts at the full range, which its update rule narrows.
            YAxisMin = 65535;
            YAxisMax = 0;
            if(FWAppObj.FWHost.AppMode == AppModule.PPG && ChannelInd == 3)
            {
                YAxisMin = 0;
                YAxisMax = 65535;
            }
            UIDPData = new ShortDisplayPointDTO(false);
        }
        public ShortDisplayPointDTO GetUIDisplayPointData
        {
            get { return UIDPData; }
        }
        /// <summary>
        /// Fills the whole array with a ramp (the cast wraps past 65535) and compacts it. For
        /// example, 0,1,2,3 becomes 0,3 and 4..7 becomes 4,7. It also doubles the multiplier and
        /// resets LastSampleIndex like a real compaction.
        /// </summary>
        public void ValidateBufferOptimization()
        {
            for (int i = 0; i < BUFFER_SIZE; i++)
            {
                m_Buffer[i] = (ushort)i;
            }
            OptimizeBuffer();
        }
        /// <summary>
        /// Add data to buffer
        /// </summary>
        /// <param name="newData">Sampled Data</param>
        /// <param name="inSampleInterval">Sample interval from same channel or same Device</param>
        /// <returns></returns>
        public bool AddData(List<ushort> newData, long inSampleInterval)
        {
            bool retStatus = true;
            try
            {
                int index = 0;
                m_InputBuffer.AddRange(newData);
                SampleIntervel = inSampleInterval;

                // Fewer pending inputs than one group are kept for the next call.
                if (m_InputBuffer.Count < m_SampleMultiplier)
                    return retStatus;
                lock (bufferLock)
                {
                    foreach (ushort newDataPoint in m_InputBuffer)
                    {
                        // A full array is halved before the next word is stored.
                        if (m_BufferLength == BUFFER_SIZE)
                            OptimizeBuffer();
                        if (m_SampleMultiplier == 1)
                        {
                            m_Buffer[m_BufferLength++] = newDataPoint;
                        }
                        else
                        {
                            // m_Min, m_Max, their positions and m_SampleCount carry over between
                            // calls, so one group may span several batches.
                            if (m_Min > newDataPoint || m_SampleCount == 0)
                            {
                                m_Min = newDataPoint;
                                m_MinIndex = m_SampleCount;
                            }
                            if (m_Max < newDataPoint || m_SampleCount == 0)
                            {
                                m_Max = newDataPoint;
                                m_MaxIndex = m_SampleCount;
                            }
                            //Added for PPG CH3 , as we are showing ActualVlaue - CH3Value
                            if (FWAppObj.FWHost.AppMode == AppModule.PPG && ChannelInd == 3)
                            {
                                // For PPG channel 3, YAxisMin rises to the largest group minimum
                                // and YAxisMax falls to the smallest group maximum, the reverse of
                                // other channels.
                                if (YAxisMin < m_Min) YAxisMin = m_Min;
                                if (YAxisMax > m_Max) YAxisMax = m_Max;
                            }
                            else
                            {
                                if (YAxisMin > m_Min) YAxisMin = m_Min;
                                if (YAxisMax < m_Max) YAxisMax = m_Max;
                            }

                            m_SampleCount++;
                            // Example with multiplier 4: inputs 5, 9, 2, 7 give max 9 at position
                            // 1 and min 2 at position 2. The max came first, so 9 then 2 are
                            // stored.
                            if (m_SampleCount == m_SampleMultiplier)
                            {
                                if (m_MinIndex > m_MaxIndex)
                                {
                                    m_Buffer[m_BufferLength++] = m_Max;
                                    m_Buffer[m_BufferLength++] = m_Min;
                                }
                                else
                                {
                                    m_Buffer[m_BufferLength++] = m_Min;
                                    m_Buffer[m_BufferLength++] = m_Max;
                                }
                                m_SampleCount = 0;
                            }
                        }
                        index++;
                    }
                }
                // The loop consumed every pending input and index counted them, so this empties
                // the list.
                if (m_InputBuffer.Count >= index)
                    m_InputBuffer.RemoveRange(0, index);
            }
            catch (Exception ex)
            {
                // Errors are only logged; the method still returns true.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, ex.ToString());
            }
            return retStatus;
        }
        ushort m_Min = ushort.MaxValue;
        ushort m_Max = ushort.MinValue;
        public ulong YAxisMin = ushort.MaxValue;
        public ulong YAxisMax = ushort.MinValue;

        int m_MinIndex = 0;
        int m_MaxIndex = 0;
        int m_SampleCount = 0;
        /// <summary>
        /// Compacts in place: each group of four words becomes its min and max in the order they
        /// occurred, written to the first half. Writes go to index startInd / 2, which never passes
        /// words still to be read, so no group is overwritten before it is scanned. Example with
        /// BUFFER_SIZE 1000000: 250000 groups leave 500000 words, and the multiplier doubles so the
        /// same time span remains covered. Returns 0.
        /// </summary>
        public double OptimizeBuffer()
        {
            double retVal = 0;
            int halfbufferLength = BUFFER_SIZE / 2;
            int startInd = 0;

            int min = 0, max = 0;
            for (int index = 0; index < halfbufferLength - 1; index += 2)
            {
                int endInd = startInd + 4;
                ushort currentMin = m_Buffer[startInd];
                ushort currentMax = m_Buffer[startInd];
                min = startInd;
                max = startInd;
                for (int ind1 = startInd + 1; ind1 < endInd; ind1++)
                {
                    if (currentMin > m_Buffer[ind1])
                    {
                        currentMin = m_Buffer[ind1];
                        min = ind1;
                    }
                    if (currentMax < m_Buffer[ind1])
                    {
                        currentMax = m_Buffer[ind1];
                        max = ind1;
                    }
                }
                if (min > max)
                {
                    m_Buffer[index] = currentMax;
                    m_Buffer[index + 1] = currentMin;
                }
                else
                {
                    m_Buffer[index] = currentMin;
                    m_Buffer[index + 1] = currentMax;
                }
                //Added for PPG CH3 , as we are showing ActualVlaue - CH3Value
                if (FWAppObj.FWHost.AppMode == AppModule.PPG && ChannelInd == 3)
                {
                    if (YAxisMin < m_Min) YAxisMin = m_Min;
                    if (YAxisMax > m_Max) YAxisMax = m_Max;
                }
                else
                {
                    if (YAxisMin > currentMin) YAxisMin = currentMin;
                    if (YAxisMax < currentMax) YAxisMax = currentMax;
                }

                startInd += 4;
            }
            m_BufferLength = halfbufferLength;
            m_SampleMultiplier *= 2;
            // Resets the incremental fetch position, because the word offsets changed; the next
            // incremental fetch returns the whole compacted array.
            UIDPData.LastSampleIndex = 0;
            UIDPData.Multiplier = m_SampleMultiplier;
            return retVal;
        }

        /// <summary>
        /// Covert Time in seconds to sample index position
        /// </summary>
        /// <param name="time">time in units of clock interval</param>
        /// <returns></returns>
        public int GetIndexFromTime(long time)
        {
            int retVal = -1;
            // Example: StartTime 0, SampleIntervel 10, multiplier 4 and time 2050 give 2050 / 20 =
            // 102; negative results are clamped to 0.
            retVal = (int)((time - StartTime) / (SampleIntervel * (m_SampleMultiplier / 2)));
            return (retVal < 0 ? 0 : retVal);
        }
        /// <summary>
        /// Convert index to absolute time stamp (Not relative to time 0)
        /// </summary>
        /// <param name="index">sample index</param>
        /// <returns></returns>
        public long GetTimeFromIndex(int index)
        {
            long retVal = 0;
            // Inverse of GetIndexFromTime; index 102 with the same values gives 102 × 10 × 4 / 2 =
            // 2040.
            retVal = StartTime + index * SampleIntervel * m_SampleMultiplier / 2;
            return retVal;
        }
        /// <summary>
        /// For Debugging only
        /// </summary>
        /// <param name="fileName"></param>
        public void DumpBuffer(string fileName)
        {
            using (
                System.IO.StreamWriter file =
            new System.IO.StreamWriter("C:\\Temp\\Debug\\" + fileName + ".csv"))
            {
                // The header's rate is SampleIntervel × m_SampleMultiplier, followed by a blank
                // line and one stored word per line.
                file.WriteLine("Data , SampleRate = " +
                    (SampleIntervel * m_SampleMultiplier).ToString() + ", Buffer Length =" + m_BufferLength.ToString());
                file.WriteLine();
                for ( int i = 0; i < m_BufferLength; i++)
                    file.WriteLine(m_Buffer[i].ToString());
            }
        }
        double CLOCK_TICK_TIME = 0.00000001;
        /// <summary>
        /// Times in seconds are divided by CLOCK_TICK_TIME to get ticks, so 0.5 s becomes 50000000.
        /// A window running past EndTime is clipped, and the point count is scaled by the part that
        /// exists. Asking for 0..10 s with data up to 5 s and 1000 points therefore asks for 500.
        /// The result is empty when the window holds fewer stored words than points or ends past
        /// the stored data.
        /// </summary>
        public ShortDisplayChunk GetDisplaySeries(double newStartTime, double newEndTime, int numberOfPoints, long subSampleDurationPerPoint)
        {
            CLOCK_TICK_TIME = 0.00000001;
            //(s/ticks per sec)/sec
            long startTime = (long)(newStartTime / CLOCK_TICK_TIME);
            long endTime = (long)(newEndTime / CLOCK_TICK_TIME);
            long originalEndTime = endTime;
            ShortDisplayChunk retVal = new ShortDisplayChunk();
            //Condition if no data is present
            if (startTime > endTime)
            {
                return retVal;
            }
            if (endTime > EndTime)
            {
                endTime = EndTime;
            }
            double remainingRatio = (endTime - startTime) / (double)(originalEndTime - startTime);
            numberOfPoints = (int)(numberOfPoints * remainingRatio);
            //Calculate number of points based on
            //present sample rate
            double totalTICKS = endTime - startTime;
            int numberOfSamples = (int)(totalTICKS / (SampleIntervel * (m_SampleMultiplier / 2)));
            if (numberOfSamples < numberOfPoints)
            {
                return retVal;
            }

            int indexStart = GetIndexFromTime(startTime);
            int indexEnd = GetIndexFromTime(endTime);
            if (indexStart < 0)
                return retVal;
            if (indexEnd > m_BufferLength)
                return retVal;
            double subSampleCount = ((indexEnd - indexStart) / (double)numberOfPoints);
            if (subSampleCount < 1)
                subSampleCount = 1;
            // Minimum window is 2 channel op data,hence making it even number
            // if no of data point is not an interger, we are flooring it.
            subSampleCount = (System.Math.Floor(subSampleCount) * 2);
            if (subSampleDurationPerPoint != 0)
            {
                // A nonzero per-point duration sets the group size directly, overriding the count
                // above. Example: 400 ticks, multiplier 4 and interval 10 give 800 / 40 = 20 words
                // per group.
                subSampleCount = (int)(subSampleDurationPerPoint * 2 / (m_SampleMultiplier * SampleIntervel));
            }

            ulong minVal = 0, maxVal = 0;
            minVal = m_Buffer[indexStart];
            maxVal = m_Buffer[indexStart];

            int minIndex = indexStart;
            int maxIndex = indexStart;
            long milliSecondStartOffset = GetTimeFromIndex(indexStart);

            retVal.StartLongTime = milliSecondStartOffset;
            int sampleCount = 0;

            long milliSecondOffset = GetTimeFromIndex(indexStart);

            long dT = (long)(subSampleCount * SampleIntervel * m_SampleMultiplier / 2);
            for (int index = indexStart; index < indexEnd; index++)
            {
                ulong aSample = 0;
                aSample = m_Buffer[index];
                // For channels 13 to 15, the word is combined with the next one as the high half.
                // The index still advances by one, so the following word also begins the next
                // value.
                if ((ChannelInd == 13 || ChannelInd == 14 || ChannelInd == 15) && ((index + 1) < indexEnd))
                {
                    aSample = m_Buffer[index];
                    aSample |= (ulong)m_Buffer[index + 1] << 16;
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
                // The group size is a whole number here, so groups close exactly. A final partial
                // group is dropped, and EndLongTime stops at the last complete group.
                if (sampleCount == subSampleCount)
                {
                    if (minIndex > maxIndex)
                    {
                        retVal.DisplayDataChunk.Add(maxVal);
                        retVal.DisplayDataChunk.Add(minVal);
                    }
                    else
                    {
                        retVal.DisplayDataChunk.Add(minVal);
                        retVal.DisplayDataChunk.Add(maxVal);
                    }
                    sampleCount = 0;

                    milliSecondOffset += dT;
                }

            }

            retVal.EndLongTime = milliSecondOffset;

            return retVal;
        }
        /// <summary>
        /// At the display-buffer size, returns the words from UIDPData.LastSampleIndex onward and
        /// updates the fetch state around the copy. Other sizes return every stored word. The lock
        /// is re-entrant on the same thread, so PreDataFetch can take it again. Errors are logged,
        /// and whatever was collected is returned.
        /// </summary>
        public ShortDisplayChunk GetDisplayPoints()
        {
            ShortDisplayChunk retVal = new
                ShortDisplayChunk { StartLongTime = StartTime, EndLongTime = EndTime,   DisplayDataChunk = new List<ulong>() };

            try
            { 
                lock (bufferLock)
                {
                    //Limit implementation to the FULLBUFFER only
                    if (BUFFER_SIZE == PlotHelper.L3BufferSize_DisplayBuffer)
                    {
                        PreDataFetch();
                        for (int index = UIDPData.LastSampleIndex; index < m_BufferLength; index++)
                        {
                            ulong aSample = 0;
                            aSample = m_Buffer[index];
                            if ((ChannelInd == 13 || ChannelInd == 14 || ChannelInd == 15) && ((index + 1) < m_BufferLength))
                            {
                                aSample = m_Buffer[index];
                                aSample |= (ulong)m_Buffer[index + 1] << 16;
                            }
                            retVal.DisplayDataChunk.Add(aSample);
                        }
                        PostDataFetch();
                    }
                    else
                    {
                        for (int index = 0; index < m_BufferLength; index++)
                        {
                            ulong aSample = 0;
                            aSample = m_Buffer[index];
                            if ((ChannelInd == 13 || ChannelInd == 14 || ChannelInd == 15) && ((index + 1) < m_BufferLength))
                            {
                                aSample = m_Buffer[index];
                                aSample |= (ulong)m_Buffer[index + 1] << 16;
                            }
                            retVal.DisplayDataChunk.Add(aSample);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, ex.ToString());
            }
            return retVal;
        }

        /// <summary>
        /// Copies the current multiplier into UIDPData. Unless full-buffer mode is set, it moves
        /// LastSampleIndex to the current length, so the next fetch returns only newer words. It
        /// takes no lock itself; from GetDisplayPoints it runs under bufferLock.
        /// </summary>
        public void PostDataFetch()
        {
            try
            {
                UIDPData.Multiplier = SampleMultiplier;
                //IF FULL BUFFER IMPLEMENTATION, DONT RESET
                if (PlotHelper.IsFullBufferImplementation == false)
                    UIDPData.LastSampleIndex = m_BufferLength;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{ex}");
            }

        }
        /// <summary>
        /// method invoked before data fetch to prepare load staus properly (reset or not)
        /// </summary>
        public void PreDataFetch()
        {
            try
            {
                lock (bufferLock)
                {
                    // MultiplierChanged ends up true when an earlier fetch position is recorded.
                    // It ends up false when LastSampleIndex is 0, as before the first fetch or
                    // after OptimizeBuffer.
                    if (UIDPData.LastSampleIndex > 0)
                    {
                        UIDPData.MultiplierChanged = true;
                    }
                    else
                    {
                        UIDPData.MultiplierChanged = false;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{ex}");
            }
        }
    }
}
