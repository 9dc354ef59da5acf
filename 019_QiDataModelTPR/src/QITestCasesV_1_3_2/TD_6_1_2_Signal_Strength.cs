/*
 * Runs and scores a compliance test of a receiver during ping: the timing around the Signal
 * Strength packet, the operating frequency and the rectified voltage. ExecuteTestcase starts the
 * tester service and drives the tester through ping and identification/configuration. It waits on
 * the status messages built by AddStatusMsgs, then stores the captured messages as a
 * QIvalidationhelper in the shared qIvalidationhelpers list. ValidateTest() takes the first entry
 * of that list and hands it to the overload, which finds the phases, measures the values and adds
 * up to four sub-results to the test result object. ExecuteTestcase must run before ValidateTest,
 * or the list is empty and the result becomes INCOMPLETE.
 */
using AppFrameWork;
using TelroTra;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    public class TD_6_1_2_Signal_Strength : iTestCase
    {
        #region Members
        /// <summary>
        /// Tester communication object, fetched once in the constructor; it carries the helper used
        /// to locate phases and packets and the shared measurement list.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Test case details with the result object that both validation methods write into; it
        /// must be assigned through testCase before ExecuteTestcase or ValidateTest runs.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Captured message sets filled by ExecuteTestcase; ValidateTest reads only index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion
        #region Properties
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        #endregion

        #region Constructor
        public TD_6_1_2_Signal_Strength()
        {
            // The communication object is created here, so a new instance is usable without
            // setting ObjComm.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Starts empty so ValidateTest() can tell that no capture happened.
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion
        #region Methods
        /// <summary>
        /// Test case related Configuration
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            // Nothing assigns this, so the method returns false on every path, including after a
            // successful capture.
            bool bRetVal = false;

            try
            {

                CoilType cointype = CoilType.WPC;
                #region Initialize Communication Services
                // The service is started and stopped under the test id as its key; if an exception
                // occurs before the Stop_Service call, the catch block only logs it and the
                // service is not stopped here.
                ObjComm.Start_Service(testCase.TestId.ToString());
                #endregion
                #region Execute
                if (testCase.TestResultObject.m_IsSelected)
                {

                    string instruction = "Monitor Picoscope application for Rectified Voltage and Operating Frequency exactly after 10ms of Signal Strength Packet.," + Environment.NewLine + "Update Measured values.";
                    string prompt = "Update Measured Rectified Voltage values ";

                    double dActualRect_Volt = 0;
                    double dActualOp_Freq = 0;
                    double dExpectedT_ext = 0;


                    if (testCase.TestResultObject.m_IsSelected)
                    {
                        // Configures the tester for this case with the Disconnected_Load section
                        // and the selected coil type before any ping is issued.
                        ObjComm.StartTestCase_V_1_3(2, cointype, SectionID.Disconnected_Load, false, true, null, false, -1, true, 0, false, false, -1);
                        // Ping is started before identification/configuration, so the capture
                        // holds the Signal Strength packet that the validation measures after.
                        ObjComm.Pol_UserInteractions(TestAction.WBC10StartPing, cointype, true, true, false);
                        ObjComm.Pol_UserInteractions(TestAction.WBC10StartIdentificationConfigurationV1_3, cointype, true, true, false);

                        // Blocks until the expected messages listed by AddStatusMsgs arrive or the
                        // wait ends, counting from the current firmware message update count.
                        ObjComm.waitforvalidMsgs(10, 60, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // Takes a snapshot of the messages received so far; this is the only place
                        // the validation list gets an entry, so ValidateTest depends on this line
                        // being reached.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.NONE, cointype));
                    }
                    else
                    {
                        testObj.TestResultObject.TestList[1].UpdateTestResult(TestResult.NA);
                        testObj.TestResultObject.TestList[1].UpdateTestDesc("Test case is Applicable to All Power Profile BSUT's.");
                    }

                }
                #endregion
                ObjComm.Stop_Service(testCase.TestId.ToString());

            }
            catch (Exception ex)
            {

                // Exceptions are only logged with the test id, so a failed capture shows up later
                // as an empty validation list.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId.ToString() + " -> " + $"ExecuteTestcase(){ex}");
            }
            return bRetVal;
        }
        /// <summary>
        /// Decode Message Info & Process results into TearDown Test Results Object
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool bRetVal = false;
            #region Update Test Case
            // With no captured messages, the overload is skipped and the result is set from the
            // else branch.
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first captured set is validated, even if the method has been run more
                // than once and the list has more entries.
                bRetVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the result object's own current TestResult back through UpdateTestResult
                // after the sub-results have been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An NA result is kept, so a case marked not applicable is not changed to
                // INCOMPLETE.
                if (!(testCase.TestResultObject.TestResult == TestResult.NA))
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }

            #endregion
            return bRetVal;
        }

        /// <summary>
        /// Finds the ping phase and the ReceivePower phase before it, then checks timing, operating
        /// frequency, rectified voltage and the delay of the frequency packet. Each check is added
        /// to qITest as a numbered sub-result. It returns false early with an INCOMPLETE sub-result
        /// when a phase or the frequency cannot be found. The two optional parameters are not read.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper, double dOpepFeq = -1, double dRectVolt = -1)
        {
            bool returnvalue = false;
            try
            {


                // The numbers 1 to 4 give the order of the sub-results; the timing result also
                // collects the identification/configuration check below.
                QITestResult t_SS_Timing = new QITestResult("TD 6_1_2 : Verify T_start ", 1);
                QITestResult measureActualF_opping = new QITestResult("TD 6_1_2 : Measure F(op) of AC signal ", 2);
                QITestResult measureActualVrping = new QITestResult("TD 6_1_2 : Measure V(r) of DC signal ", 3);
                QITestResult measureFreqpacketping = new QITestResult("TD 6_1_2 : Measurement of Frequency packet", 4);

                #region Validate Test Results

                #region Actual F(op) , Actual V(r) , Freq Packet, Qest Packet,Timing
                QIMsg q_SS = null;
                QIMsg q_RP = null;
                QIPhaseControl qIPhaseControl_RP;
                // Looks up a Ping_Phase in the captured phases; its index then anchors the search
                // for the earlier ReceivePower phase.
                QIPhaseControl qIPhaseControl_SS = m_ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Ping_Phase, 0, 2, MsgType.NA);
                if (qIPhaseControl_SS != null)
                {
                    qIPhaseControl_RP = m_ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.ReceivePower, qIPhaseControl_SS.index);
                    if (qIPhaseControl_RP != null)
                    {
                        // The Signal Strength packet is taken from the ReceivePower phase and the
                        // Identification packet from the ping phase; both are used by the timing
                        // check, and q_SS is also used by the frequency lookup.
                        q_SS = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl_RP, MsgType.Signal_Strength);
                        q_RP = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl_SS, MsgType.Identification);
                        m_ObjComm.objhelper.validateTimingbetweenMsgs(t_SS_Timing, q_SS, q_RP, 0.018, true, 0.001, false);
                        // Writes into the same t_SS_Timing result as the call above, so sub-result
                        // 1 reflects both the packet timing and the phase content check.
                        m_ObjComm.objhelper.ValidateIdentificationAndConfigurationPhase(t_SS_Timing, qIPhaseControl_SS, new List<MsgType> { MsgType.Identification, MsgType.Configuration }, 18, false, 1);

                        #region T_start comparison
                        qITest.AddTest(t_SS_Timing, true);
                        #endregion
                        #region Validate : Actual F(op)
                        double dactualopfreq = -1;
                        double T_start = -1;
                        // Searches the assertion messages from the Signal Strength packet's index
                        // for an AperiodicTransmitterDataMessageV3 frequency report; T_start is
                        // filled but not read afterwards.
                        AssersionMsg am_freq = m_ObjComm.objhelper.GetFrequencymsg(qIvalidationhelper.FWassersionMsgs, q_SS.iMsgInd, out T_start, MsgType.AperiodicTransmitterDataMessageV3);
                        if (am_freq == null)
                        {
                            measureActualF_opping.UpdateTestResult(TestResult.INCOMPLETE);
                            measureActualF_opping.UpdateTestDesc("Tester Failed to measure Frequency, verify signal and re-run if required.");
                            qITest.AddTest(measureActualF_opping, true);
                            return false;
                        }
                        dactualopfreq = am_freq.F_operatingFreq_kHz;
                        // Bounds are strict and come from the lookup table entry for the current
                        // transmitter type; an in-range value is kept as is (empty branch), and an
                        // out-of-range value moves on to the fallbacks below.
                        if (dactualopfreq > ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue && dactualopfreq < ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue)
                        {

                        }
                        else
                        {
                            // First fallback: the PingfrequencyV3 report after the same packet
                            // index.
                            am_freq = m_ObjComm.objhelper.GetFrequencymsg(qIvalidationhelper.FWassersionMsgs, q_SS.iMsgInd, out T_start, MsgType.PingfrequencyV3);
                            dactualopfreq = am_freq.F_operatingFreq_kHz;
                            if (dactualopfreq > ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue && dactualopfreq < ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue)
                            {

                            }
                            else
                            {
                                FSKEyeData fskData = new FSKEyeData();
                                DataStreamService dataStreamService = DataStreamService.getDatastreamerServiceObj();
                                // Last fallback: gets raw FSK eye data between the Signal Strength
                                // packet's stop time and the start of the ping phase's first
                                // message, then measures the frequency from the coil voltage
                                // waveform.
                                List<FSKEyeData> fskDecodedData = dataStreamService.FormatFSKEyeData(q_SS.dStopTime, qIPhaseControl_SS.qIMsgs.First().dStartTime, out fskData);
                                QISignalLane qISignal = new QISignalLane();
                                am_freq = m_ObjComm.objhelper.GetFrequencymsg(qIvalidationhelper.FWassersionMsgs, q_SS.iMsgInd, out T_start, MsgType.PingfrequencyV3);
                                //get the average frequency of the input voltage waveform at the specific time
                                if (fskData != null)
                                {
                                    // Coil voltage samples are cast to ushort and decoded as
                                    // 12-bit ADC values before edge detection.
                                    List<double> listPerSampleValue = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(0, fskData.CoilVoltage.ConvertAll(x => (ushort)x));
                                    qISignal.ReadSignal();
                                    if (listPerSampleValue.Count > 0)
                                    {
                                        qISignal.m_Signal.DataChunkBuffer = listPerSampleValue.ToArray();
                                        qISignal.m_Signal.MaxValue = listPerSampleValue.Max();
                                        qISignal.m_Signal.MinValue = listPerSampleValue.Min();
                                        qISignal.m_Signal.RecordLength = listPerSampleValue.Count();
                                        qISignal.m_Signal.SampleRate = 0.24E-6;
                                        qISignal.m_Signal.ChunkEndIndex = listPerSampleValue.Count();
                                        qISignal.m_Signal.ChunkStartIndex = 0;
                                        // Edges are found over the whole buffer using the buffer's
                                        // own max and min, so the thresholds adapt to the captured
                                        // amplitude.
                                        qISignal.UpdateEdgeCrossings(qISignal.m_Signal.MaxValue, qISignal.m_Signal.MinValue, 0, qISignal.m_Signal.DataChunkBuffer.Length);
                                        qISignal.m_Signal.ChunkStartIndex = 0;
                                        qISignal.m_Signal.ChunkEndIndex = listPerSampleValue.Count;
                                        var computedTimePeriods = qISignal.GetTimePeriods();
                                        // Inverts the value from GetoperatingFreq scaled by
                                        // 1000000; for example, a return of 8000 gives 125.
                                        dactualopfreq = 1000000 / qISignal.GetoperatingFreq(computedTimePeriods);
                                    }
                                    else
                                    {
                                        measureActualF_opping.UpdateTestResult(TestResult.INCOMPLETE);
                                        measureActualF_opping.UpdateTestDesc("Tester Failed to measure Frequency, verify signal and re-run if required.");
                                        qITest.AddTest(measureActualF_opping, true);
                                        return false;
                                    }
                                }
                                else
                                {
                                    measureActualF_opping.UpdateTestResult(TestResult.INCOMPLETE);
                                    measureActualF_opping.UpdateTestDesc("Tester Failed to measure Frequency, verify signal and re-run if required.");
                                    qITest.AddTest(measureActualF_opping, true);
                                    return false;
                                }
                            }

                        }

                        // -1 is the starting value, so this catches a frequency that none of the
                        // sources set.
                        if (dactualopfreq == -1)
                        {
                            measureActualF_opping.UpdateTestResult(TestResult.INCOMPLETE);
                            measureActualF_opping.UpdateTestDesc("Tester Failed to measure Frequency, verify signal and re-run if required.");
                            qITest.AddTest(measureActualF_opping, true);
                            return false;
                        }
                        // Only a positive frequency produces a sub-result; a zero or negative
                        // value other than -1 adds none and the method continues to the voltage
                        // check.
                        if (dactualopfreq > 0)
                        {
                            // Same strict bounds as above: if dMinvalue were 100, a measured 100
                            // would FAIL and 100.01 would PASS.
                            if ((dactualopfreq > ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue) && (dactualopfreq < ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue))
                            {
                                measureActualF_opping.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                measureActualF_opping.UpdateTestResult(TestResult.FAIL);
                            }
                            measureActualF_opping.UpdateTestDesc("Transmitter Operating Frequency is : " + dactualopfreq.ToString("###.##") + "KHz, Limit [" + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue + " KHz ~ " + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue + " KHz]. Measured at " + StaticHelpers.FormatTime(am_freq.dStartTime, Units.AUTO));
                            // Also records the value in the shared measurement list, timestamped
                            // with the frequency report's start time.
                            m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Operating Frequency", am_freq.dStartTime.ToString(), dactualopfreq.ToString(), Measurement_Unit.kHz, "K"));
                            qITest.AddTest(measureActualF_opping, true);
                        }
                        #endregion
                        #region Validate Actual V(r)
                        // Voltage is averaged from data channel 2 at the frequency report's start
                        // time, so both measurements refer to the same moment.
                        double dmeasuredvrect = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, am_freq.dStartTime, 0.0001);
                        // Limits are inclusive: 3.0 V and 9.0 V pass, and 2.99 V fails.
                        if (dmeasuredvrect < 3 || dmeasuredvrect > 9)
                        {
                            measureActualVrping.UpdateTestResult(TestResult.FAIL);
                            measureActualVrping.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(dmeasuredvrect, Units.AUTO, 3) + " Measured at " + StaticHelpers.FormatTime(am_freq.dStartTime, Units.AUTO));
                        }
                        else
                        {
                            measureActualVrping.UpdateTestResult(TestResult.PASS);
                            measureActualVrping.UpdateTestDesc("TPR regulated Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(dmeasuredvrect, Units.AUTO, 3) + " Measured at " + StaticHelpers.FormatTime(am_freq.dStartTime, Units.AUTO));
                        }
                        // Links the voltage sub-result to the frequency report's global packet
                        // index and time span.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(measureActualVrping, am_freq.GlobalPktIndex, am_freq.dStartTime, am_freq.dStopTime);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", am_freq.dStartTime.ToString(), dmeasuredvrect.ToString(), Measurement_Unit.Volt, "None"));
                        qITest.AddTest(measureActualVrping, true);
                        #endregion
                        #region Validate : Freq Packet
                        QIMsg am_RP = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl_RP, MsgType.Signal_Strength);

                        // The delay runs from the Signal Strength packet's stop bit to the start
                        // of the frequency report, in the same units as the packet times.
                        double diffy = am_freq.dStartTime - q_SS.dStopTime;

                        // Inclusive window from 0.009 to 0.011: a stop at 1.2000 and a report at
                        // 1.2105 give 0.0105, which passes, while a report at 1.2120 gives 0.012,
                        // which fails.
                        if (diffy >= 0.009 && diffy <= 0.011)
                        {
                            measureFreqpacketping.UpdateTestResult(TestResult.PASS);
                        }
                        else
                        {
                            measureFreqpacketping.UpdateTestResult(TestResult.FAIL);
                        }
                        measureFreqpacketping.UpdateTestDesc("Tester sent Freq packet at " + StaticHelpers.FormatTime(diffy, Units.AUTO) + " after stop bit of SS packet at " + StaticHelpers.FormatTime(q_SS.dStopTime, Units.AUTO));
                        qITest.AddTest(measureFreqpacketping, true);
                        #endregion
                    }
                    else
                    {
                        // No ReceivePower phase came before the ping phase; this is reported on
                        // the frequency sub-result and the other checks are skipped.
                        measureActualF_opping.UpdateTestResult(TestResult.INCOMPLETE);
                        measureActualF_opping.UpdateTestDesc("BSUT not entered into Ping phase, verify setup and re-run");
                        qITest.AddTest(measureActualF_opping, true);
                        return false;
                    }
                }
                else
                {
                    // Without a ping phase none of the measurements can be anchored, so only the
                    // timing sub-result is added, as INCOMPLETE.
                    t_SS_Timing.UpdateTestResult(TestResult.INCOMPLETE);
                    t_SS_Timing.UpdateTestDesc("BSUT not entered into Identification and Configuration phase, verify setup and re-run");
                    qITest.AddTest(t_SS_Timing, true);
                    return false;
                }
                #endregion
                #endregion

            }
            catch (Exception ex)
            {

                // An exception here is only logged; sub-results already added stay in qITest and
                // the method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId.ToString() + " -> " + $"ValidateTest() {ex}");
            }
            return returnvalue;
        }

        /// <summary>
        /// Builds the list of expected messages that waitforvalidMsgs polls for, with the operator
        /// texts shown for each message once it is received or while it is still missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            // First expected message: Identification, which shows that the tester reached
            // identification and configuration.
            StatusMessageElement sm1 = new StatusMessageElement(
                MsgType.Identification,
                false,
                1, MsgDecodedEnum.ASDict, null);

            sm1.strReceivedExpData = "Tester entered Identification and Configuration phase.";
            sm1.strNotreceivedExpData = "Tester yet to enter Identification and Configuration phase, please adjust the coil !";
            statusMessageElements.Add(sm1);

            // Second expected message: the aperiodic transmitter data report, the same type the
            // validation first reads the operating frequency from.
            StatusMessageElement sm2 = new StatusMessageElement(
                MsgType.AperiodicTransmitterDataMessageV3,
                true,
                1, MsgDecodedEnum.ASDict, null);
            sm2.strReceivedExpData = "Tester measured Operating Frequency.";
            sm2.strNotreceivedExpData = "Tester yet to measure Operating Frequency, please adjust the coil !";
            statusMessageElements.Add(sm2);
            // Wraps both elements, with a count of 2 matching the two entries added above.
            return new StatusMessage(statusMessageElements, 2);
        }

        #endregion
    }
}
