/*
 * Runs compliance test validation offline against saved trace captures found under a folder.
 * OfflineExecutionEngine builds one entry per *.grltrace file, picks a TPT or TPR controller
 * helper by app mode, and then handles each trace in one of two ways: it validates the trace
 * directly, or it first invokes methods found by reflection and validates after each one. Each
 * validation reloads the trace and reads the test name back from a JSON file in the temp signal
 * folder. It then dispatches on the test enum's integer range to the TPT or TPR engine and writes
 * results under a time-stamped OfflineReport_ folder beside the capture; traces whose name cannot
 * be read go to an eye-capture path instead. The list of entries is shared by every helper through
 * its index i, and progress is reported through CommonHelper.OfflineValidationStatus.
 */
using AppFrameWork;
using ElteNor;
using JSONMapperEngine;
using JSONSerializer = JSONMapperEngine.JSONSerializer;
using QiMsgType = AppFrameWork.MsgType;
using QiBrowserAppUTFT;
using QiDataModelTPR;
using WelvoTra;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace QiDataModel
{
    /// <summary>
    /// Bundles the target instance, argument array and method found by reflection, so that one
    /// invocation can be handed to ExecuteOffineValidation and run after the trace is loaded.
    /// </summary>
    public class QiOfflineMethodInvoke
    {
        /// <summary>
        /// Left null for static methods, since MethodInfo.Invoke ignores the target in that case.
        /// </summary>
        public Object classInstance = null;
        /// <summary>
        /// Left null when the method takes no parameters, which Invoke accepts for a parameterless
        /// method.
        /// </summary>
        public object[] parameters = null;
        public MethodInfo methodInfo = null;
        public QiOfflineMethodInvoke(Object classInstance, object[] parameters, MethodInfo methodInfo)
        {
            this.classInstance = classInstance;
            this.parameters = parameters;
            this.methodInfo = methodInfo;

        }
    }

    /// <summary>
    /// Keeps one OfflineValidationModel per trace in TestLst. Every helper reaches an entry by its
    /// index i, so the list must not be refilled or reordered while a run is in progress.
    /// </summary>
    public class TestValidationOffline
    {
        private List<OfflineValidationModel> TestLst = null;
        public TestValidationOffline()
        {
            TestLst = new List<OfflineValidationModel>();
        }

        /// <summary>
        /// Appends to TestLst rather than replacing it, adding an entry for every trace under
        /// folderLoc and its subfolders. A missing folder adds nothing, and any exception is logged
        /// instead of thrown.
        /// </summary>
        public void IterateTestCasesUsingFileName(string folderLoc)
        {

            try
            {
                if (!Directory.Exists(folderLoc))
                    return;

                // The query is lazy and only runs inside AddRange, so errors raised while
                // enumerating are caught below. For example, ...\run1\ABC.grltrace gives the test
                // ID "ABC", which is then mapped to an enum through its short form.
                var testFileCaptureCollFileName = Directory.GetFiles(folderLoc, "*.grltrace", SearchOption.AllDirectories)
                                       .Select(fileLoc => new { fileLoc = fileLoc, testID = Path.GetFileNameWithoutExtension(fileLoc) })
                                       .Select(a => new { a = a, TestEn = GetEnumValueByShortForm(a.testID) })
                                       .Select(a => new OfflineValidationModel(a.TestEn, a.a.testID, a.a.fileLoc, "", false, (FWAppObj.FWHost).AppMode));
                TestLst.AddRange(testFileCaptureCollFileName);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }


        /// <summary>
        /// Looks up the enum member whose TestGroupAltForm attribute matches the short form. Any
        /// exception from the lookup is swallowed and NA is returned, so callers cannot tell an
        /// unmatched name from a real NA.
        /// </summary>
        private static ComplianceTestEnum GetEnumValueByShortForm(string shortForm)
        {
            try
            {
                var enumData = EnumHelper.GetEnumBasedOnAttribute<ComplianceTestEnum>(shortForm, TestCaseAttributes.TestGroupAltForm);
                return enumData;
            }
            catch (Exception) { }
            return ComplianceTestEnum.NA;
        }


        /// <summary>
        /// Derives a test enum from a file name: it keeps the name up to the first dot, cuts it at
        /// the first '-', turns underscores into dots and matches the result against the
        /// TestCaseDescFromSpec attribute. For example, "A_B-2.x" becomes "A_B-2", then "A_B" (with
        /// ActualDescInCapture set to "A_B-2"), then "A.B". EnFnd is true only when the lookup did
        /// not throw.
        /// </summary>
        private static ComplianceTestEnum GetEnumDesc(string FileLoc, out bool EnFnd, out string ActualDescInCapture)
        {
            EnFnd = false;
            ComplianceTestEnum templateTestCase = ComplianceTestEnum.NA;
            ActualDescInCapture = "";
            try
            {
                var splitData = Path.GetFileName(FileLoc).Split(new char[] { '.' })[0];
                splitData = ActualTestCaseName(splitData, out ActualDescInCapture);
                splitData = splitData.Replace('_', '.');
                templateTestCase = EnumHelper.GetEnumBasedOnAttribute<ComplianceTestEnum>(splitData, TestCaseAttributes.TestCaseDescFromSpec);
                EnFnd = true;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0}- {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }

            return templateTestCase;
        }


        /// <summary>
        /// Returns the text before the first '-' and reports the full input through
        /// DescBeforeChange. For example, "X-Y-Z" returns "X" with DescBeforeChange set to "X-Y-Z".
        /// Without a dash the input comes back unchanged and DescBeforeChange stays empty. A null
        /// input throws inside the try, is logged, and null is returned.
        /// </summary>
        private static string ActualTestCaseName(string Desc, out string DescBeforeChange)
        {
            DescBeforeChange = "";
            try
            {
                if (Desc.Contains('-'))
                {
                    string[] tempDescSplitArr = Desc.Split(new char[] { '-' });
                    if (tempDescSplitArr != null)
                    {
                        DescBeforeChange = Desc;
                        Desc = tempDescSplitArr[0];
                    }
                }
                else
                {
                    Desc = Desc;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} - {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            return Desc;
        }


        /// <summary>
        /// Entry point for a run. It rebuilds the trace list, chooses the helper, and then handles
        /// every trace in list order, one at a time. ClearPreviousData is passed down so that older
        /// OfflineReport_ folders beside each capture can be removed.
        /// </summary>
        public void OfflineExecutionEngine(string folderLoc, bool ClearPreviousData = false)
        {
            try
            {
                // Rejects a folder path longer than the limit before anything else happens. The
                // finally block still runs on this early return.
                if (!StaticHelpers.VerifyFileLength(folderLoc, 180))
                {
                    CommonHelper.OfflineValidationStatus = "Folder path is too long";
                    return;
                }
                // A fresh list is needed here because IterateTestCasesUsingFileName appends, and
                // reusing the old list would mix entries from earlier runs into this one.
                TestLst = new List<OfflineValidationModel>();
                IterateTestCasesUsingFileName(folderLoc);

                ControllerHelperTPT helperTPT = null;
                ControllerHelperTPR helperTPR = null;
                // Only one helper is created, depending on the app mode (the TPT modes as in QI_Engine,
                // every other mode the TPR one). The other stays null, and the branches below use the
                // helper of their own kind.
                if (FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode == AppModule.MPP_TPT)
                    helperTPT = ControllerHelperTPT.GetControllerHelper(FWAppObj.FWHost.AppMode.ToString());
                else
                    helperTPR = ControllerHelperTPR.GetControllerHelper(FWAppObj.FWHost.AppMode.ToString());

                // Builds a folder name from the current time with '/', ' ' and ':' replaced by
                // '_', so that it is a valid directory name. The exact text follows the current
                // culture's date format.
                var strCurrentOfflineReportPath = "OfflineReport_" + DateTime.Now.ToString().Replace('/', '_').Replace(' ', '_').Replace(':', '_');
                // Both values are passed by ref through every iteration. Each keeps its last
                // assigned value from one trace to the next until a later step overwrites it.
                TestCaseDetails TestRes = null;
                bool CurrentTestCaseExecution = false;
                for (int i = 0; i < TestLst.Count; i++)
                {
                    // Asks for methods tied to this app mode and test enum name. A non-empty list
                    // sends the trace through the reflection path, where it is validated once per
                    // method.
                    AssemblyHelper AHelper = new AssemblyHelper(FWAppObj.FWHost.AppMode.ToString(), TestLst[i].TestNameEnum.ToString());
                    List<MethodInfo> UTFTCases = AHelper.GetMethodInfo();
                    if (UTFTCases != null && UTFTCases.Count > 0)
                    {
                        ExecuteOfflineValidationForUTFTCases(ClearPreviousData, helperTPT, helperTPR, ref strCurrentOfflineReportPath, ref TestRes, ref CurrentTestCaseExecution, i, UTFTCases);
                    }
                    else
                    {
                        ExecuteOffineValidation(ClearPreviousData, helperTPT, helperTPR, strCurrentOfflineReportPath, ref TestRes, ref CurrentTestCaseExecution, i);
                    }

                }

                // The count covers every listed trace, including those whose validation failed or
                // only logged an error.
                CommonHelper.OfflineValidationStatus = string.Format("Offline Validation completed for all {0} traces", TestLst.Count);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0}- {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));

            }
            finally
            {
                // Runs on every exit, including the early return for a long path and after an
                // exception. It restores the sniffer's temporary data storage after the traces
                // have been reloaded.
                CommonHelper.GRLplot.m_objSniffer.ReverttoTempdataStorage(CommonHelper.GRLplot.m_objSniffer.temperarydatastorageForOfflineReset);
            }
        }

        /// <summary>
        /// Gives each method its own time-stamped report folder name that includes the method name.
        /// Because that name is written back through ref, the caller ends up holding the last one.
        /// An exception for one method is logged and the loop moves on to the next method, so a
        /// trace with three methods is reloaded and validated three times.
        /// </summary>
        private void ExecuteOfflineValidationForUTFTCases(bool ClearPreviousData, ControllerHelperTPT helperTPT, ControllerHelperTPR helperTPR, ref string strCurrentOfflineReportPath, ref TestCaseDetails TestRes, ref bool CurrentTestCaseExecution, int i, List<MethodInfo> UTFTCases)
        {
            try
            {
                foreach (MethodInfo methodInfo in UTFTCases)
                {
                    try
                    {
                        strCurrentOfflineReportPath = "OfflineReport_" + methodInfo.Name + "_" + DateTime.Now.ToString().Replace('/', '_').Replace(' ', '_').Replace(':', '_');
                        object classInstance = null;
                        object[] parameters = null;
                        // Static methods are invoked with a null target, so no instance is created
                        // for them.
                        if (!methodInfo.IsStatic)
                        {
                            Type declaringClassType = methodInfo.DeclaringType;
                            if (declaringClassType == null)
                            {
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Cannot find declaring type for " + methodInfo.Name);
                                continue;
                            }
                            // Activator.CreateInstance(Type) needs a public parameterless
                            // constructor. Without one it throws, the catch below logs the error,
                            // and that method is skipped.
                            classInstance = Activator.CreateInstance(declaringClassType);
                        }
                        ParameterInfo[] parameterInfos = methodInfo.GetParameters();
                        if (parameterInfos.Length > 0)
                        {
                            parameters = new object[parameterInfos.Length];
                            for (int p = 0; p < parameterInfos.Length; p++)
                            {
                                // Each int parameter gets 0. Every other parameter type is
                                // default-constructed, which throws for types without a
                                // parameterless constructor (string, for example); that method is
                                // then skipped.
                                if (parameterInfos[p].ParameterType == typeof(int))
                                {
                                    parameters[p] = 0; // pass dummy value
                                }
                                else
                                {
                                    parameters[p] = Activator.CreateInstance(parameterInfos[p].ParameterType);
                                }

                            }
                        }
                        ExecuteOffineValidation(ClearPreviousData, helperTPT, helperTPR, strCurrentOfflineReportPath, ref TestRes, ref CurrentTestCaseExecution, i, new QiOfflineMethodInvoke(classInstance, parameters, methodInfo));
                    }
                    catch (Exception ex)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Error invoking " + methodInfo.Name + " - " + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, string.Format("{0} - {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
        }

        /// <summary>
        /// This function is used to execte different offline validation
        /// </summary>
        /// <param name="helperTPT">Pass <see cref="ControllerHelperTPT"/> instance.</param>
        /// <param name="helperTPR">Pass <see cref="ControllerHelperTPR"/> instance.</param>
        /// <param name="TestRes"><conceptual>Holds the <see cref="TestCaseDetails"/> instance.</conceptual></param>
        /// <param name="CurrentTestCaseExecution">Holds the boolean values <see cref="bool"/>.</param>
        /// <param name="i">Holds the value of <see cref="int"/> </param>
        private void ExecuteOffineValidation(bool ClearPreviousData, ControllerHelperTPT helperTPT, ControllerHelperTPR helperTPR, string strCurrentOfflineReportPath, ref TestCaseDetails TestRes, ref bool CurrentTestCaseExecution, int i, QiOfflineMethodInvoke UTFTCase = null)
        {
            try
            {
                // The ordinal is built from i + 1, so index 0 is reported as the first trace of
                // TestLst.Count.
                CommonHelper.OfflineValidationStatus = string.Format("Processing {0} trace out of {1} traces ...", StaticHelpers.GetOrdinal(i + 1), TestLst.Count);
                // The trace is reloaded and its packet header updated before the optional method
                // is invoked, so both the method and the validation work on this trace's data.
                CommonHelper.GRLplot.reloadSavedTrace(TestLst[i].CaptureLocation, false, false);
                CommonHelper.GRLplot.m_objSniffer.UpdatedPacketHeader();
                if (UTFTCase != null)
                {
                    // Exceptions from the invoked method arrive wrapped by Invoke and are caught
                    // at the end of this method. In that case the rest of this trace's validation
                    // is skipped.
                    var methodTest = UTFTCase.methodInfo.Invoke(UTFTCase.classInstance, UTFTCase.parameters);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Successfully invoked " + UTFTCase.methodInfo.Name);
                }
                // Only when the temp JSON names a defined test enum does the engine dispatch run;
                // otherwise the trace goes to the eye-capture path.
                bool UpdatedFromCaptureData = ProcessTestNameUsingCaptureData(i);
                if (UpdatedFromCaptureData)
                {
                    FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.QiModeWorking, QIHelper.QIAppmodeTPT);

                    var CurrentDirforCapture = Path.GetDirectoryName(TestLst[i].CaptureLocation);
                    // Older reports are deleted before the new folder is created, and the current
                    // folder name is excluded so that a folder from this same run is kept.
                    DeleteExistingReport(ClearPreviousData, CurrentDirforCapture, strCurrentOfflineReportPath);
                    var CurrentDirPathOfflineReport = Path.Combine(CurrentDirforCapture, strCurrentOfflineReportPath);
                    // Results go to <capture folder>\<report folder name>\<test enum name>.
                    var COfflineReportPath = Path.Combine(CurrentDirPathOfflineReport, TestLst[i].TestNameEnum.ToString());
                    if (!Directory.Exists(COfflineReportPath)) Directory.CreateDirectory(COfflineReportPath);

                    // TestRes is rebuilt for every trace that reaches this point and flows back to
                    // the caller through ref; the engine result itself is stored in
                    // TestLst[i].TestRes.
                    TestRes = new TestCaseDetails(TestLst[i].TestNameEnum, string.Format("{0}", TestLst[i].TestNameEnum), TestGroup.TPR, null, false, QIAppMode.Phy);
                    CurrentTestCaseExecution = false;
                    CommonHelper.offlineFileName = TestLst[i].TestID.ToString();
                    // These bounds are compared with the enum's integer value, in this order:
                    // 1289–1562, then 2717–3638, then 2543–2715. None of the ranges overlap, so at
                    // most one branch runs, and a value in none of them marks the trace as not
                    // executed.
                    int startCount = 2543;
                    int endCount = 2715;
                    int startEnumCount = 1289;
                    int endEnumCount = 1562;
                    int MPPStartCount = 2717;
                    int MPPEndCount = 3638;

                    int MPPtestindex;
                    if ((int)TestLst[i].TestNameEnum >= startEnumCount && (int)TestLst[i].TestNameEnum <= endEnumCount)
                    {
                        UpdatedTestCaseDetInWaveForm();
                        // In this range the refresh flag is always passed as true, whatever the
                        // waveform load returns.
                        TestLst[i].TestRes = helperTPT.m_c3EngineTPT.OfflineTestcaseValidationEngine(TestLst[i].TestNameEnum, true, out CurrentTestCaseExecution, COfflineReportPath);
                    }
                    else if ((int)TestLst[i].TestNameEnum >= MPPStartCount && (int)TestLst[i].TestNameEnum <= MPPEndCount)//MPP TPR
                    {
                        ComplianceTestEnum testnameParam1 = TestLst[i].TestNameEnum;
                        ComplianceTestEnum mppPTX_Test;
                        bool MPP_PTXTestcasebyRules = true;
                        string testNameTosearch = "";
                        bool UpdateToUI = true;
                        // Each of the branches below sets testNameTosearch to the enum's own name.
                        string[] testnameArr = TestLst[i].TestNameEnum.ToString().Split(new char[] { '_' });
                        if ((int)TestLst[i].TestNameEnum >= 2986 && (int)TestLst[i].TestNameEnum <= 3019)
                        {
                            testNameTosearch = TestLst[i].TestNameEnum.ToString();
                            MPPtestindex = testNameTosearch.LastIndexOf("_MPP");
                        }
                        else if (TestLst[i].TestNameEnum.ToString().Contains("MPP_PTX__RECOVERY_OPERATION"))
                            testNameTosearch = TestLst[i].TestNameEnum.ToString();
                        else
                        {
                            testNameTosearch = TestLst[i].TestNameEnum.ToString();
                        }

                        // If the name does not parse, the engine is not called and the execution
                        // status keeps the false value set above.
                        if (Enum.TryParse(testNameTosearch, out mppPTX_Test))
                            TestLst[i].TestRes = helperTPR.m_c3EngineTPR.OfflineTestcaseValidationEngine(mppPTX_Test, UpdateToUI, out CurrentTestCaseExecution, COfflineReportPath, true, TestLst[i].TestNameEnum.ToString(), TestLst[i].TestRes.m_TestDetailsfromSpecVersion);

                    }
                    else if ((int)TestLst[i].TestNameEnum >= startCount && (int)TestLst[i].TestNameEnum <= endCount)
                    {
                        bool refreshErrorCountersTPT = false;
                        // Only the DMB16 profile in a TPT mode passes the waveform-load result on
                        // as the refresh flag. Everywhere else the waveform is still loaded, but
                        // the flag stays false.
                        if (QIHelper._dutProfileTPT == DutProfile.DMB16 && (FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode == AppModule.MPP_TPT))
                        {
                            refreshErrorCountersTPT = UpdatedTestCaseDetInWaveForm();
                        }
                        else
                        {
                            UpdatedTestCaseDetInWaveForm();
                        }

                        TestLst[i].TestRes = helperTPT.m_c3EngineTPT.OfflineTestcaseValidationEngine(TestLst[i].TestNameEnum, refreshErrorCountersTPT, out CurrentTestCaseExecution, COfflineReportPath);
                    }
                    else
                    {
                        TestLst[i].OfflineExecutionStatus = false;
                        CurrentTestCaseExecution = false;
                    }
                    // The engine's out flag decides the final status and overrides any value set
                    // in the branches.
                    TestLst[i].OfflineExecutionStatus = CurrentTestCaseExecution;
                }
                else // CPTx type files
                {
                    // Traces on this path are always marked as not executed, whether or not eye
                    // capture runs.
                    TestLst[i].OfflineExecutionStatus = false;
                    CaptureEyeDataExerciserMode(ClearPreviousData, helperTPT, strCurrentOfflineReportPath, i);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, string.Format("{0}- {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
        }

        private void CaptureEyeDataExerciserMode(bool ClearPreviousData, ControllerHelperTPT helperTPT, string strCurrentOfflineReportPath, int i)
        {
            // Eye capture runs only in MPP_TPT custom mode outside specification mode, and only when
            // MPP DMA3 chunks are present. Otherwise this method does nothing.
            if (QIHelper.EnabledCustomModeTPT && FWAppObj.FWHost.RTDataManager.RTDataChunk_MPP_TPT_DMA3?.Count > 0 && FWAppObj.FWHost.AppMode == AppModule.MPP_TPT && !FWAppObj.FWHost.isQiSpecificationMode)
            {
                // Clears the signal files and prunes empty subfolders before measuring; after the
                // measurements, the signal folder is copied into the report and then cleared
                // again.
                ModuleHelperTPT.m_controllerHelper.DeleteAllSignalFiles();
                DeleteEmptyDirectories(FWAppObj.FWHost.DirSignalPath);

                var CurrentDirforCapture = Path.GetDirectoryName(TestLst[i].CaptureLocation);
                DeleteExistingReport(ClearPreviousData, CurrentDirforCapture, strCurrentOfflineReportPath);
                var CurrentDirPathOfflineReport = Path.Combine(CurrentDirforCapture, strCurrentOfflineReportPath);
                // The report folder is named after the capture file, and the trailing backslash
                // makes the path a directory target for the copy.
                var CScopefileReportPath = Path.Combine(CurrentDirPathOfflineReport, Path.GetFileNameWithoutExtension(TestLst[i].CaptureLocation)) + "\\";
                if (!Directory.Exists(CScopefileReportPath)) Directory.CreateDirectory(CScopefileReportPath);
                // Holds a single empty result, and the measurements below always write into index
                // 0 of it.
                var QItestResults = new List<QITestResult>() { new QITestResult() { } };
                WelvoTra.EyeResultsLimits TohEyeResultLimits = null;
                WelvoTra.EyeResultsLimits VohEyeResultLimits = null;
                // The packets measured come from the stream service's QI packet category, while
                // the window boundaries come from all messages.
                var QiMsgFromStreamService = helperTPT.m_c3EngineTPT.objtesterComm.m_StrmSrv.QiMsgList.Where(x => x.msgCategory == MsgCategory.QIPacket).ToList();
                var tempIMsg = helperTPT.m_c3EngineTPT.objtesterComm.m_StrmSrv.AllQImsgs;

                // Assertion and disable-protocol messages mark the boundaries of the measurement
                // windows.
                var imsgAssList = tempIMsg.FindAll(x => x.msgType == QiMsgType.AssetionMessage || x.msgType == QiMsgType.DisableProtoMessage);

                // First() and Last() throw on an empty message list; the caller's handler logs
                // that exception.
                double startIndex = tempIMsg.First().dStartTime;
                double stopIndex = tempIMsg.Last().dStartTime;

                // The loop stops one short of the end so that v + 1 is valid. Each assertion
                // message opens a window that ends at the next boundary message, and the last
                // boundary never opens one. For example, an assertion at 1.0 followed by a disable
                // at 2.5 measures the packets starting from 1.0 to 2.5 inclusive.
                for (int v = 0; v < imsgAssList.Count - 1; v++)
                {
                    AssersionMsg currentAss = imsgAssList[v] as AssersionMsg;
                    if (currentAss.msgType == QiMsgType.AssetionMessage)
                    {


                        startIndex = currentAss.dStartTime;
                        stopIndex = imsgAssList[v + 1].dStartTime;

                        // The two frequencies differ only in the first argument of the Voh limits
                        // (220 versus 200). Any other operating frequency is not measured.
                        if (currentAss.operatingFreq == OperatingFrequency.FOM)
                        {
                            var QiMsgChuck = QiMsgFromStreamService.FindAll(x => x.dStartTime >= startIndex && x.dStartTime <= stopIndex);
                            if (QiMsgChuck?.Count > 0)
                            {
                                TohEyeResultLimits = new EyeResultsLimits(3, 17, false);
                                VohEyeResultLimits = new EyeResultsLimits(220, 13, true, 3, 0.750);

                                helperTPT.m_c3EngineTPT.objtesterComm.obj_MPPhelper.UpdateEyeMeasureForQIPkts(QItestResults, QiMsgChuck, 0, VohEyeResultLimits, TohEyeResultLimits, true);
                            }
                        }
                        else if (currentAss.operatingFreq == OperatingFrequency.Thirty2GT)
                        {
                            var QiMsgChuck = QiMsgFromStreamService.FindAll(x => x.dStartTime >= startIndex && x.dStartTime <= stopIndex);
                            if (QiMsgChuck?.Count > 0)
                            {
                                TohEyeResultLimits = new EyeResultsLimits(3, 17, false);
                                VohEyeResultLimits = new EyeResultsLimits(200, 13, true, 3, 0.750);

                                helperTPT.m_c3EngineTPT.objtesterComm.obj_MPPhelper.UpdateEyeMeasureForQIPkts(QItestResults, QiMsgChuck, 0, VohEyeResultLimits, TohEyeResultLimits, true);

                            }
                        }

                    }
                }
                ModuleHelperTPT.m_controllerHelper.CopyFilesRecursively(FWAppObj.FWHost.DirSignalPath, CScopefileReportPath);
                ModuleHelperTPT.m_controllerHelper.DeleteAllSignalFiles();
            }
        }

        /// <summary>
        /// Works depth-first, so a folder that becomes empty once its child folders are deleted is
        /// removed too. The starting directory itself is never deleted, and the first error stops
        /// the walk and is logged.
        /// </summary>
        private static void DeleteEmptyDirectories(string directory)
        {
            try
            {
                foreach (var d in Directory.GetDirectories(directory))
                {
                    DeleteEmptyDirectories(d);
                    if (Directory.GetFileSystemEntries(d).Length == 0)
                    {
                        Directory.Delete(d);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        /// <summary>
        /// This function is used to update the testcase details 
        /// </summary>
        public bool UpdatedTestCaseDetInWaveForm()
        {
            // Stays false unless the file does not hold a non-empty list and is read as a single
            // object instead.
            bool refreshErrorCountersTPT = false;
            // The path is joined by concatenation, so AppDataFolder must end with a path
            // separator. A missing Temp folder makes GetFiles throw, and that exception reaches
            // the caller's handler.
            var tempPath = FWAppObj.FWHost.AppDataFolder + "SignalFiles" + "\\" + "Temp";
            // The "*.json*" pattern also matches extensions that merely begin with .json, and only
            // the first file, in the order GetFiles returns them, is read.
            var json2FilterList = Directory.GetFiles(tempPath, "*.json*");
            if (json2FilterList.Length > 0)
            {
                if (File.Exists(json2FilterList[0]))
                {
                    var fil = File.ReadAllText(json2FilterList[0]);
                    CommonHelper.TestObj_Waveform_Lst = JSONSerializer.DeserializeUsingJSONConvert(fil, typeof(List<TestCaseDetails>));
                    if (CommonHelper.TestObj_Waveform_Lst == null || !(CommonHelper.TestObj_Waveform_Lst.Count > 0))
                    {
                        refreshErrorCountersTPT = true;
                        // Falls back to reading a single TestCaseDetails when the file does not
                        // hold a non-empty list.
                        CommonHelper.TestObj_Waveform = JSONSerializer.DeserializeUsingJSONConvert(fil, typeof(TestCaseDetails));
                    }
                    else
                    {
                        CommonHelper.TestObj_Waveform = CommonHelper.TestObj_Waveform_Lst[0];
                    }
                }
            }
            return refreshErrorCountersTPT;
        }

        /// <summary>
        /// This function is used to delete a existing report in the folder
        /// </summary>
        /// <param name="ClearPreviousData"></param>
        /// <param name="CurrentDirforCapture"></param>
        /// <param name="strCurrentOfflineReportPath"></param>
        private static void DeleteExistingReport(bool ClearPreviousData, string CurrentDirforCapture, string strCurrentOfflineReportPath)
        {
            try
            {
                if (ClearPreviousData)
                {
                    var getFolders = Directory.GetDirectories(CurrentDirforCapture).ToList();
                    foreach (var folder in getFolders)
                    {
                        var currentPathName = Path.GetFileName(folder);
                        if (currentPathName.Contains("OfflineReport_") && currentPathName != strCurrentOfflineReportPath)
                        {
                            Directory.Delete(folder, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        /// <summary>
        /// This function is used to process testname using the capture data
        /// </summary>
        /// <param name="i"></param>
        private bool ProcessTestNameUsingCaptureData(int i)
        {
            // Get test name from data
            bool ValueFound = false;
            try
            {
                var dirPath = Path.Combine(FWAppObj.FWHost.AppDataFolder, "SignalFiles", "Temp");
                if (Directory.Exists(dirPath))
                {
                    var fileData = Path.Combine(dirPath, TestLst[i].TestID + ".json");
                    if (File.Exists(fileData))
                    {
                        var fil = File.ReadAllText(fileData);
                        TestCaseDetails TestCaseObj = null;
                        List<TestCaseDetails> TestCaseLstObj = JSONSerializer.DeserializeUsingJSONConvert(fil, typeof(List<TestCaseDetails>));
                        if (TestCaseLstObj == null || !(TestCaseLstObj.Count > 0))
                        {
                            TestCaseObj = JSONSerializer.DeserializeUsingJSONConvert(fil, typeof(TestCaseDetails));
                        }
                        else
                        {
                            TestCaseObj = TestCaseLstObj[0];
                        }
                        if (TestCaseObj != null)
                        {
                            // Enum.Parse throws on an unknown name; the exception is caught below
                            // and false is returned.
                            ComplianceTestEnum DescEn = (ComplianceTestEnum)Enum.Parse(typeof(ComplianceTestEnum), TestCaseObj.m_TestId);
                            // Enum.Parse also accepts numeric text, such as "99999", which yields
                            // a value with no member; this check rejects such values.
                            if (Enum.IsDefined(typeof(ComplianceTestEnum), DescEn))
                            {
                                TestLst[i].TestNameEnum = DescEn;
                                TestLst[i].TestRes.m_TestDetailsfromSpecVersion = TestCaseObj.m_TestDetailsfromSpecVersion;
                                ValueFound = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return ValueFound;
        }

    }
}
