namespace SQLiteORM
{
    /// <summary>
    /// This query object should be used to filter the test cases in database by means 
    /// of hardware type, cts version , Power profile, RFO escape cases
    /// </summary>
    public class QiQueryObject
    {
        /// <summary>
        /// This is a mandatory element to considered by user. Setting this value to 
        /// HWType.NONE will result in fetching the all the test cases in the qi_compliance_model
        /// </summary>
        public HWType HardwareType { get; set; } = HWType.NONE;
        /// <summary>
        /// To be considered by user
        /// </summary>
        public CTS_Version CTS_SpecificationVersion { get; set; } = CTS_Version.NONE;
        /// <summary>
        /// To be considered by user
        /// </summary>
        public PowerProfile PowerProfile { get; set; } = PowerProfile.NONE;

        /// <summary>
        /// Item1 switches the position-mode filter on; Item2 gives the mode matched against
        /// APPMODE.
        /// </summary>
        public (bool, HWType) IsPositionFilter { get; set; } = (false, HWType.NONE);
    }


}
