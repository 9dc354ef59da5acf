/*
 * Runs a long thermal test of a device under test on a reference transmitter, then judges the
 * captured message log step by step. ExecuteTestcase gets the operator's go-ahead and enables
 * temperature capture. It then configures the tester and blocks in one long wait while the tester
 * runs the sequence. Afterwards it stores the captured messages as one QIvalidationhelper, and the
 * last coil and ambient temperatures in fields. ValidateTest passes the first stored helper to
 * ValidateTest1, which walks a chain of checks and adds one sub-result for each step it reaches.
 * ExecuteTestcase must therefore run before ValidateTest, because validation reads only what that
 * run left in the helper list and the temperature fields.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System.Windows.Forms;
using System.Linq;
namespace QiDataModelTPR.ZaldeTec.ThermalCheck
{
    /// <summary>
    /// Test Description from Protocol :
    /// Place the BSUT on top of the reference TX
    /// Regulate the TPR voltage to 5.5V.
    /// Wait for the end of the BCH communication phase.
    /// Switch to the Power Transfer phase.
    /// Switch the load current to 250 mA.
    /// Verify 10 consequent control errors are transmitted between the load switchings or for at least 3.36s.
    /// Switch the load current to 500 mA.
    /// Verify 10 consequent control errors are transmitted or for at least 3.36s.
    /// Verify a Request_PP_TX is sent by the Tester.
    /// Verify 10 consequent control errors are transmitted or for at least 3.36s.
    /// Verify a Request_PP_ID(0x01 0xA0) is sent by the Tester.
    /// Verify Proprietary package is sent according to PPID reported by BSUT.
    /// Verify the Authentication request is sent by the Tester and a valid Signature is received in the response.
    /// Verify a Request_PP_SET is sent to change VRECT_SET to 11V
    /// Verify Proprietary package is sent according to PPSet choosen by BSUT
    /// Verify the rectified voltage V1 is 11V
    /// Switch the load current to 700mA.
    /// Wait for 1 minute.
    /// Switch the load current to 1300mA. Record the Surface temperature of the BSUT.
    /// </summary>
    public class TD_10_10_Thermal_Check_TX_POW_TEMP_TC1 : iTestCase
    {
        /// <summary>
        /// Holds the operator's answer to the warm-up prompt. It starts as Cancel, and only an OK
        /// answer lets ExecuteTestcase configure the tester and capture data.
        /// </summary>
        private System.Windows.Forms.DialogResult dialog = DialogResult.Cancel;
        /// <summary>
        /// Tester communication object, fetched in the constructor and used for every tester call,
        /// service start and stop, and message-helper lookup in this class.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Must be set before ExecuteTestcase runs, because that method reads
        /// TestResultObject.m_IsSelected and TestId from it and ValidateTest writes results into
        /// its TestResultObject.
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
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
        /// Captured message sets. ExecuteTestcase appends one entry per completed run, and both
        /// validation methods read only index 0, so a second run in the same instance adds an entry
        /// that validation does not read.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }


        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Receives RTDataManager.MaxTemperatureValue once the long wait ends, whichever branch
        /// follows the over-temperature check.
        /// </summary>
        double TMax = 0;
        /// <summary>
        /// Passed by ref into the long thermal wait, which can set it. ValidateTest1 checks it
        /// before building any sub-result and stops with Error when it is true.
        /// </summary>
        private static bool IsFailedDuetoChipSign;
        /// <summary>
        /// Ambient temperature taken from PacketDataManager at the end of the run. It stays -1 when
        /// the run never got that far, and the final check in ValidateTest1 compares it with
        /// lastCoiltemp.
        /// </summary>
        double lastAmbTemp = -1;
        /// <summary>
        /// Coil temperature taken from PacketDataManager at the end of the run. It starts at -1,
        /// and ValidateTest1 takes its absolute difference from lastAmbTemp against the 12 degree
        /// limit.
        /// </summary>
        double lastCoiltemp = -1;

        /// <summary>
        /// Gets the shared tester communication object with the argument false and starts an empty
        /// helper list, so ValidateTest sees Count 0 until a run stores its messages.
        /// </summary>
        public TD_10_10_Thermal_Check_TX_POW_TEMP_TC1()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Prompts the operator, and on OK for a selected test case it configures temperature
        /// capture and the tester. It then waits for the whole thermal sequence and stores the
        /// captured data for ValidateTest. Stop_Service runs at the end on every path, including
        /// Cancel, a deselected test and disabled temperature data. The local executeTest is
        /// returned as initialised.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool executeTest = false;

            // Modal prompt for the one-hour stand-by warm-up. Execution halts here until the
            // operator answers, and any answer other than OK skips straight to Stop_Service.
            dialog = FWAppObj.FWHost.ShowMessage("Power-up the BSUT to stand-by operation at least one hour before the test run, Click ok after completing of 1 hour or click Cancel to skip this test case.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
            if (dialog == DialogResult.OK)
            {
                // A deselected test case captures nothing. No helper is added, so a later
                // ValidateTest records Error with the "Could not capture complete messages" text.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // Test Execution
                    #region Prepare Test parameters

                    List<MeasurementChannels> MesList = new List<MeasurementChannels>() { MeasurementChannels.CHANNEL_1,
                                                                                        MeasurementChannels.CHANNEL_2,
                                                                                        MeasurementChannels.CHANNEL_3,
                                                                                        MeasurementChannels.CHANNEL_4,
                                                                                        MeasurementChannels.CHANNEL_12,
                                                                                        MeasurementChannels.CHANNEL_13};

                    // Coil passed both to CoilSelection and to the start calls below, and stored
                    // with the captured messages at the end of the run.
                    CoilType coilType = CoilType.EPP140UW;
                    #endregion Prepare Test parameters

                    // The thermo mux is configured only when temperature data is off. The next
                    // check reads the flag again, so if configuring does not turn it on, the whole
                    // capture is skipped and no helper is added.
                    if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true); //Configure Temperature
                    if (FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                    {
                        // Waits 2 s before reading the current temperatures. The first value in
                        // the returned list becomes the ambient value, and an empty list stores
                        // -1.
                        Thread.Sleep(2000);
                        List<float> temp = ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.GetCurrentTempValues();
                        if (temp.Count > 0)
                            FWAppObj.FWHost.RTDataManager.AmbTemperatureValue = temp[0];
                        else
                            FWAppObj.FWHost.RTDataManager.AmbTemperatureValue = -1;
                        double ambTemp = FWAppObj.FWHost.RTDataManager.AmbTemperatureValue;

                        // Start Test service
                        ObjComm.Start_Service(testCase.TestId, MesList, true);


                        //Start
                        FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;

                        //Clear previous ILIM  and VOUT

                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);

                        // Tester setup runs in this order: coil selection, spec minor version 1.3,
                        // then the start call with the value 5, the coil and the PPDE section. The
                        // user-interaction stop and start that follow depend on this configuration
                        // being in place.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coilType, true, true);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.idMinorVersion(QISpecVersion.V_1_3);

                        ObjComm.startTestCaseZaldeTec(5, coilType, SectionID_PPDE_2_0.PPDE, true);
                        // A Stop with CoilType.None comes before the Start with the chosen coil,
                        // so the sequence begins from a stopped state.
                        ObjComm.Pol_UserInteractions(TestAction.Stop, CoilType.None, true, true, false);
                        ObjComm.Pol_UserInteractions(TestAction.Start, coilType, true, true, false);

                        // Blocks until the tester's thermal message wait returns, bounded by the
                        // timing parameter _1_Hour_10_Minutes_Delay. AddStatusMsgs supplies the
                        // operator status texts, and IsFailedDuetoChipSign may be set through the
                        // ref argument.
                        ObjComm.waitforvalidMsgsThermalTest_2_0(0, ObjComm.QITimingParameters._1_Hour_10_Minutes_Delay, ref IsFailedDuetoChipSign, 0, AddStatusMsgs());

                        //stop
                        FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                        // These three reads happen after the wait, so the coil and ambient values
                        // judged in ValidateTest1 are the last ones the packet data manager held
                        // when the sequence ended.
                        TMax = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                        lastCoiltemp = FWAppObj.FWHost.PacketDataManager._Coiltemp;
                        lastAmbTemp = FWAppObj.FWHost.PacketDataManager._AMbTemp;

                        // ModuleHelperTPR raises this flag when it force-stops the test for an
                        // over-temperature condition. The overall result becomes FAIL, with the
                        // coil, ambient and absolute difference values in the description. For
                        // example, coil 37.5 and ambient 25.0 give "12.5°C".
                        if (ModuleHelperTPR.fodReachedMaxTemp)
                        {
                            testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                            testCase.TestResultObject.UpdateTestDesc("Tester force stopped the testcase, Temperature difference between Coil and Ambient crossed 12C", -1);
                            testCase.TestResultObject.UpdateTestDesc("Measured Coil temperature is : " + lastCoiltemp.ToString("##.##") + " deg.", -1);
                            testCase.TestResultObject.UpdateTestDesc("Measured Ambient temperature is : " + lastAmbTemp.ToString("##.##") + " deg.", -1);
                            testCase.TestResultObject.UpdateTestDesc("Difference in Temperature is : " + Math.Abs(lastCoiltemp - lastAmbTemp).ToString("0.##") + "°C.", -1);
                        }
                        else
                        {
                            // When no force stop occurred, TMax is read from MaxTemperatureValue
                            // again.
                            double t = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                            TMax = t;
                        }

                        // Stores everything captured in this run, meaning the updated message
                        // lists with the NoSupportToCategory subtest and the coil, as one helper.
                        // ValidateTest and ValidateTest1 read it back as qIvalidationhelpers[0].
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NoSupportToCategory, coilType));
                    }
                }
            }
            // Runs on every path, including paths where Start_Service was never called, with a
            // null second argument.
            ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            return executeTest;
        }

        /// <summary>
        /// Entry point for judging a finished run. With at least one stored helper, it passes the
        /// first helper and the test's result object to ValidateTest1, then feeds that object's
        /// current TestResult back through UpdateTestResult. With no helper, the result is Error.
        /// </summary>
        public bool ValidateTest()
        {
            bool validationstatus = false;
            // Count is 0 when ExecuteTestcase was cancelled, the test was deselected, temperature
            // data stayed off, or ExecuteTestcase was never called.
            if (qIvalidationhelpers.Count > 0)
            {
                validationstatus = ValidateTest1(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }

            return validationstatus;
        }
        /// <summary>
        /// Builds 18 named sub-results and judges them in protocol order against the captured
        /// messages and assertions, adding each reached one to qITest. Most steps depend on earlier
        /// ones: a missing prerequisite records one Error sub-result and skips everything nested
        /// under it. The Request_PP_TX branch is the exception; its failure does not block the
        /// Request_PP_ID branch. The caller passes qIvalidationhelpers[0], and the method also
        /// reads that field directly.
        /// </summary>
        public bool ValidateTest1(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool validationstatus = false;
            // The locals are declared outside the try block but created inside it, so an exception
            // during construction leaves them null. The catch block does not use them.
            QITestResult testCase1 = null;
            QITestResult testCase2 = null;
            QITestResult testCase3 = null;
            QITestResult testCase4 = null;

            QITestResult testCase5 = null;
            QITestResult testCase6 = null;
            QITestResult testCase7 = null;
            QITestResult testCase8 = null;

            QITestResult testCase9 = null;
            QITestResult testCase10 = null;
            QITestResult testCase11 = null;
            QITestResult testCase12 = null;

            QITestResult testCase13 = null;
            QITestResult testCase14 = null;
            QITestResult testCase15 = null;
            QITestResult testCase16 = null;
            QITestResult testCase17 = null;
            QITestResult testCase18 = null;

            try
            {
                //Test Case creation
                testCase1 = new QITestResult("TD_10_10 : Regulate to 5.5V", 1);
                testCase2 = new QITestResult("TD_10_10 : Switch load current to 250mA", 17);
                testCase3 = new QITestResult("TD_10_10 : Verify 10 consequent control error packets between Load", 18);
                testCase4 = new QITestResult("TD_10_10 : Switch load current to 500mA", 2);

                testCase5 = new QITestResult("TD_10_10 : Verify 10 consequent control error packets", 3);
                testCase6 = new QITestResult("TD_10_10 : Verify Request_PP_TX(0x28 0x0C 0x00)", 4);
                testCase7 = new QITestResult("TD_10_10 : Verify PP_TX(0x02 0x01)", 5);
                testCase8 = new QITestResult("TD_10_10 : Verify 10 consequent control error packets", 6);

                testCase9 = new QITestResult("TD_10_10 : Verify Request_PP_ID(0x28 0x01 0x00)", 7);
                testCase10 = new QITestResult("TD_10_10 : Verify PP_ID(0x01 0xB0)", 8);
                testCase17 = new QITestResult("TD_10_10 : Verify Authentication", 15);
                testCase16 = new QITestResult("TD_10_10 : Verify Chip Signature", 16);
                testCase11 = new QITestResult("TD_10_10 : Verify Request_PP_SET(0x28 0x06 0x69)", 9);
                testCase12 = new QITestResult("TD_10_10 : Verify PP_SET(0x0A 0x96)", 10);

                testCase13 = new QITestResult("TD_10_10 : Verify Rectified voltage V1", 11);
                testCase14 = new QITestResult("TD_10_10 : Verify Load current 700mA", 12);
                testCase15 = new QITestResult("TD_10_10 : Verify Load current 1300mA", 13);
                testCase18 = new QITestResult("TD_10_10 : Record Surface Temperature", 14);

                // A chip-signature failure flagged during the run ends validation with Error
                // before any sub-result is added to qITest.
                if (IsFailedDuetoChipSign)
                {
                    qITest.UpdateTestResult(TestResult.Error);
                    qITest.UpdateTestDesc("Chip Signature in the Authentication sequence is Not Valid.", -1);

                    return validationstatus;
                }

                #region Start Validation
                if (qIvalidationhelpers.Count > 0)
                {
                    List<QIMsg> QiMsgs = qIvalidationhelpers[0].qIMsgs;
                    List<AssersionMsg> asserionMsg = qIvalidationhelpers[0].FWassersionMsgs;

                    // pp set , assertion msg for 10V/11v and qi msg for req pp set package for phase 4
                    var QIPhaseControl = qIvalidationhelpers[0].QIPhaseControl.FindAll(x => x.PhaseType == Phase_Type.Power_transfer_Phase);
                    QIPhaseControl validPhase4 = null;
                    if (QIPhaseControl != null)
                    {
                        foreach (var item in QIPhaseControl)
                        {
                            // The span runs from the first message's start to the last message's
                            // stop, and it must be at least 3360. For example, a first start of
                            // 1000 and a last stop of 5200 gives 4200, so that phase is taken. A
                            // phase with no messages makes First or Last throw, which ends in the
                            // catch block.
                            if (item.qIMsgs.Last().dStopTime - item.qIMsgs.First().dStartTime >= 3360)
                            {
                                validPhase4 = item;
                                break;
                            }
                        }
                    }

                    //Start Validation
                    #region Start Validation
                    if (validPhase4 != null)
                    {
                        // Picks the power-transfer phase that holds a control message decoded as
                        // PRP with argument 6. That is the same argument used further down to find
                        // Request_PP_SET. All later message searches run on this phase's message
                        // list.
                        QIPhaseControl PhasesetPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.ControlMessage, 6, MsgDecodedEnum.PRP, false);
                        if (PhasesetPhase != null)
                        {
                            // validateVR judges testCase1 against the 5.5 V target on the chosen
                            // phase's messages. Only a PASS continues to the load-current steps;
                            // otherwise testCase1 is the only sub-result added.
                            ObjComm.objhelper.validateVR(testCase1, PhasesetPhase.qIMsgs, 5.5, 5, true);
                            qITest.AddTest(testCase1);

                            if (testCase1.TestResult == TestResult.PASS)
                            {
                                // The 250 mA step is found by an exact constant-current match
                                // only. The later load steps fall back to a range search when the
                                // exact match is missing.
                                AssersionMsg assmsg250mA = ObjComm.objhelper.Get_ExactloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 250, EloadMode.Constant_Current);
                                if (assmsg250mA != null)
                                {
                                    testCase2.UpdateTestResult(TestResult.PASS);
                                    testCase2.UpdateTestDesc("Tester applied 250mA load current at " + assmsg250mA.dStartTime.FormatTime(), -1);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(testCase2, assmsg250mA.GlobalPktIndex, assmsg250mA.dStartTime, assmsg250mA.dStopTime);
                                    qITest.AddTest(testCase2);

                                    AssersionMsg assmsg500mA;

                                    // get load curr assertion
                                    assmsg500mA = ObjComm.objhelper.Get_ExactloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 500, EloadMode.Constant_Current);

                                    // Fallback window of plus or minus 2 percent: 500 × 0.02 = 10
                                    // gives 490 to 510 mA.
                                    if (assmsg500mA == null)
                                        assmsg500mA = ObjComm.objhelper.GetloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 490, 510, EloadMode.Constant_Current);

                                    if (assmsg500mA != null)
                                    {
                                        testCase4.UpdateTestResult(TestResult.PASS);
                                        testCase4.UpdateTestDesc("Tester applied 500mA load current at " + assmsg500mA.dStartTime.FormatTime(), -1);
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(testCase4, assmsg500mA.GlobalPktIndex, assmsg500mA.dStartTime, assmsg500mA.dStopTime);
                                        qITest.AddTest(testCase4);

                                        // Counts control-error packets whose start lies between
                                        // the 250 mA start and the 500 mA start, both ends
                                        // inclusive. Ten or more pass, and the result maps from
                                        // the first packet's index to the last packet's stop. For
                                        // example, 12 packets in that window pass and 9 give
                                        // Error. Only the count is checked; gaps between the
                                        // packets are not.
                                        List<QIMsg> controlerrpkts_3_11s = PhasesetPhase.qIMsgs.FindAll(x => x.dStartTime >= assmsg250mA.dStartTime && x.dStartTime <= assmsg500mA.dStartTime && x.msgType == MsgType.Control_Error);
                                        if (controlerrpkts_3_11s.Count >= 10)
                                        {
                                            testCase3.UpdateTestResult(TestResult.PASS);
                                            testCase3.UpdateTestDesc("Tester sent 10 consequent control error packets between 250mA and 500mA", -1);
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(testCase3, controlerrpkts_3_11s.First().GlobalPktIndex, controlerrpkts_3_11s.First().dStartTime, controlerrpkts_3_11s.Last().dStopTime);
                                            qITest.AddTest(testCase3);
                                        }
                                        else
                                        {
                                            testCase3.UpdateTestResult(TestResult.Error);
                                            testCase3.UpdateTestDesc("Tester failed to send 10 consequent control error packets between 250mA and 500mA", -1);
                                            qITest.AddTest(testCase3);
                                        }

                                        //c. Verify 10 consecutive control error packets are sent by the Tester, 3360 ms
                                        QIMsg before280Cpkt = null;
                                        // Request_PP_TX is located as a PRP control message with
                                        // argument 12, and its start time closes the second
                                        // control-error window.
                                        QIMsg ctrlMsgpkt = ObjComm.objhelper.GetExpectedQIMessage(PhasesetPhase.qIMsgs, MsgType.ControlMessage, MsgDecodedEnum.PRP, 12);
                                        if (ctrlMsgpkt != null)
                                        {
                                            // Window from the 500 mA start to the Request_PP_TX
                                            // start, both inclusive. At least 10 control errors
                                            // are needed, counted the same way as the first
                                            // window.
                                            List<QIMsg> controlerrpkts_3_0Cs = PhasesetPhase.qIMsgs.FindAll(x => x.dStartTime >= assmsg500mA.dStartTime && x.dStartTime <= ctrlMsgpkt.dStartTime && x.msgType == MsgType.Control_Error);
                                            if (controlerrpkts_3_0Cs.Count >= 10)
                                            {
                                                testCase5.UpdateTestResult(TestResult.PASS);
                                                testCase5.UpdateTestDesc("Tester sent 10 consequent control error packets before sending Request_PP_TX", -1);
                                                ModuleHelperTPR.Map_TestResult_Index_Timing(testCase5, controlerrpkts_3_0Cs.First().GlobalPktIndex, controlerrpkts_3_0Cs.First().dStartTime, controlerrpkts_3_0Cs.Last().dStopTime);
                                                qITest.AddTest(testCase5);
                                            }
                                            else
                                            {
                                                testCase5.UpdateTestResult(TestResult.Error);
                                                testCase5.UpdateTestDesc("Tester failed to send 10 consequent control error packets before sending Request_PP_TX", -1);
                                                qITest.AddTest(testCase5);
                                            }

                                            // testCase6 passes whenever Request_PP_TX is present,
                                            // whether or not the control-error count before it
                                            // reached 10.
                                            testCase6.UpdateTestResult(TestResult.PASS);
                                            testCase6.UpdateTestDesc("Tester sent Request_PP_TX at " + ctrlMsgpkt.dStartTime.FormatTime(), -1);
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(testCase6, ctrlMsgpkt.GlobalPktIndex, ctrlMsgpkt.dStartTime, ctrlMsgpkt.dStopTime);
                                            qITest.AddTest(testCase6);

                                            // Looks up the response to Request_PP_TX in the same
                                            // phase. Verify_PPDE_2_0_Response then sets
                                            // testCase7's result for a PP_TX response.
                                            before280Cpkt = ObjComm.objhelper.GetQImessageResponse_PPDE(PhasesetPhase.qIMsgs, MsgType.ControlMessage, ctrlMsgpkt);
                                            if (before280Cpkt != null)
                                            {
                                                ObjComm.objhelper.Verify_PPDE_2_0_Response(before280Cpkt, MsgType.PP_TX, testCase7);
                                                qITest.AddTest(testCase7);
                                            }
                                            else
                                            {
                                                testCase7.UpdateTestDesc("Response message for Request_PP_TX was not found.");
                                                testCase7.UpdateTestResult(TestResult.Error);
                                                qITest.AddTest(testCase7);
                                            }

                                        }
                                        else
                                        {
                                            // Without Request_PP_TX, testCase5 and testCase7 are
                                            // never added, but validation continues with the
                                            // Request_PP_ID branch below.
                                            testCase6.UpdateTestResult(TestResult.Error);
                                            testCase6.UpdateTestDesc("Tester failed to Request_PP_TX packet, verify the setup and rerun.", -1);
                                            qITest.AddTest(testCase6);
                                        }

                                        //d. Verify 10 consequent control error packets, 3360ms
                                        QIMsg before2801pkt = null;
                                        // Request_PP_ID is located as a PRP control message with
                                        // argument 1. Authentication, chip signature, PP_SET and
                                        // everything after them run only inside this branch.
                                        QIMsg writeID_Pkt_1 = ObjComm.objhelper.GetExpectedQIMessage(PhasesetPhase.qIMsgs, MsgType.ControlMessage, MsgDecodedEnum.PRP, 1);
                                        if (writeID_Pkt_1 != null)
                                        {
                                            // This window starts at the Request_PP_TX start and
                                            // ends at the Request_PP_ID start; it is empty when
                                            // Request_PP_TX was not found.
                                            List<QIMsg> controlerrpkts_3_1Cs = ctrlMsgpkt == null ? new List<QIMsg>() : PhasesetPhase.qIMsgs.FindAll(x => x.dStartTime >= ctrlMsgpkt.dStartTime && x.dStartTime <= writeID_Pkt_1.dStartTime && x.msgType == MsgType.Control_Error);
                                            if (controlerrpkts_3_1Cs.Count >= 10)
                                            {
                                                testCase8.UpdateTestResult(TestResult.PASS);
                                                testCase8.UpdateTestDesc("Tester sent 10 consequent control error packets inbetween Proprietary packets", -1);
                                                ModuleHelperTPR.Map_TestResult_Index_Timing(testCase8, controlerrpkts_3_1Cs.First().GlobalPktIndex, controlerrpkts_3_1Cs.First().dStartTime, controlerrpkts_3_1Cs.Last().dStopTime);
                                                qITest.AddTest(testCase8);
                                            }
                                            else
                                            {
                                                testCase8.UpdateTestResult(TestResult.Error);
                                                testCase8.UpdateTestDesc("Tester failed to send 10 consequent control error packets inbetween Proprietary packets", -1);
                                                qITest.AddTest(testCase8);
                                            }

                                            // testCase9 passes on the presence of Request_PP_ID
                                            // alone, independent of testCase8's count.
                                            testCase9.UpdateTestResult(TestResult.PASS);
                                            testCase9.UpdateTestDesc("Tester sent Request_PP_ID at " + writeID_Pkt_1.dStartTime.FormatTime(), -1);
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(testCase9, writeID_Pkt_1.GlobalPktIndex, writeID_Pkt_1.dStartTime, writeID_Pkt_1.dStopTime);
                                            qITest.AddTest(testCase9);

                                            // Looks up the response to Request_PP_ID.
                                            // Verify_PPDE_2_0_Response judges testCase10 as a
                                            // PP_ID response, and the steps after it run whatever
                                            // that result is.
                                            before2801pkt = ObjComm.objhelper.GetQImessageResponse_PPDE(PhasesetPhase.qIMsgs, MsgType.ControlMessage, writeID_Pkt_1);
                                            if (before2801pkt != null)
                                            {
                                                ObjComm.objhelper.Verify_PPDE_2_0_Response(before2801pkt, MsgType.PP_ID, testCase10);
                                                qITest.AddTest(testCase10);
                                            }
                                            else
                                            {
                                                testCase10.UpdateTestDesc("Response message PP_ID was not found");
                                                testCase10.UpdateTestResult(TestResult.Error);
                                                qITest.AddTest(testCase10);
                                            }

                                            // Auth
                                            AssersionMsg authmsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.AuthPktType == Auth_Pkt_Type.ChalResp_Sign);
                                            if (authmsg != null)
                                            {
                                                if (authmsg.AuthPktType == Auth_Pkt_Type.ChalResp_Sign && authmsg.AuthStat == Auth_Status.Valid)
                                                {
                                                    testCase17.UpdateTestResult(TestResult.PASS);
                                                    ModuleHelperTPR.Map_TestResult_Index_Timing(testCase17, authmsg.GlobalPktIndex, authmsg.dStartTime, authmsg.dStopTime);
                                                    testCase17.UpdateTestDesc("Signature found in the Authentication sequence was Valid");
                                                    qITest.AddTest(testCase17);
                                                }
                                                else
                                                {
                                                    testCase17.UpdateTestResult(TestResult.FAIL);
                                                    testCase17.UpdateTestDesc("Signature contained in the Authentication sequence was Not Valid.");
                                                    qITest.AddTest(testCase17);
                                                }
                                            }
                                            else
                                            {
                                                // No signature assertion at all is reported as Error
                                                // rather than FAIL, and validation still moves on to
                                                // the chip-signature check.
                                                testCase17.UpdateTestResult(TestResult.Error);
                                                testCase17.UpdateTestDesc("Authentication Signature was not found, Verify the setup and rerun");
                                                qITest.AddTest(testCase17);
                                            }

                                            //Chip Signature
                                            AuthMsg keyresp = ObjComm.objhelper.ValidateAuthExpectedMsgs(new QITestResult(), ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.KEY_RESPONSE, 0);
                                            if (keyresp != null)
                                            {
                                                //Compare the Chip cert
                                                CertificateEngine certificateEngine = new CertificateEngine();
                                                // A key response with no message elements is a FAIL.
                                                // With elements, the chip signature, chip
                                                // certificate and RSA public-key parameter payloads
                                                // go to the certificate engine, which returns the
                                                // verdict.
                                                if (keyresp.msgElements.Count > 0)
                                                {
                                                    if (certificateEngine.VerifyQuavilorChipSignature(keyresp.msgElements.GetMsgElement(MsgDecodedEnum.CHIP_SIGNATURE).PayloadBytes, keyresp.msgElements.GetMsgElement(MsgDecodedEnum.CHIP_CERT).PayloadBytes, keyresp.msgElements.GetMsgElement(MsgDecodedEnum.PUBLIC_KEY_PARAMETERS_RSA).PayloadBytes))
                                                    {
                                                        testCase16.UpdateTestResult(TestResult.PASS);
                                                        ModuleHelperTPR.Map_TestResult_Index_Timing(testCase16, keyresp.QiMsgs.First().GlobalPktIndex, keyresp.QiMsgs.First().dStartTime, keyresp.QiMsgs.First().dStopTime);
                                                        testCase16.UpdateTestDesc("Chip Signature found in the Authentication sequence was Valid");
                                                        qITest.AddTest(testCase16);
                                                    }
                                                    else
                                                    {
                                                        testCase16.UpdateTestResult(TestResult.FAIL);
                                                        testCase16.UpdateTestDesc("Chip Signature contained in the Authentication sequence was Not Valid.");
                                                        qITest.AddTest(testCase16);
                                                    }
                                                }
                                                else
                                                {
                                                    testCase16.UpdateTestResult(TestResult.FAIL);
                                                    testCase16.UpdateTestDesc("Chip Signature contained in the Authentication sequence was Not Valid.");
                                                    qITest.AddTest(testCase16);
                                                }
                                            }
                                            else
                                            {
                                                testCase16.UpdateTestResult(TestResult.Error);
                                                testCase16.UpdateTestDesc("Key Response is not found in protocol, Verify setup and rerun.");
                                                qITest.AddTest(testCase16);
                                            }




                                            //PPset
                                            QIMsg ppsetmsg = null;
                                            // Request_PP_SET uses the same PRP argument 6 that
                                            // picked the phase, so it is normally found. The
                                            // voltage and load steps after it run only when its
                                            // response is found.
                                            QIMsg setid_Pkt_1 = ObjComm.objhelper.GetExpectedQIMessage(PhasesetPhase.qIMsgs, MsgType.ControlMessage, MsgDecodedEnum.PRP, 6);
                                            if (setid_Pkt_1 != null)
                                            {
                                                testCase11.UpdateTestResult(TestResult.PASS);
                                                ModuleHelperTPR.Map_TestResult_Index_Timing(testCase11, setid_Pkt_1.GlobalPktIndex, setid_Pkt_1.dStartTime, setid_Pkt_1.dStopTime);
                                                testCase11.UpdateTestDesc("Tester sent Request_PP_SET message at " + setid_Pkt_1.dStartTime.FormatTime());
                                                qITest.AddTest(testCase11);

                                                // Looks up the PP_SET response.
                                                // Verify_PPDE_2_0_Response judges testCase12, and
                                                // the 11 V check runs whatever that result is.
                                                ppsetmsg = ObjComm.objhelper.GetQImessageResponse_PPDE(PhasesetPhase.qIMsgs, MsgType.ControlMessage, setid_Pkt_1);
                                                if (ppsetmsg != null)
                                                {
                                                    ObjComm.objhelper.Verify_PPDE_2_0_Response(ppsetmsg, MsgType.PP_SET, testCase12);
                                                    qITest.AddTest(testCase12);

                                                    /// get assertion msgs of the vs
                                                    int expectedVolt_mv = 11000;
                                                    // Matches the first assertion message whose
                                                    // description text contains "11000". This is a plain
                                                    // substring test on the millivolt value.
                                                    var assertionVR_11v = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.AssertionMessage && x.MsgDesc.Contains(expectedVolt_mv.ToString()));
                                                    if (assertionVR_11v != null)
                                                    {
                                                        // Asks the real-time data manager for an average
                                                        // starting 0.1 after the assertion's start time,
                                                        // with 2 and 2.0 as the other inputs. The average
                                                        // avgRes is shown only in the description;
                                                        // testCase13's PASS comes from finding the
                                                        // assertion.
                                                        FWAppObj.FWHost.RTDataManager.GetAverageValue(2, assertionVR_11v.dStartTime + 0.1, 2.0, out double start, out double avgRes);

                                                        testCase13.UpdateTestResult(TestResult.PASS);
                                                        testCase13.UpdateTestDesc("TPR voltage is regulated to 11V, Measured value is: " + avgRes.FormatVolt() + ", measured at: " + assertionVR_11v.dStartTime.FormatTime());
                                                        qITest.AddTest(testCase13);

                                                        AssersionMsg assmsg700mA = ObjComm.objhelper.Get_ExactloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 700, EloadMode.Constant_Current);
                                                        // Fallback window of plus or minus 2 percent: 700 ×
                                                        // 0.02 = 14 gives 686 to 714 mA.
                                                        if (assmsg700mA == null)
                                                            assmsg700mA = ObjComm.objhelper.GetloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 686, 714, EloadMode.Constant_Current);
                                                        if (assmsg700mA != null)
                                                        {
                                                            // Unlike the earlier load steps, the 700 mA and 1300
                                                            // mA results are added without mapping a packet
                                                            // index or timing.
                                                            testCase14.UpdateTestDesc("Tester applied 700mA load current at " + assmsg700mA.dStartTime.FormatTime(), -1);
                                                            testCase14.UpdateTestResult(TestResult.PASS);
                                                            qITest.AddTest(testCase14);

                                                            AssersionMsg assmsg1300mA = ObjComm.objhelper.Get_ExactloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 1300, EloadMode.Constant_Current);
                                                            // Fallback window of plus or minus 2 percent: 1300 ×
                                                            // 0.02 = 26 gives 1274 to 1326 mA.
                                                            if (assmsg1300mA == null)
                                                                assmsg1300mA = ObjComm.objhelper.GetloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 1274, 1326, EloadMode.Constant_Current);
                                                            if (assmsg1300mA != null)
                                                            {
                                                                testCase15.UpdateTestDesc("Tester applied 1300mA load current at " + assmsg1300mA.dStartTime.FormatTime(), -1);
                                                                testCase15.UpdateTestResult(TestResult.PASS);
                                                                qITest.AddTest(testCase15);

                                                                // Uses the temperatures captured when the run ended.
                                                                // An absolute difference under 12 passes; for
                                                                // example, coil 35.4 and ambient 25.0 give 10.4, a
                                                                // PASS, while 38.0 and 25.0 give 13.0, a FAIL. With
                                                                // the "##.##" format, 25.0 prints as "25".
                                                                if (Math.Abs(lastCoiltemp - lastAmbTemp) < 12)
                                                                    testCase18.UpdateTestResult(TestResult.PASS);
                                                                else
                                                                    testCase18.UpdateTestResult(TestResult.FAIL);
                                                                testCase18.UpdateTestDesc("Measured Coil temperature is : " + lastCoiltemp.ToString("##.##") + " deg.", -1);
                                                                testCase18.UpdateTestDesc("Measured Ambient temperature is : " + lastAmbTemp.ToString("##.##") + " deg.", -1);
                                                                qITest.AddTest(testCase18);

                                                            }
                                                            else
                                                            {
                                                                // A missing 1300 mA step leaves testCase18 unjudged
                                                                // and not added to the report.
                                                                testCase15.UpdateTestDesc("Tester failed to apply 1300mA load current, verify the setup and rerun.", -1);
                                                                testCase15.UpdateTestResult(TestResult.Error);
                                                                qITest.AddTest(testCase15);
                                                            }


                                                        }
                                                        else
                                                        {
                                                            // A missing 700 mA step skips the 1300 mA and
                                                            // temperature steps, so only this Error is added.
                                                            testCase14.UpdateTestDesc("Tester failed to apply 700mA load current, verify the setup and rerun.", -1);
                                                            testCase14.UpdateTestResult(TestResult.Error);
                                                            qITest.AddTest(testCase14);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Without the 11 V assertion, none of the
                                                        // load-current or temperature steps are reached.
                                                        testCase13.UpdateTestResult(TestResult.Error);
                                                        testCase13.UpdateTestDesc("TPR voltage is not regulated to 11V, verify the setup and rerun.", -1);
                                                        qITest.AddTest(testCase13);
                                                    }

                                                }
                                                else
                                                {
                                                    // Without a PP_SET response, testCase12 is added as
                                                    // Error and the voltage, load and temperature steps
                                                    // are skipped.
                                                    testCase12.UpdateTestDesc("Response message PP_SET not found.", -1);
                                                    testCase12.UpdateTestResult(TestResult.Error);
                                                    qITest.AddTest(testCase12);
                                                }
                                            }
                                            else
                                            {
                                                // No Request_PP_SET means no PP_SET, voltage, load
                                                // or temperature sub-results.
                                                testCase11.UpdateTestDesc("Tester failed to initiate Request_PP_SET.", -1);
                                                testCase11.UpdateTestResult(TestResult.Error);
                                                qITest.AddTest(testCase11);
                                            }



                                        }
                                        else
                                        {
                                            // Without Request_PP_ID, authentication, chip
                                            // signature, PP_SET and everything after them are
                                            // skipped.
                                            testCase9.UpdateTestResult(TestResult.Error);
                                            testCase9.UpdateTestDesc("Tester failed to send Request_PP_ID packet, verify the setup and rerun.", -1);
                                            qITest.AddTest(testCase9);
                                        }

                                    }
                                    else
                                    {
                                        // Without a 500 mA step, no control-error windows or
                                        // proprietary requests are judged.
                                        testCase4.UpdateTestResult(TestResult.Error);
                                        testCase4.UpdateTestDesc("Tester failed to apply 500mA load current, Verify the setup and rerun.", -1);
                                        qITest.AddTest(testCase4);
                                    }

                                }
                                else
                                {
                                    // Without the exact 250 mA step, only testCase1 and this Error
                                    // are added.
                                    testCase2.UpdateTestResult(TestResult.Error);
                                    testCase2.UpdateTestDesc("Tester failed to apply 250mA load current, Verify the setup and rerun.", -1);
                                    qITest.AddTest(testCase2);
                                }
                            }

                        }
                        else
                        {
                            // This branch runs when no power-transfer phase holds the PRP argument
                            // 6 message, and testCase1 is added as Error without any voltage
                            // check.
                            testCase1.UpdateTestDesc("Request_PPSET message was not found, Verify the setup and rerun.");
                            testCase1.UpdateTestResult(TestResult.Error);
                            qITest.AddTest(testCase1);
                        }
                    }
                    else
                    {
                        // No power-transfer phase reached the 3360 span, so the overall result is
                        // set directly with no sub-results.
                        qITest.UpdateTestResult(TestResult.Error);
                        qITest.UpdateTestDesc("BSUT failed to maintain Power Transfer phase for 1 hour, verify setup and re-run", -1);
                    }
                    #endregion Start Validation



                }
                else
                {
                    // Reached only when the helper list is empty.
                    qITest.UpdateTestResult(TestResult.Error);
                    qITest.UpdateTestDesc("Could not capture complete meassages, verify setup and re-run", -1);
                }
                #endregion Start Validation

            }
            catch (Exception ex)
            {
                // Exceptions are logged and the overall result is set to Error unless a PASS or
                // FAIL is already set. Sub-results added before the throw stay in qITest, and the
                // method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
                qITest.UpdateTestResult(TestResult.Error);
                qITest.UpdateTestDesc("Validation could not be completed, verify setup and re-run", -1);
            }

            // validationstatus is never reassigned in this method, so it returns false on every
            // path, as it was initialised.
            return validationstatus;
        }

        /// <summary>
        /// Builds the operator status texts passed into the long thermal wait. The single element
        /// watches Control_Error messages decoded as Ping_v20, and its two strings are shown when
        /// the expected data is or is not received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statuselements = new List<StatusMessageElement>();

            StatusMessageElement st4 = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.Ping_v20);
            st4.strReceivedExpData = "Tester established Communication with BSUT.";
            st4.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statuselements.Add(st4);

            // Wraps the one-element list together with the value 4 and returns a new StatusMessage
            // on each call.
            return new StatusMessage(statuselements, 4);
        }
    }
}
