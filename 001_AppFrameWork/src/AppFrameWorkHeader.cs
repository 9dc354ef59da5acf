/*
 * Enumerations that fix integer codes for measurement units and unit prefixes, measurement
 * channels, masking modes, manufacturer data sources, cover types, MatedQ data items, capacitor
 * index settings and two catalogs of measurement types. Most types begin with an implicitly
 * numbered head and continue with a long tail of literals and aliases that name another member. As
 * a result, many numbers have several names, and many similar-looking names have different
 * numbers. Description attributes attach caption text in several types, while tail members mostly
 * have none. Because aliases share one constant, Enum.ToString of a shared value may return any of
 * its names, and a switch can list only one of them.
 */
using System.ComponentModel;

namespace AppFrameWork
{
    /// <summary>
    /// The head runs implicitly from None 0 to MilliWatt 15, and the tail uses literals from 16 up
    /// to 95. Aliases resolve to tail members: _ms, MILLISECONDS, msec, Milliseconds, milli,
    /// Millisecond and Ms all equal ms, 16, while mS and m_Second equal mSec, 24. MilliSec (8), ms
    /// (16) and mSec (24) are three separate values, so numeric comparison treats them as different
    /// units.
    /// </summary>
    public enum Measurement_Unit
    {
        /// <summary>
        /// None is 0 and thus the value of an unset field. NoUnit, NO_UNIT and no_unit share 84,
        /// while Nounits is 85, Unitless and unitless 53, Unit_Less 94, and undefined with Unknown
        /// 80. Each of these is a separate value from None.
        /// </summary>
        None = 0,
        /// <summary>
        /// Hz is 1, but Hertz, HERTZ, hertz, _Hertz and eMeasurementUnitHertz share 46. Hz_Hertz is
        /// 77, KHz and kHz 20, KiloHertz 11, and FREQUENCY with Frequency and frequency 21, so
        /// frequency units spread over several codes.
        /// </summary>
        Hz,
        Ohm,
        /// <summary>
        /// Volt is 3, distinct from Voltage and VOLTAGE (40), VOLTAGE_V (23), Volt_V (91), VDC
        /// (52), Physical_Volt (43) and U_Volt (87).
        /// </summary>
        Volt,
        Amps,
        Second,
        Watt,
        /// <summary>
        /// degC at 7 is one of many Celsius spellings with their own numbers. Celsius and
        /// Unit_Celsius are 18, degreeCelsius 28, Celcius with celcius and CELCIUS 29, degreeC 30,
        /// DegreeCelcius and Degree_Celcius 32, and CEL and Cel 34.
        /// </summary>
        degC,
        /// <summary>
        /// Time codes split as well: Second is 5, Time with time, TIME, TIME_MEASUREMENT and
        /// TIME_UNIT is 44, Time_Seconds and Time_Second are 67, and TIME_IN_SECOND with TimeInSecs
        /// and TimeInSeconds is 79.
        /// </summary>
        MilliSec,
        Decibel,
        UnitInterval,
        KiloHertz,
        MilliVolt,
        Degree,
        /// <summary>
        /// Percentage is 14, while percent and Percent share 59.
        /// </summary>
        Percentage,
        /// <summary>
        /// MilliWatt is the last implicit member, at 15, and every member after it sets a literal
        /// or names another member. A new implicit member inserted right here would take 16 and
        /// share it with ms. mW (82) and PowerInmW (92) are separate from MilliWatt.
        /// </summary>
        MilliWatt
        , _ms = ms
        , mv = 26
        , MILLISECONDS = ms
        , msec = ms
        , Frequency = FREQUENCY
        , Milliseconds = ms
        , milli = ms
        , celcius = Celcius
        , frequency = FREQUENCY
        , VOLTAGE_V = 23
        , Voltage = 40
        , Celsius = 18
        , Unit_Celsius = Celsius
        , ohms = Ohms
        , Millisecond = ms
        , Ohms = 19
        , degreeCelsius = 28
        , mS = mSec
        , m_Second = mSec
        , volatage_measurement = 22
        , Measurement_Temperature = Temperature
        , Power = POWER
        , CELCIUS = Celcius
        , TIME_IN_SECOND = 79
        , FREQUENCY = 21
        , ms = 16
        , mV_ = mV
        , KHz = 20
        , Temperature = 27
        , Dimensionless = 17
        , Celcius = 29
        , kHz = KHz
        , TemperatureUnit = Temperature
        , degreeC = 30
        , nanoseconds = 78
        , Decimal = 93
        , Ms = ms
        , TIME = Time
        , mSec = 24
        , Degree_Cel = 35
        , MICRO_SEC = 39
        , NA = 51
        , Hexidecimal = 88
        , Hertz = 46
        , Time_Seconds = 67
        , Physical_Volt = 43
        , Unknown = undefined
        , VDC = 52
        , degreecelcius = 63
        , EMPTY = 83
        , DEG_CENTIGRADE = 37
        , FREQ = 58
        , Degree_Celcius = DegreeCelcius
        , Angulardeg = 55
        , unitless = Unitless
        , TimeInSecs = TIME_IN_SECOND
        , Unit_DataNone = 71
        , Binary_Value_W = 74
        , MEASUREUNIT_DEGREECELSIUS = 33
        , Unitless = 53
        , TimeInSeconds = TIME_IN_SECOND
        , F = 61
        , Physical_Ohm = 42
        , time = Time
        , eMeasurementUnitHertz = Hertz
        , Time = 44
        , TIME_MEASUREMENT = Time
        , us = 45
        , VOLTAGE = Voltage
        , U_ = 68
        , DOUBLE = 60
        , E_8_TEMPERATURE_C = 64
        , Cel = CEL
        , CEL = 34
        , Hz_Hertz = 77
        , Deg_Cel = 65
        , WATTAGE = 57
        , value = 95
        , Centigrade = 56
        , numeric_val = 89
        , VOLATGE = 54
        , mW = 82
        , dBm = 76
        , temperature_celsius = 66
        , num = 75
        , DegreeCelcius = 32
        , _Hertz = Hertz
        , DegreesCelcius = 36
        , second_s = 90
        , TIMING = 38
        , DegreeCel = Degree_Cel
        , hertz = Hertz
        , DEGREES = 72
        , Volt_V = 91
        , Current = CURRENT
        , TIME_UNIT = Time
        , BytePerSec = 48
        , POWER = 50
        , NoUnit = 84
        , Unit_Less = 94
        , mV = 25
        , percent = 59
        , DegrC = 73
        , CURRENT = 49
        , Time_Delta = 47
        , U_Mil = 86
        , HERTZ = Hertz
        , PowerInmW = 92
        , Nounits = 85
        , Number = 81
        , DURATION = 69
        , VRect = 41
        , no_unit = NoUnit
        , Percent = percent
        , NO_UNIT = NoUnit
        , µS = 70
        , Time_Second = Time_Seconds
        , C = 31
        , U_Volt = 87
        , undefined = 80
        , Digree_Celsius = 62
    }

    /// <summary>
    /// The head from a to G counts 0 to 7, in the ascending order of the exponents in the trailing
    /// comments (-18 up to 9), and None closes it at 8. The tail runs by literal from milli 9 to
    /// Factor_1E_0 47. Word-named prefixes get their own numbers there: milli with Milli, MILLI,
    /// MILI, Mili, mili, millisec and Unit_Prefix_milli is 9; micro and MICRO are 12; kilo with
    /// KILO, Kilo and eKilo is 13; and nano with Nano, NANO and nanoseconds is 26.
    /// </summary>
    public enum Measurement_Unit_Prefix
    {
        /// <summary>
        /// Zero, so an unset field of this type holds this member.
        /// </summary>
        a = 0,//"10-18"
        f,//"10-15"
        p,// "10-12"
        n,// "10-9"
        /// <summary>
        /// Consecutive numbers here do not mean consecutive exponents: 3 and 4 sit beside each
        /// other although their comments read 10-9 and 10-3.
        /// </summary>
        m,// "10-3"
        k,// "103"
        M,//"106"
        G,// "109"
        /// <summary>
        /// None is 8, not 0. NOPREFIX 28, NoPrefix with No_Prefix and NO_PREFIX 32, nNONE 24, NA
        /// 17, Blank 33, Empty with Unit_Prefix_Empty 41 and Undefined 42 are all different values
        /// from it.
        /// </summary>
        None
        , milli = 9
        , Milli = milli
        , MILLI = milli
        , MILI = milli
        , millisec = milli
        , Mili = milli
        , Unit_Prefix_milli = milli
        , mili = milli
        , Prefix_x10const_Negative3 = 10
        , Prefix_x10const_0 = 11
        , micro = 12
        , MICRO = micro
        , kilo = 13
        , KILO = kilo
        , Kilo = kilo
        , eKilo = kilo
        , m_small = 14
        , Celsius = 15
        , Actual = 16
        , NA = 17
        , Base = 18
        , BASE = Base
        , Unit = 19
        , unit = Unit
        , eMeasurementUnitPrefixkilo = 20
        , KILLO = 21
        , Exe0 = 22
        , PlainText = 23
        , nNONE = 24
        , FEMTO = 25
        , nano = 26
        , Nano = nano
        , nanoseconds = nano
        , NANO = nano
        , U_Micro = 27
        , NOPREFIX = 28
        , Units = 29
        , UNITY = 30
        , E_8_ = 31
        , NoPrefix = 32
        , No_Prefix = NoPrefix
        , NO_PREFIX = NoPrefix
        , Blank = 33
        , Deci = 34
        , MilliSecond = 35
        , MicroUnits = 36
        , NOTAPPLICABLE = 37
        , _ = 38
        , _UNIT_ONE = 39
        , one = _UNIT_ONE
        , Unit_PrefixCenti = 40
        , Empty = 41
        , Unit_Prefix_Empty = Empty
        , Undefined = 42
        , secs = 43
        , SECOND = secs
        , u = 44
        , P_Milli = 45
        , Raw = 46
        , Factor_1E_0 = 47
    }



