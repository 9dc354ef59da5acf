/*
 * Validates captured ASK packets by extracting magnitude or phase samples around each packet,
 * decoding eye measurements from them and checking those against limits. UpdateEyeMeasureForQIPkts
 * loops over the packets and calls ValidateQiPkt for each. ValidateQiPkt calls
 * CalEyeMeasurementsData for magnitude first and tries phase only when magnitude did not pass.
 * Results gather in QITestResult objects and in per-packet AskEyeSummaryModel rows added to the
 * class-level askEyeSummaryModels collection, which is then written to CSV and optionally zipped.
 * Smaller helpers check the capture span, compute an RMS value and filter data-transport packets
 * by index range and stream number. Most methods catch and log exceptions and return whatever they
 * had at that point.
 */
#nullable disable

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using AppFrameWork;
using WelvoTra.MPP_Development;
using QiDataResultsModel;
using System.CodeDom;

namespace WelvoTra
{
    public partial class MPP_Helper
    {
        /// <summary>
        /// Validating the ASK packet
        /// </summary>
        /// <param name="askPkt"></param>
        /// <param name="PktItest"></param>
        /// <param name="PhaseResults"></param>
        /// <param name="MagResults"></param>
        /// <param name="eyeSummaryModel"></param>
        /// <returns>Pass Count of Mag and Phase (Nmag, Nphase)</returns>
        public (int Nmag, int Nphase) ValidateQiPkt(QIMsg askPkt, QITestResult PktItest, EyeResultsLimits PhaseResults, EyeResultsLimits MagResults, AskEyeSummaryModel eyeSummaryModel)
        {
            // Nmag and Nphase are set to 1 when MagStatus or PhaseStatus is true, otherwise they
            // stay 0.
            int Nmag = 0, Nphase = 0;
            try
            {
                // Each channel gets its own child result so that either one or both can be
                // attached to PktItest independently below.
                QITestResult MagItest = new("Magnitude Measurements", 2);
                QITestResult PhaseItest = new("Phase Measurements", 3);

                bool MagStatus = false, PhaseStatus = false;

                // Only the magnitude extraction passes writeToCSV as true; the phase call below
                // passes false. isMagDatafnd reports whether any samples were found, and the
                // returned data is null when none were.
                var EyeMagMeasurementsData = CalEyeMeasurementsData(MeasurementChannels.Magnitude, askPkt, true, out var isMagDatafnd, MagItest, MagResults);


                // In this method MagStatus can only change through this ref argument, and the same
                // holds for PhaseStatus below.
                ValidateASKEyeMeasurements(EyeMagMeasurementsData, MagResults, MagItest, MeasurementChannels.Magnitude, isMagDatafnd, ref eyeSummaryModel, ref MagStatus);

                // Phase is a fallback that is evaluated only when the magnitude result is not
                // PASS. When magnitude passes, PhaseStatus stays false and Nphase is 0.
                if (MagItest.TestResult != TestResult.PASS)
                {
                    var EyePhaseMeasurementsData = CalEyeMeasurementsData(MeasurementChannels.Phase, askPkt, false, out var isPhaseDatafnd, PhaseItest, PhaseResults);

                    ValidateASKEyeMeasurements(EyePhaseMeasurementsData, PhaseResults, PhaseItest, MeasurementChannels.Phase, isPhaseDatafnd, ref eyeSummaryModel, ref PhaseStatus);
                }

                Nmag = MagStatus ? 1 : 0;
                Nphase = PhaseStatus ? 1 : 0;

                // When both channels agree, whether both passed or both failed, both child results
                // are attached so the report shows each channel. When exactly one passed, only
                // that one is attached. For example, magnitude fail with phase pass adds only
                // PhaseItest.
                if ((MagStatus && PhaseStatus) || (!MagStatus && !PhaseStatus))
                {
                    PktItest.AddTest(MagItest, true);
                    PktItest.AddTest(PhaseItest, true);
                }
                else if (MagStatus) PktItest.AddTest(MagItest, true);
                else if (PhaseStatus) PktItest.AddTest(PhaseItest, true);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SingleLine, StaticHelpers.GetCurrentClassMethodName(ex));
            }

            return (Nmag, Nphase);
        }


