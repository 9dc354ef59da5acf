/*
 * Runs a frequency-shift-keying modulation test on the OPT1 transmitter coil, then grades the
 * captured FSK signal against fixed timing limits. ExecuteTestcase drives the tester through
 * negotiation and power transfer. It obtains the signal file from a scope save, a DMA3 log path or
 * a manual copy, and stores that path in the outloaction field. ValidateTest must run afterwards
 * on the same instance: it reads the recorded phases from qIvalidationhelpers[0] and that path,
 * checks that the SRQ/fsk request got a CertFail reply, then measures the average cycle-length
 * difference and the f_op and f_mod deviations. AddStatusMsgs supplies the Configuration-message
 * status that ExecuteTestcase waits on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using AppFrameWork;
using TelroTra;
using WelriNo;
using LordeLix;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Frequency_shift_keying_Tests
{
    /// <summary>
    /// Overrides the execute and validate steps of TCExecutionAbstract. State passes between the
    /// two steps through outloaction and the inherited qIvalidationhelpers list and testCase.
    /// </summary>
    public class MP_TX_COM_MOD_TC4a_frequency_modulation : TCExecutionAbstract
    {
        /// <summary>
        /// Full path of the signal file. ExecuteTestcase writes it on each capture branch, and
        /// ValidateTest reads it for the existence check and, outside unknown mode, as the file to
        /// parse. It is never reset, so a later run on this instance that skips capture keeps the
        /// previous path.
        /// </summary>
        string outloaction = "";
        /// <summary>
        /// Short name of this test case, used as the base name of the waveform file in the prompts
        /// and the fallback path, as in DirSignalPath + shortTestID + ".wfm".
        /// </summary>
        string shortTestID = EnumHelper.GetTestCaseShortNameFromEnum(ComplianceTestEnum.MP_TX_COM_MOD_TC4a_frequency_modulation);
        /// <summary>
        /// Performs the hardware run, but only when the test is selected. Virtual and unknown runs
        /// skip the scope and differ only in where the signal file lives, while a real run needs a
        /// connected scope and captures from it. retVal is never assigned, so this returns false on
        /// every path, and the outcome is judged later by ValidateTest.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            // An unselected test does nothing here and leaves outloaction as it was.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Both non-scope modes share this branch: UnknownTestRun takes the DMA3 log path
                // below, and VirtualTestRun takes the manually copied waveform.
                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.VirtualTestRun || ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.UnknownTestRun)
                {
                    ///QIPING-457
                    CoilType eRequiredCoil = CoilType.OPT1;
                    // The coil is selected before Start_Service, and the same value is later
                    // passed to StartTestCase_V_1_3 and to the Start interaction.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(eRequiredCoil);
                    // The packet trigger is set for SrqFskt right after the service starts, and it
                    // is reset just before Stop_Service at the end of the branch.
                    ObjComm.Start_Service(testCase.TestId);

                    //QIPING-556
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.SrqFskt);

                    //Collect Negotiation Phase
                    List<byte> sequencelist = new List<byte>();
                    // The list created on the line above is replaced by the bytes EnumDecodeV_1_3
                    // returns for the TC4a 1.4 entry, and the two feature bytes below are appended
                    // to that result.
                    sequencelist = ObjComm.EnumDecodeV_1_3((AdditionalTestcasesEnum_V_1_3)(Convert.ToInt64(AdditionalTestcasesEnum_V_1_3.MP_TX_COM_MOD_TC4a_frequency_modulation_1_4)));
                    sequencelist.Add(3);//Disable BPSK advanced feature
                    sequencelist.Add(15);//Enable FSK advanced feature
                    // Only this branch passes the extended sequence; the scope branch passes null
                    // in the same position. Both fix the Alignment section and spec version 1.4.
                    ObjComm.StartTestCase_V_1_3(1, eRequiredCoil, SectionID.Alignment, true, true, sequencelist, false, -1, true, 0, false, false, -1, QISpecVersion.VERSION_1_4);
                    // A Continue interaction with no coil comes first, then Start with OPT1, and
                    // the wait below begins only after Start has been issued.
                    ObjComm.Pol_UserInteractions(TestAction.Continue, CoilType.None, true, true);

                    ObjComm.Pol_UserInteractions(TestAction.Start, eRequiredCoil);
                    // Waits on the Configuration-message status built by AddStatusMsgs, bounded by
                    // the five-minute timing parameter and given the current firmware message
                    // count.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // The messages gathered so far become a validation helper. ValidateTest reads
                    // only element 0 of this list, so this helper has to sit at index 0 for
                    // validation to see this run.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),ComplianceSubtestEnum.NONE, eRequiredCoil));
                    // An unknown run points at the DMA3 log named after
                    // AppController.DMA3Filename. ValidateTest still requires this file to exist,
                    // even though in this mode it takes the FSK data from the data stream service
                    // rather than from the file.
                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.UnknownTestRun)
                        outloaction = FWAppObj.FWHost.DirSignalPath + AppController.DMA3Filename + "_DMA3.log";
                    else
                    {
                        // In a virtual run the operator copies the waveform by hand. The dialog
                        // blocks until OK, so the path set next names a real file only once the
                        // copy is done.
                        FWAppObj.FWHost.ShowMessage("Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                        outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                    }

                    //QIPING-556
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false);

                    // Stopping the service comes after the trigger reset, mirroring the start
                    // order above.
                    ObjComm.Stop_Service(testCase.TestId);
                }
                else
                {
                    // A real run proceeds only with a connected scope. Otherwise only an error
                    // message is shown, no service is started, and outloaction keeps its earlier
                    // value.
                    if (ScopeControl.ScopeConnectionStatus)
                    {
                        /// 1. Power Transmitter Coil
                        ///QIPING-457
                        CoilType eRequiredCoil = CoilType.OPT1;
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(eRequiredCoil);
                        ObjComm.Start_Service(testCase.TestId);

                        // The scope is armed for a single acquisition and waited on before the
                        // trigger setup and negotiation start, so it is ready ahead of the FSK
                        // traffic.
                        ObjComm.ScopeObj.RunSingle();
                        ObjComm.ScopeObj.Wait();
                        //QIPING-556
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.SrqFskt);

                        //Collect Negotiation Phase
                        ObjComm.StartTestCase_V_1_3(1, eRequiredCoil, SectionID.Alignment, true, true, null, false, -1, true, 0, false, false, -1, QISpecVersion.VERSION_1_4);
                        // Same Continue-then-Start order as in the virtual branch, followed by the
                        // same status wait and helper capture.
                        ObjComm.Pol_UserInteractions(TestAction.Continue, CoilType.None, true, true);
                        ObjComm.Pol_UserInteractions(TestAction.Start, eRequiredCoil);
                        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, eRequiredCoil));
                        // Blocks until the operator confirms the scope has acquired a signal, so
                        // SaveSignal below runs on a finished capture.
                        FWAppObj.FWHost.ShowMessage("Verify scope acquired signal or not, if not yet acquired, remove and place the coil again.\n once captured click OK");

                        //// DMA signal capture 
                        if (!ObjComm.ScopeObj.SaveSignal("1", shortTestID, out outloaction))
                        {
                            // When the automatic save fails, the operator copies the file by hand
                            // and the path is rebuilt as DirSignalPath + shortTestID + ".wfm", so
                            // ValidateTest receives a path in either case.
                            FWAppObj.FWHost.ShowMessage("Unable to Copy scope waveform automatically,\n Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok");
                            outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                        }
                        // Waits on the scope again after saving, before the trigger reset and
                        // Stop_Service.
                        ObjComm.ScopeObj.Wait();

                        //QIPING-556
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false);

                        ObjComm.Stop_Service(testCase.TestId);
                    }
                    else
                        FWAppObj.FWHost.ShowMessage("Unable to Connect Tek Scope, Please verify Setup and make sure to install tekvisa software in testing PC and in Scope turn ON TekVisa LAN Server control then Try again.");
                }
            }
            return retVal;
        }

        /// <summary>
        /// Grades the run from the recorded messages and the signal file, walking calibration
        /// phase, negotiation phase, SRQ/rpr, SRQ/fsk and its reply, then RP/1, in that order. Each
        /// missing step ends validation with its own Error or FAIL text on the test itself.
        /// Otherwise the outcome is written as numbered sub-results. The return value stays false
        /// on every path.
        /// </summary>
        public override bool ValidateTest()
        {
            bool retVal = false;
            try
            {
                // A run still marked InProgress is taken as cut short: it becomes Interrupted and
                // nothing is validated.
                if (testCase.TestResultObject.TestResult == TestResult.InProgress)
                {
                    testCase.TestResultObject.TestResult = TestResult.Interrupted;
                    return false;
                }
                // A result that is already PASS is left untouched, so a passed test is not
                // re-validated.
                if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    // Sub-results are created with numbers 1 to 4: cycle-length difference, f_op
                    // deviation, f_mod deviation and SRQ/fsk field check. The fourth is added once
                    // the SRQ/fsk packet is found; the first three are added only when the
                    // measurements complete.
                    QITestResult qITestResultDiffAvgLen = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Difference of the average cycle lengths", 1);
                    QITestResult qITestResultFopSTD = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : standard deviation of f_op", 2);
                    QITestResult qITestResultFmodSTd = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : standard deviation of f_mod", 3);
                    QITestResult qITestResultValidateSRQPkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate SRQ/fsk data packet fields", 4);
                    // Set only by a CertFail reply, and it decides whether the power-transfer
                    // measurements run at all.
                    bool IsResponsepktSent = false;
                    /// <Calibration Phase update>
                    QIPhaseControl qIPhaseCalibration = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Calibration_Phase, MsgType.SrqFskt);
                    // The calibration phase that contains an SrqFskt message anchors every later
                    // search; without it validation stops with an Error.
                    if (qIPhaseCalibration != null)
                    {
                        /// <Negotiate Phase update>
                        if (File.Exists(outloaction))
                        {
                            // Placeholder that the data stream service overwrites through its out
                            // parameter in unknown mode; the file-based branch never reads it.
                            FSKEyeData eyeData = new FSKEyeData();
                            // Looks for the negotiation phase that comes before the calibration
                            // phase, using the calibration phase index as the boundary.
                            QIPhaseControl qINegoPhaseControl = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase, qIPhaseCalibration.index);
                            if (qINegoPhaseControl != null)
                            {
                                // The SRQ/rpr lookup with argument 2 only has to succeed; its
                                // message is not used beyond this null check.
                                QIMsg qISrqpktrep = ObjComm.objhelper.GetExpectedQIMessage(qINegoPhaseControl.qIMsgs, MsgType.SrqRpr, MsgDecodedEnum.SpecificRequest, 2);
                                if (qISrqpktrep != null)
                                {
                                    QIMsg qISrqpktfsk = ObjComm.objhelper.GetExpectedQIMessage(qINegoPhaseControl.qIMsgs, MsgType.SrqRpr, MsgDecodedEnum.SpecificRequest, 3);
                                    if (qISrqpktfsk != null)
                                    {
                                        // Validate packet fields SRQ/fsk FR-1042086
                                        ObjComm.objhelper.VerifySpecificRequest_V2_0(qITestResultValidateSRQPkt, qISrqpktfsk, 3);
                                        // Finds, among the negotiation messages, the message that
                                        // answered the SRQ/fsk request.
                                        QIMsg qIRespPkt = ObjComm.objhelper.GetQImessageResponse(qINegoPhaseControl.qIMsgs, qISrqpktfsk, MsgDecodedEnum.MsgNotDecoded);
                                        if (qIRespPkt != null)
                                        {
                                            // Only a CertFail reply passes the field check and
                                            // allows measurement. Any other reply type fails it
                                            // and leads to the unsupported-FSK FAIL further down.
                                            if (qIRespPkt.msgType == MsgType.CertFail)
                                            {
                                                qITestResultValidateSRQPkt.UpdateTestResult(TestResult.PASS);
                                                IsResponsepktSent = true;
                                            }
                                            else
                                            {
                                                qITestResultValidateSRQPkt.UpdateTestResult(TestResult.FAIL);
                                                IsResponsepktSent = false;
                                            }
                                            // The description records the reply type and its start
                                            // time formatted in milliseconds.
                                            qITestResultValidateSRQPkt.UpdateTestDesc(string.Format("Received {0} response for SRQ/fsk packet at {1}", qIRespPkt.msgType, StaticHelpers.FormatTime(qIRespPkt.dStartTime, Units.mS)));
                                        }
                                        else
                                        {
                                            IsResponsepktSent = false;
                                            qITestResultValidateSRQPkt.UpdateTestResult(TestResult.FAIL);
                                            qITestResultValidateSRQPkt.UpdateTestDesc("No response was generated for SRQ/fsk data packet, verify the setup and rerun");
                                        }
                                        // Added whatever the reply outcome, so the field check
                                        // appears in the report even when measurement is skipped.
                                        testCase.TestResultObject.AddTest(qITestResultValidateSRQPkt);


                                        if (IsResponsepktSent)
                                        {
                                            /// <Power transfer Phase update>
                                            QIMsg qISrqCfg = ObjComm.objhelper.GetExpectedQIMessage(qIPhaseCalibration.qIMsgs, MsgType.SrqFskt, MsgDecodedEnum.AnyMsg, 1);
                                            QIMsg qIRp1 = null;
                                            bool DMA_ExecVal;
                                            // The returned message is the one checked for an error
                                            // response, and its start time closes the DMA window.
                                            // The out message qIRp1 supplies the window start and
                                            // the measurement timestamp. Both are taken from the
                                            // calibration messages.
                                            QIMsg qIRp1Pkt = ObjComm.objhelper.GetReceivedPowerPacket1_WithResponse(qIPhaseCalibration.qIMsgs, out qIRp1);
                                            // An RP/1 message is required in both modes; without
                                            // it the overall result is Error and nothing is
                                            // measured.
                                            if (qIRp1 != null)
                                            {
                                                // Logs the DMA window start time at Error level.
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format(" STart time Considered for DMA3 data is {0}", qIRp1.dStopTime));
                                                List<FSKEyeData> eyeDatas = new List<FSKEyeData>();

                                                QISignalLane qiSignalLane = new QISignalLane();

                                                // Set by GetFrequencyModulationDepth in either
                                                // branch. All three values are in nanoseconds and
                                                // are compared against inclusive limits below.
                                                double averageCycle = new double();
                                                double fop;
                                                double fmod;
                                                // Unknown runs measure from streamed DMA data; all
                                                // other modes parse the saved waveform file.
                                                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.UnknownTestRun)
                                                {
                                                    if (qIRp1Pkt != null)
                                                    {
                                                        // If the reply is an error response, this branch
                                                        // adds no measurement results and falls through to
                                                        // return false.
                                                        if (!ObjComm.objhelper.CheckForErrorResponse(qIRp1Pkt, testCase))
                                                        {
                                                            DataStreamService dataStreamService = DataStreamService.getDatastreamerServiceObj();
                                                            // The eye data covers the span from the end of RP/1
                                                            // to the start of its reply. For example, an RP/1
                                                            // ending at t1 and a reply starting at t2 give the
                                                            // samples between t1 and t2.
                                                            dataStreamService.FormatFSKEyeData(qIRp1.dStopTime, qIRp1Pkt.dStartTime, out eyeData);
                                                            // Missing or empty eye data is an Error and returns
                                                            // at once, before any of the three measurement
                                                            // results is added.
                                                            if (eyeData != null && eyeData.Timeperiods.Count > 0)
                                                            {
                                                                /// Power transfer Test Case-4a : Frequency modulation: 14. Difference of the average cycle lengths
                                                                /// The difference T1-T2 of the average cycle lengths SHALL be in between 249 ns and 282 ns according to the FSK Parameters sent by the LPD in the SRQ/fsk packet. [249 ns ≤ 𝑇1 − 𝑇2 ≤ 282 ns]  
                                                                qiSignalLane.GetFrequencyModulationDepth(125, out averageCycle, out fop, out fmod, ModuleHelperTPR.scopeModeOfRun, eyeData, null);
                                                                // The limits are inclusive: 249 ns or 282 ns passes,
                                                                // while 248.9 ns or 282.1 ns fails.
                                                                if (averageCycle >= 249 && averageCycle <= 282)
                                                                    qITestResultDiffAvgLen.UpdateTestResult(TestResult.PASS);
                                                                else
                                                                    qITestResultDiffAvgLen.UpdateTestResult(TestResult.FAIL);
                                                                // The "#0.0#" format prints one or two decimals, so
                                                                // 265 becomes "265.0" and 7.25 stays "7.25".
                                                                qITestResultDiffAvgLen.UpdateTestDesc("Difference of the average cycle lengths is :" + averageCycle.ToString("#0.0#") + "ns, Limit: [249 ns ≤ 𝑇1 − 𝑇2 ≤ 282 ns]");
                                                                //Measurement object update 
                                                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.TwoCarrierInterval, qIRp1 != null ? qIRp1.dStopTime.ToString() : null, averageCycle, Measurement_Unit.nanoseconds, Measurement_Unit_Prefix.Undefined));

                                                                /// Power transfer Test Case-4a : Frequency modulation: 15. standard deviation of f_op
                                                                /// The standard deviation over 10 subsequent half-cycles of the FSK signal’s f_op SHALL be 0 to 20 nanoseconds.
                                                                if (fop <= 20)
                                                                    qITestResultFopSTD.UpdateTestResult(TestResult.PASS);
                                                                else
                                                                    qITestResultFopSTD.UpdateTestResult(TestResult.FAIL);
                                                                // f_op passes at exactly 20 ns and fails at 20.1 ns;
                                                                // no lower bound is checked.
                                                                qITestResultFopSTD.UpdateTestDesc("standard deviation of f_op is :" + fop.ToString("#0.0#") + "ns Limit :[<=20ns]");
                                                                //Measurement object update 
                                                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.StandardDeviationOfFOP, qIRp1 != null ? qIRp1.dStopTime.ToString() : null, fop, Measurement_Unit.nanoseconds, Measurement_Unit_Prefix.Undefined));

                                                                /// Power transfer Test Case-4a : Frequency modulation: 16. standard deviation of f_mod
                                                                /// The standard deviation over 10 subsequent half-cycles of the FSK signal’s f_mod SHALL be 0 to 20 nanoseconds in CTA Mode
                                                                if (fmod <= 20)
                                                                    qITestResultFmodSTd.UpdateTestResult(TestResult.PASS);
                                                                else
                                                                    qITestResultFmodSTd.UpdateTestResult(TestResult.FAIL);
                                                                // Same inclusive 20 ns ceiling as f_op.
                                                                qITestResultFmodSTd.UpdateTestDesc("standard deviation of f_mod is :" + fmod.ToString("#0.0#") + "ns Limit :[<=20ns]");
                                                                //Measurement object update 
                                                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.StandardDeviationOfFOP, qIRp1 != null ? qIRp1.dStopTime.ToString() : null, fmod, Measurement_Unit.nanoseconds, Measurement_Unit_Prefix.Undefined));

                                                                // The three measurement results are added together
                                                                // only after all three are graded, so an early
                                                                // return leaves none of them in the report.
                                                                testCase.TestResultObject.AddTest(qITestResultDiffAvgLen);
                                                                testCase.TestResultObject.AddTest(qITestResultFopSTD);
                                                                testCase.TestResultObject.AddTest(qITestResultFmodSTd);
                                                            }
                                                            else
                                                            {
                                                                // This result carries no number and is marked Error,
                                                                // and returning here skips the cycle-length and
                                                                // deviation results.
                                                                QITestResult qITestResult = new QITestResult("Unable to capture DMA data, verify setup and rerun");
                                                                qITestResult.UpdateTestResult(TestResult.Error);
                                                                testCase.TestResultObject.AddTest(qITestResult);
                                                                return retVal;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Unknown mode needs the RP/1 reply as the window
                                                        // end; without it an Error result is added and
                                                        // validation returns.
                                                        QITestResult qITestResult = new QITestResult("Measurement data not found, verify setup and rerun");
                                                        qITestResult.UpdateTestResult(TestResult.Error);
                                                        testCase.TestResultObject.AddTest(qITestResult);
                                                        return retVal;
                                                    }
                                                }
                                                else
                                                {
                                                    // Reads the saved waveform from outloaction into
                                                    // m_Signal, which the edge-crossing step below works
                                                    // on.
                                                    DMA_ExecVal = qiSignalLane.ReadSignal(outloaction, 45);
                                                    // Edge crossings are computed over the whole buffer,
                                                    // from index 0 to its length, between the signal's
                                                    // high and low values. The depth call below then
                                                    // passes no eye data.
                                                    qiSignalLane.UpdateEdgeCrossings(qiSignalLane.m_Signal.HighValue, qiSignalLane.m_Signal.LowValue, 0, qiSignalLane.m_Signal.DataChunkBuffer.Length);
                                                    /// Power transfer Test Case-4a : Frequency modulation: 14. Difference of the average cycle lengths
                                                    /// The difference T1-T2 of the average cycle lengths SHALL be in between 249 ns and 282 ns according to the FSK Parameters sent by the LPD in the SRQ/fsk packet. [249 ns ≤ 𝑇1 − 𝑇2 ≤ 282 ns]
                                                    qiSignalLane.GetFrequencyModulationDepth(125, out averageCycle, out fop, out fmod, ModuleHelperTPR.scopeModeOfRun);
                                                    // Same inclusive 249 to 282 ns window as in unknown
                                                    // mode.
                                                    if (averageCycle >= 249 && averageCycle <= 282)
                                                        qITestResultDiffAvgLen.UpdateTestResult(TestResult.PASS);
                                                    else
                                                        qITestResultDiffAvgLen.UpdateTestResult(TestResult.FAIL);
                                                    qITestResultDiffAvgLen.UpdateTestDesc("Difference of the average cycle lengths is :" + averageCycle.ToString("#0.0#") + "ns, Limit: [249 ns ≤ 𝑇1 − 𝑇2 ≤ 282 ns]");
                                                    //Measurement object update 
                                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.TwoCarrierInterval, qIRp1 != null ? qIRp1.dStopTime.ToString() : null, averageCycle, Measurement_Unit.nanoseconds, Measurement_Unit_Prefix.Undefined));

                                                    /// Power transfer Test Case-4a : Frequency modulation: 15. standard deviation of f_op
                                                    if (fop <= 20)
                                                        qITestResultFopSTD.UpdateTestResult(TestResult.PASS);
                                                    else
                                                        qITestResultFopSTD.UpdateTestResult(TestResult.FAIL);
                                                    qITestResultFopSTD.UpdateTestDesc("standard deviation of f_op is :" + fop.ToString("#0.0#") + "ns Limit :[<=20ns]");
                                                    //Measurement object update 
                                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.StandardDeviationOfFOP, qIRp1 != null ? qIRp1.dStopTime.ToString() : null, fop, Measurement_Unit.nanoseconds, Measurement_Unit_Prefix.Undefined));

                                                    /// Power transfer Test Case-4a : Frequency modulation: 16. standard deviation of f_mod
                                                    if (fmod <= 20)
                                                        qITestResultFmodSTd.UpdateTestResult(TestResult.PASS);
                                                    else
                                                        qITestResultFmodSTd.UpdateTestResult(TestResult.FAIL);
                                                    qITestResultFmodSTd.UpdateTestDesc("standard deviation of f_mod is :" + fmod.ToString("#0.0#") + "ns Limit :[<=20ns]");
                                                    //Measurement object update 
                                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.StandardDeviationOfFOP, qIRp1 != null ? qIRp1.dStopTime.ToString() : null, fmod, Measurement_Unit.nanoseconds, Measurement_Unit_Prefix.Undefined));

                                                    // This branch has no early return, so the three
                                                    // results are added whenever reading and measuring
                                                    // finish without an exception.
                                                    testCase.TestResultObject.AddTest(qITestResultDiffAvgLen);
                                                    testCase.TestResultObject.AddTest(qITestResultFopSTD);
                                                    testCase.TestResultObject.AddTest(qITestResultFmodSTd);
                                                    ///</Power transfer Phase update>
                                                }
                                            }
                                            else
                                            {
                                                // The Error is set on the test itself rather than
                                                // added as a numbered sub-result.
                                                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                                                testCase.TestResultObject.UpdateTestDesc("Unable to find RP/1 data packet.");
                                            }
                                        }
                                        else
                                        {
                                            ///QIPING-271
                                            testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                            // Reached when the SRQ/fsk reply was missing or was
                                            // not CertFail. The test as a whole is FAIL, not
                                            // Error.
                                            testCase.TestResultObject.UpdateTestDesc("BSUT does not support FSK parameter as requested in SRQ/fsk packet");
                                        }
                                    }
                                    else
                                    {
                                        testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                                        testCase.TestResultObject.UpdateTestDesc("Unable to find SRQ/fsk data packet");
                                    }
                                }
                                else
                                {
                                    testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                                    testCase.TestResultObject.UpdateTestDesc("Unable to find SRQ/rpr data packet");
                                }
                            }
                            else
                            {
                                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                                testCase.TestResultObject.UpdateTestDesc("Unable to enter Negotiation phase.");
                            }
                            /// </Negotiate Phase update> 
                        }
                        else if (testCase.TestResultObject.TestResult != TestResult.PASS)
                        {
                            // A missing signal file is an Error. This block is entered only for a
                            // non-PASS result, so this condition holds whenever the file check
                            // fails.
                            testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                            testCase.TestResultObject.UpdateTestDesc("Unable to find log files, please verify setup and check once.");
                        }
                    }
                    else
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                        testCase.TestResultObject.UpdateTestDesc("Unable to enter Calibration phase.");
                    }
                    /// </Calibration Phase update>
                }
            }
            catch (Exception msg)
            {
                // Any exception during the walk, such as indexing an empty qIvalidationhelpers
                // list, is logged with the test ID and turned into an Error with a generic text.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + msg);
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Invalid Data received, Unable to calculate required measurements");
            }
            return retVal;
        }
        /// <summary>
        /// Builds the status set for waitforvalidMsgs: a single element for the Cfgstat message,
        /// carrying one text for when the tester has sent it and one for when it has not yet, the
        /// latter asking the operator to adjust the coil.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.Cfgstat, false, 1);
            statusMessageElement.strReceivedExpData = "Tester Sent Configuration Message";
            statusMessageElement.strNotreceivedExpData = "Tester yet to Send Configuration Message, please adjust the coil !";
            statusMessageElements.Add(statusMessageElement);
            return new StatusMessage(statusMessageElements, 1);
        }
    }
}
