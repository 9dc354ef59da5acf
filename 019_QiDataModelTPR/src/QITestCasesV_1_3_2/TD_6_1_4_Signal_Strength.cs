/*
 * Runs and grades a signal-strength test case for EPP transmitters that can deliver 8 W or more.
 * ExecuteTestcase checks that the test applies, drives the tester through a place-and-remove coil
 * sequence, waits for the expected messages and stores the captured traffic as a
 * QIvalidationhelper. ValidateTest then reads that stored capture back. It locates the
 * signal-strength phase and the ping phase before it, then grades four sub-results: T_start
 * timing, operating frequency, rectified voltage, and the delay from the end of the
 * signal-strength packet to the frequency measurement. Both methods depend on the shared tester
 * object ObjComm and on the validation list that ExecuteTestcase fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using TelroTra;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
public class TD_6_1_4_Signal_Strength:iTestCase
{
    #region Declarations
    /// <summary>
    /// Tester communication object. It is fetched in the constructor and used for running the
    /// capture and for every lookup made during validation.
    /// </summary>
    QI_TesterCommCfg m_ObjComm =null;
    /// <summary>
    /// Test definition and its result object. ExecuteTestcase and ValidateTest write results and
    /// descriptions into it.
    /// </summary>
    TestCaseDetails testObj=null;
    public TestCaseDetails testCase
    {
        get { return testObj;  }
        set { testObj = value; }
    }
    public QI_TesterCommCfg ObjComm
    {
        get { return m_ObjComm; }
        set { m_ObjComm = value; }
    }
    /// <summary>
    /// Captures collected by ExecuteTestcase. ValidateTest grades only the first entry.
    /// </summary>
    private List<QIvalidationhelper> _qivalidation=null;
    public List<QIvalidationhelper> qIvalidationhelpers
    {
        get { return _qivalidation; }
        set { _qivalidation = value; }
    }

    
    #endregion

    #region Functions
    /// <summary>
    /// Gets the tester object through GetTesterCommCfgObject and starts with an empty capture list,
    /// so ValidateTest marks Attention if no capture is ever added.
    /// </summary>
    public TD_6_1_4_Signal_Strength()
    {
        m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
        _qivalidation = new List<QIvalidationhelper>();
    }

    /// <summary>
    /// Runs the capture only for the EPP10 or EPP5_EPP10 profile with a potential power of at least
    /// 8W. Any other combination marks the test SKIPPED with the same explanation text.
    /// </summary>
    public bool ExecuteTestcase()
    {

        bool bRes = false;
        try
        {
            if (QIHelper._dutProfile == DutProfile.EPP10 || QIHelper._dutProfile == DutProfile.EPP5_EPP10)
            {
                if (CommonHelper.potentialPower >= PotentialPower._GreaterthanandEqualto8W)
                {
                    // Every Start_Service call made here is matched by the Stop_Service call
                    // below, whether or not the test is selected.
                    ObjComm.Start_Service(testCase.TestId.ToString());
                    if (testCase.TestResultObject.m_IsSelected)
                    {
                        string strUserMsg = "Monitor Picoscope application for Rectified Voltage and Operating Frequency exactly after 10ms of Signal Strength Packet.," + Environment.NewLine + "Update Measured values.";
                        string strUserinput = "Update Measured Rectified Voltage values ";
                        double dRecVolt = 0;
                        double dOperatingFreq = 0;
                        double frPacket = 0;

                        CoilType ECoilType = CoilType.OneXEPPPTx;
                        if (testCase.TestResultObject.m_IsSelected)
                        {
                            // Starts the test with coil type OneXEPPPTx and then asks the user to
                            // place and remove the receiver, which produces the ping and
                            // signal-strength traffic.
                            ObjComm.StartTestCase_V_1_3(4, CoilType.OneXEPPPTx);
                            ObjComm.Pol_UserInteractions(TestAction.Place, ECoilType, true, true);
                            ObjComm.Pol_UserInteractions(TestAction.Remove, ECoilType, true, true);
                            // Waits for the messages listed in AddStatusMsgs. The element messages
                            // from that list guide the user while the wait runs.
                            ObjComm.waitforvalidMsgs(10, 30, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                            // The whole set of updated messages becomes one capture tagged as a
                            // QiMeasurement subtest. ValidateTest reads this entry back as index
                            // 0.
                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.QiMeasurement, ECoilType));
                        }
                    }
                    ObjComm.Stop_Service(testCase.TestId.ToString());
                }
                else
                {
                    // The power-level check failed. The description names both conditions, the
                    // same as for the profile check below.
                    testObj.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                    testObj.TestResultObject.UpdateTestDesc("Test case is applicable only to PTx supports EPP with potential load power >= 8W.");
                }
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                testObj.TestResultObject.UpdateTestDesc("Test case is applicable only to PTx supports EPP with potential load power >= 8W.");
            }
        }
        catch (Exception ex)
        {
            // An exception is only logged, so no capture is added and the later ValidateTest
            // reports Attention unless the test was already SKIPPED.
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, testCase.TestId.ToString() + "-> ExecuteTestcase()" + ex);
        }
        return bRes;
    }

    /// <summary>
    /// Grades the first capture if one exists. With no capture, a test that was not skipped becomes
    /// Attention, while a SKIPPED result is left unchanged.
    /// </summary>
    public bool ValidateTest()
    {
        bool bRes = false;
        if (qIvalidationhelpers.Count > 0)
        {
            bRes = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
            // Writes the result back after the overload has added its sub-results. This lets the
            // result object refresh its overall state.
            testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
        }
        else if (testCase.TestResultObject.TestResult != TestResult.SKIPPED)
        {
            testCase.TestResultObject.UpdateTestResult(TestResult.Attention);
            testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
        }
        return bRes;
    }

    /// <summary>
    /// Grades one capture into four sub-results added to qITest. The optional frequency and voltage
    /// parameters are not read here. An early Attention return leaves out the sub-results that
    /// would have come later.
    /// </summary>
    public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper, double dOpepFeq=-1, double dRectVolt =-1)
    {
        bool bRes = false;
        try
        {
            QITestResult testTstart = new QITestResult("TD 6_1_4 : Verify T_start ", 1);
            QITestResult testOperationFreq = new QITestResult("TD 6_1_4 : Measure F(op) of AC signal ", 2);
            QITestResult vRTest = new QITestResult("TD 6_1_4 : Measure V(r) of DC signal ", 3);
            QITestResult Ptime = new QITestResult("TD 6_1_4 : Measurement of Frequency packet", 4);

            QIMsg ssmsgTPR = null;
            // The signal-strength phase must exist first, because its index is used to search
            // backwards for the ping phase.
            QIPhaseControl preCondtnphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.SignalStrengthPhase);
            if (preCondtnphase != null)
            {
                // Finds the ping phase that comes before the signal-strength phase. The
                // Signal_Strength packet is taken from this ping phase, not from the later phase.
                QIPhaseControl antiphase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Ping_Phase, preCondtnphase.index);
                if (antiphase != null)
                {

                    AssersionMsg frAssertion = null;

                    ssmsgTPR = ObjComm.objhelper.GetExpectedPacketfromPhase(antiphase, MsgType.Signal_Strength);
                    QIMsg f_oPacket = ObjComm.objhelper.GetExpectedPacketfromPhase(preCondtnphase, MsgType.T_StartPacket);
                    // Times are in seconds, so 0.018 allows 18 ms between the Signal_Strength
                    // packet and the T_StartPacket. The phase check below uses the same 18 limit.
                    ObjComm.objhelper.validateTimingbetweenMsgs(testTstart, ssmsgTPR, f_oPacket, 0.018);
                    ObjComm.objhelper.ValidateIdentificationAndConfigurationPhase(testTstart, preCondtnphase, new List<MsgType>() { MsgType.T_StartPacket, MsgType.Configuration }, 18, false, 1);
                    qITest.AddTest(testTstart);

                    //Operating Frequency
                    double dMsgdata = -1;
                    double dMsgdataTime = -1;

                    // Looks up the first frequency assertion tied to the signal-strength message
                    // index. A missing assertion stops validation with Attention, and no voltage
                    // or timing sub-result is added.
                    frAssertion = ObjComm.objhelper.GetFrequencymsg(qIvalidationhelper.FWassersionMsgs, ssmsgTPR.iMsgInd, out dMsgdataTime, MsgType.F_OperaptingPacketFSK);
                    if(frAssertion == null)
                    {
                        testOperationFreq.UpdateTestResult(TestResult.Attention);
                        testOperationFreq.UpdateTestDesc("Tester Failed to measure Frequency, verify signal and re-run if required.");
                        qITest.AddTest(testOperationFreq);
                        return bRes;
                    }
                    dMsgdata = frAssertion.F_operatingFreq_kHz;
                    // The range check is strict at both ends. A reading exactly equal to the
                    // lookup minimum or maximum counts as out of range and triggers the second
                    // lookup.
                    if (!(dMsgdata > ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue && dMsgdata < ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue))
                    {
                        // Second attempt, using the EPPoperatingFreqincase2 message type for the
                        // same signal-strength index.
                        frAssertion = ObjComm.objhelper.GetFrequencymsg(qIvalidationhelper.FWassersionMsgs, ssmsgTPR.iMsgInd, out dMsgdataTime, MsgType.EPPoperatingFreqincase2);
                        dMsgdata = frAssertion.F_operatingFreq_kHz;
                        if (!(dMsgdata > ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue && dMsgdata < ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue))
                        {
                            FSKEyeData fSKEyeDataFirstInstance = new FSKEyeData();
                            DataStreamService dataStreamService = DataStreamService.getDatastreamerServiceObj();

                            Dictionary<double, List<ushort>> frequencyGroups = new Dictionary<double, List<ushort>>();
                            // Last resort is to measure the frequency from raw coil-voltage
                            // samples, taken from the end of the signal-strength packet to the
                            // start of the first message in the signal-strength phase.
                            List<FSKEyeData> actionObj = dataStreamService.FormatFSKEyeData(ssmsgTPR.dStopTime, preCondtnphase.qIMsgs.First().dStartTime, out fSKEyeDataFirstInstance);

                            double dvoltage1 = -1;
                            QISignalLane objCLane1 = new QISignalLane();
                            Dictionary<AssersionMsg, double> packetFrequency = new Dictionary<AssersionMsg, double>();


                            frAssertion = ObjComm.objhelper.GetFrequencymsg(qIvalidationhelper.FWassersionMsgs, ssmsgTPR.iMsgInd, out dMsgdataTime, MsgType.EPPoperatingFreqincase2);
                            if (fSKEyeDataFirstInstance != null)
                            {
                                // Decodes the coil-voltage samples as 12-bit ADC values on channel
                                // 0, then loads them into a signal lane as one chunk that spans
                                // the whole buffer.
                                List<double> signalValues = AppFrameWork.FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(0, fSKEyeDataFirstInstance.CoilVoltage.ConvertAll(x => (ushort)x));
                                objCLane1.ReadSignal();
                                if (signalValues.Count > 0)
                                {
                                    objCLane1.m_Signal.DataChunkBuffer = signalValues.ToArray();
                                    objCLane1.m_Signal.MaxValue = signalValues.Max();
                                    objCLane1.m_Signal.MinValue = signalValues.Min();
                                    objCLane1.m_Signal.RecordLength = signalValues.Count();
                                    // The 240e-9 value is used as the time step between samples
                                    // for the edge and period calculation.
                                    objCLane1.m_Signal.SampleRate = 240e-9;
                                    objCLane1.m_Signal.ChunkEndIndex = signalValues.Count();
                                    objCLane1.m_Signal.ChunkStartIndex = 0;

                                    // Edge crossings are detected between the buffer's own maximum
                                    // and minimum, across all samples.
                                    objCLane1.UpdateEdgeCrossings(objCLane1.m_Signal.MaxValue, objCLane1.m_Signal.MinValue, 0, objCLane1.m_Signal.DataChunkBuffer.Length);

                                    // Resets the chunk bounds to the whole buffer before periods
                                    // are read from the detected edges.
                                    objCLane1.m_Signal.ChunkStartIndex = 0;
                                    objCLane1.m_Signal.ChunkEndIndex = signalValues.Count;

                                    List<PowerCycleTimeperiod> lstTimeperiod = objCLane1.GetTimePeriods();
                                    // The frequency is 1,000,000 divided by the value returned by
                                    // GetoperatingFreq for the measured periods. frAssertion still
                                    // comes from the second lookup and supplies the timestamps
                                    // used below.
                                    dMsgdata = 1000000 / objCLane1.GetoperatingFreq(lstTimeperiod);
                                }
                                else
                                {
                                    testOperationFreq.UpdateTestResult(TestResult.Attention);
                                    testOperationFreq.UpdateTestDesc("Tester Failed to measure Frequency, verify signal and re-run if required.");
                                    qITest.AddTest(testOperationFreq);
                                    return bRes;
                                }
                            }
                            else
                            {
                                testOperationFreq.UpdateTestResult(TestResult.Attention);
                                testOperationFreq.UpdateTestDesc("Tester Failed to measure Frequency, verify signal and re-run if required.");
                                qITest.AddTest(testOperationFreq);
                                return bRes;
                            }
                        }
                    }

                    // A value of -1 means no reading was taken, which gives Attention. A value of
                    // zero or below that is not -1 adds no frequency sub-result but lets
                    // validation continue.
                    if (dMsgdata == -1)
                    {
                        testOperationFreq.UpdateTestResult(TestResult.Attention);
                        testOperationFreq.UpdateTestDesc("Tester Failed to measure Frequency, verify signal and re-run if required.");
                        qITest.AddTest(testOperationFreq);
                        return bRes;
                    }

                    if (dMsgdata > 0)
                    {
                        // Uses the same strict range as the lookups above. For example, a lookup
                        // range of 110 to 148 fails a reading of exactly 148.
                        if (dMsgdata > ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue && dMsgdata < ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue) testOperationFreq.UpdateTestResult(TestResult.PASS); else testOperationFreq.UpdateTestResult(TestResult.FAIL);
                        testOperationFreq.UpdateTestDesc("Transmitter Operating Frequency is : " + dMsgdata.ToString("###.##") + "KHz, Limit [" + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue.ToString() + " KHz ~ " + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue.ToString() + " KHz]. Measured at " + StaticHelpers.FormatTime(frAssertion.dStartTime, Units.MILLI));
                        // Records the frequency in kHz, timestamped with the start of the
                        // frequency assertion.
                        ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Operating Frequency", frAssertion.dStartTime.ToString(), dMsgdata.ToString(), Measurement_Unit.KHz, "K"));
                        qITest.AddTest(testOperationFreq);

                    }

                    //Verify Rec voltage
                    double mVaverage = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(2, frAssertion.dStartTime, 0.0001);
                    String useranserMsg = StaticHelpers.FormatVolt(mVaverage, Units.milivolt);
                    // The rectified-voltage average is taken on channel 2 at the start of the
                    // frequency assertion. It passes for values from 3 to 9 inclusive, so 3.0
                    // passes and 9.01 fails.
                    if (mVaverage < 3 || mVaverage > 9)
                    {
                        vRTest.UpdateTestResult(TestResult.FAIL);
                        vRTest.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + useranserMsg + " Measured at " + StaticHelpers.FormatTime(frAssertion.dStartTime, Units.MILLI));
                    }
                    else
                    {
                        vRTest.UpdateTestResult(TestResult.PASS);
                        vRTest.UpdateTestDesc("TPR regulated Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + useranserMsg + " Measured at " + StaticHelpers.FormatTime(frAssertion.dStartTime, Units.MILLI));
                    }
                    // Links the voltage sub-result to the packet index and time span of the
                    // frequency assertion, so it can be found in the capture.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(vRTest, frAssertion.GlobalPktIndex, frAssertion.dStartTime, frAssertion.dStopTime);
                    ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", frAssertion.dStartTime.ToString(), mVaverage.ToString(), Measurement_Unit.Volt, "None"));

                    qITest.AddTest(vRTest);

                    //   Verify frequency Packets 
                    AppFrameWork.QIMsg objFMSG = ObjComm.objhelper.GetExpectedPacketfromPhase(antiphase, MsgType.Signal_Strength);
                    // The delay runs from the stop of the signal-strength packet to the start of
                    // the frequency assertion. For example, 0.5000 s to 0.5102 s gives 0.0102 s,
                    // inside the 9 to 11 ms window, so it passes.
                    double dTime = frAssertion.dStartTime - ssmsgTPR.dStopTime;
                    if (dTime >= 0.009 && dTime <= 0.011) Ptime.UpdateTestResult(TestResult.PASS); else Ptime.UpdateTestResult(TestResult.FAIL);
                    Ptime.UpdateTestDesc("Tester sent Freq packet at " + StaticHelpers.FormatTime((dTime), Units.MILLI) + " after stop bit of SS packet at " + StaticHelpers.FormatTime(ssmsgTPR.dStopTime, Units.MILLI));

                    qITest.AddTest(Ptime);


                }
                else
                {

                    // No ping phase comes before the signal-strength phase. Only an Attention
                    // frequency sub-result is added.
                    testOperationFreq.UpdateTestResult(TestResult.Attention);
                    testOperationFreq.UpdateTestDesc("BSUT not entered into Ping phase, verify setup and re-run");
                    qITest.AddTest(testOperationFreq);
                }
            }
            else
            {
                // No signal-strength phase was found, so only the T_start sub-result is added,
                // marked Attention.
                testTstart.UpdateTestResult(TestResult.Attention);
                testTstart.UpdateTestDesc("BSUT not entered into Identification and Configuration phase, verify setup and re-run");
                qITest.AddTest(testTstart);
            }
        }
        catch (Exception ex)
        {
            // Exceptions are logged. Any sub-results already added to qITest stay in place.
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, testCase.TestId.ToString() + " -> ValidateTest() "+ ex);
        }
        return bRes;
    }
    /// <summary>
    /// Builds the list of messages that waitforvalidMsgs watches for, each with the text shown to
    /// the user when it is received or still missing.
    /// </summary>
    public StatusMessage AddStatusMsgs()
    {
        List<StatusMessageElement> listelem = new List<StatusMessageElement>();
        // T_StartPacket is expected once with the false flag, matched on its preamble.
        StatusMessageElement Temp_elem_1 = new StatusMessageElement(MsgType.T_StartPacket, false, 1, MsgDecodedEnum.PREAMBLE);
        Temp_elem_1.strReceivedExpData = "Tester entered Identification and Configuration phase.";
        Temp_elem_1.strNotreceivedExpData = "Tester yet to enter Identification and Configuration phase, please adjust the coil !";
        listelem.Add(Temp_elem_1);

        // F_OperaptingPacketFSK is expected once with the true flag. It is the same message type
        // that ValidateTest tries first when it measures frequency.
        StatusMessageElement Temp_elem_3 = new StatusMessageElement(MsgType.F_OperaptingPacketFSK, true, 1, MsgDecodedEnum.PREAMBLE);
        Temp_elem_3.strReceivedExpData = "Tester measured Operating Frequency.";
        Temp_elem_3.strNotreceivedExpData = "Tester yet to measure Operating Frequency, please adjust the coil !";
        listelem.Add(Temp_elem_3);


        // The count of 2 passed here matches the two elements in the list.
        return new StatusMessage(listelem, 2);
    }

    #endregion
}
}
