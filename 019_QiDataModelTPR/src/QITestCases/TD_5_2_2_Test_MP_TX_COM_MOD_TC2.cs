/*
 * Runs and judges one compliance test that drives a tester against a device that is not on the
 * Base profile. It captures the coil signal, then checks FSK timing in the window between the
 * BaseGSR packet and the PT1NegotiationConfig message that follows it. ExecuteTestcase must run
 * first: it selects a coil, starts the service and test case, waits for the message described by
 * AddStatusMsgsTC2a, stores the received messages in qIvalidationhelpers and sets outloaction to
 * the capture file. ValidateTest then reads those two shared fields, computes three measurements
 * through QISignalLane and records PASS or FAIL subtests, retrying once from raw coil samples in
 * Tester_CMD mode. Both methods return false on every path, so outcomes are carried only by
 * testObj.TestResultObject.
 */
using AppFrameWork;
using TelroTra;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCases
{
    /// <summary>
    /// testCase must be assigned before either method is called, because both dereference testObj
    /// and its TestResultObject without a null check.
    /// </summary>
    public class TD_5_2_2_Test_MP_TX_COM_MOD_TC2 : iTestCase
    {
        #region tab

        /// <summary>
        /// Set by the constructor from GetTesterCommCfgObject. Every tester, scope and message call
        /// in both methods goes through this object.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Gains one entry each time ExecuteTestcase reaches its capture path, and ValidateTest
        /// reads only index 0. If the list is empty, indexing throws inside ValidateTest's try
        /// block, so the error is logged and the result is left as it was.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Path to the capture file, written by ExecuteTestcase. ValidateTest marks the case
        /// NOT_EXECUTED when no file exists at this path.
        /// </summary>
        private string outloaction = "";
        /// <summary>
        /// Used both as the waveform file's base name and in the operator prompts, so the saved
        /// file and the expected path agree.
        /// </summary>
        private string shortTestID = EnumHelper.GetTestCaseShortNameFromEnum(ComplianceTestEnum.TD_5_2_2_Test_MP_TX_COM_MOD_TC2);
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        #endregion

        #region CTOR

        /*! \fn TD_5_2_2_Test_MP_TX_COM_MOD_TC2()
        *  \brief Constructor
        *  \return NONE.
        */
        public TD_5_2_2_Test_MP_TX_COM_MOD_TC2()
        {
            // The list starts empty here. ExecuteTestcase adds to it, and ValidateTest needs at
            // least one entry.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        #endregion

        #region Methods

        /*! \fn ExecuteTestcase()
       *  \brief Function to execute TD_5_2_2
       *  \return True/False
      */
        public bool ExecuteTestcase()
        {
            // Never set to true; this method reports only through the test result object.
            bool RetVal = false;

            // Only non Base-profile devices run this case. A Base-profile device is marked not
            // applicable and never touches the tester.
            if (QIHelper._dutProfile != DutProfile.Base)
            {
                // An unselected case does nothing at all, and its result is not touched.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // ASVPlus and Tester_CMD share one sequence in which messages are captured
                    // first and the capture file is located afterwards. Every other mode drives
                    // the Tek scope directly in the else branch and needs it connected.
                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.ASVPlus||
                        ModuleHelperTPR.scopeModeOfRun== ModeOfRunningScope.Tester_CMD)
                    {
                        // Coil2 is the default. A higher potential power switches to Coil10.
                        CoilType coiltype1 = CoilType.Coil2;

                        // The value is cast to int before comparing, so a value of 7 selects
                        // Coil10 while 6 keeps Coil2.
                        if ((int)CommonHelper.potentialPower > 6)
                            coiltype1 = CoilType.Coil10;

                        // The coil must be selected before the service starts so that the run uses
                        // it.
                        m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coiltype1, true);
                        m_ObjComm.Start_Service(testObj.TestId, isubsample: 223);

                        // The packet trigger is armed on BaseGSR before the test case starts, so
                        // it is in place when the GSR packet later analysed by ValidateTest is
                        // sent.
                        m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(
                             triggeronMessage: false,
                             triggeronmsgType: MsgType.BaseGSR,
                             triggerDecodedMSG: false,
                             triggerGeneralReq: GeneralRequest.StartTestCase,
                             triggerSpecificReq: SpecificRequest.None);

                        // The Base profile value is passed here whatever the device's own profile
                        // is; the device is already known to be on a different profile.
                        m_ObjComm.StartTestCase((byte)ComplianceTestEnum.TD_5_2_2_Test_MP_TX_COM_MOD_TC2, (int)DutProfile.Base, coiltype1, true, true);

                        // Start is sent on Coil1, while the pause below uses the selected coil.
                        m_ObjComm.Pol_UserInteractions(TestAction.Start, CoilType.Coil1, true, true);//send start btn to base

                        // The pause is sent only after this wait has passed since the start.
                        m_ObjComm.WaitFor(500);
                        m_ObjComm.Pol_UserInteractions(TestAction.Pause, coiltype1);//send pause btn to base 

                        // Waits for the expectation built by AddStatusMsgsTC2a, the configuration
                        // message after BaseGSR, bounded by the five-minute timing parameter.
                        m_ObjComm.waitforvalidMsgs(10,
                                                   m_ObjComm.QITimingParameters._5_MinutesDelay,
                                                    m_ObjComm.iFWmsupdateCount,
                                                    AddStatusMsgsTC2a());

                        // This snapshot of received messages is what ValidateTest searches for the
                        // phase, the GSR packet and the configuration message.
                        qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coiltype1));

                        // Tester_CMD captures data in a log file. ASVPlus relies on the operator
                        // saving a scope waveform.
                        if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Tester_CMD)
                        {

                            // Built by plain concatenation, so the path is valid only if
                            // DirSignalPath ends with a separator. In Tester_CMD, ValidateTest
                            // only checks that this file exists and takes the samples from
                            // DataStreamService.
                            outloaction = FWAppObj.FWHost.DirSignalPath +
                                       AppController.DMA3Filename + "_DMA3.log";
                        }
                        else
                        {
                            // The operator must save the waveform under exactly this name, because
                            // the path below is assumed rather than checked here.
                            FWAppObj.FWHost.ShowMessage("Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" +
                                                 $"{FWAppObj.FWHost.DirSignalPath } as {shortTestID}.wfm \n once copied click Ok",
                                                 "", "",
                                                 MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            outloaction = FWAppObj.FWHost.DirSignalPath +
                                       shortTestID + ".wfm";
                        }



                        // The trigger is moved off BaseGSR before the service stops, which closes
                        // the capture.
                        m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(
                            triggeronMessage: false,
                           triggeronmsgType: MsgType.Base_Reserved_0,
                           triggerDecodedMSG: false,
                            triggerGeneralReq: GeneralRequest.StartTestCase,
                            triggerSpecificReq: SpecificRequest.None);
                        // Stops the service started with the same TestId.
                        m_ObjComm.Stop_Service(testObj.TestId);
                    }
                    else
                    {


                        // Without a scope connection only a message is shown. Nothing is captured
                        // and outloaction is not updated.
                        if (ScopeControl.ScopeConnectionStatus)
                        {

                            // The trigger is armed before the coil and service are set up, and
                            // again below after the scope is armed.
                            m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(
                                 triggeronMessage: false,
                                  triggeronmsgType: MsgType.BaseGSR,
                                  triggerDecodedMSG: false,
                                  triggerGeneralReq: GeneralRequest.StartTestCase,
                                  triggerSpecificReq: SpecificRequest.None);

                            CoilType coiltype1 = CoilType.Coil2;

                            if ((int)CommonHelper.potentialPower > 6)
                                coiltype1 = CoilType.Coil10;

                            m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coiltype1, true);

                            // The order here differs from the branch above: the service starts
                            // before the scope is armed for one acquisition.
                            m_ObjComm.Start_Service(testObj.TestId, isubsample: 223);

                            // A single acquisition is armed before the test case starts, so the
                            // scope catches the packets that follow.
                            m_ObjComm.ScopeObj.RunSingle();
                            m_ObjComm.ScopeObj.Wait();

                            // The BaseGSR trigger is set again once the scope is armed and before
                            // the test case starts.
                            m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(
                                       triggeronMessage: false,
                                       triggeronmsgType: MsgType.BaseGSR,
                                       triggerDecodedMSG: false,
                                       triggerGeneralReq: GeneralRequest.StartTestCase,
                                       triggerSpecificReq: SpecificRequest.None);

                            m_ObjComm.StartTestCase((byte)ComplianceTestEnum.TD_5_2_2_Test_MP_TX_COM_MOD_TC2, (int)DutProfile.Base, coiltype1, true, true);

                            m_ObjComm.Pol_UserInteractions(TestAction.Start, CoilType.Coil1, true, true);//send start btn to base

                            m_ObjComm.WaitFor(500);
                            m_ObjComm.Pol_UserInteractions(TestAction.Pause, coiltype1);//send pause btn to base 

                            // Same wait as in the other branch: for the configuration message,
                            // bounded by five minutes.
                            m_ObjComm.waitforvalidMsgs(10,
                                                       m_ObjComm.QITimingParameters._5_MinutesDelay,
                                                        m_ObjComm.iFWmsupdateCount,
                                                        AddStatusMsgsTC2a());

                            qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coiltype1));


                            // The operator confirms the capture, or re-places the coil, before the
                            // waveform is saved.
                            FWAppObj.FWHost.ShowMessage("Verify scope acquired signal or not, if not yet acquired, remove and place the coil again.\n once captured click OK");

                            // Saves channel "1" under shortTestID and returns the saved path
                            // through outloaction.
                            if (!m_ObjComm.ScopeObj.SaveSignal("1",
                                shortTestID, out outloaction))
                            {
                                FWAppObj.FWHost.ShowMessage("Unable to Copy scope waveform automatically,\n Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" +
                                                    $"{FWAppObj.FWHost.DirSignalPath } as {shortTestID}.wfm \n once copied click Ok");
                                // After a failed save the path is assumed from the operator's
                                // manual copy.
                                outloaction = FWAppObj.FWHost.DirSignalPath +
                                              shortTestID + ".wfm";
                            }


                            // Waits for the scope again before the trigger is changed and the
                            // service stops.
                            m_ObjComm.ScopeObj.Wait();


                            m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(
                            triggeronMessage: false,
                           triggeronmsgType: MsgType.Base_Reserved_0,
                           triggerDecodedMSG: false,
                            triggerGeneralReq: GeneralRequest.StartTestCase,
                            triggerSpecificReq: SpecificRequest.None);
                            // Ends the run started above with the same TestId.
                            m_ObjComm.Stop_Service(testObj.TestId);

                        }
                        else
                            FWAppObj.FWHost.ShowMessage("Unable to Connect Tek Scope, Please verify Setup and make sure to install tekvisa software in testing PC and in Scope turn ON TekVisa LAN Server control then Try again.");

                    }
                }
            }
            else
            {
                // ValidateTest checks for this NA result first and keeps it without measuring.
                testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                testObj.TestResultObject.UpdateTestDesc("Test case is not Applicable to Base Power Profile BSUT's.");
            }

            return RetVal;

        }
        /*! \fn ValidateTest()
        *  \brief Function to validate TD_5_2_2
        *  \return True/False
        */
        public bool ValidateTest()
        {
            // Never set to true; the outcome is recorded only in testObj.TestResultObject.
            bool RetVal = false;

            // Any exception in validation is logged by the catch below. The result then keeps
            // whatever was set before the throw.
            try
            {
                // A not-applicable result from ExecuteTestcase is kept as it is and no
                // measurement is attempted.
                if (testObj.TestResultObject.TestResult == TestResult.NA)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                    return RetVal;
                }

                // All three subtests are created up front, so the first measurement and the
                // Tester_CMD retry update and add the same objects.
                var subtest1 = new QITestResult("TD_5.2.2(1): Difference of the average cycle lengths", 1);
                var subtest2 = new QITestResult("TD_5.2.2(2): standard deviation of f_op", 2);
                var subtest3 = new QITestResult("TD_5.2.2(1): standard deviation of f_mod", 3);

                // In Tester_CMD the file's contents are not read, but it must still exist for any
                // measurement to run.
                if (File.Exists(outloaction))
                {
                    // Stays this empty instance in non-Tester_CMD modes. In Tester_CMD it is
                    // replaced by the out value of FormatFSKEyeData.
                    FSKEyeData obj = new FSKEyeData();

                    // Enter Phase #1
                    var Phase1Control = m_ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelpers[0].QIPhaseControl,
                                                                               Phase_Type.Phase0, 0);

                    // A missing phase leads to NOT_EXECUTED with the identification and
                    // configuration message.
                    if (Phase1Control != null)
                    {
                        // The GSR packet marks the start of the measured window, and its stop time
                        // is used below.
                        var GSRPacket = m_ObjComm.objhelper.GetExpectedPacketfromPhase(Phase1Control, MsgType.BaseGSR);

                        if (GSRPacket != null)
                        {
                            // The configuration message found after the GSR packet marks the end
                            // of the window.
                            var Config11 = m_ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelpers[0].qIMsgs,
                                       GSRPacket, true, MsgDecodedEnum.PT1NegotiationConfig);
                              
                            if (Config11 != null)
                            {
                                var timePeriods = new List<FSKEyeData>();
                                QISignalLane lane = new QISignalLane();

                                double diffcyclelength,
                                        modPeriodstdDev,
                                        Pstdev;

                                // Tester_CMD measures from streamed FSK data. Other modes measure
                                // the saved scope waveform.
                                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Tester_CMD)
                                {
                                    var streamService = DataStreamService.getDatastreamerServiceObj(false);
                                    // The window runs from the GSR packet's stop time to the
                                    // configuration message's start time.
                                    streamService.FormatFSKEyeData(GSRPacket.dStopTime,
                                                                   Config11.dStartTime, out obj);

                                    // If no FSK data or no time periods were produced, an error
                                    // subtest is added as NOT_EXECUTED and validation returns.
                                    if (obj != null && obj.Timeperiods.Count > 0)
                                    {
                                        lane.GetFrequencyModulationDepth(125, out diffcyclelength, out Pstdev, out modPeriodstdDev, ModuleHelperTPR.scopeModeOfRun, obj, null);
                                    }
                                    else
                                    {
                                        var Error = new QITestResult("Tester failed to calculate measurements");
                                        Error.UpdateTestResult(TestResult.NOT_EXECUTED);
                                        testObj.TestResultObject.AddTest(Error, true);
                                        return RetVal;
                                    }
								}
                                else
                                {
                                    // Reads the capture file from outloaction.
                                    lane.ReadSignal(outloaction, 45);
                                    // Finds edge crossings between the signal's high and low
                                    // values across the whole buffer. The call below passes no
                                    // data object, so it relies on this lane state.
                                    lane.UpdateEdgeCrossings(lane.m_Signal.HighValue,
                                                              lane.m_Signal.LowValue,
                                                               0,
                                                             lane.m_Signal.DataChunkBuffer.Length);

                                    lane.GetFrequencyModulationDepth(125, out diffcyclelength, out Pstdev, out modPeriodstdDev, ModuleHelperTPR.scopeModeOfRun, null, null);

								}
                                #region checkthelimitsandupdate

                                // Both bounds are inclusive: 249.0 and 282.0 pass, while 248.9 and
                                // 282.1 fail.
                                if (diffcyclelength >= 249 && diffcyclelength <= 282)
                                    subtest1.UpdateTestResult(TestResult.PASS);
                                else
                                    subtest1.UpdateTestResult(TestResult.FAIL);

                                // The "#0.0#" format keeps one to two decimals, so 265 prints as
                                // 265.0 and 265.456 as 265.46.
                                subtest1.UpdateTestDesc($"Difference of the average cycle lengths is :{diffcyclelength.ToString("#0.0#")}ns, Limit: [249.0 ns ≤ 𝑇1 − 𝑇2 ≤ 282.0 ns]");

                                // The limit is inclusive, so exactly 20 passes.
                                if (Pstdev <= 20)
                                    subtest2.UpdateTestResult(TestResult.PASS);
                                else
                                    subtest2.UpdateTestResult(TestResult.FAIL);

                                subtest2.UpdateTestDesc($"standard deviation of f_op is :{Pstdev.ToString("#0.0#")}ns Limit :[<=20ns]");


                                // Same inclusive 20 limit as for the other standard deviation.
                                if (modPeriodstdDev <= 20)
                                    subtest3.UpdateTestResult(TestResult.PASS);
                                else
                                    subtest3.UpdateTestResult(TestResult.FAIL);

                                subtest3.UpdateTestDesc($"standard deviation of f_mod is :{modPeriodstdDev.ToString("#0.0#")}ns Limit :[<=20ns]");


								// The three subtests are added here, and the Tester_CMD check
								// below reads the overall result after they are added.
								testObj.TestResultObject.AddTest(subtest1, true);
                                testObj.TestResultObject.AddTest(subtest2, true);
                                testObj.TestResultObject.AddTest(subtest3, true);


                                #endregion

                                // Only Tester_CMD gets a second attempt, using the raw coil
                                // samples carried in obj.
                                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Tester_CMD)
                                {
                                    // Any overall result other than PASS, including FAIL, triggers
                                    // the retry.
                                    if (testCase.TestResultObject.TestResult != TestResult.PASS)
                                    {
                                        // Called before the same three subtest objects are updated
                                        // and added again by the second pass.
                                        testObj.TestResultObject.ResetTestResults();

                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General,
                                                $"{testCase.TestCaseEnum} using CoilFullSample Data");
                                        if (qIvalidationhelpers.Count > 0)
                                        {
                                            // CoilVoltage comes from the FSK data built for the
                                            // first pass. No samples means NOT_EXECUTED and a
                                            // return.
                                            if (obj.CoilVoltage.Count > 0)
                                            {
                                                var service = DataStreamService.getDatastreamerServiceObj(false);

                                                // Each sample is cast to ushort and then decoded as
                                                // a 12-bit ADC value.
                                                var sampledArray = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(0, obj.CoilVoltage.ConvertAll(x =>
                                                (ushort)x));


                                                // Called with no file. The signal's buffer and
                                                // levels are then filled from the decoded samples.
                                                lane.ReadSignal();
                                                if (sampledArray.Count > 0)
                                                {
                                                    lane.m_Signal.DataChunkBuffer = sampledArray.ToArray();

                                                    // High and low are set to the sample maximum and
                                                    // minimum, so edge detection spans the full swing.
                                                    // For example, samples 0.1, 0.9, 0.4 give 0.9 and
                                                    // 0.1.
                                                    lane.m_Signal.MaxValue = sampledArray.Max();
                                                    lane.m_Signal.MinValue = sampledArray.Min();
                                                    lane.m_Signal.HighValue = sampledArray.Max();
                                                    lane.m_Signal.LowValue = sampledArray.Min();
                                                    lane.m_Signal.RecordLength = sampledArray.Count();
                                                    // A fixed value assigned as given, independent of
                                                    // any scope setting.
                                                    lane.m_Signal.SampleRate = 2.4e-07;


                                                    // Edge crossings are computed over the whole rebuilt
                                                    // buffer before the measurement.
                                                    lane.UpdateEdgeCrossings(lane.m_Signal.HighValue,
                                                                             lane.m_Signal.LowValue,
                                                                              0,
                                                                            lane.m_Signal.DataChunkBuffer.Length);

                                                    // The chunk covers the full array: indices 0 to
                                                    // Count.
                                                    lane.m_Signal.ChunkStartIndex = 0;
                                                    lane.m_Signal.ChunkEndIndex = sampledArray.Count;
													}
                                                else
                                                {
                                                    var Error = new QITestResult("Tester failed to calculate measurements");
                                                    Error.UpdateTestResult(TestResult.NOT_EXECUTED);
                                                    testObj.TestResultObject.AddTest(Error, true);
                                                    return RetVal;
                                                }
                                            }
                                            else
                                            {
                                                var Error = new QITestResult("Tester failed to calculate measurements");
                                                Error.UpdateTestResult(TestResult.NOT_EXECUTED);
                                                testObj.TestResultObject.AddTest(Error, true);
                                                return RetVal;
                                            }

                                            // IdentifyAndReport is passed instead of the current
                                            // run mode, with no data object, so the rebuilt lane
                                            // signal is what gets measured.
                                            lane.GetFrequencyModulationDepth(125, out diffcyclelength, out Pstdev, out modPeriodstdDev, ModeOfRunningScope.IdentifyAndReport, null, null);

                                            #region CheckthelimitsS1andUpdate

                                            // Same inclusive limits as the first pass: 249 to 282
                                            // ns, then 20 ns for each standard deviation.
                                            if (diffcyclelength >= 249 && diffcyclelength <= 282)
                                                subtest1.UpdateTestResult(TestResult.PASS);
                                            else
                                                subtest1.UpdateTestResult(TestResult.FAIL);

                                            subtest1.UpdateTestDesc($"Difference of the average cycle lengths is :{diffcyclelength.ToString("#0.0#")}ns, Limit: [249.0 ns ≤ 𝑇1 − 𝑇2 ≤ 282.0 ns]");

                                            if (Pstdev <= 20)
                                                subtest2.UpdateTestResult(TestResult.PASS);
                                            else
                                                subtest2.UpdateTestResult(TestResult.FAIL);

                                            subtest2.UpdateTestDesc($"standard deviation of f_op is :{Pstdev.ToString("#0.0#")}ns Limit :[<=20ns]");


                                            if (modPeriodstdDev <= 20)
                                                subtest3.UpdateTestResult(TestResult.PASS);
                                            else
                                                subtest3.UpdateTestResult(TestResult.FAIL);

                                            subtest3.UpdateTestDesc($"standard deviation of f_mod is :{modPeriodstdDev.ToString("#0.0#")}ns Limit :[<=20ns]");


                                            // The second pass's results are added after the reset
                                            // above.
                                            testObj.TestResultObject.AddTest(subtest1, true);
                                            testObj.TestResultObject.AddTest(subtest2, true);
                                            testObj.TestResultObject.AddTest(subtest3, true);

                                            #endregion
                                        }
                                        else
                                        {
                                            var Error = new QITestResult("Tester failed to calculate measurements");
                                            Error.UpdateTestResult(TestResult.NOT_EXECUTED);
                                            testObj.TestResultObject.AddTest(Error, true);
                                            return RetVal;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A missing configuration message ends validation as NOT_EXECUTED
                                // without adding any subtest.
                                testObj.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                                testObj.TestResultObject.UpdateTestDesc("Tester failed to calculate measurements");
                            }

                        }
                        else
                        {
                            // A missing GSR packet also ends as NOT_EXECUTED. Its description
                            // names the configuration packet.
                            testObj.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                            testObj.TestResultObject.UpdateTestDesc("Unable to find Configuration packet, verify setup and rerun");
                        }
                    }
                    else
                    {
                        // Reached when no phase was found in the first captured message set.
                        testObj.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                        testObj.TestResultObject.UpdateTestDesc("Unable to enter Identification and configuration phase");
                    }
                }
                else
                {
                    // A missing capture file yields NOT_EXECUTED with a prompt to check the setup.
                    if (testCase.TestResultObject.TestResult != TestResult.NA)
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                        testObj.TestResultObject.UpdateTestDesc("Unable to find Scope captures, please verify setup and check once.");
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the test id with the exception. The result is not changed here.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General, testCase.TestId + " -> ValidateTest()" + ex);
            }

            // Always false, like every other return in this method.
            return RetVal;
        }

        /*! \fn AddStatusMsgsTC2a()
         *  \brief This function is for adding StatusMsgs
         *  \return StatusMessage.
        */
        public StatusMessage AddStatusMsgsTC2a()
        {
            // Holds a single expected element, and ExecuteTestcase waits on it.
            List<StatusMessageElement> ExpectedInteractiveInputs = new List<StatusMessageElement>();


            // Expects a BaseGSR-type message decoded as PT1NegotiationConfig, the same message
            // that ValidateTest later looks up after the GSR packet.
            StatusMessageElement DecodedMsg81 = new StatusMessageElement(MsgType.BaseGSR,
                                                                          false,
                                                                           1,
                                                                           MsgDecodedEnum.PT1NegotiationConfig);

            // These texts tell the operator whether the configuration message has arrived yet, or
            // whether the coil needs adjusting.
            DecodedMsg81.strReceivedExpData = "Tester Sent Configuration Message";
            DecodedMsg81.strNotreceivedExpData = "Tester yet to Send Configuration Message, please adjust the coil !";
            ExpectedInteractiveInputs.Add(DecodedMsg81);

            // Built fresh on each call, so every wait starts from an unmet expectation.
            return new StatusMessage(ExpectedInteractiveInputs, 1 );
        }
        #endregion
    }

}
