using System.Collections.Generic;

namespace AppFrameWork.MOIConfiguration
{
    /// <summary>
    /// Optimum coil position found for a DUT and coil.
    /// </summary>
    public class CoilOptimumModel
    {
        public string DutName;
        public string CoilType;
        public string position;
        public CoilOptimumModel()
        {
            DutName = "";
            CoilType = "";
            position = "";
        }
    }

    /// <summary>
    /// Optimum coil values exchanged with the UI.
    /// </summary>
    public class OptimumCoilValuesModel
    {
        public List<OptCoilData> CoilValue;
        public bool sSCheck;
        public OptimumCoilValuesModel()
        {
            CoilValue = new List<OptCoilData>();
            sSCheck = false;
        }
    }

    public class OptCoilData
    {
        public string key;
        public double value;
        public OptCoilData()
        {
            key = "";
            value = 0;
        }
    }
}
