using AppFrameWork;
using QiDataModelTPR.Helpers;
using QiDataResultsModel.Models;
using Xunit;

namespace Tests.QiDataModelTPR
{
    [Collection("FWHost")]
    public class PacketChecksumTests
    {
        public PacketChecksumTests()
        {
            // The packet helpers read the shared test state (QIHelper), which is made for the running host's mode.
            if (FWAppObj.FWHost == null)
            {
                FWAppObj.FWHost = new Host("C3:TPR");
                FWAppObj.FWHost.ConfigurationFile.CreateCFGFile();
            }
        }

        // The BERT checksum of a packet is its header XORed with its own payload bytes only: a
        // packet without payload that follows one with payload in the same phase keeps its header.
        [Fact]
        public void PacketWithoutPayloadGetsItsHeaderAsChecksumAfterAPacketWithPayload()
        {
            var withPayload = new QiPacketInfoModel { msgType = MsgType._8_bit_Proprietary };
            withPayload.SelectedPacketsPayLoadList.Add(new QiPacketField { FieldEnumName = FieldEnumName.ProprietaryMode, SelectedValue = "5A" });
            var withoutPayload = new QiPacketInfoModel { msgType = MsgType._8_bit_Proprietary };
            var info = new QiControllerInfoModel();
            info.RunTime.Add(withPayload);
            info.RunTime.Add(withoutPayload);

            new HelperMethods_MPP_TPR().UpdateChecksumValue(info);

            byte header = unchecked((byte)MsgType._8_bit_Proprietary);
            Assert.Equal(header ^ 0x5A, withPayload.Checksum_Value);
            Assert.Equal(header, withoutPayload.Checksum_Value);
        }
    }
}
