using System.Collections.Generic;
using AppFrameWork;

namespace DorvoNor
{
    /// <summary>
    /// Get RPP value calc from CSV
    /// </summary>
    public class RPPOffsettable
    {
        /// <summary>
        /// Coil type enum - coll enablement 
        /// </summary>
        public CoilType coiltp = CoilType.QiLoadA10_V1;

        /// <summary> 
        /// loss to ehlm2RPPOffsetLoss and ehlm3RPPOffsetLoss for column value 2 
        /// </summary>
        public List<double> Column2LossVal = new List<double>();

        /// <summary> 
        /// loss to ehlm2RPPOffsetLoss and ehlm3RPPOffsetLoss for column value 3 
        /// </summary>
        public List<double> Column3LossVal = new List<double>();

    }
}