    /// <summary>
    /// The head holds channel codes below 100. Coil_Voltage to Rectified_Current take 0 to 3
    /// implicitly, and the other head members take literals out of order (TekScope 19 is declared
    /// before Coil_Voltage_VCTX 6), with the Ext_ capture channels at 50 to 54. NONE is 100. The
    /// tail carries on with literals from 101 up to 719, plus aliases that name another member; for
    /// example, Vout equals VOUT 146 and UNKNOWN equals Undefined 113.
    /// </summary>
    public enum MeasurementChannels
    {
        /// <summary>
        /// Coil_Voltage is 0, the value of an unset field of this type, and not NONE (100) or
        /// Undefined (113).
        /// </summary>
        Coil_Voltage = 0,
        /// <summary>
        /// Coil current also appears as CoilCurrent1 160, CoilCurrent2 161, I_Coil_mA 249, Coil_I
        /// 330, Icoil 357, and TX_CoilCurrent 225 with its alias TX_Coil_Current. Each is a
        /// different value from Coil_Current 1.
        /// </summary>
        Coil_Current,
        Rectified_Voltage,
        /// <summary>
        /// Rectified_Current ends the implicit run at 3. The next member takes 11 by literal, so
        /// within the head, 4, 5 and 7 to 10 are left without a name.
        /// </summary>
        Rectified_Current,
        /// <summary>
        /// Temperature_Channel1 (11) and Temperature_Channel2 (12) are separate from Temp1 129 and
        /// its aliases eTemp1, Temperature_1 and eTEMPERATURE_1, from Temp_CH1 248 with
        /// Temperature_Ch1 and TEMP_CH1, and from ThermoChannel1 180.
        /// </summary>
        Temperature_Channel1 = 11,
        Temperature_Channel2 = 12,
        TekScope = 19,
        /// <summary>
        /// A literal 6 placed after 19: C# accepts explicit values in any order. Only an implicit
        /// member would depend on the one declared before it.
        /// </summary>
        Coil_Voltage_VCTX = 6,
        I_Channel = 13,
        Q_Channel = 14,
        /// <summary>
        /// Voltage_Magnitude (15) and I_Slope_Phase (16) follow I_Channel and Q_Channel at 13 and
        /// 14. Magnitude 697 and Phase 698 in the tail are separate values.
        /// </summary>
        Voltage_Magnitude =15,
        I_Slope_Phase = 16,
        /// <summary>
        /// The Ext_ members keep their own numbers, 50 to 54. These are distinct from Coil_Voltage
        /// 0 to Rectified_Current 3 and from tail channels such as Coil_V 329 or Vcoil 356.
        /// </summary>
        Ext_Coil_Voltage_Plus = 50,//External waveform capture channel
        Ext_Coil_Voltage_Minus = 51,
        Ext_Coil_Current = 52,
        Ext_Rectified_Voltage = 53,
        Ext_Rectified_Current = 54,
        RMS_AVG_2ms_data = 55, //55 for 25W TPT
        AC_Current_DC_Mode_TPT_AskMag = 56,
        /// <summary>
        /// NONE at 100 separates head and tail. Undefined and UNKNOWN share 113, while NA is 691
        /// and NoReference 688. Ambient temperature alone has Ambient_Temperature 135 with six
        /// aliases (AmbientTemperature, Ambient_temp, Ambient_TEMP, AMBIENT_TEMP, AmbientTemp,
        /// Ambient_Temp), plus the separate values TEMPERATURE_AMBIENT 168, Amb_Temp 255 and
        /// Ambient 285.
        /// </summary>
        NONE = 100
        , Temperature_Pin42 = 101
        , Vin = 177
        , Linear_Power_Loss_Percentage = 608
        , Rectified_Current_DC_Mode_TPT_Calib = 103
        , I_BRA = 107
        , FOD_I = 332
        , Rectified_Voltage_Half_BW = 104
        , RECT = 105
        , thermoMux_Ch1 = 315
        , CH13 = 666
        , V_BRA = 108
        , TRX_RF = 170
        , CoilVoltage2 = 163
        , Rail_33 = 109
        , Undefined = 113
        , IBLR = 610
        , Channel2_FOD_Probe = 399
        , Temperature_Pin40 = 102
        , ILoop = 115
        , Vinv = 116
        , CHANNEL_COMM = 117
        , VinMeasChannel = 119
        , TX_AmbientTemperature = 220
        , VoutChannel = 121
        , thermoMux_Ch2 = 314
        , SwitchingFreq = 280
        , ChannelB_1 = 299
        , Load_Voltage = LoadVoltage
        , Receiver_Voltage = 124
        , MU_Coil_to_coil_Efficiency = 582
        , Output_Voltage = 143
        , Temp8 = 128
        , PowerTx_BridgeVoltageVrms = 262
        , TPR_TOTAL_POWER = 193
        , Temp2 = 130
        , Temp4 = 132
        , RX_COIL_TEMP = 134
        , LoadPower = 304
        , time = 210
        , EXTERNAL_2 = 309
        , V_Rectifier_mV = 246
        , AmbientResitance = 137
        , CoilTemperature = 268
        , rx_p_coil_emissions_mW = 191
        , Channel4 = 291
        , FOD1 = 165
        , InputVoltage = Input_Voltage
        , MeasurementChannelID_4 = 524
        , CC2TempProbe = 296
        , Current = 156
        , eHvOutIout = 361
        , Output_Power = 144
        , VOUT = 146
        , Thermomux1 = 157
        , Vout = VOUT
        , CoilCurrent2 = 161
        , MeasurementChannelID_1 = 521
        , Balreset_Debug = 306
        , I_inp = I_INP
        , AMBI_CHNL_USBPORT1 = 148
        , BSUT_I = 547
        , MPP_FO_CHNL_USBPORT1 = 149
        , TEMPERATURE_AMBIENT = 168
        , ch_Current = 175
        , Thermomux2 = 158
        , Ay = 312
        , Rail_50 = 110
        , Voltage = 159
        , eTemp1 = Temp1
        , TX_PWR_RECTIFIED_POWER_THREAD = 202
        , ThermoChannel3 = 184
        , TemperatureAmbient = TEMPERATURE_AMBIENT
        , ChannelA_1 = 301
        , AmbTemp = Amb_Temp
        , IOUT = 147
        , CH3 = 236
        , ch_Vrectlow = 171
        , BatteryTOut = 338
        , BatteryTIn = 339
        , I_Rectifier_mA = 245
        , ProtectedPower = 281
        , COMM_POWER_SIGNAL = 169
        , ch_Vcoillow = 172
        , I_INP = 214
        , VinOCP = 185
        , MeasurementChannel1 = Channel1
        , TX_PWR_TX_INPUT_CURRENT_THREAD = 207
        , ch_FOD = 174
        , Ambient_Temperature = 135
        , AmbientTemperature = Ambient_Temperature
        , Ambient_temp = Ambient_Temperature
        , BsutTempDet4 = 682
        , LFO = 188
        , MEAS_CH_V_IN = 271
        , ThermoChannel2 = 181
        , ThermomuxChannel0 = 343
        , LI = 451
        , Channel_RTemp1 = 234
        , AMBI_CHNL_USBPORT2 = 150
        , Temperature_1 = Temp1
        , TX_PWR_RECTIFIED_VOLTAGE_THREAD = 205
        , Channel_11 = 416
        , Voltage_To_PTX = 537
        , FO = 190
        , Temp1 = 129
        , eHvInVin = 364
        , CHANNEL_2 = Channel2
        , MCHANNEL_EPTREASON_VALUE = 243
        , CH1 = 238
        , TempA = 179
        , RX_Lmt_Min_mA = 196
        , InputPower = 142
        , N04Iin_B = 183
        , TX_IN_VOLTAGE = 284
        , TX_PWR_TX_INPUT_POWER_THREAD = 203
        , Ifod = 263
        , TX_PWR_TX_INPUT_VOLTAGE_THREAD = 206
        , CC1TempProbe = 297
        , E_1_FOD1_HIGH_BYTE = 575
        , inputCurrent = Input_Current
        , outputCurrent = Output_Current
        , ThermoChannel1 = 180
        , MMBV_V = 139
        , I_OUT = I_out
        , Thermistor2 = 336
        , Ambient_TEMP = Ambient_Temperature
        , PING_FREQUENCY = 187
        , V = 218
        , InputCurrent = Input_Current
        , CHANNEL_1 = Channel1
        , CH4 = 235
        , Time = time
        , RX_Lmt_Start_mA = 197
        , Trms = 434
        , PowerTx_ReactOffsetVoltage = 257
        , Temperature = 211
        , PowerTx_ReactOffsetCurrent = 260
        , EnvironmentTemperature = 269
        , Temperature_Ambient = TEMPERATURE_AMBIENT
        , Output_Current = 209
        , RX_Set_Pt = 201
        , Temperature_Ch1 = Temp_CH1
        , Channel_B = 288
        , RxTemp = Rx_temp
        , AlignmentMarginPer = 267
        , Power50ms = 374
        , I = 217
        , Iload = 441
        , Trx_temp = 265
        , TX_CoilVoltage = 224
        , Temp7 = 127
        , TX_VRCTHI = 111
        , Q = 692
        , TX_Coil_Current = TX_CoilCurrent
        , Board_Surface_Temperature = 407
        , RX_Coil_Current = 223
        , MEAS_CH_I_OUT = 273
        , CH_2 = CH2
        , TPR_PP5_TX_Vin = 469
        , TS_EXT1 = 213
        , ExternalTempChan2 = 587
        , ChannelA_2 = 300
        , TX_IOUT = 112
        , ReceivedDCCurrent = 229
        , CHANNEL_12 = Channel12
        , PHASE_FREQUENCY = 186
        , Load_Current = LoadCurrent
        , TX_COIL_TEMPERATURE = TX_COIL_TEMP
        , Iout = IOUT
        , ReceivedDCVoltage = 230
        , Coil_V = 329
        , MPP_TPT_I = 695
        , RPPChannel = 118
        , OutputPower = Output_Power
        , ENV_Temperature_1 = 539
        , CH_4 = CH4
        , CH_3 = CH3
        , MCHANNEL_SEND_CONTROLERROR_VALUE = 241
        , Operating_Freq = 152
        , MCHANNEL_THERMAL_PACKETVALUE = 244
        , Vcoil = 356
        , AMBIENT_TEMP = Ambient_Temperature
        , Amb_volume = 366
        , V_INP = 215
        , Temp_CH2 = Temperature_Ch2
        , V_Coil_mV = 250
        , BsutTempDet2 = 684
        , CH_1 = CH1
        , Vdrv = 252
        , inputVoltage = Input_Voltage
        , FOD_Temperature = 254
        , Power_Rx_In = 155
        , AMB_TEMP = Amb_Temp
        , PowerTx_RestOffset = 258
        , TEMP_CH1 = Temp_CH1
        , PowerTx_ReactOffsetPhase = 259
        , MEAS_CH_DATASTREME_TEMP = 275
        , ch_Vcoil = 173
        , EloadCurrent = 232
        , TX_IN_CURRENT = 283
        , TxTemp = TX_Temperature
        , FOD = 253
        , Vin_max_mV = 605
        , I_Coil_mA = 249
        , FOD2 = 166
        , PRU_Temperature = 221
        , Ta2 = 534
        , Rx_temp = 264
        , ReceivedPower = 266
        , MCHANNEL_GET_CONTROLERROR_VALUE = 242
        , FW_TPR_Temp = 317
        , LoadCurrent = 303
        , TMX2_USBtemp = 365
        , Input_Voltage = 141
        , INVERTER_CURRENT = 277
        , MEAS_CH_I_IN = 270
        , LoadVoltage = 302
        , Input_Current = 208
        , CoilVoltage1 = 162
        , TX_CoilCurrent = 225
        , COIL = 106
        , ReceivedACVoltage = 228
        , VOut = 279
        , eTHERMOMUX_CHANNEL2 = ThermomuxChannel2
        , Temp3 = 131
        , CoilCurrent1 = 160
        , eTemp2 = Temp2
        , CH2 = 237
        , Channel_3 = Channel3
        , Device_Temp = 256
        , V_out = VOut
        , RX_REPORTED_TEMP = 194
        , TS_EXT2 = 212
        , Input_Power = InputPower
        , CoilTemperatureResistance = 138
        , I_out = 276
        , TX_COIL_TEMP = 133
        , Temp = Temperature
        , TX_Temperature = 216
        , TX_ENV_TEMPERATURE = 282
        , MPP_FO_CHNL_USBPORT2 = 151
        , eTHERMOMUX_CHANNEL1 = ThermomuxChannel1
        , Channel_A = 289
        , TX_AmbTemp = 322
        , Channel_1 = Channel1
        , LoadResistance = 305
        , Channel_4 = Channel4
        , Thermistor3 = 335
        , CHANNEL_4 = Channel4
        , Channel3 = 292
        , Power_Rx = 226
        , VFO = 189
        , Channel_C = 287
        , Channel13_MaxOf16_Temp = 294
        , MMBV_I = 140
        , Iin = 176
        , Logger = 307
        , VPros = 353
        , Freq = 251
        , FO_Temp = FoTemp
        , EloadLow = 358
        , Channel12_MaxOf8_Temp = 295
        , TEMP_CH2 = Temperature_Ch2
        , CHANNEL_13 = Channel13
        , VIN = Vin
        , Gy = 310
        , Az = 311
        , FoTemp = 136
        , Ax = 313
        , C11 = 650
        , tpr_Resonance_Frequency = 318
        , TX_ChargeCapVoltage = 320
        , RX_Coil_Out = 200
        , OP_Coil_Voltage = 631
        , V_OUT = VOut
        , IO_Trigger = 321
        , TX_FOD_Temperature = 323
        , TX_PWR_RAILED_AMP_TEMP = 204
        , FOD_TEMP_CH2 = 324
        , eHvInVinMax = 362
        , Channel_T_Die = 326
        , Power_Rx_SW = 154
        , Unwanted_Power = 195
        , V_inp = V_INP
        , Power_Tx = 153
        , AmbientTemp = Ambient_Temperature
        , Orig_Ping = 331
        , FODTemp = FOD_Temperature
        , Thermistor1 = 337
        , Frequency = PHASE_FREQUENCY
        , tpr_Q_Factor = 319
        , IrmsX = 433
        , RF_Loss = 316
        , EXTERNAL_1 = 308
        , Thermistor4 = 340
        , MCHANNEL_PACKETERROR_VALUE = 239
        , Channel12 = 341
        , Channel_12 = Channel12
        , RX_LDO_Out = 199
        , RX_Rec_Out = 198
        , Coil_I = 330
        , VRx = 352
        , MEAS_CH_AMBIENT_TEMP = 274
        , ReceivedACCurrent = 227
        , FOD_2 = FOD2
        , ThermomuxChannel2 = 345
        , ThermomuxChannel3 = 346
        , ChannelB_2 = 298
        , BPP2_FOTemp = 503
        , Temp_CH1 = 248
        , N03Iin_A = 182
        , BatteryVoltage = 347
        , IPros = 351
        , FO1_T = 553
        , External_Ch2_Temperature = 543
        , Channel1 = 290
        , HP = 638
        , EloadVoltage = 231
        , IOut = I_out
        , Temp1Max = 359
        , eHvOutVout = 363
        , Channel_V_Coil = 325
        , Channel_D = 286
        , TEMP_EXT_1__RTD_1__Sense__40v___3mTheemoMux = 506
        , CH_Vpeak = 380
        , IOUT_CH_Load2 = 565
        , T4 = 532
        , eRX_I_IN = 492
        , ANALOG_CURRENT = 718
        , Channel2_GLOW = 501
        , V_IN = 466
        , MU_Rx_Voltage = 581
        , ThermomuxChannel1 = 344
        , Power1s = 373
        , E_3_DM_STATUS_BYTE = 573
        , RESISTANCE_TO_B_TPR = 369
        , AmbientTemperature_Channel_1 = 526
        , currentIn = 702
        , HS_Amb = 512
        , Channel1_Loadbox = 398
        , Current_To_PTX = 542
        , VoltageRx = 390
        , TPR_PP5_TX_Vrect = 470
        , Vr = 488
        , ENV_Temperature_2 = 538
        , C1 = 647
        , RFO1_FOTemp = 504
        , E_2_FOD1_LOW_BYTE = 574
        , DEXMChannel = 627
        , COIL_TEMP = CoilTemperature
        , PreCoilCurrentCh = 707
        , FwMagCoilThermo = 617
        , Ambient = 285
        , A = 448
        , C2_FOD = 427
        , MobileThermo = 621
        , VOL_LOAD = 568
        , TEMPERATURE_COIL = 167
        , IRECT_MULTICOIL = 446
        , V5MainChannelInq = 482
        , BuckVinMeasurement = 636
        , PG1_I = 554
        , VRECT_PRIMARY = 443
        , APBS = 453
        , BaseVoltage = 628
        , TemperatureFOD = 349
        , PreCoilVoltMinusCh = 706
        , Out_Voltage = 404
        , IRECT_PRIMARY = 444
        , TEMP11 = 613
        , Ibr = 715
        , VRMS = 664
        , ANALOGPINGFREQ_MAX = 669
        , RX_Coil_Voltage = 222
        , VINFILT = 371
        , Minb = 508
        , Temperature_FOD = TemperatureFOD
        , Iin_avg_mA = 606
        , TX_POWER_LEVEL_0 = 450
        , Signal_Capture_B_1st_Path = 601
        , CoilVoltageCh = 710
        , ProbeThemo = 620
        , Coil_Eff = 413
        , TEMP_EXT_2__RTD_1_2_Combined__40v___3mTheemoMux = 507
        , Ta1 = 533
        , CurrentRx = 388
        , TPR_PP5_TX_FodTemp = 473
        , BaseCurrent = 629
        , E_13_FOD_REFERENCE_FACTOR = 576
        , Iinput = 385
        , Surface2_Temperature = 418
        , Mina = 509
        , ChannelThree = 619
        , NA = 691
        , PreRectVoltPlusCh = 708
        , VoltageChannel = 624
        , ThermomuxThermistorCold = 494
        , PRX_DPING = 382
        , BSUT_Skin_Temp = 655
        , PowerTransmitter_MaxFOD_Temperature = 560
        , Coil_PWR = 414
        , IrmsChannel = 704
        , Q_factor = 661
        , CasingTemperatureOne = 592
        , OP_Coil_Current = 630
        , PG1_I_mA = 550
        , TPR_PP5_TX_Iout = 471
        , Thermo_Mux_Ch3 = 403
        , GND = 438
        , C12 = 651
        , outputVoltage = Output_Voltage
        , Signal_Capture_A_2nd_Path = 600
        , FOiltemparature = 514
        , RectifierVoltageCh = 711
        , PIN = 383
        , Channel_RTemp2 = 233
        , Vrp = 716
        , VRECT_SENS_1050 = 462
        , Tx_OutPower = 597
        , AMBIENT_T = 551
        , TempB = 178
        , Coil_Tmp1 = 412
        , HWCurrentUsbCCoutput = 478
        , MU_Temperature = 583
        , PerPacketDecodedSNR = 459
        , VRECT_MULTICOIL = 445
        , vChannel = 394
        , CHN2 = 511
        , PerPacketNoiseFloor = 460
        , BsutTempDet1 = 685
        , C3 = 649
        , FOD_POWER = 192
        , MMA_StateID = 219
        , ADCtrl3v3 = 475
        , IoutFromCAP = 477
        , eRX_V_OUT = 493
        , CoilTemperatureIC = 674
        , FREQ_MEASURE = 570
        , INVERTER_VOLTAGE = 278
        , Temperature_Channel_4 = 527
        , MeasurementChannelID_2 = 520
        , ThermomuxChannel = 625
        , OP_Coil_Frequency = 632
        , Channel13 = 342
        , TX_OutputPower = 642
        , CH_CoilCurrUA = 379
        , Coiltemparature = 515
        , RealPower_V = 498
        , ANALOGPINGFREQ_MIN = 670
        , AMB_VOLT = 461
        , Vin_avg_mV = 603
        , CoilA = 486
        , ADvolt = 367
        , MeasurementChannelID_3 = 519
        , C12_FOD = 424
        , Temp_die = 429
        , C3_Reserved = 426
        , ThermomuxAmbientTemeprature = 495
        , TH_Chnnl2 = 480
        , Channel1_Ambient_Probe = 401
        , VoltageChnl2Inq = 484
        , RFO1_AmbTemp = 502
        , T1 = 529
        , I_IN = 465
        , MU_Rx_current = 579
        , CLAMPEDVOUT_BSUT_MAX = 673
        , External_Ch1_Temperature = 544
        , Channel1_SecondLoadBox = 396
        , ThermoMuxChannel2 = 585
        , VBRIDGE = 442
        , I_Avg = 659
        , Coil_Tmp2 = 411
        , Volume = 368
        , Surface1_Temperature = 419
        , AC_Irect = 409
        , Receiver_Coil_Temp = 652
        , Channel2 = 293
        , PingFrequenciesHz_Interface = 639
        , Temperature_Channel_3 = 528
        , HP_VOUT = 455
        , RFO1_FOTemp2 = 505
        , CurrentChannel = 623
        , InternalTemperature = 591
        , Channel1_Internal_Probe = 400
        , CV_MPP_PH_DEC = 713
        , TX_Coil_Voltage = TX_CoilVoltage
        , ExternalTempChan1 = 588
        , CH12 = 667
        , Magnitude = 697
        , Ambient_Temp = Ambient_Temperature
        , TPR_V = 546
        , IRMS = 665
        , CH_RTDCh1 = 378
        , CoilTemperatureAntenna = 675
        , CoilTemperatureCoil = 676
        , MPP_TPT_PHASE = 694
        , VOUT_CH_Load2 = 564
        , AC_Vrect = 410
        , DigitalWaveform = 376
        , BsutTempDet3 = 683
        , Temp_CoilTemp = 487
        , CINX = 436
        , V_Avg = 660
        , ANALOG = 449
        , IBHR = 609
        , Channel1_MP = 536
        , BaseFrequency = 375
        , GenAnalysisOut = 686
        , T3 = 531
        , TX_DTMF_PLL_TIMING = 540
        , TH_Chnnl3 = 481
        , IrmsZ = 431
        , HS_Coil = 513
        , TAMBIENTINTERNAL = 370
        , BSUT_V = 548
        , Power_To_PTX = 541
        , Ch150 = 689
        , VrmsWPT = 703
        , VRECT_CH_Load2 = 563
        , FOD_Ambient_Temp = 594
        , Iccm = 395
        , T2 = 530
        , LX = 421
        , TPR_PP5_TX_AmbientTemp = 474
        , ThermomuxTRx0 = 497
        , PowerTransmitter_TxCoilIRMS_Current = 557
        , CH_RTDCh2 = 377
        , PowerTransmitter_AmbientTemperature = 559
        , HIDACChannel = 626
        , CUR_LOAD = 567
        , CurrentTx = 389
        , TX_Efficiency = 644
        , Thermo_Mux_Ch4 = 402
        , WFreqMP = 430
        , MeasurementChannelID_13 = 522
        , Button_Voltage_Ratio = 468
        , Channel11 = Channel_11
        , CHANNEL_3 = Channel3
        , Acoustic = 354
        , C1_Ambient = 428
        , AmbientTempDet2 = 680
        , MPP_TPT_MAGNITUDE = 693
        , TH_Chnnl1 = 479
        , E_4_DM_END_REASON = 578
        , Ch180 = 690
        , Vin_min_mV = 604
        , AC_Vout = 408
        , Icoil = 357
        , RTC = 435
        , PowerTransmitter_InverterCurrent = 555
        , VoltageChnl1Inq = 483
        , ThermomuxChannel4 = 615
        , Linear_Power_Loss_mW = 607
        , VCOILMAGNITUDE = 662
        , Iinalldomains = 518
        , CLAMPEDVOUT_BSUT_AVG = 672
        , ACVin = 393
        , RECEIVED_DATA = 719
        , IOUTR = 611
        , MCHANNEL_SEND_INITIALPOWER = 240
        , eTEMPERATURE_1 = Temp1
        , E_12_POWER_TRANSFER_LENGTH = 577
        , Coiltemp = 440
        , PTX_IN_VOLTAGE = 452
        , CH_Dout = 381
        , Surface3_Temperature = 417
        , VCoil = 517
        , PowerTx_BridgeVoltageVrms_1 = 261
        , Pch = 717
        , IrmsY = 432
        , RealPower_mW = 499
        , VINAVG = 372
        , CoilB = 485
        , Tx_Input_Voltage = 595
        , Coil_Temperature = CoilTemperature
        , TPR_PP5_TX_Ivin = 472
        , Ichip = 516
        , Channel13_MP = 535
        , PreCoilVoltPlusCh = 705
        , FrequencyRx = 386
        , IPRI = 663
        , FrequencyTx = 387
        , CHN3 = 510
        , POs_Temp = 656
        , Power = 355
        , PhaseAnalysisOut = 687
        , TEMP12 = 614
        , Vinput = 384
        , Phase = 698
        , Signal_Capture_B_2nd_Path = 602
        , Im = 490
        , IOUT_CH = 562
        , Board_Surface_Temperature_2 = 406
        , Temperature_Ch2 = 247
        , Rx_OutPower = 598
        , NoReference = 688
        , Signal_Capture_A_1st_Path = 599
        , TX_InputPower = 643
        , Vbr = 714
        , MU_Ripple = 584
        , TX_ExchangedPower = 645
        , Triger = 635
        , AmbientTempDet1 = 681
        , C2 = 648
        , Channel_2 = Channel2
        , BatteryCurrent = 348
        , CHA1 = 641
        , Amplitude = 699
        , C0 = 646
        , THM_MON_2 = 463
        , DCinput = 637
        , VTS = 658
        , CoilTemperatureCold_10 = 679
        , Tx_Input_Current = 596
        , FOD_Signal_Temp = 593
        , A3 = 640
        , PowerTransmitter_InverterVoltage = 556
        , PG1_I_AVG = 549
        , Series = 454
        , Amb_Temp = 255
        , MEASUREMENT_CHANNEL_VRECT_IN = 458
        , CV_MPP_MAG_DEC = 712
        , TEMP_CH4 = 589
        , PreRectCurrentMinusCh = 709
        , MeasurementChannelID_12 = 523
        , ANALOGPINGFREQ_AVG = 668
        , PowerChannel = 622
        , Channel1_GALL = 500
        , D_PWM_MEASURE = 569
        , Thermomux_CH_1 = 634
        , FwProbThermo = 616
        , MEASUREMENT_CHANNEL_A = Channel_A
        , TPR_I = 545
        , Channel_0 = 415
        , eRX_V_IN = 491
        , HX = 420
        , AmbientTemperatureIC = 677
        , Channel1_AFG = 397
        , Vi = 489
        , ANALOGPINGFREQ_STD = 671
        , TMohm = 586
        , ISense = 126
        , VoltageTx = 391
        , Temp2Max = 360
        , THM_MON_1 = 464
        , BSUT_SoC_Temp = 654
        , LoadProfile = 439
        , UNKNOWN = Undefined
        , VOUT_CH = 561
        , CoilTemperatureCold_9 = 678
        , tekScopeFile = 700
        , MagCoilThermo = 618
        , VCOM = 657
        , MsgNumToGetDelay = 447
        , Out_Current = 405
        , AcPin = 392
        , FO2_T = 552
        , IoutChannel = 120
        , AmbientTemperature_Channel_3 = 525
        , IRx = 350
        , C4_UI = 425
        , MU_Rx_Power = 580
        , MaxCurrent = 422
        , HWCurrentEload = 476
        , C13_UI = 423
        , Load_Temp = 653
        , PowerTransmitter_TxCoilVRMSVoltage = 558
        , ThermomuxBQlLR = 496
        , TEMP_CH3 = 590
        , AllChannels = 456
        , MPP_TPT_Q = 696
        , VOUTR = 612
        , ILOAD = Iload
        , OP_Coil_Active_Power = 633
        , Button_Voltage = 467
        , CIN = 437
        , Configure_Load_Current = Iload
    }

