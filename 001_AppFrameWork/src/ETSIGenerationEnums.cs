/*
 * Declares enumerations for channel numbers, transmitter types, chart keys, tuning capacitor
 * codes, sequence choices, notification kinds and measurement options. Some members have explicit
 * codes, such as the tuning values and the thermo mux channels, while others are numbered by
 * position, so order matters there. Description attributes hold the display text, which often
 * differs from the member name. Some values are shared: in StepSizeConfiguration, INITIAL_CLASSA
 * and BASE_CLASSB are both 100, and BASE_CLASSA and BASE_TABLET are both 500, so each pair is one
 * value.
 */
using AppFrameWork;
using System;
using System.ComponentModel;

namespace AppFrameWork
{
    /// <summary>
    /// Channel_1 to Channel_8 equal their channel numbers 1 to 8, Unknown is 255 and NONE is 0x100,
    /// which is 256. No member is 0, so an unset ThermoMuxChannel has no name, and NONE does not
    /// fit in a byte.
    /// </summary>
    public enum ThermoMuxChannel
    {
        Channel_1 = 0x01,
        Channel_2 = 0x02,
        Channel_3 = 0x03,
        Channel_4 = 0x04,
        Channel_5 = 0x05,
        Channel_6 = 0x06,
        Channel_7 = 0x07,
        Channel_8 = 0x08,
        Unknown = 255
        , NONE = 0x100
    }
    public enum UnpopulatedSlotNumbers
    {
        [Description("0")]
        _0 = 0,
        [Description("1")]
        _1 = 1,
        [Description("2")]
        _2 = 2,
        [Description("3")]
        _3 = 3
    }
    /// <summary>
    /// Transmitter types numbered by position from Others at 0 up to NONE, followed by explicit
    /// values from 99. Lettered variants such as A11a, A28a, A28b and MP_A12a take the next number,
    /// so every later value moves up by one. A11a is 12 and A12 is 13.
    /// </summary>
    public enum TransmitterType
    {
        [Description("Others")]
        Others,
        [Description("A1")]
        A1,
        [Description("A2")]
        A2,
        [Description("A3")]
        A3,
        [Description("A4")]
        A4,
        [Description("A5")]
        A5,
        [Description("A6")]
        A6,
        [Description("A7")]
        A7,
        [Description("A8")]
        A8,
        [Description("A9")]
        A9,
        [Description("A10")]
        A10,
        [Description("A11")]
        A11,
        [Description("A11a")]
        A11a,
        [Description("A12")]
        A12,
        [Description("A13")]
        A13,
        [Description("A14")]
        A14,
        [Description("A15")]
        A15,
        [Description("A16")]
        A16,
        [Description("A17")]
        A17,
        [Description("A18")]
        A18,
        [Description("A19")]
        A19,
        [Description("A20")]
        A20,
        [Description("A21")]
        A21,
        [Description("A22")]
        A22,
        [Description("A23")]
        A23,
        [Description("A24")]
        A24,
        [Description("A25")]
        A25,
        [Description("A26")]
        A26,
        [Description("A27")]
        A27,
        [Description("A28")]
        A28,
        [Description("A28a")]
        A28a,
        [Description("A28b")]
        A28b,
        [Description("A29")]
        A29,
        [Description("A30")]
        A30,
        [Description("A31")]
        A31,
        [Description("A32")]
        A32,
        [Description("A33")]
        A33,
        [Description("A34")]
        A34,
        /// <summary>
        /// A36 follows A34 directly, because there is no A35, so A36 is 38.
        /// </summary>
        [Description("A36")]
        A36,
        [Description("A37")]
        A37,
        [Description("A38")]
        A38,
        [Description("A39")]
        A39,
        [Description("A40")]
        A40,
        [Description("A41")]
        A41,


