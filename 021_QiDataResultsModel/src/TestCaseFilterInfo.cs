/*
 * Chooses which test cases from the full table in AppController.DatabaseQueriedData are offered
 * for a run. Callers set the filter properties and requiredESDFValues, then call
 * GetFilteredTestCases. That method applies the filters in a fixed order as a lazy LINQ chain and
 * materializes it with ToList at the end. The substantially-similar and ESDF steps enumerate the
 * chain earlier and return lists. Both of those steps build a ConditionEvaluator from
 * requiredESDFValues. Only the ESDF step uses the two valmedex tables loaded in the constructor.
 */
using AppFrameWork;
using SQLiteORM;
using System;
using System.Collections.Generic;
using System.Linq;
using SQLiteORM.C3Models;
using QiTestCaseModel = SQLiteORM.C3Models.QiTestCaseModel;
using System.Data;
using AppFrameWork.DataBaseInfo;
using static AppFrameWork.MOIConfiguration.HelperMethods;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using AppFrameWork.MOIConfiguration;

namespace QiDataResultsModel
{
    public class TestCaseFilterInfo
    {
        public bool IsLicenseEnabled { get; set; }
        public HWType HardWareType { get; set; }
        public CTS_Version Certification { get; set; }
        public PowerProfile PowerProfile { get; set; }
        public bool IsPositionFilter { get; set; }
        public bool IsCoilFilter { get; set; }
        /// <summary>
        /// Item1 turns on the exclusion and Item2 lists TEST_NAME values to drop. Item2 must be
        /// non-null whenever Item1 is true and the host is in simple mode, because the filter calls
        /// Contains on it.
        /// </summary>
        public (bool, List<string>) IsSimpleMode { get; set; }

        public bool IsTTVTestCaseRequired { get; set; }

        public List<SupportedPowerProfile> SupportedPowerProfiles { get; set; }

        public bool IsEsdfFilterRequired { get; set; }

        public bool isSubstantiallySimilar { get; set; }
        /// <summary>
        /// The filter methods read this dictionary when they build their evaluator during
        /// GetFilteredTestCases, so it has to be filled before that call.
        /// </summary>
        public Dictionary<ESDFElement, object> requiredESDFValues { get; set; }
        /// <summary>
        /// Keyed by a test case's NOTALINFO value; each entry lists the valmedex ids that apply to
        /// that case.
        /// </summary>
        private readonly Dictionary<int, QiValmedexMapping> valmedexMappingDB = null;
        /// <summary>
        /// Keyed by the valmedex ids taken from a mapping's ValmedexApplicability; each entry gives
        /// a notice number and an optional ESDF condition.
        /// </summary>
        private readonly Dictionary<int, ValmedexInfoView> valmedexDetailsDB = null;

        /// <summary>
        /// Reads the valmedex mapping tables and the substantially-similar flag once, at construction.
        /// Changes made to them after the object is built are not seen.
        /// </summary>
        public TestCaseFilterInfo()
        {
            IsLicenseEnabled = false;
            HardWareType = HWType.NONE;
            Certification = CTS_Version.NONE;
            PowerProfile = PowerProfile.NONE;
            IsPositionFilter = false;
            IsCoilFilter = false;
            IsSimpleMode = (false, null);
            IsTTVTestCaseRequired = false;
            SupportedPowerProfiles = new List<SupportedPowerProfile>();
            IsEsdfFilterRequired = false;
            requiredESDFValues = new Dictionary<ESDFElement, object>();
            valmedexMappingDB = AppController.DatabaseQueriedData.GetValmedexMappingDB();
            valmedexDetailsDB = AppController.DatabaseQueriedData.GetValmedexViewInfoDB();
            isSubstantiallySimilar = AppController.projectConfiguration.ProjectConfigurationModel.isSubstantiallySimilar;
        }

