using System.ComponentModel;

namespace AppFrameWork
{
    /// <summary>
    /// Members take implicit values from 0 up, so a new unit goes at the end, or every later stored
    /// or cast value shifts by one.
    /// </summary>
    public enum Measurement_Unit
    {
        NONE = None,
        None = 0,
        Hz,
        Ohm,
        Volt,
        Amps,
        Second,
        Watt,
        degC,
        MilliSec,
        Decibel,
        UnitInterval,
        KiloHertz,
        MilliVolt,
        Degree,
        Percentage,
        MilliWatt
        , seconds = Second
        , SECONDS = Second
        , s = Second
        , OHM = Ohm
        , VOLT = Volt
        , V = Volt
        , v = Volt
        , Seconds = Second
        , Volts = Volt
        , Ohm_ = Ohm
        , ohm = Ohm
        , DEG_C = degC
        , SEC = Second
        , MiliSec = MilliSec
        , _ohm = Ohm
        , _volt = Volt
        , Volt_ = Volt
        , S = Second
        , _sec = Second
        , volt = Volt
        , second = Second
        , Sec = Second
        , WATTS = Watt
        , HZ = Hz
        , W = Watt
        , Watts = Watt
        , sec = Second
        , degree = Degree
        , Ampere = Amps
        , watt = Watt
        , VOLTS = Volt
        , MilliSeconds = MilliSec
        , DegC = degC
        , Measurement_Unit_Seconds = Second
        , µS = Second
        , Milliwatt = MilliWatt
        , WATT = Watt
        , milli_Watts = MilliWatt
        , milli_seconds = MilliSec
        , ms = 16
        , milli = ms
        , _ms = ms
        , Ms = ms
        , msec = ms
        , Millisecond = ms
        , Milliseconds = ms
        , MILLISECONDS = ms
        , Dimensionless = 17
        , Celsius = 18
        , Unit_Celsius = Celsius
        , Ohms = 19
        , ohms = Ohms
        , KHz = 20
        , kHz = KHz
        , FREQUENCY = 21
        , frequency = FREQUENCY
        , Frequency = FREQUENCY
        , volatage_measurement = 22
        , VOLTAGE_V = 23
        , mSec = 24
        , m_Second = mSec
        , mS = mSec
        , mV = 25
        , mV_ = mV
        , mv = 26
        , Temperature = 27
        , Measurement_Temperature = Temperature
        , TemperatureUnit = Temperature
        , degreeCelsius = 28
        , DEGREE_CELSIUS = degreeCelsius
        , Degree_Celsius = degreeCelsius
        , eDegreeCelsius = degreeCelsius
        , DegreeCelsius = degreeCelsius
        , Celcius = 29
        , celcius = Celcius
        , CELCIUS = Celcius
        , degreeC = 30
        , C = 31
        , DegreeCelcius = 32
        , Degree_Celcius = DegreeCelcius
        , MEASUREUNIT_DEGREECELSIUS = 33
        , CEL = 34
        , Cel = CEL
        , Degree_Cel = 35
        , DegreeCel = Degree_Cel
        , DegreesCelcius = 36
        , DEG_CENTIGRADE = 37
        , TIMING = 38
        , MICRO_SEC = 39
        , Voltage = 40
        , VOLTAGE = Voltage
        , VRect = 41
        , Physical_Ohm = 42
        , Physical_Volt = 43
        , Time = 44
        , time = Time
        , TIME = Time
        , TIME_UNIT = Time
        , TIME_MEASUREMENT = Time
        , us = 45
        , Hertz = 46
        , HERTZ = Hertz
        , _Hertz = Hertz
        , eMeasurementUnitHertz = Hertz
        , hertz = Hertz
        , Time_Delta = 47
        , BytePerSec = 48
        , CURRENT = 49
        , Current = CURRENT
        , POWER = 50
        , Power = POWER
        , NA = 51
        , VDC = 52
        , Unitless = 53
        , unitless = Unitless
        , VOLATGE = 54
        , Angulardeg = 55
        , Centigrade = 56
        , WATTAGE = 57
        , FREQ = 58
        , percent = 59
        , Percent = percent
        , DOUBLE = 60
        , F = 61
        , Digree_Celsius = 62
        , degreecelcius = 63
        , E_8_TEMPERATURE_C = 64
        , Deg_Cel = 65
        , temperature_celsius = 66
        , Time_Seconds = 67
        , Time_Second = Time_Seconds
        , U_ = 68
        , DURATION = 69
        , Unit_DataNone = 70
        , DEGREES = 71
        , DegrC = 72
        , Binary_Value_W = 73
        , num = 74
        , dBm = 75
        , Hz_Hertz = 76
        , nanoseconds = 77
        , TIME_IN_SECOND = 78
        , TimeInSeconds = TIME_IN_SECOND
        , TimeInSecs = TIME_IN_SECOND
        , undefined = 79
        , Unknown = undefined
        , Number = 80
        , mW = 81
        , EMPTY = 82
        , NoUnit = 83
        , no_unit = NoUnit
        , NO_UNIT = NoUnit
        , Nounits = 84
        , U_Mil = 85
        , U_Volt = 86
        , Hexidecimal = 87
        , numeric_val = 88
        , second_s = 89
        , Volt_V = 90
        , PowerInmW = 91
        , Decimal = 92
        , Unit_Less = 93
        , value = 94
    }

