/*
 * Static helpers shared by the TPR test cases. They build per-mode test lists from filtered
 * database rows and pick the licence and allowed power profiles from the certification and DUT
 * profile. They also supply PRMC codes and capture settings, turn measurements into report objects
 * and find two signal levels with a histogram. The rest starts load ramps and manual FOD runs on
 * the tester, copies scope files and writes packet logs. All state is static: the constructor
 * stores the controller helper that LoadRamp and FODtestCase dereference, so an instance must be
 * created before either runs. GetAllTestList depends on FilterAllTestCases, which builds on
 * GetDefaultTestCaseFilterInfo and the licence lookup.
 */
using AppFrameWork;
using AppFrameWork.DataBaseInfo;
using LordeLix;
using Newtonsoft.Json;
using QiDataResultsModel;
using QiDataResultsModel.Models;
using SQLiteORM.C3Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using WelriNo;

namespace QiDataModelTPR
{
    /// <summary>
    /// Module-level helpers of the TPR side: the controller helper the host works through, the
    /// test lists for the UI (from the test-case database), the licence check for the selected
    /// certification, PRMC codes, per-test capture settings, packet logging and the small
    /// calculations and result mappings that test cases share (the TPR twin of ModuleHelperTPT).
    /// </summary>
    public class ModuleHelperTPR
    {
        /// <summary>
        /// Bin count of the level histogram in CalculateVHighVLow; the bin width is the voltage
        /// window divided by it.
        /// </summary>
        private const int NUMBER_OF_HISTOGRAM_BINS = 256;
        /// <summary>
        /// Returned by GetRandomPRMC when no code is configured, and kept out of the codes
        /// ConfigureRandomPRMC draws.
        /// </summary>
        private const uint DEFAULT_PRMC = 0x010E;

        /// <summary>
        /// Its LoadRamp and FODStartTestCase flags are set to true once LoadRamp or FODtestCase has
        /// started a run.
        /// </summary>
        public static EnableButtonModel btnClickHelper = new EnableButtonModel();
        /// <summary>
        /// Null until a ModuleHelperTPR is constructed. LoadRamp and FODtestCase dereference it.
        /// </summary>
        public static ControllerHelperTPR m_controllerHelper = null;
        public static bool fodReachedMaxTemp = false;
        public static ModeOfRunningScope scopeModeOfRun = ModeOfRunningScope.ExercisePrintSave;
        /// <summary>Offset in mA taken off the rectified current before the multiplication factor.</summary>
        public static int RectifiedCurrentOffsetVal = 0;

        public ModuleHelperTPR(string APPMode)
        {
            // Writes a static field, so each new instance replaces the controller helper for every
            // static caller.
            m_controllerHelper = ControllerHelperTPR.GetControllerHelper(APPMode);
        }

        public static string GetTestCaseDisplayName(ComplianceTestEnum testCaseEnum)
        {
            // Stays "XXX" when the description lookup throws; the exception is logged, not
            // rethrown.
            string testNameRetVal = "XXX";
            try
            {
                testNameRetVal = EnumHelper.GetEnumDescription(testCaseEnum, true);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ModuleHelperTPR : GetTestCaseDisplayName() : ", ex);
            }
            return testNameRetVal;
        }

        /// <summary>
        /// Returns its argument unchanged.
        /// </summary>
        public static string GettestID(String str)
        {
            return str;
        }

        #region Test lists

