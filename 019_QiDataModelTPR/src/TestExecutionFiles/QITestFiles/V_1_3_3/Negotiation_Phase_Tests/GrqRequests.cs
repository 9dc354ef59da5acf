namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    /// <summary>
    /// Packets a GRQ asks for, as the first element of the GRQ: the value the neighbouring tests
    /// compare against (0x31 for the capability packet, 0x32 for the extended one).
    /// </summary>
    public enum TPRGRQTypes
    {
        CAP = 0x31,
        XCAP = 0x32
    }

    /// <summary>
    /// Packets a GRQ asks for, by spec version (passed without a cast as an expected value).
    /// </summary>
    public static class GRQ
    {
        /// <summary>
        /// v1.3 requests: GRQ/null asks for 0x00, GRQ/id for 0x30 and GRQ/cap for 0x31, as the
        /// neighbouring tests give them.
        /// </summary>
        public static class v_1_3
        {
            public const int Null = 0x00;
            public const int id = 0x30;
            public const int cap = 0x31;
        }
    }
}
