/*
 * Turns one JSON test report into a PDF or an HTML document held in memory as bytes. Both public
 * entry points first pass the JObject through ValidateAndDeserializeJson and stop with null if no
 * TestReport comes back. The PDF path creates a ReportModule_PDF writer and a pdfInfoClass,
 * appends sections in a fixed order, then hands both objects to GeneratePdfBytes. The pdfInfoClass
 * carries the result counts that the overview step writes into it. The HTML path fills a
 * ReportHtml writer with tables, adding two more for PRx devices, and encodes the markup as UTF-8.
 * Most helpers catch and log their own exceptions and fall back to empty values, so one faulty
 * part is usually skipped rather than ending the report.
 */
using AppFrameWork;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Windows.Forms.VisualStyles;

namespace QiDataResultsModel
{
    /// <summary>
    /// Keeps no report state between calls apart from the logger reference. Each public call
    /// deserializes its own TestReport and builds a fresh writer, so repeated calls on one instance
    /// do not see each other's data.
    /// </summary>
    public class ReportAnalyzerService
    {
        /// <summary>
        /// Host taken from FWAppObj.FWHost when the service is constructed. Every catch block and
        /// status message in this class writes to the debug logger through it.
        /// </summary>
        Host HostRef = FWAppObj.FWHost;

        /// <summary>
        /// Generates a PDF report from JSON data and returns it as a byte array
        /// </summary>
        /// <param name="jsonContent">JSON object containing test report data</param>
        /// <returns>PDF document as byte array, or null if generation fails</returns>
        public byte[] GenerateJsonPDF_Report(JObject jsonContent)
        {
            // Outer guard for the whole PDF run. Anything that escapes a section method lands in
            // the catch below, which logs the exception object and returns null. Callers therefore
            // get either the rendered bytes or null.
            try
            {
                // Validate and deserialize JSON
                TestReport testReport = ValidateAndDeserializeJson(jsonContent);
                // A null TestReport means the input was null or could not be deserialized.
                // ValidateAndDeserializeJson has already logged the reason, so nothing more is
                // logged here.
                if (testReport == null)
                    return null;

                // Initialize PDF writer
                var (objPdfWriter,pdfInfoClass) = InitializePdfWriter();

                // Add PDF title
                AddPdfTitle(objPdfWriter);

                // Add all sections of the report
                AddTestSessionInformation(objPdfWriter, testReport);
                // AddTestFacilityInformation has no catch of its own, unlike the neighbouring
                // section methods. An exception raised while it writes its rows reaches the outer
                // catch, so the whole call returns null instead of skipping just that block.
                AddTestFacilityInformation(objPdfWriter, testReport);
                AddSpecificationsSection(objPdfWriter, testReport);
                // This step has to come before GeneratePdfBytes. Through ExtractOverviewInfo it
                // stores the four status counts, their total and the isPieResultReq flag on
                // pdfInfoClass, and that object is what is later passed to GenerateReportAsBytes.
                AddOverviewSection(objPdfWriter, testReport, pdfInfoClass);
                // The device section opens a new page itself, and the NOTAL section after it opens
                // another. The session, facility, specification and overview blocks therefore
                // follow the title before the first of those page breaks.
                AddDeviceUnderTestSection(objPdfWriter, testReport);
                AddNotalsSection(objPdfWriter, testReport);
                AddTestEquipmentSection(objPdfWriter, testReport);
                // The results summary is written last and always emits four tables, one per result
                // group, even when a group is empty.
                AddTestResultsSummary(objPdfWriter, testReport);

                // Generate PDF as byte array
                return GeneratePdfBytes(objPdfWriter, pdfInfoClass);
            }
            catch (Exception ex)
            {
                // Logged at the print level together with the exception object, so the stack trace
                // is kept, not only the message.
                HostRef.WriteToDebugLogger(DebugModeType.DebugMode_Print, MethodBase.GetCurrentMethod().Name + " - " + "An exception occurred while generating the PDF report.",ex);
                return null;
            }
        }
        /// <summary>
        /// Converts the JObject back to JSON text and lets Newtonsoft's DeserializeObject bind it
        /// to a TestReport. It returns null in three logged cases: null input, a null result from
        /// the deserializer, or an exception during conversion. Both GenerateJsonPDF_Report and
        /// GenerateJsonHTML_Report rely on this contract and stop as soon as they see null.
        /// </summary>
        private TestReport ValidateAndDeserializeJson(JObject jsonContent)
        {
            // A null JObject is logged at the print level and ends deserialization before any
            // conversion is tried.
            if (jsonContent == null)
            {
                HostRef.WriteToDebugLogger(DebugModeType.DebugMode_Print, MethodBase.GetCurrentMethod().Name + " - " +"JSON file not found");
                return null;
            }

            try
            {
                // ToString writes the JObject as indented JSON text. The indentation has no effect
                // on the values DeserializeObject reads back.
                var jsonData = jsonContent.ToString();
                var testReport = JsonConvert.DeserializeObject<TestReport>(jsonData);

                // Guards against the deserializer yielding null rather than throwing; the method
                // then returns null just as it does for a null input.
                if (testReport == null)
                {
                    HostRef.WriteToDebugLogger(DebugModeType.DebugMode_Print, MethodBase.GetCurrentMethod().Name + " - " +"Failed to deserialize JSON data");
                    return null;
                }

                return testReport;
            }
            catch (Exception ex)
            {
                // Binding failures end here, for example a JSON value whose type cannot be
                // converted to the TestReport property it maps to. Only the exception message is
                // logged, at Error level.
                HostRef.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - " +$"Exception during deserialization: {ex.Message}");
                return null;
            }
        }
        /// <summary>
        /// Builds the two objects the PDF path threads through every later step: a portrait
        /// ReportModule_PDF with fixed font sizes and header and footer details, and an empty
        /// pdfInfoClass that ExtractOverviewInfo fills later. On any exception it logs the message
        /// and returns a pair of nulls.
        /// </summary>
        private (ReportModule_PDF pdfWriter, pdfInfoClass pdfInfo) InitializePdfWriter()
        {
            try
            {
                pdfInfoClass pdfInfoClass = new pdfInfoClass();
                ReportModule_PDF objPdfWriter = new ReportModule_PDF(HostRef, Orientation.Portrait);

                // Set font sizes
                objPdfWriter.SetTextFontSize(8);
                objPdfWriter.SetTableHeaderFontSize(15);
                objPdfWriter.SetTitleFontSize(15);
                objPdfWriter.SetSubTitleFontSize(12);

                // Configure header
                HeaderInfo _headerInfo = new HeaderInfo(FWAppObj.FWHost.AppDisplayName, true);
                // The logo is looked for as AppLogo.png next to the executing assembly. If the
                // location has no parent directory, the null-conditional gives null, concatenation
                // treats it as empty, and the path becomes just \AppLogo.png.
                _headerInfo.ImagePathLeft = Directory.GetParent(Assembly.GetExecutingAssembly().Location)?.ToString() + "\\AppLogo.png";
                // The footer names the application from StaticHelpers.AppName and takes the
                // version from the host's SWVersion property.
                _headerInfo.FooterText = "This report is generated using " + StaticHelpers.AppName + " ( Version: " + FWAppObj.FWHost.SWVersion + ")";
                // The header timestamp is taken when the writer is created. It joins the current
                // culture's long date and long time strings with " : ", so its wording follows the
                // machine's regional settings.
                _headerInfo.Date = DateTime.Now.ToLongDateString() + " : " + DateTime.Now.ToLongTimeString();
                objPdfWriter.AddHeaderInfo(_headerInfo);

                // Tuple order must match the deconstruction in GenerateJsonPDF_Report, which takes
                // the writer first and the pdfInfoClass second.
                return (objPdfWriter, pdfInfoClass);
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - Exception: {ex.Message}");
                return (null, null);
            }
        }

        /// <summary>
        /// Writes the host display name as a centred, bold, single-underlined 17-point heading
        /// between two blank lines. It passes its own ParagraphFormat to Add_SubTitle, so this
        /// heading is larger than the 12-point subtitle size set in InitializePdfWriter.
        /// </summary>
        private void AddPdfTitle(ReportModule_PDF objPdfWriter)
        {
            try
            {
                // Create title paragraph format
                ParagraphFormat paraFormat = new ParagraphFormat();
                paraFormat.Font.Underline = Underline.Single;
                paraFormat.Font.Bold = true;
                paraFormat.Font.Size = 17;
                paraFormat.Alignment = ParagraphAlignment.Center;

                objPdfWriter.AddEmptyLine();
                objPdfWriter.Add_SubTitle(FWAppObj.FWHost.AppDisplayName, paraFormat);
                objPdfWriter.AddEmptyLine();
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - Exception: {ex.Message}");
            }
        }

        /// <summary>
        /// Gets the session values from ExtractTestSessionInfo and writes them as black label and
        /// value rows under one subtitle. The trailing blank line separates this block from the
        /// facility block that follows.
        /// </summary>
        private void AddTestSessionInformation(ReportModule_PDF objPdfWriter, TestReport testReport)
        {
            try
            {
                objPdfWriter.Add_SubTitle("Test session information");

                // Extract test session data
                var (projectName, testSessionId, reportDate, playlist, executedBy, randomizationSeed, optimalPositionReq) =
                    ExtractTestSessionInfo(testReport);

                // Add parameter-value pairs to PDF
                objPdfWriter.Add_ParameterValuePair("PROJECT NAME", projectName, Colors.Black);
                objPdfWriter.Add_ParameterValuePair("TEST SESSION ID", testSessionId, Colors.Black);
                objPdfWriter.Add_ParameterValuePair("REPORT GENERATION DATE", reportDate, Colors.Black);
                objPdfWriter.Add_ParameterValuePair("PLAYLIST", playlist, Colors.Black);
                objPdfWriter.Add_ParameterValuePair("RANDOMIZATION SEED", randomizationSeed, Colors.Black);
                objPdfWriter.Add_ParameterValuePair("OPTIMAL POSITION REQUIREMENT", optimalPositionReq,
                    Colors.Black);

                objPdfWriter.AddEmptyLine();
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - Exception: {ex.Message}");
            }
        }