        /// <summary>
        /// Builds the test-case list of the given mode from the filtered database rows, all under
        /// that one mode key; each case carries its spec version, chapter, profile, coil and
        /// dependencies.
        /// </summary>
        public static Dictionary<QIAppMode, List<TestCaseDetails>> GetAllTestList(bool nulllist, QIAppMode qIAppMode)
        {
            var retVal = new Dictionary<QIAppMode, List<TestCaseDetails>>();
            try
            {
                // The whole loop sits in one try, so an exception on any row ends it. The
                // dictionary then holds only the cases added before that row.
                foreach (QiTestCaseModel testCaseData in FilterAllTestCases(qIAppMode))
                {
                    ComplianceTestEnum testcaseEnum = DBHelper.ParseEnumFromDB<ComplianceTestEnum>(testCaseData.TEST_NAME);
                    CTS_ChapterGroup chapterEnum = DBHelper.ParseEnumFromDB<CTS_ChapterGroup>(testCaseData.CHAPTER_NAME);
                    SupportedPowerProfile powerprofileEnum = DBHelper.ParseEnumFromDB<SupportedPowerProfile>(testCaseData.POWER_PROFILE);
                    CoilType coilType = DBHelper.ParseEnumFromDB<CoilType>(testCaseData.COIL_TYPE);

                    List<ComplianceTestEnum> tcTestDependentNames = new List<ComplianceTestEnum>();
                    Dictionary<string, object> tcTestDependencyFields = new Dictionary<string, object>();
                    // The lists start empty, but a dependency whose TestNames or RequiredFields is
                    // null assigns null through ?., so both test fields can end up null. A
                    // duplicate key in RequiredFields makes ToDictionary throw, which ends the
                    // loop as above.
                    if (testCaseData.TESTCASEDEPENDENCY != null)
                    {
                        tcTestDependentNames = testCaseData.TESTCASEDEPENDENCY.TestNames?.Select(x => DBHelper.ParseEnumFromDB<ComplianceTestEnum>(x)).ToList();
                        tcTestDependencyFields = testCaseData.TESTCASEDEPENDENCY.RequiredFields?.ToDictionary(x => x.Key, x => x.Value);
                    }

                    TestGroup testGrp;
                    // The parse result is ignored. When the group text does not parse, testGrp is
                    // default(TestGroup).
                    Enum.TryParse(testcaseEnum.GetTestGroupEnum(), out testGrp);
                    TestCaseDetails testCase = new TestCaseDetails(testcaseEnum, testCaseData.TEST_DESCRIPTION, testGrp, testCaseData.TEST_NAME, false, qIAppMode)
                    {
                        m_TestDetailsfromSpecVersion = new TestChangeData(testCaseData.TESTCASE_ID, testCaseData.TESTCASE_ID != null ? testCaseData.TC_SHORT_NAME.Replace(testCaseData.TESTCASE_ID, "") : testCaseData.TC_SHORT_NAME,
                            string.Format("{0}", chapterEnum),
                            string.Format("{0}", powerprofileEnum)),
                        m_ChapterGroup = chapterEnum,
                    };
                    testCase.TestResultObject.iSupportProfile = powerprofileEnum;
                    testCase.TestResultObject.TestCoilType = coilType;
                    testCase.m_TestDetailsfromSpecVersion.SelectedSpecVersion = AppController.DatabaseQueriedData.GetCTS_QiAPPMode(testCaseData.CTS_VERSION);
                    // An ID that is not an integer leaves dbID, and so DatabaseID, at 0.
                    _ = int.TryParse(testCaseData.ID, out int dbID);
                    testCase.DatabaseID = dbID;
                    testCase.testDependencyFields = tcTestDependencyFields;
                    testCase.testDependentNames = tcTestDependentNames;
                    testCase.MoiEnumValue = qIAppMode;

                    // Every case goes under the one requested mode key. If no row passes the
                    // filter, the dictionary is returned without that key, not with an empty list.
                    if (!retVal.ContainsKey(qIAppMode))
                        retVal[qIAppMode] = new List<TestCaseDetails>();
                    retVal[qIAppMode].Add(testCase);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ModuleHelperTPR : GetAllTestList() : ", ex);
            }
            return retVal;
        }

        /// <summary>The Qi v1.2.4 tests of the C3 tester.</summary>
        public static Dictionary<QIAppMode, List<TestCaseDetails>> Get_All_C3Tests(bool nulllist)
        {
            return GetAllTestList(nulllist, QIAppMode.V_1_2_4);
        }

        /// <summary>The Qi v1.3 tests of the C3 tester.</summary>
        public static Dictionary<QIAppMode, List<TestCaseDetails>> Get_All_C3Tests_V1_3(bool nulllist)
        {
            return GetAllTestList(nulllist, QIAppMode.V_1_3);
        }

        public static Dictionary<QIAppMode, List<TestCaseDetails>> Get_All_PpdeTests(bool nulllist)
        {
            // Like the other wrappers, this returns at most one key, the requested mode.
            return GetAllTestList(nulllist, QIAppMode.Quavilor_PPDE);
        }

        public static Dictionary<QIAppMode, List<TestCaseDetails>> Get_All_Ppde_2_0Tests(bool nulllist)
        {
            return GetAllTestList(nulllist, QIAppMode.Quavilor_PPDE_2_0);
        }

        public static Dictionary<QIAppMode, List<TestCaseDetails>> GetAllTechDevelopmentTests(bool nulllist)
        {
            return GetAllTestList(nulllist, QIAppMode.Technology_Development);
        }

        /// <summary>Groups test cases by their chapter, in list order.</summary>
        public static Dictionary<string, List<TestCaseDetails>> filterQiTestcases(List<TestCaseDetails> mainList)
        {
            Dictionary<string, List<TestCaseDetails>> subTestList = new Dictionary<string, List<TestCaseDetails>>();
            foreach (TestCaseDetails tcObj in mainList)
            {
                // Cases without spec-version details are grouped under the empty-string chapter.
                // Within a chapter the input order is kept.
                string chapter = tcObj.m_TestDetailsfromSpecVersion?._chapter ?? "";
                if (!subTestList.ContainsKey(chapter))
                    subTestList[chapter] = new List<TestCaseDetails>();
                subTestList[chapter].Add(tcObj);
            }
            return subTestList;
        }

        /// <summary>
        /// The default filter: current certification, DUT profile, the profiles the licence
        /// allows and the project's ESDF values.
        /// </summary>
        public static TestCaseFilterInfo GetDefaultTestCaseFilterInfo()
        {
            // The licence and allowed profiles always come from the current QIHelper.QIAppmode.
            // FilterAllTestCases replaces only Certification, so a list requested for another mode
            // still uses the current mode's licence.
            var sp_struct = GetSupportedProfileAndLicense_TPR();
            return new TestCaseFilterInfo()
            {
                IsLicenseEnabled = sp_struct.isLicenseEnabled,
                HardWareType = FWAppObj.FWHost.AppMode == AppModule.MPP_TPR ? SQLiteORM.HWType.MPP_TPR : SQLiteORM.HWType.C3_TPR,
                Certification = AppController.DatabaseQueriedData.GetCTS_Version(QIHelper.QIAppmode),
                PowerProfile = AppController.DatabaseQueriedData.GetPowerProfile(QIHelper._dutProfile),
                SupportedPowerProfiles = sp_struct.supportedProfiles,
                requiredESDFValues = AppController.projectConfiguration.EsdfConfigurationModel.AllESDFFields,
                IsEsdfFilterRequired = true
            };
        }

        public static List<QiTestCaseModel> FilterAllTestCases(QIAppMode qIAppMode)
        {
            var tcfilter = GetDefaultTestCaseFilterInfo();
            // Swaps in the CTS version of the requested mode before the database filter runs.
            tcfilter.Certification = AppController.DatabaseQueriedData.GetCTS_Version(qIAppMode);
            tcfilter.IsEsdfFilterRequired = true;
            return tcfilter.GetFilteredTestCases();
        }

        #endregion

        #region Licence

        /// <summary>
        /// The power profiles the licence of the selected certification allows for the DUT
        /// profile, whether that licence is valid on the tester, and the licence itself.
        /// </summary>
        public static (List<SupportedPowerProfile> supportedProfiles, bool isLicenseEnabled, C3_hardwareLicense license)
            GetSupportedProfileAndLicense_TPR()
        {
            var powerprofile = new List<SupportedPowerProfile>();
            C3_hardwareLicense license = C3_hardwareLicense.NONE;
            DutProfile profile = QIHelper._dutProfile;
            // EPP5 counts as EPP here, so the EPP licence branches also cover EPP5 DUTs.
            bool isEPP = profile == DutProfile.EPP || profile == DutProfile.EPP5;

            switch (QIHelper.QIAppmode)
            {
                case QIAppMode.MPP:
                    license = C3_hardwareLicense.MPP_PTx_Compliance;
                    break;
                case QIAppMode.MPP_V2_1:
                    license = C3_hardwareLicense.MPP_PTx_ComplianceV2_1;
                    break;
                case QIAppMode.MPP_V2_2:
                case QIAppMode.MPP_V2_2_1:
                    // The APP power-profile check comes first. For example, MPP_V2_2 with an MPP15
                    // DUT and no APP profile gives MPP_PTx_ComplianceV2_2_15, and any other
                    // non-APP profile gives MPP_PTx_ComplianceV2_2.
                    license = QIHelper.IsAPPPowerProfile() ? C3_hardwareLicense.APP_PTx_ComplianceV2_2
                        : profile == DutProfile.MPP15 ? C3_hardwareLicense.MPP_PTx_ComplianceV2_2_15 : C3_hardwareLicense.MPP_PTx_ComplianceV2_2;
                    break;
                case QIAppMode.MPP_V2_3_0:
                case QIAppMode.MPP_V2_3_1:
                    license = QIHelper.IsAPPPowerProfile() ? C3_hardwareLicense.APP_PTx_ComplianceV2_3
                        : profile == DutProfile.MPP15 ? C3_hardwareLicense.MPP_PTx_ComplianceV2_3_15 : C3_hardwareLicense.MPP_PTx_ComplianceV2_3;
                    break;
                case QIAppMode.V_1_2_4:
                case QIAppMode.BPP_V1_2_4:
                case QIAppMode.EPP_V1_2_4:
                case QIAppMode.BPP_and_EPP_V1_2_4:
                    license = isEPP ? C3_hardwareLicense.QI_V1_2_4_EPP : C3_hardwareLicense.QI_V1_2_4_BPP;
                    break;
                case QIAppMode.Quavilor_PPDE:
                    license = C3_hardwareLicense.Quavilor_V1_1_PPDE;
                    break;
                case QIAppMode.Quavilor_PPDE_2_0:
                    license = C3_hardwareLicense.Quavilor_PPDE_V2_0;
                    break;
                case QIAppMode.V_2_0_0:
                case QIAppMode.V_2_0_1:
                case QIAppMode.BPP_V_2_0_1:
                case QIAppMode.EPP_V_2_0_1:
                    license = isEPP ? C3_hardwareLicense.Qi_PTx_EPP_EPP5_V2_0_1 : C3_hardwareLicense.Qi_PTx_BPP_V2_0_1;
                    break;
                case QIAppMode.V_2_1:
                    license = isEPP ? C3_hardwareLicense.Qi_PTx_EPP_EPP5_V2_1 : C3_hardwareLicense.Qi_PTx_BPP_V2_1;
                    break;
                case QIAppMode.V_2_2:
                case QIAppMode.V_2_2_1:
                    license = isEPP ? C3_hardwareLicense.Qi_PTx_EPP_EPP5_V2_2_0 : C3_hardwareLicense.Qi_PTx_BPP_V2_2_0;
                    break;
                case QIAppMode.V_2_3_0:
                case QIAppMode.V_2_3_1:
                    license = isEPP ? C3_hardwareLicense.Qi_PTx_EPP_EPP5_V2_3 : C3_hardwareLicense.Qi_PTx_BPP_V2_3;
                    break;
                default:
                    // The range test depends on the declaration order of QIAppMode: every mode
                    // declared from V_1_3 through BPP_EPP_EPP5_V1_3_3 gets a v1.3 licence. EPP5 is
                    // tested before isEPP because isEPP is also true for EPP5. Modes outside the
                    // range leave the licence at NONE.
                    if (QIHelper.QIAppmode >= QIAppMode.V_1_3 && QIHelper.QIAppmode <= QIAppMode.BPP_EPP_EPP5_V1_3_3)
                        license = profile == DutProfile.EPP5 ? C3_hardwareLicense.QI_V1_3_EPP5 : isEPP ? C3_hardwareLicense.QI_V1_3_EPP : C3_hardwareLicense.QI_V1_3_BPP;
                    break;
            }

            // NONE short-circuits, so IsLicenseValid is never asked about it. An invalid or
            // missing licence returns an empty profile list.
            bool isLicenseEnabled = license != C3_hardwareLicense.NONE && AppController.IsLicenseValid(license);
            if (isLicenseEnabled)
            {
                // Each DUT profile also allows the lower profiles of its family. For example, EPP5
                // gives BPP and EPP5, and MPP25 gives MPP, MPP15 and MPP25. A DUT profile not
                // listed gives an empty list even with a valid licence.
                switch (profile)
                {
                    case DutProfile.BPP:
                        powerprofile.Add(SupportedPowerProfile.BPP);
                        break;
                    case DutProfile.EPP:
                        powerprofile.Add(SupportedPowerProfile.BPP);
                        powerprofile.Add(SupportedPowerProfile.EPP);
                        break;
                    case DutProfile.EPP5:
                        powerprofile.Add(SupportedPowerProfile.BPP);
                        powerprofile.Add(SupportedPowerProfile.EPP5);
                        break;
                    case DutProfile.MPP15:
                        powerprofile.Add(SupportedPowerProfile.MPP);
                        powerprofile.Add(SupportedPowerProfile.MPP15);
                        break;
                    case DutProfile.MPP:
                    case DutProfile.MPP25:
                        powerprofile.Add(SupportedPowerProfile.MPP);
                        powerprofile.Add(SupportedPowerProfile.MPP15);
                        powerprofile.Add(SupportedPowerProfile.MPP25);
                        break;
                    case DutProfile.APP15:
                        powerprofile.Add(SupportedPowerProfile.APP);
                        powerprofile.Add(SupportedPowerProfile.APP15);
                        break;
                    case DutProfile.APP:
                    case DutProfile.APP25:
                        powerprofile.Add(SupportedPowerProfile.APP);
                        powerprofile.Add(SupportedPowerProfile.APP15);
                        powerprofile.Add(SupportedPowerProfile.APP25);
                        break;
                    case DutProfile.MCPE:
                        powerprofile.Add(SupportedPowerProfile.MCPE);
                        break;
                }
            }
            return (powerprofile, isLicenseEnabled, license);
        }

        #endregion

        #region PRMC and power

        /// <summary>
        /// The PRMC code for the next test: one drawn from the configured codes when random PRMC
        /// is on, else the first configured code (0x010E when none is configured).
        /// </summary>
        public static uint GetRandomPRMC()
        {
            // Codes are taken from CommonHelper.PRMCcode first, then from the tester
            // configuration, and only then does DEFAULT_PRMC apply.
            List<uint> codes = CommonHelper.PRMCcode;
            if (codes == null || codes.Count == 0)
                codes = AppController.projectConfiguration.TesterConfigurationModel.prmcCode.GetManufacturerCodefromdata();
            if (codes == null || codes.Count == 0)
                return DEFAULT_PRMC;
            if (AppController.projectConfiguration.TesterConfigurationModel.isRandomPrmc)
                return codes[FWAppObj.FWHost.randomWithSeed.Next(codes.Count)];
            return codes[0];
        }

        /// <summary>A random value from min to max, both included.</summary>
        public static uint RandomValueWithinRange(int min, int max)
        {
            // The upper bound of Random.Next is exclusive, hence max + 1. For example, (3, 5)
            // returns 3, 4 or 5, and min greater than max makes Next throw
            // ArgumentOutOfRangeException.
            return (uint)FWAppObj.FWHost.randomWithSeed.Next(min, max + 1);
        }

        /// <summary>
        /// Draws 15 distinct random codes from 1 to 0xFFFE, leaving out the reserved codes.
        /// </summary>
        public static List<uint> ConfigureRandomPRMC()
        {
            List<uint> retval = new List<uint>();
            // DEFAULT_PRMC is in this exclusion list, so a random code never equals the fallback
            // code.
            List<uint> mancodeList = new List<uint>() { 0x0000, 0x0024, 0xCABA, 0xFFFF, DEFAULT_PRMC };
            try
            {
                // Next(1, 0xFFFF) yields 1 to 0xFFFE. The range is enumerated lazily, and Distinct
                // comes before Take, so repeats are dropped and drawing stops as soon as 15
                // distinct codes exist. If anything throws, the empty list is returned.
                retval = Enumerable.Range(0, int.MaxValue)
                     .Select(_ => (uint)FWAppObj.FWHost.randomWithSeed.Next(1, 0xFFFF))
                     .Where(x => !mancodeList.Contains(x))
                     .Distinct()
                     .Take(15)
                     .ToList();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex.Message);
            }
            return retval;
        }

