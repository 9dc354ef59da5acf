using System.ComponentModel;

namespace AppFrameWork
{
    /// <summary>
    /// Description gives the (x,y) position text. Names drop the decimal point, so Position_0_35 is
    /// (0.0,3.5) and Position_0_126 is (0.0,1.26). Values follow declaration order, not position.
    /// </summary>
    public enum CoilPositionField
    {
        [Description("(0.0,0.0)")]
        Position_0_0,

        [Description("(0.0,2.0)")]
        Position_0_2,

        [Description("(0.0,3.0)")]
        Position_0_3,

        [Description("(2.0,0.0)")]
        Position_2_0,

        [Description("(2.0,2.0)")]
        Position_2_2,

        [Description("(2.0,3.0)")]
        Position_2_3,

        [Description("(3.0,0.0)")]
        Position_3_0,

        [Description("(3.0,3.0)")]
        Position_3_3,

        [Description("(4.0,0.0)")]
        Position_4_0,

        [Description("(4.0,3.0)")]
        Position_4_3,

        [Description("(0.0,4.0)")]
        Position_0_4,

        [Description("(0.0,3.5)")]
        Position_0_35,

        [Description("(2.0,3.5)")]
        Position_2_35,

        [Description("(0.0,1.26)")]
        Position_0_126
    }
}
