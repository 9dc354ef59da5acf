using System.ComponentModel;

namespace AppFrameWork
{
    /// <summary>
    /// None has no explicit value, so it takes 3, one past _175kHz; the Description text, not the
    /// name, is the display string.
    /// </summary>
    public enum OperatingFrequency
    {
        [Description("128kHz")] _128kHz = 0,
        [Description("128kHz")]
        _128KHz = _128kHz,
        [Description("128kHz")]
        _128khz = _128kHz,
        [Description("128kHz")]
        kHz128 = _128kHz,
        [Description("128kHz")]
        _128_kHz = _128kHz,
        [Description("360kHz")] _360kHz = 1,
        [Description("360kHz")]
        _360KHz = _360kHz,
        [Description("360kHz")]
        _360khz = _360kHz,
        [Description("360kHz")]
        kHz360 = _360kHz,
        [Description("175kHz")] _175kHz = 2,
        None
        , e_100_kHz = 4
        , FOM = 5
        , Thirty2GT = 6
        , high = 7
        , FSK = 8
        , ASK = 9
        , Ask = ASK
        , MPP_128kHz = 10
        , Both = 11
        , Only128kHz = 12
        , PingFrequency = 13
        , Freq_127_7 = 14
        , Frequency_128k = 15
        , f360kHz = 16
        , OpFreqAll = 17
        , OpFreq_360_kHz = 18
        , OP_Freq_360kHz = OpFreq_360_kHz
        , HIGH_FREQ = 19
        , LOW_FREQ = 20
        , khz128 = 21
        , Khz128 = khz128
        , Frequency_Default = 22
        , Freq_360kHz = 23
        , Freq360kHz = Freq_360kHz
        , Freq_360_kHz = Freq_360kHz
        , Freq128kHz = 24
        , OP_FREQ_128 = 25
        , OP_FREQ_360 = 26
        , ListenHI = 27
        , k248 = 28
        , OP_Freq_128kHz = 29
        , OpFreq_113Khz = 30
        , OpFreq_360Khz = 31
        , OpFreq360Khz = OpFreq_360Khz
        , Operating_Condition_128_kHz = 32
        , FreqNotDefined = 33
        , fc_128kHz = 34
        , FreqNot360kHz = 35
        , MPP_128_To_360_kHz = 36
        , fc_360kHz = 37
        , f128kHz = 38
        , ShortPingFrequency = 39
        , NormalPingFrequency = 40
        , Freq128KHZ = 41
        , Frequency_115_to_200 = 42
        , Min_Freq = 43
        , MPP_100_to_148_kHz = 44
        , KHZ_360 = 45
        , Freq_360kHzTo480kHz = 46
        , Freq_80kHz = 47
        , Invalid = 48
        , _100 = 49
        , _145 = 50
        , OpFreq_100_to_111_kHz = 51
        , OpFreq_87_to_93_kHz = 52
        , Operating_Frequency = 53
    }
}
