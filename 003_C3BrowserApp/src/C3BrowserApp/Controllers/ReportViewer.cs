/*
 * Serves the JSON test-report endpoints under api/ReportViewer: browsing the report folder,
 * loading chosen report files, signing and verifying reports, and exporting merged data as PDF
 * and/or HTML. The endpoints hand their work to ControllerHelper or ReportAnalyzerService and
 * catch every exception. Each failure is logged through the host's debug logger and answered with
 * an empty or false result, or a 500 status for report generation. The report folder is the host's
 * AppDataFolder with "Report" appended, and PostJsonFilePath checks every requested path against
 * it with IsInsideFolder before loading anything. Report generation validates the request and
 * takes one timestamp, then builds one file per recognised format and returns it directly, or
 * bundles several files into a zip.
 */
using System;
using System.IO;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json.Linq;
using AppFrameWork;
using QiDataResultsModel.Models;
using Microsoft.AspNetCore.Cors;
using System.Threading.Tasks;
using QiDataResultsModel;
using System.Collections.Generic;
using C3WebApp.Helpers;
using System.IO.Compression;


namespace C3BrowserApp.Controllers
{
    /// <summary>
    /// "[controller]" resolves to the class name, so routes are api/ReportViewer/...; the
    /// "MyPolicy" CORS policy is the one registered in Startup.ConfigureServices.
    /// </summary>
    [Route("api/[controller]")]

    [EnableCors("MyPolicy")]
    [ApiController]
    public class ReportViewer : ControllerBase
    {
        /// <summary>
        /// Sends Top Level Json Report files data recursively starting from the application's report folder
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetJsonFilesTree")]
        public JsonReportViewer GetJsonFilesTree() 
        {
            try
            {
                // Plain concatenation, so AppDataFolder must already end with a separator for
                // "Report" to become a subfolder rather than part of the last folder's name.
                string _mainPath = FWAppObj.FWHost.AppDataFolder + "Report";
                return ControllerHelper.allJsonPaths_Generic(_mainPath);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,  System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + e.Message);
                // The client sees an empty tree rather than an error status, and can't tell a
                // failure from an empty folder.
                return new JsonReportViewer();
            }
        }

