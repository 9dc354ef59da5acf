/*
 * Numbers power fields 0 to 13, one member per value, each with Description text that gives the
 * unit in brackets where one applies.
 */
using System.ComponentModel;

namespace AppFrameWork
{
    public enum POWERFiledC3TPR
    {
        [Description("CE Value")] CEValue = 0,
        /// <summary>
        /// TimeStamp is 1 with text "Rect TimeStamp"; RectPowerTimeStamp, LossValueTimestamp and
        /// RPDataTimestamp are separate values 5, 9 and 12.
        /// </summary>
        [Description("Rect TimeStamp")] TimeStamp = 1, 
        [Description("Set_Load")] Set_Load = 2,
        [Description("Rectified voltage [V]")] RectifiedVoltage = 3,
        [Description("Rectified current [A]")] RectifiedCurrent = 4,
        [Description("Rect Power TimeStamp")] RectPowerTimeStamp = 5,
        [Description("Rectified Power [W]")] RectifiedPower = 6,
        [Description("Received power [W]")] ReceivedPower = 7,
        [Description("PFM Loss [W]")] PFMLoss = 8,
        [Description("Loss Value TimeStamp")]LossValueTimestamp =9,
        [Description("Coil Offset [mW]")] CoilOffset = 10,
        [Description("Loss [mW]")] Loss = 11,
        [Description("RP Data TimeStamp")] RPDataTimestamp = 12,
        [Description("RP8 /RP16 bit Received Power [W]")] RP8_RP16ReceivedPower = 13
    }
}
