/*
 * Runs and grades a frequency-modulation test for mobile-profile devices whose potential power is
 * at least 7. ExecuteTestcase drives the tester: it selects the small coil, arms a packet trigger,
 * sends an extended SRQ request sequence, waits for the exchange and stores the captured messages
 * in qIvalidationhelpers. It also records in outloaction where the coil waveform or DMA log is.
 * ValidateTest must run afterwards. It finds the calibration phase and the power-transfer phase
 * before it in those messages and checks that the SRQ/fsk request got an FSK parameter response.
 * It then measures a cycle-length difference and two standard deviations and grades them against
 * fixed limits.
 */
using TelroTra;
using LordeLix;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_7_2_2_MP_TX_COM_MOD_TC1a_Frequency_Modulation : iTestCase
    {
        #region Variables

        QI_TesterCommCfg m_ObjComm = null;

        QiDataResultsModel.TestCaseDetails testObj = null;

        public QiDataResultsModel.TestCaseDetails testCase { get => testObj; set { testObj = value; } }

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set { m_ObjComm = value; } }

        List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set { _qivalidation = value; } }

        /// <summary>
        /// Short name of this test case, used as the waveform file name (shortTestID + ".wfm") and
        /// as the name under which the scope saves the signal.
        /// </summary>
        string shortTestID = AppFrameWork.EnumHelper.GetTestCaseShortNameFromEnum(QiDataResultsModel.ComplianceTestEnum.TD_7_2_2_MP_TX_COM_MOD_TC1a_Frequency_Modulation);
        /// <summary>
        /// Path of the waveform or log file captured by ExecuteTestcase and checked by
        /// ValidateTest. It keeps its initial value if ExecuteTestcase took no capture branch.
        /// </summary>
        string outloaction = "";
        #endregion

        /// <summary>
        /// Takes the shared tester communication object and starts with an empty validation list,
        /// which ExecuteTestcase appends to and ValidateTest reads at index 0.
        /// </summary>
        public TD_7_2_2_MP_TX_COM_MOD_TC1a_Frequency_Modulation()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool returnValue = false;
            // Only the MOB DUT profile with potentialPower (cast to int) of 7 or more runs the
            // test. Every other combination goes to the else branch, which marks the result NA
            // instead of talking to the tester.
            if (LordeLix.QIHelper._dutProfile == AppFrameWork.DutProfile.MOB && (int)QiDataResultsModel.CommonHelper.potentialPower >= 7)
            {
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // Automatic and assisted semi-automatic runs share the same tester sequence
                    // and differ only in where the waveform file comes from. Every other scope
                    // mode goes through the scope-driven branch below.
                    if (ModuleHelperTPR.scopeModeOfRun == AppFrameWork.ModeOfRunningScope.Automatic || ModuleHelperTPR.scopeModeOfRun == AppFrameWork.ModeOfRunningScope.Assisted_Semi_Automatic)
                    {
                        var coiltype = AppFrameWork.CoilType.IEC_NearF_1_Small_Coil;
                        // The small near-field coil is selected before the service starts. The
                        // same coil is reused for the start interaction and is stored with the
                        // validation helper.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coiltype, true);

                        ObjComm.Start_Service(testObj.TestId, null, false);
                        // The trigger is armed before StartTestCase_V_1_3 sends the sequence, and
                        // it stays armed until the capture path has been decided.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, AppFrameWork.MsgType.SRQ_control_variable_change, false, AppFrameWork.GeneralRequest.Extended_identification, AppFrameWork.SpecificRequest.FSK_parameter_support, 0, 0x00);


                        // extended msg for MP
                        List<byte> lsrqs = new List<byte>();
                        // The extended MP request list is the decoded MP_2 sequence with the two
                        // bytes 0x03 and 0x00 appended. The whole list is handed to
                        // StartTestCase_V_1_3.
                        lsrqs = ObjComm.EnumDecodeV_1_3(AppFrameWork.AdditionalTestcasesEnum_V_1_3.MP_2, -1);

                        lsrqs.Add(0x03);
                        lsrqs.Add(0x00);

                        ObjComm.StartTestCase_V_1_3(1, coiltype, AppFrameWork.SectionID._7_2_2_MP_TX_COM_MOD_TC1a_Frequency_Modulation, true, true, lsrqs, false, -1, true, 0);

                        // The continue interaction names the large coil, while the start
                        // interaction that follows names the selected small coil. Both run before
                        // the wait for messages.
                        ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.ContinueTestcase, AppFrameWork.CoilType.IEC_NearF_1_Large_Coil, true, true, false);
                        ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.StartTestcase, coiltype, true, false, false);


                        // Waits for messages using the 5-minute timing parameter and the single
                        // status element built by AddStatusMsgs. The collected messages are then
                        // wrapped in a helper tagged with the coil type, which ValidateTest reads
                        // as qIvalidationhelpers[0].
                        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.NONE, coiltype));

                        if (ModuleHelperTPR.scopeModeOfRun == AppFrameWork.ModeOfRunningScope.Automatic) // Automatic
                        {
                            // In automatic mode, outloaction names the DMA log in the signal
                            // directory. ValidateTest only checks that this file exists and takes
                            // the actual samples from the data stream service.
                            outloaction = AppFrameWork.FWAppObj.FWHost.DirSignalPath + AppFrameWork.AppController.DMA3Filename + "_DMA3.log";
                        }
                        else
                        {
                            // In assisted mode the operator saves the waveform on the scope and
                            // copies it as shortTestID.wfm into the signal directory. outloaction
                            // is set to that expected name, and ValidateTest later tests whether
                            // the file is there.
                            AppFrameWork.FWAppObj.FWHost.ShowMessage("Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + AppFrameWork.FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok", "", "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                            outloaction = AppFrameWork.FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                        }
                        // Passing MsgType.NONE disarms the packet trigger armed above, before the
                        // service stops.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, AppFrameWork.MsgType.NONE, false,
                                            AppFrameWork.GeneralRequest.Extended_identification, AppFrameWork.SpecificRequest.FSK_parameter_support, 0, 0x00);

                        // Stopping with the same TestId closes the service opened by Start_Service
                        // at the start of this branch.
                        ObjComm.Stop_Service(testObj.TestId);
                    }
                    else
                    {
                        //  Run has to be placed over scope setup
                        if (ScopeControl.ScopeConnectionStatus)
                        {
                            var coiltype = AppFrameWork.CoilType.IEC_NearF_1_Small_Coil;

                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coiltype, true);

                            ObjComm.Start_Service(testObj.TestId, null, false);

                            // The scope is put into a single run and waited on before anything is
                            // sent to the BSUT.
                            ObjComm.ScopeObj.RunSingle();
                            ObjComm.ScopeObj.Wait();

                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, AppFrameWork.MsgType.SRQ_control_variable_change, false, AppFrameWork.GeneralRequest.Extended_identification, AppFrameWork.SpecificRequest.FSK_parameter_support, 0, 0x00);


                            // extended msg for MP
                            List<byte> lsrqs = new List<byte>();
                            lsrqs = ObjComm.EnumDecodeV_1_3(AppFrameWork.AdditionalTestcasesEnum_V_1_3.MP_2, -1);

                            lsrqs.Add(0x03);
                            lsrqs.Add(0x00);

                            ObjComm.StartTestCase_V_1_3(1, coiltype, AppFrameWork.SectionID._7_2_2_MP_TX_COM_MOD_TC1a_Frequency_Modulation, true, true, lsrqs, false, -1, true, 0);

                            ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.ContinueTestcase, AppFrameWork.CoilType.IEC_NearF_1_Large_Coil, true, true, false);
                            ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.StartTestcase, coiltype, true, false, false);

                            ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.NONE, coiltype));

                            // The operator confirms the scope caught the signal, re-placing the
                            // coil if not, before the save is attempted.
                            AppFrameWork.FWAppObj.FWHost.ShowMessage("Verify scope acquired signal or not, if not yet acquired, remove and place the coil again.\n once captured click OK");

                            // SaveSignal stores channel "1" under shortTestID and returns the
                            // saved path through outloaction. If it returns false, the operator
                            // copies the file by hand and the path is rebuilt as the expected .wfm
                            // name.
                            if (!ObjComm.ScopeObj.SaveSignal("1", shortTestID, out outloaction))
                            {
                                AppFrameWork.FWAppObj.FWHost.ShowMessage("Unable to Copy scope waveform automatically,\n Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + AppFrameWork.FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok");
                                outloaction = AppFrameWork.FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                            }

                            // A second wait on the scope comes before the trigger is disarmed and
                            // the service stopped, in the same teardown order as the automatic
                            // branch.
                            ObjComm.ScopeObj.Wait();

                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, AppFrameWork.MsgType.NONE, false,
                                                                            AppFrameWork.GeneralRequest.Extended_identification, AppFrameWork.SpecificRequest.FSK_parameter_support, 0, 0x00);

                            ObjComm.Stop_Service(testObj.TestId);
                        }
                        else
                            AppFrameWork.FWAppObj.FWHost.ShowMessage("Unable to Connect Tek Scope, Please verify Setup and make sure to install tekvisa software in testing PC and in Scope turn ON TekVisa LAN Server control then Try again.");
                    }
                }
            }
            else
            {
                // ValidateTest later turns this NA into NOT_EXECUTED without validating.
                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.NA);
                testObj.TestResultObject.UpdateTestDesc("Test case is applicable to EPP with PTx having potential load power ≥15W.");
            }
            // This is false on every path; results travel through testObj.TestResultObject.
            return returnValue;
        }

        public bool ValidateTest()
        {
            bool returnValue = false;

            try
            {
                // An NA result from ExecuteTestcase is rewritten to NOT_EXECUTED and no validation
                // runs.
                if (testObj.TestResultObject.TestResult == AppFrameWork.TestResult.NA)
                {
                    testObj.TestResultObject.TestResult = AppFrameWork.TestResult.NOT_EXECUTED;
                    return false;
                }
                // A result that is already PASS is left alone; everything below runs only for
                // other results.
                if (testObj.TestResultObject.TestResult != AppFrameWork.TestResult.PASS)
                {
                    #region TestSteps declaration

                    // Steps 1 to 3 hold the three measurements and step 4 holds the SRQ/fsk packet
                    // check. Each step is added to the results only at the point where it is
                    // graded.
                    QiDataResultsModel.QITestResult step1 = new QiDataResultsModel.QITestResult("TD_7_2_2 : Difference of the average cycle lengths", 1);
                    QiDataResultsModel.QITestResult step2 = new QiDataResultsModel.QITestResult("TD_7_2_2 : standard deviation of f_op", 2);
                    QiDataResultsModel.QITestResult step3 = new QiDataResultsModel.QITestResult("TD_7_2_2 : standard deviation of f_mod", 3);

                    //////ValidateextenedPackets

                    QiDataResultsModel.QITestResult stepextenedPacket = new QiDataResultsModel.QITestResult("TD_7_2_2 : Validate SRQ/fsk data packet fields", 4);
                    // Set only when the BSUT answered the SRQ/fsk request with an FSK parameter
                    // support data packet. The waveform measurements run only when it is true.
                    var ssit = false;

                    #endregion

                    //Calibration IP
                    var calibPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelpers[0].QIPhaseControl, AppFrameWork.Phase_Type.Calibration_Phase, AppFrameWork.MsgType.SRQ_control_variable_change, msgDecodedEnum: AppFrameWork.MsgDecodedEnum.softval_IP);
                    if (calibPhase != null)
                    {
                        //measurements
                        if (System.IO.File.Exists(outloaction))
                        {
                            // Reached only when the file at outloaction exists. In automatic mode
                            // fskdata is replaced by FormatFSKEyeData, and the retry reads it
                            // again for the coil samples.
                            FSKEyeData fskdata = new FSKEyeData();
                            // Looks back from the calibration phase's index for the initialization
                            // and power transfer phase before it. The SRQ requests and their reply
                            // are searched there.
                            AppFrameWork.QIPhaseControl ilpPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, AppFrameWork.Phase_Type.InitilizationAndPowerTrasferPhase, calibPhase.index);
                            if (ilpPhase != null)
                            {
                                // Two ID_Info_Packet_S2P messages decoded as SRQ_all_dyn_paras are
                                // looked up, with arguments 2 and 3. Both must be found, but only
                                // the second is field-checked and has its response examined.
                                AppFrameWork.QIMsg SRQfsk = ObjComm.objhelper.GetExpectedQIMessage(ilpPhase.qIMsgs, AppFrameWork.MsgType.ID_Info_Packet_S2P, AppFrameWork.MsgDecodedEnum.SRQ_all_dyn_paras, 2);
                                if (SRQfsk != null)
                                {
                                    AppFrameWork.QIMsg SRQFSKFR = ObjComm.objhelper.GetExpectedQIMessage(ilpPhase.qIMsgs, AppFrameWork.MsgType.ID_Info_Packet_S2P, AppFrameWork.MsgDecodedEnum.SRQ_all_dyn_paras, 3);
                                    if (SRQFSKFR != null)
                                    {
                                        // Checks the fields of that packet into stepextenedPacket.
                                        // The response check below then updates the same step.
                                        ObjComm.objhelper.VerifySpecificRequest_V2_0(stepextenedPacket, SRQFSKFR,
                                                                                    3, -1, 0, 0, 0);


                                        // Finds the message that answered SRQFSKFR. The step
                                        // passes only when that message is an FSK parameter
                                        // support data packet, and the description names the type
                                        // that arrived and its formatted start time.
                                        AppFrameWork.QIMsg FSKParamSupport = ObjComm.objhelper.GetQImessageResponse(ilpPhase.qIMsgs, SRQFSKFR, AppFrameWork.MsgDecodedEnum.FSK_parameter_support);
                                        if (FSKParamSupport != null)
                                        {
                                            if (FSKParamSupport.msgType == AppFrameWork.MsgType.FSK_parameter_support_data_packet)
                                            {
                                                ssit = true;
                                                stepextenedPacket.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                            }
                                            else
                                            {
                                                ssit = false;
                                                stepextenedPacket.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                            }

                                            stepextenedPacket.UpdateTestDesc("Received " + FSKParamSupport.msgType + " response for SRQ/fsk packet at " + AppFrameWork.StaticHelpers.FormatTime(FSKParamSupport.dStartTime));
                                        }
                                        else
                                        {
                                            // No reply at all fails the step just as a wrong reply
                                            // type does, but the description asks for a rerun.
                                            ssit = false;
                                            stepextenedPacket.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                            stepextenedPacket.UpdateTestDesc("No response was generated for SRQ/fsk data packet, verify the setup and rerun");
                                        }

                                        // The packet step is added whatever its outcome. When ssit
                                        // is false, the overall result is then set to FAIL in the
                                        // matching else branch.
                                        testObj.TestResultObject.AddTest(stepextenedPacket);


                                        if (ssit)
                                        {
                                            // RP_1 is the first softval_IP control-variable-change
                                            // message in the calibration phase.
                                            var RP_1 = ObjComm.objhelper.GetExpectedQIMessage(calibPhase.qIMsgs, AppFrameWork.MsgType.SRQ_control_variable_change, AppFrameWork.MsgDecodedEnum.softval_IP, 1);
                                            // RP_4 is the first incoming message that starts after
                                            // RP_1. When RP_1 is null, the lifted comparison with
                                            // null is false for every message, so RP_4 is null as
                                            // well.
                                            var RP_4 = calibPhase.qIMsgs.Find(x => x.msgCategory == AppFrameWork.MsgCategory.Incoming && x.dStartTime > RP_1?.dStartTime);
                                            if (RP_1 != null)
                                            {
                                                List<FSKEyeData> fskdatalist = new List<FSKEyeData>();
                                                QISignalLane signlane = new QISignalLane();
                                                double average = 0;
                                                double deviationOp = 0, devioationFMod = 0;
                                                // Automatic mode measures from streamed data between
                                                // RP_1 and RP_4; the other modes measure from the
                                                // waveform file at outloaction.
                                                if (ModuleHelperTPR.scopeModeOfRun == AppFrameWork.ModeOfRunningScope.Automatic)
                                                {
                                                    if (RP_4 != null)
                                                    {
                                                        DataStreamService dataStreamService = DataStreamService.getDatastreamerServiceObj();
                                                        // The eye data spans from RP_1's stop time to RP_4's
                                                        // start time, so the window is the gap between that
                                                        // request and the next incoming message.
                                                        dataStreamService.FormatFSKEyeData((RP_1.dStopTime), RP_4.dStartTime, out fskdata);

                                                        // Null data or an empty Timeperiods list adds an
                                                        // InvalidMeasurements entry and ends validation
                                                        // before any measurement step is added.
                                                        if (fskdata != null && fskdata.Timeperiods.Count > 0)
                                                        {
                                                            signlane.GetFrequencyModulationDepth(-15, out average, out deviationOp, out devioationFMod, ModuleHelperTPR.scopeModeOfRun, fskdata);
                                                        }
                                                        else
                                                        {
                                                            QiDataResultsModel.QITestResult dataerror = new QiDataResultsModel.QITestResult("Tester failed to calculate measurements");
                                                            dataerror.UpdateTestResult(AppFrameWork.TestResult.InvalidMeasurements);
                                                            testObj.TestResultObject.AddTest(dataerror);
                                                            return returnValue;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        QiDataResultsModel.QITestResult dataerror = new QiDataResultsModel.QITestResult("Tester failed to calculate measurements");
                                                        dataerror.UpdateTestResult(AppFrameWork.TestResult.InvalidMeasurements);
                                                        testObj.TestResultObject.AddTest(dataerror);
                                                        return returnValue;
                                                    }
                                                }
                                                else
                                                {
                                                    // Reads the saved waveform, then finds edge
                                                    // crossings across the whole buffer. The signal's
                                                    // own high and low values are used as levels before
                                                    // the modulation depth is computed.
                                                    signlane.ReadSignal(outloaction, 45);
                                                    signlane.UpdateEdgeCrossings(signlane.m_Signal.HighValue, signlane.m_Signal.LowValue, 0, signlane.m_Signal.DataChunkBuffer.Length);

                                                    signlane.GetFrequencyModulationDepth(-15, out average, out deviationOp, out devioationFMod, ModuleHelperTPR.scopeModeOfRun);
                                                }

                                                // The measured value is negated before the range
                                                // check. For example, 40 becomes -40, which lies
                                                // inside [-63.25, -30.25], so step 1 passes; 25
                                                // becomes -25, which is above -30.25, so it fails.
                                                average = -(average);
                                                if (average >= (-63.25) && average <= (-30.25)) step1.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                                else step1.UpdateTestResult(AppFrameWork.TestResult.FAIL);

                                                step1.UpdateTestDesc("Difference of the average cycle lengths is :" + average.ToString("#0.0#") + "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]");



                                                // Both standard deviations use an inclusive 8 ns
                                                // limit: 8.0 passes and 8.01 fails.
                                                if (deviationOp <= 8) step2.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                                else step2.UpdateTestResult(AppFrameWork.TestResult.FAIL);

                                                step2.UpdateTestDesc("standard deviation of f_op is :" + deviationOp.ToString("#0.0#") + "ns Limit :[<=8ns]");


                                                if (devioationFMod <= 8) step3.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                                else step3.UpdateTestResult(AppFrameWork.TestResult.FAIL);

                                                step3.UpdateTestDesc("standard deviation of f_mod is :" + devioationFMod.ToString("#0.0#") + "ns Limit :[<=8ns]");


                                                // The three measurement steps are added after the
                                                // packet step, in step order.
                                                testObj.TestResultObject.AddTest(step1);
                                                testObj.TestResultObject.AddTest(step2);
                                                testObj.TestResultObject.AddTest(step3);

                                                // Automatic runs get a second try. If the overall
                                                // result read back after adding the steps is not
                                                // PASS, the results are reset and the measurements
                                                // are redone from the raw coil samples.
                                                if (ModuleHelperTPR.scopeModeOfRun == AppFrameWork.ModeOfRunningScope.Automatic)
                                                {
                                                    if (testCase.TestResultObject.TestResult != AppFrameWork.TestResult.PASS)
                                                    {
                                                        // reset results
                                                        testObj.TestResultObject.ResetTestResults();

                                                        // Logs, under the test case enum, that the retry
                                                        // uses the full coil sample data. Each missing input
                                                        // for the retry then adds an InvalidMeasurements
                                                        // entry and returns false.
                                                        AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DEBUG, testCase.TestCaseEnum + " using CoilFullSample Data");
                                                        if (qIvalidationhelpers.Count > 0)
                                                        {
                                                            // The raw coil voltage values are cast to ushort and
                                                            // decoded as 12-bit ADC values (first argument 0).
                                                            // The decoded samples are then loaded into the
                                                            // signal lane.
                                                            if (fskdata.CoilVoltage.Count > 0)
                                                            {
                                                                // decode
                                                                var fullsampleData = AppFrameWork.FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(0, fskdata.CoilVoltage.ConvertAll<ushort>(x => (ushort)x));

                                                                // ReadSignal without arguments is called before the
                                                                // signal fields are overwritten with the decoded
                                                                // samples.
                                                                signlane.ReadSignal();

                                                                if (fullsampleData.Count > 0)
                                                                {
                                                                    // The decoded maximum and minimum serve both as the
                                                                    // signal extremes and as the high/low levels for
                                                                    // edge detection. SampleRate is set to the fixed
                                                                    // value 2.4E-07, and the record covers every sample.
                                                                    signlane.m_Signal.DataChunkBuffer = fullsampleData.ToArray();
                                                                    signlane.m_Signal.MaxValue = fullsampleData.Max();
                                                                    signlane.m_Signal.MinValue = fullsampleData.Min();
                                                                    signlane.m_Signal.HighValue = fullsampleData.Max();
                                                                    signlane.m_Signal.LowValue = fullsampleData.Min();
                                                                    signlane.m_Signal.RecordLength = fullsampleData.Count();
                                                                    signlane.m_Signal.SampleRate = 2.4E-07;
                                                                    // Edge crossings are computed over the full buffer
                                                                    // before the chunk start and end indices are set to
                                                                    // cover all samples.
                                                                    signlane.UpdateEdgeCrossings(signlane.m_Signal.HighValue, signlane.m_Signal.LowValue, 0, signlane.m_Signal.DataChunkBuffer.Length);
                                                                    signlane.m_Signal.ChunkStartIndex = 0;
                                                                    signlane.m_Signal.ChunkEndIndex = fullsampleData.Count();

                                                                }
                                                                else
                                                                {
                                                                    QiDataResultsModel.QITestResult dataerror = new QiDataResultsModel.QITestResult("Tester failed to calculate measurements");
                                                                    dataerror.UpdateTestResult(AppFrameWork.TestResult.InvalidMeasurements);
                                                                    testObj.TestResultObject.AddTest(dataerror);
                                                                    return returnValue;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                QiDataResultsModel.QITestResult dataerror = new QiDataResultsModel.QITestResult("Tester failed to calculate measurements");
                                                                dataerror.UpdateTestResult(AppFrameWork.TestResult.InvalidMeasurements);
                                                                testObj.TestResultObject.AddTest(dataerror);
                                                                return returnValue;
                                                            }

                                                            // Manual mode is passed and fskdata is not, so the
                                                            // computation works on the lane's rebuilt buffer, as
                                                            // in the file-based path.
                                                            signlane.GetFrequencyModulationDepth(-15, out average, out deviationOp, out devioationFMod, AppFrameWork.ModeOfRunningScope.Manual);

                                                            // The same negation and limits regrade the same step
                                                            // objects, which are then added again after the
                                                            // reset.
                                                            average = -(average);
                                                            if (average >= (-63.25) && average <= (-30.25)) step1.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                                            else step1.UpdateTestResult(AppFrameWork.TestResult.FAIL);

                                                            step1.UpdateTestDesc("Difference of the average cycle lengths is :" + average.ToString("#0.0#") + "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]");



                                                            if (deviationOp <= 8) step2.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                                            else step2.UpdateTestResult(AppFrameWork.TestResult.FAIL);

                                                            step2.UpdateTestDesc("standard deviation of f_op is :" + deviationOp.ToString("#0.0#") + "ns Limit :[<=8ns]");


                                                            if (devioationFMod <= 8) step3.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                                            else step3.UpdateTestResult(AppFrameWork.TestResult.FAIL);

                                                            step3.UpdateTestDesc("standard deviation of f_mod is :" + devioationFMod.ToString("#0.0#") + "ns Limit :[<=8ns]");


                                                            testObj.TestResultObject.AddTest(step1);
                                                            testObj.TestResultObject.AddTest(step2);
                                                            testObj.TestResultObject.AddTest(step3);

                                                        }
                                                        else
                                                        {
                                                            QiDataResultsModel.QITestResult dataerror = new QiDataResultsModel.QITestResult("Tester failed to calculate measurements");
                                                            dataerror.UpdateTestResult(AppFrameWork.TestResult.InvalidMeasurements);
                                                            testObj.TestResultObject.AddTest(dataerror);
                                                            return returnValue;
                                                        }
                                                    }




                                                }

                                            }
                                            else
                                            {
                                                // A missing RP_1 marks the whole test
                                                // InvalidMeasurements and no measurement step is
                                                // added.
                                                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.InvalidMeasurements);
                                                testObj.TestResultObject.UpdateTestDesc("Unable to find RP/1 data packet");
                                            }
                                        }
                                        else
                                        {
                                            // An absent or wrong FSK response fails the whole test
                                            // case as well as the packet step already added.
                                            testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                            testObj.TestResultObject.UpdateTestDesc("BSUT does not support FSK parameter as requested in SRQ/fsk packet");
                                        }
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.InvalidMeasurements);
                                        testObj.TestResultObject.UpdateTestDesc("Unable to find SRQ/fsk data packet");
                                    }
                                }
                                else if (testCase.TestResultObject.TestResult != AppFrameWork.TestResult.PASS)
                                {
                                    testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.InvalidMeasurements);
                                    testObj.TestResultObject.UpdateTestDesc("Unable to find SRQ/rpr data packet.");
                                }
                            }
                            else
                            {
                                // Reached when no initialization and power transfer phase comes
                                // before the calibration phase.
                                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.InvalidMeasurements);
                                testObj.TestResultObject.UpdateTestDesc("Unable to enter Negotiation Phase");
                            }
                        }
                        else if (testCase.TestResultObject.TestResult != AppFrameWork.TestResult.PASS)
                        {
                            // Reached when the file at outloaction does not exist, for example
                            // when the waveform was never copied in assisted mode.
                            testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.InvalidMeasurements);
                            testObj.TestResultObject.UpdateTestDesc("Unable to find log files, please verify setup and check once.");
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.InvalidMeasurements);
                        testObj.TestResultObject.UpdateTestDesc("Unable to enter Calibration Phase");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as indexing an empty qIvalidationhelpers list, is logged
                // with the test id and turns into InvalidMeasurements.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DEBUG, testCase.TestId + " -> ValidateTest()" + ex);
                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.InvalidMeasurements);
                testObj.TestResultObject.UpdateTestDesc("Invalid Data received, Unable to calculate required measurements");
            }
            return returnValue;
        }

        /// <summary>
        /// Builds the status passed to waitforvalidMsgs in both execution branches: one Special
        /// element for FSK_parameter_support, with texts for the received and not-yet-received
        /// states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            List<StatusMessageElement> _statusMessageElements = new List<StatusMessageElement>();


            var element = new StatusMessageElement(AppFrameWork.MsgType.Special, false, 1, AppFrameWork.MsgDecodedEnum.FSK_parameter_support);
            element.strReceivedExpData = "Tester Sent Configuration Message";
            element.strNotreceivedExpData = "Tester yet to Send Configuration Message, please adjust the coil !";
            _statusMessageElements.Add(element);

            return new StatusMessage(_statusMessageElements);
        }

    }
}
