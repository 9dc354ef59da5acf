/*
 * Holds equipment running-time counters and the date and time of the last power-on as settable
 * properties, with no logic.
 */
namespace TelroTra.SysData
{
    public class C3TPR_EquipmentRunningTime
    {
        public int Number_Of_Points { get; set; }
        public ulong EQUIPMENT_ON_TIME_MIN { get; set; }
        public ulong EQUIPMENT_ON_CYCLES { get; set; }
        public int LAST_EQUIPMET_ON_DATE { get; set; }
        public int LAST_EQUIPMET_ON_MONTH { get; set; }
        public int LAST_EQUIPMET_ON_YEAR { get; set; }
        public int LAST_EQUIPMET_ON_HOUR { get; set; }
        public int LAST_EQUIPMET_ON_MIN { get; set; }
        public int LAST_EQUIPMET_ON_SEC { get; set; }

        /// <summary>
        /// Sets every property to 0, which is also each type's default value.
        /// </summary>
        public C3TPR_EquipmentRunningTime()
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
