/*
 * Helpers on CommonHelper that load and check a signed ESDF, warn before test cases with recorded
 * results are dropped, move the captured packet log into a test case folder, and turn decoded Qi
 * messages into short packet names for JSON output. The ESDF path starts at
 * ProcessESDFJsonSignature, which calls ValidateESDFJSONSignature and then
 * IsLoadedESDFValidForCurrentApplication. It stores its results in shared static state
 * (LoadedESDFData, isWPCESDFLoaded). GetReportRemarksBasedonESDFSignatureVerification reads that
 * state later. The test case and timestamp helpers read other shared state, resultsKeeper and
 * captureStartTime, which must be filled before they are called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using AppFrameWork;
using MOIConfiguration = AppFrameWork.MOIConfiguration;
using DataBaseInfo = AppFrameWork.DataBaseInfo;
using TelbeTix;
using ElteNor;
using Newtonsoft.Json;
using static QiDataResultsModel.UIModels.VerifyESDFResponse;

namespace QiDataResultsModel
{
    public partial class CommonHelper
    {
        #region General Configuration
        /// <summary>
        /// Analyzes and before overwriting test data, identifies test case changes between existing and updated test cases.
        /// If there's a chance of removing test cases based on changes in ESDF, displays a confirmation dialog.
        /// </summary>
        public static (bool ESDFchangesAreOK, DialogResult dialogUserOption) IntelligenceToIdentifyTestCaseChanges(MOIConfiguration.ESDFModel obj, List<SQLiteORM.C3Models.QiTestCaseModel> existingTestList, List<SQLiteORM.C3Models.QiTestCaseModel> updatedTestList, out List<ComplianceTestEnum> filteredRemovedTestNames)
        {
            // Stays false unless a removal with recorded results is found, so a caller that sees
            // false can overwrite without asking.
            bool eSDFchangesAreOK = false; //base state
            DialogResult dialogResponse = DialogResult.No;
            filteredRemovedTestNames = new(); // initialize at the beginning, ensuring its always a valid List object.
            // All three collections must be non-empty; if any is null or empty the method returns
            // (false, No) with an empty removal list and shows no dialog.
            if (existingTestList?.Count > 0 && updatedTestList?.Count > 0 && resultsKeeper.Count > 0)
            {
                var existingSet = existingTestList.Select(e => DataBaseInfo.DBHelper.ParseEnumFromDB<ComplianceTestEnum>(e.TEST_NAME)).ToHashSet();
                var updatedSet = updatedTestList.Select(u => DataBaseInfo.DBHelper.ParseEnumFromDB<ComplianceTestEnum>(u.TEST_NAME)).ToHashSet();

                // Set difference keeps only tests present before and absent after, e.g. existing
                // {A, B, C} and updated {A, C} give {B}; tests that were added are ignored.
                List<ComplianceTestEnum> removedNames = existingSet.Except(updatedSet).ToList();
                var testObjectsInResultsKeeper = resultsKeeper.Select(x => x.updatedTestCaseDetails.TestCaseEnum).ToHashSet();

                // Only removed tests that already have an entry in resultsKeeper count, because
                // only those would lose results; in the example, if B has no result the list is
                // empty and no dialog appears.
                filteredRemovedTestNames = removedNames.Where(test => testObjectsInResultsKeeper.Contains(test)).ToList();
                if (filteredRemovedTestNames.Any())
                {
                    List<string> testCasesForDialog = new();
                    foreach (var testObj in filteredRemovedTestNames)
                        testCasesForDialog.Add(DataBaseInfo.DBHelper.GetDBInfoFromEnum(testObj, TestCaseAttributes.TEST_NAME));
                    string message = $"The following test cases will be removed due to changes in the ESDF configuration:\n{string.Join("\n", testCasesForDialog)}\nDo you want to continue?";
                    dialogResponse = FWAppObj.FWHost.ShowMessage(message, "Confirm Removal", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                    // True means a removal was found and the dialog was shown, whatever the user
                    // answered; the caller must read the DialogResult to know whether to proceed.
                    eSDFchangesAreOK = true;
                }
            }
            return (eSDFchangesAreOK, dialogResponse);
        }
        #endregion
        #region Handling Report Remarks and Packetlog
        /// <summary>
        /// Moves, rather than copies, everything under the temp report's PacketLog folder into the
        /// given test case directory, and removes the source folder once it is empty.
        /// </summary>
        public static void CopyPacketLogToTestCaseDir(string stretemp)
        {
            string sourcePacketLogDir = Path.Combine(FWAppObj.FWHost.DirTempreport, "PacketLog");

            if (!Directory.Exists(sourcePacketLogDir))
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorScr, $"CopyPacketLogToTestCaseDir - Source packet log directory '{sourcePacketLogDir}' not found.");
                return;
            }

            // If the target test case directory does not exist, the logs go to PacketLogBackup
            // under the temp report folder instead, so they are still moved out of PacketLog.
            string destPacketLogDir = Directory.Exists(stretemp)
                ? Path.Combine(stretemp, "PacketLog")
                : Path.Combine(FWAppObj.FWHost.DirTempreport, "PacketLogBackup");

            try
            {
                // CreateDirectory does nothing when the folder already exists, so repeated calls
                // into the same test case directory are allowed.
                Directory.CreateDirectory(destPacketLogDir);
                // Files go first, then subfolders. Each move that fails with an IO or access error
                // is logged and skipped, so the remaining items still move.
                MoveAllFiles(sourcePacketLogDir, destPacketLogDir);
                MoveAllDirectories(sourcePacketLogDir, destPacketLogDir);
                // Runs last so that the source is deleted only when every file and folder has
                // actually left it; anything left behind keeps the folder in place.
                DeleteSourceIfEmpty(sourcePacketLogDir);
            }
            catch (Exception ex)
            {
                // Catch any unexpected exceptions (e.g. permission issues on destination)
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorScr, $"{nameof(CopyPacketLogToTestCaseDir)} - Unexpected error: {ex}");
            }
        }

        private static void MoveAllFiles(string source, string destination)
        {
            foreach (var file in Directory.GetFiles(source))
            {
                try
                {
                    string fileName = Path.GetFileName(file);
                    string destFile = Path.Combine(destination, fileName);
                    // File.Move without an overwrite flag throws IOException when the destination
                    // file already exists; that file then stays in the source and is logged below.
                    File.Move(file, destFile);
                }
                catch (IOException ioEx)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorScr, $"{nameof(MoveAllFiles)} - Failed to move file '{file}': {ioEx.Message}");
                }
                catch (UnauthorizedAccessException uaEx)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorScr, $"{nameof(MoveAllFiles)} - Access denied for file '{file}': {uaEx.Message}");
                }
            }
        }

        private static void MoveAllDirectories(string source, string destination)
        {
            foreach (var directory in Directory.GetDirectories(source))
            {
                try
                {
                    string dirName = Path.GetFileName(directory);
                    string destDir = Path.Combine(destination, dirName);
                    // Directory.Move also fails if a folder of the same name already exists at the
                    // destination; exception types other than the two caught here propagate to
                    // CopyPacketLogToTestCaseDir, which stops the remaining moves.
                    Directory.Move(directory, destDir);
                }
                catch (IOException ioEx)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorScr, $"{nameof(MoveAllDirectories)} - Failed to move directory '{directory}': {ioEx.Message}");
                }
                catch (UnauthorizedAccessException uaEx)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorScr, $"{nameof(MoveAllDirectories)} - Access denied for directory '{directory}': {uaEx.Message}");
                }
            }
        }

        private static void DeleteSourceIfEmpty(string source)
        {
            try
            {
                // The emptiness check guards the non-recursive delete, which would throw on a
                // folder that still holds entries.
                if (Directory.Exists(source) && !Directory.EnumerateFileSystemEntries(source).Any())
                {
                    Directory.Delete(source, recursive: false);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorScr, $"{nameof(DeleteSourceIfEmpty)} - Source directory '{source}' deleted after successful move.");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorScr, $"{nameof(DeleteSourceIfEmpty)} - Failed to delete source directory '{source}': {ex.Message}");
            }
        }

        #endregion
        /// <summary>
        /// Single Place to Update Exclusion of Dut Manufacture Code from list before Creating Report
        /// </summary>
        public static List<uint> ExcludeDUTManufactureCode(int ManufacturerCode, List<uint> ManufactureCodes)
        {
            // Removes matches in place, so the caller's list is changed and the same instance is
            // returned, e.g. {5, 7, 5} with code 5 becomes {7}; a null or empty input yields a new
            // empty list.
            if (ManufactureCodes is not null && ManufactureCodes.Count > 0)
            {
                ManufactureCodes.RemoveAll(x => (int)x == ManufacturerCode);
                return ManufactureCodes;
            }
            return new List<uint>();
        }
        /// <summary>
        /// Selects the major version identifier for the report based on the identification packet version.
        /// </summary>
        public static MsgDecodedEnum GetMsgDecodedEnumForReport_Identifier()
        {
            // This default is returned only if reading the packet version throws; otherwise one of
            // the two branches below always overwrites it.
            MsgDecodedEnum output = MsgDecodedEnum.ProtocolMajorVersion; //default
            try
            {
                // The comparison is inclusive: version 2.3 selects Major_Version, while 2.2
                // selects Protocol_MajorVersion.
                if (FWAppObj.FWHost.IdentificatioPacketVersion >= 2.3)
                {
                    output = MsgDecodedEnum.Major_Version;
                }
                else
                {
                    output = MsgDecodedEnum.Protocol_MajorVersion;
                }
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorScr, exp.GetCurrentClassMethodName());
            }
            return output;
        }

        #region Json Building
        /// <summary>
        /// Custom Exerciser v 7.0 and v11.0 versions load
        /// </summary>
        /// <param name="isBPPEPP"></param>
        public static void AssignDefaultExerciserModeVersions(bool isBPPEPP)
        {
            // Both static QIHelper settings are always set as a pair, so the custom version and
            // its certification mode stay consistent.
            if (isBPPEPP)
            {
                QIHelper.CustomVer = CustomModeVersion.BPP_and_EPP_v11;
                QIHelper.CustomModeCertification = QIAppMode.Qi_v3_0_BPP_and_EPP;
                return;
            }  
            QIHelper.CustomVer = CustomModeVersion.Low_and_Midpower_v7;
            QIHelper.CustomModeCertification = QIAppMode.Qi_v2_0_Low_and_Midpower;
        }

        public static string BuildPacketMnemonic(QIMsg? msg)
        {
            // A null message yields null instead of a mnemonic, so callers must handle a null
            // string.
            if (msg == null) return null;

            var msgTypeKey = msg.msgType;

            // Message types outside ParamBasedMsgTypes are named by type alone; the types listed
            // there take their name from a decoded parameter value.
            if (!ParamBasedMsgTypes.Contains(msgTypeKey))
            {
                return NormalizePacketMnemonic(msgTypeKey);
            }

            // === Special cases with ParamValue overrides ===
            if (msgTypeKey == MsgType.Get_Request)
            {
                // Each special case below follows the same pattern: read one decoded element, and
                // only if its value is a defined member of the matching enum, return that member's
                // short form; otherwise control drops to the fallback at the end.
                var paramElem = msg.iMsgElements.GetMsgElement(MsgDecodedEnum.GetRequestParameter);
                if (paramElem is not null && Enum.IsDefined(typeof(GetRequestParam), paramElem.ParamValue))
                {
                    var param = (GetRequestParam)paramElem.ParamValue;
                    return EnumHelper.GetPacketShortForm(param);
                }
            }
            else if (msgTypeKey == MsgType.Specific_Request)
            {
                var srqElem = msg.iMsgElements.GetMsgElement(MsgDecodedEnum.SRQ_Parameter);
             
                // The SRQ enum depends on the application mode. DataResultsModel, or TPTORTPR in
                // specification mode, uses C3_SRQ. MPP_or_C4, or TPTORTPR outside specification
                // mode, uses MPP_SRQ. Any other mode falls through to the fallback.
                if (FWAppObj.FWHost.AppMode == AppModule.DataResultsModel || (FWAppObj.FWHost.AppMode == AppModule.TPTORTPR && FWAppObj.FWHost.isQiSpecificationMode))
                {
                    if (srqElem is not null && Enum.IsDefined(typeof(C3_SRQ), srqElem.ParamValue))
                    {
                        var srq = (C3_SRQ)srqElem.ParamValue;
                        return EnumHelper.GetPacketShortForm(srq);
                    }
                }
                else if (FWAppObj.FWHost.AppMode == AppModule.MPP_or_C4 || (FWAppObj.FWHost.AppMode == AppModule.TPTORTPR && !FWAppObj.FWHost.isQiSpecificationMode))
                {
                    if (srqElem is not null && Enum.IsDefined(typeof(MPP_SRQ), srqElem.ParamValue))
                    {
                        var srq = (MPP_SRQ)srqElem.ParamValue;
                        return EnumHelper.GetPacketShortForm(srq);
                    }
                }
            }
            else if (msgTypeKey == MsgType.DataResponse)
            {
                var typeElem = msg.iMsgElements.GetMsgElement(MsgDecodedEnum.DataResponseType);
                if (typeElem is not null && Enum.IsDefined(typeof(DataStreamResponseType), typeElem.ParamValue))
                {
                    var dataResponseType = (DataStreamResponseType)typeElem.ParamValue;
                    return EnumHelper.GetPacketShortForm(dataResponseType);
                }
            }
            else if (msgTypeKey == MsgType.FOD_Status)
            {
                var fodElem = msg.iMsgElements.GetMsgElement(MsgDecodedEnum.DataResponseType);
                if (fodElem is not null && Enum.IsDefined(typeof(FOD), fodElem.ParamValue))
                {
                    var fod = (FOD)fodElem.ParamValue;
                    return EnumHelper.GetPacketShortForm(fod);
                }
            }
            else if (msgTypeKey == MsgType.Mode_Select_Status)
            {
                var modeElem = msg.iMsgElements.GetMsgElement(MsgDecodedEnum.ModeStatus);
                if (modeElem is not null && Enum.IsDefined(typeof(Mode_SelectStatus), modeElem.ParamValue))
                {
                    var mode = (Mode_SelectStatus)modeElem.ParamValue;
                    return EnumHelper.GetPacketShortForm(mode);
                }
            }
            else if (msgTypeKey == MsgType.End_Power_Transfer)
            {
                var eptElem = msg.iMsgElements.GetMsgElement(MsgDecodedEnum.EndPower);
                if (eptElem is not null && Enum.IsDefined(typeof(End_Power_Transfer), eptElem.ParamValue))
                {
                    var ept = (End_Power_Transfer)eptElem.ParamValue;
                    return EnumHelper.GetPacketShortForm(ept);
                }
            }
            else if (msgTypeKey == MsgType.RP16)
            {
                var rp16Elem = msg.iMsgElements.GetMsgElement(MsgDecodedEnum.RP16Messages);
                if (rp16Elem is not null && Enum.IsDefined(typeof(RP16), rp16Elem.ParamValue))
                {
                    var rp16 = (RP16)rp16Elem.ParamValue;
                    return EnumHelper.GetPacketShortForm(rp16);
                }
            }
            // fallback
            return NormalizePacketMnemonic(msgTypeKey).ToString();
        }
        /// <summary>
        /// Helper Function which takes a packet short for and removes Invalid string patter "_" so that in JSON packet with same invlaid packet name is not repeatedly added.
        /// comman in packetlogger. PacketShort form added to JSON is distinct for same packet. 
        /// </summary>
        public static string NormalizePacketMnemonic(MsgType msgType)
        {                       
            // Null or whitespace short forms are returned as they are, without the N/A lookup.
            var packetShort = EnumHelper.GetPacketShortForm(msgType);
            if (string.IsNullOrWhiteSpace(packetShort)) return packetShort;

            // Spaces and colons become underscores only to build an enum name for the lookup, e.g.
            // "Foo: Bar" is looked up as "Foo__Bar"; the returned text keeps its original form.
            var normalized = packetShort.Replace(" ", "_").Replace(":", "_");
            // A case-insensitive match with PacketMnemonicNAType collapses that short form to
            // "N/A", so such packets share one JSON name.
            if (Enum.TryParse<PacketMnemonicNAType>(normalized, ignoreCase: true, out var _))
                return "N/A";

            return packetShort;
        }
        public static string GetPacketTimeStamp(double dStartTime)
        {
            // The offset is added to the shared capture start, e.g. a start of 10:00:00.000 and
            // 1.5 s give 10:00:01.500, printed with milliseconds and the UTC offset.
            return captureStartTime.AddSeconds(dStartTime).ToString("yyyy-MM-ddTHH:mm:ss.fffzzz"); 
        }
        #endregion
        #region ESDF Signature Verification
        public static (bool isESDFSignatureValid, bool isWPCESDFLoaded) ValidateESDFJSONSignature(string rawJson)
        {
            JSONAuthentication jsonAuthentication = new JSONAuthentication();
            ESDFReport report = JsonConvert.DeserializeObject<ESDFReport>(rawJson);
            // ArgumentNullException derives from ArgumentException, so ProcessESDFJsonSignature
            // reports this case using the parameter name DigitalSignatureInfoESDF.
            if (report.DigitalSignatureInfoESDF == null)
                throw new ArgumentNullException(nameof(report.DigitalSignatureInfoESDF));
            
            // Stored before any check runs, so the raw JSON is kept even when the key or signature
            // check later fails or throws.
            LoadedESDFData = rawJson;

            // These are two separate results: whether the embedded public key is recognised, and
            // whether the hash matches the JSON with its signature value removed, so the signature
            // is not part of the content it signs.
            bool isWPCESDFLoaded = jsonAuthentication.VerifyPublicKey(report.DigitalSignatureInfoESDF.ESDFPublicKey);
            bool isESDFSignatureVerified = jsonAuthentication.VerifyJSONFile_With_PublicKey(JSONAuthentication.RemoveSignatureValue(rawJson), report.DigitalSignatureInfoESDF.EncryptedHash256Bits, report.DigitalSignatureInfoESDF.ESDFPublicKey);
            return (isESDFSignatureVerified, isWPCESDFLoaded);
        }

        /// <summary>
        /// The out schema is always set, to "PTx" for MPP_or_C4 and DataResultsModel and to "PRx"
        /// for every other mode, so the caller can name the expected schema in its error text;
        /// DutType must match it exactly, including case.
        /// </summary>
        public static bool IsLoadedESDFValidForCurrentApplication(string rawJson, out string schema)
        {
            bool isESDFValidForCurrentApp = false;
            ESDFReport jsonPayload = JsonConvert.DeserializeObject<ESDFReport>(rawJson);
            if (FWAppObj.FWHost.AppMode == AppModule.MPP_or_C4 || FWAppObj.FWHost.AppMode == AppModule.DataResultsModel)
            {
                schema = "PTx";
                isESDFValidForCurrentApp = jsonPayload.DutInfo.DutType == schema;
            }
            else
            {
                schema = "PRx";
                isESDFValidForCurrentApp = jsonPayload.DutInfo.DutType == schema;
            }
            return isESDFValidForCurrentApp;
        }
        /// <summary>
        /// The returned flag is true for both exceptions and a DUT type mismatch; a signature that
        /// fails verification still returns false, with IsSignatureValid false on the response.
        /// </summary>
        public static (bool isExceptionOccurred, string Message, UIModels.VerifyESDFResponse vESDFResponse) ProcessESDFJsonSignature(string rawJson)
        {
            UIModels.VerifyESDFResponse vESDFResponse = new();
            try
            {
                // Reset first so that a failed or rejected load cannot leave an earlier true value
                // for the report remarks.
                isWPCESDFLoaded = false;
                // The signature check runs before the schema check, so a missing signature section
                // or a parse failure is reported even for a file of the wrong DUT type.
                var (isESDFSignatureValid, wpcESDFLoaded) = ValidateESDFJSONSignature(rawJson);               
                if (!IsLoadedESDFValidForCurrentApplication(rawJson, out string schema))
                {
                    return (true, $"Unsupported ESDF file. Expected {schema} schema. Please verify!", vESDFResponse);
                }
                vESDFResponse.IsSignatureValid = isESDFSignatureValid;
                // The shared flag changes only after the DUT type check passes.
                isWPCESDFLoaded = wpcESDFLoaded;
            }
            catch (JsonSerializationException jsonEx)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorScr, $"{MethodBase.GetCurrentMethod().Name} - Exception: {jsonEx.Message}");
                return (isExceptionOccurred : true , "Uploaded file is not a valid ESDF file. Please verify!", vESDFResponse);
            }
            catch (ArgumentException argEx)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorScr, $"{MethodBase.GetCurrentMethod().Name} - Exception: {argEx.Message}");
                return (isExceptionOccurred : true , $"Invalid ESDF file [{argEx.ParamName} is Null or Empty]. Please upload a valid signed ESDF file.", vESDFResponse);
            }
            catch (FileNotFoundException fnfEx)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorScr, $"{MethodBase.GetCurrentMethod().Name} - Exception: {fnfEx.Message}");
                return (isExceptionOccurred : true , "The WPC public key (.pem) file could not be found.", vESDFResponse);
            }
            catch (Exception ex)
            {
                // Newtonsoft raises JsonReaderException for malformed JSON text, which is not a
                // JsonSerializationException, so such input ends up in this general handler.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorScr, $"{MethodBase.GetCurrentMethod().Name} - Exception: {ex.Message}");
                return (isExceptionOccurred : true ,"Error in processing ESDF file.", vESDFResponse);
            }
            // The message and flattened fields are filled only on the success path; every early
            // return hands back a response with default values.
            vESDFResponse.Message = vESDFResponse.GetMessageBasedonSignatureVerification(vESDFResponse.IsSignatureValid);
            vESDFResponse.AllESDFFields = vESDFResponse.ParseESDFDatatoFlatten(rawJson);
            return (isExceptionOccurred: false, Message: null, vESDFResponse);
        }

        /// <summary>
        /// Each remark ends with a space so that both can be joined, e.g. "Uploaded ESDF doesn't
        /// contain WPC signature. ESDF signature verification failed. "; the result is empty when
        /// both checks passed.
        /// </summary>
        public static string GetReportRemarksBasedonESDFSignatureVerification()
        {
            StringBuilder sb = new StringBuilder();
            try
            {
                if (!isWPCESDFLoaded)
                {
                    sb.Append("Uploaded ESDF doesn't contain WPC signature. ");
                }

                // Append signature verification failed message
                if (!isESDFSignatureVerified)
                {
                    sb.Append("ESDF signature verification failed. ");
                }
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorTrace, $"{MethodBase.GetCurrentMethod().Name} - Exception: {exp.Message}");
            }
            return sb.ToString();
        }
        #endregion
    }
}
