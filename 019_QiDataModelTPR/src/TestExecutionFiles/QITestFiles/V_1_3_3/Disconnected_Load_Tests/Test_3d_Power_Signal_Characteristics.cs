/*
 * Runs one disconnected-load test case that captures a BSUT digital ping into a receiver coil and
 * grades two readings from the capture: the transmitter operating frequency against a
 * per-transmitter limit, and the rectified voltage against a fixed 3 V to 9 V window.
 * ExecuteTestcase drives the bench through remove, wait, place and wait-for-packets steps, then
 * stores the captured messages as a QIvalidationhelper. ValidateTest passes the first stored
 * helper to ValidateSubtest. ValidateSubtest pairs FREQUENCY_7_7 packets with averaged voltages.
 * ReValidateSubtest does the same with a FREQUENCY_3_7 preference and, when its frequency row
 * fails, redoes the work from raw FSK eye data in ValidateUsingDMAData. The isMultiPingPtx flag is
 * set by PreExecutionCheck and ExecuteTestcase and read during validation.
 */
using AppFrameWork;
using TelroTra;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Disconnected_Load_Tests
{
    /// <summary>
    /// Test case for the power signal characteristics check; execution fills the inherited
    /// qIvalidationhelpers list, and the validation methods add frequency and rectifier result rows
    /// to a QITestResult.
    /// </summary>
    public class Test_3d_Power_Signal_Characteristics : TCExecutionAbstract
    {
        /// <summary>
        /// Copied from the tester configuration before execution; in ValidateSubtest it makes the
        /// voltage search stop at the first new maximum that falls strictly inside 3 V to 9 V.
        /// </summary>
        bool isMultiPingPtx = false;

        /// <summary>
        /// Captures the ping sequence and queues it for ValidateTest; the capture service is
        /// started first and stopped last so the messages gathered in between belong to this test
        /// id.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bRetVal = false;

            try
            {
                // Read again here as well as in PreExecutionCheck, so the flag matches the
                // configuration at the moment of capture.
                isMultiPingPtx = AppController.projectConfiguration.TesterConfigurationModel.isPtxSupportsMultiPings;

                //
                //...Start the service to capture the specified packet messages
                //
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 100);
                // Nothing is captured for a test that is not selected, which leaves
                // qIvalidationhelpers empty, and ValidateTest then reports Undefined.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    //...Monitor Picoscope application for Rectified Voltage and Operating Frequency excatly after 40ms of BSUT Digital Ping.
                    string strSequence = "Monitor Picoscope application for Rectified Voltage and Operating Frequency excatly after 40ms of BSUT Digital Ping.," + Environment.NewLine + "Update Measured values.";
                    string strDescription = "Update Measured Rectified Voltage values ";
                    double dPactValue = 0.0;
                    double dRVactValue = 0.0;
                    double dOptvactValue = -1;
                    if (testCase.TestResultObject.m_IsSelected)
                    {
                        // Sets up the bench for the Reg_1 coil and spec version 1.3.3 before any
                        // user interaction is requested.
                        ObjComm.StartTestCase_V_1_3(1, CoilType.Reg_1, SectionID._2_1, false, true, null, false, -1, true, 0, false, false, -1, QISpecVersion.VERSION_1_3_3);
                        //...Send REMOVE command to BSUT
                        ObjComm.Pol_UserInteractions(TestAction.REMOVE, CoilType.Rp_0, true, true, false);

                        // The fixed 500 wait between REMOVE and PLACE separates the two steps in
                        // the capture, and AddStatusMsgs supplies the FREQUENCY_7_7 prompt shown
                        // while waiting.
                        ObjComm.WaitFor(500, null, false, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        //...Send PLACE command to BSUT
                        ObjComm.Pol_UserInteractions(TestAction.PLACE, CoilType.Reg_1, true, true, false);
                        // Waits for valid messages with the same status prompt, so the operator is
                        // told to adjust the coil until an operating frequency has been measured.
                        ObjComm.waitforvalidMsgs(10, 60, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // Getupdatedmsgs is read only after the wait, so the helper holds
                        // everything gathered since the service started, tagged with the subtest
                        // and the Reg_1 coil.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), testCase.TestResultObject.m_SubtestEnum, CoilType.Reg_1));
                    }
                }

                //
                //...Stop the capture service
                //
                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            }
            catch (Exception ex)
            {
                // Any failure in the steps above is only logged with the test id; no helper is
                // added on that path, so validation falls into its Undefined branch.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId.ToString() + " :  _ " + ex);
            }
            return bRetVal;
        }

        /// <summary>
        /// Grades the capture from the first helper only, passing -1 for both optional reference
        /// values, which ValidateSubtest never reads.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bRetVal = false;
            // An empty list means the capture did not complete, so the result is Undefined and the
            // operator is asked to check the setup rather than being shown a fail.
            if (qIvalidationhelpers.Count > 0)
            {
                    // ValidateSubtest adds its rows to this object, and its resulting TestResult
                    // is then written back as the case result.
                    QITestResult m_testcasevalidateobj = testCase.TestResultObject;
                    ValidateSubtest(m_testcasevalidateobj, qIvalidationhelpers[0], qIvalidationhelpers[0].coilType_TPR, -1, -1);
                    testCase.TestResultObject.UpdateTestResult(m_testcasevalidateobj.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Undefined);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return bRetVal;
        }

        /// <summary>
        /// Like ValidateSubtest, but it prefers FREQUENCY_3_7 packets and falls back to
        /// FREQUENCY_7_7 only when none exist; if the frequency row fails, it clears the results
        /// and regrades from raw eye data in ValidateUsingDMAData.
        /// </summary>
        public bool ReValidateSubtest(QITestResult qITestResult, QIvalidationhelper QIpacketcollector, CoilType coilType, double dRefVolt = -1, double doperFreq = -1) // Should be move from Re-Validate
        {
            bool bretVal = false;

            try
            {
                // Two result rows are built up front: row 1 for operating frequency and row 2 for
                // rectified voltage, the second labelled with the coil type.
                QITestResult _3dTransmitter = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure F(op) of AC signal ", 1);
                QITestResult _3dRectifier = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure V(r) of DC signal #" + coilType.ToString(), 2);

                // qIMsgs is used only to find the digital ping, while the assertion messages
                // supply the frequency packets and their time stamps.
                List<QIMsg> qIMsgs = QIpacketcollector.qIMsgs;
                List<AssersionMsg> FWassersionMsgs = QIpacketcollector.FWassersionMsgs;

                //
                // Regulated Rectifier voltage at Coil V(r) power signal validation
                //
                QIMsg iQImsg_dgPing = ObjComm.objhelper.GetQImessage(qIMsgs, true, MsgType.DIGITAL_PING, MsgCategory.FIXEDPOINT);
                // Without a digital ping there is nothing to measure against, so only an Undefined
                // frequency row is added and the method returns early.
                if (iQImsg_dgPing != null)
                {
                    double foperatingkHz = -1;
                    AssersionMsg frequencypacket = null;
                    double frequencyEndTime = -1;
                    // ...Valid packets
                    frequencypacket = ObjComm.objhelper.GetFrequencymsg(FWassersionMsgs, iQImsg_dgPing.iMsgInd, out frequencyEndTime, MsgType.FREQUENCY_3_7);

                    // Every FREQUENCY_3_7 packet is a voltage candidate, not only the one
                    // GetFrequencymsg picked after the ping.
                    List<AssersionMsg> rectastemsg = FWassersionMsgs.FindAll(x => x.msgType == MsgType.FREQUENCY_3_7); //...Regulated Rectifier voltage at Coil

                    List<Tuple<double, double, AssersionMsg>> validrectifiedvoltages = new List<Tuple<double, double, AssersionMsg>>();
                    // The FREQUENCY_7_7 list is used only when there are no 3.7 packets at all;
                    // the two kinds are never mixed in one candidate list.
                    if (rectastemsg.Count > 0)
                    {
                        for (int i = 0; i < rectastemsg.Count; i++)
                        {
                            if (rectastemsg[i].msgType == MsgType.FREQUENCY_3_7)
                            {
                                //...Calculate Raver on the V(op) signal
                                double _3dvalue = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, rectastemsg[i].dStartTime, 0.0001);
                                validrectifiedvoltages.Add(new Tuple<double, double, AssersionMsg>(_3dvalue, rectastemsg[i].dStartTime, rectastemsg[i]));
                            }
                        }
                    }
                    else
                    {
                        // Same averaging as the 3.7 branch, with arguments 2 and 0.0001 at each
                        // packet start time, so candidates from either branch are comparable.
                        rectastemsg = FWassersionMsgs.FindAll(x => x.msgType == MsgType.FREQUENCY_7_7);

                        for (int i = 0; i < rectastemsg.Count; i++)
                        {
                            if (rectastemsg[i].msgType == MsgType.FREQUENCY_7_7)
                            {
                                //...Calculate Raver on the V(op) signal
                                double _4dvalue = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, rectastemsg[i].dStartTime, 0.0001);
                                validrectifiedvoltages.Add(new Tuple<double, double, AssersionMsg>(_4dvalue, rectastemsg[i].dStartTime, rectastemsg[i]));
                            }
                        }
                    }
                    //...Get the max. rectified voltage
                    Tuple<double, double, AssersionMsg> maxivalidrectifiedvoltage = null;
                    // Starting at 0 with a strict greater-than means zero or negative averages are
                    // never chosen and ties keep the earlier packet; for averages 4.0, 6.5, 6.5
                    // the first 6.5 wins.
                    double maxvoltatge = 0;
                    for (int i = 0; i < validrectifiedvoltages.Count; i++)
                    {
                        // Picking a maximum also replaces frequencypacket, so the reported
                        // frequency and time come from the same packet as the chosen voltage.
                        if (validrectifiedvoltages[i].Item1 > maxvoltatge)
                        {
                            maxivalidrectifiedvoltage = validrectifiedvoltages[i];
                            maxvoltatge = validrectifiedvoltages[i].Item1;
                            frequencypacket = validrectifiedvoltages[i].Item3;
                        }
                    }
                    //...If voltage is not found, then consider 7.7 packet also
                    if ((maxivalidrectifiedvoltage == null) && (frequencypacket != null))
                    {
                        // Used only when no candidate beat 0: the packet from GetFrequencymsg is
                        // averaged on its own, even if that average is itself not positive.
                        double maxvoltatgetemp = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, frequencypacket.dStartTime, 0.0001);
                        maxivalidrectifiedvoltage = new Tuple<double, double, AssersionMsg>(maxvoltatgetemp, frequencypacket.dStartTime, frequencypacket);
                    }
                    // A missing packet means neither a frequency nor a time can be reported, so
                    // the row is Undefined and the rectifier row is never added.
                    if (frequencypacket == null)
                    {
                        _3dTransmitter.UpdateTestResult(TestResult.Undefined);
                        _3dTransmitter.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required", -1);
                        qITestResult.AddTest(_3dTransmitter, true);
                        return false;
                    }
                    else
                    {
                        // The packet carries -1 when the tester could not measure a frequency, and
                        // that sentinel is treated as Undefined rather than as a value outside the
                        // limits.
                        foperatingkHz = frequencypacket.F_operatingFreq_kHz;

                        if (foperatingkHz == -1)
                        {
                            _3dTransmitter.UpdateTestResult(TestResult.Undefined);
                            _3dTransmitter.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required", -1);
                            qITestResult.AddTest(_3dTransmitter, true);
                            return false;
                        }
                    }

                    //...Validate measured value
                    double dMinvalue = ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue;
                    // Limits come from TrasnmitterLookupTable keyed by
                    // CommonHelper.transmitterType, so the same reading can pass for one
                    // transmitter type and fail for another.
                    double dmaxvalue = ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue;

                    // Both limits are inclusive; with limits 110 and 148, a reading of exactly 148
                    // passes and 148.01 fails.
                    if ((foperatingkHz >= dMinvalue) && (foperatingkHz <= dmaxvalue))
                        _3dTransmitter.UpdateTestResult(TestResult.PASS);
                    else
                        _3dTransmitter.UpdateTestResult(TestResult.FAIL);
                    // The ###.## format rounds to two decimals and drops a leading zero, so
                    // 127.456 shows as 127.46 and 0.5 as .5.
                    _3dTransmitter.UpdateTestDesc("Transmitter Operating Frequency is : " + foperatingkHz.ToString("###.##") + "kHz, Limit[" + dMinvalue + " kHz ~" + dmaxvalue + " kHz]. Measured at " + StaticHelpers.FormatTime(frequencypacket.dStartTime, Units.MICRO), -1);

                    // Links the row to the packet's global index and start and stop times so the
                    // result can be located in the capture.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(_3dTransmitter, frequencypacket.GlobalPktIndex, frequencypacket.dStartTime, frequencypacket.dStopTime);
                    // The frequency is recorded in kilohertz with the packet start time as text;
                    // frequencypacket is non-null here because the null case returned above.
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.INPUT_CURRENT_AMP_PICO_PKT, frequencypacket != null ? frequencypacket.dStartTime.ToString() : null, foperatingkHz, Measurement_Unit.HERTZ, Measurement_Unit_Prefix.kilo));
                    qITestResult.AddTest(_3dTransmitter, true);

                    // When no voltage was chosen, the rectifier row is still added below, with no
                    // result or description set here.
                    if (maxivalidrectifiedvoltage != null)
                    {
                        double fop = -1;
                        fop = maxivalidrectifiedvoltage.Item1;
                        // Values of 3 and 9 themselves pass; 2.99 or 9.01 fail.
                        if ((fop < 3) || (fop > 9))//...TPR_PKP_LF_039
                        {
                            _3dRectifier.UpdateTestResult(TestResult.FAIL);
                            _3dRectifier.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(fop, Units.MICRO, 3) + "Measured at " + StaticHelpers.FormatTime(frequencypacket.dStartTime, Units.MICRO), -1);
                        }
                        else
                        {
                            _3dRectifier.UpdateTestResult(TestResult.PASS);
                            _3dRectifier.UpdateTestDesc("TPR regulated Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(fop, Units.MICRO, 3) + "Measured at " + StaticHelpers.FormatTime(frequencypacket.dStartTime, Units.MICRO), -1);
                        }

                        // The voltage row is tied to the same packet as the frequency row, since
                        // both come from the chosen candidate.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(_3dRectifier, frequencypacket.GlobalPktIndex, frequencypacket.dStartTime, frequencypacket.dStopTime);
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.INPUT_VOLTAGE_PICO_PKT, frequencypacket != null ? frequencypacket.dStartTime.ToString() : null, fop, Measurement_Unit.Volt, Measurement_Unit_Prefix.None));
                    }

                    // Added after the frequency row, so callers see the rows in order 1 then 2.
                    qITestResult.AddTest(_3dRectifier, true);
                }
                else
                {
                    _3dTransmitter.UpdateTestResult(TestResult.Undefined);
                    _3dTransmitter.UpdateTestDesc("BSUT could not initiated Digital Ping, verify capture and re-run if required.", -1);
                    qITestResult.AddTest(_3dTransmitter, true);
                    return false;
                }
                // The regrade runs only on a FAIL; Undefined outcomes returned early above and
                // never reach this check.
                if (_3dTransmitter.TestResult == TestResult.FAIL)
                {
                    // Results are cleared first so the rows added by ValidateUsingDMAData replace
                    // this attempt instead of sitting beside it.
                    qITestResult.ResetTestResults();
                    ValidateUsingDMAData(qITestResult, QIpacketcollector, coilType, dRefVolt, doperFreq);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId.ToString() + coilType.ToString() + " _ " + ex);
            }
            return bretVal;
        }

        /// <summary>
        /// Grades the stored capture from FREQUENCY_7_7 packets only: each is paired with its
        /// averaged voltage, one is chosen, and a frequency row and a voltage row are added to
        /// qITestResult.
        /// </summary>
        public bool ValidateSubtest(QITestResult qITestResult, QIvalidationhelper QIpacketcollector, CoilType coilType, double dRefVolt = -1, double doperFreq = -1) // Should be move from Re-Validate
        {
            bool bretVal = false;

            try
            {
                // Row numbering and labels match ReValidateSubtest, so both paths produce the same
                // row layout.
                QITestResult _3dTransmitter = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure F(op) of AC signal ", 1);
                QITestResult _3dRectifier = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure V(r) of DC signal #" + coilType.ToString(), 2);

                List<QIMsg> qIMsgs = QIpacketcollector.qIMsgs;
                List<AssersionMsg> FWassersionMsgs = QIpacketcollector.FWassersionMsgs;

                //
                // Regulated Rectifier voltage at Coil V(r) power signal validation
                //
                QIMsg iQImsg_dgPing = ObjComm.objhelper.GetQImessage(qIMsgs, true, MsgType.DIGITAL_PING, MsgCategory.FIXEDPOINT);
                // No digital ping means an Undefined frequency row and an early return, with no
                // rectifier row.
                if (iQImsg_dgPing != null)
                {
                    double foperatingkHz = -1;
                    AssersionMsg frequencypacket = null;
                    double frequencyEndTime = -1;
                    // ...Valid packets
                    frequencypacket = ObjComm.objhelper.GetFrequencymsg(FWassersionMsgs, iQImsg_dgPing.iMsgInd, out frequencyEndTime, MsgType.FREQUENCY_7_7);

                    // The list is rebuilt with the same filter just below, and the later copy is
                    // the one the loop uses.
                    List<AssersionMsg> rectastemsg = FWassersionMsgs.FindAll(x => x.msgType == MsgType.FREQUENCY_7_7); //...Regulated Rectifier voltage at Coil

                    List<Tuple<double, double, AssersionMsg>> validrectifiedvoltages = new List<Tuple<double, double, AssersionMsg>>();

                    rectastemsg = FWassersionMsgs.FindAll(x => x.msgType == MsgType.FREQUENCY_7_7);

                    for (int i = 0; i < rectastemsg.Count; i++)
                    {
                        if (rectastemsg[i].msgType == MsgType.FREQUENCY_7_7)
                        {
                            //...Calculate Raver on the V(op) signal
                            double _7dvalue = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, rectastemsg[i].dStartTime, 0.0001);
                            validrectifiedvoltages.Add(new Tuple<double, double, AssersionMsg>(_7dvalue, rectastemsg[i].dStartTime, rectastemsg[i]));
                        }
                    }

                    //...Get the max. rectified voltage
                    Tuple<double, double, AssersionMsg> maxivalidrectifiedvoltage = null;
                    // The search starts at 0, so only positive averages can be chosen.
                    double maxvoltatge = 0;
                    for (int i = 0; i < validrectifiedvoltages.Count; i++)
                    {
                        if (validrectifiedvoltages[i].Item1 > maxvoltatge)
                        {
                            // With a multi-ping transmitter the search stops early: for averages
                            // 2.5, 4.0, 8.0, 2.5 becomes the maximum, then 4.0 does and lies
                            // inside the window, so 4.0 is kept; otherwise 8.0 would be kept.
                            if (isMultiPingPtx)
                            {
                                maxivalidrectifiedvoltage = validrectifiedvoltages[i];
                                maxvoltatge = validrectifiedvoltages[i].Item1;
                                frequencypacket = validrectifiedvoltages[i].Item3;

                                // The window check is strict, so a new maximum of exactly 3 or 9
                                // does not stop the search, although it would pass the 3 V to 9 V
                                // grading below.
                                if (maxvoltatge > 3 && maxvoltatge < 9)
                                {
                                    break;
                                }

                            }
                            else if (validrectifiedvoltages[i].Item1 > maxvoltatge)
                            {
                                // The single-ping path keeps the largest positive average across
                                // all packets, with ties going to the earlier one.
                                maxivalidrectifiedvoltage = validrectifiedvoltages[i];
                                maxvoltatge = validrectifiedvoltages[i].Item1;
                                frequencypacket = validrectifiedvoltages[i].Item3;
                            }
                        }
                    }

                    //...If voltage is not found, then consider 7.7 packet also
                    if ((maxivalidrectifiedvoltage == null) && (frequencypacket != null))
                    {
                        // Used only when no candidate was positive; it averages at the start of
                        // the packet GetFrequencymsg returned after the ping.
                        double maxvoltatgetemp = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, frequencypacket.dStartTime, 0.0001);
                        maxivalidrectifiedvoltage = new Tuple<double, double, AssersionMsg>(maxvoltatgetemp, frequencypacket.dStartTime, frequencypacket);
                    }
                    // Without a packet there is no frequency or time to report, so the method
                    // returns before any rectifier row is added.
                    if (frequencypacket == null)
                    {
                        _3dTransmitter.UpdateTestResult(TestResult.Undefined);
                        _3dTransmitter.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required", -1);
                        qITestResult.AddTest(_3dTransmitter, true);
                        return false;
                    }
                    else
                    {
                        // A value of -1 means the tester did not measure a frequency, and it is
                        // reported as Undefined.
                        foperatingkHz = frequencypacket.F_operatingFreq_kHz;

                        if (foperatingkHz == -1)
                        {
                            _3dTransmitter.UpdateTestResult(TestResult.Undefined);
                            _3dTransmitter.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required", -1);
                            qITestResult.AddTest(_3dTransmitter, true);
                            return false;
                        }
                    }

                    //...Validate measured value
                    double dMinvalue = ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue;
                    // Limits depend on CommonHelper.transmitterType and are inclusive on both ends
                    // in the check below.
                    double dmaxvalue = ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue;

                    if ((foperatingkHz >= dMinvalue) && (foperatingkHz <= dmaxvalue))
                        _3dTransmitter.UpdateTestResult(TestResult.PASS);
                    else
                        _3dTransmitter.UpdateTestResult(TestResult.FAIL);
                    // The text shows the reading, the limits and the packet start time formatted
                    // by StaticHelpers.FormatTime in MICRO units.
                    _3dTransmitter.UpdateTestDesc("Transmitter Operating Frequency is : " + foperatingkHz.ToString("###.##") + "kHz, Limit[" + dMinvalue + " kHz ~" + dmaxvalue + " kHz]. Measured at " + StaticHelpers.FormatTime(frequencypacket.dStartTime, Units.MICRO), -1);

                    ModuleHelperTPR.Map_TestResult_Index_Timing(_3dTransmitter, frequencypacket.GlobalPktIndex, frequencypacket.dStartTime, frequencypacket.dStopTime);
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.INPUT_CURRENT_AMP_PICO_PKT, frequencypacket != null ? frequencypacket.dStartTime.ToString() : null, foperatingkHz, Measurement_Unit.HERTZ, Measurement_Unit_Prefix.kilo));
                    qITestResult.AddTest(_3dTransmitter, true);

                    // The rectifier row gets a result only when a voltage was chosen or found by
                    // the fallback.
                    if (maxivalidrectifiedvoltage != null)
                    {
                        double fop = -1;
                        fop = maxivalidrectifiedvoltage.Item1;
                        // Same 3 V to 9 V rule as ReValidateSubtest, with both ends passing.
                        if ((fop < 3) || (fop > 9))//...TPR_PKP_LF_039
                        {
                            _3dRectifier.UpdateTestResult(TestResult.FAIL);
                            _3dRectifier.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(fop, Units.MICRO, 3) + "Measured at " + StaticHelpers.FormatTime(frequencypacket.dStartTime, Units.MICRO), -1);
                        }
                        else
                        {
                            _3dRectifier.UpdateTestResult(TestResult.PASS);
                            _3dRectifier.UpdateTestDesc("TPR regulated Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(fop, Units.MICRO, 3) + "Measured at " + StaticHelpers.FormatTime(frequencypacket.dStartTime, Units.MICRO), -1);
                        }

                        ModuleHelperTPR.Map_TestResult_Index_Timing(_3dRectifier, frequencypacket.GlobalPktIndex, frequencypacket.dStartTime, frequencypacket.dStopTime);
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.INPUT_VOLTAGE_PICO_PKT, frequencypacket != null ? frequencypacket.dStartTime.ToString() : null, fop, Measurement_Unit.Volt, Measurement_Unit_Prefix.None));
                    }

                    // Added even when no voltage was chosen, always after the frequency row.
                    qITestResult.AddTest(_3dRectifier, true);
                }
                else
                {
                    // This branch reports that the BSUT did not start a digital ping, which
                    // differs from the Undefined text used when only the frequency is missing.
                    _3dTransmitter.UpdateTestResult(TestResult.Undefined);
                    _3dTransmitter.UpdateTestDesc("BSUT could not initiated Digital Ping, verify capture and re-run if required.", -1);
                    qITestResult.AddTest(_3dTransmitter, true);
                    return false;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId.ToString() + coilType.ToString() + " _ " + ex);
            }
            return bretVal;
        }

        /// <summary>
        /// Regrades from raw eye data: each ping sequence gives a frequency computed from
        /// coil-voltage edge timing, the sequence with the highest averaged voltage is chosen, and
        /// both rows are graded from it.
        /// </summary>
        void ValidateUsingDMAData(QITestResult qITestResult, QIvalidationhelper QIpacketcollector, CoilType coilType, double dRefVolt = -1, double doperFreq = -1)
        {
            bool bretVal = false;
            // The rows are created before the try so the catch block can still add an Undefined
            // frequency row.
            QITestResult _3dTransmitter = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure F(op) of AC signal ", 1);
            QITestResult _3dRectifier = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure V(r) of DC signal #" + coilType.ToString(), 2);
            try
            {
                DataStreamService dstreamservice = DataStreamService.getDatastreamerServiceObj(false);
                double _3dopertingfreq = -1;
                double _3dpowerrectifiedvoltage = -1;
                AssersionMsg Selected_3d_operating_freq_Msg = null;
                QISignalLane temp1 = new QISignalLane();
                Dictionary<iMsg, double> _3doperatingsfreqlist = new Dictionary<iMsg, double>();
                // Each inner list is one sequence matching the digital ping, FREQUENCY_3_7 and
                // PHASE_OR_POWERUP types; the second message later serves as that sequence's key
                // and time reference.
                List<List<iMsg>> diPacket = ObjComm.objhelper.GetListOfImsgSequencefromList(QIpacketcollector, new List<AppFrameWork.MsgType>() { MsgType.DIGITAL_PING, MsgType.FREQUENCY_3_7, MsgType.PHASE_OR_POWERUP });
                foreach (List<iMsg> qimsglist in diPacket)
                {
                    // The eye data is read from the end of the sequence's first message to the
                    // start of its last, so only the signal between them is examined.
                    FSKEyeData pingfskdata = new FSKEyeData();
                    //..Read FSK eye data for given time period
                    dstreamservice.FormatFSKEyeData(qimsglist.First().dStopTime, qimsglist.Last().dStartTime, out pingfskdata);
                    // When no eye data is returned, an Undefined row is added for that sequence
                    // and the loop moves on, so several such rows can pile up.
                    if (pingfskdata != null)
                    {
                        // Raw samples are cast to ushort before 12-bit decoding; an empty result
                        // skips the sequence without adding any row.
                        List<double> coilvoltage = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(0, pingfskdata.CoilVoltage.ConvertAll(x => (ushort)x));
                        // The same signal lane object is reused for every sequence, and its
                        // buffer, limits and indexes are all set again below before edges are
                        // found.
                        temp1.ReadSignal();
                        //
                        //...Decode input operating frequency and rectified voltage at Coil
                        //
                        if (coilvoltage.Count > 0)
                        {
                            // The decoded samples become the whole chunk, from index 0 to the
                            // sample count, with the min and max giving the levels for edge
                            // detection.
                            temp1.m_Signal.DataChunkBuffer = coilvoltage.ToArray();
                            temp1.m_Signal.MaxValue = coilvoltage.Max();
                            temp1.m_Signal.MinValue = coilvoltage.Min();
                            temp1.m_Signal.RecordLength = coilvoltage.Count();
                            // A fixed sample rate is set here and not taken from the eye data.
                            temp1.m_Signal.SampleRate = 0.00000024;
                            temp1.m_Signal.ChunkEndIndex = coilvoltage.Count();
                            temp1.m_Signal.ChunkStartIndex = 0;

                            // Edge crossings are found over the full buffer between the signal's
                            // max and min, and the time periods below are built from them.
                            temp1.UpdateEdgeCrossings(temp1.m_Signal.MaxValue, temp1.m_Signal.MinValue, 0, temp1.m_Signal.DataChunkBuffer.Length);

                            temp1.m_Signal.ChunkStartIndex = 0;
                            temp1.m_Signal.ChunkEndIndex = coilvoltage.Count;
                            // The chunk indexes are set again before the periods are read, so
                            // GetTimePeriods sees the full buffer.
                            List<PowerCycleTimeperiod> powressettings = temp1.GetTimePeriods();
                            // The frequency is 1000000 divided by the value GetoperatingFreq
                            // returns for these periods; a return of 8 gives 125000.
                            _3dopertingfreq = (1000000) / temp1.GetoperatingFreq(powressettings);
                            // Dictionary.Add throws if two sequences share the same second
                            // message. The catch below then logs that exception and reports an
                            // Undefined frequency row, and every later sequence is skipped.
                            _3doperatingsfreqlist.Add(qimsglist[1], _3dopertingfreq);
                        }
                    }
                    else
                    {
                        // This Undefined row is added inside the loop, so later sequences can
                        // still add more rows after it.
                        _3dTransmitter.UpdateTestResult(TestResult.Undefined);
                        _3dTransmitter.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required", -1);
                        qITestResult.AddTest(_3dTransmitter, true);
                    }
                }
                //...Get the measurement taken at higher peak
                if (_3doperatingsfreqlist.Count > 0)
                {
                    iMsg maxPowerfreqcheck = null;
                    // Starting at 0 with a strict comparison keeps the first sequence with the
                    // highest positive average; if none are positive, the else branch below
                    // reports Undefined.
                    double maxPowerfreq = 0;
                    foreach (KeyValuePair<iMsg, double> mpair in _3doperatingsfreqlist)
                    {
                        // The voltage is averaged at the start of each key message, with the same
                        // arguments 2 and 0.0001 used by the packet-based methods.
                        _3dpowerrectifiedvoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, mpair.Key.dStartTime, 0.0001);
                        if (_3dpowerrectifiedvoltage > maxPowerfreq)
                        {
                            maxPowerfreq = _3dpowerrectifiedvoltage;
                            maxPowerfreqcheck = mpair.Key;
                        }
                    }
                    // Stays null only when every sequence averaged 0 or less.
                    if (maxPowerfreqcheck != null)
                    {
                        // This frequency belongs to the sequence with the highest voltage, not to
                        // any one chosen for its frequency.
                        double foperatingkHz = _3doperatingsfreqlist[maxPowerfreqcheck];

                        //...Validate measured value
                        if (foperatingkHz >= ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue && foperatingkHz <= ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue)
                            _3dTransmitter.UpdateTestResult(TestResult.PASS);
                        else
                            _3dTransmitter.UpdateTestResult(TestResult.FAIL);
                        // The limits are read from the lookup table directly, with the same
                        // inclusive test as the other methods.
                        _3dTransmitter.UpdateTestDesc("Transmitter Operating Frequency is : " + foperatingkHz.ToString("###.##") + "kHz, Limit[" + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue + " kHz ~" + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue + " kHz]  Measured at " + StaticHelpers.FormatTime(maxPowerfreqcheck.dStartTime, Units.MICRO), -1);
                        qITestResult.AddTest(_3dTransmitter, true);

                        // Recorded as a kilohertz measurement stamped with the chosen message's
                        // start time.
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.INPUT_CURRENT_AMP_PICO_PKT, maxPowerfreqcheck != null ? maxPowerfreqcheck.dStartTime.ToString() : null, _3doperatingsfreqlist[maxPowerfreqcheck], Measurement_Unit.HERTZ, Measurement_Unit_Prefix.kilo));

                        // The voltage is averaged again at the same time and with the same
                        // arguments as in the selection loop, so it equals the value that won
                        // there.
                        double _3dInputVoltagerectifiedvalue = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, maxPowerfreqcheck.dStartTime, 0.0001);
                        // Same inclusive 3 V to 9 V window: 3.0 and 9.0 pass.
                        if (_3dInputVoltagerectifiedvalue < 3 || _3dInputVoltagerectifiedvalue > 9)//...TPR_PKP_LF_039
                        {
                            _3dRectifier.UpdateTestResult(TestResult.FAIL);
                            _3dRectifier.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(_3dInputVoltagerectifiedvalue, Units.MICRO, 3) + " Measured at " + StaticHelpers.FormatTime(maxPowerfreqcheck.dStartTime, Units.MICRO), -1);
                        }
                        else
                        {
                            _3dRectifier.UpdateTestResult(TestResult.PASS);
                            _3dRectifier.UpdateTestDesc("TPR regulated Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(_3dInputVoltagerectifiedvalue, Units.MICRO, 3) + " Measured at " + StaticHelpers.FormatTime(maxPowerfreqcheck.dStartTime, Units.MICRO), -1);
                        }
                        qITestResult.AddTest(_3dRectifier, true);
                    }
                    else
                    {
                        // Reached when sequences gave frequencies but none had a positive averaged
                        // voltage.
                        _3dTransmitter.UpdateTestResult(TestResult.Undefined);
                        _3dTransmitter.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required", -1);
                        qITestResult.AddTest(_3dTransmitter, true);
                    }
                }
                else
                {
                    // No sequence produced decoded coil samples, so no frequency is available.
                    _3dTransmitter.UpdateTestResult(TestResult.Undefined);
                    _3dTransmitter.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required", -1);
                    qITestResult.AddTest(_3dTransmitter, true);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including the duplicate-key case described above, logs the test
                // and coil and adds an Undefined frequency row.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId.ToString() + coilType.ToString() + " _ " + ex);
                _3dTransmitter.UpdateTestResult(TestResult.Undefined);
                _3dTransmitter.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required", -1);
                qITestResult.AddTest(_3dTransmitter, true);
            }
        }

        /// <summary>
        /// Returns the average taken 0.040 after the end of the first digital ping that is directly
        /// followed by PHASE_OR_POWERUP ending at least 0.042 after the ping started; returns -1
        /// with time 0 when no such pair exists.
        /// </summary>
        double dValidateRectifiedVoltage(List<QIMsg> qIMsgs, out double dmeasuredTime)
        {
            double _3drectifiedvoltage = -1;
            dmeasuredTime = 0;
            // Stopping one short of the end keeps i + 1 in range; an empty or one-item list runs
            // no iterations and returns -1.
            for (int i = 0; i < qIMsgs.Count - 1; i++)
            {
                if (qIMsgs[i].msgType == MsgType.DIGITAL_PING)
                {
                    if (i + 1 < qIMsgs.Count)
                    {
                        if (qIMsgs[i + 1].msgType == MsgType.PHASE_OR_POWERUP)
                        {
                            // The gap is measured from the ping's start to the following message's
                            // stop.
                            double TimeDiff = qIMsgs[i + 1].dStopTime - qIMsgs[i].dStartTime;
                            // With the ping at 1.000 to 1.010 and the next message ending at
                            // 1.050, the gap of 0.050 qualifies, so the average is taken at 1.050.
                            if (TimeDiff >= 0.042)
                            {
                                // This uses a 0.001 window, wider than the 0.0001 used elsewhere
                                // in this class.
                                _3drectifiedvoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, qIMsgs[i].dStopTime + 0.040, 0.001);
                                dmeasuredTime = qIMsgs[i].dStopTime + 0.040;
                                break;
                            }
                        }
                    }
                }
            }
            // Only the first qualifying pair is used because of the break above.
            return _3drectifiedvoltage;
        }

        /// <summary>
        /// Builds the wait prompt used during capture: one expected FREQUENCY_7_7 message, with one
        /// text for when it has arrived and one for when it has not.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> status_Msg = new List<StatusMessageElement>();
            // The true flag and count of 1 set how this element is checked; both are passed
            // straight to StatusMessageElement.
            StatusMessageElement Msg0 = new StatusMessageElement(MsgType.FREQUENCY_7_7, true, 1);
            Msg0.strReceivedExpData = "Tester measured Operating Frequency.";
            Msg0.strNotreceivedExpData = "Tester yet to measure Operating Frequency, please adjust the coil !";
            status_Msg.Add(Msg0);
            // The list holds one element, matching the count of 1 passed with it.
            return new StatusMessage(status_Msg, 1);
        }

        /// <summary>
        /// Loads the multi-ping flag before execution so validation reads the current configuration
        /// even if it is run without a new capture.
        /// </summary>
        public override void PreExecutionCheck()
        {
            isMultiPingPtx = AppController.projectConfiguration.TesterConfigurationModel.isPtxSupportsMultiPings;
        }
    }
}