        /// <summary>
        /// The potential load power of the DUT from the ESDF; the external-power (EP) value wins
        /// when the ESDF gives one, and isValidpotentialpowersource then is true.
        /// </summary>
        public static int UpdatePotentialLoadPower(out bool isValidpotentialpowersource)
        {
            isValidpotentialpowersource = false;
            int potentialPower = 0;
            try
            {
                var esdf = AppController.projectConfiguration.EsdfConfigurationModel;
                double powerEP = esdf.TryExtractEsdfValue<double>(ESDFElement.PotentialLoadPowerEP);
                // Zero or a negative EP value falls back to the plain potential load power. The
                // cast truncates, so 7.9 becomes 7.
                if (powerEP > 0)
                {
                    isValidpotentialpowersource = true;
                    potentialPower = (int)powerEP;
                }
                else
                    potentialPower = (int)esdf.TryExtractEsdfValue<double>(ESDFElement.PotentialLoadPower);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ModuleHelperTPR : UpdatePotentialLoadPower() : ", ex);
            }
            return potentialPower;
        }

        public static void updatePowentialPowervalue()
        {
            // The EP-source flag is discarded; only the power value is stored.
            CommonHelper.PotentialPowerValue = UpdatePotentialLoadPower(out bool _);
        }

        #endregion