        /// <summary>
        /// Get Last 9 preambled time in ticks
        /// </summary>
        /// <param name="headerStartTime"></param>
        /// <returns></returns>
        private long GetLast9PreambleforpacketasStartTime(double headerStartTime)
        {
            long ticks = 0;
            // Lbits is multiplied by nine and subtracted from the header start, so it must be in
            // the same time unit as headerStartTime.
            const double Lbits = 0.0005002;
            try
            {
                // Example: a header start of 1.0 gives 1.0 − 9 × 0.0005002 = 1.0 − 0.0045018 =
                // 0.9954982, which is then converted to ticks.
                double last9Preamble = headerStartTime - 9 * Lbits;
                ticks = FWAppObj.FWHost.RTDataManager.GetTicksForTime(last9Preamble);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SingleLine, StaticHelpers.GetCurrentClassMethodName(ex));
            }

            // Returns 0 when the conversion throws.
            return ticks;
        }

        /// <summary>
        /// get waveform data for given ask packet
        /// </summary>
        /// <param name="measurementCh"></param>
        /// <param name="qIMsg"></param>
        /// <param name="writeToCSV"></param>
        /// <param name="isDatafnd"></param>
        /// <param name="itest"></param>
        /// <param name="EyeResults"></param>
        /// <returns></returns>
        public EyeSignalDataASK CalEyeMeasurementsData(MeasurementChannels measurementCh, QIMsg qIMsg, bool writeToCSV, out bool isDatafnd, QITestResult itest, EyeResultsLimits EyeResults)
        {
            isDatafnd = false;
            EyeSignalDataASK EyeMeasurementData = null;

            try
            {
                // The slash is replaced so the labels built below, which embed the packet short
                // form, contain no "/".
                string msgtype = EnumHelper.GetPacketShortForm(qIMsg.msgType).Replace("/", "_") ?? "";
                //calculate eye measurements
                EyeDataCheck eyeDataCheck = new EyeDataCheck();
                // The sample window runs from the tick nine Lbits before the header start (see
                // GetLast9PreambleforpacketasStartTime) to the packet's stop tick. The channel is
                // the enum value cast to int. The label combines the packet type, message index
                // and start tick.
                List<double> RawData = FWAppObj.FWHost.RTDataManager.MPPTPTDMA3Decoder.GetAllMPPTPTDMA3ValidSamples((int)measurementCh, GetLast9PreambleforpacketasStartTime(qIMsg.dStartheaderTime), qIMsg.dStopTick, $"{msgtype}_Msg_{qIMsg.iMsgInd}_TS{qIMsg.dStartTick}", writeToCSV);
                // A null list and an empty list are handled the same way, as data not found.
                if (RawData != null && RawData.Count > 0)
                {
                    isDatafnd = true;
                    // The decode label is prefixed with the channel name so that magnitude and
                    // phase outputs for the same packet get different labels. The packet's raw
                    // bytes are then appended to the bit-list file of the decoded result.
                    EyeMeasurementData = eyeDataCheck.DecodeEyeData(RawData, $"_{measurementCh}_{msgtype}_Msg_{qIMsg.iMsgInd}_TS{qIMsg.dStartTick}", EyeResults);
                    //append Raw data 
                    WritePktRawDatToBitListCSV(qIMsg, EyeMeasurementData);
                }
                else
                {
                    // Marks the supplied result as DataNotfound. The method then returns null,
                    // which callers must handle.
                    itest.UpdateTestResult(TestResult.DataNotfound);
                    itest.UpdateTestDesc($"{measurementCh} data not found", -1);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SingleLine, $"{measurementCh} Data not found for {qIMsg.msgType} with " +
                        $"Start Tick: {qIMsg.dStartTick} and Stop Tick: {qIMsg.dStopTick}");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SingleLine, StaticHelpers.GetCurrentClassMethodName(ex));
            }

            // Null when no samples were found or when extraction or decoding threw.
            return EyeMeasurementData;
        }

        /// <summary>
        /// Works like CalEyeMeasurementsData, but reads through GetAllMPPTPTDMA3ValidSamplesRation
        /// with a fixed channel argument of 6, starting at the packet's start time rather than a
        /// preamble-adjusted tick. It decodes vertical measurements only, with no limits.
        /// measurementCh is used only in labels and messages, and isDatafnd is not reported.
        /// </summary>
        public EyeSignalDataASK CalEyeRatioMeasurement(MeasurementChannels measurementCh, QIMsg qIMsg, bool writeToCSV, QITestResult itest)
        {
            EyeSignalDataASK EyeRatioMeasurement = null;

            try
            {
                //calculate eye measurements
                EyeDataCheck eyeDataCheck = new EyeDataCheck();
                var rawData = FWAppObj.FWHost.RTDataManager.MPPTPTDMA3Decoder.GetAllMPPTPTDMA3ValidSamplesRation(6, qIMsg.dStartTime, $"{EnumHelper.GetPacketShortForm(qIMsg.msgType)}_Msg_{qIMsg.iMsgInd}_TS{qIMsg.dStartTick}_VCTX", writeToCSV);
                // An empty sequence takes the not-found branch. If rawData were null, Any would
                // throw, and the exception would be logged by the catch below.
                if (rawData.Any())
                {
                    EyeRatioMeasurement = eyeDataCheck.DecodeEyeVerticalMeasurements(rawData, $"_{measurementCh}_{EnumHelper.GetPacketShortForm(qIMsg.msgType)}_Msg_{qIMsg.iMsgInd}_TS{qIMsg.dStartTick}_VCTX");
                    //append Raw data 
                    WritePktRawDatToBitListCSV(qIMsg, EyeRatioMeasurement);


                }
                else
                {
                    itest.UpdateTestResult(TestResult.DataNotfound);
                    itest.UpdateTestDesc($"{measurementCh} data not found", -1);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SingleLine, $"{measurementCh} Data not found for {qIMsg.msgType} with " +
                        $"Start Tick: {qIMsg.dStartTick} and Stop Tick: {qIMsg.dStopTick}");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SingleLine, StaticHelpers.GetCurrentClassMethodName(ex));
            }

            return EyeRatioMeasurement;
        }

        /// <summary>
        /// Appends to the decoded result's bit-list file a new line "Pkt raw data, N," where N is
        /// the byte count times ten, followed by each byte as eight binary digits in brackets.
        /// Example: bytes 0x05 and 0xA0 give "Pkt raw data, 20,[00000101],[10100000],". A null
        /// result or file path throws, and the exception is caught and logged.
        /// </summary>
        private static void WritePktRawDatToBitListCSV(QIMsg qIMsg, EyeSignalDataASK EyeMeasurementData)
        {
            try
            {
                // The true argument opens the file in append mode, so earlier content in the
                // bit-list file is kept.
                using (var writer = new StreamWriter(EyeMeasurementData.QISignal.BitListFilePath, true))
                {
                    // Writes an empty line so the raw-data row starts on a fresh line after the
                    // existing content.
                    writer.WriteLine("");
                    writer.Write($"Pkt raw data, {qIMsg.PktByteList.Count * 10},");

                    for (int i = 0; i < qIMsg.PktByteList.Count; i++)
                    {
                        string s = "[" + Convert.ToString(qIMsg.PktByteList[i], 2).PadLeft(8, '0') + "]";
                        writer.Write(s + ",");
                    }
                    writer.Close();
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SingleLine, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }


        /// <summary>
        /// Checks five criteria: eye amplitude (or modulation index), SNR, clock frequency, half
        /// bit period and half eye width. Every path below makes exactly five CompareEyeResults
        /// calls, each given _passCount by ref, and the test passes only when the count equals 5.
        /// It also stores each measured value with its limits in the magnitude or phase dictionary
        /// of the summary.
        /// </summary>
        public bool ValidateMagPhaseEyeParams(QITestResult itest, EyeSignalDataASK EyeMeasurementsData, EyeResultsLimits eyeResults, AskEyeSummaryModel eyeSummaryModel)
        {
            bool isPassed = false;
            try
            {
                int _passCount = 0, expectedCount = 5;
                // Magnitude amplitudes are scaled by 1000 so that they compare and print in mV;
                // phase values stay unscaled. Example: high 0.120 and low 0.080 give 0.040, which
                // becomes 40 mV.
                double VA = EyeMeasurementsData.VerticalEyeMeas.Amplitudehigh - EyeMeasurementsData.VerticalEyeMeas.AmplitudeLow;
                double magScale = eyeResults.IsMagData ? 1000 : 1;
                VA = VA * magScale;
                double SNR = EyeMeasurementsData.VerticalEyeMeas.SNR;
                double Fclk = EyeMeasurementsData.HorizontalEyeMeas.Fclk;
                double HalfBitPeriod = EyeMeasurementsData.HorizontalEyeMeas.HalfBitPeriod;
                double HalfEyeWidth = EyeMeasurementsData.HorizontalEyeMeas.HalfEyeWidth;
                // Uses the unscaled amplitudes. Example: (0.120 − 0.080) / 0.120 × 100 ≈ 33.33 %.
                // An Amplitudehigh of zero gives infinity or NaN rather than an exception, because
                // these are doubles.
                double ModulationIndex = ((EyeMeasurementsData.VerticalEyeMeas.Amplitudehigh - EyeMeasurementsData.VerticalEyeMeas.AmplitudeLow) / EyeMeasurementsData.VerticalEyeMeas.Amplitudehigh) * 100;

                string reason = string.Empty;

                // Only the amplitude is checked when there is no usable modulation-index limit
                // (null or −1) or when the data is phase. For phase, magScale is 1, so VA /
                // magScale prints the same value as VA.
                if (eyeResults.ModulationIndex_Min == null || eyeResults.ModulationIndex_Min == -1 || !eyeResults.IsMagData)
                {
                    reason = eyeResults.IsMagData ? $"Amplitude Difference: {VA} mV, limit [>={eyeResults.VM_Eye_Amplitude_Min} mV]" : $"Phase Amplitude Difference: {VA / magScale}° , limit [>={eyeResults.VM_Eye_Amplitude_Min}°]";
                    // Casting a null limit to double throws InvalidOperationException. The catch
                    // logs it, and the method returns false without updating the test result.
                    CompareEyeResults(reason, VA, (double)eyeResults.VM_Eye_Amplitude_Min, double.MaxValue, ref itest, ref _passCount);
                }
                else
                {
                    // With a modulation-index limit on magnitude data, a passing amplitude is
                    // enough. Otherwise the modulation index is compared instead, so either
                    // criterion can supply the one amplitude pass. The reason text lists both.
                    if (eyeResults.IsMagData)
                    {
                        reason = $"Amplitude Difference: {VA} mV, limit [>={eyeResults.VM_Eye_Amplitude_Min} mV] OR Modulation Index: {ModulationIndex} %, limit [>={eyeResults.ModulationIndex_Min} %]";
                        if (VA >= eyeResults.VM_Eye_Amplitude_Min)
                        {
                            CompareEyeResults(reason, VA, (double)eyeResults.VM_Eye_Amplitude_Min, double.MaxValue, ref itest, ref _passCount);
                        }
                        else
                        {
                            CompareEyeResults(reason, ModulationIndex, (double)eyeResults.ModulationIndex_Min, double.MaxValue, ref itest, ref _passCount);
                        }
                    }
                }

                // A maximum of double.MaxValue makes this a minimum-only check. The same applies
                // to the half eye width below.
                reason = $"SNR: {SNR} dB, limit [>={eyeResults.VM_SNR_Min} dB]";
                CompareEyeResults(reason, SNR, (double)eyeResults.VM_SNR_Min, double.MaxValue, ref itest, ref _passCount);
                reason = $"Clock Frequency: {Fclk} Hz, limit [{eyeResults.HM_Fclk_Min}, {eyeResults.HM_Fclk_Max}] Hz";
                CompareEyeResults(reason, Fclk, (double)eyeResults.HM_Fclk_Min, (double)eyeResults.HM_Fclk_Max, ref itest, ref _passCount);
                reason = $"Half Bit Period: {HalfBitPeriod} UI, limit [{eyeResults.HalfBitPeriod_Min}, {eyeResults.HalfBitPeriod_Max}] UI";
                CompareEyeResults(reason, HalfBitPeriod, (double)eyeResults.HalfBitPeriod_Min, (double)eyeResults.HalfBitPeriod_Max, ref itest, ref _passCount);
                reason = $"Half Bit Width: {HalfEyeWidth} UI, limit [ ≥ {eyeResults.HalfBitWidth_Min} UI]";
                CompareEyeResults(reason, HalfEyeWidth, (double)eyeResults.HalfBitWidth_Min, double.MaxValue, ref itest, ref _passCount);

                // Dictionary indexer assignment overwrites any earlier entry with the same label.
                // The modulation index is recorded only for magnitude data, with no maximum.
                if (eyeResults.IsMagData)
                {
                    eyeSummaryModel.MagnitudeResults[EyeDataCheck.EyeMeasurementLabel.EyeAmplitude] = (VA, eyeResults?.VM_Eye_Amplitude_Min, eyeResults?.VM_Eye_Amplitude_Max, "mV");
                    eyeSummaryModel.MagnitudeResults[EyeDataCheck.EyeMeasurementLabel.ModulationIndex] = (ModulationIndex, eyeResults?.ModulationIndex_Min, null, "%");
                    eyeSummaryModel.MagnitudeResults[EyeDataCheck.EyeMeasurementLabel.SNR] = (SNR, eyeResults?.VM_SNR_Min, eyeResults?.VM_SNR_Max, "dB");
                    eyeSummaryModel.MagnitudeResults[EyeDataCheck.EyeMeasurementLabel.HalfBitPeriod] = (HalfBitPeriod, eyeResults?.HalfBitPeriod_Min, eyeResults?.HalfBitPeriod_Max, "UI");
                    eyeSummaryModel.MagnitudeResults[EyeDataCheck.EyeMeasurementLabel.EyeWidth] = (HalfEyeWidth, eyeResults?.HalfBitWidth_Min, eyeResults?.HalfBitWidth_Max, "UI");
                    eyeSummaryModel.MagnitudeResults[EyeDataCheck.EyeMeasurementLabel.Fclk] = (Fclk, eyeResults?.HM_Fclk_Min, eyeResults?.HM_Fclk_Max, "Hz");
                    // Threshold entries are stored for information only, with no limits and an
                    // empty unit.
                    eyeSummaryModel.MagnitudeResults[EyeDataCheck.EyeMeasurementLabel.Yth] = (EyeMeasurementsData.VerticalEyeMeas.Yth, null, null, "");
                    eyeSummaryModel.MagnitudeResults[EyeDataCheck.EyeMeasurementLabel.InitialYthValue] = (EyeMeasurementsData.VerticalEyeMeas.InitialYthValue, null, null, "");
                }

                if (!eyeResults.IsMagData)
                {
                    eyeSummaryModel.PhaseResults[EyeDataCheck.EyeMeasurementLabel.EyeAmplitude] = (VA, eyeResults?.VM_Eye_Amplitude_Min, eyeResults?.VM_Eye_Amplitude_Max, "°");
                    eyeSummaryModel.PhaseResults[EyeDataCheck.EyeMeasurementLabel.SNR] = (SNR, eyeResults?.VM_SNR_Min, eyeResults?.VM_SNR_Max, "dB");
                    eyeSummaryModel.PhaseResults[EyeDataCheck.EyeMeasurementLabel.HalfBitPeriod] = (HalfBitPeriod, eyeResults?.HalfBitPeriod_Min, eyeResults?.HalfBitPeriod_Max, "UI");
                    eyeSummaryModel.PhaseResults[EyeDataCheck.EyeMeasurementLabel.EyeWidth] = (HalfEyeWidth, eyeResults?.HalfBitWidth_Min, eyeResults?.HalfBitWidth_Max, "UI");
                    eyeSummaryModel.PhaseResults[EyeDataCheck.EyeMeasurementLabel.Fclk] = (Fclk, eyeResults?.HM_Fclk_Min, eyeResults?.HM_Fclk_Max, "Hz");
                    eyeSummaryModel.PhaseResults[EyeDataCheck.EyeMeasurementLabel.Yth] = (EyeMeasurementsData.VerticalEyeMeas.Yth, null, null, "");
                    eyeSummaryModel.PhaseResults[EyeDataCheck.EyeMeasurementLabel.InitialYthValue] = (EyeMeasurementsData.VerticalEyeMeas.InitialYthValue, null, null, "");
                }

                // Anything other than all five criteria passing marks the test FAIL. Example: four
                // passes and one failed SNR give FAIL.
                if (_passCount == expectedCount)
                {
                    isPassed = true;
                    itest.UpdateTestResult(TestResult.PASS);
                }
                else
                {
                    itest.UpdateTestResult(TestResult.FAIL);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SingleLine, StaticHelpers.GetCurrentClassMethodName(ex));
            }

            return isPassed;
        }

        /// <summary>
        /// Update Eye Measuremt for all the packets
        /// </summary>
        /// <param name="ReqTestList"></param>
        /// <param name="reqPktslist"></param>
        /// <param name="NPass"></param>
        /// <param name="MagEyeResults"></param>
        /// <param name="PhaseEyeResults"></param>
        /// <param name="compressToZipFile"></param>
        /// <returns></returns>
        public (int NPass, int NMagPass, int NPhasePass, bool IsStopCalled) UpdateEyeMeasureForQIPkts(List<QITestResult> ReqTestList, List<QIMsg> reqPktslist, int NPass, EyeResultsLimits MagEyeResults, EyeResultsLimits PhaseEyeResults, bool compressToZipFile = true)
        {
            // NPass continues from the caller's count, while the magnitude and phase pass counts
            // start at zero on every call.
            int NMagPass = 0;
            int NPhasePass = 0;
            bool IsStopCalled = false;

            //Time validation: start time for debugging purpose
            DateTime validationStartDate = DateTime.Now;
            // Start time is logged so that the total duration can be reported after the loop.
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SingleLine, $"Overall Eye Validation StartTime : {validationStartDate:HH:mm:ss.fff}");

            try
            {
                for (int i = 0; i < reqPktslist.Count; i++)
                {


                    // A fresh summary is created for each packet, before the stop check. On a
                    // break, that summary is discarded.
                    AskEyeSummaryModel eyeSummaryModel = new AskEyeSummaryModel();
                    // Stop and skip flags are checked before each packet. Breaking leaves the
                    // remaining packets without results, but the CSV and zip step below still
                    // runs, and IsStopCalled is returned as true.
                    if (CommonHelper.ForceStoptestCase || CommonHelper.IsSkip_testCase)
                    {
                        IsStopCalled = true;
                        break;
                    }
                    // Status text such as "3/10 eye measurement started" uses the 1-based packet
                    // position.
                    StatusWindow.TestCurrentstep = $"{i + 1}/{reqPktslist.Count} eye measurement started";

                    int portPass = 0;
                    int portPhasePass = 0;

                    QIMsg ASKQiMsg = reqPktslist[i];
                    QITestResult itest = new($"Validate {EnumHelper.GetEnumDescription(ASKQiMsg.msgType, true)} packet");
                    // The parent result first records where the packet was found. ValidateQiPkt
                    // then attaches the channel child results to it.
                    UpdateTestResultswithMapping(itest, ASKQiMsg, $"{EnumHelper.GetEnumDescription(ASKQiMsg.msgType, true)} found at {ASKQiMsg.dStartTime} s");

                    (portPass, portPhasePass) = ValidateQiPkt(ASKQiMsg, itest, PhaseEyeResults, MagEyeResults, eyeSummaryModel);

                    // A packet counts as passed when either its magnitude or its phase check
                    // passed.
                    if (portPass > 0 || portPhasePass > 0)
                    {
                        // NPass goes up once per packet. Because phase is tried only after
                        // magnitude did not pass, a packet whose magnitude passed adds 1 to NPass
                        // and NMagPass and nothing to NPhasePass.
                        NPass++;
                        NMagPass += portPass > 0 ? 1 : 0;
                        NPhasePass += portPhasePass > 0 ? 1 : 0;
                    }

                    // The result is added whether or not the packet passed.
                    ReqTestList.Add(itest);
                    StatusWindow.TestCurrentstep = $"{i + 1}/{reqPktslist.Count} eye measurement completed";

                    // SerialNumber is the packet's 1-based position in reqPktslist, not its
                    // message index.
                    eyeSummaryModel.SerialNumber = i + 1;
                    eyeSummaryModel.timestamp = ASKQiMsg.dStartTime;
                    eyeSummaryModel.MessageShortName = EnumHelper.GetPacketShortForm(ASKQiMsg.msgType);
                    // askEyeSummaryModels is not declared or cleared in this method. Repeated
                    // calls therefore keep adding rows, and the CSV below holds all of them.
                    askEyeSummaryModels.Add(eyeSummaryModel);
                }

                if (compressToZipFile)
                {
                    // The CSV is written from the whole collection before any zipping.
                    AskEyeSummaryModel.WriteEyeDataToCSV(askEyeSummaryModels);

                    //prepare eye zip file
                    var directories = Directory.GetDirectories(FWAppObj.FWHost.DirSignalPath);
                    string CommonEyeInfoName = "EyeDebugInfo";
                    // Takes the first subdirectory of the signal path whose full path contains
                    // "EyeDebugInfo". The match is case-sensitive and can occur anywhere in the
                    // path.
                    string sourceFolderPath = directories.FirstOrDefault(folder => folder.Contains(CommonEyeInfoName));
                    if (!string.IsNullOrEmpty(sourceFolderPath))
                    {
                        // The folder is zipped only when trace capture is enabled, but it is
                        // deleted in either case.
                        bool isCaptureTrace = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.IsCaptureTrace);
                        if (isCaptureTrace)
                        {
                            string destinationZipPath = Path.Combine(FWAppObj.FWHost.DirSignalPath, CommonEyeInfoName + ".GrlEyeInfo");
                            // CreateFromDirectory throws if the destination file already exists.
                            // The outer catch then logs it, and the folder is not deleted.
                            ZipFile.CreateFromDirectory(sourceFolderPath, destinationZipPath);
                            DeleteTheEyeInfoTrace(destinationZipPath);
                        }
                        Directory.Delete(sourceFolderPath, true);
                    }
                }
            }
            catch (Exception ex)
            {
                // After logging, the method still reports the timing and returns the counts
                // gathered so far.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MultiLine, StaticHelpers.GetCurrentClassMethodName(ex));
            }

            //Time validation End Time : for debugging purpose
            DateTime validationEndDate = DateTime.Now;
            // Execution time is measured across the whole method, including the CSV and zip step.
            TimeSpan diffResult = validationEndDate - validationStartDate;
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SingleLine, $"Overall Eye Validation End Time: {validationEndDate:HH:mm:ss.fff}");
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SingleLine, $"Overall Eye Validation - Execution time : {diffResult.TotalMilliseconds} ms");

            return (NPass, NMagPass, NPhasePass, IsStopCalled);
        }

        /// <summary>
        /// Deletes the zip just created unless DMA3 decoding is enabled or the keep-trace property
        /// is set. Only when one of those is true does the zip remain after the test.
        /// </summary>
        private static void DeleteTheEyeInfoTrace(string destinationZipPath)
        {
            try
            {
                //wait few milli seconds its reading the last file.
                System.Threading.Thread.Sleep(100);
                // The 100 ms pause above runs before this property is read and the file is
                // deleted.
                bool keepTheEyeInfoTraceFile = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.KeepTheGrlEyeInfoTraceFileAfterTest);
                if (!AppController.enableToDecodeDMA3Data && !keepTheEyeInfoTraceFile)
                    File.Delete(destinationZipPath);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SingleLine, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        /// <summary>
        /// Validate packet timings
        /// </summary>
        /// <param name="testResults"></param>
        /// <param name="iTestTR2"></param>
        /// <param name="capturedPkts"></param>
        /// <param name="controlStabilize"></param>
        /// <param name="requiredTimeSec"></param>
        /// <returns></returns>
        public bool ValidatePacketTimings(List<QITestResult> testResults, QITestResult iTestTR2, List<QIMsg> capturedPkts, AssersionMsg controlStabilize, int requiredTimeSec)
        {
            // With packets present, iTestTR2 passes and reports the span from the first packet's
            // start to the last packet's stop, which assumes the list is in time order. Example:
            // first start 2.0 and last stop 32.5 give 30.5 seconds. requiredTimeSec appears only
            // in the failure description.
            bool isSuccess = false;
            try
            {
                if (capturedPkts.Any())
                {

                    double totalCaptureptime = capturedPkts.Last().dStopTime - capturedPkts.First().dStartTime;

                    iTestTR2.UpdateTestResult(TestResult.PASS);
                    iTestTR2.UpdateTestDesc($"TPT captured ASK packets for {totalCaptureptime} seconds", -1);
                    UpdateTestResultswithMapping(iTestTR2, capturedPkts.First().GlobalPktIndex, capturedPkts.First().dStartTime, capturedPkts.Last().dStopTime);


                    isSuccess = true;
                }
                else
                {
                    // With no packets, every result in testResults is marked DataNotfound and
                    // mapped to the stabilization message. iTestTR2 is left unchanged unless it is
                    // also in that list.
                    foreach (var item in testResults)
                    {
                        item.UpdateTestResult(TestResult.DataNotfound);
                        UpdateTestResultswithMapping(item, controlStabilize, $"TPT failed to log capture for {requiredTimeSec} seconds");
                    }
                    isSuccess = false;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SingleLine, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            // False when the list is empty or when an exception was logged.
            return isSuccess;
        }


        /// <summary>
        /// Computes the square root of the mean of the squares. Example: [3, 4] gives (9 + 16) / 2
        /// = 12.5 and a square root of about 3.5355. An empty list returns 0. A null list throws,
        /// since nothing is caught here.
        /// </summary>
        public double getRMSValue(List<double> values)
        {
            double rms = 0;
            double ValueSum = 0;
            if (values.Count > 0)
            {
                foreach (double val in values)
                {
                    ValueSum += val * val;
                }

                double ValueMean = ValueSum / values.Count;
                rms = Math.Sqrt(ValueMean);
            }
            return rms;
        }

        /// <summary>
        /// Returns, in their original order, packets of the twelve PKT_AS_DT types whose iMsgInd
        /// lies in (start_index, stop_index]: start is excluded and stop included. Example: 5 and
        /// 10 select indices 6 through 10. When stream_number is anything but −1.0, the decoded
        /// Stream_Number element must also equal it; −1.0 means any stream.
        /// </summary>
        public List<QIMsg> get_sadt(List<QIMsg> eds_msgs, int start_index, int stop_index, double stream_number = -1.0)
        {
            List<AppFrameWork.QIMsg> sadt = null;
            if (stream_number != -1.0)
                sadt = eds_msgs.FindAll(x => ((int)x.msgType == (int)AppFrameWork.MsgDecodedEnum.PKT_AS_DT || (int)x.msgType == (int)AppFrameWork.MsgDecodedEnum.PKT_AS_DT1 || (int)x.msgType == (int)AppFrameWork.MsgDecodedEnum.PKT_AS_DT2 || (int)x.msgType == (int)AppFrameWork.MsgDecodedEnum.PKT_AS_DT3 || (int)x.msgType == (int)AppFrameWork.MsgDecodedEnum.PKT_AS_DT4 || (int)x.msgType == (int)AppFrameWork.MsgDecodedEnum.PKT_AS_DT5 || (int)x.msgType == (int)AppFrameWork.MsgDecodedEnum.PKT_AS_DT6 || (int)x.msgType == (int)AppFrameWork.MsgDecodedEnum.PKT_AS_DT7 || (int)x.msgType == (int)AppFrameWork.MsgDecodedEnum.PKT_AS_DT8 || (int)x.msgType == (int)AppFrameWork.MsgDecodedEnum.PKT_AS_DT9 || (int)x.msgType == (int)AppFrameWork.MsgDecodedEnum.PKT_AS_DT10 || (int)x.msgType == (int)AppFrameWork.MsgDecodedEnum.PKT_AS_DT11) && (x.iMsgInd > start_index && x.iMsgInd <= stop_index) && GetQIdecodedElement(x.iMsgElements, AppFrameWork.MsgDecodedEnum.Stream_Number).DecodedVal == stream_number);
            else
                sadt = eds_msgs.FindAll(x => ((int)x.msgType == (int)AppFrameWork.MsgDecodedEnum.PKT_AS_DT || (int)x.msgType == (int)AppFrameWork.MsgDecodedEnum.PKT_AS_DT1 || (int)x.msgType == (int)AppFrameWork.MsgDecodedEnum.PKT_AS_DT2 || (int)x.msgType == (int)AppFrameWork.MsgDecodedEnum.PKT_AS_DT3 || (int)x.msgType == (int)AppFrameWork.MsgDecodedEnum.PKT_AS_DT4 || (int)x.msgType == (int)AppFrameWork.MsgDecodedEnum.PKT_AS_DT5 || (int)x.msgType == (int)AppFrameWork.MsgDecodedEnum.PKT_AS_DT6 || (int)x.msgType == (int)AppFrameWork.MsgDecodedEnum.PKT_AS_DT7 || (int)x.msgType == (int)AppFrameWork.MsgDecodedEnum.PKT_AS_DT8 || (int)x.msgType == (int)AppFrameWork.MsgDecodedEnum.PKT_AS_DT9 || (int)x.msgType == (int)AppFrameWork.MsgDecodedEnum.PKT_AS_DT10 || (int)x.msgType == (int)AppFrameWork.MsgDecodedEnum.PKT_AS_DT11) && x.iMsgInd > start_index && x.iMsgInd <= stop_index);

            // FindAll returns an empty list, not null, when no packet matches.
            return sadt;
        }
    }
}
