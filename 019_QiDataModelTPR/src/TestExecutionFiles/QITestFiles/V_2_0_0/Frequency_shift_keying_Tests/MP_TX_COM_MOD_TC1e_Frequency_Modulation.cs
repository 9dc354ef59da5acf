/*
 * Runs and judges a frequency-shift-keying compliance test case in two steps. ExecuteTestcase
 * drives the tester through a run with a medium secondary coil. It stores the received messages in
 * qIvalidationhelpers and the path of the captured data in outloaction. ValidateTest has to run
 * afterwards on the same object, because it reads both of those. It checks the SRQ/fsk exchange in
 * the negotiation phase, then measures a cycle-length difference and two standard deviations, and
 * records up to four sub-results. ModuleHelperTPR.scopeModeOfRun picks the capture source: DMA1
 * reads eye data through DataStreamService, and every other mode reads a waveform file.
 */
using AppFrameWork;
using TelroTra;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Drawing;
using WinFormsColor = System.Drawing.Color;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Frequency_shift_keying_Tests
{
    /// <summary>
    /// One instance carries the capture path from ExecuteTestcase to ValidateTest, so the two
    /// overrides have to be called in that order on the same object for the same test case.
    /// </summary>
    public class MP_TX_COM_MOD_TC1e_Frequency_Modulation : TCExecutionAbstract
    {
        /// <summary>
        /// Written by ExecuteTestcase and checked with File.Exists in ValidateTest. If it is still
        /// empty, or points to a missing file, ValidateTest aborts with the "Unable to find log
        /// files" text.
        /// </summary>
        string outloaction = "";
        /// <summary>
        /// Short name of this test case. It names the waveform file both when the scope saves the
        /// signal and when the operator is asked to copy it by hand.
        /// </summary>
        string shortTestID = EnumHelper.GetTestCaseShortNameFromEnum(ComplianceTestEnum.MP_TX_COM_MOD_TC1e);
        //##################################################################
        #region TestCaseExecution Methods
        //##################################################################
        public override bool ExecuteTestcase()
        {
            bool blFuncExeStatus = false;
            // Only a selected test case is run. An unselected one returns at once, with nothing
            // captured and outloaction unchanged.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // DMA3 and DMA1 need no live scope connection here. Every other mode takes the
                // branch below, which drives the Tek scope and needs ScopeConnectionStatus to be
                // true.
                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.DMA3 || ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.DMA1)
                {
                    CoilType secCoil = CoilType.Medium;
                    // The same secCoil value goes to coil selection, StartTestCase_V_1_3, the
                    // pause step and the validation helper, so all of them describe one coil.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(secCoil);
                    ObjComm.Start_Service(testCase.TestId, null, false, 223);
                    // Arms the packet trigger on 24-bit received power messages before the test
                    // case starts. After the run it is set back with MsgType.Unknown.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType._24_bit_Received_Power, false, GeneralRequest._3, SpecificRequest._1);
                    List<Byte> usEnum = new List<Byte>();
                    // The test case payload is the decoded FSK enum bytes followed by 0x03 and
                    // 0x10, appended in that order and passed as usEnum to StartTestCase_V_1_3.
                    usEnum = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.FSK);
                    usEnum.Add(0x03);
                    usEnum.Add(0x10);
                    ObjComm.StartTestCase_V_1_3(1, secCoil, SectionID.V_2_0, true, true, usEnum, false, -1, true, 0, false, false, -1, QISpecVersion.V_2_0);
                    // Run is issued with CoilType.Kilo, then Pause with secCoil, and only then
                    // does the method wait for messages.
                    ObjComm.Pol_UserInteractions(TestAction.Run, CoilType.Kilo, true, true, false);
                    ObjComm.Pol_UserInteractions(TestAction.Pause, secCoil, true, false, false);
                    // Waits using the five-minute timing parameter and the status list from
                    // AddStatusMsgs. That list's texts tell the operator whether the tester has
                    // sent its Configuration message.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // ValidateTest reads only this snapshot, always at index 0. If nothing was
                    // ever added, that indexing throws, and the catch in ValidateTest marks the
                    // test Aborted.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, secCoil));
                    // DMA1 stores the log path built from AppController.DMA3Filename. DMA3 has no
                    // scope control here, so the operator saves the waveform, copies it into
                    // DirSignalPath as shortTestID.wfm and presses OK, and that path is stored.
                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.DMA1)
                        outloaction = FWAppObj.FWHost.DirSignalPath + AppController.DMA3Filename + "_DMA3.log";
                    else
                    {
                        FWAppObj.FWHost.ShowMessage("Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath+" as "+shortTestID+".wfm \n once copied click Ok", "", "");
                        outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                    }
                    // In both capture branches the trigger is reset and the service stopped only
                    // after outloaction has been set.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.Unknown, false, GeneralRequest._3, SpecificRequest._1);
                    ObjComm.Stop_Service(testCase.TestId);
                }
                else
                {
                    // Without a scope connection the method only shows a message and captures
                    // nothing. outloaction keeps its earlier value, and ValidateTest will then
                    // fail its file check.
                    if (ScopeControl.ScopeConnectionStatus)
                    {
                        CoilType secCoil = CoilType.Medium;
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(secCoil);
                        ObjComm.Start_Service(testCase.TestId, null, false, 223);
                        // The scope is started in single-acquisition mode and waited on before the
                        // packet trigger is armed below.
                        ObjComm.ScopeObj.RunSingle();
                        ObjComm.ScopeObj.Wait();
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType._24_bit_Received_Power, false, GeneralRequest._3, SpecificRequest._1);
                        List<Byte> usEnum = new List<Byte>();
                        usEnum = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.FSK);
                        usEnum.Add(0x03);
                        usEnum.Add(0x10);
                        ObjComm.StartTestCase_V_1_3(1, secCoil, SectionID.V_2_0, true, true, usEnum, false, -1, true, 0, false, false, -1, QISpecVersion.V_2_0);
                        ObjComm.Pol_UserInteractions(TestAction.Run, CoilType.Kilo, true, true, false);
                        ObjComm.Pol_UserInteractions(TestAction.Pause, secCoil, true, false, false);
                        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, secCoil));
                        // The operator confirms that the scope acquired the signal, placing the
                        // coil again if it did not, before SaveSignal is tried.
                        FWAppObj.FWHost.ShowMessage("Verify scope acquired signal or not, if not yet acquired, remove and place the coil again.\n once captured click OK");
                        // SaveSignal is called with "1" and shortTestID and writes the saved path
                        // into outloaction. If it fails, the operator copies the file by hand and
                        // the path is rebuilt as DirSignalPath + shortTestID + ".wfm", the same
                        // name used in DMA3 mode.
                        if (!ObjComm.ScopeObj.SaveSignal("1", shortTestID, out outloaction))
                        {
                            FWAppObj.FWHost.ShowMessage("Unable to Copy scope waveform automatically,\n Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok");
                            outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                        }
                        // The second Wait on the scope comes after the save and before the trigger
                        // reset and service stop.
                        ObjComm.ScopeObj.Wait();
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.Unknown, false, GeneralRequest._3, SpecificRequest._1);
                        ObjComm.Stop_Service(testCase.TestId);
                    }
                    else
                        FWAppObj.FWHost.ShowMessage("Unable to Connect Tek Scope, Please verify Setup and make sure to install tekvisa software in testing PC and in Scope turn ON TekVisa LAN Server control then Try again.");

                }
            }
            return blFuncExeStatus;
        }
        //##################################################################
        public override bool ValidateTest()
        {
            // No branch below assigns true to this value. Outcomes are carried by
            // testCase.TestResultObject and the sub-results added to it.
            bool blRetVal = false;
            try
            {
                // A test the device does not support becomes NoProceed, and validation stops
                // without touching the captured data or the messages.
                if (testCase.TestResultObject.TestResult == TestResult.TestNotSupported)
                {
                    testCase.TestResultObject.TestResult = TestResult.NoProceed;
                    return false;
                }
                // Validation runs only when the overall result is not already PASS. An existing
                // PASS is left as it is and no sub-results are added.
                if (!(testCase.TestResultObject.TestResult == TestResult.PASS))
                {
                    // Four sub-results are prepared, numbered 1 to 4 and named after the test ID.
                    // Result 4 is added as soon as the SRQ/fsk reply is judged. Results 1 to 3 are
                    // added only after all three measurements have been computed.
                    QITestResult qITestResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Difference of the average cycle lengths", 1);
                    QITestResult qITestResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "standard deviation of f_op", 2);
                    QITestResult qITestResult3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "standard deviation of f_mod", 3);
                    QITestResult qITestResult4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Validate SRQ/fsk data packet fields", 4);
                    bool validresponse = false;
                    // The calibration phase is the first anchor. It must contain a 24-bit received
                    // power message decoded as foreign object detection power control, and its
                    // index limits the negotiation search below.
                    QIPhaseControl calibrationPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(this.qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Calibration_Phase, MsgType._24_bit_Received_Power, -1, MsgDecodedEnum.Foreign_Object_Detection_Power_Control, false);
                    if (calibrationPhase != null)
                    {
                        // This file check guards both capture modes, even though the DMA1
                        // measurements are read through DataStreamService and not from this path.
                        if (File.Exists(outloaction))
                        {
                            FSKEyeData fSKEyeData = new FSKEyeData();
                            // Takes the negotiation phase that comes before the calibration phase
                            // found above, and searches only its messages for the FSK request.
                            QIPhaseControl negotiationPhase = ObjComm.objhelper.GetPreviousQIPhase(this.qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase, calibrationPhase.index);
                            if (negotiationPhase != null)
                            {
                                // Two FSK parameter SRQ messages are looked up in the negotiation
                                // messages, with the arguments 2 and 3. Each missing one ends
                                // validation with its own Aborted text.
                                QIMsg srqPacket = ObjComm.objhelper.GetExpectedQIMessage(negotiationPhase.qIMsgs, MsgType.SRMsg, MsgDecodedEnum.FSK_Parameters, 2);
                                if (srqPacket != null)
                                {
                                    QIMsg respPacket = ObjComm.objhelper.GetExpectedQIMessage(negotiationPhase.qIMsgs, MsgType.SRMsg, MsgDecodedEnum.FSK_Parameters, 3);
                                    if (respPacket != null)
                                    {
                                        // The packet found with argument 3 is checked into result
                                        // 4 before its reply is looked up, so result 4 receives
                                        // both the field checks and the reply outcome.
                                        ObjComm.objhelper.VerifySpecificRequest_V2_0(qITestResult4, respPacket, 3, -1, 2, 0, 0);
                                        QIMsg respRPPacket = ObjComm.objhelper.GetQImessageResponse(negotiationPhase.qIMsgs, respPacket, MsgDecodedEnum.ConfigurationPacket);
                                        if (respRPPacket != null)
                                        {
                                            // Only an ACK reply sets validresponse. Any other
                                            // reply type, or no reply at all, fails result 4,
                                            // skips the measurements and leads to the overall FAIL
                                            // set further down.
                                            if (respRPPacket.msgType == MsgType.ACK)
                                            {
                                                validresponse = true;
                                                qITestResult4.UpdateTestResult(TestResult.PASS);
                                            }
                                            else
                                            {
                                                validresponse = false;
                                                qITestResult4.UpdateTestResult(TestResult.FAIL);
                                            }
                                            // The reply's start time is reported in milliseconds,
                                            // together with the reply's message type.
                                            qITestResult4.UpdateTestDesc("Received " + respRPPacket.msgType + " response for SRQ/fsk packet at " + StaticHelpers.FormatTime(respRPPacket.dStartTime, Units.MILLI));
                                        }
                                        else
                                        {
                                            validresponse = false;
                                            qITestResult4.UpdateTestResult(TestResult.FAIL);
                                            qITestResult4.UpdateTestDesc("No response was generated for SRQ/fsk data packet, verify the setup and rerun");
                                        }
                                        // Result 4 is recorded whether or not a reply was found.
                                        testCase.TestResultObject.AddTest(qITestResult4, true);
                                        if (validresponse)
                                        {
                                            QIMsg rpMsg = null;
                                            // Returns the received power packet from the
                                            // calibration phase and, through rpMsg, its response.
                                            // rpMsg.dStopTime bounds the DMA window and is the
                                            // timestamp stored with each measurement.
                                            QIMsg PowerPacket = ObjComm.objhelper.GetReceivedPowerPacket1_WithResponse(calibrationPhase.qIMsgs, out rpMsg);
                                            if (rpMsg != null)
                                            {
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, string.Format(" STart time Considered for DMA3 data is {0}", rpMsg.dStopTime.ToString()));

                                                QISignalLane qISignalLane = new QISignalLane();
                                                double mean_t1t2 = 0, std_fop = 0, std_fmod = 0;
                                                // DMA1 builds FSK eye data from the data stream.
                                                // Every other mode, DMA3 included, measures the
                                                // waveform file at outloaction.
                                                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.DMA1)
                                                {
                                                    // A missing power packet in DMA1 mode aborts with a
                                                    // single sub-result, since the window end cannot be
                                                    // taken from it.
                                                    if (PowerPacket != null)
                                                    {
                                                        // Measurements go on only when CheckForErrorResponse
                                                        // returns false for the power packet. Otherwise this
                                                        // branch adds no sub-result.
                                                        if (!ObjComm.objhelper.CheckForErrorResponse(PowerPacket, testCase))
                                                        {
                                                            DataStreamService dataStreamService = DataStreamService.getDatastreamerServiceObj(false);
                                                            // Eye data is formatted between rpMsg.dStopTime and
                                                            // PowerPacket.dStartTime. It is then measured only
                                                            // if it holds at least one time period.
                                                            dataStreamService.FormatFSKEyeData(rpMsg.dStopTime, PowerPacket.dStartTime, out fSKEyeData);
                                                            // A null result or an empty set of time periods
                                                            // means no DMA data was captured. The test then
                                                            // aborts with one sub-result instead of being
                                                            // measured.
                                                            if (fSKEyeData != null && fSKEyeData.Timeperiods.Count > 0)
                                                            {
                                                                // The eye data is passed to the measurement
                                                                // directly, so the DMA1 path uses no waveform file
                                                                // reading or edge crossing step.
                                                                qISignalLane.GetFrequencyModulationDepth(-15, out mean_t1t2, out std_fop, out std_fmod, ModuleHelperTPR.scopeModeOfRun, fSKEyeData);
                                                                // The returned difference is negated before the
                                                                // range check. For example, 45.0 becomes -45.0,
                                                                // which lies within -63.25 to -30.25 and passes.
                                                                // 20.0 becomes -20.0, which is above -30.25 and
                                                                // fails. Both limits are inclusive.
                                                                mean_t1t2 = -mean_t1t2;
                                                                if (mean_t1t2 >= -63.25 && mean_t1t2 <= -30.25)
                                                                    qITestResult1.UpdateTestResult(TestResult.PASS);
                                                                else
                                                                    qITestResult1.UpdateTestResult(TestResult.FAIL);

                                                                qITestResult1.UpdateTestDesc("Difference of the average cycle lengths is :" + mean_t1t2.ToString("#0.0#") + "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]");
                                                                // Each measurement is stored with rpMsg.dStopTime as
                                                                // text, and rpMsg is non-null on this path, so the
                                                                // null fallback is never taken here.
                                                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.DifferenceOfTheAvgCycleLengths, rpMsg != null ? rpMsg.dStopTime.ToString() : null, mean_t1t2, Measurement_Unit.Amps, Measurement_Unit_Prefix.nano));

                                                                // Both standard deviations pass at 8 or less,
                                                                // inclusive: 8.0 passes and 8.01 fails.
                                                                if (std_fop <= 8)
                                                                    qITestResult2.UpdateTestResult(TestResult.PASS);
                                                                else
                                                                    qITestResult2.UpdateTestResult(TestResult.FAIL);

                                                                qITestResult2.UpdateTestDesc("standard deviation of f_op is :" + std_fop.ToString("#0.0#") + "ns Limit :[<=8ns]");
                                                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.StandardDeviationOfF_Op, rpMsg != null ? rpMsg.dStopTime.ToString() : null, std_fop, Measurement_Unit.Amps, Measurement_Unit_Prefix.nano));

                                                                if (std_fmod <= 8)
                                                                    qITestResult3.UpdateTestResult(TestResult.PASS);
                                                                else
                                                                    qITestResult3.UpdateTestResult(TestResult.FAIL);

                                                                qITestResult3.UpdateTestDesc("standard deviation of f_mod is :" + std_fmod.ToString("#0.0#") + "ns Limit :[<=8ns]");
                                                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.StandardDeviationOfF_Op, rpMsg != null ? rpMsg.dStopTime.ToString() : null, std_fmod, Measurement_Unit.Amps, Measurement_Unit_Prefix.nano));

                                                                // The three results are added together only after
                                                                // all of them are judged. An exception while
                                                                // measuring therefore leaves none of them recorded,
                                                                // while result 4 stays.
                                                                testCase.TestResultObject.AddTest(qITestResult1, true);
                                                                testCase.TestResultObject.AddTest(qITestResult2, true);
                                                                testCase.TestResultObject.AddTest(qITestResult3, true);
                                                            }
                                                            else
                                                            {
                                                                // Aborted sub-result numbered 0. The early return
                                                                // skips results 1 to 3 entirely.
                                                                QITestResult qITestResult5 = new QITestResult("Unable to capture DMA data, verify setup and rerun",0);
                                                                qITestResult5.UpdateTestResult(TestResult.Aborted);
                                                                testCase.TestResultObject.AddTest(qITestResult5, true);
                                                                return blRetVal;

                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        QITestResult qITestResult5 = new QITestResult("Measurement data not found, verify setup and rerun",0);
                                                        qITestResult5.UpdateTestResult(TestResult.Aborted);
                                                        testCase.TestResultObject.AddTest(qITestResult5, true);
                                                        return blRetVal;

                                                    }
                                                }
                                                else
                                                {

                                                    // The waveform file is read with the value 45. Edge
                                                    // crossings are then found between the signal's high
                                                    // and low values across the whole buffer, from index
                                                    // 0 to its length, before the modulation depth is
                                                    // computed from them.
                                                    qISignalLane.ReadSignal(outloaction, 45);
                                                    qISignalLane.UpdateEdgeCrossings(qISignalLane.m_Signal.HighValue, qISignalLane.m_Signal.LowValue, 0, qISignalLane.m_Signal.DataChunkBuffer.Length);

                                                    // In the waveform branch the three measurements are
                                                    // judged and recorded as in the DMA1 branch above.
                                                    qISignalLane.GetFrequencyModulationDepth(-15, out mean_t1t2, out std_fop, out std_fmod, ModuleHelperTPR.scopeModeOfRun);
                                                    mean_t1t2 = -mean_t1t2;
                                                    if (mean_t1t2 >= -63.25 && mean_t1t2 <= -30.25)
                                                        qITestResult1.UpdateTestResult(TestResult.PASS);
                                                    else
                                                        qITestResult1.UpdateTestResult(TestResult.FAIL);
                                                    qITestResult1.UpdateTestDesc("Difference of the average cycle lengths is :" + mean_t1t2.ToString("#0.0#") + "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]");
                                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.DifferenceOfTheAvgCycleLengths, rpMsg != null ? rpMsg.dStopTime.ToString() : null, mean_t1t2, Measurement_Unit.Amps, Measurement_Unit_Prefix.nano));

                                                    if (std_fop <= 8)
                                                        qITestResult2.UpdateTestResult(TestResult.PASS);
                                                    else
                                                        qITestResult2.UpdateTestResult(TestResult.FAIL);
                                                    qITestResult2.UpdateTestDesc("standard deviation of f_op is :" + std_fop.ToString("#0.0#") + "ns Limit :[<=8ns]");
                                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.StandardDeviationOfF_Op, rpMsg != null ? rpMsg.dStopTime.ToString() : null, std_fop, Measurement_Unit.Amps, Measurement_Unit_Prefix.nano));

                                                    if (std_fmod <= 8)
                                                        qITestResult3.UpdateTestResult(TestResult.PASS);
                                                    else
                                                        qITestResult3.UpdateTestResult(TestResult.FAIL);
                                                    qITestResult3.UpdateTestDesc("standard deviation of f_mod is :" + std_fmod.ToString("#0.0#") + "ns Limit :[<=8ns]");
                                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.StandardDeviationOfF_Op, rpMsg != null ? rpMsg.dStopTime.ToString() : null, std_fmod, Measurement_Unit.Amps, Measurement_Unit_Prefix.nano));

                                                    testCase.TestResultObject.AddTest(qITestResult1, true);
                                                    testCase.TestResultObject.AddTest(qITestResult2, true);
                                                    testCase.TestResultObject.AddTest(qITestResult3, true);
                                                }
                                            }
                                            else
                                            {
                                                // Without a response to the received power packet
                                                // there is no start for the window, so the whole
                                                // test aborts and results 1 to 3 are never added.
                                                testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                                                testCase.TestResultObject.UpdateTestDesc("Unable to find RP/1 data packet");
                                            }
                                        }
                                        else
                                        {
                                            // Reached whenever validresponse is false, which
                                            // covers both a non-ACK reply and no reply; result 4
                                            // already records which one it was.
                                            testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                            testCase.TestResultObject.UpdateTestDesc("BSUT does not support FSK parameter as requested in SRQ/fsk packet");
                                        }
                                    }
                                    else
                                    {
                                        testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                                        testCase.TestResultObject.UpdateTestDesc("Unable to find SRQ/fsk data packet");
                                    }
                                }
                                else if (!(testCase.TestResultObject.TestResult == TestResult.PASS))
                                {
                                    testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                                    testCase.TestResultObject.UpdateTestDesc("Unable to find SRQ/rpr data packet.");
                                }
                            }
                            else
                            {
                                testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                                testCase.TestResultObject.UpdateTestDesc("Unable to enter Negotiation Phase");
                            }
                        }
                        else if (!(testCase.TestResultObject.TestResult == TestResult.PASS))
                        {
                            // A missing capture file aborts here. That happens, for example, when
                            // ExecuteTestcase skipped the capture because the scope was not
                            // connected.
                            testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                            testCase.TestResultObject.UpdateTestDesc("Unable to find log files, please verify setup and check once.");
                        }
                    }
                    else
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                        testCase.TestResultObject.UpdateTestDesc("Unable to enter Calibration Phase");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with the test ID and turns the test Aborted, for
                // instance an empty qIvalidationhelpers list. Sub-results added before the
                // exception stay in the result object.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + " -> ValidateTest()" + ex);
                testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                testCase.TestResultObject.UpdateTestDesc("Invalid Data received, Unable to calculate required measurements");
            }

            return blRetVal;
        }
        /// <summary>
        /// Builds the status list that ExecuteTestcase passes to waitforvalidMsgs. It holds a
        /// single element for a Configuration message decoded as a configuration packet, with one
        /// text for when the message has been seen and one for when it has not.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msg = new List<StatusMessageElement>();

            StatusMessageElement sm_1 = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.ConfigurationPacket, null);
            sm_1.strReceivedExpData = "Tester Sent Configuration Message";
            sm_1.strNotreceivedExpData = "Tester yet to Send Configuration Message, please adjust the coil !";
            msg.Add(sm_1);

            // The one-element list and the count 1 are wrapped into the StatusMessage returned to
            // the caller.
            StatusMessage msgData = new StatusMessage(msg, 1);
            return msgData;
        }
        #endregion
    }
}