    /// <summary>
    /// Implicit values run from a = 0 to None = 8, so None is the last member and not the default;
    /// a zero-initialised field reads as the atto prefix.
    /// </summary>
    public enum Measurement_Unit_Prefix
    {
        a = 0,//"10-18"
        f,//"10-15"
        p,// "10-12"
        n,// "10-9"
        m,// "10-3"
        /// <summary>
        /// The trailing notes give the power of ten with the exponent written without a caret, so
        /// 103 means ten to the third.
        /// </summary>
        k,// "103"
        M,//"106"
        G,// "109"
        None
        , NONE = None
        , none = None
        , Null = None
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
    /// Values are not in declaration order and leave gaps (4, 5, 7 to 10, 17, 18 and 20 to 49 are
    /// unused). Any member without an explicit value takes the previous one plus one, so only the
    /// first four are implicit: Coil_Voltage 0 to Rectified_Current 3.
    /// </summary>
    public enum MeasurementChannels
    {
        CoilVoltage = Coil_Voltage,
        COIL_VOLTAGE = Coil_Voltage,
        Coil_Voltage = 0,
        Coil_Current,
        Rectified_Voltage,
        Rectified_Current,
        RectifiedCurrent = Rectified_Current,
        RECTIFIED_CURRENT = Rectified_Current,
        RECT_CURRENT = Rectified_Current,
        Temperature_Channel1 = 11,
        Temp_Channel1 = Temperature_Channel1,
        Temperaturechannel1 = Temperature_Channel1,
        Temperature_Channel_1 = Temperature_Channel1,
        Temperature_Channel2 = 12,
        Temp_Channel2 = Temperature_Channel2,
        Temperaturechannel2 = Temperature_Channel2,
        Temperature_Channel_2 = Temperature_Channel2,
        TekScope = 19,
        /// <summary>
        /// Declared after TekScope but valued 6, between the implicit block and the temperature
        /// channels. Reordering the lines does not change any numbers here.
        /// </summary>
        Coil_Voltage_VCTX = 6,
        I_Channel = 13,
        Q_Channel = 14,
        Voltage_Magnitude =15,
        I_Slope_Phase = 16,
        /// <summary>
        /// The 50 to 56 block marks channels taken from an external waveform capture, kept apart
        /// from the 0 to 19 range.
        /// </summary>
        Ext_Coil_Voltage_Plus = 50,//External waveform capture channel
        Ext_Coil_Voltage_Minus = 51,
        Ext_Coil_Current = 52,
        Ext_Rectified_Voltage = 53,
        Ext_Rectified_Current = 54,
        RMS_AVG_2ms_data = 55, //55 for 25W TPT
        AC_Current_DC_Mode_TPT_AskMag = 56,
        /// <summary>
        /// NONE is 100, well clear of every real channel, and not 0; 0 is Coil_Voltage, so a
        /// default-initialised value selects a real channel.
        /// </summary>
        NONE = 100
        , CoilCurrent = Coil_Current
        , RectifiedVoltage = Rectified_Voltage
        , RECTIFIED_VOLTAGE = Rectified_Voltage
        , RECT_VOLTAGE = Rectified_Voltage
        , COIL_CURRENT = Coil_Current
        , voltageRect = Rectified_Voltage
        , Temperature_Pin42 = 101
        , Temperature_Pin40 = 102
        , Rectified_Current_DC_Mode_TPT_Calib = 103
        , Rectified_Voltage_Half_BW = 104
        , RECT = 105
        , COIL = 106
        , I_BRA = 107
        , V_BRA = 108
        , Rail_33 = 109
        , Rail_50 = 110
        , TX_VRCTHI = 111
        , TX_IOUT = 112
        , Undefined = 113
        , UNKNOWN = Undefined
        , VRECT = 114
        , Vrect = VRECT
        , ILoop = 115
        , Vinv = 116
        , CHANNEL_COMM = 117
        , RPPChannel = 118
        , VinMeasChannel = 119
        , IoutChannel = 120
        , VoutChannel = 121
        , I_rect = 122
        , I_RECT = I_rect
        , IRect = I_rect
        , Rect_I = I_rect
        , V_Rect = 123
        , V_rect = V_Rect
        , V_RECT = V_Rect
        , VRect = V_Rect
        , Rect_V = V_Rect
        , Receiver_Voltage = 124
        , Rectifier_Voltage = 125
        , RECTIFIER_VOLTAGE = Rectifier_Voltage
        , ISense = 126
        , Temp7 = 127
        , Temp8 = 128
        , Temp1 = 129
        , Temperature_1 = Temp1
        , eTemp1 = Temp1
        , eTEMPERATURE_1 = Temp1
        , Temp2 = 130
        , eTemp2 = Temp2
        , Temp3 = 131
        , Temp4 = 132
        , TX_COIL_TEMP = 133
        , TX_COIL_TEMPERATURE = TX_COIL_TEMP
        , RX_COIL_TEMP = 134
        , Ambient_Temperature = 135
        , AmbientTemp = Ambient_Temperature
        , TEMPERATURE_AMBIENT = Ambient_Temperature
        , Ambient_Temp = Ambient_Temperature
        , Ambient_TEMP = Ambient_Temperature
        , AmbientTemperature = Ambient_Temperature
        , TemperatureAmbient = Ambient_Temperature
        , Ambient_temp = Ambient_Temperature
        , Temperature_Ambient = Ambient_Temperature
        , AMBIENT_TEMP = Ambient_Temperature
        , FoTemp = 136
        , FO_Temp = FoTemp
        , AmbientResitance = 137
        , CoilTemperatureResistance = 138
        , MMBV_V = 139
        , MMBV_I = 140
        , Input_Voltage = 141
        , inputVoltage = Input_Voltage
        , InputVoltage = Input_Voltage
        , InputPower = 142
        , Input_Power = InputPower
        , Output_Voltage = 143
        , outputVoltage = Output_Voltage
        , Output_Power = 144
        , OutputPower = Output_Power
        , IRECT = 145
        , Irect = IRECT
        , VOUT = 146
        , Vout = VOUT
        , IOUT = 147
        , Iout = IOUT
        , AMBI_CHNL_USBPORT1 = 148
        , MPP_FO_CHNL_USBPORT1 = 149
        , AMBI_CHNL_USBPORT2 = 150
        , MPP_FO_CHNL_USBPORT2 = 151
        , Operating_Freq = 152
        , Power_Tx = 153
        , Power_Rx_SW = 154
        , Power_Rx_In = 155
        , Current = 156
        , Thermomux1 = 157
        , Thermomux2 = 158
        , Voltage = 159
        , CoilCurrent1 = 160
        , CoilCurrent2 = 161
        , CoilVoltage1 = 162
        , CoilVoltage2 = 163
        , ch_Vrect = 164
        , CH_Vrect = ch_Vrect
        , VRECT_CH = ch_Vrect
        , FOD1 = 165
        , FOD2 = 166
        , FOD_2 = FOD2
        , TEMPERATURE_COIL = 167
        , CoilTemperature = TEMPERATURE_COIL
        , Coil_Temperature = TEMPERATURE_COIL
        , COIL_TEMP = TEMPERATURE_COIL
        , COMM_POWER_SIGNAL = 168
        , TRX_RF = 169
        , ch_Vrectlow = 170
        , ch_Vcoillow = 171
        , ch_Vcoil = 172
        , ch_FOD = 173
        , ch_Current = 174
        , TempB = 175
        , TempA = 176
        , Iin = 177
        , Vin = 178
        , VIN = Vin
        , ThermoChannel1 = 179
        , ThermoChannel2 = 180
        , N03Iin_A = 181
        , N04Iin_B = 182
        , ThermoChannel3 = 183
        , VinOCP = 184
        , PHASE_FREQUENCY = 185
        , Frequency = PHASE_FREQUENCY
        , PING_FREQUENCY = 186
        , LFO = 187
        , VFO = 188
        , FO = 189
        , rx_p_coil_emissions_mW = 190
        , FOD_POWER = 191
        , TPR_TOTAL_POWER = 192
        , RX_REPORTED_TEMP = 193
        , Unwanted_Power = 194
        , RX_Lmt_Min_mA = 195
        , RX_Lmt_Start_mA = 196
        , RX_Rec_Out = 197
        , RX_LDO_Out = 198
        , RX_Coil_Out = 199
        , RX_Set_Pt = 200
        , TX_PWR_RECTIFIED_POWER_THREAD = 201
        , TX_PWR_TX_INPUT_POWER_THREAD = 202
        , TX_PWR_RAILED_AMP_TEMP = 203
        , TX_PWR_RECTIFIED_VOLTAGE_THREAD = 204
        , TX_PWR_TX_INPUT_VOLTAGE_THREAD = 205
        , TX_PWR_TX_INPUT_CURRENT_THREAD = 206
        , Input_Current = 207
        , inputCurrent = Input_Current
        , InputCurrent = Input_Current
        , Output_Current = 208
        , outputCurrent = Output_Current
        , time = 209
        , Time = time
        , Temperature = 210
        , Temp = Temperature
        , TS_EXT2 = 211
        , TS_EXT1 = 212
        , I_INP = 213
        , I_inp = I_INP
        , V_INP = 214
        , V_inp = V_INP
        , TX_Temperature = 215
        , TxTemp = TX_Temperature
        , I = 216
        , V = 217
        , MMA_StateID = 218
        , TX_AmbientTemperature = 219
        , PRU_Temperature = 220
        , RX_Coil_Voltage = 221
        , RX_Coil_Current = 222
        , TX_CoilVoltage = 223
        , TX_Coil_Voltage = TX_CoilVoltage
        , TX_CoilCurrent = 224
        , TX_Coil_Current = TX_CoilCurrent
        , Power_Rx = 225
        , ReceivedACCurrent = 226
        , ReceivedACVoltage = 227
        , ReceivedDCCurrent = 228
        , ReceivedDCVoltage = 229
        , EloadVoltage = 230
        , EloadCurrent = 231
        , Channel_RTemp2 = 232
        , Channel_RTemp1 = 233
        , CH4 = 234
        , CH_4 = CH4
        , CH3 = 235
        , CH_3 = CH3
        , CH2 = 236
        , CH_2 = CH2
        , CH1 = 237
        , CH_1 = CH1
        , MCHANNEL_PACKETERROR_VALUE = 238
        , MCHANNEL_SEND_INITIALPOWER = 239
        , MCHANNEL_SEND_CONTROLERROR_VALUE = 240
        , MCHANNEL_GET_CONTROLERROR_VALUE = 241
        , MCHANNEL_EPTREASON_VALUE = 242
        , MCHANNEL_THERMAL_PACKETVALUE = 243
        , I_Rectifier_mA = 244
        , V_Rectifier_mV = 245
        , Temperature_Ch2 = 246
        , Temp_CH2 = Temperature_Ch2
        , TEMP_CH2 = Temperature_Ch2
        , Temp_CH1 = 247
        , Temperature_Ch1 = Temp_CH1
        , TEMP_CH1 = Temp_CH1
        , I_Coil_mA = 248
        , V_Coil_mV = 249
        , Freq = 250
        , Vdrv = 251
        , FOD = 252
        , FOD_Temperature = 253
        , FODTemp = FOD_Temperature
        , TemperatureFOD = FOD_Temperature
        , Temperature_FOD = FOD_Temperature
        , Amb_Temp = 254
        , AmbTemp = Amb_Temp
        , AMB_TEMP = Amb_Temp
        , Device_Temp = 255
        , PowerTx_ReactOffsetVoltage = 256
        , PowerTx_RestOffset = 257
        , PowerTx_ReactOffsetPhase = 258
        , PowerTx_ReactOffsetCurrent = 259
        , PowerTx_BridgeVoltageVrms_1 = 260
        , PowerTx_BridgeVoltageVrms = 261
        , Ifod = 262
        , Rx_temp = 263
        , RxTemp = Rx_temp
        , Trx_temp = 264
        , ReceivedPower = 265
        , AlignmentMarginPer = 266
        , EnvironmentTemperature = 267
        , MEAS_CH_I_IN = 268
        , MEAS_CH_V_IN = 269
        , MEAS_CH_V_RECT = 270
        , MEAS_CH_I_OUT = 271
        , MEAS_CH_AMBIENT_TEMP = 272
        , MEAS_CH_DATASTREME_TEMP = 273
        , I_out = 274
        , I_OUT = I_out
        , IOut = I_out
        , INVERTER_CURRENT = 275
        , INVERTER_VOLTAGE = 276
        , VOut = 277
        , V_OUT = VOut
        , V_out = VOut
        , SwitchingFreq = 278
        , ProtectedPower = 279
        , TX_ENV_TEMPERATURE = 280
        , TX_IN_CURRENT = 281
        , TX_IN_VOLTAGE = 282
        , Ambient = 283
        , Channel_D = 284
        , Channel_C = 285
        , Channel_B = 286
        , Channel_A = 287
        , MEASUREMENT_CHANNEL_A = Channel_A
        , Channel1 = 288
        , Channel_1 = Channel1
        , MeasurementChannel1 = Channel1
        , CHANNEL_1 = Channel1
        , Channel4 = 289
        , Channel_4 = Channel4
        , CHANNEL_4 = Channel4
        , Channel3 = 290
        , Channel_3 = Channel3
        , CHANNEL_3 = Channel3
        , Channel2 = 291
        , Channel_2 = Channel2
        , CHANNEL_2 = Channel2
        , Channel13_MaxOf16_Temp = 292
        , Channel12_MaxOf8_Temp = 293
        , CC2TempProbe = 294
        , CC1TempProbe = 295
        , ChannelB_2 = 296
        , ChannelB_1 = 297
        , ChannelA_2 = 298
        , ChannelA_1 = 299
        , LoadVoltage = 300
        , Load_Voltage = LoadVoltage
        , LoadCurrent = 301
        , Load_Current = LoadCurrent
        , LoadPower = 302
        , LoadResistance = 303
        , Balreset_Debug = 304
        , Logger = 305
        , EXTERNAL_1 = 306
        , EXTERNAL_2 = 307
        , Gy = 308
        , Az = 309
        , Ay = 310
        , Ax = 311
        , thermoMux_Ch2 = 312
        , thermoMux_Ch1 = 313
        , RF_Loss = 314
        , FW_TPR_Temp = 315
        , tpr_Resonance_Frequency = 316
        , tpr_Q_Factor = 317
        , TX_ChargeCapVoltage = 318
        , IO_Trigger = 319
        , TX_AmbTemp = 320
        , TX_FOD_Temperature = 321
        , FOD_TEMP_CH2 = 322
        , Channel_V_Coil = 323
        , Channel_T_Die = 324
        , Channel_I_Rect = 325
        , Channel_V_Rect = 326
        , Coil_V = 327
        , VCoil = Coil_V
        , Coil_I = 328
        , Orig_Ping = 329
        , FOD_I = 330
        , Thermistor3 = 331
        , Thermistor2 = 332
        , Thermistor1 = 333
        , BatteryTOut = 334
        , BatteryTIn = 335
        , Thermistor4 = 336
        , Channel12 = 337
        , Channel_12 = Channel12
        , CHANNEL_12 = Channel12
        , Channel13 = 338
        , CHANNEL_13 = Channel13
        , ThermomuxChannel0 = 339
        , ThermomuxChannel1 = 340
        , eTHERMOMUX_CHANNEL1 = ThermomuxChannel1
        , ThermomuxChannel2 = 341
        , eTHERMOMUX_CHANNEL2 = ThermomuxChannel2
        , ThermomuxChannel3 = 342
        , BatteryVoltage = 343
        , BatteryCurrent = 344
        , IRx = 345
        , IPros = 346
        , VRx = 347
        , VPros = 348
        , Acoustic = 349
        , Power = 350
        , Vcoil = 351
        , Icoil = 352
        , EloadLow = 353
        , Temp1Max = 354
        , Temp2Max = 355
        , eHvOutIout = 356
        , eHvInVinMax = 357
        , eHvOutVout = 358
        , eHvInVin = 359
        , TMX2_USBtemp = 360
        , Amb_volume = 361
        , ADvolt = 362
        , Volume = 363
        , RESISTANCE_TO_B_TPR = 364
        , TAMBIENTINTERNAL = 365
        , VINFILT = 366
        , VINAVG = 367
        , Power1s = 368
        , Power50ms = 369
        , BaseFrequency = 370
        , DigitalWaveform = 371
        , CH_RTDCh2 = 372
        , CH_RTDCh1 = 373
        , CH_CoilCurrUA = 374
        , CH_Vpeak = 375
        , CH_Dout = 376
        , PRX_DPING = 377
        , PIN = 378
        , Vinput = 379
        , Iinput = 380
        , FrequencyRx = 381
        , FrequencyTx = 382
        , CurrentRx = 383
        , CurrentTx = 384
        , VoltageRx = 385
        , VoltageTx = 386
        , AcPin = 387
        , ACVin = 388
        , vChannel = 389
        , Iccm = 390
        , Channel1_SecondLoadBox = 391
        , Channel1_AFG = 392
        , Channel1_Loadbox = 393
        , Channel2_FOD_Probe = 394
        , Channel1_Internal_Probe = 395
        , Channel1_Ambient_Probe = 396
        , Thermo_Mux_Ch4 = 397
        , Thermo_Mux_Ch3 = 398
        , Out_Voltage = 399
        , Out_Current = 400
        , Board_Surface_Temperature_2 = 401
        , Board_Surface_Temperature = 402
        , AC_Vout = 403
        , AC_Irect = 404
        , AC_Vrect = 405
        , Coil_Tmp2 = 406
        , Coil_Tmp1 = 407
        , Coil_Eff = 408
        , Coil_PWR = 409
        , Channel_0 = 410
        , Channel_11 = 411
        , Channel11 = Channel_11
        , Surface3_Temperature = 412
        , Surface2_Temperature = 413
        , Surface1_Temperature = 414
        , HX = 415
        , LX = 416
        , MaxCurrent = 417
        , C13_UI = 418
        , C12_FOD = 419
        , C4_UI = 420
        , C3_Reserved = 421
        , C2_FOD = 422
        , C1_Ambient = 423
        , Temp_die = 424
        , WFreqMP = 425
        , IrmsZ = 426
        , IrmsY = 427
        , IrmsX = 428
        , Trms = 429
        , RTC = 430
        , CINX = 431
        , CIN = 432
        , GND = 433
        , LoadProfile = 434
        , Coiltemp = 435
        , Iload = 436
        , ILOAD = Iload
        , VBRIDGE = 437
        , VRECT_PRIMARY = 438
        , IRECT_PRIMARY = 439
        , VRECT_MULTICOIL = 440
        , IRECT_MULTICOIL = 441
        , MsgNumToGetDelay = 442
        , A = 443
        , ANALOG = 444
        , TX_POWER_LEVEL_0 = 445
        , LI = 446
        , PTX_IN_VOLTAGE = 447
        , APBS = 448
        , Series = 449
        , HP_VOUT = 450
        , AllChannels = 451
        , MEASUREMENT_CHANNEL_VRECT = 452
        , MEASUREMENT_CHANNEL_VRECT_IN = 453
        , PerPacketDecodedSNR = 454
        , PerPacketNoiseFloor = 455
        , AMB_VOLT = 456
        , VRECT_SENS_1050 = 457
        , THM_MON_2 = 458
        , THM_MON_1 = 459
        , I_IN = 460
        , V_IN = 461
        , Button_Voltage = 462
        , Button_Voltage_Ratio = 463
        , TPR_PP5_TX_Vin = 464
        , TPR_PP5_TX_Vrect = 465
        , TPR_PP5_TX_Iout = 466
        , TPR_PP5_TX_Ivin = 467
        , TPR_PP5_TX_FodTemp = 468
        , TPR_PP5_TX_AmbientTemp = 469
        , ADCtrl3v3 = 470
        , HWCurrentEload = 471
        , IoutFromCAP = 472
        , HWCurrentUsbCCoutput = 473
        , TH_Chnnl1 = 474
        , TH_Chnnl2 = 475
        , TH_Chnnl3 = 476
        , V5MainChannelInq = 477
        , VoltageChnl1Inq = 478
        , VoltageChnl2Inq = 479
        , CoilB = 480
        , CoilA = 481
        , Temp_CoilTemp = 482
        , Vr = 483
        , Vi = 484
        , Im = 485
        , eRX_V_IN = 486
        , eRX_I_IN = 487
        , eRX_V_OUT = 488
        , ThermomuxThermistorCold = 489
        , ThermomuxAmbientTemeprature = 490
        , ThermomuxBQlLR = 491
        , ThermomuxTRx0 = 492
        , RealPower_V = 493
        , RealPower_mW = 494
        , Channel1_GALL = 495
        , Channel2_GLOW = 496
        , RFO1_AmbTemp = 497
        , BPP2_FOTemp = 498
        , RFO1_FOTemp = 499
        , RFO1_FOTemp2 = 500
        , TEMP_EXT_1__RTD_1__Sense__40v___3mTheemoMux = 501
        , TEMP_EXT_2__RTD_1_2_Combined__40v___3mTheemoMux = 502
        , Minb = 503
        , Mina = 504
        , CHN3 = 505
        , CHN2 = 506
        , HS_Amb = 507
        , HS_Coil = 508
        , FOiltemparature = 509
        , Coiltemparature = 510
        , Ichip = 511
        , Iinalldomains = 512
        , MeasurementChannelID_3 = 513
        , MeasurementChannelID_2 = 514
        , MeasurementChannelID_1 = 515
        , MeasurementChannelID_13 = 516
        , MeasurementChannelID_12 = 517
        , MeasurementChannelID_4 = 518
        , AmbientTemperature_Channel_3 = 519
        , AmbientTemperature_Channel_1 = 520
        , Temperature_Channel_4 = 521
        , Temperature_Channel_3 = 522
        , T1 = 523
        , T2 = 524
        , T3 = 525
        , T4 = 526
        , Ta1 = 527
        , Ta2 = 528
        , Channel13_MP = 529
        , Channel1_MP = 530
        , Voltage_To_PTX = 531
        , ENV_Temperature_2 = 532
        , ENV_Temperature_1 = 533
        , TX_DTMF_PLL_TIMING = 534
        , Power_To_PTX = 535
        , Current_To_PTX = 536
        , External_Ch2_Temperature = 537
        , External_Ch1_Temperature = 538
        , TPR_I = 539
        , TPR_V = 540
        , BSUT_I = 541
        , BSUT_V = 542
        , PG1_I_AVG = 543
        , PG1_I_mA = 544
        , AMBIENT_T = 545
        , FO2_T = 546
        , FO1_T = 547
        , PG1_I = 548
        , PowerTransmitter_InverterCurrent = 549
        , PowerTransmitter_InverterVoltage = 550
        , PowerTransmitter_TxCoilIRMS_Current = 551
        , PowerTransmitter_TxCoilVRMSVoltage = 552
        , PowerTransmitter_AmbientTemperature = 553
        , PowerTransmitter_MaxFOD_Temperature = 554
        , VOUT_CH = 555
        , IOUT_CH = 556
        , VRECT_CH_Load2 = 557
        , VOUT_CH_Load2 = 558
        , IOUT_CH_Load2 = 559
        , CUR_LOAD = 560
        , VOL_LOAD = 561
        , D_PWM_MEASURE = 562
        , FREQ_MEASURE = 563
        , I_RECT_MEASURE = 564
        , V_RECT_MEASURE = 565
        , E_3_DM_STATUS_BYTE = 566
        , E_2_FOD1_LOW_BYTE = 567
        , E_1_FOD1_HIGH_BYTE = 568
        , E_13_FOD_REFERENCE_FACTOR = 569
        , E_12_POWER_TRANSFER_LENGTH = 570
        , E_4_DM_END_REASON = 571
        , MU_Rx_current = 572
        , MU_Rx_Power = 573
        , MU_Rx_Voltage = 574
        , MU_Coil_to_coil_Efficiency = 575
        , MU_Temperature = 576
        , MU_Ripple = 577
        , ThermoMuxChannel2 = 578
        , TMohm = 579
        , ExternalTempChan2 = 580
        , ExternalTempChan1 = 581
        , TEMP_CH4 = 582
        , TEMP_CH3 = 583
        , InternalTemperature = 584
        , CasingTemperatureOne = 585
        , FOD_Signal_Temp = 586
        , FOD_Ambient_Temp = 587
        , Tx_Input_Voltage = 588
        , Tx_Input_Current = 589
        , Tx_OutPower = 590
        , Rx_OutPower = 591
        , Signal_Capture_A_1st_Path = 592
        , Signal_Capture_A_2nd_Path = 593
        , Signal_Capture_B_1st_Path = 594
        , Signal_Capture_B_2nd_Path = 595
        , Vin_avg_mV = 596
        , Vin_min_mV = 597
        , Vin_max_mV = 598
        , Iin_avg_mA = 599
        , Linear_Power_Loss_mW = 600
        , Linear_Power_Loss_Percentage = 601
        , IBHR = 602
        , IBLR = 603
        , IOUTR = 604
        , VOUTR = 605
        , TEMP11 = 606
        , TEMP12 = 607
        , ThermomuxChannel4 = 608
        , FwProbThermo = 609
        , FwMagCoilThermo = 610
        , MagCoilThermo = 611
        , ChannelThree = 612
        , ProbeThemo = 613
        , MobileThermo = 614
        , PowerChannel = 615
        , CurrentChannel = 616
        , VoltageChannel = 617
        , ThermomuxChannel = 618
        , HIDACChannel = 619
        , DEXMChannel = 620
        , BaseVoltage = 621
        , BaseCurrent = 622
        , OP_Coil_Current = 623
        , OP_Coil_Voltage = 624
        , OP_Coil_Frequency = 625
        , OP_Coil_Active_Power = 626
        , Thermomux_CH_1 = 627
        , Triger = 628
        , BuckVinMeasurement = 629
        , DCinput = 630
        , HP = 631
        , PingFrequenciesHz_Interface = 632
        , A3 = 633
        , CHA1 = 634
        , TX_OutputPower = 635
        , TX_InputPower = 636
        , TX_Efficiency = 637
        , TX_ExchangedPower = 638
        , C0 = 639
        , C1 = 640
        , C2 = 641
        , C3 = 642
        , C11 = 643
        , C12 = 644
        , Receiver_Coil_Temp = 645
        , Load_Temp = 646
        , BSUT_SoC_Temp = 647
        , BSUT_Skin_Temp = 648
        , POs_Temp = 649
        , VCOM = 650
        , VTS = 651
        , I_Avg = 652
        , V_Avg = 653
        , Q_factor = 654
        , VCOILMAGNITUDE = 655
        , IPRI = 656
        , VRMS = 657
        , IRMS = 658
        , CH13 = 659
        , CH12 = 660
        , ANALOGPINGFREQ_AVG = 661
        , ANALOGPINGFREQ_MAX = 662
        , ANALOGPINGFREQ_MIN = 663
        , ANALOGPINGFREQ_STD = 664
        , CLAMPEDVOUT_BSUT_AVG = 665
        , CLAMPEDVOUT_BSUT_MAX = 666
        , CoilTemperatureIC = 667
        , CoilTemperatureAntenna = 668
        , CoilTemperatureCoil = 669
        , AmbientTemperatureIC = 670
        , CoilTemperatureCold_9 = 671
        , CoilTemperatureCold_10 = 672
        , AmbientTempDet2 = 673
        , AmbientTempDet1 = 674
        , BsutTempDet4 = 675
        , BsutTempDet3 = 676
        , BsutTempDet2 = 677
        , BsutTempDet1 = 678
        , GenAnalysisOut = 679
        , PhaseAnalysisOut = 680
        , NoReference = 681
        , Ch150 = 682
        , Ch180 = 683
        , NA = 684
        , Q = 685
        , MPP_TPT_MAGNITUDE = 686
        , MPP_TPT_PHASE = 687
        , MPP_TPT_I = 688
        , MPP_TPT_Q = 689
        , Magnitude = 690
        , Phase = 691
        , Amplitude = 692
        , tekScopeFile = 693
        , currentIn = 694
        , VrmsWPT = 695
        , IrmsChannel = 696
        , PreCoilVoltPlusCh = 697
        , PreCoilVoltMinusCh = 698
        , PreCoilCurrentCh = 699
        , PreRectVoltPlusCh = 700
        , PreRectCurrentMinusCh = 701
        , CoilVoltageCh = 702
        , RectifierVoltageCh = 703
        , CV_MPP_MAG_DEC = 704
        , CV_MPP_PH_DEC = 705
        , Vbr = 706
        , Ibr = 707
        , Vrp = 708
        , Pch = 709
        , ANALOG_CURRENT = 710
        , RECEIVED_DATA = 711
    }