        #region Per-test settings (test extension file)

        /// <summary>True for the temperature-FOD tests (and SNR tests), whose report gets a chart.</summary>
        public static bool TestcaseReqChart(ComplianceTestEnum testCaseEnum, out bool isSnrTest)
        {
            string testName = testCaseEnum.ToString();
            // The SNR check is case-insensitive and matches anywhere in the enum name. The
            // temperature-FOD check matches by prefix, so any name starting with a listed entry
            // counts.
            isSnrTest = testName.ToUpper().Contains("SNR");
            return isSnrTest || QIHelper.brivatraTestDev_TPR.TemperatureFodTestcases.Exists(x => testName.StartsWith(x));
        }

        /// <summary>
        /// False for the tests whose two RMS channels come over DMA instead, so their DMA3
        /// requirement is not applied.
        /// </summary>
        public static bool IgnoreTestReqDMA3(string testName)
        {
            return !QIHelper.brivatraTestDev_TPR._2rmsDma.Contains(testName);
        }

        /// <summary>
        /// Capture settings of a test in test-assist mode: tests that need the standard sub-sample
        /// keep it; a stop timeout (s) is given to the tests stopped in simple mode, else -1.
        /// </summary>
        public static int GetSubSampleValue(string testName, int subSample, out int dTestOptimizationtimeout, out int data, out int p)
        {
            data = 1;
            p = 25;
            // 30 for the tests stopped in simple mode, else -1. data and p are always 1 and 25.
            dTestOptimizationtimeout = enableTestStopTimerForTestCases(testName) ? 30 : -1;
            // Listed tests keep subSample exactly, even 0 or a negative value. All others are
            // raised to at least 1, so 0 becomes 1 and 4 stays 4.
            if (QIHelper.brivatraTestDev_TPR._TestRequireStdSubSampleing.Contains(testName))
                return subSample;
            return Math.Max(subSample, 1);
        }

        public static bool enableTestStopTimerForTestCases(string testName)
        {
            return QIHelper.brivatraTestDev_TPR._TestStopinCaseofSimpleMode.Contains(testName);
        }

