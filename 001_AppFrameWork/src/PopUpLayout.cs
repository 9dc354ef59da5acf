/*
 * Three pop-up window layouts whose display text lives in Description attributes.
 */
namespace AppFrameWork
{
    public enum PopUpLayout
    {
        [System.ComponentModel.Description("RTX & QT")]
        RTX_QT,

        [System.ComponentModel.Description("TP-QT")]
        TP_QT,

        [System.ComponentModel.Description("Single Window")]
        Single_Window
    }

}
