/*
 * Holds receiver coil limits and thresholds with preset defaults, and a separate holder for
 * rectified power, current and voltage readings.
 */
using System.Collections.Generic;

namespace QiDataResultsModel.Models
{
    public class RxCoilModel
    {
        public string CoilType;

        public double ThresholdVolatge;

        public double CoilVolatge;

        public double QThershold;

        public double OverVoltageDcLimit;

        public double OverVoltageAcLimit;

        public double UnderVoltageLimit;

        public double OverCurrentLimit;

        public double ControlErrorLimit;

        public List<string> SupportedCoilTypes;

        public List<string> mpptpR_CoilTypeList;

        /// <summary>
        /// Presets the numeric limits. SupportedCoilTypes is not created by this constructor, so it
        /// is null until something assigns it.
        /// </summary>
        public RxCoilModel()
        {
            CoilType = "";
            ThresholdVolatge = 0.0f;
            CoilVolatge = 2400.0f;
            QThershold = 2000.0f;
            OverVoltageAcLimit = 18000;
            OverVoltageDcLimit = 18000;
            OverCurrentLimit = 3600;
            ControlErrorLimit = 128;
            UnderVoltageLimit = 1000;
            // Each instance builds its own copy of this list with these three names, so editing
            // one model's list leaves the others unchanged.
            mpptpR_CoilTypeList = new List<string>()
            {   "TPR_MPP1",
                "TPR_MPP4",
                "TPR_MPP4_Configuration_B"
            };
        }
    }

    public class RxCoilRectifiedReadingsModel
    {
        public double RxPower;
        public double RectifiedCurrent;
        public double RectifiedVoltage;

        public RxCoilRectifiedReadingsModel()
        {
            RxPower = 0.0;
            RectifiedCurrent = 0.0;
            RectifiedVoltage = 0.0;
        }
    }
}
