namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1
{
    /// <summary>
    /// Capture settings the V_2_2_1 tests pass to Start_Service.
    /// </summary>
    public static class QIDataPackets
    {
        public static class Extensions
        {
            /// <summary>
            /// The standard ADC sub-sample setting: Start_Service's default, which the neighbouring
            /// tests pass as 223 or 0xDF.
            /// </summary>
            public const int Standard = 223;
        }
    }
}
