/*
 * Builds the result trees shown for a test run, and answers polling calls for live status: extra
 * measurement info, firmware progress, power-transfer data, ambient and coil temperatures, and the
 * current UI message. In a result tree each test run sits under a parent node for its app mode,
 * and the parent's verdict is folded from its children by UpdateMoiTestResult while per-result
 * counts are added to a summary model. Most getters copy shared static state from FWAppObj.FWHost,
 * QIHelper and CommonHelper into a new model object, so they show whatever other code last stored
 * there. Temperature reads either query the thermo mux directly or go through
 * ReadTemperatureValues under a lock. Both paths write the latest readings and the running maximum
 * back into PacketDataManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using Newtonsoft.Json;
using System.Reflection;

using AppFrameWork;
using AppFrameWork.PacketStreaming.PowerData;
using QiDataResultsModel;
using QiDataResultsModel.Models;
using LordeLix;
using TemperatureValue = ElteNor.TemperatureValue;
using ChannelValue = ElteNor.ChannelValue;
using Channels = ElteNor.Channels;


namespace QiDataModelTPR
{
    public partial class ControllerHelperTPR : IcontrollerHelper
    {
        /// <summary>
        /// Builds a one-parent tree for a single test case: a node keyed by the app mode value
        /// holding one child for the test run. That one result is tallied into sumModel. When
        /// testCaseDetails is null the list is empty, zero counts are added and TotalTestCaseCount
        /// becomes 0.
        /// </summary>
        public List<TestResultsModel> CreateTestResultForWaveform(TestCaseDetails testCaseDetails, ref TestResultSummaryModel sumModel)
        {
            int passcount = 0;
            int failcount = 0;
            int errorCount = 0;
            int notexecutedcount = 0;
            int warningCount = 0;

            List<TestResultsModel> moiChaptersListModel = new List<TestResultsModel>();

            if (testCaseDetails != null)
            {
                // Both branches of the DisplayString choice below yield this same enum name.
                string aa = testCaseDetails.MoiEnumValue.ToString();
                // The parent starts as NOT_EXECUTED and takes the child's result further down. Its
                // capture file is the fixed SignalFile.grltrace name under the signal directory.
                TestResultsModel moiNode = new TestResultsModel()
                {
                    DisplayString = (aa != "NONE") ? aa : testCaseDetails.MoiEnumValue.ToString(),
                    Id = testCaseDetails.MoiEnumValue.ToString(),
                    Result = TestResult.NOT_EXECUTED,
                    Children = new List<TestResultsModel>(),
                    TestNotificationInfo = TestNotification.None,
                    CaptureFileName = FWAppObj.FWHost.DirSignalPath + "SignalFile.grltrace",

                };


                // TestId serves as both of the first two arguments, and the child uses the same
                // capture path as the parent.
                TestResultsModel moiTestRun = new TestResultsModel(testCaseDetails.TestId, testCaseDetails.TestId, testCaseDetails.TestResultObject, FWAppObj.FWHost.DirSignalPath + "SignalFile.grltrace");
                moiTestRun.TestNotificationInfo = TestNotification.None;
                // While the host is busy, the test that matches CommonHelper.PresentExecuTestEnum
                // is shown as RUNNING, overriding the result taken from its result object.
                if (FWAppObj.FWHost.HostState == HostState.BUSY)
                {
                    if(CommonHelper.PresentExecuTestEnum == testCaseDetails.TestCaseEnum)
                    {
                        moiTestRun.Result = TestResult.RUNNING;
                    }
                    
                }
                // A notification replaces the None set above only when the result object carries a
                // non-None one.
                if (!(testCaseDetails.TestResultObject.Testnotification == TestNotification.None))
                    moiTestRun.TestNotificationInfo = testCaseDetails.TestResultObject.Testnotification;
                // RUNNING is counted in no bucket. Any result other than PASS, FAIL, Error,
                // NOT_EXECUTED or RUNNING, such as NA, is counted as a warning.
                if (moiTestRun.Result == TestResult.PASS)
                    passcount++;
                else if (moiTestRun.Result == TestResult.FAIL)
                    failcount++;
                else if (moiTestRun.Result == TestResult.Error)
                    errorCount++;
                else if (moiTestRun.Result == TestResult.NOT_EXECUTED)
                    notexecutedcount++;
                else if (moiTestRun.Result != TestResult.RUNNING)
                    warningCount++;
              
                // With a single child there is nothing to fold, so the parent simply mirrors that
                // child's result.
                moiNode.Result = moiTestRun.Result;
                moiNode.Children.Add(moiTestRun);

                if (moiNode.Children.Count > 0)
                { moiChaptersListModel.Add(moiNode); }

            }
            sumModel.AddTestResultsCount(passcount, failcount, errorCount, warningCount, notexecutedcount);
            // This assigns the total rather than adding to it, and it uses only this call's
            // counts. A single RUNNING test gives a total of 0.
            sumModel.TotalTestCaseCount = passcount + failcount + errorCount + warningCount + notexecutedcount;
            return (moiChaptersListModel);
        }

        /// <summary>
        /// Groups the entries of the resultsKeeper parameter under one parent per app mode and
        /// tallies every grouped result into sumModel. The modes and their order come from the
        /// shared CommonHelper.resultsKeeper, while the children come from the parameter. A
        /// parameter entry whose mode is absent from the shared list is therefore neither shown nor
        /// counted. A mode with no matching parameter entries produces no parent.
        /// </summary>
        public List<TestResultsModel> CreateTestResultsFromResultsKeeper(List<ResultsKeeperInfo> resultsKeeper, ref TestResultSummaryModel sumModel)
        {

            int passcount = 0;
            int failcount = 0;
            int errorCount = 0;
            int notexecutedcount = 0;
            int warningCount = 0;
            List<TestResultsModel> moiChaptersListModel = new List<TestResultsModel>();

            if (resultsKeeper != null)
            {

                List<QIAppMode> appModes = new List<QIAppMode> { };

                // Replaces the empty list above with the distinct modes in order of first
                // appearance.
                appModes = GetAppModesFromResultKeeper();

                foreach (QIAppMode appMode in appModes)
                {
                    // When the description is "NONE", the display text falls back to the enum
                    // name.
                    string aa = EnumHelper.GetEnumDescription(appMode, true);

                    TestResultsModel moiNode = new TestResultsModel()
                    {
                        Id = appMode.ToString(),
                        DisplayString = (aa != "NONE") ? aa : appMode.ToString(),
                        Result = TestResult.NOT_EXECUTED,
                        Children = new List<TestResultsModel>(),
                    };

                    // Reorders the shared resultsKeeper by sequence order; this runs once for
                    // every app mode in the loop.
                    CommonHelper.resultsKeeper = CommonHelper.SortChaptersBySequenceOrder(CommonHelper.resultsKeeper);

                    for (int i = 0; i < resultsKeeper.Count; i++)
                    {
                        if (resultsKeeper[i].updatedTestCaseDetails.MoiEnumValue == appMode)
                        {

                            // Values defined in ComplianceTestEnum use their short name as the
                            // capture file name; any other value uses its enum name. The full path
                            // becomes DirSignalPath + name + ".grltrace".
                            string captureFileName = (Enum.IsDefined(typeof(ComplianceTestEnum), resultsKeeper[i].updatedTestCaseDetails.TestCaseEnum)) ? EnumHelper.GetTestCaseShortNameFromEnum(resultsKeeper[i].updatedTestCaseDetails.TestCaseEnum) : resultsKeeper[i].updatedTestCaseDetails.TestCaseEnum.ToString();
                            TestResultsModel moiTestRun = new TestResultsModel(resultsKeeper[i].updatedTestCaseDetails.TestId, resultsKeeper[i].updatedTestCaseDetails.TestId, resultsKeeper[i].updatedTestCaseDetails.TestResultObject, FWAppObj.FWHost.DirSignalPath + captureFileName + ".grltrace");
                            
                            // Same tally rules as in CreateTestResultForWaveform: RUNNING is not
                            // counted, and unlisted results count as warnings.
                            if (moiTestRun.Result == TestResult.PASS)
                                passcount++;
                            else if (moiTestRun.Result == TestResult.FAIL)
                                failcount++;
                            else if (moiTestRun.Result == TestResult.Error)
                                errorCount++;
                            else if (moiTestRun.Result == TestResult.NOT_EXECUTED)
                                notexecutedcount++;
                            else if (moiTestRun.Result != TestResult.RUNNING)
                                warningCount++;

                            // Children are folded in list order. For example, starting from
                            // NOT_EXECUTED, the children PASS, NA, FAIL give PASS, then PASS, then
                            // FAIL.
                            moiNode.Result = UpdateMoiTestResult(moiNode.Result, moiTestRun.Result);
                            moiNode.Children.Add(moiTestRun);
                        }
                      
                    }

                    // Drops modes that matched no entry, so empty parents never reach the UI.
                    if (moiNode.Children.Count > 0)
                    {
                        moiChaptersListModel.Add(moiNode);
                    }
                }
            }
            sumModel.AddTestResultsCount(passcount, failcount, errorCount, warningCount, notexecutedcount);
            sumModel.TotalTestCaseCount = passcount + failcount + errorCount + warningCount + notexecutedcount;
            return (moiChaptersListModel);
        }

        /// <summary>
        /// Reads the shared CommonHelper.resultsKeeper, not a passed list. Distinct keeps the first
        /// occurrence of each value in order, so the modes A, B, A give [A, B]. An empty keeper
        /// gives an empty list.
        /// </summary>
        public List<QIAppMode> GetAppModesFromResultKeeper()
        {
            List<QIAppMode> appModes = new List<QIAppMode> { };
            foreach(ResultsKeeperInfo result in CommonHelper.resultsKeeper)
                appModes.Add(result.updatedTestCaseDetails.MoiEnumValue);
            appModes = appModes.Distinct().ToList();

            return appModes;
        }

        /// <summary>
        /// Folds one child result into a parent verdict. FAIL never changes, and Error changes only
        /// to FAIL. PASS takes any child result except NA. Any other parent state, including
        /// NOT_EXECUTED and NA, takes the child's result outright. For example, Error then PASS
        /// stays Error, and NA then PASS becomes PASS.
        /// </summary>
        public TestResult UpdateMoiTestResult(TestResult moiNode, TestResult childResult)
        {
            if (moiNode == TestResult.FAIL) { }
            else if (moiNode == TestResult.Error)
            {
                if (childResult == TestResult.FAIL)
                    moiNode = childResult;
                else
                    moiNode = TestResult.Error;
            }
            else if (moiNode == TestResult.PASS)
            {
                if (childResult != TestResult.NA)
                    moiNode = childResult;
            }
            else
                moiNode = childResult;

            return moiNode;
        }

        /// <summary>
        /// Extracts manufacturer codes from a CSV file and returns them as a comma-terminated hex
        /// string, also appending each code to CommonHelper.PRMCcode. For example, the codes 42 and
        /// 0x1234 give "0x002A,0x1234,". A missing file returns "". Errors while reading or parsing
        /// are swallowed and return whatever was built so far.
        /// </summary>
        public string getDataFromCSVFileForPrmcData(string csvFile)
        {
            string PrmcCodes = "";
            try
            {
                if (File.Exists(csvFile))
                {
                    StreamReader sr = null;

                    try
                    {
                        using (sr = new StreamReader(csvFile))
                        {
                            string CSVFileData = sr.ReadToEnd();
                            List<UInt32> sbException = StaticHelpers.GetManufacturerCodefromdata(CSVFileData);


                            foreach (UInt32 exp in sbException)
                            {

                                // "X" formats the value as uppercase hex, and PadLeft only pads
                                // short values to four digits, so 0x12345 stays five digits.
                                PrmcCodes = PrmcCodes + "0x" + exp.ToString("X").ToUpper().PadLeft(4, '0') + ",";
                                // PRMCcode grows across calls; duplicate codes are not filtered
                                // here.
                                CommonHelper.PRMCcode.Add(exp);
                            }

                        }

                    }
                    catch (Exception) { }
                    finally
                    {
                        sr.Dispose();
                        // The file is deleted once processing ends, whether parsing succeeded or
                        // not, so each CSV file can be read only once.
                        File.Delete(csvFile);
                    }

                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + ex);
            }
            return PrmcCodes;
        }

        /// <summary>
        /// Builds the snapshot shown alongside a running test. The rpp, rect, ss and coil values
        /// are filled only while the host is busy. In FOD mode outside custom mode, the ss value is
        /// first refreshed from the streamed messages. The Ethernet flag is set only when
        /// connected, and the current load is copied in every state.
        /// </summary>
        public AdditionalInformation GetAdditionalInformation()
        {
            AdditionalInformation additionalInformation = new AdditionalInformation();
            if (FWAppObj.FWHost.HostState == HostState.BUSY)
            {
                additionalInformation.rppVal = QIHelper.additionalInfoRpp;
                additionalInformation.rectVal = QIHelper.additionalInfoRectVal;
                if (FWAppObj.FWHost.AppMode == AppModule.FOD && (!QIHelper.EnabledCustomMode))
                    update128SS_value_in_Live(m_c3EngineTPR.objtesterComm.m_StrmSrv.FWAserMsgList, QIHelper.SelectedcoilTypeinFW);
                additionalInformation.ssVal = QIHelper.ssValForAddInfo;
                additionalInformation.coilType = EnumHelper.GetEnumDescription(QIHelper.SelectedcoilTypeinFW, true);
                if (QIHelper.EnabledCustomMode)
                {
                    additionalInformation.isCustomModeForceStopStreamer = LordeLix.QIHelper.isForceStopStreamerinCustomMode;
                }
            }
            if (FWAppObj.FWHost.EthernetConnectionStatus == EthernetConnectionState.CONNECTED)
                additionalInformation.ethernetStatus = true;
            additionalInformation.currentLoad = QIHelper._dCurrentresistiveload;

            return additionalInformation;
        }


        /// <summary>
        /// Picks an anchor execution-count message: the first one in the list for a BPP coil, the
        /// last one otherwise. It then takes the first rectified-voltage signal-strength message in
        /// list order whose iMsgInd is greater than the anchor's. For example, with an execution
        /// count at 3, SS at 5, an execution count at 8 and SS at 9, BPP uses SS 5 and any other
        /// coil uses SS 9. If either lookup finds nothing, the previous ssValForAddInfo is kept.
        /// </summary>
        private void update128SS_value_in_Live(List<AssersionMsg> All_Messages, CoilType coil)
        {
            try
            {
                AssersionMsg Msg_Rect_State_temp = null;
                AssersionMsg Msg_Execution_Cnt_Max_temp = null;
                if (coil == CoilType.BPP)
                {
                    Msg_Execution_Cnt_Max_temp = (All_Messages.Find(x => x.msgType == MsgType.Execution_count_no));
                }
                else
                {
                    Msg_Execution_Cnt_Max_temp = (All_Messages.FindLast(x => x.msgType == MsgType.Execution_count_no));
                }

                if (Msg_Execution_Cnt_Max_temp != null)
                    Msg_Rect_State_temp = All_Messages.Find(x => x.msgType == MsgType.Signal_Strength_Rectified_Voltage && x.iMsgInd > Msg_Execution_Cnt_Max_temp.iMsgInd);

                if (Msg_Rect_State_temp != null)
                    QIHelper.ssValForAddInfo = Msg_Rect_State_temp.RectVoltofSS.ToString();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }

        }

        /// <summary>
        /// Returns the shared progress object itself, so callers see later updates made to it.
        /// </summary>
        public FirmwareProgressBar GetFirmwareProgressBar() { return CommonHelper.fWProgBar; }


        /// <summary>
        /// Starts from a PowerTransferInfo built for the current app mode. Only in Live mode while
        /// busy does it copy values from the host, and only for keys the new object already has.
        /// Keys that exist only on the host are ignored.
        /// </summary>
        public PowerTransferInfo GetPowerTransferInfo()
        {
            PowerTransferInfo powerTransferInfo = new PowerTransferInfo(FWAppObj.FWHost.AppMode);
            try
            {
                if (FWAppObj.FWHost.AppMode == AppModule.Live && FWAppObj.FWHost.HostState == HostState.BUSY)
                {
                    var tmpPowerTransferInfo = FWAppObj.FWHost.PowerTransferInfo;
                    if(tmpPowerTransferInfo?.PowerTransferDatas != null)
                    {
                        // Keys are copied to a list first, so writing values inside the loop does
                        // not alter the collection being enumerated.
                        foreach (var keys in powerTransferInfo.PowerTransferDatas.Keys.ToList())
                        {
                            if (tmpPowerTransferInfo.PowerTransferDatas.TryGetValue(keys, out var value))
                            {
                                powerTransferInfo.PowerTransferDatas[keys] = value;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return powerTransferInfo;
        }

        /// <summary>
        /// Returns the ambient, coil and maximum temperatures plus the current load. Without thermo
        /// mux, it returns cached PacketDataManager values rounded to two places. With thermo mux
        /// and real-time temperature data enabled, it delegates to ReadTemperatureValues. Otherwise
        /// it configures the mux and reads it directly. Errors are swallowed, and a model filled up
        /// to the failing step is returned.
        /// </summary>
        public FODTestExecustionModel GetAmbientandCoilTemperatures()
        {

            List<float> valueReceived = new List<float>();
            FODTestExecustionModel fODTestExecustionModel = new FODTestExecustionModel();

            // Reply index 0 maps to channel 1 (ambient) and index 1 to channel 2 (coil) through
            // the enum cast below.
            List<int> tempchannels = new List<int> { 1, 2 };

            if (CommonHelper.IsThermomuxEnableReq)
            {

                try
                {


                    if (FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                        return ReadTemperatureValues();
                    
                    // This is reached only when real-time temperature data is off, so the mux is
                    // configured before every direct read.
                    if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                       C3Controller.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);


                    valueReceived = C3Controller.ObjTesterAPI.ObjCommonAPILib.GetCurrentTempValues();

                    if (valueReceived.Count > 0)
                    {
                        TemperatureValue tval = new TemperatureValue();
                        var channels = new Channels();
                        for (int i = 0; i < tempchannels.Count; i++)
                        {
                            ChannelValue ch = new ChannelValue();
                            ch.Chnl = (ThermoMuxChannel)tempchannels[i];
                            ch.ChnlVal = valueReceived[i];
                            tval.Tvalues.Add(ch);
                            if (ch.Chnl == ThermoMuxChannel.Channel_1)
                                channels.Channel1 = ch.ChnlVal;
                            if (ch.Chnl == ThermoMuxChannel.Channel_2)
                                channels.Channel2 = ch.ChnlVal;
                        }
                        // MaxTemp tracks the highest unrounded channel 2 (coil) reading. The
                        // stored temperatures are rounded to two places, so 25.678 becomes 25.68.
                        FWAppObj.FWHost.PacketDataManager.MaxTemp = Math.Max(channels.Channel2, FWAppObj.FWHost.PacketDataManager.MaxTemp);
                        FWAppObj.FWHost.PacketDataManager._AMbTemp = (float)Math.Round(channels.Channel1, 2);
                        FWAppObj.FWHost.PacketDataManager._Coiltemp =(float)Math.Round(channels.Channel2, 2);
                        fODTestExecustionModel.AmbientTemp = FWAppObj.FWHost.PacketDataManager._AMbTemp;
                        fODTestExecustionModel.CoilTemp = FWAppObj.FWHost.PacketDataManager._Coiltemp;
                    }

                    else
                    {
                        // An empty reply leaves the last cached readings in place and reports them
                        // without rounding.
                        fODTestExecustionModel.AmbientTemp = FWAppObj.FWHost.PacketDataManager._AMbTemp;
                        fODTestExecustionModel.CoilTemp = FWAppObj.FWHost.PacketDataManager._Coiltemp;


                    }
                    fODTestExecustionModel.CurrentLoad = QIHelper._dCurrentLoad;
                    fODTestExecustionModel.MaxTemp = (float)Math.Round(FWAppObj.FWHost.PacketDataManager.MaxTemp, 2);
                }
                catch (Exception)
                {
                }
            }

            else
            {
                // Rounds the cached readings and raises MaxTemp from the rounded coil value; no
                // hardware is queried on this path.
                fODTestExecustionModel.AmbientTemp = (float)Math.Round(FWAppObj.FWHost.PacketDataManager._AMbTemp, 2);
                fODTestExecustionModel.CoilTemp = (float)Math.Round(FWAppObj.FWHost.PacketDataManager._Coiltemp, 2);
                FWAppObj.FWHost.PacketDataManager.MaxTemp = Math.Max(fODTestExecustionModel.CoilTemp, FWAppObj.FWHost.PacketDataManager.MaxTemp);
                fODTestExecustionModel.MaxTemp = (float)Math.Round(FWAppObj.FWHost.PacketDataManager.MaxTemp, 2);
                fODTestExecustionModel.CurrentLoad = QIHelper._dCurrentLoad;
                fODTestExecustionModel.MaxTemp = (float)Math.Round(FWAppObj.FWHost.PacketDataManager.MaxTemp, 2);
            }
            return fODTestExecustionModel;
        }

        /// <summary>
        /// Reports the cached readings without any hardware access, matching the non-thermo-mux
        /// path of GetAmbientandCoilTemperatures. MaxTemp still rises if the rounded coil value
        /// exceeds it.
        /// </summary>
        public FODTestExecustionModel GetTempValuesFromPlot()
        {
            FODTestExecustionModel fODTestExecustionModel = new FODTestExecustionModel();
            fODTestExecustionModel.AmbientTemp = (float)Math.Round(FWAppObj.FWHost.PacketDataManager._AMbTemp, 2);
            fODTestExecustionModel.CoilTemp = (float)Math.Round(FWAppObj.FWHost.PacketDataManager._Coiltemp, 2);
            FWAppObj.FWHost.PacketDataManager.MaxTemp = Math.Max(fODTestExecustionModel.CoilTemp, FWAppObj.FWHost.PacketDataManager.MaxTemp);
            fODTestExecustionModel.MaxTemp = (float)Math.Round(FWAppObj.FWHost.PacketDataManager.MaxTemp, 2);
            fODTestExecustionModel.CurrentLoad = QIHelper._dCurrentLoad;
            fODTestExecustionModel.MaxTemp = (float)Math.Round(FWAppObj.FWHost.PacketDataManager.MaxTemp, 2);
            return fODTestExecustionModel;
        }


        /// <summary>
        /// Reads the mux without configuring it first; GetAmbientandCoilTemperatures calls it only
        /// when real-time temperature data is enabled. Any error is swallowed and yields a model
        /// that may be unfilled.
        /// </summary>
        public FODTestExecustionModel ReadTemperatureValues()
        {

            List<float> valueReceived = new List<float>();
            

            List<int> tempchannels = new List<int> { 1, 2 };

            FODTestExecustionModel fODTestExecustionModel = new FODTestExecustionModel();

            try
            {

                // The lock on m_tempbuffer keeps concurrent callers from interleaving a read with
                // the PacketDataManager updates below.
                lock (m_tempbuffer)
                {


                    valueReceived = C3Controller.ObjTesterAPI.ObjCommonAPILib.GetCurrentTempValues();

                    if (valueReceived.Count > 0)
                    {
                        TemperatureValue tval = new TemperatureValue();
                        var channels = new Channels();
                        for (int i = 0; i < tempchannels.Count; i++)
                        {
                            ChannelValue ch = new ChannelValue();
                            ch.Chnl = (ThermoMuxChannel)tempchannels[i];
                            ch.ChnlVal = valueReceived[i];
                            tval.Tvalues.Add(ch);
                            if (ch.Chnl == ThermoMuxChannel.Channel_1)
                                channels.Channel1 = ch.ChnlVal;
                            if (ch.Chnl == ThermoMuxChannel.Channel_2)
                                channels.Channel2 = ch.ChnlVal;
                        }

                        // Same channel mapping and rounding as the direct path: MaxTemp uses the
                        // raw coil value, and the cached values are stored rounded.
                        FWAppObj.FWHost.PacketDataManager.MaxTemp = Math.Max(channels.Channel2, FWAppObj.FWHost.PacketDataManager.MaxTemp);
                        FWAppObj.FWHost.PacketDataManager._AMbTemp = (float)Math.Round(channels.Channel1, 2);
                        FWAppObj.FWHost.PacketDataManager._Coiltemp = (float)Math.Round(channels.Channel2, 2);
                        fODTestExecustionModel.AmbientTemp = FWAppObj.FWHost.PacketDataManager._AMbTemp;
                        fODTestExecustionModel.CoilTemp = FWAppObj.FWHost.PacketDataManager._Coiltemp;
                    }

                    else
                    {
                        fODTestExecustionModel.AmbientTemp = FWAppObj.FWHost.PacketDataManager._AMbTemp;
                        fODTestExecustionModel.CoilTemp = FWAppObj.FWHost.PacketDataManager._Coiltemp;


                    }
                    fODTestExecustionModel.CurrentLoad = QIHelper._dCurrentLoad;
                    fODTestExecustionModel.MaxTemp = (float)Math.Round(FWAppObj.FWHost.PacketDataManager.MaxTemp, 2);
                }
            }
            catch (Exception)
            {
            }
           
                return fODTestExecustionModel;
            




        }
        /// <summary>
        /// Stamps the current API flag and host state onto the shared UI message and then returns
        /// that same object in every branch, or null when there is none. The IsValid check only
        /// resets a flag that is not true to false; it does not change what is returned.
        /// </summary>
        public WebUIMessage GetMessageBox()
        {
            if (FWAppObj.FWHost.UIMessage != null)
            {
                FWAppObj.FWHost.UIMessage.IsAppModeAPI = FWAppObj.FWHost.Host_APIState;
                FWAppObj.FWHost.UIMessage.AppState = FWAppObj.FWHost.HostState;
            }
            if (FWAppObj.FWHost.UIMessage?.IsValid == true)
            {
                return FWAppObj.FWHost.UIMessage;
            }
            else
            {
                if (FWAppObj.FWHost.UIMessage != null)
                    FWAppObj.FWHost.UIMessage.IsValid = false;
                return FWAppObj.FWHost.UIMessage;
            }
        }
    }
}
