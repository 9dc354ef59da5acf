/*
 * Numbers power fields 0 to 16, one member per value except 1, which TimeStamp and Timestamp
 * share.
 */
using System.ComponentModel;

namespace AppFrameWork
{
    public enum POWERFieldBPPTPT
    {
        [Description("CE Value")] CEValue=0,
        [Description("Timestamp [Sec]")] TimeStamp=1,
        /// <summary>
        /// Timestamp aliases TimeStamp, so both equal 1 and a name lookup on 1 may return either.
        /// </summary>
        [Description("Timestamp [Sec]")]
        Timestamp = TimeStamp,
        [Description("Received Power [W]")] ReceivedPwr=2,
        [Description("ACRMSVoltage [V]")] ACRMSVoltage=3,
        [Description("ACRMSCurrent [A]")] ACRMSCurrent=4,
        [Description("PowerEstimated")] PowerEstimated=5,
        [Description("PowerLossEstimated")] PowerLossEstimated=6,
        [Description("InverterCurrent [A]")] InverterCurrent=7,
        [Description("InverterVoltage [V]")] InverterVoltage=8,
        [Description("PFO [W]")] PFO=9,
        [Description("InverterPower [W]")] InverterPower=10,
        [Description("ACCurrentRawData")] ACCurrentRawData=11,
        [Description("Frequency")] Frequency=12,
        [Description("Duty")] Duty=13,
        [Description("Phase")] Phase=14,
        /// <summary>
        /// TxPower, after Efficiency, gets 16 and carries no Description attribute.
        /// </summary>
        [Description("Efficiency [%]")] Efficiency=15
        , TxPower = 16
    }
}
