/*
 * Copies the display fields of a CClinePacket into a smaller message record. It leaves out
 * Channel, SOPType, XaxisLocation and IsFWTestermessage.
 */
namespace MelreVan
{
    public class QIMessages
    {
        public string Description;
        public HeaderElement Header_Payload;
        public int Index;
        public bool IsTesterPkt;
        public string PktType;
        public double StartTime;

        public double StopTime;

        public string Value;

        public QIMessages(CClinePacket pkt)
        {
            Description = pkt.Description;
            // This copies a reference, so the message and the source packet share one
            // HeaderElement tree, and a change made through either one shows in both.
            Header_Payload = pkt.Header_Payload;
            Index = pkt.Index;
            IsTesterPkt = pkt.IsTesterPkt;
            PktType = pkt.PktType;
            StartTime = pkt.StartTime;
            StopTime = pkt.StopTime;
            Value = pkt.Value;
        }
    }
}
