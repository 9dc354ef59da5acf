/*
 * Checks the FSK responses a device sends during an MPP negotiation against fixed limits.
 * ValidateSubTest finds the negative-power phase and the ping phase before it, and collects a
 * timing window for each FSK message the device sent in either phase. It then asks the stream
 * service to turn those windows into eye data. ValidateFSK_Parameters keeps only MPP-ACK and the
 * three encoded packet types, rebuilds each as a signal, plots its eye diagram and checks
 * frequency, µlo-µhi, SNR and, for encoded packets, timing and jitter. Per-packet results and the
 * Ntotal and Npass verdicts all go into _testobj, so the four properties must be set before
 * ValidateSubTest is called.
 */
using AppFrameWork;
using TelroTra;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods
{
    /// <summary>
    /// Holds no state of its own beyond the four properties, so one instance can run the check
    /// again once they point at new capture data.
    /// </summary>
    public class MPP_PTX_PHY_FSK_MOD_TC1_Helper
    {
        /// <summary>
        /// Gives access to obj_MPPhelper, used for phase lookup and result mapping, and to
        /// m_StrmSrv, which formats the captured FSK eye data.
        /// </summary>
        public QI_TesterCommCfg ObjComm { get; set; }

        /// <summary>
        /// Supplies the captured phase list and the flat message list; the latter is used to match
        /// evaluated packets back to received messages.
        /// </summary>
        public QIvalidationhelper QiPktData { get; set; }
        /// <summary>
        /// Its spec test ID prefixes every result name and its enum gives the short name used in
        /// file names and plot names.
        /// </summary>
        public TestCaseDetails _testCase { get; set; }
        /// <summary>
        /// Collects every result this helper produces; nothing is reported through any other
        /// channel.
        /// </summary>
        public QITestResult _testobj { get; set; }
        /// <summary>
        /// Runs the whole check, recording each failure to find data as a NotCaptured result on
        /// itest1; any exception is only written to the debug log.
        /// </summary>
        public bool ValidateSubTest()
        {
            bool bFpass = false;
            try
            {
                // itest1 records whether any usable FSK response was captured, and it is added on
                // every path that finishes without an exception.
                QITestResult itest1 = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Capture MPP-ACK Response Pattern", 1);
                QITestResult itest2 = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Capture Other FSK Response Pattern", 2);
                QITestResult itest3 = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Capture Eye Diagram", 3);
                QITestResult itest12 = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Evaluate Npass", 12);

                // Both lookups must succeed. If the negative-power phase is missing, or no ping
                // phase comes before its index, nothing is measured.
                QIPhaseControl NegPwrTemp = ObjComm.obj_MPPhelper.Get360KhzExpectedphase(QiPktData.QIPhaseControl, Phase_Type.Negpwr);
                if (NegPwrTemp != null)
                {
                    // Passing NegPwrTemp.index limits the search to a ping phase that comes before
                    // the negative-power phase.
                    QIPhaseControl PingTemp = ObjComm.obj_MPPhelper.GetPreviousQIPhase(QiPktData.QIPhaseControl, Phase_Type.Ping_Phase, NegPwrTemp.index);
                    if (PingTemp != null)
                    {
                        // Each tuple holds the stop time of the preceding Predefined message (0 if
                        // the preceding message is not Predefined), then the FSK message's start
                        // time, stop time and type.
                        List<(double, double, double, MsgType)> timeList = new List<(double, double, double, MsgType)>();
                        // Starting at 1 means message k-1 always exists; the first message of a
                        // phase is never taken even if it is a device FSK message.
                        for (int k = 1; k < PingTemp.qIMsgs.Count; k++)
                        {
                            if (PingTemp.qIMsgs[k].msgCategory == MsgCategory.FSK && PingTemp.qIMsgs[k].IsTesterMsg == false)
                            {
                                double stimeltmp = 0;
                                // Example: a Predefined message stopping at 1.20 followed by a
                                // device FSK message from 1.25 to 1.40 gives (1.20, 1.25, 1.40,
                                // type).
                                if (PingTemp.qIMsgs[k - 1].msgCategory == MsgCategory.Predefined)
                                    stimeltmp = PingTemp.qIMsgs[k - 1].dStopTime;
                                timeList.Add((stimeltmp, PingTemp.qIMsgs[k].dStartTime, PingTemp.qIMsgs[k].dStopTime, PingTemp.qIMsgs[k].msgType));
                            }
                        }
                        // Negative-power phase windows are appended after the ping phase ones, so
                        // the list keeps the ping phase first.
                        for (int k = 1; k < NegPwrTemp.qIMsgs.Count; k++)
                        {
                            if (NegPwrTemp.qIMsgs[k].msgCategory == MsgCategory.FSK && NegPwrTemp.qIMsgs[k].IsTesterMsg == false)
                            {
                                double stimeltmp = 0;
                                if (NegPwrTemp.qIMsgs[k - 1].msgCategory == MsgCategory.Predefined)
                                    stimeltmp = NegPwrTemp.qIMsgs[k - 1].dStopTime;
                                timeList.Add((stimeltmp, NegPwrTemp.qIMsgs[k].dStartTime, NegPwrTemp.qIMsgs[k].dStopTime, NegPwrTemp.qIMsgs[k].msgType));
                            }
                        }
                        // An empty result here means none of the windows produced eye data, which
                        // is reported as NotCaptured below.
                        List<TelroTra.FSKEyeData> edata = ObjComm.m_StrmSrv.FormatFSKEyeDataMPP("", timeList);

                        string FSKmethodEnm = EnumHelper.GetTestCaseShortNameFromEnum(_testCase.TestCaseEnum);
                        // itest1 is added as PASS before the parameters are evaluated, so it stays
                        // PASS even if every later check fails.
                        if (edata.Count > 0)
                        {
                            itest1.UpdateTestResult(TestResult.PASS);
                            itest1.UpdateTestDesc("Captured MPP-ACK Response");
                            _testobj.AddTest(itest1);
                            ValidateFSK_Parameters(edata, FSKmethodEnm);
                        }
                        else
                        {
                            itest1.UpdateTestResult(TestResult.NotCaptured);
                            itest1.UpdateTestDesc("Tester unable to capture FSK Responses");
                            _testobj.AddTest(itest1);
                        }
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.NotCaptured);
                        itest1.UpdateTestDesc("Tester unable to capture MPP-ACK Response");
                        _testobj.AddTest(itest1);

                    }
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.NotCaptured);
                    itest1.UpdateTestDesc("Tester unable to capture Neg phase Responses");
                    _testobj.AddTest(itest1);
                }
            }
            catch (Exception ex)
            {
                // Exceptions stop the check here; if one is thrown before itest1 is added, no
                // result at all is added for this run.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Extented, _testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return bFpass;
        }
        /// <summary>
        /// Keeps only MPP-ACK and the FA9, FAB and EOP encoded packet types, in their original
        /// order; every other FSK response is dropped before evaluation.
        /// </summary>
        public List<FSKEyeData> updatePacket(List<FSKEyeData> eyedata)
        {
            List<FSKEyeData> templist = new List<FSKEyeData>();
            templist = eyedata.FindAll(x => (x.PacketType == MsgType.MPP_ACK || x.PacketType == MsgType.MPPFA9EncodedInImpp || x.PacketType == MsgType.MPPFABEncodedInImpp) || x.PacketType == MsgType.MPPEOPEncodedInImpp);
            return templist;
        }
        /// <summary>
        /// Evaluates each kept packet into its own itest4 result, then judges the count of encoded
        /// packets (Ntotal) and of passing encoded packets (Npass).
        /// </summary>
        private void ValidateFSK_Parameters(List<FSKEyeData> idata_Raw, string tesenum)
        {
            QITestResult itest4 = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + ": Evaluate FSK parameters of response", 4);
            Notals valmedex5 = default;
            try
            {
                int _nPassCount = 0;
                QITestResult itest5 = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + ": Verify Ntotal", 5);
                QITestResult itest6 = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + ": Verify Npass", 6);
                bool bStoreSignalLocally = FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.StoreSignalCapturedFromOscope);
                List<FSKEyeData> idata = updatePacket(idata_Raw);
                // Selects received messages whose start time lies strictly after the first
                // packet's timestamp and before the last packet's timestamp plus 0.01, so a match
                // can be found for the last packet too.
                List<QIMsg> ReceivedDataMsg = QiPktData.qIMsgs.FindAll(x => x.dStartTime > idata.FirstOrDefault().dtimestamp && x.dStartTime < idata.LastOrDefault().dtimestamp + 0.01);
                int _Ntotal = 0;
                for (int datacollectIndex = 0; datacollectIndex < idata.Count; datacollectIndex++)
                {
                    // A new itest4 is created for each packet, so each packet gets its own result
                    // named after its type description.
                    itest4 = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + ": Evaluate " + EnumHelper.GetEnumDescription(idata[datacollectIndex].PacketType, true) + " message", 4);
                    FSKEyeData tempFskData = idata[datacollectIndex];
                    // Find returns the first message of the same type inside the window, so
                    // packets sharing a type all map to that one message.
                    QIMsg recData = ReceivedDataMsg?.Find(x => x.msgType == tempFskData.PacketType);
                    if (bStoreSignalLocally)
                    {
                        // Files are numbered from 0 by packet index; for index 2 and short name X
                        // the file is QiSignalCapture2_X.csv under the SignalFiles folder.
                        string path = FWAppObj.FWHost.AppDataFolder + @"SignalFiles\" + "QiSignalCapture" + datacollectIndex.ToString() + "_" + tesenum + ".csv";
                        try
                        {
                            if (File.Exists(path))
                            {
                                try
                                {
                                    File.Delete(path);
                                }
                                catch
                                {
                                }
                            }
                            /* Writing to a file*/
                            using (var sw = new StreamWriter(path))
                            {
                                // The first line is timeticks scaled by 1e-8, followed by one time
                                // period per line; any failure to delete or write is ignored and
                                // does not affect the measurements.
                                var sb = tempFskData.timeticks * 0.00000001 + "\n";
                                sb += string.Join("\n", tempFskData.Timeperiods);
                                sw.WriteLine(sb);
                            }
                        }
                        catch (Exception) { }
                    }

                    // The captured time periods become the signal samples, so the eye is drawn
                    // over period values, with their maximum and minimum as the signal range.
                    QISignalLane signalInfoEyePlot = new QISignalLane();
                    signalInfoEyePlot.m_Signal = FWAppObj.FWHost.SignalClassFactory.GetSignalObject();
                    signalInfoEyePlot.m_Signal.DataChunkBuffer = tempFskData.Timeperiods.ToArray();
                    signalInfoEyePlot.m_Signal.MaxValue = tempFskData.MaxTimeperiod;
                    signalInfoEyePlot.m_Signal.MinValue = tempFskData.MinTimeperiod;
                    signalInfoEyePlot.m_Signal.RecordLength = tempFskData.Timeperiods.Count;
                    signalInfoEyePlot.m_Signal.ChunkStartIndex = 0;
                    signalInfoEyePlot.m_Signal.ChunkEndIndex = tempFskData.Timeperiods.Count;
                    // Edge crossings are found between the maximum and minimum period over the
                    // whole record, from index 0 to RecordLength.
                    signalInfoEyePlot.UpdateEdgeCrossings(signalInfoEyePlot.m_Signal.MaxValue, signalInfoEyePlot.m_Signal.MinValue, 0, signalInfoEyePlot.m_Signal.RecordLength);
                    // The chunk range is set to the full record again before the eye data object
                    // is built from this lane.
                    signalInfoEyePlot.m_Signal.ChunkStartIndex = 0;
                    signalInfoEyePlot.m_Signal.ChunkEndIndex = tempFskData.Timeperiods.Count;
                    // The cycle mode cast to an int selects how the eye is built and, below, which
                    // µt2-µt1 limits apply.
                    int fskmode = (int)tempFskData.FSKCycleMode;
                    EyeSignalDataFSK eyeplotSignalData = new EyeSignalDataFSK(signalInfoEyePlot, fskmode);
                    // Fewer than 7 decoded bits leaves too little to measure, and the packet is
                    // marked NotCaptured with the count received.
                    if (eyeplotSignalData.BitList.Count >= 7)
                    {
                        // The threshold is the midpoint of the range: a maximum of 10 and a
                        // minimum of 6 give usignal 2 and a threshold of 8.
                        double usignal = (signalInfoEyePlot.m_Signal.MaxValue - signalInfoEyePlot.m_Signal.MinValue) / 2;
                        double uThreshold = signalInfoEyePlot.m_Signal.MinValue + usignal;
                        // High and low samples split at that threshold give the vertical
                        // measurements; left, right and crossing samples give the horizontal ones.
                        eyeplotSignalData.Get_SHi_SLo_FSK(uThreshold, out List<double> SHi, out List<double> SLo);
                        eyeplotSignalData.VerticalEyeMeas = new EyeVerticalMeasurementsFSK(uThreshold, SHi, SLo);
                        eyeplotSignalData.Get_SLeft_SRight_FSK(uThreshold, out List<double> SLeft, out List<double> SRight, out List<double> SCross);
                        eyeplotSignalData.HorizontalEyeMeas = new EyeHorizontalMeasurementsFSK(fskmode, uThreshold, SLeft, SRight, SCross);
                        // The operating frequency comes from the vertical measurement uHi_Inverse
                        // and is checked against 360 kHz ± 0.54 kHz.
                        double decodedFrequency = eyeplotSignalData.VerticalEyeMeas.uHi_Inverse;

                        // The plot name numbers packets from 1, while the stored signal files
                        // number them from 0.
                        EYETestModule eyetest = new EYETestModule(tesenum + string.Format("_{0}", (datacollectIndex + 1)));
                        eyetest.PlotFSKEyeDiagram(eyeplotSignalData, fskmode);
                        // Each check writes its own description and result on itest4; how
                        // successive UpdateTestResult calls combine is decided by QITestResult.
                        itest4.UpdateTestDesc($"Logged Frequency is {decodedFrequency}kHz, " + $"Limits : 359.46kHz ≤ fop ≤ 360.54kHz");
                        if (decodedFrequency >= 359.46 && decodedFrequency <= 360.54)
                            itest4.UpdateTestResult(TestResult.PASS);
                        else
                            itest4.UpdateTestResult(TestResult.FAIL);

                        // Valmedex5 counts as active only if the valmedex table exists, holds that
                        // entry, and the entry is marked active. A missing table or entry reads as
                        // inactive.
                        bool isActive = (AppController.projectConfiguration.TesterConfigurationModel.valmedex?.TryGetValue(ValmedexNumber.Valmedex5, out valmedex5) ?? false) && valmedex5.isActive;
                        // The 1/µlo check runs only in Standard Qi mode and only while Valmedex5 is
                        // inactive.
                        if (AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<QIAppMode>(ESDFElement.Qi1_0FuncEnDis, null) == QIAppMode.Standard && !isActive)
                            μLO_Measured_Quantity(itest4, eyeplotSignalData);
                        // Example: µlo 2725 ns and µhi 2777 ns give -52 ns, which lies inside the
                        // -56.8 to -46.2 ns window.
                        double decodeduhilo = eyeplotSignalData.VerticalEyeMeas.uLo - eyeplotSignalData.VerticalEyeMeas.uHi;
                        double LoCompliancelimitmin_uhilo = -56.8;
                        double LoCompliancelimitmax_uhilo = -46.2;
                        itest4.UpdateTestDesc($"Logged (µlo-µhi) is {decodeduhilo}ns, " + $"Limits : {LoCompliancelimitmin_uhilo}ns ≤ (μLO-μHI) ≤ {LoCompliancelimitmax_uhilo}ns");
                        if (decodeduhilo >= LoCompliancelimitmin_uhilo && decodeduhilo <= LoCompliancelimitmax_uhilo)
                            itest4.UpdateTestResult(TestResult.PASS);
                        else
                        {
                            itest4.UpdateTestResult(TestResult.FAIL);
                        }
                        /* SNR limit check*/
                        double min_snr = eyeplotSignalData.VerticalEyeMeas.SNR;
                        // Reads the SNR from the vertical eye measurements and compares it against
                        // a fixed 15 dB floor.
                        itest4.UpdateTestDesc($"Logged SNR is {min_snr} dB, " + $"Limits : ≥ 15 dB");
                        if (min_snr >= 15)
                            itest4.UpdateTestResult(TestResult.PASS);
                        else
                            itest4.UpdateTestResult(TestResult.FAIL);

                        // Only encoded packets count toward Ntotal and get the timing and jitter
                        // checks; MPP-ACK is measured but not counted.
                        if ((idata[datacollectIndex].PacketType == MsgType.MPPFA9EncodedInImpp) || (idata[datacollectIndex].PacketType == MsgType.MPPFABEncodedInImpp) || idata[datacollectIndex].PacketType == MsgType.MPPEOPEncodedInImpp)
                        {
                            _Ntotal += 1;
                            // The half-bit period is rounded to two decimals before comparison, so
                            // 253.996 becomes 254.0 and passes the 0x200 window.
                            double TPE2E1_ScaleByFactor = Math.Round(eyeplotSignalData.HorizontalEyeMeas.HalfBitPeriod, 2);
                            // Cycle mode 0x200 uses the 254 to 258 cycle window; every other mode
                            // uses 63 to 65 cycles.
                            if (fskmode == 0x200)
                            {
                                itest4.UpdateTestDesc($"Logged µt2-µt1 is {TPE2E1_ScaleByFactor} cycles, " + $"Limits : 254 cycles ≤ (μt2 - μt1) ≤ 258 cycles");
                                if (TPE2E1_ScaleByFactor >= 254 && TPE2E1_ScaleByFactor <= 258)
                                    itest4.UpdateTestResult(TestResult.PASS);
                                else
                                    itest4.UpdateTestResult(TestResult.FAIL);
                            }
                            else
                            {
                                itest4.UpdateTestDesc($"Logged µt2-µt1 is {TPE2E1_ScaleByFactor} cycles, " + $"Limits : 63 cycles ≤ (μt2 - μt1) ≤ 65 cycles");
                                if (TPE2E1_ScaleByFactor >= 63 && TPE2E1_ScaleByFactor <= 65)
                                    itest4.UpdateTestResult(TestResult.PASS);
                                else
                                    itest4.UpdateTestResult(TestResult.FAIL);
                            }
                            double decodedSigmaT1 = Math.Round(eyeplotSignalData.HorizontalEyeMeas.Sigmat1, 5);
                            // A NaN sigma, such as one from too few crossing samples, is treated
                            // as 0 and therefore passes the 2 cycle limit.
                            if (Double.IsNaN(decodedSigmaT1)) decodedSigmaT1 = 0;
                            itest4.UpdateTestDesc($"Logged σt1 is {decodedSigmaT1} cycles, " + $"Limits : ≤ 2 cycles");
                            if (decodedSigmaT1 <= 2)
                                itest4.UpdateTestResult(TestResult.PASS);
                            else
                                itest4.UpdateTestResult(TestResult.FAIL);
                            double decodedSigmaT2 = Math.Round(eyeplotSignalData.HorizontalEyeMeas.Sigmat2, 5);
                            itest4.UpdateTestDesc($"Logged σt2 is {decodedSigmaT2} cycles, " + $"Limits : ≤ 2 Cycles");
                            if (Double.IsNaN(decodedSigmaT2)) decodedSigmaT2 = 0;
                            if (decodedSigmaT2 <= 2)
                                itest4.UpdateTestResult(TestResult.PASS);
                            else
                                itest4.UpdateTestResult(TestResult.FAIL);
                        }

                        // The verdict reads the TestResult itest4 holds after all the checks above
                        // and restates it with the MPPResponsePass description.
                        if (itest4.TestResult == TestResult.PASS)
                        {
                            // MPP-ACK passes are excluded so that Npass counts only the same
                            // packet types as Ntotal.
                            if (idata[datacollectIndex].PacketType != MsgType.MPP_ACK)
                                _nPassCount += 1;
                            itest4.UpdateTestResult(TestResult.PASS);
                            itest4.UpdateTestDesc("MPPResponsePass = True");
                        }
                        else
                        {
                            itest4.UpdateTestResult(TestResult.FAIL);
                            itest4.UpdateTestDesc("MPPResponsePass = False");
                        }
                    }
                    else
                    {
                        // NotCaptured packets are added to the results but add nothing to Ntotal
                        // or Npass.
                        itest4.UpdateTestResult(TestResult.NotCaptured);
                        itest4.UpdateTestDesc($"Unable to Plot Eye diagram, less number of bits received, Received Count:{eyeplotSignalData.BitList.Count}");
                    }
                    _testobj.AddTest(itest4);
                    // Results are mapped to a received message only when one of the same type was
                    // found in the time window.
                    if (recData != null)
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest4, recData);
                }

                // At least two encoded packets must have been measured for Ntotal to pass.
                if (_Ntotal >= 2)
                    itest5.UpdateTestResult(TestResult.PASS);
                else
                    itest5.UpdateTestResult(TestResult.FAIL);
                itest5.UpdateTestDesc($"Ntotal Count: {_Ntotal}, " + $"Limits [Ntotal ≥ 2]");

                _testobj.AddTest(itest5);

                // Example: Ntotal 10 gives floor(9.5) = 9 needed; Ntotal 1 gives floor(0.95) = 0,
                // raised to 1; Ntotal 0 still needs 1, so Npass fails.
                if (_nPassCount >= Math.Max(Math.Floor(_Ntotal * 0.95), 1))
                    itest6.UpdateTestResult(TestResult.PASS);
                else
                    itest6.UpdateTestResult(TestResult.FAIL);
                itest6.UpdateTestDesc($"Npass Count: {_nPassCount}, " + $"Limits [Npass ≥ max( floor(Ntotal * 95%), 1 )]");

                _testobj.AddTest(itest6);

            }
            catch (Exception ex)
            {
                // If an exception is thrown, the itest4 current at that point is marked
                // NotCaptured and added, while itest5 and itest6 are added only if they were
                // reached.
                itest4.UpdateTestResult(TestResult.NotCaptured);
                itest4.UpdateTestDesc("Tester failed to evaluate FSK parameters");
                _testobj.AddTest(itest4);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Extented, _testCase.TestId + " --> ValidateFSK_Parameters()" + ex);
            }

        }
        /// <summary>
        /// Adds the 1/µlo check to the given itest4; an exception here is only logged with this
        /// method's name and leaves the result as it was.
        /// </summary>
        private void μLO_Measured_Quantity(QITestResult itest4, EyeSignalDataFSK eyeplotSignalData)
        {
            /* μLO Measured Quantity check: 365.8kHz ≤ (1/μlo) ≤367.0kHz*/
            try
            {
                // The value checked as 1/µlo is the vertical measurement fop, compared against
                // 365.8 to 367.0 kHz with both ends inclusive.
                double decodedHalfFrequency = eyeplotSignalData.VerticalEyeMeas.fop;
                itest4.UpdateTestDesc($"Logged 1/µlo is {decodedHalfFrequency}kHz, Limits : 365.8kHz ≤ (1/μlo) ≤ 367.0kHz");
                if (decodedHalfFrequency >= 365.8 && decodedHalfFrequency <= 367)
                {
                    itest4.UpdateTestResult(TestResult.PASS);
                }
                else
                {
                    itest4.UpdateTestResult(TestResult.FAIL);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Extented, MethodBase.GetCurrentMethod().ToString(), e);
            }
        }
    }
}
