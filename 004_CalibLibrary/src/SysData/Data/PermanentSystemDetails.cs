/*
 * Stores a number and a revision for each of six boards or modules, plus a point count, all as
 * ints that stay zero until set.
 */
namespace CalibLibrary.SysData.Data
{
    /// <summary>
    /// Each part has a matching _Number and _Revision property. Adding a part means adding both
    /// properties and zeroing both in the constructor, so the layout stays consistent.
    /// </summary>
    public class PermanentSystemDetails
    {
        public int NO_OF_POINTS { get; set; }
        public int SOM_Board_Number { get; set; }
        public int SOM_Board_Revision { get; set; }
        public int VendorSpecificBoard_Number { get; set; }
        public int VendorSpecificBoard_Revision { get; set; }
        public int PPS_Eload_Number { get; set; }
        public int PPS_Eload_Revision { get; set; }
        public int ADC_Number { get; set; }
        public int ADC_Revision { get; set; }
        public int Frontend_TPR_Number { get; set; }
        public int Frontend_TPR_Revision { get; set; }
        public int Frontend_TPT_Number { get; set; }
        public int Frontend_TPT_Revision { get; set; }

        /// <summary>
        /// All 13 properties are reset to 0, which is also the int default.
        /// </summary>
        public PermanentSystemDetails()
        {
            NO_OF_POINTS = 0;
            SOM_Board_Number = 0;
            SOM_Board_Revision = 0;
            VendorSpecificBoard_Number = 0;
            VendorSpecificBoard_Revision = 0;
            PPS_Eload_Number = 0;
            PPS_Eload_Revision = 0;
            ADC_Number = 0;
            ADC_Revision = 0;
            Frontend_TPR_Number = 0;
            Frontend_TPR_Revision = 0;
            Frontend_TPT_Number = 0;
            Frontend_TPT_Revision = 0;

        }
    }
}