    /// <summary>
    /// The five masking modes count 0 to 4 implicitly. MaskResNONE is a separate value, 5, not an
    /// alias of None at 0, so the two compare unequal.
    /// </summary>
    public enum Mask_Response
    {
        None,//No mask     
        Till_count,//mask till the set count
        Before_count,//mask before the set count
        After_count,//mask after the set count
        Mask_Unmask//Continuous toggling mask unmask to output the power
        , MaskResNONE = 5
    }
    /// <summary>
    /// Four sources numbered 0 to 3 in declaration order, each with a Description caption. PrmcData
    /// is 0, so it is the default of an unset field.
    /// </summary>
    public enum ManufacturerSourceData
    {
        [Description("PRMC")]
        PrmcData,
        [Description("PTMC")]
        PtmcData,
        [Description("Use Pool Data")]
        Use_pool_data,
        [Description("Load Pool Data")]
        Load_Pool_Data
    }
    /// <summary>
    /// None 0, MCPE 1 and MCPM 2 carry captions. Undefined 3 and DecalRemovedSlideoff 4 have no
    /// Description attribute, so a reflection lookup of DescriptionAttribute on them yields null
    /// rather than text. None, captioned N/A, and Undefined are different values.
    /// </summary>
    public enum MagneticCoverType
    {
        [Description("N/A")]
        None,
        [Description("MCP-E")]
        MCPE,
        [Description("MCP-M")]
        MCPM
        , Undefined = 3
        , DecalRemovedSlideoff = 4
    }

