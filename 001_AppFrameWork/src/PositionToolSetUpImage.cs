/*
 * Setup image choices whose Description text holds an image file name. The six setup members take
 * implicit values 0 to 5 and the seven after them are explicit 6 to 12, so every value from 0 to
 * 12 has one name.
 */
using System.ComponentModel;

namespace AppFrameWork
{
    public enum PositionToolSetUpImage
    {        [Description("Postion_setup_1.JPG")] Postion_setup_1_JPG, //Postion_setup_1.JPG'
        [Description("Postion_setup_2.JPG")] Postion_setup_2_JPG, //Postion_setup_2.JPG'
        [Description("Postion_setup_3.JPG")] Postion_setup_3_JPG, //Postion_setup_3.JPG'
        [Description("Postion_setup_4.JPG")] Postion_setup_4_JPG, //Postion_setup_4.JPG'
        [Description("Postion_setup_5.JPG")] Postion_setup_5_JPG, //Postion_setup_5.JPG'
        /// <summary>
        /// The members from RFO1_10 on carry no Description, so a file name lookup finds none for
        /// them.
        /// </summary>
        [Description("Postion_setup_6.JPG")] Postion_setup_6_JPG //Postion_setup_6.JPG'
        , RFO1_10 = 6
        , Position_Type_B = 7
        , mpp_pre_power_powertransfer = 8
        , PrePower_cwpl = 9
        , MppExtPermne = 10
        , FULLRFO = 11
        , Training_Pos_3_RFO = 12
    }
}
