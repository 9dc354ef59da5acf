namespace TelroTra.SysData
{
    /// <summary>
    /// Values are ADC channel indexes; NONE (-1) means no channel.
    /// </summary>
    public enum ADC_Channel
    {
        /// <summary>
        /// Values are not in declaration order in Bank6: Rectified_Current is 23 and
        /// Rectified_voltage is 22.
        /// </summary>
        NONE = -1,
        /// <summary>
        /// Bank-1 EZM1.AIN_SE_ADC1.
        /// </summary>
        BANK1_Coil_Voltage = 0,                             // AIN1 - Bank1 - EZM1.AIN_SE_ADC1
        /// <summary>
        /// Bank-2 EZM1.AIN_SE_ADC2.
        /// </summary>
        BANK2_Coil_Current = 1,                             // AIN2 - Bank2 - EZM1.AIN_SE_ADC2
        /// <summary>
        /// Bank-3 EZM1.AIN_SE_ADC3.
        /// </summary>
        BANK3_Programmable_Gain_0_Rectified_Voltage = 2,    // AIN3 - Bank3 - (Programmable Gain [0 G]) - EZM1.AIN_SE_ADC3
        /// <summary>
        /// Bank-3 EZM1.AIN_SE_ADC3.
        /// </summary>
        BANK3_Programmable_Gain_1_Rectified_Voltage = 3,    // AIN3 - Bank3 - (Programmable Gain [1 G]) - EZM1.AIN_SE_ADC3
        /// <summary>
        /// Bank-3 EZM1.AIN_SE_ADC3.
        /// </summary>
        BANK3_Programmable_Gain_2_Rectified_Voltage = 4,    // AIN3 - Bank3 - (Programmable Gain [2 G]) - EZM1.AIN_SE_ADC3
        /// <summary>
        /// Bank-3 EZM1.AIN_SE_ADC4.
        /// </summary>
        BANK3_Rectified_Current_High_Side = 5,              // AIN4 - Bank3 - (High Side) - EZM1.AIN_SE_ADC4

        /// <summary>
        /// Bank-4 EZM1.AIN_SE_ADC5.
        /// </summary>
        BANK4_Fixed_Gain_Rectified_voltage = 6,             // AIN5 - (1/15th) EZM1.AIN_SE_ADC5
        /// <summary>
        /// Bank-4 EZM1.AIN_SE_ADC6.
        /// </summary>
        BANK4_Rectified_Current_Low_side = 7,               // AIN6 - (50mΩ_1%) EZM1.AIN_SE_ADC6

        /// <summary>
        /// Bank-5 EZM1.AIN_SE_ADC7.
        /// </summary>
        BANK5_Coil_Voltage = 8,                             // AIN7 - EZM1.AIN_SE_ADC7 
        /// <summary>
        /// Bank-5 EZM1.AIN_SE_ADC8.
        /// </summary>
        BANK5_Coil_Current = 9,                             // AIN8 - EZM1.AIN_SE_ADC8
        /// <summary>
        /// Bank-5 EZM1.AIN_SE_ADC9.
        /// </summary>
        BANK5_Rectified_voltage = 10,                       // AIN9 - EZM1.AIN_SE_ADC9
        /// <summary>
        /// Bank-5 EZM1.AIN_SE_ADC10.
        /// </summary>
        BANK5_Rectified_voltage_Current = 11,               // AIN10 - EZM1.AIN_SE_ADC10
        /// <summary>
        /// Bank-5 EZM1.AIN_SE_ADC11.
        /// </summary>
        BANK5_Calibration_Voltage = 12,                     // AIN11 - EZM1.AIN_SE_ADC11
        /// <summary>
        /// Bank-5 EZM1.AIN_SE_ADC12.
        /// </summary>
        BANK5_Ambient_Temperature = 13,                     // AIN12 - EZM1.AIN_SE_ADC12
        /// <summary>
        /// Bank-5 EZM1.AIN_SE_ADC13.
        /// </summary>
        BANK5_USB2p5W_Voltage = 14,                         // AIN13 - EZM1.AIN_SE_ADC13
        /// <summary>
        /// Bank-5 EZM1.AIN_SE_ADC14.
        /// </summary>
        BANK5_USB2p5W_Current = 15,                         // AIN14 - EZM1.AIN_SE_ADC14
        /// <summary>
        /// Bank-5 EZM1.AIN_SE_ADC15.
        /// </summary>
        BANK5_Ambient_Temprature = 16,                      // AIN15 - EZM1.AIN_SE_ADC15
        /// <summary>
        /// Bank-5 EZM1.AIN_SE_ADC16.
        /// </summary>
        BANK5_Coil_Temprature = 17,                         // AIN16 - EZM1.AIN_SE_ADC16

        //Bank6
        BANK6_EXT_Coil_Voltage_Plus = 18,
        BANK6_EXT_Coil_Voltage_Minus = 19,
        BANK6_EXT_Prob_COIL_Voltage = 20,
        BANK6_EXT_Coil_Current = 21,
        /// <summary>
        /// The numbers here were assigned explicitly, so reordering the lines does not change them,
        /// and the values must stay as they are.
        /// </summary>
        BANK6_EXT_Rectified_Current = 23,
        BANK6_EXT_Rectified_voltage = 22,

        //Bank9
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
        BANK9_TPR3_Power_Loss_Table = 37,
        BANK9_Reserved_Power_Loss_Table_1 = 38,
        BANK9_Reserved_Power_Loss_Table_2 = 39,
    }

    /// <summary>
    /// NONE is 0 so that a default-initialized value means no type.
    /// </summary>
    public enum CalibrationDataType
    {
        NONE = 0,
        /// <summary>
        /// Calibration data type - ADC_Current.
        /// </summary>
        ADC_Current = 1,
        /// <summary>
        /// Calibration data type - ADC_Voltage.
        /// </summary>
        ADC_Voltage = 2,
        /// <summary>
        /// Calibration data type - ADC_Celsius.
        /// </summary>
        ADC_Celsius = 3,
        /// <summary>
        /// Calibration data type - ADC_Watts.
        /// </summary>
        ADC_Watts = 4
    };

}
