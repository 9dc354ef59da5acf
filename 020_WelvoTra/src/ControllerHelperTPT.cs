/*
 * Collects the data a browser UI polls for and packs it into a dictionary keyed by
 * PolingBucketEnum. One shared instance is created on the first call to GetControllerHelper. It
 * owns the TPT engine, a controller object taken from that engine, and a store consulted before
 * change-filtered fields are added. On each poll, UpdateBucket adds the message box, test results
 * and test status. Plot data, packet lines and progress are added only while the host is busy, and
 * several other fields are added only when the store reports a change. Test results are rebuilt on
 * every poll from the global selected-test lists into a module-to-test tree, and the tree is then
 * regrouped into phases.
 */
namespace WelvoTra
{
    using AppFrameWork;
    using PelvoTec.DataPoints;
    using ElteNor;
    using TelroTra;
    using DorvoNor;
    using PacketModuleLib;
    using WelvoTra.UIHelperFiles.Helper;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms.DataVisualization.Charting;

    public partial class ControllerHelperTPT : IcontrollerHelper
    {
        /// <summary>
        /// Built in the constructor and exposed through _engine; packet lines, channel plots and
        /// assertion details are all read from it.
        /// </summary>
        public QI_EngineTPT m_c3EngineTPT;
        /// <summary>
        /// Read from the engine's tester communication object during construction, not created
        /// separately.
        /// </summary>
        public DorvoNor.QiApiLib_TPT C3Controller;

        /// <summary>
        /// Consulted per bucket key: a field guarded by HasDataChanged is added to the bucket only
        /// when this store returns true for it.
        /// </summary>
        private readonly PolingDataModel _PolingdataStore;
        /// <summary>
        /// Holds the single instance returned by every call to GetControllerHelper.
        /// </summary>
        private static ControllerHelperTPT _mModuleHelper;
        public Iengine _engine => this.m_c3EngineTPT;

        // Factory to provide instance
        public static ControllerHelperTPT GetControllerHelper(string AppMode)
        {
            // Only the first caller's AppMode reaches the constructor; later calls return the
            // existing instance and their AppMode argument has no effect.
            if (_mModuleHelper == null)
            {
                _mModuleHelper = new ControllerHelperTPT(AppMode);
            }
            return _mModuleHelper;
        }

        public QiDataResultsModel.Models.QiControllerInfoModel ConfigQIpackets = null;
        public QiDataResultsModel.Models.QiTptControllerInfoModel ConfigMppTptpackets = null;
        private AuthenticationAPI Authcontroller = null;
        private List<QiDataResultsModel.UIModels.ADCTimePeriods> adcTimePerioddata = null;
        public bool TestCaseSkip = false; //Added to handle the skip condition in MPP TPT test case Packet_VerificationADC_Sequence
        public ISignal TekScopewfmFIle = null; //ISignal object used in ADC packet details
        /// <summary>
        /// Both are set by GetAllChannelData to the start and end of the last scope-file plot,
        /// scaled by 1e8.
        /// </summary>
        public long TekStartTime = 0;
        public long TekStopTime = 0;
        public List<QiDataResultsModel.Models.QiTptPacketInfoModel> custom_MPP_TPT_128kHZ_ConfiguredSequence = new List<QiDataResultsModel.Models.QiTptPacketInfoModel>(); //custom QI packets which need to configure @128kHz
        public List<QiDataResultsModel.Models.QiTptPacketInfoModel> custom_MPP_TPT_360kHZ_ConfiguredSequence = new List<QiDataResultsModel.Models.QiTptPacketInfoModel>(); //custom QI packets which need to configure @360kHz
        public long ADCStopTime = 0;

        // Contructor
        private ControllerHelperTPT(string AppMode)
        {
            // The engine must exist first, because the next line reads the controller out of it.
            m_c3EngineTPT = new QI_EngineTPT(AppMode);
            this.C3Controller = m_c3EngineTPT.objtesterComm.objTester;
            this.Authcontroller = new AuthenticationAPI();
            adcTimePerioddata = new List<QiDataResultsModel.UIModels.ADCTimePeriods>();
            _PolingdataStore = new PolingDataModel();
        }

