/*
 * Runs and evaluates an FSK frequency-modulation compliance check on the MP1 coil. ExecuteTestcase
 * drives the tester through negotiation and measurement collection while a capture of the coil
 * signal is obtained, and ValidateTest later checks the recorded packets and the capture against
 * limits, so ExecuteTestcase must run first on the same instance. The two methods share the
 * capture location in outloaction, which is a DMA3 log in studio wireless mode and otherwise a
 * .wfm scope file saved automatically or by hand. Validation first requires an RP/rp reply to the
 * FSK parameter request, then derives an average cycle-length difference and two standard
 * deviations, taken from DMA stream data in studio wireless mode or read from the waveform file
 * otherwise. Missing phases, packets, RP/1 data or capture files end as INCOMPLETE, while a
 * missing or different reply to the FSK request ends as FAIL.
 */
using AppFrameWork;
using TelroTra;
using LordeLix;
using JSONMapperEngine;
using PacketModuleLib;
using QiDataModelTPR.TestExecutionFiles;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
 

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Frequency_shift_keying_Tests
{
    /// <summary>
    /// Test case class built on TCExecutionAbstract; testCase, ObjComm and qIvalidationhelpers used
    /// below come from that base.
    /// </summary>
    public class MP_TX_COM_MOD_TC3a_frequency_modulation : TCExecutionAbstract
    {
        /// <summary>
        /// Capture file path written by ExecuteTestcase and read by ValidateTest. ValidateTest only
        /// finds the capture after ExecuteTestcase has assigned this on the same instance.
        /// </summary>
        string outloaction = "";
        /// <summary>
        /// Short test name used both as the scope save name and as the base of the manual .wfm file
        /// name.
        /// </summary>
        string shortTestID = EnumHelper.GetTestCaseShortNameFromEnum(ComplianceTestEnum.MP_TX_COM_MOD_TC3a_frequency_modulation__5_0_9_3a);
        /// <summary>
        /// Runs the hardware side of the test and records the received messages for ValidateTest.
        /// It has two branches: one for the normal and studio wireless modes, and one for the other
        /// scope modes, where the scope is driven through ScopeObj.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool executed = false;
            // Unselected tests return false without touching the coil, the service or the scope.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // In these two modes the capture is not taken through ScopeObj. The file comes
                // from the DMA3 log or from a manual copy.
                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Normal_mode_of_operation || ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Studio_WireLess_Mode)
                {
                    CoilType coilType = CoilType.MP1;
                    // The coil is selected before the service starts, and the same MP1 value is
                    // passed to StartTestCase_V_1_3 and CollectMeasurement below.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coilType, true, true);

                    ObjComm.Start_Service(testCase.TestId, null, false, 223);

                    // The PicoScope packet trigger is set for an SRQrp message of RP based power
                    // control before the test case starts. The same call is issued again with
                    // MsgType.FAIL once the messages are collected.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.SRQrp, false, GeneralRequest.RP_Based_Power_Control, SpecificRequest.N0_REQ, 0, 0);
                    List<Byte> additional_test_elements = new List<Byte>();// additional test elements in favour for this test case
                    // The empty list created above is replaced by the decoded FSK parameter
                    // measurement elements. The two values appended after it go at the end of that
                    // decoded list, in this order.
                    additional_test_elements = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.FSK_Parameter_Measurement, -1);
                    additional_test_elements.Add(3);
                    additional_test_elements.Add(15);

                    // Starts the compliance test case on MP1 with the extra element list built
                    // above, so that list must be complete before this call.
                    ObjComm.StartTestCase_V_1_3(1, CoilType.MP1,
                        SectionID.Speccompliances, true, true, additional_test_elements, false, -1);

                    // Negotiation is requested before measurement collection. The collection step
                    // is the one tied to the selected coil.
                    ObjComm.Pol_UserInteractions(TestAction.Negotiation, CoilType.None, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.CollectMeasurement, coilType, true);

                    // Waits for valid messages, with the five-minute timing parameter as the
                    // limit. The status list from AddStatusMsgs tells the user whether the
                    // configuration message has arrived yet.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                    // The collected messages become a validation helper. ValidateTest reads
                    // qIvalidationhelpers[0], so this must be the first helper added.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilType));
                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Studio_WireLess_Mode)
                    {
                        // In studio wireless mode the capture is the DMA3 log named from
                        // AppController.DMA3Filename, located under the signal directory.
                        outloaction = FWAppObj.FWHost.DirSignalPath + AppController.DMA3Filename + "_DMA3.log";
                    }
                    else
                    {
                        // The user must save the waveform as shortTestID.wfm in DirSignalPath. The
                        // next line assumes that exact path, and ValidateTest checks that the file
                        // exists there.
                        FWAppObj.FWHost.ShowMessage("Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as "+ shortTestID + ".wfm \n once copied click Ok", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                        outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                        
                    }
                    // Runs only after messages are collected and the capture path is set, and
                    // before the service stops.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.FAIL, false, GeneralRequest.RP_Based_Power_Control, SpecificRequest.N0_REQ, 0, 0);
                    ObjComm.Stop_Service(testCase.TestId, null, false);
                }
                else
                {
                    // Without a scope connection nothing runs, and outloaction is not assigned in
                    // this branch.
                    if (ScopeControl.ScopeConnectionStatus)
                    {
                        CoilType coilType = CoilType.MP1;
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coilType, true, true);

                        ObjComm.Start_Service(testCase.TestId, null, false, 223);
                        // RunSingle and Wait are issued before the trigger setup and the test case
                        // start, so the single acquisition is set up before the protocol exchange
                        // it records.
                        ObjComm.ScopeObj.RunSingle();
                        ObjComm.ScopeObj.Wait();

                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.SRQrp, false, GeneralRequest.RP_Based_Power_Control, SpecificRequest.N0_REQ, 0, 0);
                        List<Byte> additional_test_elements = new List<Byte>();// additional test elements in favour for this test case
                        additional_test_elements = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.FSK_Parameter_Measurement, -1);
                        additional_test_elements.Add(3);
                        additional_test_elements.Add(15);

                        ObjComm.StartTestCase_V_1_3(1, CoilType.MP1,
                            SectionID.Speccompliances, true, true, additional_test_elements, false, -1);

                        ObjComm.Pol_UserInteractions(TestAction.Negotiation, CoilType.None, true, true);
                        ObjComm.Pol_UserInteractions(TestAction.CollectMeasurement, coilType, true);
                        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilType));

                        // The user confirms the capture before it is saved, and may re-place the
                        // coil if no signal was acquired.
                        FWAppObj.FWHost.ShowMessage("Verify scope acquired signal or not, if not yet acquired, remove and place the coil again.\n once captured click OK");
                        // SaveSignal on channel "1" returns the saved path through outloaction.
                        // When it fails, the user copies the file by hand and the fixed
                        // DirSignalPath + shortTestID + ".wfm" path is used instead.
                        if (!ObjComm.ScopeObj.SaveSignal("1", shortTestID,out outloaction))
                        {
                            FWAppObj.FWHost.ShowMessage("Unable to Copy scope waveform automatically,\n Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok");
                            outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                        }

                        // Another scope Wait after the save, before the trigger is reset and the
                        // service stops.
                        ObjComm.ScopeObj.Wait();
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.FAIL, false, GeneralRequest.RP_Based_Power_Control, SpecificRequest.N0_REQ, 0, 0);
                        ObjComm.Stop_Service(testCase.TestId, null, false);
                    }
                    else
                    {
                        // Only shows a message. No service is started, and the previous
                        // outloaction value is kept.
                        FWAppObj.FWHost.ShowMessage("Unable to Connect Tek Scope, Please verify Setup and make sure to install tekvisa software in testing PC and in Scope turn ON TekVisa LAN Server control then Try again.");

                    }
                }
            }
            return executed;
        }

        /// <summary>
        /// Builds the status list shown while waiting for messages. It holds one element that
        /// expects a CFG_CFG message, with one text for when it has been received and one for when
        /// it has not.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lststsmessages = new List<StatusMessageElement>();
            StatusMessageElement ReceivedConfigurationMsg = new StatusMessageElement(MsgType.CFG_CFG, false, 1, MsgDecodedEnum.NOT_USED, null);
            ReceivedConfigurationMsg.strReceivedExpData = "Tester Sent Configuration Message";
            ReceivedConfigurationMsg.strNotreceivedExpData = "Tester yet to Send Configuration Message, please adjust the coil !";
            lststsmessages.Add(ReceivedConfigurationMsg);
            return new StatusMessage(lststsmessages, 1);
        }

        /// <summary>
        /// Evaluates the recorded messages and the capture. It fills up to four numbered
        /// sub-results and sets the overall result text for each failure point. Sub-results are
        /// added only when their check runs, so a report may hold just some of them.
        /// </summary>
        public override bool ValidateTest()
        {
            bool testExecuted = false;
            try
            {
                #region MyRegion

                // An unpopulated result becomes NA, and the method returns before any packet or
                // file is looked at.
                if (testCase.TestResultObject.TestResult == TestResult.Name_UnPopulated)
                {
                    testCase.TestResultObject.TestResult = TestResult.NA;
                    return false;
                }
                // A result that is already PASS skips all evaluation and keeps its earlier state.
                if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    // The four sub-results are numbered 1 to 4, and each is named with the spec
                    // test ID plus its check.
                    QITestResult _difference_of_the_average_cycle_lengths_3a = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Difference of the average cycle lengths", 1);
                    QITestResult _ms_1_3a_2_4_std_f_op = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : standard deviation of f_op", 2);
                    QITestResult _ms_1_3a_2_4_std_f_mod = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : standard deviation of f_mod", 3);
                    QITestResult _ms_6_3_7_SRQ_fsk = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate SRQ/fsk data packet fields", 4);
                    bool verified = false;
                    // Searches the first helper's phases for a Phase_4 that contains an SRQrp
                    // decoded as the GP based required operating frequency. A null result leads to
                    // the INCOMPLETE branch at the end of the method.
                    QIPhaseControl phase_Neg_1_5_Min = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Phase_4, MsgType.SRQrp, -1, MsgDecodedEnum.GP_Based_Power_Control__Required_Operating_Frequency_f_Hz);

                    if (phase_Neg_1_5_Min != null)
                    {
                        // The capture file must exist before any packet check, even in studio
                        // wireless mode, where the file is the DMA3 log.
                        if (File.Exists(outloaction))
                        {
                            // This instance is only a starting value. In studio wireless mode
                            // FormatFSKEyeData replaces it through its out parameter, and the
                            // waveform path never uses it.
                            FSKEyeData fSKEyeData = new FSKEyeData();
                            // Takes the Phase_3 that comes before the Phase_4 found above. The
                            // configuration-field packets checked next are searched in this phase.
                            QIPhaseControl phase_calibration_1_5_Min = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Phase_3, phase_Neg_1_5_Min.index);
                            if (phase_calibration_1_5_Min != null)
                            {
                                // The CFGfld header lookup with argument 2 must succeed before the
                                // one with argument 3 is tried. When it fails, the result reports
                                // a missing SRQ/rpr packet.
                                QIMsg qIMsg = ObjComm.objhelper.GetExpectedQIMessage(phase_calibration_1_5_Min.qIMsgs, MsgType.CFGfld, MsgDecodedEnum.Configuration_Data_Headers, 2);
                                if (qIMsg != null)
                                {
                                    // The CFGfld header found with argument 3 is the message
                                    // treated here as the SRQ/fsk request.
                                    QIMsg qIMsg_SRQrpr_1_5_Min = ObjComm.objhelper.GetExpectedQIMessage(phase_calibration_1_5_Min.qIMsgs, MsgType.CFGfld, MsgDecodedEnum.Configuration_Data_Headers, 3);
                                    if (qIMsg_SRQrpr_1_5_Min != null)
                                    {
                                        // Writes the field checks of the request into sub-result
                                        // 4. The PASS or FAIL set below from the response type is
                                        // applied after this call.
                                        ObjComm.objhelper.VerifySpecificRequest_V2_0(_ms_6_3_7_SRQ_fsk, qIMsg_SRQrpr_1_5_Min, 3, -1, 1, 1, 3);
                                        // Looks in the same Phase_3 messages for the reply to the
                                        // SRQ/fsk request.
                                        QIMsg qIMsg_RSPfsk_1_5_Min = ObjComm.objhelper.GetQImessageResponse(phase_calibration_1_5_Min.qIMsgs, qIMsg_SRQrpr_1_5_Min, MsgDecodedEnum.NOT_USED);
                                        if (qIMsg_RSPfsk_1_5_Min != null)
                                        {
                                            // Only an RPrp reply counts as acceptance. Any other
                                            // reply type sets sub-result 4 to FAIL and leaves
                                            // verified false, which later marks the whole test
                                            // FAIL as unsupported.
                                            if (qIMsg_RSPfsk_1_5_Min.msgType == MsgType.RPrp)
                                            {
                                                verified = true;
                                                _ms_6_3_7_SRQ_fsk.UpdateTestResult(TestResult.PASS);
                                            }
                                            else
                                            {
                                                verified = false;
                                                _ms_6_3_7_SRQ_fsk.UpdateTestResult(TestResult.FAIL);
                                            }

                                            // The description names the reply type and its start
                                            // time, formatted in seconds.
                                            _ms_6_3_7_SRQ_fsk.UpdateTestDesc(string.Format("Received {0} response for SRQ/fsk packet at {1}", qIMsg_RSPfsk_1_5_Min.msgType, StaticHelpers.FormatTime(qIMsg_RSPfsk_1_5_Min.dStartTime, Units.SECONDS)), -1);
                                        }
                                        else
                                        {
                                            verified = false;
                                            _ms_6_3_7_SRQ_fsk.UpdateTestResult(TestResult.FAIL);
                                            _ms_6_3_7_SRQ_fsk.UpdateTestDesc("No response was generated for SRQ/fsk data packet, verify the setup and rerun");
                                        }
                                        // Sub-result 4 is added whatever the outcome, ahead of
                                        // sub-results 1 to 3.
                                        testCase.TestResultObject.AddTest(_ms_6_3_7_SRQ_fsk);
                                        if (verified)
                                        {
                                            QIMsg qIMsg_CFGrp_1_5_Min = ObjComm.objhelper.GetExpectedQIMessage(phase_Neg_1_5_Min.qIMsgs, MsgType.SRQrp, MsgDecodedEnum.GP_Based_Power_Control__Required_Operating_Frequency_f_Hz, 1);

                                            QIMsg qIMsg_RPrp_1 = null;
                                            // Returns the reply packet and, through the out
                                            // parameter, the RP/1 packet from the Phase_4
                                            // messages. The RP/1 stop time marks the start of the
                                            // FSK data window.
                                            QIMsg qIMsg_response = ObjComm.objhelper.GetReceivedPowerPacket1_WithResponse(phase_Neg_1_5_Min.qIMsgs, out qIMsg_RPrp_1);
                                            if (qIMsg_RPrp_1 != null)
                                            {
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, string.Format(" STart time Considered for DMA3 data is {0}", qIMsg_RPrp_1.dStopTime));
                                                List<FSKEyeData> LstfSKEyeData = new List<FSKEyeData>();
                                                QISignalLane qISignalLane = new QISignalLane();
                                                // These start at zero and are overwritten by the out
                                                // parameters of GetFrequencyModulationDepth.
                                                double avg = 0;
                                                double stdOp = 0;
                                                double stdmod = 0;
                                                // Studio wireless mode measures from DMA stream
                                                // data; the other modes measure from the saved
                                                // waveform file.
                                                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Studio_WireLess_Mode)
                                                {
                                                    if (qIMsg_response != null)
                                                    {
                                                        // When CheckForErrorResponse reports an error,
                                                        // sub-results 1 to 3 are not added and no further
                                                        // result text is set here.
                                                        if (!ObjComm.objhelper.CheckForErrorResponse(qIMsg_response, testCase))
                                                        {
                                                            DataStreamService dataStreamService = DataStreamService.getDatastreamerServiceObj();
                                                            // The eye data covers the span from the RP/1 stop
                                                            // time to the reply's start time.
                                                            dataStreamService.FormatFSKEyeData(qIMsg_RPrp_1.dStopTime, qIMsg_response.dStartTime, out fSKEyeData);
                                                            // Null eye data or no time periods adds an
                                                            // INCOMPLETE sub-result and returns early, so
                                                            // sub-results 1 to 3 are never added.
                                                            if (fSKEyeData != null && fSKEyeData.Timeperiods.Count > 0)
                                                            {
                                                                // With eye data supplied, no signal file is read.
                                                                // The method fills the average difference and the
                                                                // two standard deviations.
                                                                qISignalLane.GetFrequencyModulationDepth(125, out avg, out stdOp, out stdmod, ModuleHelperTPR.scopeModeOfRun, fSKEyeData, null);
                                                                // The range is inclusive at both ends: an average of
                                                                // 265.3 passes, 249 passes, and 282.5 fails.
                                                                if (avg >= 249 && avg <= 282)
                                                                    _difference_of_the_average_cycle_lengths_3a.UpdateTestResult(TestResult.PASS);
                                                                else
                                                                    _difference_of_the_average_cycle_lengths_3a.UpdateTestResult(TestResult.FAIL);

                                                                // The "#0.0#" format keeps one to two decimals, so
                                                                // 265 prints as "265.0" and 265.456 as "265.46".
                                                                _difference_of_the_average_cycle_lengths_3a.UpdateTestDesc("Difference of the average cycle lengths is :" + avg.ToString("#0.0#") + "ns, Limit: [249 ns ≤ 𝑇1 − 𝑇2 ≤ 282 ns]");
                                                                // Each measurement is recorded with the RP/1 stop
                                                                // time as its time string, in nanoseconds.
                                                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Phase_jitter_80, qIMsg_RPrp_1 != null ? qIMsg_RPrp_1.dStopTime.ToString() : null, avg, Measurement_Unit.Second, Measurement_Unit_Prefix.n));
                                                                // The limit is inclusive: 20.0 passes and 20.01
                                                                // fails.
                                                                if (stdOp <= 20)
                                                                    _ms_1_3a_2_4_std_f_op.UpdateTestResult(TestResult.PASS);
                                                                else
                                                                    _ms_1_3a_2_4_std_f_op.UpdateTestResult(TestResult.FAIL);
                                                                _ms_1_3a_2_4_std_f_op.UpdateTestDesc("standard deviation of f_op is :" + stdOp.ToString("#0.0#") + "ns Limit :[<=20ns]");
                                                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.SD_of_f_mod_81, qIMsg_RPrp_1 != null ? qIMsg_RPrp_1.dStopTime.ToString() : null, stdOp, Measurement_Unit.Second, Measurement_Unit_Prefix.n));
                                                                // Same inclusive 20 limit as the f_op check, applied
                                                                // to the f_mod deviation.
                                                                if (stdmod <= 20)
                                                                    _ms_1_3a_2_4_std_f_mod.UpdateTestResult(TestResult.PASS);
                                                                else
                                                                    _ms_1_3a_2_4_std_f_mod.UpdateTestResult(TestResult.FAIL);
                                                                _ms_1_3a_2_4_std_f_mod.UpdateTestDesc("standard deviation of f_mod is :" + stdmod.ToString("#0.0#") + "ns Limit :[<=20ns]");
                                                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.SD_of_f_mod_81, qIMsg_RPrp_1 != null ? qIMsg_RPrp_1.dStopTime.ToString() : null, stdmod, Measurement_Unit.Second, Measurement_Unit_Prefix.n));

                                                                // Sub-results 1 to 3 are added in this order, and
                                                                // only when measurement succeeded.
                                                                testCase.TestResultObject.AddTest(_difference_of_the_average_cycle_lengths_3a);
                                                                testCase.TestResultObject.AddTest(_ms_1_3a_2_4_std_f_op);
                                                                testCase.TestResultObject.AddTest(_ms_1_3a_2_4_std_f_mod);
                                                            }
                                                            else
                                                            {
                                                                // Uses ComplianceSubtestEnum.NONE as the number, so
                                                                // this entry is not one of the four numbered
                                                                // sub-results.
                                                                QITestResult _2_5Ms_RP1_tp = new QITestResult("Unable to capture DMA data, verify setup and rerun", (int)ComplianceSubtestEnum.NONE);
                                                                _2_5Ms_RP1_tp.UpdateTestResult(TestResult.INCOMPLETE);
                                                                testCase.TestResultObject.AddTest(_2_5Ms_RP1_tp);
                                                                return testExecuted;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // No reply packet was found alongside RP/1, so there
                                                        // is no end point for the DMA window. The method
                                                        // adds an INCOMPLETE entry and returns.
                                                        QITestResult _2_5Ms_RP1_tp = new QITestResult("Measurement data not found, verify setup and rerun", (int)ComplianceSubtestEnum.NONE);
                                                        _2_5Ms_RP1_tp.UpdateTestResult(TestResult.INCOMPLETE);
                                                        testCase.TestResultObject.AddTest(_2_5Ms_RP1_tp);
                                                        return testExecuted;
                                                    }
                                                }
                                                else
                                                {
                                                    
                                                    // The signal must be read before
                                                    // UpdateEdgeCrossings, which uses m_Signal's high
                                                    // and low values and its buffer. The 45 is passed on
                                                    // as it stands.
                                                    qISignalLane.ReadSignal(outloaction, 45);
                                                    // Edge crossings are computed across the whole
                                                    // buffer, from 0 to its length, between the signal's
                                                    // high and low values. No eye data is then given to
                                                    // GetFrequencyModulationDepth in this mode.
                                                    qISignalLane.UpdateEdgeCrossings(qISignalLane.m_Signal.HighValue, qISignalLane.m_Signal.LowValue, 0, qISignalLane.m_Signal.DataChunkBuffer.Length);
                                                    qISignalLane.GetFrequencyModulationDepth(125, out avg, out stdOp, out stdmod, ModuleHelperTPR.scopeModeOfRun,null,null);
                                                    // Same limits and the same inclusive comparisons as
                                                    // the studio wireless path.
                                                    if (avg >= 249 && avg <= 282)
                                                        _difference_of_the_average_cycle_lengths_3a.UpdateTestResult(TestResult.PASS);
                                                    else
                                                        _difference_of_the_average_cycle_lengths_3a.UpdateTestResult(TestResult.FAIL);

                                                    _difference_of_the_average_cycle_lengths_3a.UpdateTestDesc("Difference of the average cycle lengths is :" + avg.ToString("#0.0#") + "ns, Limit: [249 ns ≤ 𝑇1 − 𝑇2 ≤ 282 ns]");
                                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Phase_jitter_80, qIMsg_RPrp_1 != null ? qIMsg_RPrp_1.dStopTime.ToString() : null, avg, Measurement_Unit.Second, Measurement_Unit_Prefix.n));
                                                    if (stdOp <= 20)
                                                        _ms_1_3a_2_4_std_f_op.UpdateTestResult(TestResult.PASS);
                                                    else
                                                        _ms_1_3a_2_4_std_f_op.UpdateTestResult(TestResult.FAIL);
                                                    _ms_1_3a_2_4_std_f_op.UpdateTestDesc("standard deviation of f_op is :" + stdOp.ToString("#0.0#") + "ns Limit :[<=20ns]");
                                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.SD_of_f_mod_81, qIMsg_RPrp_1 != null ? qIMsg_RPrp_1.dStopTime.ToString() : null, stdOp, Measurement_Unit.Second, Measurement_Unit_Prefix.n));
                                                    if (stdmod <= 20)
                                                        _ms_1_3a_2_4_std_f_mod.UpdateTestResult(TestResult.PASS);
                                                    else
                                                        _ms_1_3a_2_4_std_f_mod.UpdateTestResult(TestResult.FAIL);
                                                    _ms_1_3a_2_4_std_f_mod.UpdateTestDesc("standard deviation of f_mod is :" + stdmod.ToString("#0.0#") + "ns Limit :[<=20ns]");
                                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.SD_of_f_mod_81, qIMsg_RPrp_1 != null ? qIMsg_RPrp_1.dStopTime.ToString() : null, stdmod, Measurement_Unit.Second, Measurement_Unit_Prefix.n));

                                                    testCase.TestResultObject.AddTest(_difference_of_the_average_cycle_lengths_3a);
                                                    testCase.TestResultObject.AddTest(_ms_1_3a_2_4_std_f_op);
                                                    testCase.TestResultObject.AddTest(_ms_1_3a_2_4_std_f_mod);
                                                }
                                               
                                                
                                            }
                                            else
                                            {
                                                // Without an RP/1 packet there is no start time for
                                                // the measurement, so the test is INCOMPLETE and no
                                                // sub-results 1 to 3 are added.
                                                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                                                testCase.TestResultObject.UpdateTestDesc("Unable to find RP/1 data packet.");
                                            }
                                        }
                                        else
                                        {
                                            // An SRQ/fsk request without an RPrp reply is a FAIL
                                            // for the whole test, not INCOMPLETE.
                                            testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                            testCase.TestResultObject.UpdateTestDesc("BSUT does not support FSK parameter as requested in SRQ/fsk packet");
                                        }
                                    }
                                    else
                                    {
                                        testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                                        testCase.TestResultObject.UpdateTestDesc("Unable to find SRQ/fsk data packet");
                                    }
                                }
                                else
                                {
                                    testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                                    testCase.TestResultObject.UpdateTestDesc("Unable to find SRQ/rpr data packet");
                                }
                            }
                            else
                            {
                                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                                testCase.TestResultObject.UpdateTestDesc("Unable to enter Negotiation phase.");
                            }
                        }
                        else
                        {
                            // A missing capture file stops validation before any packet is
                            // checked, so none of the four sub-results is added.
                            if (testCase.TestResultObject.TestResult != TestResult.PASS)
                            {
                                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                                testCase.TestResultObject.UpdateTestDesc("Unable to find log files, please verify setup and check once.");
                            }
                        }
                    }
                    else
                    {
                        // Reached when no Phase_4 with the required SRQrp message exists.
                        testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                        testCase.TestResultObject.UpdateTestDesc("Unable to enter Calibration phase.");
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
               // Any exception is logged with the test ID and turns the result into INCOMPLETE
               // with a generic text. Sub-results added before the exception stay in place.
               FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + " -> ValidateTest()" + ex);
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Invalid Data received, Unable to calculate required measurements");
            }
            
            return testExecuted;
        }

        /// <summary>
        /// This test has no pre-execution step.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Returns false without performing a check.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return false;
        }

        /// <summary>
        /// Sub-tests are evaluated inline in ValidateTest; this override only returns false.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return false;
        }
    }
}
