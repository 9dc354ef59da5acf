/*
 * Holds rework entries for three boards as integer slots, plus a point count. The vendor-specific
 * and Eload boards have four slots each and the SOM board has two.
 */
namespace CalibLibrary.SysData.Data
{
    public class ReworkInformation
    {
        /// <summary>
        /// Unused rework slots stay at 0. Zero is the only sign of an empty slot, so it cannot be
        /// told apart from a stored zero.
        /// </summary>
        public int NO_OF_POINTS { get; set; }
        public int VendorSpecificBoard_Rework1 { get; set; }
        public int VendorSpecificBoard_Rework2 { get; set; }
        public int VendorSpecificBoard_Rework3 { get; set; }
        public int VendorSpecificBoard_Rework4 { get; set; }
        public int SOMBoard_Rework1 { get; set; }
        public int SOMBoard_Rework2 { get; set; }
        public int EloadBoard_Rework1 { get; set; }
        public int EloadBoard_Rework2 { get; set; }
        public int EloadBoard_Rework3 { get; set; }
        public int EloadBoard_Rework4 { get; set; }

        /// <summary>
        /// Sets all 11 properties to 0.
        /// </summary>
        public ReworkInformation()
        {
            NO_OF_POINTS = 0;
            VendorSpecificBoard_Rework1 = 0;
            VendorSpecificBoard_Rework2 = 0;
            VendorSpecificBoard_Rework3 = 0;
            VendorSpecificBoard_Rework4 = 0;
            SOMBoard_Rework1 = 0;
            SOMBoard_Rework2 = 0;
            EloadBoard_Rework1 = 0;
            EloadBoard_Rework2 = 0;
            EloadBoard_Rework3 = 0;
            EloadBoard_Rework4 = 0;
        }
    }
}
