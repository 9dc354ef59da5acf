namespace PacketModuleLib
{
    /// <summary>
    /// Extended ID byte of the Quavilor proprietary requests (the byte after the 0x28 header), as
    /// the PPDE 2.0 tests name them: Request_PP_ID (0x28 0x01), Request_PP_SET (0x28 0x06) and
    /// Request_PP_TX (0x28 0x0C).
    /// </summary>
    public enum ExtendedIdEnum
    {
        ID = 0x01,
        SET = 0x06,
        TX_PWR = 0x0C
    }
}
