/*
 * Builds an HTML compliance report for one test case, with any further test cases appended after
 * it, and writes it to disk. The report is made of tables that are added to a ReportHtml object in
 * a fixed order: device, test and instrument information, extra tables in MPP_BD mode, a result
 * summary, detailed results, an optional plot, and a protocol trace of messages. The detailed
 * results and the trace table are joined by HTML anchors: "PKT" plus the test id, the bare test
 * id, and "Packet" plus a row number, so the order in which these names are produced matters. The
 * method also writes several fields of the partial class, among them the spl* strings, mFileName,
 * propTable, BSUTpropTable, TestConfigTable and the two test prefixes, and sets
 * CommonHelper.CurrentReportFilePath. In the finally block the document is written to the target
 * folder and then copied into FWAppObj.FWHost.CurrentReportFolder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms.VisualStyles;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;

namespace QiDataResultsModel
{
    public partial class BRIVATRA_Report_Module 
    {
        /// <summary>
        /// testobj is the primary test. details, when not null, are extra tests listed after it in
        /// the summary and detail tables, and ALlmsgslist supplies the protocol trace rows. Nothing
        /// is written unless m_SelectHTML is set.
        /// </summary>
        public void GenerateTestHTML_Report(string timeStamp,string folderLocation, TestCaseDetails testobj, List<iMsg> ALlmsgslist, List<QIPhaseControl> PhaseControlList = null,bool isMPPTPT=false, List<TestCaseDetails> details = null)
        {
            // This runs before the m_SelectHTML check and before any of the Str* fields are read
            // below.
            UpdateInputProperties();

            int iCount = 0;
            ReportHtml hr = new ReportHtml();
            // When m_SelectHTML is false the method returns without creating, writing or copying
            // any file.
            if (m_SelectHTML)
            {
                // The short name of the test case becomes the file name of the report.
                string temp = CommonHelper.GetTestcaseShortName(testobj.TestCaseEnum);
                //region Replace manufacture, modal no and serial no
                this.splStrManufactureTxt = StaticHelpers.RemoveSpecialCharacters(StrManufactureTxt);

                this.splStrModalNoTxt = StaticHelpers.RemoveSpecialCharacters(StrModalNoTxt);

                this.splStrSerialNoTxt = StaticHelpers.RemoveSpecialCharacters(StrSerialNoTxt);

                // The label is "BSUT" in the BD and MPP_PT modes and "PRx" in every other mode. It
                // is used only in the title of the first table.
                string UUTstring = "BSUT";
                if(FWAppObj.FWHost.AppMode == AppModule.BD  || FWAppObj.FWHost.AppMode == AppModule.MPP_PT)
                {
                }
                else
                {
                    UUTstring = "PRx";
                }

                // For example, folderLocation "Reports" and short name "TC1" give
                // "Reports\TC1.html". CommonHelper.CurrentReportFilePath keeps this path, and the
                // copy in the finally block reads from it.
                string strFilePath = folderLocation + "\\" + temp + ".html";
                mFileName = strFilePath;
                CommonHelper.CurrentReportFilePath = strFilePath;

                // With append set to false, an existing file at this path is cut to zero length at
                // once. The writer is closed in the finally block before hr writes the document to
                // the same path.
                System.IO.StreamWriter strmWrtr = new StreamWriter(strFilePath, false, System.Text.Encoding.GetEncoding("windows-1250"));
                // Any exception while the tables are built is logged in the catch block. The
                // finally block still writes the tables hr holds by then, so a failure yields a
                // partial report.
                try
                {
                    hr.AddTitleWithBrivatraLogo(ApplicationDisplayName + " Compliance Test Report");
                    PropertyBag pb = HostRef.PropertyBag;
                    // Each information row has two cells, a label and then a value. A null or
                    // empty value becomes a blank cell 500 wide, so every row keeps two cells.
                    HtmlTable myTable1 = new HtmlTable(UUTstring + " Information", 0, 1, 0, 2);
                    List<HtmlColumn> T1Columns1 = new List<HtmlColumn>();
                    HtmlColumn T1Col1 = new HtmlColumn("BrandName", 300, 0);
                    T1Columns1.Add(T1Col1);
                    if (!string.IsNullOrEmpty(StrManufactureTxt))
                        T1Col1 = new HtmlColumn(StrManufactureTxt, 500, 0);
                    else
                        T1Col1 = new HtmlColumn("", 500, 0);
                    T1Columns1.Add(T1Col1);   
                    myTable1.AddTableRow(T1Columns1);
                    T1Columns1 = new List<HtmlColumn>();
                    T1Col1 = new HtmlColumn("Product Name");
                    T1Columns1.Add(T1Col1);
                    if (!string.IsNullOrEmpty(StrProductName))
                        T1Col1 = new HtmlColumn(StrProductName, 500, 0);
                    else
                        T1Col1 = new HtmlColumn("", 500, 0);
                    T1Columns1.Add(T1Col1);
                    myTable1.AddTableRow(T1Columns1);
                    T1Columns1 = new List<HtmlColumn>();
                    T1Col1 = new HtmlColumn("Serial Number");
                    T1Columns1.Add(T1Col1);
                    if (!string.IsNullOrEmpty(StrSerialNoTxt))
                        T1Col1 = new HtmlColumn(StrSerialNoTxt, 500,0);
                    else
                        T1Col1 = new HtmlColumn("", 500, 0);
                    T1Columns1.Add(T1Col1);
                    myTable1.AddTableRow(T1Columns1);
                    T1Columns1 = new List<HtmlColumn>();
                    T1Col1 = new HtmlColumn("Qi-ID");
                    T1Columns1.Add(T1Col1);
                    if (!string.IsNullOrEmpty(StrQiID))
                        T1Col1 = new HtmlColumn(StrQiID, 500, 0);
                    else
                        T1Col1 = new HtmlColumn("", 500, 0);
                    T1Columns1.Add(T1Col1);
                    myTable1.AddTableRow(T1Columns1);
                    hr.AddTable(myTable1);

                    myTable1 = new HtmlTable("Test Information", 0, 1, 0, 2);
                    T1Columns1 = new List<HtmlColumn>();
                    T1Col1 = new HtmlColumn("Test Lab");
                    T1Columns1.Add(T1Col1);
                    if (!string.IsNullOrEmpty(StrTestLabTxt))
                        T1Col1 = new HtmlColumn(StrTestLabTxt, 500, 0);
                    else
                        T1Col1 = new HtmlColumn("", 500, 0);
                    T1Columns1.Add(T1Col1);
                    myTable1.AddTableRow(T1Columns1);

                    T1Columns1 = new List<HtmlColumn>();
                    T1Col1 = new HtmlColumn("Test Location");
                    T1Columns1.Add(T1Col1);
                    // Test Location, Test Manager and Test Engineer use width 300 when they have a
                    // value and 500 when they are blank. The other rows use 500 in both cases.
                    if (!string.IsNullOrEmpty(StrTestLabLocation))
                        T1Col1 = new HtmlColumn(StrTestLabLocation, 300, 0);
                    else
                        T1Col1 = new HtmlColumn("", 500, 0);
                    T1Columns1.Add(T1Col1);
                    myTable1.AddTableRow(T1Columns1);

                    T1Columns1 = new List<HtmlColumn>();
                    T1Col1 = new HtmlColumn("Test Manager");
                    T1Columns1.Add(T1Col1);
                    if (!string.IsNullOrEmpty(StrTestLabManager))
                        T1Col1 = new HtmlColumn(StrTestLabManager, 300, 0);
                    else
                        T1Col1 = new HtmlColumn("", 500, 0);
                    T1Columns1.Add(T1Col1);
                    myTable1.AddTableRow(T1Columns1);

                    T1Columns1 = new List<HtmlColumn>();
                    T1Col1 = new HtmlColumn("Test Engineer");
                    T1Columns1.Add(T1Col1);
                    if (!string.IsNullOrEmpty(StrTestEngTxt))
                        T1Col1 = new HtmlColumn(StrTestEngTxt, 300, 0);
                    else
                        T1Col1 = new HtmlColumn("", 500, 0);
                    T1Columns1.Add(T1Col1);
                    myTable1.AddTableRow(T1Columns1);



                    T1Columns1 = new List<HtmlColumn>();
                    T1Col1 = new HtmlColumn("Email Id");
                    T1Columns1.Add(T1Col1);
                    if (!string.IsNullOrEmpty(StrEmail))
                        T1Col1 = new HtmlColumn(StrEmail, 500, 0);
                    else
                        T1Col1 = new HtmlColumn("", 500, 0);
                    T1Columns1.Add(T1Col1);
                    myTable1.AddTableRow(T1Columns1);

                    T1Columns1 = new List<HtmlColumn>();
                    T1Col1 = new HtmlColumn("Phone Number");
                    T1Columns1.Add(T1Col1);
                    if (!string.IsNullOrEmpty(StrphoneNumber))
                        T1Col1 = new HtmlColumn(StrphoneNumber, 500, 0);
                    else
                        T1Col1 = new HtmlColumn("", 500, 0);
                    T1Columns1.Add(T1Col1);
                    myTable1.AddTableRow(T1Columns1);

                    T1Columns1 = new List<HtmlColumn>();
                    T1Col1 = new HtmlColumn("Remarks");
                    T1Columns1.Add(T1Col1);
                    if (!string.IsNullOrEmpty(StrRemarksTxt))
                        T1Col1 = new HtmlColumn(StrRemarksTxt, 500, 0);
                    else
                        T1Col1 = new HtmlColumn("", 500, 0);
                    T1Columns1.Add(T1Col1);
                    myTable1.AddTableRow(T1Columns1);

                    T1Columns1 = new List<HtmlColumn>();
                    T1Col1 = new HtmlColumn("Date and Time");
                    T1Columns1.Add(T1Col1);
                    // The timeStamp string is printed as passed in, with no parsing or formatting.
                    T1Col1 = new HtmlColumn(timeStamp, 500, 0);
                    T1Columns1.Add(T1Col1);
                    myTable1.AddTableRow(T1Columns1);

                   
                    #region COID
                    // The helper receives the Test Information table before it is added to hr,
                    // together with ref access to the current row list and column and the widths
                    // 300 and 500.
                    AddOptimalCoidAddToHtmlReport(myTable1, ref T1Columns1, 300, 500, ref T1Col1);
                    #endregion

                    hr.AddTable(myTable1);


                    myTable1 = new HtmlTable("Controller and Instrument Information", 0, 1, 0, 2);
                    T1Columns1 = new List<HtmlColumn>();
                    T1Col1 = new HtmlColumn("Parameter");
                    T1Columns1.Add(T1Col1);
                    T1Col1 = new HtmlColumn("Value", 500, 0);
                    T1Columns1.Add(T1Col1);
                    // The true argument is passed for the heading row of each table in this
                    // method.
                    myTable1.AddTableRow(T1Columns1,true);
                    // Each row of this results table is read as index 1 for the parameter name and
                    // index 2 for its value. Index 0 is not shown.
                    propTable = HostRef.ResultsKeeper.GetTable("PropertyListAfterTestRun");
                    long totalrows = 0;
                    if (propTable != null)
                        totalrows = propTable.GetTotalRows();
                    // When the table is missing, totalrows stays 0 and the loop is skipped, so the
                    // table has only its heading row.
                    for (int j = 0; j < totalrows; j++)
                    {
                        if (propTable != null)
                        {
                            System.Collections.ArrayList propAr = propTable.GetTableRow(j);
                            if (propAr != null)
                            {
                                // For a "PRMC Code" row the shown value is QIHelper.RandomPrmc,
                                // not the stored index 2. The row must still have more than two
                                // entries to get a value cell.
                                if (propAr[1].ToString() == "PRMC Code")
                                {
                                    T1Columns1 = new List<HtmlColumn>();
                                   
                                    if (propAr.Count > 1)
                                        T1Col1 = new HtmlColumn(propAr[1].ToString());
                                    T1Columns1.Add(T1Col1);
                                    if (propAr.Count > 2)
                                    {
                                        T1Col1 = new HtmlColumn(QIHelper.RandomPrmc.ToString(), 500, 0);
                                        T1Columns1.Add(T1Col1);
                                    }
                                }
                                else if(propAr[1].ToString() == "PTMC Code")
                                {
                                    T1Columns1 = new List<HtmlColumn>();
                                }
                                else
                                {
                                    T1Columns1 = new List<HtmlColumn>();
                                    
                                    if (propAr.Count > 1)
                                        T1Col1 = new HtmlColumn(propAr[1].ToString());
                                    T1Columns1.Add(T1Col1);
                                    if (propAr.Count > 2)
                                    {
                                        T1Col1 = new HtmlColumn(propAr[2].ToString(), 500, 0);
                                        T1Columns1.Add(T1Col1);
                                    }
                                }
                                
                                myTable1.AddTableRow(T1Columns1);

                            }
                        }
                    }
                    hr.AddTable(myTable1);
                    // Only in MPP_BD mode, a self declaration table is built from
                    // "BSUTPropertyListAfterTestRun" with the same name and value layout. A row
                    // labelled "VIF info" gets its value cell with the extra true flag and a red
                    // back colour.
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_BD)
                    {
                    myTable1 = new HtmlTable("BSUT Self Declaration Form Information", 0, 1, 0, 2);
                    T1Columns1 = new List<HtmlColumn>();
                    T1Col1 = new HtmlColumn("Parameter");
                    T1Columns1.Add(T1Col1);
                    T1Col1 = new HtmlColumn("Value", 500, 0);
                    T1Columns1.Add(T1Col1);
                    myTable1.AddTableRow(T1Columns1,true);
                    BSUTpropTable = HostRef.ResultsKeeper.GetTable("BSUTPropertyListAfterTestRun");
                    totalrows = 0;
                    if ( BSUTpropTable!= null)
                        totalrows = BSUTpropTable.GetTotalRows();
                    for (int j = 0; j < totalrows; j++)
                    {
                        if (BSUTpropTable!= null)
                        {
                            System.Collections.ArrayList propAr = BSUTpropTable.GetTableRow(j);
                            if (propAr != null)
                            {
                                    T1Columns1 = new List<HtmlColumn>();

                                    if (propAr.Count > 1)
                                        T1Col1 = new HtmlColumn(propAr[1].ToString());
                                    T1Columns1.Add(T1Col1);
                                    if (propAr.Count > 2)
                                    {
                                        if (propAr[1].ToString() == "VIF info")
                                            T1Col1 = new HtmlColumn(propAr[2].ToString(), 500, 0, true,backColor: Color.Red);
                                        else
                                            T1Col1 = new HtmlColumn(propAr[2].ToString(), 500, 0);
                                        T1Columns1.Add(T1Col1);
                                    }
                            
                                myTable1.AddTableRow(T1Columns1);

                            }
                        }
                        
                    }
                    hr.AddTable(myTable1);
                }

                    // The tester configuration table is also built only in MPP_BD mode. It reads
                    // "TesterConfigurationTableAfterTestRun" and highlights "VIF info" rows in the
                    // same way as the BSUT table.
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_BD)
                    {
                        myTable1 = new HtmlTable("Tester Configuration Table ", 0, 1, 0, 2);
                        T1Columns1 = new List<HtmlColumn>();
                        T1Col1 = new HtmlColumn("Parameter");
                        T1Columns1.Add(T1Col1);
                        T1Col1 = new HtmlColumn("Value", 500, 0);
                        T1Columns1.Add(T1Col1);
                        myTable1.AddTableRow(T1Columns1, true);
                        TestConfigTable = HostRef.ResultsKeeper.GetTable("TesterConfigurationTableAfterTestRun");
                        totalrows = 0;
                        if (TestConfigTable != null)
                            totalrows = TestConfigTable.GetTotalRows();
                        for (int j = 0; j < totalrows; j++)
                        {
                            if (TestConfigTable!= null)
                            {
                                 var   TestConfigTabledata = TestConfigTable.GetTableRow(j);
                                if (TestConfigTabledata != null)
                                {
                                    T1Columns1 = new List<HtmlColumn>();

                                    if (TestConfigTabledata.Count > 1)
                                        T1Col1 = new HtmlColumn(TestConfigTabledata[1].ToString());
                                    T1Columns1.Add(T1Col1);
                                    if (TestConfigTabledata.Count > 2)
                                    {
                                        if (TestConfigTabledata[1].ToString() == "VIF info")
                                            T1Col1 = new HtmlColumn(TestConfigTabledata[2].ToString(), 500, 0, true, backColor: Color.Red);
                                        else
                                            T1Col1 = new HtmlColumn(TestConfigTabledata[2].ToString(), 500, 0);
                                        T1Columns1.Add(T1Col1);
                                    }

                                    myTable1.AddTableRow(T1Columns1);

                                }
                            }

                        }
                        hr.AddTable(myTable1);
                    }

                    // Both helpers run at this point, after the configuration tables and before
                    // the Result Summary. They get hr, ref access to the working table, row list
                    // and column, and the widths 300 and 500.
                    ValmedexHTMLReportUpdate(hr,ref myTable1,ref T1Columns1,300,500,ref T1Col1);
                    ReportRemarksHTMLReportUpdate(hr, ref myTable1, ref T1Columns1, 300, 500, ref T1Col1);
                    // This table is looked up by m_TestResultTable. When m_SelectTestResults is
                    // set, only its row count is added to iCount.
                    IResultsTable itable = HostRef.ResultsKeeper.GetTable(m_TestResultTable);
                    if (m_SelectTestResults)
                    {
                        if (itable != null)
                        {
                            int totalResultRows = (int)itable.GetTotalRows();

                            iCount += totalResultRows;
                        }
                    }

                    //Result Summary Table
                    List<TestCaseDetails> _tdetails = new List<TestCaseDetails>();
                    // testobj always comes first, followed by details when that list is not null
                    // and not empty. This order drives both the summary numbering and the detail
                    // numbering.
                    _tdetails.Add(testobj);

                    if (details != null && details.Count > 0)
                    {
                        _tdetails.AddRange(details);
                    }
                    HtmlTable myTable2 = new HtmlTable("Result Summary", 0, 0, 0, 2);
                    T1Columns1 = new List<HtmlColumn>();

                    HtmlColumn T2Col1 = new HtmlColumn("Sl No", 100, 0);
                    T1Columns1.Add(T2Col1);
                    T2Col1 = new HtmlColumn("Test ID", 100, 0);
                    T1Columns1.Add(T2Col1);
                    T2Col1 = new HtmlColumn("Test Name", 800, 0);
                    T1Columns1.Add(T2Col1);
                    T2Col1 = new HtmlColumn("Test Result", 210, 0);
                    T1Columns1.Add(T2Col1);

                    myTable2.AddTableRow(T1Columns1, true);

                    // Sl No is i + 1. Test Name is DisplayName with the test case id removed and
                    // then trimmed; for example, "ID7 Power Test" with id "ID7" gives "Power
                    // Test".
                    for (int i = 0; i < _tdetails.Count; i++)
                    {
                        TestCaseDetails tNode = _tdetails[i];
                        T1Columns1 = new List<HtmlColumn>();

                        T2Col1 = new HtmlColumn(string.Format("{0}", i + 1), 100);
                        T1Columns1.Add(T2Col1);

                        string LinkTestID = CommonHelper.GetTestCaseID(tNode.TestCaseEnum);
                        
                        string testName = tNode.DisplayName.Replace(LinkTestID, "").Trim();
                        
                        T2Col1 = new HtmlColumn(LinkTestID, 100);
                        T1Columns1.Add(T2Col1);
                        T2Col1 = new HtmlColumn(testName, 800);
                        T1Columns1.Add(T2Col1);
                        T2Col1 = new HtmlColumn(tNode.TestResultObject.TestResult.ToString(), 210, 0, true);
                        T1Columns1.Add(T2Col1);


                        // The row is tagged with "PKT" plus TestId, the same string used later as
                        // the anchor name on this test's detail heading.
                        myTable2.AddTableRow(T1Columns1, false, 3, "PKT" + tNode.TestId);


                        // Sub-test rows are added only for items with m_IsSelected set. The shown
                        // number is j + 1 in the full TestList, so if only the first and third
                        // items are selected, the numbers 1 and 3 appear. Both name cells take
                        // TestName, with different widths.
                        for (int j = 0; j < tNode.TestResultObject.TestList.Count(); j++)
                        {
                            if (tNode.TestResultObject.TestList[j].m_IsSelected)
                            {
                                T1Columns1 = new List<HtmlColumn>();
                                T2Col1 = new HtmlColumn((j + 1).ToString(), 100);
                                T1Columns1.Add(T2Col1);
                                T2Col1 = new HtmlColumn(tNode.TestResultObject.TestList[j].TestName, 395, 5);
                                T1Columns1.Add(T2Col1);
                                T2Col1 = new HtmlColumn(tNode.TestResultObject.TestList[j].TestName, 900);
                                T1Columns1.Add(T2Col1);
                                T2Col1 = new HtmlColumn(tNode.TestResultObject.TestList[j].TestResult.ToString(), 210, 0, true);
                                T1Columns1.Add(T2Col1);
                                myTable2.AddTableRow(T1Columns1,false,3,"PKT"+tNode.TestId);
                            }
                        }
                    }

                    hr.AddTable(myTable2);
                    myTable2 = new HtmlTable("Detailed Compliance Test Result", 0, 0, 0, 2);
                    T1Columns1 = new List<HtmlColumn>();
                    
                    T2Col1 = new HtmlColumn("Test Status", 160, 0);
                    T1Columns1.Add(T2Col1);
                    T2Col1 = new HtmlColumn("Test Description", 1458, 0);
                    T1Columns1.Add(T2Col1);
                    myTable2.AddTableRow(T1Columns1, true);
                    // These two strings end up holding the link ids of the last test whose result
                    // is not INCONCLUSIVE, and they feed the Back link in the packet table title.
                    // They stay empty if every test is inconclusive.
                    var targetstring = "";
                    string linkvalue = "";
                    int sIndexCountNumber = 0;
                    for (int i = 0; i < _tdetails.Count; i++)
                    {
                        TestCaseDetails tNode = _tdetails[i];
                        List<HtmlDetailResult> AllTestresults = new List<HtmlDetailResult>();
                        // Both prefixes are set again before each GetPrimaryTestResultsHtml call,
                        // so every test is built with the values 5 and 10.
                        _mIPrimTestPrefix = 5;      //Primary testcase 
                        _mISecTestPrefix = 10;       //Secondary testcase  

                        // The first entry of the returned list becomes this test's heading, and
                        // the rest become its sub-lines. If the list is empty, the heading object
                        // keeps its default values and no sub-lines are added.
                        List<HtmlLineDetail> FailedLineDetail = GetPrimaryTestResultsHtml(tNode.TestResultObject, tNode.TestId);
                        List<HtmlLineDetail> UpdateSubtestDetail = new List<HtmlLineDetail>();
                        
                        int j = 0;
                       

                        sIndexCountNumber = sIndexCountNumber + 1;
                        HtmlTitleAndLink objhtmlTitleAndLinkDetail = new HtmlTitleAndLink();
                        foreach (HtmlLineDetail htmlobj in FailedLineDetail)
                        {
                            if (j == 0)
                            {

                                // Example: "Power_Test:PASS" becomes "Power Test:PASS" and splits
                                // into "Power Test" and "PASS". With sIndexCountNumber 1 this
                                // gives the heading "1.   Power Test PASS" and the result "PASS".
                                // Any parts after the second are dropped.
                                var testdata = htmlobj.LineDetail.ToString().Replace("_", " ");

                                var splitdata = Regex.Split(testdata, ":");

                                if (splitdata.Length >= 2)
                                {
                                    objhtmlTitleAndLinkDetail.HeadDetailData = sIndexCountNumber + ".   "+splitdata[0] + " " + splitdata[1];
                                    objhtmlTitleAndLinkDetail.HeadResultData = splitdata[1].Trim();
                                }
                                else
                                {
                                    // Without a colon, the raw LineDetail, underscores included,
                                    // follows the number.
                                    objhtmlTitleAndLinkDetail.HeadDetailData = sIndexCountNumber + ".   " + htmlobj.LineDetail;
                                }

                                objhtmlTitleAndLinkDetail.TestResultDetails = htmlobj.TestResultDetails;
                                // Linkdatavalue matches the tag of the summary row, and
                                // Linktargetvalue matches the anchor name set on the packet table
                                // title further down.
                                objhtmlTitleAndLinkDetail.Linkdatavalue = "PKT" + tNode.TestId;
                                objhtmlTitleAndLinkDetail.Linktargetvalue = tNode.TestId;

                            }
                            else
                            {
                                UpdateSubtestDetail.Add(htmlobj);
                               
                            }
                            j++;
                        }

                        // AllTestresults holds exactly one entry per test, so the loop below runs
                        // once for each test.
                        AllTestresults.Add(new HtmlDetailResult(objhtmlTitleAndLinkDetail, UpdateSubtestDetail));

                        foreach (HtmlDetailResult SubTestobject in AllTestresults)
                        {
                            string PktID = "";
                            T1Columns1 = new List<HtmlColumn>();

                            T2Col1 = new HtmlColumn(AddColorToResult(SubTestobject.ObjhtmlTitleAndLinkDetail.TestResultDetails), 160);
                            T1Columns1.Add(T2Col1);

                           

                            var headData = AddSpace(SubTestobject.ObjhtmlTitleAndLinkDetail.HeadDetailData, 0);
                            // A heading that is not INCONCLUSIVE gets an anchor named "PKT" plus
                            // TestId that links to "#" plus TestId, and it updates linkvalue and
                            // targetstring. An inconclusive heading is plain text and leaves them
                            // unchanged.
                            if (SubTestobject.ObjhtmlTitleAndLinkDetail.TestResultDetails != TestResult.INCONCLUSIVE)
                            {
                                linkvalue = SubTestobject.ObjhtmlTitleAndLinkDetail.Linkdatavalue;
                                targetstring = SubTestobject.ObjhtmlTitleAndLinkDetail.Linktargetvalue;
                                PktID = headData + " <a style=\"FONT-SIZE: 10pt;FONT-WEIGHT: bold; \"  name=" + SubTestobject.ObjhtmlTitleAndLinkDetail.Linkdatavalue + " href=#" + SubTestobject.ObjhtmlTitleAndLinkDetail.Linktargetvalue + ">(Click to View Protocol Trace) </a> ";
                            }
                            else
                                PktID = headData;
                            T2Col1 = new HtmlColumn(PktID, 1450);
                            T1Columns1.Add(T2Col1);

                            myTable2.AddTableRow(T1Columns1, false, -1, "null", -1, "null", -1, true);

                            if (SubTestobject.ListHtmlLineDetail.Count > 0)
                            {
                                foreach (HtmlLineDetail testLinedata in SubTestobject.ListHtmlLineDetail)
                                {
                                    HorizontalAlign colors = HorizontalAlign.Left;
                                    T1Columns1 = new List<HtmlColumn>();
                                    T2Col1 = new HtmlColumn(AddColorToResult(testLinedata.TestResultDetails), 160);
                                    T1Columns1.Add(T2Col1);
                                    // Underscores in a sub-line become dots. When LinkDataValue is
                                    // not the literal string "null", the raw LineDetail is used
                                    // instead, followed by a link to "#Packet" plus that value,
                                    // which matches the row anchors of the trace table.
                                    var headdata = testLinedata.LineDetail.ToString().Replace("_", ".");
                                    if (testLinedata.LinkDataValue != "null")
                                    {
                                        headdata = testLinedata.LineDetail + " #<a  href=#Packet" + testLinedata.LinkDataValue + "> " + testLinedata.LinkDisplayString + " </a>";
                                    }
                                    T2Col1 = new HtmlColumn(headdata, 1458);
                                    T1Columns1.Add(T2Col1);
                                    myTable2.AddTableRow(T1Columns1);
                                }
                            }
                        }

                    }

                    hr.AddTable(myTable2);

                    // Only testobj's plot is added; the image fields of details are not read.
                    string sImagePath = testobj.Plot_Or_Image_to_string;
                    if (!string.IsNullOrEmpty(sImagePath))
                    {
                        hr.AddImage("Test Plot Diagram", sImagePath);
                    }
                    // This is called once per report, after the plot and before the packet table
                    // and the copy made in the finally block.
                    HTMLReportClear_CurrentReportFolder();

                    // The title carries an anchor named targetstring, so the "Click to View
                    // Protocol Trace" links of the detail headings land here. Its Back link leads
                    // to "#" plus linkvalue.
                    myTable2 = new HtmlTable(ReportHtml.PktListTableName + "<a style=\"FONT-SIZE: 10pt;FONT-WEIGHT: bold; \"  name=" + targetstring + " href=#" + linkvalue + ">(Back) </a> ", 0, 0, 0, 2, "multiSearch");
                    T1Columns1 = new List<HtmlColumn>();

                    T2Col1 = new HtmlColumn("Index", 90);
                    T1Columns1.Add(T2Col1);
                    T2Col1 = new HtmlColumn("Start time(s.ms.μs)", 150);
                    T1Columns1.Add(T2Col1);
                    T2Col1 = new HtmlColumn("Stop time(s.ms.μs)", 150);
                    T1Columns1.Add(T2Col1);
                    T2Col1 = new HtmlColumn("Header", 160);
                    T1Columns1.Add(T2Col1);
                    T2Col1 = new HtmlColumn("Phase", 160);
                    T1Columns1.Add(T2Col1);
                    // MPP_BD mode has separate UUT and tester message columns, giving nine
                    // columns; every other mode has one Message column, giving eight. The trace
                    // rows below fill the same counts.
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_BD)
                    {
                        T2Col1 = new HtmlColumn("UUT Message", 250);
                        T1Columns1.Add(T2Col1);
                        T2Col1 = new HtmlColumn("Tester Message", 250);
                        T1Columns1.Add(T2Col1);
                    }
                    else
                    {
                        T2Col1 = new HtmlColumn("Message", 250);
                        T1Columns1.Add(T2Col1);

                    }
                    T2Col1 = new HtmlColumn("Message Desc", 410);
                    T1Columns1.Add(T2Col1);
                    T2Col1 = new HtmlColumn("Payload(MSB to LSB)", 388);
                    T1Columns1.Add(T2Col1);



                    myTable2.AddTableRow(T1Columns1, true);
                    List<iMsg> _allmsgslist = new List<iMsg>();

                    // When the primary test is INCONCLUSIVE, no messages are copied, so the trace
                    // table has only its heading row.
                    if (testobj.TestResultObject.TestResult != TestResult.INCONCLUSIVE)
                        _allmsgslist.AddRange(ALlmsgslist);

                    int repindex = 1;
                    for (int i = 0; i < _allmsgslist.Count; i++)
                    {
                        ArrayList finalmsgs = new ArrayList();
                        // Entry 0 is i + 1. The helper then appends the fields of the message:
                        // assertion messages use AddAssersionMsg and all other categories use
                        // AddQIMsg. Positions 1 and 2 are read as start and stop times, and
                        // position 3 onward as the display columns.
                        finalmsgs.Add((i + 1));
                        if (ALlmsgslist[i].msgCategory == MsgCategory.qiAssertionVerification )
                            finalmsgs.AddRange(CommonHelper.AddAssersionMsg(ALlmsgslist[i]));
                        else
                            finalmsgs.AddRange(CommonHelper.AddQIMsg(ALlmsgslist[i]));
                        // More than six entries give a full trace row. Two to six entries give a
                        // one-cell marker row in the else branch. A list with only the index gives
                        // no row.
                        if (finalmsgs != null && finalmsgs.Count > 6)
                        {
                            T1Columns1 = new List<HtmlColumn>();
                            // The Index column shows repindex, not i + 1, so it counts only the
                            // trace rows actually written.
                            T2Col1 = new HtmlColumn((repindex).ToString(), 90);
                            T1Columns1.Add(T2Col1);
                            var stime =finalmsgs[1].ToString();
                            // Example: "12.345678S" turns into "12.345678" after the S is replaced
                            // and the string trimmed, and splits into "12" and "345678". The
                            // six-digit fraction gives 345 and 678, so the cell shows
                            // "12.345.678".
                            var date = finalmsgs[1].ToString().Replace("S", " ").Trim().Split('.');
                            string res = "";
                            // The format "000.##" pads whole numbers to three digits, so 45 shows
                            // as "045". A fraction with other than 6, 7 or 8 digits, or one that
                            // is not numeric, leaves the raw string, S included.
                            string formating = "000.##";
                            if (date.Length >= 2)
                            {
                                string timevalue = date[0].ToString();
                                int fractvalue = 0;
                                int valuefullen = date[1].Length;
                                if(Int32.TryParse(date[1],out fractvalue))
                                {
                                    if (valuefullen == 6)
                                    {
                                        stime = timevalue + "." + (fractvalue / 1000).ToString(formating) + "." + (fractvalue % 1000).ToString(formating);
                                    }
                                    else if (valuefullen == 7)
                                    {
                                        // Seven digits: "3456789" gives 3456789 / 10000 = 345 and
                                        // 6789 / 10 = 678, so the last digit is dropped. Eight
                                        // digits work the same way with 100000 and 100.
                                        stime = timevalue + "." + (fractvalue / 10000).ToString(formating) + "." + (fractvalue % 10000 / 10).ToString(formating);
                                    }
                                    else if (valuefullen == 8)
                                    {
                                        stime = timevalue + "." + (fractvalue / 100000).ToString(formating) + "." + (fractvalue % 100000 / 100).ToString(formating);
                                    }
                                }
                            }
                            T2Col1 = new HtmlColumn(stime, 150);
                            T1Columns1.Add(T2Col1);

                                // The stop time goes through the same conversion, reading position
                                // 2.
                                stime = finalmsgs[2].ToString();
                                date = finalmsgs[2].ToString().Replace("S", " ").Trim().Split('.');
                                res = "";
                                formating = "000.##";
                                if (date.Length >= 2)
                                {
                                    string timevalue = date[0].ToString();
                                    int fractvalue = 0;
                                    int valuefullen = date[1].Length;
                                    if (Int32.TryParse(date[1], out fractvalue))
                                    {
                                        if (valuefullen == 6)
                                        {
                                            stime = timevalue + "." + (fractvalue / 1000).ToString(formating) + "." + (fractvalue % 1000).ToString(formating);
                                        }
                                        else if (valuefullen == 7)
                                        {
                                            stime = timevalue + "." + (fractvalue / 10000).ToString(formating) + "." + (fractvalue % 10000 / 10).ToString(formating);
                                        }
                                        else if (valuefullen == 8)
                                        {
                                            stime = timevalue + "." + (fractvalue / 100000).ToString(formating) + "." + (fractvalue % 100000 / 100).ToString(formating);
                                        }
                                    }
                                }
                            T2Col1 = new HtmlColumn(stime,150);
                            T1Columns1.Add(T2Col1);
                            T2Col1 = new HtmlColumn(finalmsgs[3].ToString(), 180);
                            T1Columns1.Add(T2Col1);
                            T2Col1 = new HtmlColumn(finalmsgs[4].ToString(), 160);
                            T1Columns1.Add(T2Col1);
                            T2Col1 = new HtmlColumn(finalmsgs[5].ToString(), 250);
                            T1Columns1.Add(T2Col1);
                            T2Col1 = new HtmlColumn(finalmsgs[6].ToString(), 250);
                            T1Columns1.Add(T2Col1);
                            T2Col1 = new HtmlColumn(finalmsgs[7].ToString(), 410);
                            T1Columns1.Add(T2Col1);
                            if (FWAppObj.FWHost.AppMode == AppModule.MPP_BD)
                            {
                                T2Col1 = new HtmlColumn(finalmsgs[8].ToString(), 388);
                                T1Columns1.Add(T2Col1);
                            }
                            // When HiddePacketinHTML is false, a message whose description
                            // contains "Fmod" is skipped before AddTableRow and before repindex
                            // grows. This keeps the anchors Packet1, Packet2 and so on free of
                            // gaps.
                            if (ALlmsgslist[i].MsgDesc.Contains("Fmod"))
                            {
                                if (!FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.HiddePacketinHTML))
                                    continue;

                            }
                            // The anchor "Packet" plus repindex is what the "#Packet" links on the
                            // detail sub-lines point to.
                            myTable2.AddTableRow(T1Columns1, false, -1, "null", 1, "Packet" + repindex.ToString());
                            repindex++;
                        }
                        else if (finalmsgs != null && finalmsgs.Count > 1)
                        {
                            T1Columns1 = new List<HtmlColumn>();
                            string linkvalue1 = "";
                            string rowheader = "";
                            // Example: with six entries, the cell is entry 5 followed by a Back
                            // link to "#PKT" plus entry 5, and its anchor has the same name. With
                            // five entries, only the Back link built from entry 4 is shown. With
                            // two to four entries, the link points to "#PKT" alone.
                            if (finalmsgs.Count > 4)
                            {
                                rowheader = finalmsgs[4].ToString();

                            }
                            if (finalmsgs.Count > 5)
                            {
                                linkvalue1 += finalmsgs[5].ToString();
                                rowheader = finalmsgs[5].ToString();
                            }
                            linkvalue1 += " <a style=\"FONT-SIZE: 10pt;FONT-WEIGHT: bold; \"  name=" + rowheader + " href=#PKT" + rowheader + ">(Back) </a> ";

                            T2Col1 = new HtmlColumn(linkvalue1, 100);
                            T1Columns1.Add(T2Col1);
                            myTable2.AddTableRow(T1Columns1, false, -1, "null", -1, "null", 10, true);
                        }
                    }
                    hr.AddTable(myTable2);
                }
                catch (Exception ex)
                {
                    // The exception is only logged, under the name GenerateHTML_Report, and is not
                    // rethrown.
                    HostRef.WriteToDebugLogger(DebugModeType.Error, "BRIVATRA_Report_Module : GenerateHTML_Report() - ", ex);
                }
                finally
                {
                    // Closing the writer first releases the file handle it holds, so CreateHtmlDoc
                    // can write the finished document to the same path.
                    strmWrtr.Close();
                    hr.CreateHtmlDoc(strFilePath);

                   
                    // The copy keeps the same file name inside
                    // FWAppObj.FWHost.CurrentReportFolder. File.Copy without the overwrite flag
                    // throws an IOException when a file of that name already exists there, and
                    // because this runs in the finally block, outside the catch, that exception
                    // reaches the caller.
                    File.Copy(CommonHelper.CurrentReportFilePath, Path.Combine(FWAppObj.FWHost.CurrentReportFolder, Path.GetFileName(strFilePath)));
                }
            }
        }
    }
}
