namespace QiDataModelTPR
{
    /// <summary>
    /// Named numbers the TD_8_3_9 proprietary-packet cases use: result tree levels, the first
    /// validation helper and the 10 s initial wait. Each value is the one its name states.
    /// </summary>
    public static class FWConstants
    {
        public const int zeroIndex = 0;
        public const int LevelOne = 1;
        public const int LevelTwo = 2;
        public const int Ten = 10;
    }

    /// <summary>
    /// Step numbers of status message elements: Message_ID_1 is step 1, as the neighbouring
    /// cases pass 1 for their first expected packet.
    /// </summary>
    public enum StatusMessageId
    {
        Message_ID_1 = 1,
    }
}
