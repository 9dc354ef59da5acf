/*
 * Forms a tree of report folders. Each node holds a folder name and path, child nodes in
 * parentNode, its report paths and a string-to-string name map; all start empty, so a leaf needs
 * no null checks.
 */
using System.Collections.Generic;

namespace QiDataResultsModel.Models
{
    public class JsonReportViewer
    {
        public JsonReportViewer()
        {
            reportRootFolderName = "";
            reportRootFolderPath = "";
            parentNode = new List<JsonReportViewer>();
            parentNodeReportsPath = new List<string>();
            parentNodeReportsNames = new Dictionary<string, string>();
        }
        public string reportRootFolderName;
        public string reportRootFolderPath;
        public List<JsonReportViewer> parentNode;
        public List<string> parentNodeReportsPath;
        public Dictionary<string, string> parentNodeReportsNames;
    }
}
