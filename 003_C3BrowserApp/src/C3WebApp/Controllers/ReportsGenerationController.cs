/*
 * Exposes HTTP endpoints for the test-run report folders under the application-data "Report"
 * folder. They list the run folders with their sizes, delete one or all of them, zip a folder for
 * download, and serve the single report file whose path is kept in CommonHelper. Index-based
 * endpoints call GetTestRunInfo again on each request, so an index means a position in the
 * directory order Directory.GetDirectories returns at that moment. Static state in CommonHelper
 * and FWAppObj.FWHost links the calls: for example, PostTestReportForIndex records the zip it
 * served so that PutDeleteZipFile can remove it later. Each action catches exceptions and logs the
 * message; some then return an empty default, others an error status.
 */
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Net.Http.Headers;
using C3BrowserApp.Models.ReportDetailsInfo;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using AppFrameWork;
using System.Net;
using C3WebApp.Helpers;
using QiDataResultsModel;
using QiDataResultsModel.Models;
using QiDataResultsModel.UIModels;

namespace C3WebApp.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    [EnableCors("MyPolicy")]
    public class ReportsGenerationController : ControllerBase
    {
        /// <summary>
        /// Copies every file of source into target, overwriting files with the same name, then
        /// recurses into each subdirectory, so target ends up holding the whole tree.
        /// </summary>
        private void CopyAllSignalFiles(DirectoryInfo source, DirectoryInfo target)
        {
            // Directory.CreateDirectory does nothing when the directory already exists, so copying
            // into an existing target does not fail here.
            Directory.CreateDirectory(target.FullName);
            foreach (FileInfo fi in source.GetFiles())
            {
                fi.CopyTo(Path.Combine(target.FullName, fi.Name), true);
            }

            // Copy each subdirectory using recursion. 
            foreach (DirectoryInfo diSourceSubDir in source.GetDirectories())
            {
                // CreateSubdirectory returns the existing directory if one with that name is
                // already present, so the recursion can merge into an earlier copy.
                DirectoryInfo nextTargetSubDir = target.CreateSubdirectory(diSourceSubDir.Name);
                CopyAllSignalFiles(diSourceSubDir, nextTargetSubDir);
            }
        }

        /// <summary>
        /// Appends one TestRun for the folder, with its size in megabytes: total bytes divided by
        /// 1048576 (1024 × 1024) and rounded to two decimals. For example, 5,767,168 bytes gives
        /// 5.5. A missing folder throws here, and the exception reaches GetTestRunInfo's catch.
        /// </summary>
        private void CreateTestRunDetails(List<TestRun> testRuns, string testRunFolders)
        {
            testRuns.Add(new TestRun() { FolderSize = Math.Round(DirectorySize(new DirectoryInfo(testRunFolders), true) / 1048576, 2), ResultsFolder = testRunFolders });
        }
        /// <summary>
        /// Returns the total length in bytes of the files in dInfo, adding each nested folder
        /// depth-first when includeSubDir is true. An empty folder gives 0.
        /// </summary>
        private decimal DirectorySize(DirectoryInfo dInfo, bool includeSubDir)
        {
            // Enumerate all the files
            decimal totalSize = dInfo.EnumerateFiles()
                                .Sum(file => file.Length);

            // If requested, enumerate all sub-directories and add on the size
            if (includeSubDir)
            {
                // Passes true on every recursive call, so files at all nesting levels are counted,
                // not just the first level.
                totalSize += dInfo.EnumerateDirectories()
                                .Sum(dir => DirectorySize(dir, true));
            }

            return totalSize;
        }


        /// <summary>
        /// Zips reportPath into "&lt;reportPath&gt;.zip" and returns that path, or null if the file
        /// is absent afterwards. For a run folder inside the Report folder, the zip lands beside it
        /// in the Report folder. Any earlier zip with that name is deleted first, because
        /// ZipFile.CreateFromDirectory throws when the destination file exists. NoCompression
        /// trades size for speed. includeBaseDirectory true makes the folder itself the top entry
        /// of the archive.
        /// </summary>
        private string GetZipFile(string reportPath)
        {
            string reportZipFileName = reportPath + ".zip";
            if (System.IO.File.Exists(reportZipFileName))
                System.IO.File.Delete(reportZipFileName);
            Stopwatch sw = new Stopwatch();
            sw.Start();
            ZipFile.CreateFromDirectory(reportPath, reportZipFileName, CompressionLevel.NoCompression, true);
            sw.Stop();
            // Logs the zip size in bytes together with the elapsed zipping time.
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Verbose, string.Format("Report{0} Zipping Time={1}", new FileInfo(reportZipFileName).Length, sw.Elapsed));
            // Callers test the result for null or empty before serving it.
            return (reportZipFileName == null) || (!System.IO.File.Exists(reportZipFileName)) ? null : reportZipFileName;
        }

        /// <summary>
        /// Method to remove the/all test run cycles
        /// </summary>
        /// <returns>no action</returns>
        /// <response code="200">Successful test runs were removed, empty record returned</response>
        /// <remarks>
        /// No remarks
        /// </remarks>
        [HttpGet("GetDeleteAllTestData")]
        public void GetDeleteAllTestData()
        {
            // If the Report folder itself is missing, GetDirectories throws
            // DirectoryNotFoundException, which is only logged. The Report folder is kept; only
            // its contents are removed.
            try
            {
                List<TestRun> resultInfo = new List<TestRun>();
                List<String> TestRunFolders = Directory.GetDirectories(_tempReportFolderPath).ToList();
                foreach (string folder in TestRunFolders)
                {
                    DirectoryInfo di = new DirectoryInfo(folder);
                    if (di.Exists)
                    {
                        // Files go first and subfolders are deleted recursively, because the
                        // non-recursive di.Delete() below needs the folder to be empty.
                        foreach (FileInfo file in di.GetFiles()) file.Delete();
                        foreach (DirectoryInfo subDir in di.GetDirectories()) subDir.Delete(true);
                        di.Delete();
                    }
                }
                // Removes loose files directly in the Report folder, such as the run zips
                // GetZipFile writes beside each run folder. GetTestRunInfo lists only directories,
                // so these files never appear as runs.
                DirectoryInfo diTempReport = new DirectoryInfo(_tempReportFolderPath);
                foreach (FileInfo file in diTempReport.GetFiles())
                {
                    file.Delete();
                }
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, MethodBase.GetCurrentMethod().Name + " - Exception: " + Ex.Message);
            }
        }

        /// <summary>
        /// Method to remove the selected test run cycle
        /// </summary>
        /// <param name="resultIndex">The index of the cycle to be removed</param>
        /// <returns>The list of remaining cyles</returns>
        /// <response code="200">Successful test run was removed </response>
        /// <remarks>
        /// No remarks
        /// </remarks>
        [HttpGet("GetDeleteTestResult/{resultIndex}")]
        public List<TestRun> GetDeleteTestResult(int resultIndex)
        {
            // resultIndex points into a fresh listing. An out-of-range index throws
            // ArgumentOutOfRangeException, and the catch returns an empty list, the same result a
            // caller would get when no runs remain. The run's sibling zip, if any, is not deleted.
            try
            {
                List<TestRun> testResultsInfo = GetTestRunInfo();
                DirectoryInfo di = new DirectoryInfo(testResultsInfo[resultIndex].ResultsFolder);
                if (di.Exists)
                {
                    foreach (FileInfo file in di.GetFiles()) file.Delete();
                    foreach (DirectoryInfo subDir in di.GetDirectories()) subDir.Delete(true);
                    di.Delete();
                }
                // Removes the entry from the list in memory instead of reading the folder again,
                // so the returned sizes are the ones computed before the deletion.
                testResultsInfo.RemoveAt(resultIndex);
                return testResultsInfo;
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, MethodBase.GetCurrentMethod().Name + " - Exception: " + Ex.Message);
                return new List<TestRun>();
            }
        }

        /// <summary>
        /// Method to return report file
        /// </summary>
        /// <returns>Report file as an object</returns>
        /// <response code="200">Successfully retrieved the report file.</response> 
        [HttpGet("GetReportFile")]
        public IActionResult GetReportFile()
        {
            try
            {
                // CurrentReportFilePath is set elsewhere. The checks give 400 when it is unset and
                // 404 when the file is missing, before any stream is opened.
                if (string.IsNullOrWhiteSpace(CommonHelper.CurrentReportFilePath))
                {
                    return BadRequest("Report path is not set. Please run test cases before downloading the report.");
                }

                if (!System.IO.File.Exists(CommonHelper.CurrentReportFilePath))
                {
                    return NotFound("Report file does not exist. Please try again");
                }

                // The (path, FileMode) constructor opens with read-write access. A file that
                // cannot be opened that way therefore lands in the UnauthorizedAccessException
                // branch and gives 403. The FileStreamResult disposes the stream once the response
                // is written.
                var fileStream = new FileStream(CommonHelper.CurrentReportFilePath, FileMode.Open);
                return File(fileStream, "application/octet-stream", Path.GetFileName(CommonHelper.CurrentReportFilePath));
            }
            catch (UnauthorizedAccessException ex)
            {
                // Log the exception for debugging purposes
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal,
                    MethodBase.GetCurrentMethod().Name + " - Unauthorized access -> " + ex);
                // The catch blocks go from specific to general. An IOException, including a file
                // removed between the Exists check and the open, maps to 500.
                return StatusCode((int)HttpStatusCode.Forbidden, "Access denied to the report file. Please try again");
            }
            catch (IOException ex)
            {
                // Log the exception for debugging purposes
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal,
                    MethodBase.GetCurrentMethod().Name + " - File IO error -> " + ex);
                return StatusCode((int)HttpStatusCode.InternalServerError, "Unexpected error while accessing the report file. Please try again");
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, MethodBase.GetCurrentMethod().Name + " - Exception: " + Ex.Message);
                return StatusCode((int)HttpStatusCode.InternalServerError, "Unexpected error occurred while downloading the report. Please try again");
            }
        }

        /// <summary>
        /// Method to return the name of the report file
        /// </summary>
        /// <returns>Name of the report file</returns>
        /// <response code="200">Successfully retrieved the report file name.</response> 
        [HttpGet("GetReportFileName")]
        public String GetReportFileName()
        {
            try
            {
                // Path.GetFileName returns null for a null path, so an unset report path yields
                // null. An empty string comes back only after an exception.
                return Path.GetFileName(CommonHelper.CurrentReportFilePath);
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, MethodBase.GetCurrentMethod().Name + " - Exception: " + Ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Method to retrieve the report details
        /// </summary>
        /// <returns>report save path details</returns>
        /// <response code="200">Data Captured Successfully</response> 
        [HttpGet]
        public ReportInputs GetReportInputs()
        {
            try
            {
                // Only SavePath is filled, from FWHost.DirTempreport; every other field keeps its
                // default value.
                return new ReportInputs()
                {
                    SavePath = FWAppObj.FWHost.DirTempreport
                };
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, MethodBase.GetCurrentMethod().Name + " - Exception: " + Ex.Message);
                return new ReportInputs();
            }
        }

        /// <summary>
        /// Method to return the collection of test cycles
        /// </summary>
        /// <returns>The collection of test cycles</returns>
        /// <response code="200">Successfully retrieved all the test cycles</response> 
        [HttpGet("GetTestRunInfo")]
        public List<TestRun> GetTestRunInfo()
        {
            try
            {
                List<TestRun> testRuns = new List<TestRun>();
                // A missing Report folder gives an empty list instead of an exception.
                if (Directory.Exists(_tempReportFolderPath))
                {
                    // One TestRun per immediate subfolder, in the order GetDirectories returns,
                    // which is not sorted explicitly. The index endpoints assume this order stays
                    // the same between calls. If sizing any folder fails, the whole list is
                    // discarded and the catch returns an empty one.
                    List<String> TestRunFolders = Directory.GetDirectories(_tempReportFolderPath).ToList();
                    foreach (string testRunFolders in TestRunFolders)
                        CreateTestRunDetails(testRuns, testRunFolders);
                }

                return testRuns;
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, MethodBase.GetCurrentMethod().Name + " - Exception: " + Ex.Message);
                return new List<TestRun>();
            }
        }

        /// <summary>
        /// Method to return the zipped report of the latest test run cycle
        /// </summary>
        /// <returns>The zipped report of the latest test run cycle</returns>
        /// <response code="200">Successfully retrieved the latest test cycle report.</response> 
        [HttpPost("PostCurrentTestReport")]
        public async Task<IActionResult> PostCurrentTestReport()
        {
            try
            {
                // Zips the folder named by FWHost.DirTempreport, not a folder chosen by index.
                var reportPath = FWAppObj.FWHost.DirTempreport;

                // Rejects a blank path, a missing folder, or any path containing the
                // case-sensitive substring "TempReport", which is treated as not ready. Each of
                // these returns 400 before any zipping.
                if (string.IsNullOrWhiteSpace(reportPath) || !Directory.Exists(reportPath) ||
                    reportPath.Contains("TempReport"))
                {
                    // 400 Bad Request
                    return BadRequest("Report path is invalid or not ready. Please run test cases before downloading.");
                }

                // This path is not stored in PreviousreportPath, so PutDeleteZipFile does not
                // remove this zip.
                var zipFilePath = GetZipFile(reportPath);
                if (string.IsNullOrEmpty(zipFilePath) || !System.IO.File.Exists(zipFilePath))
                {
                    // 500 Internal Server Error
                    return StatusCode(500, "Unable to generate or find the report zip file. Please try again.");
                }

                // 200 OK with file
                var result = new PhysicalFileResult(Path.GetFullPath(zipFilePath),
                    new MediaTypeHeaderValue("application/zip"))
                {
                    FileDownloadName = "Report.zip"
                };
                return result;
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal,
                    MethodBase.GetCurrentMethod().Name + " - Exception: " + Ex.Message);
                return StatusCode(500, "Unexpected error occurred while creating the report file. Please try again.");
            }
        }

        /// <summary>
        /// Method to return the zipped report of the test run cycle for the specified index
        /// </summary>
        /// <param name="resultIndex">The index of the test run cycle</param>
        /// <returns>The zipped report of the test run cycle for the specified index</returns>
        /// <response code="200">Successfully retrieved the test run cycle report.</response> 
        [HttpPost("PostTestReportForIndex/{resultIndex}")]
        public IActionResult PostTestReportForIndex(int resultIndex)
        {
            try
            {
                List<TestRun> testResult = GetTestRunInfo();
                // Validates the index against a fresh listing before using it. For example, with
                // three runs, index 3 or -1 returns 400 and writes a log entry.
                if (testResult == null || resultIndex < 0 || resultIndex >= testResult.Count)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal,
                        $"{MethodBase.GetCurrentMethod().Name} - Bad resultIndex {resultIndex}");
                        return BadRequest("Unexpected error occurred while processing the report. Please try again.");
                }
                var reportPath = testResult[resultIndex].ResultsFolder;

                var di = new DirectoryInfo(reportPath);
                // The folder may disappear between the listing and this check, in which case the
                // response is 404.
                if (di.Exists)
                {
                    var zipFilePath = GetZipFile(di.FullName);
                    if (string.IsNullOrEmpty(zipFilePath) || !System.IO.File.Exists(zipFilePath))
                        return StatusCode(500, "Failed to generate the report zip file. Please try again.");
                    // Stores the served zip so that PutDeleteZipFile can delete it after the
                    // client downloads it. Only the latest path is kept; a later call overwrites
                    // it.
                    CommonHelper.PreviousreportPath = zipFilePath;
                    // zipFilePath is built from di.FullName, so it is already the absolute path
                    // PhysicalFileResult requires.
                    var result = new PhysicalFileResult(zipFilePath,
                        new MediaTypeHeaderValue("application/zip"))
                    { FileDownloadName = "Report.zip" };
                    return result;
                }
                return NotFound("Report directory not found. Please try again.");
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal,
                    MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return StatusCode(500, "Unexpected error occurred while processing the report. Please try again.");
            }
        }

        /// <summary>
        /// Method to remove currently downloaded zip file
        /// </summary>
        [HttpPut("PutDeleteZipFile")]
        public void PutDeleteZipFile()
        {
            try
            {
                // Acts only on the zip recorded by PostTestReportForIndex. File.Delete does not
                // throw when the file is already gone.
                if (!String.IsNullOrEmpty(CommonHelper.PreviousreportPath))
                {
                    System.IO.File.Delete(CommonHelper.PreviousreportPath);
                    // Clearing the path makes a repeated call do nothing. If the delete throws,
                    // for example while the file is still in use, the path stays set and a later
                    // call tries again.
                    CommonHelper.PreviousreportPath = "";
                }
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, MethodBase.GetCurrentMethod().Name + " - Exception: " + Ex.Message);
            }
        }

        /// <summary>
        /// Method to update the report inputs in the property bag
        /// </summary>
        /// <param name="ReportInputs">The report details</param>
        /// <returns>nothing</returns>
        /// <response code="200">Successful update </response>
        /// <remarks>
        /// No remarks
        /// </remarks>
        [HttpPost("PostUpdateReportInputs")]
        public void PostUpdateReportInputs([FromBody] ReportInputs ReportInputs)
        {
            try
            {
                // The manufacturer is also copied into the static CommonHelper.strDUTname, in
                // addition to the property bag.
                CommonHelper.strDUTname = ReportInputs.Manufacturer;

                // Each DUT and tester field is written into the shared property bag one at a time.
                // A null body throws at the first access and nothing is updated. A failure partway
                // through leaves the earlier fields already applied.
                _propertyBag.UpdateProperty(PropertyItem.DUTmanufacturer, ReportInputs.Manufacturer);
                _propertyBag.UpdateProperty(PropertyItem.DUTmodel, ReportInputs.ModelNumber);
                _propertyBag.UpdateProperty(PropertyItem.DUTRemarks, ReportInputs.RemarksComments);
                _propertyBag.UpdateProperty(PropertyItem.DUT_SerialNumber, ReportInputs.SerialNumber);
                _propertyBag.UpdateProperty(PropertyItem.TesterName, ReportInputs.TestEngineer);
                _propertyBag.UpdateProperty(PropertyItem.TestLabName, ReportInputs.TestLab);
                _propertyBag.UpdateProperty(PropertyItem.TesterManager, ReportInputs.TestLabManager);
                _propertyBag.UpdateProperty(PropertyItem.TesterEmail, ReportInputs.Email);
                _propertyBag.UpdateProperty(PropertyItem.TesterPhoneNumber, ReportInputs.PhoneNumber);
                _propertyBag.UpdateProperty(PropertyItem.TestLabLocation, ReportInputs.TestLabLocation);
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, MethodBase.GetCurrentMethod().Name + " - Exception: " + Ex.Message);
            }
        }

        /// <summary>
        /// Method to set the synthetic file path for the selected test cycle
        /// </summary>
        /// <param name="savePathUrl">synthetic path url</param>
        /// <returns>success Message</returns>
        /// <response code="200">Data Captured Successfully</response> 
        [HttpPut("PutSyntheticFilePath")]
        public string PutSyntheticFilePath(SyntheticFileFeature savePathUrl)
        {
            try
            {
                string strResult = string.Empty;
                // The mode switches to ValidationTestCycle before any parsing. It is set back to
                // ProductionTestCycle only after a synthetic file has been processed. A missing
                // file, a Real test type, another test type, or an exception all leave the
                // validation mode in place.
                FWAppObj.FWHost.TestcaseOrExerciser = AppRunningMode.ValidationTestCycle;
                
                // Each of the four strings must contain a colon; see ConvertStringToEnumType. A
                // conversion failure reaches the catch, and the method returns an empty string.
                savePathUrl.channelType_BE = ConvertStringToEnumType<TestMode>(savePathUrl.channelType);
                savePathUrl.syntheticFileSource_BE = ConvertStringToEnumType<FileSource>(savePathUrl.syntheticFileSource);
                savePathUrl.syntheticFileTestType_BE = ConvertStringToEnumType<TestType>(savePathUrl.syntheticFileTestType);
                savePathUrl.testType_BE = ConvertStringToEnumType<TestCycle>(savePathUrl.testType);
                if (savePathUrl.syntheticFileTestType_BE == TestType.Synthetic)
                {
                    // Only an existing file reaches ProcessSyntheticFile, and its returned message
                    // becomes the response.
                    if(System.IO.File.Exists(savePathUrl.syntheticPathUrl))
                    {
                        strResult = ControllerHelper.C3Engine._ReportGenerationModel.ProcessSyntheticFile(savePathUrl);

                        // RESET TO: CC 2.2 (2) Running in Production Mode
                        if (FWAppObj.FWHost.TestcaseOrExerciser == AppRunningMode.ValidationTestCycle)
                            FWAppObj.FWHost.TestcaseOrExerciser = AppRunningMode.ProductionTestCycle;
                    }
                    else
                        strResult = "Folder path " + savePathUrl.syntheticPathUrl + " does not exist";
                }
                else if (savePathUrl.syntheticFileTestType_BE == TestType.Real)
                {
                    strResult = "4.15 Real Test support is not available currently";
                }

                // An empty string comes back when the test type is neither Synthetic nor Real.
                return strResult;
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, MethodBase.GetCurrentMethod().Name + " - Exception: " + Ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Method to return the project details for the GUI
        /// </summary>
        /// <returns>project and file name details</returns>
        /// <response code="200">Data Captured Successfully</response> 
        [HttpGet("GetProjectDetails")]
        public ActionResult GetProjectDetails()
        {
            try
            {
                // ReportDetails gets whatever values its constructor loads. The checks run in a
                // fixed order: project name, current run path, execution path, run details
                // non-null, then non-empty, then report file name. The first check that fails
                // returns 400 with a message and the object under "json"; if all pass, the object
                // is returned with 200.
                var reportDetails = new ReportDetails();
                if (reportDetails == null)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, MethodBase.GetCurrentMethod().Name + " - reportDetails - null");
                    return BadRequest(new { message = "Error in getting project details. Please try again.", json = reportDetails });
                }

                if (string.IsNullOrWhiteSpace(reportDetails.ProjectName))
                {
                    return BadRequest(new { message = "No project found. Please create a project before proceeding.", json = reportDetails });
                }

                if (string.IsNullOrWhiteSpace(reportDetails.ProjectExecutionCurrentRunPath))
                {
                    return BadRequest(new { message = "No execution data found. Please start execution before proceeding.", json = reportDetails });
                }

                if (string.IsNullOrWhiteSpace(reportDetails.ProjectExectionPath))
                {
                    return BadRequest(new { message = "No execution data found. Please start execution before proceeding.", json = reportDetails });
                }

                if (reportDetails.RunDetails == null)
                {
                    return BadRequest(new { message = "No execution data found. Please start execution before proceeding.", json = reportDetails });
                }

                if (reportDetails.RunDetails.Count <= 0)
                {
                    return BadRequest(new { message = "No execution data found. Please start execution before proceeding.", json = reportDetails });
                }

                if (string.IsNullOrWhiteSpace(reportDetails.ReportFileName))
                {
                    return BadRequest(new { message = "Error in getting report file name. Please try again.", json = reportDetails });
                }

                return Ok(reportDetails);
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, MethodBase.GetCurrentMethod().Name + " - Exception: " + Ex.Message);
                return StatusCode(500, "Internal server error occurred");
            }
        }

        /// <summary>
        /// Both fields are initialized for each controller instance from static holders in
        /// ControllerHelper and FWAppObj.
        /// </summary>
        private readonly PropertyBag _propertyBag = ControllerHelper.PropertyBag;
        /// <summary>
        /// Built by plain concatenation, so AppDataFolder must end with a separator. For example,
        /// "C:\Data\" gives "C:\Data\Report\".
        /// </summary>
        private readonly String _tempReportFolderPath = FWAppObj.FWHost.AppDataFolder + @"Report\";

        /// <summary>
        /// Takes the text after the first colon, trims leading spaces, and looks up the enum member
        /// whose TEST_DESCRIPTION attribute matches it. For example, "Mode: X" yields "X", and "A:
        /// B: C" yields "B". A string without a colon throws IndexOutOfRangeException, and a null
        /// string throws NullReferenceException.
        /// </summary>
        internal static TEnumType ConvertStringToEnumType<TEnumType>(string value)
        {
            string enumText = value.Split(':')[1].TrimStart();
            return EnumHelper.GetEnumBasedOnAttribute<TEnumType>(enumText, TestCaseAttributes.TEST_DESCRIPTION);
        }
    }
}
