/*
 * Runs and scores one disconnected-load test of a transmitter's power signal on coil A.
 * ExecuteTestcase drives the tester through a digital ping and a power start, waits for the status
 * messages built by AddStatusMsgs, and stores the captured messages as a QIvalidationhelper.
 * ValidateTest passes the first stored helper to ValidateSubtest. ValidateSubtest finds the power
 * transfer contract, picks one multi-ping power message by its averaged measured voltage, and
 * records two subresults: operating frequency checked against the transmitter lookup table, and
 * rectified voltage checked against a 3 to 9 window. ReValidateSubtest follows the same path, but
 * when its frequency subresult ends as FAIL it clears the results and measures again from raw coil
 * samples through ValidateUsingDMAData. ExecuteTestcase or PreExecutionCheck must run first,
 * because each copies the isMultiPingPtx setting that ValidateSubtest reads.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using QiDataResultsModel;
using TelroTra;
using LordeLix;
using QiDataModelTPR.Helpers;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Disconnected_Load_Tests
{
    /// <summary>
    /// The inherited members testCase, ObjComm and qIvalidationhelpers carry the test record, the
    /// link to the tester and the captured message sets. Execution and validation share these, so
    /// ExecuteTestcase must fill qIvalidationhelpers before ValidateTest can score anything.
    /// </summary>
    public class Test_3b_Power_Signal_Characteristics : TCExecutionAbstract
    {
        #region local_variables
        /// <summary>
        /// ExecuteTestcase and PreExecutionCheck copy this from the tester configuration.
        /// ValidateSubtest reads it to choose between first-in-window and highest-voltage message
        /// selection. While neither has run, it keeps its default of false and ValidateSubtest uses
        /// the highest-voltage rule.
        /// </summary>
        private bool isMultiPingPtx = false;
        #endregion
        #region RunTest
        /// <summary>
        /// Execute the Test file
        /// </summary>
        public override bool ExecuteTestcase()
        {
            // retVal is never set to true, so callers see the outcome through
            // testCase.TestResultObject and qIvalidationhelpers, not through the return value.
            bool retVal = false;

            try
            {
                // The flag is refreshed here as well as in PreExecutionCheck, so a configuration
                // change made before this run is seen by the later ValidateSubtest call.
                isMultiPingPtx = AppController.projectConfiguration.TesterConfigurationModel.isPtxSupportsMultiPings;
                // The service is keyed by the test id. The matching Stop_Service call below uses
                // the same key, and the capture steps in between depend on the service having been
                // started.
                ObjComm.Start_Service(testCase.TestId.ToString());
                #region  Section is selected to test
                if (testCase.TestResultObject.m_IsSelected == true)
                {

                    string strInstrctn = "Monitor Picoscope application for Rectified Voltage and Operating Frequency excatly after 40ms of BSUT Digital Ping.," + Environment.NewLine +
                                            "Update Measured values.";
                    string strLableMsg = "Update Measured Rectified Voltage values ";
                    double dRefVolt = 0;
                    double doperFreq = 0;
                    double dpwrMsgTime = -1;

                    #region CoilType_A
                    // Everything from here runs only for a selected section. When nothing is
                    // selected, no helper is added and ValidateTest reports INCOMPLETE.
                    if (testCase.TestResultObject.m_IsSelected == true)
                    {
                        // Only coil A is exercised in this test. The helper added below is tagged
                        // with CoilA, and ValidateTest passes that tag on as the coil type for the
                        // subresult names.
                        ObjComm.StartTestCase_V_1_3(1, CoilType.CoilA, SectionID.PowerSignalCharacteristics, false, true);
                        // The digital ping must come before the power start, because the
                        // validation steps look for a power transfer contract and the power
                        // messages that follow it in this capture.
                        ObjComm.Pol_UserInteractions(TestAction.DigitalPing, CoilType.None, true, true);
                        ObjComm.Pol_UserInteractions(TestAction.StartPower, CoilType.CoilA, true, true);
                        // Blocks until the tester reports the messages described by AddStatusMsgs
                        // (one PowermessageMultipingtype2 frequency message), within the limits
                        // given by the 10 and 60 arguments.
                        ObjComm.waitforvalidMsgs(10, 60, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // Snapshots the captured iMessages and assertion messages into a new
                        // helper. ValidateTest later reads only element 0, so a second run in the
                        // same object would not change the scored data.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), testCase.TestResultObject.m_SubtestEnum, CoilType.CoilA));

                    }
                    #endregion
                }
                #endregion
                // Stop_Service comes after the capture is stored. An exception thrown earlier
                // jumps to the catch block, which skips this call.
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            catch (Exception e)
            {
                // Failures are only written to the debug log. The test result is left as it was,
                // so an empty qIvalidationhelpers list later makes ValidateTest report INCOMPLETE.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " :  _ " + e);
            }
            return retVal;
        }
        #endregion
        #region  Validate
        /// <summary>
        /// Scores the capture stored by ExecuteTestcase. ValidateSubtest adds the frequency and
        /// voltage subresults to testCase.TestResultObject, and that object's TestResult is then
        /// written back as the overall result. With no capture, the test is marked INCOMPLETE with
        /// a hint to check the setup.
        /// </summary>
        public override bool ValidateTest()
        {
            bool retVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // qIvalidation is the same object as testCase.TestResultObject, not a copy. The
                // subresults added through it are therefore the ones the overall result is taken
                // from.
                QITestResult qIvalidation = testCase.TestResultObject;
                #region BPP
                // Only the first helper is scored, using the coil type stored in it (CoilA from
                // ExecuteTestcase).
                ValidateSubtest(qIvalidation, qIvalidationhelpers[0], qIvalidationhelpers[0].coilType_TPR);
                #endregion
                // Writes the result aggregated from the added subresults back into the same
                // object, so the overall verdict reflects the frequency and voltage checks.
                testCase.TestResultObject.UpdateTestResult(qIvalidation.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return retVal;
        }
        /// <summary>
        /// It measures power signal characteristics during load transition.
        /// </summary>
        public bool ReValidateSubtest(QITestResult qITestResult, QIvalidationhelper QIpacketcollector, CoilType coilType, double dRefVolt = -1, double doperFreq = -1)
        {
            // Like ValidateSubtest, but it searches type 1 multi-ping messages before type 2 and
            // always uses the highest-voltage rule. It falls back to ValidateUsingDMAData when the
            // frequency subresult ends as FAIL. The two early returns for a missing message or a
            // frequency of -1 leave before that fallback runs.
            bool retVal = false;
            try
            {
                // Subresult 1 holds the operating frequency and subresult 2 holds the rectified
                // voltage. Only the voltage name carries the coil type.
                var qITestResult_Freq = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure F(op) of AC signal ", 1);
                var qITestResult_Vol = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure V(r) of DC signal #" + coilType.ToString(), 2);

                var qIMsgs = QIpacketcollector.qIMsgs;
                var FWassersionMsgs = QIpacketcollector.FWassersionMsgs;
                //get PowerTransfer Contract Msg

                var PwrContractMsg = ObjComm.objhelper.GetQImessage(qIMsgs, true, MsgType.PowerTransferContract, MsgCategory.Comm);
                // Without a power transfer contract message, no power phase was captured, so only
                // a failing frequency subresult is added (in the else branch below).
                if (PwrContractMsg != null)
                {
                    double dOperFreq = -1;
                    AssersionMsg ModelMsg = null;
                    double dMinLimit = -1;

                    // This is the starting candidate, looked up from the contract's message index.
                    // It is kept only if no multi-ping message below gives a positive averaged
                    // voltage.
                    ModelMsg = ObjComm.objhelper.GetFrequencymsg(FWassersionMsgs, PwrContractMsg.iMsgInd, out dMinLimit, MsgType.PowermessageMultipingtype1);

                    // Type 1 messages are preferred. Type 2 messages are searched only when no
                    // type 1 message exists, so the two kinds are never mixed in one selection.
                    var FWassersionMsgs_multiplemsgs = FWassersionMsgs.FindAll(x => x.msgType == MsgType.PowermessageMultipingtype1);
                    List<Tuple<double, double, AssersionMsg>> average_multiple_Voltage = new List<Tuple<double, double, AssersionMsg>>();

                    if (FWassersionMsgs_multiplemsgs.Count > 0)
                    {
                        for (int x = 0; x < FWassersionMsgs_multiplemsgs.Count; x++)
                        {
                            if (FWassersionMsgs_multiplemsgs[x].msgType == MsgType.PowermessageMultipingtype1)
                            {
                                // Averages channel 1 at the message start time, with a window
                                // argument of 0.0001. Each tuple keeps that voltage, the start
                                // time and the message itself.
                                var dMeasaveragevoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(1, FWassersionMsgs_multiplemsgs[x].dStartTime,0.0001);
                                average_multiple_Voltage.Add(new Tuple<double, double, AssersionMsg>(dMeasaveragevoltage, FWassersionMsgs_multiplemsgs[x].dStartTime, FWassersionMsgs_multiplemsgs[x]));
                            }
                        }
                    }
                    else
                    {
                        FWassersionMsgs_multiplemsgs = FWassersionMsgs.FindAll(x => x.msgType == MsgType.PowermessageMultipingtype2);
                        for (int x = 0; x < FWassersionMsgs_multiplemsgs.Count; x++)
                        {
                            if (FWassersionMsgs_multiplemsgs[x].msgType == MsgType.PowermessageMultipingtype2)
                            {
                                var dMeasaveragevoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(1, FWassersionMsgs_multiplemsgs[x].dStartTime, 0.0001);
                                average_multiple_Voltage.Add(new Tuple<double, double, AssersionMsg>(dMeasaveragevoltage, FWassersionMsgs_multiplemsgs[x].dStartTime, FWassersionMsgs_multiplemsgs[x]));
                            }
                        }
                    }

                    Tuple<double, double, AssersionMsg> average_multiple_Voltagecollection = null;
                    double maxVoltage = 0;

                    // Keeps the message with the highest averaged voltage. Because maxVoltage
                    // starts at 0, entries at or below zero are never picked. Example: averages
                    // 4.2, 5.1 and 0 select the 5.1 entry, and its message replaces ModelMsg.
                    for (int x = 0; x < average_multiple_Voltage.Count; x++)
                    {
                        if (average_multiple_Voltage[x].Item1 > maxVoltage)
                        {
                            average_multiple_Voltagecollection = average_multiple_Voltage[x];
                            maxVoltage = average_multiple_Voltage[x].Item1;
                            ModelMsg = average_multiple_Voltage[x].Item3;
                        }
                    }
                    // Used when no entry had a positive voltage: the voltage is measured at the
                    // starting candidate's own start time instead, so the voltage check can still
                    // run.
                    if (average_multiple_Voltagecollection == null && ModelMsg != null)
                    {
                        var dMeasaveragevoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(1, ModelMsg.dStartTime, 0.0001);
                        average_multiple_Voltagecollection = new Tuple<double, double, AssersionMsg>(dMeasaveragevoltage, ModelMsg.dStartTime, ModelMsg);
                    }

                    #region  Operating Freq:
                    // With no candidate message there is no frequency to report. The method
                    // returns here, so neither the voltage subresult nor the raw-data fallback is
                    // added.
                    if (ModelMsg == null)
                    {
                        qITestResult_Freq.UpdateTestResult(TestResult.FAIL);
                        qITestResult_Freq.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required");
                        qITestResult.AddTest(qITestResult_Freq);
                        return false;
                    }
                    dOperFreq = ModelMsg.F_operatingFreq_kHz;
                    // -1 is treated as "frequency not measured", and it also ends the method
                    // before the raw-data fallback.
                    if (dOperFreq == -1)
                    {
                        qITestResult_Freq.UpdateTestResult(TestResult.FAIL);
                        qITestResult_Freq.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required");
                        qITestResult.AddTest(qITestResult_Freq);
                        return false;
                    }
                    // Both limits are inclusive and come from the lookup-table entry for the
                    // current CommonHelper.transmitterType, in kHz like F_operatingFreq_kHz.
                    if (dOperFreq >= ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue && dOperFreq <= ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue)
                        qITestResult_Freq.UpdateTestResult(TestResult.PASS);
                    else
                        qITestResult_Freq.UpdateTestResult(TestResult.FAIL);

                    // The format "###.##" prints at most two decimals, so 127.456 kHz appears as
                    // 127.46. The measurement record below stores the unrounded value.
                    qITestResult_Freq.UpdateTestDesc("Transmitter Operating Frequency is : " + dOperFreq.ToString("###.##") + "kHz, " +
                                                                    "Limit[" + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue + " kHz ~" + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue + " kHz]. " +
                                                                    "Measured at " + StaticHelpers.FormatTime(ModelMsg.dStartTime));

                    //Map Packet Index and time for report
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult_Freq, ModelMsg.GlobalPktIndex, ModelMsg.dStartTime, ModelMsg.dStopTime);
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.BSUT_OperatingFrequency, (ModelMsg != null ? ModelMsg.dStartTime.ToString() : null), dOperFreq, Measurement_Unit.hertz, Measurement_Unit_Prefix.kilo));

                    //Add Test result and description                   
                    qITestResult.AddTest(qITestResult_Freq);
                    #endregion

                    #region      Rectified Voltage
                    // The voltage is checked only when a tuple was chosen or built above.
                    // Otherwise the voltage subresult is added below without a PASS or FAIL being
                    // set here.
                    if (average_multiple_Voltagecollection != null)
                    {
                        double dvol = -1;
                        dvol = average_multiple_Voltagecollection.Item1;
                        // The window is inclusive: 3.0 and 9.0 pass, while 2.99 or 9.01 fail. The
                        // value is formatted and recorded with the nano prefix exactly as it is
                        // returned by GetAverageValue.
                        if (dvol < 3 || dvol > 9)
                        {
                            qITestResult_Vol.UpdateTestResult(TestResult.FAIL);
                            qITestResult_Vol.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " +
                                                            StaticHelpers.FormatVolt(dvol, Units.NANO, 3) + "Measured at " + StaticHelpers.FormatTime(ModelMsg.dStartTime));
                        }
                        else
                        {
                            qITestResult_Vol.UpdateTestResult(TestResult.PASS);
                            qITestResult_Vol.UpdateTestDesc("TPR regulated Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " +
                                                            StaticHelpers.FormatVolt(dvol, Units.NANO, 3) + "Measured at " + StaticHelpers.FormatTime(ModelMsg.dStartTime));
                        }

                        //Map Packet Index and time for report
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult_Vol, ModelMsg.GlobalPktIndex, ModelMsg.dStartTime, ModelMsg.dStartTime);

                        //Add Measured Value to Test result and description
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.rectified_voltage, (ModelMsg != null ? ModelMsg.dStartTime.ToString() : null), dvol, Measurement_Unit.Volt, Measurement_Unit_Prefix.nano));

                    }
                    // This runs in both branches, so the voltage subresult is always added once a
                    // frequency was found.
                    qITestResult.AddTest(qITestResult_Vol);
                    #endregion
                }
                else
                {
                    // A missing contract is reported on the frequency subresult. Because that
                    // subresult is FAIL, the check below still triggers the raw-data fallback.
                    qITestResult_Freq.UpdateTestResult(TestResult.FAIL);
                    qITestResult_Freq.UpdateTestDesc("BSUT could not initiated Digital Ping, verify capture and re-run if required.");
                    qITestResult.AddTest(qITestResult_Freq);
                }
                #region validate using raw DMA data if validationfails using iMessages
                // A FAIL from an out-of-range frequency or from a missing contract both lead here.
                // ResetTestResults clears the subresults added above, so the fallback's subresults
                // replace them and are not stacked on top.
                if (qITestResult_Freq.TestResult == TestResult.FAIL)
                {
                    //lets reset test results captured due to iMessages
                    qITestResult.ResetTestResults();
                    // ValidateUsingDMAData receives the same result object and helper, and adds
                    // its own frequency and voltage subresults.
                    ValidateUsingDMAData(qITestResult, QIpacketcollector, coilType);
                }
                #endregion
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + coilType.ToString() + " _ " + e);
            }
            return retVal;
        }


        /// <summary>
        /// It measures power signal characteristics during load transition.
        /// </summary>
        public bool ValidateSubtest(QITestResult qITestResult, QIvalidationhelper QIpacketcollector, CoilType coilType, double dRefVolt = -1, double doperFreq = -1)
        {
            bool retVal = false;
            try
            {
                // Subresult names use ": " with no space before the colon, unlike
                // ReValidateSubtest and ValidateUsingDMAData.
                var qITestResult_Freq = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Measure F(op) of AC signal ", 1);
                var qITestResult_Vol = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Measure V(r) of DC signal #" + coilType.ToString(), 2);

                var qIMsgs = QIpacketcollector.qIMsgs;
                var FWassersionMsgs = QIpacketcollector.FWassersionMsgs;
                //get PowerTransfer Contract Msg

                var PwrContractMsg = ObjComm.objhelper.GetQImessage(qIMsgs, true, MsgType.PowerTransferContract, MsgCategory.Comm);
                if (PwrContractMsg != null)
                {
                    double dOperFreq = -1;
                    AssersionMsg ModelMsg = null;
                    double dMinLimit = -1;
                    // The type 1 message found after the contract is kept only when no type 2
                    // entry below gets selected.
                    ModelMsg = ObjComm.objhelper.GetFrequencymsg(FWassersionMsgs, PwrContractMsg.iMsgInd, out dMinLimit, MsgType.PowermessageMultipingtype1);
                    var FWassersionMsgs_multiplemsgs = FWassersionMsgs.FindAll(x => x.msgType == MsgType.PowermessageMultipingtype2);
                    List<Tuple<double, double, AssersionMsg>> average_multiple_Voltage = new List<Tuple<double, double, AssersionMsg>>();
                    // Only type 2 messages are candidates here. The second FindAll gives the same
                    // list as the line above it.
                    FWassersionMsgs_multiplemsgs = FWassersionMsgs.FindAll(x => x.msgType == MsgType.PowermessageMultipingtype2);
                    for (int x = 0; x < FWassersionMsgs_multiplemsgs.Count; x++)
                    {
                        if (FWassersionMsgs_multiplemsgs[x].msgType == MsgType.PowermessageMultipingtype2)
                        {
                            var dMeasaveragevoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(1, FWassersionMsgs_multiplemsgs[x].dStartTime, 0.0001);
                            average_multiple_Voltage.Add(new Tuple<double, double, AssersionMsg>(dMeasaveragevoltage, FWassersionMsgs_multiplemsgs[x].dStartTime, FWassersionMsgs_multiplemsgs[x]));
                        }
                    }

                    Tuple<double, double, AssersionMsg> average_multiple_Voltagecollection = null;
                    double maxVoltage = 0;
                    // The selection rule depends on isMultiPingPtx, so this method relies on
                    // ExecuteTestcase or PreExecutionCheck having set it.
                    for (int x = 0; x < average_multiple_Voltage.Count; x++)
                    {
                        // Multi-ping mode takes entries in capture order and stops at the first
                        // whose voltage is strictly between 3 and 9. Example: 2.5, 10, 5, 6 stops
                        // at 5. If no entry qualifies, as with 2 and 10, the last entry (10) stays
                        // selected and the later check fails it. An entry of exactly 3.0 does not
                        // stop the loop, even though the check below would pass it.
                        if (isMultiPingPtx)
                        {
                            average_multiple_Voltagecollection = average_multiple_Voltage[x];
                            maxVoltage = average_multiple_Voltage[x].Item1;
                            ModelMsg = average_multiple_Voltage[x].Item3;
                            if (maxVoltage > 3 && maxVoltage < 9)
                            {
                                break;
                            }
                        }
                        else
                            if (average_multiple_Voltage[x].Item1 > maxVoltage)
                        {
                            // The non-multi-ping branch keeps the highest positive average, the
                            // same way as in ReValidateSubtest.
                            average_multiple_Voltagecollection = average_multiple_Voltage[x];
                            maxVoltage = average_multiple_Voltage[x].Item1;
                            ModelMsg = average_multiple_Voltage[x].Item3;
                        }
                    }
                    // Used only when the type 2 list is empty, or when no entry had a positive
                    // voltage in highest-voltage mode.
                    if (average_multiple_Voltagecollection == null && ModelMsg != null)
                    {
                        var dMeasaveragevoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(1, ModelMsg.dStartTime, 0.0001);
                        average_multiple_Voltagecollection = new Tuple<double, double, AssersionMsg>(dMeasaveragevoltage, ModelMsg.dStartTime, ModelMsg);
                    }

                    #region  Operating Freq:
                    // Unlike ReValidateSubtest, this method has no raw-data fallback, so a missing
                    // or unmeasured frequency leaves only this failing subresult.
                    if (ModelMsg == null)
                    {
                        qITestResult_Freq.UpdateTestResult(TestResult.FAIL);
                        qITestResult_Freq.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required");
                        qITestResult.AddTest(qITestResult_Freq);
                        return false;
                    }
                    dOperFreq = ModelMsg.F_operatingFreq_kHz;
                    if (dOperFreq == -1)
                    {
                        qITestResult_Freq.UpdateTestResult(TestResult.FAIL);
                        qITestResult_Freq.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required");
                        qITestResult.AddTest(qITestResult_Freq);
                        return false;
                    }
                    // Inclusive limits from the lookup-table entry for the current transmitter
                    // type.
                    if (dOperFreq >= ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue && dOperFreq <= ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue)
                        qITestResult_Freq.UpdateTestResult(TestResult.PASS);
                    else
                        qITestResult_Freq.UpdateTestResult(TestResult.FAIL);

                    qITestResult_Freq.UpdateTestDesc("Transmitter Operating Frequency is : " + dOperFreq.ToString("###.##") + "kHz, " +
                                                                    "Limit[" + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue + " kHz ~" + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue + " kHz]. " +
                                                                    "Measured at " + StaticHelpers.FormatTime(ModelMsg.dStartTime));

                    //Map Packet Index and time for report
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult_Freq, ModelMsg.GlobalPktIndex, ModelMsg.dStartTime, ModelMsg.dStopTime);
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.BSUT_OperatingFrequency, (ModelMsg != null ? ModelMsg.dStartTime.ToString() : null), dOperFreq, Measurement_Unit.hertz, Measurement_Unit_Prefix.kilo));

                    //Add Test result and description                   
                    qITestResult.AddTest(qITestResult_Freq);
                    #endregion

                    #region      Rectified Voltage
                    if (average_multiple_Voltagecollection != null)
                    {
                        double dvol = -1;
                        dvol = average_multiple_Voltagecollection.Item1;
                        // The same inclusive 3 to 9 window as the other paths.
                        if (dvol < 3 || dvol > 9)
                        {
                            qITestResult_Vol.UpdateTestResult(TestResult.FAIL);
                            qITestResult_Vol.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " +
                                                            StaticHelpers.FormatVolt(dvol, Units.NANO, 3) + "Measured at " + StaticHelpers.FormatTime(ModelMsg.dStartTime));

                        }
                        else
                        {
                            qITestResult_Vol.UpdateTestResult(TestResult.PASS);
                            qITestResult_Vol.UpdateTestDesc("TPR regulated Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " +
                                                            StaticHelpers.FormatVolt(dvol, Units.NANO, 3) + "Measured at " + StaticHelpers.FormatTime(ModelMsg.dStartTime));

                        }

                        //Map Packet Index and time for report
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult_Vol, ModelMsg.GlobalPktIndex, ModelMsg.dStartTime, ModelMsg.dStartTime);

                        //Add Measured Value to Test result and description

                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.rectified_voltage, (ModelMsg != null ? ModelMsg.dStartTime.ToString() : null), dvol, Measurement_Unit.Volt, Measurement_Unit_Prefix.nano));

                    }
                    qITestResult.AddTest(qITestResult_Vol);
                    #endregion
                }
                else
                {
                    // The missing-contract case adds only a failing frequency subresult. The
                    // caller still writes back the aggregated result.
                    qITestResult_Freq.UpdateTestResult(TestResult.FAIL);
                    qITestResult_Freq.UpdateTestDesc("BSUT could not initiated Digital Ping, verify capture and re-run if required.");
                    qITestResult.AddTest(qITestResult_Freq);
                }

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + coilType.ToString() + " _ " + e);
            }
            return retVal;
        }
        #endregion

        #region cloudcode
        /// <summary>
        /// Measures frequency from raw coil samples instead of from the tester's frequency field.
        /// For each contract, type 1 multi-ping and signal value sequence, it takes the samples
        /// between the first message's end and the last message's start and estimates frequency
        /// from edge crossings. It then keeps the sequence whose channel 2 average voltage is
        /// highest and checks that sequence's frequency and voltage.
        /// </summary>
        private void ValidateUsingDMAData(QITestResult qITestResult, QIvalidationhelper QIpacketcollector, CoilType coilType, double dRefVolt = -1, double doperFreq = -1)
        {
            bool ReValidate = false;
            // These names use " : " like ReValidateSubtest. ReValidateSubtest has already cleared
            // the earlier subresults, so these are the only ones left.
            var qITestResult_Freq = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure F(op) of AC signal ", 1);
            var qITestResult_Vol = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure V(r) of DC signal #" + coilType.ToString(), 2);

            try
            {
                var instance = DataStreamService.getDatastreamerServiceObj();
                double dMeasuredFreq = -1;
                double dMrecVolatge = -1;
                AssersionMsg Measuredmsg = null;
                QISignalLane qISignal = new QISignalLane();
                Dictionary<iMsg, double> keyValuePairs = new Dictionary<iMsg, double>();
                // Each sequence follows the given order of message types. Entry [1] of a sequence
                // is used below as the key for its measured frequency.
                var PowerSeqList = ObjComm.objhelper.GetListOfImsgSequencefromList(QIpacketcollector, new List<MsgType> { MsgType.PowerTransferContract, MsgType.PowermessageMultipingtype1, MsgType.PowerTransmitterSignalvalue });
                foreach (var sequence in PowerSeqList)
                {
                    FSKEyeData fSKEyeData = new FSKEyeData();
                    // The window runs from the end of the first message to the start of the last
                    // one, which is the gap between messages in the sequence.
                    instance.FormatFSKEyeData(sequence.First().dStopTime, sequence.Last().dStartTime, out fSKEyeData);
                    if (fSKEyeData != null)
                    {
                        // The CoilVoltage samples are cast to ushort before the 12-bit decode on
                        // channel 0. Decoded values become the signal buffer.
                        List<double> coilsignal = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(0, fSKEyeData.CoilVoltage.ConvertAll(_ => (ushort)_));
                        // The lane is created once and reused for every sequence. The fields set
                        // below replace the previous sequence's values before edges are counted.
                        qISignal.ReadSignal();
                        if (coilsignal.Count > 0)
                        {
                            qISignal.m_Signal.DataChunkBuffer = coilsignal.ToArray();
                            qISignal.m_Signal.MaxValue = coilsignal.Max();
                            qISignal.m_Signal.MinValue = coilsignal.Min();
                            qISignal.m_Signal.RecordLength = coilsignal.Count();
                            // 240 * 1E-9 equals 2.4E-7 and is stored as given.
                            qISignal.m_Signal.SampleRate = 240 * 1E-9;
                            qISignal.m_Signal.ChunkEndIndex =coilsignal.Count();
                            qISignal.m_Signal.ChunkStartIndex = 0;
                            // Crossings are found between the chunk's own maximum and minimum over
                            // the full buffer, so the thresholds follow each sequence's amplitude.
                            qISignal.UpdateEdgeCrossings(qISignal.m_Signal.MaxValue, qISignal.m_Signal.MinValue, 0, qISignal.m_Signal.DataChunkBuffer.Length);
                            qISignal.m_Signal.ChunkStartIndex = 0;
                            qISignal.m_Signal.ChunkEndIndex = coilsignal.Count();
                            var timepriods = qISignal.GetTimePeriods();
                            // GetoperatingFreq works on the measured periods, and 1E6 divided by
                            // it gives the value that is compared in kHz below.
                            dMeasuredFreq = 1E6 / qISignal.GetoperatingFreq(timepriods);
                            // Dictionary.Add throws on a repeated key. The catch would then end
                            // the method with only the subresults added so far.
                            keyValuePairs.Add(sequence[1], dMeasuredFreq);
                        }

                    }
                    else
                    {
                        // A sequence without eye data adds an INCOMPLETE frequency subresult, and
                        // the loop goes on with the next sequence.
                        qITestResult_Freq.UpdateTestResult(TestResult.INCOMPLETE);
                        qITestResult_Freq.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required");
                        qITestResult.AddTest(qITestResult_Freq);
                    }
                }
                // No frequency was measured from any sequence, so the else branch reports
                // INCOMPLETE instead of FAIL.
                if (keyValuePairs.Count > 0)
                {
                    iMsg iMsg = null;
                    double dTemp = 0;
                    foreach (var kvp in keyValuePairs)
                    {
                        // Reads channel 2 at each candidate's start time, while the iMessage paths
                        // read channel 1. The key with the highest positive voltage wins. Example:
                        // 0, 4.8 and 6.1 select the 6.1 key.
                        dMrecVolatge = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, kvp.Key.dStartTime,0.0001);
                        if (dMrecVolatge > dTemp)
                        {
                            dTemp = dMrecVolatge;
                            iMsg = kvp.Key;
                        }
                    }
                    if (iMsg != null)
                    {
                        // The raw-data frequency of the winning sequence is checked against the
                        // same inclusive lookup-table limits.
                        if (keyValuePairs[iMsg] >= ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue && keyValuePairs[iMsg] <= ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue)
                            qITestResult_Freq.UpdateTestResult(TestResult.PASS);
                        else
                            qITestResult_Freq.UpdateTestResult(TestResult.FAIL);
                        qITestResult_Freq.UpdateTestDesc("Transmitter Operating Frequency is : " + keyValuePairs[iMsg].ToString("###.##") + "kHz, " +
                                                                    "Limit[" + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue + " kHz ~" + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue + " kHz]  " +
                                                                    "Measured at " + StaticHelpers.FormatTime(iMsg.dStartTime));
                        qITestResult.AddTest(qITestResult_Freq);
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.BSUT_OperatingFrequency, (iMsg != null ? iMsg.dStartTime.ToString() : null), keyValuePairs[iMsg], Measurement_Unit.hertz, Measurement_Unit_Prefix.kilo));
                        // The voltage is read again at the same point and channel as during
                        // selection, so it normally matches dTemp. It is then checked against the
                        // inclusive 3 to 9 window.
                        var ress = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, iMsg.dStartTime,0.0001);
                        if (ress < 3 || ress > 9)
                        {
                            qITestResult_Vol.UpdateTestResult(TestResult.FAIL);
                            qITestResult_Vol.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " +
                                                            StaticHelpers.FormatVolt(ress, Units.NANO, 3) + " Measured at " + StaticHelpers.FormatTime(iMsg.dStartTime));
                        }
                        else
                        {
                            qITestResult_Vol.UpdateTestResult(TestResult.PASS);
                            qITestResult_Vol.UpdateTestDesc("TPR regulated Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " +
                                                            StaticHelpers.FormatVolt(ress, Units.NANO, 3) + " Measured at " + StaticHelpers.FormatTime(iMsg.dStartTime));
                        }
                        qITestResult.AddTest(qITestResult_Vol);
                    }
                    else
                    {
                        // Every candidate averaged at or below zero, so no sequence could be
                        // chosen.
                        qITestResult_Freq.UpdateTestResult(TestResult.INCOMPLETE);
                        qITestResult_Freq.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required");
                        qITestResult.AddTest(qITestResult_Freq);
                    }
                }
                else
                {
                    qITestResult_Freq.UpdateTestResult(TestResult.INCOMPLETE);
                    qITestResult_Freq.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required");
                    qITestResult.AddTest(qITestResult_Freq);
                }
            }
            catch (Exception e)
            {
                // Errors are only logged. Subresults already added stay on qITestResult.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + coilType.ToString() + " _ " + e);
            }
        }

        #endregion
        /// <summary>
        /// Returns the channel 2 average taken 0.04 after the end of the first power transfer
        /// contract that is immediately followed by a signal value message, when the gap from the
        /// contract's start to that message's end is at least 0.042. Example: start 1.000, end
        /// 1.010, next end 1.050 gives a gap of 0.050, so the average is taken at 1.050. If no pair
        /// qualifies, the result is -1 and dmeasuredTime is 0.
        /// </summary>
        private double dValidateRectifiedVoltage(List<QIMsg> qIMsgs, out double dmeasuredTime)
        {
            double dVolt = -1;
            dmeasuredTime = 0;
            // The bound Count - 1 keeps qIMsgs[iind + 1] in range, and it makes an empty or
            // single-item list return -1 at once.
            for (int iind = 0; iind < qIMsgs.Count - 1; iind++)
            {
                if (qIMsgs[iind].msgType == MsgType.PowerTransferContract)
                {
                    if (iind + 1 < qIMsgs.Count)
                    {
                        if (qIMsgs[iind + 1].msgType == MsgType.PowerTransmitterSignalvalue)
                        {
                            var diff = qIMsgs[iind + 1].dStopTime - qIMsgs[iind].dStartTime;
                            if (diff >= .042)
                            {
                                // The window argument here is 0.001, ten times the 0.0001 used by
                                // the other averaging calls.
                                dVolt = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, qIMsgs[iind].dStopTime + 0.04, 0.001);
                                dmeasuredTime = qIMsgs[iind].dStopTime + 0.04;
                                break;
                            }

                        }
                    }
                }
            }
            return dVolt;
        }

        #region ErrorHandling

        /// <summary>
        /// Describes what ExecuteTestcase waits for: one element for a PowermessageMultipingtype2
        /// message whose frequency must be decoded. Its texts are shown when that message has or
        /// has not arrived.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessagesCollection = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.PowermessageMultipingtype2, true, 1, MsgDecodedEnum.Frequency, null);
            statusMessageElement1.strReceivedExpData = "Tester measured Operating Frequency.";
            statusMessageElement1.strNotreceivedExpData = "Tester yet to measure Operating Frequency, please adjust the coil !";
            statusMessagesCollection.Add(statusMessageElement1);
            // The element list and the count 1 are passed together to the StatusMessage
            // constructor.
            return new StatusMessage(statusMessagesCollection, 1);
        }
        #endregion


        #region FixedTestCaseFails_due to automatic start of comms once load is applied
        /// <summary>
        /// Copies the multi-ping setting before execution starts, so ValidateSubtest sees the
        /// configured value even if ExecuteTestcase fails before its own copy.
        /// </summary>
        public override void PreExecutionCheck()
        {
            isMultiPingPtx = AppController.projectConfiguration.TesterConfigurationModel.isPtxSupportsMultiPings;
        }
        #endregion




    }

}
