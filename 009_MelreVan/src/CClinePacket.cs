/*
 * Describes one captured packet: its timing, channel, type strings, a header and payload tree, and
 * a value. The constructor presets every field, so strings start empty and numbers start at zero.
 */
namespace MelreVan
{
    public class CClinePacket
    {
        public int Channel;
        public string Description;
        public HeaderElement Header_Payload;
        public int Index;
        public bool IsTesterPkt;
        public string PktType;
        public string SOPType;
        public double StartTime;
        public double StopTime;
        public double XaxisLocation;
        public bool IsFWTestermessage;
        public string Value;

        public CClinePacket()
        {
            Index = 0;
            StartTime = 0.0;
            StopTime = 0.0;
            Channel = 0;
            IsTesterPkt = false;
            PktType = "";
            Description = "";
            SOPType = "";
            XaxisLocation = 0.0;
            // Header_Payload starts as an empty HeaderElement rather than null, so callers can add
            // child elements without a null check.
            Header_Payload = new HeaderElement();
            IsFWTestermessage = false;
            Value = "";
        }
    }
}
