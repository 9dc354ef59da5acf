/*
 * Fills one shared QiTestInfo record for a finished test case from the test object, the decoded
 * protocol messages and the real-time data stores, then clears the tester settings that a test
 * turned on. UdpateTestObjDatatoTestInfoObj sets the identity, result, temperature and signature
 * fields, and it resets TesterConfiguration, Measurements and TestLogs to placeholders. The other
 * Update methods then replace those fields. If they run first, their results are overwritten. Plot
 * series come from GetChanneldataAvgValue, which decodes one channel and hands the samples to
 * getPointsBasedOnCaptureTime to be thinned. Several methods catch exceptions and only log them,
 * so a failed field keeps its earlier value.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using QiDataResultsModel;
using Newtonsoft.Json;
using System.Reflection;
using System.Text.RegularExpressions;

namespace QiDataModelTPR
{
    public sealed partial class QI_TesterCommCfg
    {
        /// <summary>
        /// Copies identity, result and context data from the test object into QiTestInfo. Any
        /// exception is logged and stops the remaining assignments, so later fields keep whatever
        /// values they held before the call.
        /// </summary>
        private void UdpateTestObjDatatoTestInfoObj(QiDataResultsModel.TestCaseDetails TestObj)
        {
            try
            {
                QiTestInfo.TestId = TestObj.m_TestDetailsfromSpecVersion._testID;
                string testName = TestObj.DisplayName;
                // Removes the test ID from the display name. For example, a display name of "T12
                // Foo" with the ID "T12" gives "Foo". A null TestId makes Replace throw, and the
                // catch block logs it.
                string updatedTestName = testName.Replace(QiTestInfo.TestId, "").Trim();
                QiTestInfo.TestName = updatedTestName;
                QiTestInfo.TestResult = EnumHelper.GetEnumDescription(TestObj.TestResultObject.TestResult);
                
                QiTestInfo.ManufacturerCode = LordeLix.QIHelper.RandomPrmc;


                //Set QiTestInfo.IsAmbientTemperatureMeasured & QiTestInfo.AmbientTemperature 

                List<string> Lst_Tests_Thermal_Channel_Insertion = LordeLix.QIHelper.brivatraTestDev_TPR._ThermalChannelInsertion;
                // Matches the test case enum by its name string, so the list entries must spell
                // the enum member names exactly.
                if (Lst_Tests_Thermal_Channel_Insertion.Contains(TestObj.TestCaseEnum.ToString()))
                {
                    QiTestInfo.IsAmbientTemperatureMeasured = true;

                    // Only thermal channel insertion tests report the ambient temperature held by
                    // the packet data manager. Every other test reports 0 with the measured flag
                    // cleared.
                    QiTestInfo.AmbientTemperature = FWAppObj.FWHost.PacketDataManager._AMbTemp;
                }
                else
                {
                    QiTestInfo.IsAmbientTemperatureMeasured = false;

                    QiTestInfo.AmbientTemperature = 0;
                }

                //Tester configuration
                QiTestInfo.TesterConfiguration = new AppFrameWork.ToolConfiguration();// ToolConfiguration object with default test configuration   

                // Placeholder one-slot arrays. UpdateMeasurementInfo and UpdateProtocolTrace swap
                // in arrays sized to the real data.
                QiTestInfo.Measurements = new Measurement[1]; // Measurement array of key measurement values along with unit of measurement 
                QiTestInfo.TestLogs = new ProtocolTrace[1];
                QiTestInfo.Remarks = TestObj.TestResultObject.TestDesc;
                QiTestInfo.VendorSpecificTestInformation = "";

                // The whole test object is serialized as indented JSON and passed as the signature
                // input, so any change to its serialized properties or to the formatting changes
                // that input.
                QiTestInfo.DigitalSignatureInfo = QiDataResultsModel.BRIVATRA_Report_Module.GetDigitalSignatureInfo(JsonConvert.SerializeObject(TestObj, Newtonsoft.Json.Formatting.Indented));
                // treated this as digital signature 
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "QITestcomm-> UdpateTestObjDatatoTestInfoObj()" + ex.ToString());
            }
        }

        /// <summary>
        /// Builds the tester configuration from the coil type and from the recorded messages, using
        /// fixed defaults where a message is absent. QiTestInfo.TesterConfiguration is assigned
        /// only at the end, so a parse failure leaves the earlier default object in place.
        /// </summary>
        private void UpdateToolConfiguration(QiDataResultsModel.TestCaseDetails TestObj , List<AppFrameWork.QIMsg> currQimsgs)
        {
            try
            {
                AppFrameWork.ToolConfiguration ObjToolconfig = new AppFrameWork.ToolConfiguration();

                ObjToolconfig.CoilUsed = string.Empty;
                ObjToolconfig.CoilUsed = EnumHelper.GetEnumDescription(TestObj.TestResultObject.TestCoilType).ToString();
                // The enum helpers return strings, and Double.Parse throws on a non-numeric
                // string. That jumps to the catch block and skips the assignment at the end.
                ObjToolconfig.TargetVoltage = Double.Parse(EnumHelper.GetCoilVoltageFromEnum(TestObj.TestResultObject.TestCoilType));
                ObjToolconfig.LoadDuringPingPhase = Double.Parse(EnumHelper.GetCoilLoadFromEnum(TestObj.TestResultObject.TestCoilType));
                // The load unit depends on the mode: Ohms under WPCPMA and mW in every other mode.
                ObjToolconfig.LoadDuringPingPhaseUnit = FWAppObj.FWHost.AppMode == AppModule.WPCPMA ? LoadDuringPingPhaseUnit.Ohms.ToString() : LoadDuringPingPhaseUnit.mW.ToString();//mW
                if (FWAppObj.FWHost.AppMode == AppModule.WPCPMA)
                {
                    string ask_modulation = EnumHelper.GetCoilModulationFromEnum(TestObj.TestResultObject.TestCoilType);
                    // A value such as "22nF" becomes 22 after the suffix is stripped, and one
                    // containing "ohms" yields null. A string with neither suffix leaves
                    // ASKModulation at the default of the new object.
                    if (ask_modulation.Contains("nF"))
                    {
                        ask_modulation = ask_modulation.Replace("nF", "");
                        ObjToolconfig.ASKModulation = Double.Parse(ask_modulation);
                    }
                    else if (ask_modulation.Contains("ohms"))
                    {
                        ObjToolconfig.ASKModulation = null;
                    }
                }
                else
                {
                    ObjToolconfig.ASKModulation = null;
                }



                #region Poirwer Transfer Control Packet

                #region FSK POLARITY
                //GET PTC MSG 
                QIMsg ptc = currQimsgs.FindLast(x => x.msgType == MsgType.POWER_TRANSFER_CONTROL);

                // FindLast picks the most recent power transfer control packet, so its values
                // reflect the last setting in the capture. Without one, the fixed defaults 64, 16,
                // Positive and 0 are used.
                if (ptc != null)
                {
                    ObjToolconfig.ReceivedPowerWindowsSize = (int)ptc.iMsgElements.GetMsgElement(MsgDecodedEnum.Received_Power_Window_Size).DecodedVal; // int cDecodedVal in bit
                    ObjToolconfig.ReceivedPowerWindowsOffset = (int)ptc.iMsgElements.GetMsgElement(MsgDecodedEnum.Received_Power_Window_Offset).DecodedVal; // int
                    // Only a decoded value of 1 means Negative, and every other value maps to
                    // Positive.
                    ObjToolconfig.FSKPolarity = (int)ptc.iMsgElements.GetMsgElement(MsgDecodedEnum.FSK_Polarity).DecodedVal == 1 ? "Negative" : "Positive"; // With Polarity parameter enumPolarity.cs  (Positive , Negative)
                    ObjToolconfig.FSKDepth = (int)ptc.iMsgElements.GetMsgElement(MsgDecodedEnum.FSK_Depth).DecodedVal; //Double
                }
                else
                {
                    ObjToolconfig.ReceivedPowerWindowsSize = 64; // int cDecodedVal in bit
                    ObjToolconfig.ReceivedPowerWindowsOffset = 16; // int
                    ObjToolconfig.FSKPolarity = "Positive"; // With Polarity parameter enumPolarity.cs  (Positive , Negative)
                    ObjToolconfig.FSKDepth = 0; //Double
                }

                #endregion

                #endregion

                #region CCC PACKET DATA

                //GET CCC MSG
                QIMsg ccc = currQimsgs.Find(x => x.msgType == MsgType.POWER_CONTROL_CONTROL);
                // Find takes the first matching control packet, unlike the FindLast used for the
                // transfer control packet. With none present, the hold-off defaults to 5.
                if (ccc != null)
                    ObjToolconfig.PowerControlHoldOff = (int)ccc.iMsgElements.GetMsgElement(MsgDecodedEnum.Power_Control_Hold_Off_Time).DecodedVal;
                else
                    ObjToolconfig.PowerControlHoldOff = 5;

                #endregion

                #region 11.7.6. Re-Ping Delay

                //GET QIAPP MSG
                QIMsg qi_app_ext = currQimsgs.Find(x => x.msgType == MsgType.QI_APP && x.iMsgElements.Find(y => y.msgDecoded == MsgDecodedEnum.PDMinTime) != null);
                // Only QI_APP messages that actually carry a PDMinTime element qualify. The
                // decoded value is scaled by 1000, so 12.6 becomes 12600, which equals the default
                // used when no such message exists.
                if (qi_app_ext != null)
                    ObjToolconfig.RePingDelay = qi_app_ext.iMsgElements.GetMsgElement(MsgDecodedEnum.PDMinTime).DecodedVal * 1000;
                else
                    ObjToolconfig.RePingDelay = 12600;
                #endregion

                // These values come from shared helper state, so they reflect whatever was last
                // stored there when this runs.
                ObjToolconfig.QfValue = LordeLix.QIHelper.FOD_Qf;
                ObjToolconfig.PotentialPowerValue = CommonHelper.PotentialPowerValue;
                ObjToolconfig.RPOffsetValue = 0;

                string rpdOfsts = "0";
                string[] rPOffsetSplit = rpdOfsts.Split(':');
                if (rPOffsetSplit.Length > 1)
                {
                    if (LordeLix.QIHelper.QIAppmode == QIAppMode.Custom)
                    {
                        string[] frqSplit = rPOffsetSplit[0].Split(',');
                        if (frqSplit.Length > 1)
                            ObjToolconfig.RPOffsetValue = double.Parse(frqSplit[0]);
                        else
                            ObjToolconfig.RPOffsetValue = double.Parse(rPOffsetSplit[0]);
                    }
                    else
                    {
                        //else for Baseline , relative and Advance Mode we are passing default value
                    }
                }
                else
                {
                    ObjToolconfig.RPOffsetValue = double.Parse(rpdOfsts);
                }

                QiTestInfo.TesterConfiguration = ObjToolconfig;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "QITestcomm-> UpdateToolConfiguration()" + ex.ToString());
            }
        }

        /// <summary>
        /// Decodes one channel from a list of real-time chunks into plotObj, setting its labels,
        /// unit, sample interval, values and timestamps. The returned list is the locally created
        /// one, and the caller ignores it.
        /// </summary>
        private List<short> GetChanneldataAvgValue(List<AppFrameWork.RTDataChunk> rtDataChannel, AppFrameWork.PlotData plotObj, AppFrameWork.MeasurementChannels chnl, QiDataResultsModel.TestCaseDetails TestObj, int iSubSampleratio = 50)
        {
            // Iterates a separate list, so items added to the source list after this copy do not
            // affect this pass.
            List<RTDataChunk> RTDataStore = new List<RTDataChunk>();
            RTDataStore.AddRange(rtDataChannel);


            List<short> dataList = new List<short>();
            try
            {
                plotObj.Title = EnumHelper.GetEnumDescription(TestObj.TestCaseEnum, true);
                plotObj.Prefix = "None";
                plotObj.MeasurementName = chnl.ToString();
                
                #region Set Base unit for plot data
                // Only voltage, current and the two thermal monitor channels get a base unit. Any
                // other channel leaves BaseUnit unset.
                if (chnl == AppFrameWork.MeasurementChannels.Coil_Voltage || chnl == AppFrameWork.MeasurementChannels.Rectified_Voltage)
                    plotObj.BaseUnit = "Volt";
                else if (chnl == AppFrameWork.MeasurementChannels.Coil_Current || chnl == AppFrameWork.MeasurementChannels.Rectified_Current)
                    plotObj.BaseUnit = "Amps";
                else if (chnl == AppFrameWork.MeasurementChannels.THM_MON_1 || chnl == AppFrameWork.MeasurementChannels.THM_MON_2)
                    plotObj.BaseUnit = "degC";
                #endregion Set Base unit for plot data

                // The start time is the moment of export, not the time of the first captured
                // chunk.
                plotObj.StartTime = CommonHelper.GetCurrentDateTimeInRFC3339Format();

                List<double> tempTimestamp = new List<double>();
                // Gives the average tick spacing between chunks. For example, chunks at ticks 100,
                // 300 and 500 give (500 − 100) / 2 = 200. A single chunk gives its own timestamp,
                // and an empty list gives 0.
                long totalChunkTicks = RTDataStore.Count > 1 ? (RTDataStore[RTDataStore.Count - 1].TimeStamp - RTDataStore[0].TimeStamp) / (RTDataStore.Count - 1) : RTDataStore.Sum(x => x.TimeStamp);
                string sstarttime = AppFrameWork.StaticHelpers.FormatTime(FWAppObj.FWHost.RTDataManager.GetTimeForTicks(totalChunkTicks), AppFrameWork.Units.MILLI);
                sstarttime = Regex.Replace(sstarttime, @"[^0-9.]", "");
                plotObj.SampleInterval = Convert.ToDouble(sstarttime);
                List<double> tempData = new List<double>();

                foreach (RTDataChunk rTData in RTDataStore)
                {

                    // Chunks that lack the requested channel are skipped. Each kept chunk adds one
                    // timestamp but may add several decoded samples, so the two lists can differ
                    // in length.
                    if (rTData.ChannelInfo.Count > 0)
                    {
                        if (rTData.ChannelInfo.ContainsKey((int)chnl))
                        {
                            tempTimestamp.Add(Math.Round(FWAppObj.FWHost.RTDataManager.GetTimeForTicks(rTData.TimeStamp), 2));
                            tempData.AddRange(FWAppObj.FWHost.RTDataManager.Decode12BitADCValue((int)chnl, rTData.ChannelInfo[(int)chnl].Data));

                        }
                    }
                }


                // This per-chunk timestamp array is replaced by getPointsBasedOnCaptureTime
                // whenever that method completes.
                plotObj.TimeStamp = tempTimestamp.ToArray();
                // Only the last timestamp is used, as the capture length that sets the thinning
                // step.
                if (tempTimestamp.Any())
                    getPointsBasedOnCaptureTime(plotObj, tempTimestamp.Last(), tempData);
                else
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "tempTimestamp is empty. Skipping getPointsBasedOnCaptureTime.");


            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "QITestcomm-> GetChanneldataAvgValue()" + ex.ToString());
            }
            return dataList;
        }
        /// <summary>
        /// Thins fullPoints to roughly one point per step of frq and rebuilds the timestamps as
        /// multiples of frq. Any exception, such as calling Last on an empty list, is logged and
        /// leaves PlotData unchanged.
        /// </summary>
        public void getPointsBasedOnCaptureTime(AppFrameWork.PlotData PlotData, double maxTime, List<double> fullPoints)
        {
            try
            {
                List<double> slicedArr = new List<double>();
                double frq = 0.5;


                // Chooses the step from the capture length: 0.2 below 180, 0.5 between 180 and
                // 300, 1 between 300 and 500, and 2 above 500. A length of exactly 180, 300 or 500
                // matches no branch and keeps the initial 0.5.
                if (maxTime < 180)
                    frq = 0.2;
                if (maxTime > 180 && maxTime < 300) //5min
                    frq = 0.5;
                if (maxTime > 300 && maxTime < 500) //8.33min
                    frq = 1;
                if (maxTime > 500) //8.33min
                    frq = 2;

                // Spreads the capture length evenly over the samples. For example, a length of 400
                // over 800 points gives a gap of 0.5 per point.
                double gap = maxTime / fullPoints.Count();
                double currTime = 0;
                for (int i = 0; i < fullPoints.Count(); i++)
                {
                    currTime += gap;
                    // The counter resets to 0 rather than subtracting the step. With gap 0.5 and
                    // step 1, the sums run 0.5, 1.0 (not above 1), then 1.5, so every third point
                    // is kept.
                    if (currTime > frq)
                    {
                        currTime = 0;
                        slicedArr.Add(fullPoints[i]);
                    }
                }
                // The final sample is always appended. In the 800-point example this gives 266
                // kept points plus the last one, 267 values in all.
                slicedArr.Add(fullPoints.Last());
                PlotData.Value = slicedArr.ToArray();
                PlotData.TimeStamp = new double[PlotData.Value.Length];
                for (int i = 0; i < PlotData.Value.Length; i++)
                {
                    // Timestamps are rebuilt as index times step, so the example runs 0, 1, 2 …
                    // 266.
                    PlotData.TimeStamp[i] = i * frq;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "getPointsBasedOnCaptureTime" + ex.ToString());
            }
        }

        private void UpdateMeasurementInfo(QiDataResultsModel.TestCaseDetails TestObj)
        {
            // A null or empty measurement list yields an empty array, replacing the one-slot
            // placeholder.
            if (TestObj.m_MeasurementObj?.Count > 0)
            {
                QiTestInfo.Measurements = TestObj.m_MeasurementObj.ToArray();
            }
            else
            {
                QiTestInfo.Measurements = Array.Empty<Measurement>();
            }
        }


        /// <summary>
        /// Adds coil, rectified and thermal plots only for stores that hold data, so the result has
        /// 0, 2, 4 or 6 entries. Exceptions inside GetChanneldataAvgValue are logged there and
        /// still leave the plot object in the list.
        /// </summary>
        private void UpdatePlotData(QiDataResultsModel.TestCaseDetails TestObj)
        {
            List<PlotData> plotDatalst = new List<PlotData>();
            //COIL
            if (FWAppObj.FWHost.RTDataManager.RTDataStore_Coil.Count > 0)
            {
                AppFrameWork.PlotData plot_coilv = new AppFrameWork.PlotData();
                GetChanneldataAvgValue(FWAppObj.FWHost.RTDataManager.RTDataStore_Coil, plot_coilv, AppFrameWork.MeasurementChannels.Coil_Voltage, TestObj, 200);
                plotDatalst.Add(plot_coilv);

                AppFrameWork.PlotData plot_coili = new AppFrameWork.PlotData();
                GetChanneldataAvgValue(FWAppObj.FWHost.RTDataManager.RTDataStore_Coil, plot_coili, AppFrameWork.MeasurementChannels.Coil_Current, TestObj, 200);
                plotDatalst.Add(plot_coili);
            }
            //RECT
            if (FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.Count > 0)
            {
                AppFrameWork.PlotData plot_rectv = new AppFrameWork.PlotData();
                GetChanneldataAvgValue(FWAppObj.FWHost.RTDataManager.RTDataStore_Rect, plot_rectv, AppFrameWork.MeasurementChannels.Rectified_Voltage, TestObj, 200);
                plotDatalst.Add(plot_rectv);

                AppFrameWork.PlotData plot_recti = new AppFrameWork.PlotData();
                GetChanneldataAvgValue(FWAppObj.FWHost.RTDataManager.RTDataStore_Rect, plot_recti, AppFrameWork.MeasurementChannels.Rectified_Current, TestObj, 200);
                plotDatalst.Add(plot_recti);
            }
            //THERM
            if (FWAppObj.FWHost.RTDataManager.RTDataStore_Temp.Count > 0)
            {
                AppFrameWork.PlotData plot_mon1 = new AppFrameWork.PlotData();
                GetChanneldataAvgValue(FWAppObj.FWHost.RTDataManager.RTDataStore_Temp, plot_mon1, AppFrameWork.MeasurementChannels.THM_MON_1, TestObj);
                plotDatalst.Add(plot_mon1);

                AppFrameWork.PlotData plot_mon2 = new AppFrameWork.PlotData();
                GetChanneldataAvgValue(FWAppObj.FWHost.RTDataManager.RTDataStore_Temp, plot_mon2, AppFrameWork.MeasurementChannels.THM_MON_2, TestObj);
                plotDatalst.Add(plot_mon2);
            }
            // The array is always replaced, so a run with no stored data clears any earlier plots.
            QiTestInfo.PlotData = plotDatalst.ToArray();
        }

        /// <summary>
        /// Converts every supported message into a protocol trace entry, classifying it by
        /// category, application mode and device profile.
        /// </summary>
        private void UpdateProtocolTrace(List<AppFrameWork.QIMsg> qimsgs)
        {
            try
            {
                // The array length comes from the same filter as the FindAll below, so index i of
                // the filtered list always fits the array. If an exception interrupts the loop,
                // the remaining slots stay null.
                QiTestInfo.TestLogs = new ProtocolTrace[qimsgs.Count(x => x.msgType != AppFrameWork.MsgType.noSupport && x.msgType != AppFrameWork.MsgType.Unknown)];

                List<AppFrameWork.QIMsg> qimsgToConsider = qimsgs.FindAll(x => x.msgType != AppFrameWork.MsgType.noSupport && x.msgType != AppFrameWork.MsgType.Unknown);
                for (int i = 0; i < qimsgToConsider.Count; i++)
                {

                    if (qimsgToConsider[i].msgType != AppFrameWork.MsgType.noSupport && qimsgToConsider[i].msgType != AppFrameWork.MsgType.Unknown)
                    {
                        bool iswpc = FWAppObj.FWHost.AppMode == AppModule.WPCPMA;
                        bool isQIEmd = FWAppObj.FWHost.AppMode == AppModule.QIEMD;

                        ProtocolTrace logEntry = new ProtocolTrace();

                        logEntry.TimeStamp = CommonHelper.GetPacketTimeStamp(qimsgToConsider[i].dStartTime);

                        // Entries default to PRU origin, and only messages not flagged as tester
                        // messages are marked as coming from the device.
                        logEntry.OriginOfPacket = OriginOfPacketEnum.PRU;
                        //Determined by checking Tester Or Source
                        if (!qimsgToConsider[i].IsTesterMsg)
                            logEntry.OriginOfPacket = OriginOfPacketEnum.QiDevice;

                        // BPP, control and physical packets count as Ping under WPCPMA, or under
                        // QIEMD with a Relative, Baseline or Custom profile. Under QIEMD with any
                        // other profile, they count as identification and configuration. The EPP
                        // branches below split between power transfer and negotiation the same
                        // way. Other categories or modes leave PacketType unset.
                        if ((qimsgToConsider[i].msgCategory == MsgCategory.BPP ||
                            qimsgToConsider[i].msgCategory == MsgCategory.Ctrl ||
                            qimsgToConsider[i].msgCategory == MsgCategory.Physical) &&
                            (
                            iswpc ||
                            (isQIEmd && (LordeLix.QIHelper._dutProfile == DutProfile.Relative || LordeLix.QIHelper._dutProfile == DutProfile.Baseline
                            ||
                            LordeLix.QIHelper._dutProfile == DutProfile.Custom))
                            )
                            )
                            logEntry.PacketType = EnumHelper.GetEnumDescription(PacketTypeEnum.Ping, true);//"Ping";
                        else if ((qimsgToConsider[i].msgCategory == MsgCategory.BPP ||
                            qimsgToConsider[i].msgCategory == MsgCategory.Ctrl ||
                            qimsgToConsider[i].msgCategory == MsgCategory.Physical) &&
                             isQIEmd)
                            logEntry.PacketType = EnumHelper.GetEnumDescription(PacketTypeEnum.Identification_Configuration, true);//"Identification and/or configuration";
                        else if (qimsgToConsider[i].msgCategory == MsgCategory.EPP &&
                               (
                                  iswpc ||
                                  (isQIEmd && (LordeLix.QIHelper._dutProfile == DutProfile.Relative || LordeLix.QIHelper._dutProfile == DutProfile.Baseline
                                  ||
                                  LordeLix.QIHelper._dutProfile == DutProfile.Custom))
                               )
                          )
                            logEntry.PacketType = EnumHelper.GetEnumDescription(PacketTypeEnum.Power_Transfer, true);//"Power Transfer";
                        else if (qimsgToConsider[i].msgCategory == MsgCategory.EPP &&
                            isQIEmd)
                            logEntry.PacketType = EnumHelper.GetEnumDescription(PacketTypeEnum.Negotiation, true);//"Negotiation";

                        logEntry.PacketMnemonic = CommonHelper.BuildPacketMnemonic(qimsgToConsider[i]);
                        logEntry.PacketDescription = qimsgToConsider[i].msgType + " " + qimsgToConsider[i].MsgDesc;
                        //*1000 for converting to msec
                        logEntry.PacketDuration = (qimsgToConsider[i].dStopTime - qimsgToConsider[i].dStartTime) * 1000;
                        // Copies each packet byte into an int array of the same length.
                        logEntry.RawData = new int[qimsgToConsider[i].PktByteList.Count];
                        for (int j = 0; j < qimsgToConsider[i].PktByteList.Count; j++)
                            logEntry.RawData[j] = qimsgToConsider[i].PktByteList[j];

                        QiTestInfo.TestLogs[i] = logEntry;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "QITestcomm-> UpdateProtocolTrace()" + ex.ToString());
            }

        }

        /// <summary>
        /// Turns off each tester feature whose helper flag shows it was set during the test, then
        /// clears mode-specific settings. It has no catch block, so a failing tester call stops the
        /// remaining resets and the exception reaches the caller.
        /// </summary>
        public void fWApiResets()
        {
            FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, MethodBase.GetCurrentMethod().Name + "-- Reset method Call");
            QiDataResultsModel.CommonHelper.IsCfgSkipTest = false;
            // These flags are not cleared here, so the disable call repeats on every later reset
            // until the flags are cleared elsewhere.
            if (LordeLix.QIHelper.resetConfigureRefQ_Factor)
                objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(false, 0);
            if (LordeLix.QIHelper.resetConfigureResonanse_Freq)
                objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 0);
            if (LordeLix.QIHelper.EnableOverVoltage)
                objTester.ObjTesterAPI.ObjCommonAPILib.EnableOverVoltage(false);
            // Clears only the shared flags and makes no tester call.
            if (LordeLix.QIHelper.IsFODTestEnabled)
                LordeLix.QIHelper.IsFODTestEnabled = false;
            if (LordeLix.QIHelper.isFODWithNoLoadRamp)
                LordeLix.QIHelper.isFODWithNoLoadRamp = false;

            // Unlike the calls above, these two pass true. The first sends three zero offsets, and
            // the second resends the stored RPP start and stop values.
            if (LordeLix.QIHelper.isMultiOffsetApiEnabled)
                objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int>() { 0, 0, 0 }, new List<double>() { 0, 0, 0 });
            if (LordeLix.QIHelper.isRpSet)
                objTester.ObjTesterAPI.ObjCommonAPILib.ForceRPPMode(false, 0);
            if (LordeLix.QIHelper.RP_Adjustment_Enabled)
                objTester.ObjTesterAPI.ObjCommonAPILib.RPP_Adjustment(true, LordeLix.QIHelper.RPPStartMin_Positive_Negative, LordeLix.QIHelper.RPPStartMin_mW, LordeLix.QIHelper.RPPStopMin_Positive_Negative, LordeLix.QIHelper.RPPStoptMax_mW);
            if (LordeLix.QIHelper.isUserSetFodQf)
                objTester.ObjTesterAPI.UserDef_QFValue(false, 0);
            if (LordeLix.QIHelper.isUserSetFodRf)
                objTester.ObjTesterAPI.UserDef_RFValue(false, 0);
            // Fast FSK, the SRQ settings and the stop timer are reset only in WPCPMA mode. Only
            // the SRQ flags are cleared after their calls.
            if (FWAppObj.FWHost.AppMode == AppModule.WPCPMA)
            {
                if (LordeLix.QIHelper.isFastFskEnabled)
                    objTester.ObjTesterAPI.FastFSKCycleConfiguration(AppFrameWork.CycleConfiguration.Disable, false);
                if (LordeLix.QIHelper.UserSetSRQGP)
                {
                    objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(false, 0);
                    LordeLix.QIHelper.UserSetSRQGP = false;
                }
                if (LordeLix.QIHelper.UserSetSRQMP)
                {
                    objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(false, 0);
                    LordeLix.QIHelper.UserSetSRQMP = false;
                }
                if (LordeLix.QIHelper.isTestStopTimerEnabled)
                {
                    objTester.ObjTesterAPI.SetTestStopTimer(-1, false);
                }
            }
            else if (FWAppObj.FWHost.AppMode == AppModule.ThermalTestbed)
            {
                // Under the thermal testbed, the stream service stops sending temperature
                // configuration to the firmware.
                m_StrmSrv.IsConfigTemperatureDatatoFW = false;
            }
            // Runs in every mode, after the mode-specific resets.
            TelroTra.DataStreamService.m_EnableDMA3 = false;
        }
    }
}
