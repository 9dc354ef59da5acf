namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Negotiation_Phase
{
    /// <summary>
    /// Expected decoded values the negotiation tests pass to GetExpectedQIMessage as ExpectedValue;
    /// VALUE_VARIABLE is its -1, which matches a packet of the type whatever the value.
    /// </summary>
    public static class VALUE
    {
        public const double VALUE_VARIABLE = -1;
        public const double VALUE_0W = 0;
        public const double VALUE_12 = 12;
    }
}
