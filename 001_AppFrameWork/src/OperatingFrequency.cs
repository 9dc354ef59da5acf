using System.ComponentModel;

namespace AppFrameWork
{
    /// <summary>
    /// None has no explicit value, so it takes 3, one past _175kHz; the Description text, not the
    /// name, is the display string.
    /// </summary>
    public enum OperatingFrequency
    {
        [Description("128kHz")] _128kHz = 0,
        [Description("360kHz")] _360kHz = 1,
        [Description("175kHz")] _175kHz = 2,
        None
    }
}