        public List<QiTestCaseModel> GetFilteredTestCases()
        {
            // Checked before any database access; without a license the caller gets a new empty
            // list.
            if (!IsLicenseEnabled)
            {
                return new List<QiTestCaseModel>();
            }
            //Get Test Cases
            IEnumerable<QiTestCaseModel> filteredTestCases = AppController.DatabaseQueriedData.GetTestCaseCompleteDetailsDB().Values.AsEnumerable();
            // A value of NONE for hardware type or certification means that field is not filtered
            // at all.
            if (HardWareType != HWType.NONE)
                filteredTestCases = filteredTestCases.Where(x => x.HW_TYPE == HardWareType);
            if (Certification != CTS_Version.NONE)
                filteredTestCases = filteredTestCases.Where(x => x.CTS_VERSION == Certification);
            // This step runs before the power profile, position, coil and simple-mode filters. It
            // enumerates the chain built so far at once rather than lazily.
            if (isSubstantiallySimilar)
                filteredTestCases = FilterWithSubstantialConditions(filteredTestCases);
            // Matches the profile name as a whole underscore-separated token. For APP this keeps
            // "APP", "BPP_APP", "APP_EPP" and "BPP_APP_EPP" but not "MAPP". The step is skipped
            // when IsEsdfFilterRequired is set, leaving the ESDF step to decide.
            if (!IsEsdfFilterRequired && PowerProfile != PowerProfile.NONE)
                filteredTestCases = filteredTestCases.Where(x => x.POWER_PROFILE == $"{PowerProfile}"
                                                            || x.POWER_PROFILE.EndsWith($"_{PowerProfile}")
                                                            || x.POWER_PROFILE.StartsWith($"{PowerProfile}_")
                                                            || x.POWER_PROFILE.Contains($"_{PowerProfile}_"));
            // Needs a concrete profile because IsPositionMatch picks the position column from it.
            if (IsPositionFilter && PowerProfile != PowerProfile.NONE)
                filteredTestCases = filteredTestCases.Where(x => IsPositionMatch(x, PowerProfile, CommonHelper.PositionFilter));
            if (IsCoilFilter)
                filteredTestCases = filteredTestCases.Where(x => CommonHelper.CoilFilter.Contains(x.COIL_TYPE));
            // Excludes names only when both the flag and the host's own simple-mode state are on.
            if (IsSimpleMode.Item1 && FWAppObj.FWHost.isSimpleMode)
                filteredTestCases = filteredTestCases.Where(x => !(IsSimpleMode.Item2.Contains(x.TEST_NAME)));
            // To Dsiable TTV testcase execution when current volatile mode doesnt allow STR record command
            if (!IsTTVTestCaseRequired && FWAppObj.FWHost.AppMode == AppModule.WPTTV)
            {
                var ttvChapters = new List<CTS_ChapterGroup>() { CTS_ChapterGroup.CHAPTER__9s1, CTS_ChapterGroup.CHAPTER_9s2 };
                if (!AppController.projectConfiguration.ProjectConfigurationModel.projectModePreCompliance)
                    ttvChapters.Add(CTS_ChapterGroup.CHAPTER_9s6);

                // CHAPTER_NAME is stored as text and parsed to CTS_ChapterGroup for each case. 9s1
                // and 9s2 are always excluded here; 9s6 is excluded only outside pre-compliance
                // mode.
                filteredTestCases = filteredTestCases.Where(x => !ttvChapters.Contains(x.CHAPTER_NAME.ParseEnumFromDB<CTS_ChapterGroup>()));
            }
            // Runs last, so it sees only the cases that passed every earlier filter.
            if (IsEsdfFilterRequired)
                filteredTestCases = FilterWithTCApplicableValmedex(filteredTestCases);
            return filteredTestCases.ToList();
        }
        /// <summary>
        /// A test case is kept if any active valmedex that belongs to the current certification has an
        /// ESDF condition that evaluates true. If no such valmedex applies at all, the test case's own
        /// ESDFCONDITION decides instead. A case with neither kind of condition is dropped.
        /// </summary>
        private IEnumerable<QiTestCaseModel> FilterWithTCApplicableValmedex(IEnumerable<QiTestCaseModel> filteredTestCases)
        {
            try
            {
                // Count() enumerates the incoming sequence once for this log line, and the loop
                // below enumerates it again.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.PROCESS, $"Before ESDF Filtered test cases count => {filteredTestCases.Count()}");
                List<QiTestCaseModel> ESDFFilteredTestCases = new List<QiTestCaseModel>();
                // This description text is matched as a substring against each valmedex's
                // appModeDescription.
                var certification = AppController.DatabaseQueriedData.GetCTS_QiAPPMode(this.Certification).GetEnumDescription(true);
                var evaluator = new ConditionEvaluator(requiredESDFValues);
                // Holds the notice numbers of active valmedex entries for this certification. A
                // null valmedex configuration gives an empty set, so every case then falls back to
                // its own ESDFCONDITION.
                var availableValmedexList = AppController.projectConfiguration.TesterConfigurationModel.valmedex?.Where(n => n.Value.isActive && n.Value.appModeDescription.Contains(certification)).Select(n => n.Key.GetValmedexNumberFromENUM()).ToHashSet() ?? new HashSet<string>();
                bool valmedexApplicable = false;
                foreach (var testCase in filteredTestCases)
                {
                    valmedexApplicable = false;
                    if (availableValmedexList.Any() && valmedexMappingDB.TryGetValue(testCase.NOTALINFO, out QiValmedexMapping valmedexInfo))
                    {
                        // The HashSet drops duplicate ids, so each valmedex is evaluated at most
                        // once per test case.
                        var valmedexAppicability = new HashSet<int>(valmedexInfo.NOTALCOLLECTION.ValmedexApplicability);
                        foreach (var valmedexDb in valmedexAppicability)
                        {
                            if (valmedexDetailsDB.TryGetValue(valmedexDb, out ValmedexInfoView valmedexViewInfo) && availableValmedexList.Contains(valmedexViewInfo.NOTICENUMBER) && !string.IsNullOrEmpty(valmedexViewInfo.ESDFCONDITION))
                            {
                                // The stored condition may be a single object or an object keyed
                                // by test name. When the current TEST_NAME is present, its nested
                                // object becomes the condition. If that value is not a JSON
                                // object, the cast throws and the catch below handles it.
                                var token = JObject.Parse(valmedexViewInfo.ESDFCONDITION);
                                if (token.TryGetValue(testCase.TEST_NAME, out JToken condition))
                                {
                                    token = (JObject)condition;
                                }
                                // Set before evaluation. A valmedex that applies but evaluates false
                                // still stops the fallback to the test case's own condition.
                                valmedexApplicable = true;
                                if (evaluator.EvaluateCondition(token))
                                {
                                    ESDFFilteredTestCases.Add(testCase);
                                    // Break so that a test case is added at most once through the
                                    // valmedex path.
                                    break;
                                }
                            }
                        }
                    }
                    // Fallback applies only when no valmedex qualified for this case. A case with
                    // an empty ESDFCONDITION is then dropped.
                    if ((!valmedexApplicable) && !string.IsNullOrEmpty(testCase.ESDFCONDITION) && evaluator.EvaluateCondition(JObject.Parse(testCase.ESDFCONDITION)))
                    {
                        ESDFFilteredTestCases.Add(testCase);
                    }
                }
                // Cases are kept in their original order.
                filteredTestCases = new List<QiTestCaseModel>(ESDFFilteredTestCases);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.PROCESS, $"After ESDF Filtered test cases count => {filteredTestCases.Count()}");
            }
            catch (Exception ex)
            {
                // If anything fails before the reassignment above, filteredTestCases is still the
                // input sequence. The method then returns every case it received and discards the
                // partial list.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return filteredTestCases;
        }

