/*
 * Calibration record for one ADC channel and data type. It starts as NONE with an empty sorted
 * CalData list, ready to be filled.
 */
using CalibLibrary.SysData.Data.BaseClass;

namespace TelroTra.SysData.Data
{
    public class ADC_Channel_Calibration_Data : ChannelBaseClass
    {
        public ADC_Channel ADC_Channel { get; set; }
        public CalibrationDataType Type { get; set; }
        public ADC_Channel_Calibration_Data()
        {
            Type = CalibrationDataType.NONE;
            ADC_Channel = SysData.ADC_Channel.NONE;
            CalData = new System.Collections.SortedList();
        }
    }
}
