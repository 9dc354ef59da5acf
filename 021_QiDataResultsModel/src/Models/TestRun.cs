/*
 * Holds a results folder path and its size as a decimal.
 */
namespace QiDataResultsModel.Models
{
    public class TestRun
    {
        public decimal FolderSize;

        public string ResultsFolder;

        public TestRun() { }
    }
}
