/*
 * Loads a saved test backup JSON, checks it against the running application's mode and power
 * profile, and, if it is accepted, copies its results, counts and settings into shared static
 * state. GetDataFromTestBackupData reads the file, rewrites an older CoilOptData shape through
 * ConvertOldCoilOptDataFormatToNewFormat, deserializes it and extracts ESDF fields.
 * CheckOldProjLoaded and per-module rules then decide whether to reject the file, in most cases by
 * returning null, or to continue. On acceptance it sets RunCount, RepeatCount, helper statics,
 * coil positions, resultsKeeper and AllMoiTestList, copies trace files into DirSignalPath and
 * updates the project configuration. The finally block stores the outcome in
 * TestResultsBackUpData; getSWversionShortnameForAppMode maps the software version to an app mode
 * for the version check.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using AppFrameWork;
using Newtonsoft.Json.Linq;
using TelbeTix;
using Newtonsoft.Json;
using System.Linq;
using System.Reflection;
using static AppFrameWork.AppController;
using System.Windows.Forms.DataVisualization.Charting;
using AppFrameWork.MOIConfiguration;
using MigraDocCore.DocumentObjectModel;
using System.Runtime;
using DataTable = System.Data.DataTable;
using System.Security.Cryptography;
using System.Data.SqlClient;
using WelriNo;
using System.Runtime.Remoting.Messaging;
using JSONMapperEngine;
using JSONSerializer = JSONMapperEngine.JSONSerializer;
using System.Net.NetworkInformation;
using System.Reflection.Emit;
using Microsoft.AspNetCore.Http;
using QIHelper = LordeLix.QIHelper;
using QIHelperTPT = ElteNor.QIHelper;

namespace QiDataResultsModel
{
    public partial class CommonHelper
    {            
        /// <summary>
        /// Returns the deserialized backup when it passes the compatibility checks, or null when it
        /// fails them, cannot be read or cannot be parsed. The optional flags limit the side
        /// effects. updateOnlyRunCount skips rebuilding the test lists and copying traces.
        /// updateRepCount controls whether RepeatCount is overwritten. inTestRun keeps the globally
        /// selected app mode, DUT profile, report folder and DUT caps unchanged.
        /// </summary>
        public static TestExecutedDataBackup GetDataFromTestBackupData(string JsonPath, List<TestCaseDetails> testCaseDetails = null, bool updateOnlyRunCount = false, bool updateRepCount = true, bool inTestRun = false)
        {
            // Declared outside the try blocks so that the finally block can publish whatever value
            // it holds when the method leaves, including null after a rejection.
            TestExecutedDataBackup retValue = null;
            try
            {
                List<string> keyEnumrator = Enum.GetNames(typeof(ComplianceTestEnum)).ToList();
                // Temporary folder under DirSignalPath. It is emptied and removed near the end of
                // the method, after the file has been processed.
                string testBackUpDataPath = FWAppObj.FWHost.DirSignalPath + "TestBkpJsons";
                // A missing path skips all loading, so retValue stays null and the finally block
                // clears resultsKeeper.
                if (File.Exists(JsonPath))
                {
                    using (StreamReader reader = new StreamReader(JsonPath))
                    {
                        try
                        {
                            string json = reader.ReadToEnd();

                            // Convert the old CoilOptData format before deserializing
                            json = ConvertOldCoilOptDataFormatToNewFormat(json);

                            // This is the first attempt at deserialization; a null result triggers
                            // the fallback path on the next lines.
                            retValue = (TestExecutedDataBackup)JSONSerializer.DeserializeUsingJSONConvert(json, typeof(TestExecutedDataBackup));


                            // Fallback for content the direct deserialization could not turn into
                            // an object. It is handed to SegregateToJarray_andDeserialize on the
                            // same JSON text.
                            if (retValue == null)
                                retValue = SegregateToJarray_andDeserialize(json);

                            // Safety check: ensure CoilOptData is not null
                            if (retValue != null && retValue.CoilOptData == null)
                            {
                                // Later steps can assign CoilOptData straight to
                                // AppController.CoilOptimumPosition, so an empty list is used here
                                // in place of null.
                                retValue.CoilOptData = new List<CoilOptimumModel>();
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, "CoilOptData was null after deserialization, initialized with empty list");
                            }

                            // Holds the running application's configuration. Its ESDF values are
                            // compared against the backup's ESDF values in the checks below.
                            CompleteProjectConfiguration esdfcheckprojectConfig = projectConfiguration;
                            ESDFModel esdfModel = new ESDFModel();
                            bool isEsdfExtracted = false;
                            // Fills esdfModel from the loaded backup. If extraction fails, the
                            // file is rejected at once with a null result, before any state is
                            // changed.
                            GetESDFFieldsfromGProj(ref isEsdfExtracted, retValue, ref esdfModel, false);
                            if (isEsdfExtracted == false)
                            {
                                retValue = null;
                                return retValue;
                            }
                            // The extracted ESDF model is attached to the backup's own
                            // configuration, so the TryExtractEsdfValue calls below read the
                            // backup's values from it.
                            retValue.testBkpProjectConfiguration.SetEsdfConfig(esdfModel);
                            CompleteProjectConfiguration TestbackupConfig = retValue.testBkpProjectConfiguration;

                            // The _projexe values come from the running configuration and the
                            // _gproj values from the backup. Each bool records whether that
                            // particular extraction succeeded.
                            bool isEsdfCheckForAppMode = esdfcheckprojectConfig.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.ApplicationMode, out QIAppMode esdfAppModeloaded_projexe);
                            bool isEsdfTestCheckForAppMode = TestbackupConfig.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.ApplicationMode, out QIAppMode esdfAppModeloaded_gproj);

                            bool isEsdfCheckForDutProfile = esdfcheckprojectConfig.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.PowerProfile, out DutProfile esdfDutProfileloaded_projexe);
                            bool isEsdfTestCheckForDutProfile = TestbackupConfig.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.PowerProfile, out DutProfile esdfDutProfileloaded_gproj);


                            // An MPP backup opened in TPRLite only gets a warning. The
                            // deserialized object is returned non-null without applying any counts
                            // or results, and the return also skips the TestBkpJsons cleanup,
                            // which is not in the finally block.
                            if (retValue.testBkpAppModeString == "MPP" && FWAppObj.FWHost.AppMode == AppModule.TPRLite)
                            {
                                string msg = "The uploaded project is not supported by this software version. Please upload data generated with the latest version. Click 'OK' to proceed";
                                FWAppObj.FWHost.ShowMessage(
                                    msg,
                                    "Unsupported .gproj File Version",
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Warning,
                                    MessageBoxDefaultButton.Button1,
                                    MessageBoxOptions.DefaultDesktopOnly,
                                    false
                                );
                                return retValue;

                            }

                            // Loading continues when CheckOldProjLoaded reports an older or
                            // mismatched project, in which case it has already rewritten the
                            // _gproj mode and profile through ref. It also continues when all four
                            // ESDF values were extracted. Otherwise nothing below runs and the
                            // object is returned as deserialized.
                            if (CheckOldProjLoaded(retValue, esdfAppModeloaded_projexe, esdfDutProfileloaded_projexe, ref esdfAppModeloaded_gproj, ref esdfDutProfileloaded_gproj)
                                ||
                                (isEsdfCheckForAppMode && isEsdfTestCheckForAppMode && isEsdfCheckForDutProfile && isEsdfTestCheckForDutProfile))
                            {
                                // RunCount takes the backup's run count before the module checks.
                                // It therefore keeps that value even if a check below rejects the
                                // file.
                                RunCount = retValue.runCount;

                                #region Leverage old projects for latest Matrix
                                // TPT_EXE accepts the file only when the running mode and the
                                // loaded mode fall in the same family. That means both are one of
                                // the two 5W matrix modes, or both pass the same BPP/EPP check, or
                                // both pass the same MPP check with coil C1.
                                if (FWAppObj.FWHost.AppMode == AppModule.TPT_EXE)
                                {
                                    bool proceed = false;
                                    // The branches are tried in order, and only the first family
                                    // that matches the running mode is checked against the loaded
                                    // mode. A running mode of MATRIX_TPT_V1_0_5W, for example,
                                    // accepts a backup in MATRIX_TPT_V1_1_5W but no other family.
                                    if(esdfAppModeloaded_projexe== QIAppMode.MATRIX_TPT_V1_0_5W || esdfAppModeloaded_projexe == QIAppMode.MATRIX_TPT_V1_1_5W)
                                    {
                                        if (esdfAppModeloaded_gproj == QIAppMode.MATRIX_TPT_V1_0_5W || esdfAppModeloaded_gproj == QIAppMode.MATRIX_TPT_V1_1_5W)
                                            proceed = true;
                                    }
                                    else if (StaticHelpers.VerifyBPPEPPCertification(DutProfile.BPP, esdfAppModeloaded_projexe, DutProfile.BPP, QIAppMode.MATRIX_TPT_V1_1_10W, MagneticCoverType.None))
                                    {
                                        if (StaticHelpers.VerifyBPPEPPCertification(DutProfile.BPP, esdfAppModeloaded_gproj, DutProfile.BPP, QIAppMode.MATRIX_TPT_V1_1_10W, MagneticCoverType.None))
                                            proceed = true;
                                    }
                                    else if (StaticHelpers.VerifyMPPCertification(DutProfile.BPP, esdfAppModeloaded_projexe, DutProfile.BPP, QIAppMode.MATRIX_TPT_V1_1_10W, CoilType.C1, CoilType.C1))
                                    {
                                        if (StaticHelpers.VerifyMPPCertification(DutProfile.BPP, esdfAppModeloaded_gproj, DutProfile.BPP, QIAppMode.MATRIX_TPT_V1_1_10W, CoilType.C1, CoilType.C1))
                                            proceed = true;
                                    }

                                    if (!proceed)
                                    {
                                        FWAppObj.FWHost.ShowMessage(string.Format("Loaded {0} Gproj file\n SW Limitation : Since Application mode is in {1}", esdfAppModeloaded_gproj, esdfAppModeloaded_projexe), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                        retValue = null;
                                        return retValue;
                                    }
                                    // A backup at gproj_version 1.0 or lower is accepted in
                                    // TPT_EXE only when the running mode is one of the two 5W
                                    // matrix modes.
                                    if (retValue.gproj_version <= 1.0)
                                    {
                                        if(!(esdfAppModeloaded_projexe == QIAppMode.MATRIX_TPT_V1_0_5W || esdfAppModeloaded_projexe == QIAppMode.MATRIX_TPT_V1_1_5W))
                                        {
                                            FWAppObj.FWHost.ShowMessage(
                                                "The loaded project file is not valid for the application mode where MOI 5W test cases are supported. \n" +
                                                "Please load the project file in 2.0.1.10 version (or prior) to support 5W tests for MATRIX TPT."
                                            );
                                            retValue = null;
                                            return retValue;
                                        }
                                    }
                                }
                                else if (FWAppObj.FWHost.AppMode == AppModule.TPRLite)
                                {
                                    // When the running TPRLite mode passes the MPP check with coil
                                    // CA72, the backup must pass either that MPP check or the
                                    // PMA_BPP BPP/EPP check. It must also be newer than
                                    // gproj_version 1.0.
                                    if (StaticHelpers.VerifyMPPCertification(DutProfile.OTHER, esdfAppModeloaded_projexe, DutProfile.OTHER, QIAppMode.MATRIX_TPR_V1_1_15W, CoilType.CA72, CoilType.CA72))
                                    {
                                        if (!StaticHelpers.VerifyMPPCertification(DutProfile.OTHER, esdfAppModeloaded_gproj, DutProfile.OTHER, QIAppMode.MATRIX_TPR_V1_1_15W, CoilType.CA72, CoilType.CA72) &&
                                            !StaticHelpers.VerifyBPPEPPCertification(DutProfile.PMA_BPP, esdfAppModeloaded_gproj, DutProfile.PMA_BPP, QIAppMode.MATRIX_TPR_V1_1_15W, MagneticCoverType.None))
                                        {
                                            FWAppObj.FWHost.ShowMessage(
                            "The project contains the older veriosn of the C8 25W (v1.1). \n" +
                                            " Click 'OK' to view the results.");
                                            retValue = null;
                                            return retValue;
                                        }
                                        if (retValue.gproj_version <= 1.0)
                                        {
                                            FWAppObj.FWHost.ShowMessage(
                                            "The project contains the Old C8 25W (v1.1). \n" +
                                            "Please Delete Coil CA72 and re-run to generate new results\n",
                                            "",
                                            MessageBoxButtons.OK, MessageBoxIcon.Warning
                                            );
                                            retValue = null;
                                            return retValue;
                                        }
                                    }
                                    // When the running mode passes the MPP check with coil C4, the
                                    // backup is rejected if it fails the matching MPP check or the
                                    // PMA_BPP BPP/EPP check.
                                    if (StaticHelpers.VerifyMPPCertification(DutProfile.OTHER, esdfAppModeloaded_projexe, DutProfile.OTHER, QIAppMode.MATRIX_TPR_V1_1_15W, CoilType.C4, CoilType.C4))
                                    {
                                        if (!StaticHelpers.VerifyMPPCertification(DutProfile.OTHER, esdfAppModeloaded_gproj, DutProfile.OTHER, QIAppMode.MATRIX_TPR_V1_1_15W, CoilType.C4, CoilType.C4) ||
                                            !StaticHelpers.VerifyBPPEPPCertification(DutProfile.PMA_BPP, esdfAppModeloaded_gproj, DutProfile.PMA_BPP, QIAppMode.MATRIX_TPR_V1_1_15W, MagneticCoverType.None))
                                        {

                                            FWAppObj.FWHost.ShowMessage(
                                                "The loaded project file is not valid for the current configuration. " +
                                                "Ensure the project has the valid combination of CA72 and C4 coils and is compatible for the current mode of operation."                                                
                                            );
                                            retValue = null;
                                            return retValue;
                                        }
                                    }
                                    // Example: a backup at gproj_version 1.1 opened while running
                                    // MATRIX_TPR_V1_1_5W is rejected with a message and a null
                                    // result.
                                    if (retValue.gproj_version <= 1.1 && esdfAppModeloaded_projexe == QIAppMode.MATRIX_TPR_V1_1_5W)
                                    {
                                        FWAppObj.FWHost.ShowMessage(
                                        "The project contains the older C8/C11 5W DPing value changes. \n" +
                                        " Click 'OK' to view the results.");
                                        retValue = null;
                                        return retValue;
                                    }
                                    // Any of the four listed MATRIX_TPR running modes rejects
                                    // backups below gproj_version 2.4. For example, a backup at
                                    // 2.3 is refused, while one at 2.4 passes this check.
                                    if (retValue.gproj_version < 2.4 &&
                                        (esdfAppModeloaded_projexe == QIAppMode.MATRIX_TPR_V1_0_5W ||
                                        esdfAppModeloaded_projexe == QIAppMode.MATRIX_TPR_V1_1_5W ||
                                        esdfAppModeloaded_projexe == QIAppMode.MATRIX_TPR_V1_1_15W ||
                                        esdfAppModeloaded_projexe == QIAppMode.MATRIX_TPR_V1_1_10W))
                                    {
                                        FWAppObj.FWHost.ShowMessage(
                                        "The project contains the older MTP O/C limits value changes. \n" +
                                        " Click 'OK' to view the results.");
                                        retValue = null;
                                        return retValue;
                                    }
                                }
                                else if (FWAppObj.FWHost.AppMode == AppModule.TPR)
                                {
                                    // In TPR, either of the two checks below can set proceed, each
                                    // comparing the running mode with the loaded mode in the same
                                    // way. If neither sets it, the file is rejected.
                                    bool proceed = false;

                                    if ((StaticHelpers.VerifyBPPEPPCertification(DutProfile.BPP, esdfAppModeloaded_projexe, DutProfile.BPP, QIAppMode.BPP_EPP_EXE_TPR_V1_1_5W, MagneticCoverType.None)) || esdfAppModeloaded_projexe == QIAppMode.MATRIX_TPT_V1_1_10W)
                                    {
                                        if (StaticHelpers.VerifyBPPEPPCertification(DutProfile.BPP, esdfAppModeloaded_gproj, DutProfile.BPP, QIAppMode.BPP_EPP_EXE_TPR_V1_1_5W, MagneticCoverType.None) || esdfAppModeloaded_gproj == QIAppMode.MATRIX_TPT_V1_1_10W)
                                            proceed = true;
                                    }

                                    if (StaticHelpers.VerifyMPPCertification(DutProfile.BPP, esdfAppModeloaded_projexe, DutProfile.BPP, QIAppMode.BPP_EPP_EXE_TPR_V1_1_5W, CoilType.C1, CoilType.C1))
                                    {
                                        if (StaticHelpers.VerifyMPPCertification(DutProfile.BPP, esdfAppModeloaded_gproj, DutProfile.BPP, QIAppMode.BPP_EPP_EXE_TPR_V1_1_5W, CoilType.C1, CoilType.C1))
                                            proceed = true;
                                    }


                                    if (!proceed)
                                    {
                                        FWAppObj.FWHost.ShowMessage(string.Format("Loaded {0} Gproj file\n SW Limitation : Since Application mode is in {1}", esdfAppModeloaded_gproj, esdfAppModeloaded_projexe), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                        retValue = null;
                                        return retValue;
                                    }
                                    // Backups at gproj_version 1.0 or lower are accepted in TPR
                                    // only when the running mode passes the BPP/EPP check or is
                                    // MATRIX_TPT_V1_1_10W.
                                    if (retValue.gproj_version <= 1.0)
                                    {
                                        if (!((StaticHelpers.VerifyBPPEPPCertification(DutProfile.BPP, esdfAppModeloaded_projexe, DutProfile.BPP, QIAppMode.BPP_EPP_EXE_TPR_V1_1_5W, MagneticCoverType.None)) || esdfAppModeloaded_projexe == QIAppMode.MATRIX_TPT_V1_1_10W))
                                        {
                                            FWAppObj.FWHost.ShowMessage(
                                                "The loaded project file is not compatible with the current software version. Please use software version 3.0.1.36 or older versions to load this file.", "",
                                                MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly
                                            );
                                            retValue = null;
                                            return retValue;
                                        }
                                    }
                                }
                                else if (FWAppObj.FWHost.AppMode == AppModule.TPTLite)
                                {
                                    // In TPTLite a backup whose loaded mode is
                                    // BPP_EPP_EXE_TPR_V1_1_15W is refused. So is any backup at
                                    // gproj_version 1.0 or lower.
                                    if (esdfAppModeloaded_gproj == QIAppMode.BPP_EPP_EXE_TPR_V1_1_15W)
                                    {
                                        FWAppObj.FWHost.ShowMessage(
                            "Loaded project is using 15W/EPP certification configuration. and Software reporting limitation. Then please load the project in Lite TPT mode",
                            "",
                             MessageBoxButtons.OK, MessageBoxIcon.Information);
                                        retValue = null;

                                        return retValue;
                                    }
                                    if (retValue.gproj_version <= 1.0)
                                    {
                                        FWAppObj.FWHost.ShowMessage(
                                            "The loaded project file is not compatible with the current software version. Please use software version 2.0.1.10 or older versions to load this file.", "",
                                            MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, enableLog: true
                                        );
                                        retValue = null;
                                        return retValue;

                                    }
                                }
                                #endregion

                                /*32514 - Checking RepCount value getting changed even if after loading Projectfile*/
                                if (updateRepCount)
                                {
                                    // When updateRepCount is false, the current RepeatCount is
                                    // kept, so loading a project does not overwrite a repetition
                                    // count the caller wants to keep.
                                    RepeatCount = TestbackupConfig.TesterConfigurationModel.repCount;
                                }
                                // Outside a test run, the backup's mode and profile become the
                                // global selection, and the report folder and DUT caps follow the
                                // loaded file. During a run these values are left alone so the
                                // running tests keep their settings.
                                if (!inTestRun)
                                {
                                    // The same loaded mode is written to both the property bag and
                                    // DecodeHelper, so both read the same mode.
                                    FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.BundleSelectedAppMode, esdfAppModeloaded_gproj);
                                    DecodeHelper.DecodedAppmode = esdfAppModeloaded_gproj;
                                    if (FWAppObj.FWHost.AppMode == AppModule.TPT_EXE)
                                        QIHelperTPT._dutProfileTPT = esdfDutProfileloaded_gproj;
                                    else
                                        QIHelper._dutProfile = esdfDutProfileloaded_gproj;

                                    // The report folder is set to the folder that holds the loaded
                                    // JSON.
                                    FWAppObj.FWHost.ParentReprtFolder = Path.GetDirectoryName(JsonPath);
                                    if (FWAppObj.FWHost.AppMode == AppModule.TPRLite || FWAppObj.FWHost.AppMode == AppModule.TPR)
                                    {
                                        // Only the TPR modules also set IsGetCapsValUpdated after
                                        // storing the backup's DUT caps. The TPT path stores the
                                        // caps without that flag.
                                        QIHelper.objgetCap = retValue.testBkpDutCap;
                                        QIHelper.IsGetCapsValUpdated = true;
                                    }
                                    else
                                        QIHelperTPT.objgetCap = retValue.testBkpDutCap;
                                }

                                // In TPR and TPRLite, the stored coil positions replace the
                                // current list only when that list exists and is empty. Other
                                // modules replace it whenever IsProjFileloaded is set.
                                if (FWAppObj.FWHost.AppMode == AppModule.TPR)
                                {
                                    if (AppController.CoilOptimumPosition?.Count == 0)
                                        AppController.CoilOptimumPosition = retValue.CoilOptData;
                                }
                                else if (FWAppObj.FWHost.AppMode == AppModule.TPRLite)
                                {
                                    if (AppController.CoilOptimumPosition?.Count == 0)
                                        AppController.CoilOptimumPosition = retValue.CoilOptData;
                                }
                                else
                                {
                                    if (IsProjFileloaded)
                                        AppController.CoilOptimumPosition = retValue.CoilOptData;
                                }


                                // The backup's own recorded path and the reset load-trace flag are
                                // stored before the optional rebuild below.
                                TestBackUpDataPath = retValue.testBkpfilePath;
                                clearTestResultsForLoadTrace = false;
                                // The block below rebuilds AllMoiTestList, PositionFilter,
                                // resultsKeeper and the copied traces. When updateOnlyRunCount is
                                // set, all of it is skipped and only the counts and settings above
                                // change.
                                if (!updateOnlyRunCount)
                                {
                                    AllMoiTestList = new Dictionary<QIAppMode, List<TestCaseDetails>>();
                                    // In TPR with stored coils, the new filter is the backup's
                                    // coils minus the entries of the previous PositionFilter,
                                    // which is read before it is replaced. Every other case gets
                                    // an empty filter.
                                    PositionFilter = FWAppObj.FWHost.AppMode == AppModule.TPR && retValue.Coils?.Count > 0 ? retValue.Coils.Except(PositionFilter).ToList() : new List<string>();
                                    if (PositionFilter.Count == 0 && FWAppObj.FWHost.AppMode == AppModule.TPRLite)
                                    {
                                        if (FWAppObj.FWHost.AppMode == AppModule.TPRLite || FWAppObj.FWHost.AppMode == AppModule.TPR)
                                            QIHelper._dutProfile = esdfDutProfileloaded_gproj;
                                        else
                                            QIHelperTPT._dutProfileTPT = esdfDutProfileloaded_gproj;
                                    }
                                    else if ((CoilFilter.Count == 0 || PositionFilter.Count == 0) && FWAppObj.FWHost.AppMode == AppModule.TPT_EXE)
                                    {
                                        if (FWAppObj.FWHost.AppMode == AppModule.TPRLite || FWAppObj.FWHost.AppMode == AppModule.TPR)
                                            QIHelper._dutProfile = esdfDutProfileloaded_gproj;
                                        else
                                            QIHelperTPT._dutProfileTPT = esdfDutProfileloaded_gproj;
                                    }

                                    // Clears the TPRLite gain and position markers, so values from
                                    // an earlier project do not carry over into the reloaded
                                    // results.
                                    resetCommonDataFromLoadedTestcaseDependencyFields();
                                    List<TestCaseDetails> testCaseDetailsFromTrace = new List<TestCaseDetails>();

                                    resultsKeeper = new List<ResultsKeeperInfo>();
                                    // One ResultsKeeperInfo is built per stored result. It pairs
                                    // the test case details with the stored plot trace location,
                                    // the actual trace path, the per-test folder and the test
                                    // information.
                                    for (int i = 0; i < retValue.testBkpTestResultsandPath.Count; i++)
                                    {
                                        ResultsKeeperInfo keeper = new ResultsKeeperInfo();
                                        keeper.updatedTestCaseDetails = retValue.testBkpTestResultsandPath[i].testcaseDetails;
                                        testCaseDetailsFromTrace.Add(keeper.updatedTestCaseDetails);
                                        keeper.updatedPath = retValue.testBkpTestResultsandPath[i].testcaseDetails.BRIVATRAPlotTraceLoc;
                                        keeper.currentFilePath = retValue.testBkpTestResultsandPath[i].actualTracePath;
                                        keeper.individualTestFolderPath = retValue.testBkpTestResultsandPath[i].actualIndividualTestcaseFolder;
                                        keeper.QiTestinfo = retValue.testBkpTestResultsandPath[i].testinformation;

                                        resultsKeeper.Add(keeper);
                                    }

                                    // The keeper list is ordered by chapter sequence before it is
                                    // published, so later consumers see the same order as the
                                    // sequenced tests.
                                    resultsKeeper = SortChaptersBySequenceOrder(resultsKeeper);

                                    if (testCaseDetails != null)
                                    {
                                        foreach (TestCaseDetails item in testCaseDetails)
                                        {
                                            bool isTestCaseDetailAlreadyPresetInTc = testCaseDetailsFromTrace.Any(y => y.TestCaseEnum == item.TestCaseEnum);
                                            if (!isTestCaseDetailAlreadyPresetInTc)
                                            {
                                                TestCaseDetails keeper = resultsKeeper.Find(x => x.updatedTestCaseDetails.TestCaseEnum == item.TestCaseEnum)?.updatedTestCaseDetails;
                                                if (keeper != null)
                                                    testCaseDetailsFromTrace.Add(keeper);
                                            }
                                        }
                                        // When the caller supplies test cases, AllMoiTestList is
                                        // built from that list rather than from the backup. The
                                        // cases are grouped by MoiEnumValue, and each group is
                                        // sorted by chapter sequence.
                                        Dictionary<QIAppMode, List<TestCaseDetails>> tempDict = new Dictionary<QIAppMode, List<TestCaseDetails>>();
                                        string[] mEnum = Enum.GetNames(typeof(QIAppMode));
                                        // Modes are visited in enum declaration order, and modes
                                        // with no test cases are left out. For example, cases for
                                        // two different modes give two keys, each holding only
                                        // that mode's cases.
                                        foreach (string appmode in mEnum)
                                        {
                                            QIAppMode tempAppMode = (QIAppMode)Enum.Parse(typeof(QIAppMode), appmode);
                                            List<TestCaseDetails> tempDetails = testCaseDetails.FindAll(x => x.MoiEnumValue == tempAppMode);
                                            if (tempDetails.Count > 0)
                                            {
                                                tempDetails = SortChaptersBySequenceOrder(tempDetails);
                                                tempDict.Add(tempAppMode, tempDetails);
                                            }
                                        }
                                        AllMoiTestList = tempDict;

                                    }
                                    else
                                    {
                                        // Without a caller-supplied list, the grouping uses the
                                        // test cases recovered from the backup's results instead.
                                        Dictionary<QIAppMode, List<TestCaseDetails>> tempDict = new Dictionary<QIAppMode, List<TestCaseDetails>>();
                                        string[] mEnum = Enum.GetNames(typeof(QIAppMode));
                                        foreach (string appmode in mEnum)
                                        {
                                            QIAppMode tempAppMode = (QIAppMode)Enum.Parse(typeof(QIAppMode), appmode);
                                            List<TestCaseDetails> tempDetails = testCaseDetailsFromTrace.FindAll(x => x.MoiEnumValue == tempAppMode);
                                            if (tempDetails.Count > 0)
                                            {
                                                tempDetails = SortChaptersBySequenceOrder(tempDetails);
                                                tempDict.Add(tempAppMode, tempDetails);
                                            }

                                        }
                                        AllMoiTestList = tempDict;

                                    }
                                    // Each stored trace that still exists on disk is copied into
                                    // DirSignalPath under its file name, which is the last segment
                                    // after a backslash.
                                    for (int i = 0; i < retValue.testBkpTestResultsandPath.Count; i++)
                                    {
                                        try
                                        {
                                            if (File.Exists(retValue.testBkpTestResultsandPath[i].actualTracePath))
                                            {
                                                string[] fileName = retValue.testBkpTestResultsandPath[i].actualTracePath.Split('\\');
                                                // File.Copy without the overwrite flag throws when
                                                // the target exists, so an earlier copy with the
                                                // same name is deleted first.
                                                if (File.Exists(FWAppObj.FWHost.DirSignalPath + fileName.Last()))
                                                    File.Delete(FWAppObj.FWHost.DirSignalPath + fileName.Last());
                                                File.Copy(retValue.testBkpTestResultsandPath[i].actualTracePath, FWAppObj.FWHost.DirSignalPath + fileName.Last());
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // A failure on one trace is logged with its loop
                                            // index, and the loop moves on, so one bad file does
                                            // not stop the remaining traces from being copied.
                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, MethodBase.GetCurrentMethod().Name +
                                                      $"-inner loop- {i}th iteration" + ex?.ToString());
                                            continue;  // ignore exception for one trace and go on with the others
                                        }
                                    }
                                }
                                // Applied to every accepted backup, including when
                                // updateOnlyRunCount skipped the list rebuild.
                                UpdateProjectConfigurationFromBackUp(retValue);

                            }
                        }
                        catch (Exception ex)
                        {
                            // A read or parse failure is logged, and retValue keeps whatever value
                            // it had when the exception was thrown. Processing then falls through
                            // to the temporary folder cleanup.
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
                            reader.Dispose();
                        }
                    }
                }
                // The TestBkpJsons folder is removed after each load that reaches this point.
                // Directory.Delete without the recursive flag needs an empty folder, so the files
                // are deleted first; a subfolder would make it throw into the outer catch.
                if (Directory.Exists(testBackUpDataPath))
                {
                    string[] filePaths = Directory.GetFiles(testBackUpDataPath);
                    foreach (string filePath in filePaths)
                    {
                        File.Delete(filePath);
                    }
                    Directory.Delete(testBackUpDataPath);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, MethodBase.GetCurrentMethod().Name + e?.ToString());
            }
            finally
            {
                // Runs on every exit, including the early rejections, so TestResultsBackUpData
                // always matches the returned value. A null result also clears resultsKeeper, so
                // results from an earlier load do not remain.
                TestResultsBackUpData = retValue;

                if (retValue == null)
                    resultsKeeper = new List<ResultsKeeperInfo>();
            }

            return retValue;
        }
        #region coilopt json format change

        /// <summary>
        /// Rewrites a CoilOptData stored as a JSON object into an array of coil entries. The input
        /// is returned unchanged when CoilOptData is missing or already an array, or when parsing
        /// fails. Example: {"CoilOptData":{"C4":"12.5"}} becomes an array with one entry whose
        /// coilType is (int)CoilType.C4, value 12.5, and empty position and
        /// max_SS_obtained_position.
        /// </summary>
        private static string ConvertOldCoilOptDataFormatToNewFormat(string jsonString)
        {
            try
            {
                // Text that is not a JSON object makes JObject.Parse throw. The catch below then
                // returns the original string, so deserialization still gets its chance.
                JObject jObject = JObject.Parse(jsonString);

                JToken coilOptDataToken = jObject["CoilOptData"];

                // If CoilOptData exists and is in OLD object format (not array)
                if (coilOptDataToken != null && coilOptDataToken is JObject oldFormatObject)
                {
                    // Convert old object format to new array format
                    JArray newFormatArray = new JArray();

                    // Each property of the old object becomes one array entry. The property name
                    // gives the coil type and the property value gives the numeric value.
                    foreach (var property in oldFormatObject.Properties())
                    {
                        JObject coilObj = new JObject();

                        // Try to parse coil type from property name
                        if (Enum.TryParse<CoilType>(property.Name, out CoilType coilType))
                        {
                            // Coil types are stored as their integer values.
                            coilObj["coilType"] = (int)coilType;
                        }
                        else
                        {
                            // Default to C1 if parsing fails
                            coilObj["coilType"] = (int)CoilType.C1;
                        }

                        // A name that parses to C_SPECIAL is stored as C_C16.
                        if(coilType== CoilType.C_SPECIAL)
                        {
                            coilObj["coilType"] = (int)CoilType.C_C16;
                        }

                        // Try to parse value
                        if (property.Value != null && double.TryParse(property.Value.ToString(), out double value))
                        {
                            // A value that does not parse as a double is stored as 0.0 instead of
                            // failing the conversion.
                            coilObj["value"] = value;
                        }
                        else
                        {
                            coilObj["value"] = 0.0;
                        }

                        // Position and max_SS_obtained_position are empty strings
                        coilObj["position"] = "";
                        // The old format has no position data, so both position fields are filled
                        // with empty strings.
                        coilObj["max_SS_obtained_position"] = "";

                        newFormatArray.Add(coilObj);
                    }

                    //Replace old object format with new array format
                    jObject["CoilOptData"] = newFormatArray;

                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, "CoilOptData converted from old object format to new array format during preprocessing");

                    // A converted document is re-serialized from the JObject, so its formatting
                    // can differ from the input even in unchanged parts.
                    return jObject.ToString();
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, and execution falls through to return the
                // unmodified input.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, $"Error in ConvertOldCoilOptDataFormat: {ex.Message}");
                // If conversion fails, return original string and let deserialization handle it
            }

            return jsonString;
        }


        #endregion


        #region private methods


        /*10W5W requirement changes*/
        private static void resetCommonDataFromLoadedTestcaseDependencyFields()
        {
            // Only TPRLite resets anything. The two gain positions and x_FO_max are set to -1, and
            // other modules leave the helper values untouched.
            try
            {
                if (FWAppObj.FWHost.AppMode == AppModule.TPRLite)
                {
                    QIHelper.MaximumGainPosition = -1;
                    QIHelper.MaximumGainPosition_25W = -1;//MTL-G2Stable20.
                    QIHelper.x_FO_max = -1;//MTL-G2Stable20.
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, MethodBase.GetCurrentMethod().Name + e?.ToString());
            }
        }
        #region Check Old Project
        /// <summary>
        /// Returns true when the backup counts as an older or mismatched project, after rewriting
        /// bkpAppMode and bkpDutProfile through UpdateValidESDFOrNot and showing a message. The
        /// caller then continues the load even if its own ESDF extractions failed. The first check
        /// compares the software version's mapped mode with the backup mode as it arrived, before
        /// any rewrite.
        /// </summary>
        private static bool CheckOldProjLoaded(TestExecutedDataBackup retValue, QIAppMode currentAppMode, DutProfile currentDutProfile, ref QIAppMode bkpAppMode, ref DutProfile bkpDutProfile)
        {
            // A mismatch between the mode derived from the running software version and the
            // backup's mode is reported as view-only. The method then returns true without looking
            // at gproj_version.
            if (getSWversionShortnameForAppMode(FWAppObj.FWHost.SWVersion) != bkpAppMode)
            {
                UpdateValidESDFOrNot(retValue, out bkpAppMode, out bkpDutProfile);
                string msg = "The uploaded project version: " + bkpAppMode.GetEnumDescription(true) + " is not supported with this software.\n" +
                             "You can continue in view-only mode, but test cases cannot be executed. Click 'OK' to proceed.";

                FWAppObj.FWHost.ShowMessage(
                    msg,
                    "Unsupported Project Spec Version",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning,
                    MessageBoxDefaultButton.Button1,
                    MessageBoxOptions.DefaultDesktopOnly,
                    false
                );

                return true;
            }
            else if (retValue.gproj_version < 2.0)
            {
                // A backup at exactly gproj_version 1.2 gets its app mode adjusted by
                // UpdateAppModeForC3TPT before its ESDF values are re-read.
                if (retValue.gproj_version == 1.2)
                    UpdateAppModeForC3TPT(retValue);

                UpdateValidESDFOrNot(retValue, out bkpAppMode, out bkpDutProfile);
                ShowPopup(retValue);
                return true;
            }
            else
            {
                //Old Gproj load
                if (retValue.gproj_version >= 2.0)
                {
                    // For TPT_EXE at gproj_version 2.0 or above, separate version fields are
                    // checked. Qi specification mode treats gproj_version_BPPEPPTPT below 0.5 as
                    // old; the other mode treats gproj_version_MPPTPT below 0.2 as old.
                    if (FWAppObj.FWHost.AppMode == AppModule.TPT_EXE)
                    {
                        if (FWAppObj.FWHost.isQiSpecificationMode)
                        {
                            if (retValue.gproj_version_BPPEPPTPT < 0.5)
                            {
                                UpdateValidESDFOrNot(retValue, out bkpAppMode, out bkpDutProfile);
                                BPPEPPTPTPopUpMessage(retValue);
                                return true;
                            }
                        }
                        else
                        {
                            if (retValue.gproj_version_MPPTPT < 0.2)
                            {
                                UpdateValidESDFOrNot(retValue, out bkpAppMode, out bkpDutProfile);
                                MPPTPTPopUpMessage(retValue);
                                return true;
                            }
                        }
                    }
                }
                if (retValue.gproj_version < 2.0)
                {
                    UpdateESDFForC3TPT(retValue);
                }
                // False means the backup is current, so the caller requires all four ESDF
                // extractions to have succeeded before loading.
                return false;

            }
        }

        /// <summary>
        /// Chooses the app mode from the second dot-separated part of the version string, narrowed
        /// by the running module and by isQiSpecificationMode. A string without any '.' makes
        /// version[1] throw IndexOutOfRangeException, which this method does not catch.
        /// </summary>
        public static QIAppMode getSWversionShortnameForAppMode(string swVersion)
        {
            string[] version = swVersion.Split('.');
            // MATRIX_TPT_V1_1_10W is the result for unknown version parts. It is also the result
            // when a known part matches but the module conditions do not, for example "124"
            // outside TPR.
            QIAppMode retValue = QIAppMode.MATRIX_TPT_V1_1_10W;
            switch (version[1])
            {
                case "124":
                    if (FWAppObj.FWHost.AppMode == AppModule.TPR)
                        retValue = QIAppMode.TPT_EXE_BPP_5W;
                    break;

                case "133":
                    // For "133", TPT_EXE in Qi specification mode and TPR both map to
                    // BPP_EPP_EXE_TPR_V1_1_5W, and every other module keeps the default.
                    if ((FWAppObj.FWHost.AppMode == AppModule.TPT_EXE && FWAppObj.FWHost.isQiSpecificationMode) ||
                        (FWAppObj.FWHost.AppMode == AppModule.TPR))
                        retValue = QIAppMode.BPP_EPP_EXE_TPR_V1_1_5W;

                    break;
                case "200":
                    if (FWAppObj.FWHost.AppMode == AppModule.TPR)
                        retValue = QIAppMode.MATRIX_TPR_V1_0_5W;
                    break;
                case "201":
                    // From "201" onward, each case has two outcomes. TPT_EXE in specification mode
                    // or TPR gets the first mode, while TPT_EXE outside specification mode or
                    // TPRLite gets the second. For example, "201" in TPRLite gives MPP_TPT_EXE_5W.
                    if ((FWAppObj.FWHost.AppMode == AppModule.TPT_EXE && FWAppObj.FWHost.isQiSpecificationMode) ||
                        (FWAppObj.FWHost.AppMode == AppModule.TPR))
                        retValue = QIAppMode.PMA_BPP_TPT;
                    else if ((FWAppObj.FWHost.AppMode == AppModule.TPT_EXE && !FWAppObj.FWHost.isQiSpecificationMode) ||
                        FWAppObj.FWHost.AppMode == AppModule.TPRLite)
                        retValue = QIAppMode.MPP_TPT_EXE_5W;
                    break;
                case "210":
                    if ((FWAppObj.FWHost.AppMode == AppModule.TPT_EXE && FWAppObj.FWHost.isQiSpecificationMode) ||
                        (FWAppObj.FWHost.AppMode == AppModule.TPR))
                        retValue = QIAppMode.MPP_5W_PWRTX_EXE_BPP;
                    else if ((FWAppObj.FWHost.AppMode == AppModule.TPT_EXE && !FWAppObj.FWHost.isQiSpecificationMode) ||
                        FWAppObj.FWHost.AppMode == AppModule.TPRLite)
                        retValue = QIAppMode.MPP_TPT_EXE_5W_PWR_TX;
                    break;
                case "221":
                    if ((FWAppObj.FWHost.AppMode == AppModule.TPT_EXE && FWAppObj.FWHost.isQiSpecificationMode) ||
                        (FWAppObj.FWHost.AppMode == AppModule.TPR))
                        retValue = QIAppMode.ONLINE_EPP_BPP_TPT;
                    else if ((FWAppObj.FWHost.AppMode == AppModule.TPT_EXE && !FWAppObj.FWHost.isQiSpecificationMode) ||
                        FWAppObj.FWHost.AppMode == AppModule.TPRLite)
                        retValue = QIAppMode.EPP_TPT_EXE;
                    break;

                case "231":
                    if ((FWAppObj.FWHost.AppMode == AppModule.TPT_EXE && FWAppObj.FWHost.isQiSpecificationMode) ||
                        (FWAppObj.FWHost.AppMode == AppModule.TPR))
                        retValue = QIAppMode.BPP_EPP_TPT_EXE_10W;
                    else if ((FWAppObj.FWHost.AppMode == AppModule.TPT_EXE && !FWAppObj.FWHost.isQiSpecificationMode) ||
                        FWAppObj.FWHost.AppMode == AppModule.TPRLite)
                        retValue = QIAppMode.MATRIX_TPR_V1_1_10W;
                    break;
                default:
                    // Only the default branch logs, so a known version part that falls back to the
                    // default because of the module is not logged.
                    retValue = QIAppMode.MATRIX_TPT_V1_1_10W;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, StaticHelpers.GetCurrentClassMethodName(null) + " : Invalid SW version");
                    break;
            }
            return retValue;
        }
        #endregion
        #endregion
    }
}
