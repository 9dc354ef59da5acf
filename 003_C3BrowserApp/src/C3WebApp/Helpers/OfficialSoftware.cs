/*
 * Holds a software download link and version, both empty by default.
 */
using AppFrameWork;
using QiDataModel;

namespace C3WebApp.Helpers
{
    public class OfficialSoftware
    {
        public string softwareLink = "";
        public string softWareVersion = "";
        public OfficialSoftware()
        {

        }
    }

}
