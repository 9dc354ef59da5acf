/*
 * Checks that a PRx keeps sending power loss accounting (PLA) packets during the 360 kHz power
 * transfer phase, and that it waits long enough after each one before sending its next packet. The
 * constructor sets up the phase sequence on the shared communication object, and ExecuteTestcase
 * runs the capture and wraps the recorded messages in a validation helper. ValidateTest passes
 * that helper to ValidateSubTest, which checks the ping assertions, finds the first PLA packet and
 * confirms the packet count before calling CalculateTimeInterval. CalculateTimeInterval measures
 * the gap after each PLA packet and hands its counts and extremes to UpdateTestResult, which sets
 * the verdict and description.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using WelvoTra.MPP_Development;
using WelvoTra.TestExecutionFiles.MPPTestFiles;
using static AppFrameWork.Constants;
using static AppFrameWork.MPP_TestCase_Phase;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Power_Transfer_Phase
{
    public class MPP_PRX_CPX_POW_PLA_HANDLING : TCExecutionAbstract
    {
        /// <summary>
        /// These are copied from the helper's tcParams in ValidateSubTest and then checked by
        /// CheckForAssertionStatus, which may move the start index past them.
        /// </summary>
        AssersionMsg _128kHzAssertion = null;
        AssersionMsg _360kHzAssertion = null;

        public MPP_PRX_CPX_POW_PLA_HANDLING()
        {
            // Gets the shared tester communication object, then stores the expected 360 kHz power
            // transfer packet list, which includes the PLA message type, as the phase sequence
            // parameters of its MPP helper.
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();

            var operatingFreqType = OperatingFrequency.Freq_360kHz;
            var PhaseType = Phase_Type.Power_transfer_Phase;
            var exp_pkt_lst = ModuleHelperTPT.phaseValidationHelper.AddExpPktLstForPTPhase_360kHz(MsgType.Power_Loss_Accounting);
            ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(operatingFreqType, PhaseType, exp_pkt_lst);
        }

        public override void PreExecutionCheck()
        {

        }

        public override bool ExecuteTestcase()
        {
            var ret = false;

            ObjComm.Start_Service(testCase.TestId, null);

            // The total wait grows with the number of selected test cases: for example, 3 selected
            // cases give three times the per-case constant, in seconds.
            int tcwaittime = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;

            // Only a selected test case is run and captured; otherwise qIvalidationhelpers stays
            // empty and ValidateTest reports INCONCLUSIVE.
            if (testCase.TestResultObject.m_IsSelected)
            {
                //zcase Coiltype.
                var _coiltype = CoilType.EPP5;
                ObjComm.startTestCase_MPP(3, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.power_transfer_phase);
                ObjComm.waitforvalidMsgs(10, tcwaittime, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Wraps the messages gathered during the wait, tagged as a general test with the
                // EPP5 coil type, for ValidateSubTest to use.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.GeneralTest, _coiltype));
            }

            // The service is stopped whether or not the test case was selected.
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
            // Only the first captured helper is validated; ValidateSubTest writes its subresults
            // into the main result, which is then re-applied with its own current value.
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

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {

            bool ret = false;

            //VALIDATING THAT THE PLA PACKETS ARE SENT
            QITestResult itest1 = new QITestResult("Verify PLA packets", 1);

            //VALIDATING THE PLA_DELAY
            QITestResult itest2 = new QITestResult("Validate tpla_delay and tpla_control", 2);

            try
            {
                //zcase update assertions.
                _128kHzAssertion = qIvalidationhelper.tcParams._128kHzAssertion;
                _360kHzAssertion = qIvalidationhelper.tcParams._360kHzAssertion;

                var StInd = 0;
                var SpInd = qIvalidationhelper.tcParams.TestStopInd;

                #region Update 128kHz & 360kHz Ping Found Assertions
                var chkAss = false;
                chkAss = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref StInd, "128kHz", true);
                if (!chkAss) return ret;

                chkAss = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref StInd, "360kHz", true);
                if (!chkAss) return ret;
                #endregion

                //find all pla packets and store in the list
                var AllPLAMsg = qIvalidationhelper.qIMsgs.FindAll(x => x.iMsgInd > StInd);
                if (AllPLAMsg.Count > 0)
                {
                    StInd = AllPLAMsg.First().iMsgInd;

                    //zcase get the first pla packet..
                    var pktInd = AllPLAMsg.Find(x => x.msgType == MsgType.PowerLossAccounting_PLA && x.iMsgInd >= StInd && x.iMsgInd <= SpInd);
                    if (pktInd != null)
                    {
                        StInd = pktInd.iMsgInd;

                        //now verify the pla packets and get all the pla msgs.
                        var AllPLAMsgs = new List<QIMsg>();
                        // Passes 5 as the packet count and fills AllPLAMsgs with the matching
                        // messages; timing is checked only when this returns true.
                        var res = ObjComm.obj_MPPhelper.VerifyPktCntWithMsgType(itest1, AllPLAMsg, out AllPLAMsgs, StInd, SpInd, MsgType.Power_Loss_Accounting, 5);
                        if (res)
                        {
                            CalculateTimeInterval(itest2, AllPLAMsg, AllPLAMsgs);
                        }
                    }
                    else
                    {
                        //Update error result
                        itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                        itest1.UpdateTestDesc("[INC]:System failed to enter power tranfer phase. Couldn't capture XCE packet.");
                    }
                }
                else
                {
                    //Update error result
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                    testCase.TestResultObject.UpdateTestDesc("[INC]:Couldn't capture the packets");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{testCase.TestId} --> ValidateTest(){ex}");
            }
            finally
            {
                // A finally block runs even after an early return or an exception, so both
                // subresults are attached to testobj in whatever state they reached.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { itest1, itest2 });
            }

            return ret;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {

        }

        private void CalculateTimeInterval(QITestResult testobj, List<QIMsg> qIMsgs, List<QIMsg> AllPLAMsg)
        {
            var passcount = 0;
            var failcount = 0;
            QIMsg MinTimePkt = null;
            QIMsg MaxTimePkt = null;
            // Min starts at int.MaxValue and max at int.MinValue, so the first measured gap
            // replaces both.
            double MinTime = int.MaxValue;
            double MaxTime = int.MinValue;
            double expectedDelay = 44; //ms

            // At most the first five PLA packets are timed: with 8 found, only indices 0 to 4 are
            // used.
            var pktCnt = AllPLAMsg.Count();
            if (AllPLAMsg.Count > 5)
                pktCnt = 5;

            for (var k = 0; k < pktCnt; k++)
            {
                // Looks for the first category X message after this PLA packet; if there is none,
                // the subtest becomes INCONCLUSIVE and this packet counts as neither a pass nor a
                // fail.
                var xcepkt = qIMsgs.Find(x => x.iMsgInd > AllPLAMsg[k].iMsgInd && x.msgCategory == MsgCategory.X);
                if (xcepkt != null)
                {
                    // The gap runs from the PLA stop time to the next message's start time,
                    // converted from seconds to ms: a PLA ending at 2.100 s followed by a message
                    // at 2.150 s gives 50 ms, which passes the 44 ms limit.
                    var temp = (xcepkt.dStartTime - AllPLAMsg[k].dStopTime) * 1000;
                    if (MinTime > temp)
                    {
                        MinTime = temp;
                        MinTimePkt = AllPLAMsg[k];
                    }

                    if (MaxTime < temp)
                    {
                        MaxTime = temp;
                        MaxTimePkt = AllPLAMsg[k];
                    }

                    // A gap of exactly 44 ms passes, while 43.9 ms counts as a failure.
                    if (temp >= expectedDelay)
                    {
                        passcount = passcount + 1;
                    }
                    else
                    {
                        failcount = failcount + 1;
                    }
                }
                else
                {
                    //Error. PRx did not send XCEv
                    //Update error result
                    testobj.UpdateTestResult(TestResult.INCONCLUSIVE);
                    testobj.UpdateTestDesc("[INC]:PRx failed to send ASK Packet after PLA packet at " + StaticHelpers.FormatTime(AllPLAMsg[k].dStartTime));
                }
            }
            // The t_pla_delay measurement records the smallest gap, stamped with the stop time of
            // the PLA packet that produced it.
            if (MinTimePkt != null)
                testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.t_pla_delay, MinTimePkt.dStopTime, MinTime, Measurement_Unit.Second, Measurement_Unit_Prefix.milli));
            UpdateTestResult(testobj, passcount, failcount, MinTimePkt, MaxTimePkt, MinTime, MaxTime, expectedDelay);
        }

        private void UpdateTestResult(QITestResult testobj, int passCount, int failCount, QIMsg MinTimePkt, QIMsg MaxTimePkt, double MinTime, double MaxTime, double expectedDelay)
        {
            // One short gap is enough to fail the subtest, even if every other gap passes.
            if (failCount > 0)
            {
                testobj.UpdateTestResult(TestResult.FAIL);
                testobj.UpdateTestDesc($"[FAIL]:{failCount}, Pass: {passCount} of PRx failed to wait for atleast " +
                                        $"{expectedDelay}ms before sending ASK Preamble packet after sending PLA packet.");
            }
            else if (passCount == 0 && failCount == 0)
            {
                testobj.UpdateTestResult(TestResult.INCONCLUSIVE);
            }
            else
            {
                testobj.UpdateTestResult(TestResult.PASS);
                testobj.UpdateTestDesc($"PRx waited for atleast {expectedDelay}ms before sending ASK Preamble" +
                    $" packet after sending PLA packet.");
            }
            // The min and max packets are set together once any gap is measured, so this appends
            // both extremes and maps the result to the packet with the largest gap.
            if (MinTimePkt != null && MaxTimePkt != null)
            {
                testobj.UpdateTestDesc($"Obtained min time: {MinTime:#0.###}ms [startTime: {StaticHelpers.FormatTime(MinTimePkt.dStartTime, Units.MILLI)}] " +
                                $"and max time: {MaxTime:#0.###}ms  [startTime: {StaticHelpers.FormatTime(MaxTimePkt.dStartTime, Units.MILLI)}] ");
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj, MaxTimePkt, "");
            }

        }
    }
}
