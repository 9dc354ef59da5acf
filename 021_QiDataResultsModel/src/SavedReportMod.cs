using System.IO;
using System.Linq;
using AppFrameWork;

/// <summary>
/// Holds the locations of a saved report and the size of its runs folder.
/// </summary>
/// <remarks>The <see cref="SavedReportMod"/> class stores the parent directory, the report runs location and the
/// size of the runs folder in megabytes. The size is calculated by summing the sizes of all files in the folder
/// and its subdirectories.</remarks>
public class SavedReportMod
{
    public string strReportParentLoc = string.Empty;
    public string strReportRunsLoc = string.Empty;
    public double dSize = 0;
    public SavedReportMod(string parent, string runfolderLoc)
    {
        strReportRunsLoc = runfolderLoc;
        strReportParentLoc = parent;
        dSize = 0;
        
        // The folder is measured only when both locations are non-empty; otherwise dSize stays 0.
        if (strReportParentLoc != string.Empty && strReportRunsLoc != string.Empty)
        {
            DirectoryInfo dir = new DirectoryInfo(strReportRunsLoc);
            dSize = DirSize(dir);
            // Bytes to megabytes, e.g. 3,145,728 bytes gives 3.0.
            dSize = dSize / (1024.0 * 1024.0);
        }
    }
    /// <summary>
    /// Recurses into every subdirectory and sums file lengths in bytes; an unreadable or missing
    /// folder throws.
    /// </summary>
    public long DirSize(DirectoryInfo dir)
    {
        return dir.GetFiles().Sum(fi => fi.Length) + dir.GetDirectories().Sum(di => DirSize(di)); 
    }

}
