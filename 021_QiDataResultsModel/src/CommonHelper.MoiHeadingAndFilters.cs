/*
 * Prepares the static state and text that test-result views and reports rely on. It rebuilds the
 * coil and position filter lists from a set of test cases, builds a report heading from the host
 * app mode and the active Qi mode, restores backed-up result paths from a project JSON object,
 * renames MPP_-prefixed files and resets power chart data. It also sorts test cases, results or
 * chapter groups by a chapter sequence looked up per certification version. Shared static members
 * such as CoilFilter, PositionFilter, testNotRequiredSet, TotalMOITestCaseCountWithoutCoil and
 * IsInformationModeCountUpdateRequired carry results between calls. Several helpers read
 * ElteNor.QIHelper values when the host mode is C3_TPT or MPP_TPT and LordeLix.QIHelper values
 * otherwise.
 */
using AppFrameWork;
using AppFrameWork.DataBaseInfo;
using ElteNor;
using LordeLix;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLiteORM;
using SQLiteORM.C3Models;
using QiTestCaseModel = SQLiteORM.C3Models.QiTestCaseModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace QiDataResultsModel
{
    public partial class CommonHelper
    {
        /// <summary>
        /// To update the List of Coil Filter and Position Filter
        /// </summary>
        /// <param name="allTestcases"></param>
        private static void CoilAndPositionFilterUpdate(List<TestCaseDetails> allTestcases)
        {
            // Distinct collapses repeated coil types, so each coil that appears in any test result
            // is listed once.
            List<CoilType> uniquecoils = allTestcases.Select(x => x.TestResultObject.TestCoilType).Distinct().ToList();
            // Ordering uses the enum's underlying integer rather than its name, so the filter
            // follows declaration value order before the values become display strings.
            CoilFilter = uniquecoils.OrderBy(coil => (int)coil).Select(coil => coil.ToString()).ToList();
            // The DUT profile is only consulted further down when the magnetic cover type is
            // neither MCPE nor MCPM.
            var DUT = (FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode == AppModule.MPP_TPT) ? ElteNor.QIHelper._dutProfileTPT : LordeLix.QIHelper._dutProfile;
            List<string> fileSourcePositions = new List<string>();
            // The cover type takes priority over the DUT profile: MCPE or MCPM picks its own
            // position field whatever the DUT is.
            MagneticCoverType MVaseType = MagneticCoverHelper.Current;
            if (MVaseType == MagneticCoverType.MCPE)
            {
                // Null or empty positions are dropped and duplicates removed, so a test with no
                // MCPE position adds no filter entry.
                fileSourcePositions = allTestcases.Select(x => x.TestResultObject.qiCoilPosition.MCPEPosition).Where(x => !string.IsNullOrEmpty(x)).Distinct().ToList();
            }
            else if (MVaseType == MagneticCoverType.MCPM)
            {
                fileSourcePositions = allTestcases.Select(x => x.TestResultObject.qiCoilPosition.MCPMPosition).Where(x => !string.IsNullOrEmpty(x)).Distinct().ToList();
            }
            else
            {
                switch (DUT)

                {

                    // All three MPP profiles share the APPPosition field.
                    case DutProfile.MPP:
                    case DutProfile.Resonant_MPP:
                    case DutProfile.Resonant_MPP_VAMP:
                        // Use APPPosition only, as you won't use outside list
                        fileSourcePositions = allTestcases.Select(x => x.TestResultObject.qiCoilPosition.APPPosition)
                            .Where(x => !string.IsNullOrEmpty(x)).Distinct().ToList();
                        break;
                    // Every other DUT profile, Unknown included, falls back to the plain
                    // CoilPosition field.
                    default:
                        // Use CoilPosition as is
                        
                        fileSourcePositions = allTestcases.Select(x => x.TestResultObject.qiCoilPosition.CoilPosition)
                            .Where(x => !string.IsNullOrEmpty(x)).Distinct().ToList();
                        break;
                }
            }
            // Final ordering is left to GetPositionInOrder, and an empty list is passed when no
            // test has a usable position.
            PositionFilter = AppController.DatabaseQueriedData.GetPositionInOrder(fileSourcePositions);
        }

        /// <summary>
        /// To set Header String for Test report and Log files of Mpp and BPP TX/RX
        /// </summary>
        /// <returns></returns>
        public static (string useCaseHeader, string useCaseHeaderVerbose) UpdateMOIHeading()
        {
            // Both parts start empty, so an app mode or Qi mode with no matching case yields an
            // empty heading, apart from the suffix added at return.
            string useCaseHeader = "";
            string useCaseHeaderVerbose = "";
            // For example, with pre-compliance set, the MPP V2.0.1 PTx heading reads "PTx
            // Pre-Compliance Tests MPP V2.0.1".
            string mode = AppController.projectConfiguration.ProjectConfigurationModel.projectModePreCompliance ? "Pre-Compliance" : "Compliance";

            // The suffix is appended at return even when no heading was chosen, so an unmatched
            // mode gives just " - Limited Testcases".
            string substantiallySImilarStatus = AppController.projectConfiguration.ProjectConfigurationModel.isSubstantiallySimilar ? " - Limited Testcases" : "";
            // For TPT hosts, the MPP certification check runs first and the BPP/EPP check only if
            // it fails. If both fail, the heading stays empty.
            if ((FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode == AppModule.MPP_TPT))
            {
                if (StaticHelpers.VerifyMPPCertification(ElteNor.QIHelper._dutProfileTPT, ElteNor.QIHelper.QIAppmodeTPT, DutProfile.Unknown, QIAppMode.RunModeTP, CoilType.Unknown, CoilType.Unknown, 0))
                {
                    switch (ElteNor.QIHelper.QIAppmodeTPT)
                    {
                        // This case prints a fixed "MPP" label, while the later MPP cases print
                        // the DUT profile's enum name instead.
                        case QIAppMode.MPP_20P0:
                            useCaseHeader = "PRx " + mode + " Tests MPP V2.0.1";
                            break;
                        case QIAppMode.MPP_2P1:
                            // Interpolation uses the enum's name, so a profile named Resonant_MPP
                            // in Compliance mode gives "PRx Compliance Tests Resonant_MPP V2.1".
                            useCaseHeader = "PRx " + mode + " Tests " + $"{ElteNor.QIHelper._dutProfileTPT} V2.1";
                            break;
                        case QIAppMode.MPP_2P2P1:
                            useCaseHeader = "PRx " + mode + " Tests " + $"{ElteNor.QIHelper._dutProfileTPT} V2.2.1";
                            break;
                        case QIAppMode.MPP_2P3P1:
                            useCaseHeader = "PRx " + mode + " Tests " + $"{ElteNor.QIHelper._dutProfileTPT} V2.3.1";
                            break;
                        default:
                            useCaseHeader = "";
                            break;
                    }
                }
                else
                    if (StaticHelpers.VerifyBPPEPPCertification(ElteNor.QIHelper._dutProfileTPT, ElteNor.QIHelper.QIAppmodeTPT, DutProfile.Unknown, QIAppMode.RunModeTP, 0))
                {
                    switch (ElteNor.QIHelper.QIAppmodeTPT)
                    {
                        case QIAppMode.BPP_1P3P3:
                            useCaseHeader = "Qi v1.3.3 Power Receiver " + mode + " Tests";
                            break;
                        case QIAppMode.BPP_20P0:
                            useCaseHeader = "Qi v2.0.1 Power Receiver " + mode + " Tests";
                            break;
                        case QIAppMode.BPP_2P1P0:
                            useCaseHeader = "Qi v2.1 Power Receiver " + mode + " Tests";
                            break;
                        case QIAppMode.BPP_2P2P1:
                            useCaseHeader = "Qi v2.2.1 Power Receiver " + mode + " Tests";
                            break;
                        case QIAppMode.BPP_2P3P1:
                            useCaseHeader = "Qi v2.3.1 Power Receiver " + mode + " Tests";
                            break;
                        default:
                            useCaseHeader = "";
                            break;
                    }
                }
            }
            else if (FWAppObj.FWHost.AppMode == AppModule.PTx)
            {
                // PTx hosts only map MPP Qi modes, so a BPP Qi mode here falls to the default and
                // leaves the heading empty.
                switch (LordeLix.QIHelper.QIAppmode)
                {
                    case QIAppMode.MPP_20P0:
                        useCaseHeader = "PTx " + mode + " Tests MPP V2.0.1";
                        break;
                    case QIAppMode.MPP_2P1:
                        useCaseHeader = "PTx " + mode + " Tests " + $"{LordeLix.QIHelper._dutProfile} V2.1";
                        break;
                    case QIAppMode.MPP_2P2P1:
                        useCaseHeader = "PTx " + mode + " Tests " + $"{LordeLix.QIHelper._dutProfile} V2.2.1";
                        break;
                    case QIAppMode.MPP_2P3P1:
                        useCaseHeader = "PTx " + mode + " Tests " + $"{LordeLix.QIHelper._dutProfile} V2.3.1";
                        break;
                    default:
                        useCaseHeader = "";
                        break;
                }
            }
            else if (FWAppObj.FWHost.AppMode == AppModule.BPP_BPT)
            {
                switch (LordeLix.QIHelper.QIAppmode)
                {
                    case QIAppMode.BPP_1P3P3:
                        useCaseHeader = "Power Transmitter " + mode + " Test Cases V1.3.3";
                        // This is the only case that sets the verbose heading; every other path
                        // returns it empty.
                        useCaseHeaderVerbose = "Certified";
                        break;
                    case QIAppMode.BPP_2P0P0:
                        useCaseHeader = "Qi v2.0.0 Power Transmitter " + mode + " Tests";
                        break;
                    case QIAppMode.BPP_20P0:
                        useCaseHeader = "Qi v2.0.1 Power Transmitter " + mode + " Tests";
                        break;
                    case QIAppMode.BPP_2P1P0:
                        useCaseHeader = "Qi v2.1.0 Power Transmitter " + mode + " Tests";
                        break;
                    case QIAppMode.BPP_2P2P1:
                        useCaseHeader = "Qi v2.2.1 Power Transmitter " + mode + " Tests";
                        break;
                    case QIAppMode.BPP_2P3P1:
                        useCaseHeader = "Qi v2.3.1 Power Transmitter " + mode + " Tests";
                        break;
                    default:
                        useCaseHeader = "";
                        break;
                }
            }
            return (useCaseHeader + substantiallySImilarStatus, useCaseHeaderVerbose);
        }

        /// <summary>
        /// Fills retVal.testBkpTestResultsandPath from the "testBkpTestResultsandPath" array of the
        /// project JSON, but only when that list is empty, so entries already loaded are kept. A
        /// null list throws on Count and ends up as an empty list through the catch and finally
        /// blocks.
        /// </summary>
        private static void UpdateTestResultsfromProjFile(TestExecutedDataBackup retVal, JObject jaRR)
        {
            bool bException = false;
            try
            {
                List<TestcaseResultandPath> testList = new List<TestcaseResultandPath>();

                // The as cast gives null when the key is missing or holds a non-array token, and
                // that case is handled as an empty list.
                var testResultandPath = jaRR["testBkpTestResultsandPath"] as JArray;
                if (retVal.testBkpTestResultsandPath.Count == 0)
                {
                    if (testResultandPath != null)
                    {
                        // Entries go into a local list and are assigned only after every ToObject
                        // succeeds, so one bad entry leaves nothing from the JSON in retVal.
                        for (int i = 0; i < testResultandPath.Count; i++)
                            testList.Add(testResultandPath[i].ToObject<TestcaseResultandPath>());
                        retVal.testBkpTestResultsandPath = testList;
                    }
                    else
                        retVal.testBkpTestResultsandPath = new List<TestcaseResultandPath>();
                }
            }
            catch (Exception _e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, _e.GetCurrentClassMethodName());
                bException = true;
            }
            finally
            {
                // After any exception the list is replaced by an empty one, so callers never see
                // null or a stale list.
                if (bException)
                {
                    retVal.testBkpTestResultsandPath = new List<TestcaseResultandPath>();
                }
            }
        }

        /// <summary>
        /// Replaces the leading "MPP_" (or "MPP_V" plus following characters) of matching file
        /// names with the short name for the current Qi mode. Errors are logged at Info level
        /// rather than thrown.
        /// </summary>
        public static void RenameFilesInFolder(string folderPath)
        {
            try
            {
                if (Directory.Exists(folderPath))
                {
                    // The prefix match ignores case, so "mpp_report.csv" is picked up too.
                    List<string> strList = Directory.GetFiles(folderPath)
                                   .Where(file => Path.GetFileName(file).StartsWith("MPP_", StringComparison.OrdinalIgnoreCase))
                                   .ToList();
                    // PTx hosts use the LordeLix Qi mode, and every other host mode uses the TPT
                    // mode.
                    string shotName = AppController.getShotNameForAppMode(FWAppObj.FWHost.AppMode == AppModule.PTx ? LordeLix.QIHelper.QIAppmode : ElteNor.QIHelper.QIAppmodeTPT);
                    // ToList never returns null, so this is simply an early exit when no file
                    // matches.
                    if (strList?.Count == 0) return;
                    foreach (string file in strList)
                    {
                        string fileName = Path.GetFileName(file);
                        string newFileName = fileName;
                        int startindex = 0;
                        // Example: "MPP_Report.csv" keeps "_Report.csv" from index 3, giving
                        // shotName + "_Report.csv".
                        if (fileName.StartsWith("MPP_", StringComparison.OrdinalIgnoreCase)) startindex = 3;
                        // Example: "MPP_V2_Report.csv" takes its substring from index 7, dropping
                        // "MPP_V2_" and giving shotName + "Report.csv", with no underscore kept.
                        if (fileName.StartsWith("MPP_V", StringComparison.OrdinalIgnoreCase)) startindex = 7;//also delete Ver string
                        newFileName = shotName + fileName.Substring(startindex);
                        string newFilePath = Path.Combine(folderPath, newFileName);
                        // An existing target is never overwritten. That file keeps its old name
                        // and the skip is logged.
                        if (!File.Exists(newFilePath))
                            File.Move(file, newFilePath);
                        else
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "File " + newFileName + " already exists in " + folderPath + ". Skipping rename.");
                    }
                }
            }
            catch (Exception _e)
            {
                // An exception from one file ends the loop, so later files keep their MPP_ names.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, System.Reflection.MethodBase.GetCurrentMethod().Name + " -> " + _e.ToString());
            }
        }

        public static void UpdateTestNotRequiredSet(List<TestCaseDetails> qiTestList)
        {
            // The flag makes the subtraction happen once: after the first non-null call sets it,
            // later calls return at once. A null list returns without setting it.
            if (qiTestList == null || IsInformationModeCountUpdateRequired) return; // ensure no repeated update        
            
            // Names are taken from the TPT not-required list only for TPT hosts outside
            // information mode. Otherwise the set is empty, the count drops by zero, and the flag
            // is still set.
            var testNotRequired = (FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode == AppModule.MPP_TPT) && !FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.IsInformationMode) ? new HashSet<string>(ElteNor.QIHelper.brivatraTestDev_TPT._TestNotRequiredtoSaveOverallreport) : new HashSet<string>();

            // Only names present in the passed list count, and the HashSet collapses repeats. For
            // a list holding test A twice and test B with only A not required, the set is {A} and
            // the count drops by 1.
            testNotRequiredSet = new HashSet<string>(
                qiTestList.Where(x => testNotRequired.Contains(x.TestCaseEnum.ToString())).Select(x => x.TestCaseEnum.ToString()));

            // subtract count
            TotalMOITestCaseCountWithoutCoil -= testNotRequiredSet.Count;
            IsInformationModeCountUpdateRequired = true;
        }

        public static void ResetPowerChartData()
        {
            try
            {
                // Power transfer info is reset in every mode, chart data only for TPT hosts, and a
                // null object is skipped.
                FWAppObj.FWHost.PowerTransferInfo?.ResetValues();
                if ((FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode == AppModule.MPP_TPT))
                {
                    FWAppObj.FWHost.PowerChartDataModel?.ResetValues();
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// Handles four element types, and any other T returns an empty list. Items whose chapter
        /// has no sequence entry for the current CTS version are dropped. The rest are ordered by
        /// chapter SEQUENCEORDER, then by test ID parsed with DBHelper.ParseVersion and compared
        /// with CompareVersionArrays, then by database ID.
        /// </summary>
        public static List<T> SortChaptersBySequenceOrder<T>(List<T> collections)
        {
            // The lookup is keyed by chapter name and then by CTS version, giving the entry whose
            // SEQUENCEORDER drives the sort.
            var chapterSeq = AppController.DatabaseQueriedData.GetCustoumChapterSequenceDetails();
            CTS_Version CurrCertifiaction = AppController.DatabaseQueriedData.GetCTS_Version(DecodeHelper.DecodedAppmode);
            List<T> retVal = new List<T>(); ;
            try
            {
                var type = typeof(T);
                if (type == typeof(QiTestCaseModel))
                {
                    var tcQiChapters = collections.Cast<QiTestCaseModel>().ToList();
                    var qiSortedchapter = tcQiChapters
                        .Where(ch => chapterSeq.ContainsKey(ch.CHAPTER_NAME) && chapterSeq[ch.CHAPTER_NAME].ContainsKey(CurrCertifiaction))
                        .OrderBy(ch => chapterSeq[ch.CHAPTER_NAME][CurrCertifiaction].SEQUENCEORDER)
                        .ThenBy(tc => DBHelper.ParseVersion(tc.TESTCASE_ID), Comparer<int[]>.Create(DBHelper.CompareVersionArrays))
                        .ThenBy(tc => tc.ID)
                        .ToList();
                    retVal = qiSortedchapter.Cast<T>().ToList();
                }
                else if (type == typeof(TestCaseDetails))
                {
                    var tcChapters = collections.Cast<TestCaseDetails>().ToList();
                    var ktrChapters = tcChapters
                        .Where(ch => chapterSeq.ContainsKey(ch.TestDetailsfromSpecVersion?._chapter) &&
                                    chapterSeq[ch.TestDetailsfromSpecVersion?._chapter].ContainsKey(CurrCertifiaction))
                        .OrderBy(ch => chapterSeq[ch.TestDetailsfromSpecVersion?._chapter][CurrCertifiaction].SEQUENCEORDER)
                        .ThenBy(tc => DBHelper.ParseVersion(tc.TestDetailsfromSpecVersion?._testID), Comparer<int[]>.Create(DBHelper.CompareVersionArrays))
                        .ThenBy(tc => tc.DatabaseID)
                        .ToList();
                    retVal = ktrChapters.Cast<T>().ToList();
                }
                else if (type == typeof(CTS_ChapterGroup))
                {
                    // For chapter groups the input collection is ignored. The result holds every
                    // CTS_ChapterGroup value whose name has a sequence entry for the current
                    // version.
                    var sortedChapters = Enum.GetValues(typeof(CTS_ChapterGroup)).Cast<CTS_ChapterGroup>()
                                             .Where(ch => chapterSeq.ContainsKey(ch.ToString()) && chapterSeq[ch.ToString()].ContainsKey(CurrCertifiaction))
                                             .OrderBy(ch => chapterSeq[ch.ToString()][CurrCertifiaction].SEQUENCEORDER)
                                             .ToList();
                    retVal = sortedChapters.Cast<T>().ToList();
                }
                else if (type == typeof(ResultsKeeperInfo))
                {
                    var ktrChapters = collections.Cast<ResultsKeeperInfo>().ToList();
                    var sortedChapters = ktrChapters
                        .Where(ch => chapterSeq.ContainsKey(ch?.updatedTestCaseDetails?.TestDetailsfromSpecVersion?._chapter) &&
                                    chapterSeq[ch?.updatedTestCaseDetails?.TestDetailsfromSpecVersion?._chapter].ContainsKey(CurrCertifiaction))
                        .OrderBy(ch => chapterSeq[ch?.updatedTestCaseDetails?.TestDetailsfromSpecVersion?._chapter][CurrCertifiaction].SEQUENCEORDER)
                        .ThenBy(tc => DBHelper.ParseVersion(tc?.updatedTestCaseDetails?.TestDetailsfromSpecVersion?._testID), Comparer<int[]>.Create(DBHelper.CompareVersionArrays))
                        .ThenBy(tc => tc?.updatedTestCaseDetails?.DatabaseID)
                        .ToList();
                    retVal = sortedChapters.Cast<T>().ToList();
                }

            }
            catch (Exception _e)
            {
                // retVal is assigned only after a full sort, so any failure returns the empty list
                // created above.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, _e.GetCurrentClassMethodName());
            }
            return retVal;
        }
    }
}
