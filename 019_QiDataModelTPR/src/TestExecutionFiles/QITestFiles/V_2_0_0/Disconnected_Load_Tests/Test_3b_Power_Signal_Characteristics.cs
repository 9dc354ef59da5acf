/*
 * Runs a power-signal test on a BSUT coil and grades two values from the capture: the transmitter
 * operating frequency against 87–205 and the rectified voltage against 3–9. ExecuteTestcase drives
 * the capture by starting the service, asking for a load change on each coil, waiting for firmware
 * messages and storing the captured set in qIvalidationhelpers. ValidateTest hands the first
 * stored capture to ValidateSubtest. ValidateSubtest finds the digital ping, picks one
 * rectified-voltage assertion by its averaged value, and adds a frequency sub-result and a voltage
 * sub-result. ReValidateSubtest grades the same way from operating-time assertions, and when the
 * frequency fails it clears the results and re-measures from the raw coil-voltage stream in
 * ValidateUsingDMAData. The multi-ping flag read in ExecuteTestcase is shared state that changes
 * how ValidateSubtest picks its sample.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using AppFrameWork;
using TelroTra;
using WelriNo;
using PacketModuleLib;
using QiDataResultsModel;

using Newtonsoft.Json;
using Microsoft.CSharp;

using QiDataModelTPR;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Disconnected_Load_Tests
{
    /// <summary>
    /// ExecuteTestcase fills the inherited qIvalidationhelpers list and ValidateTest reads it, so
    /// the capture has to run before validation.
    /// </summary>
    public class Test_3b_Power_Signal_Characteristics : TCExecutionAbstract
    {
        /// <summary>
        /// Set at the start of ExecuteTestcase from the tester configuration and read by
        /// ValidateSubtest to choose how a voltage sample is picked; if ValidateSubtest runs
        /// without a prior ExecuteTestcase, the flag keeps its default of false.
        /// </summary>
        private bool isMultiPingPtx = false;

        /// <summary>
        /// Captures packets for one run: start service, start collection, two load actions, wait
        /// for messages, snapshot them, stop service; validation happens later in ValidateTest.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool returnvalue = false;
            
            try
            {
                // Read here rather than at construction, so a configuration change between runs
                // takes effect on the next capture.
                isMultiPingPtx = AppController.projectConfiguration.TesterConfigurationModel.isPtxSupportsMultiPings;

                // The service is keyed by the test id, and the matching Stop_Service below uses
                // the same key.
                ObjComm.Start_Service(testCase.TestId.ToString(), null);

                // If the step is not selected, no helper is added, and ValidateTest then reports
                // NotTested with the "could not capture" text.
                if (testCase.TestResultObject.m_IsSelected)
                { //try to execute the step only if user selected this step;
                    String executionstep = "Monitor Picoscope application for Rectified Voltage and Operating Frequency excatly after 40ms of BSUT Digital Ping.," + Environment.NewLine + "Update Measured values.";
                    String UserinstructionHeader = "Update Measured Rectified Voltage values ";
                    double dRef = 0;
                    double dCapacitor = 0;
                    //Step 1:: BSUT initiate digital ping after user initiated short pulse from TPR side
                    double RectifiedVolt = -1;
                    if (testCase.TestResultObject.m_IsSelected)
                    {//try to execute the step only if user selected this step;
                        // Starts packet collection for the BSUT coil under the V_2_0_0 spec; the
                        // positional flags and counts are passed as they stand.
                        ObjComm.StartTestCase_V_1_3(1, CoilType.BSUT, SectionID.TPR_MFG_Power_Signaling_Subsection, false, true, null, false, -1, true, 0, false, false, -1, QISpecVersion.V_2_0_0); //start collecting packets
                        // The TPR side is asked to reduce load first and the BSUT side to increase
                        // load second; the capture is expected to include the digital ping that
                        // follows.
                        ObjComm.Pol_UserInteractions(TestAction.REDUCE_LOAD, CoilType.TPR, true, true);
                        ObjComm.Pol_UserInteractions(TestAction.INCREASE_LOAD, CoilType.BSUT, true, true);
                        // Blocks until the condition built by AddStatusMsgs is met or the wait
                        // limits in the first two arguments run out; iFWmsupdateCount is passed
                        // through unchanged.
                        ObjComm.waitforvalidMsgs(10, 60, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // Snapshots the messages collected so far together with the subtest enum
                        // and the BSUT coil; ValidateTest uses index 0, so this first helper is
                        // the one graded.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), testCase.TestResultObject.m_SubtestEnum, CoilType.BSUT));
                    }
                }
                ObjComm.Stop_Service(testCase.TestId.ToString(), null);

            }
            catch (Exception Ex)
            {
                // Any exception in capture is logged with the test id and is not rethrown, so the
                // caller still receives returnvalue.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId.ToString() +  " :  _ " + Ex);
            }
            // returnvalue is not set to true anywhere in this method; the useful output is the
            // helper added to qIvalidationhelpers.
            return returnvalue;

        }

        /// <summary>
        /// Grades the first captured helper, or marks the test NotTested when the capture produced
        /// nothing.
        /// </summary>
        public override bool ValidateTest()
        {
            bool ret_val = false;

            if (qIvalidationhelpers.Count > 0)
            {
                    QITestResult testResult = testCase.TestResultObject;
                    
                    // The helper's coilType_TPR is passed as the coil type; inside ValidateSubtest
                    // it only labels the voltage sub-result and the log text.
                    ValidateSubtest(testResult, qIvalidationhelpers[0], qIvalidationhelpers[0].coilType_TPR);
                    
                    // testResult is the same object as testCase.TestResultObject, so this writes
                    // back whatever overall result it holds after ValidateSubtest's AddTest calls.
                    testCase.TestResultObject.UpdateTestResult(testResult.TestResult);
            }
            else
            {
                // An empty helper list means ExecuteTestcase failed, or the step was not selected.
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            // ret_val stays false on both branches; the outcome lives in TestResultObject.
            return ret_val;
        }

        /// <summary>
        /// Alternative grading that uses OPERATING_TIME assertions as candidates and falls back to
        /// re-measuring from stream data in ValidateUsingDMAData when the frequency check fails;
        /// dRefVolt and doperFreq are not read.
        /// </summary>
        public bool ReValidateSubtest(QITestResult qITestResult, QIvalidationhelper QIpacketcollector, CoilType coilType, double dRefVolt = -1, double doperFreq = -1)
        {
            bool ret_val = false;
            
            try
            {
                // Two sub-results numbered 1 and 2; only the voltage name carries the coil type.
                QITestResult _FreqResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure F(op) of AC signal ", 1);
                QITestResult _RectResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure V(r) of DC signal #" + coilType.ToString(), 2);

                // Both lists come from the helper built at capture time: decoded Qi messages and
                // firmware assertion messages.
                List<QIMsg> qIMsgs = QIpacketcollector.qIMsgs;
                List<AssersionMsg> fWassersionMsgs = QIpacketcollector.FWassersionMsgs;
                
                //Step 1 :  Check whether Digital Ping messages were captured or not.
                QIMsg qImsg = ObjComm.objhelper.GetQImessage(qIMsgs, true, MsgType.RCVD_DIGITAL_PING, 0); //Get Digital ping QiMsg location from capture.
                // Without a captured digital ping, only a NotTested frequency sub-result is added
                // and no voltage sub-result is added.
                if (qImsg != null)
                {
                    double dFreq = -1;
                    AssersionMsg faMsg = null;
                    //Step 2 :  Check whether Frequency were captured or not.
                   faMsg = ObjComm.objhelper.GetFrequencymsg(fWassersionMsgs, qImsg.iMsgInd, out dFreq, MsgType.OPERATING_TIME);
                    
                    // Candidates are OPERATING_TIME assertions; the RECTIFIED_VOLTAGE set below is
                    // used only when this list is empty.
                    List<AssersionMsg> validAssertionmgs = fWassersionMsgs.FindAll(x => x.msgType == MsgType.OPERATING_TIME);
                    List<System.Tuple<double, double, AssersionMsg>> TupleofPowersignalDetails = new List<Tuple<double, double, AssersionMsg>>();
                    if (validAssertionmgs.Count > 0)
                    {
                        for (int i = 0; i < validAssertionmgs.Count; i++)
                        {
                            if (validAssertionmgs[i].msgType == MsgType.OPERATING_TIME)
                            {
                                // Each candidate is scored by GetAverageValue with a first
                                // argument of 2 at the assertion's start time; the tuple keeps
                                // that average, the start time and the assertion itself.
                                double value = (double)FWAppObj.FWHost.RTDataManager.GetAverageValue(2, validAssertionmgs[i].dStartTime);
                                TupleofPowersignalDetails.Add(new Tuple<double, double, AssersionMsg>(value, validAssertionmgs[i].dStartTime, validAssertionmgs[i]));
                            }
                        }
                    }
                    else
                    {
                        validAssertionmgs = fWassersionMsgs.FindAll(x => x.msgType == MsgType.RECTIFIED_VOLTAGE);
                        for (int i = 0; i < validAssertionmgs.Count; i++)
                        {
                            if (validAssertionmgs[i].msgType == MsgType.RECTIFIED_VOLTAGE)
                            {
                                double value = (double)FWAppObj.FWHost.RTDataManager.GetAverageValue(2, validAssertionmgs[i].dStartTime);
                                TupleofPowersignalDetails.Add(new Tuple<double, double, AssersionMsg>(value, validAssertionmgs[i].dStartTime, validAssertionmgs[i]));
                            }
                        }

                    }
                    Tuple<double, double, AssersionMsg> keyVal = null;

                    // maxval starts at 0 with a strict comparison, so a candidate is chosen only
                    // if its average is above zero, and a tie keeps the earlier one; averages 0,
                    // 5.1, 7.4 and 7.4 select the first 7.4.
                    double maxval = 0;
                    for (int i = 0; i < TupleofPowersignalDetails.Count; i++)
                    {
                        //consider the values read after the rectified Voltage/Power signal values was >0
                        if (TupleofPowersignalDetails[i].Item1 > maxval)
                        {
                            keyVal = TupleofPowersignalDetails[i];
                            maxval = TupleofPowersignalDetails[i].Item1;
                            // faMsg is replaced by the chosen candidate, so the frequency graded
                            // below comes from the same assertion as the voltage.
                            faMsg = TupleofPowersignalDetails[i].Item3;
                        }
                    }
                    // When no candidate averaged above zero, the assertion from GetFrequencymsg is
                    // used, and its own average becomes the voltage even if that average is zero
                    // or negative.
                    if (keyVal == null && faMsg != null)
                    {
                        double value = (double)FWAppObj.FWHost.RTDataManager.GetAverageValue(2, faMsg.dStartTime);
                        keyVal = new Tuple<double, double, AssersionMsg>(value, faMsg.dStartTime, faMsg);
                    }
                    // No usable assertion means NotTested and an early return, which also skips
                    // the DMA re-measurement at the end of the method.
                    if (faMsg == null)
                    {
                        _FreqResult.UpdateTestResult(TestResult.NotTested);
                        _FreqResult.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required");
                        qITestResult.AddTest(_FreqResult, true);
                        
                        ret_val = false;
                        return ret_val;
                    }
                    // The frequency is taken from the assertion's firmware field; the out value
                    // from GetFrequencymsg is discarded.
                    dFreq = faMsg.F_operatingFreq_kHz; //take  figure only from firmware

                    // -1 is the "not measured" value, and it is graded NotTested rather than FAIL.
                    if (dFreq == -1)
                    {
                        _FreqResult.UpdateTestResult(TestResult.NotTested);
                        _FreqResult.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required");
                        qITestResult.AddTest(_FreqResult, true);
                        
                        ret_val = false;
                        return ret_val;
                    }
                    // Checking Coil frequency with limits.
                    if (dFreq >= (double)87.0 && dFreq <= (double)205.0)
                        _FreqResult.UpdateTestResult(TestResult.PASS);
                    else
                        _FreqResult.UpdateTestResult(TestResult.FAIL);


                    // The "###.##" format prints up to two decimals and drops trailing zeros, so
                    // 140.5 prints as "140.5".
                    _FreqResult.UpdateTestDesc("Transmitter Operating Frequency is : " + dFreq.ToString("###.##") + "kHz, Limit[ 87 kHz" +
                                                                                                " ~ 205 kHz]. Measured at " + StaticHelpers.FormatTime(faMsg.dStartTime));
                    // Records the frequency with the assertion start time as text. Unlike
                    // ValidateSubtest, this path does not map packet index and timing onto the
                    // frequency result.
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Transmitter_Operating_Frequency, faMsg?.dStartTime.ToString(), dFreq, Measurement_Unit.Hertz, Measurement_Unit_Prefix.kilo));
                    qITestResult.AddTest(_FreqResult, true);
						

                    //Recifited voltage= (Rcoil/DCcurrent)*increase in Resistance or (Voltage coil/DC current-R coil)*sense resistance.
                    //Get the rectified value set at this mark.
                    if (keyVal != null)
                    {
                        double dVRect = -1;
                        AssersionMsg aMsg = keyVal.Item3;
                        // The limits are inclusive: 3.0 and 9.0 pass, while 2.99 or 9.01 fail.
                        dVRect = keyVal.Item1;
                        //measured value is within the limit or not
                        if (dVRect < 3 || dVRect > 9)
                        { //if invalid or less than start impedance value
                            _RectResult.UpdateTestResult(TestResult.FAIL);
                            _RectResult.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(dVRect) + "Measured at " + StaticHelpers.FormatTime(aMsg.dStartTime));
                            
                        }
                        else
                        {
                             _RectResult.UpdateTestResult(TestResult.PASS);
                           _RectResult.UpdateTestDesc("TPR regulated Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(dVRect) + "Measured at " + StaticHelpers.FormatTime(aMsg.dStartTime));
                        }
                        
                        // Start time is passed as both start and stop, so the voltage result
                        // points at a single instant.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(_RectResult, aMsg.GlobalPktIndex, aMsg.dStartTime, aMsg.dStartTime);
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Regulated_Rectification_Voltage, aMsg?.dStartTime.ToString(), dVRect, Measurement_Unit.Volt, Measurement_Unit_Prefix.milli));
                        

                    }
                    // Added even when keyVal is null, in which case the voltage sub-result carries
                    // no pass or fail update from this method.
                    qITestResult.AddTest(_RectResult, true);


                }
                else
                {
                    _FreqResult.UpdateTestResult(TestResult.NotTested);
                    _FreqResult.UpdateTestDesc("BSUT could not initiated Digital Ping, verify capture and re-run if required.");
                    qITestResult.AddTest(_FreqResult, true);

                }
                // Only a FAIL frequency triggers the stream-based retry; a NotTested frequency on
                // the no-ping branch does not.
                if (_FreqResult.TestResult == TestResult.FAIL)
                {
                    // Clears the sub-results just added, so the retry's results replace them
                    // instead of sitting alongside them.
                    qITestResult.ResetTestResults();
                    ValidateUsingDMAData(qITestResult, QIpacketcollector, coilType);
                }


            }
            catch (Exception ex)
            {
                // Errors are logged with the test id and coil type, and any sub-results already
                // added stay in place.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId.ToString() + coilType.ToString() + " _ " + ex);
            }
            return ret_val;
        }

        /// <summary>
        /// Main grading path used by ValidateTest: RECTIFIED_VOLTAGE assertions are the candidates,
        /// and the multi-ping flag decides which one is taken; dRefVolt and doperFreq are not read.
        /// </summary>
        public bool ValidateSubtest(QITestResult qITestResult, QIvalidationhelper QIpacketcollector, CoilType coilType, double dRefVolt = -1, double doperFreq = -1)
        {
            bool ret_val = false;
            
            try
            {
                QITestResult _FreqResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure F(op) of AC signal ", 1);
                QITestResult _RectResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure V(r) of DC signal #" + coilType.ToString(), 2);

                List<QIMsg> qIMsgs = QIpacketcollector.qIMsgs;
                List<AssersionMsg> fWassersionMsgs = QIpacketcollector.FWassersionMsgs;

                //Step 1 :  Check whether Digital Ping messages were captured or not.
                QIMsg qImsg = ObjComm.objhelper.GetQImessage(qIMsgs, true, MsgType.RCVD_DIGITAL_PING, 0); //Get Digital ping QiMsg location from capture.
                // A missing digital ping leads to a single NotTested frequency sub-result, with no
                // voltage sub-result.
                if (qImsg != null)
                {
                    double dFreq = -1;
                    // faMsg keeps the GetFrequencymsg result only if the selection loop below
                    // picks nothing.
                    AssersionMsg faMsg = null;
                    //Step 2 :  Check whether Frequency were captured or not.
                  faMsg = ObjComm.objhelper.GetFrequencymsg(fWassersionMsgs, qImsg.iMsgInd, out dFreq,  MsgType.RECTIFIED_VOLTAGE);
                    List<AssersionMsg> validAssertionmgs = fWassersionMsgs.FindAll(x => x.msgType == MsgType.RECTIFIED_VOLTAGE);
                    List<System.Tuple<double, double, AssersionMsg>> measureSignals = new List<Tuple<double, double, AssersionMsg>>();
                   
                        // Each candidate is scored by GetAverageValue with a first argument of 2
                        // at its start time.
                        validAssertionmgs = fWassersionMsgs.FindAll(x => x.msgType == MsgType.RECTIFIED_VOLTAGE);
                        for (int i = 0; i < validAssertionmgs.Count; i++)
                        {
                            if (validAssertionmgs[i].msgType == MsgType.RECTIFIED_VOLTAGE)
                            {
                                double value = (double)FWAppObj.FWHost.RTDataManager.GetAverageValue(2, validAssertionmgs[i].dStartTime);
                                measureSignals.Add(new Tuple<double, double, AssersionMsg>(value, validAssertionmgs[i].dStartTime, validAssertionmgs[i]));
                            }
                        }
                    
                    Tuple<double, double, AssersionMsg> keyVal = null;

                    // Two strategies share this loop. In multi-ping mode, candidates are taken in
                    // order and the loop stops at the first average strictly between 3 and 9;
                    // otherwise, the largest average above 0 wins. Averages 0.5, 6.2 and 7.0 pick
                    // 6.2 in multi-ping mode and 7.0 otherwise.
                    double maxval = 0;
                    for (int i = 0; i < measureSignals.Count; i++)
                    {
                        //consider the values read after the rectified Voltage/Power signal values was >0
                        if (isMultiPingPtx)
                        {
                            keyVal = measureSignals[i];
                            maxval = measureSignals[i].Item1;
                            faMsg = measureSignals[i].Item3;

                            // The bounds are strict, so an average of exactly 3 or 9 does not stop
                            // the loop even though the voltage check below would pass it; when no
                            // value qualifies, the last candidate is kept, so 10 then 12 ends on
                            // 12 and fails.
                            if (maxval > 3 && maxval < 9)
                            {
                                break;
                            }
                        }
                        else if (measureSignals[i].Item1 > maxval)
                        {
                            keyVal = measureSignals[i];
                            maxval = measureSignals[i].Item1;
                            faMsg = measureSignals[i].Item3;
                        }
                    }
                    // When there are no candidates, or none above zero in the non-multi-ping case,
                    // the GetFrequencymsg assertion is scored at its start time instead.
                    if (keyVal == null && faMsg != null)
                    {
                        double value = (double)FWAppObj.FWHost.RTDataManager.GetAverageValue(2, faMsg.dStartTime);
                        keyVal = new Tuple<double, double, AssersionMsg>(value, faMsg.dStartTime, faMsg);
                    }
                    // With no assertion at all, the method reports NotTested and returns without
                    // adding a voltage sub-result.
                    if (faMsg == null)
                    {
                        _FreqResult.UpdateTestResult(TestResult.NotTested);
                        _FreqResult.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required");
                        qITestResult.AddTest(_FreqResult, true);
                       
                        ret_val = false;
                        return ret_val;
                    }
                    // The frequency comes from the chosen assertion's firmware field, so it
                    // belongs to the same sample as the voltage.
                    dFreq = faMsg.F_operatingFreq_kHz; //take  figure only from firmware

                    // -1 marks a frequency that was not measured and is graded NotTested.
                    if (dFreq == -1)
                    {
                        _FreqResult.UpdateTestResult(TestResult.NotTested);
                        _FreqResult.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required");
                        qITestResult.AddTest(_FreqResult, true);
                       
                        ret_val = false;
                        return ret_val;
                    }
                    // Checking Coil frequency with limits.
                    if (dFreq >= (double)87.0 && dFreq <= (double)205.0)
                        _FreqResult.UpdateTestResult(TestResult.PASS);
                    else
                        _FreqResult.UpdateTestResult(TestResult.FAIL);

                    _FreqResult.UpdateTestDesc("Transmitter Operating Frequency is : " + dFreq.ToString("###.##") + "kHz, Limit[ 87 kHz" +
                                                                                                " ~ 205 kHz]. Measured at " + StaticHelpers.FormatTime(faMsg.dStartTime));
                   // The frequency result is mapped to the assertion's start and stop times,
                   // whereas the voltage result below uses the start time for both.
                   ModuleHelperTPR.Map_TestResult_Index_Timing(_FreqResult, faMsg.GlobalPktIndex, faMsg.dStartTime, faMsg.dStopTime);
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Transmitter_Operating_Frequency, faMsg?.dStartTime.ToString(), dFreq, Measurement_Unit.Hertz, Measurement_Unit_Prefix.kilo));
                    
                    // The frequency sub-result is added before the voltage sub-result, which keeps
                    // the order 1 then 2.
                    qITestResult.AddTest(_FreqResult, true);
                    //Recifited voltage= (Rcoil/DCcurrent)*increase in Resistance or (Voltage coil/DC current-R coil)*sense resistance.
                    //Get the rectified value set at this mark.
                    if (keyVal != null)
                    {
                        double dVRect = -1;
                        AssersionMsg aMsg = keyVal.Item3;
                        dVRect = keyVal.Item1;
                        //measured value is within the limit or not
                        if (dVRect < 3 || dVRect > 9)
                        { //if invalid or less than start impedance value
                            _RectResult.UpdateTestResult(TestResult.FAIL);
                            _RectResult.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(dVRect) + "Measured at " + StaticHelpers.FormatTime(aMsg.dStartTime));

                        }
                        else
                        {
                            _RectResult.UpdateTestResult(TestResult.PASS);
                            _RectResult.UpdateTestDesc("TPR regulated Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(dVRect) + "Measured at " + StaticHelpers.FormatTime(aMsg.dStartTime));
                        }
                        
                        ModuleHelperTPR.Map_TestResult_Index_Timing(_RectResult, aMsg.GlobalPktIndex, aMsg.dStartTime, aMsg.dStartTime);
                        // Records the chosen average against the assertion start time.
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Regulated_Rectification_Voltage, aMsg?.dStartTime.ToString(), dVRect, Measurement_Unit.Volt, Measurement_Unit_Prefix.milli));
                       

                    }
                    // Added even if keyVal is null, in which case it has no pass or fail set here.
                    qITestResult.AddTest(_RectResult, true);


                }
                else
                {
                    _FreqResult.UpdateTestResult(TestResult.NotTested);
                    _FreqResult.UpdateTestDesc("BSUT could not initiated Digital Ping, verify capture and re-run if required.");
                    qITestResult.AddTest(_FreqResult, true);


                }


            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId.ToString() + coilType.ToString() + " _ " + ex);
            }
            return ret_val;
        }

        /// <summary>
        /// Re-measures the frequency from raw coil-voltage samples between each digital-ping set
        /// and clear, picks the sequence with the highest averaged value, and grades frequency and
        /// voltage from that sequence.
        /// </summary>
        private void ValidateUsingDMAData(QITestResult qITestResult, QIvalidationhelper QIpacketcollector, CoilType coilType, double dRefVolt = -1, double doperFreq = -1)
        {
            bool ret_val = false;
            // These sub-results are fresh objects, because the caller has already reset the
            // earlier ones.
            QITestResult _FreqResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure F(op) of AC signal ", 1);
            QITestResult _RectResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure V(r) of DC signal #" + coilType.ToString(), 2);

            try
            {
                DataStreamService streamservice = DataStreamService.getDatastreamerServiceObj(false);

                double dFreq = -1;
                double dVoltage = -1;
                AssersionMsg atMsg = null;

                // One signal lane is reused for every sequence; ReadSignal runs before each refill
                // so that values from the previous sequence are replaced.
                QISignalLane m_SignalLane = new QISignalLane();
                // Keyed by the middle message of each sequence, and holds the frequency computed
                // from that sequence's window.
                Dictionary<iMsg, double> measuredfreqsandMsgs = new Dictionary<iMsg, double>();
                //Step 1 :  Check for the BSUT to be commanded the test tones or not.
                List<List<iMsg>> Imsgs = ObjComm.objhelper.GetListOfImsgSequencefromList(QIpacketcollector, new List<MsgType>() { MsgType.RCVD_DIGITAL_PING, MsgType.OPERATING_TIME, MsgType.CLR_DIGITAL_PING });
                foreach (List<iMsg> m1 in Imsgs)
                {
                    FSKEyeData aNew = new FSKEyeData();
                    // The window runs from the end of the first message to the start of the last,
                    // so it covers only the samples in between.
                    streamservice.FormatFSKEyeData(m1.First().dStopTime, m1.Last().dStartTime, out aNew);
                    if (aNew != null)
                    {
                        // CoilVoltage is narrowed element by element to UInt16 before decoding
                        // with a first argument of 0.
                        List<double> RtdiD = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(0, aNew.CoilVoltage.ConvertAll(x => (UInt16)x));
                        m_SignalLane.ReadSignal();
                        // An empty decode is skipped with no sub-result, so only the remaining
                        // sequences can contribute.
                        if (RtdiD.Count > 0)
                        {
                            m_SignalLane.m_Signal.DataChunkBuffer = RtdiD.ToArray();
                            m_SignalLane.m_Signal.MaxValue = RtdiD.Max();
                            m_SignalLane.m_Signal.MinValue = RtdiD.Min();
                            m_SignalLane.m_Signal.RecordLength = RtdiD.Count();
                            // The sample rate is set to 240 divided by 1e9, which is 2.4e-7.
                            m_SignalLane.m_Signal.SampleRate = (double)(240) / 1000000000;

                            m_SignalLane.m_Signal.ChunkEndIndex = RtdiD.Count();
                            m_SignalLane.m_Signal.ChunkStartIndex = 0;
                            // Edge crossings are computed over the whole buffer, from index 0 to
                            // its length, using the buffer's max and min as the swing.
                            m_SignalLane.UpdateEdgeCrossings(m_SignalLane.m_Signal.MaxValue, m_SignalLane.m_Signal.MinValue, m_SignalLane.m_Signal.ChunkStartIndex, m_SignalLane.m_Signal.DataChunkBuffer.Length);
                            m_SignalLane.m_Signal.ChunkStartIndex = 0;
                            m_SignalLane.m_Signal.ChunkEndIndex = RtdiD.Count;
                            List<PowerCycleTimeperiod> cyclesforEachPower = m_SignalLane.GetTimePeriods();
                            // The frequency is 1,000,000 divided by the value from
                            // GetoperatingFreq; a return of 8000 gives 125, and a return of 0
                            // gives infinity, which then fails the range check.
                            dFreq = (1000000) / m_SignalLane.GetoperatingFreq(cyclesforEachPower);
                            // m1[1] needs at least two messages in the sequence; a repeated key
                            // throws ArgumentException, which the outer catch logs, and that ends
                            // the whole method.
                            measuredfreqsandMsgs.Add(m1[1], dFreq);
                        }
                    }
                    else
                    {
                        // A null stream result adds a NotTested frequency sub-result for this
                        // sequence, so several failing sequences add several of them.
                        _FreqResult.UpdateTestResult(TestResult.NotTested);
                        _FreqResult.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required");
                        qITestResult.AddTest(_FreqResult, true);

                    }

                }


                if (measuredfreqsandMsgs.Count > 0)
                {
                    iMsg kMsg = null;
                    double t1 = 0;
                    // The winner is the key with the largest positive average at its start time;
                    // if every average is zero or below, kMsg stays null.
                    foreach (KeyValuePair<iMsg, double> k1 in measuredfreqsandMsgs)
                    {
                        dVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, k1.Key.dStartTime);
                        if (dVoltage > t1)
                        {
                            t1 = dVoltage;
                            kMsg = k1.Key;
                        }
                    }
                    if (kMsg != null)
                    {
                        // The same inclusive 87–205 limits as the firmware path, applied to the
                        // stream-derived value.
                        if (measuredfreqsandMsgs[kMsg] >= 87 && measuredfreqsandMsgs[kMsg] <= 205)
                            _FreqResult.UpdateTestResult(TestResult.PASS);
                        else
                            _FreqResult.UpdateTestResult(TestResult.FAIL);
                        _FreqResult.UpdateTestDesc("Transmitter Operating Frequency is : " + measuredfreqsandMsgs[kMsg].ToString("###.##") + "kHz, Limit[ 87 kHz" +
                                                                                                                                " ~ 205 kHz]. Measured at " + StaticHelpers.FormatTime(kMsg.dStartTime));
                        qITestResult.AddTest(_FreqResult, true);
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Transmitter_Operating_Frequency, kMsg?.dStartTime.ToString(), measuredfreqsandMsgs[kMsg], Measurement_Unit.Hertz, Measurement_Unit_Prefix.kilo));
                       



                        //we got measured values at right place, so lets move on to get measured rectified voltage

                        dVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, kMsg.dStartTime);

                        // The voltage is read again at the winning message's start time and must
                        // lie within 3 to 9, inclusive.
                        if (dVoltage < 3 || dVoltage > 9)
                        { //if invalid or less than start impedance value
                            _RectResult.UpdateTestResult(TestResult.FAIL);
                            _RectResult.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(dVoltage) + " Measured at " + StaticHelpers.FormatTime(kMsg.dStartTime));

                        }
                        else
                        {
                            _RectResult.UpdateTestResult(TestResult.PASS);
                            _RectResult.UpdateTestDesc("TPR regulated Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(dVoltage) + " Measured at " + StaticHelpers.FormatTime(kMsg.dStartTime));
                        }

                        // Unlike the firmware paths, no voltage measurement or timing map is
                        // recorded here.
                        qITestResult.AddTest(_RectResult, true);


                    }
                    else
                    {
                        // Reached when no sequence averaged above zero.
                        _FreqResult.UpdateTestResult(TestResult.NotTested);
                        _FreqResult.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required");
                        qITestResult.AddTest(_FreqResult, true);

                    }

                }
                else
                {
                    // No sequence produced a frequency, either because none matched or because
                    // every decode was empty or failed.
                    _FreqResult.UpdateTestResult(TestResult.NotTested);
                    _FreqResult.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required");
                    qITestResult.AddTest(_FreqResult, true);

                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId.ToString() + coilType.ToString() + " _ " + ex);
            }
        }

       

        /// <summary>
        /// Finds the first digital ping directly followed by its clear, and averages a short window
        /// a fixed offset after the ping ends; it returns -1 with time 0 when no such pair exists.
        /// </summary>
        private double dValidateRectifiedVoltage(List<QIMsg> qIMsgs, out double dmeasuredTime)
        {
            double dVmeasured = -1;
            dmeasuredTime = 0;
            // Stopping at Count - 1 keeps i + 1 in range, so the last message is looked at only as
            // the follower of a pair.
            for (int i = 0; i < qIMsgs.Count - 1; i++)
            {
                if (qIMsgs[i].msgType == MsgType.RCVD_DIGITAL_PING)
                {
                    if (i + 1 < qIMsgs.Count)
                    {
                        if (qIMsgs[i + 1].msgType == MsgType.CLR_DIGITAL_PING)
                        {
                            // Measured from the ping's start to the clear's stop; a ping starting
                            // at 1.000 with a clear ending at 1.050 gives 0.050, which passes the
                            // 0.042 threshold.
                            double difference = qIMsgs[i + 1].dStopTime - qIMsgs[i].dStartTime;
                            if (difference >= 0.042)
                            {
                                // The average is taken at the ping stop plus 0.04, with 0.001 as
                                // the third argument, and that same time is returned through
                                // dmeasuredTime.
                                dVmeasured = (double)FWAppObj.FWHost.RTDataManager.GetAverageValue(2, qIMsgs[i].dStopTime + 0.04, 0.001);
                                dmeasuredTime = qIMsgs[i].dStopTime + 0.04;
                                // Only the first qualifying pair is used.
                                break;

                            }
                        }
                    }

                }

            }
            return dVmeasured;
        }

        /// <summary>
        /// Builds the wait condition for ExecuteTestcase: one expected element, with the texts
        /// shown depending on whether it has been received yet.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> messageElements = new List<StatusMessageElement>();
            // Expects a RECTIFIED_VOLTAGE message decoded as TRANSMITTER_OPERATING_TIME, with the
            // flag and count passed as they stand.
            StatusMessageElement stopchargerequestMsg = new StatusMessageElement(MsgType.RECTIFIED_VOLTAGE, true, 1, MsgDecodedEnum.TRANSMITTER_OPERATING_TIME);
            stopchargerequestMsg.strReceivedExpData = "Tester measured Operating Frequency.";
            stopchargerequestMsg.strNotreceivedExpData = "Tester yet to measure Operating Frequency, please adjust the coil !";
            messageElements.Add(stopchargerequestMsg);

            return new StatusMessage(messageElements);
        }
    }
}
