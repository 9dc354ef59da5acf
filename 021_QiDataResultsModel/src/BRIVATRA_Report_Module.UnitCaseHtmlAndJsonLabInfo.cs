/*
 * Builds an HTML report that sets unit test cases beside a second list of test cases, and has
 * helpers that fill parts of a JSON test report. The report method picks one of two layouts from
 * the mode flag. In exerciser mode each unit test is compared with the sample test at the same
 * index. Otherwise each unit test is compared with a matching entry of an optional
 * modification-result list. Both layouts write a summary table and then a detailed table built
 * from GetPrimaryTestResultsHtml output, and the file is produced only after every table has been
 * built. The helpers read shared application state to choose the JSON file name, app mode, profile
 * string and capability object, and copy the schema version, lab details, tool firmware version
 * and test scope text into a TestReport.
 */
using AppFrameWork;
using WelriNo;
using LordeLix;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using static AppFrameWork.EnumHelper;
using Document = MigraDocCore.DocumentObjectModel.Document;
using QIHelperTPT = ElteNor.QIHelper;

namespace QiDataResultsModel
{
    public partial class BRIVATRA_Report_Module
    {
        /// <summary>
        /// Writes the unit-case report file into folderLoc. The name is the mode prefix plus a
        /// fixed suffix, so a second run in the same mode replaces the earlier file. In both modes
        /// the row count is the smaller of the unit and sample list sizes. In both modes every
        /// sample entry within that count still gets its own block in the detailed table.
        /// Exceptions are logged and rethrown to the caller.
        /// </summary>
        public void GenerateHTMLReportforUnitCase(string folderLoc, bool IsExerciserMode, List<TestCaseDetails> testobjsUnitcases, List<TestCaseDetails> testObjsGoldenSample, List<UnitTestcaseResult> unitTestCaseResults = null)
        {
            // Every table is collected in this object first and goes to disk only in the finally
            // block.
            ReportHtml htmlObj = new ReportHtml();
            string mode = "AutomationMode";
            if (IsExerciserMode)
                mode = "ECMode";
            // Example: with IsExerciserMode true and folderLoc "out", the path is
            // out\ECMode_UnitTestcases_BRIVATRA_C3_Report.html.
            string reportFilename = folderLoc + "\\" + mode + "_UnitTestcases_BRIVATRA_C3_Report" + ".html";
            htmlObj.AddTitleWithBrivatraLogo(mode + "_Unit Test cases " + ApplicationDisplayName + " Test Report");
            // Opening the writer with append set to false creates or truncates the target file
            // straight away. If a later step throws, that empty file is left behind in place of an
            // older report.
            StreamWriter sw = new StreamWriter(reportFilename, false, System.Text.Encoding.GetEncoding("windows-1250"));
            // Set only after both tables of the chosen layout are added. The finally block uses it
            // to decide whether CreateHtmlDoc runs.
            bool reportBuilt = false;
            try
            {
                // Exerciser mode compares unit and sample results directly. The other branch
                // compares each unit result with the modification result list.
                if (IsExerciserMode)
                {
                    #region Result Summary
                    // The summary header has six columns: serial number, unit test name and
                    // result, sample test name and result, and the overall match verdict.
                    HtmlTable table7 = new HtmlTable("Result Summary", 0, 0, 0, 2, "");
                    List<HtmlColumn> lisHtmlTabColumn = new List<HtmlColumn>();
                    HtmlColumn objtabColumn = new HtmlColumn("Sl No", 100, 0, false, HorizontalAlign.Left, Color.Empty);
                    lisHtmlTabColumn.Add(objtabColumn);
                    objtabColumn = new HtmlColumn("Unit Test", 500, 0, false, HorizontalAlign.Left, Color.Empty);
                    lisHtmlTabColumn.Add(objtabColumn);
                    objtabColumn = new HtmlColumn("Unit Test Result", 210, 0, false, HorizontalAlign.Left, Color.Empty);
                    lisHtmlTabColumn.Add(objtabColumn);
                    objtabColumn = new HtmlColumn("Sample Test", 500, 0, false, HorizontalAlign.Left, Color.Empty);
                    lisHtmlTabColumn.Add(objtabColumn);
                    objtabColumn = new HtmlColumn("Sample Test Result", 210, 0, false, HorizontalAlign.Left, Color.Empty);
                    lisHtmlTabColumn.Add(objtabColumn);

                    objtabColumn = new HtmlColumn("Overall Result", 200, 0, false, HorizontalAlign.Left, Color.Empty);
                    lisHtmlTabColumn.Add(objtabColumn);

                    // The first row is added with the header flag set. Every data row after it
                    // passes false.
                    table7.AddTableRow(lisHtmlTabColumn, true, -1, "null", -1);
                    int maxCount = 0;
                    // Both lists are indexed up to the shorter count, so extra entries in the
                    // longer list are left out of the report.
                    maxCount = Math.Min(testobjsUnitcases.Count, testObjsGoldenSample.Count);
                    // Suffix counter for repeated names. It starts at 2, so the second occurrence
                    // becomes "Name-2", and it is never reset. Names A, A, B, B therefore show as
                    // A, A-2, B, B-3.
                    int ds = 2;
                    TestCaseDetails objdupTestcase = null;
                    for (int i = 0; i < maxCount; i++)
                    {
                        TestCaseDetails objUnitTestcase = testobjsUnitcases[i];
                        TestCaseDetails objSampleTestcase = testObjsGoldenSample[i];

                        lisHtmlTabColumn = new List<HtmlColumn>();
                        objtabColumn = new HtmlColumn((i + 1).ToString(), 100, 0, false, HorizontalAlign.Left, Color.Empty);
                        lisHtmlTabColumn.Add(objtabColumn);

                        // Only the previous row's name is compared, so a repeat shows a suffix
                        // only when it directly follows the same name. On the first row
                        // objdupTestcase is null, the null-conditional gives null, and no suffix
                        // is added.
                        if (objdupTestcase?.TestResultObject.TestName == objUnitTestcase.TestResultObject.TestName)
                        {
                            objtabColumn = new HtmlColumn(objUnitTestcase.TestResultObject.TestName + "-" + ds.ToString(), 500, 0, false, HorizontalAlign.Left, Color.Empty);
                            ds++;
                            lisHtmlTabColumn.Add(objtabColumn);
                        }
                        else
                        {
                            objtabColumn = new HtmlColumn(objUnitTestcase.TestResultObject.TestName, 500, 0, false, HorizontalAlign.Left, Color.Empty);
                            lisHtmlTabColumn.Add(objtabColumn);
                        }

                        objtabColumn = new HtmlColumn(objUnitTestcase.TestResultObject.TestResult.ToString(), 210, 0, false, HorizontalAlign.Left, Color.Empty);
                        lisHtmlTabColumn.Add(objtabColumn);
                        objtabColumn = new HtmlColumn(objSampleTestcase.TestResultObject.TestName, 500, 0, false, HorizontalAlign.Left, Color.Empty);
                        lisHtmlTabColumn.Add(objtabColumn);
                        objtabColumn = new HtmlColumn(objSampleTestcase.TestResultObject.TestResult.ToString(), 210, 0, false, HorizontalAlign.Left, Color.Empty);
                        lisHtmlTabColumn.Add(objtabColumn);

                        // The verdict compares only the two TestResult values, not the names. For
                        // example, Pass against Fail gives "Mis-Match".
                        string strResult = "Matched";
                        if (objUnitTestcase.TestResultObject.TestResult != objSampleTestcase.TestResultObject.TestResult)
                            strResult = "Mis-Match";
                        // Unlike the other cells, the overall-result column is built with the
                        // fourth constructor argument set to true.
                        objtabColumn = new HtmlColumn(strResult, 200, 0, true, HorizontalAlign.Left, Color.Empty);
                        lisHtmlTabColumn.Add(objtabColumn);
                        table7.AddTableRow(lisHtmlTabColumn, false, -1, "null", -1);
                        // Remember this row's test case so the next iteration can detect a
                        // repeated name.
                        objdupTestcase = objUnitTestcase;
                    }
                    htmlObj.AddTable(table7);
                    #endregion
                    #region Primary Test Result
                    // Collects one heading plus its detail lines per test. Each index adds two
                    // entries, unit first and then sample, so the detailed table alternates
                    // between them.
                    List<HtmlDetailResult> objHtmlList = new List<HtmlDetailResult>();
                    int tempSerialNo1 = 0;

                    // Uses the same maxCount as the summary, so summary rows and detail blocks
                    // cover the same indices.
                    for (int i = 0; i < maxCount; i++)
                    {
                        TestCaseDetails objUnitTestcase = testobjsUnitcases[i];
                        TestCaseDetails objSampleTestcase = testObjsGoldenSample[i];
                        {
                            #region Unit Test
                            // These shared fields are reset before each pair of
                            // GetPrimaryTestResultsHtml calls. This way every test case starts
                            // from the same values, whatever an earlier iteration left in them.
                            _mIPrimTestPrefix = 5;
                            _mISecTestPrefix = 10;
                            // Both result lists are fetched before either is processed. Each is
                            // split into its first line, which becomes the heading, and the
                            // remaining lines, which become detail rows.
                            List<HtmlLineDetail> htmllinedetail = GetPrimaryTestResultsHtml(objUnitTestcase.TestResultObject, objUnitTestcase.TestId);
                            List<HtmlLineDetail> objHtmlLis = GetPrimaryTestResultsHtml(objSampleTestcase.TestResultObject, objSampleTestcase.TestId);
                            List<HtmlLineDetail> objHtmlHeadList = new List<HtmlLineDetail>();
                            int countin = 0;
                            // The serial number goes up once per index and is shared by the unit
                            // heading and the sample heading, so both read "1.", then both read
                            // "2.".
                            tempSerialNo1++;
                            HtmlTitleAndLink objlocalhtmlTitleAndLink = new HtmlTitleAndLink();
                            foreach (HtmlLineDetail obj in htmllinedetail)
                            {
                                // The first line becomes the heading. Every later line goes into
                                // objHtmlHeadList. If GetPrimaryTestResultsHtml returns an empty
                                // list, the heading object keeps its default values but is still
                                // added.
                                if (countin == 0)
                                {
                                    // Splits on every colon, but only the first two pieces are
                                    // used. Example: "Voltage check: Pass" gives heading "1.
                                    // UnitTest: - Voltage check  Pass" and HeadResultData "Pass".
                                    // With no colon, the whole line is used and HeadResultData
                                    // stays unset.
                                    string[] inresult = Regex.Split(obj.LineDetail, @":");
                                    if (inresult.Length < 2)
                                    {
                                        objlocalhtmlTitleAndLink.HeadDetailData = tempSerialNo1.ToString() + ".  UnitTest: - " + obj.LineDetail;
                                    }
                                    else
                                    {
                                        objlocalhtmlTitleAndLink.HeadDetailData = tempSerialNo1.ToString() + ".  UnitTest: - " + inresult[0] + " " + inresult[1];
                                        objlocalhtmlTitleAndLink.HeadResultData = inresult[1].Trim();
                                    }
                                    objlocalhtmlTitleAndLink.TestResultDetails = obj.TestResultDetails;
                                    // The anchor name is "PKT" followed by the test id. The
                                    // detailed table writes it into the heading row.
                                    objlocalhtmlTitleAndLink.Linkdatavalue = "PKT" + objUnitTestcase.TestId;
                                    objlocalhtmlTitleAndLink.Linktargetvalue = objUnitTestcase.TestId;
                                }
                                else
                                    objHtmlHeadList.Add(obj);
                                countin++;
                            }
                            // The unit block is added before the sample block, which keeps the
                            // unit-then-sample order within each index.
                            objHtmlList.Add(new HtmlDetailResult(objlocalhtmlTitleAndLink, objHtmlHeadList));
                            #endregion
                            #region sample Test
                            // Fresh list, counter and heading object so that nothing from the unit
                            // block leaks into the sample block.
                            objHtmlHeadList = new List<HtmlLineDetail>();
                            countin = 0;
                            objlocalhtmlTitleAndLink = new HtmlTitleAndLink();
                            foreach (HtmlLineDetail obj in objHtmlLis)
                            {
                                if (countin == 0)
                                {
                                    string[] inresult = Regex.Split(obj.LineDetail, @":");
                                    if (inresult.Length < 2)
                                    {
                                        // The no-colon sample branch puts three spaces after the
                                        // serial number, while the other branches use two. The
                                        // heading text differs only in that spacing.
                                        objlocalhtmlTitleAndLink.HeadDetailData = tempSerialNo1.ToString() + ".   Sample:- " + obj.LineDetail;
                                    }
                                    else
                                    {
                                        objlocalhtmlTitleAndLink.HeadDetailData = tempSerialNo1.ToString() + ".  Sample:- " + inresult[0] + " " + inresult[1];
                                        objlocalhtmlTitleAndLink.HeadResultData = inresult[1].Trim();
                                    }
                                    objlocalhtmlTitleAndLink.TestResultDetails = obj.TestResultDetails;
                                    objlocalhtmlTitleAndLink.Linkdatavalue = "PKT" + objSampleTestcase.TestId;
                                    objlocalhtmlTitleAndLink.Linktargetvalue = objSampleTestcase.TestId;
                                }
                                else
                                    objHtmlHeadList.Add(obj);
                                countin++;
                            }
                            objHtmlList.Add(new HtmlDetailResult(objlocalhtmlTitleAndLink, objHtmlHeadList));

                            #endregion
                        }
                    }
                    // Detail table with two columns: a colored status cell and the description
                    // text.
                    HtmlTable table3 = new HtmlTable("Detailed Compliance Test Result", 0, 0, 0, 2, "");
                    lisHtmlTabColumn = new List<HtmlColumn>();

                    objtabColumn = new HtmlColumn("Test Status", 160, 0, false, HorizontalAlign.Left, Color.Empty);
                    lisHtmlTabColumn.Add(objtabColumn);
                    objtabColumn = new HtmlColumn("Test Description", 1458, 0, false, HorizontalAlign.Left, Color.Empty);
                    lisHtmlTabColumn.Add(objtabColumn);
                    table3.AddTableRow(lisHtmlTabColumn, true, -1, "null", -1);
                    // One heading row per collected block, followed by one row per detail line of
                    // that block.
                    foreach (HtmlDetailResult objl in objHtmlList)
                    {
                        string strTestResultDetails = "";
                        lisHtmlTabColumn = new List<HtmlColumn>();
                        // The heading text goes through AddSpace before it is placed in the
                        // description column.
                        string strdres = AddSpace(objl.ObjhtmlTitleAndLinkDetail.HeadDetailData);
                        // The "PKT" anchor is appended only when the heading's result is not NA.
                        // NA headings show the plain text.
                        if (objl.ObjhtmlTitleAndLinkDetail.TestResultDetails != TestResult.NA)
                        {
                            strTestResultDetails = strdres + " <a style=\"FONT-SIZE: 10pt;FONT-WEIGHT: bold; \"  name=" + objl.ObjhtmlTitleAndLinkDetail.Linkdatavalue + " href=#";
                        }
                        else
                            strTestResultDetails = strdres;
                        // AddColorToResult turns the result value into the status cell content for
                        // both heading rows and detail rows.
                        objtabColumn = new HtmlColumn(AddColorToResult(objl.ObjhtmlTitleAndLinkDetail.TestResultDetails), 160, 0, false, HorizontalAlign.Left, Color.Empty);
                        lisHtmlTabColumn.Add(objtabColumn);
                        objtabColumn = new HtmlColumn(strTestResultDetails, 1450, 0, false, HorizontalAlign.Left, Color.Empty);
                        lisHtmlTabColumn.Add(objtabColumn);
                        // Heading rows use the longer AddTableRow overload with a trailing true.
                        // Detail rows below use the short form.
                        table3.AddTableRow(lisHtmlTabColumn, false, -1, "null", -1, "null", -1, true);
                        // Blocks whose result list had only a heading line produce no detail rows.
                        if (objl.ListHtmlLineDetail.Count > 0)
                        {
                            foreach (HtmlLineDetail obj in objl.ListHtmlLineDetail)
                            {
                                HorizontalAlign horizantalAlign = HorizontalAlign.Left;

                                lisHtmlTabColumn = new List<HtmlColumn>();
                                objtabColumn = new HtmlColumn(AddColorToResult(obj.TestResultDetails), 160, 0, false, HorizontalAlign.Left, Color.Empty);
                                lisHtmlTabColumn.Add(objtabColumn);
                                string strMarrryvalue = obj.LineDetail;
                                // The literal string "null", not a null reference, marks a line
                                // with no link. Any other value adds a link to "#Packet" followed
                                // by that value, shown with LinkDisplayString.
                                if (obj.LinkDataValue != "null")
                                {
                                    strMarrryvalue = obj.LineDetail + " #<a  href=#Packet" + obj.LinkDataValue + "> " + obj.LinkDisplayString + " </a>";
                                }

                                objtabColumn = new HtmlColumn(strMarrryvalue, 1458, 0, false, HorizontalAlign.Left, Color.Empty);
                                lisHtmlTabColumn.Add(objtabColumn);
                                table3.AddTableRow(lisHtmlTabColumn, false, -1, "null", -1);
                            }
                        }
                    }
                    htmlObj.AddTable(table3);
                    #endregion
                }
                else
                {
                    #region Result Summary
                    // Automation-mode layout. The summary has the same serial, name and result
                    // columns, but the sample columns are replaced by the modification text and
                    // the modified result.
                    HtmlTable table7 = new HtmlTable("Result Summary", 0, 0, 0, 2, "");
                    List<HtmlColumn> lisHtmlTabColumn = new List<HtmlColumn>();
                    HtmlColumn objtabColumn = new HtmlColumn("Sl No", 100, 0, false, HorizontalAlign.Left, Color.Empty);
                    lisHtmlTabColumn.Add(objtabColumn);
                    objtabColumn = new HtmlColumn("Unit Test", 500, 0, false, HorizontalAlign.Left, Color.Empty);
                    lisHtmlTabColumn.Add(objtabColumn);
                    objtabColumn = new HtmlColumn("Unit Test Result", 210, 0, false, HorizontalAlign.Left, Color.Empty);
                    lisHtmlTabColumn.Add(objtabColumn);

                    objtabColumn = new HtmlColumn("Modifications ", 500, 0, false, HorizontalAlign.Left, Color.Empty);
                    lisHtmlTabColumn.Add(objtabColumn);
                    objtabColumn = new HtmlColumn("Modified Result", 210, 0, false, HorizontalAlign.Left, Color.Empty);
                    lisHtmlTabColumn.Add(objtabColumn);

                    objtabColumn = new HtmlColumn("Overall Result", 200, 0, false, HorizontalAlign.Left, Color.Empty);
                    lisHtmlTabColumn.Add(objtabColumn);

                    table7.AddTableRow(lisHtmlTabColumn, true, -1, "null", -1);
                    int maxCount = 0;
                    // The sample list still limits the row count here even though its results are
                    // not shown in this summary. unitTestCaseResults is read at the same index i.
                    maxCount = Math.Min(testobjsUnitcases.Count, testObjsGoldenSample.Count);
                    int ds = 2;
                    TestCaseDetails objdupTestcase = null;
                    for (int i = 0; i < maxCount; i++)
                    {
                        TestCaseDetails objUnitTestcase = testobjsUnitcases[i];
                        TestCaseDetails objSampleTestcase = testObjsGoldenSample[i];
                        // Without a result list, every row uses a freshly constructed
                        // UnitTestcaseResult, so its default StrModifiedData and Result fill the
                        // last columns.
                        UnitTestcaseResult unitTestCaseResult = new UnitTestcaseResult();
                        if (unitTestCaseResults != null)
                            unitTestCaseResult = unitTestCaseResults[i];
                        lisHtmlTabColumn = new List<HtmlColumn>();
                        objtabColumn = new HtmlColumn((i + 1).ToString(), 100, 0, false, HorizontalAlign.Left, Color.Empty);
                        lisHtmlTabColumn.Add(objtabColumn);

                        // This layout names rows by DisplayName instead of
                        // TestResultObject.TestName. Repeats get the same "-2", "-3" suffixing,
                        // and the counter is never reset.
                        if (objdupTestcase?.DisplayName == objUnitTestcase.DisplayName)
                        {
                            objtabColumn = new HtmlColumn(objUnitTestcase.DisplayName + "-" + ds.ToString(), 500, 0, false, HorizontalAlign.Left, Color.Empty);
                            ds++;
                            lisHtmlTabColumn.Add(objtabColumn);
                        }
                        else
                        {
                            objtabColumn = new HtmlColumn(objUnitTestcase.DisplayName, 500, 0, false, HorizontalAlign.Left, Color.Empty);
                            lisHtmlTabColumn.Add(objtabColumn);
                        }

                        objtabColumn = new HtmlColumn(objUnitTestcase.TestResultObject.TestResult.ToString(), 210, 0, false, HorizontalAlign.Left, Color.Empty);
                        lisHtmlTabColumn.Add(objtabColumn);
                        // Only a non-empty modification string is shown. An empty string gives an
                        // empty cell.
                        if (unitTestCaseResult.StrModifiedData != "")
                            objtabColumn = new HtmlColumn(unitTestCaseResult.StrModifiedData.ToString(), 500, 0, false, HorizontalAlign.Left, Color.Empty);
                        else
                            objtabColumn = new HtmlColumn("", 500, 0, false, HorizontalAlign.Left, Color.Empty);
                        lisHtmlTabColumn.Add(objtabColumn);
                        objtabColumn = new HtmlColumn(unitTestCaseResult.Result.ToString(), 210, 0, false, HorizontalAlign.Left, Color.Empty);
                        lisHtmlTabColumn.Add(objtabColumn);

                        string strResult = "Matched";
                        // The verdict compares the unit test's own result with the modified
                        // result. It gives "Matched" only when the two are equal.
                        if (objUnitTestcase.TestResultObject.TestResult != unitTestCaseResult.Result)
                            strResult = "Mis-Match";
                        objtabColumn = new HtmlColumn(strResult, 200, 0, true, HorizontalAlign.Left, Color.Empty);
                        lisHtmlTabColumn.Add(objtabColumn);
                        table7.AddTableRow(lisHtmlTabColumn, false, -1, "null", -1);
                        // Remember this row's test case so the next iteration can detect a
                        // repeated DisplayName.
                        objdupTestcase = objUnitTestcase;
                    }
                    htmlObj.AddTable(table7);
                    #endregion
                    #region Primary Test Result
                    // Same detail collection as in exerciser mode. It still renders both the unit
                    // test and the sample test at each index.
                    List<HtmlDetailResult> objHtmlList = new List<HtmlDetailResult>();
                    int tempSerialNo = 0;

                    for (int i = 0; i < maxCount; i++)
                    {
                        TestCaseDetails objUnitTestcase = testobjsUnitcases[i];
                        TestCaseDetails objSampleTestcase = testObjsGoldenSample[i];
                        {
                            #region Unit Test
                            // Reset before each pair of calls, for the same reason as in the
                            // exerciser branch.
                            _mIPrimTestPrefix = 5;
                            _mISecTestPrefix = 10;
                            List<HtmlLineDetail> htmllinedetail = GetPrimaryTestResultsHtml(objUnitTestcase.TestResultObject, objUnitTestcase.TestId);
                            // Sample results are fetched here even in automation mode and appear
                            // as "Sample:-" blocks in the detailed table.
                            List<HtmlLineDetail> objHtmlLis = GetPrimaryTestResultsHtml(objSampleTestcase.TestResultObject, objSampleTestcase.TestId);
                            List<HtmlLineDetail> objHtmlHeadList = new List<HtmlLineDetail>();
                            int countin = 0;
                            tempSerialNo++;
                            HtmlTitleAndLink objlocalhtmlTitleAndLink = new HtmlTitleAndLink();
                            foreach (HtmlLineDetail obj in htmllinedetail)
                            {
                                if (countin == 0)
                                {
                                    string[] inresult = Regex.Split(obj.LineDetail, @":");
                                    if (inresult.Length < 2)
                                    {
                                        objlocalhtmlTitleAndLink.HeadDetailData = tempSerialNo.ToString() + ".  UnitTest: - " + obj.LineDetail;
                                    }
                                    else
                                    {
                                        objlocalhtmlTitleAndLink.HeadDetailData = tempSerialNo.ToString() + ".  UnitTest: - " + inresult[0] + " " + inresult[1];
                                        objlocalhtmlTitleAndLink.HeadResultData = inresult[1].Trim();
                                    }
                                    objlocalhtmlTitleAndLink.TestResultDetails = obj.TestResultDetails;
                                    objlocalhtmlTitleAndLink.Linkdatavalue = "PKT" + objUnitTestcase.TestId;
                                    objlocalhtmlTitleAndLink.Linktargetvalue = objUnitTestcase.TestId;
                                }
                                else
                                    objHtmlHeadList.Add(obj);
                                countin++;
                            }
                            objHtmlList.Add(new HtmlDetailResult(objlocalhtmlTitleAndLink, objHtmlHeadList));
                            #endregion
                            #region sample Test
                            objHtmlHeadList = new List<HtmlLineDetail>();
                            countin = 0;
                            objlocalhtmlTitleAndLink = new HtmlTitleAndLink();
                            foreach (HtmlLineDetail obj in objHtmlLis)
                            {
                                if (countin == 0)
                                {
                                    string[] inresult = Regex.Split(obj.LineDetail, @":");
                                    if (inresult.Length < 2)
                                    {
                                        objlocalhtmlTitleAndLink.HeadDetailData = tempSerialNo.ToString() + ".   Sample:- " + obj.LineDetail;
                                    }
                                    else
                                    {
                                        objlocalhtmlTitleAndLink.HeadDetailData = tempSerialNo.ToString() + ".  Sample:- " + inresult[0] + " " + inresult[1];
                                        objlocalhtmlTitleAndLink.HeadResultData = inresult[1].Trim();
                                    }
                                    objlocalhtmlTitleAndLink.TestResultDetails = obj.TestResultDetails;
                                    objlocalhtmlTitleAndLink.Linkdatavalue = "PKT" + objSampleTestcase.TestId;
                                    objlocalhtmlTitleAndLink.Linktargetvalue = objSampleTestcase.TestId;
                                }
                                else
                                    objHtmlHeadList.Add(obj);
                                countin++;
                            }
                            objHtmlList.Add(new HtmlDetailResult(objlocalhtmlTitleAndLink, objHtmlHeadList));

                            #endregion
                        }
                    }
                    // Same two-column detail table as in the exerciser branch, built from this
                    // branch's collected blocks.
                    HtmlTable table3 = new HtmlTable("Detailed Compliance Test Result", 0, 0, 0, 2, "");
                    lisHtmlTabColumn = new List<HtmlColumn>();

                    objtabColumn = new HtmlColumn("Test Status", 160, 0, false, HorizontalAlign.Left, Color.Empty);
                    lisHtmlTabColumn.Add(objtabColumn);
                    objtabColumn = new HtmlColumn("Test Description", 1458, 0, false, HorizontalAlign.Left, Color.Empty);
                    lisHtmlTabColumn.Add(objtabColumn);
                    table3.AddTableRow(lisHtmlTabColumn, true, -1, "null", -1);
                    // Heading row first, then that block's detail rows, using the same "PKT"
                    // anchor and "null" link rules as the exerciser branch.
                    foreach (HtmlDetailResult objl in objHtmlList)
                    {
                        string strTestResultDetails = "";
                        lisHtmlTabColumn = new List<HtmlColumn>();
                        string strdres = AddSpace(objl.ObjhtmlTitleAndLinkDetail.HeadDetailData);
                        if (objl.ObjhtmlTitleAndLinkDetail.TestResultDetails != TestResult.NA)
                        {
                            strTestResultDetails = strdres + " <a style=\"FONT-SIZE: 10pt;FONT-WEIGHT: bold; \"  name=" + objl.ObjhtmlTitleAndLinkDetail.Linkdatavalue + " href=#";
                        }
                        else
                            strTestResultDetails = strdres;
                        objtabColumn = new HtmlColumn(AddColorToResult(objl.ObjhtmlTitleAndLinkDetail.TestResultDetails), 160, 0, false, HorizontalAlign.Left, Color.Empty);
                        lisHtmlTabColumn.Add(objtabColumn);
                        objtabColumn = new HtmlColumn(strTestResultDetails, 1450, 0, false, HorizontalAlign.Left, Color.Empty);
                        lisHtmlTabColumn.Add(objtabColumn);
                        table3.AddTableRow(lisHtmlTabColumn, false, -1, "null", -1, "null", -1, true);
                        if (objl.ListHtmlLineDetail.Count > 0)
                        {
                            foreach (HtmlLineDetail obj in objl.ListHtmlLineDetail)
                            {
                                HorizontalAlign horizantalAlign = HorizontalAlign.Left;

                                lisHtmlTabColumn = new List<HtmlColumn>();
                                objtabColumn = new HtmlColumn(AddColorToResult(obj.TestResultDetails), 160, 0, false, HorizontalAlign.Left, Color.Empty);
                                lisHtmlTabColumn.Add(objtabColumn);
                                string strMarrryvalue = obj.LineDetail;
                                if (obj.LinkDataValue != "null")
                                {
                                    strMarrryvalue = obj.LineDetail + " #<a  href=#Packet" + obj.LinkDataValue + "> " + obj.LinkDisplayString + " </a>";
                                }

                                objtabColumn = new HtmlColumn(strMarrryvalue, 1458, 0, false, HorizontalAlign.Left, Color.Empty);
                                lisHtmlTabColumn.Add(objtabColumn);
                                table3.AddTableRow(lisHtmlTabColumn, false, -1, "null", -1);
                            }
                        }
                    }
                    htmlObj.AddTable(table3);
                    #endregion
                }
                // Reached only if every table in the chosen branch was added without an exception.
                reportBuilt = true;
            }

            catch (Exception ex)
            {
                // Logs the error with the method name and rethrows. The finally block still closes
                // the writer, and no HTML is generated.
                HostRef.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - ", ex);
                throw;
            }
            finally
            {
                // The writer is closed before CreateHtmlDoc runs, so it no longer holds the file
                // that CreateHtmlDoc writes.
                sw.Close();
                // The report is written only when all tables were built.
                if (reportBuilt)
                    htmlObj.CreateHtmlDoc(reportFilename);
            }
        }
        /// <summary>
        /// Returns the JSON report file name and the app mode, profile text and capability object
        /// through out parameters. They come from QIHelper when the host runs a C3_TPR or MPP_TPR
        /// module, and from the aliased ElteNor.QIHelper otherwise. Errors are logged, not thrown,
        /// so callers may get the defaults.
        /// </summary>
        private void GetApplicationReportArtifacts(bool isParentReport, string folderLocation, out QIAppMode tempAppmode, out string DUTprofile, out GetDutCap getDut, out string fileNamejson)
        {
            // Every out parameter is given a default first. If any later step throws and the
            // exception is swallowed, the caller still gets NA, empty strings and a null
            // capability object.
            tempAppmode = QIAppMode.NA;
            QISpecVersion tempQISPecversion = QISpecVersion.QI_2_0;
            DUTprofile = "";
            getDut = null;
            fileNamejson = "";
            try
            {
                // Only these two app modules read the QIHelper statics. Every other module reads
                // the TPT-suffixed members of the aliased helper.
                if (FWAppObj.FWHost.AppMode == AppModule.C3_TPR || FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                {

                    // A parent report uses the fixed final-report name plus ".json". Any other
                    // report adds the short mode name, the manufacturer and model suffix, the
                    // fixed report tag and a timestamp in ddMMyy_HHmmss form. This makes repeated
                    // child reports produce distinct files down to the second.
                    fileNamejson = isParentReport ? folderLocation + "\\" + AppController.GetFinalReportFileName(QIHelper.QIAppmode) + ".json" : folderLocation + "\\" + AppController.getShotNameForAppMode(QIHelper.QIAppmode) + StaticHelpers.getManufacturerAndModelNameSuffix(splStrManufactureTxt, splStrModalNoTxt) + "_BRIVATRA_C3_Report_" + AppFrameWork.StaticHelpers.GetCurrentDateAndTime("ddMMyy_HHmmss") + ".json";

                    tempAppmode = QIHelper.QIAppmode;
                    DUTprofile = QIHelper._dutProfile.ToString();
                    tempQISPecversion = QIHelper.QI_Spec_Version;
                    getDut = QIHelper.objgetCap;
                }
                else
                {
                    // Same naming rule as the branch above, but based on the TPT app mode.
                    fileNamejson = isParentReport ? folderLocation + "\\" + AppController.GetFinalReportFileName(QIHelperTPT.QIAppmodeTPT) + ".json" : folderLocation + "\\" + AppController.getShotNameForAppMode(QIHelperTPT.QIAppmodeTPT) + StaticHelpers.getManufacturerAndModelNameSuffix(splStrManufactureTxt, splStrModalNoTxt) + "_BRIVATRA_C3_Report_" + AppFrameWork.StaticHelpers.GetCurrentDateAndTime("ddMMyy_HHmmss") + ".json";
                    tempAppmode = QIHelperTPT.QIAppmodeTPT;
                    DUTprofile = QIHelperTPT._dutProfileTPT.ToString();
                    tempQISPecversion = QIHelperTPT.QI_Spec_VersionTPT;
                    getDut = QIHelperTPT.objgetCap;
                }
            }
            catch (Exception ex)
            {
                // The failure is logged at the Customer debug level and not rethrown, so the out
                // values set before the failure are what the caller receives.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Customer, string.Format("{0} - {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
        }
        /// <summary>
        /// Sets the schema version on the report. A failure, for example a null report, is logged
        /// and swallowed.
        /// </summary>
        private void UpdateSchemaVersion(TestReport standardTestReportFormat, string schemaVersion)
        {
            try
            {
                standardTestReportFormat.SchemaVersion = schemaVersion;
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - ", ex);
            }
        }
        /// <summary>
        /// Copies six lab fields from the project's report configuration into the report's TestLab
        /// section.
        /// </summary>
        private void UpdateTestLabInfo(TestReport standardTestReportFormat)
        {
            try
            {
                // If a step throws, the fields assigned before it keep their new values, and the
                // error is only logged.
                standardTestReportFormat.TestLab.LabName = AppController.projectConfiguration.ReportConfigurationModel.testLab;
                standardTestReportFormat.TestLab.LabLocation = AppController.projectConfiguration.ReportConfigurationModel.testlablocation;
                standardTestReportFormat.TestLab.LabManager = AppController.projectConfiguration.ReportConfigurationModel.testlabmanager;
                standardTestReportFormat.TestLab.TestEngineer = AppController.projectConfiguration.ReportConfigurationModel.testEngineer;
                standardTestReportFormat.TestLab.EMail = AppController.projectConfiguration.ReportConfigurationModel.email;
                standardTestReportFormat.TestLab.Remarks = AppController.projectConfiguration.ReportConfigurationModel.remarksComments;
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - ", ex);
            }
        }
        /// <summary>
        /// Stores the tool firmware version, preferring a form with ASCII letters removed.
        /// </summary>
        private void UpdateTestToolInfo(TestReport standardTestReportFormat)
        {
            try
            {
                // Every ASCII letter is removed and digits, dots and other characters are kept.
                // For example, "V1.2.3b" becomes "1.2.3".
                standardTestReportFormat.TestToolInfo.FirmwareVersion = Regex.Replace(EthernetEngine.FwVersion, "[A-Za-z]", "");
            }
            catch (Exception)
            {
                // If the replacement throws, for example because FwVersion is null and
                // Regex.Replace rejects a null input, the raw value is stored unchanged.
                standardTestReportFormat.TestToolInfo.FirmwareVersion = EthernetEngine.FwVersion;
            }
        }
        /// <summary>
        /// Returns the display text for a compliance test, falling back to the enum member name.
        /// </summary>
        private string GetTestCaseScopeData(ComplianceTestEnum complianceTest)
        {
            try
            {
                // The true argument is passed through to GetEnumDescription unchanged.
                return AppFrameWork.EnumHelper.GetEnumDescription(complianceTest, true);
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - ", ex);
                // The fallback is the member's name from ToString, so the caller always gets a
                // string even when the description lookup fails.
                return complianceTest.ToString();
            }
        }
    }
}