    /// <summary>
    /// Six captioned items count 0 to 5, and the uncaptioned tail continues from 6 to 10 without
    /// gaps. Every value from 0 to 10 therefore has exactly one name, and only the first six return
    /// a caption.
    /// </summary>
    public enum MatedQData_TPT25W
    {
        [Description("A0")]
        TPT_MatedQ_A0,
        [Description("A1")]
        TPT_MatedQ_A1,
        [Description("Delta_DTX")]
        TPT_MatedQ_DTX,
        [Description("FFact")]
        TPT_MatedQ_FFact,
        [Description("QFact")]
        TPT_MatedQ_QFact,
        [Description("QOpen_Air")]
        TPT_MatedQ_OpenAir
        , AO_BASELINE = 6
        , A1_BASELINE = 7
        , A2_BASELINE = 8
        , FREQUENCY = 9
        , Q_CONFIG = 10
    }


    /// <summary>
    /// Default is 0. Ctx0_68nF jumps to 0x80 (128), and the implicit members after it follow at
    /// 129, 130 and 131, with DISABLE fixed at 132 right after them. An implicit member inserted
    /// between Ctx3_458nF and DISABLE would therefore take 132 and share it with DISABLE.
    /// </summary>
    public enum MaxCtsIndex
    {
        /// <summary>
        /// The capacitor entries begin at 128, so values 1 to 127 have no name in this type.
        /// </summary>
        [Description("Set default")]
        Default,
        /// <summary>
        /// 0x80 is a byte with only its highest bit set. The four capacitor entries span 0x80 to
        /// 0x83.
        /// </summary>
        [Description("Ctx0 68nF")]
        Ctx0_68nF = 0x80,
        [Description("Ctx1 101nF")]
        Ctx1_101nF,
        [Description("Ctx2 134nF")]
        Ctx2_134nF,
        [Description("Ctx3 458nF")]
        Ctx3_458nF,
        DISABLE = 132,
    }

