/*
 * Holds eight debug switches: signal strength, firmware writes and reads, Qi packet and ADC data
 * reads from firmware, packet decode raw data, and raw coil and rectified data. Each switch starts
 * false from both its initializer and the constructor.
 */
namespace MelreVan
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
