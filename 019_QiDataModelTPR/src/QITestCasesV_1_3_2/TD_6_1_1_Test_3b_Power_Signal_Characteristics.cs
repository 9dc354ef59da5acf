/*
 * Runs one tester-driven measurement case and judges the captured signals against limits.
 * ExecuteTestcase starts the tester service, asks for the user actions and waits for messages,
 * then stores the capture in the shared helper list. ValidateTest must run after that: it checks
 * the first stored capture for the transmitter operating frequency (step 1) and the rectified
 * voltage (step 2). A step 1 FAIL triggers up to two more passes over the same capture:
 * ValidateSubtest first, then ReValidateSubtest, then ValidateUsingDMAData. The tester object
 * m_ObjComm is shared by all methods, and each pass appends a reading to its m_MeasurementObj
 * list.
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
    /// Test-case object driven through iTestCase: the host sets testCase, calls ExecuteTestcase to
    /// capture, then ValidateTest to grade, and outcomes are written into testCase.TestResultObject
    /// rather than returned.
    /// </summary>
    public class TD_6_1_1_Test_3b_Power_Signal_Characteristics : iTestCase
    {
        /// <summary>
        /// Tester communication object, taken from GetTesterCommCfgObject(false) in the
        /// constructor; every capture, lookup-table and measurement call in this class goes through
        /// it.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        /// <summary>
        /// Captures produced by ExecuteTestcase, one entry per completed run; ValidateTest reads
        /// only index 0 and reports NotTested when the list is empty.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        /*Tester shall measure Parameters as per user actions to improve messages captured for Specific Validation */

        public TD_6_1_1_Test_3b_Power_Signal_Characteristics()
        {
            // Both fields are set here so ExecuteTestcase and ValidateTest can use them without
            // null checks.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// The returned flag stays false on every path. Pass, fail or not-tested outcomes are read
        /// from testCase.TestResultObject after ValidateTest.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bRetval = false;
            try
            {
                // The service is keyed by the test id string, and the same key is passed to
                // Stop_Service below. If any call in between throws, the catch logs it and
                // Stop_Service is not reached.
                m_ObjComm.Start_Service(testCase.TestId.ToString());
                if (testCase.TestResultObject.m_IsSelected)
                {
                    string strAssertions = "Monitor Picoscope application for Rectified Voltage and Operating Frequency excatly after 40ms of BSUT Digital Ping.," + Environment.NewLine+ "Update Measured values.";
                    string strPolStateMsg = "Update Measured Rectified Voltage values ";
                    double dJustRefVal = 0, dJustOpFreq = 0, dTolerance = -1;
                    if (testCase.TestResultObject.m_IsSelected)
                    {
                        // Starts the run for one OneXCoil coil under this test's section id. The
                        // user interactions below depend on this having been called first.
                        ObjComm.StartTestCase_V_1_3(1, CoilType.OneXCoil, SectionID._6_1_1_Test_3b_Power_Signal_Characteristics);
                        // Base-station status is requested with NoCoil, then the control-error
                        // packet interaction with OneXCoil, so the capture covers a ping followed
                        // by power transfer.
                        ObjComm.Pol_UserInteractions(TestAction.BSSTATUS, CoilType.NoCoil, true, true, false);
                        ObjComm.Pol_UserInteractions(TestAction.CONTROL_ERROR_PACKET, CoilType.OneXCoil,true, true, false);
                        // Blocks until the status elements from AddStatusMsgs are satisfied or the
                        // wait limits run out; the 10 and 60 arguments and the update count are
                        // passed through unchanged.
                        ObjComm.waitforvalidMsgs(10, 60, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // Snapshots the updated messages together with the subtest enum and the
                        // coil type. ValidateTest later reads the coil type back from this helper.
                        qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), testCase.TestResultObject.m_SubtestEnum, CoilType.OneXCoil));
                    }
                }
                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId.ToString() + " :  _ " + ex);
            }
            // Always false here; see the note on the method.
            return bRetval;
        }
        /// <summary>
        /// Grades only the first capture. A capture exists only when ExecuteTestcase reached the
        /// Add call without throwing.
        /// </summary>
        public bool ValidateTest()
        {
            bool bRetval = false;
            if (qIvalidationhelpers.Count > 0)
            {
                QITestResult qITestResult = testCase.TestResultObject;
                // qITestResult refers to the same object as testCase.TestResultObject, so the
                // steps added by the validation passes land directly on the test case.
                ValidateSubtest(qITestResult, qIvalidationhelpers[0], qIvalidationhelpers[0].coilType_TPR);
                // Writes the aggregate produced by the steps back as the overall result, after any
                // fallback passes have reset and refilled it.
                testCase.TestResultObject.UpdateTestResult(qITestResult.TestResult);
            }
            else
            {
                // An empty list means capture failed or was skipped, so the case is marked
                // NotTested instead of FAIL.
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return bRetval;
        }
        /// <summary>
        /// Second validation pass, reached only when ValidateSubtest's frequency step fails. It
        /// follows the same steps and limits, but the frequency message and the voltage candidates
        /// come from FSK_ASK_MODULATION messages. If step 1 fails again, it resets and hands over
        /// to ValidateUsingDMAData, which does not recurse further.
        /// </summary>
        public bool ReValidateSubtest(QITestResult qITestResult, QIvalidationhelper QIpacketcollector,CoilType coilType, double dRefVolt = -1, double doperFreq = -1)
        {
            bool bRetVal = false;
            try
            {
                QITestResult testStep_s_1 = new QITestResult("TD_6_1_1 : Measure F(op) of AC signal ", 1);
                QITestResult testStep_s_2 = new QITestResult("TD_6_1_1 : Measure V(r) of DC signal #" + coilType.ToString(), 2);
                List<QIMsg> qIMsgs = QIpacketcollector.qIMsgs;
                List<AssersionMsg> FWassersionMsgs = QIpacketcollector.FWassersionMsgs;

                // The search starts at a Control_Error packet; without one there is no reference
                // index for the frequency lookup and the case goes NotTested below.
                QIMsg qiMsg = ObjComm.objhelper.GetQImessage(qIMsgs, true, MsgType.Control_Error);
                if (qiMsg != null)
                {
                    double dMeasFreq = -1;
                    AssersionMsg objfreq = null;
                    double dmeasuredTime = -1;
                    // Initial frequency candidate taken from the FSK_ASK_MODULATION message
                    // located relative to the Control_Error index. It is replaced below by the
                    // message with the highest voltage, if there is one.
                    objfreq = m_ObjComm.objhelper.GetFrequencymsg(FWassersionMsgs, qiMsg.iMsgInd,out dmeasuredTime, MsgType.FSK_ASK_MODULATION);

                    /* get all FSK messages and find Max Voltage from RTDataManager.
                     
                     */
                    List<AssersionMsg> FSKmessages = FWassersionMsgs.FindAll(x => x.msgType == MsgType.FSK_ASK_MODULATION);
                    // Each entry holds the voltage average at a message's start, that start time,
                    // and the message itself.
                    List<Tuple<double, double, AssersionMsg>> Vaules = new List<Tuple<double, double, AssersionMsg>>();
                    // FSK messages are preferred; DATA_MODULATION messages are used only when the
                    // capture holds no FSK_ASK_MODULATION message at all.
                    if (FSKmessages.Count > 0)
                    {
                        for (int i = 0; i < FSKmessages.Count; i++)
                        {
                            if (FSKmessages[i].msgType == MsgType.FSK_ASK_MODULATION)
                            {
                                double dVolt = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, FSKmessages[i].dStartTime, 0.0001);
                                Vaules.Add(new Tuple<double, double, AssersionMsg>(dVolt, FSKmessages[i].dStartTime, FSKmessages[i]));
                            }
                        }
                    }
                    else
                    {
                        FSKmessages = FWassersionMsgs.FindAll(x => x.msgType == MsgType.DATA_MODULATION);
                        for (int i = 0; i < FSKmessages.Count; i++)
                        {
                            if (FSKmessages[i].msgType == MsgType.DATA_MODULATION)
                            {
                                double dVolt = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, FSKmessages[i].dStartTime, 0.0001);
                                Vaules.Add(new Tuple<double, double, AssersionMsg>(dVolt, FSKmessages[i].dStartTime, FSKmessages[i]));
                            }
                        }
                    }
                    
                    Tuple<double, double, AssersionMsg> keyValuePair = null;
                    double dMaxVal = 0;
                    // Keeps the strictly highest voltage, starting from 0, so values at or below 0
                    // are never picked and the earliest message wins a tie. Example: 4.1, 5.2, 5.2
                    // selects the second entry and its message becomes objfreq.
                    for (int i = 0; i < Vaules.Count; i++)
                    {
                        if (Vaules[i].Item1 > dMaxVal)
                        {
                            keyValuePair = Vaules[i];
                            dMaxVal = Vaules[i].Item1;
                            objfreq = Vaules[i].Item3;
                        }
                    }
                    // When no candidate had a positive voltage, the voltage is read at the start
                    // of the frequency message from the lookup instead.
                    if (keyValuePair == null && objfreq != null)
                    {
                        var newewtr = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, objfreq.dStartTime, 0.0001);
                        keyValuePair = new Tuple<double, double, AssersionMsg>(newewtr, objfreq.dStartTime, objfreq);
                    }
                    // Returns before step 2 is created in the result, so only a NotTested
                    // frequency step is reported.
                    if (objfreq == null)
                    {
                        testStep_s_1.UpdateTestResult(TestResult.NotTested);
                        testStep_s_1.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required",-1);
                        qITestResult.AddTest(testStep_s_1, true);
                        return false;
                    }
                    dMeasFreq = objfreq.F_operatingFreq_kHz;
                    // -1 is checked as the value meaning no frequency was measured on the chosen
                    // message.
                    if (dMeasFreq == -1)
                    {
                        testStep_s_1.UpdateTestResult(TestResult.NotTested);
                        testStep_s_1.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required",-1);
                        qITestResult.AddTest(testStep_s_1, true);
                        return false;
                    }
                    
                    // The low-power-coil export mode uses fixed inclusive limits of 87 to 205 kHz.
                    // Every other mode uses the transmitter-type row of the lookup table.
                    if (QIHelper.QIAppmode == QIAppMode.KEY_O_LOW_POWER_COIL_PWRTX_1_3_FW_EXPORT)
                    {
                        if (dMeasFreq >= 87 && dMeasFreq <= 205)
                            testStep_s_1.UpdateTestResult(TestResult.PASS);
                        else
                            testStep_s_1.UpdateTestResult(TestResult.FAIL);
                        testStep_s_1.UpdateTestDesc("Transmitter Operating Frequency is : " + dMeasFreq.ToString("###.##") + "KHz, Limit[ 87 KHz ~ 205 KHz]. Measured at " + objfreq.dStartTime.FormatTime());
                    }
                    else
                    {
                        if (dMeasFreq >= ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue && dMeasFreq <= ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue)
                            testStep_s_1.UpdateTestResult(TestResult.PASS);
                        else
                            testStep_s_1.UpdateTestResult(TestResult.FAIL);

                        testStep_s_1.UpdateTestDesc("Transmitter Operating Frequency is : " + dMeasFreq.ToString("###.##") + "KHz, Limit[" + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue.ToString() + " KHz ~" + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue.ToString() + " KHz]. Measured at " + objfreq.dStartTime.FormatTime());
                    }
                    // Links the step to the chosen message's packet index and time span so the
                    // result can be located in the capture.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(testStep_s_1, objfreq.GlobalPktIndex, objfreq.dStartTime, objfreq.dStopTime);
                    m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Operating Frequency", objfreq.dStartTime.ToString(), dMeasFreq.ToString(), Measurement_Unit.KHz, "K"));
                    qITestResult.AddTest(testStep_s_1, true);


                    if (keyValuePair != null)
                    {
                        double dVr = -1;
                        dVr = keyValuePair.Item1;
                        // Inclusive 3 V to 9 V window: 3.0 and 9.0 pass, 2.95 or 9.1 fail.
                        if (dVr < 3 || dVr > 9)
                        {
                            testStep_s_2.UpdateTestResult(TestResult.FAIL);
                            testStep_s_2.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + dVr.FormatVolt(3) + "Measured at " + objfreq.dStartTime.FormatTime());

                        }
                        else
                        {
                            testStep_s_2.UpdateTestResult(TestResult.PASS);
                            testStep_s_2.UpdateTestDesc("TPR regulated Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + dVr.FormatVolt(3) + "Measured at " + objfreq.dStartTime.FormatTime());
                        }
                        // Start time is passed as both bounds, which marks a single instant rather
                        // than the message span used for step 1.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testStep_s_2, objfreq.GlobalPktIndex, objfreq.dStartTime, objfreq.dStartTime);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", objfreq.dStartTime.ToString(), dVr.ToString(), Measurement_Unit.Volt, "None"));
                    }

                    qITestResult.AddTest(testStep_s_2, true);
                }
                else
                {
                    testStep_s_1.UpdateTestResult(TestResult.NotTested);
                    testStep_s_1.UpdateTestDesc("BSUT could not initiated Digital Ping, verify capture and re-run if required.",-1);
                    qITestResult.AddTest(testStep_s_1, true);
                }

                // Only FAIL triggers the fallback. NotTested outcomes either returned earlier or
                // came from the missing Control_Error branch, and neither is retried.
                if (testStep_s_1.TestResult == TestResult.FAIL)
                {
                    qITestResult.ResetTestResults();
                    // ResetTestResults clears what this pass added, so the DMA pass writes a fresh
                    // pair of steps into the same result.
                    ValidateUsingDMAData(qITestResult, QIpacketcollector, coilType, dRefVolt, doperFreq);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId.ToString() + coilType.ToString() + " _ " + ex);
            }
            return bRetVal;

        }
        /// <summary>
        /// First validation pass, called from ValidateTest. It picks the DATA_MODULATION message
        /// with the highest averaged voltage, then grades that message's operating frequency (step
        /// 1) and the voltage (step 2). Any exception is logged, and steps already added stay in
        /// qITestResult.
        /// </summary>
        public bool ValidateSubtest(QITestResult qITestResult, QIvalidationhelper QIpacketcollector, CoilType coilType, double dRefVolt = -1, double doperFreq = -1)
        {
            bool bRetVal = false;
            try
            {
                QITestResult testStep_s_1 = new QITestResult("TD_6_1_1 : Measure F(op) of AC signal ", 1);
                QITestResult testStep_s_2 = new QITestResult("TD_6_1_1 : Measure V(r) of DC signal #" + coilType.ToString(), 2);
                List<QIMsg> qIMsgs = QIpacketcollector.qIMsgs;
                List<AssersionMsg> FWassersionMsgs = QIpacketcollector.FWassersionMsgs;

                // Same Control_Error anchor as in ReValidateSubtest; this pass differs only in
                // working on DATA_MODULATION messages.
                QIMsg qiMsg = ObjComm.objhelper.GetQImessage(qIMsgs, true, MsgType.Control_Error);
                if (qiMsg != null)
                {
                    double dMeasFreq = -1;
                    AssersionMsg objfreq = null;
                    double dmeasuredTime = -1;
                    // Fallback frequency message near the Control_Error index. It is used only if
                    // no DATA_MODULATION message gives a positive voltage below.
                    objfreq = m_ObjComm.objhelper.GetFrequencymsg(FWassersionMsgs, qiMsg.iMsgInd, out dmeasuredTime, MsgType.DATA_MODULATION);

                    /* get all FSK messages and find Max Voltage from RTDataManager.
                     
                     */
                    List<AssersionMsg> FSKmessages = FWassersionMsgs.FindAll(x => x.msgType == MsgType.DATA_MODULATION);
                    List<Tuple<double, double, AssersionMsg>> Vaules = new List<Tuple<double, double, AssersionMsg>>();
                    // Only DATA_MODULATION messages are candidates here; there is no FSK
                    // alternative in this pass.
                    FSKmessages = FWassersionMsgs.FindAll(x => x.msgType == MsgType.DATA_MODULATION);
                    for (int i = 0; i < FSKmessages.Count; i++)
                    {
                        if (FSKmessages[i].msgType == MsgType.DATA_MODULATION)
                        {
                            // Voltage is GetAverageValue(2, start, 0.0001) taken at each message's
                            // start time, the same call used for the final step 2 value.
                            double dVolt = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, FSKmessages[i].dStartTime, 0.0001);
                            Vaules.Add(new Tuple<double, double, AssersionMsg>(dVolt, FSKmessages[i].dStartTime, FSKmessages[i]));
                        }
                    }

                    Tuple<double, double, AssersionMsg> keyValuePair = null;
                    double dMaxVal = 0;
                    // Strict greater-than from 0: the first message with the highest positive
                    // voltage becomes both the voltage source and the frequency source.
                    for (int i = 0; i < Vaules.Count; i++)
                    {
                        if (Vaules[i].Item1 > dMaxVal)
                        {
                            keyValuePair = Vaules[i];
                            dMaxVal = Vaules[i].Item1;
                            objfreq = Vaules[i].Item3;
                        }
                    }
                    // Guarantees a voltage reading whenever a frequency message exists, even if
                    // every candidate read 0 or below.
                    if (keyValuePair == null && objfreq != null)
                    {
                        var newewtr = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, objfreq.dStartTime, 0.0001);
                        keyValuePair = new Tuple<double, double, AssersionMsg>(newewtr, objfreq.dStartTime, objfreq);
                    }
                    // No frequency message at all: only a NotTested step 1 is added and the method
                    // returns without the fallback passes.
                    if (objfreq == null)
                    {
                        testStep_s_1.UpdateTestResult(TestResult.NotTested);
                        testStep_s_1.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required",-1);
                        qITestResult.AddTest(testStep_s_1, true);
                        return false;
                    }
                    dMeasFreq = objfreq.F_operatingFreq_kHz;
                    if (dMeasFreq == -1)
                    {
                        testStep_s_1.UpdateTestResult(TestResult.NotTested);
                        testStep_s_1.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required",-1);
                        qITestResult.AddTest(testStep_s_1, true);
                        return false;
                    }

                    // Example in export mode: 127.456 kHz passes and is shown as "127.46" by the
                    // ###.## format; 210 kHz fails.
                    if (QIHelper.QIAppmode == QIAppMode.KEY_O_LOW_POWER_COIL_PWRTX_1_3_FW_EXPORT)
                    {
                        if (dMeasFreq >= 87 && dMeasFreq <= 205)
                            testStep_s_1.UpdateTestResult(TestResult.PASS);
                        else
                            testStep_s_1.UpdateTestResult(TestResult.FAIL);
                        testStep_s_1.UpdateTestDesc("Transmitter Operating Frequency is : " + dMeasFreq.ToString("###.##") + "KHz, Limit[ 87 KHz ~ 205 KHz]. Measured at " + objfreq.dStartTime.FormatTime());
                    }
                    else
                    {
                        // Table limits are inclusive on both ends and are indexed by
                        // CommonHelper.transmitterType, which must be present in the table.
                        if (dMeasFreq >= ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue && dMeasFreq <= ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue)
                            testStep_s_1.UpdateTestResult(TestResult.PASS);
                        else
                            testStep_s_1.UpdateTestResult(TestResult.FAIL);

                        testStep_s_1.UpdateTestDesc("Transmitter Operating Frequency is : " + dMeasFreq.ToString("###.##") + "KHz, Limit[" + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue.ToString() + " KHz ~" + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue.ToString() + " KHz]. Measured at " + objfreq.dStartTime.FormatTime());
                    }
                    // Step 1 is added before the voltage check, so a frequency result is kept even
                    // if the voltage code throws.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(testStep_s_1, objfreq.GlobalPktIndex, objfreq.dStartTime, objfreq.dStopTime);
                    m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Operating Frequency", objfreq.dStartTime.ToString(), dMeasFreq.ToString(), Measurement_Unit.KHz, "K"));
                    qITestResult.AddTest(testStep_s_1, true);


                    if (keyValuePair != null)
                    {
                        double dVr = -1;
                        dVr = keyValuePair.Item1;
                        // Same inclusive 3 V to 9 V window as ReValidateSubtest; the time shown is
                        // the start of the chosen message.
                        if (dVr < 3 || dVr > 9)
                        {
                            testStep_s_2.UpdateTestResult(TestResult.FAIL);
                            testStep_s_2.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + dVr.FormatVolt(3) + "Measured at " + objfreq.dStartTime.FormatTime());

                        }
                        else
                        {
                            testStep_s_2.UpdateTestResult(TestResult.PASS);
                            testStep_s_2.UpdateTestDesc("TPR regulated Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + dVr.FormatVolt(3) + "Measured at " + objfreq.dStartTime.FormatTime());
                        }
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testStep_s_2, objfreq.GlobalPktIndex, objfreq.dStartTime, objfreq.dStartTime);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", objfreq.dStartTime.ToString(), dVr.ToString(), Measurement_Unit.Volt, "None"));
                    }

                    // Step 2 is added here even when step 1 failed; the reset below clears both
                    // before the retry.
                    qITestResult.AddTest(testStep_s_2, true);
                }
                else
                {
                    // Without a Control_Error packet, the capture is treated as having no digital
                    // ping from the base station.
                    testStep_s_1.UpdateTestResult(TestResult.NotTested);
                    testStep_s_1.UpdateTestDesc("BSUT could not initiated Digital Ping, verify capture and re-run if required.",-1);
                    qITestResult.AddTest(testStep_s_1, true);
                }

                // On FAIL the steps are cleared and the FSK-based pass regrades the same capture
                // with the same arguments.
                if (testStep_s_1.TestResult == TestResult.FAIL)
                {
                    qITestResult.ResetTestResults();
                    ReValidateSubtest(qITestResult, QIpacketcollector, coilType, dRefVolt, doperFreq);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId.ToString() + coilType.ToString() + " _ " + ex);
            }
            return bRetVal;

        }

        /// <summary>
        /// Last fallback. It recomputes the operating frequency from raw coil-voltage data for each
        /// Control_Error, FSK, Digital Ping sequence in the capture. It then grades the sequence
        /// whose FSK message start has the highest averaged voltage, using the same frequency
        /// limits and 3 V to 9 V window. Unlike the other passes, it adds no packet timing mapping
        /// and does not recurse.
        /// </summary>
        void ValidateUsingDMAData(QITestResult qITestResult, QIvalidationhelper QIpacketcollector, CoilType coilType, double dRefVolt = -1, double doperFreq = -1)
        {
            bool bRetVal = false;


            QITestResult testStep_s_1 = new QITestResult("TD_6_1_1 : Measure F(op) of AC signal ", 1);
            QITestResult testStep_s_2 = new QITestResult("TD_6_1_1 : Measure V(r) of DC signal #" + coilType.ToString(), 2);
            try
            {


                // Data stream service used to pull the coil-voltage data between message times.
                DataStreamService dataStreamService = DataStreamService.getDatastreamerServiceObj(false);
                double dMaxRefVal = -1;
                double operFreq = -1;
                double dRefValue = -1;
                AssersionMsg objfreq = null;
                QISignalLane qiSignalLane = new QISignalLane();
                Dictionary<iMsg, double> fskMsgvalues = new Dictionary<iMsg, double>();
                // Sequences are built from the three listed message types. The frequency found in
                // each sequence is stored against its second message.
                List<List<iMsg>> imsgslist = ObjComm.objhelper.GetListOfImsgSequencefromList(QIpacketcollector, new List<MsgType>() { MsgType.Control_Error, MsgType.FSK_ASK_MODULATION, MsgType.DIGITAL_PING });
                foreach (List<iMsg> imsgseq in imsgslist)
                {
                    FSKEyeData fSKEyes = new FSKEyeData();
                    // The data window runs from the end of the first message to the start of the
                    // last one in the sequence.
                    dataStreamService.FormatFSKEyeData(imsgseq.First().dStopTime, imsgseq.Last().dStartTime, out fSKEyes);
                    if (fSKEyes != null)
                    {

                        // Coil-voltage values are cast to ushort and decoded as 12-bit ADC
                        // readings with index 0 before edge analysis.
                        List<double> samples = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(0, fSKEyes.CoilVoltage.ConvertAll(x => (ushort)x));
                        qiSignalLane.ReadSignal();
                        if (samples.Count > 0)
                        {
                            qiSignalLane.m_Signal.DataChunkBuffer = samples.ToArray();
                            qiSignalLane.m_Signal.MaxValue = samples.Max();
                            qiSignalLane.m_Signal.MinValue = samples.Min();
                            qiSignalLane.m_Signal.RecordLength = samples.Count();
                            // SampleRate is set to 2.4 / 10000000, which is 2.4e-7. Period lengths
                            // from GetTimePeriods depend on this value.
                            qiSignalLane.m_Signal.SampleRate = 2.4 / 10000000;
                            qiSignalLane.m_Signal.ChunkEndIndex = samples.Count();
                            qiSignalLane.m_Signal.ChunkStartIndex = 0;
                            // Edge crossings are computed over the whole buffer using its own max
                            // and min, so each sequence is analysed on its own scale.
                            qiSignalLane.UpdateEdgeCrossings(qiSignalLane.m_Signal.MaxValue, qiSignalLane.m_Signal.MinValue, 0, qiSignalLane.m_Signal.DataChunkBuffer.Length);
                            qiSignalLane.m_Signal.ChunkStartIndex = 0;
                            qiSignalLane.m_Signal.ChunkEndIndex = samples.Count();
                            List<PowerCycleTimeperiod> dutycycle = qiSignalLane.GetTimePeriods();
                            // Inverts the value from GetoperatingFreq with a factor of 1000000;
                            // for example, a return of 8000 gives 125. A return of 0 gives
                            // infinity, which fails both limit checks.
                            double newfreq = 1000000 / qiSignalLane.GetoperatingFreq(dutycycle);

                            // Dictionary.Add throws if the same message is the second element of
                            // two sequences. The catch then ends the pass with the steps added so
                            // far.
                            fskMsgvalues.Add(imsgseq[1], newfreq);
                        }


                    }
                    else
                    {
                        // Added once for each sequence without data, so a capture with several
                        // such sequences reports several NotTested step 1 entries.
                        testStep_s_1.UpdateTestResult(TestResult.NotTested);
                        testStep_s_1.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required",-1);
                        qITestResult.AddTest(testStep_s_1, true);
                    }
                }
                // An empty map means no sequence produced samples, so the frequency step is
                // NotTested.
                if (fskMsgvalues.Count > 0)
                {
                    iMsg highestfskmsg = null;
                    double dVaule = 0;
                    // Picks the strictly highest positive voltage at each key's start time; keys
                    // at or below 0 are never chosen. Dictionary order decides ties.
                    foreach (KeyValuePair<iMsg, double> entry in fskMsgvalues)
                    {
                        dMaxRefVal = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, entry.Key.dStartTime, 0.0001);
                        if (dMaxRefVal > dVaule)
                        {
                            dVaule = dMaxRefVal;
                            highestfskmsg = entry.Key;
                        }
                    }

                    if (highestfskmsg != null)
                    {

                        // Limits match the other passes: fixed 87 to 205 kHz in export mode,
                        // otherwise the lookup-table row for the transmitter type.
                        if (QIHelper.QIAppmode == QIAppMode.KEY_O_LOW_POWER_COIL_PWRTX_1_3_FW_EXPORT)
                        {
                            if (fskMsgvalues[highestfskmsg] >= 87 && fskMsgvalues[highestfskmsg] <= 205)
                                testStep_s_1.UpdateTestResult(TestResult.PASS);
                            else
                                testStep_s_1.UpdateTestResult(TestResult.FAIL);
                            testStep_s_1.UpdateTestDesc("Transmitter Operating Frequency is : " + fskMsgvalues[highestfskmsg].ToString("###.##") + "KHz, Limit[ 87 KHz ~ 205 KHz]. Measured at " + highestfskmsg.dStartTime.FormatTime());
                        }
                        else
                        {
                            if (fskMsgvalues[highestfskmsg] >= ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue && fskMsgvalues[highestfskmsg] <= ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue)
                                testStep_s_1.UpdateTestResult(TestResult.PASS);
                            else
                                testStep_s_1.UpdateTestResult(TestResult.FAIL);

                            testStep_s_1.UpdateTestDesc("Transmitter Operating Frequency is : " + fskMsgvalues[highestfskmsg].ToString("###.##") + "KHz, Limit[" + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue.ToString() + " KHz ~" + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue.ToString() + " KHz]  Measured at " + highestfskmsg.dStartTime.FormatTime());
                        }


                        qITestResult.AddTest(testStep_s_1, true);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Operating Frequency", highestfskmsg.dStartTime.ToString(), fskMsgvalues[highestfskmsg].ToString(), Measurement_Unit.KHz, "K"));

                        // Voltage is read again at the chosen message's start, giving the same
                        // value that won the selection above.
                        double dVr = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, highestfskmsg.dStartTime, 0.0001);
                        if (dVr < 3 || dVr > 9)
                        {
                            testStep_s_2.UpdateTestResult(TestResult.FAIL);
                            testStep_s_2.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + dVr.FormatVolt(3) + " Measured at " + highestfskmsg.dStartTime.FormatTime());

                        }
                        else
                        {

                            testStep_s_2.UpdateTestResult(TestResult.PASS);
                            testStep_s_2.UpdateTestDesc("TPR regulated Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + dVr.FormatVolt(3) + " Measured at " + highestfskmsg.dStartTime.FormatTime());
                        }
                        qITestResult.AddTest(testStep_s_2, true);
                    }
                    else
                    {
                        testStep_s_1.UpdateTestResult(TestResult.NotTested);
                        testStep_s_1.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required",-1);
                        qITestResult.AddTest(testStep_s_1, true);
                    }
                }
                else
                {
                    testStep_s_1.UpdateTestResult(TestResult.NotTested);
                    testStep_s_1.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required",-1);
                    qITestResult.AddTest(testStep_s_1, true);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId.ToString() + coilType.ToString() + " _ " + ex);
            }
        }

        /// <summary>
        /// Finds the first Control_Error immediately followed by a DIGITAL_PING whose stop is at
        /// least 0.042 after the Control_Error start. It averages the voltage at the Control_Error
        /// stop plus 0.04 over 0.001. Example: CE start 1.000, stop 1.010, ping stop 1.050 gives a
        /// difference of 0.050, so the sample is taken at 1.050. It returns -1 with time 0 when no
        /// pair qualifies.
        /// </summary>
        double dValidateRectifiedVoltage(List<QIMsg> qIMsgs, out double dmeasuredTime)
        {
            double dist = -1;
            dmeasuredTime = 0;
            // The bound Count - 1 keeps i + 1 in range; an empty or single-message list skips the
            // loop.
            for (int i = 0; i < qIMsgs.Count - 1; i++)
            {
                if (qIMsgs[i].msgType == MsgType.Control_Error)
                    if (i + 1 < qIMsgs.Count)
                    {
                        if (qIMsgs[i + 1].msgType == MsgType.DIGITAL_PING)
                        {
                            double dTimediff = qIMsgs[i + 1].dStopTime - qIMsgs[i].dStartTime;
                            // Pairs closer than 0.042 are skipped, and scanning continues to later
                            // pairs.
                            if (dTimediff >= 0.042)
                            {
                                // The average uses a 0.001 window here, wider than the 0.0001 used
                                // in the validation passes.
                                dist = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, qIMsgs[i].dStopTime + 0.04, 0.001);
                                dmeasuredTime = qIMsgs[i].dStopTime + 0.04;
                                break;
                            }
                        }
                    }
            }
            // -1 means no qualifying Control_Error and ping pair was found.
            return dist;
        }
        /// <summary>
        /// Builds the progress condition that waitforvalidMsgs in ExecuteTestcase waits on.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            // One DATA_MODULATION element with the PING_AVAILABLE decode; the two texts tell the
            // operator whether it has been seen yet.
            StatusMessageElement se1 = new StatusMessageElement(MsgType.DATA_MODULATION, true, 1, MsgDecodedEnum.PING_AVAILABLE);
            se1.strReceivedExpData = "Tester measured Operating Frequency.";
            se1.strNotreceivedExpData = "Tester yet to measure Operating Frequency, please adjust the coil !";
            statusMessageElements.Add(se1);
            
            // The list holds a single element, and 1 is passed alongside it to StatusMessage.
            return new StatusMessage(statusMessageElements, 1);
        }


    }
}
