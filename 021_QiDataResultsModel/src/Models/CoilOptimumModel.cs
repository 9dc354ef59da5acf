/*
 * Plain data holders whose constructors give every field an empty string, false, zero or an empty
 * list, so each new instance starts without null fields; OptimumCoilValuesModel gathers
 * OptCoilData key/value pairs.
 */
using System.Collections.Generic;

namespace QiDataResultsModel.Models
{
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
    public class OptimumCoilValuesModel
    {
        public List<OptCoilData> CoilValue;
        public bool sSCheck;
        public OptimumCoilValuesModel()
        {
            // Starting with an empty list lets callers add entries at once without a null check.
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