        // This method is used to get all information required to update for the UI
        public Dictionary<PolingBucketEnum, object> UpdateBucket()
        {
            // A new dictionary is built on every poll; a key that is left out tells the UI there
            // is nothing new for that field.
            Dictionary<PolingBucketEnum, object> BucketData = new Dictionary<PolingBucketEnum, object>();
            // If an exception is thrown partway through, BucketData keeps whatever fields were
            // added before it and the error is only logged.
            try
            {
                UpdateAllFieldsInPoling(BucketData);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "Poling Bucket exception:" + ex);
            }
            finally
            {
                // After a browser refresh, any partial bucket is thrown away and rebuilt once, and
                // the flag is cleared so the next poll behaves normally again.
                if (FWAppObj.FWHost.isBrowserRefreshed)
                {
                    BucketData = new Dictionary<PolingBucketEnum, object>();
                    UpdateAllFieldsInPoling(BucketData);
                    FWAppObj.FWHost.isBrowserRefreshed = false;
                }
            }
            return BucketData;
        }

        private void UpdateAllFieldsInPoling(Dictionary<PolingBucketEnum, object> BucketData)
        {
            #region Update common fields - in every polling this should get executed

            // The message box and test results are added unconditionally, so every poll carries
            // them.
            AppFrameWork.WebUIMessage msgData = GetMessageBox();
            BucketData.Add(PolingBucketEnum.MessageBox, msgData);

            QiDataResultsModel.Models.TestExecutionPollModel testExecutionPoll = GetTestResults();
            BucketData.Add(PolingBucketEnum.TestResults, testExecutionPoll);
            #endregion

            #region Poll to be done only if execution is in progress

            // Plot data, packet lines and progress are fetched only while a test runs; otherwise
            // only the current step text is sent under TestStatus.
            if (FWAppObj.FWHost.HostState == HostState.BUSY)
            {
                // With a stop time of 0.0, the scope-file branch of GetAllChannelData plots to the
                // end of the record; 2000 is the sample count passed to the engine for live
                // channels.
                Dictionary<int, ShortDisplayPoint> channelVal = GetAllChannelData(0.0, 0.0, 2000);
                if (_PolingdataStore.HasDataChanged(PolingBucketEnum.PlotData, channelVal)) BucketData.Add(PolingBucketEnum.PlotData, channelVal);

                // Packets are read from the last message index the real-time data manager
                // recorded, with streaming-poll mode on.
                List<QiDataResultsModel.Models.CClinePacket> ccData = GetCCLinePackets(0.0, FWAppObj.FWHost.RTDataManager.m_lastQImsgIndex, 0, true);
                BucketData.Add(PolingBucketEnum.PacketMessages, ccData);  // No need to check if there is change or not here as new data is fetched only when user clicks on poll

                Dictionary<string, string> testExecProgressBar = GetTestStatus();
                BucketData.Add(PolingBucketEnum.TestStatus, testExecProgressBar);
            }
            else
            {
                var testdetails = new Dictionary<string, string>();
                testdetails.Add("Test Status", StatusWindow.TestCurrentstep);
                BucketData.Add(PolingBucketEnum.TestStatus, testdetails);
            }

            // The coil position is sent only while this button flag is set and the stored value
            // reports a change.
            if (ModuleHelperTPT.btnClickHelper.GetCoilOptimumPosition)
            {
                if (_PolingdataStore.HasDataChanged(PolingBucketEnum.CoiloptPosition, AppController.CoilOptimumPosition)) BucketData.Add(PolingBucketEnum.CoiloptPosition, AppController.CoilOptimumPosition);
            }

            var additionalField = GetAdditionalInformation();
            if (_PolingdataStore.HasDataChanged(PolingBucketEnum.AdditionalInfo, additionalField)) BucketData.Add(PolingBucketEnum.AdditionalInfo, additionalField);

            // Progressbar for Firmware upgrade
            var progressbar = GetFirmwareProgressBar();
            if (_PolingdataStore.HasDataChanged(PolingBucketEnum.FirmwareUpgradeStatus, progressbar)) BucketData.Add(PolingBucketEnum.FirmwareUpgradeStatus, progressbar);

            var powerTransfer = GetPowerTransferInfo();
            if (_PolingdataStore.HasDataChanged(PolingBucketEnum.PowerXferStatus, powerTransfer)) BucketData.Add(PolingBucketEnum.PowerXferStatus, powerTransfer);

            var AdmninTestMode = GetAdminModeStatus();
            if (_PolingdataStore.HasDataChanged(PolingBucketEnum.TestModeStatus, AdmninTestMode)) BucketData.Add(PolingBucketEnum.TestModeStatus, AdmninTestMode);
            #endregion
        }

