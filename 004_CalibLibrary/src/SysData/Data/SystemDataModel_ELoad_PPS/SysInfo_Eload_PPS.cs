/*
 * Holds the identity, revision, licence, manufacturing and calibration fields of the Eload/PPS
 * system data as plain settable properties. The constructor zeroes the numbers it names and
 * empties both strings; Eload_PPS_Revision, the dates and MfrLocation keep their type defaults
 * until set.
 */
using System;

namespace CalibLibrary.SysData.Data.SystemDataModel_ELoad_PPS
{
    public class SysInfo_Eload_PPS
    {
        public int FRAM_Rev { get; set; }
        public string IDN { get; set; }
        public int SysSerialNumber { get; set; }
        public int Eload_PPS_Revision { get; set; }
        public int License { get; set; }
        public int Usage { get; set; }
        public DateTime Manufacturing_Date { get; set; }
        public ManufacturingLocation MfrLocation { get; set; }
        public DateTime Calibration_Date { get; set; }
        public DateTime Calibration_Due { get; set; }
        public string NAME { get; set; }

        public SysInfo_Eload_PPS()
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
