/*
 * Runs and scores an FM compliance test for an EPP receiver whose transmitter reports at least 15
 * W of potential load power, using the Half Coil C20. ExecuteTestcase drives the tester, asks the
 * user to move the receiver onto that coil, and captures the message traffic and a coil waveform.
 * It stores the messages in qIvalidationhelpers and the waveform path in outloaction, so it must
 * run before ValidateTest, which reads both. ValidateTest finds the calibration and negotiation
 * phases, checks that the receiver accepted the SRQ/fsk request, and then checks three timing
 * measurements of the FSK signal against fixed limits. AddStatusMsgs supplies the progress text
 * shown while the tester waits for traffic.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using QiDataResultsModel;
using AppFrameWork;
using LordeLix;
using TelroTra;
using System.IO;
using System.Linq;

namespace QiDataModelTPR
{
    namespace QITestCasesV_2_0_1
    {
        /// <summary>
        /// Implements iTestCase. Its state is the shared tester configuration, the result object,
        /// the captured message sets and the waveform file path. ExecuteTestcase fills in that
        /// state and ValidateTest reads it.
        /// </summary>
        public class TD_7_2_6_MP_TX_COM_MOD_TC4_frequency_modulation : iTestCase
        {
            /// <summary>
            /// Tester configuration that all coil, trigger, service and scope calls in this class
            /// go through; the constructor assigns it.
            /// </summary>
            private QI_TesterCommCfg m_ObjComm = null;
            private QiDataResultsModel.TestCaseDetails testObj = null;
            /// <summary>
            /// Each entry holds one capture of decoded messages; ValidateTest only ever reads
            /// element 0, so the first capture added is the one evaluated.
            /// </summary>
            private List<QIvalidationhelper> _qivalidation = null;
            /// <summary>
            /// Path of the captured waveform or log. It stays empty if no capture branch ran, and
            /// File.Exists in ValidateTest is then false, so validation reports missing log files.
            /// </summary>
            private string outloaction = "";
            public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
            public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
            public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
            /// <summary>
            /// Short test name, used as the base name of the .wfm file that the scope saves or that
            /// the user copies by hand.
            /// </summary>
            private string shortTestID = EnumHelper.GetTestCaseShortNameFromEnum(ComplianceTestEnum.TD_7_2_6_MP_TX_COM_MOD_TC4_frequency_modulation);
            public TD_7_2_6_MP_TX_COM_MOD_TC4_frequency_modulation()
            {
                // Gets the tester configuration object with argument false and creates an empty
                // capture list, so qIvalidationhelpers.Add in ExecuteTestcase never meets a null
                // list.
                m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
                _qivalidation = new List<QIvalidationhelper>();
            }

            /// <summary>
            /// Returns false on every path; the outcome is carried by testObj.TestResultObject and
            /// by the captured data, not by the return value.
            /// </summary>
            public bool ExecuteTestcase()
            {
                bool bRetVal = false;
                // Gate: runs only when the DUT profile is QI_EPP and PotentialPowerValue is at
                // least 15, so a value of exactly 15 qualifies. Otherwise the case is marked
                // SKIPPED, and ValidateTest later turns that into DoManually.
                if (QIHelper._dutProfile == DutProfile.QI_EPP && CommonHelper.PotentialPowerValue >= 15)
                {
                    // When the case is not selected, nothing is captured and no result is written.
                    if (testCase.TestResultObject.m_IsSelected)
                    {
                        // Internal and external scope modes share this path and differ only in
                        // where the waveform file comes from. Any other mode uses the scope driven
                        // through ScopeObj in the else branch.
                        if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.ModeOfRun_InternalScope || ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.ModeOfRun_ExternalScope)
                        {
                            // Selecting Half Coil-C20
                            CoilType Half_Coil_C20 = CoilType.WCC_Half_Coil_C20;
                            // Selects the Half Coil C20 before the service starts; the same coil
                            // value is passed to StartTestCase_V_1_3, the placement prompt and the
                            // capture record, so all of them refer to one coil.
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(Half_Coil_C20, true);

                            ObjComm.Start_Service(testObj.TestId, null, false, 223);

                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.QI_SRQ, false, GeneralRequest.GRQ_NA, SpecificRequest.SRQ_NA, 0, 0);
                            List<byte> bMessages = new List<byte>();
                            // Builds the request byte list: the decoded bytes for the FSK test,
                            // followed by the PingBSUT_Command_3 and PingBSUT_Command_7
                            // subcommands, in that order.
                            bMessages = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.FSK);
                            bMessages.Add((byte)SrqDataRequest_v_1_3_SubCommand.PingBSUT_Command_3);
                            bMessages.Add((byte)SrqDataRequest_v_1_3_SubCommand.PingBSUT_Command_7);

                            ObjComm.StartTestCase_V_1_3(1, Half_Coil_C20, SectionID.FullPower, true, true, bMessages, false, -1, true, 0, false, false, -1);

                            // The DUT is first removed from the reference coil and then placed on
                            // the selected coil, so the new power transfer starts on the C20 coil
                            // after the test has been configured.
                            ObjComm.Pol_UserInteractions(TestAction.Remove_DUT_From, CoilType.WPC_MF_87615A_rev13, true, true, false);
                            ObjComm.Pol_UserInteractions(TestAction.Place_DUT_At, Half_Coil_C20, true, false, false);

                            // Blocks until valid messages arrive or the five-minute timing
                            // parameter runs out; meanwhile the status list from AddStatusMsgs
                            // tells the user whether the expected message has been seen.
                            ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                            // Stores the messages captured so far; ValidateTest searches this
                            // entry for the calibration and negotiation phases.
                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, Half_Coil_C20));

                            // With the internal scope, the data log from the tester is used: the
                            // signal directory, then AppController.DMA3Filename, then the suffix
                            // "_DMA3.log".
                            if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.ModeOfRun_InternalScope)
                                outloaction = FWAppObj.FWHost.DirSignalPath + AppController.DMA3Filename + "_DMA3.log";
                            else
                            {
                                // With the external scope, the code cannot fetch the waveform. The
                                // user saves and copies it by hand, and the path is then set to
                                // where the file is expected to be.
                                FWAppObj.FWHost.ShowMessage("Save CV+ connected channel waveform and copy file manually from scope Location to PC location " +
                                                        "\n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm " +
                                                        "\n once copied click Ok", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                                outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                            }
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, 0, false, GeneralRequest.GRQ_NA, SpecificRequest.SRQ_NA, 0, 0);
                            // Stops the service only after the trigger is disarmed, on both
                            // capture paths.
                            ObjComm.Stop_Service(testObj.TestId);
                        }
                        else
                        {

                            // This path needs a live scope connection; without one only a message
                            // is shown, and outloaction stays as it was.
                            if (ScopeControl.ScopeConnectionStatus)
                            {
                                CoilType Half_Coil_C20 = CoilType.WCC_Half_Coil_C20;
                                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(Half_Coil_C20, true);

                                ObjComm.Start_Service(testObj.TestId, null, false, 223);
                                // Starts a single acquisition and waits before the packet trigger
                                // is armed and the test sequence is sent, so the scope is ready to
                                // catch the traffic that follows.
                                ObjComm.ScopeObj.RunSingle();
                                ObjComm.ScopeObj.Wait();
                                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.QI_SRQ, false, GeneralRequest.GRQ_NA, SpecificRequest.SRQ_NA, 0, 0);
                                List<byte> bMessages = new List<byte>();
                                bMessages = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.FSK);
                                bMessages.Add((byte)SrqDataRequest_v_1_3_SubCommand.PingBSUT_Command_3);
                                bMessages.Add((byte)SrqDataRequest_v_1_3_SubCommand.PingBSUT_Command_7);
                                ObjComm.StartTestCase_V_1_3(1, Half_Coil_C20, SectionID.FullPower, true, true, bMessages, false, -1, true, 0, false, false, -1);

                                ObjComm.Pol_UserInteractions(TestAction.Remove_DUT_From, CoilType.WPC_MF_87615A_rev13, true, true, false);
                                ObjComm.Pol_UserInteractions(TestAction.Place_DUT_At, Half_Coil_C20, true, false, false);

                                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, Half_Coil_C20));


                                // Lets the user check the acquisition and, if it has not
                                // triggered, place the coil again before the waveform is saved.
                                FWAppObj.FWHost.ShowMessage("Verify scope acquired signal or not, if not yet acquired, remove and place the coil again." +
                                                            "\n once captured click OK");

                                // SaveSignal tries to save the waveform as the short test ID and
                                // returns the saved path through outloaction. If it fails, the
                                // user copies the file by hand and the expected path is built the
                                // same way as in external mode.
                                if (!ObjComm.ScopeObj.SaveSignal("1", shortTestID, out outloaction))
                                {
                                    FWAppObj.FWHost.ShowMessage("Unable to Copy scope waveform automatically," +
                                                            "\n Save CV+ connected channel waveform and copy file manually from scope Location to PC location " +
                                                            "\n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm " +
                                                            "\n once copied click Ok");
                                    outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                                }

                                // Waits for the scope again before the trigger is disarmed and the
                                // service is stopped.
                                ObjComm.ScopeObj.Wait();
                                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, 0, false, GeneralRequest.GRQ_NA, SpecificRequest.SRQ_NA, 0, 0);
                                ObjComm.Stop_Service(testObj.TestId);
                            }
                            else
                                FWAppObj.FWHost.ShowMessage("Unable to Connect Tek Scope, Please verify Setup and make sure to install tekvisa software in testing PC" +
                                    " and in Scope turn ON TekVisa LAN Server control then Try again.");

                        }

                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                    testObj.TestResultObject.UpdateTestDesc("Test case is applicable to EPP with PTx having potential load power ≥15W.");
                }
                return bRetVal;
            }

            /// <summary>
            /// Reads the capture from ExecuteTestcase and writes step and overall results; returns
            /// false on every path. Any exception in the checks is caught below and turned into
            /// Tester_Fail.
            /// </summary>
            public bool ValidateTest()
            {
                bool bRetVal = false;
                try
                {
                    // A case skipped in ExecuteTestcase is handed over for manual testing and not
                    // evaluated.
                    if (testObj.TestResultObject.TestResult == TestResult.SKIPPED)
                    {
                        testObj.TestResultObject.TestResult = TestResult.DoManually;
                        return bRetVal;
                    }
                    // An overall result that is already PASS is left untouched; every other result
                    // is evaluated again.
                    if (testObj.TestResultObject.TestResult != TestResult.PASS)
                    {
                        // Four result steps, filled in below. Step 4 (the SRQ/fsk response) is
                        // recorded first, and steps 1 to 3 only when FSK is supported.
                        QITestResult teststep1 = new QITestResult("TD_7_2_6 : Difference of the average cycle lengths", 1);
                        QITestResult teststep2 = new QITestResult("TD_7_2_6 : standard deviation of f_op", 2);
                        QITestResult teststep3 = new QITestResult("TD_7_2_6 : standard deviation of f_mod", 3);
                        QITestResult teststep4 = new QITestResult("TD_7_2_6 : Validate SRQ/fsk data packet fields", 4);
                        bool bFSKSupport = false;
                        //BSUT enters the Calibration phase
                        QIPhaseControl X_Calibration;
                        // Looks for the calibration phase that contains an SRQ message decoded as
                        // SRQ_data_0x18. The negotiation search and the RP/1 window both depend on
                        // this phase.
                        X_Calibration = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.X_Calibration, MsgType.QI_SRQ, -1, MsgDecodedEnum.SRQ_data_0x18);
                        if (X_Calibration != null)
                        {
                            // The waveform or log path from ExecuteTestcase must exist; every
                            // measurement below reads either this file or samples taken from the
                            // same run.
                            if (File.Exists(outloaction))
                            {
                                //Phase 3-3.3 Negotiation
                                var _CoilFullSample = new FSKEyeData();

                                QIPhaseControl Negotiation;
                                // Takes the negotiation phase that comes before the calibration
                                // phase, using the calibration phase index as the search start.
                                Negotiation = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase, X_Calibration.index);
                                if (Negotiation != null)
                                {
                                    // Find the SRQ/rpr data packet
                                    QIMsg SRQ_rpr_ACK = ObjComm.objhelper.GetExpectedQIMessage(Negotiation.qIMsgs, MsgType.QI_SRQ_Request, MsgDecodedEnum.SRQ_rpr_data_0xF0, 2);
                                    if (SRQ_rpr_ACK != null)
                                    {
                                        // Find the SRQ/fsk data packet
                                        QIMsg SRQ_fsk_ACK = ObjComm.objhelper.GetExpectedQIMessage(Negotiation.qIMsgs, MsgType.QI_SRQ_Request, MsgDecodedEnum.SRQ_rpr_data_0xF0, 3);
                                        if (SRQ_fsk_ACK != null)
                                        {
                                            //Verify the FSK field of the SRQ/fsk response data packet
                                            //  -bit 2nd = FSK.This bit shall set to ‘1b’if ACK=1; otherwise, this bit shall set to ‘0b’, Ack = 1 bcs Received ACK for SRQ_fsk validate only bit2 of FSK to 1
                                            ObjComm.objhelper.VerifySpecificRequest_V2_0(teststep4, SRQ_fsk_ACK, Convert.ToInt32(3), -1, 0, 1, 3);
                                            // Finds the receiver's reply to this SRQ/fsk packet
                                            // among the negotiation messages.
                                            QIMsg SRQ_fsk_ACK_RResponse = ObjComm.objhelper.GetQImessageResponse(Negotiation.qIMsgs, SRQ_fsk_ACK, MsgDecodedEnum.FSK_0x850);
                                            if (SRQ_fsk_ACK_RResponse != null)
                                            {
                                                // An ACK reply is the one outcome that counts as FSK
                                                // support and enables the three measurements. Any
                                                // other reply type fails step 4.
                                                if (SRQ_fsk_ACK_RResponse.msgType == MsgType.QI_ACK)
                                                {
                                                    bFSKSupport = true;
                                                    //Step 1: If each of the data bits in the RP/1 response to the SRQ/fsk packet is set to ‘1’b, 
                                                    //            the tester shall evaluate the FSK parameter compliance requirements – Cv+ presence.
                                                    teststep4.UpdateTestResult(TestResult.PASS);

                                                }
                                                else
                                                {
                                                    bFSKSupport = false;
                                                    teststep4.UpdateTestResult(TestResult.FAIL);

                                                }

                                                // Records the reply type and its start time,
                                                // whichever way the check went.
                                                teststep4.UpdateTestDesc("Received " + SRQ_fsk_ACK_RResponse.msgType + " response for SRQ/fsk packet at " + StaticHelpers.FormatTime(SRQ_fsk_ACK_RResponse.dStartTime));
                                            }
                                            else
                                            {
                                                bFSKSupport = false;
                                                teststep4.UpdateTestResult(TestResult.FAIL);
                                                teststep4.UpdateTestDesc("No response was generated for SRQ/fsk data packet, verify the setup and rerun");
                                            }



                                            // Step 4 is added before the measurements, so it is
                                            // reported even when a measurement path below returns
                                            // early.
                                            testObj.TestResultObject.AddTest(teststep4);
                                            if (bFSKSupport)
                                            {
                                                //FSK feature is enabled then measure below 
                                                //  -the cycle length difference between the tow FSK frequencies 𝑇1 − 𝑇2
                                                //  -the standard deviation 𝑆𝐷𝑜𝑝 of the packet slot lengths for the BSUT communication slots
                                                //  -the standard deviation 𝑆𝐷𝑚𝑜𝑑 of the FSK durations( CM_4 CM_8) for the BSUT communication slots
                                                var RP_1 = ObjComm.objhelper.GetExpectedQIMessage(X_Calibration.qIMsgs, MsgType.QI_SRQ, MsgDecodedEnum.SRQ_data_0x18, 1);
                                                // RP_0 is the first user input action after RP/1,
                                                // and its start time closes the window. The
                                                // null-conditional keeps this lookup from throwing
                                                // when RP/1 was not found.
                                                var RP_0 = X_Calibration.qIMsgs.Find((QIMsg x) => (x.msgCategory == MsgCategory.FWMessage_InputAction) && x.dStartTime > RP_1?.dStartTime);// Find the next QIMessage when the coil is removed, output validation check
                                                if (RP_1 != null)
                                                {
                                                    var _CoilFullSampleList = new List<FSKEyeData>();
                                                    QISignalLane sLane = new QISignalLane();
                                                    // Outputs of GetFrequencyModulationDepth: the
                                                    // cycle-length difference T1 − T2 and the two
                                                    // standard deviations, all in nanoseconds according
                                                    // to the descriptions written below.
                                                    double tby2 = 0;
                                                    double fop = 0;
                                                    double fmod = 0;
                                                    // In internal mode the samples come from the data
                                                    // streamer between RP/1 stop and RP/0 start; any
                                                    // other mode reads the waveform file.
                                                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.ModeOfRun_InternalScope)
                                                    {
                                                        if (RP_0 != null)
                                                        {
                                                            var CoilFullSampleData = DataStreamService.getDatastreamerServiceObj();
                                                            // Fills _CoilFullSample for the window. If it comes
                                                            // back null or has no time periods, step Tester_Fail
                                                            // is recorded and the method returns before any
                                                            // limit is checked.
                                                            CoilFullSampleData.FormatFSKEyeData(RP_1.dStopTime, RP_0.dStartTime, out _CoilFullSample);
                                                            if (_CoilFullSample != null && _CoilFullSample.Timeperiods.Count > 0)
                                                            {
                                                                // On this path the sample object is passed in
                                                                // directly, so the calculation works on the windowed
                                                                // samples rather than on a file.
                                                                sLane.GetFrequencyModulationDepth(125, out tby2, out fop, out fmod, ModuleHelperTPR.scopeModeOfRun, _CoilFullSample);
                                                            }
                                                            else
                                                            {
                                                                var _t1 = new QITestResult("Tester failed to calculate measurements");
                                                                _t1.UpdateTestResult(TestResult.Tester_Fail);
                                                                testObj.TestResultObject.AddTest(_t1);
                                                                return bRetVal;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            var _t1 = new QITestResult("Tester failed to calculate measurements");
                                                            _t1.UpdateTestResult(TestResult.Tester_Fail);
                                                            testObj.TestResultObject.AddTest(_t1);
                                                            return bRetVal;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Reads the waveform file, then finds edge crossings
                                                        // between its high and low values over the whole
                                                        // buffer. GetFrequencyModulationDepth below works
                                                        // from these crossings, so the crossings must be
                                                        // computed first.
                                                        sLane.ReadSignal(outloaction, 45);
                                                        sLane.UpdateEdgeCrossings(sLane.m_Signal.HighValue, sLane.m_Signal.LowValue, 0, sLane.m_Signal.DataChunkBuffer.Length);
                                                        sLane.GetFrequencyModulationDepth(125, out tby2, out fop, out fmod, ModuleHelperTPR.scopeModeOfRun, null);
                                                    }
                                                    // Inclusive window of 249 to 282 ns. For example,
                                                    // 265.3 passes and 282.01 fails. The "#0.0#" format
                                                    // prints 265 as "265.0" and 265.347 as "265.35".
                                                    if (tby2 >= 249 && tby2 <= 282)

                                                        teststep1.UpdateTestResult(TestResult.PASS);
                                                    else
                                                        teststep1.UpdateTestResult(TestResult.FAIL);
                                                    teststep1.UpdateTestDesc("Difference of the average cycle lengths is :" + tby2.ToString("#0.0#") + "ns" + ", Limit: [249 ns ≤ 𝑇1 − 𝑇2 ≤ 282 ns]");


                                                    // Inclusive upper limit, so exactly 20.0 ns passes
                                                    // and 20.01 ns fails; the same rule holds for f_mod
                                                    // below.
                                                    if (fop <= 20)
                                                        teststep2.UpdateTestResult(TestResult.PASS);
                                                    else
                                                        teststep2.UpdateTestResult(TestResult.FAIL);
                                                    teststep2.UpdateTestDesc("standard deviation of f_op is :" + fop.ToString("#0.0#") + "ns Limit :[<=20ns]");

                                                    if (fmod <= 20)
                                                        teststep3.UpdateTestResult(TestResult.PASS);
                                                    else
                                                        teststep3.UpdateTestResult(TestResult.FAIL);
                                                    teststep3.UpdateTestDesc("standard deviation of f_mod is :" + fmod.ToString("#0.0#") + "ns Limit :[<=20ns]");

                                                    //Add it to the main process
                                                    testObj.TestResultObject.AddTest(teststep1);
                                                    testObj.TestResultObject.AddTest(teststep2);
                                                    testObj.TestResultObject.AddTest(teststep3);
                                                    // Only in internal mode, and only when the overall
                                                    // result is not PASS, the three measurements are
                                                    // made again from the raw coil voltage samples. The
                                                    // same three step objects are then updated and added
                                                    // again.
                                                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.ModeOfRun_InternalScope)
                                                        if (testCase.TestResultObject.TestResult != TestResult.PASS)
                                                        {
                                                            testObj.TestResultObject.ResetTestResults();
                                                            // Logs at Critical level that the retry is using the
                                                            // raw coil voltage samples, so the second set of
                                                            // results can be traced in the debug log.
                                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, $"{testCase.TestCaseEnum} using CoilFullSample Data");
                                                            if (qIvalidationhelpers.Count > 0)
                                                            {
                                                                // On this path _CoilFullSample is known to be
                                                                // non-null, because the null case returned earlier.
                                                                // With an empty voltage list, step Tester_Fail is
                                                                // recorded instead.
                                                                if (_CoilFullSample.CoilVoltage.Count > 0)
                                                                {
                                                                    // Each voltage sample is cast to ushort and passed
                                                                    // to Decode12BitADCValue with first argument 0; the
                                                                    // decoded list becomes the signal buffer.
                                                                    var data = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(0, _CoilFullSample.CoilVoltage.ConvertAll(x => (ushort)x));
                                                                    // Called with no arguments before the signal fields
                                                                    // are filled in by hand from the decoded samples.
                                                                    sLane.ReadSignal();
                                                                    if (data.Count > 0)
                                                                    {
                                                                        // High and low are set to the maximum and minimum of
                                                                        // the data, so the edge-crossing thresholds span the
                                                                        // full range of the samples. Record length and chunk
                                                                        // end both equal the sample count.
                                                                        sLane.m_Signal.DataChunkBuffer = data.ToArray();
                                                                        sLane.m_Signal.MaxValue = data.Max();
                                                                        sLane.m_Signal.MinValue = data.Min();
                                                                        sLane.m_Signal.HighValue = data.Max();
                                                                        sLane.m_Signal.LowValue = data.Min();
                                                                        sLane.m_Signal.RecordLength = data.Count();
                                                                        sLane.m_Signal.SampleRate = 0.00000024;
                                                                        // Edge crossings are computed over the whole buffer,
                                                                        // from index 0 to its length, before the frequency
                                                                        // calculation below uses them.
                                                                        sLane.UpdateEdgeCrossings(sLane.m_Signal.HighValue, sLane.m_Signal.LowValue, 0, sLane.m_Signal.DataChunkBuffer.Length);
                                                                        sLane.m_Signal.ChunkStartIndex = 0;
                                                                        sLane.m_Signal.ChunkEndIndex = data.Count;
                                                                    }
                                                                    else
                                                                    {
                                                                        var _t1 = new QITestResult("Tester failed to calculate measurements");
                                                                        _t1.UpdateTestResult(TestResult.Tester_Fail);
                                                                        testObj.TestResultObject.AddTest(_t1);
                                                                        return bRetVal;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    var _t1 = new QITestResult("Tester failed to calculate measurements");
                                                                    _t1.UpdateTestResult(TestResult.Tester_Fail);
                                                                    testObj.TestResultObject.AddTest(_t1);
                                                                    return bRetVal;
                                                                }

                                                                // Runs in SampleData mode with no sample object, so
                                                                // the calculation uses the signal buffer filled in
                                                                // above. The same limits as the first pass then
                                                                // apply.
                                                                sLane.GetFrequencyModulationDepth(125, out tby2, out fop, out fmod, ModeOfRunningScope.ModeOfRun_SampleData);
                                                                if (tby2 >= 249 && tby2 <= 282)
                                                                    teststep1.UpdateTestResult(TestResult.PASS);
                                                                else
                                                                    teststep1.UpdateTestResult(TestResult.FAIL);

                                                                // Same text and "#0.0#" format as the first pass, so
                                                                // both passes report in the same way.
                                                                teststep1.UpdateTestDesc("Difference of the average cycle lengths is :" + tby2.ToString("#0.0#") + "ns" + ", Limit: [249 ns ≤ 𝑇1 − 𝑇2 ≤ 282 ns]");

                                                                if (fop <= 20)
                                                                    teststep2.UpdateTestResult(TestResult.PASS);
                                                                else
                                                                    teststep2.UpdateTestResult(TestResult.FAIL);

                                                                teststep2.UpdateTestDesc("standard deviation of f_op is :" + fop.ToString("#0.0#") + "ns Limit :[<=20ns]");

                                                                if (fmod <= 20)
                                                                    teststep3.UpdateTestResult(TestResult.PASS);
                                                                else
                                                                    teststep3.UpdateTestResult(TestResult.FAIL);

                                                                teststep3.UpdateTestDesc("standard deviation of f_mod is :" + fmod.ToString("#0.0#") + "ns Limit :[<=20ns]");

                                                                //Add it to the main process
                                                                testObj.TestResultObject.AddTest(teststep1);
                                                                testObj.TestResultObject.AddTest(teststep2);
                                                                testObj.TestResultObject.AddTest(teststep3);
                                                            }
                                                            else
                                                            {
                                                                // Ends with Tester_Fail when no capture entry is
                                                                // available for the retry.
                                                                var _t1 = new QITestResult("Tester failed to calculate measurements");
                                                                _t1.UpdateTestResult(TestResult.Tester_Fail);
                                                                testObj.TestResultObject.AddTest(_t1);
                                                                return bRetVal;
                                                            }
                                                        }
                                                }
                                                else
                                                {
                                                    // Without RP/1 there is no window to measure, so the
                                                    // overall result becomes Tester_Fail; step 4 has
                                                    // already been added by this point.
                                                    testObj.TestResultObject.UpdateTestResult(TestResult.Tester_Fail);
                                                    testObj.TestResultObject.UpdateTestDesc("Unable to find RP/1 data packet.");
                                                }
                                            }
                                            else
                                            {
                                                // A reply other than ACK (or no reply) means FSK is
                                                // not supported, so the overall result is FAIL
                                                // rather than Tester_Fail.
                                                testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                                testObj.TestResultObject.UpdateTestDesc("BSUT does not support FSK parameter as requested in SRQ/fsk packet");
                                            }
                                        }
                                        else
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Tester_Fail);
                                            testObj.TestResultObject.UpdateTestDesc("Unable to find SRQ/fsk data packet");
                                        }
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Tester_Fail);
                                        testObj.TestResultObject.UpdateTestDesc("Unable to find SRQ/rpr data packet");
                                    }
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Tester_Fail);
                                    testObj.TestResultObject.UpdateTestDesc("Unable to enter Negotiation phase.");
                                }
                            }
                            else if (testCase.TestResultObject.TestResult != TestResult.PASS)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Tester_Fail);
                                testObj.TestResultObject.UpdateTestDesc("Unable to find log files, please verify setup and check once.");
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Tester_Fail);
                            testObj.TestResultObject.UpdateTestDesc("Unable to enter Calibration phase.");
                        }
                    }

                }

                catch (Exception ex)
                {
                    // Logs the exception with the test ID and marks the case Tester_Fail. An error
                    // anywhere in the checks, such as an empty capture list, ends up here.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, testCase.TestId + " -> ValidateTest()" + ex);
                    testObj.TestResultObject.UpdateTestResult(TestResult.Tester_Fail);
                    testObj.TestResultObject.UpdateTestDesc("Invalid Data received, Unable to calculate required measurements");

                }
                return bRetVal;
            }

            /// <summary>
            /// Builds the status list used while ExecuteTestcase waits for traffic: one expected
            /// message of type QI_NAK1, decoded as FSK_0x850.
            /// </summary>
            public StatusMessage AddStatusMsgs()
            {
                List<StatusMessageElement> status = new List<StatusMessageElement>();
                StatusMessageElement CLASS = new StatusMessageElement(MsgType.QI_NAK1,
                                                                        false,
                                                                        msgDecodedEnum: MsgDecodedEnum.FSK_0x850);
                // Text shown once the expected message has arrived; the text on the next line is
                // shown while it is still awaited and asks the user to adjust the coil.
                CLASS.strReceivedExpData = "Tester Sent Configuration Message";
                CLASS.strNotreceivedExpData = "Tester yet to Send Configuration Message, please adjust the coil !";
                status.Add(CLASS);
                return new StatusMessage(status);
            }
        }
    }
}
