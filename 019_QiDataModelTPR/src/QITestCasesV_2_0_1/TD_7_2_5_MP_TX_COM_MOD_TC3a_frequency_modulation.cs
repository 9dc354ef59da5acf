/*
 * Runs and grades a frequency-modulation compliance check. ExecuteTestcase drives the tester and
 * scope through the calibration-coil sequence, and ValidateTest then judges what was captured.
 * ExecuteTestcase stores the decoded message log in qIvalidationhelpers and the waveform or log
 * path in outloaction; ValidateTest reads both, so it must run afterwards on the same instance.
 * Validation first requires that the SRQ/fsk request was acknowledged, then measures the signal
 * around the RP/1 packet for a cycle-length difference and two standard deviations, each against a
 * fixed limit. In offline mode a non-PASS outcome triggers a second measurement from the full
 * coil-voltage samples.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using TelroTra;
using LordeLix;
using System.IO;
using System.Windows.Forms;

/// <summary>
///                                                                               -Rev 9.2.0
/// 7.2.5 Two independent amplitude modulation methods
/// 
/// PURPOSE: 
/// To verify that the modulated signal conforms to the two independent modulation method parameters, 𝑇1 and 𝑇2, from WPC 1.5 compliant BSUT. 
/// 
/// TEST SETUP:
/// Calibration coil
/// 
/// TEST PROCEDURE: 
/// 
/// Test applicable to BSUT with P_Tx potential <15 W only.
/// Setup the QI Test Platform with Calibration Coil as per Figure-7.2.1.1.
/// Disable Response Delay Limit limit (RDLx).
/// Start to monitor the connected channel for 25ms.
/// Place the BSUT on calibration test coil setup.
/// Enter Negotiation phase.
/// Tabulate the error messages sent by the BSUT in Negotiation phase as per Test procedure Appendix A.15.2.
///  Power Transfer (Modulate Mod=0) phase followed by Power Transfer 
/// (Modulate Mod=1)
/// Sequence during Power Transfer Phase. 
/// update the test result accordingly.
/// </summary>
namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    /// <summary>
    /// One test case object holds the tester connection, the collected message snapshots and the
    /// capture file path between the execute and validate calls.
    /// </summary>
    public class TD_7_2_5_MP_TX_COM_MOD_TC3a_frequency_modulation: iTestCase
    {
        /// <summary>
        /// Tester communication object obtained in the constructor; every tester, scope and polling
        /// call in both methods goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Message snapshots added by ExecuteTestcase; ValidateTest only ever reads element 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Exposes the same object as testObj; the methods use both names for it interchangeably.
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        /// <summary>
        /// Path of the capture that ValidateTest checks with File.Exists: a DMA3 log in offline
        /// mode, otherwise a .wfm file saved by the scope or copied by the user.
        /// </summary>
        string outloaction = "";
        /// <summary>
        /// Short name of this test case, used as the waveform file name both in SaveSignal and in
        /// the manual-copy prompts.
        /// </summary>
        private string shortTestID = EnumHelper.GetTestCaseShortNameFromEnum(ComplianceTestEnum.TD_7_2_5_MP_TX_COM_MOD_TC3a_frequency_modulation);
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        /// <summary>
        /// Starts with an empty snapshot list, so ValidateTest has nothing at index 0 unless
        /// ExecuteTestcase added a snapshot first.
        /// </summary>
        public TD_7_2_5_MP_TX_COM_MOD_TC3a_frequency_modulation()
        {
            // The false argument is passed as-is to the shared configuration factory; the returned
            // object is kept for the life of this test case.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Runs the capture sequence for applicable profiles and records NA for the others; _err is
        /// never changed, so the return value is false on every path.
        /// </summary>
        public Boolean ExecuteTestcase()
        {
            Boolean _err = false;
            // Applicability: a CARRGEN transmitter runs only with potential power below 15 (12
            // runs, 15 gets NA), while a PLUS transmitter runs at any power.
            if ((QIHelper._dutProfile == DutProfile.E_MP_TX_CARRGEN && CommonHelper.PotentialPowerValue < 15) || QIHelper._dutProfile == DutProfile.E_MP_TX_PLUS)
            {
                // A case that is not selected is skipped with no result written, unlike the NA
                // path below.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // Automated and offline runs share this branch, which never touches the scope
                    // directly; only the else branch arms and saves a scope capture.
                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.AutomatedMode || ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.OfflineMode)
                    {

                        // Act Tester sketch
                        CoilType cType = CoilType.PrimaryHalfSizedCalibrationCoil;
                        // The half-sized calibration coil is selected before the service starts,
                        // and the same coil type is passed on to the test start, the low-current
                        // step and the snapshot.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(cType);
                        ObjComm.Start_Service(testObj.TestId);
                        // Register packets
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false,MsgType.PowerTransfer_FreqModulationPkt_1, false, GeneralRequest.SIG_STRENGTH_PKT, SpecificRequest.LOWER_LIMIT, 0, 0);
                        // Start QI test and Polling messages
                        List<byte> polrequests = new List<byte>();
                        // Poll list built from the decoded request bytes for this section, with
                        // two more request bytes appended after them.
                        polrequests = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TD_7255FrequencyModulation);
                        polrequests.Add(0x03);
                        polrequests.Add(0x0f);
                        // Starts the section on the calibration coil with the poll list built
                        // above; the remaining flags and counts are passed through unchanged.
                        ObjComm.StartTestCase_V_1_3(1, cType , SectionID.TD_7255FrequencyModulation,true,true, polrequests, false,-1,true,0,false,false ,-1);
                        //phase calculation completed, decide modulating method
                        ObjComm.Pol_UserInteractions(TestAction.High_Current, CoilType.PrimaryFullSizedWPCOmniDirectionalCoil, true, true, false);
                        // Start Test Polling
                        ObjComm.Pol_UserInteractions(TestAction.Low_Current, cType, true);
                        // Waits with the five-minute timing value, passing the
                        // Configuration-acknowledgement expectation built by AddStatusMsgs and the
                        // firmware update count.
                        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // Snapshots all updated messages into a helper; since ValidateTest reads
                        // only index 0, a second run on the same instance adds a helper that
                        // validation never reads.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TD_7255_FrequencyModulation, cType));

                        // DMA3 log need to be located, so depending on the selection of mode of configuration , the files should be selected.
                        if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.OfflineMode)
                            outloaction = FWAppObj.FWHost.DirSignalPath + AppController.DMA3Filename + "_DMA3.log";
                        else
                        {
                            // Offline runs point outloaction at the DMA3 log, while automated runs
                            // wait for the user to copy the waveform into DirSignalPath under
                            // shortTestID and then assume it sits there.
                            FWAppObj.FWHost.ShowMessage("Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n"
                                + FWAppObj.FWHost.DirSignalPath + " as "+ shortTestID +".wfm \n once copied click Ok", "", "",
                                MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                            // This path is not checked here; if the user never copied the file,
                            // File.Exists in ValidateTest fails and the case becomes
                            // ManualOverride.
                            outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                        }

                        // Stop capture signal
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false);
                        // tester Sketch Quits here(don't uncomment)

                        ObjComm.Stop_Service(testObj.TestId);

                    }
                    else     // if we are in online mode, then only we need to do setting scope parameters and captuing the message
                    {
                        // Without a scope connection only an informational message is shown, so no
                        // snapshot is added and outloaction keeps its previous value.
                        if (ScopeControl.ScopeConnectionStatus)
                        {
                            // Act Tester sketch
                            CoilType cType = CoilType.PrimaryHalfSizedCalibrationCoil;
                            // Online mode repeats the automated sequence but arms the scope for a
                            // single acquisition and waits on it before packets are registered and
                            // the test starts.
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(cType);
                            ObjComm.Start_Service(testObj.TestId);
                            // Start the scope capture
                            ObjComm.ScopeObj.RunSingle();
                            ObjComm.ScopeObj.Wait();
                            // Register packets
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false,MsgType.PowerTransfer_FreqModulationPkt_1, false, GeneralRequest.SIG_STRENGTH_PKT, SpecificRequest.LOWER_LIMIT, 0, 0);
                            // Start QI test and Polling messages
                            List<byte> polrequests = new List<byte>();
                            // Same poll list as the automated branch: decoded section requests
                            // plus the two appended bytes.
                            polrequests = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TD_7255FrequencyModulation);
                            polrequests.Add(0x03);
                            polrequests.Add(0x0f);
                            ObjComm.StartTestCase_V_1_3(1, cType, SectionID.TD_7255FrequencyModulation,true,true, polrequests, false, -1, true, 0, false, false, -1);
                            //phase calculation completed, decide modulating method
                            ObjComm.Pol_UserInteractions(TestAction.High_Current, CoilType.PrimaryFullSizedWPCOmniDirectionalCoil, true, true, false);
                            // Start Test Polling
                            ObjComm.Pol_UserInteractions(TestAction.Low_Current, cType, true);
                            // Same wait and snapshot as the automated branch, so ValidateTest sees
                            // the same message layout in either mode.
                            ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TD_7255_FrequencyModulation, cType));
                            // The user confirms the acquisition before saving, because SaveSignal
                            // is attempted only once.
                            FWAppObj.FWHost.ShowMessage("Verify scope acquired signal or not, if not yet acquired, remove and place the coil again.\n once captured click OK", null, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                            // SaveSignal stores channel 1 under shortTestID and returns the saved
                            // path through outloaction; on false the user copies the file by hand
                            // and the fixed DirSignalPath path is used instead.
                            if (!ObjComm.ScopeObj.SaveSignal("1", shortTestID, out outloaction))
                            {
                                FWAppObj.FWHost.ShowMessage("Unable to Copy scope waveform automatically,\n Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n"
                                + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok", null, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                                outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                            }

                            // Stop capture signal
                            ObjComm.ScopeObj.Wait();
                            // Disables the packet trigger armed before the test started, then the
                            // service is stopped.
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false);

                            // tester Sketch Quits here(don't uncomment)
                            ObjComm.Stop_Service(testObj.TestId);                            
                        }
                        else
                        {
                            // Only a message is shown here; the test result is left as it was and
                            // no capture path is set.
                            FWAppObj.FWHost.ShowMessage("Unable to Connect Tek Scope, Please verify Setup and make sure to install tekvisa software in testing PC and in Scope turn ON TekVisa LAN Server control then Try again.",
                                null, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                        }                      
                    }
                }                
            }
            else
            {
                // NA marks an inapplicable profile; ValidateTest turns NA into NOT_EXECUTED and
                // skips all measurement.
                testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                testObj.TestResultObject.UpdateTestDesc("Test case is applicable to EPP with PTx having potential load power <15W.");
            }
            return _err;
        }
        /// <summary>
        /// Grades the captured data only when the result is neither NA nor PASS. Each missing
        /// prerequisite ends in ManualOverride or FAIL with a description, and any exception,
        /// including an empty snapshot list at index 0, lands in the catch as ManualOverride.
        /// </summary>
        public bool ValidateTest()
        {
            Boolean _err = false;
            try
            {
                // NA becomes NOT_EXECUTED and the method returns at once, so an inapplicable case
                // is never measured.
                if (testObj.TestResultObject.TestResult == TestResult.NA)
                {
                    testObj.TestResultObject.TestResult = TestResult.NOT_EXECUTED;
                    return false;
                }
                else if (testObj.TestResultObject.TestResult != TestResult.PASS)
                {
                    // Four sub-results numbered 1 to 4; number 4, the request-packet check, is
                    // added first, and the three measurement results are added only after an
                    // acknowledgement.
                    QITestResult _7255testResult = new QITestResult("TD_7_2_5 : Difference of the average cycle lengths", 1);
                    QITestResult _7255testResult2 = new QITestResult("TD_7_2_5 : standard deviation of f_op", 2);
                    QITestResult _7255testResult3 = new QITestResult("TD_7_2_5 : standard deviation of f_mod", 3);
                    QITestResult _7255testResult4 = new QITestResult("TD_7_2_5 : Validate SRQ/fsk data packet fields", 4);
                    // Gates the measurements: it becomes true only when the SRQ/fsk packet gets an
                    // Acknowledgement response.
                    Boolean isSFIExpected = false;

                    // get the SFI packet and get the response
                    QIPhaseControl objNegoSFI = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.PowerTransfer_FreqModulationPkt_1, -1, MsgDecodedEnum.PT_FSK);
                    // objNegoSFI is the negotiation phase holding the FSK packet; its index
                    // anchors the search for the earlier power-transfer phase, and its messages
                    // supply RP/1 and the end of the measured window. If it is missing, the case
                    // becomes ManualOverride.
                    if (objNegoSFI != null)
                    {
                        // Without the capture file nothing is measured; a missing file only
                        // changes the result when it is not already PASS.
                        if (File.Exists(outloaction))
                        {
                            // Act : Read the scope data from RP-1 stop time to SFI time
                            FSKEyeData extractedData = new FSKEyeData();
                            // Searches back from the negotiation phase's index for the Mod 0
                            // power-transfer phase, which is where both request packets are looked
                            // up.
                            QIPhaseControl objPowerTransfer = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.PowerTransfer_Mod0Pkt_1, objNegoSFI.index);
                            if (objPowerTransfer != null)
                            {
                                // The SRQ/rpr packet (XID request 2) is only required to exist;
                                // none of its fields are checked.
                                QIMsg RXIDPkt = ObjComm.objhelper.GetExpectedQIMessage(objPowerTransfer.qIMsgs, MsgType.SpecificRequirement, MsgDecodedEnum.XID, 2);
                                if (RXIDPkt != null)
                                {
                                    // The SRQ/fsk packet (XID request 3) is the request whose
                                    // fields and response decide _7255testResult4.
                                    QIMsg SFIPkt = ObjComm.objhelper.GetExpectedQIMessage(objPowerTransfer.qIMsgs, MsgType.SpecificRequirement, MsgDecodedEnum.XID, 3);
                                    if (SFIPkt != null)
                                    {
                                        // Records the field checks for the SRQ/fsk packet into
                                        // _7255testResult4; the response lookup below then sets
                                        // that result's PASS or FAIL.
                                        ObjComm.objhelper.VerifySpecificRequest_V2_0(_7255testResult4, SFIPkt, 3, -1, 1, 1, 3);
                                        // get response for this packet
                                        QIMsg SFI_resp = ObjComm.objhelper.GetQImessageResponse(objPowerTransfer.qIMsgs, SFIPkt, MsgDecodedEnum.ACK_NACK);
                                        if (SFI_resp != null)
                                        {
                                            // Only an Acknowledgement counts; any other message
                                            // type found as the response fails the request check
                                            // and blocks the measurements.
                                            if (SFI_resp.msgType == MsgType.Acknowledgement)
                                            {
                                                isSFIExpected = true;
                                                _7255testResult4.UpdateTestResult(TestResult.PASS);
                                            }
                                            else
                                            {
                                                isSFIExpected = false;
                                                _7255testResult4.UpdateTestResult(TestResult.FAIL);
                                            }
                                            //Upate test results and results message
                                            _7255testResult4.UpdateTestDesc(String.Format("Received {0} response for SRQ/fsk packet at {1}", SFI_resp.msgType, StaticHelpers.FormatTime(SFI_resp.dStartTime,  Units.SECONDS)));
                                        }
                                        else
                                        {
                                            isSFIExpected = false;
                                            _7255testResult4.UpdateTestResult(TestResult.FAIL);
                                            _7255testResult4.UpdateTestDesc("No response was generated for SRQ/fsk data packet, verify the setup and rerun");
                                        }
                                        // The request-check result is added whatever its outcome,
                                        // before any measurement result.
                                        testObj.TestResultObject.AddTest(_7255testResult4);

                                        // Without an acknowledged SRQ/fsk the three measurements
                                        // are skipped and the case is set to FAIL.
                                        if (isSFIExpected)
                                        {
                                            // get the RP-1 packet
                                            QIMsg Packet_RP_1 = ObjComm.objhelper.GetExpectedQIMessage(objNegoSFI.qIMsgs, MsgType.PowerTransfer_FreqModulationPkt_1, MsgDecodedEnum.PT_FSK, 1);
                                            // Finds the first Response after RP/1 in the
                                            // negotiation phase. If RP/1 is null, the lifted
                                            // comparison with a null time is false for every
                                            // message, so Find returns null instead of throwing.
                                            QIMsg Response_RP_1_X = objNegoSFI.qIMsgs.Find(x => (x.msgCategory == MsgCategory.Response) && (x.dStartTime > Packet_RP_1?.dStartTime));
                                            // Without RP/1 there is no start time for the window,
                                            // so the case becomes ManualOverride.
                                            if (Packet_RP_1 != null)
                                            {                                               
                                                List<FSKEyeData> extractDList = new List<FSKEyeData>();
                                                QISignalLane QisignalLane = new QISignalLane();
                                                // Outputs filled by GetFrequencyModulationDepth with
                                                // 125 as its first argument; the same three values
                                                // feed all three limit checks.
                                                double dTotalAverageOp = 0, dCyclestd = 0, dFmodstd = 0;
                                                // Offline runs measure the streamed eye data; the
                                                // other modes measure the saved scope file.
                                                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.OfflineMode)
                                                {
                                                    // The window runs from the RP/1 stop time to the
                                                    // start of the response after it, so both messages
                                                    // are needed.
                                                    if(Response_RP_1_X != null)
                                                    {
                                                        DataStreamService objDSService = DataStreamService.getDatastreamerServiceObj(false);
                                                        objDSService.FormatFSKEyeData(Packet_RP_1.dStopTime, Response_RP_1_X.dStartTime, out extractedData);
                                                        // extractedData is kept after this call, because its
                                                        // CoilVoltage list is reused for the full-sample
                                                        // recomputation below.
                                                        if(extractedData != null && extractedData.Timeperiods.Count > 0)
                                                            QisignalLane.GetFrequencyModulationDepth(125, out dTotalAverageOp,out dCyclestd,out dFmodstd, ModuleHelperTPR.scopeModeOfRun, extractedData);
                                                        else
                                                        {
                                                            // Sub-result 0 flags that no measurement could be
                                                            // made; the method returns false right away and the
                                                            // three measurement results are never added.
                                                            QITestResult testResult = new QITestResult("Tester failed to calculate measurements", 0);
                                                            testResult.UpdateTestResult(TestResult.ManualOverride);
                                                            testObj.TestResultObject.AddTest(testResult);
                                                            return _err;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // No response after RP/1 means the window has no
                                                        // end, so the same ManualOverride marker is added
                                                        // and the method returns.
                                                        QITestResult testResult = new QITestResult("Tester failed to calculate measurements", 0);
                                                        testResult.UpdateTestResult(TestResult.ManualOverride);
                                                        testObj.TestResultObject.AddTest(testResult);
                                                        return _err;
                                                    }

                                                }
                                                else
                                                {
                                                    // read ch1 log file
                                                    QisignalLane.ReadSignal(outloaction, 45);
                                                    //Update edge information
                                                    QisignalLane.UpdateEdgeCrossings(QisignalLane.m_Signal.HighValue, QisignalLane.m_Signal.LowValue, 0, QisignalLane.m_Signal.DataChunkBuffer.Length);
                                                    // The scope file is read into QisignalLane with 45,
                                                    // and its edge crossings are computed over the whole
                                                    // buffer between its high and low values; this call
                                                    // is then made without eye data, so it works from
                                                    // that loaded signal.
                                                    QisignalLane.GetFrequencyModulationDepth(125, out dTotalAverageOp, out dCyclestd, out dFmodstd, ModuleHelperTPR.scopeModeOfRun);
                                                }

                                                /* Step 4: move the nms values to test list adductall testresult msglist*/

                                                //1
                                                if (dTotalAverageOp >= 249 && dTotalAverageOp <= 282)
                                                    _7255testResult.UpdateTestResult(TestResult.PASS);
                                                else
                                                    _7255testResult.UpdateTestResult(TestResult.FAIL);
                                                // Inclusive window of 249 to 282 ns: 265.3 passes,
                                                // while 248.9 or 282.1 fails. The format "#0.0#"
                                                // prints one or two decimals, so 265 is shown as
                                                // 265.0 and 265.456 as 265.46.
                                                _7255testResult.UpdateTestDesc("Difference of the average cycle lengths is :" + dTotalAverageOp.ToString("#0.0#") + "ns, Limit: [249 ns ≤ 𝑇1 − 𝑇2 ≤ 282 ns]");
                                                //2
                                                if (dCyclestd <= 20)
                                                    _7255testResult2.UpdateTestResult(TestResult.PASS);
                                                else
                                                    _7255testResult2.UpdateTestResult(TestResult.FAIL);
                                                // Inclusive upper limit of 20 ns: 20.0 passes and
                                                // 20.01 fails.
                                                _7255testResult2.UpdateTestDesc("standard deviation of f_op is :" + dCyclestd.ToString("#0.0#") + "ns Limit :[<=20ns]");
                                                //3
                                                if (dFmodstd <= 20)
                                                    _7255testResult3.UpdateTestResult(TestResult.PASS);
                                                else
                                                    _7255testResult3.UpdateTestResult(TestResult.FAIL);
                                                // Same inclusive 20 ns limit, applied to the f_mod
                                                // deviation.
                                                _7255testResult3.UpdateTestDesc("standard deviation of f_mod is :" + dFmodstd.ToString("#0.0#") + "ns Limit :[<=20ns]");

                                                // The measurement results are added after the
                                                // request-check result, so they follow it in the
                                                // case's result list.
                                                testObj.TestResultObject.AddTest(_7255testResult);
                                                testObj.TestResultObject.AddTest(_7255testResult2);
                                                testObj.TestResultObject.AddTest(_7255testResult3);

                                                // add the results using full sample data
                                                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.OfflineMode )
                                                {
                                                    // Only offline runs get a second measurement, and
                                                    // only while the case result is not PASS after the
                                                    // results just added.
                                                    if (testCase.TestResultObject.TestResult != TestResult.PASS)
                                                    {
                                                        // ResetTestResults runs before the recomputation,
                                                        // and only the three measurement results are added
                                                        // again below; _7255testResult4 is not added a
                                                        // second time in this method.
                                                        testObj.TestResultObject.ResetTestResults();
                                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, String.Format("{0} using CoilFullSample Data", testCase.TestCaseEnum));
                                                        if (qIvalidationhelpers.Count > 0)
                                                        {
                                                            // An empty CoilVoltage list leaves nothing to
                                                            // rebuild, so the case gets the ManualOverride
                                                            // marker and the method returns.
                                                            if (extractedData.CoilVoltage.Count > 0)
                                                            {
                                                                // convert to adcbits to voltage
                                                                List<double> voltagelevels = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(0, extractedData.CoilVoltage.ConvertAll(x => (ushort)x));

                                                                // Here in case of PS3000 scope legacy code is used because since
                                                                // full sample data is not movie type data, there is not sample rate info 
                                                                // available to fill in the Signal object. hence it is filling the Signal object here,
                                                                // because TD_7_2_5

                                                                QisignalLane.ReadSignal();
                                                                if (voltagelevels.Count > 0)
                                                                {
                                                                    // The signal is rebuilt from the decoded voltages:
                                                                    // the sample maximum and minimum serve both as the
                                                                    // value range and as the high and low levels passed
                                                                    // to the edge search.
                                                                    QisignalLane.m_Signal.DataChunkBuffer = voltagelevels.ToArray();
                                                                    QisignalLane.m_Signal.MaxValue = voltagelevels.Max();
                                                                    QisignalLane.m_Signal.MinValue = voltagelevels.Min();
                                                                    QisignalLane.m_Signal.HighValue = voltagelevels.Max();
                                                                    QisignalLane.m_Signal.LowValue = voltagelevels.Min();
                                                                    QisignalLane.m_Signal.RecordLength = voltagelevels.Count();
                                                                    // The full-sample data carries no sample rate of its
                                                                    // own, so this fixed value is assigned and every
                                                                    // timing measured from this signal depends on it.
                                                                    QisignalLane.m_Signal.SampleRate = 0.00000024;

                                                                    // Edge crossings are computed over the whole rebuilt
                                                                    // buffer before the chunk bounds are set to cover
                                                                    // all samples.
                                                                    QisignalLane.UpdateEdgeCrossings(QisignalLane.m_Signal.HighValue, QisignalLane.m_Signal.LowValue, 0, QisignalLane.m_Signal.DataChunkBuffer.Length);
                                                                    QisignalLane.m_Signal.ChunkStartIndex = 0;
                                                                    QisignalLane.m_Signal.ChunkEndIndex = voltagelevels.Count();
                                                                }
                                                                else
                                                                {
                                                                    // An empty voltage list after decoding gets the same
                                                                    // ManualOverride marker and early return.
                                                                    QITestResult testResult = new QITestResult("Tester failed to calculate measurements", 0);
                                                                    testResult.UpdateTestResult(TestResult.ManualOverride);
                                                                    testObj.TestResultObject.AddTest(testResult);
                                                                    return _err;
                                                                }

                                                            }
                                                            else
                                                            {
                                                                QITestResult testResult = new QITestResult("Tester failed to calculate measurements", 0);
                                                                testResult.UpdateTestResult(TestResult.ManualOverride);
                                                                testObj.TestResultObject.AddTest(testResult);
                                                                return _err;
                                                            }
                                                            // Called with OnlineMode and no eye data, like the
                                                            // scope-file path, so it measures the signal just
                                                            // rebuilt rather than extractedData.
                                                            QisignalLane.GetFrequencyModulationDepth(125, out dTotalAverageOp, out dCyclestd, out dFmodstd, ModeOfRunningScope.OnlineMode);

                                                            //1
                                                            if (dTotalAverageOp >= 249 && dTotalAverageOp <= 282)
                                                                _7255testResult.UpdateTestResult(TestResult.PASS);
                                                            else
                                                                _7255testResult.UpdateTestResult(TestResult.FAIL);
                                                            // Same limits as the first pass; the same three
                                                            // result objects are overwritten and then added
                                                            // again after the reset.
                                                            _7255testResult.UpdateTestDesc("Difference of the average cycle lengths is :" + dTotalAverageOp.ToString("#0.0#") + "ns, Limit: [249 ns ≤ 𝑇1 − 𝑇2 ≤ 282 ns]");
                                                            //2
                                                            if (dCyclestd <= 20)
                                                                _7255testResult2.UpdateTestResult(TestResult.PASS);
                                                            else
                                                                _7255testResult2.UpdateTestResult(TestResult.FAIL);
                                                            _7255testResult2.UpdateTestDesc("standard deviation of f_op is :" + dCyclestd.ToString("#0.0#") + "ns Limit :[<=20ns]");
                                                            //3
                                                            if (dFmodstd <= 20)
                                                                _7255testResult3.UpdateTestResult(TestResult.PASS);
                                                            else
                                                                _7255testResult3.UpdateTestResult(TestResult.FAIL);
                                                            _7255testResult3.UpdateTestDesc("standard deviation of f_mod is :" + dFmodstd.ToString("#0.0#") + "ns Limit :[<=20ns]");

                                                            testObj.TestResultObject.AddTest(_7255testResult);
                                                            testObj.TestResultObject.AddTest(_7255testResult2);
                                                            testObj.TestResultObject.AddTest(_7255testResult3);
                                                        }
                                                        else
                                                        {
                                                            // This branch is taken only when there is no
                                                            // snapshot, and it ends the same way as the other
                                                            // measurement failures.
                                                            QITestResult testResult = new QITestResult("Tester failed to calculate measurements", 0);
                                                            testResult.UpdateTestResult(TestResult.ManualOverride);
                                                            testObj.TestResultObject.AddTest(testResult);
                                                            return _err;
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Reached when RP/1 is missing from the negotiation
                                                // phase; the request-check result is already
                                                // recorded.
                                                testObj.TestResultObject.UpdateTestResult(TestResult.ManualOverride);
                                                testObj.TestResultObject.UpdateTestDesc("Unable to find RP/1 data packet.");
                                            }
                                        }
                                        else
                                        {
                                            // Reached when the SRQ/fsk response was missing or not
                                            // an Acknowledgement.
                                            testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                            testObj.TestResultObject.UpdateTestDesc("BSUT does not support FSK parameter as requested in SRQ/fsk packet");
                                        }
                                    }
                                    else
                                    {
                                        // A missing SRQ/fsk packet leaves nothing to verify, so no
                                        // sub-result is added.
                                        testObj.TestResultObject.UpdateTestResult(TestResult.ManualOverride);
                                        testObj.TestResultObject.UpdateTestDesc("Unable to find SRQ/fsk data packet");
                                    }
                                }
                                else
                                {
                                    // The SRQ/rpr packet must exist before SRQ/fsk is searched
                                    // for.
                                    testObj.TestResultObject.UpdateTestResult(TestResult.ManualOverride);
                                    testObj.TestResultObject.UpdateTestDesc("Unable to find SRQ/rpr data packet");
                                }
                            }
                            else
                            {
                                // Reached when no Mod 0 power-transfer phase is found before the
                                // negotiation phase.
                                testObj.TestResultObject.UpdateTestResult(TestResult.ManualOverride);
                                testObj.TestResultObject.UpdateTestDesc("Unable to enter Negotiation phase.");
                            }


                        }
                        else
                        {
                            // A case already at PASS keeps its result even when the file is
                            // missing.
                            if (testCase.TestResultObject.TestResult != TestResult.PASS)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.ManualOverride);
                                testObj.TestResultObject.UpdateTestDesc("Unable to find log files, please verify setup and check once.");
                            }

                        }
                    }
                    else
                    {
                        // Reached when no negotiation phase with the FSK packet is found.
                        testObj.TestResultObject.UpdateTestResult(TestResult.ManualOverride);
                        testObj.TestResultObject.UpdateTestDesc("Unable to enter Calibration phase.");

                    }
                }
            }

            catch (Exception ex)
            {
                // Exceptions are logged with the test id, and the case becomes ManualOverride
                // instead of the error propagating to the caller.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, testCase.TestId + " -> ValidateTest()" + ex);
                testObj.TestResultObject.UpdateTestResult(TestResult.ManualOverride);
                testObj.TestResultObject.UpdateTestDesc("Invalid Data received, Unable to calculate required measurements");
            }
            return _err;
        }
        /// <summary>
        /// Builds the single expectation checked during the message wait in both capture branches:
        /// a Configuration message decoded as ACK_NACK. Its two texts report whether the tester
        /// sent it yet.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> _lstStatusmsgs = new List<StatusMessageElement>();
            // The false and 1 arguments are passed unchanged to StatusMessageElement; the message
            // type and ACK_NACK decoding name what the wait looks for.
            StatusMessageElement _initializationcomplete = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.ACK_NACK);
            _initializationcomplete.strReceivedExpData = "Tester Sent Configuration Message";
            _initializationcomplete.strNotreceivedExpData = "Tester yet to Send Configuration Message, please adjust the coil !";
            _lstStatusmsgs.Add(_initializationcomplete);
            // The list holds exactly one element, and it is wrapped with a count argument of 1.
            StatusMessage _statusmessageinfo = new StatusMessage(_lstStatusmsgs, 1);
            return _statusmessageinfo;
        }
    }
}
