/*
 * Load power steps 0 to 3, Description text giving the number.
 */
using System.ComponentModel;

namespace AppFrameWork
{
    public enum PotentialLoadPower
    {
        [Description("5")] _5,
        [Description("8")] _8,
        [Description("12")] _12,
        [Description("15")] _15
    }
}
