/*
 * Holds a set of capability values: a name, major and minor version, manufacturer code, power
 * figures, feature flags, and buffer and stream counts. Every field starts at zero, false or
 * empty. The first twelve get that value from their initializers and again from the constructor;
 * the last four get it from the constructor alone.
 */
namespace QiDataResultsModel.Models
{
    public class GetCapabilitiesModel
    {
        public GetCapabilitiesModel()
        {
            bsutName = "";
            MajorVersion = 0;
            MinorVersion = 0;
            ManufacturerCode = "";
            GuaranteedPower = 0.0;
            PotentialPower = 0.0;
            Wpid = false;
            AI = false;
            OB = false;
            DupSupport = false;
            NRS = false;
            BufferSize = 0;
            negotiablePower = 0.0;
            concurrentDataStreams = 0;
            g_coil_Rx = 0;
            estimatedK = 0;

        }
        public string bsutName = "";
        public int MajorVersion = 0;
        public int MinorVersion = 0;
        public string ManufacturerCode = "";
        public double GuaranteedPower = 0.0;
        public double PotentialPower = 0.0;
        public bool Wpid = false;
        public bool AI = false;
        public bool OB = false;
        public bool DupSupport = false;
        public int BufferSize = 0;
        public bool NRS = false;
        public double negotiablePower;
        public int concurrentDataStreams;
        public int g_coil_Rx;
        public int estimatedK;
    }
}
