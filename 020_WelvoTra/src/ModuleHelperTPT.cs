/*
 * Static helpers shared by the TPT test flow turn database rows into test-case lists filtered by
 * the current certification, DUT profile and license; they also estimate signal low and high
 * levels from histograms and write packet logs, CSV reference data and measurement records.
 * Captured messages are cut into attach/detach windows, each running from a Power_Control_Hold_off
 * to an AbortRequest, and into phase groups. The Check*Phase methods walk those windows and write
 * any protocol failure into a QITestResult. Most state is static and shared: the constructor
 * replaces the static helpers, testSpecificPhaseCheck decides which phase checks CheckBPPProtocol
 * runs and is renewed by ResetForCommonChecks, and QI_TesterCommCfg.IPhaseIndex numbers phase
 * groups across calls. LogDebugData copies property-bag settings into static fields of QIHelper,
 * CommonHelper, EthernetEngine and the host, and GetAllTestList depends on QIHelper's current mode
 * and profile through the default filter.
 */
using AppFrameWork;
using AppFrameWork.DataBaseInfo;
using WelriNo;
using ElteNor;
using Newtonsoft.Json;
using WelvoTra.TestExecutionFiles;
using QiDataResultsModel;
using QiDataResultsModel.BEClassObj;
using QiDataResultsModel.Models;
using SQLiteORM.C3Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using PelvoTec;
using System.Windows.Forms;
using AppFrameWork.MOIConfiguration;
using DorvoNor;

namespace WelvoTra
{
    public class ModuleHelperTPT
    {
        #region Private

        /// <summary>
        /// The constructor writes only static fields, so creating an instance replaces the
        /// controller helper, phase validation helper, sequence-check flags and tester
        /// configuration seen by every static method. VerifyPowerReceiverResponse and MeasureTdelay
        /// reach the tester through _qiHelper, so until an instance exists any use of it there
        /// throws inside their try blocks and is logged instead of producing a result.
        /// </summary>
        public ModuleHelperTPT(string APPMode)
        {
            m_controllerHelper = ControllerHelperTPT.GetControllerHelper(APPMode);
            phaseValidationHelper = new PhaseValidationHelper();
            testSpecificPhaseCheck = new ProtocolSeqCheck();
            _qiHelper = QI_TesterCommCfg.GetTesterCommCfgObject( false);
        }

        #endregion Private

        #region Private Constants

        /// <summary>
        /// Bin count for CalculateVHighVLow: the range from dMinVolt to dMaxVolt is cut into 256
        /// equal steps, and both the smoothing window clamp and the fallback split at bin 128 are
        /// derived from it.
        /// </summary>
        private const int NUMBER_OF_HISTOGRAM_BINS = 256;

        #endregion Private Constants


        #region public Properties

        public static EnableButtonModel btnClickHelper = new EnableButtonModel();
        public static ControllerHelperTPT m_controllerHelper = null;
        public static bool fodReachedMaxTemp = false;
        public static PhaseValidationHelper phaseValidationHelper = null;
        /// <summary>
        /// Its pingPhaseCheck, configPhaseCheck, pTPhaseCheck and negPhaseCheck flags choose which
        /// checks CheckBPPProtocol runs; ResetForCommonChecks replaces it with a fresh instance so
        /// flags set for one test do not carry into the next.
        /// </summary>
        public static ProtocolSeqCheck testSpecificPhaseCheck = null;
        public static String KestTCValues = "";     // Kest Table generation test case group names
        public static bool KestTestExecuted = false;
        public static bool isKestTableGen = false;      // Kest Table generation confirmation
        /// <summary>
        /// Used through objhelper by VerifyPowerReceiverResponse and MeasureTdelay; it is null
        /// until the constructor has run.
        /// </summary>
        public static QI_TesterCommCfg _qiHelper = null;
        public static Phase_Type testReqPhase = Phase_Type.Phase_Not_Selected;
        /// <summary>
        /// Cleared by ResetForCommonChecks together with the sequence-check flags.
        /// </summary>
        public static bool skipProtocolCheck = false;        // TEST CASES WITH MULTIPLE CONDITIONS (TESTCASE REQUIRES ABORT / SKIPTESTCASE)
        /// <summary>
        /// Message types that never count as a protocol violation in CheckPingPhase,
        /// CheckConfigPhase and CheckPtPhase. The list is public and mutable, so adding a type here
        /// relaxes all three checks at once.
        /// </summary>
        public static List<MsgType> packetsTobeIgnored = new List<MsgType> { MsgType.CaliInfo, MsgType.DebugMsg, MsgType.Power_Transmitter_Data_Not_Available};

        #endregion

        #region Public Methods

        public static string GetTestCaseDisplayName(ComplianceTestEnum testCaseEnum)
        {
            // Returned unchanged when the description lookup throws, after the error is logged, so
            // callers get "XXX" instead of an exception.
            string testNameRetVal = "XXX";
            string testName = testCaseEnum.ToString();

            try
            {
                testNameRetVal = EnumHelper.GetEnumDescription(testCaseEnum, true);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USBPD : ModuleHelper : GetTestCaseDisplayName() : ", ex);
            }

            return testNameRetVal;
        }

        /// <summary>
        /// Returns the argument itself, so a null or empty ID passes straight through.
        /// </summary>
        public static string GettestID(String str)
        {
            return str;
        }

        /// <summary>
        /// Builds the catalogue for one mode: every row from FilterAllTestCases becomes a
        /// TestCaseDetails filed under the single key qIAppMode, so the dictionary holds one entry
        /// or none. An exception on any row ends the loop after logging and returns the cases added
        /// before it.
        /// </summary>
        public static Dictionary<QIAppMode, List<TestCaseDetails>> GetAllTestList(bool nulllist, QIAppMode qIAppMode)
        {
            var retVal = new Dictionary<QIAppMode, List<TestCaseDetails>>();

            try
            {
                var filteredTestCases = FilterAllTestCases(qIAppMode);

                // The group depends only on the mode and is computed once, so every test case
                // built in this call shares it.
                var testGrp = DetermineTestGroup(qIAppMode, QIHelper._dutProfileTPT);

                foreach (QiTestCaseModel testCaseData in filteredTestCases)
                {
                    ComplianceTestEnum testcaseEnum = DBHelper.ParseEnumFromDB<ComplianceTestEnum>(testCaseData.TEST_NAME);

                    CTS_ChapterGroup chapterEnum = DBHelper.ParseEnumFromDB<CTS_ChapterGroup>(testCaseData.CHAPTER_NAME);

                    SupportedPowerProfile powerprofileEnum = DBHelper.ParseEnumFromDB<SupportedPowerProfile>(testCaseData.POWER_PROFILE);

                    CoilType coilType = DBHelper.ParseEnumFromDB<CoilType>(testCaseData.COIL_TYPE);

                    List<ComplianceTestEnum> tcTestDependentNames = new List<ComplianceTestEnum>();
                    Dictionary<string, object> tcTestDependencyFields = new Dictionary<string, object>();
                    // With no dependency record both collections stay empty; when the record
                    // exists but TestNames or RequiredFields is null, the null-conditional
                    // operator leaves that property null instead of empty.
                    if (testCaseData.TESTCASEDEPENDENCY != null)
                    {
                        tcTestDependentNames = testCaseData.TESTCASEDEPENDENCY.TestNames?.Select(x => DBHelper.ParseEnumFromDB<ComplianceTestEnum>(x)).ToList();
                        tcTestDependencyFields = testCaseData.TESTCASEDEPENDENCY.RequiredFields?.ToDictionary(x => x.Key, x => x.Value);
                    }

                    // The ID prefix is cut out of the short name without trimming, e.g.
                    // TESTCASE_ID "8.2.1" and TC_SHORT_NAME "8.2.1 Ping" give " Ping". The
                    // TestResultObject block is a nested object initializer, so it sets properties
                    // on the object the constructor already created instead of replacing it.
                    // AddTestCase later stamps MoiEnumValue with qIAppMode.
                    TestCaseDetails testCase = new TestCaseDetails(testcaseEnum, testCaseData.TEST_DESCRIPTION, testGrp, testCaseData.TEST_NAME, false, QIAppMode.QI_HW130_MPP_Supporting_BPP)
                    {
                        m_TestDetailsfromSpecVersion = new TestChangeData(testCaseData.TESTCASE_ID, testCaseData.TESTCASE_ID != null ? testCaseData.TC_SHORT_NAME.Replace(testCaseData.TESTCASE_ID, "") : testCaseData.TC_SHORT_NAME,
                        string.Format("{0}", chapterEnum),
                        string.Format("{0}", powerprofileEnum)),
                        m_ChapterGroup = chapterEnum,
                        TestResultObject =
                        {
                            iSupportProfile = powerprofileEnum,
                            TestCoilType = coilType,
                            qiCoilPosition = new QiPositionInfo()
                            {
                                CoilPosition = testCaseData.COIL_POSITION.EnsureNotNull(),
                                MCPEPosition = testCaseData.MCPE_COIL_POSITION.EnsureNotNull(),
                                MCPMPosition = testCaseData.MCPM_COIL_POSITION.EnsureNotNull(),
                                APPPosition = testCaseData.APP_COIL_POSITION.EnsureNotNull()
                            }
                        }
                    };
                    // The spec version is resolved from the row's own CTS_VERSION string.
                    testCase.m_TestDetailsfromSpecVersion.SelectedSpecVersion = AppController.DatabaseQueriedData.GetCTS_QiAPPMode(testCaseData.CTS_VERSION);
                    // A null or non-numeric ID fails TryParse and leaves DatabaseID at 0.
                    _ = int.TryParse(testCaseData.ID, out int dbID);
                    testCase.DatabaseID = dbID;
                    testCase.testDependencyFields = tcTestDependencyFields;
                    testCase.testDependentNames = tcTestDependentNames;
                    // A null or empty tag string marks the case NonTestable; otherwise the
                    // notification is looked up by attribute from the tag text.
                    testCase.TestResultObject.Testnotification = string.IsNullOrEmpty(testCaseData.TESTTAGS) ? TestNotification.NonTestable :
                        EnumHelper.GetEnumBasedOnAttribute<TestNotification>(testCaseData.TESTTAGS, TestCaseAttributes.TestNotificationCase);

                    AddTestCase(retVal, testCase, qIAppMode);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, StaticHelpers.GetCurrentClassMethodName(ex));
            }

            return retVal;
        }

