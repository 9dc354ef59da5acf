/*
 * Checks the magnitude of the PTx extended control error against a limit under an applied load,
 * once in the traffic before the last coil removal and once in the traffic after it.
 * ExecuteTestcase starts the 25W sequence with the subtest ID taken from the test case enum. It
 * sets a load of 25, 50 or 100 chosen by GetLoadPercnt, waits through WaitforvalidMsgs_MPLA_2_GL
 * and stores one validation helper. ValidateSubTest splits the capture at the last REMOVECOIL
 * assertion and runs validate_TR_1 on each half, which returns the XCE packet with the largest
 * |XCEV| in a five-packet window. validateXCELimit then compares that magnitude with the limit and
 * sets PASS or FAIL.
 */
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Compliance_With_Gain_Linearization_25W;
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using QIMsg = AppFrameWork.QIMsg;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Compliance_With_Gain_Linearization_25W
{
    /// <summary>
    /// Execute all files for MPP_PTX_POWER_TRANSFER_CONTROL_CONVERGENCE and control error (comm interface) file name: MPP_PTX_POWER_TRANSFER_CONTROL_CONVERGENCE.cs
    /// </summary>
    public class MPP_PTX_POWER_TRANSFER_CONTROL_CONVERGENCE : TCExecutionAbstract
    {
        /// <summary>
        /// Receives the out flag from WaitforvalidMsgs_MPLA_2_GL on each run.
        /// </summary>
        bool isShutDownObserved = false;
        public override void PreExecutionCheck()
        {
            return;
        }
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool _isAbort = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {

                #region "Prepare"
                var coilID = CoilType.MPP_TX;
                // Passes the same subtest ID that GetLoadPercnt and GetTestCondition use, so the
                // load and the condition label stay aligned.
                ObjComm.startTestCase_MPP_25W(1, coilID, MPP_TestCase_Phase_25W.Phase_COUNTER, true, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                int loadInWatts;
                // Subtests 0, 1 and 2 give 25, 50 and 100; any other ID leaves 0, and that 0 is
                // still sent to the tester below.
                GetLoadPercnt(out loadInWatts);


                #endregion

                #region "Execute" 
                // The load is set before the wait below begins.
                ObjComm.objTester.ObjTesterAPI.configureMPP_LoadForPTXPotentialPower(loadInWatts);
                //coallation
                ObjComm.WaitforvalidMsgs_MPLA_2_GL(10, coilID, out isShutDownObserved, msgTimeOut: 600, ObjComm.iFWmsupdateCount);
              
                    #endregion
                // One helper is added per run, and ValidateTest reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilID));

            }
            ObjComm.Stop_Service(testCase.TestId);

            return _isAbort;
        }





        /// <summary>
        /// Maps the subtest ID the same way GetTestCondition does: 0 gives 25, 1 gives 50 and 2
        /// gives 100.
        /// </summary>
        private void GetLoadPercnt(out int loadPercent)
        {
            loadPercent = 0;
            int subTestID = EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum);            
            switch (subTestID)
            {
                case 0:
                    loadPercent = 25;
                    break;
                case 1:
                    loadPercent = 50;
                    break;
                case 2:
                    loadPercent = 100;
                    break;
            }
        }

        public override bool ValidateTest()
        {

            bool _isAbort = false;

            #region "Validate"
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Tool_Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            #endregion

            return _isAbort;
        }

        /// <summary>
        /// Runs two checks. The first covers traffic before the last coil removal, the second
        /// traffic after it. Each check compares the largest |XCEV| of five XCE packets against a
        /// limit.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {

            // The condition letter (A, B, C or Unknown) appears in the names of both sub-results.
            string measureCondition = GetTestCondition(EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
            QITestResult TestOBJ = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :Verify |XCEV|stable_" + measureCondition + " ≤ |XCEV|stable", 1);
            QITestResult TestOBJ1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :Verify |XCEV|stable_" + measureCondition + "_gl ≤ |XCEV|stable", 1);           

            try
            {
                List<QIPhaseControl> PhasesPriorTorLast = new List<QIPhaseControl>();
                List<AssersionMsg> AssersionPriorTorLast = new List<AssersionMsg>();

                List<QIPhaseControl> PhasesAfterLast = new List<QIPhaseControl>();
                List<AssersionMsg> AssersionAfterLast = new List<AssersionMsg>();

                // Both limits are 1, so either check passes only when the chosen XCEV truncates to
                // -1, 0 or 1.
                double XCEVstable_Local = 1;
                double XCEVstable_Global = 1;

                // FindLast picks the latest REMOVECOIL assertion, so any earlier removals stay in
                // the first half of the split.
                AssersionMsg LastremoveCoil = QiPktData.FWassersionMsgs.FindLast(x => x.testAction == TestAction.REMOVECOIL);

                // Without a removal there is nothing to split, so both sub-results become
                // Tool_Error and no packet search runs.
                if (LastremoveCoil == null)
                {                    
                    TestOBJ.UpdateTestDesc("2nd sequence did not remove coil from base station", -1);
                    TestOBJ.UpdateTestResult(TestResult.Tool_Error);
                    TestOBJ1.UpdateTestDesc("2nd sequence did not remove coil from base station", -1);
                    TestOBJ1.UpdateTestResult(TestResult.Tool_Error);
                }
                else
                {
                    // The split uses strict time comparisons, so an assertion that starts exactly
                    // at the removal time lands in neither half.
                    FilterAssersionAsPerData(QiPktData, out PhasesPriorTorLast, out AssersionPriorTorLast, out PhasesAfterLast, out AssersionAfterLast, LastremoveCoil);
  
                    //Case A :  |XCEV|stable_measured ≤ |XCEV|stable.  
                
                    QIMsg XCEVstable = validate_TR_1(PhasesPriorTorLast, AssersionPriorTorLast, TestOBJ, out double TestStartPacket, out double TestEndPacket);

                    //Case B : |XCEV|stable_measured ≤ |XCEV|stable. 
                  
                    QIMsg XCEVstable1 = validate_TR_1(PhasesAfterLast, AssersionAfterLast, TestOBJ1, out double TestStartPacket1, out double TestEndPacket1);

                    // When validate_TR_1 returns null, it has already set the sub-result, so the
                    // limit check is skipped.
                    if (XCEVstable != null)
                        validateXCELimit(XCEVstable, measureCondition, TestOBJ, XCEVstable_Local, TestStartPacket, TestEndPacket);
                    if(XCEVstable1 != null)
                        validateXCELimit(XCEVstable1, measureCondition, TestOBJ1, XCEVstable_Global, TestStartPacket1, TestEndPacket1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLog, MethodBase.GetCurrentMethod().Name + " : " + ex.Message);               
            }
            finally
            {
                // Both sub-results are added even after an exception, possibly with no result set.
                testobj.AddTest(new List<QITestResult>() { TestOBJ, TestOBJ1 });
            }          

            return false;
        }

        /// <summary>
        /// Passes when the magnitude of the XCEV value is at or below the limit. The last parameter receives the
        /// local or the global limit, depending on the caller.
        /// </summary>
        private void validateXCELimit(QIMsg XCEVstable, string condition, QITestResult itest, double XCEVstable_Global, double StartTime, double EndTime)
        {
            // The decoded value is cast to int, which truncates toward zero: 1.7 becomes 1 and
            // passes a limit of 1, while -2.3 becomes -2 and fails.
            int XCEVnotStable = (int)XCEVstable?.iMsgElements.GetMsgElement(MsgDecodedEnum.XCEV).DecodedVal;

            // This flag holds the pass condition, the magnitude being at or below the limit.
            bool isDetachRequired = Math.Abs(XCEVnotStable) <= XCEVstable_Global;

            if(isDetachRequired)
            {
                itest.UpdateTestResult(TestResult.PASS);
                itest.UpdateTestDesc($"PTx satisfied |XCEV|stable {condition} : {XCEVnotStable} " +
                    $"≤ |XCEV|stable : {XCEVstable_Global}");
            }
            else
            {
                itest.UpdateTestResult(TestResult.FAIL);
                itest.UpdateTestDesc($"PTx does not satisfied |XCEV|stable {condition} : {XCEVnotStable} " +
                    $"> |XCEV|stable : {XCEVstable_Global}");
            }
            // Maps the result to the chosen packet's global index and to the time span of the
            // five-packet window.
            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, XCEVstable.GlobalPktIndex, StartTime, EndTime);
            return;
        }

        private static void FilterAssersionAsPerData(QIvalidationhelper QiPktData, out List<QIPhaseControl> phases_1, out List<AssersionMsg> assersions_1, out List<QIPhaseControl> phases_2, out List<AssersionMsg> assersions_2, AssersionMsg LastremoveCoil)
        {
            // A phase qualifies if any one of its messages starts before the removal, so a phase
            // with messages on both sides appears in both phase lists.
            phases_1 = QiPktData.QIPhaseControl.FindAll(x => x.qIMsgs.Any(y => y.dStartTime < LastremoveCoil.dStartTime));
            assersions_1 = QiPktData.FWassersionMsgs.FindAll(x => x.dStartTime < LastremoveCoil.dStartTime);

            phases_2 = QiPktData.QIPhaseControl.FindAll(x => x.qIMsgs.Any(y => y.dStartTime > LastremoveCoil.dStartTime));
            assersions_2 = QiPktData.FWassersionMsgs.FindAll(x => x.dStartTime > LastremoveCoil.dStartTime);
        }
        /// <summary>
        /// Returns the XCE packet with the largest |XCEV| among the last five before the ideal point,
        /// or null. Both times stay -1 unless five packets were found.
        /// </summary>
        QIMsg validate_TR_1(List<QIPhaseControl> phases, List<AssersionMsg> assersions, QITestResult itest, out double startPacket, out double EndPacket)
        {
            // -1 means no five-packet window was found; callers pass these times on only when a
            // packet is returned.
            startPacket = -1;
            EndPacket = -1;
            QIMsg XCEVstable = null;
            QIPhaseControl PowerMaintainingPhase = null;

            QIMsg lastxcePckt = null;
            QIMsg ModeCAP_Response = null;
            AssersionMsg xceIdeal = null;
            //Get Power stransfer phase
            QIPhaseControl phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(phases, Phase_Type.Power_transfer_Phase);
            if (phase != null)
            {
                //Get phase where TPR sends GET_MODEXCAP 
                PowerMaintainingPhase = phases.FindLast(x => x.PhaseType == Phase_Type.NegotiatePowerPhase);
                if (PowerMaintainingPhase != null)
                {
                    // The latest ECAP Get_Request in that phase is taken, and the 10 is passed
                    // through to the helper.
                    lastxcePckt = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(PowerMaintainingPhase.qIMsgs, MsgType.Get_Request, MsgDecodedEnum.ECAP, 10);                    
                    if (lastxcePckt !=null)
                    {
                        ModeCAP_Response = ObjComm.obj_MPPhelper.GetQImessageResponse(PowerMaintainingPhase.qIMsgs, lastxcePckt, MsgDecodedEnum.CAP);
                        if (ModeCAP_Response != null)
                            xceIdeal = assersions.FindLast(x => x.iMsgInd > ModeCAP_Response.iMsgInd && x.msgType == MsgType.Extended_Control_Error);
                    }
                }
            }

            // A null lastxcePckt also covers a missing power transfer or negotiation phase, which
            // reports the same text.
            if (lastxcePckt == null)
            {
                itest.UpdateTestDesc("TPR failed to send GET-MODEXCAP Packet");
                itest.UpdateTestResult(TestResult.Tool_Error);
            }
            else if(ModeCAP_Response == null)
            {
                itest.UpdateTestDesc("TPR did not received MODEXCAP Packet");
                itest.UpdateTestResult(TestResult.FAIL);
            }
            else if (xceIdeal == null)
            {
                itest.UpdateTestDesc("PTx does not reach the negotiated power.");
                itest.UpdateTestResult(TestResult.FAIL);
            }
            else
            {

                // Packets must come from the power transfer phase, follow the capability response
                // by message index and start before xceIdeal by time, so the xceIdeal point itself
                // is excluded.
                List<QIMsg> XCE_Packets = phase.qIMsgs.FindAll(x => x.iMsgInd>ModeCAP_Response.iMsgInd && x.msgType == MsgType.Extended_Control_Error && x.dStartTime < xceIdeal.dStartTime);
                List<QIMsg> atLeastFiveXCE = new List<QIMsg>();
                if (XCE_Packets.Count >= 5)
                {
                    // Skip(Count - 5) keeps the last five packets: with 8 packets it skips 3 and
                    // keeps positions 3 to 7.
                    atLeastFiveXCE = XCE_Packets.Skip(XCE_Packets.Count - 5).Take(5).ToList();
                    XCEVstable = atLeastFiveXCE.FirstOrDefault();
                    // Only a strictly larger magnitude replaces the current pick, so ties keep the
                    // earlier packet; for XCEV values 0, -2, 1, 2, -1 the packet with -2 is
                    // returned.
                    for (int j = 0; j < atLeastFiveXCE.Count; j++)
                    {
                        var xceV = (int)atLeastFiveXCE[j].iMsgElements.GetMsgElement(MsgDecodedEnum.XCEV).DecodedVal;
                        if (Math.Abs(xceV) > Math.Abs((int)XCEVstable.iMsgElements.GetMsgElement(MsgDecodedEnum.XCEV).DecodedVal))
                            XCEVstable = atLeastFiveXCE[j];
                    }
                    // The window runs from the start time of the first of the five packets to that
                    // of the last.
                    startPacket = atLeastFiveXCE.FirstOrDefault().dStartTime;
                    EndPacket = atLeastFiveXCE.LastOrDefault().dStartTime;
                }
                else
                {
                    // With fewer than five packets the method returns null, and the caller skips
                    // the limit check.
                    itest.UpdateTestDesc("Insufficient XCE to record 5x consecutive XCEV");
                    itest.UpdateTestResult(TestResult.Tool_Error);
                }

            }

            return XCEVstable;
        }

        /// <summary>
        /// Shares the 0/1/2 mapping with GetLoadPercnt, and any other ID yields "Unknown".
        /// </summary>
        public string GetTestCondition(int subTestID)
        {
            switch (subTestID)
            {
                case 0:
                    return "A";                   
                case 1:
                    return "B";                  
                case 2:
                    return "C";
                default:
                    return "Unknown";
            }
        }
    }
}
