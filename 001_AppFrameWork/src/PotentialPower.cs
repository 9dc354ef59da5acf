/*
 * Power bands 0 to 11. The first eight also carry a DefaultValue number that differs from the enum
 * value; for example, _Lessthan8W is 2 with DefaultValue 7.
 */
using System.ComponentModel;

namespace AppFrameWork
{
    public enum PotentialPower
    {
        [Description("<=5W")] [DefaultValue(5)] _Lessthan5W = 0,
        [Description(">5W")] [DefaultValue(6)] _GreaterthanandEqualto5W = 1,

        [Description("<8W")] [DefaultValue(7)] _Lessthan8W = 2,
        [Description(">=8W")] [DefaultValue(8)] _GreaterthanandEqualto8W = 3,

        [Description("<12W")] [DefaultValue(11)]
        _Lessthan12W = 4,

        [Description(">=12W")] [DefaultValue(12)] _GreaterthanandEqualto12W = 5,

        [Description("<15W")] [DefaultValue(14)]
        _Lessthan15W  = 6,
        [Description(">=15W")] [DefaultValue(15)] _GreaterthanandEqualto15W = 7,
        /// <summary>
        /// The members from P0_to_7_5 (8) to NONE (11) carry neither attribute.
        /// </summary>
        P0_to_7_5 = 8,
        Watts_15 = 9,
        EPP15W = 10,
        NONE = 11,
    }
}
