/*
 * Plain data holders for device and license details: two parallel sets of license counters,
 * per-board rework counters, and a SysInfo record of identity, serial and revision numbers, dates
 * and license date parts. None of them has behavior. Their constructors or field initializers
 * start every integer at zero and every string as empty, so a new object reads as zeros rather
 * than nulls until it is filled. The DateTime fields and MfrLocation are never set here and keep
 * their type defaults.
 */
using System;
using CalibLibrary;

namespace TelroTra.SysData
{
    /// <summary>
    /// Ten LICENSE values and ten TEMP_LICENSE values, paired by the same numeric suffix from 2
    /// through 11.
    /// </summary>
    public class LicenseBlock2
    {
        public int LICENSE_2 { get; set; }
        public int LICENSE_3 { get; set; }
        public int LICENSE_4 { get; set; }
        public int LICENSE_5 { get; set; }
        public int LICENSE_6 { get; set; }
        public int LICENSE_7 { get; set; }
        public int LICENSE_8 { get; set; }
        public int LICENSE_9 { get; set; }
        public int LICENSE_10 { get; set; }
        public int LICENSE_11 { get; set; }

        public int TEMP_LICENSE_2 { get; set; }
        public int TEMP_LICENSE_3 { get; set; }
        public int TEMP_LICENSE_4 { get; set; }
        public int TEMP_LICENSE_5 { get; set; }
        public int TEMP_LICENSE_6 { get; set; }
        public int TEMP_LICENSE_7 { get; set; }
        public int TEMP_LICENSE_8 { get; set; }
        public int TEMP_LICENSE_9 { get; set; }
        public int TEMP_LICENSE_10 { get; set; }
        public int TEMP_LICENSE_11 { get; set; }

        /// <summary>
        /// Sets every property to zero, which restates the default an int property already has.
        /// </summary>
        public LicenseBlock2()
        {
            LICENSE_2 = 0;
            LICENSE_3 = 0;
            LICENSE_4 = 0;
            LICENSE_5 = 0;
            LICENSE_6 = 0;
            LICENSE_7 = 0;
            LICENSE_8 = 0;
            LICENSE_9 = 0;
            LICENSE_10 = 0;
            LICENSE_11 = 0;

            TEMP_LICENSE_2 = 0;
            TEMP_LICENSE_3 = 0;
            TEMP_LICENSE_4 = 0;
            TEMP_LICENSE_5 = 0;
            TEMP_LICENSE_6 = 0;
            TEMP_LICENSE_7 = 0;
            TEMP_LICENSE_8 = 0;
            TEMP_LICENSE_9 = 0;
            TEMP_LICENSE_10 = 0;
            TEMP_LICENSE_11 = 0;
        }
    }


    /// <summary>
    /// Rework counters: four for the base board and two each for the SOM, Eload and Noise boards,
    /// all zero from their initializers because there is no constructor.
    /// </summary>
    public class ReworkInformation
    {
        public int Base_Board_Rework1 = 0;
        public int Base_Board_Rework2 = 0;
        public int Base_Board_Rework3 = 0;
        public int Base_Board_Rework4 = 0;
        public int SOM_Board_Rework1 = 0;
        public int SOM_Board_Rework2 = 0;
        public int Eload_Board_Rework1 = 0;
        public int Eload_Board_Rework2 = 0;
        public int Noise_Board_Rework1 = 0;
        public int Noise_Board_Rework2 = 0;
    }


    /// <summary>
    /// Uses public fields rather than properties, so callers read and write each value directly.
    /// </summary>
    public class SysInfo
    {
        public string IDN;
        public int SysSerialNumber;
        public int SOM_SerialNumber;
        public int SOM_Revision;
        public int BaseBoard_SerialNumber;
        public int BaseBoard_Revision;
        public int ELoad_SerialNumber;
        public int ELoad_Revision;
        public int NoiceBoard_Number;
        public int NoiceBoard_Revision;
        /// <summary>
        /// License and Usage are zeroed twice, once here and again in the constructor, and both
        /// give zero.
        /// </summary>
        public int License = 0;
        public int Usage = 0;
        /// <summary>
        /// Not assigned in the constructor, so this holds default(DateTime), which is
        /// DateTime.MinValue, until a caller sets it.
        /// </summary>
        public DateTime Manufacturing_Date;
        public ManufacturingLocation MfrLocation;
        public DateTime Calibration_Date;
        public DateTime Calibration_Due;

        public string NAME;
        public int TEMP_LICENSE;
        /// <summary>
        /// License start, end and last-run dates are kept as separate day, month and year ints. All
        /// are zero after construction, and new DateTime with year, month or day zero throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public int License_Start_Date;
        public int License_Start_Month;
        public int License_Start_Year;
        public int License_End_Date;
        public int License_End_Month;
        public int License_End_Year;
        public int License_LastRun_Date;
        public int License_LastRun_Month;
        public int License_LastRun_Year;

        /// <summary>
        /// Strings start as empty rather than null, so string operations on a new instance do not
        /// fail on a null reference.
        /// </summary>
        public SysInfo()
        {
            IDN = "";
            SysSerialNumber = 0;
            SOM_SerialNumber = 0;
            SOM_Revision = 0;
            BaseBoard_SerialNumber = 0;
            BaseBoard_Revision = 0;
            ELoad_SerialNumber = 0;
            ELoad_Revision = 0;
            NoiceBoard_Number = 0;
            NoiceBoard_Revision = 0;
            License = 0;
            Usage = 0;
            NAME = "";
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
