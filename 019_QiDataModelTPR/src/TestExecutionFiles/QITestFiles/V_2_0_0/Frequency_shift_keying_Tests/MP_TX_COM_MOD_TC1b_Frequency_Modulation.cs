/*
 * Runs and then judges one compliance test of frequency-shift-keyed modulation depth.
 * ExecuteTestcase drives the tester through a low-coil power-transfer session, waits for the
 * SRQ/fsk exchange and records where the captured signal lives. ValidateTest later scores the run
 * from the stored messages and that signal. The two methods share the outloaction field and the
 * first entry of qIvalidationhelpers, so ExecuteTestcase must run first on the same instance.
 * ValidateTest walks the calibration and negotiation phases, checks the SRQ/fsk request and its
 * COM response, then measures a cycle-length difference and two standard deviations against fixed
 * nanosecond limits. Capture and analysis differ by scope mode: AUTO uses the datastream log, TEST
 * uses a manually copied waveform, and any other mode uses a connected scope that saves its own
 * trace.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using AppFrameWork;
using QiDataResultsModel;
using TelroTra;
using Newtonsoft.Json;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Frequency_shift_keying_Tests
{
    /// <summary>
    /// Implements the two TCExecutionAbstract overrides for this test; testCase, ObjComm and
    /// qIvalidationhelpers are not declared here and are inherited state used by both overrides.
    /// </summary>
    public class MP_TX_COM_MOD_TC1b_Frequency_Modulation : TCExecutionAbstract
    {
        /// <summary>
        /// Path of the captured signal, set by ExecuteTestcase in each capturing branch and read by
        /// ValidateTest. If ValidateTest runs without a prior capture the path stays empty,
        /// File.Exists returns false for it, and the test is logged as missing log files.
        /// </summary>
        private string outloaction = "";
        /// <summary>
        /// Short name for this test, used as the .wfm file name; paths are built by plain
        /// concatenation with DirSignalPath, so any directory separator has to come from that path.
        /// </summary>
        string shortTestID = EnumHelper.GetTestCaseShortNameFromEnum(ComplianceTestEnum.MP_TX_COM_MOD_TC1b_Frequency_Modulation);

        /// <summary>
        /// Drives the tester through the capture sequence in this order: coil selection, datastream
        /// start, packet trigger armed, test start, user waits, message wait, then trigger disarm
        /// and datastream stop. The TEST/AUTO branch and the scope branch repeat the same sequence,
        /// with the scope branch adding a single acquisition and an automatic save.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            // Nothing assigns this, so the method always returns false; the capture is handed on
            // through qIvalidationhelpers and outloaction instead.
            bool returnResult = false;

            // Unselected tests skip capture entirely, leaving outloaction and qIvalidationhelpers
            // untouched.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                

                // TEST and AUTO need no scope connection: AUTO later reads back the DMA-3 log and
                // TEST relies on the operator copying a waveform; every other mode falls to the
                // scope branch below.
                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.TEST || ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.AUTO)
                {
                    //######## Test Command Submission #########################################
                    // Set Coil

                    CoilType coilType = CoilType.Low;
                    // The coil is selected before the datastream starts, and the same coilType is
                    // passed to StartTestCase_V_1_3, to the second user interaction and to the
                    // validation helper, so changing it here changes all of them.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coilType);

                    // Start Monitoring Datastream
                    ObjComm.Start_Service(testCase.TestId);

                    //Enable Packet  for TX Peruser, SRQ/fsk; and NPS/pei & STA/done or STA/done-err, and RCP/ack & NOT RCP/ack-err or RCP/nak
                    //Trigger DMA - 3 Specific Packet - at Request of SRQ NPS & STA
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.SRQ_or_fsk, false, GeneralRequest.STP_dataTrigCondFromPTONowTillFirstSTA, SpecificRequest.MPP_and_PT_NPSTA_PTO_and_PerUserBeforeSRQ);

                    List<byte> additionalTCList = new List<byte>();
                    //Additional Testcase and Repetition Rate Selection
                    additionalTCList = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.MP_TX_COM_MOD_TC1_Frequency_Modulation);

                    //Select Abort message to Immediately Abort By Setting Last 2 Args with following values
                    additionalTCList.Add(3); // AbortHandshakeOnDetectionFail
                    additionalTCList.Add(8); // AbortMessageType

                    //Start-Test Case
                    ObjComm.StartTestCase_V_1_3(1, coilType, SectionID.Power_Transfer_Phase, true, true, additionalTCList, false, -1, true, 0, false, false, -1, QISpecVersion.V_2_0);


                    //##### User interactions        
                    // Wait for Fod nod Or Wait for SRQ 
                    ObjComm.Pol_UserInteractions(TestAction.Wait_For_PT_nod, CoilType.Empty);


                    // Wait for SRQ/fsk
                    ObjComm.Pol_UserInteractions(TestAction.Wait_For_PTU_msg,coilType,true,false);


                    //Wait for atleast two valid FSK cycles - wait for frequency sweep
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount,AddStatusMsgs());
                    // The messages gathered so far are wrapped in a helper tagged with subcase 1b;
                    // ValidateTest reads only entry 0 of this list, so it validates whichever
                    // helper was added first.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MP_TX_COM_MOD_TC1_SUBCASE1b, coilType));
                    // In AUTO the signal path points at the DMA-3 log named by AppController;
                    // ValidateTest only checks that this file exists and then pulls the FSK data
                    // from the datastream service.
                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.AUTO)
                    {
                        outloaction = FWAppObj.FWHost.DirSignalPath + AppController.DMA3Filename + "_DMA3.log";
                    }
                    else
                    {
                        //save image to wfm file
                        FWAppObj.FWHost.ShowMessage("Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                        //save signal
                        outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";

                    }
                    //Disable Packet  for TX Peruser, SRQ/fsk; and NPS/pei & STA/done or STA/done-err, and RCP/ack & NOT RCP/ack-err or RCP/nak
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.NONE, false, GeneralRequest.STP_dataTrigCondFromPTONowTillFirstSTA, SpecificRequest.MPP_and_PT_NPSTA_PTO_and_PerUserBeforeSRQ);
                    // Stop Monitoring Datastream
                    ObjComm.Stop_Service(testCase.TestId);
                }
                else
                {
                    // Outside TEST and AUTO a scope connection is required; without it nothing is
                    // captured, outloaction is not set and no helper is added for this run.
                    if (ScopeControl.ScopeConnectionStatus)
                    {
                        //######## Test Command Submission #########################################
                        // Set Coil
                        CoilType coilType = CoilType.Low;
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coilType);

                        // Start Monitoring Datastream
                        ObjComm.Start_Service(testCase.TestId);

                        // The single acquisition is started and waited on before the packet
                        // trigger is enabled and before the test starts, so it is armed ahead of
                        // the triggering traffic.
                        ObjComm.ScopeObj.RunSingle();
                        ObjComm.ScopeObj.Wait();
                        //start reading psicoscope

                        //Enable Packet  for TX Peruser, SRQ/fsk; and NPS/pei & STA/done or STA/done-err, and RCP/ack & NOT RCP/ack-err or RCP/nak
                        //Trigger DMA - 3 Specific Packet - at Request of SRQ NPS & STA
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.SRQ_or_fsk, false, GeneralRequest.STP_dataTrigCondFromPTONowTillFirstSTA, SpecificRequest.MPP_and_PT_NPSTA_PTO_and_PerUserBeforeSRQ);

                        List<byte> additionalTCList = new List<byte>();
                        //Additional Testcase and Repetition Rate Selection
                        additionalTCList = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.MP_TX_COM_MOD_TC1_Frequency_Modulation);
                        //Select Abort message to Immediately Abort By Setting Last 2 Args with following values
                        additionalTCList.Add(3); // AbortHandshakeOnDetectionFail
                        additionalTCList.Add(8); // AbortMessageType

                        //Start-Test Case
                        ObjComm.StartTestCase_V_1_3(1, coilType, SectionID.Power_Transfer_Phase, true, true, additionalTCList, false, -1, true, 0, false, false, -1, QISpecVersion.V_2_0);


                        //##### User interactions        
                        // Wait for Fod nod Or Wait for SRQ 
                        ObjComm.Pol_UserInteractions(TestAction.Wait_For_PT_nod, CoilType.Empty);


                        // Wait for SRQ/fsk
                        ObjComm.Pol_UserInteractions(TestAction.Wait_For_PTU_msg, coilType,true,false);


                        //Wait for atleast two valid FSK cycles - wait for frequency sweep
                        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // Same helper as in the TEST/AUTO branch, created before the operator is
                        // asked to confirm the scope capture.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MP_TX_COM_MOD_TC1_SUBCASE1b, coilType));
                        // Blocks on the operator, who must re-place the coil if the scope has not
                        // acquired yet, before the trace is saved.
                        FWAppObj.FWHost.ShowMessage("Verify scope acquired signal or not, if not yet acquired, remove and place the coil again.\n once captured click OK", null);
                        // SaveSignal reports success and yields the saved path through its out
                        // argument; on failure the operator copies the .wfm by hand and the path
                        // is rebuilt from DirSignalPath and shortTestID, matching the TEST mode
                        // naming.
                        if (!ObjComm.ScopeObj.SaveSignal("1", shortTestID,out outloaction))
                        {
                            //save image to wfm file
                            FWAppObj.FWHost.ShowMessage("Unable to Copy scope waveform automatically,\n Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID+".wfm \n once copied click Ok", null);

                            //save signal
                            outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";

                        }
                        // Waits on the scope again after saving, keeping the trigger disarm and
                        // the datastream stop as the last steps, as in the other branch.
                        ObjComm.ScopeObj.Wait(); 
                        //######## Test Command Submission #########################################
                        //Disable Packet  for TX Peruser, SRQ/fsk; and NPS/pei & STA/done or STA/done-err, and RCP/ack & NOT RCP/ack-err or RCP/nak
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.NONE, false, GeneralRequest.STP_dataTrigCondFromPTONowTillFirstSTA, SpecificRequest.MPP_and_PT_NPSTA_PTO_and_PerUserBeforeSRQ);
                        // Stop Monitoring Datastream
                        ObjComm.Stop_Service(testCase.TestId);
                    }
                    else
                    {
                        // With no scope, nothing is captured and the method still returns false.
                        FWAppObj.FWHost.ShowMessage("Unable to Connect Tek Scope, Please verify Setup and make sure to install tekvisa software in testing PC and in Scope turn ON TekVisa LAN Server control then Try again.", null);
                    }

                }

            }



            return returnResult;

        }

        /// <summary>
        /// Scores the run from the stored messages and signal. A skipped test becomes NotSelected,
        /// an already passing one is left as is, and otherwise each missing prerequisite
        /// (calibration phase, signal file, negotiation phase, SRQ packets, FSK support, RP/1
        /// packet) ends the chain with a Log or FAIL description instead of measurements. Like
        /// ExecuteTestcase, it always returns false.
        /// </summary>
        public override bool ValidateTest()
        {
            bool returnResult = false;
            try
            {
                // SKIPPED is rewritten as NotSelected and the method returns at once, so no
                // sub-results are added.
                if (testCase.TestResultObject.TestResult == TestResult.SKIPPED)
                {
                    testCase.TestResultObject.TestResult = TestResult.NotSelected;
                    return false;
                }
                // A result already at PASS is not re-evaluated; the method falls through to return
                // false without touching it.
                if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {

                    // The four sub-results are created up front with numbers 1 to 4; the SRQ/fsk
                    // check is added once the SRQ packets are found, while the three measurement
                    // results are added only when a measurement is actually computed.
                    QITestResult tcResult = new QITestResult(string.Format("{0} : Difference of the average cycle lengths", testCase.TestDetailsfromSpecVersion._testID), 1);
                    QITestResult tcsubResult = new QITestResult(string.Format("{0} : standard deviation of f_op", testCase.TestDetailsfromSpecVersion._testID), 2);
                    QITestResult tcsubResult1 = new QITestResult(string.Format("{0} : standard deviation of f_mod", testCase.TestDetailsfromSpecVersion._testID), 3);
                    QITestResult tcSubResultSRQfsk = new QITestResult(string.Format("{0} : Validate SRQ/fsk data packet fields", testCase.TestDetailsfromSpecVersion._testID), 4);
                    // Set only when the device answered the SRQ/fsk packet with COM_fsk; it gates
                    // every signal measurement below.
                    bool isresponseValid = false;
                    // Validate SRQ/fsk  Data Packet fields
                    QIPhaseControl qIPhaseControlCal = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Calibration_Phase, MsgType.SRQ_or_fsk, -1, MsgDecodedEnum.mpp_Data);
                    // Looks up, in the first helper's phases, the calibration phase carrying an
                    // SRQ/fsk mpp_Data message; its index anchors the search for the preceding
                    // negotiation phase.
                    if (qIPhaseControlCal is not null)
                    {
                        //load the file into read the Data
                        if (File.Exists(outloaction))
                        {
                            FSKEyeData fSKEyeData = new FSKEyeData();
                            // Finds the negotiation phase before the calibration phase index,
                            // where the SRQ packets and their COM response are searched for.
                            QIPhaseControl QIPhaseControlPrevNeg = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase, qIPhaseControlCal.index);
                            if (QIPhaseControlPrevNeg is not null)
                            {
                                // Both lookups search the negotiation messages for SRQ_or_rpr
                                // SRQ_Data entries, with 2 and then 3 as the last argument; this
                                // first one only has to exist.
                                QIMsg qIMsgTmp = ObjComm.objhelper.GetExpectedQIMessage(QIPhaseControlPrevNeg.qIMsgs, MsgType.SRQ_or_rpr, MsgDecodedEnum.SRQ_Data, 2);
                                if (qIMsgTmp is not null)
                                {
                                    // This is the packet whose fields are verified as SRQ/fsk and
                                    // whose COM response is examined; if it is missing the test is
                                    // logged as unable to find the SRQ/fsk data packet.
                                    QIMsg qIMsg = ObjComm.objhelper.GetExpectedQIMessage(QIPhaseControlPrevNeg.qIMsgs, MsgType.SRQ_or_rpr, MsgDecodedEnum.SRQ_Data, 3);
                                    if (qIMsg is not null)
                                    {

                                        #region Verify Slected messages and decoding

                                        #region SRQ/fsk msg Verification

                                        //SRQ/fsk msg
                                        //Power Profile - pchoice	3	
                                        //communication Modulation - cmchoice	0	fsk
                                        //Primary Cell Requirments - pcrchoice	1	
                                        //Time - time	0	
                                        //Additional Requests - addreq	0	
                                        ObjComm.objhelper.VerifySpecificRequest_V2_0(tcSubResultSRQfsk, qIMsg, 3);

                                        #endregion SRQ/fsk msg Verification

                                        #region DMA-3 data Generation and CV+ responce
                                        // COM/rej fsk, fsk_na or fsk_na, data_eop
                                        //Got the SRQ/fsk msg , so check for response, device should send COM/rej fsk or fsk_na or fsk_na, data_eop etc at the end we should get DMA-3 data request
                                        QIMsg? qImsgresponce = ObjComm.objhelper.GetQImessageResponse(QIPhaseControlPrevNeg.qIMsgs, qIMsg, MsgDecodedEnum.COM);
                                        // A response counts only if its type is COM_fsk; any other
                                        // COM type, or none at all, fails the SRQ/fsk sub-result
                                        // and skips the measurements, which then records the
                                        // FSK-not-supported failure on the whole test.
                                        if (qImsgresponce != null)
                                        {
                                            // Either way the description names the received type
                                            // and its start time formatted by
                                            // StaticHelpers.FormatTime.
                                            if (qImsgresponce.msgType == MsgType.COM_fsk)
                                            {
                                                //fsk supported, records signal otherwise, dont record signal
                                                isresponseValid = true;
                                                tcSubResultSRQfsk.UpdateTestResult(TestResult.PASS);
                                            }
                                            else
                                            {
                                                isresponseValid = false;
                                                tcSubResultSRQfsk.UpdateTestResult(TestResult.FAIL);
                                            }
                                            tcSubResultSRQfsk.UpdateTestDesc(string.Format("Received {0} response for SRQ/fsk packet at {1}", qImsgresponce.msgType, StaticHelpers.FormatTime(qImsgresponce.dStartTime)));

                                        }
                                        else
                                        {

                                            isresponseValid = false;
                                            tcSubResultSRQfsk.UpdateTestResult(TestResult.FAIL);
                                            tcSubResultSRQfsk.UpdateTestDesc("No response was generated for SRQ/fsk data packet, verify the setup and rerun");
                                        }

                                        // Added on every path that reaches the response check,
                                        // pass or fail, before any measurement result.
                                        testCase.TestResultObject.AddTest(tcSubResultSRQfsk);
                                        #endregion DMA-3 data Generation and CV+ responce

                                        #region Wait for DMA-1 data packet to get Emareged ,Read all other parameters from scope
                                        // Continue with test case
                                        if (isresponseValid)
                                        {
                                        //Rpp and Frpp - Calibration phase - RP/1
                                        QIMsg qIMsgRPP = ObjComm.objhelper.GetExpectedQIMessage(qIPhaseControlCal.qIMsgs, MsgType.SRQ_or_fsk, MsgDecodedEnum.mpp_Data, 1);
                                        //verify the DMA-3 package responce
                                        //RP/1
                                        QIMsg QImsgRP1 = null, QImsgRP1resp = null;
                                        // Returns the response to the calibration RP/1 packet and
                                        // yields the packet itself through the out argument; the
                                        // packet's stop time and the response's start time bound
                                        // the FSK data window used in AUTO mode.
                                        QImsgRP1resp = ObjComm.objhelper.GetReceivedPowerPacket1_WithResponse(qIPhaseControlCal.qIMsgs, out QImsgRP1);
                                        if (QImsgRP1 is not null)
                                           {
                                                // Logs the RP/1 stop time that opens the FSK data
                                                // window.
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ENABLED, string.Format(" STart time Considered for DMA3 data is {0}", QImsgRP1.dStopTime));
                                                QISignalLane qISignalLaneRPP = new QISignalLane(); //Testcase Signal Lane
                                                List<FSKEyeData> fSKEyeData1 = new List<FSKEyeData>();
                                                // All three values start at zero and are overwritten
                                                // by the out arguments of
                                                // GetFrequencyModulationDepth.
                                                double meandiffofavgcycles = 0, frequencyOP = 0, meanRMSn27 = 0;
                                                // AUTO rebuilds the FSK eye data from the datastream
                                                // log; every other mode reads the waveform file at
                                                // outloaction.
                                                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.AUTO)
                                                {

                                                    // Without an RP/1 response the data window has no
                                                    // end, so the else below logs that measurement data
                                                    // was not found and returns.
                                                    if (QImsgRP1resp is not null)
                                                    {
                                                        //check the error 
                                                        if (!ObjComm.objhelper.CheckForErrorResponse(QImsgRP1resp, testCase))
                                                        {
                                                            # region read from the log file
                                                            // When CheckForErrorResponse flags the RP/1 response
                                                            // this block is skipped, and none of the three
                                                            // measurement results are added.
                                                            DataStreamService TxTCService = DataStreamService.getDatastreamerServiceObj();
                                                            // Formats the FSK data captured between the RP/1
                                                            // stop time and the response's start time;
                                                            // fSKEyeData is replaced by the out argument.
                                                            TxTCService.FormatFSKEyeData(QImsgRP1.dStopTime, QImsgRP1resp.dStartTime, out fSKEyeData);
                                                            // Measurement needs at least one time period; a null
                                                            // or empty result logs that DMA data could not be
                                                            // captured and returns early.
                                                            if (fSKEyeData is not null && fSKEyeData.Timeperiods.Count > 0)
                                                            {
                                                                // In AUTO the eye data supplies the periods, while
                                                                // the file branch passes null and relies on the edge
                                                                // crossings computed from the signal; -15 and the
                                                                // scope mode are passed the same way in both.
                                                                qISignalLaneRPP.GetFrequencyModulationDepth(-15, out meandiffofavgcycles, out frequencyOP, out meanRMSn27, ModuleHelperTPR.scopeModeOfRun, fSKEyeData);
                                                                // The raw difference is negated before judging, so
                                                                // the limit applies to T1 − T2 as printed. Example:
                                                                // a raw 45.0 becomes -45.0, inside [-63.25, -30.25],
                                                                // so PASS; a raw 20.0 becomes -20.0, above -30.25,
                                                                // so FAIL.
                                                                meandiffofavgcycles = -(meandiffofavgcycles);
                                                                // Both bounds are inclusive, so -63.25 and -30.25
                                                                // themselves pass.
                                                                if (meandiffofavgcycles >= -63.25 && meandiffofavgcycles <= -30.25)
                                                                {
                                                                    tcResult.UpdateTestResult(TestResult.PASS);

                                                                }
                                                                else
                                                                {
                                                                    tcResult.UpdateTestResult(TestResult.FAIL);
                                                                }
                                                                // The format #0.0# keeps one or two decimals, so
                                                                // -45.0 prints as -45.0 and -45.126 as -45.13.
                                                                tcResult.UpdateTestDesc(String.Concat("Difference of the average cycle lengths is :", meandiffofavgcycles.ToString("#0.0#"), "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]"));
                                                                // Recorded with unit Second and prefix n, so the
                                                                // stored value is in nanoseconds, stamped with the
                                                                // RP/1 stop time.
                                                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Frequency_Modulation_Depth, QImsgRP1 is not null ? QImsgRP1.dStopTime.ToString() : null, meandiffofavgcycles, Measurement_Unit.Second, Measurement_Unit_Prefix.n));

                                                                // The f_op deviation passes at 8 ns or less: 8.0
                                                                // passes, 8.01 fails.
                                                                if (frequencyOP <= 8)
                                                                {
                                                                    tcsubResult.UpdateTestResult(TestResult.PASS);

                                                                }
                                                                else
                                                                {
                                                                    tcsubResult.UpdateTestResult(TestResult.FAIL);
                                                                }
                                                                tcsubResult.UpdateTestDesc(String.Concat("standard deviation of f_op is :", frequencyOP.ToString("#0.0#"), "ns Limit :[<=8ns]"));
                                                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Std_Dev_of_ft_tu_Fop, QImsgRP1 is not null ? QImsgRP1.dStopTime.ToString() : null, frequencyOP, Measurement_Unit.Second, Measurement_Unit_Prefix.n));

                                                                // Same inclusive 8 ns bound, applied to the f_mod
                                                                // deviation.
                                                                if (meanRMSn27 <= 8)
                                                                {
                                                                    tcsubResult1.UpdateTestResult(TestResult.PASS);

                                                                }
                                                                else
                                                                {
                                                                    tcsubResult1.UpdateTestResult(TestResult.FAIL);
                                                                }
                                                                tcsubResult1.UpdateTestDesc(String.Concat("standard deviation of f_mod is :", meanRMSn27.ToString("#0.0#"), "ns Limit :[<=8ns]"));
                                                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Std_Dev_of_ft_tu_Fop,  QImsgRP1 is not null ? QImsgRP1.dStopTime.ToString() : null, meanRMSn27, Measurement_Unit.Second, Measurement_Unit_Prefix.n));

                                                                // The three measurement results are attached only
                                                                // here, after all three are judged, so an early
                                                                // return above leaves none of them in the report.
                                                                testCase.TestResultObject.AddTest(tcResult);
                                                                testCase.TestResultObject.AddTest(tcsubResult);
                                                                testCase.TestResultObject.AddTest(tcsubResult1);

                                                                #endregion
                                                            }
                                                            else
                                                            {
                                                                // Reported as Log rather than FAIL, and the method
                                                                // returns before any measurement result is added.
                                                                QITestResult tctestInvalid = new QITestResult("Unable to capture DMA data, verify setup and rerun");
                                                                tctestInvalid.UpdateTestResult(TestResult.Log);
                                                                testCase.TestResultObject.AddTest(tctestInvalid);
                                                                return returnResult;
                                                            }
                                                        }
                                                    }
                                                        else
                                                        {
                                                            // This else belongs to the RP/1 response null check,
                                                            // not to the error check inside it.
                                                            QITestResult tctestNodata = new QITestResult("Measurement data not found, verify setup and rerun");
                                                            tctestNodata.UpdateTestResult(TestResult.Log);
                                                            testCase.TestResultObject.AddTest(tctestNodata);
                                                            return returnResult;
                                                        }

                                                        }
                                                        else
                                                        {
                                                            // Reads the waveform file with 45 as the second
                                                            // argument, then finds edge crossings between the
                                                            // signal's high and low values over the whole
                                                            // buffer, from index 0 to its length, before the
                                                            // measurement call with null eye data.
                                                            qISignalLaneRPP.ReadSignal(outloaction, 45);
                                                            qISignalLaneRPP.UpdateEdgeCrossings(qISignalLaneRPP.m_Signal.HighValue, qISignalLaneRPP.m_Signal.LowValue, 0, qISignalLaneRPP.m_Signal.DataChunkBuffer.Length);
                                                            qISignalLaneRPP.GetFrequencyModulationDepth(-15, out meandiffofavgcycles, out frequencyOP, out meanRMSn27, ModuleHelperTPR.scopeModeOfRun, null);
                                                            // The same limits and records as in AUTO mode apply to
                                                            // the values read from the waveform.
                                                            meandiffofavgcycles = -(meandiffofavgcycles);
                                                            if (meandiffofavgcycles >= -63.25 && meandiffofavgcycles <= -30.25)
                                                            {
                                                                tcResult.UpdateTestResult(TestResult.PASS);
                                                            }
                                                            else
                                                            {
                                                                tcResult.UpdateTestResult(TestResult.FAIL);
                                                            }
                                                            tcResult.UpdateTestDesc(String.Concat("Difference of the average cycle lengths is :", meandiffofavgcycles.ToString("#0.0#"), "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]"));
                                                            // Here the RP/1 stop time is used directly, as the
                                                            // enclosing check already ensures the packet is not
                                                            // null.
                                                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Frequency_Modulation_Depth, QImsgRP1.dStopTime.ToString(), meandiffofavgcycles, Measurement_Unit.Second, Measurement_Unit_Prefix.n));

                                                            if (frequencyOP <= 8)
                                                            {
                                                                tcsubResult.UpdateTestResult(TestResult.PASS);
                                                            }
                                                            else
                                                            {
                                                                tcsubResult.UpdateTestResult(TestResult.FAIL);
                                                            }
                                                            tcsubResult.UpdateTestDesc(String.Concat("standard deviation of f_op is :", frequencyOP.ToString("#0.0#"), "ns Limit :[<=8ns]"));
                                                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Std_Dev_of_ft_tu_Fop, QImsgRP1.dStopTime.ToString(), frequencyOP, Measurement_Unit.Second, Measurement_Unit_Prefix.n));

                                                            if (meanRMSn27 <= 8)
                                                            {
                                                                tcsubResult1.UpdateTestResult(TestResult.PASS);
                                                            }
                                                            else
                                                            {
                                                                tcsubResult1.UpdateTestResult(TestResult.FAIL);
                                                            }
                                                            tcsubResult1.UpdateTestDesc(String.Concat("standard deviation of f_mod is :", meanRMSn27.ToString("#0.0#"), "ns Limit :[<=8ns]"));
                                                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Std_Dev_of_ft_tu_Fop, QImsgRP1.dStopTime.ToString(), meanRMSn27, Measurement_Unit.Second, Measurement_Unit_Prefix.n));

                                                            testCase.TestResultObject.AddTest(tcResult);
                                                            testCase.TestResultObject.AddTest(tcsubResult);
                                                            testCase.TestResultObject.AddTest(tcsubResult1);


                                                        }


                                                    }
                                                    else
                                                    {
                                                        // Pairs with the RP/1 packet check: the whole test
                                                        // is marked Log and none of the measurement results
                                                        // are added.
                                                        testCase.TestResultObject.UpdateTestResult(TestResult.Log);
                                                        testCase.TestResultObject.UpdateTestDesc("Unable to find RP/1 data packet.");
                                                    }

                                                }
                                                else
                                                {
                                                    // Reached when the SRQ/fsk response was missing or
                                                    // not COM_fsk; the whole test fails while the
                                                    // SRQ/fsk sub-result already added carries the
                                                    // detail.
                                                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                                    testCase.TestResultObject.UpdateTestDesc("BSUT does not support FSK parameter as requested in SRQ/fsk packet");
                                                }
                                                #endregion


                                            }
                                            else
                                            {

                                                // Reached when the SRQ_Data lookup with 3 finds
                                                // nothing, even though the one with 2 did.
                                                testCase.TestResultObject.UpdateTestResult(TestResult.Log);
                                                testCase.TestResultObject.UpdateTestDesc("Unable to find SRQ/fsk data packet");

                                            }
                                        #endregion
                                    }
                                    else
                                    {
                                        // Reached when the lookup with 2 finds nothing, so the
                                        // lookup with 3 is never attempted.
                                        testCase.TestResultObject.UpdateTestResult(TestResult.Log);
                                        testCase.TestResultObject.UpdateTestDesc("Unable to find SRQ/rpr data packet");
                                    }
                                }
                                else
                                {
                                    // No negotiation phase was found before the calibration phase.
                                    testCase.TestResultObject.UpdateTestResult(TestResult.Log);
                                    testCase.TestResultObject.UpdateTestDesc("Unable to enter Negotiation phase.");
                                }

                            }
                            else
                            {
                                // Reached when outloaction names no existing file, including when
                                // it is still empty because no capture ran.
                                if (testCase.TestResultObject.TestResult != TestResult.PASS)
                                {
                                    testCase.TestResultObject.UpdateTestResult(TestResult.Log);
                                    testCase.TestResultObject.UpdateTestDesc("Unable to find log files, please verify setup and check once");
                                }
                            }

                        }
                        else
                        {
                            // No calibration phase with an SRQ/fsk mpp_Data message exists in the
                            // first helper's phases.
                            testCase.TestResultObject.UpdateTestResult(TestResult.Log);
                            testCase.TestResultObject.UpdateTestDesc("Unable to enter Calibration phase.");
                        }

                }

            }
            catch (Exception e)
            {
                // Any exception in the lookups or measurements is written to the debug log with
                // the test id and turns the test into Log with a generic description; sub-results
                // already added stay in the report.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ENABLED, testCase.TestId + " -> ValidateTest()" + e);
                testCase.TestResultObject.UpdateTestResult(TestResult.Log);
                testCase.TestResultObject.UpdateTestDesc("Invalid Data received, Unable to calculate required measurements");
            }
            return returnResult;
        }

        /// <summary>
        /// Builds the progress condition handed to waitforvalidMsgs: one expected element, a
        /// Configuration message decoded as COM, with texts for when it has and has not been seen.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgs = new List<StatusMessageElement>();

            StatusMessageElement msg = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.COM);
            msg.strReceivedExpData = "Tester Sent Configuration Message";
            msg.strNotreceivedExpData = "Tester yet to Send Configuration Message, please adjust the coil !";
            msgs.Add(msg);


            StatusMessage statusMessage = new StatusMessage(msgs,1);

            return statusMessage;
        }
    }
}
