/*
 * Names operating frequency choices, where each value from 0 to 55 belongs to exactly one
 * non-alias member, and six more names reuse another member's value. Because of those aliases,
 * Enum.ToString or Enum.GetName on a shared value may return any of its names. Code that compares
 * names rather than values can therefore see a different spelling.
 */
using System.ComponentModel;

namespace AppFrameWork
{
    public enum OperatingFrequency
    {
        /// <summary>
        /// Only the first three members carry Description text; the rest have none.
        /// </summary>
        [Description("128kHz")] _128kHz = 0,
        [Description("360kHz")] _360kHz = 1,
        [Description("175kHz")] _175kHz = 2,
        /// <summary>
        /// None takes the next implicit value, 3, which no explicit member uses.
        /// </summary>
        None
        , Freq128KHZ = 43
        , OP_Freq_360kHz = OpFreq_360_kHz
        , LOW_FREQ = 20
        , OP_Freq_128kHz = 29
        , OpFreq_113Khz = 32
        , f128kHz = 40
        , Frequency_128k = 15
        , k248 = 28
        , ASK = 9
        , e_100_kHz = 4
        , HIGH_FREQ = 19
        , Freq_80kHz = 49
        , Freq128kHz = 24
        , Frequency_Default = 22
        , OpFreqAll = 17
        , MPP_128kHz = 10
        , Ask = ASK
        , Freq360kHz = Freq_360kHz
        , FreqNot360kHz = 37
        , Min_Freq = 45
        , fc_128kHz = 36
        , Freq_360kHz = 23
        , KHZ_360 = 47
        , FOM = 5
        , Freq_360kHzTo480kHz = 48
        , ListenHI = 27
        , OpFreq360Khz = OpFreq_360Khz
        , _145 = 52
        , Operating_Frequency = 55
        , Only128kHz = 12
        , OpFreq_360Khz = 33
        , Thirty2GT = 6
        , fc_360kHz = 39
        , OP_FREQ_360 = 26
        , Operating_Condition_128_kHz = 34
        , MPP_100_to_148_kHz = 46
        , f360kHz = 16
        , kHz128 = 31
        , Frequency_115_to_200 = 44
        , Both = 11
        , NormalPingFrequency = 42
        , kHz360 = 30
        , _100 = 51
        , Khz128 = khz128
        , Freq_127_7 = 14
        , OpFreq_100_to_111_kHz = 53
        , Freq_360_kHz = Freq_360kHz
        , high = 7
        , OP_FREQ_128 = 25
        , FSK = 8
        , MPP_128_To_360_kHz = 38
        , FreqNotDefined = 35
        , OpFreq_360_kHz = 18
        , OpFreq_87_to_93_kHz = 54
        , Invalid = 50
        , ShortPingFrequency = 41
        , khz128 = 21
        , PingFrequency = 13
    }
}
