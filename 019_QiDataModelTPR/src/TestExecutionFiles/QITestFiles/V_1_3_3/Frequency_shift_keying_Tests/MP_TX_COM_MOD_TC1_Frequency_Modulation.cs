/*
 * Runs a frequency-modulation compliance test on Coil_6 and grades three values taken from the
 * captured signal. ExecuteTestcase drives the tester and collects the exchanged messages into
 * qIvalidationhelpers. It also stores in the outloaction field where the signal capture lives, so
 * ValidateTest must run afterwards because it reads both. In Diagnostic_MANUAL mode the values
 * come from the data stream between the Configuration packet and its ACK. The other modes read the
 * saved waveform file. The cycle-length difference and two standard deviations are checked against
 * fixed limits, then added as three result rows with matching measurement records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using LordeLix;
using TelroTra;
using QiDataModelTPR;
using QiDataResultsModel;
using System.IO;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Frequency_shift_keying_Tests
{
    /// <summary>
    /// Compliance test class for Modulation Depth Measurement
    /// </summary>
    public class MP_TX_COM_MOD_TC1_Frequency_Modulation : TCExecutionAbstract
    {
        /// <summary>
        /// Path of the signal capture, written by ExecuteTestcase and read by ValidateTest. While
        /// it is empty, the File.Exists check in ValidateTest fails and the test is marked as
        /// missing scope captures.
        /// </summary>
        String outloaction = "";
        /// <summary>
        /// Short test name used as the waveform file name, so a manually copied capture is expected
        /// at DirSignalPath followed by this value and ".wfm".
        /// </summary>
        private string shortTestID = EnumHelper.GetTestCaseShortNameFromEnum(ComplianceTestEnum.MP_TX_COM_MOD_TC1_Frequency_Modulation);

        /// <summary>
        /// Runs the capture only when the test case is selected, and returns false on every path
        /// because blFWUpdate is never changed.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool blFWUpdate = false;
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Both manual modes run without remote scope control: either the operator copies
                // the waveform or a DMA3 log path is used, instead of RunSingle and SaveSignal.
                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Manual || ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Diagnostic_MANUAL)
                {
                    // Activate The Coil- coil6
                    CoilType myCoil = CoilType.Coil_6;
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(myCoil, true);
                    // Coil selection and Start_Service come before the Configuration trigger and
                    // StartTestCase_V_1_3, so the service is running when the test starts;
                    // Stop_Service at the end closes the same session.
                    ObjComm.Start_Service(testCase.TestId); //TP:7020 Added Start Stop Service to Reset Properly
                    // Trigger Packet
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.Configuration, false, GeneralRequest.DMA, SpecificRequest.DMAA);
                    // Start Test Case
                    ObjComm.StartTestCase_V_1_3(1, myCoil, SectionID.Sec6_2_RP_7_1, true, true);
                    // Place and remove Coil
                    ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.Coil_Other, true, true, false);
                    ObjComm.Pol_UserInteractions(TestAction.Remove, myCoil, true, false);
                    // Wait for Validation messages
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // Update the Upadetd messages to waitformsg class
                    this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NoSubTest, myCoil));

                    // In Diagnostic_MANUAL this log path only has to exist for ValidateTest to go
                    // on, because the values there are read through DataStreamService and not from
                    // this file.
                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Diagnostic_MANUAL)
                        outloaction = FWAppObj.FWHost.DirSignalPath + AppController.DMA3Filename + "_DMA3.log";
                    else
                    {
                        // The dialog blocks until the operator has copied the waveform, so the
                        // file named below should exist by the time ValidateTest checks it.
                        FWAppObj.FWHost.ShowMessage("Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" +
                                  $"{FWAppObj.FWHost.DirSignalPath} as {shortTestID}.wfm \n once copied click Ok"
                                  , "", "",
                              MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                        outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                    }
                    //tp 6612 remove Capture packet from ptx, required to send ACK to PTX's for receving IDAC.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.Invalid, false, GeneralRequest.DMA, SpecificRequest.DMAA);
                    // The service is stopped only after the Invalid trigger clears the capture
                    // packet, which ends the session opened by Start_Service above.
                    ObjComm.Stop_Service(testCase.TestId);
                }
                else
                {
                    // Without a scope connection no capture is started and outloaction is not set
                    // here, so ValidateTest later reports missing captures unless the file already
                    // exists.
                    if (ScopeControl.ScopeConnectionStatus)
                    {
                        // Activate The Coil- coil6
                        CoilType myCoil = CoilType.Coil_6;
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(myCoil, true);
                        ObjComm.Start_Service(testCase.TestId); //TP:7020 Added Start Stop Service to Reset Properly
                        // The scope is armed for a single acquisition before the trigger and the
                        // test start, so it is ready when the packets that follow are sent.
                        ObjComm.ScopeObj.RunSingle();
                        ObjComm.ScopeObj.Wait();
                        // Trigger Packet
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.Configuration, false, GeneralRequest.DMA, SpecificRequest.DMAA);
                        // Start Test Case
                        ObjComm.StartTestCase_V_1_3(1, myCoil, SectionID.Sec6_2_RP_7_1,true,true);
                        // Place and remove Coil
                        ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.Coil_Other, true, true, false);
                        ObjComm.Pol_UserInteractions(TestAction.Remove, myCoil, true, false);
                        // Wait for Validation messages
                        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // Update the Upadetd messages to waitformsg class
                        this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NoSubTest, myCoil));

                        // The operator confirms the acquisition first, because SaveSignal stores
                        // whatever the scope holds when it is called.
                        FWAppObj.FWHost.ShowMessage("Verify scope acquired signal or not, if not yet acquired, remove and place the coil again.\n once captured click OK");
                        
                        // SaveSignal is given channel "1" and shortTestID and writes the saved
                        // path into outloaction; when it returns false, the manual copy path
                        // replaces that value.
                        if (!ObjComm.ScopeObj.SaveSignal("1", shortTestID, out outloaction))
                        {
                            FWAppObj.FWHost.ShowMessage("Unable to Copy scope waveform automatically,\n Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" +
                                $"{FWAppObj.FWHost.DirSignalPath} as {shortTestID}.wfm \n once copied click Ok", null,
                                MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                            outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                        }
                        // Waits on the scope again before the capture trigger is cleared and the
                        // service stops.
                        ObjComm.ScopeObj.Wait();
                        //tp 6612 remove Capture packet from ptx, required to send ACK to PTX's for receving IDAC.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.Invalid, false, GeneralRequest.DMA, SpecificRequest.DMAA);
                        ObjComm.Stop_Service(testCase.TestId);
                    }
                    else
                        FWAppObj.FWHost.ShowMessage($"Unable to Connect Tek Scope, Please verify Setup and make sure to install tekvisa software in testing PC and in Scope turn ON TekVisa LAN Server control then Try again.");
                }
            }
            return blFWUpdate;
        }

        /// <summary>
        /// Grades the capture left by ExecuteTestcase; it returns false on every path, and
        /// exceptions are logged rather than rethrown.
        /// </summary>
        public override bool ValidateTest()
        {
            bool _bTCPostProcess = false;
            try
            {
                // A run that never completed becomes HOST_NOT_READY, and no subtest rows are
                // added.
                if (testCase.TestResultObject.TestResult == TestResult.NotCompleted)
                {
                    testCase.TestResultObject.TestResult = TestResult.HOST_NOT_READY;
                    return false;
                }
                // A result that is already PASS is left as it is, and no measurement is taken.
                if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    // The three rows are created here but added to the result only after all of
                    // them are graded.
                    var s1_TestResult = new QiDataResultsModel.QITestResult($"{testCase.TestDetailsfromSpecVersion._testID}: Difference of the average cycle lengths", 1);
                    var s2_TestResult = new QiDataResultsModel.QITestResult($"{testCase.TestDetailsfromSpecVersion._testID}: standard deviation of f_op", 2);
                    var s3_TestResult = new QiDataResultsModel.QITestResult($"{testCase.TestDetailsfromSpecVersion._testID}: standard deviation of f_mod", 3);
                    // Without the capture file none of the three rows is graded, and the branch at
                    // the end marks the whole test failed.
                    if (File.Exists(outloaction))
                    {
                        FSKEyeData kEyeDataObj = new FSKEyeData();
                        // Finds the negotiation phase in the first collected message set, then the
                        // ID/configuration phase before its index, then the first Configuration
                        // packet in that phase. Each missing link ends in its own failure
                        // description.
                        TelroTra.QIPhaseControl configurationSentqiPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.NEG_CFG, 0, 0);
                        if (configurationSentqiPhase != null)
                        {
                            var previousqiPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, configurationSentqiPhase.index);
                            if (previousqiPhase != null)
                            {
                                var confgPacketqiMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(previousqiPhase, MsgType.Configuration, 1);
                                if (confgPacketqiMsg != null)
                                {
                                    // The ACK found here is used only in Diagnostic_MANUAL mode;
                                    // the waveform branch does not read it.
                                    var ackPacketqiMsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelpers[0].qIMsgs, confgPacketqiMsg, Constants.MsgDecodedEnum.ACK);
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Result, $" STart time Considered for DMA3 data is {confgPacketqiMsg.dStopTime}");
                                    List<FSKEyeData> DATA_Packets = new List<FSKEyeData>();
                                    QISignalLane _Lane = new QISignalLane();
                                    double _percent = 0;
                                    double _stddev_lof = 0, _std_lom = 0;
                                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Diagnostic_MANUAL)
                                    {
                                        if (ackPacketqiMsg != null)
                                        {
                                            DataStreamService objDataStreamService = DataStreamService.getDatastreamerServiceObj();
                                            // The data window runs from the stop time of the
                                            // Configuration packet to the start time of its ACK,
                                            // so only the gap between the two messages is
                                            // measured.
                                            objDataStreamService.FormatFSKEyeData(confgPacketqiMsg.dStopTime, ackPacketqiMsg.dStartTime, out kEyeDataObj);
                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Result, $" Timestamp considered for calculations {kEyeDataObj.dtimestamp}");
                                            // A null or empty window adds a single failed row and
                                            // returns early, so the three subtest rows are never
                                            // added.
                                            if (kEyeDataObj != null && kEyeDataObj.Timeperiods.Count > 0)
                                                _Lane.GetFrequencyModulationDepth(-15, out _percent, out _stddev_lof, out _std_lom, ModuleHelperTPR.scopeModeOfRun, kEyeDataObj);
                                            else
                                            {
                                                var result = new QITestResult("Unable to capture DMA data, verify setup and rerun", 0);
                                                result.UpdateTestResult(TestResult.MANUALLY_TEST_FAIL);
                                                testCase.TestResultObject.AddTest(result);
                                                return _bTCPostProcess;
                                            }
                                        }
                                        else
                                        {
                                            // A missing ACK ends the test here; the three
                                            // subtest rows are not graded.
                                            testCase.TestResultObject.UpdateTestResult(TestResult.MANUALLY_TEST_FAIL);
                                            testCase.TestResultObject.UpdateTestDesc("Tester unable to find ACK response.", Constants.TestResult_Type.TC_Description);
                                            return _bTCPostProcess;
                                        }
                                    }
                                    else
                                    {
                                        // Reads the saved waveform and marks edge crossings
                                        // between the signal's high and low values across the
                                        // whole buffer. The depth call then runs on the lane
                                        // without passing any eye data.
                                        _Lane.ReadSignal(outloaction, 45);
                                        _Lane.UpdateEdgeCrossings(_Lane.m_Signal.HighValue, _Lane.m_Signal.LowValue, 0,
                                            _Lane.m_Signal.DataChunkBuffer.Length);
                                        _Lane.GetFrequencyModulationDepth(-15, out _percent, out _stddev_lof, out _std_lom, ModuleHelperTPR.scopeModeOfRun);
                                    }

                                    // The sign is flipped before grading. A lane result of 45
                                    // becomes -45 and passes the [-63.25, -30.25] window, while 20
                                    // becomes -20 and fails. The flipped value is also the one
                                    // displayed and stored.
                                    _percent = -_percent;
                                    if (_percent >= -63.25 && _percent <= -30.25)
                                        s1_TestResult.UpdateTestResult(TestResult.PASS);
                                    else
                                        s1_TestResult.UpdateTestResult(TestResult.MANUALLY_TEST_FAIL);
                                    s1_TestResult.UpdateTestDesc($"Difference of the average cycle lengths is :{_percent.ToString("#0.0#")}ns, " +
                                                                 $"Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]", Constants.TestResult_Type.TC_Description);
                                    // Each measurement record is stamped with the Configuration
                                    // packet's stop time as text; on this path the packet is known
                                    // to be non-null from the check above.
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.TestConditionSet2, confgPacketqiMsg != null ? confgPacketqiMsg.dStopTime.ToString() : null, _percent));

                                    // The limit is inclusive, so 8.0 passes and 8.01 fails; the
                                    // f_mod deviation below uses the same rule.
                                    if (_stddev_lof <= 8.0)
                                        s2_TestResult.UpdateTestResult(TestResult.PASS);
                                    else
                                        s2_TestResult.UpdateTestResult(TestResult.MANUALLY_TEST_FAIL);
                                    s2_TestResult.UpdateTestDesc($"standard deviation of f_op is :{_stddev_lof.ToString("#0.0#")}ns Limit :[<=8ns]", Constants.TestResult_Type.TC_Description);
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C5_TPR.CE_FrequencyOfPower_fop, confgPacketqiMsg != null ? confgPacketqiMsg.dStopTime.ToString() : null, _stddev_lof));

                                    if (_std_lom <= 8.0)
                                        s3_TestResult.UpdateTestResult(TestResult.PASS);
                                    else
                                        s3_TestResult.UpdateTestResult(TestResult.MANUALLY_TEST_FAIL);
                                    s3_TestResult.UpdateTestDesc($"standard deviation of f_mod is :{_std_lom.ToString("#0.0#")}ns Limit :[<=8ns]", Constants.TestResult_Type.TC_Description);
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C5_TPR.CE_FrequencyOfPower_fmod, confgPacketqiMsg != null ? confgPacketqiMsg.dStopTime.ToString() : null, _std_lom));

                                    // Rows are added in the order 1, 2, 3, after all three
                                    // measurement records have been stored.
                                    testCase.TestResultObject.AddTest(s1_TestResult);
                                    testCase.TestResultObject.AddTest(s2_TestResult);
                                    testCase.TestResultObject.AddTest(s3_TestResult);
                                }
                                else
                                {
                                    // A missing Configuration packet fails the whole test without
                                    // adding any subtest rows.
                                    testCase.TestResultObject.UpdateTestResult(TestResult.MANUALLY_TEST_FAIL);
                                    testCase.TestResultObject.UpdateTestDesc("Configuration data packet not found, verify setup and rerun", Constants.TestResult_Type.TC_Description);
                                }
                            }
                            else
                            {
                                testCase.TestResultObject.UpdateTestResult(TestResult.MANUALLY_TEST_FAIL);
                                testCase.TestResultObject.UpdateTestDesc("Unable to enter ID/CFG phase.", Constants.TestResult_Type.TC_Description);
                            }
                        }
                        else
                        {
                            testCase.TestResultObject.UpdateTestResult(TestResult.MANUALLY_TEST_FAIL);
                            testCase.TestResultObject.UpdateTestDesc("Unable to enter Neg phase.", Constants.TestResult_Type.TC_Description);
                        }
                    }
                    else if (testCase.TestResultObject.TestResult != TestResult.PASS)
                    {
                        // Inside this branch the result is already known not to be PASS, so a
                        // missing capture file always ends here.
                        testCase.TestResultObject.UpdateTestResult(TestResult.MANUALLY_TEST_FAIL);
                        testCase.TestResultObject.UpdateTestDesc("Unable to find Scope captures, please verify setup and check once.", Constants.TestResult_Type.TC_Description);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged with the test id; any rows added before the exception
                // stay in the result.
                AppFWObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{testCase.TestId} -> ValidateTest()" + ex?.ToString());
            }
            return _bTCPostProcess;
        }

        /// <summary>
        /// Tells waitforvalidMsgs to expect one Configuration message, and gives the texts shown to
        /// the operator when it has or has not arrived.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            var list = new List<StatusMessageElement>();
            var statussMessageElement = new StatusMessageElement(MsgType.Configuration, false, 1);
            statussMessageElement.strReceivedExpData = "Tester Sent Configuration Message";
            statussMessageElement.strNotreceivedExpData = "Tester yet to Send Configuration Message, please adjust the coil !";
            list.Add(statussMessageElement);
            return new StatusMessage(list, 1);
        }

        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Returns false without performing any checks.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return false;
        }

        /// <summary>
        /// The subtests of this test are graded inside ValidateTest, and this override returns
        /// false without reading its arguments.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return false;
        }
    }
}
