/*
 * Builds the tree of test-selection nodes that the user interface offers for choosing transmitter
 * compliance tests, grouped by test-specification family. GetTestCaseList first turns the
 * power-profile string into a list of accepted profiles. It then fills one dictionary per family:
 * when the host is READY, the decoded app mode picks a single family to load through
 * ModuleHelperTPR and refreshes that family's counters in CommonHelper; otherwise the already
 * loaded CommonHelper.AllMoiTestList is sorted into the families by key. Each non-empty family
 * becomes root, group and leaf nodes, either built here or handed to CommonHelper.MapTCToUiModel,
 * and a count taken from the finished tree is written back to CommonHelper. The method reads and
 * writes static state in QIHelper, CommonHelper and DecodeHelper, so its result depends on what
 * was set there before the call.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using QiDataResultsModel.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR
{
    public partial class TestConfigurationTPR : iUITestConfiguration
    {


        /// <summary>
        /// Takes a power profile such as "BPP", "EPP", "EPP5", "MPP" or "APP". The strings are
        /// compared exactly and case-sensitively, so "bpp" or any unlisted value matches no branch:
        /// QIHelper._dutProfile keeps its previous value and the accepted-profile list stays empty.
        /// Each root built in this method is added only when at least one group under it has a
        /// test, so the returned list can be empty.
        /// </summary>
        public List<TestSelectionNode> GetTestCaseList(string powerProfile)
        {
            // Accepted SupportedPowerProfile values. In this method they are checked only when
            // building the V1.3 leaves, where a test whose iSupportProfile is not in this list is
            // left out.
            List<SupportedPowerProfile> supportedPowerProfiles = new List<SupportedPowerProfile>();
            // The coil and position filters in CommonHelper are replaced with new empty lists on
            // every call, before any test is loaded, so entries from an earlier call are discarded
            // here.
            QiDataResultsModel.CommonHelper.CoilFilter = new List<string>();
            QiDataResultsModel.CommonHelper.PositionFilter = new List<string>();
            // BPP accepts its own profile, the two BPP_A11 variants and Common, and records BPP as
            // the device profile in QIHelper._dutProfile.
            if (powerProfile == "BPP")
            {
                QIHelper._dutProfile = DutProfile.BPP;
                supportedPowerProfiles.Add(SupportedPowerProfile.BPP);
                supportedPowerProfiles.Add(SupportedPowerProfile.BPP_A11_eSIM);
                supportedPowerProfiles.Add(SupportedPowerProfile.BPP_A11_LP);
                supportedPowerProfiles.Add(SupportedPowerProfile.Common);
            }

            else if (powerProfile == "EPP")
            {
                // EPP accepts EPP, BPP_A11_eSIM, EPP_A11_PL and Common. Example: with "EPP", a
                // V1.3 test marked BPP_A11_LP is dropped, while one marked Common is kept.
                QIHelper._dutProfile = DutProfile.EPP;
                supportedPowerProfiles.Add(SupportedPowerProfile.EPP);
                supportedPowerProfiles.Add(SupportedPowerProfile.BPP_A11_eSIM);
                supportedPowerProfiles.Add(SupportedPowerProfile.EPP_A11_PL);
                supportedPowerProfiles.Add(SupportedPowerProfile.Common);
            }
            else if (powerProfile == "EPP5")
            {
                // EPP5 accepts EPP_5W together with BPP_A11_LP, EPP_A11_PL and Common, so it
                // shares no A11 variant exactly with BPP.
                QIHelper._dutProfile = DutProfile.EPP5;
                supportedPowerProfiles.Add(SupportedPowerProfile.EPP_5W);
                supportedPowerProfiles.Add(SupportedPowerProfile.BPP_A11_LP);
                supportedPowerProfiles.Add(SupportedPowerProfile.EPP_A11_PL);
                supportedPowerProfiles.Add(SupportedPowerProfile.Common);
            }
            else if (powerProfile == "MPP" || powerProfile == "APP")
            {
                // MPP and APP both accept only the MPP profile, so Common tests are not accepted
                // for them. Unlike the other branches, this one does not set QIHelper._dutProfile.
                supportedPowerProfiles.Add(SupportedPowerProfile.MPP);
            }
            // Root nodes returned to the caller, in the order the blocks below run: V1.2.4, V1.3,
            // PPDE V1.1, PPDE V2.0 and SyreZo. After those, the V1.3.3 and later families are
            // passed to MapTCToUiModel along with this list.
            List<TestSelectionNode> TCLists = new List<TestSelectionNode>();
            // One bucket per family, keyed by app mode. All start empty, and a bucket that stays
            // empty produces no node, because every block below first checks Count > 0.
            Dictionary<QIAppMode, List<TestCaseDetails>> c3v1_2_4_TestList = new Dictionary<QIAppMode, List<TestCaseDetails>>();
            Dictionary<QIAppMode, List<TestCaseDetails>> v1_3TestList = new Dictionary<QIAppMode, List<TestCaseDetails>>();
            Dictionary<QIAppMode, List<TestCaseDetails>> v13TestList = new Dictionary<QIAppMode, List<TestCaseDetails>>();
            Dictionary<QIAppMode, List<TestCaseDetails>> ppdeTestList = new Dictionary<QIAppMode, List<TestCaseDetails>>();
            Dictionary<QIAppMode, List<TestCaseDetails>> ppde2_0TestList = new Dictionary<QIAppMode, List<TestCaseDetails>>();
            Dictionary<QIAppMode, List<TestCaseDetails>> techDevopsTestsList = new Dictionary<QIAppMode, List<TestCaseDetails>>();

            // The V2.0, V2.1, V2.2 and V2.3/V2.4 buckets are filled only on the READY path. The
            // sorting loop used for other host states has no branch for them.
            Dictionary<QIAppMode, List<TestCaseDetails>> v20TestList = new Dictionary<QIAppMode, List<TestCaseDetails>>();
            Dictionary<QIAppMode, List<TestCaseDetails>> v21TestList = new Dictionary<QIAppMode, List<TestCaseDetails>>();
            Dictionary<QIAppMode, List<TestCaseDetails>> v22andV23TestList = new Dictionary<QIAppMode, List<TestCaseDetails>>();
            Dictionary<QIAppMode, List<TestCaseDetails>> v22andV23andV24TestList = new Dictionary<QIAppMode, List<TestCaseDetails>>();
            // On the READY path the MPP bucket takes the Tx_MPP, Tx_MPP_DataModel, WPC V2.5 and
            // V2.6 modes. When sorting the loaded list, it takes only the Tx_MPP key.
            Dictionary<QIAppMode, List<TestCaseDetails>> mppTestList = new Dictionary<QIAppMode, List<TestCaseDetails>>();

            // At rest (READY) the decoded app mode alone picks which family is loaded, so only
            // one of the bucket dictionaries below gets filled in that path.
            QIAppMode DecodedAppMode = DecodeHelper.DecodedAppmode;
            // In any host state other than READY, loading and licence checks are skipped entirely
            // and CommonHelper.AllMoiTestList is reused, so the tree then reflects whatever that
            // list holds at the time of the call.
            if (FWAppObj.FWHost.HostState == HostState.READY)
            {

                switch (DecodedAppMode)
                {
                    // Every case follows the same steps. It loads the family, resets that family's
                    // count field in CommonHelper, stores GetAllTestCount_TPR() in
                    // TotalMOITestCaseCountWithoutCoil, then adds up the number of tests across
                    // every mode in the loaded dictionary. Example: two modes holding 12 and 5
                    // tests set the family count to 17.
                    case QIAppMode.V_1_2_4:

                        // Without a valid V1.2.4 BPP or EPP licence the bucket stays empty,
                        // TotalTestCaseCount ends at 0, and no V1.2.4 node is built below.
                        if (AppController.IsLicenseValid(C3_hardwareLicense.QI_V1_2_4_BPP) || AppController.IsLicenseValid(C3_hardwareLicense.QI_V1_2_4_EPP))
                        {
                            c3v1_2_4_TestList = ModuleHelperTPR.Get_All_C3Tests(true);

                        }

                        CommonHelper.TotalTestCaseCount = 0;
                        CommonHelper.TotalMOITestCaseCountWithoutCoil = 0;

                        // This value comes from GetAllTestCount_TPR rather than from the loaded
                        // dictionary, so it is set even when the licence check left the bucket
                        // empty.
                        CommonHelper.TotalMOITestCaseCountWithoutCoil = GetAllTestCount_TPR();

                        // The family count is the sum of list sizes over all keys, so a test
                        // listed under two modes is counted twice.
                        foreach (KeyValuePair<QIAppMode, List<TestCaseDetails>> item in c3v1_2_4_TestList)
                        {
                            CommonHelper.TotalTestCaseCount += item.Value.Count;
                        }
                        break;
                    case QIAppMode.V_1_3:

                        // V1.3 needs any one of the BPP, EPP5 or EPP V1.3 licences, and its total
                        // goes to TotalTestCaseCountV13.
                        if (AppController.IsLicenseValid(C3_hardwareLicense.QI_V1_3_BPP) || AppController.IsLicenseValid(C3_hardwareLicense.QI_V1_3_EPP5) || AppController.IsLicenseValid(C3_hardwareLicense.QI_V1_3_EPP)) v1_3TestList = ModuleHelperTPR.Get_All_C3Tests_V1_3(true);

                        CommonHelper.TotalTestCaseCountV13 = 0;
                        CommonHelper.TotalMOITestCaseCountWithoutCoil = 0;
                        CommonHelper.TotalMOITestCaseCountWithoutCoil = GetAllTestCount_TPR();
                        foreach (KeyValuePair<QIAppMode, List<TestCaseDetails>> item in v1_3TestList)
                        {
                            CommonHelper.TotalTestCaseCountV13 += item.Value.Count;
                        }
                        break;
                    // V1.3.3 and every later family in this switch are loaded without a licence
                    // check in this method. The V1.3.3 total goes to TotalTestCaseCountV133.
                    case QIAppMode.V_1_3_3:
                        // The V1.3.3 and later families are loaded with QIHelper.QIAppmode rather
                        // than with DecodedAppMode from the switch. The two must agree, or the
                        // list loaded will not match this case.
                        v13TestList = ModuleHelperTPR.GetAllTestList(true, QIHelper.QIAppmode);
                        CommonHelper.TotalTestCaseCountV133 = 0;
                        CommonHelper.TotalMOITestCaseCountWithoutCoil = 0;

                        CommonHelper.TotalMOITestCaseCountWithoutCoil = GetAllTestCount_TPR();
                        foreach (KeyValuePair<QIAppMode, List<TestCaseDetails>> item in v13TestList)
                        {
                            CommonHelper.TotalTestCaseCountV133 += item.Value.Count;
                        }
                        break;
                    case QIAppMode.Quavilor_PPDE:

                        // PPDE V1.1 and PPDE V2.0 each need their own licence. Their totals go to
                        // TotalTestCaseCountPpdeV11 and TotalTestCaseCountPpdeV2_0.
                        if (AppController.IsLicenseValid(C3_hardwareLicense.Quavilor_V1_1_PPDE)) ppdeTestList = ModuleHelperTPR.Get_All_PpdeTests(true);

                        CommonHelper.TotalTestCaseCountPpdeV11 = 0;
                        CommonHelper.TotalMOITestCaseCountWithoutCoil = 0;
                        CommonHelper.TotalMOITestCaseCountWithoutCoil = GetAllTestCount_TPR();
                        foreach (KeyValuePair<QIAppMode, List<TestCaseDetails>> item in ppdeTestList)
                        {
                            CommonHelper.TotalTestCaseCountPpdeV11 += item.Value.Count;
                        }
                        break;

                    case QIAppMode.Quavilor_PPDE_2_0:

                        if (AppController.IsLicenseValid(C3_hardwareLicense.Quavilor_PPDE_V2_0)) ppde2_0TestList = ModuleHelperTPR.Get_All_Ppde_2_0Tests(true);

                        CommonHelper.TotalTestCaseCountPpdeV2_0 = 0;
                        CommonHelper.TotalMOITestCaseCountWithoutCoil = 0;
                        CommonHelper.TotalMOITestCaseCountWithoutCoil = GetAllTestCount_TPR();
                        foreach (KeyValuePair<QIAppMode, List<TestCaseDetails>> item in ppde2_0TestList)
                        {
                            CommonHelper.TotalTestCaseCountPpdeV2_0 += item.Value.Count;
                        }
                        break;


                    case QIAppMode.Technology_Development:

                        // Technology development tests are loaded with no licence check, unlike
                        // the licence-gated families above.
                        techDevopsTestsList = ModuleHelperTPR.GetAllTechDevelopmentTests(true);

                        CommonHelper.TotalTestCaseCountTechDevops = 0;
                        CommonHelper.TotalMOITestCaseCountWithoutCoil = 0;
                        CommonHelper.TotalMOITestCaseCountWithoutCoil = GetAllTestCount_TPR();
                        foreach (KeyValuePair<QIAppMode, List<TestCaseDetails>> item in techDevopsTestsList)
                        {
                            CommonHelper.TotalTestCaseCountTechDevops += item.Value.Count;
                        }
                        break;
                    // The WPC V2.0 data-model total is stored in TotalTestCaseCountV200.
                    case QIAppMode.Tx_WPCV2_0_DataModel:
                        v20TestList = ModuleHelperTPR.GetAllTestList(true, QIHelper.QIAppmode);
                        CommonHelper.TotalTestCaseCountV200 = 0;
                        CommonHelper.TotalMOITestCaseCountWithoutCoil = 0;
                        CommonHelper.TotalMOITestCaseCountWithoutCoil = GetAllTestCount_TPR();
                        foreach (KeyValuePair<QIAppMode, List<TestCaseDetails>> item in v20TestList)
                        {
                            CommonHelper.TotalTestCaseCountV200 += item.Value.Count;
                        }
                        break;
                    // The V2.1 total is written to TotalTestCaseCountV20, and the V2.2 total in
                    // the next case to TotalTestCaseCountV21. Readers of those fields therefore
                    // get the counts of these modes.
                    case QIAppMode.V_2_1:
                        v21TestList = ModuleHelperTPR.GetAllTestList(true, QIHelper.QIAppmode);
                        CommonHelper.TotalTestCaseCountV20 = 0;
                        CommonHelper.TotalMOITestCaseCountWithoutCoil = 0;
                        CommonHelper.TotalMOITestCaseCountWithoutCoil = GetAllTestCount_TPR();
                        foreach (KeyValuePair<QIAppMode, List<TestCaseDetails>> item in v21TestList)
                        {
                            CommonHelper.TotalTestCaseCountV20 += item.Value.Count;
                        }
                        break;
                    case QIAppMode.V_2_2:
                        v22andV23TestList = ModuleHelperTPR.GetAllTestList(true, QIHelper.QIAppmode);
                        CommonHelper.TotalTestCaseCountV21 = 0;
                        CommonHelper.TotalMOITestCaseCountWithoutCoil = 0;
                        CommonHelper.TotalMOITestCaseCountWithoutCoil = GetAllTestCount_TPR();
                        foreach (KeyValuePair<QIAppMode, List<TestCaseDetails>> item in v22andV23TestList)
                        {
                            CommonHelper.TotalTestCaseCountV21 += item.Value.Count;
                        }
                        break;
                    // WPC V2.3 and V2.4 share one bucket and one counter, TotalTestCaseCountV22.
                    // Whichever of the two is decoded, the list is loaded for QIHelper.QIAppmode.
                    case QIAppMode.Tx_WPCV2_4:
                    case QIAppMode.Tx_WPCV2_3:
                        v22andV23andV24TestList = ModuleHelperTPR.GetAllTestList(true, QIHelper.QIAppmode);
                        CommonHelper.TotalTestCaseCountV22 = 0;
                        CommonHelper.TotalMOITestCaseCountWithoutCoil = 0;
                        CommonHelper.TotalMOITestCaseCountWithoutCoil = GetAllTestCount_TPR();
                        foreach (KeyValuePair<QIAppMode, List<TestCaseDetails>> item in v22andV23andV24TestList)
                        {
                            CommonHelper.TotalTestCaseCountV22 += item.Value.Count;
                        }
                        break;
                    // Four modes share the MPP bucket and TotalTestCaseCountMPP, so the count
                    // cannot tell them apart.
                    case QIAppMode.Tx_MPP:
                    case QIAppMode.Tx_MPP_DataModel:
                    case QIAppMode.Tx_WPCV2_5:
                    case QIAppMode.Tx_WPCV2_6:
                        mppTestList = ModuleHelperTPR.GetAllTestList(true, QIHelper.QIAppmode);
                        CommonHelper.TotalTestCaseCountMPP = 0;
                        CommonHelper.TotalMOITestCaseCountWithoutCoil = 0;
                        CommonHelper.TotalMOITestCaseCountWithoutCoil = GetAllTestCount_TPR();
                        foreach (KeyValuePair<QIAppMode, List<TestCaseDetails>> item in mppTestList)
                        {
                            CommonHelper.TotalTestCaseCountMPP += item.Value.Count;
                        }
                        break;
                    // Any other decoded mode is treated like V1.2.4 and falls back to the
                    // licence-gated V1.2.4 set.
                    default:

                        // This path writes the same fields as the V1.2.4 case, so after an
                        // unlisted mode, TotalTestCaseCount holds V1.2.4 counts.
                        if (AppController.IsLicenseValid(C3_hardwareLicense.QI_V1_2_4_BPP) || AppController.IsLicenseValid(C3_hardwareLicense.QI_V1_2_4_EPP))
                        {
                            c3v1_2_4_TestList = ModuleHelperTPR.Get_All_C3Tests(true);

                        }

                        CommonHelper.TotalTestCaseCount = 0;
                        CommonHelper.TotalMOITestCaseCountWithoutCoil = 0;

                        CommonHelper.TotalMOITestCaseCountWithoutCoil = GetAllTestCount_TPR();

                        foreach (KeyValuePair<QIAppMode, List<TestCaseDetails>> item in c3v1_2_4_TestList)
                        {
                            CommonHelper.TotalTestCaseCount += item.Value.Count;
                        }
                        break;
                }

            }
            else
            {
                // Sorts the loaded list into the family buckets by key. Keys that match none of
                // the branches, such as the V2.x and MPP data-model modes, are dropped and appear
                // nowhere in the tree. The counters in CommonHelper are not touched on this path.
                foreach (KeyValuePair<QIAppMode, List<TestCaseDetails>> item in CommonHelper.AllMoiTestList)
                {
                    // The V1.0, V1.1 and both V1.2.4 keys all go into the V1.2.4 bucket, so they
                    // appear as separate groups under one V1.2.4 root.
                    if (item.Key == QIAppMode.Tx_WPCV1_2_4 || item.Key == QIAppMode.Tx_WPCV1_0 || item.Key == QIAppMode.Tx_WPCV1_1 || item.Key == QIAppMode.V_1_2_4)
                    {
                        // Dictionary.Add throws ArgumentException if the same key reaches a bucket
                        // twice.
                        c3v1_2_4_TestList.Add(item.Key, item.Value);
                    }
                    else if (item.Key == QIAppMode.Quavilor_PPDE)
                    {
                        ppdeTestList.Add(item.Key, item.Value);
                    }
                    else if (item.Key == QIAppMode.Quavilor_PPDE_2_0)
                    {
                        ppde2_0TestList.Add(item.Key, item.Value);
                    }
                    else if (item.Key == QIAppMode.V_1_3 || (item.Key >= QIAppMode.BPP_V1_3 && item.Key <= QIAppMode.BPP_EPP_EPP5_V1_3))
                    {
                        v1_3TestList.Add(item.Key, item.Value);
                    }
                    else if (item.Key == QIAppMode.V_1_3_3 || (item.Key >= QIAppMode.BPP_V1_3_3 && item.Key <= QIAppMode.BPP_EPP_EPP5_V1_3_3))
                    {
                        v13TestList.Add(item.Key, item.Value);
                    }
                    else if (item.Key == QIAppMode.Technology_Development)
                    {
                        techDevopsTestsList.Add(item.Key, item.Value);
                    }
                    else if (item.Key == QIAppMode.Tx_MPP)
                    {
                        mppTestList.Add(item.Key, item.Value);
                    }
                }
            }
            List<TestSelectionNode> nodes = new List<TestSelectionNode>();
            // The V1.2.4 family keeps one group per app mode, in the dictionary's enumeration
            // order, instead of regrouping tests by chapter as V1.3 does.
            if (c3v1_2_4_TestList != null && c3v1_2_4_TestList.Count > 0)
            {
                // The lock is taken on the dictionary instance itself, so it excludes only other
                // code that locks that same instance while the nodes are built.
                lock (c3v1_2_4_TestList)
                {
                    foreach (QIAppMode item in c3v1_2_4_TestList.Keys)
                    {
                        // Modes for which ShouldMoiBeAdded returns false are skipped together with
                        // all their tests.
                        if (ShouldMoiBeAdded(item))
                        {
                            List<TestSelectionNode> uinodes = new List<TestSelectionNode>();
                            foreach (TestCaseDetails testdata in c3v1_2_4_TestList[item])
                            {
                                TestSelectionNode nd = new TestSelectionNode();
                                // Key and Title are both the display name, so two tests with the
                                // same name in one group give two nodes with equal keys.
                                nd.Key = testdata.DisplayName;
                                nd.Title = testdata.DisplayName;
                                // HostOnly tests leave TestNotification unset here. Every other
                                // notification value is shown by its enum name.
                                if (testdata.TestResultObject.Testnotification != TestNotification.HostOnly)
                                    nd.TestNotification = testdata.TestResultObject.Testnotification.ToString();
                                nd.CoilType = testdata.TestResultObject.TestCoilType;
                                uinodes.Add(nd);
                            }
                            // A group is added only if it has at least one test. This family does
                            // no profile filtering, so an empty group can only come from an empty
                            // list in the bucket.
                            if (uinodes.Count > 0)
                            {
                                string certified = "";
                                // Within V1.2.4, only the WPC V1.2.4 and V1.0 groups carry the
                                // Certified tag. Other groups, such as V1.1 and V_1_2_4, are shown with
                                // an empty tag.
                                if (item == QIAppMode.Tx_WPCV1_2_4 || item == QIAppMode.Tx_WPCV1_0)
                                    certified = "Certified";
                                // The group's key and title are both the mode's enum description,
                                // taken from EnumHelper.GetEnumDescription with true.
                                TestSelectionNode wpcNode = new TestSelectionNode
                                {
                                    Key = EnumHelper.GetEnumDescription(item, true),
                                    Title = EnumHelper.GetEnumDescription(item, true),
                                    TestNotification = certified,
                                    Children = uinodes
                                };
                                nodes.Add(wpcNode);
                            }
                        }
                    }
                }
                // The root is created every time, but it is added to TCLists only when at least
                // one group survived the filter.
                TestSelectionNode node = new TestSelectionNode();
                if (nodes.Count > 0)
                {
                    node.Key = "Power Transmitter Compliance Test Cases V1.2.4";

                    node.Title = "Power Transmitter Compliance Test Cases V1.2.4";
                    node.Children = nodes;
                    TCLists.Add(node);
                }
            }

            nodes = new List<TestSelectionNode>();
            // V1.3 pools the tests of every accepted mode into one list and regroups them with
            // filterQiTestcases, so tests from different V1.3 modes can land in the same chapter
            // group.
            if (v1_3TestList != null && v1_3TestList.Count > 0)
            {
                lock (v1_3TestList)
                {
                    List<TestCaseDetails> tcs = new List<TestCaseDetails>();
                    foreach (KeyValuePair<QIAppMode, List<TestCaseDetails>> item in v1_3TestList)
                    {

                        if (ShouldMoiBeAdded(item.Key))
                            tcs.AddRange(item.Value);
                    }
                    // filterQiTestcases returns groups keyed by string, and each key is later
                    // parsed as a CTS_ChapterGroup name.
                    var tcCollection = ModuleHelperTPR.filterQiTestcases(tcs);
                    foreach (KeyValuePair<string, List<TestCaseDetails>> item in tcCollection)
                    {
                        List<TestSelectionNode> uitcs = new List<TestSelectionNode>();
                        var tmptcs = item.Value;
                        foreach (TestCaseDetails testdata in tmptcs)
                        {
                            TestSelectionNode tcnode = new TestSelectionNode();
                            tcnode.Key = testdata.DisplayName;
                            tcnode.Title = testdata.DisplayName;
                            if (testdata.TestResultObject.Testnotification != TestNotification.HostOnly)
                                tcnode.TestNotification = testdata.TestResultObject.Testnotification.ToString();
                            // Only this family adds the coil type as an extra tag, on top of
                            // setting CoilType.
                            tcnode.AdditionalTags.Add(testdata.TestResultObject.TestCoilType.ToString());
                            tcnode.CoilType = testdata.TestResultObject.TestCoilType;
                            // The power-profile filter is applied only here. Example: with "BPP",
                            // a test whose iSupportProfile is EPP_A11_PL is left out, while one
                            // marked Common stays. With a profile string that matched no branch,
                            // nothing passes, every chapter group is empty and no V1.3 root is
                            // added.
                            if (supportedPowerProfiles.Contains(testdata.TestResultObject.iSupportProfile))
                                uitcs.Add(tcnode);
                        }
                        if (uitcs.Count > 0)
                        {
                            TestSelectionNode node1 = new TestSelectionNode
                            {
                                Key = EnumHelper.GetEnumDescription((CTS_ChapterGroup)Enum.Parse(typeof(CTS_ChapterGroup), item.Key.ToString()), true),
                                Title = EnumHelper.GetEnumDescription((CTS_ChapterGroup)Enum.Parse(typeof(CTS_ChapterGroup), item.Key.ToString()), true),
                                Children = uitcs
                            };
                            nodes.Add(node1);
                        }
                    }

                    // Unlike V1.2.4, the Certified tag sits on the V1.3 root rather than on
                    // individual groups.
                    TestSelectionNode node = new TestSelectionNode();
                    if (nodes.Count > 0)
                    {
                        node.Key = "Power Transmitter Compliance Test Cases V1.3";
                        node.Title = "Power Transmitter Compliance Test Cases V1.3";
                        node.TestNotification = "Certified";
                        node.Children = nodes;
                        TCLists.Add(node);
                    }
                }
            }

            nodes = new List<TestSelectionNode>();
            // PPDE V1.1 is built like V1.2.4, with one group per mode, but with no tag on its
            // groups or on its root.
            if (ppdeTestList != null && ppdeTestList.Count > 0)
            {
                lock (ppdeTestList)
                {
                    foreach (QIAppMode item in ppdeTestList.Keys)
                    {
                        if (ShouldMoiBeAdded(item))
                        {
                            List<TestSelectionNode> uinodes = new List<TestSelectionNode>();
                            foreach (TestCaseDetails testdata in ppdeTestList[item])
                            {
                                TestSelectionNode nd = new TestSelectionNode();
                                nd.Key = testdata.DisplayName;
                                nd.Title = testdata.DisplayName;
                                if (testdata.TestResultObject.Testnotification != TestNotification.HostOnly)
                                    nd.TestNotification = testdata.TestResultObject.Testnotification.ToString();
                                nd.CoilType = testdata.TestResultObject.TestCoilType;
                                uinodes.Add(nd);
                            }
                            if (uinodes.Count > 0)
                            {
                                TestSelectionNode wpcNode = new TestSelectionNode
                                {
                                    Key = EnumHelper.GetEnumDescription(item, true),
                                    Title = EnumHelper.GetEnumDescription(item, true),
                                    Children = uinodes
                                };
                                nodes.Add(wpcNode);
                            }
                        }
                    }
                }
                TestSelectionNode node = new TestSelectionNode();
                if (nodes.Count > 0)
                {
                    node.Key = "Power Transmitter Compliance Test Cases Quavilor PPDE V1.1";
                    node.Title = "Power Transmitter Compliance Test Cases Quavilor PPDE V1.1";
                    node.Children = nodes;
                    TCLists.Add(node);
                }
            }
            nodes = new List<TestSelectionNode>();
            // PPDE V2.0 builds its groups the same way; only its root carries the Certified tag.
            if (ppde2_0TestList != null && ppde2_0TestList.Count > 0)
            {
                lock (ppde2_0TestList)
                {
                    foreach (QIAppMode item in ppde2_0TestList.Keys)
                    {
                        if (ShouldMoiBeAdded(item))
                        {
                            List<TestSelectionNode> uinodes = new List<TestSelectionNode>();
                            foreach (TestCaseDetails testdata in ppde2_0TestList[item])
                            {
                                TestSelectionNode nd = new TestSelectionNode();
                                nd.Key = testdata.DisplayName;
                                nd.Title = testdata.DisplayName;
                                if (testdata.TestResultObject.Testnotification != TestNotification.HostOnly)
                                    nd.TestNotification = testdata.TestResultObject.Testnotification.ToString();
                                nd.CoilType = testdata.TestResultObject.TestCoilType;
                                uinodes.Add(nd);
                            }
                            if (uinodes.Count > 0)
                            {
                                TestSelectionNode wpcNode = new TestSelectionNode
                                {
                                    Key = EnumHelper.GetEnumDescription(item, true),
                                    Title = EnumHelper.GetEnumDescription(item, true),
                                    Children = uinodes
                                };
                                nodes.Add(wpcNode);
                            }
                        }
                    }
                }
                TestSelectionNode node = new TestSelectionNode();
                if (nodes.Count > 0)
                {
                    node.Key = "Power Transmitter Compliance Test Cases Quavilor PPDE V2.0";
                    node.Title = "Power Transmitter Compliance Test Cases Quavilor PPDE V2.0";
                    node.TestNotification = "Certified";
                    node.Children = nodes;
                    TCLists.Add(node);
                }
            }


            nodes = new List<TestSelectionNode>();
            // Technology development tests are shown under a root named SyreZo that is tagged
            // BetaVersion.
            if (techDevopsTestsList != null && techDevopsTestsList.Count > 0)
            {
                lock (techDevopsTestsList)
                {
                    foreach (QIAppMode item in techDevopsTestsList.Keys)
                    {
                        if (ShouldMoiBeAdded(item))
                        {
                            List<TestSelectionNode> uinodes = new List<TestSelectionNode>();
                            foreach (TestCaseDetails testdata in techDevopsTestsList[item])
                            {
                                TestSelectionNode nd = new TestSelectionNode();
                                nd.Key = testdata.DisplayName;
                                nd.Title = testdata.DisplayName;
                                if (testdata.TestResultObject.Testnotification != TestNotification.HostOnly)
                                    nd.TestNotification = testdata.TestResultObject.Testnotification.ToString();
                                nd.CoilType = testdata.TestResultObject.TestCoilType;
                                uinodes.Add(nd);
                            }
                            if (uinodes.Count > 0)
                            {
                                TestSelectionNode wpcNode = new TestSelectionNode
                                {
                                    Key = EnumHelper.GetEnumDescription(item, true),
                                    Title = EnumHelper.GetEnumDescription(item, true),
                                    Children = uinodes
                                };
                                nodes.Add(wpcNode);
                            }
                        }
                    }
                }
                TestSelectionNode node = new TestSelectionNode();
                if (nodes.Count > 0)
                {
                    node.Key = "SyreZo";
                    node.Title = "SyreZo";
                    node.TestNotification = "BetaVersion";
                    node.Children = nodes;
                    TCLists.Add(node);
                }
            }



            // From V1.3.3 on, the tests of all accepted modes in a family are pooled and passed,
            // together with TCLists and the nodes list, to CommonHelper.MapTCToUiModel. This
            // method builds no root for these families itself.
            nodes = new List<TestSelectionNode>();
            if (v13TestList != null && v13TestList.Count > 0)
            {
                lock (v13TestList)
                {
                    List<TestCaseDetails> tcs = new List<TestCaseDetails>();
                    foreach (KeyValuePair<QIAppMode, List<TestCaseDetails>> item in v13TestList)
                    {
                        if (ShouldMoiBeAdded(item.Key))
                            tcs.AddRange(item.Value);
                    }

                    CommonHelper.MapTCToUiModel(TCLists, nodes, tcs);
                }
            }

            // On the READY path, at most one of these MapTCToUiModel blocks has tests to pass,
            // because the switch fills a single bucket.
            if (v20TestList != null && v20TestList.Count > 0)
            {
                lock (v20TestList)
                {
                    List<TestCaseDetails> tcs = new List<TestCaseDetails>();
                    foreach (KeyValuePair<QIAppMode, List<TestCaseDetails>> item in v20TestList)
                    {
                        if (ShouldMoiBeAdded(item.Key))
                            tcs.AddRange(item.Value);
                    }
                    CommonHelper.MapTCToUiModel(TCLists, nodes, tcs);
                }
            }

            nodes = new List<TestSelectionNode>();
            if (v21TestList != null && v21TestList.Count > 0)
            {
                lock (v21TestList)
                {
                    List<TestCaseDetails> tcs = new List<TestCaseDetails>();
                    foreach (KeyValuePair<QIAppMode, List<TestCaseDetails>> item in v21TestList)
                    {
                        if (ShouldMoiBeAdded(item.Key))
                            tcs.AddRange(item.Value);
                    }
                    CommonHelper.MapTCToUiModel(TCLists, nodes, tcs);
                }
            }

            nodes = new List<TestSelectionNode>();
            if (v22andV23TestList != null && v22andV23TestList.Count > 0)
            {
                lock (v22andV23TestList)
                {
                    List<TestCaseDetails> tcs = new List<TestCaseDetails>();
                    foreach (KeyValuePair<QIAppMode, List<TestCaseDetails>> item in v22andV23TestList)
                    {
                        if (ShouldMoiBeAdded(item.Key))
                            tcs.AddRange(item.Value);
                    }
                    CommonHelper.MapTCToUiModel(TCLists, nodes, tcs);
                }
            }

            nodes = new List<TestSelectionNode>();
            if (v22andV23andV24TestList != null && v22andV23andV24TestList.Count > 0)
            {
                lock (v22andV23andV24TestList)
                {
                    List<TestCaseDetails> tcs = new List<TestCaseDetails>();
                    foreach (KeyValuePair<QIAppMode, List<TestCaseDetails>> item in v22andV23andV24TestList)
                    {
                        if (ShouldMoiBeAdded(item.Key))
                            tcs.AddRange(item.Value);
                    }
                    CommonHelper.MapTCToUiModel(TCLists, nodes, tcs);
                }
            }

            nodes = new List<TestSelectionNode>();
            if (mppTestList != null && mppTestList.Count > 0)
            {
                lock (mppTestList)
                {
                    List<TestCaseDetails> tcs = new List<TestCaseDetails>();
                    foreach (KeyValuePair<QIAppMode, List<TestCaseDetails>> item in mppTestList)
                    {
                        if (ShouldMoiBeAdded(item.Key))
                            tcs.AddRange(item.Value);
                    }
                    CommonHelper.MapTCToUiModel(TCLists, nodes, tcs);
                }
            }



            // The count sent to the UI is derived from the finished tree by
            // GetTotalMOITestCaseCount. The per-family totals set in the switch instead count
            // every loaded test, before ShouldMoiBeAdded and the profile filter are applied.
            CommonHelper.TotalTestCaseCount_SenttoUI = CommonHelper.GetTotalMOITestCaseCount(TCLists);
            return TCLists;
        }


    }

}
