/*
 * Decides whether an incoming message may follow the last accepted one, and keeps that last
 * accepted packet in a static field that every caller shares. A packet is accepted when the stored
 * packet's msgType is NONE, when the msgType names alternate between "even" and "odd", or when its
 * MsgDesc differs from the stored one. An accepted packet replaces the stored one. A rejected
 * packet leaves the stored one as it was.
 */
using System;
using AppFrameWork;

namespace ElteNor
{
    public static class AtomicMessageSequenceQiTPT
    {
        /// <summary>
        /// The first call accepts unconditionally only while this initial packet's msgType reads
        /// NONE.
        /// </summary>
        public static QIMsg AmsEvenOddChainPreviousPacket = new QIMsg();
        public static bool AmsEvenOddChain(QIMsg currentPacket)
        {
            Boolean _amsAllowChain = false;
            if (AmsEvenOddChainPreviousPacket.msgType == MsgType.NONE)
            {
                AmsEvenOddChainPreviousPacket = currentPacket;
                _amsAllowChain = true;
            }
            else if (AmsEvenOddChainPreviousPacket.msgType.ToString().ToLower().Contains("even") && currentPacket.msgType.ToString().ToLower().Contains("odd"))
            {
                AmsEvenOddChainPreviousPacket = currentPacket;
                _amsAllowChain = true;
            }
            else if (AmsEvenOddChainPreviousPacket.msgType.ToString().ToLower().Contains("odd") && currentPacket.msgType.ToString().ToLower().Contains("even"))
            {
                AmsEvenOddChainPreviousPacket = currentPacket;
                _amsAllowChain = true;
            }
            else if(currentPacket.MsgDesc != AmsEvenOddChainPreviousPacket.MsgDesc)
            {
                AmsEvenOddChainPreviousPacket = currentPacket;
                _amsAllowChain = true;
            }
            // A packet with the same parity and the same MsgDesc as the stored one returns false
            // on every repeat.
            return _amsAllowChain;
        }
    }
}
