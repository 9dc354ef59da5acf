/*
 * Low is 0 and High 1, each with Description text.
 */
using System.ComponentModel;

namespace AppFrameWork
{
    public enum PingType
    {
        [Description("Low")] Low,
        [Description("High")] High
    }
}
