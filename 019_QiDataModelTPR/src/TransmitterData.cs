#region "USING"
#endregion

namespace QiDataModelTPR
{
    #region CLASS
    /// <summary>
    /// Holds a min, target and max triple. The constructor stores the values as given and does not
    /// check their order.
    /// </summary>
    public class TransmitterData
    {
        #region VARIVABLE
        ///<summary>
        /// This is to add Dmax value
        /// </summary>        
        public double dMinvalue = 0;
        public double dTargetvalue = 0;
        public double dmaxvalue = 0;
        #endregion
        #region CONSTRUCTOR
        ///<summary>
        /// This is to add TransmitterData
        /// </summary>        
        public TransmitterData(double dMin, double dTarget, double dMax)
        {
            dMinvalue = dMin;
            dTargetvalue = dTarget;
            dmaxvalue = dMax;
        }
        #endregion
    }
    #endregion
}
