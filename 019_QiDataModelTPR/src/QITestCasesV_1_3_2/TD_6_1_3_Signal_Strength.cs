/*
 * Runs a signal-strength compliance test against a transmitter under test, then grades the
 * captured traffic. ExecuteTestcase drives the tester through a ping exchange, waits for the
 * messages listed by AddStatusMsgs and stores the capture in the helper list. ValidateTest must
 * run afterwards: it takes the first stored capture and passes it to the overload. The overload
 * grades four subtests: start timing, operating frequency, rectified voltage and frequency-packet
 * delay. It falls back from the frequency packet to the ping frequency packet, and then to coil
 * ADC samples, when a reported frequency is outside the transmitter's limits.
 */
using AppFrameWork;
using TelroTra;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// TD  6.1.3 Signal Strength
    /// </summary>
    public class TD_6_1_3_Signal_Strength : iTestCase
    {
        #region private members
        /// <summary>
        /// m_ObjComm.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;

        /// <summary>
        /// testObj.
        /// </summary>
        private TestCaseDetails testObj = null;

        /// <summary>
        /// Holds the captures; ExecuteTestcase appends one per run, and ValidateTest reads only
        /// index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion
        #region public members

        /// <summary>
        /// Gives access to the test case's id, selection flag and result object; every method here
        /// reads it, so it must be set before either entry point runs.
        /// </summary>
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        /// <summary>
        /// Exposes the capture list so callers can inspect it or replace it.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }


        #endregion

        /// <summary>
		/// Initializes a new instance of the <see cref="TD_6_1_3_Signal_Strength"/> class.
		/// </summary>
		public TD_6_1_3_Signal_Strength()
        {
            // Obtains the tester communication object through its static accessor; all tester
            // commands and the packet helper (objhelper) go through it.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Created empty rather than null so ValidateTest's Count check works even when nothing
            // was captured.
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
		/// Executes the testcase.
		/// </summary>
		/// <returns><c>true</c>, if TD_6_1_3_Signal_Strength was executed, <c>false</c> otherwise.</returns>
        public bool ExecuteTestcase()
        {
            bool tbExecute = false;
            try
            {
                // Runs only for the two EPP profiles when the integer-truncated potential power is
                // 2 or less; for example, 2.9 casts to 2 and runs, while 3.0 does not.
                if ((QIHelper._dutProfile == DutProfile.PTx_EPPLT5W || QIHelper._dutProfile == DutProfile.PTx_EPPGT5W) && !((int)CommonHelper.potentialPower > 2))
                {
                    m_ObjComm.Start_Service(testCase.TestId.ToString());

                    if (testCase.TestResultObject.m_IsSelected)
                    {
                        CoilType coilType = CoilType.COIL_P1SS40;

                        if (testCase.TestResultObject.m_IsSelected)
                        {
                            // Starts the test sequence, issues a regular ping and a foreign-object
                            // ping, then waits until the status messages from AddStatusMsgs arrive
                            // or the wait ends, before taking the updated messages as one capture.
                            m_ObjComm.StartTestCase_V_1_3(3, coilType, SectionID.PHASE_TIMING, false, true);
                            m_ObjComm.Pol_UserInteractions(TestAction.INTERACTION_REGULAR_PING, coilType);
                            m_ObjComm.Pol_UserInteractions(TestAction.INTERACTION_FOREIGN_OBJ_PING, coilType);
                            m_ObjComm.waitforvalidMsgs(10, 30, m_ObjComm.iFWmsupdateCount, AddStatusMsgs());
                            qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilType));
                        }
                    }
                    m_ObjComm.Stop_Service(testCase.TestId.ToString());
                }
                else
                {
                    // The NA result set here is what stops ValidateTest from later overwriting it
                    // with NOT_EXECUTED when no capture exists.
                    testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                    testObj.TestResultObject.UpdateTestDesc("Test case is applicable only to PTx supports EPP & EPP5 with potential load power < 8W.");
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, so a failure mid-sequence leaves the capture list as
                // it was.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId.ToString() + "-> ExecuteTestcase()" + ex);
            }
            return tbExecute;
        }

        /// <summary>
        /// Validates the test.
        /// </summary>
        /// <returns><c>true</c>, if TD_6_1_3_Signal_Strength is validated, <c>false</c> otherwise.</returns>
        public bool ValidateTest()
        {
            bool tbValidate = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first capture is graded; the overload adds its subtests to the result
                // object, and the next line writes the object's current TestResult back through
                // UpdateTestResult.
                tbValidate = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An empty capture list means NOT_EXECUTED, unless ExecuteTestcase already marked
                // the case NA.
                if (testCase.TestResultObject.TestResult != TestResult.NA)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return tbValidate;
        }

        /// <summary>
        /// Each subtest is attached to qITest through AddTest only when it is reached, so an early
        /// return leaves later subtests unrecorded.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper, double dOpepFeq = -1, double dRectVolt = -1)
        {
            bool tbValidate = false;
            try
            {
                QITestResult tQiTestResult1 = new QITestResult("TD 6_1_3 : Verify T_start ", 1);
                QITestResult tQiTestResult2 = new QITestResult("TD 6_1_3 : Measure F(op) of AC signal ", 2);
                QITestResult tQiTestResult3 = new QITestResult("TD 6_1_3 : Measure V(r) of DC signal ", 3);
                QITestResult tQiTestResult4 = new QITestResult("TD 6_1_3 : Measurement of Frequency packet", 4);
                QIMsg pingRespData = null;


                QIMsg rectVData;
                // Finds the identification and configuration phase, then searches backwards from
                // its index for the ping phase before it; both are needed for the timing checks.
                QIPhaseControl idNconfigph = m_ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.IdentnConfig);
                if (idNconfigph != null)
                {

                    var pingph = m_ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Ping_Phase, idNconfigph.index);
                    if (pingph != null)
                    {
                        AssersionMsg fSKfreqMsg = null;
                        // Takes the first Signal_Strength packet of the ping phase and the first
                        // IdentAndConfig packet of the config phase as the endpoints for subtest
                        // 1.
                        pingRespData = ObjComm.objhelper.GetExpectedPacketfromPhase(pingph, MsgType.Signal_Strength, 1);
                        var _idNconfigMsgData = ObjComm.objhelper.GetExpectedPacketfromPhase(idNconfigph, MsgType.IdentAndConfig, 1);

                        // The limit is written as 18 / 1000.0 so it is a double (0.018); integer
                        // 18 / 1000 would give 0. Both checks write into the same subtest 1 result
                        // before it is added.
                        m_ObjComm.objhelper.validateTimingbetweenMsgs(tQiTestResult1, pingRespData, _idNconfigMsgData, (18 / 1000.0), true, 0.001, false);
                        m_ObjComm.objhelper.ValidateIdentificationAndConfigurationPhase(tQiTestResult1, idNconfigph, new List<MsgType> { MsgType.IdentAndConfig, MsgType.Configuration }, 18, false);

                        qITest.AddTest(tQiTestResult1, true);

                        double dfreqKHZ = -1;
                        double timestamp = -1;
                        // Searches the assertion messages from the Signal_Strength packet's index
                        // onward for a frequency packet.
                        fSKfreqMsg = m_ObjComm.objhelper.GetFrequencymsg(qIvalidationhelper.FWassersionMsgs, pingRespData.iMsgInd, out timestamp, MsgType.FreqPkt);



                        if (fSKfreqMsg == null)
                        {
                            tQiTestResult2.UpdateTestResult(TestResult.NOT_EXECUTED);
                            tQiTestResult2.UpdateTestDesc("Tester Failed to measure Frequency, verify signal and re-run if required.");
                            qITest.AddTest(tQiTestResult2, true);
                            return tbValidate;
                        }
                        else
                        {
                            dfreqKHZ = fSKfreqMsg.F_operatingFreq_kHz;
                            // Bounds are strict and come from the lookup entry for the current
                            // transmitter type; with limits 100 and 200, for example, 100.0 is
                            // rejected and 150 is accepted, which triggers the fallbacks below.
                            if (!(dfreqKHZ > ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue && dfreqKHZ < ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue))
                            {
                                // First fallback: uses the ping frequency packet when the
                                // frequency packet's value is out of range.
                                fSKfreqMsg = m_ObjComm.objhelper.GetFrequencymsg(qIvalidationhelper.FWassersionMsgs, pingRespData.iMsgInd, out timestamp, MsgType.PingFreqPkt);
                                dfreqKHZ = fSKfreqMsg.F_operatingFreq_kHz;
                                if (!(dfreqKHZ > ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue && dfreqKHZ < ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue))
                                {
                                    // Last fallback: computes the frequency from raw coil samples
                                    // taken between the Signal_Strength stop time and the start of
                                    // the first config-phase message.
                                    FSKEyeData endTimeData = new FSKEyeData();
                                    DataStreamService dataStreamService = DataStreamService.getDatastreamerServiceObj(false);
                                    pingRespData = ObjComm.objhelper.GetExpectedPacketfromPhase(pingph, MsgType.Signal_Strength, 1);
                                    var fskeydata = dataStreamService.FormatFSKEyeData(pingRespData.dStopTime, idNconfigph.qIMsgs.First().dStartTime, out endTimeData);
                                    QISignalLane qISignalLane = new QISignalLane();
                                    // Re-reads the ping frequency packet because later code takes
                                    // its start and stop times and packet index for descriptions
                                    // and measurements.
                                    fSKfreqMsg = m_ObjComm.objhelper.GetFrequencymsg(qIvalidationhelper.FWassersionMsgs, pingRespData.iMsgInd, out timestamp, MsgType.PingFreqPkt);
                                    if (endTimeData != null)
                                    {
                                        // Converts the coil-voltage samples to ushort and decodes
                                        // them as 12-bit ADC values on channel 0 before loading
                                        // them into a signal lane.
                                        var coildata = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(0, endTimeData.CoilVoltage.ConvertAll<ushort>(x => (ushort)x));
                                        qISignalLane.ReadSignal();
                                        if (coildata.Count > 0)
                                        {
                                            // Loads the whole decoded buffer as one chunk (start
                                            // 0, end Count) so edge crossings and periods span the
                                            // full captured window.
                                            qISignalLane.m_Signal.DataChunkBuffer = coildata.ToArray();
                                            qISignalLane.m_Signal.MaxValue = coildata.Max();
                                            qISignalLane.m_Signal.MinValue = coildata.Min();
                                            qISignalLane.m_Signal.RecordLength = coildata.Count();
                                            qISignalLane.m_Signal.SampleRate = 240E-9;
                                            qISignalLane.m_Signal.ChunkEndIndex = coildata.Count();
                                            qISignalLane.m_Signal.ChunkStartIndex = 0;
                                            // Edge crossings are found between the buffer's own
                                            // maximum and minimum over the full buffer length.
                                            qISignalLane.UpdateEdgeCrossings(qISignalLane.m_Signal.MaxValue, qISignalLane.m_Signal.MinValue, 0, qISignalLane.m_Signal.DataChunkBuffer.Length);
                                            qISignalLane.m_Signal.ChunkStartIndex = 0;
                                            qISignalLane.m_Signal.ChunkEndIndex = coildata.Count;
                                            List<PowerCycleTimeperiod> powerCycleTimeperiods = qISignalLane.GetTimePeriods();
                                            // The value returned by GetoperatingFreq is converted
                                            // by dividing 1,000,000 by it, and the result replaces
                                            // the reported frequency.
                                            dfreqKHZ = (1000000.0 / qISignalLane.GetoperatingFreq(powerCycleTimeperiods));


                                        }
                                        else
                                        {
                                            // No decoded samples means the frequency cannot be
                                            // derived, so subtest 2 is NOT_EXECUTED and grading
                                            // stops.
                                            tQiTestResult2.UpdateTestResult(TestResult.NOT_EXECUTED);
                                            tQiTestResult2.UpdateTestDesc("Tester Failed to measure Frequency, verify signal and re-run if required.");
                                            qITest.AddTest(tQiTestResult2, true);
                                            return tbValidate;
                                        }
                                    }
                                    else
                                    {
                                        tQiTestResult2.UpdateTestResult(TestResult.NOT_EXECUTED);
                                        tQiTestResult2.UpdateTestDesc("Tester Failed to measure Frequency, verify signal and re-run if required.");
                                        qITest.AddTest(tQiTestResult2, true);
                                        return tbValidate;
                                    }
                                }
                            }
                        }

                        // -1 is the value dfreqKHZ was initialised with, so this branch covers a
                        // frequency that was never set.
                        if (dfreqKHZ == -1)
                        {
                            tQiTestResult2.UpdateTestResult(TestResult.NOT_EXECUTED);
                            tQiTestResult2.UpdateTestDesc("Tester Failed to measure Frequency, verify signal and re-run if required.");
                            qITest.AddTest(tQiTestResult2, true);
                            return tbValidate;
                        }

                        // A non-positive derived frequency adds no subtest 2 record, yet grading
                        // still continues to subtests 3 and 4.
                        if (dfreqKHZ > 0)
                        {
                            if (dfreqKHZ > ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue && dfreqKHZ < ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue)
                                tQiTestResult2.UpdateTestResult(TestResult.PASS);
                            else tQiTestResult2.UpdateTestResult(TestResult.FAIL);

                            // "###.##" rounds to two decimals; for example, 127.456 is shown as
                            // 127.46.
                            tQiTestResult2.UpdateTestDesc("Transmitter Operating Frequency is : " + dfreqKHZ.ToString("###.##") + "KHz, Limit ["
                            + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue.ToString() + " KHz ~ "
                            + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue.ToString() + " KHz]. Measured at "
                            + StaticHelpers.FormatTime(fSKfreqMsg.dStartTime, Units.MILLI));

                            // Records the frequency as a measurement stamped with the chosen
                            // frequency packet's start time.
                            m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Operating Frequency", fSKfreqMsg.dStartTime.ToString(), dfreqKHZ.ToString(), Measurement_Unit.KHz, "K"));

                            qITest.AddTest(tQiTestResult2, true);
                        }

                        //Validating testrsult 3
                        double dregulatedvolt = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, (fSKfreqMsg.dStartTime));
                        // The pass range is inclusive: 3.0 V and 9.0 V pass, while 9.01 V fails.
                        // The voltage is the average read from the real-time data manager at the
                        // frequency packet's start time.
                        if (dregulatedvolt < 3 || dregulatedvolt > 9)
                        {
                            tQiTestResult3.UpdateTestResult(TestResult.FAIL);
                            tQiTestResult3.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(dregulatedvolt, Units.MILLI) + " Measured at " + StaticHelpers.FormatTime(fSKfreqMsg.dStartTime, Units.MILLI));
                        }
                        else
                        {
                            tQiTestResult3.UpdateTestResult(TestResult.PASS);
                            tQiTestResult3.UpdateTestDesc("TPR regulated Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(dregulatedvolt, Units.MILLI) + " Measured at " + StaticHelpers.FormatTime(fSKfreqMsg.dStartTime, Units.MILLI));
                        }

                        // Ties subtest 3 to the frequency packet's global index and its start and
                        // stop times.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(tQiTestResult3, fSKfreqMsg.GlobalPktIndex, fSKfreqMsg.dStartTime, fSKfreqMsg.dStopTime);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", fSKfreqMsg.dStartTime.ToString(), dregulatedvolt.ToString(), Measurement_Unit.Volt, "None"));
                        qITest.AddTest(tQiTestResult3, true);


                        //Validating testrsult 4
                        rectVData = ObjComm.objhelper.GetExpectedPacketfromPhase(pingph, MsgType.Signal_Strength, 1);
                        // Gives the delay from the Signal_Strength stop bit to the frequency
                        // packet's start; for example, a stop at 0.5000 s and a start at 0.5102 s
                        // give 0.0102 s, inside the inclusive 0.009–0.011 window, so the subtest
                        // passes.
                        double dFreqPacketStartTime = fSKfreqMsg.dStartTime - pingRespData.dStopTime;
                        if (dFreqPacketStartTime >= 0.009 && dFreqPacketStartTime <= 0.011)
                            tQiTestResult4.UpdateTestResult(TestResult.PASS);
                        else tQiTestResult4.UpdateTestResult(TestResult.FAIL);

                        tQiTestResult4.UpdateTestDesc("Tester sent Freq packet at " + StaticHelpers.FormatTime(dFreqPacketStartTime, Units.MILLI) + " after stop bit of SS packet at " + StaticHelpers.FormatTime(pingRespData.dStopTime, Units.MILLI));
                        qITest.AddTest(tQiTestResult4, true);
                    }
                    else
                    {
                        // Without a ping phase, only subtest 2 is recorded, as NOT_EXECUTED;
                        // subtest 1 is never added in this path.
                        tQiTestResult2.UpdateTestResult(TestResult.NOT_EXECUTED);
                        tQiTestResult2.UpdateTestDesc("BSUT not entered into Ping phase, verify setup and re-run");
                        qITest.AddTest(tQiTestResult2, true);
                    }
                }
                else
                {
                    // Without a config phase, nothing else can be located, so only subtest 1 is
                    // recorded, as NOT_EXECUTED.
                    tQiTestResult1.UpdateTestResult(TestResult.NOT_EXECUTED);
                    tQiTestResult1.UpdateTestDesc("BSUT not entered into Identification and Configuration phase, verify setup and re-run");
                    qITest.AddTest(tQiTestResult1, true);
                }

            }
            catch (Exception ex)
            {
                // Logged exceptions leave any subtests already added to qITest in place.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId.ToString() + " -> ValidateTest() " + ex);
            }
            return tbValidate;
        }
        /// <summary>
        /// Adds the status messages.
        /// </summary>
        /// <returns>The status messages.</returns>
        public StatusMessage AddStatusMsgs()
        {

            // Builds the messages ExecuteTestcase waits for: an IdentAndConfig element and a
            // FreqPkt element, each with the prompt shown once received and the prompt shown while
            // still missing.
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement data = new StatusMessageElement(MsgType.IdentAndConfig, false, 1);
            data.strReceivedExpData = "Tester entered Identification and Configuration phase.";
            data.strNotreceivedExpData = "Tester yet to enter Identification and Configuration phase, please adjust the coil !";
            statusMessageElements.Add(data);

            StatusMessageElement data2 = new StatusMessageElement(MsgType.FreqPkt, true, 1);
            data2.strReceivedExpData = "Tester measured Operating Frequency.";
            data2.strNotreceivedExpData = "Tester yet to measure Operating Frequency, please adjust the coil !";
            statusMessageElements.Add(data2);

            // Both elements go into one StatusMessage created with a count argument of 2.
            StatusMessage statusMessage = new StatusMessage(statusMessageElements, 2);

            return statusMessage;
        }
    }
}