        /// <summary>
        /// Starts from hardware type MPP_TPT with the ESDF filter on, taking license state and
        /// supported profiles from GetSupportedProfileAndLicense_TPT. The explicit cast of
        /// AllESDFFields throws InvalidCastException if it holds another type, and nothing here
        /// catches it, so the caller's handler sees it.
        /// </summary>
        public static TestCaseFilterInfo GetDefaultTestCaseFilterInfo()
        {
            var sp_struct = GetSupportedProfileAndLicense_TPT();
            var testFilter = new TestCaseFilterInfo()
            {
                IsLicenseEnabled = sp_struct.isLicenseEnabled,
                HardWareType = SQLiteORM.HWType.MPP_TPT,
                Certification = AppController.DatabaseQueriedData.GetCTS_Version(QIHelper.QIAppmodeTPT),
                PowerProfile = AppController.DatabaseQueriedData.GetPowerProfile(QIHelper._dutProfileTPT),
                SupportedPowerProfiles = sp_struct.supportedProfiles,
                requiredESDFValues = (Dictionary<ESDFElement, object>)AppController.projectConfiguration.EsdfConfigurationModel.AllESDFFields,
                IsEsdfFilterRequired = true
            };

            // Under MPP certification the filter switches to C3_TPT hardware.
            // IsTTVTestCaseRequired is then true only if the UseHW_C3_forMPP property is set and
            // the profile also verifies against the fixed mode QI_HW130_MPP_Supporting_BPP instead
            // of the current QIAppmodeTPT.
            if (StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT,
                     QIHelper.QIAppmodeTPT,
                     DutProfile.NONE, QIAppMode.QI_HW130_MPP_Supporting_BPP,
                     CoilType.DLC, CoilType.DLC))
            {
                // To make 9.1.2.8.1 TTV available for MPP-BPP
                testFilter.HardWareType = SQLiteORM.HWType.C3_TPT;
                testFilter.IsTTVTestCaseRequired = (
                AppFrameWork.FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.UseHW_C3_forMPP) &&
                StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT,
                     QIAppMode.QI_HW130_MPP_Supporting_BPP,
                     DutProfile.NONE, QIAppMode.QI_HW130_MPP_Supporting_BPP,
                     CoilType.DLC, CoilType.DLC)
                    );
            }


            return testFilter;
        }


        public static List<QiTestCaseModel> FilterAllTestCases(QIAppMode qIAppMode)
        {
            // Rows come from the default filter built from QIHelper's current mode, profile and
            // license state, with the ESDF filter required.
            var tcfilter = GetDefaultTestCaseFilterInfo();

            tcfilter.IsEsdfFilterRequired = true;

            return tcfilter.GetFilteredTestCases();
        }


        /// <summary>
        /// Maps the mode to a report group. For example, V_2_1 gives EPP_LLC_Category and the four
        /// QI_HW130 primary and secondary MPP modes give Category_9. Any mode not listed, such as
        /// QI_HW130_MPP_Supporting_BPP or QI_HW130_MPP modes outside those four, falls back to
        /// BPP_Category.
        /// </summary>
        private static TestGroup DetermineTestGroup(QIAppMode qIAppMode, DutProfile dutType)
        {
            TestGroup testGrp = TestGroup.BPP_Category;

            switch (qIAppMode)
            {
                case QIAppMode.V_1_3_3:
                    {
                        testGrp = TestGroup.EPP_Category;
                        break;
                    }
                case QIAppMode.V_2_0_1:
                    {
                        testGrp = TestGroup.WPC_3_Four_Coil_EPP;
                        break;
                    }
                case QIAppMode.V_2_1:
                    {
                        testGrp = TestGroup.EPP_LLC_Category;
                        break;
                    }
                case QIAppMode.V_2_2:
                    {
                        testGrp = TestGroup.EPP_MSC_Category;
                        break;
                    }
                case QIAppMode.V_2_3_0:
                    {
                        testGrp = TestGroup.OtherCompliance;
                        break;
                    }
                case QIAppMode.QI_HW130_Primary_MPP_15W:
                case QIAppMode.QI_HW130_Primary_MPP_25W:
                case QIAppMode.QI_HW130_Secondary_MPP_15W:
                case QIAppMode.QI_HW130_Secondary_MPP_25W:
                {
                        testGrp = TestGroup.Category_9;
                        break;
                    }
                case QIAppMode.QI_HW130_FOD_Calibration:
                    {
                        testGrp = TestGroup.FOD_Calibration;
                        break;
                    }
                default:
                    {
                        testGrp = TestGroup.BPP_Category;
                        break;
                    }
            }

            return testGrp;
        }

        /// <summary>
        /// Stamps the case with the mode it is filed under and creates that mode's list on first
        /// use, so callers never have to pre-seed the dictionary.
        /// </summary>
        private static void AddTestCase(Dictionary<QIAppMode, List<TestCaseDetails>> retVal, TestCaseDetails testCase, QIAppMode qimode)
        {
            testCase.MoiEnumValue = qimode;

            if (!retVal.ContainsKey(qimode))
            {
                retVal[qimode] = new List<TestCaseDetails>();
            }

            retVal[qimode].Add(testCase);
        }

        /// <summary>
        /// Levels come from the two most populated bins of a 100-bin histogram between the smallest
        /// and largest sample. A null signal throws at the first array allocation, which is outside
        /// the try block. An empty signal makes Min throw inside the try block, so the error is
        /// logged and the caller gets a 100-bin histogram of zeros with both levels at 0.
        /// </summary>
        public static bool CalculateHistogramAndLevels(double[] signal, out int[] histogram, out double lowLevel, out double highLevel)
        {
            bool success = false;
            histogram = new int[signal.Length];
            lowLevel = 0.0;
            highLevel = 0.0;

            try
            {
                int numBins = 100;
                histogram = new int[numBins];

                double minValue = signal.Min();
                double maxValue = signal.Max();
                double binSize = (maxValue - minValue) / numBins;

                foreach (double value in signal)
                {
                    // With min 0 and max 5 the bin size is 0.05, so 2.5 lands in bin 50; 5.0 would
                    // give bin 100 and is clamped into the last bin, 99.
                    int binIndex = (int)((value - minValue) / binSize);
                    if (binIndex >= numBins)
                        binIndex = numBins - 1;
                    histogram[binIndex]++;
                }

                //Calculate low and high levels
                int maxIndex = Array.IndexOf(histogram, histogram.Max());

                int secondMaxIndex = Array.IndexOf(histogram, histogram.Where((val, idx) => idx != maxIndex).Max());

                // Each level is the lower edge of its bin: with min 0 and bin size 0.05, counts
                // peaking in bins 10 and 80 give lowLevel 0.5 and highLevel 4.0.
                lowLevel = minValue + maxIndex * binSize;
                highLevel = minValue + secondMaxIndex * binSize;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - {ex}");
            }

            return success;
        }

        /// <summary>
        /// Estimates the two dominant voltage levels of the samples from stIndex up to, but not
        /// including, spIndex. A 256-bin histogram over dMinVolt..dMaxVolt is smoothed and its
        /// tallest bin is found. A second peak is then sought beyond the points on each side where
        /// the smoothed count falls under a tenth of that height. The outputs start as dMaxVolt and
        /// dMinVolt and keep those values if anything throws, in which case false is returned.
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
                double vend = dMaxVolt;

                // Bin width: 0 to 5.12 V gives 0.02 V per bin, so a 3.3 V sample maps to bin 165.
                double vstep = ((vend - vstart) / NUMBER_OF_HISTOGRAM_BINS);

                int arraypos;

                for (long i = stIndex; i < spIndex; i++)
                {
                    // The cast truncates toward zero, so a sample less than one step below vstart
                    // still counts in bin 0 (e.g. -0.01 V with 0.02 V steps gives -0.5, which
                    // truncates to 0). Samples further below, or at or above dMaxVolt, fall
                    // outside 0..255 and are dropped by the range test.
                    arraypos = ((int)(((m_Signal.GetSafeData(i) - vstart) / vstep)));

                    if (arraypos >= 0 && arraypos < NUMBER_OF_HISTOGRAM_BINS)
                    {
                        contarr[arraypos] += 1;
                        convarr[arraypos] = 0;

                    }
                }

                // Smoothing: each bin adds the following bins i+1 to i+9 with weights 0.5, 0.45
                // and so on down to 0.10, then divides by 2.75. A bin of 100 followed by a bin of
                // 40 and then empty bins gives (100 + 40 × 0.5) / 2.75 = 43.6, stored as 43. Near
                // the top the window is clamped at 255, so bin 250 adds only four neighbours and
                // bins 254 and 255 only themselves.
                for (int i = 0; i < NUMBER_OF_HISTOGRAM_BINS; i++)
                {
                    int end = i + 10;
                    if (end >= NUMBER_OF_HISTOGRAM_BINS)
                        end = NUMBER_OF_HISTOGRAM_BINS - 1;
                    double factor = 0.5;
                    double sum = contarr[i];
                    for (int j = (i + 1); j < end; j++)
                    {
                        sum += (contarr[j] * factor);
                        factor -= 0.05;

                    }
                    convarr[i] = (long)(sum / 2.75);
                }

                int maxcount = 0;
                int maxcountpos = 0;
                // The first bin with the highest smoothed count wins ties; if every bin is empty
                // the peak stays at bin 0 with count 0.
                for (int i = 0; i < NUMBER_OF_HISTOGRAM_BINS; i++)
                {
                    if (convarr[i] > maxcount)
                    {
                        maxcount = ((int)convarr[i]);
                        maxcountpos = i;
                    }
                }

                int minend = 0;
                int maxend = 0;

                // minend is the first bin at or above the peak whose smoothed count is under a
                // tenth of the peak, using integer division (a peak of 437 gives a limit of 43).
                // If the count never drops that low, minend stays 0 and the upward search below
                // starts from bin 1.
                for (int i = maxcountpos; i < NUMBER_OF_HISTOGRAM_BINS; i++)
                {
                    if (convarr[i] < (maxcount / 10))
                    {
                        minend = i;
                        break;
                    }
                }

                double maxvalue = 0;
                int maxvalue_pos = 0;
                double minvalue = 0;
                int minvalue_pos = 0;

                maxvalue = (maxcount / 10);

                // Upper candidate: the bin above minend with the largest smoothed count beating a
                // tenth of the peak, the earliest on ties; maxvalue_pos stays 0 when none
                // qualifies.
                for (int i = (minend + 1); i < NUMBER_OF_HISTOGRAM_BINS; i++)
                {
                    if (convarr[i] > maxvalue)
                    {
                        maxvalue = convarr[i];
                        maxvalue_pos = i;
                    }
                }

                // maxend mirrors minend on the lower side: walking down from the peak, it is the
                // first bin under a tenth of the peak, or 0 if there is none.
                for (int i = maxcountpos; i >= 0; i--)
                {
                    if (convarr[i] < maxcount / 10)
                    {
                        maxend = i;
                        break;
                    }
                }

                minvalue = (maxcount / 10);
                minvalue_pos = maxend;

                // Lower candidate: the strongest bin from maxend downward that beats a tenth of
                // the peak; minvalue_pos stays at maxend when none does.
                for (int i = maxend; i >= 0; i--)
                {
                    if (convarr[i] > minvalue)
                    {
                        minvalue = convarr[i];
                        minvalue_pos = i;
                    }
                }

                // If either candidate sits at bin 0, as the upper one does whenever none
                // qualified, the levels fall back to the strongest bin in the lower half (0–127)
                // and in the upper half (128–255). Starting from Int32.MinValue forces a pick in
                // each half even when every count is 0, so loind is at least 0 and hiind at least
                // 128. With 0.02 V steps from 0 V, loind 10 and hiind 165 give 0.2 V and 3.3 V.
                if (minvalue_pos == 0 || maxvalue_pos == 0)
                {
                    int lowlevel = Int32.MinValue;
                    int highlevel = Int32.MinValue;
                    int loind = 0, hiind = 0;

                    for (int i = 0; i < (NUMBER_OF_HISTOGRAM_BINS / 2); i++)
                    {
                        if (lowlevel < convarr[i])
                        {
                            lowlevel = (int)convarr[i];
                            loind = i;
                        }
                    }

                    for (int i = (NUMBER_OF_HISTOGRAM_BINS / 2); i < NUMBER_OF_HISTOGRAM_BINS; i++)
                    {
                        if (highlevel < convarr[i])
                        {
                            highlevel = (int)convarr[i];
                            hiind = i;
                        }
                    }
                    dLowLevel = loind * vstep + vstart;
                    dHighLevel = hiind * vstep + vstart;
                }
                else
                {


                    // Otherwise the peak is paired with whichever candidate lies farther from it.
                    // With the peak at bin 40, the lower candidate at 5 and the upper at 170, 35 <
                    // 130, so the peak becomes the low level and bin 170 the high level. Had the
                    // lower candidate been farther, the peak would be the high level instead.
                    // Levels are bin lower edges, index × vstep + vstart.
                    if ((maxcountpos - minvalue_pos) < (maxvalue_pos - maxcountpos))
                    {
                        dHighLevel = maxvalue_pos * vstep + vstart;
                        dLowLevel = maxcountpos * vstep + vstart;
                    }
                    else
                    {
                        dHighLevel = maxcountpos * vstep + vstart;
                        dLowLevel = minvalue_pos * vstep + vstart;
                    }
                }

            }
            catch (Exception ex)
            {
                bRetVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, "USB-PD : ModuleHelper: CalculateVHighVLow() -> ", ex);
            }
            return bRetVal;
        }

        //this function logs the packet data into .log file with header

        public async static Task LogpacketData(List<iMsg> msglist, string StrDesc = "")
        {
            // The same formatted body goes to two places: it is appended to the run-wide packet
            // log at PacketLogFilePath and to packetDataTemp.log under the AppData LogFiles
            // folder. The temp file is deleted first so it holds only this list; a failed delete
            // is ignored and the old file is then appended to.
            try
            {
                string strd = "";
                string strpktFilelocTemp = FWAppObj.FWHost.AppDataFolder + @"\LogFiles\packetDataTemp.log";
                if (File.Exists(strpktFilelocTemp))
                {
                    try
                    {
                        File.Delete(strpktFilelocTemp);
                    }
                    catch (Exception ex) { }
                }

                // A missing main log gets the full board and configuration header. An existing one
                // gets only a section with the start time, optional test name and column titles,
                // so repeated calls stack sections in one file.
                if (!File.Exists(FWAppObj.FWHost.PacketLogFilePath))
                    LogpacketData_Header(StrDesc, strFile: FWAppObj.FWHost.PacketLogFilePath);
                else
                {
                    strd = "Execution Start Time: " + DateTime.Now.ToLongDateString() + "  :   " + DateTime.Now.ToLocalTime().ToString() + "\n";

                    // The test name line is written only outside custom mode and only when a
                    // description was given.
                    if (!QIHelper.EnabledCustomModeTPT)
                        if (StrDesc != "")
                            strd += "Test Case Name: " + StrDesc + "\n";

                    strd = strd + " StartTime(HH:MM:SS:sss:uuu),          StopTime(HH:MM:SS:sss:uuu)," + "Message Type,".PadLeft(26) + "Message Description".PadLeft(41) + "\n";

                    using (StreamWriter sw = new StreamWriter(FWAppObj.FWHost.PacketLogFilePath, true))
                    {
                        await sw.WriteLineAsync(strd);
                    }
                }

                strd = "";

                // The temp log gets the full header including the offset line, and only afterwards
                // is SingleRPOffsetValues reset to 0, so that header still shows the value from
                // before this call.
                LogpacketData_Header(StrDesc, strFile: strpktFilelocTemp, true);

                QIHelper.SingleRPOffsetValues = 0;


                // The loop stops early once ForceStoptestCase or IsSkip_testCase is set, and the
                // lines formatted so far are still written. With a null list, comparing against
                // the null count is false, so only the headers and a blank line are written.
                for (int i = 0; !CommonHelper.ForceStoptestCase && !CommonHelper.IsSkip_testCase && i < msglist?.Count; i++)
                {
                    // Tx_Message entries produce no text but still get the newline added at the
                    // end of the iteration, so they appear as blank lines.
                    if (msglist[i].msgCategory != MsgCategory.Tx_Message)
                    {
                        if (msglist[i].msgCategory == MsgCategory.FW_Assertion)
                        {
                            // Assersion 
                            AssersionMsg AssertRP = (AssersionMsg)msglist[i];

                            // Seconds become hh:mm:ss plus milliseconds and microseconds taken
                            // from the fractional part. For example, 3725.0123456 s gives
                            // 01:02:05, 12 ms and 345 microseconds, written as 01:02:05:012:345.
                            // The hours field is the TimeSpan hours component, so it wraps after
                            // 24 hours.
                            TimeSpan t = TimeSpan.FromSeconds(AssertRP.dStartTime);
                            string starttimeM = t.ToString(@"hh\:mm\:ss");
                            int imillisec = (int)((AssertRP.dStartTime - (int)AssertRP.dStartTime) * 1000);
                            int imicrosec = (int)(((AssertRP.dStartTime - (int)AssertRP.dStartTime) * 1000 - imillisec) * 1000);
                            starttimeM += ":" + imillisec.ToString("000") + ":" + imicrosec.ToString("000");

                            t = TimeSpan.FromSeconds(AssertRP.dStopTime);
                            string stoptimeM = t.ToString(@"hh\:mm\:ss");
                            imillisec = (int)((AssertRP.dStopTime - (int)AssertRP.dStopTime) * 1000);
                            imicrosec = (int)(((AssertRP.dStopTime - (int)AssertRP.dStopTime) * 1000 - imillisec) * 1000);
                            stoptimeM += ":" + imillisec.ToString("000") + ":" + imicrosec.ToString("000");

                            // The start time is right-aligned in 22 characters and the stop time
                            // in 35, lining up with the column titles. PadRight(3) on the later
                            // fields only pads very short text and never truncates longer text.
                            strd += String.Format("{0,22}", starttimeM) + "," + String.Format("{0,35}", stoptimeM) + ",                    ";

                            string asserMsgtyp = AssertRP.msgType.ToString();

                            // RP_Validation assertions are written under the type name Set_Load;
                            // all other assertion types keep their enum names.
                            if (asserMsgtyp == MsgType.RP_Validation.ToString()) asserMsgtyp = "Set_Load";

                            strd += (AssertRP.msgCategory.ToString() + ",").PadRight(35) + (asserMsgtyp + ",").PadRight(3) + (AssertRP.MsgDesc).PadRight(3);


                            // END - ASSERSIONS RP - END
                        }
                        else
                        {
                            //only for QIMsg
                            QIMsg qIMsg = (QIMsg)msglist[i];

                            // Every entry that is neither Tx nor an assertion is cast to QIMsg. An
                            // entry of another type throws and the outer handler logs it; neither
                            // file then receives any message lines, because the body is written
                            // only after the loop.
                            TimeSpan t = TimeSpan.FromSeconds(qIMsg.dStartTime);
                            string starttimeM = t.ToString(@"hh\:mm\:ss");
                            int imillisec = (int)((qIMsg.dStartTime - (int)qIMsg.dStartTime) * 1000);
                            int imicrosec = (int)(((qIMsg.dStartTime - (int)qIMsg.dStartTime) * 1000 - imillisec) * 1000);
                            starttimeM += ":" + imillisec.ToString("000") + ":" + imicrosec.ToString("000");

                            t = TimeSpan.FromSeconds(qIMsg.dStopTime);
                            string stoptimeM = t.ToString(@"hh\:mm\:ss");
                            imillisec = (int)((qIMsg.dStopTime - (int)qIMsg.dStopTime) * 1000);
                            imicrosec = (int)(((qIMsg.dStopTime - (int)qIMsg.dStopTime) * 1000 - imillisec) * 1000);
                            stoptimeM += ":" + imillisec.ToString("000") + ":" + imicrosec.ToString("000");

                            strd += String.Format("{0,22}", starttimeM) + "," + String.Format("{0,35}", stoptimeM) + ",                    ";

                            strd += (qIMsg.msgCategory.ToString() + ",").PadRight(35) + (qIMsg.msgType.ToString() + ",").PadRight(3) + qIMsg.MsgDesc.PadRight(3);
                        }
                    }
                    strd += "\n";
                }
                // The body is written in one go after the loop, once to each file; WriteLineAsync
                // adds one more line ending after the final per-message newline.
                using (StreamWriter sw = new StreamWriter(FWAppObj.FWHost.PacketLogFilePath, true))
                {
                    await sw.WriteLineAsync(strd);
                }

                using (StreamWriter sw = new StreamWriter(strpktFilelocTemp, true))
                {
                    await sw.WriteLineAsync(strd);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "LogpacketData()" + ex?.ToString());
            }
        }
        /// <summary>
        /// Builds the header text and appends it synchronously to strFile. Calibration reads
        /// "Calibration Success." only when valid calibration data was read. The custom-mode flag
        /// switches the operation-mode text and adds the potential-power line. An empty strFile
        /// makes the StreamWriter constructor throw ArgumentException, which is not caught here.
        /// </summary>
        public static void LogpacketData_Header(string strDesc = "", string strFile = "", bool isIndividualLog = false)
        {
            string strd = "Application Name: " + FWAppObj.FWHost.AppDisplayName + "\n";
            strd = strd + "Software Version: " + FWAppObj.FWHost.SWVersion + "\n";
            strd = strd + "Firmware Version: " + EthernetEngine.FwVersion + "\n";
            strd = strd + "Eload Version: " + string.Format("{0:0.0}", EthernetEngine.eloadInBoard) + "\n";
            string boardcali = "Calibration Failed";
            if (FWAppObj.FWHost.RTDataManager.IsValidCalibrationDataRead)
            {
                boardcali = "Calibration Success.";
            }
            strd = strd + "Board Calibration: " + boardcali + "\n";
            strd = strd + "Next Calibration Date: " + (string)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.C3_CalibrationData) + "\n";
            strd = strd + "Board Number: " + FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.Boarnum) + "\n";
            String mode = "Automation Mode: ";
            if (QIHelper.EnabledCustomModeTPT)
                mode = "Exerciser Mode";
            strd = strd + "Mode Of Operation: " + mode + "\n";
            strd = strd + "BSUT Name: " + CommonHelper.strDUTname + "\n";
            strd = strd + "Certification: " + QIHelper.QIAppmodeTPT.ToString() + "\n";
            strd = strd + "Coil Type: " + QIHelper.SelectedcoilTypeinFW.ToString() + "\n";
            strd = strd + "BSUT Profile: " + QIHelper._dutProfileTPT.ToString() + "\n";
            if (QIHelper.EnabledCustomModeTPT)
                strd = strd + "Potential Power: " + QIHelper.PotentialPowerValue.ToString() + "\n";

            if (isIndividualLog)
            {

                // Only the per-run log gets the offset line. Multi-offset mode joins the values
                // with ", " (1, 2 and 3 give "1, 2, 3"); otherwise the single offset value is
                // printed.
                if (QIHelper.isMultiOffsetApiEnabled)
                {
                    string val = "";
                    for (int i = 0; i < QIHelper.MultiRPOffsetValues.Count(); i++)
                    {
                        if (i == 0)
                            val += QIHelper.MultiRPOffsetValues[i].ToString();
                        else
                            val = val + ", " + QIHelper.MultiRPOffsetValues[i].ToString();
                    }

                    strd = strd + "Delta-P Multi offset values: " + val + "\n";
                }
                else
                {
                    strd = strd + "Delta-P Single offset value: " + QIHelper.SingleRPOffsetValues.ToString() + "\n";
                }
            }


            strd = strd + "Execution Start Time: " + DateTime.Now.ToLongDateString() + "  :   " + DateTime.Now.ToLocalTime().ToString() + "\n \n";

            if (!QIHelper.EnabledCustomModeTPT)
                if (strDesc != "")
                    strd = strd + "Test Case Name: " + strDesc + "\n";

            // Same column title row as LogpacketData writes, so sections in both files share one
            // layout.
            strd = strd + " StartTime(HH:MM:SS:sss:uuu),          StopTime(HH:MM:SS:sss:uuu)," + "Message Type,".PadLeft(26) + "Message Description".PadLeft(41) + "\n";

            using (StreamWriter sw = new StreamWriter(strFile, true))
            {
                sw.WriteLine(strd);
            }
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Turns a measurement into a report record. A non-zero timeStamp is added to TestStartTime
        /// using only the seconds component of the span: 75.4 s has Seconds = 15, so the stamp is
        /// start + 15 s, and 0 gives the start time itself. The value is rounded to three decimals
        /// with midpoints away from zero, e.g. 12.3456 becomes 12.346. Errors are logged and the
        /// partly filled record is still returned.
        /// </summary>
        public static Measurement UpdateMeasurementObj(MeasurementType_TPT measurementName = MeasurementType_TPT.RP_Offset_Value, double timeStamp = 0, double value = 0, Measurement_Unit baseUnit = Measurement_Unit.Percentage, Measurement_Unit_Prefix prefix = Measurement_Unit_Prefix.None)
        {
            Measurement measurement = new Measurement();

            try
            {
                measurement.MeasurementName = EnumHelper.GetEnumDescription(measurementName, true);
                measurement.TimeStamp = timeStamp != 0 ? CommonHelper.TestStartTime.AddSeconds(TimeSpan.FromSeconds(timeStamp).Seconds).ToString(CommonHelper.RFC3339Format) : CommonHelper.TestStartTime.ToString(CommonHelper.RFC3339Format);
                measurement.Value = Math.Round(value, 3, MidpointRounding.AwayFromZero);
                measurement.BaseUnit = baseUnit.ToString();
                measurement.Prefix = prefix.ToString();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return measurement;
        }

        public static Measurement UpdateMeasurementObj(string mName = "", string tStamp = "", string val = "", Measurement_Unit bUnit = Measurement_Unit.Percentage, string prefix = "None")
        {
            Measurement measurement = new Measurement();

            try
            {
                measurement.MeasurementName = mName;

                if (tStamp != "")
                {
                    TimeSpan t = TimeSpan.FromSeconds(Convert.ToDouble(tStamp));
                    DateTime newTime = CommonHelper.TestStartTime.AddSeconds(t.Seconds);
                    measurement.TimeStamp = newTime.ToString(CommonHelper.RFC3339Format);
                }
                else
                    measurement.TimeStamp = CommonHelper.TestStartTime.ToString(CommonHelper.RFC3339Format);

                double value = 0.00;
                _ = double.TryParse(val, out value);
                measurement.Value = value;
                measurement.BaseUnit = bUnit.ToString();
                measurement.Prefix = prefix;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ModuleHelper : UpdateMeasurementObj() : ", ex);
            }
            return measurement;
        }
   
        /// <summary>
        /// Copies property-bag settings into static fields of EthernetEngine, QIHelper,
        /// CommonHelper and the host, so readers of those fields see the values from the last call.
        /// Each call reads every property again. There is no try block, so an exception from any
        /// lookup or assignment propagates to the caller.
        /// </summary>
        public static bool LogDebugData()
        {
            bool RDYtoggle = false;
            EthernetEngine.mDebugSSvalue = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.DEBUG_SIGNALSTRENGTH_VALUE);

            QIHelper.CustomEnableRetryControl = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.Enable_CustomMode_Retry);
            QIHelper.RPPBitDisable = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.FOD_RPP_Disable);
            QIHelper.RPPStartMin_mW = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.FOD_RPP_Start);
            QIHelper.RPPStartMin_Positive_Negative = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.FOD_RPP_Start_Positive_Negative);
            QIHelper.RPPStoptMax_mW = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.FOD_RPP_Stop);
            QIHelper.RPPStopMin_Positive_Negative = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.FOD_RPP_Stop_Positive_Negative);
            QIHelper.EnableMaskingpackets = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.Enable_Masked_Packets);
            CommonHelper.Enable_Popup = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.ENABLE_POPUP);
            QIHelper.RP_Offset = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.RP_Offset);
            QIHelper.Custom_load_PTphase = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.Enable_LoadinPTphase);
            QIHelper.test_Skipvalidation = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.Skip_Validation);

            QIHelper.EnableLossTable = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.Enable_LossTable);
            QIHelper.EnableMaxpowerProp = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.Enable_Maximum_Power);
            QIHelper.EnableGuaranteedpower = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.Enable_Guaranteed_Power);
            QIHelper.EnableAuthMsgLog = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.Enable_AuthenticationMsg_Log);

            FWAppObj.FWHost.EnableUnitTestCaseData = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.Enable_UnitTest_Data);
            QIHelper.disableCalibrationPhaseTimeout = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.Disable_CalibrationPhase_Timeout);
            QIHelper.propertyBagAutoCoilDetection = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.Enable_AutoCoilDetect);

            QIHelper.enableFop256CyclesAssertion = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.Enable_256CyclesFopAssertion);

            return RDYtoggle;
        }

        /// <summary>
        /// Fills a result record for a test that did not run. The name is the enum description with
        /// the test ID removed and trimmed, so "8.2.1 Ping Phase" with ID "8.2.1" becomes "Ping
        /// Phase". Start and end times are "0" and the logs are empty. The digital signature is
        /// computed over the indented JSON of the whole TestCaseDetails.
        /// </summary>
        public static void UpdateNotRunTestinformationForResultKeeper(Testinformation tempTestInfo,
                                                                                               TestCaseDetails testDetails)
        {
            tempTestInfo.TestId = testDetails.m_TestDetailsfromSpecVersion._testID;
            string tempTestinfoName = EnumHelper.GetEnumDescription(testDetails.TestCaseEnum, true);
            tempTestInfo.TestName = tempTestinfoName.Replace(tempTestInfo.TestId, "").Trim();
            tempTestInfo.TestResult = EnumHelper.GetEnumDescription(TestResult.NOT_RUN, false);
            tempTestInfo.TestStartTime = "0";
            tempTestInfo.TestEndTime = "0";
            tempTestInfo.ManufacturerCode = "";
            tempTestInfo.Remarks = "";
            tempTestInfo.VendorSpecificTestInformation = "";
            tempTestInfo.DigitalSignatureInfo = BRIVATRA_Report_Module.GetDigitalSignatureInfo(JsonConvert.SerializeObject(testDetails, Newtonsoft.Json.Formatting.Indented));
            tempTestInfo.TestLogs = new List<ProtocolTrace>().ToArray();

            // Placeholder plots with empty sample arrays and zero interval; the one PlotData
            // object is relabelled between the four Add calls for amplitude, current and the two
            // inverter channels.
            List<PlotData> plotDataDetails = new List<PlotData>();
            PlotData plot = new PlotData
            {
                Title = tempTestInfo.TestId,
                SampleInterval = 0,
                TimeStamp = new double[0],
                Prefix = Measurement_Unit_Prefix.None.ToString(),
                StartTime = "0",
                Value = new double[0],
                MeasurementName = MeasurementChannels.Amplitude.ToString(),
                BaseUnit = Measurement_Unit.Volt.ToString()
            };

            plotDataDetails.Add(plot);
            plot.BaseUnit = Measurement_Unit.Amps.ToString();
            plot.MeasurementName = MeasurementChannels.Current.ToString();
            plotDataDetails.Add(plot);
            plot.BaseUnit = Measurement_Unit.Volt.ToString();
            plot.MeasurementName = "Inverter_Voltage";
            plotDataDetails.Add(plot);
            plot.BaseUnit = Measurement_Unit.Amps.ToString();
            plot.MeasurementName = "Inverter_Current";
            plotDataDetails.Add(plot);

            //Add PlotData
            tempTestInfo.PlotData = plotDataDetails.ToArray();
        }


        /// <summary>
        /// Points a result at the messages behind it by capture index and start/stop times;
        /// Map_TestResult_Timing below sets only the times.
        /// </summary>
        public static void Map_TestResult_Index_Timing(QITestResult testObj, int protInd, double protStartTime, double protStopTime)
        {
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
        /// Splits messages by iMsgInd into a 128 kHz window [128 kHz assertion, 360 kHz assertion)
        /// and a 360 kHz window [360 kHz assertion, TestStopInd], then groups each into phases.
        /// Assertions at 10 and 200 with TestStopInd 500 give messages 10–199 and 200–500. A
        /// missing 128 kHz assertion starts that window at 0. A missing 360 kHz assertion moves its
        /// start to TestStopInd, so the 360 kHz window holds only messages with that exact index. A
        /// null argument returns an empty dictionary.
        /// </summary>
        public static Dictionary<OperatingFrequency, List<QIPhaseControl>> UpdateFrequencyWithPhase(List<iMsg> allMsgs, TestCaseValidationParams testParams)
        {
            Dictionary<OperatingFrequency, List<QIPhaseControl>> retDict = new Dictionary<OperatingFrequency, List<QIPhaseControl>>();

            if (testParams != null && allMsgs != null)
            {
                // The phase counter restarts at 0 here and keeps counting from the 128 kHz groups
                // into the 360 kHz groups.
                QI_TesterCommCfg.IPhaseIndex = 0;

                int lastMsgIndex = testParams != null ? testParams.TestStopInd : allMsgs.Last().iMsgInd;
                int _128kHzStartIndex = testParams?._128kHzAssertion?.iMsgInd ?? 0;
                int _360kHzStartIndex = testParams?._360kHzAssertion?.iMsgInd ?? lastMsgIndex;

                var _128kHzList = allMsgs.Where(x => x.iMsgInd >= _128kHzStartIndex && x.iMsgInd < _360kHzStartIndex).ToList();
                var _360kHzList = allMsgs.Where(x => x.iMsgInd >= _360kHzStartIndex && x.iMsgInd <= lastMsgIndex).ToList();

                if (_128kHzList.Any())
                {
                    // The lists are List<iMsg>, so the iMsg overload of updatePhasestoList runs,
                    // which also files assertion messages.
                    retDict[OperatingFrequency._128kHz] = updatePhasestoList(_128kHzList);
                }

                if (_360kHzList.Any())
                {
                    retDict[OperatingFrequency._360kHz] = updatePhasestoList(_360kHzList);
                }


            }

            return retDict;
        }


        /// <summary>
        /// Groups consecutive messages into phases. A message joins the last group when its
        /// phaseType matches; it starts a new group when the phase changes or when it is a
        /// Power_Control_Hold_off. Each new group takes the next value of the shared IPhaseIndex
        /// counter. For example, phases A, A, B, B (hold-off), B give groups [A, A], [B] and [B,
        /// B].
        /// </summary>
        public static List<QIPhaseControl> updatePhasestoList(List<QIMsg> qIMsg)
        {
            List<QIPhaseControl> qiPhaseControlList = new List<QIPhaseControl>();

            try
            {
                for (int i = 0; i < qIMsg.Count; i++)
                {
                    QIPhaseControl qiMsgObj = null;
                    if (qiPhaseControlList.Count > 0)
                        qiMsgObj = qiPhaseControlList.Last();
                    else
                    {
                        qiMsgObj = new QIPhaseControl();
                        qiMsgObj.index = QI_TesterCommCfg.IPhaseIndex++;
                    }
                    if (qiMsgObj.PhaseType == qIMsg[i].phaseType && qIMsg[i].msgType != MsgType.Power_Control_Hold_off)
                    {
                        qiMsgObj.qIMsgs.Add(qIMsg[i]);
                    }
                    else
                    {
                        qiMsgObj = new QIPhaseControl();
                        qiMsgObj.index = QI_TesterCommCfg.IPhaseIndex++;
                        qiMsgObj.PhaseType = qIMsg[i].phaseType;
                        qiMsgObj.operatingFreq = qIMsg[i].operatingFreq;
                        qiMsgObj.qIMsgs.Add(qIMsg[i]);
                        qiPhaseControlList.Add(qiMsgObj);
                    }
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, @"Modulehelper- > updatePhasestoList()" + ex);
            }
            return qiPhaseControlList;
        }

        /// <summary>
        /// Same phase grouping over mixed messages, with every filed message also kept in IMsgs.
        /// Assertions join the last group when the phase matches and they are neither
        /// Power_Control_Hold_off nor AbortRequest. Those two types always open a new group, and
        /// any other assertion with a different phase is not filed anywhere. QIMsgs start a new
        /// group only on a phase change, so here a hold-off QIMsg does not split the group.
        /// </summary>
        public static List<QIPhaseControl> updatePhasestoList(List<iMsg> allMsgs)
        {
            List<QIPhaseControl> qiPhaseControlList = new List<QIPhaseControl>();

            try
            {
                for (int i = 0; i < allMsgs.Count; i++)
                {
                    QIPhaseControl qiMsgObj = null;
                    if (qiPhaseControlList.Count > 0)
                        qiMsgObj = qiPhaseControlList.Last();
                    else
                    {
                        qiMsgObj = new QIPhaseControl();
                    }
                    if (allMsgs[i].msgCategory == MsgCategory.FW_Assertion)
                    {
                        AssersionMsg qiMsg = (AssersionMsg)allMsgs[i];
                        if (qiMsgObj.PhaseType == qiMsg.phaseType && qiMsg.msgType != MsgType.Power_Control_Hold_off && qiMsg.msgType != MsgType.AbortRequest)
                        {
                            qiMsgObj.assertMsgs.Add(qiMsg);
                            qiMsgObj.IMsgs.Add(allMsgs[i]);
                        }
                        else
                        {
                            if (qiMsg.msgType == MsgType.Power_Control_Hold_off || qiMsg.msgType == MsgType.AbortRequest)
                            {
                                qiMsgObj = new QIPhaseControl();
                                qiMsgObj.index = QI_TesterCommCfg.IPhaseIndex++;
                                qiMsgObj.PhaseType = qiMsg.phaseType;
                                qiMsgObj.operatingFreq = qiMsg.operatingFreq;
                                qiMsgObj.assertMsgs.Add(qiMsg);
                                qiMsgObj.IMsgs.Add(allMsgs[i]);
                                qiPhaseControlList.Add(qiMsgObj);
                            }
                        }
                    }
                    else
                    {
                        //only for QIMsg
                        QIMsg qiMsg = (QIMsg)allMsgs[i];
                        if (qiMsgObj.PhaseType == qiMsg.phaseType)
                        {
                            qiMsgObj.qIMsgs.Add(qiMsg);
                            qiMsgObj.IMsgs.Add(allMsgs[i]);
                        }
                        else
                        {
                            qiMsgObj = new QIPhaseControl();
                            qiMsgObj.index = QI_TesterCommCfg.IPhaseIndex++;
                            qiMsgObj.PhaseType = qiMsg.phaseType;
                            qiMsgObj.operatingFreq = qiMsg.operatingFreq;
                            qiMsgObj.qIMsgs.Add(qiMsg);
                            qiMsgObj.IMsgs.Add(allMsgs[i]);
                            qiPhaseControlList.Add(qiMsgObj);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, @"Modulehelper- > updatePhasestoList()" + ex);
            }
            return qiPhaseControlList;
        }

        /// <summary>
        /// Sample standard deviation, dividing by n − 1: for 2, 4 and 6 the mean is 4, the squared
        /// deviations sum to 8, the variance is 8 / 2 = 4 and the result is 2. A single value gives
        /// 0 / 0, i.e. NaN, and a null list throws.
        /// </summary>
        public static double GetStandardDeviation(List<double> datalist)
        {
            double StdDev = 0;

            double avg = datalist.Sum() / datalist.Count;

            List<double> squares = new List<double>();
            for (int i = 0; i < datalist.Count; i++)
            {
                squares.Add(Math.Pow(datalist[i] - avg, 2));
            }

            double variance = squares.Sum() / (squares.Count - 1);

            StdDev = Math.Sqrt(variance);

            return StdDev;
        }

        /// <summary>
        /// Buckets test cases by chapter group, keeping input order within each bucket; a null list
        /// throws because there is no handler.
        /// </summary>
        public static Dictionary<CTS_ChapterGroup, List<TestCaseDetails>> FilterTPTTestcases(List<TestCaseDetails> mainList)
        {
            Dictionary<CTS_ChapterGroup, List<TestCaseDetails>> subTestList = new Dictionary<CTS_ChapterGroup, List<TestCaseDetails>>();
            foreach (TestCaseDetails tcObj in mainList)
            {
                if (subTestList.ContainsKey(tcObj.m_ChapterGroup))
                    subTestList[tcObj.m_ChapterGroup].Add(tcObj);
                else
                {
                    subTestList.Add(tcObj.m_ChapterGroup, new List<TestCaseDetails>());
                    subTestList[tcObj.m_ChapterGroup].Add(tcObj);
                }
            }
            return subTestList;
        }

        /// <summary>
        /// Parses hex PTMC codes from user text. Carriage returns and line feeds become commas, so
        /// one code per line parses like a comma list; "\r\n" yields an empty item, which is
        /// skipped. A null string throws before the try block.
        /// </summary>
        public static List<uint> GetPTMCfromdata(string strptmc)
        {
            List<uint> userPtmcCodes;
            strptmc = strptmc.Replace('\r', ',');
            strptmc = strptmc.Replace('\n', ',');

            userPtmcCodes = new List<uint>();
            try
            {
                if (strptmc.Contains(','))
                {
                    var hexPtmc = strptmc.Split(',');
                    for (int i = 0; i < hexPtmc.Length; i++)
                    {
                        try
                        {
                            ///Allow user to configure including 0x as well.
                            if (hexPtmc[i].Contains("0x"))
                            {
                                if (hexPtmc[i].Length > 6)
                                    hexPtmc[i] = hexPtmc[i].Substring(2, 6);

                            }
                            else
                            {
                                if (hexPtmc[i].Length > 4)
                                    hexPtmc[i] = hexPtmc[i].Substring(0, 4);
                            }

                            if (hexPtmc[i] != "")
                                userPtmcCodes.Add(Convert.ToUInt32(hexPtmc[i], 16));

                        }
                        catch (Exception ex)
                        {
                        }
                    }

                }
                else
                {
                    ///Allow user to configure including 0x as well.
                    if (strptmc.Contains("0x"))
                    {
                        if (strptmc.Length > 6)
                            strptmc = strptmc.Substring(2, 6);
                    }
                    else
                    {
                        if (strptmc.Length > 4)
                            strptmc = strptmc.Substring(0, 4);
                    }
                    // A single empty entry, or one that fails to parse, yields the default code
                    // 0x010E.
                    try
                    {
                        if (strptmc != "")
                            userPtmcCodes.Add(Convert.ToUInt32(strptmc, 16));
                        else
                            userPtmcCodes.Add(0x010E);
                    }
                    catch (Exception ex)
                    {
                        userPtmcCodes.Add(0x010E);
                    }
                    finally
                    {
                        // Only when the text was empty is the default written back to the tester
                        // configuration. Codes above 0xFFFF are dropped and the rest are formatted
                        // as four-digit uppercase hex joined by ", ", giving "0x010E".
                        if(string.IsNullOrEmpty(strptmc) && userPtmcCodes?.Count > 0)
                        {
                            var testerConfigModel = AppController.projectConfiguration.TesterConfigurationModel;

                            userPtmcCodes = userPtmcCodes.Where(x => x <= 0xFFFF).ToList();

                            testerConfigModel.ptmcCode = string.Join(", ",userPtmcCodes?.ConvertAll(x => "0x" + x.ToString("X").PadLeft(4, '0')));

                            AppController.projectConfiguration.SetTesterConfig(testerConfigModel);
                        }
                        
                    }
                }

                // Reached from both branches, so the parsed list becomes the shared PTMC code
                // list. An exception before this point leaves the shared list as it was, while the
                // caller still gets whatever was parsed.
                CommonHelper.PTMCcode = userPtmcCodes;


            }
            catch (Exception ex)
            {
            }
            return userPtmcCodes;
        }

        /// <summary>
        /// Draws 15 distinct codes from the shared seeded generator. Next(1, 0xFFFF) excludes its
        /// upper bound, so values lie in 1..0xFFFE, and the five listed codes are filtered out. The
        /// range is lazy, so only as many draws happen as are needed to collect 15; the same seed
        /// and call order give the same codes.
        /// </summary>
        public static List<uint> ConfigureRandomPTMC()
        {
            List<uint> retval = new List<uint>();
            List<uint> mancodeList = new List<uint>() { 0x0000, 0x0024, 0xCABA, 0xFFFF, 0x010E };

            try
            {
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
        /// Cuts the message list into windows that open at a Power_Control_Hold_off and close after
        /// the next AbortRequest, which is included. Messages before the first hold-off, and
        /// between an abort and the next hold-off, are dropped. A second hold-off inside an open
        /// window does not split it, and a window still open at the end is returned. X, H, a, b, A,
        /// Y, H, c gives [H, a, b, A] and [H, c]; a null list gives none.
        /// </summary>
        public static List<List<iMsg>> GetAttachDetachPair(List<iMsg> iMsgslist)
        {
            List<List<iMsg>> returnlist = new List<List<iMsg>>();
            try
            {
                bool isStart = false;
                List<iMsg> tempList = new List<iMsg>();
                for (int i = 0; i < iMsgslist?.Count; i++)
                {
                    if (iMsgslist[i].msgType == MsgType.Power_Control_Hold_off)
                    {
                        isStart = true;
                    }
                    if (isStart)
                    {
                        tempList.Add(iMsgslist[i]);
                        if (iMsgslist[i].msgType == MsgType.AbortRequest)
                        {
                            isStart = false;
                            returnlist.Add(tempList);
                            tempList = new List<iMsg>();
                        }
                    }
                }
                if (tempList.Count > 0)
                    returnlist.Add(tempList);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, "GetAttachDetachPair" + ex);
            }
            return returnlist;
        }

        /// <summary>
        /// Returns the window with the most messages, the earlier one on ties, or null when there
        /// are no windows.
        /// </summary>
        public static List<iMsg> GetAttachDetachPairMaxMsgs(List<iMsg> iMsgslist)
        {
            List<iMsg> returnlist = null;
            int maxCountCheck = -1;
            try
            {
                List<List<iMsg>> iMsgDetAttachPairs = GetAttachDetachPair(iMsgslist);

                foreach (List<iMsg> iMsgPairs in iMsgDetAttachPairs)
                {
                    if (iMsgPairs.Count > maxCountCheck)
                    {
                        maxCountCheck = iMsgPairs.Count;
                        returnlist = iMsgPairs;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, "GetAttachDetachPair" + ex);
            }
            return returnlist;
        }

        /// <summary>
        /// Appends the group to the reference list and then to the main list; a failure is logged
        /// and not rethrown.
        /// </summary>
        public static void updateReflectionObjectValidationHelper(List<QIvalidationhelper> grpMsgs, List<QIvalidationhelper> mainObj, List<QIvalidationhelper> refObj)
        {
            try
            {
                refObj.AddRange(grpMsgs);
                mainObj.AddRange(grpMsgs);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// Hands the main test and helper list to the executing object only when it has no helpers
        /// yet, so a later call leaves the first assignment in place. The iTestCase overload below
        /// does the same.
        /// </summary>
        public static void updateRefObjInMainCs(TestCaseDetails mainTestDet, TCExecutionAbstract reflectionTestObj, List<QIvalidationhelper> mainObj)
        {
            if (reflectionTestObj.qIvalidationhelpers.Count < 1)
            {
                reflectionTestObj.testCase = mainTestDet;
                reflectionTestObj.qIvalidationhelpers = mainObj;
            }
        }

        public static void updateRefObjInMainCs(TestCaseDetails mainTestDet, iTestCase reflectionTestObj, List<QIvalidationhelper> mainObj)
        {
            if (reflectionTestObj.qIvalidationhelpers.Count < 1)
            {
                reflectionTestObj.testCase = mainTestDet;
                reflectionTestObj.qIvalidationhelpers = mainObj;
            }
        }

        /// <summary>
        /// Call before each test sets its own checks; the fresh ProtocolSeqCheck drops any flags
        /// left by the previous test.
        /// </summary>
        public static void ResetForCommonChecks()
        {
            skipProtocolCheck = false;
            testSpecificPhaseCheck = new ProtocolSeqCheck();
        }

        /// <summary>
        /// The sequence result is attached to the test only when it fails, so a passing sequence
        /// adds no entry; a null helper skips the check entirely.
        /// </summary>
        public static void CheckSpecifiedSequences(TestCaseDetails mainTest, QIvalidationhelper qIval)
        {
            try
            {
                QITestResult protocolSeqCheck = new QITestResult("Protocol Sequence Check", 1);
                if (qIval != null)
                {
                    CheckBPPProtocol(protocolSeqCheck, mainTest, qIval);

                    if (protocolSeqCheck.TestResult == TestResult.FAIL)
                        mainTest.TestResultObject.AddTest(protocolSeqCheck, true);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// Runs the enabled phase checks in the order ping, configuration, power transfer and
        /// negotiation, returning after any block that leaves the result failed. Each later flag
        /// reruns the earlier checks, so enabling only pTPhaseCheck still checks ping and
        /// configuration first. No captured QIMsgs marks a failure but the method carries on.
        /// </summary>
        public static void CheckBPPProtocol(QITestResult commonCheck, TestCaseDetails mainTest, QIvalidationhelper qIval)
        {
            var attachDetachPairs = GetAttachDetachPair(qIval.allmgs);

            //Determine the fail condition when QIMsgs are not captured
            if (qIval.qIMsgs.Count < 1)
            {
                commonCheck.UpdateTestDesc("PRx unable to make communication with TPT", -1);
                commonCheck.TestResult = TestResult.FAIL;
            }

            // Without attach/detach windows the phase checks have nothing to walk, so only the
            // empty-capture failure above can apply.
            if (attachDetachPairs.Count < 1) return;

            if (testSpecificPhaseCheck.pingPhaseCheck)
            {
                CheckPingPhase(commonCheck, mainTest, attachDetachPairs);

                if (commonCheck.TestResult == TestResult.FAIL) return;
            }

            if (testSpecificPhaseCheck.configPhaseCheck)
            {
                CheckPingPhase(commonCheck, mainTest, attachDetachPairs);
                CheckConfigPhase(commonCheck, mainTest, attachDetachPairs);
                if (commonCheck.TestResult == TestResult.FAIL) return;
            }

            if (testSpecificPhaseCheck.pTPhaseCheck)
            {
                CheckPingPhase(commonCheck, mainTest, attachDetachPairs);
                CheckConfigPhase(commonCheck, mainTest, attachDetachPairs);
                CheckPtPhase(commonCheck, mainTest, attachDetachPairs);

                if (commonCheck.TestResult == TestResult.FAIL) return;
            }

            if (testSpecificPhaseCheck.negPhaseCheck)
            {
                CheckPingPhase(commonCheck, mainTest, attachDetachPairs);
                CheckConfigPhase(commonCheck, mainTest, attachDetachPairs);
                CheckNegPhase(commonCheck, mainTest, attachDetachPairs);

                if (commonCheck.TestResult == TestResult.FAIL) return;
            }
        }

        /// <summary>
        /// In every window, each Rx Power_Control_Hold_off must be followed by a Signal_Strength,
        /// an AbortRequest or an ignored type. The last message of a window is not examined. The
        /// first violation sets a failure spanning from the hold-off start to the stop of the
        /// offending message.
        /// </summary>
        public static void CheckPingPhase(QITestResult commonCheck, TestCaseDetails mainTest, List<List<iMsg>> searchList)
        {
            foreach (List<iMsg> item in searchList)
            {
                for (int i = 0; i < item.Count-1; i++)
                {
                    //Check Explicit Ping
                    if (item[i].msgCategory == MsgCategory.Rx_Message && item[i].msgType == MsgType.Power_Control_Hold_off)
                    {
                        // Find searches the whole window, not just the part after i, and returns
                        // the first Rx message in list order whose start time is later; with a
                        // time-ordered list that is the next received packet.
                        var nextQimesg = item.Find(x => x.dStartTime > item[i].dStartTime && x.msgCategory == MsgCategory.Rx_Message);

                        if (nextQimesg != null)
                            if (nextQimesg.msgType != MsgType.Signal_Strength && nextQimesg.msgType != MsgType.AbortRequest && !packetsTobeIgnored.Contains(nextQimesg.msgType))
                            {
                                commonCheck.UpdateTestDesc($"Protocol Failed : TPT logged {nextQimesg.msgType} instead of Signal Strength", -1);
                                Map_TestResult_Timing(commonCheck, item[i].dStartTime, nextQimesg.dStopTime);
                                commonCheck.TestResult = TestResult.FAIL;
                                return;
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Runs a small state machine per window: Identification opens the configuration window,
        /// and ConfigurationPhaseTX or AbortRequest closes it. Rx packets inside must be an allowed
        /// configuration type or an ignored, reserved or proprietary type. A Signal_Strength must
        /// be followed by Identification or AbortRequest. The last message of each window is not
        /// examined.
        /// </summary>
        public static void CheckConfigPhase(QITestResult commonCheck, TestCaseDetails mainTest, List<List<iMsg>> searchList)
        {
            List<MsgType> testConfigPackets = new List<MsgType> { MsgType.Identification, MsgType.Power_Control_Hold_off, MsgType.Extended_Identification, MsgType.ConfigurationPhaseTX };
            List<iMsg> tempGrouping = new List<iMsg>();
            bool isConfigPhaseStart = false;
            bool isExtended1 = false;
            List<string> extId3Allowed = new List<string> { "TD_8_2_3_PRX_CPX_CFG_S02_IDX_003" };
            foreach (List<iMsg> item in searchList)
            {
                isConfigPhaseStart = false;
                tempGrouping = new List<iMsg>();
                isExtended1 = false;

                for (int i = 0; i < item.Count - 1; i++)
                {
                    if (item[i].msgCategory == MsgCategory.Rx_Message)
                    {
                        if (item[i].msgType == MsgType.AbortRequest)
                            isConfigPhaseStart = false;

                        if (item[i].msgType == MsgType.Identification)
                        {
                            isConfigPhaseStart = true;
                            QIMsg tempExtID = (QIMsg)item[i];
                            // Extended = 1 later requires a packet of type value 129 in the
                            // grouping, except for TD_8_2_3_PRX_CPX_CFG_S02_IDX_003, which is
                            // listed in extId3Allowed.
                            int extended = (int)tempExtID.iMsgElements.GetMsgElement(MsgDecodedEnum.Extended).DecodedVal;
                            if (extended == 1)
                                isExtended1 = true;
                        }
                        // The order of these steps matters. Identification opens the window before
                        // the membership test below, so it is grouped itself. ConfigurationPhaseTX
                        // is grouped here and closes the window before that test, so it is grouped
                        // once and never tested.
                        if (item[i].msgType == MsgType.ConfigurationPhaseTX)
                        {
                            tempGrouping.Add(item[i]);
                            isConfigPhaseStart = false;
                        }

                        if (isConfigPhaseStart)
                        {
                            tempGrouping.Add(item[i]);
                            // Reserved and proprietary types come from CommonHelper's shared
                            // lists, so extending those lists also widens what this check accepts.
                            if (!testConfigPackets.Contains(item[i].msgType) && !packetsTobeIgnored.Contains(item[i].msgType) && !CommonHelper.allReservedMessageList.Contains(item[i].msgType) && !CommonHelper.allPropMsgTypes.Contains(item[i].msgType))
                            {
                                commonCheck.UpdateTestDesc($"Protocol Failed : TPT logged {item[i].msgType} in Configuration Phase", -1);
                                Map_TestResult_Timing(commonCheck, item[i].dStartTime, item[i].dStopTime);
                                commonCheck.TestResult = TestResult.FAIL;
                                return;
                            }
                        }

                        //Check Explicit Ping
                        if (item[i].msgType == MsgType.Signal_Strength)
                        {
                            var nextQimesg = item.Find(x => x.dStartTime > item[i].dStartTime && x.msgCategory == MsgCategory.Rx_Message);

                            if (nextQimesg != null)
                                if (nextQimesg.msgType != MsgType.Identification && nextQimesg.msgType != MsgType.AbortRequest)
                                {
                                    commonCheck.UpdateTestDesc($"Protocol Failed : TPT logged {nextQimesg.msgType} instead of Identification Packet", -1);
                                    Map_TestResult_Timing(commonCheck, item[i].dStartTime, nextQimesg.dStopTime);
                                    commonCheck.TestResult = TestResult.FAIL;
                                    return;
                                }
                        }
                    }

                }
                // Count check: the Object_Number of the first ConfigurationPhaseTX must equal the
                // number of grouped packets other than Identification, type value 129 and
                // ConfigurationPhaseTX. With Object_Number 2, a grouping of Identification, 129,
                // P1, P2 and ConfigurationPhaseTX counts P1 and P2 and passes; a third data packet
                // would fail it.
                var maxConfigpacket = tempGrouping.Find(x => x.msgType == MsgType.ConfigurationPhaseTX);

                if (maxConfigpacket != null)
                {
                    QIMsg tempConfigPkt = (QIMsg)maxConfigpacket;

                    int maxThreshold = (int)tempConfigPkt.iMsgElements.GetMsgElement(MsgDecodedEnum.Object_Number).DecodedVal;

                    List<iMsg> configList = tempGrouping.FindAll(x => x.msgType != MsgType.Identification && (int)x.msgType != 129 && x.msgType != MsgType.ConfigurationPhaseTX);
                    if (maxThreshold != configList?.Count)
                    {
                        commonCheck.UpdateTestDesc($"Protocol Failed : Observed Configuration Count set to {maxThreshold} and data packets logged are {configList.Count}", -1);
                        Map_TestResult_Timing(commonCheck, tempGrouping.First().dStartTime, tempGrouping.Last().dStopTime);
                        commonCheck.TestResult = TestResult.FAIL;
                        return;
                    }
                }

                if (isExtended1 && !extId3Allowed.Contains(mainTest.TestCaseEnum.ToString()))
                {
                    var xidPacket = tempGrouping.Find(x => (int)x.msgType == 129);
                    if (xidPacket == null)
                    {
                        commonCheck.UpdateTestDesc($"Protocol Failed : Observed Identification packet, Ext set to 1 and XID packet is not logged", -1);
                        commonCheck.TestResult = TestResult.FAIL;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Checks that after a configuration phase the receiver logs FOD with Encoded_Value 0 and 1
        /// and a Specific_Request with value 2. Rx messages after a ConfigurationPhaseTX, except
        /// AbortRequest, are collected; the ConfigurationPhaseTX itself is not, because the collect
        /// test runs before the flag is set. Control_Error stops the scan of that window. The
        /// isStartFound flags are set only by the checks after each window's loop and persist
        /// across windows. Reaching an AbortRequest while any flag is false fails with the missing
        /// names joined by ", ".
        /// </summary>
        public static void CheckNegPhase(QITestResult commonCheck, TestCaseDetails mainTest, List<List<iMsg>> searchList)
        {
            Dictionary<string, bool> isStartFound = new Dictionary<string, bool> { { "FOD/qf", false }, { "FOD/rf", false }, { "SRQ/rpr", false } };
            bool isNegPhaseStart = false, isEndFound = false;
            List<QIMsg> tempGrouping = null;

            foreach (List<iMsg> item in searchList)
            {
                tempGrouping = new List<QIMsg>();
                isNegPhaseStart = false;

                for (int i = 0; i < item.Count; i++)
                {

                    if (item[i].msgCategory == MsgCategory.Rx_Message)
                    {
                        if (isEndFound && item[i].msgType != MsgType.AbortRequest)
                        {
                            tempGrouping.Add((QIMsg)item[i]);
                        }
                        if (item[i].msgType == MsgType.ConfigurationPhaseTX)
                        {
                            isEndFound = true;
                        }
                        if (item[i].msgType == MsgType.AbortRequest)
                        {
                            isEndFound = false;
                            isNegPhaseStart = false;

                            List<string> tempChecklist = isStartFound.Where(kv => kv.Value == false).Select(kv => kv.Key).ToList();

                            if (tempChecklist.Any())
                            {
                                commonCheck.TestResult = TestResult.FAIL;
                                commonCheck.UpdateTestDesc("TPT failed to log " + string.Join(", ", tempChecklist) + " packets", -1);
                                return;
                            }
                            else
                                break; //break from for-loop
                        }
                        if (item[i].msgType == MsgType.Control_Error)
                        {
                            isEndFound = false;
                            break; //break from for-loop
                        }
                    }
                }

                // A non-empty grouping must contain all three packets; each missing one fails with
                // its own message, checked in the order FOD/qf, FOD/rf, SRQ/rpr.
                if (tempGrouping.Count > 0)
                {
                    if (tempGrouping.Find(x => (x.msgType == MsgType.ForeignObjectDebug && x.iMsgElements.GetMsgElement(MsgDecodedEnum.Encoded_Value).DecodedVal == 0)) != null)
                    {
                        isStartFound["FOD/qf"] = true;
                    }
                    else
                    {
                        commonCheck.TestResult = TestResult.FAIL;
                        commonCheck.UpdateTestDesc("TPT didn't logged FOD/qf packet", -1);
                        return;
                    }
                    if (tempGrouping.Find(x => (x.msgType == MsgType.ForeignObjectDebug && x.iMsgElements.GetMsgElement(MsgDecodedEnum.Encoded_Value).DecodedVal == 1)) != null)
                    {
                        isStartFound["FOD/rf"] = true;
                    }
                    else
                    {
                        commonCheck.TestResult = TestResult.FAIL;
                        commonCheck.UpdateTestDesc("TPT didn't logged FOD/rf packet", -1);
                        return;
                    }
                    if (tempGrouping.Find(x => (x.msgType == MsgType.Specific_Request && x.iMsgElements.GetMsgElement(MsgDecodedEnum.Specific_Request_Value).DecodedVal == 2)) != null)
                    {
                        isStartFound["SRQ/rpr"] = true;
                    }
                    else
                    {
                        commonCheck.TestResult = TestResult.FAIL;
                        commonCheck.UpdateTestDesc("TPT didn't logged SRQ/rpr packet", -1);
                        return;
                    }
                }
            }
        }


        /// <summary>
        /// ConfigurationPhaseTX opens the power-transfer window, and the next Rx message must be
        /// Control_Error; AbortRequest closes the window. Inside it, Rx packets must be
        /// Control_Error, ReceivedStrengthResponse, CHO, PTx_Error_status, proprietary or ignored.
        /// The membership test runs before the opening check, so the opening ConfigurationPhaseTX
        /// is not tested against the list. The last message of each window is not examined.
        /// </summary>
        public static void CheckPtPhase(QITestResult commonCheck, TestCaseDetails mainTest, List<List<iMsg>> searchList)
        {
            List<MsgType> testPtPackets = new List<MsgType> { MsgType.Control_Error, MsgType.ReceivedStrengthResponse, MsgType.CHO, MsgType.PTx_Error_status };

            bool isPowerTransferStart = false;
            foreach (List<iMsg> item in searchList)
            {
                isPowerTransferStart = false;
                for (int i = 0; i < item.Count - 1; i++)
                {
                    if (item[i].msgCategory == MsgCategory.Rx_Message)
                    {
                        if (item[i].msgType == MsgType.AbortRequest)
                            isPowerTransferStart = false;

                        if (isPowerTransferStart)
                        {
                            if (!testPtPackets.Contains(item[i].msgType) && !CommonHelper.allPropMsgTypes.Contains(item[i].msgType) && !packetsTobeIgnored.Contains(item[i].msgType))
                            {
                                commonCheck.UpdateTestDesc($"Protocol Failed : TPT logged {item[i].msgType} in Power Transfer Phase", -1);
                                Map_TestResult_Timing(commonCheck, item[i].dStartTime, item[i].dStopTime);
                                commonCheck.TestResult = TestResult.FAIL;
                                return;
                            }
                        }

                        if (item[i].msgType == MsgType.ConfigurationPhaseTX)
                        {
                            isPowerTransferStart = true;
                            var nextQimesg = item.Find(x => x.dStartTime > item[i].dStartTime && x.msgCategory == MsgCategory.Rx_Message);

                            if (nextQimesg != null)
                                if (nextQimesg.msgType != MsgType.Control_Error)
                                {
                                    commonCheck.UpdateTestDesc($"Protocol Failed : TPT logged {nextQimesg.msgType} instead of Control error packet", -1);
                                    Map_TestResult_Timing(commonCheck, item[i].dStartTime, nextQimesg.dStopTime);
                                    commonCheck.TestResult = TestResult.FAIL;
                                    return;
                                }
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Checks the receiver's answers to data packets of msgType inside the phase group that
        /// GetMaxPhaseMsgs returns for Phase_BPP_PT. The packets may first be filtered by a decoded
        /// field, too few of them fails the test, and only the first expectedADTCount are kept. For
        /// each kept packet, the first DataStandRequest before the next boundary decides PASS or
        /// Warning. Packets of _addtionalPkt in that range also count as responses.
        /// </summary>
        public static void VerifyPowerReceiverResponse(QIvalidationhelper QiPktData, QITestResult itest1, MsgType msgType, MsgDecodedEnum msgToParamCheck = MsgDecodedEnum.Transaction_ID, int paramToValue = 0x0, bool isRandomValue = false, int expectedATN = 50, int expectedADTCount = 10, int minExpectedADTCount = 0, MsgType _addtionalPkt = 0, DSR_Response _Response = DSR_Response.ND)
        {
            try
            {
                StringBuilder stringBuilder = new StringBuilder();
                var phaseGrp = _qiHelper.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Phase_BPP_PT, MsgType.Power_Transmitter_Data_Not_Available, true);


                if (phaseGrp != null)
                {
                    List<QIMsg> allQIADTMsgs = phaseGrp.qIMsgs.FindAll(x => x.msgType == msgType);

                    // Transaction_ID means no filtering. Otherwise, with isRandomValue, packets
                    // are kept when their field lies in 0x10..0x1F inclusive and dropped when the
                    // field is missing; without it, the field must equal paramToValue exactly.
                    if (msgToParamCheck != MsgDecodedEnum.Transaction_ID)
                    {
                        List<QIMsg> filtQIADTMsgs = new List<QIMsg>();

                        for (int i = 0; i < allQIADTMsgs.Count; i++)
                        {
                            QIMsgElement checkParamVal = allQIADTMsgs[i].iMsgElements.Find(x => x.msgDecoded == msgToParamCheck);

                            if (isRandomValue)
                            {
                                int minValue = 0x10;
                                int maxValue = 0x1F;
                                if (checkParamVal != null && checkParamVal.ParamValue >= minValue && checkParamVal.ParamValue <= maxValue)
                                {
                                    filtQIADTMsgs.Add(allQIADTMsgs[i]);
                                }
                            }
                            else
                            {
                                if (checkParamVal?.ParamValue == paramToValue)
                                {
                                    filtQIADTMsgs.Add(allQIADTMsgs[i]);
                                }
                            }
                        }
                        allQIADTMsgs = filtQIADTMsgs;
                    }

                    int minCnt = expectedADTCount;

                    // Too few packets fails either way. With fewer than expectedATN
                    // InducedAttachTone messages in the whole capture the tester is blamed;
                    // otherwise the result is reported as inconclusive. Validation still continues
                    // on the packets that were found.
                    if (allQIADTMsgs.Count < minCnt)
                    {
                        List<QIMsg> allQIATNMsgs = QiPktData.qIMsgs.FindAll(x => x.msgType == MsgType.InducedAttachTone);

                        if (allQIATNMsgs.Count < expectedATN)
                        {
                            itest1.UpdateTestResult(TestResult.FAIL);
                            itest1.UpdateTestDesc($"Tester failed to send {expectedATN} ATN Response Patterns", -1);
                        }
                        else
                        {
                            itest1.UpdateTestResult(TestResult.FAIL);
                            itest1.UpdateTestDesc($"The test is inconclusive as the TPT has not transmitted {minCnt}" + " " + EnumHelper.GetEnumDescription(msgType, true) + " data packets");
                        }

                        if (allQIATNMsgs.Count > 0)
                            Map_TestResult_Index_Timing(itest1, allQIATNMsgs.First().GlobalPktIndex, allQIATNMsgs.First().dStartTime, allQIATNMsgs.Last().dStopTime);
                    }

                    // Only the first expectedADTCount packets are checked for responses, even when
                    // more were sent.
                    allQIADTMsgs = allQIADTMsgs.Take(expectedADTCount).ToList();

                    int cntDSR = 0, DSRResp = 0;
                    QIMsg dsrMsg = null;

                    for (int i = 0; i < allQIADTMsgs.Count; i++)
                    {

                        QIMsg currentQiMsg = allQIADTMsgs[i];
                        QIMsg nextADTQiMsg = allQIADTMsgs[i];

                        //Condition to check last admissible packet under validation for DSR/ND response
                        if (i < allQIADTMsgs.Count - 1)
                        {
                            nextADTQiMsg = allQIADTMsgs[i + 1];
                        }
                        else
                        {
                            // The last packet's search range runs to the final captured message.
                            nextADTQiMsg = QiPktData.qIMsgs.Last();
                        }

                        int tempIndex = QiPktData.qIMsgs.FindIndex(0, x => x.iMsgInd == currentQiMsg.iMsgInd);

                        // The range ends at the first InducedAttachTone that starts after this
                        // packet stops and before the next packet starts, or otherwise at the next
                        // packet. With packets at list positions 100 and 140 and a tone at 120,
                        // positions 101 to 119 are searched for a response.
                        QIMsg nextQiMsg = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.InducedAttachTone && x.dStartTime > allQIADTMsgs[i].dStopTime && x.dStartTime < nextADTQiMsg.dStartTime);
                        if (nextQiMsg == null)
                        {
                            nextQiMsg = nextADTQiMsg;
                        }

                        var tempIndex2 = QiPktData.qIMsgs.FindIndex(0, x => x.iMsgInd == nextQiMsg.iMsgInd);

                        // Only the first DataStandRequest in the range counts and it ends the
                        // search; an _addtionalPkt match counts as a PASS without ending the
                        // search, so several can be counted.
                        for (int j = tempIndex + 1; j < tempIndex2; j++)
                        {
                            var tempDSRMsg = QiPktData.qIMsgs[j];
                            if (tempDSRMsg.msgType == MsgType.DataStandRequest)
                            {
                                dsrMsg = tempDSRMsg;

                                bool tempBool = false;

                                tempBool = VerifyDSR_ND(tempDSRMsg, _Response, out DSRResp);


                                if (!tempBool)
                                {
                                    var dsrString = "";
                                    // Known DSR codes are named in the warning; any other value is
                                    // reported as DSR_100.
                                    switch (DSRResp)
                                    {
                                        case (int)DSR_Response.DSR_23:
                                        case (int)DSR_Response.DSR_33:
                                        case (int)DSR_Response.ND:
                                        case (int)DSR_Response.DSR_FF:
                                        case (int)DSR_Response.DSR_100:
                                            dsrString = ((DSR_Response)DSRResp).ToString();
                                            break;
                                        default:
                                            dsrString = DSR_Response.DSR_100.ToString();
                                            break;
                                    }
                                    itest1.UpdateTestResult(TestResult.Warning);
                                    itest1.UpdateTestDesc("UUT sent DSR/" + dsrString + " for the " + EnumHelper.GetEnumDescription(msgType, true) + " data packet at " + StaticHelpers.FormatTime(tempDSRMsg.dStartTime));
                                    Map_TestResult_Index_Timing(itest1, tempDSRMsg?.GlobalPktIndex ?? 0, tempDSRMsg?.dStartTime ?? 0, tempDSRMsg?.dStopTime ?? 0);
                                    cntDSR++;
                                }
                                else
                                {
                                    itest1.UpdateTestResult(TestResult.PASS);
                                    cntDSR++;
                                }
                                break;
                            }
                            else if (tempDSRMsg.msgType == _addtionalPkt)
                            {
                                itest1.UpdateTestResult(TestResult.PASS);
                                cntDSR++;
                            }
                        }

                    }

                    // With no response at all the test fails, pointing at the first packet. After
                    // a PASS, the description uses the last decoded DSR value and points at the
                    // last DataStandRequest seen.
                    if (cntDSR == 0)
                    {
                        itest1.UpdateTestResult(TestResult.FAIL);
                        itest1.UpdateTestDesc("UUT didn't transmit DSR packet for the " + EnumHelper.GetEnumDescription(allQIADTMsgs[0].msgType, true) + " data packet");
                        Map_TestResult_Timing(itest1, allQIADTMsgs[0].dStartTime, allQIADTMsgs[0].dStopTime);
                    }
                    else if (itest1.TestResult == TestResult.PASS)
                    {
                        var orExDsrPkt = _addtionalPkt != MsgType.Power_Transmitter_Data_Not_Available ? $"or {_addtionalPkt}" : "";
                        itest1.UpdateTestDesc($"UUT sent DSR/{(DSR_Response)DSRResp} {orExDsrPkt} for the {EnumHelper.GetEnumDescription(msgType, true)} data packet");
                        if (dsrMsg != null) Map_TestResult_Index_Timing(itest1, dsrMsg.GlobalPktIndex, dsrMsg.dStartTime, dsrMsg.dStopTime);
                    }
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.FAIL);
                    itest1.UpdateTestDesc("PRx failed to enter power transfer phase");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} {ex}");
            }
        }

        /// <summary>
        /// Returns true when the Encoded_Value field equals the expected response code, and DSRResp
        /// receives the decoded value. With no such field the comparison fails and reading
        /// ParamValue then throws; this is logged, leaving DSRResp at 0 and the result false.
        /// </summary>
        private static bool VerifyDSR_ND(QIMsg qimsg, DSR_Response _Response, out int DSRResp)
        {
            bool bRetVal = true;
            DSRResp = 0;
            try
            {
                QIMsgElement qiMsgElement = qimsg.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Encoded_Value);

                if (qiMsgElement?.ParamValue != (int)_Response)
                {
                    bRetVal = false;
                }
                DSRResp = qiMsgElement.ParamValue;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} {ex}");
            }
            return bRetVal;
        }


        /// <summary>
        /// Runs only when an assertion of type value 0x103A exists. Rows go to "&lt;short
        /// name&gt;_Estimated Transmitted Power Value.csv" under filepath\OfflineReferenceData, or
        /// under DirTempreport\ReferenceData when no path is given, and the folder is created if
        /// needed. An existing file is overwritten. Folder creation sits outside the try block, so
        /// its errors propagate.
        /// </summary>
        public static void WriteTransmitterDataToCsv(QIvalidationhelper QIval, ComplianceTestEnum complianceTest, string filepath = null)
        {
            if (QIval != null)
            {
                var isTasMsgExists = QIval.FWassersionMsgs.Find(x => (int)x.msgType == 0x103A);

                if (isTasMsgExists != null)
                {
                    string reportLocation = "";
                    if (filepath != null)
                    {
                        reportLocation = Path.Combine(filepath + @"\OfflineReferenceData");
                    }
                    else
                        reportLocation = Path.Combine(FWAppObj.FWHost.DirTempreport + @"\ReferenceData");

                    if (!Directory.Exists(reportLocation))
                    {
                        Directory.CreateDirectory(reportLocation);
                    }

                    var location = Path.Combine(reportLocation, EnumHelper.GetTestCaseShortNameFromEnum(complianceTest) + "_Estimated Transmitted Power Value.csv");

                    try
                    {
                        using (StreamWriter file = new StreamWriter(location))
                        {
                            file.WriteLine("RP,Estimated Transmitted Power Value,Loss");
                            string tempdata = "";
                            string tempRP = "";
                            // Each 0x103A assertion writes one row pairing its estimated value and
                            // loss with the Received_Power_Value of the most recent
                            // ReceivedStrengthResponse or type 0xFC31 message. For example, RP
                            // 5000 followed by an assertion of 4800 and 200 writes
                            // "5000,4800,200". The RP column is empty before the first such
                            // message.
                            foreach (var item in QIval.allmgs)
                            {
                                if (item.msgType == MsgType.ReceivedStrengthResponse || (int)item.msgType == 0xFC31)
                                {
                                    tempRP = ((QIMsg)item).iMsgElements.GetMsgElement(MsgDecodedEnum.Received_Power_Value).DecodedVal.ToString();
                                }
                                else if ((int)item.msgType == 0x103A)
                                {
                                    tempdata = "";
                                    tempdata = ($"{((AssersionMsg)item).EstimatedPowerTxVal},{((AssersionMsg)item).EstimatedPowerTxLoss}");
                                    file.WriteLine(tempRP + "," + tempdata);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, @"QiTestEngine_V133 -> Estimated Transmitted Power Value Generation" + ex);
                    }
                }
            }
        }

        /// <summary>
        /// Takes the response delay from the last candidate. Candidates are Power_Control_Hold_off
        /// messages and, in modes V_2_1, V_2_2 and V_2_3_0, Specific_Request messages with an
        /// Encoded_Response_Variable whose response by transaction ID is NewRequestedPower. These
        /// requests are appended after the hold-offs, so a qualifying request wins over any
        /// hold-off by list position, not by time. The delay is that message's
        /// Encoded_Response_Variable; with no candidate it is 5 ms. If an exception hits first, the
        /// input value is returned.
        /// </summary>
        public static double MeasureTdelay(QITestResult subTest, List<iMsg> askList, List<QIMsg> allMsgList, double tdelay, List<Measurement> measurementObj = null)
        {
            List<iMsg> storeSRRIndexes;

            try
            {
                storeSRRIndexes = askList.FindAll(x => x.msgType == MsgType.Power_Control_Hold_off);

                if (QIHelper.QIAppmodeTPT == QIAppMode.V_2_1 || QIHelper.QIAppmodeTPT == QIAppMode.V_2_2 || QIHelper.QIAppmodeTPT == QIAppMode.V_2_3_0)
                {
                    var checkSrrIndexes = askList.FindAll(x => x.msgType == MsgType.Specific_Request);

                    if (checkSrrIndexes != null && checkSrrIndexes.Count > 0)
                    {
                        foreach (var item in checkSrrIndexes)
                        {
                            var tempCheckSrrRRQVal = ((QIMsg)item).iMsgElements.Find(x => x.msgDecoded.Equals(MsgDecodedEnum.Encoded_Response_Variable));
                            if (tempCheckSrrRRQVal != null)
                            {
                                var _srr_newRRQ_check = _qiHelper.objhelper.GetQImessageResponse(allMsgList, (QIMsg)item, MsgDecodedEnum.Transaction_ID);
                                if (_srr_newRRQ_check != null && _srr_newRRQ_check.msgType == MsgType.NewRequestedPower)
                                {
                                    storeSRRIndexes.Add(item);
                                }
                            }
                        }
                    }
                }

                double tempStoreIndex = 0;

                // With a candidate, the result is mapped to that message and the measured delay is
                // reported with up to three decimals.
                if (storeSRRIndexes.Count > 0)
                {
                    var tempPCHindvalue = storeSRRIndexes.Last();
                    if (tempPCHindvalue != null)
                    {
                        tempStoreIndex = tempPCHindvalue.dStartTime;
                        tdelay = ((QIMsg)tempPCHindvalue).iMsgElements.GetMsgElement(MsgDecodedEnum.Encoded_Response_Variable).DecodedVal;
                    }
                    _qiHelper.objhelper.UpdateTestResultswithMapping(subTest, (QIMsg)tempPCHindvalue, $"Measured tdelay is {tdelay.ToString("0.###")}ms");

                }
                else
                {
                    tdelay = 5;

                    subTest.UpdateTestDesc($"PCH packet is not logged, Tdelay set to 5ms");
                }

                subTest.UpdateTestResult(TestResult.PASS);
                // The measurement stamp uses the candidate's start time, or the test start when
                // the 5 ms default was used, and records the delay in milliseconds.
                measurementObj?.Add(UpdateMeasurementObj(MeasurementType_TPT.Measured_PCH_Duration, tempStoreIndex, tdelay, Measurement_Unit.Second, Measurement_Unit_Prefix.Milli));
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} {ex}");
            }

            return tdelay;
        }

        /// <summary>
        /// Collects the sub-conditions of a multi-condition test: cases whose enum name contains
        /// testGrp, or, under MPP certification, those whose test-group enum equals it and whose
        /// coil position matches coilPosition. Each case's sub-condition number sets one bit in the
        /// mask, so sub-conditions 0 and 3 give 0b1001 = 9, and the shared test case is relabelled
        /// MPP_Category. A repeated sub-condition number makes Add throw; the error is logged,
        /// MPP_Helper keeps its old values and the partial dictionary is returned.
        /// </summary>
        public static Dictionary<int, TestCaseDetails> UpdateSubTestIdIfMultiCondition(TestCaseDetails testObj, string testGrp,string coilPosition = "")
        {
            Dictionary<int, TestCaseDetails> subTestList = new Dictionary<int, TestCaseDetails>();
            try
            {
                int tempSubId = 0, _count = 0;
                List<TestCaseDetails> tempHelper = CommonHelper.sortedTestcasesWrtCoil.FindAll(x => x.TestCaseEnum.ToString().Contains(testGrp));

                if (StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT, DutProfile.NONE, QIAppMode.QI_HW130_MPP_Supporting_BPP, CoilType.DLC, CoilType.DLC))
                {
                    tempHelper = CommonHelper.sortedTestcasesWrtCoil.FindAll(x => x.TestCaseEnum.GetTestGroupEnum().Equals(testGrp));
                }

                foreach (TestCaseDetails tempTestObj in tempHelper)
                {
                    //Case for Cat-9 MPP
                    if (StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT, DutProfile.NONE, QIAppMode.QI_HW130_MPP_Supporting_BPP, CoilType.DLC, CoilType.DLC))
                    {
                        string strPosition = CommonHelper.GetPositionInfo_MPP(tempTestObj.TestCaseEnum);
                        if (coilPosition != strPosition)
                            continue;
                    }

                    int subTempId = MPP_Helper.GetSubCondForTestEnum(tempTestObj.TestCaseEnum);
                    tempSubId |= 1 << subTempId;
                    tempTestObj.TestGroup = TestGroup.MPP_Category;
                    subTestList.Add(subTempId, tempTestObj);
                    _count++;
                }
                tempHelper.Remove(testObj);
                MPP_Helper.noOfTestCaseSel = _count;
                MPP_Helper.subTestId = tempSubId;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, @"QiTestEngine -> updateSubTestIdIfMultiCondition()" + ex);
            }
            return subTestList;
        }

        /// <summary>
        /// Runs the test's own validation, then folds the result of every selected sub-test into
        /// the overall result; the TCExecutionAbstract overload below does the same.
        /// </summary>
        public static void ValidateTestCase(TestCaseDetails testObj, iTestCase testCase)
        {
            try
            {
                testCase.ValidateTest();
                for (int i = 0; i < testObj.TestResultObject.TestList.Count; i++)
                {
                    if (testObj.TestResultObject.TestList[i].m_IsSelected)
                        testObj.TestResultObject.UpdateTestResult(testObj.TestResultObject.TestList[i].TestResult);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, @"QiTestEngine -> ValidateTestCase()" + ex);
            }
        }

        public static void ValidateTestCase(TestCaseDetails testObj, TCExecutionAbstract testCase)
        {
            try
            {
                testCase.ValidateTest();

                for (int i = 0; i < testObj.TestResultObject.TestList.Count; i++)
                {
                    if (testObj.TestResultObject.TestList[i].m_IsSelected)
                        testObj.TestResultObject.UpdateTestResult(testObj.TestResultObject.TestList[i].TestResult);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, @"QiTestEngine -> ValidateTestCase()" + ex);
            }
        }

        /// <summary>
        /// Trims the helper to its test window: messages outside [TestStartAssertion.iMsgInd,
        /// TestStopInd] are dropped from all three lists and the phases are rebuilt. For example,
        /// start 120 and stop 900 keep indexes 120 to 900. A stop index of -1 means the window is
        /// not known, so nothing is trimmed. The log line is written whenever the list is
        /// non-empty.
        /// </summary>
        public static void UpdateQiValidationHelper(List<QIvalidationhelper> qIvalidationhelpers)
        {
            try
            {
                //Update QIvalidation helper only if its not null and count is greater than 0
                if (qIvalidationhelpers != null && qIvalidationhelpers.Count > 0)
                {
                    // Only index 0 is examined; any further helpers in the list are left
                    // untouched.
                    if (qIvalidationhelpers[0].tcParams != null)
                    {
                        if (qIvalidationhelpers[0].tcParams.TestStartAssertion != null && qIvalidationhelpers[0].tcParams.TestStopInd != -1)
                        {
                            int StartIndex = qIvalidationhelpers[0].tcParams.TestStartAssertion.iMsgInd;
                            int StopIndex = qIvalidationhelpers[0].tcParams.TestStopInd;

                            qIvalidationhelpers[0].allmgs = qIvalidationhelpers[0].allmgs.FindAll(x => x.iMsgInd >= StartIndex && x.iMsgInd <= StopIndex);
                            qIvalidationhelpers[0].qIMsgs = qIvalidationhelpers[0].qIMsgs.FindAll(x => x.iMsgInd >= StartIndex && x.iMsgInd <= StopIndex);
                            qIvalidationhelpers[0].FWassersionMsgs = qIvalidationhelpers[0].FWassersionMsgs.FindAll(x => x.iMsgInd >= StartIndex && x.iMsgInd <= StopIndex);

                            // The phase counter is not reset here, so group indexes continue from
                            // earlier calls.
                            qIvalidationhelpers[0].QIPhaseControl = updatePhasestoList(qIvalidationhelpers[0].allmgs);

                            // For BPP/EPP certification the window is narrowed again to the last
                            // ping attempt.
                            if (StaticHelpers.VerifyBPPEPPCertification(QIHelper._dutProfileTPT, QIAppMode.QI_HW130_MPP_Supporting_BPP, DutProfile.NONE, QIAppMode.QI_HW130_MPP_Supporting_BPP))
                            {
                                UpdateLastPingMessages(qIvalidationhelpers);
                            }
                        }
                    }
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Packets Range: {qIvalidationhelpers[0]}");

                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, @"QiTestEngine -> UpdateQiValidationHelper()" + ex);
            }
        }

        /// <summary>
        /// Keeps messages from the last Power_Control_Hold_off assertion through the final message.
        /// Messages of type value 0x0FEA are kept in allmgs and FWassersionMsgs wherever they fall,
        /// but not in qIMsgs. Without such an assertion nothing changes; an empty allmgs makes Last
        /// throw, which is logged.
        /// </summary>
        public static void UpdateLastPingMessages(List<QIvalidationhelper> qIvalidationhelpers)
        {
            try
            {
                //Update QIvalidation helper only if its not null and count is greater than 0
                if (qIvalidationhelpers[0].tcParams != null)
                {
                    if (qIvalidationhelpers[0].tcParams.TestStartAssertion != null && qIvalidationhelpers[0].tcParams.TestStopInd != -1)
                    {
                        QIvalidationhelper item = qIvalidationhelpers[0];
                        int StartIndex = -1;
                        int StopIndex = item.allmgs.Last().iMsgInd;

                        AssersionMsg tempAssert = item.FWassersionMsgs.FindLast(x => x.msgType == MsgType.Power_Control_Hold_off);

                        if (tempAssert != null)
                        {
                            StartIndex = tempAssert.iMsgInd;
                            item.allmgs = item.allmgs.FindAll(x => (int)x.msgType == 0x0FEA || (x.iMsgInd >= StartIndex && x.iMsgInd <= StopIndex));
                            item.qIMsgs = item.qIMsgs.FindAll(x => x.iMsgInd >= StartIndex && x.iMsgInd <= StopIndex);
                            item.FWassersionMsgs = item.FWassersionMsgs.FindAll(x => (int)x.msgType == 0x0FEA || (x.iMsgInd >= StartIndex && x.iMsgInd <= StopIndex));
                            item.QIPhaseControl = updatePhasestoList(item.allmgs);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }


        /// <summary>
        /// True only when the helper has a start assertion and a known stop index; otherwise the
        /// problem is logged and the test's execution status is set to Fail.
        /// </summary>
        public static bool IsTestParamsUpdated(TestCaseDetails defaultChk, QIvalidationhelper qIvalidationhelpers)
        {
            bool vBool = qIvalidationhelpers != null && qIvalidationhelpers.tcParams?.TestStartAssertion != null && qIvalidationhelpers.tcParams.TestStopInd != -1;
            if (!vBool)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, "GROUPING ISSUE: Could not capture complete message, verify the setup and rerun");
                defaultChk.TestExecutionStatus = TestRunningStatus.Fail;
            }
            return vBool;
        }

       

        /// <summary>
        /// Chooses the MPP or the BPP/EPP table by certification and returns the supported
        /// profiles, the license picked and whether that license is valid. When no branch matches,
        /// the list stays empty, the license stays All and the flag stays false.
        /// </summary>
        public static (List<SupportedPowerProfile> supportedProfiles, bool isLicenseEnabled,C3_hardwareLicense license)
            GetSupportedProfileAndLicense_TPT()
        {
          var powerprofile = new List<SupportedPowerProfile>();

            bool isLicenseEnabled = false;


            C3_hardwareLicense license = C3_hardwareLicense.All;

            if (StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT,
                    QIHelper.QIAppmodeTPT, DutProfile.NONE, QIAppMode.QI_HW130_MPP_Supporting_BPP,
                    CoilType.DLC, CoilType.DLC))
            {
                isLicenseEnabled = SupportedProfileAndLicenseMPP(powerprofile, isLicenseEnabled, out license);
            }
            else
            {
                isLicenseEnabled = SupportedProfileAndLicenseBPPEPP(powerprofile, isLicenseEnabled, out license);
            }

            return (powerprofile, isLicenseEnabled, license);
        }

        /// <summary>
        /// Each certification branch picks a license and a profile list by DUT profile, then
        /// recomputes isLicenseEnabled from that license, overriding any value set inside the
        /// switch. A DUT profile the switch does not list keeps the license All and adds no
        /// profiles, so the validity of All decides. For MPP under V_2_0_1, and for MPP, WAX and
        /// WAA under V_2_1, the higher license is tried first; if neither is valid, no profile is
        /// added.
        /// </summary>
        private static bool SupportedProfileAndLicenseBPPEPP(List<SupportedPowerProfile> supportedProfiles, bool isLicenseEnabled,out C3_hardwareLicense license)
        {
            license = C3_hardwareLicense.All;

            if (StaticHelpers.VerifyBPPEPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT, DutProfile.NONE, QIAppMode.V_1_3_3))
            {
                switch (QIHelper._dutProfileTPT)
                {
                    case DutProfile.BPP:
                        license = C3_hardwareLicense.WirelessAccessory;
                        supportedProfiles.Add(SupportedPowerProfile.WAU);
                        supportedProfiles.Add(SupportedPowerProfile.BPP_5W);
                        break;
                    case DutProfile.EPP:
                        license = C3_hardwareLicense.WirelessAccessory1;
                        supportedProfiles.Add(SupportedPowerProfile.WAO);
                        supportedProfiles.Add(SupportedPowerProfile.BPP_5W);
                        break;
                }

                isLicenseEnabled = AppController.IsLicenseValid(license);
            }

            else if (StaticHelpers.VerifyBPPEPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT, DutProfile.NONE, QIAppMode.V_2_0_1))
            {
                switch (QIHelper._dutProfileTPT)
                {
                    case DutProfile.BPP:
                        license = C3_hardwareLicense.WirelessAccessoryEPP;
                        supportedProfiles.Add(SupportedPowerProfile.WAU);
                        supportedProfiles.Add(SupportedPowerProfile.BPP_5W);
                        supportedProfiles.Add(SupportedPowerProfile.EPP_15W);
                        break;
                    case DutProfile.EPP:
                        license = C3_hardwareLicense.WirelessAccessoryEPP1;
                        supportedProfiles.Add(SupportedPowerProfile.BPP_5W);
                        supportedProfiles.Add(SupportedPowerProfile.EPP_30W);
                        supportedProfiles.Add(SupportedPowerProfile.EPP_15W);
                        break;
                    case DutProfile.MPP:
                        if (AppController.IsLicenseValid(C3_hardwareLicense.WirelessAccessoryEPP1))
                        {
                            isLicenseEnabled = true;
                            license = C3_hardwareLicense.WirelessAccessoryEPP1;
                            supportedProfiles.Add(SupportedPowerProfile.EPP_15W);
                            supportedProfiles.Add(SupportedPowerProfile.EPP_30W);
                        }
                        else if (AppController.IsLicenseValid(C3_hardwareLicense.WirelessAccessoryEPP))
                        {
                            isLicenseEnabled = true;
                            license = C3_hardwareLicense.WirelessAccessoryEPP;
                            supportedProfiles.Add(SupportedPowerProfile.EPP_15W);
                        }
                        break;
                }
                isLicenseEnabled = AppController.IsLicenseValid(license);
            }

            else if (StaticHelpers.VerifyBPPEPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT, DutProfile.NONE, QIAppMode.V_2_1))
            {
                switch (QIHelper._dutProfileTPT)
                {
                    case DutProfile.BPP:
                        license = C3_hardwareLicense.WirelessAccessoryEPP;
                        supportedProfiles.Add(SupportedPowerProfile.WAU);
                        supportedProfiles.Add(SupportedPowerProfile.BPP_5W);
                        supportedProfiles.Add(SupportedPowerProfile.EPP_7_5W);
                        supportedProfiles.Add(SupportedPowerProfile.EPP_15W_1_9);
                        break;
                    case DutProfile.EPP:
                        license = C3_hardwareLicense.WirelessAccessoryEPP1_9_B;
                        supportedProfiles.Add(SupportedPowerProfile.WAO);
                        supportedProfiles.Add(SupportedPowerProfile.BPP_5W);
                        supportedProfiles.Add(SupportedPowerProfile.EPP_30W);
                        supportedProfiles.Add(SupportedPowerProfile.EPP_45W);
                        supportedProfiles.Add(SupportedPowerProfile.EPP_7_5W);
                        supportedProfiles.Add(SupportedPowerProfile.EPP_15W_1_9);
                        supportedProfiles.Add(SupportedPowerProfile.EPP_60W);
                        break;
                    case DutProfile.MPP:
                        if (AppController.IsLicenseValid(C3_hardwareLicense.WirelessAccessoryEPP1_9_B))
                        {
                            isLicenseEnabled = true;
                            license = C3_hardwareLicense.WirelessAccessoryEPP1_9_B;
                            supportedProfiles.Add(SupportedPowerProfile.EPP_7_5W);
                            supportedProfiles.Add(SupportedPowerProfile.EPP_45W);
                            supportedProfiles.Add(SupportedPowerProfile.EPP_30W);
                            supportedProfiles.Add(SupportedPowerProfile.EPP_15W_1_9);
                            supportedProfiles.Add(SupportedPowerProfile.EPP_60W);
                        }
                        else if (AppController.IsLicenseValid(C3_hardwareLicense.WirelessAccessoryEPP))
                        {
                            isLicenseEnabled = true;
                            license = C3_hardwareLicense.WirelessAccessoryEPP;
                            supportedProfiles.Add(SupportedPowerProfile.EPP_7_5W);
                            supportedProfiles.Add(SupportedPowerProfile.EPP_15W_1_9);
                        }
                        break;
                    case DutProfile.WAX:
                        if (AppController.IsLicenseValid(C3_hardwareLicense.WirelessAccessoryEPP1_9_B))
                        {
                            isLicenseEnabled = true;
                            license = C3_hardwareLicense.WirelessAccessoryEPP1_9_B;
                            supportedProfiles.Add(SupportedPowerProfile.EPP_7_5W);
                            supportedProfiles.Add(SupportedPowerProfile.EPP_45W);
                            supportedProfiles.Add(SupportedPowerProfile.EPP_15W_1_9);
                            supportedProfiles.Add(SupportedPowerProfile.EPP_60W);
                        }
                        else if (AppController.IsLicenseValid(C3_hardwareLicense.WirelessAccessoryEPP))
                        {
                            isLicenseEnabled = true;
                            license = C3_hardwareLicense.WirelessAccessoryEPP;
                            supportedProfiles.Add(SupportedPowerProfile.EPP_7_5W);
                            supportedProfiles.Add(SupportedPowerProfile.EPP_15W_1_9);
                        }
                        break;
                    case DutProfile.WAA:
                        if (AppController.IsLicenseValid(C3_hardwareLicense.WirelessAccessoryEPP1_9_B))
                        {
                            isLicenseEnabled = true;
                            license = C3_hardwareLicense.WirelessAccessoryEPP1_9_B;
                            supportedProfiles.Add(SupportedPowerProfile.EPP_7_5W);
                            supportedProfiles.Add(SupportedPowerProfile.EPP_60W);
                        }
                        else if (AppController.IsLicenseValid(C3_hardwareLicense.WirelessAccessoryEPP))
                        {
                            isLicenseEnabled = true;
                            license = C3_hardwareLicense.WirelessAccessoryEPP;
                            supportedProfiles.Add(SupportedPowerProfile.EPP_7_5W);
                        }
                        break;
                }
                isLicenseEnabled = AppController.IsLicenseValid(license);
            }
            else if (StaticHelpers.VerifyBPPEPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT, DutProfile.NONE, QIAppMode.V_2_2))
            {
                // Both licenses are checked up front. For MPP, WAV, WAW, WAX and WAA the low-power
                // MSC profiles are added whatever the license, and the higher ones only with the
                // 25W_Under license. For example, WAX with only 15W_Under valid gets license
                // 15W_Under and profiles EPP_7_5W_MSC and EPP_15W_MSC.
                var IsEpp_18_Licensed = AppController.IsLicenseValid(C3_hardwareLicense.WirelessAccessoryEPP1_msc_15W_Under);
                var IsEpp_19_Licensed = AppController.IsLicenseValid(C3_hardwareLicense.WirelessAccessoryEPP1_msc_25W_Under);

                switch (QIHelper._dutProfileTPT)
                {
                    case DutProfile.BPP:
                        isLicenseEnabled = IsEpp_18_Licensed;
                        license = C3_hardwareLicense.WirelessAccessoryEPP1_msc_15W_Under;
                        supportedProfiles.Add(SupportedPowerProfile.WAU);
                        supportedProfiles.Add(SupportedPowerProfile.BPP_5W);
                        supportedProfiles.Add(SupportedPowerProfile.EPP_7_5W_MSC);
                        supportedProfiles.Add(SupportedPowerProfile.EPP_15W_MSC);
                        break;
                    case DutProfile.EPP:
                        isLicenseEnabled = IsEpp_19_Licensed;
                        license = C3_hardwareLicense.WirelessAccessoryEPP1_msc_25W_Under;
                        supportedProfiles.Add(SupportedPowerProfile.WAO);
                        supportedProfiles.Add(SupportedPowerProfile.BPP_5W);
                        supportedProfiles.Add(SupportedPowerProfile.EPP_30W_MSC);
                        supportedProfiles.Add(SupportedPowerProfile.EPP_45W_MSC);
                        supportedProfiles.Add(SupportedPowerProfile.EPP_7_5W_MSC);
                        supportedProfiles.Add(SupportedPowerProfile.EPP_15W_MSC);
                        supportedProfiles.Add(SupportedPowerProfile.EPP_60W_MSC);
                        break;
                    case DutProfile.MPP:
                    case DutProfile.WAV:
                    case DutProfile.WAW:
                        if (IsEpp_19_Licensed)
                        {
                            license = C3_hardwareLicense.WirelessAccessoryEPP1_msc_25W_Under;
                            supportedProfiles.Add(SupportedPowerProfile.EPP_30W_MSC);
                            supportedProfiles.Add(SupportedPowerProfile.EPP_45W_MSC);
                            supportedProfiles.Add(SupportedPowerProfile.EPP_60W_MSC);
                        }
                        else if (IsEpp_18_Licensed)
                            license = C3_hardwareLicense.WirelessAccessoryEPP1_msc_15W_Under;
                        supportedProfiles.Add(SupportedPowerProfile.EPP_7_5W_MSC);
                        supportedProfiles.Add(SupportedPowerProfile.EPP_15W_MSC);
                        break;
                    case DutProfile.WAX:
                        if (IsEpp_19_Licensed)
                        {
                            license = C3_hardwareLicense.WirelessAccessoryEPP1_msc_25W_Under;
                            supportedProfiles.Add(SupportedPowerProfile.EPP_45W_MSC);
                            supportedProfiles.Add(SupportedPowerProfile.EPP_60W_MSC);
                        }
                        else if (IsEpp_18_Licensed)
                            license = C3_hardwareLicense.WirelessAccessoryEPP1_msc_15W_Under;
                        supportedProfiles.Add(SupportedPowerProfile.EPP_7_5W_MSC);
                        supportedProfiles.Add(SupportedPowerProfile.EPP_15W_MSC);
                        break;
                    case DutProfile.WAA:
                        if (IsEpp_19_Licensed)
                        {
                            license = C3_hardwareLicense.WirelessAccessoryEPP1_msc_25W_Under;
                            supportedProfiles.Add(SupportedPowerProfile.EPP_60W_MSC);
                        }
                        else if (IsEpp_18_Licensed)
                            license = C3_hardwareLicense.WirelessAccessoryEPP1_msc_15W_Under;
                        supportedProfiles.Add(SupportedPowerProfile.EPP_7_5W_MSC);
                        break;
                }

                isLicenseEnabled = AppController.IsLicenseValid(license);
            }
            else if (StaticHelpers.VerifyBPPEPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT, DutProfile.NONE, QIAppMode.V_2_3_0))
            {
                // Follows the same pattern as the V_2_2 branch with its own license pair; this
                // branch has no MPP case, so an MPP profile keeps license All.
                var IsAirfuel_18_Licensed = AppController.IsLicenseValid(C3_hardwareLicense.WireeAccessoryAirfuelAccessoryEPP1);
                var IsAirfuel_19_Licensed = AppController.IsLicenseValid(C3_hardwareLicense.WirelessAccessoryAirfuelAccessoryEPP1_9_A);
                switch (QIHelper._dutProfileTPT)
                {
                    case DutProfile.BPP:
                        isLicenseEnabled = IsAirfuel_18_Licensed;
                        license = C3_hardwareLicense.WireeAccessoryAirfuelAccessoryEPP1;
                        supportedProfiles.Add(SupportedPowerProfile.WAU);
                        supportedProfiles.Add(SupportedPowerProfile.BPP_5W);
                        supportedProfiles.Add(SupportedPowerProfile.EPP_7_5W_AirFuel);
                        supportedProfiles.Add(SupportedPowerProfile.EPP_15W_AirFuel);
                        break;
                    case DutProfile.EPP:
                        isLicenseEnabled = IsAirfuel_19_Licensed;
                        license = C3_hardwareLicense.WirelessAccessoryAirfuelAccessoryEPP1_9_A;
                        supportedProfiles.Add(SupportedPowerProfile.WAO);
                        supportedProfiles.Add(SupportedPowerProfile.BPP_5W);
                        supportedProfiles.Add(SupportedPowerProfile.EPP_30W_AirFuel);
                        supportedProfiles.Add(SupportedPowerProfile.EPP_45W_AirFuel);
                        supportedProfiles.Add(SupportedPowerProfile.EPP_7_5W_AirFuel);
                        supportedProfiles.Add(SupportedPowerProfile.EPP_15W_AirFuel);
                        supportedProfiles.Add(SupportedPowerProfile.EPP_60W_AirFuel);
                        break;
                    case DutProfile.WAV:
                    case DutProfile.WAW:
                        if (IsAirfuel_19_Licensed)
                        {
                            license = C3_hardwareLicense.WirelessAccessoryAirfuelAccessoryEPP1_9_A;
                            supportedProfiles.Add(SupportedPowerProfile.EPP_30W_AirFuel);
                            supportedProfiles.Add(SupportedPowerProfile.EPP_45W_AirFuel);
                            supportedProfiles.Add(SupportedPowerProfile.EPP_60W_AirFuel);
                        }
                        else if (IsAirfuel_18_Licensed)
                            license = C3_hardwareLicense.WireeAccessoryAirfuelAccessoryEPP1;
                        supportedProfiles.Add(SupportedPowerProfile.EPP_7_5W_AirFuel);
                        supportedProfiles.Add(SupportedPowerProfile.EPP_15W_AirFuel);
                        break;
                    case DutProfile.WAX:
                        if (IsAirfuel_19_Licensed)
                        {
                            license = C3_hardwareLicense.WirelessAccessoryAirfuelAccessoryEPP1_9_A;
                            supportedProfiles.Add(SupportedPowerProfile.EPP_45W_AirFuel);
                            supportedProfiles.Add(SupportedPowerProfile.EPP_60W_AirFuel);
                        }
                        else if (IsAirfuel_18_Licensed)
                            license = C3_hardwareLicense.WireeAccessoryAirfuelAccessoryEPP1;
                        supportedProfiles.Add(SupportedPowerProfile.EPP_7_5W_AirFuel);
                        supportedProfiles.Add(SupportedPowerProfile.EPP_15W_AirFuel);
                        break;
                    case DutProfile.WAA:
                        if (IsAirfuel_19_Licensed)
                        {
                            license = C3_hardwareLicense.WirelessAccessoryAirfuelAccessoryEPP1_9_A;
                            supportedProfiles.Add(SupportedPowerProfile.EPP_60W_AirFuel);
                        }
                        else if (IsAirfuel_18_Licensed)
                            license = C3_hardwareLicense.WireeAccessoryAirfuelAccessoryEPP1;
                        supportedProfiles.Add(SupportedPowerProfile.EPP_7_5W_AirFuel);
                        break;
                }

                isLicenseEnabled = AppController.IsLicenseValid(license);
            }

            return isLicenseEnabled;
        }

        /// <summary>
        /// The first matching MPP certification wins. Primary 15W adds MPP_15W for any DUT profile,
        /// while the other three branches choose by DUT profile. A profile with no case, such as
        /// MPP under Secondary 25W, keeps license All and adds nothing. Each branch ends by taking
        /// validity from the chosen license.
        /// </summary>
        private static bool SupportedProfileAndLicenseMPP(List<SupportedPowerProfile> supportedProfiles, bool isLicenseEnabled, out C3_hardwareLicense license)
        {
            license = C3_hardwareLicense.All;

            if (StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT,
                QIHelper.QIAppmodeTPT, DutProfile.NONE, QIAppMode.QI_HW130_Primary_MPP_15W,
                CoilType.DLC, CoilType.DLC))
            {
                license = C3_hardwareLicense.WirelessAccessoryMPP_Primary_15W;

                supportedProfiles.Add(SupportedPowerProfile.MPP_15W);

                isLicenseEnabled = AppController.IsLicenseValid(license);

            }
            else if (StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT,
                 QIHelper.QIAppmodeTPT, DutProfile.NONE, QIAppMode.QI_HW130_Primary_MPP_25W,
                  CoilType.DLC, CoilType.DLC))
            {


                switch (QIHelper._dutProfileTPT)
                {
                    case DutProfile.MPP:
                        license = C3_hardwareLicense.WirelessAccessoryMPP_Primary_25W_EPP;
                        supportedProfiles.Add(SupportedPowerProfile.MPP_15W);
                        supportedProfiles.Add(SupportedPowerProfile.MPP_25W);
                        supportedProfiles.Add(SupportedPowerProfile.MPP_25W_9_2_3_1);
                        break;
                    case DutProfile.WAA:
                        license = C3_hardwareLicense.WirelessAccessoryMPP_Primary_25W;
                        supportedProfiles.Add(SupportedPowerProfile.MPP_25W_9_2_3_1);
                        break;
                    case DutProfile.WAX:
                        license = C3_hardwareLicense.WirelessAccessoryMPP_Primary_25W;
                        supportedProfiles.Add(SupportedPowerProfile.MPP_15W_MPP);
                        supportedProfiles.Add(SupportedPowerProfile.MPP_25W);
                        supportedProfiles.Add(SupportedPowerProfile.MPP_25W_9_2_3_1);
                        break;
                }

                isLicenseEnabled = AppController.IsLicenseValid(license);
            }
            else if (StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT,
                QIHelper.QIAppmodeTPT, DutProfile.NONE, QIAppMode.QI_HW130_Secondary_MPP_15W,
                CoilType.DLC, CoilType.DLC))
            {
                switch (QIHelper._dutProfileTPT)
                {
                    case DutProfile.MPP:
                        license = C3_hardwareLicense.WirelessAccessoryMPP_EPP;
                        supportedProfiles.Add(SupportedPowerProfile.MPP_8_3EC0_0);
                        supportedProfiles.Add(SupportedPowerProfile.MPP_8_3EC1_300);
                        supportedProfiles.Add(SupportedPowerProfile.MPP_8_3EC0_5F0);
                        break;
                    case DutProfile.WAV:
                        license = C3_hardwareLicense.WirelessAccessoryMPP_EPP;
                        supportedProfiles.Add(SupportedPowerProfile.MPP_15W_NonPWR);
                        supportedProfiles.Add(SupportedPowerProfile.MPP_15W_PWR);
                        supportedProfiles.Add(SupportedPowerProfile.MPP_8_3EB_0);
                        supportedProfiles.Add(SupportedPowerProfile.MPP_8_E8_9F);
                        supportedProfiles.Add(SupportedPowerProfile.MPP_8_3EC0_0);
                        supportedProfiles.Add(SupportedPowerProfile.MPP_8_3EC1_300);
                        supportedProfiles.Add(SupportedPowerProfile.MPP_8_3EC0_5F0);
                        break;
                    case DutProfile.WAW:
                        license = C3_hardwareLicense.WirelessAccessoryMPP_Secondary_15W;
                        supportedProfiles.Add(SupportedPowerProfile.MPP_15W_PWR);
                        supportedProfiles.Add(SupportedPowerProfile.MPP_8_3EB_0);
                        supportedProfiles.Add(SupportedPowerProfile.MPP_8_E8_9F);
                        supportedProfiles.Add(SupportedPowerProfile.MPP_8_3E5A_0);
                        supportedProfiles.Add(SupportedPowerProfile.MPP_8_3EC1_0);
                        supportedProfiles.Add(SupportedPowerProfile.MPP_8_3EC0_0);
                        supportedProfiles.Add(SupportedPowerProfile.MPP_8_3EC1_300);
                        supportedProfiles.Add(SupportedPowerProfile.MPP_8_3EC0_5F0);
                        break;
                    case DutProfile.WAX:
                        license = C3_hardwareLicense.WirelessAccessoryMPP_EPP1;
                        supportedProfiles.Add(SupportedPowerProfile.MPP_15W_MPP);
                        supportedProfiles.Add(SupportedPowerProfile.MPP_8_3EB_0);
                        supportedProfiles.Add(SupportedPowerProfile.MPP_8_E8_9F);
                        supportedProfiles.Add(SupportedPowerProfile.MPP_8_3E5A_0);
                        supportedProfiles.Add(SupportedPowerProfile.MPP_8_3EC1_300);
                        supportedProfiles.Add(SupportedPowerProfile.MPP_8_3EC0_5F0);
                        break;
                    case DutProfile.WAA:
                        license = C3_hardwareLicense.WirelessAccessoryMPP_EPP1;
                        supportedProfiles.Add(SupportedPowerProfile.MPP_8_E8_9F);
                        supportedProfiles.Add(SupportedPowerProfile.MPP_8_3E5A_0);
                        supportedProfiles.Add(SupportedPowerProfile.MPP_8_3EC0_5F0);
                        break;
                }

                isLicenseEnabled = AppController.IsLicenseValid(license);

            }
            else if (StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT,
                 QIHelper.QIAppmodeTPT, DutProfile.NONE, QIAppMode.QI_HW130_Secondary_MPP_25W,
                  CoilType.DLC, CoilType.DLC))
            {
                switch (QIHelper._dutProfileTPT)
                {
                    case DutProfile.WAV:
                        license = C3_hardwareLicense.WirelessAccessoryMPP_Secondary_25W_EPP;
                        supportedProfiles.Add(SupportedPowerProfile.MPP_15W_NonPWR);
                        supportedProfiles.Add(SupportedPowerProfile.MPP_15W_PWR);
                        supportedProfiles.Add(SupportedPowerProfile.MPP_8_3EB_0);
                        supportedProfiles.Add(SupportedPowerProfile.MPP_8_E8_9F);
                        break;
                    case DutProfile.WAW:
                        license = C3_hardwareLicense.WirelessAccessoryMPP_Secondary_25W;
                        supportedProfiles.Add(SupportedPowerProfile.MPP_15W_PWR);
                        supportedProfiles.Add(SupportedPowerProfile.MPP_8_3EB_0);
                        supportedProfiles.Add(SupportedPowerProfile.MPP_8_E8_9F);
                        supportedProfiles.Add(SupportedPowerProfile.MPP_8_3E5A_0);
                        supportedProfiles.Add(SupportedPowerProfile.MPP_8_3EC1_0);
                        break;
                    case DutProfile.WAX:
                        license = C3_hardwareLicense.WirelessAccessoryMPP_Secondary_25W_EPP1;
                        supportedProfiles.Add(SupportedPowerProfile.MPP_15W_MPP);
                        supportedProfiles.Add(SupportedPowerProfile.MPP_8_3EB_0);
                        supportedProfiles.Add(SupportedPowerProfile.MPP_8_E8_9F);
                        supportedProfiles.Add(SupportedPowerProfile.MPP_8_3E5A_0);
                        break;
                    case DutProfile.WAA:
                        license = C3_hardwareLicense.WirelessAccessoryMPP_Secondary_25W_EPP1;
                        supportedProfiles.Add(SupportedPowerProfile.MPP_8_E8_9F);
                        supportedProfiles.Add(SupportedPowerProfile.MPP_8_3E5A_0);
                        break;
                }

                isLicenseEnabled = AppController.IsLicenseValid(license);
            }
            return isLicenseEnabled;
        }
        #endregion
    }
}
