/*
 * Runs an FSK frequency-modulation compliance check. ExecuteTestcase selects the communication
 * modulation coil, requests FSK through an extended command list, captures the exchange and stores
 * in outloaction where the signal data lives. ValidateTest later reads the stored messages and
 * that path. ModuleHelperTPR.scopeModeOfRun picks the capture route: DMA or throughput mode
 * through the tester, or a connected Tek scope saving a .wfm waveform. Validation finds the
 * Calibration phase holding the SRQ/fsk packet and the Negotiation phase before it, and checks
 * that the FSK request was acknowledged. It then measures the average cycle-length difference and
 * two standard deviations, from DMA eye data in DMA mode and from the waveform file otherwise.
 */
using AppFrameWork;
using TelroTra;
using LordeLix;
using PacketModuleLib;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Frequency_shift_keying_Tests
{
    public class MP_TX_COM_MOD_TC4_frequency_modulation : TCExecutionAbstract
    {
        /// <summary>
        /// Path of the captured signal data, written by ExecuteTestcase on its capture paths and
        /// read by ValidateTest, which needs the file to exist before any measurement.
        /// </summary>
        private string outloaction = "";
        /// <summary>
        /// Short name of the test case, used as the base name of the saved waveform file.
        /// </summary>
        string shortTestID = EnumHelper.GetTestCaseShortNameFromEnum(ComplianceTestEnum.mp_TX_COM_MOD_TC4);
        /// <summary>
        /// Returns false in every path; results are produced later by ValidateTest. Both capture
        /// routes follow the same order: select coil, start service, arm the packet trigger on
        /// SRQPriceInfo, start the V2.0 test case with the extra command list, ping, detection,
        /// wait, store messages, switch the trigger to MsgType.All, then stop the service.
        /// </summary>
        public override bool ExecuteTestcase()
        {

            bool retVal = false;

            if (this.testCase.TestResultObject.m_IsSelected)
            {
                // DMA and throughput modes capture through the tester; any other mode needs the
                // Tek scope connection checked below.
                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.DMAMode || ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.ThroughputMode)
                {
                    CoilType coilType = CoilType.MP_x_COM_MOD_COIL;
                    this.ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coilType, true, true);
                    this.ObjComm.Start_Service(this.testCase.TestId, null, false, 223);
                    this.ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.SRQPriceInfo, false, GeneralRequest.TRIGGER_REQ, SpecificRequest.ContinuousAnyMsg, 0, 0x00);
                    List<byte> CommandListAdditionalconfig = new List<byte>();
                    // The FSK command list is decoded from its enum entry and extended with the
                    // bytes 3 and 7 before it is passed to StartTestCase_V_1_3.
                    CommandListAdditionalconfig = this.ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.CommandListPtr_Verify_Frequecy_shift_keying_packet, -1);
                    CommandListAdditionalconfig.Add(3);
                    CommandListAdditionalconfig.Add(7);
                    this.ObjComm.StartTestCase_V_1_3(1, coilType, SectionID.ID_V2_High_Power_Area_5, true, true, CommandListAdditionalconfig, false, -1, true, 0, false, false, -1, QISpecVersion.qI_v2_0);
                    // Ping uses the baseline power coil, while detection uses the modulation coil
                    // selected above.
                    this.ObjComm.Pol_UserInteractions(TestAction.StartPing, CoilType.BaselinePowerCoil, true, true, false);
                    this.ObjComm.Pol_UserInteractions(TestAction.StartDetection, coilType, true, false, false);

                    // Waits with the five-minute timing parameter for the configuration message
                    // listed in AddStatusMsgs, then stores what arrived as the helper that
                    // ValidateTest reads as qIvalidationhelpers[0].
                    this.ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    this.qIvalidationhelpers.Add(new QIvalidationhelper(this.ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._default, coilType));

                    // DMA mode points outloaction at the DMA3 log named by the app controller.
                    // Throughput mode blocks on a dialog until the operator copies the waveform
                    // into DirSignalPath as the short test id with .wfm, and then uses that path.
                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.DMAMode)
                        outloaction = FWAppObj.FWHost.DirSignalPath + AppFrameWork.AppController.DMA3Filename + "_DMA3.log";
                    else
                    {
                        AppFrameWork.FWAppObj.FWHost.ShowMessage("Save CV+ connected channel waveform and copy file manually from scope Location to PC location " + "\n" + AppFrameWork.FWAppObj.FWHost.DirSignalPath +
                             " as " + shortTestID + ".wfm" + " \n" + " once copied click Ok", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);

                        this.outloaction = AppFrameWork.FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                    }
                    // Switches the packet trigger to MsgType.All once capture is done, before the
                    // service stops.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.All, false, GeneralRequest.TRIGGER_REQ, SpecificRequest.ContinuousAnyMsg, 0, 0x00);
                    this.ObjComm.Stop_Service(this.testCase.TestId, null, false);

                }
                else
                {
                    // Without a scope connection nothing is captured or stored; only an error
                    // dialog is shown.
                    if (ScopeControl.ScopeConnectionStatus)
                    {
                        CoilType coilType = CoilType.MP_x_COM_MOD_COIL;
                        this.ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coilType, true, true);
                        this.ObjComm.Start_Service(this.testCase.TestId, null, false, 223);

                        // Arms a single-shot scope acquisition ahead of the trigger and test
                        // start, so the waveform covers the exchange that follows.
                        ObjComm.ScopeObj.RunSingle();
                        ObjComm.ScopeObj.Wait();
                        this.ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.SRQPriceInfo, false, GeneralRequest.TRIGGER_REQ, SpecificRequest.ContinuousAnyMsg, 0, 0x00);
                        List<byte> CommandListAdditionalconfig = new List<byte>();
                        CommandListAdditionalconfig = this.ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.CommandListPtr_Verify_Frequecy_shift_keying_packet, -1);
                        CommandListAdditionalconfig.Add(3);
                        CommandListAdditionalconfig.Add(7);
                        this.ObjComm.StartTestCase_V_1_3(1, coilType, SectionID.ID_V2_High_Power_Area_5, true, true, CommandListAdditionalconfig, false, -1, true, 0, false, false, -1, QISpecVersion.qI_v2_0);
                        this.ObjComm.Pol_UserInteractions(TestAction.StartPing, CoilType.BaselinePowerCoil, true, true, false);
                        this.ObjComm.Pol_UserInteractions(TestAction.StartDetection, coilType, true, false, false);

                        this.ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        this.qIvalidationhelpers.Add(new QIvalidationhelper(this.ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._default, coilType));

                        AppFrameWork.FWAppObj.FWHost.ShowMessage("Verify scope acquired signal or not, if not yet acquired, "  + "remove and place the coil again." +"\n" +" once captured click OK");
                        // SaveSignal tries to copy the waveform under the short test id and set
                        // outloaction. When it returns false, the operator copies the file by hand
                        // and the expected .wfm path in DirSignalPath is used instead.
                        if(!ObjComm.ScopeObj.SaveSignal("1", shortTestID, out this.outloaction))
                        {
                            AppFrameWork.FWAppObj.FWHost.ShowMessage("Unable to Copy scope waveform automatically,"+ "\n " +  "Save CV+ connected channel waveform and copy file manually from scope Location to PC location " + "\n" + AppFrameWork.FWAppObj.FWHost.DirSignalPath +
                            " as "+ shortTestID + ".wfm"+ " \n" +" once copied click Ok");

                            this.outloaction = AppFrameWork.FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                        }
                        ObjComm.ScopeObj.Wait();
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.All, false, GeneralRequest.TRIGGER_REQ, SpecificRequest.ContinuousAnyMsg, 0, 0x00);
                        this.ObjComm.Stop_Service(this.testCase.TestId, null, false);
                    }
                    else
                        AppFrameWork.FWAppObj.FWHost.ShowMessage("Unable to Connect Tek Scope, Please verify Setup and make sure to install tekvisa software in testing PC and in Scope turn ON TekVisa LAN Server control then Try again.");

                }
            }
            return retVal;
        }
        
        /// <summary>
        /// NOT_EXECUTED becomes NA and stops here, and a result already at PASS skips every check.
        /// Otherwise four sub-tests are prepared and filled only as far as each lookup succeeds,
        /// and the first missing item sets the overall PartiallyPass or FAIL text. Any exception,
        /// including indexing qIvalidationhelpers[0] when execution stored no helper, ends in
        /// PartiallyPass with an invalid-data message. Returns false in every path.
        /// </summary>
        public override bool ValidateTest()
        {
            bool retVal = false;
            try
            {
                if (this.testCase.TestResultObject.TestResult == TestResult.NOT_EXECUTED)
                {
                    this.testCase.TestResultObject.TestResult = TestResult.NA;
                    return false;
                }
                if (this.testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    QITestResult subTestResult = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Difference of the average cycle lengths", 1);
                    QITestResult subTestResult1 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : standard deviation of f_op", 2);
                    QITestResult subTestResult2 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : standard deviation of f_mod", 3);
                    QITestResult subTestResult3 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Validate SRQ/fsk data packet fields", 4);
                   
                        bool ReceivedResonse = false;
                        // Despite its name, this is the Calibration phase that holds an
                        // SRQPriceInfo message decoded as the V2.0 SRQ/fsk packet.
                        QIPhaseControl qiPhaseControl_NegotiationPhase = this.ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(this.qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Calibration_Phase, MsgType.SRQPriceInfo, -1, MsgDecodedEnum.V_2_0_SRQfskPacket, false);
                       
                        if (qiPhaseControl_NegotiationPhase != null)
                        {
                            // The signal file must exist even in DMA mode, where the measurements
                            // themselves come from the data stream service.
                            if (File.Exists(outloaction))
                            {
                                FSKEyeData fSKEyeData = new FSKEyeData();
                                // Searches backwards from the Calibration phase's index for the
                                // Negotiation phase, where the SRQ requests and the FSK
                                // acknowledgement are looked up.
                                QIPhaseControl qiPhaseControl_PingPhase = this.ObjComm.objhelper.GetPreviousQIPhase(this.qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase, qiPhaseControl_NegotiationPhase.index);
                                if (qiPhaseControl_PingPhase != null)
                                {
                                    // The SRQ/rpr and SRQ/fsk requests are both Simple_SRQ
                                    // specific requests, told apart by the last argument, 2 and 3.
                                    // The rpr request must be found before the fsk request is
                                    // checked.
                                    QIMsg qIMsg_rpr = this.ObjComm.objhelper.GetExpectedQIMessage(qiPhaseControl_PingPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.Simple_SRQ, 2);
                                    if (qIMsg_rpr != null)
                                    {
                                        QIMsg qIMsg_fsk = this.ObjComm.objhelper.GetExpectedQIMessage(qiPhaseControl_PingPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.Simple_SRQ, 3);
                                        if (qIMsg_fsk != null)
                                        {
                                            // Field checks go into subTestResult3 first; the
                                            // response check that follows also updates its result
                                            // and description.
                                            this.ObjComm.objhelper.VerifySpecificRequest_V2_0(subTestResult3, qIMsg_fsk, 3);

                                            // Only an RPFskAck reply counts as support. Any other
                                            // reply type, or no reply, fails sub-test 4 and leads
                                            // to an overall FAIL stating that the BSUT does not
                                            // support the requested FSK parameter.
                                            QIMsg qIMsg_rpr_reply = this.ObjComm.objhelper.GetQImessageResponse(qiPhaseControl_PingPhase.qIMsgs, qIMsg_fsk, MsgDecodedEnum.V_2_0_FskAck);

                                            if (qIMsg_rpr_reply != null)
                                            {
                                                if (qIMsg_rpr_reply.msgType == MsgType.RPFskAck)
                                                {
                                                    ReceivedResonse = true;
                                                    subTestResult3.UpdateTestResult(TestResult.PASS);
                                                }
                                                else
                                                {
                                                    ReceivedResonse = false;
                                                    subTestResult3.UpdateTestResult(TestResult.FAIL);
                                                }
                                                subTestResult3.UpdateTestDesc(string.Format("Received {0} response for SRQ/fsk packet at {1}", qIMsg_rpr_reply.msgType, StaticHelpers.FormatTime(qIMsg_rpr_reply.dStartTime)));
                                            }
                                            else
                                            {
                                                ReceivedResonse = false;
                                                subTestResult3.UpdateTestResult(TestResult.FAIL);
                                                subTestResult3.UpdateTestDesc("No response was generated for SRQ/fsk data packet, verify the setup and rerun");
                                            }
                                            this.testCase.TestResultObject.AddTest(subTestResult3, true);

                        
                                            if (ReceivedResonse)
                                            {

                                                QIMsg qiMsg = this.ObjComm.objhelper.GetExpectedQIMessage(qiPhaseControl_NegotiationPhase.qIMsgs, MsgType.SRQPriceInfo, MsgDecodedEnum.V_2_0_SRQfskPacket, 1);
                                                QIMsg receivedPowerPkt = null;
                                                // Returns the response to the RP/1 packet and hands
                                                // back the RP/1 packet itself through the out
                                                // parameter; the RP/1 stop time starts the
                                                // measurement window and timestamps every
                                                // measurement.
                                                QIMsg rpfsk = this.ObjComm.objhelper.GetReceivedPowerPacket1_WithResponse(qiPhaseControl_NegotiationPhase.qIMsgs, out receivedPowerPkt);
                                                if (receivedPowerPkt != null)
                                                {
                                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format(" STart time Considered for DMA3 data is {0}", receivedPowerPkt.dStopTime));

                                                    List<FSKEyeData> _data = new List<FSKEyeData>();
                                                    QISignalLane qiSignalLane = new QISignalLane();
                                                    double _periodTimeAvg = 0;
                                                    double _pktSTDDeviation = 0;
                                                    double _bitSTDDeviation = 0;

                                                    // DMA-3 Logic.
                                                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.DMAMode)
                                                    {
                                                        if (rpfsk != null)
                                                        {
                                                            // When CheckForErrorResponse flags the response, no
                                                            // measurement sub-tests are added on this path.
                                                            if (!(this.ObjComm.objhelper.CheckForErrorResponse(rpfsk, this.testCase)))
                                                            {
                                                                
                                                                DataStreamService dataStreamService = DataStreamService.getDatastreamerServiceObj();
                                                                // The eye data spans from the end of the RP/1 packet
                                                                // to the start of its response. A null result or an
                                                                // empty Timeperiods list adds a PartiallyPass
                                                                // sub-test and returns.
                                                                dataStreamService.FormatFSKEyeData(receivedPowerPkt.dStopTime, rpfsk.dStartTime, out fSKEyeData);
                                                                if (fSKEyeData != null && fSKEyeData.Timeperiods.Count > 0)
                                                                {
                                                                    // Derives the average cycle-length difference and
                                                                    // the packet and bit standard deviations from the
                                                                    // eye data, all reported in nanoseconds. For
                                                                    // example, 265.3 ns lies in [249, 282] and passes,
                                                                    // while 290 ns fails; each deviation passes at 20 ns
                                                                    // or less, so 18.4 passes and 20.1 fails.
                                                                    qiSignalLane.GetFrequencyModulationDepth(125, out _periodTimeAvg, out _pktSTDDeviation, out _bitSTDDeviation, ModuleHelperTPR.scopeModeOfRun, fSKEyeData);
                                                                    if (_periodTimeAvg >= 249 && _periodTimeAvg <= 282)
                                                                    {
                                                                        subTestResult.UpdateTestResult(TestResult.PASS);
                                                                    }
                                                                    else
                                                                        subTestResult.UpdateTestResult(TestResult.FAIL);

                                                                    subTestResult.UpdateTestDesc("Difference of the average cycle lengths is :"+_periodTimeAvg.ToString("#0.0#")+"ns, Limit: [249 ns ≤ 𝑇1 − 𝑇2 ≤ 282 ns]");
                                                                    // The average is recorded as a DMA measurement and
                                                                    // both deviations as bit/packet measurements, each
                                                                    // with the NANO prefix.
                                                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.DMA_Measurements, receivedPowerPkt != null ? receivedPowerPkt.dStopTime.ToString() :null, _periodTimeAvg, Measurement_Unit.TIME_MEASUREMENT, Measurement_Unit_Prefix.NANO)); 

                                                                    if (_pktSTDDeviation <= 20)
                                                                        subTestResult1.UpdateTestResult(TestResult.PASS);
                                                                    else
                                                                        subTestResult1.UpdateTestResult(TestResult.FAIL);

                                                                    subTestResult1.UpdateTestDesc("standard deviation of f_op is :" + _pktSTDDeviation.ToString("#0.0#") + "ns Limit :[<=20ns]");
                                                                     testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.BitTPacket_Measurements, receivedPowerPkt != null ? receivedPowerPkt.dStopTime.ToString() : null, _pktSTDDeviation, Measurement_Unit.TIME_MEASUREMENT, Measurement_Unit_Prefix.NANO));

                                                                    if (_bitSTDDeviation <= 20)
                                                                        subTestResult2.UpdateTestResult(TestResult.PASS);
                                                                    else
                                                                        subTestResult2.UpdateTestResult(TestResult.FAIL);

                                                                    subTestResult2.UpdateTestDesc("standard deviation of f_mod is :" + _bitSTDDeviation.ToString("#0.0#") + "ns Limit :[<=20ns]");
                                                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.BitTPacket_Measurements, receivedPowerPkt != null ? receivedPowerPkt.dStopTime.ToString() : null, _bitSTDDeviation, Measurement_Unit.TIME_MEASUREMENT, Measurement_Unit_Prefix.NANO));

                                                                    // The three measurement sub-tests are added only
                                                                    // after all are judged, following sub-test 4, which
                                                                    // was added earlier.
                                                                    this.testCase.TestResultObject.AddTest(subTestResult, true);
                                                                    this.testCase.TestResultObject.AddTest(subTestResult1, true);
                                                                    this.testCase.TestResultObject.AddTest(subTestResult2, true);

                                                                }
                                                                else
                                                                {
                                                                    QITestResult subTestResult5 = new QITestResult("Unable to capture DMA data, verify setup and rerun");
                                                                    subTestResult5.UpdateTestResult(TestResult.PartiallyPass);
                                                                    this.testCase.TestResultObject.AddTest(subTestResult5, true);
                                                                    return retVal;
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // With no response to RP/1 there is no window end,
                                                            // so this path reports missing measurement data and
                                                            // returns.
                                                            QITestResult subTestResult4 = new QITestResult("Measurement data not found, verify setup and rerun");
                                                            subTestResult4.UpdateTestResult(TestResult.PartiallyPass);
                                                            this.testCase.TestResultObject.AddTest(subTestResult4, true);
                                                            return retVal;
                                                        }
                                                    }
                                                    else// scope BMA logic
                                                    {
                                                        // In scope mode the measurement is computed from the
                                                        // saved waveform, checked against the same limits
                                                        // and recorded as in DMA mode.
                                                        qiSignalLane.ReadSignal(this.outloaction, 45);
                                                        // Edge crossings are computed over the whole loaded
                                                        // buffer, from index 0 to its length, between the
                                                        // signal's high and low values.
                                                        qiSignalLane.UpdateEdgeCrossings(qiSignalLane.m_Signal.HighValue, qiSignalLane.m_Signal.LowValue, 0, qiSignalLane.m_Signal.DataChunkBuffer.Length);

                                                        // Called without eye data, so the three measures
                                                        // come from the edge crossings just computed.
                                                        qiSignalLane.GetFrequencyModulationDepth(125, out _periodTimeAvg, out _pktSTDDeviation, out _bitSTDDeviation, ModuleHelperTPR.scopeModeOfRun);

                                                        subTestResult.UpdateTestResult((_periodTimeAvg >= 249 && _periodTimeAvg <= 282) ? TestResult.PASS : TestResult.FAIL);
                                                        subTestResult.UpdateTestDesc("Difference of the average cycle lengths is :" + _periodTimeAvg.ToString("#0.0#") + "ns, Limit: [249 ns ≤ 𝑇1 − 𝑇2 ≤ 282 ns]");
                                                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.DMA_Measurements, receivedPowerPkt != null ? receivedPowerPkt.dStopTime.ToString() : null, _periodTimeAvg, Measurement_Unit.TIME_MEASUREMENT, Measurement_Unit_Prefix.NANO));
                                                        subTestResult1.UpdateTestResult(_pktSTDDeviation <= 20 ? TestResult.PASS : TestResult.FAIL);
                                                        subTestResult1.UpdateTestDesc("standard deviation of f_op is :" + _pktSTDDeviation.ToString("#0.0#") + "ns Limit :[<=20ns]");
                                                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.BitTPacket_Measurements, receivedPowerPkt != null ? receivedPowerPkt.dStopTime.ToString() : null, _pktSTDDeviation, Measurement_Unit.TIME_MEASUREMENT, Measurement_Unit_Prefix.NANO));
                                                        subTestResult2.UpdateTestResult(_bitSTDDeviation <= 20 ? TestResult.PASS : TestResult.FAIL);
                                                        subTestResult2.UpdateTestDesc("standard deviation of f_mod is :" + _bitSTDDeviation.ToString("#0.0#") + "ns Limit :[<=20ns]");
                                                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.BitTPacket_Measurements, receivedPowerPkt != null ? receivedPowerPkt.dStopTime.ToString() : null, _bitSTDDeviation, Measurement_Unit.TIME_MEASUREMENT, Measurement_Unit_Prefix.NANO));

                                                        this.testCase.TestResultObject.AddTest(subTestResult, true);
                                                        this.testCase.TestResultObject.AddTest(subTestResult1, true);
                                                        this.testCase.TestResultObject.AddTest(subTestResult2, true);
                                                    }
                                                }
                                                else
                                                {
                                                    // The RP/1 packet is the window start; without it
                                                    // the case ends as PartiallyPass.
                                                    this.testCase.TestResultObject.UpdateTestResult(TestResult.PartiallyPass);
                                                    this.testCase.TestResultObject.UpdateTestDesc("Unable to find RP/1 data packet.");
                                                }

                                            }
                                            else
                                            {
                                                this.testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                                this.testCase.TestResultObject.UpdateTestDesc("BSUT does not support FSK parameter as requested in SRQ/fsk packet");
                                            }
                                        }
                                        else
                                        {
                                            this.testCase.TestResultObject.UpdateTestResult(TestResult.PartiallyPass);
                                            this.testCase.TestResultObject.UpdateTestDesc("Unable to find SRQ/fsk data packet");
                                        }
                                    }
                                    else
                                    {
                                        this.testCase.TestResultObject.UpdateTestResult(TestResult.PartiallyPass);
                                        this.testCase.TestResultObject.UpdateTestDesc("Unable to find SRQ/rpr data packet");
                                    }

                                }
                                else
                                {
                                    this.testCase.TestResultObject.UpdateTestResult(TestResult.PartiallyPass);
                                    this.testCase.TestResultObject.UpdateTestDesc("Unable to enter Negotiation phase.");
                                }
                            }
                            else
                            {
                                // A missing signal file is reported as PartiallyPass with a hint
                                // to check the setup.
                                if (testCase.TestResultObject.TestResult != TestResult.PASS)
                                {
                                    this.testCase.TestResultObject.UpdateTestResult(TestResult.PartiallyPass);
                                    this.testCase.TestResultObject.UpdateTestDesc("Unable to find log files, please verify setup and check once.");
                                }

                            }
                        }
                        else
                        {
                            this.testCase.TestResultObject.UpdateTestResult(TestResult.PartiallyPass);
                            this.testCase.TestResultObject.UpdateTestDesc("Unable to enter Calibration phase.");
                        }

                    
                }

            }
            catch (Exception msg)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + " -> ValidateTest()" + msg);

                this.testCase.TestResultObject.UpdateTestResult(TestResult.PartiallyPass);
                this.testCase.TestResultObject.UpdateTestDesc("Invalid Data received, Unable to calculate required measurements");
            }
            return retVal;

        }
        public StatusMessage AddStatusMsgs()
        {
            // Lists the single message type the five-minute wait in ExecuteTestcase looks for,
            // RPFlashingStart, with operator texts for the received and not-yet-received states.
            List<StatusMessageElement> statusMsgs = new List<StatusMessageElement>();

            StatusMessageElement e1 = new StatusMessageElement(MsgType.RPFlashingStart, false);
            e1.strReceivedExpData = "Tester Sent Configuration Message";
            e1.strNotreceivedExpData = "Tester yet to Send Configuration Message, please adjust the coil !";
            statusMsgs.Add(e1);

            StatusMessage m_statusmsgs = new StatusMessage(statusMsgs);

            return m_statusmsgs;
        }
    }
}
