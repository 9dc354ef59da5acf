/*
 * Writes the report files for a test run into result folders, and keeps a backup of the project
 * state. The files are a per-test CSV of device and test headers, controller properties and
 * decoded packet messages, and a summary CSV of the selected tests' results. The backups are
 * TestExecutedDataBackup objects serialized as .gproj files, one for the final report and one for
 * each run, and each gets its version fields from GprojectFileVersionControl just before it is
 * written. BackupFinalGprojFile copies the final .gproj, written under the same name by
 * GenerateTestBackUpProjReport, into a ReferenceData folder, but only when that earlier write did
 * not set isfileCorruputed. The fields shared across these methods include the header texts, their
 * sanitized spl* copies, mFileName, propTable and m_TestResultSlNo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection.Emit;
using System.Security.Policy;
using AppFrameWork;
using TelroTra;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using Newtonsoft.Json;
using Microsoft.AspNetCore.Http.Features;
using LordeLix;
using ElteNor;
using JSONMapperEngine;


namespace QiDataResultsModel
{
    public partial class BRIVATRA_Report_Module
    {
        #region GeneratedCSVfileForIndividualtest

        /// <summary>
        /// Writes &lt;TestId&gt;.csv into folderLocation, replacing any existing file, and stores
        /// its path in mFileName. Any exception is logged and not rethrown, so a failure can leave
        /// a partly written file behind.
        /// </summary>
        public void GenerateCSVfileIndividual(string folderLocation, TestCaseDetails testDet, List<iMsg> msgList)
        {
            try
            {
                            // The header label is BSUT for the BBDT and BPPTx app modes and PRx
                            // for every other mode.
                            string deviceType = "BSUT";
                            if (FWAppObj.FWHost.AppMode == AppModule.BBDT || FWAppObj.FWHost.AppMode == AppModule.BPPTx)
                            {
                                deviceType = "BSUT";
                            }
                            else
                            {
                                deviceType = "PRx";
                            }

                            // The path is joined with a literal backslash, so folder "C:\R" and
                            // TestId 7 give "C:\R\7.csv".
                            string fileName = folderLocation + "\\" + testDet.TestId.ToString() + ".csv";
                            mFileName = fileName;

                            var lines = 0;
                                
                            // The append flag is false, so the file is overwritten. The writer
                            // uses the windows-1250 code page rather than the default UTF-8.
                            using (StreamWriter streamWriter = new StreamWriter(fileName, false, System.Text.Encoding.GetEncoding("windows-1250")))
                            {
                                PropertyBag myBag = this.HostRef.PropertyBag;

                                streamWriter.WriteLine("");
                                streamWriter.WriteLine(deviceType + " Information");
                                // This line is written whether or not the value is empty. A null
                                // value joins as an empty string, which leaves the second CSV
                                // column blank.
                                if (!String.IsNullOrEmpty(StrManufactureTxt)) streamWriter.WriteLine("Manufacturer: ," + StrManufactureTxt); else streamWriter.WriteLine("Manufacturer: ," + StrManufactureTxt);
                                if (!String.IsNullOrEmpty(StrModalNoTxt)) streamWriter.WriteLine("Model Number: ," + StrModalNoTxt); else streamWriter.WriteLine("Model Number: ," + StrModalNoTxt);
                                if (!String.IsNullOrEmpty(StrSerialNoTxt)) streamWriter.WriteLine("Serial Number: ," + StrSerialNoTxt); else streamWriter.WriteLine("Serial Number: ," + StrSerialNoTxt);

                                streamWriter.WriteLine("");
                                streamWriter.WriteLine("Test Information");
                                if (!String.IsNullOrEmpty(StrTestLabTxt)) streamWriter.WriteLine("Test Lab: ," + StrTestLabTxt); else streamWriter.WriteLine("Test Lab: ," + StrTestLabTxt);
                                if (!String.IsNullOrEmpty(StrTestEngTxt)) streamWriter.WriteLine("Test Engineer: ," + StrTestEngTxt); else streamWriter.WriteLine("Test Engineer: ," + StrTestEngTxt);
                                if (!String.IsNullOrEmpty(StrRemarksTxt)) streamWriter.WriteLine("Remarks: ," + StrRemarksTxt); else streamWriter.WriteLine("Remarks: ," + StrRemarksTxt);

                                streamWriter.WriteLine("");
                                streamWriter.WriteLine("Controller and Instrument Information");
                                // The table is kept in the propTable field, which
                                // GenerateCSV_Report also loads again before its own use.
                                this.propTable = this.HostRef.ResultsKeeper.GetTable("PropertyListAfterTestRun");
                                if (this.propTable != null)
                                {
                                    long totalRows = this.propTable.GetTotalRows();
                                    ArrayList rowData = new ArrayList();
                                    for (int row = 0; row < totalRows; ++row)
                                    {
                                        // Columns 1 and 2 of each row are written as a name,value
                                        // pair, and column 0 is not used. Null rows are skipped. A
                                        // row with fewer than three entries throws, which ends the
                                        // whole file at the outer catch.
                                        rowData = this.propTable.GetTableRow(row);
                                        if (rowData != null)
                                            streamWriter.WriteLine(rowData[1].ToString() + "," + rowData[2].ToString());
                                    }
                                }

                                IResultsTable anotherTable = HostRef.ResultsKeeper.GetTable(m_TestResultTable);
                                IResultsTable anotherTable1 = HostRef.ResultsKeeper.GetTable(m_PacketListTable);
                                int packetRowCount = 0;
                                int resultRowCount = 0;

                                // A row count is taken only when its selection flag is set and its
                                // results table exists, so a missing table adds 0.
                                if (m_SelectPacketList)
                                {
                                    if (anotherTable1 != null)
                                    {
                                        packetRowCount = (int)anotherTable1.GetTotalRows();

                                        lines = lines + packetRowCount;
                                    }
                                }

                                if (m_SelectTestResults)
                                {
                                    if (anotherTable != null)
                                    {
                                        resultRowCount = (int)anotherTable.GetTotalRows();

                                        lines = lines + resultRowCount;
                                    }
                                }
                                
                                
                                
                                bool noResultsWritten = true;

                                // The serial-number counter is shared with the summary writers and
                                // starts again at 1 for each file.
                                m_TestResultSlNo = 1;

                                streamWriter.WriteLine("");
                                streamWriter.WriteLine("");
                                streamWriter.WriteLine("");
                                streamWriter.WriteLine("");

                                streamWriter.WriteLine("");
                                streamWriter.WriteLine("");

                                streamWriter.WriteLine("Packet Decoded Data");
                                streamWriter.WriteLine("");
                                streamWriter.WriteLine("");
                                // The four column headers match the fields joined for each message
                                // below.
                                streamWriter.WriteLine("StartTime,StopTime,MessageType,DecodedData");

                                for (int i = 0; i < msgList.Count(); i++)
                                {
                                    // Messages in the Error category are left out. Each other
                                    // message is cast to QIMsg, and one of any other type throws
                                    // InvalidCastException, which is logged at the end of the
                                    // method.
                                    if (msgList[i].msgCategory != MsgCategory.Error)
                                    {
                                        QIMsg msgOBj = (QIMsg)msgList[i];
                                        string msgString = "";
                                        // Byte index, bit order and description are joined with no
                                        // separator, and each element ends with ", ". For example,
                                        // 0, "7" and "Header" give "07Header, ". These commas
                                        // spread the decoded elements over extra CSV columns.
                                        for (int k = 0; k < msgOBj.iMsgElements.Count; k++)
                                            msgString = msgString + msgOBj.iMsgElements[k].ByteIndex.ToString() + msgOBj.iMsgElements[k].bitOrderIndex + msgOBj.iMsgElements[k].ElementDes + ", ";

                                        // The start and stop times use the default ToString format
                                        // of the current culture.
                                        streamWriter.WriteLine(msgOBj.dStartTime.ToString() + "," + msgOBj.dStopTime.ToString() + "," + msgOBj.msgType.ToString() + "," + msgString);
                                    }
                                }




                                streamWriter.Close();
                            }

            }
            catch (Exception e)
            {
                HostRef.WriteToDebugLogger(DebugModeType.Error, "BRIVATRA_Report_Module : GenerateCSVfileIndividual() - " , e);
            }
        }


        #endregion

        #region Generated_TestcaseObjectAsJson

        /// <summary>
        /// Moves &lt;TestId&gt;.json from the temporary report folder into folderLocation.
        /// File.Move fails if the source is missing or the destination already exists, and either
        /// failure is only logged, which leaves the JSON in the temp folder.
        /// </summary>
        public void GenerateTestcaseobject(string folderLocation, TestCaseDetails objTest)
        {
            try
            {
                // Moving json file from temp folder to folderLocation.
                System.IO.File.Move((FWAppObj.FWHost.DirTempreport) + "\\" + objTest.TestId + ".json", (folderLocation) + "\\" + objTest.TestId + ".json");
            }
            catch (Exception e)
            {
                HostRef.WriteToDebugLogger(DebugModeType.Error, "BRIVATRA_Report_Module : GenerateTestcaseobject() - ", e);
            }
        }

        #endregion

        #region Saving Packet Log

        /// <summary>
        /// Moves the shared temporary packet log into folderLocation under the test's short name.
        /// Because the file is moved rather than copied, a later call finds no temp log and does
        /// nothing until a new log is written.
        /// </summary>
        public void CopyPacketLog(string folderLocation, TestCaseDetails objTest)
        {
            try
            {
                if (System.IO.File.Exists((FWAppObj.FWHost.AppDataFolder) + @"\LogFiles\packetDataTemp.log"))
                {
                    // The short name comes from mapping DisplayName to a ComplianceTestEnum
                    // through its NameAndToolTip attribute. The result is, for example,
                    // "<short>_Packetlog.log".
                    string fileName = (folderLocation + "\\" + CommonHelper.GetTestcaseShortName(objTest.DisplayName.GetEnumBasedOnAttribute<ComplianceTestEnum>(TestCaseAttributes.NameAndToolTip)) + "_Packetlog.log");

                        // The old file is deleted first because File.Move does not overwrite an
                        // existing destination.
                        if (File.Exists(fileName)) // Check if file already exists. If yes, delete it.     
                            File.Delete(fileName);

                    System.IO.File.Move((FWAppObj.FWHost.AppDataFolder) + @"\LogFiles\packetDataTemp.log", fileName);
                }
            }
            catch (Exception e)
            {
                HostRef.WriteToDebugLogger(DebugModeType.Error, "BRIVATRA_Report_Module : CopyPacketLog() - ", e);
            }
        }

        #endregion

        #region Backup & Restore Project in json format

        /// <summary>
        /// Builds the final-report backup &lt;mode short name&gt;_Final_TestBackup.gproj from every
        /// entry in CommonHelper.resultsKeeper. Any failure sets isfileCorruputed, so
        /// BackupFinalGprojFile will not refresh the reference copy, and shows a popup that points
        /// to the ReferenceData folder.
        /// </summary>
        public void GenerateTestBackUpProjReport(string folderLocation)
        {
            // The name is declared outside the try block so the catch handlers can show it. It is
            // still empty if the failure happens before the name is built.
            string fileNamejson = "";
            try
            {
                TestExecutedDataBackup obj = new TestExecutedDataBackup();
                obj.appModule = FWAppObj.FWHost.AppMode;
                obj.testBkpProjectConfiguration = AppController.projectConfiguration;
                obj.testBkpQiconfig = new QIConfiguration();
                // BBDT and BPPTx take their mode, its description and the DUT capabilities from
                // LordeLix.QIHelper. BPPTx starts its Coils from PositionFilter and BBDT starts
                // from CoilFilter.
                if (FWAppObj.FWHost.AppMode == AppModule.BBDT || FWAppObj.FWHost.AppMode == AppModule.BPPTx)
                {

                    fileNamejson = folderLocation + "\\" + AppController.getShotNameForAppMode(LordeLix.QIHelper.QIAppmode) + "_Final_TestBackup.gproj";
                    obj.testBkpAppMode = LordeLix.QIHelper.QIAppmode;
                    obj.testBkpAppModeString = EnumHelper.GetEnumDescription(LordeLix.QIHelper.QIAppmode);
                    obj.testBkpDutCap = LordeLix.QIHelper.objgetCap;
                    if (FWAppObj.FWHost.AppMode == AppModule.BPPTx)
                    {
                        // Coil types appended in the loop below are added to this list through
                        // obj.Coils.
                        obj.Coils = CommonHelper.PositionFilter;
                        obj.CoilOptData = AppController.CoilOptimumPosition;
                    }
                    else
                    {
                        obj.Coils = CommonHelper.CoilFilter;
                        obj.CoilOptData = AppController.CoilOptimumPosition;
                    }
                }
                else
                {
                    // All other app modes take their mode and capabilities from ElteNor.QIHelper,
                    // and the file name is built from that mode.
                    fileNamejson = folderLocation + "\\" + AppController.getShotNameForAppMode(ElteNor.QIHelper.QIAppmodeTPT) + "_Final_TestBackup.gproj";
                    obj.testBkpAppMode = ElteNor.QIHelper.QIAppmodeTPT;
                    obj.testBkpAppModeString = EnumHelper.GetEnumDescription(ElteNor.QIHelper.QIAppmodeTPT);

                    obj.testBkpDutCap = ElteNor.QIHelper.objgetCap;
                    // When VerifyMPPCertification returns true for these fixed MPPTx/A2-probe
                    // arguments, the position list is used; otherwise the coil list is used.
                    if (StaticHelpers.VerifyMPPCertification(AppFrameWork.DutProfile.MPPTx, obj.testBkpAppMode, AppFrameWork.DutProfile.MPPTx, AppFrameWork.QIAppMode.NONE, AppFrameWork.CoilType.MPPTX_A2Probe, AppFrameWork.CoilType.MPPTX_A2Probe, AppFrameWork.MagneticCoverType.None))
                    {
                        obj.Coils = CommonHelper.PositionFilter;
                    }
                    else
                    {
                        obj.Coils = CommonHelper.CoilFilter;
                    }
                    obj.CoilOptData = AppController.CoilOptimumPosition;
                }
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Warning, $"Overall selected TC count in Proj Report {CommonHelper.resultsKeeper.Count}");

                // Each results entry becomes one TestcaseResultandPath. It carries the updated
                // test details, the trace path, the per-test folder and the test information, in
                // resultsKeeper order.
                for (int i = 0; i < CommonHelper.resultsKeeper.Count; i++)
                {
                    var testcaseResult = new TestcaseResultandPath();
                    testcaseResult.testcaseDetails = CommonHelper.resultsKeeper[i].updatedTestCaseDetails;
                    testcaseResult.actualTracePath = CommonHelper.resultsKeeper[i].currentFilePath;
                    testcaseResult.actualIndividualTestcaseFolder = CommonHelper.resultsKeeper[i].individualTestFolderPath;
                    testcaseResult.testinformation = CommonHelper.resultsKeeper[i].QiTestinfo;
                    // Coil types are collected for BBDT, GBDT, or MPPTx in modes T1, T2, P2, P5 or
                    // EELoading. The Contains check keeps the list unique, so two tests on the
                    // same coil type add it only once.
                    if (FWAppObj.FWHost.AppMode == AppModule.BBDT || FWAppObj.FWHost.AppMode == AppModule.GBDT || (FWAppObj.FWHost.AppMode == AppModule.MPPTx &&
                        (obj.testBkpAppMode == AppFrameWork.QIAppMode.T1 || obj.testBkpAppMode == AppFrameWork.QIAppMode.T2 ||
                          obj.testBkpAppMode == AppFrameWork.QIAppMode.P2 || obj.testBkpAppMode == AppFrameWork.QIAppMode.P5 ||
                          obj.testBkpAppMode == AppFrameWork.QIAppMode.EELoading)))
                        
                    {
                        if (!obj.Coils.Contains(CommonHelper.resultsKeeper[i].updatedTestCaseDetails.TestResultObject.TestCoilType.ToString()))
                        {
                            obj.Coils.Add(CommonHelper.resultsKeeper[i].updatedTestCaseDetails.TestResultObject.TestCoilType.ToString());
                        }
                    }
                    obj.testBkpTestResultsandPath.Add(testcaseResult);
                }


                // The backup records its own target path and the current run and repeat counts, so
                // a reader of the file can tell which run produced it.
                obj.testBkpfilePath = fileNamejson;
                obj.runCount = CommonHelper.RunCount;
                obj.repCount = CommonHelper.RepeatCount;

                // The append flag is false, so the .gproj is rewritten completely and uses the
                // writer's default UTF-8 encoding.
                using (StreamWriter write = new StreamWriter(fileNamejson, false))
                {
                    // Version fields are stamped right before serializing, so every .gproj written
                    // here carries the current values whatever obj held before.
                    GprojectFileVersionControl(obj);
                    var jsonData = JSONMapperEngine.JSONSerializer.Serialize(typeof(TestExecutedDataBackup), obj);
                    write.WriteLine(jsonData);
                }
            }
            catch (IOException ioEx)
            {
                // The IO and access-denied cases are caught before the general handler only so
                // they get their own log text. All three handlers mark the file as corrupted and
                // show the same popup.
                isfileCorruputed = true;
                HostRef.WriteToDebugLogger(DebugModeType.Error, "BRIVATRA_Report_Module : GenerateTestBackUpJsonReport() - IO error while copying file.", ioEx);
                ShowErrorPopUp_gproj(fileNamejson);
            }
            catch (UnauthorizedAccessException uaEx)
            {
                isfileCorruputed = true;
                HostRef.WriteToDebugLogger(DebugModeType.Error, "BRIVATRA_Report_Module : BackupFinaGenerateTestBackUpJsonReportlGprojFile() - Access denied during backup.", uaEx);
                ShowErrorPopUp_gproj(fileNamejson);
            }
            catch (Exception e)
            {
                isfileCorruputed = true;
                HostRef.WriteToDebugLogger(DebugModeType.Error, "BRIVATRA_Report_Module : GenerateTestBackUpJsonReport() - ", e);
                ShowErrorPopUp_gproj(fileNamejson);
            }
        }

        /// <summary>
        /// Both backup writers call this just before serializing, and it overwrites all three
        /// version fields with fixed values.
        /// </summary>
        public void GprojectFileVersionControl(TestExecutedDataBackup textbackfile)
        {
            // The value 2d is for BB report generation
            // The value 0.2 is for MPP Report generation.
            // The value 0.5 is for BPPEPPTPT report generation
            textbackfile.gproj_version = 2;
            textbackfile.gproj_version_MPPTPT = 0.2;
            textbackfile.gproj_version_BPPEPPTPT = 0.5;
        }

        /// <summary>
        /// Writes a backup for each run from the selected tests in CommonHelper.AllMoiTestList
        /// rather than from resultsKeeper. Unlike the final backup, a failure here is only logged:
        /// isfileCorruputed is not set and no popup is shown.
        /// </summary>
        public void GenerateIndividualRunBackupProjReport(string folderLocation)
        {
            try
            {
                string fileNamejson = "";

                TestExecutedDataBackup obj = new TestExecutedDataBackup();
                obj.appModule = FWAppObj.FWHost.AppMode;
                obj.testBkpProjectConfiguration = AppController.projectConfiguration;
                obj.testBkpQiconfig = new QIConfiguration();
                if (FWAppObj.FWHost.AppMode == AppModule.BBDT || FWAppObj.FWHost.AppMode == AppModule.BPPTx)
                {
                    // For example, short name "ABC" and RunCount 2 give "ABC_Run2", then the
                    // repeat suffix, then the manufacturer/model suffix and "_TestBackup.gproj".
                    // splStrManufactureTxt is the sanitized value that GenerateCSV_Report assigns,
                    // while the model number is sanitized here.
                    fileNamejson = folderLocation + "\\" + AppController.getShotNameForAppMode(LordeLix.QIHelper.QIAppmode) + "_Run" + CommonHelper.RunCount.ToString()
                      + AddRepeatCountToFileName() + StaticHelpers.getManufacturerAndModelNameSuffix(splStrManufactureTxt, StaticHelpers.RemoveSpecialCharacters(StrModalNoTxt)) + "_TestBackup.gproj";
                    obj.testBkpAppMode = LordeLix.QIHelper.QIAppmode;
                    obj.testBkpAppModeString = EnumHelper.GetEnumDescription(LordeLix.QIHelper.QIAppmode);
                    obj.testBkpDutCap = LordeLix.QIHelper.objgetCap;
                    // In this branch BPPTx gets the position filter and BBDT gets the coil filter.
                    if (FWAppObj.FWHost.AppMode == AppModule.BPPTx || FWAppObj.FWHost.AppMode == AppModule.MPPTx)
                        obj.Coils = CommonHelper.PositionFilter;
                    else
                        obj.Coils = CommonHelper.CoilFilter;
                }
                else
                {
                    fileNamejson = folderLocation + "\\" + AppController.getShotNameForAppMode(LordeLix.QIHelper.QIAppmode) + "_Run" + CommonHelper.RunCount.ToString()
                      + AddRepeatCountToFileName() + StaticHelpers.getManufacturerAndModelNameSuffix(splStrManufactureTxt, StaticHelpers.RemoveSpecialCharacters(StrModalNoTxt)) + "_TestBackup.gproj";
                    // For the other app modes the stored mode, description and capabilities come
                    // from ElteNor.QIHelper.
                    obj.testBkpAppMode = ElteNor.QIHelper.QIAppmodeTPT;
                    obj.testBkpAppModeString = EnumHelper.GetEnumDescription(ElteNor.QIHelper.QIAppmodeTPT);
                    obj.testBkpDutCap = ElteNor.QIHelper.objgetCap;
                }

                // Every mode's test list is scanned, and only tests flagged IsSelected are written
                // into the backup.
                foreach (KeyValuePair<AppFrameWork.QIAppMode, List<TestCaseDetails>> item in CommonHelper.AllMoiTestList)
                {
                    for (int i = 0; i < item.Value.Count; i++)
                    {
                        var testcaseResult = new TestcaseResultandPath();
                        if (item.Value[i].IsSelected)
                        {
                            testcaseResult.testcaseDetails = item.Value[i];
                            // Results are matched by DisplayName and Find returns the first match.
                            // If a selected test has no result, the null-conditional reads below
                            // leave its information and any recorded paths null instead of
                            // throwing.
                            var resultsSet = CommonHelper.resultsKeeper.Find(x => x.updatedTestCaseDetails.DisplayName == testcaseResult.testcaseDetails.DisplayName);
                            // MPPTx environmental tests keep the paths recorded with their
                            // results. Every other test gets a path derived under DirTempreport,
                            // so short name "T5" gives DirTempreport\T5\T5.grltrace and folder
                            // DirTempreport\T5.
                            if (FWAppObj.FWHost.AppMode == AppModule.MPPTx && testcaseResult.testcaseDetails.TestGroup == TestGroup.EnvironmentalTests)
                            {
                                testcaseResult.actualTracePath = resultsSet?.currentFilePath;
                                testcaseResult.actualIndividualTestcaseFolder = resultsSet?.individualTestFolderPath;
                            }
                            else
                            {
                                var shortName = EnumHelper.GetTestCaseShortNameFromEnum(testcaseResult.testcaseDetails.TestCaseEnum);
                                testcaseResult.actualTracePath = FWAppObj.FWHost.DirTempreport + "\\" + shortName + "\\" + shortName + ".grltrace";
                                testcaseResult.actualIndividualTestcaseFolder = FWAppObj.FWHost.DirTempreport + "\\" + shortName;
                            }
                            var testinfo = resultsSet?.QiTestinfo;
                            testcaseResult.testinformation = resultsSet?.QiTestinfo;
                            obj.testBkpTestResultsandPath.Add(testcaseResult);
                        }
                    }
                }

                obj.testBkpfilePath = fileNamejson;
                obj.runCount = CommonHelper.RunCount;
                obj.repCount = CommonHelper.RepeatCount;

                // The serialization steps match the final backup, including the version stamping
                // done just before the write.
                using (StreamWriter write = new StreamWriter(fileNamejson, false))
                {
                    GprojectFileVersionControl(obj);
                    var jsonData = JSONMapperEngine.JSONSerializer.Serialize(typeof(TestExecutedDataBackup), obj);
                    write.WriteLine(jsonData);
                }
            }
            catch (Exception e)
            {
                HostRef.WriteToDebugLogger(DebugModeType.Error, "BRIVATRA_Report_Module : GeneratendIndividualRunBackupJsonReport() - ", e);
            }
        }

        /// <summary>
        /// To store the copy file under ReferenceData folder.
        /// After generating final report the copy the file into ReferenceData folder. Overwritten with whatever recently final report is created.
        /// </summary>
        /// <param name="folderlocation">folder to be saved</param>
        public void BackupFinalGprojFile(string folderlocation)
        {
            try
            {
                if (!string.IsNullOrEmpty(folderlocation))
                {
                    // Creating bacup file path
                    string destinationPath = System.IO.Path.Combine(folderlocation, AppController.getShotNameForAppMode((FWAppObj.FWHost.AppMode == AppModule.BBDT || FWAppObj.FWHost.AppMode == AppModule.BPPTx) ? LordeLix.QIHelper.QIAppmode : ElteNor.QIHelper.QIAppmodeTPT) + "_Final_TestBackup.gproj");
                    // The variable named destinationPath holds the final backup just written in
                    // folderlocation, which is the copy source. sourcePath is the ReferenceData
                    // copy under ParentReprtFolder, which is the copy target, and both use the
                    // same file name.
                    string sourcePath = System.IO.Path.Combine(FWAppObj.FWHost.ParentReprtFolder, $@"ReferenceData", System.IO.Path.GetFileName(destinationPath));

                    // Nothing is copied unless the final backup exists in folderlocation.
                    if (System.IO.File.Exists(destinationPath))
                    {
                        //Create Reference Data folder if not existing.
                        CreateReferenceDataFolder();


                        // A new backup is refused if it is more than 5% smaller than the
                        // reference. For a 10,000-byte reference the minimum is 9,500, so 9,400
                        // bytes is skipped and 9,600 is copied. The cast truncates, so 1,001 bytes
                        // gives 950.95 and then 950.
                        long sourceFileSize = new FileInfo(destinationPath).Length;
                        bool shouldCopy = true;
                        // If no reference copy exists yet, shouldCopy stays true and the first
                        // backup is always accepted.
                        if (System.IO.File.Exists(sourcePath))
                        {
                            long referenceFileSize = new FileInfo(sourcePath).Length;
                            double toleranceBytes = referenceFileSize * 0.05;
                            long minAcceptableSize = (long)(referenceFileSize - toleranceBytes);

                            shouldCopy = sourceFileSize >= minAcceptableSize;
                            if (!shouldCopy)
                            {
                                HostRef.WriteToDebugLogger(DebugModeType.Error,
                                    $"BRIVATRA_Report_Module : BackupFinalGprojFile() - Source file size ({sourceFileSize} bytes) is smaller than acceptable threshold ({minAcceptableSize} bytes, 5% tolerance from {referenceFileSize} bytes). Skipping copy.");
                            }
                        }

                        // Copying also needs isfileCorruputed to be false, which is the flag
                        // GenerateTestBackUpProjReport sets on failure. The copy overwrites the
                        // reference, and success is logged at Error level.
                        if (shouldCopy && !isfileCorruputed)
                        {
                            System.IO.File.Copy(destinationPath, sourcePath, true);
                            HostRef.WriteToDebugLogger(DebugModeType.Error, $"BRIVATRA_Report_Module : BackupFinalGprojFile() - File copied successfully. Size: {sourceFileSize} bytes.");
                        }
                    }
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"BRIVATRA_Report_Module : BackupFinalGprojFile() - Folder location is null or empty.");
                }
            }
            catch (IOException ioEx)
            {
                HostRef.WriteToDebugLogger(DebugModeType.Error, "BRIVATRA_Report_Module : BackupFinalGprojFile() - IO error while copying file.", ioEx);
            }
            catch (UnauthorizedAccessException uaEx)
            {
                HostRef.WriteToDebugLogger(DebugModeType.Error, "BRIVATRA_Report_Module : BackupFinalGprojFile() - Access denied during backup.", uaEx);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "BRIVATRA_Report_Module : BackupFinalGprojFile() - ", e);
            }
        }

        /// <summary>
        /// Create the ReferenceData folder if not existing. 
        /// </summary>
        /// <returns>Folder path</returns>
        private string CreateReferenceDataFolder()
        {
            // Returns the ReferenceData path under ParentReprtFolder, creating the folder when it
            // is missing. Errors are logged, not thrown. The path is still returned if directory
            // creation fails, and is empty if Path.Combine itself throws, for example on a null
            // parent folder.
            string referenceDataFolder = "";
            try
            {
                referenceDataFolder = Path.Combine(FWAppObj.FWHost.ParentReprtFolder, @"ReferenceData");
                if (!Directory.Exists(referenceDataFolder))
                {
                    Directory.CreateDirectory(referenceDataFolder);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"BRIVATRA_Report_Module : CreateReferenceDataFolder() - ", e);
            }
            return referenceDataFolder;
        }

        private void ShowErrorPopUp_gproj(string fileNamejson)
        {
            // Building the message calls CreateReferenceDataFolder, so showing the popup also
            // creates the ReferenceData folder as a side effect.
            FWAppObj.FWHost.ShowMessage($"Error while copying {fileNamejson} file, use {fileNamejson} file from {CreateReferenceDataFolder()} folder.");
        }

        #endregion

        /// <summary>
        /// Writes the summary CSV only when m_SelectCSV is set. The file has the device and test
        /// headers with sanitized texts, the controller properties, a summary block and one group
        /// of result lines for each selected test. Errors are logged and not rethrown.
        /// </summary>
        public void GenerateCSV_Report(string timeStamp, string folderLocation)
        {
            try
            {
                            // The app mode picked here only builds the file name: LordeLix's mode
                            // for BBDT and BPPTx, and ElteNor's TPT mode otherwise.
                            QIAppMode m_IqsToolAppMode = QIAppMode.NONE;
                            string deviceType = "BSUT";
                            if (FWAppObj.FWHost.AppMode == AppModule.BBDT || FWAppObj.FWHost.AppMode == AppModule.BPPTx)
                            {
                                deviceType = "BSUT";
                                m_IqsToolAppMode = LordeLix.QIHelper.QIAppmode;
                            }
                            else
                            {
                                deviceType = "PRx";
                                m_IqsToolAppMode = ElteNor.QIHelper.QIAppmodeTPT;
                            }

                            int lines = 0;
                            if (m_SelectCSV)
                            {
                                // The sanitized texts are kept in fields, and
                                // GenerateIndividualRunBackupProjReport reuses
                                // splStrManufactureTxt for its file name.
                                splStrManufactureTxt = StaticHelpers.RemoveSpecialCharacters(StrManufactureTxt);
                                splStrModalNoTxt = StaticHelpers.RemoveSpecialCharacters(StrModalNoTxt);
                                splStrSerialNoTxt = StaticHelpers.RemoveSpecialCharacters(StrSerialNoTxt);
                                // The name ends in a ddMMyy_HHmmss timestamp, which resolves only
                                // to the second. Two reports with the same prefix made within one
                                // second therefore share a name, and the second overwrites the
                                // first.
                                string fileName = folderLocation + "\\" + AppController.getShotNameForAppMode(m_IqsToolAppMode) + StaticHelpers.getManufacturerAndModelNameSuffix(splStrManufactureTxt, splStrModalNoTxt) + "_BRIVATRA_C3_Report_" + StaticHelpers.GetCurrentDateAndTime("ddMMyy_HHmmss") + ".csv";
                                mFileName = fileName;

                                using (StreamWriter streamWriter = new StreamWriter(fileName, false, System.Text.Encoding.GetEncoding("windows-1250")))
                                {
                                    PropertyBag myBag = this.HostRef.PropertyBag;

                                    streamWriter.WriteLine("");
                                    streamWriter.WriteLine(deviceType + " Information");
                                    streamWriter.WriteLine("Manufacturer: ," + splStrManufactureTxt);
                                    streamWriter.WriteLine("Model Number: ," + splStrModalNoTxt);
                                    streamWriter.WriteLine("Serial Number: ," + splStrSerialNoTxt);

                                    streamWriter.WriteLine("");
                                    streamWriter.WriteLine("Test Information");
                                    streamWriter.WriteLine("Test Lab: ," + StrTestLabTxt);
                                    streamWriter.WriteLine("Test Engineer: ," + StrTestEngTxt);
                                    streamWriter.WriteLine("Remarks: ," + StrRemarksTxt);
                                    // The caller's timeStamp is written unchanged and is separate
                                    // from the timestamp in the file name.
                                    streamWriter.WriteLine("Date and Time: ," + timeStamp);

                                    streamWriter.WriteLine("");
                                    streamWriter.WriteLine("Controller and Instrument Information");
                                    this.propTable = this.HostRef.ResultsKeeper.GetTable("PropertyListAfterTestRun");
                                    if (this.propTable != null)
                                    {
                                        long totalRows = this.propTable.GetTotalRows();
                                        ArrayList rowData = new ArrayList();
                                        for (int row = 0; row < totalRows; ++row)
                                        {
                                            rowData = this.propTable.GetTableRow(row);
                                            if (rowData != null)
                                                streamWriter.WriteLine(rowData[1].ToString() + "," + rowData[2].ToString());
                                        }
                                    }

                                    IResultsTable anotherTable = HostRef.ResultsKeeper.GetTable(m_TestResultTable);
                                    IResultsTable anotherTable1 = HostRef.ResultsKeeper.GetTable(m_PacketListTable);
                                    int packetRowCount = 0;
                                    int resultRowCount = 0;

                                    if (m_SelectPacketList)
                                    {
                                        if (anotherTable1 != null)
                                        {
                                            packetRowCount = (int)anotherTable1.GetTotalRows();

                                            lines = lines + packetRowCount;
                                        }
                                    }

                                    if (m_SelectTestResults)
                                    {
                                        if (anotherTable != null)
                                        {
                                            resultRowCount = (int)anotherTable.GetTotalRows();

                                            lines = lines + resultRowCount;
                                        }
                                    }
                                    var selectedTestList = new List<TestCaseDetails>();
                                    var value = 5;
                                    int.TryParse(HostRef.PropertyBag.GetValue(PropertyItem.GFOPointsCount.ToString()), out value);
                                    // Tests are collected in dictionary order and then list order.
                                    // Tests that are not selected are skipped, as are tests for
                                    // which SaveNonComplianceResults returns true.
                                    foreach (KeyValuePair<AppFrameWork.QIAppMode, List<TestCaseDetails>> item in CommonHelper.AllMoiTestList)
                                    { 
                                        for (int i = 0; i <item.Value.Count; i++)
                                        {
                                            if (item.Value[i].IsSelected && !SaveNonComplianceResults(item.Value[i].m_TestCaseEnum))
                                                selectedTestList.Add(item.Value[i]);
                                        }
                                    }
                                    bool noResultsWritten = true;

                                    m_TestResultSlNo = 1;

                                    streamWriter.WriteLine("");
                                    streamWriter.WriteLine("");
                                    streamWriter.WriteLine("");
                                    streamWriter.WriteLine("");
                                    // The summary uses the same filtered list as the detailed
                                    // section, so both sections cover the same tests.
                                    WrireTestResultSummary(streamWriter, selectedTestList);

                                    streamWriter.WriteLine("");
                                    streamWriter.WriteLine("");
                                    streamWriter.WriteLine("Detailed Compliance Test Result:");
                                    streamWriter.WriteLine("");
                                    streamWriter.WriteLine("");
                                    streamWriter.WriteLine("Sl No, Test Name, Test Result");
                                    
                                    // Each test's result lines from GetPrimaryTestResults are
                                    // written as they are, under the "Sl No, Test Name, Test
                                    // Result" header.
                                    for (int j = 0; j < selectedTestList.Count; j++)
                                    {
                                        var updatedTest = selectedTestList[j];
                                        List<string> resultLines = GetPrimaryTestResults(updatedTest.TestResultObject);
                                        foreach (string resultString in resultLines)
                                        {
                                            streamWriter.WriteLine(resultString);
                                        }
                                    }

                                    streamWriter.Close();
                                }
                            }
            }
            catch (Exception e)
            {
                // A failure anywhere, including while creating the file, is only logged, and any
                // partly written file stays where it is.
                HostRef.WriteToDebugLogger(DebugModeType.Error, "BRIVATRA_Report_Module : GenerateCSV_Report() - ", e);
            }
        }
    }
}
