/*
 * Holds one debug timing sample. AddTimeStampData pairs a DMA count with the local clock tick at
 * the moment of the call, and AddTimeStamp stores a supplied timestamp with its index.
 */
using System;
using System.Collections.Generic;

namespace TeldeVio
{
    public class LSADCDebugData
    {
        public long m_EstiClkTick = 0;
        public long currTime;
        public long m_Timestamp = 0;
        public int m_DmaCount = 0;
        public int m_TimeInd = 0;
        public Dictionary<int, int> ChDataLog;
        public LSADCDebugData()
        {
            m_Timestamp = 0;
            m_DmaCount = 0;
            currTime = 0;
            m_TimeInd = 0;
            ChDataLog = new Dictionary<int, int>();
        }

        public void AddTimeStampData(int dmaCount)
        {
            this.m_DmaCount = dmaCount;
            // Ticks are 100-nanosecond units of local wall-clock time, so currTime shows when the
            // count was recorded.
            this.currTime = DateTime.Now.Ticks;
        }

        public void AddTimeStamp(long timeStamp, int timeInd)
        {
            this.m_Timestamp = timeStamp;
            m_TimeInd = timeInd;
        }
    }
}
