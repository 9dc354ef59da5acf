/*
 * Runs the EPP 3A power-signal test on a DSTX coil and grades two values from the captured
 * traffic: the transmitter operating frequency, and the rectified voltage Vr read on the AC_VOUT_A
 * analog channel. ExecuteTestcase takes the tester through a ping and a state transition, waits
 * for messages and stores them as a QIvalidationhelper. ValidateTest later passes the first stored
 * helper to ValidateSubtest. Each validation method picks one firmware message as its measuring
 * point, adds a frequency sub-result (87–205 kHz) and a voltage sub-result (3–9 V) to the given
 * QITestResult, and records both values in testCase.m_MeasurementObj. ReValidateSubtest can fall
 * back to ValidateUsingDMAData, which derives the frequency from decoded coil-voltage samples
 * instead of a message field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelroTra;
using QiDataResultsModel;
using AppFrameWork; 

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Disconnected_Load_Tests
{
    /// <summary>
    /// ExecuteTestcase and ValidateTest are the overridden entry points, and ExecuteTestcase must
    /// run first because it fills both qIvalidationhelpers and isMultiPingPtx.
    /// </summary>
    public class Test_3a_Power_Signal_Characteristics : TCExecutionAbstract
    {
        /// <summary>
        /// Copied from the tester configuration at the start of ExecuteTestcase. Until then it is
        /// false, and ValidateSubtest uses the highest-voltage selection rather than the
        /// first-in-range one.
        /// </summary>
        private bool isMultiPingPtx = false;
        /// <summary>
        /// Starts the service for this test id. Only when the test is selected does it configure
        /// the DSTX session, run the two user steps, wait for messages and store them for
        /// ValidateTest. It returns false on every path. If something throws before the helper is
        /// added, no helper is stored and any error is only logged.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool blnResult = false;

            try
            {
                // Read before any capture step so the flag is already set when ValidateSubtest
                // runs later.
                isMultiPingPtx = AppController.projectConfiguration.TesterConfigurationModel.isPtxSupportsMultiPings;
                // Started with the test id and paired with Stop_Service below, which uses the same
                // id.
                ObjComm.Start_Service(testCase.TestId.ToString());

                if (testCase.TestResultObject.m_IsSelected)
                {
                    string strPopUp3 = "Monitor Picoscope application for Rectified Voltage and Operating Frequency excatly after 40ms of BSUT Digital Ping.," + Environment.NewLine +
                                       "Update Measured values.";
                    string strTiID = ("Update Measured Rectified Voltage values ");
                    double dRefVolt = 0.0;
                    double doperFreq = 0.0;
                    double dRVAfterNego = -1.0;
                    if (testCase.TestResultObject.m_IsSelected)
                    {
                        // Sets up the capture for the DSTX coil and the EPP 3A output-power
                        // section; the remaining arguments are literal values passed as they
                        // stand.
                        ObjComm.StartTestCase_V_1_3(1, AppFrameWork.CoilType.DSTX,
                           AppFrameWork.SectionID.EPP_3A_Output_Power, false, true, null, false, -1.0, true, 0, false, false, -1);

                        // The order matters: the BSUT-initiated ping mode step comes before the
                        // tester state-transition step.
                        ObjComm.Pol_UserInteractions(TestAction.BSUT_Initiated_PingMode, CoilType.DSTX, true, true, false);
                        ObjComm.Pol_UserInteractions(TestAction.TST_StatesTransition, CoilType.DSTX, true, true, false);
                        // Waits for valid messages using the status condition from AddStatusMsgs,
                        // which tracks the MeasureFopMsg the frequency check depends on.
                        ObjComm.waitforvalidMsgs(10, 60, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                        // Stores the collected messages with the subtest enum and the coil.
                        // ValidateTest reads only element 0 of this list.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), testCase.TestResultObject.m_SubtestEnum, AppFrameWork.CoilType.DSTX));
                    }
                }
                // Runs whether or not the test was selected.
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            catch (Exception ex)
            {
                // The exception is written to the verbose debug log, prefixed with the test id,
                // and the method still returns false.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.VERBOSE, testCase.TestId.ToString() + ex);
            }
            return blnResult;
        }

        /// <summary>
        /// Grades from the first stored helper only. ValidateSubtest adds the frequency and voltage
        /// sub-results, and the overall result is then set from the result object's TestResult.
        /// Returns false on every path; the outcome is kept in TestResultObject.
        /// </summary>
        public override bool ValidateTest()
        {
            bool blnResult = false;
            if (qIvalidationhelpers.Count > 0)
            {
                QITestResult tempTestResult = testCase.TestResultObject;
                // Uses the coil type stored in the helper, which ExecuteTestcase sets to DSTX.
                ValidateSubtest(tempTestResult, qIvalidationhelpers[0], qIvalidationhelpers[0].coilType_TPR);
                testCase.TestResultObject.UpdateTestResult(tempTestResult.TestResult);
            }
            else
            {
                // No helper means the capture never stored its messages, so the test is marked
                // NotTested with a re-run hint rather than failed.
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return blnResult;
        }

        /// <summary>
        /// Alternative grading pass, not called within this class. It measures at IfoRequestMsg
        /// messages, or at MeasureFopMsg messages when there are none. If the frequency passes but
        /// the voltage does not, it clears its results and grades again from raw samples through
        /// ValidateUsingDMAData. Returns false on every path.
        /// </summary>
        public bool ReValidateSubtest(QITestResult qITestResult, QIvalidationhelper QIpacketcollector, CoilType coilType, double dRefVolt = -1.0, double doperFreq = -1.0)
        {
            bool blnSubTestResult = false;
            try
            {                
                // Sub-result 1 carries the frequency verdict and sub-result 2 the voltage verdict;
                // both are created up front so that every exit path can add them.
                QITestResult qIFrequencyResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Measure F(op) of AC signal ", 1);
                QITestResult qIVoltageResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Measure V(r) of DC signal #" + coilType.ToString(), 2);

                List<QIMsg> QIMsgs = QIpacketcollector.qIMsgs;
                List<AssersionMsg> FwMsgs = QIpacketcollector.FWassersionMsgs;

                // The first D2P digital ping is the anchor; without it neither measurement is
                // attempted.
                QIMsg startmsg = ObjComm.objhelper.GetQImessage(QIMsgs, true, MsgType.DigitalPingMsg_MsgNumber, (MsgCategory)MsgDirection.D2P, 0, 0);
                if (startmsg != null)
                {
                    double foperate = -1.0;
                    AssersionMsg foppck = null;
                    double mtime = -1.0;
                    // This message, searched from the ping's index, is only a fallback: the
                    // selection loop below replaces it with the highest-voltage candidate whenever
                    // one is chosen.
                    foppck = ObjComm.objhelper.GetFrequencymsg(FwMsgs, startmsg.iMsgInd, out mtime, MsgType.IfoRequestMsg_MsgNumber);
                   
                    // IfoRequestMsg messages are tried first. The else branch switches to
                    // MeasureFopMsg messages only when there are no IfoRequestMsg messages at all.
                    List<AssersionMsg> measVrmsgs = FwMsgs.FindAll(x => x.msgType == MsgType.IfoRequestMsg_MsgNumber);
                    
                    List<Tuple<double, double, AssersionMsg>>lstvrasgmsgs = new List<Tuple<double, double, AssersionMsg>>();
                    if (measVrmsgs.Count > 0)
                    {
                        for (int i = 0; i < measVrmsgs.Count; i++)
                        {
                            if (measVrmsgs[i].msgType == MsgType.IfoRequestMsg_MsgNumber)
                            {
                                // Each candidate is paired with the mean AC_VOUT_A value over a
                                // 0.0001 window at its start time, along with that start time and
                                // the message itself.
                                double meansVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AnalogChannel.AC_VOUT_A,  measVrmsgs[i].dStartTime, 0.0001);
                                lstvrasgmsgs.Add(new Tuple<double, double, AssersionMsg>(meansVoltage, measVrmsgs[i].dStartTime, measVrmsgs[i]));
                            }
                        }
                    }
                    else
                    {
                        measVrmsgs = FwMsgs.FindAll(x => x.msgType == MsgType.MeasureFopMsg_MsgNumber);
                        for (int i = 0; i < measVrmsgs.Count; i++)
                        {
                            if (measVrmsgs[i].msgType == MsgType.MeasureFopMsg_MsgNumber)
                            {
                                double meansVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AnalogChannel.AC_VOUT_A,  measVrmsgs[i].dStartTime, 0.0001);
                                lstvrasgmsgs.Add(new Tuple<double, double, AssersionMsg>(meansVoltage, measVrmsgs[i].dStartTime, measVrmsgs[i]));
                            }
                        }
                    }

                    Tuple<double, double, AssersionMsg> MeasureVPckt = null;
                    if (lstvrasgmsgs.Count > 0)
                    {
                        // Starting from 0.0 with a strict greater-than test keeps the first of
                        // equal maxima and skips any candidate whose mean is 0 or below. Example:
                        // means 2.5, 7.1 and 6.0 select the 7.1 message, which also becomes
                        // foppck.
                        double vrValue = 0.0;                        
                        for (int i = 0; i < lstvrasgmsgs.Count; i++)
                        {
                            if (lstvrasgmsgs[i].Item1 > vrValue)
                            {
                                MeasureVPckt = lstvrasgmsgs[i];
                                vrValue = lstvrasgmsgs[i].Item1;
                                foppck = lstvrasgmsgs[i].Item3;
                            }
                        }
                        
                    }
                    // When no candidate was chosen, the voltage is taken at the start of the
                    // fallback frequency message instead.
                    if(MeasureVPckt == null && foppck != null)
                    {
                        double VrOprFreq = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AnalogChannel.AC_VOUT_A, foppck.dStartTime, 0.0001);
                        MeasureVPckt = new Tuple<double, double, AssersionMsg>(VrOprFreq, foppck.dStartTime, foppck);
                       
                    }
                    // With no measuring message at all, only the frequency result is added, as
                    // NotTested, and the voltage result is never added.
                    if (foppck == null)
                    {
                        qIFrequencyResult.UpdateTestResult(TestResult.NotTested);
                        qIFrequencyResult.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required");
                        qITestResult.AddTest(qIFrequencyResult);
                        return blnSubTestResult;
                    }
                    // The frequency comes from the chosen message's own F_operatingFreq_kHz field,
                    // where -1.0 means no measurement was made.
                    foperate = foppck.F_operatingFreq_kHz;                                       
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qIFrequencyResult, foppck.GlobalPktIndex, foppck.dStartTime, foppck.dStartTime);
                    // The limits are inclusive: 87 and 205 pass, while 86.9 and 205.1 fail.
                    if (foperate == -1.0)
                    {
                        qIFrequencyResult.UpdateTestResult(TestResult.NotTested);
                        qIFrequencyResult.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required");
                        qITestResult.AddTest(qIFrequencyResult);
                        return blnSubTestResult;
                    }
                    else if (foperate >= 87 && foperate <= 205)
                        qIFrequencyResult.UpdateTestResult(TestResult.PASS);
                    else
                        qIFrequencyResult.UpdateTestResult(TestResult.FAIL);
                    // The ###.## format drops trailing zeros, so 150 prints as 150 and 150.456 as
                    // 150.46.
                    qIFrequencyResult.UpdateTestDesc("Transmitter Operating Frequency is : " + foperate.ToString("###.##") + "kHz, Limit[ 87 kHz ~ 205 kHz]. " +
                                                        "Measured at " + StaticHelpers.FormatTime(foppck.dStartTime, Units.MilliSec));

                    // Recorded as a kilohertz value, stamped with the measuring message's start
                    // time.
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.
                                UpdateMeasurementObj(MeasurementType_C3_TPR.OperatingFrequency,
                                                    foppck?.dStartTime.ToString(),
                                                    foperate,
                                                    Measurement_Unit.Hertz, 
                                                    Measurement_Unit_Prefix.Kilo));

                    qITestResult.AddTest(qIFrequencyResult);

                    if (MeasureVPckt != null)
                    {
                        double fop = -1.0;
                        fop = MeasureVPckt.Item1;
                        // Vr is graded inclusively: 3.0 and 9.0 pass, and 9.01 fails. The value is
                        // formatted with a millivolt unit and 3 digits.
                        if (fop < 3 | fop > 9)
                        {
                            qIVoltageResult.UpdateTestResult(TestResult.FAIL);
                            qIVoltageResult.UpdateTestDesc($"TPR Could not regulate Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " +
                                                    StaticHelpers.FormatVolt(fop, Units.MilliVolt, 3) + "Measured at " +
                                                    StaticHelpers.FormatTime(foppck.dStartTime, Units.MilliSec));
                        }
                        else
                        {
                            qIVoltageResult.UpdateTestResult(TestResult.PASS);
                            qIVoltageResult.UpdateTestDesc($"TPR regulated Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " +
                                                         StaticHelpers.FormatVolt(fop, Units.MilliVolt, 3) + "Measured at " +
                                                         StaticHelpers.FormatTime(foppck.dStartTime, Units.MilliSec));
                        }
                        // The voltage result is tied to the same packet index and start time as
                        // the frequency result.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qIVoltageResult, foppck.GlobalPktIndex, foppck.dStartTime, foppck.dStartTime);

                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.
                                      UpdateMeasurementObj(MeasurementType_C3_TPR.rectified_voltage,
                                      foppck?.dStartTime.ToString(),
                                      fop,
                                      Measurement_Unit.Volt,
                                      Measurement_Unit_Prefix.Milli));
                    }
                    // The voltage result is added even when MeasureVPckt is null, in whatever
                    // state its constructor left it.
                    qITestResult.AddTest(qIVoltageResult);
                }
                else
                {
                    // Without a ping, only the frequency result is added. Because it is NotTested,
                    // the DMA fallback below does not run.
                    qIFrequencyResult.UpdateTestResult(TestResult.NotTested);
                    qIFrequencyResult.UpdateTestDesc("BSUT could not initiated Digital Ping, verify capture and re-run if required.");
                    qITestResult.AddTest(qIFrequencyResult);
                }
                // A passing frequency with a voltage that did not pass triggers the fallback:
                // every sub-result added so far is cleared, and ValidateUsingDMAData grades both
                // values again. The early returns above never reach this check.
                if (qIFrequencyResult.TestResult == TestResult.PASS && qIVoltageResult.TestResult != TestResult.PASS)
                {
                    qITestResult.ResetTestResults();
                    ValidateUsingDMAData(qITestResult, QIpacketcollector, coilType, dRefVolt, doperFreq);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.VERBOSE, testCase.TestId.ToString() + coilType.ToString() + ex);
            }
            return blnSubTestResult;
        }

        /// <summary>
        /// Measures the frequency from raw coil-voltage samples instead of message fields. For each
        /// DigitalPing, IfoRequest, PingPwrTraGnt sequence, it captures the samples between the
        /// first message's stop and the last message's start and derives a frequency keyed by the
        /// sequence's second message. The key with the highest mean AC_VOUT_A is then graded
        /// against the same limits as the message-based passes.
        /// </summary>
        private void ValidateUsingDMAData(QITestResult qITestResult, QIvalidationhelper QIpacketcollector, CoilType coilType, double dRefVolt = -1.0, double doperFreq = -1.0)
        {
            bool blnSubTestResult = false;

            QITestResult qIFrequencyResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Measure F(op) of AC signal ", 1);
            QITestResult qIVoltageResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Measure V(r) of DC signal #" + coilType.ToString(), 2);

            try
            {
                DataStreamService objDataService = DataStreamService.getDatastreamerServiceObj(false);

                double foperate = -1.0;
                double mVolt = -1.0;
                AssersionMsg foppck = null;
                QISignalLane qISignalLaneoperFreq = new QISignalLane();
                Dictionary<iMsg, double> lstofOprf = new Dictionary<iMsg, double>();

                // Each inner list is one sequence matching this type order. Its first and last
                // entries bound the capture, and entry 1 becomes the dictionary key.
                List<List<iMsg>> lstselectedmsgs = ObjComm.objhelper.GetListOfImsgSequencefromList(QIpacketcollector, new List<MsgType> { AppFrameWork.MsgType.DigitalPingMsg_MsgNumber,
                    AppFrameWork.MsgType.IfoRequestMsg_MsgNumber, MsgType.PingPwrTraGntMsg_MsgNumber });

                foreach (List<iMsg> SelMsgs in lstselectedmsgs)
                {
                    FSKEyeData capture = new FSKEyeData();
                    // The window runs from the end of the first message to the start of the last,
                    // which is the gap between them.
                    objDataService.FormatFSKEyeData(SelMsgs.First().dStopTime, SelMsgs.Last().dStartTime, out capture);
                    if (capture != null)
                    {
                        // The coil-voltage samples are cast to ushort and decoded as 12-bit ADC
                        // values, with 0 as the first argument.
                        List<double> Lane3VCoilData = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(0, capture.CoilVoltage.ConvertAll<ushort>(x => (ushort)x));
                        // ReadSignal is called before the signal fields are assigned below, so
                        // those assignments are the values in effect afterwards.
                        qISignalLaneoperFreq.ReadSignal();
                        if (Lane3VCoilData.Count > 0)
                        {
                            qISignalLaneoperFreq.m_Signal.DataChunkBuffer = Lane3VCoilData.ToArray();
                            qISignalLaneoperFreq.m_Signal.MaxValue = Lane3VCoilData.Max();
                            qISignalLaneoperFreq.m_Signal.MinValue = Lane3VCoilData.Min();
                            qISignalLaneoperFreq.m_Signal.RecordLength = Lane3VCoilData.Count();
                            qISignalLaneoperFreq.m_Signal.SampleRate = 2.4E-07;
                            qISignalLaneoperFreq.m_Signal.ChunkEndIndex = Lane3VCoilData.Count();
                            qISignalLaneoperFreq.m_Signal.ChunkStartIndex = 0;
                            // Edge crossings are found over the whole buffer between its own
                            // maximum and minimum. The chunk indices are set again afterwards so
                            // that GetTimePeriods also covers the full buffer.
                            qISignalLaneoperFreq.UpdateEdgeCrossings(qISignalLaneoperFreq.m_Signal.MaxValue, qISignalLaneoperFreq.m_Signal.MinValue, 0, qISignalLaneoperFreq.m_Signal.DataChunkBuffer.Length);
                            qISignalLaneoperFreq.m_Signal.ChunkStartIndex = 0;
                            qISignalLaneoperFreq.m_Signal.ChunkEndIndex = Lane3VCoilData.Count();
                            List<PowerCycleTimeperiod> timePeriods = qISignalLaneoperFreq.GetTimePeriods();

                            // The frequency is 1,000,000 divided by the value GetoperatingFreq
                            // returns. For example, a return of 8000 gives 125, which the limits
                            // below treat as kHz.
                            foperate = 1000000.0 / (qISignalLaneoperFreq.GetoperatingFreq(timePeriods));
                            // Dictionary.Add throws if a message appears as the key of two
                            // sequences, and control then goes to the catch block.
                            lstofOprf.Add(SelMsgs[1], foperate);
                        }
                    }
                    else
                    {
                        // A null capture adds a NotTested frequency result for that sequence. This
                        // can happen once per failing sequence, and later sequences are still
                        // tried.
                        qIFrequencyResult.UpdateTestResult(TestResult.NotTested);
                        qIFrequencyResult.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required");
                        qITestResult.AddTest(qIFrequencyResult);
                    }

                }
                if (lstofOprf.Count > 0)
                {
                    iMsg iMsg = null;
                    // Starting from 0 with a strict comparison picks the first key with the
                    // highest mean voltage above 0. Example: means 4.2 and 6.8 select the second
                    // key.
                    double temp = 0;
                    foreach (KeyValuePair<iMsg, double> Item in lstofOprf)
                    {

                        mVolt = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AnalogChannel.AC_VOUT_A, (double)Item.Key.dStartTime, 0.0001);
                        if (mVolt > temp)
                        {
                            temp = mVolt;
                            iMsg = Item.Key;
                        }
                    }
                    bool blnResult = true;

                    // Inclusive 87–205 limit, the same as in the message-based passes.
                    if (lstofOprf[iMsg] >= 87 & lstofOprf[iMsg] <= 205)
                        qIFrequencyResult.UpdateTestResult(TestResult.PASS);
                    else
                        qIFrequencyResult.UpdateTestResult(TestResult.FAIL);
                    qIFrequencyResult.UpdateTestDesc("Transmitter Operating Frequency is : " + lstofOprf[iMsg].ToString("###.##") + "kHz, Limit[ 87 kHz ~ 205 kHz]. " +
                                                        "Measured at " + StaticHelpers.FormatTime(iMsg.dStartTime, Units.MilliSec));

                    qITestResult.AddTest(qIFrequencyResult);

                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.
                                UpdateMeasurementObj(MeasurementType_C3_TPR.OperatingFrequency,
                                                    iMsg?.dStartTime.ToString(),
                                                    lstofOprf[iMsg],
                                                    Measurement_Unit.Hertz, Measurement_Unit_Prefix.Kilo));

                    // Uses the same channel, start time and window as the selection loop above.
                    double fop = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AnalogChannel.AC_VOUT_A, (double)iMsg.dStartTime, 0.0001);
                    if (fop < 3 || fop > 9)
                    {
                        qIVoltageResult.UpdateTestResult(TestResult.FAIL);
                        qIVoltageResult.UpdateTestDesc($"TPR Could not regulate Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " +
                                                StaticHelpers.FormatVolt(fop, Units.MilliVolt, 3) + " Measured at " +
                                                StaticHelpers.FormatTime(iMsg.dStartTime, Units.MilliSec));
                    }
                    else
                    {
                        qIVoltageResult.UpdateTestResult(TestResult.PASS);
                        qIVoltageResult.UpdateTestDesc($"TPR regulated Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " +
                                                     StaticHelpers.FormatVolt(fop, Units.MilliVolt, 3) + " Measured at " +
                                                     StaticHelpers.FormatTime(iMsg.dStartTime, Units.MilliSec));
                    }

                    // In this path, the voltage result is added only when at least one frequency
                    // was measured.
                    qITestResult.AddTest(qIVoltageResult);
                }
                else
                {
                    // With no sequence measured, this result is set and added to qITestResult.
                    qIFrequencyResult.UpdateTestResult(TestResult.NotTested);
                    qIFrequencyResult.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required");
                    qITestResult.AddTest(qIFrequencyResult);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged with the test id and coil type; results added before the
                // failure stay in qITestResult.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.VERBOSE, testCase.TestId.ToString() + coilType.ToString() + " _ " + ex);
            }
        }

        /// <summary>
        /// Main grading pass, used by ValidateTest. It measures at MeasureRectVoltageMsg messages
        /// and picks either the first in-range one (multi-ping tester) or the highest-voltage one.
        /// Frequency and Vr are then both read at that same message. Unlike ReValidateSubtest, it
        /// has no raw-sample fallback. Returns false on every path.
        /// </summary>
        public bool ValidateSubtest(QITestResult qITestResult, QIvalidationhelper QIpacketcollector, CoilType coilType, double dRefVolt = -1.0, double doperFreq = -1.0)
        {
            bool blnSubTestResult = false;

            QITestResult qIFrequencyResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Measure F(op) of AC signal ", 1);
            QITestResult qIVoltageResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Measure V(r) of DC signal #" + coilType.ToString(), 2);

            try
            {
                List<QIMsg> QIMsgs = QIpacketcollector.qIMsgs;
                List<AssersionMsg> FwMsgs = QIpacketcollector.FWassersionMsgs;

                QIMsg startmsg = ObjComm.objhelper.GetQImessage(QIMsgs, true, MsgType.DigitalPingMsg_MsgNumber, (MsgCategory)MsgDirection.D2P, 0, 0);
                if (startmsg != null)
                {
                    double foperate = -1.0;
                    AssersionMsg foppck = null;
                    double mtime = -1.0;
                    // Fallback measuring message: the MeasureFopMsg found from the ping's index.
                    // It is used only when no voltage candidate is chosen below.
                    foppck = ObjComm.objhelper.GetFrequencymsg(FwMsgs, startmsg.iMsgInd, out mtime, MsgType.MeasureFopMsg_MsgNumber);

                    List<AssersionMsg> measVrmsgs = FwMsgs.FindAll(x => x.msgType == MsgType.MeasureFopMsg_MsgNumber);
                    
                    List<Tuple<double, double, AssersionMsg>> lstvrasgmsgs = new List<Tuple<double, double, AssersionMsg>>();
                        // The candidates are the MeasureRectVoltageMsg messages, each paired with
                        // its mean AC_VOUT_A value over a 0.0001 window at its start time.
                        measVrmsgs = FwMsgs.FindAll(x => x.msgType == MsgType.MeasureRectVoltageMsg_MsgNumber);
                        for (int i = 0; i < measVrmsgs.Count; i++)
                        {
                            if (measVrmsgs[i].msgType == MsgType.MeasureRectVoltageMsg_MsgNumber)
                            {
                                double meansVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AnalogChannel.AC_VOUT_A, measVrmsgs[i].dStartTime, 0.0001);
                                lstvrasgmsgs.Add(new Tuple<double, double, AssersionMsg>(meansVoltage, measVrmsgs[i].dStartTime, measVrmsgs[i]));
                            }
                        }

                    Tuple<double, double, AssersionMsg> MeasureVPckt = null;
                    if (lstvrasgmsgs.Count > 0)
                    {
                        double vrValue = 0.0;
                        for (int i = 0; i < lstvrasgmsgs.Count; i++)
                        {
                            // Multi-ping mode walks the candidates in order and keeps overwriting
                            // the selection, so if none qualifies, the last candidate stays
                            // selected. Example: means 1.2, 5.0 and 8.5 select 5.0 here, whereas
                            // the highest-value rule would select 8.5. Means 1.2 and 2.0 leave 2.0
                            // selected, which then fails the voltage limit.
                            if(isMultiPingPtx)
                            {
                                MeasureVPckt = lstvrasgmsgs[i];
                                // Because the range test below is strict, a mean of exactly 3.0 or
                                // 9.0 does not stop the scan, even though the grading later would
                                // pass it.
                                vrValue = lstvrasgmsgs[i].Item1;
                                foppck = lstvrasgmsgs[i].Item3;
                                if (vrValue > 3 && vrValue < 9) // directly breaking the for as, we need the first qualify 3~9V for Multi ping models
                                    break;
                            }
                            else if (lstvrasgmsgs[i].Item1 > vrValue)
                            {
                                // Otherwise the highest mean above 0.0 is kept, with the first
                                // candidate winning a tie.
                                MeasureVPckt = lstvrasgmsgs[i];
                                vrValue = lstvrasgmsgs[i].Item1;
                                foppck = lstvrasgmsgs[i].Item3;
                            }
                           
                        }

                    }
                    // With no candidate chosen, Vr is averaged at the start of the fallback
                    // MeasureFopMsg.
                    if (MeasureVPckt == null && foppck != null)
                    {
                        double VrOprFreq = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AnalogChannel.AC_VOUT_A, foppck.dStartTime, 0.0001);
                        MeasureVPckt = new Tuple<double, double, AssersionMsg>(VrOprFreq, foppck.dStartTime, foppck);

                    }
                    if (foppck == null)
                    {
                        qIFrequencyResult.UpdateTestResult(TestResult.NotTested);
                        qIFrequencyResult.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required");
                        qITestResult.AddTest(qIFrequencyResult);
                        return blnSubTestResult;
                    }
                    // When a voltage candidate was chosen, the frequency is read from that message
                    // rather than from the MeasureFopMsg found earlier.
                    foperate = foppck.F_operatingFreq_kHz;
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qIFrequencyResult, foppck.GlobalPktIndex, foppck.dStartTime, foppck.dStartTime);
                    if (foperate == -1.0)
                    {
                        qIFrequencyResult.UpdateTestResult(TestResult.NotTested);
                        qIFrequencyResult.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required");
                        qITestResult.AddTest(qIFrequencyResult);
                        return blnSubTestResult;
                    }
                    else if (foperate >= 87 && foperate <= 205)
                        qIFrequencyResult.UpdateTestResult(TestResult.PASS);
                    else
                        qIFrequencyResult.UpdateTestResult(TestResult.FAIL);
                    qIFrequencyResult.UpdateTestDesc("Transmitter Operating Frequency is : " + foperate.ToString("###.##") + "kHz, Limit[ 87 kHz ~ 205 kHz]. " +
                                                        "Measured at " + StaticHelpers.FormatTime(foppck.dStartTime, Units.MilliSec));


                    // The index and timing are mapped a second time, now with the stop time as the
                    // end, after the start-to-start mapping above.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qIFrequencyResult, foppck.GlobalPktIndex, foppck.dStartTime, foppck.dStopTime);

                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.
                                UpdateMeasurementObj(MeasurementType_C3_TPR.OperatingFrequency,
                                                    foppck?.dStartTime.ToString(),
                                                    foperate,
                                                    Measurement_Unit.Hertz, Measurement_Unit_Prefix.Kilo));

                    qITestResult.AddTest(qIFrequencyResult);

                    if (MeasureVPckt != null)
                    {
                        double fop = -1.0;
                        fop = MeasureVPckt.Item1;
                        if (fop < 3 || fop > 9)
                        {
                            qIVoltageResult.UpdateTestResult(TestResult.FAIL);
                            qIVoltageResult.UpdateTestDesc($"TPR Could not regulate Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " +
                                                    StaticHelpers.FormatVolt(fop, Units.MilliVolt, 3) + "Measured at " +
                                                    StaticHelpers.FormatTime(foppck.dStartTime, Units.MilliSec));
                        }
                        else
                        {
                            qIVoltageResult.UpdateTestResult(TestResult.PASS);
                            qIVoltageResult.UpdateTestDesc($"TPR regulated Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " +
                                                         StaticHelpers.FormatVolt(fop, Units.MilliVolt, 3) + "Measured at " +
                                                         StaticHelpers.FormatTime(foppck.dStartTime, Units.MilliSec));
                        }
                        // The voltage result's timing is mapped start-to-start, unlike the
                        // frequency's second mapping.
                        ModuleHelperTPR. 
                            Map_TestResult_Index_Timing(qIVoltageResult, foppck.GlobalPktIndex, foppck.dStartTime, foppck.dStartTime);

                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.
                                      UpdateMeasurementObj(MeasurementType_C3_TPR.rectified_voltage,
                                      foppck?.dStartTime.ToString(),
                                      fop,
                                      Measurement_Unit.Volt,
                                      Measurement_Unit_Prefix.Milli));
                    }
                    // The voltage result is added even when MeasureVPckt is null, in its initial
                    // state.
                    qITestResult.AddTest(qIVoltageResult);
                }
                else
                {
                    // Without a ping, only a NotTested frequency result is added, and no
                    // measurement is recorded.
                    qIFrequencyResult.UpdateTestResult(TestResult.NotTested);
                    qIFrequencyResult.UpdateTestDesc("BSUT could not initiated Digital Ping, verify capture and re-run if required.");
                    qITestResult.AddTest(qIFrequencyResult);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.VERBOSE, testCase.TestId.ToString() + coilType.ToString() + " _ " + ex);
            }

            return blnSubTestResult;
        }
        /// <summary>
        /// Finds the first DigitalPing directly followed by a PingPwrTraGnt where the span from
        /// ping start to grant stop is at least 0.042 in the units of the message times. It then
        /// averages AC_VOUT_A over a 1e-3 window at 0.040 after the ping ends. Returns -1.0 with a
        /// time of 0.0 when no pair qualifies. Example: a ping from 1.000 to 1.010 and a grant
        /// ending at 1.050 give a span of 0.050, so the voltage is read at 1.050.
        /// </summary>
        private double dValidateRectifiedVoltage(List<QIMsg> qIMsgs, out double dmeasuredTime)
        {
            double dmeanVolt = -1.0;
            dmeasuredTime = 0.0;
            // Stopping one short of the end keeps qIMsgs[i + 1] in range; an empty or
            // single-message list returns -1.0.
            for (int i = 0; i < qIMsgs.Count - 1; i++)
            {
                if (qIMsgs[i].msgType == MsgType.DigitalPingMsg_MsgNumber)
                {
                    if (i + 1 < qIMsgs.Count)
                    {
                        if (qIMsgs[i + 1].msgType == MsgType.PingPwrTraGntMsg_MsgNumber)
                        {
                            double durBtwn = qIMsgs[i + 1].dStopTime - qIMsgs[i].dStartTime;

                            if (durBtwn >= 42.0 / 1000.0)
                            {
                                dmeanVolt =
                                    FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AnalogChannel.AC_VOUT_A, qIMsgs[i].dStopTime + (double)40.0 / 1000.0, 1e-3);
                                dmeasuredTime = qIMsgs[i].dStopTime + (double)40.0 / 1000.0;
                                break;
                            }
                        }
                    }
                }
            }
            return dmeanVolt;
        }

        /// <summary>
        /// Builds the condition that waitforvalidMsgs watches: one element expecting a
        /// MeasureFopMsg, with one text for when it has arrived and one for while it has not.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        { 
           List<StatusMessageElement> elements = new List<StatusMessageElement>
            {
                new StatusMessageElement(MsgType.MeasureFopMsg_MsgNumber, true, 1)
                {
                    strReceivedExpData = "Tester measured Operating Frequency.",
                    strNotreceivedExpData = "Tester yet to measure Operating Frequency, please adjust the coil !"
                }
            };
            return new StatusMessage(elements, 1);
        }

    }
}