        /// <summary>
        /// Asks the engine for packets starting at lastPacketIndex up to StopIndex, then wraps each
        /// one in a CClinePacket for the UI, keeping the engine's order.
        /// </summary>
        public List<QiDataResultsModel.Models.CClinePacket> GetCCLinePackets(double stopTime, int lastPacketIndex, int StopIndex = 0, bool IsstreamingbucketPol = false)
        {
            List<QIPktData> ccDataList;
            m_c3EngineTPT.GetCCLinePacketDetails(lastPacketIndex, StopIndex, out ccDataList, IsstreamingbucketPol);
            List<QiDataResultsModel.Models.CClinePacket> kk = ccDataList.Select(packet => new QiDataResultsModel.Models.CClinePacket(packet)).ToList();

            // When the debug-plot property is on, the number of packets fetched is logged.
            if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.DEBUG_PLOT_DATA_TO_BROWSER))  FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "PlotControl(Broswerapp): CClinePacket COunt: " + ccDataList.Count.ToString());
            return kk;
        }
        /// <summary>
        /// Forwards the call to the engine, passing a fixed 0 in the third position ahead of the
        /// load value and the calibration flag.
        /// </summary>
        public List<AssersionMsg> GetAssersionPacketDetails_Calib(int lastPacketIndex, int StopIndex = 0, double setEloadValue = 50, bool circuitLoss_Calib = false)
        {
            return m_c3EngineTPT.GetAssersionPacketDetails_Calib(lastPacketIndex, StopIndex, 0, setEloadValue, circuitLoss_Calib);

        }

        /// <summary>
        /// Forwards to the engine's RPP TPT assertion method with a fixed 0 in the third position
        /// and the calibration version last.
        /// </summary>
        public List<AssersionMsg> GetC3EPPBPPAssersionPacketDetails_Calib(int lastPacketIndex, int StopIndex = 0, double setEloadValue = 50,int rPPCalib_Ver = 0)
        {
            return m_c3EngineTPT.GetC3RPP_TPT_AssersionPacketDetails(lastPacketIndex, StopIndex, 0, setEloadValue, rPPCalib_Ver);

        }
        /// <summary>
        /// Picks one of three sources in this order: a loaded scope waveform file when the host is
        /// ready, an ADC text file when the host is ready, and otherwise the live engine channels.
        /// Data from either file is returned under the single key 19, while live data is keyed by
        /// channel number.
        /// </summary>
        public Dictionary<int, ShortDisplayPoint> GetAllChannelData(double startTime, double stopTime, int numberOfSamples)
        {
            Dictionary<int, ShortDisplayPoint> displayPoints = new Dictionary<int, ShortDisplayPoint>();

            if (FWAppObj.FWHost.isTekScopeFile && FWAppObj.FWHost.HostState == HostState.READY)
            {
                // The real-time packet store is cleared every time this branch runs, that is, on
                // every poll that plots a scope file.
                FWAppObj.FWHost.RTDataManager.RTCCLinePktStore.Clear();
                // This is the record length multiplied by the SampleRate value. Below it is
                // treated as the record's end time and scaled by 1e8, so 0.002 becomes 200000.
                double Totaltime = this.TekScopewfmFIle.RecordLength * this.TekScopewfmFIle.SampleRate;
                ShortDisplayPoint pointdata = new ShortDisplayPoint();
                pointdata.DisplayDataChunk.AddRange(GetDisplaySeries(startTime, stopTime));
                // The axis bounds are widened by 0.5 and then rounded outward; for example, a
                // minimum of -3.2 gives floor(-3.7) = -4 and a maximum of 4.1 gives ceil(4.6) = 5.
                pointdata.YaxisMin = (int)System.Math.Floor(this.TekScopewfmFIle.MinValue - 0.5);
                pointdata.YaxisMax = (int)System.Math.Ceiling(this.TekScopewfmFIle.MaxValue + 0.5);
                // A stop time of zero or less means plotting to the end of the whole record;
                // otherwise the given stop time ends the window.
                if (stopTime <= 0)
                {
                    pointdata.EndDataLongTime = (long)(Totaltime * 1e8); //Converted to 100ns resolution 
                    pointdata.AbsoluteEndTime = (long)(Totaltime * 1e8); //Converted to 100ns resolution 

                }
                else
                {
                    pointdata.EndDataLongTime = (long)(stopTime * 1e8); //Converted to 100ns resolution 
                    pointdata.AbsoluteEndTime = (long)(stopTime * 1e8); //Converted to 100ns resolution 
                }
                pointdata.StartDataLongTime = (long)(startTime * 1e8); //Converted to 100ns resolution;  //since this is the first data
                pointdata.AbsoluteStartTime = (long)(startTime * 1e8); //Converted to 100ns resolution; //since this is the first data
                // The plotted window is kept in public fields, so it can be read after this method
                // returns.
                this.TekStartTime = pointdata.AbsoluteStartTime;
                this.TekStopTime = pointdata.AbsoluteEndTime;
                // File data goes under key 19 instead of a channel number reported by the engine.
                displayPoints.Add(19, pointdata);
            }
            else if (FWAppObj.FWHost.isADCTextFile && FWAppObj.FWHost.HostState == HostState.READY)
            {
                // ADC file data is built by DrawADCdata for the same time window and placed under
                // key 19 as well.
                ShortDisplayPoint pointdata = DrawADCdata(startTime, stopTime);
                displayPoints.Add(19, pointdata);
            }
            else
            {
                // Any loaded scope waveform reference is dropped whenever live channels are
                // plotted.
                this.TekScopewfmFIle = null;
                List<Int32> channelNumbers = m_c3EngineTPT.GetSignalChannelNumbers();

                // One entry is added for each channel number the engine reports; if a channel
                // number is repeated, Add throws.
                for (int channelCount = 0; channelCount < channelNumbers.Count; channelCount++)
                {
                    ShortDisplayPoint pointdata = m_c3EngineTPT.GetSignalPlotDetails(channelNumbers[channelCount], startTime, stopTime, numberOfSamples);
                    displayPoints.Add(channelNumbers[channelCount], pointdata);
                }
            }


            // When the debug-plot property is on, the number of channel entries returned is
            // logged.
            if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.DEBUG_PLOT_DATA_TO_BROWSER)) FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "PlotControl(Broswerapp): Channel Count: " + displayPoints.Count.ToString());
            return displayPoints;
        }

        /// <summary>
        /// The keys returned depend on two flags. In normal mode with coil-position mode off, the
        /// result holds Test Status, Status, SignalStrength and SignalStrengthMeter. In normal mode
        /// with coil mode on, it holds Status and the two strength-with-voltage keys. In custom
        /// mode, it holds only Status, plus the strength-with-voltage keys when coil mode is on.
        /// </summary>
        public Dictionary<string, string> GetTestStatus()
        {
            Dictionary<string, string> TestExecutionProgressValues = new Dictionary<string, string>();
            if (!QIHelper.EnabledCustomModeTPT)
            {
                if (!QIHelper.EnableCoiloptimumPositionbtn)
                    TestExecutionProgressValues.Add("Test Status", StatusWindow.TestCurrentstep);
                TestExecutionProgressValues.Add("Status", StatusWindow.Status);

                if (QIHelper.EnableCoiloptimumPositionbtn)
                {
                    // Each value joins the strength and its voltage; for example, a strength of 42
                    // at 1.5 gives "42 (1.5V)".
                    TestExecutionProgressValues.Add("SignalStrength", StatusWindow.signalStrengthValue.ToString() + " (" + StatusWindow.SignalStrengthVoltage.ToString() + "V)");
                    TestExecutionProgressValues.Add("MaxSignalStrength", StatusWindow.MaxSignalStrengthValue.ToString() + " (" + StatusWindow.MaxSignalStrengthVoltage.ToString() + "V)");
                }
                else
                {
                    TestExecutionProgressValues.Add("SignalStrength", StatusWindow.signalStrengthValue.ToString());
                    TestExecutionProgressValues.Add("SignalStrengthMeter", StatusWindow.signalStrengthMeterValue.ToString());
                }

            }
            else
            {
                // Custom mode sends no step text and, without coil mode, no signal strength
                // either.
                TestExecutionProgressValues.Add("Status", StatusWindow.Status);
                if (QIHelper.EnableCoiloptimumPositionbtn)
                {
                    TestExecutionProgressValues.Add("SignalStrength", StatusWindow.signalStrengthValue.ToString() + " (" + StatusWindow.SignalStrengthVoltage.ToString() + "V)");
                    TestExecutionProgressValues.Add("MaxSignalStrength", StatusWindow.MaxSignalStrengthValue.ToString() + " (" + StatusWindow.MaxSignalStrengthVoltage.ToString() + "V)");
                }
            }
            return TestExecutionProgressValues;
        }

        /// <summary>
        /// If building the results throws, an empty poll model is returned and the error is only
        /// logged.
        /// </summary>
        public QiDataResultsModel.Models.TestExecutionPollModel GetTestResults()
        {
            List<QiDataResultsModel.Models.TestResultsModel> results = new List<QiDataResultsModel.Models.TestResultsModel>();

            QiDataResultsModel.Models.TestExecutionPollModel testExecution = new QiDataResultsModel.Models.TestExecutionPollModel();
            try
            {
                // The tree is rebuilt from the global state on every poll, and the shared summary
                // counts are updated as a side effect.
                results = CreateTestResultsTree(); // This si our Test Result Summary window
                testExecution = new QiDataResultsModel.Models.TestExecutionPollModel()
                {
                    TestResults = results,
                    AppStatus = new QiDataResultsModel.Models.StatusModel(FWAppObj.FWHost.HostState, FWAppObj.FWHost.EthernetConnectionStatus),
                    Summary = QiDataResultsModel.CommonHelper.TestResultSummary,
                };
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "GetTestResults -> " + ex);
            }
            return testExecution;
        }

        /// <summary>
        /// Builds one node per module, with a child node for each selected test, and tallies the
        /// results into five counters. When no modules exist, it builds a placeholder tree for a
        /// capture run, a single named run or a waveform, and zeroes the summary instead. When the
        /// host is ready after a normal run, the tree and counters are replaced by those built from
        /// the results keeper.
        /// </summary>
        private List<QiDataResultsModel.Models.TestResultsModel> CreateTestResultsTree()
        {
            // These five counters end up in the summary and, summed together, give the total test
            // count.
            int passCount = 0; int failCount = 0; int otherCount = 0; int notExistCount = 0; int inconclusiveCount = 0;

            var tree = new List<QiDataResultsModel.Models.TestResultsModel>();
            try
            {
                //This is done to clear Test result window when TRACE file is loaded
                if (QiDataResultsModel.CommonHelper.clearTestResultsForLoadTrace && FWAppObj.FWHost.HostState == HostState.READY)
                {
                    // With a trace file loaded and the host ready, all-zero counts are added to
                    // the summary and an empty tree is returned.
                    QiDataResultsModel.CommonHelper.TestResultSummary.AddTestResultsCount(passCount, failCount, inconclusiveCount, otherCount, notExistCount);
                    return tree;
                }
                // Cleared once this check is passed, so later polls build the full tree.
                QiDataResultsModel.CommonHelper.clearTestResultsForLoadTrace = false;//flag to show testresults for trace file

                // Each module starts with an UnKnown result and is then folded together with each
                // selected test's result through UpdateMoiTestResult.
                foreach (QIAppMode module in QiDataResultsModel.CommonHelper.AllMoiTestList.Keys)
                {
                    // Add the Modules that is there in all selected test cases of the module to the tree
                    QiDataResultsModel.Models.TestResultsModel NewModuleToadd = new QiDataResultsModel.Models.TestResultsModel()
                    {
                        DisplayString = EnumHelper.GetEnumDescription(module, true),
                        Id = module.ToString(),
                        Result = TestResult.UnKnown
                        , Children = new List<QiDataResultsModel.Models.TestResultsModel>()
                    };

                    //Get all the selected test cases for a give MOI
                    List<QiDataResultsModel.TestCaseDetails> MoitestList = QiDataResultsModel.CommonHelper.AllMoiTestList[module];
                    //Get the Chapterwise sorted test cases for a give MOI
                    MoitestList = QiDataResultsModel.CommonHelper.SortChaptersBySequenceOrder(MoitestList);


                    // The list is walked in chapter sequence order, so children appear in that
                    // order, and unselected tests are skipped entirely.
                    for (int i = 0; i < MoitestList.Count; i++)
                    {
                        // To add the group and sub group and test cases in a tree structure
                        if (MoitestList[i].IsSelected)
                        {
                            QiDataResultsModel.Models.TestResultsModel Newtesttoadd = new QiDataResultsModel.Models.TestResultsModel(MoitestList[i].TestId, MoitestList[i].TestId, MoitestList[i].TestResultObject, MoitestList[i].BRIVATRAPlotTraceLoc);

                            Newtesttoadd.AdditionalTags = new List<String>();
                            // While running, the test that matches the currently executing enum is
                            // shown as Loading, and that status falls into otherCount.
                            if (FWAppObj.FWHost.HostState == HostState.BUSY)
                            {
                                if (QiDataResultsModel.CommonHelper.PresentExecuTestEnum == MoitestList[i].TestCaseEnum)
                                {
                                    Newtesttoadd.Result = TestResult.Loading;
                                }
                            }

                            // UnKnown counts as not executed, and any other status goes to
                            // otherCount.
                            if (Newtesttoadd.Result == TestResult.PASS) passCount++;
                            else if (Newtesttoadd.Result == TestResult.FAIL) failCount++;
                            else if (Newtesttoadd.Result == TestResult.INCONCLUSIVE) inconclusiveCount++;
                            else if (Newtesttoadd.Result == TestResult.UnKnown) notExistCount++;
                            else otherCount++;

                            // A notification tag is added only when it is not UnKnown; the coil
                            // type description is always added as a tag.
                            if (MoitestList[i].TestResultObject.Testnotification != TestNotification.UnKnown) Newtesttoadd.AdditionalTags.Add(MoitestList[i].TestResultObject.Testnotification.ToString());
                            Newtesttoadd.AdditionalTags.Add(EnumHelper.GetEnumDescription(MoitestList[i].TestResultObject.TestCoilType, true));

                            NewModuleToadd.Result = UpdateMoiTestResult(NewModuleToadd.Result, Newtesttoadd.Result);

                            NewModuleToadd.Children.Add(Newtesttoadd);
                        }
                    }
                    if (NewModuleToadd.Children.Count > 0) tree.Add(NewModuleToadd);// if none of the tests are selected, then do not add that module
                }
                if (QiDataResultsModel.CommonHelper.AllMoiTestList.Keys.Count == 0) // This is when Signal capture or configure is ran
                {

                    if (QIHelper.CurrentTestID == "QiSignalCapture")
                    {
                        // Three nodes with identical data are chained as parent, child and
                        // grandchild, each marked PASS and pointing to a trace file named after
                        // the current test id in the signal directory.
                        QiDataResultsModel.Models.TestResultsModel configure = new QiDataResultsModel.Models.TestResultsModel() { DisplayString = "QiSignalCapture", Id = "Exerciser Capture", CaptureFileName = FWAppObj.FWHost.DirSignalPath + QIHelper.CurrentTestID + ".grltrace", Result = TestResult.PASS };
                        QiDataResultsModel.Models.TestResultsModel rx = new QiDataResultsModel.Models.TestResultsModel() { DisplayString = "QiSignalCapture", Id = "Exerciser Capture", CaptureFileName = FWAppObj.FWHost.DirSignalPath + QIHelper.CurrentTestID + ".grltrace", Result = TestResult.PASS };
                        QiDataResultsModel.Models.TestResultsModel capture = new QiDataResultsModel.Models.TestResultsModel() { DisplayString = "QiSignalCapture", Id = "Exerciser Capture", CaptureFileName = FWAppObj.FWHost.DirSignalPath + QIHelper.CurrentTestID + ".grltrace", Result = TestResult.PASS };
                        configure.Children.Add(rx);
                        rx.Children.Add(capture);
                        tree.Add(configure);
                    }
                    else if (QIHelper.CurrentTestID != "")
                    {
                        // The same three-level PASS chain is built, this time labelled with the
                        // current test id and given an empty Id.
                        QiDataResultsModel.Models.TestResultsModel run = new QiDataResultsModel.Models.TestResultsModel() { DisplayString = QIHelper.CurrentTestID, Id = "", CaptureFileName = FWAppObj.FWHost.DirSignalPath + QIHelper.CurrentTestID + ".grltrace", Result = TestResult.PASS };
                        QiDataResultsModel.Models.TestResultsModel module = new QiDataResultsModel.Models.TestResultsModel() { DisplayString = QIHelper.CurrentTestID, Id = "", CaptureFileName = FWAppObj.FWHost.DirSignalPath + QIHelper.CurrentTestID + ".grltrace", Result = TestResult.PASS };
                        QiDataResultsModel.Models.TestResultsModel test = new QiDataResultsModel.Models.TestResultsModel() { DisplayString = QIHelper.CurrentTestID, Id = "", CaptureFileName = FWAppObj.FWHost.DirSignalPath + QIHelper.CurrentTestID + ".grltrace", Result = TestResult.PASS };
                        run.Children.Add(module);
                        module.Children.Add(test);
                        tree.Add(run);
                    }
                    else if (QiDataResultsModel.CommonHelper.TestObj_Waveform != null)
                    {
                        // The whole tree is replaced by the waveform result tree.
                        tree = CreateTestResultForWaveform(QiDataResultsModel.CommonHelper.TestObj_Waveform);
                    }

                    // The summary is zeroed directly here. The counters added to it below are
                    // still zero, because no module loop ran when there are no keys.
                    QiDataResultsModel.CommonHelper.TestResultSummary.PassCount = 0;
                    QiDataResultsModel.CommonHelper.TestResultSummary.RepeatLoop = "";
                    QiDataResultsModel.CommonHelper.TestResultSummary.FailCount = 0;
                    QiDataResultsModel.CommonHelper.TestResultSummary.InconclusiveCount = 0;
                    QiDataResultsModel.CommonHelper.TestResultSummary.OtherCount = 0;
                    QiDataResultsModel.CommonHelper.TestResultSummary.notExecutedCount = 0;
                    QiDataResultsModel.CommonHelper.TestResultSummary.TotalTestCaseCount = 0;

                }
                else if (FWAppObj.FWHost.HostState == HostState.READY) //All test cases run is completed
                {
                    // After a normal run completes, the tree is rebuilt from the results keeper
                    // and its totals replace the counts from the module loop; a config execution
                    // keeps the loop's tree and counts.
                    if (!QiDataResultsModel.CommonHelper.isTestConfigExecution)
                    {
                        TestResultSummaryModel sum = new TestResultSummaryModel();
                        tree = CreateTestResultsFromResultsKeeper(QiDataResultsModel.CommonHelper.resultsKeeper,ref sum);
                        passCount = sum.PassCount;
                        failCount = sum.FailCount;
                        inconclusiveCount = sum.InconclusiveCount;
                        otherCount = sum.OtherCount;
                        notExistCount = sum.notExecutedCount;
                    }
                }
                QiDataResultsModel.CommonHelper.TestResultSummary.AddTestResultsCount(passCount, failCount, inconclusiveCount, otherCount, notExistCount);
                // The total is the sum of all five counters; for example, 3 pass, 1 fail and 2 not
                // executed give 6.
                QiDataResultsModel.CommonHelper.TestResultSummary.TotalTestCaseCount = passCount + failCount + inconclusiveCount + otherCount + notExistCount;
            }
            catch (Exception)
            {
                // Only a fixed message is logged, and whatever tree had been built so far is kept.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "CreateTestResTree");
            }

            finally
            {
                // On the normal path, the regrouped tree is what gets returned. On the early
                // trace-file return, the returned list was already taken before this block runs,
                // so reassigning the variable here does not change it.
                tree = segregatetoPhaseModel(tree); // Segregate results into phases
            }
            return tree;
        }
    }
}