        /// <summary>
        /// Copies a file the oscilloscope saved from the scope's file share (the host of the
        /// scope's VISA resource name) to localFilePath. Returns whether the local file exists.
        /// </summary>
        public static bool CopySignalFileFromScope(string scopeFilePath, string localFilePath)
        {
            try
            {
                // The host is the second "::" part of the VISA name. For example,
                // "TCPIP0::scopehost::INSTR" gives the share path \\scopehost\ followed by
                // scopeFilePath.
                string[] resource = ScopeControl.ScopeVisaName.Split(new[] { "::" }, StringSplitOptions.None);
                if (resource.Length < 2)
                    return false;
                string source = "\\\\" + resource[1] + "\\" + scopeFilePath;
                if (!File.Exists(source))
                    return false;
                // Overwrites any existing local file. A missing source file returns false without
                // copying.
                File.Copy(source, localFilePath, true);
                return File.Exists(localFilePath);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ModuleHelperTPR : CopySignalFileFromScope() : ", ex);
                return false;
            }
        }

        #endregion

        #region Results and measurements

        public static void Map_TestResult_Index_Timing(QITestResult testObj, int protInd, double protStartTime, double protStopTime)
        {
            // Stores the capture index and the start and stop times of the protocol window on the
            // result object.
            testObj.ProtCaptureIndex = protInd;
            testObj.dStartCapTime = protStartTime;
            testObj.dStopCapTime = protStopTime;
        }

        public static void Map_TestResult_Timing(QITestResult testObj, double protStartTime, double protStopTime)
        {
            testObj.dStartCapTime = protStartTime;
            testObj.dStopCapTime = protStopTime;
        }

        /// <summary>
        /// A measurement for the report. The name is a measurement enum (its description) or text;
        /// the time stamp is seconds into the test as text; the value is a number or its text.
        /// </summary>
        public static Measurement UpdateMeasurementObj(object mName, string tStamp = "", object val = null, Measurement_Unit bUnit = Measurement_Unit.Percentage, object prefix = null)
        {
            Measurement measurement = new Measurement();
            try
            {
                // An enum name becomes its description; any other object its ToString. A null name
                // stays null.
                measurement.MeasurementName = mName is Enum ? EnumHelper.GetEnumDescription((Enum)mName, true) : mName?.ToString();
                if (!string.IsNullOrEmpty(tStamp))
                {
                    // tStamp must parse as a number. Otherwise the FormatException is caught, and
                    // the measurement keeps only the fields set before it.
                    TimeSpan t = TimeSpan.FromSeconds(Convert.ToDouble(tStamp));
                    measurement.TimeStamp = CommonHelper.TestStartTime.AddSeconds(t.Seconds).ToString(CommonHelper.RFC3339Format);
                }
                else
                    measurement.TimeStamp = CommonHelper.TestStartTime.ToString(CommonHelper.RFC3339Format);
                double value = 0.00;
                // val is parsed through its string form, so null or non-numeric values become 0.
                // It is then rounded to three decimals away from zero, so 0.0625 becomes 0.063.
                _ = double.TryParse(Convert.ToString(val), out value);
                measurement.Value = Math.Round(value, 3, MidpointRounding.AwayFromZero);
                measurement.BaseUnit = bUnit.ToString();
                // A missing prefix is reported as Measurement_Unit_Prefix.None.
                measurement.Prefix = prefix?.ToString() ?? Measurement_Unit_Prefix.None.ToString();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ModuleHelperTPR : UpdateMeasurementObj() : ", ex);
            }
            return measurement;
        }

        /// <summary>
        /// Fills a result entry for a test that did not run: zero times, a NotRun result and no
        /// logs or plot data.
        /// </summary>
        public static void UpdateNotRunTestinformationForResultKeeper(Testinformation tempTestInfo, TestCaseDetails testDetails)
        {
            tempTestInfo.TestId = testDetails.m_TestDetailsfromSpecVersion._testID;
            // The test ID is removed from the description and the rest trimmed. For example, "T7
            // Ping test" with ID "T7" gives "Ping test".
            tempTestInfo.TestName = EnumHelper.GetEnumDescription(testDetails.TestCaseEnum, true).Replace(tempTestInfo.TestId, "").Trim();
            tempTestInfo.TestResult = EnumHelper.GetEnumDescription(TestResult.NOT_RUN, false);
            tempTestInfo.TestStartTime = "0";
            tempTestInfo.TestEndTime = "0";
            tempTestInfo.ManufacturerCode = "";
            tempTestInfo.Remarks = "";
            tempTestInfo.VendorSpecificTestInformation = "";
            // The signature is computed over the indented JSON of the whole test-case details
            // object.
            tempTestInfo.DigitalSignatureInfo = BRIVATRA_Report_Module.GetDigitalSignatureInfo(JsonConvert.SerializeObject(testDetails, Formatting.Indented));
            tempTestInfo.TestLogs = new List<ProtocolTrace>().ToArray();
            tempTestInfo.PlotData = new PlotData[0];
        }

        /// <summary>
        /// Groups consecutive messages into phase blocks; a new block starts whenever the phase
        /// changes or a PCH message arrives.
        /// </summary>
        public static List<QIPhaseControl> updatePhasestoList(List<QIMsg> qIMsg)
        {
            List<QIPhaseControl> qiPhaseControlList = new List<QIPhaseControl>();
            try
            {
                for (int i = 0; i < qIMsg.Count; i++)
                {
                    // Each message is compared with the last block only. For example, phases Ping,
                    // Ping, Config, Config(PCH), Config give [Ping, Ping], [Config] and
                    // [Config(PCH), Config], because the PCH message opens a block that later
                    // same-phase messages join.
                    QIPhaseControl qiMsgObj = qiPhaseControlList.LastOrDefault();
                    if (qiMsgObj != null && qiMsgObj.PhaseType == qIMsg[i].phaseType && qIMsg[i].msgType != MsgType.Power_Control_Hold_off)
                    {
                        qiMsgObj.qIMsgs.Add(qIMsg[i]);
                    }
                    else
                    {
                        qiMsgObj = new QIPhaseControl();
                        // The index comes from a static counter that keeps increasing across
                        // calls, so block indexes are unique per run rather than starting at 0 per
                        // list.
                        qiMsgObj.index = QI_TesterCommCfg.IPhaseIndex++;
                        qiMsgObj.PhaseType = qIMsg[i].phaseType;
                        // A block keeps the operating frequency of its first message.
                        qiMsgObj.operatingFreq = qIMsg[i].operatingFreq;
                        qiMsgObj.qIMsgs.Add(qIMsg[i]);
                        qiPhaseControlList.Add(qiMsgObj);
                    }
                }
            }
            catch (Exception ex)
            {
                // A null list throws inside the try, and the empty list is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, @"ModuleHelperTPR -> updatePhasestoList()" + ex);
            }
            return qiPhaseControlList;
        }

