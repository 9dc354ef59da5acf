/*
 * Runs a frequency-shift-keying modulation compliance check on a fixed transmitter coil and then
 * grades it from the collected messages and a captured signal. ExecuteTestcase drives the run in
 * one of two ways. In capture or limited-execution mode it only starts the test and records where
 * the signal file will be. In the remaining mode it also arms and saves a live scope acquisition.
 * It stores the collected messages in qIvalidationhelpers and the signal path in outloaction.
 * ValidateTest reads both back, so it depends on ExecuteTestcase having run first. AddStatusMsgs
 * describes the message the run waits for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO.Compression;
using AppFrameWork;
using TelroTra;
using QiDataModelTPR;
using QiDataResultsModel;
using System.IO;
using PelvoTec;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Frequency_shift_keying_Tests
{
    /// <summary>
    /// Test case for the frequency-modulation check. Its two overridden methods must run in the
    /// order ExecuteTestcase, then ValidateTest, because validation reads the state that execution
    /// leaves in this instance.
    /// </summary>
    public class MP_TX_COM_MOD_TC1_Frequency_Modulation : TCExecutionAbstract
    {
        /// <summary>
        /// Path of the signal file for this run. ExecuteTestcase sets it in every branch that
        /// starts the test. ValidateTest checks that the file exists, and in the scope branch it
        /// reads the signal from it. It stays empty if no run happened, and then the existence
        /// check fails.
        /// </summary>
        private string outloaction = "";

        /// <summary>
        /// Short test name, used both as the expected .wfm file name and as the name passed to
        /// SaveSignal, so manual and automatic saves produce the same file name.
        /// </summary>
        string shortTestID = EnumHelper.GetTestCaseShortNameFromEnum(ComplianceTestEnum.MP_TX_COM_MOD_TC1_Frequency_Modulation);



        /// <summary>
        /// Carries out the hardware part of the test; grading happens later in ValidateTest.
        /// bReturn is never set to true here, so the method returns false on every path whatever
        /// the hardware did.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bReturn = false;

            // An unselected test case does nothing, leaving outloaction and qIvalidationhelpers
            // untouched for ValidateTest.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // Capture mode and limited execution share this branch, which never drives the
                // scope itself; they differ only in where the signal file comes from.
                if ((ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.CaptureMode) || ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.LimitedExecution)
                {
                    // The coil is fixed for this test, and the same value is passed to selection,
                    // test start, user interaction and the validation helper.
                    CoilType selectedcoil = CoilType.TX_COIL_121;




                    // The coil must be selected before the service starts, so the service runs
                    // with the test coil in place.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(selectedcoil, true, true);


                    // Starts the service keyed by this test id. The matching Stop_Service at the
                    // end of the branch uses the same id.
                    ObjComm.Start_Service(testCase.TestId);
                    // Arms the packet trigger on the Power message before the test case is
                    // started, so the trigger is already set when the test's traffic begins.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.Power, false, GeneralRequest.End_Of_Phase, SpecificRequest.None);
                    List<byte> headerbytes = new List<byte>();
                    // The header is the decoded enum bytes followed by two fixed bytes, in that
                    // order. StartTestCase_V_1_3 receives this list exactly as built.
                    headerbytes = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.FSK_MODULATION_TESTCASE);
                    headerbytes.Add(0x03);
                    headerbytes.Add(0x00);
                    // Starts the test case in the TX communication subtest section with the header
                    // built above.
                    ObjComm.StartTestCase_V_1_3(1, selectedcoil, SectionID.TX_COMMUNICATION_SUBTEST_SECTION, true, true, headerbytes);



                    // User interactions in Negotiation phase ( if user has not collected the power packet 1/2 data
                    ObjComm.Pol_UserInteractions(TestAction.WaitforCommandResponse, CoilType.ScopeTrigger, true, true);
                    // The first call waits for the command response on the scope-trigger coil
                    // type; only after that does the user get the first-entry interaction for the
                    // selected coil.
                    ObjComm.Pol_UserInteractions(TestAction.FirstEntry, selectedcoil);


                    // Blocks until the status messages from AddStatusMsgs are satisfied or the
                    // five-minute timing parameter expires; either way execution continues and the
                    // collected messages are stored below.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());


                    // Stores the messages collected so far. ValidateTest reads only element 0 of
                    // this list, so this entry is what every later check is based on.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ConfigurationMessage, selectedcoil));




                    // save waveform here

                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.LimitedExecution)
                    {
                        // In limited execution the data is a log file named from
                        // AppController.DMA3Filename. ValidateTest only checks that this file
                        // exists and takes the measurement data from the data-stream service
                        // instead.
                        outloaction = AppFrameWork.FWAppObj.FWHost.DirSignalPath + AppController.DMA3Filename + "_DMA3.log";
                    }
                    else
                    {

                        // Capture mode relies on the operator copying the waveform by hand; the
                        // message box blocks until OK is pressed, so the path set below is only
                        // valid if the copy was made.
                        FWAppObj.FWHost.ShowMessage("Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok",
                         "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);



                        // The expected path is built from the same folder and name that the
                        // message tells the operator to use.
                        outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";

                    }



                    // Switches the packet trigger to the end-of-communication packet before the
                    // service is stopped.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.EndofCommunicationPacket, false, GeneralRequest.End_Of_Phase, SpecificRequest.None);

                    // Stopping the service is the last step; nothing after it touches the
                    // hardware.
                    ObjComm.Stop_Service(testCase.TestId);
                }
                else
                {
                    // The live-scope branch runs only with a connected scope. Otherwise only a
                    // message is shown, no messages are stored and outloaction is not set.
                    // ValidateTest then finds no entry at index 0 unless an earlier run left one,
                    // throws, and ends up in its catch branch as NA.
                    if (ScopeControl.ScopeConnectionStatus)
                    {
                        CoilType selectedcoil = CoilType.TX_COIL_121;


                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(selectedcoil, true, true);
                        ObjComm.Start_Service(testCase.TestId);
                        // Arms a single acquisition and waits for the scope before the packet
                        // trigger and test start, so the capture is ready when the test's traffic
                        // begins.
                        ObjComm.ScopeObj.RunSingle();
                        ObjComm.ScopeObj.Wait();


                        // From here the sequence matches the capture-mode branch: trigger on
                        // Power, same header, same test start.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.Power, false, GeneralRequest.End_Of_Phase, SpecificRequest.None);
                        //start testcase
                        List<byte> headerbytes = new List<byte>();
                        headerbytes = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.FSK_MODULATION_TESTCASE);
                        headerbytes.Add(0x03);
                        headerbytes.Add(0x00);
                        // Same test start as the other branch, so both modes produce the same
                        // message sequence for ValidateTest.
                        ObjComm.StartTestCase_V_1_3(1, selectedcoil, SectionID.TX_COMMUNICATION_SUBTEST_SECTION, true, true, headerbytes);


                        // User interactions in Negotiation phase ( if user has not collected the power packet 1 data
                        ObjComm.Pol_UserInteractions(TestAction.WaitforCommandResponse, CoilType.ScopeTrigger, true, true);
                        ObjComm.Pol_UserInteractions(TestAction.FirstEntry, selectedcoil);


                        // Same wait as in the other branch; the timeout is not treated as an error
                        // here.
                        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());


                        // As in the other branch, this entry is the one ValidateTest reads at
                        // index 0.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ConfigurationMessage, selectedcoil));



                        // The operator confirms the acquisition before the save, because
                        // SaveSignal stores whatever the scope currently holds.
                        FWAppObj.FWHost.ShowMessage("Verify scope acquired signal or not, if not yet acquired, remove and place the coil again.\n once captured click OK");

                        // save waveform here

                        if (!ObjComm.ScopeObj.SaveSignal("1", shortTestID, out outloaction))
                        {
                            // When the automatic save of channel "1" fails, the operator copies
                            // the file by hand and outloaction falls back to the same folder and
                            // name the save would have used.
                            FWAppObj.FWHost.ShowMessage("Unable to Copy scope waveform automatically,\n Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok");
                            outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                        }

                        ObjComm.ScopeObj.Wait();
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.EndofCommunicationPacket, false, GeneralRequest.End_Of_Phase, SpecificRequest.None);

                        ObjComm.Stop_Service(testCase.TestId);

                    }
                    else
                        FWAppObj.FWHost.ShowMessage("Unable to Connect Tek Scope, Please verify Setup and make sure to install tekvisa software in " +
                            "testing PC and in Scope turn ON TekVisa LAN Server control then Try again.");

                }



            }
            // Returns the unchanged false from the start of the method.
            return bReturn;
        }
        /// <summary>
        /// Grades the run from stored messages and the signal. It adds one subresult for the
        /// SRQ/fsk exchange and three measurement subresults, or sets an overall NA or FAIL with a
        /// reason. Like ExecuteTestcase, it returns false on every path.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bReturn = false;

            try
            {
                // A test that was never performed becomes NA and is not graded.
                if (testCase.TestResultObject.TestResult == TestResult.NOT_PERFORMED)
                {
                    testCase.TestResultObject.TestResult = TestResult.NA;
                    return false;
                }

                // A result already marked PASS is left as it is and skips all grading.
                if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    // The four subresults are created up front with order numbers 1 to 4. Only
                    // those reached by the checks below are added to the test result.
                    QITestResult modulationDepthTestResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Difference of the average cycle lengths", 1);
                    QITestResult fopdevTestResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : standard deviation of f_op", 2);
                    QITestResult fallwidthTestResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : standard deviation of f_mod", 3);

                    // Subresult for the SRQ/fsk request and its response, added as soon as the
                    // response has been looked at.
                    QITestResult SRQFskdataTestResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate SRQ/fsk data packet fields", 4);

                    bool isvalidresponse = false;

                    // Looks up the calibration-type phase in the stored messages by its
                    // end-of-communication charge-status message. An empty qIvalidationhelpers
                    // throws here, and the catch block turns that into NA.
                    QIPhaseControl configurationphase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.OperatingFre_Calibration_SS_Ping, MsgType.EndofCommunicationPacket, msgDecodedEnum: MsgDecodedEnum.MessageType_ChargeStatus);
                    if (configurationphase != null)
                    {
                        // If the signal file is missing, nothing is graded and the overall result
                        // becomes NA.
                        if (File.Exists(outloaction))
                        {

                            FSKEyeData fskdata = new FSKEyeData();

                            // The negotiation phase is searched for before the index of the phase
                            // found above, so requests sent during negotiation are matched to this
                            // run.
                            QIPhaseControl powerpacketphase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase, configurationphase.index);

                            if (powerpacketphase != null)
                            {



                                // The first configuration specific request in negotiation must
                                // exist before the second one is looked at; without it the result
                                // is NA with the SRQ/rpr reason.
                                QIMsg RPMsg = ObjComm.objhelper.GetExpectedQIMessage(powerpacketphase.qIMsgs, MsgType.Configuration, MsgDecodedEnum.ConfigurationSpecificRequest);
                                if (RPMsg != null)
                                {

                                    // The trailing argument 2 selects the second configuration
                                    // specific request in the negotiation phase, which is treated
                                    // as the SRQ/fsk packet.
                                    QIMsg FSKSRQMsg = ObjComm.objhelper.GetExpectedQIMessage(powerpacketphase.qIMsgs, MsgType.Configuration, MsgDecodedEnum.ConfigurationSpecificRequest, 2);
                                    if (FSKSRQMsg != null)
                                    {
                                        // Checks the SRQ/fsk fields against the fixed values
                                        // passed here and writes the outcome into
                                        // SRQFskdataTestResult before the response is judged.
                                        ObjComm.objhelper.VerifySpecificRequest_V2_0(SRQFskdataTestResult, FSKSRQMsg, 0x02, 0, 0, 0x09);

                                        // Finds the response paired with the SRQ/fsk request in
                                        // the same negotiation messages.
                                        QIMsg SRQFSKDataResponse = ObjComm.objhelper.GetQImessageResponse(powerpacketphase.qIMsgs, FSKSRQMsg, MsgDecodedEnum.ConfigurationSpecificResponse);
                                        if (SRQFSKDataResponse != null)
                                        {

                                            // Only Configure_0_Packet counts as acceptance. A NAK
                                            // sets FAIL. Any other response type leaves the result
                                            // from the field check unchanged and isvalidresponse
                                            // false, but the description below is still written.
                                            if (SRQFSKDataResponse.msgType == MsgType.Configure_0_Packet)
                                            {
                                                isvalidresponse = true;


                                                SRQFskdataTestResult.UpdateTestResult(TestResult.PASS);
                                            }
                                            else if (SRQFSKDataResponse.msgType == MsgType.ConfigureNAKPacket)
                                            {
                                                isvalidresponse = false;

                                                SRQFskdataTestResult.UpdateTestResult(TestResult.FAIL);
                                            }

                                            // Records which response type arrived and when, in
                                            // every case where a response exists.
                                            SRQFskdataTestResult.UpdateTestDesc($"Received {SRQFSKDataResponse.msgType} response for SRQ/fsk packet at {AppFrameWork.StaticHelpers.FormatTime(SRQFSKDataResponse.dStartTime)}");


                                        }
                                        else
                                        {
                                            // With no response at all the subresult fails and the
                                            // measurement part is skipped.
                                            isvalidresponse = false;
                                            SRQFskdataTestResult.UpdateTestResult(TestResult.FAIL);
                                            SRQFskdataTestResult.UpdateTestDesc("No response was generated for SRQ/fsk data packet, verify the setup and rerun");
                                        }

                                        // The SRQ subresult is added before any measurement is
                                        // attempted, so it appears even when the measurements are
                                        // skipped or end in NA.
                                        testCase.TestResultObject.AddTest(SRQFskdataTestResult);
                                        // Measurements run only after an accepted response;
                                        // otherwise the whole test becomes FAIL with the
                                        // unsupported-parameter reason.
                                        if (isvalidresponse)
                                        {
                                            QIMsg negotiationmsg = ObjComm.objhelper.GetExpectedQIMessage(configurationphase.qIMsgs, MsgType.Configuration, MsgDecodedEnum.ConfigurationSpecificRequest);

                                            // Filled through the out argument below with the power
                                            // packet 1 message, while the return value is that
                                            // packet's response.
                                            QIMsg powerpacketmsg = null;
                                            // get power packet 1 
                                            QIMsg ResponseMsgforRP1 = ObjComm.objhelper.GetReceivedPowerPacket1_WithResponse(configurationphase.qIMsgs, out powerpacketmsg);

                                            // Without the power packet no time reference exists
                                            // for the measurements, so the test becomes NA.
                                            if (powerpacketmsg != null)
                                            {
                                                // Logs the stop time of the power packet, which is
                                                // the start of the data window used below.
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, $" STart time Considered for DMA3 data is {powerpacketmsg.dStopTime.ToString()}");

                                                List<FSKEyeData> dmadata = new List<FSKEyeData>();
                                                QISignalLane Qilane = new QISignalLane();
                                                double difference = 0, fopDeviation = 0;
                                                double fallwidth = 0;
                                                // Limited execution measures from the data-stream
                                                // service; the other modes read the waveform file at
                                                // outloaction.
                                                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.LimitedExecution)
                                                {
                                                    // Without the response to power packet 1 there is no
                                                    // window end, so the test adds an NA subresult and
                                                    // returns.
                                                    if (ResponseMsgforRP1 != null)
                                                    {
                                                        // When CheckForErrorResponse returns true, no
                                                        // measurement subresults are added here and the
                                                        // method continues to its final return.
                                                        if (!ObjComm.objhelper.CheckForErrorResponse(ResponseMsgforRP1, testCase))
                                                        {
                                                            // The false argument is passed on to the data-stream
                                                            // service factory when it is obtained.
                                                            DataStreamService strDataStreamService = DataStreamService.getDatastreamerServiceObj(false);
                                                            // The data window runs from the power packet's stop
                                                            // time to the start time of its response, and the
                                                            // formatted result comes back through fskdata.
                                                            strDataStreamService.FormatFSKEyeData(powerpacketmsg.dStopTime, ResponseMsgforRP1.dStartTime, out fskdata);

                                                            // An empty window (no time periods) yields an NA
                                                            // subresult and an early return instead of grading
                                                            // zero values.
                                                            if (fskdata != null && fskdata.Timeperiods.Count > 0)
                                                            {
                                                                // The constant -15 and the run mode are passed to
                                                                // the calculation along with the data; the three
                                                                // results come back through out arguments.
                                                                Qilane.GetFrequencyModulationDepth(-15, out difference, out fopDeviation, out fallwidth, ModuleHelperTPR.scopeModeOfRun, fskdata);
                                                                // The sign is flipped before comparing against the
                                                                // negative limits. A returned 45.0 becomes -45.0,
                                                                // which lies within -63.25 to -30.25 and passes. A
                                                                // returned 25.0 becomes -25.0, which lies above
                                                                // -30.25 and fails.
                                                                difference = -difference;
                                                                // Difference of the average cycle lengths
                                                                if (difference >= -63.25 && difference <= -30.25)
                                                                    modulationDepthTestResult.UpdateTestResult(TestResult.PASS);
                                                                else
                                                                    modulationDepthTestResult.UpdateTestResult(TestResult.FAIL);
                                                                // The "#0.0#" format shows one or two decimals, so
                                                                // -45.0 prints as "-45.0" and -45.127 as "-45.13".
                                                                modulationDepthTestResult.UpdateTestDesc("Difference of the average cycle lengths is :" + difference.ToString("#0.0#") +
                                                                            "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]");

                                                                // Each measurement is stored in nanoseconds with the
                                                                // power packet stop time as its time label.
                                                                if (powerpacketmsg != null)
                                                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(
                                                                        MeasurementType_C3_TPR.ModulationDepth, powerpacketmsg.dStopTime.ToString(), difference, Measurement_Unit.Second, Measurement_Unit_Prefix.n));
                                                                //standard deviation of f_op
                                                                if (fopDeviation <= 8)
                                                                    fopdevTestResult.UpdateTestResult(TestResult.PASS);
                                                                else
                                                                    fopdevTestResult.UpdateTestResult(TestResult.FAIL);
                                                                // The limit is inclusive: 8.0 passes and 8.01 fails,
                                                                // and the same rule applies to f_mod below.
                                                                fopdevTestResult.UpdateTestDesc("standard deviation of f_op is :" + fopDeviation.ToString("#0.0#") +
                                                                            "ns Limit :[<=8ns]");
                                                                if (powerpacketmsg != null)
                                                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(
                                                                       MeasurementType_C3_TPR.Deviation_fop, powerpacketmsg.dStopTime.ToString(), fopDeviation, Measurement_Unit.Second, Measurement_Unit_Prefix.n));

                                                                //standard deviation of f_mod
                                                                if (fallwidth <= 8)
                                                                    fallwidthTestResult.UpdateTestResult(TestResult.PASS);
                                                                else
                                                                    fallwidthTestResult.UpdateTestResult(TestResult.FAIL);
                                                                // Same inclusive limit of 8 as for f_op.
                                                                fallwidthTestResult.UpdateTestDesc("standard deviation of f_mod is :" + fallwidth.ToString("#0.0#") +
                                                                            "ns Limit :[<=8ns]");

                                                                if (powerpacketmsg != null)
                                                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(
                                                                        MeasurementType_C3_TPR.Deviation_fop, powerpacketmsg.dStopTime.ToString(), fallwidth, Measurement_Unit.Second, Measurement_Unit_Prefix.n));
                                                                // The three measurement subresults are added
                                                                // together only after all three have been graded.
                                                                testCase.TestResultObject.AddTest(modulationDepthTestResult);
                                                                testCase.TestResultObject.AddTest(fopdevTestResult);
                                                                testCase.TestResultObject.AddTest(fallwidthTestResult);
                                                            }
                                                            else
                                                            {
                                                                // No DMA data was captured in the window, so the
                                                                // test gets an NA subresult and stops instead of
                                                                // grading zeros.
                                                                QITestResult DMAdataTestResult = new QITestResult("Unable to capture DMA data, verify setup and rerun");
                                                                DMAdataTestResult.UpdateTestResult(TestResult.NA);
                                                                testCase.TestResultObject.AddTest(DMAdataTestResult);
                                                                return bReturn;
                                                            }
                                                        }

                                                    }
                                                    else
                                                    {
                                                        // The response to power packet 1 is missing, which
                                                        // leaves no end for the data window.
                                                        QITestResult DMAdataTestResult = new QITestResult("Measurement data not found, verify setup and rerun");
                                                        DMAdataTestResult.UpdateTestResult(TestResult.NA);
                                                        testCase.TestResultObject.AddTest(DMAdataTestResult);
                                                        return bReturn;
                                                    }

                                                }
                                                else
                                                {
                                                    // Loads the waveform saved or copied during
                                                    // ExecuteTestcase, passing the fixed value shown to
                                                    // ReadSignal.
                                                    Qilane.ReadSignal(outloaction, 0x2D);
                                                    // Edge crossings are computed between the signal's
                                                    // own high and low values over the whole buffer,
                                                    // from 0 to its length, before the modulation
                                                    // calculation uses them.
                                                    Qilane.UpdateEdgeCrossings(Qilane.m_Signal.HighValue, Qilane.m_Signal.LowValue, 0, Qilane.m_Signal.DataChunkBuffer.Length);

                                                    // In this branch the three values are computed from
                                                    // the waveform and judged with the same limits.
                                                    Qilane.GetFrequencyModulationDepth(-15, out difference, out fopDeviation, out fallwidth, ModuleHelperTPR.scopeModeOfRun, null);
                                                    // Same sign flip and limits as in the
                                                    // limited-execution branch.
                                                    difference = -difference;
                                                    // Difference of the average cycle lengths
                                                    if (difference >= -63.25 && difference <= -30.25)
                                                        modulationDepthTestResult.UpdateTestResult(TestResult.PASS);
                                                    else
                                                        modulationDepthTestResult.UpdateTestResult(TestResult.FAIL);
                                                    // Same description format as the limited-execution
                                                    // branch, so both modes report identically.
                                                    modulationDepthTestResult.UpdateTestDesc("Difference of the average cycle lengths is :" + difference.ToString("#0.0#") +
                                                                "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]");
                                                    // Here powerpacketmsg is always non-null, because
                                                    // the surrounding branch already checked it.
                                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(
                                                        MeasurementType_C3_TPR.ModulationDepth, powerpacketmsg.dStopTime.ToString(), difference, Measurement_Unit.Second, Measurement_Unit_Prefix.n));
                                                    //standard deviation of f_op
                                                    if (fopDeviation <= 8)
                                                        fopdevTestResult.UpdateTestResult(TestResult.PASS);
                                                    else
                                                        fopdevTestResult.UpdateTestResult(TestResult.FAIL);
                                                    fopdevTestResult.UpdateTestDesc("standard deviation of f_op is :" + fopDeviation.ToString("#0.0#") +
                                                                "ns Limit :[<=8ns]");
                                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(
                                                       MeasurementType_C3_TPR.Deviation_fop, powerpacketmsg.dStopTime.ToString(), fopDeviation, Measurement_Unit.Second, Measurement_Unit_Prefix.n));
                                                    //standard deviation of f_mod
                                                    if (fallwidth <= 8)
                                                        fallwidthTestResult.UpdateTestResult(TestResult.PASS);
                                                    else
                                                        fallwidthTestResult.UpdateTestResult(TestResult.FAIL);
                                                    fallwidthTestResult.UpdateTestDesc("standard deviation of f_mod is :" + fallwidth.ToString("#0.0#") +
                                                                "ns Limit :[<=8ns]");
                                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(
                                                        MeasurementType_C3_TPR.Deviation_fop, powerpacketmsg.dStopTime.ToString(), fallwidth, Measurement_Unit.Second, Measurement_Unit_Prefix.n));
                                                    testCase.TestResultObject.AddTest(modulationDepthTestResult);
                                                    testCase.TestResultObject.AddTest(fopdevTestResult);
                                                    testCase.TestResultObject.AddTest(fallwidthTestResult);

                                                }




                                            }
                                            else
                                            {
                                                // The power packet 1 was not found in the
                                                // calibration phase, so no time window exists for
                                                // measuring.
                                                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                                                testCase.TestResultObject.UpdateTestDesc($"Unable to find RP/1 data packet.");
                                            }


                                        }
                                        else
                                        {
                                            // A missing or rejected SRQ/fsk response means the
                                            // unit did not take the requested FSK setting, and the
                                            // whole test fails.
                                            testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                            testCase.TestResultObject.UpdateTestDesc($"BSUT does not support FSK parameter as requested in SRQ/fsk packet");
                                        }
                                    }
                                    else
                                    {
                                        // Only one configuration specific request was found in
                                        // negotiation, so there is no SRQ/fsk packet.
                                        testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                                        testCase.TestResultObject.UpdateTestDesc($"Unable to find SRQ/fsk data packet");
                                    }

                                }
                                else
                                {
                                    // No configuration specific request at all was found in
                                    // negotiation.
                                    testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                                    testCase.TestResultObject.UpdateTestDesc($"Unable to find SRQ/rpr data packet");
                                }


                            }
                            else
                            {
                                // No negotiation phase was found before the calibration phase.
                                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                                testCase.TestResultObject.UpdateTestDesc($"Unable to enter Negotiation phase.");
                            }

                        }
                        else if (testCase.TestResultObject.TestResult != TestResult.PASS)
                        {
                            // The signal file at outloaction was not found, so the test becomes
                            // NA.
                            testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                            testCase.TestResultObject.UpdateTestDesc($"Unable to find log files, please verify setup and check once");
                        }
                    }
                    else
                    {
                        // Reached when no calibration-type phase with the expected end message
                        // exists in the stored messages.
                        testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                        testCase.TestResultObject.UpdateTestDesc($"BSUT failed to enter Calibration phase.");
                    }



                }


            }
            catch (System.Exception ex)
            {
                // Any exception, including an empty qIvalidationhelpers or failed file parsing, is
                // logged with the test id and turns the result into NA.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc($"Invalid Data received, Unable to calculate required measurements");
            }


            return bReturn;
        }

        /// <summary>
        /// Builds the status condition that waitforvalidMsgs waits on in both execution branches.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> mslist = new List<StatusMessageElement>();

            // A single element expecting one Configuration message decoded as a configuration
            // specific response. Its two strings are the status texts for the received and
            // not-yet-received cases.
            StatusMessageElement mselement1 = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.ConfigurationSpecificResponse, null);
            mselement1.strReceivedExpData = $"Tester Sent Configuration Message";
            mselement1.strNotreceivedExpData = $"Tester yet to Send Configuration Message, please adjust the coil !";
            mslist.Add(mselement1);


            // Wraps the one-element list with count 1, which matches the single expected element.
            return new StatusMessage(mslist, 1);
        }
    }



}
