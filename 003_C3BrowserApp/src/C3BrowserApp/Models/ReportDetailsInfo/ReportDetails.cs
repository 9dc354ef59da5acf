using AppFrameWork;
using AppFrameWork.MOIConfiguration;
using LordeLix;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace C3BrowserApp.Models.ReportDetailsInfo
{
    /// <summary>
    /// Snapshot of the current project and its report runs, taken once at construction; it does not
    /// refresh if runs are added later.
    /// </summary>
    public class ReportDetails
    {
        /// <summary>
        /// It contain the information about the current project configuration
        /// </summary>
        private CompleteProjectConfiguration projectConfig;

        /// <summary>
        /// It Contain the information about the selected project Name
        /// </summary>
        public string ProjectName = "";

        /// <summary>
        /// It contained the information about the selected project mode 
        /// e.g :- TPR/ MPP /TPT
        /// </summary>
        public string ProjectMode = "";

        /// <summary>
        /// It contain the information about the project directory path  in which project is created
        /// </summary>
        public string ProjectExectionPath = "";

        /// <summary>
        /// It contain the information about the run path in which last run is executed
        /// </summary>
        public string ProjectExecutionCurrentRunPath = "";

        /// <summary>
        /// It contain the list of runs
        /// </summary>
        public List<RunDetails> RunDetails = new List<RunDetails>();

        /// <summary>
        /// It conatain the information about report file name
        /// </summary>
        public string ReportFileName = "";

        public ReportDetails()
        {
            // Every field below reads from this configuration, so it must be assigned first; a
            // null configuration throws here, outside any try block.
            this.projectConfig = AppController.projectConfiguration;

            // fetch the project name
            this.ProjectName = projectConfig.ProjectConfigurationModel.projectName;

            // fetch the project mode
            this.ProjectMode = projectConfig.ProjectConfigurationModel.projectAppMode;

            // fetch the current run directory path
            this.ProjectExecutionCurrentRunPath = FWAppObj.FWHost.DirTempreport;

            // fetch the project path
            this.ProjectExectionPath = FWAppObj.FWHost.ParentReprtFolder;

            // These calls must stay after the paths are set, because GetRunDetails reads
            // ProjectExectionPath.
            this.RunDetails = GetRunDetails();
            ReportFileName = GetReportFileName();
        }

        /// <summary>
        /// Gets the list of runs
        /// </summary>
        /// <returns></returns>
        private List<RunDetails> GetRunDetails()
        {
            List<RunDetails> listOfRuns = new List<RunDetails>();
            try
            {
                // A missing project folder is logged and yields an empty list rather than an
                // exception.
                if (Directory.Exists(ProjectExectionPath))
                {
                    /// now iterates all the folder inside the ProjectExectionPath
                    DirectoryInfo Dir = new DirectoryInfo(ProjectExectionPath);
                    var dirList = Dir.GetDirectories();
                    if (dirList != null && dirList.Length > 0)
                    {
                        // Only folders whose names start with "Run" count as runs, and the match
                        // is case-sensitive; for example "Run1" and "Run_02" are kept, while
                        // "run3" and "Temp" are dropped. Order follows whatever GetDirectories
                        // returns.
                        var runDirList = dirList.Where(x=>x.Name.StartsWith("Run")).ToArray();
                        foreach (var dir in runDirList)
                        {
                            listOfRuns.Add(new RunDetails() { RunName = dir.Name, RunPath = dir.FullName });
                        }
                    }
                    else
                    {
                      FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DevLive, $"{MethodBase.GetCurrentMethod().Name}- No run directory found");
                    }
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DevLive, $"{MethodBase.GetCurrentMethod().Name}- currentProjectMode not exists");
                }

            }
            catch(Exception ex)
            {
                // Any I/O failure is logged, and the runs collected so far are still returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DevLive, $"{MethodBase.GetCurrentMethod().Name}- {ex}");
            }
            return listOfRuns;
            
        }

        /// <summary>
        /// fetches the report file name
        /// </summary>
        /// <returns></returns>
        private string GetReportFileName()
        {
            string FileName = "";
            try
            {
                  QIAppMode ApplicationMode;

                  // MPP and TPR share one helper for the application mode, and every other mode
                  // falls back to the TPT helper.
                  if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR || FWAppObj.FWHost.AppMode == AppModule.C3_TPR)
                  {
                      ApplicationMode = QIHelper.QIAppmode;
                  }
                  else
                  {
                      ApplicationMode = ElteNor.QIHelper.QIAppmodeTPT;
                  }
                  FileName = AppController.GetFinalReportFileName(ApplicationMode);
            }
            catch(Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DevLive, $"{MethodBase.GetCurrentMethod().Name}- {ex}");
            }

            // Returns an empty string when the lookup throws.
            return FileName;
        }


    }

    public class RunDetails
    {
        public string RunName { get; set; }
        public string RunPath { get; set; }
    }
}