        /// <summary>Sample standard deviation (n - 1).</summary>
        public static double GetStandardDeviation(List<double> datalist)
        {
            // For {1, 2, 3} the average is 2, the squared deviations sum to 2, and 2 / 2 gives a
            // deviation of 1. An empty list or a single value divides 0 by 0 and returns NaN.
            double avg = datalist.Sum() / datalist.Count;
            double variance = datalist.Sum(x => Math.Pow(x - avg, 2)) / (datalist.Count - 1);
            return Math.Sqrt(variance);
        }

        /// <summary>
        /// The low and high levels of a two-level signal between stIndex and spIndex, from a
        /// smoothed 256-bin histogram of the window [dMinVolt, dMaxVolt). On an error the outputs
        /// keep dMinVolt and dMaxVolt and false is returned.
        /// </summary>
        public static bool CalculateVHighVLow(ISignal m_Signal, long stIndex, long spIndex, double dMinVolt, double dMaxVolt, out double dLowLevel, out double dHighLevel)
        {
            bool bRetVal = true;
            dHighLevel = dMaxVolt;
            dLowLevel = dMinVolt;
            try
            {
                long[] contarr = new long[NUMBER_OF_HISTOGRAM_BINS];
                long[] convarr = new long[NUMBER_OF_HISTOGRAM_BINS];
                double vstart = dMinVolt;
                // For example, a window of 0 to 5.12 V gives 0.02 V per bin, so a 1.00 V sample
                // lands in bin 50.
                double vstep = ((dMaxVolt - dMinVolt) / NUMBER_OF_HISTOGRAM_BINS);

                // Samples run from stIndex up to spIndex - 1. Values below dMinVolt or at or above
                // dMaxVolt fall outside 0 to 255 and are not counted.
                for (long i = stIndex; i < spIndex; i++)
                {
                    int arraypos = (int)((m_Signal.GetSafeData(i) - vstart) / vstep);
                    if (arraypos >= 0 && arraypos < NUMBER_OF_HISTOGRAM_BINS)
                        contarr[arraypos] += 1;
                }
                // Forward smoothing over up to nine following bins, weighted 0.5, 0.45, ...
                for (int i = 0; i < NUMBER_OF_HISTOGRAM_BINS; i++)
                {
                    // end is capped at 255, so bins near the top add fewer neighbours and come out
                    // smaller. The sum is then divided by 2.75 and truncated.
                    int end = Math.Min(i + 10, NUMBER_OF_HISTOGRAM_BINS - 1);
                    double factor = 0.5;
                    double sum = contarr[i];
                    for (int j = i + 1; j < end; j++)
                    {
                        sum += contarr[j] * factor;
                        factor -= 0.05;
                    }
                    convarr[i] = (long)(sum / 2.75);
                }

                int maxcount = 0, maxcountpos = 0;
                for (int i = 0; i < NUMBER_OF_HISTOGRAM_BINS; i++)
                {
                    // The strict > keeps the first, lowest bin of equal peaks. The peak bin is one
                    // of the two levels in both hump cases below.
                    if (convarr[i] > maxcount)
                    {
                        maxcount = (int)convarr[i];
                        maxcountpos = i;
                    }
                }
                // Edges of the main hump: where the count falls below a tenth of the peak.
                int minend = 0, maxend = 0;
                // The threshold uses integer division, so a peak of 95 gives 9. minend is the
                // first bin above the peak that drops below it, and stays 0 when none does.
                for (int i = maxcountpos; i < NUMBER_OF_HISTOGRAM_BINS; i++)
                    if (convarr[i] < (maxcount / 10)) { minend = i; break; }
                // maxend is the first bin below the peak, scanning down, that drops below the
                // threshold, and also stays 0 when none does.
                for (int i = maxcountpos; i >= 0; i--)
                    if (convarr[i] < maxcount / 10) { maxend = i; break; }

                double maxvalue = maxcount / 10;
                int maxvalue_pos = 0;
                // The tallest bin above the peak's hump that beats the threshold is taken as the
                // second hump above; its position stays 0 when there is none.
                for (int i = minend + 1; i < NUMBER_OF_HISTOGRAM_BINS; i++)
                    if (convarr[i] > maxvalue) { maxvalue = convarr[i]; maxvalue_pos = i; }

                double minvalue = maxcount / 10;
                int minvalue_pos = maxend;
                // The tallest bin from maxend down to 0 is taken as the second hump below. If no
                // bin beats the threshold, its position stays at maxend, which may itself be 0.
                for (int i = maxend; i >= 0; i--)
                    if (convarr[i] > minvalue) { minvalue = convarr[i]; minvalue_pos = i; }

                // A position of 0 on either side means that second hump was not found, so the code
                // falls back to the two halves of the range.
                if (minvalue_pos == 0 || maxvalue_pos == 0)
                {
                    // No second hump: the tallest bin of each half of the range.
                    int lowlevel = Int32.MinValue, highlevel = Int32.MinValue, loind = 0, hiind = 0;
                    // Bins 0 to 127 give the low level and 128 to 255 the high level. On equal
                    // counts the first bin wins.
                    for (int i = 0; i < NUMBER_OF_HISTOGRAM_BINS / 2; i++)
                        if (lowlevel < convarr[i]) { lowlevel = (int)convarr[i]; loind = i; }
                    for (int i = NUMBER_OF_HISTOGRAM_BINS / 2; i < NUMBER_OF_HISTOGRAM_BINS; i++)
                        if (highlevel < convarr[i]) { highlevel = (int)convarr[i]; hiind = i; }
                    dLowLevel = loind * vstep + vstart;
                    dHighLevel = hiind * vstep + vstart;
                }
                else if ((maxcountpos - minvalue_pos) < (maxvalue_pos - maxcountpos))
                {
                    // Taken when the hump below is nearer the peak than the hump above. For
                    // example, peak 40, below 10, above 200: 30 < 160, so high is bin 200 and low
                    // is the peak bin 40. Levels are bin start voltages, bin × vstep + vstart.
                    dHighLevel = maxvalue_pos * vstep + vstart;
                    dLowLevel = maxcountpos * vstep + vstart;
                }
                else
                {
                    // Otherwise the peak is the high level and the hump below the low level.
                    dHighLevel = maxcountpos * vstep + vstart;
                    dLowLevel = minvalue_pos * vstep + vstart;
                }
            }
            catch (Exception ex)
            {
                bRetVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ModuleHelperTPR : CalculateVHighVLow() -> ", ex);
            }
            return bRetVal;
        }

