/*
 * Reads a saved project (.gproj) backup and applies it to the running application.
 * SegregateToJarray_andDeserialize parses the JSON text and fills one TestExecutedDataBackup, one
 * section at a time, through helpers that each catch their own errors and put a default in place
 * of a bad section. Other private helpers then adjust that backup for the host: ESDF flags, the
 * DUT profile and app mode on TPT hosts, and version warnings.
 * UpdateProjectConfigurationFromBackUp copies the result into AppController.projectConfiguration,
 * but only while IsProjFileloaded is true; LoadGProj clears that flag at the start of every upload
 * and sets it just before PostTestBackupData. The rest lists report folders, keeps the last five
 * upload-history paths and builds the timestamped report folder path.
 */
using QiDataResultsModel.Models;
using QiDataResultsModel.UIModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using AppFrameWork;
using MOIConfiguration = AppFrameWork.MOIConfiguration;
using Newtonsoft.Json;
using static AppFrameWork.MOIConfiguration.ProjectConfiguration;
using System.Windows.Forms;
using static AppFrameWork.MOIConfiguration.HelperMethods;
using System.Security.Cryptography;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.ToolTip;
using LordeLix;



using Newtonsoft.Json.Linq;



namespace QiDataResultsModel
{
    public partial class CommonHelper
    {

