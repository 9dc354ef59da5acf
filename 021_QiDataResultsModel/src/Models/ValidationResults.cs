namespace QiDataResultsModel.Models
{
    /// <summary>
    /// The numeric values are set explicitly, so reordering members keeps each one's number.
    /// Because default(ValidationResults) is 0, an unassigned value reads as PASS.
    /// </summary>
    public enum ValidationResults
    {
        PASS = 0,   //test case pass
        FAIL = 1,  //test case fail
        /// <summary>
        /// ERROR is kept separate from FAIL.
        /// </summary>
        ERROR = 2
    }
}
