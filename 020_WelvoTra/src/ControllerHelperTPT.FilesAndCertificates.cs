/*
 * Copies, clears and archives the application's capture and log files, and turns decoded
 * certificate chains into display models and rebuilt byte chains. CopyFilesRecursively and
 * DeleteFilesRecursively walk directory trees, and DeleteAllSignalFiles uses the latter to empty
 * the signal folder and then checks the result. UpdateDatatoFolder and UpdateFODTestDatatoFolder
 * each create a time-stamped folder under AppDataFolder plus "Report" and copy logs and captures
 * into it. Each then calls DeletePacketLogFile, so the packet log and temp JSON are removed only
 * after they have been copied. The certificate methods work on the chain produced by
 * Authcontroller.DecodeCertificateChainBytes, and GetComputedHash formats a SHA-256 digest in the
 * same "0x.., 0x.." style used for the certificate hash strings.
 */
using AppFrameWork;
using ElteNor;
using QiDataResultsModel;
using QiDataResultsModel.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace WelvoTra
{
    public partial class ControllerHelperTPT : IcontrollerHelper
    {
        /// <summary>
        /// This method copy all the content of one directory to the other.
        /// </summary>
        /// <param name="sourceDirectory"></param>
        /// <param name="destinationDirectory"></param>
        public void CopyFilesRecursively(string sourceDirectory, string destinationDirectory)
        {
            // Copies every file of the source tree into the matching place under the destination,
            // with one recursive call per subdirectory. An exception is logged and ends only the
            // current level, so files and subfolders not yet reached at that level are skipped. A
            // failing recursive call is caught inside itself, so its siblings are still copied.
            try
            {
                // Create the destination directory if it doesn't exist
                if (!Directory.Exists(destinationDirectory))
                {
                    // The destination is created even when the source does not exist, so a missing
                    // source leaves an empty folder rather than nothing.
                    Directory.CreateDirectory(destinationDirectory);
                }

                // Copy all files from the source directory to the destination directory
                if (Directory.Exists(sourceDirectory))
                {
                    // Only the top level is listed here; deeper files are reached through the
                    // recursive calls below.
                    string[] files = Directory.GetFiles(sourceDirectory);
                    if (files != null && files.Length > 0)
                    {
                        foreach (string file in files)
                        {
                            string fileName = Path.GetFileName(file);
                            string destinationFile = Path.Combine(destinationDirectory, fileName);
                            // Overwrite is on, so copying twice into the same destination replaces
                            // the earlier files instead of throwing.
                            File.Copy(file, destinationFile, true); // Set the third parameter to true to overwrite existing files
                        }
                    }

                    // Recursively copy files from subdirectories
                    string[] directories = Directory.GetDirectories(sourceDirectory);
                    if (directories != null && directories.Length > 0)
                    {
                        foreach (string directory in directories)
                        {
                            // Path.GetFileName on a directory path yields its last segment, so
                            // source\Sub maps to destination\Sub and the tree keeps its shape.
                            string directoryName = Path.GetFileName(directory);
                            string destinationSubdirectory = Path.Combine(destinationDirectory, directoryName);
                            CopyFilesRecursively(directory, destinationSubdirectory);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogExceptionDebug, MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// This method delete the content iof the passed directory folder.
        /// </summary>
        /// <param name="directory"></param>
        private void DeleteFilesRecursively(string directory)
        {
            // Removes files only, so every folder, including the passed one and its subfolders, is
            // left in place and empty. If a delete throws, the rest of this level is skipped and
            // logged, but the caller's loop continues with its next subfolder.
            try
            {
                // Delete all files in the current directory
                string[] files = Directory.GetFiles(directory);
                foreach (string file in files)
                {
                    File.Delete(file);
                }

                // Recursively delete files in subdirectories
                string[] directories = Directory.GetDirectories(directory);
                foreach (string dir in directories)
                {
                    // Files are deleted before recursing, so a failure in a subfolder cannot stop
                    // the files of this level from being removed.
                    DeleteFilesRecursively(dir);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogExceptionDebug, MethodBase.GetCurrentMethod().Name + $"Error deleting files in directory {directory}: {ex}");
               
            }
        }

        /// <summary>
        /// delete all signal files.
        /// </summary>
        /// <returns></returns>
        public bool DeleteAllSignalFiles()
        {
            // The returned flag is true when the folder ended up with no files, or when some
            // remained and the user confirmed the dialog. It stays false when the folder was
            // missing and had to be created, or when an exception was thrown.
            bool error = false;
            try
            {
                string signalDirectoryPath = FWAppObj.FWHost.DirSignalPath;

                if (Directory.Exists(signalDirectoryPath))
                {
                    // Leaves the signal folder and its subfolders in place and removes only the
                    // files in them.
                    DeleteFilesRecursively(signalDirectoryPath);

                    // The search spans all subdirectories because DeleteFilesRecursively keeps
                    // going after a failure in one branch, so leftovers can sit at any depth.
                    string[] remainingFiles = Directory.GetFiles(signalDirectoryPath, "*", SearchOption.AllDirectories);
                    if (remainingFiles != null && remainingFiles.Length > 0)
                    {
                        // Blocks on a modal message with only an OK button, so the method returns
                        // true once the user has been asked to remove the leftovers by hand.
                        DialogResult result = FWAppObj.FWHost.ShowMessage("Couldn't delete some files, delete it manaully and click Ok. \n " + signalDirectoryPath, FWAppObj.FWHost.AppDisplayName,
                             MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        if (result == DialogResult.OK)
                        {
                            error = true;
                        }
                    }
                    else
                        error = true;
                }
                else
                {
                    // A missing signal folder is created so later captures have a place to write,
                    // and the method then returns false.
                    Directory.CreateDirectory(signalDirectoryPath);
                }

               
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogExceptionDebug, MethodBase.GetCurrentMethod().Name + ex);
               
            }
            return error;
        }


        /// <summary>
        /// Update the data to data folder
        /// </summary>
        /// <param name="StrSaefileDir"></param>
        public void UpdateDatatoFolder(out String StrSaefileDir)
        {
            // Starts empty so callers see an empty path if anything below throws, because the
            // catch at the end swallows the exception.
            StrSaefileDir = "";
            try
            {
                // The folder name is appended directly to AppDataFolder without a separator, so
                // the result is a subfolder only if AppDataFolder ends with one.
                FWAppObj.FWHost.DirTempreport = FWAppObj.FWHost.AppDataFolder + "Report";
                // A blank config name is replaced so that every file name built from it below has
                // a non-empty prefix.
                if (QIHelper.LoadConfigJSON_FileName == "")
                    QIHelper.LoadConfigJSON_FileName = "SignalCapture";

                if (!Directory.Exists(FWAppObj.FWHost.DirTempreport))
                    Directory.CreateDirectory(FWAppObj.FWHost.DirTempreport);

                // Gives a folder such as Report\EM_SignalCapture_ followed by the date and time in
                // ddMMyy_HHmmss form; two calls within the same second map to the same folder.
                string destfilename = FWAppObj.FWHost.DirTempreport + "\\EM_" + QIHelper.LoadConfigJSON_FileName + "_" + StaticHelpers.GetCurrentDateAndTime("ddMMyy_HHmmss");

                if (!Directory.Exists(destfilename))
                    Directory.CreateDirectory(destfilename);

                //Copy packetData.log 
                string pktfilepath = FWAppObj.FWHost.AppDataFolder + "\\LogFiles\\packetData.log";
                string destPktfilePath = destfilename + "\\" + QIHelper.LoadConfigJSON_FileName + ".log";
                // File.Copy without the overwrite flag throws if the target already exists. That
                // jumps to the catch and skips every later copy, the log cleanup and the
                // IsReportSave reset.
                if (File.Exists(pktfilepath))
                    File.Copy(pktfilepath, destPktfilePath);

                //Copy signal file Trace file
                DirectoryInfo SignalDir = new DirectoryInfo(FWAppObj.FWHost.DirSignalPath);
                string strsignalData = "QiSignalCapture";

                FileInfo[] fileinfoArr = SignalDir.GetFiles();
                int incfile = 0;
                // Keeps files whose name contains QiSignalCapture, or whose lower-cased extension
                // contains csv or bin. Only the top level of the signal folder is read.
                IEnumerable<FileInfo> filterlist = from f in fileinfoArr
                where (f.Name.Contains(strsignalData) || (f.Extension.ToLower().Contains("csv"))
                || (f.Extension.ToLower().Contains("bin")))
                select f;
                foreach (FileInfo tr in filterlist)
                {
                    // The counter keeps the copied names distinct: with the config name
                    // SignalCapture, the third matched file a.csv becomes
                    // SignalCapture_Capture2_a.csv. The counter rises for every matched file, so a
                    // file that vanished before copying leaves a gap in the numbering.
                    string destTrfilePath = destfilename + "\\" + QIHelper.LoadConfigJSON_FileName + "_Capture" + incfile + "_" + tr.Name;
                    if (File.Exists(tr.FullName))
                        File.Copy(tr.FullName, destTrfilePath);
                    incfile++;
                }

                //Copy json file
                pktfilepath = FWAppObj.FWHost.AppDataFolder + "\\LogFiles\\TempFile.json";
                destPktfilePath = destfilename + "\\" + QIHelper.LoadConfigJSON_FileName + ".json";
                if (File.Exists(pktfilepath))
                    File.Copy(pktfilepath, destPktfilePath);

                // The debug log is copied under a fixed name, DebugLogger.log, whatever its source
                // file is called.
                string debugFilePath = FWAppObj.FWHost.DirDebugFilePath;
                string destDebugfilePath = destfilename + "\\" + "DebugLogger.log";
                if (File.Exists(debugFilePath))
                    File.Copy(debugFilePath, destDebugfilePath); 

                //Delete packetData.log 
                DeletePacketLogFile();

                if (destfilename != "")
                    StrSaefileDir = destfilename;
                else
                    StrSaefileDir = "File location not found";

                // Cleared only on the success path; an exception leaves the flag as it was.
                CommonHelper.IsReportSave = false;
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Copy all the data and save to data folder
        /// </summary>
        /// <param name="imgFile"></param>
        /// <param name="testID"></param>
        public bool UpdateFODTestDatatoFolder(string imgFile,string testID)
        {
            // Set to true as soon as the trace file is found, so the method reports a capture even
            // if a later copy or the image save throws and is swallowed.
            bool iscaputure = false;
            try
            {                 
                string pktfilepath = FWAppObj.FWHost.AppDataFolder + "\\SignalFiles\\FODtestCaseManualExecution.grltrace";
                if (File.Exists(pktfilepath)) // check wether FODtestCase file file exist in the directory.
                {
                    iscaputure = true;
                    FWAppObj.FWHost.DirTempreport = FWAppObj.FWHost.AppDataFolder + "Report"; // Report directory path

                    if (!Directory.Exists(FWAppObj.FWHost.DirTempreport)) // check wether the report directory exists.
                        Directory.CreateDirectory(FWAppObj.FWHost.DirTempreport); // If not exist then create directory

                    // testID and the timestamp are joined with no separator, so the folder name is
                    // FOD_, then the test ID, then the ddMMyy_HHmmss text.
                    string destfilename = FWAppObj.FWHost.DirTempreport + "\\FOD_"+ testID + StaticHelpers.GetCurrentDateAndTime("ddMMyy_HHmmss"); // Data/Report folder report with date and time

                    if (!Directory.Exists(destfilename)) // check wether the destination directory exists.
                        Directory.CreateDirectory(destfilename); // If not exist then create directory

                    string destPktfilePath = destfilename + "\\" + testID + "_Capture.grltrace"; // Capture Trace file(.grltrace) full path name
                    // Overwrite is off, so a second run within the same second throws here and
                    // skips the rest, including the log cleanup.
                    File.Copy(pktfilepath, destPktfilePath); // copy the trace file from signal arget folder to report folder

                    string debugFilePath = destfilename + "\\" + "FOD_debuglogger.log"; // destination debuglogger.log file path

                    // The debug log is optional; a missing file is skipped and the report folder
                    // is still built.
                    if (File.Exists(FWAppObj.FWHost.DirDebugFilePath)) // check wether debuglogger file exist in the application data directory.
                        File.Copy(FWAppObj.FWHost.DirDebugFilePath, debugFilePath); // If exist then copy to report folder.

                    string strpktFileloc = FWAppObj.FWHost.AppDataFolder + "LogFiles\\packetData.log"; // source packetData.log file path
                    string strpktFileDest = destfilename + "\\" + "FODTestData.log"; //Destination packetData.log file path
                    if (File.Exists(strpktFileloc)) // check wether packetData.log file exist in the directory.
                        File.Copy(strpktFileloc, strpktFileDest); // // If exist then copy to report folder.

                    // A null imgFile passes this test, and Convert.FromBase64String then throws
                    // ArgumentNullException. The catch swallows it after the trace and logs have
                    // already been copied.
                    if(imgFile != "")
                    {
                        byte[] imageBytes = Convert.FromBase64String(imgFile); // Convert base64 string to byte array
                        System.Drawing.Image image; // Convert byte array to an image
                        using (MemoryStream ms = new MemoryStream(imageBytes))
                        {
                            image = System.Drawing.Image.FromStream(ms);
                        }
                        // The image file name is the test ID followed directly by
                        // FODTestConfiguration.png, in the same folder as the trace.
                        image.Save(destfilename + "\\" + testID + "FODTestConfiguration.png"); // Configuration image saved to report folder.
                    }
                    // Deletes packetData.log and TempFile.json once their copies are in the report
                    // folder; it is reached only when every step above succeeded.
                    DeletePacketLogFile(); // Delete all the log files since report folder created.               
                }               
            }
            catch (Exception)
            {
            }
            return iscaputure;
        }

        /// <summary>
        /// Deletes packetData.log and TempFile.json under LogFiles when they are present, and
        /// ignores any error. The body contains no await, so it runs to completion before
        /// returning, and callers' later steps already see the files gone.
        /// </summary>
        public async void DeletePacketLogFile()
        {
            try
            {
                string strpktFileloc = FWAppObj.FWHost.AppDataFolder + "\\LogFiles\\packetData.log"; //Packet log file path
                if (File.Exists(strpktFileloc)) // delete packetData.log
                    File.Delete(strpktFileloc); // Packet log file delete

                string jsonFileLoc = FWAppObj.FWHost.AppDataFolder + "\\LogFiles\\TempFile.json";
                if (File.Exists(jsonFileLoc)) // delete TempFile.json
                    File.Delete(jsonFileLoc);  // temp file delete


            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds the display model for the manufacturer certificate from a decoded chain. When raw
        /// bytes are present, each field is looked up by its decoded name with Find, which yields
        /// the first match. Otherwise only RawBytes is set, carrying a fixed error message, and
        /// every other property keeps its default.
        /// </summary>
        public ManufacturerCertificate GetManufaturereCertificate(CertificateChainObject certificateChain)
        {
            ManufacturerCertificate certificateModel = new ManufacturerCertificate();
            if (certificateChain.ManufacturerCertificate.m_RawData.Count > 0)
            {
                CertificateField rawBytes = new CertificateField();
                // Raw bytes become space-separated hex, so 0x30, 0x82 gives "30 82". The decoder's
                // error message is kept alongside them even when decoding produced bytes.
                rawBytes.Value = BitConverter.ToString(certificateChain.ManufacturerCertificate.m_RawData.ToArray(), 0).Replace("-", " ");
                rawBytes.ErrorMessage = certificateChain.ManufacturerCertificate.ErrorMessage;
                certificateModel.RawBytes = rawBytes;
                // The hash is written as a list, so bytes 0xAB, 0x01 give "0xAB, 0x01"; an empty
                // hash list gives just "0x".
                certificateModel.ManufacturerCertificateHashBytes = "0x" + BitConverter.ToString(certificateChain.ManufacturerCertificate.m_HashData.ToArray()).Replace("-", ", 0x");
                certificateModel.Version = new CertificateField(certificateChain.ManufacturerCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.Version));
                certificateModel.SerialNumber = new CertificateField(certificateChain.ManufacturerCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.serialNumber));
                certificateModel.Signature = new CertificateField(certificateChain.ManufacturerCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.signature));
                certificateModel.Issuer = new CertificateField(certificateChain.ManufacturerCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.issuer));
                certificateModel.ValidityNotBefore = new CertificateField(certificateChain.ManufacturerCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.validity_notBefore));
                certificateModel.ValidityNotAfter = new CertificateField(certificateChain.ManufacturerCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.validity_notAfter));
                certificateModel.Subject = new CertificateField(certificateChain.ManufacturerCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.subject));
                certificateModel.SubjectPublicKeyInfoAlgorithm = new CertificateField(certificateChain.ManufacturerCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.subjectPublic_KeyInfo_algorithm));
                certificateModel.SubjectPublicKeyInfoAlgorithm1 = new CertificateField(certificateChain.ManufacturerCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.subjectPublic_KeyInfo_algorithm1));
                certificateModel.SubjectPublicKeyInfoSubjectPublicKey = new CertificateField(certificateChain.ManufacturerCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.subjectPublic_KeyInfo_subject_PublicKey));
                // The manufacturer model splits extension 1 into separate cA and path length
                // constraint fields and also has a second extension. GetProductCertificate maps
                // extension 1 to a single extnValue field and has no second extension.
                certificateModel.Extensions1 = new CertificateField(certificateChain.ManufacturerCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.Extension_1));
                certificateModel.Extensions1Critical = new CertificateField(certificateChain.ManufacturerCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.Extensions_1_critical));
                certificateModel.Extensions1ExtnValueCA = new CertificateField(certificateChain.ManufacturerCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.Extensions_1_extnValue_cA));
                certificateModel.Extensions1ExtnValuePathLenConstraint = new CertificateField(certificateChain.ManufacturerCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.Extensions_1_extnValue_path_LenConstraint));
                certificateModel.Extensions2 = new CertificateField(certificateChain.ManufacturerCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.Extension_2));
                certificateModel.Extensions2Critical = new CertificateField(certificateChain.ManufacturerCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.Extensions_2_critical));
                certificateModel.Extensions2ExtnValue = new CertificateField(certificateChain.ManufacturerCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.Extensions_2_extnValue));
                certificateModel.SignatureAlgorithm = new CertificateField(certificateChain.ManufacturerCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.signature_algorithm));
                certificateModel.SignatureValue = new CertificateField(certificateChain.ManufacturerCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.signature_Value));
            }
            else
            {
                CertificateField rawBytes = new CertificateField();
                rawBytes.ErrorMessage = "Failed to decode ManufacturerCertificate";
                certificateModel.RawBytes = rawBytes;
            }
            return certificateModel;
        }

        /// <summary>
        /// Mirrors GetManufaturereCertificate for the product certificate, with three subject
        /// attribute fields in place of a single subject and only one extension group. An empty raw
        /// byte list gives a model that holds only the error text.
        /// </summary>
        public ProductCertificate GetProductCertificate(CertificateChainObject certificateChain)
        {
            ProductCertificate certificateModel = new ProductCertificate();
            if (certificateChain.ProductCertificate.m_RawData.Count > 0)
            {
                CertificateField rawBytes = new CertificateField();
                rawBytes.Value = BitConverter.ToString(certificateChain.ProductCertificate.m_RawData.ToArray(), 0).Replace("-", " ");
                rawBytes.ErrorMessage = certificateChain.ProductCertificate.ErrorMessage;
                certificateModel.RawBytes = rawBytes;
                // Uses the same "0xAB, 0x01" style that GetComputedHash returns.
                certificateModel.ProductCertificateHashBytes = "0x" + BitConverter.ToString(certificateChain.ProductCertificate.m_HashData.ToArray()).Replace("-", ", 0x");
                certificateModel.Version = new CertificateField(certificateChain.ProductCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.Version));
                certificateModel.SerialNumber = new CertificateField(certificateChain.ProductCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.serialNumber));
                certificateModel.Signature = new CertificateField(certificateChain.ProductCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.signature));
                certificateModel.Issuer = new CertificateField(certificateChain.ProductCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.issuer));
                certificateModel.ValidityNotBefore = new CertificateField(certificateChain.ProductCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.validity_notBefore));
                certificateModel.ValidityNotAfter = new CertificateField(certificateChain.ProductCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.validity_notAfter));
                certificateModel.SubjectAttribute1 = new CertificateField(certificateChain.ProductCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.subject_attribute1));
                certificateModel.SubjectAttribute2 = new CertificateField(certificateChain.ProductCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.subject_attribute2));
                certificateModel.SubjectAttribute3 = new CertificateField(certificateChain.ProductCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.subject_attribute3));
                certificateModel.SubjectPublicKeyInfoAlgorithm = new CertificateField(certificateChain.ProductCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.subjectPublic_KeyInfo_algorithm));
                certificateModel.SubjectPublicKeyInfoAlgorithm1 = new CertificateField(certificateChain.ProductCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.subjectPublic_KeyInfo_algorithm1));
                certificateModel.SubjectPublicKeyInfoSubjectPublicKey = new CertificateField(certificateChain.ProductCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.subjectPublic_KeyInfo_subject_PublicKey));
                certificateModel.Extensions1 = new CertificateField(certificateChain.ProductCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.Extension_1));
                certificateModel.Extensions1Critical = new CertificateField(certificateChain.ProductCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.Extensions_1_critical));
                certificateModel.Extensions1ExtnValue = new CertificateField(certificateChain.ProductCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.Extensions_1_extnValue));
                certificateModel.SignatureAlgorithm = new CertificateField(certificateChain.ProductCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.signature_algorithm));
                certificateModel.SignatureValue = new CertificateField(certificateChain.ProductCertificate.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.signature_Value));
            }
            else
            {
                CertificateField rawBytes = new CertificateField();
                rawBytes.ErrorMessage = "Failed to decode ProductCertificate";
                certificateModel.RawBytes = rawBytes;
            }
            return certificateModel;
        }

        /// <summary>
        /// This method  get the Certificate Chain bytes of given Auth Certificate.
        /// </summary>
        /// <param name="certificate"></param>
        /// <returns></returns>
        public CertRawData GetCertificateChainbytes(AuthCertificate certificate)
        {
            // Re-encodes an auth certificate's chain. The stored string is parsed to bytes and
            // decoded, the manufacturer and product parts are taken from
            // GetUpdatedManufacturereBytes and GetUpdatedProductBytes, and the result is framed
            // with a two-byte length. ErrorCert is set only when something throws; a decode error
            // instead yields CertBytes built from an empty byte list.
            CertRawData certRawData = new CertRawData();
            try
            {
                List<byte> rawBytes = new List<byte>();
                List<byte> certificatebytes = GetbytesFromString(certificate.CertificateChainRawbytes);
                CertificateChainObject certificateChain = Authcontroller.DecodeCertificateChainBytes(certificatebytes);
                // Any non-empty Error from the decoder skips the rebuild, so rawBytes stays empty.
                if (certificateChain.Error == "")
                {
                    List<byte> ManufacturerCertificatebytes = GetUpdatedManufacturereBytes(certificateChain.ManufacturerCertificate, certificate);
                    List<byte> ProductCertificatebytes = GetUpdatedProductBytes(certificateChain.ProductCertificate, certificate);
                    
                    // The length counts its own two bytes. For example, a 32-byte root hash, 300
                    // manufacturer bytes and 250 product bytes give 584.
                    int totLength = certificateChain.RootCertificateHash.Count + ManufacturerCertificatebytes.Count+ ProductCertificatebytes.Count + 2; // Add 2 bytes for Length Field
                    // The length is written big-endian: 584 is 0x0248, written as 0x02 then 0x48.
                    // Only the low 16 bits are kept, so a total above 65535 wraps.
                    rawBytes.Add((byte)((totLength >> 8) & 0xFF)); // Mask of 16 bit to get upper 8 bit
                    rawBytes.Add((byte)(totLength & 0xFF)); // Mask of 16 bit to get lower 8 bit

                    // After the length, the order is fixed: root hash, then manufacturer bytes,
                    // then product bytes.
                    rawBytes.AddRange(certificateChain.RootCertificateHash); // Add RootCertificate Bytes
                    rawBytes.AddRange(ManufacturerCertificatebytes); // Add ManufacturerCertificate Bytes
                    rawBytes.AddRange(ProductCertificatebytes); // Add ProductCertificate Bytes
                }

                // Converts the framed bytes back to the string form that CertRawData carries.
                certRawData.CertBytes = StaticHelpers.GetStringFromBytes(rawBytes);
            }
            catch (Exception)
            {
                certRawData.ErrorCert = true;
            }

            return certRawData;
        }

        /// <summary>
        /// This method Get the computer hash of passed bytes.
        /// </summary>
        /// <param name="Rawdata"></param>
        /// <returns></returns>
        public string GetComputedHash(List<byte> Rawdata)
        {
            // Hashes the whole list and formats the 32-byte digest like the certificate hash
            // strings, in uppercase hex, e.g. "0xAB, 0x01, ..." for a digest starting with those
            // bytes.
            SHA256 sha256 = SHA256.Create();
            return "0x" + BitConverter.ToString(sha256.ComputeHash(Rawdata.ToArray())).Replace("-", ", 0x");
        }

    }
}
