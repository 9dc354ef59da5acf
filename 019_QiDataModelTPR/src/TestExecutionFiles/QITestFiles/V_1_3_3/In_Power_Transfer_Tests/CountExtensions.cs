namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests
{
    /// <summary>
    /// Count checks the FOD tests call on message and ping counts.
    /// </summary>
    public static class CountExtensions
    {
        /// <summary>True when the count is greater than zero.</summary>
        public static bool Gtz(this int count)
        {
            return count > 0;
        }
    }
}
