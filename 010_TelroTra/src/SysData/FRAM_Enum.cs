#region System Data

namespace TelroTra.SysData
{
    /// <summary>
    /// Block ID -- FRAM Sector Name
    /// </summary>
    public enum FRAM_BLOCKID
    {
        NONE = -1,
        /// <summary>
        /// System details block
        /// Block ID 0
        /// </summary>
        SYSTEM_DETAILS,

        /// <summary>
        /// Manufacturing details block
        /// Block ID 1
        /// </summary>
        MANUFACTURING_DETAILS,

        /// <summary>
        /// Calibration details block
        /// Block ID 2
        /// </summary>
        CALIBRATION_DETAILS,

        /// <summary>
        /// Block ID 3
        /// </summary>
        ADC_BANK1_CALIBRATION,

        /// <summary>
        /// Block ID 4
        /// </summary>
        ADC_BANK2_CALIBRATION,

        /// <summary>
        /// Block ID 5
        /// </summary>
        ADC_BANK3_CALIBRATION,

        /// <summary>
        /// Block ID 6
        /// </summary>
        ADC_BANK4_CALIBRATION,

        /// <summary>
        /// Block ID 7
        /// </summary>
        ADC_BANK5_CALIBRATION,

        /// <summary>
        /// Bank6 Calibration
        /// Block ID 8
        /// </summary>
        ADC_BANK6_CALIBRATION,

        /// <summary>
        /// Block ID 9
        /// </summary>
        ADC_BANK7_CALIBRATION,

        /// <summary>
        /// Block ID 10
        /// </summary>
        ADC_BANK8_CALIBRATION,

        /// <summary>
        /// TL Details
        /// Block ID 11
        /// </summary>
        TEMPORARY_LICENSE,

        /// <summary>
        /// Block ID 12
        /// TPR Rework Information
        /// </summary>
        QI_TPR_REWORK_INFORMATION,

        /// <summary>
        /// Block ID 13
        /// Cable IR Drop details
        /// </summary>
        CABLE_IR_DROP_CALIBRATION,

        /// <summary>
        /// Block ID 14
        /// SOM Ethernet Settings
        /// </summary>
        SOM_ETHERNET_SETTINGS,

        /// <summary>
        /// Block ID 15
        /// </summary>
        ADC_BANK9_CALIBRATION,

        /// <summary>
        /// Block ID 16
        /// </summary>
        License_Block_2,

        /// <summary>
        /// Block ID 17
        /// </summary>
        EQUIPMENT_RUNNING_TIME
    }
    /// <summary>
    /// Block ID -- FRAM Sector Name
    /// </summary>
    public enum C3_FRAM_BLOCKID
    {
        NONE = -1,
        /// <summary>
        /// System details block
        /// Block ID 0
        /// </summary>
        SYSTEM_DETAILS,

        /// <summary>
        /// Manufacturing details block
        /// Block ID 1
        /// </summary>
        MANUFACTURING_DETAILS,

        /// <summary>
        /// Calibration details block
        /// Block ID 2
        /// </summary>
        CALIBRATION_DETAILS,

        /// <summary>
        /// Block ID 3
        /// </summary>
        ADC_BANK1_CALIBRATION,

        /// <summary>
        /// Block ID 4
        /// </summary>
        ADC_BANK2_CALIBRATION,

        /// <summary>
        /// Block ID 5
        /// </summary>
        ADC_BANK3_CALIBRATION,

        /// <summary>
        /// Block ID 6
        /// </summary>
        ADC_BANK4_CALIBRATION,

        /// <summary>
        /// Block ID 7
        /// </summary>
        ADC_BANK5_CALIBRATION,

        /// <summary>
        /// Bank6 Calibration
        /// Block ID 8
        /// </summary>
        ADC_BANK6_CALIBRATION,

        /// <summary>
        /// Block ID 9
        /// </summary>
        ADC_BANK7_CALIBRATION,

        /// <summary>
        /// TL Details
        /// Block ID 10
        /// </summary>
        TEMPORARY_LICENSE,

        /// <summary>
        /// Block ID 11
        /// TPR Rework Information
        /// </summary>
        QI_TPR_REWORK_INFORMATION,

        /// <summary>
        /// Block ID 12
        /// Cable IR Drop details
        /// </summary>
        CABLE_IR_DROP_CALIBRATION,

        /// <summary>
        /// Block ID 13
        /// SOM Ethernet Settings
        /// </summary>
        SOM_ETHERNET_SETTINGS
    }

    /// <summary>
    /// Decodethesheet casts the sheet's block number straight to this enum, so the member order has
    /// to match the numbers in the sheet.
    /// </summary>
    public enum FRAM_Blocks
    {
        NONE = -1,
        /// <summary>
        /// FRAM block id - 0
        /// SYSTEM DETAILS 
        /// SysData
        /// </summary>
        FRAM_Block_0,
        /// <summary>
        /// FRAM block id - 1
        /// MANUFACTURING DETAILS
        /// SysData
        /// </summary>
        FRAM_Block_1,

