/*
 * Holds the short-fix board's identity, revision, licence, manufacturing and calibration fields,
 * filled by SysDataModel_ShortFix while it decodes FRAM blocks. The constructor zeroes the numbers
 * it names and empties both strings; ShortFix_Rev, the dates and MfrLocation keep their type
 * defaults until a block sets them.
 */
using System;

namespace CalibLibrary.SysData.Data.SystemData_ShortFix
{
    public class SysInfo_ShortFix
    {
        public int FRAM_Rev { get; set; }
        public string IDN { get; set; }
        public int SysSerialNumber { get; set; }
        public int ShortFix_Rev { get; set; }
        public int License { get; set; }
        public int Usage { get; set; }
        public DateTime Manufacturing_Date { get; set; }
        public ManufacturingLocation MfrLocation { get; set; }
        public DateTime Calibration_Date { get; set; }
        public DateTime Calibration_Due { get; set; }
        public string NAME { get; set; }

        public SysInfo_ShortFix()
        {
            FRAM_Rev = 0;
            IDN = "";
            SysSerialNumber = 0;
            License = 0;
            Usage = 0;
            NAME = "";
        }
    }
}
