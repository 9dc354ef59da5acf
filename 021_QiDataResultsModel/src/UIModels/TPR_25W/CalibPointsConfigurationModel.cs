/*
 * Holds a calibration points switch, off by default, plus separate load and voltage integer lists
 * that start empty, not null.
 */
using System.Collections.Generic;

namespace QiDataResultsModel.UIModels.TPR_25W
{
    public class CalibPointsConfigurationModel
    {
        public bool IsEnabled;

        public List<int> load;
        public List<int> voltage;

        public CalibPointsConfigurationModel()
        {
            IsEnabled = false;
            load = new List<int>();
            voltage = new List<int>();
        }

    }
}