        /// <summary>
        /// FRAM block id - 2
        /// CALIBRATION DETAILS
        /// Calibration Data
        /// </summary>
        FRAM_Block_2,

        /// <summary>
        /// FRAM block id - 3
        /// BANK1 CALIBRATION
        /// Calibration Data
        /// </summary>
        FRAM_Block_3,
        /// <summary>
        /// FRAM block id - 4
        /// BANK2 CALIBRATION
        /// Calibration Data
        /// </summary>
        FRAM_Block_4,
        /// <summary>
        /// FRAM block id - 5
        /// BANK3 CALIBRATION
        /// Calibration Data
        /// </summary>
        FRAM_Block_5,
        /// <summary>
        /// FRAM block id - 6
        /// BANK4 CALIBRATION
        /// Calibration Data
        /// </summary>
        FRAM_Block_6,
        /// <summary>
        /// FRAM block id - 7
        /// BANK5 CALIBRATION
        /// Calibration Data
        /// </summary>
        FRAM_Block_7,
        /// <summary>
        /// FRAM block id - 8
        /// BANK6 CALIBRATION
        /// Calibration Data
        /// </summary>
        FRAM_Block_8,
        /// <summary>
        /// FRAM block id - 9
        /// BANK7 CALIBRATION
        /// Calibration Data
        /// </summary>
        FRAM_Block_9,        
        /// <summary>
        /// FRAM block id - 10
        /// LOG RANGES AND LOSSES
        /// SysData
        /// Obsolete
        /// </summary>
        FRAM_Block_10,
        /// <summary>
        /// FRAM block id - 11
        /// VENDOR CALIBRATION
        /// Calibration Data
        /// </summary>
        FRAM_Block_11,
        /// <summary>
        /// FRAM Block - 12
        /// CABLE IR DROP
        /// </summary>
        FRAM_Block_12,
        /// <summary>
        /// FRAM Block - 13
        /// SOM Ethernet Settings
        /// SysData
        /// </summary>
        FRAM_Block_13,

        /// <summary>
        /// FRAM block id - 14
        /// BANK8 CALIBRATION
        /// Calibration Data
        /// </summary>
        FRAM_Block_14,
        /// <summary>
        /// FRAM block id - 15
        /// TEMPORARY_LICENSE
        /// SysData
        /// </summary>
        FRAM_Block_15,
        /// <summary>
        /// FRAM block id - 16
        /// License_Block_2
        /// SysData
        /// </summary>
        FRAM_Block_16,

        /// <summary>
        /// FRAM block id - 17
        /// SysData
        /// </summary>
        FRAM_Block_17,
        /// <summary>
        /// EQUIPMENT_RUNNING_TIME
        /// FRAM block id - 18
        /// SysData
        /// </summary>
        FRAM_Block_18,
    }

    public enum CalibPath
    {
        Disable = 0,
        Enable,
    }
    /// <summary>
    /// Gain values 0 to 2 correspond to the three programmable-gain rectified voltage channels.
    /// </summary>
    public enum ClaibChannelPath
    {
        Gain0 = 0x00,
        Gain1,
        Gain2
    }


    public enum EXT_Coil_Voltage
    {
        Plus = 0,
        Minus
    }

    /// <summary>
    /// The AVG members come after the four raw channels in the same order, so each raw index plus 4
    /// gives its average.
    /// </summary>
    public enum EloadChannels
    {
        NONE = -1,
        LoadVoltage,
        LoadCurrent,
        BaseboardLoadVoltage,
        BaseBoardLoadCurrent,
        /// <summary>
        /// Average for LoadVoltage
        /// </summary>
        LoadVoltageAVG,
        /// <summary>
        /// Average for LoadCurrent
        /// </summary>
        LoadCurrentAVG,
        /// <summary>
        /// Average for BaseboardLoadVoltage
        /// </summary>
        BaseboardLoadVoltageAVG,
        /// <summary>
        /// Average for BaseBoardLoadCurrent
        /// </summary>
        BaseBoardLoadCurrentAVG
    }
    public enum EloadCurrent
    {
        Inc = 1,
        Dec,
    }

}

namespace TelroTra
{
    /// <summary>
    /// NONE comes last, so values 0 to 4 are real states.
    /// </summary>
    public enum LSADC_DataLogStatus
    {
        RUNNING = 0,
        STOPPED,
        INVALID_DMA_ReadBuffer,
        INVALID_DMA_BufferCnt,
        INVALID_DMA_ChIndex,
        NONE
    }
}

#endregion
