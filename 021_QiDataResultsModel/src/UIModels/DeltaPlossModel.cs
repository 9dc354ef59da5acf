/*
 * Holds an enable flag and a calibration point index; new instances are enabled and set to INDEX1.
 */
using AppFrameWork;

namespace QiDataResultsModel.UIModels
{
    public class DeltaPlossModel
    {
        public bool IsEnabled;
        public CalibPointIndex CalibPointInd;

        public DeltaPlossModel()
        {
            this.IsEnabled = true;
            this.CalibPointInd = CalibPointIndex.INDEX1;
        }
    }
}