        /// <summary>
        /// MP_A1 is 44, directly after A41 at 43.
        /// </summary>
        [Description("MP-A1")]
        MP_A1,
        [Description("MP-A2")]
        MP_A2,
        [Description("MP-A3")]
        MP_A3,
        [Description("MP-A4")]
        MP_A4,
        [Description("MP-A5")]
        MP_A5,
        [Description("MP-A6")]
        MP_A6,
        [Description("MP-A7")]
        MP_A7,
        [Description("MP-A8")]
        MP_A8,
        [Description("MP-A9")]
        MP_A9,
        [Description("MP-A10")]
        MP_A10,
        [Description("MP-A11")]
        MP_A11,
        [Description("MP-A12")]
        MP_A12,
        [Description("MP-A12a")]
        MP_A12a,
        [Description("MP-A13")]
        MP_A13,
        [Description("MP-A14")]
        MP_A14,
        [Description("MP-A15")]
        MP_A15,
        [Description("MP-A16")]
        MP_A16,
        /// <summary>
        /// The eight MP_A16 size variants take 61 to 68, between MP_A16 at 60 and MP_A17 at 69.
        /// </summary>
        [Description("MP-A16-12.7mm")]
        MP_A16_12_7mm,
        [Description("MP-A16-15.2mm")]
        MP_A16_15_2mm,
        [Description("MP-A16-17.8mm")]
        MP_A16_17_8mm,
        [Description("MP-A16-20.3mm")]
        MP_A16_20_3mm,
        [Description("MP-A16-22.9mm")]
        MP_A16_22_9mm,
        [Description("MP-A16-25.4mm")]
        MP_A16_25_4mm,
        [Description("MP-A16-27.9mm")]
        MP_A16_27_9mm,
        [Description("MP-A16-30.5mm")]
        MP_A16_30_5mm,
        [Description("MP-A17")]
        MP_A17,
        [Description("MP-A18")]
        MP_A18,
        [Description("MP-A19")]
        MP_A19,
        [Description("MP-A20")]
        MP_A20,
        [Description("MP-A21")]
        MP_A21,
        [Description("MP-A22")]
        MP_A22,
        [Description("MP-A23")]
        MP_A23,
        [Description("MP-A24")]
        MP_A24,
        [Description("MP-A25")]
        MP_A25,
        [Description("MP-A26")]
        MP_A26,
        [Description("MP-A27")]
        MP_A27,
        [Description("MP-A28")]
        MP_A28,
        [Description("MP-A29")]
        MP_A29,
        [Description("MP-A30")]
        MP_A30,
        [Description("MP-A31")]
        MP_A31,
        [Description("MP-A32")]
        MP_A32,
        [Description("MP-A33")]
        MP_A33,
        [Description("MP-A34")]
        MP_A34,
        [Description("MP-A35")]
        MP_A35,


        [Description("MP-B1")]
        MP_B1,


        /// <summary>
        /// B1 is 89, after MP_B1 at 88; B2 to B9 follow as 90 to 97.
        /// </summary>
        [Description("B1")]
        B1,
        [Description("B2")]
        B2,
        [Description("B3")]
        B3,
        [Description("B4")]
        B4,
        [Description("B5")]
        B5,
        [Description("B6")]
        B6,
        [Description("B7")]
        B7,
        [Description("B8")]
        B8,
       