        /// <summary>
        /// Send multiple Json file data to buid a single merged view of the report
        /// </summary>
        /// <param name="jsonPaths"></param>
        [HttpPost("PostJsonFilePath")]
        public List<string> PostJsonFilePath([FromBody] List<string> jsonPaths)
        {
            try
            {
                string _mainPath = FWAppObj.FWHost.AppDataFolder + "Report";
                // A null list skips the check and is passed to passJsonContent as it is.
                if (jsonPaths != null)
                {
                    foreach (string jsonPath in jsonPaths)
                    {
                        // A single rejected path fails the whole request with an empty list, so
                        // none of the other files are loaded; for example "..\\other.json"
                        // resolves above the Report folder and is refused.
                        if (!IsInsideFolder(_mainPath, jsonPath))
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Path is outside the report folder: " + jsonPath);
                            return new List<string>();
                        }
                    }
                }
                 return ControllerHelper.passJsonContent(jsonPaths);
            }
            catch (Exception e)
            {
              FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + e.Message);
              return new List<string>();
            }
        }

        /// <summary>
        /// Checks that a path resolves to a location inside the given folder
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            // Null, empty or whitespace-only paths count as outside.
            if (string.IsNullOrWhiteSpace(path))
            {
                return false;
            }
            // Trailing separators are trimmed and then exactly one is added, so "...\\Report" and
            // "...\\Report\\" both become "...\\Report\\". The trailing separator stops a sibling
            // such as "...\\ReportOld\\a.json" from passing the prefix test.
            string basePath = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // Relative paths are resolved against the base and ".." segments are collapsed. An
            // absolute path makes Path.Combine return that path unchanged, so it is judged by
            // where it actually points.
            string fullPath = Path.GetFullPath(Path.Combine(basePath, path));
            // The comparison ignores case, in line with Windows file system paths.
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns a JSON object containing signed and unsigned Json report content
        /// </summary>
        /// <param name="unsignedFile">Json file fetched from File Manager</param>
        [HttpPost("PostJsonFile")]
        public TestReport PostSignJsonFile([FromBody] TestReport unsignedFile)
        {
            try
            {
                // On any exception the caller gets a new, empty TestReport instead of an error
                // status.
                return ControllerHelper.SignJSONFile(unsignedFile);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + e.Message);
                return new TestReport();
            }
        }

        /// <summary>
        /// Validates the Json file signature 
        /// </summary>
        /// <param name="signedFile">Json file containing Signed data</param>
        /// <returns>Signature verified</returns>
        [HttpPost("PostVerifyJsonSign")]
        public bool PostVerifyJsonSign([FromBody] TestReport signedFile)
        {
            try
            {
                return ControllerHelper.ValidateJSONSignature(signedFile);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + e.Message);
                // An exception during verification is reported the same way as a signature that
                // does not match.
                return false;
            }
        }

        /// <summary>
        /// Generate PDF/HTML reports for merged JSON data
        /// </summary>
        [HttpPost("GenerateReportsForMergedData")]
        public async Task<IActionResult> GenerateReportsForMergedData([FromBody] GenerateReportRequest request)
        {
            try
            {
                // HasValues is false for an empty object, so both a missing body and "{}" get a
                // 400.
                if (request?.mergedJSONData == null || !request.mergedJSONData.HasValues)
                {
                    string errorMsg = "Merged JSON data cannot be null or empty";
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - " + errorMsg);
                    return BadRequest("Failed to generate report. Merged JSON data is required.");
                }

                if (request.requiredReports == null || request.requiredReports.Length == 0)
                {
                    string errorMsg = "No report formats selected";
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - " + errorMsg);
                    return BadRequest("Failed to generate report. At least one format must be selected.");
                }

                ReportAnalyzerService reportModule = new ReportAnalyzerService();
                // Local time at one-second resolution; the single stamp names every file and the
                // zip of this request, and two requests in the same second produce identical
                // names.
                string timeStamp = DateTime.Now.ToString("yyyyMMdd_HHmmss");

                // Generate Reports
                return await GenerateReports(reportModule, request.mergedJSONData, request.requiredReports, timeStamp);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return StatusCode(500, "Failed to generate report. Try again");
            }
        }

        /// <summary>
        /// Generate Reports
        /// </summary>
        private async Task<IActionResult> GenerateReports(ReportAnalyzerService reportModule, JObject mergedJSONData, string[] formats, string timeStamp)
        {
            try
            {
                // Collects each successful output as bytes, download name and MIME type; the count
                // decides later between a single file and a zip.
                List<(byte[] reportData, string fileName, string contentType)> generatedFiles = new List<(byte[], string, string)>();

                // Iterate through formats
                foreach (string format in formats)
                {
                    // TryParse here is case-sensitive, so a string such as "pdf" or "DOCX" fails
                    // and is skipped silently rather than rejected. A numeric string such as "5"
                    // does parse, even to an undefined value, and reaches the default branch.
                    if (Enum.TryParse(format, out ReportFormat parsedFormat))
                    {
                        // Duplicate formats are not removed: ["PDF","PDF"] runs the PDF generator
                        // twice and yields two entries with the same file name, which end up in a
                        // zip.
                        switch (parsedFormat)
                        {
                            case ReportFormat.PDF:
                                byte[] pdfBytes = reportModule.GenerateJsonPDF_Report(mergedJSONData);
                                // A failed PDF aborts the whole request with a 400, discarding any
                                // formats already generated.
                                if (pdfBytes != null && pdfBytes.Length > 0)
                                {
                                    generatedFiles.Add((pdfBytes, $"TestReport_{timeStamp}.pdf", "application/pdf"));
                                }
                                else
                                {
                                    string errorMsg = "Failed to generate PDF report - PDF bytes are null or empty";
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - " + errorMsg);
                                    return BadRequest("Failed to generate PDF report. Try again");
                                }
                                break;

                            case ReportFormat.HTML:
                                // The HTML generator also receives the timestamp, unlike the PDF
                                // one.
                                byte[] htmlBytes = reportModule.GenerateJsonHTML_Report(mergedJSONData, timeStamp);
                                if (htmlBytes != null && htmlBytes.Length > 0)
                                {
                                    generatedFiles.Add((htmlBytes, $"TestReport_{timeStamp}.html", "text/html"));
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} - HTML report generated successfully. Size: {htmlBytes.Length} bytes");
                                }
                                else
                                {
                                    string errorMsg = "Failed to generate HTML report - HTML bytes are null or empty";
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - " + errorMsg);
                                    return BadRequest("Failed to generate HTML report. Try again");
                                }
                                break;

                            // Reached only for strings that parsed to a ReportFormat value with no
                            // case here.
                            default:
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Unsupported format: " + format);
                                return BadRequest($"Unsupported format: {format}. Supported formats are 'PDF' and 'HTML'.");
                        }
                    }
                }

                // Happens when no format string parsed, for example ["pdf","html"].
                if (generatedFiles.Count == 0)
                {
                    return BadRequest("Failed to generate any reports. Try again");
                }

                // Single format - Return file directly
                if (generatedFiles.Count == 1)
                {
                    // File() sets the download name, so the browser saves it as
                    // TestReport_<stamp>.pdf or .html.
                    var file = generatedFiles[0];
                    return File(file.reportData, file.contentType, file.fileName);
                }

                // Multiple formats - Create and return zipped archive
                byte[] zipBytes = CreateZipArchive(generatedFiles);
                // The zip name uses the plural "TestReports_" to tell it apart from single-file
                // downloads.
                return File(zipBytes, "application/zip", $"TestReports_{timeStamp}.zip");
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return StatusCode(500, "Failed to generate report. Try again");
            }
        }


        /// <summary>
        /// Generate Zip Archive
        /// </summary>
        private byte[] CreateZipArchive(List<(byte[] reportData, string fileName, string contentType)> files)
        {
            try
            {
                using (var memoryStream = new MemoryStream())
                {
                    // leaveOpen is true so the MemoryStream survives the archive's disposal. The
                    // archive writes its central directory only when disposed, which is why
                    // ToArray is called after the inner using block closes.
                    using (var archive = new ZipArchive(memoryStream, ZipArchiveMode.Create, true))
                    {
                        foreach (var file in files)
                        {
                            // Entries use the default compression level and are named by fileName
                            // alone, with no folder structure.
                            var entry = archive.CreateEntry(file.fileName);
                            using (var entryStream = entry.Open())
                            {
                                entryStream.Write(file.reportData, 0, file.reportData.Length);
                            }
                        }
                    }
                    return memoryStream.ToArray();
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return null;
            }
        }
    }
}
