using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using System.Collections;

namespace QiDataResultsModel
{
    public class BRIVATRA_Report_Module
    {
        Host HostRef;                                 // Declare Host Object

        /// <summary>
        /// Appends this result's description, then every child's name and tab-indented description,
        /// recursing depth first. Output is ordered parent before children, each entry ending in a
        /// newline.
        /// </summary>
        private string IterateTestList(QITestResult testResult, ref string passTestsResults)
        {
            if (!string.IsNullOrEmpty(testResult.TestDesc))
            {
                passTestsResults = string.Concat(passTestsResults, testResult.TestDesc, "\n");
            }

            foreach (var nTestCount in testResult.TestList)
            {
                passTestsResults = string.Concat(passTestsResults, nTestCount.TestName, "\n");

                //if there is a desc add it indented
                if (!string.IsNullOrEmpty(nTestCount.TestDesc))
                {
                    // update tab after each De-line feed
                    string[] splittedDesc = nTestCount.TestDesc.Split('\n');
                    // Every line of a multi-line description gets its own tab, so the indent
                    // survives the embedded line feeds.
                    passTestsResults = string.Concat(passTestsResults, string.Join("\n", splittedDesc.Select(line => "\t" + line)), "\n");
                }

                if (nTestCount.TestList.Count > 0) //keep going until no sub tests
                {
                    IterateTestList(nTestCount, ref passTestsResults);
                }
            }

            return passTestsResults;
        }

        public ReportTable GetSelectedPacketTestInfo(int iRowIndex, string strSelPktDesc)
        {
            ReportTable reportTable = null;
            try
            {
                IResultsTable TestResultPktsTableRef = HostRef.ResultsKeeper.GetTable("TestResultPkts");
                if (TestResultPktsTableRef != null)
                {
                    int iRowCount = (int)TestResultPktsTableRef.GetTotalRows();
                    int iSlNo = 1;

                    // A negative iRowIndex passes this check and fails in GetTableRow, which is
                    // caught below.
                    if (iRowIndex < iRowCount)
                    {
                        reportTable = new ReportTable();

                        string strColHeaderDesc = "Selected Packet Test Result\n";
                        strColHeaderDesc += ("Selected Packet: " + strSelPktDesc);
                        reportTable.TableHeader = strColHeaderDesc;

                        reportTable.TableHeadingRequired = true;

                        reportTable.AddHeader("Sl No", 5);
                        reportTable.AddHeader("Test Name", 25);
                        reportTable.AddHeader("Test Result", 10);
                        reportTable.AddHeader("Test Limit", 15);
                        reportTable.AddHeader("Average Value", 15);
                        reportTable.AddHeader("Minimum Value", 15);
                        reportTable.AddHeader("Maximum Value", 15);

                        // Row Data Order: ID, Packet ID, Test Name, Test Result, Test Limit, Avg Value, Min Value, Max Value
                        ArrayList RowDataList = TestResultPktsTableRef.GetTableRow(iRowIndex);

                        if (RowDataList != null)
                        {
                            // Each row is read as one or more groups of seven cells after cell 0:
                            // packet ID, name, result, limit, average, minimum, maximum. A
                            // trailing group shorter than seven throws here and ends in the catch
                            // below.
                            for (int idx = 1; idx < RowDataList.Count; idx++)
                            {
                                List<string> RowDataList1 = new List<string>();

                                int iSelPktID = 0;
                                // The parsed packet ID is never used in the table; a non-numeric
                                // value just leaves it at 0.
                                Int32.TryParse(RowDataList[idx].ToString(), out iSelPktID);

                                // idx is advanced inside the body as well, so together with the
                                // loop's idx++ each pass moves exactly seven cells forward.
                                idx++;
                                string strTestName = RowDataList[idx].ToString();
                                idx++;
                                string strTestResult = RowDataList[idx].ToString();
                                idx++;
                                string strTestLimit = RowDataList[idx].ToString();
                                idx++;
                                string strTestAvgValue = RowDataList[idx].ToString();
                                idx++;
                                string strTestMinValue = RowDataList[idx].ToString();
                                idx++;
                                string strTestMaxValue = RowDataList[idx].ToString();

                                // Sl No counts report rows from 1, independent of the stored
                                // packet ID.
                                RowDataList1.Add(iSlNo.ToString());
                                RowDataList1.Add(strTestName);
                                RowDataList1.Add(strTestResult);
                                RowDataList1.Add(strTestLimit);
                                RowDataList1.Add(strTestAvgValue);
                                RowDataList1.Add(strTestMinValue);
                                RowDataList1.Add(strTestMaxValue);

                                reportTable.AddTableRow(RowDataList1);
                                ++iSlNo;
                            }
                        }

                    } // if (iRowIndex < iRowCount)
                } // if (TestResultPktsTableRef != null)
            } // try
            catch (Exception ex)
            {
                // Any failure is logged and whatever was built so far is returned, so a partly
                // filled table can come back.
                HostRef.WriteToDebugLogger(DebugModeType.Log_and_Display, "C3 : BRIVATRA_Report_Module : GetSelectedPacketTestInfo() -> ", ex);
            }

            // Null when the table is missing or the row index is past the last row.
            return reportTable;
        }

    }// Class

}// Namespace