        /// <summary>
        /// Reads the project ID, the report sequence and the creation time from
        /// TestExecutionDetails, turning nulls into empty strings; if TestExecutionDetails is
        /// absent all three stay empty. The report date then falls back to today's date when it is
        /// still null or empty, so the date row is never blank.
        /// </summary>
        private (string projectName, string testSessionId, string reportDate, string playlist,
            string executedBy, string randomizationSeed, string optimalPositionReq)
            ExtractTestSessionInfo(TestReport testReport)
        {
            try
            {
                string projectName = "";
                string testSessionId = "";
                string reportDate = "";
                string executedBy = "";

                // Without TestExecutionDetails only the date fallback below puts a value into this
                // tuple.
                if (testReport.TestExecutionDetails != null)
                {
                    projectName = testReport.TestExecutionDetails.ProjectId ?? "";
                    testSessionId = testReport.TestExecutionDetails.ReportSequence.ToString() ?? "";
                    reportDate = testReport.TestExecutionDetails.CreationTime ?? "";
                }

                // Set default test parameters
                string playlist = "";
                string randomizationSeed = "";
                string optimalPositionReq = "";

                // A non-empty CreationTime is shown exactly as the JSON gave it. A null or empty
                // one is replaced by today's date in four-digit year, month, day order joined by
                // hyphens.
                if (string.IsNullOrEmpty(reportDate))
                {
                    reportDate = DateTime.Now.ToString("yyyy-MM-dd");
                }

                return (projectName, testSessionId, reportDate, playlist, executedBy, randomizationSeed,
                    optimalPositionReq);
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - Exception: {ex.Message}");
                // Fallback if anything above throws: the date is again today's date in the same
                // format, the playlist slot gets a fixed label, and every other field is empty.
                return ("", "", DateTime.Now.ToString("yyyy-MM-dd"), "Compliance Testing", "", "", "");
            }
        }

        /// <summary>
        /// Writes the laboratory and operator block from ExtractTestFacilityInfo in a fixed row
        /// order. Values missing from the JSON appear as empty cells; their rows are still printed.
        /// </summary>
        private void AddTestFacilityInformation(ReportModule_PDF objPdfWriter, TestReport testReport)
        {
            objPdfWriter.Add_SubTitle("Test facility & operator");

            // Extract test facility data
            var (labName, labLocation, labManager, testEngineer, phoneNumber, email, notes) =
                ExtractTestFacilityInfo(testReport);

            // Add parameter-value pairs
            objPdfWriter.Add_ParameterValuePair("LABORATORY NAME", labName, Colors.Black);
            objPdfWriter.Add_ParameterValuePair("LABORATORY LOCATION", labLocation, Colors.Black);
            objPdfWriter.Add_ParameterValuePair("LABORATORY MANAGER", labManager, Colors.Black);
            objPdfWriter.Add_ParameterValuePair("TEST ENGINEER", testEngineer, Colors.Black);
            objPdfWriter.Add_ParameterValuePair("PHONE NUMBER", phoneNumber, Colors.Black);
            objPdfWriter.Add_ParameterValuePair("E-MAIL", email, Colors.Black);
            objPdfWriter.Add_ParameterValuePair("NOTES", notes, Colors.Black);

            objPdfWriter.AddEmptyLine();
        }

        /// <summary>
        /// Maps TestLab onto the tuple. The JSON's Remarks feeds the notes slot and EMail feeds the
        /// email slot. Each null field becomes an empty string, and a missing TestLab leaves every
        /// field empty. Any exception yields seven empty strings.
        /// </summary>
        private (string labName, string labLocation, string labManager, string testEngineer,
            string phoneNumber, string email, string notes)
            ExtractTestFacilityInfo(TestReport testReport)
        {
            try
            {
                string labName = "";
                string labLocation = "";
                string labManager = "";
                string testEngineer = "";
                string email = "";
                string notes = "";

                if (testReport.TestLab != null)
                {
                    labName = testReport.TestLab.LabName ?? "";
                    labLocation = testReport.TestLab.LabLocation ?? "";
                    labManager = testReport.TestLab.LabManager ?? "";
                    testEngineer = testReport.TestLab.TestEngineer ?? "";
                    email = testReport.TestLab.EMail ?? "";
                    notes = testReport.TestLab.Remarks ?? "";
                }

                string phoneNumber = "";

                return (labName, labLocation, labManager, testEngineer, phoneNumber, email, notes);
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - Exception: {ex.Message}");
                return ("", "", "", "", "", "", "");
            }
        }

        /// <summary>
        /// Prints DutInfo.SpecificationSupported as a single row. A missing DutInfo or a null value
        /// gives an empty cell.
        /// </summary>
        private void AddSpecificationsSection(ReportModule_PDF objPdfWriter, TestReport testReport)
        {
            try
            {
                objPdfWriter.Add_SubTitle("Specifications tested");

                // Extract specification information
                string specification = "";

                if (testReport.DutInfo != null)
                {
                    specification = testReport.DutInfo.SpecificationSupported ?? "";
                }

                objPdfWriter.Add_ParameterValuePair("SPECIFICATION", specification, Colors.Black);
           
                objPdfWriter.AddEmptyLine();
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - Exception: {ex.Message}");
            }
        }


        /// <summary>
        /// Prints the start time, the test count and four percentages from ExtractOverviewInfo.
        /// Deconstruction is positional, so startTime and endTime receive the first two tuple
        /// elements, which ExtractOverviewInfo names computeTime and state.
        /// </summary>
        private void AddOverviewSection(ReportModule_PDF objPdfWriter, TestReport testReport, pdfInfoClass pdfInfoClass)
        {
            try
            {
                objPdfWriter.Add_SubTitle("Overview");

                // Extract overview data directly from TestExecutionDetails
                var (startTime, endTime, totalTests, passRate, failRate, inconclusiveRate, notRunRate) =
                    ExtractOverviewInfo(testReport, pdfInfoClass);

                // Add parameter-value pairs
                objPdfWriter.Add_ParameterValuePair("STARTED", startTime, Colors.Black);
                objPdfWriter.Add_ParameterValuePair("FINISHED", endTime, Colors.Black);
                objPdfWriter.Add_ParameterValuePair("TOTAL NUMBER OF TESTS", totalTests.ToString(), Colors.Black);
                // The custom pattern 00.00 pads the whole part to at least two digits and keeps
                // two decimals: 75 prints as 75.00, 5.5 as 05.50, 0 as 00.00, and 100 stays
                // 100.00.
                objPdfWriter.Add_ParameterValuePair("PASSED", passRate.ToString("00.00") + "%", Colors.Black);
                objPdfWriter.Add_ParameterValuePair("FAILED", failRate.ToString("00.00") + "%", Colors.Black);
                objPdfWriter.Add_ParameterValuePair("INCONCLUSIVE", inconclusiveRate.ToString("00.00") + "%", Colors.Black);
                objPdfWriter.Add_ParameterValuePair("NOT RUN", notRunRate.ToString("00.00") + "%", Colors.Black);

                objPdfWriter.AddEmptyLine();
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - Exception: {ex.Message}");
            }
        }

        /// <summary>
        /// Takes the total as the sum of the four status counts in TestExecutionDetails, not the
        /// length of TestingScope, and each rate as its count over that total times 100. It also
        /// copies the raw counts into pdfInfoClass for the chart. Example: passed 3, failed 1,
        /// inconclusive 0 and not run 0 give a total of 4 and rates of 75, 25, 0 and 0. Any
        /// exception returns empty strings and zeros.
        /// </summary>
        private (string computeTime, string state, int totalTests, double passRate, double failRate,
            double inconclusiveRate, double notRunRate) ExtractOverviewInfo(TestReport testReport,
            pdfInfoClass pdfInfoClass)
        {
            try
            {
                string computeTime = "";
                
                string state = "";
                int totalTests = 0;
                double passRate = 0, failRate = 0, inconclusiveRate = 0, notRunRate = 0;

                if (testReport.TestExecutionDetails != null)
                {
                    // Extract pass, fail, inconclusive, not run counts
                    int passed = testReport.TestExecutionDetails.Passed;
                    int failed = testReport.TestExecutionDetails.Failed;
                    int inconclusive = testReport.TestExecutionDetails.Inconclusive;
                    int notRun = testReport.TestExecutionDetails.NotRun;

                    // Calculate total tests
                    totalTests = passed + failed + inconclusive + notRun;

                    // Calculate percentages
                    if (totalTests > 0)
                    {
                        // Casting to double before dividing avoids integer division: 1 / 4 as ints
                        // is 0, while 1.0 / 4 * 100 is 25. The enclosing totalTests > 0 check
                        // keeps 0 / 0 from turning into NaN, so an empty run shows 00.00 for every
                        // rate.
                        passRate = (double)passed / totalTests * 100;
                        failRate = (double)failed / totalTests * 100;
                        inconclusiveRate = (double)inconclusive / totalTests * 100;
                        notRunRate = (double)notRun / totalTests * 100;
                    }

                    // Set up pie chart data in pdfInfoClass
                    pdfInfoClass.passCount = passed;
                    pdfInfoClass.failCount = failed;
                    pdfInfoClass.inconclusiveCount = inconclusive;
                    pdfInfoClass.notRunCount = notRun;
                    // The JSON supplies no status beyond these four, so otherCount is set to zero
                    // explicitly.
                    pdfInfoClass.otherCount = 0;
                    pdfInfoClass.totalTests = totalTests;
                    // The chart flag is set only when at least one test was counted. With no
                    // TestExecutionDetails none of these assignments runs, and pdfInfoClass keeps
                    // the values it had when it was created.
                    pdfInfoClass.isPieResultReq = totalTests > 0;

                    // Set report start time from TestExecutionDetails
                    computeTime = testReport.TestExecutionDetails.CreationTime ?? "";
                }

                return (computeTime, state, totalTests, passRate, failRate, inconclusiveRate,
                    notRunRate);
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - Exception: {ex.Message}");
                return ("", "", 0, 0, 0, 0, 0);
            }
        }
        /// <summary>
        /// Starts a fresh page, writes the rows common to both device roles, then adds role rows
        /// chosen by an exact, case-sensitive match of DutInfo.DutType against PTx or PRx. Any
        /// other DutType value gets only the common rows and no trailing blank line.
        /// </summary>
        private void AddDeviceUnderTestSection(ReportModule_PDF objPdfWriter, TestReport testReport)
        {
            try
            {
                objPdfWriter.StartNewPage();
                objPdfWriter.AddEmptyLine();
                objPdfWriter.Add_SubTitle("Details on Device Under Test");

                // Extract common DUT information
                var dutInfo = ExtractDeviceUnderTestInfo(testReport);

                // Add common parameter-value pairs
                objPdfWriter.Add_ParameterValuePair("BRAND", dutInfo.brand, Colors.Black);
                objPdfWriter.Add_ParameterValuePair("PRODUCT NAME", dutInfo.model, Colors.Black);
                objPdfWriter.Add_ParameterValuePair("MANUFACTURER PART NUMBER", dutInfo.partNumber, Colors.Black);
                objPdfWriter.Add_ParameterValuePair("QI ID", dutInfo.qiId, Colors.Black);
                objPdfWriter.Add_ParameterValuePair("SERIAL NUMBER", dutInfo.serialNumber, Colors.Black);
                objPdfWriter.Add_ParameterValuePair("MEMBER CODE", dutInfo.memberCode, Colors.Black);
                objPdfWriter.Add_ParameterValuePair("DUT TYPE", testReport.DutInfo.DutType, Colors.Black);
                objPdfWriter.Add_ParameterValuePair("POWER PROFILE", dutInfo.powerProfile, Colors.Black);

                // Add role-specific fields
                if (testReport.DutInfo.DutType == "PTx")
                {
                    // The dutInfo tuple is passed on so that the PTx rows reuse the Yes or No text
                    // and the load power string already built in ExtractDeviceUnderTestInfo.
                    AddPTxSpecificFields(objPdfWriter, dutInfo, testReport);
                    objPdfWriter.AddEmptyLine();
                }
                else if (testReport.DutInfo.DutType == "PRx")
                {
                    AddPRxSpecificFields(objPdfWriter, dutInfo, testReport);
                    objPdfWriter.AddEmptyLine();
                }
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - Exception: {ex.Message}");
            }
        }
        /// <summary>
        /// Lists each distinct applied NOTAL from ExtractAppliedNotals as a row marked Included. A
        /// list whose only entry is NONE, in any letter case, prints nothing after the page break.
        /// In a longer list, NONE entries are skipped and the rest are printed. An empty list gets
        /// only a blank line.
        /// </summary>
        private void AddNotalsSection(ReportModule_PDF objPdfWriter, TestReport testReport)
        {
            try
            {
                // Begin VALMEDEX's section
                string[] valmedexValues = ExtractAppliedNotals(testReport);
                
                // The VALMEDEX part always starts on a new page, even when there is nothing to list.
                objPdfWriter.StartNewPage();

                if (valmedexValues != null && valmedexValues.Length > 0)
                {
                    // Example: [none] counts as a single NONE and prints nothing; [NONE, X] is
                    // not, so the loop skips NONE and prints a row for X.
                    bool isSingleNone =
                        valmedexValues.Length == 1 && valmedexValues[0].Equals("NONE", StringComparison.OrdinalIgnoreCase);

                    if (!isSingleNone)
                    {
                        foreach (string valmedex in valmedexValues)
                        {
                            // The NONE check ignores case, so None and none are skipped as well.
                            if (!valmedex.Equals("NONE", StringComparison.OrdinalIgnoreCase))
                            {
                                objPdfWriter.Add_SubTitle("VALMEDEX's (Notice to all Labs)");
                                objPdfWriter.Add_ParameterValuePair(valmedex, "Included", Colors.Black);
                            }
                        }
                    }
                }
                else
                {
                    objPdfWriter.AddEmptyLine();
                }
            }
            catch (Exception)
            {
                // Only a fixed message is logged here; the exception's own details are not passed
                // to the logger.
                HostRef.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - Exception in adding VALMEDEX section");
            }
        }

