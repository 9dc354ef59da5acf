/*
 * Declares report-side operations: deleting all test data and processing synthetic files.
 */
namespace QiDataResultsModel
{
    public interface iUIReportGeneration
    {
        void GetDeleteAllTestData();
        /// <summary>
        /// Overloaded: the object form returns void, and the typed form returns a string.
        /// </summary>
        void ProcessSyntheticFile(object Filedata);
        string ProcessSyntheticFile(UIModels.SyntheticFileFeature Filedata);
    }
}
