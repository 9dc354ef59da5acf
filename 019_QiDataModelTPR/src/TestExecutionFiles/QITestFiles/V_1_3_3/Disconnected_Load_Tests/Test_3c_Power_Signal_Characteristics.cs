using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using QiDataResultsModel;
using TelroTra;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Disconnected_Load_Tests
{
    /// <summary>
    /// Test step whose capture and validation methods share the isMultiPingPtx flag, the inherited
    /// qIvalidationhelpers list and the test case's result and measurement objects.
    /// </summary>
    public class Test_3c_Power_Signal_Characteristics : TCExecutionAbstract
    {
        /// <summary>
        /// Chooses the voltage-sample rule in ValidateSubtest: when true, the first sample strictly
        /// between 3 and 15 is used; otherwise the largest positive sample is used.
        /// </summary>
        bool isMultiPingPtx = false;

        /// <summary>
        /// Does the capture only when the test is selected, then appends the collected messages to
        /// qIvalidationhelpers for ValidateTest to read. If an exception is thrown, it is logged
        /// and the Stop_Service call inside the try is skipped.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bReturn = false;
            
            try
            {
              
                // The flag is read again here so that ValidateSubtest uses the configuration value
                // current at capture time, whether or not PreExecutionCheck ran before.
                isMultiPingPtx=AppController.projectConfiguration.TesterConfigurationModel.isPtxSupportsMultiPings;
                // The service is started before the selection check, so it is started and stopped
                // even for a test that is not selected.
                ObjComm.Start_Service(testCase.TestId.ToString(), null);


                if (testCase.TestResultObject.m_IsSelected) 
                {

                    string userInteractstate = "Monitor Picoscope application for Rectified Voltage and Operating Frequency excatly after 40ms of BSUT Digital Ping.," + Environment.NewLine + "Update Measured values.";
                    string dmaDataDescription = "Update Measured Rectified Voltage values ";


                    double dRefVolt = 0;
                    double doperFreq = 0;
                    double doperFreqLimit = -1;

                    if (testCase.TestResultObject.m_IsSelected)
                    {

                        // Starts the test case with argument 1 on the DC signal, and WaitFor(500)
                        // pauses before the interaction requests are issued.
                        ObjComm.StartTestCase_V_1_3(1, CoilType.DCSignal);
                        ObjComm.WaitFor(500);
                        
                        // The user action is requested on the AC signal and the DMA check on the
                        // DC signal, in that order.
                        ObjComm.Pol_UserInteractions(TestAction.User_Action, CoilType.ACSignal,true,true);
                        ObjComm.Pol_UserInteractions(TestAction.VerifyDMA, CoilType.DCSignal,true,true);

                        // Blocks until waitforvalidMsgs returns, matching incoming messages
                        // against the list from AddStatusMsgs and using the current firmware
                        // update count; Getupdatedmsgs then supplies what was gathered.
                        ObjComm.waitforvalidMsgs(10, 60,ObjComm.iFWmsupdateCount,AddStatusMsgs());
                        // One helper is added per run. ValidateTest reads only index 0, so a
                        // second run on the same instance does not change the validation.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs() , testCase.TestResultObject.m_SubtestEnum, CoilType.DCSignal));

                    }
                }
   
                ObjComm.Stop_Service(testCase.TestId.ToString(),null);


            }
            catch (Exception e)
            {
                // Only logged, so the helper list may stay empty, and ValidateTest then reports
                // Error_No_Data_Captured.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ApplyLog, testCase.TestId.ToString() + " :  _ " + e?.ToString());
            }
            return bReturn;
        }

        /// <summary>
        /// Grades the first captured helper with ValidateSubtest, which adds its sub-results to the
        /// test's own result object. testtemplate is the same reference as
        /// testCase.TestResultObject, so the final update applies that object's aggregated result
        /// to itself.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bValidTest = false;
            if (qIvalidationhelpers.Count>0)
            {
                QIvalidationhelper objValidationhelper = qIvalidationhelpers[0];
                QITestResult testtemplate = testCase.TestResultObject;
                // The coil type comes from the helper, which ExecuteTestcase built with
                // CoilType.DCSignal.
                ValidateSubtest(testtemplate,objValidationhelper ,objValidationhelper.coilType_TPR);

                testCase.TestResultObject.UpdateTestResult(testtemplate.TestResult);
            }
            else
            {
                // This branch is reached when ExecuteTestcase added no helper, for example because
                // the test was not selected or an exception was thrown before the add.
                testCase.TestResultObject.UpdateTestResult(TestResult.Error_No_Data_Captured);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");

            }
            return bValidTest;
        }


        /// <summary>
        /// Works like ValidateSubtest, but it reads the frequency from an OperatingFrequence
        /// message and uses DynamicLoadModulation samples for Vr, falling back to V_Rectifier
        /// samples only when there are none. If the capture-based frequency check fails, all
        /// sub-results are discarded and the DMA path produces new ones.
        /// </summary>
        public bool ReValidateSubtest(QITestResult qITestResult, QIvalidationhelper QIpacketcollector, CoilType coilType, double dRefVolt = -1, double doperFreq = -1)
        {
            bool bValidTest = false;
            try
            {
                // Sub-result 1 holds the frequency verdict and sub-result 2 the rectified-voltage
                // verdict; the coil type is added to the name of sub-result 2.
                QITestResult testresultElement_0 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure F(op) of AC signal ", 1);
                QITestResult testresultElement_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure V(r) of DC signal #" + coilType.ToString(), 2);

                List<QIMsg> qIMsgs = QIpacketcollector.qIMsgs;
                List<AssersionMsg> FWassersionMsgs = QIpacketcollector.FWassersionMsgs;

                // The digital ping anchors the search: its message index is where the frequency
                // lookup starts, and without it only an error sub-result is added.
                QIMsg QImessage = ObjComm.objhelper.GetQImessage(qIMsgs, true, MsgType.DigitalPing);

                if (QImessage!=null)
                {

                    double dOperatingFreq = -1;
                    AssersionMsg FWMessage = null;

                    double ddecodedValue = -1;
                    // This first frequency message is replaced by the voltage sample chosen below
                    // whenever a positive sample exists.
                    FWMessage = ObjComm.objhelper.GetFrequencymsg(FWassersionMsgs, QImessage.iMsgInd, out ddecodedValue, MsgType.OperatingFrequence);

                    List<AssersionMsg> FWDynamicLoadmsgs = FWassersionMsgs.FindAll(x => x.msgType == MsgType.DynamicLoadModulation);

                    List<Tuple<double, double, AssersionMsg>> colVr = new List<Tuple<double, double, AssersionMsg>>();
                    // For example, if the capture has two DynamicLoadModulation messages and five
                    // V_Rectifier messages, only the two DynamicLoadModulation messages are
                    // sampled.
                    if (FWDynamicLoadmsgs.Count > 0)
                    {
                        for (int i = 0; i < FWDynamicLoadmsgs.Count; i++)
                        {
                            if (FWDynamicLoadmsgs[i].msgType == MsgType.DynamicLoadModulation)
                            {
                                // Each sample is the channel 2 average over a 0.0001 window
                                // starting at the message start time. The tuple stores that
                                // average, the start time and the message.
                                double dt = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, FWDynamicLoadmsgs[i].dStartTime, 0.0001);
                                colVr.Add(new Tuple<double, double, AssersionMsg>(dt, FWDynamicLoadmsgs[i].dStartTime, FWDynamicLoadmsgs[i]));
                            }
                        }
                    }
                    else
                    {
                        FWDynamicLoadmsgs = FWassersionMsgs.FindAll(x => x.msgType == MsgType.V_Rectifier);
                        for (int i = 0; i < FWDynamicLoadmsgs.Count; i++)
                        {
                            if (FWDynamicLoadmsgs[i].msgType == MsgType.V_Rectifier)
                            {
                                double dt = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, FWDynamicLoadmsgs[i].dStartTime, 0.0001);
                                colVr.Add(new Tuple<double, double, AssersionMsg>(dt, FWDynamicLoadmsgs[i].dStartTime, FWDynamicLoadmsgs[i]));
                            }
                        }

                    }

                    Tuple<double, double, AssersionMsg> objBestPolledVrValue = null;
                    double dbestDeltaVr = 0;
                    // Keeps the highest average. Because dbestDeltaVr starts at 0 and the
                    // comparison is strict, a sample of 0 or below is never chosen. With averages
                    // 4.8, 5.1 and 5.0, the 5.1 sample wins, and its message then supplies the
                    // frequency and the timing.
                    for (int i = 0; i < colVr.Count; i++)
                    {
                        if (colVr[i].Item1 > dbestDeltaVr)
                        {
                            objBestPolledVrValue = colVr[i];
                            dbestDeltaVr = colVr[i].Item1;
                            FWMessage = colVr[i].Item3;
                        }

                    }

                    // When no sample was positive but a frequency message exists, the voltage is
                    // sampled at that message's start time instead.
                    if (objBestPolledVrValue == null && FWMessage != null)
                    {
                        double dt = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, FWMessage.dStartTime, 0.0001);
                        objBestPolledVrValue = new Tuple<double, double, AssersionMsg>(dt, FWMessage.dStartTime, FWMessage);
                    }


                    // Without a message, only the frequency sub-result is added and the method
                    // returns, so the DMA retry at the end is not reached.
                    if (FWMessage == null)
                    {
                        testresultElement_0.UpdateTestResult(TestResult.Error_No_Data_Captured);
                        testresultElement_0.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required");
                        qITestResult.AddTest(testresultElement_0);
                        return false;
                    }

                    dOperatingFreq = FWMessage.F_operatingFreq_kHz;
                    // A frequency of -1 means the frequency was not measured, and it takes the
                    // same early return.
                    if (dOperatingFreq == -1)
                    {
                        testresultElement_0.UpdateTestResult(TestResult.Error_No_Data_Captured);
                        testresultElement_0.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required");
                        qITestResult.AddTest(testresultElement_0);
                        return false;
                    }

                    // The pass band is the lookup entry for the current transmitter type widened
                    // by 5% on each side. For example, dMinvalue 100 and dmaxvalue 200 give an
                    // inclusive band from 95 to 210.
                    if (dOperatingFreq >= (ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue*0.95) && dOperatingFreq <= (ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue*1.05))
                        testresultElement_0.UpdateTestResult(TestResult.PASS);
                    else
                        testresultElement_0.UpdateTestResult(TestResult.FAIL);

                    // The limits printed are the widened ones. The measured value uses "###.##",
                    // so it shows at most two decimals.
                    testresultElement_0.UpdateTestDesc("Transmitter Operating Frequency is : " + dOperatingFreq.ToString("###.##") + "kHz, Limit[" + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue * 0.95 + " kHz ~" + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue * 1.05 + " kHz]. Measured at " + StaticHelpers.FormatTime(FWMessage.dStartTime, Units.MILLI));



                    // Links the frequency verdict to the chosen message's packet index and its
                    // start and stop times.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(testresultElement_0, FWMessage.GlobalPktIndex, FWMessage.dStartTime, FWMessage.dStopTime);


                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.ACSignal_Frequency, FWMessage?.dStartTime.ToString(), dOperatingFreq, Measurement_Unit.F, Measurement_Unit_Prefix.k));

                    qITestResult.AddTest(testresultElement_0);

                    // The tuple cannot be null at this point: a null FWMessage already returned
                    // above, and otherwise the fallback filled the tuple.
                    if (objBestPolledVrValue != null)
                    {
                        double Rectifiedvolt = -1;
                        Rectifiedvolt = objBestPolledVrValue.Item1;

                        // Passes from 3 to 15 inclusive on the channel 2 average. For example,
                        // 2.95 fails and 3.0 passes.
                        if (Rectifiedvolt < 3 || Rectifiedvolt > 15)
                        {
                            testresultElement_1.UpdateTestResult(TestResult.FAIL);
                            testresultElement_1.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [3V ~ 15V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(Rectifiedvolt, Units.MILLI, 3) + "Measured at " + StaticHelpers.FormatTime(FWMessage.dStartTime, Units.MILLI));
                        }
                        else
                        {
                            testresultElement_1.UpdateTestResult(TestResult.PASS);
                            testresultElement_1.UpdateTestDesc("TPR regulated Rectified voltage Vr to [3V ~ 15V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(Rectifiedvolt, Units.MILLI, 3) + "Measured at " + StaticHelpers.FormatTime(FWMessage.dStartTime, Units.MILLI));
                        }



                        ModuleHelperTPR.Map_TestResult_Index_Timing(testresultElement_1, FWMessage.GlobalPktIndex, FWMessage.dStartTime, FWMessage.dStopTime);
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.V_CDC, FWMessage?.dStartTime.ToString(), Rectifiedvolt, Measurement_Unit.Volt, Measurement_Unit_Prefix.m));
                    }

                    // Sub-result 2 is added after sub-result 1 on every path that gets this far.
                    qITestResult.AddTest(testresultElement_1);


                    
                }
                else
                {
                    testresultElement_0.UpdateTestResult(TestResult.Error_No_Data_Captured);
                    testresultElement_0.UpdateTestDesc("BSUT could not initiated Digital Ping, verify capture and re-run if required.");
                    qITestResult.AddTest(testresultElement_0);
                }


                // The retry happens only on FAIL, not on Error_No_Data_Captured. ResetTestResults
                // runs before ValidateUsingDMAData adds its own sub-results to the same object.
                if (testresultElement_0.TestResult == TestResult.FAIL)
                {
                    qITestResult.ResetTestResults();
                    ValidateUsingDMAData(qITestResult, QIpacketcollector, coilType);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ApplyLog, testCase.TestId.ToString() + coilType.ToString() + " _ " + e?.ToString());

            }
            return bValidTest;
        }

        /// <summary>
        /// The validation used by ValidateTest. Only V_Rectifier messages are considered, both for
        /// the starting message and for the voltage samples, and there is no DMA retry.
        /// </summary>
        public bool ValidateSubtest(QITestResult qITestResult, QIvalidationhelper QIpacketcollector, CoilType coilType, double dRefVolt = -1, double doperFreq = -1)
        {
            bool bValidTest = false;
            try
            {
                QITestResult testresultElement_0 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure F(op) of AC signal ", 1);
                QITestResult testresultElement_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure V(r) of DC signal #" + coilType.ToString(), 2);

                List<QIMsg> qIMsgs = QIpacketcollector.qIMsgs;
                List<AssersionMsg> FWassersionMsgs = QIpacketcollector.FWassersionMsgs;

                QIMsg QImessage = ObjComm.objhelper.GetQImessage(qIMsgs, true, MsgType.DigitalPing);
                if (QImessage != null)
                {
                    double dOperatingFreq = -1;
                    AssersionMsg FWMessage = null;

                    double ddecodedValue = -1;
                    // The starting message is a V_Rectifier message, and its F_operatingFreq_kHz
                    // supplies the frequency if no voltage sample replaces it.
                    FWMessage = ObjComm.objhelper.GetFrequencymsg(FWassersionMsgs, QImessage.iMsgInd, out ddecodedValue, MsgType.V_Rectifier);

                    List<AssersionMsg> FWDynamicLoadmsgs = FWassersionMsgs.FindAll(x => x.msgType == MsgType.V_Rectifier);


                    List<Tuple<double, double, AssersionMsg>> colVr = new List<Tuple<double, double, AssersionMsg>>();

                    FWDynamicLoadmsgs = FWassersionMsgs.FindAll(x => x.msgType == MsgType.V_Rectifier);
                    for (int i = 0; i < FWDynamicLoadmsgs.Count; i++)
                    {
                        if (FWDynamicLoadmsgs[i].msgType == MsgType.V_Rectifier)
                        {
                            // The same channel 2 average over a 0.0001 window at each message
                            // start time as in ReValidateSubtest.
                            double dt = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, FWDynamicLoadmsgs[i].dStartTime, 0.0001);
                            colVr.Add(new Tuple<double, double, AssersionMsg>(dt, FWDynamicLoadmsgs[i].dStartTime, FWDynamicLoadmsgs[i]));
                        }
                    }

                    Tuple<double, double, AssersionMsg> objBestPolledVrValue = null;
                    double dbestDeltaVr = 0;
                    for (int i = 0; i < colVr.Count; i++)
                    {
                        // With averages 2.1, 5.0 and 7.2, multi-ping mode stops at 5.0 and the
                        // other mode picks 7.2. In multi-ping mode, if no sample lies strictly
                        // between 3 and 15, the last sample is used, even one of 0 or below. A
                        // sample of exactly 3 does not stop the loop, although the inclusive check
                        // below would pass it.
                        if(isMultiPingPtx)
                        {
                            objBestPolledVrValue = colVr[i];
                            dbestDeltaVr = colVr[i].Item1;
                            FWMessage = colVr[i].Item3;

                            if(dbestDeltaVr > 3 && dbestDeltaVr < 15)
                            {
                                break;
                            }
                        }
                        else if (colVr[i].Item1 > dbestDeltaVr)
                        {
                            objBestPolledVrValue = colVr[i];
                            dbestDeltaVr = colVr[i].Item1;
                            FWMessage = colVr[i].Item3;
                        }

                    }

                    // When the list had no V_Rectifier samples, the starting message is sampled
                    // instead.
                    if (objBestPolledVrValue == null && FWMessage != null)
                    {
                        double dt = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, FWMessage.dStartTime, 0.0001);
                        objBestPolledVrValue = new Tuple<double, double, AssersionMsg>(dt, FWMessage.dStartTime, FWMessage);
                    }


                    // Only the frequency error is added, and sub-result 2 is left out on this
                    // early return.
                    if (FWMessage == null)
                    {
                        testresultElement_0.UpdateTestResult(TestResult.Error_No_Data_Captured);
                        testresultElement_0.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required");
                        qITestResult.AddTest(testresultElement_0);
                        return false;
                    }

                    dOperatingFreq = FWMessage.F_operatingFreq_kHz;
                    if (dOperatingFreq == -1)
                    {
                        testresultElement_0.UpdateTestResult(TestResult.Error_No_Data_Captured);
                        testresultElement_0.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required");
                        qITestResult.AddTest(testresultElement_0);
                        return false;
                    }

                    // Same pass band as the other path: the lookup limits widened by 5%.
                    if (dOperatingFreq >= (ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue * 0.95) && dOperatingFreq <= (ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue * 1.05))
                        testresultElement_0.UpdateTestResult(TestResult.PASS);
                    else
                        testresultElement_0.UpdateTestResult(TestResult.FAIL);

                    testresultElement_0.UpdateTestDesc("Transmitter Operating Frequency is : " + dOperatingFreq.ToString("###.##") + "kHz, Limit[" + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue * 0.95 + " kHz ~" + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue * 1.05 + " kHz]. Measured at " + StaticHelpers.FormatTime(FWMessage.dStartTime, Units.MILLI));



                    ModuleHelperTPR.Map_TestResult_Index_Timing(testresultElement_0, FWMessage.GlobalPktIndex, FWMessage.dStartTime, FWMessage.dStopTime);


                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.ACSignal_Frequency, FWMessage?.dStartTime.ToString(), dOperatingFreq, Measurement_Unit.F, Measurement_Unit_Prefix.k));

                    qITestResult.AddTest(testresultElement_0);

                    if (objBestPolledVrValue != null)
                    {
                        double Rectifiedvolt = -1;
                        Rectifiedvolt = objBestPolledVrValue.Item1;

                        // Inclusive range from 3 to 15; the measurement is recorded with the milli
                        // prefix, as in ReValidateSubtest.
                        if (Rectifiedvolt < 3 || Rectifiedvolt > 15)
                        {
                            testresultElement_1.UpdateTestResult(TestResult.FAIL);
                            testresultElement_1.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [3V ~ 15V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(Rectifiedvolt, Units.MILLI, 3) + "Measured at " + StaticHelpers.FormatTime(FWMessage.dStartTime, Units.MILLI));
                        }
                        else
                        {
                            testresultElement_1.UpdateTestResult(TestResult.PASS);
                            testresultElement_1.UpdateTestDesc("TPR regulated Rectified voltage Vr to [3V ~ 15V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(Rectifiedvolt, Units.MILLI, 3) + "Measured at " + StaticHelpers.FormatTime(FWMessage.dStartTime, Units.MILLI));
                        }



                        ModuleHelperTPR.Map_TestResult_Index_Timing(testresultElement_1, FWMessage.GlobalPktIndex, FWMessage.dStartTime, FWMessage.dStopTime);
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.V_CDC, FWMessage?.dStartTime.ToString(), Rectifiedvolt, Measurement_Unit.Volt, Measurement_Unit_Prefix.m));
                    }

                    qITestResult.AddTest(testresultElement_1);



                }
                else
                {
                    // When the ping is missing, only the frequency sub-result carries the error.
                    testresultElement_0.UpdateTestResult(TestResult.Error_No_Data_Captured);
                    testresultElement_0.UpdateTestDesc("BSUT could not initiated Digital Ping, verify capture and re-run if required.");
                    qITestResult.AddTest(testresultElement_0);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ApplyLog, testCase.TestId.ToString() + coilType.ToString() + " _ " + e?.ToString());

            }
            return bValidTest;
        }


        /// <summary>
        /// Measures the frequency again from streamed coil voltage, once for each DigitalPing,
        /// OperatingFrequence, DigitalPingResponse sequence, and stores each result under the
        /// sequence's second message. It then picks the sequence whose key has the highest channel
        /// 2 average and checks its frequency against the unwidened limits and that average against
        /// 3 to 9.
        /// </summary>
        void ValidateUsingDMAData(QITestResult qITestResult, QIvalidationhelper QIpacketcollector, CoilType coilType, double dRefVolt = -1, double doperFreq = -1)
        {
            bool bValidTest = false;

            QITestResult testresultElement_0 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure F(op) of AC signal ", 1);
            QITestResult testresultElement_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure V(r) of DC signal #" + coilType.ToString(), 2);
            try
            {
                DataStreamService objDstreamservice = DataStreamService.getDatastreamerServiceObj();

                double dFop = -1;
                double dspecLimit = -1;
                AssersionMsg FWMessage = null;

                QISignalLane measOperatingFreqObj = new QISignalLane();

                Dictionary<iMsg, double> dcolOperFreq = new Dictionary<iMsg, double>();
                // Each inner list follows the given message-type pattern, so index 1 is the
                // message between the first and the last one.
                List<List<iMsg>> opFreqImsgSequence = ObjComm.objhelper.GetListOfImsgSequencefromList(QIpacketcollector, new List<MsgType> { MsgType.DigitalPing, MsgType.OperatingFrequence, MsgType.DigitalPingResponse });

                foreach (List<iMsg> imsgSequences in opFreqImsgSequence)
                {
                    FSKEyeData objfskeydata = new FSKEyeData();
                    // The data window runs from the end of the first message to the start of the
                    // last one, which covers the middle of the sequence.
                    objDstreamservice.FormatFSKEyeData(imsgSequences.First().dStopTime, imsgSequences.Last().dStartTime, out objfskeydata);


                    // Null eye data adds an error sub-result for that sequence. Other sequences
                    // can still produce values, so the result can end up holding both an error
                    // entry and measured entries.
                    if (objfskeydata != null)
                    {

                        // Coil voltage samples are cast to ushort and decoded as 12-bit ADC values
                        // on channel 0.
                        List<double> lstACVoltage = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(0, objfskeydata.CoilVoltage.ConvertAll<ushort>(x => (ushort)x));

                        // The same lane object is reused for every sequence, and each pass
                        // overwrites its buffer fields before the edge crossings are found.
                        measOperatingFreqObj.ReadSignal();

                        if (lstACVoltage.Count > 0)
                        {

                            measOperatingFreqObj.m_Signal.DataChunkBuffer = lstACVoltage.ToArray();
                            measOperatingFreqObj.m_Signal.MaxValue = lstACVoltage.Max();
                            measOperatingFreqObj.m_Signal.MinValue = lstACVoltage.Min();
                            measOperatingFreqObj.m_Signal.RecordLength = lstACVoltage.Count();
                            measOperatingFreqObj.m_Signal.SampleRate = 240e-9;
                            measOperatingFreqObj.m_Signal.ChunkEndIndex = lstACVoltage.Count();
                            measOperatingFreqObj.m_Signal.ChunkStartIndex = 0;
                            // Edge crossings are found between the buffer's own maximum and
                            // minimum over the whole buffer, from index 0 to its length.
                            measOperatingFreqObj.UpdateEdgeCrossings(measOperatingFreqObj.m_Signal.MaxValue, measOperatingFreqObj.m_Signal.MinValue, 0, measOperatingFreqObj.m_Signal.DataChunkBuffer.Length);
                            measOperatingFreqObj.m_Signal.ChunkStartIndex = 0;
                            measOperatingFreqObj.m_Signal.ChunkEndIndex = lstACVoltage.Count;



                            List<PowerCycleTimeperiod> cycletimeperiod = measOperatingFreqObj.GetTimePeriods();

                            // The lane's result is turned into dFop as 1e6 divided by it; for
                            // example, 10 gives 100000. A result of 0 gives positive infinity
                            // under double division, which then fails the range check.
                            dFop = 1e6 / measOperatingFreqObj.GetoperatingFreq(cycletimeperiod);

                            // Each sequence is keyed by its second message. Dictionary.Add throws
                            // on a duplicate key, and the catch below then logs it and adds the
                            // frequency entry as not measured.
                            dcolOperFreq.Add(imsgSequences[1], dFop);

                        }

                    }
                    else
                    {
                        testresultElement_0.UpdateTestResult(TestResult.Error_No_Data_Captured);
                        testresultElement_0.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required");
                        qITestResult.AddTest(testresultElement_0);

                    }
                }



                // No entries means that no sequence produced voltage samples.
                if (dcolOperFreq.Count > 0)
                {
                    iMsg m_bestMessage = null;
                    double dbestOperFreq = 0;
                    foreach (KeyValuePair<iMsg, double> keyValuePair in dcolOperFreq)
                    {
                        // dFop is reused here to hold the channel 2 average at the key's start
                        // time, not a frequency. The best key is the one with the highest positive
                        // average.
                        dFop = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, keyValuePair.Key.dStartTime, 0.0001);
                        if (dFop > dbestOperFreq)
                        {
                            dbestOperFreq = dFop;
                            m_bestMessage = keyValuePair.Key;
                        }

                    }


                    // m_bestMessage stays null when every average is 0 or below.
                    if (m_bestMessage != null)
                    {
                        // There is no 5% widening here. With limits 100 and 200, a value of 99
                        // fails on this path but would pass the capture-based check.
                        if (dcolOperFreq[m_bestMessage] >= ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue && dcolOperFreq[m_bestMessage] <= ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue)
                            testresultElement_0.UpdateTestResult(TestResult.PASS);
                        else
                            testresultElement_0.UpdateTestResult(TestResult.FAIL);

                        testresultElement_0.UpdateTestDesc("Transmitter Operating Frequency is : " + dcolOperFreq[m_bestMessage].ToString("###.##") + "kHz, Limit[" + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue + " kHz ~" + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue + " kHz]  Measured at " + StaticHelpers.FormatTime(m_bestMessage.dStartTime, Units.MILLI));
                        qITestResult.AddTest(testresultElement_0);


                        // Only the frequency is added to m_MeasurementObj on this path, and
                        // neither sub-result is linked to packet index and timing.
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.ACSignal_Frequency, m_bestMessage?.dStartTime.ToString(), dcolOperFreq[m_bestMessage], Measurement_Unit.F, Measurement_Unit_Prefix.k));

                        // This is the same average that selected this key.
                        double Rectifiedvolt = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, m_bestMessage.dStartTime, 0.0001);

                        // Inclusive range from 3 to 9, narrower than the 15 upper bound of the
                        // capture-based checks.
                        if (Rectifiedvolt < 3 || Rectifiedvolt > 9)
                        {
                            testresultElement_1.UpdateTestResult(TestResult.FAIL);
                            testresultElement_1.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(Rectifiedvolt, Units.MILLI, 3) + " Measured at " + StaticHelpers.FormatTime(m_bestMessage.dStartTime, Units.MILLI));
                        }
                        else
                        {
                            testresultElement_1.UpdateTestResult(TestResult.PASS);
                            testresultElement_1.UpdateTestDesc("TPR regulated Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(Rectifiedvolt, Units.MILLI, 3) + " Measured at " + StaticHelpers.FormatTime(m_bestMessage.dStartTime, Units.MILLI));
                        }

                        qITestResult.AddTest(testresultElement_1);
                    }
                    else
                    {
                        // Reached when every sequence average was 0 or below.
                        testresultElement_0.UpdateTestResult(TestResult.Error_No_Data_Captured);
                        testresultElement_0.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required");
                        qITestResult.AddTest(testresultElement_0);
                    }

                }
                else
                {
                    // No sequence produced voltage data, or no sequence matched the pattern.
                    testresultElement_0.UpdateTestResult(TestResult.Error_No_Data_Captured);
                    testresultElement_0.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required");
                    qITestResult.AddTest(testresultElement_0);

                }



            }
            catch (Exception e)
            {
                // A thrown exception ends the loop, for example from a duplicate key or from
                // First() on an empty sequence. Sub-results added before it are kept, and a
                // frequency error is added after them.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ApplyLog, testCase.TestId.ToString() + coilType.ToString() + " _ " + e?.ToString());
                testresultElement_0.UpdateTestResult(TestResult.Error_No_Data_Captured);
                testresultElement_0.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required");
                qITestResult.AddTest(testresultElement_0);
            }
        }



        /// <summary>
        /// Finds the first DigitalPing directly followed by a DigitalPingResponse whose span from
        /// the ping start to the response stop is at least 0.042. It returns the channel 2 average
        /// over a 0.001 window starting 0.040 after the ping stops, and puts that time in
        /// dmeasuredTime. For example, a ping stopping at 1.010 whose response stops at 1.050 from
        /// a 1.000 start has a span of 0.050, so the sample time is 1.050. It returns -1 with time
        /// 0 when no pair qualifies.
        /// </summary>
        double dValidateRectifiedVoltage(List<QIMsg> qIMsgs, out double dmeasuredTime)
        {
            double dOperatingFreq = -1;
            dmeasuredTime = 0;

            // The loop stops one message before the end so that i + 1 is always a valid index; a
            // list with fewer than two messages skips the loop and returns -1.
            for (int i = 0; i < qIMsgs.Count - 1; i++)
            {
                if (qIMsgs[i].msgType == MsgType.DigitalPing)
                {
                    if (i + 1 < qIMsgs.Count)
                    {
                        if (qIMsgs[i + 1].msgType == MsgType.DigitalPingResponse)
                        {
                            double delta = qIMsgs[i + 1].dStopTime - qIMsgs[i].dStartTime;

                            if (delta >= 0.042)
                            {
                                dOperatingFreq = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, qIMsgs[i].dStopTime + 0.040, 0.001);
                                dmeasuredTime = qIMsgs[i].dStopTime + 0.040;
                                break;
                            }


                        }

                    }
                }
            }


            return dOperatingFreq;
        }

        /// <summary>
        /// Builds the wait condition for ExecuteTestcase: a single element that expects a decoded
        /// V_Rectifier message, with the texts shown while it is missing and once it is received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            /* get the Messages description which needs to be captured */


            List<StatusMessageElement> lststatusMessages = new List<StatusMessageElement>();
            StatusMessageElement object_RegulatedRV = new StatusMessageElement(MsgType.V_Rectifier, true, 1, MsgDecodedEnum.Decoded);
            object_RegulatedRV.strReceivedExpData = "Tester measured Operating Frequency.";
            object_RegulatedRV.strNotreceivedExpData = "Tester yet to measure Operating Frequency, please adjust the coil !";

            lststatusMessages.Add(object_RegulatedRV);


            return new StatusMessage(lststatusMessages);
        }

        /// <summary>
        /// Loads isMultiPingPtx from the tester configuration before the run; ExecuteTestcase reads
        /// it again when capture starts.
        /// </summary>
        public override void PreExecutionCheck()
        {
            isMultiPingPtx = AppController.projectConfiguration.TesterConfigurationModel.isPtxSupportsMultiPings;

        }
    }
}