    /// <summary>
    /// None is 0 and therefore the default. The count-based modes depend on a count held elsewhere.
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
    /// The Description strings are the display labels. The member names are not shown to users.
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
    /// None is 0 and is labelled N/A, so an unset cover type displays as N/A.
    /// </summary>
    public enum MagneticCoverType
    {
        [Description("N/A")]
        None,
        [Description("MCP-E")]
        MCPE,
        [Description("MCP-M")]
        MCPM
        , [Description("N/A")] NONE = None
        , [Description("N/A")] NULL = None
        , Undefined = 3
        , DecalRemovedSlideoff = 4
    }

    /// <summary>
    /// Implicit values 0 to 5. The labels are short coefficient names, not the member names.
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
        , [Description("QOpen_Air")] Q_OPEN_AIR = TPT_MatedQ_OpenAir
        , AO_BASELINE = 6
        , A1_BASELINE = 7
        , A2_BASELINE = 8
        , FREQUENCY = 9
        , Q_CONFIG = 10
    }


    /// <summary>
    /// Default is 0. The capacitor entries start at 0x80 and count up, so Ctx0 to Ctx3 are 0x80 to
    /// 0x83 and all have the top bit set. The nF figure appears only in the label.
    /// </summary>
    public enum MaxCtsIndex
    {
        [Description("Set default")]
        Default,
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
    /// Every member has an explicit value from 0 to 34 with no gaps. A new member should take 35
    /// rather than move the existing numbers.
    /// </summary>
    public enum MeasurementType_C3_TPR
    {
        [Description("temperature_ambient")]
        ambient_temperature = 0,
        [Description("f_op")]
        f_op = 1,
        [Description("f_op")]
        FOP = f_op,
        [Description("U_L")]
        load_voltage = 2,
        [Description("t_stabilize")]
        t_stabilize = 3,
        [Description("cycle_lengths")]
        cycle_length = 4,
        [Description("standard_deviations")]
        standard_deviation = 5,
        [Description("standard_deviations")]
        StandardDeviation = standard_deviation,
        [Description("t_terminate")]
        t_terminate = 6,
        [Description("t_terminate")]
        Tterminate = t_terminate,
        [Description("t_terminate")]
        T_Terminate = t_terminate,
        [Description("t_terminate")]
        T_terminate = t_terminate,
        [Description("t_terminate")]
        TTERMINATE = t_terminate,
        [Description("t_terminate")]
        tTerminate = t_terminate,
        [Description("t_terminate")]
        T_TERMINATE = t_terminate,
        [Description("t_terminate_max")]
        t_terminate_max = 7,
        [Description("t_terminate_min")]
        t_terminate_min = 8,
        [Description("t_nopower")]
        t_nopower = 9,
        [Description("t_nopower")]
        T_nopower = t_nopower,
        [Description("t_next_+_t_terminate")]
        t_next_t_terminate = 10,
        [Description("t_negotiate_+_t_terminate")]
        t_negotiate_t_terminate = 11,
        [Description("t_response")]
        t_response = 12,
        [Description("t_response")]
        Tresponse = t_response,
        [Description("t_response")]
        T_Response = t_response,
        [Description("t_response")]
        T_RESPONSE = t_response,
        [Description("t_nextping")]
        t_nextping = 13,
        [Description("t_nextping")]
        T_nextping = t_nextping,
        [Description("t_nextping")]
        Tnextping = t_nextping,
        [Description("t_nextping")]
        T_NextPing = t_nextping,
        [Description("t_reping")]
        t_reping = 14,
        [Description("u_ro")]
        non_rectified_voltage = 15,
        [Description("u_ro")]
        Uro = non_rectified_voltage,
        [Description("v_ro")]
        rectified_voltage = 16,
        [Description("v_ro")]
        RectifiedVoltage = rectified_voltage,
        [Description("v_ro")]
        Rectified_Voltage = rectified_voltage,
        [Description("v_ro")]
        Vro = rectified_voltage,
        [Description("v_ro")]
        RECTIFIED_VOLTAGE = rectified_voltage,
        [Description("t_dts")]
        t_dts = 17,
        [Description("t_dts")]
        Tdts = t_dts,
        [Description("FSK_modulation_depth")]
        FSK_modulation_depth = 18,
        [Description("FSK_modulation_depth")]
        FSK_Modulation_Depth = FSK_modulation_depth,
        [Description("t_DigestReady")]
        t_DigestReady = 19,
        [Description("t_DigestReady")]
        T_DigestReady = t_DigestReady,
        [Description("t_CertReady")]
        t_CertReady = 20,
        [Description("t_FOD")]
        t_FOD = 21,
        [Description("T_FO")]
        T_FO = 22,
        [Description("t_calibrated")]
        t_calibrated = 23,
        /// <summary>
        /// None sits at 24 in the middle of the range, not at either end, so a range check cannot
        /// use it as a sentinel.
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
        [Description("V_min")]
        Vmin = load_voltage_Vmin,
        [Description("V_max")]
        load_voltage_Vmax = 29,
        [Description("u_ro-v_ro")]
        diff_nonrect_and_rect_voltage = 30,
        [Description("RL")]
        load_resistance = 31,
        [Description("t_restart_after_illegal")]
        t_restart_after_illegal=32,
        [Description("t_restart_after_illegal")]
        trestart_after_illegal = t_restart_after_illegal,
        [Description("t_restart_after_illegal")]
        T_RESTART_after_illegal_pkt = t_restart_after_illegal,
        [Description("t_restart_after_illegal")]
        T_RESTART_AFTER_ILLEGAL = t_restart_after_illegal,
        [Description("V_RECT")]
        VRECT=33,
        [Description("V_RECT")]
        Vrect = VRECT,
        [Description("P_L_pot")]
        potential_load_power_level = 34
        , ReactionTime = 35
        , CustomTiming = 36
        , vrect_max = 37
        , VRECT_MAX = vrect_max
        , TONLIMHOLD = 38
        , Ambientemperature = 39
        , IDENT_PKT_T_START = 40
        , PTx_Power_Transfer_Phase_End_Power_Transfer = 41
        , TPTerminate = 42
        , Measurement_Tterminate = 43
        , Vr = 44
        , TPR_Vr = Vr
        , RectifiedVoltagefter10ohm = 45
        , LOAD = 46
        , REGULATION_DATA = 47
        , Standy_Power_Loss = 48
        , Vr_Measured = 49
        , TPRGPRectifiedV = 50
        , VREG = 51
        , Vrectifier = 52
        , RectifiedVoltage_InCE_20ms = 53
        , RectifiedVoltage_InCE_50ms = 54
        , RectifiedVoltage_InCE_80ms = 55
        , RectifiedVoltage_InCE_Minimum = 56
        , RectifiedVoltage_InCE_Maximum = 57
        , VoltReduction1_minus60CE = 58
        , VoltReduction2_minus60CE = 59
        , VoltReduction3_minus60CE = 60
        , VoltReductionMin_minus60CE = 61
        , VoltReductionMax_minus60CE = 62
        , C3_2_ABS_Vr_Measured_Peak = 63
        , MAX_VRECT_SPP = 64
        , Meas1 = 65
        , GLOBALTIMINGDATA_200 = 66
        , GLOBALTIMINGDATA_201 = 67
        , GLOBALTIMINGDATA_202 = 68
        , GLOBALTIMINGDATA_203 = 69
        , GLOBALTIMINGDATA_204 = 70
        , Power_ControlVOUT7p2VRET60V1 = 71
        , Power_ControlVOUT7p2VRET60V2 = 72
        , Power_ControlVOUT7p2VRET60V3 = 73
        , Power_ControlVOUT7p2VRET60Vmin = 74
        , Power_ControlVOUT7p2VRET60Vmax = 75
        , PowerControl_Tstabilize = 76
        , MeasurementType_ExceedTheShutdown = 77
        , Frequency_Analysis = 78
        , Vr_MaxMin_Check = 79
        , PTx_Power_Transfer_Phase_Operating_Fequency = 80
        , PTx_Power_Transfer_Phase_Rectified_Voltage = 81
        , Operatingfrequency = 82
        , Voltageregulated = 83
        , BSUT_OperatingFrequency = 84
        , ACSignal_Frequency = 85
        , V_CDC = 86
        , INPUT_CURRENT_AMP_PICO_PKT = 87
        , INPUT_VOLTAGE_PICO_PKT = 88
        , TestConditionSet2 = 89
        , DeltaCycles = 90
        , STDDev = 91
        , CalibrateAdjust = 92
        , T_Calibrate_OP = 93
        , MaximumFOoperatingTemperatureatcentreposition = 94
        , FOD_DetectionTime = 95
        , FODTempreading = 96
        , Max_FO_Temperature_MP = 97
        , fodMaxTemp = 98
        , FOD_TPR_MaxTemp = fodMaxTemp
        , MaxFODTemp = fodMaxTemp
        , FOD_MAX_TEMP = fodMaxTemp
        , CHIPSet_Temperature = 99
        , Temperature_Stop = 100
        , Max_Temp_of_the_Foreign_Object = 101
        , FOD_Temperature = 102
        , TemperatureOfFOD = FOD_Temperature
        , InPowrTransferTest_TemperatureData = 103
        , FO_OBJECT_TEMPERATURE_20 = 104
        , FO_Temperature = 105
        , FoTemperature = FO_Temperature
        , TM1_FoD_MaxTemperature = 106
        , MaxOperatingTemperatureOfFO = 107
        , Case_temp = 108
        , Max_temp = 109
        , MaxTemperature = Max_temp
        , EssentialCheckMaxTemp = 110
        , Spec_Tst_Time_TPR = 111
        , DiffernetiatedPacketReceived = 112
        , _FOD_Fine_Temperature_Probe = 113
        , Foreign_Object_Temp_Deg_C = 114
        , METEST_C3_FOD_MAX_TEMP = 115
        , QIBaseParameters_CALTSNUM = 116
        , TEST_PTX_CPX_NEG_002_SRQ_Response_Delay = 117
        , BSUT_TRESPONCE = 118
        , t_nopower_CC = 119
        , Time_next_ping = 120
        , Term_Time = 121
        , Timing_T_NextPing_EPT = 122
        , Vrectpriorto = 123
        , VoltageChangeAmount_Uro1_Vro1 = 124
        , Vo_diff = 125
        , MJRPX_T_16 = 126
        , Response_Time = 127
        , Tr_PTx_MeasuredTime = 128
        , MSRMNT_TIME_RP0_CE_ACK = 129
        , Phase_Control_Timings_Times = 130
        , Mod_Depth_Change = 131
        , SystemReqPwr_EPT_Trecovery = 132
        , ePT_TEST_T_NextPingTime = 133
        , USB2 = 134
        , EPT_POn_Toff = 135
        , TPING = 136
        , ResponsessPatterns = 137
        , ResponsePattern_1_5 = 138
        , MAXIMUM_TEMPERATURE_DETECTED = 139
        , FOD_Drop_Time = 140
        , FOD_TEMP_PREP = 141
        , Measurement_Temp = 142
        , FOD_Temp_Coil16 = 143
        , COIL_TEMPERATURE_MAX = 144
        , T_removal_Measured = 145
        , Tremoval_MP_1B = 146
        , OperatingSurfaceTemperatureofBSUT = 147
        , APX_GET_CERTIFICATE_Timing = 148
        , VoltMeasBeforeSwitchingLoad = 149
        , eTxTestModePotentialLoadPower = 150
        , eMeasuredVreading = 151
        , OperatingFrequency = 152
        , OPERATING_FREQUENCY = OperatingFrequency
        , Rectified_Voltage_Vr = 153
        , meas_Fop = 154
        , meas_V_rect = 155
        , Transmitter_Operating_Frequency = 156
        , Regulated_Rectification_Voltage = 157
        , RegVoltage = 158
        , ModulationDepth = 159
        , Deviation_fop = 160
        , Ttransmitmodulationcycle = 161
        , Deviationoftxclocks = 162
        , Frequency_Modulation_Depth = 163
        , Std_Dev_of_ft_tu_Fop = 164
        , T1_T2 = 165
        , FMOD = 166
        , FSK_Difference_Of_Cycle_Length = 167
        , FSK_Standard_Deviation = 168
        , DifferenceOfTheAvgCycleLengths = 169
        , StandardDeviationOfF_Op = 170
        , fskabsolutedifferenceofcyclelength = 171
        , Modulationfrequencytolernace = 172
        , Difference_f_cycle = 173
        , Avg_of_stdev_f_op = 174
        , Time = 175
        , FreqyOp = 176
        , Phase_jitter_80 = 177
        , SD_of_f_mod_81 = 178
        , FrequencyDeviation = 179
        , TC3a_avg_cycle_Diff = 180
        , TC3a_Std_Dev_of_fop = 181
        , DMA_Measurements = 182
        , BitTPacket_Measurements = 183
        , TwoCarrierInterval = 184
        , StandardDeviationOfFOP = 185
        , Standard_deviation_of_fop = StandardDeviationOfFOP
        , FSK_CyclePeriodDeviation = 186
        , fop_StnDeviation = 187
        , Difference_of_the_average_cycle_lengths = 188
        , PWR_PHASE_LimitCycle = 189
        , MEASURE_RESPONSE_TIME = 190
        , MEASURE_RP_REPONSE_TIME_SEC = 191
        , FM_Command_Capture_ns = 192
        , PTx_ControlPacket_RegulationPointVoltage = 193
        , PTx_ControlPacket_RectifierVoltage = 194
        , Vdiff = 195
        , Diff_Uro_Vro = 196
        , Vrect_Max_Illegal_Packet = 197
        , tRestart_Fixed = 198
        , CoilVoltage_MinMax_pkpk = 199
        , Signal_Strength_Packet_Timing = 200
        , Tt_terminate = 201
        , Tt_restart_after_illegal_PTx = 202
        , Vrect_MAX_win = 203
        

    }