        [Description("B9")]
        B9,
        /// <summary>
        /// NONE falls at 98 by position, and TYPE_P1 is fixed at 99 right after it. Adding a member
        /// anywhere before NONE would make NONE 99 and share a value with TYPE_P1. The digits in a
        /// TYPE_Q name do not track its value: TYPE_Q38 is 140 and the next, TYPE_Q89, is 141.
        /// </summary>
        NONE
        , TYPE_P1 = 99
        , TYPE_P2 = 100
        , TYPE_P3 = 101
        , TYPE_P4 = 102
        , TYPE_Q1 = 103
        , TYPE_Q2 = 104
        , TYPE_Q3 = 105
        , TYPE_Q4 = 106
        , TYPE_Q5 = 107
        , TYPE_Q6 = 108
        , TYPE_Q7 = 109
        , TYPE_Q8 = 110
        , TYPE_Q9 = 111
        , TYPE_Q10 = 112
        , TYPE_Q11 = 113
        , TYPE_Q12 = 114
        , TYPE_Q13 = 115
        , TYPE_Q14 = 116
        , TYPE_Q15 = 117
        , TYPE_Q16 = 118
        , TYPE_Q17 = 119
        , TYPE_Q18 = 120
        , TYPE_Q19 = 121
        , TYPE_Q20 = 122
        , TYPE_Q21 = 123
        , TYPE_Q22 = 124
        , TYPE_Q23 = 125
        , TYPE_Q24 = 126
        , TYPE_Q25 = 127
        , TYPE_Q26 = 128
        , TYPE_Q27 = 129
        , TYPE_Q28 = 130
        , TYPE_Q29 = 131
        , TYPE_Q30 = 132
        , TYPE_Q31 = 133
        , TYPE_Q32 = 134
        , TYPE_Q33 = 135
        , TYPE_Q34 = 136
        , TYPE_Q35 = 137
        , TYPE_Q36 = 138
        , TYPE_Q37 = 139
        , TYPE_Q38 = 140
        , TYPE_Q89 = 141
        , TYPE_Q90 = 142
        , TYPE_Q91 = 143
        , TYPE_Q92 = 144
        , TYPE_Q93 = 145
        , TYPE_Q94 = 146
        , TYPE_Q95 = 147
        , TYPE_Q96 = 148
        , TYPE_Q97 = 149
        , TYPE_Q44 = 150
        , TYPE_Q45 = 151
        , TYPE_Q46 = 152
        , TYPE_Q47 = 153
        , TYPE_Q48 = 154
        , TYPE_Q49 = 155
        , TYPE_Q50 = 156
        , TYPE_Q51 = 157
        , TYPE_Q52 = 158
        , TYPE_Q53 = 159
        , TYPE_Q54 = 160
        , TYPE_Q55 = 161
        , TYPE_Q56 = 162
        , TYPE_Q57 = 163
        , TYPE_Q58 = 164
        , TYPE_Q59 = 165
        , TYPE_Q61 = 166
        , TYPE_Q62 = 167
        , TYPE_Q63 = 168
        , TYPE_Q64 = 169
        , TYPE_Q65 = 170
        , TYPE_Q66 = 171
        , TYPE_Q67 = 172
        , TYPE_Q68 = 173
        , TYPE_Q69 = 174
        , TYPE_Q70 = 175
        , TYPE_Q71 = 176
        , TYPE_Q72 = 177
        , TYPE_Q73 = 178
        , TYPE_Q74 = 179
        , TYPE_Q75 = 180
        , TYPE_Q76 = 181
        , TYPE_Q77 = 182
        , TYPE_Q78 = 183
        , TYPE_Q79 = 184
        , TYPE_Q80 = 185
        , TYPE_Q81 = 186
        , TYPE_Q82 = 187
        , TYPE_Q88 = 188
        , TYPE_PHONE = 189
        , PowerMat_TX_Low_Power_Reference_Design = 190
        , PowerMat_TX_Medium_Power_Reference_Design = 191
        , TX05 = 192
        , TX06 = 193
        , TX07 = 194
        , TX08 = 195
        , TX09 = 196
        , TX10 = 197
        , TX11 = 198
        , TX12 = 199
        , TX13 = 200
        , TX14 = 201
        , TX15 = 202
        , TX16 = 203
        , TX17 = 204
        , TX18 = 205
        , TX19 = 206
        , TX20 = 207
        , TX21 = 208
        , TX22 = 209
        , TX23 = 210
        , TX24 = 211
        , TX25 = 212
        , TX26 = 213
        , TX27 = 214
        , TX28 = 215
        , TX29 = 216
        , TX30 = 217
        , TX31 = 218
        , TX32 = 219
        , TX33 = 220
        , TX34 = 221
        , TX35 = 222
        , TX36 = 223
        , TX37 = 224
        , TX38 = 225
        , TX39 = 226
        , TX40 = 227
        , TX41 = 228
        , TX42 = 229
        , TX43 = 230
        , TX44 = 231
        , TX45 = 232
        , TX46 = 233
        , TX47 = 234
        , TX48 = 235
        , TX49 = 236
        , TX50 = 237
        , TX51 = 238
        , TX52 = 239
        , TX53 = 240
        , TX54 = 241
        , TX55 = 242
        , TX56 = 243
        , TX57 = 244
        , TX58 = 245
        , TX59 = 246
        , TX60 = 247
        , TX61 = 248
        , TX62 = 249
        , TX63 = 250
        , TX64 = 251
        , TX65 = 252
        , TX66 = 253
        , TX67 = 254
        , TX68 = 255
        , TX69 = 256
        , TX70 = 257
        , TX71 = 258
        , TX72 = 259
        , TX73 = 260
        , TX74 = 261
        , TX75 = 262
        , TX76 = 263
        , TX77 = 264
        , TX78 = 265
        , TX79 = 266
        , TX80 = 267
        , TX81 = 268
        , TX82 = 269
        , TX83 = 270
        , TX84 = 271
        , TX85 = 272
        , TX86 = 273
        , TX87 = 274
        , TX88 = 275
        , TX89 = 276
        , TX90 = 277
        , TX91 = 278
        , TX92 = 279
        , TX93 = 280
        , TX99 = 281
        , TX0 = 282
        , BpNPb = 283

    }
    /// <summary>
    /// PowerChart is 0 and the only member, so every value of this type that is never assigned is
    /// PowerChart.
    /// </summary>
    public enum WebSocketPrimaryKeys
    {
        [Description("Power Chart")]
        PowerChart,
    }
    /// <summary>
    /// PFOChart is 0 and CEChart is 1, and PowerChartObj is set to 2 explicitly without Description
    /// text.
    /// </summary>
    public enum WebSocketSecondaryKeys
    {
        [Description("PFO Chart")]
        PFOChart,

