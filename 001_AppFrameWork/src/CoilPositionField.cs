/*
 * Names coil positions and other position settings as an int-based enum. The first fourteen
 * members, with values 0 to 13, carry a Description holding the (x,y) coordinate as text, because
 * the identifier drops the decimal point: Position_0_35 reads "(0.0,3.5)" and Position_0_126 reads
 * "(0.0,1.26)". The remaining members have explicit numbers from 14 to 41 and no Description.
 * OptimumPosition, P1 and P2 are aliases that share 20, 27 and 28 with Optimum, CoilPosition_P1
 * and CoilPosition_P2.
 */
using System.ComponentModel;

namespace AppFrameWork
{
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

        /// <summary>
        /// Position_0_126 is 13 because of its position, while Perpendicular_CenterTX is fixed at
        /// 14. A member inserted into the first group would therefore collide with it.
        /// </summary>
        [Description("(0.0,1.26)")]
        Position_0_126
        , Perpendicular_CenterTX = 14
        , Perpendicular_Max = 15
        , P1_100_Percent = 16
        , P2_100_Percent = 17
        , Center = 18
        , Default = 19
        , Optimum = 20
        , OptimumPosition = Optimum
        , psls = 21
        , OnCoil = 22
        , Position1 = 23
        , field_title_only = 24
        , Inner = 25
        , Outer = 26
        , CoilPosition_P1 = 27
        , P1 = CoilPosition_P1
        , CoilPosition_P2 = 28
        , P2 = CoilPosition_P2
        , Z2_Axis = 29
        , Z1_Axis = 30
        , _short = 31
        , _Medium = 32
        , _Long = 33
        , _UltraLong = 34
        , _OverLong = 35
        , LatPos1 = 36
        , LatPos2 = 37
        , LatPos3 = 38
        , LatPos4 = 39
        , LatPos5 = 40
        , P3 = 41
    }
}
