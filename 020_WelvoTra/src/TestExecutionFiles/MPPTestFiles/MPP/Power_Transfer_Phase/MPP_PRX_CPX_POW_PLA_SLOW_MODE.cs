/*
 * Checks slow-mode PLA timing: the time from the SRQ/EN packet to the first PLA packet must stay
 * under 2050 ms, once in a main run and again in five repeats taken from a single capture.
 * ExecuteTestcase captures messages for a wait of six times the per-run constant, a factor the
 * constructor sets through the shared MPP_Helper.RepeatCnt. ValidateSubTest bounds the main run
 * between the start assertion and the first assertion-number message, runs the ping-assertion and
 * sequence checks, and then times the packets through ValidatePktandInterval and
 * CalculateInterval. ValidateRepeat5X applies the same chain to each repeat window. The
 * ping-assertion fields are shared state that CheckPingDetectedAssr overwrites before each use.
 */
using AppFrameWork;
using WelvoTra.MPP_Development;
using WelvoTra.TestExecutionFiles.MPPTestFiles;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Reflection;
using static AppFrameWork.Constants;
using static AppFrameWork.MPP_TestCase_Phase;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Power_Transfer_Phase
{
    public class MPP_PRX_CPX_POW_PLA_SLOW_MODE : TCExecutionAbstract
    {
        int StartIndex = -1;
        AssersionMsg testStartAss = null;
        /// <summary>
        /// Set by CheckPingDetectedAssr and then copied into tcParams for the run being validated,
        /// so these hold the assertions of the most recent window.
        /// </summary>
        AssersionMsg _128kHzAssertion = null;
        AssersionMsg _360kHzAssertion = null;
        AssersionMsg testStopAssertion = null;

        public MPP_PRX_CPX_POW_PLA_SLOW_MODE()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();

            var operatingFreqType = OperatingFrequency.Freq_360kHz;
            var PhaseType = Phase_Type.Power_transfer_Phase;
            var exp_pkt_lst = ModuleHelperTPT.phaseValidationHelper.AddExpPktLstForPTPhase_360kHz(MsgType.Power_Loss_Accounting);
            ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(operatingFreqType, PhaseType, exp_pkt_lst);
            // RepeatCnt is a static member shared through MPP_Helper; here it makes the capture
            // wait six times the per-run constant.
            MPP_Helper.RepeatCnt = 6;
        }

        public override void PreExecutionCheck()
        {

        }

        public override bool ExecuteTestcase()
        {
            var ret = false;

            ObjComm.Start_Service(testCase.TestId, null);

            // With RepeatCnt at 6, the wait is six times
            // TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC seconds.
            int tcwaittime = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.RepeatCnt;

            if (testCase.TestResultObject.m_IsSelected)
            {
                var _coiltype = CoilType.EPP5;
                ObjComm.startTestCase_MPP(4, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.power_transfer_phase);
                ObjComm.waitforvalidMsgs(10, tcwaittime, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // One helper holds the whole capture; the main run and all repeats are later cut
                // from it by message index.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.GeneralTest, _coiltype));
            }

            ObjComm.Stop_Service(testCase.TestId);

            return ret;
        }

        public override bool PreValidationCheck()
        {
            var ret = true;
            return ret;
        }

        public override bool ValidateTest()
        {
            var ret = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                //Update error result
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return ret;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool ret = false;
            //LOGIC: In slow mode, upon receiving PLA packet, PRx shall respond with an ASK packet 
            //after a time interval of tpla_slow_time < 2050ms.

            var MaintestOBj = new QITestResult("Main test");
            var itest1 = new QITestResult("Validate tpla_slow < 2050ms", 1);
            var test5XList = new List<QITestResult>();    //repeating 5X test obj

            try
            {
                //zcase get the indexes
                testStartAss = QiPktData.tcParams.TestStartAssertion;
                testStopAssertion = QiPktData.tcParams.TestStopAssertion;

                // Without a start assertion nothing is validated, but the finally block still
                // attaches the empty main result to testobj.
                if (testStartAss == null)
                {
                    return ret;
                }

                var StInd = testStartAss.iMsgInd;
                // The stop index defaults to the last captured message and is narrowed to the stop
                // assertion when one exists.
                var SpInd = QiPktData.allmgs.Count - 1;

                if (testStopAssertion != null)
                { SpInd = testStopAssertion.iMsgInd; }

                //zcase harcoded the msgType to avoid value mismatch.. 
                var FWassersionMsgs = QiPktData.FWassersionMsgs.FindAll(x => x.msgType == MsgType.AssertionNumberDetected);
                int SpInd2 = SpInd;
                if (FWassersionMsgs != null && FWassersionMsgs.Count > 0)
                {
                    SpInd2 = FWassersionMsgs[0].iMsgInd;
                }

                #region Ping Found Assertions
                // May move StInd past the ping assertions and change SpInd2; a failed check ends
                // validation before any repeat is attempted.
                var chkAss = CheckPingDetectedAssr(QiPktData, MaintestOBj, ref StInd, ref SpInd2);
                if (!chkAss) return ret;
                #endregion

                // The ping assertions and stop index are stored in tcParams before the sequence
                // check, which receives QiPktData and runs with the main-run flag set to true.
                QiPktData.tcParams._128kHzAssertion = _128kHzAssertion;
                QiPktData.tcParams._360kHzAssertion = _360kHzAssertion;
                QiPktData.tcParams.TestStopInd = SpInd2;


                //zcase Validation 1.. communication sequence check
                ObjComm.obj_MPPhelper.ValComCheckForRepeatTC(QiPktData, MaintestOBj, testCase, true);

                // StInd and SpInd2 are used directly as positions in allmgs; an out-of-range index
                // throws, the catch logs it, and the repeats are left unvalidated.
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(MaintestOBj, QiPktData.allmgs[StInd].GlobalPktIndex, QiPktData.allmgs[StInd].dStartTime,
                                                                   QiPktData.allmgs[SpInd2].dStartTime, "");

                //zcase check for slow mode support.

                ValidatePktandInterval(itest1, QiPktData.allmgs, StInd, SpInd2);

                // The timing subtest is attached to the main result before the repeats run;
                // ValidateRepeat5X then rewrites tcParams, so afterwards it holds the last
                // repeat's values.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(MaintestOBj, new List<QITestResult>() { itest1 });


                //zcase now we need to validate another 5 times i.e into a 1 testcase we are going to run the
                //same testcase for 5 times consecutre.

                test5XList = ValidateRepeat5X(QiPktData, ref StInd, SpInd, FWassersionMsgs);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{StaticHelpers.GetCurrentClassMethodName(ex)}");
            }
            finally
            {
                // The main result comes first, followed by one entry for each repeat reached, so
                // an exception part-way through leaves a shorter list.
                var res = new List<QITestResult>() { MaintestOBj };
                res.AddRange(test5XList);

                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, res);
            }

            return ret;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {

        }

        //zcase this function is responsible for validation check for
        //the 5X repetitive test check...tccase is the same as above.
        //Each repetition k lies between the Remove_PRx assertion whose decoded value is k
        //and the one whose decoded value is k + 1 (or the stop index if there is none).
        //Within it the ping assertions, the communication sequence and the
        //SRQ/En to first PLA packet interval are validated.
        List<QITestResult> ValidateRepeat5X(QIvalidationhelper QiPktData, ref int StInd, int SpInd, List<AssersionMsg> assMsg)
        {
            // The try wraps the whole loop, so an exception in one repeat skips the remaining
            // repeats and returns the results gathered so far.
            var test5XList = new List<QITestResult>();

            try
            {
                #region 5X check for SLOW MODE PLA packets..
                // Example: with assertion values 1 at message 400 and 2 at message 900, repeat 1
                // spans messages 400 to 900; repeat 5, with no value 6, runs up to SpInd.
                for (int k = 1; k <= 5; k++)
                {
                    var testparent = new QITestResult($"Repeat {k}");
                    // Subtest ids here run from 2 to 6, since the main run uses 1.
                    var itest = new QITestResult("Validate tpla_slow < 2050ms", k + 1);
                    //zcase 3. Remove_PRx Assertions
                    if (assMsg == null || assMsg.Count < 0)
                    {
                        itest.UpdateTestResult(TestResult.INCONCLUSIVE);
                        itest.UpdateTestDesc("[INC]:Couldn't capture Remove PRx assertion");
                        test5XList.Add(itest);
                        break;
                    }

                    // Find assertion where AssertionNumber = k
                    var current = assMsg.Find(x =>
                    {
                        // Messages without a decoded Assertion element never match, here or in the
                        // search for the next repeat.
                        var element = ObjComm.obj_MPPhelper.GetAssertionDecodedElement(x.assertionMsgElements, MsgDecodedEnum.Assertion);
                        return element != null && element.DecodedVal == k;
                    });

                    // Find assertion where AssertionNumber = k + 1 (if exists)
                    var next = assMsg.Find(x => ObjComm.obj_MPPhelper.GetAssertionDecodedElement(x.assertionMsgElements, MsgDecodedEnum.Assertion)?.DecodedVal == k + 1);

                    // Each repeat starts from the overall stop index, so a bound from the previous
                    // repeat is not carried over.
                    int SpInd2 = SpInd;
                    if ((next) != null)
                    {
                        SpInd2 = next.iMsgInd;
                    }

                    if (current != null)
                    {
                        // StInd is a ref parameter, so the caller's start index also moves to this
                        // repeat's assertion.
                        StInd = current.iMsgInd;

                        #region Ping Found Assertions
                        // If the ping checks fail, the repeat's parent result keeps whatever
                        // CheckForAssertionStatus wrote, and the timing subtest is not attached.
                        var chkAss = CheckPingDetectedAssr(QiPktData, testparent, ref StInd, ref SpInd2);
                        if (chkAss)
                        {
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testparent, QiPktData.allmgs[StInd].GlobalPktIndex, QiPktData.allmgs[StInd].dStartTime,
                                                                               QiPktData.allmgs[SpInd2].dStartTime, "");

                            QiPktData.tcParams._128kHzAssertion = _128kHzAssertion;
                            QiPktData.tcParams._360kHzAssertion = _360kHzAssertion;
                            QiPktData.tcParams.TestStopInd = SpInd2;
                            // TestStartAssertion is overwritten too, so the sequence check runs on
                            // this repeat's window, with the main-run flag set to false.
                            QiPktData.tcParams.TestStartAssertion = current;

                            //zcase comm seq
                            ObjComm.obj_MPPhelper.ValComCheckForRepeatTC(QiPktData, testparent, testCase, false);

                            //now next check for the pli packets.
                            ValidatePktandInterval(itest, QiPktData.allmgs, StInd, SpInd2);

                            ObjComm.obj_MPPhelper.UpdateMainTestRes(testparent, new List<QITestResult>() { itest });
                        }
                    }
                    else
                    {
                        testparent.UpdateTestResult(TestResult.INCONCLUSIVE);
                        testparent.UpdateTestDesc($"[INC]:Couldn't capture Remove Prx assertion for count {k}");
                    }
                    test5XList.Add(testparent);

                    #endregion
                }
                #endregion
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + $"{ex}");
            }
            return test5XList;
        }

        private bool CheckPingDetectedAssr(QIvalidationhelper QiPktData, QITestResult itest1, ref int StInd, ref int SpInd)
        {
            bool ret;

            // Looks up the ping-detected assertions starting from StInd, possibly narrowing SpInd,
            // and stores them in the shared fields before checking them.
            var res = ObjComm.obj_MPPhelper.UpdatePingDetectedAssr(QiPktData, StInd, ref SpInd);
            _128kHzAssertion = res.Item1;
            _360kHzAssertion = res.Item2;
            // The 360 kHz assertion is checked only after the 128 kHz one succeeds, and StInd can
            // advance through both checks.
            ret = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref StInd, "128kHz", true);

            if (ret)
            {
                ret = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref StInd, "360kHz", true);
            }
            return ret;
        }

        /// <summary>
        /// StInd and SpInd are passed by value, so moving StInd below changes only this method's
        /// search window.
        /// </summary>
        private void ValidatePktandInterval(QITestResult itest2, List<iMsg> expMsgList, int StInd, int SpInd)
        {
            try
            {
                var expMsgElement = new QIMsgElement();

                #region validate SRQ/EN packet
                // Looks for an SRQ/EN message within the window, passing 0 for its SRQCounter
                // element.
                var Srq_en = ObjComm.obj_MPPhelper.GetExpectedQIMessage(expMsgList, MsgType.SRQ_EN,
                                                   MsgDecodedEnum.SRQCounter, 0, out expMsgElement, StInd, SpInd);

                if (Srq_en != null)
                {
                    StInd = Srq_en.iMsgInd;
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, Srq_en, "Received SRQ/En at " + StaticHelpers.FormatTime(Srq_en.dStartTime));

                    // The PLA packet must come strictly after the SRQ/EN message and strictly
                    // before SpInd, so a packet at SpInd itself is not used.
                    var _1stPLA = (QIMsg)expMsgList.Find(x => x.iMsgInd > Srq_en.iMsgInd
                                                        && x.iMsgInd < SpInd
                                                        && x.msgType == MsgType.Power_Loss_Accounting);
                    if (_1stPLA != null)
                    {
                        itest2.UpdateTestDesc("Received 1st PLA packet at " + StaticHelpers.FormatTime(_1stPLA.dStartTime));
                        CalculateInterval(itest2, Srq_en, _1stPLA);
                    }
                    else
                    {
                        itest2.UpdateTestResult(TestResult.INCONCLUSIVE);
                        itest2.UpdateTestDesc("[INC]:Power Loass Accounting Packet was not found, verify the setup and rerun");
                    }
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.INCONCLUSIVE);
                    itest2.UpdateTestDesc($"[INC]:SRQ/en Packet was not found, verify the setup and rerun");
                }
                #endregion
            }
            catch (Exception ex)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + $"{ex}");
            }
        }

        private void CalculateInterval(QITestResult itest2, QIMsg Srq_en, QIMsg _1stPLA)
        {
            try
            {
                // The interval runs from start to start and is converted from seconds to ms:
                // SRQ/EN at 10.000 s and PLA at 11.500 s give 1500 ms, a PASS, while a PLA at
                // 12.100 s gives 2100 ms, a FAIL.
                var TimeInterval = (_1stPLA.dStartTime - Srq_en.dStartTime) * 1000;

                var FailStr = "";
                if (TimeInterval < 2050)
                    itest2.UpdateTestResult(TestResult.PASS);
                else
                {
                    FailStr = "[FAIL]: ";
                    itest2.UpdateTestResult(TestResult.FAIL);
                }

                // The fail prefix is added only when the limit is exceeded, but the measurement
                // below is recorded for every interval and stamped with the SRQ/EN start time.
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, _1stPLA.GlobalPktIndex, Srq_en.dStartTime, _1stPLA.dStartTime,
                    $"{FailStr}Measured time interval tpla_slow:{TimeInterval}ms. Limit tpla_slow ≤ 2050ms");

                //mandatory following the above statements
                testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.tpla_slow, Srq_en.dStartTime, TimeInterval, Measurement_Unit.Second, Measurement_Unit_Prefix.milli));
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + $"{ex}");
            }
        }

    }
}
