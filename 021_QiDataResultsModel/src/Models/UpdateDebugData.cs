/*
 * A set of debug switches for signal strength, firmware reads and writes, and raw data dumps.
 * Every flag starts false, set both by the field initializers and again by the constructor, so a
 * new instance has all of them off.
 */
namespace QiDataResultsModel.Models
{
    public class UpdateDebugData
    {

        public bool DebugSignalStrength = false;
        public bool WritetoFW = false;
        public bool ReadFromFw = false;
        public bool ReadQIpacketsDatafromFW = false;
        public bool ReadADCDatafromFW = false;
        public bool packetDecodeRawdata = false;
        public bool CoilChunkingRawData = false;
        public bool RectifiedChuckingRawData = false;
        public UpdateDebugData()
        {
            DebugSignalStrength = false;
            WritetoFW = false;
            ReadFromFw = false;
            ReadQIpacketsDatafromFW = false;
            ReadADCDatafromFW = false;
            packetDecodeRawdata = false;
            CoilChunkingRawData = false;
            RectifiedChuckingRawData = false;
        }
    }
    
}
