/*
 * Checks a power transmitter's FSK responses in an MPP test. It finds the negotiation phase that
 * holds an MPP default response and the load modulation phase just before it, collects the timing
 * of every device-sent FSK data message in both, and turns those timings into eye-diagram data.
 * Each eligible packet is then measured against frequency, amplitude and SNR limits, and ACK
 * handshake packets also against timing limits. ValidateSubTest drives the flow and records
 * capture results on the test case's result object, while ValidateFSKParameters records
 * per-packet, Ntotal and Npass results on _testobj. All four properties must be set before
 * ValidateSubTest runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using TelroTra;
using QiDataResultsModel;
using System.IO;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods
{
    /// <summary>
    /// Keeps no working state between calls; each ValidateSubTest call builds its own timing list
    /// and result objects from the four properties.
    /// </summary>
    public class MPP_PTX_PHY_FSK_MOD_TC3_Helper
    {
        #region Properties
        /// <summary>
        /// Supplies the MPP helper used for phase lookup, pattern extraction and result mapping,
        /// and the stream service that formats eye data.
        /// </summary>
        public QI_TesterCommCfg ObjComm { get; set; }
        /// <summary>
        /// Captured packets and phase list; an empty qIMsgs makes the whole sub-test NOT_EXECUTED
        /// before any phase lookup.
        /// </summary>
        public QIvalidationhelper QiPktData { get; set; }
        /// <summary>
        /// Source of the test id, the test case enum and the top-level result object that receives
        /// the capture outcome.
        /// </summary>
        public TestCaseDetails _testCase { get; set; }
        /// <summary>
        /// Receives every result from ValidateFSKParameters, separately from
        /// _testCase.TestResultObject.
        /// </summary>
        public QITestResult _testobj { get; set; }
        #endregion

        #region Methods

        public bool ValidateSubTest()
        {
            bool ret = false;
            // With no captured messages, no phase search is attempted and the test case itself is
            // marked NOT_EXECUTED with a rerun hint.
            if (QiPktData.qIMsgs.Count > 0)
            {
                try
                {
                        // testobj carries the capture outcome, and each failure branch below
                        // records it with its own description.
                        QITestResult testobj = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Capture MPP-ACK Response Pattern", 1);
                        QITestResult testobj1 = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Capture Other FSK Response Pattern", 2);
                        QITestResult testobj2 = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Capture Eye Diagram", 3);
                        QITestResult testobj11 = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Evaluate Npass", 12);

                        // Locates the negotiation phase marked by an MPP default response; a null
                        // result falls to the outer else and reports that negotiation responses
                        // were not captured.
                        QIPhaseControl NegPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.MPP_Default_Response, 0);
                        if (NegPhase != null)
                        {
                            // Starts as an empty message so PatternMessage.msgType can be read
                            // even when no ACK handshake pattern is found before an FSK packet.
                            QIMsg PatternMessage = new QIMsg();

                            // The load modulation phase found before the negotiation phase by its
                            // index; its messages provide the ACK handshake pattern that Ntotal
                            // and Npass count.
                            QIPhaseControl msgPhase = ObjComm.obj_MPPhelper.GetPreviousQIPhase(QiPktData.QIPhaseControl, Phase_Type.QIPTxLoadModulation_Phase, NegPhase.index);

                            if (msgPhase != null)
                            {
                                // Each tuple holds the stop time of a preceding Sync (or 0), the
                                // FSK message's start and stop times, and its type; load
                                // modulation entries are added first and negotiation entries
                                // after, and FormatFSKEyeDataMPP receives them in that order.
                                List<(double pre_timestamp, double post_timestamp, double post_timestamp1, MsgType)> _tmp = new List<(double pre_timestamp, double post_timestamp, double post_timestamp1, MsgType)>();

                                // Starting at 1 keeps msgIndex - 1 valid, so the first message of
                                // the phase is never examined, even if it is FSK data.
                                for (int msgIndex = 1; msgIndex < msgPhase.qIMsgs.Count; msgIndex++)
                                {
                                    // Only FSK data sent by the device under test is collected;
                                    // messages flagged as tester messages are skipped.
                                    if (msgPhase.qIMsgs[msgIndex].msgCategory == MsgCategory.QiFSKData && !msgPhase.qIMsgs[msgIndex].IsTesterMsg)
                                    {
                                        double pre_tsamp = 0;
                                        // Example: a Sync stopping at 10.2 followed by an FSK
                                        // packet from 10.25 to 10.4 yields (10.2, 10.25, 10.4,
                                        // type); without a preceding Sync the first value stays 0.
                                        if (msgPhase.qIMsgs[msgIndex - 1].msgCategory == MsgCategory.Sync)
                                            pre_tsamp = msgPhase.qIMsgs[msgIndex - 1].dStopTime;

                                        _tmp.Add((pre_tsamp, msgPhase.qIMsgs[msgIndex].dStartTime, msgPhase.qIMsgs[msgIndex].dStopTime, msgPhase.qIMsgs[msgIndex].msgType));

                                        // When an ACK handshake pattern directly precedes this FSK
                                        // packet, the helper extracts the response pattern; a
                                        // later match replaces an earlier one, so the last one
                                        // found is used.
                                        if (msgPhase.qIMsgs[msgIndex - 1].msgType == MsgType.MPP_Response_ACK_Handshake_Pattern)
                                            PatternMessage = ObjComm.obj_MPPhelper.getPTXResponsePattern(msgPhase.qIMsgs, msgPhase.qIMsgs[msgIndex - 1]);
                                    }
                                }
                                // The negotiation phase is scanned the same way, but no response
                                // pattern is taken from it.
                                for (int msgIndex = 1; msgIndex < NegPhase.qIMsgs.Count; msgIndex++)
                                {
                                    if (NegPhase.qIMsgs[msgIndex].msgCategory == MsgCategory.QiFSKData && !NegPhase.qIMsgs[msgIndex].IsTesterMsg)
                                    {
                                        double pre_tsamp = 0;
                                        if (NegPhase.qIMsgs[msgIndex - 1].msgCategory == MsgCategory.Sync)
                                            pre_tsamp = NegPhase.qIMsgs[msgIndex - 1].dStopTime;

                                        _tmp.Add((pre_tsamp, NegPhase.qIMsgs[msgIndex].dStartTime, NegPhase.qIMsgs[msgIndex].dStopTime, NegPhase.qIMsgs[msgIndex].msgType));
                                    }
                                }
                                // Turns the timing windows into eye-data entries; an empty list
                                // means no FSK response could be formatted and leads to the
                                // NOT_EXECUTED branch below.
                                List<FSKEyeData> _data = ObjComm.m_StrmSrv.FormatFSKEyeDataMPP("", _tmp);

                                // The short name is reused in the signal capture file names and
                                // eye-diagram names.
                                string tesenum = EnumHelper.GetTestCaseShortNameFromEnum(_testCase.TestCaseEnum);

                                if (_data.Count > 0)
                                {
                                    testobj.UpdateTestResult(TestResult.PASS);
                                    testobj.UpdateTestDesc($"Captured MPP-ACK Response");
                                    _testCase.TestResultObject.AddTest(testobj, true);

                                    // The extracted pattern's type becomes the configured response
                                    // type, which lets the first eye-data entry be evaluated when
                                    // its type matches it.
                                    ValidateFSKParameters(_data, tesenum, PatternMessage.msgType);
                                }
                                else
                                {
                                    // Formatting produced no eye data, so the capture step is
                                    // reported as not executed and no FSK parameters are checked.
                                    testobj.UpdateTestResult(TestResult.NOT_EXECUTED);
                                    testobj.UpdateTestDesc($"Tester unable to capture FSK Responses");
                                    _testCase.TestResultObject.AddTest(testobj, true);
                                }
                            }
                            else
                            {
                                // No load modulation phase precedes the negotiation phase, so
                                // there is no ACK pattern to evaluate.
                                testobj.UpdateTestResult(TestResult.NOT_EXECUTED);
                                testobj.UpdateTestDesc($"Tester unable to capture MPP-ACK Response");
                                _testCase.TestResultObject.AddTest(testobj, true);
                            }
                        }
                        else
                        {
                            // Without the negotiation phase there is no anchor for finding the
                            // load modulation phase.
                            testobj.UpdateTestResult(TestResult.NOT_EXECUTED);
                            testobj.UpdateTestDesc($"Tester unable to capture Neg Phase Responses");
                            _testCase.TestResultObject.AddTest(testobj, true);
                        }
                    }
                catch (Exception ex)
                {
                    // Exceptions are only logged; no result is added here, so the capture step may
                    // end up without a recorded outcome.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.UserMode, _testCase.TestId + " --> ValidateSubtest()" + ex);
                }
            }
            else
            {
                // The test case's own result object is updated, since no sub-test results exist
                // yet at this point.
                _testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                _testCase.TestResultObject.UpdateTestDesc($"Could not capture complete messages. Verify setup and rerun");
            }
            return ret;
        }

        /// <summary>
        /// ACK handshake patterns are always allowed; any other type is allowed only at index 0 and
        /// only when it equals a configured type other than NONE. Example: with config X, packet X
        /// at index 0 passes, the same packet at index 1 does not.
        /// </summary>
        bool isAllowed(MsgType packetype, int index, MsgType config_responseType)
        {
            if((index == 0 && config_responseType != MsgType.NONE && packetype == config_responseType) || packetype == MsgType.MPP_Response_ACK_Handshake_Pattern)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Evaluates each allowed eye-data entry, counts ACK handshake packets seen and passed,
        /// then checks that both counts equal one.
        /// </summary>
        void ValidateFSKParameters(List<FSKEyeData> idata, string tesenum, MsgType config_response)
        {
            // Created before the try so the catch block always has a result to report; it is
            // replaced per packet, so a failure reports the packet then under evaluation.
            QITestResult testobj = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Evaluate FSK parameters", 4);
            try
            {
                // Counts only ACK handshake packets whose final verdict is PASS.
                int npasscnt = 0;

                QITestResult testobj12 = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify Ntotal", 5);
                QITestResult testobj13 = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify Npass", 6);

                bool useSignalCaptureFile = FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.UseSignalCaptureFile);

                // Keeps captured messages starting strictly after the first eye-data timestamp and
                // before the last one plus 0.01; the caller passes a non-empty list, so
                // FirstOrDefault and LastOrDefault return entries.
                List<QIMsg> tempdata = QiPktData.qIMsgs.FindAll(x => x.dStartTime > idata.FirstOrDefault().dtimestamp && x.dStartTime < idata.LastOrDefault().dtimestamp + 0.01);
                int ntotalcount = 0;
                QIMsg matchingdata;
                for (int index = 0; index < idata.Count; index++)
                {
                    if (isAllowed(idata[index].PacketType, index, config_response))
                    {
                        // Ntotal counts ACK handshake packets even if they are later NOT_EXECUTED
                        // for too few bits.
                        if (idata[index].PacketType == MsgType.MPP_Response_ACK_Handshake_Pattern)
                            ntotalcount++;

                        testobj = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Evaluate " + EnumHelper.GetEnumDescription(idata[index].PacketType, true) + " message", 4);
                        FSKEyeData tempFskData = idata[index];
                        // First captured message of the same type within the window; used after
                        // the checks to map this result onto it.
                        matchingdata = tempdata?.Find(x => x.msgType == tempFskData.PacketType);
                        // Write to file

                        if (useSignalCaptureFile == true)
                        {
                            // One file per evaluated index, e.g. QiSignalCapture_<short
                            // name>_1.csv for index 0; an existing file is deleted first and a
                            // failed delete is ignored.
                            string filepath = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\" + "QiSignalCapture_" + tesenum + string.Format("_{0}.csv", index + 1);
                            try
                            {
                                if (System.IO.File.Exists(filepath))
                                {
                                    try
                                    {
                                        System.IO.File.Delete(filepath);
                                    }
                                    catch
                                    {
                                    }
                                }

                                // Writes timeticks scaled by 1e-8 on the first line, then one time
                                // period per line; e.g. 250000000 ticks become 2.5.
                                using (StreamWriter outputFile = new StreamWriter(filepath))
                                {
                                    string writestring = (tempFskData.timeticks * 0.00000001).ToString() + "\n";
                                    writestring += string.Join("\n", tempFskData.Timeperiods);
                                    outputFile.WriteLine(writestring);
                                }
                            }
                            catch (System.Exception)
                            {
                                // Do nothing
                            }
                        }

                        // The time periods become the samples of a signal lane, with their maximum
                        // and minimum as its bounds, so edge crossings are found over the full
                        // record.
                        QISignalLane tmplane = new QISignalLane();
                        tmplane.m_Signal = FWAppObj.FWHost.SignalClassFactory.GetSignalObject();
                        tmplane.m_Signal.DataChunkBuffer = tempFskData.Timeperiods.ToArray();
                        tmplane.m_Signal.MaxValue = tempFskData.MaxTimeperiod;
                        tmplane.m_Signal.MinValue = tempFskData.MinTimeperiod;
                        tmplane.m_Signal.RecordLength = tempFskData.Timeperiods.Count;
                        tmplane.m_Signal.ChunkStartIndex = 0;
                        tmplane.m_Signal.ChunkEndIndex = tempFskData.Timeperiods.Count;
                        tmplane.UpdateEdgeCrossings(tmplane.m_Signal.MaxValue, tmplane.m_Signal.MinValue, 0, tmplane.m_Signal.RecordLength);
                        // The chunk range is set again after UpdateEdgeCrossings so the eye object
                        // is built over the whole record.
                        tmplane.m_Signal.ChunkStartIndex = 0;
                        tmplane.m_Signal.ChunkEndIndex = tempFskData.Timeperiods.Count;
                        // The FSK cycle mode as an integer; a value of 512 selects the wider
                        // half-bit-period limits below.
                        int mode = (int)tempFskData.FSKCycleMode;

                        EyeSignalDataFSK ObjEye = new EyeSignalDataFSK(tmplane, mode);

                        // Fewer than seven bits gives NOT_EXECUTED; such an ACK packet still
                        // counts toward Ntotal but never toward Npass.
                        if (ObjEye.BitList.Count >= 7) //minimum bit count required
                        {

                            // The measurement level sits halfway between max and min; e.g. max 160
                            // and min 120 give a midpoint of 20 and a level of 140.
                            double midPoint = ((tmplane.m_Signal.MaxValue - tmplane.m_Signal.MinValue) / 2);
                            double VMeasLineLevel = tmplane.m_Signal.MinValue + midPoint;

                            List<double> m_ShiValueList; List<double> m_SLoValueList;
                            ObjEye.Get_SHi_SLo_FSK(VMeasLineLevel, out m_ShiValueList, out m_SLoValueList);
                            ObjEye.VerticalEyeMeas = new EyeVerticalMeasurementsFSK(VMeasLineLevel, m_ShiValueList, m_SLoValueList);

                            List<double> m_SLeftValueList; List<double> m_SRightValueList; List<double> m_SIndexValueList;
                            ObjEye.Get_SLeft_SRight_FSK(VMeasLineLevel, out m_SLeftValueList, out m_SRightValueList, out m_SIndexValueList);
                            ObjEye.HorizontalEyeMeas = new EyeHorizontalMeasurementsFSK(mode, VMeasLineLevel, m_SLeftValueList, m_SRightValueList, m_SIndexValueList);

                            // Named with the short name and the 1-based index, matching the
                            // capture file suffix.
                            EYETestModule Eyetest = new EYETestModule(tesenum + string.Format("_{0}", index + 1));
                            Eyetest.PlotFSKEyeDiagram(ObjEye, mode);

                            /// fop range validation
                            double val = ObjEye.VerticalEyeMeas.fop;
                            testobj.UpdateTestDesc($"Logged Frequency is {val}kHz, Limits : 127.5kHz ≤ fop ≤ 128.5kHz");
                            // Inclusive bounds: both 127.5 and 128.5 pass.
                            if (val >= 127.5 && val <= 128.5)
                                testobj.UpdateTestResult(TestResult.PASS);
                            else
                                testobj.UpdateTestResult(TestResult.FAIL);

                            /// amplitude range validation
                            double tval = ObjEye.VerticalEyeMeas.EyeAmplitude;
                            testobj.UpdateTestDesc($"Logged (µhi-µlo) is {tval}ns, Limits : 139ns ≤ (μHI-μLO) ≤ 153ns");
                            // Inclusive bounds on the difference between high and low levels in
                            // nanoseconds.
                            if (tval >= 139 && tval <= 153)
                                testobj.UpdateTestResult(TestResult.PASS);
                            else
                                testobj.UpdateTestResult(TestResult.FAIL);

                            /// SNR validation
                            double fval = ObjEye.VerticalEyeMeas.SNR;
                            testobj.UpdateTestDesc($"Logged SNR is {fval} dB, Limits : ≥ 20 dB");
                            // SNR passes at exactly 20 dB and above.
                            if (fval >= 20)
                                testobj.UpdateTestResult(TestResult.PASS);
                            else
                                testobj.UpdateTestResult(TestResult.FAIL);

                            // Timing checks apply only to ACK handshake packets; a configured
                            // response packet admitted at index 0 gets only the frequency,
                            // amplitude and SNR checks.
                            if (idata[index].PacketType == MsgType.MPP_Response_ACK_Handshake_Pattern)
                            {
                                /// jitter range validation
                                double jval = Math.Round(ObjEye.HorizontalEyeMeas.HalfBitPeriod, 2);
                                // In mode 512 the rounded value must lie in 254 to 258, e.g.
                                // 258.004 rounds to 258 and passes; any other mode uses 63 to 65.
                                if (mode == 512)
                                {
                                    testobj.UpdateTestDesc($"Logged µt2-µt1 is {jval} cycles, Limits : 254 cycles ≤ (μt2 - μ1) ≤ 258 cycles");
                                    if (jval >= 254 && jval <= 258)
                                        testobj.UpdateTestResult(TestResult.PASS);
                                    else
                                        testobj.UpdateTestResult(TestResult.FAIL);
                                }
                                else
                                {
                                    testobj.UpdateTestDesc($"Logged µt2-µt1 is {jval} cycles, Limits : 63 cycles ≤ (μt2 - μ1) ≤ 65 cycles");
                                    if (jval >= 63 && jval <= 65)
                                        testobj.UpdateTestResult(TestResult.PASS);
                                    else
                                        testobj.UpdateTestResult(TestResult.FAIL);
                                }

                                // Rounded to five decimals; the description is written before NaN
                                // is replaced, so a NaN shows in the text while the check treats
                                // it as 0 and passes.
                                double sigmat1 = Math.Round(ObjEye.HorizontalEyeMeas.Sigmat1, 5);
                                testobj.UpdateTestDesc($"Logged σt1 is {sigmat1} cycles, Limits : ≤ 2 Cycles");
                                if (double.IsNaN(sigmat1))
                                    sigmat1 = 0;
                                if (sigmat1 <= 2)
                                    testobj.UpdateTestResult(TestResult.PASS);
                                else
                                    testobj.UpdateTestResult(TestResult.FAIL);

                                double sigmat2 = Math.Round(ObjEye.HorizontalEyeMeas.Sigmat2, 5);
                                // Here NaN is replaced before the description is written, so the
                                // text shows 0.
                                if (double.IsNaN(sigmat2))
                                    sigmat2 = 0;
                                testobj.UpdateTestDesc($"Logged σt2 is {sigmat2} cycles, Limits : ≤ 2 Cycles");
                                if (sigmat2 <= 2)
                                    testobj.UpdateTestResult(TestResult.PASS);
                                else
                                    testobj.UpdateTestResult(TestResult.FAIL);

                              
                            }
                            // The packet's final verdict; a PASS on an ACK handshake packet adds
                            // to Npass.
                            if (testobj.TestResult == TestResult.PASS)
                            {
                                if (idata[index].PacketType == MsgType.MPP_Response_ACK_Handshake_Pattern)
                                    npasscnt++;
                                testobj.UpdateTestResult(TestResult.PASS);
                                testobj.UpdateTestDesc($"MPPResponsePass = True");

                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.FAIL);
                                testobj.UpdateTestDesc($"MPPResponsePass = False");
                            }
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.NOT_EXECUTED);
                            testobj.UpdateTestDesc($"Unable to Plot Eye diagram, less number of bits received, Received Count:{ObjEye.BitList.Count}");
                        }

                        // Every allowed packet's result is added, whatever its outcome, and mapped
                        // onto the captured message when one matched its type.
                        _testobj.AddTest(testobj, true);
                        if (matchingdata != null)
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj, matchingdata);
                    }
                }
                // Exactly one ACK handshake packet is required; none or several both fail.
                if (ntotalcount == 1)
                    testobj12.UpdateTestResult(TestResult.PASS);
                else
                    testobj12.UpdateTestResult(TestResult.FAIL);

                testobj12.UpdateTestDesc("Ntotal Count: " + ntotalcount + ", Limit [Ntotal = 1]");
                _testobj.AddTest(testobj12, true);

                // Npass must also be exactly one, so a single passing ACK among several still
                // fails Ntotal.
                if (npasscnt == 1)
                    testobj13.UpdateTestResult(TestResult.PASS);
                else
                    testobj13.UpdateTestResult(TestResult.FAIL);

                testobj13.UpdateTestDesc("Npass Count: " + npasscnt + ", Limit [Npass = 1]");
                _testobj.AddTest(testobj13, true);
            }
            catch (Exception ex)
            {
                // Reports whichever result object was current when the exception occurred, marking
                // it NOT_EXECUTED before logging.
                if (testobj != null)
                {
                    testobj.UpdateTestResult(TestResult.NOT_EXECUTED);
                    testobj.UpdateTestDesc($"Tester failed to evaluate FSK parameters");
                    _testobj.AddTest(testobj, true);
                }
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.UserMode, _testCase.TestId + " --> ValidateFSKParameters()" + ex);
            }
        }

        #endregion
    }
}