    /// <summary>
    /// The head assigns every value from 0 to 34 explicitly, each with a caption that often differs
    /// from the member name: load_voltage is captioned U_L, non_rectified_voltage u_ro and
    /// rectified_voltage v_ro. The uncaptioned tail uses literals from 35 to 207 and several
    /// aliases. FOD_TPR_MaxTemp and FOD_MAX_TEMP equal fodMaxTemp 98, MaxTemperature equals
    /// Max_temp 109, TPR_Vr equals Vr 44, and VRECT_MAX equals vrect_max 37.
    /// </summary>
    public enum MeasurementType_C3_TPR
    {
        /// <summary>
        /// Zero, so an unset field reads as this member. Its caption, temperature_ambient, reverses
        /// the word order of the name.
        /// </summary>
        [Description("temperature_ambient")]
        ambient_temperature = 0,
        [Description("f_op")]
        f_op = 1,
        [Description("U_L")]
        load_voltage = 2,
        [Description("t_stabilize")]
        t_stabilize = 3,
        [Description("cycle_lengths")]
        cycle_length = 4,
        [Description("standard_deviations")]
        standard_deviation = 5,
        [Description("t_terminate")]
        t_terminate = 6,
        [Description("t_terminate_max")]
        t_terminate_max = 7,
        [Description("t_terminate_min")]
        t_terminate_min = 8,
        [Description("t_nopower")]
        t_nopower = 9,
        /// <summary>
        /// C# identifiers cannot contain '+', so the member name t_next_t_terminate differs from
        /// its caption. Mapping captions back to members needs the attribute, not the name.
        /// </summary>
        [Description("t_next_+_t_terminate")]
        t_next_t_terminate = 10,
        [Description("t_negotiate_+_t_terminate")]
        t_negotiate_t_terminate = 11,
        [Description("t_response")]
        t_response = 12,
        [Description("t_nextping")]
        t_nextping = 13,
        [Description("t_reping")]
        t_reping = 14,
        [Description("u_ro")]
        non_rectified_voltage = 15,
        /// <summary>
        /// rectified_voltage is 16, separate from VRECT 33, vrect_max 37, Vr 44 and
        /// Rectified_Voltage_Vr 155.
        /// </summary>
        [Description("v_ro")]
        rectified_voltage = 16,
        [Description("t_dts")]
        t_dts = 17,
        [Description("FSK_modulation_depth")]
        FSK_modulation_depth = 18,
        [Description("t_DigestReady")]
        t_DigestReady = 19,
        [Description("t_CertReady")]
        t_CertReady = 20,
        [Description("t_FOD")]
        t_FOD = 21,
        [Description("T_FO")]
        T_FO = 22,
        [Description("t_calibrated")]
        t_calibrated = 23,
        /// <summary>
        /// None sits at 24, with the caption N/A, between t_calibrated 23 and load_voltage_V1 25.
        /// It is therefore not the default value of the type.
        /// </summary>
        [Description("N/A")]
        None = 24,
        [Description("V_1")]
        load_voltage_V1 = 25,
        [Description("V_2")]
        load_voltage_V2 = 26,
        [Description("V_3")]
        load_voltage_V3 = 27,
        [Description("V_min")]
        load_voltage_Vmin = 28,
        [Description("V_max")]
        load_voltage_Vmax = 29,
        [Description("u_ro-v_ro")]
        diff_nonrect_and_rect_voltage = 30,
        [Description("RL")]
        load_resistance = 31,
        [Description("t_restart_after_illegal")]
        t_restart_after_illegal=32,
        [Description("V_RECT")]
        VRECT=33,
        /// <summary>
        /// Last captioned member, at 34. Members after it carry no Description, so a caption lookup
        /// on them finds no attribute.
        /// </summary>
        [Description("P_L_pot")]
        potential_load_power_level = 34
        , RectifiedVoltage_InCE_Minimum = 56
        , DMA_Measurements = 184
        , Time_next_ping = 121
        , FOD_TPR_MaxTemp = fodMaxTemp
        , FreqyOp = 178
        , RectifiedVoltage_InCE_80ms = 55
        , PTx_Power_Transfer_Phase_End_Power_Transfer = 41
        , Power_ControlVOUT7p2VRET60V3 = 73
        , FODTempreading = 96
        , REGULATION_DATA = 47
        , BSUT_TRESPONCE = 119
        , LOAD = 46
        , MaxTemperature = Max_temp
        , RegVoltage = 160
        , TM1_FoD_MaxTemperature = 106
        , Frequency_Analysis = 78
        , TPRGPRectifiedV = 50
        , ReactionTime = 35
        , RectifiedVoltagefter10ohm = 45
        , CalibrateAdjust = 92
        , vrect_max = 37
        , Rectified_Voltage_Vr = 155
        , METEST_C3_FOD_MAX_TEMP = 116
        , ePT_TEST_T_NextPingTime = 134
        , Vdiff = 197
        , ResponsePattern_1_5 = 139
        , IDENT_PKT_T_START = 40
        , FSK_Standard_Deviation = 170
        , Vr_Measured = 49
        , MeasurementType_ExceedTheShutdown = 77
        , TPR_Vr = Vr
        , Case_temp = 108
        , TemperatureOfFOD = 143
        , V_CDC = 86
        , QIBaseParameters_CALTSNUM = 117
        , Temperature_Stop = 100
        , MJRPX_T_16 = 127
        , APX_GET_CERTIFICATE_Timing = 150
        , meas_Fop = 156
        , PWR_PHASE_LimitCycle = 191
        , SD_of_f_mod_81 = 180
        , Phase_Control_Timings_Times = 131
        , RectifiedVoltage_InCE_20ms = 53
        , VoltReductionMax_minus60CE = 62
        , Standard_deviation_of_fop = StandardDeviationOfFOP
        , USB2 = 135
        , INPUT_VOLTAGE_PICO_PKT = 88
        , FOD_TEMP_PREP = 142
        , BSUT_OperatingFrequency = 84
        , FSK_CyclePeriodDeviation = 188
        , MaxOperatingTemperatureOfFO = 107
        , GLOBALTIMINGDATA_202 = 68
        , FOD_Drop_Time = 141
        , GLOBALTIMINGDATA_204 = 70
        , Power_ControlVOUT7p2VRET60V2 = 72
        , OPERATING_FREQUENCY = OperatingFrequency
        , fskabsolutedifferenceofcyclelength = 173
        , T_Calibrate_OP = 93
        , FoTemperature = FO_Temperature
        , StandardDeviationOfF_Op = 172
        , Mod_Depth_Change = 132
        , Regulated_Rectification_Voltage = 159
        , CHIPSet_Temperature = 99
        , Std_Dev_of_ft_tu_Fop = 166
        , FOD_MAX_TEMP = fodMaxTemp
        , Vo_diff = 126
        , t_nopower_CC = 120
        , VoltReductionMin_minus60CE = 61
        , Power_ControlVOUT7p2VRET60V1 = 71
        , Operatingfrequency = 82
        , Measurement_Tterminate = 43
        , DiffernetiatedPacketReceived = 112
        , Ttransmitmodulationcycle = 163
        , MEASURE_RP_REPONSE_TIME_SEC = 193
        , Measurement_Temp = 144
        , Phase_jitter_80 = 179
        , TONLIMHOLD = 38
        , Power_ControlVOUT7p2VRET60Vmin = 74
        , Tremoval_MP_1B = 148
        , tRestart_Fixed = 200
        , C3_2_ABS_Vr_Measured_Peak = 63
        , T_removal_Measured = 147
        , Modulationfrequencytolernace = 174
        , FSK_Difference_Of_Cycle_Length = 169
        , ResponsessPatterns = 138
        , TC3a_Std_Dev_of_fop = 183
        , VoltageChangeAmount_Uro1_Vro1 = 125
        , TwoCarrierInterval = 186
        , Tr_PTx_MeasuredTime = 129
        , Avg_of_stdev_f_op = 176
        , FOD_DetectionTime = 95
        , VREG = 51
        , Max_FO_Temperature_MP = 97
        , InPowrTransferTest_TemperatureData = 103
        , Transmitter_Operating_Frequency = 158
        , BitTPacket_Measurements = 185
        , FO_OBJECT_TEMPERATURE_20 = 104
        , Difference_f_cycle = 175
        , eTxTestModePotentialLoadPower = 152
        , ModulationDepth = 161
        , DifferenceOfTheAvgCycleLengths = 171
        , fodMaxTemp = 98
        , PowerControl_Tstabilize = 76
        , Max_FO_Temperature = 206
        , TC3a_avg_cycle_Diff = 182
        , Deviation_fop = 162
        , RectifiedVoltage_InCE_50ms = 54
        , OperatingSurfaceTemperatureofBSUT = 149
        , GLOBALTIMINGDATA_200 = 66
        , Deviationoftxclocks = 164
        , Tt_terminate = 203
        , INPUT_CURRENT_AMP_PICO_PKT = 87
        , MEASUREMENT_UL_FULL_POWER_EXPECTED_CE_23D_2 = 207
        , StandardDeviationOfFOP = 187
        , TPING = 137
        , VoltReduction1_minus60CE = 58
        , MAXIMUM_TEMPERATURE_DETECTED = 140
        , TestConditionSet2 = 89
        , DeltaCycles = 90
        , Vr = 44
        , eMeasuredVreading = 153
        , Vrectpriorto = 124
        , fop_StnDeviation = 189
        , MSRMNT_TIME_RP0_CE_ACK = 130
        , GLOBALTIMINGDATA_203 = 69
        , Term_Time = 122
        , meas_V_rect = 157
        , VoltReduction3_minus60CE = 60
        , Vr_MaxMin_Check = 79
        , Standy_Power_Loss = 48
        , PTx_ControlPacket_RectifierVoltage = 196
        , MaxFODTemp = 115
        , FOD_Temp_Coil16 = 145
        , CustomTiming = 36
        , OperatingFrequency = 154
        , ACSignal_Frequency = 85
        , Tt_restart_after_illegal_PTx = 204
        , Frequency_Modulation_Depth = 165
        , PTx_Power_Transfer_Phase_Rectified_Voltage = 81
        , Timing_T_NextPing_EPT = 123
        , VoltReduction2_minus60CE = 59
        , COIL_TEMPERATURE_MAX = 146
        , FM_Command_Capture_ns = 194
        , Vrectifier = 52
        , MaximumFOoperatingTemperatureatcentreposition = 94
        , CoilVoltage_MinMax_pkpk = 201
        , Difference_of_the_average_cycle_lengths = 190
        , STDDev = 91
        , Signal_Strength_Packet_Timing = 202
        , Diff_Uro_Vro = 198
        , TPTerminate = 42
        , MAX_VRECT_SPP = 64
        , PTx_Power_Transfer_Phase_Operating_Fequency = 80
        , _FOD_Fine_Temperature_Probe = 113
        , FrequencyDeviation = 181
        , FOD_Temperature = 102
        , Spec_Tst_Time_TPR = 111
        , Vrect_Max_Illegal_Packet = 199
        , MEASURE_RESPONSE_TIME = 192
        , Power_ControlVOUT7p2VRET60Vmax = 75
        , FO_Temperature = 105
        , Meas1 = 65
        , Time = 177
        , FMOD = 168
        , Max_temp = 109
        , PTx_ControlPacket_RegulationPointVoltage = 195
        , T1_T2 = 167
        , TEST_PTX_CPX_NEG_002_SRQ_Response_Delay = 118
        , RectifiedVoltage_InCE_Maximum = 57
        , Response_Time = 128
        , Max_Temp_of_the_Foreign_Object = 101
        , Voltageregulated = 83
        , GLOBALTIMINGDATA_201 = 67
        , EssentialCheckMaxTemp = 110
        , VRECT_MAX = vrect_max
        , SystemReqPwr_EPT_Trecovery = 133
        , Foreign_Object_Temp_Deg_C = 114
        , EPT_POn_Toff = 136
        , VoltMeasBeforeSwitchingLoad = 151
        , Ambientemperature = 39
        , Vrect_MAX_win = 205
        

    }



