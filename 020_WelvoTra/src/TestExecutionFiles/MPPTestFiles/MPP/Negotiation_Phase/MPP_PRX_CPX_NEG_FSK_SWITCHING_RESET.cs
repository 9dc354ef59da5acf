/*
 * Checks a recorded MPP session in this order: the receiver negotiates at 128 kHz, sends an
 * SRQ/freqsel packet, and the transmitter acknowledges it. The transmitter then removes power and
 * pings again at 128 kHz, and the receiver answers with a configuration packet and then control
 * error packets. The constructor clears the static MPP_Helper.validateSeqFlow flag and loads the
 * 128 kHz negotiation packet list into ObjComm's MPP helper, and ExecuteTestcase captures one
 * session into a QIvalidationhelper. ValidateSubTest walks that capture with one start index
 * passed by ref through VerifySRQfreqPktRec, VerifyTPTRePings and VerifyCFGPktRec, so each search
 * begins at the message the previous step matched.
 */
using System;
using AppFrameWork;
using WelvoTra.MPP_Development;
using QiDataResultsModel;
using System.Collections.Generic;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Negotiation_Phase
{
    public class MPP_PRX_CPX_NEG_FSK_SWITCHING_RESET : TCExecutionAbstract
    {
        /// <summary>
        /// Copied from the capture's tcParams in ValidateSubTest; they bound the message index
        /// window that all three checks search.
        /// </summary>
        AppFrameWork.AssersionMsg testStartAss = null;
        AppFrameWork.AssersionMsg testStopAssertion = null;

        public MPP_PRX_CPX_NEG_FSK_SWITCHING_RESET()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();

            // validateSeqFlow is static, so clearing it here stays in effect for any later reader
            // of MPP_Helper, not just this test.
            MPP_Helper.validateSeqFlow = false;
            List<PacketDataModel> NegPacketList = ModuleHelperTPT.phaseValidationHelper.AddExpPktLstForNegPhase_128kHz();
            // Configures ObjComm's MPP helper with the 128 kHz operating frequency and the
            // expected negotiation packets before ExecuteTestcase runs.
            ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.fc_128kHz, Phase_Type.Negotiation_phase, NegPacketList);
        }

        public override void PreExecutionCheck()
        { }

        public override bool ExecuteTestcase()
        {
            bool isTestCompleted = false;
            // The service is started before the selection check and stopped after it, so an
            // unselected test still opens and closes it but adds no capture, leaving
            // qIvalidationhelpers empty for ValidateTest.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // The wait scales with the number of selected test cases: with 3 selected it is three
            // times the per-test constant.
            int waitTime = MPP_Development.Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.CX; 
                // The first argument differs between these test classes: 4 here, and 5 or 7 in the
                // others.
                ObjComm.startTestCase_MPP(4, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.TPT_TEST_CASE_COMMUNICATIONS_PHASE);
                // The captured messages are read with Getupdatedmsgs only after this wait, which
                // starts from ObjComm's current update count.
                ObjComm.waitforvalidMsgs(10, waitTime, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.CompSubtestNotSpecified, coilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            // isTestCompleted is never set, so this returns false whatever the capture held.
            return isTestCompleted;
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateTest()
        {
            bool flag = false;
            // An empty list means the test was unselected or nothing was captured, and that is
            // reported as incomplete data rather than as a failure.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                // Re-applies, through UpdateTestResult, the result that UpdateMainTestRes left on
                // the object inside ValidateSubTest.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Data_Incomplete_DCP_FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return flag;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool flag = false;

            // Sub-result 1 covers the SRQ/freqsel exchange and the re-ping; sub-result 2 covers
            // the configuration packet, its 128 switching-cycle reply and the first control error
            // packet.
            QITestResult itest1 = new QITestResult("Verify TPT re-enters Ping phase after replying to SRQ/freqsel packet", 1);

            QITestResult itest2 = new QITestResult("Verify the Power Receiver Product enters BPP Mode", 2);

            try
            {
                testStartAss = QiPktData.tcParams.TestStartAssertion;
                testStopAssertion = QiPktData.tcParams.TestStopAssertion;

                // Without a start assertion there is no window to search. The return still runs
                // the finally block, so both sub-results are posted in their initial state.
                if (testStartAss == null)
                {
                    return flag;
                }
                int stInd = testStartAss.iMsgInd;

                // With no stop assertion the window runs to the end of the capture; for example,
                // 500 messages give spInd 500.
                int spInd = QiPktData.allmgs.Count;
                if (testStopAssertion != null)
                    spInd = testStopAssertion.iMsgInd;

                // testStartAss.iMsgInd  --  testStopAssertion.iMsgInd

                bool result = VerifySRQfreqPktRec(QiPktData, itest1, ref stInd, spInd, testobj);
                // The re-ping check runs only once the SRQ/freqsel packet and its ACK were found,
                // so an incomplete verdict from the SRQ check is kept.
                if (result)
                    result = VerifyTPTRePings(QiPktData, itest1, ref stInd, spInd);

                // Starts where the earlier checks left stInd, so after a re-ping the configuration
                // packet must follow the new 128kHz ping.
                VerifyCFGPktRec(QiPktData, itest2, ref stInd, spInd);

            }
            catch (Exception ex)
            {
                // An exception from any check is only logged, and the finally block still posts
                // both sub-results as they stood when it was thrown.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Logger, testCase.TestId + " --> ValidateTest()" + ex);
            }
            finally
            {
                List<QITestResult> testResults = new List<QITestResult>();
                testResults.Add(itest1);
                testResults.Add(itest2);

                // Merges both sub-results into the main result object on every exit path,
                // including the early return.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, testResults);
            }
            return flag;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        { }

        /// <summary>
        /// Searches stInd..spInd for a configuration packet, then for the transmitter's reply of
        /// the 128-to-156 sawtooth switching type, then for a control error packet, moving stInd to
        /// each match. Only the control error packet gives PASS. A missing configuration packet or
        /// reply is incomplete data, while a missing control error packet is FAIL.
        /// </summary>
        private void VerifyCFGPktRec(QIvalidationhelper qiPktData, QITestResult itest2, ref int stInd, int spInd)
        {
            QIMsg cfgMsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qiPktData.allmgs, MsgType.SPT_Configuration_Packet, stInd, spInd);
            if (cfgMsg != null)
            {
                // Updating Index
                stInd = cfgMsg.iMsgInd;

                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, cfgMsg, "Received configuration packet at " + StaticHelpers.FormatTime(cfgMsg.dStartTime));

                // Check ack packet
                QIMsg ackMsg = ObjComm.obj_MPPhelper.GetQImessageResponse(qiPktData.allmgs, cfgMsg, null, null, MsgType.SPP_SawtoothSwitching128To156_Packet);
                // The reply is looked up as a response to cfgMsg through GetQImessageResponse, not
                // by the stInd..spInd window.
                if (ackMsg != null)
                {
                    // Updating Index
                    stInd = ackMsg.iMsgInd;

                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, ackMsg, "TPT sends MPP ACK using 128 switching cycle at " + StaticHelpers.FormatTime(ackMsg.dStartTime));

                    // Check BBP Mode
                    QIMsg cmc = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qiPktData.allmgs, MsgType.SPP_Control_Error_Packet, stInd, spInd);
                    if (cmc != null)
                    {
                        itest2.UpdateTestResult(TestResult.PASS);

                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, cmc, "PRx enters BBP mode. Received CE packet at " + StaticHelpers.FormatTime(cmc.dStartTime));
                        // The qfc_Time_PRxReset measurement takes the control error packet's start
                        // time and is recorded only on PASS.
                        testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.qfc_Time_PRxReset, cmc.dStartTime));
                    }
                    else
                    {
                        itest2.UpdateTestResult(TestResult.FAIL);
                        itest2.UpdateTestDesc("[FAIL]:PRx failed to enter BBP mode.Couldn't capture control error packet");
                    }
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.Data_Incomplete_DCP_FAIL);
                    itest2.UpdateTestDesc("[INC]:PTx failed to respond MPP ACK using 128 switching cycle");
                }
            }
            else
            {
                itest2.UpdateTestResult(TestResult.Data_Incomplete_DCP_FAIL);
                itest2.UpdateTestDesc("[INC]:PRx failed to send configration packet");
            }
        }

        /// <summary>
        /// Returns true only when three things are found in order: the 128 kHz ping assertion, an
        /// SRQ/freqsel packet with a variable power rating, and the ACK to it. StInd then ends at
        /// the ACK. It never sets PASS, so VerifyTPTRePings decides the final verdict for itest1.
        /// Example: an assertion at 10, an SRQ at 25 and an ACK at 26 leave StInd at 26 and return
        /// true.
        /// </summary>
        private bool VerifySRQfreqPktRec(QIvalidationhelper QiPktData, QITestResult itest1, ref int StInd, int SpInd, QITestResult testobj)
        {
            bool flag = false;

            AssersionMsg the128kHzAssertion = ObjComm.obj_MPPhelper.GetOpFreqAssertionMsg(QiPktData.allmgs, MsgType.AST_MPP_128kHzOperatingFrequencyAssertion, OperatingFrequency.fc_128kHz, StInd, SpInd, false);
            if (the128kHzAssertion != null)
            {
                // Updating Index
                StInd = the128kHzAssertion.iMsgInd;

                // These tcParams are filled in before ValComCheckForRepeatTC, which receives
                // QiPktData. The stop index becomes the first operating-frequency-removed
                // assertion after the ping if there is one, otherwise spInd.
                QiPktData.tcParams._128kHzAssertion = the128kHzAssertion;
                QiPktData.tcParams.TestStopInd = SpInd;
                // This lookup leaves StInd unchanged, so the SRQ search below still starts from
                // the ping assertion.
                AssersionMsg endAssertion = ObjComm.obj_MPPhelper.GetExpectedAssertionMsg(QiPktData.allmgs, MsgType.AST_MPP_OperatingFrequencyRemoved, StInd, SpInd, false, true);
                if (endAssertion != null)
                {
                    QiPktData.tcParams.TestStopInd = endAssertion.iMsgInd;
                }
                ObjComm.obj_MPPhelper.ValComCheckForRepeatTC(QiPktData, testobj, testCase);

                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, the128kHzAssertion, "Received 128kHz ping detected at " + StaticHelpers.FormatTime(the128kHzAssertion.dStartTime));

                QIMsg srq_qm;
                QIMsgElement srq_qmElmnt;
                srq_qm = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.SRQ_EN, MsgDecodedEnum.POWER_RATING, VALUE.VALUE_VARIABLE, out srq_qmElmnt, StInd, SpInd);
                if (srq_qm != null)
                {
                    // Updating Index
                    StInd = srq_qm.iMsgInd;

                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, srq_qm, "PRx sent SRQ/freqsel packet at " + StaticHelpers.FormatTime(srq_qm.dStartTime));

                    // The ACK is found as a response to srq_qm, not by index window; only finding
                    // it makes the method return true.
                    QIMsg ackMsg = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.allmgs, srq_qm, null, null, MsgType.ACK);
                    if (ackMsg != null)
                    {
                        flag = true;
                        // Updating Index
                        StInd = ackMsg.iMsgInd;

                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, ackMsg, "PTx reponds ACK for SRQ/freqsel at " + StaticHelpers.FormatTime(ackMsg.dStartTime));
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.Data_Incomplete_DCP_FAIL);
                        itest1.UpdateTestDesc("[INC]:PTx failed to send ACK to SRQ/freqsel packet");
                    }
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.Data_Incomplete_DCP_FAIL);
                    itest1.UpdateTestDesc("[INC]:PRx failed to send SRQ/freqsel packet");
                }
            }
            else
            {
                itest1.UpdateTestResult(TestResult.Data_Incomplete_DCP_FAIL);
                itest1.UpdateTestDesc("[INC]:PTx failed to send 128kHz ping detected assertion");
            }

            return flag;
        }

        /// <summary>
        /// Searches from the ACK for the power-removed assertion, then from that point for a new
        /// 128 kHz ping assertion, and only finding both sets itest1 to PASS. Continuing the
        /// example, a removal at 40 and a re-ping at 45 leave StInd at 45, so VerifyCFGPktRec
        /// searches from the new ping.
        /// </summary>
        private bool VerifyTPTRePings(QIvalidationhelper QiPktData, QITestResult itest1, ref int StInd, int SpInd)
        {
            bool flag = false;

            AssersionMsg theOpFreqRemoved = ObjComm.obj_MPPhelper.GetExpectedAssertionMsg(QiPktData.allmgs, MsgType.AST_MPP_OperatingFrequencyRemoved, StInd, SpInd, false, true);
            if (theOpFreqRemoved != null)
            {
                // Updating Index
                StInd = theOpFreqRemoved.iMsgInd;

                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, theOpFreqRemoved, "TPT removes power signal at " + StaticHelpers.FormatTime(theOpFreqRemoved.dStartTime));

                // Pining detected -- 128kHz
                AssersionMsg the128kHzAssertion = ObjComm.obj_MPPhelper.GetOpFreqAssertionMsg(QiPktData.allmgs, MsgType.AST_MPP_128kHzOperatingFrequencyAssertion, OperatingFrequency.fc_128kHz, StInd, SpInd, false);
                if (the128kHzAssertion != null)
                {
                    flag = true;
                    itest1.UpdateTestResult(TestResult.PASS);
                    // Updating Index
                    StInd = the128kHzAssertion.iMsgInd;

                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, the128kHzAssertion, "TPT re-enters ping phase at " + StaticHelpers.FormatTime(the128kHzAssertion.dStartTime));
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.Data_Incomplete_DCP_FAIL);
                    itest1.UpdateTestDesc("[INC]:TPT failed to re-enter ping phase");
                }
            }
            else
            {
                itest1.UpdateTestResult(TestResult.Data_Incomplete_DCP_FAIL);
                itest1.UpdateTestDesc("[INC]:TPT failed to remove power signal");
            }

            return flag;
        }
    }
}
