using PacketModuleLib;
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
    }
}
