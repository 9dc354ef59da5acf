/*
 * Runs and grades a frequency-modulation compliance test case: ExecuteTestcase drives the tester
 * and the operator through one capture, and ValidateTest later measures what was captured.
 * ExecuteTestcase acts only for an EPP profile with potential power below 15 or a BPP_Gen_I_II
 * profile. It selects the MULTI_COIL7200 coil, arms a trigger on the communication-modulation
 * response and starts the test with enumeration bytes. It then stores the decoded messages in
 * qIvalidationhelpers and a waveform or log path in outloaction. ValidateTest must run afterwards,
 * because it reads qIvalidationhelpers[0] and outloaction, walks the negotiation and
 * load-modulation phases, checks the SRQ/fsk reply and grades the cycle-length difference and two
 * standard deviations. Results travel through testObj.TestResultObject, and both methods return
 * false on every path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using AppFrameWork;
using QiDataResultsModel;
using TelroTra;
using LordeLix;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    /// <summary>
    /// The three public properties only read and write the private fields below, so anything
    /// assigned through them is what both ExecuteTestcase and ValidateTest work on.
    /// </summary>
    public class TD_7_2_1_MP_TX_COM_MOD_TC1f_Frequency_Modulation : iTestCase
    {
        /// <summary>
        /// testCase and testObj are the same object; the methods mix both names, and assigning
        /// through this setter changes what both methods read and update.
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// Filled by ExecuteTestcase with one entry per completed capture; ValidateTest reads only
        /// element 0, so on a reused instance the first stored capture is the one that gets graded.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Path of the capture to grade, set by ExecuteTestcase: a DMA3 log in mirror-8200 mode,
        /// otherwise a .wfm file named after shortTestID or the path SaveSignal returns.
        /// </summary>
        string outloaction = "";
        /// <summary>
        /// Short name of this test case, used as the waveform file base name and in the operator
        /// prompts.
        /// </summary>
        string shortTestID = EnumHelper.GetTestCaseShortNameFromEnum(ComplianceTestEnum.TD_7_2_1_MP_TX_COM_MOD_TC1f_Frequency_Modulation);
        /// <summary>
        /// Obtains the comm configuration through GetTesterCommCfgObject and starts with an empty
        /// list of validation helpers.
        /// </summary>
        public TD_7_2_1_MP_TX_COM_MOD_TC1f_Frequency_Modulation()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();

            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Captures one run of the test. When the case is applicable but m_IsSelected is false
        /// nothing happens, and the stored result is left unchanged.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bRetVal = false;
            // By precedence, EPP needs CommonHelper.PotentialPowerValue below 15 (14.9 qualifies,
            // 15 does not), while BPP_Gen_I_II qualifies regardless of power. Any other profile
            // takes the else branch and is marked NotSelected.
            if (((QIHelper._dutProfile == AppFrameWork.DutProfile.EPP) && (CommonHelper.PotentialPowerValue < 15))
                || QIHelper._dutProfile == DutProfile.BPP_Gen_I_II)
            {
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // The mirror 7200 and 8200 modes capture without the Tek scope; every other
                    // mode goes through ScopeControl and ObjComm.ScopeObj in the else branch.
                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.TPUT_MIRROR_7200 || ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.TPUT_MIRROR_8200)
                    {
                        CoilType coilType = CoilType.MULTI_COIL7200;
                        // The coil is selected before the service starts, and the same coilType is
                        // then passed to StartTestCase_V_1_3, the placement prompt and the
                        // validation helper.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coilType);
                        ObjComm.Start_Service(testObj.TestId);

                        // The trigger is armed on COMMUNICATION_MODULATION_RESPONSE before the
                        // test is started, and it is cleared with MsgType.NONE only after the
                        // messages and waveform are collected.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.COMMUNICATION_MODULATION_RESPONSE, false, GeneralRequest.None, SpecificRequest.None);

                        List<byte> lstEnumerationPings = new List<byte>();
                        // EnumDecodeV_1_3 supplies the bytes for this test case; two fixed bytes
                        // are appended after them, and the whole list is handed to
                        // StartTestCase_V_1_3.
                        lstEnumerationPings = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TC1fFrequencyModulation);
                        lstEnumerationPings.Add(0x03);
                        lstEnumerationPings.Add(0x18);
                        ObjComm.StartTestCase_V_1_3(1, coilType, SectionID.APS, true, true, lstEnumerationPings);

                        /// Code section to Identify ISDB
                        ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.HPP_EPP_127, true, true);
                        // Placement comes after the removal prompt for the HPP_EPP_127 coil, so
                        // the capture starts from a fresh placement of the chosen coil.
                        ObjComm.Pol_UserInteractions(TestAction.Place, coilType, true, false);
                        // Waits for valid messages, up to the 5-minute delay parameter, while
                        // showing the configuration-message status built by AddStatusMsgs.
                        // Getupdatedmsgs then hands the collected messages to a new validation
                        // helper, which ValidateTest reads as entry 0.
                        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Empty, coilType));

                        // Mirror-8200 uses the DMA3 log named by AppController. Mirror-7200 blocks
                        // on a prompt until the operator has saved and copied the scope waveform
                        // by hand, and only then is the expected path set.
                        if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.TPUT_MIRROR_8200)
                            outloaction = FWAppObj.FWHost.DirSignalPath + AppController.DMA3Filename + "_DMA3.log";
                        else
                        {
                            FWAppObj.FWHost.ShowMessage("Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok", "",
                       "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                            outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                        }

                        // Both capture branches clear the trigger and then stop the service, in
                        // that order.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.NONE, false, GeneralRequest.None, SpecificRequest.None);
                        ObjComm.Stop_Service(testObj.TestId);
                    }
                    else
                    {
                        // When the Tek scope is not connected, only an error message is shown and
                        // no helper is added in this run. With an empty list, a later ValidateTest
                        // throws at qIvalidationhelpers[0], and its catch block records
                        // INVALID_DATA.
                        if (ScopeControl.ScopeConnectionStatus)
                        {
                            CoilType ctChosenCoilType = CoilType.MULTI_COIL7200;
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(ctChosenCoilType);
                            ObjComm.Start_Service(testObj.TestId);

                            // A single acquisition is started and waited on before the trigger is
                            // armed and the test case started.
                            ObjComm.ScopeObj.RunSingle();
                            ObjComm.ScopeObj.Wait();

                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.COMMUNICATION_MODULATION_RESPONSE, false, GeneralRequest.None, SpecificRequest.None);

                            List<byte> lstEnumerationPings = new List<byte>();
                            // Same enumeration bytes as in the mirror branch.
                            lstEnumerationPings = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TC1fFrequencyModulation);
                            lstEnumerationPings.Add(0x03);
                            lstEnumerationPings.Add(0x18);
                            ObjComm.StartTestCase_V_1_3(1, ctChosenCoilType, SectionID.APS, true, true, lstEnumerationPings);

                            /// Code section to Identify ISDB
                            ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.HPP_EPP_127, true, true);
                            ObjComm.Pol_UserInteractions(TestAction.Place, ctChosenCoilType, true, false);
                            ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Empty, ctChosenCoilType));

                            // The operator confirms that the scope captured the signal, re-placing
                            // the coil if it did not, before the waveform is saved.
                            FWAppObj.FWHost.ShowMessage("Verify scope acquired signal or not, if not yet acquired, remove and place the coil again.\n once captured click OK", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1);
                            // SaveSignal stores channel "1" under shortTestID and returns its path
                            // through outloaction. On failure the operator copies the file
                            // manually, and the expected path is built from DirSignalPath instead.
                            if (!ObjComm.ScopeObj.SaveSignal("1", shortTestID, out outloaction))
                            {
                                FWAppObj.FWHost.ShowMessage("Unable to Copy scope waveform automatically,\n Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok", null,
                                   MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1);
                                outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                            }

                            // Waits on the scope again before the trigger is cleared and the
                            // service stopped.
                            ObjComm.ScopeObj.Wait();
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.NONE, false, GeneralRequest.None, SpecificRequest.None);
                            ObjComm.Stop_Service(testObj.TestId);
                        }
                        else
                            FWAppObj.FWHost.ShowMessage("Unable to Connect Tek Scope, Please verify Setup and make sure to install tekvisa software in testing PC and in Scope turn ON TekVisa LAN Server control then Try again.", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1);

                    }

                }
            }
            else
            {
                // NotSelected marks the case as not applicable; ValidateTest later turns it into
                // NOT_STARTED.
                testObj.TestResultObject.TestResult = TestResult.NotSelected;
                testObj.TestResultObject.UpdateTestDesc("Test case is applicable to EPP with PTx having potential load power <15W or EPP5 BSUT's.",-1);
            }
            return bRetVal;
        }
        /// <summary>
        /// Grades the capture stored by ExecuteTestcase through a fixed chain: load-modulation
        /// phase, capture file, preceding negotiation phase, SRQ/rpr packet, SRQ/fsk packet, its
        /// reply, RP/1 packet, then the measurements. The first missing link sets an INVALID_DATA
        /// or FAIL result with a description, and the remaining steps are skipped.
        /// </summary>
        public bool ValidateTest()
        {
            bool bRetVal = false;
             
            try
            {
                // Resetting to NOT_STARTED lets an inapplicable case show as not run. A result
                // that is already PASS matches neither branch, so all grading is skipped.
                if (testObj.TestResultObject.TestResult == TestResult.NotSelected)//test is not applicable
                {
                    testObj.TestResultObject.TestResult = TestResult.NOT_STARTED;
                    return false;
                }
                else if (testObj.TestResultObject.TestResult != TestResult.PASS)
                {
                    // The four sub-results are numbered 1 to 4; the failure results created
                    // further down use number 0.
                    QITestResult SRQ_FskMax = new QITestResult("TD_7_2_1 : Difference of the average cycle lengths", 1);
                    QITestResult STDEV_op = new QITestResult("TD_7_2_1 : standard deviation of f_op", 2);
                    QITestResult STDEV_mod = new QITestResult("TD_7_2_1 : standard deviation of f_mod", 3);
                    QITestResult SRQFskPacketValidation = new QITestResult("TD_7_2_1 : Validate SRQ/fsk data packet fields", 4);

                    bool FskresponseResult = false;

                    // Finds the LOADMOD phase carrying a COMMUNICATION_MODULATION_RESPONSE in the
                    // first helper's phase list; a null result leads to the "Unable to enter
                    // Calibration phase" description.
                    QIPhaseControl qIPhase_Fsk_Findings = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.LOADMOD, MsgType.COMMUNICATION_MODULATION_RESPONSE, -1, MsgDecodedEnum.COMMUNICATION_MODULATION_RESPONSE, false);
                    if (qIPhase_Fsk_Findings != null)
                    {
                        // The file check applies in every mode. In mirror-8200 mode the DMA3 log
                        // must therefore exist, even though the measurements there come from
                        // DataStreamService.
                        if (File.Exists(outloaction))
                        {
                            FSKEyeData fskEyeData = new FSKEyeData();

                            // The negotiation phase searched is the one before the load-modulation
                            // phase, located through that phase's index.
                            QIPhaseControl qIPhase_Fsk_setup = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase, qIPhase_Fsk_Findings.index);
                            if (qIPhase_Fsk_setup != null)
                            {
                                // Two SRQ_RP lookups are made in the negotiation phase, with
                                // arguments 2d and 3d. The first must succeed before the second is
                                // tried, and the second yields the SRQ/fsk packet whose reply
                                // decides the rest.
                                QIMsg RPR_1 = ObjComm.objhelper.GetExpectedQIMessage(qIPhase_Fsk_setup.qIMsgs, MsgType.SPECIFIC_REQUEST_SPECIFIC_RESPONSE, MsgDecodedEnum.SRQ_RP, 2d);

                                if (RPR_1 != null)
                                {
                                    QIMsg SRQ_FSK = ObjComm.objhelper.GetExpectedQIMessage(qIPhase_Fsk_setup.qIMsgs, MsgType.SPECIFIC_REQUEST_SPECIFIC_RESPONSE, MsgDecodedEnum.SRQ_RP, 3d);
                                    if (SRQ_FSK != null)
                                    {
                                        // Field checks go into SRQFskPacketValidation; the reply
                                        // check below then sets its result and description again.
                                        ObjComm.objhelper.VerifySpecificRequest_V2_0(SRQFskPacketValidation, SRQ_FSK, 3, -1, 3, 0, 0);
                                        // Looks up the reply to SRQ_FSK, decoded as
                                        // ACK_NAK_0X08_32; a null reply fails the packet check.
                                        QIMsg QirespFSK = ObjComm.objhelper.GetQImessageResponse(qIPhase_Fsk_setup.qIMsgs, SRQ_FSK, MsgDecodedEnum.ACK_NAK_0X08_32);

                                        if (QirespFSK != null)
                                        {
                                            // An ACK reply to the SRQ/fsk request is the passing
                                            // outcome. Any other reply type fails the packet check
                                            // and skips all frequency measurements.
                                            if (QirespFSK.msgType == MsgType.ACK)//Ack Received
                                            {
                                                FskresponseResult = true;
                                                SRQFskPacketValidation.UpdateTestResult(TestResult.PASS);
                                            }
                                            else
                                            {
                                                FskresponseResult = false;
                                                SRQFskPacketValidation.UpdateTestResult(TestResult.FAIL);
                                            }
                                            // The description includes the reply type and its
                                            // start time, formatted in microseconds.
                                            SRQFskPacketValidation.UpdateTestDesc(string.Format("Received {0} response for SRQ/fsk packet at {1}", QirespFSK.msgType, StaticHelpers.FormatTime(QirespFSK.dStartTime, Units.USecs)));

                                        }
                                        else
                                        {
                                            FskresponseResult = false;
                                            SRQFskPacketValidation.UpdateTestResult(TestResult.FAIL);
                                            SRQFskPacketValidation.UpdateTestDesc("No response was generated for SRQ/fsk data packet, verify the setup and rerun");
                                        }
                                        // The packet sub-result is added whatever its outcome,
                                        // before any measurement is attempted.
                                        testObj.TestResultObject.AddTest(SRQFskPacketValidation);
                                        // Without an ACK, the whole case fails with the "does not
                                        // support FSK parameter" description and no frequency
                                        // measurement is made.
                                        if (FskresponseResult)
                                        {

                                            QIMsg RP_1 = ObjComm.objhelper.GetExpectedQIMessage(qIPhase_Fsk_Findings.qIMsgs, MsgType.COMMUNICATION_MODULATION_RESPONSE, MsgDecodedEnum.COMMUNICATION_MODULATION_RESPONSE, 1d);
                                            // The coil response is the first COILRESPONSE that
                                            // starts after RP/1 starts. If RP_1 is null, the
                                            // lifted comparison with null is false for every
                                            // message, so Find returns null; RP_1 itself is
                                            // checked next.
                                            QIMsg VerifyLoadChangeTobeDone = qIPhase_Fsk_Findings.qIMsgs.Find(x => x.msgCategory == MsgCategory.COILRESPONSE && x.dStartTime > RP_1?.dStartTime);

                                            if (RP_1 != null)
                                            {
                                                List<FSKEyeData> lstFSKEyeData = new List<FSKEyeData>();
                                                QISignalLane m_Signal = new QISignalLane();
                                                double TA1a = 0;
                                                double STDEV_f_op = 0;
                                                double STDEV_f_mod = 0;

                                                // Mirror-8200 measures from DataStreamService eye
                                                // data; other modes read the saved waveform file.
                                                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.TPUT_MIRROR_8200)
                                                {
                                                    if (VerifyLoadChangeTobeDone != null)
                                                    {
                                                        DataStreamService dss = DataStreamService.getDatastreamerServiceObj();
                                                        // The eye data spans from the end of RP/1 to the
                                                        // start of the following coil response. Both must
                                                        // exist and the data must contain time periods;
                                                        // otherwise an INVALID_DATA sub-result is added and
                                                        // validation returns.
                                                        dss.FormatFSKEyeData(RP_1.dStopTime, VerifyLoadChangeTobeDone.dStartTime, out fskEyeData);

                                                        if (fskEyeData != null && fskEyeData.Timeperiods.Count > 0)
                                                        {
                                                            // The out values TA1a, STDEV_f_op and STDEV_f_mod
                                                            // are graded once the mode branches join.
                                                            m_Signal.GetFrequencyModulationDepth(-15, out TA1a, out STDEV_f_op, out STDEV_f_mod, ModuleHelperTPR.scopeModeOfRun, fskEyeData);
                                                        }
                                                        else
                                                        {
                                                            QITestResult FailedDueToParseData = new QITestResult("Tester failed to calculate measurements", 0);
                                                            FailedDueToParseData.UpdateTestResult(TestResult.INVALID_DATA);
                                                            testObj.TestResultObject.AddTest(FailedDueToParseData);
                                                            return bRetVal;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        QITestResult FailedDueToParseData = new QITestResult("Tester failed to calculate measurements", 0);
                                                        FailedDueToParseData.UpdateTestResult(TestResult.INVALID_DATA);
                                                        testObj.TestResultObject.AddTest(FailedDueToParseData);
                                                        return bRetVal;
                                                    }

                                                }
                                                else
                                                {
                                                    // The waveform file is read and edge crossings are
                                                    // computed between the signal's high and low values
                                                    // over the whole buffer. The same measurement call
                                                    // is then made without eye data.
                                                    m_Signal.ReadSignal(outloaction, 45);
                                                    m_Signal.UpdateEdgeCrossings(m_Signal.m_Signal.HighValue, m_Signal.m_Signal.LowValue, 0, m_Signal.m_Signal.DataChunkBuffer.Length);
                                                    m_Signal.GetFrequencyModulationDepth(-15, out TA1a, out STDEV_f_op, out STDEV_f_mod, ModuleHelperTPR.scopeModeOfRun, null);
                                                }

                                                // The sign is flipped before grading: a raw 45.0
                                                // becomes -45.0, which lies inside the limit below.
                                                TA1a = -TA1a;//chaged for current as per #10323

                                                // The window is inclusive, so -63.25 and -30.25 both
                                                // pass. For example, -45.0 passes, -20.0 fails
                                                // because it is above -30.25, and -70.0 fails.
                                                if (TA1a >= -63.25 && TA1a <= -30.25)
                                                    SRQ_FskMax.UpdateTestResult(TestResult.PASS);
                                                else
                                                    SRQ_FskMax.UpdateTestResult(TestResult.FAIL);

                                                // "#0.0#" prints at least one integer digit and one
                                                // or two decimals, for example -45 as -45.0 and
                                                // -45.678 as -45.68.
                                                SRQ_FskMax.UpdateTestDesc("Difference of the average cycle lengths is :" + TA1a.ToString("#0.0#") + "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]");


                                                // The limit is inclusive: 8.0 passes and 8.01 fails.
                                                // The same rule applies to STDEV_f_mod below.
                                                if (STDEV_f_op <= 8)
                                                    STDEV_op.UpdateTestResult(TestResult.PASS);
                                                else
                                                    STDEV_op.UpdateTestResult(TestResult.FAIL);

                                                STDEV_op.UpdateTestDesc("standard deviation of f_op is :" + STDEV_f_op.ToString("#0.0#") + "ns Limit :[<=8ns]");


                                                if (STDEV_f_mod <= 8)
                                                    STDEV_mod.UpdateTestResult(TestResult.PASS);
                                                else
                                                    STDEV_mod.UpdateTestResult(TestResult.FAIL);

                                                STDEV_mod.UpdateTestDesc("standard deviation of f_mod is :" + STDEV_f_mod.ToString("#0.0#") + "ns Limit :[<=8ns]");


                                                // The three measurement sub-results are added only
                                                // after all three have been graded.
                                                testObj.TestResultObject.AddTest(SRQ_FskMax);
                                                testObj.TestResultObject.AddTest(STDEV_op);
                                                testObj.TestResultObject.AddTest(STDEV_mod);

                                                // In mirror-8200 mode only, when the overall result
                                                // is not PASS after these sub-results, the results
                                                // are reset and the measurement is repeated from the
                                                // coil voltage samples in fskEyeData.
                                                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.TPUT_MIRROR_8200)
                                                    if (testCase.TestResultObject.TestResult != TestResult.PASS)
                                                    {
                                                        //as decoder did not fetch proper data , may be waveform is saved before finishing acquisiton, so retry once
                                                        testObj.TestResultObject.ResetTestResults();
                                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, string.Format("{0} using CoilFullSample Data", testCase.TestCaseEnum));
                                                        if (qIvalidationhelpers.Count > 0)
                                                        {
                                                            // fskEyeData is non-null here, because in
                                                            // mirror-8200 mode validation already returned
                                                            // unless FormatFSKEyeData produced data with time
                                                            // periods. An empty CoilVoltage list still ends with
                                                            // INVALID_DATA.
                                                            if (fskEyeData.CoilVoltage.Count > 0)
                                                            {
                                                                // The coil voltage values are cast to ushort and
                                                                // decoded as 12-bit ADC values (argument 0) before
                                                                // they replace the signal buffer.
                                                                List<double> lstvalues = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(0, fskEyeData.CoilVoltage.ConvertAll(x => (ushort)x));
                                                                m_Signal.ReadSignal();
                                                                if (lstvalues.Count > 0)
                                                                {
                                                                    m_Signal.m_Signal.DataChunkBuffer = lstvalues.ToArray();
                                                                    // The high and low thresholds are set to the sample
                                                                    // maximum and minimum, so the edge crossings below
                                                                    // span the full decoded range.
                                                                    m_Signal.m_Signal.MaxValue = lstvalues.Max();
                                                                    m_Signal.m_Signal.MinValue = lstvalues.Min();
                                                                    m_Signal.m_Signal.HighValue = lstvalues.Max();
                                                                    m_Signal.m_Signal.LowValue = lstvalues.Min();
                                                                    m_Signal.m_Signal.RecordLength = lstvalues.Count();
                                                                    m_Signal.m_Signal.SampleRate = 0.24e-06;//taken from tek
                                                                    m_Signal.UpdateEdgeCrossings(m_Signal.m_Signal.HighValue, m_Signal.m_Signal.LowValue, 0, m_Signal.m_Signal.DataChunkBuffer.Length);
                                                                    m_Signal.m_Signal.ChunkStartIndex = 0;
                                                                    m_Signal.m_Signal.ChunkEndIndex = lstvalues.Count;//sine we completed already the acquisitiion this is a constant
                                                                }
                                                                else
                                                                {
                                                                    QITestResult FailedDueToParseData = new QITestResult("Tester failed to calculate measurements", 0);
                                                                    FailedDueToParseData.UpdateTestResult(TestResult.INVALID_DATA);
                                                                    testObj.TestResultObject.AddTest(FailedDueToParseData);
                                                                    return bRetVal;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                QITestResult FailedDueToParseData = new QITestResult("Tester failed to calculate measurements", 0);
                                                                FailedDueToParseData.UpdateTestResult(TestResult.INVALID_DATA);
                                                                testObj.TestResultObject.AddTest(FailedDueToParseData);
                                                                return bRetVal;
                                                            }
                                                            // SAVED_WAVEFORM is passed instead of the current
                                                            // mode, with no eye data, so the measurement works
                                                            // from the buffer filled above. The grading that
                                                            // follows uses the same limits and sign flip as the
                                                            // first pass.
                                                            m_Signal.GetFrequencyModulationDepth(-15, out TA1a, out STDEV_f_op, out STDEV_f_mod, ModeOfRunningScope.SAVED_WAVEFORM, null);

                                                            TA1a = -TA1a;//chaged for current as per #10323

                                                            if (TA1a >= -63.25 && TA1a <= -30.25)
                                                                SRQ_FskMax.UpdateTestResult(TestResult.PASS);
                                                            else
                                                                SRQ_FskMax.UpdateTestResult(TestResult.FAIL);

                                                            SRQ_FskMax.UpdateTestDesc("Difference of the average cycle lengths is :" + TA1a.ToString("#0.0#") + "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]");


                                                            if (STDEV_f_op <= 8)
                                                                STDEV_op.UpdateTestResult(TestResult.PASS);
                                                            else
                                                                STDEV_op.UpdateTestResult(TestResult.FAIL);

                                                            STDEV_op.UpdateTestDesc("standard deviation of f_op is :" + STDEV_f_op.ToString("#0.0#") + "ns Limit :[<=8ns]");


                                                            if (STDEV_f_mod <= 8)
                                                                STDEV_mod.UpdateTestResult(TestResult.PASS);
                                                            else
                                                                STDEV_mod.UpdateTestResult(TestResult.FAIL);

                                                            STDEV_mod.UpdateTestDesc("standard deviation of f_mod is :" + STDEV_f_mod.ToString("#0.0#") + "ns Limit :[<=8ns]");


                                                            // The same three QITestResult objects are added
                                                            // again with their updated results.
                                                            testObj.TestResultObject.AddTest(SRQ_FskMax);
                                                            testObj.TestResultObject.AddTest(STDEV_op);
                                                            testObj.TestResultObject.AddTest(STDEV_mod);
                                                        }
                                                        else
                                                        {
                                                            QITestResult FailedDueToParseData = new QITestResult("Tester failed to calculate measurements", 0);
                                                            FailedDueToParseData.UpdateTestResult(TestResult.INVALID_DATA);
                                                            testObj.TestResultObject.AddTest(FailedDueToParseData);
                                                            return bRetVal;
                                                        }
                                                    }
                                            }
                                            else
                                            {
                                                // A missing RP/1 packet marks the whole case
                                                // INVALID_DATA; the packet sub-result already added
                                                // stays in place.
                                                testObj.TestResultObject.UpdateTestResult(TestResult.INVALID_DATA);
                                                testObj.TestResultObject.UpdateTestDesc("Unable to find RP/1 data packet.");
                                            }
                                        }
                                        else
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                            testObj.TestResultObject.UpdateTestDesc("BSUT does not support FSK parameter as requested in SRQ/fsk packet");
                                        }
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.INVALID_DATA);
                                        testObj.TestResultObject.UpdateTestDesc("Unable to find SRQ/fsk data packet");
                                    }
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.INVALID_DATA);
                                    testObj.TestResultObject.UpdateTestDesc("Unable to find SRQ/rpr data packet");
                                }
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.INVALID_DATA);
                                testObj.TestResultObject.UpdateTestDesc("Unable to enter Negotiation phase.");
                            }
                        }
                        else if (testCase.TestResultObject.TestResult != TestResult.PASS)
                        {
                            // A missing capture file gives INVALID_DATA before any packet is
                            // checked.
                            testObj.TestResultObject.UpdateTestResult(TestResult.INVALID_DATA);
                            testObj.TestResultObject.UpdateTestDesc("Unable to find log files, please verify setup and check once.");
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.INVALID_DATA);
                        testObj.TestResultObject.UpdateTestDesc("Unable to enter Calibration phase.");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception in the chain, including an empty helper list at index 0, is logged
                // with the test ID and turns the result into INVALID_DATA.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " -> ValidateTest()" + (ex == null ? null : ex.ToString()));
                testObj.TestResultObject.UpdateTestResult(TestResult.INVALID_DATA);
                testObj.TestResultObject.UpdateTestDesc("Invalid Data received, Unable to calculate required measurements");
            }
            return bRetVal;
        }
        /// <summary>
        /// Builds the status indicator passed to waitforvalidMsgs. It has one element, which
        /// watches for the tester's SEND_CONFIGURATION_MESSAGE with an ACK_NAK_0X08_32 decode, and
        /// whose two texts describe the received and not-yet-received states. A new instance is
        /// built on each call.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatusIndicatorElements = new List<StatusMessageElement>();

            StatusMessageElement smPhaseControl = new StatusMessageElement(MsgType.SEND_CONFIGURATION_MESSAGE, false, 1, MsgDecodedEnum.ACK_NAK_0X08_32);
            smPhaseControl.strReceivedExpData = "Tester Sent Configuration Message";
            smPhaseControl.strNotreceivedExpData = "Tester yet to Send Configuration Message, please adjust the coil !";

            lstStatusIndicatorElements.Add(smPhaseControl);

            return new StatusMessage(lstStatusIndicatorElements, 1);
        }
    }
}
