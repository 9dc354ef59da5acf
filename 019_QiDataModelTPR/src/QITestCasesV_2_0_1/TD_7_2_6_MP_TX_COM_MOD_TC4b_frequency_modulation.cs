/*
 * Runs one tester-driven capture of a power transmitter's frequency-modulated signal, then checks
 * the captured data against fixed timing limits. ExecuteTestcase must run first. It selects the
 * coil, starts the service, sends the test start and coil prompts, and waits for messages. It
 * stores the message snapshot in qIvalidationhelpers and the signal file path in outloaction.
 * ValidateTest then reads only the first helper entry and that path. It finds the calibration and
 * negotiation phases and checks the SRQ/fsk exchange. If the response is a LitePing, it measures
 * cycle-length difference and two standard deviations, and writes each as a sub-result on
 * testObj.TestResultObject. AddStatusMsgs supplies the status condition used while waiting for
 * messages.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;
using TelroTra;
using LordeLix;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    /// <summary>
    /// The testCase property must be assigned before ExecuteTestcase or ValidateTest, because both
    /// read testCase.TestResultObject and testObj directly.
    /// </summary>
    public class TD_7_2_6_MP_TX_COM_MOD_TC4b_frequency_modulation:iTestCase
    {
        /// <summary>
        /// Every tester command, scope call, message decode and wait goes through this object,
        /// taken from GetTesterCommCfgObject in the constructor.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// One entry is appended per ExecuteTestcase run that reaches the test body. ValidateTest
        /// reads index 0 only, so repeated runs on the same instance do not change what is
        /// validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Holds the path of the captured signal file, set in every branch that runs a test body.
        /// If no body ran it stays "", and File.Exists in ValidateTest then returns false.
        /// </summary>
        private string outloaction = "";
        /// <summary>
        /// Used as the base of the waveform file name, e.g. DirSignalPath + shortTestID + ".wfm",
        /// and as the name passed to SaveSignal.
        /// </summary>
        private string shortTestID = EnumHelper.GetTestCaseShortNameFromEnum(ComplianceTestEnum.TD_7_2_6);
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

        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }

            set
            {
                m_ObjComm = value;
            }
        }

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

        /// <summary>
        /// The helper list is created here, so Add in ExecuteTestcase never meets a null list
        /// unless the setter replaces it with null.
        /// </summary>
        public TD_7_2_6_MP_TX_COM_MOD_TC4b_frequency_modulation()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Runs only when three gates hold: the responder profile with potential power at least 15,
        /// the test selected, and either a tester-using scope mode or a connected scope. Each path
        /// through the body pairs Start_Service with Stop_Service and ends by setting the trigger
        /// back to NoTrigger.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool result = false;
            // For example, PotentialPowerValue 12 or a non-responder profile skips the hardware
            // entirely and marks the result NA. ValidateTest later turns NA into SKIPPED.
            if (QIHelper._dutProfile == DutProfile.QI_RESPONDER && CommonHelper.PotentialPowerValue >= 15)
            {
                // An unselected test does nothing here and sets no result, so ValidateTest sees
                // whatever result the object already held.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // TESTERONLY and BOTHTESTERANDSCOPE share this tester-driven body. Every other
                    // mode falls to the scope-only body below, which needs a live scope
                    // connection.
                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.TESTERONLY || ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.BOTHTESTERANDSCOPE)
                    {
                        // The same coil type is used for selection, StartTestCase, the
                        // coil-returned prompt and the stored helper. ValidateTest never reads it
                        // back from the helper.
                        CoilType qiCoilType = CoilType.LC_844nH_FullSample;
                        #region Test Coil Selection
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(qiCoilType, true);
                        #endregion

                        // Started before any trigger or test start, so the messages collected by
                        // waitforvalidMsgs fall inside this service session.
                        ObjComm.Start_Service(testObj.TestId);

                        #region Test Body
                        //Trigger FAT
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.AirInterface, false, GeneralRequest.PingGT, SpecificRequest.PingGT_CAPTURE_PING_PACKET_ONLY);
                        // The request bytes start with the decoded SRQ_FSK pattern. The two
                        // literal values are then appended after it, so their position depends on
                        // how many bytes the decode returns.
                        List<byte> lstReq = new List<byte>();
                        lstReq = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SRQ_FSK, -1);
                        lstReq.Add(3);
                        lstReq.Add(23);
                        // This branch passes the built request list. The scope-only branch passes
                        // null in the same position.
                        ObjComm.StartTestCase_V_1_3(1, qiCoilType, SectionID.SectionID_6, true, true, lstReq);
                        // The prompts run in order: first placement, then coil returned. The
                        // placement prompt names HC_7850nH while the returned prompt names the
                        // selected coil type.
                        ObjComm.Pol_UserInteractions(TestAction.INTERACTION_PlaceCoilFirstTime, CoilType.HC_7850nH, true, true);
                        ObjComm.Pol_UserInteractions(TestAction.INTERACTION_CoilReturned, qiCoilType, true, false);
                        // Blocks until the expected messages arrive or the five-minute delay
                        // passes. It uses AddStatusMsgs to tell the user whether the Configuration
                        // message has been sent yet.
                        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // Snapshot of decoded messages wrapped with the coil type. ValidateTest
                        // reads element 0 of this list as the source for every phase search.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, qiCoilType));

                        // In tester-only mode the signal comes from a log written under
                        // DirSignalPath. In both-mode the user must copy the scope waveform by
                        // hand, and the path is then assumed to be DirSignalPath + shortTestID +
                        // ".wfm".
                        if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.TESTERONLY)
                        {
                            outloaction = FWAppObj.FWHost.DirSignalPath + AppController.DMA3Filename + "_DMA3.log";

                        }
                        else
                        {
                            FWAppObj.FWHost.ShowMessage("Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                            outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                        }

                        // Setting the trigger back to NoTrigger before Stop_Service leaves the
                        // tester without an active capture trigger when the next test starts.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.NoTrigger, false, GeneralRequest.PingGT, SpecificRequest.PingGT_CAPTURE_PING_PACKET_ONLY);
                        ObjComm.Stop_Service(testObj.TestId);
                        #endregion
                    }
                    else
                    {
                        // Without a scope connection only a message is shown. No result is set and
                        // outloaction stays as it was, so validation then reports missing log
                        // files.
                        if (ScopeControl.ScopeConnectionStatus)
                        {
                            CoilType qiCoilType = CoilType.LC_844nH_FullSample;
                            #region Test Coil Selection
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(qiCoilType, true);
                            #endregion
                            ObjComm.Start_Service(testObj.TestId);
                            #region Test Body
                            //Added new function to run single scope for CV+ and FSK signals
                            ObjComm.ScopeObj.RunSingle();
                            ObjComm.ScopeObj.Wait();
                            //Trigger FAT
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.AirInterface, false, GeneralRequest.PingGT, SpecificRequest.PingGT_CAPTURE_PING_PACKET_ONLY);
                            // No extra request bytes are sent in this mode.
                            ObjComm.StartTestCase_V_1_3(1, qiCoilType, SectionID.SectionID_6, true, true, null);
                            ObjComm.Pol_UserInteractions(TestAction.INTERACTION_PlaceCoilFirstTime, CoilType.HC_7850nH, true, true);
                            ObjComm.Pol_UserInteractions(TestAction.INTERACTION_CoilReturned, qiCoilType, true, false);
                            ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, qiCoilType));

                            // The user confirms the acquisition before saving. If the scope missed
                            // it, replacing the coil reruns the exchange while the scope is still
                            // armed.
                            FWAppObj.FWHost.ShowMessage("Verify scope acquired signal or not, if not yet acquired, remove and place the coil again.\n once captured click OK");

                            {
                                // SaveSignal saves channel "1" and returns the stored path through
                                // outloaction. On failure the path is overwritten with the
                                // manual-copy location, after the user is asked to place the file
                                // there.
                                if (!ObjComm.ScopeObj.SaveSignal("1", shortTestID, out outloaction))
                                {
                                    FWAppObj.FWHost.ShowMessage("Unable to Copy scope waveform automatically,\n Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok");
                                    outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                                }
                            }

                            // Waits for the scope again after saving, before the trigger is
                            // cleared and the service stopped.
                            ObjComm.ScopeObj.Wait();
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.NoTrigger, false, GeneralRequest.PingGT, SpecificRequest.PingGT_CAPTURE_PING_PACKET_ONLY);
                            ObjComm.Stop_Service(testObj.TestId);
                            #endregion
                        }
                        else
                        {
                            // Only informs the user. The test result is left unchanged.
                            FWAppObj.FWHost.ShowMessage("Unable to Connect Tek Scope, Please verify Setup and make sure to install tekvisa software in testing PC and in Scope turn ON TekVisa LAN Server control then Try again.");
                        }
                    }

                }

            }
            else
            {
                // The NA description is what the report shows for ineligible devices.
                testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                testObj.TestResultObject.UpdateTestDesc("Test case is applicable to EPP with PTx having potential load power ≥15W.");
            }
            return result;
        }

        /// <summary>
        /// Walks a chain of lookups. Each missing step sets TDERROR or FAIL on the overall result
        /// with its own description and stops further checks. Any exception is caught and turned
        /// into TDERROR. The returned value is the local result, which each return statement hands
        /// back as initialised.
        /// </summary>
        public bool ValidateTest()
        {
            bool result = false;
            try
            {
                // A result of NA from ExecuteTestcase falls to the else branch and is rewritten as
                // SKIPPED.
                if (this.testObj.TestResultObject.TestResult != TestResult.NA)
                {
                    // A result already at PASS is left as is and no sub-results are added.
                    if (this.testObj.TestResultObject.TestResult != TestResult.PASS)
                    {

                        #region Variable Initialization
                        // Four sub-results numbered 1 to 4. The SRQ/fsk check is added as soon as
                        // it is decided; the three measurement ones are added only after a
                        // measurement is computed.
                        QITestResult qIfile = new QITestResult("TD_7_2_6 : Difference of the average cycle lengths", 1);
                        QITestResult qIfop = new QITestResult("TD_7_2_6 : standard deviation of f_op", 2);
                        QITestResult qIfmod = new QITestResult("TD_7_2_6 : standard deviation of f_mod", 3);
                        QITestResult qIfskvalidation = new QITestResult("TD_7_2_6 : Validate SRQ/fsk data packet fields", 4);
                        // Only a LitePing response sets this true, and only then do the signal
                        // measurements run.
                        bool FSKResponseValid = false;
                        // Starts non-null. In tester-only mode FormatFSKEyeData replaces it
                        // through its out argument, and the CoilFullSample retry later reads its
                        // CoilVoltage.
                        FSKEyeData oFSKEyeData = new FSKEyeData();
                        #endregion

                        QIPhaseControlHelper objhelper = ObjComm.objhelper;

                        // Reading index 0 needs at least one stored helper. With an empty list the
                        // indexer throws ArgumentOutOfRangeException, which the catch turns into
                        // TDERROR.
                        QIPhaseControl CalibPhase = objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Calibration_Phase, MsgType.AirInterface, -1, MsgDecodedEnum.MsgReceived);
                        if (CalibPhase != null)// Calibration Phase
                        {
                            // Checked before any message lookup, so a missing signal file reports
                            // the log-file error even when the messages would have passed.
                            if (File.Exists(outloaction))
                            {

                                // Searches for the negotiation phase that comes before the
                                // calibration phase's index, where the SRQ exchange is expected.
                                QIPhaseControl NegotiationPhase = objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase, CalibPhase.index);
                                if (NegotiationPhase != null)// match the SRQ and RPr */
                                {
                                    // The SRQ message matched with value 2 must be present, but
                                    // only its presence is checked. The errors name it SRQ/rpr.
                                    QIMsg RQ_reasonQV = objhelper.GetExpectedQIMessage(NegotiationPhase.qIMsgs, MsgType.DataPacket, MsgDecodedEnum.SRQ, 2);
                                    if (RQ_reasonQV != null)
                                    {
                                        // The SRQ message matched with value 3 is the one treated
                                        // as the SRQ/fsk request throughout.
                                        QIMsg RQ_FSKResp = objhelper.GetExpectedQIMessage(NegotiationPhase.qIMsgs, MsgType.DataPacket, MsgDecodedEnum.SRQ, 3);
                                        if (RQ_FSKResp != null)
                                        {
                                            // Writes the field checks for the SRQ/fsk packet into
                                            // qIfskvalidation. The PASS or FAIL set just below
                                            // then replaces its outcome while the description says
                                            // which response arrived.
                                            objhelper.VerifySpecificRequest_V2_0(qIfskvalidation,RQ_FSKResp, 3, -1, 2, 1, 3);

                                            // Looks up the message that answered the SRQ/fsk
                                            // request within the negotiation phase messages.
                                            QIMsg reqResponse = objhelper.GetQImessageResponse(NegotiationPhase.qIMsgs, RQ_FSKResp, MsgDecodedEnum.NoNextMsgRcvdmsg);
                                            if (reqResponse != null)
                                            {
                                                // A LitePing reply counts as acceptance. Any other
                                                // type marks the sub-result FAIL, and the overall
                                                // result becomes FAIL with the does-not-support
                                                // description.
                                                if (reqResponse.msgType == MsgType.LitePing)
                                                {
                                                    FSKResponseValid = true;
                                                    qIfskvalidation.UpdateTestResult(TestResult.PASS);
                                                }
                                                else
                                                {
                                                    FSKResponseValid = false;
                                                    qIfskvalidation.UpdateTestResult(TestResult.FAIL);
                                                }
                                                // Example: a LitePing at a start time the formatter
                                                // renders as milliseconds gives "Received LitePing
                                                // response for SRQ/fsk packet at" followed by that
                                                // time.
                                                qIfskvalidation.UpdateTestDesc(string.Format("Received {0} response for SRQ/fsk packet at {1}", reqResponse.msgType, StaticHelpers.FormatTime(reqResponse.dStartTime, Units.MILLI)));
                                            }
                                            else
                                            {
                                                FSKResponseValid = false;
                                                qIfskvalidation.UpdateTestResult(TestResult.FAIL);
                                                qIfskvalidation.UpdateTestDesc("No response was generated for SRQ/fsk data packet, verify the setup and rerun");
                                            }

                                            // Added whether it passed or failed, so the report
                                            // always holds the SRQ/fsk check once a request was
                                            // found.
                                            this.testObj.TestResultObject.AddTest(qIfskvalidation);

                                            if (FSKResponseValid)
                                            {

                                                // The first received air-interface message in
                                                // calibration marks the window start, and the first
                                                // far-field LitePing data packet after it marks the
                                                // end. Tester-only eye data spans
                                                // CInProgresMsg.dStopTime to logStarted.dStartTime.
                                                QIMsg CInProgresMsg = objhelper.GetExpectedQIMessage(CalibPhase.qIMsgs, MsgType.AirInterface, MsgDecodedEnum.MsgReceived, 1);
                                                // With CInProgresMsg null, the lifted comparison
                                                // against a null double is false for every message,
                                                // so Find returns null instead of throwing.
                                                QIMsg logStarted = CalibPhase.qIMsgs.Find(x => x.msgCategory == MsgCategory.DataPacket_LitePing_Farfield && x.dStartTime > CInProgresMsg?.dStartTime);
                                                if (CInProgresMsg != null)
                                                {
                                                    List<FSKEyeData> lstEyeData = new List<FSKEyeData>();
                                                    QISignalLane Lp = new QISignalLane();
                                                    double Averagecyclelength = 0;
                                                    double STDDEVf_op = 0;
                                                    double STDDEVf_mod = 0;

                                                    // Tester-only measurements come from streamed eye
                                                    // data. Other modes read the saved waveform file at
                                                    // outloaction.
                                                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.TESTERONLY)
                                                    {
                                                        if (logStarted != null)
                                                        {

                                                            DataStreamService dataStreamService = DataStreamService.getDatastreamerServiceObj();
                                                            dataStreamService.FormatFSKEyeData(CInProgresMsg.dStopTime, logStarted.dStartTime, out oFSKEyeData);

                                                            // A missing or empty set of time periods cannot be
                                                            // measured. A TDERROR sub-result is added and
                                                            // validation ends.
                                                            if (oFSKEyeData != null && oFSKEyeData.Timeperiods.Count > 0)
                                                            {
                                                                Lp.GetFrequencyModulationDepth(125, out Averagecyclelength, out STDDEVf_op, out STDDEVf_mod, ModuleHelperTPR.scopeModeOfRun, oFSKEyeData);

                                                            }
                                                            else
                                                            {
                                                                QITestResult tdResults = new QITestResult("Tester failed to calculate measurements");
                                                                tdResults.UpdateTestResult(TestResult.TDERROR);
                                                                this.testObj.TestResultObject.AddTest(tdResults);
                                                                return result;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            QITestResult tdResults = new QITestResult("Tester failed to calculate measurements");
                                                            tdResults.UpdateTestResult(TestResult.TDERROR);
                                                            this.testObj.TestResultObject.AddTest(tdResults);
                                                            return result;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // The file is loaded, then edge crossings are
                                                        // computed over the full buffer using the signal's
                                                        // high and low values as levels. The modulation
                                                        // depth calculation needs those crossings.
                                                        Lp.ReadSignal(outloaction, ChannelOptions.FILE);
                                                        Lp.UpdateEdgeCrossings(Lp.m_Signal.HighValue, Lp.m_Signal.LowValue, 0, Lp.m_Signal.DataChunkBuffer.Length);
                                                        Lp.GetFrequencyModulationDepth(125, out Averagecyclelength, out STDDEVf_op, out STDDEVf_mod, ModuleHelperTPR.scopeModeOfRun);
                                                    }

                                                    // Passes only inside 249 to 282 ns inclusive. For
                                                    // example 265.347 passes and shows "265.35", while
                                                    // 282.5 fails; the "#0.0#" format shows one or two
                                                    // decimals.
                                                    qIfile.UpdateTestResult(Averagecyclelength >= (double)249 && Averagecyclelength <= (double)282 ? TestResult.PASS : TestResult.FAIL);
                                                    qIfile.UpdateTestDesc("Difference of the average cycle lengths is :" + Averagecyclelength.ToString("#0.0#") + "ns, Limit: [249 ns ≤ 𝑇1 − 𝑇2 ≤ 282 ns]");
                                                    // Both standard deviations pass at 20 ns or less.
                                                    // For example 20.0 passes and 20.01 fails.
                                                    qIfop.UpdateTestResult(STDDEVf_op <= (double)20 ? TestResult.PASS : TestResult.FAIL);
                                                    qIfop.UpdateTestDesc("standard deviation of f_op is :" + STDDEVf_op.ToString("#0.0#") + "ns Limit :[<=20ns]");
                                                    qIfmod.UpdateTestResult(STDDEVf_mod <= (double)20 ? TestResult.PASS : TestResult.FAIL);
                                                    qIfmod.UpdateTestDesc("standard deviation of f_mod is :" + STDDEVf_mod.ToString("#0.0#") + "ns Limit :[<=20ns]");
                                                    this.testObj.TestResultObject.AddTest(qIfile);
                                                    this.testObj.TestResultObject.AddTest(qIfop);
                                                    this.testObj.TestResultObject.AddTest(qIfmod);

                                                    #region Repeat to validate using CoilFullSample
                                                    // Only tester-only runs get a second attempt. It
                                                    // uses the raw coil voltage samples from the eye
                                                    // data, and only when the overall result read back
                                                    // is not PASS.
                                                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.TESTERONLY)
                                                    {
                                                        if (testCase.TestResultObject.TestResult != TestResult.PASS)
                                                        {
                                                            // Cleared before the retry. The re-add below covers
                                                            // only the three measurement sub-results, not
                                                            // qIfskvalidation.
                                                            testObj.TestResultObject.ResetTestResults();

                                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, $"{testCase.TestCaseEnum} using CoilFullSample Data");

                                                            #region Read using CoilFullSample ID
                                                            if (qIvalidationhelpers.Count > 0)
                                                            {
                                                                // The retry needs coil voltage samples. Without them
                                                                // a TDERROR sub-result is added and validation ends.
                                                                if (oFSKEyeData.CoilVoltage.Count > 0)
                                                                {

                                                                    // Each sample is cast to ushort before the 12-bit
                                                                    // ADC decode, so any fractional part is dropped by
                                                                    // the cast.
                                                                    List<double> outdata = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(0,oFSKEyeData.CoilVoltage.ConvertAll(x => (ushort)x));
                                                                    // The signal is reset through ReadSignal with no
                                                                    // arguments. Its buffer, limits and length are then
                                                                    // replaced by the decoded samples, with high and low
                                                                    // set to the sample maximum and minimum.
                                                                    Lp.ReadSignal();
                                                                    if (outdata.Count > 0)
                                                                    {
                                                                        Lp.m_Signal.DataChunkBuffer = outdata.ToArray();
                                                                        Lp.m_Signal.MaxValue = outdata.Max();
                                                                        Lp.m_Signal.MinValue = outdata.Min();
                                                                        Lp.m_Signal.HighValue = outdata.Max();
                                                                        Lp.m_Signal.LowValue = outdata.Min();
                                                                        Lp.m_Signal.RecordLength = outdata.Count();
                                                                        Lp.m_Signal.SampleRate = 2.4E-7;
                                                                        // Edge crossings use the sample extremes as levels
                                                                        // over the whole buffer. The chunk indices then
                                                                        // cover 0 to the sample count.
                                                                        Lp.UpdateEdgeCrossings(Lp.m_Signal.HighValue, Lp.m_Signal.LowValue, 0, Lp.m_Signal.DataChunkBuffer.Length);
                                                                        Lp.m_Signal.ChunkStartIndex = 0;
                                                                        Lp.m_Signal.ChunkEndIndex = outdata.Count;
                                                                    }
                                                                    else
                                                                    {
                                                                        QITestResult tdResults = new QITestResult("Tester failed to calculate measurements");
                                                                        tdResults.UpdateTestResult(TestResult.TDERROR);
                                                                        this.testObj.TestResultObject.AddTest(tdResults);
                                                                        return result;
                                                                    }

                                                                }
                                                                else
                                                                {
                                                                    QITestResult tdResults = new QITestResult("Tester failed to calculate measurements");
                                                                    tdResults.UpdateTestResult(TestResult.TDERROR);
                                                                    this.testObj.TestResultObject.AddTest(tdResults);
                                                                    return result;
                                                                }

                                                                // Called with SCOPEONLY and no eye-data argument,
                                                                // the same form as the file-based call, so the
                                                                // computation runs on the buffer just loaded into
                                                                // Lp.
                                                                Lp.GetFrequencyModulationDepth(125, out Averagecyclelength, out STDDEVf_op, out STDDEVf_mod, ModeOfRunningScope.SCOPEONLY);
                                                                // Same limits as the first pass; the new values
                                                                // overwrite the outcome and description of the same
                                                                // sub-result objects before they are added again.
                                                                qIfile.UpdateTestResult((Averagecyclelength >= (double)249 && Averagecyclelength <= (double)282) ? TestResult.PASS : TestResult.FAIL);
                                                                qIfile.UpdateTestDesc("Difference of the average cycle lengths is :" + Averagecyclelength.ToString("#0.0#") + "ns, Limit: [249 ns ≤ 𝑇1 − 𝑇2 ≤ 282 ns]");
                                                                qIfop.UpdateTestResult(STDDEVf_op <= (double)20 ? TestResult.PASS : TestResult.FAIL);
                                                                qIfop.UpdateTestDesc("standard deviation of f_op is :" + STDDEVf_op.ToString("#0.0#") + "ns Limit :[<=20ns]");
                                                                qIfmod.UpdateTestResult(STDDEVf_mod <= (double)20 ? TestResult.PASS : TestResult.FAIL);
                                                                qIfmod.UpdateTestDesc("standard deviation of f_mod is :" + STDDEVf_mod.ToString("#0.0#") + "ns Limit :[<=20ns]");
                                                                this.testObj.TestResultObject.AddTest(qIfile);
                                                                this.testObj.TestResultObject.AddTest(qIfop);
                                                                this.testObj.TestResultObject.AddTest(qIfmod);
                                                            }
                                                            else
                                                            {
                                                                QITestResult tdResults = new QITestResult("Tester failed to calculate measurements");
                                                                tdResults.UpdateTestResult(TestResult.TDERROR);
                                                                this.testObj.TestResultObject.AddTest(tdResults);
                                                                return result;
                                                            }
                                                            #endregion
                                                        }
                                                    }
                                                    #endregion
                                                }
                                                else
                                                {
                                                    // Reached when the calibration phase has no received
                                                    // air-interface message to anchor the measurement
                                                    // window.
                                                    testObj.TestResultObject.UpdateTestResult(TestResult.TDERROR);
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
                                            testObj.TestResultObject.UpdateTestResult(TestResult.TDERROR);
                                            testObj.TestResultObject.UpdateTestDesc("Unable to find SRQ/fsk data packet");
                                        }

                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.TDERROR);
                                        testObj.TestResultObject.UpdateTestDesc("Unable to find SRQ/rpr data packet");
                                    }

                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.TDERROR);
                                    testObj.TestResultObject.UpdateTestDesc("Unable to enter Negotiation phase.");
                                }

                            }
                            else
                            {
                                // A missing signal file is reported as TDERROR with a request to
                                // check the setup.
                                if (testCase.TestResultObject.TestResult != TestResult.PASS)
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.TDERROR);
                                    testObj.TestResultObject.UpdateTestDesc("Unable to find log files, please verify setup and check once.");
                                }
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.TDERROR);
                            testObj.TestResultObject.UpdateTestDesc("Unable to enter Calibration phase.");
                        }
                    }
                }
                else
                {
                    testObj.TestResultObject.TestResult = TestResult.SKIPPED;
                    return false;
                }
            }
            catch (Exception e)
            {
                // The exception is logged with the test ID. The reported result does not say which
                // step failed.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, $"{testCase.TestId} -> ValidateTest()" + e);
                testObj.TestResultObject.UpdateTestResult(TestResult.TDERROR);
                testObj.TestResultObject.UpdateTestDesc("Invalid Data received, Unable to calculate required measurements");
            }
            return result;
        }

        /// <summary>
        /// Built fresh for each wait. It holds one element expecting a Configuration message, with
        /// one text for when it has been received and one asking the user to adjust the coil until
        /// it is.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatusMsgs = new List<StatusMessageElement>();
            StatusMessageElement msgelement = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.NoNextMsgRcvdmsg);
            msgelement.strReceivedExpData = "Tester Sent Configuration Message";
            msgelement.strNotreceivedExpData = "Tester yet to Send Configuration Message, please adjust the coil !";
            lstStatusMsgs.Add(msgelement);
            return new StatusMessage(lstStatusMsgs);
        }
    }
}
