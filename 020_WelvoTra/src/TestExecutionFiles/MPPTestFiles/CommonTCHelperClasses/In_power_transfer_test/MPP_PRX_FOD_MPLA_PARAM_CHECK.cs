/*
 * Runs one power-transfer session through the tester link and stores the captured messages, then
 * validates three load conditions, P1 to P3, from that log. Each condition is a message-index
 * window: it starts at a Test_Started assertion at or after the LastIndex cursor and ends at the
 * next Stopped, Abandoned or Test_Started assertion. Inside each window the code checks ping
 * assertions, PTx and PRx PLAP packets, control stabilization, PLA packet count and eco-system
 * parameter ranges, then stores PPR_AVE minus PRECT_AVE in Ploss_N under that condition's number.
 * After the third condition, the three losses are compared. ExecuteTestcase must run before
 * ValidateTest, because validation reads the helper that execution adds to qIvalidationhelpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AppFrameWork;
using Newtonsoft.Json.Linq;
using WelvoTra.MPP_Development;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.CommonTCHelperClasses.In_power_transfer_test
{
    /// <summary>
    /// Shared fields carry state between the per-condition calls. The index window, the subTestId
    /// counter and the itest result objects are reused, and ResetItest recreates the itest objects
    /// at the start of each condition.
    /// </summary>
    public class MPP_PRX_FOD_MPLA_PARAM_CHECK : TCExecutionAbstract
    {
        #region Test Variables

        /// <summary>
        /// Per-condition loss data keyed by subTestId (1, 2, 3). ValidateSubTest clears it before
        /// the P1 to P3 loop, so the final comparison sees only the current run.
        /// </summary>
        public Dictionary<int, PlossDataModel> Ploss_N = new Dictionary<int, PlossDataModel>();
        /// <summary>
        /// itest1 to itest6 are replaced by ResetItest for each condition. The initial instances
        /// are only used if validation never reaches a condition.
        /// </summary>
        private QITestResult itest1 = new QITestResult($"Verify PLAP Packet PTx and PRx", 1);
        private QITestResult itest2 = new QITestResult($"Verify Control Stablizes", 2);
        private QITestResult itest3 = new QITestResult($"Verify PLA packets", 3);
        private QITestResult itest4 = new QITestResult($"Validate PLAP PRx with Eco-System Parameter", 4);
        private QITestResult itest5 = new QITestResult("Validate Ploss_ave,RX_P2 > Ploss_ave,RX_P1, Ploss_ave,RX_P1 > Ploss_ave,RX_P3", 5);
        private QITestResult itest6 = new QITestResult("Validate gcoil,t", 6);

        /// <summary>
        /// Copies of Ploss_N[1..3].PLoss_ave_RX_Pn rounded to three decimals, filled only when all
        /// three conditions produced a loss.
        /// </summary>
        private double PLoss_ave_RX_P1, PLoss_ave_RX_P2, PLoss_ave_RX_P3;
        /// <summary>
        /// When true, each condition also runs ValidateGcoil and adds itest6 to its roll-up.
        /// Validate25WCheck sets it.
        /// </summary>
        public bool is25Wcheck = false;
        //Station output
        private QIMsg PLAPPTx = null;
        /// <summary>
        /// PRx-side PLAP packet found by GetPLAPPackets_Step_3_4_5. ValidatePLAPPRx,
        /// VerifyValueInRange and ValidateGcoil read their fields from it.
        /// </summary>
        private QIMsg PLAPPRx = null;
        /// <summary>
        /// Filled through the out parameter of VerifyPktCntWithMsgType. Its first RecordLength
        /// entries are averaged in step 8.
        /// </summary>
        List<QIMsg> PlaMsgList = null;

        /// <summary>
        /// Ping assertions found in the current window. EnterToValidation copies both into tcParams
        /// for the shared helper.
        /// </summary>
        AssersionMsg _128kHzAssertion = null;
        AssersionMsg _360kHzAssertion = null;
        /// <summary>
        /// Set only when a condition ends with an Abandoned assertion. Later skipped conditions use
        /// it to report the terminate reason.
        /// </summary>
        AssersionMsg _TestHaltAssertion = null;

        int _360AssertionIndex = -1;
        /// <summary>
        /// Index where control stabilizes. On success it becomes the start of the PLA packet
        /// search.
        /// </summary>
        int powerStalisedIndex = -1;
        /// <summary>
        /// Bounds of the current condition's message window. StartIndex moves forward step by step:
        /// through the ping check, then past the PLAP packets, then to any cloak-interrupt exit,
        /// then to the stabilization point.
        /// </summary>
        int StartIndex = -1;
        int StopIndex = -1;
        int subTestId = 1;
        /// <summary>
        /// Number of PLA packets that must be present. The same number of packets is averaged in
        /// UpdatePrect_RP_Average_Step_8.
        /// </summary>
        int RecordLength = 10;
        /// <summary>
        /// -1 means no cloak-interrupt exit was found in the window. ResetItest restores it for
        /// each condition.
        /// </summary>
        int cloakInterruptExitIndex = -1;
        /// <summary>
        /// Search cursor into the assertion list. It ends each condition at the index of the
        /// assertion that closed it, so the next condition's start is searched from there.
        /// </summary>
        int LastIndex = 0;

        /// <summary>
        /// Created fresh for each condition and stored by reference in Ploss_N, so each condition
        /// keeps its own averages.
        /// </summary>
        private PlossDataModel plossDataModel = null;
        /// <summary>
        /// True only for the first condition (P1). It is passed to ValComCheckForRepeatTC.
        /// </summary>
        private bool isSSchkreq = false;
        #endregion

        // Creates a new instance of this test
        public MPP_PRX_FOD_MPLA_PARAM_CHECK()
        {

            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();
            MPP_Helper.isMainCheckReq = false;
        }

        #region Execution member functions
        public override void PreExecutionCheck()
        {
        }
        /// <summary>
        ///  Execute test case 
        /// </summary>
        /// <returns></returns>
        public override bool ExecuteTestcase()
        {
            bool bretval = false;
            // Starts the tester service for this test id. Every path below ends with Stop_Service.
            ObjComm.Start_Service(testCase.TestId, IsTempSensorEnable: false, isubsample: 223);
            CoilType coilType = CoilType.Tx25PaperEquivalent; 
            // Message wait limit is three times the standard not-stabilized wait time.
            int caseWaitTime = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * 3;
            ObjComm.startTestCase_MPP(1, 7, MPP_TestCase_Phase_TPT.power_transfer_phase,
                true, 0);
            // Blocks until enough valid messages have been collected or the wait time has run out.
            ObjComm.waitforvalidMsgs(10, caseWaitTime, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
            // The single helper holds every message captured in this session. ValidateTest
            // validates only element 0.
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MPP_PRX_FOD_MPLA_PARAM_CHECK, coilType));
            ObjComm.Stop_Service(testCase.TestId);
            return bretval;
        }
        #endregion

        #region Validation member functions
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Validate the Test
        /// </summary>
        /// <returns></returns>
        public override bool ValidateTest()
        {
            bool retval = false;
            // With no captured helper, nothing is validated and the whole test is reported
            // INCOMPLETE.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result that the sub-test roll-up left on the result object, so it
                // is committed through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return retval;
        }

        /// <summary>
        /// Validate the subTest 
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="QiPktData"></param>
        /// <returns></returns>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // bRe starts true so P1 is always validated. Once a condition returns false, all later
            // conditions are only marked INCOMPLETE.
            bool bRe = true;
            try
            {
                Ploss_N.Clear();
                subTestId = 1;
                // One-based number of the condition that failed. For example, a failure at
                // nConditionIndex 1 stores 2, and P3 then reports "at P2".
                int FailedPowerConditionInd = 0;
                for (int nConditionIndex = 0; nConditionIndex < (3); ++nConditionIndex)
                {
                    isSSchkreq = false;
                    if(nConditionIndex == 0) {
                        // Only the first condition asks ValComCheckForRepeatTC for its extra
                        // check.
                        isSSchkreq = true;
                    }
                    QITestResult ConditionRes = new QITestResult($"Condition: P{nConditionIndex + 1}");
                    if (!bRe)
                    {
                        //Assertion will be skipping if test fails at P1 start assertion
                        if(_TestHaltAssertion != null) {
                            // Decodes the terminate reason carried by the Abandoned assertion, so
                            // the skipped condition can name the reason.
                            var res = ObjComm.obj_MPPhelper.GetAssrtEleDecodedMsg(_TestHaltAssertion.assertionMsgElements, MsgDecodedEnum.Terminate_Reason);
                            var halt_reason_val = res.enumeratedVal;
                            var isError = res.returnedBool;
                            var reason = res.enumeratedMsg;
                            
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ConditionRes, _TestHaltAssertion, $"Couldn't able to execute due to {reason} in P{FailedPowerConditionInd} execution");
                        ConditionRes.UpdateTestResult(TestResult.INCOMPLETE);
                        } else {
                            ConditionRes.UpdateTestDesc($"Couldn't able to execute due to Incomplete execution at P{FailedPowerConditionInd}");
                            ConditionRes.UpdateTestResult(TestResult.INCOMPLETE);
                        }
                    }
                    else
                    {
                        // A missing start assertion marks the condition INCOMPLETE but still
                        // returns true, so the next condition is still attempted.
                        bRe = ValidateInPow1TC(ConditionRes, QiPktData); 
                        if(!bRe) FailedPowerConditionInd = nConditionIndex+1;
                    }
                    // Each condition's result is attached under the parent, whether it was
                    // validated or skipped.
                    testobj.AddTest(ConditionRes,true);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + e);
            }
            finally
            {
                // Runs even after an exception, so the loss comparison result (itest5 from the
                // last condition) is always rolled into the parent.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { itest5});
            }
            return bRe;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }
        #endregion

        #region Test unique functions
        /// <summary>
        /// Call before validation. The flag is read for each condition to decide whether itest6 is
        /// checked and reported.
        /// </summary>
        public void Validate25WCheck(bool validateV22)
        {
            is25Wcheck = validateV22;
        }
        #endregion

        #region Test specific Sub Methods

        private bool ValidateInPow1TC(QITestResult ConditionRes, QIvalidationhelper QiPktData)
        {
            bool bRetval = true;
            try
            {
                // Fresh result objects keep one condition's outcome from leaking into the next.
                // This relies on subTestId already holding this condition's number.
                ResetItest();
                plossDataModel = new PlossDataModel();

                // ">=" matters here. When the previous condition was closed by the next
                // Test_Started assertion, LastIndex already points at it, and this search must
                // find that same assertion. For example, with starts at 100 and 400 and no Stopped
                // assertion between them, P1 covers 100 to 400 and P2 starts at 400.
                AssersionMsg TestStartAsrt = QiPktData.FWassersionMsgs.Find(x => x.testStatus == TestStatus.Test_Started && x.iMsgInd >= LastIndex);
                if (TestStartAsrt != null)
                {
                    StartIndex = TestStartAsrt.iMsgInd;
                    LastIndex = TestStartAsrt.iMsgInd;

                    // The end is the first Stopped, Abandoned or Started assertion after this
                    // one.
                    AssersionMsg TestStopAsrt = QiPktData.FWassersionMsgs.Find(x => (x.testStatus == TestStatus.Stopped || x.testStatus == TestStatus.Abandoned || x.testStatus == TestStatus.Test_Started) && x.iMsgInd > LastIndex);
                    // An Abandoned end is still validated up to that point, but it then returns
                    // false, so later conditions are skipped.
                    if (TestStopAsrt != null)
                    {
                        LastIndex = TestStopAsrt.iMsgInd;
                        StopIndex = LastIndex;
                        EnterToValidation(ConditionRes, QiPktData, TestStopAsrt);
                        //TestStop has reasoncode.
                        if (TestStopAsrt.testStatus == TestStatus.Abandoned)
                        {
                            _TestHaltAssertion = TestStopAsrt;
                            bRetval = false;
                        }
                    }
                    else
                    {
                        //Not TestStopped Assertion Message is found, so using Last-Index to identify the end of test
                        LastIndex = QiPktData.allmgs.Last().iMsgInd;
                        StopIndex = LastIndex;
                        // Passes a null closing assertion, which EnterToValidation stores in
                        // tcParams.TestStartAssertion.
                        EnterToValidation(ConditionRes, QiPktData, TestStopAsrt);
                        bRetval = false;
                    }
                }
                else
                {
                    ConditionRes.UpdateTestResult(TestResult.INCOMPLETE);
                    ConditionRes.UpdateTestDesc("Start Assertion was not found");
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " => Start Assertion is not found at " + ConditionRes.TestName);  
                }
                // Incremented on every path, including a missing start, so subTestId stays equal
                // to the loop's condition number plus one.
                subTestId++;
                // Only the per-condition checks are rolled up here. itest5 compares across
                // conditions and is rolled into the parent in ValidateSubTest.
                var res = new List<QITestResult>{itest1, itest2, itest3, itest4};
                if(is25Wcheck) {
                    res.Add(itest6);
                }
                ObjComm.obj_MPPhelper.UpdateMainTestRes(ConditionRes, res);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + e);
            }
            return bRetval;
        }

        /// <summary>
        /// Validation steps are follows
        /// EPRx- FOD power, LPA- PLA packets
        /// A)  Epp or EpMod is recommended to detect the Assertion with 128KHz Freq Range 20±10 KHz{106 ~ 148}
        /// B)  EPRx-EpLoss
        /// C)  EPRx-EpLoss
        /// D)  EPRx-EpLoss
        /// However , as these tests are not under scope to prove , added only one Assertion which had a check intially for 128kHz & 360kHz.
        /// </summary>
        /// <param name="ConditionRes"></param>
        /// <param name="QiPktData"></param>
        /// <param name="TestStopAsrt"></param>
        private void EnterToValidation(QITestResult ConditionRes, QIvalidationhelper QiPktData, AssersionMsg TestStopAsrt)
        {
            try
            {
                // Both ping assertions must pass before anything else in the window is checked.
                // The call may narrow StartIndex and StopIndex.
                bool isAssertionValid = CheckPingDetectedAssr(QiPktData, itest1, ref StartIndex, ref StopIndex);
                if (isAssertionValid)
                {
                    QiPktData.tcParams._128kHzAssertion = _128kHzAssertion;
                    QiPktData.tcParams._360kHzAssertion = _360kHzAssertion;
                    // The ping assertions and the end index are passed to the shared helper
                    // through tcParams before ValComCheckForRepeatTC reads them.
                    QiPktData.tcParams.TestStopInd = LastIndex;
                    ObjComm.obj_MPPhelper.ValComCheckForRepeatTC(QiPktData, ConditionRes, testCase, isSSchkreq);

                    // Both window bounds are exclusive, so the start and end assertion messages
                    // themselves are not included.
                    var qiPkts360 = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > StartIndex && x.iMsgInd < StopIndex); //xce
                    //Step 36 : Verify the Cloak Interrupt exited after the LPA Exit
                    qiPkts360 = ObjComm.obj_MPPhelper.UpdateCloakInterruptPackets(QiPktData, qiPkts360, StartIndex, StopIndex, ref cloakInterruptExitIndex);
                   
                    // With an empty window, no later step runs and itest2 to itest4 keep their
                    // fresh state.
                    if (qiPkts360 != null && qiPkts360.Count > 0)
                    {
                        // Maps the condition result to the first packet and to the time span
                        // covered by the window.
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ConditionRes, qiPkts360.First().GlobalPktIndex, qiPkts360.First().dStartTime,
                            qiPkts360.Last().dStartTime, $"Packets range from {StaticHelpers.FormatTime(qiPkts360.First().dStartTime)} to {StaticHelpers.FormatTime(qiPkts360.Last().dStartTime)}");

                        ValidationSteps(QiPktData, qiPkts360);
                    }
                    // Records the assertion that closed this window. It is null when the window
                    // ran to the end of the log.
                    QiPktData.tcParams.TestStartAssertion = TestStopAsrt;
                }
            }
            catch (Exception e) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release, StaticHelpers.GetCurrentClassMethodName(e)); }
        } //EnterIntoValidation close 

        /// <summary>
        /// Must run before any step of a condition, because every check writes into these objects.
        /// </summary>
        void ResetItest()
        {
            try
            {
                // The condition number in the title comes from subTestId, which ValidateInPow1TC
                // has not yet incremented.
                itest1 = new QITestResult($"Verify PLAP Packet PTx and PRx at P{subTestId.ToString()}", 1);
                itest2 = new QITestResult($"Verify Control Stablizes", 2);
                itest3 = new QITestResult($"Verify PLA packets", 3);
                itest4 = new QITestResult($"Validate PLAP PRx with Eco-System Parameter", 4);
                itest5 = new QITestResult("Validate Ploss_ave,RX_P2 > Ploss_ave,RX_P1, Ploss_ave,RX_P1 > Ploss_ave,RX_P3", 5);
                itest6 = new QITestResult("Validate gcoil,t", 6);
                cloakInterruptExitIndex = -1;
            }
            catch (Exception e) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + e); }
        }

        /// <summary>
        /// Step-3. The Prx shall send a PLAP packet with gcoil,r fields set to the expected value for the current load condition and compliance footprint device.
        /// Step-4. After receiving the last SSH packet (step 3), Prx shall measure the average values of the same PRx(PPR) and transmitted(PPT) wireless power using the regulated sense data packets.
        /// PRX-FOD-MPLA_Param_Check
        /// Step-5. The Prx shall measure the average value, PRECT(AVE), of the packets received from Ptx.
        /// PRX-FOD-MPLA_Param_Check
        /// </summary>
        private void ValidationSteps(QIvalidationhelper QiPktData, List<QIMsg> qiPkts360)
        {
            try
            {
                //Step 2a. The Prx shall send a SSH packet with Requested Vrect equal to Vrect,max.               
                //Step 2b.The Prx shall wait for configuration to end. 

                bool reStep2 = GetPLAPPackets_Step_3_4_5(QiPktData);
                //Step-3. Ptx supports in-band communications at its default operation freq. No additional configuration bits are sent by Prx prior to startup.
                //Step-5. The Prx shall measure the average value, PRECT(AVE), of the packets received from Ptx.
                if (reStep2)
                {
                    // A cloak-interrupt exit found in EnterToValidation replaces the PLAP-based
                    // start, so stabilization is searched only after that exit.
                    StartIndex = cloakInterruptExitIndex == -1 ? StartIndex : cloakInterruptExitIndex;
                    //Step-4. The TX and RX will exit configuration phase and transition to power transfer phase. The Ptx begins transfer of wireless power and the Prx applies a short FOD, power or other load step change.
                    powerStalisedIndex = ObjComm.obj_MPPhelper.VerifyControlStatbilizes(StartIndex, QiPktData.allmgs, itest2, out _, StopIndex);
                    // Both a PASS and a non-negative index are needed before the stabilized index
                    // is used as the start of the PLA search.
                    if (itest2.TestResult == TestResult.PASS && powerStalisedIndex >= 0) //is -1; Because of Cloak Exit or if we/PRU dont have CTLStability messages returns 
                    {
                        StartIndex = powerStalisedIndex;
                        //Step-6. No need of covering.
                        
                        //Step-7. Check PLA packets
                        reStep2 = ObjComm.obj_MPPhelper.VerifyPktCntWithMsgType(itest3, qiPkts360, out PlaMsgList, StartIndex, StopIndex, MsgType.ReceivedPowerControlLoopReplyFromPowerReceiver, RecordLength);

                        //Step-8. Update PRECT(AVE) and PPR_AVE values.
                        if (reStep2)
                        {
                            // The averages go into plossDataModel. UpdatePloassAverage below
                            // depends on them.
                            UpdatePrect_RP_Average_Step_8();
                            //Step-9. Validate with eco-system parametere(current value)
                            ValidatePLAPPRx();

                            if(is25Wcheck)
								ValidateGcoil();

                            //To Calculate Power Loss and Validate
                            UpdatePloassAverage();
                            // The comparison runs only while validating the third condition. By
                            // then Ploss_N holds whatever P1 and P2 added.
                            if (subTestId == 3)
                            {
                                // The count reaches 3 only if all three conditions got through
                                // step 8. Keys are limited to 1 to 3, so all three positions are
                                // then present.
                                if (Ploss_N.Count == 3)
                                {
                                    UpdatePassACCTS();
                                    //measurement
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.Power_Loss_RX_P1, qiPkts360.FirstOrDefault().dStartTime, PLoss_ave_RX_P1, Measurement_Unit.Watt));
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.Power_Loss_RX_P2, qiPkts360.FirstOrDefault().dStartTime, PLoss_ave_RX_P2, Measurement_Unit.Watt));
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.Power_Loss_RX_P3, qiPkts360.FirstOrDefault().dStartTime, PLoss_ave_RX_P3, Measurement_Unit.Watt));
                                }
                                else
                                {
                                    itest5.UpdateTestResult(TestResult.INCOMPLETE);
                                    itest5.UpdateTestDesc("[INC] Ploss couldn't capture for all 3 Positions");
                                }
                            }
                        }
                    } else {
                        // Without stabilization, the PLA and eco-system checks cannot run. Both
                        // are marked INCOMPLETE, while itest6 is left untouched.
                        itest3.UpdateTestResult(TestResult.INCOMPLETE);
                        itest4.UpdateTestResult(TestResult.INCOMPLETE);
                    }
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + e);
            }
        }

        void UpdatePassACCTS()
        {
            try
            {
                // The comparison needs the rounded copies, so they are refreshed first.
                UpdatePlossValues();
                bool step5 = false, step6 = false;
                // Both comparisons are strict. For example, P1 = 0.5, P2 = 0.8 and P3 = 0.3 pass,
                // while P1 = P2 = 0.5 fails.
                if (PLoss_ave_RX_P2 > PLoss_ave_RX_P1)
                    step5 = true;
                if (PLoss_ave_RX_P1 > PLoss_ave_RX_P3)
                    step6 = true;
                string desc = $"PLoss_ave_RX_P1: {PLoss_ave_RX_P1}, PLoss_ave_RX_P2: {PLoss_ave_RX_P2}, PLoss_ave_RX_P3: {PLoss_ave_RX_P3} \n";
                if (step5 && step6)
                    itest5.UpdateTestResult(TestResult.PASS);
                else
                    itest5.UpdateTestResult(TestResult.FAIL);
				
                // The description lists the three losses, then the outcome of each comparison on
                // its own line.
                desc += $"PLoss_ave_RX_P2 > PLoss_ave_RX_P1"; if (!step5) desc += $" => Failed \n"; else desc += $" => Passed \n";
                desc += $"PLoss_ave_RX_P1 > PLoss_ave_RX_P3"; if (!step6) desc += $" => Failed \n"; else desc += $" => Passed \n";
                itest5.UpdateTestDesc(desc);
            }
            catch (Exception e) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + e); }
        }

        void UpdatePlossValues()
        {
            try
            {
                int length = 3;
                // Walks keys 1 to 3. A missing key or null entry leaves the previous field value
                // in place.
                for (int i = 1; i <= length; i++)
                {
                    if (Ploss_N.TryGetValue(i, out var value) && value != null)
                    {
                        switch (i)
                        {
                            case 1:
                                // Rounded to three decimals, so 0.12345 becomes 0.123.
                                PLoss_ave_RX_P1 = Math.Round(value.PLoss_ave_RX_Pn, 3);
                                break;
                            case 2:
                                PLoss_ave_RX_P2 = Math.Round(value.PLoss_ave_RX_Pn, 3);
                                break;
                            case 3:
                                PLoss_ave_RX_P3 = Math.Round(value.PLoss_ave_RX_Pn, 3);
                                break;
                        }
                    }
            }
            }
            catch (Exception e) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + e); }
        }

        void UpdatePloassAverage()
        {
            try
            {
                // Only subTestId 1 to 3 stores a loss. Any other value adds nothing.
                switch (subTestId)
                {
                    case 1:
                    case 2:
                    case 3:
                        {
                            // Loss is the average received power minus the average rectified
                            // power. For example, 5.2 W minus 4.9 W gives about 0.3 W.
                            plossDataModel.PLoss_ave_RX_Pn = plossDataModel.PPR_AVE - plossDataModel.PRECT_AVE;
                            // Add throws if the key already exists. The catch below logs that, and
                            // the existing entry is kept.
                            Ploss_N.Add(subTestId, plossDataModel);
                            break;
                        }
                       
                }
            }
            catch (Exception e) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + e); }
        }

        /// <summary>
        /// 9.	Eco-System parameter
        /// the Prx validates that GAMMA_RX_AVE is between -16.384 and 16.3835%
        ///  the Prx validates that KAPPA_RX_AVE is between -16.384 and 16.3835%
        ///  the Prx validates that THETA_RX_AVE is between -3.2768 and 3.2767%
        /// </summary>
        private void ValidatePLAPPRx()
        {
            try
            {
                string desc = string.Empty;
                bool gamma, Kappa, theta;
                // Each call appends one line to desc and sets its own flag. itest4 passes only if
                // all three values are in range.
                desc += VerifyValueInRange(-16.384, 16.3835, MsgDecodedEnum.Gamma_RX_AVE, out gamma);
                desc += VerifyValueInRange(-16.384, 16.3835, MsgDecodedEnum.Kappa_RX_AVE, out Kappa);
                desc += VerifyValueInRange(-3.2768, 3.2767, MsgDecodedEnum.Theta_RX_AVE, out theta);

                if (gamma && Kappa && theta)
                    itest4.UpdateTestResult(TestResult.PASS);
                else itest4.UpdateTestResult(TestResult.FAIL);
                itest4.UpdateTestDesc(desc);
                // Links the result to the PRx PLAP packet that holds the three values.
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest4, this.PLAPPRx, "");
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + e);
            }
        }


        string VerifyValueInRange(double minRange, double maxRange, MsgDecodedEnum msgDecoded, out bool retval)
        {
            string desc = "";
            // retval stays false, and desc stays empty, when PLAPPRx is null and the lookup
            // throws.
            retval = false;
            try
            {
                var element = ObjComm.obj_MPPhelper.GetQIdecodedElement(this.PLAPPRx.iMsgElements, msgDecoded);
                if (element != null)
                {
                    // Treated as a signed 16-bit raw value before the helper converts it to the
                    // parameter's scale.
                    short rawVal = (short)element.ParamValue;
                    double value = ObjComm.obj_MPPhelper.EcoSystemParameterAlphaFMDC_GcoilRxTx(rawVal, msgDecoded);
                    desc = $"Recorded Value for {EnumHelper.GetEnumDescription(msgDecoded)} is {value}, Expected Range[{minRange} ~ {maxRange}] \n";
                    // Both bounds are exclusive, so a value exactly at minRange or maxRange fails.
                    if (value > minRange && value < maxRange)
                        retval = true;
                }
                else
                    desc = EnumHelper.GetEnumDescription(msgDecoded) + " field was not found on PLAP \n";
            }
            catch (Exception e) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + e); }
            return desc;
        }

        /// <summary>
        /// 8.	Evaluate PPR_AVE and PRECT_AVE values
        /// </summary>
        private void UpdatePrect_RP_Average_Step_8()
        {
            try
            {
                List<double> PANDColl = new List<double>();
                List<double> PRECT_Coll = new List<double>();

                // Reads exactly the first RecordLength packets. A shorter list throws, the catch
                // logs it, and both averages stay at their default of 0.
                for (int i = 0; i < RecordLength; ++i)
                {
                    // From each PLA packet, takes the received-power field and the uncalibrated
                    // rectified-power field.
                    PANDColl.Add((PlaMsgList[i].iMsgElements.GetMsgElement(MsgDecodedEnum.PowerPacketReceivedFromTransmitter)).DecodedVal);
                    PRECT_Coll.Add(PlaMsgList[i].iMsgElements.GetMsgElement(MsgDecodedEnum.UncalibratedRectifiedPower_PLA_ACC).DecodedVal);
                }

                plossDataModel.PPR_AVE = PANDColl.Average();
                plossDataModel.PRECT_AVE = PRECT_Coll.Average();

                // Writing the averages into itest3's description makes them visible in the report.
                itest3.UpdateTestDesc($"PPR_AVE: {plossDataModel.PPR_AVE}, PRECT_AVE: {plossDataModel.PRECT_AVE}");
            }
            catch (Exception e) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + e); }
        }

        /// <summary>
        /// Step-3 & 4. The Prx shall send a PLAP packet with gcoil,r fields set to the expected value for the current load condition.
        /// PRX-FOD-MPLA_Param_Check
        /// </summary>
        private bool GetPLAPPackets_Step_3_4_5(QIvalidationhelper qiPktData)
        {
            bool retval = false;
            try
            {
                bool result;
                // Looks in the window for the PTx-side PLAP packet whose load condition is the 10
                // W compliant load. The local variable hides the field of the same name.
                QIMsg PLAPPTx = ObjComm.obj_MPPhelper.ValidatePacket(qiPktData.allmgs, MsgType.ReceivedPowerControlLoopAlignmentForNonDUT, MsgDecodedEnum.LoadCondition, (int)PA.CompliantLoad10W, itest1, StartIndex, StopIndex, out result);
                if (PLAPPTx != null && result)
                {
                    // The field receives the message returned by GetQImessageResponse for that
                    // packet. Only this result is used from here on.
                    this.PLAPPTx = ObjComm.obj_MPPhelper.GetQImessageResponse(qiPktData.qIMsgs, PLAPPTx, MsgDecodedEnum.g_coil_R, MsgDecodedEnum.SenseConnectionDataPing);
                    if (this.PLAPPTx != null)
                    {
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, this.PLAPPTx, $"{this.PLAPPTx.msgType} PTx packet found at {StaticHelpers.FormatTime(this.PLAPPTx.dStartTime)} \n" +
                                                                                               $"gcoil,r: {this.PLAPPTx.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.g_coil_R).DecodedVal}");
                        // Clears the description set by the mapping call above.
                        itest1.UpdateTestDesc("");
                        //reset to avoid passed PLAP packet before EXS for PLAP validation
                        this.PLAPPRx = ObjComm.obj_MPPhelper.ValidatePacket(qiPktData.allmgs, MsgType.ReceivedPowerControlLoopAlignmentFromPowerReceiver, MsgDecodedEnum.SenseConnectionDataPing, 0, itest1, StartIndex, StopIndex, out result, "PRx");
                        // Moved past the PTx packet even if the PRx packet is not found.
                        StartIndex = this.PLAPPTx.iMsgInd;
                        if (this.PLAPPRx != null && result)
                        {
                            // Later checks start after whichever PLAP packet came last. For
                            // example, PTx at 520 and PRx at 535 give a StartIndex of 535.
                            StartIndex = this.PLAPPRx.iMsgInd > this.PLAPPTx.iMsgInd ? this.PLAPPRx.iMsgInd : this.PLAPPTx.iMsgInd;
                            // True only when both the PTx and the PRx PLAP packets were found.
                            retval = true;
                        }
                    }
                }
            }
            catch (Exception e) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + e); }
            return retval;
        }

        /// <summary>
        /// get 128kHz assertion message
        /// if assertion is not present , goto FT and get ping detection at 360 kHz
        /// </summary>
        /// <param name="QiPktData"></param>
        /// <param name="itest1"></param>
        /// <param name="StInd"></param>
        /// <param name="SpInd"></param>
        /// <returns></returns>
        private bool CheckPingDetectedAssr(QIvalidationhelper QiPktData, QITestResult itest1, ref int StInd, ref int SpInd)
        {
            bool bretval = false;
            try
            {
                (_128kHzAssertion, _360kHzAssertion) = ObjComm.obj_MPPhelper.UpdatePingDetectedAssr(QiPktData, StInd, ref SpInd);
                // The 360 kHz assertion is checked only after the 128 kHz assertion passes. Each
                // check may move StInd forward.
                bretval = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref StInd, "128kHz", true);
                if (bretval)
                {
                    bretval = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref StInd, "360kHz", true);
                }
            }

            catch (Exception e) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + e); }

            return bretval;
        }

        private void ValidateGcoil()
        {
            // A missing element leaves itest6 with only this description and no PASS or FAIL.
            itest6.UpdateTestDesc("Expected value: 1");
            // Reads the Theta_RX_AVE element of PLAPPRx. A null PLAPPRx throws here, and the catch
            // in ValidationSteps handles it.
            var ele = ObjComm.obj_MPPhelper.GetQIdecodedElement(PLAPPRx.iMsgElements, MsgDecodedEnum.Theta_RX_AVE);
            if (ele != null) {
                // The decoded value is scaled by 0.0001 and passes only when it equals 1 exactly.
                var value = ele.DecodedVal*0.0001;
            if (value == 1) {
                itest6.UpdateTestResult(TestResult.PASS);
            } else {
                itest6.UpdateTestResult(TestResult.FAIL);
            }
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest6, this.PLAPPRx, $"Recorded value for gcoil,t is {value}");
            }
        }
        #endregion
    }

    /// <summary>
    /// Averages and loss for one condition. An instance is created per condition and stored in
    /// Ploss_N under that condition's number.
    /// </summary>
    public class PlossDataModel
    {
        public double PPR_AVE { get; set; }
        public double PRECT_AVE { get; set; }
        public double PLoss_ave_RX_Pn { get; set; }
    }
}
