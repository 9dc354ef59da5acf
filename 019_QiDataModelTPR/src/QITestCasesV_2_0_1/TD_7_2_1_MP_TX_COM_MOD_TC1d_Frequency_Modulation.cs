/*
 * Runs and grades a frequency-modulation compliance case for a transmitter under test.
 * ExecuteTestcase drives the tester through one session on the H coil. It stores the exchanged
 * messages in qIvalidationhelpers and the path of a captured waveform or log file in outloaction.
 * ValidateTest later reads both to grade the SRQ/fsk exchange and three modulation timing
 * measurements, so ExecuteTestcase must run first on the same instance. Capture comes from the
 * tester's data stream, from a scope saved over its connection, or from a waveform file the
 * operator copies by hand; results go into testCase.TestResultObject, and both methods return
 * false on every path.
 */
using AppFrameWork;
using TelroTra;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    /// <summary>
    /// Each instance owns its tester connection, message list and capture path, so a new instance
    /// starts with an empty list and an empty path.
    /// </summary>
    public class TD_7_2_1_MP_TX_COM_MOD_TC1d_Frequency_Modulation : iTestCase
    {
        QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Instance of Test Case In Use
        /// </summary>
        QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Interface for TestCaseDetails
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase { get => testObj; set => testObj = value; }

        /// <summary>
        /// QI_ controller Interface
        /// </summary>
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        /// <summary>
        /// Instance for Qi validation helper
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// interface for Qi validation helper
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        /// <summary>
        /// Path of the captured waveform or DMA3 log, set by ExecuteTestcase and read by
        /// ValidateTest. It stays empty when the case was not selected or no scope was connected,
        /// and File.Exists returns false for an empty path.
        /// </summary>
        string outloaction = "";
        /// <summary>
        /// Short name taken from this case's enum value; it is the base name of the waveform file,
        /// both for the manual copy and for the scope's automatic save.
        /// </summary>
        string shortTestID = AppFrameWork.EnumHelper.GetTestCaseShortNameFromEnum(ComplianceTestEnum.TD_7_2_1_MP_TX_COM_MOD_TC1d_Frequency_Modulation);

        /// <summary>
        /// The tester configuration comes from GetTesterCommCfgObject(false). This class only
        /// appends to the validation list and never clears it.
        /// </summary>
        public TD_7_2_1_MP_TX_COM_MOD_TC1d_Frequency_Modulation()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Auto Generated Execute Method
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool result = false;
            // A HEAT_TX profile qualifies only when its potential power is below 15.0, so 14.9
            // runs and 15.0 goes to NA. EPP_5W_ONLY_TX qualifies at any power, and every other
            // profile is marked NA without touching the tester.
            if ((QIHelper._dutProfile == DutProfile.HEAT_TX && QiDataResultsModel.CommonHelper.PotentialPowerValue < 15.0) || QIHelper._dutProfile == DutProfile.EPP_5W_ONLY_TX)
            {
                // An unselected case does nothing here and keeps whatever result it already had.
                if (testCase.TestResultObject.m_IsSelected == true)
                {
                    // Manual and HardWare run the same tester sequence and differ only in where
                    // the capture path comes from; any other mode needs a live scope connection.
                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Manual || ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.HardWare)
                    {
                        //Start a new Service
                        AppFrameWork.CoilType coilType = CoilType.HCoil;
                        // The H coil is selected before the service starts. The same coil value is
                        // then passed to StartTestCase_V_1_3 and the Stop interaction and stored
                        // in the validation helper, so all of them refer to one coil.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coilType, true);
                        // Start_Service and Stop_Service are paired by the same TestId; the stop
                        // runs at the end of this branch, after the trigger is cleared.
                        ObjComm.Start_Service(testObj.TestId);
                        // Arms the packet trigger for SSP_Msg_Others_Packet_Stream messages before
                        // the test starts; it is set back to MsgType.empty before the service
                        // stops.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(isEnableLowerRailtrigger: false, MsgType.SSP_Msg_Others_Packet_Stream, isEnableSpecificRequest: false);
                        List<byte> param = new List<byte>();
                        // The parameter bytes begin with the V_1_3 encoding of Freq_of_Modulation,
                        // then 3 and 16 are appended in that order before the list goes to
                        // StartTestCase_V_1_3.
                        param = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Freq_of_Modulation, -1);
                        param.Add(3);

                        param.Add(16);
                        // Starts the test in Section6 on the selected coil with the parameter list
                        // built just above.
                        ObjComm.StartTestCase_V_1_3(1, coilType, SectionID.Section6, true, true, param, false, -1, true);
                        // The Continue interaction with NoLoadCoil comes before the Stop
                        // interaction with the H coil, and the message wait below begins only
                        // after both.
                        ObjComm.Pol_UserInteractions(TestAction.Continue, CoilType.NoLoadCoil);
                        ObjComm.Pol_UserInteractions(TestAction.Stop, CoilType.HCoil);

                        // Waits using the five-minute delay from QITimingParameters, with
                        // AddStatusMsgs supplying the configuration-message prompts.
                        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // The updated messages become a validation helper tagged TD_7_2_1_MP and
                        // the coil. ValidateTest reads only element 0, so a reused instance keeps
                        // grading the first helper added.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TD_7_2_1_MP, coilType));

                        if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.HardWare)
                        {
                            // In HardWare mode the path names the DMA3 log. ValidateTest only
                            // checks that this file exists and takes its measurements from the
                            // data stream service.
                            outloaction = AppFrameWork.FWAppObj.FWHost.DirSignalPath + AppFrameWork.AppController.DMA3Filename+"_DMA3.log";
                        }
                        else
                        {
                            // The operator must save the scope waveform in DirSignalPath as
                            // shortTestID plus .wfm before pressing OK. The path is then built
                            // from those same parts without checking the copy, and ValidateTest's
                            // File.Exists is the only check that the file is there.
                            AppFrameWork.FWAppObj.FWHost.ShowMessage("Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + AppFrameWork.FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok", "", "", MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                            outloaction = AppFrameWork.FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";

                        }


                        // Setting the trigger back to MsgType.empty mirrors the arming step before
                        // the service stops.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(isEnableLowerRailtrigger: false, MsgType.empty, isEnableSpecificRequest: false);
                        ObjComm.Stop_Service(testObj.TestId);
                    }
                    else if (ScopeControl.ScopeConnectionStatus)
                    {
                        // Same coil, parameters and interactions as the branch above. Here the
                        // scope is run single and waited on before the packet trigger is armed and
                        // the test starts.
                        CoilType scopeCoil = CoilType.HCoil;
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(scopeCoil, true);
                        ObjComm.Start_Service(testObj.TestId);
                        ObjComm.ScopeObj.RunSingle();
                        ObjComm.ScopeObj.Wait();
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(isEnableLowerRailtrigger: false, MsgType.SSP_Msg_Others_Packet_Stream, isEnableSpecificRequest: false);

                        List<byte> scopeParam = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Freq_of_Modulation, -1);
                        scopeParam.Add(3);
                        scopeParam.Add(16);
                        ObjComm.StartTestCase_V_1_3(1, scopeCoil, SectionID.Section6, true, true, scopeParam, false, -1, true);
                        ObjComm.Pol_UserInteractions(TestAction.Continue, CoilType.NoLoadCoil);
                        ObjComm.Pol_UserInteractions(TestAction.Stop, scopeCoil);

                        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TD_7_2_1_MP, scopeCoil));

                        // Saving is attempted only after the operator confirms that the scope
                        // holds a capture, placing the coil again if it does not.
                        AppFrameWork.FWAppObj.FWHost.ShowMessage("Verify scope acquired signal or not, if not yet acquired, remove and place the coil again.\n once captured click OK", null, MessageBoxButtons.OK,
                MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);

                        // SaveSignal stores channel 1 under shortTestID and sets outloaction
                        // through its out parameter. If it reports failure, the operator copies
                        // the file by hand, and the path is replaced with DirSignalPath +
                        // shortTestID + .wfm.
                        bool isSaved = ObjComm.ScopeObj.SaveSignal("1", shortTestID, out outloaction);
                        if (!isSaved)
                        {
                            AppFrameWork.FWAppObj.FWHost.ShowMessage("Unable to Copy scope waveform automatically,\n Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + AppFrameWork.FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok", null, MessageBoxButtons.OK,
                MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                            outloaction = AppFrameWork.FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                        }

                        // A second Wait runs after saving and before the trigger is cleared and
                        // the service stopped.
                        ObjComm.ScopeObj.Wait();
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(isEnableLowerRailtrigger: false, MsgType.empty, isEnableSpecificRequest: false);
                        ObjComm.Stop_Service(testObj.TestId);
                    }
                    else
                    {
                        // Without a scope nothing is captured and no helper is added. If the list
                        // is still empty, ValidateTest fails reading element 0 and its catch marks
                        // the case Error.
                        AppFrameWork.FWAppObj.FWHost.ShowMessage("Unable to Connect Tek Scope, Please verify Setup and make sure to install tekvisa software in testing PC and in Scope turn ON TekVisa LAN Server control then Try again.", null, MessageBoxButtons.OK,
                MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    }
                }
            }
            else
            {
                // The NA set here is what makes ValidateTest skip every check later.
                testObj.TestResultObject.TestResult = TestResult.NA;
                testObj.TestResultObject.UpdateTestDesc("Test case is applicable to EPP with PTx having potential load power <15W or EPP5 BSUT's.");
            }
            return result;
        }

        /// <summary>
        /// Auto Generated Validate Method
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool result = false;
            try
            {
                if (testObj.TestResultObject.TestResult != TestResult.NA)
                {
                    if (testObj.TestResultObject.TestResult != TestResult.PASS)
                    {
                        // Four sub-results are numbered 1 to 4. The SRQ/fsk one is added as soon
                        // as that packet is found; the three measurement results are added only
                        // once measurements are computed.
                        QITestResult diffTest = new QITestResult("TD_7_2_1 : Difference of the average cycle lengths", 1);
                        QITestResult Stdfop = new QITestResult("TD_7_2_1 : standard deviation of f_op", 2);
                        QITestResult Stdfmod = new QITestResult("TD_7_2_1 : standard deviation of f_mod", 3);
                        QITestResult SRQfskResult = new QITestResult("TD_7_2_1 : Validate SRQ/fsk data packet fields", 4);
                        bool isSRQFSKSucess = false;
                        // Looks in the first captured helper for the calibration phase containing
                        // an SSP_Msg_Others_Packet_Stream message. An empty helper list throws
                        // here and ends in the catch below as Error.
                        QIPhaseControl preCalQIPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Calibration_Phase, MsgType.SSP_Msg_Others_Packet_Stream);
                        if (preCalQIPhase != null)
                        {
                            // The capture file must exist in every mode, including HardWare, where
                            // the file itself is never read.
                            if(File.Exists(outloaction))
                            {
                                FSKEyeData fSKEyeData = new FSKEyeData();
                                // The negotiation phase searched is the one before the calibration
                                // phase, located through the calibration phase's index.
                                QIPhaseControl NegQIPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase, preCalQIPhase.index);
                                if (NegQIPhase != null)
                                {
                                    // Both SRQ packets are looked up in the negotiation phase. The
                                    // one found with argument 2 must be present, and its absence
                                    // is reported as missing SRQ/rpr, before the one found with
                                    // argument 3 is checked as SRQ/fsk.
                                    QIMsg expmsg = ObjComm.objhelper.GetExpectedQIMessage(NegQIPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.Specific_Request, 2);
                                   if(expmsg!=null)
                                    {
                                        QIMsg SRQFSKmsg = ObjComm.objhelper.GetExpectedQIMessage(NegQIPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.Specific_Request, 3);
                                        if (SRQFSKmsg != null)
                                        {
                                            // Checks the SRQ/fsk packet fields into SRQfskResult;
                                            // the response check below also sets a result and a
                                            // description on the same object.
                                            ObjComm.objhelper.VerifySpecificRequest_V2_0(SRQfskResult, SRQFSKmsg, 3, -1, 2, 0, 0);
                                            QIMsg SRQFSKResmsg = ObjComm.objhelper.GetQImessageResponse(NegQIPhase.qIMsgs, SRQFSKmsg, MsgDecodedEnum.FSK_Parameters_Received);
                                            if (SRQFSKResmsg != null)
                                            {
                                                // The exchange passes only when the response found
                                                // for FSK_Parameters_Received has msgType
                                                // Negotiation_Complete_Packet. Any other type fails
                                                // it, and the description records that type and its
                                                // start time in ms.
                                                if (SRQFSKResmsg.msgType == MsgType.Negotiation_Complete_Packet)
                                                {
                                                    isSRQFSKSucess = true;
                                                    SRQfskResult.UpdateTestResult(TestResult.PASS);
                                                }
                                                else
                                                {
                                                    isSRQFSKSucess = false;
                                                    SRQfskResult.UpdateTestResult(TestResult.FAIL);
                                                }
                                                SRQfskResult.UpdateTestDesc(string.Format("Received {0} response for SRQ/fsk packet at {1}", SRQFSKResmsg.msgType, StaticHelpers.FormatTime(SRQFSKResmsg.dStartTime, Units.MiliSecond_ms)));
                                            }
                                            else
                                            {
                                                isSRQFSKSucess = false;
                                                SRQfskResult.UpdateTestResult(TestResult.FAIL);
                                                SRQfskResult.UpdateTestDesc("No response was generated for SRQ/fsk data packet, verify the setup and rerun");
                                            }
                                            testObj.TestResultObject.AddTest(SRQfskResult);
                                            // Measurements run only after a passing exchange.
                                            // Otherwise the whole case becomes FAIL with an
                                            // unsupported-FSK description.
                                            if (isSRQFSKSucess == true)
                                            {

                                                // The first Received_Power_Value packet in the
                                                // calibration phase, searched with argument 1, is
                                                // required before any measurement. In HardWare mode
                                                // the window runs from this packet's stop time to
                                                // the start of the next Response message.
                                                QIMsg fopData = ObjComm.objhelper.GetExpectedQIMessage(preCalQIPhase.qIMsgs, MsgType.SSP_Msg_Others_Packet_Stream, MsgDecodedEnum.Received_Power_Value, 1);
                                                // The null-conditional keeps this lookup from
                                                // dereferencing fopData, which runs before the null
                                                // check that follows.
                                                QIMsg nextQirqestmsg = preCalQIPhase.qIMsgs.Find(x => x.msgCategory == MsgCategory.Response && x.dStartTime > fopData?.dStartTime);
                                                if (fopData != null)
                                                {
                                                    List<FSKEyeData> FSKEyedata = new List<FSKEyeData>();
                                                    QISignalLane qISignalLane = new QISignalLane();
                                                    double diff = 0.0;
                                                    double op_std = 0.0, RX_Std = 0.0;
                                                    // HardWare mode measures the tester's data stream
                                                    // between the two messages; the other modes read the
                                                    // saved waveform at outloaction.
                                                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.HardWare)
                                                    {
                                                        if (nextQirqestmsg != null)
                                                        {
                                                            // fSKEyeData is replaced through the out parameter.
                                                            // A null result or one without time periods is
                                                            // reported as Error, and the method returns early.
                                                            DataStreamService.getDatastreamerServiceObj().FormatFSKEyeData(fopData.dStopTime, nextQirqestmsg.dStartTime, out fSKEyeData);
                                                            if (fSKEyeData != null && fSKEyeData.Timeperiods.Count > 0)
                                                            {
                                                                // Computes diff and the two standard deviations from
                                                                // the eye data. The file path below makes the same
                                                                // call with null eye data instead.
                                                                qISignalLane.GetFrequencyModulationDepth(-15, out diff, out op_std, out RX_Std, ModuleHelperTPR.scopeModeOfRun, fSKEyeData);
                                                            }
                                                            else
                                                            {
                                                                QITestResult error = new QITestResult("Tester failed to calculate measurements");
                                                                error.UpdateTestResult(TestResult.Error);
                                                                testObj.TestResultObject.AddTest(error);
                                                                return result;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            QITestResult error = new QITestResult("Tester failed to calculate measurements");
                                                            error.UpdateTestResult(TestResult.Error);
                                                            testObj.TestResultObject.AddTest(error);
                                                            return result;
                                                        }

                                                    }
                                                    else
                                                    {
                                                        // Reads the waveform file, then marks edge crossings
                                                        // between the signal's high and low values over the
                                                        // whole buffer before computing the same three
                                                        // values.
                                                        qISignalLane.ReadSignal(outloaction, 45);
                                                        qISignalLane.UpdateEdgeCrossings(qISignalLane.m_Signal.HighValue, qISignalLane.m_Signal.LowValue, 0, qISignalLane.m_Signal.DataChunkBuffer.Length);
                                                       
                                                        qISignalLane.GetFrequencyModulationDepth(-15, out diff, out op_std, out RX_Std, ModuleHelperTPR.scopeModeOfRun, null);
                                                    }
                                                    // The sign is flipped before the comparison. A
                                                    // returned 40.0 becomes -40.0, which lies inside
                                                    // [-63.25, -30.25] and passes, while 20.0 becomes
                                                    // -20.0, above -30.25, and fails; both bounds are
                                                    // inclusive.
                                                    diff = -diff;
                                                    if (diff >= -63.25 && diff <= -30.25)
                                                        diffTest.UpdateTestResult(TestResult.PASS);
                                                    else
                                                        diffTest.UpdateTestResult(TestResult.FAIL);

                                                    // The format #0.0# shows one or two decimals, so -40
                                                    // prints as -40.0 and -40.1234 as -40.12.
                                                    diffTest.UpdateTestDesc("Difference of the average cycle lengths is :" + diff.ToString("#0.0#") + "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]");

                                                    // Both standard deviation limits include 8, so 8.0
                                                    // passes and 8.01 fails.
                                                    if (op_std <= 8)
                                                        Stdfop.UpdateTestResult(TestResult.PASS);
                                                    else
                                                        Stdfop.UpdateTestResult(TestResult.FAIL);

                                                    Stdfop.UpdateTestDesc("standard deviation of f_op is :" + op_std.ToString("#0.0#") + "ns Limit :[<=8ns]");

                                                    if (RX_Std <= 8)
                                                        Stdfmod.UpdateTestResult(TestResult.PASS);
                                                    else
                                                        Stdfmod.UpdateTestResult(TestResult.FAIL);

                                                    Stdfmod.UpdateTestDesc("standard deviation of f_mod is :" + RX_Std.ToString("#0.0#") + "ns Limit :[<=8ns]");

                                                    // The error branches above return before this point,
                                                    // so these three sub-results are added only when all
                                                    // three values were computed.
                                                    testObj.TestResultObject.AddTest(diffTest);
                                                    testObj.TestResultObject.AddTest(Stdfop);
                                                    testObj.TestResultObject.AddTest(Stdfmod);

                                                    // In HardWare mode, if the case's result is not PASS
                                                    // at this point, the results are reset and the case
                                                    // is evaluated again from the raw coil voltage
                                                    // samples in fSKEyeData.
                                                    if(ModuleHelperTPR.scopeModeOfRun==ModeOfRunningScope.HardWare)
                                                    {
                                                        if (testCase.TestResultObject.TestResult != TestResult.PASS)
                                                        {
                                                            
                                                            testObj.TestResultObject.ResetTestResults();
                                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogAndCom, string.Format("{0} using CoilFullSample Data", testCase.TestCaseEnum));
                                                            if (qIvalidationhelpers.Count > 0)
                                                            {
                                                                // fSKEyeData here is the stream data from the
                                                                // HardWare branch above, which has already returned
                                                                // on null. An empty CoilVoltage list is reported as
                                                                // Error.
                                                                if(fSKEyeData.CoilVoltage.Count>0)
                                                                {
                                                                    // Each coil voltage sample is cast to ushort and
                                                                    // decoded as a 12-bit ADC value before it is loaded
                                                                    // into the signal lane.
                                                                    List<double> Voltage = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(0, fSKEyeData.CoilVoltage.ConvertAll(x=>(ushort)x));
                                                                    // ReadSignal without a path runs first, and then the
                                                                    // buffer, limits and length of m_Signal are filled
                                                                    // from the decoded voltages.
                                                                    qISignalLane.ReadSignal();
                                                                    if (Voltage.Count > 0)
                                                                    {
                                                                        qISignalLane.m_Signal.DataChunkBuffer = Voltage.ToArray();
                                                                        
                                                                        qISignalLane.m_Signal.MaxValue = Voltage.Max();
                                                                        qISignalLane.m_Signal.MinValue = Voltage.Min();
                                                                        // High and low are set to the trace's own maximum
                                                                        // and minimum, so edge crossings are taken between
                                                                        // its full extremes.
                                                                        qISignalLane.m_Signal.HighValue = Voltage.Max();
                                                                        qISignalLane.m_Signal.LowValue = Voltage.Min();
                                                                        qISignalLane.m_Signal.RecordLength = Voltage.Count();
                                                                        // At 2.4E-07 s per point, 1,000 samples span 240
                                                                        // microseconds.
                                                                        qISignalLane.m_Signal.SampleRate = 2.4E-07;// time perpoint
                                                                        qISignalLane.UpdateEdgeCrossings(qISignalLane.m_Signal.HighValue, qISignalLane.m_Signal.LowValue, 0, qISignalLane.m_Signal.DataChunkBuffer.Length);
                                                                       
                                                                        // The chunk bounds cover the whole buffer, from 0 to
                                                                        // the sample count.
                                                                        qISignalLane.m_Signal.ChunkStartIndex = 0;
                                                                        qISignalLane.m_Signal.ChunkEndIndex = Voltage.Count;
                                                                    }
                                                                    else
                                                                    {
                                                                        QITestResult error = new QITestResult("Tester failed to calculate measurements");
                                                                        error.UpdateTestResult(TestResult.Error);
                                                                        testObj.TestResultObject.AddTest(error);
                                                                        return result;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    QITestResult error = new QITestResult("Tester failed to calculate measurements");
                                                                    error.UpdateTestResult(TestResult.Error);
                                                                    testObj.TestResultObject.AddTest(error);
                                                                    return result;
                                                                }
                                                               
                                                                // Recomputes in CoilFullSample mode with no eye data
                                                                // and applies the same sign flip and limits. The
                                                                // same three result objects are then updated and
                                                                // added again after the reset.
                                                                qISignalLane.GetFrequencyModulationDepth(-15, out diff, out op_std, out RX_Std, ModeOfRunningScope.CoilFullSample, null);
                                                                diff = -diff;
                                                                if (diff >= -63.25 && diff <= -30.25)
                                                                    diffTest.UpdateTestResult(TestResult.PASS);
                                                                else
                                                                    diffTest.UpdateTestResult(TestResult.FAIL);

                                                                diffTest.UpdateTestDesc("Difference of the average cycle lengths is :" + diff.ToString("#0.0#") + "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]");

                                                                if (op_std <= 8)
                                                                    Stdfop.UpdateTestResult(TestResult.PASS);
                                                                else
                                                                    Stdfop.UpdateTestResult(TestResult.FAIL);

                                                                Stdfop.UpdateTestDesc("standard deviation of f_op is :" + op_std.ToString("#0.0#") + "ns Limit :[<=8ns]");

                                                                if (RX_Std <= 8)
                                                                    Stdfmod.UpdateTestResult(TestResult.PASS);
                                                                else
                                                                    Stdfmod.UpdateTestResult(TestResult.FAIL);

                                                                Stdfmod.UpdateTestDesc("standard deviation of f_mod is :" + RX_Std.ToString("#0.0#") + "ns Limit :[<=8ns]");

                                                                testObj.TestResultObject.AddTest(diffTest);
                                                                testObj.TestResultObject.AddTest(Stdfop);
                                                                testObj.TestResultObject.AddTest(Stdfmod);
                                                            }
                                                            else
                                                            {
                                                                QITestResult error = new QITestResult("Tester failed to calculate measurements");
                                                                error.UpdateTestResult(TestResult.Error);
                                                                testObj.TestResultObject.AddTest(error);
                                                                return result;
                                                            }
                                                        }

                                                    }
                                                }
                                                else
                                                {
                                                    // Without the Received_Power_Value packet no
                                                    // measurement window exists, so the case is marked
                                                    // Error.
                                                    testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                                                    testObj.TestResultObject.UpdateTestDesc("Unable to find RP/1 data packet.");
                                                }
                                            }
                                            else
                                            {
                                                // Reached when the SRQ/fsk response was missing or
                                                // was not Negotiation_Complete_Packet.
                                                testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                                testObj.TestResultObject.UpdateTestDesc("BSUT does not support FSK parameter as requested in SRQ/fsk packet");
                                            }
                                        }
                                        else
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                                            testObj.TestResultObject.UpdateTestDesc("Unable to find SRQ/fsk data packet");
                                        }
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                                        testObj.TestResultObject.UpdateTestDesc("Unable to find SRQ/rpr data packet");
                                    }
                                }
                                else
                                {
                                    // Each missing stage sets Error and a description on the case
                                    // itself rather than adding a sub-result.
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                                    testObj.TestResultObject.UpdateTestDesc("Unable to enter Negotiation phase.");
                                }
                            }
                            else if (testCase.TestResultObject.TestResult != TestResult.PASS)
                            {
                                // A missing capture file at outloaction ends here as Error.
                                testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                                testObj.TestResultObject.UpdateTestDesc("Unable to find log files, please verify setup and check once");
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                            testObj.TestResultObject.UpdateTestDesc("Unable to enter Calibration phase.");
                        }
                    }
                    else
                    {
                        // A result that is already PASS before validation is kept, and the method
                        // returns without checking anything.
                        testObj.TestResultObject.TestResult = TestResult.PASS;
                        return false;
                    }
                }
                else
                {
                    // An NA result (set by ExecuteTestcase for a power profile the case does
                    // not apply to) is kept, and the method returns false without checking.
                    testObj.TestResultObject.TestResult = TestResult.NA;
                    return false;
                }
                return result;
            }
            catch (Exception ex)
            {
                // Any exception, such as reading element 0 of an empty helper list, is logged with
                // the TestId and turns the case into Error, after which the method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogAndCom, testCase.TestId + " -> ValidateTest()" + ex);

                testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                testObj.TestResultObject.UpdateTestDesc("Invalid Data received, Unable to calculate required measurements");
            }
            return result;
        }

        /// <summary>
        /// Builds a new single-entry status list for waitforvalidMsgs, holding one Configuration
        /// message entry with the texts shown when the tester has or has not yet sent it.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> listobj = new List<StatusMessageElement>();
            StatusMessageElement Confpkt = new StatusMessageElement(MsgType.Configuration, false);
            Confpkt.strReceivedExpData = "Tester Sent Configuration Message";
            Confpkt.strNotreceivedExpData = "Tester yet to Send Configuration Message, please adjust the coil !";
            listobj.Add(Confpkt);
            StatusMessage statusMessage = new StatusMessage(listobj);
            return statusMessage;
        }
    }
}
