/*
 * Web API endpoints for report output kept as subfolders of a Report folder under the app data
 * folder: listing runs with their sizes, deleting one or all of them, zipping a folder for
 * download, and saving report metadata into the property bag. A run is identified by its position
 * in the list GetTestRunInfo builds from Directory.GetDirectories, so index-based endpoints
 * rebuild that list on each call and depend on its order. PostTestReportForIndex records its zip
 * path in the static CommonHelper.PreviousreportPath, which PutDeleteZipFile later deletes and
 * clears. PutSyntheticFilePath parses "label: description" strings into enums and hands the
 * request to the engine's report model.
 */
using AppFrameWork;
using C3WebApp.Helpers;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using QiDataResultsModel;
using QiDataResultsModel.Models;
using QiDataResultsModel.UIModels;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;

namespace C3WebApp.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    [EnableCors("MyPolicy")]
    public class ReportsGenerationController : ControllerBase
    {
        /// <summary>
        /// Taken from ControllerHelper.PropertyBag when the controller is created;
        /// PostUpdateReportInputs writes into it and GetReportInputs reads from it.
        /// </summary>
        readonly PropertyBag _propertyBag = ControllerHelper.PropertyBag;
        /// <summary>
        /// Nothing is inserted between AppDataFolder and "Report", and the trailing backslash marks
        /// the result as a folder path.
        /// </summary>
        readonly string _tempReportFolderPath = $"{FWAppObj.FWHost.AppDataFolder}{"Report"}{@"\"}";
        [HttpGetAttribute("GetDeleteAllTestData")]
        public void GetDeleteAllTestData()
        {
            // GetDirectories throws DirectoryNotFoundException when the Report folder is absent,
            // since there is no Exists check before it.
            List<string> directories = Directory.GetDirectories(_tempReportFolderPath)?.ToList();
            foreach (var testDir in directories)
            {
                DirectoryInfo subDir = new DirectoryInfo(testDir);
                if (subDir.Exists)
                {
                    // Files go first and subfolders are deleted recursively, because the
                    // non-recursive subDir.Delete() below only succeeds on an empty folder.
                    foreach (FileInfo file in subDir.GetFiles())
                        file.Delete();

                    foreach (DirectoryInfo subSubDir in subDir.GetDirectories())
                        subSubDir.Delete(true);

                    subDir.Delete();
                }
            }
            // After the run folders are gone, loose files at the top level are removed too; the
            // Report folder itself is kept.
            DirectoryInfo Dir = new DirectoryInfo(_tempReportFolderPath);
            foreach (FileInfo f in Dir.GetFiles())
            {
                f.Delete();
            }
        }

        /// <summary>
        /// resultIndex is a position in the list from GetTestRunInfo; a value outside it makes the
        /// indexer throw ArgumentOutOfRangeException.
        /// </summary>
        [HttpGetAttribute("GetDeleteTestResult/{resultIndex}")]
        public List<TestRun> GetDeleteTestResult(int resultIndex)
        {
            List<TestRun> testRuns = GetTestRunInfo();
            DirectoryInfo subDir = new DirectoryInfo(testRuns[resultIndex].ResultsFolder);
            if (subDir.Exists)
            {
                foreach (FileInfo file in subDir.GetFiles())
                    file.Delete();

                foreach (DirectoryInfo subSubDir in subDir.GetDirectories())
                    subSubDir.Delete(true);

                subDir.Delete();
            }

            // The returned list is the one read before the deletion, with the entry dropped in
            // memory rather than read again from disk.
            testRuns.RemoveAt(resultIndex);
            return testRuns;
        }

        [HttpGetAttribute("GetReportFile")]
        public IActionResult GetReportFile()
        {
            // An empty path, or an open that throws, falls through to the BadRequest below.
            if (!string.IsNullOrEmpty(CommonHelper.CurrentReportFilePath))
            {
                try
                {
                    // FileMode.Open throws when the file is missing; the stream is passed to the
                    // result, which disposes it after writing the response.
                    var physicalFile = new FileStream(CommonHelper.CurrentReportFilePath, FileMode.Open);
                    var file = File(physicalFile, "application/octet-stream", Path.GetFileName(CommonHelper.CurrentReportFilePath));
                    return file;
                }
                catch (Exception ex)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "GetReportFile -> " + ex?.ToString());
                }
            }

            return BadRequest("Please run test cases before downloading report");
        }

        [HttpGetAttribute("GetReportFileName")]
        public string GetReportFileName()
        {
            return Path.GetFileName(CommonHelper.CurrentReportFilePath);
        }

        /// <summary>
        /// The route has no name, so this answers a plain GET on api/ReportsGeneration; only
        /// SavePath is filled.
        /// </summary>
        [HttpGetAttribute]
        public ReportInputs GetReportInputs()
        {
            return new ReportInputs
            {
                SavePath = _propertyBag.GetPropertyValue(PropertyItem.ReportPath)
            };
        }

        [HttpGetAttribute("GetTestRunInfo")]
        public List<TestRun> GetTestRunInfo()
        {
            // Stays empty when the Report folder does not exist; otherwise one entry per
            // subfolder, in GetDirectories order.
            var testRuns = new List<TestRun>();
            if (Directory.Exists(_tempReportFolderPath))
            {
                var testRunFolders = Directory.GetDirectories(_tempReportFolderPath)?.ToList();
                foreach (var testRunFolder in testRunFolders)
                    CreateTestRunDetails(testRuns, testRunFolder);
            }

            return testRuns;
        }

        [HttpPost("PostCurrentTestReport")]
        public async Task<IActionResult> PostCurrentTestReport()
        {
            string reportPath = FWAppObj.FWHost.DirTempreport;
            // A missing folder, or a path containing "TempReport", returns null and no zip is
            // built.
            if (string.IsNullOrEmpty(reportPath) || !Directory.Exists(reportPath) || reportPath.Contains("TempReport"))
                return null;

            // The zip is written beside the folder, and a null result leads to the 500 response.
            string zipFilePath = GetZipFile(reportPath);
            if (!string.IsNullOrEmpty(zipFilePath))
            {
                var file = new PhysicalFileResult(zipFilePath, new Microsoft.Net.Http.Headers.MediaTypeHeaderValue("application/zip"));
                file.FileDownloadName = "Report.zip";
                return file;
            }

            return StatusCode(500, "Unable to download report file");
        }

        [HttpPost("PostTestReportForIndex/{resultIndex}")]
        public IActionResult PostTestReportForIndex(int resultIndex)
        {
            List<TestRun> testRuns = GetTestRunInfo();
            DirectoryInfo subDir = new DirectoryInfo(testRuns[resultIndex].ResultsFolder);
            if (subDir.Exists)
            {
                string zipPath = GetZipFile(subDir.FullName);
                // Stored so PutDeleteZipFile can remove this zip once the client has downloaded
                // it; the zip from PostCurrentTestReport is not recorded.
                CommonHelper.PreviousreportPath = zipPath;
                HttpContext.Response.ContentType = "application/zip";
                var file = new PhysicalFileResult(zipPath, new Microsoft.Net.Http.Headers.MediaTypeHeaderValue("application/zip"));
                file.FileDownloadName = "Report.zip";
                return file;
            }
            return StatusCode(500, "Unable to download report file");
        }

        [HttpPutAttribute("PutDeleteZipFile")]
        public void PutDeleteZipFile()
        {
            try
            {
                if (!string.IsNullOrEmpty(CommonHelper.PreviousreportPath))
                {
                    // File.Delete does not throw for a missing file; the path is cleared only
                    // after the delete returns.
                    System.IO.File.Delete(CommonHelper.PreviousreportPath);
                    CommonHelper.PreviousreportPath = "";
                }
            }
            catch (Exception exc)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "--> PutDeleteZipFile()" + exc?.ToString());
            }
        }

        [HttpPostAttribute("PostUpdateReportInputs")]
        public void PostUpdateReportInputs([FromBodyAttribute] ReportInputs ReportInputs)
        {
            // Manufacturer is stored twice: in strDUTname and under the Revision property.
            CommonHelper.strDUTname = ReportInputs.Manufacturer;

            _propertyBag.UpdateProperty(PropertyItem.Revision, ReportInputs.Manufacturer);
            _propertyBag.UpdateProperty(PropertyItem.DUTModelnum, ReportInputs.ModelNumber);
            _propertyBag.UpdateProperty(PropertyItem.RemarksComments, ReportInputs.RemarksComments);
            _propertyBag.UpdateProperty(PropertyItem.DUTSerialnum, ReportInputs.SerialNumber);
            _propertyBag.UpdateProperty(PropertyItem.TestEngineer, ReportInputs.TestEngineer);
            _propertyBag.UpdateProperty(PropertyItem.TestLab, ReportInputs.TestLab);
            _propertyBag.UpdateProperty(PropertyItem.TestLabManager, ReportInputs.TestLabManager);
            _propertyBag.UpdateProperty(PropertyItem.Email, ReportInputs.Email);
            _propertyBag.UpdateProperty(PropertyItem.Mobile, ReportInputs.PhoneNumber);
            _propertyBag.UpdateProperty(PropertyItem.TestLabLocation, ReportInputs.TestLabLocation);
        }

        [HttpPutAttribute("PutSyntheticFilePath")]
        public string PutSyntheticFilePath(SyntheticFileFeature savePathUrl)
        {
            string strResult = string.Empty;
            try
            {
                // Set to Execution first and switched to Exerciser only after a synthetic file is
                // processed; other branches and exceptions leave it as Execution.
                FWAppObj.FWHost.TestcaseOrExerciser = AppRunningMode.Execution;
                // Each string must have the "label: description" form that ConvertStringTargetEnum
                // expects.
                var channeltype = ConvertStringTargetEnum<TestMode>(savePathUrl.channelType);
                var syntheticFileSource = ConvertStringTargetEnum<FileSource>(savePathUrl.syntheticFileSource);
                var synthesis = ConvertStringTargetEnum<TestType>(savePathUrl.syntheticFileTestType);
                var testType = ConvertStringTargetEnum<TestCycle>(savePathUrl.testType);

                savePathUrl.channelType_BE = channeltype; 
                savePathUrl.syntheticFileSource_BE = syntheticFileSource; 
                savePathUrl.syntheticFileTestType_BE = synthesis;
                savePathUrl.testType_BE = testType;

                if (synthesis == TestType.Synthetic)
                {
                    // The path must name an existing file; otherwise the message below is returned
                    // and nothing is processed.
                    if (System.IO.File.Exists(savePathUrl.syntheticPathUrl))
                    {
                        strResult = ControllerHelper.C3Engine._ReportGenerationModel.ProcessSyntheticFile(savePathUrl);
                        if (FWAppObj.FWHost.TestcaseOrExerciser == AppRunningMode.Execution)
                            FWAppObj.FWHost.TestcaseOrExerciser = AppRunningMode.Exerciser;
                    }
                    else
                        strResult = "Folder path " + savePathUrl.syntheticPathUrl + " does not exist";
                }
                else if (synthesis == TestType.Real)
                {
                    // Real tests get this fixed message; any other test type returns an empty
                    // string.
                    strResult = "4.15 Real Test support is not available currently";
                }
            }
            catch (Exception ex)
            {
                // After logging, the method returns whatever strResult held when the exception
                // occurred, usually empty.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return strResult;
        }

        internal static TEnumType ConvertStringTargetEnum<TEnumType>(string value)
        {
            // Keeps the text after the first colon, trimmed at the start: "Mode: Wireless" gives
            // "Wireless". Without a colon, indexing [1] throws IndexOutOfRangeException, and text
            // after a second colon is dropped.
            string description = value.Split(':')[1].TrimStart();
            return EnumHelper.GetEnumFromDescription<TEnumType>(description);
        }

        /// <summary>
        /// Copies a folder tree recursively, overwriting target files that already exist.
        /// </summary>
        void CopyAllSignalFiles(DirectoryInfo source, DirectoryInfo target)
        {
            // CreateDirectory does nothing if the target already exists.
            Directory.CreateDirectory(target.FullName);

            // Copy each file into the new directory.
            foreach (FileInfo fi in source.GetFiles())
            {
                fi.CopyTo(Path.Combine(target.FullName, fi.Name), true);
            }

            // Copy each subdirectory using recursion.
            foreach (DirectoryInfo diSourceSubDir in source.GetDirectories())
            {
                DirectoryInfo nextTargetSubDir = target.CreateSubdirectory(diSourceSubDir.Name);
                CopyAllSignalFiles(diSourceSubDir, nextTargetSubDir);
            }
        }

        void CreateTestRunDetails(List<TestRun> testRuns, string testRunFolders)
        {
            // Size in megabytes, rounded to two decimals: 1,500,000 bytes / 1,048,576 = 1.4305,
            // giving 1.43.
            testRuns.Add(new TestRun
            {
                FolderSize = Math.Round(DirectorySize(new System.IO.DirectoryInfo(testRunFolders), true) / 1048576, 2),
                ResultsFolder = testRunFolders
            });
        }

        /// <summary>
        /// This method calculates the folder size on run-time.
        /// </summary>
        /// <param name="dInfo">Folder path</param>
        /// <param name="includeSubDir">Folder sub-directory</param>
        /// <returns></returns>
        decimal DirectorySize(DirectoryInfo dInfo, bool includeSubDir)
        {
            // Enumerate all the files
            decimal totalSize = dInfo.EnumerateFiles().Sum(file => file.Length);

            // If Subdirectories are to be included, enumerate them and recursively call this method
            if (includeSubDir)
            {
                // Each subfolder contributes its own recursive total; using decimal keeps the
                // later division by 1048576 from truncating.
                totalSize += dInfo.EnumerateDirectories().Sum(dir => DirectorySize(dir, true));
            }
            return totalSize;
        }

        private string GetZipFile(string reportPath)
        {
            // For C:\Data\Run1 this gives C:\Data\Run1.zip, outside the folder so the zip is not
            // packed into itself. An old zip is deleted because CreateFromDirectory throws
            // IOException when the destination exists.
            string zipPath = reportPath + @".zip";
            if (System.IO.File.Exists(zipPath))
                System.IO.File.Delete(zipPath);
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();

            // No compression is applied, and includeBaseDirectory true puts every entry under the
            // folder's own name.
            ZipFile.CreateFromDirectory(reportPath, zipPath, CompressionLevel.NoCompression, true);

            stopWatch.Stop();
            // Logs the zip size in bytes and the time spent zipping.
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, $"Report{new FileInfo(zipPath).Length} Zipping Time={ stopWatch.Elapsed}");
            if (zipPath != null && System.IO.File.Exists(zipPath)) return zipPath;
            return null;
        }
    }
}
