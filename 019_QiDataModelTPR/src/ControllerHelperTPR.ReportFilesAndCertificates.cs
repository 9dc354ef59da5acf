/*
 * Collects the files from a test run into timestamped folders under the application's Report
 * directory, and turns decoded certificate chains into report models and byte strings.
 * UpdateDatatoFolder and UpdateFODTestDatatoFolder copy whichever source logs, captures, JSON
 * config, debug log and image exist. Each then calls DeletePacketLogFile, so packetData.log and
 * TempFile.json are removed only after they have been copied. Both store their report root in
 * FWAppObj.FWHost.DirTempreport, and UpdateDatatoFolder also reads
 * QIHelper.LoadConfigJSON_FileName and clears CommonHelper.IsReportSave. The certificate methods
 * map decoded fields into model objects and rebuild chain bytes behind a two-byte length prefix.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using Models = QiDataResultsModel.Models;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using CertificateChainObject = ElteNor.CertificateChainObject;

namespace QiDataModelTPR
{
    public partial class ControllerHelperTPR : IcontrollerHelper
    {
        /// <summary>
        /// Builds a new EM_ report folder and copies the run's files into it. StrSaefileDir is set
        /// to the folder path only after every step succeeds. If any step throws, it keeps the
        /// empty string set at the top, the exception is logged, and the source logs are not
        /// deleted.
        /// </summary>
        public void UpdateDatatoFolder(out string StrSaefileDir)
        {
            StrSaefileDir = "";
            try
            {
                // Reset on every call and shared through FWHost, so other code reading
                // DirTempreport sees this root. The folder name is appended straight to
                // AppDataFolder.
                FWAppObj.FWHost.DirTempreport = FWAppObj.FWHost.AppDataFolder + "Report";

                // An empty configuration name falls back to "SignalCapture". The name is reused in
                // the folder name and in the names of the copied log, trace and JSON files.
                if (QIHelper.LoadConfigJSON_FileName == "")
                    QIHelper.LoadConfigJSON_FileName = "SignalCapture";

                if (!Directory.Exists(FWAppObj.FWHost.DirTempreport)) Directory.CreateDirectory(FWAppObj.FWHost.DirTempreport);
                // Gives a folder named like EM_SignalCapture_ddMMyy_HHmmss. Two calls within the
                // same second resolve to the same folder, and the later File.Copy calls then throw
                // because their targets already exist.
                string fileFolder = FWAppObj.FWHost.DirTempreport + "\\EM_" + QIHelper.LoadConfigJSON_FileName + "_" + StaticHelpers.GetCurrentDateAndTime("ddMMyy_HHmmss");
                if (!Directory.Exists(fileFolder)) Directory.CreateDirectory(fileFolder);

                // Log File
                string StrPKTSrcFile = FWAppObj.FWHost.AppDataFolder + "\\LogFiles\\packetData.log";
                // The shared packet log is renamed after the configuration, e.g.
                // SignalCapture.log.
                string StrPKTtempFile = fileFolder + "\\" + QIHelper.LoadConfigJSON_FileName + ".log";
                // File.Copy without overwrite throws if the target exists, which aborts the rest
                // of the method through the catch below.
                if (File.Exists(StrPKTSrcFile)) File.Copy(StrPKTSrcFile, StrPKTtempFile);

                //SignalCapture
                if (FWAppObj.FWHost.AppMode == AppModule.PreProdMode && FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.CaptureSignalCaptureFile))
                {
                    // Copied only in PreProdMode with the CaptureSignalCaptureFile property on,
                    // and only if the CSV is present.
                    string StrSrcCsvFileSignal = FWAppObj.FWHost.DirSignalPath + "\\TPR_QiSignalCapture.csv";
                    string StrDDSCsvtempFileSignal = fileFolder + "\\TPR_QiSignalCapture.csv";
                    if (File.Exists(StrSrcCsvFileSignal)) File.Copy(StrSrcCsvFileSignal, StrDDSCsvtempFileSignal);
                }

                //XCELogCapture
                if (FWAppObj.FWHost.AppMode == AppModule.PreProdMode && QIHelper.IsVrectMeasurementEnabled)
                {
                    // Copied only in PreProdMode when Vrect measurement is enabled. The source
                    // sits under Report\TempReport, beside the per-run folders.
                    string StrSrcCsvXCELogFile = FWAppObj.FWHost.AppDataFolder + "Report\\TempReport\\XCE_VrectMeasuremetData.csv";
                    string StrDDSCsvtempXCELogFile = fileFolder + "\\XCE_VrectMeasuremetData.csv";
                    if (File.Exists(StrSrcCsvXCELogFile)) File.Copy(StrSrcCsvXCELogFile, StrDDSCsvtempXCELogFile);
                }

                //Exerciser packet log
                if (FWAppObj.FWHost.AppMode == AppModule.Exerciser && FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.CaptureSignalCaptureFile))
                {
                    // The exerciser source path joins DirSignalPath and "PacketLog_Exerciser" with
                    // no separator between them. The copy lands in a PacketLog_Exerciser subfolder
                    // of the report.
                    string StrSrcexe = FWAppObj.FWHost.DirSignalPath + "PacketLog_Exerciser" + "\\TPR_QiSignalCapture.csv";
                    string StrDesexe = fileFolder + "\\PacketLog_Exerciser";
                    if (!Directory.Exists(StrDesexe))
                    {
                        Directory.CreateDirectory(StrDesexe);
                    }
                    StrDesexe = StrDesexe + "\\TPR_QiSignalCapture.csv";
                    if (File.Exists(StrSrcexe))
                    {
                        File.Copy(StrSrcexe, StrDesexe);
                    }
                }

                // Signal capture log
                DirectoryInfo d = new DirectoryInfo(FWAppObj.FWHost.DirSignalPath);
                // Any file in DirSignalPath whose name contains this text, compared
                // case-sensitively, is copied as a numbered .grltrace. That includes
                // TPR_QiSignalCapture.csv, which may also have been copied above under its own
                // name.
                string strFileType = "QiSignalCapture";
                // Throws if DirSignalPath does not exist, which ends the method before the JSON
                // and debug log are copied.
                FileInfo[] FilesInDir = d.GetFiles();
                // The counter advances only on matches. For example, three matching files become
                // _Capture0, _Capture1 and _Capture2 in the order GetFiles returns them.
                int j = 0;
                foreach (FileInfo Files in FilesInDir)
                {
                    if (Files.Name.Contains(strFileType))
                    {
                        string StrSrcFile = fileFolder + "\\" + QIHelper.LoadConfigJSON_FileName + "_Capture" + j + ".grltrace";
                        // Rechecks existence so a file removed between listing and copying is
                        // skipped, though the index still advances.
                        if (File.Exists(Files.FullName)) File.Copy(Files.FullName, StrSrcFile);
                        j++;
                    }
                }

                // config json file
                string StrJSONSrcFile = FWAppObj.FWHost.AppDataFolder + "\\LogFiles\\TempFile.json";
                // The temporary config JSON is saved under the configuration name, e.g.
                // SignalCapture.json.
                string StrJSONtempFile = fileFolder + "\\" + QIHelper.LoadConfigJSON_FileName + ".json";
                if (File.Exists(StrJSONSrcFile)) File.Copy(StrJSONSrcFile, StrJSONtempFile);

                //DebugLogger Log files
                string StrAppDebuggerFileSrcFile = FWAppObj.FWHost.DirDebugFilePath;
                string StrDebugLoggertempFile = fileFolder + "\\DebugLogger.log";
                // DirDebugFilePath names a single file, not a folder.
                if (File.Exists(StrAppDebuggerFileSrcFile)) File.Copy(StrAppDebuggerFileSrcFile, StrDebugLoggertempFile);

                // deleting log file
                DeletePacketLogFile();

                if (fileFolder != "")
                    StrSaefileDir = fileFolder;
                else
                    StrSaefileDir = "File location not found";

                // Cleared only when every step has succeeded. A failed run leaves the flag as it
                // was.
                CommonHelper.IsReportSave = false;
            }
            catch (Exception ex)
            {
                // Logs the method name and the full exception. Nothing is rethrown to the caller.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, string.Format("{0}- {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
        }

        /// <summary>
        /// Returns true whenever the FOD trace file exists, even if a later copy or the image
        /// decode fails. It returns false only when the trace is absent, in which case no folder is
        /// created and nothing is deleted. imgFile holds Base64 image data, or "" to skip the
        /// image.
        /// </summary>
        public bool UpdateFODTestDatatoFolder(string imgFile,string testID)
        {
            bool b_isReportPresnt = false;
            try
            {
                string StrJSONSrcFile = FWAppObj.FWHost.AppDataFolder + "\\SignalFiles\\FODtestCaseManualExecution.grltrace";
                if (File.Exists(StrJSONSrcFile))
                {
                    b_isReportPresnt = true;
                    FWAppObj.FWHost.DirTempreport = FWAppObj.FWHost.AppDataFolder + "Report";
                    if (!Directory.Exists(FWAppObj.FWHost.DirTempreport)) Directory.CreateDirectory(FWAppObj.FWHost.DirTempreport);
                    // testID and the timestamp are joined with no separator, e.g.
                    // FOD_<testID>ddMMyy_HHmmss.
                    string fileFolder = FWAppObj.FWHost.DirTempreport + "\\FOD_" + testID  + StaticHelpers.GetCurrentDateAndTime("ddMMyy_HHmmss");
                    if (!Directory.Exists(fileFolder)) Directory.CreateDirectory(fileFolder);
                    string StrJSONtempFile = fileFolder + "\\" + testID + "_Capture.grltrace";
                    // The existence check above guards this copy. It throws only if the target
                    // already exists, for example on a second call within the same second.
                    File.Copy(StrJSONSrcFile, StrJSONtempFile);

                    string StrAppDebuggerFileSrcFile = FWAppObj.FWHost.DirDebugFilePath;
                    string StrDebugLoggertempFile = fileFolder + "\\FOD_debuglogger.log";
                    if (File.Exists(StrAppDebuggerFileSrcFile)) File.Copy(StrAppDebuggerFileSrcFile, StrDebugLoggertempFile);

                    //Log File
                    string StrPKTSrcFile = FWAppObj.FWHost.AppDataFolder + "LogFiles\\packetData.log";
                    string StrPKTtempFile = fileFolder + "\\FODTestData.log";
                    if (File.Exists(StrPKTSrcFile)) File.Copy(StrPKTSrcFile, StrPKTtempFile);

                    // Only an empty string skips the image step.
                    if (imgFile != "")
                    {
                        // Invalid Base64 throws FormatException. The catch then skips
                        // DeletePacketLogFile, but the method still returns true.
                        var base64Image = Convert.FromBase64String(imgFile);
                        Image image;
                        using (var memoryStream = new MemoryStream(base64Image))
                        {
                            // Image.FromStream needs its stream open while the image is used, so
                            // the save happens inside the using block.
                            image = Image.FromStream(memoryStream);
                            image.Save(fileFolder + "\\" + testID + "FODTestConfiguration.png");
                        }
                    }
                    // Runs last so the packet log copied above is read before it is removed.
                    DeletePacketLogFile();
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, string.Format("{0}- {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return b_isReportPresnt;
        }

        /// <summary>
        /// Removes the packet log and the temporary JSON if present. It has no await, so the whole
        /// body runs synchronously on the caller's thread. Failures are logged rather than thrown,
        /// so callers cannot observe them.
        /// </summary>
        public async void DeletePacketLogFile()
        {
            try
            {
                string strpktFileloc = FWAppObj.FWHost.AppDataFolder + "\\LogFiles\\packetData.log";
                if (File.Exists(strpktFileloc))
                {
                    File.Delete(strpktFileloc);
                }

                string jsonFileLoc = FWAppObj.FWHost.AppDataFolder + "\\LogFiles\\TempFile.json";
                if (File.Exists(jsonFileLoc))
                {
                    File.Delete(jsonFileLoc);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, string.Format("{0}- {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
        }

        #region Over all Certificate chinget
        /// <summary>
        /// Maps the decoded manufacturer certificate into the report model. With no raw bytes, the
        /// model carries only a RawBytes entry holding a fixed error message, and every other field
        /// keeps its default.
        /// </summary>
        public Models.ManufacturerCertificate GetManufaturereCertificate(CertificateChainObject certificateChain)
        {
            Models.ManufacturerCertificate manufacturerCertificate = new Models.ManufacturerCertificate();

            if (certificateChain.ManufacturerCertificate.m_RawData.Count > 0)
            {
                Models.CertificateField manufacturerRawbytes = new Models.CertificateField();
                // BitConverter gives "3A-0F". Replacing dashes gives the space-separated form "3A
                // 0F". The decoder's own error message travels with the raw bytes.
                manufacturerRawbytes.Value = BitConverter.ToString(certificateChain.ManufacturerCertificate.m_RawData.ToArray(), 0).ToUpper().Replace("-", " ");
                manufacturerRawbytes.ErrorMessage = certificateChain.ManufacturerCertificate.ErrorMessage;
                manufacturerCertificate.RawBytes = manufacturerRawbytes;
                // The stored hash bytes become a list of hex literals: bytes 3A 0F give "0x3A,
                // 0x0F".
                manufacturerCertificate.ManufacturerCertificateHashBytes = "0x" + BitConverter.ToString(certificateChain.ManufacturerCertificate.m_HashData.ToArray()).ToUpper().Replace("-", ", 0x");

                // Each field is looked up by its decoded name, and List.Find returns the first
                // match or null when none is present.
                manufacturerCertificate.Version = new Models.CertificateField(certificateChain.ManufacturerCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.Version));
                manufacturerCertificate.SerialNumber = new Models.CertificateField(certificateChain.ManufacturerCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.serialNumber));
                manufacturerCertificate.Signature = new Models.CertificateField(certificateChain.ManufacturerCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.signature));
                manufacturerCertificate.Issuer = new Models.CertificateField(certificateChain.ManufacturerCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.issuer));
                manufacturerCertificate.ValidityNotBefore = new Models.CertificateField(certificateChain.ManufacturerCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.validity_notBefore));
                manufacturerCertificate.ValidityNotAfter = new Models.CertificateField(certificateChain.ManufacturerCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.validity_notAfter));
                manufacturerCertificate.Subject = new Models.CertificateField(certificateChain.ManufacturerCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.subject));
                manufacturerCertificate.SubjectPublicKeyInfoAlgorithm = new Models.CertificateField(certificateChain.ManufacturerCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.subjectPublic_KeyInfo_algorithm));
                manufacturerCertificate.SubjectPublicKeyInfoAlgorithm1 = new Models.CertificateField(certificateChain.ManufacturerCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.subjectPublic_KeyInfo_algorithm1));
                manufacturerCertificate.SubjectPublicKeyInfoSubjectPublicKey = new Models.CertificateField(certificateChain.ManufacturerCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.subjectPublic_KeyInfo_subject_PublicKey));
                manufacturerCertificate.Extensions1 = new Models.CertificateField(certificateChain.ManufacturerCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.Extension_1));
                manufacturerCertificate.Extensions1Critical = new Models.CertificateField(certificateChain.ManufacturerCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.Extensions_1_critical));
                manufacturerCertificate.Extensions1ExtnValueCA = new Models.CertificateField(certificateChain.ManufacturerCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.Extensions_1_extnValue_cA));
                manufacturerCertificate.Extensions1ExtnValuePathLenConstraint = new Models.CertificateField(certificateChain.ManufacturerCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.Extensions_1_extnValue_path_LenConstraint));
                manufacturerCertificate.Extensions2 = new Models.CertificateField(certificateChain.ManufacturerCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.Extension_2));
                manufacturerCertificate.Extensions2Critical = new Models.CertificateField(certificateChain.ManufacturerCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.Extensions_2_critical));
                manufacturerCertificate.Extensions2ExtnValue = new Models.CertificateField(certificateChain.ManufacturerCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.Extensions_2_extnValue));
                manufacturerCertificate.SignatureAlgorithm = new Models.CertificateField(certificateChain.ManufacturerCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.signature_algorithm));
                manufacturerCertificate.SignatureValue = new Models.CertificateField(certificateChain.ManufacturerCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.signature_Value));
            }
            else
            {
                Models.CertificateField manufacturerRawbytes = new Models.CertificateField();
                manufacturerRawbytes.ErrorMessage = "Failed to decode ManufacturerCertificate";
                manufacturerCertificate.RawBytes = manufacturerRawbytes;
            }
            return manufacturerCertificate;
        }
        /// <summary>
        /// Same mapping as the manufacturer certificate, except that the subject appears as three
        /// attributes and the first extension has a single value. An empty raw buffer again yields
        /// only an error entry.
        /// </summary>
        public Models.ProductCertificate GetProductCertificate(CertificateChainObject certificateChain)
        {
            Models.ProductCertificate productCert = new Models.ProductCertificate();

            if (certificateChain.ProductCertificate.m_RawData.Count > 0)
            {
                Models.CertificateField productCerRawbytes = new Models.CertificateField();
                // No ToUpper here, but BitConverter already emits uppercase hex, so the format
                // matches the manufacturer output.
                productCerRawbytes.Value = BitConverter.ToString(certificateChain.ProductCertificate.m_RawData.ToArray(), 0).Replace("-", " ");
                productCerRawbytes.ErrorMessage = certificateChain.ProductCertificate.ErrorMessage;
                productCert.RawBytes = productCerRawbytes;
                productCert.ProductCertificateHashBytes = "0x" + BitConverter.ToString(certificateChain.ProductCertificate.m_HashData.ToArray()).ToUpper().Replace("-", ", 0x");

                productCert.Version = new Models.CertificateField(certificateChain.ProductCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.Version));
                productCert.SerialNumber = new Models.CertificateField(certificateChain.ProductCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.serialNumber));
                productCert.Signature = new Models.CertificateField(certificateChain.ProductCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.signature));
                productCert.Issuer = new Models.CertificateField(certificateChain.ProductCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.issuer));
                productCert.ValidityNotBefore = new Models.CertificateField(certificateChain.ProductCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.validity_notBefore));
                productCert.ValidityNotAfter = new Models.CertificateField(certificateChain.ProductCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.validity_notAfter));
                productCert.SubjectAttribute1 = new Models.CertificateField(certificateChain.ProductCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.subject_attribute1));
                productCert.SubjectAttribute2 = new Models.CertificateField(certificateChain.ProductCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.subject_attribute2));
                productCert.SubjectAttribute3 = new Models.CertificateField(certificateChain.ProductCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.subject_attribute3));
                productCert.SubjectPublicKeyInfoAlgorithm = new Models.CertificateField(certificateChain.ProductCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.subjectPublic_KeyInfo_algorithm));
                productCert.SubjectPublicKeyInfoAlgorithm1 = new Models.CertificateField(certificateChain.ProductCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.subjectPublic_KeyInfo_algorithm1));
                productCert.SubjectPublicKeyInfoSubjectPublicKey = new Models.CertificateField(certificateChain.ProductCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.subjectPublic_KeyInfo_subject_PublicKey));
                productCert.Extensions1 = new Models.CertificateField(certificateChain.ProductCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.Extension_1));
                productCert.Extensions1Critical = new Models.CertificateField(certificateChain.ProductCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.Extensions_1_critical));
                productCert.Extensions1ExtnValue = new Models.CertificateField(certificateChain.ProductCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.Extensions_1_extnValue));
                productCert.SignatureAlgorithm = new Models.CertificateField(certificateChain.ProductCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.signature_algorithm));
                productCert.SignatureValue = new Models.CertificateField(certificateChain.ProductCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.signature_Value));
            }
            else
            {
                Models.CertificateField productCerRawbytes = new Models.CertificateField();
                productCerRawbytes.ErrorMessage = "Failed to decode ProductCertificate";
                productCert.RawBytes = productCerRawbytes;
            }
            return productCert;
        }
        /// <summary>
        /// Decodes the chain from the certificate's string form, then rebuilds it from the root
        /// hash plus the manufacturer and product bytes returned by the two update helpers for this
        /// certificate. If the decoder reports an error, CertBytes is built from an empty list and
        /// ErrorCert stays false. Any exception sets ErrorCert and leaves CertBytes unset.
        /// </summary>
        public Models.CertRawData GetCertificateChainbytes(Models.AuthCertificate certificate)
        {
            Models.CertRawData certRawData = new Models.CertRawData();
            try
            {
                List<byte> fullBytes = new List<byte>();
                List<byte> CertbyteList = GetbytesFromString(certificate.CertificateChainRawbytes);
                CertificateChainObject certificateChain = Authcontroller.DecodeCertificateChainBytes(CertbyteList);

                if (certificateChain.Error == "")
                {

                    List<byte> updatedManufacturerBytes = GetUpdatedManufacturereBytes(certificateChain.ManufacturerCertificate, certificate);

                    List<byte> updatedProdutBytes = GetUpdatedProductBytes(certificateChain.ProductCertificate, certificate);

                    // The length counts the two prefix bytes themselves. For example, a 32-byte
                    // root hash with 300 and 250 certificate bytes gives 584.
                    int len = certificateChain.RootCertificateHash.Count + updatedManufacturerBytes.Count + updatedProdutBytes.Count + 2;
                    // Written big-endian: 584 is 0x0248, stored as 0x02 then 0x48. Any length
                    // above 65535 loses its high bits to the masks.
                    fullBytes.Add((byte)(len >> 8 & 0xFF));
                    fullBytes.Add((byte)(len & 0xFF));
                    // The order is root hash, then manufacturer, then product, right after the
                    // prefix.
                    fullBytes.AddRange(certificateChain.RootCertificateHash);
                    fullBytes.AddRange(updatedManufacturerBytes);
                    fullBytes.AddRange(updatedProdutBytes);
                }
                certRawData.CertBytes = GetStringFromBytes(fullBytes);
            }
            catch (Exception)
            {
                certRawData.ErrorCert = true;
            }
            return certRawData;
        }
        /// <summary>
        /// Hashes the bytes with SHA-256 and formats the 32-byte digest like the certificate hash
        /// strings, e.g. "0x3A, 0x0F, …".
        /// </summary>
        public string GetComputedHash(List<byte> Rawdata)
        {
            var sha256 = System.Security.Cryptography.SHA256.Create();
            string hashDecoded = "0x" + BitConverter.ToString(sha256.ComputeHash(Rawdata.ToArray())).ToUpper().Replace("-", ", 0x");
            return hashDecoded;
        }
        #endregion
    }
}
