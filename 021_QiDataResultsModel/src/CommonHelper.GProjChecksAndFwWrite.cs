/*
 * Loads and checks saved project (.gproj) JSON files, exports a project's reports and traces,
 * writes raw firmware API bytes to a register, and builds test-selection trees for the UI.
 * AppModeCheckForGProjFile deserializes a project and rejects app-mode mismatches. It then calls
 * GetESDFFieldsfromGProj, which finds the signed ESDF file through ResolveSignedESDFFilePath and
 * checks its signature, before app mode and DUT profile values are compared. WriteFwAPIRawData
 * walks an ExerFwAPIWrite's entries from CurrIndex, parsing hex itself or handing decimal input to
 * CheckValidInputAndSendToBE; both paths advance CurrIndex and sleep for the shared Delay between
 * writes. MapTCToUiModel groups test cases with FilterTestcasesWithChapGrp and nests them under an
 * MOI heading node and an optional PRx node.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using ElteNor;
using JSONMapperEngine;
using QiDataResultsModel.Models;
using AppFrameWork;
using MOIConfiguration = AppFrameWork.MOIConfiguration;
using TelroTra;
using QiDataResultsModel.UIModels;

namespace QiDataResultsModel
{
    public partial class CommonHelper
    {
        /// <summary>
        /// Copies the project folder's top-level .html, .json and .pdf files, plus each test case's
        /// trace file, into a fresh FinalProject subfolder. It returns PASS with the destination
        /// path, or FAIL with a short message. Example: a project at C:\p\a.gproj exports to
        /// C:\p\FinalProject.
        /// </summary>
        private static ResultAndDescription CreateFinalReportForGProj(string gProjPath)
        {
            ResultAndDescription result = new ResultAndDescription();
            // Starts as FAIL so that any exception leaves FAIL, with only the catch block's
            // description set.
            result.passOrFail = "FAIL";
            try
            {
                string sourceDirectory = Path.GetDirectoryName(gProjPath);
                string destDirectory = sourceDirectory + Path.DirectorySeparatorChar + "FinalProject";

                // Deleting first makes every export start empty; File.Copy without overwrite would
                // otherwise throw on files left by an earlier export.
                if (Directory.Exists(destDirectory)) Directory.Delete(destDirectory, true);
                Directory.CreateDirectory(destDirectory);

                string strgProjTxt;
                TestExecutedDataBackup executedata = null;
                using (StreamReader sr = new StreamReader(gProjPath))
                {
                    strgProjTxt = sr.ReadToEnd();
                    executedata = JSONMapperEngine.JSONSerializer.DeserializeUsingJSONConvert(strgProjTxt, typeof(TestExecutedDataBackup));
                }

                // If deserialization yields null, only the empty FinalProject folder is created
                // and the result is still PASS.
                if (executedata != null)
                {
                    // The extension match is case-sensitive, so a file ending in ".HTML" is not
                    // copied; only the top directory is searched, so the FinalProject folder's own
                    // contents are never included.
                    var filesToCopy = Directory.GetFiles(sourceDirectory, "*.*", SearchOption.TopDirectoryOnly)
                        .Where(file => new[] { ".html", ".json", ".pdf" }.Contains(Path.GetExtension(file))).ToList();

                    foreach (var file in filesToCopy)
                    {
                        File.Copy(file, destDirectory + Path.DirectorySeparatorChar + Path.GetFileName(file));
                    }

                    // A null testBkpTestResultsandPath makes the foreach throw, which the catch
                    // turns into a FAIL result.
                    List<TestcaseResultandPath> testcaseResultandPaths = executedata.testBkpTestResultsandPath;
                    foreach (var testcaseResultandPath in testcaseResultandPaths)
                    {
                        // Each trace gets its own folder named after the trace file without its
                        // extension, e.g. D:\t\run1.csv goes to FinalProject\run1\run1.csv; a
                        // second trace with the same file name makes File.Copy throw, giving FAIL.
                        string file = Path.GetFileNameWithoutExtension(testcaseResultandPath.actualTracePath);

                        string traceFolder = destDirectory + Path.DirectorySeparatorChar + file;

                        Directory.CreateDirectory(traceFolder);

                        File.Copy(testcaseResultandPath.actualTracePath, traceFolder + Path.DirectorySeparatorChar + Path.GetFileName(testcaseResultandPath.actualTracePath));
                    }
                }
                result.passOrFail = "PASS";
                result.description = "Export successful in " + destDirectory;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TraceException, "CreateFinalReportForGProj()", ex);
                result.description = "Failed to Create Final Project";
            }
            return result;
        }

        /// <summary>
        /// Returns false when the loaded project does not fit the running host: wrong app mode,
        /// module, trace location, version or certification pairing. strError carries the message
        /// to show, and esdfResponse comes from the ESDF step.
        /// </summary>
        private static bool AppModeCheckForGProjFile(string path, bool validateWithoutProjFile, out string strError, out VerifyESDFResponse esdfResponse)
        {
            bool valid = true;
            esdfResponse = new VerifyESDFResponse();
            // Default message, kept whenever valid turns false without a more specific text (e.g.
            // a module mismatch or a foreign trace path); it is also left set when the method
            // returns true, so callers must check the return value.
            strError = $"Invalid Project was loaded, Please load the {FWAppObj.FWHost.ApplicationLoc} Project File.";
            TestExecutedDataBackup executedata = null;
            string strgProjTxt;
            using (var sr = new StreamReader(path))
            {

                try
                {
                    strgProjTxt = sr.ReadToEnd();
                    executedata = (TestExecutedDataBackup)JSONMapperEngine.JSONSerializer.DeserializeUsingJSONConvert(strgProjTxt, typeof(TestExecutedDataBackup));

                    // This cross-check runs only on an MPP_TPT host: a project saved as MPP is
                    // rejected in Qi specification mode, and one saved as BPP outside it. Nulling
                    // executedata skips the ESDF step and every later check.
                    if (executedata != null && FWAppObj.FWHost.AppMode == AppModule.MPP_TPT)
                    {
                        // The ?. makes a missing project configuration compare unequal, so no
                        // rejection happens here; a null ProjectConfigurationModel throws and
                        // lands in the catch.
                        if (executedata.testBkpProjectConfiguration?.ProjectConfigurationModel.projectAppMode == AppModule.MPP.ToString()
                            && FWAppObj.FWHost.isQiSpecificationMode)
                        {
                            strError = "Incorrect Appmode was selected, Please change to MPP mode and reload the project.";
                            valid = false;
                            executedata = null;
                        }
                        else if (executedata.testBkpProjectConfiguration?.ProjectConfigurationModel.projectAppMode == AppModule.BPP.ToString() &&
                            !FWAppObj.FWHost.isQiSpecificationMode)
                        {
                            strError = "Incorrect Appmode was selected, Please change to BPP/EPP mode and reload the project.";
                            valid = false;
                            executedata = null;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Read or parse failures mark the project invalid with the default message;
                    // the StreamReader is opened outside the try, so an error opening the path
                    // reaches the caller instead.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TraceException, StaticHelpers.GetCurrentClassMethodName(ex));
                    valid = false;
                    executedata = null;
                }
            }
            if (executedata != null)
            {
                var appProjectConfiguration = AppController.projectConfiguration;

                var loadedEsdfInfo = new MOIConfiguration.ESDFModel();
                // valid is passed by ref, so a failed ESDF fetch sets it false. The branches below
                // only ever set it false and never back to true, and the early returns hand back
                // whatever value it holds at that point.
                esdfResponse = GetESDFFieldsfromGProj(ref valid, executedata, ref loadedEsdfInfo, validateWithoutProjFile, path);

                bool appModeExists = appProjectConfiguration.EsdfConfigurationModel
                                    .TryExtractEsdfValue<QIAppMode>(ESDFElement.QIAppMode, out QIAppMode AppProjectConfigurationModelAppMode);
                bool loadedAppModeExists = loadedEsdfInfo.TryExtractEsdfValue<QIAppMode>(ESDFElement.QIAppMode, out QIAppMode loadedESDFAppMode);

                bool dutProfileExists = appProjectConfiguration.EsdfConfigurationModel
                                    .TryExtractEsdfValue<DutProfile>(ESDFElement.PowerProfile, out DutProfile AppProjectConfigurationModelDutProfile);
                bool loadedDutProfileExists = loadedEsdfInfo.TryExtractEsdfValue<DutProfile>(ESDFElement.PowerProfile, out DutProfile loadedDutProfile);

                // All four app mode and DUT profile values must be present on both the host and
                // the loaded side; otherwise every comparison is skipped and valid keeps what the
                // ESDF step left.
                if (appModeExists && loadedAppModeExists && dutProfileExists && loadedDutProfileExists)
                {
                    // Projects saved under the MOI module load under any host mode; all others
                    // must match the host AppMode.
                    if (executedata.appModule != AppModule.MOI && executedata.appModule != FWAppObj.FWHost.AppMode)
                    {
                        valid = false;
                    }
                    else if (executedata.testBkpTestResultsandPath?.Find(x => !x.actualTracePath.Contains(FWAppObj.FWHost.ApplicationLoc)) != null)
                    {
                        // A project is rejected if any trace path does not contain the host's
                        // ApplicationLoc text; a null result list skips this check through ?.
                        valid = false;
                    }
                    else if (executedata.gproj_version <= 1.0 && (FWAppObj.FWHost.AppMode == AppModule.EPP || FWAppObj.FWHost.AppMode == AppModule.MPP_TPT))
                    {
                        // A project with gproj_version of 1.0 or lower on an EPP or MPP_TPT host
                        // is accepted only when the host app mode is one of these two modes, and
                        // the method returns at once.
                        if (AppProjectConfigurationModelAppMode == QIAppMode.Inspection_Inband_BPP_A11WP_v1_3_WorkingSystem ||
                            AppProjectConfigurationModelAppMode == QIAppMode.BPP_v2_0_SPEC_Testing_Sample)
                        {
                            return valid;
                        }
                        else
                        {
                            strError = "Incorrect version of Project was loaded, Please load latest Project File.";
                            valid = false;
                        }
                    }
                    else if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPT)
                    {
                        // Four certification checks pair the host profile with the loaded profile.
                        // The project is rejected when one side is MPP-certified and the other
                        // BPP/EPP-certified, in either direction, and the message names the loaded
                        // profile.
                        bool isMPPCertified = StaticHelpers.VerifyMPPCertification(AppProjectConfigurationModelDutProfile, QIAppMode.Inspection_CTS_MPP_v1_1_3_WorkingSystem, DutProfile.MPP_WPC_v1_0_Predefined_xwlbw601, QIAppMode.Inspection_CTS_MPP_v1_1_3_WorkingSystem, CoilType.SPP_T41_Custom, CoilType.SPP_T41_Custom, MagneticCoverType.None);
                        bool isBPPCertifiedtForLoadedAppMode = StaticHelpers.VerifyBPPEPPCertification(loadedDutProfile, QIAppMode.Inspection_CTS_MPP_v1_1_3_WorkingSystem, DutProfile.MPP_WPC_v1_0_Predefined_xwlbw601, QIAppMode.Inspection_CTS_MPP_v1_1_3_WorkingSystem, MagneticCoverType.None);

                        bool isBPPCertified = StaticHelpers.VerifyBPPEPPCertification(AppProjectConfigurationModelDutProfile, QIAppMode.Inspection_CTS_MPP_v1_1_3_WorkingSystem, DutProfile.MPP_WPC_v1_0_Predefined_xwlbw601, QIAppMode.Inspection_CTS_MPP_v1_1_3_WorkingSystem, MagneticCoverType.None);
                        bool isCertifiedForLoadedAppMode = StaticHelpers.VerifyMPPCertification(loadedDutProfile, QIAppMode.Inspection_CTS_MPP_v1_1_3_WorkingSystem, DutProfile.MPP_WPC_v1_0_Predefined_xwlbw601, QIAppMode.Inspection_CTS_MPP_v1_1_3_WorkingSystem, CoilType.SPP_T41_Custom, CoilType.SPP_T41_Custom, MagneticCoverType.None);

                        if ((isMPPCertified && isBPPCertifiedtForLoadedAppMode) ||
                            (isBPPCertified && isCertifiedForLoadedAppMode))
                        {
                            strError = $"Incorrect Appmode was selected, Please change to {loadedDutProfile} Appmode.";
                            valid = false;
                        }
                    }
                    else if (AppProjectConfigurationModelAppMode != loadedESDFAppMode && FWAppObj.FWHost.AppMode == AppModule.MPP_TPT)
                    {
                        return valid;
                    }
                }
            }

            return valid;
        }



        /// <summary>
        /// Fills loadedESDFInfo from the project. When a signed ESDF path is recorded, it reads
        /// that file, validates its signature and copies the fields on success; otherwise it takes
        /// the unsigned EsdfConfigurationModel stored in the project. IsDataFetched reports whether
        /// fields were obtained.
        /// </summary>
        private static VerifyESDFResponse GetESDFFieldsfromGProj(ref bool IsDataFetched, TestExecutedDataBackup gproj_data, ref MOIConfiguration.ESDFModel loadedESDFInfo, bool isCustomloc = false, string loadedGProjFilePath = "")
        {
            // A project without testBkpProjectConfiguration has no ESDF data to fetch.
            if (gproj_data.testBkpProjectConfiguration == null)
            {
                IsDataFetched = false;
                return new VerifyESDFResponse { Message = "Loaded .gproj file does not contain a project configuration." };
            }
            if (!string.IsNullOrEmpty(gproj_data.testBkpProjectConfiguration.SignedESDFFilePath))
            {
                // isCustomloc lets a project folder that was moved still find its ESDF file next
                // to the .gproj.
                string esdfFilePath = ResolveSignedESDFFilePath(gproj_data.testBkpProjectConfiguration.SignedESDFFilePath, isCustomloc, loadedGProjFilePath);

                if (File.Exists(esdfFilePath))
                {
                    // Item1 true means the signature check failed, Item2 is the message, and Item3
                    // is the response carrying the parsed fields.
                    var signatureValidationResult = ProcessESDFJsonSignature(File.ReadAllText(esdfFilePath));
                    bool isInvalid = signatureValidationResult.Item1;
                    string message = signatureValidationResult.Item2;
                    VerifyESDFResponse esdfResponse = signatureValidationResult.Item3;

                    if (isInvalid)
                    {
                        IsDataFetched = false;
                        return new VerifyESDFResponse { Message = message };
                    }

                    // Only AllESDFFields is copied into the caller's existing model, whereas the
                    // unsigned branch replaces the caller's reference outright.
                    loadedESDFInfo.AllESDFFields = esdfResponse.AllESDFFields;
                    IsDataFetched = true;
                    return esdfResponse;
                }
                else
                {
                    IsDataFetched = false;
                    return new VerifyESDFResponse { Message = "The Signed ESDF file does not exist in the project folder. Please verify!" };
                }
            }
            else
            {
                // Without a signature, fields still come from the project and IsDataFetched is
                // true; only the returned message tells the caller the data was unsigned.
                loadedESDFInfo = gproj_data.testBkpProjectConfiguration.EsdfConfigurationModel;
                IsDataFetched = true;
                return new VerifyESDFResponse { Message = "Loaded .gproj file does not contain a valid ESDF signature." };
            }
        }

        /// <summary>
        /// Resolution order: the recorded path when not in custom-location mode or when no project
        /// path is given; otherwise the same file name beside the .gproj; then the first
        /// *eSDF_Report.json in that folder; finally the expected path, which does not exist, so
        /// the caller reports the file as missing. Example: recorded C:\old\x_eSDF_Report.json with
        /// the project at D:\new\p.gproj resolves to D:\new\x_eSDF_Report.json when present.
        /// </summary>
        private static string ResolveSignedESDFFilePath(string recordedESDFFilePath, bool isCustomloc, string loadedGProjFilePath)
        {
            if (!isCustomloc || string.IsNullOrEmpty(loadedGProjFilePath))
                return recordedESDFFilePath;

            try
            {
                string sourceDirectory = Path.GetDirectoryName(loadedGProjFilePath);
                if (string.IsNullOrEmpty(sourceDirectory) || !Directory.Exists(sourceDirectory))
                    return recordedESDFFilePath;

                string expectedESDFFilePath = Path.Combine(sourceDirectory, Path.GetFileName(recordedESDFFilePath));
                if (File.Exists(expectedESDFFilePath))
                    return expectedESDFFilePath;

                // Directory.GetFiles gives no ordering guarantee, so with several candidates the
                // chosen file is not defined.
                string[] esdfCandidates = Directory.GetFiles(sourceDirectory, "*eSDF_Report.json");
                if (esdfCandidates.Length > 0)
                    return esdfCandidates[0];

                return expectedESDFFilePath;
            }
            catch (Exception ex)
            {
                // Any file-system error falls back to the recorded path.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, "ResolveSignedESDFFilePath - " + ex);
                return recordedESDFFilePath;
            }
        }

        /// <summary>
        /// Rebuilds the date from its day, month and year, dropping the time, and formats it year
        /// first with the month and day padded to two digits; on an exception it logs and returns
        /// an empty string.
        /// </summary>
        public static string convertcalibdate(DateTime calibdate)
        {
            string subYear = "";
            try
            {

                string day = calibdate.Day.ToString();
                string month = calibdate.Month.ToString();
                string year = calibdate.Year.ToString();
                DateTime dateTime = new DateTime(Convert.ToInt32(year), Convert.ToInt32(month), Convert.ToInt32(day));
                subYear = dateTime.ToString(@"yyyy-MM-dd");

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, "convertcalibdate" + ex);
            }

            return subYear;
        }

        /// <summary>
        /// Returns the host firmware version, except that an MPP_TPT host in Qi specification mode
        /// reports the BPP firmware version.
        /// </summary>
        public static string AssignFWVersion()
        {
            string fwVersion = FWAppObj.FWHost.FWversion;
            if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPT)
            {
                if (FWAppObj.FWHost.isQiSpecificationMode)
                    fwVersion = FWAppObj.FWHost.BppFWversion;
            }
            return fwVersion;
        }

        public static double AssignEloadPPSVersion()
        {
            return FWAppObj.FWHost.ELoadandPPSVersion;
        }

        public static void AssignAppModeFromReadController()
        {
            // Copies the controller's app mode property into the static
            // DecodeHelper.DecodedAppmode, where later decoding reads it.
            DecodeHelper.DecodedAppmode = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.ReadControllerAppmode);
        }

        public static bool TestcaseNotReqSSCheck(ComplianceTestEnum testEn)
        {
            // True only for this fixed set of 19 WPC v1.2.4 test enums; every other value returns
            // false.
            return testEn == ComplianceTestEnum.WPCv1_2_4_TC_4_3_2_3 ||
                                     testEn == ComplianceTestEnum.WPCv1_2_4_TC_4_3_2_4 ||
                                     testEn == ComplianceTestEnum.WPCv1_2_4_TC_4_3_2_8 ||
                                     testEn == ComplianceTestEnum.WPCv1_2_4_TC_4_3_2_9 ||
                                     testEn == ComplianceTestEnum.WPCv1_2_4_TC_4_3_2_20 ||
                                     testEn == ComplianceTestEnum.WPCv1_2_4_TC_4_3_3_3 ||
                                     testEn == ComplianceTestEnum.WPCv1_2_4_TC_4_3_3_4 ||
                                     testEn == ComplianceTestEnum.WPCv1_2_4_TC_4_3_3_5 ||
                                     testEn == ComplianceTestEnum.WPCv1_2_4_TC_4_3_3_6 ||
                                     testEn == ComplianceTestEnum.WPCv1_2_4_TC_4_4_2_1 ||
                                     testEn == ComplianceTestEnum.WPCv1_2_4_TC_4_5_5_1 ||
                                     testEn == ComplianceTestEnum.WPCv1_2_4_TC_4_5_5_2 ||
                                     testEn == ComplianceTestEnum.WPCv1_2_4_TC_4_5_5_3 ||
                                     testEn == ComplianceTestEnum.WPCv1_2_4_TC_4_5_5_4 ||
                                     testEn == ComplianceTestEnum.WPCv1_2_4_TC_4_5_5_5 ||
                                     testEn == ComplianceTestEnum.WPCv1_2_4_TC_4_5_5_6 ||
                                     testEn == ComplianceTestEnum.WPCv1_2_4_TC_4_5_5_7 ||
                                     testEn == ComplianceTestEnum.WPCv1_2_4_TC_4_5_5_8 ||
                                     testEn == ComplianceTestEnum.WPCv1_2_4_TC_4_3_2_7;
        }

        /// <summary>
        /// Decimal path: splits the part before any delay marker on commas, spaces and semicolons,
        /// and parses each token as a byte from 0 to 255. It writes all collected bytes in one call
        /// labelled with the current index, then advances CurrIndex, sleeps and sets fwResponse.
        /// Example: "10, 255;3" writes {10, 255, 3}, while "256" is rejected.
        /// </summary>
        private static void CheckValidInputAndSendToBE(string[] APIandDelay, ExerFwAPIWrite apiRawData)
        {
            var inputHnd = false;
            var hexaData = new List<byte>();

            // Accept space, comma and semicolon as seperators
            string decStringToShow = "";
            string[] delimiters = APIandDelay[0].Split(new char[] { ',', ' ', ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string s1 in delimiters)
            {
                try
                {
                    // A bad token is dropped, not written. The remaining bytes are still sent, and
                    // the response becomes "Contains Error" with the tooltip set.
                    if (byte.TryParse(s1, out byte parsedByte))
                    {
                        hexaData.Add(parsedByte);
                    }
                    else
                    {
                        inputHnd = true;
                        var dll = "Decimal value is in improper format or input value is higher range for byte ";
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, dll);

                        apiRawData.fwResTooltip = dll;
                    }
                }
                catch (Exception ex)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, MethodBase.GetCurrentMethod().Name, ex);
                }
            }

            foreach (var h in hexaData)
                decStringToShow += h + " ";

            // Feed the register
            objHelperComm.m_CommonAPIcontroller.WriteReg(hexaData.ToArray(), String.Format("Index: {0}",apiRawData.CurrIndex));

            apiRawData.CurrIndex++;
            // Delay is shared across calls, so this pause applies before the next entry is sent.
            Thread.Sleep(Delay);

            var writeSuccess = "Write Success";
            var fwResponse = inputHnd ? "Contains Error" : writeSuccess;

            apiRawData.fwResponse = fwResponse;
        }

        /// <summary>
        /// Sends entries from apiRawData.apiRawData starting at CurrIndex: all remaining entries,
        /// or only one when IsSend is set. An entry may end with "delay-ms:N", which sets Delay for
        /// that entry and all later ones.
        /// </summary>
        public static void WriteFwAPIRawData(ExerFwAPIWrite apiRawData)
        {
            try
            {
                // Delay resets to 100 ms only when starting from the first entry, so a resumed run
                // keeps the delay set earlier.
                if (apiRawData.CurrIndex == 0)
                    Delay = 100;

                int lastIndex = apiRawData.apiRawData.Count;
                // Example: CurrIndex 3 with IsSend runs only i = 3 and leaves CurrIndex at 4.
                if (apiRawData.IsSend)
                    lastIndex = apiRawData.CurrIndex + 1;

                var isHexDisplay = apiRawData.hexFlag;

                // The loop counter and CurrIndex stay in step because each branch increments
                // CurrIndex exactly once per entry.
                for (int i = apiRawData.CurrIndex; i < lastIndex; i++)
                {
                    var curr = apiRawData.apiRawData[i];

                    // Read the data in hexadecimal format and convert it to corresponding decimal values
                    var inputHnd = false;

                    // Extract any delays if present
                    var APIandDelay = curr.ToLower().Split(new[] { "delay-ms:" }, StringSplitOptions.None);
                    // Example: "0A 0B delay-ms: 50" is lower-cased and split into "0a 0b " and "
                    // 50", so Delay becomes 50; the lower-casing also lets "DELAY-MS:" match.
                    if (APIandDelay.Length > 1)
                    {
                        // A non-numeric delay throws here, the outer catch logs it and stops the
                        // loop, and CurrIndex stays on that entry.
                        Delay = Int32.Parse(APIandDelay[1].Trim());
                    }

                    if (isHexDisplay)
                    {
                        var hexaData = new List<byte>();
                        string decStringToShow = "";

                        // Accept space, comma and semicolon as seperators
                        string[] delimiters = APIandDelay[0].Split(new char[] { ',', ' ', ';' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string s1 in delimiters)
                        {
                            try
                            {
                                var hv = s1.Trim();

                                if (hv.Length > 0) // Hexadecimal
                                {

                                    // Removes every "0x", which also covers "0X" because the entry
                                    // was lower-cased: "0xff" becomes "ff", giving 255, while
                                    // "1ff" fails as too large for a byte.
                                    hv = hv.Replace("0x", "");

                                    // Parse the hexadecimal string and convert decimal to byte
                                    if (byte.TryParse(hv, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out byte parsedByte))
                                    {
                                        hexaData.Add(parsedByte);
                                        continue;
                                    }
                                }

                                // Reached only when hex parsing fails; the token is skipped and
                                // the entry is flagged as containing an error.
                                inputHnd = true;
                                var dll = "Hexadecimal value is in improper format or input value is higher range for byte ";
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, dll);

                                apiRawData.fwResTooltip = dll;
                            }
                            catch (Exception ex)
                            {
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, MethodBase.GetCurrentMethod().Name, ex);
                            }
                        }

                        foreach (var h in hexaData)
                            decStringToShow += h + " ";

                        // Feed the register
                        objHelperComm.m_CommonAPIcontroller.WriteReg(hexaData.ToArray(), String.Format("Index: {0}", apiRawData.CurrIndex));

                        apiRawData.CurrIndex++;
                        Thread.Sleep(Delay);

                        var writeSuccess = "Write Success";
                        var fwResponse = inputHnd ? "Contains Error" : writeSuccess;

                        apiRawData.fwResponse = fwResponse;
                    }
                    else
                    {
                        // Non-hex input is handled as decimal by the shared helper, which advances
                        // CurrIndex the same way.
                        CheckValidInputAndSendToBE(APIandDelay, apiRawData);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// Counts third-level nodes: for each top node it sums the child counts of its chapter
        /// children. Example: one root with chapters holding 3 and 0 tests gives 3. A null list or
        /// child list throws, is logged, and yields 0.
        /// </summary>
        public static int GetTotalMOITestCaseCount(List<TestSelectionNode> testList)
        {
            int count = 0;
            try
            {
                count = testList.SelectMany(node => node.Children).Where(chapter => chapter.Children.Count > 0).Sum(chapter => chapter.Children.Count);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TraceException, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return count;
        }

        /// <summary>
        /// Sorts by chapter sequence first, so each group's list keeps that sorted order as items
        /// are appended.
        /// </summary>
        public static Dictionary<CTS_ChapterGroup, List<TestCaseDetails>> FilterTestcasesWithChapGrp(List<TestCaseDetails> mainList)
        {
            mainList = SortChaptersBySequenceOrder(mainList);
            var newDictionary = new Dictionary<CTS_ChapterGroup, List<TestCaseDetails>>();
            foreach (var item in mainList)
            {
                if (!newDictionary.ContainsKey(item.m_ChapterGroup))
                    newDictionary[item.m_ChapterGroup] = new List<TestCaseDetails>();

                newDictionary[item.m_ChapterGroup].Add(item);
            }
            return newDictionary;
        }

        public static string GetCurrentDateTimeInRFC3339Format()
        {
            // Uses local time, not UTC.
            return DateTime.Now.ToString(RFC3339Format);
        }

        /// <summary>
        /// True only for a pre-compliance project on an MPP_TPT host whose TPT app mode is this
        /// one; it gates the PRx node below.
        /// </summary>
        private static bool IsMppTptPreComplianceV231 => AppController.projectConfiguration.ProjectConfigurationModel.projectModePreCompliance
            && FWAppObj.FWHost.AppMode == AppModule.MPP_TPT && QIHelper.QIAppmodeTPT == QIAppMode.Inspection_CTS_MPP_v1_1_1_PreComplianceTesting_Method_2;
        /// <summary>
        /// Turns each chapter group into a titled node with one child per test. PRx groups are held
        /// aside, and the others are appended to moiList. When moiList ends up non-empty, an MOI
        /// heading node wrapping it is added to testList, followed by the PRx node if the gate is
        /// true; otherwise PRx tests are not shown.
        /// </summary>
        public static void MapTCToUiModel(List<TestSelectionNode> testList, List<TestSelectionNode> moiList, List<TestCaseDetails> allTestcases)
        {
            Dictionary<CTS_ChapterGroup, List<TestCaseDetails>> testCaseDictionary = FilterTestcasesWithChapGrp(allTestcases);

            List<TestSelectionNode> prxTests = new List<TestSelectionNode>();

            foreach (KeyValuePair<CTS_ChapterGroup, List<TestCaseDetails>> kvp in testCaseDictionary)
            {
                var children = kvp.Value.Select(item =>
                {
                    // TestNotification is empty for ReadyForTest and the enum name otherwise; tags
                    // hold the FOD position, when there is one, and the coil description, when the
                    // coil is not None.
                    var node = new TestSelectionNode
                    {
                        Key = item.DisplayName,
                        Title = item.DisplayName,
                        TestNotification = item.TestResultObject.Testnotification != TestNotification.ReadyForTest ?
                                                item.TestResultObject.Testnotification.ToString() : string.Empty,
                        CoilType = item.TestResultObject.TestCoilType,
                        CoilPosition = GetPositionInfo_MPP(item.TestCaseEnum)
                    };

                    string fodPosition = EnumHelper.GetFODPositionFromEnum(item.TestCaseEnum);
                    if (!string.IsNullOrEmpty(fodPosition))
                        node.AdditionalTags.Add(fodPosition);

                    if (item.TestResultObject.TestCoilType != CoilType.None)
                        node.AdditionalTags.Add(EnumHelper.GetEnumDescription(item.TestResultObject.TestCoilType, true));

                    return node;
                }).ToList();

                // Select never returns null, so this only skips groups without tests.
                if (children?.Count > 0)
                {
                    string title = EnumHelper.GetEnumDescription(kvp.Key, true);
                    TestSelectionNode testSelectionNode = new TestSelectionNode { Key = title, Title = title ?? "", Children = children };

                    if (kvp.Key == CTS_ChapterGroup.PRX)
                    {
                        prxTests.Add(testSelectionNode);
                    }
                    else
                    {
                        moiList.Add(testSelectionNode);
                    }
                }
            }

            // moiList may already hold nodes from the caller, and the heading is added whenever
            // the list is non-empty.
            if (moiList?.Count > 0)
            {
                var (heading, iconType) = UpdateMOIHeading();

                TestSelectionNode MOINode = new TestSelectionNode
                {
                    Key = heading,
                    Title = heading,
                    TestNotification = iconType,
                    Children = moiList
                };

                testList.Add(MOINode);

                if (prxTests.Count > 0 && IsMppTptPreComplianceV231)
                {
                    TestSelectionNode prxMonitoringNode = new TestSelectionNode
                    {
                        Key = $"PRx Additional Tests {ElteNor.QIHelper._dutProfileTPT}",
                        Title = $"PRx Additional Tests {ElteNor.QIHelper._dutProfileTPT}",
                        TestNotification = "",
                        Children = prxTests,
                    };

                    testList.Add(prxMonitoringNode);
                }
            }

            // Runs even when no nodes were added, passing every test case through.
            CoilAndPositionFilterUpdate(allTestcases);
        }
    }
}
