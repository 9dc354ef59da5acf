/*
 * Groups string lists stored under object keys with a list of chart entries, each pairing a type
 * string with axis values; the constructor creates both collections empty.
 */
using System.Collections.Generic;

namespace TelroTra
{
    public class PowerDataModel
    {
        /// <summary>
        /// Keys are typed object, so lookups match by the key type's own Equals and GetHashCode.
        /// </summary>
        public Dictionary<object, List<string>> PowerDataPoint = null;
        public List<ChartPowerDataModel> ChartPowerDataModels = null;

        public PowerDataModel()
        {
            PowerDataPoint = new Dictionary<object, List<string>>();
            ChartPowerDataModels = new List<ChartPowerDataModel>();
        }
    }

    public class ChartPowerDataModel
    {
        public string ChartType = "";
        public object XAxis = null;
        public object YAxis = null;

        public ChartPowerDataModel(string chartType, object xAxis, object yAxis)
        {
            ChartType = chartType;
            XAxis = xAxis;
            YAxis = yAxis;
        }

        /// <summary>
        /// XAxis stays null here, so readers must handle a chart entry with no x value.
        /// </summary>
        public ChartPowerDataModel(string chartType, object yAxis)
        {
            ChartType = chartType;
            YAxis = yAxis;
        }
    }
}
