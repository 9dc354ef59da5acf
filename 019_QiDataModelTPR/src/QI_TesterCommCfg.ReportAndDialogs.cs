/*
 * Builds a test case's report folder and runs the blocking operator prompts around coil placement,
 * coil removal and optimum coil position. UpdateTestReport creates the folder. It then writes the
 * HTML report, copies packet logs and waveform files, optionally renders a chart, updates the
 * configuration JSON and exports metadata. The prompt methods publish a WebUIMessage on
 * FWAppObj.FWHost.UIMessage, raising messageBoxIndex with each update. They then poll until
 * another component sets FWAppObj.FWHost.UIMessageResponse.HasResponse, so they block the calling
 * thread until someone answers. The rest of the file reads authentication byte files, renames the
 * last signal capture and writes per-message XCE rectified-voltage rows to a CSV.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using TelroTra;
using TelroTraTPR;
using LordeLix;
using JSONMapperEngine;
using Newtonsoft.Json;
using QiDataResultsModel;
using System.Threading;
using System.IO;
using System.Reflection;
using AppFrameWork.MOIConfiguration;
using MOIConfiguration = AppFrameWork.MOIConfiguration;

namespace QiDataModelTPR
{
    public sealed partial class QI_TesterCommCfg
    {
        #region QiTesterAPI

        /// <summary>
        /// Produces the full report for one finished test case; any exception anywhere is caught
        /// and logged, so a failure part-way leaves a partially filled folder rather than stopping
        /// the caller.
        /// </summary>
        public void UpdateTestReport(TestCaseDetails testCase)
        {
            try
            {
                string strCaseShortname = testCase.m_TestDetailsfromSpecVersion._ShortIDtoSave;
                // An empty or null folder name means the directory could not be made, and nothing
                // is written; only the else branch logs it.
                string strDirTCName = CreateTestCaseDIrectory(strCaseShortname);
                if (!string.IsNullOrEmpty(strDirTCName))
                {
                    GRL_Report_Module objGrlReport = new GRL_Report_Module();
                    string sCurrentDateTime = StaticHelpers.GetCurrentDateAndTimewithcoln();
                    objGrlReport.GenerateTestHTML_Report(sCurrentDateTime, strDirTCName, testCase, m_StrmSrv.AllQImsgs);
                    objGrlReport.CopyPacketLog(strDirTCName, testCase);
                    // Single-capture mode copies trace files and the Vrect CSV from TempReport;
                    // that CSV is the one written by ProcessDataToLogVrectXCE.
                    if (FWAppObj.FWHost.AppMode == AppModule.Single_Capture)
                    {
                        objGrlReport.CopyWfmTestCaseFilesForSingleTrace(FWAppObj.FWHost.DirSignalPath, strDirTCName, testCase.TestId);
                        objGrlReport.CopyVrectCsvintoReports($"{FWAppObj.FWHost.AppDataFolder}Report\\TempReport", strDirTCName, testCase.TestId);
                    }
                    else
                        objGrlReport.CopyWfmTestCaseFiles(FWAppObj.FWHost.DirSignalPath, strDirTCName, testCase.TestId);
                    #region Save Test Graph

                    bool isSnrTest = false;
                    ReportGraph obReportChart = new ReportGraph(1500, 500, 5.0F);
                    // TestcaseReqChart decides both whether a chart is needed and, through
                    // isSnrTest, which pair of series to plot: SNR with noise floor, or ambient
                    // with coil temperature.
                    if (ModuleHelperTPR.TestcaseReqChart(testCase.TestCaseEnum, out isSnrTest))
                    {
                        List<PlotData> plotDataList = QiTestInfo.PlotData.ToList();

                        PlotData plotDataAmTemp = new PlotData();
                        PlotData plotDataBsutTemp = new PlotData();
                        PlotData plotDataSNR = new PlotData();
                        PlotData plotNoiseFloorData = new PlotData();
                        // No break is used, so if two entries share a measurement name the last
                        // one wins; a channel absent from the list leaves its fresh PlotData
                        // placeholder in place.
                        for (int i = 0; i < plotDataList.Count; i++)
                        {
                            if (plotDataList[i].MeasurementName == MeasurementChannels.AMB_TEMP.ToString())
                                plotDataAmTemp = plotDataList[i];
                            if (plotDataList[i].MeasurementName == MeasurementChannels.COIL_TEMP.ToString())
                                plotDataBsutTemp = plotDataList[i];
                            if (plotDataList[i].MeasurementName == MeasurementChannels.PerPacketDecodedSNR.ToString())
                                plotDataSNR = plotDataList[i];
                            if (plotDataList[i].MeasurementName == MeasurementChannels.PerPacketNoiseFloor.ToString())
                                plotNoiseFloorData = plotDataList[i];
                        }
                        // A chart failure, such as an empty TimeStamp list making First() throw,
                        // is caught here and logged, so the metadata and JSON export below still
                        // run.
                        try
                        {
                            if (isSnrTest)
                            {
                                obReportChart.CreateReportGraph(strCaseShortname, 0, plotDataSNR?.Value.ToList(), plotNoiseFloorData?.Value.ToList(), plotDataSNR.TimeStamp.First(), plotDataSNR.TimeStamp.Last(), strCaseShortname, isSnrTest);
                            }
                            else
                                obReportChart.CreateReportGraph(strCaseShortname, 0, plotDataAmTemp.Value.ToList(), plotDataBsutTemp.Value.ToList(), plotDataAmTemp.TimeStamp.First(), plotDataAmTemp.TimeStamp.Last(), strCaseShortname, false);
                        }
                        catch (Exception)
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"***CreateReportGraph** Creation of image");
                        }
                    }
                    #endregion Save Test Graph
                    // Runs after the chart step so the configuration JSON and metadata are written
                    // into the same folder as the copied files.
                    CompleteProjectConfiguration.UpdateMOIConfigurationJson(null, testCase, strDirTCName);
                    // Start_Service and Stop_Service bracket the metadata export under the "Export
                    // MetaData" name; keep them paired so the service is stopped once the export
                    // returns.
                    Start_Service("Export MetaData", null);
                    objGrlReport.ExportMetaData_Json(testCase.Header.FALSE_PROTECTION.iTotalFalseProtectionErrors);
                    Stop_Service("Export MetaData");

                    CommonHelper.CopyPacketLogToTestCaseDir(strDirTCName);
                    ExportJSONfile(strDirTCName);
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"##### Unable to create Report folder {FWAppObj.FWHost.DirTempreport}\\{testCase.TestCaseEnum.ToString()}");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QITestEngine1.2.4-> CreateTestCaseDIrectory()" + ex?.ToString());
            }
        }

        /// <summary>
        /// Shows a message that is refreshed every 500 ms with live coil and ambient temperatures
        /// until the operator answers, then returns the chosen button; any exception returns OK.
        /// </summary>
        public DialogResult ShowMessageFODTestCases(string strMsg, string strMsgTitle = null, MessageBoxButtons msgBtn = MessageBoxButtons.OK, MessageBoxIcon msgIcon = MessageBoxIcon.Asterisk)
        {
            if (String.IsNullOrEmpty(strMsgTitle))
            {
                strMsgTitle = FWAppObj.FWHost.AppDisplayName;
            }
            string msg = strMsg;
            DialogResult dRes = DialogResult.OK;
            try
            {

                int count = 0;
                // The message is created invalid and the reply is reset before IsValid is set, so
                // the loop below waits only for a reply to this message.
                FWAppObj.FWHost.UIMessage = new WebUIMessage { IsValid = false, Buttons = msgBtn, DefaultButton = MessageBoxDefaultButton.Button1, Icon = msgIcon, Message = strMsg, Title = strMsgTitle, Index = ++FWAppObj.FWHost.messageBoxIndex };
                FWAppObj.FWHost.UIMessageResponse = new WebUIMessageReply { HasResponse = false };
                FWAppObj.FWHost.UIMessage.IsValid = true;
                // Blocks until another thread sets HasResponse; there is no timeout.
                while (!FWAppObj.FWHost.UIMessageResponse.HasResponse)
                {
                    System.Threading.Thread.Sleep(500);
                    msg = strMsg;
                    List<float> tempVal = new List<float>();
                    // Without temperature streaming the values are read from the tester; with it
                    // they come from the packet data manager, ambient first and coil second.
                    if (!FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable)
                        tempVal = objTester.ObjTesterAPI.ObjCommonAPILib.GetCurrentTempValues();
                    else
                        tempVal = new List<float>() { FWAppObj.FWHost.PacketDataManager._AMbTemp, FWAppObj.FWHost.PacketDataManager._Coiltemp };
                    if (tempVal.Count > 1)
                    {
                        // Index 1 is coil and index 0 is ambient; "#0.##" shows at most two
                        // decimals, e.g. 23.456 becomes "23.46".
                        msg = msg + "\n" + "Current Coil Temperature :" + tempVal[1].ToString("#0.##") + " °C \n" + "Current Ambient Temperature :" + tempVal[0].ToString("#0.##") + " °C \n";
                    }
                    // A new object with a raised Index is published on each pass so the UI treats
                    // the refreshed text as an update.
                    FWAppObj.FWHost.UIMessage = new WebUIMessage { IsValid = true, Buttons = msgBtn, DefaultButton = MessageBoxDefaultButton.Button1, Icon = msgIcon, Message = msg, Title = strMsgTitle, Index = ++FWAppObj.FWHost.messageBoxIndex };
                    count++;
                }
                // Clears the shown message so the UI stops displaying it once the reply is taken.
                FWAppObj.FWHost.UIMessage.IsValid = false;
                FWAppObj.FWHost.UIMessage.Message = "";
                // ResponseButton is cast straight to DialogResult, so the UI must reply with
                // DialogResult values.
                dRes = (DialogResult)FWAppObj.FWHost.UIMessageResponse.ResponseButton;
            }
            catch (Exception)
            {

            }
            return dRes;
        }

        /// <summary>
        /// Prompts for coil removal (IscoilRemovepop_up true) or placement and keeps checking the
        /// tester until the rectified-voltage check passes. When it passes, IsAutoClosePopUp is set
        /// so the UI can close the prompt; either way the method returns whatever button reply
        /// arrives.
        /// </summary>
        public DialogResult ShowMessage_Place_and_remove(string strMsg, string strMsgTitle = null, MessageBoxButtons msgBtn = MessageBoxButtons.OK, bool IscoilRemovepop_up = true)
        {
            if (String.IsNullOrEmpty(strMsgTitle))
            {
                strMsgTitle = FWAppObj.FWHost.AppDisplayName;
            }
            bool coilRemove = IscoilRemovepop_up;
            string msg = strMsg;
            DialogResult dRes = DialogResult.OK;
            try
            {

                int count = 0;
                FWAppObj.FWHost.UIMessage = new WebUIMessage { Buttons = msgBtn, DefaultButton = MessageBoxDefaultButton.Button1, Icon = MessageBoxIcon.Asterisk, Message = msg, Title = strMsgTitle, Index = ++FWAppObj.FWHost.messageBoxIndex, IsAutoClosePopUp = false, IsValid = false };
                FWAppObj.FWHost.UIMessageResponse = new WebUIMessageReply { HasResponse = false };
                FWAppObj.FWHost.UIMessage.IsValid = true;
                // prevCount is the baseline of the coil-remove detection counter; each check
                // compares the live counter to it and then takes a new baseline.
                var prevCount = FWAppObj.FWHost.RTDataManager.iCoilRemoveDetect;
                while (!FWAppObj.FWHost.UIMessageResponse.HasResponse)
                {
                    double dVoltage = 0;
                    if (!FWAppObj.FWHost.UIMessage.IsValid)
                        FWAppObj.FWHost.UIMessage.IsValid = true;
                    // Removal mode sleeps before each check and placement mode after it. Checks
                    // run once count exceeds 6, which is about every 3.5 to 4 seconds, plus the 2
                    // s each ValidateRectifiedVoltage call takes.
                    if (coilRemove)
                    {
                        System.Threading.Thread.Sleep(500);
                        if (count > 6)
                        {
                            // Removal: an unchanged counter means no new detections in the period,
                            // so the voltage is sampled; a peak below 0.1 lets the prompt
                            // auto-close.
                            if (prevCount == FWAppObj.FWHost.RTDataManager.iCoilRemoveDetect)
                            {
                                // A failed check shows extra guidance and restarts the period from
                                // the current counter.
                                if (ValidateRectifiedVoltage(true, out dVoltage))
                                    FWAppObj.FWHost.UIMessage.IsAutoClosePopUp = true;
                                else
                                {
                                    msg = strMsg + "\n Tester unable to see Ping messages but identified BSUT ping voltage, please remove the coil completely.";
                                    updateShowmsg_pop_up(msg, strMsgTitle, msgBtn);
                                    prevCount = FWAppObj.FWHost.RTDataManager.iCoilRemoveDetect;
                                    count = 0;
                                }
                            }
                            else
                            {
                                // The counter moved, so the coil is still being detected; restart
                                // the period without sampling.
                                prevCount = FWAppObj.FWHost.RTDataManager.iCoilRemoveDetect;
                                count = 0;
                            }
                        }
                    }
                    else
                    {
                        if (count > 6)
                        {
                            // Placement: more than one new detection since the baseline, e.g.
                            // baseline 4 and counter 6, triggers the voltage check that can
                            // auto-close the prompt.
                            if (FWAppObj.FWHost.RTDataManager.iCoilRemoveDetect > prevCount + 1)
                            {
                                if (ValidateRectifiedVoltage(false, out dVoltage))
                                    FWAppObj.FWHost.UIMessage.IsAutoClosePopUp = true;
                                else
                                {
                                    msg = strMsg + "\n Tester unable to see expected BSUT ping voltage, please adjust the coil again.";
                                    updateShowmsg_pop_up(msg, strMsgTitle, msgBtn);
                                    prevCount = FWAppObj.FWHost.RTDataManager.iCoilRemoveDetect;
                                    count = 0;
                                }
                            }
                            else
                            {
                                // Too few detections: the text shown depends on the sampled
                                // voltage. A passing check with a value under 1 adds the adjust
                                // hint, e.g. top samples 0.42 and 0.45 give 0.42; any other
                                // outcome shows the plain text.
                                if (ValidateRectifiedVoltage(false, out dVoltage))
                                {
                                    if (dVoltage < 1)
                                        msg = strMsg + "\n Tester unable to see expected BSUT ping voltage, please adjust the coil again.";
                                    else
                                        msg = strMsg;
                                }
                                else
                                    msg = strMsg;
                                updateShowmsg_pop_up(msg, strMsgTitle, msgBtn);
                                prevCount = FWAppObj.FWHost.RTDataManager.iCoilRemoveDetect;
                                count = 0;
                            }
                        }
                        System.Threading.Thread.Sleep(500);
                    }
                    count++;
                }
                FWAppObj.FWHost.UIMessage.IsValid = false;
                FWAppObj.FWHost.UIMessage.Message = "";
                dRes = (DialogResult)FWAppObj.FWHost.UIMessageResponse.ResponseButton;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"ShowMessage_Place_and_remove -->> " + ex);
            }
            return dRes;
        }

        /// <summary>
        /// Replaces the whole message object, which also resets IsAutoClosePopUp to false for the
        /// new text.
        /// </summary>
        private void updateShowmsg_pop_up(string strMsg, string strMsgTitle, MessageBoxButtons msgBtn)
        {
            FWAppObj.FWHost.UIMessage = new WebUIMessage { IsValid = true, Buttons = msgBtn, DefaultButton = MessageBoxDefaultButton.Button1, Icon = MessageBoxIcon.Asterisk, Message = strMsg, Title = strMsgTitle, Index = ++FWAppObj.FWHost.messageBoxIndex, IsAutoClosePopUp = false };

        }


        /// <summary>
        /// Samples the AMB_VOLT channel 20 times at about 100 ms intervals. In removal mode it
        /// passes when the highest sample is below 0.1; in placement mode it passes when the two
        /// highest samples both exceed 0.3. dvolt gets the value that was judged.
        /// </summary>
        public bool ValidateRectifiedVoltage(bool bRemove, out double dvolt)
        {
            bool ret = false;
            dvolt = 0;
            try
            {
                List<double> AmbVoltageList = new List<double>();
                // A read that returns no AMB_VOLT entry adds nothing, so the list can hold fewer
                // than 20 samples.
                for (int i = 0; i < 20; i++)
                {
                    System.Threading.Thread.Sleep(100);
                    List<LSADC_DataRead> readlsadc = m_StrmSrv.m_objTester.m_CommonAPIcontroller.ReadLSADCregisters(new List<MeasurementChannels>() { MeasurementChannels.AMB_VOLT });
                    if (readlsadc?.Count > 0)
                    {
                        LSADC_DataRead readValues = readlsadc.Find(x => x.m_Channel == MeasurementChannels.AMB_VOLT);
                        if (readValues != null)
                            AmbVoltageList.Add(Math.Round(readValues.dValue, 4));
                    }
                }
                // With no samples Max() throws, and in placement mode fewer than two samples make
                // the Count - 2 index throw; both land in the catch, returning false with dvolt 0.
                if (bRemove)
                {
                    double max = AmbVoltageList.Max();
                    dvolt = max;
                    if (max < 0.1)
                        ret = true;
                }
                else
                {
                    // After sorting ascending, the last two items are the two largest; e.g.
                    // samples ending 0.28, 0.35 give dvolt 0.28 and fail because 0.28 is not above
                    // 0.3.
                    AmbVoltageList.Sort();
                    double lastmax = AmbVoltageList.Last();
                    double previosMax = AmbVoltageList[AmbVoltageList.Count - 2];
                    dvolt = Math.Min(previosMax, lastmax);
                    if (lastmax > 0.3 && previosMax > 0.3)
                        ret = true;
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QI_TesterComm->ValidateRectifiedVoltage():" + ex);
            }
            return ret;
        }

        /// <summary>
        /// Renames a capture file in DirSignalPath to the short name of the compliance test given
        /// by testID, replacing any existing file of that name. Returns true only if the source
        /// file existed and the move completed.
        /// </summary>
        public bool ChangeLastSignalCapturename(string signalcapturename, string testID)
        {
            bool ret = false;
            try
            {
                // testID must match a ComplianceTestEnum member name exactly, since IsDefined with
                // a string is case-sensitive; otherwise nothing happens and false is returned.
                if (Enum.IsDefined(typeof(ComplianceTestEnum), testID))
                {
                    var testEnum = (ComplianceTestEnum)Enum.Parse(typeof(ComplianceTestEnum), testID);
                    var shortName = EnumHelper.GetTestCaseShortNameFromEnum(testEnum);
                    CommonHelper.IsTestcasesavin = true;
                    // Paths are joined by plain concatenation, so DirSignalPath must already end
                    // with a directory separator.
                    signalcapturename = FWAppObj.FWHost.DirSignalPath + signalcapturename + ".grltrace";
                    testID = FWAppObj.FWHost.DirSignalPath + shortName + ".grltrace";
                    if (File.Exists(signalcapturename))
                    {
                        string targetPath = testID;
                        // A failed delete is ignored here; File.Move then throws because the
                        // target still exists, and the outer catch logs it and returns false.
                        try
                        {
                            if (File.Exists(targetPath))
                                File.Delete(targetPath);
                        }
                        catch (Exception) { }

                        File.Move(signalcapturename, targetPath);
                        ret = true;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Warn, "QI_TesterComm-> ChangeLastSignalCapturename()" + ex);
            }
            return ret;
        }

        /// <summary>
        /// Guides the operator to the best coil position for missedCoilType while tracking the
        /// highest instant signal strength read. It then restores the tester to test mode and
        /// records that peak in AppController.CoilOptimumPosition.
        /// </summary>
        public void updateCoilOptimumData(CoilType missedCoilType)
        {
            StatusWindow.Clearresults();
            FWAppObj.FWHost.RTDataManager.ResetDataManager();
            QIHelper.SignalStrengthvalue = 0;
            QIHelper.SignalStrengthVoltage = 0.0;
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"signalStrengthValue : {StatusWindow.signalStrengthValue}\n" +
                $"SignalStrengthVoltage:{StatusWindow.SignalStrengthVoltage}\n" +
                $"MaxSignalStrengthValue:{StatusWindow.MaxSignalStrengthValue}\n" +
                $"MaxSignalStrengthVoltage:{StatusWindow.MaxSignalStrengthVoltage}\n");
            double signalStrengthValue = 0;
            double signalStrengthMax = 0;
            DateTime lastReceievedTime = DateTime.Now;
            var Buttons = MessageBoxButtons.OK;
            var Icon = MessageBoxIcon.Asterisk;
            var Title = FWAppObj.FWHost.AppDisplayName;
            var Message = "";
            var title = "Please Place the Coil";
            // IsTestcasesavin is turned off for the positioning session and restored from prevVal
            // at the end; an exception between these points would leave it false.
            var prevVal = QiDataResultsModel.CommonHelper.IsTestcasesavin;
            QiDataResultsModel.CommonHelper.IsTestcasesavin = false;
            // Ping packets are held back and a detach is simulated before coil selection;
            // RestrictPacketfromFlow(false) and SetTester_CTS_Mode below undo this, so changes
            // here need matching changes there.
            objTester.ObjTesterAPI.ObjCommonAPILib.RestrictPacketfromFlow(true, MsgType.COMM_PING);
            objTester.ObjTesterAPI.ObjCommonAPILib.SimulateDetach();
            Start_Service("GetCoilOptimumPosition", null, false, 223);
            objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(missedCoilType, true, true);
            while (true)
            {
                // The 180-second limit is measured from lastReceievedTime, which is reset whenever
                // a zero signal is read and after each dialog ends.
                var duration = DateTime.Now - lastReceievedTime;
                if (duration.TotalSeconds > 180)
                {
                    break;
                }
                objTester.ObjTesterAPI.ClearOptimumCoilPOsition();
                Thread.Sleep(500);
                signalStrengthValue = objTester.ObjTesterAPI.ObjCommonAPILib.ReadInstantSignalStrengthValue();
                signalStrengthMax = Math.Max(signalStrengthValue, signalStrengthMax);
                int count = 0;
                FWAppObj.FWHost.UIMessage = new WebUIMessage { IsValid = false, Buttons = Buttons, DefaultButton = MessageBoxDefaultButton.Button1, Icon = Icon, Message = title, Title = Title, Index = ++FWAppObj.FWHost.messageBoxIndex };
                FWAppObj.FWHost.UIMessageResponse = new WebUIMessageReply { HasResponse = false };
                FWAppObj.FWHost.UIMessage.IsValid = true;
                // The inner loop has no sleep, so it reads signal strength and republishes the
                // message as fast as the calls return until the operator replies.
                while (!FWAppObj.FWHost.UIMessageResponse.HasResponse)
                {
                    signalStrengthValue = objTester.ObjTesterAPI.ObjCommonAPILib.ReadInstantSignalStrengthValue();
                    signalStrengthMax = Math.Max(signalStrengthValue, signalStrengthMax);
                    duration = DateTime.Now - lastReceievedTime;
                    // A positive reading keeps lastReceievedTime unchanged, so the elapsed time
                    // counts continuous nonzero signal.
                    if (signalStrengthValue > 0)
                    {
                        Message = "";
                        // After more than 10 s of unbroken signal the message also invites the
                        // operator to click OK, e.g. steady signal from 0 s shows the prompt from
                        // 10.0 s onward.
                        if (duration.TotalMilliseconds > 10000)
                        {
                            Message += $"\n Max Signal Strength obtained is {signalStrengthMax} \n Current Signal Strength in this position is {signalStrengthValue} " +
                                    $"\n Click Ok to proceed for testcase execution";
                            if (FWAppObj.FWHost.UIMessageResponse.HasResponse)
                            {
                                break;
                            }
                        }
                        else
                            Message += $"\n Max Signal Strength obtained is {signalStrengthMax} \n Current Signal Strength in this position is {signalStrengthValue}";
                        count++;
                    }
                    else
                    {
                        Message = "Adjust the coil to get Optimum coil position. Click ok once optimum coil position is obtained. \n" +
                            $"Max Signal Strength value is {signalStrengthMax} " +
                                $", Current Signal value is {signalStrengthValue} ";
                        // A zero reading restarts the 10-second stability timer.
                        lastReceievedTime = DateTime.Now;
                    }
                    FWAppObj.FWHost.UIMessage = new WebUIMessage { IsValid = true, Buttons = Buttons, DefaultButton = MessageBoxDefaultButton.Button1, Icon = Icon, Message = Message, Title = Title, Index = ++FWAppObj.FWHost.messageBoxIndex };
                    count++;
                }

                // The message is hidden once the loop ends and its text reset to the default
                // instruction.
                FWAppObj.FWHost.UIMessage.IsValid = false;
                FWAppObj.FWHost.UIMessage.Message = "Adjust the coil to get Optimum coil position. Click ok once optimum coil position is obtained";
                // A reply ends the whole positioning session.
                if (FWAppObj.FWHost.UIMessageResponse.HasResponse)
                {
                    break;
                }
                lastReceievedTime = DateTime.Now;
            }
            objTester.ObjTesterAPI.ObjCommonAPILib.RestrictPacketfromFlow(false, MsgType.COMM_PING);
            objTester.ObjTesterAPI.ObjCommonAPILib.SetTester_CTS_Mode();
            Stop_Service("GetCoilOptimumPosition", null, false);
            QiDataResultsModel.CommonHelper.IsTestcasesavin = prevVal;
            objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
            // A peak of zero is never recorded; otherwise the coil type is stored with its peak
            // and the fixed "0.0,0.0" position text.
            if (signalStrengthMax> 0)
                AppController.CoilOptimumPosition.Add(new MOIConfiguration.CoilOptimumModel(missedCoilType, signalStrengthMax, string.Empty, "0.0,0.0"));
        }

        /// <summary>
        /// Loads each .dat file in the Authentication sample folder as a byte list keyed by its
        /// file name without extension; the dictionary is replaced only when the folder exists.
        /// </summary>
        public void ReadAuthenticationFiles()
        {
            string AuthenticationFilesFolderPath = FWAppObj.FWHost.AppDataFolder + "\\SampleFiles\\Authentication";
            if (Directory.Exists(AuthenticationFilesFolderPath))
            {
                AuthenticationFiles = new Dictionary<string, List<byte>>();
                string[] fileList = Directory.GetFiles(AuthenticationFilesFolderPath);
                for (int i = 0; i < fileList.Length; i++)
                {
                    List<byte> authByte = new List<byte>();
                    if (Path.GetExtension(fileList[i]) == ".dat")
                    {
                        using (StreamReader sr = new StreamReader(fileList[i]))
                        {
                            string text = sr.ReadToEnd();
                            // Line breaks are removed before splitting, so a file whose bytes are
                            // written over several lines still reads as one colon-separated
                            // sequence.
                            text = text.Replace("\r", "");
                            text = text.Replace("\n", "");
                            var textArr = text.Split(':');
                            for (int j = 0; j < textArr.Length; j++)
                            {
                                // Each token is parsed as base-16, e.g. "0A:1F" gives bytes 10 and
                                // 31. A token that is not valid hex, including an empty one from a
                                // trailing colon, makes Convert.ToByte throw, and nothing in this
                                // method catches it.
                                authByte.Add(Convert.ToByte(textArr[j], 16));
                            }
                            AuthenticationFiles.Add(Path.GetFileNameWithoutExtension(fileList[i]), authByte);
                        }
                    }
                    if (Path.GetExtension(fileList[i]) == ".pem")
                    {

                    }
                }
            }
        }

        public bool HwCoilAction(ComplianceTestEnum testEnum)
        {
            bool result = false;
            objTester.ObjTesterAPI.ObjCommonAPILib.HwCoilAction(true);
            return result;
        }
        /// <summary>
        /// In single-capture mode, writes one CSV row of rectified-voltage figures per XCE message
        /// into TempReport's XCE_VrectMeasuremetData.csv, which UpdateTestReport later copies into
        /// the report folder.
        /// </summary>
        private bool ProcessDataToLogVrectXCE(string testname)
        {
            bool succeded = false;
            if (FWAppObj.FWHost.AppMode == AppModule.Single_Capture)
            {
                try
                {
                    MsgType expectedMsgtype = MsgType.COMM_XCE;
                    string writePath = "";
                    List<QIMsg> msglist = new List<QIMsg>();
                    // The delay is 0.005 s unless an XCF message is present, in which case its
                    // decoded delay is divided by 1000, e.g. 10 becomes 0.01.
                    double tDelay = 0.005;
                    if (FWAppObj.FWHost.PacketDataManager.QImsgList.Count > 0)
                    {
                        var XCFMsg = FWAppObj.FWHost.PacketDataManager.QImsgList.Find(x => x.msgType == MsgType.COMM_XCF);
                        if (XCFMsg != null)
                        {
                            tDelay = XCFMsg.iMsgElements.GetMsgElement(MsgDecodedEnum.DelayDecoded).DecodedVal / 1000d;
                        }
                        msglist = FWAppObj.FWHost.PacketDataManager.QImsgList.FindAll(x => x.msgType == expectedMsgtype);
                        if (msglist.Count > 0)
                        {

                            string csvHeader = createCSVHeaderForVrectMeasurement(expectedMsgtype);
                            string targetpath = $"{FWAppObj.FWHost.AppDataFolder}Report\\TempReport";
                            // Any earlier CSV is deleted so each run starts with a fresh header;
                            // rows are then appended after it.
                            writePath = Path.Combine(targetpath, "XCE_VrectMeasuremetData.csv");
                            if (File.Exists(writePath))
                                File.Delete(writePath);
                            if (csvHeader != "")
                            {
                                using (StreamWriter sw = new StreamWriter(writePath, true))
                                {
                                    sw.WriteLine(csvHeader);
                                    sw.Close();
                                }
                            }
                            // csvHeader also defines the column order of every row written by
                            // VrectMeasurementProcessLog.
                            VrectMeasurementProcessLog(msglist, tDelay, writePath, csvHeader);
                        }
                    }
                }
                catch (Exception ex)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} - {ex}");
                }
            }
            return succeded;
        }

        /// <summary>
        /// The returned names must match the keys VrectMeasurementProcessLog fills, or those
        /// columns come out empty.
        /// </summary>
        private string createCSVHeaderForVrectMeasurement(MsgType msgtype)
        {
            string csvHeader = "";
            try
            {
                csvHeader = $"VRECT_INITIAL TimeStamp[S], XCE Value, Response, VRECT_INITIAL[V], VRECT_MAX[V], VRECT_MIN[V]";
            }
            catch (Exception)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "createCSVHeaderForVrectMeasurement => method");
                return csvHeader;
            }
            return csvHeader;
        }

        //Compare Voltages in 20mS period time - 3 periods where samplling 1 data in 1mS   1 msg in 18 20 22 ms
        public void VrectMeasurementProcessLog(List<QIMsg> msglist, double tDelay, string writePath, string csvHeader, bool WriteDataCSV = true)
        {
            // For each message the sample point is its stop time plus the 20 ms window plus
            // tDelay. The initial voltage is averaged with 1 ms passed as the length, starting 3
            // ms before that point. A 25 ms window from the same start gives the minimum and
            // maximum; all voltages are rounded to five decimals.
            try
            {
                double fVrecTWindow = 20.0 / 1000; //time in sec  msg in 21 or 18
                double fVrecTWindowMin = 25.0 / 1000; //time in sec  msg in 21 or 23
                double dVREC_INITIALVoltage = -1;
                double VREC_FULLVoltage = -1;
                double dMinVoltage = -1;
                double sampling_time = 1.0 / 1000;//ms to seconds
                double sampling_timeVREC_FULL = 3.0 / 1000;
                foreach (QIMsg QiMSG in msglist)
                {
                    Dictionary<string, string> KVPair = new Dictionary<string, string>();
                    // E.g. dStopTime 1.000 and tDelay 0.005 give fMsgGotime 1.025, and the logged
                    // timestamp is 1.022.
                    double fMsgGotime = QiMSG.dStopTime + fVrecTWindow + tDelay;
                    KVPair["VRECT_INITIAL TimeStamp[S]"] = (fMsgGotime - sampling_timeVREC_FULL).ToString();
                    KVPair["XCE Value"] = QiMSG.iMsgElements.GetMsgElement(MsgDecodedEnum.Power_Class).DecodedVal.ToString();
                    // Looks for the VRECT_Measurement reply to this XCE message in the stream's
                    // message list; without one, the Response column reads "NO RESPONSE".
                    var VrectRespMsg = obj_MPPhelper.GetQImessageResponse(m_StrmSrv.QiMsgList, QiMSG, MsgDecodedEnum.VRECT_Measurement);
                    KVPair["Response"] = VrectRespMsg != null ? EnumHelper.GetEnumDescription(VrectRespMsg.msgType, true) : "NO RESPONSE";
                    dVREC_INITIALVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.VRECT_SENS_1050, fMsgGotime - sampling_timeVREC_FULL, sampling_time, "");
                    dVREC_INITIALVoltage = Math.Round(dVREC_INITIALVoltage, 5);
                    KVPair["VRECT_INITIAL[V]"] = dVREC_INITIALVoltage.ToString();
                    
                    FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.VRECT_SENS_1050, fMsgGotime - sampling_timeVREC_FULL, fVrecTWindowMin, out dMinVoltage, out VREC_FULLVoltage);
                    dMinVoltage = Math.Round(dMinVoltage, 5);
                    VREC_FULLVoltage = Math.Round(VREC_FULLVoltage, 5);
                    KVPair["VRECT_MAX[V]"] = VREC_FULLVoltage.ToString();
                    KVPair["VRECT_MIN[V]"] = dMinVoltage.ToString();
                    // Each row is built in header order after trimming the names; a header column
                    // with no matching key gets an empty cell.
                    List<string> headerArr = csvHeader.Split(',').Select(h => h.Trim()).ToList();
                    var values = headerArr.Select(c => KVPair.ContainsKey(c) ? KVPair[c] : "");
                    File.AppendAllText(writePath, string.Join(",", values) + Environment.NewLine);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Warn, $"{System.Reflection.MethodBase.GetCurrentMethod().Name}- {ex}");
            }
        }

        #endregion QiTesterAPI        
    }
}
