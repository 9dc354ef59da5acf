/*
 * Runs one frequency-modulation test case and then grades it. ExecuteTestcase selects
 * CoilType._114_Coil, starts the service, arms packet triggering, starts the test case and waits
 * through negotiation. It then records the received messages in qIvalidationhelpers and the
 * capture file path in outloaction. ValidateTest uses both to find the negotiation Configuration
 * packet, measure the capture and grade three sub-results against fixed limits, so ExecuteTestcase
 * has to run first. ModuleHelperTPR.scopeModeOfRun picks the capture source: a DMA3 log in
 * streaming mode, a .wfm file the user copies by hand in manual mode, or an automatic scope save
 * otherwise.
 */
using AppFrameWork;
using TelroTra;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Frequency_shift_keying_Tests
{
    /// <summary>
    /// testCase, ObjComm and qIvalidationhelpers are not declared here, so they come from
    /// TCExecutionAbstract. They carry state between ExecuteTestcase and ValidateTest.
    /// </summary>
    public class MP_TX_COM_MOD_TC1a_Frequency_Modulation : TCExecutionAbstract
    {
        /// <summary>
        /// Capture file path, written by ExecuteTestcase and read by ValidateTest. It stays empty
        /// when the test case is not selected or the scope is not connected. File.Exists("") is
        /// false, so ValidateTest then reports missing scope captures.
        /// </summary>
        string outloaction = "";
        /// <summary>
        /// Short name of this test case. It is the waveform file name in the manual paths
        /// (DirSignalPath + shortTestID + ".wfm") and the name passed to SaveSignal.
        /// </summary>
        string shortTestID = EnumHelper.GetTestCaseShortNameFromEnum(ComplianceTestEnum.TC_COM_TX_MOD_TC1a_freq_mod_1114);
        /// <summary>
        /// Returns false on every path. Its work is the side effects on the tester, the scope,
        /// outloaction and qIvalidationhelpers, and nothing runs unless the test case is selected.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool exeresult = false;
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Manual and streaming modes share one tester sequence. They differ only in where
                // the capture is expected afterwards.
                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.MANUALMODE || ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.STREAMINGMODE)
                {
                    #region Idle phase
                    // Kept as object and cast back to CoilType at each use. The same coil goes to
                    // coil selection, StartTestCase_V_1_3, the receive interaction and the
                    // validation helper.
                    object objcoilselect = CoilType._114_Coil;
                    this.ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection((CoilType)objcoilselect, true, true);
                    this.ObjComm.Start_Service(testCase.TestId, null, false, 223);
                    // Arms packet triggering for Configuration messages before the test case
                    // starts, so the trigger is already set when negotiation runs.
                    this.ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.Configuration, false, GeneralRequest.COMMON, SpecificRequest.ACK_MODE, 0, 0);
                    this.ObjComm.StartTestCase_V_1_3(1, (CoilType)objcoilselect, SectionID._9_1_5, true, true);
                    // The send prompt uses NoCoil and the receive prompt uses the selected coil.
                    this.ObjComm.Pol_UserInteractions(TestAction.SEND, CoilType.NoCoil, true, true, false);
                    this.ObjComm.Pol_UserInteractions(TestAction.RECEIVE, (CoilType)objcoilselect, true, false, false);
                    #endregion

                    #region NEGO
                    // Waits for the message described by AddStatusMsgs, with the five-minute delay
                    // from QITimingParameters as its time limit. The messages gathered by then are
                    // what the next line stores.
                    this.ObjComm.waitforvalidMsgs(10, this.ObjComm.QITimingParameters._5_MinutesDelay, this.ObjComm.iFWmsupdateCount, AddStatusMsgs()); 
                    #endregion
                    // ValidateTest reads only index 0 of this list, so this add must happen before
                    // validation.
                    this.qIvalidationhelpers.Add(new QIvalidationhelper(this.ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, (CoilType)objcoilselect));
                    // In streaming mode the path is the DMA3 log named from DMA3Filename.
                    // ValidateTest still requires that file to exist, even though it takes its
                    // samples from the data stream service.
                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.STREAMINGMODE)
                        outloaction = FWAppObj.FWHost.DirSignalPath + AppFrameWork.AppController.DMA3Filename + "_DMA3.log";
                    else
                    {
                        // The next line assumes this exact location, so the user must save the
                        // waveform as shortTestID.wfm in DirSignalPath before clicking OK.
                        FWAppObj.FWHost.ShowMessage($"Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + $" as {shortTestID}.wfm \n once copied click Ok", "", "");
                        outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                    }

                    #region Stop Control packets
                    // Control Packets OFF
                    this.ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.Unknown, false, GeneralRequest.COMMON, SpecificRequest.ACK_MODE, 0, 0);
                    #endregion
                    // Stops the service only after the capture path has been set and packet
                    // triggering has been turned off.
                    this.ObjComm.Stop_Service(testCase.TestId, null, false);
                }
                else
                {
                    // The automated path runs only while the scope is connected. Otherwise only a
                    // message is shown, so outloaction stays empty and validation reports missing
                    // captures.
                    if (ScopeControl.ScopeConnectionStatus)
                    {
                        #region Idle phase
                        object objcoilselect = CoilType._114_Coil;
                        this.ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection((CoilType)objcoilselect, true, true);
                        this.ObjComm.Start_Service(testCase.TestId, null, false, 223);
                        // Arms a single scope acquisition before packet triggering and the test
                        // start, so the capture can include the exchange that follows.
                        this.ObjComm.ScopeObj.RunSingle();
                        this.ObjComm.ScopeObj.Wait();
                        this.ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.Configuration, false, GeneralRequest.COMMON, SpecificRequest.ACK_MODE, 0, 0);
                        this.ObjComm.StartTestCase_V_1_3(1, (CoilType)objcoilselect, SectionID._9_1_5, true, true);
                        this.ObjComm.Pol_UserInteractions(TestAction.SEND, CoilType.NoCoil, true, true, false);
                        this.ObjComm.Pol_UserInteractions(TestAction.RECEIVE, (CoilType)objcoilselect, true, false, false);
                        #endregion

                        #region NEGO
                        this.ObjComm.waitforvalidMsgs(10, this.ObjComm.QITimingParameters._5_MinutesDelay, this.ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        #endregion
                        this.qIvalidationhelpers.Add(new QIvalidationhelper(this.ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, (CoilType)objcoilselect));

                        // Pauses until the user confirms the scope caught the signal; the saved
                        // waveform depends on that acquisition.
                        FWAppObj.FWHost.ShowMessage($"Verify scope acquired signal or not, if not yet acquired, remove and place the coil again.\n once captured click OK");
                        // SaveSignal writes the saved path into outloaction. On failure the user
                        // copies the file by hand, and the path is replaced with the manual .wfm
                        // location.
                        if (!ObjComm.ScopeObj.SaveSignal("1", this.shortTestID, out outloaction))
                        {
                            FWAppObj.FWHost.ShowMessage($"Unable to Copy scope waveform automatically,\n Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + $" as {shortTestID}.wfm \n once copied click Ok");
                            outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                        }
                        this.ObjComm.ScopeObj.Wait();
                        #region Stop Control packets
                        // Control Packets OFF
                        this.ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.Unknown, false, GeneralRequest.COMMON, SpecificRequest.ACK_MODE, 0, 0);
                        #endregion
                        this.ObjComm.Stop_Service(testCase.TestId, null, false);
                    }
                    else
                        FWAppObj.FWHost.ShowMessage($"Unable to Connect Tek Scope, Please verify Setup and make sure to install tekvisa software in testing PC and in Scope turn ON TekVisa LAN Server control then Try again.");

                }
            }
            return exeresult;
        }

        /// <summary>
        /// Grades the capture from ExecuteTestcase and always returns false; its outcomes go to
        /// testCase.TestResultObject and testCase.m_MeasurementObj. An aborted run is reset to
        /// TESTNOTSTARTED, and a result already at PASS is left as it is.
        /// </summary>
        public override bool ValidateTest()
        {
            bool exeresult = false;

          
            try
            {
                if (testCase.TestResultObject.TestResult == TestResult.Aborted)
                {
                    testCase.TestResultObject.TestResult = TestResult.TESTNOTSTARTED;
                    return false;
                }

                if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    #region Test Specific
                    // The three sub-results are built first, but they are added only after every
                    // lookup and measurement succeeds. Each early return or error branch leaves
                    // them out.
                    QITestResult T1 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Difference of the average cycle lengths", 1);
                    QITestResult T2 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : standard deviation of f_op", 2);
                    QITestResult T3 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : standard deviation of f_mod", 3);

                    
                    // With no file at outloaction, validation ends in the scope-capture error and
                    // no phase lookup is tried.
                    if (File.Exists(this.outloaction))
                    {
                        FSKEyeData signalObjects = new FSKEyeData();
                        // Looks for the ANALOG_PING phase in the messages kept at index 0. If
                        // qIvalidationhelpers is empty, this indexing throws, and the catch below
                        // only logs it.
                        QIPhaseControl QiObj = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.ANALOG_PING, 0, 0);
                        if (QiObj != null)
                        {
                            // Searches back from the ping phase's index for the Negotiation phase
                            // that came before it.
                            QIPhaseControl QiObjN = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase, QiObj.index);
                            if (QiObjN != null)
                            {
                                // Gets the Configuration packet from that negotiation phase and,
                                // when it exists, its response decoded as CFG_PTx_Open_Loop_Mode.
                                // Either can be null; the streaming branch treats a null response
                                // as an error, and the file branch does not check it.
                                QIMsg reqexpMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(QiObjN, MsgType.Configuration);
                                QIMsg reqrecMsg = reqexpMsg != null ? ObjComm.objhelper.GetQImessageResponse(qIvalidationhelpers[0].qIMsgs, reqexpMsg, MsgDecodedEnum.CFG_PTx_Open_Loop_Mode) : null;
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, $" STart time Considered for DMA3 data is {reqexpMsg?.dStopTime}");
                                QISignalLane sigAnalyzer = new QISignalLane();

                                double T1cycle = 0;
                                double T2Cycle = 0;
                                double fModCycle = 0;
                                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.STREAMINGMODE)
                                {
                                    if (reqrecMsg != null)
                                    {
                                        var datastreamerobj = DataStreamService.getDatastreamerServiceObj();
                                        // Builds eye data for the window from the Configuration
                                        // packet's stop time to the response's start time.
                                        // reqexpMsg is non-null here because reqrecMsg is set only
                                        // when it is.
                                        datastreamerobj.FormatFSKEyeData(reqexpMsg.dStopTime, reqrecMsg.dStartTime, out signalObjects);
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, $" Timestamp considered for calculations {signalObjects?.dtimestamp}");
                                        // A null or empty Timeperiods means no DMA samples fell in
                                        // that window. Only the error sub-result is added, and
                                        // T1–T3 are dropped.
                                        if (signalObjects != null && signalObjects.Timeperiods.Count > 0)
                                        {
                                            #region Test Specific Validation
                                            // Streaming analysis works on signalObjects. The file
                                            // branch calls the same method without it, after
                                            // reading the waveform.
                                            sigAnalyzer.GetFrequencyModulationDepth(-15, out T1cycle, out T2Cycle, out fModCycle, ModuleHelperTPR.scopeModeOfRun, signalObjects);
                                            #endregion
                                        }
                                        else
                                        {
                                            QITestResult error = new QITestResult("Unable to capture DMA data, verify setup and rerun", 0);
                                            error.UpdateTestResult(TestResult.Error);
                                            testCase.TestResultObject.AddTest(error, true);
                                            return exeresult;
                                        }
                                    }
                                    else
                                    {
                                        // If there is no response, the test ends here with the
                                        // error, and T1–T3 are not added.
                                        testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                                        testCase.TestResultObject.UpdateTestDesc("Tester unable to find ACK response.");
                                        return exeresult;
                                    }
                                }
                                else
                                {
                                    // Reads the waveform file, then finds edge crossings between
                                    // the signal's high and low values across the whole buffer,
                                    // from 0 to DataChunkBuffer.Length. The modulation analysis on
                                    // the next line depends on these crossings.
                                    sigAnalyzer.ReadSignal(this.outloaction, 45);
                                    sigAnalyzer.UpdateEdgeCrossings(sigAnalyzer.m_Signal.HighValue, sigAnalyzer.m_Signal.LowValue, 0, sigAnalyzer.m_Signal.DataChunkBuffer.Length);
                                    #region Test Specific Validation
                                    sigAnalyzer.GetFrequencyModulationDepth(-15, out T1cycle, out T2Cycle, out fModCycle, ModuleHelperTPR.scopeModeOfRun);
                                    #endregion
                                }

                                // The sign is flipped before the check, so the limit applies to a
                                // negative difference. An analyzer result of 40 ns becomes -40 ns
                                // and passes; 20 ns becomes -20 ns and fails because it is above
                                // -30.25 ns.
                                T1cycle = -T1cycle;
                                if (T1cycle >= -63.25 && T1cycle <= -30.25)
                                    T1.UpdateTestResult(TestResult.PASS);
                                else
                                    T1.UpdateTestResult(TestResult.FAIL);
                                T1.UpdateTestDesc("Difference of the average cycle lengths is :" + (T1cycle).ToString("#0.0#") + "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]");
                                // Records the difference time-stamped with the Configuration
                                // packet's stop time, or with null when no packet was found.
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.DeltaCycles, reqexpMsg != null ? reqexpMsg.dStopTime.ToString() : null, T1cycle, Measurement_Unit.time, Measurement_Unit_Prefix.nano));

                                // Both deviation checks use an inclusive 8 ns limit: 8.0 passes
                                // and 8.01 fails.
                                if (T2Cycle <= 8)
                                    T2.UpdateTestResult(TestResult.PASS);
                                else
                                    T2.UpdateTestResult(TestResult.FAIL);
                                T2.UpdateTestDesc("standard deviation of f_op is :" + (T2Cycle).ToString("#0.0#") + "ns Limit :[<=8ns]");
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.STDDev, reqexpMsg != null ? reqexpMsg.dStopTime.ToString() : null, T2Cycle, Measurement_Unit.time, Measurement_Unit_Prefix.nano));

                                if (fModCycle <= 8)
                                    T3.UpdateTestResult(TestResult.PASS);
                                else
                                    T3.UpdateTestResult(TestResult.FAIL);
                                T3.UpdateTestDesc("standard deviation of f_mod is :" + (fModCycle).ToString("#0.0#") + "ns Limit :[<=8ns]");
                                // Stored under the same STDDev measurement type as the f_op
                                // deviation, directly after it.
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.STDDev, reqexpMsg != null ? reqexpMsg.dStopTime.ToString() : null, fModCycle, Measurement_Unit.time, Measurement_Unit_Prefix.nano));

                                #region Test Step Result Update
                                // Added in the order T1, T2, T3, matching the numbers passed to
                                // their constructors.
                                testCase.TestResultObject.AddTest(T1, true);
                                testCase.TestResultObject.AddTest(T2, true);
                                testCase.TestResultObject.AddTest(T3, true);
                                #endregion
                            }
                            else
                            {
                                // Reached when no Negotiation phase comes before the ping phase.
                                // The test is marked Error and T1–T3 are not added.
                                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                                testCase.TestResultObject.UpdateTestDesc("Unable to enter Identification Phase");
                            }
                        }
                        else
                        {
                            // Reached when no ANALOG_PING phase appears in the recorded messages.
                            testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                            testCase.TestResultObject.UpdateTestDesc("Unable to enter Negotiation Phase");
                        }
                    }
                    else if (testCase.TestResultObject.TestResult != TestResult.PASS)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                        testCase.TestResultObject.UpdateTestDesc($"Unable to find Scope captures, please verify setup and check once.");
                    }

                        #endregion

                }
            }
            catch (Exception ex)
            {
                // Any exception, such as an empty helper list or a failed signal read, is only
                // logged. The result keeps whatever state it had when the exception was thrown,
                // and the method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, $"{testCase.TestId} -> ValidateTest()" + ex);

            }

            return exeresult;
        }
        /// <summary>
        /// Builds the wait condition for waitforvalidMsgs: one expected Configuration message
        /// decoded as CFG_PTx_Open_Loop_Mode. Its two texts are shown for the seen and not-yet-seen
        /// states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> Msgs = new List<StatusMessageElement>();

            StatusMessageElement ele1 = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.CFG_PTx_Open_Loop_Mode);
            ele1.strReceivedExpData = "Tester Sent Configuration Message";
            ele1.strNotreceivedExpData = "Tester yet to Send Configuration Message, please adjust the coil !";
            Msgs.Add(ele1);

            return new StatusMessage(Msgs, 1);
        }

        #region Not used
        /// <summary>
        /// Left empty. The two checks below return false without doing any work.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return false;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return false;
        }
        #endregion
    }
}
