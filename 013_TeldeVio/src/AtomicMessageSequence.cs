/*
 * Decides whether an incoming packet counts as a change from the last accepted one, kept in one
 * static field shared by every caller. Each accepted packet replaces it, so results depend on call
 * order.
 */
using System;
using System.Linq;

namespace TeldeVio
{
    public static class AtomicMessageSequence
    {
        public static QIMsg AmsEvenOddChainPreviousPacket = new QIMsg();
        public static bool AmsEvenOddChain(QIMsg currentPacket)
        {
            bool ChangeInPacket = false;
            // While the stored packet still has type NONE, the first packet passed in is accepted
            // unconditionally.
            if (AmsEvenOddChainPreviousPacket.msgType == TeldeVio.MsgType.NONE)
            {
                AmsEvenOddChainPreviousPacket = currentPacket;
                ChangeInPacket = true;
            }
            else if (AmsEvenOddChainPreviousPacket.msgType.ToString().ToLower().Contains("even") && currentPacket.msgType.ToString().ToLower().Contains("odd"))
            {
                AmsEvenOddChainPreviousPacket = currentPacket;
                ChangeInPacket = true;
            }
            else if (AmsEvenOddChainPreviousPacket.msgType.ToString().ToLower().Contains("odd") && currentPacket.msgType.ToString().ToLower().Contains("even"))
            {
                AmsEvenOddChainPreviousPacket = currentPacket;
                ChangeInPacket = true;
            }
            else if (currentPacket.MsgDesc != AmsEvenOddChainPreviousPacket.MsgDesc)
            {
                // Same-parity types, or types naming neither even nor odd, count as a change only
                // when MsgDesc differs; otherwise the stored packet stays and false is returned.
                AmsEvenOddChainPreviousPacket = currentPacket;
                ChangeInPacket = true;
            }
            return ChangeInPacket;
        }
    }
}
