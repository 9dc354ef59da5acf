/*
 * Serves as a single shared helper that wraps the TPR engine and its tester controller and
 * assembles the data a UI poll needs. UpdateBucket is the main entry point: it gathers messages,
 * test results, plots, packet events, status, temperatures and progress into one dictionary keyed
 * by PolingBucketEnum. GetAllChannelData picks the plot source: a loaded scope waveform, an ADC
 * text file, or the live channels read from the engine. CreateTestResultsTree walks
 * CommonHelper.AllMoiTestList, counts outcomes and groups children into chapter nodes through
 * segregatetoPhaseModel. It writes the totals into the shared CommonHelper.TestResultSummary, so
 * each poll rewrites those counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.IO.Ports;
using TelbeTix;
using PelvoTec.DataPoints;
using Newtonsoft.Json;
using AppFrameWork;
using QiDataResultsModel;
using QiDataResultsModel.Models;
using QiDataResultsModel.UIModels;
using System.Net.NetworkInformation;
using PelvoTec;
using LordeLix;
using TelroTra;
using TelroTraTPR;
using System.Net.Sockets;
using AuthenticationAPI = ElteNor.AuthenticationAPI;

namespace QiDataModelTPR
{
    public partial class ControllerHelperTPR : IcontrollerHelper
    {
        /// <summary>
        /// Exposes m_c3EngineTPR through the Iengine interface, so both names always reach the same
        /// engine object.
        /// </summary>
        public Iengine _engine => m_c3EngineTPR;
        public QI_EngineTPR m_c3EngineTPR;

        /// <summary>
        /// Assigned once in the constructor from the engine's tester communication object; later
        /// changes to the engine's objTester do not update this field.
        /// </summary>
        public QiApiLib_TPR C3Controller;
        /// <summary>
        /// Holds the one instance that GetControllerHelper creates on its first call.
        /// </summary>
        private static ControllerHelperTPR _mModuleHelper;

        /// <summary>
        /// Only the first call uses AppMode to build the engine; every later call returns that same
        /// instance and ignores its argument.
        /// </summary>
        public static ControllerHelperTPR GetControllerHelper(string AppMode)
        {
            if (_mModuleHelper == null)
            {
                _mModuleHelper = new ControllerHelperTPR(AppMode);
            }

            return _mModuleHelper;
        }

        public QiControllerInfoModel ConfigQIpackets = null;

        public ElteNor.AuthenticationAPI Authcontroller = null;
        public List<ADCTimePeriods> adcTimePerioddata = null;
        private object m_tempbuffer = null;
        public bool TestCaseSkip = false;

        /// <summary>
        /// Both custom sequence lists start empty rather than null, so callers can add to them
        /// without a null check.
        /// </summary>
        public List<QiPacketInfoModel> custom_MPP_128kHZ_ConfiguredSequence = new List<QiPacketInfoModel>();
        public List<QiPacketInfoModel> custom_MPP_360kHZ_ConfiguredSequence = new List<QiPacketInfoModel>();
        /// <summary>
        /// Set while a scope waveform file is loaded; GetAllChannelData reads its length, rate and
        /// range, and sets it to null whenever it falls through to live channel data.
        /// </summary>
        public ISignal TekScopewfmFIle = null;
        /// <summary>
        /// TekStartTime and TekStopTime keep the scaled start and end times of the last scope-file
        /// plot (seconds times 100000000).
        /// </summary>
        public long TekStartTime = 0, TekStopTime = 0,ADCStopTime=0;

        /// <summary>
        /// The engine must be built first because C3Controller is read from its tester object on
        /// the next line.
        /// </summary>
        private ControllerHelperTPR(string AppMode)
        {
            m_c3EngineTPR = new QI_EngineTPR(AppMode);
            C3Controller = m_c3EngineTPR.objtesterComm.objTester;
            Authcontroller = new ElteNor.AuthenticationAPI();
            ConfigQIpackets = new QiControllerInfoModel();
            adcTimePerioddata = new List<ADCTimePeriods>();
            m_tempbuffer = new Object();
        }




        /// <summary>
        /// Builds one poll snapshot. If any step throws, the exception is logged and the entries
        /// added so far are still returned. Each key is added at most once, because Dictionary.Add
        /// throws on a duplicate key.
        /// </summary>
        public Dictionary<PolingBucketEnum, object> UpdateBucket()
        {
            Dictionary<PolingBucketEnum, object> bucket = new Dictionary<PolingBucketEnum, object>();
            try
            {
                bucket.Add(PolingBucketEnum.Message, GetMessageBox());
                bucket.Add(PolingBucketEnum.TestResults, GetTestResults());

                // Starts empty, so when the host is not BUSY the later check for channel 11 is
                // false and no plot-based temperature is added.
                Dictionary<int, ShortDisplayPoint> plotCollection = new Dictionary<int, ShortDisplayPoint>();
                if (FWAppObj.FWHost.HostState == HostState.BUSY)
                {
                    plotCollection = GetAllChannelData(0, 0, 2000);
                    bucket.Add(PolingBucketEnum.Plots, plotCollection);
                    // Reads events from the last recorded message index with StopIndex 0 and the
                    // streaming flag set.
                    bucket.Add(PolingBucketEnum.EventTable, GetCCLinePackets(0, FWAppObj.FWHost.RTDataManager.m_lastQImsgIndex, 0, true));

                    bucket.Add(PolingBucketEnum.TestStatus, GetTestStatus());
                }

                // Without thermomux, temperatures come from GetAmbientandCoilTemperatures. With
                // it, they are taken from the plot data, which only happens when this poll fetched
                // a channel 11 (only while BUSY).
                if (!CommonHelper.IsThermomuxEnableReq)
                    bucket.Add(PolingBucketEnum.TemperatureData, GetAmbientandCoilTemperatures());
                else
                {
                    if (plotCollection.ContainsKey(11) && !bucket.ContainsKey(PolingBucketEnum.TemperatureData))
                        bucket.Add(PolingBucketEnum.TemperatureData, GetTempValuesFromPlot());
                }
                // The coil optimum position is added only while that button helper flag is set.
                if (ModuleHelperTPR.btnClickHelper.GetCoilOptimumPosition)
                    bucket.Add(PolingBucketEnum.CoilOptimumPosition, AppController.CoilOptimumPosition);
                // The last three entries are added on every poll whatever the host state, unless
                // an earlier step threw.
                bucket.Add(PolingBucketEnum.AddionalInfo, GetAdditionalInformation());
                bucket.Add(PolingBucketEnum.FWProgressInfo, GetFirmwareProgressBar());
                bucket.Add(PolingBucketEnum.PowerTransferInfo, GetPowerTransferInfo());

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error_Developer_Logging, "Poling Bucket exception:" + ex);
            }
            return bucket;
        }

        /// <summary>
        /// Get CC Line packet data
        /// </summary>
        public List<CClinePacket> GetCCLinePackets(double stopTime, int lastPacketIndex, int StopIndex = 0, bool IsstreamingbucketPol = false)
        {
            List<QIPktData> eventPktData;
            m_c3EngineTPR.GetCCLinePacketDetails(lastPacketIndex, StopIndex, out eventPktData, IsstreamingbucketPol);
            List<CClinePacket> eventList = eventPktData.Select(packet => new CClinePacket(packet)).ToList();
            if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.EnablePlotLogs))
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info_Developer_Logging, "PlotControl(Broswerapp): CClinePacket COunt: " + eventPktData.Count);
            return eventList;
        }

        public List<AssersionMsg> GetAssersionPacketDetails_Calib(int lastPacketIndex, int StopIndex = 0, double setEloadValue = 50, bool circuitLoss_Calib = false)
        {
            // Passes 0 as the engine's third argument and forwards the load value and circuit-loss
            // flag unchanged.
            return m_c3EngineTPR.GetAssersionPacketDetails_Calib(lastPacketIndex, StopIndex, 0, setEloadValue, circuitLoss_Calib);
        }

        public List<AssersionMsg> GetC3EPPBPPAssersionPacketDetails_Calib(int lastPacketIndex, int StopIndex = 0, double setEloadValue = 50, int rPPCalib_Ver = 0)
        {
            // Routes to the engine's RPP TPR assertion reader, again with 0 as the third argument
            // and the calibration version last.
            return m_c3EngineTPR.GetC3RPP_TPR_AssersionPacketDetails(lastPacketIndex, StopIndex, 0, setEloadValue, rPPCalib_Ver);
        }

        public V2_RPPCalibDataModel GetC3TPRRPPAssersionPacketDetails_Calib_V2(int lastPacketIndex, int StopIndex = 0, double targetVrect = 0, double tolerance = 0, int pacCount = 0)
        {
            // Forwards the V2 RPP calibration request to the engine unchanged.
            return m_c3EngineTPR.GetC3TPRRPPAssersionPacketDetails_Calib_V2(lastPacketIndex, StopIndex, targetVrect, tolerance, pacCount);
        }

        /// <summary>
        ///  Reading all defined signal from controller as per request
        /// </summary>
        public Dictionary<int, ShortDisplayPoint> GetAllChannelData(double startTime, double stopTime, int numberOfSamples)
        {
            Dictionary<int, ShortDisplayPoint> plotCollection = new Dictionary<int, ShortDisplayPoint>();
            if (FWAppObj.FWHost.isTekScopeFile && FWAppObj.FWHost.HostState == HostState.READY)
            {
                // Clears the stored CC line packets on each scope-file read, so no stale packet
                // events accompany the file plot.
                FWAppObj.FWHost.RTDataManager.RTCCLinePktStore.Clear();
                // Product of record length and sample rate, used as the end time when no stop time
                // is given.
                double totalTime = (TekScopewfmFIle.RecordLength * TekScopewfmFIle.SampleRate);
                ShortDisplayPoint sdp = new ShortDisplayPoint();
                sdp.DisplayDataChunk.AddRange(GetDisplaySeries(startTime, stopTime));
                // Pads the axis by half a unit and rounds outward; for example, a minimum of -1.2
                // gives floor(-1.7) = -2, and a maximum of 3.1 gives ceil(3.6) = 4.
                sdp.YaxisMin = (int)Math.Floor(TekScopewfmFIle.MinValue - 0.5);
                sdp.YaxisMax = (int)Math.Ceiling(TekScopewfmFIle.MaxValue + 0.5);
                // A stop time of zero or less means the whole record. Times are scaled by
                // 100000000 and truncated to long; for example, 0.5 becomes 50000000.
                if (stopTime <= 0)
                { sdp.EndDataLongTime = (long)(totalTime * 100000000); sdp.AbsoluteEndTime = (long)(totalTime * 100000000); }
                else
                { sdp.EndDataLongTime = (long)(stopTime * 100000000); sdp.AbsoluteEndTime = (long)(stopTime * 100000000); }
                sdp.StartDataLongTime = (long)(startTime * 100000000);
                sdp.AbsoluteStartTime = (long)(startTime * 100000000);
                // Remembers the plotted range in the shared fields for other callers.
                TekStartTime = sdp.AbsoluteStartTime;
                TekStopTime = sdp.AbsoluteEndTime;
                plotCollection.Add(19, sdp);
            }
            else if (FWAppObj.FWHost.isADCTextFile && FWAppObj.FWHost.HostState == HostState.READY)
            {
                ShortDisplayPoint sdp = DrawADCdata(startTime, stopTime);
                plotCollection.Add(19, sdp);
            }
            else
            {
                // Reading live data drops any loaded scope waveform. The plot keys are the
                // engine's channel numbers, so a repeated channel number would make Add throw.
                TekScopewfmFIle = null;
                List<int> channelNumbers = m_c3EngineTPR.GetSignalChannelNumbers();

                for (int channelNumber = 0; channelNumber < channelNumbers.Count; channelNumber++)
                    plotCollection.Add(channelNumbers[channelNumber], m_c3EngineTPR.GetSignalPlotDetails(channelNumbers[channelNumber], startTime, stopTime, numberOfSamples));
            }
            if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.EnablePlotLogs))
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info_Developer_Logging, "PlotControl(Broswerapp): Channel Count: " + plotCollection.Count);
            return plotCollection;
        }


        /// <summary>
        /// Get Test Status
        /// </summary>
        public Dictionary<string, string> GetTestStatus()
        {
            // Keys depend on the mode. In standard mode, "Test Status" is sent only when the coil
            // optimum button is disabled. When the button is enabled, signal strength is formatted
            // as value and voltage, e.g. 42 and 1.5 give "42 (1.5V)"; when disabled, it is the
            // plain value plus a meter value.
            Dictionary<string, string> dictTestStatus = new Dictionary<string, string>();

            if (!QIHelper.EnabledCustomMode)
            {
                if (!QIHelper.EnableCoiloptimumPositionbtn)
                    dictTestStatus.Add("Test Status", StatusWindow.TestCurrentstep);
                dictTestStatus.Add("Status", StatusWindow.Status);

                if (QIHelper.EnableCoiloptimumPositionbtn)
                {
                    dictTestStatus.Add("SignalStrength", StatusWindow.signalStrengthValue.ToString() + " (" + StatusWindow.SignalStrengthVoltage.ToString() + "V)");
                    dictTestStatus.Add("MaxSignalStrength", StatusWindow.MaxSignalStrengthValue.ToString() + " (" + StatusWindow.MaxSignalStrengthVoltage.ToString() + "V)");
                }
                else
                {
                    dictTestStatus.Add("SignalStrength", StatusWindow.signalStrengthValue.ToString());
                    dictTestStatus.Add("SignalStrengthMeter", StatusWindow.signalStrengthMeterValue.ToString());
                }
            }
            else
            {
                // Custom mode sends only the status, plus signal strength and its maximum when the
                // coil optimum button is enabled.
                dictTestStatus.Add("Status", StatusWindow.Status);
                if (QIHelper.EnableCoiloptimumPositionbtn)
                {
                    dictTestStatus.Add("SignalStrength", StatusWindow.signalStrengthValue.ToString() + " (" + StatusWindow.SignalStrengthVoltage.ToString() + "V)");
                    dictTestStatus.Add("MaxSignalStrength", StatusWindow.MaxSignalStrengthValue.ToString() + " (" + StatusWindow.MaxSignalStrengthVoltage.ToString() + "V)");
                }
            }


            return dictTestStatus;
        }


        /// <summary>
        /// Get the Test Results Tree structure. This would be collected from the TestCase Details present in the dictionary.
        /// </summary>
        public TestExecutionPollModel GetTestResults()
        {
            List<TestResultsModel> testResultsTree = new List<TestResultsModel>();
            // This empty model is what is returned if building the tree throws; the exception is
            // logged at info level.
            TestExecutionPollModel t = new TestExecutionPollModel();
            try
            {
                testResultsTree = CreateTestResultsTree();
                t = new TestExecutionPollModel()
                {
                    TestResults = testResultsTree,
                    AppStatus = new StatusModel(FWAppObj.FWHost.HostState, FWAppObj.FWHost.EthernetConnectionStatus),
                    Summary = CommonHelper.TestResultSummary
                };

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info_Developer_Logging, "GetTestResults -> " + ex);
            }
            return t;

        }
        /// <summary>
        /// Create a TestResultsTree based on TestResults from the data Keeper or ResultsDictionary
        /// </summary>
        private List<TestResultsModel> CreateTestResultsTree()
        {
            // incsocount collects Blocked results and is passed as the third count, in the
            // inconclusive position of the summary.
            int passcount = 0, failcount = 0, incsocount = 0, othercount = 0, notExecutedCount = 0;
            List<TestResultsModel> treeModel = new List<TestResultsModel>();
            try
            {
                // A load-trace clear while READY zeroes the summary and returns an empty tree. The
                // flag is only reset further down, so every READY poll keeps returning empty until
                // a poll happens in another host state.
                if (CommonHelper.clearTestResultsForLoadTrace && FWAppObj.FWHost.HostState == HostState.READY)
                {

                    CommonHelper.TestResultSummary.AddTestResultsCount(passcount, failcount, incsocount, othercount, notExecutedCount);
                    CommonHelper.TestResultSummary.RepeatLoop = "0";
                    CommonHelper.TotalTestCaseCount = 0;
                    return treeModel;
                }

                CommonHelper.clearTestResultsForLoadTrace = false;
                // Makes one top-level node per MOI. It starts as NOT_EXECUTED, and each selected
                // child's result is folded into it through UpdateMoiTestResult.
                foreach (AppFrameWork.QIAppMode MOI in CommonHelper.AllMoiTestList.Keys)
                {
                    TestResultsModel node = new TestResultsModel()
                    {
                        DisplayString = EnumHelper.GetEnumDescription(MOI, true),
                        Id = MOI.ToString(),
                        Result = TestResult.NOT_EXECUTED,
                        TestNotificationInfo = TestNotification.NoMessage,
                        Children = new List<TestResultsModel>()
                    };
                    List<TestCaseDetails> DetailsList = CommonHelper.AllMoiTestList[MOI];

                    /* Sorting Concept */
                    DetailsList = CommonHelper.SortChaptersBySequenceOrder(DetailsList);

                    for (int i = 0; i < DetailsList.Count; i++)
                    {

                        // Only selected test cases become child nodes and are counted.
                        if (DetailsList[i].IsSelected)
                        {
                            TestResultsModel childNode = new TestResultsModel(DetailsList[i].TestId,
                                                                              DetailsList[i].TestId,
                                                                              DetailsList[i].TestResultObject,
                                                                              DetailsList[i].BRIVATRAPlotTraceLoc
                                                                              );
                            childNode.TestNotificationInfo = TestNotification.NoMessage;
                            // While BUSY, the test case now executing is shown as RUNNING in place
                            // of its stored result. It then falls into othercount; for example, 3
                            // passes, 1 fail and 1 running give a total of 5 with othercount 1.
                            if (FWAppObj.FWHost.HostState == HostState.BUSY)
                            {
                                if (CommonHelper.PresentExecuTestEnum == DetailsList[i].TestCaseEnum)
                                {
                                    childNode.Result = TestResult.RUNNING;
                                }
                            }
                            // A stored notification replaces the default NoMessage only when it is
                            // something else.
                            if (!(DetailsList[i].TestResultObject.Testnotification == TestNotification.NoMessage))
                                childNode.TestNotificationInfo = DetailsList[i].TestResultObject.Testnotification;

                            if (childNode.Result == TestResult.PASS) passcount++;
                            else if (childNode.Result == TestResult.FAIL) failcount++;
                            else if (childNode.Result == TestResult.Blocked) incsocount++;                            
                            else if (childNode.Result == TestResult.NOT_EXECUTED) notExecutedCount++;                            
                            else othercount++;

                            node.Result = UpdateMoiTestResult(node.Result, childNode.Result);
                            node.Children.Add(childNode);
                        }

                    }
                    // Regroups the MOI's children under chapter nodes; an MOI with no resulting
                    // children is left out of the tree.
                    node.Children = segregatetoPhaseModel(node, MOI);

                    if (node.Children.Count > 0)
                        treeModel.Add(node);
                }

                // With no MOI lists, the summary is replaced by a fresh model. The capture
                // branches below build a three-level tree marked PASS but add nothing to the
                // counters, so their totals stay zero.
                if (CommonHelper.AllMoiTestList.Keys.Count == 0)
                {
                    // Single waveform and singleTC file reading
                    CommonHelper.TestResultSummary = new TestResultSummaryModel();

                    // The capture file path joins DirSignalPath, the test id and ".grltrace"; for
                    // example, "QiSignalCapture" gives DirSignalPath + "QiSignalCapture.grltrace".
                    if (LordeLix.QIHelper.CurrentTestID == "QiSignalCapture" || LordeLix.QIHelper.CurrentTestID == "FODtestCaseManualExecution")
                    {

                        TestResultsModel node = new TestResultsModel()
                        {
                            DisplayString = "QiSignalCapture",
                            Id = "Exerciser Capture",
                            CaptureFileName = FWAppObj.FWHost.DirSignalPath + LordeLix.QIHelper.CurrentTestID + ".grltrace",
                            Result = TestResult.PASS
                        };

                        TestResultsModel childNode = new TestResultsModel()
                        {
                            DisplayString = "QiSignalCapture",
                            Id = "Exerciser Capture",
                            CaptureFileName = FWAppObj.FWHost.DirSignalPath + LordeLix.QIHelper.CurrentTestID + ".grltrace",
                            Result = TestResult.PASS
                        };

                        TestResultsModel secondChildNode = new TestResultsModel()
                        {
                            DisplayString = "QiSignalCapture",
                            Id = "Exerciser Capture",
                            CaptureFileName = FWAppObj.FWHost.DirSignalPath + LordeLix.QIHelper.CurrentTestID + ".grltrace",
                            Result = TestResult.PASS
                        };

                        childNode.Children.Add(secondChildNode);
                        node.Children.Add(childNode);
                        treeModel.Add(node);
                    }
                    else if (LordeLix.QIHelper.CurrentTestID != "")
                    {
                        TestResultsModel node = new TestResultsModel()
                        {
                            DisplayString = LordeLix.QIHelper.CurrentTestID,
                            Id = "",
                            CaptureFileName = FWAppObj.FWHost.DirSignalPath + LordeLix.QIHelper.CurrentTestID + ".grltrace",
                            Result = TestResult.PASS
                        };

                        TestResultsModel childNode = new TestResultsModel()
                        {
                            DisplayString = LordeLix.QIHelper.CurrentTestID,
                            Id = "",
                            CaptureFileName = FWAppObj.FWHost.DirSignalPath + LordeLix.QIHelper.CurrentTestID + ".grltrace",
                            Result = TestResult.PASS
                        };

                        TestResultsModel secondChildNode = new TestResultsModel()
                        {
                            DisplayString = LordeLix.QIHelper.CurrentTestID,
                            Id = "",
                            CaptureFileName = FWAppObj.FWHost.DirSignalPath + LordeLix.QIHelper.CurrentTestID + ".grltrace",
                            Result = TestResult.PASS
                        };
                        childNode.Children.Add(secondChildNode);
                        node.Children.Add(childNode);
                        treeModel.Add(node);
                    }
                    else if (CommonHelper.TestObj_Waveform != null)
                    {
                        // The waveform builder fills ts by reference, and its counts replace the
                        // local ones so the summary below reflects the waveform results.
                        TestResultSummaryModel ts = new TestResultSummaryModel();
                        treeModel = CreateTestResultForWaveform(CommonHelper.TestObj_Waveform, ref ts);
                        passcount = ts.PassCount;
                        failcount = ts.FailCount;
                        incsocount = ts.InconclusiveCount;
                        othercount = ts.OtherCount;
                        notExecutedCount = ts.notExecutedCount;
                    }

                }

                else if ((FWAppObj.FWHost.HostState == HostState.READY) && !CommonHelper.isTestConfigExecution)
                {
                    if (CommonHelper.isTestConfigExecution)
                    {
                        TestResultSummaryModel ts = new TestResultSummaryModel();
                        treeModel = CreateTestResultsFromResultsKeeper(CommonHelper.resultsKeeper, ref ts);
                        passcount = ts.PassCount;
                        failcount = ts.FailCount;
                        incsocount = ts.InconclusiveCount;
                        othercount = ts.OtherCount;
                        notExecutedCount = ts.notExecutedCount;
                    }
                }


                // Writes the accumulated counts into the shared summary; the total is their plain
                // sum.
                CommonHelper.TestResultSummary.AddTestResultsCount(passcount, failcount, incsocount, othercount, notExecutedCount);
                CommonHelper.TestResultSummary.TotalTestCaseCount = passcount + failcount + incsocount + othercount + notExecutedCount;

            }
            catch (Exception ex)
            {
            }
            finally
            {
            }

            // Exceptions are discarded silently, so after a failure the tree built so far is
            // returned and the summary keeps whatever counts it last held.
            return treeModel;

        }


        /// <summary>
        /// Groups one MOI's children into chapter nodes ordered by SortChaptersBySequenceOrder. A
        /// child joins a chapter when its testParentId equals the TestId of a test case whose spec
        /// chapter string is that chapter's enum name. Only the WPCtester and ACTester modes build
        /// chapters; any other mode falls through to the flat list.
        /// </summary>
        public List<TestResultsModel> segregatetoPhaseModel(TestResultsModel inList, QIAppMode Moi)
        {
            List<TestResultsModel> modelresult = new List<TestResultsModel>();
            List<CTS_ChapterGroup> seggregationList;
            try
            {
                seggregationList = CommonHelper.SortChaptersBySequenceOrder(Enum.GetValues(typeof(CTS_ChapterGroup)).Cast<CTS_ChapterGroup>().ToList());
                if (FWAppObj.FWHost.AppMode == AppModule.WPCtester)
                {
                    foreach (CTS_ChapterGroup chapter in seggregationList)
                    {
                        TestResultsModel results = new TestResultsModel();
                        results.DisplayString = EnumHelper.GetEnumDescription(chapter, true);
                        results.Id = results.DisplayString;
                        // Matching runs against every test case of the MOI, selected or not, but
                        // only children that already exist can be picked up, so unselected cases
                        // add nothing.
                        List<TestCaseDetails> Totallist = CommonHelper.AllMoiTestList[Moi].FindAll(x => x.TestDetailsfromSpecVersion._chapter == chapter.ToString());
                        if (Totallist.Count > 0)
                        {
                            results.Children.AddRange(GetCommonPeopleByName(inList.Children, Totallist));
                        }
                        foreach (TestResultsModel testResult in results.Children)
                        {
                            // Each chapter's result is folded from its children in the same way as
                            // the MOI node's result.
                            results.Result = UpdateMoiTestResult(results.Result, testResult.Result);
                        }
                        if (results.Children.Count > 0)
                        {
                            modelresult.Add(results);
                        }
                    }
                }

                else if (FWAppObj.FWHost.AppMode == AppModule.ACTester )
                {
                    if (inList.Children.Count > 0)
                    {
                        TestResultsModel results2 = new TestResultsModel();
                        foreach (CTS_ChapterGroup chapter in seggregationList)
                        {
                            TestResultsModel results = new TestResultsModel();
                            results.DisplayString = EnumHelper.GetEnumDescription(chapter, true);
                            // ACTester also tolerates a null or empty AllMoiTestList; chapters are
                            // then left empty and skipped.
                            if (CommonHelper.AllMoiTestList?.Count > 0)
                            {
                                List<TestCaseDetails> Totallist = CommonHelper.AllMoiTestList[Moi].FindAll(x => x.TestDetailsfromSpecVersion._chapter == chapter.ToString());
                                if (Totallist.Count > 0)
                                {
                                    results.Children.AddRange(GetCommonPeopleByName(inList.Children, Totallist));
                                }
                            }
                            results.Id = results.DisplayString;

                            foreach (TestResultsModel testResult in results.Children)
                            {
                                results.Result = UpdateMoiTestResult(results.Result, testResult.Result);
                            }
                            if (results.Children.Count > 0)
                            {
                                modelresult.Add(results);
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error_Developer_Logging, "ControllerHelperTPR->SegregatePhaseModel()=>" + ex);
            }
            finally
            {
                // Falls back to the ungrouped children only when no chapter was built. If an
                // exception hits midway, the chapters already built are still returned.
                if (modelresult.Count <= 0)
                    modelresult = inList.Children;
            }

            return modelresult;
        }


        /// <summary>
        /// Keeps list1's order and includes each child at most once, even when several test cases
        /// share its parent id. It compares every child with every test case.
        /// </summary>
        private List<TestResultsModel> GetCommonPeopleByName(List<TestResultsModel> list1, List<TestCaseDetails> list2)
        {

            return list1.Where(p1 => list2.Any(p2 => p2.TestId == p1 .testParentId)).ToList();
        }
    }
}