        /// <summary>
        /// Keeps only cases flagged SUBSTANTIALTESTCASE. An empty SUBSTANTIALCONDITION keeps a
        /// flagged case unconditionally; otherwise its JSON condition must evaluate true. On an
        /// exception the unfiltered input is returned, as in the ESDF step.
        /// </summary>
        private IEnumerable<QiTestCaseModel> FilterWithSubstantialConditions(IEnumerable<QiTestCaseModel> filteredTestCases)
        {
            try
            {
                List<QiTestCaseModel> SubstantiallySimialarFilteredTestCases = new List<QiTestCaseModel>();
                var evaluator = new ConditionEvaluator(requiredESDFValues);
                foreach (var testCase in filteredTestCases)
                {
                    if (testCase.SUBSTANTIALTESTCASE && (string.IsNullOrEmpty(testCase.SUBSTANTIALCONDITION) || evaluator.EvaluateCondition(JObject.Parse(testCase.SUBSTANTIALCONDITION))))
                    {
                        SubstantiallySimialarFilteredTestCases.Add(testCase);
                    }
                }
                filteredTestCases = new List<QiTestCaseModel>(SubstantiallySimialarFilteredTestCases);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return filteredTestCases;
        }

        /// <summary>
        /// Picks the coil position column that matches the profile. MCPE and MCPM use their own
        /// columns. APP uses APP_COIL_POSITION only when POWER_PROFILE contains "BPP" anywhere:
        /// "BPP_APP" checks APP_COIL_POSITION, while "APP_EPP" falls through to COIL_POSITION.
        /// Every other profile checks COIL_POSITION.
        /// </summary>
        private bool IsPositionMatch(QiTestCaseModel x, PowerProfile supportedProfile, List<string> positionFilterSet)
        {
            switch (supportedProfile)
            {
                case PowerProfile.MCPE:
                    return positionFilterSet.Contains(x.MCPE_COIL_POSITION);
                case PowerProfile.MCPM:
                    return positionFilterSet.Contains(x.MCPM_COIL_POSITION);
                case PowerProfile.APP:
                    if (x.POWER_PROFILE.Contains($"{SupportedPowerProfile.BPP}"))
                        return positionFilterSet.Contains(x.APP_COIL_POSITION);
                    break;
            }
            return positionFilterSet.Contains(x.COIL_POSITION);
        }
    }
}
