namespace QiDataModelTPR
{
    /// <summary>
    /// Number of steps a status message needs before the wait ends, as the ping-phase test cases
    /// pass it to StatusMessage. A mandatory message is one step, as in the neighbouring
    /// TEST_PTX_CPX_PNG_S01_ILL_035, which passes 1 for its one expected packet.
    /// </summary>
    public enum QIMsgLevels
    {
        Mandatory = 1,
    }
}