        [Description("CE Chart")]
        CEChart
        , PowerChartObj = 2
    }
    /// <summary>
    /// The codes are explicit and not in capacitance order: 68nF is 0x07, 101nF 0x06, 134nF 0x02
    /// and 458nF 0x05. Freq_32kHz is 8 and has no Description. No member is 0, so an unset value
    /// has no name.
    /// </summary>
    public enum TuningValConfig
    {
        [Description("68nF")]
        nF68 = 0x07,
        [Description("101nF")]
        nF101 =0x06,
        [Description("134nF")]
        nF134 = 0x02,
        [Description("458nF")]
        nF458 = 0x05
        , Freq_32kHz = 8
    }
    /// <summary>
    /// The four capacitances shared with TuningValConfig have the same codes here, so an int cast
    /// between the two enums keeps those names. nF491 at 0x04 exists only here, and Freq_32kHz (8)
    /// has no counterpart.
    /// </summary>
    public enum TuningValConfig50W
    {
        [Description("68nF")]
        nF68 = 0x07,
        [Description("101nF")]
        nF101 = 0x06,
        [Description("134nF")]
        nF134 = 0x02,
        [Description("458nF")]
        nF458 = 0x05,
        [Description("491nF")]
        nF491 = 0x04
    }

    /// <summary>
    /// Low is 0 and shows "710nF", while High is 1 and shows "174nF", so the member named Low
    /// carries the larger capacitance label.
    /// </summary>
    public enum TuningCaps_calib
    {
        [Description("710nF")]
        Low = 0x00,
        [Description("174nF")]
        High = 0x01
    }

    /// <summary>
    /// Values run from 0x01 to 0x0C (All is 12). None is 0, so an unset sequence holds no named
    /// value.
    /// </summary>
    public enum XceIdealOrTimeoutSequence
    {
        FirstSeq = 0x01,
        SecondSeq = 0x02,
        ThirdSeq = 0x03
        , XCEIdeal = 0x4
        , ActivePowerTransferPrect_IdealORTimeout = 0x5
        , ActivePowerTransferPrect_IdealORTimeout_Sequence2 = 0x6
        , Ideal = 0x7
        , TimeoutSequence = 0x8
        , IdealSequence = 0x9
        , Ideal_XCE_Sequence1 = 0xa
        , Ideal_XCE_Sequence2 = 0xb
        , All = 0xc
    }

