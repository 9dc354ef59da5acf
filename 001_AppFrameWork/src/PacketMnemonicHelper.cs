/*
 * Returns a message type's packet short form, or "N/A" when that form matches a
 * PacketMnemonicNAType name.
 */
using System;

namespace AppFrameWork
{
    public static class PacketMnemonicHelper
    {
        public static string NormalizePacketMnemonic(MsgType msgType)
        {
            string shortForm = EnumHelper.GetPacketShortForm(msgType);
            if (string.IsNullOrWhiteSpace(shortForm))
                return shortForm;

            // Spaces and colons become underscores so a form like "MPP ACK" can match MPP_ACK;
            // matching ignores case.
            string normalized = shortForm.Replace(" ", "_").Replace(":", "_");
            return Enum.TryParse(normalized, true, out PacketMnemonicNAType _) ? "N/A" : shortForm;
        }
    }

    public enum PacketMnemonicNAType
    {
        FSK_Error,
        ASK_Error,
        ACK,
        NAK,
        ND,
        MPP_ACK,
        ATN
    }
}