        /// <summary>
        /// Flattens AppliedNOTALs across every TestingScope entry, dropping null entries, null
        /// lists and blank strings, then removes duplicates using the default string comparer,
        /// which is case-sensitive. Example: the lists [A, B] and [A, " ", null] give [A, B]. A
        /// null report or null TestingScope gives an empty array through the ?? fallback, and the
        /// catch also returns an empty array, never null.
        /// </summary>
        private string[] ExtractAppliedNotals(TestReport testReport)
        {
            try
            {
                return testReport?.TestingScope?
                       .Where(t => t?.AppliedNOTALs != null)
                       .SelectMany(t => t.AppliedNOTALs)
                       .Where(n => !string.IsNullOrWhiteSpace(n))
                       .Distinct()
                       .ToArray()
                   ?? Array.Empty<string>();
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.Error,
                    MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);

                return Array.Empty<string>();
            }
        }

        /// <summary>
        /// Collects DutInfo values as strings for the PDF device rows. The shared fields are copied
        /// with null turned into an empty string. The four role fields are filled only for PTx or
        /// PRx, and PRx leaves ptxDesign and potentialLoadPower empty. Boolean flags become Yes or
        /// No through GetYesNoString. Any exception yields eleven empty strings.
        /// </summary>
        private (string brand, string model, string partNumber, string qiId, string serialNumber, string memberCode,
            string powerProfile, string wpidSupport, string ptxDesign, string potentialLoadPower,
            string authenticationSupport)
            ExtractDeviceUnderTestInfo(TestReport testReport)
        {
            try
            {
                string brand = "";
                string model = "";
                string partNumber = "";
                string qiId = "";
                string serialNumber = "";
                string memberCode = "";
                string powerProfile = "";
                string wpidSupport = "";
                string ptxDesign = "";
                string potentialLoadPower = "";
                string authenticationSupport = "";

                if (testReport.DutInfo != null)
                {
                    brand = testReport.DutInfo.BrandName ?? "";
                    model = testReport.DutInfo.ProductName ?? "";
                    partNumber = testReport.DutInfo.PartNumber ?? "";
                    qiId = testReport.DutInfo.QiId ?? "";
                    serialNumber = testReport.DutInfo.SerialNumber ?? "";
                    memberCode = testReport.DutInfo.MemberCode ?? "";
                    powerProfile = testReport.DutInfo.PowerProfile ?? "";
                    

                    // Role detection uses exact, case-sensitive equality, so a DutType of ptx or
                    // PTX matches neither branch and the four role fields stay empty.
                    if (testReport.DutInfo.DutType == "PTx")
                    {
                        wpidSupport = GetYesNoString(testReport.DutInfo.PTx.WPIDSupport);
                        ptxDesign = testReport.DutInfo.PTx.PTxDesign ?? "";
                        // Stored without a unit; AddPTxSpecificFields appends W when it prints the
                        // value.
                        potentialLoadPower = testReport.DutInfo.PTx.PotentialLoadPower.ToString();
                        authenticationSupport = GetYesNoString(testReport.DutInfo.PTx.AuthenticationSupport);
                    }
                    else if (testReport.DutInfo.DutType == "PRx")
                    {
                        wpidSupport = GetYesNoString(testReport.DutInfo.PRx.WPIDSupport);
                        authenticationSupport = GetYesNoString(testReport.DutInfo.PRx.AuthenticationSupport);
                    }
                }
                return (brand, model, partNumber, qiId, serialNumber, memberCode, powerProfile,
                    wpidSupport, ptxDesign, potentialLoadPower, authenticationSupport);
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - Exception: {ex.Message}");
                return ("", "", "", "", "", "", "", "", "", "", "");
            }
        }

        /// <summary>
        /// Writes the transmitter-only rows after the common ones. It checks DutInfo.PTx itself, so
        /// a PTx report without a PTx object adds nothing here. Lists are joined by JoinList, flags
        /// go through GetYesNoString, and only the first power row gets a unit: a potential load
        /// power of 15 prints as 15W, while the extended protocol value prints bare.
        /// </summary>
        private void AddPTxSpecificFields(ReportModule_PDF objPdfWriter,
            (string brand, string model, string partNumber, string qiId, string serialNumber, string memberCode,
            string powerProfile, string wpidSupport, string ptxDesign, string potentialLoadPower,
            string authenticationSupport)
            dutInfo,TestReport testReport)
        {
            try
            {
                // The null-conditional means a missing DutInfo also skips the block instead of
                // throwing.
                if (testReport.DutInfo?.PTx != null)
                {
                    objPdfWriter.Add_ParameterValuePair("POTENTIAL LOAD POWER", dutInfo.potentialLoadPower + "W", Colors.Black);
                    objPdfWriter.Add_ParameterValuePair("PTX DESIGN", dutInfo.ptxDesign, Colors.Black);
                    objPdfWriter.Add_ParameterValuePair("USB POWER SUPPLY", GetYesNoString(testReport.DutInfo.PTx.USBPowerSupplySupport), Colors.Black);
                    objPdfWriter.Add_ParameterValuePair("NFC TAG PROTECTION", GetYesNoString(testReport.DutInfo.PTx.NFCTagProtectionSupport), Colors.Black);
                    objPdfWriter.Add_ParameterValuePair("SUPPORTED OPTIONAL GRQ REQUESTS", JoinList(testReport.DutInfo.PTx.SupportedOptionalGRQRequests), Colors.Black);
                    objPdfWriter.Add_ParameterValuePair("AUTHENTICATION", dutInfo.authenticationSupport, Colors.Black);
                    objPdfWriter.Add_ParameterValuePair("WPID", dutInfo.wpidSupport, Colors.Black);
                    objPdfWriter.Add_ParameterValuePair("SUPPORTED OPTIONAL PROTOCOLS", JoinList(testReport.DutInfo.PTx.SupportedOptionalProtocols), Colors.Black);
                    objPdfWriter.Add_ParameterValuePair("POTENTIAL LOAD POWER IN EXTENDED PROTOCOL", testReport.DutInfo.PTx.PotentialLoadPowerEP.ToString(), Colors.Black);
                    objPdfWriter.Add_ParameterValuePair("UNPOPULATED SLOT NUMBERS", JoinList(testReport.DutInfo.PTx.UnpopulatedSlotNumbers), Colors.Black);
                    objPdfWriter.Add_ParameterValuePair("SUPPORTED PRX PROP DATA PACKETS", JoinList(testReport.DutInfo.PTx.SupportedPRxPROPDataPackets), Colors.Black);
                    objPdfWriter.Add_ParameterValuePair("SUPPORTED PTX PROP DATA PACKETS", JoinList(testReport.DutInfo.PTx.SupportedPTxPROPDataPackets), Colors.Black);
                    objPdfWriter.Add_ParameterValuePair("SUPPORTED SRQ PROP DATA PACKETS", JoinList(testReport.DutInfo.PTx.SupportedSRQPROPDataPackets), Colors.Black);
                    objPdfWriter.Add_ParameterValuePair("SUPPORTED ADC PROP DATA PACKETS", JoinList(testReport.DutInfo.PTx.SupportedADCPROPDataPackets), Colors.Black);
                    objPdfWriter.Add_ParameterValuePair("SUPPORTED OPTIONAL GET REQUESTS", JoinList(testReport.DutInfo.PTx.SupportedOptionalGetRequests), Colors.Black);
                    objPdfWriter.Add_ParameterValuePair("PTX-INITIATED CLOAK", GetYesNoString(testReport.DutInfo.PTx.PTxInitiatedCloakSupport), Colors.Black);
                    objPdfWriter.Add_ParameterValuePair("UNIQUE IDENTIFIER", GetYesNoString(testReport.DutInfo.PTx.UniqueIdentifierSupport), Colors.Black);
                    objPdfWriter.Add_ParameterValuePair("INCREASED COVER THICKNESS", GetYesNoString(testReport.DutInfo.PTx.IncreasedCoverThickness), Colors.Black);
                    // SupportedPowerModes is a single string. Joining a one-element array returns
                    // that string unchanged, and string.Join writes a null element as empty, so a
                    // null value prints as an empty cell.
                    objPdfWriter.Add_ParameterValuePair("SUPPORTED POWER MODES", string.Join(", ", new string[] { testReport.DutInfo.PTx.SupportedPowerModes }), Colors.Black);
                    objPdfWriter.Add_ParameterValuePair("128 HPM DIGITAL PING", GetYesNoString(testReport.DutInfo.PTx._128HPMDigitalPingSupport), Colors.Black);
                    objPdfWriter.Add_ParameterValuePair("5V INPUT VOLTAGE", GetYesNoString(testReport.DutInfo.PTx._5VoltInputVoltageSupport), Colors.Black);
                    objPdfWriter.Add_ParameterValuePair("9V INPUT VOLTAGE", GetYesNoString(testReport.DutInfo.PTx._9VoltInputVoltageSupport), Colors.Black);
                    objPdfWriter.Add_ParameterValuePair("DPLOSS CALIBRATION", GetYesNoString(testReport.DutInfo.PTx.DPLOSSCalibrationSupport), Colors.Black);
                    objPdfWriter.Add_ParameterValuePair("MULTIPLE TX PTX", "No", Colors.Black);
                }
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - Exception: {ex.Message}");
            }
        }

