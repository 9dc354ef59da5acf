/*
 * Lists the eye-diagram crossing levels that can be selected: the mid crossing level, then offsets
 * above (P) and below (M) it in 10 mV steps up to 50 mV. The Description attribute holds the
 * display text for each level.
 */
using System.ComponentModel;

namespace QiDataModelTPR
{
    /// <summary>
    ///  eye_cp_enum
    /// </summary>
    public enum EyeCrossPoint
    {
        [Description("Mid Crossing Level")]
        CrossPt_Mid,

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
        /// UNKNOWN is the only member without a Description attribute, so reading that attribute
        /// for it finds nothing.
        /// </summary>
        UNKNOWN
    };
}