    /// <summary>
    /// Every value here is implicit and depends on position. Inserting a member anywhere shifts all
    /// later values. For example, tOffset is 29 and None is 30.
    /// </summary>
    public enum MeasurementType_TPT
    {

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
        /// None is mid-list at 30, so members after it count up from 31. It is neither the default
        /// value nor an upper bound.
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
        /// <summary>
        /// Its label t_dts is also used by MeasurementType_C3_TPR.t_dts. Code that looks a member
        /// up by label has to know which enum it is reading.
        /// </summary>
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
        /// <summary>
        /// Count is an ordinary measured quantity with its own label, not the number of members;
        /// Dup follows it.
        /// </summary>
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
        [Description("Dup")]
        Dup
        , [Description("XID_Byte_B0")] Byte0ofXIDPacket = XID_Byte0
        , [Description("XID_Selector")] XIDSelector = XID_Selector
        , [Description("t_window")] Twindow = tWindow
        , [Description("t_measured_Minimum")] TMeasured_Min = tMeasured_Min
        , [Description("t_measured_Maximum")] TMeasured_Max = tMeasured_Max
        , [Description("t_wake")] twake = tWake
        , [Description("t_ptxcloak")] Tptxcloak = tptxcloak
        , [Description("ID_EXT")] ID_PKT_EXT = ID_EXT
        , [Description("t_dts")] TDTS_TPT = tdts
        , [Description("t_getresponse")] T_GetResponse = tgetresponse
        , [Description("I_TPT_Max")] ITPTMAX = ITPT_Max
        , [Description("t_pla_slow")] t_pla_slow = tpla_slow
        , [Description("Kest_Err")] kEst_Err = Kest_Err
        , [Description("t_start")] t_Start = tStart
        , [Description("t_silent")] t_silent = tSilent
        , ZOBS = 120
        , CommProt = 121
        , XIDPing_Received_Timestamp = 122
        , Pt_tatn = 123
        , Valid_88kHz_digital_ping_241 = 124
        , RP_Offset_Value = 125
        , Measured_PCH_Duration = 126
        , minimum_tsilent = 127
        , maximum_tsilent = 128
        , treceived_sequence = 129
        , TD_8_4_41NEGOtime = 130
        , Version_Number = 131
        , Estimated_Transmit_Power = 132
        , CE_Data_Packet_Rate = 133
        , TDelay_CE = 134
        , TDelay_DP = 135
        , Avg_PFO = 136
        , PFO_AVG = Avg_PFO
        , Power_Loss_RX_P1 = 137
        , Power_Loss_RX_P2 = 138
        , Power_Loss_RX_P3 = 139
        , sec1BaseTime = 140
        , sec1Percentage = 141
        , twakecloak = 142
        , PRx_ENTERED_PT_PHASE = 143
        , PRU06_t_MIN = 144
        , Npass_100142 = 145
        , CrosstalkDuringBoundsChecking = 146
        , Signal_Strenth_In_V = 147
        , XID_DW0 = 148
        , ExtdnDataAuthResponseTime = 149
        , MPP_CRC_ERROR_RESPONSE_TIME_TYPE = 150
        , DSR_POLL_PD = 151
        , REPEATED_SADC_AUTH_RESPONSE = 152
        , TotalXDataSADTTime = 153
        , RX_MEASUREMENT_WINDOW_SIZE_PING_STAGE = 154
        , RX_MEASUREMENT_WINDOW_OFFSET_PING_STAGE = 155
        , MPLA_MAX_INTERVAL_AFTER_INITIAL_MPLA = 156
        , MPLA_MAX_DELTA_OF_PRECT = 157
        , XCE_POINT = 158
        , XCE_STABILITY = 159
        , GENERIC = 160
        , _75 = 161
        , Measurements_Starttime_EPT = 162
        , qfc_Time_PRxReset = 163
        , Measurements_Starttime_EN = 164
        , Measurements_Starttime_Last_CFG = 165
        , qfc_PTR_EffPower = 166
        , qfc_TestTime_TPT_Reset = 167
        , _45 = 168
        , _46 = 169
        , qfc_Time_ECAP = 170
        , Measurements_val_PLAP = 171
        , T_PropResponse = 172
        , GetResponse = 173
        , ExtendedID_B1_b7 = 174
        , PCH_DEC_VALUE = 175
        , READINGS_AFTER_CE = 176
        , READINGS_AFTER_PCH = 177
        , READINGS_AFTER_SHORT_PING = 178
        , ID_MAJOR_VERSION = 179
        , IDPkt_MajorVersion = ID_MAJOR_VERSION
        , ID_MINOR_VERSION = 180
        , IDPkt_MinorVersion = ID_MINOR_VERSION
        , ID_FLAG = 181
        , PrectP1Val = 182
        , MeasV1 = 183
        , PrectP2Val = 184
        , MeasV2 = 185
        , MaxXCE = 186
        , tpla_fast = 187
        , t_pla_delay = 188
        , InterXceResponseTime = 189
        , AverageXceIntervalPercentage = 190
        , Q_Defection_Factor = 191
        , ExtendedPktBit = 192
        , ASK_Npass = 193
        , tFSKMaxPingDelay_s = 194
        , Reserved = 195
        , tCAL_preload_Prect_Level1 = 196
        , tCAL_preload_Prect_Level2 = 197
        , tCAL_preload_Prect_Level3 = 198
        , tCAL_DCDC_TotalDuration = 199
        , tCAL_preload_Prect_Consistency = 200
        , tCAL_DC_To_DC_Valid_Points = 201
        , FOD_PRx_MATEDQ_TIME = 202
        , FOD_PRX_FOUND = 203
        , Average_Power_Loss_P1_watt = 204
        , Average_Power_Loss_P2_watt = 205
        , Average_Power_Loss_P3_watt = 206
        , PFO_OUT_OF_RANGE_COUNT = 207
        , MinMeasured__PLASTOPLAPulseWidth = 208
        , MaxMeasured_PLASTOPLAPulseWidth = 209
        , Kest_Selector = 210
        , Control_Update_Response_Timing = 211
        , EPT_set_EPTValue = 212
        , EPT_TimeToSendMainPkt = 213
        , No_of_PFO_Within_Min_and_Max = 214
        , Negotiation__MajorVersion = 215
        , Negotiation__MinorVersion = 216
        , Negotiation__ManufacturerCode = 217
        , PCH_Time = 218
        , measurementtype_PRx_GPWR = 219
        , A18 = 220
        , A20 = 221
        , Ilm_mA = 222
        , Ilm2_mA = 223
        , Umd_mV = 224
        , PRX_T_START = 225
        , PRX_T_SILENT = 226
        , Tw = 227
        , PRx_CPX_POW_DSR_Time = 228
        , DataPacketMin_TimeMeasurement = 229
        , DataPacketMax_TimeMeasurement = 230
        , MT_PRX_CPX_POW_treceived_Msmnt = 231
        , PTX_POW_S11_TRP_002 = 232
        , TwindowInMs = 233
        , ToffsetInMs = 234
        , XID_Value = 235
    }


}
