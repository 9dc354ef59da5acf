using System.Collections.Generic;
using AppFrameWork;
using ElteNor;
using Xunit;

namespace Tests.Packets
{
    [Collection("FWHost")]
    public class PacketDecodeTests
    {
        public PacketDecodeTests()
        {
            // The decoders' shared test state (QIHelper) is made for the running host's mode.
            if (FWAppObj.FWHost == null)
            {
                // As the engine makes it: the settings file first, which AppController reads when it first loads.
                FWAppObj.FWHost = new Host("C3:TPR");
                FWAppObj.FWHost.ConfigurationFile.CreateCFGFile();
            }
        }

        private static QIMsg Packet(MsgType type, params byte[] bytes)
        {
            return new QIMsg { msgType = type, PktByteList = new List<byte>(bytes) };
        }

        [Fact]
        public void ConfigurationPacketIsSplitIntoItsFieldsAndScalesLaterReceivedPower()
        {
            QIPacketDataDecoder decoder = new QIPacketDataDecoder();
            // Header 0x51, then power class 1 with a 10-step maximum (50 W), reserved, and
            // Prop = 1 with count 3.
            QIMsg configuration = Packet(MsgType.Configuration, 0x51, 0x4A, 0x00, 0x83, 0x00, 0x00);
            QIMsg received = Packet(MsgType._8_bit_Received_Power, 0x04, 0x40);

            decoder.QIMessageDecoder(new List<QIMsg> { configuration, received });

            QIMsgElement maximum = configuration.iMsgElements.Find(e => e.msgDecoded == MsgDecodedEnum.Maximum_Power_Value);
            Assert.Equal(10, maximum.ParamValue);
            Assert.Equal(50, maximum.DecodedVal);
            Assert.Equal("[5:0]", maximum.bitOrderIndex);
            Assert.Equal(1, configuration.iMsgElements.Find(e => e.msgDecoded == MsgDecodedEnum.PowerClassvalue).ParamValue);
            Assert.Equal(1, configuration.iMsgElements.Find(e => e.msgDecoded == MsgDecodedEnum.Prospecificvalue).ParamValue);
            // 0x40 of 128 is half of the 50 W maximum the configuration packet set.
            Assert.Equal(25, received.iMsgElements.Find(e => e.msgDecoded == MsgDecodedEnum.Received_Power_Value).DecodedVal);
        }

        [Fact]
        public void ControlErrorIsReadAsSignedAndShortPacketsGiveNoFields()
        {
            QIMsg controlError = Packet(MsgType.Control_Error, 0x03, 0xF6);
            QIMsg shortPacket = Packet(MsgType.Control_Error, 0x03);

            new QIPacketDataDecoder().QIMessageDecoder(new List<QIMsg> { controlError, shortPacket });

            Assert.Equal(-10, controlError.iMsgElements.Find(e => e.msgDecoded == MsgDecodedEnum.Control_Error_Value).ParamValue);
            Assert.Empty(shortPacket.iMsgElements);
        }

        [Fact]
        public void MppStreamPacketsShowTheResponseTypeOfByteThreeAndEachEnabledStream()
        {
            // Stream response: stream 1 in byte 2, response type ERR_BUSY in byte 3, checksum.
            QIMsg response = Packet(MsgType.P_SDSR, 0x38, 0x00, 0x01, 0x02, 0x00);
            // Enabled data streams: bits 0 and 2 of the mask set, checksum.
            QIMsg enabled = Packet(MsgType.P_EDS, 0x28, 0x00, 0x05, 0x00);
            MPPPacketDataDecoder decoder = new MPPPacketDataDecoder();

            decoder.MPP_MessageDecoder(response);
            decoder.MPP_MessageDecoder(enabled);

            Assert.Equal("Type: ERR_BUSY", response.iMsgElements.Find(e => e.msgDecoded == MsgDecodedEnum.DATA_STREAM_RESPONSE_TYPE).ElementDes);
            Assert.Equal("Streams Bitmask: Configuration Stream, HID Stream", enabled.iMsgElements.Find(e => e.msgDecoded == MsgDecodedEnum.EDS).ElementDes);
        }
    }
}
