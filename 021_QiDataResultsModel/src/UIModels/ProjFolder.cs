/*
 * Pairs a project name with an moi name, both starting as empty strings.
 */
namespace QiDataResultsModel.UIModels
{
    public class ProjFolder
    {
        public string projectName;
        public string moiName;

        public ProjFolder()
        {
            projectName = "";
            moiName = "";
        }
    }
}