        #endregion

        #region Load ramp and manual FOD run

        /// <summary>
        /// Starts the tester's load ramp for the exerciser: the load steps from minimumLoad to
        /// maximumLoad (mA) by the FOD step size (C3APILib_TPR.mFODStepSize_mA, set by the caller
        /// to stepLoad) every stepTime ms. CustomAPIConfigurationTPR.GetLoadRampStop undoes it.
        /// </summary>
        public static void LoadRamp(int maximumLoad, int minimumLoad, int stepTime, int stepLoad)
        {
            var api = m_controllerHelper.C3Controller.ObjTesterAPI.ObjCommonAPILib;
            // These QIHelper flags and the duration are set before the tester limits, so they are
            // in place when the ramp mode is switched on.
            QIHelper.IsFODTestEnabled = true;
            QIHelper.IsLoadHandleEnabled = true;
            QIHelper.FODtestCoilSelect = QIHelper.SelectedcoilTypeinFW;
            // The step time goes into the shared FOD duration field of C3APILib_TPR, which
            // FODtestCase also writes.
            TelroTraTPR.C3APILib_TPR.mConfigFODtesttimeDuration_mS = stepTime;
            api.ConfigureMaximumLoad(maximumLoad, 1d);
            api.ConfigureMinimumLoad(minimumLoad, 1d);
            // Ramp mode is switched on only after both load limits have been configured.
            api.LoadRampMode(true);
            btnClickHelper.LoadRamp = true;
        }

        /// <summary>
        /// Starts the manual FOD run of the test configuration screen on the selected coil: the load
        /// limits and the run time go to the tester, the FOD stop assertion and the guaranteed-power
        /// negotiation are switched on, and the capture runs as "FODtestCaseManualExecution" until
        /// TestConfigurationTPR.GetFodTestExecutionStop undoes all of it.
        /// </summary>
        public static void FODtestCase(bool isManualRun, int maxLoad_mA, int minLoad_mA, int currentLoad_mA, bool enableTempStream, int testDuration_s,
            bool isAutomation, CoilType coil, int[] testCaseKey, int deltaP, int deltaP5W, int deltaP10W, int deltaQ, bool isFOD_1_3,
            int resonanceFreq, string testCaseLabel, double pEst)
        {
            QI_TesterCommCfg comm = m_controllerHelper.m_c3EngineTPR.objtesterComm;
            var api = comm.objTester.ObjTesterAPI.ObjCommonAPILib;
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "FOD test case (" + string.Join(",", testCaseKey) + " " + testCaseLabel + "): max " + maxLoad_mA + " mA, min " + minLoad_mA + " mA, "
                + testDuration_s + " s, dP " + deltaP + "/" + deltaP5W + "/" + deltaP10W + ", dQ " + deltaQ + ", f " + resonanceFreq + ", PEst " + pEst);
            // Run parameters go into QIHelper and the real-time data manager before the capture
            // service starts.
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = enableTempStream;
            QIHelper.TestDuration = testDuration_s;
            QIHelper.MaximumLoad = maxLoad_mA;
            QIHelper.MinimumLoad = minLoad_mA;
            QIHelper._dCurrentLoad = currentLoad_mA;
            QIHelper.FODtestCoilSelect = coil;
            QIHelper.IsLoadHandleEnabled = isManualRun;
            QIHelper.IsFODTestEnabled = true;
            // The duration is converted from seconds to milliseconds, so 60 s becomes 60000.
            TelroTraTPR.C3APILib_TPR.mConfigFODtesttimeDuration_mS = testDuration_s * 1000;
            // The capture of the six listed channels starts before the tester is cleared, the coil
            // is selected and the limits are set. StartTestCase comes last, after the FOD stop
            // assertion and guaranteed-power negotiation are enabled.
            comm.Start_Service("FODtestCaseManualExecution", new List<MeasurementChannels>() { MeasurementChannels.Vin, MeasurementChannels.Iin, MeasurementChannels.Rectified_Voltage, MeasurementChannels.Rectified_Current, MeasurementChannels.TempA, MeasurementChannels.TempB }, enableTempStream, 495);
            api.ClearPrevTestCase();
            api.CoilSelection(coil, true, true);
            api.ConfigureMaximumLoad(maxLoad_mA, 1d);
            api.ConfigureMinimumLoad(minLoad_mA, 1d);
            api.Set_FOD_STOP_AssertionMessage(true);
            api.negotiateGuarenteedPowerbasedonPotentialPower(true);
            comm.StartTestCase(29, 1, coil, true, false, false);
            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
            btnClickHelper.FODStartTestCase = true;
        }

        #endregion

        #region Logging

