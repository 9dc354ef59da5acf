/*
 * Packet kinds: FSK 0 to Information 4 carry Description text, while Ping 5 through Negotiation 8
 * have none.
 */
using System.ComponentModel;

namespace AppFrameWork
{
    public enum PacketTypeEnum
    {
        [Description("FSK")] FSK,
        [Description("ASK")] ASK,
        [Description("MPP ASK")] MPP_ASK,
        [Description("MPP FSK")] MPP_FSK,
        [Description("Information")] Information
        , Ping = 5
        , Identification_Configuration = 6
        , Power_Transfer = 7
        , Negotiation = 8
    }
}
