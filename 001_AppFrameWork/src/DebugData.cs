/*
 * Pairs a timestamp with either a real-time data chunk or a QI packet, depending on which
 * constructor is used; the other field stays null.
 */
using System.Collections.Generic;

namespace AppFrameWork
{
    public class DebugData
    {
        public long m_TimeStamp;
        public RTDataChunk m_DataChunk;
        public QIPktData m_CCLinePkt;
        /// <summary>
        /// Static, so one raw-byte list is shared by all instances.
        /// </summary>
        public static List<List<byte>> m_RawData = new List<List<byte>>();
        public DebugData(long timeStamp, RTDataChunk dataChunk)
        {
            m_TimeStamp = timeStamp;
            m_DataChunk = dataChunk;

        }

        public DebugData(long timeStamp, QIPktData ccLinePkt)
        {
            m_TimeStamp = timeStamp;
            m_CCLinePkt = ccLinePkt;
        }
    }
}
