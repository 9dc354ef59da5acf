/*
 * Turns captured packet messages and stored measurement tables into CSV log files and chart
 * descriptions for power, impedance, QandF, Fs and XCE views. Most public methods first check
 * FWAppObj.FWHost.AppMode and static profile checks. They then build a file name with
 * AssignFileName, get a file path from the caller's iMessageDecode through CreateLogData, and
 * write rows with PowerDataModelHelperMtds. ProcessDataToLog is the main decoding path:
 * PacketToProcessPowerMeasurement picks the marker message types and field enum, each marker in
 * PacketDataManager.MsgList yields a packet group that a decoder turns into a field dictionary,
 * and ConvertToPowerDataPointList pivots those rows into per-field columns on the shared
 * PowerDataModel. ProcessDataToLogforMPLA2 slices the same message list into small groups for
 * ProcessLogDataMPLA2_25W, and exceptions throughout are logged to the host debug logger and
 * swallowed.
 */
using AppFrameWork;
using AppFrameWork.PacketStreaming.PowerData;
using ElteNor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using static AppFrameWork.PacketStreaming.PowerData.PowerDataModel;
using PelvoTec;
using System.Windows.Forms;
using AppFrameWork.PacketStreaming.ImpedanceData;

namespace TelroTra
{
    /// <summary>
    /// Keeps one PowerDataModel reference that ProcessDataToLog refreshes and fills, and that both
    /// ProcessDataToLog and ProcessDataToLog_XCE return; the other methods read and write
    /// FWAppObj.FWHost.PowerDataModel and ImpedanceDataModel directly.
    /// </summary>
    public class QiPowerMeasurementHlpr
    {
        /// <summary>
        /// Taken from GetPowerDataModelService when the helper is built, and taken again in
        /// ProcessDataToLog just after the MPLA file is created, where PowerDataPoint and
        /// ChartPowerDataModels are then set on it.
        /// </summary>
        public PowerDataModel powerDataModel = PowerDataModel.GetPowerDataModelService();

        /// <summary>
        /// Built in the constructor, so it is non-null from the moment an instance exists.
        /// </summary>
        public ElteNor.MPLAPacketsLogger Excelpacketlog = null;

        /// <summary>
        /// Re-read from the PropertyBag on each ProcessDataToLog call. When true it changes both
        /// how packet groups are cut (the two calibration blocks) and which decoder runs:
        /// C3TPRProcessLogData in C3_TPR, and ProcessLogData instead of ProcessLogData25W in the
        /// 25W modes.
        /// </summary>
        private Boolean isCalibrationDecodeEnabled = false;

        public QiPowerMeasurementHlpr()
        {
            Excelpacketlog = new ElteNor.MPLAPacketsLogger();
        }

