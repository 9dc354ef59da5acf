/*
 * Runs a disconnected-load power-signal test and judges two values: the transmitter operating
 * frequency and a voltage that the result text reports as the rectified voltage Vr.
 * ExecuteTestcase sets the tester up for a flat coil with no load, waits for user steps and
 * captured messages, and stores those messages as a QIvalidationhelper in qIvalidationhelpers.
 * ValidateTest passes the first stored helper to ValidateSubtest. ValidateSubtest picks one
 * VoltageRegulated assertion message, checks its frequency against the transmitter lookup-table
 * limits, and checks its averaged value against a 3 V to 9 V range. The isMultiPingPtx flag is
 * read from tester configuration and changes how that message is picked. ReValidateSubtest follows
 * a similar path but prefers OPFrequency messages, and when the frequency fails it recomputes both
 * values from FSK eye data in ValidateUsingDMAData.
 */
using AppFrameWork;
using TelroTra;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Disconnected_Load_Tests
{
    public class Test_3a_Power_Signal_Characteristics : TCExecutionAbstract
    {
        /// <summary>
        /// Set from tester configuration in PreExecutionCheck and again in ExecuteTestcase.
        /// ValidateSubtest reads it to choose between taking the first in-range Vr sample and
        /// taking the largest sample.
        /// </summary>
        bool isMultiPingPtx = false;
        // To execute a single testcase
        public override bool ExecuteTestcase()
        {
            // The pass or fail verdict is not carried by this return value. It is produced later
            // from qIvalidationhelpers when ValidateTest runs.
            bool bStatus = false;
            try
            {
                // Reads the flag again so that it matches the configuration at the moment
                // execution starts.
                isMultiPingPtx = AppController.projectConfiguration.TesterConfigurationModel.isPtxSupportsMultiPings;
                // Paired with Stop_Service below. If anything between them throws, the catch only
                // logs the error and Stop_Service is not reached.
                ObjComm.Start_Service(testCase.TestId.ToString());

                // When the test is not selected, nothing is captured and no helper is added.
                // Unless the list already holds one, ValidateTest then reports NotCompleted.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    string strMsg = "Monitor Picoscope application for Rectified Voltage and Operating Frequency excatly after 40ms of BSUT Digital Ping.," + Environment.NewLine
                                        + "Update Measured values.";
                    string strDescription = "Update Measured Rectified Voltage values ";
                    double dRefVolt = 0, doperFreq = 0;
                    double dRetVal = -1;

                    {
                        if (testCase.TestResultObject.m_IsSelected)
                        {
                            // Starts capture for section 4.1 with the coil flat and unloaded
                            // (dLoad 0), DMA start and stop enabled, no known coil type and no
                            // expected packet count (-1).
                            ObjComm.StartTestCase_V_1_3(1, coilType: CoilType.NotKnown, SectionID.Section_4_1_Wireless_Power_Transfer_Signal, CoilFlatWithFullLoad: false, CoilFlatWithNoLoad: true, TimeToWait: null, automationFail: false, iNoofPktsExpected: -1, DmaStartAndStop: true, dLoad: 0, isViewmode: false);
                            // The two user-interaction steps run in this order, Custom_2 then
                            // Custom_1, before the wait for messages begins.
                            ObjComm.Pol_UserInteractions(expectedmsgs: TestAction.Custom_2, validateTestcomponent: true, IsFirstOperationforTest: false);
                            ObjComm.Pol_UserInteractions(expectedmsgs: TestAction.Custom_1, validateTestcomponent: true, IsFirstOperationforTest: false);
                            // Waits for messages using the status built by AddStatusMsgs, whose
                            // single element tracks VoltageRegulated with OPFrequency as the
                            // decoded type shown to the user.
                            ObjComm.waitforvalidMsgs(10, 60, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                            //Loading messages from test run
                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), testCase.TestResultObject.m_SubtestEnum,
                               CoilType.NotKnown));
                        }
                    }
                }
                // Stops the service only on the non-exception path.
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            catch (Exception e)
            {
                // Logs the test id followed by the exception text. The method then returns bStatus
                // as it stood.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId.ToString() + e?.ToString());
            }
            return bStatus;
        }

        /// <summary>
        /// Only the first helper in qIvalidationhelpers is validated. dRefVolt and doperFreq are
        /// passed as -1 and are not used by ValidateSubtest.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bStatus = false;
            if (qIvalidationhelpers.Count > 0)
            {
                
                // ValidateSubtest adds its frequency and Vr sub-results to this object. Its
                // overall TestResult is then written back to the test case.
                QITestResult qITestResult = testCase.TestResultObject;
                ValidateSubtest(qITestResult, qIvalidationhelpers[0], coilType: qIvalidationhelpers[0].coilType_TPR, dRefVolt: -1, doperFreq: -1);
                testCase.TestResultObject.UpdateTestResult(qITestResult.TestResult);
            }
            else
            {
                // An empty helper list means no capture was stored, so the test is marked
                // NotCompleted together with a setup hint.
                testCase.TestResultObject.UpdateTestResult(TestResult.NotCompleted);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return bStatus;

        }

        /// <summary>
        /// Validates one capture with OPFrequency assertion messages as the first choice, and falls
        /// back to VoltageRegulated messages only when no OPFrequency message exists. It picks the
        /// message with the largest averaged value, then grades frequency and Vr the same way
        /// ValidateSubtest does. If the frequency grades FAIL, the results are reset and the
        /// capture is validated again from FSK eye data.
        /// </summary>
        public bool ReValidateSubtest(QITestResult qITestResult, QIvalidationhelper QIpacketcollector, CoilType coilType, double dRefVolt = -1, double doperFreq = -1)
        {
            bool return_var = false;
            try
            {

                // Sub-result 1 holds the frequency verdict and sub-result 2 holds the Vr verdict.
                // Both are added to qITestResult in that order.
                QITestResult operatingFrequency = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure F(op) of AC signal ", 1);
                QITestResult voltageregulated = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure V(r) of DC signal #" + coilType.ToString(), 2);
                List<QIMsg> qIMsgs = QIpacketcollector.qIMsgs;
                List<AssersionMsg> qIassersiongMsgs = QIpacketcollector.FWassersionMsgs;

                //Get Module --5 Digital ping start message
                QIMsg qIMsg = ObjComm.objhelper.GetQImessage(qIMsgs, true, MsgType.DigitalPingStart, MsgCategory.Transmitter);

                // Without a transmitter DigitalPingStart message, only a NotCompleted frequency
                // sub-result is added and no Vr sub-result is added.
                if (qIMsg != null)
                {
                    double dRetVal = -1;
                    AssersionMsg startmsg = null;
                    double dDuration = -1;

                    //Get Module 3 FSK message for Freq measurement
                    startmsg = ObjComm.objhelper.GetFrequencymsg(qIassersiongMsgs, qIMsg.iMsgInd, out dDuration, MsgType.OPFrequency);

                    //Get Module -3 Frequency measure message
                    List<AssersionMsg> filteredList = qIassersiongMsgs.FindAll(x => (MsgType)x.msgType == MsgType.OPFrequency);
                    // Each entry holds the averaged value at the message start time, that start
                    // time, and the message itself, so the selection loop can keep the message
                    // tied to its value.
                    List<Tuple<double, double, AssersionMsg>> Vr_ordered = new List<Tuple<double, double, AssersionMsg>>();
                    // The VoltageRegulated fallback below runs only when the capture holds no
                    // OPFrequency assertion messages at all.
                    if (filteredList.Count > 0)
                    {
                        for (int x = 0; x < filteredList.Count; x++)
                        {
                            if ((MsgType)filteredList[x].msgType == MsgType.OPFrequency)
                            {
                                // Reads the value RTDataManager.GetAverageValue gives for argument
                                // 2 at this message's start time. The same call is used for Vr
                                // everywhere in this class.
                                double value = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, filteredList[x].dStartTime, 0.0001, "");
                                Vr_ordered.Add(new Tuple<double, double, AssersionMsg>(value, filteredList[x].dStartTime, filteredList[x]));
                            }
                        }
                    }
                    else
                    {
                        filteredList = qIassersiongMsgs.FindAll(x => (MsgType)x.msgType == MsgType.VoltageRegulated);
                        for (int x = 0; x < filteredList.Count; x++)
                        {
                            if ((MsgType)filteredList[x].msgType == MsgType.VoltageRegulated)
                            {
                                double value = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, filteredList[x].dStartTime, 0.0001, "");
                                Vr_ordered.Add(new Tuple<double, double, AssersionMsg>(value, filteredList[x].dStartTime, filteredList[x]));
                            }
                        }
                    }

                    // prev_value starts at 0, so only values strictly above 0 can be chosen, and a
                    // tie keeps the earlier entry. For values 0, 5.1, 4.8, 5.1 the second entry is
                    // chosen, because the last 5.1 is not greater than 5.1.
                    Tuple<double, double, AssersionMsg> maxVr = null;
                    double prev_value = 0;
                    for (int i = 0; i < Vr_ordered.Count; i++)
                    {
                        if (Vr_ordered[i].Item1 > prev_value)
                        {
                            maxVr = Vr_ordered[i];
                            prev_value = Vr_ordered[i].Item1;
                            // The message that gave the largest value replaces the one from
                            // GetFrequencymsg, so the frequency check uses the same message as the
                            // Vr value.
                            startmsg = Vr_ordered[i].Item3;
                        }
                    }

                    //if no record instance is found with value greater than 0 then record the max instance and overwrite result
                    if (maxVr == null)
                    {
                        // Reached when no entry was above 0. The value is then read at the start
                        // time of the GetFrequencymsg result, if one was found.
                        if (startmsg != null)
                        {
                            double dVrvalue = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, startmsg.dStartTime, 0.0001, "");
                            maxVr = new Tuple<double, double, AssersionMsg>(dVrvalue, startmsg.dStartTime, startmsg);
                        }
                    }

                    // startmsg is null here only when GetFrequencymsg found nothing and no entry
                    // was above 0. Frequency is then NotCompleted and no Vr sub-result is added.
                    if (startmsg == null)
                    {
                        operatingFrequency.UpdateTestResult(TestResult.NotCompleted);
                        operatingFrequency.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required");
                        qITestResult.AddTest(operatingFrequency);
                        return false;
                    }
                    // A value of -1 means the tester did not measure a frequency for this message,
                    // which the next check treats as NotCompleted.
                    dRetVal = startmsg.F_operatingFreq_kHz;
                    // Links the frequency sub-result to the message packet index, with the start
                    // time used as both begin and end.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(operatingFrequency, startmsg.GlobalPktIndex, startmsg.dStartTime, startmsg.dStartTime);

                    if (dRetVal == -1)
                    {
                        operatingFrequency.UpdateTestResult(TestResult.NotCompleted);
                        operatingFrequency.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required");
                        qITestResult.AddTest(operatingFrequency);
                        return false;
                    }

                    // Both limits are inclusive and come from the lookup-table entry for the
                    // current transmitter type. With limits 100 and 150, a reading of 150.0 passes
                    // and 150.01 fails.
                    if (dRetVal >= ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue && dRetVal <= ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue)
                        operatingFrequency.UpdateTestResult(TestResult.PASS);
                    else
                        operatingFrequency.UpdateTestResult(TestResult.FAIL);

                    // The "###.##" format rounds to two decimals and drops a leading zero, so
                    // 127.456 prints as 127.46, 0.5 prints as .5, and 0 prints as an empty string.
                    operatingFrequency.UpdateTestDesc("Transmitter Operating Frequency is : " + dRetVal.ToString("###.##") + "kHz, Limit[" + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue.ToString() + " kHz ~" + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue.ToString() + " kHz]. Measured at " + StaticHelpers.FormatTime(startmsg.dStartTime, Units.none));

                    // Records the frequency with unit Hz and prefix kilo, matching the kHz field
                    // it was read from.
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Operatingfrequency, startmsg?.dStartTime.ToString(), dRetVal, Measurement_Unit.Hz, Measurement_Unit_Prefix.kilo));
                    qITestResult.AddTest(operatingFrequency);

                    // Because startmsg is non-null at this point, the fallback above has already
                    // filled maxVr whenever the loop did not.
                    if (maxVr != null)
                    {
                        double dVrvalue = -1;
                        dVrvalue = maxVr.Item1;
                        // The range is inclusive: 3.0 and 9.0 pass, while 2.999 and 9.001 fail.
                        if (dVrvalue < 3 || dVrvalue > 9)
                        {
                            voltageregulated.UpdateTestResult(TestResult.FAIL);
                            // The reported time is startmsg's start time, which is the same
                            // message maxVr came from whenever the loop chose one.
                            voltageregulated.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(dVrvalue, Units.none, 3) + "Measured at " + StaticHelpers.FormatTime(startmsg.dStartTime, Units.none));
                        }
                        else
                        {
                            voltageregulated.UpdateTestResult(TestResult.PASS);
                            voltageregulated.UpdateTestDesc("TPR regulated Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(dVrvalue, Units.none, 3) + "Measured at " + StaticHelpers.FormatTime(startmsg.dStartTime, Units.none));
                        }
                        ModuleHelperTPR.Map_TestResult_Index_Timing(voltageregulated, startmsg.GlobalPktIndex, startmsg.dStartTime, startmsg.dStartTime);
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Voltageregulated, startmsg?.dStartTime.ToString(), dVrvalue, Measurement_Unit.Volt, Measurement_Unit_Prefix.nano));
                    }

                    // The Vr sub-result is added after the frequency sub-result, keeping the index
                    // 1 then 2 order.
                    qITestResult.AddTest(voltageregulated);
                }
                else
                {
                    // No digital ping was found, so the frequency sub-result explains that the
                    // ping was missing rather than the frequency.
                    operatingFrequency.UpdateTestResult(TestResult.NotCompleted);
                    operatingFrequency.UpdateTestDesc("BSUT could not initiated Digital Ping, verify capture and re-run if required.");
                    qITestResult.AddTest(operatingFrequency);
                }

                // Only a FAIL verdict leads to the DMA path. The NotCompleted cases either
                // returned earlier or came from a missing ping, and they are kept as they are.
                if (operatingFrequency.TestResult == TestResult.FAIL)
                {
                    // Results are reset before ValidateUsingDMAData adds its own frequency and Vr
                    // sub-results to the same object.
                    qITestResult.ResetTestResults();
                    ValidateUsingDMAData(qITestResult, QIpacketcollector, coilType, dRefVolt, doperFreq);
                }


                return return_var = false;
            }
            catch (Exception e)
            {
                // The log line includes the coil type, so failures for different coils can be told
                // apart.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId.ToString() + "_" + coilType.ToString() + " _ " + e?.ToString());
            }
            return return_var = false;
        }

        /// <summary>
        /// Recomputes frequency from raw coil-voltage samples. For each DigitalPingStart,
        /// OPFrequency, DigitalPingStop sequence, it takes the FSK eye data between the ping start
        /// and ping stop, decodes the samples, measures edge crossings, and converts the result to
        /// a frequency keyed by that sequence's OPFrequency message. Among those keys, the one with
        /// the largest averaged Vr value sets both reported verdicts.
        /// </summary>
        private void ValidateUsingDMAData(QITestResult qITestResult, QIvalidationhelper QIpacketcollector, CoilType coilType, double dRefVolt = -1, double doperFreq = -1)
        {
            bool return_var = false;
            // These are new sub-result objects, separate from the ones ReValidateSubtest created
            // before the reset.
            QITestResult operatingFrequency = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure F(op) of AC signal ", 1);
            QITestResult voltageregulated = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure V(r) of DC signal #" + coilType.ToString(), 2);
            try
            {
                // Uses the shared DataStreamService instance returned by its static accessor.
                DataStreamService dataStreamService = DataStreamService.getDatastreamerServiceObj();
                double dRetVal = -1;
                double dDuration = -1;
                AssersionMsg startmsg = null;

                //Get Module 4 Digital Ping and Module 3 (FSK and OperationFrequency measurement) packets from Assertion
                QISignalLane fskEyeDataLst = new QISignalLane();

                // Maps each sequence's OPFrequency message to its computed frequency. Add throws
                // if the same message key appears twice, and the catch then logs the error.
                Dictionary<iMsg, double> operationFrequency = new Dictionary<iMsg, double>();
                // Each inner list follows the requested type order, so index 1 is taken as the
                // OPFrequency message and the first and last messages bound the ping.
                List<List<iMsg>> listOfLists = ObjComm.objhelper.GetListOfImsgSequencefromList(QIpacketcollector, new List<MsgType>() { MsgType.DigitalPingStart, MsgType.OPFrequency, MsgType.DigitalPingStop });

                foreach (var imsgList in listOfLists)
                {
                    FSKEyeData fskEyeData = new FSKEyeData();
                    // The sample window runs from the stop time of the ping-start message to the
                    // start time of the ping-stop message.
                    dataStreamService.FormatFSKEyeData(imsgList.First().dStopTime, imsgList.Last().dStartTime, out fskEyeData);

                    // A sequence without eye data adds a NotCompleted frequency sub-result and
                    // contributes no entry to the dictionary.
                    if (fskEyeData != null)
                    {
                        // Coil-voltage samples are cast to ushort and decoded as 12-bit ADC values
                        // before any edge detection is done.
                        List<double> decodedVoltages = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(0, fskEyeData.CoilVoltage.ConvertAll(x => (ushort)x));
                        fskEyeDataLst.ReadSignal();

                        // An empty decode skips this sequence without adding any result.
                        if (decodedVoltages.Count > 0)
                        {
                            fskEyeDataLst.m_Signal.DataChunkBuffer = decodedVoltages.ToArray();
                            fskEyeDataLst.m_Signal.MaxValue = decodedVoltages.Max();
                            fskEyeDataLst.m_Signal.MinValue = decodedVoltages.Min();
                            fskEyeDataLst.m_Signal.RecordLength = decodedVoltages.Count();
                            fskEyeDataLst.m_Signal.SampleRate = 240.0E-9;
                            fskEyeDataLst.m_Signal.ChunkEndIndex = decodedVoltages.Count();
                            fskEyeDataLst.m_Signal.ChunkStartIndex = 0;
                            // Edge crossings are found across the whole buffer, using the sample
                            // maximum and minimum as the signal levels.
                            fskEyeDataLst.UpdateEdgeCrossings(fskEyeDataLst.m_Signal.MaxValue, fskEyeDataLst.m_Signal.MinValue, 0, fskEyeDataLst.m_Signal.DataChunkBuffer.Length);
                            fskEyeDataLst.m_Signal.ChunkStartIndex = 0;
                            fskEyeDataLst.m_Signal.ChunkEndIndex = decodedVoltages.Count;
                            List<PowerCycleTimeperiod> powerCycleTimeperiods = fskEyeDataLst.GetTimePeriods();
                            // Computes 1,000,000 divided by the value GetoperatingFreq returns, so
                            // a return of 8000 gives 125. A return of 0 gives infinity, which
                            // fails any finite upper limit.
                            dDuration = 1000000 / fskEyeDataLst.GetoperatingFreq(powerCycleTimeperiods);
                            operationFrequency.Add(imsgList[1], dDuration);
                        }
                    }
                    else
                    {
                        operatingFrequency.UpdateTestResult(TestResult.NotCompleted);
                        operatingFrequency.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required");
                        qITestResult.AddTest(operatingFrequency);
                    }
                }

                // No sequence produced a frequency, so only a NotCompleted frequency sub-result is
                // added.
                if (operationFrequency.Count > 0)
                {
                    iMsg frequencydetectMsg = null;
                    double dVrvaluetemp = 0;
                    double dVrvalue = 0;
                    // Keeps the key whose Vr value is strictly greater than every earlier one,
                    // starting from 0. If no value is above 0, frequencydetectMsg stays null, the
                    // lookup below throws, and the catch logs the error without adding these
                    // sub-results.
                    foreach (KeyValuePair<iMsg, double> kvp in operationFrequency)
                    {
                        dVrvalue = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, kvp.Key.dStartTime, 0.0001, "");
                        if (dVrvalue > dVrvaluetemp)
                        {
                            dVrvaluetemp = dVrvalue;
                            frequencydetectMsg = kvp.Key;
                        }
                    }
                    bool bVerdict = true;

                    // Inclusive limits for the current transmitter type, the same check used in
                    // the assertion-based paths.
                    if (operationFrequency[frequencydetectMsg] >= ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue &&
                    operationFrequency[frequencydetectMsg] <= ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue)
                    {
                        operatingFrequency.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        operatingFrequency.UpdateTestResult(TestResult.FAIL);
                    }

                    operatingFrequency.UpdateTestDesc("Transmitter Operating Frequency is : " + operationFrequency[frequencydetectMsg].ToString("###.##") + "kHz, Limit[" + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue.ToString() + " kHz ~" + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue.ToString() + " kHz]  Measured at " + StaticHelpers.FormatTime(frequencydetectMsg.dStartTime, Units.none));

                    qITestResult.AddTest(operatingFrequency);
                    // Records the DMA-derived frequency with unit Hz and prefix kilo, taking the
                    // chosen message's start time as its timestamp.
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Operatingfrequency, frequencydetectMsg?.dStartTime.ToString(), operationFrequency[frequencydetectMsg], Measurement_Unit.Hz, Measurement_Unit_Prefix.kilo));

                    // Reads the value again with the same call that selected this key, so it
                    // equals the largest value found above.
                    var Vr_value = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, frequencydetectMsg.dStartTime, 0.0001, "");
                    // The range is inclusive, matching the 3 V to 9 V text in the description.
                    if (Vr_value < 3 || Vr_value > 9)
                    {
                        voltageregulated.UpdateTestResult(TestResult.FAIL);
                        voltageregulated.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(Vr_value, Units.none, 3) + " Measured at " + StaticHelpers.FormatTime(frequencydetectMsg.dStartTime, Units.none));
                    }
                    else
                    {
                        voltageregulated.UpdateTestResult(TestResult.PASS);
                        voltageregulated.UpdateTestDesc("TPR regulated Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(Vr_value, Units.none, 3) + " Measured at " + StaticHelpers.FormatTime(frequencydetectMsg.dStartTime, Units.none));
                    }
                    qITestResult.AddTest(voltageregulated);
                }
                else
                {
                    // This Not_Completed result is added to qITestResult, so after the reset the
                    // test still carries a frequency result.
                    operatingFrequency.UpdateTestResult(TestResult.NotCompleted);
                    operatingFrequency.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required");
                    qITestResult.AddTest(operatingFrequency);
                }
            }
            catch (Exception e)
            {
                // Sub-results added before an exception stay in qITestResult; only the error is
                // logged.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId.ToString() + "_" + coilType.ToString() + " _ " + e?.ToString());
            }

        }

        /// <summary>
        /// The validation path ValidateTest uses. It looks only at VoltageRegulated assertion
        /// messages and picks one according to isMultiPingPtx. That message then supplies both the
        /// frequency reading and the Vr value, each graded against its limits. It does not fall
        /// back to the DMA path.
        /// </summary>
        public bool ValidateSubtest(QITestResult qITestResult, QIvalidationhelper QIpacketcollector, CoilType coilType, double dRefVolt = -1, double doperFreq = -1)
        {
            bool return_var = false;
            try
            {

                QITestResult operatingFrequency = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure F(op) of AC signal ", 1);
                QITestResult voltageregulated = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure V(r) of DC signal #" + coilType.ToString(), 2);
                List<QIMsg> qIMsgs = QIpacketcollector.qIMsgs;
                List<AssersionMsg> qIassersiongMsgs = QIpacketcollector.FWassersionMsgs;

                //Get Module --5 Digital ping start message
                QIMsg qIMsg = ObjComm.objhelper.GetQImessage(qIMsgs, true, MsgType.DigitalPingStart, MsgCategory.Transmitter);

                if (qIMsg != null)
                {
                    double dRetVal = -1;
                    AssersionMsg startmsg = null;
                    double dDuration = -1;

                    // Gives a default message that is used only when the selection loop below
                    // picks none.
                    startmsg = ObjComm.objhelper.GetFrequencymsg(qIassersiongMsgs, qIMsg.iMsgInd, out dDuration, MsgType.VoltageRegulated);

                    List<AssersionMsg> filteredList = qIassersiongMsgs.FindAll(x => (MsgType)x.msgType == MsgType.VoltageRegulated);
                    List<Tuple<double, double, AssersionMsg>> Vr_ordered = new List<Tuple<double, double, AssersionMsg>>();


                    filteredList = qIassersiongMsgs.FindAll(x => (MsgType)x.msgType == MsgType.VoltageRegulated);
                    for (int x = 0; x < filteredList.Count; x++)
                    {
                        if ((MsgType)filteredList[x].msgType == MsgType.VoltageRegulated)
                        {
                            // Averaged value at each VoltageRegulated message start, using the
                            // same call as every other Vr read in this class.
                            double value = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, filteredList[x].dStartTime, 0.0001, "");
                            Vr_ordered.Add(new Tuple<double, double, AssersionMsg>(value, filteredList[x].dStartTime, filteredList[x]));
                        }
                    }

                    Tuple<double, double, AssersionMsg> maxVr = null;
                    double prev_value = 0;
                    for (int i = 0; i < Vr_ordered.Count; i++)
                    {
                        // Multi-ping: entries are taken in order, and the loop stops at the first
                        // one strictly between 3 and 9. For 2.5, 10.2, 5.0, 6.0 it stops at 5.0.
                        // For 2.5, 10.2 it ends on 10.2, which then fails the range check.
                        if (isMultiPingPtx)
                        {
                            maxVr = Vr_ordered[i];
                            prev_value = Vr_ordered[i].Item1;
                            startmsg = Vr_ordered[i].Item3;

                            // These bounds are strict, so a value of exactly 3.0 does not stop the
                            // loop even though the later inclusive check would pass it.
                            if (prev_value > 3 && prev_value < 9)
                            {

                                break;
                            }

                        }
                        else
                        {
                            // Single-ping: keeps the largest value strictly above 0, and an
                            // earlier entry wins a tie.
                            if (Vr_ordered[i].Item1 > prev_value)
                            {
                                maxVr = Vr_ordered[i];
                                prev_value = Vr_ordered[i].Item1;
                                startmsg = Vr_ordered[i].Item3;
                            }
                        }

                    }

                    //if no record instance is found with value greater than 0 then record the max instance and overwrite result
                    if (maxVr == null)
                    {
                        // Reached only when no entry was selected: the list was empty in
                        // multi-ping mode, or no value was above 0 in single-ping mode.
                        if (startmsg != null)
                        {
                            double dVrvalue = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, startmsg.dStartTime, 0.0001, "");
                            maxVr = new Tuple<double, double, AssersionMsg>(dVrvalue, startmsg.dStartTime, startmsg);
                        }
                    }

                    // startmsg is null only when no entry was selected and GetFrequencymsg found
                    // nothing.
                    if (startmsg == null)
                    {
                        operatingFrequency.UpdateTestResult(TestResult.NotCompleted);
                        operatingFrequency.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required");
                        qITestResult.AddTest(operatingFrequency);
                        return false;
                    }
                    // Frequency is read from the same VoltageRegulated message chosen for Vr.
                    dRetVal = startmsg.F_operatingFreq_kHz;
                    ModuleHelperTPR.Map_TestResult_Index_Timing(operatingFrequency, startmsg.GlobalPktIndex, startmsg.dStartTime, startmsg.dStartTime);

                    if (dRetVal == -1)
                    {
                        operatingFrequency.UpdateTestResult(TestResult.NotCompleted);
                        operatingFrequency.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required");
                        qITestResult.AddTest(operatingFrequency);
                        return false;
                    }

                    if (dRetVal >= ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue && dRetVal <= ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue)
                        operatingFrequency.UpdateTestResult(TestResult.PASS);
                    else
                        operatingFrequency.UpdateTestResult(TestResult.FAIL);

                    operatingFrequency.UpdateTestDesc("Transmitter Operating Frequency is : " + dRetVal.ToString("###.##") + "kHz, Limit[" + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue.ToString() + " kHz ~" + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue.ToString() + " kHz]. Measured at " + StaticHelpers.FormatTime(startmsg.dStartTime, Units.none));
                    // Maps the frequency sub-result again, this time with the message stop time as
                    // its end instead of its start time.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(operatingFrequency, startmsg.GlobalPktIndex, startmsg.dStartTime, startmsg.dStopTime);

                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Operatingfrequency, startmsg?.dStartTime.ToString(), dRetVal, Measurement_Unit.Hz, Measurement_Unit_Prefix.kilo));
                    qITestResult.AddTest(operatingFrequency);

                    // By this point maxVr is set whenever startmsg is, so the Vr sub-result always
                    // receives a verdict.
                    if (maxVr != null)

                    {
                        double dVrvalue = -1;
                        dVrvalue = maxVr.Item1;
                        // The range is inclusive, unlike the strict bounds used in the multi-ping
                        // selection loop.
                        if (dVrvalue < 3 || dVrvalue > 9)
                        {
                            voltageregulated.UpdateTestResult(TestResult.FAIL);
                            voltageregulated.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(dVrvalue, Units.none, 3) + "Measured at " + StaticHelpers.FormatTime(startmsg.dStartTime, Units.none));
                        }
                        else
                        {
                            voltageregulated.UpdateTestResult(TestResult.PASS);
                            voltageregulated.UpdateTestDesc("TPR regulated Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(dVrvalue, Units.none, 3) + "Measured at " + StaticHelpers.FormatTime(startmsg.dStartTime, Units.none));
                        }
                        ModuleHelperTPR.Map_TestResult_Index_Timing(voltageregulated, startmsg.GlobalPktIndex, startmsg.dStartTime, startmsg.dStartTime);

                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Voltageregulated, startmsg?.dStartTime.ToString(), dVrvalue, Measurement_Unit.Volt, Measurement_Unit_Prefix.nano));
                    }

                    // The Vr sub-result is added after the frequency sub-result, giving the order
                    // 1 then 2.
                    qITestResult.AddTest(voltageregulated);
                }
                else
                {
                    // Without a transmitter DigitalPingStart, only this NotCompleted frequency
                    // sub-result is added.
                    operatingFrequency.UpdateTestResult(TestResult.NotCompleted);
                    operatingFrequency.UpdateTestDesc("BSUT could not initiated Digital Ping, verify capture and re-run if required.");
                    qITestResult.AddTest(operatingFrequency);
                }
                return return_var = false;
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId.ToString() + "_" + coilType.ToString() + " _ " + e?.ToString());
            }
            return return_var = false;
        }

        /// <summary>
        /// Finds the first DigitalPingStart directly followed by a DigitalPingStop whose stop time
        /// is at least 0.042 after the start message's start time. It reads the average at the
        /// start message's stop time plus 0.04. For a start at 1.000 and a stop at 1.050, the gap
        /// of 0.050 qualifies. When no pair qualifies, it returns -1 and leaves dmeasuredTime at 0.
        /// </summary>
        private double dValidateRectifiedVoltage(List<QIMsg> qIMsgs, out double dmeasuredTime)
        {
            double dRetVal = -1;
            dmeasuredTime = 0;
            // The loop stops one short of the end, so the following message can always be indexed.
            for (int i = 0; i < qIMsgs.Count - 1; i++)
            {
                if (qIMsgs[i].msgType == MsgType.DigitalPingStart)//Digital Ping Start
                {

                    if (i + 1 < qIMsgs.Count)
                    {
                        if (qIMsgs[i + 1].msgType == MsgType.DigitalPingStop)//digital ping stop
                        {
                            double diffTime = qIMsgs[i + 1].dStopTime - qIMsgs[i].dStartTime;
                            if (diffTime >= 0.042)
                            {
                                // Uses a window argument of 0.001, ten times the 0.0001 used by
                                // the other Vr reads.
                                dRetVal = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, (qIMsgs[i].dStopTime + 0.04), 0.001, "");
                                dmeasuredTime = qIMsgs[i].dStopTime + 0.04;
                                break;
                            }
                        }

                    }

                }

            }
            return dRetVal;

        }


        /// <summary>
        /// Builds the status that ExecuteTestcase waits on: one VoltageRegulated element with the
        /// user texts shown while the frequency is or is not yet measured.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> s_1 = new List<StatusMessageElement>();

            s_1.Add(new StatusMessageElement(MsgType.VoltageRegulated, true, 1, MsgDecodedEnum.OPFrequency)

            {
                strReceivedExpData = "Tester measured Operating Frequency."

            ,
                strNotreceivedExpData = "Tester yet to measure Operating Frequency, please adjust the coil !"
            });

            return new StatusMessage(s_1, 1);
        }

        /// <summary>
        /// Sets the multi-ping flag before execution so it is already known if validation happens
        /// to run without ExecuteTestcase.
        /// </summary>
        public override void PreExecutionCheck()
        {
            isMultiPingPtx = AppController.projectConfiguration.TesterConfigurationModel.isPtxSupportsMultiPings;
        }

        /// <summary>
        /// Returns false without making any check.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return false;
        }

        /// <summary>
        /// This override, spelled with a capital T, is separate from ValidateSubtest. ValidateTest
        /// calls ValidateSubtest, not this method, which returns false.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testCase, QIvalidationhelper QiPktData)
        {
            return false;
        }
    }
}
