/*
 * Implements iUIReportViewer by returning a newly constructed JsonReportViewer on each call.
 */
using QiDataResultsModel;
using QiDataResultsModel.Models;

namespace WelvoTra
{
    public class ReportsViewerTPT:iUIReportViewer
    {
        public JsonReportViewer GetJsonFilesTree()
        {
            return new JsonReportViewer();
        }
    }
}
