/*
 * Wraps a captured packet for display, built empty, from a QIPktData record or from an
 * AuthenticationPacket. Both data constructors turn tick counts into times through
 * RTDataManager.GetTimeForTicks on the shared FWHost, so that host must be set up before either
 * runs. An authentication packet's qIPkts become Subpackets, each converted again through a
 * constructor of this class.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataResultsModel.Models
{
    public class CClinePacket
    {
        /// <summary>
        /// Sets every string to empty, Header_Payload to a new HeaderElement and Subpackets to an
        /// empty list, so a blank row has no null members.
        /// </summary>
        public CClinePacket()
        {
            Index = 0;
            RowIndex = 0;
            StartTime = 0;
            StopTime = 0;
            IsTesterPkt = false;
            PktType = "";
            Description = "";
            Header_Payload = new AppFrameWork.HeaderElement();
            IsFWTestermessage = false;
            Value = "";
            PrevPktDif = "";
            NextpktDif = "";
            Subpackets = new List<CClinePacket>();
        }
        public CClinePacket(AppFrameWork.QIPktData pktfullData)
        {
            Index = pktfullData.Index;
            RowIndex = pktfullData.RowIndex;
            StartTime = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetTimeForTicks(pktfullData.StartTick);
            StopTime = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetTimeForTicks(pktfullData.StopTick);
            IsTesterPkt = pktfullData.IsTesterPkt;
            PktType = pktfullData.PktType;
            Description = pktfullData.Description;
            Header_Payload = pktfullData.Header_Payload;
            IsFWTestermessage = pktfullData.IsFWassertionMsg;
            Value = pktfullData.Strvalue;
            Subpackets = new List<CClinePacket>();
            // Stores the neighbour link as "index,time", where time is the converted difference
            // scaled by 1000; for index 4 and a converted difference of 0.0125 the text is
            // "4,12.5".
            PrevPktDif = pktfullData.PrevQImsgDif.index.ToString() + "," + (AppFrameWork.FWAppObj.FWHost.RTDataManager.GetTimeForTicks(pktfullData.PrevQImsgDif.TimeDifference) * 1000.0).ToString();
            NextpktDif = pktfullData.NextQImsgDif.index.ToString() + "," + (AppFrameWork.FWAppObj.FWHost.RTDataManager.GetTimeForTicks(pktfullData.NextQImsgDif.TimeDifference) * 1000.0).ToString();
        }

        /// <summary>
        /// Authentication packets supply no row index or string value, so RowIndex keeps its
        /// default 0, Value is empty and IsFWTestermessage is false.
        /// </summary>
        public CClinePacket(AppFrameWork.AuthenticationPacket pktfullData)
        {
            Index = pktfullData.Index;
            StartTime = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetTimeForTicks(pktfullData.startTick);
            StopTime = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetTimeForTicks(pktfullData.stopTick);
            IsTesterPkt = pktfullData.IsTesterPkt;
            PktType = pktfullData.Authmsgtye;
            Description = pktfullData.msgDesc;
            Header_Payload = pktfullData.Header_Payload;
            IsFWTestermessage = false;
            Value = "";
            PrevPktDif = pktfullData.m_PrevQImsgDif.index.ToString() + "," + (AppFrameWork.FWAppObj.FWHost.RTDataManager.GetTimeForTicks(pktfullData.m_PrevQImsgDif.TimeDifference) * 1000.0).ToString();
            NextpktDif = pktfullData.m_NextQImsgDif.index.ToString() + "," + (AppFrameWork.FWAppObj.FWHost.RTDataManager.GetTimeForTicks(pktfullData.m_NextQImsgDif.TimeDifference) * 1000.0).ToString();
            Subpackets = new List<CClinePacket>();
            // Replaces the list created above with one entry per item of qIPkts, in the same
            // order; an empty qIPkts gives an empty list.
            Subpackets = pktfullData.qIPkts.Select(pkt => new CClinePacket(pkt)).ToList();
        }

        public string Description;
        public AppFrameWork.HeaderElement Header_Payload;
        public int Index;
        public int RowIndex;
        public bool IsTesterPkt;
        public string PktType;
        public double StartTime;
        public double StopTime;
        public bool IsFWTestermessage;
        public string Value;
        public string PrevPktDif;
        public string NextpktDif;
        public List<CClinePacket> Subpackets;
    }

}
