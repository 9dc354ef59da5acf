/*
 * Holds a flat set of integers as a plain mutable record: ten numbered license values, ten
 * matching temporary ones, a validity value and the hour, minute and second of a last run. It has
 * no behaviour; callers read and write the properties directly, and a new instance starts with
 * every value at zero.
 */
namespace CalibLibrary.SysData.Data
{
    /// <summary>
    /// No property checks its input, so any int, including negative values, is stored as given.
    /// </summary>
    public class MPP_LicenseUpdate
    {
        /// <summary>
        /// The LICENSE_ series runs 2 to 11 with no LICENSE_1, and TEMP_LICENSE_ uses the same
        /// suffixes, giving each number one plain and one temporary slot.
        /// </summary>
        public int LICENSE_2
        {
            get;
            set;
        }

        public int LICENSE_3
        {
            get;
            set;
        }

        public int LICENSE_4
        {
            get;
            set;
        }

        public int LICENSE_5
        {
            get;
            set;
        }

        public int LICENSE_6
        {
            get;
            set;
        }

        public int LICENSE_7
        {
            get;
            set;
        }

        public int LICENSE_8
        {
            get;
            set;
        }

        public int LICENSE_9
        {
            get;
            set;
        }

        public int LICENSE_10
        {
            get;
            set;
        }

        public int LICENSE_11
        {
            get;
            set;
        }

        public int TEMP_LICENSE_2
        {
            get;
            set;
        }

        public int TEMP_LICENSE_3
        {
            get;
            set;
        }

        public int TEMP_LICENSE_4
        {
            get;
            set;
        }

        public int TEMP_LICENSE_5
        {
            get;
            set;
        }

        public int TEMP_LICENSE_6
        {
            get;
            set;
        }

        public int TEMP_LICENSE_7
        {
            get;
            set;
        }

        public int TEMP_LICENSE_8
        {
            get;
            set;
        }

        public int TEMP_LICENSE_9
        {
            get;
            set;
        }

        public int TEMP_LICENSE_10
        {
            get;
            set;
        }

        public int TEMP_LICENSE_11
        {
            get;
            set;
        }

        /// <summary>
        /// Kept as an int, not a bool, so any value is accepted; this class gives no meaning to
        /// particular values.
        /// </summary>
        public int TEMP_LICENSE_Valid
        {
            get;
            set;
        }

        /// <summary>
        /// The last-run time is stored as three separate parts with no date, so an hour of 25 is
        /// not rejected.
        /// </summary>
        public int License_LastRun_Hour
        {
            get;
            set;
        }

        public int License_LastRun_Minute
        {
            get;
            set;
        }

        public int License_LastRun_Second
        {
            get;
            set;
        }

        /// <summary>
        /// Assigns zero to all 24 properties, the same value an int auto-property already starts
        /// with.
        /// </summary>
        public MPP_LicenseUpdate()
        {
            this.LICENSE_2 = 0;
            this.LICENSE_3 = 0;
            this.LICENSE_4 = 0;
            this.LICENSE_5 = 0;
            this.LICENSE_6 = 0;
            this.LICENSE_7 = 0;
            this.LICENSE_8 = 0;
            this.LICENSE_9 = 0;
            this.LICENSE_10 = 0;
            this.LICENSE_11 = 0;
            this.TEMP_LICENSE_2 = 0;
            this.TEMP_LICENSE_3 = 0;
            this.TEMP_LICENSE_4 = 0;
            this.TEMP_LICENSE_5 = 0;
            this.TEMP_LICENSE_6 = 0;
            this.TEMP_LICENSE_7 = 0;
            this.TEMP_LICENSE_8 = 0;
            this.TEMP_LICENSE_9 = 0;
            this.TEMP_LICENSE_10 = 0;
            this.TEMP_LICENSE_11 = 0;
            this.TEMP_LICENSE_Valid = 0;
            this.License_LastRun_Hour = 0;
            this.License_LastRun_Minute = 0;
            this.License_LastRun_Second = 0;
        }
    }
}
