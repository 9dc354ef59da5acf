namespace TelroTraTPR
{
    /// <summary>
    /// Enum ids of the Qi packet application parameter lists (UI field enum names).
    /// </summary>
    public enum t_QiPacketAppParameters
    {
        PTX_PARAMETERS = 0
    }
}
