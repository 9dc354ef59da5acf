/*
 * Lists supported specification versions, each carrying its dotted version text in a Description
 * attribute.
 */
using System.ComponentModel;

namespace AppFrameWork
{
    public enum SpecificationSupported
    {
        [Description("1.2.4")]Version_1_2_4,
        [Description("1.3.3")]Version_1_3_3,
        [Description("2.0.0")] Version_2_0_0,
        [Description("2.1.0")] Version_2_1_0,
    }
}
