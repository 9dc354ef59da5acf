/*
 * Declares a single call that returns the JSON report file tree as a JsonReportViewer.
 */
using QiDataResultsModel.Models;

namespace QiDataResultsModel
{

    public interface iUIReportViewer
    {


        JsonReportViewer GetJsonFilesTree();

       
    }
}
