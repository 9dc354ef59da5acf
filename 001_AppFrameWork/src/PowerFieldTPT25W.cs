/*
 * Numbers a larger TPT field set 0 to 24, one member per value. Members up to RLoad at 22 carry
 * Description text, while PActivePMU and PowerConsumed have none.
 */
using System.ComponentModel;

namespace AppFrameWork
{
    public enum PowerFieldTPT25W
    {
        [Description("Timestamp [Sec]")] Timestamp = 0,
        [Description("Received Power [W]")] ReceivedPower = 1,
        [Description("Rectified Power [W]")] RectifiedPower = 2,
        [Description("IRECT [A]")] Irect = 3,
        [Description("VRECT [V]")] Vrect = 4,
        [Description("Frequency [kHz]")] Frequency = 5,
        [Description("Duty [%]")] Duty = 6,
        [Description("Phase [deg]")] Phase = 7,
        [Description("Inverter Current [A]")] InverterCurrent = 8,
        /// <summary>
        /// The text of TXACCurrent here is "AC Current [A]", not the "TX AC Current [A]" used in
        /// PowerFieldTPT, so lookups by description text differ between the two enums.
        /// </summary>
        [Description("AC Current [A]")] TXACCurrent = 9,
        [Description("Circuit Loss [W]")] CircuitLoss = 10,
        [Description("Coil Loss [W]")] CoilLoss = 11,
        [Description("Fm Loss [W]")] FmLoss = 12,
        [Description("Inverter Voltage [V]")] InverterVoltage = 13,
        [Description("Tx Power [W]")] TxPower = 14,
        /// <summary>
        /// PFO is given in mW, while the loss and power fields around it are in W, according to
        /// their Description text.
        /// </summary>
        [Description("PFO [mW]")] PFO = 15,
        [Description("DP Loss [W]")] DPloss = 16,
        [Description("State [Cal/PT]")] PowerState = 17,
        [Description("Tuning value [nF]")] Tuningvalue = 18,
        [Description("Efficiency [%]")] Efficiency = 19,
        [Description("Zin real")] Zin_real = 20,
        [Description("Zin imaginary")] Zin_imaginary = 21,
        [Description("RLoad [ohms]")] RLoad = 22,
        PActivePMU = 23,
        PowerConsumed = 24,
    }
}
