/*
 * Holds one authentication message record with its header, description, attached QI packet list,
 * time differences to neighbouring QI messages, and a start/stop tick span. The parameterless
 * constructor leaves no reference field null and sets every number to zero.
 */
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data.SqlClient;



namespace AppFrameWork
{
    public class AuthenticationPacket
    {
        public string Authmsgtye = "";
        public int Index = 0;
        public bool IsTesterPkt = false; // IsTesterPkt == false Inferred Tester Packet as AQC-TRACE Does not detect  PC<->Tester  Messages.   Infered messages are back to the HH from Ilog tester
        public HeaderElement Header_Payload = new HeaderElement();
        public string msgDesc = "";
        public List<QIPktData> qIPkts = null;

        public PacketTimeDifference m_PrevQImsgDif = null;
        public PacketTimeDifference m_NextQImsgDif = null;
        public long startTick = 0;
        public long stopTick = 0;


        public AuthenticationPacket()
        {
            this.Authmsgtye = "";

            this.Index = 0;
            this.IsTesterPkt = false;
            this.Header_Payload = new HeaderElement();
            msgDesc = "";
            // Replaces the null field default, so callers can add packets straight after
            // construction.
            qIPkts = new List<QIPktData>();

            // Each instance gets its own difference objects rather than shared ones.
            this.m_PrevQImsgDif = new PacketTimeDifference();
            this.m_NextQImsgDif = new PacketTimeDifference();
            this.startTick = 0;
            this.stopTick = 0;


        }

    }
}
