/*
 * Maps message kinds to header bytes through a fixed static table. The static GetValueOrDefault
 * needs no instance. For an unmapped kind it logs a fatal-level message through FWAppObj.FWHost
 * and returns 0, so callers get a byte either way. The instance constructor does nothing.
 */
using System.Collections.Generic;
using AppFrameWork;

namespace PacketModuleLib.MPP_TPT.MPP
{
    public class ProprietaryPkt
    {
        public byte Header;

        /// <summary>
        /// Readonly static table built once per type and shared by all callers. Each value byte
        /// appears only once, but several match the headers used by the packet classes here.
        /// </summary>
        private static readonly Dictionary<MsgType, byte> HeaderMap = new Dictionary<MsgType, byte>
        {
            {MsgType.FSK_SEND_CMD_Msg, 0x1C},
            {MsgType.FSK_SEND_RSP_Msg, 0x1D},
            {MsgType.ASK_SEND_CMD_Msg, 0x2C},
            {MsgType.ASK_SEND_RSP_Msg, 0x2D},
            {MsgType.APP_SEND_CMD_Msg, 0x3E},
            {MsgType.TC_SEND_CMD_Msg, 0x4E},
            {MsgType.DCAT_SEND_CMD_Msg, 0x5E},
            {MsgType.PIN_SEND_CMD_Msg, 0x8E},
            {MsgType.FSK_RX_Response, 0x1E},
            {MsgType.FSK_RX_Notification, 0x1F},
            {MsgType.ASK_RX_Response, 0x2E},
            {MsgType.ASK_RX_Notification, 0x2F},
            {MsgType.APP_RX_Response, 0x3F},
            {MsgType.TC_RX_Response, 0x4F},
            {MsgType.DCAT_RX_Response, 0x5F},
            {MsgType.PIN_RX_Response, 0x6F},
            {MsgType.PIN_RX_Notification, 0x7F},
            {MsgType.HW_RX_Response, 0x8F}
        };

        public ProprietaryPkt()
        {

        }

        public static byte GetValueOrDefault(MsgType msgType)
        {
            // TryGetValue avoids the KeyNotFoundException an indexer lookup would throw for an
            // unmapped kind.
            if (ProprietaryPkt.HeaderMap.TryGetValue(msgType, out var value))
            {
                return value;
            }
            else
            {
                // Logs and falls back to 0 rather than throwing; callers must treat 0x00 as "not
                // found".
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FATAL_ERROR, $"ERROR: MsgType {msgType} not found in HeaderMap. Returning default value 0.");
                return 0x00;
            }
        }
    }
}
