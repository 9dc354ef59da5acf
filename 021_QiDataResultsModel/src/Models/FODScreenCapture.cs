/*
 * Pairs an image string with the test case name it belongs to, both starting empty.
 */
namespace QiDataResultsModel.Models
{
    public class FODScreenCapture
    {
        public FODScreenCapture()
        {
            img = "";
            testCaseName = "";
        }
        public string img;
        public string testCaseName;
    }
}
