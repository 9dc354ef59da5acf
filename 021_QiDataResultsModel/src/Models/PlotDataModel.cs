/*
 * Groups plot points by integer channel key.
 */
using System.Collections.Generic;
using PelvoTec.DataPoints;

namespace QiDataResultsModel.Models
{
    public class PlotDataModel
    {
        public PlotDataModel()
        {
            ChannelPoints = new Dictionary<int, List<BasePoint>>();
        }
        /// <summary>
        /// Keeps the caller's dictionary itself rather than a copy, so later changes on either side
        /// are shared; a null argument stays null.
        /// </summary>
        public PlotDataModel(Dictionary<int, List<BasePoint>> channelPoints)
        {
            ChannelPoints = channelPoints;
        }
        public Dictionary<int, List<BasePoint>> ChannelPoints;
    }

}