        /// <summary>
        /// Prints the tester block from ExtractTestEquipmentInfo as black label and value rows,
        /// followed by a blank line.
        /// </summary>
        private void AddTestEquipmentSection(ReportModule_PDF objPdfWriter, TestReport testReport)
        {
            try
            {
                objPdfWriter.Add_SubTitle("Test Equipment");

                // Extract test equipment info
                var equipmentInfo = ExtractTestEquipmentInfo(testReport);

                // Add parameter-value pairs
                objPdfWriter.Add_ParameterValuePair("BRAND", equipmentInfo.brand, Colors.Black);
                objPdfWriter.Add_ParameterValuePair("MODEL", equipmentInfo.model, Colors.Black);
                objPdfWriter.Add_ParameterValuePair("SOFTWARE VERSION", equipmentInfo.softwareVersion, Colors.Black);
                objPdfWriter.Add_ParameterValuePair("FIRMWARE VERSION", equipmentInfo.firmwareVersion, Colors.Black);
                objPdfWriter.Add_ParameterValuePair("HARDWARE VERSION", equipmentInfo.hardwareVersion, Colors.Black);
                objPdfWriter.Add_ParameterValuePair("SERIAL NUMBER", equipmentInfo.serialNumber, Colors.Black);
                objPdfWriter.Add_ParameterValuePair("CALIBRATION DATE", equipmentInfo.calibrationDate, Colors.Black);
                objPdfWriter.Add_ParameterValuePair("CALIBRATION EXPIRATION DATE", equipmentInfo.expirationDate, Colors.Black);

                objPdfWriter.AddEmptyLine();
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - Exception: {ex.Message}");
            }
        }

        /// <summary>
        /// Reads the test tool's identity from TestToolInfo, except the brand, which comes from the
        /// host application's display name and not from the JSON. The brand is set only inside the
        /// TestToolInfo check, so a report without TestToolInfo shows an empty brand along with the
        /// other empty fields. LastCalibrationDate feeds the calibration date row.
        /// </summary>
        private (string brand, string model, string serialNumber, string softwareVersion,
            string firmwareVersion, string hardwareVersion, string calibrationDate,
            string expirationDate)
            ExtractTestEquipmentInfo(TestReport testReport)
        {
            try
            {
                string brand = "";
                string model = "";
                string serialNumber = "";
                string softwareVersion = "";
                string firmwareVersion = "";
                string hardwareVersion = "";
                string calibrationDate = "";
                string expirationDate = "";
                // Extract from TestToolInfo
                if (testReport.TestToolInfo != null)
                {
                    brand = FWAppObj.FWHost.AppDisplayName;
                    model = testReport.TestToolInfo.ModelName ?? "";
                    serialNumber = testReport.TestToolInfo.SerialNumber ?? "";
                    softwareVersion = testReport.TestToolInfo.SoftwareVersion ?? "";
                    firmwareVersion = testReport.TestToolInfo.FirmwareVersion ?? "";
                    hardwareVersion = testReport.TestToolInfo.HardwareVersion ?? "";
                    calibrationDate = testReport.TestToolInfo.LastCalibrationDate ?? "";
                }

                return (brand, model, serialNumber, softwareVersion, firmwareVersion, hardwareVersion,
                    calibrationDate, expirationDate);
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - Exception: {ex.Message}");
                return ("", "", "", "", "", "", "", "");
            }
        }

        /// <summary>
        /// Groups the tests by result and writes four tables in a fixed order: passed, failed,
        /// inconclusive, not run. One tableInfo is shared by all four calls, so a change to it
        /// alters every table.
        /// </summary>
        private void AddTestResultsSummary(ReportModule_PDF objPdfWriter, TestReport testReport)
        {
            try
            {
                objPdfWriter.Add_SubTitle("Testing scope and result summary");

                // Process test results grouped by status
                var groupedTests = GroupTestResultsByStatus(testReport);

                // Create table configuration
                tableInfo tableInfo = new tableInfo();
                // The bottom border of table rows is hidden through the shared tableInfo before
                // any table is added.
                tableInfo.row.Borders.Bottom.Visible = false;

                // Add tables for each test status
                CreateAndAddTestResultTable(objPdfWriter, "PASSED TESTS", groupedTests.passed, tableInfo);
                CreateAndAddTestResultTable(objPdfWriter, "FAILED TESTS", groupedTests.failed, tableInfo);
                CreateAndAddTestResultTable(objPdfWriter, "INCONCLUSIVE TESTS", groupedTests.inconclusive, tableInfo);
                CreateAndAddTestResultTable(objPdfWriter, "TESTS NOT RUN", groupedTests.notRun, tableInfo);
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - Exception: {ex.Message}");
            }
        }

        /// <summary>
        /// Sorts each TestingScope entry into one of four name lists, keeping JSON order within
        /// each list. A missing TestingScope gives four empty lists, which still produce four
        /// tables showing NONE.
        /// </summary>
        private (List<string> passed, List<string> failed, List<string> inconclusive, List<string> notRun)
            GroupTestResultsByStatus(TestReport testReport)
        {
            try
            {
                var passedTests = new List<string>();
                var failedTests = new List<string>();
                var inconclusiveTests = new List<string>();
                var notRunTests = new List<string>();

                if (testReport.TestingScope != null)
                {
                    foreach (var test in testReport.TestingScope)
                    {
                        // Display name rule: TestName if present, otherwise TestId, otherwise
                        // Unknown Test. When both exist and the name does not already contain the
                        // ID, the ID is put in front. Example: ID 2.1 with name Ping check gives
                        // 2.1 Ping check, while a name already reading 2.1 Ping check is kept as
                        // it is.
                        string testName = test.TestName ?? test.TestId ?? "Unknown Test";
                        if(testName !="Unknown Test")
                        {
                            if (test.TestName != null && test.TestId != null && !test.TestName.Contains(test.TestId))
                                testName = test.TestId+" "+ test.TestName;
                        }
                        

                        // The result is upper-cased with the current culture before matching, so
                        // pass, Pass and PASSED all land in the passed list. A null result gives a
                        // null switch value and takes the default branch.
                        switch (test.TestResult?.ToUpper())
                        {
                            case "PASS":
                            case "PASSED":
                                passedTests.Add(testName);
                                break;
                            case "FAIL":
                            case "FAILED":
                                failedTests.Add(testName);
                                break;
                            case "INCONCLUSIVE":
                                inconclusiveTests.Add(testName);
                                break;
                            case "NOT_RUN":
                            case "NOTRUN":
                            case "NOT RUN":
                                notRunTests.Add(testName);
                                break;
                            // Null or unrecognised results are filed as not run, so every entry
                            // ends up in exactly one of the four lists.
                            default:
                                notRunTests.Add(testName);
                                break;
                        }
                    }
                }

                return (passedTests, failedTests, inconclusiveTests, notRunTests);
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - Exception: {ex.Message}");
                return (new List<string>(), new List<string>(), new List<string>(), new List<string>());
            }
        }

