/*
 * Four settings 0 to 3, each with Description text; disable is 0, the default.
 */
using System.ComponentModel;

namespace AppFrameWork
{
    public enum PPSVoltageConfiguration
    {
        [Description("diable")] disable = 0,
        [Description("128 kHz")] _128kHz = 1,
        [Description("360 kHz")] _360kHz = 2,
        [Description("Force set immediately")] ForceSet = 3,
    }
}