    /// <summary>
    /// A captioned head of 120 members counts implicitly from S18 at 0 to Dup at 119. The
    /// uncaptioned tail continues with literals from Byte0ofXIDPacket at 120 to XID_Value at 237,
    /// with two aliases: IDPkt_MajorVersion of ID_MAJOR_VERSION 180 and IDPkt_MinorVersion of
    /// ID_MINOR_VERSION 181. The tail starts exactly where the implicit count stops, so inserting
    /// any member into the head pushes Dup to 120, the value of Byte0ofXIDPacket.
    /// </summary>
    public enum MeasurementType_TPT
    {

        /// <summary>
        /// S18 is 0 and so the default value of this type, not None, which the implicit count
        /// places at 30.
        /// </summary>
        [Description("S_18")]
        S18 = 0,
        [Description("S_20")]
        S20,
        [Description("Estimated_Transmitted_Power_Level_Maximum")]
        Estimated_Transmitted_Power_Level_Max,
        [Description("Estimated_Transmitted_Power_Level")]
        Estimated_Transmitted_Power_Level,
        [Description("i_md1")]
        imd1,
        [Description("i_md2")]
        imd2,
        [Description("u_md1")]
        umd1,
        [Description("t_wake")]
        tWake,
        [Description("t_start")]
        tStart,
        [Description("t_silent")]
        tSilent,
        [Description("t_silent_Minimum")]
        tSilent_Min,
        [Description("t_silent_Maximum")]
        tSilent_Max,
        /// <summary>
        /// Major_Version takes 12 by position, distinct from ID_MAJOR_VERSION 180 and
        /// Negotiation__MajorVersion 217 in the tail.
        /// </summary>
        [Description("Major_Version")]
        Major_Version,
        [Description("Minor_Version")]
        Minor_Version,
        [Description("Manufacturer_ID")]
        Manufacturer_ID,
        [Description("XID_Byte_B0")]
        XID_Byte0,
        [Description("Power_Control_Hold_Off_time")]
        PC_HoldOff,
        [Description("t_atn_Percentage")]
        tAtn_Percentage,
        [Description("t_dsr_Percentage")]
        tDsr_Percentage,
        [Description("t_interval")]
        tInterval,
        [Description("t_interval_Percentage")]
        tInterval_Percentage,
        [Description("t_received")]
        tReceived,
        [Description("t_received_Percentage")]
        tReceived_Percentage,
        [Description("t_measured_Minimum")]
        tMeasured_Min,
        [Description("t_measured_Maximum")]
        tMeasured_Max,
        [Description("t_delay_+_t_control_Minimum")]
        tDelay_tControl_Min,
        [Description("t_delay_+_t_control_Maximum")]
        tDelay_tControl_Max,
        [Description("t_delay")]
        tDelay,
        [Description("t_window")]
        tWindow,
        [Description("t_offset")]
        tOffset,
        /// <summary>
        /// None falls at 30 by position: S18 at 0 plus the thirty members before it.
        /// </summary>
        [Description("None")]
        None,
        [Description("Ext_bit")]
        Ext_bit,
        [Description("XID")]
        XID,
        [Description("XID_Selector")]
        XID_Selector,
        [Description("PCH_value")]
        PCH_value,
        [Description("RP8")]
        RP8,
        [Description("PLA")]
        PLA,
        [Description("XID_restricted_bit")]
        XID_restricted_bit,
        [Description("EPT_rst")]
        EPT_rst,
        [Description("Reference_Power")]
        Reference_Power,
        [Description("SRQ_en")]
        SRQ_en,
        [Description("CE")]
        CE,
        [Description("SRQ_Frequency_Selector")]
        SRQ_Frequency_Selector,
        [Description("EPT_rep")]
        EPT_rep,
        [Description("ECAP")]
        ECAP,
        [Description("GET_Parameter")]
        GET_Parameter,
        [Description("GET_PLAP")]
        GET_PLAP,

