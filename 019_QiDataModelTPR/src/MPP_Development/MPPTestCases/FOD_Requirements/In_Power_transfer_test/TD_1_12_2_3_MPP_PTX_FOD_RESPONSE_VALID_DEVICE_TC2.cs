/*
 * Runs one MPP FOD test case on a power transmitter, then grades the captured packet log into
 * sub-results. ExecuteTestcase runs only when the case is selected. It takes a potential-power
 * percentage and a coil position from the case enum, sets the tester load, guides the user through
 * clearing and placing the device, and stores the collected messages as one validation helper.
 * ValidateTest passes that first helper to ValidateSubtest. ValidateSubtest finds the 360 kHz
 * power-transfer phase, the ECAP potential power from the earlier BPP phase, and the tester's
 * assertion messages, then grades them step by step. The percentage field is written during
 * execution and read during validation, so both must run on the same instance in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
/// <summary>
/// Title of the TESTCASE                
///TD_1_12_2_3 MPP PTx FOD Response valid device (TC2)
///
///Summary of the test
///4 device test to validate the response of PTx FOD when in power transfer phase. TC1 is as defined in WPC standard. Our intent is to review if PTx reenables the Power signal after forced disable with all devices.
/// 
/// </summary>
/// 
/// 
namespace QiDataModelTPR.MPP_Development.MPPTestCases.FOD_Requirements.In_Power_transfer_test
{
    /// <summary>
    /// The public properties below simply expose the private fields declared after them, so setting
    /// a property replaces the field.
    /// </summary>
    public class TD_1_12_2_3_MPP_PTX_FOD_RESPONSE_VALID_DEVICE_TC2 : iTestCase
    {
        
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
   
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Set by ExecuteTestcase from the case enum and read by ValidateSubtest; while it stays 0,
        /// the Prect check is skipped and treated as a pass.
        /// </summary>
        private int percentOfPP = 0;
        /// <summary>
        /// Compared with exact double equality against the offsetApplied value of the tester's
        /// assertion messages, so any other value, however close, makes the received-power subtest
        /// fail.
        /// </summary>
        double expectedOffsetValue = -669;
        public TD_1_12_2_3_MPP_PTX_FOD_RESPONSE_VALID_DEVICE_TC2()
        {
            // The tester connection is obtained from the static factory rather than created here,
            // and the helper list starts empty until ExecuteTestcase adds to it.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Starts the tester service, runs the interactive capture only when the case is selected,
        /// and stops the service in both cases.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool returnValue = false;
            // Start_Service and Stop_Service bracket the whole run with the same test id, so a
            // selected or unselected case reaches both calls.
            ObjComm.Start_Service(testCase.TestId, null, false);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coil = CoilType.MPPCoil;
                // The coil position is used only in the placement prompt below, while the
                // percentage drives both the load setup and the later Prect threshold.
                string coilPosition = EnumHelper.GetCoilPositionFromEnum(testCase.TestCaseEnum);
                FWAppObj.FWHost.ShowMessage("Power on PTx with its surface clear from TPR or RFO#MPP and click OK");
                percentOfPP = EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum);
                // The load is set from the percentage before the MPP case starts, so the device
                // under test negotiates against that load from the first packet.
                ObjComm.objTester.ObjTesterAPI.configureMPP_LoadForPTXPotentialPower(percentOfPP);
                ObjComm.startTestCase_MPP(3, coil, MPP_TestCase_Phase.MPPOption1Default);
                // The popup flag is saved and cleared so the two scripted remove and place actions
                // run without extra prompts, then restored to its earlier value.
                bool enableState = CommonHelper.Enable_Popup;
                CommonHelper.Enable_Popup = false;
                ObjComm.Pol_UserInteractions(TestAction.UserRemovesObjectFromPad, coil);
                ObjComm.Pol_UserInteractions(TestAction.UserPlacesObjectOnCharger, coil);
                CommonHelper.Enable_Popup = enableState;
                // The user confirms first, then waitforvalidMsgs blocks until the tester reports
                // valid traffic, so Getupdatedmsgs sees the session that follows this placement.
                FWAppObj.FWHost.ShowMessage("Please click OK and place the PTx on the TPR at position "+ coilPosition);
                ObjComm.waitforvalidMsgs();
                // This adds exactly one helper per selected run, tagged as subtest C on the MPP
                // coil, and ValidateTest reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.C, coil));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return returnValue;

        }
        /// <summary>
        /// Requires ExecuteTestcase to have added a helper first, because indexing an empty list
        /// throws here, outside ValidateSubtest's try block.
        /// </summary>
        public bool ValidateTest()
        {
            bool returnValue = false;
            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return returnValue;
        }
     
        /// <summary>
        /// Checks run in nested stages: the 360 kHz phase, the earlier BPP phase, the ECAP message,
        /// then load ramp, control stability, Prect and the PLA responses. Each missing stage
        /// records a failure on its own subtest and skips the rest. Exceptions are only logged.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool returnValue = false;
            try
            {
                // Picks a factor per percentage minus the 1 percent error: for example 50 gives
                // 0.625 - 0.01 = 0.615. A percentage outside the listed cases keeps the default
                // 0.05.
                double percentError = 0.01, minFactor = 0.05;
                switch (percentOfPP)
                {
                    case 25:
                        minFactor = 0.312 - percentError;
                        break;
                    case 50:
                        minFactor = 0.625 - percentError;
                        break;
                    case 75:
                        minFactor = 0.803 - percentError;
                        break;
                    case 100:
                        minFactor = 1.071 - percentError;
                        break;
                    case 0:
                        minFactor = 0.05 - percentError;
                        break;
                }

                // Seven result objects are built up front, but only those whose branch calls
                // AddTest appear in the case result, so an early failure leaves later ones
                // unreported.
                QITestResult TestEstablish = new QITestResult("TD_1_12_2_3 : Establish communication with BSUT");
                QITestResult TestStabilized = new QITestResult("TD_1_12_2_3 : Verify Control Stabilized", 2);
                QITestResult PowerSignalRemoval = new QITestResult("TD_1_12_2_3 : Verify power signal maintained", 3);
                QITestResult TestPLA = new QITestResult("TD_1_12_2_3 : Verify PLA response", 4);
                QITestResult TestPRECT = new QITestResult("TD_1_12_2_3 : Verify PRECT", 5);
                QITestResult TestPreceived = new QITestResult("TD_1_12_2_3 : Verify Preceived application after Control is stabilized", 6);
                QITestResult TestForMinPacketsFor_PLA = new QITestResult("TD_1_12_2_3 : Monitor PLA responses for atleast 1 minute", 7);

                #region -> Update the Validation Result
                // Without the 360 kHz power-transfer phase nothing else can be located, so only
                // the establish subtest is reported.
                QIPhaseControl qIPhase_PT_360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.DEEP_PT_360);
                if (qIPhase_PT_360 != null)
                {
                    // The BPP phase is searched for backwards from the 360 kHz phase index, so an
                    // ECAP sent in a later phase is not used here.
                    QIPhaseControl qIPhase_BPT = ObjComm.obj_MPPhelper.GetPreviousQIPhase(QIPktData.QIPhaseControl, Phase_Type.BPP_PT, qIPhase_PT_360.index);
                    if (qIPhase_BPT != null)
                    {
                        var msgECAP_OnBPP = qIPhase_BPT.qIMsgs.Find(x => x.msgType == MsgType.Extended_Power_Receiver_Capabilities);
                        //get the potential power
                        if (msgECAP_OnBPP != null)
                        {
                            // The decoded potential power is kept for the Prect check, where it is
                            // scaled by the percentage.
                            double potentialPower = msgECAP_OnBPP.iMsgElements.GetMsgElement(MsgDecodedEnum.ECAP_TPOTENTIAL).DecodedVal;

                            //get the indexes for packets.
                            //get the QIphase for detach, to get the indexes for detach.
                            var qIPhase_Detach = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.PT_DETACH, qIPhase_PT_360.index, 0, MsgType.End_Power_Transfer);

                            if (qIPhase_Detach != null)
                            {
                                // An ASSERT_String between the start of the 360 kHz phase and the
                                // first detach message shows that the tester applied its offset
                                // while power was still on. Both phases need at least one message,
                                // or First throws.
                                var MPP_FOD = QIPktData.FWassersionMsgs.Find(x => (x.dStartTime > qIPhase_PT_360.qIMsgs.First().dStartTime && x.dStartTime < qIPhase_Detach.qIMsgs.First().dStartTime && x.msgType == MsgType.ASSERT_String));
                                if (MPP_FOD != null)
                                {
                                    PowerSignalRemoval.UpdateTestResult(TestResult.PASS);
                                    // In this path the received-power subtest is graded from this
                                    // single assertion, so the per-packet loop below sees it as
                                    // already decided and does not collect further assertions.
                                    TestPreceived.UpdateTestResult(MPP_FOD.offsetApplied == expectedOffsetValue ? TestResult.PASS : TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestPreceived, MPP_FOD);
                                    TestPreceived.UpdateTestDesc(string.Format("TPR sent PLA Received power {0}mw offset, Expected offset {1}mw", MPP_FOD.offsetApplied, expectedOffsetValue));
                                    testobj.AddTest(TestPreceived);
                                }
                                else
                                {
                                    PowerSignalRemoval.UpdateTestResult(TestResult.FAIL);
                                    PowerSignalRemoval.UpdateTestDesc("PTx removed the Power signal, before applying offsets");
                                    
                                }
                                // The detach message is mapped into the power-signal subtest
                                // whether it passed or failed, so the report always shows when
                                // power was removed.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(PowerSignalRemoval, qIPhase_Detach.qIMsgs.First(), "DUT removed the power signal at " + StaticHelpers.FormatTime(qIPhase_Detach.qIMsgs.First().dStartTime));
                                testobj.AddTest(PowerSignalRemoval);
                            }
                            else
                            {
                                // When no detach is found, only a warning is recorded and
                                // validation continues with the stability checks.
                                PowerSignalRemoval.UpdateTestResult(TestResult.Warning);
                                PowerSignalRemoval.UpdateTestDesc("PTx failed to remove the Power signal");
                                testobj.AddTest(PowerSignalRemoval);
                            }
                            #region -> control Stablized


                            // The first ramp-finished assertion is the reference point; control
                            // stability is only looked for after it.
                            AssersionMsg msgLOadEnd = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.MPPRAMP_FINISHED);
                            if (msgLOadEnd != null)
                            {
                                

                                QIMsg xce = null;
                                // Stability means an ideal-XCE assertion timestamped after the
                                // ramp ended; an earlier one does not count.
                                AssersionMsg msgAck = QIPktData.FWassersionMsgs.Find(x => x.dStartTime > msgLOadEnd.dStartTime && x.msgType == MsgType.ASSERT_XCE_IDEAL_PASSED);
                                if (msgAck == null)
                                {
                                    TestStabilized.UpdateTestResult(TestResult.FAIL);
                                    TestStabilized.UpdateTestDesc("Control not stabilized after Load ramp, Verify setup and rerun");
                                    testobj.AddTest(TestStabilized);
                                    // Returning here skips Prect and every PLA check, but subtests
                                    // already added above remain in the result.
                                    return false;
                                }
                                else
                                {
                                    TestStabilized.UpdateTestResult(TestResult.PASS);
                                    // The XCE packet found just before the ideal assertion
                                    // supplies the packet index and times used by every later
                                    // mapping and time filter.
                                    xce = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(qIPhase_PT_360.qIMsgs, msgAck);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestStabilized, xce.GlobalPktIndex, xce.dStartTime, xce.dStopTime, "Control Stabilized at " + StaticHelpers.FormatTime(xce.dStartTime));
                                    testobj.AddTest(TestStabilized);

                                    double Vrect = 0, Prect = 0, stableStartTime = 0;
                                    double dTime = 0;
                                    double duration = 0;
                                    // Rectified voltage, power and the stable window start and
                                    // duration are taken around that XCE packet. The window is
                                    // mapped onto the Prect subtest.
                                    ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(xce.dStartTime, out dTime, out Vrect, out Prect, out stableStartTime, out duration);

                                    // With a zero percentage, Prect is marked PASS without being
                                    // added to the result, only so that the PLA checks below still
                                    // run.
                                    if (percentOfPP != 0)
                                    {
                                        // Example: a potential power of 15 at 50 percent gives
                                        // 7.5, and the 5 percent margin gives a minimum of 7.125,
                                        // so a measured Prect of 7.2 passes.
                                        double expectedPrect = potentialPower * percentOfPP / 100;
                                        double min = expectedPrect - (expectedPrect * 0.05);

                                        if (Prect >= min)
                                            TestPRECT.UpdateTestResult(TestResult.PASS);
                                        else
                                            TestPRECT.UpdateTestResult(TestResult.FAIL);

                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestPRECT, xce.GlobalPktIndex, stableStartTime, stableStartTime + duration, " Measured Prect is " + Prect.ToString("##.###") + "W");
                                        testobj.AddTest(TestPRECT);
                                    }
                                    else
                                        TestPRECT.TestResult = TestResult.PASS;

                                    // Every PLA-related subtest depends on Prect passing; after a
                                    // failed Prect, only the stability and Prect results are
                                    // reported.
                                    if (TestPRECT.TestResult == TestResult.PASS)
                                    {
                                        List<QIMsg> msgPLAPackets = new List<QIMsg>();
                                        #region -> for those tesyer which ignore the ack for ECAP, make ECAP as an option 
                                        // Only assertions after the stabilized XCE packet count
                                        // here. Without one, there is no offset to judge PLA
                                        // responses against, so validation stops.
                                        AssersionMsg MPP_FOD = QIPktData.FWassersionMsgs.Find(x => x.dStartTime > xce.dStartTime && x.msgType == MsgType.ASSERT_String);

                                        if (MPP_FOD == null)
                                        {
                                            TestPreceived.UpdateTestResult(TestResult.FAIL);
                                            TestPreceived.UpdateTestDesc("Tester unable to apply offsets");
                                            testobj.AddTest(TestPreceived);
                                            return false;
                                        }
                                        #endregion
                                        // Only PLA packets in the 360 kHz phase sent after that
                                        // assertion are examined, so packets from before the
                                        // offset cannot affect the PLA grading.
                                        msgPLAPackets = qIPhase_PT_360.qIMsgs.FindAll(x => x.msgType == MsgType.Power_Loss_Accounting && x.dStartTime > MPP_FOD.dStartTime);
                                        // Holds the last PLA packet whose NAK passed the timing
                                        // check, used later to map the throttle window.
                                        QIMsg QimsgFODAutoNegoClear = null;

                                        List<AssersionMsg> MppFod = new List<AssersionMsg>();
                                        // The -1 values mark readings not yet taken; each is
                                        // overwritten by the helper calls inside the loop.
                                        bool msgFODBef51ms = false;
                                        double VoltageWhenPacketTransmits = -1; double CurrentWhenPacketTransmits = -1; double PowerWhenPacketTransmits = -1;
                                        double VoltageWhenNAKTransmits = -1; double CurrentWhenNAKTransmits = -1; double PowerWhenNAKTransmits = -1;
                                        bool ReducesPowerAfterSendingNAKTolerence = false;
                                        // Per packet, this settles the received-power check if
                                        // still open, reads the response, and records voltages for
                                        // NAK responses. The loop stops at the first NAK that
                                        // shows the required voltage rise.
                                        foreach (var plapkt in msgPLAPackets)
                                        {
                                            // While TestPreceived has no result, MppFod is
                                            // refilled for each packet, so after the loop it holds
                                            // the assertions before the last packet checked.
                                            if (TestPreceived.TestResult == TestResult.NOTDEFINED)
                                            {
                                                // No assertion before this PLA packet means the
                                                // offset was not in place when the packet was sent,
                                                // so received-power fails and is mapped to this
                                                // packet.
                                                MppFod = QIPktData.FWassersionMsgs.FindAll(x => x.dStartTime < plapkt.dStartTime && x.msgType == MsgType.ASSERT_String);
                                                if (MppFod.Count == 0)
                                                {
                                                    TestPreceived.UpdateTestResult(TestResult.FAIL);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestPreceived, plapkt, "TPR unable to apply offset");
                                                }
                                            }

                                            // The response is looked up in the 360 kHz phase
                                            // messages; packets without a decodable response are
                                            // skipped for the FOD checks.
                                            var msgi = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_PT_360.qIMsgs, plapkt, MsgDecodedEnum.PLA_SUBPACKET_VALUE);
                                            if (msgi != null)
                                            {
                                                #region -> FOD
                                                //to fetch Power By Rect_V Of first PLA packet at T2
                                                ObjComm.obj_MPPhelper.GetStableRectifiedValuesForPacket(plapkt.dStopTime, 0.047, 0.003, out VoltageWhenPacketTransmits, out CurrentWhenPacketTransmits, out PowerWhenPacketTransmits);



                                                //to fetch Power By Rect_V Of first PLA packet after T3
                                                if (msgi.msgType == MsgType.NAK_PLA)
                                                {
                                                    // Any NAK marks the NAK path, even when the timing
                                                    // check below fails, which changes the later PLA
                                                    // grading from "no NAK" to "no throttle".
                                                    msgFODBef51ms = true;

                                                    // Only NAKs that pass the shutdown timing check with
                                                    // the 0.052 argument are considered for throttling,
                                                    // and each one overwrites the stored packet.
                                                    if (ObjComm.obj_MPPhelper.verifyTimingsBeforeShutdown(qIPhase_PT_360.qIMsgs, plapkt, 0.052))
                                                    {
                                                        QimsgFODAutoNegoClear = plapkt;
                                                        ObjComm.obj_MPPhelper.GetStableRectifiedValuesForPacket(plapkt.dStopTime, 0.024, 0.003, out VoltageWhenNAKTransmits, out CurrentWhenNAKTransmits, out PowerWhenNAKTransmits);
                                                        // Example: a voltage of 12.000 at packet
                                                        // transmission needs at least 12.040 during the NAK
                                                        // reading to count as throttling.
                                                        if (VoltageWhenNAKTransmits >= (VoltageWhenPacketTransmits + 0.040))
                                                        {
                                                            ReducesPowerAfterSendingNAKTolerence = true;

                                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Always, "Pla Volt " + VoltageWhenNAKTransmits.ToString("0.####") + "V, Pla_P2 Volt " + VoltageWhenPacketTransmits.ToString("0.####") + "V");
                                                            // Breaking keeps the packet and voltages of this
                                                            // first qualifying NAK, which the mapping and log
                                                            // line depend on.
                                                            break;
                                                        }
                                                    }
                                                }
                                                #endregion
                                            }
                                        }
                                        // Grading order: no PLA packets fails; packets without any
                                        // NAK warn; NAKs without the voltage rise warn; a
                                        // qualifying rise passes.
                                        if (msgPLAPackets.Count > 0)
                                        {
                                            //success scenario
                                            if (msgFODBef51ms == true)
                                            {
                                                // Example: a stored NAK packet ending at 10.000 maps
                                                // the PLA subtest to the window from 10.024 to
                                                // 10.047.
                                                if (QimsgFODAutoNegoClear != null)
                                                    ModuleHelperTPR.Map_TestResult_Timing(TestPLA, QimsgFODAutoNegoClear.dStopTime + 0.024, QimsgFODAutoNegoClear.dStopTime + 0.047);

                                                if (ReducesPowerAfterSendingNAKTolerence == true)
                                                {
                                                    TestPLA.UpdateTestResult(TestResult.PASS);
                                                    TestPLA.UpdateTestDesc("PTx throttled while sending NAK to PLA packets");
                                                }
                                                else
                                                {
                                                    TestPLA.UpdateTestResult(TestResult.Warning);
                                                    TestPLA.UpdateTestDesc("Throttle didn't happened atleast once while sending NAK to PLA packet");
                                                }
                                            }
                                            else
                                            {
                                                TestPLA.UpdateTestResult(TestResult.Warning);
                                                TestPLA.UpdateTestDesc("PTx didn't sent NAK to PLA packets after applying offset");
                                            }
                                        }
                                        else
                                        {
                                            TestPLA.UpdateTestResult(TestResult.FAIL);
                                            TestPLA.UpdateTestDesc("PLA packet not found after applying offset");
                                        }


                                        if (msgPLAPackets.Count > 0)
                                        {
                                            // Example: the first packet starts at 100 and the last
                                            // ends at 165, a 65 span over 60, so monitoring
                                            // passes. A span of 60 or less leaves the result
                                            // undefined.
                                            if (Math.Abs((msgPLAPackets.Last().dStopTime) - (msgPLAPackets.First().dStartTime)) > 60)
                                            {
                                                TestForMinPacketsFor_PLA.UpdateTestResult(TestResult.PASS);
                                                ModuleHelperTPR.Map_TestResult_Timing(TestForMinPacketsFor_PLA, msgPLAPackets.First().dStartTime, msgPLAPackets.Last().dStopTime);
                                                TestForMinPacketsFor_PLA.UpdateTestDesc("TPR monitored PLA packets for at least 1 minute after stabilizing.");
                                            }
                                        }
                                        else
                                        {
                                            // With no PLA packets at all, the monitoring subtest
                                            // fails outright instead of staying undefined.
                                            TestForMinPacketsFor_PLA.UpdateTestResult(TestResult.FAIL);
                                            TestForMinPacketsFor_PLA.UpdateTestDesc("TPR unable to monitor PLA packets for at least 1 minute.");
                                        }

                                        // The received-power result is graded here only if it was
                                        // not already failed, and only when the loop collected at
                                        // least one assertion.
                                        if (TestPreceived.TestResult != TestResult.FAIL)
                                        {
                                            if (MppFod.Count > 0)
                                            {
                                                // The latest assertion before the checked packets
                                                // decides the result through exact comparison with
                                                // the expected offset.
                                                TestPreceived.UpdateTestResult(MppFod.Last().offsetApplied == expectedOffsetValue ? TestResult.PASS : TestResult.FAIL);
                                                // The next PLA packet after that assertion is found
                                                // by message index across all captured messages, not
                                                // only the 360 kHz phase, and mapped when present.
                                                var nextpla = QIPktData.qIMsgs.Find(x => x.iMsgInd > MppFod.Last().iMsgInd && x.msgType == MsgType.Power_Loss_Accounting);
                                                if (nextpla != null)
                                                {
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestPreceived, nextpla);
                                                }
                                                TestPreceived.UpdateTestDesc($"TPR sent PLA Received power {MppFod[0].offsetApplied}mw offset, Expected offset {expectedOffsetValue}mw");
                                            }
                                        }
                                        // TestPreceived is added in every outcome of this branch,
                                        // including when it was already graded in the detach
                                        // check.
                                        testobj.AddTest(TestPreceived);

                                        // An undefined monitoring result, from a span of 60 or
                                        // less, is left out of the report instead of being shown
                                        // as a failure.
                                        if (TestForMinPacketsFor_PLA.TestResult != TestResult.NOTDEFINED)
                                            testobj.AddTest(TestForMinPacketsFor_PLA);
                                        testobj.AddTest(TestPLA);
                                    }

                                }
                            }
                            else
                            {
                                // Without a ramp-finished assertion, stability cannot be judged,
                                // so only that failure is reported and the Prect and PLA checks
                                // are skipped.
                                TestStabilized.UpdateTestResult(TestResult.FAIL);
                                TestStabilized.UpdateTestDesc("Load ramp was not complete, verify setup and rerun");
                                testobj.AddTest(TestStabilized);
                            }
                            #endregion
                        }
                        else
                        {
                            // A missing ECAP in the BPP phase leaves no potential power for the
                            // Prect threshold, so the Prect subtest carries the failure.
                            TestPRECT.UpdateTestResult(TestResult.FAIL);
                            TestPRECT.UpdateTestDesc("Tester unable to send ECAP packet");
                            testobj.AddTest(TestPRECT);
                        }
                    }
                    else
                    {
                        TestPRECT.UpdateTestResult(TestResult.FAIL);
                        // This branch is reached when no BPP phase precedes the 360 kHz phase, and
                        // the Prect subtest records it.
                        TestPRECT.UpdateTestDesc("BSUT failed to enter 360KHz Negotiation phase");
                        testobj.AddTest(TestPRECT);
                    }

                }
                else
                {
                    // Only the establish subtest is reported when no 360 kHz power-transfer phase
                    // exists in the captured messages.
                    TestEstablish.UpdateTestResult(TestResult.FAIL);
                    TestEstablish.UpdateTestDesc("BSUT failed to enter 360KHz Power transfer phase");
                    testobj.AddTest(TestEstablish);
                }
                #endregion
            }
            catch (Exception ex)
            {
                // An exception is logged with the test id and the full exception text. Subtests
                // added before it remain in the result, and those not yet added are lost.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Always, $"{testCase.TestId} --> ValidateSubtest(){ex}");
            }

            // The value returned here is the initial one from the top of the method in every path,
            // including the early returns of false.
            return returnValue;
        }
    }
}
