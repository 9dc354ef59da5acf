using System.Collections.Generic;

namespace CalibLibrary.SysData.Data
{
    /// <summary>
    /// One channel's over-limit settings, together with the events logged for it.
    /// </summary>
    public class OvtChannelData
    {
        public int ChannelIndex { get; set; }
        public int No_Of_Points { get; set; }
        /// <summary>
        /// Worked example for channel 2: 0x03DE + 2 * 0x18 = 0x040E, so Count sits at 0x0410 and
        /// TrackingIndex at 0x0412.
        /// </summary>
        public int Limit { get; set; } // From 0x03DE + Channel*0x18 + 0
        /// <summary>
        /// Because bit 15 is a flag, a raw 0x8005 means collection is on, with 5 in the low 15
        /// bits.
        /// </summary>
        public int Count { get; set; } // From 0x03DE + Channel*0x18 + 2; bit 15 is Continuous Collection flag
        /// <summary>
        /// The high byte picks the category. For example, 0x0203 lies in the overcurrent range.
        /// </summary>
        public int TrackingIndex { get; set; } // From 0x03DE + Channel*0x18 + 4; 0x0000 none, 0x0001-0x00FF indicates overtemp, 0x100-0x01FF indicates undervoltage, 0x0200-0x02FF indicates overcurrent, 0x0300-0x03FF indicates overpower, 0x0400-0x04FF indicates drift of 'V' measurement, 0x0500-0x05FF indicates drift of 'I' measurement
        public List<OvtData> OvtDataList { get; set; }

        // Empty Constructor
        public OvtChannelData()
        {
            ChannelIndex = 0;
            No_Of_Points = 0;
            Limit = 0;
            Count = 0;
            TrackingIndex = 0;
            // Starts as an empty list, never null, so callers can add to it without a check.
            OvtDataList = new List<OvtData>();
        }
    }

    public class OvtData
    {
        /// <summary>
        /// Set only through the constructor. The date and time parts are stored as given, with no
        /// calendar check.
        /// </summary>
        public int Index { get; private set; }
        public int Value { get; private set; }
        public int Day { get; private set; }
        public int Month { get; private set; }
        public int Year { get; private set; }
        public int Hour { get; private set; }
        public int Minute { get; private set; }
        public int Second { get; private set; }

        // Full Field Constructor
        public OvtData(int index, int value, int day, int month, int year, int hour, int minute, int seconds)
        {
            Index = index;
            Value = value;
            Day = day;
            Month = month;
            Year = year;
            Hour = hour;
            Minute = minute;
            Second = seconds;
        }

    }

    
}
