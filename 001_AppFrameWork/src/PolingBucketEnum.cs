namespace AppFrameWork
{
    /// <summary>
    /// Values 0 to 10 by position, one per kind of polled data.
    /// </summary>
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
        AdminModePollData
    }
}
