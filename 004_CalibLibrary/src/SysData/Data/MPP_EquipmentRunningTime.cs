/*
 * Records equipment running-time counters and the last switch-on time, split into separate integer
 * fields, all starting at zero.
 */
namespace CalibLibrary.SysData.Data
{
    public class MPP_EquipmentRunningTime
    {
        public int Number_Of_Points { get; set; }
        /// <summary>
        /// The on-time and cycle counters are ulong. They cannot hold negative values and can count
        /// far past the int range before they overflow.
        /// </summary>
        public ulong EQUIPMENT_ON_TIME_MIN { get; set; }
        public ulong EQUIPMENT_ON_CYCLES { get; set; }
        /// <summary>
        /// The date and time parts are kept as separate ints with no range check, so any
        /// combination can be stored, including impossible ones such as month 13.
        /// </summary>
        public int LAST_EQUIPMET_ON_DATE { get; set; }
        public int LAST_EQUIPMET_ON_MONTH { get; set; }
        public int LAST_EQUIPMET_ON_YEAR { get; set; }
        public int LAST_EQUIPMET_ON_HOUR { get; set; }
        public int LAST_EQUIPMET_ON_MIN { get; set; }
        public int LAST_EQUIPMET_ON_SEC { get; set; }

        public MPP_EquipmentRunningTime()
        {
            Number_Of_Points = 0;
            EQUIPMENT_ON_TIME_MIN = 0;
            EQUIPMENT_ON_CYCLES = 0;
            LAST_EQUIPMET_ON_DATE = 0;
            LAST_EQUIPMET_ON_MONTH = 0;
            LAST_EQUIPMET_ON_YEAR = 0;
            LAST_EQUIPMET_ON_HOUR = 0;
            LAST_EQUIPMET_ON_MIN = 0;
            LAST_EQUIPMET_ON_SEC = 0;
        }
    }
}
