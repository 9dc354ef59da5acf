/*
 * Runs and then grades one frequency-shift-keying compliance case in two stages. ExecuteTestcase
 * drives the tester through a coil B session started with extra bytes built from SRQfskTPR, waits
 * for the configuration message described by AddStatusMsgs, appends the collected messages to
 * qIvalidationhelpers and stores in outloaction where the waveform or log of the run can be found.
 * ValidateTest then reads that shared state: it walks from the calibration phase back to
 * negotiation, checks the SRQ/fsk request and its answer, and only after an ACK measures frequency
 * modulation, either from the data stream or from the capture file. Each missing step records an
 * explaining result and stops the later checks.
 */
using AppFrameWork;
using TelroTra;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MsgDecodedEnum = AppFrameWork.MsgDecodedEnum;
using MsgType = AppFrameWork.MsgType;
using QiDataResultsModel;
using LordeLix;
using System.IO;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Frequency_shift_keying_Tests
{
    /// <summary>
    /// Test case whose two overrides must run in order: ExecuteTestcase fills qIvalidationhelpers
    /// and outloaction, and ValidateTest reads qIvalidationhelpers[0] and the file at outloaction.
    /// Validating without a prior execution has nothing to read and ends in an Error result,
    /// through the checks or through the catch block.
    /// </summary>
    public class MP_TX_COM_MOD_TC3_frequency_modulation : TCExecutionAbstract
    {
        /// <summary>
        /// Path of the capture that ValidateTest checks for. ExecuteTestcase sets it to the file
        /// SaveSignal wrote, to the manual-copy path DirSignalPath + shortTestID + ".wfm", or to
        /// the DMA3 log path in ScopeModeOfRun. Until one of those assignments runs, no capture
        /// file is named for validation.
        /// </summary>
        string outloaction = "";
        /// <summary>
        /// Short name of MP_TX_COM_MOD_TC3. It is passed to SaveSignal and used as the base of the
        /// .wfm file name the user is asked to copy, so both capture routes point at the same name.
        /// </summary>
        string shortTestID = EnumHelper.GetTestCaseShortNameFromEnum(ComplianceTestEnum.MP_TX_COM_MOD_TC3);
        /// <summary>
        /// Performs the capture only when the case is selected. The state it leaves for
        /// ValidateTest is the appended message set and the capture path. The returned local result
        /// is never changed from false.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool result = false;
            // An unselected case skips all tester and scope work, so nothing is appended to
            // qIvalidationhelpers and outloaction keeps its earlier value.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Any mode other than RemoteMode and ScopeModeOfRun needs a live scope connection
                // here. Those two modes go to the else branch, which runs the same tester sequence
                // without arming or reading the scope.
                if (ModuleHelperTPR.scopeModeOfRun != ModeOfRunningScope.RemoteMode && ModuleHelperTPR.scopeModeOfRun != ModeOfRunningScope.ScopeModeOfRun)
                {
                    // Without a scope connection only a message is shown. No service is started
                    // and no message set is added, so ValidateTest later finds no data for this
                    // run.
                    if (ScopeControl.ScopeConnectionStatus == true)
                    {
                        // Coil B is selected before the service starts, and the same coil is
                        // passed to the test start, the end action and the validation helper
                        // below.
                        CoilType coilType2 = CoilType.CoilType_B;
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coilType2, true, true);
                        ObjComm.Start_Service(testCase.TestId, null, false, 223);
                        // The single acquisition is armed, and Wait is called, before the packet
                        // trigger is configured on SAP messages. This keeps the scope set up
                        // before the tester begins sending.
                        ObjComm.ScopeObj.RunSingle();
                        ObjComm.ScopeObj.Wait();
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.SAP, false, GeneralRequest.None, SpecificRequest.None, 0, 0);
                        // The list from EnumDecodeV_1_3 replaces the empty one created here. The
                        // bytes 3 and 7 are then appended after the decoded SRQfskTPR bytes, so
                        // their position depends on the decoded length.
                        List<byte> lstAdditionalset_VA = new List<byte>();
                        lstAdditionalset_VA = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SRQfskTPR, -1);
                        lstAdditionalset_VA.Add(3);
                        lstAdditionalset_VA.Add(7);
                        // Starts the test for spec version 2.0.0 in section 03 on coil B with the
                        // extra bytes. The start and end user interactions that follow bracket the
                        // session whose messages are collected next.
                        ObjComm.StartTestCase_V_1_3(1, coilType2, SectionID.SectionID_03, true, true, lstAdditionalset_VA, false, -1, true, 0, false, false, -1, QISpecVersion.Ver_2_0_0);
                        ObjComm.Pol_UserInteractions(TestAction.StartTest, CoilType.CoilType_A, true, true);
                        ObjComm.Pol_UserInteractions(TestAction.EndTest, coilType2, true);

                        //wait for valid msgs
                        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // The messages gathered after waitforvalidMsgs are stored as SUBTEST1 for
                        // coil B. The wait uses the status from AddStatusMsgs and the timing value
                        // _5_MinutesDelay. ValidateTest reads only element 0, so this must be the
                        // first entry added for the case.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.SUBTEST1, coilType2));

                        // Blocks until the user confirms that the scope caught the signal, so
                        // SaveSignal is attempted only after the acquisition is judged complete.
                        FWAppObj.FWHost.ShowMessage("Verify scope acquired signal or not, if not yet acquired, remove and place the coil again.\n once captured click OK");

                        //Scope capture
                        if (!ObjComm.ScopeObj.SaveSignal("1", shortTestID, out outloaction))
                        {
                            // When SaveSignal reports failure, the user copies the waveform by
                            // hand and the path is rebuilt to where that copy should be. No
                            // separator is inserted: with DirSignalPath "C:\Sig\" and short name
                            // "TC3" the result is "C:\Sig\TC3.wfm", but without the trailing
                            // backslash it becomes "C:\SigTC3.wfm".
                            FWAppObj.FWHost.ShowMessage("Unable to Copy scope waveform automatically,\n Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok");
                            outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                        }
                        // The teardown waits on the scope again, then resets the packet trigger
                        // with message type 0 and stops the service. The else branch repeats the
                        // trigger reset and the stop without the scope wait.
                        ObjComm.ScopeObj.Wait();
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, 0, false, GeneralRequest.None, SpecificRequest.None, 0, 0);
                        ObjComm.Stop_Service(testCase.TestId, null, false);
                    }
                    else
                    {
                        // Only an instruction is shown here. The run is not retried, so the user
                        // has to execute the case again after fixing the connection.
                        FWAppObj.FWHost.ShowMessage("Unable to Connect Tek Scope, Please verify Setup and make sure to install tekvisa software in testing PC and in Scope turn ON TekVisa LAN Server control then Try again.");
                    }
                }
                else
                {
                    // Remote and ScopeModeOfRun path. It uses the same coil, service, test start
                    // and user interaction sequence as the connected-scope branch but skips
                    // RunSingle, Wait and SaveSignal. Any change to that sequence has to be made
                    // in both branches.
                    CoilType coilType2 = CoilType.CoilType_B;
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coilType2, true, true);
                    ObjComm.Start_Service(testCase.TestId, null, false, 223);
                    // With no scope to arm, the SAP packet trigger is set straight after the
                    // service starts.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.SAP, false, GeneralRequest.None, SpecificRequest.None, 0, 0);
                    List<byte> lstAdditionalset_VA = new List<byte>();
                    lstAdditionalset_VA = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SRQfskTPR, -1);
                    lstAdditionalset_VA.Add(3);
                    lstAdditionalset_VA.Add(7);
                    ObjComm.StartTestCase_V_1_3(1, coilType2, SectionID.SectionID_03, true, true, lstAdditionalset_VA, false, -1, true, 0, false, false, -1, QISpecVersion.Ver_2_0_0);
                    ObjComm.Pol_UserInteractions(TestAction.StartTest, CoilType.CoilType_A, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.EndTest, coilType2, true);

                    //wait for valid msgs
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // As in the other branch, this entry must be element 0 for ValidateTest, and
                    // it is added only after the wait for valid messages returns.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.SUBTEST1, coilType2));

                    //Scope capture
                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.ScopeModeOfRun)
                        outloaction = FWAppObj.FWHost.DirSignalPath + AppController.DMA3Filename + "_DMA3.log";
                    else
                    {
                        // In RemoteMode the waveform is never fetched automatically, so the user
                        // always copies it and outloaction points at the expected copy. In
                        // ScopeModeOfRun the preceding assignment uses the DMA3 log named from
                        // AppController.DMA3Filename instead, and no dialog is shown.
                        FWAppObj.FWHost.ShowMessage("Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok", "", "", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                        outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                    }
                    // Resets the packet trigger with message type 0 and stops the service,
                    // matching the teardown of the connected-scope branch.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, 0, false, GeneralRequest.None, SpecificRequest.None, 0, 0);
                    ObjComm.Stop_Service(testCase.TestId, null, false);
                }
            }
            // Returns false on both paths. The measured data reach validation only through the
            // shared fields.
            return result;
        }

        /// <summary>
        /// Grades the run from the message set in qIvalidationhelpers[0] and the file at
        /// outloaction. Each stage must succeed before the next one is checked: calibration phase,
        /// previous negotiation phase, SRQ/rpr, SRQ/fsk and its response, RP/1, then the
        /// measurements. Every path returns false; the outcome lives in testCase.TestResultObject
        /// and its sub-results.
        /// </summary>
        public override bool ValidateTest()
        {
            bool result = false;
            try
            {
                // A SKIPPED case is marked Aborted and returns at once without reading any data.
                if (testCase.TestResultObject.TestResult != TestResult.SKIPPED)
                {
                    // A result that is already PASS is left as it is, and no sub-results are
                    // added.
                    if (testCase.TestResultObject.TestResult != TestResult.PASS)
                    {

                        // The four sub-results are numbered 1 to 4. SRQDataPkt is added once the
                        // SRQ/fsk packet is found, and the other three only when the measurements
                        // are computed.
                        QITestResult reqCyclelen_Diff = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Difference of the average cycle lengths", 1);
                        QITestResult statdev_op = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : standard deviation of f_op", 2);
                        QITestResult statdev_ctrl = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : standard deviation of f_mod", 3);
                        QITestResult SRQDataPkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate SRQ/fsk data packet fields", 4);
                        // Becomes true only when the reply to SRQ/fsk is an ACK. It alone decides
                        // whether measurement continues.
                        bool bSRQ_TPR = false;
                        //get calibration phase                        
                        QIPhaseControl Calibrationphase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Calibration_Phase, MsgType.SAP, -1, MsgDecodedEnum.SysParamReq1);
                        // The calibration phase is the one holding a SAP SysParamReq1 message.
                        // Without it, nothing further is checked and the case gets Error.
                        if (Calibrationphase != null)
                        {
                            // The capture file must exist even in ScopeModeOfRun, where the
                            // measurements come from the data stream and not from this file.
                            if (System.IO.File.Exists(outloaction) == true)
                            {
                                // Default instance that is replaced through the out argument of
                                // FormatFSKEyeData in the stream branch. The file branch does not
                                // read it.
                                FSKEyeData checkdata = new FSKEyeData();
                                //Get Negotiation phase
                                QIPhaseControl Negotiationphase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase, Calibrationphase.index);
                                // The negotiation phase is searched for before the calibration
                                // phase's index, so only a negotiation that came before
                                // calibration counts.
                                if (Negotiationphase != null)
                                {
                                    // SRQ/rpr and SRQ/fsk are both Specific_Request messages
                                    // decoded as RPReq1 and are told apart by the last argument, 2
                                    // here and 3 below. The rpr packet must be present before the
                                    // fsk packet is examined.
                                    QIMsg SRQrpr = ObjComm.objhelper.GetExpectedQIMessage(Negotiationphase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.RPReq1, 2);
                                    if (SRQrpr != null)
                                    {
                                        QIMsg SRQData = ObjComm.objhelper.GetExpectedQIMessage(Negotiationphase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.RPReq1, 3);
                                        if (SRQData != null)
                                        {
                                            // The packet fields are checked into SRQDataPkt before
                                            // the response check below also updates it.
                                            ObjComm.objhelper.VerifySpecificRequest_V2_0(SRQDataPkt, SRQData, 3, -1, 0, 1, 3);
                                            //check whether the bsut has responded or not
                                            QIMsg RespSRQData = ObjComm.objhelper.GetQImessageResponse(Negotiationphase.qIMsgs, SRQData, MsgDecodedEnum.FSKConfigCnf);
                                            // The response is looked up as the reply to SRQData.
                                            // Only an ACK passes; any other message type fails,
                                            // and a missing reply fails with a setup hint.
                                            if (RespSRQData != null)
                                            {
                                                if (RespSRQData.msgType == MsgType.ACK)
                                                {
                                                    bSRQ_TPR = true;
                                                    SRQDataPkt.UpdateTestResult(TestResult.PASS, null, "");
                                                }
                                                else
                                                {
                                                    bSRQ_TPR = false;
                                                    SRQDataPkt.UpdateTestResult(TestResult.FAIL, null, "");
                                                }
                                                // The description gives the reply type and its start
                                                // time formatted in milliseconds.
                                                SRQDataPkt.UpdateTestDesc(string.Format("Received {0} response for SRQ/fsk packet at {1}", RespSRQData.msgType, RespSRQData.dStartTime.FormatTime(Units.MILLI)));
                                            }
                                            else
                                            {
                                                bSRQ_TPR = false;
                                                SRQDataPkt.UpdateTestResult(TestResult.FAIL, null, "");
                                                SRQDataPkt.UpdateTestDesc("No response was generated for SRQ/fsk data packet, verify the setup and rerun");
                                            }
                                            // SRQDataPkt is added whether the reply passed or
                                            // failed, so it appears in the results even when no
                                            // measurement follows.
                                            testCase.TestResultObject.AddTest(SRQDataPkt, true);
                                            // Anything other than an ACK, including no reply, sets
                                            // the overall result to FAIL in the else branch below.
                                            if (bSRQ_TPR == true)
                                            {
                                                QIMsg expctmsg = ObjComm.objhelper.GetExpectedQIMessage(Calibrationphase.qIMsgs, MsgType.SAP, MsgDecodedEnum.SysParamReq1, 1);
                                                QIMsg RP1Packet = null;
                                                // The RP/1 packet and its response are fetched
                                                // together, with RP1Packet returned through the out
                                                // argument. The stop time of RP1Packet marks the
                                                // start of the measured window and also labels each
                                                // measurement.
                                                QIMsg RespRP1Packet = ObjComm.objhelper.GetReceivedPowerPacket1_WithResponse(Calibrationphase.qIMsgs, out RP1Packet);
                                                if (RP1Packet != null)
                                                {
                                                    // Logs the RP/1 stop time that the DMA3 data is
                                                    // aligned to.
                                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format(" STart time Considered for DMA3 data is {0}", RP1Packet.dStopTime));
                                                    List<TelroTra.FSKEyeData> lstfskData = new List<TelroTra.FSKEyeData>();
                                                    QISignalLane Emicontrol = new QISignalLane();
                                                    // Outputs of GetFrequencyModulationDepth: the
                                                    // difference of the average cycle lengths and the
                                                    // two standard deviations, each compared in
                                                    // nanoseconds.
                                                    double OverallDifference_Avgcyclelength = 0.0, f1var = 0.0, f2var = 0.0;
                                                    // In ScopeModeOfRun the data come from the data
                                                    // stream; in the other modes they come from the
                                                    // capture file at outloaction.
                                                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.ScopeModeOfRun)
                                                    {
                                                        // Without an RP/1 response there is no end for the
                                                        // stream window, so an Error sub-result is added and
                                                        // the method returns.
                                                        if (RespRP1Packet != null)
                                                        {
                                                            // When CheckForErrorResponse returns true, this
                                                            // branch adds none of the three measurement
                                                            // sub-results.
                                                            if (!ObjComm.objhelper.CheckForErrorResponse(RespRP1Packet, testCase))
                                                            {
                                                                DataStreamService tmpdata = DataStreamService.getDatastreamerServiceObj(false);
                                                                // The eye data cover the span from the RP/1 stop
                                                                // time to the start of its response.
                                                                tmpdata.FormatFSKEyeData(RP1Packet.dStopTime, RespRP1Packet.dStartTime, out checkdata);
                                                                // Null or empty eye data add an Error sub-result and
                                                                // return early, before any measurement is recorded.
                                                                if (checkdata != null && checkdata.Timeperiods.Count > 0)
                                                                {
                                                                    // The stream branch passes checkdata, while the file
                                                                    // branch passes null in this position.
                                                                    Emicontrol.GetFrequencyModulationDepth(125, out OverallDifference_Avgcyclelength, out f1var, out f2var, ModuleHelperTPR.scopeModeOfRun, checkdata, null);

                                                                    // The range is inclusive: 249.0 and 282.0 pass,
                                                                    // 282.1 fails. The format "#0.0#" keeps one or two
                                                                    // decimals, so 265.437 shows as 265.44 and 250 as
                                                                    // 250.0.
                                                                    if (OverallDifference_Avgcyclelength >= 249 && OverallDifference_Avgcyclelength <= 282) 
                                                                        reqCyclelen_Diff.UpdateTestResult(TestResult.PASS);
                                                                    else
                                                                        reqCyclelen_Diff.UpdateTestResult(TestResult.FAIL);
                                                                    reqCyclelen_Diff.UpdateTestDesc("Difference of the average cycle lengths is :" + OverallDifference_Avgcyclelength.ToString("#0.0#") + "ns, Limit: [249 ns ≤ 𝑇1 − 𝑇2 ≤ 282 ns]");
                                                                    // Recorded as Time in nano seconds and labelled with
                                                                    // the RP/1 stop time. RP1Packet is non-null here, so
                                                                    // the label is always that time.
                                                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Time,(RP1Packet != null) ? RP1Packet.dStopTime.ToString() : null,OverallDifference_Avgcyclelength,Measurement_Unit.Second,Measurement_Unit_Prefix.nano));

                                                                    // The limit is inclusive: 20.0 passes and 20.01
                                                                    // fails.
                                                                    if (f1var <= 20) 
                                                                        statdev_op.UpdateTestResult(TestResult.PASS);
                                                                    else 
                                                                        statdev_op.UpdateTestResult(TestResult.FAIL);
                                                                    statdev_op.UpdateTestDesc("standard deviation of f_op is :" + f1var.ToString("#0.0#") +"ns Limit :[<=20ns]");
                                                                    // f1var is recorded under FreqyOp. f2var below uses
                                                                    // the same type, so the two entries are told apart
                                                                    // only by their order of addition.
                                                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.FreqyOp, (RP1Packet != null) ? RP1Packet.dStopTime.ToString() : null, f1var, Measurement_Unit.Second, Measurement_Unit_Prefix.nano));

                                                                    // Same inclusive limit of 20 as f1var, applied to
                                                                    // the second deviation.
                                                                    if (f2var <= 20) 
                                                                        statdev_ctrl.UpdateTestResult(TestResult.PASS);
                                                                    else 
                                                                        statdev_ctrl.UpdateTestResult(TestResult.FAIL);
                                                                    statdev_ctrl.UpdateTestDesc("standard deviation of f_mod is :" + f2var.ToString("#0.0#") + "ns Limit :[<=20ns]");
                                                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.FreqyOp, (RP1Packet != null) ? RP1Packet.dStopTime.ToString() : null, f2var, Measurement_Unit.Second, Measurement_Unit_Prefix.nano));
                                                                    // The three sub-results are added together after all
                                                                    // are computed, in the order 1, 2, 3.
                                                                    testCase.TestResultObject.AddTest(reqCyclelen_Diff, true);
                                                                    testCase.TestResultObject.AddTest(statdev_op, true);
                                                                    testCase.TestResultObject.AddTest(statdev_ctrl, true);
                                                                }
                                                                else
                                                                {
                                                                    // Numbered 0, with the description carrying the
                                                                    // hint. The method returns before the three
                                                                    // measurement sub-results exist.
                                                                    QITestResult DMA_check = new QITestResult("Unable to capture DMA data, verify setup and rerun", 0);
                                                                    DMA_check.UpdateTestResult(TestResult.Error);
                                                                    testCase.TestResultObject.AddTest(DMA_check, true);
                                                                    return result;
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Same early exit as the eye-data case, for a
                                                            // missing RP/1 response.
                                                            QITestResult Measurement_check = new QITestResult("Measurement data not found, verify setup and rerun", 0);
                                                            Measurement_check.UpdateTestResult(TestResult.Error);
                                                            testCase.TestResultObject.AddTest(Measurement_check, true);
                                                            return result;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // In the non-stream modes the frequency modulation
                                                        // values are computed here from the capture file,
                                                        // checked against the same limits and recorded as in
                                                        // the stream branch above.
                                                        Emicontrol.ReadSignal(outloaction, 45);
                                                        // Edge crossings are found over the whole buffer,
                                                        // from index 0 to its length, between the signal's
                                                        // own high and low values read from the file.
                                                        Emicontrol.UpdateEdgeCrossings(Emicontrol.m_Signal.HighValue, Emicontrol.m_Signal.LowValue, 0, Emicontrol.m_Signal.DataChunkBuffer.Length);
                                                        // Runs on the same lane object after ReadSignal and
                                                        // UpdateEdgeCrossings, with null where the stream
                                                        // branch passes checkdata.
                                                        Emicontrol.GetFrequencyModulationDepth(125, out OverallDifference_Avgcyclelength, out f1var, out f2var, ModuleHelperTPR.scopeModeOfRun, null, null);

                                                        // The limits and recording here copy the stream
                                                        // branch, so any change to them must be made in both
                                                        // places.
                                                        if (OverallDifference_Avgcyclelength >= 249 && OverallDifference_Avgcyclelength <= 282)
                                                            reqCyclelen_Diff.UpdateTestResult(TestResult.PASS);
                                                        else
                                                            reqCyclelen_Diff.UpdateTestResult(TestResult.FAIL);
                                                        reqCyclelen_Diff.UpdateTestDesc("Difference of the average cycle lengths is :" + OverallDifference_Avgcyclelength.ToString("#0.0#") + "ns, Limit: [249 ns ≤ 𝑇1 − 𝑇2 ≤ 282 ns]");
                                                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Time, (RP1Packet != null) ? RP1Packet.dStopTime.ToString() : null, OverallDifference_Avgcyclelength, Measurement_Unit.Second, Measurement_Unit_Prefix.nano));

                                                        if (f1var <= 20)
                                                            statdev_op.UpdateTestResult(TestResult.PASS);
                                                        else
                                                            statdev_op.UpdateTestResult(TestResult.FAIL);
                                                        statdev_op.UpdateTestDesc("standard deviation of f_op is :" + f1var.ToString("#0.0#") + "ns Limit :[<=20ns]");
                                                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.FreqyOp, (RP1Packet != null) ? RP1Packet.dStopTime.ToString() : null, f1var, Measurement_Unit.Second, Measurement_Unit_Prefix.nano));

                                                        if (f2var <= 20)
                                                            statdev_ctrl.UpdateTestResult(TestResult.PASS);
                                                        else
                                                            statdev_ctrl.UpdateTestResult(TestResult.FAIL);
                                                        statdev_ctrl.UpdateTestDesc("standard deviation of f_mod is :" + f2var.ToString("#0.0#") + "ns Limit :[<=20ns]");
                                                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.FreqyOp, (RP1Packet != null) ? RP1Packet.dStopTime.ToString() : null, f2var, Measurement_Unit.Second, Measurement_Unit_Prefix.nano));
                                                        testCase.TestResultObject.AddTest(reqCyclelen_Diff, true);
                                                        testCase.TestResultObject.AddTest(statdev_op, true);
                                                        testCase.TestResultObject.AddTest(statdev_ctrl, true);
                                                    }
                                                }
                                                else
                                                {
                                                    // RP/1 was not found, so the overall result is
                                                    // Error, while the SRQ/fsk sub-result added earlier
                                                    // remains.
                                                    testCase.TestResultObject.UpdateTestResult(TestResult.Error, null, "");
                                                    testCase.TestResultObject.UpdateTestDesc("Unable to find RP/1 data packet.");
                                                }
                                            }
                                            else
                                            {
                                                // Reached for a non-ACK reply and for a missing
                                                // reply alike.
                                                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL, null, "");
                                                testCase.TestResultObject.UpdateTestDesc("BSUT does not support FSK parameter as requested in SRQ/fsk packet");
                                            }
                                        }
                                        else
                                        {
                                            // The SRQ/rpr packet was found but no SRQ/fsk packet
                                            // followed in the negotiation phase.
                                            testCase.TestResultObject.UpdateTestResult(TestResult.Error, null, "");
                                            testCase.TestResultObject.UpdateTestDesc("Unable to find SRQ/fsk data packet");
                                        }
                                    }
                                    else
                                    {
                                        // Without SRQ/rpr, the SRQ/fsk packet is not searched for.
                                        testCase.TestResultObject.UpdateTestResult(TestResult.Error, null, "");
                                        testCase.TestResultObject.UpdateTestDesc("Unable to find SRQ/rpr data packet");
                                    }
                                }
                                else
                                {
                                    // No negotiation phase precedes calibration, so no request
                                    // packet can be checked.
                                    testCase.TestResultObject.UpdateTestResult(TestResult.Error, null, "");
                                    testCase.TestResultObject.UpdateTestDesc("Unable to enter Negotiation phase.");
                                }
                            }
                            else
                            {
                                // Repeats the outer not-PASS check before marking the missing
                                // capture file as Error.
                                if (testCase.TestResultObject.TestResult != TestResult.PASS)
                                {
                                    testCase.TestResultObject.UpdateTestResult(TestResult.Error, null, "");
                                    testCase.TestResultObject.UpdateTestDesc("Unable to find log files, please verify setup and check once.");
                                }
                            }
                        }
                        else
                        {
                            // Without the calibration phase, neither the capture file nor any
                            // packet is examined.
                            testCase.TestResultObject.UpdateTestResult(TestResult.Error, null, "");
                            testCase.TestResultObject.UpdateTestDesc("Unable to enter Calibration phase.");
                        }
                    }
                }
                else { testCase.TestResultObject.TestResult = TestResult.Aborted; return false; }
            }
            catch (Exception ex)
            {
                // Any exception raised by the lookups, the file reading or the measurement calls
                // is logged with the test id and becomes Error with a generic description.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
                testCase.TestResultObject.UpdateTestResult(TestResult.Error, null, "");
                testCase.TestResultObject.UpdateTestDesc("Invalid Data received, Unable to calculate required measurements");
            }
            return result;
        }
        /// <summary>
        /// Builds a new status description on each call, with one element that expects the
        /// Configuration message FSKConfigCnf. Its two texts tell the user whether the tester has
        /// sent it or the coil needs adjusting while waitforvalidMsgs waits.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstelements = new List<StatusMessageElement>();
            StatusMessageElement sendfskconfigmsg = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.FSKConfigCnf);
            sendfskconfigmsg.strReceivedExpData = "Tester Sent Configuration Message";
            sendfskconfigmsg.strNotreceivedExpData = "Tester yet to Send Configuration Message, please adjust the coil !";
            lstelements.Add(sendfskconfigmsg);
            StatusMessage obj = new StatusMessage(lstelements, 1);
            return obj;
        }
    }
}
