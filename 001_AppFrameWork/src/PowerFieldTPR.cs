/*
 * Numbers TPR power fields 0 to 16, one member per value, each with Description text naming its
 * unit where one is given.
 */
using System.ComponentModel;

namespace AppFrameWork
{
    public enum PowerFieldTPR
    {
        [Description("RMS_Timestamp")] RMS_Timestamp=0,
        [Description("AC_RMS_Voltage [mV] ")] AC_RMS_Voltage=1,
        [Description("RMS_Voltage_Count")] RMS_Voltage_Count=2, 
        [Description("RMS_Current_Count")] RMS_Current_Count=3,
        [Description("AC_RMS_Current [mA] ")] AC_RMS_Current=4,
        [Description("Rect_Timestamp")] Rect_Timestamp=5,
        /// <summary>
        /// VRect is 6 here but 4 in PowerFieldTPR25W, so converting between the two enums by number
        /// lands on a different field.
        /// </summary>
        [Description("VRect [V]")] VRect=6,
        [Description("IRect [A]")] IRect=7,
        [Description("MPLA_Timestamp")] MPLA_Timestamp=8,
        [Description("Rectfied_Power [W]")] Rectfied_Power= 9,
        [Description("Received_Power [W]")]Received_Power=10,
        [Description("pfmL [mW]")]pfmL=11,
        [Description("Recived_TimeStamp")]Recived_TimeStamp=12,
        [Description("CircuitLoss [mW]")]CircuitLoss=13,
        [Description("CoilLoss [mW]")] CoilLoss=14,
        [Description("PowerOffset [mW]")] PowerOffset=15,
        [Description("Loadramp")]Loadramp=16
    }
}
