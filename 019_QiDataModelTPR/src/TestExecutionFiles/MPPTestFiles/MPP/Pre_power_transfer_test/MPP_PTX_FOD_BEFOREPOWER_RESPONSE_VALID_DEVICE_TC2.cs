/*
 * Runs and judges an MPP pre-power-transfer test: the tester loads the PTx at a percentage of its
 * potential power, applies a received-power offset and watches how the PTx answers PLA packets.
 * ExecuteTestcase drives the operator prompts and tester setup, then stores the captured trace as
 * a QIvalidationhelper in qIvalidationhelpers. ValidateTest passes the first stored helper to
 * ValidateSubTest, which walks the trace in a fixed chain: PPT modulation phase, the power
 * transfer phase before it with its CE packet, detach, load-ramp end, stabilisation, Prect, then
 * offset and throttle. A missing phase, CE packet, load-ramp end or stabilisation assertion
 * records a NotAvailable sub-result and skips the checks that depend on it. percentOfPP is set
 * during execution and read during validation, so execution has to run first on the same instance.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Pre_power_transfer_test
{
    /// <summary>
    /// Fills in the execution and validation hooks of TCExecutionAbstract, using testCase, ObjComm
    /// and qIvalidationhelpers, which this class does not declare.
    /// </summary>
    public class MPP_PTX_FOD_BEFOREPOWER_RESPONSE_VALID_DEVICE_TC2 : TCExecutionAbstract
    {
        /// <summary>
        /// Percentage of the PTx potential power that the tester load is set to, taken from the
        /// sub-test ID of the test case enum; zero makes ValidateSubTest skip the Prect check and
        /// treat it as passed.
        /// </summary>
        private int percentOfPP = 0;

        /// <summary>
        /// Offset that an initialize assertion must carry for the Preceived sub-result to pass;
        /// compared for exact equality and reported in mW in the descriptions.
        /// </summary>
        private double expectedOffsetValue = 458;
        public override void PreExecutionCheck()
        {

        }

        /// <summary>
        /// Imposes no precondition, so execution always proceeds.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool execResult = false;
            // The service is started before the selection check and stopped after it, so an
            // unselected test still opens and closes the service but captures nothing.
            ObjComm.Start_Service(testCase.TestId, IsTempSensorEnable: false);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType type = CoilType.COILTYPE_WP_MPP_QI_T4_MEDIUM;
                String posInfo = CommonHelper.GetPositionInfo_MPP(testCase.TestCaseEnum);
                FWAppObj.FWHost.ShowMessage("Ensure PTx is powered off and click OK");

                FWAppObj.FWHost.ShowMessage("Place the PTx on the TPR at position " + posInfo + " and click OK");

                // The sub-test ID encoded in the enum doubles as the load percentage; it is kept
                // in the field because ValidateSubTest needs it for the expected Prect.
                percentOfPP = EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum);
                ObjComm.objTester.ObjTesterAPI.configureMPP_LoadForPTXPotentialPower(percentOfPP);
                // Starts the MPP sequence at the basic ping phase for the chosen coil type before
                // the operator detaches and places the device.
                ObjComm.startTestCase_MPP(4, type, MPP_TestCase_Phase.MPP_BASIC_PING);
                // Popups are switched off for the two scripted interactions, and the saved value
                // is restored afterwards so the caller's setting survives.
                var state = CommonHelper.Enable_Popup;
                CommonHelper.Enable_Popup = false;
                ObjComm.Pol_UserInteractions(TestAction.DETACH, type);
                ObjComm.Pol_UserInteractions(TestAction.PLACE_DEVICE, type);
                
                CommonHelper.Enable_Popup = state;
                FWAppObj.FWHost.ShowMessage("Power on the PTx and click OK");
                // Collection starts only after the operator powers on the PTx, so the captured
                // trace begins at power-up.
                ObjComm.waitforvalidMsgs(10, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // The captured messages become the single helper that ValidateTest reads;
                // TC_UNDEFINED is passed as the subtest.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TC_UNDEFINED, type));
            }
            ObjComm.Stop_Service(testCase.TestId);
            // execResult is never changed, so this returns false on every path.
            return execResult;
        }


        public override bool ValidateTest()
        {
            bool validationResult = false;
            // Only the first helper is validated; an empty list means nothing was captured, for
            // example because the test was not selected.
            if (qIvalidationhelpers.Count > 0)
            {
               
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
            }
         else
                  {
                      testCase.TestResultObject.UpdateTestResult(TestResult.NotAvailable);
                      testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                  }
              
         
            
           
             // validationResult is never set; the outcome is recorded only in
             // testCase.TestResultObject.
             return validationResult;
        }
        /// <summary>
        /// Builds seven numbered sub-results and fills them while walking the trace in QIPktData,
        /// attaching each to testobj with AddTest once it is decided. The return value is false on
        /// every path; the early returns only cut the remaining checks short.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            var val = false;

            try
            {
                // Indices 1 to 7 fix the order of the sub-results; TpR2 is used only when the PPT
                // phase is missing.
                var TpR2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Establish communication with PTx", 1);
                var TpR3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Control Stabilized", 2);
                var TpR4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify power signal maintained", 3);
                var TpR5 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PLA response", 4);
                var TpR6 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PRECT", 5);
                var TpR7 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Preceived application after Control is stabilized", 6);
                var TpR8 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Monitor PLA responses for atleast 1 minute", 7);
                // Anchor for all later checks: the modulation phase with a PPT message. Its index
                // bounds the phase searches, and its message list is where the stabilisation
                // packet, PLA packets and their responses are looked up.
                var TpPhase360_PPT = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.ModulationPhase, 0, 0, MsgType.MSGTYPE_PPT);
               
                if (TpPhase360_PPT != null)
                {
                   
                    // The power transfer phase before the PPT phase supplies the CE packet whose
                    // decoded Max_APP is the reference power.
                    var tpPhase_360_Cn = ObjComm.obj_MPPhelper.GetPreviousQIPhase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, TpPhase360_PPT.index);
                    if (tpPhase_360_Cn != null)
                    {
                        var pktCn = tpPhase_360_Cn.qIMsgs.Find(x => x.msgType == MsgType.MSGTYPE_CE);
                        if (pktCn != null)
                        {
                           
                            // Base for the Prect expectation; for example Max_APP 10 with
                            // percentOfPP 50 gives expectedVal 5 and a pass threshold of 4.75.
                            var actValInPP = pktCn.iMsgElements.GetMsgElement(MsgDecodedEnum.Decoded_Max_APP).DecodedVal;
                            // The detach phase is searched after the PPT phase index; the time of
                            // its first message is the upper bound for finding the offset
                            // assertion.
                            var phaseDetach = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.JustBeforeDetach, TpPhase360_PPT.index, 0, MsgType.MSGTYPE_DETACH);

                            if (phaseDetach != null)
                            {
                              
                                // First initialize assertion strictly between the first PPT
                                // message and the first detach message; finding one shows the
                                // power signal lasted until the tester applied the offset.
                                var startXev = QIPktData.FWassersionMsgs.Find(x => x.dStartTime > TpPhase360_PPT.qIMsgs.First().dStartTime && x.dStartTime < phaseDetach.qIMsgs.First().dStartTime && x.msgType == MsgType.ASSERTION_MSGTYPE_INITIALIZE);
                                if (startXev != null)
                                {
                                    TpR4.UpdateTestResult(TestResult.PASS);
                                   
                                    double actOffset, actOffsetInwatt;
                                 
                                    ObjComm.obj_MPPhelper.getOffsetValue(startXev, out actOffset, out actOffsetInwatt);
                                    
                                    // Setting TpR7 here takes it out of NOT_EXECUTED, so the PLA
                                    // loop below never refills MppFod and the later offset block
                                    // adds nothing; a mismatch here is FAIL, while the later block
                                    // uses NotAvailable.
                                    TpR7.UpdateTestResult(actOffset == expectedOffsetValue ? TestResult.PASS : TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TpR7, startXev);
                                    TpR7.UpdateTestDesc($"TPR sent PLA Received power {actOffset}mw offset, Expected offset {expectedOffsetValue}mw");
                                    testobj.AddTest(TpR7, true);
                                    
                                }
                                else
                                {
                                    TpR4.UpdateTestResult(TestResult.NotAvailable);
                                    TpR4.UpdateTestDesc("PTx removed the Power signal, before applying offsets");
                                }
                                // Runs in both branches and maps TpR4 to the detach time, so TpR4
                                // is added whether or not the offset assertion was found.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TpR4, phaseDetach.qIMsgs.First(), $"DUT removed the power signal at {phaseDetach.qIMsgs.First().dStartTime.FormatTime()}");
                                testobj.AddTest(TpR4, true);
                            }
                            else
                            {
                                // A missing detach phase is a FAIL, but validation goes on with
                                // the load-ramp checks.
                                TpR4.UpdateTestResult(TestResult.FAIL);
                                TpR4.UpdateTestDesc("PTx failed to remove the Power signal");
                                testobj.AddTest(TpR4, true);
                            }

                            // Only the first load-ramp end assertion in the list is used, with no
                            // time bound relative to the PPT phase.
                            var msgLoadEnd = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.ASSERTION_MSGTYPE_LOADRAMP_END);
                            if (msgLoadEnd != null)
                            {
                               QIMsg xCepkt = null;
                                // Stabilisation is taken as the first VIDEAL assertion after the
                                // load-ramp end.
                                var startxEvAfterStab = QIPktData.FWassersionMsgs.Find(x => x.dStartTime > msgLoadEnd.dStartTime && x.msgType == MsgType.ASSERTION_MSGTYPE_VIDEAL);
                                if (startxEvAfterStab == null)
                                {
                                    TpR3.UpdateTestResult(TestResult.NotAvailable);
                                    TpR3.UpdateTestDesc("Control not stabilized after Load ramp, Verify setup and rerun");
                                    testobj.AddTest(TpR3, true);
                                    // Returning here means TpR5, TpR6 and TpR8 are never added.
                                    return false;
                                }

                                    TpR3.UpdateTestResult(TestResult.PASS);
                                    // The packet in the PPT phase that precedes the VIDEAL
                                    // assertion; its start time is the stabilisation time used for
                                    // the Prect reading and as the lower bound for finding the
                                    // offset assertion.
                                    xCepkt = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(TpPhase360_PPT.qIMsgs,startxEvAfterStab);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TpR3, xCepkt.GlobalPktIndex,xCepkt.dStartTime,xCepkt.dStopTime,$"Control Stabilized at {xCepkt.dStartTime.FormatTime()}");
                                    testobj.AddTest(TpR3, true);

                                    double vAfterRect = 0, iAfterRect = 0, PrectAvg = 0;
                                    
                                    // Only the Prect average and the current and voltage values
                                    // are kept; the first two outputs are discarded.
                                    ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(xCepkt.dStartTime, out _, out _, out PrectAvg, out iAfterRect, out vAfterRect);

                                    // With percentOfPP zero there is no expected Prect, so TpR6 is
                                    // set to PASS directly and never added; that only opens the
                                    // gate for the throttle checks.
                                    if (percentOfPP != 0)
                                    {
                                        double expectedVal = actValInPP * percentOfPP / 100;
                                        // Passes at 95% of the expected value or more, with no
                                        // upper bound; below it the result is NotAvailable rather
                                        // than FAIL, which also skips the throttle checks.
                                        if (PrectAvg >= expectedVal- (expectedVal*0.05))

                                            TpR6.UpdateTestResult(TestResult.PASS);
                                        else
                                            TpR6.UpdateTestResult(TestResult.NotAvailable);

                                       

                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TpR6, xCepkt.GlobalPktIndex, iAfterRect,  iAfterRect+ vAfterRect,
                                            $" Measured Prect is {PrectAvg:##.###}W");
                                        testobj.AddTest(TpR6, true);
                                    }
                                    else
                                        TpR6.TestResult = TestResult.PASS;


                                    // Offset and throttle checks run only when the Prect gate
                                    // passed.
                                    if (TpR6.TestResult == TestResult.PASS)
                                    {
                                        var incSeqID = new List<QIMsg>();

                                     
                                        // The first initialize assertion after stabilisation marks
                                        // when the offset was applied; PLA packets count only from
                                        // then on.
                                        var MPP_FOD = QIPktData.FWassersionMsgs.Find(x => x.dStartTime > xCepkt.dStartTime && x.msgType == MsgType.ASSERTION_MSGTYPE_INITIALIZE);
                                        if (MPP_FOD == null)
                                        {
													TpR7.UpdateTestResult(TestResult.NotAvailable);
                                            TpR7.UpdateTestDesc("Tester unable to apply offsets");
                                            testobj.AddTest(TpR7, true);
                                            return false;
                                        }
                          
															// PLA packets of the PPT phase sent after that
															// assertion, in list order; the loop, TpR5 and TpR8
															// all work on this list.
															incSeqID = TpPhase360_PPT.qIMsgs.FindAll(x => x.msgType == MsgType.MSGTYPE_PLA && x.dStartTime > MPP_FOD.dStartTime);
													
                                        QIMsg xn = null;
                                        var MppFod = new List<AssersionMsg>();
                                        
                                        // onIsReceived marks that some PLA got a response typed
                                        // MSGTYPE_EPT; offIsChecked marks that one such PLA also
                                        // met the timing and Prect test; xn keeps the latest PLA
                                        // that passed the timing check.
                                        bool onIsReceived = false; bool offIsChecked = false;
                                        QIMsg xepktFet = null;
                                        double voltOn = 0, voltOn2 = 0, PrectOnMax = 0, PrectOnMin = 0, PrectOn2 = 0, PrectOff2=0;
                                        // Allowed rise in the sampled Prect, in W as logged below.
                                        double Tolerance=0.05;
                                        double On, On2, offSettime;
                                        bool verifyradar = true;
                                        
                                        // On, On2 and offSettime are offsets from each PLA's stop
                                        // time, used for sampling Prect and for mapping TpR5.
                                        ObjComm.obj_MPPhelper.getThrottleMeasuringTiming(out On, out On2, out offSettime);
                                        
                                        for (int PLAcount = 0; PLAcount < incSeqID.Count; PLAcount++)
                                        {
                                            
                                            // While TpR7 is still NOT_EXECUTED, MppFod is
                                            // refreshed with the initialize assertions before the
                                            // current PLA, so after the loop it holds those before
                                            // the last PLA examined; if there are none, TpR7
                                            // becomes NotAvailable and the lookup stops.
                                            if (TpR7.TestResult == TestResult.NOT_EXECUTED)
                                            {
                                                MppFod = QIPktData.FWassersionMsgs.FindAll(x => x.dStartTime < incSeqID[PLAcount].dStartTime && x.msgType == MsgType.ASSERTION_MSGTYPE_INITIALIZE);
                                                if (MppFod.Count == 0)
                                                {
                                                    TpR7.UpdateTestResult(TestResult.NotAvailable);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TpR7, incSeqID[PLAcount], "TPR failed to apply offset");
                                                    testobj.AddTest(TpR7, true);
                                                }
                                            }
                                           
                                            // The response to this PLA is looked up among the PPT
                                            // phase messages.
                                            xepktFet = ObjComm.obj_MPPhelper.GetQImessageResponse(TpPhase360_PPT.qIMsgs, incSeqID[PLAcount], MsgDecodedEnum.Power_from_RP);
                                           if (xepktFet != null)
                                                {
                                                    if (xepktFet.msgType == MsgType.MSGTYPE_EPT)
                                                    {
                                                        onIsReceived = true;
                                                       // 0.052 is passed as the timing limit for the
                                                       // shutdown check; only PLAs that pass it are
                                                       // measured.
                                                       if( ObjComm.obj_MPPhelper.verifyTimingsBeforeShutdown(TpPhase360_PPT.qIMsgs,incSeqID[PLAcount],0.052))
                                                        {
                                                            xn = incSeqID[PLAcount];
                                                            //Prectmax and Prectmin
                                                            ObjComm.obj_MPPhelper.GetStableRectifiedValuesForPacket(incSeqID[PLAcount].dStopTime, On, offSettime, out voltOn, out PrectOnMax, out PrectOn2);
                                                            // The third output of each call is compared: the
                                                            // sample taken at On and the sample taken at On2,
                                                            // both with offSettime.
                                                            ObjComm.obj_MPPhelper.GetStableRectifiedValuesForPacket(incSeqID[PLAcount].dStopTime, On2, offSettime, out voltOn2, out PrectOnMin, out PrectOff2);
                                                            // Signed difference: 4.20 W then 4.23 W gives 0.03
                                                            // and passes, 4.30 W gives 0.10 and fails, and any
                                                            // fall passes. The first passing PLA ends the loop.
                                                            if (PrectOff2 - PrectOn2 <= Tolerance)
                                                            {
                                                                offIsChecked = true;
                                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Admin, $"PLA Power1 {PrectOn2:0.####}W, PLA Power2 {PrectOff2:0.####}W, PLA pkt time - {incSeqID[PLAcount].dStopTime}");
                                                                if(verifyradar)
                                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Admin, $"PLA volt_1 {voltOn:0.####}V, PLA volt_2 {voltOn2:0.####}W, PLA pkt time - {incSeqID[PLAcount].dStopTime}");
                                                                break;
                                                            }
                                                        }
                                                      }
                                                }
                                        }
                                        // No PLA after the offset gives NotAvailable; PLAs without
                                        // any EPT-typed response give FAIL, and EPT-typed
                                        // responses without a passing Prect check also give FAIL.
                                        if (incSeqID.Count > 0 )
                                        {
                                            if (onIsReceived)
                                            {
                                                // The mapped window runs from On to On2 after the
                                                // latest timed PLA; if no PLA passed the timing
                                                // check, TpR5 gets no timing map.
                                                if (xn != null)
                                                    ModuleHelperTPR.Map_TestResult_Timing(TpR5,  xn.dStopTime + On, xn.dStopTime + On2);
                                                if (offIsChecked)
                                                {
                                                    TpR5.UpdateTestResult(TestResult.PASS);
                                                    TpR5.UpdateTestDesc("PTx throttled while sending NAK to PLA packets");
                                                }
                                                else
                                                {
                                                    TpR5.UpdateTestResult(TestResult.FAIL);
                                                    TpR5.UpdateTestDesc("Throttle didn't happened atleast once while sending NAK to PLA packet");
                                                }
                                            }
                                            else
                                            {
                                                TpR5.UpdateTestResult(TestResult.FAIL);
                                                TpR5.UpdateTestDesc("PTx didn't sent NAK to PLA packets after applying offset");

                                            }
                                        }
                                        else
                                        {
                                            TpR5.UpdateTestResult(TestResult.NotAvailable);
                                            TpR5.UpdateTestDesc("PLA packet not found after applying offset");

                                        }

                                        if (incSeqID.Count > 0)
                                        {
                                            // The span from the first PLA start to the last PLA
                                            // stop must exceed 60; for example 10.0 to 75.5 gives
                                            // 65.5 and passes. A span of 60 or less leaves TpR8
                                            // unchanged, and it is added below only once it has
                                            // left NOT_EXECUTED.
                                            if (Math.Abs(incSeqID.Last().dStopTime - incSeqID.First().dStartTime) > 60)
                                            {
                                                TpR8.UpdateTestResult(TestResult.PASS);
                                                ModuleHelperTPR.Map_TestResult_Timing(TpR8, incSeqID.First().dStartTime,
                                                                                      incSeqID.Last().dStopTime);
                                                TpR8.UpdateTestDesc(
                                                    "TPR monitored PLA packets for at least 1 minute after stabilizing.");
                                            }
                                        }
                                        else
                                        {
                                            TpR8.UpdateTestResult(TestResult.NotAvailable);
                                            TpR8.UpdateTestDesc(
                                                "TPR unable to monitor PLA packets for at least 1 minute.");
                                        }




                                        // The offset is judged from the most recent offset
                                        // assertion in MppFod, and the mapping points at the first
                                        // PLA captured after it.
                                        if (TpR7.TestResult != TestResult.NotAvailable )
                                        {
                                            // MppFod stays empty when TpR7 was set before the loop
                                            // or no PLA was found, so this block then adds
                                            // nothing.
                                            if (MppFod.Count > 0)
                                            {
                                               
                                                ObjComm.obj_MPPhelper.getOffsetValue(MppFod.Last(), out var actOffset, out var actOffsetInwatt);
                                                // A mismatch gives NotAvailable here, unlike the
                                                // FAIL used when the offset was read before detach.
                                                TpR7.UpdateTestResult(actOffset == expectedOffsetValue ? TestResult.PASS : TestResult.NotAvailable);
                                                var assertinmsg = QIPktData.qIMsgs.Find( x=> x.iMsgInd> MppFod.Last().iMsgInd && x.msgType == MsgType.MSGTYPE_PLA);
                                                if (assertinmsg != null)
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TpR7, assertinmsg);
                                                TpR7.UpdateTestDesc($"TPR sent PLA Received power {actOffset}mw offset, Expected offset {expectedOffsetValue}mw");
                                                testobj.AddTest(TpR7, true);
                                            }
                                        }
                                        if (TpR8.TestResult != TestResult.NOT_EXECUTED)
                                            testobj.AddTest(TpR8, true);

                                        // On this branch TpR5 is always added, whatever its
                                        // verdict.
                                        testobj.AddTest(TpR5, true);
                                    }
                                    else
                                    {
                                        // Reached when the Prect check did not pass, so throttling
                                        // was never examined.
                                        TpR5.UpdateTestDesc("Unable to verify throtteling");
                                        TpR5.UpdateTestResult(TestResult.NotAvailable);
                                        
                                        testobj.AddTest(TpR5, true);
                                    }
                            }
                            else
                            {
                                // Without a load-ramp end, no stabilisation, Prect, offset or
                                // throttle checks run.
                                TpR3.UpdateTestResult(TestResult.NotAvailable);
                                TpR3.UpdateTestDesc("Load ramp was not complete, verify setup and rerun");
                                testobj.AddTest(TpR3, true);
                            }
                        }
                        else
                        {
                            // Without the CE packet there is no reference power, so only TpR6 is
                            // reported from here on.
                            TpR6.UpdateTestResult(TestResult.NotAvailable);
                            TpR6.UpdateTestDesc("Tester unable to send ECAP packet");
                            testobj.AddTest(TpR6, true);
                        }
                    }
                    else
                    {
                        // A missing power transfer phase before the PPT phase is also reported
                        // under TpR6.
                        TpR6.UpdateTestResult(TestResult.NotAvailable);
                        TpR6.UpdateTestDesc("PTx failed to enter 360kHz Negotiation phase");
                        testobj.AddTest(TpR6, true);
                    }
                }
                else
                {
                    // A missing PPT phase reports only TpR2; nothing else is evaluated.
                    TpR2.UpdateTestResult(TestResult.NotAvailable);
                    TpR2.UpdateTestDesc("PTx failed to enter 360kHz Power transfer phase");
                    testobj.AddTest(TpR2, true);

                }
                
            }
            catch (Exception ex)
            {
                // Any exception ends validation and is logged with the test ID; sub-results added
                // before it stay on testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Admin, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return val;
        }


    }
}
