/*
 * Holds the identity, board serial and revision, manufacturing, calibration, rework and power-on
 * fields that SysDataFeBoard decodes from FRAM blocks into one shared instance. Each property is a
 * plain settable value with no checks. The decoder fills them one block group at a time, so fields
 * of a block that was never found or failed keep their constructor or type-default values.
 */
using System;

namespace CalibLibrary.SysData.Data.SysDetailsFeBoard.Model
{
    public class SysInfoFe
    {
        
        public string IDN { get; set; }
        public int SysSerialNumber { get; set; }
        public int SOM_SerialNumber { get; set; }
        public int SOM_Revision { get; set; }
        public int VendorSpecificBoard_SerialNumber { get; set; }
        public int VendorSpecificBoard_Revision { get; set; }
        public int PPS_ELOAD_SerialNumber { get; set; }
        public int PPS_ELOAD_Revision { get; set; }
        public int ADC_SerialNumber { get; set; }
        public int ADC_Revision { get; set; }
        public int Frontend_TPR_SerialNumber { get; set; }
        public int Frontend_TPR_Revision { get; set; }
        public int Frontend_TPT_SerialNumber { get; set; }
        public int Frontend_TPT_Revision { get; set; }
        public int License { get; set; }
        public int Usage { get; set; }
        public DateTime Manufacturing_Date { get; set; }
        public ManufacturingLocation MfrLocation { get; set; }
        public DateTime Calibration_Date { get; set; }
        public DateTime Calibration_Due { get; set; }
        public string NAME { get; set; }
        public int NO_OF_POINTS { get; set; }
        public int TPT_Rework_Info_1 { get; set; }
        public int TPT_Rework_Info_2 { get; set; }
        public int TPT_Rework_Info_3 { get; set; }
        public int TPT_Rework_Info_4 { get; set; }
        public int TPT_Rework_Info_5 { get; set; }
        public int TPT_Rework_Info_6 { get; set; }

        /// <summary>
        /// The decoder builds this from two 16-bit halves; the Last_Equipment_On_* parts below are
        /// kept as separate integers rather than one DateTime.
        /// </summary>
        public int Equipment_On_Cycle { get; set; }
        public int Last_Equipment_On_Date { get; set; }
        public int Last_Equipment_On_Month { get; set; }
        public int Last_Equipment_On_Year { get; set; }
        public int Last_Equipment_On_Hour { get; set; }
        public int Last_Equipment_On_Min { get; set; }
        public int Last_Equipment_On_Sec { get; set; }

        /// <summary>
        /// Sets the two strings to empty and the listed integers to zero; the serial/revision pairs
        /// not named here are zero anyway as int defaults, while the three DateTime fields stay at
        /// DateTime.MinValue and MfrLocation at the enum's zero value until a block sets them.
        /// </summary>
        public SysInfoFe()
        {
            IDN = "";
            SysSerialNumber = 0;
            SOM_SerialNumber = 0;
            SOM_Revision = 0;
            License = 0;
            Usage = 0;
            NAME = "";
            NO_OF_POINTS = 0;
            TPT_Rework_Info_1 = 0;
            TPT_Rework_Info_2 = 0;
            TPT_Rework_Info_3 = 0;
            TPT_Rework_Info_4 = 0;
            TPT_Rework_Info_5 = 0;
            TPT_Rework_Info_6 = 0;
            Equipment_On_Cycle = 0;
            Last_Equipment_On_Date = 0;
            Last_Equipment_On_Month = 0;
            Last_Equipment_On_Year = 0;
            Last_Equipment_On_Hour = 0;
            Last_Equipment_On_Min = 0;
            Last_Equipment_On_Sec = 0;
        }
    }
}