        /// <summary>
        /// PLAP is 47. Blank lines between members do not affect numbering; only declaration order
        /// does.
        /// </summary>
        [Description("PLAP")]
        PLAP,
        [Description("KEST_COEFF_Selector")]
        KEST_COEFF_Selector,

        [Description("SRQ_verSel")]
        SRQ_verSel,
        [Description("t_delay_+_tcontrol_+_txce_responsetimeout_Min_value")]
        tdelay_tcontrol_txce_responsetimeout_MinValue,
        [Description("txce_interval_percentage")]
        txce_interval_percentage,

        [Description("t_plaresponsetimeout_+_tpla_delay_+_tpla_control_Min_value")]
        tplaresponsetimeout_tpla_delay_tpla_control_MinValue,
        [Description("t_pla_slow")]
        tpla_slow,
        /// <summary>
        /// tpla_fast_Max counts to 54, while tpla_fast in the tail is 188. Names that look paired
        /// can sit far apart in value.
        /// </summary>
        [Description("t_pla_fast_Max")]
        tpla_fast_Max,
        [Description("t_atn")]
        tatn,
        [Description("t_negtransition")]
        tnegtransition,
        [Description("EPT/pmc")]
        EPT_pmc,

        [Description("t_eptc")]
        t_eptc,
        [Description("CAL_OP_RSP_Status")]
        CAL_OP_RSP_Status,

        [Description("ASK_CLOAK")]
        ASK_CLOAK,
        [Description("XCE")]
        XCE,
        [Description("t_responsetimeout")]
        tresponsetimeout,
        [Description("t_ptxcloak")]
        tptxcloak,
        [Description("SIG")]
        SIG,
        [Description("t_dts")]
        tdts,
        [Description("DSR_Type")]
        DSR_Type,
        [Description("SDSR_Type")]
        SDSR_Type,
        [Description("SDSR_ACK")]
        SDSR_ACK,
        [Description("t_getresponsetimeout")]
        tgetresponsetimeout,
        [Description("t_getresponse")]
        tgetresponse,
        [Description("DSR_nd")]
        DSR_nd,
        [Description("Q_deflection_(ΔQ)")]
        Q_deflection,
        [Description("SSV")]
        SSV,
        [Description("ID_EXT")]
        ID_EXT,
        [Description("Kest_Err")]
        Kest_Err,
        [Description("PLA_PRECT_P1")]
        PLAPRECT_P1,

        [Description("PLA_PRECT_P2")]
        PLAPRECT_P2,

