/*
 * Names specific request fields with fixed int codes from 0xF0 to 0xF8.
 */
namespace TeldeVio
{
    public enum SpecificRequestField_MPP : int
    {
        /// <summary>
        /// Every value is explicit, so each listed code casts directly to its member.
        /// </summary>
        Frequency_Selection_0xF0 = 0xF0,
        Reserved_F1 = 0xF1,
        Chime_Decision_0xF2 = 0xF2,
        Power_Level_Low_0xF3 = 0xF3,
        Power_Level_High_0xF4 = 0xF4,
        Cloak_Ping_Delay_Low_0xF5 = 0xF5,
        Cloak_Ping_Delay_High_0xF5 = 0xF6,
        Cloak_Detect_Ping_Delay_0xF8 = 0xF8,
    }
}