        /// <summary>
        /// Copies debug and test options from the property bag into static flags of QIHelper,
        /// CommonHelper, EthernetEngine and the host. Always returns false.
        /// </summary>
        public static bool LogDebugData()
        {
            bool RDYtoggle = false;
            EthernetEngine.mDebugSSvalue = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.DEBUG_SIGNALSTRENGTH_VALUE);
            QIHelper.CustomEnableRetryControl = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.Enable_CustomMode_Retry);
            QIHelper.RPPBitDisable = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.FOD_RPP_Disable);
            QIHelper.EnableMaskingpackets = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.Enable_Masked_Packets);
            CommonHelper.Enable_Popup = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.ENABLE_POPUP);
            QIHelper.RP_Offset = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.RP_Offset);
            QIHelper.test_Skipvalidation = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.Skip_Validation);
            QIHelper.EnableAuthMsgLog = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.Enable_AuthenticationMsg_Log);
            FWAppObj.FWHost.EnableUnitTestCaseData = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.Enable_UnitTest_Data);
            QIHelper.enableFop256CyclesAssertion = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.Enable_256CyclesFopAssertion);
            return RDYtoggle;
        }

        /// <summary>
        /// Appends the messages of a test to the packet log (with a header when the log is new)
        /// and writes them, with a header, to the per-test temporary log.
        /// </summary>
        public async static Task LogpacketData(List<iMsg> msglist, string StrDesc = "")
        {
            try
            {
                // The temporary log is deleted on each call so that it holds only this call's
                // messages. A failed delete is ignored, and the header is then appended to the old
                // file.
                string strpktFilelocTemp = FWAppObj.FWHost.AppDataFolder + @"\LogFiles\packetDataTemp.log";
                if (File.Exists(strpktFilelocTemp))
                {
                    try { File.Delete(strpktFilelocTemp); }
                    catch (Exception) { }
                }
                string columns = " StartTime(HH:MM:SS:sss:uuu),          StopTime(HH:MM:SS:sss:uuu)," + "Message Type,".PadLeft(26) + "Message Description".PadLeft(41) + "\n";
                string strd;
                // A new packet log gets the full header. An existing one gets only the start time,
                // the test name and the column line.
                if (!File.Exists(FWAppObj.FWHost.PacketLogFilePath))
                    LogpacketData_Header(StrDesc, FWAppObj.FWHost.PacketLogFilePath);
                else
                {
                    strd = "Execution Start Time: " + DateTime.Now.ToLongDateString() + "  :   " + DateTime.Now.ToLocalTime().ToString() + "\n";
                    // The test name is written only outside custom (exerciser) mode and only when
                    // one is given.
                    if (!QIHelper.EnabledCustomMode && StrDesc != "")
                        strd += "Test Case Name: " + StrDesc + "\n";
                    using (StreamWriter sw = new StreamWriter(FWAppObj.FWHost.PacketLogFilePath, true))
                        await sw.WriteLineAsync(strd + columns);
                }
                LogpacketData_Header(StrDesc, strpktFilelocTemp);

                strd = "";
                // Stops early once a force-stop or skip flag is set. With a null list, i <
                // msglist?.Count compares against null, which is false, so no message is written.
                for (int i = 0; !CommonHelper.ForceStoptestCase && !CommonHelper.IsSkip_testCase && i < msglist?.Count; i++)
                {
                    string msgType = msglist[i].msgType.ToString();
                    // RP validation assertions from the firmware are logged under the type
                    // "Set_Load".
                    if (msglist[i].msgCategory == MsgCategory.FW_Assertion && msglist[i].msgType == MsgType.RP_Validation)
                        msgType = "Set_Load";
                    strd += String.Format("{0,22}", FormatLogTime(msglist[i].dStartTime)) + "," + String.Format("{0,35}", FormatLogTime(msglist[i].dStopTime)) + ",                    ";
                    strd += (msglist[i].msgCategory.ToString() + ",").PadRight(35) + (msgType + ",").PadRight(3) + msglist[i].MsgDesc.PadRight(3) + "\n";
                }
                // Both logs receive the same block. An empty block still appends a blank line.
                using (StreamWriter sw = new StreamWriter(FWAppObj.FWHost.PacketLogFilePath, true))
                    await sw.WriteLineAsync(strd);
                using (StreamWriter sw = new StreamWriter(strpktFilelocTemp, true))
                    await sw.WriteLineAsync(strd);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "LogpacketData()" + ex?.ToString());
            }
        }

        /// <summary>Seconds as HH:MM:SS:sss:uuu.</summary>
        private static string FormatLogTime(double seconds)
        {
            // The hh format holds only the hours part, so 90000 s (25 h) prints 01:00:00. For
            // example, 1.5 s gives "00:00:01:500:000".
            string time = TimeSpan.FromSeconds(seconds).ToString(@"hh\:mm\:ss");
            int imillisec = (int)((seconds - (int)seconds) * 1000);
            int imicrosec = (int)(((seconds - (int)seconds) * 1000 - imillisec) * 1000);
            return time + ":" + imillisec.ToString("000") + ":" + imicrosec.ToString("000");
        }

        /// <summary>
        /// Writes the application, version, firmware, calibration, mode, DUT, certification, coil
        /// and profile lines, then the column line. It appends, so an existing file keeps its
        /// content.
        /// </summary>
        private static void LogpacketData_Header(string strDesc, string strFile)
        {
            string strd = "Application Name: " + FWAppObj.FWHost.AppDisplayName + "\n";
            strd += "Software Version: " + FWAppObj.FWHost.SWVersion + "\n";
            strd += "Firmware Version: " + EthernetEngine.FwVersion + "\n";
            strd += "Board Calibration: " + (FWAppObj.FWHost.RTDataManager.IsValidCalibrationDataRead ? "Calibration Success." : "Calibration Failed") + "\n";
            // "Exerciser Mode" when custom mode is on, else "Automation Mode: ".
            strd += "Mode Of Operation: " + (QIHelper.EnabledCustomMode ? "Exerciser Mode" : "Automation Mode: ") + "\n";
            strd += "BSUT Name: " + CommonHelper.strDUTname + "\n";
            strd += "Certification: " + QIHelper.QIAppmode.ToString() + "\n";
            strd += "Coil Type: " + QIHelper.SelectedcoilTypeinFW.ToString() + "\n";
            strd += "BSUT Profile: " + QIHelper._dutProfile.ToString() + "\n";
            strd += "Execution Start Time: " + DateTime.Now.ToLongDateString() + "  :   " + DateTime.Now.ToLocalTime().ToString() + "\n \n";
            if (!QIHelper.EnabledCustomMode && strDesc != "")
                strd += "Test Case Name: " + strDesc + "\n";
            strd += " StartTime(HH:MM:SS:sss:uuu),          StopTime(HH:MM:SS:sss:uuu)," + "Message Type,".PadLeft(26) + "Message Description".PadLeft(41) + "\n";
            using (StreamWriter sw = new StreamWriter(strFile, true))
                sw.WriteLine(strd);
        }

        #endregion
    }
}