        [Description("InvertVolt_1")]
        InvertVolt_1,
        [Description("InvertVolt_2")]
        InvertVolt_2,
        [Description("P_Delta")]
        PDelta,
        [Description("I_TPT_Max")]
        ITPT_Max,
        [Description("XCEV_stable")]
        XCEVstable,//XCE Voltage (XCEV) delta value (Vstable) from Table 4-11 
        /// <summary>
        /// Npass takes 83 by position. ASK_Npass 194 and Npass_100142 146 are separate tail values.
        /// </summary>
        [Description("N_pass")]
        Npass,
        [Description("Window_Size")]
        WindowSize,
        [Description("Window_offset")]
        WindowOffset,
        [Description("PRECT_delta")]
        PRECT_delta,
        [Description("PLA_Interval")]
        PLA_Interval,
        [Description("Avg_PFO_Loss")]
        AvgPFO_Loss,
        [Description("PFO_Fail_Count")]
        PFOFail_Count,

        /// <summary>
        /// PRECT is 90. PRECT_LEVEL1 to PRECT_LEVEL3 follow at 96 to 98. PrectP1Val 183, PrectP2Val
        /// 185 and tCAL_preload_Prect_Level1 to Level3, at 197 to 199, are separate tail values.
        /// </summary>
        [Description("P_rect")]
        PRECT,//  rectified power
        [Description("MATEDQ_COEFF")]
        MATEDQ_COEFF,//26.1.2.2.1 The MatedQ Cal Phase, Overview
        [Description("RFO_Detected")]
        RFO_Detected, // response for bit 7 in @EAh
        [Description("dPloss_Range_Min")]
        dPlossRange_Min, // TD-036866 r08 for TPT dPloss New test case
        [Description("dPloss_Range_Max")]
        dPlossRange_Max,
        [Description("t_CAL")]
        tCAL,
        [Description("P_RECT_LEVEL1")]
        PRECT_LEVEL1,
        [Description("P_RECT_LEVEL2")]
        PRECT_LEVEL2,
        [Description("P_RECT_LEVEL3")]
        PRECT_LEVEL3,
        [Description("P_RECT_Diff")]
        PRECT_Diff,
        [Description("Total_Calpoints")]
        Total_Calpoints,
        /// <summary>
        /// Ploss_ave_RX_P1 counts to 101, with P2 and P3 at 102 and 103. Power_Loss_RX_P1 138 and
        /// Average_Power_Loss_P1_watt 205 in the tail are different values.
        /// </summary>
        [Description("P_loss_ave_RX_P1")]
        Ploss_ave_RX_P1,
        [Description("P_loss_ave_RX_P2")]
        Ploss_ave_RX_P2,
        [Description("P_loss_ave_RX_P3")]
        Ploss_ave_RX_P3,
        [Description("g_coil_TX")]
        gcoil_TX,
        [Description("SADC_Request")]
        SADC_Request,
        [Description("SADC_Parameter")]
        SADC_Parameter,
        /// <summary>
        /// Average_PFO is 107 by position, distinct from Avg_PFO 137 and PFO_AVG 208 in the tail.
        /// </summary>
        [Description("Average_PFO")]
        Average_PFO,
        [Description("Reserved1")]
        Reserved1,
        [Description("Reserved2")]
        Reserved2,
        [Description("Zero1")]
        Zero1,
        [Description("Zero2")]
        Zero2,
        [Description("Count")]
        Count,
        [Description("AI")]
        AI,
        [Description("OB")]
        OB,
        [Description("Neg")]
        Neg,
        [Description("Pol")]
        Pol,
        [Description("Depth")]
        Depth,
        [Description("Buffer_Size")]
        Buffer_Size,
        /// <summary>
        /// Dup closes the implicit count at 119. An implicit member appended after it would take
        /// 120 and share that value with Byte0ofXIDPacket, the first tail literal.
        /// </summary>
        [Description("Dup")]
        Dup
        , tFSKMaxPingDelay_s = 195
        , t_pla_delay = 189
        , Version_Number = 132
        , Negotiation__MajorVersion = 217
        , ID_FLAG = 182
        , tCAL_preload_Prect_Consistency = 201
        , MaxMeasured_PLASTOPLAPulseWidth = 211
        , Power_Loss_RX_P3 = 140
        , IDPkt_MajorVersion = ID_MAJOR_VERSION
        , Measurements_Starttime_EPT = 163
        , RP_Offset_Value = 126
        , Power_Loss_RX_P1 = 138
        , tCAL_preload_Prect_Level2 = 198
        , PRx_ENTERED_PT_PHASE = 144
        , sec1Percentage = 142
        , PRX_T_SILENT = 228
        , AverageXceIntervalPercentage = 191
        , MPLA_MAX_INTERVAL_AFTER_INITIAL_MPLA = 157
        , Measurements_val_PLAP = 172
        , _45 = 169
        , Average_Power_Loss_P1_watt = 205
        , Tw = 229
        , DSR_POLL_PD = 152
        , MeasV2 = 186
        , MPP_CRC_ERROR_RESPONSE_TIME_TYPE = 151
        , maximum_tsilent = 129
        , MPLA_MAX_DELTA_OF_PRECT = 158
        , tCAL_preload_Prect_Level3 = 199
        , ExtendedID_B1_b7 = 175
        , EPT_set_EPTValue = 214
        , FOD_PRX_FOUND = 204
        , A18 = 222
        , qfc_Time_ECAP = 171
        , Ilm_mA = 224
        , TDelay_DP = 136
        , CE_Data_Packet_Rate = 134
        , ExtdnDataAuthResponseTime = 150
        , PrectP2Val = 185
        , Measurements_Starttime_EN = 165
        , twakecloak = 143
        , PRX_T_START = 227
        , RX_MEASUREMENT_WINDOW_OFFSET_PING_STAGE = 156
        , PrectP1Val = 183
        , TDelay_CE = 135
        , qfc_TestTime_TPT_Reset = 168
        , Average_Power_Loss_P3_watt = 207
        , READINGS_AFTER_PCH = 178
        , tCAL_DCDC_TotalDuration = 200
        , ToffsetInMs = 236
        , TotalXDataSADTTime = 154
        , PFO_OUT_OF_RANGE_COUNT = 209
        , InterXceResponseTime = 190
        , MinMeasured__PLASTOPLAPulseWidth = 210
        , XCE_POINT = 159
        , CrosstalkDuringBoundsChecking = 147
        , tpla_fast = 188
        , CommProt = 122
        , REPEATED_SADC_AUTH_RESPONSE = 153
        , _75 = 162
        , TwindowInMs = 235
        , No_of_PFO_Within_Min_and_Max = 216
        , Measurements_Starttime_Last_CFG = 166
        , READINGS_AFTER_SHORT_PING = 179
        , Valid_88kHz_digital_ping_241 = 125
        , PRx_CPX_POW_DSR_Time = 230
        , PCH_DEC_VALUE = 176
        , tCAL_preload_Prect_Level1 = 197
        , FOD_PRx_MATEDQ_TIME = 203
        , XID_Value = 237
        , Umd_mV = 226
        , XID_DW0 = 149
        , ZOBS = 121
        , Average_Power_Loss_P2_watt = 206
        , EPT_TimeToSendMainPkt = 215
        , _46 = 170
        , Q_Defection_Factor = 192
        , Measured_PCH_Duration = 127
        , Ilm2_mA = 225
        , PFO_AVG = 208
        , PRU06_t_MIN = 145
        , tCAL_DC_To_DC_Valid_Points = 202
        , Byte0ofXIDPacket = 120
        , Kest_Selector = 212
        , ID_MINOR_VERSION = 181
        , ASK_Npass = 194
        , MT_PRX_CPX_POW_treceived_Msmnt = 233
        , Negotiation__ManufacturerCode = 219
        , ID_MAJOR_VERSION = 180
        , GENERIC = 161
        , ExtendedPktBit = 193
        , GetResponse = 174
        , XCE_STABILITY = 160
        , Npass_100142 = 146
        , treceived_sequence = 130
        , Reserved = 196
        , TD_8_4_41NEGOtime = 131
        , T_PropResponse = 173
        , XIDPing_Received_Timestamp = 123
        , Power_Loss_RX_P2 = 139
        , Signal_Strenth_In_V = 148
        , Control_Update_Response_Timing = 213
        , RX_MEASUREMENT_WINDOW_SIZE_PING_STAGE = 155
        , Estimated_Transmit_Power = 133
        , qfc_Time_PRxReset = 164
        , MeasV1 = 184
        , sec1BaseTime = 141
        , MaxXCE = 187
        , DataPacketMax_TimeMeasurement = 232
        , DataPacketMin_TimeMeasurement = 231
        , qfc_PTR_EffPower = 167
        , PTX_POW_S11_TRP_002 = 234
        , READINGS_AFTER_CE = 177
        , Negotiation__MinorVersion = 218
        , A20 = 223
        , IDPkt_MinorVersion = ID_MINOR_VERSION
        , minimum_tsilent = 128
        , Pt_tatn = 124
        , measurementtype_PRx_GPWR = 221
        , PCH_Time = 220
        , Avg_PFO = 137
    }


}
