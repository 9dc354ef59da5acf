/*
 * Holds one measurement's voltage summary (minimum, maximum and average, all starting at 0.0) and
 * a growing list of EdgeData. Values are only stored here, never computed.
 */
using System.Collections.Generic;

namespace AppFrameWork
{
    public class RTDataMeasInfo
    {
        /// <summary>
        /// There is no setter, so the list instance never changes. Callers add edges through
        /// AddEdge or through the returned list itself.
        /// </summary>
        public List<EdgeData> EdgeList
        {
            get
            {
                return m_EdgeList;
            }
        }
        public double VoltMin
        {
            get
            {
                return m_dVoltMin;
            }
            set
            {
                m_dVoltMin = value;
            }
        }
        public double VoltMax
        {
            get
            {
                return m_dVoltMax;
            }
            set
            {
                m_dVoltMax = value;
            }
        }
        public double VoltAvg
        {
            get
            {
                return m_dVoltAvg;
            }
            set
            {
                m_dVoltAvg = value;
            }
        }

        double m_dVoltMin = 0.0;
        double m_dVoltMax = 0.0;
        double m_dVoltAvg = 0.0;
        List<EdgeData> m_EdgeList = null;
        
        public RTDataMeasInfo()
        {
            m_EdgeList = new List<EdgeData>();
            m_dVoltMin = 0.0;
            m_dVoltMax = 0.0;
            m_dVoltAvg = 0.0;
        }

        public void AddEdge(EdgeData edge)
        {
            m_EdgeList.Add(edge);
        }
    }
}
