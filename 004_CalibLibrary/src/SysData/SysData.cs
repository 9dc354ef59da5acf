using System;

namespace CalibLibrary.SysData
{
    #region ENUMS
    /// <summary>
    /// Enum for Selecting FRAM Data Types According to Block
    /// </summary>
    public enum FRAM_Blocks
    {
        /// <summary>
        /// The numbers are block indices: 0 to 20 are written out, then MPP_LicenseBlock_2 is 21,
        /// MPLA2_Coefficients 22 and MatedQ_Coefficients 23.
        /// </summary>
        NONE = -1,
        SYSTEM_DETAILS = 0,
        MANUFACTURING_DETAILS = 1,
        CALIBRATION_DETAILS = 2,
        ADC_BANK1_CALIBRATION = 3,
        ADC_BANK2_CALIBRATION = 4,
        TEMPORARY_LICENSE = 5,
        REWORK_INFORMATION = 6,
        CABLE_IR_DROP_CALIBRATION = 7,
        SOM_ETH_SETTINGS = 8,
        PERMANENT_SYSTEM_SERIAL_NUMBER = 9,
        EQUIPMENT_RUNNING_TIME = 10,
        EQUIPMENT_SEFTY_TEMPERATURE = 11,
        STATIC_IP_DETAILS = 12,
        MPLA_Coil_Parameter = 13,
        ADC_BANK3_CALIBRATION = 14,
        OPEN_AIR_PARAMETERS = 15,
        ADC_BANK4_CALIBRATION = 16,
        DISPLAY_COLOR_FORMAT = 17,
        ADC_BANK5_CALIBRATION = 18,
        IRMS_COEFFICIENTS = 19,
        TPT_MPLA_LOSS_AND_BPP_AC_CURRENT = 20,
        /// <summary>
        /// The unnumbered members depend on their position after 20; adding a member earlier in the
        /// list moves them.
        /// </summary>
        MPP_LicenseBlock_2,
        MPLA2_Coefficients,
        MatedQ_Coefficients,
    }
    /// <summary>
    /// Enum for Selecting FRAM Data Types According to Block
    /// </summary>
    public enum TPT_TPR_Blocks
    {
        /// <summary>
        /// The same block names take other indices on each board. REWORK_INFORMATION is 3 here but
        /// 6 in FRAM_Blocks, so a value from one board's enum cannot pick a block on another board.
        /// </summary>
        NONE = -1,
        SYSTEM_DETAILS = 0,
        MANUFACTURING_DETAILS = 1,
        CALIBRATION_DETAILS = 2,
        REWORK_INFORMATION = 3,
        EQUIPMENT_SEFTY = 4,
    }
    /// <summary>
    /// Enum for Selecting FRAM Data Types According to Block
    /// </summary>
    public enum Eload_PPS_FRAM_Blocks
    {
        NONE = -1,
        SYSTEM_DETAILS = 0,
        MANUFACTURING_DETAILS = 1,
        CALIBRATION_DETAILS = 2,
        ADC_BANK1_CALIBRATION = 3,
        ADC_BANK2_CALIBRATION = 4,        
        /// <summary>
        /// On this board ADC_BANK3_CALIBRATION is 5, whereas in FRAM_Blocks it is 14.
        /// </summary>
        ADC_BANK3_CALIBRATION = 5,
    }
    /// <summary>
    /// Enum for Selecting FRAM Data Types According to Block
    /// </summary>
    public enum ShortFix_FRAM_Blocks
    {
        NONE = -1,
        SYSTEM_DETAILS = 0,
        MANUFACTURING_DETAILS = 1,
        CALIBRATION_DETAILS = 2,
        ADC_BANK1_CALIBRATION = 3,
    }
    /// <summary>
    /// Enum for Selecting Ethernet Setting
    /// </summary>
    public enum EthernetSettingEnum
    {
        None = 0,
        /// <summary>
        /// Slots run 1 to 8, and None is 0 for no selection.
        /// </summary>
        Address1 = 1,
        Address2 = 2,
        Address3 = 3,
        Address4 = 4,
        Address5 = 5,
        Address6 = 6,
        Address7 = 7,
        Address8 = 8
    }

    public enum DisplayColor_Layout
    {
        None = 0,
        Top_Layout = 1,
        Mid_Layout = 2,
        Bottom_Layout = 3
    }

    public enum ADCDataType
    {
        NONE = 0,
        /// <summary>
        /// The step sizes are 10 mA per count for current and 100 mV per count for voltage.
        /// </summary>
        ADC_Current_10mA_Step = 1,
        ADC_Voltgae_100mV_Step = 2
    };
    #endregion
}
