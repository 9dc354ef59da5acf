/*
 * Numbers a reordered TPR field set 0 to 13, one member per value, each with Description text.
 */
using System.ComponentModel;

namespace AppFrameWork
{
    public enum PowerFieldTPR25W
    {
        [Description("RMS_Timestamp")] RMS_Timestamp = 0,
        [Description("AC_RMS_Voltage [mV] ")] AC_RMS_Voltage = 1,
        [Description("AC_RMS_Current [mA] ")] AC_RMS_Current = 2,
        [Description("Rect_Timestamp")] Rect_Timestamp = 3,
        [Description("VRect [V]")] VRect = 4,
        [Description("IRect [A]")] IRect = 5,
        [Description("MPLA_Timestamp")] MPLA_Timestamp = 6,
        [Description("CircuitLoss [mW]")] CircuitLoss = 7,
        [Description("CoilLoss [mW]")] CoilLoss = 8,
        [Description("PowerOffset [mW]")] PowerOffset = 9,
        /// <summary>
        /// Received_TimeStamp is 10 here, while the matching member in PowerFieldTPR is spelled
        /// Recived_TimeStamp and holds 12, so matching the two enums by name finds no pair for it.
        /// </summary>
        [Description("Received_TimeStamp")] Received_TimeStamp = 10,
        [Description("Rectfied_Power [W]")] Rectfied_Power = 11,
        [Description("Received_Power [W]")]Received_Power = 12,
        [Description("pfmL [mW]")]pfmL = 13

    }
}
