/*
 * Declares scheduler notification codes, test labels and the nine placement positions for
 * notifications. NotificationType uses fixed codes from 200 upward, while the others number by
 * position.
 */
using System.ComponentModel;

namespace AppFrameWork
{
    /// <summary>
    /// Codes run from 200 to 206 with 203 unused, so an unset value (0) has no name.
    /// </summary>
    public enum NotificationType
    {
        Test_End = 200,
        OCP_Protection = 201,
        OVP_Protection = 202,
        Stop_Button_exec = 204,

        // below is for Qi 2.1 test
        ePP_Mode_Complete = 205,
        ePP_Mode = 206,
    }
    public enum TestNotification
    {
        New,
        [Description("Beta")]
        BetaVersion,
        [Description("Scope required")]
        ScopeRequired,
        [Description("Not implemented")]
        NotImplemented,
        [Description("CatA")]
        CatA,
        [Description("CatB")]
        CatB,
        [Description("CatC")]
        CatC,
        [Description("CatD")]
        CatD,
        [Description("CatE")]
        CatE,
        [Description("CatF")]
        CatF,
        [Description("CatG")]
        CatG,
        [Description("CatI")]
        CatI,
        /// <summary>
        /// None falls at 12 by position, and NoMessage continues at 13 explicitly, so adding a
        /// member before None would give two names the value 13.
        /// </summary>
        None
        , NoMessage = 13
        , HostOnly = 14
        , UnKnown = 15
        , NonTestable = 16
        , ReadyForTest = 17
        , Experimental = 18
        , NotSpecified = 19
    }
    public enum eTestNotificationPlacement
    {
        UpperLeft ,
        UpperMiddle,
        UpperRight,
        CenterLeft,
        Center,
        CenterRight,
        LowerLeft,
        LowerMiddle,
        LowerRight

    }

}