        /// <summary>
        /// This method is used to create the header for CSV file.
        /// </summary>
        /// <param name="msgtype"></param>
        /// <returns></returns>
        public string createCSVHeaderBasedOnPacket(MsgType msgtype)
        {

            // The fifteen-column list is fixed and is the same whatever msgtype is passed;
            // ProcessDataToLog hands it to CreateLogData as the header of the MPLA file.
            string csvHeader = "";
            try
            {
                csvHeader = ("Timestamp,"
                    + "Received Power [W], "
                    + "Rectified Power [W],"
                    + "Frequency [kHz],"
                    + "Duty[%],Phase[deg],"
                    + "DC Current [A], "
                    + "Load ramp, "
                    + "AC Current [A],"
                    + "Circuit loss [W],"
                    + "Coil Loss [W], "
                    + "Fm Loss [W],"
                    + "Inverter Voltage [V], Tx Power [W], "
                    + "PFO [mW]");

            }
            catch (Exception)
            {
                // On failure the empty string set above is returned, so CreateLogData then
                // receives an empty header.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, nameof(createCSVHeaderBasedOnPacket) + " => method");
            }

            return csvHeader;
        }
        public string CreateCSVHeaderforMPLA2()
        {
            // The columns depend on the side under test: C3_TPT and MPP_TPT get phase and inverter
            // columns, every other mode gets the rectifier columns. ProcessDataToLogforMPLA2 uses
            // the result as the header of the OpenLoop_MPLA2 file, and an exception leaves it
            // empty.
            string csvHeader = "";
            try
            {
                if ((FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode == AppModule.MPP_TPT))
                {
                    csvHeader = ("Timestamp," + "Phase[deg],Itxrms[A],Iinv[A],Vinv[V],Pinv[W]" + ",ctx");
                }
                else
                {
                    csvHeader = ("Timestamp," + "AC_RMS_Current[mA],VRect[V],IRect[A],Rectified_Power[W]=Vrect*IRect,CRx[nF],Sync IC Mode");
                }
                
            }
            catch (Exception)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, nameof(CreateCSVHeaderforMPLA2) + " => method");
            }
            return csvHeader;
        }

        public void ProcessQandFToLog(bool IsOfflineMode, string testname, iMessageDecode msgDecodeObj)
        {

            try
            {
                // Reduces to: a TPT mode, and the selected TPT profile matches any of BPP25Watts
                // with MB1833, EPP25Watts with MB1833 or EPP25Watts with MB2131 (the double
                // negation !(!A && !B) is A || B). In any other case no file is created.
                if ((FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode == AppModule.MPP_TPT) && (!(!StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT, DutProfile.WLC, QIAppMode.BPP25Watts, QIHelper.SelectedcoilTypeinFW, CoilType.MB1833, MagneticCoverType.None) && !StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT, DutProfile.WLC, QIAppMode.EPP25Watts, QIHelper.SelectedcoilTypeinFW, CoilType.MB1833, MagneticCoverType.None)) || StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT, DutProfile.WLC, QIAppMode.EPP25Watts, QIHelper.SelectedcoilTypeinFW, CoilType.MB2131, MagneticCoverType.None)))
                {
                    // With testname "Run1" the file name becomes "Run1_QandF"; with an empty
                    // testname in these TPT modes it is just "QandF".
                    testname = AssignFileName(testname, "QandF");
                    // CreateLogData gets an empty header and returns the path through the out
                    // parameter; the rows come from the host's QandFExcelDataModels25W as already
                    // stored, and nothing is decoded here.
                    msgDecodeObj.CreateLogData(out string outputCSV_filepath, IsOfflineMode, testname, "");
                    PowerDataModelHelperMtds.WritePowerDataToCSV(FWAppObj.FWHost.PowerDataModel.QandFExcelDataModels25W, outputCSV_filepath);
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged and the method returns normally, so a caller cannot
                // tell whether the file was written.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, StaticHelpers.GetCurrentClassMethodName(ex));
            }

        }

        public void ProcessFsMeasurement(bool IsOfflineMode, string testname, iMessageDecode msgDecodeObj)
        {

            try
            {
                // Writes only in the TPT modes and only while isQiSpecificationMode is off; the
                // stored FsMeasurementDataModel goes to "<testname>_Fs_Measurement", or to
                // "Fs_Measurement" when testname is empty.
                if ((FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode == AppModule.MPP_TPT) && !FWAppObj.FWHost.isQiSpecificationMode)
                {
                    testname = AssignFileName(testname, "Fs_Measurement");
                    msgDecodeObj.CreateLogData(out string outputCSV_filepath, IsOfflineMode, testname, "");
                    PowerDataModelHelperMtds.WritePowerDataToCSV(FWAppObj.FWHost.PowerDataModel.FsMeasurementDataModel, outputCSV_filepath);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, StaticHelpers.GetCurrentClassMethodName(ex));
            }

        }

        public void ProcessFsMeasurement_DigitalPing(bool IsOfflineMode, string testname, iMessageDecode msgDecodeObj)
        {
            try
            {
                // Same gate as ProcessFsMeasurement, but the stored digital-ping table is written
                // to a file suffixed Fs_Measurement_DigitalPing.
                if ((FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode == AppModule.MPP_TPT) && !FWAppObj.FWHost.isQiSpecificationMode)
                {
                    testname = AssignFileName(testname, "Fs_Measurement_DigitalPing");
                    msgDecodeObj.CreateLogData(out string outputCSV_filepath, IsOfflineMode, testname, "");
                    PowerDataModelHelperMtds.WritePowerDataToCSV(FWAppObj.FWHost.PowerDataModel.FsMeasurementDigitalPingDataModel, outputCSV_filepath);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        public void processADCcoildata(bool IsOfflineMode, string testname, iMessageDecode msgDecodeObj)
        {

            try
            {

                // Besides the TPT-mode and specification-mode gate, ZinMeasurement must be
                // non-null. An empty collection passes the gate but creates no files, and
                // is_phase_corr is still cleared.
                if ((FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode == AppModule.MPP_TPT) && !FWAppObj.FWHost.isQiSpecificationMode && FWAppObj.FWHost.ImpedanceDataModel.ZinMeasurement != null)
                {
                    testname = AssignFileName(testname, "ZinMeasurement");
                    string outputCSV_filepath = "";
                    // Position counter that pairs the n-th ZinMeasurement entry with the n-th
                    // entry of impedenceBoundary. Both collections must therefore list their
                    // entries in the same order, and impedenceBoundary must hold at least as many
                    // entries.
                    var index = 0;
                    foreach (var zin in FWAppObj.FWHost.ImpedanceDataModel.ZinMeasurement)
                    {
                        // One file per entry, named from the entry key: with testname "Run1" and a
                        // key whose text is "K1", the name is "Run1_ZinMeasurement_K1".
                        msgDecodeObj.CreateLogData(out outputCSV_filepath, IsOfflineMode, $"{testname}_{zin.Key.ToString()}", "");

                        // An empty path means no file was created for this entry. Writing is
                        // skipped, but the counter still advances below, so later entries stay
                        // paired with the right boundary.
                        if (outputCSV_filepath != "")
                        {
                            PowerDataModelHelperMtds.WriteZinDataToCSV(zin.Value, outputCSV_filepath);
                            // The boundary entry for the same position is appended after the data
                            // rows in the same file. If impedenceBoundary is shorter, ElementAt
                            // throws and the catch logs it; the remaining entries then get no
                            // files and is_phase_corr is not cleared.
                            PowerDataModelHelperMtds.AppendZinImpedanceToCSV(FWAppObj.FWHost.ImpedanceDataModel.impedenceBoundary.ElementAt(index).Value, outputCSV_filepath);
                        }

                        index++;
                    }
                    // Cleared only after every entry has been handled without an exception, and
                    // only when this branch ran.
                    QIHelper.is_phase_corr = false;

                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, StaticHelpers.GetCurrentClassMethodName(ex));
            }

        }

        public PowerDataModel ProcessDataToLog(bool IsOfflineMode, string testname, iMessageDecode msgDecodeObj)
        {
            try
            {
                // File names chain suffixes: "Run1" becomes "Run1_MPLA", and in C3_TPR
                // "Run1_MPLA_RP". An empty testname in C3_TPR gives "_MPLA" and then "_MPLA_RP",
                // because AssignFileName drops the underscore only in the TPT modes.
                testname = AssignFileName(testname, "MPLA");

                if (FWAppObj.FWHost.AppMode == AppModule.C3_TPR)
                {
                    testname = AssignFileName(testname, "RP");
                    LordeLix.QIHelper._dCurrentLoad = 0;
                }

                // Read on every call, so a property change takes effect on the next run; the
                // stored flag is then consulted throughout the loop below.
                isCalibrationDecodeEnabled = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.IsQITMcalibrationDecodeEnabled);
                MsgType msgType = MsgType.NONE;

                // The chosen type only feeds createCSVHeaderBasedOnPacket, which returns the same
                // header for both.
                if (FWAppObj.FWHost.AppMode == AppModule.C3_TPR)
                    msgType = MsgType.MPLAPacket;
                    
                else
                    msgType = MsgType.PowerMeasurement;

                string CSVHeader = createCSVHeaderBasedOnPacket(msgType);
                // The MPLA file is created before any packet is decoded. Its path is reused by the
                // stored-table writes further down, both in the MPP branch and in the MPP_TPR 25W
                // block.
                msgDecodeObj.CreateLogData(out string outputCSV_filepath, IsOfflineMode, testname, CSVHeader);

                powerDataModel = PowerDataModel.GetPowerDataModelService();
                // One dictionary per decoded packet group, in MsgList order; these are the rows
                // later pivoted into columns.
                List<Dictionary<object, string>> lsPwrField = new List<Dictionary<object, string>>();
                Type enumType = null;
                // Passed by reference to every decoder call and declared outside the loop, so
                // whatever a decoder leaves in it carries into the next group's decode.
                double receivedPwr = 0;
                // index and index1 hold the previous and current MPLAPacket/PowerMeasurement1
                // positions for the C3_TPR calibration slicing. index starts at 0, so the first
                // slice begins at the start of the list.
                int index = 0;
                int index1 = 0;
                var lstMsgTypes = new List<MsgType>();
                var lsPacketMsg = new List<iMsg>();
                // Reduces to: AppMode is C3_TPR, MPP_TPR or XCE, or it is a TPT mode for which the
                // MPP check on appModeState with MB1030003881 fails. Those cases decode MsgList
                // here; the remaining cases where that check holds fall to the else-if, which
                // writes stored tables instead.
                if ((!(((FWAppObj.FWHost.AppMode != AppModule.C3_TPT && FWAppObj.FWHost.AppMode != AppModule.MPP_TPT) || StaticHelpers.VerifyMPPCertification(DutProfile.WLC, FWAppObj.FWHost.appModeState, DutProfile.WLC, QIAppMode.WLC, CoilType.MB1030003881, CoilType.MB1030003881, MagneticCoverType.None)) && ((FWAppObj.FWHost.AppMode != AppModule.MPP_TPR) && (FWAppObj.FWHost.AppMode != AppModule.XCE)))) || FWAppObj.FWHost.AppMode == AppModule.C3_TPR)
                {
                    #region PowerMeasurement

                    // Returns the marker message types and sets enumType, the field enum used to
                    // filter decoded keys. If the MPP check holds while the mode is C3_TPR or XCE,
                    // the list is empty and enumType stays null, so no message matches and
                    // PowerDataPoint ends up an empty dictionary.
                    lstMsgTypes = PacketToProcessPowerMeasurement(ref enumType);

                    if (FWAppObj.FWHost.PacketDataManager.MsgList.Count > 0)
                    {
                        for (int i = 0; i < FWAppObj.FWHost.PacketDataManager.MsgList.Count; i++)
                        {

                            // Every message whose type is a marker starts one packet group; other
                            // messages are picked up only as members of a group.
                            if (lstMsgTypes.Contains(FWAppObj.FWHost.PacketDataManager.MsgList[i].msgType))
                            {

                                // The default group is the whole prefix of MsgList up to and
                                // including the marker. A marker at index 5 gives messages 0–5,
                                // and a later marker at 9 gives 0–9, so groups overlap and grow.
                                lsPacketMsg = FWAppObj.FWHost.PacketDataManager.MsgList.GetRange(0, i + 1);

                                //TPR BPP Network charging data decode fix
                                if (StaticHelpers.VerifyBPPEPPCertification(DutProfile.WLC, FWAppObj.FWHost.appModeState, DutProfile.WLC, QIAppMode.WLC, MagneticCoverType.None))
                                {
                                    // When the BPP/EPP check holds, the prefix is replaced by a
                                    // forward window from the marker through the first PowerDemand
                                    // after it, inclusive. A marker at 5 with PowerDemand at 8
                                    // gives the group 5–8; with no PowerDemand the window runs to
                                    // the end of the list.
                                    lsPacketMsg = new List<iMsg>();

                                    for (int j = i; j < FWAppObj.FWHost.PacketDataManager.MsgList.Count; j++)
                                    {
                                        if (FWAppObj.FWHost.PacketDataManager.MsgList[j].msgType == MsgType.PowerDemand)
                                        {
                                            lsPacketMsg.Add(FWAppObj.FWHost.PacketDataManager.MsgList[j]);
                                            break;
                                        }
                                        else
                                            lsPacketMsg.Add(FWAppObj.FWHost.PacketDataManager.MsgList[j]);
                                    }
                                }

                                #region Calibration Assertion Decoding
                                // C3_TPR calibration slicing replaces whatever group was built
                                // above. A marker that is MPLAPacket or PowerMeasurement1 takes
                                // the range from the previous such position to itself, both ends
                                // included: markers at 3 and 7 give 0–3 and then 3–7, so
                                // neighbouring groups share their boundary message. Exceptions
                                // here are swallowed and leave the group as far as it got.
                                if (isCalibrationDecodeEnabled && FWAppObj.FWHost.AppMode == AppModule.C3_TPR)
                                {
                                    try
                                    {
                                        lsPacketMsg.Clear();
                                        List<iMsg> packetL3 = new List<iMsg>();
                                        if (FWAppObj.FWHost.PacketDataManager.MsgList[i].msgType == MsgType.PacketTimeStamp)
                                        {
                                            lsPacketMsg.Add(FWAppObj.FWHost.PacketDataManager.MsgList[i]);
                                        }
                                        if (FWAppObj.FWHost.PacketDataManager.MsgList[i].msgType == MsgType.MPLAPacket || FWAppObj.FWHost.PacketDataManager.MsgList[i].msgType == MsgType.PowerMeasurement1)
                                        {
                                            if (index == -1)
                                            {
                                                index = i;
                                            }
                                            else
                                            {
                                                index1 = i;
                                                lsPacketMsg.AddRange(FWAppObj.FWHost.PacketDataManager.MsgList.GetRange(index, index1 - index+1));
                                                index = i;
                                            }
                                            
                                        }
                                    }
                                    catch (Exception)
                                    {

                                    }
                                }
                                #endregion
                                #region Calibration Assertion Decoding
                                // For XCE and the TPT modes the group is a forward window from
                                // this marker to the next MPLAPacket or PowerMeasurement1,
                                // inclusive: markers at 4 and 9 give Skip(4).Take(6), messages
                                // 4–9. The last marker has no successor, so its group stays empty
                                // after the Clear and the decoder receives an empty list.
                                if (isCalibrationDecodeEnabled && (FWAppObj.FWHost.AppMode == AppModule.XCE || (FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode == AppModule.MPP_TPT)))
                                {
                                    try
                                    {
                                        lsPacketMsg.Clear();
                                        List<iMsg> packetL3 = new List<iMsg>();
                                        int startindex = i;
                                        int stopindex = FWAppObj.FWHost.PacketDataManager.MsgList.FindIndex(startindex + 1, m => (m.msgType == MsgType.MPLAPacket || m.msgType == MsgType.PowerMeasurement1));
                                        if (stopindex != -1)
                                        {
                                            packetL3.AddRange(FWAppObj.FWHost.PacketDataManager.MsgList.Skip(i).Take(stopindex - startindex + 1));
                                            lsPacketMsg.AddRange(packetL3);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Exception in Calibration Assertion Decoding - {MethodBase.GetCurrentMethod().Name} - {ex}");
                                    }
                                }
                                #endregion
                                // Fresh per group, so each row holds only the fields decoded from
                                // its own packet group.
                                Dictionary<Object, string> outDecodedData = new Dictionary<Object, string>();

                                // Declared dynamic because the decoders return different
                                // dictionary types; the loop below reads Key and Value from their
                                // entries at run time.
                                dynamic dlogMsg;
                                if (FWAppObj.FWHost.AppMode == AppModule.C3_TPR)
                                {
                                    // In C3_TPR nothing is decoded unless calibration decoding is
                                    // on. The empty dictionary adds no row, so C3_TPR produces
                                    // data points only with the flag set.
                                    dlogMsg = (isCalibrationDecodeEnabled == true) ? msgDecodeObj.C3TPRProcessLogData(lsPacketMsg, ref receivedPwr, true) : new Dictionary<string, string>();
                                }
                                else
                                {
                                    // The 25W decoded modes (EPP25Watts, BPP25Watts) without
                                    // calibration decoding use ProcessLogData25W. Every other
                                    // case, including those modes with calibration on, uses
                                    // ProcessLogData.
                                    if ((DecodeHelper.DecodedAppmode == QIAppMode.EPP25Watts || DecodeHelper.DecodedAppmode == QIAppMode.BPP25Watts) && !isCalibrationDecodeEnabled)
                                    {
                                        dlogMsg = msgDecodeObj.ProcessLogData25W(lsPacketMsg, ref receivedPwr);
                                    }
                                    else
                                        dlogMsg = msgDecodeObj.ProcessLogData(lsPacketMsg, ref receivedPwr, true);
                                }

                                // Null results and results with no entries add no row. An
                                // exception from a decoder is not caught inside the loop, so it
                                // ends the whole method at the outer catch, skipping later groups,
                                // the conversion and the charts.
                                if (dlogMsg != null)
                                {
                                    foreach (var items in dlogMsg)
                                    {
                                        outDecodedData.Add(items.Key, items.Value);
                                    }

                                    if (outDecodedData.Count > 0)
                                        lsPwrField.Add(outDecodedData);
                                }


                            }
                        }

                        // Pivots the rows into one value list per field key, keeping only keys
                        // that name a member of enumType.
                        powerDataModel.PowerDataPoint = ConvertToPowerDataPointList(lsPwrField, enumType);

                        //All the information requried to plot scatter plots for Power

                        if (enumType == typeof(PowerFieldTPT))
                        {

                            // For the PowerFieldTPT field set the chart list is two scatter plots,
                            // TxPower and IoutPower, each against Timestamp.
                            if (this.powerDataModel.PowerDataPoint != null)
                            {
                                powerDataModel.ChartPowerDataModels = new List<ChartPowerDataModel>() {
                                    new ChartPowerDataModel("scatter", EnumHelper.GetEnumDescription(PowerFieldTPT.Timestamp), EnumHelper.GetEnumDescription(PowerFieldTPT.TxPower)),
                                    new ChartPowerDataModel("scatter", EnumHelper.GetEnumDescription(PowerFieldTPT.Timestamp), EnumHelper.GetEnumDescription(PowerFieldTPT.IoutPower))
                                };
                            }

                        }
                        else if (enumType == typeof(POWERFieldBPPTPT))
                        {

                            // For POWERFieldBPPTPT three charts are defined: a
                            // TxPower-over-Timestamp scatter, a TxPower line on its own and a
                            // TxPower-over-Timestamp line. For any other enumType the chart list
                            // is not touched here.
                            if (this.powerDataModel.PowerDataPoint != null)
                            {
                                powerDataModel.ChartPowerDataModels = new List<ChartPowerDataModel>() {
                                    new ChartPowerDataModel("scatter", POWERFieldBPPTPT.Timestamp, EnumHelper.GetEnumDescription(POWERFieldBPPTPT.Timestamp), POWERFieldBPPTPT.TxPower, EnumHelper.GetEnumDescription(POWERFieldBPPTPT.TxPower)),
                                    new ChartPowerDataModel("line", POWERFieldBPPTPT.TxPower, EnumHelper.GetEnumDescription(POWERFieldBPPTPT.TxPower)),
                                    new ChartPowerDataModel("line", POWERFieldBPPTPT.Timestamp, EnumHelper.GetEnumDescription(POWERFieldBPPTPT.Timestamp), POWERFieldBPPTPT.TxPower, EnumHelper.GetEnumDescription(POWERFieldBPPTPT.TxPower))
                                };
                            }
                        }
                    }
                    #endregion
                }
                else if (StaticHelpers.VerifyMPPCertification(DutProfile.WLC, FWAppObj.FWHost.appModeState, DutProfile.WLC, QIAppMode.WLC, CoilType.MB1030003881, CoilType.MB1030003881, MagneticCoverType.None))
                {

                    // No packets are decoded in this branch: the rows already held in the host's
                    // MplaExcelData go into the MPLA file created above, under the fifteen-column
                    // header.
                    PowerDataModelHelperMtds.WritePowerDataToCSV(FWAppObj.FWHost.PowerDataModel.MplaExcelData, outputCSV_filepath);

                    // Replaced with a new empty list each time this branch runs, after the MPLA
                    // write.
                    QIHelper.tuningValueTPT = new List<AssersionMsg>();

                    // Same three-profile test as in ProcessQandFToLog: a TPT mode with BPP25Watts
                    // or EPP25Watts on MB1833, or EPP25Watts on MB2131.
                    if ((FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode == AppModule.MPP_TPT) && (!(!StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT, DutProfile.WLC, QIAppMode.BPP25Watts, QIHelper.SelectedcoilTypeinFW, CoilType.MB1833, MagneticCoverType.None) && !StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT, DutProfile.WLC, QIAppMode.EPP25Watts, QIHelper.SelectedcoilTypeinFW, CoilType.MB1833, MagneticCoverType.None)) || StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT, DutProfile.WLC, QIAppMode.EPP25Watts, QIHelper.SelectedcoilTypeinFW, CoilType.MB2131, MagneticCoverType.None)))
                    {
                        // Replace rewrites every occurrence: "Run1_MPLA" becomes
                        // "Run1_MPLA2_DPloss", and a testname that itself contains MPLA has that
                        // part rewritten too. This second file gets the same fifteen-column header
                        // as the first.
                        testname = testname.Replace("MPLA", "MPLA2_DPloss");
                        msgDecodeObj.CreateLogData(out string outputCSV_filepath1, IsOfflineMode, testname, CSVHeader);
                        PowerDataModelHelperMtds.WritePowerDataToCSV(FWAppObj.FWHost.PowerDataModel.MplaExcelData25W, outputCSV_filepath1);
                    }

                    // The null-conditional makes a null table compare as false, so charts are set
                    // only for a non-empty MplaExcelData; otherwise the host model keeps its
                    // previous chart list.
                    if ((FWAppObj.FWHost.PowerDataModel.MplaExcelData?.Count > 0))
                    {
                        FWAppObj.FWHost.PowerDataModel.MPLAExcelChartPowerDataModels = new List<ChartPowerDataModel>() {
                                    new ChartPowerDataModel("scatter", PowerFieldTPT.Timestamp, EnumHelper.GetEnumDescription(PowerFieldTPT.Timestamp), PowerFieldTPT.TxPower, EnumHelper.GetEnumDescription(PowerFieldTPT.TxPower)),
                                    new ChartPowerDataModel("scatter", PowerFieldTPT.Timestamp, EnumHelper.GetEnumDescription(PowerFieldTPT.Timestamp), PowerFieldTPT.IoutPower, EnumHelper.GetEnumDescription(PowerFieldTPT.IoutPower))
                                };
                    }
                    // The 25W chart needs a TPT mode, one of the same three profiles (written out
                    // directly here) and a non-empty MplaExcelData25W; it plots PActivePMU against
                    // PowerConsumed.
                    if ((FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode == AppModule.MPP_TPT) && (StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT, DutProfile.WLC, QIAppMode.BPP25Watts, QIHelper.SelectedcoilTypeinFW, CoilType.MB1833, MagneticCoverType.None) || StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT, DutProfile.WLC, QIAppMode.EPP25Watts, QIHelper.SelectedcoilTypeinFW, CoilType.MB1833, MagneticCoverType.None) || StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT, DutProfile.WLC, QIAppMode.EPP25Watts, QIHelper.SelectedcoilTypeinFW, CoilType.MB2131, MagneticCoverType.None)) && (FWAppObj.FWHost.PowerDataModel.MplaExcelData25W?.Count > 0))
                    {
                        FWAppObj.FWHost.PowerDataModel.MPLAExcelChartPowerDataModels25W = new List<ChartPowerDataModel>() {
                                    new ChartPowerDataModel("scatter", PowerFieldTPT25W.PowerConsumed, EnumHelper.GetEnumDescription(PowerFieldTPT25W.PowerConsumed), PowerFieldTPT25W.PActivePMU, EnumHelper.GetEnumDescription(PowerFieldTPT25W.PActivePMU))                                   
                                };
                    }

                }

                #region MPLA2
                // MPP_TPR always takes the decoding branch above, so this runs after decoding. In
                // a 25W decoded mode the stored MplaExcelData25W table is also written to the MPLA
                // file path created at the start.
                if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR && (DecodeHelper.DecodedAppmode == QIAppMode.EPP25Watts || DecodeHelper.DecodedAppmode == QIAppMode.BPP25Watts))
                {
                    PowerDataModelHelperMtds.WritePowerDataToCSV(FWAppObj.FWHost.PowerDataModel.MplaExcelData25W, outputCSV_filepath);
                }
                #endregion MPLA2

            }
            catch (Exception ex)
            {
                // On failure the model is returned as far as it was filled. If the exception came
                // before the refresh, it is the instance from construction or from an earlier
                // call.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} - {1}", MethodBase.GetCurrentMethod().Name, ex));
            }

            return powerDataModel;
        }

        /// <summary>
        /// This method is used to create dictionary (TKey-field and Tvalue-list of each field value) and create the CSV for power measurement
        /// </summary>
        /// <param name="lsPwrField"></param>
        /// <param name="enumType"></param>
        /// <returns>Dictionary<object,List<string>></returns>
        public Dictionary<Object, List<String>> ConvertToPowerDataPointList(List<Dictionary<object, string>> lsPwrField, Type enumType)
        {
            // Pivot example: rows {Timestamp: "1", TxPower: "2"} and {Timestamp: "3"} give
            // Timestamp → ["1","3"] and TxPower → ["2"]. Columns are not padded, so a field
            // missing from a row makes its list shorter and list positions no longer line up with
            // rows.
            var outPwrDataDict = new Dictionary<Object, List<String>>();
            try
            {
                foreach (Dictionary<object, string> dicPwrField in lsPwrField)
                {
                    foreach (KeyValuePair<object, string> oPwrField in dicPwrField)
                    {
                        // Only the key text before the first space is checked against enumType's
                        // member names, case-sensitively: a key reading "TxPower [W]" is tested as
                        // "TxPower". A key starting with a space yields an empty token and is
                        // dropped.
                        string enumKeyFields = oPwrField.Key.ToString().Split(' ')[0];
                        // A null enumType makes IsDefined throw, which ends the pivot with
                        // whatever was gathered; with no rows the loop never runs and an empty
                        // dictionary comes back.
                        if (Enum.IsDefined(enumType, enumKeyFields))
                        {
                            List<String> pwrValues = new List<string>() { oPwrField.Value };
                            // Columns are keyed by the original key object, not the token, so two
                            // keys that share a token but differ after the space become separate
                            // columns.
                            if (outPwrDataDict.ContainsKey(oPwrField.Key))
                            {
                                outPwrDataDict[oPwrField.Key].Add(oPwrField.Value);
                            }
                            else
                            {
                                outPwrDataDict.Add(oPwrField.Key, pwrValues);
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - {ex}");
            }
            // Never null: on an exception the partly filled dictionary is returned.
            return outPwrDataDict;
        }

        /// <summary>
        /// This method is used to get the measurement packets (PacketMessages) to be processed to get the measurements (iMessages)
        /// </summary>
        /// <param name="enumType"></param>
        /// <returns>List<MsgType></returns>
        private List<MsgType> PacketToProcessPowerMeasurement(ref Type enumType)
        {
            List<MsgType> msgType = new List<MsgType>();
            try
            {                
                // Marker table: with the MPP check true and C3_TPT/MPP_TPT, PowerMeasurement and
                // PowerFieldTPT; with MPP_TPR in a 25W mode, MPLATimestamp, PowerMeasurement1 and
                // PowerFieldTPR25W; with MPP_TPR otherwise, PowerMeasurement, PowerMeasurement1
                // and PowerFieldTPR; with any other mode, an empty list and enumType unchanged.
                // With the check false, PowerMeasurement1, MPLAPacket and POWERFieldBPPTPT.
                if (StaticHelpers.VerifyMPPCertification(DutProfile.WLC, FWAppObj.FWHost.appModeState, DutProfile.WLC, QIAppMode.WLC, CoilType.MB1030003881, CoilType.MB1030003881, MagneticCoverType.None))
                {
                    if ((FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode == AppModule.MPP_TPT))
                    {
                        msgType.Add(MsgType.PowerMeasurement);
                        enumType = typeof(PowerFieldTPT);
                    }
                    else if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                    {
                        if (DecodeHelper.DecodedAppmode == QIAppMode.EPP25Watts || DecodeHelper.DecodedAppmode == QIAppMode.BPP25Watts)
                        {
                            msgType.Add(MsgType.MPLATimestamp);
                            msgType.Add(MsgType.PowerMeasurement1);
                            enumType = typeof(PowerFieldTPR25W);
                        }
                        else
                        {
                            msgType.Add(MsgType.PowerMeasurement);
                            msgType.Add(MsgType.PowerMeasurement1);
                            enumType = typeof(PowerFieldTPR);
                        }

                    }
                }
                else
                {
                    msgType.Add(MsgType.PowerMeasurement1);
                    msgType.Add(MsgType.MPLAPacket);
                    enumType = typeof(POWERFieldBPPTPT);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - {ex}");
            }
            return msgType;
        }


        /// <summary>
        /// This method is ued to decode the XCE window data packets to get the measurements and convert them to CSV
        /// </summary>
        /// <param name="IsOfflineMode"></param>
        /// <param name="testname"></param>
        /// <param name="msgDecodeObj"></param>
        /// <returns>PowerDataModel</returns>
        public PowerDataModel ProcessDataToLog_XCE(bool IsOfflineMode, string testname, iMessageDecode msgDecodeObj)
        {
            try
            {
                // Only the TPT modes write anything; the stored XceWindowData table goes to
                // "<testname>_XCE", and nothing is decoded.
                if ((FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode == AppModule.MPP_TPT))
                {
                    testname = AssignFileName(testname, "XCE");
                    msgDecodeObj.CreateLogData(out string outputCSV_filepath, IsOfflineMode, testname, "");
                    PowerDataModelHelperMtds.WritePowerDataToCSV(FWAppObj.FWHost.PowerDataModel.XceWindowData, outputCSV_filepath);
                    // The charts, two lines of Rx_dbus and TxVbus against Timestamp, are set on
                    // the host's model only when the table exists.
                    if (FWAppObj.FWHost.PowerDataModel.XceWindowData != null)
                    {
                        FWAppObj.FWHost.PowerDataModel.XCEWindowChartPowerDataModels = new List<ChartPowerDataModel>() {
                                    new ChartPowerDataModel("line", XCEWindowField.Timestamp, EnumHelper.GetEnumDescription(XCEWindowField.Timestamp), XCEWindowField.Rx_dbus, EnumHelper.GetEnumDescription(XCEWindowField.Rx_dbus)),
                                    new ChartPowerDataModel("line", XCEWindowField.Timestamp, EnumHelper.GetEnumDescription(XCEWindowField.Timestamp), XCEWindowField.TxVbus, EnumHelper.GetEnumDescription(XCEWindowField.TxVbus))
                                };
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} - {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            // Returns the helper's field without changing it; the XCE charts live on
            // FWAppObj.FWHost.PowerDataModel.
            return powerDataModel;
        }

        public string AssignFileName(string testname, string additionalInfo)
        {
            string DisplayFilename = "";
            try
            {
                // The bare additionalInfo is used only for an empty or null testname in a TPT
                // mode. Elsewhere an underscore always joins the two: ("Run1", "XCE") gives
                // "Run1_XCE", and ("", "MPLA") in C3_TPR gives "_MPLA". An exception returns the
                // empty string.
                if (string.IsNullOrEmpty(testname) && (FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode == AppModule.MPP_TPT))
                {
                    DisplayFilename = additionalInfo;
                }
                else
                {
                    DisplayFilename = testname + "_" + additionalInfo;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} - {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return DisplayFilename;
        }


        public Boolean ProcessDataToLogforMPLA2(bool IsOfflineMode, string testname, iMessageDecode msgDecodeObj)
        {

            // Overwritten for every relevant message, so the return value reflects only the last
            // group handled; earlier successes are lost if the final group is empty or too large.
            Boolean htResult = false;
            List<Dictionary<object, string>> lsPwrFieldDetails = new List<Dictionary<object, string>>();
            List<iMsg> listOfPackets = new List<iMsg>();
            try
            {

                // These static status values are reset to -1, "NA" and -1 on every call, even when
                // the checks below stop anything from being decoded.
                QIHelper.cTX_ClampData = -1;
                LordeLix.QIHelper.diodeMode = "NA";
                LordeLix.QIHelper.cRX_Status = -1;
                // Decoding happens only when the MPP check holds and the decoded mode is
                // EPP25Watts or BPP25Watts; otherwise false is returned.
                if (StaticHelpers.VerifyMPPCertification(DutProfile.WLC, FWAppObj.FWHost.appModeState, DutProfile.WLC, QIAppMode.WLC, CoilType.MB1030003881, CoilType.MB1030003881, MagneticCoverType.None))
                {                    
                    if ((DecodeHelper.DecodedAppmode == QIAppMode.EPP25Watts || DecodeHelper.DecodedAppmode == QIAppMode.BPP25Watts))
                    {
                        // The caller's testname is replaced, so the file is always named
                        // OpenLoop_MPLA2 and AssignFileName is not involved.
                        testname = "OpenLoop_MPLA2";
                        // Needs at least one message and either the TPT or the TPR CSV switch on;
                        // otherwise no file is created and false is returned.
                        if (FWAppObj.FWHost.PacketDataManager.MsgList.Count > 0
                            && (QIHelper.IsMPLA2OutputCSVEnabled_TPT || LordeLix.QIHelper.IsMPLA2OutputCSVEnabled_TPR)
                           )
                        {
                            
                            string csvheader = CreateCSVHeaderforMPLA2();
                            
                            msgDecodeObj.CreateLogData(out string outputCSV_filepath, IsOfflineMode, testname, csvheader);                            
                            // The index is moved forward inside the loop when a multi-message
                            // group is taken, so that group's members are not revisited.
                            for (int i = 0; i < FWAppObj.FWHost.PacketDataManager.MsgList.Count; i++)
                            {
                                // MPP_TPR considers MPLA2Packet, VRectRipple and
                                // OpenLoopMeasurement, and VRectRipple and OpenLoopMeasurement
                                // each form a single-message group. MPLA2Packet takes itself
                                // through the next Packettimestamp: at 10 with Packettimestamp at
                                // 13 the group is 10–13 and scanning resumes at 14. With no
                                // Packettimestamp after it, the group is empty and scanning goes
                                // on at 11.
                                if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                                {
                                    if (FWAppObj.FWHost.PacketDataManager.MsgList[i].msgType != MsgType.MPLA2Packet && FWAppObj.FWHost.PacketDataManager.MsgList[i].msgType != MsgType.VRectRipple && FWAppObj.FWHost.PacketDataManager.MsgList[i].msgType != MsgType.OpenLoopMeasurement)
                                        continue;
                                    try
                                    {
                                        listOfPackets = new List<iMsg>();
                                        if (FWAppObj.FWHost.PacketDataManager.MsgList[i].msgType == MsgType.VRectRipple || FWAppObj.FWHost.PacketDataManager.MsgList[i].msgType == MsgType.OpenLoopMeasurement)
                                        {
                                            listOfPackets.Add(FWAppObj.FWHost.PacketDataManager.MsgList[i]);
                                        }
                                        else
                                        {
                                            int startindex = i;
                                            var stopindex = FWAppObj.FWHost.PacketDataManager.MsgList.FindIndex(startindex+1, m => (m.msgType == MsgType.Packettimestamp)); 
                                            if (stopindex != -1)
                                            {
                                                int count = stopindex - startindex + 1;
                                                listOfPackets.AddRange(FWAppObj.FWHost.PacketDataManager.MsgList.GetRange(startindex, count));
                                                i = stopindex;
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Exception in Calibration Assertion Decoding - {MethodBase.GetCurrentMethod().Name} - {ex}");
                                    }
                                }

                                else
                                {
                                    // Other modes consider DataBlock_measurement and
                                    // Packetendtimestamp, and Packetendtimestamp alone is a group.
                                    // DataBlock_measurement runs through the next
                                    // Packetendtimestamp2, with the same index jump and the same
                                    // empty group when none follows.
                                    if (FWAppObj.FWHost.PacketDataManager.MsgList[i].msgType != MsgType.DataBlock_measurement && FWAppObj.FWHost.PacketDataManager.MsgList[i].msgType != MsgType.Packetendtimestamp)
                                        continue;
                                    try
                                    {
                                        listOfPackets = new List<iMsg>();
                                        if (FWAppObj.FWHost.PacketDataManager.MsgList[i].msgType == MsgType.Packetendtimestamp)
                                        {
                                            listOfPackets.Add(FWAppObj.FWHost.PacketDataManager.MsgList[i]);                                           
                                        }
                                        else
                                        {                                            
                                            int startindex = i;
                                            var stopindex = FWAppObj.FWHost.PacketDataManager.MsgList.FindIndex(startindex + 1, m => (m.msgType == MsgType.Packetendtimestamp2));
                                            if (stopindex != -1)
                                            {
                                                int count = stopindex - startindex + 1;
                                                listOfPackets.AddRange(FWAppObj.FWHost.PacketDataManager.MsgList.GetRange(startindex, count));
                                                i = stopindex;                                                
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Exception in Calibration Assertion Decoding - {MethodBase.GetCurrentMethod().Name} - {ex}");
                                    }
                                }
                                // Only groups of one to four messages are decoded. A
                                // DataBlock_measurement at 20 closed at 25 gives six messages, so
                                // it is not passed to ProcessLogDataMPLA2_25W and the result is
                                // set to false.
                                htResult = (listOfPackets.Count > 0 && listOfPackets.Count <= 4) ? msgDecodeObj.ProcessLogDataMPLA2_25W(listOfPackets) : false;

                            }
                        }

                    }
                    
                }
                
            }
            catch (Exception ex)
            {
                // An exception ends the scan; the result set by the last group before it is
                // returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{ MethodBase.GetCurrentMethod().Name} - {ex}");
            }
            return htResult;


        }
    }
}
