/*
 * Drives the test-configuration interface for the C3 TPT tester. It keeps the DUT power profile
 * and the certification mode in shared static state, builds the UI test-selection tree, counts
 * test cases, and starts, skips or stops runs. A chosen certification, from PutCertificationFilter
 * or PutEsdfData, is written to DecodeHelper.DecodedAppmode, QIAppmodeTPT and the
 * TC_MOI_Certification property. GetTestCaseList reads the decoded mode to pick one test list, and
 * PostTestListToExecute reads QIAppmodeTPT to fetch the tests, keep the selected ones and hand
 * CommonHelper.AllMoiTestList to the engine. ShouldMoiBeAdded decides which modes reach the tree,
 * using the stored certification, MC edit mode and the profile set by PutPowerProfile. Coil
 * optimum values, button flags and ESDF data are copied between UI models and the AppController,
 * ModuleHelperTPT and CommonHelper statics, so every instance of this class sees the same
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using AppFrameWork;
using QiDataResultsModel;
using QiDataResultsModel.Models;
using SQLiteORM;
using SQLiteORM.C3Models;
using AppFrameWork.MOIConfiguration;
using static AppFrameWork.MOIConfiguration.HelperMethods;
using System.Linq;
using ElteNor;
using static ElteNor.QIHelper;
using DorvoNor;


namespace WelvoTra
{
   /// <summary>
   /// Most members read or write static state on FWAppObj, CommonHelper, QIHelper, ModuleHelperTPT,
   /// DecodeHelper and AppController, so separate instances share one configuration. The testerAPI
   /// field is the only state held per instance.
   /// </summary>
   public class TestConfigurationTPT : iUITestConfiguration
   {
       /// <summary>
       /// Taken once in the constructor through a null-conditional read, so it stays null if the
       /// controller helper did not exist yet when the object was built.
       /// StopOptimumCoilPositionExecution is the only method here that uses it.
       /// </summary>
       QiApiLib_TPT testerAPI = null;
       public TestConfigurationTPT()
        {
            testerAPI = ModuleHelperTPT.m_controllerHelper?.C3Controller;
        }
        /// <summary>
        /// Maps the profile text to a DutProfile and stores it in QIHelper._dutProfileTPT, which
        /// ShouldMoiBeAdded and the firmware check in PostTestListToExecute read. Matching is exact
        /// and case-sensitive, so "bpp" or any unlisted string, null included, matches no case and
        /// leaves the previous profile unchanged.
        /// </summary>
        public void PutPowerProfile(string powerProfile)
        {
            
            switch (powerProfile)
            {
                case "BPP":
                    QIHelper._dutProfileTPT = DutProfile.BPP;
                    break;
                case "EPP":
                    QIHelper._dutProfileTPT= DutProfile.EPP;
                    break;
               case "EPP5":
                    QIHelper._dutProfileTPT = DutProfile.EPP5;
                    break;
               case "MPP":
                    QIHelper._dutProfileTPT = DutProfile.MPP;
                    break;
                case "MCPE":
                    QIHelper._dutProfileTPT = DutProfile.MCPE;
                    break;
               case "MCPM":
                    QIHelper._dutProfileTPT = DutProfile.MCPM;
                    break;
               case "MPP15":
                    QIHelper._dutProfileTPT = DutProfile.MPP15;
                    break;
                case "MPP25":
                    QIHelper._dutProfileTPT = DutProfile.MPP25;
                    break;
            }
            
        }
        /// <summary>
        /// Builds the test-selection tree for the UI. When the host is READY, the list for the
        /// decoded certification mode is fetched anew and the matching count statics are refreshed.
        /// Otherwise the lists are sorted out of CommonHelper.AllMoiTestList as it was last set by
        /// a run or emptied by PutOptimum. MapToFrontEndModel then uses the same mode to pick which
        /// list becomes nodes, and the number of nodes actually sent is stored for the UI.
        /// </summary>
        public List<TestSelectionNode> GetTestCaseList(string powerProfile)
        {
            List<TestSelectionNode> testCaseTree = new List<TestSelectionNode>();
            // The coil and position filters are shared statics. Giving them fresh empty lists on
            // every build keeps filter entries from an earlier call out of this tree.
            CommonHelper.CoilFilter = new List<string>();
            CommonHelper.PositionFilter = new List<string>();
            // One dictionary per certification family. All of them start empty rather than null,
            // so MapToFrontEndModel always gets a usable dictionary, even one that nothing filled.
            var c3TestListMPP = new Dictionary<QIAppMode, List<TestCaseDetails>>();
            var TestListV133 = new Dictionary<QIAppMode, List<TestCaseDetails>>();
            var TestListV20 = new Dictionary<QIAppMode, List<TestCaseDetails>>();
            var TestListV21 = new Dictionary<QIAppMode, List<TestCaseDetails>>();
            var TestListV22 = new Dictionary<QIAppMode, List<TestCaseDetails>>();
            var TestListV230 = new Dictionary<QIAppMode, List<TestCaseDetails>>();
            // The decoded mode is set by PutCertificationFilter, PutEsdfData or
            // PutSelectedFODSpecMode, and it decides both which list is fetched below and which
            // list MapToFrontEndModel reads.
            var certFilter = DecodeHelper.DecodedAppmode;

            // Fetching fresh lists happens only while the host is idle. During a run the tree is
            // built from the list the run is already using.
            if (FWAppObj.FWHost.HostState == HostState.READY)
            {
                switch (certFilter)
                {
                    // The four C3 modes share one fetch and one set of counters. GetAllTestList is
                    // called with the actual mode, so the fetched content can still differ per
                    // mode.
                    case QIAppMode.C3BppPlus:
                    case QIAppMode.C3EppPlus:
                    case QIAppMode.C3EppPlus5:
                    case QIAppMode.C3Mpp:
                        c3TestListMPP = ModuleHelperTPT.GetAllTestList(true, certFilter);
                        // These counters are zeroed before being recomputed. If a count call
                        // fails, it logs the error and returns 0, so stale totals from a previous
                        // mode never survive.
                        CommonHelper.TotalTestCaseCountMPP = 0;
                        CommonHelper.TotalTestCaseCountMPPWithoutFilter = 0;
                        CommonHelper.TotalMOITestCaseCountWithoutCoil = 0;
                       
                        // The not-required set is replaced with an empty set only in the C3
                        // branch. The version branches below leave whatever set was stored before.
                        CommonHelper.testNotRequiredSet = new HashSet<string>();
                        // The position-dependent count adds up the list sizes in the fetched
                        // dictionary, for example lists of 12 and 8 give 20. The count without the
                        // filter ignores the dictionary and uses the module's default test filter
                        // instead.
                        CommonHelper.TotalTestCaseCountMPP = GetComplianceTestCaseCount(c3TestListMPP, true);
                        CommonHelper.TotalTestCaseCountMPPWithoutFilter = GetComplianceTestCaseCount(c3TestListMPP,false);
                        CommonHelper.TotalMOITestCaseCountWithoutCoil = CommonHelper.TotalTestCaseCountMPPWithoutFilter;
                        break;
                    // Each version family follows the same steps: fetch the list for the mode,
                    // take the coil-free total from the default filter, and add up the fetched
                    // list sizes into that version's counter. For example, two modes holding 9 and
                    // 4 tests give a version total of 13.
                    case QIAppMode.V_1_3_3:
                        TestListV133 = ModuleHelperTPT.GetAllTestList(true, certFilter);
                        CommonHelper.TotalTestCaseCountV133 = 0;
                        CommonHelper.TotalMOITestCaseCountWithoutCoil = 0;
                        CommonHelper.TotalMOITestCaseCountWithoutCoil = GetAllTestCaseCount_C3TPT();
                        foreach (KeyValuePair<QIAppMode, List<TestCaseDetails>> pair in TestListV133)
                            CommonHelper.TotalTestCaseCountV133 += pair.Value.Count;
                        break;
                    // Same pattern as V_1_3_3, writing to the V20 counter.
                    case QIAppMode.V_2_0_1:
                        TestListV20 = ModuleHelperTPT.GetAllTestList(true, certFilter);
                        CommonHelper.TotalTestCaseCountV20 = 0;
                        CommonHelper.TotalMOITestCaseCountWithoutCoil = 0;
                        CommonHelper.TotalMOITestCaseCountWithoutCoil = GetAllTestCaseCount_C3TPT();
                        foreach (KeyValuePair<QIAppMode, List<TestCaseDetails>> pair in TestListV20)
                            CommonHelper.TotalTestCaseCountV20 += pair.Value.Count;
                        break;
                    // Same pattern, writing to the V21 counter.
                    case QIAppMode.V_2_1:
                        TestListV21 = ModuleHelperTPT.GetAllTestList(true, certFilter);
                        CommonHelper.TotalTestCaseCountV21 = 0;
                        CommonHelper.TotalMOITestCaseCountWithoutCoil = 0;
                        CommonHelper.TotalMOITestCaseCountWithoutCoil = GetAllTestCaseCount_C3TPT();
                        foreach (KeyValuePair<QIAppMode, List<TestCaseDetails>> pair in TestListV21)
                            CommonHelper.TotalTestCaseCountV21 += pair.Value.Count;
                        break;
                    // Same pattern, writing to the V22 counter.
                    case QIAppMode.V_2_2:
                        TestListV22 = ModuleHelperTPT.GetAllTestList(true, certFilter);
                        CommonHelper.TotalTestCaseCountV22 = 0;
                        CommonHelper.TotalMOITestCaseCountWithoutCoil = 0;
                        CommonHelper.TotalMOITestCaseCountWithoutCoil = GetAllTestCaseCount_C3TPT();
                        foreach (KeyValuePair<QIAppMode, List<TestCaseDetails>> pair in TestListV22)
                            CommonHelper.TotalTestCaseCountV22 += pair.Value.Count;
                        break;
                    // Same pattern, writing to the V230 counter.
                    case QIAppMode.V_2_3_0:
                        TestListV230 = ModuleHelperTPT.GetAllTestList(true, certFilter);
                        CommonHelper.TotalTestCaseCountV230 = 0;
                        CommonHelper.TotalMOITestCaseCountWithoutCoil = 0;
                        CommonHelper.TotalMOITestCaseCountWithoutCoil = GetAllTestCaseCount_C3TPT();
                        foreach (KeyValuePair<QIAppMode, List<TestCaseDetails>> pair in TestListV230)
                            CommonHelper.TotalTestCaseCountV230 += pair.Value.Count;
                        break;                    
                    // Any other decoded mode, such as NONE or the BPP and C3Fod1_3 modes set by
                    // PutSelectedFODSpecMode, fetches nothing. MapToFrontEndModel has no case for
                    // these modes either, so the tree comes back empty.
                    default:
                        break;
                    
                }
            }
            else
            {
                // Each entry of the shared list is sorted into every family whose check it passes,
                // so one mode key can land in several dictionaries. The keys come from a
                // dictionary, so no Add sees a duplicate key. The value lists are stored by
                // reference, not copied.
                foreach (var item in CommonHelper.AllMoiTestList)
                {
                    // The key is tested against each of the four C3 modes in turn. The first match
                    // adds it once to the C3 dictionary.
                    if (StaticHelpers.VerifyMPPCertification(DutProfile.NONE, item.Key, DutProfile.NONE, QIAppMode.C3BppPlus) ||
                        StaticHelpers.VerifyMPPCertification(DutProfile.NONE, item.Key, DutProfile.NONE, QIAppMode.C3EppPlus) ||
                        StaticHelpers.VerifyMPPCertification(DutProfile.NONE, item.Key, DutProfile.NONE, QIAppMode.C3EppPlus5) ||
                        StaticHelpers.VerifyMPPCertification(DutProfile.NONE, item.Key, DutProfile.NONE, QIAppMode.C3Mpp))
                        c3TestListMPP.Add(item.Key, item.Value);
                    // Each version family gets its own independent check, unlike the combined C3
                    // test above.
                    if (StaticHelpers.VerifyBPPEPPCertification(DutProfile.NONE, item.Key, DutProfile.NONE, QIAppMode.V_1_3_3))
                        TestListV133.Add(item.Key, item.Value);
                    if (StaticHelpers.VerifyBPPEPPCertification(DutProfile.NONE, item.Key, DutProfile.NONE, QIAppMode.V_2_0_1))
                        TestListV20.Add(item.Key, item.Value);
                    if (StaticHelpers.VerifyBPPEPPCertification(DutProfile.NONE, item.Key, DutProfile.NONE, QIAppMode.V_2_1))
                        TestListV21.Add(item.Key, item.Value);
                    if (StaticHelpers.VerifyBPPEPPCertification(DutProfile.NONE, item.Key, DutProfile.NONE, QIAppMode.V_2_2))
                        TestListV22.Add(item.Key, item.Value);
                    if (StaticHelpers.VerifyBPPEPPCertification(DutProfile.NONE, item.Key, DutProfile.NONE, QIAppMode.V_2_3_0))
                        TestListV230.Add(item.Key, item.Value);
                }

            }
            // Only the dictionary that matches certFilter reaches the tree. The other dictionaries
            // filled in the non-READY branch are dropped when this method returns.
            MapToFrontEndModel(testCaseTree, c3TestListMPP, TestListV133, TestListV20, TestListV21, TestListV22,TestListV230, certFilter);

            // Counts the nodes that were actually produced, after ShouldMoiBeAdded filtering,
            // which can differ from the fetched totals stored above.
            CommonHelper.TotalTestCaseCount_SenttoUI = CommonHelper.GetTotalMOITestCaseCount(testCaseTree);
            return testCaseTree;
        }
       /// <summary>
       /// Flattens the chosen family's dictionary into one list that keeps only the modes
       /// ShouldMoiBeAdded accepts, then lets CommonHelper.MapTCToUiModel append nodes to testList.
       /// certFilter is typed object, so the case labels match only a boxed QIAppMode with that
       /// value. Null or any other value goes to default and adds nothing.
       /// </summary>
       private void MapToFrontEndModel(List<TestSelectionNode> testList, Dictionary<QIAppMode, List<TestCaseDetails>> c3TestListMPP, Dictionary<QIAppMode, List<TestCaseDetails>> TestListV133, Dictionary<QIAppMode, List<TestCaseDetails>> TestListV20, Dictionary<QIAppMode, List<TestCaseDetails>> TestListV21, Dictionary<QIAppMode, List<TestCaseDetails>> TestListV22, Dictionary<QIAppMode, List<TestCaseDetails>> TestListV230, object certFilter)
        {

            // A new, empty list on every call. It is passed to MapTCToUiModel next to the tree and
            // dropped when this method returns.
            List<TestSelectionNode> selectTestName = new List<TestSelectionNode>();
            switch (certFilter)
            {
                case QIAppMode.C3BppPlus:
                case QIAppMode.C3EppPlus:
                case QIAppMode.C3EppPlus5:
                case QIAppMode.C3Mpp:
                    if (c3TestListMPP != null)
                    {
                        lock (c3TestListMPP)
                        {
                            // The per-mode lists are joined in the dictionary's enumeration order,
                            // so test order in the tree follows the order of the modes in the
                            // dictionary.
                            List<TestCaseDetails> testCaseDetailsListMPP = new List<TestCaseDetails>();
                            foreach (KeyValuePair<QIAppMode, List<TestCaseDetails>> pair in c3TestListMPP)
                            {
                                // ShouldMoiBeAdded does not look at certFilter. It reads the
                                // stored TC_MOI_Certification property, MC edit mode and the DUT
                                // profile.
                                if (ShouldMoiBeAdded(pair.Key))
                                testCaseDetailsListMPP.AddRange(pair.Value);
                            }
                            CommonHelper.MapTCToUiModel(testList, selectTestName, testCaseDetailsListMPP);
                        }
                    }
                    break;
                // The remaining cases do the same flattening and differ only in which dictionary
                // they read.
                case QIAppMode.V_2_0_1:
                    if (TestListV20 != null)
                    {
                        lock (TestListV20)
                        {
                            List<TestCaseDetails> testCaseDetailsListMPP = new List<TestCaseDetails>();
                            foreach (KeyValuePair<QIAppMode, List<TestCaseDetails>> pair in TestListV20)
                            {
                                if (ShouldMoiBeAdded(pair.Key))
                                    testCaseDetailsListMPP.AddRange(pair.Value);
                            }
                            CommonHelper.MapTCToUiModel(testList, selectTestName, testCaseDetailsListMPP);
                        }
                    }
                    break;
                case QIAppMode.V_1_3_3:
                    if (TestListV133 != null)
                    {
                        lock (TestListV133)
                        {
                            List<TestCaseDetails> testCaseDetailsListMPP = new List<TestCaseDetails>();
                            foreach (KeyValuePair<QIAppMode, List<TestCaseDetails>> pair in TestListV133)
                            {
                                if (ShouldMoiBeAdded(pair.Key))
                                    testCaseDetailsListMPP.AddRange(pair.Value);
                            }
                            CommonHelper.MapTCToUiModel(testList, selectTestName, testCaseDetailsListMPP);
                        }
                    }
                    break;
                case QIAppMode.V_2_1:
                    if (TestListV21 != null)
                    {
                        lock (TestListV21)
                        {
                            List<TestCaseDetails> testCaseDetailsListMPP = new List<TestCaseDetails>();
                            foreach (KeyValuePair<QIAppMode, List<TestCaseDetails>> pair in TestListV21)
                            {
                                if (ShouldMoiBeAdded(pair.Key))
                                    testCaseDetailsListMPP.AddRange(pair.Value);
                            }
                            CommonHelper.MapTCToUiModel(testList, selectTestName, testCaseDetailsListMPP);
                        }
                    }
                    break;
                case QIAppMode.V_2_2:
                    if (TestListV22 != null)
                    {
                        lock (TestListV22)
                        {
                            List<TestCaseDetails> testCaseDetailsListMPP = new List<TestCaseDetails>();
                            foreach (KeyValuePair<QIAppMode, List<TestCaseDetails>> pair in TestListV22)
                            {
                                if (ShouldMoiBeAdded(pair.Key))
                                    testCaseDetailsListMPP.AddRange(pair.Value);
                            }
                            CommonHelper.MapTCToUiModel(testList, selectTestName, testCaseDetailsListMPP);
                        }
                    }
                    break;
                case QIAppMode.V_2_3_0:
                    if (TestListV230 != null)
                    {
                        lock (TestListV230)
                        {
                            List<TestCaseDetails> testCaseDetailsListMPP = new List<TestCaseDetails>();
                            foreach (KeyValuePair<QIAppMode, List<TestCaseDetails>> pair in TestListV230)
                            {
                                if (ShouldMoiBeAdded(pair.Key))
                                    testCaseDetailsListMPP.AddRange(pair.Value);
                            }
                            CommonHelper.MapTCToUiModel(testList, selectTestName, testCaseDetailsListMPP);
                        }
                    }
                    break;
              
                default:
                    break;
            }
        }
        /// <summary>
        /// Counts the test cases that pass the module's default filter. A null result counts as 0,
        /// and any exception is logged and also gives 0, so callers cannot tell a failure apart
        /// from an empty set.
        /// </summary>
        public int GetAllTestCaseCount_C3TPT()
        {
            int c3TestCount = 0;
            try
            {
                TestCaseFilterInfo testCaseList = ModuleHelperTPT.GetDefaultTestCaseFilterInfo();
                var retrievedTestCases = testCaseList.GetFilteredTestCases();
                c3TestCount = retrievedTestCases?.Count ?? 0;
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogAndDisplay, StaticHelpers.GetCurrentClassMethodName(exp));
            }
            return c3TestCount;
        }

        /// <summary>
        /// With isPositionDependent set, the count is the sum of the list sizes in the dictionary;
        /// lists of 10 and 6 give 16. Otherwise the dictionary is ignored and the default-filter
        /// count is returned. A null dictionary throws before the loop and gives 0. A null value
        /// list throws part-way and returns the sum reached so far. Both failures are logged.
        /// </summary>
        public int GetComplianceTestCaseCount(Dictionary<QIAppMode, List<TestCaseDetails>> c3TestListMPP, bool isPositionDependent)
        {
            int c3TestCount = 0;

            try
            {
                if (isPositionDependent)
                {
                    foreach (KeyValuePair<QIAppMode, List<TestCaseDetails>> testlist in c3TestListMPP)
                    {
                        c3TestCount+= testlist.Value.Count;
                    }
                }            
                else
                {
                    c3TestCount = GetAllTestCaseCount_C3TPT();

                }
              
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogAndDisplay, StaticHelpers.GetCurrentClassMethodName(exp));
            }
            return c3TestCount;
        }

        /// <summary>
        /// Lists the mode descriptions the UI can offer. In C3_TPT mode, the stored certification
        /// decides between the four C3 descriptions and the five version descriptions, always in
        /// the order written here.
        /// </summary>
        public List<string> GetAppModeList()
        {
            List<string> appModeList = new List<string>();

            if (FWAppObj.FWHost.AppMode == AppModule.C3_TPT)
            {
                // Reads the certification last stored by PutCertificationFilter or PutEsdfData.
                var compliancefilter = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.TC_MOI_Certification);
                if (StaticHelpers.VerifyMPPCertification(_certFilter: compliancefilter))
                {
                    appModeList.Add(EnumHelper.GetEnumDescription(QIAppMode.C3BppPlus));
                    appModeList.Add(EnumHelper.GetEnumDescription(QIAppMode.C3EppPlus));
                    appModeList.Add(EnumHelper.GetEnumDescription(QIAppMode.C3EppPlus5));
                    appModeList.Add(EnumHelper.GetEnumDescription(QIAppMode.C3Mpp));
                }
                else
                {
                    appModeList.Add(EnumHelper.GetEnumDescription(QIAppMode.V_1_3_3));
                    appModeList.Add(EnumHelper.GetEnumDescription(QIAppMode.V_2_0_1));
                    appModeList.Add(EnumHelper.GetEnumDescription(QIAppMode.V_2_1));
                    appModeList.Add(EnumHelper.GetEnumDescription(QIAppMode.V_2_2));
                    appModeList.Add(EnumHelper.GetEnumDescription(QIAppMode.V_2_3_0));
                }
            }
            else
            {

                // The loop walks every enum value from V_2_0_1 to EPP_V_2_0_1, but both branches add only
                // V_2_0_1. So outside C3_TPT the list always holds a single entry.
                for (int cityid = (int)QIAppMode.V_2_0_1; cityid <= (int)QIAppMode.EPP_V_2_0_1; cityid++)
                {
                    // MC edit mode makes no difference here, because both branches add the same
                    // single entry.
                    if (FWAppObj.FWHost?.PropertyBag.GetPropertyValue(PropertyItem.EnableMCEditMode))
                    {
                        if (cityid == (int)QIAppMode.V_2_0_1)
                        {
                            appModeList.Add(EnumHelper.GetEnumDescription((QIAppMode)cityid));
                        }
                    }
                    else
                        if (cityid == (int)QIAppMode.V_2_0_1)
                    {
                        appModeList.Add(EnumHelper.GetEnumDescription((QIAppMode)cityid));
                    }

                }
            }
          return appModeList;
        }
        /// <summary>
        /// Builds a new model that holds a field-by-field copy of each stored coil optimum entry,
        /// in stored order. Setting fields on the returned items does not change the entries in
        /// AppController.CoilOptimumPosition.
        /// </summary>
        public OptimumCoilValuesModel GetOptimumCoilValues()
        {
            OptimumCoilValuesModel returnValue = new OptimumCoilValuesModel();

            foreach (CoilOptimumModel item in AppController.CoilOptimumPosition)
            {
                CoilOptimumModel coilOptItem = new CoilOptimumModel();
                coilOptItem.coilType = item.coilType;
                coilOptItem.value = item.value;
                coilOptItem.position = item.position;
                coilOptItem.max_SS_obtained_position = item.max_SS_obtained_position;
                returnValue.CoilOptData.Add(coilOptItem);


             }
            return returnValue;
        }

        /// <summary>
        /// Discards all stored coil optimum entries by replacing the list, then returns an empty
        /// model rather than reading the cleared list back.
        /// </summary>
        public OptimumCoilValuesModel GetClearOptimumCoilValues()
        {
            AppController.CoilOptimumPosition = new List<CoilOptimumModel>();
            OptimumCoilValuesModel returnValue = new OptimumCoilValuesModel();
            return returnValue;
        }

        /// <summary>
        /// Prepares the tester for a coil optimum search. On an Ethernet error it shows a message
        /// and returns before any state changes. Otherwise it resets real-time data, marks the host
        /// BUSY, clears the status window, empties the shared test list and zeroes the result
        /// summary. It then flags the coil mismatch popup for the given coil type. The host is left
        /// BUSY; StopOptimumCoilPositionExecution and StopTestExecution are the methods here that
        /// set it back to READY.
        /// </summary>
        public void PutOptimum(CoilOptimumModel coilOptimum)
        {
            if(FWAppObj.FWHost.EthernetConnectionStatus == EthernetConnectionState.Error)
            {
                FWAppObj.FWHost.ShowMessage("Tester failed to establish Communication!. please check ethernet connection and re-run again.");
                return;
            }
            FWAppObj.FWHost.RTDataManager.ResetDataManager();
            FWAppObj.FWHost.HostState = HostState.BUSY;
            StatusWindow.Clearresults();
            // A new empty dictionary replaces the shared list, so while the host is not READY,
            // GetTestCaseList sees no tests until a run sets the list again.
            CommonHelper.AllMoiTestList = new Dictionary<QIAppMode, List<TestCaseDetails>>();
            // All five result counters are set to zero.
            CommonHelper.TestResultSummary.AddTestResultsCount(0, 0, 0, 0, 0);


            //updating mismatch popup
            ModuleHelperTPT.m_controllerHelper.m_c3EngineTPT.objtesterComm.UpdateCoilMismatchPopup(coilOptimum.coilType, true);

        }
        /// <summary>
        /// Replaces the stored coil optimum list with the entries from the UI model, applied in
        /// index order through AddOrUpdate. An empty CoilOptData leaves the list empty, and a null
        /// model throws after the old list has already been discarded.
        /// </summary>
        public void PutOptimumCoilValues(OptimumCoilValuesModel coilValue)
        {
            AppController.CoilOptimumPosition = new List<CoilOptimumModel>();
            for (int x = 0; x < coilValue.CoilOptData.Count; x++)
            {
                // The arguments go in the order coil type, value, max_SS_obtained_position,
                // position, which differs from the field order used in GetOptimumCoilValues.
                AppController.CoilOptimumPosition.AddOrUpdate(coilValue.CoilOptData[x].coilType, coilValue.CoilOptData[x].value, coilValue.CoilOptData[x].max_SS_obtained_position,coilValue.CoilOptData[x].position);
            }
        }
        /// <summary>
        /// Ends a coil optimum search. First the button flag is disabled and status overwriting is
        /// allowed again. Then the tester API is told to stop the search, the
        /// GetCoilOptimumPosition service is stopped and the previous test case is cleared. READY
        /// is set only after all of these calls return.
        /// </summary>
        public void StopOptimumCoilPositionExecution()
        {
            QIHelper.EnableCoiloptimumPositionbtn = false;
            StatusWindow.DontOverwritestatus = false;
            testerAPI.ObjTesterAPI.ObjCommonAPILib.OptimunmCoilPosistion(false, 0, 0);
            ModuleHelperTPT.m_controllerHelper.m_c3EngineTPT.objtesterComm.Stop_Service("GetCoilOptimumPosition", null, false);
            testerAPI.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false);
            FWAppObj.FWHost.HostState = HostState.READY;



        }
        public void PutProjectFolder(ProjectConfiguration projFolder)
        {
            CommonHelper.PutProjectFolder(projFolder);
        }
        /// <summary>
        /// Starts a run of the selected tests, but only when the host is READY. In any other state
        /// the request is ignored without a message. Before anything is reset, the firmware major
        /// version has to fit the certification family. The mode's full test list is then fetched,
        /// reduced to the selected names and stored in CommonHelper.AllMoiTestList for the engine
        /// to run.
        /// </summary>
        public void PostTestListToExecute(int RerunCount, bool isTestConfigRun, List<string> selectedTestIds)
        {
            // This flag is cleared on every call, before the host state is checked.
            ModuleHelperTPT.isKestTableGen = false;
            string[] splitVersion;

            switch (FWAppObj.FWHost.HostState)
            {
                case HostState.READY:
                    // The major version is the text before the first dot, so "5.1.0" gives "5". A
                    // null property value makes Split throw.
                    string focPower = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.CS_FirmwareVersion);
                    splitVersion = focPower.Split('.');
                    if (splitVersion.Length > 0)
                    {
                        if (FWAppObj.FWHost.AppMode == AppModule.C3_TPT)
                        {
                            // MPP-family runs require major version "5" and BPP/EPP-family runs
                            // require "6". For example, "6.0.2" with an MPP setting is rejected.
                            // On rejection the host is shown BUSY for three seconds, blocking the
                            // calling thread, then set READY again, and a message is shown without
                            // starting anything.
                            if (StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT, QIAppmodeTPT, DutProfile.NONE, QIAppMode.NONE))
                            {
                                if (splitVersion[0] != "5")
                                {
                                    FWAppObj.FWHost.HostState = HostState.BUSY;
                                    System.Threading.Thread.Sleep(3000);
                                    FWAppObj.FWHost.HostState = HostState.READY;
                                    FWAppObj.FWHost.ShowMessage("SW stopped test execution, since it detected wrong FW version", FWAppObj.FWHost.AppDisplayName);

                                    return;
                                }
                            }
                            else if (StaticHelpers.VerifyBPPEPPCertification(QIHelper._dutProfileTPT, QIAppmodeTPT, DutProfile.NONE, QIAppMode.NONE))
                            {
                                if (splitVersion[0] != "6")
                                {
                                    FWAppObj.FWHost.HostState = HostState.BUSY;
                                    System.Threading.Thread.Sleep(3000);
                                    FWAppObj.FWHost.HostState = HostState.READY;
                                    FWAppObj.FWHost.ShowMessage("SW stopped test execution, since it detected wrong FW version", FWAppObj.FWHost.AppDisplayName);

                                    return;
                                }
                            }
                        }
                    }
                  // Only TestExecutionState becomes BUSY here. HostState is not changed on this
                  // path.
                  FWAppObj.FWHost.TestExecutionState = HostState.BUSY;
                    CommonHelper.RepeatCount = RerunCount;
                    
                    // The project-loaded flag is cleared only for test-config runs. The config-run
                    // flag itself is stored in both cases.
                    if (isTestConfigRun)
                    {
                        CommonHelper.IsProjFileloaded = false;
                    }
                    CommonHelper.isTestConfigExecution = isTestConfigRun;
                    // Clear empties the old dictionary instances, which matters to any code still
                    // holding them, before both statics are reassigned further down.
                    CommonHelper.AllMoiTestList.Clear();
                    CommonHelper.AllAvailableTestList.Clear();
                    CommonHelper.GRLplot.ResetPlot(new List<MeasurementChannels> { MeasurementChannels.Rectified_Voltage, MeasurementChannels.Rectified_Current });
                    // The property file is saved before the test list is fetched, so current
                    // settings, including the stored certification, are on disk when the run
                    // starts.
                    FWAppObj.FWHost.PropertyBag.SavePropertyFile();
                    var retTestList = new Dictionary<QIAppMode, List<TestCaseDetails>>();
                    // Only these nine modes fetch a list. For any other QIAppmodeTPT, retTestList
                    // stays empty and the engine is still started below with an empty
                    // AllMoiTestList.
                    List<QIAppMode> automationPropert = new List<QIAppMode> { QIAppMode.C3BppPlus, QIAppMode.C3EppPlus, QIAppMode.C3EppPlus5, QIAppMode.C3Mpp, QIAppMode.V_1_3_3, QIAppMode.V_2_0_1, QIAppMode.V_2_1, QIAppMode.V_2_2,QIAppMode.V_2_3_0 };
                    if (automationPropert.Contains(QIAppmodeTPT))
                    {
                        Dictionary<QIAppMode, List<TestCaseDetails>> allAvailableTestList = ModuleHelperTPT.GetAllTestList(true, QIAppmodeTPT);
                        CommonHelper.AllAvailableTestList = allAvailableTestList;
                        // A null dictionary makes the lifted comparison false, so neither the
                        // not-required set nor the selection step runs.
                        if (allAvailableTestList?.Count >= 1)
                        {
                            // The not-required set is updated from the list of the first key in
                            // enumeration order only.
                            CommonHelper.UpdateTestNotRequiredSet(allAvailableTestList.First().Value);
                            // Modes with no selected test are left out. For example, if the
                            // selection is "A","C", mode X has A and B, and mode Y has only D, the
                            // result is X:[A] and Y is missing.
                            foreach (QIAppMode key in allAvailableTestList.Keys)
                            {
                                List<TestCaseDetails> requiredTestCases = new List<TestCaseDetails>();
                                foreach (var testCase in allAvailableTestList[key])
                                {
                                    // Selection is an exact match of test names. The matched
                                    // TestCaseDetails objects are marked selected in place, on
                                    // both flags, before they are added. A null selectedTestIds
                                    // throws here.
                                    if (selectedTestIds.Contains(testCase.TestResultObject.TestName))
                                    {
                                        testCase.TestResultObject.m_IsSelected = true;
                                        testCase.IsSelected = true;
                                        requiredTestCases.Add(testCase);
                                    }
                                }
                                if (requiredTestCases.Count > 0)
                                    retTestList.Add(key, requiredTestCases);
                            }
                        }
                    }
                    CommonHelper.AllMoiTestList = retTestList;
                    // The rerun count is passed to the engine directly and was also stored in
                    // CommonHelper.RepeatCount above.
                    ModuleHelperTPT.m_controllerHelper.m_c3EngineTPT.ExecuteTestCases(RerunCount);
                    break;
            }
        }
        /// <summary>
        /// Logs the skip with a timestamp, raises the shared skip flag, and then asks the tester
        /// communication layer to reset its API state. The flag is set before the reset call.
        /// </summary>
        public void PutSkipTestCase()
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogAndDisplay,
                $"{DateTime.Now} ***************  USER CLICKED SKIP *****************");
            CommonHelper.IsSkip_testCase = true;
            ModuleHelperTPT.m_controllerHelper.m_c3EngineTPT.objtesterComm.fWApiResets(true);
        }
        public void PutCertificationFilter(string Certification)
        {
            
                // The title text is mapped to a QIAppMode through its Title attribute. The result
                // becomes the decoded mode, the TPT app mode the run reads and the stored
                // certification filter.
                QIAppMode selCertification = EnumHelper.GetEnumBasedOnAttribute<QIAppMode>(Certification, TestCaseAttributes.Title);
                DecodeHelper.DecodedAppmode = selCertification;
                QIAppmodeTPT = selCertification;

                // Storing the mode in the property bag is what GetCertificationFilter,
                // GetCertificationFilterToggle, GetAppModeList and ShouldMoiBeAdded read
                // afterwards.
                FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.TC_MOI_Certification, selCertification);
            
        }
        public void PutQIConfiguration(QIConfiguration Qiconfig)
        {
           
        }
        public void PutGetCapabilitiesData(GetCapabilitiesModel GetCaps)
        {
            
        }
        public GetCapabilitiesModel GetCapabilitiesData()
        {
            return new GetCapabilitiesModel();
        }
        /// <summary>
        /// Force-stops a run. The force-stop flag is raised before the engine's stop call. After
        /// the call, the thermomux request, FOD temperature and digital ping retry flags are reset,
        /// along with the four button flags, and popup defaults are restored. Both HostState and
        /// TestExecutionState return to READY, with TestExecutionState set last.
        /// </summary>
        public void StopTestExecution()
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogAndDisplay, "***************  USER CLICKED FORCE STOP *****************");
            CommonHelper.ForceStoptestCase = true;
            ModuleHelperTPT.m_controllerHelper.m_c3EngineTPT.StopTestExecution();
            CommonHelper.IsThermomuxEnableReq = true;
            ModuleHelperTPT.fodReachedMaxTemp = false;
            CommonHelper.DigitalPingMaxRetry = false;
            ModuleHelperTPT.btnClickHelper.FODStartTestCase = false;
            ModuleHelperTPT.btnClickHelper.GetCoilOptimumPosition = false;
            ModuleHelperTPT.btnClickHelper.StartCapture = false;
            ModuleHelperTPT.btnClickHelper.LoadRamp = false;
            FWAppObj.FWHost.HostState = HostState.READY;
            CommonHelper.DefaultValuesforPoPUp();
            FWAppObj.FWHost.TestExecutionState = HostState.READY;

        }
        /// <summary>
        /// Returns a new configuration object on every call. The first call also marks the
        /// application as started, and later calls leave that flag set.
        /// </summary>
        public QIConfiguration GetQIConfiguration()
        {
            QIConfiguration Qiconfig = new QIConfiguration();
            if (!CommonHelper.IsApplicationStarted)
            {
                CommonHelper.IsApplicationStarted = true;
            }
            return Qiconfig;
            
        }
        public String GetCertificationFilter()
        {
            // NONE is returned only when the app is in neither C3Qi nor evaluation-board mode.
            var compliancefilter = QIAppMode.NONE;
            if (FWAppObj.FWHost.AppMode == AppModule.C3_TPT)
            {
                compliancefilter = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.TC_MOI_Certification);
            }
            else if (FWAppObj.FWHost.AppMode == AppModule.EvaluationBoard)
            {
                compliancefilter = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.TC_MOI_Certification);
            }
            // Every "V_" in the description is removed, so a description such as "V_2_1" would
            // come back as "2_1". The trimmed copy from the next line is not used, so surrounding
            // spaces stay in the result.
            var returnvalue1 = EnumHelper.GetEnumDescription(compliancefilter);
            returnvalue1 = returnvalue1.Replace("V_", "");
             returnvalue1.Trim();
           
            return returnvalue1;
            
        }
       
        /// <summary>
        /// Returns the mode description the UI toggle should show, without removing "V_". In C3_TPT
        /// mode, a stored mode that fails the MPP check becomes V_2_1, and then MC edit mode
        /// overrides either result with C3BppPlus. In evaluation-board mode, MC edit mode replaces
        /// the stored mode with V_2_1. In any other app mode the description of NONE is returned.
        /// </summary>
        public String GetCertificationFilterToggle()
        {
            var compliancefilter = QIAppMode.NONE;
            if (FWAppObj.FWHost.AppMode == AppModule.C3_TPT)
            {
                compliancefilter = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.TC_MOI_Certification);

                if (!StaticHelpers.VerifyMPPCertification(DutProfile.NONE, compliancefilter, DutProfile.NONE, QIAppMode.NONE)) compliancefilter = QIAppMode.V_2_1;
                if (FWAppObj.FWHost?.PropertyBag.GetPropertyValue(PropertyItem.EnableMCEditMode)) compliancefilter = QIAppMode.C3BppPlus;
            }
            else if (FWAppObj.FWHost.AppMode == AppModule.EvaluationBoard)
            {
                compliancefilter = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.TC_MOI_Certification);

                if (FWAppObj.FWHost?.PropertyBag.GetPropertyValue(PropertyItem.EnableMCEditMode)) compliancefilter = QIAppMode.V_2_1;
            }
            return EnumHelper.GetEnumDescription(compliancefilter);
        }
        /// <summary>
        /// Enum.TryParse is case-sensitive, and its result is ignored. Unknown text leaves coilType
        /// at the enum's zero value, and that coil is still selected. A numeric string parses to
        /// the member with that value.
        /// </summary>
        public void PutSelectcoil(string coil)
        {

            CoilType coilType;
            Enum.TryParse(coil, out coilType);
            ModuleHelperTPT.m_controllerHelper.C3Controller.CoilSelection(coilType, true);
        }
        public void PutFodTestExecutionStart(FodStartExecutionModel fodTestExecution)
        {
        }
        public void GetFodTestExecutionStop()
        {
        }

        /// <summary>
        /// Copies the seven UI progress flags onto the shared button helper. Several names change
        /// on the way, for example FodStartCaptureInProgress sets StartCapture and
        /// OptimumCoilInProgress sets GetCoilOptimumPosition.
        /// </summary>
        public void PutExecutionButtonStatus(ExecutionButtonStatus buttonStatus)
        {
            ModuleHelperTPT.btnClickHelper.FODStartTestCase = buttonStatus.FodStartTestCaseInProgress;
            ModuleHelperTPT.btnClickHelper.StartCapture = buttonStatus.FodStartCaptureInProgress;
            ModuleHelperTPT.btnClickHelper.GetCoilOptimumPosition = buttonStatus.OptimumCoilInProgress;
            ModuleHelperTPT.btnClickHelper.LoadRamp = buttonStatus.LoadRampInProgress;
            ModuleHelperTPT.btnClickHelper.enableGetTestStatus = buttonStatus.testStatusInProgress;
            ModuleHelperTPT.btnClickHelper.readcaps = buttonStatus.readCapsInProgress;
            ModuleHelperTPT.btnClickHelper.readCertificate = buttonStatus.readCertificate;
        }

        /// <summary>
        /// Built from the same shared button helper that PutExecutionButtonStatus writes to, so it
        /// reflects the last flags sent by the UI and any changes made by stop methods.
        /// </summary>
        public ExecutionButtonStatus  GetExecutionButtonStatus()
        {
            ExecutionButtonStatus executionButtonStatus = new ExecutionButtonStatus(ModuleHelperTPT.btnClickHelper);

            return executionButtonStatus;
        }

        public Dictionary<ThermoMuxChannel, float> PutCurrentTemperatureReadings(Dictionary<ThermoMuxChannel, int> selChannel)
        {
            return new Dictionary<ThermoMuxChannel, float>();
        }
        public FODTestExecustionModel GetAmbientandCoilTemperatures()
        {
            return ModuleHelperTPT.m_controllerHelper.GetAmbientandCoilTemperatures();
        }
        /// <summary>
        /// Load current value sent from the real-time data.
        /// </summary>
        /// <returns></returns>
        public double GetFODcurrentLoad()
        {
            return _dCurrentLoad;
        }
       
        public Dictionary<ProbingChannels, string> GetMultiplicationfactors()
        {
            Dictionary<ProbingChannels, string> returnMask = new Dictionary<ProbingChannels, string>();
            return returnMask;

        }
        /// <summary>
        /// The bucket contents come entirely from the controller helper's UpdateBucket call.
        /// </summary>
        public Dictionary<PolingBucketEnum, object> GetPolingBucketData()
        {
           Dictionary<PolingBucketEnum, object> returnBucket =  ModuleHelperTPT.m_controllerHelper.UpdateBucket();
           return returnBucket;
        }
        /// <summary>
        /// Builds the folder prefix from the test name. Names longer than four characters keep
        /// their first five, so "FOD_Test_01" becomes "TC_FOD_T". Shorter names are kept whole with
        /// "_" added, so "T12" becomes "TC_T12_". A four-character name such as "ABCD" gives
        /// "TC_ABCD_". A null name throws.
        /// </summary>
        public bool SaveFODTestData(FODScreenCapture saveFodDataImg)
        {
            string fodscreenshot = saveFodDataImg.img;
            string testnames2chars = saveFodDataImg.testCaseName;
            if (testnames2chars.Length > 4)
                testnames2chars = testnames2chars.Substring(0, 5);
            else
            {
                testnames2chars = testnames2chars.Substring(0, testnames2chars.Length);
                testnames2chars += "_";
            }

            return ModuleHelperTPT.m_controllerHelper.UpdateFODTestDatatoFolder(fodscreenshot, "TC_" + testnames2chars);
        }
        public GetCapabilitiesModel GetCapabilities()
        {
            GetCapabilitiesModel getCapabilitiesdataModel = new GetCapabilitiesModel();
            return getCapabilitiesdataModel;
        }
        public GetCapabilitiesModel GetCapabilitiesMPP()
        {
            GetCapabilitiesModel getCapabilitiesdataModel = new GetCapabilitiesModel();
            return getCapabilitiesdataModel;
        }
       
    
        /// <summary>
        /// Acts only while the host is BUSY. It stops the ReadCapabilities service and sets READY.
        /// When the host is not BUSY, nothing is stopped.
        /// </summary>
        public void Stopreadingcapabilities()
        {
            if (FWAppObj.FWHost.HostState == HostState.BUSY)
            {
                ModuleHelperTPT.m_controllerHelper.m_c3EngineTPT.objtesterComm.Stop_Service("ReadCapabilities", null, false);
                FWAppObj.FWHost.HostState = HostState.READY;
            }
            
        }
        /// <summary>
        /// Sets only the FOD spec flag and the decoded mode. QIAppmodeTPT and the stored
        /// certification are left as they were. Neither C3Fod1_3 nor BPP has a case in
        /// GetTestCaseList, so a tree built after this call is empty.
        /// </summary>
        public void PutSelectedFODSpecMode(bool IsFOD_1_3Enabled)
        {
            QIHelper.IsFOD_1_3Enabled = IsFOD_1_3Enabled;
            if(IsFOD_1_3Enabled)
                DecodeHelper.DecodedAppmode = QIAppMode.C3Fod1_3;
            else
                DecodeHelper.DecodedAppmode = QIAppMode.BPP;
        }
        /// <summary>
        /// Searches the whole authentication message list without stopping early, so when several
        /// device certificates are present, the last one wins. For example, [DeviceCertificate A,
        /// other, DeviceCertificate B] uses B. With none present, an empty string is returned.
        /// </summary>
        public string GetSaveCertificate()
        {
            string resultData = "";
            CertificateEngine m_TestCeEngine = new CertificateEngine();
            AuthMsg deviceCert = null;
            for (int i = 0; i < ModuleHelperTPT.m_controllerHelper.m_c3EngineTPT.objtesterComm.m_StrmSrv.AuthMsgList.Count; i++)
            {
                if (ModuleHelperTPT.m_controllerHelper.m_c3EngineTPT.objtesterComm.m_StrmSrv.AuthMsgList[i].AuthMsgType == AuthenticationMsgType.DeviceCertificate)
                    deviceCert = ModuleHelperTPT.m_controllerHelper.m_c3EngineTPT.objtesterComm.m_StrmSrv.AuthMsgList[i];
            }
            if (deviceCert != null)
                resultData = m_TestCeEngine.CreateCertificates(deviceCert, CertificateEngine.DUTName, true);
            return resultData;
        }
        public CertificateModel GetReadCertificate(string Dutname)
        {
            CertificateModel certificatesModel = new CertificateModel();
            return certificatesModel;

        }
         public void GetStopreadingCertificate()
        {

        }
        public string GetTBSCalculationBytes()
        {
            string resultData = "";
            return resultData;

        }
        public string GetCertificateChainHashBytes()
        {
            string resultData = "";
            return resultData;

        }
        public string GetValidatorTestExecutionResult(string testName)
        {
            string resultData = "";
            return resultData;
        }
        public string GetValidatorTestExecutionResult_1_2_4(string testName)
        {
            string resultData = "";
             return resultData;
        }
        public void PutAutomationTestResult()
        {

        }
        public void PutClearBsutSdf()
        {

        }
        public String PostPrmcPoolData(string PrmcPoolData)
        {
            return ModuleHelperTPT.m_controllerHelper.getDataFromCSVFileForPtmcData(PrmcPoolData);
        }
      
        /// <summary>
        /// Decides whether tests of a mode belong in the tree. The decision rests on the stored
        /// certification, which MC edit mode replaces with BPP. An MPP-family certification accepts
        /// modes that pass the MPP check. A BPP/EPP-family certification accepts modes that pass
        /// the BPP/EPP check directly, or failing that, one of the profile pairings below.
        /// Everything else returns false.
        /// </summary>
        private bool ShouldMoiBeAdded(QIAppMode moiName)
        {
           
            var appMode = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.TC_MOI_Certification);
            if (FWAppObj.FWHost?.PropertyBag.GetPropertyValue(PropertyItem.EnableMCEditMode))
            {                
                    appMode = QIAppMode.BPP;
            }
            if (StaticHelpers.VerifyMPPCertification(_certFilter: appMode))
            {
                if (StaticHelpers.VerifyMPPCertification(DutProfile.NONE, moiName, DutProfile.NONE, QIAppMode.NONE))
                    return true;
            }
            else if (StaticHelpers.VerifyBPPEPPCertification(_certFilter: appMode))
            {
                if (StaticHelpers.VerifyBPPEPPCertification(DutProfile.NONE, moiName, DutProfile.NONE, QIAppMode.NONE))
                    return true;
                else
                {
                    // The pairings pass the current DUT profile together with BPP and BPP_V_2_0_1
                    // or BPP_V1_3_3, then with EPP and EPP_V_2_0_1, EPP_V1_3_3, BPP_V_2_0_1 or
                    // BPP_V1_3_3. The first check that passes returns true.
                    if (StaticHelpers.VerifyBPPEPPCertification(QIHelper._dutProfileTPT, moiName, DutProfile.BPP, QIAppMode.BPP_V_2_0_1) ||
                        StaticHelpers.VerifyBPPEPPCertification(QIHelper._dutProfileTPT, moiName, DutProfile.BPP, QIAppMode.BPP_V1_3_3))
                        return true;
                    else if (StaticHelpers.VerifyBPPEPPCertification(QIHelper._dutProfileTPT, moiName, DutProfile.EPP, QIAppMode.EPP_V_2_0_1) ||
                        StaticHelpers.VerifyBPPEPPCertification(QIHelper._dutProfileTPT, moiName, DutProfile.EPP, QIAppMode.EPP_V1_3_3) ||
                        StaticHelpers.VerifyBPPEPPCertification(QIHelper._dutProfileTPT, moiName, DutProfile.EPP, QIAppMode.BPP_V_2_0_1))
                        return true;
                    else if(StaticHelpers.VerifyBPPEPPCertification(QIHelper._dutProfileTPT, moiName, DutProfile.EPP, QIAppMode.BPP_V1_3_3))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Stores the UI's mode choice directly on the host. UpdateProjectConfigStaticFields can
        /// overwrite it later from the tester configuration.
        /// </summary>
        public void CTSorSimpleMode(bool selectedMode)
        {
            FWAppObj.FWHost.isSimpleMode = selectedMode;
        }
        public void PutEsdfData(ESDFModel obj)
        {
            // obj is not read after this call. The values below are extracted from
            // AppController.projectConfiguration.EsdfConfigurationModel.
            obj.MapEsdfElements();
            // The decoded mode and the DUT profile are read straight from the mapped ESDF. The
            // decoded mode is then stored as the certification filter and the TPT app mode.
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.DigitalPing_Cert, out DecodeHelper.DecodedAppmode);
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.PowerProfile, out QIHelper._dutProfileTPT);
            FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.TC_MOI_Certification, DecodeHelper.DecodedAppmode);
            QIAppmodeTPT = DecodeHelper.DecodedAppmode;

        }
        /// <summary>
        /// Only ESDF data coming from an edit is checked. Other loads report success without any
        /// comparison. Edited data is first converted into its dictionary model, and the result
        /// then depends on IntelligenceToIdentifyTestCaseChanges.
        /// </summary>
        public EsdfDataResponse PutVerifyEsdfData(ESDFModel eSDFdata)
        {
            EsdfDataResponse response = new EsdfDataResponse();
            if (eSDFdata.isFromEdit)
            {
                eSDFdata.eSDFHelper.ConvertClientESDFToDictModel(eSDFdata);
                if (IntelligenceToIdentifyTestCaseChanges(eSDFdata))
                {
                    response.status = true;
                    response.statusMessage = "Loaded Successfully";
                }
                else
                {
                    response.status = false;
                    response.statusMessage = "Not Loaded Successfully";
                }
            }
            else
            {
                response.status = true;
                response.statusMessage = "Loaded Successfully";
            }
            return response;
        }


        /// <summary>
        /// Copies project configuration values into the shared statics used during runs: popup
        /// enable, DUT name, charge-control support, maximum power, repeat count and simple mode.
        /// It also tidies the tester configuration before writing it back.
        /// </summary>
        public void UpdateProjectConfigStaticFields()
        {
            CommonHelper.Enable_Popup = AppController.projectConfiguration.TesterConfigurationModel.isCoilPlacePopupEnabled;

            CommonHelper.strDUTname = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<string>(ESDFElement.Manufacturer_Name);
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(
                ESDFElement.Iprx_Charge_Ctrl_Support,
                out QIHelper.prxChargeStatus_support_MPTPT,
                ESDFComboBoxEntries.Support_Ptmc_Pool);

            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(
                ESDFElement.Maximum_Power,
                out QIHelper.maxPower_MPTPT);

            CommonHelper.RepeatCount = AppController.projectConfiguration.TesterConfigurationModel.repCount;
            FWAppObj.FWHost.isSimpleMode = AppController.projectConfiguration.TesterConfigurationModel.isSimpleMode;
            var config = AppController.projectConfiguration.TesterConfigurationModel;
            // Both values are rounded to two decimals with Math.Round's default to-even rule for
            // midpoints, so 12.3456 becomes 12.35.
            config.referenceQuality = Math.Round(config.referenceQuality, 2);
            config.referenceResonance = Math.Round(config.referenceResonance, 2);
            // A null valmedex list makes the comparison false and stays null. Only an existing
            // empty list is replaced with the "Active" defaults.
            if (AppController.projectConfiguration.TesterConfigurationModel.valmedex?.Count == 0)
            {
                config.valmedex = config.GetValmedexDefaultInitialization("Active");
            }
            AppController.projectConfiguration.SetTesterConfig(config);
        }
        /// <summary>
        /// Compares the tests possible for the decoded mode with the tests possible under the
        /// edited ESDF values, and CommonHelper returns which tests would be removed. If the
        /// changes are acceptable and the user answers Yes, those tests are dropped from the shared
        /// list and the kept results, and the report is updated with the new ESDF. It returns false
        /// only when the changes are acceptable but the user did not answer Yes; every other
        /// outcome returns true.
        /// </summary>
        public static bool IntelligenceToIdentifyTestCaseChanges(ESDFModel obj)
        {
            bool retVal = true;
            List<ComplianceTestEnum> filteredRemovedTestNames;
            List<QiTestCaseModel> allPossibleTestCases = ModuleHelperTPT.FilterAllTestCases(DecodeHelper.DecodedAppmode);
            TestCaseFilterInfo testCaseFilterInfo = ModuleHelperTPT.GetDefaultTestCaseFilterInfo();
            testCaseFilterInfo.IsEsdfFilterRequired = true;
            testCaseFilterInfo.requiredESDFValues = obj.AllESDFFields;
            List<QiTestCaseModel> allPossibleCasesWithCurrentESDF = testCaseFilterInfo.GetFilteredTestCases();

            var detectedResult = CommonHelper.IntelligenceToIdentifyTestCaseChanges(obj, allPossibleTestCases, allPossibleCasesWithCurrentESDF, out filteredRemovedTestNames);
            if (detectedResult.ESDFchangesAreOK && detectedResult.dialogUserOption == System.Windows.Forms.DialogResult.Yes)
            {
                // Every entry of AllMoiTestList is trimmed. An empty list leaves nothing to trim.
                foreach (var moiTests in CommonHelper.AllMoiTestList.Values)
                    moiTests.RemoveAll(x => filteredRemovedTestNames.Contains(x.TestCaseEnum));
                // Results already kept for removed tests are deleted too, so they do not appear in
                // the updated report.
                CommonHelper.resultsKeeper.RemoveAll(x => filteredRemovedTestNames.Contains(x.updatedTestCaseDetails.TestCaseEnum));
                // Two separate clones are made. The backup stays untouched for the restore, and
                // the temporary copy takes the edited fields just long enough for the report
                // update.
                var esdfModelBackUp = AppController.projectConfiguration.EsdfConfigurationModel.DeepClone();
                var tempModel = esdfModelBackUp.DeepClone();
                try
                {
                    tempModel.AllESDFFields = obj.AllESDFFields;
                    tempModel.Esdf_Elements = obj.Esdf_Elements;
                    AppController.projectConfiguration.SetEsdfConfig(tempModel);
                    ModuleHelperTPT.m_controllerHelper.m_c3EngineTPT.UpdateParentValuestoReport(FWAppObj.FWHost.ParentReprtFolder);
                }
                finally
                {
                    // The finally block restores the backup even if the report update throws, and
                    // any such exception still propagates. As a result, this method never leaves
                    // the edited ESDF in the project configuration.
                    AppController.projectConfiguration.SetEsdfConfig(esdfModelBackUp);
                }
            }
            else
            {
                if (detectedResult.ESDFchangesAreOK)
                    retVal = false;
            }
            return retVal;
        }
        /// <summary>
        /// Formats each default code as uppercase hex with "0x" and at least four digits, joined by
        /// commas, so [26, 4660] gives "0x001A,0x1234". PadLeft does not cut longer values. A null
        /// list makes string.Join throw, which is logged and returns an empty string.
        /// </summary>
        public string GetDefaultPrmcPoolData()
        {
            string returnValue = "";
            try
            {
                returnValue = string.Join(",", AppController.DefaultMCcode?.ConvertAll(x => "0x" + x.ToString("X").PadLeft(4, '0')));
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, MethodBase.GetCurrentMethod().Name + ex.Message);
            }
            return returnValue;
        }
        public string GetRandomConfigurableData()
        {
            string returnValue = "";
            try
            {
                var data = ModuleHelperTPT.ConfigureRandomPTMC();
                // Uses the same hex format as GetDefaultPrmcPoolData, applied to a newly generated
                // random set. A null set or any failure is logged and gives an empty string.
                returnValue = string.Join(",", data?.ConvertAll(x => "0x" + x.ToString("X").PadLeft(4, '0')));
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, MethodBase.GetCurrentMethod().Name + ex.Message);
                return returnValue = string.Empty;
            }
            return returnValue;
        }
        public string PutNonceData(string nonceData)
        {
    		return "";
        }

        public void RuntimeConfiguraitons(RuntimeConfiguration runtimeConfiguration)
        {
            // Only the seed is taken from the runtime configuration. If RandomSeed is null the
            // seed becomes 0, and text that is not a whole number throws without being caught
            // here.
            AppController.projectConfiguration.TesterConfigurationModel.randomSeed = Convert.ToInt32(runtimeConfiguration.RandomSeed);

        }
    }
}
