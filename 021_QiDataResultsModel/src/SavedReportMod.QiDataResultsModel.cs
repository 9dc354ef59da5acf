/*
 * Stores a parent path and a runs-folder path and, when both are non-empty, totals every file
 * under the runs folder recursively, keeping the result in megabytes.
 */
using System;
using System.IO;
using System.Linq;

namespace QiDataResultsModel
{
    public class SavedReportMod
    {
        public string strReportParentLoc = "";
        public string strReportRunsLoc = "";
        public Double dSize = 0;
        public SavedReportMod(string parent, string runfolderLoc)
        {
            strReportRunsLoc = runfolderLoc;
            strReportParentLoc = parent;
            dSize = 0;

            if(strReportParentLoc != "" && strReportRunsLoc != "")
            {
                DirectoryInfo dir = new DirectoryInfo(strReportRunsLoc);
                dSize = DirSize(dir);
                // Converts bytes to megabytes as a double, so 3145728 bytes gives 3.0.
                dSize = (dSize / (1024 * 1024));
            }

        }

        /// <summary>
        /// Adds this folder's file lengths to each subfolder's recursive total; an empty folder
        /// yields 0.
        /// </summary>
        public long DirSize(DirectoryInfo dir)
        {
            return dir.GetFiles().Sum(fi => fi.Length) +
                dir.GetDirectories().Sum(di => DirSize(di));
        }
    }
}
