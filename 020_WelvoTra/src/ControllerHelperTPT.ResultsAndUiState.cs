/*
 * Turns test results and shared runtime state into the node trees, status objects and saved run
 * folders that the UI reads. Flat result lists are regrouped into MOI, then chapter, then test
 * nodes, and stored or waveform test details become similar trees. At each level the parent result
 * is folded from its children through UpdateMoiTestResult, so the order of children matters. Most
 * values are read from static state on CommonHelper, QIHelper and FWAppObj.FWHost rather than
 * passed in. Some calls also write that state back: the running maximum temperature, the message
 * validity flag, the report folder path and the report-save flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using ElteNor;
using AppFrameWork;
using System.Diagnostics;
using QiDataResultsModel.Models;
using QiDataResultsModel;
using AppFrameWork.DataBaseInfo;

namespace WelvoTra
{
   public partial class ControllerHelperTPT : IcontrollerHelper
    {
        #region Public Members
        /// <summary>
        /// Regroups the first entry of inList into one MOI node holding chapter nodes, each holding
        /// the matching test rows; any later entries are ignored. When no node can be built, the
        /// input list itself is returned instead of an empty list.
        /// </summary>
        public List<TestResultsModel> segregatetoPhaseModel(List<TestResultsModel> inList)
        {
            List<TestResultsModel> compliancesStatus = new List<TestResultsModel>();
            try
            {
                // An empty list, or a first entry with no Id, skips the grouping, and the finally
                // block then hands the input straight back.
                if (inList?.Count > 0 && !String.IsNullOrEmpty(inList?.FirstOrDefault()?.Id))
                {
                    // first segregate to MOI, then to phases
                    if (FWAppObj.FWHost.AppMode == AppModule.Static && inList.First().Id != "Exerciser Capture")
                    {
                        // Grouping only happens in the Static app mode and when the first entry is
                        // not the exerciser capture entry. In the certified branch, chapters are
                        // visited in the order set by SortChaptersBySequenceOrder, not in enum
                        // order.
                        var phasesList = CommonHelper.SortChaptersBySequenceOrder(Enum.GetValues(typeof(CTS_ChapterGroup)).Cast<CTS_ChapterGroup>().ToList());
                        // The first entry's Id must be the exact name of a QIAppMode member.
                        // Otherwise Enum.Parse throws, the error is logged and the finally block
                        // returns inList unchanged.
                        var MOIType = (QIAppMode)Enum.Parse(typeof(QIAppMode), inList.First().Id);

                        //For MPP_CERTIFIED
                        if (inList?.Count > 0 && StaticHelpers.VerifyMPPCertification(DutProfile.MppSpec, QIHelper.QIAppmodeTPT) &&
                            StaticHelpers.VerifyMPPCertification(DutProfile.MppSpec, MOIType))
                        {
                            // 1. Create MOI Node
                            foreach (var item in inList.Take(1))
                            {
                                // Take(1) limits the certified branch to a single MOI node, built
                                // from the first entry only.
                                var moiNode = new TestResultsModel();
                                moiNode.DisplayString = EnumHelper.GetEnumDescription(MOIType); // Using MOI Name for UI Test display
                                moiNode.Id = moiNode.DisplayString;
                                //2. Create Chapter Node
                                foreach (var chapter in phasesList)
                                {
                                    var chapterNode = new TestResultsModel();
                                    chapterNode.DisplayString = EnumHelper.GetEnumDescription(chapter);
                                    chapterNode.Id = chapterNode.DisplayString;
                                    //3. Get test cases
                                    if (CommonHelper.AllMoiTestList?.Count > 0)
                                    {
                                        // A test case belongs to a chapter when its stored chapter
                                        // string equals the enum member's name, so the text in the
                                        // spec details must match exactly, case included.
                                        var testCaseList = CommonHelper.AllMoiTestList[MOIType].FindAll(x => x.TestDetailsfromSpecVersion._chapter == chapter.ToString());
                                        if (testCaseList.Count > 0)
                                        {
                                            // 4. Add Child nodes
                                            chapterNode.Children.AddRange(GetCommonPeopleByName(inList.First().Children, testCaseList));
                                        }

                                    }
                                    foreach (var subitem in chapterNode.Children)
                                    {
                                        // The chapter result is folded child by child, so the
                                        // result depends on the order of the children as well as
                                        // their values (see UpdateMoiTestResult).
                                        chapterNode.Result = UpdateMoiTestResult(chapterNode.Result, subitem.Result);
                                    }
                                    // Chapters with no matching test rows are left out, so the UI
                                    // shows only chapters that have tests.
                                    if (chapterNode.Children.Count > 0)
                                    {
                                        //5. Add Chapter node to moi node
                                        moiNode.Children.Add(chapterNode);
                                    }
                                }
                                //Add moi node to moiNodelist only if there are children which has tests
                                if (moiNode.Children.Count > 0)
                                {
                                    foreach (var subitem in moiNode.Children)
                                    {
                                        moiNode.Result = UpdateMoiTestResult(moiNode.Result, subitem.Result);
                                    }
                                    compliancesStatus.Add(moiNode);
                                }
                            }
                        }
                        else
                        {
                            // Used when either certification check fails. Unlike the branch above,
                            // it walks chapters in enum declaration order and copies the first
                            // entry's tags onto every chapter that has tests.
                            var moiNode = new TestResultsModel();
                            moiNode.DisplayString = EnumHelper.GetEnumDescription(MOIType); // Using MOI Name for UI Test display
                            moiNode.Id = moiNode.DisplayString;
                            foreach (CTS_ChapterGroup chapter in Enum.GetValues(typeof(CTS_ChapterGroup)))
                            {
                                var chapterNode = new TestResultsModel();
                                chapterNode.DisplayString = EnumHelper.GetEnumDescription(chapter);
                                chapterNode.Id = chapterNode.DisplayString;
                                //3. Get test cases
                                if (CommonHelper.AllMoiTestList?.Count > 0)
                                {
                                    var testCaseList = CommonHelper.AllMoiTestList[MOIType].FindAll(x => x.TestDetailsfromSpecVersion._chapter == chapter.ToString());
                                    if (testCaseList.Count > 0)
                                    {
                                        chapterNode.Children.AddRange(GetCommonPeopleByName(inList.First().Children, testCaseList));
                                        // Tags are added once per chapter with tests, so each such
                                        // chapter gets its own copy of the first entry's tags.
                                        chapterNode.AdditionalTags.AddRange(inList.First().AdditionalTags);
                                    }
                                }

                                foreach (var subitem in chapterNode.Children)
                                {
                                    chapterNode.Result = UpdateMoiTestResult(chapterNode.Result, subitem.Result);
                                }
                                if (chapterNode.Children.Count > 0)
                                {
                                    //5. Add Chapter node to moi node
                                    moiNode.Children.Add(chapterNode);
                                }
                            }
                            //Add moi node to moiNodelist only if there are children which has tests
                            if (moiNode.Children.Count > 0)
                            {
                                foreach (var subitem in moiNode.Children)
                                {
                                    moiNode.Result = UpdateMoiTestResult(moiNode.Result, subitem.Result);
                                }
                                compliancesStatus.Add(moiNode);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            finally
            {
                // This also runs after a caught exception, so callers get the original list back
                // rather than an empty one; only a null inList gives an empty result.
                if (compliancesStatus.Count <= 0 && inList != null)
                {
                    compliancesStatus.AddRange(inList);
                }
            }
            return compliancesStatus;
        }
        /// <summary>
        /// Keeps each child whose testParentId equals the TestId of at least one test case. It
        /// keeps the children's own order, and a TestId repeated in Totallist does not duplicate a
        /// child.
        /// </summary>
        private List<TestResultsModel> GetCommonPeopleByName(List<TestResultsModel> Children, List<TestCaseDetails> Totallist)
        {
            return Children
            .Where(p1 => Totallist.Any(p2 => p2.TestId == p1.testParentId))
            .ToList();
        }

        /// <summary>
        /// Builds at most one plot node for a waveform view: plot node, then one chapter node, then
        /// one child per test. If TestObj_Waveform_Lst has entries they replace the passed test
        /// case; otherwise the passed test case is the only row.
        /// </summary>
        public List<TestResultsModel> CreateTestResultForWaveform(TestCaseDetails testCaseDetails)
        {
            List<TestResultsModel> Lstwaveform = new List<TestResultsModel>();
            try
            {
                int passCount = 0;
                int failCount = 0;
                int naCount = 0;
                int incompleteCount = 0;
                List<TestCaseDetails> waveformTestlst = new List<TestCaseDetails>() { testCaseDetails };

                TestResultsModel ChptrNode = new TestResultsModel();  // CHAPTER NODE

                // Only in this branch is the chapter node named, from the first waveform test's
                // chapter. With the single-argument path the chapter node has no display string or
                // Id set here.
                if (CommonHelper.TestObj_Waveform_Lst != null && CommonHelper.TestObj_Waveform_Lst.Count > 0)
                {
                    waveformTestlst.Clear();
                    waveformTestlst.AddRange(CommonHelper.TestObj_Waveform_Lst);

                    ChptrNode.DisplayString = EnumHelper.GetEnumDescription(DBHelper.ParseEnumFromDB<CTS_ChapterGroup>(waveformTestlst.FirstOrDefault().TestDetailsfromSpecVersion._chapter));
                    ChptrNode.Id = ChptrNode.DisplayString;
                }

                var PlotNode = new TestResultsModel();// PLOT PARENT NODE

                foreach (var objTest in waveformTestlst)
                {
                    // IndexOf returns the first match, so an object that appears twice in the list
                    // gets its earlier index both times.
                    int index = waveformTestlst.IndexOf(objTest);
                    if (index >= 0)
                    {
                        var MOIDisplayName = EnumHelper.GetEnumDescription(objTest.MoiEnumValue);
                        var traceLoc = FWAppObj.FWHost.DirSignalPath + "SignalFile.grltrace";
                        // The plot node takes its name and Id from the first test's MOI, falling
                        // back to the enum name when the description is the placeholder "NONE".
                        // All children point to the same fixed signal trace file.
                        if (index == 0)
                        {
                           PlotNode = new TestResultsModel()// PLOT PARENT NODE
                            {
                                DisplayString = MOIDisplayName != "NONE" ? MOIDisplayName : objTest.MoiEnumValue.ToString(),
                                Id = objTest.MoiEnumValue.ToString(),
                                Result = TestResult.NOT_EXECUTED,
                                Children = new List<TestResultsModel>(),
                                CaptureFileName = traceLoc,
                                // added to load the default plot
                                AdditionalTags = new List<string>()
                            };
                        }

                        // The test Id is used as both the Id and the display string of the child
                        // node.
                        var cNode = new TestResultsModel(objTest.TestId,objTest.TestId, objTest.TestResultObject, traceLoc); // CHILD NODE

                        //for execute only mode - Testrun - resume test case should show as inprogress
                        if (FWAppObj.FWHost.HostState == HostState.BUSY && CommonHelper.PresentExecuTestEnum == objTest.TestCaseEnum)
                        {
                            // While the host is busy, the test currently running is shown as in
                            // progress, whatever its stored result says.
                            cNode.Result = TestResult.Inprogress;
                        }

                        if (cNode.Result == TestResult.FAIL)
                            failCount++;
                        else if (cNode.Result == TestResult.PASS)
                            passCount++;
                        else if (cNode.Result == TestResult.INCOMPLETE)
                            incompleteCount++;
                        else if (cNode.Result != TestResult.NOT_EXECUTED && cNode.Result != TestResult.Inprogress)
                            naCount++;

                        ChptrNode.Children.Add(cNode);
                        // The chapter result is updated after each child, so it depends on the
                        // order of the children (see UpdateMoiTestResult).
                        ChptrNode.Result = UpdateMoiTestResult(ChptrNode.Result, cNode.Result);

                        // The chapter is attached and the plot node is emitted only after the last
                        // item. If the loop stops early or an exception is thrown, the returned
                        // list stays empty.
                        if (index == waveformTestlst.Count-1 && ChptrNode.Children.Count > 0)
                        {
                            //5. Add Chapter node to moi node
                            PlotNode.Children.Add(ChptrNode);
                            PlotNode.Result = UpdateMoiTestResult(ChptrNode.Result, ChptrNode.Result);
                            Lstwaveform.Add(PlotNode);
                        }
                    }
                }              
            }
            catch (Exception ex)
            {
                // Failures are logged at Info level, and whatever was added to Lstwaveform before
                // the failure is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return Lstwaveform;
        }
        /// <summary>
        /// Builds one MOI node per distinct MOI, each holding the matching result rows, and writes
        /// the pass, fail and other counts into sumModel. sumModel is updated even when
        /// resultsKeeper is null; in that case all counts are zero.
        /// </summary>
        public List<TestResultsModel> CreateTestResultsFromResultsKeeper(List<ResultsKeeperInfo> resultsKeeper, ref TestResultSummaryModel sumModel)
        {
            int passCount = 0;
            int failCount = 0;
            int naCount = 0;
            int incompleteCount = 0;
            int incompleteData = 0;
            List<TestResultsModel> lstResNode = new List<TestResultsModel>();
            if (resultsKeeper != null)
            {
                var MOIenums = new List<QIAppMode>();
                // The MOI list is read from CommonHelper.resultsKeeper, not from the argument. A
                // row whose MOI is not in the shared list is not placed under any node.
                MOIenums = GetAppModesFromResultKeeper();
                foreach (var moiItem in MOIenums)
                {
                    var mDisplayName = EnumHelper.GetEnumDescription(moiItem);

                    TestResultsModel moiNode = new TestResultsModel()
                    {
                        Id = moiItem.ToString(), //Added enum names as key 
                        DisplayString = mDisplayName != "NONE" ? mDisplayName : moiItem.ToString(),
                        Result = TestResult.NOT_EXECUTED,
                        Children = new List<TestResultsModel>()
                    };
                    // The shared list is re-sorted by chapter sequence on every MOI pass; the rows
                    // below are still read from the resultsKeeper argument.
                    CommonHelper.resultsKeeper = CommonHelper.SortChaptersBySequenceOrder(CommonHelper.resultsKeeper);

                    for (int i = 0; i < resultsKeeper?.Count; i++)
                    {
                        if (resultsKeeper[i].updatedTestCaseDetails.MoiEnumValue == moiItem)
                        {

                            // The trace file name without its extension is checked to see whether
                            // it names a compliance test enum member.
                            string filename = Path.GetFileName(resultsKeeper[i].updatedTestCaseDetails.BRIVATRAPlotTraceLoc);
                            filename = filename.Replace(".grltrace", "");
                            string traceFileDisplayName = string.Empty;

                            // Enum.TryParse also accepts numbers. A file named "999" parses, fails
                            // IsDefined, and then the row's own TestCaseEnum name is used. Names
                            // that are neither a member nor a number are used as they are.
                            if (Enum.TryParse<ComplianceTestEnum>(filename, out ComplianceTestEnum testCaseEnumValue))
                            {
                                // only supported for compliance test cases, defined for spec 1.12
                                traceFileDisplayName = Enum.IsDefined(typeof(ComplianceTestEnum), testCaseEnumValue) ? EnumHelper.GetTestCaseShortNameFromEnum(testCaseEnumValue) :
                                    resultsKeeper[i].updatedTestCaseDetails.TestCaseEnum.ToString();
                            }
                            else
                            {
                                traceFileDisplayName = filename;
                            }
                            // The child's trace path is rebuilt under DirSignalPath from the
                            // chosen display name, not taken from the stored trace location.
                            TestResultsModel cNode = new TestResultsModel(resultsKeeper[i].updatedTestCaseDetails.TestId,resultsKeeper[i].updatedTestCaseDetails.TestId, resultsKeeper[i].updatedTestCaseDetails.TestResultObject,
                                          FWAppObj.FWHost.DirSignalPath + $"{traceFileDisplayName}.grltrace");
                            cNode.AdditionalTags = new List<string>();

                            // INCOMPLETE rows are counted in incompleteData, NOT_EXECUTED rows in
                            // incompleteCount, and other results except Inprogress in naCount.
                            // In-progress rows are not counted at all. For example, 3 PASS, 1 FAIL
                            // and 1 Inprogress give a total of 4.
                            if (cNode.Result == TestResult.PASS)
                                passCount++;
                            else if (cNode.Result == TestResult.FAIL)
                                failCount++;
                            else if (cNode.Result == TestResult.INCOMPLETE)
                                incompleteData++;
                            else if (cNode.Result == TestResult.NOT_EXECUTED)
                                incompleteCount++;
                            else if (cNode.Result != TestResult.Inprogress)
                                naCount++;

                            moiNode.Result = UpdateMoiTestResult(moiNode.Result, cNode.Result);
                            // Tags are added in this order: the notification name (only when not
                            // None), then the coil type description.
                            if (resultsKeeper[i].updatedTestCaseDetails.TestResultObject.Testnotification != TestNotification.None)
                                cNode.AdditionalTags.Add(resultsKeeper[i].updatedTestCaseDetails.TestResultObject.Testnotification.ToString());

                            cNode.AdditionalTags.Add(EnumHelper.GetEnumDescription(resultsKeeper[i].updatedTestCaseDetails.TestResultObject.TestCoilType));
                            moiNode.Children.Add(cNode);
                        }
                    }
                    // An MOI with no matching rows is not added to the output.
                    if (moiNode.Children.Count > 0)
                        lstResNode.Add(moiNode);
                }
            }
            // The total is the sum of the five counters, so in-progress rows are never part of
            // TotalTestCaseCount.
            sumModel.AddTestResultsCount(passCount, failCount, incompleteData, naCount, incompleteCount);
            sumModel.TotalTestCaseCount = passCount + failCount + incompleteData + naCount + incompleteCount;

            return lstResNode;
        }

        /// <summary>
        /// Collects the MOI of every stored result in CommonHelper.resultsKeeper. Distinct removes
        /// repeats and keeps the order in which each MOI first appears.
        /// </summary>
        public List<QIAppMode> GetAppModesFromResultKeeper()
        {
            var MOIenums = new List<QIAppMode>();
            foreach (ResultsKeeperInfo resultsKeeperInfo in CommonHelper.resultsKeeper)
                MOIenums.Add(resultsKeeperInfo.updatedTestCaseDetails.MoiEnumValue);

            MOIenums = MOIenums.Distinct().ToList();

            return MOIenums;
        }

        public FirmwareProgressBar GetFirmwareProgressBar()
        {
            return CommonHelper.fWProgBar;
        }

        public AdminModeStatus GetAdminModeStatus()
        {
            AdminModeStatus admModeSt = new AdminModeStatus()
            {
                desc = CommonHelper.OfflineValidationStatus
            };
            return admModeSt;
        }

        /// <summary>
        /// Folds one child result into a parent result. FAIL stays FAIL. INCOMPLETE becomes FAIL
        /// only when the child fails and otherwise stays INCOMPLETE. Any other parent value is
        /// replaced by the child's result. Because of this the fold depends on order: PASS then
        /// NOT_EXECUTED gives NOT_EXECUTED, and PASS then INCOMPLETE then PASS gives INCOMPLETE.
        /// </summary>
        public TestResult UpdateMoiTestResult(TestResult moiNode, TestResult childResult)
        {
            if (moiNode == TestResult.FAIL)
            {
                //skip
            }
            //If any testcase failes
            else if (moiNode == TestResult.INCOMPLETE)
            {
                if (childResult == TestResult.FAIL)
                    moiNode = childResult;
                else
                    moiNode = TestResult.INCOMPLETE;

            }
            //If all testcases are passed
            else if (moiNode == TestResult.PASS)
                moiNode = childResult;
            else
                moiNode = childResult;

            return moiNode;
        }

        /// <summary>
        /// Reads the whole CSV file, extracts PTMC codes, and returns them as a comma-terminated
        /// hex list. The file is deleted afterwards whether or not parsing succeeded. A missing
        /// file gives an empty string and is not touched.
        /// </summary>
        public string getDataFromCSVFileForPtmcData(string csvFile)
        {
            string stringData = "";
            try
            {
                if (File.Exists(csvFile))
                {
                    StreamReader sr = null;
                    try
                    {
                        using (sr = new StreamReader(csvFile))
                        {
                            var csvFileString = sr.ReadToEnd();
                            List<uint> ptmclist = ModuleHelperTPT.GetPTMCfromdata(csvFileString);
                            foreach (uint item in ptmclist)
                            {
                                // Each code is written in uppercase hex, left-padded to four
                                // digits, with a 0x prefix and a trailing comma. For example, 26
                                // becomes "0x001A,", while 0x12345 stays "0x12345," because
                                // PadLeft never cuts a value short.
                                stringData += "0x" + item.ToString("X").
                                  ToUpper().PadLeft(4, '0') + ",";
                            }
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info,
                                $"PTMC Code Count: {ptmclist.Count}, PTMC Code: {stringData}");
                        }
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        sr?.Dispose();
                        // Errors while reading are swallowed, so any partial string built so far
                        // is returned. A failure from File.Delete reaches the outer catch and is
                        // logged there.
                        File.Delete(csvFile);// External deletion
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    $"{MethodBase.GetCurrentMethod().Name}{ex?.ToString()}");
            }
            return stringData;
        }

        /// <summary>
        /// Readings that only exist during a run are filled in only while the host is busy;
        /// otherwise those fields keep their defaults. The current load is filled in every time.
        /// </summary>
        public AdditionalInformation GetAdditionalInformation()
        {
            AdditionalInformation addInformation = new AdditionalInformation();

            if (FWAppObj.FWHost.HostState == HostState.BUSY)
            {
                addInformation.ssVal = QIHelper.ssValForAddInfo;
                addInformation.rppVal = QIHelper.additionalInfoRpp;
                addInformation.pTxPowVal = QIHelper.PTxPowInfo;
                addInformation.plaPowParam = QIHelper.PLAPowParams;
                addInformation.userNotify = GetUserNotify();
                addInformation.coilType = EnumHelper.GetEnumDescription(QIHelper.SelectedcoilTypeinFW);
            }
            // This only ever sets the flag to true; when the connection is down the flag keeps its
            // default.
            if (FWAppObj.FWHost.EthernetConnectionStatus == EthernetConnectionState.CONNECTED)
                addInformation.ethernetStatus = true;

            addInformation.currentLoad = QIHelper._dCurrentresistiveload;
            return addInformation;
        }
        /// <summary>
        /// Chooses at most one of three notification cases, checked in order; when none applies,
        /// the returned object keeps its defaults. An exception is logged, and the object is
        /// returned as filled so far.
        /// </summary>
        public AppFrameWork.WebAppModels.UserNotify GetUserNotify()
        {
            AppFrameWork.WebAppModels.UserNotify userNt = new AppFrameWork.WebAppModels.UserNotify();
            try
            {
                // The DUT popup case requires an external load. It notifies only when a timer is
                // required and a DUT is detected, with fixed text and a fixed 120 second timer.
                if (AppController.projectConfiguration.TesterConfigurationModel.isDUTPopupEnabled &&
                    QIHelper.IsExternalLoadReq)
                {
                    userNt.notifyUser = QIHelper.IsTimerReq && QIHelper.IsDutdetected;
                    userNt.desc = "CONFIG UUT TO DRAW NEG POWER";
                    userNt.timer_sec = 120;
                }
                else
                {
                    #region Mandatory USer Notification
                    // TryExtractEsdfValue is only called when notification is mandatory, and this
                    // case applies only if the PRX_Enable value exists and is true.
                    if (QIHelper.isUserNotifyMandatory &&
                        AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.PRX_Enable, out bool val) && val)
                    {
                        userNt.notifyUser = QIHelper.IsTimerReq;
                        userNt.desc = QIHelper.userNotify.desc;
                        // The configured wait time is multiplied by 60. For example, a wait time
                        // of 2 gives a 120 second timer.
                        userNt.timer_sec = AppController.projectConfiguration.TesterConfigurationModel.prxCloakWaitTime * 60;
                    }
                    #endregion

                    else if (AppController.projectConfiguration.TesterConfigurationModel.isEDSPopUpReq &&
                        !QIHelper.IsExternalLoadReq)
                    {
                        #region EDS PopUp
                        // The EDS popup case applies only when no external load is required, and
                        // it uses a fixed 60 second timer.
                        userNt.notifyUser = QIHelper.IsTimerReq && QIHelper.IsDutdetected;
                        userNt.desc = QIHelper.userNotify.desc;
                        userNt.timer_sec = 60;
                        #endregion
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return userNt;
        }
        /// <summary>
        /// Returns a newly built model; nothing in this method sets its fields, so callers get its
        /// default values.
        /// </summary>
        public FODTestExecustionModel GetAmbientandCoilTemperatures()
        {
            List<float> lstTemp = new List<float>();
            FODTestExecustionModel testExecSt = new FODTestExecustionModel();
            return testExecSt;
        }
        public FODTestExecustionModel GetTempValuesFromPlot()
        {
            FODTestExecustionModel testExecSt = new FODTestExecustionModel();
            // The ambient and coil temperatures are taken from the packet data manager and rounded
            // to two decimals.
            testExecSt.AmbientTemp = (float)Math.Round(FWAppObj.FWHost.PacketDataManager._AMbTemp, 2);
            testExecSt.CoilTemp = (float)Math.Round(FWAppObj.FWHost.PacketDataManager._Coiltemp, 2);
            // The stored maximum is raised in the packet data manager itself, so every call can
            // change it. For example, a stored 41.2 and a coil reading of 41.456 (rounded to
            // 41.46) leave 41.46 as the new maximum.
            FWAppObj.FWHost.PacketDataManager.MaxTemp = Math.Max(testExecSt.CoilTemp, FWAppObj.FWHost.PacketDataManager.MaxTemp);
            testExecSt.MaxTemp = (float)Math.Round(FWAppObj.FWHost.PacketDataManager.MaxTemp, 2);
            testExecSt.CurrentLoad = QIHelper._dCurrentLoad;
            testExecSt.MaxTemp = (float)Math.Round(FWAppObj.FWHost.PacketDataManager.MaxTemp, 2);
            return testExecSt;
        }
        /// <summary>
        /// Like GetAmbientandCoilTemperatures, returns a newly built model whose fields are not set
        /// here.
        /// </summary>
        public FODTestExecustionModel ReadTemperatureValues()
        {
            List<float> LstRes = new List<float>();
            List<int> LstAddress = new List<int>() { 1, 2 };
            FODTestExecustionModel testExecSt = new FODTestExecustionModel();
            return testExecSt;
        }

        /// <summary>
        /// Returns the shared UI message object itself, not a copy, or null when there is none.
        /// </summary>
        public WebUIMessage GetMessageBox()
        {
            // first check if there is any message to be displayed, if the there is a message then pass on the 
            // to UI, else return the input message box
            if (FWAppObj.FWHost.UIMessage != null)
            {
                // Before the validity check, the message is stamped with the current API state and
                // host state, so these fields are current even when the message is invalid.
                FWAppObj.FWHost.UIMessage.IsAppModeAPI = FWAppObj.FWHost.Host_APIState;
                FWAppObj.FWHost.UIMessage.AppState = FWAppObj.FWHost.HostState;
            }
            if (FWAppObj.FWHost.UIMessage?.IsValid == true)
            {
                if (!FWAppObj.FWHost.IsApplicationActive)
                {
                }

                return FWAppObj.FWHost.UIMessage;
            }
            else
            {
                // A message that is not valid, including one whose IsValid is not true, is
                // explicitly marked invalid before it is returned.
                if (FWAppObj.FWHost.UIMessage != null)
                    FWAppObj.FWHost.UIMessage.IsValid = false;
                return FWAppObj.FWHost.UIMessage;
            }
        }

        /// <summary>
        /// Collects the logs, packet CSVs, trace plots and reference data of the current run into a
        /// new folder named with a time stamp. The folder path is returned through StrSaefileDir.
        /// On any exception the error is logged and StrSaefileDir stays empty.
        /// </summary>
        public void UpdateDatatoFolderExerMode(out string StrSaefileDir)
        {
            StrSaefileDir = string.Empty;
            try
            {
                // save all the files in temp directory
                string srcRefFolder = FWAppObj.FWHost.DirTempreport+$"\\ReferenceData";
                string srcSel_SignalPath = FWAppObj.FWHost.DirSignalPath;
                // From this point DirTempreport stays set to the Report folder under AppDataFolder
                // for the rest of the application.
                FWAppObj.FWHost.DirTempreport = FWAppObj.FWHost.AppDataFolder + "Report";
                if (string.IsNullOrEmpty(QIHelper.LoadConfigJSON_FileName))
                    QIHelper.LoadConfigJSON_FileName = "SignalCapture";

                if (!Directory.Exists(FWAppObj.FWHost.DirTempreport))
                    Directory.CreateDirectory(FWAppObj.FWHost.DirTempreport);

                // ExerciserMode gives the "SM_" prefix, and any other running mode gives "EM_".
                string progMode = FWAppObj.FWHost.TestcaseOrExerciser == AppRunningMode.ExerciserMode ?
                    "SM_" : "EM_";
                // The folder name is the prefix, the config file name and a ddMMyy_HHmmss time
                // stamp. Two saves within the same second therefore use the same folder.
                string childFolder = FWAppObj.FWHost.DirTempreport + "\\" + progMode + QIHelper.LoadConfigJSON_FileName + "_" +
                    StaticHelpers.GetCurrentDateAndTime("ddMMyy_HHmmss");

                if (!Directory.Exists(childFolder))
                    Directory.CreateDirectory(childFolder);

                //Save packet log file

                string packetFile = FWAppObj.FWHost.AppDataFolder + "LogFiles\\packetData.log";
                string destPacketFile = childFolder + "\\" + QIHelper.LoadConfigJSON_FileName + ".log";

                // File.Copy is called without overwrite. If the destination already exists it
                // throws, and the remaining save steps are skipped through the catch.
                if (File.Exists(packetFile))
                    File.Copy(packetFile, destPacketFile);

                //Save json file
                string jsonFile = FWAppObj.FWHost.AppDataFolder + "\\LogFiles\\TempFile.json";
                string destJsonFile = childFolder + "\\" + QIHelper.LoadConfigJSON_FileName + ".json";
                if (File.Exists(jsonFile))
                    File.Copy(jsonFile, destJsonFile);

                //Save debugLogger log file
                string debugFile = FWAppObj.FWHost.DirDebugFilePath;
                string destdebugFile = childFolder + "\\" + "DebugLogger.log";
                if (File.Exists(debugFile))
                    File.Copy(debugFile, destdebugFile);

                GRL_Report_Module GRLReportSave = new GRL_Report_Module();
                GRLReportSave.GeneratePacketInfoCSV(childFolder, FWAppObj.FWHost.PacketDataManager.MsgList);

                DirectoryInfo source = new DirectoryInfo(srcSel_SignalPath);
                DirectoryInfo[] dirs = source.GetDirectories();
                FileInfo[] files = source.GetFiles();
                // move trace plot jpg & csv files to run dir from default temp dir
                foreach (var trcFile in files)
                {
                    // Eye-diagram images and CSVs are moved out of the signal folder first, so the
                    // recursive copy below no longer finds them there.
                    if (trcFile.Name.Contains("_EYE.jpg")
                    || trcFile.Name.Contains("_EYE.csv"))
                    {
                        string dest = Path.Combine(childFolder, trcFile.Name);
                        trcFile.MoveTo(dest);
                        //Trace file is already copied with folder copying code below
                    }
                }

                //Save traceplots
                CopyFilesRecursively(srcSel_SignalPath, childFolder);

                // The error status CSV is written only when debug logging is enabled.
                if (FWAppObj.FWHost.enableDebugLog)
                {
                    GRL_Report_Module GRLReportSave1 = new GRL_Report_Module();
                    GRLReportSave1.GenerateErrorStatusCsv(childFolder, m_c3EngineTPT.objtesterComm.m_StrmSrv.AllQImsgs);
                }

                // Reference data is read from the old report location captured at the start of
                // this method.
                MoveReferenceDataToCurrentRun(srcRefFolder, childFolder);

                // For security reasons it is not recommended to keep packet .log files after completing the run
                DeletePacketLogFile();

                // childFolder always contains the report path at this point, so the "not found"
                // text is not reached in this method.
                if (childFolder != "")
                    StrSaefileDir = childFolder;
                else
                    StrSaefileDir = "File location not found";

                // The report-save flag is cleared only when every step succeeded; after an
                // exception it keeps its previous value.
                CommonHelper.IsReportSave = false;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name}{ex?.ToString()}");
            }
        }

        /// <summary>
        /// Makes sure a ReferenceData folder exists under the run folder, then passes both paths to
        /// CopyFilesRecursively. Errors are logged and do not reach the caller.
        /// </summary>
        private void MoveReferenceDataToCurrentRun(string srcRefFolder, string childDir)
        {
            try
            {
                string destRefPath = Path.Combine(childDir, "ReferenceData");
                if (!Directory.Exists(destRefPath))
                {
                    Directory.CreateDirectory(destRefPath);
                }
                CopyFilesRecursively(srcRefFolder, destRefPath);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name}{ex?.ToString()}");
            }
        }
        #endregion
    }
}
