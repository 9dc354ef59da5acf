/*
 * Numbers TPT power fields 0 to 15, one member per value; every member except IoutPower carries
 * Description text with units.
 */
using System.ComponentModel;

namespace AppFrameWork
{
    public enum PowerFieldTPT
    {
        [Description("Timestamp [Sec]")] Timestamp=0,
        [Description("Frequency [kHz]")] Frequency=1,
        [Description("Duty [%]")] Duty=2,
        [Description("Phase [deg]")] Phase=3,
        [Description("Inverter Voltage [V]")] InverterVoltage=4,
        [Description("Inverter Current [A]")] InverterCurrent=5,
        [Description("TX AC Current [A]")] TXACCurrent=6,
        [Description("Circuit Loss [W]")] CircuitLoss=7,
        [Description("Coil Loss [W]")] CoilLoss=8,
        [Description("Fm Loss [W]")] FmLoss=9,
        [Description("Tx Power [W]")] TxPower=10,
        /// <summary>
        /// ReceivedPower is 11 here but 1 in PowerFieldTPT25W, so a numeric cast between the two
        /// enums picks another field.
        /// </summary>
        [Description("Received Power [W]")] ReceivedPower=11,
        [Description("Rectified Power [W]")] RectifiedPower=12,
        [Description("PFO [mW]")] PFO=13,
        [Description("Efficiency [%]")] Efficiency=14,
        IoutPower = 15,

    }
}
