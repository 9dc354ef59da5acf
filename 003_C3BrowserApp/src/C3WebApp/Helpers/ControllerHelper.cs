/*
 * Static helpers for the web controllers: a singleton sets the shared engine, firmware update
 * manager and property bag; other methods list final-report JSON files in a folder and one level
 * of subfolders, read report files with the expected sections, and sign or verify a TestReport.
 * Signing and verifying both hash the text from SignedText, so they agree only while that method
 * serializes reports the same way. GetControllerHelper must run before the static fields are read,
 * as only the constructor sets them.
 */
using AppFrameWork;
using TelbeTix;
using TelroTra;
using QiDataModel;
using QiDataResultsModel;
using QiDataResultsModel.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace C3WebApp.Helpers
{
    public class ControllerHelper
    {
        private static ControllerHelper _mModuleHelper = null;
        public static QI_Engine C3Engine;
        public static FirmwareUpdateManager FirmwareUpdateManager;
        public static PropertyBag PropertyBag;
        private ControllerHelper(string AppMode)
        {
            C3Engine = new QI_Engine(AppMode);
            PropertyBag = FWAppObj.FWHost.PropertyBag;
            FirmwareUpdateManager = new FirmwareUpdateManager();
        }

        /// <summary>
        /// Creates the instance on the first call only; later calls return it and ignore their
        /// AppMode, so the engine keeps its first mode.
        /// </summary>
        public static ControllerHelper GetControllerHelper(String AppMode)
        {
            if (_mModuleHelper == null)
            {
                _mModuleHelper = new ControllerHelper(AppMode);
            }
            return _mModuleHelper;
        }

        /// <summary>
        /// Builds a tree of report folders. The root call (level 0) becomes level 1 and may
        /// descend; each subfolder call arrives with 1 and becomes 2, so deeper folders are never
        /// read. An exception returns whatever was filled before it.
        /// </summary>
        public static JsonReportViewer allJsonPaths_Generic(string mainPath, int level = 0)
        {

            JsonReportViewer jsonViewModelObj = new JsonReportViewer();
            level += 1;
            try
            {
                jsonViewModelObj.reportRootFolderName = Path.GetFileName(mainPath);
                jsonViewModelObj.reportRootFolderPath = mainPath;
                List<string> temp = new List<string>();
                if (Directory.Exists(mainPath))
                {
                    // Subfolders and reports are both ordered newest first by creation time.
                    var b = Directory.GetDirectories(mainPath).OrderByDescending(d => new FileInfo(d).CreationTime).ToArray();
                    if (b.Count() > 0)
                    {
                        var jsonfiles = Directory.GetFiles(mainPath, "*.json").Where(x => x.Contains("_BRIVATRA_C3_FinalReport.json")).OrderByDescending(d => new FileInfo(d).CreationTime).ToArray();
                        jsonViewModelObj.parentNodeReportsPath.AddRange(jsonfiles);
                        foreach (var js in jsonfiles)
                        {
                            jsonViewModelObj.parentNodeReportsNames.Add(Path.GetFileName(js), StaticHelpers.GetFileSize(js));
                        }
                        foreach (var subdir in b)
                        {
                            if (level <= 1)
                            {
                                var JsonData = new JsonReportViewer();
                                // A subfolder failing precheckJson keeps an empty node, which the
                                // next check drops.
                                if (precheckJson(subdir))
                                    JsonData = allJsonPaths_Generic(subdir, level);
                                if (JsonData.parentNodeReportsNames.Count > 0 || JsonData.parentNode.Count > 0)
                                    jsonViewModelObj.parentNode.Add(JsonData);
                            }
                        }
                    }
                    else
                    {
                        // With no subfolders, only this folder's matching reports are listed.
                        var jsonfiles = Directory.GetFiles(mainPath, "*.json").Where(x => x.Contains("_BRIVATRA_C3_FinalReport.json")).OrderByDescending(d => new FileInfo(d).CreationTime).ToArray();
                        if (jsonfiles.Length > 0)
                        {
                            jsonViewModelObj.parentNodeReportsPath.AddRange(jsonfiles);
                            foreach (var js in jsonfiles)
                            {

                                jsonViewModelObj.parentNodeReportsNames.Add(Path.GetFileName(js), StaticHelpers.GetFileSize(js));
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
            return jsonViewModelObj;
        }
        public static bool precheckJson(string path)
        {
            bool flag = false;
            if (Directory.Exists(path))
            {
                // GetFiles returns full paths, so the tokens below also match folder names in the
                // path; the pattern takes any name ending in json.
                var b = Directory.GetFiles(path, "*json");
                if (b.Count() > 0)
                {
                    var a = new[] { "V124", "V13", "V133", "PPDE", "FWC1", "FWC2", "MPP", "V201", "BPP_V201", "V221", "V21", "V220", "V200","V231" };

                    foreach (var filename in b)
                    {
                        // Returns on the first file whose path holds a listed token or a known app
                        // mode.
                        if (a.Any(filename.Contains))
                            return true;
                        if (CommonHelper.allQiAppmodes.Any(filename.Contains))
                            return true;
                    }
                }
            }
            return flag;
        }

        public static List<string> passJsonContent(List<string> jsonPaths)
        {
            List<String> jsonContents = new List<string>();

            foreach (var path in jsonPaths)
            {
                // Missing files are skipped, so the result can be shorter than jsonPaths and its
                // indexes need not match.
                if (File.Exists(path))
                {
                    var b = File.ReadAllText(path);
                    // The seven names are only checked as substrings anywhere in the text; content
                    // lacking one is replaced by a message.
                    if (b.Contains("TestLab") && b.Contains("TestExecutionDetails") && b.Contains("ReportRemark") && b.Contains("DutInfo") && b.Contains("TestingScope") && b.Contains("DigitalSignatureInfo") && b.Contains("TestToolInfo"))
                        jsonContents.Add(b);
                    else
                        jsonContents.Add("Please Upload WPC Standard Json");
                }
            }

            return jsonContents;
        }
        /// <summary>
        /// Updates and returns the same report: the hash covers the text with an empty signature
        /// section and is then written into it.
        /// </summary>
        public static TestReport SignJSONFile(TestReport unsignedFile)
        {
            string serializedfile = SignedText(unsignedFile);
            JSONAuthentication jsonauth = new JSONAuthentication();
            unsignedFile.DigitalSignatureInfo.EncryptedHash256Bits = jsonauth.SignJSONFile(serializedfile);
            // Storing the key in the report lets ValidateJSONSignature verify with the key the
            // report carries.
            unsignedFile.DigitalSignatureInfo.TestToolPublicKey = JSONAuthentication._TesterPublicKey;
            return unsignedFile;
        }
        public static bool ValidateJSONSignature(TestReport signedFile)
        {
            JSONAuthentication jsonauth = new JSONAuthentication();
            // Captured before SignedText, which replaces DigitalSignatureInfo with an empty one
            // without restoring it, so signedFile keeps that empty section.
            DigitalSignature signature = signedFile.DigitalSignatureInfo;
            string serializedfile = SignedText(signedFile);
            return jsonauth.VerifyJSONFile_With_PublicKey(serializedfile, signature.EncryptedHash256Bits, signature.TestToolPublicKey);
        }

        /// <summary>
        /// The text a report's signature covers, as the report module signs its JSON report: the
        /// report indented, with an empty signature section, no declaration signature and no vendor
        /// section (the module fills that after signing). The report keeps its vendor section and
        /// declaration signature.
        /// </summary>
        private static string SignedText(TestReport report)
        {
            // Saved so they can be restored after serializing.
            string vendor = report.VendorSpecificInformation;
            var esdf = report.DigitalSignatureInfoESDF;
            report.DigitalSignatureInfo = new DigitalSignature();
            report.DigitalSignatureInfoESDF = null;
            report.VendorSpecificInformation = null;
            // Indented formatting is part of the signed text; changing it changes every hash.
            string text = Newtonsoft.Json.JsonConvert.SerializeObject(report, Newtonsoft.Json.Formatting.Indented);
            report.VendorSpecificInformation = vendor;
            report.DigitalSignatureInfoESDF = esdf;
            return text;
        }
    }
}
