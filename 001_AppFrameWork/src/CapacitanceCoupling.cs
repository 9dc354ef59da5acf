/*
 * Descriptions hold the display text; the values are 0, 1 and 3, and 2 is unused.
 */
using System.ComponentModel;

namespace AppFrameWork
{
    public enum CapacitanceCoupling
    {
        [Description("128")]
        _128,

        [Description("360 High")]
        _360_High,

        [Description("360 Low")]
        _360_Low = 3
    }
}
