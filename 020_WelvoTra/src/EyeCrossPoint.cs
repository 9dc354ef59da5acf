/*
 * Lists the selectable eye crossing levels: the mid crossing level itself and offsets of plus and
 * minus 10 to 50 mV in 10 mV steps. Each of these carries a Description attribute with readable
 * text, and a final UNKNOWN member follows them.
 */
using System.ComponentModel;

namespace WelvoTra
{
    public enum EyeCrossPoint
    {
        [Description("Mid Crossing Level")]
        CrossPt_Mid = 0,

        [Description("Mid Crossing Level + 10mV")]
        CrossPt_Mid_P10mV,

        [Description("Mid Crossing Level - 10mV")]
        CrossPt_Mid_M10mV,

        [Description("Mid Crossing Level + 20mV")]
        CrossPt_Mid_P20mV,

        [Description("Mid Crossing Level - 20mV")]
        CrossPt_Mid_M20mV,

        [Description("Mid Crossing Level + 30mV")]
        CrossPt_Mid_P30mV,

        [Description("Mid Crossing Level - 30mV")]
        CrossPt_Mid_M30mV,

        [Description("Mid Crossing Level + 40mV")]
        CrossPt_Mid_P40mV,

        [Description("Mid Crossing Level - 40mV")]
        CrossPt_Mid_M40mV,

        [Description("Mid Crossing Level + 50mV")]
        CrossPt_Mid_P50mV,

        [Description("Mid Crossing Level - 50mV")]
        CrossPt_Mid_M50mV,

        /// <summary>
        /// UNKNOWN has no Description attribute, and its implicit value is 11 because counting
        /// starts at CrossPt_Mid = 0.
        /// </summary>
        UNKNOWN,       
    }
}
