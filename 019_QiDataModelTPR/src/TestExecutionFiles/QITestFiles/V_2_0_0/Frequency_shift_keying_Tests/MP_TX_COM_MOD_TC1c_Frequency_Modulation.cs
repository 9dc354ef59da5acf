/*
 * Runs a frequency-shift-keying modulation test in two stages that share state through the
 * outloaction field and the first entry of qIvalidationhelpers. ExecuteTestcase selects the coil,
 * sends a test-case request carrying FSK parameter bytes, runs the digital ping and waits for
 * messages, stores the message log, and records where the captured waveform file lives. In PV mode
 * that file is the data-streamer DMA3 log; in CAT mode or Tek-scope mode it is a .wfm file, saved
 * automatically or copied by the operator. ValidateTest must run afterwards: it requires an RPR
 * reply to the SRQ/fsk packet, then takes three timing values from the waveform and checks each
 * against fixed nanosecond limits. AddStatusMsgs supplies the message expectation that the wait
 * step polls for.
 */
#region Namespaces 
using System;
using System.Collections.Generic;
using AppFrameWork;
using PacketModuleLib;
using QiDataResultsModel;
using TelroTra;
using LordeLix;
using QiDataModelTPR.Helpers;
using TelbeTix;
using QiDataModelTPR;
using System.IO;
#endregion NamespacesOutloaction
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Frequency_shift_keying_Tests
{
    /// <summary>
    /// One test-case class built on TCExecutionAbstract: ExecuteTestcase captures the data and
    /// ValidateTest grades it, with the framework calling them in that order.
    /// </summary>
    public class MP_TX_COM_MOD_TC1c_Frequency_Modulation : TCExecutionAbstract
    {
        /// <summary>
        /// Path of the captured waveform, set by ExecuteTestcase and checked with File.Exists in
        /// ValidateTest. It stays empty when the test is not selected or the Tek scope is not
        /// connected, so File.Exists returns false and validation reports missing log files.
        /// </summary>
        string outloaction = "";
        /// <summary>
        /// Short test name, used as the base name of the .wfm file in both the manual-copy prompts
        /// and the automatic SaveSignal call.
        /// </summary>
        string shortTestID = AppFrameWork.EnumHelper.GetTestCaseShortNameFromEnum(ComplianceTestEnum.MP_TX_COM_MOD_TC1c);
        #region Methods
        /// <summary>
        /// Execute() will be called when the test is executed/re-executed from 
        /// the ACTESTApp. Author should implement the script using the various API's provided.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool isExecuted = false;// This flag should be set to true from the developer on successful script execution 
            // Unselected test cases do nothing here, so outloaction and qIvalidationhelpers keep
            // whatever they held before.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // PV and CAT share one capture path without Tek scope control. Every other mode
                // takes the else branch, which needs a connected Tek scope.
                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.PV || ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.CAT)
                {
                    CoilType activeCoilType = CoilType.CoilUnderTest;
                    // The coil under test is selected before the service starts, so the later
                    // phases run on that coil.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(activeCoilType, true, true);
                    ObjComm.Start_Service(testCase.TestId);
                    // Trigger DMA 3 measurement
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.Specific_Request, false);
                    List<byte> listConfigurationOptions = new();
                    // The empty list from the line above is replaced by the encoded FSK_Parameter
                    // option. The two bytes appended next become the remaining configuration
                    // options sent with the request.
                    listConfigurationOptions = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.FSK_Parameter);
                    listConfigurationOptions.Add(3);
                    listConfigurationOptions.Add(8);
                    // Starts the test case in section Optional_4 with the option list built above.
                    // This request is what makes the device under test send the SRQ/fsk exchange
                    // that ValidateTest later looks for.
                    ObjComm.StartTestCase_V_1_3(1, activeCoilType, SectionID.Optional_4, true, true, listConfigurationOptions);

                    //Digital Ping Phase
                    ObjComm.Pol_UserInteractions(TestAction.Digital_Ping, CoilType.NoCoil, true, true);
                    //For Capturing Proper Data Streamer data 28--5MInutes
                    ObjComm.Pol_UserInteractions(TestAction.WaitingforMSG, activeCoilType, true, false);
                    // Up to 10 polling rounds, each bounded by the five-minute timing parameter,
                    // until the messages described by AddStatusMsgs appear.
                    byte retries = 10;
                    ObjComm.waitforvalidMsgs(retries, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // ValidateTest reads only element [0] of qIvalidationhelpers, so this snapshot
                    // of the updated message log is the one it validates.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), activeCoilType));
                    // In PV mode the data streamer writes a DMA3 log, so only its path is stored.
                    // In CAT mode the operator copies the .wfm by hand, and the blocking dialog
                    // holds execution until OK is clicked.
                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.PV)
                        outloaction = FWAppObj.FWHost.DirSignalPath + AppController.DMA3Filename + "_DMA3.log";
                    else
                    {
                        FWAppObj.FWHost.ShowMessage("Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok", "", "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                        outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                    }
                    // Resets the packet trigger and then stops the service, in the reverse order
                    // of setup.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, default(MsgType), false);
                    ObjComm.Stop_Service(testCase.TestId);
                }
                else
                {
                    // With no Tek scope connection, only an error dialog is shown and no capture
                    // or message log is produced.
                    if (ScopeControl.ScopeConnectionStatus)
                    {
                        CoilType activeCoilType = CoilType.CoilUnderTest;
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(activeCoilType, true, true);
                        ObjComm.Start_Service(testCase.TestId);
                        // RunSingle followed by Wait arms a single acquisition before the trigger
                        // and test request, so the acquisition can cover the FSK exchange.
                        ObjComm.ScopeObj.RunSingle();
                        ObjComm.ScopeObj.Wait();
                        // Trigger DMA 3 measurement
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.Specific_Request, false);
                        List<byte> listConfigurationOptions = new();
                        listConfigurationOptions = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.FSK_Parameter);
                        listConfigurationOptions.Add(3);
                        listConfigurationOptions.Add(8);
                        ObjComm.StartTestCase_V_1_3(1, activeCoilType, SectionID.Optional_4, true, true, listConfigurationOptions);

                        //Digital Ping Phase
                        ObjComm.Pol_UserInteractions(TestAction.Digital_Ping, CoilType.NoCoil, true, true);
                        //For Capturing Proper Data Streamer data 28--5MInutes
                        ObjComm.Pol_UserInteractions(TestAction.WaitingforMSG, activeCoilType, true, false);
                        byte retries = 10;
                        ObjComm.waitforvalidMsgs(retries, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), activeCoilType));

                        // The operator confirms that the scope actually acquired before any save
                        // is attempted. Otherwise they can re-place the coil to produce a new
                        // capture.
                        FWAppObj.FWHost.ShowMessage("Verify scope acquired signal or not, if not yet acquired, remove and place the coil again.\n once captured click OK");                    // Read signal from tek scope and store at destination path
                        // Saves channel "1" under shortTestID and writes the saved path into
                        // outloaction. On failure the code falls back to the same manual-copy
                        // prompt and path used in CAT mode.
                        if (!ObjComm.ScopeObj.SaveSignal("1", shortTestID, out outloaction))
                        {
                            FWAppObj.FWHost.ShowMessage("Unable to Copy scope waveform automatically,\n Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok");
                            outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                        }
                        // Waits on the scope again before disarming the trigger and stopping the
                        // service.
                        ObjComm.ScopeObj.Wait();
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, default(MsgType), false);
                        ObjComm.Stop_Service(testCase.TestId);
                    }
                    else
                        FWAppObj.FWHost.ShowMessage("Unable to Connect Tek Scope, Please verify Setup and make sure to install tekvisa software in testing PC and in Scope turn ON TekVisa LAN Server control then Try again.");

                }
            }
            return isExecuted;
        }
        /// <summary>
        /// Each individual Testcase should implement Validate method to assign "result" 
        /// for the testcase by evaluating the Testlog obtained from the DUT.
        /// </summary>
        public override bool ValidateTest()
        {
            bool isValidated = false; // This flag should be set to true from the developer on successful Validation of Testlog 
            try
            {
                // A NoResponse result is turned into FAIL and validation ends at once, with no
                // subtests added.
                if (testCase.TestResultObject.TestResult == TestResult.NoResponse)
                {
                    testCase.TestResultObject.TestResult = TestResult.FAIL;
                    return false;
                }

                // A NotSelected result skips all checks and leaves the result unchanged.
                if (testCase.TestResultObject.TestResult != TestResult.NotSelected)
                {
                    /* 3 tests: 
                     * Difference of the average cycle lengths
                     * standard deviation of f_op
                     * standard deviation of f_mod
                     */
                    QITestResult testobj = new(testCase.TestDetailsfromSpecVersion._testID + " : Difference of the average cycle lengths", 1);
                    QITestResult testobj1 = new(testCase.TestDetailsfromSpecVersion._testID + " : standard deviation of f_op", 2);
                    QITestResult testobj2 = new(testCase.TestDetailsfromSpecVersion._testID + " : standard deviation of f_mod", 3);
                    QITestResult testobj3 = new(testCase.TestDetailsfromSpecVersion._testID + " : Validate SRQ/fsk data packet fields", 4);
                    var isSuccess = false;
                    //SRQ FSK
                    QIPhaseControl spepc = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.POWER_CONTROL, MsgType.Specific_Request, msgDecodedEnum: MsgDecodedEnum.FSK_CONFIGURATION_DATA);
                    if (spepc != null)
                    {
                        // When the waveform file is missing, the result is overwritten only if it
                        // is not already PASS.
                        if (File.Exists(outloaction))
                        {
                            FSKEyeData FSKmeasurements = new();
                            //Negotiation Phase
                            QIPhaseControl spepc1 = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase, spepc.index);
                            if (spepc1 != null)
                            {
                                //SRQ Power Transfer Contract
                                QIMsg QIMsg1 = ObjComm.objhelper.GetExpectedQIMessage(spepc1.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQ_X, 2);
                                if (QIMsg1 != null)
                                {
                                    //SRQ FSK
                                    QIMsg QIMsg = ObjComm.objhelper.GetExpectedQIMessage(spepc1.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQ_X, 3);
                                    if (QIMsg != null)
                                    {
                                        // Checks the SRQ/fsk packet fields into testobj3. The
                                        // result of testobj3 is then set from the reply type just
                                        // below.
                                        ObjComm.objhelper.VerifySpecificRequest_V2_0(testobj3, QIMsg, 3);
                                        //To check the message in pre-condition is correct one according to tester or not
                                        QIMsg qIResponse = ObjComm.objhelper.GetQImessageResponse(spepc1.qIMsgs, QIMsg, MsgDecodedEnum.UNSUPPORTED_SPECIFIC_REQUEST);
                                        if (qIResponse != null)
                                        {
                                            // Only an RPR reply counts as acceptance. Any other
                                            // reply type fails testobj3 and, through isSuccess,
                                            // skips all waveform measurements.
                                            if (qIResponse.msgType == MsgType.RPR)
                                            {
                                                isSuccess = true;
                                                testobj3.UpdateTestResult(TestResult.PASS);
                                            }
                                            else
                                            {
                                                isSuccess = false;
                                                testobj3.UpdateTestResult(TestResult.FAIL);
                                            }
                                            testobj3.UpdateTestDesc("Received " + qIResponse.msgType + " response for SRQ/fsk packet at " + StaticHelpers.FormatTime(qIResponse.dStartTime, Units.SECONDS));
                                        }
                                        else
                                        {
                                            isSuccess = false;
                                            testobj3.UpdateTestResult(TestResult.FAIL);
                                            testobj3.UpdateTestDesc("No response was generated for SRQ/fsk data packet, verify the setup and rerun");
                                        }
                                        // testobj3 is recorded whatever the reply was, before any
                                        // measurement is attempted.
                                        testCase.TestResultObject.AddTest(testobj3);

                                        if (isSuccess)
                                        {
                                            QIMsg qIMsg = ObjComm.objhelper.GetExpectedQIMessage(spepc.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.FSK_CONFIGURATION_DATA, 1);
                                            QIMsg StartRP1;
                                            //RP1
                                            QIMsg receivedPowerPacket1_WithResponse = ObjComm.objhelper.GetReceivedPowerPacket1_WithResponse(spepc.qIMsgs, out StartRP1);
                                            if (StartRP1 != null)
                                            {
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Detailed, $" STart time Considered for DMA3 data is {StartRP1.dStopTime}");
                                                List<FSKEyeData> OptimizedFSKmeasurements = new();
                                                QISignalLane QI_SignalLane = new();
                                                // The zeros are only starting values;
                                                // GetFrequencyModulationDepth overwrites all three
                                                // through out parameters.
                                                double T1mT2 = 0;
                                                double StdDev_fop = 0;
                                                double StdDev_fmod = 0;
                                                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.PV)
                                                {
                                                    //PV_PicoScope
                                                    TelroTra.DataStreamService DataStreamserviceObj_1 = TelroTra.DataStreamService.getDatastreamerServiceObj();
                                                    // Reads channel 0 of the DMA3 log into eye data. A
                                                    // null result or one with no time periods adds an
                                                    // INVALID_DATA_RECEIVED entry and returns at once,
                                                    // before subtests 1 to 3 are added.
                                                    DataStreamserviceObj_1.FormatFSKEyeData(0, outloaction, out FSKmeasurements);
                                                    if (FSKmeasurements != null && FSKmeasurements.Timeperiods.Count > 0)
                                                    {

                                                        // Passes the eye data directly. The non-PV branch
                                                        // leaves this argument out and relies on the signal
                                                        // loaded by ReadSignal instead.
                                                        QI_SignalLane.GetFrequencyModulationDepth(-15, out T1mT2, out StdDev_fop, out StdDev_fmod, ModuleHelperTPR.scopeModeOfRun, FSKmeasurements);
                                                        // Both limits are inclusive. For example, T1mT2 =
                                                        // -40.3 passes, -67.4 passes, and -25.0 fails
                                                        // because it is above -26.1.
                                                        if (T1mT2 >= -67.4 && T1mT2 <= -26.1)
                                                            testobj.UpdateTestResult(TestResult.PASS);
                                                        else
                                                            testobj.UpdateTestResult(TestResult.FAIL);
                                                        // The "#0.0#" format prints one or two decimals: -40
                                                        // shows as "-40.0" and -40.256 shows as "-40.26".
                                                        testobj.UpdateTestDesc("Difference of the average cycle lengths is :" + T1mT2.ToString("#0.0#") + "ns, Limit: [-67.4 ns ≤ 𝑇1 − 𝑇2 ≤ -26.1 ns]");
                                                        // Each grade is followed by a measurement record in
                                                        // nanoseconds, stamped with the RP1 stop time.
                                                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.T1_T2, StartRP1?.dStopTime.ToString(), T1mT2, Measurement_Unit.Second, Measurement_Unit_Prefix.nano));

                                                        // The limit is inclusive: 8.0 passes and 8.01 fails.
                                                        // The standard deviation of f_mod uses the same 8 ns
                                                        // limit.
                                                        if (StdDev_fop <= 8)
                                                            testobj1.UpdateTestResult(TestResult.PASS);
                                                        else
                                                            testobj1.UpdateTestResult(TestResult.FAIL);
                                                        testobj1.UpdateTestDesc("standard deviation of f_op is :" + StdDev_fop.ToString("#0.0#") + "ns Limit :[<=8ns]");
                                                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.f_op, StartRP1?.dStopTime.ToString(), StdDev_fop, Measurement_Unit.Second, Measurement_Unit_Prefix.nano));

                                                        if (StdDev_fmod <= 8)
                                                            testobj2.UpdateTestResult(TestResult.PASS);
                                                        else
                                                            testobj2.UpdateTestResult(TestResult.FAIL);
                                                        testobj2.UpdateTestDesc("standard deviation of f_mod is :" + StdDev_fmod.ToString("#0.0#") + "ns Limit :[<=8ns]");
                                                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.FMOD, StartRP1?.dStopTime.ToString(), StdDev_fmod, Measurement_Unit.Second, Measurement_Unit_Prefix.nano));

                                                        // Subtests 1 to 3 are added only after all three are
                                                        // graded, so they appear after subtest 4 in the
                                                        // result.
                                                        testCase.TestResultObject.AddTest(testobj);
                                                        testCase.TestResultObject.AddTest(testobj1);
                                                        testCase.TestResultObject.AddTest(testobj2);
                                                    }
                                                    else
                                                    {
                                                        // This entry carries only a message and
                                                        // INVALID_DATA_RECEIVED. Returning here leaves
                                                        // subtest 4 as the only graded subtest.
                                                        QITestResult testobj4 = new("Unable to capture DMA data, verify setup and rerun");
                                                        testobj4.UpdateTestResult(TestResult.INVALID_DATA_RECEIVED);
                                                        testCase.TestResultObject.AddTest(testobj4);
                                                        return isValidated;
                                                    }
                                                }
                                                else
                                                {
                                                    // Loads the .wfm file named by outloaction into the
                                                    // signal lane, which the calculation on the next
                                                    // line then uses.
                                                    QI_SignalLane.ReadSignal(outloaction, 45);
                                                    QI_SignalLane.GetFrequencyModulationDepth(-15, out T1mT2, out StdDev_fop, out StdDev_fmod, ModuleHelperTPR.scopeModeOfRun);

                                                    // The limits, formats and measurement records repeat
                                                    // the PV branch, so changes to the thresholds must
                                                    // be made in both branches.
                                                    if (T1mT2 >= -67.4 && T1mT2 <= -26.1)
                                                        testobj.UpdateTestResult(TestResult.PASS);
                                                    else
                                                        testobj.UpdateTestResult(TestResult.FAIL);
                                                    testobj.UpdateTestDesc("Difference of the average cycle lengths is :" + T1mT2.ToString("#0.0#") + "ns , Limit: [-67.4 ns ≤ 𝑇1 − 𝑇2 ≤ -26.1 ns]");//CalculationFrequencyModulationDepth
                                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.T1_T2, StartRP1?.dStopTime.ToString(), T1mT2, Measurement_Unit.Second, Measurement_Unit_Prefix.nano));

                                                    if (StdDev_fop <= 8)
                                                        testobj1.UpdateTestResult(TestResult.PASS);
                                                    else
                                                        testobj1.UpdateTestResult(TestResult.FAIL);
                                                    testobj1.UpdateTestDesc("standard deviation of f_op is :" + StdDev_fop.ToString("#0.0#") + "ns Limit :[<=8ns]");
                                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.f_op, StartRP1?.dStopTime.ToString(), StdDev_fop, Measurement_Unit.Second, Measurement_Unit_Prefix.nano));

                                                    if (StdDev_fmod <= 8)
                                                        testobj2.UpdateTestResult(TestResult.PASS);
                                                    else
                                                        testobj2.UpdateTestResult(TestResult.FAIL);
                                                    testobj2.UpdateTestDesc("standard deviation of f_mod is :" + StdDev_fmod.ToString("#0.0#") + "ns Limit :[<=8ns]");
                                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.FMOD, StartRP1?.dStopTime.ToString(), StdDev_fmod, Measurement_Unit.Second, Measurement_Unit_Prefix.nano));
                                                    testCase.TestResultObject.AddTest(testobj);
                                                    testCase.TestResultObject.AddTest(testobj1);
                                                    testCase.TestResultObject.AddTest(testobj2);
                                                }
                                            }
                                            else
                                            {
                                                //RP1 not available
                                                testCase.TestResultObject.UpdateTestResult(TestResult.INVALID_DATA_RECEIVED);
                                                testCase.TestResultObject.UpdateTestDesc("Unable to find RP/1 data packet");
                                            }
                                        }
                                        else
                                        {
                                            //FSK is not supported by the BSUT
                                            testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                            testCase.TestResultObject.UpdateTestDesc("BSUT does not support FSK parameter as requested in SRQ/fsk packet");
                                        }
                                    }
                                    else
                                    {
                                        //SRQ FSK not available
                                        testCase.TestResultObject.UpdateTestResult(TestResult.INVALID_DATA_RECEIVED);
                                        testCase.TestResultObject.UpdateTestDesc("Unable to find SRQ/fsk data packet");
                                    }
                                }
                                else if (testCase.TestResultObject.TestResult != TestResult.PASS)
                                {
                                    //SRQ RPT not available
                                    testCase.TestResultObject.UpdateTestResult(TestResult.INVALID_DATA_RECEIVED);
                                    testCase.TestResultObject.UpdateTestDesc("Unable to find SRQ/rpr data packet.");
                                }
                            }
                            else
                            {
                                //Negotiation phase not completed
                                testCase.TestResultObject.UpdateTestResult(TestResult.INVALID_DATA_RECEIVED);
                                testCase.TestResultObject.UpdateTestDesc("Unable to enter Negotiation Phase");
                            }
                        }
                        else if (testCase.TestResultObject.TestResult != TestResult.PASS)
                        {
                            testCase.TestResultObject.UpdateTestResult(TestResult.INVALID_DATA_RECEIVED);
                            testCase.TestResultObject.UpdateTestDesc("Unable to find log files, please verify setup and check once.");
                        }
                    }
                    else
                    {
                        //Calibration phase not completed
                        testCase.TestResultObject.UpdateTestResult(TestResult.INVALID_DATA_RECEIVED);
                        testCase.TestResultObject.UpdateTestDesc("Unable to enter Calibration Phase");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with the test ID, and the whole result becomes
                // INVALID_DATA_RECEIVED. Subtests added before the exception stay in the result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Minimum, testCase.TestId + " -> ValidateTest()" + ex);
                testCase.TestResultObject.UpdateTestResult(TestResult.INVALID_DATA_RECEIVED);
                testCase.TestResultObject.UpdateTestDesc("Invalid Data received, Unable to calculate required measurements");
            }

            return isValidated;
        }
        /// <summary>
        /// Builds the single expectation that waitforvalidMsgs polls for: a Configuration message
        /// tied to UNSUPPORTED_SPECIFIC_REQUEST. The two strings are the status texts shown once it
        /// has arrived and while it is still awaited, the second asking the operator to adjust the
        /// coil.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> tempStatus = new();
            StatusMessageElement tempMsgElement;
            tempMsgElement = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.UNSUPPORTED_SPECIFIC_REQUEST);
            tempMsgElement.strReceivedExpData = "Tester Sent Configuration Message";
            tempMsgElement.strNotreceivedExpData = "Tester yet to Send Configuration Message, please adjust the coil !";
            tempStatus.Add(tempMsgElement);
            // Wraps the one-element list in a StatusMessage, built fresh on every call so each
            // wait starts from new elements.
            return new StatusMessage(tempStatus, 1);
        }
        #endregion Methods
    }
}
