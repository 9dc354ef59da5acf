/*
 * Checks a captured MPP trace for the extended FOD power-loss calibration sequence and reports up
 * to five sub-steps into _testobj. ValidateSubTest first calls Validate_CAL_ENTER_RSP. That call
 * picks Vrect and PRECT limits from the test-case name and stores them in the shared limits field.
 * It then finds a level-3 CAL_Capture and the CAL_ENTER that follows it. When a response to that
 * CAL_ENTER exists, Validate_CAL_OP_RSP looks after it for a level-4 capture and the first
 * answered CAL_OP commit, ValidatePRECT1 checks PLA_2 PRECT after stabilisation, and the maximum
 * calibration-point count is checked. ValidatetCAL_OP_PROC optionally times every
 * commit-to-response gap, and results are gathered in finally.
 */
using AppFrameWork;
using TelroTraTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods.In_power_transfer_test
{
    /// <summary>
    /// Gives details to calibrate the feedback reading taken from the signal strength. Available only when PTx is in power transfer phase.
    /// </summary>
    public class MPP_PTX_FOD_DPLOSS_EXTENDED_CALIBRATION_Helper
    {
        /// <summary>
        /// Compared by ordinal against decoded CAL_OP_RSP status fields: ACCEPTED is 0 and
        /// ERR_MODE_VALIDATION_FAIL is 2.
        /// </summary>
        enum Status
        { 
            ACCEPTED,ERR_CAL_NOT_ACTIVE,ERR_MODE_VALIDATION_FAIL,ERR_BUSY,PENDING,RESERVED
        }
        /// <summary>
        /// Inclusive (low, high) Vrect windows pick which CAL_Capture packets count as the third
        /// and fourth calibration points; PrectVal is the threshold PLA_2 PRECT must exceed.
        /// </summary>
        private class Limits
        {
            public (double, double) Level3VrectLimits { get; set; }
            public (double, double) Level4VrectLimits { get; set; }
            public double PrectVal { get; set; }
            /// <summary>
            /// IsTC1 selects the first set of windows and every other test case gets the second;
            /// PrectVal is 24.5 W in both.
            /// </summary>
            public Limits(bool IsTC1)
            {
                if (IsTC1)
                {
                    Level3VrectLimits = (16, 16.5);
                    Level4VrectLimits = (17.75, 18.25);
                    PrectVal = 24.5;
                }
                else
                {
                    Level3VrectLimits = (15.55, 16.05);
                    Level4VrectLimits = (15.85, 16.35);
                    PrectVal = 24.5;
                }
            }
        }
        /// <summary>
        /// Assigned only by Validate_CAL_ENTER_RSP; Validate_CAL_OP_RSP and ValidatePRECT1 read it,
        /// so they must run after that call on the same instance.
        /// </summary>
        Limits limits=null;
        /// <summary>
        /// These four properties must be set before ValidateSubTest; _testobj receives the finished
        /// sub-step results.
        /// </summary>
        public QI_TesterCommCfg ObjComm { get ; set; }
        public QIvalidationhelper QiPktData { get ; set ; }
        public TestCaseDetails _testCase { get; set; }
        public QITestResult _testobj { get ; set ; }
        /// <summary>
        /// Validates the basic functionality of the FOD Dploss Feedback Mechanism Calibration feature as described in MP-A16, MP-A17 and MP-A18 respectively.
        /// </summary>
        public bool ValidateSubTest(bool is231check=false)
        {
            // Step 5 is always created but is added to the reported list only when is231check is
            // true, because subtests starts with steps 1 to 4.
            QITestResult teststep1 = new QITestResult($"{_testCase.TestDetailsfromSpecVersion._testID} : Verify CAL_ENTER_RSP", 1);
            QITestResult teststep2 = new QITestResult($"{_testCase.TestDetailsfromSpecVersion._testID} : Verify CAL_OP_RSP", 2);
            QITestResult teststep3 = new QITestResult($"{_testCase.TestDetailsfromSpecVersion._testID} : Verify PRECT1", 3);
            QITestResult teststep4 = new QITestResult($"{_testCase.TestDetailsfromSpecVersion._testID} : Verify Maximum number of calibration points supported by the PTxDUT", 4);
            QITestResult teststep5 = new QITestResult($"{_testCase.TestDetailsfromSpecVersion._testID} : Verify t_CAL_OP_PROC", 5);
            var subtests = new List<QITestResult> { teststep1, teststep2, teststep3, teststep4 };
            QIMsg CAL_ENTER_RSP = null;
            try {

            // The CAL_ENTER response gates the rest: when it is null, steps 2 to 4 are skipped and
            // finally reports step 1 alone.
            CAL_ENTER_RSP= Validate_CAL_ENTER_RSP(teststep1, QiPktData);
            if (CAL_ENTER_RSP!=null) {

                // Runs before ValidatePRECT1; neither uses the other's result, but both rely on
                // the limits set by the CAL_ENTER check.
                var CAL_OP_RSP=Validate_CAL_OP_RSP(teststep2, QiPktData, CAL_ENTER_RSP, out QIMsg MaxCalidPoint);
                    ValidatePRECT1( teststep3, QiPktData);
                    // CAL_MAX_CAL_P is read from the CAL_ENTER response; 96 passes step 4, 64
                    // fails, and exactly 80 passes.
                    var MaxCalibrationPoint=CAL_ENTER_RSP.GetMsgElement(MsgDecodedEnum.CAL_MAX_CAL_P).DecodedVal;
                if (MaxCalibrationPoint>= 80)
                {
                    teststep4.UpdateTestResult(TestResult.PASS);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(teststep4, CAL_ENTER_RSP, $" Received maximum number of calibration points supported by the PTxDUT [{MaxCalibrationPoint}] is greater than or equal to 80");
                }
                else
                {
                    teststep4.UpdateTestResult(TestResult.FAIL);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(teststep4, CAL_ENTER_RSP, $" Received maximum number of calibration points supported by the PTxDUT [{MaxCalibrationPoint}] is lesser than 80");
                }
            }          
                // Step 5 timing runs even when no CAL_ENTER response was found, but it is reported
                // only through the non-null branch of finally.
                if (is231check) {
                    ValidatetCAL_OP_PROC(QiPktData, teststep5);
                    subtests.Add(teststep5);
                }
                    }
            catch (Exception ex)
            {
                // Exceptions are only logged; finally still reports whatever steps were set before
                // the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Stack, MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
            finally
            {
                // Without a CAL_ENTER response only step 1 is added directly; otherwise the helper
                // merges every listed step into _testobj.
                if (CAL_ENTER_RSP == null)
                    _testobj.AddTest(teststep1,true);
                else
                {
                    ObjComm.obj_MPPhelper.UpdateMainTestRes(_testobj, subtests);
                }
            }
            // Returns false on every path; the outcome travels in _testobj.
            return false;
        }

        /// <summary>
        /// Validate t_CAL_OP_PROC Response Time Verification for Version 2.3.1 Spec
        /// </summary>
        private void ValidatetCAL_OP_PROC(QIvalidationhelper QiPktData, QITestResult itest5)
        {
            try
            {
                // Collects every CAL_OP whose CAL_OP_ACTION decodes to 1 across the whole trace,
                // not only after CAL_ENTER. The null check skips packets that lack that element.
                var CAL_OP_COMMIT_Packet = QiPktData.qIMsgs.FindAll(x => x.msgType == MsgType.CAL_OP && x.GetMsgElement(MsgDecodedEnum.CAL_OP_ACTION) != null && x.GetMsgElement(MsgDecodedEnum.CAL_OP_ACTION).DecodedVal == 1);
                double dDiffSec = 0;
                if (CAL_OP_COMMIT_Packet.Count > 0)
                {
                    // The header description is set once; each commit then adds its own child
                    // result.
                    itest5.UpdateTestDesc("Expected: t_CAL_OP_PROC < 5000 ms");
                    foreach (var CommitPacket in CAL_OP_COMMIT_Packet)
                    {
                        QITestResult currenttestresult = new QITestResult();
                        // The response is matched through the CAL_RSP element; a matched packet of
                        // another type is reported as Error below.
                        var CAL_OP_COMMIT_RSP = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.qIMsgs, CommitPacket, MsgDecodedEnum.CAL_RSP);
                        if (CAL_OP_COMMIT_RSP != null && CAL_OP_COMMIT_RSP.msgType == MsgType.CAL_Op_Rsp)
                        {
                            var CAL_OP_COMMIT_Status = ObjComm.obj_MPPhelper.GetQIdecodedElement(CAL_OP_COMMIT_RSP.iMsgElements, MsgDecodedEnum.CAL_ACT_RSP).DecodedVal;
                            // Status 0 or 2 matches ACCEPTED or ERR_MODE_VALIDATION_FAIL in
                            // Status; both count as a valid reply whose timing is measured.
                            if (CAL_OP_COMMIT_Status == 0 || CAL_OP_COMMIT_Status == 2)
                                {
                                    // Gap from the end of the commit to the start of its response,
                                    // converted from seconds to ms. A response start of 12.3456 s
                                    // minus a commit stop of 10.1 s gives 2245.6 ms, which passes;
                                    // exactly 5000 ms fails.
                                    dDiffSec = (CAL_OP_COMMIT_RSP.dStartTime - CommitPacket.dStopTime) * 1000;
                                    if (dDiffSec < 5000)
                                        currenttestresult.UpdateTestResult(TestResult.PASS); // Valid response in command frame
                                    else
                                        currenttestresult.UpdateTestResult(TestResult.FAIL);// In valid response in command frame

                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(currenttestresult, CommitPacket.GlobalPktIndex, CommitPacket.dStopTime, CAL_OP_COMMIT_RSP.dStartTime);
                                    // The name shows the measured gap rounded to three decimals
                                    // and the commit stop time.
                                    currenttestresult.TestName = $"Measured t_CAL_OP_PROC = {(Math.Round(dDiffSec, 3).FormatValue(Measurement_Unit.mS))} " +
                                        $"at {Math.Round(CommitPacket.dStopTime, 3).FormatValue(Measurement_Unit.Second)}";
                                }
                                else
                                {
                                    currenttestresult.UpdateTestResult(TestResult.Error);
                                    currenttestresult.TestName = "PTx DUT didn't responded with CAL_OP_RSP[ACCEPTED or ERR_MODE_VALIDATION_FAIL]";
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(currenttestresult, (QIMsg)CAL_OP_COMMIT_RSP, "");
                                }
                        }
                        else
                        {
                            currenttestresult.UpdateTestResult(TestResult.Error); // Other command response
                            currenttestresult.TestName = "PTx DUT didn't responded with CAL_OP_RSP data packet";
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(currenttestresult, CommitPacket, "");
                        }
                        // Each commit's result is a child of step 5, so failing and passing
                        // commits appear side by side.
                        itest5.AddTest(currenttestresult, true);
                    }
                }
                else
                {
                    // With no commit at all the step is Error rather than FAIL, pointing to the
                    // setup.
                    itest5.UpdateTestResult(TestResult.Error);
                   itest5.UpdateTestDesc("CAL_OP[COMMIT] data packet not found , verify setup and rerun");
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged only; step 5 keeps any child results already added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Stack, MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
        }

        /// <summary>
        ///  It is a sub test to verify the CAL_ENTER_RSP as described in MP-A16, MP-A17 and MP-A18 respectively.
        /// </summary>
        private QIMsg Validate_CAL_ENTER_RSP(QITestResult testobj1, QIvalidationhelper QiPktData)
        {
            QIMsg CAL_ENTER_RSP = null;
            QIMsg CapcaptureMsg = null;
            QIMsg CAL_ENTER_ASK = null;
            bool IsTC1 = false;
            // The limit set is chosen by a substring test on the short test-case name; each call
            // replaces the Limits object.
            string TestCaseName = _testCase.TestCaseEnum.GetTestCaseShortNameFromEnum();
            if (TestCaseName.Contains("TC1")) IsTC1 = true;
            limits = new Limits(IsTC1);
            // The same phase lookup is repeated in ValidatePRECT1; a null result makes step 1
            // Error.
            var MPPpowertransferPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, StartPowerLevel: 0, EndPowerLevel: 0, MsgType.PLA_1, AltPowerProtocol: AltPowerProtocol.MPP);
            if (MPPpowertransferPhase != null)
            {
                // The first CAL_Capture whose CAL_CAP_VAL lies in the level-3 window (16 to 16.5
                // for TC1) marks where the CAL_ENTER search starts.
                CapcaptureMsg = GetCAL_Capture_Vrect(MPPpowertransferPhase.qIMsgs, limits.Level3VrectLimits);
                if (CapcaptureMsg != null)
                {
                    // Searches the whole trace, not just the phase, for packets after that capture
                    // by message index.
                    var msgs = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > CapcaptureMsg.iMsgInd);
                    // Looks for a CAL_ENTER whose Resume element is 1, then matches its response
                    // through CAL_RSP.
                    CAL_ENTER_ASK = ObjComm.obj_MPPhelper. GetExpectedQIMessage(msgs, MsgType.CAL_ENTER, MsgDecodedEnum.Resume, 1);
                    if (CAL_ENTER_ASK != null)
                        CAL_ENTER_RSP = ObjComm.obj_MPPhelper.GetQImessageResponse(msgs,CAL_ENTER_ASK,MsgDecodedEnum.CAL_RSP);
                }
            }
            // A missing phase or a missing CAL_ENTER is Error. A missing level-3 capture also
            // lands on the CAL_ENTER branch, because the search never ran.
            if (MPPpowertransferPhase == null)
            {
                testobj1.UpdateTestResult(TestResult.Error);
                testobj1.UpdateTestDesc("TPR unable to enter power transfer phase, verify setup and retry");
            }
            else if (CAL_ENTER_ASK == null)
            {
                testobj1.UpdateTestResult(TestResult.Error);
                testobj1.UpdateTestDesc("TPR unable to send CAL_ENTER[RESUME=ONE] ASK Message");
            }
            else if (CAL_ENTER_RSP == null)
            {
                // An unanswered CAL_ENTER is blamed on the DUT, so it is FAIL instead of Error.
                testobj1.UpdateTestResult(TestResult.FAIL);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj1, CAL_ENTER_ASK, "Expected CAL_ENTER_RSP to CAL_ENTER was not received");
            }
            else
            {
                if (CAL_ENTER_RSP.msgType == MsgType.CAL_RSP)
                {
                    var cal_response = CAL_ENTER_RSP.GetMsgElement(MsgDecodedEnum.CAL_ENTER_RESPONSE).DecodedVal;
                    var reason = CAL_ENTER_RSP.GetMsgElement(MsgDecodedEnum.CAL_ACT_RSN).DecodedVal;
                    // Both conditions are needed: response 1 with reason 2 fails.
                    if (cal_response == 1 && reason == 0) // Accepted Command frame
                        testobj1.UpdateTestResult(TestResult.PASS);
                    else         // In valid response in command frame
                        testobj1.UpdateTestResult(TestResult.FAIL);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj1, CAL_ENTER_RSP, $"Received CAL_ENTER_RSP message with Response [{cal_response}] and Reason [{reason}]");
                }
                else
                {
                    testobj1.UpdateTestResult(TestResult.FAIL); // Other command response
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj1, CAL_ENTER_RSP, "Expected CAL_ENTER_RSP to CAL_ENTER was not received");
                }
            }
            // Null here makes ValidateSubTest skip steps 2 to 4.
            return CAL_ENTER_RSP;
        }
        /// <summary>
        /// Sub test to Validate CAL_OP_RSP as described in MP-A16, MP-A17 and MP-A18 respectively.
        /// </summary>
        private QIMsg Validate_CAL_OP_RSP(QITestResult testobj2, QIvalidationhelper QiPktData, QIMsg CAL_ENTER_RSP,out QIMsg MaxCalidPoint)
        {
            QIMsg CAL_OP_COMMIT_ASK=null;
            // Keeps the most recent commit after the loop has left CAL_OP_COMMIT_ASK null, so an
            // unanswered commit can still be mapped.
            QIMsg LastCAL_OP_COMMIT_ASK = null;
            QIMsg CAL_OP_RSP = null;
            // Starts at 0 and, after each pass, moves to the index of the commit just tried, so
            // every search looks strictly later.
            int imsgIndex = 0;
            bool CalOPCommitFoundInScope = false;
            // Left as an empty message when no level-4 capture is found.
            MaxCalidPoint = new QIMsg();
            // Only packets after the CAL_ENTER response, by message index, are considered.
            var msgs = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > CAL_ENTER_RSP.iMsgInd);
            // With IsLastCalCapture true, the last capture inside the level-4 window (17.75 to
            // 18.25 for TC1) is taken; if none exists, step 2 is Error.
            var CALCAPCAPTURE = GetCAL_Capture_Vrect(msgs, limits.Level4VrectLimits, true);
            if (CALCAPCAPTURE != null)
            {
                MaxCalidPoint = CALCAPCAPTURE;
                do
                {
                    // The loop ends at the first commit that has a response, or when no later
                    // commit exists.
                    CAL_OP_COMMIT_ASK  = msgs.Find(x => x.iMsgInd>imsgIndex && x.msgType == MsgType.CAL_OP && x.GetMsgElement(MsgDecodedEnum.CAL_OP_ACTION) != null && x.GetMsgElement(MsgDecodedEnum.CAL_OP_ACTION).DecodedVal == 1);
                    if (CAL_OP_COMMIT_ASK == null)
                        // No CAL_OP[COMMIT] found
                        break;
                    // CAL_OP[COMMIT] found
                    LastCAL_OP_COMMIT_ASK = CAL_OP_COMMIT_ASK;
                    CalOPCommitFoundInScope = true;
                        imsgIndex = CAL_OP_COMMIT_ASK.iMsgInd;
                    // We iterate until we find a CAL_OP_RSP or reach the end of the list
                    CAL_OP_RSP = ObjComm.obj_MPPhelper.GetQImessageResponse(msgs, CAL_OP_COMMIT_ASK, MsgDecodedEnum.CAL_RSP);

                } while (CAL_OP_RSP == null);

            // A null ask with the flag still false means no commit existed at all, which is Error.
            // If commits existed but none was answered, the FAIL branch below runs.
            if (CAL_OP_COMMIT_ASK == null && CalOPCommitFoundInScope == false)
            {
                testobj2.UpdateTestResult(TestResult.Error);
                testobj2.UpdateTestDesc("TPR unable to send CAL_OP[CMT] ASK Message");
            }
            else if (CAL_OP_RSP == null)
            {
                testobj2.UpdateTestResult(TestResult.FAIL); 
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj2, LastCAL_OP_COMMIT_ASK, "Expected CAL_OP_RSP to CAL_OP was not received");
            }
            else
            {
                if (CAL_OP_RSP.msgType == MsgType.CAL_Op_Rsp)
                {
                    var Cal_response = CAL_OP_RSP.GetMsgElement(MsgDecodedEnum.CAL_ACT_RSP).DecodedVal;
                    // The decoded double is compared with the ordinal of ACCEPTED, 0.
                    if (Cal_response == (double)Status.ACCEPTED)
                    {
                        testobj2.UpdateTestResult(TestResult.PASS);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj2, CAL_OP_RSP, "TPR received CAL_OP_RSP[Status=ACCEPTED]");
                    }
                    else
                    {
                        testobj2.UpdateTestResult(TestResult.FAIL);
                        // Casting names the status, so a decoded 3 is reported as ERR_BUSY[3].
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj2, CAL_OP_RSP, $"TPR received CAL_OP_RSP[Status={(Status)(int)Cal_response}[{Cal_response}]]");
                    }
                }
                else
                {
                    testobj2.UpdateTestResult(TestResult.FAIL);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj2, CAL_OP_RSP, "Expected CAL_OP_RSP to CAL_OP was not received");
                }
            }
            }
            else
            {
                // No capture in the level-4 window means the fourth calibration point was not
                // seen.
                testobj2.UpdateTestResult(TestResult.Error);
                testobj2.UpdateTestDesc($"TPR unable to verify 4th level DPLOSS calibration");
            }

            return CAL_OP_RSP;
        }
        /// <summary>
        /// It is a sub test to verify the Predicted received power level as described in MP-A16, MP-A17 and MP-A18 respectively.
        /// </summary>
        private void ValidatePRECT1(QITestResult testobj3, QIvalidationhelper QiPktData)
        {
            // Takes the last stabilisation assertion from the firmware messages; PRECT is read
            // from the first PLA_2 starting after it.
            var StabilizationMsgIdeal = QiPktData.FWassersionMsgs.FindLast(x =>x.msgType==MsgType.MPP_XCE_Stabilized);
            var MPPpowertransferPhase= ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, StartPowerLevel: 0, EndPowerLevel: 0, MsgType.PLA_1, AltPowerProtocol: AltPowerProtocol.MPP);
            QIMsg PLA_2 = null;
            if (MPPpowertransferPhase != null)
            {
                if (StabilizationMsgIdeal!= null)
                {
                    // Matched by start time rather than message index, since the assertion comes
                    // from a separate list.
                    PLA_2 = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.Power_Loss_Accounting_2 && x.dStartTime > StabilizationMsgIdeal.dStartTime);
                }
            }
            // No phase or no stabilisation is Error; a missing PLA_2 after stabilisation is FAIL.
            if (MPPpowertransferPhase == null)
            {
                testobj3.UpdateTestResult(TestResult.Error);
                testobj3.UpdateTestDesc($"TPR unable to enter power transfer phase, verify setup and retry");
            }
            else if (StabilizationMsgIdeal == null)
            {
                testobj3.UpdateTestResult(TestResult.Error);
                testobj3.UpdateTestDesc($"Power control was not stabilised");
            }
            else if (PLA_2 == null)
            {
                testobj3.UpdateTestResult(TestResult.FAIL);
                testobj3.UpdateTestDesc("TPR failed to receive PLA_2 packet");
            }
            else
            {
                var getPRECT = PLA_2.GetMsgElement(MsgDecodedEnum.PLA_PRECT).DecodedVal;
                // Strictly greater: 25.1 W against 24.5 W passes, and 24.5 W fails.
                if (getPRECT > limits.PrectVal)
                    testobj3.UpdateTestResult(TestResult.PASS);
                else
                    testobj3.UpdateTestResult(TestResult.FAIL);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj3, PLA_2, $"PRECT field in PLA_2 is set to {getPRECT}W, Limit[>{limits.PrectVal}W]");
                // PRECT is also stored as a Predicted_power measurement keyed by the PLA_2 start
                // time.
                _testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Predicted_power, PLA_2.dStartTime.ToString(), getPRECT, Measurement_Unit.Watt));
            }
        }

        /// <summary>
        /// Returns the first CAL_Capture inside the window, or the last one when IsLastCalCapture
        /// is true, and null if none matches. For values 16.2 then 16.4 in (16, 16.5), first mode
        /// gives 16.2 and last mode gives 16.4.
        /// </summary>
        private QIMsg GetCAL_Capture_Vrect(List<QIMsg> messages, (double,double) limits, bool IsLastCalCapture=false)
        {
            QIMsg res = null;
            for (int i = 0; i < messages.Count; i++)
            {
                if (messages[i].msgType == MsgType.CAL_Capture)
                {
                    var messages1 = messages[i].GetMsgElement(MsgDecodedEnum.CAL_CAP_VAL).DecodedVal;
                    // Both bounds are inclusive, so 16.5 matches (16, 16.5).
                    if (messages1 >= limits.Item1 && messages1 <= limits.Item2)
                    {
                        res = messages[i];
                        if (!IsLastCalCapture)
                            //For 1st or 2nd calibration point
                            return res;
                    }
                }
            }

            return res;
        }

    }
}
