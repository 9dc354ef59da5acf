using AppFrameWork;
using DorvoNor;
using PacketModuleLib;
using PacketModuleLib.MPP_TPT.EPP;
using Xunit;

namespace Tests.Packets
{
    public class PayloadBuilderTests
    {
        [Fact]
        public void ControlErrorValueIsEncodedAsTwosComplementByte()
        {
            var packet = new ControlErrorPacket();
            packet.Add_B0_ControlErrorValue(-1);
            Assert.Equal(new byte[] { 0xFF }, packet.GetControlErrorPacketPayload);
        }

        [Fact]
        public void NineteenByteTransportHeaderAnnouncesNineteenBytes()
        {
            // Headers 0x80 to 0xDF carry 8 + (header - 0x80) / 8 payload bytes: 0xD8 gives 19.
            Assert.Equal(0xD8, new AuxiliaryDataTransport_PTx(MsgType.ADT_19).Header);
            Assert.Equal(0xD9, new AuxiliaryDataTransport_PTx(MsgType.ADTStop_19).Header);
        }

        [Fact]
        public void ResetMessageHasItsOwnPacketIndexBit()
        {
            // Each type gets the bit after the one before it in the enum, so the OR-ed mask can
            // tell a reset from a system action request.
            var helper = new Helper();
            Assert.Equal(helper.GetPicoScopepacketindex(MsgType.RefreshDRP) << 1, helper.GetPicoScopepacketindex(MsgType.ResetRp));
        }
    }
}
