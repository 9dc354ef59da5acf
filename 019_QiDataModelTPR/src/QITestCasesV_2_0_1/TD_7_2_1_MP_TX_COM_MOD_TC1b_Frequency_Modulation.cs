/*
 * Runs and judges a frequency-modulation compliance check for a base station under test.
 * ExecuteTestcase drives the tester through an FSK request on the CV+ coil while a waveform or log
 * is captured, and ValidateTest measures that capture against fixed limits. The two methods share
 * state through fields: outloaction holds the capture path and qIvalidationhelpers holds the
 * message snapshot whose first entry validation reads, so ExecuteTestcase must run first.
 * ModuleHelperTPR.scopeModeOfRun decides the source: a recorded DMA3 log, a manually copied scope
 * file, or a live scope save. In capture-record mode a result that does not pass is recomputed
 * once from raw coil samples.
 */
#region USING DIRECTIVES

using AppFrameWork;
using TelroTra;
using LordeLix;
using QiDataModelTPR.QITestCasesV_1_3_2;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

#endregion

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_7_2_1_MP_TX_COM_MOD_TC1b_Frequency_Modulation : iTestCase
    {

        #region USER VARIABLES
        QI_TesterCommCfg m_ObjComm = null;

        /// <summary>
        /// Test case
        /// </summary>
        TestCaseDetails testObj = null;

        /// <summary>
        /// qi validation object
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Path of the captured waveform or log, filled in by ExecuteTestcase and checked with
        /// File.Exists in ValidateTest. It stays empty if execution never reaches a capture branch,
        /// so validation then takes the missing-file path.
        /// </summary>
        string outloaction = "";
        /// <summary>
        /// Short name of the test, used as the base file name when a scope waveform is saved or
        /// copied by hand.
        /// </summary>
        string shortTestID = EnumHelper.GetTestCaseShortNameFromEnum(ComplianceTestEnum.TD_7_2_1);
        #endregion

        #region PROPERTIES
        /// <summary>
        /// this will hold test case object
        /// </summary>
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }
        /// <summary>
        /// this will hold communication object
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// this will hold qidata properties
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }
        #endregion

        #region Constructor
        public TD_7_2_1_MP_TX_COM_MOD_TC1b_Frequency_Modulation()
        {
            // The tester communication object is fetched once here and used for every tester,
            // scope and helper call in both methods.
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();
        }
        #endregion

        #region EXECUTE
        public bool ExecuteTestcase()
        {
            bool returnval = false;
            // Applicability gate: a PRx profile qualifies only when the potential power is below
            // 15, and EPP5 qualifies at any power. For example, PRx at exactly 15 falls to the
            // else branch and is marked NA.
            if ((CommonHelper.PotentialPowerValue < 15 && QIHelper._dutProfile == DutProfile.PRx) || QIHelper._dutProfile == DutProfile.EPP5)
            {
                // A test case that is not selected does nothing here and returns false, leaving
                // qIvalidationhelpers empty.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    #region Scope Data
                    // Cipher and capture-record modes take the waveform from a stored source, not
                    // from a live scope, so no scope connection is needed.
                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.CipherMode || ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.CaptureRecord)
                    {
                        CoilType coiltype = CoilType.CV_PLUS;
                        // The CV+ coil is selected before the service starts so that the
                        // negotiation runs on that coil.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coiltype, true);
                        ObjComm.Start_Service(testObj.TestId, null, false, (int)ComplianceSubtestEnum.NiFsk);

                        // The trigger is armed on the 24-bit received power packet before the test
                        // starts; after capture it is switched to a different message type.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType._24_bit_Received_Power, false, GeneralRequest.None, SpecificRequest.None, 0, 0x00);

                        List<byte> options = new List<byte>();
                        // The option bytes start from the decoded FSK send/receive test case, and
                        // two more bytes are appended before the list is passed to
                        // StartTestCase_V_1_3.
                        options = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SendingRecievingFSK, -1);
                        options.Add(3);
                        options.Add(8);
                        ObjComm.StartTestCase_V_1_3(1, coiltype, SectionID.Configuration_Phase, true, true, options);
                        // The user is asked to place the PRx3 coil and then to replace or remove
                        // the CV+ coil; the exchange runs while these prompts are handled.
                        ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.PRx3, true, true);
                        ObjComm.Pol_UserInteractions(TestAction.Replace_Remove, coiltype, true);
                        // Blocks until valid messages arrive or the five-minute delay ends, and
                        // shows the status texts from AddStatusMsgs while waiting.
                        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // Snapshots the received messages into one helper. ValidateTest reads only
                        // element 0, so this must be the first entry added.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), coiltype));
                        // In capture-record mode the data comes from the DMA3 log in the signal
                        // directory; in cipher mode the user must save the scope file by hand
                        // under the expected name.
                        if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.CaptureRecord)
                            outloaction = FWAppObj.FWHost.DirSignalPath + AppController.DMA3Filename + "_DMA3.log";
                        else
                        {
                            FWAppObj.FWHost.ShowMessage("Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                            outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                        }
                        // The trigger is moved off the received power packet before the service
                        // stops, so later traffic does not retrigger the capture.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.QDef_Error, false, GeneralRequest.None, SpecificRequest.None, 0, 0x00);
                        ObjComm.Stop_Service(testObj.TestId, null, false);
                    }
                    #endregion
                    #region Online Scope
                    else
                    { 
                        // Without a scope connection only a message is shown. No helper is added
                        // and outloaction stays unset, so validation later fails to index the
                        // helper list and ends as Invalid through the catch block.
                        if (ScopeControl.ScopeConnectionStatus)
                        {
                        CoilType coiltype = CoilType.CV_PLUS;
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coiltype, true);
                        ObjComm.Start_Service(testObj.TestId, null, false, (int)ComplianceSubtestEnum.NiFsk);
                        // The scope is armed for a single acquisition and waited on before the
                        // tester starts sending, so the exchange falls inside the capture.
                        ObjComm.ScopeObj.RunSingle();
                        ObjComm.ScopeObj.Wait();
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType._24_bit_Received_Power, false, GeneralRequest.None, SpecificRequest.None, 0, 0x00);

                        List<byte> options = new List<byte>();
                        options = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SendingRecievingFSK, -1);
                        options.Add(3);
                        options.Add(8);
                        ObjComm.StartTestCase_V_1_3(1, coiltype, SectionID.Configuration_Phase, true, true, options);
                        ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.PRx3, true, true);
                        ObjComm.Pol_UserInteractions(TestAction.Replace_Remove, coiltype, true);
                        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), coiltype));
                        // The user confirms that the scope has acquired the signal before the
                        // waveform is saved.
                        FWAppObj.FWHost.ShowMessage("Verify scope acquired signal or not, if not yet acquired, remove and place the coil again.\n once captured click OK");
                        // If the automatic save fails, the user copies the waveform by hand and
                        // the path is set to where that copy is expected.
                        if (!ObjComm.ScopeObj.SaveSignal("1", shortTestID, out outloaction))
                        {
                            FWAppObj.FWHost.ShowMessage("Unable to Copy scope waveform automatically,\n Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok");
                            outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                        }
                        // Waits for the scope to finish before the trigger changes and the service
                        // stops.
                        ObjComm.ScopeObj.Wait();
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.QDef_Error, false, GeneralRequest.None, SpecificRequest.None, 0, 0x00);
                        ObjComm.Stop_Service(testObj.TestId, null, false);
                    }
                        else
                FWAppObj.FWHost.ShowMessage("Unable to Connect Tek Scope, Please verify Setup and make sure to install tekvisa software in testing PC and in Scope turn ON TekVisa LAN Server control then Try again.");
                    }
                    #endregion
                }
            }
            else
            {
                // The NA result is turned into Complete by ValidateTest, which skips all
                // measurement.
                testObj.TestResultObject.TestResult = TestResult.NA;
                testObj.TestResultObject.UpdateTestDesc("Test case is applicable to EPP with PTx having potential load power <15W or EPP5 BSUT's.");
            }
            return returnval;
        }
        #endregion

        #region VALIDATE
        public bool ValidateTest()
        {
            bool returnval = false;
            // A test that was not applicable is closed as Complete without looking at any captured
            // data.
            if (testObj.TestResultObject.TestResult == TestResult.NA)
            {
                testObj.TestResultObject.TestResult = TestResult.Complete;
                return returnval;
            }
            // A result that is already PASS is left alone and nothing is re-measured.
            if (testObj.TestResultObject.TestResult == TestResult.PASS)
            {
                return returnval;
            }
            // Four sub-results, numbered 1 to 4: cycle-length difference, f_op deviation, f_mod
            // deviation and SRQ/fsk packet checks. The first three are added only if measurement
            // is reached.
            QITestResult result = new QITestResult("TD_7_2_1 : Difference of the average cycle lengths", 1);
            QITestResult result1 = new QITestResult("TD_7_2_1 : standard deviation of f_op", 2);
            QITestResult result2 = new QITestResult("TD_7_2_1 : standard deviation of f_mod", 3);
            QITestResult result3 = new QITestResult("TD_7_2_1 : Validate SRQ/fsk data packet fields", 4);
            bool response_recevied = false;
            try
            {
                // Looks up the power transfer phase that carries a received power packet decoded
                // as RP_CFG. If the helper list is empty, this indexing throws and the catch marks
                // the test Invalid.
                QIPhaseControl PT_QIphase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType._24_bit_Received_Power, -1, MsgDecodedEnum.RP_CFG, false);
                if (PT_QIphase != null)
                {
                    // A missing capture file fails the test only when it is not already PASS (see
                    // the else branch below). Cipher mode depends on the user's manual copy
                    // existing at this path.
                    if (File.Exists(outloaction))
                    {
                        FSKEyeData fskdata = new FSKEyeData();
                        // Searches backwards from the power transfer phase's index for the
                        // negotiation phase that came before it, which is where the SRQ packets
                        // must appear.
                        QIPhaseControl Neg_QIphase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase, PT_QIphase.index);
                        if (Neg_QIphase != null)
                        {
                            // An SRQ/rpr request must be present for validation to go on; without
                            // it the test is Invalid.
                            QIMsg RPR = ObjComm.objhelper.GetExpectedQIMessage(Neg_QIphase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQ_SPEC, 2);
                            if (RPR != null)
                            {
                                QIMsg FSK = ObjComm.objhelper.GetExpectedQIMessage(Neg_QIphase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQ_SPEC, 3);
                                if (FSK != null)
                                {
                                    // The SRQ/fsk fields are checked into result3 first, and the
                                    // response check then sets its pass or fail.
                                    ObjComm.objhelper.VerifySpecificRequest_V2_0(result3, FSK, 3);
                                    QIMsg msgresponse = ObjComm.objhelper.GetQImessageResponse(Neg_QIphase.qIMsgs, FSK, MsgDecodedEnum.MSG_SRQSPEC_FSK);
                                    if (msgresponse != null)
                                    {
                                        // Only an ACK counts as the base station accepting the FSK
                                        // parameters; any other response type fails result3 and
                                        // skips measurement.
                                        if (msgresponse.msgType == MsgType.ACK)
                                        {
                                            response_recevied = true;
                                            result3.UpdateTestResult(TestResult.PASS);
                                        }
                                        else
                                        {
                                            response_recevied = false;
                                            result3.UpdateTestResult(TestResult.FAIL);
                                        }
                                        result3.UpdateTestDesc(String.Format("Received {0} response for SRQ/fsk packet at {1}", msgresponse.msgType, StaticHelpers.FormatTime(msgresponse.dStartTime, FWUnits.TimeStampUnitInms)));
                                    }
                                    else
                                    {
                                        response_recevied = false;
                                        result3.UpdateTestResult(TestResult.FAIL);
                                        result3.UpdateTestDesc("No response was generated for SRQ/fsk data packet, verify the setup and rerun");
                                    }
                                    // result3 is recorded whether or not a response was found, so
                                    // the packet check shows even when measurement is skipped.
                                    testObj.TestResultObject.AddTest(result3, true);
                                    if (response_recevied)
                                    {

                                        // RP/1 marks the start of the measured window, which ends
                                        // at the first FSK-category message that starts after it.
                                        QIMsg RP_1 = ObjComm.objhelper.GetExpectedQIMessage(PT_QIphase.qIMsgs, MsgType._24_bit_Received_Power, MsgDecodedEnum.RP_CFG, 1);
                                        // If RP_1 is null, the lifted comparison with null is
                                        // false for every message, so the search returns null;
                                        // this makes the lookup safe before the null check below.
                                        var FSKBitsignaloff = PT_QIphase.qIMsgs.Find(x => x.msgCategory == MsgCategory.FSK && x.dStartTime > RP_1?.dStartTime);
                                        if (RP_1 != null)
                                        {
                                            List<FSKEyeData> fskDatalst = new List<FSKEyeData>();
                                            QISignalLane objSigLane = new QISignalLane();
                                            double TimeDiff = 0;
                                            double f_op_sd = 0, f_mod_sd = 0;

                                            // Capture-record mode builds eye data from the
                                            // streamed window between RP/1's stop time and the
                                            // next FSK message. The other modes read the waveform
                                            // file and find edge crossings over the whole buffer.
                                            if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.CaptureRecord)
                                            {
                                                if (FSKBitsignaloff != null)
                                                {
                                                    DataStreamService obj_DSService = DataStreamService.getDatastreamerServiceObj(false);
                                                    obj_DSService.FormatFSKEyeData(RP_1.dStopTime, FSKBitsignaloff.dStartTime, out fskdata);
                                                    // Eye data with no time periods cannot be measured,
                                                    // so the test ends with an Invalid sub-result rather
                                                    // than FAIL.
                                                    if (fskdata != null && fskdata.Timeperiods.Count > 0)
                                                    {
                                                        objSigLane.GetFrequencyModulationDepth(-15, out TimeDiff, out f_op_sd, out f_mod_sd, ModuleHelperTPR.scopeModeOfRun, fskdata);
                                                    }
                                                    else
                                                    {
                                                        QITestResult validResult = new QITestResult("Tester failed to calculate measurements", 0);
                                                        validResult.UpdateTestResult(TestResult.Invalid);
                                                        testObj.TestResultObject.AddTest(validResult, true);
                                                        return returnval;
                                                    }
                                                }
                                                else
                                                {
                                                    QITestResult validResult = new QITestResult("Tester failed to calculate measurements", 0);
                                                    validResult.UpdateTestResult(TestResult.Invalid);
                                                    testObj.TestResultObject.AddTest(validResult, true);
                                                    return returnval;
                                                }
                                            }
                                            else
                                            {
                                                objSigLane.ReadSignal(outloaction, 45);
                                                objSigLane.UpdateEdgeCrossings(objSigLane.m_Signal.HighValue, objSigLane.m_Signal.LowValue, 0, objSigLane.m_Signal.DataChunkBuffer.Length);
                                                objSigLane.GetFrequencyModulationDepth(-15, out TimeDiff, out f_op_sd, out f_mod_sd, ModuleHelperTPR.scopeModeOfRun, null);
                                            }
                                            // The measured difference is negated before the limit
                                            // check. For example, a returned 40 ns becomes -40 ns,
                                            // which lies inside [-63.25, -30.25] and passes.
                                            TimeDiff = -TimeDiff;
                                            if (TimeDiff >= -63.25 && TimeDiff <= -30.25)
                                                result.UpdateTestResult(TestResult.PASS);
                                            else
                                                result.UpdateTestResult(TestResult.FAIL);
                                            result.UpdateTestDesc("Difference of the average cycle lengths is :" + TimeDiff.ToString("#0.0#") + "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]");

                                            // Both standard deviation limits are inclusive at 8
                                            // ns: exactly 8.0 passes and 8.01 fails.
                                            if (f_op_sd <= 8)
                                                result1.UpdateTestResult(TestResult.PASS);
                                            else
                                                result1.UpdateTestResult(TestResult.FAIL);
                                            result1.UpdateTestDesc("standard deviation of f_op is :" + f_op_sd.ToString("#0.0#") + "ns Limit :[<=8ns]");

                                            if (f_mod_sd <= 8)
                                                result2.UpdateTestResult(TestResult.PASS);
                                            else
                                                result2.UpdateTestResult(TestResult.FAIL);
                                            result2.UpdateTestDesc("standard deviation of f_mod is :" + f_mod_sd.ToString("#0.0#") + "ns Limit :[<=8ns]");

                                            testObj.TestResultObject.AddTest(result, true);
                                            testObj.TestResultObject.AddTest(result1, true);
                                            testObj.TestResultObject.AddTest(result2, true);

                                            // In capture-record mode, a first pass that does not
                                            // leave the overall result PASS is reset and retried
                                            // from the raw coil voltage samples kept in fskdata.
                                            if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.CaptureRecord)
                                            {
                                                if (testCase.TestResultObject.TestResult != TestResult.PASS)
                                                {
                                                    // Results are reset before the retry, and the same
                                                    // three QITestResult objects are then updated and
                                                    // added again.
                                                    testObj.TestResultObject.ResetTestResults();
                                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum + " using CoilFullSample Data");
                                                    if (qIvalidationhelpers.Count > 0)
                                                    {
                                                        #region get CV data
                                                        // fskdata here is the eye data filled from the data
                                                        // streamer above; without coil voltage samples the
                                                        // retry is impossible and the test is Invalid.
                                                        if (fskdata.CoilVoltage.Count>0)
                                                        {
                                                            // Raw coil samples are decoded as 12-bit ADC values
                                                            // before being loaded as the signal buffer.
                                                            var coilsamplevalue_12bit = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(0, fskdata.CoilVoltage.ConvertAll(x => (ushort)x));
                                                            // The signal is prepared before its buffer and range
                                                            // fields are overwritten below.
                                                            objSigLane.ReadSignal();
                                                            if (coilsamplevalue_12bit.Count > 0)
                                                            {
                                                                objSigLane.m_Signal.DataChunkBuffer = coilsamplevalue_12bit.ToArray();
                                                                objSigLane.m_Signal.MaxValue = coilsamplevalue_12bit.Max();
                                                                objSigLane.m_Signal.MinValue = coilsamplevalue_12bit.Min();
                                                                // High and low thresholds are set to the sample
                                                                // maximum and minimum, so edge crossings are found
                                                                // across the full decoded range.
                                                                objSigLane.m_Signal.HighValue = coilsamplevalue_12bit.Max();
                                                                objSigLane.m_Signal.LowValue = coilsamplevalue_12bit.Min();
                                                                objSigLane.m_Signal.RecordLength = coilsamplevalue_12bit.Count();
                                                                objSigLane.m_Signal.SampleRate = 240 / 1e9;
                                                                objSigLane.UpdateEdgeCrossings(objSigLane.m_Signal.HighValue, objSigLane.m_Signal.LowValue, 0, objSigLane.m_Signal.DataChunkBuffer.Length);
                                                                // The chunk covers the whole buffer, from index 0 to
                                                                // the sample count, so the measurement sees every
                                                                // decoded sample.
                                                                objSigLane.m_Signal.ChunkStartIndex = 0;
                                                                objSigLane.m_Signal.ChunkEndIndex = coilsamplevalue_12bit.Count;
                                                            }
                                                            else
                                                            {
                                                                QITestResult validResult = new QITestResult("Tester failed to calculate measurements", 0);
                                                                validResult.UpdateTestResult(TestResult.Invalid);
                                                                testObj.TestResultObject.AddTest(validResult, true);
                                                                return returnval;
                                                            }
                                                            #endregion

                                                            // Offline mode is forced because the samples now sit
                                                            // in the signal buffer and not in a capture-record
                                                            // stream.
                                                            objSigLane.GetFrequencyModulationDepth(-15, out TimeDiff, out f_op_sd, out f_mod_sd, ModeOfRunningScope.Offline, null);

                                                            // The same negation and limits as in the first pass
                                                            // are applied to the retry's numbers.
                                                            TimeDiff = -TimeDiff;
                                                            if (TimeDiff >= -63.25 && TimeDiff <= -30.25)
                                                                result.UpdateTestResult(TestResult.PASS);
                                                            else
                                                                result.UpdateTestResult(TestResult.FAIL);
                                                            result.UpdateTestDesc("Difference of the average cycle lengths is :" + TimeDiff.ToString("#0.0#") + "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]");

                                                            if (f_op_sd <= 8)
                                                                result1.UpdateTestResult(TestResult.PASS);
                                                            else
                                                                result1.UpdateTestResult(TestResult.FAIL);
                                                            result1.UpdateTestDesc("standard deviation of f_op is :" + f_op_sd.ToString("#0.0#") + "ns Limit :[<=8ns]");

                                                            if (f_mod_sd <= 8)
                                                                result2.UpdateTestResult(TestResult.PASS);
                                                            else
                                                                result2.UpdateTestResult(TestResult.FAIL);
                                                            result2.UpdateTestDesc("standard deviation of f_mod is :" + f_mod_sd.ToString("#0.0#") + "ns Limit :[<=8ns]");

                                                            testObj.TestResultObject.AddTest(result, true);
                                                            testObj.TestResultObject.AddTest(result1, true);
                                                            testObj.TestResultObject.AddTest(result2, true);
                                                        }
                                                        else
                                                        {
                                                            QITestResult validResult = new QITestResult("Tester failed to calculate measurements", 0);
                                                            validResult.UpdateTestResult(TestResult.Invalid);
                                                            testObj.TestResultObject.AddTest(validResult, true);
                                                            return returnval;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        QITestResult validResult = new QITestResult("Tester failed to calculate measurements", 0);
                                                        validResult.UpdateTestResult(TestResult.Invalid);
                                                        testObj.TestResultObject.AddTest(validResult, true);
                                                        return returnval;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Without RP/1 there is no start point for the
                                            // measurement window, so the overall result is
                                            // Invalid.
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Invalid);
                                            testObj.TestResultObject.UpdateTestDesc("Unable to find RP/1 data packet.");
                                        }
                                    }
                                    else
                                    {
                                        // A non-ACK or missing response means the base station did
                                        // not accept the requested FSK parameters, which counts as
                                        // FAIL and not Invalid.
                                        testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                        testObj.TestResultObject.UpdateTestDesc("BSUT does not support FSK parameter as requested in SRQ/fsk packet");
                                    }
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Invalid);
                                    testObj.TestResultObject.UpdateTestDesc("Unable to find SRQ/fsk data packet");
                                }
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Invalid);
                                testObj.TestResultObject.UpdateTestDesc("Unable to find SRQ/rpr data packet");
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Invalid);
                            testObj.TestResultObject.UpdateTestDesc("Unable to enter Negotiation phase.");
                        }
                    }
                    else
                    {
                        // A missing file after an earlier PASS leaves that PASS unchanged.
                        if(testCase.TestResultObject.TestResult != TestResult.PASS)
                            {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Invalid);
                            testObj.TestResultObject.UpdateTestDesc("Unable to find log files, please verify setup and check once");
                        }
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.Invalid);
                    testObj.TestResultObject.UpdateTestDesc("Unable to enter Calibration phase.");
                }
            }
            catch (Exception ex)
            {
                // Any exception in validation, including an empty helper list, is logged with the
                // test id and turns the result into Invalid.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
                testObj.TestResultObject.UpdateTestResult(TestResult.Invalid);
                testObj.TestResultObject.UpdateTestDesc("Invalid Data received, Unable to calculate required measurements");
            }
            return returnval;
        }
        #endregion

        #region StatusMsgs
        /// <summary>
        /// Builds the status prompt shown while ExecuteTestcase waits for messages. It has one
        /// element tied to the Configuration message type, with the texts shown once it is received
        /// and while it is still awaited.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> ll = new List<StatusMessageElement>();
            StatusMessageElement s1 = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.MSG_SRQSPEC_FSK);
            s1.strReceivedExpData = "Tester Sent Configuration Message";
            s1.strNotreceivedExpData = "Tester yet to Send Configuration Message, please adjust the coil !";
            ll.Add(s1);
            return new StatusMessage(ll, 1);
        }
        #endregion
    }

}
