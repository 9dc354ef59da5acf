/*
 * Holds one packet's data: its position, start and stop ticks, flags, type, description, string
 * value, decoded header and time differences to the previous and next packets. Only Index and
 * RowIndex can change after construction; every other value is fixed by the constructors.
 */
using System;

namespace AppFrameWork
{
    /// <summary>
    /// The attribute allows runtime serialization of instances, which covers all of these private
    /// fields.
    /// </summary>
    [Serializable]
    public class QIPktData
    {
        #region Constants and Fields
        private int m_Index = 0;
        private int m_RowIndex = 0;
        private long m_StartTick = 0;
        private long m_StopTick = 0;
        private bool m_IsTesterMsg = false;
        private string m_PktType = "";
        private string m_Description = "";
        private string strvalue = "";
        private HeaderElement m_Header_payloaddecode = null;
        private bool m_isFWassertionMsg = false;
        private PacketTimeDifference m_PrevQImsgDif = null;
        private PacketTimeDifference m_NextQImsgDif = null;
               
        #endregion
        #region Properties
        public int Index { get { return m_Index; } set { m_Index = value; } }
        public int RowIndex { get { return m_RowIndex; } set { m_RowIndex = value; } }
        public long StartTick{get{return m_StartTick;}}
        public long StopTick{get{return m_StopTick;}}
        public bool IsTesterPkt{get{return m_IsTesterMsg;}}
        public string PktType{get{return m_PktType;}}
        public string Description { get { return m_Description; } }
        public string Strvalue {get{return strvalue;}}
        public bool IsFWassertionMsg{get{return m_isFWassertionMsg;}}
        public HeaderElement Header_Payload {get{return m_Header_payloaddecode;}}
        public PacketTimeDifference PrevQImsgDif { get { return m_PrevQImsgDif; } }
        public PacketTimeDifference NextQImsgDif { get { return m_NextQImsgDif; } }

        #endregion

        #region Methods
        #region Constructors
        /// <summary>
        /// Unlike the fields' initializers, allocates a header and both time-difference objects, so
        /// none of the three is null afterwards.
        /// </summary>
        public QIPktData()
        {
            m_Index = 0;
            m_RowIndex = 0;
            m_StartTick = 0;
            m_StopTick = 0;
            m_IsTesterMsg = false;
            m_PktType = "";
            m_Description = "";
            m_Header_payloaddecode = new HeaderElement();
            m_PrevQImsgDif = new PacketTimeDifference();
            m_NextQImsgDif = new PacketTimeDifference();
            m_isFWassertionMsg = false;
        }
        /// <summary>
        /// RowIndex always starts at 0 here whatever the caller passes. The startIndex and
        /// stopIndex arguments become StartTick and StopTick.
        /// </summary>
        public QIPktData(int index,long startIndex, long stopIndex,bool isTesterPkt, string pktType,string description,string strval,
                        HeaderElement Headerelement,bool IsFWasertmsg,PacketTimeDifference prevpkttime = null,PacketTimeDifference nextpkttime = null)
        {
            m_Index = index;
            m_RowIndex = 0;
            m_StartTick = startIndex;
            m_StopTick = stopIndex;
            m_IsTesterMsg = isTesterPkt;
            m_PktType = pktType;
            m_Description = description;
            strvalue = strval;
            // Stored as passed, so Header_Payload can be null with this constructor, unlike the
            // default one.
            m_Header_payloaddecode = Headerelement;
            m_isFWassertionMsg = IsFWasertmsg;
            // Fresh objects are made first so a null optional argument still leaves a non-null
            // difference. A non-null argument replaces it by reference, so later changes to that
            // object show here.
            m_PrevQImsgDif = new PacketTimeDifference();
            m_NextQImsgDif = new PacketTimeDifference();
            if (prevpkttime != null) m_PrevQImsgDif = prevpkttime;
            if (nextpkttime != null) m_NextQImsgDif = nextpkttime;

        }
        #endregion
        #endregion

    }
}