        /// <summary>
        /// Builds a two-column ReportTable whose first header holds the group title. The second
        /// header reads NONE when the group is empty and is blank otherwise. Header widths are 30
        /// and 70. Each test becomes a row with an empty first cell and the name in the second, so
        /// names line up under the second header and the title column stays blank below its header.
        /// </summary>
        private void CreateAndAddTestResultTable(ReportModule_PDF objPdfWriter, string tableTitle,
            List<string> tests, tableInfo tableInfo)
        {
            try
            {
                ReportTable reportTable = new ReportTable();

                // Add headers
                reportTable.AddHeader(tableTitle, 30);
                if (tests.Count < 1)
                    reportTable.AddHeader("NONE", 70);
                else reportTable.AddHeader("", 70);
                // Add test rows
                foreach (var test in tests)
                {
                    // The first cell is left empty on purpose so that test names sit in the second
                    // column.
                    List<string> testRow = new List<string> { "", test };
                    reportTable.AddTableRow(testRow);
                }

                // Add table to PDF
                objPdfWriter.AddReportTable(reportTable, true, tableInfo);
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - Exception: {ex.Message}");
            }
        }
        /// <summary>
        /// Asks the writer to render everything added so far, together with the chart data in
        /// pdfInfoClass, into bytes. A null or zero-length result is logged and turned into null,
        /// so callers only need to test for null.
        /// </summary>
        private byte[] GeneratePdfBytes(ReportModule_PDF objPdfWriter, pdfInfoClass pdfInfoClass)
        {
            try
            {
                // Generate PDF as byte array
                byte[] pdfBytes = objPdfWriter.GenerateReportAsBytes(pdfInfoClass);

                if (pdfBytes != null && pdfBytes.Length > 0)
                {
                    HostRef.WriteToDebugLogger(DebugModeType.DebugMode_Print,
                             MethodBase.GetCurrentMethod().Name + " - " + "PDF generated successfully as byte array");
                    return pdfBytes;
                }
                else
                {
                    HostRef.WriteToDebugLogger(DebugModeType.DebugMode_Print,
                        MethodBase.GetCurrentMethod().Name + " - " +"Failed to generate PDF byte array");
                    return null;
                }
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - Exception: {ex.Message}");
                return null;
            }
        }
        /// <summary>
        /// Writes the receiver-only rows. It reads DutInfo.PRx directly and is called only after
        /// AddDeviceUnderTestSection has matched DutType to PRx. An exception here is logged with
        /// the exception object and ends the section, leaving any rows already written in place.
        /// </summary>
        private void AddPRxSpecificFields(ReportModule_PDF objPdfWriter,
            (string brand, string model, string partNumber, string qiId, string serialNumber, string memberCode,
            string powerProfile, string wpidSupport, string ptxDesign, string potentialLoadPower,
            string authenticationSupport)
            dutInfo, TestReport testReport)
        {
            try
            {
                objPdfWriter.Add_ParameterValuePair("WPID", dutInfo.wpidSupport, Colors.Black);
                objPdfWriter.Add_ParameterValuePair("NEGOTIATION", GetYesNoString(testReport.DutInfo.PRx.NegotiationSupport), Colors.Black);
                objPdfWriter.Add_ParameterValuePair("AUTHENTICATION", dutInfo.authenticationSupport, Colors.Black);
                objPdfWriter.Add_ParameterValuePair("OUT OF BAND COMMUNICATION", GetYesNoString(testReport.DutInfo.PRx.OBSupport), Colors.Black);
                objPdfWriter.Add_ParameterValuePair("DUPLEX SUPPORT", GetYesNoString(testReport.DutInfo.PRx.DupSupport), Colors.Black);
                objPdfWriter.Add_ParameterValuePair("SUPPORTED PTx PROP DATA PACKETS", JoinList(testReport.DutInfo.PRx.SupportedPTxPROPDataPackets), Colors.Black);
                objPdfWriter.Add_ParameterValuePair("XID DATA PACKET", GetYesNoString(testReport.DutInfo.PRx.XIDDataPacketSupport), Colors.Black);
                objPdfWriter.Add_ParameterValuePair("PCH DATA PACKET", GetYesNoString(testReport.DutInfo.PRx.PCHDataPacketSupport), Colors.Black);
                objPdfWriter.Add_ParameterValuePair("SUPPORTED OPTIONAL PROTOCOLS", JoinList(testReport.DutInfo.PRx.SupportedOptionalProtocols), Colors.Black);
                // GuaranteedLoadPower is printed as its plain ToString text, with no unit
                // appended, unlike the PTx potential load power row.
                objPdfWriter.Add_ParameterValuePair("GUARANTEED LOAD POWER", testReport.DutInfo.PRx.GuaranteedLoadPower.ToString(), Colors.Black);
                objPdfWriter.Add_ParameterValuePair("RESTRICTED MODE", GetYesNoString(testReport.DutInfo.PRx.RestrictedModeSupport), Colors.Black);
                objPdfWriter.Add_ParameterValuePair("RESTRICTED TO-FULL MODE", GetYesNoString(testReport.DutInfo.PRx.RestrictedToFullMode), Colors.Black);
                objPdfWriter.Add_ParameterValuePair("CLOAK", GetYesNoString(testReport.DutInfo.PRx.CloakSupport), Colors.Black);
                objPdfWriter.Add_ParameterValuePair("SUPPORTED CLOAK REASONS", JoinList(testReport.DutInfo.PRx.SupportedCloakReasons), Colors.Black);
                objPdfWriter.Add_ParameterValuePair("CLOAK RETRY COUNT", testReport.DutInfo.PRx.CloakRetryCount.ToString(), Colors.Black);
                objPdfWriter.Add_ParameterValuePair("DETECT PING", GetYesNoString(testReport.DutInfo.PRx.DetectPingSupport), Colors.Black);
                objPdfWriter.Add_ParameterValuePair("SUPPORTED OPTIONAL GET REQUESTS", JoinList(testReport.DutInfo.PRx.SupportedOptionalGetRequests), Colors.Black);
                objPdfWriter.Add_ParameterValuePair("SRQ VERSION SELECT", GetYesNoString(testReport.DutInfo.PRx.SRQVerSelSupport), Colors.Black);
                objPdfWriter.Add_ParameterValuePair("DPLOSS CALIBRATION", GetYesNoString(testReport.DutInfo.PRx.DPLOSSCalibrationSupport), Colors.Black);
                objPdfWriter.Add_ParameterValuePair("SUPPORTED POWER MODES", testReport.DutInfo.PRx.SupportedPowerModes, Colors.Black);
                objPdfWriter.Add_ParameterValuePair("MAGNETIC COVER TYPE", testReport.DutInfo.PRx.MagneticCoverType, Colors.Black);
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.DebugMode_Print, "BRIVATRA_Report_Module : AddPRxSpecificFields() - ", ex);
            }
        }

        /// <summary>
        /// Generates an HTML report from JSON data and returns it as a byte array (in memory)
        /// </summary>
        /// <param name="jsonContent">JSON object containing test report data</param>
        /// <param name="timeStamp">Report time stamp</param>
        /// <returns>HTML document as byte array, or null if generation fails</returns>
        public byte[] GenerateJsonHTML_Report(JObject jsonContent, string timeStamp)
        {
            // Uses the same validation as the PDF path, then writes every HTML table into a fresh
            // ReportHtml and reads the page back as one string. Encoding.UTF8.GetBytes adds no
            // byte-order mark, so the result holds only the encoded markup.
            try
            {
                // Validate and deserialize JSON
                TestReport testReport = ValidateAndDeserializeJson(jsonContent);
                if (testReport == null)
                    return null;

                // Initialize HTML writer
                ReportHtml objHtmlWriter = new ReportHtml();

                // Generate HTML content (all sections)
                GenerateHtmlContentToFile(objHtmlWriter, testReport);

                // Get HTML as string
                string htmlContent = objHtmlWriter.GetHtmlAsString();

                // Convert string to byte array for in-memory response
                byte[] htmlBytes = Encoding.UTF8.GetBytes(htmlContent);

                // GetBytes never returns null, so this check in practice catches an empty page: an
                // empty string gives a zero-length array and the method returns null. A null
                // string would instead throw in GetBytes and be handled by the catch.
                if (htmlBytes != null && htmlBytes.Length > 0)
                {
                    HostRef.WriteToDebugLogger(DebugModeType.DebugMode_Print, 
                        $"{MethodBase.GetCurrentMethod().Name} - HTML generated in-memory. Size: {htmlBytes.Length} bytes");
                    return htmlBytes;
                }
                else
                {
                    HostRef.WriteToDebugLogger(DebugModeType.DebugMode_Print,
                        MethodBase.GetCurrentMethod().Name + " - HTML byte array is empty");
                    return null;
                }
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.DebugMode_Print, 
                    MethodBase.GetCurrentMethod().Name + " - Exception in generating HTML bytes", ex);
                return null;
            }
        }

        /// <summary>
        /// Generates HTML content with embedded base64 logo and all test data
        /// </summary>
        /// <param name="objHtmlWriter">HTML report writer instance</param>
        /// <param name="testReport">Test report data</param>
        private void GenerateHtmlContentToFile(ReportHtml objHtmlWriter, TestReport testReport)
        {
            // Appends tables in page order: title, device, test, controller, the two PRx-only
            // tables, the counts, the result summary and the detailed results. Each table helper
            // called below catches its own errors, so one failing table normally leaves the rest
            // in place. An exception from the title call would skip every later table.
            try
            {
                // Add title with embedded BRIVATRA logo (base64)
                objHtmlWriter.AddTitleWithBrivatraLogo(FWAppObj.FWHost.UIAppmodeDisplayName + " Compliance Test Report");

                // Add device information table
                AddDeviceInformationTable(objHtmlWriter, testReport, 300, 500);

                // Add test information table
                AddTestInformationTable(objHtmlWriter, testReport, 300, 500);

                // Add controller and instrument information

                AddControllerInformationTable(objHtmlWriter, testReport, 300, 500);

                // Add BSUT specific information if PRx
                if (testReport.DutInfo?.DutType == "PRx" && testReport.DutInfo?.PRx != null)
                {
                    // Both tables need a PRx report that carries a PRx object, because each of
                    // them reads DutInfo.PRx directly. This condition is what guarantees that.
                    AddBSUTInformationTable(objHtmlWriter, testReport, 300, 500);
                    AddTesterConfigurationTable(objHtmlWriter, testReport, 300, 500);
                }

                // Add compliance test summary
                AddComplianceTestSummary(objHtmlWriter, testReport);

                // Add result summary table
                AddResultSummaryTable(objHtmlWriter, testReport);

                // Add detailed test results
                AddDetailedComplianceTestResults(objHtmlWriter, testReport);
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.DebugMode_Print, 
                    MethodBase.GetCurrentMethod().Name + " - Exception in generating HTML content", ex);
            }
        }

        /// <summary>
        /// Adds device information table to HTML report
        /// </summary>
        private void AddDeviceInformationTable(ReportHtml objHtmlWriter, TestReport testReport, 
            int iTab123Col1, int iTab123Col2)
        {
            try
            {
                string firstHeadingText = "Device Information";
                // The heading depends on the role: BSUT Information for PTx, PRx Information for
                // PRx, and Device Information for anything else, including a missing DutInfo.
                if (testReport.DutInfo?.DutType == "PTx")
                {
                    firstHeadingText = "BSUT Information";
                }
                else if (testReport.DutInfo?.DutType == "PRx")
                {
                    firstHeadingText = "PRx Information";
                }
                
                HtmlTable objHtmlTable = new HtmlTable(firstHeadingText, 0, 1, 0, 2);
                List<HtmlColumn> row = new List<HtmlColumn>();

                // With DutInfo absent, the null-conditional chain gives empty strings and the four
                // rows still appear.
                string brandName = testReport.DutInfo?.BrandName ?? "";
                string productName = testReport.DutInfo?.ProductName ?? "";
                string serialNumber = testReport.DutInfo?.SerialNumber ?? "";
                string qiId = testReport.DutInfo?.QiId ?? "";

                AddHtmlTableRow(objHtmlTable, "BrandName", brandName, iTab123Col1, iTab123Col2);
                AddHtmlTableRow(objHtmlTable, "Product Name", productName, iTab123Col1, iTab123Col2);
                AddHtmlTableRow(objHtmlTable, "Serial Number", serialNumber, iTab123Col1, iTab123Col2);
                AddHtmlTableRow(objHtmlTable, "Qi-ID", qiId, iTab123Col1, iTab123Col2);

                objHtmlWriter.AddTable(objHtmlTable);
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.DebugMode_Print, 
                    MethodBase.GetCurrentMethod().Name + " - Exception in adding device information table", ex);
            }
        }

        /// <summary>
        /// Adds test information table to HTML report
        /// </summary>
        private void AddTestInformationTable(ReportHtml objHtmlWriter, TestReport testReport, 
            int iTab123Col1, int iTab123Col2)
        {
            try
            {
                HtmlTable objHtmlTable = new HtmlTable("Test Information", 0, 1, 0, 2);

                string testLab = testReport.TestLab?.LabName ?? "";
                string testLocation = testReport.TestLab?.LabLocation ?? "";
                string testManager = testReport.TestLab?.LabManager ?? "";
                string testEngineer = testReport.TestLab?.TestEngineer ?? "";
                string emailId = testReport.TestLab?.EMail ?? "";
                string phoneNumber = "";
                string remarks = testReport.TestLab?.Remarks ?? "";
                // The date falls back only when CreationTime is null; an empty string is shown as
                // it is. The fallback uses day-month-year with a 24-hour time, which differs from
                // the year-month-day date the PDF falls back to.
                string dateTime = testReport.TestExecutionDetails?.CreationTime ?? DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss");

                AddHtmlTableRow(objHtmlTable, "Test Lab", testLab, iTab123Col1, iTab123Col2);
                AddHtmlTableRow(objHtmlTable, "Test Location", testLocation, iTab123Col1, iTab123Col2);
                AddHtmlTableRow(objHtmlTable, "Test Manager", testManager, iTab123Col1, iTab123Col2);
                AddHtmlTableRow(objHtmlTable, "Test Engineer", testEngineer, iTab123Col1, iTab123Col2);
                AddHtmlTableRow(objHtmlTable, "Email Id", emailId, iTab123Col1, iTab123Col2);
                AddHtmlTableRow(objHtmlTable, "Phone Number", phoneNumber, iTab123Col1, iTab123Col2);
                AddHtmlTableRow(objHtmlTable, "Remarks", remarks, iTab123Col1, iTab123Col2);
                AddHtmlTableRow(objHtmlTable, "Date and Time", dateTime, iTab123Col1, iTab123Col2);
                AddHtmlTableRow(objHtmlTable, "Is Optimum coil Position Enabled", "False", iTab123Col1, iTab123Col2);
                AddHtmlTableRow(objHtmlTable, "Optimum Position Data", "", iTab123Col1, iTab123Col2);

                objHtmlWriter.AddTable(objHtmlTable);
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.DebugMode_Print, 
                    MethodBase.GetCurrentMethod().Name + " - Exception in adding test information table", ex);
            }
        }

        /// <summary>
        /// Adds controller and instrument information table to HTML report
        /// </summary>
        private void AddControllerInformationTable(ReportHtml objHtmlWriter, TestReport testReport, 
            int iTab123Col1, int iTab123Col2)
        {
            try
            {
                // This table adds its own Parameter and Value header row first, which the device
                // and test information tables do not.
                HtmlTable objHtmlTable = new HtmlTable("Controller and Instrument Information", 0, 1, 0, 2);
                List<HtmlColumn> row = new List<HtmlColumn>();

                // Add header row
                HtmlColumn objHtmlColumn = new HtmlColumn("Parameter", iTab123Col1, 0, false, HorizontalAlign.Left, new System.Drawing.Color());
                row.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn("Value", iTab123Col2, 0, false, HorizontalAlign.Left, new System.Drawing.Color());
                row.Add(objHtmlColumn);
                objHtmlTable.AddTableRow(row, true, -1, "null", -1, "null", -1, false);

                // All data rows depend on TestToolInfo; without it the table has only its header
                // row.
                if (testReport.TestToolInfo != null)
                {
                    string applicationSoft = testReport.TestToolInfo.SoftwareVersion ?? "";
                    string testboardSoft = testReport.TestToolInfo.FirmwareVersion ?? "";
                    string testboardHard = testReport.TestToolInfo.HardwareVersion ?? "";
                    string serialNumber = testReport.TestToolInfo.SerialNumber ?? "";
                    string nextCalibrationDate = testReport.TestToolInfo.LastCalibrationDate ?? "";

                    string devicePrefix;
                    // The prefix in the row labels is one fixed tester name when the report is a
                    // PTx with a PTx object, and a different fixed name in every other case,
                    // including PRx and unknown types.
                    if (testReport.DutInfo?.DutType == "PTx" && testReport.DutInfo?.PTx != null)
                    {
                        devicePrefix = "BRIVATRA-C3";
                    }
                    else
                    {
                        devicePrefix = "MPP-TPT";
                    }

                    AddHtmlTableRow(objHtmlTable, $"{devicePrefix} Software Version", applicationSoft, iTab123Col1, iTab123Col2);
                    AddHtmlTableRow(objHtmlTable, $"{devicePrefix} Firmware Version", testboardSoft, iTab123Col1, iTab123Col2);

                    // The hardware row label and the device name row label both depend on the
                    // role. Both name rows show DutInfo.BrandName, or an empty string when it is
                    // missing.
                    if (testReport.DutInfo?.DutType == "PTx")
                    {
                        AddHtmlTableRow(objHtmlTable, $"{devicePrefix} HW Eload Version", testboardHard, iTab123Col1, iTab123Col2);
                        AddHtmlTableRow(objHtmlTable, "BSUT Name", testReport.DutInfo?.BrandName ?? "", iTab123Col1, iTab123Col2);
                    }
                    else
                    {
                        AddHtmlTableRow(objHtmlTable, $"{devicePrefix} HW PPS Version", testboardHard, iTab123Col1, iTab123Col2);
                        AddHtmlTableRow(objHtmlTable, "DUT Name", testReport.DutInfo?.BrandName ?? "", iTab123Col1, iTab123Col2);
                    }

                    AddHtmlTableRow(objHtmlTable, "Next Calibration Date", "", iTab123Col1, iTab123Col2);
                    AddHtmlTableRow(objHtmlTable, "Board Calibration", "Calibration Success.", iTab123Col1, iTab123Col2);
                    AddHtmlTableRow(objHtmlTable, "Serial Number", serialNumber, iTab123Col1, iTab123Col2);

                    if (testReport.DutInfo?.DutType == "PTx")
                    {
                      
                        // These three flags come from the current project's ESDF configuration,
                        // not from the JSON, so they can differ from the DutInfo.PTx values the
                        // PDF prints. The bool that TryExtractEsdfValue returns is ignored, and
                        // the out variables hold whatever the call assigned to them.
                        bool isNFCTagProtectionSupp, isGrqSupported, ExtendedProtoSupp;
                        AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.PS_NFC_Detection_Prot, out isNFCTagProtectionSupp);
                        AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.PS_GRQ_xCAP_Support, out isGrqSupported);
                        AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.PS_Protocol_Supported, out ExtendedProtoSupp, ESDFComboBoxEntries.Extended);

                        // Selected Power Profile shows SpecificationSupported and BSUT Profile
                        // shows PowerProfile; the labels do not match the JSON field names.
                        AddHtmlTableRow(objHtmlTable, "Selected Power Profile", testReport.DutInfo.SpecificationSupported, iTab123Col1, iTab123Col2);
                        AddHtmlTableRow(objHtmlTable, "BSUT Profile", testReport.DutInfo.PowerProfile, iTab123Col1, iTab123Col2);
                        AddHtmlTableRow(objHtmlTable, "Potential Load Power", testReport.DutInfo.PTx.PotentialLoadPower.ToString(), iTab123Col1, iTab123Col2);
                        // The five rows below appear only when the host runs in AppModule.T1 mode.
                        if (AppFrameWork.FWAppObj.FWHost.AppMode == AppModule.T1)
                        {
                            AddHtmlTableRow(objHtmlTable, "Transmitter Type", string.Join(", ", new string[] { testReport.DutInfo.PTx.PTxDesign }), iTab123Col1, iTab123Col2);
                            AddHtmlTableRow(objHtmlTable, "NFC Supported", GetYesNoString(isNFCTagProtectionSupp), iTab123Col1, iTab123Col2);
                            AddHtmlTableRow(objHtmlTable, "GRQ/XCAP Supported", GetYesNoString(isGrqSupported), iTab123Col1, iTab123Col2);
                            AddHtmlTableRow(objHtmlTable, "Extended Protocol supported", GetYesNoString(ExtendedProtoSupp), iTab123Col1, iTab123Col2);
                            AddHtmlTableRow(objHtmlTable, "Unpopulated Slot Number", JoinList(testReport.DutInfo.PTx.UnpopulatedSlotNumbers), iTab123Col1, iTab123Col2);
                        }

                    }
                    else if (testReport.DutInfo?.DutType == "PRx")
                    {
                        // For PRx the transmitter type is read null-safely from the PTx object and
                        // is empty when there is none. The profile label is built from DutType,
                        // giving PRx Profile.
                        AddHtmlTableRow(objHtmlTable, "Transmitter Type", string.Join(", ", new string[] { testReport.DutInfo.PTx?.PTxDesign ?? "" }), iTab123Col1, iTab123Col2);
                        AddHtmlTableRow(objHtmlTable, "Certification", testReport.DutInfo?.SpecificationSupported ?? "", iTab123Col1, iTab123Col2);
                        AddHtmlTableRow(objHtmlTable, testReport.DutInfo?.DutType + " Profile", testReport.DutInfo?.PowerProfile ?? "", iTab123Col1, iTab123Col2);
                    }
                }

                objHtmlWriter.AddTable(objHtmlTable);
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.DebugMode_Print, 
                    MethodBase.GetCurrentMethod().Name + " - Exception in adding controller information table", ex);
            }
        }

        /// <summary>
        /// Adds BSUT information table for PRx devices
        /// </summary>
        private void AddBSUTInformationTable(ReportHtml objHtmlWriter, TestReport testReport, 
            int iTab123Col1, int iTab123Col2)
        {
            try
            {
                // Lists the self-declaration fields, using the JSON property names as row labels,
                // under its own Parameter and Value header row.
                HtmlTable objHtmlTable = new HtmlTable("BSUT Self Declaration Form Information", 0, 1, 0, 2);
                List<HtmlColumn> row = new List<HtmlColumn>();

                // Add header row
                HtmlColumn objHtmlColumn = new HtmlColumn("Parameter", iTab123Col1, 0, false, HorizontalAlign.Left, new System.Drawing.Color());
                row.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn("Value", iTab123Col2, 0, false, HorizontalAlign.Left, new System.Drawing.Color());
                row.Add(objHtmlColumn);
                objHtmlTable.AddTableRow(row, true, -1, "null", -1, "null", -1, false);

                // Add common parameters
                AddHtmlTableRow(objHtmlTable, "SchemaVersion", testReport.SchemaVersion ?? "2.0", iTab123Col1, iTab123Col2);
                AddHtmlTableRow(objHtmlTable, "ApplicantName", testReport.DutInfo?.BrandName ?? "", iTab123Col1, iTab123Col2);
                AddHtmlTableRow(objHtmlTable, "ProductName", testReport.DutInfo?.ProductName ?? "", iTab123Col1, iTab123Col2);
                AddHtmlTableRow(objHtmlTable, "PartNumber", testReport.DutInfo?.PartNumber ?? "", iTab123Col1, iTab123Col2);
                AddHtmlTableRow(objHtmlTable, "SerialNumber", testReport.DutInfo?.SerialNumber ?? "", iTab123Col1, iTab123Col2);
                AddHtmlTableRow(objHtmlTable, "QIID", testReport.DutInfo?.QiId ?? "", iTab123Col1, iTab123Col2);
                AddHtmlTableRow(objHtmlTable, "PowerProfile", testReport.DutInfo?.PowerProfile ?? "", iTab123Col1, iTab123Col2);
                AddHtmlTableRow(objHtmlTable, "MemberCode", testReport.DutInfo?.MemberCode ?? "", iTab123Col1, iTab123Col2);
                AddHtmlTableRow(objHtmlTable, "SpecificationSupported", testReport.DutInfo?.SpecificationSupported ?? "", iTab123Col1, iTab123Col2);

                // Add PRx-specific fields
                AddPRxBSUTFields(objHtmlTable, testReport, iTab123Col1, iTab123Col2);

                objHtmlWriter.AddTable(objHtmlTable);
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.DebugMode_Print, 
                    MethodBase.GetCurrentMethod().Name + " - Exception in adding BSUT information table", ex);
            }
        }

        /// <summary>
        /// Adds PRx-specific BSUT fields to HTML table
        /// </summary>
        private void AddPRxBSUTFields(HtmlTable objHtmlTable, TestReport testReport, 
            int iTab123Col1, int iTab123Col2)
        {
            try
            {
                // Reads DutInfo.PRx once and lists its fields. Arrays are joined with ", ", and a
                // null array gives an empty string through the new string[0] fallback. Booleans
                // become Yes or No. Its catch logs only the message at Error level, unlike the
                // surrounding HTML helpers, which pass the exception object.
                var prxInfo = testReport.DutInfo.PRx;

                AddHtmlTableRow(objHtmlTable, "AuthenticationSupport", GetYesNoString(prxInfo.AuthenticationSupport), iTab123Col1, iTab123Col2);
                AddHtmlTableRow(objHtmlTable, "OBSupport", GetYesNoString(prxInfo.OBSupport), iTab123Col1, iTab123Col2);
                AddHtmlTableRow(objHtmlTable, "DupSupport", GetYesNoString(prxInfo.DupSupport), iTab123Col1, iTab123Col2);
                AddHtmlTableRow(objHtmlTable, "NegotiationSupport", GetYesNoString(prxInfo.NegotiationSupport), iTab123Col1, iTab123Col2);
                AddHtmlTableRow(objHtmlTable, "WPIDSupport", GetYesNoString(prxInfo.WPIDSupport), iTab123Col1, iTab123Col2);
                AddHtmlTableRow(objHtmlTable, "SupportedPTxPROPDataPackets", string.Join(", ", prxInfo.SupportedPTxPROPDataPackets ?? new string[0]), iTab123Col1, iTab123Col2);
                AddHtmlTableRow(objHtmlTable, "XIDDataPacketSupport", GetYesNoString(prxInfo.XIDDataPacketSupport), iTab123Col1, iTab123Col2);
                AddHtmlTableRow(objHtmlTable, "PCHDataPacketSupport", GetYesNoString(prxInfo.PCHDataPacketSupport), iTab123Col1, iTab123Col2);
                AddHtmlTableRow(objHtmlTable, "SupportedOptionalProtocols", string.Join(", ", prxInfo.SupportedOptionalProtocols ?? new string[0]), iTab123Col1, iTab123Col2);
                AddHtmlTableRow(objHtmlTable, "GuaranteedLoadPower", prxInfo.GuaranteedLoadPower.ToString(), iTab123Col1, iTab123Col2);
                AddHtmlTableRow(objHtmlTable, "RestrictedModeSupport", GetYesNoString(prxInfo.RestrictedModeSupport), iTab123Col1, iTab123Col2);
                AddHtmlTableRow(objHtmlTable, "RestrictedToFullMode", GetYesNoString(prxInfo.RestrictedToFullMode), iTab123Col1, iTab123Col2);
                AddHtmlTableRow(objHtmlTable, "CloakSupport", GetYesNoString(prxInfo.CloakSupport), iTab123Col1, iTab123Col2);
                AddHtmlTableRow(objHtmlTable, "SupportedCloakReasons", string.Join(", ", prxInfo.SupportedCloakReasons ?? new string[0]), iTab123Col1, iTab123Col2);
                AddHtmlTableRow(objHtmlTable, "CloakRetryCount", prxInfo.CloakRetryCount.ToString(), iTab123Col1, iTab123Col2);
                AddHtmlTableRow(objHtmlTable, "DetectPingSupport", GetYesNoString(prxInfo.DetectPingSupport), iTab123Col1, iTab123Col2);
                AddHtmlTableRow(objHtmlTable, "SupportedOptionalGetRequests", string.Join(", ", prxInfo.SupportedOptionalGetRequests ?? new string[0]), iTab123Col1, iTab123Col2);
                AddHtmlTableRow(objHtmlTable, "DPLOSSCalibrationSupport", GetYesNoString(prxInfo.DPLOSSCalibrationSupport), iTab123Col1, iTab123Col2);
                AddHtmlTableRow(objHtmlTable, "SRQVerSelSupport", GetYesNoString(prxInfo.SRQVerSelSupport), iTab123Col1, iTab123Col2);
                AddHtmlTableRow(objHtmlTable, "SupportedPowerModes", prxInfo.SupportedPowerModes, iTab123Col1, iTab123Col2);
                AddHtmlTableRow(objHtmlTable, "MagneticCoverType", prxInfo.MagneticCoverType, iTab123Col1, iTab123Col2);
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.Error, 
                    MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Adds tester configuration table for PRx devices
        /// </summary>
        private void AddTesterConfigurationTable(ReportHtml objHtmlWriter, TestReport testReport, 
            int iTab123Col1, int iTab123Col2)
        {
            try
            {
                HtmlTable objHtmlTable = new HtmlTable("Tester Configuration Table", 0, 1, 0, 2);
                List<HtmlColumn> row = new List<HtmlColumn>();

                // Add header row
                HtmlColumn objHtmlColumn = new HtmlColumn("Parameter", iTab123Col1, 0, false, HorizontalAlign.Left, new System.Drawing.Color());
                row.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn("Value", iTab123Col2, 0, false, HorizontalAlign.Left, new System.Drawing.Color());
                row.Add(objHtmlColumn);
                objHtmlTable.AddTableRow(row, true, -1, "null", -1, "null", -1, false);

                // Add tester configuration parameters
                AddHtmlTableRow(objHtmlTable, "Maximum Power", testReport.DutInfo.PRx.GuaranteedLoadPower.ToString(), iTab123Col1, iTab123Col2);
               
                // The rows after Maximum Power depend on the host's isQiSpecificationMode flag.
                // When it is off, a battery charge row and two K-Est rows are listed; when it is
                // on, the two reference rows are listed instead.
                if (!AppFrameWork.FWAppObj.FWHost.isQiSpecificationMode)
                {
                    AddHtmlTableRow(objHtmlTable, "Battery Charge (%)", "", iTab123Col1, iTab123Col2);
                    AddHtmlTableRow(objHtmlTable, "K-Est_P1", "", iTab123Col1, iTab123Col2);
                    AddHtmlTableRow(objHtmlTable, "K-Est_P2", "", iTab123Col1, iTab123Col2);
                }
                else
                {
                    AddHtmlTableRow(objHtmlTable, "ft'(ref)", "", iTab123Col1, iTab123Col2);
                    AddHtmlTableRow(objHtmlTable, "Qt'(ref)", "", iTab123Col1, iTab123Col2);
                }

                objHtmlWriter.AddTable(objHtmlTable);
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.DebugMode_Print, 
                    MethodBase.GetCurrentMethod().Name + " - Exception in adding tester configuration table", ex);
            }
        }

        /// <summary>
        /// Adds compliance test summary table
        /// </summary>
        private void AddComplianceTestSummary(ReportHtml objHtmlWriter, TestReport testReport)
        {
            try
            {
                // The counts come from TestExecutionDetails rather than from counting TestingScope
                // entries. They can therefore disagree with the number of rows in the Result
                // Summary table below. Without TestExecutionDetails every count shows 0.
                HtmlTable objHtmlTable = new HtmlTable("Compliance Test Summary", 0, 0, 0, 2);
                List<HtmlColumn> row = new List<HtmlColumn>();

                // Calculate counts
                int totalCount = 0, newcount = 0, passcount = 0, failcount = 0, inconclcount = 0, notruncount = 0, retestFail = 0;
                if (testReport.TestExecutionDetails != null)
                {
                    passcount = testReport.TestExecutionDetails.Passed;
                    failcount = testReport.TestExecutionDetails.Failed;
                    inconclcount = testReport.TestExecutionDetails.Inconclusive;
                    notruncount = testReport.TestExecutionDetails.NotRun;
                }

                if (testReport.TestingScope != null)
                {
                    totalCount = testReport.TestingScope.Length;
                }

                // Add header row
                HtmlColumn objHtmlColumn = new HtmlColumn("Pass Count", 265, 0, false, HorizontalAlign.Left, new System.Drawing.Color());
                row.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn("Fail Count", 265, 0, false, HorizontalAlign.Left, new System.Drawing.Color());
                row.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn("Inconclusive Count", 265, 0, false, HorizontalAlign.Left, new System.Drawing.Color());
                row.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn("NotRun Count", 265, 0, false, HorizontalAlign.Left, new System.Drawing.Color());
                row.Add(objHtmlColumn);
                objHtmlTable.AddTableRow(row, true, -1, "null", -1, "null", -1, false);

                // Add data row
                row = new List<HtmlColumn>();
                // The data row is added with false as the second argument, whereas the caption row
                // above passes true.
                objHtmlColumn = new HtmlColumn(passcount.ToString(), 265, 0, false, HorizontalAlign.Left, new System.Drawing.Color());
                row.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn(failcount.ToString(), 265, 0, false, HorizontalAlign.Left, new System.Drawing.Color());
                row.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn(inconclcount.ToString(), 265, 0, false, HorizontalAlign.Left, new System.Drawing.Color());
                row.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn(notruncount.ToString(), 265, 0, false, HorizontalAlign.Left, new System.Drawing.Color());
                row.Add(objHtmlColumn);
                objHtmlTable.AddTableRow(row, false, -1, "null", -1, "null", -1, false);

                objHtmlWriter.AddTable(objHtmlTable);
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.DebugMode_Print, 
                    MethodBase.GetCurrentMethod().Name + " - Exception in adding compliance test summary", ex);
            }
        }

        /// <summary>
        /// Adds result summary table
        /// </summary>
        private void AddResultSummaryTable(ReportHtml objHtmlWriter, TestReport testReport)
        {
            try
            {
                // One row per TestingScope entry with serial number, ID, a linked name and the
                // result text; the header row fixes the four column widths.
                HtmlTable objHtmlTable = new HtmlTable("Result Summary", 0, 0, 0, 2);
                List<HtmlColumn> row = new List<HtmlColumn>();

                // Add header row
                HtmlColumn objHtmlColumn = new HtmlColumn("Sl No", 100, 0, false, HorizontalAlign.Left, new System.Drawing.Color());
                row.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn("Test ID", 400, 0, false, HorizontalAlign.Left, new System.Drawing.Color());
                row.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn("Test Name", 900, 0, false, HorizontalAlign.Left, new System.Drawing.Color());
                row.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn("Test Result", 210, 0, false, HorizontalAlign.Left, new System.Drawing.Color());
                row.Add(objHtmlColumn);
                objHtmlTable.AddTableRow(row, true, -1, "null", -1, "null", -1, false);

                // Add test result rows
                if (testReport.TestingScope != null)
                {
                    // Rows keep TestingScope order and are numbered from 1, so the entry at index
                    // 0 shows Sl No 1.
                    for (int i = 0; i < testReport.TestingScope.Length; i++)
                    {
                        var test = testReport.TestingScope[i];
                        row = new List<HtmlColumn>();

                        objHtmlColumn = new HtmlColumn((i + 1).ToString(), 100, 0, false, HorizontalAlign.Left, new System.Drawing.Color());
                        row.Add(objHtmlColumn);

                        // The ID is HTML-encoded and indented with five non-breaking space
                        // entities.
                        objHtmlColumn = new HtmlColumn("&nbsp&nbsp&nbsp&nbsp&nbsp" + WebUtility.HtmlEncode(test.TestId), 395, 0, false, HorizontalAlign.Left, new System.Drawing.Color());
                        row.Add(objHtmlColumn);

                        // The link target comes from GetTestAnchor on the same TestId that
                        // AddDetailedTestResult uses for its anchor, so each summary name jumps to
                        // its detailed row. Example: TestId 3.4.1 gives the link #PKT3_4_1.
                        string testNameWithLink = "<a href=\"#" + WebUtility.HtmlEncode(GetTestAnchor(test.TestId)) + "\">" + WebUtility.HtmlEncode(test.TestName) + " </a>";
                        objHtmlColumn = new HtmlColumn(testNameWithLink, 900, 0, false, HorizontalAlign.Left, new System.Drawing.Color());
                        row.Add(objHtmlColumn);

                        string testResultStr = test.TestResult;
                        // A result equal to the description text of the NOT_RUN enum value is
                        // shown as NOT_RUN. Both spellings therefore look the same in the table,
                        // while other results are shown as the JSON gave them, HTML-encoded.
                        string notrunStr = AppFrameWork.EnumHelper.GetEnumDescription(TestResult.NOT_RUN, true);
                        if (testResultStr == notrunStr) testResultStr = "NOT_RUN";

                        // Add colored result
                        objHtmlColumn = new HtmlColumn(WebUtility.HtmlEncode(testResultStr), 210, 0, true, HorizontalAlign.Left, new System.Drawing.Color());
                        row.Add(objHtmlColumn);

                        objHtmlTable.AddTableRow(row, false, -1, "null", -1, "null", -1, false);
                    }
                }

                objHtmlWriter.AddTable(objHtmlTable);
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.DebugMode_Print, 
                    MethodBase.GetCurrentMethod().Name + " - Exception in adding result summary table", ex);
            }
        }

        /// <summary>
        /// Adds detailed compliance test results
        /// </summary>
        private void AddDetailedComplianceTestResults(ReportHtml objHtmlWriter, TestReport testReport)
        {
            try
            {
                // Two-column table of status and description, with one row per TestingScope entry
                // added by AddDetailedTestResult.
                HtmlTable objHtmlTable = new HtmlTable("Detailed Compliance Test Result", 0, 0, 0, 2);
                List<HtmlColumn> row = new List<HtmlColumn>();

                // Add header row
                HtmlColumn objHtmlColumn = new HtmlColumn("Test Status", 160, 0, false, HorizontalAlign.Left, new System.Drawing.Color());
                row.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn("Test Description", 1458, 0, false, HorizontalAlign.Left, new System.Drawing.Color());
                row.Add(objHtmlColumn);
                objHtmlTable.AddTableRow(row, true, -1, "null", -1, "null", -1, false);

                // Add detailed test results
                if (testReport.TestingScope != null)
                {
                    // Walks TestingScope in the same order as the summary table, so each detailed
                    // row carries the anchor its summary link points to.
                    foreach (var test in testReport.TestingScope)
                    {
                        AddDetailedTestResult(objHtmlTable, test);
                    }
                }

                objHtmlWriter.AddTable(objHtmlTable);
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.DebugMode_Print, 
                    MethodBase.GetCurrentMethod().Name + " - Exception in adding detailed test results", ex);
            }
        }

        /// <summary>
        /// Adds a detailed test result row to the HTML table
        /// </summary>
        private void AddDetailedTestResult(HtmlTable objHtmlTable, Testinformation test)
        {
            try
            {
                List<HtmlColumn> row = new List<HtmlColumn>();

                // Get colored test result (HTML)
                string htmlColoredTestResult = GetColoredResultHtml(test.TestResult, false);
                HtmlColumn objHtmlColumn = new HtmlColumn("&nbsp " + htmlColoredTestResult, 160, 0, false, HorizontalAlign.Left, new System.Drawing.Color());
                row.Add(objHtmlColumn);

                // The anchor name is computed exactly as in AddResultSummaryTable. Changing the
                // formula in only one of the two places would break the links between the tables.
                string htmlAnchorName = WebUtility.HtmlEncode(GetTestAnchor(test.TestId));
                string htmlTestDescpWithAnchor = "&nbsp&nbsp" + WebUtility.HtmlEncode(test.TestId) + ".   "
                    + WebUtility.HtmlEncode(test.TestName) + " <a style=\"FONT-SIZE: 10pt;FONT-WEIGHT: bold; \"  name=\"" + htmlAnchorName + "\" href=#";

                objHtmlColumn = new HtmlColumn(htmlTestDescpWithAnchor, 1450, 0, false, HorizontalAlign.Left, new System.Drawing.Color());
                row.Add(objHtmlColumn);

                objHtmlTable.AddTableRow(row, false, -1, "null", -1, "null", -1, true);
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.DebugMode_Print, 
                    MethodBase.GetCurrentMethod().Name + " - Exception in adding detailed test result", ex);
            }
        }

        /// <summary>
        /// Helper method to add HTML table row
        /// </summary>
        private void AddHtmlTableRow(HtmlTable objHtmlTable, string parameter, string value, int col1Width, int col2Width)
        {
            // Only the value is HTML-encoded; the parameter label goes in unchanged, so a label
            // containing markup characters would be read as markup.
            try
            {
                List<HtmlColumn> row = new List<HtmlColumn>();
                HtmlColumn objHtmlColumn = new HtmlColumn(parameter, col1Width, 0, false, HorizontalAlign.Left, new System.Drawing.Color());
                row.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn(WebUtility.HtmlEncode(value), col2Width, 0, false, HorizontalAlign.Left, new System.Drawing.Color());
                row.Add(objHtmlColumn);
                objHtmlTable.AddTableRow(row, false, -1, "null", -1, "null", -1, false);
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.DebugMode_Print, 
                    MethodBase.GetCurrentMethod().Name + " - Exception in adding HTML table row", ex);
            }
        }

        /// <summary>
        /// Generates consistent anchor name for test
        /// </summary>
        private string GetTestAnchor(string testId)
        {
            try
            {
                // Adds the PKT prefix and swaps dots for underscores: 1.2.3 becomes PKT1_2_3. A
                // null testId makes the null-conditional give null, which concatenation treats as
                // empty, so the result is just PKT. Distinct IDs such as 1.2 and 1_2 map to the
                // same anchor.
                return "PKT" + testId?.Replace(".", "_");
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.DebugMode_Print, 
                    MethodBase.GetCurrentMethod().Name + " - Exception in adding HTML table row", ex);
                // Fallback anchor used only when building the name throws.
                return "PKT_Unknown";
            }
        }

        /// <summary>
        /// Helper method to get yes/no system string from boolean value
        /// </summary>
        private static string GetYesNoString(bool? value) => ((value != null) && (value == true)) ? "Yes" : "No";

        /// <summary>
        /// Joins list items with ", "; an absent list gives an empty string
        /// </summary>
        private static string JoinList<T>(IEnumerable<T> items) => items == null ? "" : string.Join(", ", items);
        /// <summary>
        /// Improved method to get colored test result for HTML (with support for full-cell backgrounds)
        /// </summary>
        private string GetColoredResultHtml(string testResultRaw, bool fullCellStyle = true)
        {
            // Normalises the raw result, maps the recognised spellings to one display word and
            // colour, and wraps it either in a full-cell div with a background or in a coloured
            // span. The div is chosen only when fullCellStyle is true and the matched case set a
            // background. INCONCLUSIVE and unknown results never set one, so they always get the
            // span.
            try
            {
                // Trimming and upper-casing make " passed " match PASSED and display as PASS. A
                // null result becomes an empty string, takes the default branch, and yields an
                // empty span.
                string result = testResultRaw?.Trim().ToUpper() ?? "";
                string displayText = "";
                string bgColor = "";  // Cell background color
                string textColor = "black"; // Text color

                switch (result)
                {
                    case "PASSED":
                    case "PASS":
                        textColor = "green";
                        displayText = "PASS";

                        // In full-cell mode the text turns blue over the coloured background; in
                        // span mode it keeps the status colour.
                        if (fullCellStyle)
                            textColor = "blue";
                        bgColor = "#7CFC00"; // LawnGreen
                        break;

                    case "FAIL":
                    case "FAILED":
                        textColor = "red";
                        displayText = "FAIL";

                        if (fullCellStyle)
                            textColor = "blue";
                        bgColor = "red";
                        break;


                    // No background is set for INCONCLUSIVE, so even in full-cell mode it renders
                    // as a span, with #0000FF text instead of darkblue.
                    case "INCONCLUSIVE":
                        textColor = "darkblue";
                        displayText = "INCONCLUSIVE";
                        if (fullCellStyle) textColor = "#0000FF";
                        break;

                    // The three not-run spellings all display as NOT_RUN over the same background.
                    case "NOT_RUN":
                    case "NOTRUN":
                    case "NOT RUN":
                        textColor = "darkgoldenrod";
                        displayText = "NOT_RUN";
                        if (fullCellStyle) textColor = "blue";
                        bgColor = "#CD8500";
                        break;


                    default:
                        textColor = "darkslategray";
                        // Unrecognised text is shown upper-cased and HTML-encoded, because it is
                        // placed straight into markup.
                        displayText = WebUtility.HtmlEncode(result);
                        break;
                }

                if (fullCellStyle && !string.IsNullOrEmpty(bgColor))
                {
                    return $"<div style='display: flex; align-items: center; justify-content: center; background-color:{bgColor}; color:{textColor}; width:100%; height:100%; padding:5px; box-sizing: border-box; font-weight:bold;'>{displayText}</div>";
                }
                else
                {
                    return $"<span style='color:{textColor}; font-weight:bold;'>{displayText}</span>";
                }
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.DebugMode_Print, 
                    MethodBase.GetCurrentMethod().Name + " - Exception in result formatting", ex);
                // If formatting throws, the untouched raw result is returned HTML-encoded with no
                // colour markup, and a null result becomes an empty string.
                return WebUtility.HtmlEncode(testResultRaw ?? "");
            }
        }
    }
}
