namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    /// <summary>
    /// Pieces of the step titles of the GRQ tests, joined after the test id. The neighbouring GRQ
    /// tests spell the same steps out as " : Verify GRQ packet" and " : Verify Response of GRQ
    /// packet".
    /// </summary>
    public static class TestcaseMappingProperties
    {
        public const string TestID_StartProcedure = " : ";
        public const string TestID_PacketVerification = "Verify GRQ packet";
        public const string TestID_ResponseVerification = "Verify Response of GRQ packet";
    }
}
