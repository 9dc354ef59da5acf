/*
 * Builds the CSV and file-copy parts of a test report: a summary table of test cases, a flattened
 * list of nested results, and a timestamped packet listing, plus helpers that copy waveform,
 * trace, eye-diagram, log and raw-data files from the signal folder into report folders. The copy
 * helpers match files by test ID or a short test-case name and then delete selected source files.
 * Most paths come from the shared `FWAppObj.FWHost` (`DirSignalPath`, `CurrentReportFolder`).
 * Errors are logged rather than thrown, and the `bool` methods return false only when the outer
 * try fails. `GetPrimaryTestResults` keeps a running serial number in `m_TestResultSlNo`, so
 * repeated calls continue the count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using AppFrameWork;
using Newtonsoft.Json;

namespace QiDataResultsModel
{
    public partial class BRIVATRA_Report_Module
    {
        /// <summary>
        /// Writes a header and then one row per test case, with serial numbers starting at 1. The
        /// caller owns `sw` and must flush and close it. On an exception the error is logged and
        /// the rows already written stay in the stream.
        /// </summary>
        private static void WrireTestResultSummary(StreamWriter sw, List<TestCaseDetails> testCaseLst)
        {
            try
            {
                sw.WriteLine("Sl No,  Test ID, Test Name, Test Result");

                for (int i = 0; i < testCaseLst.Count; i++)
                {
                    TestCaseDetails tstDtls = testCaseLst[i];
                    // The four values are joined with commas and no quoting, so the row has the
                    // same column order as the header above.
                    string str = (i + 1).ToString() + "," + tstDtls.TestId + "," + tstDtls.DisplayName + "," + tstDtls.TestResultObject.TestResult.ToString();
                    sw.WriteLine(str);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "GRL_Report_Module : WrireTestResultSummary() - ", ex);
            }
        }

        /// <summary>
        /// Flattens a result tree depth-first in pre-order, giving two lines per node:
        /// "serial,name,result" and then a line with an empty first column followed by the
        /// description. For example, with `m_TestResultSlNo` at 1, a parent with two leaf children
        /// yields six lines numbered 1, 2 and 3.
        /// </summary>
        private List<string> GetPrimaryTestResults(QITestResult testResult)
        {
            List<string> resultStr = new List<string>();
            // The post-increment updates the instance counter, and nothing here resets it, so
            // serials carry on across top-level calls.
            resultStr.Add(this.m_TestResultSlNo++ + "," + testResult.TestName + "," + testResult.TestResult.ToString());
            resultStr.Add("," + testResult.TestDesc);

            for (int i = 0; i < testResult.TestList.Count; i++)
                resultStr.AddRange(GetPrimaryTestResults(testResult.TestList[i]));

            return resultStr;
        }

        /// <summary>
        /// Appends a packet table to a CSV in `folderLocation`. Messages are listed only in
        /// test-case mode with a result other than `Noinfo`, or in exerciser mode. In every other
        /// case the file gets the heading lines and no rows. If `testobj` is null in test-case
        /// mode, the name stays "PacketsInfo" and no rows are written.
        /// </summary>
        public void GeneratePacketInfoCSV(string folderLocation, List<iMsg> ALlmsgslist, TestCaseDetails testobj = null)
        {
            try
            {
                string reportFileName = "PacketsInfo";

                string index = "";
                string t1 = "";
                string t2 = "";

                string asr = "";
                string ttp = "";
                string utp = "";
                string desc = "";
                string hdr = "";
                string payLoadMsb = "";
                string payloadarr = "";
                string tempStr = "";
                // Holds either every message of `ALlmsgslist` or none, which keeps the index `k`
                // into `ALlmsgslist` below aligned with this list's count.
                List<iMsg> AllmsgslistWithoutACK = new List<iMsg>();

                if (testobj != null && FWAppObj.FWHost.TestcaseOrExerciser == AppRunningMode.Testcase)
                {
                    reportFileName = CommonHelper.GetTestcaseShortName(testobj.TestCaseEnum);
                    if (testobj.TestResultObject.TestResult != TestResult.Noinfo)
                        AllmsgslistWithoutACK.AddRange(ALlmsgslist);

                }
                else if (FWAppObj.FWHost.TestcaseOrExerciser == AppRunningMode.ExerciserMode)
                {
                    AllmsgslistWithoutACK.AddRange(ALlmsgslist);
                }

                // The name is the report name plus a day_month_year_hourminutesecond stamp with
                // one-second resolution. Two calls with the same name in the same second therefore
                // write to the same file.
                string CSVfilename = folderLocation + "\\" + string.Format("{0}_{1:dd_MM_yyyy_hhmmss}", reportFileName, DateTime.Now) + ".csv";

                using (StreamWriter sw = new StreamWriter(CSVfilename, true, Encoding.GetEncoding("windows-1250")))  //We should open this file by passing 2nd parameter as 'true' for Append
                {

                    // The blank line and heading separate this block from any content already in
                    // the file, because the writer appends.
                    sw.WriteLine("");
                    sw.WriteLine("Packet List:");
                    sw.WriteLine("");
                    sw.WriteLine("Index,StartTime,StopTime,Header,Assertion,Tester Message,UUT Mesage,Message Desc,Payload(MSB to LSB),Demod Type");

                    for (int k = 0, j = 1; k < AllmsgslistWithoutACK.Count; k++)
                    {
                        // Position 0 is the 1-based loop index, followed by the fields from the
                        // helper. The code below reads positions 1, 2, 3, 7 and 8 as start time,
                        // stop time, header, description and payload.
                        ArrayList arr = new ArrayList();
                        arr.Add(k + 1);
                        if (ALlmsgslist[k].msgCategory == MsgCategory.Assert)
                            arr.AddRange(CommonHelper.AddAssersionMsg(ALlmsgslist[k]));
                        else
                            arr.AddRange(CommonHelper.AddQIMsg(ALlmsgslist[k]));

                        // Messages whose field list has six or fewer entries produce no row.
                        if (arr != null && arr.Count > 6)
                        {
                            payloadarr = arr[8].ToString();
                            // Commas in the payload become '|' so the payload stays in a single
                            // CSV column, and "<br>" markup becomes a space.
                            payloadarr = payloadarr.Replace(",", "|").Replace("<br>", " ");
                            payloadarr = payloadarr.Trim();
                            hdr = arr[3].ToString();
                            desc = arr[7].ToString().Trim();

                            t1 = arr[1].ToString();
                            // Removes the 'S' unit letter and splits the seconds from the
                            // fraction. When the fraction has 6, 7 or 8 digits, it is rewritten as
                            // two three-digit groups. For example, "12.345678S" gives fc=6 and
                            // ns=345678, so t1 becomes "12.345.678". With 7 digits, "1.2345678"
                            // becomes "1.234.567" because the last digit is dropped. Any other
                            // length, or a fraction that is not numeric, leaves the raw text
                            // including the 'S'.
                            string[] arrs = arr[1].ToString().Replace("S", " ").Trim().Split('.');
                            string num = "";
                            // "000.##" pads the integer part to three digits, so a group value of
                            // 5 prints as "005".
                            string num2 = "000.##";
                            if (arrs.Length >= 2)
                            {
                                string parSec = arrs[0];
                                int ns = 0;
                                int fc = arrs[1].Length;
                                if (Int32.TryParse(arrs[1], out ns))
                                {
                                    if (fc == 6)
                                        t1 = parSec + "." + (ns / 1000).ToString(num2) + "." + (ns % 1000).ToString(num2);
                                    else if (fc == 7)
                                        t1 = parSec + "." + (ns / 10000).ToString(num2) + "." + ((ns % 10000) / 10).ToString(num2);
                                    else if (fc == 8)
                                        t1 = parSec + "." + (ns / 100000).ToString(num2) + "." + ((ns % 100000) / 100).ToString(num2);
                                }
                            }

                            // Formats the stop time by the same rule as the start time.
                            t2 = arr[2].ToString();
                            arrs = arr[2].ToString().Replace("S", " ").Trim().Split('.');
                            num = "";
                            num2 = "000.##";
                            if (arrs.Length >= 2)
                            {
                                string parSec = arrs[0];
                                int ns = 0;
                                int fc = arrs[1].Length;
                                if (Int32.TryParse(arrs[1], out ns))
                                {
                                    if (fc == 6)
                                        t2 = parSec + "." + (ns / 1000).ToString(num2) + "." + (ns % 1000).ToString(num2);
                                    else if (fc == 7)
                                        t2 = parSec + "." + (ns / 10000).ToString(num2) + "." + ((ns % 10000) / 10).ToString(num2);
                                    else if (fc == 8)
                                        t2 = parSec + "." + (ns / 100000).ToString(num2) + "." + ((ns % 100000) / 100).ToString(num2);
                                }
                            }

                            // Clears the category and error columns for every row so that values
                            // from the previous message are not repeated.
                            asr = "";
                            ttp = "";
                            utp = "";
                            payLoadMsb = "";

                            // The Index column comes from the message's own index, not from the
                            // loop position written into `arr[0]`.
                            index = ALlmsgslist[k].iMsgInd.ToString();

                            // Puts the message type in exactly one of the Assertion, Tester
                            // Message or UUT columns according to the category. Any other category
                            // leaves all three empty.
                            if (ALlmsgslist[k].msgCategory == MsgCategory.Assert)
                            {
                                asr = ALlmsgslist[k].msgType.ToString();
                            }
                            else if (ALlmsgslist[k].msgCategory == MsgCategory.SentMessage)
                            {
                                ttp = ALlmsgslist[k].msgType.ToString();
                            }
                            else if (ALlmsgslist[k].msgCategory == MsgCategory.ReceivedMessage)
                            {
                                utp = ALlmsgslist[k].msgType.ToString();
                            }

                            // The last column is filled only in `EpttITT` mode outside Qi
                            // specification mode, and only for received messages that carry error
                            // bytes. It shows the first error byte as hex padded to two digits, so
                            // byte 10 becomes "0x0A".
                            if (FWAppObj.FWHost.AppMode == AppModule.EpttITT && !FWAppObj.FWHost.isQiSpecificationMode)
                                if (ALlmsgslist[k].errordatabytes?.Count > 0 && ALlmsgslist[k].msgCategory == MsgCategory.ReceivedMessage)
                                {
                                    payLoadMsb = "0x" + ALlmsgslist[k].errordatabytes[0].ToString("X").ToUpper().PadLeft(2, '0');
                                }
                            // Ten values in the same order as the header written above.
                            tempStr = (index + "," + t1 + "," + t2 + "," + hdr + "," + asr + "," + ttp + "," + utp + "," + desc + "," + payloadarr + "," + payLoadMsb);
                            sw.WriteLine(tempStr);
                            j++;
                        }
                    }
                }



            }
            catch (Exception ex)
            {
                // The `using` block has already disposed the writer, so rows written before the
                // failure stay in the file.
                this.HostRef.WriteToDebugLogger(DebugModeType.Error, "GRL_Report_Module : GenerateHTML_Report() - ", ex);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Copies every top-level file of `strSrcFolder` into `strDestFolder\WaveformFiles`,
        /// overwriting existing files. It then copies the files (not deeper folders) of each
        /// immediate subfolder. A failure on one subfolder or file is logged and skipped. Only a
        /// failure outside those loops returns false.
        /// </summary>
        public bool CopyWfmFiles(string strSrcFolder, string strDestFolder)
        {
            bool ret = true;
            try
            {
                // The destination is always the WaveformFiles subfolder, which is created on
                // demand.
                strDestFolder = strDestFolder + "\\WaveformFiles";
                if (!Directory.Exists(strDestFolder))
                {
                    Directory.CreateDirectory(strDestFolder);
                }

                DirectoryInfo dir = new DirectoryInfo(strSrcFolder);
                FileInfo[] files = dir.GetFiles();
                DirectoryInfo[] dirInfo = dir.GetDirectories();
                foreach (FileInfo file in files)
                {
                    string temppath = Path.Combine(strDestFolder, file.Name);
                    file.CopyTo(temppath, true);
                }
                foreach (DirectoryInfo dirr in dirInfo)
                {
                    try
                    {
                        string tempstrDestFolder = strDestFolder;
                        string tempsrcFolder = strSrcFolder;
                        // The subfolder name is appended with no separator, so `strSrcFolder` must
                        // end with a backslash. Otherwise the existence check below fails and only
                        // an empty destination subfolder is created.
                        tempsrcFolder += dirr.Name;
                        tempstrDestFolder = tempstrDestFolder + "\\" + dirr.Name;
                        if (!Directory.Exists(tempstrDestFolder))
                        {
                            Directory.CreateDirectory(tempstrDestFolder);
                        }
                        if (Directory.Exists(tempsrcFolder))
                        {
                            dir = new DirectoryInfo(tempsrcFolder);
                            FileInfo[] subScorefold = dir.GetFiles();
                            foreach (FileInfo file in subScorefold)
                            {
                                try
                                {
                                    string path = Path.Combine(tempstrDestFolder, file.Name);
                                    file.CopyTo(path, true);
                                }
                                catch (Exception ex)
                                {
                                    this.HostRef.WriteToDebugLogger(DebugModeType.Error, "AppModule : GRL_Report_Module : DeleteAppTempFolders() - App data files:\n", ex);
                                }
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        this.HostRef.WriteToDebugLogger(DebugModeType.Error, "AppModule : GRL_Report_Module : DeleteAppTempFolders() - App data files:\n", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                ret = false;
                this.HostRef.WriteToDebugLogger(DebugModeType.Error, "C3 : GRL_Report_Module : CopyWfmFiles() -> ", ex);
            }
            return ret;
        }

        /// <summary>
        /// Copies into `strDestFolder` the top-level files that match this test: names containing
        /// `testID`, eye-diagram jpg/csv/bin names, `.GrlEyeInfo` files, or names containing the
        /// short test-case name. For each immediate subfolder except the excluded ones, it copies
        /// files matching `testID` or the short name. Finally it deletes from the source top level
        /// every file with a listed extension, whether or not it was copied.
        /// </summary>
        public bool CopyWfmTestCaseFiles(string strSrcFolder, string strDestFolder, string testID)
        {

            bool ret = true;
            try
            {
                string strGenericTestCaseName = "";
                // `Enum.IsDefined` with a string matches enum names exactly and case-sensitively.
                // For any other `testID`, the short name stays empty and only the `testID` and eye
                // rules apply.
                if (Enum.IsDefined(typeof(ComplianceTestEnum), testID))
                    strGenericTestCaseName = CommonHelper.GetTestcaseShortName((ComplianceTestEnum)Enum.Parse(typeof(ComplianceTestEnum), testID));
                if (!Directory.Exists(strDestFolder))
                {
                    Directory.CreateDirectory(strDestFolder);
                }

                DirectoryInfo dir = new DirectoryInfo(strSrcFolder);
                FileInfo[] files = dir.GetFiles();
                DirectoryInfo[] dirInfo = dir.GetDirectories();
                foreach (FileInfo file in files)
                {

                    // A file that satisfies both conditions is copied twice. Overwrite mode makes
                    // the second copy replace the first.
                    if (file.Name.Contains(testID) || file.Name.Contains("_EYE.jpg") || file.Name.Contains("_EYE.csv") || file.Name.Contains("_EYE.bin") || file.Extension.Equals(".GrlEyeInfo"))
                    {
                        string temppath = Path.Combine(strDestFolder, file.Name);
                        file.CopyTo(temppath, true);
                    }
                    if (!string.IsNullOrEmpty(strGenericTestCaseName) && file.Name.Contains(strGenericTestCaseName))
                    {
                        string temppath = Path.Combine(strDestFolder, file.Name);
                        file.CopyTo(temppath, true);
                    }


                }

                foreach (DirectoryInfo dirr in dirInfo)
                {
                    try
                    {
                        string tempstrDestFolder = strDestFolder;
                        string tempsrcFolder = strSrcFolder;
                        tempsrcFolder += dirr.Name;
                        tempstrDestFolder = tempstrDestFolder + "\\" + dirr.Name;


                        // These checks compare concatenated strings, so they exclude folders only
                        // when `strSrcFolder` is written exactly like `DirSignalPath`. Excluded
                        // folders are not created in the destination either.
                        if (tempsrcFolder == FWAppObj.FWHost.DirSignalPath + "JsonFiles" || tempsrcFolder == FWAppObj.FWHost.DirSignalPath + "TestBkpJsons" || tempsrcFolder == FWAppObj.FWHost.DirSignalPath + "TestImage")
                            continue;

                        if (tempsrcFolder == FWAppObj.FWHost.DirSignalPath + "Temp")
                            continue;

                        if (!Directory.Exists(tempstrDestFolder))
                        {
                            Directory.CreateDirectory(tempstrDestFolder);
                        }

                        if (Directory.Exists(tempsrcFolder))
                        {
                            dir = new DirectoryInfo(tempsrcFolder);
                            FileInfo[] subScorefold = dir.GetFiles();
                            foreach (FileInfo file in subScorefold)
                            {
                                try
                                {
                                    // Subfolder files are matched only by `testID` or the short
                                    // name. The eye-diagram and `.GrlEyeInfo` rules apply to the
                                    // top level only.
                                    if (file.Name.Contains(testID))
                                    {
                                        string path = Path.Combine(tempstrDestFolder, file.Name);
                                        file.CopyTo(path, true);
                                    }

                                    if (!string.IsNullOrEmpty(strGenericTestCaseName) && file.Name.Contains(strGenericTestCaseName))
                                    {
                                        string path = Path.Combine(tempstrDestFolder, file.Name);
                                        file.CopyTo(path, true);
                                    }

                                }
                                catch (Exception ex)
                                {
                                    this.HostRef.WriteToDebugLogger(DebugModeType.Error, "AppModule : GRL_Report_Module : DeleteAppTempFolders() - App data files:\n", ex);
                                }
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        this.HostRef.WriteToDebugLogger(DebugModeType.Error, "AppModule : GRL_Report_Module : DeleteAppTempFolders() - App data files:\n", ex);
                    }
                }

                // Cleanup uses the `files` snapshot taken before copying and compares extensions
                // case-insensitively. Each deletion failure is logged, and the remaining files are
                // still processed.
                string[] extens = { ".bin", ".log", ".csv", ".jpg", ".GrlEyeInfo" };

                foreach (var file in files)
                {
                    if (Array.Exists(extens, ext => file.Extension.Equals(ext, StringComparison.OrdinalIgnoreCase)))
                    {
                        try
                        {
                            file.Delete();
                        }
                        catch (Exception ex)
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                ret = false;
                this.HostRef.WriteToDebugLogger(DebugModeType.Error, "C3 : GRL_Report_Module : CopyWfmFiles() -> ", ex);
            }
            return ret;
        }

        /// <summary>
        /// Despite its name, `strDestFolder` is used as the full target file path. `File.Copy`
        /// without overwrite throws if that file exists, which makes the method return false. A
        /// missing source file returns true with nothing copied.
        /// </summary>
        public bool CopyDebugLogger(string strSrcFile, string strDestFolder)
        {
            bool ret = true;
            try
            {
                if (File.Exists(strSrcFile))
                {
                    File.Copy(strSrcFile, strDestFolder);
                }
            }
            catch (Exception ex)
            {
                ret = false;
                this.HostRef.WriteToDebugLogger(DebugModeType.Error, "C3 : GRL_Report_Module : CopyDebugLogger() -> ", ex);
            }
            return ret;
        }

        /// <summary>
        /// `strDestFolder` is used as a name prefix inside `DirSignalPath`, and `strSrcFile` as the
        /// target folder. For example, "T1" selects `DirSignalPath` + "T1_EYE.jpg" and copies it
        /// into the `strSrcFile` folder. An existing copy is left untouched, and a missing image
        /// returns true.
        /// </summary>
        public bool CopyEyeDiagram(string strSrcFile, string strDestFolder)
        {
            bool ret = true;
            try
            {
                string imagePath = FWAppObj.FWHost.DirSignalPath + strDestFolder + "_EYE.jpg";
                if (System.IO.File.Exists(imagePath))
                {
                    if (!File.Exists(strSrcFile + "\\" + Path.GetFileName(imagePath)))
                        System.IO.File.Copy(imagePath, strSrcFile + "\\" + Path.GetFileName(imagePath));
                }
            }
            catch (Exception ex)
            {
                ret = false;
                this.HostRef.WriteToDebugLogger(DebugModeType.Error, "C3 : GRL_Report_Module : CopyEyeDiagram() -> ", ex);
            }
            return ret;
        }

        /// <summary>
        /// Moves every file in `DirSignalPath` whose full path contains "Freq255Cycle" into
        /// `strSrcDir`, by copying and then deleting it.
        /// </summary>
        public bool CopyFSKcycleRawdata(string strSrcDir, string strDestDir)
        {
            bool ret = true;
            try
            {
                string[] fileNames = System.IO.Directory.GetFiles(FWAppObj.FWHost.DirSignalPath);

                for (int i = 0; i < fileNames.Length; i++)
                {
                    if (fileNames[i].Contains("Freq255Cycle"))
                    {
                        // The copy does not overwrite, so an existing target throws to the outer
                        // handler. That stops the loop, leaves later files in place and returns
                        // false.
                        File.Copy(fileNames[i], strSrcDir + "\\" + Path.GetFileName(fileNames[i]));
                        try
                        {
                            // A failed delete is ignored, so the source file can remain after it
                            // has been copied.
                            File.Delete(fileNames[i]);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ret = false;
                this.HostRef.WriteToDebugLogger(DebugModeType.Error, "C3 : GRL_Report_Module : CopyFSKcycleRawdata() -> ", ex);
            }
            return ret;
        }


        public void WriteCompliTestInotCSV(string filenameLoc)
        {
            StreamWriter sw = null;

            try
            {
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "GRL_Report_Module:WriteCompliTestInotCSV() : ", ex);
            }

            if (sw != null)
                sw.Close();
        }

        /// <summary>
        /// Deletes the top-level files of the current report folder and keeps its subfolders, or
        /// creates the folder if it is missing. Exceptions are swallowed without logging. A locked
        /// file ends the deletion, and files after it remain.
        /// </summary>
        public void HTMLReportClear_CurrentReportFolder()
        {
            try
            {
                if (Directory.Exists(FWAppObj.FWHost.CurrentReportFolder))
                {
                    DirectoryInfo d = new DirectoryInfo(FWAppObj.FWHost.CurrentReportFolder);
                    foreach (var file in d.GetFiles()) file.Delete();
                }
                else
                    Directory.CreateDirectory(FWAppObj.FWHost.CurrentReportFolder);
            }
            catch (Exception)
            {

            }
        }

        public string AddRepeatCountToFileName()
        {
            // A repeat count of 3 gives "_Rep3". A count of zero or less gives an empty suffix.
            return CommonHelper.CurrentRepeatCount > 0 ? string.Format("_Rep{0}", CommonHelper.CurrentRepeatCount) : "";
        }


        /// <summary>
        /// Joins the optimum coil positions as "type - value" pairs separated by ", ". For example,
        /// two entries give "A - 1, B - 2". A null or empty list gives an empty string, and so does
        /// a logged exception.
        /// </summary>
        private string UpdateOptimumCoilPositionData()
        {
            string optimumCoilPositionData = string.Empty;
            try
            {
                if (AppController.CoilOptimumPosition?.Count > 0)
                {
                    List<string> valuesList = new List<string>();
                    foreach (var position in AppController.CoilOptimumPosition)
                    {
                        string formattedPosition = $"{position.coilType} - {position.value}";
                        valuesList.Add(formattedPosition);
                    }
                    optimumCoilPositionData = string.Join(", ", valuesList);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return optimumCoilPositionData;
        }

        /// <summary>
        /// Same steps as `CopyWfmTestCaseFiles`, with these differences: the short name comes from
        /// `EnumHelper`, `.GrlEyeInfo` files are not copied, and a top-level short-name match
        /// requires the exact file name "&lt;name&gt;.grltrace".
        /// </summary>
        public bool CopyWfmTestCaseFilesForSingleTrace(string strSrcFolder, string strDestFolder, string testID)
        {
            bool ret = true;
            try
            {
                string strGenericTestCaseName = "";
                if (Enum.IsDefined(typeof(ComplianceTestEnum), testID))
                    strGenericTestCaseName = EnumHelper.GetTestCaseShortNameFromEnum((ComplianceTestEnum)Enum.Parse(typeof(ComplianceTestEnum), testID));
                if (!Directory.Exists(strDestFolder))
                {
                    Directory.CreateDirectory(strDestFolder);
                }

                DirectoryInfo dir = new DirectoryInfo(strSrcFolder);
                FileInfo[] files = dir.GetFiles();
                DirectoryInfo[] dirInfo = dir.GetDirectories();
                foreach (FileInfo file in files)
                {

                    if (file.Name.Contains(testID) || file.Name.Contains("_EYE.jpg") || file.Name.Contains("_EYE.csv") || file.Name.Contains("_EYE.bin"))
                    {
                        string temppath = Path.Combine(strDestFolder, file.Name);
                        file.CopyTo(temppath, true);
                    }
                    if ((!string.IsNullOrEmpty(strGenericTestCaseName) && file.Name.Equals(strGenericTestCaseName + ".grltrace")))
                    {
                        string temppath = Path.Combine(strDestFolder, file.Name);
                        file.CopyTo(temppath, true);
                    }

                }



                foreach (DirectoryInfo dirr in dirInfo)
                {
                    try
                    {
                        string tempstrDestFolder = strDestFolder;
                        string tempsrcFolder = strSrcFolder;
                        tempsrcFolder += dirr.Name;
                        tempstrDestFolder = tempstrDestFolder + "\\" + dirr.Name;


                        if (tempsrcFolder == FWAppObj.FWHost.DirSignalPath + "JsonFiles" || tempsrcFolder == FWAppObj.FWHost.DirSignalPath + "TestBkpJsons" || tempsrcFolder == FWAppObj.FWHost.DirSignalPath + "TestImage")
                            continue;

                        if (tempsrcFolder == FWAppObj.FWHost.DirSignalPath + "Temp")
                            continue;

                        if (!Directory.Exists(tempstrDestFolder))
                        {
                            Directory.CreateDirectory(tempstrDestFolder);
                        }

                        if (Directory.Exists(tempsrcFolder))
                        {
                            dir = new DirectoryInfo(tempsrcFolder);
                            FileInfo[] subScorefold = dir.GetFiles();
                            foreach (FileInfo file in subScorefold)
                            {
                                try
                                {
                                    if (file.Name.Contains(testID))
                                    {
                                        string path = Path.Combine(tempstrDestFolder, file.Name);
                                        file.CopyTo(path, true);
                                    }

                                    if (!string.IsNullOrEmpty(strGenericTestCaseName) && file.Name.Contains(strGenericTestCaseName))
                                    {
                                        string path = Path.Combine(tempstrDestFolder, file.Name);
                                        file.CopyTo(path, true);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    this.HostRef.WriteToDebugLogger(DebugModeType.Error, "AppModule : GRL_Report_Module : DeleteAppTempFolders() - App data files:\n", ex);
                                }
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        this.HostRef.WriteToDebugLogger(DebugModeType.Error, "AppModule : GRL_Report_Module : DeleteAppTempFolders() - App data files:\n", ex);
                    }
                }

                foreach (var file in files)
                {
                    // Unlike the other variant, this uses a case-sensitive substring test on the
                    // whole name, so a name such as "a.csv.bak" also matches. Deletion failures
                    // are ignored without logging.
                    if (file.Name.Contains(".bin") || file.Name.Contains(".log") || file.Name.Contains(".csv") || file.Name.Contains(".jpg"))
                    {
                        try
                        {
                            file.Delete();
                        }
                        catch (Exception)
                        {

                        }

                    }
                }

            }
            catch (Exception ex)
            {
                ret = false;
                this.HostRef.WriteToDebugLogger(DebugModeType.Error, "C3 : GRL_Report_Module : CopyWfmFiles() -> ", ex);
            }
            return ret;
        }

        /// <summary>
        /// Moves each top-level file whose name contains ".csv" into `strDestFolder`, overwriting
        /// existing files and deleting each source after its copy. The first failing file stops the
        /// loop, leaves later files in place and returns false.
        /// </summary>
        public bool CopyVrectCsvintoReports(string strSrcFolder, string strDestFolder, string testID)
        {

            bool ret = true;
            try
            {
                string strGenericTestCaseName = "";
                if (Enum.IsDefined(typeof(ComplianceTestEnum), testID))
                    strGenericTestCaseName = EnumHelper.GetTestCaseShortNameFromEnum((ComplianceTestEnum)Enum.Parse(typeof(ComplianceTestEnum), testID));
                if (!Directory.Exists(strDestFolder))
                {
                    Directory.CreateDirectory(strDestFolder);
                }

                DirectoryInfo dir = new DirectoryInfo(strSrcFolder);
                FileInfo[] files = dir.GetFiles();
                DirectoryInfo[] dirInfo = dir.GetDirectories();


                foreach (FileInfo file in files)
                {
                    if (file.Name.Contains(".csv"))
                    {
                        string temppath = Path.Combine(strDestFolder, file.Name);
                        file.CopyTo(temppath, true);
                        file.Delete();
                    }

                }

            }
            catch (Exception ex)
            {
                ret = false;
                this.HostRef.WriteToDebugLogger(DebugModeType.Error, "C3 : GRL_Report_Module : CopyVrectCsvintoReports() -> ", ex);
            }
            return ret;
        }

        /// <summary>
        /// Returns a new list in enum order from `BFT_01` up to, but not including, `BFT_00`. For
        /// each ID, only the first case with that `TestId` is placed. All remaining cases,
        /// including later duplicates and IDs outside the range, follow in their original relative
        /// order. The input list is not modified.
        /// </summary>
        public List<TestCaseDetails> ReorderTestCases(List<TestCaseDetails> testCaselst)
        {
            var customOrderTestCaseIds = new List<ComplianceTestEnum>();

            // Steps through the underlying values, so the loop runs only if `BFT_00` has a larger
            // value than `BFT_01`. A value between them with no enum name prints as a number and
            // matches no test case.
            for(ComplianceTestEnum i = ComplianceTestEnum.BFT_01; i < ComplianceTestEnum.BFT_00; i++)
            {
                customOrderTestCaseIds.Add((i));
            }

            var reorderedTestCaselst = new List<TestCaseDetails>();
            var addedTestCaseIds = new HashSet<string>();

            foreach (var testCaseEnum in customOrderTestCaseIds)
            {

                var matchingTestCases = testCaselst.Where(tc => tc.TestId == testCaseEnum.ToString());

                foreach (var testCase in matchingTestCases)
                {
                    if (!addedTestCaseIds.Contains(testCase.TestId))
                    {
                        reorderedTestCaselst.Add(testCase);
                        addedTestCaseIds.Add(testCase.TestId);
                    }
                }
            }

            // `Except` returns the input items not already placed, as distinct elements in input
            // order.
            reorderedTestCaselst.AddRange(testCaselst.Except(reorderedTestCaselst));

            return reorderedTestCaselst;
        }

        #region Check not required testcases

        /// <summary>
        /// True only for `TestResult.NA`.
        /// </summary>
        private bool CheckTestResult_NA(TestResult testRes)
        {
            if (testRes == TestResult.NA)
                return true;
            return false;
        }

        /// <summary>
        /// True when the enum's name is in `CommonHelper.testNotRequiredSet`. The comparison is on
        /// the string name, not on the enum value.
        /// </summary>
        bool SaveNonComplianceResults(ComplianceTestEnum m_TestCaseEnum)
        {
            return (CommonHelper.testNotRequiredSet.Contains(m_TestCaseEnum.ToString()));
        }

        #endregion




    }


}
