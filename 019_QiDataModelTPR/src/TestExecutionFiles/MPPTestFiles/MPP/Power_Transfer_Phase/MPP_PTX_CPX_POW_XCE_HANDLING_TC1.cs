/*
 * Two test cases run the same power-transfer check on coil A11 and then grade the captured message
 * log. ExecuteTestcase starts the service, starts the MPP test case, power-cycles PTU1, waits for
 * messages and stores the captured set in qIvalidationhelpers. ValidateTest later passes the first
 * stored set to ValidateSubTest, so ExecuteTestcase must have run first. ValidateSubTest finds the
 * transfer phase, times a packet sequence, checks the target load, records control stability and
 * scores response times over the first 100 received power packets, adding each check to the parent
 * result. The second class differs in one start argument, a longer packet sequence with an
 * error-response packet, a 0.9–1.1 s window and how it finds the load-ramp assertion.
 */
using System;

using System.Collections.Generic;

using System.Linq;

using AppFrameWork;



using QiDataResultsModel;



namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Power_Transfer_Phase

{

    /// <summary>
    /// Baseline variant: the packet sequence it times is received power, EPP, received power, and
    /// it accepts a span of 0.15 to 0.35 s.
    /// </summary>
    public class MPP_PTX_CPX_POW_XCE_HANDLING_TC1 : TCExecutionAbstract

    {

        #region Testcase Methods



        public override void PreExecutionCheck()

        {

        }

        /// <summary>
        /// Always returns true, so validation is never skipped by this pre-check.
        /// </summary>
        public override bool PreValidationCheck()

        {

            return true;

        }



        /// <summary>
        /// Returns res, which is never set to true; the captured messages reach the validation
        /// stage only through qIvalidationhelpers.
        /// </summary>
        public override bool ExecuteTestcase()

        {

            bool res = false;

            // Stop_Service below runs whether or not the case is selected, so each Start_Service
            // here is paired with a stop.
            ObjComm.Start_Service(testCase.TestId, null, false);

            // When the case is not selected nothing is captured, so ValidateTest later finds
            // qIvalidationhelpers empty and reports INCOMPLETE.
            if (testCase.TestResultObject.m_IsSelected)

            {

                CoilType coilType = CoilType.A11;

                // The seventh argument is 0 here and 1 in the TC1a variant; the other arguments
                // are the same in both.
                ObjComm.startTestCase_MPP(1, coilType, MPP_TestCase_Phase.PowerTransferPhase_PhaseII, true, true, null, 0, 0, false, true, -1);


                // PTU1 is powered off with CoilType.F and then powered back on with the test coil,
                // so the capture starts from a fresh power-up on A11.
                ObjComm.Pol_UserInteractions(TestAction.PowerOffPTU1, CoilType.F, true, true, false);

                ObjComm.Pol_UserInteractions(TestAction.PowerOnPTU1, coilType, true, true, false);

                // Blocks until the message update count allows a capture; the empty StatusMessage
                // is passed with no status elements.
                ObjComm.waitforvalidMsgs(10, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // The captured messages are wrapped with the Mid subtest tag and the coil, and
                // ValidateTest reads only the entry at index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Mid, coil: coilType));

            }

            ObjComm.Stop_Service(testCase.TestId, null, false);

            return res;

        }



        /// <summary>
        /// Grades the first captured message set; with none it marks the whole case INCOMPLETE with
        /// a rerun hint.
        /// </summary>
        public override bool ValidateTest()

        {

            bool res = false;

            if (qIvalidationhelpers.Count > 0)

            {

                // ValidateSubTest adds its per-check results to the parent TestResultObject, and
                // the next line then updates the parent from that object's own TestResult.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }

            else

            {

                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);

                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message. Verify setup and rerun.");

            }

            return res;

        }       

        /// <summary>
        /// Each check result below is built up front with a numeric id (1, 7, 2, 4, 6), but only
        /// the ones reached along the branch taken are added to testobj.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)

        {

            bool res = false;

            QITestResult testCaseresult_PT = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify power transfer phase", 1);

            QITestResult Verifytargetload = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify target load", 7);

            QITestResult VerifyXCEinterval = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify tinterval", 2);

            QITestResult Verifycontrolstability = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify control stability", 4);

            QITestResult VerifytResponse = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify tResponse", 6);


            // Any exception inside is logged and swallowed; checks already added to testobj stay,
            // later ones are not added, and the method still returns false.
            try

            {

                // Looks up the analog-ping transfer phase anchored on a received power packet; a
                // null result means the PTx never reached power transfer and only the phase check
                // is reported.
                QIPhaseControl QiPhase_PT = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.eIN_TRANSFER_PHASE_ANALOG_PING, 0, 0, MsgType.ReceivedPowerPacket);



                if (QiPhase_PT != null)

                {

                    List<MsgType> CListofXCEandRPP = new List<MsgType>();

                    // Searches the phase messages for the pattern received power, EPP, received
                    // power; the matched message types come back through CListofXCEandRPP.
                    List<QIMsg> ErrorTypeXCERPPBlock = ObjComm.obj_MPPhelper.GetQImsgSequencefromList(QiPhase_PT.qIMsgs, new List<MsgType> { MsgType.ReceivedPowerPacket, MsgType.EPP, MsgType.ReceivedPowerPacket }, out CListofXCEandRPP, 0, false);                    

                    // Timing needs at least three matched messages; with fewer the interval check
                    // is not added to the result at all.
                    if (ErrorTypeXCERPPBlock.Count > 2)

                    {

                        // The span runs from the first to the last matched message start time and
                        // is compared as seconds, e.g. starts of 10.00 and 10.26 give 0.26 s,
                        // inside the window.
                        double totalDuration = ErrorTypeXCERPPBlock.Last().dStartTime - ErrorTypeXCERPPBlock.First().dStartTime;

                        // 0.15 to 0.35 s is the 250 ± 100 ms limit printed in the description; a
                        // span outside it is marked INCOMPLETE, not FAIL.
                        if (totalDuration >= 0.15 && totalDuration <= 0.35)

                            VerifyXCEinterval.UpdateTestResult(TestResult.PASS);

                        else

                            VerifyXCEinterval.UpdateTestResult(TestResult.INCOMPLETE);



                        // Maps the result to the first matched packet index and its start and end
                        // times so the report can point to that stretch of the log.
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(VerifyXCEinterval, ErrorTypeXCERPPBlock.First().GlobalPktIndex, ErrorTypeXCERPPBlock.First().dStartTime, ErrorTypeXCERPPBlock.Last().dStartTime,


                         $"Measured txce_interval is {StaticHelpers.FormatTime(totalDuration, Units.milliSec)}, limit : 250 ± 100ms.");

                        testobj.AddTest(VerifyXCEinterval, true);

                    }



                    // Finds the first vload extraction assertion after the first message of the
                    // transfer phase; without one, control stability fails with a
                    // target-load-not-applied message.
                    AssersionMsg loadrampEnd = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > QiPhase_PT.qIMsgs.First().iMsgInd && x.msgType == MsgType.Extract_vload1_success);



                    if (loadrampEnd != null)
                    {
                        // Only an ideal-vload assertion after the load-ramp end counts; the first
                        // such one anchors the load and stability checks.
                        AssersionMsg Xce_vload_target = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.XCE_vload_ideal_and_vrect_min_level1 && x.iMsgInd > loadrampEnd.iMsgInd);



                        if (Xce_vload_target != null)

                        {


                            // Finds the packet that comes before the assertion; it is the
                            // reference time for reading the rectified values.
                            QIMsg xce_last_before_Assertion = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(QiPhase_PT.qIMsgs, Xce_vload_target);

                            if (xce_last_before_Assertion != null)

                            {

                                double P_rect = 0, time_at_target_load = 0;

                                // Reads rectified voltage, current and power from the reference
                                // packet's time, along with the time the target load was reached
                                // and how long it took to stabilize.
                                ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(xce_last_before_Assertion.dStartTime, out double V_rect, out double I_rect, out P_rect, out time_at_target_load, out double time_to_stable_load, "");


                                // Measured time for target load applied time along with target load verification

                                ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(5, 5, out double P_target, out var P_Tolerance);

                                // The check passes only when the rectified power is strictly above
                                // the target; equal or lower power gives INCOMPLETE, not FAIL.
                                Verifytargetload.UpdateTestResult((P_rect > P_target) ? TestResult.PASS : TestResult.INCOMPLETE);

                                // The mapped window spans from reaching the target load to that
                                // time plus the stabilisation time.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Verifytargetload, xce_last_before_Assertion.GlobalPktIndex, time_at_target_load, time_at_target_load + time_to_stable_load,


                                        (Verifytargetload.TestResult == TestResult.PASS? "Target load is reached" : "Target load is not reached") + $" at {StaticHelpers.FormatTime(time_at_target_load)}");

                            }

                            else

                            {

                                // With no packet before the assertion, the load cannot be
                                // measured, so the check is INCOMPLETE instead of failed.
                                Verifytargetload.UpdateTestDesc("XCE packet was not found before Power stabilises");

                                Verifytargetload.UpdateTestResult(TestResult.INCOMPLETE);

                            }

                            testobj.AddTest(Verifytargetload, true);



                            // Stability is passed whenever the assertion exists; only the time it
                            // is mapped to depends on the lookup below.
                            Verifycontrolstability.UpdateTestResult(TestResult.PASS);

                            // Repeats the earlier lookup with the same arguments; when it finds
                            // nothing, the assertion's own time is reported as the stabilisation
                            // time.
                            var VerifyStability = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(QiPhase_PT.qIMsgs, Xce_vload_target);



                            if (VerifyStability != null)

                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Verifycontrolstability, VerifyStability, $"Control stabilized at {StaticHelpers.FormatTime(VerifyStability.dStartTime)}.");

                            else

                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Verifycontrolstability, Xce_vload_target, $"Control stabilized at {StaticHelpers.FormatTime(Xce_vload_target.dStartTime)}.");


                            testobj.AddTest(Verifycontrolstability, true);

                            // Only received power packets of the transfer phase are scored, in log
                            // order.
                            List<QIMsg> listOfRpps = QiPhase_PT.qIMsgs.FindAll(x => x.msgType == MsgType.ReceivedPowerPacket);

                            int num_response_count = 0, fallout_response_count = 0;



                            // At least 100 packets are needed because the loop below indexes
                            // listOfRpps 0 to 99; with fewer, the response check is INCOMPLETE.
                            if (listOfRpps.Count >= 100)

                            {

                                List<double> tresponsediff = new List<double>();

                                for (int i = 0; i < 100; i++)

                                {

                                    // The helper result is read as an array: index 0 equal to 1
                                    // counts as a response, index 1 equal to -1 as out of bounds,
                                    // index 2 as the measured time.
                                    var fr = ObjComm.obj_MPPhelper.Verify_tResponse_XCE_HANDLING(QiPhase_PT.qIMsgs, listOfRpps[i], false);

                                    if (fr[0] == 1)

                                    {

                                        num_response_count++;

                                        if (fr[1] == -1) //out of bound case

                                            fallout_response_count++;                                    

                                        // Each counted response adds exactly one time, so the list
                                        // length equals num_response_count and is at least 90
                                        // whenever the limit block below runs.
                                        tresponsediff.Add(fr[2]);

                                    }

                                }



                                // Fewer than 90 responses out of 100 packets gives INCOMPLETE, not
                                // FAIL.
                                if (num_response_count >= 90)

                                {

                                    // Out-of-bound responses may be at most 5% of those found: 95
                                    // responses give 4.75 so at most 4 may fall outside, and 100
                                    // give 5.0 so 5 still pass.
                                    double Pthfail = (num_response_count / 100.0) * 5.0;

                                    VerifytResponse.UpdateTestResult(Pthfail >= fallout_response_count ? TestResult.PASS : TestResult.FAIL);

                                    VerifytResponse.UpdateTestDesc($"A total of {num_response_count} responses were found for the first 100 XCE packets. Among them, {fallout_response_count} responses fall outside the expected limits.");

                                    // This second description call follows the count summary,
                                    // reporting the spread of measured times against 3–10 ms.
                                    if (tresponsediff.Count > 0)

                                        VerifytResponse.UpdateTestDesc($"Measured min Tresponse is {StaticHelpers.FormatTime(tresponsediff.Min())}, max Tresponse is {StaticHelpers.FormatTime(tresponsediff.Max())}, limit [3ms ~ 10ms].");

                                    // Times are multiplied by 1000 and tagged with the milli
                                    // prefix; the label is the stabilisation time, or the
                                    // assertion time when no packet was found.
                                    testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.MPP_tResponse_PIIHND_TC1_min, (VerifyStability != null ? VerifyStability.dStartTime : Xce_vload_target.dStartTime).ToString(), tresponsediff.Min() * 1000, Measurement_Unit.Time, Measurement_Unit_Prefix.milli));

                                    testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.MPP_tResponse_PIIHND_TC1_min, (VerifyStability != null ? VerifyStability.dStartTime : Xce_vload_target.dStartTime).ToString(), tresponsediff.Max() * 1000, Measurement_Unit.Time, Measurement_Unit_Prefix.milli));

                                }

                                else

                                {

                                    VerifytResponse.UpdateTestResult(TestResult.INCOMPLETE);

                                    VerifytResponse.UpdateTestDesc("Insufficient number of responses found for the first 100 XCE packets.");

                                }

                            }

                            else

                            {

                                VerifytResponse.UpdateTestResult(TestResult.INCOMPLETE);

                                VerifytResponse.UpdateTestDesc($"Sufficient count of XCE packet was not found. Verify setup and rerun.");

                            }

                            testobj.AddTest(VerifytResponse, true);

                        }

                        else

                        {

                            // A load-ramp end with no later ideal-vload assertion is a FAIL,
                            // unlike the missing-data cases above that give INCOMPLETE.
                            Verifycontrolstability.UpdateTestResult(TestResult.FAIL);

                            Verifycontrolstability.UpdateTestDesc("Stable operating point was not found after applying target load.");

                            testobj.AddTest(Verifycontrolstability, true);

                        }

                    }

                    else

                    {

                        Verifycontrolstability.UpdateTestResult(TestResult.FAIL);

                        Verifycontrolstability.UpdateTestDesc($"Target load was not applied. Verify setup and rerun.");

                        testobj.AddTest(Verifycontrolstability, true);

                    }

                }

                else

                {

                    // Only the phase check is added in this case; none of the later checks are
                    // reported.
                    testCaseresult_PT.UpdateTestResult(TestResult.INCOMPLETE);

                    testCaseresult_PT.UpdateTestDesc($"PTx did not enter power transfer phase at 360kHz operating frequency. Verify setup and rerun.");

                    testobj.AddTest(testCaseresult_PT, true);



                }

            }

            catch (Exception ex)

            {

                // The log line carries the test id and the full exception text.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.eErrorMsg, testCase.TestId + " --> ValidateSubtest()" + ex.ToString());

            }

            return res;

        }

        #endregion

    }





    /// <summary>
    /// Variant with error-response handling: it times a five-packet sequence with an error-response
    /// packet in the middle against 0.9 to 1.1 s, and the rest of its validation matches the first
    /// class.
    /// </summary>
    public class MPP_PTX_CPX_POW_XCE_HANDLING_TC1a : TCExecutionAbstract

    {

        #region Testcase Methods



        public override void PreExecutionCheck()

        {

        }



        public override bool PreValidationCheck()

        {

            return true;

        }



        public override bool ExecuteTestcase()

        {

            bool res = false;

            ObjComm.Start_Service(testCase.TestId, null, false);

            if (testCase.TestResultObject.m_IsSelected)

            {

                CoilType coilType = CoilType.A11;

                // Differs from the first class only in the seventh argument, 1 instead of 0.
                ObjComm.startTestCase_MPP(1, coilType, MPP_TestCase_Phase.PowerTransferPhase_PhaseII, true, true, null, 1, 0, false, true, -1);


                ObjComm.Pol_UserInteractions(TestAction.PowerOffPTU1, CoilType.F, true, true, false);

                ObjComm.Pol_UserInteractions(TestAction.PowerOnPTU1, coilType, true, true, false);

                ObjComm.waitforvalidMsgs(10, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Mid, coil: coilType));

            }

            ObjComm.Stop_Service(testCase.TestId, null, false);

            return res;

        }



        public override bool ValidateTest()

        {

            bool res = false;

            if (qIvalidationhelpers.Count > 0)

            {

                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }

            else

            {

                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);

                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message. Verify setup and rerun.");

            }

            return res;

        }

               

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)

        {

            bool res = false;

            QITestResult testCaseresult_PT = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify power transfer phase", 1);

            QITestResult Verifytargetload = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify target load", 7);

            QITestResult VerifyXCEinterval = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify tinterval", 2);

            QITestResult Verifycontrolstability = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify control stability", 4);

            QITestResult VerifytResponse = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify tResponse", 6);


            try

            {

                QIPhaseControl QiPhase_PT = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.eIN_TRANSFER_PHASE_ANALOG_PING, 0, 0, MsgType.ReceivedPowerPacket);



                if (QiPhase_PT != null)

                {

                    List<MsgType> CLXCE_RPP = new List<MsgType>();

                    // The pattern received power, EPP, error response, EPP, received power adds an
                    // error-response packet between two EPP packets.
                    List<QIMsg> ErrorTypeXCERPPBlock = ObjComm.obj_MPPhelper.GetQImsgSequencefromList(QiPhase_PT.qIMsgs, new List<MsgType> { MsgType.ReceivedPowerPacket, MsgType.EPP, MsgType.ErorResponsepktType, MsgType.EPP, MsgType.ReceivedPowerPacket }, out CLXCE_RPP, 0, false);
                    

                    // The guard still needs only more than two matched messages, although the
                    // pattern lists five types.
                    if (ErrorTypeXCERPPBlock.Count > 2)

                    {

                        double totalDuration = ErrorTypeXCERPPBlock.Last().dStartTime - ErrorTypeXCERPPBlock.First().dStartTime;

                        // 0.9 to 1.1 s matches the 1000 ± 100 ms limit printed below, e.g. a 1.05
                        // s span passes and 1.2 s gives INCOMPLETE.
                        if (totalDuration >= 0.9 && totalDuration <= 1.1)

                            VerifyXCEinterval.UpdateTestResult(TestResult.PASS);

                        else

                            VerifyXCEinterval.UpdateTestResult(TestResult.INCOMPLETE);


                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(VerifyXCEinterval, ErrorTypeXCERPPBlock.First().GlobalPktIndex, ErrorTypeXCERPPBlock.First().dStartTime, ErrorTypeXCERPPBlock.Last().dStartTime,


                         $"Measured txce_interval is {StaticHelpers.FormatTime(totalDuration, Units.milliSec)}, limit : 1000 ± 100ms.");

                        testobj.AddTest(VerifyXCEinterval, true);

                    }



                    // Unlike the first class, the load-ramp assertion is the first one anywhere in
                    // the captured messages, not only after the phase start.
                    AssersionMsg loadrampEnd = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.Extract_vload1_success);



                    if (loadrampEnd != null)
                    {
                        // The phase-start condition moves here: the ideal-vload assertion must
                        // follow both the first phase message and the load-ramp end.
                        AssersionMsg Xce_vload_target = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > QiPhase_PT.qIMsgs.First().iMsgInd && x.msgType == MsgType.XCE_vload_ideal_and_vrect_min_level1 && x.iMsgInd > loadrampEnd.iMsgInd);

                        if (Xce_vload_target != null)

                        {

                            QIMsg xce_last_before_Assertion = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(QiPhase_PT.qIMsgs, Xce_vload_target);

                            if (xce_last_before_Assertion != null)

                            {

                                double P_rect = 0, time_at_target_load = 0;

                                ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(xce_last_before_Assertion.dStartTime, out double V_rect, out double I_rect, out P_rect, out time_at_target_load, out double time_to_stable_load, "");


                                // Measured time for target load applied time along with target load verification

                                ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(5, 5, out double P_target, out var P_Tolerance);

                                Verifytargetload.UpdateTestResult((P_rect > P_target) ? TestResult.PASS : TestResult.INCOMPLETE);

                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Verifytargetload, xce_last_before_Assertion.GlobalPktIndex, time_at_target_load, time_at_target_load + time_to_stable_load,


                                        (Verifytargetload.TestResult == TestResult.PASS ? "Target load is reached" : "Target load is not reached") + $" at {StaticHelpers.FormatTime(time_at_target_load)}");

                            }

                            else

                            {

                                Verifytargetload.UpdateTestDesc("XCE packet was not found before Power stabilises");

                                Verifytargetload.UpdateTestResult(TestResult.INCOMPLETE);

                            }

                            testobj.AddTest(Verifytargetload, true);



                            Verifycontrolstability.UpdateTestResult(TestResult.PASS);

                            // As in the first class, a null lookup makes the stabilisation time
                            // fall back to the assertion's start time.
                            var VerifyStability = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(QiPhase_PT.qIMsgs, Xce_vload_target);



                            if (VerifyStability != null)

                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Verifycontrolstability, VerifyStability, $"Control stabilized at {StaticHelpers.FormatTime(VerifyStability.dStartTime)}.");

                            else

                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Verifycontrolstability, Xce_vload_target, $"Control stabilized at {StaticHelpers.FormatTime(Xce_vload_target.dStartTime)}.");


                            testobj.AddTest(Verifycontrolstability, true);

                            List<QIMsg> listOfRpps = QiPhase_PT.qIMsgs.FindAll(x => x.msgType == MsgType.ReceivedPowerPacket);

                            int num_response_count = 0, fallout_response_count = 0;



                            if (listOfRpps.Count >= 100)

                            {

                                List<double> tresponsediff = new List<double>();

                                // Scores the first 100 received power packets with the same helper
                                // and the same 90-response minimum as the first class.
                                for (int i = 0; i < 100; i++)

                                {

                                    var fr = ObjComm.obj_MPPhelper.Verify_tResponse_XCE_HANDLING(QiPhase_PT.qIMsgs, listOfRpps[i], false);

                                    if (fr[0] == 1)

                                    {

                                        num_response_count++;

                                        if (fr[1] == -1) //out of bound case

                                            fallout_response_count++;                                    

                                        tresponsediff.Add(fr[2]);

                                    }

                                }



                                if (num_response_count >= 90)

                                {

                                    // The same 5% rule applies: 90 responses allow at most 4
                                    // out-of-bound results, because 4.5 is the limit.
                                    double Pthfail = (num_response_count / 100.0) * 5.0;

                                    VerifytResponse.UpdateTestResult(Pthfail >= fallout_response_count ? TestResult.PASS : TestResult.FAIL);

                                    VerifytResponse.UpdateTestDesc($"A total of {num_response_count} responses were found for the first 100 XCE packets. Among them, {fallout_response_count} responses fall outside the expected limits.");

                                    if (tresponsediff.Count > 0)

                                        VerifytResponse.UpdateTestDesc($"Measured min Tresponse is {StaticHelpers.FormatTime(tresponsediff.Min())}, max Tresponse is {StaticHelpers.FormatTime(tresponsediff.Max())}, limit [3ms ~ 10ms].");

                                    testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.MPP_tResponse_PIIHND_TC1_min, (VerifyStability != null ? VerifyStability.dStartTime : Xce_vload_target.dStartTime).ToString(), tresponsediff.Min() * 1000, Measurement_Unit.Time, Measurement_Unit_Prefix.milli));

                                    testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.MPP_tResponse_PIIHND_TC1_min, (VerifyStability != null ? VerifyStability.dStartTime : Xce_vload_target.dStartTime).ToString(), tresponsediff.Max() * 1000, Measurement_Unit.Time, Measurement_Unit_Prefix.milli));

                                }

                                else

                                {

                                    VerifytResponse.UpdateTestResult(TestResult.INCOMPLETE);

                                    VerifytResponse.UpdateTestDesc("Insufficient number of responses found for the first 100 XCE packets.");

                                }

                            }

                            else

                            {

                                VerifytResponse.UpdateTestResult(TestResult.INCOMPLETE);

                                VerifytResponse.UpdateTestDesc($"Sufficient count of XCE packet was not found. Verify setup and rerun.");

                            }

                            testobj.AddTest(VerifytResponse, true);

                        }

                        else

                        {

                            Verifycontrolstability.UpdateTestResult(TestResult.FAIL);

                            Verifycontrolstability.UpdateTestDesc("Stable operating point was not found after applying target load.");

                            testobj.AddTest(Verifycontrolstability, true);

                        }

                    }

                    else

                    {

                        // Reached when no vload extraction assertion exists in the capture at all.
                        Verifycontrolstability.UpdateTestResult(TestResult.FAIL);

                        Verifycontrolstability.UpdateTestDesc($"Target load was not applied. Verify setup and rerun.");

                        testobj.AddTest(Verifycontrolstability, true);

                    }

                }

                else

                {

                    testCaseresult_PT.UpdateTestResult(TestResult.INCOMPLETE);

                    testCaseresult_PT.UpdateTestDesc($"PTx did not enter power transfer phase at 360kHz operating frequency. Verify setup and rerun.");

                    testobj.AddTest(testCaseresult_PT, true);



                }

            }

            catch (Exception ex)

            {

                // Logging matches the first class; the method still returns false after an
                // exception.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.eErrorMsg, testCase.TestId + " --> ValidateSubtest()" + ex.ToString());

            }

            return res;

        }

        #endregion

    }

}
