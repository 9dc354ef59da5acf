/*
 * Builds the compliance test report as an HTML file and places a copy in the host's current report
 * folder. GenerateParentHTML_Report fills one ReportHtml object in a fixed order: device details,
 * test details, controller and instrument properties, two tables shown only in BSUTest mode, notes
 * and remarks, summary counts, a per-test result summary, and then the detailed results. Its data
 * comes from the class's string fields, named tables in HostRef.ResultsKeeper, and
 * CommonHelper.resultsKeeper, which is filtered once so that the counts, the summary and the
 * details all describe the same tests. The HTML is written to disk only in the finally block, so
 * tables added before an exception still reach the file. Along the way the method sets mFileName,
 * CommonHelper.CurrentReportFilePath and the propTable, BSUTpropTable and TestConfigTable fields.
 */
using AppFrameWork;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Drawing;


using System.Windows.Forms.VisualStyles;


namespace QiDataResultsModel
{
    public partial class BRIVATRA_Report_Module
    {

        #region BRIVATRA Report Module HTML File Start


        /// <summary>
        /// timeStamp goes unchanged into the "Date and Time" row. folderLocation is the folder the
        /// report file is created in before it is copied to FWAppObj.FWHost.CurrentReportFolder.
        /// </summary>
        public void GenerateParentHTML_Report(string timeStamp, string folderLocation)
        {
            int testcaseno = 0;

            ReportHtml objHtmlReport = new ReportHtml();
            // When m_SelectHTML is false, the method returns without creating, writing or copying
            // any file.
            if (m_SelectHTML)
            {


                QIAppMode modeTemp = QIAppMode.NONE;
                string strHeadName = "BSUT";

                // Host mode PRxTest or NONE keeps the "BSUT" heading and takes its mode from
                // LordeLix.QIHelper. Any other mode switches the heading to "PRx" and takes the
                // mode from ElteNor.QIHelper. The chosen mode picks the report file name and the
                // title of the first table.
                if (FWAppObj.FWHost.AppMode == AppModule.PRxTest || FWAppObj.FWHost.AppMode == AppModule.NONE)
                {
                    modeTemp = LordeLix.QIHelper.QIAppmode;
                }
                else
                {
                    strHeadName = "PRx";
                    modeTemp = ElteNor.QIHelper.QIAppmodeTPT;
                }


                // The sanitized copies are only stored in class fields here. The tables below show
                // the unsanitized StrManufactureTxt and StrSerialNoTxt values.
                splStrManufactureTxt = StaticHelpers.RemoveSpecialCharacters(StrManufactureTxt);
                splStrModalNoTxt = StaticHelpers.RemoveSpecialCharacters(StrModalNoTxt);
                splStrSerialNoTxt = StaticHelpers.RemoveSpecialCharacters(StrSerialNoTxt);
                // The path is plain concatenation: folderLocation "D:\Out" and a final report name
                // "R1" give "D:\Out\R1.html". A folderLocation that already ends in a backslash
                // gets a second separator.
                string strHTMLFile = folderLocation + @"\" + AppController.GetFinalReportFileName(modeTemp) + ".html";
                mFileName = strHTMLFile;
                // The finally block copies from CommonHelper.CurrentReportFilePath, so setting it
                // here makes that copy use this file.
                CommonHelper.CurrentReportFilePath = strHTMLFile;

                // Passing false for append creates or truncates the file, so an earlier report at
                // the same path is emptied at once. The writer is never written to and only holds
                // the file open until the finally block.
                StreamWriter twHTMLReport = new StreamWriter(strHTMLFile, false, System.Text.Encoding.GetEncoding("windows-1250"));
                try
                {

                    //----------------Add BRIVATRA Logo ON Left Side and Title---------------
                    objHtmlReport.AddTitleWithBrivatraLogo(ApplicationDisplayName + " Compliance Test Report");
                    // The property bag is read into a local that nothing below uses.
                    PropertyBag BagObj = HostRef.PropertyBag;


                    //Compliance Information:                    
                    HtmlTable objTbl = null;
                    // The first table is titled from strHeadName, for example "BSUT Information"
                    // or "PRx Information".
                    objTbl = new HtmlTable(strHeadName + " Information", 0, 1, 0, 2);

                    List<HtmlColumn> rows = new List<HtmlColumn>();


                    // This placeholder is replaced by the counts from GetTestResultCount before it
                    // is read.
                    TestResultsData testData = new TestResultsData(0, 0, 0, 0, 0, 0, 0);

                    // Each information row is a 300-wide label cell followed by a 500-wide value
                    // cell. A new rows list is made per row because the table keeps the list it is
                    // given.
                    HtmlColumn columnObj = new HtmlColumn("BrandName", 300, 0, false, HorizontalAlign.Left, Color.Empty);
                    rows.Add(columnObj);

                    // A null or empty field becomes an empty-string cell, so every information row
                    // has both cells and no null text reaches HtmlColumn.
                    columnObj = string.IsNullOrEmpty(StrManufactureTxt) == false ? new HtmlColumn(StrManufactureTxt, 500, 0, false, HorizontalAlign.Left, Color.Empty) : new HtmlColumn("", 500, 0, false, HorizontalAlign.Left, Color.Empty);
                    rows.Add(columnObj);


                    // For these rows the second argument is false. The literal "null" strings are
                    // used by this code to mean "no link".
                    objTbl.AddTableRow(rows, false, -1, "null", -1, "null", -1, false);

                    rows = new List<HtmlColumn>();
                    columnObj = new HtmlColumn("Product Name", 300, 0, false, HorizontalAlign.Left, Color.Empty);
                    rows.Add(columnObj);




                    columnObj = string.IsNullOrEmpty(StrProductName) == false ? new HtmlColumn(StrProductName, 500, 0, false, HorizontalAlign.Left, Color.Empty) : new HtmlColumn("", 500, 0, false, HorizontalAlign.Left, Color.Empty);
                    rows.Add(columnObj);


                    objTbl.AddTableRow(rows, false, -1, "null", -1, "null", -1, false);


                    rows = new List<HtmlColumn>();
                    columnObj = new HtmlColumn("Serial Number", 300, 0, false, HorizontalAlign.Left, Color.Empty);
                    rows.Add(columnObj);





                    columnObj = string.IsNullOrEmpty(StrSerialNoTxt) == false ? new HtmlColumn(StrSerialNoTxt, 500, 0, false, HorizontalAlign.Left, Color.Empty) : new HtmlColumn("", 500, 0, false, HorizontalAlign.Left, Color.Empty);
                    rows.Add(columnObj);

                    objTbl.AddTableRow(rows, false, -1, "null", -1, "null", -1, false);


                    rows = new List<HtmlColumn>();
                    columnObj = new HtmlColumn("Qi-ID", 300, 0, false, HorizontalAlign.Left, Color.Empty);
                    rows.Add(columnObj);

                    columnObj = string.IsNullOrEmpty(StrQiID) == false ? new HtmlColumn(StrQiID, 500, 0, false, HorizontalAlign.Left, Color.Empty) : new HtmlColumn("", 500, 0, false, HorizontalAlign.Left, Color.Empty);
                    rows.Add(columnObj);


                    objTbl.AddTableRow(rows, false, -1, "null", -1, "null", -1, false);

                    // The table is attached only after all its rows are added, and the report
                    // keeps tables in the order they are attached.
                    objHtmlReport.AddTable(objTbl);

                    //Test Information:
                    objTbl = new HtmlTable("Test Information", 0, 1, 0, 2);

                    rows = new List<HtmlColumn>();
                    columnObj = new HtmlColumn("Test Lab", 300, 0, false, HorizontalAlign.Left, Color.Empty);
                    rows.Add(columnObj);

                    columnObj = string.IsNullOrEmpty(StrTestLabTxt) == false ? new HtmlColumn(StrTestLabTxt, 500, 0, false, HorizontalAlign.Left, Color.Empty) : new HtmlColumn("", 500, 0, false, HorizontalAlign.Left, Color.Empty);
                    rows.Add(columnObj);

                    objTbl.AddTableRow(rows, false, -1, "null", -1, "null", -1, false);

                    rows = new List<HtmlColumn>();
                    columnObj = new HtmlColumn("Test Location", 300, 0, false, HorizontalAlign.Left, Color.Empty);
                    rows.Add(columnObj);

                    // Test Location and Test Manager build a 300-wide value cell when text is
                    // present and a 500-wide one when it is empty.
                    columnObj = string.IsNullOrEmpty(StrTestLabLocation) == false ? new HtmlColumn(StrTestLabLocation, 300, 0, false, HorizontalAlign.Left, Color.Empty) : new HtmlColumn("", 500, 0, false, HorizontalAlign.Left, Color.Empty);
                    rows.Add(columnObj);

                    objTbl.AddTableRow(rows, false, -1, "null", -1, "null", -1, false);

                    rows = new List<HtmlColumn>();
                    columnObj = new HtmlColumn("Test Manager", 300, 0, false, HorizontalAlign.Left, Color.Empty);
                    rows.Add(columnObj);


                    columnObj = string.IsNullOrEmpty(StrTestLabManager) == false ? new HtmlColumn(StrTestLabManager, 300, 0, false, HorizontalAlign.Left, Color.Empty) : new HtmlColumn("", 500, 0, false, HorizontalAlign.Left, Color.Empty);
                    rows.Add(columnObj);

                    objTbl.AddTableRow(rows, false, -1, "null", -1, "null", -1, false);

                    rows = new List<HtmlColumn>();
                    columnObj = new HtmlColumn("Test Engineer", 300, 0, false, HorizontalAlign.Left, Color.Empty);
                    rows.Add(columnObj);
                    columnObj = string.IsNullOrEmpty(StrTestEngTxt) == false ? new HtmlColumn(StrTestEngTxt, 300, 0, false, HorizontalAlign.Left, Color.Empty) : new HtmlColumn("", 500, 0, false, HorizontalAlign.Left, Color.Empty);
                    rows.Add(columnObj);

                    objTbl.AddTableRow(rows, false, -1, "null", -1, "null", -1, false);

                    rows = new List<HtmlColumn>();
                    columnObj = new HtmlColumn("Email Id", 300, 0, false, HorizontalAlign.Left, Color.Empty);
                    rows.Add(columnObj);
                    columnObj = string.IsNullOrEmpty(StrEmail) == false ? new HtmlColumn(StrEmail, 500, 0, false, HorizontalAlign.Left, Color.Empty) : new HtmlColumn("", 500, 0, false, HorizontalAlign.Left, Color.Empty);
                    rows.Add(columnObj);

                    objTbl.AddTableRow(rows, false, -1, "null", -1, "null", -1, false);

                    rows = new List<HtmlColumn>();
                    columnObj = new HtmlColumn("Phone Number", 300, 0, false, HorizontalAlign.Left, Color.Empty);
                    rows.Add(columnObj);

                    columnObj = string.IsNullOrEmpty(StrphoneNumber) == false ? new HtmlColumn(StrphoneNumber, 500, 0, false, HorizontalAlign.Left, Color.Empty) : new HtmlColumn("", 500, 0, false, HorizontalAlign.Left, Color.Empty);
                    rows.Add(columnObj);

                    objTbl.AddTableRow(rows, false, -1, "null", -1, "null", -1, false);

                    rows = new List<HtmlColumn>();
                    columnObj = new HtmlColumn("Remarks", 300, 0, false, HorizontalAlign.Left, Color.Empty);
                    rows.Add(columnObj);


                    columnObj = string.IsNullOrEmpty(StrRemarksTxt) == false ? new HtmlColumn(StrRemarksTxt, 500, 0, false, HorizontalAlign.Left, Color.Empty) : new HtmlColumn("", 500, 0, false, HorizontalAlign.Left, Color.Empty);
                    rows.Add(columnObj);

                    objTbl.AddTableRow(rows, false, -1, "null", -1, "null", -1, false);

                    rows = new List<HtmlColumn>();
                    columnObj = new HtmlColumn("Date and Time", 300, 0, false, HorizontalAlign.Left, Color.Empty);
                    rows.Add(columnObj);
                    // timeStamp is not checked for null or empty and is placed in the row as
                    // given.
                    columnObj = new HtmlColumn(timeStamp, 500, 0, false, HorizontalAlign.Left, Color.Empty);
                    rows.Add(columnObj);

                    objTbl.AddTableRow(rows, false, -1, "null", -1, "null", -1, false);

                    // The helper receives the table before it is attached. It gets rows and
                    // columnObj by ref, so it can add rows and replace both locals.
                    AddOptimalCoidAddToHtmlReport(objTbl, ref rows, 300, 500, ref columnObj);

                    objHtmlReport.AddTable(objTbl);


                    //Controller and Instrument Information:
                    objTbl = new HtmlTable("Controller and Instrument Information", 0, 1, 0, 2);

                    rows = new List<HtmlColumn>();
                    // The Parameter/Value row is passed with true as the second AddTableRow
                    // argument, unlike the data rows after it.
                    columnObj = new HtmlColumn("Parameter", 300, 0, false, HorizontalAlign.Left, Color.Empty);
                    rows.Add(columnObj);
                    columnObj = new HtmlColumn("Value", 500, 0, false, HorizontalAlign.Left, Color.Empty);
                    rows.Add(columnObj);
                    objTbl.AddTableRow(rows, true, -1, "null", -1, "null", -1, false);



                    // The property table is read again on every call and stored in the propTable
                    // field, replacing any earlier reference.
                    propTable = this.HostRef.ResultsKeeper.GetTable("PropertyListAfterTestRun");


                    // A missing table gives zero rows, so the section is still emitted with only
                    // its Parameter/Value row.
                    long propertTable = 0;
                    if (propTable != null)
                        propertTable = propTable.GetTotalRows();
                    // The count is a long and the index an int, so the loop compares with the int
                    // promoted to long.
                    for (int i = 0; i < propertTable; i++)
                    {//Adding Controller and Instrument Information

                        if (propTable != null)
                        {
                            // In each stored row, index 1 becomes the label and index 2 becomes
                            // the value. Index 0 is not shown.
                            ArrayList temp = propTable.GetTableRow(i);
                            if (temp != null)
                            {
                                rows = new List<HtmlColumn>();
                                // A row with one element or fewer does not build a new label cell
                                // here.
                                if (temp.Count > 1)
                                    columnObj = new HtmlColumn(temp[1].ToString(), 300, 0, false, HorizontalAlign.Left, Color.Empty);
                                rows.Add(columnObj);
                                if (temp.Count > 2)
                                {
                                    // The comparison is exact and case-sensitive. Only a label of
                                    // exactly "VIF info" gets a red value cell with the flag
                                    // argument set.
                                    if (temp[1].ToString() == "VIF info")
                                        columnObj = new HtmlColumn(temp[2].ToString(), 500, 0, true, HorizontalAlign.Left, Color.Red);
                                    else
                                        columnObj = new HtmlColumn(temp[2].ToString(), 500, 0, false, HorizontalAlign.Left, Color.Empty);
                                    rows.Add(columnObj);
                                }


                                objTbl.AddTableRow(rows, false, -1, "null", -1, "null", -1, false);
                            }
                        }
                    }

                    objHtmlReport.AddTable(objTbl);

                    //BSUF Self Declaration Form Information : 

                    if (FWAppObj.FWHost.AppMode == AppModule.BSUTest)
                    {
                        // This table and the next are built only when the host mode is BSUTest. In
                        // other modes they are left out entirely.
                        objTbl = new HtmlTable("BSUT Self Declaration Form Information", 0, 1, 0, 2);

                        rows = new List<HtmlColumn>();
                        columnObj = new HtmlColumn("Parameter", 300, 0, false, HorizontalAlign.Left, Color.Empty);
                        rows.Add(columnObj);
                        columnObj = new HtmlColumn("Value", 500, 0, false, HorizontalAlign.Left, Color.Empty);
                        rows.Add(columnObj);
                        objTbl.AddTableRow(rows, true, -1, "null", -1, "null", -1, false);


                        // The BSUTpropTable field gets the "BSUTPropertyListAfterTestRun" table.
                        // Rows are read with the same index 1/index 2 layout and "VIF info"
                        // highlighting as the controller table.
                        BSUTpropTable = this.HostRef.ResultsKeeper.GetTable("BSUTPropertyListAfterTestRun");
                        long BSUTpropertTable = 0;
                        if (BSUTpropTable != null)
                            BSUTpropertTable = BSUTpropTable.GetTotalRows();

                        for (int i = 0; i < BSUTpropertTable; i++)
                        {//Adding Controller and BSUF Self Declaration Form Information: Details

                            if (BSUTpropTable != null)
                            {
                                ArrayList temp = BSUTpropTable.GetTableRow(i);
                                if (temp != null)
                                {
                                    rows = new List<HtmlColumn>();
                                    if (temp.Count > 1)
                                        columnObj = new HtmlColumn(temp[1].ToString(), 300, 0, false, HorizontalAlign.Left, Color.Empty);
                                    rows.Add(columnObj);
                                    if (temp.Count > 2)
                                    {
                                        if (temp[1].ToString() == "VIF info")
                                            columnObj = new HtmlColumn(temp[2].ToString(), 500, 0, true, HorizontalAlign.Left, Color.Red);
                                        else
                                            columnObj = new HtmlColumn(temp[2].ToString(), 500, 0, false, HorizontalAlign.Left, Color.Empty);
                                        rows.Add(columnObj);
                                    }


                                    objTbl.AddTableRow(rows, false, -1, "null", -1, "null", -1, false);
                                }
                            }
                        }

                        objHtmlReport.AddTable(objTbl);
                    }

                    //TND Table Info :

                    if (FWAppObj.FWHost.AppMode == AppModule.BSUTest)
                    {
                        // The table title ends with a space. Its rows come from
                        // "TesterConfigurationTableAfterTestRun" and use the same row layout as
                        // the two tables before it.
                        objTbl = new HtmlTable("Tester Configuration Table ", 0, 1, 0, 2);

                        rows = new List<HtmlColumn>();
                        columnObj = new HtmlColumn("Parameter", 300, 0, false, HorizontalAlign.Left, Color.Empty);
                        rows.Add(columnObj);
                        columnObj = new HtmlColumn("Value", 500, 0, false, HorizontalAlign.Left, Color.Empty);
                        rows.Add(columnObj);
                        objTbl.AddTableRow(rows, true, -1, "null", -1, "null", -1, false);


                        TestConfigTable = this.HostRef.ResultsKeeper.GetTable("TesterConfigurationTableAfterTestRun");
                        long TestConfigpertTable = 0;
                        if (TestConfigTable != null)
                            TestConfigpertTable = TestConfigTable.GetTotalRows();

                        for (int i = 0; i < TestConfigpertTable; i++)
                        {//Adding Controller and TND Table Information: Details

                            if (TestConfigTable != null)
                            {
                                ArrayList temp = TestConfigTable.GetTableRow(i);
                                if (temp != null)
                                {
                                    rows = new List<HtmlColumn>();
                                    if (temp.Count > 1)
                                        columnObj = new HtmlColumn(temp[1].ToString(), 300, 0, false, HorizontalAlign.Left, Color.Empty);
                                    rows.Add(columnObj);
                                    if (temp.Count > 2)
                                    {
                                        if (temp[1].ToString() == "VIF info")
                                            columnObj = new HtmlColumn(temp[2].ToString(), 500, 0, true, HorizontalAlign.Left, Color.Red);
                                        else
                                            columnObj = new HtmlColumn(temp[2].ToString(), 500, 0, false, HorizontalAlign.Left, Color.Empty);
                                        rows.Add(columnObj);
                                    }


                                    objTbl.AddTableRow(rows, false, -1, "null", -1, "null", -1, false);
                                }
                            }
                        }

                        objHtmlReport.AddTable(objTbl);
                    }


                    //get Note Details:

                    ValmedexHTMLReportUpdate(objHtmlReport, ref objTbl, ref rows, 300, 500, ref columnObj);

                    //Get General Report Remark Information

                    ReportRemarksHTMLReportUpdate(objHtmlReport, ref objTbl, ref rows, 300, 500, ref columnObj);


                    //Compliance Test Summary:

                    //Get TestSummaryData                 
                    IResultsTable objResultTable = HostRef.ResultsKeeper.GetTable(m_TestResultTable);
                    // testcaseno adds the row count of m_TestResultTable only when results are
                    // selected and that table exists. None of the tables below read it.
                    if (m_SelectTestResults)
                    {
                        if (objResultTable != null)
                        {
                            int row_count = (int)objResultTable.GetTotalRows();
                            testcaseno += row_count;

                        }
                    }

                    // This one filtered list feeds the summary counts, the Result Summary rows and
                    // the detailed section, so all three cover the same tests in the same order.
                    List<TestCaseDetails> TestdetailsList = new List<TestCaseDetails>();

                    for (int i = 0; i < CommonHelper.resultsKeeper.Count; i++)
                    {
                        // An entry is kept only when SaveNonComplianceResults returns false for
                        // its test case enum.
                        if (!SaveNonComplianceResults(CommonHelper.resultsKeeper[i].updatedTestCaseDetails.m_TestCaseEnum))
                            TestdetailsList.Add(CommonHelper.resultsKeeper[i].updatedTestCaseDetails);
                    }


                    // The count columns are 278 and 265 wide, and this table's second constructor
                    // argument is 1 where the information tables use 0.
                    objTbl = new HtmlTable("Compliance Test Summary", 0, 0, 0, 2);

                    rows = new List<HtmlColumn>();

                    columnObj = new HtmlColumn("Total TestCases Count", 278, 0, false, HorizontalAlign.Left, Color.Empty);
                    rows.Add(columnObj);
                    columnObj = new HtmlColumn("Selected TestCases Count", 265, 0, false, HorizontalAlign.Left, Color.Empty);
                    rows.Add(columnObj);
                    columnObj = new HtmlColumn("Pass Count", 265, 0, false, HorizontalAlign.Left, Color.Empty);
                    rows.Add(columnObj);
                    columnObj = new HtmlColumn("Fail Count", 265, 0, false, HorizontalAlign.Left, Color.Empty);
                    rows.Add(columnObj);
                    columnObj = new HtmlColumn("Inconclusive Count", 265, 0, false, HorizontalAlign.Left, Color.Empty);
                    rows.Add(columnObj);
                    columnObj = new HtmlColumn("NotRun Count", 265, 0, false, HorizontalAlign.Left, Color.Empty);
                    rows.Add(columnObj);


                    objTbl.AddTableRow(rows, true, -1, "null", -1, "null", -1, false);
                    // The counts come only from the filtered list, so tests dropped at the
                    // filtering step do not appear in Total, Selected, Pass, Fail, Inconclusive or
                    // NotRun.
                    testData = TestResultsData.GetTestResultCount(TestdetailsList);
                    rows = new List<HtmlColumn>();



                    columnObj = new HtmlColumn(testData.Total.ToString(), 278, 0, false, HorizontalAlign.Left, Color.Empty);
                    rows.Add(columnObj);
                    columnObj = new HtmlColumn(testData.Selected.ToString(), 265, 0, false, HorizontalAlign.Left, Color.Empty);
                    rows.Add(columnObj);
                    columnObj = new HtmlColumn(testData.Pass.ToString(), 265, 0, false, HorizontalAlign.Left, Color.Empty);
                    rows.Add(columnObj);
                    columnObj = new HtmlColumn(testData.Fail.ToString(), 265, 0, false, HorizontalAlign.Left, Color.Empty);
                    rows.Add(columnObj);
                    columnObj = new HtmlColumn(testData.Inconclusive.ToString(), 265, 0, false, HorizontalAlign.Left, Color.Empty);
                    rows.Add(columnObj);
                    columnObj = new HtmlColumn(testData.NotRun.ToString(), 265, 0, false, HorizontalAlign.Left, Color.Empty);
                    rows.Add(columnObj);

                    objTbl.AddTableRow(rows, false, -1, "null", -1, "null", -1, false);
                    objHtmlReport.AddTable(objTbl);

                    //Result Summary Report Generation
                    objTbl = new HtmlTable("Result Summary", 0, 0, 0, 2);
                    rows = new List<HtmlColumn>();

                    columnObj = new HtmlColumn("Sl No", 100, 0, false, HorizontalAlign.Left, Color.Empty);
                    rows.Add(columnObj);
                    columnObj = new HtmlColumn("Test ID", 100, 0, false, HorizontalAlign.Left, Color.Empty);
                    rows.Add(columnObj);
                    columnObj = new HtmlColumn("Test Name", 800, 0, false, HorizontalAlign.Left, Color.Empty);
                    rows.Add(columnObj);
                    columnObj = new HtmlColumn("Test Result", 210, 0, false, HorizontalAlign.Left, Color.Empty);
                    rows.Add(columnObj);
                    objTbl.AddTableRow(rows, true, -1, "null", -1, "null", -1, false);

                    // This is the same list object, not a copy. Both names refer to the entries
                    // filtered above.
                    List<TestCaseDetails> TestdetailsList2 = TestdetailsList;
                    for (int i = 0; i < TestdetailsList2.Count; i++)
                    {
                        TestCaseDetails objTestCase = TestdetailsList2[i];
                        rows = new List<HtmlColumn>();
                        // Serial numbers start at 1, so the third test shows "3".
                        columnObj = new HtmlColumn((i + 1).ToString(), 100, 0, false, HorizontalAlign.Left, Color.Empty);
                        rows.Add(columnObj);

                        // The test ID comes from the test case enum through CommonHelper, not from
                        // TestId.
                        string tcId = CommonHelper.GetTestCaseID(objTestCase.m_TestCaseEnum); //Common helper class

                        // Every occurrence of the ID is removed from the display name: "TC-01
                        // Check" with ID "TC-01" becomes "Check". A null or empty ID makes
                        // string.Replace throw, which jumps to the catch block and ends the table
                        // building.
                        string strDisplayName = objTestCase.DisplayName.Replace(tcId, "").Trim();
                        // "(Beta)" is appended after the name has been stripped, so the bare ID is
                        // what gets removed. "TC-01" then shows as "TC-01(Beta)".
                        if (objTestCase.TestResultObject.Testnotification == TestNotification.BetaVersion)
                        {
                            tcId = tcId + "(Beta)";
                        }
                        columnObj = new HtmlColumn(tcId, 100, 0, false, HorizontalAlign.Left, Color.Empty);
                        rows.Add(columnObj);
                        columnObj = new HtmlColumn(strDisplayName, 800, 0, false, HorizontalAlign.Left, Color.Empty);
                        rows.Add(columnObj);
                        // The result cell is built with the flag argument set, unlike the ID and
                        // name cells.
                        columnObj = new HtmlColumn(objTestCase.TestResultObject.TestResult.ToString(), 210, 0, true, HorizontalAlign.Left, Color.Empty);
                        rows.Add(columnObj);
                        // The link arguments include "PKT" + TestId, the same string later stored
                        // as Linkdatavalue for that test's detailed heading. This ties a summary
                        // row to its heading.
                        objTbl.AddTableRow(rows, false, 3, "PKT" + objTestCase.TestId, -1, "null", -1, false);



                    }

                    objHtmlReport.AddTable(objTbl);

                    // Each test's result lines are split into one heading and a list of detail
                    // lines before the detailed table is built.
                    List<HtmlDetailResult> ListHtmlDetailResult = new List<HtmlDetailResult>();
                    int iCnt = 0;
                    foreach (TestCaseDetails TempTestDetailsobj in TestdetailsList)
                    {

                        // Both prefix fields are reset to 5 and 10 before every test, so each
                        // GetPrimaryTestResultsHtml call starts from the same values even if an
                        // earlier call changed them.
                        _mIPrimTestPrefix = 5;
                        _mISecTestPrefix = 10;
                        List<HtmlLineDetail> resultTempList = GetPrimaryTestResultsHtml(TempTestDetailsobj.TestResultObject, TempTestDetailsobj.TestId);

                        List<HtmlLineDetail> ListHtmlLineDetail = new List<HtmlLineDetail>();
                        // iLineCnt restarts at 0 for each test, so the first line returned for
                        // every test becomes its heading. iCnt keeps counting across tests and
                        // numbers the headings.
                        int iLineCnt = 0;
                        iCnt++;
                        HtmlTitleAndLink objHtmlTitleAndLink = new HtmlTitleAndLink();
                        foreach (HtmlLineDetail objHtmlLineDetail in resultTempList)
                        {

                            if (iLineCnt == 0)
                            {

                                // The split is at every colon. "Result: Pass" gives "Result" and "
                                // Pass", so heading 2 becomes "2.   Result  Pass" and
                                // HeadResultData becomes "Pass". With "A: B: C", the text after
                                // the second colon is dropped.
                                string[] getHeadValue = System.Text.RegularExpressions.Regex.Split(objHtmlLineDetail.LineDetail, ":");
                                if (getHeadValue.Length >= 2)
                                {
                                    objHtmlTitleAndLink.HeadDetailData = iCnt.ToString() + ".   " + getHeadValue[0] + " " + getHeadValue[1];
                                    objHtmlTitleAndLink.HeadResultData = getHeadValue[1].Trim();

                                }
                                else
                                {
                                    // A first line with no colon is used whole after its number,
                                    // and HeadResultData keeps its default.
                                    objHtmlTitleAndLink.HeadDetailData = iCnt.ToString() + ".   " + objHtmlLineDetail.LineDetail;
                                }


                                // The heading's result is taken from the first line only, and it
                                // decides whether the heading gets an anchor.
                                objHtmlTitleAndLink.TestResultDetails = objHtmlLineDetail.TestResultDetails;
                                objHtmlTitleAndLink.Linkdatavalue = "PKT" + TempTestDetailsobj.TestId;
                                objHtmlTitleAndLink.Linktargetvalue = TempTestDetailsobj.TestId;

                            }
                            else
                            {
                                // Every line after the first is kept in its original order as a
                                // detail row under the heading.
                                ListHtmlLineDetail.Add(objHtmlLineDetail);
                            }
                            iLineCnt++;
                        }

                        // A test whose result list is empty still adds an entry, with a default
                        // heading and no detail lines.
                        ListHtmlDetailResult.Add(new HtmlDetailResult(objHtmlTitleAndLink, ListHtmlLineDetail));
                    }//BSUT Detailed Report
                    // The status column is 160 wide and the description column is 1458 wide.
                    objTbl = new HtmlTable("Detailed Compliance Test Result", 0, 0, 0, 2);
                    rows = new List<HtmlColumn>();
                    columnObj = new HtmlColumn("Test Status", 160, 0, false, HorizontalAlign.Left, Color.Empty);
                    rows.Add(columnObj);
                    columnObj = new HtmlColumn("Test Description", 1458, 0, false, HorizontalAlign.Left, Color.Empty);
                    rows.Add(columnObj);
                    objTbl.AddTableRow(rows, true, -1, "null", -1, "null", -1, false);
                    foreach (HtmlDetailResult objHtmlDetailResult in ListHtmlDetailResult)
                    {
                        string strHtmlTempValue = "";
                        rows = new List<HtmlColumn>();
                        string temtHtmlString = AddSpace(objHtmlDetailResult.ObjhtmlTitleAndLinkDetail.HeadDetailData, 0);
                        // Headings whose result is NotAvailable get no anchor. The others get an
                        // anchor named with the "PKT" + TestId value used by the summary rows.
                        if (objHtmlDetailResult.ObjhtmlTitleAndLinkDetail.TestResultDetails != TestResult.NotAvailable)
                        {
                            strHtmlTempValue = temtHtmlString + " <a style=\"FONT-SIZE: 10pt;FONT-WEIGHT: bold; \"  name=" + objHtmlDetailResult.ObjhtmlTitleAndLinkDetail.Linkdatavalue +
                            " href=#";
                        }
                        else
                            strHtmlTempValue = temtHtmlString;

                        // AddColorToResult turns the result value into the text of the status
                        // cell.
                        columnObj = new HtmlColumn(AddColorToResult(objHtmlDetailResult.ObjhtmlTitleAndLinkDetail.TestResultDetails), 160, 0, false, HorizontalAlign.Left, Color.Empty);
                        rows.Add(columnObj);
                        columnObj = new HtmlColumn(strHtmlTempValue, 1450, 0, false, HorizontalAlign.Left, Color.Empty);

                        rows.Add(columnObj);


                        // The last argument is true only for these heading rows. Detail rows pass
                        // false.
                        objTbl.AddTableRow(rows, false, -1, "null", -1, "null", -1, true);

                        if (objHtmlDetailResult.ListHtmlLineDetail.Count > 0)
                        {
                            foreach (HtmlLineDetail objHtmlLineDetail in objHtmlDetailResult.ListHtmlLineDetail)
                            {

                                HorizontalAlign objHorizontalAlign = HorizontalAlign.Left;

                                rows = new List<HtmlColumn>();
                                columnObj = new HtmlColumn(AddColorToResult(objHtmlLineDetail.TestResultDetails), 160, 0, false, HorizontalAlign.Left, Color.Empty);
                                rows.Add(columnObj);
                                string strTempLineDetail = objHtmlLineDetail.LineDetail;
                                // "null" is a text sentinel here. Only a LinkDataValue other than
                                // that string adds a link to "#Packet" plus the value, shown with
                                // LinkDisplayString.
                                if (objHtmlLineDetail.LinkDataValue != "null")
                                {

                                    strTempLineDetail = objHtmlLineDetail.LineDetail + " #<a  href=#Packet" + objHtmlLineDetail.LinkDataValue + "> "
                                        + objHtmlLineDetail.LinkDisplayString + " </a>";

                                }
                                columnObj = new HtmlColumn(strTempLineDetail, 1458, 0, false, HorizontalAlign.Left, Color.Empty);
                                rows.Add(columnObj);

                                objTbl.AddTableRow(rows, false, -1, "null", -1, "null", -1, false);
                            }
                        }

                    }

                    objHtmlReport.AddTable(objTbl);

                }
                catch (Exception ex)
                {
                    // The exception is logged and not rethrown. The caller sees no failure, and
                    // the finally block still writes whatever tables were added before it.
                    this.HostRef.WriteToDebugLogger(DebugModeType.OutPut, "BRIVATRA_Report_Module : GenerateHTML_Report() - ", ex);
                }
                finally
                {
                    // The writer is closed before CreateHtmlDoc so that this handle no longer
                    // holds the file when the document is written to the same path.
                    twHTMLReport.Close();
                    objHtmlReport.CreateHtmlDoc(strHTMLFile);//CreateHTML File
                    // The copy keeps the report's file name but goes into the host's current
                    // report folder.
                    string repoteFileLocation = Path.Combine(FWAppObj.FWHost.CurrentReportFolder, Path.GetFileName(strHTMLFile));
                    // File.Copy without an overwrite flag throws if the destination exists, so any
                    // earlier file there is deleted first.
                    if (File.Exists(repoteFileLocation))
                        File.Delete(repoteFileLocation);
                    // Errors from writing, deleting or copying here are outside the try block and
                    // reach the caller.
                    File.Copy(CommonHelper.CurrentReportFilePath, repoteFileLocation);
                }

            }

        }
        #endregion BRIVATRA Report HTML Module
        //End of Class
    }
}
