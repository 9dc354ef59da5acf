/*
 * Low 0 and High 1; descriptions show each value in hex.
 */
using System.ComponentModel;

namespace AppFrameWork
{
    public enum PingType50W
    {
        [Description("Low - 0x00")] Low,
        [Description("High - 0x01")] High
    }
}
