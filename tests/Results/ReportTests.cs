/*
 * Tests that the report module writes HTML, CSV, PDF and JSON reports from one shared setup, and
 * that the offline PDF and project final-report paths behave on sparse input. xUnit builds a new
 * instance per test, so the constructor gives each test a fresh temporary folder, a new static
 * host with its property bag and results table, and a report over one passed test. Each test then
 * calls one generator into that folder and reads back the single file it expects, or the returned
 * bytes or result. The host and the CommonHelper lists are static, which is why the class shares
 * the "FWHost" collection and is not run in parallel with it. Dispose removes the folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using AppFrameWork;
using Newtonsoft.Json.Linq;
using QiDataResultsModel;
using Xunit;

namespace Tests.Results
{
    /// <summary>
    /// The reports of one run, made from the property table that the framework's results keeper
    /// fills and from one passed test in the report module's results list.
    /// </summary>
    [Collection("FWHost")]
    public class ReportTests : IDisposable
    {
        private readonly string m_Folder;
        private readonly GRL_Report_Module m_Report;

        public ReportTests()
        {
            // A GUID-named folder per instance keeps each test's Single() file lookups from seeing
            // another test's output.
            m_Folder = Path.Combine(Path.GetTempPath(), "ReportTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_Folder);
            FWAppObj.FWHost = new Host("C3:TPR");
            FWAppObj.FWHost.AppMode = AppModule.C3_TPR;
            FWAppObj.FWHost.ConfigurationFile.CreateCFGFile();
            FWAppObj.FWHost.PropertyBag = new PropertyBag(m_Folder + Path.DirectorySeparatorChar);
            FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.TC_MOI_Certification, typeof(QIAppMode), QIAppMode.V_1_3_3, QIAppMode.V_1_3_3));
            // What the tester's memory gives the property bag when it connects.
            FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.ELoadandPPSVersion, 2.6);
            FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.CS_SerialNumber, "C3-0042");
            FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.C3_CalibrationData, "2025-01-01");
            FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.C3_CalibrationDueData, new DateTime(2030, 1, 1).ToString("D"));
            // The HTML test also checks that its report lands in this folder, not only in the
            // folder passed to the generator.
            FWAppObj.FWHost.CurrentReportFolder = Path.Combine(m_Folder, "Current");
            Directory.CreateDirectory(FWAppObj.FWHost.CurrentReportFolder);

            // The results keeper fills the property table that every report prints.
            FWAppObj.FWHost.ResultsKeeper.AddTable(new ResultsTable(TABLE_NAMES.PROP_TABLE_TestExec, TABLE_NAMES.PROP_TABLE_TestExec, FWAppObj.FWHost));
            // Each row is index, name and value; the HTML and CSV tests look for the name and
            // value pairs of both rows.
            FWAppObj.FWHost.ResultsKeeper.AddRow(TABLE_NAMES.PROP_TABLE_TestExec, new ArrayList { 1, "Firmware Version", "3.0.7" });
            FWAppObj.FWHost.ResultsKeeper.AddRow(TABLE_NAMES.PROP_TABLE_TestExec, new ArrayList { 2, "Tester Serial", "C3-0042" });

            m_Report = NewReportOfOnePassedTest();
        }

        /// <summary>
        /// Kept apart from the constructor: Mono runs the static initialisers of the classes a
        /// method uses when it compiles that method, and theirs need the host set up above.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static GRL_Report_Module NewReportOfOnePassedTest()
        {
            // Both the enum's display name and the "8.4.7" id show up in the assertions: the HTML
            // anchor, the CSV row and the JSON TestId.
            TestCaseDetails test = new TestCaseDetails(ComplianceTestEnum.TD_8_4_7_TEST_PTX_CPX_POW_S11_OPT_003, "8.4.7 TEST_PTX_CPX_POW_S11_OPT_003", default(TestGroup), "8.4.7");
            test.IsSelected = true;
            // The CSV row is expected to print this result as "PASS".
            test.TestResultObject.UpdateTestResult(TestResult.PASS);
            // As the engine leaves a finished test: its details, the JSON test record and the selection.
            Testinformation record = new Testinformation { TestId = "8.4.7", TestName = test.DisplayName, TestResult = "Pass",
                Measurements = new[] { global::QiDataModelTPR.MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Vrect, "", 5.1, Measurement_Unit.Volt) } };
            // The same test object sits in this entry, in the selected list and in the MOI list,
            // so a sub test added later through SelectedTestCaseList reaches the reports too.
            CommonHelper.resultsKeeper = new List<ResultsKeeperInfo> { new ResultsKeeperInfo { updatedTestCaseDetails = test, QiTestinfo = record } };
            CommonHelper.SelectedTestCaseList = new List<TestCaseDetails> { test };
            CommonHelper.AllMoiTestList = new Dictionary<QIAppMode, List<TestCaseDetails>> { { default(QIAppMode), new List<TestCaseDetails> { test } } };
            CommonHelper.testNotRequiredSet = new HashSet<string>();

            GRL_Report_Module report = new GRL_Report_Module();
            report.m_SelectHTML = true;
            report.m_SelectCSV = true;
            report.m_SelectTestResults = true;
            // As the engine takes them before a report: the DUT, lab and engineer as the report
            // inputs route stores them.
            FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.DUTmodel, "Pad-1");
            FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.DUT_SerialNumber, "SN-0007");
            FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.TestLabName, "Loopback Lab");
            FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.TesterName, "E. Loop");
            // This must follow the four updates above: the HTML test expects the lab, engineer and
            // DUT serial set here.
            report.UpdateInputProperties();
            return report;
        }

        public void Dispose()
        {
            Directory.Delete(m_Folder, true);
        }

        [Fact]
        public void HtmlReportListsThePropertyTableAndTheTestResult()
        {
            // The folder is passed with a trailing separator, the same form the constructor gives
            // the property bag.
            m_Report.GenerateHTML_Report("01/02/2025 10:00:00", m_Folder + Path.DirectorySeparatorChar);

            // Single() throws unless exactly one HTML file was written.
            string html = File.ReadAllText(Directory.GetFiles(m_Folder, "*.html").Single());
            Assert.StartsWith("<!DOCTYPE html>", html);
            Assert.Contains("<h2>Controller and Instrument Information</h2>", html);
            Assert.Contains(">Firmware Version</td>", html);
            Assert.Contains(">3.0.7</td>", html);
            Assert.Contains(">Loopback Lab</td>", html);
            Assert.Contains(">E. Loop</td>", html);
            Assert.Contains(">SN-0007</td>", html);
            Assert.Contains("Compliance Test Summary", html);
            Assert.Contains("href=#PKT8.4.7", html);
            Assert.True(File.Exists(Path.Combine(FWAppObj.FWHost.CurrentReportFolder, Path.GetFileName(Directory.GetFiles(m_Folder, "*.html").Single()))));
        }

        [Fact]
        public void CsvReportListsThePropertyTableAndTheTestSummary()
        {
            m_Report.GenerateCSV_Report("01/02/2025 10:00:00", m_Folder + Path.DirectorySeparatorChar);

            string[] lines = File.ReadAllLines(Directory.GetFiles(m_Folder, "*.csv").Single());
            Assert.Contains("Test Lab: ,Loopback Lab", lines);
            Assert.Contains("Firmware Version,3.0.7", lines);
            Assert.Contains("Tester Serial,C3-0042", lines);
            // Expected columns: row number, test id, display name, result.
            Assert.Contains("1,8.4.7,8.4.7 TEST_PTX_CPX_POW_S11_OPT_003,PASS", lines);
        }

        [Fact]
        public void PdfReportIsWritten()
        {
            // The PDF generator reports success as a bool and takes a timestamp in a shorter form
            // than the HTML and CSV generators.
            Assert.True(m_Report.GenerateParentPDF_Report("010225_1000", m_Folder + Path.DirectorySeparatorChar));

            string pdf = Directory.GetFiles(m_Folder, "*.pdf").Single();
            byte[] head = File.ReadAllBytes(pdf).Take(5).ToArray();
            // Only the five-byte PDF header is checked; the layout is left to the next test.
            Assert.Equal("%PDF-", System.Text.Encoding.ASCII.GetString(head));
        }

        [Fact]
        public void PdfReportWritesTheDescriptionOfASubTestWithStepsOnce()
        {
            // The sub test has both a description and a child step; the assertions below require
            // the child to print and the description to print exactly once.
            QITestResult load = new QITestResult("Load step");
            load.UpdateTestDesc("Ripple within limit");
            load.AddTest(new QITestResult("Settle step"));
            CommonHelper.SelectedTestCaseList.Single().TestResultObject.AddTest(load);

            Assert.True(m_Report.GenerateParentPDF_Report("010225_1000", m_Folder + Path.DirectorySeparatorChar));

            string text = PdfText(File.ReadAllBytes(Directory.GetFiles(m_Folder, "*.pdf").Single()));
            Assert.Contains("Settle step", text);
            Assert.Single(Regex.Matches(text, "Ripple within limit"));
        }

        /// <summary>
        /// The words a PDF shows, in order: its Flate streams inflated, and the glyph strings of
        /// its text operators read back through the fonts' ToUnicode ranges.
        /// </summary>
        private static string PdfText(byte[] pdf)
        {
            Encoding latin1 = Encoding.GetEncoding("ISO-8859-1");
            // The lookbehind skips "endstream"; each match is taken as the start of a
            // Flate-compressed stream.
            string streams = string.Concat(Regex.Matches(latin1.GetString(pdf), "(?<!end)stream\r?\n").Cast<Match>().Select(m =>
            {
                int start = m.Index + m.Length + 2; // past the zlib header
                // DeflateStream reads raw deflate data, hence the two-byte skip; the MemoryStream
                // spans the rest of the file and decoding ends where the compressed data does.
                using (var inflated = new StreamReader(new DeflateStream(new MemoryStream(pdf, start, pdf.Length - start), CompressionMode.Decompress), latin1))
                    return inflated.ReadToEnd();
            }));
            // Only ranges whose start and end codes are equal are read, each mapping one
            // 4-hex-digit glyph code to one character, for example <0012><0012><0041> to 'A'; a
            // code mapped more than once keeps its first mapping.
            var chars = Regex.Matches(streams, "<(\\w{4})><\\1><(\\w{4})>").Cast<Match>().GroupBy(m => m.Groups[1].Value)
                .ToDictionary(g => g.Key, g => (char)Convert.ToInt32(g.First().Groups[2].Value, 16));
            // Each hex string shown by a Tj operator is cut into 4-digit codes and looked up; a
            // code not in the table throws. Strings are joined with one space, so a phrase can
            // span two Tj strings only at a single space.
            return string.Join(" ", Regex.Matches(streams, "<(\\w*)> Tj").Cast<Match>().Select(m => new string(
                Enumerable.Range(0, m.Groups[1].Length / 4).Select(i => chars[m.Groups[1].Value.Substring(4 * i, 4)]).ToArray())));
        }

        [Fact]
        public void JsonReportHoldsTheTestResult()
        {
            m_Report.GenerateJsonReport("01/02/2025 10:00:00", m_Folder + Path.DirectorySeparatorChar);

            JObject report = JObject.Parse(File.ReadAllText(Directory.GetFiles(m_Folder, "*.json").Single()));
            JToken test = report["TestingScope"].Single();
            Assert.Equal("8.4.7", (string)test["TestId"]);
            Assert.Equal("PASS", ((string)test["TestResult"]).ToUpper());
            // The measurement was built with Measurement_Unit.Volt, expected here as the BaseUnit
            // text.
            Assert.Equal("Volt", (string)test["Measurements"][0]["BaseUnit"]);
            // The tool block comes from what the tester reported into the property bag.
            Assert.Equal("C3-0042", (string)report["TestToolInfo"]["SerialNumber"]);
            // Expected from the ELoadandPPSVersion value of 2.6 set in the constructor.
            Assert.Equal("E-2.6", (string)report["TestToolInfo"]["HardwareVersion"]);
        }

        // The report viewer's reports of a saved JSON report, and the final report of a saved project.

        [Fact]
        public void OfflinePdfReportOfAPtxWithoutItsOptionalListsKeepsTheRowsAfterThem()
        {
            // The DUT block gives only the power modes, so the optional GRQ list has nothing to
            // print; the rows after it must still appear, with the missing multiple-TX value
            // printed as No.
            byte[] pdf = new ReportAnalyzerService().GenerateJsonPDF_Report(JObject.Parse(
                "{ 'DutInfo': { 'DutType': 'PTx', 'PTx': { 'SupportedPowerModes': 'BPP' } } }"));

            string text = PdfText(pdf);
            Assert.Contains("SUPPORTED OPTIONAL GRQ REQUESTS :", text);
            Assert.Contains("SUPPORTED POWER MODES : BPP", text);
            Assert.Contains("MULTIPLE TX PTX : No", text);
        }

        [Fact]
        public void FinalReportOfAProjectSavedWithoutItsConfigurationIsRefusedAsInvalid()
        {
            string project = Path.Combine(m_Folder, "Pad-1.gproj");
            // The project names its app module but carries a null configuration.
            File.WriteAllText(project, "{ \"appModule\": \"C3_TPR\", \"testBkpProjectConfiguration\": null }");

            var result = CommonHelper.PutGProjFinalReport(project);

            Assert.Equal("FAIL", result.passOrFail);
            // The message is built from the host's ApplicationLoc, so it follows the configured
            // application.
            Assert.Equal("Invalid Project was loaded, Please load the " + FWAppObj.FWHost.ApplicationLoc + " Project File.", result.description);
        }
    }
}
