/*
 * Lists the license states, each with a fixed integer value and a readable label in its
 * Description attribute.
 */
using System.ComponentModel;

namespace SelbeRix
{
    /// <summary>
    /// Explicit values keep each member's number fixed even if members are reordered.
    /// </summary>
    public enum LicenseType
    {
        [Description("Demo")]
        DEMO = 0,
        [Description("Evaluation")]
        EVAL = 1,
        [Description("Permanent")]
        PERM = 2,
        [Description("Expired")]
        EXPIRED = 3,
        [Description("Developer Demo")]
        DEMO_DEVELOPER = 4,
        [Description("Developer Permanent")]
        PERM_DEVELOPER = 5,
        [Description("Unlicensed")]
        UNLICENSED = 6,
    }
}
