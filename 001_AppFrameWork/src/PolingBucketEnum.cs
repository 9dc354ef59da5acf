/*
 * Names polling buckets with values 0 to 24, each held once: the first eleven are implicit 0 to
 * 10, the rest explicit 11 to 24.
 */
namespace AppFrameWork
{
    public enum PolingBucketEnum
    {
        MessageBox,
        TestStatus,
        AmbientandCoilTemperatures,
        OptimumCoilValues,
        TestResults,
        CClingPkt,
        AllChannelData,
        AdditionalInfo,
        FirmwareProgressBar,
        PowerTransferInfo,
        /// <summary>
        /// The explicit values after AdminModePollData are not in declared order; for example,
        /// CoilOptimumPosition is 16 while the following Plots is 13.
        /// </summary>
        AdminModePollData
        , ProbingChannelData = 11
        , Message = 12
        , CoilOptimumPosition = 16
        , Plots = 13
        , EventTable = 14
        , TemperatureData = 15
        , AddionalInfo = 17
        , FWProgressInfo = 18
        , PlotData = 19
        , PacketMessages = 20
        , CoiloptPosition = 21
        , FirmwareUpgradeStatus = 22
        , PowerXferStatus = 23
        , TestModeStatus = 24
    }
}
