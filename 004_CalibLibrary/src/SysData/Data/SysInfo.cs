/*
 * Collects identifying and licensing details for a system. These are an identity string and a
 * name, serial numbers and revisions for the system and its boards, and license and usage values.
 * They also include manufacturing and calibration dates, plus license start, end and last-run
 * dates split into day, month and year ints. The class has no behaviour of its own; callers set
 * and read the properties directly. The constructor sets only some of them, and the rest start at
 * their type defaults.
 */
using System;

namespace CalibLibrary.SysData.Data
{
    public class SysInfo
    {
        /// <summary>
        /// The constructor sets IDN and NAME to empty strings, so both are non-null on a new
        /// instance until a caller assigns null.
        /// </summary>
        public string IDN { get; set; }
        public int SysSerialNumber { get; set; }
        public int SOM_SerialNumber { get; set; }
        public int SOM_Revision { get; set; }
        /// <summary>
        /// The vendor-specific, PPS_ELOAD, ADC and front-end serial and revision fields are not
        /// assigned in the constructor. As ints they still start at 0.
        /// </summary>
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
        /// <summary>
        /// The three DateTime properties are never set in the constructor, so each starts at
        /// DateTime.MinValue. Code that needs to know whether a date was loaded can compare against
        /// that value.
        /// </summary>
        public DateTime Manufacturing_Date { get; set; }
        /// <summary>
        /// MfrLocation holds the enum value 0 until it is set.
        /// </summary>
        public ManufacturingLocation MfrLocation { get; set; }
        public DateTime Calibration_Date { get; set; }
        public DateTime Calibration_Due { get; set; }
        public string NAME { get; set; }
        public int NO_OF_POINTS { get; set; }
        public int TEMP_LICENSE { get; set; }
        // License start date and time
        public int License_Start_Date { get; set; }
        public int License_Start_Month { get; set; }
        public int License_Start_Year { get; set; }
        // License end date and time
        public int License_End_Date { get; set; }
        public int License_End_Month { get; set; }
        public int License_End_Year { get; set; }
        /// <summary>
        /// Like the start and end triples above, the last-run date is split into ints. No calendar
        /// check is made, and turning any of these triples into a DateTime is left to the caller.
        /// </summary>
        public int License_LastRun_Date { get; set; }
        public int License_LastRun_Month { get; set; }
        public int License_LastRun_Year { get; set; }



        /// <summary>
        /// Assigns only the two strings and some of the ints. The ints set to zero here already
        /// have that value by default.
        /// </summary>
        public SysInfo()
        {
            IDN = "";
            SysSerialNumber = 0;
            SOM_SerialNumber = 0;
            SOM_Revision = 0;
            License = 0;
            Usage = 0;
            NAME = "";
            NO_OF_POINTS = 0;
            TEMP_LICENSE = 0;
            License_Start_Date = 0;
            License_Start_Month = 0;
            License_Start_Year = 0;
            License_End_Date = 0;
            License_End_Month = 0;
            License_End_Year = 0;
            License_LastRun_Date = 0;
            License_LastRun_Month = 0;
            License_LastRun_Year = 0;
        }
    }
}
