/*
 * Carries a raw power-data dictionary and a list of chart models together, storing both references
 * exactly as passed to the constructor, in public fields.
 */
using System.Collections.Generic;

namespace AppFrameWork.PacketStreaming.PowerData
{
    public class PowerDataModelUI
    {
        public Dictionary<object, List<string>> PowerDataPoint = null;
        public List<ChartPowerDataModel> ChartPowerDataModels = null;

        public PowerDataModelUI(Dictionary<object, List<string>> powerDataPoint, List<ChartPowerDataModel> chartPowerDataModels)
        {
            PowerDataPoint = powerDataPoint;
            ChartPowerDataModels = chartPowerDataModels;
        }
    }
}