    /// <summary>
    /// Success is 0, so an unset notification type reads as Success.
    /// </summary>
    public enum ToastNotificationType
    {
        Success,
        Error,
        Warning,
        Information
    }
    /// <summary>
    /// Valid is 0, so an unset validity reads as Valid, and the three mismatch kinds are 1 to 3.
    /// </summary>
    public enum TestValidity
    {
        Valid,
        MsgIdMissMatch,
        TimeStampMissMatch,
        TimeoutMismatch
    }
    /// <summary>
    /// Numbered by position: TYPE1_NEW_GEn is 0, TYPE1_OLD_LABORATORIES 1, TYPE1_DEFAULT 2 and
    /// TYPE2 3. These numbers differ from the same names in TestValidationPriority.
    /// </summary>
    public enum TestValidationMethods
    {
        TYPE1_NEW_GEn,
        TYPE1_OLD_LABORATORIES,
        TYPE1_DEFAULT,
        TYPE2
    }
    /// <summary>
    /// The numbers are ranks, not watts: Power_25 is 1, Power_15 2, Power_10 3, Power_1 4 and
    /// Power_cloaking 5. The wattage appears only in the Description.
    /// </summary>
    public enum ThermalAssersionPowerValue
    {
        [Description("None")]
        None = 0,
        [Description("25W")]
        Power_25 = 1,
        [Description("15W")]
        Power_15 = 2,
        [Description("10W")]
        Power_10 = 3,
        [Description("1W")]
        Power_1 = 4,
        [Description("Cloaking")]
        Power_cloaking = 5
    }
    /// <summary>
    /// Numbered by position from LoadPower at 0 to Frequency at 6. PulseWidthCTRL shows as "Duty",
    /// so its display text does not match its name.
    /// </summary>
    public enum RefreshParameter
    {
        [Description("Load Power")]
        LoadPower,
        [Description("Efficiency")]
        Efficiency,
        [Description("Duty")]
        PulseWidthCTRL,
        [Description("Inverter Voltage")]
        InverterVoltage,
        [Description("Current Ripple")]
        CurrentRipple,
        [Description("Power Drawn")]
        PowerDrawn,
        [Description("Frequency")]
        Frequency
    }
    public enum OScopeMode
    {
        Mode1,
        Mode2
    }
    /// <summary>
    /// Disable_trigger is 0, the next two follow as 1 and 2, and Trigger_Every_PLA_2 is set to 4,
    /// so 3 has no name.
    /// </summary>
    public enum TriggerType
    {
        [Description("Disable trigger")]
        Disable_trigger =0,
        [Description("Enable RP power based trigger")]
        RP_power_based_trigger,
        [Description("Immediate Trigger")]
        Immediate_Trigger,
        [Description("Trigger every PLA_2")]
        Trigger_Every_PLA_2 = 4
    }

    /// <summary>
    /// Repeat Count
    /// </summary>
    public enum RepeatCountConfiguration
    {
        /// <summary>
        /// 5 counts
        /// </summary>
        [Description("5")]
        FIVE = 5,

        /// <summary>
        /// 10 counts
        /// </summary>
        [Description("10")]
        TEN = 10,

        /// <summary>
        /// 20 counts
        /// </summary>
        [Description("20")]
        TWENTY = 20
    }

    /// <summary>
    /// Power mode
    /// </summary>
    public enum PowerModeConfiguration
    {
        /// <summary>
        /// Input rectifying power
        /// </summary>
        [Description("Pin")]
        PIN,

        /// <summary>
        /// Output power or LOAD power
        /// </summary>
        [Description("PL")]
        PL
    }

    /// <summary>
    /// Enum to configure L Step size
    /// </summary>
    public enum StepSizeConfiguration
    {
        /// <summary>
        /// Initial Step Count 100mA
        /// </summary>
        [Description("100")]
        INITIAL_CLASSA = 100,

        /// <summary>
        /// Base step Count 500mA
        /// </summary>
        [Description("500")]
        BASE_CLASSA = 500,

        /// <summary>
        /// Half of 100 mA
        /// </summary>
        [Description("50")]
        MINIMUM_CLASSA = 50,

        /// <summary>
        /// Base Step count 100mA
        /// </summary>
        [Description("100")]
        BASE_CLASSB = 100,

        /// <summary>
        /// Max Base Step Count
        /// </summary>
        [Description("1000")]
        BASE_LAPTOP = 1000,

        /// <summary>
        /// Max Base Step Count
        /// </summary>
        [Description("500")]
        BASE_TABLET = 500,

        /// <summary>
        /// Max Base Step Count
        /// </summary>
        [Description("3000")]
        BASE_WEARABLE = 3000
    }
    public enum MeasurementType
    {
        [Description("Local")]
        LocalMeasurement,
        [Description("Remote")]
        RemoteMeasurement,
    }
    /// <summary>
    /// NONE is 0 and is the default, BLE is 1, and BLE_MP follows as 2.
    /// </summary>
    public enum BleSequnceEnum
    {
        // Make it NONE if BLE Not supported
        NONE,

        // BLE test sequence
        BLE,


        BLE_MP
    }
    public enum IdacType
    {
        [Description("Auto IDAC")]
        AutoIdac,
        [Description("Custom IDAC")]
        CustomIdac
    }
    /// <summary>
    /// power in power out Config
    /// </summary>
    public enum selPwrInPwrOut
    {
        /// <summary>
        /// ePowerIn is 0 and is the default, and ePowerOut is 1; the Description text holds the
        /// spaced names.
        /// </summary>
        [Description("Power in")]
        ePowerIn,

        [Description("Power out")]
        ePowerOut
    }
}
