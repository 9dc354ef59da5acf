using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using System.Collections;
using System.IO;

namespace QiDataResultsModel
{
    public partial class BRIVATRA_Report_Module
    {
        Host HostRef;                                 // Declare Host Object

        // Report selections, set by the engines before the report methods are called
        public string StrTestEngTxt = "";
        public string StrTestLabTxt = "";
        public bool m_SelectSaveedImages = false;
        public bool m_SelectPacketList = false;
        public bool m_SelectTestResults = false;
        public bool m_IsPacketSelected = false;
        public int m_iSelectedPktIndex = 0;
        public bool m_SelectCSV = false;
        public bool m_SelectHTML = false;
        public bool m_SelectXML = false;
        public bool m_SelectCopyWfmFiles = false;
        public bool m_SelectProperty = false;
        public string m_TableScreen = "";
        public string m_ReportLocation = "";

        // DUT, lab and contact details, filled by UpdateInputProperties
        public string StrManufactureTxt = "";
        public string StrModalNoTxt = "";
        public string StrSerialNoTxt = "";
        public string StrQiID = "";
        public string StrProductName = "";
        public string StrRemarksTxt = "";
        public string StrEmail = "";
        public string StrphoneNumber = "";
        public string StrTestLabManager = "";
        public string StrTestLabLocation = "";
        public string StrTrasnmitterType = "";
        public string OptimumCoilData = "";
        public bool IsOptimumEnabled = false;

        // Copies of the DUT details without special characters, for file names
        string splStrManufactureTxt = "";
        string splStrModalNoTxt = "";
        string splStrSerialNoTxt = "";

        string ApplicationDisplayName = "";
        string mFileName = "";
        IResultsTable propTable = null;
        IResultsTable BSUTpropTable = null;
        IResultsTable TestConfigTable = null;
        string m_TestResultTable = TABLE_NAMES.TEST_RESULTS_CONS;
        string m_PacketListTable = TABLE_NAMES.PACKET_LIST;
        int m_TestResultSlNo = 1;
        int _mIPrimTestPrefix = 5;      //Primary testcase
        int _mISecTestPrefix = 10;      //Secondary testcase
        bool isfileCorruputed = false;
        string _base64String = "";

        // Written in the JSON reports where a list has no entries
        const string defaultStringValue = "None";
        // Name of the optional get request that the ESDF can declare (SupportedGetRequests.Charge_Status)
        const string ChargeStatus = "ChargeStatus";

        /// <summary>
        /// Reports go through the framework's host: its results keeper, property bag, folders and logger.
        /// </summary>
        public BRIVATRA_Report_Module()
        {
            HostRef = FWAppObj.FWHost;
            ApplicationDisplayName = HostRef.UIAppmodeDisplayName;
        }

        /// <summary>
        /// Sets the module up for one run from the selections made on it: the report folder is
        /// created when missing, the result numbering restarts, and with m_SelectCopyWfmFiles the
        /// captured signal files are copied into the report folder.
        /// </summary>
        public void Geneate_Report()
        {
            try
            {
                if (!Directory.Exists(m_ReportLocation))
                    Directory.CreateDirectory(m_ReportLocation);
                m_TestResultSlNo = 1;
                if (m_SelectCopyWfmFiles)
                    CopyWfmFiles(HostRef.DirSignalPath, m_ReportLocation);
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.Error, "BRIVATRA_Report_Module : Geneate_Report() - ", ex);
            }
        }

        /// <summary>
        /// Takes the DUT, lab and contact details that the report inputs stored in the property bag,
        /// the product name and Qi-ID of the ESDF, the transmitter design and the optimum coil
        /// position data into the fields that the reports print.
        /// </summary>
        public void UpdateInputProperties()
        {
            try
            {
                PropertyBag bag = HostRef.PropertyBag;
                StrManufactureTxt = bag.GetPropertyValue(PropertyItem.DUTmanufacturer);
                StrModalNoTxt = bag.GetPropertyValue(PropertyItem.DUTmodel);
                StrSerialNoTxt = bag.GetPropertyValue(PropertyItem.DUT_SerialNumber);
                StrRemarksTxt = bag.GetPropertyValue(PropertyItem.DUTRemarks);
                StrTestEngTxt = bag.GetPropertyValue(PropertyItem.TesterName);
                StrTestLabTxt = bag.GetPropertyValue(PropertyItem.TestLabName);
                StrTestLabManager = bag.GetPropertyValue(PropertyItem.TesterManager);
                StrEmail = bag.GetPropertyValue(PropertyItem.TesterEmail);
                StrphoneNumber = bag.GetPropertyValue(PropertyItem.TesterPhoneNumber);
                StrTestLabLocation = bag.GetPropertyValue(PropertyItem.TestLabLocation);
                StrTrasnmitterType = EnumHelper.GetEnumDescription(CommonHelper.transmitterType, true);
                OptimumCoilData = UpdateOptimumCoilPositionData();
                IsOptimumEnabled = AppController.projectConfiguration.TesterConfigurationModel.isOptimumCoilEnable;
                StrProductName = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<string>(ESDFElement.ProductName);
                StrQiID = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<string>(ESDFElement.QIID);
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.Error, "BRIVATRA_Report_Module : UpdateInputProperties() - ", ex);
            }
        }

        /// <summary>
        /// Writes MetaData.json beside the current report: the report file, when it was written and
        /// the test's total of false protection errors.
        /// </summary>
        public void ExportMetaData_Json(int iTotalFalseProtectionErrors)
        {
            try
            {
                var metaData = new
                {
                    ReportFile = Path.GetFileName(CommonHelper.CurrentReportFilePath),
                    CreationTime = StaticHelpers.GetCurrentDateAndTimewithcoln(),
                    TotalFalseProtectionErrors = iTotalFalseProtectionErrors
                };
                if (!Directory.Exists(HostRef.CurrentReportFolder))
                    Directory.CreateDirectory(HostRef.CurrentReportFolder);
                File.WriteAllText(Path.Combine(HostRef.CurrentReportFolder, "MetaData.json"), Newtonsoft.Json.JsonConvert.SerializeObject(metaData, Newtonsoft.Json.Formatting.Indented));
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.Error, "BRIVATRA_Report_Module : ExportMetaData_Json() - ", ex);
            }
        }

        /// <summary>
        /// The HTML report of one run: the same report as the parent report, written into the run's folder.
        /// </summary>
        public void GenerateHTML_Report(string timeStamp, string folderLocation)
        {
            GenerateParentHTML_Report(timeStamp, folderLocation);
        }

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

            return IterateSubTests(testResult, ref passTestsResults);
        }

        /// <summary>
        /// Appends every child's name and tab-indented description, recursing depth first.
        /// </summary>
        private string IterateSubTests(QITestResult testResult, ref string passTestsResults)
        {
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
                    IterateSubTests(nTestCount, ref passTestsResults);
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
