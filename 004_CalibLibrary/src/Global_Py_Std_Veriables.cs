/*
 * Defines the numeric codes for calibration hardware: which board and revision is selected, FRAM
 * device IDs and slave addresses, the calibration channels for each board, and the codes for
 * read/write and mode selection. The file holds only enums, with no methods or shared state, so
 * each value stands alone. Many enums are numbered from explicit starting points and then count up
 * implicitly, so inserting or reordering a member changes the numbers of the members after it.
 */
namespace CalibLibrary
{
    /// <summary>
    /// Public Enum for selecting FRAM Board
    /// </summary>
    public enum HardwareBoard
    {
        All = 0,
        /// <summary>
        /// Later members count up from 1: VSB is 2, Coil_TPT is 3, and so on up to C3_Coil at 7.
        /// All is the default value 0.
        /// </summary>
        Eload_PPS = 1, /* ELoad-PPS-Board */
        VSB, /* Vendor Specific board */
        Coil_TPT, /* TPT Coil Board */
        Coil_TPR,/*TPR Coil Board*/
        Som,
        Short_Fixture,
        C3_Coil
    }
    /// <summary>
    /// Public Enum for selecting REV1 or REV2 Boards
    /// </summary>
    public enum RevBoardSelect
    {
        /// <summary>
        /// Numbering here starts at 0, so Rev_2 is 1. In FRAM_Rev_Select below, Rev_1 is 1, so the
        /// two enums cannot be converted into each other by their numeric value.
        /// </summary>
        Rev_1 = 0,
        Rev_2,
    }
    public enum FRAM_DeviceID
    {
        /// <summary>
        /// No member is 0, so a default FRAM_DeviceID value has no name.
        /// </summary>
        VendorSpecificBoard = 1,
        Eload = 2,
        CoilBoard = 3
    }
    public enum FRAM_Rev_Select
    {
        None = 0,
        /// <summary>
        /// Because None takes 0, each Rev_n has the value n; for example, Rev_11 is 11.
        /// </summary>
        Rev_1,
        Rev_2,
        Rev_3,
        Rev_4,
        Rev_5,
        Rev_6,
        Rev_7,
        Rev_8,
        Rev_9,
        Rev_10,
        Rev_11
    }
    public enum ELoad_PPS_Calib_Channels
    {
        /// <summary>
        /// The value -1 marks that no channel is selected, below the channel numbers, which start
        /// at 0.
        /// </summary>
        None = -1,
        Eload_Voltage = 0,
        Eload_Current = 1,
        PPS_Voltage = 2,
        PPS_Current = 3,
        Eload_Current_DAC = 4,
        PPS_Voltage_DAC = 5,
    }
    /// <summary>
    /// Public Enum for Location 
    /// </summary>
    public enum ManufacturingLocation
    {
        OTHER = 0,
        INDIA = 1,
        TAIWAN = 2,
        USA = 3       
    };
    /// <summary>
    /// Public Enum for Debug Messages
    /// </summary>
    public enum DebugType
    {
        DEBUG = 0,
        STATUS = 1
    };
    /// <summary>
    /// Enum for Select VSB Calibration Channels
    /// </summary>
    public enum VSB_CalibrationChannels
    {
        None = -1,
        DC_Voltage_TPR = 0,             //0
        DC_Current_TPR,                                //1
        Coil_Voltage_TPR,                              //2
        AC_Current_TPR,                                //3
        DC_Voltage_TPT,                                //4
        DC_Current_TPT,                                 //5
        VCTX_TPT,                                       //6
        AC_Current_TPT,                                 //7
        Coil_Voltage_TPT,                                //8
        Eload_Leakage_Current,                          //9
        /// <summary>
        /// The implicit numbering continues from 10 here and ends with
        /// EPP_AC_Current_Calibration_TPT at 26. That is why VAC_CH is set explicitly to 27. Adding
        /// a member above this point shifts those values and could make one equal 27.
        /// </summary>
        AC1_Voltage_TPR,
        AC1_Current_Neg_TPR,
        DC_Load_Mod1,
        DC_Load_Mod2,
        Coil_Voltage_Neg_TPT,
        AC_Current_Neg_TPT,
        VCTX_Neg_TPT,
        High_K_Loss_data,
        Low_K_Loss_data,
        BPP_Power_Loss_Table,
        BPP_AC_Current_TPT,
        AC_Current_BPP_DC_Mode_TPT,
        AC_Current_Neg_BPP_DC_Mode_TPT,
        MPP_BPP_PowerLoss_Table,
        MPP_BPP_ACCurrent_TPT,
        EPP_Power_Loss_Table,
        EPP_AC_Current_Calibration_TPT
        , VAC_CH = 27
        , IAC_CH = 28
        , VRECT_CH = 29
        , IRX_CH = 30
        , VCTX_CH = 31
        , TPT_AskCurrent = 32
    };
    /// <summary>
    /// Enum for Selecting the C3TPR Short Fix Channels
    /// </summary>
    public enum ShortFix_Calib_Channels
    {
        None = -1,
        ShortFix_Voltage = 0,
        ShortFix_Neg_Voltage = 1,
    }
    /// <summary>
    /// Enum for Selecting the C3TPR BaseBoard Calibration 
    /// </summary>
    public enum C3TPR_BBCalibration_Channels
    {
        None = -1,
        BANK1_Coil_Voltage = 0,
        BANK2_Coil_Current = 1,
        BANK3_Programmable_Gain_0_Rectified_Voltage = 2,
        BANK3_Programmable_Gain_1_Rectified_Voltage = 3,
        BANK3_Programmable_Gain_2_Rectified_Voltage = 4,
        BANK3_Rectified_Current_High_Side = 5,
        BANK4_Fixed_Gain_Rectified_voltage = 6,
        BANK4_Rectified_Current_Low_side = 7,
        BANK5_Coil_Voltage = 8,
        BANK5_Coil_Current = 9,
        BANK5_Rectified_voltage = 10,
        BANK5_Rectified_voltage_Current = 11,
        BANK5_Calibration_Voltage = 12,
        BANK5_Ambient_Temperature = 13,
        BANK5_USB2p5W_Voltage = 14,
        BANK5_USB2p5W_Current = 15,
        BANK6_Ambient_Temprature = 16,
        BANK7_Coil_Temprature = 17,
        BANK8_EXT_Coil_Voltage_Plus = 18,
        BANK8_EXT_Coil_Voltage_Minus = 19,
        BANK8_EXT_Prob_COIL_Voltage = 20,
        BANK8_EXT_Coil_Current = 21,
        /// <summary>
        /// These values are set explicitly, so their order in the source does not matter.
        /// Rectified_Current is 23 even though it is listed before Rectified_voltage, which is 22.
        /// </summary>
        BANK8_EXT_Rectified_Current = 23,
        BANK8_EXT_Rectified_voltage = 22,
        BANK9_1A_Powerloss_Table = 24,
        BANK9_1B_Powerloss_Table = 25,
        BANK9_1C_Powerloss_Table = 26,
        BANK9_1D_Powerloss_Table = 27,
        BANK9_1E_Powerloss_Table = 28,
        BANK9_TPR5_Powerloss_Table = 29,
        BANK9_TH5W_Powerloss_Table = 30,
        BANK9_MP1A_Power_Loss_Table = 31,
        BANK9_MP1B_Power_Loss_Table = 32,
        BANK9_MP1C_Power_Loss_Table = 33,
        BANK9_MP3_Power_Loss_Table = 34,
        BANK9_MP4_Power_Loss_Table = 35,
        BANK9_TH15W_Power_Loss_Table = 36,
    }
    /// <summary>
    /// Enum for Selecting the C3TPR Eload Channels
    /// </summary>
    public enum C3TPR_EloadChannels
    {
        NONE = -1,
        LoadVoltage = 0,
        LoadCurrent = 1,
        BaseboardLoadVoltage = 2,
        BaseBoardLoadCurrent = 3,
        /// <summary>
        /// Each AVG member is its plain counterpart plus 4; for example, LoadVoltage is 0 and
        /// LoadVoltageAVG is 4.
        /// </summary>
        LoadVoltageAVG = 4,
        LoadCurrentAVG = 5,
        BaseboardLoadVoltageAVG = 6,
        BaseBoardLoadCurrentAVG = 7,
    }
    /// <summary>
    /// Enum for Select FRAM Write According to Board
    /// </summary>
    public enum C3TPR_FRAMWrite
    {
        NONE = 0,
        BaseBoard = 4,
        Eload = 5,
        Coil = 6,
    }
    /// <summary>
    /// Enum for Selecting the C3TPR Claibration Path
    /// </summary>
    public enum C3TPR_ClaibChannelPath
    {
        Gain0 = 0,
        Gain1 = 1,
        Gain2 = 2,
    }
    /// <summary>
    /// Enum for Indicating the Rework Bit
    /// </summary>
    public enum ReworkBit
    {
        /// <summary>
        /// The numbering starts at 1, so default(ReworkBit), which is 0, matches no member.
        /// </summary>
        AC_Current_PA = 1,
        DC_Current_TPT = 2,
        DC_Current_TPR = 3,
    }
    public enum Mpp_Fram_Read_Write
    {
        /// <summary>
        /// This enum has Write at 0 and Read at 1, while MPP_ShortFix_Read_Write has Write at 1 and
        /// Read at 2. The same operation therefore has a different number depending on which enum
        /// is used.
        /// </summary>
        Write = 0,
        Read = 1,
    };
    public enum MPP_ShortFix_Read_Write
    {
        Write = 1,
        Read = 2
    };
    public enum Mpp_FRAM_Slave_Address
    {
        /// <summary>
        /// These addresses are given in hex and each fits in one byte: 0xA0 is 160, 0xAE is 174 and
        /// 0xaf is 175.
        /// </summary>
        VSB_Eload_PPS = 0xA0,
        CoilBoard = 0xAE
        , C3_BaseBoard_Bank1 = 0xaf
    };
    public enum MPP_ShortFix_EnDis
    {
        /// <summary>
        /// The values are not consecutive, and no member is 0.
        /// </summary>
        Mode_Set = 2,
        Mode_Reset = 5
    };
}
