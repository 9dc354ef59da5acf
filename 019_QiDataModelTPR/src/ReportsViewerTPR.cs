/*
 * Serves the report viewer interface by returning a newly constructed JsonReportViewer on each
 * call to GetJsonFilesTree.
 */
using System.Windows.Forms;

using global::QiDataResultsModel;
using global::QiDataResultsModel.Models;
using global::QiDataResultsModel.UIModels;

namespace QiDataModelTPR {
    public class ReportsViewerTPR : iUIReportViewer {
       
        public JsonReportViewer GetJsonFilesTree() {
            return new JsonReportViewer();
        }
    }
}
