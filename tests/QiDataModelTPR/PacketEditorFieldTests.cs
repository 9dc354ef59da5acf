using System.Linq;
using AppFrameWork;
using QiDataModelTPR.Helpers;
using Xunit;

namespace Tests.QiDataModelTPR
{
    public class PacketEditorFieldTests
    {
        // The exerciser's MPP specific-request editor: HelperMethods_TPR builds the fields and
        // HelperMethods_MPP_TPR.GetPayLoadByteArray reads them back by number (the request combo as
        // SpecificRequestPacketFieldNames.Request, the SRQ/freqsel selector as the literal 2004).
        [Fact]
        public void FrequencySelectRequestCarriesTheFieldIdsThePayloadParserReads()
        {
            var fields = new HelperMethods_TPR().UpdateSpecificRequestPayload_MPP(SpecificRequestField_MPP.SRQ_FREQSEL, "1");

            Assert.Equal((int)SpecificRequestPacketFieldNames.Request, fields.Single(f => f.FieldName == "Request").FieldEnumName);
            Assert.Equal(2004, fields.Single(f => f.FieldDisplayString.StartsWith("Frequency Selector")).FieldEnumName);
        }
    }
}