        /// <summary>
        /// Marks the backup's ESDF as not valid and passes the backup's app mode and DUT profile to
        /// both out parameters and to shared state. The DUT profile goes to one of two helper
        /// fields chosen by the host mode. A C3_TPT or MPP_TPT host writes
        /// ElteNor.QIHelper._dutProfileTPT. Any other host, BPP for example, writes
        /// LordeLix.QIHelper._dutProfile.
        /// </summary>
        private static void UpdateValidESDFOrNot(TestExecutedDataBackup retValue, out QIAppMode bkpAppMode, out DutProfile bkpDutProfile)
        {
            MOIConfiguration.ESDFModel eSDFModel;
            eSDFModel = retValue.testBkpProjectConfiguration.EsdfConfigurationModel;
            // The flag is cleared on the model read from the backup, which is then handed back
            // through SetEsdfConfig, so the backup's configuration holds the cleared flag.
            eSDFModel.isValidEsdf = false;
            retValue.testBkpProjectConfiguration.SetEsdfConfig(eSDFModel);

            // PutProjectFolder reads DecodedAppmode later to name the report folder, so this
            // assignment decides that folder's app-mode part.
            DecodeHelper.DecodedAppmode = retValue.testBkpAppMode;
            bkpAppMode = retValue.testBkpAppMode;
            // The DUT profile is the value stored under the CoilDeviceType ESDF element. It is
            // read after SetEsdfConfig, from the same configuration.
            bkpDutProfile = retValue.testBkpProjectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<DutProfile>(ESDFElement.CoilDeviceType);
            if ((FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode == AppModule.MPP_TPT))
            {
                ElteNor.QIHelper._dutProfileTPT = bkpDutProfile;
            }
            else
            {
                LordeLix.QIHelper._dutProfile = bkpDutProfile;
            }
        }
        /// <summary>
        /// Chooses one warning text from the host mode and the file's versions, testing the cases
        /// in order. A BPP host loading a backup whose app-mode string is "2.0.1" always gets the
        /// first text, whatever gproj_version is. Otherwise gproj_version 1.1 or lower gets the "no
        /// ESDF data" text, and 1.5 falls in the 1.2 to below 2.0 band and gets the view-only text.
        /// </summary>
        private static void ShowPopup(TestExecutedDataBackup retValue)
        {
            string message = "";

            if (FWAppObj.FWHost.AppMode == AppModule.BPP && retValue.testBkpAppModeString== "2.0.1")
                message = "The uploaded project is not supported by this software version. Please upload data generated with the latest version. Click 'OK' to proceed.";
            else if(retValue.gproj_version <= 1.1)
                message = "The uploaded project does not include ESDF data. You can continue in view-only mode, but test cases cannot be executed. Click 'OK' to proceed.";
            else if(retValue.gproj_version >= 1.2 && retValue.gproj_version < 2.0)
                message = "The uploaded project is not supported by this software version. Please upload data generated with the latest version. You may continue in view-only mode, but test cases cannot be executed. Click 'OK' to proceed.";
            FWAppObj.FWHost.ShowMessage(message, "Unsupported .gproj File Version", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Applies only to files at gproj_version 2.0 or above. Those are warned when their MPP TPT
        /// sub-version is below 0.3. For example, 2.0 with an MPP TPT sub-version of 0.2 shows the
        /// warning, while 1.5 shows nothing here. A file whose property block failed to parse falls
        /// back to 1.0 and 0.0, so it never reaches this check.
        /// </summary>
        private static void MPPTPTPopUpMessage(TestExecutedDataBackup retValue)
        {
            string message = "";
            if (retValue.gproj_version >= 2.0)
            {
                if (retValue.gproj_version_MPPTPT < 0.3)
                {
                    message = "The uploaded project is not supported by this software version. Please upload data generated with the latest version. You may continue in view-only mode, but test cases cannot be executed. Click 'OK' to proceed.";
                    FWAppObj.FWHost.ShowMessage(message, "Unsupported .gproj File Version", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }


        /// <summary>
        /// Same rule as MPPTPTPopUpMessage, but with the BPP/EPP TPT sub-version and a threshold of
        /// 0.5. For example, 2.1 with 0.4 warns and 2.1 with 0.5 does not.
        /// </summary>
        private static void BPPEPPTPTPopUpMessage(TestExecutedDataBackup retValue)
        {
            string message = "";
            if (retValue.gproj_version >= 2.0)
            {
                if (retValue.gproj_version_BPPEPPTPT < 0.5)
                {
                    message = "The uploaded project is not supported by this software version. Please upload data generated with the latest version. You may continue in view-only mode, but test cases cannot be executed. Click 'OK' to proceed.";
                    FWAppObj.FWHost.ShowMessage(message, "Unsupported .gproj File Version", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            
        }


        /// <summary>
        /// Sets the backup's projectAppMode to the name of the backup's appModule. A C3_TPT or
        /// MPP_TPT host in Qi specification mode stores EPP instead. For example, an appModule of
        /// MPP_TPT loaded on an MPP_TPT host with isQiSpecificationMode true ends up as "EPP".
        /// </summary>
        private static void UpdateAppModeForC3TPT(TestExecutedDataBackup retValue)
        {
            MOIConfiguration.ProjectConfiguration projectConfigurationModel;
            projectConfigurationModel = retValue.testBkpProjectConfiguration.ProjectConfigurationModel;
            projectConfigurationModel.projectAppMode = retValue.appModule.ToString();
            if ((FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode == AppModule.MPP_TPT) && FWAppObj.FWHost.isQiSpecificationMode)
            {
                projectConfigurationModel.projectAppMode = AppModule.EPP.ToString();
            }
            // Writes the edited model back so the backup's configuration holds the new
            // projectAppMode.
            retValue.testBkpProjectConfiguration.SetProjectConfig(projectConfigurationModel);
        }

        /// <summary>
        /// Runs only on C3_TPT or MPP_TPT hosts. Any exception is only logged. In that case the
        /// dictionary may already have been changed while the element list and the SetEsdfConfig
        /// call were skipped.
        /// </summary>
        private static void UpdateESDFForC3TPT(TestExecutedDataBackup retValue)
        {
            try
            {
                // On a TPT host the saved PerturbationValmedex entry becomes TPTPerturbation. Its
                // value is kept and the old key is removed from both the dictionary and the
                // element list, so only one entry remains.
                if ((FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode == AppModule.MPP_TPT))
                {
                    MOIConfiguration.ESDFModel eSDFModel = retValue.testBkpProjectConfiguration.EsdfConfigurationModel;
                    if (eSDFModel.AllESDFFields.ContainsKey(ESDFElement.PerturbationValmedex))
                    {
                        // The old value is read as a bool, with the PerturbationValmedex combo-box
                        // entries passed along with the key. It is read before the key is removed
                        // below.
                        bool TPTPerturbation = eSDFModel.TryExtractEsdfValue<bool>(ESDFElement.PerturbationValmedex, ESDFComboBoxEntries.PerturbationValmedex);

                        // The indexer adds TPTPerturbation, or overwrites it if the backup already
                        // had that key.
                        eSDFModel.AllESDFFields[ESDFElement.TPTPerturbation] = TPTPerturbation;
                        eSDFModel.AllESDFFields.Remove(ESDFElement.PerturbationValmedex);
                        // Elements are matched by the text of the enum name. Both sides are turned
                        // into strings, so a Field stored as the name "PerturbationValmedex"
                        // matches.
                        var indexHavingPerturbationValmedex = eSDFModel.Esdf_Elements.FindIndex(x => (x.Field).ToString() == (ESDFElement.PerturbationValmedex + "").ToString());
                        // FindIndex gives -1 when the list has no such element. The dictionary has
                        // already been renamed either way, so only the list update is skipped.
                        if (indexHavingPerturbationValmedex != -1)
                        {
                            eSDFModel.Esdf_Elements[indexHavingPerturbationValmedex].Field = ESDFElement.TPTPerturbation.ToString();
                            eSDFModel.Esdf_Elements[indexHavingPerturbationValmedex].Value = TPTPerturbation;
                        }
                        
                        // Written back only when the old key was present; otherwise the backup is
                        // left untouched.
                        retValue.testBkpProjectConfiguration.SetEsdfConfig(eSDFModel);
                    }

                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        /// <summary>
        /// Restores the project configuration from the uploaded backup.
        /// </summary>
        public static void UpdateProjectConfigurationFromBackUp(TestExecutedDataBackup retValue)
        {
            try
            {
                // Nothing is applied unless a load has set IsProjFileloaded. LoadGProj sets it to
                // false at the start of each upload and to true just before PostTestBackupData.
                if (IsProjFileloaded)
                {
                    // Valmedex entries that are inactive by default on this tester are dropped from
                    // the backup before it is applied. An empty or missing valmedex dictionary is
                    // applied as it is.
                    var inactiveNotals = AppController.projectConfiguration.TesterConfigurationModel?.GetValmedexDefaultInitialization("InActive");
                    var valmedexDict = retValue.testBkpProjectConfiguration.TesterConfigurationModel.valmedex;
                    if (valmedexDict != null && valmedexDict.Count > 0 && inactiveNotals != null)
                    {
                        // Keeps only the backup keys that are absent from the tester's inactive
                        // set. For example, a backup with keys A, B and C and an inactive set
                        // holding B gives A and C.
                        retValue.testBkpProjectConfiguration.TesterConfigurationModel.valmedex = valmedexDict
            .Where(kvp => !inactiveNotals.ContainsKey(kvp.Key))
            .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
                    }
                    // The sections are applied in this order: project, ESDF, tester, report, then
                    // the signed ESDF path. An exception stops the remaining setters and is only
                    // logged, which can leave the live configuration partly replaced.
                    AppController.projectConfiguration.SetProjectConfig(retValue.testBkpProjectConfiguration.ProjectConfigurationModel);

                    AppController.projectConfiguration.SetEsdfConfig(retValue.testBkpProjectConfiguration.EsdfConfigurationModel);
                                   
                    AppController.projectConfiguration.SetTesterConfig(retValue.testBkpProjectConfiguration.TesterConfigurationModel);
                    AppController.projectConfiguration.SetReportConfig(retValue.testBkpProjectConfiguration.ReportConfigurationModel);
                    AppController.projectConfiguration.SetSignedESDFFilePath(retValue.testBkpProjectConfiguration.SignedESDFFilePath);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }
        /// <summary>
        /// Builds a TestExecutedDataBackup from the raw JSON text. Each Update*_ProjFile helper
        /// catches its own failure and leaves a default for its section, so one bad section does
        /// not lose the others.
        /// </summary>
        private static TestExecutedDataBackup SegregateToJarray_andDeserialize(string stream)
        {
            var retVal = new TestExecutedDataBackup();
            // Parsing happens outside the try, so text that is not a JSON object throws to the
            // caller, not into the debug log.
            JObject jaRR = JObject.Parse(stream);
            bool ErrorCaught = false;
            try
            {
                UpdateCoilOptData_ProjFile(retVal, jaRR);
                UpdateCoilList_ProjFile(retVal, jaRR);
                UpdateProjFilePropertyValues(retVal, jaRR);
                UpdateTestBkupdutcap_ProjFile(retVal, jaRR);
                UpdateTestResultsfromProjFile(retVal, jaRR);
                UpdateQiCOnfig_ProjFile(retVal, jaRR);
                UpdateProjectCfgFile(retVal, jaRR);


            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            finally
            {
                if (ErrorCaught)
                    UpdateTestResultsfromProjFile(retVal, jaRR);
            }
            return retVal;
        }





        /// <summary>
        /// A missing "testBkpQiconfig" key makes the indexer return null, and the ToObject call
        /// then throws; the catch and finally put an empty QIConfiguration in its place. A JSON
        /// null value converts to null and takes the else branch, which gives the same default.
        /// </summary>
        private static void UpdateQiCOnfig_ProjFile(TestExecutedDataBackup retVal, JObject jaRR)
        {
            bool ErrorCaught = false;


            try
            {


                QIConfiguration tmp1 = jaRR["testBkpQiconfig"].ToObject<QIConfiguration>();
                if (tmp1 != null)
                    retVal.testBkpQiconfig = tmp1;
                else
                    retVal.testBkpQiconfig = new QIConfiguration();
            }
            catch (Exception ex)
            {
                ErrorCaught = true;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            finally
            {
                if (ErrorCaught)
                    retVal.testBkpQiconfig = new QIConfiguration();
            }
        }


        /// <summary>
        /// Reads the project, ESDF, tester and report configuration block. A missing, null or
        /// unreadable block is replaced by CompleteProjectConfiguration.GetInstance(true).
        /// </summary>
        private static void UpdateProjectCfgFile(TestExecutedDataBackup retVal, JObject jaRR)
        {
            bool ErrorCaught = false;


            try
            {


                MOIConfiguration.CompleteProjectConfiguration tmp1 = jaRR["testBkpProjectConfiguration"].ToObject<MOIConfiguration.CompleteProjectConfiguration>();
                if (tmp1 != null)
                    retVal.testBkpProjectConfiguration = tmp1;
                else
                    retVal.testBkpProjectConfiguration = MOIConfiguration.CompleteProjectConfiguration.GetInstance(true);
            }
            catch (Exception ex)
            {
                ErrorCaught = true;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            finally
            {
                if (ErrorCaught)
                    retVal.testBkpProjectConfiguration = MOIConfiguration.CompleteProjectConfiguration.GetInstance(true);
            }
        }
        /// <summary>
        /// Reads the saved DUT capability block. A null or failed read leaves a new GetDutCap in
        /// its place.
        /// </summary>
        private static void UpdateTestBkupdutcap_ProjFile(TestExecutedDataBackup retVal, JObject jaRR)
        {
            bool ErrorCaught = false;


            try
            {


                GetDutCap tmp1 = jaRR["testBkpDutCap"].ToObject<GetDutCap>();
                if (tmp1 != null)
                    retVal.testBkpDutCap = tmp1;
                else
                    retVal.testBkpDutCap = new GetDutCap();
            }
            catch (Exception ex)
            {
                ErrorCaught = true;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            finally
            {
                if (ErrorCaught)
                    retVal.testBkpDutCap = new GetDutCap();
            }
        }
        /// <summary>
        /// Reads the coil name list. A missing key or one that cannot be converted ends in an empty
        /// list through the finally block.
        /// </summary>
        private static void UpdateCoilList_ProjFile(TestExecutedDataBackup retVal, JObject jaRR)
        {
            bool ErrorCaught = false;


            try
            {

                List<string> tmpCoilslist = new List<string>();
                tmpCoilslist = jaRR["Coils"].ToObject<List<string>>();
                retVal.Coils = tmpCoilslist;
            }
            catch (Exception ex)
            {
                ErrorCaught = true;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            finally
            {
                if (ErrorCaught)
                    retVal.Coils = new List<string>();
            }
        }
        /// <summary>
        /// Accepts "CoilOptData" only as a JSON array. A missing key or any other token type gives
        /// an empty list. Items that convert to null are skipped. An item that is not a JSON object
        /// fails the JObject cast in the foreach, and the finally then drops the whole list for an
        /// empty one.
        /// </summary>
        private static void UpdateCoilOptData_ProjFile(TestExecutedDataBackup retVal, JObject jaRR)
        {
            List<MOIConfiguration.CoilOptimumModel> CoilOptData = new List<MOIConfiguration.CoilOptimumModel>();
            bool ErrorCaught = false;
            try
            {

                if (jaRR["CoilOptData"] is JArray jarr1)
                {
                    foreach (JObject jzitem in jarr1)
                    {
                        var tmp1 = jzitem.ToObject<MOIConfiguration.CoilOptimumModel>();
                        if (tmp1 != null)
                            CoilOptData.Add(tmp1);
                    }
                    retVal.CoilOptData = CoilOptData;
                }
                else
                    retVal.CoilOptData = new List<MOIConfiguration.CoilOptimumModel>();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(ex));
                ErrorCaught = true;
            }
            finally
            {
                if (ErrorCaught)
                    retVal.CoilOptData = new List<MOIConfiguration.CoilOptimumModel>();
            }

        }

        /// <summary>
        /// All nine values are read together: if any key is missing or has the wrong type, every
        /// one of them is reset, not just the bad one. The reset gproj_version of 1.0 counts as 1.1
        /// or lower, so ShowPopup gives that backup the "no ESDF data" text.
        /// </summary>
        private static void UpdateProjFilePropertyValues(TestExecutedDataBackup retVal, JObject jaRR)
        {
            bool ErrorCaught = false;


            try
            {

                retVal.appModule = jaRR["appModule"].ToObject<AppModule>();
                retVal.gproj_version = jaRR["gproj_version"].ToObject<Double>();
                retVal.gproj_version_MPPTPT = jaRR["gproj_version_MPPTPT"].ToObject<Double>();
                retVal.gproj_version_BPPEPPTPT = jaRR["gproj_version_BPPEPPTPT"].ToObject<Double>();
                retVal.repCount = jaRR["repCount"].ToObject<int>();
                retVal.runCount = jaRR["runCount"].ToObject<int>();
                retVal.testBkpAppMode = jaRR["testBkpAppMode"].ToObject<QIAppMode>();
                retVal.testBkpAppModeString = jaRR["testBkpAppModeString"].ToObject<string>();
                retVal.testBkpfilePath = jaRR["testBkpfilePath"].ToObject<string>();
            }
            catch (Exception ex)
            {
                ErrorCaught = true;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            finally
            {
                if (ErrorCaught)
                {
                    retVal.appModule = AppModule.NotDefined;
                    retVal.gproj_version = 1.0;
                    retVal.gproj_version_MPPTPT = 0.0;
                    retVal.gproj_version_BPPEPPTPT = 0.0;
                    retVal.repCount = 0;
                    retVal.runCount = 0;
                    retVal.testBkpAppMode = QIAppMode.NONE;
                    retVal.testBkpAppModeString = "";
                    retVal.testBkpfilePath = "";
                }
            }

        }
        #region METHODS_TO_GET_FOLDER_STRUCTURE
        /// <summary>
        /// Builds the report tree for a folder recursively. The root name is the part of the path
        /// after its last backslash. Subfolders are visited newest first, by creation time. A
        /// subfolder is entered only when precheckGProj finds a .gproj directly inside it, and its
        /// node is kept only when it lists files or has child nodes. Exceptions are swallowed, and
        /// whatever was built up to that point is returned. level is incremented and passed down
        /// but used nowhere else here.
        /// </summary>
        public static JsonReportViewer allGprojects(string mainPath, int level = 0)
        {
            JsonReportViewer model = new JsonReportViewer();
            level++;
            try
            {
                model.reportRootFolderName = mainPath.Split('\\').Last();
                model.reportRootFolderPath = mainPath;
                List<string> filespaths = new List<string>();
                if (Directory.Exists(mainPath))
                {
                    var folders = Directory.GetDirectories(mainPath).OrderByDescending(d => new FileInfo(d).CreationTime).ToArray();
                    if (folders.Count() > 0)
                    {
                        // Only files directly in mainPath that match "*.gproj" are listed. Full
                        // paths go to parentNodeReportsPath, and each file name goes to
                        // parentNodeReportsNames with its size.
                        var gprojFiles = Directory.GetFiles(mainPath, "*.gproj");
                        model.parentNodeReportsPath.AddRange(gprojFiles);
                        foreach (var item in gprojFiles)
                            model.parentNodeReportsNames.Add(item.Split('\\').Last(), StaticHelpers.GetFileSize(item));

                        foreach (var folder in folders)
                        {
                            var JSons = new JsonReportViewer();
                            // Folders that fail the precheck keep the empty viewer, so the count
                            // test below drops them.
                            if (precheckGProj(folder))
                                JSons = allGprojects(folder, level);
                            if (JSons.parentNodeReportsNames.Count > 0 || JSons.parentNode.Count > 0)
                                model.parentNode.Add(JSons);
                        }

                    }

                }
            }
            catch (Exception) { }
            return model;
        }
        /// <summary>
        /// Returns a tuple, boxed as object, of the upload history and the report tree under
        /// AppDataFolder + "Report". The history is cut to its last five entries, saved back in
        /// that cut form, then reversed so the newest comes first. For example, seven entries h1 to
        /// h7 are saved as h3 to h7 and returned as h7 down to h3. A failure is swallowed and
        /// returns whatever was filled so far.
        /// </summary>
        public static object GetGProjReportFolders()
        {
            JsonReportViewer mainfolder = new JsonReportViewer();
            List<string> LastGprojFilePath = new List<string>();
            try
            {
                string reportPath = FWAppObj.FWHost.AppDataFolder + @"Report";
                mainfolder = allGprojects(reportPath);

                List<string> gProj_temp = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.UploadHistory);
                if (gProj_temp.Count > 5)
                {
                    LastGprojFilePath.AddRange(gProj_temp.GetRange(gProj_temp.Count() - 5, 5));
                }
                else
                {
                    LastGprojFilePath.AddRange(gProj_temp);
                }

                FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.UploadHistory, LastGprojFilePath);
                LastGprojFilePath.Reverse();
            }
            catch (Exception) { }

            return (LastGprojFilePath, mainfolder);
        }
        /// <summary>
        /// True only when the folder exists and directly holds at least one file matching "*gproj",
        /// a pattern with no dot, so any name ending in gproj counts. Subfolders are not searched.
        /// </summary>
        public static bool precheckGProj(string path)
        {
            bool grojpath = false;
            if (Directory.Exists(path))
            {
                string[] gproj_path = Directory.GetFiles(path, "*gproj");
                if (gproj_path.Length != 0)
                {
                    return true;
                }
            }
            return grojpath;
        }

        /// <summary>
        /// Prepares the live state for a new report folder. It copies isSubstantiallySimilar into
        /// the live project configuration. It resets UnpopulatedSlotUsed to -1 on TPR hosts. It
        /// replaces CoilOptimumPosition with a new empty list. Finally it sets ParentReprtFolder to
        /// Report\&lt;name&gt;_&lt;short app-mode name&gt;_&lt;ddMMyy_HHmmss&gt; under
        /// AppDataFolder.
        /// </summary>
        public static bool PutProjectFolder(MOIConfiguration.ProjectConfiguration projFolder)
        {
            bool result = false;
            AppController.projectConfiguration.ProjectConfigurationModel.isSubstantiallySimilar = projFolder.isSubstantiallySimilar;
            string reportLocation = FWAppObj.FWHost.AppDataFolder + "Report" + "\\";
            FWAppObj.FWHost.ParentReprtFolder = "";
            if ((FWAppObj.FWHost.AppMode == AppModule.C3_TPR || FWAppObj.FWHost.AppMode == AppModule.MPP_TPR))
                LordeLix.QIHelper.UnpopulatedSlotUsed = -1;

            string projectName = projFolder.projectName;
            // Names longer than 15 characters are cut to their first 15. For example,
            // "WirelessChargerTest01" becomes "WirelessCharger".
            if (projFolder.projectName.Length > 15)
            {
                projectName = projFolder.projectName.Substring(0, 15);
            }
            // The app mode comes from DecodeHelper.DecodedAppmode, which UpdateValidESDFOrNot sets
            // from the loaded backup.
            QIAppMode appMode = DecodeHelper.DecodedAppmode;
            string reportAppModelName = "";
            {
               
                    reportAppModelName = projectName + "_" + AppController.getShotNameForAppMode(appMode);
                
            }


            // ParentReprtFolder was cleared at the start of this method, so every call builds a
            // new timestamped path here.
            if (string.IsNullOrEmpty(FWAppObj.FWHost.ParentReprtFolder))
                FWAppObj.FWHost.ParentReprtFolder = reportLocation + reportAppModelName + '_' + StaticHelpers.GetCurrentDateAndTime("ddMMyy_HHmmss");
            // Any coil optimum positions from an earlier run are replaced by a new empty list.
            AppController.CoilOptimumPosition = new List<MOIConfiguration.CoilOptimumModel>();
            return result;


        }
        #endregion
        #region METHODS_LOADGPROJ_FILE
        /// <summary>
        /// Handles two kinds of upload. "gprojReport" loads the given file in place. "temphistory"
        /// copies the file's whole folder into AppDataFolder\Report, loads the copy and records the
        /// path in the upload history. Load state is reset first, and the result stays "FAIL" until
        /// a load completes. A failed AppModeCheckForGProjFile returns at once with its message.
        /// That early return skips the final lines, so projectName is not filled in, although the
        /// finally block still runs.
        /// </summary>
        public static ResultAndDescription LoadGProj(GProj gProj)
        {
            ResultAndDescription resultAndDescription = new ResultAndDescription();
            resultAndDescription.passOrFail = "FAIL";
            string resultdescription = "";
            IsProjFileloaded = false;
            IsInformationModeCountUpdateRequired = false;
            TestResultSummary.RepeatLoop = "";
            AppController.CoilOptimumPosition.Clear();
            
            try
            {
                // The test is a case-sensitive "contains" anywhere in the path. For example, a
                // path ending in ".GPROJ" is rejected.
                if (gProj.gProjFilePath.Contains("gproj") == false)
                    resultdescription = "Upload only gproj files.";
                else if (gProj.Uploadtype == "gprojReport" && File.Exists(gProj.gProjFilePath)== false)
                    resultdescription = "File path doesn't exist.";
                else if (gProj.Uploadtype == "gprojReport" && File.Exists(gProj.gProjFilePath) == true)
                {
                    

                    string message = "";
                    // The check is given validateWithoutProjFile false. When it fails, its message
                    // becomes both the description and the ESDF response message, with no "Upload
                    // successful." prefix.
                    if (AppModeCheckForGProjFile(gProj.gProjFilePath, validateWithoutProjFile: false, out message, out resultAndDescription.ESDFResponse) == false)
                    {
                        resultAndDescription.description = message;
                        resultAndDescription.ESDFResponse.Message = message;
                        return resultAndDescription;
                    }
                    // The flag is set before PostTestBackupData runs.
                    // UpdateProjectConfigurationFromBackUp applies nothing while the flag is
                    // false.
                    IsProjFileloaded = true;
                    PostTestBackupData(gProj.gProjFilePath);
                    
                    resultdescription = "Upload successful.";

                    resultAndDescription.passOrFail = "PASS";
                }
                else if (gProj.Uploadtype == "temphistory")
                {
                    //Strictly Check  gproj.gProjFilePath : It should be C3 files
                    string filePathNoQuotes = Regex.Replace(gProj.gProjFilePath, "^\"|\"$", "");
                    // The file name is taken after any surrounding quotes are stripped, so a
                    // quoted path still gives a clean name for the mode-name test below.
                    string gprojFileName = Path.GetFileNameWithoutExtension(filePathNoQuotes);

                    // The path passes if the full path contains any QIAppMode name, or if the file
                    // name contains a name with its underscores removed. For example, if a mode
                    // name were A_B, a file named xAB.gproj would pass through the second test.
                    if (Enum.GetNames(typeof(QIAppMode)).Any(x => gProj.gProjFilePath.Contains(x)) ||
                                   Enum.GetNames(typeof(QIAppMode)).Any(x => gprojFileName.Contains(x.Replace("_", ""))))
                    {
                        // Only a path that starts with a quote is changed, and then every quote in
                        // it is removed.
                        if (gProj.gProjFilePath.StartsWith("\""))
                        {
                            gProj.gProjFilePath = gProj.gProjFilePath.Replace("\"", "");
                        }
                        if (Directory.Exists(Path.GetDirectoryName(gProj.gProjFilePath)))
                        {
                            DirectoryInfo SourcePath = new DirectoryInfo(Path.GetDirectoryName(gProj.gProjFilePath));

                            // The last part of the split path is the source folder's own name,
                            // which becomes the name of the copy's folder under Report.
                            var srcPath = SourcePath.FullName.Split('\\');
                            if (srcPath.Length != 0)
                            {
                                // Only the first file in the source folder that matches "*gproj"
                                // is checked and loaded.
                                string[] gproj1Path = Directory.GetFiles(SourcePath.FullName, "*gproj");
                                if (gproj1Path.Length != 0 && File.Exists(gproj1Path[0]))
                                {
                                    string message = "";
                                    // The check runs on the source file with
                                    // validateWithoutProjFile true, before anything is copied.
                                    if (AppModeCheckForGProjFile(gproj1Path[0], validateWithoutProjFile: true, out message, out resultAndDescription.ESDFResponse) == false)
                                    {
                                        resultAndDescription.description = message;
                                        return resultAndDescription;
                                    }
                                    string reportpath = FWAppObj.FWHost.AppDataFolder + "Report";
                                    // The destination is Report\<source folder name> and is
                                    // created only if it is missing.
                                    DirectoryInfo DestinationPath = new DirectoryInfo(reportpath + '\\' + srcPath.Last());
                                    if (!Directory.Exists(DestinationPath.FullName))
                                        Directory.CreateDirectory(DestinationPath.FullName);
                                    AppController.CopyFilesRecursively(SourcePath, DestinationPath);
                                    // The load reads the copied file in the Report folder, not the
                                    // original location.
                                    string[] gprojDestinationPath = Directory.GetFiles(DestinationPath.FullName, "*gproj");
                                    if (gprojDestinationPath.Length != 0)
                                    {
                                        if (File.Exists(gprojDestinationPath[0]))
                                        {

                                            IsProjFileloaded = true;
                                            PostTestBackupData(gprojDestinationPath[0]);
                                            // The path is stored as given, after any quote
                                            // stripping, and only if it is not already in the
                                            // history. The list is then cut to its last five
                                            // entries. For example, five stored paths plus a new
                                            // one make six, and the oldest is dropped.
                                            List<string> uploadhistory_t1 = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.UploadHistory);
                                            if (!uploadhistory_t1.Contains(gProj.gProjFilePath))
                                                uploadhistory_t1.Add(gProj.gProjFilePath);
                                            List<string> uploadhistory = new List<string>();

                                            if (uploadhistory_t1.Count > 5)
                                            {
                                                uploadhistory.AddRange(uploadhistory_t1.GetRange(uploadhistory_t1.Count() - 5, 5));
                                            }
                                            else
                                            {
                                                uploadhistory.AddRange(uploadhistory_t1);
                                            }

                                            FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.UploadHistory, uploadhistory);

                                            resultAndDescription.passOrFail = "PASS";
                                            resultdescription = "Upload successful.";

                                        }
                                        else
                                        {
                                            resultdescription = "File path dosen't exist.";

                                        }

                                    }
                                    else
                                    {
                                        resultdescription = "Target File not copied succefully.";
                                    }
                                }
                            }
                            else
                            {
                                resultdescription = "Input Proj file is not in proper path.";
                            }

                        }
                        else
                        {
                            resultdescription = "gproj is not in its report.";
                        }
                    }
                    else
                    {
                        resultdescription = "gproj is not in its report.";
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception is logged and reported as "Failed to Upload."; passOrFail keeps
                // whatever value it had.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "loadGProj()", ex);
                resultdescription = "Failed to Upload.";

            }
            finally
            {
                // Runs on every exit, including early returns. A TPR host that got as far as
                // setting IsProjFileloaded resets UnpopulatedSlotUsed to -1, as PutProjectFolder
                // also does.
                if (IsProjFileloaded && (FWAppObj.FWHost.AppMode == AppModule.C3_TPR || FWAppObj.FWHost.AppMode == AppModule.MPP_TPR))
                    LordeLix.QIHelper.UnpopulatedSlotUsed = -1;
            }
            resultAndDescription.description = resultdescription;
            resultAndDescription.projectName = AppController.projectConfiguration.ProjectConfigurationModel.projectName;
            // The upload result is put before the message the ESDF check left. For example, a
            // successful load gives "Upload successful." followed by a space and that message.
            resultAndDescription.ESDFResponse.Message = resultdescription + " " + resultAndDescription.ESDFResponse.Message;
            return resultAndDescription;
        }

        /// <summary>
        /// Checks that the file exists and passes AppModeCheckForGProjFile (with
        /// validateWithoutProjFile false), then returns CreateFinalReportForGProj's result in place
        /// of this one. Any earlier exit returns "FAIL" with a description. An exception gives
        /// "Failed to Export".
        /// </summary>
        public static ResultAndDescription PutGProjFinalReport(string gProjPath)
        {
            ResultAndDescription resultAndDescription = new ResultAndDescription();
            resultAndDescription.passOrFail = "FAIL";
            try
            {
                if (File.Exists(gProjPath) == false)
                {
                    resultAndDescription.description = "File path doesn't exist.";
                    return resultAndDescription;
                }
                else if (File.Exists(gProjPath) == true)
                {
                    var message = "";
                    if (AppModeCheckForGProjFile(gProjPath, validateWithoutProjFile: false, out message, out resultAndDescription.ESDFResponse) == false)
                    {
                        resultAndDescription.description = message;
                        return resultAndDescription;
                    }
                    resultAndDescription = CreateFinalReportForGProj(gProjPath);


                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "PutGProjFinalReport()", ex);
                resultAndDescription.description = "Failed to Export";
            }
            return resultAndDescription;
        }
        #endregion METHODS_LOADGPROJ_FILE
    }
}
