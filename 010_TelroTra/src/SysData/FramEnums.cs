namespace TelroTra.SysData
{
    /// <summary>
    /// FRAM card a read or write goes to. The value is sent as the board byte of a write: 0x04 for
    /// the base board and 0x05 for the Eload, as in the write commands of CalibHelper.
    /// </summary>
    public enum FRAM
    {
        NONE = 0x00,
        C3BaseBoard = 0x04,
        C3Eload = 0x05
    }

    /// <summary>
    /// Row IDs of the memory layout sheets (first field of each row in CalibrationBlockSheet).
    /// NONE is 0, so a row whose ID does not parse reads as NONE.
    /// </summary>
    public enum FRAM_ID
    {
        NONE, CHECK, LENGTH, BLOCK_START, BLOCK_ID, FRAM_REV, SYSTEM_SERIAL_NUMBER, CC_SERIAL_NUMBER,
        CC_BOARD_REV, BP_SERIAL_NUMBER, BP_BOARD_REV, IDN, LICENSE, Usage, DILIMTER, Manufacturing_month,
        Manufacturing_year, Location_of_Manufacturing, Calibration_Date, Calibration_Month, Calibration_Year,
        Next_Calibration_Date, Next_Calibration_Month, Next_Calibration_Year, NAME, TEMP_LICENSE,
        License_Start_Date, License_Start_Month, License_Start_Year, License_End_Date, License_End_Month,
        License_End_Year, License_LastRun_Date, License_LastRun_Month, License_LastRun_Year, Reserved,
        END_FRAM, TESTCARD_SERIAL_NUMBER, FC_BOARD_REV, ADC_BANK, CHANNEL_NO, ADC_UNIT, VOLTAGE1, ADC_COUNT,
        VOLTAGE2, VOLTAGE3, VOLTAGE4, VOLTAGE5, VOLTAGE6, VOLTAGE7, VOLTAGE8, VOLTAGE9, VOLTAGE10, CURRENT1,
        CURRENT2, CURRENT3, CURRENT4, CURRENT5, CURRENT6, CURRENT7, CURRENT8, CURRENT9, CURRENT10,
        FC_Board_Rework1, FC_Board_Rework2, FC_Board_Rework3, FC_Board_Rework4, IR_DROP_En_Dis, VBUS_IR_Drop,
        CC1_IR_Drop, CC2_IR_Drop
    }

    /// <summary>
    /// Source of a layout sheet: a CSV file, or the sheet itself as one string with '|' between rows.
    /// </summary>
    public enum FramInput
    {
        File,
        String
    }

    /// <summary>
    /// First byte of an FRAM command to the controller.
    /// </summary>
    public enum Mpp_Flags
    {
        FRAM_Flag = 0x03
    }

    /// <summary>
    /// Second byte of an FRAM command: Common goes to a board FRAM on the bus, Read reads the base
    /// board FRAM directly.
    /// </summary>
    public enum Mpp_FRAM_Command
    {
        Common = 0x02,
        Read = 0x03
    }

    /// <summary>
    /// Marker bytes of the FRAM image: a ';' ends each block and each ADC channel.
    /// </summary>
    public enum ACMBoardCommonCommands
    {
        Semicolon = 0x3B
    }

    /// <summary>
    /// Channel tag (top 4 bits of a sample) in the rail DMA block, DMA_ch0.
    /// </summary>
    public enum RailChannels
    {
        ch0 = 0,
        ch1 = 1
    }

    /// <summary>
    /// Channel tag (top 3 bits of a sample, plus 2) in the ADC DMA block, DMA_ch1.
    /// </summary>
    public enum AdcChannel
    {
        Channel0 = 2,
        Channel1 = 3,
        Channel2 = 4,
        Channel3 = 5
    }
}
